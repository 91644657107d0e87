/*
 * Carries the userId of the single guest to kick, fixed once at construction.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerKickSingleGuestEvent
    {
        public readonly string userId;

        public HostControlUiTriggerKickSingleGuestEvent(string userId)
        {
            this.userId = userId;
        }
    }
}
