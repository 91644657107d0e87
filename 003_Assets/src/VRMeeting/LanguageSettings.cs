/*
 * Shows which of eight languages is active by swapping each language's pair of button objects, one
 * plain and one highlighted, and applies a new choice to the localization system and the saved
 * user settings. Every selection path, whether a button handler or a LanguageSelectEvent from the
 * event bus, goes through OnLanguageSelected. That method stores the code, saves it to the server,
 * switches the loaded language and then calls the optional callback. The two selectedLanguage
 * fields remember the pair now highlighted, so the next change can restore it before highlighting
 * another. SetInitLanguage matches the highlight to whatever culture the language manager already
 * has loaded.
 */
namespace VRMeeting
{
    using UnityEngine;
    using UnityEngine.Events;
    using SmartLocalization;
    using CommonComponent;

    public class LanguageSettings : MonoBehaviour
    {
        /// <summary>
        /// Each language has two objects: the plain button shown while that language is not active,
        /// and the Selected variant shown in its place while it is. The handlers keep one of each
        /// pair active at a time.
        /// </summary>
        [SerializeField]
        private GameObject englishBtn;
        [SerializeField]
        private GameObject englishBtnSelected;
        [SerializeField]
        private GameObject zhTwBtn;
        [SerializeField]
        private GameObject zhTwBtnSelected;
        [SerializeField]
        private GameObject zhCnBtn;
        [SerializeField]
        private GameObject zhCnBtnSelected;
        [SerializeField]
        private GameObject frFrBtn;
        [SerializeField]
        private GameObject frFrBtnSelected;
        [SerializeField]
        private GameObject deDeBtn;
        [SerializeField]
        private GameObject deDeBtnSelected;
        [SerializeField]
        private GameObject jaJpBtn;
        [SerializeField]
        private GameObject jaJpBtnSelected;
        [SerializeField]
        private GameObject koKrBtn;
        [SerializeField]
        private GameObject koKrBtnSelected;
        [SerializeField]
        private GameObject ruRuBtn;
        [SerializeField]
        private GameObject ruRuBtnSelected;

        /// <summary>
        /// The pair currently highlighted. Both start null, so the first restore step in
        /// SetInitLanguage or a handler is skipped until one of them has assigned a pair.
        /// </summary>
        private GameObject selectedLanguageBtn;
        private GameObject selectedLanguageSelected;

        /// <summary>
        /// Optional listener told the language code after a change has been applied; null means
        /// nobody is told.
        /// </summary>
        private UnityAction<string> languageSelectedCallback;

        public UnityAction<string> LanguageSelectedCallback { get => this.languageSelectedCallback; set => this.languageSelectedCallback = value; }

        /// <summary>
        /// Subscribed in Start and dropped in OnDestroy, so requests arriving through the event bus
        /// are handled for the component's whole life, including while it is disabled.
        /// </summary>
        private void Start()
        {
            EventBus.StartListeningEvent<Events.UI.LanguageSelectEvent>(this.OnReceiveLanguageSelectedEvent);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<Events.UI.LanguageSelectEvent>(this.OnReceiveLanguageSelectedEvent);
        }

