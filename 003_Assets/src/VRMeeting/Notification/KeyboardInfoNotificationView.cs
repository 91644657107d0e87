/*
 * Fades a CanvasGroup in and out and sets its message text. FadeIn and FadeOut share one coroutine
 * slot, so starting either stops the other. A fade-out stopped this way never calls its callback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;

namespace VRMeeting.Notification
{
    public class KeyboardInfoNotificationView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI messageText;

        [SerializeField]
        private CanvasGroup canvasGroup;

        private Action onRequestSnapshotFinished;
        private IEnumerator fadeCoroutine;

        public void SetMessage(string message)
        {
            // Formatting through {0} turns a null message into an empty string.
            messageText.text = string.Format("{0}", message);
        }
        public void SetAlpha(float alpha)
        {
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

        IEnumerator FadeInCoroutine()
        {
            // Each frame, alpha moves 10% of the way to 1. From 0 it goes 0.1, 0.19, 0.271 and
            // passes 0.99 after 44 frames, then snaps to 1.
            while (canvasGroup.alpha <= 0.99f)
            {
                yield return null;
                canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1f, 0.1f);
            }
            canvasGroup.alpha = 1f;
        }

        IEnumerator FadeOutCoroutine(Action callback)
        {

            // This mirrors the fade-in. From 1, alpha goes 0.9, 0.81 and so on, dropping below
            // 0.01 after 44 frames. It then snaps to 0 and invokes the callback.
            while (canvasGroup.alpha >= 0.01f)
            {
                yield return null;
                canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 0f, 0.1f);
            }
            canvasGroup.alpha = 0f;
            callback?.Invoke();
        }
    }

}
