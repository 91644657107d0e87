/*
 * Carries the target room token for a group teleport into another space, readonly once set.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlRequestGroupTeleportToSpecificSpaceEvent
    {
        public readonly string TargetRoomToken;

        public HostControlRequestGroupTeleportToSpecificSpaceEvent(string targetRoomToken)
        {
            TargetRoomToken = targetRoomToken;
        }
    }
}
