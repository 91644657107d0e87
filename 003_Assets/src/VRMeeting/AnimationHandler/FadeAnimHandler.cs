using System;
using System.Collections;
using UnityEngine;

namespace VRMeeting.AnimationHandler
{
    /// <summary>
    /// Appear and disappear by fading the alpha of the object's canvas group.
    /// </summary>
    public class FadeAnimHandler : MonoBehaviour, IAnimHandler
    {
        [SerializeField] private CanvasGroup canvasGroup = null;
        [SerializeField] private float fadeSeconds = 0.5f;

        private Coroutine fadeCoroutine;

        public void Appear(Action callback = null)
        {
            // Activate first, because Unity will not start a coroutine on an inactive object.
            gameObject.SetActive(true);
            StartFade(1f, false, callback);
        }

        public void Disappear(bool isNeedDestroy, Action callback = null)
        {
            // Disappear never deactivates. Without destroy, the object stays active at alpha 0.
            StartFade(0f, isNeedDestroy, callback);
        }

        private void StartFade(float targetAlpha, bool destroyAtEnd, Action callback)
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            // A new fade replaces a running one, and the stopped fade's callback and destroy are
            // dropped.
            if (fadeCoroutine != null)
            {
                StopCoroutine(fadeCoroutine);
            }
            fadeCoroutine = StartCoroutine(FadeCoroutine(targetAlpha, destroyAtEnd, callback));
        }

        private IEnumerator FadeCoroutine(float targetAlpha, bool destroyAtEnd, Action callback)
        {
            // Without a canvas group nothing fades, but the callback and destroy still run at
            // once.
            if (canvasGroup != null)
            {
                // Starting from the current alpha lets an interrupted fade resume. If it stopped
                // at 0.4, fading in covers 0.4 to 1.
                float startAlpha = canvasGroup.alpha;
                float time = 0f;
                while (time < fadeSeconds)
                {
                    time += Time.deltaTime;
                    canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, fadeSeconds > 0f ? time / fadeSeconds : 1f);
                    yield return null;
                }
                canvasGroup.alpha = targetAlpha;
            }

            // Cleared before the callback, so a callback that starts a new fade does not stop this
            // coroutine.
            fadeCoroutine = null;
            callback?.Invoke();

            if (destroyAtEnd)
            {
                Destroy(gameObject);
            }
        }
    }
}