        /// <summary>
        /// Reads LanguageManager.Instance.CurrentlyLoadedCulture, so it must run after the
        /// localization system has loaded a culture.
        /// </summary>
        public void SetInitLanguage()
        {
            // Unity's object truth test is false for unassigned or destroyed objects, so on a
            // first call with nothing highlighted yet this restore is skipped.
            if (selectedLanguageBtn && selectedLanguageSelected)
            {
                selectedLanguageBtn.SetActive(true);
                selectedLanguageSelected.SetActive(false);
            }

            var languageCode = LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
            Debug.Log("current Language: " + languageCode);

            // Codes must match exactly, including case. For example "en-GB" or "en-us" hits the
            // default branch, which logs a warning and highlights English while the loaded
            // language stays unchanged.
            switch (languageCode)
            {
                case "en-US":
                    selectedLanguageBtn = englishBtn;
                    selectedLanguageSelected = englishBtnSelected;
                    break;
                case "zh-TW":
                    selectedLanguageBtn = zhTwBtn;
                    selectedLanguageSelected = zhTwBtnSelected;
                    break;
                case "zh-CN":
                    selectedLanguageBtn = zhCnBtn;
                    selectedLanguageSelected = zhCnBtnSelected;
                    break;
                case "fr-FR":
                    selectedLanguageBtn = frFrBtn;
                    selectedLanguageSelected = frFrBtnSelected;
                    break;
                case "de-DE":
                    selectedLanguageBtn = deDeBtn;
                    selectedLanguageSelected = deDeBtnSelected;
                    break;
                case "ja-JP":
                    selectedLanguageBtn = jaJpBtn;
                    selectedLanguageSelected = jaJpBtnSelected;
                    break;
                case "ko-KR":
                    selectedLanguageBtn = koKrBtn;
                    selectedLanguageSelected = koKrBtnSelected;
                    break;
                case "ru-RU":
                    selectedLanguageBtn = ruRuBtn;
                    selectedLanguageSelected = ruRuBtnSelected;
                    break;
                default:
                    Debug.LogWarning("current Language code " + languageCode + " is unexpected");
                    selectedLanguageBtn = englishBtn;
                    selectedLanguageSelected = englishBtnSelected;
                    break;
            }

            // Unlike the per-language handlers this step has no null check, so the matched pair
            // has to be assigned in the Inspector.
            selectedLanguageBtn.SetActive(false);
            selectedLanguageSelected.SetActive(true);
        }

        /// <summary>
        /// The preference is stored and sent to the server before the language switches, and the
        /// callback runs last so it sees the new language loaded. This method touches no button
        /// objects, so a change arriving as an event leaves the highlight where it was.
        /// </summary>
        private void OnLanguageSelected(string languageCodeStr)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage = languageCodeStr;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();

            LanguageManager.Instance.ChangeLanguage(languageCodeStr);

            if (this.languageSelectedCallback != null)
                this.languageSelectedCallback.Invoke(languageCodeStr);
        }

        /// <summary>
        /// The code is passed on as received, with no check against the eight supported codes.
        /// </summary>
        private void OnReceiveLanguageSelectedEvent(Events.UI.LanguageSelectEvent nowEvent)
        {
            this.OnLanguageSelected(nowEvent.langCode);
        }

        /// <summary>
        /// Each OnXSelected handler follows the same three steps: apply the language, put the
        /// previous pair back to its plain look, then highlight this language's pair. For example,
        /// going from zh-TW to fr-FR shows zhTwBtn, hides zhTwBtnSelected, hides frFrBtn and shows
        /// frFrBtnSelected.
        /// </summary>
        public void OnEnglishSelected()
        {
            this.OnLanguageSelected("en-US");

            if (selectedLanguageBtn && selectedLanguageSelected)
            {
                selectedLanguageBtn.SetActive(true);
                selectedLanguageSelected.SetActive(false);
            }

            // If this language's pair is unassigned, the selected fields keep the old pair, which
            // now shows unhighlighted. No language then appears selected, although the change was
            // applied.
            if (englishBtn && englishBtnSelected)
            {
                this.selectedLanguageBtn = this.englishBtn;
                this.selectedLanguageBtn.SetActive(false);
                this.selectedLanguageSelected = this.englishBtnSelected;
                this.selectedLanguageSelected.SetActive(true);
            }
        }

        /// <summary>
        /// Same steps as OnEnglishSelected, with the code "zh-TW" and the zhTw pair.
        /// </summary>
        public void OnZhTwSelected()
        {
            this.OnLanguageSelected("zh-TW");

            if (selectedLanguageBtn && selectedLanguageSelected)
            {
                selectedLanguageBtn.SetActive(true);
                selectedLanguageSelected.SetActive(false);
            }

            if (zhTwBtn && zhTwBtnSelected)
            {
                this.selectedLanguageBtn = this.zhTwBtn;
                this.selectedLanguageBtn.SetActive(false);
                this.selectedLanguageSelected = this.zhTwBtnSelected;
                this.selectedLanguageSelected.SetActive(true);
            }
        }

