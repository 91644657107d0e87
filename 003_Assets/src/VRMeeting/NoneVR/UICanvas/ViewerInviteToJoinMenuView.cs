/*
 * Shows an invitation card with the inviting user's name, an avatar snapshot and localized
 * accept/decline labels. Either SetUserInfo overload sets the name immediately and starts an
 * asynchronous snapshot load. A successful load writes the texture into the avatar image's
 * material; a failed load applies the serialized default icon instead. ClearNonReusedAsset later
 * destroys the texture stored in that material under _TiledTex, so it is meant to run once the
 * card's avatar is no longer shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Common;
using VRMeeting.Menu;
using VRMeeting.Users;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerInviteToJoinMenuView : MenuView
    {
        private const string acceptLocalizationKey = "STRING_MessageMenu_Btn_Accept";
        private const string denyLocalizationKey = "STRING_BtnHint_Decline";
        private const string requestJoinTextLocalizationKey = "STRING_Viverse_ContentWindow_Invitation_Content";
        /// <summary>
        /// Material texture property that ClearNonReusedAsset reads back in order to destroy the
        /// loaded avatar texture.
        /// </summary>
        private const string material_CustomAvatarIcon_textureName = "_TiledTex";

        [SerializeField] private TextMeshProUGUI denyButtonText = default;
        [SerializeField] private TextMeshProUGUI acceptButtonText = default;
        [SerializeField] private TextMeshProUGUI nameText = default;
        [SerializeField] private TextMeshProUGUI requestJoinText = default;
        [SerializeField] private Texture2D defaultAvatarIcon;
        [SerializeField] private Image avatarIconImage = default;
        [SerializeField] private Button acceptButton = default;

        public void ChangeLanguage()
        {
            SetText(acceptButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(acceptLocalizationKey));
            SetText(denyButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue(denyLocalizationKey));
            SetText(requestJoinText, SmartLocalization.LanguageManager.Instance.GetTextValue(requestJoinTextLocalizationKey));
        }

        public void SetUserName(string value)
        {
            SetText(nameText, value);
        }

        /// <summary>
        /// Takes the display name from the User's profile and lets the snapshot manager resolve the
        /// avatar from the User itself.
        /// </summary>
        public void SetUserInfo(User user)
        {
            UserProfile userProfile = user.Profile;
            
            SetText(nameText, userProfile.Name);
            
            VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(
                user, 
                OnLoadedAvatarSucceed, 
                OnLoadedAvatarFailed
                );
        }

        /// <summary>
        /// Same flow as the User overload, but driven by raw identifiers when no User object is
        /// available.
        /// </summary>
        public void SetUserInfo(string userId, string userName, int avatarIndex, long avatarId)
        {
            SetText(nameText, userName);
            
            VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(
                userId,
                avatarIndex,
                avatarId,
                OnLoadedAvatarSucceed,
                OnLoadedAvatarFailed
            );
        }

        /// <summary>
        /// Assigns interactable only when it differs from the requested value.
        /// </summary>
        public void EnableAcceptButton(bool value)
        {
            if (acceptButton != null && acceptButton.interactable != value)
            {
                acceptButton.interactable = value;
            }
        }

        /// <summary>
        /// Destroys whichever texture is bound to _TiledTex on the avatar material.
        /// </summary>
        public override void ClearNonReusedAsset()
        {
            Debug.Log($"[{GetType().Name}][ClearNonReusedAsset]");
            Destroy(avatarIconImage.material.GetTexture(material_CustomAvatarIcon_textureName));
        }

        private void OnLoadedAvatarSucceed(Texture2D texture, int genderIdx, bool isDefaultAvatar)
        {
            Debug.Log($"[{GetType().Name}][OnLoadedAvatarSucceed]");
            if (avatarIconImage != null)
            {
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, avatarIconImage.material, genderIdx, isDefaultAvatar);
            }
            else
            {
                Debug.LogError($"[{GetType().Name}][OnLoadedAvatarSucceed] Can't find UI.");
            }
        }

        private void OnLoadedAvatarFailed(string errorMsg)
        {
            Debug.LogError($"[{GetType().Name}][OnLoadedAvatarFailed]: {errorMsg}");
            // Matches the control bar's fallback: gender index 1 with the default flag set, using
            // the serialized default icon.
            int genderIdx = 1;
            if (avatarIconImage != null)
            {
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, avatarIconImage.material, genderIdx, true);
            }
            else
            {
                Debug.LogError($"[{GetType().Name}][OnLoadedAvatarFailed] Can't find UI.");
            }
        }

        void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }
    }
}
