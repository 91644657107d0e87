/*
 * Carries an int requester for a local mic mute, readonly after construction.
 */
namespace VRMeeting.Events.LocalMic
{
    public class LocalMicMuteEvent
    {
        public readonly int requester;

        public LocalMicMuteEvent(int requester)
        {
            this.requester = requester;
        }
    }
}
