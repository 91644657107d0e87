using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using VRMeeting.NewLobby;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// View of the viewer mode agenda (room list and join by room id): its texts, background and the mobile title items.
    /// </summary>
    public class ViewerCommonAgendaView : MenuView
    {
        /// <summary>
        /// Texts and localization keys applied by ChangeLanguage.
        /// </summary>
        [SerializeField]
        private SmartLocalizationTextHelper.SmartLocalizationData[] localizedTexts = new SmartLocalizationTextHelper.SmartLocalizationData[0];

        [SerializeField]
        private Image backgroundImage = null;

        [SerializeField]
        private GameObject mobileJoinButton = null;

        [SerializeField]
        private GameObject mobileTitleItemsRoot = null;

        // The input fields of the agenda (room id, password, search).
        [SerializeField]
        private TMP_InputField[] inputFields = new TMP_InputField[0];

        /// <summary>
        /// -1 means the original alpha has not been read yet.
        /// </summary>
        private float backgroundAlpha = -1f;

        public void ChangeLanguage()
        {
            // Without a language manager the texts stay as they are. Null entries, missing texts
            // and empty keys are skipped.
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

        public bool IsInputFieldFocus()
        {
            // True when any of the fields has focus. Unassigned slots are skipped.
            for (int i = 0; i < inputFields.Length; i++)
            {
                if (inputFields[i] != null && inputFields[i].isFocused)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary> A transparent background lets the scene behind show through; otherwise its own alpha. </summary>
        public void SetBackgroundTransparent(bool value)
        {
            if (backgroundImage == null)
            {
                return;
            }
            // The inspector alpha is captured before the first change, so turning transparency off
            // restores it. Example: 0.8 becomes 0, then 0.8 again.
            if (backgroundAlpha < 0f)
            {
                backgroundAlpha = backgroundImage.color.a;
            }
            Color color = backgroundImage.color;
            color.a = value ? 0f : backgroundAlpha;
            backgroundImage.color = color;
        }

        public void SetMobileJoinButtonVisible(bool value)
        {
            SetGameObjectActive(mobileJoinButton, value);
        }

        public void SetMobileTitleItemsRootVisible(bool value)
        {
            SetGameObjectActive(mobileTitleItemsRoot, value);
        }

        /// <summary>
        /// Unassigned objects are ignored. SetActive is not called when the state already matches.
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
