using VRMeeting.Multiplayer;

namespace VRMeeting.SavedData
{
    // The meeting room the user is joining or is in.
    public class MeetingRoomData
    {
        public string RoomId;
        public string AuthenticationCode;
        public bool IsHost;
        public MultiplayerServer CurrentMultiplayerServer;

        public MeetingRoomData(string roomId, string authenticationCode, MultiplayerServer multiplayerServer)
        {
            RoomId = roomId;
            AuthenticationCode = authenticationCode;
            CurrentMultiplayerServer = multiplayerServer;
            // Every new instance starts as not host. IsHost is a public field to be set
            // afterwards.
            IsHost = false;
        }
    }
}
