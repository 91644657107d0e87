/*
 * Keeps the user-profile panel in the current language, shows or hides it through profileUiRoot,
 * and opens the avatar management web page on request. Text is refreshed on each enable and
 * whenever the Language setting changes, and the listener exists only while the object is enabled.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonUserProfileController : MonoBehaviour
    {
        [SerializeField] private ViewerCommonUserProfileView userProfileView;
        [SerializeField] private GameObject profileUiRoot;

        private void OnEnable()
        {
            ChangeChatViewLanguage();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void ChangeChatViewLanguage()
        {
            userProfileView.ChangeLanguage();
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeChatViewLanguage();
            }
        }

        public void SetProfileVisible(bool value)
        {
            SetGameObjectActive(profileUiRoot, value);
        }

        /// <summary>
        /// Asks the platform, through Application.OpenURL, to open a fixed web address for managing
        /// avatars; the outcome is not checked.
        /// </summary>
        public void OnManageAvatarButtonClick()
        {
            Application.OpenURL("https://avatar-stage.avatar-portal.example/tw/avatar/my-avatars");
        }

        /// <summary>
        /// Reads activeSelf only, and returns false when profileUiRoot is unassigned.
        /// </summary>
        public bool IsProfileVisible()
        {
            if (profileUiRoot != null)
            {
                return profileUiRoot.activeSelf;
            }

            return false;
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
