using TMPro;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// Message dialog view. Button captions are stored as text keys and resolved again on every
    /// language change.
    /// </summary>
    public class CommonMessageDlgCanvasView : MenuView
    {
        private const string DefaultConfirmKey = "STRING_Viewer_MessageMenu_Btn_Confirm";
        private const string DefaultCancelKey = "STRING_MessageMenu_Btn_Cancel";

        [SerializeField]
        private TextMeshProUGUI confirmBtnText;
        [SerializeField]
        private TextMeshProUGUI cancelBtnText;
        [SerializeField]
        private RectTransform confirmButtonRect;
        [SerializeField]
        private RectTransform cancelButtonRect;

        [SerializeField]
        private GameObject extendFieldRoot;
        [SerializeField]
        private TextMeshProUGUI extendFieldText;

        [SerializeField]
        private TextMeshProUGUI[] additionTextsArray;

        /// <summary>
        /// Keys are kept instead of texts so OnLanguageChange can resolve them again. A key set
        /// through SetConfirmButtonText or SetCancelButtonText shows only after the next
        /// OnLanguageChange.
        /// </summary>
        private string confirmButtonTextKey = DefaultConfirmKey;
        private string cancelButtonTextKey = DefaultCancelKey;

        public void OnLanguageChange()
        {
            // While the language manager does not exist, the captions keep their current text.
            if (SmartLocalization.LanguageManager.Instance == null)
            {
                return;
            }
            SetText(confirmBtnText, SmartLocalization.LanguageManager.Instance.GetTextValue(confirmButtonTextKey));
            SetText(cancelBtnText, SmartLocalization.LanguageManager.Instance.GetTextValue(cancelButtonTextKey));
        }

        public void SetConfirmButtonText(string key)
        {
            // Null or empty falls back to the default key, so passing null restores the default
            // caption.
            confirmButtonTextKey = string.IsNullOrEmpty(key) ? DefaultConfirmKey : key;
        }

        public void SetCancelButtonText(string key)
        {
            cancelButtonTextKey = string.IsNullOrEmpty(key) ? DefaultCancelKey : key;
        }

        public void SetExtendFieldText(string value)
        {
            SetText(extendFieldText, value);
        }

        public void SetExtendFieldActive(bool isActive)
        {
            // SetActive is called only when the state actually changes.
            if (extendFieldRoot != null && extendFieldRoot.activeSelf != isActive)
            {
                extendFieldRoot.SetActive(isActive);
            }
        }

        public void ClearAdditionTexts()
        {
            if (additionTextsArray == null)
            {
                return;
            }
            for (int i = 0; i < additionTextsArray.Length; i++)
            {
                if (additionTextsArray[i] != null)
                {
                    additionTextsArray[i].text = string.Empty;
                    additionTextsArray[i].gameObject.SetActive(false);
                }
            }
        }

        public void SetAddtionTexts(string[] additionStrings)
        {
            // Every slot is cleared and hidden first, so slots beyond the new strings stay hidden.
            // With 3 slots and 2 strings, slot 2 ends up hidden.
            ClearAdditionTexts();
            if (additionStrings == null || additionTextsArray == null)
            {
                return;
            }
            // Strings beyond the slot count are dropped. Null slots are skipped but still use up
            // their index.
            int len = Mathf.Min(additionStrings.Length, additionTextsArray.Length);
            for (int i = 0; i < len; i++)
            {
                if (additionTextsArray[i] != null)
                {
                    additionTextsArray[i].text = additionStrings[i];
                    additionTextsArray[i].gameObject.SetActive(true);
                }
            }
        }

        public void UpdateLayoutBySpecialLanguage()
        {
            if (SmartLocalization.LanguageManager.Instance == null)
            {
                return;
            }
            var currentlyLoadedCulture = SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture;
            // Only a Russian culture refits both button rects to their captions, with 40 passed to
            // UpdateRectToFitText.
            if (currentlyLoadedCulture != null && currentlyLoadedCulture.languageCode == "ru-RU")
            {
                UGuiTextUtil.UpdateRectToFitText(confirmButtonRect, confirmBtnText, 40f);
                UGuiTextUtil.UpdateRectToFitText(cancelButtonRect, cancelBtnText, 40f);
            }
        }

        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }
    }
}
