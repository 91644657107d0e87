/*
 * Shows legal documents in VR menus and drives the first-run legal-agreement and usage-tracking
 * consent dialogs. Start fills a table of LegalInfo entries, one per LegalInfoType, and creates a
 * single shared web view. The OpenLegalInfo and OpenLegalInfoByUrl methods place a menu at an
 * anchor, initialize the web view if needed, and load the entry's URL through
 * SetUrlAndZoomAndTitle. CloseLegalInfo blanks the page and hides the menu. The shared isClosed
 * flag and currentlyUsingWebpage field link these steps, so late load callbacks check isClosed
 * before touching the view. Separate handlers record consent and report results through Action
 * callbacks and EventBus events.
 */
using CommonComponent;
using SmartLocalization;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.NewLobby;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.OMC;
using Vuplex.WebView.Internal;
using SelteRen;

namespace VRMeeting
{
    /// <summary>
    /// MonoBehaviour reached through the static instance property, which finds and caches the
    /// scene's single copy on first use.
    /// </summary>
    public class VRMeetingLegalInfoManager : MonoBehaviour
    {
        /// <summary>
        /// Confirm-menu GameObject, created on first call to InstantiateLegalConfirmMenu and reused
        /// after that; exposed through LegalMenuObj.
        /// </summary>
        private GameObject legalMenu;
        /// <summary>
        /// Controller on legalMenu; its IAgreeCallback is subscribed once, when this field is first
        /// filled, and unsubscribed in OnDestroy.
        /// </summary>
        private ThirdPartyLegalConfirmMenuController thirdPartyLegalConfirmMenuController;
        /// <summary>
        /// One row of the legal table. It holds the address to load, the menu title text (Unity
        /// rich-text markup such as underline), and the zoom factor applied after the page loads.
        /// </summary>
        public class LegalInfo
        {
            public string URL;
            public string MenuTitle;
            public float Zoom;
            /// <summary>
            /// Set only on the prefab-texture path (UseWebpage false) by InstantiateLegalInfoMenu;
            /// stays null on the web view path.
            /// </summary>
            public ThirdPartyLegalInfoMenuController LegacyLegalInfoMenuController;
        }

        /// <summary>
        /// Invoked by OnIAgreeCallback with the user's choice after the confirm menu closes,
        /// including the shortcut in CheckLegalMenuAgreed when agreement already exists.
        /// </summary>
        public Action<bool> LegalConfirmCallback { set; get; }

        // Singleton
        private static VRMeetingLegalInfoManager manager = null;

        /// <summary>
        /// legalInfos must be filled before the web view is created and before any open call,
        /// because every later method indexes into it.
        /// </summary>
        void Start()
        {
            LegalInfosInit();
            if (UseWebpage)
                InstantiateWebview();

            // Both subscriptions are removed in the private Destroy helper, which OnDestroy calls.
            EventBus.StartListeningEvent<LegalAgreeClickEvent>(OnLegalAgreeClicked);
            EventBus.StartListeningEvent<AppUsageTrackingContinueClickEvent>(OnAppUsageTrackingContinueClickEvent);
        }

        /// <summary>
        /// Parameterless helper, not Unity's Destroy(Object); OnDestroy calls it to drop the
        /// EventBus listeners added in Start.
        /// </summary>
        void Destroy()
        {
            EventBus.StopListeningEvent<LegalAgreeClickEvent>(OnLegalAgreeClicked);
            EventBus.StopListeningEvent<AppUsageTrackingContinueClickEvent>(OnAppUsageTrackingContinueClickEvent);
        }

        /// <summary>
        /// Guards InstantiateLegalInfoMenu so the info menu prefabs are built only once, no matter
        /// how many times an open method calls it.
        /// </summary>
        bool isInitLegalInfoMenu = false;

        /// <summary>
        /// Indexed by (int)LegalInfoType and sized by COUNT, so every enum value except COUNT has
        /// exactly one slot.
        /// </summary>
        LegalInfo[] legalInfos;

        /// <summary>
        /// URL fragment of viewer options, appended to some PDF addresses on the platforms checked
        /// in LegalInfosInit.
        /// </summary>
        private string PDFfittingULR = "#view=fit&toolbar=0&statusbar=0&messages=0&navpanes=0&scrollbar=0";

        /// <summary>
        /// Each value before COUNT is an index into legalInfos. COUNT sizes the array and also
        /// means "no page", the starting value of currentlyUsingWebpage. Reordering values shifts
        /// the hard-coded indexes 1, 2 and 5 used in SetUrlAndZoomAndTitle.
        /// </summary>
        public enum LegalInfoType
        {
            EULA,
            Privacy_Policy,
            BRARIBEX_Accounts_Terms_and_conditions,
            Service_Agreement,
            Terms_of_Use,
            Url,
            Data_Processing_Addendum_VFB,
            App_Usage_Tracking_VFB,
            COUNT
        }

