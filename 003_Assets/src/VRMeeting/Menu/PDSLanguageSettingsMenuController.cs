/*
 * Drives the language settings menu. It fills up to six optional dropdowns from fixed code/label
 * tables, sets each dropdown to the model's stored value, and writes the user's choices back to
 * the model, which the view then reflects. OnEnable subscribes to event-bus events, announces
 * focus, requests the sticky note language code, rebuilds the dropdowns and refreshes the live
 * caption section. OnDisable removes the subscriptions, hides open dropdowns and sends one
 * telemetry event if any handler set isSettingsChanged. Dropdown handlers map the selected index
 * back to a row of the same table that built the options, so table order and option order must
 * stay in step.
 */
namespace VRMeeting.Menu
{
    using System;
    using System.Collections.Generic;
    using VRMeeting.SyncUiObj;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using SmartLocalization;
    using CommonComponent;
    using VRMeeting.Events;
    using VRMeeting.Events.PDS;
    using VRMeeting.Events.Annotation;
    using VRMeeting.Events.LiveCaption;
    using VRMeeting.Events.Caption;

    /// <summary>
    /// The SetMenuView and CreateMenuModel overrides supply the typed view and model that every
    /// handler in this class dereferences.
    /// </summary>
    public class PDSLanguageSettingsMenuController : MenuController
    {
        // View/Model of this controller.
        private PDSLanguageSettingsMenuView languageSettingsMenuView;
        /// <summary>
        /// Every setting shown here is read from this model and written back to it. OnEnable reads
        /// it to fill the dropdowns and checkboxes, and the user handlers store their choices in
        /// it.
        /// </summary>
        private PDSLanguageSettingsMenuModel languageSettingsMenuModel;

        /// <summary>
        /// Each dropdown is optional. Every use is wrapped in a null check, so a layout can leave
        /// any of them unassigned and that part is then neither built nor hidden.
        /// </summary>
        public PDSUGUIDropDownHelper languageDropDown;
        public PDSUGUIDropDownHelper stickyNoteLanguageDropDown;
        public PDSUGUIDropDownHelper captionLanguageDropDown;
        public PDSUGUIDropDownHelper captionModeDropDown;
        public PDSUGUIDropDownHelper captionFontSizeDropDown;
        public PDSUGUIDropDownHelper speakingLanguageDropDown;

        // [Telemetry] Mark if anything is changed in this menu
        private bool isSettingsChanged;

        #region [Properties]
        // Contains language code and language name.
        private string[,] languageOptions = new string[,]
        {
            { "en-US", "English" },
            { "zh-TW", "繁體中文" },
            { "zh-CN", "简体中文" },
            { "de-DE", "Deutsch" },
            { "fr-FR", "français" },
            { "ja-JP", "日本語" },
            { "ko-KR", "한국어" },
            { "ru-RU", "Русский" },
            { "cs-CZ", "Čeština" },
            { "da-DK", "Dansk" },
            { "nl-NL", "Nederlands" },
            { "fi-FI", "Suomalainen" },
            { "it-IT", "Italiano" },
            { "no", "Norsk" },
            { "pl-PL", "Polski" },
            { "es-ES", "Español" },
            { "es", "Español (América Latina)" },
            { "sv-SE", "svenska" },
        };
        // Contains language code and language name for sticky note.
        private string[,] stickyNoteLanguageOptions = new string[,]
        {
            { "en_US", "English" },
            { "zh_TW", "繁體中文" },
            { "zh_CN", "简体中文" },
            { "de_DE", "Deutsch" },
            { "fr_FR", "français" },
            { "ja_JP", "日本語" },
            { "ko_KR", "한국어" },
            { "ru_RU", "Русский" },
        };
        // Contains language code and language name for caption.
        private string[,] captionLanguageOptions = new string[,]
        {
            { "en-US", "English" },
            { "zh-TW", "繁體中文" },
            { "zh-CN", "简体中文" },
            { "de-DE", "Deutsch" },
            { "fr-FR", "français" },
            { "ja-JP", "日本語" },
            { "ko-KR", "한국어" },
            { "es-ES", "Español" },
        };
        // Contains language code and language name for speaking language, first element represent the auto detect option.
        private string[,] speakingLanguageOptions = new string[,]
        {
            { "Auto Detect", "STRING_SettingsMenu_Language_Caption_SpeakingLanguage_AutoDetect" },
            { "en-US", "English" },
            { "zh-TW", "繁體中文" },
            { "zh-CN", "简体中文" },
            { "de-DE", "Deutsch" },
            { "fr-FR", "français" },
            { "ja-JP", "日本語" },
            { "ko-KR", "한국어" },
            { "es-ES", "Español" },
        };
        // Contains text for caption mode
        private string[,] captionModeOptions = new string[,]
        {
            { "STRING_SettingsMenu_Language_CaptionMode_Simple", "Simple" },
            { "STRING_SettingsMenu_Language_CaptionMode_Detail", "Detail" },
        };
        // Contains text for caption font size
        private string[,] captionFontSizeOptions = new string[,]
        {
            { "STRING_SettingsMenu_Language_CaptionFontSize_Small",   "Small" },
            { "STRING_SettingsMenu_Language_CaptionFontSize_Medium",  "Medium" },
            { "STRING_SettingsMenu_Language_CaptionFontSize_Large",   "Large" },
            { "STRING_SettingsMenu_Language_CaptionFontSize_ExtraLarge",   "Extra Large" },
        };

