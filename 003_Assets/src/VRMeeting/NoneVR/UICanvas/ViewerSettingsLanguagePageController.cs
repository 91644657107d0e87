/*
 * Runs the language page. Each selection handler passes a fixed language code to
 * SaveLanguageChanged, which switches the app's localization and stores the code. The view's
 * selected entry comes from GetCurrentLangugageIndex. It is applied when the page is enabled and
 * again whenever a stored-setting change event reports a language change, so a change made
 * elsewhere also moves the selection. The event listener is attached on enable and removed on
 * disable.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerSettingsLanguagePageController : ViewerSettingsPageController
    {
        // view
        private ViewerSettingsLanguagePageView languagePageView;

        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(VRMeeting.Menu.MenuView view)
        {
            languagePageView = view as ViewerSettingsLanguagePageView;
        }

        private void OnEnable()
        {
            OnLanguageChange();
            InitPageData();

            // Subscribe Language change event 
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        public override void InitPageData()
        {
            if (languagePageView != null)
            {
                // The selection is taken from the stored language, not from the localization
                // manager.
                languagePageView.OnSelectLanguage(GetCurrentLangugageIndex(PDSSettingsUtils.GetLanguage()));
            }
            else
            {
                Debug.LogWarning("[ViewerSettingsLanguagePageController::InitPageData] Can't find view.");
            }
        }

        public override void OnLanguageChange()
        {
            if (languagePageView != null)
            {
                languagePageView.OnLanguageChange();
            }
            else
            {
                Debug.LogWarning("[ViewerSettingsLanguagePageController::OnLanguageChange] Can't find view.");
            }
        }

        /* PDS value change event  */
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            // Events for other setting ids are logged and ignored. For a language change, the code
            // is read back from stored settings rather than taken from the event.
            Debug.Log("[ViewerSettingsLanguagePageController::OnPDSSettingsChangedEvent] settingItemId:" + theEvent.settingItemId);
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                if (languagePageView != null)
                {
                    languagePageView.OnSelectLanguage(GetCurrentLangugageIndex(PDSSettingsUtils.GetLanguage()));
                }
            }
        }

        // Language selection
        /*
            English Selected
        */
        public void OnEnglishSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnEnglishSelected]");
            // Each handler below passes one code. These codes must match the cases in
            // GetCurrentLangugageIndex, or the view selection falls back to index 0 once the
            // change event arrives.
            SaveLanguageChanged("en-US");
        }
        /*
            Taiwan Selected
        */
        public void OnZhTwSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnZhTwSelected]");
            SaveLanguageChanged("zh-TW");
        }
        /*
            China selected
        */
        public void OnZhCNSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnZhCNSelected]");
            SaveLanguageChanged("zh-CN");
        }
        /*
            France selected
        */
        public void OnFrFrSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnFrFrSelected]");
            SaveLanguageChanged("fr-FR");
        }
        /*
            Germany selected
        */
        public void OnDeDeSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnDeDeSelected]");
            SaveLanguageChanged("de-DE");
        }
        /*
            Japanese selected
        */
        public void OnJaJpSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnJaJpSelected]");
            SaveLanguageChanged("ja-JP");
        }
        /*
            Korean Selected
        */
        public void OnKoKRSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnKoKRSelected]");
            SaveLanguageChanged("ko-KR");
        }
        /*
            Russian Selected
        */
        public void OnRuRUSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnRuRUSelected]");
            SaveLanguageChanged("ru-RU");
        }

        /*
        * OnCsCzSelected
        * Czech selected
        */
        public void OnCsCzSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnCsCzSelected]");
            SaveLanguageChanged("cs-CZ");
        }

        /*
        * OnDaDkSelected
        * Danish selected
        */
        public void OnDaDkSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnDaDkSelected]");
            SaveLanguageChanged("da-DK");
        }

        /*
        * OnNlNlSelected
        * Dutch selected
        */
        public void OnNlNlSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnNlNlSelected]");
            SaveLanguageChanged("nl-NL");
        }

        /*
        * OnFiFiSelected
        * Finnish selected
        */
        public void OnFiFiSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnFiFiSelected]");
            SaveLanguageChanged("fi-FI");
        }

        /*
        * OnItItSelected
        * Italian selected
        */
        public void OnItItSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnItItSelected]");
            SaveLanguageChanged("it-IT");
        }

        /*
        * OnNoSelected
        * Norwegian selected
        */
        public void OnNoSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnNoSelected]");
            // Norwegian and Latin American Spanish use the short codes "no" and "es", which
            // GetCurrentLangugageIndex maps to 13 and 16.
            SaveLanguageChanged("no");
        }

        /*
        * OnPlPlSelected
        * Polish selected
        */
        public void OnPlPlSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnPlPlSelected]");
            SaveLanguageChanged("pl-PL");
        }

        /*
        * OnEsEsSelected
        * Spanish-Spain selected
        */
        public void OnEsEsSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnEsEsSelected]");
            SaveLanguageChanged("es-ES");
        }

        /*
        * OnEsLatinoSelected
        * Spanish-Latino selected
        */
        public void OnEsLatinoSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnEsLatinoSelected]");
            SaveLanguageChanged("es");
        }

        /*
        * OnSvSeSelected
        * Swedish selected
        */
        public void OnSvSeSelected()
        {
            Debug.Log("[ViewerSettingsLanguagePageController::OnSvSeSelected]");
            SaveLanguageChanged("sv-SE");
        }

        /// <summary>
        /// The running localization switches first, then the code is stored. That stored value is
        /// what InitPageData and the change-event handler read back to set the selection.
        /// </summary>
        private void SaveLanguageChanged(string value)
        {
            if (!LanguageUtils.IsLanguageSupported(value))
            {
                Debug.LogError("[ViewerSettingsLanguagePageController::SaveLanguageChanged] Unsupport language:" + value);
            }

            // Change app's language
            SmartLocalization.LanguageManager.Instance.ChangeLanguage(value);

            // Save to PDS
            PDSSettingsUtils.SaveLanguage(value, true);
        }

        // Index of language dropdown list
        private int GetCurrentLangugageIndex(string langCode)
        {
            // Maps a code to its position in the view's language list. The order differs from the
            // handler order above: de-DE is 3 and fr-FR is 4. Any unlisted code, including null,
            // falls to default and gives 0, the English entry. Example: "fi-FI" gives 11.
            int index = 0;
            switch (langCode)
            {
                case "en-US":
                    index = 0;
                    break;
                case "zh-TW":
                    index = 1;
                    break;
                case "zh-CN":
                    index = 2;
                    break;
                case "de-DE":
                    index = 3;
                    break;
                case "fr-FR":
                    index = 4;
                    break;
                case "ja-JP":
                    index = 5;
                    break;
                case "ko-KR":
                    index = 6;
                    break;
                case "ru-RU":
                    index = 7;
                    break;
                case "cs-CZ":
                    index = 8;
                    break;
                case "da-DK":
                    index = 9;
                    break;
                case "nl-NL":
                    index = 10;
                    break;
                case "fi-FI":
                    index = 11;
                    break;
                case "it-IT":
                    index = 12;
                    break;
                case "no":
                    index = 13;
                    break;
                case "pl-PL":
                    index = 14;
                    break;
                case "es-ES":
                    index = 15;
                    break;
                case "es":
                    index = 16;
                    break;
                case "sv-SE":
                    index = 17;
                    break;
                default:
                    index = 0;
                    break;
            }
            return index;
        }
    }
}
