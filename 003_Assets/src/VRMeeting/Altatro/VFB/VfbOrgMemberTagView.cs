namespace VRMeeting.Altatro.VFB
{
    using SmartLocalization;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// Host organization member tag view.
    /// </summary>
    public class VfbOrgMemberTagView : MonoBehaviour
    {
        /// <summary>
        /// The localization key of guest tag text.
        /// </summary>
        private const string guestLocalizationKey = "STRING_SessionUi_SessionInfo_Guest_Tag";

        /// <summary>
        /// The localization key of external tag text.
        /// </summary>
        private const string externalLocalizationKey = "STRING_SessionUi_SessionInfo_External_Tag";

        /// <summary>
        /// The name text.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI nameText;

        /// <summary>
        /// The guest tag text.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI guestText;

        /// <summary>
        /// The external tag text.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI externalText;

        /// <summary>
        /// The cancel select button.
        /// </summary>
        [SerializeField]
        private GameObject cancelSelectButton;

        /// <summary>
        /// The guest tag object.
        /// </summary>
        [SerializeField]
        private GameObject guestTagObject;

        /// <summary>
        /// The external tag object.
        /// </summary>
        [SerializeField]
        private GameObject externalTagObject;

        /// <summary>
        /// The method called by LanguageSwitcher when player changed language.
        /// </summary>
        public void ChangeLanguage()
        {
            // The lookup runs before the null check, so LanguageManager.Instance must exist even
            // when neither tag text is assigned.
            var text = LanguageManager.Instance.GetTextValue(guestLocalizationKey);
            if (guestText != null)
            {
                // An empty or missing translation keeps the text already shown, so the label never
                // goes blank when a key lacks an entry.
                guestText.text = string.IsNullOrEmpty(text) ? guestText.text : text;
            }

            text = LanguageManager.Instance.GetTextValue(externalLocalizationKey);
            if (externalText != null)
            {
                externalText.text = string.IsNullOrEmpty(text) ? externalText.text : text;
            }
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        /// <param name="name">Player name.</param>
        public void SetName(string name)
        {
            // An unassigned name field makes this a silent no-op. A null name is passed through to
            // the text as is.
            if (nameText != null)
            {
                nameText.text = name;
            }
        }

        /// <summary>
        /// Enables the cancel select button.
        /// </summary>
        /// <param name="enable">Value.</param>
        public void EnableCancelSelectButton(bool enable)
        {
            if (cancelSelectButton != null)
            {
                // Unlike the tag setters, this calls SetActive every time, even when the state
                // already matches.
                cancelSelectButton.SetActive(enable);
            }
        }

        /// <summary>
        /// Sets the visible of guest tag.
        /// </summary>
        /// <param name="enable">Value.</param>
        public void EnableGuestTag(bool enable)
        {
            this.SetGameObjectActive(this.guestTagObject, enable);
        }

        /// <summary>
        /// Sets the visible of external tag.
        /// </summary>
        /// <param name="enable">Value.</param>
        public void EnableExternalTag(bool enable)
        {
            this.SetGameObjectActive(this.externalTagObject, enable);
        }

        /// <summary>
        /// Sets the game object active if the value is different.
        /// </summary>
        /// <param name="obj">The target object.</param>
        /// <param name="value">The visible value.</param>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // Unity's overloaded null check also treats destroyed objects as null, so those are
            // skipped. SetActive is only called when the state actually changes.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
