/*
 * Carries only a PlayerId string, readonly, which identifies the single user the request names.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerUnAssignCoHostSingleUserEvent
    {
        public readonly string PlayerId;

        public HostControlUiTriggerUnAssignCoHostSingleUserEvent(string inPlayerId)
        {
            this.PlayerId = inPlayerId;
        }
    }
}
