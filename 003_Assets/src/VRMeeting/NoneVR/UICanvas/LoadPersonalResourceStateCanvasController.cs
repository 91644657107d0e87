/*
 * Runs the legal-agreement and app-usage-tracking dialogs on the personal-resource loading canvas.
 * Both open and close on EventBus events and share one overlay background. The user's answers go
 * back out as LegalAgreeClickEvent and AppUsageTrackingContinueClickEvent rather than being acted
 * on here. Which dialogs are open is kept in static flags, so IsUIShow needs no instance.
 * Subscriptions run from Start to OnDestroy, so the dialogs respond even while the component is
 * disabled. The text links open privacy or terms pages chosen from the SKU and the device
 * language.
 */
using System;
using CommonComponent;
using VRMeeting;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    using UnityEngine;
    using UnityEngine.UI;
    using VRMeeting;

    public class LoadPersonalResourceStateCanvasController : MenuController
    {
        [SerializeField] GameObject overlayBackground;
        
        [SerializeField] private LoadPersonalResourceStateCanvasView loadPersonalResourceStateCanvasView;

        /// <summary>
        /// Static, so every instance shares them and they outlive the instance. OnDestroy clears
        /// them.
        /// </summary>
        private static bool isLegalUiShow = false;
        private static bool isAppUsageUiShow = false;
        
        /// <summary>
        /// Set only by the tracking toggle handler. It stays false if the toggle is never touched,
        /// and this value is what Continue reports.
        /// </summary>
        private bool isAgreeAppUsageTrack = false;
        
        /// <summary>
        /// True while either dialog is open.
        /// </summary>
        public static  bool IsUIShow => isLegalUiShow || isAppUsageUiShow;

        protected override void SetMenuView(MenuView view)
        {
            // The view argument is ignored and the serialized reference is used instead. Without
            // that reference the initial toggle and button setup is skipped.
            if (loadPersonalResourceStateCanvasView == null)
            {
                Debug.LogError("[LoadPersonalResourceStateCanvasController::SetMenuView] View is null.");
                return;
            }
            
            loadPersonalResourceStateCanvasView.SetAltatroBusinessReadedToggleVisible(true);            
            loadPersonalResourceStateCanvasView.SetAltatroBusinessReadedToggleValueWithoutNotify(false);
            // The toggle and the agree button must both start off, because
            // OnAltatroBusinessReadedToggleChange flips the button instead of copying the toggle
            // value.
            loadPersonalResourceStateCanvasView.SetAltatroBusinessAgreeButtonInteractable(false);
            loadPersonalResourceStateCanvasView.SetAppUsageTrackingTurnOnToggleValueWithoutNotify(false);
        }
        
        protected override void CreateMenuModel()
        {
            //do nothing
        }
        
        private void OnEnable()
        {
            if (loadPersonalResourceStateCanvasView != null)
            {
                loadPersonalResourceStateCanvasView.OnLanguageChange();
            }
        }

        private void Start()
        {
            // Subscribed in Start and removed only in OnDestroy, so the handlers also run while
            // this object is disabled.
            CommonComponent.EventBus.StartListeningEvent<ShowLegalMenuEvent>(OnShowLegalMenu);
            CommonComponent.EventBus.StartListeningEvent<CloseLegalMenuEvent>(OnCloseLegalMenu);
            
            CommonComponent.EventBus.StartListeningEvent<ShowAppUsageTrackingMenuEvent>(OnShowAppUsageTrackingMenu);
            CommonComponent.EventBus.StartListeningEvent<CloseAppUsageTrackingMenuEvent>(OnCloseAppUsageTrackingMenuEvent);
        }
        private void OnDestroy()
        {
            isLegalUiShow = false;
            isAppUsageUiShow = false;

            // Undoes the SetMsgTextEmpty(true) from the show handlers, in case a dialog was still
            // open when destroyed.
            VRMeeting2DMenuManager.instance.SetMsgTextEmpty(false);
            
            CommonComponent.EventBus.StopListeningEvent<ShowLegalMenuEvent>(OnShowLegalMenu);
            CommonComponent.EventBus.StopListeningEvent<CloseLegalMenuEvent>(OnCloseLegalMenu);
            
            CommonComponent.EventBus.StopListeningEvent<ShowAppUsageTrackingMenuEvent>(OnShowAppUsageTrackingMenu);
            CommonComponent.EventBus.StopListeningEvent<CloseAppUsageTrackingMenuEvent>(OnCloseAppUsageTrackingMenuEvent);            
        }

        public void OnShowLegalMenu(ShowLegalMenuEvent nowEvent)
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnShowLegalMenu]");

            isLegalUiShow = true;
            
            VRMeeting2DMenuManager.instance.SetMsgTextEmpty(true);
            VRMeeting2DMenuManager.instance.ShowCenterLogo(false);
            // Both dialogs share this overlay. SetGameObjectActive makes a repeated show a no-op.
            SetGameObjectActive(overlayBackground, true);
            
            if (loadPersonalResourceStateCanvasView != null)
            {
                loadPersonalResourceStateCanvasView.SetAltatroBusinessLegalUiRootVisible(true);
            }
        }
        
        public void OnCloseLegalMenu(CloseLegalMenuEvent nowEvent)
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnCloseLegalMenu]");

            // A close event while the legal dialog is not open does nothing and leaves the overlay
            // alone.
            if (isLegalUiShow)
            {
                isLegalUiShow = false;
                SetGameObjectActive(overlayBackground, false); 
                if (loadPersonalResourceStateCanvasView != null)
                {
                    loadPersonalResourceStateCanvasView.SetAltatroBusinessLegalUiRootVisible(false);
                }
            }
        }

        void OnShowAppUsageTrackingMenu(ShowAppUsageTrackingMenuEvent nowEvent)
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnShowAppUsageTrackingMenu]");

            isAppUsageUiShow = true;
            
            VRMeeting2DMenuManager.instance.SetMsgTextEmpty(true);
            VRMeeting2DMenuManager.instance.ShowCenterLogo(false);
            SetGameObjectActive(overlayBackground, true);
            
            if (loadPersonalResourceStateCanvasView != null)
            {
                loadPersonalResourceStateCanvasView.SetAppUsageUiRootVisible(true);
            }
        }

        void OnCloseAppUsageTrackingMenuEvent(CloseAppUsageTrackingMenuEvent theEvent)
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnCloseAppUsageTrackingMenuEvent]");

            if (isAppUsageUiShow)
            {
                isAppUsageUiShow = false;
                SetGameObjectActive(overlayBackground, false);
                if (loadPersonalResourceStateCanvasView != null)
                {
                    loadPersonalResourceStateCanvasView.SetAppUsageUiRootVisible(false);
                }
            }
        }
        
        public void OnAgreeClick()
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnAgreeClick]");

            // Only announces the answer. Closing the dialog is left to a CloseLegalMenuEvent.
            EventBus.TriggerEvent(new LegalAgreeClickEvent(true));
        }
        
        public void OnDisagreeClick()
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnDisagreeClick]");

            EventBus.TriggerEvent(new LegalAgreeClickEvent(false));
        }
        
        public void OnAppUsageDialogContinueButtonClick()
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnAppUsageDialogContinueButtonClick]");

            // Reports the state captured by OnAltatroBusinessAppUsageTrackingToggleChange, false
            // by default.
            EventBus.TriggerEvent(new AppUsageTrackingContinueClickEvent(isAgreeAppUsageTrack));
        }
        
        public void OnUrlClick(string url)
        {
            Application.OpenURL(url);
        }
        
        public void OnPrivacyPolicyTextClick()
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnPrivacyPolicyTextClick]");
            
            // The China SKU wins over language. Otherwise Simplified Chinese gets CHS, other
            // Chinese values get CHT, and everything else gets EN. Example: SystemLanguage.Chinese
            // on a non-China SKU fails the simplified test and opens PrivacyCHT. The choice uses
            // the device system language, not the language picked in the app.
            string url = Version.IsChinaSku ? UrlUtils.PrivacyCHSVFB : 
                        (IsLanguageChineseSimplified() ? UrlUtils.PrivacyCHS :
                        (IsLanguageChinese() ? UrlUtils.PrivacyCHT : UrlUtils.PrivacyEN));

            Application.OpenURL(url);
        }
        
        public void OnServiceAgreementTextClick()
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnServiceAgreementTextClick]");

            // Unlike the privacy links, the SKU is not checked here; only the system language
            // chooses CHS, CHT or EN.
            string url = IsLanguageChineseSimplified() ? UrlUtils.ViewerTermsOfUseCHS : 
                         (IsLanguageChinese() ? UrlUtils.ViewerTermsOfUseCHT : UrlUtils.ViewerTermsOfUseEN);
            
            Application.OpenURL(url);
        }

        public void OnBraribexPrivacyPolicyTextClick()
        {
            Debug.Log("[LoadPersonalResourceStateCanvasController::OnBraribexPrivacyPolicyTextClick]");

            // Same choice as OnPrivacyPolicyTextClick, so both links open the same page.
            string url = Version.IsChinaSku ? UrlUtils.PrivacyCHSVFB : 
                        (IsLanguageChineseSimplified() ? UrlUtils.PrivacyCHS :
                        (IsLanguageChinese() ? UrlUtils.PrivacyCHT : UrlUtils.PrivacyEN));

            Application.OpenURL(url);
        }

        public void OnAltatroBusinessReadedToggleChange()
        {
            if (loadPersonalResourceStateCanvasView == null)
            {
                return;
            }
            
            // The button is flipped from its own state rather than from the toggle, so the two
            // stay in step only because SetMenuView starts both off. Example: ticking the toggle
            // turns a non-interactable button interactable.
            var current = loadPersonalResourceStateCanvasView.IsAltatroBusinessAgreeButtonInteractable();
            Debug.Log($"[LoadPersonalResourceStateCanvasController::OnAltatroBusinessReadedToggleChange] current:{current}");
            loadPersonalResourceStateCanvasView.SetAltatroBusinessAgreeButtonInteractable(!current);
        }

        public void OnAltatroBusinessAppUsageTrackingToggleChange()
        {
            if (loadPersonalResourceStateCanvasView == null)
            {
                return;
            }
            
            isAgreeAppUsageTrack = loadPersonalResourceStateCanvasView.GetAppUsageTrackingToggleValue();
            Debug.Log($"[LoadPersonalResourceStateCanvasController::OnAltatroBusinessAppUsageTrackingToggleChange] isTurnOn:{isAgreeAppUsageTrack}");
        }

        bool IsLanguageChinese()
        {
            // Covers generic, simplified and traditional Chinese. Callers test simplified first,
            // so this effectively selects the traditional or generic case.
            return Application.systemLanguage == SystemLanguage.Chinese ||
                   Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                   Application.systemLanguage == SystemLanguage.ChineseTraditional;
        }
        
        bool IsLanguageChineseSimplified()
        {
            return Application.systemLanguage == SystemLanguage.ChineseSimplified;
        }
        
        void SetGameObjectActive(GameObject obj, bool value)
        {
            // Ignores a missing reference and skips SetActive when the object is already in the
            // requested state.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
