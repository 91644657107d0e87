/*
 * Carries a host code string in a readonly field and performs no validation.
 */
namespace VRMeeting.Events.HostControl
{
    public class PDSHostControlCheckHostCodeEvent
    {
        public readonly string hostCode;

        public PDSHostControlCheckHostCodeEvent(string hostCode)
        {
            this.hostCode = hostCode;
        }
    }
}
