/*
 * Carries the PlayerId of the one user to assign as co-host, readonly after construction.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerAssignCoHostSingleUserEvent
    {
        public readonly string PlayerId;

        public HostControlUiTriggerAssignCoHostSingleUserEvent(string inPlayerId)
        {
            this.PlayerId = inPlayerId;
        }
    }
}
