/*
 * Runs the About page of the settings menu. On enable it refreshes the localized text, subscribes
 * to settings changes so that only a language change re-runs ChangeLanguage, and reports a
 * telemetry page view; OnDisable removes the subscription. The button handlers open legal content
 * beside the menu. The privacy policy goes through the legal info manager. Third-party licenses
 * and terms of use share one web view dialog, and the regulatory page has its own dialog; each
 * dialog is instantiated from a prefab on first use and reused afterwards. Every opening shows the
 * web view backdrop, and the close callbacks hide it again.
 */
using UnityEngine;
using UnityEngine.Assertions;
using VRMeeting.Events.PDS;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Telemetry;
using CommonComponent;

namespace VRMeeting.Menu
{
    public class PDSAboutSettingsMenuController : MenuController
    {
        /// <summary>
        /// Every dialog opened from this page is placed at this transform's position and takes the
        /// menu's own rotation.
        /// </summary>
        [SerializeField] private Transform WebViewMenuSpawnPostion;
        [SerializeField] private GameObject webBrowsePrefab = null;
        [SerializeField] private GameObject regulatoryPrefab = null;

        #region Private Variables
        private PDSAboutSettingsMenuView aboutSettingsMenuView;
        private PDSAboutSettingsMenuModel aboutSettingsMenuModel;
        private VRMeetingWebViewDialogController webViewDialogController;
        private PDSSettingsRegulatoryInfoMenuController regulatoryInfoController;
        /// <summary>
        /// Zoom used only for the terms-of-use page; the third-party license page passes 1.0.
        /// </summary>
        private float termsOfUseWebViewZoomValue = 1.75f;
        private Color defaultBackgroundColor = Color.white;

        #endregion

        #region Monobehaviour APIs

        protected override void Awake()
        {
            // aboutSettingsMenuView is used right after base.Awake returns, so it must already be
            // assigned by then.
            base.Awake();
            //===This function should depend on OnEnable, but we need settings strings to be initialized before Start().===
            aboutSettingsMenuView.EnableDeviceSpecificSettings(VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice);
        }

        protected void OnDestroy()
        {
            
        }

        public override void Open(System.Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
        }

        public override void Close(System.Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
        }
        #endregion

        #region Interface Inherited from MenuController
        protected override void SetMenuView(MenuView view)
        {
            // The as-cast leaves the field null when the view is of any other type.
            aboutSettingsMenuView = view as PDSAboutSettingsMenuView;
        }

        protected override void CreateMenuModel()
        {
            aboutSettingsMenuModel = new PDSAboutSettingsMenuModel();
        }
        #endregion

        #region Delegate API for Unity
        protected virtual void OnEnable()
        {
            // Subscribed here and removed in OnDisable, so the handler is registered once per
            // enabled period and is not called while the page is hidden.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            //===Trigger menu focus event===
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));

            // Refreshing on every enable also covers language changes made while the page was
            // disabled and not listening.
            aboutSettingsMenuView.ChangeLanguage();

            //===Send funnel viewing page===
            EventBus.TriggerEvent<TelemetryFunnelPageEvent>(new TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel.VR_Page_Menu_Settings_About));
        }

        protected virtual void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            //===Trigger menu focus event===
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }
        #endregion

        #region Player Dashboard Settings Controller Callbacks
        private void OnLanguageChanged(PDSSettingsChangedEvent theEvent)
        {
            // PDSSettingsChangedEvent is raised for any setting item; only the Language item needs
            // the text refreshed.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                aboutSettingsMenuView.ChangeLanguage();
            }
        }
        #endregion

#region Coroutine API
        private System.Collections.IEnumerator RefreshUI()
        {
            yield return new WaitForEndOfFrame();
            var vGroups = transform.GetComponentsInChildren<UnityEngine.UI.LayoutGroup>(true);
            if (vGroups != null)
                foreach (var vGroup in vGroups)
                    UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(vGroup.GetComponent<RectTransform>());

            UnityEngine.UI.LayoutGroup myGroup = transform.GetComponent<UnityEngine.UI.LayoutGroup>();
            if (myGroup != null)
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(myGroup.GetComponent<RectTransform>());
        }
