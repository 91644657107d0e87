/*
 * Message carrying one userId; the constructor always replaces the empty-string initializer.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeRetrievePinStatusEvent{
        public readonly string userId = "";

        public ViewerModeRetrievePinStatusEvent(string userId){
            this.userId = userId;
        }
    }
}
