/*
 * Message carrying a ViewerNotificationGoalEnum goal, General by default; the field is declared
 * after the constructor and stays writable.
 */
using VRMeeting.Notification;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeRetrieveNotificationMenuEvent{
        public ViewerModeRetrieveNotificationMenuEvent(ViewerNotificationGoalEnum theGoal = ViewerNotificationGoalEnum.General){
            this.theGoal = theGoal;
        }

        public ViewerNotificationGoalEnum theGoal;
    }
}
