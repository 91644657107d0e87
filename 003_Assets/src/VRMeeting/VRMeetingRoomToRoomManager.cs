using CommonComponent;
using VRMeeting.Session;

namespace VRMeeting
{
    // Where the user goes next when moving from one room to another (e.g. from the personal office to a meeting room).
    public class VRMeetingRoomToRoomManager : ManagerComponent<VRMeetingRoomToRoomManager>
    {
        public bool IsRoomToRoom = false;
        public string RoomId = string.Empty;
        public string Password = string.Empty;
        public string Token = string.Empty;

        public FileRoomData NextFileRoomData;
        public FileRoomData SelfPersonalOfficeFileRoomData;

        // Going back home because a web request failed in the room.
        public bool IsWebRequestErrorBackingHome = false;

        /// <summary>
        /// SelfPersonalOfficeFileRoomData and IsWebRequestErrorBackingHome are left as they are, so
        /// they survive a Clear.
        /// </summary>
        public void Clear()
        {
            IsRoomToRoom = false;
            RoomId = string.Empty;
            Password = string.Empty;
            Token = string.Empty;
            NextFileRoomData = null;
        }
    }
}
