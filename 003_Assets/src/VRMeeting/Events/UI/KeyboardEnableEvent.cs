/*
 * A fieldless marker, so its arrival alone is the signal.
 */
namespace VRMeeting.Events.UI
{
    public class KeyboardEnableEvent
    {
        public KeyboardEnableEvent() { }
    }
}
