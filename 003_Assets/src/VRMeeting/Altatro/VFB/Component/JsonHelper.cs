using System;
using UnityEngine;

namespace VRMeeting.Altatro.VFB.Component
{
    // Reads a JSON array with JsonUtility, which only reads objects: a bare array "[...]" is read as {"Items":[...]}.
    public static class JsonHelper
    {
        [Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }

        public static T[] FromJson<T>(string json)
        {
            // Null or empty input gives null, not an empty array.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            string trimmed = json.Trim();
            // Text that is already an object is parsed as is. It must then hold its own "Items"
            // key.
            if (trimmed.StartsWith("["))
            {
                trimmed = "{\"Items\":" + trimmed + "}";
            }

            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(trimmed);
            return wrapper != null ? wrapper.Items : null;
        }
    }
}
