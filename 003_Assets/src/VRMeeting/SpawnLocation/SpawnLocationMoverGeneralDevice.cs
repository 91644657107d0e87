using UnityEngine;
using CommonComponent;
using VRMeeting.Events.SpawnLocation;

namespace VRMeeting.SpawnLocation
{
    // Keeps the last camera rig spawn location of the room, so it can be used again after the rig is rebuilt.
    public class SpawnLocationMoverGeneralDevice : MonoBehaviour
    {
        /// <summary>
        /// Static, so the location outlives this component and any rig rebuild. It is kept until
        /// ClearData is called.
        /// </summary>
        private static bool hasSavedLocation = false;
        private static Vector3 savedCameraRigPos = Vector3.zero;

        public static bool HasSavedLocation
        {
            get { return hasSavedLocation; }
        }

        public static Vector3 SavedCameraRigPos
        {
            get { return savedCameraRigPos; }
        }

        public static void ClearData()
        {
            Debug.Log("[SpawnLocationMoverGeneralDevice::ClearData]");
            hasSavedLocation = false;
            savedCameraRigPos = Vector3.zero;
        }

        void OnEnable()
        {
            EventBus.StartListeningEvent<MoveCameraRigToSpawnLocationEvent>(OnMoveCameraRigToSpawnLocationEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<MoveCameraRigToSpawnLocationEvent>(OnMoveCameraRigToSpawnLocationEvent);
        }

        /// <summary>
        /// The event's position is only recorded here. Moving the rig is left to other listeners.
        /// </summary>
        private void OnMoveCameraRigToSpawnLocationEvent(MoveCameraRigToSpawnLocationEvent theEvent)
        {
            Debug.Log("[SpawnLocationMoverGeneralDevice::OnMoveCameraRigToSpawnLocationEvent] " + theEvent.cameraRigPos.ToString());
            savedCameraRigPos = theEvent.cameraRigPos;
            hasSavedLocation = true;
        }
    }
}
