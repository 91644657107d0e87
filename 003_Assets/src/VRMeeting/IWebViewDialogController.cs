/*
 * Hosts a web page inside a VR dialog and drives its page load. Enabling the component initializes
 * the web view once, hooks its URL, load-failure and termination events, and loads the stored URL.
 * Each successful load reapplies render queue and zoom, shows either the action bar or the loading
 * object, and enables input and keyboard editing. A failed load schedules another attempt one
 * second later. Disabling unhooks the events and releases the web view. The shared closed flag
 * lets late callbacks and reloads ignore a dialog that has since closed.
 */
using Cysharp.Threading.Tasks;
using SelteRen;
using System.Collections;
using UnityEngine;
using Vuplex.WebView.Internal;

namespace VRMeeting
{
    public class IWebViewDialogController : IWebViewController
    {
        [SerializeField]
        protected GameObject loadingObj;
        [SerializeField]
        protected WebViewActionsController actionsController;

        /// <summary>
        /// Page width and height handed to the web view; they are read only in InitWebView, so a
        /// change made with SetWebViewSize applies the next time the dialog is enabled.
        /// </summary>
        [SerializeField]
        protected Vector2Int webPageRes = new Vector2Int(1768, 2288);
        /// <summary>
        /// Address loaded by SetUrlAndParms; it is replaced by SetUrl or by SetupAvatarUrl.
        /// </summary>
        [SerializeField]
        protected string url;
        [SerializeField]
        protected Menu.WebViewKeyBoardSpawner keyboardSpawner;

        [SerializeField]
        protected GameObject keyboardBtn;
        [SerializeField]
        protected bool isShowKeyboardBtn;
        [SerializeField]
        protected bool isMobileView;
        [SerializeField]
        protected float zoom = 1.0f;

        /// <summary>
        /// Starts true, turns false in InitWebView and true again on disable; asynchronous load and
        /// reload callbacks check it so they do nothing once the dialog is closed.
        /// </summary>
        protected bool closed = true;

        /// <summary>
        /// When true, a finished load keeps the action bar hidden and the loading object visible
        /// instead of revealing the page controls.
        /// </summary>
        private bool forceHideWhenLoad = false;

        //--------
        // MonoBehaviour
        //--------
        protected override void SetWebViewIdWhenAwake()
        {
            id = "IWebViewDialogController";
        }

        protected virtual void SetMobileViewWhenAwake()
        {
        }

        protected virtual void OnEnable()
        {
            // Initialization runs before the keyboard button check, so a missing button only logs
            // a warning and never blocks loading the page.
            InitWebView();

            if (keyboardBtn == null)
            {
                Debug.LogWarning("[" + id + "::OnEnable] keyboard btn is null");
                return;
            }

            keyboardBtn.SetActive(isShowKeyboardBtn);
        }

        protected virtual void OnDisable()
        {
            closed = true;
            // Removes the three handlers that InitWebView adds, before the web view is released.
            webView.RemoveUrlChanged(OnUrlChanged);
            webView.RemoveOnLoadFailed(OnLoadPageFail);
            webView.RemoveOnTerminated(OnTerminated);
            webView.UnInit();
            keyboardSpawner.CloseInRoomKeyboard();
        }

        //--------
        // Getter / Setter
        //--------
        public void SetForceHideWhenLoad(bool isForce)
        {
            Debug.Log(string.Format("[{0}::SetForceHideWhenLoad] isForce: {1}", id, isForce));
            forceHideWhenLoad = isForce;
        }

        public void SetIsShowKeyboardBtn(bool isShow)
        {
            if (keyboardBtn == null)
            {
                Debug.LogWarning("[" + id + "::SetIsShowKeyboardBtn] keyboard btn is null");
                return;
            }

            isShowKeyboardBtn = isShow;
            keyboardBtn.SetActive(isShowKeyboardBtn);
        }

        public void SetWebViewSize(Vector2Int newSize)
        {
            webPageRes = newSize;
        }

        /// <summary>
        /// Only stores the address; it is loaded on the next InitWebView or reload.
        /// </summary>
        public void SetUrl(string value)
        {
            Debug.Log("[" + id + "::SetUrl] link:" + value);
            url = value;
        }

