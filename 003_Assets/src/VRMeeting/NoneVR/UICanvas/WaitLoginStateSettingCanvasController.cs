/*
 * Controls the pre-login settings screen: visual quality, language, layout padding for each device
 * orientation, and buttons that open policy, terms, help and support links. While enabled it
 * listens for escape presses, settings changes and UI orientation changes, and it unsubscribes
 * from all three when disabled. Quality is chosen with three buttons on Windows PCs or with a
 * drop-down elsewhere. Either path goes through SaveQualityChange, which applies the quality,
 * adjusts the frame rate in non-VR mode and persists the choice. The stored quality and language
 * are read one frame after enabling, and later settings-change events update the button highlight
 * and the language labels.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class WaitLoginStateSettingCanvasController : MenuController
    {
        [SerializeField]
        private LanguageSelectionStateCanvasController languageSelectionStateCanvasController;
        [SerializeField]
        private VerticalLayoutGroup verticalLayout;
        /// <summary>
        /// Left and right padding of verticalLayout on iPad, picked by orientation; not used on
        /// other platforms.
        /// </summary>
        [SerializeField]
        private int verticalPaddingLeftPortrait = 100;
        [SerializeField]
        private int verticalPaddingRightPortrait = 100;
        [SerializeField]
        private int verticalPaddingLeftLandscape = 350;
        [SerializeField]
        private int verticalPaddingRightLandscape = 350;
        [SerializeField]
        private VerticalLayoutGroup mobileVerticalLayout;
        /// <summary>
        /// Top padding of mobileVerticalLayout on phones, picked by orientation.
        /// </summary>
        [SerializeField]
        private int mobileVerticalPaddingTopPortrait = 100;
        [SerializeField]
        private int mobileVerticalPaddingTopLandscape = 60;

        /// <summary>
        /// Quality buttons used only on Windows PCs; the one matching the current quality is made
        /// non-interactable to mark it as selected.
        /// </summary>
        public Button VQBtnHigh;
        public Button VQBtnMedium;
        public Button VQBtnLow;
        private WaitLoginStateCanvasSettingsView waitLoginStateCanvasSettingsView;
        /// <summary>
        /// Invoked by the back button and by the escape key; it may be null, in which case going
        /// back does nothing.
        /// </summary>
        public System.Action backCallback;

        /// <summary>
        /// Keeps the view only if it is a WaitLoginStateCanvasSettingsView; any other type leaves
        /// the field null, and OnEnable and the drop-down code need it set.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            waitLoginStateCanvasSettingsView = view as WaitLoginStateCanvasSettingsView;
        }

        protected override void CreateMenuModel()
        {
            
        }

        private void OnEnable()
        {
            // Refreshes the labels before subscribing, so the screen shows the current language
            // even if no settings event arrives while it is open.
            waitLoginStateCanvasSettingsView.OnLanguageChange();

            EventBus.StartListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);

            // Applies padding for the current orientation now, rather than waiting for an
            // orientation event.
            HandleUiOrientationChange();

            StartCoroutine(UpdateHighlightItems());
        }

        /// <summary>
        /// Removes every listener added in OnEnable, keeping subscriptions paired with enabling so
        /// that a disabled screen reacts to none of the three events.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);           
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
        }

        private IEnumerator UpdateHighlightItems()
        {
            //Delay wait LanguageSettingItem Awake
            yield return null;
            //Quality
            VisualQuality quality = PDSSettingsUtils.GetVisualQuality();
            // Highlights the quality button and sets the frame rate from the stored quality, so
            // the screen matches what was saved.
            HightlightNowQualityBtn(quality);
            UpdateFrameRateForViewerMode(quality);

            //Language
            languageSelectionStateCanvasController.UpdateTitleKey("STRING_Viewer_SettingMenu_Label_LanguageSelection");
            languageSelectionStateCanvasController.OnSelectLanguage(PDSSettingsUtils.GetLanguage());

            if (VRMeeting2DMenuManager.UiPlatform != ViewerModeUiPlatform.WindowsPC)
            {
                // The drop-down index is the enum's integer value, the same index UpdateDropList
                // maps as 0 Low, 1 Mid and 2 High.
                waitLoginStateCanvasSettingsView.SetDropDownValue((int)quality);
            }
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::OnPDSSettingsChangedEvent] settingItemId:{theEvent.settingItemId}");

            // A language change passes the new code to the language list and then relabels this
            // view; the value is cast to string, so it must arrive as a string.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                if (languageSelectionStateCanvasController != null)
                {
                    languageSelectionStateCanvasController.OnSelectLanguage((string)theEvent.newSettingValue);
                }
                waitLoginStateCanvasSettingsView.OnLanguageChange();
            }
            else if (theEvent.settingItemId == SettingsItemId.VisualQuality)
            {
                // Only the button highlight follows a quality event; the drop-down and the frame
                // rate are left as they are.
                HightlightNowQualityBtn((VisualQuality)theEvent.newSettingValue);
            }
        }

        private void OnViewerModeUiOrientationChangeEvent(ViewerModeUiOrientationChangeEvent theEvent)
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::OnViewerModeUiOrientationChangeEvent] orientation:{theEvent.uiOrientation}");
            HandleUiOrientationChange();
        }

        private void HandleUiOrientationChange()
        {
            UpdateVertialLayoutPadding();
        }

        private void UpdateVertialLayoutPadding()
        {
            // iPad sets side padding, a phone sets top padding, and any other platform keeps the
            // layout's padding as configured; for example, an iPad in landscape gets 350 on both
            // sides.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                if (verticalLayout == null)
                {
                    return;
                }

                bool isPortaitMode = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait;

                verticalLayout.padding.left = isPortaitMode ? verticalPaddingLeftPortrait : verticalPaddingLeftLandscape;
                verticalLayout.padding.right = isPortaitMode ? verticalPaddingRightPortrait : verticalPaddingRightLandscape;
            }
            else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {

                if (mobileVerticalLayout == null)
                {
                    return;
                }

                bool isPortaitMode = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait;

                mobileVerticalLayout.padding.top = isPortaitMode ? mobileVerticalPaddingTopPortrait : mobileVerticalPaddingTopLandscape;                  
            }

        }

        public void OnGetQualitySetting(LoginSettingGetQualityResponseEvent nowEvent)
        {

        }

        private void HightlightNowQualityBtn(VisualQuality quality)
        {
            // Only Windows PCs use the three buttons; other platforms show quality in the
            // drop-down.
            if (VRMeeting2DMenuManager.UiPlatform != ViewerModeUiPlatform.WindowsPC)
            {
                return;
            }

            // The selected quality's button is disabled and the other two are enabled; an unknown
            // value is logged and leaves the buttons unchanged.
            switch (quality)
            {
                case VisualQuality.Low:
                    VQBtnHigh.interactable = true;
                    VQBtnMedium.interactable = true;
                    VQBtnLow.interactable = false;
                    break;
                case VisualQuality.Mid:
                    VQBtnHigh.interactable = true;
                    VQBtnMedium.interactable = false;
                    VQBtnLow.interactable = true;
                    break;
                case VisualQuality.High:
                    VQBtnHigh.interactable = false;
                    VQBtnMedium.interactable = true;
                    VQBtnLow.interactable = true;
                    break;
                default:
                    Debug.LogError("VisualQuality " + quality.ToString() + "is unexpected");
                    break;
            }
        }

        public void OnSetVisualQualityHigh()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnSetVisualQualityHigh)}]");
            SaveQualityChange(VisualQuality.High);
        }

        public void OnSetVisualQualityMid()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnSetVisualQualityMid)}]");
            SaveQualityChange(VisualQuality.Mid);
        }

        public void OnSetVisualQualityLow()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnSetVisualQualityLow)}]");
            SaveQualityChange(VisualQuality.Low);
        }

        /// <summary>
        /// The quality is applied to the running app first, then the frame rate is set for that
        /// quality, and then the choice is persisted; all three button handlers and the drop-down
        /// go through here.
        /// </summary>
        private void SaveQualityChange(VisualQuality value)
        {
            QualityUtils.SetVisualQuality(value);
            UpdateFrameRateForViewerMode(value);

            PDSSettingsUtils.SaveVisualQuality(value);
        }

        private void UpdateFrameRateForViewerMode(VisualQuality theQuality)
        {
            // The frame rate is adjusted only in non-VR mode; in VR mode a quality change leaves
            // it untouched.
            if (VRSystem.instance.IsNonVRMode)
            {
                NoneVRPlayerUtils.SetTargetFrameRateForViewerMode(theQuality);
            }
        }

        public void OnUrlClick(string url)
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::OnUrlClick] url:{url}");
            Application.OpenURL(url);
        }
        public void OnPrivacyPolicyClick()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnPrivacyPolicyClick)}]");

            // English is the default. A China SKU build uses PrivacyCHSVFB whatever the language,
            // and otherwise zh-CN and zh-TW pick their own pages; for example, a China SKU set to
            // zh-TW still opens PrivacyCHSVFB.
            string url = UrlUtils.PrivacyEN;
            if (Version.IsChinaSku)
            {
                url = UrlUtils.PrivacyCHSVFB;
            }
            else if (PDSSettingsUtils.GetLanguage() == "zh-CN")
            {
                url = UrlUtils.PrivacyCHS;
            }
            else if (PDSSettingsUtils.GetLanguage() == "zh-TW")
            {
                url = UrlUtils.PrivacyCHT;
            }

            Application.OpenURL(url);
        }

        public void OnServiceAgreementTextClick()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnServiceAgreementTextClick)}]");

            // Unlike the privacy link, this has no SKU check and only the language picks the page;
            // any language other than zh-CN or zh-TW gets the English terms.
            string url = UrlUtils.ViewerTermsOfUseEN;
            if (PDSSettingsUtils.GetLanguage() == "zh-CN")
            {
                url = UrlUtils.ViewerTermsOfUseCHS;
            }
            else if (PDSSettingsUtils.GetLanguage() == "zh-TW")
            {
                url = UrlUtils.ViewerTermsOfUseCHT;
            }

            Application.OpenURL(url);
        }

        public void OnContactUsClick()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnContactUsClick)}]");

            var email = "support@vendor.example";

            // Opens the platform's mail handler with a mailto link to the support address.
            Application.OpenURL("mailto:" + email);
        }

        public void OnSettingUiBackButtonClick()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnSettingUiBackButtonClick)}]");
            backCallback?.Invoke();
        }

        public void OnThirdInfoClick()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnThirdInfoClick)}]");
            Application.OpenURL(UrlUtils.ThirdPartyInfoUrl);
        }
        public void OnFAQClick()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnFAQClick)}] ");
            Application.OpenURL(UrlUtils.ViveSyncFAQUrl);
        }

        public void OnClearDialogsButtonClick()
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnClearDialogsButtonClick)}]");
            // Resets dialog settings only when the dialog manager exists; otherwise the click only
            // logs.
            if (VRMeeting.Dialog.VRMeetingDialogManager.instance != null)
            {
                VRMeeting.Dialog.VRMeetingDialogManager.instance.ResetDialogSetting();
            }
        }

        private void OnEscapeButtonPressDownEvent(EscapeButtonPressDownEvent inEvent)
        {
            Debug.Log($"[WaitLoginStateSettingCanvasController::{nameof(OnEscapeButtonPressDownEvent)}]");
            // Escape behaves exactly like the back button.
            OnSettingUiBackButtonClick();
        }

        public void UpdateDropList()
        {
            // The drop-down is only used off Windows PCs, so this returns there.
            if(VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.WindowsPC)
            {
                return;
            }

            int itemIndex = waitLoginStateCanvasSettingsView.GetSelectedItem();

            // Nothing happens when the selected index already equals the stored quality's integer
            // value, so picking the same item again does not save again. For example, item 2
            // selected while that value differs calls OnSetVisualQualityHigh. An index outside 0
            // to 2 is logged and ignored.
            if ((int)PDSSettingsUtils.GetVisualQuality() != itemIndex)
            {
                switch (itemIndex)
                {
                    case 0:
                        OnSetVisualQualityLow();
                        break;

                    case 1:
                        OnSetVisualQualityMid();
                        break;

                    case 2:
                        OnSetVisualQualityHigh();
                        break;

                    default:
                        Debug.LogError("Quality selection is not defined.");
                        return;
                }
            }
        }
    }
}
