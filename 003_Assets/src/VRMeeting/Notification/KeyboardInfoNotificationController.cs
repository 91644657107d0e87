/*
 * Shows a localized warning on the attached KeyboardInfoNotificationView for a set time.
 * SetNotificationInfo runs the loaded callback, fades in, starts a timer and sets the text. When
 * the timer ends, the view fades out and then invokes onDestroyedCallback. Awake must run first,
 * since it fetches the view and makes it transparent.
 */
using System;
using System.Collections;
using UnityEngine;

namespace VRMeeting.Notification
{
    public class KeyboardInfoNotificationController : MonoBehaviour
    {
        private KeyboardInfoNotificationView notificationView;

        public void SetNotificationInfo(float displayDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback)
        {
            if (onNotificationLoadedCallback != null)
            {
                onNotificationLoadedCallback();
            }

            FadeIn();
            // The view's fade coroutine yields before raising alpha. So the text set just below is
            // in place before anything becomes visible.
            StartCoroutine(DelayDestroy(displayDuration, onDestroyedCallback));
            // set logic
            var title = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_Keyboard_TooClose");
            // Uses a fixed text when the lookup returns null or an empty string.
            if (string.IsNullOrEmpty(title))
            {
                title = "Wait for Dana Update Key.";
            }
            notificationView.SetMessage(title);
        }

        public void FadeIn()
        {
            notificationView.FadeIn();
        }

        public void FadeOut(Action callback)
        {
            notificationView.FadeOut(callback);
        }

        void Awake()
        {
            notificationView = GetComponent<KeyboardInfoNotificationView>();
            // GetComponent returning null here makes this line and every later view call throw.
            notificationView.SetAlpha(0f);
        }

        IEnumerator DelayDestroy(float time, Action onDestroyedCallback)
        {
            // WaitForSeconds counts scaled time, so a timeScale of 0 holds the notification open.
            yield return new WaitForSeconds(time);
            FadeOut(onDestroyedCallback);
        }   
    }
}
