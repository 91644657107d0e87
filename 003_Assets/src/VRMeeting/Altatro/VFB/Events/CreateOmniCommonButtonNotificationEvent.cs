using System;

namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show a toast with a message, a confirm button and a close button, until the expire time.
    public class CreateOmniCommonButtonNotificationEvent
    {
        public readonly string message;
        public readonly string confirmButtonText;
        public readonly Action<object> confirmButtonCallback;
        public readonly Action closeButtonCallback;
        public readonly object data;
        // Unix time in seconds when the toast goes away.
        public readonly long expireTimeStamp;
        public readonly bool blockByDoNotDisturb;
        /// <summary>
        /// The initializer makes it true. The second constructor never assigns it, so it stays true
        /// there.
        /// </summary>
        public readonly bool showCloseBtn = true;
        public readonly bool isDynamicSessionNotification;
        public readonly bool hasPeopleLeft;
        public readonly bool persistent;

        /// <summary>
        /// Leaves hasPeopleLeft and persistent false.
        /// </summary>
        public CreateOmniCommonButtonNotificationEvent(string inMessage, string inConfirmButtonText, Action<object> inConfirmButtonCallback, Action inCloseButtonCallback,
            object inData, long inExpireTimeStamp, bool inBlockByDoNotDisturb = false, bool inShowCloseBtn = true, bool isDynamicSessionNotification = false)
        {
            message = inMessage;
            confirmButtonText = inConfirmButtonText;
            confirmButtonCallback = inConfirmButtonCallback;
            closeButtonCallback = inCloseButtonCallback;
            data = inData;
            expireTimeStamp = inExpireTimeStamp;
            blockByDoNotDisturb = inBlockByDoNotDisturb;
            showCloseBtn = inShowCloseBtn;
            this.isDynamicSessionNotification = isDynamicSessionNotification;
        }

        /// <summary>
        /// Leaves do-not-disturb blocking and the dynamic session flag false.
        /// </summary>
        public CreateOmniCommonButtonNotificationEvent(string message, string buttonText, Action buttonTextAction, Action<object> closeAction,
            object param, long destTime, bool hasPeopleLeft, bool persistant)
        {
            this.message = message;
            confirmButtonText = buttonText;
            // Assigned by type, not by name. The Action<object> closeAction becomes the confirm
            // callback, and the Action buttonTextAction becomes the close callback.
            confirmButtonCallback = closeAction;
            closeButtonCallback = buttonTextAction;
            data = param;
            expireTimeStamp = destTime;
            this.hasPeopleLeft = hasPeopleLeft;
            persistent = persistant;
        }
    }
}
