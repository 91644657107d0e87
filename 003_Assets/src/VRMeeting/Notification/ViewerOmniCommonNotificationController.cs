namespace VRMeeting.Notification
{
    // The common toast of the participant info notifications, in the viewer mode.
    public class ViewerOmniCommonNotificationController : OmniCommonNotificationController
    {
        /// <summary>
        /// The same toast as in the headset; only the target mode differs.
        /// </summary>
        public override NotificationVisibleTargetMode TargetMode => NotificationVisibleTargetMode.Viewer;
    }
}
