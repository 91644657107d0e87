/*
 * Carries an isBeLockedShare flag, set from the constructor argument inLock.
 */
namespace VRMeeting.Events.HostControl
{
    public class HostControlUpdateUiShareStatusEvent
    {
        public readonly bool isBeLockedShare;

        public HostControlUpdateUiShareStatusEvent(bool inLock)
        {
            isBeLockedShare = inLock;
        }
    }
}