        /// <summary>
        /// Preview styles for the caption font size sample in VR, indexed by the font size dropdown
        /// index 0 to 3 (Small to Extra Large). For example, index 1 gives 24f bold.
        /// </summary>
        private LiveCaptionDemoTextStyle[] liveCaptionDemoTextStylesVR = new LiveCaptionDemoTextStyle[]
        {
            new LiveCaptionDemoTextStyle(20f, FontWeight.Bold, 24f),
            new LiveCaptionDemoTextStyle(24f, FontWeight.Bold, 32f),
            new LiveCaptionDemoTextStyle(30f, FontWeight.Bold, 40f),
            new LiveCaptionDemoTextStyle(38f, FontWeight.Bold, 40f),
        };

        /// <summary>
        /// The same four sizes for the non-VR layout, used when IsNonVRMode is set and the UI
        /// platform is not MobilePhone. Index 3 gives 34f Regular.
        /// </summary>
        private LiveCaptionDemoTextStyle[] liveCaptionDemoTextStylesViewerAndTablet = new LiveCaptionDemoTextStyle[]
        {
            new LiveCaptionDemoTextStyle(18f, FontWeight.Medium, 24f),
            new LiveCaptionDemoTextStyle(24f, FontWeight.Medium, 32f),
            new LiveCaptionDemoTextStyle(30f, FontWeight.Medium, 44f),
            new LiveCaptionDemoTextStyle(34f, FontWeight.Regular, 48f),
        };

        /// <summary>
        /// A smaller set for mobile phones in non-VR mode. Index 0 gives 12f Medium and index 3
        /// gives 20f Regular.
        /// </summary>
        private LiveCaptionDemoTextStyle[] liveCaptionDemoTextStylesMobile = new LiveCaptionDemoTextStyle[]
        {
            new LiveCaptionDemoTextStyle(12f, FontWeight.Medium, 14f),
            new LiveCaptionDemoTextStyle(15f, FontWeight.Regular, 18f),
            new LiveCaptionDemoTextStyle(18f, FontWeight.Regular, 20f),
            new LiveCaptionDemoTextStyle(20f, FontWeight.Regular, 22f),
        };

        /// <summary>
        /// Groups one preview row as font size, weight and line height, in the same argument order
        /// as the table constructors above.
        /// </summary>
        private class LiveCaptionDemoTextStyle
        {
            public float fontSize;
            public FontWeight fontWeight;
            public float lineHeight;
            public LiveCaptionDemoTextStyle(float fontSize, FontWeight fontWeight, float lineHeight)
            {
                this.fontSize = fontSize;
                this.fontWeight = fontWeight;
                this.lineHeight = lineHeight;
            }
        }
        #endregion

        #region [Menu Controller Life Cycle]
        /// <summary>
        /// Sets up which setting groups are present once, at creation. The choice depends on the
        /// local user's headset device and on whether the friend graph is supported, and later
        /// opens do not repeat it. languageSettingsMenuView must already be assigned when
        /// base.Awake returns, because these calls dereference it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            languageSettingsMenuView.EnableDeviceGeneralSettings();
            languageSettingsMenuView.EnableDeviceSpecificSettings(VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice);
            languageSettingsMenuView.DisableSettingsForVB();
            languageSettingsMenuView.EnableFriendRelatedSettings(AddressBookUtils.IsSupportFriendGraph);
        }

        protected void OnDestroy()
        {
        }

        /// <summary>
        /// Open menu by request.
        /// </summary>
        /// <param name="openCompleteCallback">Action fires when animation for opening menu completed.</param>
        public override void Open(System.Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
        }

        /// <summary>
        /// Close menu by request.
        /// </summary>
        /// <param name="closeCompleteCallback">Action fires when animation for closing menu completed.</param>
        public override void Close(System.Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
        }
        #endregion

        #region [Menu MVC Related]
        protected override void SetMenuView(MenuView view)
        {
            // The cast gives null if another MenuView subtype is passed, and every later view call
            // would then throw.
            this.languageSettingsMenuView = view as PDSLanguageSettingsMenuView;
        }

        protected override void CreateMenuModel()
        {
            // Creates a fresh model. OnAnnotationReturnsLangCodeEvent also calls this when no
            // model exists yet.
            this.languageSettingsMenuModel = new PDSLanguageSettingsMenuModel();
        }
        #endregion

