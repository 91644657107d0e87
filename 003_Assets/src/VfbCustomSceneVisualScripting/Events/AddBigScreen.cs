using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // A big screen (of the index) goes where the object is.
    public class AddBigScreen
    {
        /// <summary>
        /// Only three big screens are made. Later events only log.
        /// </summary>
        public GameObject theGameobject;
        /// <summary>
        /// Passed unchanged to SetScreenIndex.
        /// </summary>
        public int screenIndex;
    }
}
