/*
 * No fields, so receivers respond to the type itself.
 */
namespace VRMeeting.Events.UI
{
    public class KeyboardDisableEvent
    {
        public KeyboardDisableEvent() { }
    }
}
