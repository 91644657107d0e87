/*
 * Fills in the user's welcome text, name and avatar image. The avatar comes from the snapshot
 * manager's cached self snapshot. If loading fails, the supplied default icon is used instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using VRMeeting.Users;

namespace VRMeeting.NoneVR {
    public class ViewerSelfieView : MenuView {
        [SerializeField]
        private TextMeshProUGUI welcomeText;
        [SerializeField]
        private TextMeshProUGUI userName;
        [SerializeField]
        private Image userImage;

        /// <summary>
        /// Turning off raycastTarget makes the image ignore pointer hits, so it cannot be clicked.
        /// </summary>
        public void SetItemInteractable(bool value) {
            if (null != userImage) userImage.raycastTarget = value;
        }

        public void SetupAvatarTexture(User user, Texture2D defaultAvatarIcon) {
            if (null == userImage) {
                Debug.LogError("[ViewerSelfieView::SetupAvatarTexture] Can't find image component");
                return;
            }

            // The image's material is read now and captured by both callbacks. Whichever callback
            // fires works on this material, even if it completes later.
            Material defaultMaterial = userImage.material;
            VRMeetingAvatarSnapshotManager.instance.LoadSelfAvatarSnapshotFromCache(
                delegate (Texture2D texture, int genderIdx, bool isDefaultAvatar) {
                    // The user's name is passed through GetHideString before it is logged.
                    Debug.Log($"[ViewerSelfieView::OnLoadedAvatarSucceed] name:{SyncStringUtils.GetHideString(user.Profile.Name, 1)}, isDefault:{isDefaultAvatar}");
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, defaultMaterial, genderIdx, isDefaultAvatar);
                },
                delegate (string errorMsg) {
                    Debug.LogError($"[ViewerSelfieView::OnLoadedAvatarFailed] name:{SyncStringUtils.GetHideString(user.Profile.Name, 1)}, msg:{errorMsg}");
                    // The failure path always uses gender index 1 and marks the result as a
                    // default avatar, whatever the user's data is.
                    int genderIdx = 1;
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, defaultMaterial, genderIdx, true);
                });
        }

        public void SetUserNameText(string value) {
            if (null != userName) userName.SetText(value);
        }

        public void OnLanguageChange() {
            if (null != welcomeText) welcomeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_RoomLoginMenu_Title_Welcome");
        }
    }
}
