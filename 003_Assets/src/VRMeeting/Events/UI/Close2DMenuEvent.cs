/*
 * No fields, so the type carries the whole message.
 */
namespace VRMeeting.Events.UI {

    public class Close2DMenuEvent {

        public Close2DMenuEvent() {
        }
    }
}
