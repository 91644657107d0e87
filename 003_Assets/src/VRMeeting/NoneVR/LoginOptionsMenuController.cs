using System;
using UnityEngine;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR
{
    // Options menu of the viewer login page (avatar, settings, send log, quit).
    public class LoginOptionsMenuController : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private TextMeshProUGUI[] buttonTexts = new TextMeshProUGUI[0];
        [SerializeField] private string[] buttonTextKeys = new string[0];

        public Action<OptionsMenuButtons> callback;

        /// <summary>
        /// Toggles only on a real change, so repeated calls don't re-run the root's enable or
        /// disable.
        /// </summary>
        public void SetVisible(bool value)
        {
            if (uiRoot != null && uiRoot.activeSelf != value)
            {
                uiRoot.SetActive(value);
            }
        }

        public bool IsVisible()
        {
            return uiRoot != null && uiRoot.activeSelf;
        }

        // Hooked to the buttons, with the OptionsMenuButtons value as int.
        public void OnButtonClick(int buttonType)
        {
            OptionsMenuButtons type = (OptionsMenuButtons)buttonType;
            // Close hides the menu first and still reaches the callback like every other button.
            if (type == OptionsMenuButtons.Close)
            {
                SetVisible(false);
            }
            callback?.Invoke(type);
        }

        public void OnLanguageChange()
        {
            // Texts and keys pair by index; extra entries on the longer array are left as they
            // are.
            int count = Mathf.Min(buttonTexts.Length, buttonTextKeys.Length);
            for (int i = 0; i < count; i++)
            {
                if (buttonTexts[i] != null && !string.IsNullOrEmpty(buttonTextKeys[i]))
                    buttonTexts[i].text = LanguageManager.Instance.GetTextValue(buttonTextKeys[i]);
            }
        }
    }
}
