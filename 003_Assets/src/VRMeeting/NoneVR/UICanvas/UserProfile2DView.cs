using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using VRMeeting.Users;

namespace VRMeeting.NoneVR.UICanvas
{
    // One user's icon in the viewer's user list: snapshot, name and the presenter / owner / mute / pin / recording marks.
    public class UserProfile2DView : MenuView
    {
        [SerializeField] private GameObject layoutRoot = null;
        [SerializeField] private Image snapshotImage = null;
        [SerializeField] private GameObject nameRoot = null;
        [SerializeField] private TMP_Text nameText = null;
        [SerializeField] private GameObject presenterIcon = null;
        [SerializeField] private GameObject modelOwnerIcon = null;
        [SerializeField] private GameObject muteIcon = null;
        [SerializeField] private GameObject pinIcon = null;
        [SerializeField] private GameObject recordingIcon = null;
        [SerializeField] private GameObject speakingRoot = null;

        // Hint labels and the keys of their localized strings.
        [SerializeField] private TMP_Text[] hintTexts = new TMP_Text[0];
        /// <summary>
        /// Paired by index with hintTexts. Entries beyond the shorter array are ignored.
        /// </summary>
        [SerializeField] private string[] hintTextKeys = new string[0];

        private Material snapshotMaterial = null;

        private void Awake()
        {
            if (snapshotImage != null && snapshotImage.material != null)
            {
                // Each icon shows its own user, so it gets its own copy of the material.
                snapshotMaterial = new Material(snapshotImage.material);
                snapshotImage.material = snapshotMaterial;
            }
        }

        public void SetName(string userName)
        {
            if (nameText != null)
            {
                nameText.text = userName;
            }
        }

        public void SetNameVisible(bool visible)
        {
            // Falls back to the name text's own object when no name root is set.
            SetActive(nameRoot != null ? nameRoot : (nameText != null ? nameText.gameObject : null), visible);
        }

        public void SetLayoutVisible(bool visible)
        {
            // Falls back to hiding the whole icon object when no layout root is set.
            SetActive(layoutRoot != null ? layoutRoot : gameObject, visible);
        }

        public void SetupAvatarTexture(User user, Texture2D defaultAvatarIcon)
        {
            Material material = GetSnapshotMaterial();
            if (material == null)
            {
                Debug.LogError("[UserProfile2DView::SetupAvatarTexture] Can't find snapshot material");
                return;
            }

            // Without a user or a snapshot manager, the default icon is shown with gender index 1,
            // flagged as default.
            if (user == null || VRMeetingAvatarSnapshotManager.instance == null)
            {
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, material, 1, true);
                return;
            }

            // Loading may finish later. Both callbacks write into the material taken above, even
            // if the view's material is replaced before then.
            VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(user,
            (Texture2D texture, int genderIdx, bool isDefaultAvatar) =>
            {
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, material, genderIdx, isDefaultAvatar);
            },
            (string errorMsg) =>
            {
                Debug.LogError("[UserProfile2DView::SetupAvatarTexture] Load snapshot failed, msg:" + errorMsg);
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, material, 1, true);
            });
        }

        public void SetDefaultSnapshot(Material mat)
        {
            if (snapshotImage == null || mat == null)
            {
                return;
            }
            // The given material is copied, so this icon's changes never reach the caller's
            // material.
            snapshotMaterial = new Material(mat);
            snapshotImage.material = snapshotMaterial;
        }

        public Material GetSnapshotMaterial()
        {
            // When Awake made no copy, the image's own material is used directly, so edits to it
            // are not limited to this icon.
            if (snapshotMaterial == null && snapshotImage != null)
            {
                snapshotMaterial = snapshotImage.material;
            }
            return snapshotMaterial;
        }

        public void SetPresenterIconVisible(bool visible)
        {
            SetActive(presenterIcon, visible);
        }

        public void SetModelOwnerVisible(bool visible)
        {
            SetActive(modelOwnerIcon, visible);
        }

        public void SetMuteIconVisible(bool visible)
        {
            SetActive(muteIcon, visible);
        }

        public void SetPinIconVisible(bool visible)
        {
            SetActive(pinIcon, visible);
        }

        public void SetRecordingIconVisible(bool visible)
        {
            SetActive(recordingIcon, visible);
        }

        public void SetSpeaking(bool isSpeaking)
        {
            SetActive(speakingRoot, isSpeaking);
        }

        public void ChangeLanguage()
        {
            // Only the pairs present in both arrays are updated.
            int count = Mathf.Min(hintTexts.Length, hintTextKeys.Length);
            for (int i = 0; i < count; i++)
            {
                if (hintTexts[i] != null && !string.IsNullOrEmpty(hintTextKeys[i]))
                {
                    hintTexts[i].text = LanguageManager.Instance.GetTextValue(hintTextKeys[i]);
                }
            }
        }

        private static void SetActive(GameObject obj, bool visible)
        {
            // Calls SetActive only when the state actually changes.
            if (obj != null && obj.activeSelf != visible)
            {
                obj.SetActive(visible);
            }
        }
    }
}
