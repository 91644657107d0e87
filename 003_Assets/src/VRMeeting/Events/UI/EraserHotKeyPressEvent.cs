/*
 * No fields, so the type alone carries the meaning.
 */
namespace VRMeeting.Events.UI
{
    public class EraserHotKeyPressEvent
    {
        public EraserHotKeyPressEvent() { }
    }
}
