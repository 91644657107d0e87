/*
 * Remembers the subregion device most recently announced through RegisterSubregionDeviceEvent
 * while this component is enabled. It answers which subregion id contains a world position by
 * passing the query to that device. A static getter finds the scene instance.
 */
using UnityEngine;
using VRMeeting.RoomSubregion;
using VRMeeting.Events.RoomSubregion;
using CommonComponent;

namespace VRMeeting
{
    public class VRMeetingSubregionManager: MonoBehaviour
    {
        private SubregionDevice currentSubregionDevice;

        // Handle singleton.
        private static VRMeetingSubregionManager _instance;
        public static VRMeetingSubregionManager instance
        {
            get
            {
                // Unity's == null also matches a destroyed instance, so a stale cache is replaced
                // by a new scene search.
                if(_instance == null)
                {
                    _instance = FindObjectOfType(typeof(VRMeetingSubregionManager)) as VRMeetingSubregionManager;

                    if (_instance == null)
                    {
                        Debug.LogError("There need to be one active VRMeetingSubregionManager script on a GameObject in your scene.");
                    }
                }

                return _instance;
            }
        }

        void OnEnable()
        {
            EventBus.StartListeningEvent<RegisterSubregionDeviceEvent>(OnRegisterSubregionDevice);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<RegisterSubregionDeviceEvent>(OnRegisterSubregionDevice);
        }

        private void OnRegisterSubregionDevice(RegisterSubregionDeviceEvent theEvent)
        {
            // Each registration replaces the previous device, so only the latest one is kept.
            currentSubregionDevice = theEvent.device;
        }

        public string GetSubregionIdForPoint(Vector3 position)
        {
            if(currentSubregionDevice == null)
            {
                // Null here means no device has been registered yet.
                return null;
            }

            return currentSubregionDevice.GetSubregionIdForPoint(position);
        }
    }
}
