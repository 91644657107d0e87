/*
 * Renders a notification card made of an icon area, a rich-text message line and a CanvasGroup
 * whose alpha is faded. The icon area shows either a standing icon or a loaded snapshot. Each icon
 * request stores one completion callback and runs it once the icon is set, has failed, or needs no
 * loading; the controller relies on this callback to start the fade. Fades run as a single tracked
 * coroutine, so a new fade or StopFading cancels the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Users;

namespace VRMeeting.Notification
{
    public class ParticipantInfoNotificationView : MonoBehaviour
    {
        [SerializeField]
        private GameObject avatarRoot;
        [SerializeField]
        private Image snapshotImage;
        [SerializeField]
        private TextMeshProUGUI messageText;
        /// <summary>
        /// The three icon objects are treated as mutually exclusive by EnableAvatarIcon, and any of
        /// them may be left unassigned.
        /// </summary>
        [SerializeField]
        private GameObject defaultSnapshotObj;
        [SerializeField]
        private GameObject standingSnapshotObj;
        [SerializeField]
        private GameObject snapshotObj;
        [SerializeField]
        private CanvasGroup canvasGroup;

        /// <summary>
        /// Holds only the latest request's callback; download callbacks read this field when they
        /// fire, so they run whichever callback was stored last.
        /// </summary>
        private Action onRequestSnapshotFinished;

        /// <summary>
        /// The running fade, kept so the next FadeIn, FadeOut or StopFading can stop it; it is not
        /// cleared when a fade ends.
        /// </summary>
        private IEnumerator fadeCoroutine;

        /// <summary>
        /// No loading is needed, so the callback runs before this method returns.
        /// </summary>
        public void SetStandingIconFormat(Action onRequestSnapshotFinished)
        {
            Debug.Log("[ParticipantInfoNotificationView][SetStandingIconFormat]");

            this.onRequestSnapshotFinished = onRequestSnapshotFinished;

            EnableAvatarIcon(standingSnapshotObj);

            this.onRequestSnapshotFinished?.Invoke();
        }

        /// <summary>
        /// Shows the avatar area and activates go among the assigned icon objects, deactivating the
        /// rest; if go is null or is not one of them, all three end up inactive.
        /// </summary>
        private void EnableAvatarIcon(GameObject go)
        {
            if (null != avatarRoot)
            {
                avatarRoot.SetActive(true);
            }

            List<GameObject> list = new List<GameObject>();
            if (null != defaultSnapshotObj)
            {
                list.Add(defaultSnapshotObj);
            }
            if (null != standingSnapshotObj)
            {
                list.Add(standingSnapshotObj);
            }
            if (null != snapshotObj)
            {
                list.Add(snapshotObj);
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == go)
                {
                    list[i].SetActive(true);
                }
                else
                {
                    list[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides the whole avatar area; the argument does not affect the result.
        /// </summary>
        private void EnableSymbolIcon(GameObject go)
        {
            avatarRoot.SetActive(false);
        }

        /// <summary>
        /// Completion depends on the snapshot manager calling back; either outcome runs the stored
        /// callback.
        /// </summary>
        public void SetSnapshot(User user, Action onRequestSnapshotFinished)
        {
            Debug.Log("[ParticipantInfoNotificationView][SetSnapshot] : user");

            this.onRequestSnapshotFinished = onRequestSnapshotFinished;
            VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(
                user,
                OnLoadAvatarSnapshotSucceeded,
                OnLoadAvatarSnapshotFailed);
        }

        /// <summary>
        /// Uses a cached texture when one exists, otherwise downloads a 256-wide version; with no
        /// target image or no URL, the callback runs at once and the icon state is left as it was.
        /// </summary>
        public void SetSnapshot(string iconUrl, Action onRequestSnapshotFinished)
        {
            this.onRequestSnapshotFinished = onRequestSnapshotFinished;

            if (snapshotImage != null && !string.IsNullOrEmpty(iconUrl))
            {
                Texture2D texture = VRMeetingImageDownloadManager.instance.GetTexture(iconUrl);
                if (texture == null)
                {
                    VRMeetingImageDownloadManager.instance.DownloadImage(iconUrl, VRMeetingImageDownloadManager.ResizeLevel.Width_256,
                        (url, t2d) =>
                        {
                            // The URL check stops a reply for another URL from setting this image;
                            // with a null texture or a mismatched URL, this path runs no callback.
                            if (t2d != null && iconUrl == url)
                            {
                                snapshotImage.sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), Vector2.zero);
                                EnableAvatarIcon(snapshotObj);
                                this.onRequestSnapshotFinished?.Invoke();
                            }
                        },
                        (url) =>
                        {
                            // A failed download still completes the request, so the notification
                            // shows with whatever icon it already had.
                            this.onRequestSnapshotFinished?.Invoke();
                        });
                }
                else
                {
                    snapshotImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                    EnableAvatarIcon(snapshotObj);
                    this.onRequestSnapshotFinished?.Invoke();
                }

            }
            else
            {
                this.onRequestSnapshotFinished?.Invoke();
            }


        }

        /// <summary>
        /// LoadImage replaces the initial size with the decoded image's dimensions, so the
        /// constructor's width and height do not limit the result.
        /// </summary>
        private Texture2D LoadTexture(string filePath)
        {
            byte[] decodeImage = File.ReadAllBytes(filePath);
            Texture2D texture = new Texture2D(40, 42);
            texture.LoadImage(decodeImage);

            return texture;
        }

        public void SetMessage(string message)
        {
            messageText.text = message;
        }

        /// <summary>
        /// The name becomes bold TextMeshPro rich text placed directly before message, with no
        /// separator.
        /// </summary>
        public void SetMessage(string name, string message)
        {
            messageText.text = $"<b>{name}</b>{message}";
        }

        /// <summary>
        /// Without names, the template is shown raw with its placeholders; with names, entries fill
        /// {0}, {1}, … in order, and too few names for the template makes string.Format throw.
        /// </summary>
        public void SetPersonalOfficeMessage(string[] names, string message)
        {
            if (names != null && names.Length > 0)
            {
                message = string.Format(message, names);
            }

            messageText.text = message;
        }


        /// <summary>
        /// A placeholder index beyond the length of paramsStr makes string.Format throw a
        /// FormatException.
        /// </summary>
        public void SetFormatMessage(string message, params string[] paramsStr)
        {
            messageText.text = string.Format(message, paramsStr);
        }

        public void SetAlpha(float alpha)
        {
            canvasGroup.alpha = alpha;
        }

        /// <summary>
        /// Stopping the previous coroutine first leaves only one fade adjusting alpha; a fade-out
        /// interrupted this way never runs its callback.
        /// </summary>
        public void FadeIn()
        {
            if (fadeCoroutine != null)
            {
                StopCoroutine(fadeCoroutine);
            }
            fadeCoroutine = FadeInCoroutine();
            StartCoroutine(fadeCoroutine);
        }

        public void FadeOut(Action callback)
        {
            if (fadeCoroutine != null)
            {
                StopCoroutine(fadeCoroutine);
            }
            fadeCoroutine = FadeOutCoroutine(callback);
            StartCoroutine(fadeCoroutine);
        }

        /// <summary>
        /// The field still points at the stopped coroutine, and alpha stays where it was.
        /// </summary>
        public void StopFading()
        {
            if (fadeCoroutine != null)
            {
                StopCoroutine(fadeCoroutine);
            }
        }

        /// <summary>
        /// A null texture keeps the current icon but still completes the request.
        /// </summary>
        private void OnLoadAvatarSnapshotSucceeded(Texture2D texture, int genderIdx, bool isDefaultAvatar)
        {
            Debug.LogError($"[ParticipantInfoNotificationView::OnLoadAvatarSnapshotSucceeded]");
            if (texture != null)
            {
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, snapshotImage, genderIdx, isDefaultAvatar);
                EnableAvatarIcon(snapshotObj);
            }
            onRequestSnapshotFinished?.Invoke();
        }

        private void OnLoadAvatarSnapshotFailed(string errorMessage)
        {
            Debug.LogError($"[ParticipantInfoNotificationView::OnLoadAvatarSnapshotFailed] Error message: {errorMessage}");
            onRequestSnapshotFinished?.Invoke();
        }

        /// <summary>
        /// Each frame, alpha moves 10% of the remaining distance toward 1: from 0 it goes 0.1,
        /// 0.19, 0.271, … and passes 0.99 after 44 frames, then snaps to 1, so the duration depends
        /// on frame rate.
        /// </summary>
        private IEnumerator FadeInCoroutine()
        {
            while (canvasGroup.alpha <= 0.99f)
            {
                // Yielding first leaves alpha unchanged during the frame in which the fade starts.
                yield return null;
                canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1f, 0.1f);
            }
            canvasGroup.alpha = 1f;
        }

        /// <summary>
        /// Mirrors the fade-in: from 1, alpha falls by 10% per frame, drops below 0.01 after 44
        /// frames and is set to 0, and only then does the callback run.
        /// </summary>
        private IEnumerator FadeOutCoroutine(Action callback)
        {
            while (canvasGroup.alpha >= 0.01f)
            {
                yield return null;
                canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 0f, 0.1f);
            }
            canvasGroup.alpha = 0f;

            callback?.Invoke();
        }

        /// <summary>
        /// Destroys the sprite the image currently holds; its texture is left alone.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[ParticipantInfoNotificationView::OnDestroy]");
            if (snapshotImage != null && snapshotImage.sprite != null)
            {
                Debug.Log("Destroy sprite of snapshotImage");
                Destroy(snapshotImage.sprite);
            }
        }
    }
}