        #region [Callback functions for every button]

        /// <summary>
        /// Runs on every activation, so the dropdown options and selections are rebuilt from the
        /// model each time the menu opens, not only once.
        /// </summary>
        protected virtual void OnEnable()
        {
            // Resets the telemetry flag so that OnDisable reports only the changes made during
            // this open.
            isSettingsChanged = false;

            // Subscriptions come before the retrieve-lang-code request below, so a reply delivered
            // while that request is being triggered can still reach
            // OnAnnotationReturnsLangCodeEvent.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            EventBus.StartListeningEvent<AnnotationReturnsLangCodeEvent>(OnAnnotationReturnsLangCodeEvent);
            EventBus.StartListeningEvent<LiveCaptionUiOpenedEvent>(OnLiveCaptionUiOpenedEvent);
            EventBus.StartListeningEvent<LiveCaptionUiClosedEvent>(OnLiveCaptionUiClosedEvent);
            EventBus.StartListeningEvent<CaptionAvailableStateUpdateEvent>(OnCaptionAvailableStateUpdateEvent);

            // Paired with the MenuLeaveFocusEvent in OnDisable. Both carry the same GameObject
            // name.
            EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuFocusEvent(gameObject.name));

            EventBus.TriggerEvent(new VRMeeting.Events.Annotation.PDSAnnotationOptionMenuRetrieveLangCodeEvent());

            languageSettingsMenuView.ChangeLanguage();

            SetUiLanguageButtonOrDropDown();

            if (languageDropDown != null)
            {
                // Options are cleared first so repeated opens do not append duplicates. The labels
                // are column 1 of languageOptions in row order, which makes each dropdown index
                // equal to its row index.
                languageDropDown.ClearOptions();
                List<string> dropDownOptions = new List<string>();
                for (int i = 0; i < languageOptions.GetLength(0); i++)
                {
                    dropDownOptions.Add(languageOptions[i, 1]);
                }

                languageDropDown.AddOptions(dropDownOptions);

                // SetValueWithoutNotify selects the stored language without firing
                // OnLanguageDropDownValueChanged, so syncing the UI does not count as a user
                // change. A stored code that matches no row gives an index of -1.
                languageDropDown.SetValueWithoutNotify(GetDropDownOptionIndexByLanguageCode(languageSettingsMenuModel.LanguageCode));
            }

            if (stickyNoteLanguageDropDown != null)
            {
                stickyNoteLanguageDropDown.ClearOptions();
                List<string> dropDownOptions = new List<string>();
                for (int i = 0; i < stickyNoteLanguageOptions.GetLength(0); i++)
                {
                    dropDownOptions.Add(stickyNoteLanguageOptions[i, 1]);
                }

                stickyNoteLanguageDropDown.AddOptions(dropDownOptions);

                // Sticky note codes use underscores, such as en_US, so StickyNoteLanguageCode must
                // be in that form to match a row.
                stickyNoteLanguageDropDown.SetValueWithoutNotify(GetDropDownOptionIndexByStickyLanguageCode(languageSettingsMenuModel.StickyNoteLanguageCode));
            }

            if (captionLanguageDropDown != null)
            {
                captionLanguageDropDown.ClearOptions();
                List<string> dropDownOptions = new List<string>();
                for (int i = 0; i < captionLanguageOptions.GetLength(0); i++)
                {
                    dropDownOptions.Add(captionLanguageOptions[i, 1]);
                }

                captionLanguageDropDown.AddOptions(dropDownOptions);

                captionLanguageDropDown.SetValueWithoutNotify(GetDropDownOptionIndexByCaptionLanguageCode(languageSettingsMenuModel.CaptionLanguageCode));
            }

            if (captionModeDropDown != null)
            {
                captionModeDropDown.ClearOptions();
                List<string> dropDownOptions = new List<string>();
                for (int i = 0; i < captionModeOptions.GetLength(0); i++)
                {
                    // Column 0 is a localization key. If LanguageManager returns null or empty
                    // text, the English label in column 1 is shown instead; for example, a missing
                    // Detail key shows "Detail".
                    string textValue = LanguageManager.Instance.GetTextValue(captionModeOptions[i, 0]);
                    textValue = string.IsNullOrEmpty(textValue) ? captionModeOptions[i, 1] : textValue;
                    dropDownOptions.Add(textValue);
                }

                captionModeDropDown.AddOptions(dropDownOptions);

                // The mode is stored as the raw dropdown index: 0 is Simple and 1 is Detail.
                captionModeDropDown.SetValueWithoutNotify(languageSettingsMenuModel.CaptionMode);
            }

