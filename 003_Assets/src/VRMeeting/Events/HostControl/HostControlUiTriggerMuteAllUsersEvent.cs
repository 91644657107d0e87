/*
 * Carries a single readonly Mute flag with no player id attached.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerMuteAllUsersEvent
    {
        public readonly bool Mute;

        public HostControlUiTriggerMuteAllUsersEvent(bool inMute)
        {
            this.Mute = inMute;
        }
    }
}
