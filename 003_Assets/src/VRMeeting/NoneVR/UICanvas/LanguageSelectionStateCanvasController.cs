/*
 * Drives the viewer-mode language picker. Every language handler and the dropdown path end in
 * SaveLanguageChanged, which switches the loaded language through LanguageManager and, when asked,
 * persists it and raises LanguageSelectEvent. The view works with list indices, so two switch
 * tables translate between codes and indices (GetCurrentLangugageIndex and SaveLanguageByIndex),
 * and they must agree entry for entry. On enable the view gets the title key and a refresh, the
 * dropdown template is sized for the current mobile orientation, and orientation events are
 * followed until disable. A dropdown pick previews the language without saving, and the Next
 * button later persists that stored index.
 */
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;

namespace VRMeeting.NoneVR.UICanvas
{
    using UnityEngine;
    using UnityEngine.UI;
    using SmartLocalization;
    using VRMeeting.Menu;
    using CommonComponent;
    using VRMeeting;

    public class LanguageSelectionStateCanvasController : ViewerModeCanvasController
    {
        /// <summary>
        /// Localization key for the title. UpdateTitleKey replaces it, but the view only receives
        /// it in OnEnable, so a change made while enabled shows on the next enable.
        /// </summary>
        private string titleKey = "STRING_Viewer_LanguageSelectionMenu_Title";
        private LanguageSelectionStateCanvasView languageSelectionCanvasView;
        /// <summary>
        /// Index last picked through UpdateSelectionLanguageIndex, which OnNextBtnClicked persists.
        /// If nothing was picked it stays 0, which saves en-US. Headset platforms never update it.
        /// </summary>
        private int currentSelectLanguage = 0;
        
        /// <summary>
        /// Heights that HandleUiOrientationChange writes into templateRectTrans, on mobile phones
        /// only. The x of sizeDelta is kept.
        /// </summary>
        [SerializeField] private int mobileTemplateRectHeightPortrait = 328;
        [SerializeField] private int mobileTemplateRectHeightLandscape = 140;
        [SerializeField] private RectTransform templateRectTrans;
        
        protected override void SetMenuView(MenuView view)
        {
            // OnEnable and the hover handlers use this field without a null check, so the view
            // passed in must be a LanguageSelectionStateCanvasView.
            languageSelectionCanvasView = view as LanguageSelectionStateCanvasView;
            uiId = (int)ViewerModeCanvasUiId.LanguageSelectionStateCanvasUIID;
        }

        protected override void CreateMenuModel()
        {
        }
        private void OnEnable()
        {
            // The title key is pushed on every enable, which is how UpdateTitleKey takes effect.
            languageSelectionCanvasView.LanguageSelectionTitleKey = titleKey;
            languageSelectionCanvasView.OnLanguageChange();
            // Orientation changes made while disabled were not heard, so the current orientation
            // is applied before subscribing again.
            HandleUiOrientationChange();
            
            CommonComponent.EventBus.StartListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
        }

        private void OnDisable()
        {
            // Paired with the subscription in OnEnable so a disabled canvas stops resizing.
            CommonComponent.EventBus.StopListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
        }

        private void OnViewerModeUiOrientationChangeEvent(ViewerModeUiOrientationChangeEvent theEvent)
        {
            Debug.Log($"[LanguageSelectionStateCanvasController::OnViewerModeUiOrientationChangeEvent] orientation:{theEvent.uiOrientation}");
            // The payload is only logged. The height is chosen from
            // VRMeeting2DMenuManager.UiOrientation.
            HandleUiOrientationChange();
        }

        public void UpdateTitleKey(string value)
        {
            titleKey = value;
        }
        
        public void HandleUiOrientationChange()
        {
            // Without a template reference there is nothing to resize, so orientation changes are
            // ignored.
            if (templateRectTrans == null)
            {
                return;
            }
            
            // Other platforms keep whatever height the template already has.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                bool isPortrait = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait;
                Vector2 rectSize = templateRectTrans.sizeDelta;
                // Example: with the default values, portrait gives height 328 and landscape gives
                // 140, while the width is unchanged.
                rectSize.y = isPortrait ? mobileTemplateRectHeightPortrait : mobileTemplateRectHeightLandscape;
                templateRectTrans.sizeDelta = rectSize;
            }
        }
        
        #region UI Events
        /// <summary>
        /// Each selection handler passes a code that also appears in both index tables below. The
        /// order of these handlers is irrelevant; the table indices are what matter.
        /// </summary>
        public void OnEnglishSelected()
        {
            SaveLanguageChanged("en-US");
        }

        public void OnZhTwSelected()
        {
            SaveLanguageChanged("zh-TW");
        }

        public void OnZhCNSelected()
        {
            SaveLanguageChanged("zh-CN");
        }

