using System;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    /// The search bar of the address book lists: a text box with a hint, a search button that gives the
    /// keyword to the list, and a close button that clears the search.
    /// </summary>
    public class AddressBookSearchBarController : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField inputEditBox = null;
        [SerializeField]
        private TextMeshProUGUI hintText = null;

        private Action<string> searchButtonClickedCallback = null;
        private Action closeButtonClickedCallback = null;
        private string hintTextKey = string.Empty;

        /// <summary>
        /// Empty when no input box is assigned, so callbacks never receive null from this.
        /// </summary>
        public string Keyword => null != inputEditBox ? inputEditBox.text : string.Empty;

        /// <summary>
        /// Replaces any earlier callbacks and starts with an empty box, so the hint is visible.
        /// </summary>
        public void SetSearchBar(string inHintTextKey, Action<string> inSearchButtonClickedCallback, Action inCloseButtonClickedCallback)
        {
            searchButtonClickedCallback = inSearchButtonClickedCallback;
            closeButtonClickedCallback = inCloseButtonClickedCallback;
            SetHintText(inHintTextKey);
            SetInputEditBoxText(string.Empty);
        }

        /// <summary>
        /// Keeps the key rather than the text, so ChangeLanguage can resolve it again. A null or
        /// empty key shows no hint.
        /// </summary>
        public void SetHintText(string inHintTextKey)
        {
            hintTextKey = inHintTextKey;
            if (null != hintText)
            {
                hintText.text = string.IsNullOrEmpty(inHintTextKey) ? string.Empty : LanguageManager.Instance.GetTextValue(inHintTextKey);
            }
        }

        public void SetInputEditBoxText(string inText)
        {
            if (null != inputEditBox)
            {
                inputEditBox.text = inText ?? string.Empty;
            }
            if (null != hintText)
            {
                // The hint shows only while the text is null or empty.
                hintText.gameObject.SetActive(string.IsNullOrEmpty(inText));
            }
        }

        public void ChangeLanguage()
        {
            SetHintText(hintTextKey);
        }

        public void OnSearchButtonClick()
        {
            searchButtonClickedCallback?.Invoke(Keyword);
        }

        /// <summary>
        /// Cleared before the callback, so the callback sees an empty Keyword.
        /// </summary>
        public void OnCloseButtonClick()
        {
            SetInputEditBoxText(string.Empty);
            closeButtonClickedCallback?.Invoke();
        }
    }
}
