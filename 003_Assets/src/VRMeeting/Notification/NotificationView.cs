/*
 * Renders a notification as an icon mesh and a TextMeshPro label whose opacity is the product of
 * two factors. currentAlpha is driven by FadeIn and FadeOut, and visibility by Show, Hide and
 * HideImmediate. Each pair has its own coroutine slot, so a fade and a show or hide can run
 * together. UpdateAlpha writes the product to the icon shader's _Alpha and the label colour's
 * alpha.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;

namespace VRMeeting.Notification
{
    public class NotificationView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro notificationText;

        [SerializeField]
        private MeshRenderer iconMeshRenderer;

        IEnumerator fadeCoroutine;
        IEnumerator showHideCoroutine;

        private Material iconMaterial;
        /// <summary>
        /// Starts at 0, so a new notification stays invisible until FadeIn. Visibility starts at 1,
        /// so fading in alone makes it visible.
        /// </summary>
        float currentAlpha = 0f;
        float visibility = 1f;

        private Material IconMaterial {
            get
            {
                // Renderer.material returns a per-renderer copy, so icon changes here do not reach
                // the shared material. The lazy fetch also serves calls that arrive before Awake.
                if (iconMaterial == null)
                {
                    iconMaterial = iconMeshRenderer.material;
                }

                return iconMaterial;
            }
        }

        void Awake()
        {
            iconMaterial = iconMeshRenderer.material;
            UpdateAlpha();
        }

        public void SetIcon(Texture iconTexture, Color color)
        {
            IconMaterial.SetTexture("_MainTex", iconTexture);
            IconMaterial.SetColor("_Color", color);
        }

        public void SetMessage(string message, Color color)
        {
            notificationText.text = message;
            // The color's own alpha replaces the faded alpha on the label until UpdateAlpha runs
            // again.
            notificationText.color = color;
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

        public void Show()
        {
            if (showHideCoroutine != null) StopCoroutine(showHideCoroutine);

            showHideCoroutine = ShowCoroutine();
            StartCoroutine(showHideCoroutine);
        }

        public void Hide()
        {
            if (showHideCoroutine != null) StopCoroutine(showHideCoroutine);

            showHideCoroutine = HideCoroutine();
            StartCoroutine(showHideCoroutine);
        }

        public void HideImmediate()
        {
            // Visibility drops to 0 in one step while currentAlpha is kept, so a later Show
            // returns to the faded-in level.
            visibility = 0f;
            UpdateAlpha();
        }


        void UpdateAlpha()
        {
            // Example: currentAlpha 0.5 with visibility 0.5 gives opacity 0.25.
            IconMaterial.SetFloat("_Alpha", currentAlpha * visibility);


            var color = notificationText.color;
            color.a = currentAlpha * visibility;
            notificationText.color = color;
        }

        public IEnumerator FadeInCoroutine()
        {
            // Alpha is written before the yield, so each frame shows the previous step. From 0 it
            // climbs 0.1, 0.19, 0.271 and leaves the loop after 44 steps above 0.99, then snaps to
            // 1.
            while (currentAlpha <= 0.99f)
            {
                UpdateAlpha();
                yield return null;
                currentAlpha = Mathf.Lerp(currentAlpha, 1f, 0.1f);
            }
            currentAlpha = 1f;
            UpdateAlpha();
        }

        public IEnumerator FadeOutCoroutine(Action callback)
        {
            
            while (currentAlpha >= 0.01f)
            {
                UpdateAlpha();
                yield return null;
                currentAlpha = Mathf.Lerp(currentAlpha, 0f, 0.1f);
            }
            currentAlpha = 0f;
            UpdateAlpha();
            // Reached only if the fade hits zero. A FadeIn or another FadeOut that stops this
            // coroutine skips the callback.
            callback?.Invoke();
        }

        public IEnumerator ShowCoroutine()
        {
            // Uses the same 10%-per-frame easing as the fades, applied to visibility. It takes 44
            // frames from 0.
            while (visibility <= 0.99f)
            {
                UpdateAlpha();
                yield return null;
                visibility = Mathf.Lerp(visibility, 1f, 0.1f);
            }
            visibility = 1f;
            UpdateAlpha();
        }

        public IEnumerator HideCoroutine()
        {
            while (visibility >= 0.01f)
            {
                UpdateAlpha();
                yield return null;
                visibility = Mathf.Lerp(visibility, 0f, 0.1f);
            }
            visibility = 0f;
            UpdateAlpha();
        }
    }
}
