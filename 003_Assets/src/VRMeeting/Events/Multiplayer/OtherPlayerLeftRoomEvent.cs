using VRMeeting.Users;

namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent when another player left the room.
    /// </summary>
    public class OtherPlayerLeftRoomEvent
    {
        /// <summary>
        /// Carries the whole User, unlike the join event, which has only an id.
        /// </summary>
        public readonly User user;

        public OtherPlayerLeftRoomEvent(User user)
        {
            this.user = user;
        }
    }
}
