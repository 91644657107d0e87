/*
 * Drives one viewer notification card. It picks an icon and a background sprite for a severity,
 * writes plain, bold-name or formatted text into a TextMeshPro label, shows an avatar snapshot
 * that loads asynchronously, and fades the card by moving a CanvasGroup's alpha. Callers set the
 * content, then call FadeIn, and later call FadeOut. Any new fade stops the one in progress,
 * because fadeCoroutine is the single shared slot. Both snapshot handlers end by invoking the
 * callback given to SetSnapshot, whether the load succeeded or failed.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Users;

namespace VRMeeting.Notification
{
    public class ViewerOmniCommonNotificationView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI messageText = null;

        [SerializeField]
        private CanvasGroup canvasGroup = null;

        [SerializeField]
        private Image iconImage = null;

        [SerializeField]
        private Image backgroundImage = null;

        [SerializeField]
        private Image defaultSnapshotImage = null;

        [SerializeField]
        private Image snapshotImage = null;

        [SerializeField]
        private GameObject snapshotObj = null;

        /// <summary>
        /// Holds the callback from the latest SetSnapshot call. A second call overwrites it, so the
        /// earlier caller's callback is no longer held here.
        /// </summary>
        private Action onRequestSnapshotFinished = null;
        
        [SerializeField]
        private Sprite successIconSprite = null;

        [SerializeField]
        private Sprite noticeIconSprite = null;

        [SerializeField]
        private Sprite errorIconSprite = null;

        [SerializeField]
        private Sprite informationIconSprite = null;

        [SerializeField]
        private Sprite locationIconSprite = null;

        [SerializeField]
        private Sprite emailIconSprite = null;

        [SerializeField]
        private Sprite warningIconSprite = null;

        [SerializeField]
        private Sprite messageIconSprite = null;

        [SerializeField]
        private Sprite normalBgSprite = null;

        [SerializeField]
        private Sprite redBgSprite = null;

        [SerializeField]
        private Sprite yellowBgSprite = null;

        [SerializeField]
        private Sprite greenBgSprite = null;

        [SerializeField]
        private Sprite whiteBgSprite = null;


        /// <summary>
        /// Holds the running fade so FadeIn, FadeOut and StopFading can stop it. It is not cleared
        /// when a fade finishes or is stopped.
        /// </summary>
        private IEnumerator fadeCoroutine = null;

        /// <summary>
        /// Sets the icon sprite and the background sprite as a pair. Success uses green, Notice and
        /// Warning share yellow, Error uses red, Location uses white, and Information, Email and
        /// Message use the normal background.
        /// </summary>
        public void ShowNotificationIcon(OmniCommonNotificationView.NotificationIcon theIcon)
        {
            // None hides the icon and returns before the background is touched, so the card keeps
            // whatever background an earlier call set.
            if (theIcon == OmniCommonNotificationView.NotificationIcon.None)
            {
                this.SetImageActive(this.iconImage, false);
                return;
            }

            // A value that matches no branch below still shows the icon, with the sprites left
            // from before.
            this.SetImageActive(this.iconImage, true);

            if (theIcon == OmniCommonNotificationView.NotificationIcon.Success)
            {
                this.UpdateUGuiImageSprite(this.iconImage, successIconSprite);
                this.UpdateUGuiImageSprite(backgroundImage, greenBgSprite);    
            }
            else if (theIcon == OmniCommonNotificationView.NotificationIcon.Notice)
            {
                this.UpdateUGuiImageSprite(this.iconImage, noticeIconSprite);
                this.UpdateUGuiImageSprite(backgroundImage, yellowBgSprite);
            }
            else if (theIcon == OmniCommonNotificationView.NotificationIcon.Error)
            {
                this.UpdateUGuiImageSprite(this.iconImage, errorIconSprite);
                this.UpdateUGuiImageSprite(backgroundImage, redBgSprite);
            }

            else if (theIcon == OmniCommonNotificationView.NotificationIcon.Information)
            {
                this.UpdateUGuiImageSprite(this.iconImage, informationIconSprite);
                this.UpdateUGuiImageSprite(backgroundImage, normalBgSprite);
            }

            else if (theIcon == OmniCommonNotificationView.NotificationIcon.Location)
            {
                this.UpdateUGuiImageSprite(this.iconImage, locationIconSprite);
                this.UpdateUGuiImageSprite(backgroundImage, whiteBgSprite);
            }

            else if (theIcon == OmniCommonNotificationView.NotificationIcon.Email)
            {
                this.UpdateUGuiImageSprite(this.iconImage, emailIconSprite);
                this.UpdateUGuiImageSprite(backgroundImage, normalBgSprite);
            }

            else if (theIcon == OmniCommonNotificationView.NotificationIcon.Warning)
            {
                this.UpdateUGuiImageSprite(this.iconImage, warningIconSprite);
                this.UpdateUGuiImageSprite(backgroundImage, yellowBgSprite);
            }

            else if (theIcon == OmniCommonNotificationView.NotificationIcon.Message)
            {
                this.UpdateUGuiImageSprite(this.iconImage, messageIconSprite);
                this.UpdateUGuiImageSprite(backgroundImage, normalBgSprite);

            }
        }

        /// <summary>
        /// Only starts the load. The snapshot object and the image toggles are set later by one of
        /// the two handlers.
        /// </summary>
        public void SetSnapshot(User user, Action onRequestSnapshotFinished)
        {
            Debug.Log("[ViewerOmniCommonNotificationView::SetSnapshot] : user");
            this.onRequestSnapshotFinished = onRequestSnapshotFinished;
            VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(user, OnLoadAvatarSnapshotSucceeded, OnLoadAvatarSnapshotFailed);
        }

        /// <summary>
        /// A non-null texture is passed with snapshotImage, gender index and default flag to
        /// SetupAvatarTexture, and the snapshot object is shown. With a null texture both steps are
        /// skipped, but the image toggles and the callback below still run.
        /// </summary>
        private void OnLoadAvatarSnapshotSucceeded(Texture2D texture, int genderIdx, bool isDefaultAvatar)
        {
            Debug.Log("[ViewerOmniCommonNotificationView::OnLoadAvatarSnapshotSucceeded]");
            if (texture != null)
            {
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, snapshotImage, genderIdx, isDefaultAvatar);
                this.SetSnapshotVisible(true);
            }
            this.SetImageActive(defaultSnapshotImage, false);
            this.SetImageActive(snapshotImage, true);
            this.onRequestSnapshotFinished?.Invoke();
        }

        /// <summary>
        /// On failure the snapshot object is shown with the default image in place of the avatar.
        /// The same callback then runs, so the caller sees no difference from success except the
        /// logged error.
        /// </summary>
        private void OnLoadAvatarSnapshotFailed(string errorMessage)
        {
            Debug.LogError("[ViewerOmniCommonNotificationView::OnLoadAvatarSnapshotFailed] Error message: " + errorMessage);
            this.SetSnapshotVisible(true);
            this.SetImageActive(defaultSnapshotImage, true);
            this.SetImageActive(snapshotImage, false);
            this.onRequestSnapshotFinished?.Invoke();
        }

        public void SetIconVisible(bool isVisible)
        {
            this.SetImageActive(this.iconImage, isVisible);
        }

        public void SetSnapshotVisible(bool isVisible)
        {
            this.SetGameObjectActive(this.snapshotObj, isVisible);
        }
        
        public void SetMessage(string message)
        {
            this.messageText.text = message;
        }

        /// <summary>
        /// Wraps the name in TextMeshPro bold tags and puts message right after it with no
        /// separator. For example, ("Host", " joined") gives "&lt;b&gt;Host&lt;/b&gt; joined". An
        /// empty name leaves an empty bold pair, so only the message shows.
        /// </summary>
        public void SetMessage(string name, string message)
        {
            this.messageText.text = string.Format("<b>{0}</b>{1}", name, message);
        }

        /// <summary>
        /// The arguments fill {0}, {1} and so on in order. As with any string.Format call, a
        /// placeholder index beyond the supplied count throws FormatException.
        /// </summary>
        public void SetFormatMessage(string message, params string[] paramsStr)
        {
            this.messageText.text = string.Format(message, paramsStr);
        }

        /// <summary>
        /// If names is null or empty, the message is used as is and any {0} placeholders appear
        /// literally. Otherwise each name fills its index.
        /// </summary>
        public void SetPersonalOfficeMessage(string[] names, string message)
        {
            if (names != null && names.Length > 0)
            {
                message = string.Format(message, names);
            }

            this.messageText.text = message;
        }

        /// <summary>
        /// The controllers call this in Awake with 0 so the card is invisible before its first
        /// FadeIn.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            this.canvasGroup.alpha = alpha;
        }

        /// <summary>
        /// Replaces any running fade. A FadeIn during a FadeOut rises from the current alpha, and
        /// that FadeOut's callback is never invoked.
        /// </summary>
        public void FadeIn()
        {
            if (this.fadeCoroutine != null)
            {
                this.StopCoroutine(this.fadeCoroutine);
            }

            this.fadeCoroutine = this.FadeInCoroutine();
            this.StartCoroutine(this.fadeCoroutine);
        }

        public void FadeOut(Action callback)
        {
            if (this.fadeCoroutine != null)
            {
                this.StopCoroutine(this.fadeCoroutine);
            }

            this.fadeCoroutine = this.FadeOutCoroutine(callback);
            this.StartCoroutine(this.fadeCoroutine);
        }

        /// <summary>
        /// Freezes alpha at its current value. A pending FadeOut callback then never runs.
        /// </summary>
        public void StopFading()
        {
            if (this.fadeCoroutine != null)
            {
                this.StopCoroutine(this.fadeCoroutine);
            }
        }

        /// <summary>
        /// Each frame, alpha moves 10% of the remaining distance to 1. From 0 it goes 0.1, 0.19,
        /// 0.271, passes 0.99 after 44 frames, and is then set to exactly 1. The step is per frame,
        /// so the fade's length in seconds depends on the frame rate.
        /// </summary>
        private IEnumerator FadeInCoroutine()
        {
            while (this.canvasGroup.alpha <= 0.99)
            {
                // Because the yield comes first, the first change appears one frame later. If
                // alpha is already above 0.99, the loop is skipped and alpha snaps to 1 at once.
                yield return null;
                this.canvasGroup.alpha = Mathf.Lerp(this.canvasGroup.alpha, 1f, 0.1f);
            }

            this.canvasGroup.alpha = 1;
        }

        /// <summary>
        /// Mirrors the fade-in: from 1, alpha drops below 0.01 after 44 frames and is then forced
        /// to 0.
        /// </summary>
        private IEnumerator FadeOutCoroutine(Action callback)
        {
            while (this.canvasGroup.alpha >= 0.01)
            {
                yield return null;
                this.canvasGroup.alpha = Mathf.Lerp(this.canvasGroup.alpha, 0f, 0.1f);
            }

            this.canvasGroup.alpha = 0;

            // Reached only when the fade completes. DelayDestroy relies on this to report that the
            // card is gone.
            callback?.Invoke();
        }

        private void SetImageActive(Image theImg, bool value)
        {
            if (theImg != null)
            {
                this.SetGameObjectActive(theImg.gameObject, value);
            }
        }

        /// <summary>
        /// Ignores a null object and calls SetActive only when the state actually changes.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null)
            {
                if (obj.activeSelf != value)
                {
                    obj.SetActive(value);
                }
            }
        }

        private void UpdateUGuiImageSprite(Image target, Sprite sTexture)
        {
            if (target != null)
            {
                target.sprite = sTexture;
            }
        }
    }
}
