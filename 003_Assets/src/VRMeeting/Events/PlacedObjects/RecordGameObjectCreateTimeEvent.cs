using UnityEngine;

namespace VRMeeting.Events.PlacedObjects
{
    public class RecordGameObjectCreateTimeEvent
    {
        public readonly GameObject gameObject;
        /// <summary>
        /// Creation time in UTC as a long; the sender sets its unit and epoch.
        /// </summary>
        public readonly long utcCreateTime;

        public RecordGameObjectCreateTimeEvent(GameObject inGameObject, long inUtcCreateTime)
        {
            gameObject = inGameObject;
            utcCreateTime = inUtcCreateTime;
        }
    }
}
