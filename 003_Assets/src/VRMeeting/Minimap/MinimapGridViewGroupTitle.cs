/*
 * Shows a localized title and hint for one section of the minimap grid. SetTitleKey and SetHintKey
 * store their keys, so a language settings change received while the object is enabled re-reads
 * both texts from LanguageManager.
 */
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.Models;
using VRMeeting.PDS;

namespace VRMeeting.Minimap
{
    public class MinimapGridViewGroupTitle : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text titleText;
        [SerializeField]
        private TMP_Text hintText;

        private string titleKey;
        private string hintKey;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }
        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeLanguage();
            }
        }
        private void ChangeLanguage()
        {
            // Keys stay empty until the setters run, so a language change before then leaves the
            // text untouched.
            if (!string.IsNullOrEmpty(titleKey))
            {
                titleText.text = LanguageManager.Instance.GetTextValue(titleKey);
            }
            if (!string.IsNullOrEmpty(hintKey))
            {
                hintText.text = LanguageManager.Instance.GetTextValue(hintKey);
            }
        }

        public void SetTitleKey(string titleKey)
        {
            // The key is stored for later language changes and also resolved at once, so the text
            // is correct even if no change event ever arrives.
            this.titleKey = titleKey;
            titleText.text = LanguageManager.Instance.GetTextValue(titleKey);
        }
        public void SetHintKey(string hintKey)
        {
            this.hintKey = hintKey;
            hintText.text = LanguageManager.Instance.GetTextValue(hintKey);
        }
    }
}
