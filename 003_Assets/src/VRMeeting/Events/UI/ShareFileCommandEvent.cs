/*
 * Empty type, so only the fact that it was sent matters.
 */
namespace VRMeeting.Events.UI {
    public class ShareFileCommandEvent {
        public ShareFileCommandEvent() { }
    }
}
