/*
 * Fades a CanvasGroup that holds a message, a confirm button label and a close button. The text
 * setters write either the message or the label. SetCloseButtonVisible shows or hides the close
 * button. FadeIn, FadeOut and StopFading share one coroutine slot, so each replaces the fade in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
namespace VRMeeting.Notification
{
    public class ViewerVfbSessionButtonNotificationView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI messageText;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private TextMeshProUGUI confirmButtonText;

        [SerializeField]
        private Button closeButton;

        private IEnumerator fadeCoroutine;
        public void SetConfirmButtonText(string buttonText)
        {
            // The label is optional; with none assigned, the text is dropped.
            if (confirmButtonText != null)
            {
                confirmButtonText.text = buttonText;
            }
        }
        public void SetCloseButtonVisible(bool value) 
        {
            // A missing button, or one already in the requested state, is left alone.
            SetButtonVisible(closeButton, value);
        }
        public void SetMessage(string message)
        {
            messageText.text = message;
        }

        public void SetMessage(string name, string message)
        {
            // The name is bolded with a rich-text tag, and the message follows directly with no
            // separator.
            messageText.text = string.Format("<b>{0}</b>{1}", name, message);
        }
      
        public void SetFormatMessage(string message, params string[] paramsStr)
        {
            // Composite format string; placeholder indexes past paramsStr throw FormatException.
            messageText.text = string.Format(message, paramsStr);
        }

        public void SetAlpha(float alpha)
        {
            // Sets opacity directly. A running fade continues from this value.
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
            // Leaves alpha mid-fade and discards any pending fade-out callback.
            if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
        }

        IEnumerator FadeInCoroutine()
        {
            while (canvasGroup.alpha <= 0.99f)
            {
                yield return null;
                // Each frame covers 10% of the gap to 1, so from 0 it takes 44 frames to pass 0.99
                // before snapping to 1.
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
            // Reached only if no later fade call stopped this coroutine first.
            callback?.Invoke();
        }
        private void SetButtonVisible(Button theButton, bool value)
        {
            if (theButton != null)
            {
                SetGameObjectActive(theButton.gameObject, value);
            }
        }
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // Null objects are ignored, and SetActive runs only when the active state actually
            // changes.
            if (obj != null && obj.activeSelf != value)
                obj.SetActive(value);
        }
    }

}
