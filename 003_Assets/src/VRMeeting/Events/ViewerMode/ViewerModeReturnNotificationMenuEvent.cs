/*
 * Message carrying an IParticipantInfoNotificationController reference, fixed at construction, the
 * counterpart by name of ViewerModeRetrieveNotificationMenuEvent.
 */
using VRMeeting.Notification;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeReturnNotificationMenuEvent{
        public readonly IParticipantInfoNotificationController menuController;

        public ViewerModeReturnNotificationMenuEvent(IParticipantInfoNotificationController menuController){
            this.menuController = menuController;
        }
    }
}
