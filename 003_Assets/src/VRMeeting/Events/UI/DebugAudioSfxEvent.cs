/*
 * No fields, so sending it is the entire signal.
 */
namespace VRMeeting.Events.UI {
    public class DebugAudioSfxEvent {
        public DebugAudioSfxEvent() { }
    }
}
