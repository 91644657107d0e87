using CommonComponent.Multiplayer;

namespace VRMeeting.Altatro.VFB.Events
{
    // Raised when the player is made to leave the room.
    public class PlayerBeForcedLeaveRoomEvent
    {
        public readonly ForceLeaveRoomReason reason;

        public PlayerBeForcedLeaveRoomEvent(ForceLeaveRoomReason inReason)
        {
            // Stored once and readonly after construction.
            reason = inReason;
        }
    }
}
