/*
 * Fades a mute notification in and out by driving one alpha value, which is applied both to the
 * icon material's _Alpha property and to the text colour's alpha. Only one fade coroutine runs at
 * a time. Starting either fade stops the current one, and the new fade continues from the shared
 * currentAlpha instead of jumping to an end value. Awake must run before any fade, because it
 * caches the material and applies the starting alpha of 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    ///     靜音提醒浮動介面按鈕.
    /// </summary>
    public class MuteNotificationView : MenuView
    {
        [SerializeField]
        private TMPro.TextMeshPro notificationText;

        /// <summary>
        ///     取得按鈕UI的 圖示.
        /// </summary>
        [SerializeField]
        private MeshRenderer iconMeshRenderer;

        //取得圖疊中的材質 按鈕圖示
        private Material iconMaterial;

        private float currentAlpha = 0;
        private IEnumerator fadeCoroutine = null;

        private void Awake()
        {
            // Renderer.material returns an instance owned by this renderer, so changing _Alpha
            // here does not touch other objects that use the same material asset.
            iconMaterial = iconMeshRenderer.material;
            this.SetAlpha(currentAlpha);
        }

        public void ChangeLanguage()
        {
            notificationText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_Mute").ToUpper();
        }

        public void FadeIn()
        {
            if (fadeCoroutine != null) { StopCoroutine(fadeCoroutine); }
            fadeCoroutine = FadeInCoroutine();
            StartCoroutine(fadeCoroutine);
            
        }
        public void FadeOut()
        {
            if (fadeCoroutine != null) { StopCoroutine(fadeCoroutine); }
            fadeCoroutine = FadeOutCoroutine();
            StartCoroutine(fadeCoroutine);
        }

        private void SetAlpha(float alpha)
        {
            iconMaterial.SetFloat("_Alpha", alpha);
            var _color = notificationText.color;
            _color.a = alpha;
            notificationText.color = _color;
        }
        /// <summary>
        /// Each frame, the alpha moves 10% of the remaining distance toward 1. Starting from 0,
        /// that gives 0.1, then 0.19, then 0.271. The new value is applied on the next pass.
        /// </summary>
        public IEnumerator FadeInCoroutine()
        {
            while (currentAlpha <= 1) {
                SetAlpha(currentAlpha);
                yield return null;
                currentAlpha = Mathf.Lerp(currentAlpha, 1, 0.1f);
            }
            currentAlpha = 1;
            SetAlpha(currentAlpha);
        }

        public IEnumerator FadeOutCoroutine()
        {
            // This mirrors the fade-in, moving 10% of the way toward 0 each frame. For example, 1
            // becomes 0.9, then 0.81.
            while (currentAlpha >= 0) {
                SetAlpha(currentAlpha);
                yield return null;
                currentAlpha = Mathf.Lerp(currentAlpha, 0, 0.1f);
            }
            currentAlpha = 0;
            SetAlpha(currentAlpha);
        }
    }
}
