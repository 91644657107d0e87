using VRMeeting.Session;

namespace VRMeeting.ViverseHomeUI.Events
{
    // Asks to join another user's personal office through a portal.
    public class ViversePortalRequestJoinOtherPersonalOfficeEvent
    {
        /// <summary>
        /// The file room data of the office to join, as given by the sender.
        /// </summary>
        public readonly FileRoomData fileRoomData;

        public ViversePortalRequestJoinOtherPersonalOfficeEvent(FileRoomData inFileRoomData)
        {
            fileRoomData = inFileRoomData;
        }
    }
}
