/*
 * Carries one readonly enable flag for the state of the host control Genie button.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlRequestToSetHostControlGenieBtnStatusEvent
    {
        public readonly bool enable;

        public HostControlRequestToSetHostControlGenieBtnStatusEvent(bool inEnable)
        {
            this.enable = inEnable;
        }
    }
}
