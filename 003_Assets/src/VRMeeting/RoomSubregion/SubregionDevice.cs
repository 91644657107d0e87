using CommonComponent;
using UnityEngine;
using VRMeeting.Events.RoomSubregion;

namespace VRMeeting.RoomSubregion
{
    // Holds the subregions of the room (its children) and tells which one the local user is in.
    public class SubregionDevice : MonoBehaviour
    {
        /// <summary>
        /// Seconds between position checks, so the area tests run twice a second rather than every
        /// frame.
        /// </summary>
        private const float CHECK_INTERVAL = 0.5f;

        private ISubregion[] subregions = new ISubregion[0];
        private string currentSubregionId = string.Empty;
        private float nextCheckTime;

        public ISubregion[] Subregions
        {
            get { return subregions; }
        }

        public string CurrentSubregionId
        {
            get { return currentSubregionId; }
        }

        /// <summary>
        /// Subregions are collected before registering, so listeners that read Subregions on
        /// registration find them filled.
        /// </summary>
        private void Start()
        {
            RefreshSubregions();
            EventBus.TriggerEvent(new RegisterSubregionDeviceEvent(this));
        }

        private void Update()
        {
            if (Time.time < nextCheckTime)
            {
                return;
            }
            nextCheckTime = Time.time + CHECK_INTERVAL;

            // The head camera may not exist yet. The check is skipped until it does, and
            // nextCheckTime has already moved on.
            if (null == VRSystem.instance || null == VRSystem.instance.HmdManager || null == VRSystem.instance.HmdManager.CameraHeadObj)
            {
                return;
            }

            string tempRegionId = GetSubregionIdForPoint(VRSystem.instance.HmdManager.CameraHeadObj.transform.position);
            // Fires only on a change, including leaving every area, which gives an empty id.
            if (tempRegionId != currentSubregionId)
            {
                Debug.Log("[SubregionDevice][Update] Enter subregion : " + tempRegionId + ", from : " + currentSubregionId);
                currentSubregionId = tempRegionId;
                EventBus.TriggerEvent(new EnterSubregionEvent(currentSubregionId));
            }
        }

        /// <summary>
        /// Call again after areas are added or removed. By default GetComponentsInChildren skips
        /// inactive children and includes this object itself.
        /// </summary>
        public void RefreshSubregions()
        {
            subregions = GetComponentsInChildren<ISubregion>();
            Debug.Log("[SubregionDevice][RefreshSubregions] Count : " + subregions.Length);
        }

        // Id of the first subregion holding the point, empty when the point is in none.
        public string GetSubregionIdForPoint(Vector3 inPosition)
        {
            for (int i = 0; i < subregions.Length; ++i)
            {
                // Child order decides which area wins where areas overlap. Null entries are
                // skipped.
                if (null != subregions[i] && subregions[i].IsInSubregion(inPosition))
                {
                    return subregions[i].SubregionId;
                }
            }
            return string.Empty;
        }
    }
}
