/*
 * Carries a request to kick all guests, with one flag, isInHome, set at construction.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedKickAllGuestsEvent
    {
        public readonly bool isInHome;

        public HostControlBeRequestedKickAllGuestsEvent(bool isInHome)
        {
            this.isInHome = isInHome;
        }
    }
}
