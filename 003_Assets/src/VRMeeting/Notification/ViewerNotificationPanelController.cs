/*
 * Notification goals with gaps (SessionButton 3, OmniCommon 4), and visibility modes for VR or
 * viewer.
 */
namespace VRMeeting.Notification
{
    public enum ViewerNotificationGoalEnum
    {
        Unknown = -1,
        General,
        SessionButton = 3,
        OmniCommon
    }

    public enum NotificationVisibleTargetMode
    {
        None = -1,
        VR,
        Viewer
    }
}
