/*
 * Generic lock trigger from the UI. A HostControlCommand selects the kind of lock, PlayerId names
 * the target user, and IsLock gives the state; all three are readonly.
 */
namespace VRMeeting.Events.HostControl
{
    using VRMeeting.HostControl;

    public class HostControlUiTriggerLockEvent
    {
        public readonly HostControlCommand Command;
        public readonly string PlayerId;
        public readonly bool IsLock;

        public HostControlUiTriggerLockEvent(HostControlCommand inCommand, string inPlayerId, bool inLock)
        {
            this.Command = inCommand;
            this.PlayerId = inPlayerId;
            this.IsLock = inLock;
        }
    }
}
