using System;

namespace VRMeeting.Notification
{
    // A toast with a message, a confirm button and a close button, in the headset.
    public class OmniCommonButtonNotificationController : ViewerVfbSessionButtonNotificationController
    {
        public override NotificationVisibleTargetMode TargetMode => NotificationVisibleTargetMode.VR;

        public void SetNotificationInfo(string inMsg, float inDuration, string confirmButtonText, object data, Action<object> confirmButtonCallback, Action onDestroyedCallback = null, bool showCloseButton = true)
        {
            // The flag is inverted here because the base method takes whether to hide the close
            // button.
            this.SetNotificationSessionInfo(inMsg, inDuration, confirmButtonText, data, confirmButtonCallback, onDestroyedCallback, !showCloseButton);

            // The message alone, without the bold name part in front.
            if (null != this.notificationView)
            {
                // This replaces the message the call above set, so it must come after that call.
                this.notificationView.SetMessage(inMsg);
            }
        }
    }
}