        /// <summary>
        /// Fills every slot with a starting URL, title and a zoom of 1.75. Several slots are
        /// overwritten again at load time by SetUrlAndZoomAndTitle, based on the loaded UI culture
        /// or the China SKU.
        /// </summary>
        private void LegalInfosInit()
        {
            legalInfos = new LegalInfo[(int)LegalInfoType.COUNT];
            int index = (int)LegalInfoType.EULA;
            legalInfos[index] = new LegalInfo();
            // On Android the EULA PDF address is used as is; on other platforms the viewer
            // fragment is appended.
            if (Application.platform == RuntimePlatform.Android)
                legalInfos[index].URL = "https://assets.vendor.example/static-misc/documents/Sync-App-EULA-and-PP-Language-(Phone-iOS-Android)-FINAL.pdf";
            else
                legalInfos[index].URL = "https://assets.vendor.example/static-misc/documents/Sync-App-EULA-and-PP-Language-(Phone-iOS-Android)-FINAL.pdf" + PDFfittingULR;
            legalInfos[index].MenuTitle = "<u>EULA</u>";
            legalInfos[index].Zoom = 1.75f;

            index = (int)LegalInfoType.Privacy_Policy;

            string url = "";
            // The starting privacy title and URL follow the device system language, through
            // IsLanguageChinese, and not the app's loaded culture.
            if (IsLanguageChinese())
                url = UrlUtils.PrivacyCHT;
            else
                url = UrlUtils.PrivacyEN;

            string title = "";
            if (IsLanguageChinese())
                title = "<u>隱私權政策</u>";
            else
                title = "<u>Privacy Policy</u>";

            legalInfos[index] = new LegalInfo();
            legalInfos[index].URL = url;
            legalInfos[index].MenuTitle = title;
            legalInfos[index].Zoom = 1.75f;

            index = (int)LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions;

            legalInfos[index] = new LegalInfo();
            legalInfos[index].URL = "https://account.vendor.example/legaldoc/terms-and-conditions";
            string languageCode;
            // Maps the loaded culture code to the login page's language code, which becomes the hl
            // query parameter. Example: a code X gives ".../terms-and-conditions?hl=X".
            LanguageUtils.ConvertLangCodeToTellemexLoginPageLangCode(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode, out languageCode);
            legalInfos[index].URL += "?hl=" + languageCode;
            legalInfos[index].MenuTitle = "<u>NORTHWIND ACCOUNT'S TERMS AND CONDITIONS</u>";
            legalInfos[index].Zoom = 1.75f;

            index = (int)LegalInfoType.Data_Processing_Addendum_VFB;

            legalInfos[index] = new LegalInfo();
            // Starting value only; SetUrlAndZoomAndTitle picks the CN or WW addendum from
            // Version.IsChinaSku each time this slot loads.
            legalInfos[index].URL = UrlUtils.ViverseBusinessAddendumWW; //dummy url, will be updated dynamically
            legalInfos[index].MenuTitle = "<u>Data Processing Addendum</u>";
            legalInfos[index].Zoom = 1.75f;

            index = (int)LegalInfoType.App_Usage_Tracking_VFB;

            legalInfos[index] = new LegalInfo();
            // Starting value only; replaced on load by the CN or default usage-tracking URL,
            // depending on Version.IsChinaSku.
            legalInfos[index].URL = UrlUtils.UsageTrackingPrivacy; //dummy url, will be updated dynamically
            legalInfos[index].MenuTitle = "<u>Application usage tracking</u>";
            legalInfos[index].Zoom = 1.75f;

            index = (int)LegalInfoType.Service_Agreement;

            string url2 = "";
            if (IsLanguageChinese())
                url2 = "https://docs.google.com/viewer?url=https://business.vendor.example/documents/global_tw_zhtw/terms/terms-of-use";
            else
                url2 = "https://docs.google.com/viewer?url=https://business.vendor.example/documents/global_us_enus/terms/terms-of-use";
            // The viewer fragment is added on every platform except iPhone and Android.
            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
                url2 += PDFfittingULR;
            legalInfos[index] = new LegalInfo();
            legalInfos[index].URL = url2;
            legalInfos[index].MenuTitle = "<u>SERVICE AGREEMENT</u>";
            legalInfos[index].Zoom = 1.75f;

            index = (int)LegalInfoType.Terms_of_Use;

            #region Terms of Use
            string url3 = "";

            // The starting URL is always the English one; on load,
            // UpdateTermsOfUseUrlByUserSettingsLanguage replaces it with EN or CN without the
            // fragment.
            url3 = UrlUtils.ViveVRTermsOfUseEN;

            if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
                url3 += PDFfittingULR;

            string url3_title = "";
            if (IsLanguageChinese())
                url3_title = "<u>House of Light 使用條款</u>";
            else
                url3_title = "<u>House of Light Terms of Use</u>";

            legalInfos[index] = new LegalInfo();
            legalInfos[index].URL = url3;
            legalInfos[index].MenuTitle = url3_title;
            legalInfos[index].Zoom = 1.75f;
            #endregion

            // Url slot for arbitrary addresses from OpenLegalInfoByUrl. It starts with an empty
            // URL and title, and both are filled in SetUrlAndZoomAndTitle.
            index = (int)LegalInfoType.Url;

            legalInfos[index] = new LegalInfo();
            legalInfos[index].URL = "";
            legalInfos[index].MenuTitle = "";
            legalInfos[index].Zoom = 1.75f;
        }

        /// <summary>
        /// True for any of the three Chinese system-language values, so Simplified Chinese devices
        /// also get the Traditional Chinese strings chosen in LegalInfosInit.
        /// </summary>
        private bool IsLanguageChinese()
        {
            return Application.systemLanguage == SystemLanguage.ChineseTraditional ||
                   Application.systemLanguage == SystemLanguage.Chinese ||
                   Application.systemLanguage == SystemLanguage.ChineseSimplified;
        }

        private bool IsLanguageChineseSimplified()
        {
            return Application.systemLanguage == SystemLanguage.ChineseSimplified;
        }

        /// <summary>
        /// Builds the confirm menu under LegalMenuTrans on first use. It hooks IAgreeCallback once,
        /// then closes the menu at once so it starts hidden until OpenLegalMenu opens it.
        /// </summary>
        private void InstantiateLegalConfirmMenu()
        {
            Debug.LogFormat("[VRMeetingLegalInfoManager::InstantiateLegalConfirmMenu]");
            if (legalMenu == null)
                legalMenu = legalMenu = Instantiate(VRMeetingPrefabManager.instance.LobbyPrefab.MenuPrefabsCategory.thirdPartyLegalConfirmMenuPrefab, LegalMenuTrans);

            if (thirdPartyLegalConfirmMenuController == null)
            {
                thirdPartyLegalConfirmMenuController = legalMenu.GetComponent<ThirdPartyLegalConfirmMenuController>();
                thirdPartyLegalConfirmMenuController.IAgreeCallback += OnIAgreeCallback;
                thirdPartyLegalConfirmMenuController.Close();
            }
        }