            if (captionFontSizeDropDown != null)
            {
                captionFontSizeDropDown.ClearOptions();
                List<string> dropDownOptions = new List<string>();
                for (int i = 0; i < captionFontSizeOptions.GetLength(0); i++)
                {
                    string textValue = LanguageManager.Instance.GetTextValue(captionFontSizeOptions[i, 0]);
                    textValue = string.IsNullOrEmpty(textValue) ? captionFontSizeOptions[i, 1] : textValue;
                    dropDownOptions.Add(textValue);
                }

                captionFontSizeDropDown.AddOptions(dropDownOptions);

                // The font size is also stored as a raw index, 0 to 3. That index selects both the
                // option and the preview style row.
                captionFontSizeDropDown.SetValueWithoutNotify(languageSettingsMenuModel.CaptionFontSize);

                // Updates the preview sample so it matches the size just selected, using the
                // current device's style table.
                SetLiveCaptionsFontSizeDemoTextStyleByDevice();
            }

            if (speakingLanguageDropDown != null)
            {
                speakingLanguageDropDown.ClearOptions();
                List<string> dropDownOptions = new List<string>();
                // Row 0 is laid out the other way round. Column 1 is the localization key, and
                // column 0 is both the fallback label and the value stored when row 0 is chosen.
                // Rows 1 onward use literal labels, as the other tables do.
                string autoDetectTextValue = LanguageManager.Instance.GetTextValue(speakingLanguageOptions[0, 1]);
                autoDetectTextValue = string.IsNullOrEmpty(autoDetectTextValue) ? speakingLanguageOptions[0, 0] : autoDetectTextValue;
                dropDownOptions.Add(autoDetectTextValue);
                for (int i = 1; i < speakingLanguageOptions.GetLength(0); i++)
                {
                    dropDownOptions.Add(speakingLanguageOptions[i, 1]);
                }

                speakingLanguageDropDown.AddOptions(dropDownOptions);

                speakingLanguageDropDown.SetValueWithoutNotify(GetDropDownOptionIndexBySpeakingLanguageCode(languageSettingsMenuModel.SpeakingLanguageCode));
            }

            // Shows or hides the live caption block based on current availability.
            // CaptionAvailableStateUpdateEvent runs this again while the menu is open.
            ShowLiveCaptionsOptionByRule();

            // The keyboard checkboxes are set straight from the model each time the menu opens.
            languageSettingsMenuView.SetKeyboardLanguageZhuyinChecked(languageSettingsMenuModel.KeyboardZhuyinEnabled);
            languageSettingsMenuView.SetKeyboardLanguagePinyinChecked(languageSettingsMenuModel.KeyboardPinyinEnabled);

