/*
 * Carries a PlayerId and an IsMute flag, both readonly and set together in the constructor.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUiTriggerMuteSingleUsersEvent
    {
        public readonly string PlayerId;
        public readonly bool IsMute;

        public HostControlUiTriggerMuteSingleUsersEvent(string inPlayerId, bool inMute)
        {
            this.PlayerId = inPlayerId;
            this.IsMute = inMute;
        }
    }
}
