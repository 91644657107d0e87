using System;
using System.Collections;
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.Notification
{
    // The common toast (icon and message) of the participant info notifications, in the headset.
    public class OmniCommonNotificationController : IParticipantInfoNotificationController
    {
        [SerializeField]
        protected ViewerOmniCommonNotificationView notificationView = null;

        /// <summary>
        /// The running countdown is kept so that a new countdown can stop the old one first.
        /// </summary>
        private Coroutine countdownCoroutine = null;

        public override NotificationVisibleTargetMode TargetMode => NotificationVisibleTargetMode.VR;

        /// <summary>
        /// Starts transparent so that nothing shows before FadeIn.
        /// </summary>
        protected virtual void Awake()
        {
            if (this.notificationView != null)
            {
                this.notificationView.SetAlpha(0);
            }
        }

        public void SetNotificationInfo(OmniCommonNotificationView.NotificationIcon iconType, string inMsg, float inDuration, Action onDestroyedCallback)
        {
            if (this.notificationView != null)
            {
                // The avatar variant hides the icon and shows the snapshot. This variant does the
                // reverse, so a reused view shows only one of them.
                this.notificationView.SetSnapshotVisible(false);
                this.notificationView.ShowNotificationIcon(iconType);
                this.notificationView.SetMessage(inMsg);
            }

            this.Show(inDuration, onDestroyedCallback);
        }

        // The message may hold {0}: the seconds left, counted down until the notification goes.
        public void SetCountdownNotificationInfo(OmniCommonNotificationView.NotificationIcon iconType, string inMsg, float inDuration, Action onDestroyedCallback)
        {
            if (this.notificationView != null)
            {
                this.notificationView.SetSnapshotVisible(false);
                this.notificationView.ShowNotificationIcon(iconType);
            }

            // Without this, two countdowns would overwrite the message in turn.
            if (this.countdownCoroutine != null)
            {
                this.StopCoroutine(this.countdownCoroutine);
            }
            this.countdownCoroutine = this.StartCoroutine(this.CountdownCoroutine(inMsg, inDuration));
            this.Show(inDuration, onDestroyedCallback);
        }

        // The message is the text of the string key, with the value put in.
        public void SetAssembleGroupNotificationInfo(OmniCommonNotificationView.NotificationIcon iconType, string stringKey, string stringValue, float inDuration, Action onDestroyedCallback)
        {
            // A key with no text falls back to the key itself as the format string.
            string message = SmartLocalization.LanguageManager.Instance.GetTextValue(stringKey);
            if (string.IsNullOrEmpty(message))
            {
                message = stringKey;
            }

            if (this.notificationView != null)
            {
                this.notificationView.SetSnapshotVisible(false);
                this.notificationView.ShowNotificationIcon(iconType);
                this.notificationView.SetFormatMessage(message, stringValue);
            }

            this.Show(inDuration, onDestroyedCallback);
        }

        public override void SetNotificationInfoWithAvatar(User user, string inMsg, float inDuration, Action onNotificationLoadedCallback, Action onDestroyedCallback = null)
        {
            // With no view, both callbacks still run, so callers waiting on them can go on.
            if (this.notificationView == null)
            {
                onNotificationLoadedCallback?.Invoke();
                this.Show(inDuration, onDestroyedCallback);
                return;
            }

            this.notificationView.SetIconVisible(false);
            this.notificationView.SetMessage(inMsg);
            // Show waits for the snapshot, so the fade and the display time start only once the
            // avatar is set.
            this.notificationView.SetSnapshot(user, () =>
            {
                onNotificationLoadedCallback?.Invoke();
                this.Show(inDuration, onDestroyedCallback);
            });
        }

        private void Show(float inDuration, Action onDestroyedCallback)
        {
            this.FadeIn();
            // A duration of zero or less keeps the toast up. No destroy is scheduled, and
            // onDestroyedCallback is not called from here.
            if (inDuration > 0)
            {
                this.StartCoroutine(this.DelayDestroy(inDuration, onDestroyedCallback));
            }
        }

        private IEnumerator CountdownCoroutine(string inMsg, float inDuration)
        {
            float timeLeft = inDuration;
            // Ticks once a second, showing the rounded-up seconds left. For 3.5 s it shows 4, 3,
            // 2, 1; for 3 s it shows 3, 2, 1. This runs apart from DelayDestroy.
            while (timeLeft > 0f)
            {
                if (this.notificationView != null)
                {
                    this.notificationView.SetFormatMessage(inMsg, Mathf.CeilToInt(timeLeft).ToString());
                }
                yield return new WaitForSeconds(1f);
                timeLeft -= 1f;
            }
            this.countdownCoroutine = null;
        }

        public override void FadeIn()
        {
            if (this.notificationView != null)
            {
                this.notificationView.FadeIn();
            }
        }

        public override void FadeOut(Action callback)
        {
            if (this.notificationView != null)
            {
                this.notificationView.FadeOut(callback);
            }
            else
            {
                // With no view there is nothing to fade, so the callback runs at once.
                callback?.Invoke();
            }
        }

        public override void StopFading()
        {
            if (this.notificationView != null)
            {
                this.notificationView.StopFading();
            }
        }

        public override IEnumerator DelayDestroy(float time, Action onDestroyedCallback)
        {
            yield return new WaitForSeconds(time);
            this.FadeOut(onDestroyedCallback);
        }
    }
}
