/*
 * Message with no fields, so its type alone is the signal.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeInRoomUiClickEvent{
        public ViewerModeInRoomUiClickEvent(){
        }
    }
}
