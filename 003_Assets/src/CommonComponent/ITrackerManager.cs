using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary> The base of the tracker managers: one object per connected body tracker, by serial number. </summary>
    public abstract class ITrackerManager : MonoBehaviour
    {
        protected Dictionary<string, GameObject> trackerObjectDictionary = new Dictionary<string, GameObject>();

        public int TrackerCount => trackerObjectDictionary.Count;

        /// <summary>
        /// This is a copy, so callers can create or destroy trackers while looping over it.
        /// </summary>
        public List<string> TrackerKeys => new List<string>(trackerObjectDictionary.Keys);

        public abstract bool IsTrackerTracked(string trackerKey);

        public GameObject GetTrackerObject(string trackerKey)
        {
            GameObject trackerObj;
            // A null key gives null instead of the ArgumentNullException the dictionary would
            // throw.
            return trackerKey != null && trackerObjectDictionary.TryGetValue(trackerKey, out trackerObj) ? trackerObj : null;
        }

        protected void CreateTrackerObjectModel(string trackerKey, Vector3 position, Quaternion rotation)
        {
            GameObject trackerObj = new GameObject("Tracker " + trackerKey);
            // false keeps the given values local to the manager.
            trackerObj.transform.SetParent(transform, false);
            trackerObj.transform.localPosition = position;
            trackerObj.transform.localRotation = rotation;
            // An existing entry for the key is replaced; its old object is not destroyed here.
            trackerObjectDictionary[trackerKey] = trackerObj;
        }

        protected void DestroyTrackerObjectModel(string trackerKey)
        {
            GameObject trackerObj;
            // An unknown key does nothing; a null key throws from the dictionary.
            if (trackerObjectDictionary.TryGetValue(trackerKey, out trackerObj))
            {
                trackerObjectDictionary.Remove(trackerKey);
                // Unity's null check also covers an object that has already been destroyed.
                if (trackerObj != null)
                {
                    Destroy(trackerObj);
                }
            }
        }
    }
}
