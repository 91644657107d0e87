using System;

namespace VRMeeting.Events.ViewerMode
{
    public class ViewerModeCommonWebActiveEvent{
        public readonly bool isActive;
        public readonly string url = "";
        public Action closeCallback; // this is the event that get triggerred when the window is closed by user

        /// <summary>
        /// This always replaces url's empty-string initializer, so a null argument gives a null
        /// url.
        /// </summary>
        public ViewerModeCommonWebActiveEvent(bool isActive, string url, Action closeCallback){
            this.isActive = isActive;
            this.url = url;
            this.closeCallback = closeCallback;
        }
    }
}
