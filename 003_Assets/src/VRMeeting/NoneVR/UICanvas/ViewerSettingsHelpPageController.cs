/*
 * Handles the help page. Its buttons open fixed web pages or a mail link, or raise viewer-mode
 * events on the event bus for sending logs, the tutorial and a settings reset. While enabled, it
 * listens for stored-setting change events and refreshes the view's text only when the language
 * setting changes. The listener is added in OnEnable and removed in OnDisable with the same
 * handler, so it is active only while the page is enabled.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.PDS;
using VRMeeting.Events.ViewerMode;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerSettingsHelpPageController : ViewerSettingsPageController
    {
        // view
        private ViewerSettingsHelpPageView helpPageView;

        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(VRMeeting.Menu.MenuView view)
        {
            helpPageView = view as ViewerSettingsHelpPageView;
        }

        private void OnEnable()
        {
            OnLanguageChange();
            // This class has no InitPageData override, so this call runs the empty base version.
            InitPageData();

            // Subscribe Language change event 
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        /* PDS value changed event  */
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            // Events for any other setting id are ignored. The view re-reads its localized text
            // instead of using the new value, which is only logged.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                if (helpPageView != null)
                {
                    Debug.Log("[ViewerSettingsHelpPageController::OnPDSSettingsChangedEvent] Language change:" + (string) theEvent.newSettingValue);
                    helpPageView.OnLanguageChange();
                }
            }
        }

        public override void OnLanguageChange()
        {
            if (helpPageView != null)
            {
                helpPageView.OnLanguageChange();
            }
            else
            {
                Debug.LogWarning("[ViewerSettingsHelpPageController::OnLanguageChange] Can't find view.");
            }
        }

        // UI Changed
        /*
            FAQ clicked
        */
        public void OnFAQClick()
        {
            Debug.Log("[ViewerSettingsHelpPageController::OnFAQClick]");
            Application.OpenURL(UrlUtils.ViveSyncFAQUrl);
        }
        /*
            Contact us clicked
        */
        public void OnContactUsClick()
        {
            Debug.Log("[ViewerSettingsHelpPageController::OnContactUsClick]");
            // Builds a mailto link from a fixed support address, which hands off to the system's
            // mail handler.
            string emailAddress = "support@mail.example";
            Application.OpenURL("mailto:" + emailAddress);
        }
        /*
            User guide clicked
        */
        public void OnUserGuideClick()
        {
            Debug.Log("[ViewerSettingsHelpPageController::OnUserGuideClick]");
            Application.OpenURL(UrlUtils.ViveSyncUserGuideUrl);
        }

        /*
        * OnSendLogButtonClick
        * Send log clicked
        */
        public void OnSendLogButtonClick()
        {
            Debug.Log("[ViewerSettingsHelpPageController::OnSendLogButtonClick]");
            // Only raises the event; opening the send-log screen is left to whoever listens for it
            // on the event bus.
            EventBus.TriggerEvent(new ViewerModeOpenSendLogEvent());
        }

        /*
            Third-party Info clicked
        */
        public void OnThirdInfoClick()
        {
            Debug.Log("[ViewerSettingsHelpPageController::OnThirdInfoClick]");
            Application.OpenURL(UrlUtils.ThirdPartyInfoUrl);
        }

        /*
            Privacy policy clicked
        */
        public void OnPrivacyPolicyClick()
        {
            Debug.Log("[ViewerSettingsHelpPageController::OnPrivacyPolicyClick]");
            string url = UrlUtils.PrivacyEN;
            // The China build always gets its own policy page, whatever the language. Otherwise
            // zh-CN and zh-TW get their localized pages and every other language gets the English
            // one. Example: a non-China build set to "ja-JP" opens the English page.
            if (Version.IsChinaSku)
            {
                url = UrlUtils.PrivacyCHSVFB;
            }
            else
            {
                if (PDSSettingsUtils.GetLanguage() == "zh-CN")
                {
                    url = UrlUtils.PrivacyCHS;
                }
                else if (PDSSettingsUtils.GetLanguage() == "zh-TW")
                {
                    url = UrlUtils.PrivacyCHT;
                }
            }
            Application.OpenURL(url);
        }

        /*
            Service Agreement clicked
        */
        public void OnServiceAgreementClick()
        {
            Debug.Log("[ViewerSettingsHelpPageController::OnServiceAgreementClick]");
            // Unlike the privacy policy, there is no build check here: the language alone picks
            // among the English, zh-CN and zh-TW pages.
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

        /*
        * OnTutorialClick
        * Tutorial clicked
        */
        public void OnTutorialClick()
        {
            Debug.Log("[ViewerSettingsHelpPageController::OnTutorialClick]");
            EventBus.TriggerEvent(new ViewerModeOpenTutorialEvent());
        }

        /*
        * OnResetButtonClick
        * Reset button clicked
        */
        public void OnResetButtonClick()
        {
            Debug.Log("[ViewerSettingsHelpPageController::OnResetButtonClick]");
            // Like the tutorial and send-log handlers, this page only raises the event and does
            // nothing else on reset.
            EventBus.TriggerEvent(new ViewerModeSettingResetEvent());
        }
    }
}
