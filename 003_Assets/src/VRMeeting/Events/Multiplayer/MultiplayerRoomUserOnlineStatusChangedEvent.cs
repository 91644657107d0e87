using VRMeeting.Multiplayer;

namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when the online status of the room owner or a guest changes.
    /// </summary>
    public class MultiplayerRoomUserOnlineStatusChangedEvent
    {
        public readonly UserOnlineStatus userOnlineStatus;
        /// <summary>
        /// False means the status belongs to a guest, since the event covers only the owner and
        /// guests.
        /// </summary>
        public readonly bool isRoomOwner;

        public MultiplayerRoomUserOnlineStatusChangedEvent(UserOnlineStatus userOnlineStatus, bool isRoomOwner)
        {
            this.userOnlineStatus = userOnlineStatus;
            this.isRoomOwner = isRoomOwner;
        }
    }
}
