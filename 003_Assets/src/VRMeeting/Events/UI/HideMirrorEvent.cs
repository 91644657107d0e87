/*
 * Holds no data, so its type is the message.
 */
namespace VRMeeting.Events.UI {
    public class HideMirrorEvent {
        public HideMirrorEvent() {

        }
    }
}
