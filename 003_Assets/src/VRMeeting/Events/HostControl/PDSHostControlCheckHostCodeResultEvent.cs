/*
 * Carries one readonly isValid flag as the outcome of a host code check.
 */
namespace VRMeeting.Events.HostControl
{
    public class PDSHostControlCheckHostCodeResultEvent
    {
        public readonly bool isValid;

        public PDSHostControlCheckHostCodeResultEvent(bool isValid)
        {
            this.isValid = isValid;
        }
    }
}
