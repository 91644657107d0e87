using UnityEngine;

namespace VRMeeting.Altatro.Portal
{
    // Shown while the user is taken to the room of the portal.
    public class AltatroPortalRoomInfoLoadingScreen : MonoBehaviour
    {
        private string roomToken;
        private AltatroSuperAppPortalModel portalData;

        public string RoomToken { get { return roomToken; } }
        public AltatroSuperAppPortalModel PortalData { get { return portalData; } }

        /// <summary>
        /// Only stores the values as given, with no null check; RoomToken and PortalData return
        /// them unchanged until the next call.
        /// </summary>
        public void Initialize(string inRoomToken, AltatroSuperAppPortalModel inPortalData)
        {
            Debug.Log("[AltatroPortalRoomInfoLoadingScreen][Initialize] room : " + inRoomToken);
            roomToken = inRoomToken;
            portalData = inPortalData;
        }
    }
}
