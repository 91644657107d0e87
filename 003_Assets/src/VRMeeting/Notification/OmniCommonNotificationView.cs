using UnityEngine;

namespace VRMeeting.Notification
{
    /// <summary>
    /// The in-headset common toast (the viewer mode has ViewerOmniCommonNotificationView).
    /// Its icon kinds are what CreateOmniCommonNotificationEvent asks for.
    /// </summary>
    public class OmniCommonNotificationView : MonoBehaviour
    {
        /// <summary>
        /// Only None has a set value. The members after it are numbered by position, so inserting
        /// one shifts every member below it.
        /// </summary>
        public enum NotificationIcon
        {
            None = 0,
            Success,
            Notice,
            Error,
            Information,
            Warning,
            Location,
            Email,
            Message,
            AvatarHeadIcon,
        }
    }
}
