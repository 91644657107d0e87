/*
 * Renders one user's profile card: name, title and email texts, a head icon, a call button, and
 * five status markers with a localized status label. SetHeadIcon uses a texture already held by
 * VRMeetingImageDownloadManager or else starts a download. It remembers the last requested url so
 * that a late reply for an older url is dropped. SetOnlineStatus maps a status string to one
 * marker and its text, falling back to offline.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class UserProfileView : MonoBehaviour
    {
        /// <summary>
        /// Head icon
        /// </summary>
        [SerializeField]
        private Image imageHeadIcon;

        /// <summary>
        /// Name
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI textName;

        /// <summary>
        /// Offline
        /// </summary>
        [SerializeField]
        private GameObject goOffline;

        /// <summary>
        /// Online
        /// </summary>
        [SerializeField]
        private GameObject goOnline;

        /// <summary>
        /// BeRightBack
        /// </summary>
        [SerializeField]
        private GameObject goBeRightBack;

        /// <summary>
        /// Busy
        /// </summary>
        [SerializeField]
        private GameObject goBusy;

        /// <summary>
        /// DoNotDisturb
        /// </summary>
        [SerializeField]
        private GameObject goDoNotDisturb;

        /// <summary>
        /// Online status
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI textOnlineStatus;

        /// <summary>
        /// Title
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI textTitle;

        /// <summary>
        /// Email
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI textEmail;

        /// <summary>
        /// Call button
        /// </summary>
        [SerializeField]
        private InteractButton btnCall;

        /// <summary>
        /// Head icon url
        /// </summary>
        private string headIconUrl;

        /// <summary>
        /// Sprite shown when SetHeadIcon gets a null or empty url.
        /// </summary>
        [SerializeField]
        protected Sprite defaultHeadIcon;

        /// <summary>
        /// Set head icon
        /// </summary>
        /// <param name="url">Url</param>
        public void SetHeadIcon(string url)
        {
            // An empty url only sets the default sprite; headIconUrl keeps its earlier value.
            if(string.IsNullOrEmpty(url))
            {
                this.imageHeadIcon.sprite = defaultHeadIcon;
            }
            if (this.imageHeadIcon != null && !string.IsNullOrEmpty(url))
            {
                // Stored before the lookup so the download callbacks can compare their url with
                // the latest request.
                this.headIconUrl = url;
                Texture2D t2d = VRMeetingImageDownloadManager.instance.GetTexture(url);
                if (t2d == null)
                {
                    // The sprite changes only when the completion callback arrives; until then the
                    // previous sprite stays.
                    VRMeetingImageDownloadManager.instance.DownloadImage(url, VRMeetingImageDownloadManager.ResizeLevel.Width_256, this.OnDownloadHeadIconCompleted,
                        this.OnDownloadHeadIconFailed);
                }
                else
                {
                    // A cached texture is wrapped in a sprite covering the whole texture, with its
                    // pivot at the bottom-left corner.
                    this.imageHeadIcon.sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), Vector2.zero);
                }
            }
        }

        /// <summary>
        /// Set text
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="title">Title</param>
        /// <param name="email">Email</param>
        public void SetText(string name, string title, string email)
        {
            // Each text is written only if its field is assigned, so a layout lacking a title or
            // email text still works.
            if(this.textName != null)
            {
                this.textName.text = name;
            }
            if(this.textTitle != null)
            {
                this.textTitle.text = title;
            }
            if(this.textEmail != null)
            {
                this.textEmail.text = email;
            }
        }

        /// <summary>
        /// Set online status
        /// </summary>
        /// <param name="status">Online status</param>
        public void SetOnlineStatus(string status)
        {
            // Local helper that skips the label when its field is unassigned.
            void SetOnlineStatusText(string text)
            {
                if (this.textOnlineStatus != null)
                {
                    this.textOnlineStatus.text = text;
                }
            }

            // Null or empty input is logged as an error and shown as offline.
            if (string.IsNullOrEmpty(status))
            {
                Debug.LogError("[UserProfileView][SetOnlineStatus] status is null or empty");
                SetGameObjectActive(goOffline, true);
                SetOnlineStatusText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_UserProfile_Status_Offline"));
                return;
            }

            // All five markers are hidden first, so after the switch exactly the one for the new
            // status is active, whatever was shown before.
            SetGameObjectActive(goOffline, false);
            SetGameObjectActive(goOnline, false);
            SetGameObjectActive(goBeRightBack, false);
            SetGameObjectActive(goBusy, false);
            SetGameObjectActive(goDoNotDisturb, false);

            // Strings are matched exactly and case-sensitively. For example, "be-right-back"
            // activates goBeRightBack with its localized label, while "Online" or any unknown
            // value reaches the default and is shown as offline.
            switch (status)
            {
                case "offline":
                    SetGameObjectActive(goOffline, true);
                    SetOnlineStatusText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_UserProfile_Status_Offline"));
                    break;
                case "online":
                    SetGameObjectActive(goOnline, true);
                    SetOnlineStatusText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_Online"));
                    break;
                case "be-right-back":           
                    SetGameObjectActive(goBeRightBack, true);
                    SetOnlineStatusText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BtnHint_SyncMenu_Brb"));             
                    break;
                case "busy":
                    SetGameObjectActive(goBusy, true);
                    SetOnlineStatusText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_UserProfile_Status_Busy"));
                    break;
                case "do-not-disturb":
                    SetGameObjectActive(goDoNotDisturb, true);
                    SetOnlineStatusText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Privacy_DoNotDisturb"));
                    break;
                default:
                    Debug.LogError($"[UserProfileView][SetOnlineStatus] status is not supported: {status}");
                    SetGameObjectActive(goOffline, true);
                    SetOnlineStatusText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_UserProfile_Status_Offline"));
                    break;
            }
        }

        /// <summary>
        /// Set call button enable
        /// </summary>
        /// <param name="isEnable">Whether enable call button</param>
        public void SetCallBtnEnable(bool isEnable)
        {
            // The button's collider is switched along with its state, so a disabled call button
            // also stops taking pointer hits.
            if(this.btnCall != null)
            {
                this.btnCall.SetBtnEnable(isEnable);
                this.btnCall.SetColliderEnable(isEnable);
            }
        }


        #region Event handler
        /// <summary>
        /// Callback of the head icon download completed
        /// </summary>
        /// <param name="url">Url</param>
        /// <param name="texture2D">Texture2D</param>
        private void OnDownloadHeadIconCompleted(string url, Texture2D texture2D)
        {
            // Ignores null textures and replies for a url other than the last requested one. For
            // example, a download for user A that finishes after SetHeadIcon was called for user B
            // is dropped.
            if (null != texture2D && headIconUrl == url)
            {
                if (this.imageHeadIcon != null)
                {
                    this.imageHeadIcon.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
                }
            }
        }

        /// <summary>
        /// Callback of the head icon download failed
        /// </summary>
        /// <param name="url">Url</param>
        private void OnDownloadHeadIconFailed(string url)
        {
            // Only failures for the current url are logged; the sprite is left as it was.
            if (headIconUrl == url)
            {
                Debug.LogError("[UserProfileView][OnDownloadHeadIconFailed] Download head icon failed");
            }
        }
        #endregion
        /// <summary>
        /// Calls SetActive only when the state changes, and skips unassigned objects.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (null != obj && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
