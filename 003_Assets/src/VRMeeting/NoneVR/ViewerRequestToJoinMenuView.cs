using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using VRMeeting.Users;

namespace VRMeeting.NoneVR
{
    // Viewer's "user asks to join" window: who asks (name and avatar snapshot) with the accept / reject buttons.
    public class ViewerRequestToJoinMenuView : MenuView
    {
        /// <summary>
        /// Avatar snapshot is drawn through snapshotMaterial, a copy of this image's material.
        /// </summary>
        [SerializeField] private TextMeshProUGUI userNameText = null;
        [SerializeField] private Image snapshotImage = null;
        [SerializeField] private Texture2D defaultAvatarIcon = null;

        // Labels and the keys of their localized strings.
        [SerializeField] private TextMeshProUGUI[] localizedTexts = new TextMeshProUGUI[0];
        [SerializeField] private string[] localizedTextKeys = new string[0];

        private Material snapshotMaterial = null;

        public void ChangeLanguage()
        {
            // Only indices present in both arrays are used, so an extra label or key is ignored.
            int count = Mathf.Min(localizedTexts.Length, localizedTextKeys.Length);
            for (int i = 0; i < count; i++)
            {
                // A missing label or empty key leaves that label's text as it is.
                if (localizedTexts[i] != null && !string.IsNullOrEmpty(localizedTextKeys[i]))
                {
                    localizedTexts[i].SetText(SmartLocalization.LanguageManager.Instance.GetTextValue(localizedTextKeys[i]));
                }
            }
        }

        public void SetUserName(string userName)
        {
            if (userNameText != null)
            {
                // A null name shows as empty text.
                userNameText.SetText(userName ?? string.Empty);
            }
        }

        public void SetUserInfo(User user)
        {
            // Without a profile nothing changes, so the previous name and snapshot stay shown.
            if (user == null || user.Profile == null)
            {
                return;
            }
            SetUserName(user.Profile.Name);
            LoadSnapshot((succ, fail) => VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(user, succ, fail));
        }

        public void SetUserInfo(string userId, string userName, int avatarIndex, long avatarId)
        {
            SetUserName(userName);
            LoadSnapshot((succ, fail) => VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(userId, avatarIndex, avatarId, succ, fail));
        }

        /// <summary>
        /// load receives the success and failure handlers. Without an image there is nothing to
        /// draw into.
        /// </summary>
        private void LoadSnapshot(Action<Action<Texture2D, int, bool>, Action<string>> load)
        {
            if (snapshotImage == null)
            {
                return;
            }
            // The material is copied once per view so setting the avatar texture leaves the shared
            // material of other images untouched. Later calls reuse the copy.
            if (snapshotMaterial == null && snapshotImage.material != null)
            {
                snapshotMaterial = new Material(snapshotImage.material);
                snapshotImage.material = snapshotMaterial;
            }
            Material material = snapshotMaterial;
            if (material == null)
            {
                return;
            }
            // With no snapshot manager the default icon is shown, with gender index 1 and the
            // default-avatar flag.
            if (VRMeetingAvatarSnapshotManager.instance == null)
            {
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, material, 1, true);
                return;
            }
            load((Texture2D texture, int genderIdx, bool isDefaultAvatar) =>
                {
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, material, genderIdx, isDefaultAvatar);
                },
                (string errorMsg) =>
                {
                    Debug.LogError("[ViewerRequestToJoinMenuView::LoadSnapshot] msg:" + errorMsg);
                    // A failed load also falls back to the default icon.
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, material, 1, true);
                });
        }
    }
}
