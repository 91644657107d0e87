using UnityEngine;

namespace VRMeeting.Events.PlacedObjects
{
    public class RecordGameObjectCreateTimeEvent
    {
        public readonly GameObject gameObject;
        public readonly long createTime;

        public RecordGameObjectCreateTimeEvent(GameObject inGameObject, long inCreateTime)
        {
            gameObject = inGameObject;
            createTime = inCreateTime;
        }
    }
}