        /// <summary>
        /// Parent for every menu and web view this manager creates; assigned in the Inspector.
        /// </summary>
        [SerializeField]
        private Transform LegalMenuTrans;
        /// <summary>
        /// Called at the start of each open method. On the web view path it creates one shared menu
        /// and hides it. Otherwise it creates one prefab menu per document, backed by page textures
        /// from Resources where a path is given.
        /// </summary>
        public void InstantiateLegalInfoMenu()
        {
            Debug.LogFormat("[VRMeetingLegalInfoManager::InstantiateLegalInfoMenu]");
            if (isInitLegalInfoMenu)
                return;
            isInitLegalInfoMenu = true;

            GameObject menu;
            if (UseWebpage)
            {
                menu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.webpageLegalInfoMenuPrefab, LegalMenuTrans);
                menu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                menu.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                webpageLegalInfoMenuController = menu.GetComponent<WebpageLegalInfoMenuController>();
                webpageLegalInfoMenuController.Close();
            }
            else
            {
                menu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.thirdPartyLegalInfoMenuPrefab, LegalMenuTrans);
                menu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                menu.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                // The EULA and privacy menus show pages from texture assets loaded by resource
                // path, not from a URL.
                legalInfos[(int)LegalInfoType.EULA].LegacyLegalInfoMenuController = menu.GetComponent<ThirdPartyLegalInfoMenuController>();
                legalInfos[(int)LegalInfoType.EULA].LegacyLegalInfoMenuController.SetTitleText(legalInfos[(int)LegalInfoType.EULA].MenuTitle);
                legalInfos[(int)LegalInfoType.EULA].LegacyLegalInfoMenuController.SetPageTexturesByResourcePath("ScriptableObjects/TexturesEULA");
                legalInfos[(int)LegalInfoType.EULA].LegacyLegalInfoMenuController.Close();

                menu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.thirdPartyLegalInfoMenuPrefab, LegalMenuTrans);
                menu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                menu.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                legalInfos[(int)LegalInfoType.Privacy_Policy].LegacyLegalInfoMenuController = menu.GetComponent<ThirdPartyLegalInfoMenuController>();
                legalInfos[(int)LegalInfoType.Privacy_Policy].LegacyLegalInfoMenuController.SetTitleText(legalInfos[(int)LegalInfoType.Privacy_Policy].MenuTitle);
                legalInfos[(int)LegalInfoType.Privacy_Policy].LegacyLegalInfoMenuController.SetPageTexturesByResourcePath("ScriptableObjects/TexturesPrivacyPolicy");
                legalInfos[(int)LegalInfoType.Privacy_Policy].LegacyLegalInfoMenuController.Close();

