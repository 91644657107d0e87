/*
 * WebView is a MonoBehaviour that wraps one IWebView instance and exposes its browsing, input,
 * rendering and event features, while also keeping its own back/forward URL list. Awake collects
 * the IWebViewActionHandler components on this GameObject and creates the empty history. Init, or
 * Show(true) when nothing exists yet, creates the implementation and listens for its awake and
 * initialized signals. OnInitialized then applies the stored size, marks the view initialized, and
 * subscribes OnUrlChanged, OnMessage and OnLoadProgressChanged. From then on, URL changes go to
 * every handler, may trigger a user agent switch, and are recorded into urlHistory. Nearly every
 * public method returns early, with a default value, while webViewImpl is null, and input methods
 * also do nothing while isInteractive is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRMeeting;

namespace SelteRen
{
    public class WebView : MonoBehaviour
    {
        /// <summary>
        /// Used as the intermediate page in ResetUrl and as a substring filter: any URL containing
        /// it is never recorded in history and never triggers the automatic user agent switch.
        /// </summary>
        public static string blankURL = "about:blank";
        /// <summary>
        /// Static, so one value is shared by every WebView; it starts true and only
        /// SetUserAgentBeforeInit or SetUserAgent change it, and neither does so on Windows or
        /// macOS.
        /// </summary>
        private static bool isMobileView = true;
        /// <summary>
        /// One-shot request shared by all instances: the first URL change that passes every check
        /// in SetUserAgentByUrlWhenAutoChangedUA consumes it by setting it back to false.
        /// </summary>
        public static bool IsAutoChangeUserAgentToDesktop = false;
        public int Width
        {
            get
            {
                return width;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
        }
        /// <summary>
        /// Reads the address reported by the implementation, not the history entry; returns an
        /// empty string before Init and after UnInit.
        /// </summary>
        public string CurrentSetUrl
        {
            get
            {
                if (webViewImpl != null)
                {
                    return webViewImpl.url;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Holds the last title stored by ChangeTitle or CheckTitleChanged; empty until one of them
        /// runs.
        /// </summary>
        public string CurrentTitle
        {
            get
            {
                return nowTitle;
            }
        }
        public static bool IsMobileView
        {
            get
            {
                return isMobileView;
            }
        }
        /// <summary>
        /// Serialized default resolution; Init can overwrite it, and InitWebViewWithParms applies
        /// it only when both values are nonzero.
        /// </summary>
        [SerializeField]
        private int width;
        [SerializeField]
        private int height;
        /// <summary>
        /// Raised from InitWebViewWithParms after isInitialized is set; UnInit clears this,
        /// titleChanged, cursorMoved and zoomChanged, but leaves loadStatusChanged and the static
        /// mobileViewChanged subscribed.
        /// </summary>
        [SerializeField]
        public event EventHandler initialized;
        public event EventHandler<string> titleChanged;
        public event EventHandler<Vector2> cursorMoved;
        public event EventHandler<float> zoomChanged;
        public event EventHandler<WebViewLoadProgressParm> loadStatusChanged;
        /// <summary>
        /// Static, so a subscriber hears user agent changes from every instance; the sender
        /// argument is the instance whose SetUserAgent ran.
        /// </summary>
        public static event EventHandler<bool> mobileViewChanged;
        /// <summary>
        /// Null before Init and after UnInit, and after an Init whose CreateInstance returned null;
        /// the null checks throughout the class depend on this.
        /// </summary>
        private IWebView webViewImpl;
        /// <summary>
        /// Last non-empty URL reported through OnUrlChanged; CheckTitleChanged passes it to
        /// handlers together with title-only updates.
        /// </summary>
        private string nowUrl = "";
        private string nowTitle = "";
        private bool isInitialized = false;

        private bool isInteractive = true;

        /// <summary>
        /// Together with nowAtHistoryIdx this forms a browser-style list: entries after the index
        /// are forward pages, and an index of -1 means there is no current entry.
        /// </summary>
        private List<string> urlHistory;
        private int nowAtHistoryIdx = -1;

        /// <summary>
        /// Filled in Awake from this GameObject only; it is iterated on every URL, title and
        /// message callback and by Pause and Resume.
        /// </summary>
        public IWebViewActionHandler[] actionHandlers;
        /// <summary>
        /// Per-instance opt-out that stops SetUserAgentByUrlWhenAutoChangedUA from consuming the
        /// shared request flag on this view.
        /// </summary>
        public bool DisableAutoChangeUserAgent = false;
        public IWebViewActionHandler[] GetAllActionsHandlers()
        {
            return actionHandlers;
        }
        /// <summary>
        /// With no argument it falls back to the implementation's current URL. It returns the
        /// single handler whose IsFitContentProvider accepts the URL, or null if none does;
        /// SingleOrDefault throws InvalidOperationException if two handlers accept the same URL.
        /// </summary>
        public IWebViewActionHandler GetActionHandler(string url = null)
        {
            if (string.IsNullOrEmpty(url))
            {
                url = CurrentSetUrl;
                Debug.Log("WebView::GetActionHandler url:" + SyncStringUtils.GetHideString(url, 3));
            }

            if (string.IsNullOrEmpty(url))
            {
                Debug.LogWarning("WebView::GetActionHandler url still null, return null");
                return null;
            }

            return actionHandlers.SingleOrDefault(fitHandler => fitHandler.IsFitContentProvider(url));
        }

        /// <summary>
        /// True only when exactly one handler's IsUrlAutoChangeUA accepts the URL; no match gives
        /// false, and more than one match makes SingleOrDefault throw. A null or empty URL returns
        /// false without asking any handler.
        /// </summary>
        public bool IsUrlAutoChangeUAInAllActionHnadler(string url=null)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogWarning("WebView::IsUrlAutoChangeUAInAllActionHnadler url is null, return false");
                return false;
            }
            Debug.Log("[WebView::IsUrlAutoChangeUAInAllActionHnadler] Get viewActionHandler..");
            return actionHandlers.SingleOrDefault(fitHandler => fitHandler.IsUrlAutoChangeUA(url)) != null;
       }
        /// <summary>
        /// The history list is created here, so the history getters and GoBack or GoForward rely on
        /// Awake having already run.
        /// </summary>
        void Awake()
        {
            // Prepare data
            urlHistory = new List<string>();
            
            // GetComponents searches this GameObject only, not its children, so a handler must sit
            // beside WebView to receive callbacks.
            actionHandlers = GetComponents<IWebViewActionHandler>();

       }

        /// <summary>
        /// Optional resolution for Init; it is only copied into width and height, which are applied
        /// later when the implementation reports it is initialized.
        /// </summary>
        public class WebViewParamInit
        {
            public int width;
            public int height;

        }
        /// <summary>
        /// For example, Init(new WebViewParamInit { width = 1280, height = 720 }) stores 1280x720
        /// now, and Resize(1280, 720) runs later in InitWebViewWithParms. If an implementation
        /// already exists and has finished initializing, it is kept, so a second Init only updates
        /// the stored size.
        /// </summary>
        public void Init(WebViewParamInit webViewParamInit = null)
        {
            if (webViewParamInit != null)
            {
                Debug.LogFormat("[WebView:Init] Res:{0}x{1}", webViewParamInit.width, webViewParamInit.height);
                width = webViewParamInit.width;
                height = webViewParamInit.height;
            }

            // An implementation that exists but never reached OnInitialized is discarded and
            // rebuilt instead of being reused half set up.
            if (!isInitialized && webViewImpl != null)
            {
                Destroy(webViewImpl.gameObject);
                webViewImpl = null;
            }

            if (webViewImpl == null)
            {
                // CreateInstance may return null; no listeners are attached then and webViewImpl
                // stays null, so a later Init or Show(true) tries again.
                webViewImpl = IWebView.CreateInstance(gameObject, Vector3.one);

                Debug.Log("[WebView::Init]");

                if (webViewImpl != null)
                {
                    // If the implementation already finished its awake step, its awake event will
                    // not fire for the listener added below, so the UI spawner is assigned
                    // directly here.
                    if (webViewImpl.GetIsAwakeDone())
                    {
                        SetWebviewUISpawner();
                    }
                    webViewImpl.onInstanceAwakeDone.AddListener(onInstanceAwakeDone);
                    webViewImpl.onInitialized.AddListener(OnInitialized);
                }
            }
        }

        void onInstanceAwakeDone()
        {
            Debug.Log("[WebView::onInstanceAwakeDone]");
            SetWebviewUISpawner();
        }

        /// <summary>
        /// GetComponentInChildren also searches this GameObject itself; if no INewWebViewUISpawner
        /// is found, null is passed on to the implementation.
        /// </summary>
        void SetWebviewUISpawner()
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::SetWebviewUISpawner] webViewImpl is null");
                return;
            }
            Debug.Log("[WebView::SetWebviewUISpawner]");
            var webViewUISpawner = gameObject.GetComponentInChildren<INewWebViewUISpawner>();
            SetNewBrowserUISpawner(webViewUISpawner); 
        }

        /// <summary>
        /// Removes the three listeners that Init and OnInitialized added through webViewImpl's
        /// events, then destroys the implementation's GameObject. The history list and
        /// nowAtHistoryIdx are kept, so a later Init continues with the same back/forward list.
        /// </summary>
        public void UnInit()
        {
            Debug.Log("[WebView::UnInit]");
            if (webViewImpl != null)
            {
                webViewImpl.onInitialized.RemoveListener(OnInitialized);
                webViewImpl.onLoadProgressChanged.RemoveListener(OnLoadProgressChanged);
                webViewImpl.onInstanceAwakeDone.RemoveListener(onInstanceAwakeDone);
                // The URL change and message listeners added in OnInitialized are not removed
                // explicitly here.
                Destroy(webViewImpl.gameObject);
            }

            webViewImpl = null;
            initialized = null;
            titleChanged = null;
            cursorMoved = null;
            zoomChanged = null;
            // Because this is false again, the next Init or Show(true) creates a fresh
            // implementation and must wait for its initialized signal.
            isInitialized = false;
        }

        /// <summary>
        /// Runs UnInit only while an implementation exists, so a view that was already
        /// uninitialized does nothing here.
        /// </summary>
        void OnDestroy()
        {
            if (webViewImpl != null)
            {
                UnInit();
            }
        }

        /// <summary>
        /// The size and the initialized flag are applied before the URL listener is attached, so
        /// the first URL reported afterwards already passes the isInitialized check in
        /// RecordUrlToHistory.
        /// </summary>
        void OnInitialized()
        {
            Debug.Log("[WebView::OnInitialized]");
            InitWebViewWithParms();
            AddUrlChanged(OnUrlChanged);
            AddOnMessage(OnMessage);
            webViewImpl.onLoadProgressChanged.AddListener(OnLoadProgressChanged);
        }

        private void InitWebViewWithParms()
        {
            Debug.Log("[WebView::InitWebViewWithParms] " + gameObject.name);
            // A zero in either dimension skips Resize and leaves the implementation at its own
            // size; Resize would reject zero anyway.
            if (width != 0 && height != 0)
            {
                Resize(width, height);
            }

            isInitialized = true;
            Debug.Log("[WebView::InitWebViewWithParms] initialized " + initialized);
            if (initialized != null)
            {
                initialized(this, EventArgs.Empty);
            }
        }

        public bool IsInitialized()
        {
            return isInitialized;
        }

        public bool IsShow()
        {
            if (webViewImpl == null)
            {
                return false;
            }

            return webViewImpl.IsShow();
        }

        public void SetRenderMesh(Mesh mesh)
        {
            if (webViewImpl == null)
            {
                return;
            }
            webViewImpl.SetRenderMesh(mesh);
        }

        /// <summary>
        /// This flag controls TypeText, PressKey, pointer input, Focus, Blur, Move, Zoom and
        /// SetOnlyVideo; navigation, Reload and EvalJS ignore it.
        /// </summary>
        public void SetInteractive(bool isInteractive)
        {
            Debug.Log("[WebView::SetInteractive] " + isInteractive);
            this.isInteractive = isInteractive;
        }

        public bool GetInteractive()
        {
            Debug.Log(String.Format("[WebView::GetInteractive] {0}", isInteractive));
            return isInteractive;
        }

        /// <summary>
        /// Only the static flag changes here; no implementation is touched and mobileViewChanged is
        /// not raised, so the value takes effect only where IsMobileView is read later.
        /// </summary>
        public static void SetUserAgentBeforeInit(bool isMobileView)
        {
            Debug.Log(string.Format("[WebView::SetUserAgentBeforeInit] {0}", isMobileView));
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                Debug.LogWarning("[WebView::SetUserAgentBeforeInit] isConsolePlatform  -- not support");
                Debug.LogWarning("[WebView::SetUserAgent] isConsolePlatform  -- not support");
                return;
            }
            WebView.isMobileView = isMobileView;
        }

        /// <summary>
        /// On Windows and macOS nothing changes. Elsewhere the static flag is updated even when no
        /// implementation exists, but the implementation call and mobileViewChanged happen only
        /// when one does.
        /// </summary>
        public void SetUserAgent(bool isMobileView)
        {
            Debug.Log(string.Format("[WebView::SetUserAgent] {0}", isMobileView));
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                Debug.LogWarning("[WebView::SetUserAgent] isConsolePlatform  -- not support");
                return;
            }
            WebView.isMobileView = isMobileView;
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::SetUserAgent] webViewImpl is null");
                return;
            }
            webViewImpl.SetUserAgent(isMobileView);
            mobileViewChanged?.Invoke(this, isMobileView);
        }
        /// <summary>
        /// The parameter shadows the nowUrl field, which stays unchanged; that field follows
        /// OnUrlChanged only. The two conditions below are complements, so exactly one branch runs
        /// for each call.
        /// </summary>
        public void SetUrl(string nowUrl, bool immediaytelySet = false, Action<bool> OnLoaded = null)
        {
            Debug.Log("[WebView::SetUrl]");
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::SetUrl] webViewImpl is null");
                return;
            }

            if (!webViewImpl.IsShow() && !immediaytelySet)
            {
                // A newer deferred call replaces the earlier URL and callback; for example,
                // SetUrl("a") and then SetUrl("b") while hidden, followed by Show(true), loads
                // only "b", and the callback for "a" is never passed on.
                setUrlAction = OnLoaded;
                pendingSetUrl = nowUrl;
            }

            if (webViewImpl.IsShow() || immediaytelySet)
            {
                // A direct load also cancels anything deferred, so an older pending URL cannot
                // override this one on the next Show(true).
                setUrlAction = null;
                pendingSetUrl = null;
                webViewImpl.SetUrl(nowUrl, OnLoaded);
            }
        }

        public void TypeText(string text)
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::TypeText] webViewImpl is null");
                return;
            }

            if (!isInteractive)
            {
                return;
            }

            webViewImpl.TypeText(text);
        }

        public void PressKey(KeyCode key)
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::PressKey] webViewImpl is null");
                return;
            }
            if (!isInteractive)
            {
                return;
            }
            webViewImpl.PressKey(key);
        }

        /// <summary>
        /// Returns the history entry at nowAtHistoryIdx, not the live address, so it can differ
        /// from CurrentSetUrl while a page change has not yet been recorded.
        /// </summary>
        public string GetNowUrl()
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::GetNowUrl] webViewImpl is null");
                return string.Empty;
            }

            if (urlHistory.Count == 0)
            {
                Debug.Log("[WebView::GetNowUrl] urlHistory.Count is 0");
                return string.Empty;
            }

            if (nowAtHistoryIdx > urlHistory.Count)
            {
                Debug.Log("[WebView::GetNowUrl] more count!!! nowAtHistoryIdx is " + nowAtHistoryIdx);
                return string.Empty;
            }

            return urlHistory[nowAtHistoryIdx];
        }

        public int GetNowHistoryIdx()
        {
            return nowAtHistoryIdx;
        }

        public int GetHistoryCount()
        {
            return urlHistory.Count;
        }

        /// <summary>
        /// The range checks accept 0 to Count - 1. The index moves before the load, so when
        /// OnUrlChanged later reports that URL it matches the current entry and is not appended
        /// again. For example, with [a, b, c] at index 2, SetToHistoryIdx(0) loads a and keeps b
        /// and c as forward pages.
        /// </summary>
        public string SetToHistoryIdx(int idx)
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::SetToHistoryIdx] webViewImpl is null");
                return string.Empty;
            }

            if (urlHistory.Count == 0)
            {
                Debug.Log("[WebView::SetToHistoryIdx] urlHistory.Count is 0");
                return string.Empty;
            }

            if (nowAtHistoryIdx >= urlHistory.Count)
            {
                Debug.Log("[WebView::SetToHistoryIdx] more count!!! nowAtHistoryIdx is " + nowAtHistoryIdx);
                return string.Empty;
            }

            if (idx >= urlHistory.Count || idx < 0)
            {
                return string.Empty;
            }

            nowAtHistoryIdx = idx;

            // SetUrl still defers the load while the view is hidden, but the index has already
            // moved, and the method returns the target URL at once.
            SetUrl(urlHistory[nowAtHistoryIdx]);

            return urlHistory[nowAtHistoryIdx];
        }

        public string GoBack()
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::GoBack] webViewImpl is null");
                return string.Empty;
            }

            if (urlHistory.Count == 0)
            {
                Debug.Log("[WebView::GoBack] urlHistory.Count is 0");
                return string.Empty;
            }

            if (nowAtHistoryIdx > urlHistory.Count)
            {
                Debug.Log("[WebView::GoBack] more count!!! nowAtHistoryIdx is " + nowAtHistoryIdx);
                return string.Empty;
            }

            // The index moves first and is checked afterwards: with [a, b] at index 1 it goes to
            // 0, loads a and returns a; a second GoBack makes it -1, which is reset to 0 and
            // returns an empty string without loading anything.
            nowAtHistoryIdx--;

            if (nowAtHistoryIdx >= urlHistory.Count || nowAtHistoryIdx < 0)
            {
                Debug.LogError("[WebView::GoBack] nowAtHistoryIdx is wrong " + nowAtHistoryIdx);
                nowAtHistoryIdx = 0;
                return string.Empty;
            }

            Debug.Log("[WebView::GoBack] nowAtHistoryIdx " + nowAtHistoryIdx + ", url:" + urlHistory[nowAtHistoryIdx]);

            SetUrl(urlHistory[nowAtHistoryIdx]);

            return urlHistory[nowAtHistoryIdx];
        }

        public string GoForward()
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::GoForward] webViewImpl is null");
                return string.Empty;
            }

            if (urlHistory.Count == 0)
            {
                Debug.LogError("[WebView::GoForward] urlHistory.Count is 0");
                return string.Empty;
            }
           // With [a, b] at index 1 the index becomes 2, fails the check below, is clamped back to
           // 1, and an empty string is returned without loading anything.
           nowAtHistoryIdx++;

            if (nowAtHistoryIdx >= urlHistory.Count || nowAtHistoryIdx < 0)
            {
                Debug.LogError("[WebView::GoForward] nowAtHistoryIdx is wrong " + nowAtHistoryIdx);
                nowAtHistoryIdx = urlHistory.Count - 1;
                return string.Empty;
            }

            Debug.Log("[WebView::GoForward] nowAtHistoryIdx " + nowAtHistoryIdx + ", url:" + urlHistory[nowAtHistoryIdx]);

            SetUrl(urlHistory[nowAtHistoryIdx]);

            return urlHistory[nowAtHistoryIdx];
        }

        public void Reload()
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::Reload] webViewImpl is null");
                return;
            }

            webViewImpl.Reload();
        }

        /// <summary>
        /// Zero in either dimension is rejected, but negative values are passed on. The stored size
        /// changes only when the call reaches the implementation, so Width and Height report the
        /// last size that was sent to it.
        /// </summary>
        public void Resize(int width, int height)
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::Resize] webViewImpl is null");
                return;
            }
            if (width == 0 || height == 0)
            {
                Debug.LogError("[WebView::Resize] cannot resize the width and height to 0");
                return;
            }
            this.width = width;
            this.height = height;
            webViewImpl.Resize(this.width, this.height);
        }

        /// <summary>
        /// Subscribes the delegates to every IVVideoWebViewActionHandler on this GameObject and
        /// then forwards them to a VRMeetingNewWebViewUISpawner on the same object, if one exists.
        /// Each call adds the delegates again, so calling twice delivers each event twice.
        /// </summary>
        public void SetActionsHandler(
            EventHandler<IVVideoWebViewActionHandler.ChangedToOwnHtmlPlayerEventArgs> onChangedToOwnHtmlPlayer,
            EventHandler<IVVideoWebViewActionHandler.AfterChangedToOwnHtmlPlayerEventArgs> onAfterChangedToOwnHtmlPlayer,
            EventHandler<IVVideoWebViewActionHandler.VideoStatusChangedEventArgs> onVideoStatusChanged
            )
        {
            VRMeetingNewWebViewUISpawner webViewUISpawner;

            foreach (var actionHandler in GetComponents<IVVideoWebViewActionHandler>())
            {
                if (onChangedToOwnHtmlPlayer != null)
                {
                    actionHandler.OnChangedToOwnHtmlPlayer += onChangedToOwnHtmlPlayer;
                }
                if (onAfterChangedToOwnHtmlPlayer != null)
                {
                    actionHandler.OnAfterChangedToOwnHtmlPlayer += onAfterChangedToOwnHtmlPlayer;
                }
                // Unlike the two events above this is not null-checked, but adding a null delegate
                // to a C# event leaves its subscriptions unchanged.
                actionHandler.OnVideoStatusChanged += onVideoStatusChanged;
            }

            webViewUISpawner = GetComponent<VRMeetingNewWebViewUISpawner>();
            if (webViewUISpawner != null)
            {
                webViewUISpawner.SetActionsHandler(onChangedToOwnHtmlPlayer, onAfterChangedToOwnHtmlPlayer, onVideoStatusChanged);
            }
        }
        /// <summary>
        /// Hiding a view that was never created does nothing, while showing one creates it through
        /// Init first. Showing also sends any URL that SetUrl deferred while the view was hidden.
        /// </summary>
        public void Show(bool bShow)
        {
            if (!bShow && webViewImpl == null)
            {
                return;
            }

            if (webViewImpl == null)
            {
                Init();
            }
            Debug.Log("[WebView::Show] bShow:" + bShow);
            webViewImpl.Show(bShow);
            if (bShow && pendingSetUrl != null)
            {
                // The pending pair is copied and cleared before the call, so it is sent exactly
                // once even if Show(true) is called again.
                var pendingAction = setUrlAction;
                var pendingUrl = pendingSetUrl;
                setUrlAction = null;
                pendingSetUrl = null;
                webViewImpl.SetUrl(pendingUrl, pendingAction);
            }
        }

        /// <summary>
        /// cursorMoved is raised only after the implementation has received the position, and never
        /// while input is disabled.
        /// </summary>
        public void CursorMove(Vector2 pos)
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::CursorMove] webViewImpl is null");
                return;
            }

            if (!isInteractive)
            {
                return;
            }

            webViewImpl.CursorMove(pos);

            if (cursorMoved != null)
            {
                cursorMoved(this, pos);
            }
        }

        public void Click(Vector2 pos)
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::Click] webViewImpl is null");
                return;
            }

            if (!isInteractive)
            {
                return;
            }

            webViewImpl.Click(pos);
        }

        public void PressDown(Vector2 pos)
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::PressDown] webViewImpl is null");
                return;
            }

            if (!isInteractive)
            {
                return;
            }

            webViewImpl.PressDown(pos);
        }

        public void PressUp(Vector2 pos)
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::PressUp] webViewImpl is null");
                return;
            }

            if (!isInteractive)
            {
                return;
            }

            webViewImpl.PressUp(pos);
        }
        public void Focus()
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::Focus] webViewImpl is null");
                return;
            }
            if (!isInteractive)
            {
                return;
            }
            webViewImpl.Focus();
        }
        public void Blur()
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::Blur] webViewImpl is null");
                return;
            }
            if (!isInteractive)
            {
                return;
            }
            webViewImpl.Blur();
        }

        public void Move(float deltaX, float deltaY, Vector2 mousePos)
        {
            if (webViewImpl == null)
            {
                return;
            }

            if (!isInteractive)
            {
                return;
            }

            // The implementation takes the mouse position first and the deltas after it, which is
            // the reverse of this method's parameter order.
            webViewImpl.Move(mousePos, deltaX, deltaY);
        }
        /// <summary>
        /// Scrolls without a pointer position by passing Vector2.zero, and the overload above still
        /// applies the isInteractive check.
        /// </summary>
        public void Move(float deltaX, float deltaY)
        {
            if (webViewImpl == null)
            {
                return;
            }

            Move(deltaX, deltaY, Vector2.zero);
        }

        /// <summary>
        /// zoomChanged receives the factor that was requested, not a value read back through
        /// GetZoom.
        /// </summary>
        public void Zoom(float factor)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::Zoom] webViewImpl is null");
                return;
            }

            if (!isInteractive)
            {
                return;
            }
            webViewImpl.Zoom(factor);
            if (zoomChanged != null)
            {
                zoomChanged(this, factor);
            }
        }

        /// <summary>
        /// viewpoint is not passed on, so this behaves exactly like Zoom(scaleFactor).
        /// </summary>
        public void ZoomByPoint(float scaleFactor, Vector2 viewpoint)
        {
            Zoom(scaleFactor);
        }

        /// <summary>
        /// Returns 0 when no implementation exists, so callers cannot tell that case apart from a
        /// real zoom of 0.
        /// </summary>
        public float GetZoom()
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::Zoom] webViewImpl is null");
                return 0;
            }
            return webViewImpl.GetZoom();
        }
        /// <summary>
        /// The fixed render texture getters return false or -1 without an implementation; each one
        /// calls the implementation twice, once for the log line and once for the value it returns.
        /// </summary>
        public bool GetIsFixedRenderTextureSize()
        {
           if (webViewImpl == null)
            {
                Debug.LogError("[WebView::GetIsFixedRenderTextureSize] webViewImpl is null");
                return false;
            }
            Debug.Log(string.Format("[WebView::GetIsFixedRenderTextureSize] MipmappedTextureUpdater isFixedRenderTextureSize:{0}", webViewImpl.GetIsFixedRenderTextureSize()));
            return webViewImpl.GetIsFixedRenderTextureSize();
        }
        public int  GetFixedRenderTextureSizeWidth()
        {
           if (webViewImpl == null)
            {
                Debug.LogError("[WebView::GetIsFixedRenderTextureSizeWidth] webViewImpl is null");
                return -1;
            }
            Debug.Log(string.Format("[WebView::GetIsFixedRenderTextureSizeWidth] MipmappedTextureUpdater GetIsFixedRenderTextureSizeWidth:{0}", webViewImpl.GetFixedRenderTextureSizeWidth()));
            return webViewImpl.GetFixedRenderTextureSizeWidth();
        }
        public int GetFixedRenderTextureSizeHeight()
        {
           if (webViewImpl == null)
            {
                Debug.LogError("[WebView::GetIsFixedRenderTextureSizeHeight] webViewImpl is null");
                return -1;
            }
            Debug.Log(string.Format("[WebView::GetFixedRenderTextureSizeHeight] MipmappedTextureUpdater GetFixedRenderTextureSizeHeight:{0}", webViewImpl.GetFixedRenderTextureSizeHeight()));
            return webViewImpl.GetFixedRenderTextureSizeHeight();
        }
        /// <summary>
        /// The width and height are passed through without any validation, including when
        /// isFixedRenderTextureSize is false.
        /// </summary>
        public void SetFixedRenderTextureSize(bool isFixedRenderTextureSize,int fixedrenderTextureWidth,int fixedrenderTextureHeight)
        {
           if (webViewImpl == null)
            {
                Debug.LogError("[WebView::SetFixedRenderTextureSize] webViewImpl is null");
                return ;
            }
            Debug.Log(string.Format("[WebView::SetFixedRenderTextureSize] MipmappedTextureUpdater isFixedRenderTextureSize:{0}", isFixedRenderTextureSize));
            webViewImpl.SetFixedRenderTextureSize(isFixedRenderTextureSize, fixedrenderTextureWidth, fixedrenderTextureHeight);
        }
        public bool GetIsUseRenderTexture()
        {
           if (webViewImpl == null)
            {
                Debug.LogError("[WebView::GetIsUseRenderTexture] webViewImpl is null");
                return false;
            }
            Debug.Log(string.Format("[WebView::GetIsUseRenderTexture] MipmappedTextureUpdater GetIsUseRenderTexture:{0}", webViewImpl.GetIsUseRenderTexture()));
            return webViewImpl.GetIsUseRenderTexture();
        }
        public void SetUseRenderTexture(bool isUseRenderTexture)
        {
           if (webViewImpl == null)
            {
                Debug.LogError("[WebView::SetUseRenderTexture] webViewImpl is null");
                return ;
            }
            Debug.Log(string.Format("[WebView::SetUseRenderTexture] MipmappedTextureUpdater isUseRenderTexture:{0}", isUseRenderTexture));
            webViewImpl.SetUseRenderTexture(isUseRenderTexture);
        }
        public Texture GetTexture()
        {
           if (webViewImpl == null)
            {
                Debug.LogError("[WebView::GetTexture] webViewImpl is null");
                return null;
            }
            return webViewImpl.GetTexture();
        }
        public Material GetShareMaterial()
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::GetShareMaterial] webViewImpl is null");
                return null;
            }

            return webViewImpl.GetShareMaterial();
        }
        public void SetOnlyVideo(bool isOnlyVideo)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::SetOnlyVideo] webViewImpl is null");
                return;
            }
            if (!isInteractive)
            {
                return;
            }
            webViewImpl.SetOnlyVideo(isOnlyVideo);
        }

        public void SetMeshLayer(int layer)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::SetMeshLayer] webViewImpl is null");
                return;
            }
            Debug.Log("[WebView::SetMeshLayer] layer:" + layer);
            // Any value of zero or below becomes 0, so -3 turns into 0; positive values are passed
            // on unchanged with no upper bound.
            if (layer <= 0)
            {
                layer = 0;
                Debug.Log("[WebView::SetMeshLayer] set layer to defalut");
            }

            webViewImpl.SetMeshLayer(layer);
        }

        public int GetMeshLayer()
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::SetMeshLayer] webViewImpl is null");
                return -1;
            }

            return webViewImpl.GetMeshLayer();
        }

        public void EvalJS(string script, Action<string> resultCallback = null)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::EvalJS] webViewImpl is null");
                return;
            }
            webViewImpl.EvalJS(script, resultCallback);
        }

        public void SetNewBrowserUISpawner(INewWebViewUISpawner newWebViewUISpawner)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::SetNewBrowserUISpawner] webViewImpl is null");
                return;
            }

            webViewImpl.SetNewBrowserUISpawner(newWebViewUISpawner);
        }

        public INewWebViewUISpawner GetNewBrowserUISpawner()
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::GetNewBrowserUISpawners] webViewImpl is null");
                return null;
            }

            return webViewImpl.GetNewBrowserUISpawner();
        }

        /// <summary>
        /// Returns true only when an implementation exists, has a UI spawner, and that spawner
        /// reports a first child web view.
        /// </summary>
        public bool HasPopup()
        {
            var webViewUISpawner = GetNewBrowserUISpawner();
            if (webViewUISpawner == null)
            {
                return false;
            }
            if (webViewUISpawner.GetFirstChildWebView() != null)
            {
                return true;
            }

            return false;
        }

        public void Pause()
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::Pause] webViewImpl is null");
                return;
            }

            // The current interactivity is saved so Resume can restore it, and input is blocked
            // while the view is paused.
            isInteractiveBeforePause = isInteractive;
            isInteractive = false;

            webViewImpl.Pause();

            foreach (var actionHandler in GetAllActionsHandlers())
                actionHandler.Pause();
        }

        public void Resume()
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::Resume] webViewImpl is null");
                return;
            }
            // Clearing this flag makes RecordUrlToHistory ignore URL changes until
            // InitWebViewWithParms sets the flag again.
            isInitialized = false;
            isInteractive = isInteractiveBeforePause;

            webViewImpl.Resume();

            foreach (var actionHandler in GetAllActionsHandlers())
                actionHandler.Resume();
        }

        /// <summary>
        /// Unlike CheckTitleChanged, this updates the title and raises titleChanged without
        /// notifying the action handlers.
        /// </summary>
        public void ChangeTitle(string changedTitle)
        {
            nowTitle = changedTitle;
            if (titleChanged != null)
            {
                titleChanged(this, nowTitle);
            }
        }
        /// <summary>
        /// The Add methods register on the current implementation, so a call made before Init only
        /// logs and registers nothing; after UnInit and Init, listeners must be added again.
        /// </summary>
        public void AddCursorChanged(UnityEngine.Events.UnityAction<CursorType> cursorEvent)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("[WebView::AddCursorChanged] webViewImpl is null");
                return;
            }
            webViewImpl.onCursorChanged.AddListener(cursorEvent);
        }

        public void RemoveCursorChanged(UnityEngine.Events.UnityAction<CursorType> cursorEvent)
        {
            if (webViewImpl != null)
            {
                webViewImpl.onCursorChanged.RemoveListener(cursorEvent);
            }
        }

        public void AddEditableChanged(UnityEngine.Events.UnityAction<string, bool, bool> editiableEvent)
        {
            if (webViewImpl == null)
            {
                Debug.Log("[WebView::AddEditableChanged] webViewImpl is null");
                return;
            }
            Debug.Log("[WebView::AddEditableChanged] webViewImpl  AddEditableChanged AddListener " + editiableEvent);
            webViewImpl.onNodeEditableChanged.AddListener(editiableEvent);
        }

        public void RemoveEditableChanged(UnityEngine.Events.UnityAction<string, bool, bool> editiableEvent)
        {
            if (webViewImpl != null)
            {
                webViewImpl.onNodeEditableChanged.RemoveListener(editiableEvent);
                    Debug.Log("[WebView::AddEditableChanged] webViewImpl RemoveEditableChanged RemoveListener " + editiableEvent);
            }
        }

        public void AddUrlChanged(UnityEngine.Events.UnityAction<string, string> urlChangeEvent)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("WebView::AddUrlChanged] webViewImpl is null");
                return;
            }
            Debug.Log("WebView::AddUrlChanged]");
            webViewImpl.onUrlChanged.AddListener(urlChangeEvent);
        }

        public void RemoveUrlChanged(UnityEngine.Events.UnityAction<string, string> urlChangeEvent)
        {
            if (webViewImpl != null)
            {
                webViewImpl.onUrlChanged.RemoveListener(urlChangeEvent);
            }
        }

        public void AddOnMessage(UnityEngine.Events.UnityAction<string, string> onMessageEvent)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("WebView::AddOnMessage] webViewImpl is null");
                return;
            }
            webViewImpl.onMessage.AddListener(onMessageEvent);
        }

        public void RemoveOnMessage(UnityEngine.Events.UnityAction<string, string> onMessageEvent)
        {
            if (webViewImpl != null)
            {
                webViewImpl.onMessage.RemoveListener(onMessageEvent);
            }
        }

        public void AddOnLoadFailed(UnityEngine.Events.UnityAction urlLoadFailEvent)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("WebView::AddOnLoadFailed] webViewImpl is null");
                return;
            }
            Debug.Log("WebView::AddOnLoadFailed]");
            webViewImpl.onLoadFailed.AddListener(urlLoadFailEvent);
        }

        public void RemoveOnLoadFailed(UnityEngine.Events.UnityAction urlLoadFailEvent)
        {
            if (webViewImpl != null)
            {
                webViewImpl.onLoadFailed.RemoveListener(urlLoadFailEvent);
            }
        }

        public void AddOnTerminated(UnityEngine.Events.UnityAction<string> terminatedEvent)
        {
            if (webViewImpl == null)
            {
                Debug.LogError("WebView::AddOnTerminated] webViewImpl is null");
                return;
            }
            Debug.Log("WebView::AddOnTerminated]");
            webViewImpl.onTerminated.AddListener(terminatedEvent);
        }

        public void RemoveOnTerminated(UnityEngine.Events.UnityAction<string> terminatedEvent)
        {
            if (webViewImpl != null)
            {
                webViewImpl.onTerminated.RemoveListener(terminatedEvent);
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller that edits it changes what GoBack,
        /// GoForward and RecordUrlToHistory see.
        /// </summary>
        public List<string> GetUrlHistory()
        {
            return urlHistory;
        }


        /// <summary>
        /// Keeps the caller's list reference and index without checking either; an index of -1 or
        /// below makes the next RecordUrlToHistory clear that list.
        /// </summary>
        public void SetUrlHistory(List<string> oldHistory, int nowIdx)
        {
            urlHistory = oldHistory;
            nowAtHistoryIdx = nowIdx;
        }

        /// <summary>
        /// Only the entries are removed; nowAtHistoryIdx is left as it was, and RecordUrlToHistory
        /// later clamps it to Count - 1, which is -1 for an empty list.
        /// </summary>
        public void ClearUrlHistory()
        {
            Debug.Log("[WebView::ClearUrlHistory]");
            urlHistory.Clear();
        }

        /// <summary>
        /// Used for URL change events that carry no URL; each handler receives the last known
        /// nowUrl together with the new title.
        /// </summary>
        private void CheckTitleChanged(string title)
        {
            nowTitle = title;
                    foreach (var fitActionHandler in actionHandlers)
            {
                fitActionHandler.OnTitleChanged(nowUrl, title);
            }

            if (titleChanged != null)
            {
                titleChanged(this, nowTitle);
            }
        }

        /// <summary>
        /// Loading-page URLs from WebViewSettings are never recorded, and any single handler
        /// returning true from IsSkipUrlToHistory is enough to stop recording.
        /// </summary>
        bool IsNeedRecordUrlToHistory(string url)
        {
            if (WebViewSettings.IsLoadingPageUrl(url))
            {
                return false;
            }
            foreach (var fitActionHandler in actionHandlers)
            {
                if (fitActionHandler.IsSkipUrlToHistory(url))
                {
                    Debug.Log("[WebView::onUrlChanged] IsSkipUrlToHistory is true");
                    return false;
                }
            }
            return true;
        }
        void OnUrlChanged(string url, string title)
        {
            // Only the logged copy is masked; handlers, the user agent check and the history all
            // receive the original URL.
            string url_secret = Utilities.EncryptUtility.GetReplaceString(url, 8, 8, '*');
            Debug.Log("[WebView::onUrlChanged] changedUrl:'" + url_secret + "', title:" + title);

            // One exact page title posts DisableWebViewLoadingEvent on the event bus, whether or
            // not a URL came with it.
            if (!string.IsNullOrEmpty(title) && title== "Welcome to BRARIBEX") {
                Debug.Log("[WebView::onUrlChanged] changedUrl: disable web view loading event");
                CommonComponent.EventBus.TriggerEvent<DisableWebViewLoadingEvent>(new DisableWebViewLoadingEvent());
            }

            // An empty URL is treated as a title-only update: nowUrl, the history and the user
            // agent stay as they are.
            if (string.IsNullOrEmpty(url))
            {
                CheckTitleChanged(title);
                return;
            }
            nowUrl = url;
            int idxHandler = 0;
            foreach(var fitActionHandler in actionHandlers)
            {
                Debug.Log(string.Format("[WebView::onUrlChanged] do IWebViewActionHandler: {0}", idxHandler));
                fitActionHandler.OnUrlChanged(url, title);
            }

            // This runs before recording; if it switches the user agent, ResetUrl starts a reload,
            // and the URL is still recorded just below.
            SetUserAgentByUrlWhenAutoChangedUA(url);
            if (IsNeedRecordUrlToHistory(url))
            {
                RecordUrlToHistory(url);
            }
        }
        /// <summary>
        /// Every condition must pass in this order: a mobile platform, a URL that does not contain
        /// blankURL, no handler whose IsUrlAutoChangeUA claims the URL, no per-instance opt-out,
        /// and the shared request flag set. Only then is SetUserAgent(true) called.
        /// </summary>
        void SetUserAgentByUrlWhenAutoChangedUA(string url)
        {
            Debug.Log("[WebView::SetUserAgentByUrlWhenAutoChangedUA] start.");
             if (!Application.isMobilePlatform)  {
                return;
            }
            if (url.Contains(blankURL))
            {
                return;
            }
            if (IsUrlAutoChangeUAInAllActionHnadler(url))
            {
                return;
            }

            if (DisableAutoChangeUserAgent)
            {
                return;
            }

            if (!IsAutoChangeUserAgentToDesktop)
            {
                return;
            }

            Debug.Log("[WebView::SetUserAgentByUrlWhenAutoChangedUA] SetUserAgent to true " + url);
            SetUserAgent(true);
            // Cleared after the first switch, so it runs at most once per request across all
            // instances until the flag is set again.
            IsAutoChangeUserAgentToDesktop = false;
            ResetUrl(url);
        }

        public void ResetUrl(string url)
        {
            // Both loads use the immediate flag, so they bypass the hidden-view deferral in
            // SetUrl. The blank page is never recorded because it contains blankURL, and the
            // isLoaded value passed to the callback is ignored.
            SetUrl(blankURL, true, (isLoaded) =>
            {
                Debug.Log("[WebView::ResetUrl] url:" + SyncStringUtils.GetHideString(url, 20));
                // By the time the blank page reports back, OnUrlChanged has recorded url, so that
                // entry is removed first; loading url again records it once, which leaves a single
                // entry for it.
                if (IsNeedRecordUrlToHistory(url))
                {
                    RemoveTopHistory();
                }
                SetUrl(url, true);
            });
        }
        /// <summary>
        /// Works like a browser history: nothing is recorded before initialization or for blank
        /// pages. Any forward entries are dropped, and the URL is appended unless it already equals
        /// the current entry, so a reload does not create a duplicate.
        /// </summary>
        private void RecordUrlToHistory(string url)
        {
            if (!isInitialized)
            {
                return;
            }
            if (url.Contains(blankURL))
            {
                return;
            }
            // With no current position the old entries are discarded; for example, after
            // SetUrlHistory(list, -1) the next recorded URL starts a new list holding only itself.
            if (nowAtHistoryIdx <= -1)
            {
                urlHistory.Clear();
                nowAtHistoryIdx = -1;
                Debug.Log("[WebView::RecordUrlToHistory] nowAtHistoryIdx zero");
            }
            else if (nowAtHistoryIdx >= urlHistory.Count)
            {
                // An index past the end is pulled back to the last entry; for an emptied list that
                // gives -1, and the URL then becomes entry 0.
                Debug.Log(string.Format("[WebView::RecordUrlToHistory] nowAtHistoryIdx >= urlHistory count reset, nowAtHistoryIdx:{0}, count:{1}",
                    nowAtHistoryIdx, urlHistory.Count));
                nowAtHistoryIdx = urlHistory.Count - 1;
            }

            string oriUrlAtThisIdx = string.Empty;

            // With an index of -1 the comparison value stays empty, so any non-empty URL counts as
            // new.
            if (nowAtHistoryIdx >= 0 && nowAtHistoryIdx < urlHistory.Count)
            {
                oriUrlAtThisIdx = urlHistory[nowAtHistoryIdx];
            }

            if (url != oriUrlAtThisIdx)
            {
                Debug.Log(string.Format("[WebView::RecordUrlToHistory] nowAtHistoryIdx:{0}, oriUrlAtIdx:{1}", nowAtHistoryIdx, SyncStringUtils.GetHideStringEx(oriUrlAtThisIdx, 20)));
                // For example, [a, b, c] at index 0 with a new URL d gives redundant = 3 - 0 - 1 =
                // 2; b and c are removed, d is appended, and the list becomes [a, d] at index 1.
                int redundant = urlHistory.Count - nowAtHistoryIdx - 1;
                if (redundant > 0)
                {
                    urlHistory.RemoveRange(nowAtHistoryIdx+1, redundant);
                }
                urlHistory.Add(url);
                nowAtHistoryIdx++;
            }
            else
            {
                Debug.Log("[WebView::RecordUrlToHistory] Input url already in history..");
            }
            Debug.Log(string.Format("[WebView::RecordUrlToHistory] url history count: {0}", urlHistory.Count));
        }

        public void RemoveTopHistory()
        {
            Debug.Log(String.Format("[WebView::RemoveTopHistory] nowAtHistoryIdx:{0}", nowAtHistoryIdx));
            // Index 0 is refused, so the first entry is never removed by this method.
            if (nowAtHistoryIdx <= 0 || urlHistory.Count <= 0)
            {
                Debug.Log(String.Format("[WebView::RemoveTopHistory] no need to do return, nowAtHistoryIdx:{0}, count:{1}", nowAtHistoryIdx, urlHistory.Count));
                return;
            }
            Debug.Log(String.Format("[WebView::RemoveTopHistory] remove idx:{0}, {1}", nowAtHistoryIdx, urlHistory[nowAtHistoryIdx]));
            // Removes the current entry, which is not necessarily the last one, and moves back to
            // the entry before it.
            urlHistory.RemoveAt(nowAtHistoryIdx);
            nowAtHistoryIdx--;
        }

        void OnMessage(string type, string value)
        {
            // Type and value are logged in full, and every handler receives each message whatever
            // its type.
            Debug.Log("[WebView::OnMessage] type:" + type + ", value:" + value);
            foreach (var fitActionHandler in actionHandlers)
            {
                fitActionHandler.OnMessage(type, value);
            }
        }

        void OnLoadProgressChanged(int status, float progress)
        {
            Debug.Log(string.Format("[WebView::OnLoadProgressChanged] status:{0}, progress:{1}", status, progress));
            var parm = new WebViewLoadProgressParm();
            // The integer is cast directly to the enum, so it maps by declaration order: 0
            // Started, 1 Finished, 2 Failed, 3 Updated; any other value stays as an unnamed enum
            // value.
            parm.status = (ProgressChangeType)status;
            parm.progress = progress;
            loadStatusChanged?.Invoke(this, parm);
        }
        public void HideScrollBar()
        {
            Debug.Log("[WebView::HideScrollBar]");
            if (webViewImpl != null)
            {
                webViewImpl.HideScrollBar();
                return;
            }
            Debug.LogError("[WebView::HideScrollBar]: webViewImpl is null");
        }

        /// <summary>
        /// SetUrl writes these while the view is hidden, and Show(true) reads and clears them; a
        /// null pendingSetUrl means nothing is waiting.
        /// </summary>
        Action<bool> setUrlAction;
        string pendingSetUrl;
        /// <summary>
        /// Saved by Pause and copied back into isInteractive by Resume.
        /// </summary>
        bool isInteractiveBeforePause = false;
        /// <summary>
        /// The order of these members must match the status integers the implementation reports,
        /// because OnLoadProgressChanged casts them without mapping.
        /// </summary>
        public enum ProgressChangeType
        {
            Started,
            Finished,
            Failed,
            Updated
        }
        /// <summary>
        /// A new instance is created for each progress event, so subscribers can keep the reference
        /// they receive.
        /// </summary>
        public class WebViewLoadProgressParm
        {
            public ProgressChangeType status;
            public float progress;
        }
    }
}
