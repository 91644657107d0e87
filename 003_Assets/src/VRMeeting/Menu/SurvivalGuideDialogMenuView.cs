/*
 * Drives a localized dialog with a title, message, subtitle, main button and "not now" button.
 * Each setter stores the localization key it was given and writes the looked-up text to its
 * TextMeshPro label. ChangeLanguage replays the setters for every stored non-empty key, so the
 * dialog can be redrawn in a new language without the caller resending the keys. The subtitle and
 * both buttons are shown or hidden on their own by activating or deactivating their GameObjects,
 * independent of their text.
 */
using UnityEngine;
using TMPro;
using SmartLocalization;

namespace VRMeeting.Menu
{
    public class SurvivalGuideDialogMenuView : MenuView
    {
        [SerializeField]
        TextMeshProUGUI titleText = null;

        [SerializeField]
        TextMeshProUGUI messageText = null;

        [SerializeField]
        TextMeshProUGUI buttonText = null;

        [SerializeField]
        TextMeshProUGUI subtitleText = null;

        [SerializeField]
        TextMeshProUGUI notNowButtonText = null;
        
        [SerializeField]
        GameObject buttonObject = null;

        [SerializeField]
        GameObject notNowButtonObject = null;

        /// <summary>
        /// The remembered keys are what ChangeLanguage replays; a key that is null or empty is
        /// skipped there, so that part keeps whatever text it last had.
        /// </summary>
        private string titleLocalizationKey;
        private string messageLocalizationKey;
        private string buttonLocalizationKey;
        private string subtitleLocalizationKey;
        private string notNowButtonLocalizationKey;
        /// <summary>
        /// Shared scratch slot for the latest lookup result, overwritten by every setter that does
        /// a lookup.
        /// </summary>
        private string tmpStr;

        public void ShowSubtitle()
        {
            subtitleText.gameObject.SetActive(true);
        }

        public void HideSubtitle()
        {
            subtitleText.gameObject.SetActive(false);
        }

        public void ShowButton()
        {
            buttonObject.SetActive(true);
        }

        public void HideButton()
        {
            buttonObject.SetActive(false);
        }

        public void ShowNotNowButton()
        {
            notNowButtonObject.SetActive(true);
        }

        public void HideNotNowButton()
        {
            notNowButtonObject.SetActive(false);
        }

        /// <summary>
        /// Each branch calls the matching setter, which stores the same key again and re-reads its
        /// text in the current language.
        /// </summary>
        public void ChangeLanguage()
        {
            if (!string.IsNullOrEmpty(titleLocalizationKey))
            {
                SetTitle(titleLocalizationKey);
            }
            if (!string.IsNullOrEmpty(messageLocalizationKey))
            {
                SetMessage(messageLocalizationKey);
            }
            if (!string.IsNullOrEmpty(buttonLocalizationKey))
            {
                SetButtonText(buttonLocalizationKey);
            }
            if (!string.IsNullOrEmpty(subtitleLocalizationKey))
            {
                SetSubtitle(subtitleLocalizationKey);
            }
            if (!string.IsNullOrEmpty(notNowButtonLocalizationKey))
            {
                SetNotNowButtonText(notNowButtonLocalizationKey);
            }
        }

        /// <summary>
        /// Unlike the other setters, this has no empty-key guard, so it always does a lookup and
        /// overwrites the text. When the lookup comes back null or empty, the key itself is shown
        /// instead (an empty key therefore leaves the message blank).
        /// </summary>
        public void SetMessage(string localizationKey)
        {
            messageLocalizationKey = localizationKey;
            tmpStr = SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
            if (string.IsNullOrEmpty(tmpStr))
            {
                messageText.text = localizationKey;
            }
            else
            {
                messageText.text = tmpStr;
            }
        }

        /// <summary>
        /// An empty key is still stored, which makes ChangeLanguage skip the title later, but the
        /// label keeps its previous text rather than being cleared. A key with no translation is
        /// displayed as-is.
        /// </summary>
        public void SetTitle(string localizationKey)
        {
            titleLocalizationKey = localizationKey;
            if (!string.IsNullOrEmpty(localizationKey))
            {
                tmpStr = SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
                if (string.IsNullOrEmpty(tmpStr))
                {
                    titleText.text = localizationKey;
                }
                else
                {
                    titleText.text = tmpStr;
                }
            }
        }

        /// <summary>
        /// Same pattern as SetTitle: an empty key only clears the stored key, and an untranslated
        /// key is displayed raw.
        /// </summary>
        public void SetSubtitle(string localizationKey)
        {
            subtitleLocalizationKey = localizationKey;
            if (!string.IsNullOrEmpty(localizationKey))
            {
                tmpStr = SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
                if (string.IsNullOrEmpty(tmpStr))
                {
                    subtitleText.text = localizationKey;
                }
                else
                {
                    subtitleText.text = tmpStr;
                }
            }
        }

        /// <summary>
        /// Same pattern as SetTitle, applied to the "not now" button label.
        /// </summary>
        public void SetNotNowButtonText(string localizationKey)
        {
            notNowButtonLocalizationKey = localizationKey;
            if (!string.IsNullOrEmpty(localizationKey))
            {
                tmpStr = SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
                if (string.IsNullOrEmpty(tmpStr))
                {
                    notNowButtonText.text = localizationKey;
                }
                else
                {
                    notNowButtonText.text = tmpStr;
                }
            }
        }

        /// <summary>
        /// This setter has no raw-key fallback: the lookup result is written directly even when it
        /// is empty. The key is stored even when no label is assigned, so ChangeLanguage still
        /// calls back here.
        /// </summary>
        public void SetButtonText(string localizationKey)
        {
            buttonLocalizationKey = localizationKey;
            if (buttonText != null)
            {
                buttonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(buttonLocalizationKey);
            }
        }
    }
}
