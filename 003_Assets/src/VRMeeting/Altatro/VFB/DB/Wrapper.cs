using System;

namespace VRMeeting.Altatro.VFB.DB
{
    // Lets JsonUtility read a top-level json array: {"array": [...]}.
    [Serializable]
    public class Wrapper<T>
    {
        /// <summary>
        /// Named array, unlike JsonHelper's Items, so wrapped text must use this key.
        /// </summary>
        public T[] array;
    }
}
