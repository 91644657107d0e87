using SmartLocalization;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.NewLobby;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// View of the viewer mode sign-in panel: its background and the create account, home and settings buttons.
    /// </summary>
    public class ViewerCommonLoginAccountView : MenuView
    {
        /// <summary>
        /// Texts and localization keys applied by ChangeLanguage.
        /// </summary>
        [SerializeField]
        private SmartLocalizationTextHelper.SmartLocalizationData[] localizedTexts = new SmartLocalizationTextHelper.SmartLocalizationData[0];

        [SerializeField]
        private GameObject background = null;

        [SerializeField]
        private GameObject createAccountButton = null;

        [SerializeField]
        private GameObject homeIconButton = null;

        [SerializeField]
        private GameObject settingIconButton = null;

        public void ChangeLanguage()
        {
            // Without a language manager the texts stay as they are. Entries with no text or an
            // empty key are skipped.
            if (LanguageManager.Instance == null || localizedTexts == null)
            {
                return;
            }
            foreach (var data in localizedTexts)
            {
                if (data != null && data.textMesh != null && !string.IsNullOrEmpty(data.key))
                {
                    data.textMesh.text = LanguageManager.Instance.GetTextValue(data.key);
                }
            }
        }

        public void SetBackgroundVisible(bool value)
        {
            SetGameObjectActive(background, value);
        }

        public void SetCreateAccountButtonVisible(bool value)
        {
            SetGameObjectActive(createAccountButton, value);
        }

        public void SetHomeIconButtonVisible(bool value)
        {
            SetGameObjectActive(homeIconButton, value);
        }

        public void SetSettingIconButtonVisible(bool value)
        {
            SetGameObjectActive(settingIconButton, value);
        }

        /// <summary>
        /// Unassigned objects are ignored, so a layout may leave out any of these buttons.
        /// SetActive is not called when the state already matches.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