        /// <summary>
        /// The value is stored so every later load reapplies it; it is pushed to the web view now
        /// only when the dialog is open and the view is initialized, otherwise it waits for the
        /// next load.
        /// </summary>
        public void ZoomTo(float zoomValue)
        {
            Debug.Log("[" + id + "::ZoomTo] Zoom to " + zoomValue);
            zoom = zoomValue;
            if (!closed && webView.IsInitialized())
            {
                webView.Zoom(zoomValue);
            }
        }

        //--------
        // Flow
        //--------
        protected virtual void InitWebView()
        {
            closed = false;
            WebView.WebViewParamInit initParam = new WebView.WebViewParamInit();
            initParam.height = webPageRes.y;
            initParam.width = webPageRes.x;

            // First-time path: hides the action bar, shows the loading object and starts the load
            // once the view reports it is initialized, then registers the event handlers. An
            // already initialized view just reloads the URL.
            if (!webView.IsInitialized())
            {
                // Stops the web view from switching its user agent on its own before Init runs.
                webView.DisableAutoChangeUserAgent = true;
                webView.initialized += (object sender, System.EventArgs e) =>
                {
                    actionsController.SetIsCurveScreen(false);
                    actionsController.Show(false);
                    if (loadingObj)
                    {
                        loadingObj.SetActive(true);
                    }
                    SetUrlAndParms();
                };
                webView.Init(initParam);
                webView.AddUrlChanged(OnUrlChanged);
                webView.AddOnLoadFailed(OnLoadPageFail);
                webView.AddOnTerminated(OnTerminated);
            }
            else
            {
                SetUrlAndParms();
            }
        }

        protected virtual void OnUrlChanged(string url, string title)
        {
            Debug.Log("[" + id + "::OnUrlChanged]");
        }

        /// <summary>
        /// Each load failure schedules one reload through StartReloadPage.
        /// </summary>
        protected virtual void OnLoadPageFail()
        {
            Debug.Log("[" + id + "::OnLoadPageFail] load page fail, set url again");
            StartCoroutine(StartReloadPage());
        }

        /// <summary>
        /// On pause the in-room keyboard is closed before the web view is paused; on resume only
        /// the web view is resumed. A missing web view is logged and the null checks below skip the
        /// pause or resume call.
        /// </summary>
        protected virtual void OnAppPause(bool isPause)
        {
            if (webView == null)
            {
                Debug.LogErrorFormat("[" + id + ":OnAppPause] IWebViewDialogController webView empty");
            }

            Debug.Log(string.Format("[{0}:OnAppPause] pauseStatus: {1}", id, isPause));

            if (isPause)
            {
                if (keyboardSpawner)
                {
                    keyboardSpawner.CloseInRoomKeyboard();
                }

                if (webView != null)
                {
                    webView.Pause();
                }
            }
            else
            {
                if (webView != null)
                {
                    webView.Resume();
                }
            }
        }

        protected virtual void OnTerminated(string errorType)
        {
            Debug.Log("[" + id + "::OnTerminated] errorType: " + errorType);
        }

        protected IEnumerator StartReloadPage()
        {
            yield return new WaitForSeconds(1.0f);
            // The dialog may have closed during the one-second wait, so the reload stops here in
            // that case.
            if (closed)
            {
                yield break;
            }
            Debug.Log("[" + id + "::StartReloadPage] start load page");
            SetUrlAndParms();
        }

        protected void SetUrlAndParms()
        {
            // The callback's flag reports whether the load finished; nothing is done if it did
            // not, or if the dialog closed meanwhile.
            webView.SetUrl(url, true, (bool onLoad) => {
                if (onLoad && !closed)
                {
                    UpdateWebViewRenderQueue(); // Restart the webview will reset the web view's render queue.
                    webView.Zoom(zoom);
                    actionsController.SetIsCurveScreen(false);
                    // Example: with forceHideWhenLoad set by SetForceHideWhenLoad(true), a
                    // finished load leaves the action bar hidden and the loading object shown.
                    if (forceHideWhenLoad)
                    {
                        actionsController.Show(false);
                        if (loadingObj)
                        {
                            loadingObj?.SetActive(true);
                        }
                    }
                    else
                    {
                        actionsController.Show(true);
                        if (loadingObj)
                        {
                            loadingObj.SetActive(false);
                        }
                    }
                    // Input and keyboard editing are turned on only after a successful load,
                    // whatever the visibility choice above.
                    webView.SetInteractive(true);
                    keyboardSpawner.SetWebViewEditable(webView);
                }
            });
        }

