/*
 * Drives a notification that shows one status icon and a text message. Awake makes the attached
 * view transparent. SetAddressbookNotificationInfo fills the view, fades it in and hands the
 * display time to the inherited DelayDestroy. SetFixedWidth forwards a width to the view.
 */
using System;
using UnityEngine;

namespace VRMeeting.Notification
{
    public class AddressbookNotificationController : ParticipantInfoNotificationController
    {
        private AddressbookNotificationView view;

        protected override void Awake()
        {
            base.Awake();
            // If the component is missing, the field stays null and every later call skips only
            // the visual updates.
            view = GetComponent<AddressbookNotificationView>();
            if (null != view)
            {
                view.SetAlpha(0f);
            }
        }
        public void SetAddressbookNotificationInfo(AddressbookNotificationView.NotificationIcon inIcon, string inMsg, float inDuration, 
            Action onDestroyedCallback = null)
        {
            if (null != view)
            {
                // The name part is passed empty, so only inMsg supplies the text.
                view.SetMessage("", inMsg);
                view.ShowNotificationIcon(inIcon);
            }

            // The fade and the timer start even when no view was found.
            FadeIn();
            StartCoroutine(DelayDestroy(inDuration, onDestroyedCallback));
        }
        public void SetFixedWidth(float width)
        {
            if (null != view)
            {
                view.SetFixedWidth(width);
            }
        }
    }
}
