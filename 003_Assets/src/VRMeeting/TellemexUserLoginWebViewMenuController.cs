/*
 * Runs a login dialog that shows the account sign-in pages in a 3D web view and, with the canvas
 * option on, also in a canvas web view, and then opens the avatar-creation pages in the same
 * views. Both views send every URL change into one handler chain that acts on the address: it
 * switches button and scroll-bar state, sends canvas-mode events for legal, privacy and sign-in
 * pages, reloads the login page when the account root is reached, reads the auth code from the
 * OAuth approval URL, and moves to the next app state once avatar creation reports back. The
 * static NeedLoginAgain flag, isCreateAvatarFTUE and nowLoginWebViewType are shared by these
 * handlers, and they decide which view a load goes to and whether a re-login must be followed by
 * reopening the avatar page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Text;
using SelteRen;
using Utilities;
using Utilities.Packages.Scripts.Utils;
using CommonComponent;
using CommonComponent.UI;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.Configurable;
using VRMeeting.Constants.Urls;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR.UI;
using VRMeeting.NoneVR;
using VRMeeting.Menu;
using VRMeeting.Events.TelemetryEvents;
using Vuplex.WebView;
using VRMeeting.Configurable.ApiConfigurable;
using Cysharp.Threading.Tasks;
using VRMeetingNoneVR.Utils;

namespace VRMeeting
{
    /// <summary>
    /// Dialog controller built on IWebViewDialogController; it uses the base class's webView, url,
    /// zoom, loadingObj, keyboardSpawner and actionsController, and overrides its lifecycle hooks
    /// to add the canvas web view beside the 3D one.
    /// </summary>
    public class TellemexUserLoginWebViewMenuController : IWebViewDialogController
    {
        private static readonly string TAG = "TellemexUserLoginWebViewMenuController";
        /// <summary>
        /// Static, so it is shared by every instance and outlives disable and enable; it is set to
        /// true when the account root URL is reached during avatar creation and is read by
        /// OnEnable, OnLoadPageFail and CheckAccountToken.
        /// </summary>
        public static bool NeedLoginAgain = false;

        // Cache authorization code
        private string viverseHomeAuthCode = string.Empty;
        private string vrsAuthCode = string.Empty;

        // Use this to set the size of UI.
        [SerializeField] private Vector3 loginPageScale = new Vector3(1.533f, 1.568f, 1f);
        [SerializeField] private Vector3 avatarCreateFTUEScale = new Vector3(1.6f, 2f, 1f);

        // Use this to set the resolution
        [SerializeField] private Vector2 loginPageResolution = new Vector2(440, 450);
        [SerializeField] private Vector2 avatarCreateFTUEResolution = new Vector2(884, 1140);

        // Use this to reduce the content size
        [SerializeField] private float loginPageZoom = 1.0f;
        [SerializeField] private float avatarCreateFTUEZoom = 1.6f;

        /// <summary>
        /// Awake sets this to true before it is read, so the serialized value has no effect on the
        /// shown code paths.
        /// </summary>
        [SerializeField] private bool isEnableCanvasWebView = false;
        [SerializeField] private TellemexUserLoginCanvasWebViewMenuControllerImpl canvasWebViewImpl;
        [SerializeField] private TellemexUserLoginWebViewMenuView view;

        /// <summary>
        /// Receives (true, auth code) from CheckAccountToken once an approval URL with a login
        /// state is parsed; nothing is raised on failure.
        /// </summary>
        public Action<bool, string> OnWebUserSignInCallback { get; set; }

        /// <summary>
        /// Set once the auth code has been read; after that OnLoadPageFail no longer reloads the
        /// page, so a failed load after login does not restart the flow.
        /// </summary>
        private bool isGetAppAutoCode = false;
        private bool isLoginSuccess = false;

        /// <summary>
        /// Tells SetWebViewToUrl which view to load into; it is reset to VR on each enable and
        /// changed to the view that delivered the auth code, so later loads such as logout go to
        /// that view.
        /// </summary>
        private WebViewType nowLoginWebViewType = WebViewType.VR;

        private WebViewType NowLoginWebViewType
        {
            get { return nowLoginWebViewType; }
            set
            {
                UnityEngine.Debug.Log($"[{TAG}] Update type:{value}");
                nowLoginWebViewType = value;
            }
        }

        /// <summary>
        /// Login URL with the language code added, built in Awake and again in OnBackBtnClick;
        /// ResetUrlToLogin and the logout handling both reload it.
        /// </summary>
        private string loginUrl = null;
        [SerializeField] private GameObject webViewBackPanel;

        /// <summary>
        /// True while the avatar-creation pages are open; it makes CheckAccountToken ignore
        /// approval URLs, makes OnAppPause reopen the avatar page on resume, and makes logout
        /// handling plan a re-login.
        /// </summary>
        private bool isCreateAvatarFTUE = false;

        [SerializeField] private GameObject webViewScaleObj = null;

        /// <summary>
        /// Carries a pending avatar reopen across a forced re-login: set in
        /// HandleLogoutOrInvaidSession and used and cleared in CheckAccountToken once a new auth
        /// code arrives.
        /// </summary>
        private bool isLoadCreateAvatarWebsiteFailAndReLogin = false;

        /// <summary>
        /// Gives the base class this dialog's id and the long-press count for the action controller
        /// before the base setup uses them.
        /// </summary>
        protected override void SetWebViewIdWhenAwake()
        {
            id = "TellemexUserLoginWebViewMenuController";
            actionsController.SetReachLongPressedCount(30);
        }

        protected override void SetMobileViewWhenAwake()
        {
            UnityEngine.Debug.Log($"[{TAG}::SetMobileViewWhenAwake] use mobile view");
            isMobileView = true;
        }

        /// <summary>
        /// Builds the login URL from the loaded culture's language code, turned into the page's hl
        /// parameter, and makes it the starting url for both views.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Get URL
            LanguageUtils.ConvertLangCodeToTellemexLoginPageLangCode(
                LanguageManager.Instance.CurrentlyLoadedCulture.languageCode, out string hlCode);
            // The remember-list login option is used here and in OnBackBtnClick, so going back
            // gives the same page as a fresh open.
            loginUrl = ViverseHomeLoginAuthInfo.GetAuthUrlWithParameter(eAccountLoginUrlOption.RemberList) +
                       $"&hl={hlCode}";
            url = loginUrl;

            VRMeetingLegalInfoManager.instance.InstantiateLegalInfoMenu();

            // To de-bug canvas webview impl
            UnityEngine.Debug.Log($"[{TAG}::Awake] Enable webview canvas login UI for windows.");
            // The flag is forced on before it is tested, so the canvas implementation is always
            // created here and the canvas branches elsewhere depend only on canvasWebViewImpl not
            // being null.
            isEnableCanvasWebView = true;
            if (isEnableCanvasWebView)
            {
                canvasWebViewImpl = new TellemexUserLoginCanvasWebViewMenuControllerImpl();
                canvasWebViewImpl.SetUrl(url);
                // Links the canvas view's URL changes to the same handler chain that OnUrlChanged
                // uses for the 3D view, so both views run the same URL logic.
                canvasWebViewImpl.UrlChangedCallback += OnUrlChangedEvent;
            }
        }

        /// <summary>
        /// Prepares a fresh login pass each time the dialog is shown: the event listener, the URL
        /// if a re-login is pending, popup and keyboard settings, cleared login flags, the VR view
        /// type and the login-page size, in that order.
        /// </summary>
        protected override void OnEnable()
        {
            EventBus.StartListeningEvent<ViewerModeWebViewActionEvent>(OnViewerModeWebViewActionEvent);

            UnityEngine.Debug.Log($"[{TAG}::OnEnable] set PopupMode to NotifyWithoutLoading");

            // If you login again after log out, can't open popup window in avatar page (Because set PopupMode to LoadInNewWebView)
            // In avatar page we need to open hyper link (ex: legal link, create with photo, etc.),
            // so we need to set PopupMode to NotifyWithoutLoading
            if (NeedLoginAgain) ResetUrlToLogin();

            /// <see cref="TriggerKeyEvent" />
            WebViewKeyboardSpawnerImpl.EnablePopupKeyboardByInputField = true;

            // The login web page can't open popup new window
            SelteRen.VuplexWebView.PopupMode = PopupMode.NotifyWithoutLoading;

            // The loading object stays visible until a page-finished callback such as
            // AvatarWebSiteCallback or the logout reload hides it.
            loadingObj.SetActive(true);
            view.ShowLoginPageUI();

            // Clearing these lets OnLoadPageFail retry loads again and lets CheckAccountToken
            // accept a new code on this pass.
            isGetAppAutoCode = false;
            isLoginSuccess = false;

            // Goes through the property so the type change is logged, and starts every pass on the
            // 3D view; CheckAccountToken may switch it to Viewer later.
            NowLoginWebViewType = WebViewType.VR;
            ResizeWebViewToLoginPageSize();
            if (isEnableCanvasWebView)
            {
                canvasWebViewImpl.ResizeWebViewToLoginPageSize();
            }

            // The base hook runs last, after url, the flags and the web view size have all been
            // set above.
            base.OnEnable();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Undoes OnEnable: it stops the viewer event listener, lifts the forced hide that a load
        /// may have left on, and tears down the canvas web view.
        /// </summary>
        protected override void OnDisable()
        {
            EventBus.StopListeningEvent<ViewerModeWebViewActionEvent>(OnViewerModeWebViewActionEvent);
            base.OnDisable();
            // Sometimes the popup keyboard just still be showing when pause, because the close webview operation not finish.
            // So we need to always hide this hidden object.
            SetForceHideWhenLoad(false);

            // The canvas is rebuilt by InitWebView, so each enable gets a fresh canvas instance.
            if (isEnableCanvasWebView)
            {
                canvasWebViewImpl.UnInitCanvasWebView();
            }
        }

        /// <summary>
        /// The canvas view starts hidden and becomes visible once its first page finishes, whatever
        /// the result code, so a half-drawn page does not show.
        /// </summary>
        protected override void InitWebView()
        {
            if (isEnableCanvasWebView)
            {
                canvasWebViewImpl.InitCanvasWebView();
                canvasWebViewImpl.SetVisible(false);
                canvasWebViewImpl.WaitWebPageFinished((resultCode, errorMsg) =>
                {
                    UnityEngine.Debug.Log($"[{TAG}::InitWebView][WaitWebPageFinished] result:{resultCode}");
                    canvasWebViewImpl.SetVisible(true);
                }, "InitWebView");
            }

            // The 3D view is set up by the base class after the canvas wait is registered.
            base.InitWebView();

            // If the base set-up has not finished initialization yet, the web view is told not to
            // render through a render texture.
            if (!webView.IsInitialized())
            {
                webView.SetUseRenderTexture(false);
            }
        }

        /// <summary>
        /// Pausing closes the in-room keyboard and pauses the web view; resuming either resumes it
        /// or, during avatar creation, sets up the avatar page URL again.
        /// </summary>
        protected override void OnAppPause(bool isPause)
        {
            if (webView == null)
            {
                UnityEngine.Debug.LogErrorFormat($"[{tag}::OnAppPause] IWebViewDialogController webView empty");
            }

            UnityEngine.Debug.Log($"[{tag}::OnAppPause] pauseStatus: {isPause}");
            // webView may be null here (it is only logged above), so each use below checks it
            // again.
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
                // In non-VR mode only the canvas is sent back to the avatar page and the 3D web
                // view is not resumed here; in VR the continuation resumes the 3D view and then
                // also reloads the canvas.
                if (isCreateAvatarFTUE)
                {
                    UnityEngine.Debug.Log($"[{tag}::OnAppPause] Need to setup avatar url again when resume");
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        UnityEngine.Debug.Log($"[{TAG}::OnAppPause] Open avatar page for viewer cavnas.");
                        SetupAvatarUrl(SetCanvasWebViewUrlToAvatarFTUEPage, eViverseWebPage.createAvatar);
                    }
                    else
                    {
                        UnityEngine.Debug.Log($"[{TAG}::OnAppPause] Open avatar page for vr dialog.");
                        // Unlike OpenAvatarWebSite, this continuation does not call
                        // SetWebViewUrlToAvatarFTUEPage, so the 3D view is resumed with whatever
                        // page it already holds.
                        SetupAvatarUrl(() =>
                        {
                            if (webView != null)
                            {
                                webView.Resume();
                            }

                            if (isEnableCanvasWebView && canvasWebViewImpl != null)
                            {
                                UnityEngine.Debug.Log(
                                    $"[{TAG}::OnAppPause] Open avatar page for viewer cavnas in the same time.");
                                SetupAvatarUrl(SetCanvasWebViewUrlToAvatarFTUEPage, eViverseWebPage.createAvatar);
                            }
                        }, eViverseWebPage.createAvatar);
                    }
                }
                else
                {
                    // Outside avatar creation the page is just resumed without being reloaded.
                    if (webView != null)
                    {
                        webView.Resume();
                    }
                }
            }
        }

        /// <summary>
        /// Only assigns url; the page changes on the next load that reads url, such as the base
        /// enable that follows in OnEnable.
        /// </summary>
        public void ResetUrlToLogin()
        {
            UnityEngine.Debug.Log($"[{TAG}::ResetUrlToLogin]");
            url = loginUrl;
        }

        /// <summary>
        /// Puts the 3D view in login layout: it stores the login zoom, scales the holder object and
        /// sets both the logical size and the pixel size to the login resolution.
        /// </summary>
        private void ResizeWebViewToLoginPageSize()
        {
            UnityEngine.Debug.Log($"[{TAG}::ResizeWebViewToLoginPageSize]");
            // Reduce content size
            zoom = loginPageZoom;
            // The scale and resolution are set as a pair; changing one without the other stretches
            // the page.
            webViewScaleObj.gameObject.transform.localScale = loginPageScale;
            SetWebViewSize(new Vector2Int((int)loginPageResolution.x, (int)loginPageResolution.y));
            // The Vector2 resolution is cast to int, so fractional values are cut down, for
            // example 440.9 becomes 440.
            webView.Resize((int)loginPageResolution.x, (int)loginPageResolution.y);
        }

        /// <summary>
        /// Avatar counterpart of the login resize, using 884x1140 pixels at scale 1.6x2; it leaves
        /// zoom alone because AvatarWebSiteCallback applies the avatar zoom after load.
        /// </summary>
        private void ResizeWebViewToCreateAvatarPageSize()
        {
            webViewScaleObj.gameObject.transform.localScale = avatarCreateFTUEScale;
            SetWebViewSize(new Vector2Int((int)avatarCreateFTUEResolution.x, (int)avatarCreateFTUEResolution.y));
            webView.Resize((int)avatarCreateFTUEResolution.x, (int)avatarCreateFTUEResolution.y);
        }

        /// <summary>
        /// Switches the dialog to avatar creation; the argument records whether this is the avatar
        /// first-run flow, which later changes how resume, logout and approval URLs are handled.
        /// </summary>
        public void OpenAvatarWebSite(bool isCreateAvatarFTUE = false)
        {
            UnityEngine.Debug.Log($"[{TAG}::OpenAvatarWebSite] set PopupMode to NotifyWithoutLoading");

            // The login web page can't open popup new window
            SelteRen.VuplexWebView.PopupMode = PopupMode.NotifyWithoutLoading;

            view.ShowOpenAvatarFTUEPageUI();
            loadingObj.SetActive(true);
            // Must be set before SetupAvatarUrl runs, because OnAppPause and the URL handlers read
            // it while the avatar page loads.
            this.isCreateAvatarFTUE = isCreateAvatarFTUE;

            // Non-VR mode loads the avatar page only into the canvas; VR mode loads the 3D view
            // first and then the canvas inside the same continuation.
            if (VRSystem.instance.IsNonVRMode)
            {
                UnityEngine.Debug.Log($"[{TAG}::OpenAvatarWebSite] Open avatar page for viewer cavnas.");
                SetupAvatarUrl(SetCanvasWebViewUrlToAvatarFTUEPage, eViverseWebPage.createAvatar);
            }
            else
            {
                UnityEngine.Debug.Log($"[{TAG}::OpenAvatarWebSite] Open avatar page for vr dialog.");
                // SetupAvatarUrl gets the continuation to run and the createAvatar page as its
                // target.
                SetupAvatarUrl(() =>
                {
                    SetWebViewUrlToAvatarFTUEPage();

                    if (isEnableCanvasWebView && canvasWebViewImpl != null)
                    {
                        UnityEngine.Debug.Log(
                            $"[{TAG}::OpenAvatarWebSite] Open avatar page for viewer cavnas in the same time.");
                        SetupAvatarUrl(SetCanvasWebViewUrlToAvatarFTUEPage, eViverseWebPage.createAvatar);
                    }
                }, eViverseWebPage.createAvatar);
            }
        }

        /// <summary>
        /// Hides the 3D view, resizes it to the avatar layout and loads url; AvatarWebSiteCallback
        /// reveals it once the page reports loaded or once initialization finishes.
        /// </summary>
        private void SetWebViewUrlToAvatarFTUEPage()
        {
            UnityEngine.Debug.Log($"[{TAG}::SetWebViewUrlToAvatarFTUEPage]");
            // The forced hide stays on until AvatarWebSiteCallback turns it off, which keeps the
            // keyboard and page out of sight during the switch.
            SetForceHideWhenLoad(true);
            actionsController.Show(false, true);
            loadingObj.SetActive(true);
            if (isEnableCanvasWebView && canvasWebViewImpl != null)
            {
                canvasWebViewImpl.SetVisible(false);
            }

            ResizeWebViewToCreateAvatarPageSize();

            // A url that still holds the OAuth callback code is loaded only when the view is
            // already initialized; otherwise the load is skipped and only the initialized handler
            // below reveals the view.
            if (url.Contains("/oauth/callback?code"))
            {
                // The callback only fires when isLoaded is true, so a failed load leaves the
                // loading object showing.
                if (webView.IsInitialized())
                {
                    UnityEngine.Debug.Log($"[{TAG}::SetWebViewUrlToAvatarFTUEPage] web initialized, force set Url ");
                    // We don't wait page finished because vuplex will wait web loading that cause not set url before callback (Because this is oauth callback)
                    // So we can't hide keyboard at this case. It will hide in AvatarWebSiteCallback, but it will be blank for a while...

                    webView.SetUrl(url, true, isLoaded =>
                    {
                        if (isLoaded)
                        {
                            UnityEngine.Debug.Log(
                                $"[{TAG}::SetWebViewUrlToAvatarFTUEPage] Url loaded. call display web. ");
                            AvatarWebSiteCallback();
                        }
                    });
                }
                else
                {
                    UnityEngine.Debug.Log(
                        $"[{TAG}::SetWebViewUrlToAvatarFTUEPage] Current Url with auth code, skip set webview URL ");
                }
            }
            else
            {
                // Ordinary avatar URLs are loaded whatever the initialization state.
                webView.SetUrl(url, true, isLoaded =>
                {
                    UnityEngine.Debug.Log($"[{TAG}::SetWebViewUrlToAvatarFTUEPage] set Url callback start... ");
                    if (isLoaded)
                    {
                        UnityEngine.Debug.Log(
                            $"[{TAG}::SetWebViewUrlToAvatarFTUEPage] Url loaded. call display web. ");
                        AvatarWebSiteCallback();
                    }
                });
            }

            // Handle the web will not load if the webview is not ready.
            if (!webView.IsInitialized())
            {
                UnityEngine.Debug.Log($"[{TAG}::SetWebViewUrlToAvatarFTUEPage] webview is not Initialized");
                // A new handler is added on each call while the view is uninitialized, and each
                // one runs AvatarWebSiteCallback when initialization ends.
                webView.initialized += (sender, e) =>
                {
                    UnityEngine.Debug
                        .Log($"[{TAG}::SetWebViewUrlToAvatarFTUEPage] webview initialized and do callback");
                    AvatarWebSiteCallback();
                };
            }
        }

        /// <summary>
        /// Loads url into the canvas view, then resizes it to the avatar layout and shows it half a
        /// second after the page finishes; it does nothing if the canvas is off or missing.
        /// </summary>
        private void SetCanvasWebViewUrlToAvatarFTUEPage()
        {
            UnityEngine.Debug.Log($"[{TAG}::SetCanvasWebViewUrlToAvatarFTUEPage]");
            if (!isEnableCanvasWebView || canvasWebViewImpl == null)
            {
                UnityEngine.Debug.Log($"[{TAG}::SetCanvasWebViewUrlToAvatarFTUEPage] Unexpected case.");
                return;
            }

            // The wait is registered before SetUrl, the same order used at every canvas load in
            // this class.
            canvasWebViewImpl.WaitWebPageFinished((resultCode, errorMsg) =>
            {
                UnityEngine.Debug.Log(
                    $"[{TAG}::SetCanvasWebViewUrlToAvatarFTUEPage][WaitWebPageFinished] result:{resultCode}");
                canvasWebViewImpl.ResizeWebViewToCreateAvatarPageSize();
                StartCoroutine(DelaySetVisibleCallback());
            }, "AvatarFTUE");
            canvasWebViewImpl.SetUrl(url);
        }

        /// <summary>
        /// Shows the canvas 0.5 s after the avatar page finished; the canvas state is checked again
        /// because it can change during the wait.
        /// </summary>
        private IEnumerator DelaySetVisibleCallback()
        {
            yield return new WaitForSeconds(0.5f);
            if (isEnableCanvasWebView && canvasWebViewImpl != null)
            {
                canvasWebViewImpl.SetVisible(true);
            }
        }

        /// <summary>
        /// Final reveal of the 3D avatar page: it applies the 1.6 avatar zoom, hides the loading
        /// object, lifts the forced hide and shows the back panel.
        /// </summary>
        private void AvatarWebSiteCallback()
        {
            UnityEngine.Debug.Log($"[{TAG}::AvatarWebSiteCallback] show webivew");
            // zoom is stored before Zoom is called, so the base class sees the same value that was
            // applied.
            zoom = avatarCreateFTUEZoom;
            webView.Zoom(zoom);

            loadingObj.SetActive(false);
            SetForceHideWhenLoad(false);

            webViewBackPanel.SetActive(true);
            // The action controller appears 1.25 s later through DelayShowActionController.
            StartCoroutine(DelayShowActionController());
        }

        /// <summary>
        /// Closes the dialog: it marks closed, hides the controls, deactivates the object, which
        /// runs OnDisable at once and tears down the canvas there, then uninitializes the 3D view
        /// and closes the keyboard.
        /// </summary>
        public void OnCloseBtnClicked()
        {
            closed = true;
            actionsController.Show(false, true);
            loadingObj.SetActive(true);

            gameObject.SetActive(false);
            webView.UnInit();

            keyboardSpawner.CloseInRoomKeyboard();

            // The canvas is hidden and uninitialized here as well as in OnDisable.
            if (isEnableCanvasWebView && canvasWebViewImpl != null)
            {
                canvasWebViewImpl.SetVisible(false);
                canvasWebViewImpl.UnInitCanvasWebView();
            }
        }

        /// <summary>
        /// Opens or reopens the in-room keyboard with no target and sets it to English with its own
        /// text field hidden, so typed keys go to the web page.
        /// </summary>
        public void OnOpenCloseKeyboard()
        {
            keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
            MultiLanguageKeyboardManager.Instance.SetKeyboardLanguage(KeyboardLanguageType.ENG);
            MultiLanguageKeyboardManager.Instance.SetInputTextFieldVisible(false);
        }

        /// <summary>
        /// Loads the sign-up URL, with the same hl language parameter as login, into the current
        /// view type and swaps the create-account button for the back button once it loads.
        /// </summary>
        public void OnCreateAccountClick()
        {
            UnityEngine.Debug.Log($"[{TAG}::OnCreateAccountClick]");
            LanguageUtils.ConvertLangCodeToTellemexLoginPageLangCode(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode , out string hlCode);
            // url is updated too, so a later base reload or a resize-driven reload stays on the
            // sign-up page.
            string createAccountUrl = ViverseHomeLoginAuthInfo.GetSignUpUrlWithParameter() + $"&hl={hlCode}";
            url = createAccountUrl;
            UnityEngine.Debug.Log($"[{TAG}::OnCreateAccountClick] Set web view to create account Url.");
            // If the view type is Viewer and the canvas is missing, nothing loads and the buttons
            // stay as they are.
            SetWebViewToUrl(createAccountUrl, ShowBackBtnAndHideCreateAccountBtn);
        }

        /// <summary>
        /// Rebuilds the login URL from the current language before loading it, so a language change
        /// since Awake is picked up.
        /// </summary>
        public void OnBackBtnClick()
        {
            UnityEngine.Debug.Log($"[{TAG}::OnBackBtnClick]");
            // Get URL
            LanguageUtils.ConvertLangCodeToTellemexLoginPageLangCode(
                LanguageManager.Instance.CurrentlyLoadedCulture.languageCode, out string hlCode);
            loginUrl = ViverseHomeLoginAuthInfo.GetAuthUrlWithParameter(eAccountLoginUrlOption.RemberList) +
                       $"&hl={hlCode}";
            url = loginUrl;
            // The buttons swap back only after the login page loads, the reverse of
            // OnCreateAccountClick.
            SetWebViewToUrl(loginUrl, HideBackBtnAndShowCreateAccountBtn);
        }

        /// <param name="url">web url</param>
        /// <param name="callback">called when the page finished loading</param>
        private void SetWebViewToUrl(string url, Action callback = null)
        {
            UnityEngine.Debug.Log(
                $"[{TAG}::SetWebViewToUrl] type:{nowLoginWebViewType},  url:{SyncStringUtils.GetHideString(url, 40)}");
            // VR loads into the 3D view and runs the callback only when isLoaded is true; any
            // other type loads into the canvas and runs the callback once the page finishes,
            // whatever its result code.
            if (nowLoginWebViewType == WebViewType.VR)
            {
                // The url parameter hides the url field, so this load does not change the stored
                // url.
                webView.SetUrl(url, true, (isLoaded) =>
                {
                    if (isLoaded)
                    {
                        callback?.Invoke();
                    }
                });
            }
            else
            {
                // With the canvas absent the Viewer branch does nothing and the callback is never
                // invoked.
                if (isEnableCanvasWebView && canvasWebViewImpl != null)
                {
                    canvasWebViewImpl.WaitWebPageFinished((resultCode, errorMsg) =>
                    {
                        UnityEngine.Debug.Log(
                            $"[{TAG}::SetWebViewToUrl][WaitWebPageFinished] result:{resultCode}");
                        callback?.Invoke();
                    }, "SetWebView");
                    // The canvas wait named SetWebView is registered before this load.
                    canvasWebViewImpl.SetUrl(url);
                }
            }
        }

        /// <summary>
        /// Callback used after the sign-up page loads; the back button leads to OnBackBtnClick.
        /// </summary>
        private void ShowBackBtnAndHideCreateAccountBtn()
        {
            view.ShowBackBtn(true);
            view.ShowCreateAccountBtn(false);
        }

        private void HideBackBtnAndShowCreateAccountBtn()
        {
            view.ShowBackBtn(false);
            view.ShowCreateAccountBtn(true);
        }

        /// <summary>
        /// Base hook for 3D-view URL changes; it marks them as VR so the shared handler chain can
        /// tell them apart from canvas changes.
        /// </summary>
        protected override void OnUrlChanged(string url, string title)
        {
            UnityEngine.Debug.Log($"[{TAG}::OnUrlChanged] url:'{SyncStringUtils.GetHideString(url, 40)}'");
            // The title is dropped; the handlers work only on the URL.
            OnUrlChangedEvent(url, WebViewType.VR);
        }

        /// <summary>
        /// Retries failed loads with the base StartReloadPage coroutine, but only before an auth
        /// code has been read and while no forced re-login is pending.
        /// </summary>
        protected override void OnLoadPageFail()
        {
            // During a forced re-login, failed loads such as the logout redirect are not retried.
            if (NeedLoginAgain)
            {
                UnityEngine.Debug.Log($"[{TAG}::OnLoadPageFail]NeedLoginAgain is true return");
                return;
            }

            if (!isGetAppAutoCode)
            {
                UnityEngine.Debug.Log(
                    $"[{TAG}::OnLoadPageFail] load page fail, set url again, isGetAppAutoCode is false");
                StartCoroutine(StartReloadPage());
            }
        }


        #region Private Method

        /// <summary>
        /// Every URL change, from either view, goes through these handlers in this fixed order;
        /// each one checks the URL itself and returns early when it does not match, so several can
        /// act on the same URL.
        /// </summary>
        private void OnUrlChangedEvent(string url, WebViewType webViewType)
        {
            UnityEngine.Debug
                .Log($"[{TAG}::OnUrlChangedEvent] type:{webViewType}, url:'{SyncStringUtils.GetHideString(url, 40)}'");
            // Legal and privacy detection only applies to the canvas view, which has its own
            // canvas modes for those pages.
            if (webViewType == WebViewType.Viewer)
            {
                HandleViewerLegalOrPrivacyLink(url);
            }

            // The login UI is updated before logout handling and token checks, which may then hide
            // or replace the page.
            HandleLoginUi(url, webViewType);
            HandleLogoutOrInvaidSession(url);
            CheckAccountToken(url, webViewType);
            HandleCreateAvatarFinish(url);
        }

        /// <summary>
        /// Matches the URL against the region's terms-of-use and privacy addresses and, on a match,
        /// switches the canvas to the legal or privacy mode; it returns true on a match and false
        /// otherwise.
        /// </summary>
        private bool HandleViewerLegalOrPrivacyLink(string url)
        {
            // The China build looks for one document path prefix and checks the part after it;
            // other builds check two host and path pairs.
            if (Version.IsChinaSku)
            {
                string privacyOrLegalHost = "www.vendor-portal.example/business/static-misc/vfb/doc/";
                if (!string.IsNullOrEmpty(url) && url.Contains(privacyOrLegalHost))
                {
                    // startIndex is the first character after the prefix; for a prefix of length
                    // 10 found at index 8 it is 18.
                    int startIndex = url.IndexOf(privacyOrLegalHost) + privacyOrLegalHost.Length;
                    if (url.Length >= startIndex)
                    {
                        string subString = url.Substring(startIndex);
                        // EULA is looked for only in the part after the prefix, and it is tested
                        // before the privacy check.
                        if (subString.Contains("EULA"))
                        {
                            UnityEngine.Debug.Log($"[{TAG}::HandleViewerLegalOrPrivacyLink] Detect CN terms of use page");
                            EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.LegalAgreement));
                            return true;
                        }
                        else if (url.Contains("Privacy"))
                        {
                            UnityEngine.Debug.Log($"[{TAG}::HandleViewerLegalOrPrivacyLink] Detect CN privacy page");
                            EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.Privacy));
                            return true;
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogError($"[{TAG}::HandleViewerLegalOrPrivacyLink] Unexpected case, the url length is weird. {url.Length}");
                    }
                }
            }
            else
            {
                // Check legal tab
                if (url.Contains("vendor-store.example") && url.Contains("legaldoc/terms-and-conditions"))
                {
                    UnityEngine.Debug.Log($"[{TAG}::HandleViewerLegalOrPrivacyLink] Detect terms of use page");
                    EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.LegalAgreement));
                    return true;
                }
                // Check privacy tab
                else if (url.Contains("https://www.vendor-corp.example") && url.Contains("terms/privacy"))
                {
                    UnityEngine.Debug.Log($"[{TAG}::HandleViewerLegalOrPrivacyLink] Detect privacy page");
                    EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.Privacy));
                    return true;
                }
            }

            // URLs that match neither pattern, and every URL in the China build that lacks the
            // prefix, leave the canvas mode unchanged.
            return false;
        }

        /// <summary>
        /// Adjusts controls by page type from the shared login URL parser: in VR it shows the back
        /// button on sign-in pages and hides the scroll bar; in Viewer it sets the canvas scroll
        /// bar and mode.
        /// </summary>
        private void HandleLoginUi(string url, WebViewType viewType)
        {
            eLoginPageType pageType = ViverseHomeLoginAuthInfo.ParseLoginUrl(url);
            UnityEngine.Debug.Log($"[{TAG}::HandleLoginUi] Page type:{pageType}");
            // In VR, page types other than the three sign-in ones leave the back button as it is,
            // and the scroll bar is hidden for every page.
            if (viewType == WebViewType.VR)
            {
                switch (pageType)
                {
                    case eLoginPageType.SignIn:
                    case eLoginPageType.MSSignIn:
                    case eLoginPageType.SignInWithPrefillEmail:
                        UnityEngine.Debug.Log($"[{TAG}::HandleLoginUi]: Enable back button");
                        view.ShowBackBtn(true);
                        break;
                }

                // webView is checked here because URL changes from the canvas can reach this class
                // while the 3D view is unset.
                if (webView != null)
                {
                    UnityEngine.Debug.Log($"[{TAG}::HandleLoginUi]: HideScrollBar");
                    webView.HideScrollBar();
                }
            }
            else if (viewType == WebViewType.Viewer)
            {
                // A Viewer change with no canvas is logged as an error and ignored.
                if (!isEnableCanvasWebView || canvasWebViewImpl == null)
                {
                    UnityEngine.Debug.LogError($"[{TAG}::HandleLoginUi] Viewer canvas web not ready, force return.");
                    return;
                }

                // On a SignIn page the scroll bar is hidden only when the URL has both the account
                // domain and login; any other SignIn URL gets a scroll bar.
                if (pageType == eLoginPageType.SignIn)
                {
                    bool isCN = false;
                    string accountDomain = SocialManager.instance.GetAccountDomain(ref isCN);
                    // isCN is passed by ref and filled in by GetAccountDomain, but only the
                    // returned domain is used here.
                    if (url.Contains(accountDomain) && url.Contains("login"))
                    {
                        canvasWebViewImpl.SetScrollBarVisible(false);
                    }
                    else
                    {
                        canvasWebViewImpl.SetScrollBarVisible(true);
                    }
                }
                else
                {
                    canvasWebViewImpl.SetScrollBarVisible(false);
                }
                
                // SignIn pages do not change the canvas mode; every other page type switches it to
                // LoginAccount with the page type attached.
                if (pageType != eLoginPageType.SignIn)
                {
                    EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.LoginAccount, pageType));
                }
            }
        }

        /// <summary>
        /// Acts when the URL is the account root: it clears or sets the re-login plan, leaves
        /// avatar mode and loads the login page back into the current view, then shows the
        /// controls.
        /// </summary>
        private void HandleLogoutOrInvaidSession(string url)
        {
            bool isCN = false;
            string rootViverseDomain = SocialManager.instance.GetAccountDomain(ref isCN);
            // Three forms count as the root: the domain as returned, the domain with its last
            // character removed, and the domain plus account, so for a domain D/ the matches are
            // D/, D and D/account.
            if (!url.Equals(rootViverseDomain) && !url.Equals(rootViverseDomain.Substring(0, rootViverseDomain.Length - 1)) && !url.Equals(rootViverseDomain + "account"))
            {
                UnityEngine.Debug.Log($"[{TAG}::HandleLogoutOrInvaidSession] not fit account url, return");
                return;
            }

            /*
             * Account URL replace logic
             *
             * Step 1. Check login status -> Use api to get has login status or not
             * Step 2. Setup url to account url
             * Step 3. If need login, set url to login url
             * */

            // Step 1.
            UnityEngine.Debug.Log($"[{TAG}::HandleLogoutOrInvaidSession] logout success, set to login page");
            // The flag is cleared first and set again only during avatar creation, so a plain
            // logout does not force another logout after the next approval.
            NeedLoginAgain = false;
            // During avatar creation this plans a forced logout at the next approval and a
            // reopening of the avatar page after the following login.
            if (isCreateAvatarFTUE)
            {
                UnityEngine.Debug.LogWarning(
                    $"[{TAG}::HandleLogoutOrInvaidSession] isCreateAvatarFTUE, after login, open avatar website");
                NeedLoginAgain = true;
                isLoadCreateAvatarWebsiteFailAndReLogin = true;
            }

            // Cleared after the check above, so CheckAccountToken no longer ignores approval URLs.
            isCreateAvatarFTUE = false;

            // Step 3.
            SetWebViewToUrl(loginUrl, () =>
            {
                UnityEngine.Debug.LogWarning($"[{TAG}::HandleLogoutOrInvaidSession] Set loginUrl done..");
                // Runs once the login page is loaded in the current view: the keyboard is linked
                // to the 3D view, the action bar returns and the loading object goes away.
                keyboardSpawner.SetWebViewEditable(webView);
                actionsController.Show(true, true);
                loadingObj.SetActive(false);

                // The canvas is also pointed at the login URL and shown when it finishes, so both
                // views are on login whichever one handled the logout.
                if (isEnableCanvasWebView && canvasWebViewImpl != null)
                {
                    canvasWebViewImpl.WaitWebPageFinished((resultCode, errorMsg) =>
                    {
                        UnityEngine.Debug.Log(
                            $"[{TAG}::HandleLogoutOrInvaidSession][WaitWebPageFinished] result:{resultCode}");
                        canvasWebViewImpl.SetVisible(true);
                    }, "Login");
                    canvasWebViewImpl.SetUrl(loginUrl);
                }
            });
        }

        /// <summary>
        /// Takes the auth code from an OAuth approval URL whose state marks a login or sign-up,
        /// passes it to OnWebUserSignInCallback and lets pages open popups in new web views from
        /// then on.
        /// </summary>
        private void CheckAccountToken(string url, WebViewType webViewType)
        {
            // Approval URLs are ignored while the avatar pages are open.
            if (!url.Contains("Services/OAuth/Approval?") || isCreateAvatarFTUE)
            {
                UnityEngine.Debug.Log($"[{TAG}::CheckAccountToken] not fit OAuth/Approval url, return");
                return;
            }

            // With a re-login pending, the code is not used; the sign-in cookie is cleared and the
            // logout URL is loaded in its place.
            if (NeedLoginAgain)
            {
                UnityEngine.Debug.Log($"[{TAG}::CheckAccountToken] NeedLoginAgain is true, set logout url.");
                // The logout URL is loaded only after the cookie clear reports completion.
                VRMeetingUserLoginManager.instance.ClearMSSignInCookie(() =>
                {
                    UnityEngine.Debug.Log("[{TAG}::CheckAccountToken] MS cookie clear complete.");
                    TriggerLogoutUrl();
                });
                return;
            }

            #region Get app's account token

            UnityEngine.Debug.Log($"[{TAG}::CheckAccountToken] Input is login Approval url:" + SyncStringUtils.GetHideString(url, 40));

            // The query is everything after the first question mark, which the Approval? check
            // above guarantees is present.
            var query = new NameValueCollection();
            ParseQueryString(url.Substring(url.IndexOf("?") + 1), Encoding.UTF8, query);
            // IsLoginAuth reads only the state parameter; approval URLs without a matching state
            // make this method return without effects.
            bool isLoginAuth = IsLoginAuth(query);
            if (isLoginAuth)
            {
                UnityEngine.Debug.Log($"[{TAG}::CheckAccountToken] login Approval isLoginAuth true");

                // Hide webview backbround
                HideUIAndWebViewWhileRetrieveToken();

                // NameValueCollection.Get joins repeated keys with commas, so a URL with two code
                // parameters would give both values joined.
                viverseHomeAuthCode = query.Get("code");
                UnityEngine.Debug.Log(
                    $"[{TAG}::CheckAccountToken] type:{nowLoginWebViewType}, get app's auth code {SyncStringUtils.GetHideString(viverseHomeAuthCode, 3)}");
                // From here on, OnLoadPageFail no longer reloads pages for this pass.
                isGetAppAutoCode = true;
                // Later loads through SetWebViewToUrl, such as the avatar reopen or a logout, go
                // to the view that delivered the code.
                NowLoginWebViewType = webViewType;
            }
            else
            {
                UnityEngine.Debug.Log($"[{TAG}::CheckAccountToken] not login Approval state, return");
                return;
            }

            #endregion

            // The callback is invoked before the popup mode changes and before any avatar reopen
            // below.
            OnWebUserSignInCallback?.Invoke(true, viverseHomeAuthCode);
            UnityEngine.Debug.Log($"[{TAG}::CheckAccountToken] login success, set popupmode to LoadInNewWebView");
            // Reverses the NotifyWithoutLoading mode set for the login page, so linked pages can
            // open in new web views.
            SelteRen.VuplexWebView.PopupMode = PopupMode.LoadInNewWebView;

            isLoginSuccess = true;

            // Finishes a re-login that began during avatar creation by reopening the avatar page
            // in first-run mode; the flag is cleared after the call.
            if (isLoadCreateAvatarWebsiteFailAndReLogin)
            {
                UnityEngine.Debug.Log($"[{TAG}::CheckAccountToken] isCreateAvatarFTUE true, set url to avatar page again");
                OpenAvatarWebSite(isCreateAvatarFTUE: true);
                isLoadCreateAvatarWebsiteFailAndReLogin = false;
            }
        }

        /// <summary>
        /// When the avatar page reports back through its callback URL, it ends the avatar step and
        /// checks whether the user has a user name before moving on.
        /// </summary>
        private void HandleCreateAvatarFinish(string url)
        {
            if (!UrlUtils.IsAvatarWebCallbackUrl(url))
            {
                UnityEngine.Debug.Log($"[{TAG}::HandleCreateAvatarFinish] not fit avatar web url, return");
                return;
            }

            UnityEngine.Debug.Log($"[{TAG}]:HandleCreateAvatarFinish : my-avatars");
            // Sends a page-out event for the avatar first-run page, before the menu is disabled.
            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_CreateAvatar", ""));
            // Receive avatar id -> that means create avatar FTUE finish
            isCreateAvatarFTUE = false;

            // The name check result arrives in OnCheckVFBUserName.
            VRMeetingUserLoginManager.instance.EnableWebLoginMenu(false);
            VRMeetingUserLoginManager.instance.CheckVFBUserName(OnCheckVFBUserName);
        }

        /// <summary>
        /// With a user name, it closes the login menu and moves the app to the personal resource
        /// loading state; without one it does nothing and waits for input.
        /// </summary>
        private void OnCheckVFBUserName(bool result, string msg)
        {
            if (result)
            {
                UnityEngine.Debug.Log($"[{TAG}::OnCheckVFBUserName]: Has user name, go to next state");
                VRMeetingUserLoginManager.instance.CloseLoginMenu();
                EventBus.TriggerEvent(new StateToChangeEvent(
                    (int)VRMeetingStateEnum.LoadPersonalResourceState));
            }
            else
            {
                // No state change happens here; the flow stays where it is until something else
                // moves it on.
                UnityEngine.Debug.Log($"[{TAG}::OnCheckVFBUserName]: No user name, wait for user input");
                return;
            }
        }

        /// <summary>
        /// Hides the keyboard, 3D view controls, canvas and create-account button and shows the
        /// loading object while the auth code is exchanged; the action bar itself is kept.
        /// </summary>
        private void HideUIAndWebViewWhileRetrieveToken()
        {
            UnityEngine.Debug.Log($"[{TAG}::HideUIAndWebViewWhileRetrieveToken]");
            keyboardSpawner.CloseInRoomKeyboard();
            // Forced hide stays on until another step, such as AvatarWebSiteCallback or OnDisable,
            // lifts it.
            SetForceHideWhenLoad(true);
            actionsController.Show(false, true);

            if (isEnableCanvasWebView && canvasWebViewImpl != null)
            {
                canvasWebViewImpl.SetVisible(false);
            }

            loadingObj.SetActive(true);
            // ActionsController will still need show
            view.ShowCreateAccountBtn(false);
        }

        /// <summary>
        /// Returns true when the state parameter holds either the login marker or the sign-up
        /// marker; a missing state gives false.
        /// </summary>
        private bool IsLoginAuth(NameValueCollection parms)
        {
            bool isLoginAuth = false;
            // The indexer returns null when the key is missing, which is the case handled by the
            // else branch.
            string state = parms["state"];
            if (state != null)
            {
                // 0. Login -> state=ViverseHome
                // 1. Sign up -> state=ViverseHome&op=sign-up-mvr
                bool containsViverseHome = state.Contains("ViverseHome");
                bool containsSignUp = state.Contains("sign-up-mvr");
                // Contains is used instead of equality, so extra text in state, as in the sign-up
                // form shown above, still counts.
                isLoginAuth = containsViverseHome || containsSignUp;
                UnityEngine.Debug.Log(
                    $"[{TAG}::IsLoginAuth] login Approval containsViverseHome:{containsViverseHome}, containsSignUp:{containsSignUp}");
            }
            else
            {
                UnityEngine.Debug.Log($"[{TAG}::IsLoginAuth] Not login Auth/Approval Url");
            }

            return isLoginAuth;
        }

        /// <summary>
        /// After one frame, loads an auth URL into the current view type, with the option chosen by
        /// region and no callback.
        /// </summary>
        private IEnumerator SetUrlToGetVRSAuthCode()
        {
            // Waits one frame before choosing and loading the URL.
            yield return null;

            string vrsAuthUrl = "";
            // The China build uses the sign-in option without state; others use the option held in
            // LoginOption.
            if (Version.IsChinaSku)
            {
                // special case for China region.Y2025-03-17 we need temporary use old way to getting zh-Aizuban authenticate code.
                vrsAuthUrl = ViverseHomeLoginAuthInfo.GetAuthUrlWithParameter(eAccountLoginUrlOption.SignInWithoutState);
            }
            else
            {
                vrsAuthUrl = ViverseHomeLoginAuthInfo.GetAuthUrlWithParameter(ViverseHomeLoginAuthInfo.LoginOption);
            }

            UnityEngine.Debug.Log($"[{TAG}::SetUrlToGetVRSAuthCode] vrsAuthUrl: " +
                                  SyncStringUtils.GetHideString(vrsAuthUrl, 40));
            // No callback is given, so the page just loads and the URL handlers react to what
            // follows.
            SetWebViewToUrl(vrsAuthUrl);
        }


        /// <summary>
        /// Splits a query string into key and value pairs, URL-decoding each with the given
        /// encoding and adding them to result; a segment without an equals sign is added with a
        /// null key and the whole segment as value.
        /// </summary>
        private void ParseQueryString(string query, Encoding encoding, NameValueCollection result)
        {
            // An empty query adds nothing; any other string adds at least one pair.
            if (query.Length == 0)
            {
                return;
            }

            int queryLength = query.Length;
            int parseStartIndex = 0;

            bool isReadFirstOne = true;
            // Each pass reads one segment; parseStartIndex set to -1 marks the last segment, and
            // the break at the end stops the loop.
            while (parseStartIndex <= queryLength)
            {
                int equalIndex = -1;
                int splitIndex = -1;
                // Scans forward for the first equals sign and the next ampersand; later equals
                // signs in the same segment stay in the value.
                for (int index = parseStartIndex; index < queryLength; index++)
                {
                    // equalIndex holds the position just after the equals sign, so for code=ab it
                    // is 5.
                    if (equalIndex == -1 && query[index] == '=')
                    {
                        equalIndex = index + 1;
                    }
                    else if (query[index] == '&')
                    {
                        // e.g. xxx=xxx&
                        //          ^ & index
                        splitIndex = index;
                        break;
                    }
                }

                // A leading question mark is skipped only in the first segment; it is found after
                // the scan, so the key below starts one character later.
                if (isReadFirstOne)
                {
                    isReadFirstOne = false;
                    if (query[parseStartIndex] == '?')
                    {
                        // e.g. ?xxx=xxx
                        // Skip the 0 index char '?'
                        parseStartIndex += 1;
                    }
                }

                string key;
                // Without an equals sign, the value starts at the segment start and the key is
                // null.
                if (equalIndex == -1)
                {
                    key = null;
                    equalIndex = parseStartIndex;
                }
                else
                {
                    // Key length is equalIndex minus start minus one: in code=ab&state=X, the
                    // first key is Substring(0, 4), code, and the second is Substring(8, 5),
                    // state.
                    key = WWW.UnEscapeURL(query.Substring(parseStartIndex, equalIndex - parseStartIndex - 1), encoding);
                }

                // No ampersand means this is the last segment, and the value runs to the end of
                // the string.
                if (splitIndex < 0)
                {
                    parseStartIndex = -1;
                    splitIndex = query.Length;
                }
                else
                {
                    parseStartIndex = splitIndex + 1;
                }

                // Value length runs from the equals sign to the split: ab is Substring(5, 2) and X
                // is Substring(14, 1); a trailing ampersand yields one more pair with a null key
                // and an empty value.
                string value = WWW.UnEscapeURL(query.Substring(equalIndex, splitIndex - equalIndex), encoding);
                result.Add(key, value);

                // Leaves after the last segment; without this, -1 would be used as the next start
                // index.
                if (parseStartIndex == -1)
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Shows the action controller 1.25 s after the avatar page is revealed.
        /// </summary>
        private IEnumerator DelayShowActionController()
        {
            yield return new WaitForSeconds(1.25f);
            actionsController.Show(true, true);
        }

        /// <summary>
        /// Handles the back-to-home and create-account actions from the viewer UI by setting the
        /// canvas mode and loading the login or sign-up URL into the canvas only; the 3D view is
        /// left alone.
        /// </summary>
        private void OnViewerModeWebViewActionEvent(ViewerModeWebViewActionEvent theEvent)
        {
            UnityEngine.Debug.Log($"[{TAG}::OnViewerModeWebViewActionEvent] action:{theEvent.theAction}");

            // Actions are ignored when the canvas is off or missing.
            if (isEnableCanvasWebView && canvasWebViewImpl != null)
            {
                if (theEvent.theAction == ViewerWebViewActionEnum.BackToHome)
                {
                    // Hide back button
                    EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.LoginAccount));
                    // Uses the stored login URL, which OnBackBtnClick may have rebuilt with the
                    // current language.
                    canvasWebViewImpl.SetUrl(this.loginUrl);
                    canvasWebViewImpl.SetVisible(true);
                }
                else if (theEvent.theAction == ViewerWebViewActionEnum.CreateAccount)
                {
                    // Show back button
                    EventBus.TriggerEvent(new ViewerModeUpdateWebViewCanvasModeEvent(ViewerCommonLoginWebViewCanvasMode.CreateAccount));
                    // This sign-up URL comes from UrlUtils, not from the sign-up builder that
                    // OnCreateAccountClick uses.
                    string url = UrlUtils.GetCreateTellemexAccountUrl();
                    canvasWebViewImpl.SetUrl(url);
                    canvasWebViewImpl.SetVisible(true);
                }
            }
        }

        /// <summary>
        /// Loads the account domain's logout path into the current view type; the logged form of
        /// the URL is masked.
        /// </summary>
        private void TriggerLogoutUrl()
        {
            bool isCN = false;
            string accountDomain = SocialManager.instance.GetAccountDomain(ref isCN);
            // Depends on the domain ending with the path separator, the same form
            // HandleLogoutOrInvaidSession compares against.
            string url = $"{accountDomain}logout";
            UnityEngine.Debug.Log($"[{TAG}::TriggerLogoutUrl] Set url to logout : " + Utilities.EncryptUtility
                .GetReplaceString(url, 8, 8, '*') + " ");
            // No callback; the URLs that follow the logout go through the URL handlers, where the
            // account root triggers the login reload.
            this.SetWebViewToUrl(url);
        }

        /// <summary>
        /// Debug Action
        /// Dump the webview user agent string
        /// </summary>
        public void DebugDumpWebViewUserAgent()
        {
            UnityEngine.Debug.Log($"[{TAG}::DebugDumpWebViewUserAgent]");

            // Each view is asked only if it exists, and each logs its result through its own local
            // function.
            if (canvasWebViewImpl != null)
            {
                canvasWebViewImpl.ExecuteJavaScript("navigator.userAgent", OnExecuteJS);
            }

            if (webView != null)
            {
                // The 3D view uses EvalJS and the canvas uses ExecuteJavaScript; both evaluate the
                // same expression.
                webView.EvalJS("navigator.userAgent", OnEvalJS);
            }

            void OnExecuteJS(string result)
            {
                UnityEngine.Debug.Log($"[{TAG}::DebugDumpWebViewUserAgent] Canvas WebView UserAgent:" + result);
            }

            void OnEvalJS(string result)
            {
                UnityEngine.Debug.Log($"[{TAG}::DebugDumpWebViewUserAgent] WebView UserAgent:" + result);
            }
        }

        /// <summary>
        /// Selects the target view in SetWebViewToUrl: VR means the dialog's own webView, Viewer
        /// means the canvas implementation.
        /// </summary>
        public enum WebViewType
        {
            Viewer,
            VR,
        }
    }
}
