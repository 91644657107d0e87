/*
 * Message carrying the current VR agenda visibility as one readonly flag.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeReturnVRAgendaVisibleEvent{
        public readonly bool isVisible;

        public ViewerModeReturnVRAgendaVisibleEvent(bool isVisible){
            this.isVisible = isVisible;
        }
    }
}
