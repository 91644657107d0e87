/*
 * Holds a room token string next to the sender id, and stores the token as given with no check for
 * null or empty.
 */
namespace VRMeeting.Events.Multiplayer.HostControl
{
    public class VRMeetingMultiplayerHostControlBeRequestGroupTeleportToSpaceEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string RoomToken;

        public VRMeetingMultiplayerHostControlBeRequestGroupTeleportToSpaceEvent(string senderPlayerId, string roomToken) : base(senderPlayerId)
        {
            RoomToken = roomToken;
        }
    }
}