        public void OnFrFrSelected()
        {
            SaveLanguageChanged("fr-FR");
        }

        public void OnDeDeSelected()
        {
            SaveLanguageChanged("de-DE");
        }

        public void OnJaJpSelected()
        {
            SaveLanguageChanged("ja-JP");
        }

        public void OnKoKRSelected()
        {
            SaveLanguageChanged("ko-KR");
        }

        public void OnRuRUSelected()
        {
            SaveLanguageChanged("ru-RU");
        }

        public void OnCsCzSelected()
        {
            SaveLanguageChanged("cs-CZ");
        }

        public void OnDaDkSelected()
        {
            SaveLanguageChanged("da-DK");
        }

        public void OnNlNlSelected()
        {
            SaveLanguageChanged("nl-NL");
        }

        public void OnFiFiSelected()
        {
            SaveLanguageChanged("fi-FI");
        }

        public void OnItItSelected()
        {
            SaveLanguageChanged("it-IT");
        }

        public void OnNoSelected()
        {
            SaveLanguageChanged("no");
        }

        public void OnPlPlSelected()
        {
            SaveLanguageChanged("pl-PL");
        }

        public void OnEsEsSelected()
        {
            SaveLanguageChanged("es-ES");
        }

        public void OnEsLatinoSelected()
        {
            SaveLanguageChanged("es");
        }
        
        public void OnSvSeSelected()
        {
            SaveLanguageChanged("sv-SE");
        }

        void SaveLanguageChanged(string value, bool saveToData = true)
        {
            // An unsupported code is only logged. The code still changes, saves and announces it.
            var isLanguageSupported = LanguageUtils.IsLanguageSupported(value);
            if (!isLanguageSupported)
            {
                Debug.LogError(
                $"[LanguageSelectionStateCanvasController::SaveLanguageChanged] Unsupport language:{value}");
            }
            
            // The language switches at once. With saveToData false this is a preview: nothing is
            // stored and no LanguageSelectEvent is raised.
            LanguageManager.Instance.ChangeLanguage(value);
            if (saveToData)
            {
                // The value is persisted before the event is raised, so LanguageSelectEvent
                // listeners can already read the saved language.
                PDSSettingsUtils.SaveLanguage(value, true);
                
                EventBus.TriggerEvent(new LanguageSelectEvent(value));
            }
        }
        public void OnUserHover(int languageIndex)
        {
            languageSelectionCanvasView.OnUserHover(languageIndex);           
        }

        public void OnUserExit(int languageIndex)
        {
            languageSelectionCanvasView.OnUserExit(languageIndex);
        }

        /// <summary>
        /// Maps a code to its position in the view's list and is the inverse of
        /// SaveLanguageByIndex. Example: "es" gives 16, and SaveLanguageByIndex(16) gives back
        /// "es". Here de-DE is 3 and fr-FR is 4.
        /// </summary>
        public int GetCurrentLangugageIndex(string langCode)
        {
            var currentLanguageIndex = 0;

            switch (langCode)
            {
                case "en-US":
                    currentLanguageIndex = 0;
                    break;
                case "zh-TW":
                    currentLanguageIndex = 1;
                    break;
                case "zh-CN":
                    currentLanguageIndex = 2;
                    break;
                case "de-DE":
                    currentLanguageIndex = 3;
                    break;
                case "fr-FR":
                    currentLanguageIndex = 4;
                    break;
                case "ja-JP":
                    currentLanguageIndex = 5;
                    break;
                case "ko-KR":
                    currentLanguageIndex = 6;
                    break;
                case "ru-RU":
                    currentLanguageIndex = 7;
                    break;
                case "cs-CZ":
                    currentLanguageIndex = 8;
                    break;
                case "da-DK":
                    currentLanguageIndex = 9;
                    break;
                case "nl-NL":
                    currentLanguageIndex = 10;
                    break;
                case "fi-FI":
                    currentLanguageIndex = 11;
                    break;
                case "it-IT":
                    currentLanguageIndex = 12;
                    break;
                case "no":
                    currentLanguageIndex = 13;
                    break;
                case "pl-PL":
                    currentLanguageIndex = 14;
                    break;
                case "es-ES":
                    currentLanguageIndex = 15;
                    break;
                case "es":
                    currentLanguageIndex = 16;
                    break;
                case "sv-SE":
                    currentLanguageIndex = 17;
                    break;
                // Unknown codes, null included, land on 0 just like en-US, so callers cannot tell
                // the two apart.
                default:
                    currentLanguageIndex = 0;
                    break;
            }

            return currentLanguageIndex;
        }

