/*
 * Message carrying a user id and whether that user is pinned, both readonly.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeUserPinEvent{
        public readonly string userId;

        public readonly bool isPinned;

        public ViewerModeUserPinEvent(string userId, bool isPinned){
            this.userId = userId;
            this.isPinned = isPinned;
        }
    }
}