        public void OnZhCNSelected()
        {
            this.OnLanguageSelected("zh-CN");

            if (selectedLanguageBtn && selectedLanguageSelected)
            {
                selectedLanguageBtn.SetActive(true);
                selectedLanguageSelected.SetActive(false);
            }

            if (zhCnBtn && zhCnBtnSelected)
            {
                this.selectedLanguageBtn = this.zhCnBtn;
                this.selectedLanguageBtn.SetActive(false);
                this.selectedLanguageSelected = this.zhCnBtnSelected;
                this.selectedLanguageSelected.SetActive(true);
            }
        }

        public void OnFrFrSelected()
        {
            this.OnLanguageSelected("fr-FR");

            if (selectedLanguageBtn && selectedLanguageSelected)
            {
                selectedLanguageBtn.SetActive(true);
                selectedLanguageSelected.SetActive(false);
            }

            if (frFrBtn && frFrBtnSelected)
            {
                this.selectedLanguageBtn = this.frFrBtn;
                this.selectedLanguageBtn.SetActive(false);
                this.selectedLanguageSelected = this.frFrBtnSelected;
                this.selectedLanguageSelected.SetActive(true);
            }
        }

        public void OnDeDeSelected()
        {
            this.OnLanguageSelected("de-DE");

            if (selectedLanguageBtn && selectedLanguageSelected)
            {
                selectedLanguageBtn.SetActive(true);
                selectedLanguageSelected.SetActive(false);
            }

            if (deDeBtn && deDeBtnSelected)
            {
                this.selectedLanguageBtn = this.deDeBtn;
                this.selectedLanguageBtn.SetActive(false);
                this.selectedLanguageSelected = this.deDeBtnSelected;
                this.selectedLanguageSelected.SetActive(true);
            }
        }

        public void OnJaJpSelected()
        {
            this.OnLanguageSelected("ja-JP");

            if (selectedLanguageBtn && selectedLanguageSelected)
            {
                selectedLanguageBtn.SetActive(true);
                selectedLanguageSelected.SetActive(false);
            }

            if (jaJpBtn && jaJpBtnSelected)
            {
                this.selectedLanguageBtn = this.jaJpBtn;
                this.selectedLanguageBtn.SetActive(false);
                this.selectedLanguageSelected = this.jaJpBtnSelected;
                this.selectedLanguageSelected.SetActive(true);
            }
        }

        public void OnKoKRSelected()
        {
            this.OnLanguageSelected("ko-KR");

            if (selectedLanguageBtn && selectedLanguageSelected)
            {
                selectedLanguageBtn.SetActive(true);
                selectedLanguageSelected.SetActive(false);
            }

            if (koKrBtn && koKrBtnSelected)
            {
                this.selectedLanguageBtn = this.koKrBtn;
                this.selectedLanguageBtn.SetActive(false);
                this.selectedLanguageSelected = this.koKrBtnSelected;
                this.selectedLanguageSelected.SetActive(true);
            }
        }

        public void OnRuRuSelected()
        {
            this.OnLanguageSelected("ru-RU");

            if (selectedLanguageBtn && selectedLanguageSelected)
            {
                selectedLanguageBtn.SetActive(true);
                selectedLanguageSelected.SetActive(false);
            }

            if (ruRuBtn && ruRuBtnSelected)
            {
                this.selectedLanguageBtn = this.ruRuBtn;
                this.selectedLanguageBtn.SetActive(false);
                this.selectedLanguageSelected = this.ruRuBtnSelected;
                this.selectedLanguageSelected.SetActive(true);
            }
        }
    }
}