#endregion

        #region Callback APIs
        /// <summary>
        /// Shared close handler for both the web view dialog and the regulatory dialog. It hides
        /// the backdrop and deactivates the web view instance, if there is one, keeping it so
        /// OpenWebBrowser can reuse it.
        /// </summary>
        private void OnWebViewClosed()
        {
            BackdropUiManager.instance.HideBackdropUi();
            if(webViewDialogController)
            {
                webViewDialogController.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Black background at zoom 1.0, unlike the terms-of-use page.
        /// </summary>
        public void OnThirdPartyPressed()
        {
            OpenWebBrowser(aboutSettingsMenuModel.GetThirdPartyLicenseUrl(), Color.black, 1.0f);
        }

        public void OnPrivacyPolicyPressed()
        {
            EventBus.TriggerEvent<MenuItemSelectEvent>(new MenuItemSelectEvent());

            // The policy is placed at the spawn point with the menu's rotation and a 0.65 scale in
            // x and y. OnPrivacyPolicyClosed hides the backdrop shown on the next line.
            VRMeetingLegalInfoManager.instance.OpenLegalInfo(VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy, WebViewMenuSpawnPostion.transform.position, base.gameObject.transform.rotation, new Vector3(0.65f, 0.65f, 1), OnPrivacyPolicyClosed);
            BackdropUiManager.instance.ShowBackdropUi((int)BackdropType.WebView);

        }
        public void OnPrivacyPolicyClosed()
        {
            BackdropUiManager.instance.HideBackdropUi();
        }

        public void OnViverseTermsOfUsePressed()
        {
            Color vbackgroundColor;
            // Dark background for the terms-of-use page, which is shown with the larger zoom.
            ColorUtility.TryParseHtmlString("#262626", out vbackgroundColor);
            OpenWebBrowser(UrlUtils.ViveVRTermsOfUseEN , vbackgroundColor , termsOfUseWebViewZoomValue);
        }

        public void OnRegulatoryInfoPressed()
        {
            OpenRegulatoryDialog(Color.white);
        }

        /// <summary>
        /// Keeps one dialog for all web pages. An existing instance is reconfigured and
        /// reactivated. Otherwise the prefab is instantiated once, and OnWebViewClosed is
        /// subscribed only at that point so it is not added again on reuse. Both paths use a 1300
        /// by 1025 web view. The dialog is then moved to the spawn point with the menu's rotation,
        /// and the web view backdrop is shown.
        /// </summary>
        private void OpenWebBrowser(string url, Color backgroundColor, float zoomValue = 1, bool isShowKeyboardBtn = false)
        {
            if (webViewDialogController != null)
            {
                webViewDialogController.SetIsShowKeyboardBtn(isShowKeyboardBtn);
                webViewDialogController.SetUrl(url);
                webViewDialogController.SetWebViewSize(new Vector2Int(1300, 1025));
                webViewDialogController.ZoomTo(zoomValue);
                webViewDialogController.SetBackgroundColor(backgroundColor);
                    webViewDialogController.gameObject.SetActive(true);
            }
            else if(webBrowsePrefab != null)
            {
                webViewDialogController = Instantiate(webBrowsePrefab).GetComponent<VRMeetingWebViewDialogController>();
                webViewDialogController.CloseCompleteCallback += OnWebViewClosed;
                
                webViewDialogController.SetWebViewSize(new Vector2Int(1300, 1025));
                webViewDialogController.SetIsShowKeyboardBtn(isShowKeyboardBtn);
                webViewDialogController.SetUrl(url);
                webViewDialogController.ZoomTo(zoomValue);
                webViewDialogController.SetBackgroundColor(backgroundColor);
                // Turning the new instance off and then on makes Unity run its OnDisable and
                // OnEnable after the settings above are applied, whatever active state the prefab
                // was saved with.
                webViewDialogController.gameObject.SetActive(false);
                webViewDialogController.gameObject.SetActive(true);
            }
            
            webViewDialogController.transform.position = WebViewMenuSpawnPostion.transform.position;
            webViewDialogController.transform.rotation = base.gameObject.transform.rotation;

            BackdropUiManager.instance.ShowBackdropUi((int)BackdropType.WebView);
        }

        /// <summary>
        /// Follows the same create-once, reuse-later pattern as OpenWebBrowser. The background
        /// color is applied only when the instance is created; later calls just reactivate and
        /// reposition it.
        /// </summary>
        private void OpenRegulatoryDialog(Color backgroundColor)
        {
            if (regulatoryInfoController != null)
            {
                regulatoryInfoController.gameObject.SetActive(true);
            }
            else if (regulatoryPrefab != null)
            {
                regulatoryInfoController = Instantiate(regulatoryPrefab).GetComponent<PDSSettingsRegulatoryInfoMenuController>();
                // Closing the regulatory dialog also goes through OnWebViewClosed, which hides the
                // backdrop.
                regulatoryInfoController.CloseCompleteCallback += OnWebViewClosed;

                regulatoryInfoController.SetBackgroundColor(backgroundColor);
                regulatoryInfoController.gameObject.SetActive(false);
                regulatoryInfoController.gameObject.SetActive(true);
            }

            regulatoryInfoController.transform.position = WebViewMenuSpawnPostion.transform.position;
            regulatoryInfoController.transform.rotation = base.gameObject.transform.rotation;

            BackdropUiManager.instance.ShowBackdropUi((int)BackdropType.WebView);
        }
        #endregion
    }
}
