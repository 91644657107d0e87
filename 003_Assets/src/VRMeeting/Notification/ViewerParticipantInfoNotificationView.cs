/*
 * Fades a CanvasGroup holding a message and one of four status icons. The two Show…Icon methods
 * map either the network-monitor or the connection-status enum onto the same four icon objects.
 * The SetMessage overloads and SetFormatMessage write the text in different shapes. FadeIn,
 * FadeOut and StopFading share one coroutine slot, so each cancels whatever fade is running.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;

namespace VRMeeting.Notification
{
    public class ViewerParticipantInfoNotificationView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI messageText;

        [SerializeField]
        private CanvasGroup canvasGroup;

        /// <summary>
        /// Shared by both enums: Success, Notice, Error and Information from either one turn on the
        /// same four objects.
        /// </summary>
        [SerializeField]
        private GameObject connectionSuccessIcon;

        [SerializeField]
        private GameObject connectionNoticeIcon;

        [SerializeField]
        private GameObject connectionErrorIcon;

        [SerializeField]
        private GameObject connectionInformationIcon;

        private IEnumerator fadeCoroutine;
        public void ShowNetworkMonitorNotificationIcon(NetworkMonitorNotificationView.NotificationIcon theIcon)
        {
            // Only switches the matching icon on; icons enabled by earlier calls stay active. Max
            // changes nothing.
            if (NetworkMonitorNotificationView.NotificationIcon.Success == theIcon)
                SetGameObjectActive(connectionSuccessIcon, true);    
            else if (NetworkMonitorNotificationView.NotificationIcon.Error == theIcon)
                SetGameObjectActive(connectionErrorIcon, true);
            else if (NetworkMonitorNotificationView.NotificationIcon.Notice == theIcon)
                SetGameObjectActive(connectionNoticeIcon, true);
            else if (NetworkMonitorNotificationView.NotificationIcon.Information == theIcon)
                SetGameObjectActive(connectionInformationIcon, true);
        }
        public void ShowConnectionNotificationIcon(ConnectionStatusNotificationView.NotificationIcon theIcon)
        {
            // Same mapping and the same only-on behaviour, for the connection-status enum.
            if (ConnectionStatusNotificationView.NotificationIcon.Success == theIcon)
                SetGameObjectActive(connectionSuccessIcon, true);
            else if (ConnectionStatusNotificationView.NotificationIcon.Error == theIcon)
                SetGameObjectActive(connectionErrorIcon, true);
            else if (ConnectionStatusNotificationView.NotificationIcon.Notice == theIcon)
                SetGameObjectActive(connectionNoticeIcon, true);
            else if (ConnectionStatusNotificationView.NotificationIcon.Information == theIcon)
                SetGameObjectActive(connectionInformationIcon, true);
        }
        public void SetMessage(string message)
        {
            messageText.text = message;
        }

        public void SetMessage(string name, string message)
        {
            // Bolds the name with a rich-text tag and appends the message with no separator. For
            // example, ("A", " joined") shows a bold A followed by " joined".
            messageText.text = string.Format("<b>{0}</b>{1}",name, message);
        }
      
        public void SetFormatMessage(string message, params string[] paramsStr)
        {
            // message is a composite format string. A placeholder index past the end of paramsStr
            // throws FormatException.
            messageText.text = string.Format(message, paramsStr);
        }

        public void SetAlpha(float alpha)
        {
            // Does not stop a running fade, which keeps easing alpha from this new value.
            canvasGroup.alpha = alpha;
        }

        public void FadeIn()
        {
            if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);

            fadeCoroutine = FadeInCoroutine();
            StartCoroutine(fadeCoroutine);
        }

        public void FadeOut(Action callback)
        {
            if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);

            fadeCoroutine = FadeOutCoroutine(callback);
            StartCoroutine(fadeCoroutine);
        }
        public void StopFading()
        {
            // Freezes alpha where it is and drops any pending fade-out callback. The stopped
            // coroutine stays referenced, and stopping it again later has no effect.
            if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
        }

        IEnumerator FadeInCoroutine()
        {
            // Alpha rises by 10% of the remaining gap per frame: 0.1, 0.19, 0.271 from zero. It
            // crosses 0.99 after 44 frames and then snaps to 1.
            while (canvasGroup.alpha <= 0.99f)
            {
                yield return null;
                canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1f, 0.1f);
            }
            canvasGroup.alpha = 1f;
        }

        IEnumerator FadeOutCoroutine(Action callback)
        {

            while (canvasGroup.alpha >= 0.01f)
            {
                yield return null;
                canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 0f, 0.1f);
            }
            canvasGroup.alpha = 0f;
            // Invoked only when the fade completes without being stopped.
            callback?.Invoke();
        }
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // Skips null objects and objects already in the requested state, so SetActive is
            // called only for real changes.
            if (obj != null && obj.activeSelf != value)
                obj.SetActive(value);
        }
    }

}