        /// <summary>
        /// Moves the visible selection to a code; this method itself saves nothing. Headsets mark
        /// the entry by index, while other platforms set the dropdown value.
        /// </summary>
        public void OnSelectLanguage(string langCode)
        {
            Debug.Log("OnSelectLanguage:" + langCode);
            var currentLanguageIndex = GetCurrentLangugageIndex(langCode);

            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Headset)
            {
                languageSelectionCanvasView.OnSelectLanguage(currentLanguageIndex);
            }
            else
            {
                languageSelectionCanvasView.SetDropDownValue(currentLanguageIndex);
            }
        }

        /// <summary>
        /// Event variant: headsets mark the entry by index, and other platforms only refresh the
        /// view instead of setting the dropdown value.
        /// </summary>
        public void OnSelectLanguage(LanguageChangeEvent nowEvent)
        {
            var currentLanguageIndex = GetCurrentLangugageIndex(nowEvent.langCode);

            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Headset)
            {
                languageSelectionCanvasView.OnSelectLanguage(currentLanguageIndex);
            }
            else
            {
                languageSelectionCanvasView.OnLanguageChange();
            }
        }

        /// <summary>
        /// Commits the dropdown choice on non-headset platforms. It saves only when the picked
        /// index differs from the loaded culture's index. Example: with ja-JP loaded (5), picking 5
        /// stores nothing and picking 2 saves zh-CN. A loaded culture missing from the table counts
        /// as 0, so picking 0 then skips the save as well.
        /// </summary>
        public void UpdateDropList()
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Headset)
            {
                return;
            }

            var inputValue = languageSelectionCanvasView.GetSelectItem();
            var currentLanguageCode = LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
            var currentLanguageIndex = GetCurrentLangugageIndex(currentLanguageCode);

            if (currentLanguageIndex != inputValue)
            {
                SaveLanguageByIndex(inputValue);
            }

            // The refresh runs whether or not a save happened, so the view always matches the
            // loaded language.
            languageSelectionCanvasView.OnLanguageChange();
        }

        public void OnNextBtnClicked()
        {
            // Persists the index last previewed by UpdateSelectionLanguageIndex, this time with
            // saving and the event.
            SaveLanguageByIndex(currentSelectLanguage);
        }

        /// <summary>
        /// Previews a dropdown pick: the language changes at once but is neither stored nor
        /// announced until OnNextBtnClicked. Headsets return early and keep the previous index.
        /// </summary>
        public void UpdateSelectionLanguageIndex()
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Headset)
            {
                return;
            }

            currentSelectLanguage = languageSelectionCanvasView.GetSelectItem();
            SaveLanguageByIndex(currentSelectLanguage, false);
            languageSelectionCanvasView.OnLanguageChange();
        }

        /// <summary>
        /// Inverse of GetCurrentLangugageIndex. An entry added to one table must go at the same
        /// index in the other, or an index read back from the view selects a different code than
        /// the one saved.
        /// </summary>
        private void SaveLanguageByIndex(int inputValue, bool saveToData = true)
        {
            switch (inputValue)
            {
                case 0:
                    SaveLanguageChanged("en-US", saveToData);
                    break;
                case 1:
                    SaveLanguageChanged("zh-TW", saveToData);
                    break;
                case 2:
                    SaveLanguageChanged("zh-CN", saveToData);
                    break;
                case 3:
                    SaveLanguageChanged("de-DE", saveToData);
                    break;
                case 4:
                    SaveLanguageChanged("fr-FR", saveToData);
                    break;
                case 5:
                    SaveLanguageChanged("ja-JP", saveToData);
                    break;
                case 6:
                    SaveLanguageChanged("ko-KR", saveToData);
                    break;
                case 7:
                    SaveLanguageChanged("ru-RU", saveToData);
                    break;
                case 8:
                    SaveLanguageChanged("cs-CZ", saveToData);
                    break;
                case 9:
                    SaveLanguageChanged("da-DK", saveToData);
                    break;
                case 10:
                    SaveLanguageChanged("nl-NL", saveToData);
                    break;
                case 11:
                    SaveLanguageChanged("fi-FI", saveToData);
                    break;
                case 12:
                    SaveLanguageChanged("it-IT", saveToData);
                    break;
                case 13:
                    SaveLanguageChanged("no", saveToData);
                    break;
                case 14:
                    SaveLanguageChanged("pl-PL", saveToData);
                    break;
                case 15:
                    SaveLanguageChanged("es-ES", saveToData);
                    break;
                case 16:
                    SaveLanguageChanged("es", saveToData);
                    break;
                case 17:
                    SaveLanguageChanged("sv-SE", saveToData);
                    break;
                default:
                    // Out-of-range indices, such as -1 or 18, change nothing and are only logged.
                    Debug.LogError(
                        $"[SaveLanguageByIndex] Undefined value:{inputValue}");
                    break;
            }

        }
        #endregion
    }
}
