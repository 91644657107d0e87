/*
 * Message with no fields; receivers can act only on its type.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeAvatarStandEvent{
        public ViewerModeAvatarStandEvent(){
        }
    }
}