            // Sends one funnel page event per activation of this menu.
            EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryFunnelPageEvent(Telemetry.VRMeetingTelemetryDefinition.Funnel.VR_Page_Menu_Settings_Language));
        }

        protected virtual void OnDisable()
        {
            // Removes the same five handlers that OnEnable added, so a hidden menu stops reacting
            // to bus events.
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            EventBus.StopListeningEvent<AnnotationReturnsLangCodeEvent>(OnAnnotationReturnsLangCodeEvent);
            EventBus.StopListeningEvent<LiveCaptionUiOpenedEvent>(OnLiveCaptionUiOpenedEvent);
            EventBus.StopListeningEvent<LiveCaptionUiClosedEvent>(OnLiveCaptionUiClosedEvent);
            EventBus.StopListeningEvent<CaptionAvailableStateUpdateEvent>(OnCaptionAvailableStateUpdateEvent);

            EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuLeaveFocusEvent(gameObject.name));

            if (languageDropDown != null)
            {
                // Collapses any expanded dropdown list so that it does not stay on screen after
                // the menu hides.
                languageDropDown.HideDropDown();
            }

            if (stickyNoteLanguageDropDown != null)
            {
                stickyNoteLanguageDropDown.HideDropDown();
            }

            if (captionLanguageDropDown != null)
            {
                captionLanguageDropDown.HideDropDown();
            }

            if (captionModeDropDown != null)
            {
                captionModeDropDown.HideDropDown();
            }

            if (captionFontSizeDropDown != null)
            {
                captionFontSizeDropDown.HideDropDown();
            }

            if (speakingLanguageDropDown != null)
            {
                speakingLanguageDropDown.HideDropDown();
            }

            // Sends at most one event per open, however many settings changed. For example,
            // changing caption mode and then font size before closing sends a single "Language"
            // event.
            if (isSettingsChanged)
            {
                EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetrySettingsChangedEvent("Language"));
            }
        }

        /// <summary>
        /// Set DropDown or Button as UI Language selector.
        /// </summary>
        private void SetUiLanguageButtonOrDropDown()
        {
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra)
            {
                languageSettingsMenuView.DisplayDeviceLanguageSettingButton(false);
            }
            else
            {
                languageSettingsMenuView.DisplayDeviceLanguageSettingButton(false);
            }
        }

        private void OnLanguageChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only the Language setting item is handled. Changes to other settings items are
            // ignored here.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                SetUiLanguageButtonOrDropDown();
                languageSettingsMenuView.ChangeLanguage();
            }
        }

        /// <summary>
        /// Go to VRDevice language setting.
        /// </summary>
        public void OnDeviceLanguageSettingButtonPress()
        {
            Debug.Log($"[PDSLanguageSettingsMenuController][OnDeviceLanguageSettingButtonPress] Go to VRS language setting.");
            // Hands off to the launcher scene by its deep-link name. No model value or telemetry
            // flag changes here.
            AndroidIntentUtils.LaunchLauncherScene("DeepLink.LanguageSettings");
        }

        /// <summary>
        /// Shared by the language dropdown and the per-language buttons. The active LanguageManager
        /// language is switched first, then the code is stored, then the view is asked to refresh,
        /// so the refresh runs after the language switch.
        /// </summary>
        private void OnLanguageSelected(string languageCodeStr)
        {
            isSettingsChanged = true;

            LanguageManager.Instance.ChangeLanguage(languageCodeStr);

            languageSettingsMenuModel.LanguageCode = languageCodeStr;

            languageSettingsMenuView.ChangeLanguage();
        }

        /// <summary>
        /// Listener for Language drop down.
        /// </summary>
        /// <param name="index">Selected index of drop down option.</param>
        public void OnLanguageDropDownValueChanged(int index)
        {
            // The index is used directly as a row of languageOptions; for example, index 13
            // selects "no". There is no range check, so the index must come from the dropdown
            // built in OnEnable.
            OnLanguageSelected(languageOptions[index, 0]);
        }

        private void OnStickyNoteLanguageSelected(string languageCodeStr)
        {
            // Only the model changes here. Unlike the UI language, no LanguageManager or view call
            // is made.
            isSettingsChanged = true;

            languageSettingsMenuModel.StickyNoteLanguageCode = languageCodeStr;
        }

        public void OnStickyNoteLanguageDropDownValueChanged(int index)
        {
            // The row comes from the underscore-form table. For example, index 5 stores "ja_JP".
            OnStickyNoteLanguageSelected(stickyNoteLanguageOptions[index, 0]);
        }

        public void OnLiveCaptionPressed()
        {
            Debug.Log($"[PDSLanguageSettingsMenuController][OnLiveCaptionPressed]");
            // The current model state decides the direction. If captions are on, a destroy request
            // is sent; if they are off, creation is requested on the right hand and a telemetry
            // event records the tool opening.
            if (languageSettingsMenuModel.LiveCaption)
            {
                Debug.Log($"[PDSLanguageSettingsMenuController][OnLiveCaptionPressed] Disable live caption.");
                EventBus.TriggerEvent(new DestroyLiveCaptionEvent());
            }
            else
            {
                Debug.Log($"[PDSLanguageSettingsMenuController][OnLiveCaptionPressed] Enable live caption.");
                EventBus.TriggerEvent(new CreateLiveCaptionEvent(Hand.RIGHT));
                EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryOpenToolFromSyncMenuEvent(VRMeeting.Events.TelemetryEvents.TelemetryOpenToolFromSyncMenuEvent.ToolName.LiveCaption));
            }

            // Passes whatever the model reports after the events were triggered. The toggle
            // therefore shows any state the event handlers changed by then.
            languageSettingsMenuView.ToggleLiveCaptions(languageSettingsMenuModel.LiveCaption);
        }

        public void OnEditLiveCaptionPositionCardPressed()
        {
            Debug.Log($"[PDSLanguageSettingsMenuController][OnEditLiveCaptionPositionCardPressed]");

            // Requests caption position editing first, then closes the settings menu.
            EventBus.TriggerEvent(new CaptionEditPositionEvent());

            PDSSettingsMenuHelper.CloseSettingsMenu(false);
        }

        public void OnCaptionModeDropDownValueChanged(int index)
        {
            Debug.Log($"[PDSLanguageSettingsMenuController][OnCaptionModeDropDownValueChanged] New caption mode: {index}");
            
            isSettingsChanged = true;

            // The raw index is stored, because caption modes have no string code.
            languageSettingsMenuModel.CaptionMode = index;
        }

        public void OnCaptionFontSizeDropDownValueChanged(int index)
        {
            Debug.Log($"[PDSLanguageSettingsMenuController][OnCaptionFontSizeDropDownValueChanged] New caption font size: {index}");
            
            isSettingsChanged = true;

            // The index must be stored before the preview refresh below, because that refresh
            // reads the model's CaptionFontSize.
            languageSettingsMenuModel.CaptionFontSize = index;

            SetLiveCaptionsFontSizeDemoTextStyleByDevice();
        }

        private void OnCaptionLanguageSelected(string languageCodeStr)
        {
            Debug.Log($"[PDSLanguageSettingsMenuController][OnCaptionLanguageSelected] Caption language: {languageCodeStr}");
            
            isSettingsChanged = true;

            // The caption language is stored separately from both the UI language and the speaking
            // language.
            languageSettingsMenuModel.CaptionLanguageCode = languageCodeStr;
        }

        /// <summary>
        /// Listener for caption language drop down.
        /// </summary>
        /// <param name="index">Selected index of drop down option.</param>
        public void OnCaptionLanguageDropDownValueChanged(int index)
        {
            // For example, index 7 stores "es-ES". This table has 8 rows and no ru-RU entry.
            OnCaptionLanguageSelected(captionLanguageOptions[index, 0]);
        }

        private void OnSpeakingLanguageSelected(string languageCodeStr)
        {
            Debug.Log($"[PDSLanguageSettingsMenuController][OnSpeakingLanguageSelected] Speaking language: {languageCodeStr}");

            isSettingsChanged = true;

            languageSettingsMenuModel.SpeakingLanguageCode = languageCodeStr;
        }

        /// <summary>
        /// Listener for speaking language drop down.
        /// </summary>
        /// <param name="index">Selected index of drop down menu option.</param>
        public void OnSpeakingLanguageDropDownValueChanged(int index)
        {
            // Index 0 stores the literal "Auto Detect" and index 1 stores "en-US".
            OnSpeakingLanguageSelected(speakingLanguageOptions[index, 0]);
        }

        private void OnLiveCaptionUiOpenedEvent(LiveCaptionUiOpenedEvent theEvent)
        {
            // Keeps the live caption toggle in step with open and close events from the event bus,
            // without reading the model.
            languageSettingsMenuView.ToggleLiveCaptions(true);
        }

        private void OnLiveCaptionUiClosedEvent(LiveCaptionUiClosedEvent theEvent)
        {
            languageSettingsMenuView.ToggleLiveCaptions(false);
        }

        private void OnCaptionAvailableStateUpdateEvent(CaptionAvailableStateUpdateEvent theEvent)
        {
            Debug.Log($"[PDSLanguageSettingsMenuController][OnCaptionAvailableStateUpdateEvent]");

            ShowLiveCaptionsOptionByRule();
        }

        private void ShowLiveCaptionsOptionByRule()
        {
            // Availability is read fresh on each call rather than cached, so the event handler
            // that calls this gets the current answer.
            bool isAvailable = CaptionManager.instance.IsCaptionAvailable();

            Debug.Log($"[PDSLanguageSettingsMenuController][ShowLiveCaptionsOptionByRule] caption available: {isAvailable}");

            if (isAvailable)
            {
                // When captions are available, the options are shown. The button is then enabled
                // or disabled by the session check, with the model's LiveCaption value passed
                // alongside it.
                languageSettingsMenuView.ShowLiveCaptionsOptions(true);

                bool isInVfbSessionOrPersistentRoom = IsInVfbSessionOrPersistentRoom();
                Debug.Log($"[PDSLanguageSettingsMenuController][ShowLiveCaptionsOptionByRule] In a session: {isInVfbSessionOrPersistentRoom}.");
                languageSettingsMenuView.EnableLiveCaptionsButton(isInVfbSessionOrPersistentRoom, languageSettingsMenuModel.LiveCaption);
            }
            else
            {
                languageSettingsMenuView.ShowLiveCaptionsOptions(false);
            }

            // The speaking language option is shown whether or not captions are available.
            languageSettingsMenuView.ShowSpeakingLanguageOption(true);
        }

        public void OnKeyboardZhuyinPressed()
        {
            isSettingsChanged = true;

            // Flips the stored flag and then applies it to the view, so the checkbox shows the
            // model's value and not a separately toggled UI state.
            languageSettingsMenuModel.KeyboardZhuyinEnabled = !languageSettingsMenuModel.KeyboardZhuyinEnabled;

            languageSettingsMenuView.SetKeyboardLanguageZhuyinChecked(languageSettingsMenuModel.KeyboardZhuyinEnabled);
        }

        public void OnKeyboardPinyinPressed()
        {
            isSettingsChanged = true;

            // Same toggle pattern as Zhuyin, on its own independent flag; both may be enabled at
            // once.
            languageSettingsMenuModel.KeyboardPinyinEnabled = !languageSettingsMenuModel.KeyboardPinyinEnabled;

            languageSettingsMenuView.SetKeyboardLanguagePinyinChecked(languageSettingsMenuModel.KeyboardPinyinEnabled);
        }

        public void OnEnglishSelected()
        {
            // Each fixed-language button routes through OnLanguageSelected and then marks itself
            // selected in the view with the same code. These codes match column 0 of
            // languageOptions, so the dropdown lookup finds the same row.
            OnLanguageSelected("en-US");

            languageSettingsMenuView.SetLanguageSelected("en-US");
        }

        public void OnZhTwSelected()
        {
            OnLanguageSelected("zh-TW");

            languageSettingsMenuView.SetLanguageSelected("zh-TW");
        }

        public void OnZhCNSelected()
        {
            OnLanguageSelected("zh-CN");

            languageSettingsMenuView.SetLanguageSelected("zh-CN");
        }

        public void OnFrFrSelected()
        {
            OnLanguageSelected("fr-FR");

            languageSettingsMenuView.SetLanguageSelected("fr-FR");
        }

        public void OnDeDeSelected()
        {
            OnLanguageSelected("de-DE");

            languageSettingsMenuView.SetLanguageSelected("de-DE");
        }

        public void OnJaJpSelected()
        {
            OnLanguageSelected("ja-JP");

            languageSettingsMenuView.SetLanguageSelected("ja-JP");
        }

        public void OnKoKRSelected()
        {
            OnLanguageSelected("ko-KR");

            languageSettingsMenuView.SetLanguageSelected("ko-KR");
        }

        public void OnRuRuSelected()
        {
            OnLanguageSelected("ru-RU");

            languageSettingsMenuView.SetLanguageSelected("ru-RU");
        }

        public void OnCsCzSelected()
        {
            OnLanguageSelected("cs-CZ");

            languageSettingsMenuView.SetLanguageSelected("cs-CZ");
        }

        public void OnDaDkSelected()
        {
            OnLanguageSelected("da-DK");

            languageSettingsMenuView.SetLanguageSelected("da-DK");
        }

        public void OnNlNlSelected()
        {
            OnLanguageSelected("nl-NL");

            languageSettingsMenuView.SetLanguageSelected("nl-NL");
        }

        public void OnFiFiSelected()
        {
            OnLanguageSelected("fi-FI");

            languageSettingsMenuView.SetLanguageSelected("fi-FI");
        }

        public void OnItItSelected()
        {
            OnLanguageSelected("it-IT");

            languageSettingsMenuView.SetLanguageSelected("it-IT");
        }

        public void OnNoSelected()
        {
            // "no" has no region part and matches row 13 of languageOptions exactly.
            OnLanguageSelected("no");

            languageSettingsMenuView.SetLanguageSelected("no");
        }

        public void OnPlPlSelected()
        {
            OnLanguageSelected("pl-PL");

            languageSettingsMenuView.SetLanguageSelected("pl-PL");
        }

        public void OnEsEsSelected()
        {
            OnLanguageSelected("es-ES");

            languageSettingsMenuView.SetLanguageSelected("es-ES");
        }

        public void OnSvSeSelected()
        {
            OnLanguageSelected("sv-SE");

            languageSettingsMenuView.SetLanguageSelected("sv-SE");
        }

        public void OnEsSelected()
        {
            // "es" and "es-ES" are distinct codes, at rows 16 and 15 of languageOptions.
            OnLanguageSelected("es");

            languageSettingsMenuView.SetLanguageSelected("es");
        }

        /// <summary>
        /// Get 2d view language drop down option index by language code string
        /// </summary>
        /// <param name="langCode">Language code string of the language.</param>
        /// <returns>Drop down option index of the language.</returns>
        private int GetDropDownOptionIndexByLanguageCode(string langCode)
        {
            // A linear search over the rows that returns the first match. For example, "ja-JP"
            // gives 5. A null or unknown code matches no row and gives -1.
            for (int i = 0; i < languageOptions.GetLength(0); i++)
            {
                if (languageOptions[i, 0] == langCode)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Get 2d view sticky note language drop down option index by language code string
        /// </summary>
        /// <param name="langCode">Language code string of the language.</param>
        /// <returns>Drop down option index of the language.</returns>
        private int GetDropDownOptionIndexByStickyLanguageCode(string langCode)
        {
            // The match is exact and case-sensitive, so the hyphen form "en-US" does not match
            // "en_US" and gives -1.
            for (int i = 0; i < stickyNoteLanguageOptions.GetLength(0); i++)
            {
                if (stickyNoteLanguageOptions[i, 0] == langCode)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Get 2d view caption language drop down option index by language code string
        /// </summary>
        /// <param name="langCode">Language code string of the language.</param>
        /// <returns>Drop down option index of the language.</returns>
        private int GetDropDownOptionIndexByCaptionLanguageCode(string langCode)
        {
            // For example, "ru-RU" gives -1 here even though the UI language table contains it,
            // because the caption table stops at es-ES.
            for (int i = 0; i < captionLanguageOptions.GetLength(0); i++)
            {
                if (captionLanguageOptions[i, 0] == langCode)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Get 2d view speaking language drop down option index by language code string
        /// </summary>
        /// <param name="langCode">Language code string of the language.</param>
        /// <returns>Drop down option index of the language.</returns>
        private int GetDropDownOptionIndexBySpeakingLanguageCode(string langCode)
        {
            // Row 0 holds "Auto Detect" in column 0, so that stored value maps back to index 0.
            for (int i = 0; i < speakingLanguageOptions.GetLength(0); i++)
            {
                if (speakingLanguageOptions[i, 0] == langCode)
                {
                    return i;
                }
            }

            return -1;
        }

        private void OnAnnotationReturnsLangCodeEvent(VRMeeting.Events.Annotation.AnnotationReturnsLangCodeEvent inEvent)
        {
            // This event can arrive before CreateMenuModel has produced a model, so a model is
            // created on demand. The received code is stored in its string form.
            if (languageSettingsMenuModel == null)
            {
                CreateMenuModel();
            }
            languageSettingsMenuModel.StickyNoteLanguageCode = inEvent.langCode.ToString();
        }
        #endregion

        /// <summary>
        /// Go to the section of live caption settings.
        /// </summary>
        public void GoToLiveCaptionSection()
        {
            // Only forwards the request. The view decides how to reach the live caption section.
            languageSettingsMenuView.GoToLiveCaptionSection();
        }

        private bool IsInVfbSessionOrPersistentRoom()
        {
            // Each missing link counts as not in a session: the data manager, the session data,
            // the current room data or the manager instance.
            if (VRMeetingDataManager.instance == null)
            {
                return false;
            }

            if (VRMeetingDataManager.instance.SessionData == null)
            {
                return false;
            }

            if ((VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null))
            {
                return false;
            }

            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance == null)
            {
                return false;
            }

            // Returns true only when the current room token is classified as either persistent or
            // dynamic.
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)
                || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                return true;
            }

            return false;
        }

        private void SetLiveCaptionsFontSizeDemoTextStyleByDevice()
        {
            // Picks one of three style tables. VR uses the VR table. In non-VR mode, MobilePhone
            // uses the mobile table and any other platform uses the viewer/tablet table. For
            // example, a phone with index 2 sends 18f Regular.
            if (VRSystem.instance.IsNonVRMode)
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    // An index past the end of the table is skipped, which leaves the preview
                    // unchanged.
                    if (languageSettingsMenuModel.CaptionFontSize < liveCaptionDemoTextStylesMobile.Length)
                    {
                        Debug.Log($"[PDSLanguageSettingsMenuController][SetLiveCaptionsFontSizeDemoTextStyleByDevice] Mobile device. Font size: {liveCaptionDemoTextStylesMobile[languageSettingsMenuModel.CaptionFontSize].fontSize}, weight: {liveCaptionDemoTextStylesMobile[languageSettingsMenuModel.CaptionFontSize].fontWeight}");
                        languageSettingsMenuView.SetLiveCaptionsFontSizeDemoTextStyle(liveCaptionDemoTextStylesMobile[languageSettingsMenuModel.CaptionFontSize].fontSize, liveCaptionDemoTextStylesMobile[languageSettingsMenuModel.CaptionFontSize].fontWeight);
                    }
                }
                else
                {
                    if (languageSettingsMenuModel.CaptionFontSize < liveCaptionDemoTextStylesViewerAndTablet.Length)
                    {
                        Debug.Log($"[PDSLanguageSettingsMenuController][SetLiveCaptionsFontSizeDemoTextStyleByDevice] Mobile device. Font size: {liveCaptionDemoTextStylesViewerAndTablet[languageSettingsMenuModel.CaptionFontSize].fontSize}, weight: {liveCaptionDemoTextStylesViewerAndTablet[languageSettingsMenuModel.CaptionFontSize].fontWeight}");
                        languageSettingsMenuView.SetLiveCaptionsFontSizeDemoTextStyle(liveCaptionDemoTextStylesViewerAndTablet[languageSettingsMenuModel.CaptionFontSize].fontSize, liveCaptionDemoTextStylesViewerAndTablet[languageSettingsMenuModel.CaptionFontSize].fontWeight);
                    }
                }
            }
            else
            {
                // The VR branch is taken whenever IsNonVRMode is false, whatever the UI platform.
                // For example, index 3 sends 38f Bold.
                if (languageSettingsMenuModel.CaptionFontSize < liveCaptionDemoTextStylesVR.Length)
                {
                    Debug.Log($"[PDSLanguageSettingsMenuController][SetLiveCaptionsFontSizeDemoTextStyleByDevice] Mobile device. Font size: {liveCaptionDemoTextStylesVR[languageSettingsMenuModel.CaptionFontSize].fontSize}, weight: {liveCaptionDemoTextStylesVR[languageSettingsMenuModel.CaptionFontSize].fontWeight}");
                    languageSettingsMenuView.SetLiveCaptionsFontSizeDemoTextStyle(liveCaptionDemoTextStylesVR[languageSettingsMenuModel.CaptionFontSize].fontSize, liveCaptionDemoTextStylesVR[languageSettingsMenuModel.CaptionFontSize].fontWeight);
                }
            }
        }
    }

}
