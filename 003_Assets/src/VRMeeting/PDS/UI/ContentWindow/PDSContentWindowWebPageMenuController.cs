/*
 * Runs one in-room web page window: it creates a browser from a prefab under the window
 * background, keeps popup pages as tabs, and lets the local user share the page with the room.
 * When the sharer publishes a non-video page, frames of the active browser are sent through either
 * an encoder sender or a periodic JPEG sender. When the page is a video, only the url and play
 * state are uploaded, and receivers load the same video and seek using a shared start timestamp.
 * Receiving clients enter through SetupPublishedContentWindowData, which either starts a frame
 * renderer or loads the video page locally. Flags such as isSelfPublished, IsPublished,
 * nowPlayTime, nowVideoStartTime and nowIsPlay are written by button handlers and browser
 * callbacks and read whenever extra data is built for the server. Open or InitOpenWhenOwner must
 * run first, because they create rootWebView and its tab state, which the other handlers rely on.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SelteRen;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.RoomSubregion;
using VRMeeting.Events.Movie;
using VRMeeting.RoomSubregion;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.PDSBigScreen;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Multiplayer;
using VRMeeting.Events.UI;
using SyncImage;
using Vuplex.WebView;
using VRMeeting.PrivateTalk;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Telemetry;
using VRMeeting.Lofi;
using VRMeeting.Menu;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// Derives from PDSContentWindowBaseController and relies on its shared state throughout:
    /// IsPublished, myPublishedContentWindowData, isCastingToBigScreens, statusBar, uiView, IsFocus
    /// and the uncasting/unpublishing flags.
    /// </summary>
    public class PDSContentWindowWebPageMenuController : PDSContentWindowBaseController

    {
        /// <summary>
        /// Argument object that Open accepts as its inInfo parameter to pick a UI mode and a
        /// starting page; any other object type leaves the mode unchanged and the page data unset.
        /// </summary>
        public class WebPageOpenInfo
        {
            public readonly UIMode UIMode;
            public readonly WebViewContentHandler.WebViewData WebViewData;
            public WebPageOpenInfo(UIMode nowUiMode, WebViewContentHandler.WebViewData nowWebViewData)
            {
                this.UIMode = nowUiMode;
                // Builds a fresh WebViewData from the given one instead of holding the caller's
                // reference.
                this.WebViewData = new WebViewContentHandler.WebViewData(nowWebViewData);
            }
        }

        /// <summary>
        /// Open uses this mode to decide which bookmark and playlist buttons are shown and whether
        /// the url and search bar is force-disabled; InitOpenWhenOwner always uses Normal.
        /// </summary>
        public enum UIMode
        {
            Normal,
            MusicEdit,
            TargetUrlShow,
        }

        /// <summary>
        /// Exposes the tab handler so other components can reach the active tab, the root browser
        /// and the tab list.
        /// </summary>
        public PDSContentWindowWebPageActiveWebViewHandler ActiveWebViewHandler { get { return activeWebViewHandler; } }

        /// <summary>
        /// Static, so a single counter is shared by every window instance: each Open or
        /// InitOpenWhenOwner increments it, giving the first window 1 and the second 2, and so on.
        /// </summary>
        private static int idx = 0;
        /// <summary>
        /// Prefix for the local window id; with idx 3 the id becomes "webview3".
        /// </summary>
        private const string ID_PREFIX = "webview";
        /// <summary>
        /// This window's value of the shared counter. It is also appended to the user's profile Id
        /// to form the sharing window name, for example "u7" + 3 gives "u73".
        /// </summary>
        private int nowWebpageIdx;
        /// <summary>
        /// Used as the browser's window id until a published guid exists, and in log lines for
        /// subregion checks.
        /// </summary>
        private string nowWebpageId;

        /// <summary>
        /// Parent of the root browser object; SetRootWebViewObjPosAndShow places the browser
        /// relative to it.
        /// </summary>
        [SerializeField] GameObject bgObj;
        [SerializeField] PDSContentWindowWebPageMenuView menuView;

        [SerializeField] GameObject webviewPrefab;
        /// <summary>
        /// Sender side: grabs frames from the active browser and pushes them through its
        /// AgoraEncodeSender or GrpcJpgSender components.
        /// </summary>
        [SerializeField] SyncImage.SyncImageCapture capture;
        /// <summary>
        /// Render-texture source that is pointed at whichever browser is being shared.
        /// </summary>
        [SerializeField] SyncImage.WebViewSyncImageRenderTexture capturedRT;

        /// <summary>
        /// Receiver side: decodes frames pushed by the sharer and draws them in place of the local
        /// browser.
        /// </summary>
        [SerializeField] SyncImage.SyncImageRenderer webViewRenderer;

        [SerializeField] PDSContentWindowWabpageSearchController searchController;

        [SerializeField] PSDWebPageKeyBoardSpawner webpageKeyboardSpawner;

        [SerializeField] GameObject numberLimitWarningMsgGo;
        [SerializeField] TMPro.TextMeshProUGUI numberLimitWarningMsg;

        /// <summary>
        /// Collider that is enabled once a page switches to its own html video player, while the
        /// root browser's collider is turned off.
        /// </summary>
        [SerializeField] GameObject webviewStreamingModeColliderObj;

        /// <summary>
        /// Concrete casts of the base statusBar and its view; they are set in Open and again in
        /// SetupPublishedContentWindowData, so both paths have them before use.
        /// </summary>
        private PDSStatusBarForWebPageController statusBarWebPageCtrl;
        private PDSStatusBarForWebPageWindowView statusBarWebPageCtrlView;

        [SerializeField] private IWebViewController webViewController;
        [SerializeField] private PDSContentWindowWebPageActiveWebViewHandler activeWebViewHandler;

        #region history tab limit popup
        /// <summary>
        /// Localization keys for the dialog shown when the popup tab limit is reached.
        /// </summary>
        private string tabLimitedTitleKey = "STRING_ContentWindow_WebPage_TabLimit_Title";
        private string tabLimitedInfoKey = "STRING_ContentWindow_WebPage_TabLimit";
        private string tabLimitedOKKey = "STRING_MessageMenu_Btn_OK";

        [SerializeField]
        private GameObject UGUIConfirmCancelDialogPrefab;

        [SerializeField]
        private RectTransform panelRoot;

        /// <summary>
        /// The single live tab-limit dialog. PopupReachLimitPopupDialogInContentWindow does nothing
        /// while this still references an object.
        /// </summary>
        private GameObject UGUIConfirmCancelDialog = null;
        #endregion

        /// <summary>
        /// Root browser object and components, created once by InitRootWebViewObj and reused for
        /// the lifetime of the window.
        /// </summary>
        private GameObject rootWebviewObj;
        private SelteRen.WebView rootWebView;
        /// <summary>
        /// Invoked at the end of OnDestroy, after every event subscription has been removed.
        /// </summary>
        public Action OnClosed;

        private SelteRen.WebViewActionsController rootActionsController;
        /// <summary>
        /// Fixed local pose of the root browser under bgObj; the scale differs per axis to fit the
        /// window frame.
        /// </summary>
        readonly Vector3 webviewPos = new Vector3(0, 0, -15);
        readonly Vector3 webviewRot = new Vector3(0, 180, 0);
        readonly Vector3 webviewScale = new Vector3(88.5f, 90.7f, 34.0f);

        /// <summary>
        /// Both layer fields hold Unity layer indices, and the value -1 means "do not apply". The
        /// collider layer starts as "UI" in Awake and is switched to "DraggableUi" when a receiver
        /// loads a video page itself.
        /// </summary>
        private int oriWebViewLayer;
        private int customWebViewLayer;
        private int customWebViewColliderLayer;

        /// <summary>
        /// Created on first Open or InitOpenWhenOwner and reused afterwards; it holds this
        /// controller and the JSON of the starting page.
        /// </summary>
        private PDSContentWindowWebPageMenuModel contentWindowModel;

        /// <summary>
        /// True only on the client that shares this window; most upload and capture methods return
        /// early while it is false. IsPublished, from the base class, is tracked separately.
        /// </summary>
        private bool isSelfPublished = false;

        /// <summary>
        /// Unix time in milliseconds at which the video would have been at position 0. It is
        /// computed as now minus the play position: with now = 500,000 and a position of 12.5 s the
        /// value is 487,500. Receivers seek to (now - start) / 1000.
        /// </summary>
        private long nowVideoStartTime = 0;

        /// <summary>
        /// Current play position in seconds; it is uploaded in the extra data field named duration.
        /// </summary>
        private float nowPlayTime = 0;
        /// <summary>
        /// Video length in seconds, parsed from a JS query; 0 means unknown and disables the end
        /// clamp in SeekByNowTimestamp.
        /// </summary>
        private float nowDuration = 0;
        private bool nowIsPlay = false;

        /// <summary>
        /// Set on every resume from pause; CheckSharingStatusWhenResume clears it only on its
        /// non-sharer path.
        /// </summary>
        private bool needCheckSharingStatusWhenResume = false;
        /// <summary>
        /// Scaled seconds spent viewing while the window is not published; reported once in
        /// OnDestroy.
        /// </summary>
        private float localPlayTotalTime = 0f;

        /// <summary>
        /// One-shot flag: SetStatusUIAndSendPublishUIEvents emits a start-sharing telemetry event
        /// and then resets it to false.
        /// </summary>
        public bool startSharingContentTelemetryAction = false;

        /// <summary>
        /// Whether the last published url received or sent was a video, used to detect a switch
        /// between video and non-video pages so telemetry can be restarted with the new category.
        /// </summary>
        private bool lastWebViewStreamMode = false;

        /// <summary>
        /// Chooses the encoder sender (true) or the JPEG sender (false) for frame sharing;
        /// publishing from this client always sets it to true, and receivers copy it from extra
        /// data.
        /// </summary>
        private bool useAgora = false;
        /// <summary>
        /// Stored by UnCastToScreen; UnPublishWebView reloads a video page and restores normal
        /// buttons only while this is true.
        /// </summary>
        private bool isNeedToMoveToHmd = true;

        /// <summary>
        /// Volume is kept on a 0-100 scale. muteBeforeVolume is the value the mute button restores
        /// on unmute, and both start at 50.
        /// </summary>
        private bool isMute = false;
        private int nowVolume = defaultVolume;
        private int muteBeforeVolume = defaultVolume;
        const int defaultVolume = 50;
        /// <summary>
        /// Last focus value seen, so OnFocusChanged acts only on real changes.
        /// </summary>
        private bool preIsFocus = false;

        /// <summary>
        /// While true, play-time reports from the page are ignored and slider moves seek the video.
        /// It stays true for one second after release.
        /// </summary>
        private bool isPlayTimeBarPressDown = false;

        /// <summary>
        /// Extra data last received from the server; the receiver restart path reuses its window
        /// name, encoder choice and encryption flag.
        /// </summary>
        private PDSContentWindowWebPageExtraData nowWebPageExtraData;

        /* Webview1_5 tab limit */
        private int popupWebViewCount = 0;
        /// <summary>
        /// At most three popup tabs may be open; OnBeforeNewWebView refuses more and shows the
        /// limit dialog.
        /// </summary>
        private const int MaxPopupWebViewCount = 3;

        /// <summary>
        /// Handle of the wait-then-close coroutine, kept so a second CloseImp can stop the earlier
        /// wait before starting a new one.
        /// </summary>
        private Coroutine waitUnCastingUnPublishingThenCloseCoroutine = null;

        /// <summary>
        /// Set by private-talk events but overwritten from VRMeetingPrivateTalkManager whenever
        /// that manager exists, before volume is adjusted.
        /// </summary>
        private bool isPrivateTalkStart = false;
        private bool isEnter360Video = false;

        /// <summary>
        /// Guard that allows only one upload through SendDataToServerWithExtraData at a time; it is
        /// cleared in the success and error callbacks.
        /// </summary>
        private bool isSendingDataToServer = false;


        public bool bDebugCallback = false;
        /// <summary>
        /// Stays Normal unless Open receives a WebPageOpenInfo.
        /// </summary>
        private UIMode uiMode = UIMode.Normal;
        /// <summary>
        /// While true the playlist menu covers the page and the tab title bar is hidden.
        /// </summary>
        private bool isPlaylistMenuEnable = false;

        /// <summary>
        /// Url data from the previous receive, compared with the next one to decide whether a
        /// receiver must reload its video page.
        /// </summary>
        WebViewContentHandler.WebViewData clientUrlData;

        /// <summary>
        /// Pause-time snapshot: whether the client was in a room, and the publish flags that
        /// DoPauseResumeOnWebView clears while paused and CheckSharingStatusWhenResume restores.
        /// </summary>
        private bool isNetworkConnectedBeforeResume = false;
        private bool isPublishedBeforeResume = false;
        private bool isSelfPublishedBeforeResume = false;

        /// <summary>
        /// Wires view callbacks and subscribes to bus and application events. OnDestroy removes the
        /// same thirteen bus listeners and both static handlers, so any subscription added here
        /// needs a matching removal there.
        /// </summary>
        private void Awake()
        {
            menuView.SetClickBookmarkAction(OnEachBookmarkClicked);
            menuView.SetShowHideBookmarkMenuAction(OnBookmarkMenuShowHideBtnClick);

            menuView.SetClickPlaylistAction(OnEachPlaylistClicked);
            menuView.SetShowHidePlaylistMenuAction(OnPlaylistMenuShowHideBtnClick);

            // Pushes the initial unmuted state and default volume of 50 into the view before any
            // page loads.
            menuView.SetMute(isMute);
            menuView.SetAudioVolume(this.nowVolume);

            // Tab switches made by the tab handler come back through OnActiveTabChanged.
            activeWebViewHandler.OnAcitveTabChanged = OnActiveTabChanged;

            CommonComponent.EventBus.StartListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
            CommonComponent.EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
            CommonComponent.EventBus.StartListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
            CommonComponent.EventBus.StartListeningEvent<PDSStackUiDeviceApplicationPauseEvent>(OnSelfPDSContentWindowApplicationPause);
            CommonComponent.EventBus.StartListeningEvent<Enter360VideoEvent>(OnEnter360Video);
            CommonComponent.EventBus.StartListeningEvent<Exit360VideoEvent>(OnExit360Video);
            CommonComponent.EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            CommonComponent.EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            CommonComponent.EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OtherPlayerLeftRoom);
            CommonComponent.EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            CommonComponent.EventBus.StartListeningEvent<StopWebPublicPanelToBigScreenEvent>(OnStopWebPublicPanelToBigScreenEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.ViewerMode.ViewerModeAvatarTeleportEvent>(OnViewerModeAvatarTeleportEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.ViewerMode.ViewerModeInRoomUiClickEvent>(OnViewerModeInRoomUiClickEvent);

            // WantsToQuit silences and blanks the pages but returns true, so it never blocks
            // quitting.
            Application.wantsToQuit += WantsToQuit;
            // mobileViewChanged is a static event, so it fires for every window and must be
            // removed in OnDestroy to avoid calling a destroyed controller.
            SelteRen.WebView.mobileViewChanged += OnMobileViewChanged;

            // NameToLayer returns -1 when no such layer exists, and SetRootWebViewObjPosAndShow
            // then skips applying it.
            customWebViewColliderLayer = LayerMask.NameToLayer("UI");

        }

        /// <summary>
        /// Counts viewing time only while the window is not published; OnDestroy reports the total.
        /// </summary>
        private void Update()
        {
            if (!IsPublished)
            {
                localPlayTotalTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// Teardown order: viewing telemetry first, while IsPublished is still readable; then the
        /// url listener, base cleanup, bus listeners and coroutines; OnClosed last.
        /// </summary>
        protected override void OnDestroy()
        {
            Debug.Log("PDSContentWindowWebPageMenuController::OnDestory");
            // Only unpublished windows report local viewing time; published windows report through
            // the sharing telemetry events instead.
            if (!IsPublished)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][OnDestory] TelemetryViewContentEvent, FileType.Webpage");
                CommonComponent.EventBus.TriggerEvent(new TelemetryViewContentEvent(TelemetryContentCategory.WebNonVideo, FileType.Webpage, localPlayTotalTime));
            }
            if (rootWebView != null)
            {
                // Only the root browser was given OnUrlChanged, so only it needs unhooking.
                rootWebView.RemoveUrlChanged(OnUrlChanged);
            }
            base.OnDestroy();
            CommonComponent.EventBus.StopListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
            CommonComponent.EventBus.StopListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
            CommonComponent.EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
            CommonComponent.EventBus.StopListeningEvent<PDSStackUiDeviceApplicationPauseEvent>(OnSelfPDSContentWindowApplicationPause);
            CommonComponent.EventBus.StopListeningEvent<Enter360VideoEvent>(OnEnter360Video);
            CommonComponent.EventBus.StopListeningEvent<Exit360VideoEvent>(OnExit360Video);
            CommonComponent.EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            CommonComponent.EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            CommonComponent.EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OtherPlayerLeftRoom);
            CommonComponent.EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            CommonComponent.EventBus.StopListeningEvent<StopWebPublicPanelToBigScreenEvent>(OnStopWebPublicPanelToBigScreenEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.ViewerMode.ViewerModeAvatarTeleportEvent>(OnViewerModeAvatarTeleportEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.ViewerMode.ViewerModeInRoomUiClickEvent>(OnViewerModeInRoomUiClickEvent);
            // Stops the thumbnail binding and any delayed-reset or wait coroutines, so none run on
            // a destroyed object.
            base.StopAllCoroutines();
            Application.wantsToQuit -= WantsToQuit;
            SelteRen.WebView.mobileViewChanged -= OnMobileViewChanged;

            OnClosed?.Invoke();
            // The keyboard spawner may already be gone during scene teardown, so it is checked
            // before closing the in-room keyboard.
            if(webpageKeyboardSpawner != null)
            {
                webpageKeyboardSpawner.CloseInRoomKeyboard();
            }
        }



        /// <summary>
        /// Close path for a user click or a simulated click. It sends stop-sharing telemetry while
        /// the publish state is still set, uncasts every big screen, unpublishes, and then waits in
        /// a coroutine for the server work before raising the close event.
        /// </summary>
        public void CloseImp()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][CloseImp][Enter] user or simulate the click action");

            if (IsPublished)
            {

                // The telemetry category comes from the active tab's url, and the target is
                // BigScreen when any screen is cast and PublicPanel otherwise.
                bool bIsVideo = WebViewActionsUtil.IsVideoUrl(activeWebViewHandler.GetActiveWebView());
                if (IsCastingToAnyBigScreen())
                {
                    if (bIsVideo)
                    {
                        Debug.Log("[PDSContentWindowWebPageMenuController][CloseImp]: TelemetryStopSharingContentEvent: BigScreen: WebVideo: " + myPublishedContentWindowData.guid);
                        CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebVideo, FileType.Webpage, TelemetrySharingTarget.BigScreen, myPublishedContentWindowData.guid));
                    }
                    else
                    {
                        Debug.Log("[PDSContentWindowWebPageMenuController][CloseImp]: TelemetryStopSharingContentEvent: BigScreen: WebNonVideo: " + myPublishedContentWindowData.guid);
                        CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebNonVideo, FileType.Webpage, TelemetrySharingTarget.BigScreen, myPublishedContentWindowData.guid));
                    }
                }
                else
                {
                    if (bIsVideo)
                    {
                        Debug.Log("[PDSContentWindowWebPageMenuController][CloseImp]: TelemetryStopSharingContentEvent: PublicPanel: WebVideo: " + myPublishedContentWindowData.guid);
                        CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebVideo, FileType.Webpage, TelemetrySharingTarget.PublicPanel, myPublishedContentWindowData.guid));
                    }
                    else
                    {
                        Debug.Log("[PDSContentWindowWebPageMenuController][CloseImp]: TelemetryStopSharingContentEvent: PublicPanel: WebNonVideo: " + myPublishedContentWindowData.guid);
                        CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebNonVideo, FileType.Webpage, TelemetrySharingTarget.PublicPanel, myPublishedContentWindowData.guid));
                    }
                }
            }

            // One entry per big-screen slot in the base class; each slot still cast is released.
            if (isCastingToBigScreens != null)
            {
                for (int i = 0; i < isCastingToBigScreens.Length; ++i)
                {
                    if (isCastingToBigScreens[i])
                    {
                        // Immediate uncast with needToMoveToHmd false, so the window is not moved
                        // in front of the headset while it is closing.
                        UnCastToScreen(i, null, null, true, false);
                    }
                }
            }
            Debug.Log("[PDSContentWindowWebPageMenuController][CloseImp] IsPublished : " + IsPublished);

            // Passing true starts the server delete; IsUnPublishing stays set until the request
            // completes or fails, and the coroutine below waits on it.
            if (IsPublished)
            {
                UnPublishWebView(true);
            }

            // Also need to wait for DataCenter to remove the data on WebService
            if (waitUnCastingUnPublishingThenCloseCoroutine != null)
            {
                // A second close request restarts the wait instead of running two waits at once.
                StopCoroutine(waitUnCastingUnPublishingThenCloseCoroutine);
                waitUnCastingUnPublishingThenCloseCoroutine = null;
            }

            waitUnCastingUnPublishingThenCloseCoroutine = StartCoroutine(WaitUnCastingUnPublishingThenClose());
            Debug.Log("[PDSContentWindowWebPageMenuController][CloseImp][Leave]");
        }


        /// <summary>
        /// Polls every frame until neither uncasting nor unpublishing is pending, or 5 s of
        /// unscaled time pass, then waits one more frame and raises the close event. If the delete
        /// finishes after 1.2 s, the event fires about one frame later; if it never finishes, it
        /// fires after 5 s.
        /// </summary>
        IEnumerator WaitUnCastingUnPublishingThenClose()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][WaitUnCastingUnPublishingThenClose][Enter]");
            float tempTimer = 0f;
            while (tempTimer < 5f && (IsUncasting || IsUnPublishing))
            {
                // Unscaled time keeps the 5 s limit working even if Time.timeScale is 0.
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            yield return null;

            // Closing is done by whoever handles this event for the given game object; this method
            // does not destroy anything itself.
            CommonComponent.EventBus.TriggerEvent(new PDSCloseWebPageWindowEvent(CommonComponent.Hand.RIGHT, gameObject));
            Debug.Log("[PDSContentWindowWebPageMenuController][WaitUnCastingUnPublishingThenClose][Leave]");
        }


        /// <summary>
        /// Runs base close and base destroy cleanup, then loads the blank page into the root
        /// browser, removes the search handlers that Open added, stops the receiver renderer and
        /// closes the keyboard.
        /// </summary>
        public override void Close()
        {
            Debug.Log("PDSContentWindowWebPageMenuController::Close");
            base.Close();
            base.OnDestroy();
            if (rootWebView != null)
            {
                // Loading the blank url replaces the page, which stops any audio or video still
                // playing in it.
                rootWebView.SetUrl(SelteRen.WebView.blankURL);
                searchController.OnKeywordClicked -= OnKeywordClicked;
                searchController.OnSearchBtnClicked -= OnSearchBtnClicked;
                searchController.OnSearchKeyboardClosed -= OnSearchKeyboardClosed;
            }
            if (webViewRenderer.IsStarted())
            {
                webViewRenderer.StopGetTexture(false);
            }

            webpageKeyboardSpawner.CloseInRoomKeyboard();
        }


        /// <summary>
        /// Local opening of a new window that is not built from published data. It assigns the next
        /// window id, applies the UI mode, hooks the search bar, creates or reuses the browser with
        /// the starting page, and records the page JSON in the model.
        /// </summary>
        public override void Open(object inInfo)
        {
            // The status bar casts must exist before ShowWebViewObj, which reads
            // IsBookmarkMenuEnable.
            statusBarWebPageCtrl = (PDSStatusBarForWebPageController)statusBar;
            statusBarWebPageCtrlView = (PDSStatusBarForWebPageWindowView)statusBar.StatusBarView;
            // Shared counter step: if two windows were opened before, this one becomes 3 with id
            // "webview3".
            idx++;
            nowWebpageIdx = idx;
            nowWebpageId = ID_PREFIX + nowWebpageIdx;
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][Open] {0}", nowWebpageIdx));

            WebViewContentHandler.WebViewData nowWebViewData = null;
            if (inInfo != null)
            {
                WebPageOpenInfo webpageOpenInfo = inInfo as WebPageOpenInfo;
                if (webpageOpenInfo != null)
                {
                    this.uiMode = webpageOpenInfo.UIMode;
                    // Passing any non-null object that is not a WebPageOpenInfo leaves the page
                    // data null and the mode unchanged.
                    nowWebViewData = new SelteRen.WebViewContentHandler.WebViewData(webpageOpenInfo.WebViewData);
                }
            }
            else
            {
                // With no info at all the window opens the configured loading page.
                nowWebViewData = new SelteRen.WebViewContentHandler.WebViewData(WebViewSettings.GetLoadingPageUrl());
            }

            if (this.uiMode == UIMode.Normal)
            {
                statusBarWebPageCtrlView.SetBookmarkMenuEnable(true);
                // On a first Open the actions controller does not exist yet, since ShowWebViewObj
                // creates it later; the bookmark-menu check in ShowWebViewObj then disables the
                // mesh collider.
                if (null != rootActionsController)
                {
                    rootActionsController.SetMeshColliderEnable(false);
                }
                menuView.SetPlaylistButtonShow(false);
                menuView.SetPlaylistMenuButtonShow(false);
                // The page's input fields do not pop up a keyboard in this mode; choosing a
                // bookmark turns this back on in OnEachBookmarkClicked.
                WebViewKeyboardSpawnerImpl.EnablePopupKeyboardByInputField = false;
            }
            else if (uiMode == UIMode.TargetUrlShow)
            {
                #region set buttons about bookmark/playlist
                menuView.SetBookmarkButtonShow(false);
                menuView.SetBookmarkMenuButtonShow(false);
                menuView.SetPlaylistButtonShow(false);
                menuView.SetPlaylistMenuButtonShow(false);
                #endregion

                // Target-url mode shows a fixed page, so both the bookmark and playlist buttons
                // and the url and search bar are removed.
                statusBarWebPageCtrlView.ForceDisableAllUrlAndSearchBar();
                WebViewKeyboardSpawnerImpl.EnablePopupKeyboardByInputField = false;
            }
            else if (uiMode == UIMode.MusicEdit)
            {
                #region set buttons about bookmark/playlist
                // Music-edit mode opens with the playlist menu showing, so the title bar is hidden
                // and the playlist menu button starts out enabled.
                isPlaylistMenuEnable = true;
                menuView.SetBookmarkButtonShow(false);
                menuView.SetBookmarkMenuButtonShow(false);
                menuView.SetPlaylistButtonShow(true);
                menuView.SetPlaylistMenuButtonShow(true);
                activeWebViewHandler.ShowTitleBar(!isPlaylistMenuEnable);
                menuView.SetPlaylistMenuButtonEnable(true);
                #endregion

                statusBarWebPageCtrlView.ForceDisableAllUrlAndSearchBar();
                WebViewKeyboardSpawnerImpl.EnablePopupKeyboardByInputField = false;
            }

            // These handlers are removed in Close, and only when the root browser exists.
            searchController.OnKeywordClicked += OnKeywordClicked;
            searchController.OnSearchBtnClicked += OnSearchBtnClicked;
            searchController.OnSearchKeyboardClosed += OnSearchKeyboardClosed;

            // Music-edit mode keeps the desktop and mobile view buttons as the prefab sets them.
            if (uiMode != UIMode.MusicEdit)
            {
                this.menuView.SetMobileViewButtonShow(SelteRen.WebView.IsMobileView);
                this.menuView.SetDesktopViewButtonShow(!SelteRen.WebView.IsMobileView);
            }
            this.menuView.UpdateDesktopMobileViewBtnStatus(false);

            // Once the page has loaded, zoom is reset and the url text is refreshed; a failed load
            // leaves both unchanged.
            ShowWebViewObj(nowWebViewData, false, isLoaded =>
            {
                if (isLoaded)
                {
                    activeWebViewHandler.ResetZoom(true);
                    activeWebViewHandler.UpdateUrlText();
                }
            });

            if (contentWindowModel == null)
            {
                contentWindowModel = new PDSContentWindowWebPageMenuModel();
            }
            contentWindowModel.UpdateContentWindowData(this);
            // The generic data holds the JSON of the starting page, not of later navigation.
            contentWindowModel.SetGenericData(JsonUtility.ToJson(nowWebViewData));

            EventBus.TriggerEvent(new WWWButtonPressedEvent());
        }

        /// <summary>
        /// Reopens a window that the room creator published earlier, when that creator is this
        /// client and no browser exists yet. It sets the window up as already self-published with
        /// the encoder path, loads the stored url, and publishes again once the page has loaded.
        /// </summary>
        private void InitOpenWhenOwner(string url, string window)
        {
            idx++;
            nowWebpageIdx = idx;
            nowWebpageId = ID_PREFIX + nowWebpageIdx;
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][InitOpenWhenOwner] {0}", nowWebpageIdx));

            // These flags are set before ShowWebViewObj, so WebViewSetParameters sees
            // isSelfPublished true and leaves the root browser non-interactive and out of freedom
            // mode.
            uiMode = UIMode.Normal;
            useAgora = true;
            nowIsPlay = true;
            isSelfPublished = true;

            WebViewContentHandler.WebViewData urlData = new SelteRen.WebViewContentHandler.WebViewData(url);

            #region set buttons about bookmark/playlist
            menuView.SetPlaylistButtonShow(false);
            menuView.SetPlaylistMenuButtonShow(false);
            #endregion
            WebViewKeyboardSpawnerImpl.EnablePopupKeyboardByInputField = false;

            searchController.OnKeywordClicked += OnKeywordClicked;
            searchController.OnSearchBtnClicked += OnSearchBtnClicked;
            searchController.OnSearchKeyboardClosed += OnSearchKeyboardClosed;

            this.menuView.SetMobileViewButtonShow(SelteRen.WebView.IsMobileView);
            this.menuView.SetDesktopViewButtonShow(!SelteRen.WebView.IsMobileView);
            this.menuView.UpdateDesktopMobileViewBtnStatus(false);

            // This call runs through the same creation and tab registration as Open, because
            // forceDisableFreedomMode is false.
            this.ShowWebViewObj(urlData, false, isLoaded =>
            {
                if (isLoaded)
                {
                    activeWebViewHandler.ResetZoom(true);
                    activeWebViewHandler.UpdateUrlText();
                    var nowActiveWebView = activeWebViewHandler.GetActiveWebView();
                    // If the browser reports no current url, a one-entry history holding the
                    // requested url is set at index 0 first, because SendDataToServerWithExtraData
                    // refuses an empty current url.
                    if (string.IsNullOrEmpty(nowActiveWebView.GetNowUrl()))
                    {
                        var urlHistory = new List<string>();
                        urlHistory.Add(urlData.Url);
                        nowActiveWebView.SetUrlHistory(urlHistory, 0);
                    }

                    // Frames are pushed only when at least one user is online; otherwise the
                    // window publishes without capture.
                    PublishWebView(IsNeedPushCapturingData());
                }
            });

            if (contentWindowModel == null)
            {
                contentWindowModel = new PDSContentWindowWebPageMenuModel();
            }
            contentWindowModel.UpdateContentWindowData(this);
            contentWindowModel.SetGenericData(JsonUtility.ToJson(urlData));
        }

        /// <summary>
        /// Creates the root browser if needed and applies parameters, then loads the url. On the
        /// first call the load is deferred until the browser's initialized event fires; later calls
        /// load at once. When forceDisableFreedomMode is true, used by a receiver that loads a
        /// video locally, the browser is not added as a tab.
        /// </summary>
        private void ShowWebViewObj(SelteRen.WebViewContentHandler.WebViewData nowShareBookmarkData, bool forceDisableFreedomMode, System.Action<bool> onLoaded = null)
        {
            InitRootWebViewObj();
            WebViewSetParameters(forceDisableFreedomMode);

            EventHandler handler = null;
            if (!rootWebView.IsInitialized())
            {
                // The handler removes itself after running, so the deferred setup happens once
                // even though initialized may fire again.
                handler = (sender, e) =>
                {
                    rootWebView.SetUserAgent(SelteRen.WebView.IsMobileView);
                    rootWebView.SetUrl(nowShareBookmarkData.Url, true, onLoaded);
                    // OnUrlChanged is attached only here, on first initialization, so it stays
                    // attached to the root browser alone.
                    rootWebView.AddUrlChanged(OnUrlChanged);

                    if(!forceDisableFreedomMode)
                    {
                        // Adding and activating the tab triggers OnActiveTabChanged, which reads
                        // the publish flags set before this call.
                        activeWebViewHandler.AddWebViewTab(rootWebView, true);
                        activeWebViewHandler.SetActiveWebViewTab(rootWebView, true);
                        activeWebViewHandler.ResetZoom(true);
                    }

                    rootWebView.initialized -= handler;

                    //Open set url every time : check bookmark menu status
                    if (statusBarWebPageCtrlView.IsBookmarkMenuEnable)
                    {
                        Debug.Log("[PDSContentWindowWebPageMenuController][ShowWebViewObj] bookmark is enable, disable root mesh collider");
                        rootActionsController.SetMeshColliderEnable(false);
                    }
                };
                // The handler is attached before Init is called, so it is already in place when
                // initialization completes.
                rootWebView.initialized += handler;

                rootWebView.Init();
                // The second call overrides the first, so the fixed render size that stays in
                // effect is the encode size reported by AgoraEngineService.
                rootWebView.SetFixedRenderTextureSize(true, 1280, 720);
                var agora = new AgoraEngineService();
                int width = agora.GetEncodeSize().x;
                int height = agora.GetEncodeSize().y;
                rootWebView.SetFixedRenderTextureSize(true, width, height);
            }
            else
            {
                // The browser is already initialized: the user agent and url apply immediately,
                // and the url listener added on first initialization is still attached.
                rootWebView.SetUserAgent(SelteRen.WebView.IsMobileView);
                rootWebView.SetUrl(nowShareBookmarkData.Url, true, onLoaded);
                if(!forceDisableFreedomMode)
                {
                    activeWebViewHandler.AddWebViewTab(rootWebView, true);
                    activeWebViewHandler.SetActiveWebViewTab(rootWebView, true);
                    activeWebViewHandler.ResetZoom(true);
                }
            }
            // Positioning and layer setup run on every call, in both branches.
            SetRootWebViewObjPosAndShow();
            webpageKeyboardSpawner.SetWebViewEditable(rootWebView);

            // Any click on the page marks this window as focused, through OnWebViewClicked.
            rootActionsController.webViewClicked += OnWebViewClicked;

            //Open set url every time
            if (statusBarWebPageCtrlView.IsBookmarkMenuEnable)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][ShowWebViewObj] bookmark is enable, disable root mesh collider");
                rootActionsController.SetMeshColliderEnable(false);
            }
        }

        /// <summary>
        /// Freedom mode and interactivity are on only when they are not forced off and this client
        /// is not the sharer. A receiver loading a video passes true and gets a non-interactive
        /// page, and so does a sharer; a plain local window gets an interactive one.
        /// </summary>
        private void WebViewSetParameters(bool forceDisableFreedomMode)
        {
            // Called after InitRootWebViewObj, so a null browser here means the prefab lacked a
            // WebView component.
            if (rootWebView == null)
            {
                Debug.LogError("PDSContentWindowWebPageMenuController WebViewSetParameters webView is null");
                return;
            }

            //Disable preview's feature
            SelteRen.WebViewActionsUtil.SetWebViewToPreviewMode(rootWebView, false);

            //Enable freedom feature when not forced off and not self published
            bool bInFreeModeMode = false;
            if (!forceDisableFreedomMode)
            {
                if (!isSelfPublished)
                {
                    bInFreeModeMode = true;
                }
            }
            SelteRen.WebViewActionsUtil.SetWebViewToFreedomMode(rootWebView, bInFreeModeMode);

            //Set Video atuo play
            SelteRen.WebViewActionsUtil.SetWebViewVideoAutoPlay(rootWebView, true);

            rootWebView.SetInteractive(bInFreeModeMode);

            // Popups opened from the root browser report back through the callbacks wired here.
            SetNewWebViewBehavior(rootWebView, false, webpageKeyboardSpawner);
        }

        /// <summary>
        /// Shows the root browser as a curved screen under bgObj with the fixed local pose, sets
        /// the cursor size and a 2x2 drag factor, then applies the stored mesh and collider layers
        /// unless they are -1.
        /// </summary>
        void SetRootWebViewObjPosAndShow()
        {
            rootActionsController.SetIsCurveScreen(true);
            rootActionsController.Show(true);
            rootWebviewObj.transform.SetParent(bgObj.transform);
            rootWebviewObj.transform.localPosition = webviewPos;
            rootWebviewObj.transform.localRotation = Quaternion.Euler(webviewRot);
            rootWebviewObj.transform.localScale = webviewScale;

            rootWebView.GetComponent<SelteRen.CursorPresenter>().SetCursorSize(6.0f);
            rootWebView.GetComponent<ScreenContentDraggable>().SetDragFactor(new Vector2(2, 2));

            if (customWebViewLayer != -1)
            {
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][SetRootWebViewObjPosAndShow] Set mesh layer:{0}", customWebViewLayer));
                SetWebMeshLayer(customWebViewLayer);
            }
            if (customWebViewColliderLayer != -1)
            {
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][SetRootWebViewObjPosAndShow] Set collider layer:{0}", customWebViewColliderLayer));
                SetWebColliderLayer(customWebViewColliderLayer);
            }
        }

        /// <summary>
        /// Routes a browser's popup lifecycle to this controller: approval in OnBeforeNewWebView,
        /// tab registration in OnPopupNewWebView and removal in OnPopupDestoryed. It is also
        /// applied to each new popup, so nested popups report here too.
        /// </summary>
        void SetNewWebViewBehavior(SelteRen.WebView nowWebView, bool bCastMode, PSDWebPageKeyBoardSpawner spawner)
        {
            var newBrowserUISpawner = nowWebView.GetComponent<VRMeetingNewWebViewUISpawner>();
            if (newBrowserUISpawner != null)
            {
                newBrowserUISpawner.SetCastMode(false);
                newBrowserUISpawner.SetKeyboardSpawner(spawner);
                newBrowserUISpawner.BeforeNewWebViewUIPopuped = OnBeforeNewWebView;
                newBrowserUISpawner.NewWebViewUIPopuped = OnPopupNewWebView;
                newBrowserUISpawner.PopupDestoryed = OnPopupDestoryed;
            }
        }


        /// <summary>
        /// Creates the root browser once per window; later calls return at the first check. The
        /// browser is given the published guid as its window id when one exists, and the local
        /// "webviewN" id otherwise.
        /// </summary>
        void InitRootWebViewObj()
        {
            if (rootWebviewObj != null)
            {
                return;
            }

            string windowID = nowWebpageId;
            if (myPublishedContentWindowData != null)
            {
                windowID = myPublishedContentWindowData.guid;
            }

            rootWebviewObj = Instantiate(webviewPrefab, bgObj.transform);
            rootActionsController = rootWebviewObj.GetComponent<SelteRen.WebViewActionsController>();
            rootWebView = rootWebviewObj.GetComponent<SelteRen.WebView>();

            // webViewController and the tab handler are bound to the new browser before any url is
            // loaded.
            webViewController.Init(windowID, rootWebView);
            activeWebViewHandler.SetRootWebView(rootWebView);

            // These three callbacks drive the video path: a switch to the site's own html player,
            // the moment after that switch, and play-state changes.
            rootWebView.SetActionsHandler(OnChangedToOwnHtmlPlayer, OnAfterChangedToOwnHtmlPlayer, OnVideoStatusChanged);
            // GrpcServiceUtils.WebViewHttpServiceAddress is static, so the room's streaming url is
            // set for every user of that class, and each new window sets it again.
            GrpcServiceUtils.WebViewHttpServiceAddress = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.webViewStreamingUrl;
            Debug.Log("[PDSContentWindowWebPageMenuController::InitWebViewObj] webView www streaming server is " + GrpcServiceUtils.WebViewHttpServiceAddress);
            // Focus changes arrive through OnFocusChanged.
            RegisterSetFocusCallback(OnFocusChanged);

            //Open set url every time : check bookmark menu status
            if (statusBarWebPageCtrlView.IsBookmarkMenuEnable)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController::InitWebViewObj] bookmark is enable, disable root mesh collider");
                rootActionsController.SetMeshColliderEnable(false);
            }

            // The renderer children may not exist right after instantiation, so binding them to
            // the thumbnail helper is retried in a coroutine.
            StartCoroutine(BindSelfWebViewObjToThumbnailCapturableObj());
        }

        /// <summary>
        /// Waits 0.3 s before each attempt and stops once both components are found or the timer
        /// reaches 10 s, which allows about 34 attempts. If either component is still missing, an
        /// error is logged and the thumbnail helper is left unchanged.
        /// </summary>
        IEnumerator BindSelfWebViewObjToThumbnailCapturableObj()
        {
            WebViewPrefabControlRenderer controlRenderer = null;
            PDSContentWindowThumbnailCaptureHelper thumbnailCapturableObj = null;

            float totalRetryDuration = 10.0f;
            float retryTimeInterval = 0.3f;
            var retryTimeAwaiter = new WaitForSeconds(retryTimeInterval);

            float timer = 0.0f;
            while ((controlRenderer == null || thumbnailCapturableObj == null)
                   && timer < totalRetryDuration)
            {
                yield return retryTimeAwaiter;
                controlRenderer = rootWebviewObj.GetComponentInChildren<WebViewPrefabControlRenderer>();
                thumbnailCapturableObj = this.GetComponent<PDSContentWindowThumbnailCaptureHelper>();
                timer += retryTimeInterval;
            }
            if (controlRenderer == null || thumbnailCapturableObj == null)
            {
                Debug.LogError("[PDSContentWindowWebPageMenuController][BindSelfWebViewObjToThumbnailCapturableObj] My web thumbnailObj bind fail");
                yield break;
            }

            // All three renderer objects are registered as accessories of the thumbnail helper.
            GameObject[] accessoryObjs = new GameObject[]
            {
                 controlRenderer.allRenderer.gameObject,
                 controlRenderer.onlyVideoRenderer.gameObject,
                 controlRenderer.videoRenderer.gameObject,
            };
            if (thumbnailCapturableObj != null)
            {
                thumbnailCapturableObj.AccessoryObjects = accessoryObjs;
            }

        }

        /// <summary>
        /// Url change handler for the root browser. It first refreshes the back and forward buttons
        /// from the active tab's history. Then, only for a window published by the room creator, it
        /// uploads the new non-video url without broadcasting a message; blank urls and video urls
        /// are skipped.
        /// </summary>
        private void OnUrlChanged(string url, string title)
        {
            var activeWebView = activeWebViewHandler.GetActiveWebView();
            if (activeWebView)
            {
                menuView.UpdatePrevNextPageBtnStatusByHistory(activeWebView.GetNowHistoryIdx(), activeWebView.GetHistoryCount());
            }

            if(myPublishedContentWindowData == null)
            {
                return;
            }

            if (myPublishedContentWindowData.isPublishedByRoomCreator == false)
            {
                return;
            }

            // Both the reported url and the root's current url must be real pages; blank loads
            // happen during pause, close and receiver setup.
            if (string.IsNullOrEmpty(url) || url.Equals(WebView.blankURL))
            {
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::OnUrlChanged] isPublishedByRoomCreator rootwebview url is empty or blank return, {0}", isSelfPublished));
                return;
            }

            var nowRootWebViewUrl = rootWebView.GetNowUrl();
            if (string.IsNullOrEmpty(nowRootWebViewUrl) ||
               nowRootWebViewUrl.Equals(WebView.blankURL))
            {
                Debug.Log("[PDSContentWindowWebPageMenuController::OnUrlChanged] isPublishedByRoomCreator nowRootWebViewUrl url: null, return");
                return;
            }

            // Video urls are synced through the own-player callbacks instead of a plain url
            // upload.
            if(WebViewActionsUtil.IsVideoUrl(rootWebView, url, true))
            {
                Debug.Log("[PDSContentWindowWebPageMenuController::OnUrlChanged] isPublishedByRoomCreator rootwebview url is video handled url, return");
                return;
            }

            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::OnUrlChanged] isPublishedByRoomCreator rootwebview url changed, {0}", isSelfPublished));
            // UpdateUrlAndAgoraToServer itself returns unless this client is the sharer.
            UpdateUrlAndAgoraToServer(rootWebView, false);
        }

        /// <summary>
        /// Decides whether a page may open a popup. A popup is allowed for a non-empty, non-blank
        /// url that does not contain the login service domain followed by "lo-fi/null" or "null".
        /// The tab limit is checked last and overrides that result: with three popups already open,
        /// the popup is refused and the limit dialog is shown.
        /// </summary>
        private void OnBeforeNewWebView(object sender, string url)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnBeforeNewWebView] url: " + SyncStringUtils.GetHideString(url));
            if (sender is VRMeetingNewWebViewUISpawner)
            {
                VRMeetingNewWebViewUISpawner spawner = (VRMeetingNewWebViewUISpawner)sender;
                // The domain is derived from the login server url, so the blocked paths follow
                // whichever server the client signed in to.
                string loginServerUrl = ViveSyncDomain.GetWebServiceDomain(ManagerComponent<WebRequestManager>.Instance.LoginServerUrl);
                if (!string.IsNullOrEmpty(url) && !url.Equals(SelteRen.WebView.blankURL) && !url.Contains(loginServerUrl + "lo-fi/null") && !url.Contains(loginServerUrl + "null"))
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController::OnBeforeNewWebView] url can popup");
                    spawner.CanPopup = true;
                }
                else
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController::OnBeforeNewWebView] url cannot popup");
                    spawner.CanPopup = false;
                }

                /* Webview1_5 tab limit */
                if (popupWebViewCount >= MaxPopupWebViewCount)
                {
                    Debug.LogWarning(string.Format("[PDSContentWindowWebPageMenuController::OnBeforeNewWebView] popupWebViewCount:{0} >= MaxPopupWebViewCount:{1} cannot popup", popupWebViewCount, MaxPopupWebViewCount));
                    spawner.CanPopup = false;
                    PopupReachLimitPopupDialogInContentWindow(panelRoot);
                }
            }
        }
        /// <summary>
        /// A popup that was allowed becomes a tab and the active tab. It is given the same popup
        /// behavior, so its own popups are routed here too, and it uses the window's mesh layer.
        /// </summary>
        private void OnPopupNewWebView(object sender, SelteRen.WebView nowActiveWebView)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnPopupNewWebView]");
            SetNewWebViewBehavior(nowActiveWebView, false, webpageKeyboardSpawner);
            activeWebViewHandler.AddWebViewTab(nowActiveWebView, false);
            activeWebViewHandler.SetActiveWebViewTab(nowActiveWebView);
            activeWebViewHandler.ResetZoom(false);

            /* Webview1_5 tab limit */
            popupWebViewCount += 1;
            nowActiveWebView.SetMeshLayer(customWebViewLayer);

        }

        /// <summary>
        /// Removes the closed popup's tab and activates the tab returned by GetLastPopupWebView,
        /// then lowers the popup count, which never goes below 0.
        /// </summary>
        private void OnPopupDestoryed(object sender, int destroyedWebViewInstanceID)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnPopupDestoryed]");
            activeWebViewHandler.RemoveWebViewTab(destroyedWebViewInstanceID);
            SelteRen.WebView lastWebView = activeWebViewHandler.GetLastPopupWebView();
            activeWebViewHandler.SetActiveWebViewTab(lastWebView);

            /* Webview1_5 tab limit */
            popupWebViewCount -= 1;
            if(popupWebViewCount <= 0)
            {
                popupWebViewCount = 0;
            }
        }
        /// <summary>
        /// Runs when the tab handler switches tabs. On a receiver it only refreshes video pages and
        /// restores normal interactive controls. On the sharer, a video tab is re-announced to its
        /// action handler, and any other tab has its capture and upload renewed.
        /// </summary>
        private void OnActiveTabChanged(object sender, SelteRen.WebView activeWebView)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnActiveTabChanged]");
            // Tab changes can arrive while the window is being torn down, and the browser objects
            // may already be gone.
            if (IsDestroyed)
            {
                Debug.LogWarning("[PDSContentWindowWebPageMenuController::OnActiveTabChanged] already destroy, don't need to do");
                return;
            }

            (activeWebView.GetComponent<SelteRen.WebViewActionsController>()).SetColliderOn(true);

            #region Receiver
            if (!isSelfPublished)
            {
                if (WebViewActionsUtil.IsVideoUrl(activeWebView, activeWebView.CurrentSetUrl, true))
                {
                    activeWebView.SetUrl(activeWebView.GetNowUrl());//for refresh _ytb css appear when active change
                }

                menuView.SetBtnsToNormalMode();
                statusBarWebPageCtrlView.SetBtnsToNormalMode();

                // Receivers always get an interactive tab after a switch.
                activeWebView.SetInteractive(true);
                return;
            }
            #endregion

            #region Sender
            if (WebViewActionsUtil.IsVideoUrl(activeWebView, activeWebView.CurrentSetUrl))
            {
                // The action handler reacts to its own OnUrlChanged; an empty title is passed.
                var actionHandler = activeWebView.GetActionHandler(activeWebView.GetNowUrl());
                if (actionHandler != null)
                {
                    actionHandler.OnUrlChanged(activeWebView.GetNowUrl(), string.Empty);
                }
            }
            else
            {
                // This reset clears play time and re-uploads the non-video url, so others follow
                // the new tab.
                RenewDataByCurrentActiveWebView();
                menuView.SetBtnsToNormalMode();
                statusBarWebPageCtrlView.SetBtnsToNormalMode();
            }
            #endregion
            // The back and forward buttons follow the history of the newly active tab.
            menuView.UpdatePrevNextPageBtnStatusByHistory(activeWebView.GetNowHistoryIdx(), activeWebView.GetHistoryCount());
        }

        /// <summary>
        /// Acts only when focus actually changes. On losing focus it sends the (-1, -1) click to
        /// the active tab, the same click that the viewer-mode handlers send.
        /// </summary>
        void OnFocusChanged(bool isFocus)
        {
            if (preIsFocus == isFocus)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController::OnFocusChanged] focus doesn't change, return");
                return;
            }

            Debug.Log("[PDSContentWindowWebPageMenuController::OnFocusChanged] isFocus:" + isFocus);
            preIsFocus = isFocus;

            if (isFocus == false)
            {
                activeWebViewHandler.GetActiveWebView().Click(new Vector2(-1f, -1f));
            }

            if (isSelfPublished && IsPublished && useAgora == isFocus)
            {
                capture.IsStarted();
                return;
            }
        }

        /// <summary>
        /// Points the render-texture source at the given browser and, when others are online,
        /// restarts frame sending, on the sharer only. The window name is the profile Id plus this
        /// window's index, for example "u7" + 2 gives "u72", and the published guid is passed as
        /// the token.
        /// </summary>
        void ResetCaptureByCaptureType(SelteRen.WebView nowWebView)
        {
            if (!isSelfPublished)
            {
                return;
            }

            var mID = VRMeetingDataManager.instance.UsersData.Me.Profile.Id + nowWebpageIdx;
            string mWindow = "";
            if (myPublishedContentWindowData != null)
            {
                mWindow = myPublishedContentWindowData.guid;
            }
            else
            {
                // Without published data the token stays empty and capture still starts.
                Debug.LogError("[PDSContentWindowWebPageMenuController::ResetCaptureByCaptureType] myPublishedContentWindowData is null");
            }

            capturedRT.SetWebView(nowWebView);
            if (IsNeedPushCapturingData())
            {
                StartCapture(nowWebView,
                         mID, mWindow, useAgora, PDSSettingsUtils.GetEncryptWhileSharing());
            }
        }

        /// <summary>
        /// Uploads the active page url together with sharing settings; this is used for non-video
        /// pages on the sharer only. Video fields in the extra data keep their defaults. After a
        /// successful upload a publish message naming the guid is broadcast, unless
        /// sendMessageToOthers is false.
        /// </summary>
        void UpdateUrlAndAgoraToServer(SelteRen.WebView nowWebView, bool sendMessageToOthers = true)
        {
            if (!isSelfPublished)
            {
                return;
            }

            PDSContentWindowWebPageExtraData tempExtraData = new PDSContentWindowWebPageExtraData();
            string mID = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

            // Same window name scheme as in ResetCaptureByCaptureType, so receivers subscribe to
            // the stream that the capture sends on.
            tempExtraData.window = mID + nowWebpageIdx;
            tempExtraData.token = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            tempExtraData.useAgora = useAgora;
            tempExtraData.enableEncryption = PDSSettingsUtils.GetEncryptWhileSharing();
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::UpdateUrlAndAgoraToServer] useAgora: {0}", useAgora));

            SendDataToServerWithExtraData(nowWebView, tempExtraData, (activeWebView, sendData) =>
            {
                if (sendMessageToOthers)
                {
                    VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(myPublishedContentWindowData.guid);
                }
            });
        }

        /// <summary>
        /// Clicks on the streaming-mode collider, which covers the page in video mode, still focus
        /// the window.
        /// </summary>
        public void OnWebViewStreamingModeClicked()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnWebViewStreamingModeClicked] set focus is true");
            IsFocus = true;
        }

        private void OnWebViewClicked(object sender, EventArgs args)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnWebViewClicked] set focus is true");
            IsFocus = true;
        }

        /// <summary>
        /// Applies the stored play state, seek position and volume to the active tab, and only
        /// while published.
        /// </summary>
        void UpdateVideoPlayingStatus()
        {
            if (!IsPublished)
            {
                return;
            }

            UpdateVideoStatusByJSCommands();

            UpdateVideoVolumeByJSCommands();
        }

        #region callback

        /// <summary>
        /// Fires when an action handler has switched a page to its own html player. That tab
        /// becomes active, video controls and autoplay are set, and the root collider gives way to
        /// the streaming-mode collider. Only a sharer that is already published then uploads the
        /// video state.
        /// </summary>
        void OnChangedToOwnHtmlPlayer(object sender, SelteRen.IVVideoWebViewActionHandler.ChangedToOwnHtmlPlayerEventArgs nowArg)
        {
            Debug.Log(string.Format("[UpdateWebpageData][PDSContentWindowWebPageMenuController][OnChangedToOwnHtmlPlayer] isSelfPublished: {0}", isSelfPublished));

            activeWebViewHandler.SetActiveWebViewTab(nowArg.webView, false);
            menuView.SetBtnsToVideoMode(false);
            statusBarWebPageCtrlView.SetBtnsToVideoMode();

            // set auto play after change url(ex:youtube webview)
            SelteRen.WebViewActionsUtil.SetWebViewVideoAutoPlay(nowArg.webView, true);

            if (!isSelfPublished)
            {
                rootActionsController.SetColliderOn(false);
                webviewStreamingModeColliderObj.SetActive(true);
                // Receivers get the receiver variant of the video buttons.
                menuView.SetBtnsToVideoMode(true);
                return;
            }

            if (IsPublished)
            {
                rootActionsController.SetColliderOn(false);
                webviewStreamingModeColliderObj.SetActive(true);
                ToVideoModeAndRenewData(nowArg.webView);
            }
        }

        /// <summary>
        /// Switches the sharer into video sync. It marks the video as playing and uploads url and
        /// play state (errors go to errorCallback, which is PublishFail when publishing). It then
        /// stops frame capture, because receivers play the video themselves, resets the video UI
        /// and listens for play-time reports.
        /// </summary>
        void ToVideoModeAndRenewData(SelteRen.WebView nowWebView, Action<SelteRen.WebView, string> errorCallback = null)
        {
            if (!isSelfPublished)
            {
                return;
            }

            var webViewData = new SelteRen.WebViewContentHandler.WebViewData(nowWebView.GetNowUrl());
            Debug.Log("[PDSContentWindowWebPageMenuController][ToVideoModeAndRenewData] url:" + webViewData.Url);
            webViewData.DoParse(nowWebView.GetAllActionsHandlers());

            nowIsPlay = true;
            RenewVideoInfoAndSendToServer(nowWebView, errorCallback: errorCallback);

            // Frame capture stops right after the upload is started, without waiting for it to
            // finish.
            StopCature();
            ResetVideoUI();

            //update Duration when change to own html player
            var tempActionHandler = nowWebView.GetActionHandler(null);
            // Only video action handlers report play time; other handlers leave the slider
            // unchanged.
            if (tempActionHandler is IVVideoWebViewActionHandler)
            {
                (tempActionHandler as IVVideoWebViewActionHandler).OnPlayTimeChanged = OnPlayTimeChanged;
            }
        }

        /// <summary>
        /// Runs after the own-player switch. The sharer re-uploads its url data. Every client then
        /// asks the page for the video length, shows it, and applies play state, seek position and
        /// volume.
        /// </summary>
        void OnAfterChangedToOwnHtmlPlayer(object sender, SelteRen.IVVideoWebViewActionHandler.AfterChangedToOwnHtmlPlayerEventArgs nowArg)
        {
            Debug.Log(string.Format("[UpdateWebpageData][PDSContentWindowWebPageMenuController][OnAfterChangedToOwnHtmlPlayer] isSelfPublished: {0}", isSelfPublished));

            if (isSelfPublished)
            {
                RenewUrlDataUpdateVideoInfo(nowArg.webView);
            }

            SelteRen.WebViewActionsUtil.GetWebViewVideoDuration(nowArg.webView, strDuration =>
            {
                if (IsDestroyed)
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][OnAfterChangedToOwnHtmlPlayer][GetWebViewVideoDuration] isDestoryed return");
                    return;
                }

                Debug.Log("[PDSContentWindowWebPageMenuController][OnAfterChangedToOwnHtmlPlayer][GetWebViewVideoDuration] strDuration:" + strDuration);
                // Parsed with the invariant culture, so "125.5" reads as 125.5 in any locale and
                // the slider shows 125 after the int cast. If parsing fails the duration is set to
                // 0, which means unknown.
                if (!float.TryParse(strDuration, NumberStyles.Any, CultureInfo.InvariantCulture, out nowDuration))
                {
                    Debug.LogError("[PDSContentWindowWebPageMenuController][OnAfterChangedToOwnHtmlPlayer][GetWebViewVideoDuration] TryParse faill strDuration:" + strDuration);
                    nowDuration = 0.0f;
                }
                menuView.SetVideoDuration((int)nowDuration);

                UpdateVideoStatusByJSCommands();
                UpdateVideoVolumeByJSCommands();
            }, null);
        }

        /// <summary>
        /// The sharer uploads its state on play-state changes; every client then refreshes its
        /// video buttons, and receivers get the receiver variant.
        /// </summary>
        void OnVideoStatusChanged(object sender, SelteRen.IVVideoWebViewActionHandler.VideoStatusChangedEventArgs nowArgs)
        {
            Debug.Log("[UpdateWebpageData][PDSContentWindowWebPageMenuController][OnVideoStatusChanged]" + nowArgs.status);
            if (isSelfPublished)
            {
                OnSelfPublishVideoStatusChanged(nowArgs);
                statusBarWebPageCtrlView.SetBtnsToVideoMode();
            }

            menuView.SetBtnsToVideoMode(!isSelfPublished);
        }


        /// <summary>
        /// Handles the page's play status codes, which arrive as strings and are checked in this
        /// order. "-1" refreshes volume and uploads; any status containing "0", such as "0" or
        /// "10", does nothing; "1" marks playing; "2" marks stopped. Uploads happen only while
        /// published.
        /// </summary>
        void OnSelfPublishVideoStatusChanged(SelteRen.IVVideoWebViewActionHandler.VideoStatusChangedEventArgs nowArgs)
        {
            if (IsDestroyed)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][OnVideoStatusChanged] IsDestroyed return");
                return;
            }

            if (nowArgs.status.Equals("-1"))
            {
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][OnVideoStatusChanged] isSelfPublished:{0}, status:-1", isSelfPublished));

                UpdateVideoVolumeByJSCommands();
                if (IsPublished)
                {
                    RenewVideoInfoAndSendToServer(nowArgs.webView);
                }
            }
            else if (nowArgs.status.Contains("0"))
            {
                // paused: nothing to sync
            }
            else if (nowArgs.status.Equals("1"))
            {
                UpdateVideoVolumeByJSCommands();
                // Hiding the play button shows the pause control.
                nowIsPlay = true;
                menuView.ShowPlayBtn(false);

                if (IsPublished)
                {
                    RenewVideoInfoAndSendToServer(nowArgs.webView);
                }

                // If the length is still unknown when playback starts, it is queried again, so the
                // slider gets a range.
                if (nowDuration == 0)
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][OnSelfPublishVideoStatusChanged] playing, but duration still zero");
                    SelteRen.WebViewActionsUtil.GetWebViewVideoDuration(nowArgs.webView, strDuration =>
                    {
                        if (IsDestroyed)
                        {
                            Debug.Log("[PDSContentWindowWebPageMenuController][OnSelfPublishVideoStatusChanged][GetWebViewVideoDuration] isDestoryed return");
                            return;
                        }
                        Debug.Log("[PDSContentWindowWebPageMenuController][OnSelfPublishVideoStatusChanged][GetWebViewVideoDuration] strDuration:" + strDuration);
                        if (!float.TryParse(strDuration, NumberStyles.Any, CultureInfo.InvariantCulture, out nowDuration))
                        {
                            Debug.LogError("[PDSContentWindowWebPageMenuController][OnSelfPublishVideoStatusChanged][GetWebViewVideoDuration] TryParse faill strDuration:" + strDuration);
                            nowDuration = 0.0f;
                        }
                        Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][OnSelfPublishVideoStatusChanged][GetWebViewVideoDuration] strDuration:{0}, nowDuration:{1}", strDuration, nowDuration));
                        menuView.SetVideoDuration((int)nowDuration);

                    }, null);
                }
            }
            else if (nowArgs.status.Equals("2"))
            {
                // Receivers get isPlay false from the next upload and pause on their side.
                nowIsPlay = false;
                menuView.ShowPlayBtn(true);
                if (IsPublished)
                {
                    RenewVideoInfoAndSendToServer(nowArgs.webView);
                }
            }
        }


        /// <summary>
        /// Starts two independent JS queries. The length result only updates the UI. The current
        /// time updates nowPlayTime, keeping the old value if parsing fails, and then uploads. The
        /// upload does not wait for the length query. If the time query fails, the upload still
        /// runs with the previous nowPlayTime.
        /// </summary>
        void GetVideoPlayTimeAndRenewDataToServer(SelteRen.WebView nowWebView)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][GetVideoPlayTimeAndRenewDataToServer]");

            SelteRen.WebViewActionsUtil.GetWebViewVideoDuration(nowWebView, strDuration =>
            {
                if (IsDestroyed)
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][GetWebViewVideoDuration] isDestoryed return");
                    return;
                }
                Debug.Log("[PDSContentWindowWebPageMenuController][GetWebViewVideoDuration] strDuration:" + strDuration);
                if (!float.TryParse(strDuration, NumberStyles.Any, CultureInfo.InvariantCulture, out this.nowDuration))
                {
                    Debug.LogError("[PDSContentWindowWebPageMenuController][GetWebViewVideoDuration] TryParse faill strDuration:" + strDuration);
                    this.nowDuration = 0.0f;
                }
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][GetWebViewVideoDuration] strDuration:{0}, nowDuration:{1}", strDuration, this.nowDuration));
                menuView.SetVideoDuration((int)this.nowDuration);

            }, null);

            SelteRen.WebViewActionsUtil.GetWebViewCurrentVideoTime(nowWebView, strCurrentPlayTime =>
            {
                if (IsDestroyed)
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][GetVideoPlayTimeAndRenewDataToServer] isDestoryed return");
                    return;
                }

                float tempPlayTime = 0;
                if (!float.TryParse(strCurrentPlayTime, NumberStyles.Any, CultureInfo.InvariantCulture, out tempPlayTime))
                {
                    Debug.LogError("[PDSContentWindowWebPageMenuController][GetVideoPlayTimeAndRenewDataToServer] TryParse faill strCurrentPlayTime:" + strCurrentPlayTime);
                    tempPlayTime = this.nowPlayTime;
                }
                this.nowPlayTime = tempPlayTime;
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][GetVideoPlayTimeAndRenewDataToServer] after get video time, string:{0} nowPlayTime:{1}", strCurrentPlayTime, nowPlayTime));

                RenewUrlDataUpdateVideoInfo(nowWebView);
            },
            () =>
            {
                if (IsDestroyed)
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][GetVideoPlayTimeAndRenewDataToServer] callback fail isDestoryed return");
                    return;
                }
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][GetVideoPlayTimeAndRenewDataToServer] fail to get video time, nowPlayTime:{0}", nowPlayTime));
                RenewUrlDataUpdateVideoInfo(nowWebView );
            });
        }

        /// <summary>
        /// Uploads the sharer's video state and then reapplies play state and volume locally.
        /// Without IsPublished no guid exists yet, so nothing is uploaded.
        /// </summary>
        void RenewUrlDataUpdateVideoInfo(SelteRen.WebView nowWebView)
        {
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][RenewUrlDataUpdateVideoInfo] nowPlayTime:{0}", nowPlayTime));
            if (!IsPublished)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][RenewUrlDataUpdateVideoInfo] IsPublished false the guid does not generate, return");
                return;
            }

            WebViewContentHandler.WebViewData urlData = new SelteRen.WebViewContentHandler.WebViewData(nowWebView.GetNowUrl());
            urlData.Url = nowWebView.GetNowUrl();
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][RenewUrlDataUpdateVideoInfo] nowPlayTime{0}, url:{1}", nowPlayTime, SyncStringUtils.GetHideString(urlData.Url)));
            urlData.DoParse(nowWebView.GetAllActionsHandlers());
            // onlyVolume is false, so the start timestamp is recomputed from nowPlayTime.
            RenewVideoInfoAndSendToServer(nowWebView, false);
            UpdateVideoPlayingStatus();
        }

        /// <summary>
        /// Builds the video extra data and uploads it, publishing on success through
        /// RenewVideoInfoAndSendToServerCallback. Unless onlyVolume is set, the start time is
        /// recomputed as now minus the play position: now = 90,000 ms with position 30 s gives
        /// 60,000.
        /// </summary>
        void RenewVideoInfoAndSendToServer(SelteRen.WebView nowWebView, bool onlyVolume = false, Action<SelteRen.WebView, string> errorCallback = null)
        {
            if (!onlyVolume)
            {
                long unixTimestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                nowVideoStartTime = unixTimestamp - (long)(nowPlayTime * 1000);
            }
            PDSContentWindowWebPageExtraData tempExtraData = new PDSContentWindowWebPageExtraData();
            string mID = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            tempExtraData.window = mID + nowWebpageIdx;
            tempExtraData.token = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            tempExtraData.useAgora = useAgora;
            tempExtraData.isPlay = nowIsPlay;
            // The field named duration carries the play position;
            // UpdateWebViewVideoStatusByExtraData reads it back into nowPlayTime on receivers.
            tempExtraData.duration = nowPlayTime;
            tempExtraData.videoStartTime = nowVideoStartTime;
            tempExtraData.enableEncryption = PDSSettingsUtils.GetEncryptWhileSharing();
            Debug.Log(string.Format("PDSContentWindowWebPageMenuController::RenewVideoInfoAndSendToServer nowPlayTime: {0}, startTime:{1}", nowPlayTime, tempExtraData.videoStartTime));

            SendDataToServerWithExtraData(nowWebView, tempExtraData, RenewVideoInfoAndSendToServerCallback, errorCallback);
        }

        /// <summary>
        /// Sets play or pause on the active tab and then seeks by the shared start timestamp. The
        /// last argument is true on receivers.
        /// </summary>
        void UpdateVideoStatusByJSCommands()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::UpdateVideoStatusByJSCommands]");

            SelteRen.WebViewActionsUtil.SetWebViewVideoPlayOrPause(activeWebViewHandler.GetActiveWebView(), nowIsPlay, !isSelfPublished);
            SeekByNowTimestamp(nowVideoStartTime);
        }

        /// <summary>
        /// Volume rules, in priority order: nothing happens when there is no active tab or it is
        /// not a video page; inside a 360 video the volume is 0; otherwise the subregion rule and
        /// then the private-talk rule are applied. With volume 50, the same subregion and a private
        /// talk running, the page gets 5.
        /// </summary>
        void UpdateVideoVolumeByJSCommands()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::UpdateVideoVolumeByJSCommands]");
            if (IsDestroyed)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController::UpdateVideoVolumeByJSCommands] IsDestroyed return");
                return;
            }
            WebView tempActiveWebView = activeWebViewHandler.GetActiveWebView();
            if (tempActiveWebView == null)
            {
                return;
            }
            else if (!WebViewActionsUtil.IsVideoUrl(tempActiveWebView, tempActiveWebView.GetNowUrl()))
            {
                return;
            }

            if (isEnter360Video)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][UpdateVideoVolumeByJSCommands] isEnter360Video true, set volume to 0");
                WebViewActionsUtil.SetWebViewVideoVolume(tempActiveWebView, 0);
                return;
            }

            // The subregion result is computed once and shared by both rules, so the second rule
            // can override the first only within the same subregion.
            bool isSameSubregion = IsUserAndWebpageAreInSameRegion();
            CheckVideoVolumeMuteBySubregion(tempActiveWebView, isSameSubregion);
            AdjustVideoVolumeByPrivateTalkStatus(tempActiveWebView, isSameSubregion);
        }

        #endregion

        #region btns action

        /// <summary>
        /// Goes back one page. A popup tab already at its first history entry is closed if it shows
        /// a video and otherwise left unchanged. After going back on the sharer, leaving a video
        /// with no earlier url stops sharing; otherwise capture is renewed if it is not running.
        /// </summary>
        public void OnPrevPageClick()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnPrevPageClick]");
            var activeWebview = activeWebViewHandler.GetActiveWebView();
            var isPreVideoUrl = WebViewActionsUtil.IsVideoUrl(activeWebview, activeWebview.GetNowUrl());
            if (isPreVideoUrl)
            {
                // Zoom is reset before leaving a video page, while the active tab still shows it.
                activeWebViewHandler.ResetZoom(false);
            }

            // The root browser never takes this branch, so it keeps going back even at its first
            // entry.
            if (activeWebview.GetNowHistoryIdx() == 0 && activeWebview != rootWebView)
            {
                if (isPreVideoUrl)
                {
                    // Destroying the popup's object leads to OnPopupDestoryed, which removes the
                    // tab and activates another.
                    Destroy(activeWebview.gameObject);
                }
                return;
            }

            var backUrl = activeWebview.GoBack();
            Debug.Log("[PDSContentWindowWebPageMenuController::OnPrevPageClick] backUrl:" + backUrl);
            rootActionsController.SetColliderOn(true);
            IsFocus = true;

            if (CheckNeedStopSharingWhenReachVideoEnd(isPreVideoUrl, backUrl))
            {
                return;
            }

            if (!capture.IsStarted()) // may fail first time, so recapture
            {
                RenewDataByCurrentActiveWebView();
            }
        }

        /// <summary>
        /// Resets play data for the active tab and re-syncs it, on the sharer only. A non-video
        /// page restarts capture and uploads its url with a broadcast. A video page is marked
        /// playing and has its current time queried and uploaded.
        /// </summary>
        public void RenewDataByCurrentActiveWebView()
        {
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::RenewDataByCurrentActiveWebView] isSelfPublished:{0}", isSelfPublished));
            if (!isSelfPublished)
            {
                return;
            }

            ResetVideoUI();

            nowPlayTime = 0;
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::RenewDataByCurrentActiveWebView] nowPlayTime:{0}", nowPlayTime));
            nowIsPlay = false;
            var activeWebview = activeWebViewHandler.GetActiveWebView();

            // The active tab's url decides the path, after play time and state have been cleared.
            if (!WebViewActionsUtil.IsVideoUrl(activeWebview, activeWebview.GetNowUrl()))
            {
                menuView.SetBtnsToNormalMode();
                statusBarWebPageCtrlView.SetBtnsToNormalMode();

                ResetCaptureByCaptureType(activeWebview);
                UpdateUrlAndAgoraToServer(activeWebview);
            }
            else
            {
                menuView.SetBtnsToVideoMode(false);
                statusBarWebPageCtrlView.SetBtnsToVideoMode();
                nowIsPlay = true;
                GetVideoPlayTimeAndRenewDataToServer(activeWebview);
            }
            rootActionsController.SetColliderOn(true);
            IsFocus = true;
        }

        /// <summary>
        /// Puts the video controls back to a stopped state at 0:00 with no known length.
        /// </summary>
        void ResetVideoUI()
        {
            menuView.ShowPlayBtn(true);
            menuView.SetVideoPlayTime(0);
            menuView.SetVideoDuration(0);
        }

        /// <summary>
        /// Returns true, after stopping sharing, only when the window is published, the page left
        /// was a video and going back produced no url. Cast screens are released one by one; if
        /// nothing is cast, the status bar unpublish is clicked instead. In every other case it
        /// returns false and changes nothing.
        /// </summary>
        bool CheckNeedStopSharingWhenReachVideoEnd(bool isPreVideoUrl, string backUrl)
        {
            if (!IsPublished)
            {
                return false;
            }

            if (!isPreVideoUrl)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(backUrl))
            {
                return false;
            }

            // stop publish and bigscreen castings
            List<int> bigscreenCastingIndice = GetCastingToBigScreenIndice();
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::OnPrevPageClick] isPreVideoUrl:{0}, backUrl is null, cast count:{1} stop sharing", isPreVideoUrl, bigscreenCastingIndice.Count));
            if (bigscreenCastingIndice.Count > 0)
            {
                for (int i = 0; i < bigscreenCastingIndice.Count; ++i)
                {
                    UnCastToScreen(bigscreenCastingIndice[i]);
                    statusBarWebPageCtrlView.UnCastToScreenBtnToNormal(bigscreenCastingIndice[i]);
                }
            }
            else
            {
                // Status bar unpublish is driven through both the controller and its view, so the
                // button and the publish state stay in step.
                statusBarWebPageCtrl.OnUnPublishBtnClick();
                statusBarWebPageCtrlView.OnUnPublishBtnClick();
                statusBarWebPageCtrlView.SwitchToPublishBtn();
            }
            return true;

        }
        /// <summary>
        /// Moving forward clears the play position, so a later upload starts the new page at 0.
        /// </summary>
        public void OnNextPageClick()
        {
            nowPlayTime = 0;
            activeWebViewHandler.GetActiveWebView().GoForward();
            rootActionsController.SetColliderOn(true);
            IsFocus = true;
        }

        /// <summary>
        /// A video page is reloaded by setting its current url again instead of Reload; other pages
        /// use Reload. In both cases the play position resets to 0.
        /// </summary>
        public void OnReloadClick()
        {
            nowPlayTime = 0;
            var activeWebview = activeWebViewHandler.GetActiveWebView();
            if (WebViewActionsUtil.IsVideoUrl(activeWebview, activeWebview.GetNowUrl()))
            {
                activeWebview.SetUrl(activeWebview.GetNowUrl(), true);
            }
            else
            {
                activeWebview.Reload();
            }
            IsFocus = true;
        }

        /// <summary>
        /// Switches the active tab between the mobile and desktop user agent; on Windows player and
        /// editor builds it does nothing. The blank page loads first, and the current url is loaded
        /// again after it, so the new agent is sent.
        /// </summary>
        public void OnMobileViewClick()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnMobileViewClick]");
            if (Application.platform == RuntimePlatform.WindowsPlayer
                || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return;
            }

            SelteRen.WebView nowActiveWebView = activeWebViewHandler.GetActiveWebView();
            nowActiveWebView.SetUserAgent(!SelteRen.WebView.IsMobileView);
            nowActiveWebView.SetUrl(SelteRen.WebView.blankURL, true, isLoaded =>
            {
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::OnMobileViewClick] on set url success isLoaded:{0}", isLoaded));
                nowActiveWebView.SetUrl(nowActiveWebView.GetNowUrl());
            });
            IsFocus = true;
        }

        /// <summary>
        /// The static mobile-view event refreshes the view buttons in every window.
        /// </summary>
        void OnMobileViewChanged(object sender, bool nowIsMobileView)
        {
            menuView.UpdateDesktopMobileViewBtnStatus(false);
        }

        /// <summary>
        /// Toggles a bookmark for the active tab's current url, using the url as the title when the
        /// page has none. The reminder shown tells whether it was added or removed.
        /// </summary>
        public void OnBookmarkClick()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnBookmarkClick]");

            var activeWebview = activeWebViewHandler.GetActiveWebView();
            string tempWebAddr = activeWebview.GetNowUrl();
            string tempWebTitle = activeWebview.CurrentTitle;
            if (string.IsNullOrEmpty(tempWebTitle))
            {
                tempWebTitle = tempWebAddr;
            }

            if (!VRMeetingWebViewBookmarkManager.instance.IsBookmarkExist(tempWebAddr))
            {
                Debug.Log("[PDSContentWindowWebPageMenuController::OnBookmarkClick] bookmark exist, add it");
                VRMeetingWebViewBookmarkManager.instance.AddBookmark(tempWebTitle, tempWebAddr);
                menuView.SetBookmarkButtonActive(true);
                menuView.SetBookmarkButtonClicked();
                menuView.ShowRemaind(PDSContentWindowWebPageMenuView.RemaindType.Bookmark, PDSContentWindowWebPageMenuView.MessageType.Add);
            }
            else
            {
                Debug.Log("[PDSContentWindowWebPageMenuController::OnBookmarkClick] bookmark not exist, remove it");
                VRMeetingWebViewBookmarkManager.instance.RemoveBookmark(tempWebTitle, tempWebAddr);
                menuView.SetBookmarkButtonActive(true);
                menuView.ShowRemaind(PDSContentWindowWebPageMenuView.RemaindType.Bookmark, PDSContentWindowWebPageMenuView.MessageType.Remove);
            }
        }

        /// <summary>
        /// Toggles the active page in the music playlist, but only for urls that
        /// YoutubeWebViewActionHandler.IsYouTubeVideoPath accepts; any other url shows an alert
        /// reminder instead.
        /// </summary>
        public void OnPlaylistBtnClick()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnPlaylistBtnClick]");
            var activeWebview = activeWebViewHandler.GetActiveWebView();
            string tempWebAddr = activeWebview.GetNowUrl();
            string tempWebTitle = activeWebview.CurrentTitle;
            if (string.IsNullOrEmpty(tempWebTitle))
            {
                tempWebTitle = tempWebAddr;
            }

            if (!YoutubeWebViewActionHandler.IsYouTubeVideoPath(tempWebAddr))
            {
                Debug.LogWarning("[PDSContentWindowWebPageMenuController::OnPlaylistBtnClick] Isn't YouTubeVideoPath return");
                menuView.ShowRemaind(PDSContentWindowWebPageMenuView.RemaindType.Music, PDSContentWindowWebPageMenuView.MessageType.Alert);
                return;
            }

            if (!LofiMusicPlayerDataCenter.instance.IsMusicExist(tempWebAddr))
            {
                Debug.Log("[PDSContentWindowWebPageMenuController::OnPlaylistBtnClick] playlist exist, add it");

                LofiMusicPlayerDataCenter.instance.AddToPlaylist(new Music() { title = tempWebTitle, url = tempWebAddr });
                menuView.SetPlaylistButtonActive(true);
                menuView.SetPlaylistButtonClicked();
                menuView.ShowRemaind(PDSContentWindowWebPageMenuView.RemaindType.Music, PDSContentWindowWebPageMenuView.MessageType.Add);
            }
            else
            {
                Debug.Log("[PDSContentWindowWebPageMenuController::OnPlaylistBtnClick] playlist not exist, remove it");
                LofiMusicPlayerDataCenter.instance.RemoveToPlaylist(tempWebAddr);
                menuView.SetPlaylistButtonActive(true);
                menuView.ShowRemaind(PDSContentWindowWebPageMenuView.RemaindType.Music, PDSContentWindowWebPageMenuView.MessageType.Remove);
            }
        }

        /// <summary>
        /// Keyword clicks are only logged; the search bar handles them itself.
        /// </summary>
        private void OnKeywordClicked(object nowObject, EventArgs args)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnKeywordClicked]");
        }
        /// <summary>
        /// Loads a search result into the active tab. The sharer's capture reset and upload run
        /// before SetUrl, so they use the url the tab shows at that moment. A null result changes
        /// no page and only focuses the window.
        /// </summary>
        public void OnSearchBtnClicked(object nowObject, SelteRen.WebViewContentHandler.WebViewData nowUrlData)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnSearchBtnClicked]");

            var activeWebview = activeWebViewHandler.GetActiveWebView();
            if (isSelfPublished)
            {
                ResetCaptureByCaptureType(activeWebview); // may fail first time, so recapture
                UpdateUrlAndAgoraToServer(activeWebview);
            }

            if (nowUrlData != null)
            {
                activeWebview.SetUrl(nowUrlData.Url);
                SearchBarShow(false);

                // An open bookmark menu is closed by toggling it.
                if (statusBarWebPageCtrlView.IsBookmarkMenuEnable)
                {
                    OnBookmarkMenuShowHideBtnClick();
                }
            }
            IsFocus = true;
        }

        /// <summary>
        /// Loads a url into the active tab once it is initialized; the coroutine waits for that.
        /// </summary>
        public void SetURL(string url)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::SetURL]");
            SelteRen.WebView nowActiveWebView = activeWebViewHandler.GetActiveWebView();
            if (nowActiveWebView == null)
            {
                Debug.LogError("[PDSContentWindowWebPageMenuController::SetURL]: error, nowActiveWebView == null");
            }

            Debug.Log("[PDSContentWindowWebPageMenuController::SetURL]: WaitToSetURL");
            StartCoroutine(WaitToSetURL(nowActiveWebView, url));
        }

        /// <summary>
        /// Waits one frame at a time until the browser is initialized. Then it renews the sharer's
        /// capture and upload, loads the url, hides the search bar and toggles the bookmark menu.
        /// </summary>
        IEnumerator WaitToSetURL(SelteRen.WebView nowActiveWebView, string url)
        {
            while (!nowActiveWebView.IsInitialized())
            {
                yield return null;
            }

            Debug.Log("[PDSContentWindowWebPageMenuController::SetURL]: " + url);
            if (isSelfPublished)
            {
                ResetCaptureByCaptureType(nowActiveWebView);
                UpdateUrlAndAgoraToServer(nowActiveWebView);
            }

            nowActiveWebView.SetUrl(url);
            SearchBarShow(false);
            OnBookmarkMenuShowHideBtnClick();
        }

        void OnSearchKeyboardClosed(object nowObject, EventArgs args)
        {
            SearchBarShow(false);
        }

        /// <summary>
        /// Toggles the bookmark menu. When the menu closes, the page collider comes back, and a tab
        /// still on the loading page is sent to the default search url. When the menu opens, the
        /// collider is turned off so clicks reach the menu and not the page.
        /// </summary>
        public void OnBookmarkMenuShowHideBtnClick()
        {
            statusBarWebPageCtrlView.ToggleBookmarkMenu();
            if (!statusBarWebPageCtrlView.IsBookmarkMenuEnable) //setting disable is open menu
            {
                rootActionsController.SetMeshColliderEnable(true);
            }
            else
            {
                rootActionsController.SetMeshColliderEnable(false);
                return;
            }

            if (activeWebViewHandler.GetActiveWebView() != null)
            {
                if (WebViewSettings.IsLoadingPageUrl(activeWebViewHandler.GetActiveWebView().CurrentSetUrl))
                {
                    string searchUrl = WebViewSettings.GetDefaultSearchUrl();
                    activeWebViewHandler.GetActiveWebView().SetUrl(searchUrl);
                }
            }
        }

        /// <summary>
        /// The search bar here is the keyboard spawner component; disabling the component hides it.
        /// </summary>
        void SearchBarShow(bool isShow)
        {
            webpageKeyboardSpawner.enabled = isShow;
        }

        /// <summary>
        /// Toggles the playlist menu and hides the title bar while it is open. On a page that
        /// CheckIsYoutube accepts but IsYouTubeVideoPath rejects, a hint is shown and the url text
        /// returns after 2 s; otherwise the url text is refreshed now.
        /// </summary>
        public void OnPlaylistMenuShowHideBtnClick()
        {
            isPlaylistMenuEnable = !isPlaylistMenuEnable;
            menuView.SetPlaylistMenuButtonEnable(isPlaylistMenuEnable);
            activeWebViewHandler.ShowTitleBar(!isPlaylistMenuEnable);

            string url = "";
            var activeWebview = activeWebViewHandler.GetActiveWebView();
            if (activeWebview != null)
            {
                url = activeWebview.CurrentSetUrl;
            }

            if (!YoutubeWebViewActionHandler.IsYouTubeVideoPath(url) &&
                YoutubeWebViewActionHandler.CheckIsYoutube(url))
            {
                menuView.ShowPlaylistBtnHint();
                activeWebViewHandler.UpdateUrlTextByTime(2.0f);
            }
            else
            {
                activeWebViewHandler.UpdateUrlText();
            }
        }

        /// <summary>
        /// Opens the shared in-room keyboard in non-private mode without its own text field, so
        /// typing goes into the page.
        /// </summary>
        public void OnKeyboardBtnClicked()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnKeyboardBtnClicked]");
            MultiKeyboardTransHandler.Reset();

            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            webpageKeyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputTextFieldVisible(false);
        }

        public void OnZoomInBtnClicked()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnZoomInBtnClicked]");
            activeWebViewHandler.ZoomIn();
        }

        public void OnZoomOutBtnClicked()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnZoomOutBtnClicked]");
            activeWebViewHandler.ZoomOut();
        }

        /// <summary>
        /// Reads the slider, which runs from 0 to 100. A value of 0 counts as mute and any other
        /// value as unmute, and the result is then applied through the volume rules.
        /// </summary>
        public void OnVolumeChanged()
        {
            //Volume 0-100
            nowVolume = (int)menuView.GetAudioVolume();
            if (nowVolume == 0)
            {
                isMute = true;
                menuView.SetMute(true);
            }
            else
            {
                isMute = false;
                menuView.SetMute(false);
            }

            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::OnVolumeChanged] nowVolume:{0}", nowVolume));

            UpdateVideoVolumeByJSCommands();
        }

        public void OnVolumeBarPressUp(CommonComponent.Hand hand, CommonComponent.InputInfo info)
        {
        }

        /// <summary>
        /// Toggles mute; isMute flips at once. Muting asks the page for its current volume, keeps
        /// it for restoring, and sets the slider to 0. Unmuting sets the slider back to the kept
        /// value.
        /// </summary>
        public void OnAudioBtnClicked()
        {
            SelteRen.WebView nowActiveWebView = activeWebViewHandler.GetActiveWebView();
            isMute = !isMute;
            if (isMute)
            {
                SelteRen.WebViewActionsUtil.GetWebViewVideoVolume(nowActiveWebView, volume =>
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController::OnAudioBtnClicked] GetWebViewVideoVolume nowVolume:" + volume);
                    if (!string.IsNullOrEmpty(volume))
                    {
                        // When parsing fails, the out parameter becomes 0, so a later unmute
                        // restores 0.
                        int.TryParse(volume, NumberStyles.Any, CultureInfo.InvariantCulture, out muteBeforeVolume);
                    }
                    else
                    {
                        // If the page returns no volume, the slider's last value is kept for
                        // restoring.
                        muteBeforeVolume = nowVolume;
                    }
                    menuView.SetAudioVolume(0);
                }, null);
            }
            else
            {
                menuView.SetAudioVolume(muteBeforeVolume);
            }
        }

        /// <summary>
        /// Local play and pause act on the active tab only; the sharer's upload happens through the
        /// play-status callback.
        /// </summary>
        public void OnPlayClicked()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnPlayClicked]");
            menuView.ShowPlayBtn(false);
            SelteRen.WebViewActionsUtil.SetWebViewVideoPlayOrPause(activeWebViewHandler.GetActiveWebView(), true, false);
        }

        public void OnPauseClicked()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnPauseClicked]");
            menuView.ShowPlayBtn(true);
            SelteRen.WebViewActionsUtil.SetWebViewVideoPlayOrPause(activeWebViewHandler.GetActiveWebView(), false, false);
        }

        /// <summary>
        /// Slider value callback: it seeks only while the user holds the bar, so programmatic
        /// slider updates do not seek.
        /// </summary>
        public void OnPlayTimeChanged()
        {
            if (!isPlayTimeBarPressDown)
            {
                return;
            }

            SeekByUITime();
        }

        /// <summary>
        /// Play-time reports from the page update the position and the slider, except while the
        /// user drags the bar or when the value is exactly 0.
        /// </summary>
        private void OnPlayTimeChanged(object sender, float playTime)
        {
            if (isPlayTimeBarPressDown)
            {
                return;
            }
            if (0 == playTime) //ex: stop and play again in the sender, it will detect zero because of webview gameobject has been destroy 
            {
                Debug.Log("PDSContentWindowWebPageMenuController::OnPlayTimeChanged ignore playTime excatly equal to 0");
                return;
            }

            nowPlayTime = playTime;
            Debug.Log(string.Format("PDSContentWindowWebPageMenuController::OnPlayTimeChanged nowPlayTime: {0}", nowPlayTime));
            menuView.SetVideoPlayTime((int)nowPlayTime);
        }

        public void OnPlayTimeBarPressDown(CommonComponent.Hand hand, CommonComponent.InputInfo info)
        {
            isPlayTimeBarPressDown = true;
        }

        public void OnPlayTimeBarPress(CommonComponent.Hand hand, CommonComponent.InputInfo info)
        {
        }

        /// <summary>
        /// Seeks to the released position, then keeps the pressed flag for one more second so page
        /// reports cannot move the slider back, and uploads after that delay.
        /// </summary>
        public void OnPlayTimeBarPressUp(CommonComponent.Hand hand)
        {
            SeekByUITime();
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::OnPlayTimeBarPressUp] nowPlayTime:{0}", nowPlayTime));
            StartCoroutine(AfterOneSecondToResetPressDown());
        }

        IEnumerator AfterOneSecondToResetPressDown()
        {
            yield return new WaitForSeconds(1);

            // The upload after the delay recomputes the start timestamp from the position just
            // sought.
            this.isPlayTimeBarPressDown = false;
            SelteRen.WebView nowActiveWebView = activeWebViewHandler.GetActiveWebView();
            RenewVideoInfoAndSendToServer(nowActiveWebView);
        }


        /// <summary>
        /// Uses the slider position as the new play position, then makes the active tab play and
        /// seek to it.
        /// </summary>
        void SeekByUITime()
        {
            nowPlayTime = menuView.GetVideoPlayTime();
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::SeekByUITime] nowPlayTime:{0}", nowPlayTime));

            SelteRen.WebView nowActiveWebView = activeWebViewHandler.GetActiveWebView();
            SelteRen.WebViewActionsUtil.SetWebViewVideoPlayOrPause(nowActiveWebView, true, false);
            SelteRen.WebViewActionsUtil.SetWebViewVideoPlayTime(nowActiveWebView, nowPlayTime);
        }

        /// <summary>
        /// Loads the chosen bookmark into the active tab, closes the bookmark menu, turns the page
        /// collider back on and allows input fields to pop up the keyboard again.
        /// </summary>
        void OnEachBookmarkClicked(SelteRen.WebViewContentHandler.WebViewData bookmarkData)
        {
            Debug.Log("PDSContentWindowWebPageMenuController::OnEachBookmarkClicked");
            if (activeWebViewHandler.GetActiveWebView() != null)
            {
                activeWebViewHandler.GetActiveWebView().SetUrl(bookmarkData.Url, true, isLoaded =>
                {
                    if (isLoaded)
                    {
                        activeWebViewHandler.ResetZoom(false);
                        activeWebViewHandler.UpdateUrlText();
                    }
                });
            }

            statusBarWebPageCtrlView.SetBookmarkMenuEnable(false);
            if (null != rootActionsController)
            {
                rootActionsController.SetMeshColliderEnable(true);
            }

            WebViewKeyboardSpawnerImpl.EnablePopupKeyboardByInputField = true;
        }

        /// <summary>
        /// Loads a playlist entry and closes the playlist menu. The hint stays for at least 2 s
        /// from the click: if loading takes 0.5 s, the url text appears after the remaining 1.5 s;
        /// if loading takes 3 s, it appears as soon as loading ends.
        /// </summary>
        private void OnEachPlaylistClicked(Music musicData)
        {
            Debug.Log("PDSContentWindowWebPageMenuController::OnEachPlaylistClicked");

            const float showHintPeriodSecs = 2.0f;

            if (activeWebViewHandler.GetActiveWebView() != null)
            {
                //SetUrl hide original hint
                activeWebViewHandler.SetDisableUpdateUrlText(true);

                float clickTime = Time.realtimeSinceStartup;
                activeWebViewHandler.GetActiveWebView().SetUrl(musicData.url, true, isLoaded =>
                {
                    if (!isLoaded)
                    {
                        return;
                    }
                    activeWebViewHandler.ResetZoom(false);

                    float diffTime = Time.realtimeSinceStartup - clickTime;
                    Debug.Log(string.Format("PDSContentWindowWebPageMenuController::OnEachPlaylistClicked diffTime {0}", diffTime));

                    if (diffTime >= showHintPeriodSecs)
                    {
                        Debug.Log("[PDSContentWindowWebPageMenuController::OnEachPlaylistClicked] UpdateUrlText");
                        activeWebViewHandler.SetDisableUpdateUrlText(false);
                        activeWebViewHandler.UpdateUrlText();
                        return;
                    }

                    float remainTime = showHintPeriodSecs - diffTime;
                    Debug.Log(string.Format("PDSContentWindowWebPageMenuController::OnEachPlaylistClicked remainTime {0}", remainTime));

                    activeWebViewHandler.UpdateUrlTextByTime(remainTime);
                });
            }

            //Always close playlist page

            isPlaylistMenuEnable = false;
            activeWebViewHandler.ShowTitleBar(!isPlaylistMenuEnable);
            menuView.SetPlaylistMenuButtonEnable(isPlaylistMenuEnable);

            WebViewKeyboardSpawnerImpl.EnablePopupKeyboardByInputField = !isPlaylistMenuEnable;

            //Hint
            menuView.ShowPlaylistBtnHint();
        }

        #endregion

        /// <summary>
        /// Applies published data from the server to this window. It restores the pose and parses
        /// the page and extra JSON. A creator reopening their own window republishes it; other
        /// clients start a frame receiver for a non-video page or load and sync a video page; the
        /// owner only updates telemetry categories. Missing data closes the window.
        /// </summary>
        public override void SetupPublishedContentWindowData(PublishedContentWindowData inData)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]");
            base.SetupPublishedContentWindowData(inData);

            // A null argument is used after unpublishing to clear the base data; only the base
            // call runs.
            if (inData == null)
            {
                return;
            }

            // Data can arrive after teardown has started, and then nothing is applied.
            if (IsDestroyed)
            {
                return;
            }
            statusBarWebPageCtrl = (PDSStatusBarForWebPageController)statusBar;
            statusBarWebPageCtrlView = (PDSStatusBarForWebPageWindowView)statusBar.StatusBarView;

            transform.position = new Vector3(inData.posX, inData.posY, inData.posZ);
            transform.rotation = Quaternion.Euler(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
            transform.localScale = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);

            // The page data and extra data are JSON strings written by
            // UpdatePublishedContentWindowData on the sharer.
            WebViewContentHandler.SerialWebPageData tempFileData = JsonUtility.FromJson<WebViewContentHandler.SerialWebPageData>(inData.genericData);
            if (tempFileData != null)
            {
                Debug.Log("[UpdateWebpageData][PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData] tempFileData: " + SyncStringUtils.GetHideString(tempFileData.ToString()));
            }

            nowWebPageExtraData = JsonUtility.FromJson<PDSContentWindowWebPageExtraData>(inData.extraData);
            if (nowWebPageExtraData != null)
            {
                Debug.Log("[UpdateWebpageData][PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData] duration: " + nowWebPageExtraData.duration + ", startTime:" + nowWebPageExtraData.videoStartTime);
            }

            bool isOwner = false;

            // isOwner means the signed-in account is the creator of the current room, which is not
            // always the window's owner.
            if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                isOwner = true;
            }

            Debug.Log("[UpdateWebpageData][PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData] isPublishedByRoomCreator: " + myPublishedContentWindowData.isPublishedByRoomCreator + ", IsRoomOwner:" + isOwner);
            if (myPublishedContentWindowData.isPublishedByRoomCreator && isOwner)
            {
                // The creator path runs only once, while no browser exists; later updates for that
                // window do nothing here.
                if (rootWebviewObj == null)
                {
                    if (tempFileData != null && nowWebPageExtraData != null)
                    {
                        InitOpenWhenOwner(tempFileData.url, nowWebPageExtraData.window);
                        return;
                    }
                    Debug.LogError("[UpdateWebpageData][PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData] tempFileData is null");
                }
                return;
            }
            else
            {
                if (tempFileData != null && nowWebPageExtraData != null)
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData] Found data, try to load and show it");

                    bool isWebViewContentChanged = false;

                    // The flag becomes true when the incoming url equals the previous one; on the
                    // first receive it stays false. The video branch below reloads only while it
                    // is false.
                    if (clientUrlData != null)
                    {
                        isWebViewContentChanged = tempFileData.url.Equals(this.clientUrlData.Url);
                    }

                    clientUrlData = new WebViewContentHandler.WebViewData(tempFileData);

                    Debug.Log("[PDSContentWindowWebPageMenuController::SetupPublishedContentWindowData] inData.ownerId: " + inData.ownerId + ", myid: " + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                    Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::SetupPublishedContentWindowData] urlData:{0}", clientUrlData));
                    // A different ownerId means this client receives the window; the same id means
                    // this client shared it.
                    if (inData.ownerId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id) //receive
                    {
                        Debug.Log("[PDSContentWindowWebPageMenuController::SetupPublishedContentWindowData] window: " + nowWebPageExtraData.window + ", token:" + nowWebPageExtraData.token + ", guid:" + inData.guid);
                        activeWebViewHandler.SetIsPublish(IsPublished);
                        InitRootWebViewObj();

                        bool isVideoUrl = WebViewActionsUtil.IsVideoUrl(rootWebView, clientUrlData);
                        // Only frame-streamed pages offer the receiver refresh button, which calls
                        // RefreshReceiver.
                        isSupportRefresh = !isVideoUrl;
                        if (!isVideoUrl)
                        {
                            menuView.ShowNotSupportYoutubeChina(false);
                            useAgora = nowWebPageExtraData.useAgora;
                            // The stream name comes from the extra data and the token from the
                            // published guid, matching what the sharer passed to StartCapture.
                            StarteReceiver(nowWebPageExtraData.window, myPublishedContentWindowData.guid, nowWebPageExtraData.useAgora, nowWebPageExtraData.enableEncryption);
                            menuView.SetBtnsToNormalMode();
                            statusBarWebPageCtrlView.SetTitleText(" ");
                            statusBarWebPageCtrlView.ShowReceiverRefreshBtn();
                            EventBus.TriggerEvent(new PDSWebPageTitleChangeInformMirrorEvent(gameObject.GetInstanceID(), ""));
                        }
                        else
                        {
                            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::SetupPublishedContentWindowData]" +
                                                                        "tempExtraData: isPlay: {0}, videoStartTime: {1}, duration: {2}",
                                                                        nowWebPageExtraData.isPlay, nowWebPageExtraData.videoStartTime, nowWebPageExtraData.duration));
                            statusBarWebPageCtrlView.HideReceiverRefreshBtn();
                            UpdateWebViewVideoStatusByExtraData(nowWebPageExtraData);
                            //NotSupportDisplay
                            bool isChinaRegion = VRMeetingDataManager.instance.IsChinaRegion();
                            Debug.Log("[PDSContentWindowWebPageMenuController::SetupPublishedContentWindowData] isChinaRegion: " + isChinaRegion);
                            // In the China region a notice is shown instead of loading the video
                            // page.
                            if (isChinaRegion)
                            {
                                menuView.ShowNotSupportYoutubeChina(isChinaRegion);
                            }
                            else if (!isWebViewContentChanged)
                            {
                                // The frame renderer and its cursor sync stop before the video
                                // page is loaded locally.
                                webViewRenderer.StopGetTexture(false);
                                webViewRenderer.GetComponent<SelteRen.CursorPresenter>().SetStartSync(false);

                                // forceDisableFreedomMode true keeps the local page
                                // non-interactive and out of the tab list.
                                ShowWebViewObj(clientUrlData, true, isLoaded =>
                                {
                                    if (isLoaded)
                                    {
                                        UpdateVideoStatusByJSCommands();
                                        UpdateVideoVolumeByJSCommands();
                                    }

                                    // The collider layer is switched to "DraggableUi" whether or
                                    // not the page loaded.
                                    customWebViewColliderLayer = LayerMask.NameToLayer("DraggableUi");
                                    SetWebColliderLayer(customWebViewColliderLayer);
                                });
                            }
                            else
                            {
                                // With the same url, only play state, seek position and volume are
                                // applied again.
                                UpdateVideoStatusByJSCommands();
                                UpdateVideoVolumeByJSCommands();
                            }
                        }
                        statusBarWebPageCtrlView.SetOnlyTitleText();
                    }
                    else
                    {
                        Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: User is owner");

                        // On the owner, a switch between a video and a non-video page ends the
                        // current sharing telemetry and starts a new one. For example, if the last
                        // page was not a video and this one is, a WebNonVideo stop and a WebVideo
                        // start are sent.
                        bool needToChangeTelemetry = false;
                        TelemetryContentCategory currentContentCategory = TelemetryContentCategory.WebNonVideo;
                        if (WebViewActionsUtil.IsVideoUrl(rootWebView, clientUrlData))
                        {
                            currentContentCategory = TelemetryContentCategory.WebVideo;
                            Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: currentContentCategory: WebVideo");
                            if (!lastWebViewStreamMode)
                            {
                                needToChangeTelemetry = true;
                                Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: needToChangeTelemetry");
                            }
                        }
                        else
                        {
                            Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: currentContentCategory: WebNonVideo");
                            if (lastWebViewStreamMode)
                            {
                                needToChangeTelemetry = true;
                                Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: needToChangeTelemetry");
                            }
                        }

                        if (needToChangeTelemetry)
                        {
                            Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: ChangeTelemetry");

                            TelemetryContentCategory previousContentCategory = TelemetryContentCategory.WebNonVideo;
                            if (lastWebViewStreamMode)
                            {
                                previousContentCategory = TelemetryContentCategory.WebVideo;
                            }
                            TelemetrySharingTarget nowTarget = TelemetrySharingTarget.PublicPanel;
                            if (IsCastingToAnyBigScreen())
                            {
                                nowTarget = TelemetrySharingTarget.BigScreen;
                            }

                            Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: TelemetryEvent: " + nowTarget);
                            Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: TelemetryStopSharingContentEvent: " + previousContentCategory);
                            CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(previousContentCategory, FileType.Webpage, nowTarget, myPublishedContentWindowData.guid));
                            Debug.Log("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: TelemetryStartSharingContentEvent: " + currentContentCategory);
                            CommonComponent.EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(currentContentCategory, FileType.Webpage, nowTarget, myPublishedContentWindowData.guid));
                        }
                    }

                    // Stored for every non-creator update, so the next update can detect a switch.
                    lastWebViewStreamMode = WebViewActionsUtil.IsVideoUrl(rootWebView, clientUrlData);
                    Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData]: lastWebViewStreamMode = {0}", lastWebViewStreamMode));
                }
                else
                {
                    Debug.LogError("[PDSContentWindowWebPageMenuController][SetupPublishedContentWindowData] SingleFileData not found, close self");
                    Close();
                }
            }
        }

        /// <summary>
        /// Copies the received play state into local fields; the duration field holds the play
        /// position, not the length.
        /// </summary>
        void UpdateWebViewVideoStatusByExtraData(PDSContentWindowWebPageExtraData tempExtraData)
        {
            nowVideoStartTime = tempExtraData.videoStartTime;
            nowPlayTime = tempExtraData.duration;
            nowIsPlay = tempExtraData.isPlay;
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController::UpdateWebViewVideoStatusByExtraData] nowPlayTime:{0}", nowPlayTime));
        }

        /// <summary>
        /// Seeks the active tab to the seconds elapsed since the shared start time. A negative
        /// result, or a start time of 0, becomes 0. A result at or past a known length becomes
        /// length - 1: with now = 100,000, start = 40,000 and length 45 s, the raw 60 s becomes 44.
        /// </summary>
        void SeekByNowTimestamp(long videoStartTime)
        {
            long nowUnitTimeStamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            float tempSeekTo = (nowUnitTimeStamp - videoStartTime) / 1000f;
            if (tempSeekTo <= 0 || videoStartTime == 0)
            {
                tempSeekTo = 0.0f;
            }
            if (tempSeekTo >= nowDuration && nowDuration != 0)
            {
                tempSeekTo = nowDuration - 1;
            }
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][SeekByNowTimestamp] " +
                                                         "nowUnitTimeStamp:{0}, temapSeekTo:{1}, videoStartTime:{2}",
                                                         nowUnitTimeStamp, tempSeekTo, videoStartTime));
            SelteRen.WebViewActionsUtil.SetWebViewVideoPlayTime(activeWebViewHandler.GetActiveWebView(), tempSeekTo);
        }

        /// <summary>
        /// Publishes from this client. A non-video page is uploaded, and on success frame capture
        /// either starts or stays off depending on isNeedPushCapturingData. A video page goes
        /// through the streaming path instead. Errors restore the UI through PublishFail.
        /// </summary>
        public void PublishWebView(bool isNeedPushCapturingData)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][PublishWindow][Enter]");
            IsFocus = true;
            isSelfPublished = true;
            useAgora = true;
            isNeedToMoveToHmd = true;
            // Sharing turns off freedom mode on the root browser; UnPublishWebView and PublishFail
            // turn it back on.
            SelteRen.WebViewActionsUtil.SetWebViewToFreedomMode(rootWebView, false);

            SelteRen.WebView nowActiveWebView = activeWebViewHandler.GetActiveWebView();

            //Different publish action
            if (!WebViewActionsUtil.IsVideoUrl(nowActiveWebView, nowActiveWebView.GetNowUrl()))
            {
                PDSContentWindowWebPageExtraData tempExtraData = new PDSContentWindowWebPageExtraData();
                string mID = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                tempExtraData.window = mID + nowWebpageIdx;
                tempExtraData.token = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
                tempExtraData.useAgora = useAgora;
                tempExtraData.enableEncryption = PDSSettingsUtils.GetEncryptWhileSharing();

                if (isNeedPushCapturingData)
                {
                    SendDataToServerWithExtraData(nowActiveWebView, tempExtraData, StartCaptureAndSendMessageWhenPublished, PublishFail);
                }
                else
                {
                    SendDataToServerWithExtraData(nowActiveWebView, tempExtraData, StopCaptureSendMessageWhenPublished, PublishFail);
                }
                return;
            }

            PublishWebViewByStreamingMode();
        }

        /// <summary>
        /// Publishes a video page. With the blocker shown, it reads the current video time and
        /// reopens the url at that time through the action system. ToVideoModeAndPublish runs right
        /// away, not inside those callbacks, so the upload uses the nowPlayTime held at that
        /// moment.
        /// </summary>
        void PublishWebViewByStreamingMode()
        {
            uiView.SetBlockerActive(true);

            SelteRen.WebView nowWebView = activeWebViewHandler.GetActiveWebView();
            var nowUrlData = new SelteRen.WebViewContentHandler.WebViewData(nowWebView.CurrentSetUrl);

            // Urls handled by an action handler are timed through the handler; other sites are
            // timed through the native page.
            if (nowUrlData.IsHandledUrl(nowWebView.GetAllActionsHandlers()))
            {
                WebViewActionsUtil.GetWebViewCurrentVideoTime(nowWebView, strCurrentTime =>
                {
                    Debug.Log("PDSContentWindowWebPageMenuController::GetWebViewCurrentVideoTime yes currentTime:" + strCurrentTime);
                    float tempPlayTime = 0;
                    if (!float.TryParse(strCurrentTime, NumberStyles.Any, CultureInfo.InvariantCulture, out tempPlayTime))
                    {
                        Debug.LogError(string.Format("PDSContentWindowWebPageMenuController::GetWebViewCurrentVideoTime TryParse fail nowPlayTime:{0}", nowPlayTime));
                        // On the handled path a parse failure keeps the previous position; on the
                        // native path it falls back to 0.
                        tempPlayTime = nowPlayTime;
                    }
                    nowPlayTime = tempPlayTime;

                    OpenUrlByActionByPlayTime(nowWebView, nowPlayTime);
                },
                () =>
                {
                    Debug.Log("PDSContentWindowWebPageMenuController::GetWebViewCurrentVideoTime fail open start zero");
                    OpenUrlByActionByPlayTime(nowWebView, 0);
                });
            }
            else
            {
                WebViewActionsUtil.GetWebViewCurrentVideoTimeByNativeSite(nowWebView, strCurrentTime =>
                {
                    Debug.Log("PDSContentWindowWebPageMenuController::GetWebViewCurrentVideoTimeByNativeSite yes currentTime:" + strCurrentTime);
                    float tempPlayTime = 0;
                    if (!float.TryParse(strCurrentTime, NumberStyles.Any, CultureInfo.InvariantCulture, out tempPlayTime))
                    {
                        Debug.LogError(string.Format("PDSContentWindowWebPageMenuController::GetWebViewCurrentVideoTime TryParse fail nowPlayTime:{0}", nowPlayTime));
                        tempPlayTime = 0;
                    }

                    OpenUrlByActionByPlayTime(nowWebView, tempPlayTime);
                },
                () =>
                {
                    Debug.Log("PDSContentWindowWebPageMenuController::GetWebViewCurrentVideoTimeByNativeSite fail open start zero");
                    OpenUrlByActionByPlayTime(nowWebView, 0);
                });
            }

            ToVideoModeAndPublish(nowWebView);
        }

        private void ToVideoModeAndPublish(SelteRen.WebView nowWebView)
        {
            Debug.LogWarning("PDSContentWindowWebPageMenuController::ToVideoModeAndPublish");
            ToVideoModeAndRenewData(nowWebView, PublishFail);
        }

        /// <summary>
        /// Reopens the tab's current url through its action handler, starting at playTime, and
        /// records that time as the current position.
        /// </summary>
        void OpenUrlByActionByPlayTime(SelteRen.WebView nowWebView, float playTime)
        {
            Debug.Log(string.Format("PDSContentWindowWebPageMenuController OpenUrlByActionByPlayTime playTime: {0}", playTime));

            SelteRen.WebViewContentHandler.WebViewData nowViewData = new SelteRen.WebViewContentHandler.WebViewData(nowWebView.GetNowUrl());
            nowViewData.PlayTime = playTime;
            nowPlayTime = playTime;
            WebViewActionsUtil.OpenUrlByAction(nowWebView, nowViewData, null);
        }

        /// <summary>
        /// Single upload path to the server. It rejects an empty or blank current url through
        /// errorCallback, writes the page JSON and extra JSON into the published data, and starts
        /// the update with the blocker shown. Both callbacks do nothing once the window is
        /// destroyed.
        /// </summary>
        void SendDataToServerWithExtraData(SelteRen.WebView nowWebView, PDSContentWindowWebPageExtraData tempExtraData,
                                           System.Action<SelteRen.WebView, PDSContentWindowWebPageExtraData> callback = null,
                                           System.Action<SelteRen.WebView, string> errorCallback = null)
        {
            // A call made while an upload is in flight is dropped without calling either callback.
            if (isSendingDataToServer)
            {
                Debug.LogWarning("[PDSContentWindowWebPageMenuController::SendDataToServerWithExtraData] isSendingDataToServer return");
                return;
            }
            isSendingDataToServer = true;

            string nowUrl = nowWebView.GetNowUrl();
            if (string.IsNullOrEmpty(nowUrl) || nowUrl.Equals(SelteRen.WebView.blankURL))
            {
                isSendingDataToServer = false;
                uiView.SetBlockerActive(false);
                errorCallback?.Invoke(nowWebView, "url is null");
                Debug.LogWarning("[PDSContentWindowWebPageMenuController::SendDataToServerWithExtraData] now updated url: " + SyncStringUtils.GetHideString(nowUrl) + " is null, return");
                return;
            }

            var urlData = new SelteRen.WebViewContentHandler.WebViewData(nowUrl);

            Debug.Log("[PDSContentWindowWebPageMenuController][SendDataToServerWithExtraData] urlData: " + SyncStringUtils.GetHideString(urlData.Url));
            // The published record is created or updated here, before the request, so the guid and
            // data exist for the status bar upload.
            UpdatePublishedContentWindowData(JsonUtility.ToJson(urlData.ToSerialWebPageData()), JsonUtility.ToJson(tempExtraData));
            statusBarWebPageCtrl.UpdateDataToServer(() =>
            {
                if (IsDestroyed)
                {
                    return;
                }

                // The success callback runs before the blocker hides and before the flag clears,
                // so code inside it cannot start another upload yet.
                callback?.Invoke(nowWebView, tempExtraData);
                uiView.SetBlockerActive(false);
                isSendingDataToServer = false;
            },
            inErr =>
            {
                if (IsDestroyed)
                {
                    return;
                }

                Debug.Log("[PDSContentWindowWebPageMenuController][SendDataToServerWithExtraData] update fail: " + inErr);

                errorCallback?.Invoke(nowWebView, inErr);
                uiView.SetBlockerActive(false);
                isSendingDataToServer = false;
            });
            uiView.SetBlockerActive(true);
            Debug.Log("[PDSContentWindowWebPageMenuController][SendDataToServerWithExtraData][Leave]");
        }

        /// <summary>
        /// Undoes a failed publish. It restores the publish button and normal controls, turns
        /// freedom mode back on and reloads the page. When the error is the window-count limit,
        /// publishing and casting are also disabled. If any screen is cast, the first one found is
        /// uncast and the window is moved in front of the headset.
        /// </summary>
        void PublishFail(SelteRen.WebView nowWebView, string inErr)
        {
            Debug.LogError("[PDSContentWindowWebPageMenuController][PublishFail] Error : " + inErr);

            statusBar.StatusBarView.SwitchToPublishBtn();
            statusBar.StatusBarView.OnCloseCastToBigScreenSubMenuClick();

            menuView.SetBtnsToNormalMode();
            statusBarWebPageCtrlView.SetBtnsToNormalMode();

            SelteRen.WebViewActionsUtil.SetWebViewToFreedomMode(nowWebView, true);
            nowWebView.SetUrl(nowWebView.GetNowUrl());

            // The server's error string is compared as a literal code.
            if ("ERROR_UPDATE_CONTENT_WINDOW_DATA_OVER_NUMBER_LIMIT" == inErr)
            {
                statusBar.StatusBarView.SetPublishBtnEnable(false);
                statusBar.StatusBarView.OnCloseCastToBigScreenSubMenuClick();
                statusBar.StatusBarView.SetCastRootBtnEnable(false);
                statusBar.SetEnableDrag(true);
            }

            bool bWasCastingToBigScreen = false;
            int castingScreenIndex = -1;
            List<int> bigscreenCastingIndice = GetCastingToBigScreenIndice();
            for (int i = 0; i < bigscreenCastingIndice.Count; ++i)
            {
                if (IsCastingToBigScreen(bigscreenCastingIndice[i]))
                {
                    bWasCastingToBigScreen = true;
                    castingScreenIndex = bigscreenCastingIndice[i];
                    Debug.Log("[PDSContentWindowWebPageMenuController][PublishFail] Was casting as big screen, index : " + castingScreenIndex);
                    break;
                }
            }

            if (bWasCastingToBigScreen)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][PublishFail] Try to uncast big screen, index : " + castingScreenIndex);
                this.statusBar.StatusBarView.CastToScreenSubMenu.ForceClickUnCastToScreenBtnAndNoMoveBack(castingScreenIndex);
                this.statusBar.StatusBarView.CastToScreenSubMenu.SetCastToScreenBtnToNormal(castingScreenIndex);
                this.MoveToInFrontOfHmd();
            }
        }

        /// <summary>
        /// Success path when nobody else is online: the window is marked published but frames are
        /// not sent; the publish message is still broadcast.
        /// </summary>
        void StopCaptureSendMessageWhenPublished(SelteRen.WebView nowWebView, PDSContentWindowWebPageExtraData tempExtraData)
        {
            IsFocus = true;
            IsPublished = true;
            activeWebViewHandler.SetIsPublish(IsPublished);
            capturedRT.SetWebView(nowWebView);

            StopCature();

            Debug.Log("[PDSContentWindowWebPageMenuController][StopCaptureSendMessageWhenPublished] Published a content window, guid : " + myPublishedContentWindowData.guid);
            VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(myPublishedContentWindowData.guid);
            SetStatusUIAndSendPublishUIEvents();
        }

        /// <summary>
        /// Success path when others are online: frames are sent on the window name from the extra
        /// data, with the guid as the token.
        /// </summary>
        void StartCaptureAndSendMessageWhenPublished(SelteRen.WebView nowWebView, PDSContentWindowWebPageExtraData tempExtraData)
        {
            IsFocus = true;
            IsPublished = true;
            activeWebViewHandler.SetIsPublish(IsPublished);
            capturedRT.SetWebView(nowWebView);

            StartCapture(nowWebView,
                tempExtraData.window, myPublishedContentWindowData.guid, useAgora, PDSSettingsUtils.GetEncryptWhileSharing());

            Debug.Log("[PDSContentWindowWebPageMenuController][UpdateUIAndSendMessageWhenPublished] Published a content window, guid : " + myPublishedContentWindowData.guid);
            VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(myPublishedContentWindowData.guid);
            SetStatusUIAndSendPublishUIEvents();
        }

        /// <summary>
        /// Success path for video uploads: the window is marked published, frame capture is stopped
        /// and the guid is broadcast.
        /// </summary>
        void RenewVideoInfoAndSendToServerCallback(SelteRen.WebView nowWebView, PDSContentWindowWebPageExtraData tempExtraData)
        {
            IsFocus = true;
            IsPublished = true;
            activeWebViewHandler.SetIsPublish(IsPublished);

            StopCature();

            Debug.Log("[PDSContentWindowWebPageMenuController][RenewVideoInfoAndSendToServerCallback] guid : " + myPublishedContentWindowData.guid);
            VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(myPublishedContentWindowData.guid);
            SetStatusUIAndSendPublishUIEvents();
        }

        /// <summary>
        /// Shared post-publish step: it raises publish and count events, shows the transform lock,
        /// switches to cast mode if a screen is already cast, enables the laser pen collider, and
        /// sends the start-sharing telemetry once when requested.
        /// </summary>
        void SetStatusUIAndSendPublishUIEvents()
        {
            if(myPublishedContentWindowData != null)
            {
                CommonComponent.EventBus.TriggerEvent(new PDSPublishSelfWindowEvent(myPublishedContentWindowData.guid));
            }
            CommonComponent.EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(gameObject.GetInstanceID()));
            statusBar.StatusBarView.SetLockTransformBtnEnable(true);
            statusBar.StatusBarView.ShowLockTransformBtn(true);
            statusBar.StatusBarView.ShowUnlockTransformBtn(false);
            List<int> bigscreenCastingIndice = GetCastingToBigScreenIndice();
            Debug.Log("[PDSContentWindowWebPageMenuController][PublishWebView] GetCastingToBigScreenIndice count : " + bigscreenCastingIndice.Count);
            // If a screen is already cast, the lock button is disabled again after being enabled
            // above.
            if (bigscreenCastingIndice.Count > 0) // Not likely happened
            {
                this.statusBar.SetToCastToBigScreenMode();
                statusBar.StatusBarView.SetLockTransformBtnEnable(false);
            }

            SetLaserPenColliderActive(true);

            //Handled initial Telemetry state
            bool isVideofocus = false;
            if(activeWebViewHandler != null)
            {
                var activeWebview = activeWebViewHandler.GetActiveWebView();
                isVideofocus = SelteRen.WebViewActionsUtil.IsVideoUrl(activeWebview, activeWebview.GetNowUrl());
            }

            if (startSharingContentTelemetryAction)
            {
                startSharingContentTelemetryAction = false;
                if (IsCastingToAnyBigScreen())
                {
                    Debug.Log(string.Format("[PDSContentWindowWebPageMenuController]:[SetStatusUIAndSendPublishUIEvents] TelemetryStartSharingContentEvent: BigScreen, contentID: {0} ; isVideo: {1}", myPublishedContentWindowData.guid, isVideofocus));
                    CommonComponent.EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(isVideofocus ? TelemetryContentCategory.WebVideo : TelemetryContentCategory.WebNonVideo, FileType.Webpage, TelemetrySharingTarget.BigScreen, myPublishedContentWindowData.guid));
                }
                else
                {
                    Debug.Log(string.Format("[PDSContentWindowWebPageMenuController]:[SetStatusUIAndSendPublishUIEvents] TelemetryStartSharingContentEvent: PublicPanel, contentID: {0} ; isVideo: {1}", myPublishedContentWindowData.guid, isVideofocus));
                    CommonComponent.EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(isVideofocus ? TelemetryContentCategory.WebVideo : TelemetryContentCategory.WebNonVideo, FileType.Webpage, TelemetrySharingTarget.PublicPanel, myPublishedContentWindowData.guid));
                }
            }

        }

        /// <summary>
        /// Creates the published record on first use, with the room token and the user as owner,
        /// then records the transform and stores the page and extra JSON. A create time is stamped
        /// when the page data has none (0 or less), which later places it in gallery sorting. A
        /// JSON error is logged and the data is stored as received.
        /// </summary>
        public void UpdatePublishedContentWindowData(string inGenericData, string inExtraData)
        {
            if (myPublishedContentWindowData == null)
            {
                myPublishedContentWindowData = new PublishedContentWindowData();
                myPublishedContentWindowData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                myPublishedContentWindowData.ownerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                myPublishedContentWindowData.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            }

            RecordTransformAndUpdateToPublishedContentWindowData();

            myPublishedContentWindowData.contentType = "webpage";

            // Add create time for object sort in gallery
            try
            {
                var spawnData = JsonUtility.FromJson<WebViewContentHandler.SerialWebPageData>(inGenericData);
                if (spawnData != null && spawnData.createTimeStamp <= 0)
                {
                    spawnData.createTimeStamp = TimeUtils.TimeUtility.GetCurTimeStamp();
                    inGenericData = JsonUtility.ToJson(spawnData);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[PDSContentWindowWebPageMenuController][UpdatePublishedContentWindowData] e : " + ex.Message);
            }

            myPublishedContentWindowData.genericData = inGenericData;
            myPublishedContentWindowData.extraData = inExtraData;
            Debug.Log("[UpdateWebpageData][PDSContentWindowWebPageMenuController][UpdatePublishedContentWindowData] myPublishedContentWindowData.genericData: " + SyncStringUtils.GetHideString(myPublishedContentWindowData.genericData));
        }

        /// <summary>
        /// Records the transform through the base class; when the bookmark menu is showing, its
        /// view and the title text are enabled again afterwards.
        /// </summary>
        public override void RecordTransformAndUpdateToPublishedContentWindowData()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][RecordTransformAndUpdateToPublishedContentWindowData]");
            base.RecordTransformAndUpdateToPublishedContentWindowData();

            if (!statusBarWebPageCtrlView.IsBookmarkMenuEnable)
            {
                return;
            }

            menuView.ReEnableBookmarkMenu();
            statusBarWebPageCtrlView.ReEnableTitleText();
        }

        /// <summary>
        /// Stops sharing locally: flags are cleared, capture stops, freedom mode returns and the
        /// page is made interactive. A video page is reloaded when the window is meant to move back
        /// to the headset. When data exists and deletion is wanted, a server delete starts and
        /// IsUnPublishing stays set until it answers.
        /// </summary>
        public void UnPublishWebView(bool immediately = false, bool isWantDeleteFromServer = true)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][UnPublishWebView][Enter]");
            uiView.SetBlockerActive(true);
            Debug.Log(string.Format("PDSContentWindowWebPageMenuController UnPublishWebView nowPlayTime to {0}", nowPlayTime));
            isSelfPublished = false;
            IsPublished = false;
            activeWebViewHandler.SetIsPublish(IsPublished);
            StopCature();
            SelteRen.WebViewActionsUtil.SetWebViewToFreedomMode(rootWebView, true);

            SelteRen.WebView nowActiveWebView = activeWebViewHandler.GetActiveWebView();
            // isNeedToMoveToHmd was last set by UnCastToScreen; CloseImp passes false there, so
            // closing does not reload the video.
            if (WebViewActionsUtil.IsVideoUrl(nowActiveWebView) && isNeedToMoveToHmd)
            {
                nowActiveWebView.SetUrl(nowActiveWebView.GetNowUrl(), true);
                menuView.SetBtnsToNormalMode();
                statusBarWebPageCtrlView.SetBtnsToNormalMode();
            }

            if (null != rootActionsController)
            {
                rootActionsController.SetColliderOn(true);
            }
            if (null != nowActiveWebView)
            {
                nowActiveWebView.SetInteractive(true);
            }

            SetLaserPenColliderActive(false);

            if (myPublishedContentWindowData != null)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][UnPublishWebView] try to unpublish window guid : " + myPublishedContentWindowData.guid);
                if (isWantDeleteFromServer)
                {
                    IsUnPublishing = true;
                    VrMeetingWebServiceHelper wsHelper = new VrMeetingWebServiceHelper();
                    wsHelper.DeleteContentWindowDataRequest(myPublishedContentWindowData, OnDeleteContentWindowDataRequestComplete, OnDeleteContentWindowDataRequestFailed);
                }
            }
            else
            {
                Debug.LogError("[PDSContentWindowWebPageMenuController][UnPublishWebView] this window has no PublishedContentWindowData, cannot unpublish");
                uiView.SetBlockerActive(false);
            }

            Debug.Log("[PDSContentWindowWebPageMenuController][UnPublishWebView][Leave]");
        }

        /// <summary>
        /// Sends public-panel stop telemetry when the window is published and not cast to any
        /// screen; cast windows report through TelemetryUnCastToScreen.
        /// </summary>
        public void CheckToSendStopSharingPublicPanelTelemetry()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][CheckToSendStopSharingPublicPanelTelemetry]");
            Debug.Log("[PDSContentWindowWebPageMenuController][CheckToSendStopSharingPublicPanelTelemetry]: IsPublished: " + IsPublished);

            if (IsPublished && !IsCastingToAnyBigScreen())
            {
                if (WebViewActionsUtil.IsVideoUrl(activeWebViewHandler.GetActiveWebView()))
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][CheckToSendStopSharingPublicPanelTelemetry]: TelemetryStopSharingContentEvent: PublicPanel: WebVideo: " + myPublishedContentWindowData.guid);
                    CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebVideo, FileType.Webpage, TelemetrySharingTarget.PublicPanel, myPublishedContentWindowData.guid));
                }
                else
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][CheckToSendStopSharingPublicPanelTelemetry]: TelemetryStopSharingContentEvent: PublicPanel: WebNonVideo: " + myPublishedContentWindowData.guid);
                    CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebNonVideo, FileType.Webpage, TelemetrySharingTarget.PublicPanel, myPublishedContentWindowData.guid));
                }
            }
        }

        /// <summary>
        /// Lets the status bar validate the cast first; if it refuses, nothing else changes.
        /// Otherwise drag speed is scaled by the x scale of the target slot before the base cast
        /// runs.
        /// </summary>
        public override bool CastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            Debug.Log("PDSContentWindowWebPageMenuController::CastToScreen");
            SelteRen.WebView nowActiveWebView = null;
            var isVideofocus = false;
            if (null != activeWebViewHandler)
            {
                nowActiveWebView = activeWebViewHandler.GetActiveWebView();
                isVideofocus = SelteRen.WebViewActionsUtil.IsVideoUrl(nowActiveWebView, nowActiveWebView.GetNowUrl());
            }
            if (!statusBarWebPageCtrl.CastToScreen(inScreenIndex, inCb, inErrCb))
            {
                return false;
            }

            Transform trans = VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(inScreenIndex);
            this.ScreenScaleChange(trans.localScale.x);
            return base.CastToScreen(inScreenIndex, inCb, inErrCb);
        }

        /// <summary>
        /// Configures and starts frame sending. Frames are grabbed and encoded every 0.033 s, about
        /// 30 per second, while the JPEG sender uses fixed quality 75 at one frame per second.
        /// Sending stops first so the settings apply, then only one sender is enabled. The cursor
        /// is synced on the same window name.
        /// </summary>
        void StartCapture(SelteRen.WebView nowWebView, string window, string token, bool useAgora, bool enableEncryption)
        {
            capture.SetGetTextureTime(0.033f);
            var encoder = capture.GetComponent<SyncImage.AgoraEncodeSender>();
            encoder.SetPushPeriodTimeSec(0.033f);
            var picCapture = capture.GetComponent<SyncImage.GrpcJpgSender>();
            picCapture.SetQuality(SyncImage.GrpcJpgSender.EncodeQaulityMode.Fixed, 75);
            picCapture.SetPushPeriodTimeSec(1.0f);

            capture.StopSendImage();
            if (useAgora)
            {
                encoder.SetEnable(true);
                picCapture.SetEnable(false);
            }
            else
            {
                encoder.SetEnable(false);
                picCapture.SetEnable(true);
            }
            capture.StartSendImage(window, token, enableEncryption);

            nowWebView.GetComponent<SelteRen.CursorPresenter>().SetWebView(nowWebView);
            nowWebView.GetComponent<SelteRen.CursorPresenter>().SetSyncId(window);
            nowWebView.GetComponent<SelteRen.CursorPresenter>().SetStartSync(true);

        }

        /// <summary>
        /// Starts showing a shared stream, unless the renderer has already started. It picks the
        /// encoder decoder or the JPEG receiver to match the sharer, then hides and blanks the
        /// local root browser so only the stream shows. The cursor syncs on the same window name.
        /// </summary>
        void StarteReceiver(string window, string token, bool useAgora, bool enableEncryption)
        {
            if (webViewRenderer.IsStarted())
            {
                Debug.LogWarning("[PDSContentWindowWebPageMenuController][StarteReceiver] renderer is already started return");
                return;
            }
            if (useAgora)
            {
                SyncImage.AgoraDecodeReceiver decoder = webViewRenderer.GetComponent<SyncImage.AgoraDecodeReceiver>();
                webViewRenderer.ResetDecoder(decoder);
            }
            else
            {
                SyncImage.GrpcJpgReceiver picReceiver = webViewRenderer.GetComponent<SyncImage.GrpcJpgReceiver>();
                // JPEG frames are fetched once per second, matching the sharer's push period.
                picReceiver.SetGetTextureTime(1.0f);
                webViewRenderer.ResetDecoder(picReceiver);
            }

            if (rootActionsController != null)
            {
                rootActionsController.Show(false);
                rootWebView.SetUrl(WebView.blankURL, true);
            }

            webViewRenderer.SetIsCurveScreen(true);
            webViewRenderer.StartGetTexture(window, token, enableEncryption);

            webViewRenderer.GetComponent<SelteRen.CursorPresenter>().SetSyncId(window);
            webViewRenderer.GetComponent<SelteRen.CursorPresenter>().SetStartSync(true);
        }
        /// <summary>
        /// Stops frame sending and cursor sync only if capture is running, so it can be called
        /// repeatedly.
        /// </summary>
        void StopCature()
        {
            if (capture.IsStarted())
            {
                capture.StopSendImage();

                rootWebView.GetComponent<SelteRen.CursorPresenter>().SetStartSync(false);
            }
        }

        /// <summary>
        /// Server delete succeeded. It clears IsUnPublishing, which CloseImp's wait watches,
        /// broadcasts the deletion with a timestamp, clears the published data and restores
        /// transform buttons and dragging. The count event is raised last, so other windows
        /// re-evaluate their limits.
        /// </summary>
        void OnDeleteContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][OnDeleteContentWindowDataRequestComplete]");
            IsUnPublishing = false;
            uiView.SetBlockerActive(false);

            if (VRMeetingMultiplayerManager.instance)
            {
                if (myPublishedContentWindowData != null)
                {
                    if (VRMeetingMultiplayerManager.instance != null)
                    {
                        VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(myPublishedContentWindowData.guid, statusBarWebPageCtrl.GetTimeStampInMiliSec());
                    }
                }
                else
                {
                    Debug.LogError("[PDSContentWindowWebPageMenuController][OnDeleteContentWindowDataRequestComplete] myPublishedContentWindowData is null");
                }
            }

            if (myPublishedContentWindowData != null)
            {
                CommonComponent.EventBus.TriggerEvent(new PDSUnPublishSelfWindowEvent(myPublishedContentWindowData.guid));
            }

            Debug.Log("[PDSContentWindowWebPageMenuController][OnDeleteContentWindowDataRequestComplete] set PublishedContentWindowData(guid) to ull");
            SetupPublishedContentWindowData(null);

            statusBar.StatusBarView.ShowLockTransformBtn(false);
            statusBar.StatusBarView.ShowUnlockTransformBtn(false);
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                statusBar.StatusBarView.SetOpenTransformBarBtnEnable(true);
            }
            SetEnableDrag(true);

            // Inform top menu here - because we maybe execute this function when exiting the application
            if (this.gameObject != null)
            {
                CommonComponent.EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(gameObject.GetInstanceID()));
            }
        }

        /// <summary>
        /// On a failed delete, only the pending flag and blocker are cleared; the published data is
        /// kept.
        /// </summary>
        void OnDeleteContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[PDSContentWindowWebPageMenuController][OnDeleteContentWindowDataRequestFailed] inErr : " + inErr);
            IsUnPublishing = false;
            uiView.SetBlockerActive(false);
        }

        void OnLocalPlayerEnterSubregion(EnterSubregionEvent theEvent)
        {
            UpdateVideoVolumeByJSCommands();
        }

        /// <summary>
        /// Compares the user's subregion with the window's subregion. A lookup error returns true,
        /// so audio is not muted. Both empty, or both equal, returns true. For example, user "A"
        /// and window "" returns false.
        /// </summary>
        bool IsUserAndWebpageAreInSameRegion(string userInWhichRegion = "")
        {
            var windowInWhichRegion = string.Empty;
            try
            {
                windowInWhichRegion = VRMeetingSubregionManager.instance.GetSubregionIdForPoint(transform.position);
            }
            catch(Exception ex)
            {
                Debug.LogError("[PDSContentWindowWebPageMenuController][IsUserAndWebpageAreInSameRegion] GetSubregionIdForPoint error: " + ex + ", return true");
                return true;
            }


            if (string.IsNullOrEmpty(userInWhichRegion))
            {
                userInWhichRegion = VRMeetingUserSubregionManager.instance.CurrentSelfRegion;
            }
            Debug.Log("[PDSContentWindowWebPageMenuController][IsUserAndWebpageAreInSameRegion] Local user entered region: " + userInWhichRegion + ", webviewId:" + nowWebpageId + ", in region:" + windowInWhichRegion);

            if (string.IsNullOrEmpty(userInWhichRegion) && string.IsNullOrEmpty(windowInWhichRegion))
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][IsUserAndWebpageAreInSameRegion] string.IsNullOrEmpty(userInWhichRegion) && string.IsNullOrEmpty(windowInWhichRegion)");
                return true;
            }
            else if (userInWhichRegion == windowInWhichRegion)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][IsUserAndWebpageAreInSameRegion] same region return true");
                return true;
            }

            Debug.Log("[PDSContentWindowWebPageMenuController][IsUserAndWebpageAreInSameRegion] different region return false");
            return false;
        }

        /// <summary>
        /// Same subregion: the chosen volume plays, or 0 when muted. Different subregion: always 0.
        /// </summary>
        void CheckVideoVolumeMuteBySubregion(SelteRen.WebView nowActiveWebView, bool isSameRegion)
        {
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][CheckVideoVolumeMuteBySubregion] isSameRegion:{0}, webviewId:{1}", isSameRegion, nowWebpageId));
            if (isSameRegion)
            {
                if (isMute == false)
                {
                    Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][CheckVideoVolumeMuteBySubregion] isMute false, equal set volume to {0}", nowVolume));
                    SelteRen.WebViewActionsUtil.SetWebViewVideoVolume(nowActiveWebView, nowVolume);
                }
                else
                {
                    Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][CheckVideoVolumeMuteBySubregion] isMute, and equal set volume to {0}", 0));
                    SelteRen.WebViewActionsUtil.SetWebViewVideoVolume(nowActiveWebView, 0);
                }

                return;
            }

            Debug.Log("[PDSContentWindowWebPageMenuController][CheckVideoVolumeMuteBySubregion] not equal set volume to zero");
            SelteRen.WebViewActionsUtil.SetWebViewVideoVolume(nowActiveWebView, 0);
        }

        /// <summary>
        /// Within the same subregion and when not muted, a running private talk lowers the volume
        /// to a tenth, truncated: 50 gives 5 and 7 gives 0. Otherwise the chosen volume is set
        /// again.
        /// </summary>
        void AdjustVideoVolumeByPrivateTalkStatus(SelteRen.WebView nowActiveWebView, bool isSameRegion)
        {
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][AdjustVideoVolumeByPrivateTalkStatus] isSameRegion:{0} isPrivateTalkStart:{1}",
                isSameRegion, isPrivateTalkStart));

            if (!isSameRegion)
            {
                return;
            }

            if (isMute)
            {
                return;
            }

            if (VRMeetingPrivateTalkManager.HasInstance)
            {
                // The manager's state takes precedence over the flag set by the start and stop
                // events.
                this.isPrivateTalkStart = VRMeetingPrivateTalkManager.instance.IsPrivateTalking();
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][AdjustVideoVolumeByPrivateTalkStatus] IsPrivateTalking:{0}", isPrivateTalkStart));
            }

            if (isPrivateTalkStart)
            {
                int setVolume = (int)(nowVolume * 0.1f);
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][AdjustVideoVolumeByPrivateTalkStatus] isMute false, isPrivateTalkStart set volume to {0}", setVolume));
                SelteRen.WebViewActionsUtil.SetWebViewVideoVolume(nowActiveWebView, setVolume);
                return;
            }

            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][AdjustVideoVolumeByPrivateTalkStatus] isMute false, isPrivateTalkStop, set volume to {0}", nowVolume));
            SelteRen.WebViewActionsUtil.SetWebViewVideoVolume(nowActiveWebView, nowVolume);
        }

        /// <summary>
        /// The four private-talk and 360-video events only update a flag and reapply the volume
        /// rules.
        /// </summary>
        void OnPrivateTalkStart(PrivateTalkStartEvent theEvent)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][OnPrivateTalkStart]");
            this.isPrivateTalkStart = true;
            this.UpdateVideoVolumeByJSCommands();
        }

        void OnPrivateTalkStop(PrivateTalkStopEvent theEvent)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][OnPrivateTalkStop]");
            this.isPrivateTalkStart = false;
            this.UpdateVideoVolumeByJSCommands();
        }

        void OnEnter360Video(Enter360VideoEvent theEvent)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][OnEnter360Video]");
            this.isEnter360Video = true;
            this.UpdateVideoVolumeByJSCommands();
        }

        void OnExit360Video(Exit360VideoEvent theEvent)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][OnExit360Video]");
            this.isEnter360Video = false;
            this.UpdateVideoVolumeByJSCommands();
        }

        /// <summary>
        /// Stores the layer and applies it to the root and then down the chain of first popups, one
        /// popup per level. The walk stops when a browser has no spawner.
        /// </summary>
        public void SetWebMeshLayer(int layer)
        {
            customWebViewLayer = layer;
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][SetWebMeshLayer] set layer:{0}", customWebViewLayer));
            if (rootWebView != null)
            {
                rootWebView.SetMeshLayer(customWebViewLayer);
            }

            if (null != rootWebView)
            {
                SelteRen.WebView popupParentWebView = rootWebView;
                while (null != popupParentWebView && popupParentWebView.HasPopup())
                {
                    SelteRen.INewWebViewUISpawner tempNewBrowserUISpawner = null;
                    if (null != popupParentWebView)
                    {
                        tempNewBrowserUISpawner = popupParentWebView.GetNewBrowserUISpawner();
                    }

                    if (null != tempNewBrowserUISpawner)
                    {
                        SelteRen.WebView tempWebView = tempNewBrowserUISpawner.GetFirstChildWebView();
                        if (tempWebView != null)
                        {
                            tempWebView.SetMeshLayer(customWebViewLayer);
                        }
                        popupParentWebView = tempWebView;
                    }
                    else
                    {
                        Debug.LogError("[PDSContentWindowWebPageMenuController][SetWebMeshLayer] tempNewBrowserUISpawner is null");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as SetWebMeshLayer, but for collider layers, set through each browser's
        /// actions controller; rootActionsController must already exist.
        /// </summary>
        public void SetWebColliderLayer(int layer)
        {
            customWebViewColliderLayer = layer;
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][SetWebColliderLayer] set layer:{0}", customWebViewColliderLayer));
            rootActionsController.SetColliderLayer(customWebViewColliderLayer);
            if (null != rootWebView)
            {
                SelteRen.WebView popupParentWebView = rootWebView;
                while (null != popupParentWebView && popupParentWebView.HasPopup())
                {
                    if (null != popupParentWebView && null != popupParentWebView.GetNewBrowserUISpawner())
                    {
                        SelteRen.WebView tempWebView = popupParentWebView.GetNewBrowserUISpawner().GetFirstChildWebView();
                        if (null != tempWebView)
                        {
                            SelteRen.WebViewActionsController tempRootActionsController = tempWebView.GetComponent<SelteRen.WebViewActionsController>();
                            if (null != tempRootActionsController)
                            {
                                tempRootActionsController.SetColliderLayer(customWebViewColliderLayer);
                            }
                        }
                        popupParentWebView = tempWebView;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Recomputes button states when the number of windows changes. The steps run in order and
        /// later ones override earlier ones: the private-limit unpublish state, the publish limit,
        /// owner buttons, the sharer's unpublish button, then the cast lock and host control.
        /// </summary>
        protected override void OnPDSContentWindowNumChangedEvent(PDSContentWindowNumChangedEvent inEvent)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][OnPDSContentWindowNumChangedEvent][Enter]");
            base.OnPDSContentWindowNumChangedEvent(inEvent);
            if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivateWebPageNumberLimit())
            {
                statusBar.StatusBarView.SetUnPublishBtnEnable(false);
            }
            else
            {
                statusBar.StatusBarView.SetUnPublishBtnEnable(true);
            }

            // Limits apply to an unpublished window or to one owned by this client, or with no
            // owner; another user's window keeps its buttons.
            bool needCareLimitEvent = false;
            // Not empty contentwindow
            if (myPublishedContentWindowData != null)
            {
                if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                    || string.IsNullOrEmpty(myPublishedContentWindowData.ownerId))
                {
                    needCareLimitEvent = true;//condition2
                }
            }
            else
            {
                needCareLimitEvent = true;//condition1
            }

            int publishedWpVdNum = ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedWpVdWindowNumber();
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][OnPDSContentWindowNumChangedEvent] publishedWpVdNum: {0}", publishedWpVdNum));
            if (needCareLimitEvent)
            {
                if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPublishedWpVdNumberLimit())
                {
                    Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][OnPDSContentWindowNumChangedEvent] " +
                                                         "IsOverPublishedWpVdNumberLimit true, disable buttons, isSelfPublished: {0}",
                                                         isSelfPublished));
                    statusBar.StatusBarView.SetPublishBtnEnable(false);
                    // At the limit, casting stays available only to a window this client already
                    // shares.
                    statusBar.StatusBarView.SetCastRootBtnEnable(isSelfPublished);
                }
                else
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][OnPDSContentWindowNumChangedEvent] IsOverPublishedWpVdNumberLimit false");
                    statusBar.StatusBarView.SetPublishBtnEnable(true);
                    statusBar.StatusBarView.SetCastRootBtnEnable(true);
                }
            }

            SetupOwnerButtons();
            statusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();
            // The sharer can always unpublish, even above the private limit.
            if (isSelfPublished)
            {
                statusBar.StatusBarView.SwitchToUnPublishBtn();
                statusBar.StatusBarView.SetUnPublishBtnEnable(true);
            }

            List<int> bigscreenCastingIndice = GetCastingToBigScreenIndice();
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][OnPDSContentWindowNumChangedEvent] " +
                                                 "GetCastingToBigScreenIndice count:{0}", bigscreenCastingIndice.Count));
            // A cast window has publish, unpublish, scale and transform controls disabled, which
            // overrides everything above.
            if (bigscreenCastingIndice.Count > 0)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][OnPDSContentWindowNumChangedEvent] " +
                          "This is a window cast as big screen, need to disable scale and publish buttons");
                statusBar.StatusBarView.SetPublishBtnEnable(false);
                statusBar.StatusBarView.SetUnPublishBtnEnable(false);
                statusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetCloseScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
            }

            if (IsHostControlLockedSharing)
            {
                ProcessBtnsByHostControl(IsHostControlLockedSharing);
            }

            Debug.Log("[PDSContentWindowWebPageMenuController][OnPDSContentWindowNumChangedEvent][Leave]");
        }

        /// <summary>
        /// Shows the limit warning text; if the localized string is empty the warning stays hidden
        /// whatever inShow is.
        /// </summary>
        public void ShowNumberLimitWarningMsg(bool inShow)
        {
            string l10nStr = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWin_NumberLimit_Warning_Msg");
            numberLimitWarningMsg.text = l10nStr;
            numberLimitWarningMsgGo.SetActive(inShow);

            if (string.IsNullOrEmpty(l10nStr))
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][ShowNumberLimitWarningMsg] The L10N string is null or empty, hide the warning msg");
                numberLimitWarningMsgGo.SetActive(false);
            }
        }



        /// <summary>
        /// Shows one tab-limit dialog under the panel root, with only an OK button, and does
        /// nothing while a dialog already exists or no prefab is set.
        /// </summary>
        private void PopupReachLimitPopupDialogInContentWindow(RectTransform parentRect)
        {
            if (UGUIConfirmCancelDialog != null)
            {
                return;
            }

            if (UGUIConfirmCancelDialogPrefab == null)
            {
                return;
            }

            UGUIConfirmCancelDialog = Instantiate(UGUIConfirmCancelDialogPrefab, parentRect.transform);
            var tempDailogView = UGUIConfirmCancelDialog.GetComponent<VRMeeting.PDS.UI.Panel.PDSDialogOverlayView>();
            tempDailogView.SetCancelBtnShow(false);
            tempDailogView.SetTextKeyByType(VRMeeting.PDS.UI.Panel.PDSDialogOverlayView.UITextType.Title, tabLimitedTitleKey);
            tempDailogView.SetTextKeyByType(VRMeeting.PDS.UI.Panel.PDSDialogOverlayView.UITextType.Content, tabLimitedInfoKey);
            tempDailogView.SetTextKeyByType(VRMeeting.PDS.UI.Panel.PDSDialogOverlayView.UITextType.Confirm, tabLimitedOKKey);
            tempDailogView.Refresh();

            UGUIConfirmCancelDialog.GetComponent<PSDDailogOverlayController>().SetCallback(OnReachPopupLimitedConfirmClick, null);
        }

        void OnReachPopupLimitedConfirmClick()
        {
        }

        /// <summary>
        /// Pause blanks and pauses the browsers, saves and clears the publish flags, and records
        /// whether the client was in a room. Resume restores the pages. If the client was not in a
        /// room before pausing, the resume handler runs here directly instead of waiting for the
        /// bus event. Either way a resume check is queued.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController::OnApplicationPause] pauseStatus:" + pauseStatus);
            if (IsDestroyed)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][OnApplicationPause] isDestory return");
                return;
            }

            DoPauseResumeOnWebView(pauseStatus);
            if (pauseStatus)
            {
                isNetworkConnectedBeforeResume = VRMeetingMultiplayerManager.instance.IsInRoom();
                Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][OnApplicationPause] pause -- isNetworkConnectedBeforeResume: {0}", isNetworkConnectedBeforeResume));
                return;
            }

            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][OnApplicationPause] isNetworkConnectedBeforeResume: {0}", isNetworkConnectedBeforeResume));

            // Prevent sync fail when application is pause during the network is error
            if (!isNetworkConnectedBeforeResume)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][OnApplicationPause] do OnSelfPDSContentWindowApplicationPause");
                OnSelfPDSContentWindowApplicationPause(new PDSStackUiDeviceApplicationPauseEvent(pauseStatus));
            }
            needCheckSharingStatusWhenResume = true;
        }

        /// <summary>
        /// On pause, the sharer stops capture. On resume, the sharing check runs now, or after the
        /// root browser finishes initializing if it has not yet.
        /// </summary>
        void OnSelfPDSContentWindowApplicationPause(PDSStackUiDeviceApplicationPauseEvent theEvent)
        {
            if (IsDestroyed)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][OnSelfPDSContentWindowApplicationPause] isDestory return");
                return;
            }

            if (theEvent.isPause)
            {
                if (IsPublished && isSelfPublished)
                {
                    StopCature();
                }
                return;
            }

            if (!rootWebView.IsInitialized())
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][OnSelfPDSContentWindowApplicationPause] IsInitialized false regist it");
                EventHandler handler = null;
                handler = (sender, e) =>
                {
                    CheckSharingStatusWhenResume();
                    rootWebView.initialized -= handler;
                };
                rootWebView.initialized += handler;
                return;
            }

            CheckSharingStatusWhenResume();
        }

        /// <summary>
        /// Restores the publish flags saved at pause. A sharer only reactivates the root tab and
        /// keeps the check pending. Otherwise a non-video root page restarts the frame receiver,
        /// and the pending flag is cleared.
        /// </summary>
        void CheckSharingStatusWhenResume()
        {
            if (!needCheckSharingStatusWhenResume)
            {
                return;
            }

            IsPublished = isPublishedBeforeResume;
            isSelfPublished = isSelfPublishedBeforeResume;
            if (IsPublished && isSelfPublished)
            {
                activeWebViewHandler.SetActiveWebViewTab(rootWebView);
                return;
            }

            if (WebViewActionsUtil.IsVideoUrl(rootWebView) == false) // not isStreamingMode
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][CheckSharingStatusWhenResume] not isStreamingMode");
                CheckNeedRestartReceiver();
            }

            needCheckSharingStatusWhenResume = false;
        }

        /// <summary>
        /// Pausing blanks and pauses every browser and clears the publish flags until resume;
        /// resuming reloads each browser after it re-initializes.
        /// </summary>
        void DoPauseResumeOnWebView(bool isPause)
        {
            Debug.Log(string.Format("[PDSContentWindowWebPageMenuController][DoPauseResumeOnWebView] isPause:{0}", isPause));
            if (isPause)
            {
                PauseEachWebViewUrl();
                this.isPublishedBeforeResume = IsPublished;
                this.isSelfPublishedBeforeResume = isSelfPublished;
                this.IsPublished = false;
                this.isSelfPublished = false;
                activeWebViewHandler.SetIsPublish(IsPublished);
                return;
            }

            ResumeEachWebViewUrl();
        }

        /// <summary>
        /// Restarts the frame receiver from the last received extra data, but only for a published
        /// window that this client does not share.
        /// </summary>
        void CheckNeedRestartReceiver()
        {
            if (!IsPublished)
            {
                return;
            }

            if (!isSelfPublished && nowWebPageExtraData != null && myPublishedContentWindowData != null)
            {
                StarteReceiver(nowWebPageExtraData.window, myPublishedContentWindowData.guid, nowWebPageExtraData.useAgora, nowWebPageExtraData.enableEncryption);
            }
        }

        /// <summary>
        /// Receiver refresh for the encoder path only: the decoder is reset and the receiver is
        /// restarted through CheckNeedRestartReceiver.
        /// </summary>
        public void RefreshReceiver()
        {
            if (!IsPublished)
            {
                return;
            }

            if (isSelfPublished)
            {
                return;
            }

            if (!useAgora)
            {
                return;
            }

            SyncImage.AgoraDecodeReceiver decoder = webViewRenderer.GetComponent<SyncImage.AgoraDecodeReceiver>();
            webViewRenderer.ResetDecoder(decoder);

            CheckNeedRestartReceiver();
        }

        void CheckNeedRestartCapture()
        {
            if (!IsPublished)
            {
                return;
            }

            if (isSelfPublished && nowWebPageExtraData != null && myPublishedContentWindowData != null)
            {
                StartCapture(rootWebView, nowWebPageExtraData.window, myPublishedContentWindowData.guid, nowWebPageExtraData.useAgora, PDSSettingsUtils.GetEncryptWhileSharing());
            }
        }

        /// <summary>
        /// Unity quit hook: pages are silenced and blanked, and quitting always proceeds.
        /// </summary>
        public bool WantsToQuit()
        {
            SetEachWebViewVolumeToZeroAndLoadBlank();
            return true;
        }

        /// <summary>
        /// Silences and blanks the root page and then each first-popup page down the chain. If the
        /// root browser is not initialized, nothing is done.
        /// </summary>
        void SetEachWebViewVolumeToZeroAndLoadBlank()
        {
            if (!rootWebView.IsInitialized())
            {
                Debug.LogWarning("[PDSContentWindowWebPageMenuController][SetEachWebViewVolumeToZeroAndLoadBlank] rootWebView is not initialize");
                return;
            }

            SelteRen.WebView tempWebView = rootWebView;
            if (tempWebView != null)
            {
                SetWebViewVolumeToZero(tempWebView);

                tempWebView.SetUrl(SelteRen.WebView.blankURL, true);
                while (tempWebView.HasPopup())
                {
                    SelteRen.INewWebViewUISpawner tempBrowserUISpawner = tempWebView.GetNewBrowserUISpawner();
                    if (null != tempBrowserUISpawner)
                    {
                        tempWebView = tempBrowserUISpawner.GetFirstChildWebView();
                        Debug.LogWarning("[PDSContentWindowWebPageMenuController][SetEachWebViewVolumeToZeroAndLoadBlank] url: " + tempWebView.GetNowUrl());
                        SetWebViewVolumeToZero(tempWebView);
                        tempWebView.SetUrl(SelteRen.WebView.blankURL, true);
                    }
                    else
                    {
                        Debug.LogError("[PDSContentWindowWebPageMenuController][SetEachWebViewVolumeToZeroAndLoadBlank] tempBrowserUISpawner is null");
                    }
                }
            }
        }

        /// <summary>
        /// Only video pages are set to volume 0; other pages are left as they are.
        /// </summary>
        void SetWebViewVolumeToZero(SelteRen.WebView nowWebView)
        {
            if (null == nowWebView)
            {
                Debug.LogWarning("[PDSContentWindowWebPageMenuController][SetWebViewVolumeToZero] nowWebView is null");
                return;
            }
            bool isStreamingMode = SelteRen.WebViewActionsUtil.IsVideoUrl(nowWebView);
            Debug.Log("[PDSContentWindowWebPageMenuController][SetWebViewVolumeToZero] isStreamingMode set volume to zero");
            if (isStreamingMode)
            {
                SelteRen.WebViewActionsUtil.SetWebViewVideoVolume(nowWebView, 0);
            }
        }

        /// <summary>
        /// Silences, blanks and pauses the root browser, then each first popup down the chain; the
        /// walk stops at a missing spawner or popup.
        /// </summary>
        void PauseEachWebViewUrl()
        {
            if (null == rootWebView)
            {
                return;
            }

            if (!rootWebView.IsInitialized())
            {
                Debug.LogWarning("[PDSContentWindowWebPageMenuController][ResetEachWebViewUrl] rootWebView is not initialize");
                return;
            }

            SetWebViewVolumeToZero(rootWebView);
            rootWebView.SetUrl(SelteRen.WebView.blankURL, true);
            rootWebView.Pause();
            SelteRen.WebView popupParentWebView = rootWebView;
            while (null != popupParentWebView && popupParentWebView.HasPopup())
            {
                if (null == popupParentWebView)
                {
                    break;
                }

                SelteRen.INewWebViewUISpawner tempNewBrowserUISpawner = null;
                if (null != popupParentWebView)
                {
                    tempNewBrowserUISpawner = popupParentWebView.GetNewBrowserUISpawner();
                }

                if (null != tempNewBrowserUISpawner)
                {
                    SelteRen.WebView tempWebView = tempNewBrowserUISpawner.GetFirstChildWebView();
                    if (tempWebView != null)
                    {
                        SetWebViewVolumeToZero(tempWebView);
                        tempWebView.SetUrl(SelteRen.WebView.blankURL, true);
                        tempWebView.Pause();
                    }
                    popupParentWebView = tempWebView;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Resumes the root browser and then each first popup down the chain; each one reloads its
        /// url once it re-initializes.
        /// </summary>
        void ResumeEachWebViewUrl()
        {
            if (null == rootWebView)
            {
                return;
            }

            if (!rootWebView.IsInitialized())
            {
                Debug.LogWarning("[PDSContentWindowWebPageMenuController][ResetEachWebViewUrl] rootWebView is not initialize");
                return;
            }

            ResumeWebViewAndSetUrlWhenInitilaized(rootWebView, true);
            SelteRen.WebView popupParentWebView = rootWebView;
            while (null != popupParentWebView && popupParentWebView.HasPopup())
            {
                if (null == popupParentWebView)
                {
                    break;
                }

                if (popupParentWebView.GetNewBrowserUISpawner() != null)
                {
                    SelteRen.WebView tempWebView = popupParentWebView.GetNewBrowserUISpawner().GetFirstChildWebView();
                    if (tempWebView != null)
                    {
                        ResumeWebViewAndSetUrlWhenInitilaized(tempWebView);
                    }
                    popupParentWebView = tempWebView;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The handler is attached before Resume, so the reload after re-initialization is caught;
        /// it reloads the current url, resets zoom and removes itself.
        /// </summary>
        void ResumeWebViewAndSetUrlWhenInitilaized(SelteRen.WebView nowWebView, bool isRoot = false)
        {
            Debug.LogWarning(string.Format("[PDSContentWindowWebPageMenuController][ResumeWebViewAndSetUrlWhenInitilaized] isRoot:{0}", isRoot));
            EventHandler handler = null;
            handler = (sender, e) =>
            {
                nowWebView.SetUrl(nowWebView.GetNowUrl());
                nowWebView.initialized -= handler;
                activeWebViewHandler.ResetZoomByWebView(nowWebView, true);
            };
            nowWebView.initialized += handler;

            nowWebView.Resume();
        }


        /// <summary>
        /// Stores isNeedToMoveToHmd for UnPublishWebView, runs the base uncast, then resets the
        /// drag scale to 1.
        /// </summary>
        public override void UnCastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inImmediately = false, bool inNeedToMoveToHmd = true)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][UnCastToScreen][Enter] inScreenIndex : " + inScreenIndex);
            SelteRen.WebView nowActiveWebView = null;
            if (null != activeWebViewHandler)
            {
                nowActiveWebView = activeWebViewHandler.GetActiveWebView();
                if (null != nowActiveWebView)
                {
                    SelteRen.WebViewActionsUtil.IsVideoUrl(nowActiveWebView, nowActiveWebView.GetNowUrl());
                }
                else
                {
                    Debug.LogError("[PDSContentWindowWebPageMenuController][UnCastToScreen] nowActiveWebView is null");
                }
            }
            else
            {
                Debug.LogError("[PDSContentWindowWebPageMenuController][UnCastToScreen] activeWebViewHandler is null");
            }

            this.isNeedToMoveToHmd = inNeedToMoveToHmd;
            base.UnCastToScreen(inScreenIndex, inCb, inErrCb, inImmediately, inNeedToMoveToHmd);
            this.ScreenScaleChange(1f);
            Debug.Log("[PDSContentWindowWebPageMenuController][UnCastToScreen][Leave]");
        }

        /// <summary>
        /// Sets the screen scale factor on every draggable component under the root browser,
        /// including popups parented there.
        /// </summary>
        public void ScreenScaleChange(float changedScale)
        {
            Debug.LogWarning(string.Format("[PDSContentWindowWebPageMenuController][ScreenScaleChange] changedScale:{0}", changedScale));
            if (null != rootWebView)
            {
                var draggableArr = rootWebView.GetComponentsInChildren<ScreenContentDraggable>();
                foreach (var dragObj in draggableArr)
                {
                    dragObj.SetScreenScaleFactor(changedScale);
                }
            }
        }

        public override void RefreshContentWindow()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][RefreshContentWindow]");
            RefreshReceiver();
        }

        /// <summary>
        /// True only when the user data exists and the online user count is not 0; any system
        /// exception gives false, which means no frames are pushed.
        /// </summary>
        public bool IsNeedPushCapturingData()
        {
            try
            {
                return VRMeetingDataManager.instance != null
                    && VRMeetingDataManager.instance.UsersData != null
                    && VRMeetingDataManager.instance.UsersData.GetOnlineUsersCount() != 0;
            }
            catch (SystemException innerEx)
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][IsNeedPushCapturingData][ERROR] " + innerEx.Message);
                return false;
            }
        }

        /// <summary>
        /// When this client joins a room, volume returns to the default of 50 and unmuted, and is
        /// reapplied to the active video.
        /// </summary>
        private void OnPlayerJoinedRoom(VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent theEvent)
        {
            void ResetVolume(int defaultVolume)
            {
                nowVolume = defaultVolume;
                isMute = defaultVolume == 0;

                menuView.SetMute(isMute);
                menuView.SetAudioVolume(defaultVolume);
                UpdateVideoVolumeByJSCommands();
            }

            ResetVolume(defaultVolume);
        }

        /// <summary>
        /// When another user joins and frames should now be pushed, a sharer republishes with
        /// capture on.
        /// </summary>
        private void OnOtherPlayerJoinedRoom(VRMeeting.Events.Multiplayer.OtherPlayerJoinedRoomEvent theEvent)
        {
            if (!IsNeedPushCapturingData())
            {
                return;
            }

            if (isSelfPublished && IsPublished)
            {
                PublishWebView(true);
            }
        }

        /// <summary>
        /// When another user leaves and nobody is left online, a sharer republishes with capture
        /// off.
        /// </summary>
        private void OtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            if (IsNeedPushCapturingData())
            {
                return;
            }

            if (isSelfPublished && IsPublished)
            {
                PublishWebView(false);
            }
        }

        /// <summary>
        /// After this client rejoins with others online, a sharer republishes with capture on.
        /// </summary>
        private void OnPlayerReJoinedRoom(PlayerReJoinedRoomEvent theEvent)
        {
            if (!IsNeedPushCapturingData())
            {
                return;
            }

            if (isSelfPublished && IsPublished)
            {
                PublishWebView(true);
            }
        }

        /// <summary>
        /// Sends public-panel stop telemetry for a published window when the bus asks for it.
        /// </summary>
        private void OnStopWebPublicPanelToBigScreenEvent(StopWebPublicPanelToBigScreenEvent evt)
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][OnStopWebPublicPanelToBigScreenEvent]");
            if (IsPublished)
            {
                if (WebViewActionsUtil.IsVideoUrl(activeWebViewHandler.GetActiveWebView()))
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][OnStopWebPublicPanelToBigScreenEvent]: TelemetryStopSharingContentEvent: PublicPanel: WebVideo: " + myPublishedContentWindowData.guid);
                    CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebVideo, FileType.Webpage, TelemetrySharingTarget.PublicPanel, myPublishedContentWindowData.guid));
                }
                else
                {
                    Debug.Log("[PDSContentWindowWebPageMenuController][OnStopWebPublicPanelToBigScreenEvent]: TelemetryStopSharingContentEvent: PublicPanel: WebNonVideo: " + myPublishedContentWindowData.guid);
                    CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebNonVideo, FileType.Webpage, TelemetrySharingTarget.PublicPanel, myPublishedContentWindowData.guid));
                }
            }
        }

        /// <summary>
        /// In non-VR viewer mode, a teleport sends the (-1, -1) click to an interactive active tab.
        /// </summary>
        void OnViewerModeAvatarTeleportEvent(VRMeeting.Events.ViewerMode.ViewerModeAvatarTeleportEvent theEvent)
        {
            if (!CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                return;
            }

            if (activeWebViewHandler == null)
            {
                return;
            }

            SelteRen.WebView nowActiveWebView = activeWebViewHandler.GetActiveWebView();
            if (nowActiveWebView == null || !nowActiveWebView.GetInteractive())
            {
                return;
            }

            Debug.Log("[PDSContentWindowWebPageMenuController][OnViewerModeAvatarTeleportEvent]");
            nowActiveWebView.Click(new Vector2(-1f, -1f));
        }

        /// <summary>
        /// In non-VR viewer mode, a click on in-room UI sends the same (-1, -1) click to an
        /// interactive active tab.
        /// </summary>
        void OnViewerModeInRoomUiClickEvent(VRMeeting.Events.ViewerMode.ViewerModeInRoomUiClickEvent theEvent)
        {
            if (!CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                return;
            }

            if (activeWebViewHandler == null)
            {
                return;
            }

            SelteRen.WebView nowActiveWebView = activeWebViewHandler.GetActiveWebView();
            if (nowActiveWebView == null || !nowActiveWebView.GetInteractive())
            {
                return;
            }

            Debug.Log("[PDSContentWindowWebPageMenuController][OnViewerModeInRoomUiClickEvent]");
            nowActiveWebView.Click(new Vector2(-1f, -1f));
        }


        /// <summary>
        /// Sends big-screen stop telemetry, with the category taken from whether the active tab
        /// shows a video.
        /// </summary>
        public override void TelemetryUnCastToScreen()
        {
            Debug.Log("[PDSContentWindowWebPageMenuController][TelemetryUnCastToScreen]");
            if (WebViewActionsUtil.IsVideoUrl(activeWebViewHandler.GetActiveWebView()))
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][TelemetryUnCastToScreen]: TelemetryStopSharingContentEvent: BigScreen: WebVideo: " + myPublishedContentWindowData.guid);
                CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebVideo, FileType.Webpage, TelemetrySharingTarget.BigScreen, myPublishedContentWindowData.guid));
            }
            else
            {
                Debug.Log("[PDSContentWindowWebPageMenuController][TelemetryUnCastToScreen]: TelemetryStopSharingContentEvent: BigScreen: WebNonVideo: " + myPublishedContentWindowData.guid);
                CommonComponent.EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.WebNonVideo, FileType.Webpage, TelemetrySharingTarget.BigScreen, myPublishedContentWindowData.guid));
            }
        }

    }
}