        /// <summary>
        /// Sets url to a single sign-on avatar page for the current language, then runs onFinish
        /// through ThreadDispatcher.RunOnMainThread instead of calling it from inside the account
        /// callback. Success uses the returned address. A request timeout retries once. Any other
        /// failure, or a failed retry, falls back to UrlUtils.AvatarWebUrl for the same language
        /// and page. The URL is stored but not loaded here.
        /// </summary>
        protected void SetupAvatarUrl(System.Action onFinish, eViverseWebPage ePage = eViverseWebPage.createAvatar)
        {
            string languageCode = PDSSettingsUtils.GetLanguage();

            // The converted code replaces languageCode and is used for the SSO request and the
            // fallback URL; an unsupported code is only logged.
            if (LanguageUtils.ConvertLangCodeToTellemexLoginPageLangCode(languageCode, out languageCode))
            {
                Debug.Log("[" + id + "::SetupAvatarUrl] languageCode:" + languageCode);
            }
            else
            {
                Debug.LogError(id + "::SetupAvatarUrl] unsupport languageCode:" + languageCode);
            }

            // The SSO request is sent only for a logged-in user; otherwise the method only logs an
            // error.
            if (CommonComponent.SocialManager.instance.GetLoggedType() != CommonComponent.eLoginType.notLogin)
            {
                CommonComponent.SocialManager.instance.GetAvatarWebSSOUrl(
                    languageCode, (CommonComponent.AccountBaseResult abResult) =>
                    {
                        if (abResult.nResultCode == (int)CommonComponent.AccountHelperRetCode.TASK_SUCCESS)
                        {
                            url = abResult.GetResultObject() as string;
                            Debug.Log("[" + id + "::OnAccountHelperCallBack] Success! AvatarWebSite: " + url);
                            ThreadDispatcher.RunOnMainThread(onFinish);
                        }
                        else if (abResult.nResultCode == (int)CommonComponent.AccountHelperRetCode.REQUEST_TIMEOUT)
                        {
                            // retry
                            Debug.Log("[" + id + "::OnAccountHelperCallBack] RequestTimeout and retry");
                            CommonComponent.SocialManager.instance.GetAvatarWebSSOUrl(
                                languageCode, (CommonComponent.AccountBaseResult result) =>
                                {
                                    if (result.nResultCode == (int)CommonComponent.AccountHelperRetCode.TASK_SUCCESS)
                                    {
                                        url = result.GetResultObject() as string;
                                        Debug.Log("[" + id + "::OnAccountHelperCallBack] Retry success! AvatarWebSite: " + url);
                                    }
                                    else
                                    {
                                        url = UrlUtils.AvatarWebUrl(languageCode, ePage);
                                        Debug.LogError("[" + id + "::OnRetryGetAvatarWebSSOUrl] Retry failed! Set default AvatarWebSite: " + url);
                                    }
                                    ThreadDispatcher.RunOnMainThread(onFinish);
                                }, ePage);
                        }
                        else
                        {
                            url = UrlUtils.AvatarWebUrl(languageCode, ePage);
                            Debug.LogError("[" + id + "::OnAccountHelperCallBack] Failed! Set default AvatarWebSite: " + url);
                            ThreadDispatcher.RunOnMainThread(onFinish);
                        }
                    }, ePage);
            }
            else
            {
                Debug.LogError(string.Format("[{0}::GetCreateAvatarUrl] User not login! ePage: {1}", id, ePage));
            }
        }

        /// <summary>
        /// Unity pause message, passed to the virtual OnAppPause so subclasses can change the
        /// handling.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            OnAppPause(pauseStatus);
        }
    }
}
