/*
 * A fieldless marker, so its type is the message.
 */
namespace VRMeeting.Events.UI {
    public class ShowMirrorEvent {

        public ShowMirrorEvent() {

        }
    }
}
