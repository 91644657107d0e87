using CommonComponent;
using UnityEngine;
using VRMeeting.TrackerControlledObject.Event;

namespace VRMeeting.TrackerControlledObject
{
    /// <summary>
    /// The room's objects that follow the trackers: shown on EnableTrackerObjectEvent, hidden on DisableTrackerObjectEvent.
    /// </summary>
    public class TrackerObjectDevice : MonoBehaviour
    {
        /// <summary>
        /// Null entries and a null array are allowed and skipped when showing or hiding.
        /// </summary>
        [SerializeField]
        private GameObject[] trackerObjects = new GameObject[0];

        /// <summary>
        /// Listens only while enabled, so events sent while disabled are missed and the objects
        /// keep their last state.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<EnableTrackerObjectEvent>(OnEnableTrackerObject);
            EventBus.StartListeningEvent<DisableTrackerObjectEvent>(OnDisableTrackerObject);
        }

        private void OnDisable()
        {
            // Unsubscribes with the same method groups used in OnEnable, so the same handlers are
            // removed and none pile up across enable cycles.
            EventBus.StopListeningEvent<EnableTrackerObjectEvent>(OnEnableTrackerObject);
            EventBus.StopListeningEvent<DisableTrackerObjectEvent>(OnDisableTrackerObject);
        }

        private void OnEnableTrackerObject(EnableTrackerObjectEvent theEvent)
        {
            Debug.Log("[TrackerObjectDevice::OnEnableTrackerObject]");
            SetTrackerObjectsActive(true);
        }

        private void OnDisableTrackerObject(DisableTrackerObjectEvent theEvent)
        {
            Debug.Log("[TrackerObjectDevice::OnDisableTrackerObject]");
            SetTrackerObjectsActive(false);
        }

        private void SetTrackerObjectsActive(bool active)
        {
            if (trackerObjects == null)
            {
                return;
            }
            foreach (GameObject trackerObject in trackerObjects)
            {
                // Unity's == null also skips destroyed objects still in the array.
                if (trackerObject != null)
                {
                    trackerObject.SetActive(active);
                }
            }
        }
    }
}
