/*
 * Carries an int requester for a local mic unmute, readonly after construction.
 */
namespace VRMeeting.Events.LocalMic
{
    public class LocalMicUnmuteEvent
    {
        public readonly int requester;

        public LocalMicUnmuteEvent(int requester)
        {
            this.requester = requester;
        }
    }
}
