using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CommonComponent;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Avatar creator screen. It shows one of four pages at a time, plus a mask, hints, the user
    /// name and the avatar picture. Any serialized reference may be left unassigned, and each
    /// setter skips a null one.
    /// </summary>
    public class NewLobbyAvatarCreatorMenuView : MenuView
    {
        [SerializeField] private GameObject avatarCreatorPage = default;
        [SerializeField] private GameObject avatarAppPage = default;
        [SerializeField] private GameObject nameEditorPage = default;
        [SerializeField] private GameObject saveDataPage = default;

        [SerializeField] private GameObject maskObj = default;
        [SerializeField] private GameObject errorHintObj = default;
        [SerializeField] private GameObject ftueHintObj = default;
        [SerializeField] private GameObject notEditableHintObj = default;
        [SerializeField] private GameObject backBtnObj = default;

        [SerializeField] private TMP_Text userNameText = default;

        // Bust snapshots go in one image, full body snapshots in the other; default pictures by gender when no custom avatar.
        [SerializeField] private RawImage bustAvatarImage = default;
        [SerializeField] private RawImage fullBodyAvatarImage = default;
        [SerializeField] private Texture2D[] defaultAvatarTextures = default;

        private AvatarPageType currentPage = AvatarPageType.AvatarCreator;
        private VRHeadSetDevice headSetDevice;

        public AvatarPageType CurrentPage => currentPage;
        public VRHeadSetDevice HeadSetDevice => headSetDevice;

        /// <summary>
        /// After this call exactly one page is active. A type that matches none of the four hides
        /// all of them, but CurrentPage still reports it.
        /// </summary>
        public void ShowPage(AvatarPageType pageType)
        {
            currentPage = pageType;
            SetActive(avatarCreatorPage, pageType == AvatarPageType.AvatarCreator);
            SetActive(avatarAppPage, pageType == AvatarPageType.AvatarApp);
            SetActive(nameEditorPage, pageType == AvatarPageType.NameEditor);
            SetActive(saveDataPage, pageType == AvatarPageType.SaveData);
        }

        public void ShowMask(bool isShow)
        {
            SetActive(maskObj, isShow);
        }

        public void SetErrorHintEnable(bool isEnable)
        {
            SetActive(errorHintObj, isEnable);
        }

        /// <summary>
        /// This only turns the hint on. Nothing in this view hides it again.
        /// </summary>
        public void ShowFtueHint()
        {
            SetActive(ftueHintObj, true);
        }

        public void SetUserName(string userName)
        {
            if (userNameText != null)
            {
                userNameText.text = userName;
            }
        }

        public void SetHeadSetDevice(VRHeadSetDevice device)
        {
            headSetDevice = device;
        }

        // Without avatar data there is nothing to go back to.
        public void SetHasAvatarData(bool hasAvatarData)
        {
            SetActive(backBtnObj, hasAvatarData);
        }

        /// <summary>
        /// The hint is the inverse of the flag: it is shown when the avatar cannot be edited.
        /// </summary>
        public void SetAvatarEditable(bool isEditable)
        {
            SetActive(notEditableHintObj, !isEditable);
        }

        /// <summary>
        /// The gender default replaces the given texture when the avatar is not custom, or is
        /// custom but has no texture. A genderIdx outside the array keeps the given texture, even
        /// if it is null. Example: isCustom false and genderIdx 1 give defaultAvatarTextures[1],
        /// whatever texture was passed.
        /// </summary>
        public void SetupAvatarTexture(int genderIdx, Texture2D texture, bool isBust, bool isCustom)
        {
            Texture2D shown = texture;
            if ((!isCustom || shown == null) && defaultAvatarTextures != null && genderIdx >= 0 && genderIdx < defaultAvatarTextures.Length)
            {
                shown = defaultAvatarTextures[genderIdx];
            }

            // Both images get the same texture, and only the one matching isBust stays visible.
            if (bustAvatarImage != null)
            {
                bustAvatarImage.texture = shown;
                bustAvatarImage.gameObject.SetActive(isBust);
            }
            if (fullBodyAvatarImage != null)
            {
                fullBodyAvatarImage.texture = shown;
                fullBodyAvatarImage.gameObject.SetActive(!isBust);
            }
        }

        /// <summary>
        /// This skips unassigned inspector references instead of throwing.
        /// </summary>
        private static void SetActive(GameObject obj, bool isActive)
        {
            if (obj != null)
            {
                obj.SetActive(isActive);
            }
        }
    }
}
