using UnityEngine;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.Altatro.PublicSpaceDashboard
{
    // Asks to show the ui to share a public space.
    public class VfbShowSharePublicSpaceUiEvent
    {
        /// <summary>
        /// The fields are readonly, so a listener can read the request but cannot change it for the
        /// other listeners.
        /// </summary>
        public readonly string orgId;
        public readonly string spaceId;
        public readonly Vector3 pos;
        public readonly Vector3 rot;
        public readonly PublicMeetingRoomData data;
        /// <summary>
        /// Records which ui opened the public space list menu.
        /// </summary>
        public readonly PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI fromUi;

        public VfbShowSharePublicSpaceUiEvent(string inOrgId, string inSpaceId, Vector3 inPos, Vector3 inRot, PublicMeetingRoomData inData, PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inFromUi)
        {
            orgId = inOrgId;
            spaceId = inSpaceId;
            pos = inPos;
            rot = inRot;
            data = inData;
            fromUi = inFromUi;
        }
    }
}