                menu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.thirdPartyLegalInfoMenuPrefab, LegalMenuTrans);
                menu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                menu.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                // The account-terms menu gets no texture path; OpenLegalInfo never opens this slot
                // on this path and only invokes the close callback.
                legalInfos[(int)LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].LegacyLegalInfoMenuController = menu.GetComponent<ThirdPartyLegalInfoMenuController>();
                legalInfos[(int)LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].LegacyLegalInfoMenuController.SetTitleText(legalInfos[(int)LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].MenuTitle);
                legalInfos[(int)LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].LegacyLegalInfoMenuController.Close();

                menu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.thirdPartyLegalInfoMenuPrefab, LegalMenuTrans);
                menu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                menu.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                legalInfos[(int)LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].LegacyLegalInfoMenuController = menu.GetComponent<ThirdPartyLegalInfoMenuController>();
                legalInfos[(int)LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].LegacyLegalInfoMenuController.SetTitleText(legalInfos[(int)LegalInfoType.Service_Agreement].MenuTitle);
                legalInfos[(int)LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].LegacyLegalInfoMenuController.Close();
            }
        }

        private bool UseWebpage = true;
        private WebpageLegalInfoMenuController webpageLegalInfoMenuController;
        /// <summary>
        /// Pixel size of the web page; also scales the web view object relative to its anchor.
        /// </summary>
        private static Vector2Int webPageRes = new Vector2Int(1300, 1025);
        /// <summary>
        /// Per-axis factor pixels/1000: (1300, 1025) gives (1.3, 1.025, 1). An anchor with
        /// lossyScale (0.5, 0.5, 0.5) then yields a web view scale of (0.65, 0.5125, 0.5).
        /// </summary>
        private Vector3 webpageScale = new Vector3((float)webPageRes.x / 1000, (float)webPageRes.y / 1000, 1);
        private Transform webViewTransform;
        private IWebViewController webViewController;
        private WebViewActionsController webViewActionsController;

        /// <summary>
        /// Creates the single web view used by every web-based legal page and caches its transform,
        /// controller and actions controller. The open methods later move this view onto the menu's
        /// web view anchor.
        /// </summary>
        private void InstantiateWebview()
        {
            GameObject webview = Instantiate(VRMeetingPrefabManager.instance.InitPrefab.WebviewPrefabsCategory.legalWebview, LegalMenuTrans);
            webview.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
            webview.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
            webViewTransform = webview.transform;
            webViewController = webview.GetComponent<IWebViewController>();
            webViewActionsController = webViewController.GetWebView().GetComponent<WebViewActionsController>();
            webViewController.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sizes the page to webPageRes and registers OnLoadPageFail. Called lazily from the open
        /// methods when the view reports it is not initialized yet.
        /// </summary>
        public void InitWebView()
        {
            if (UseWebpage)
            {
                Debug.LogFormat("[VRMeetingLegalInfoManager::InitWebView]");

                WebView.WebViewParamInit param = new WebView.WebViewParamInit();
                param.height = webPageRes.y;
                param.width = webPageRes.x;
                webViewController.GetWebView().Init(param);
                webViewController.GetWebView().AddOnLoadFailed(OnLoadPageFail);
            }
        }

        /// <summary>
        /// Removes the handler and uninitializes the view, undoing InitWebView.
        /// </summary>
        public void UinitWebView()
        {
            if (UseWebpage)
            {
                webViewController.GetWebView().RemoveOnLoadFailed(OnLoadPageFail);
                webViewController.GetWebView().UnInit();
            }
        }

        /// <summary>
        /// Ignored once the menu is closed; otherwise it schedules a reload. Each further failure
        /// schedules another retry, for as long as the page is open.
        /// </summary>
        private void OnLoadPageFail()
        {
            if (isClosed) return;
            Debug.Log("[VRMeetingLegalInfoManager::OnLoadPageFail] load page fail, set url again");
            StartCoroutine(StartReloadPage());
        }

        /// <summary>
        /// Waits one second, checks isClosed again in case the user closed the menu during the
        /// wait, then reloads the current slot's stored URL.
        /// </summary>
        private IEnumerator StartReloadPage()
        {
            yield return new WaitForSeconds(1.0f);
            if (isClosed) yield break;
            Debug.Log($"[VRMeetingLegalInfoManager::StartReloadPage] start load page {currentlyUsingWebpage}");
            SetUrlAndZoomAndTitle(currentlyUsingWebpage, legalInfos[(int)currentlyUsingWebpage].URL);
        }


        /// <summary>
        /// Slot whose page is shown or loading; COUNT means none. Deferred callbacks read it, so a
        /// later open call changes what they load.
        /// </summary>
        VRMeetingLegalInfoManager.LegalInfoType currentlyUsingWebpage = VRMeetingLegalInfoManager.LegalInfoType.COUNT;
        /// <summary>
        /// Overload that reads position, rotation and world scale (lossyScale) from a Transform.
        /// </summary>
        public void OpenLegalInfo(LegalInfoType legalInfoType, Transform anchor, Action CloseCallback)
        {
            OpenLegalInfo(legalInfoType, anchor.position, anchor.rotation, anchor.lossyScale, CloseCallback);
        }
        /// <summary>
        /// Builds the menus on first use, rejects values outside 0..COUNT-1 (COUNT itself is
        /// rejected), then opens either the web view menu or the slot's prefab menu at the given
        /// pose and scale.
        /// </summary>
        public void OpenLegalInfo(LegalInfoType legalInfoType, Vector3 anchorPosition, Quaternion anchorRotation, Vector3 anchorScale, Action CloseCallback = null)
        {
            InstantiateLegalInfoMenu();
            if ((int)legalInfoType < 0 || (int)legalInfoType >= (int)LegalInfoType.COUNT)
            {
                Debug.LogErrorFormat("[VRMeetingLegalInfoManager::OpenLegalInfo] legalInfoType incorrect");
                return;
            }

            if (UseWebpage)
            {
                // Marks the page open and records the slot before any asynchronous work, so the
                // load callbacks and reloads see the right state.
                isClosed = false;
                currentlyUsingWebpage = legalInfoType;

                Transform webPageAnchor = webpageLegalInfoMenuController.transform;
                webPageAnchor.position = anchorPosition;
                webPageAnchor.rotation = anchorRotation;
                // anchorScale is written as localScale; it equals world scale only when the menu's
                // parent is unscaled.
                webPageAnchor.localScale = anchorScale;

                if (webViewTransform != null)
                {
                    webViewTransform.position = webpageLegalInfoMenuController.GetWebViewAnchor().position;
                    webViewTransform.rotation = webpageLegalInfoMenuController.GetWebViewAnchor().rotation;
                    webViewTransform.localScale = Vector3.Scale(webpageLegalInfoMenuController.GetWebViewAnchor().lossyScale, webpageScale);
                }

                // Interactable & Init
                webViewController.GetWebView().SetInteractive(true);
                // If the view is not ready, loading waits for its initialized event; the handler
                // rechecks isClosed in case the menu closed first.
                if (!webViewController.GetWebView().IsInitialized())
                {
                    webViewController.GetWebView().initialized += (sender, e) =>
                    {
                        if (isClosed) return;
                        // The handler added here stays subscribed after it runs, so a later
                        // initialized event runs it again unless isClosed is set.
                        SetUrlAndZoomAndTitle(legalInfoType, "");
                    };
                    InitWebView();
                }
                else
                    SetUrlAndZoomAndTitle(legalInfoType);

                // Title & CloseCallback
                webpageLegalInfoMenuController.SetTitleText(legalInfos[(int)legalInfoType].MenuTitle);
                // Runs when the menu finishes closing. It resets the web view through
                // CloseLegalInfo for the slot current at that time, then notifies the caller.
                webpageLegalInfoMenuController.CloseCompleteCallback = () =>
                {
                    Debug.LogFormat("[VRMeetingLegalInfoManager::OpenLegalInfo] Closed complete, start close  current ");
                    CloseLegalInfo(currentlyUsingWebpage);
                    CloseCallback?.Invoke();
                };

                // Open
                webpageLegalInfoMenuController.Open();
            }
            else
            {
                // No prefab menu is opened for account terms on this path; the caller's close
                // callback is invoked at once, as if it had been shown and closed.
                if (legalInfoType == LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions)
                {
                    CloseCallback?.Invoke();
                    return;
                }
                // The prefab menu calls this when it finishes closing; CloseLegalInfo clears it
                // again.
                legalInfos[(int)legalInfoType].LegacyLegalInfoMenuController.CloseCompleteCallback = CloseCallback;
                Transform legalMenuAnchor = legalInfos[(int)legalInfoType].LegacyLegalInfoMenuController.transform;
                legalMenuAnchor.position = anchorPosition;
                legalMenuAnchor.rotation = anchorRotation;
                legalMenuAnchor.localScale = anchorScale;
                legalInfos[(int)legalInfoType].LegacyLegalInfoMenuController.Open(null);
            }
        }

        public void OpenLegalInfoByUrl(string url, Transform anchor, Action CloseCallback, Color backgroundColor)
        {
            OpenLegalInfoByUrl(url, anchor.position, anchor.rotation, anchor.lossyScale, CloseCallback, backgroundColor);
        }

        /// <summary>
        /// Shows any address in the Url slot, using the same shared web view menu and the given
        /// background color. Unlike OpenLegalInfo, it has no UseWebpage branch and no null check on
        /// webViewTransform.
        /// </summary>
        public void OpenLegalInfoByUrl(string url, Vector3 anchorPosition, Quaternion anchorRotation, Vector3 anchorScale, Action CloseCallback, Color backgroundColor)
        {
            InstantiateLegalInfoMenu();
            isClosed = false;
            currentlyUsingWebpage = VRMeetingLegalInfoManager.LegalInfoType.Url;
            Transform webPageAnchor = webpageLegalInfoMenuController.transform;
            webPageAnchor.position = anchorPosition;
            webPageAnchor.rotation = anchorRotation;
            webPageAnchor.localScale = anchorScale;

            webpageLegalInfoMenuController.SetBackgroundColor(backgroundColor);

            webViewTransform.position = webpageLegalInfoMenuController.GetWebViewAnchor().position;
            webViewTransform.rotation = webpageLegalInfoMenuController.GetWebViewAnchor().rotation;
            webViewTransform.localScale = Vector3.Scale(webpageLegalInfoMenuController.GetWebViewAnchor().lossyScale, webpageScale);

            // Interactable & Init
            webViewController.GetWebView().SetInteractive(true);
            if (!webViewController.GetWebView().IsInitialized())
            {
                webViewController.GetWebView().initialized += (sender, e) =>
                {
                    if (isClosed) return;
                    Debug.LogFormat("[VRMeetingLegalInfoManager::OpenLegalInfoByUrl] LegalInfo webview initialized..");
                    // The URL is captured in the handler, so it loads the address from this call
                    // once the view is initialized.
                    SetUrlAndZoomAndTitle(currentlyUsingWebpage, url);
                };
                InitWebView();
            }
            else
                SetUrlAndZoomAndTitle(currentlyUsingWebpage, url);

            // Title & CloseCallback
            webpageLegalInfoMenuController.SetTitleText(legalInfos[(int)currentlyUsingWebpage].MenuTitle);
            webpageLegalInfoMenuController.CloseCompleteCallback = () =>
            {
                Debug.LogFormat("[VRMeetingLegalInfoManager::OpenLegalInfoByUrl] LegalInfoMenu closed complete, start close  current ");
                CloseLegalInfo(currentlyUsingWebpage);
                CloseCallback?.Invoke();
            };

            // Open
            webpageLegalInfoMenuController.Open();
        }

        /// <summary>
        /// Updates the slot's URL and title where they depend on culture or SKU, then loads the
        /// page on the main thread. It always loads the URL of currentlyUsingWebpage; the url
        /// argument is only read for the Url slot.
        /// </summary>
        private void SetUrlAndZoomAndTitle(VRMeetingLegalInfoManager.LegalInfoType legalInfoType, string url = "")
        {
            // Stops any late call after CloseLegalInfo, such as a reload or an initialized
            // handler.
            if (isClosed)
            {
                Debug.LogErrorFormat("[VRMeetingLegalInfoManager::SetUrlAndZoomAndTitle] isClosed return");
                return;
            }
            // Slot-specific refresh: privacy and terms-of-use titles follow the loaded culture and
            // their URLs follow the SKU; the addendum and usage-tracking URLs follow the SKU;
            // account terms follow the culture for both.
            if (legalInfoType == VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy)
            {
                UpdatePrivacyPolicyTitleByUserSettingsLanguage();
                UpdatePrivacyPolicyUrlByUserSettingsLanguage();
            }
            else if (legalInfoType == VRMeetingLegalInfoManager.LegalInfoType.Terms_of_Use)
            {
                UpdateTermsOfUseTitleByUserSettingsLanguage();
                UpdateTermsOfUseUrlByUserSettingsLanguage();
            }
            else if (legalInfoType == VRMeetingLegalInfoManager.LegalInfoType.Data_Processing_Addendum_VFB)
            {
                if (Version.IsChinaSku)
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Data_Processing_Addendum_VFB].URL = UrlUtils.ViverseBusinessAddendumCN;
                else
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Data_Processing_Addendum_VFB].URL = UrlUtils.ViverseBusinessAddendumWW;          
            }
            else if (legalInfoType == VRMeetingLegalInfoManager.LegalInfoType.App_Usage_Tracking_VFB)
            {
                if (Version.IsChinaSku)
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.App_Usage_Tracking_VFB].URL = UrlUtils.UsageTrackingPrivacyCN;
                else
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.App_Usage_Tracking_VFB].URL = UrlUtils.UsageTrackingPrivacy;
            }
            else if (legalInfoType == VRMeetingLegalInfoManager.LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions)
            {
                UpdateBRARIBEXAccountsTermsAndConditionsTitleByUserSettingsLanguage();
                UpdateBRARIBEXAccountsTermsAndConditionsUrlByUserSettingsLanguage();
            }
            else if (legalInfoType == VRMeetingLegalInfoManager.LegalInfoType.Url)
            {
                // Index 5 is the Url slot. A URL containing "privacy" borrows slot 1's title
                // (Privacy_Policy); one containing "terms" borrows slot 2's title (account terms);
                // "privacy" is checked first. Any other URL keeps the title from earlier calls,
                // empty at first.
                legalInfos[5].URL = url;
                if (url.Contains("privacy"))
                    legalInfos[5].MenuTitle = legalInfos[1].MenuTitle;
                else if (url.Contains("terms"))
                    legalInfos[5].MenuTitle = legalInfos[2].MenuTitle;
                webpageLegalInfoMenuController.SetTitleText(legalInfos[(int)currentlyUsingWebpage].MenuTitle);
            }

            // Work is sent through ThreadDispatcher to the main thread because this method is also
            // reached from the web view's initialized event.
            ThreadDispatcher.RunOnMainThread(() =>
            {
                Debug.LogFormat("[VRMeetingLegalInfoManager::SetLegalPopWebViewProp] start in main thread.. ");
                webViewController.GetWebView().SetUserAgent(true);
                // The completion runs after the load attempt. If the page was closed meanwhile it
                // does nothing; otherwise it sets the render queue, applies the slot's zoom only
                // if loading succeeded, and shows the web view actions.
                webViewController.GetWebView().SetUrl(legalInfos[(int)currentlyUsingWebpage].URL, true, (bool onLoaded) =>
                {
                    if (isClosed)
                    {
                        Debug.LogErrorFormat("[VRMeetingLegalInfoManager::SetLegalPopWebViewProp] current web view isClosed..");
                        return;
                    }
                    webViewController.SetRenderQueue(3081, "OverlayUI");
                    webViewController.UpdateWebViewRenderQueue();
                    if (onLoaded)
                    {
                        Debug.LogFormat("[VRMeetingLegalInfoManager::SetLegalPopWebViewProp] Url onLoad, set room ratio");
                        webViewController.GetWebView().Zoom(legalInfos[(int)currentlyUsingWebpage].Zoom);
                    }
                    webViewActionsController.Show(true);
                });
            });
        }

        /// <summary>
        /// Rejects out-of-range types, like OpenLegalInfo. On the web view path the type argument
        /// is ignored beyond that check, because the single shared menu is closed.
        /// </summary>
        public void CloseLegalInfo(LegalInfoType legalInfoType)
        {
            if ((int)legalInfoType < 0 || (int)legalInfoType >= (int)LegalInfoType.COUNT)
            {
                Debug.LogError("[VRMeetingLegalInfoManager::CloseLegalInfo] legalInfoType incorrect");
                return;
            }

            if (UseWebpage)
            {
                // Setting this first makes every pending callback (reload coroutine, initialized
                // handlers, SetUrl completion) stop before it reloads or shows the view.
                isClosed = true;
                if (webViewController.GetWebView().IsInitialized())
                {
                    Debug.LogError("[VRMeetingLegalInfoManager::CloseLegalInfo] disable webViewActionController");
                    webViewActionsController.Show(false);
                    // Loads the blank page, so the last document is not shown when the shared view
                    // is reused.
                    webViewController.GetWebView().SetUrl(WebView.blankURL);
                }

                // Clearing the callback first means this Close call has no completion handler to
                // run, including the one from the open methods that calls back into this method.
                webpageLegalInfoMenuController.CloseCompleteCallback = null;
                webpageLegalInfoMenuController.Close();
            }
            else
            {
                legalInfos[(int)legalInfoType].LegacyLegalInfoMenuController.CloseCompleteCallback = null;
                legalInfos[(int)legalInfoType].LegacyLegalInfoMenuController.Close();
            }
        }

        /// <summary>
        /// Drops EventBus listeners through the private Destroy helper. It then detaches from the
        /// confirm menu controller, closes it and removes that component with Unity's Destroy.
        /// </summary>
        void OnDestroy()
        {
            Debug.LogFormat("[VRMeetingLegalInfoManager::OnDestory]");
            Destroy();
            if (thirdPartyLegalConfirmMenuController != null)
            {
                thirdPartyLegalConfirmMenuController.IAgreeCallback -= OnIAgreeCallback;
                thirdPartyLegalConfirmMenuController.Close();
                Destroy(thirdPartyLegalConfirmMenuController);
                thirdPartyLegalConfirmMenuController = null;
            }
        }

        public GameObject LegalMenuObj
        {
            get { return legalMenu; }
        }

        /// <summary>
        /// Shared by the confirm menu's button and by CheckLegalMenuAgreed. It closes the confirm
        /// menu, which also raises CloseLegalMenuEvent, before forwarding the choice.
        /// </summary>
        private void OnIAgreeCallback(bool agree)
        {
            Debug.LogFormat("[VRMeetingLegalInfoManager::OnIAgreeCallback] agree:{0}", agree);
            CloseLegalMenu();
            LegalConfirmCallback?.Invoke(agree);
        }

        // home legal dialogue
        #region VIVERSE Home legal dialoguePrefab
        public Action<bool> viverseLegalConfirmCallback { set; get;}
        /// <summary>
        /// Invoked with the user's choice once the usage-tracking dialog is closed, whether or not
        /// the server requests succeeded.
        /// </summary>
        public Action<bool> viverseUsageTrackingConfirmCallback { set; get; }

        [SerializeField]
        private GameObject viverseBusinessDialoguePrefab;

        [SerializeField]
        private GameObject viverseBusinessUsageTrackingAgreementPrefab;

        /// <summary>
        /// Set by OpenViverseLegalDialogue; the agree handler reads it, so it expects that dialog
        /// to have been opened first.
        /// </summary>
        private OmniLegalDialogueController viverseLegalDialogue;
        /// <summary>
        /// An EventBus path into the same handler as the dialog's own IAgreeCallback.
        /// </summary>
        private void OnLegalAgreeClicked(LegalAgreeClickEvent nowEvent)
        {
            Debug.LogFormat("[VRMeetingLegalInfoManager::OnEventAgreeClicked] agree:{0}", nowEvent.isAgree);
            OnViverseLegalDialogueAgreeCallback(nowEvent.isAgree);
        }
        private void OnAppUsageTrackingContinueClickEvent(AppUsageTrackingContinueClickEvent evt)
        {
            Debug.LogFormat("[VRMeetingLegalInfoManager::OnAppUsageTrackingContinueClickEvent]: " + evt.isAgree.ToString());
            OnViverseUsageTrackingContinueCallback(evt.isAgree);
        }
        /// <summary>
        /// Creates the legal dialog from its prefab at the common lobby pose, with no parent, and
        /// subscribes to its agree callback.
        /// </summary>
        public void OpenViverseLegalDialogue()
        {
            Debug.Log("[VRMeetingLegalInfoManager::OpenViverseLegalDialogue]");
            GameObject nowVerseDialogue = null;
            nowVerseDialogue = GameObject.Instantiate(viverseBusinessDialoguePrefab);
            nowVerseDialogue.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
            nowVerseDialogue.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
            viverseLegalDialogue = nowVerseDialogue.GetComponent<OmniLegalDialogueController>();
            viverseLegalDialogue.IAgreeCallback += OnViverseLegalDialogueAgreeCallback;
        }
        /// <summary>
        /// On agree, it sends a record-agreement request and does not wait for it. Either way it
        /// unsubscribes, destroys the dialog and reports the choice through
        /// viverseLegalConfirmCallback.
        /// </summary>
        private void OnViverseLegalDialogueAgreeCallback(bool agree)
        {
            Debug.Log(string.Format("[VRMeetingLegalInfoManager::OnViverseHomeLegalDialogueAgreeCallback] value:{0}", agree));
            if (agree)
            {
                Debug.Log($"[VRMeetingLegalInfoManager::OnViverseHomeLegalDialogueAgreeCallback]:RecordAgreeTermOfUseRequest");
                VrMeetingWebServiceHelperForRecordUserAction webHelper = new VrMeetingWebServiceHelperForRecordUserAction();
                webHelper.RecordAgreeTermOfUseRequest(RecordAgreeTermOfUseRequestComplete, RecordAgreeTermOfUseRequestError);
            }
            viverseLegalDialogue.IAgreeCallback -= OnViverseLegalDialogueAgreeCallback;
            Destroy(viverseLegalDialogue.gameObject);
            viverseLegalConfirmCallback?.Invoke(agree);
        }

        /// <summary>
        /// Completion and error handlers for the agreement record only log; nothing else depends on
        /// their result.
        /// </summary>
        private void RecordAgreeTermOfUseRequestComplete(string msg)
        {
            Debug.Log("[VRMeetingLegalInfoManager::RecordAgreeTermOfUseRequestComplete]: " + msg);
        }

        private void RecordAgreeTermOfUseRequestError(string msg)
        {
            Debug.Log("[VRMeetingLegalInfoManager::RecordAgreeTermOfUseRequestError]: " + msg);
        }

        private OmniUsageTrackingController viverseUsageTrackingController;
        /// <summary>
        /// Creates the usage-tracking dialog from its prefab at the common lobby pose and
        /// subscribes OnViverseUsageTrackingContinueCallback to its continue callback.
        /// </summary>
        public void OpenViverseAppUsageTrackingAgreementDialogue()
        {
            Debug.Log("[VRMeetingLegalInfoManager::OpenViverseAppUsageTrackingAgreementDialogue]");
            GameObject nowVerseDialogue = null;
            nowVerseDialogue = GameObject.Instantiate(viverseBusinessUsageTrackingAgreementPrefab);
            nowVerseDialogue.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
            nowVerseDialogue.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
            viverseUsageTrackingController = nowVerseDialogue.GetComponent<OmniUsageTrackingController>();
            viverseUsageTrackingController.IContinueCallback += OnViverseUsageTrackingContinueCallback;
        }
        /// <summary>
        /// Chains two server calls: SetUserAgreeLegal, then SetUserDataCollect, which runs on
        /// either success or error. The dialog closes only when the second call returns.
        /// </summary>
        private void OnViverseUsageTrackingContinueCallback(bool agree)
        {
            Debug.Log(string.Format("[VRMeetingLegalInfoManager::OnViverseUsageTrackingContinueCallback] value:{0}", agree));
            viverseUsageTrackingController.IContinueCallback -= OnViverseUsageTrackingContinueCallback;

            VRMeetingVFBOMCManager.Instance.SetUserAgreeLegal(vfbUserInfos =>
            {
                Debug.Log("[VRMeetingLegalInfoManager::OnViverseUsageTrackingContinueCallback]: SetUserAgreeLegal Success : " + vfbUserInfos.message);
                SetUserDataCollect(agree);
            }, errorRes =>
            {
                Debug.LogError($"[VRMeetingLegalInfoManager::OnViverseUsageTrackingContinueCallback]: SetUserAgreeLegal Error : {errorRes}");
                SetUserDataCollect(agree);
            });
            // Set right after the first request is sent, before any server reply, so the local
            // flag is true even if both requests fail.
            VRMeetingDataManager.instance.UsersData.Me.HasSetApplicationUsageTracking = true;
        }
        /// <summary>
        /// Sends 1 for agree and 0 otherwise. The menu closes on either result, and the local
        /// setting is stored at once without waiting for the reply.
        /// </summary>
        private void SetUserDataCollect(bool agree)
        {
            int setApplicationUsageTracking = 0;
            if (agree)
                setApplicationUsageTracking = 1;

            VRMeetingVFBOMCManager.Instance.SetUserDataCollect(setApplicationUsageTracking, vfbResponse =>
            {
                Debug.Log("[VRMeetingLegalInfoManager::OnViverseUsageTrackingContinueCallback] SetUserDataCollect Success: " + vfbResponse.message);
                CloseMenu(agree);
            }, inErr =>
            {
                Debug.LogError("[VRMeetingLegalInfoManager::OnViverseUsageTrackingContinueCallback] SetUserDataCollect Error: " + inErr.Msg);
                CloseMenu(agree);
            });
            VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = setApplicationUsageTracking;
        }
        /// <summary>
        /// Raises CloseAppUsageTrackingMenuEvent, destroys the dialog object and reports the
        /// choice. It is reached only from the SetUserDataCollect result handlers.
        /// </summary>
        private void CloseMenu(bool agree)
        {
            EventBus.TriggerEvent(new CloseAppUsageTrackingMenuEvent());
            Destroy(viverseUsageTrackingController.gameObject);
            viverseUsageTrackingConfirmCallback?.Invoke(agree);
        }

        #endregion

        /// <summary>
        /// Inspector switch that forces the confirm menu to show even when the user has already
        /// agreed.
        /// </summary>
        [SerializeField]
        private bool debugUnsetting;

        /// <summary>
        /// If not agreed, or debugUnsetting is on, it shows the confirm menu and raises
        /// ShowLegalMenuEvent. Otherwise it skips the menu and runs the agree path directly, so
        /// LegalConfirmCallback still receives true.
        /// </summary>
        public void CheckLegalMenuAgreed(bool agree)
        {
            if (!agree || debugUnsetting)
            {
                OpenLegalMenu();
                EventBus.TriggerEvent(new ShowLegalMenuEvent());
            }
            else
            {
                OnIAgreeCallback(agree: true);
            }
        }

        [SerializeField]
        private GameObject viverseHomeLegalDialoguePrefab;

        #region Module

        /// <summary>
        /// Creates the confirm menu on first call, then opens it.
        /// </summary>
        public void OpenLegalMenu()
        {
            Debug.LogFormat("[VRMeetingLegalInfoManager::OpenLegalMenu]");
            InstantiateLegalConfirmMenu();
            if (thirdPartyLegalConfirmMenuController != null)
            {
                thirdPartyLegalConfirmMenuController.Open();
            }
        }

        /// <summary>
        /// Shared open/closed state for the web view page; see the open methods and CloseLegalInfo.
        /// </summary>
        bool isClosed = false;
        /// <summary>
        /// Safe before the menu exists; CloseLegalMenuEvent is raised in both cases.
        /// </summary>
        public void CloseLegalMenu()
        {
            Debug.LogFormat("[VRMeetingLegalInfoManager::CloseLegalMenu]");
            if (thirdPartyLegalConfirmMenuController != null)
            {
                thirdPartyLegalConfirmMenuController.Close();
            }
            EventBus.TriggerEvent(new CloseLegalMenuEvent());
        }
        #endregion

        /// <summary>
        /// On resume, with the web view path in use, it adds a handler that reloads the current
        /// page the next time the view raises initialized. The handler skips closed pages and the
        /// COUNT "none" value. A new handler is added on every resume.
        /// </summary>
        private void OnApplicationPause(bool inPause)
        {
            Debug.Log("[VRMeetingLegalInfoManager][OnApplicationPause] inPause : " + inPause.ToString());
            if (!UseWebpage) return;
            if (!inPause)
            {
                webViewController.GetWebView().initialized += (sender, e) =>
                {
                    if (isClosed) return;
                    if ((int)currentlyUsingWebpage >= (int)LegalInfoType.COUNT || (int)currentlyUsingWebpage < 0) return;
                    SetUrlAndZoomAndTitle(currentlyUsingWebpage);
                };
            }
        }

        #region Switching between CN version and WW version
        /// <summary>
        /// Only the SKU picks the privacy URL; the loaded culture picks only the title.
        /// </summary>
        private void UpdatePrivacyPolicyUrlByUserSettingsLanguage()
        {
            if (Version.IsChinaSku)
                legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy].URL = "https://www.platform.example/business/static-misc/vfb/doc/Privacy%20Policy_cn.pdf";
            else
                legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy].URL = "https://www.vendor.example/us/terms/privacy/";
        }

        /// <summary>
        /// Title follows the exact loaded culture code. Example: "zh-TW" gets the Traditional
        /// title, "zh-CN" the Simplified one, and any other code, including other Chinese codes,
        /// gets English.
        /// </summary>
        private void UpdatePrivacyPolicyTitleByUserSettingsLanguage()
        {
            switch (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode)
            {
                case "zh-TW":
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy].MenuTitle = "<u>隱私權政策</u>";
                    break;
                case "zh-CN":
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy].MenuTitle = "<u>隐私权政策</u>";
                    break;
                default:
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy].MenuTitle = "<u>Privacy Policy</u>";
                    break;
            }
        }

        private void UpdateTermsOfUseTitleByUserSettingsLanguage()
        {
            switch (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode)
            {
                case "zh-TW":
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Terms_of_Use].MenuTitle = "<u>使用條款</u>";
                    break;
                case "zh-CN":
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Terms_of_Use].MenuTitle = "<u>使用条款</u>";
                    break;
                default:
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Terms_of_Use].MenuTitle = "<u>Terms of Use</u>";
                    break;
            }
        }

        /// <summary>
        /// Writes the English URL first, then replaces it on China SKU builds, so the result is
        /// always one of the two, with no viewer fragment.
        /// </summary>
        private void UpdateTermsOfUseUrlByUserSettingsLanguage()
        {
            legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Terms_of_Use].URL = UrlUtils.ViveVRTermsOfUseEN;
            if (Version.IsChinaSku)
                legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.Terms_of_Use].URL = UrlUtils.ViveVRTermsOfUseCN;
        }

        /// <summary>
        /// Account-terms title by loaded culture code, with the same zh-TW / zh-CN / default split
        /// as the privacy title.
        /// </summary>
        private void UpdateBRARIBEXAccountsTermsAndConditionsTitleByUserSettingsLanguage()
        {
            switch (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode)
            {
                case "zh-TW":
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].MenuTitle = "<u>Northwind 帳號服務條款</u>";
                    break;
                case "zh-CN":
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].MenuTitle = "<u>Northwind 账户条款与条件</u>";
                    break;
                default:
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].MenuTitle = "<u>NORTHWIND ACCOUNT'S TERMS AND CONDITIONS</u>";
                    break;
            }
        }

        /// <summary>
        /// Account-terms URL by the same culture split. It replaces the hl-tagged URL built in
        /// LegalInfosInit.
        /// </summary>
        private void UpdateBRARIBEXAccountsTermsAndConditionsUrlByUserSettingsLanguage()
        {
            switch (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode)
            {
                case "zh-TW":
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].URL = UrlUtils.BraribexAccountTermsCHT;
                    break;
                case "zh-CN":
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].URL = UrlUtils.BraribexAccountTermsCHS;
                    break;
                default:
                    legalInfos[(int)VRMeetingLegalInfoManager.LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions].URL = UrlUtils.BraribexAccountTermsEN;
                    break;
            }
        }
        #endregion

        #region Singleton MonoBehavior

        /// <summary>
        /// Lazy lookup. When the cached reference is missing or destroyed, Unity's overloaded bool
        /// check makes it false, and the scene is searched again. If none is found it logs an error
        /// and returns null.
        /// </summary>
        public static VRMeetingLegalInfoManager instance
        {
            get
            {
                if (!manager)
                {
                    manager = FindObjectOfType(typeof(VRMeetingLegalInfoManager)) as VRMeetingLegalInfoManager;

                    if (!manager)
                    {
                        Debug.LogError("There need to be one active VRMeetingLegalInfoManager script on a GameObject in your scene.");
                    }
                }

                return manager;
            }
        }

        #endregion
    }
}
