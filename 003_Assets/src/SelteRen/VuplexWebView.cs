/*
 * Wraps a Vuplex WebViewPrefab behind the IWebView base class so the rest of the program can load
 * pages, send keyboard and pointer input, zoom, and read the rendered texture or material. Awake
 * builds platform-specific options and creates the prefab, and for the first instance in the
 * process it restarts the browser process and applies global settings such as autoplay and the
 * user agent. The prefab's Initialized event then hooks the web view events, loads the stored url
 * and starts a watchdog that rebuilds the prefab through Pause and Resume if initialization
 * stalls. After a finished page load a polling script is injected; its posted messages on focus,
 * password fields and cursor shape reach WebView_MessageEmitted, which raises callbacks. Popups
 * pass to the next created instance through a static web view field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuplex.WebView;

namespace SelteRen
{
    public class VuplexWebView : IWebView
    {
        /// <summary>
        /// Static and mutable: the static SetUserAgent(string) replaces it on Windows, and the next
        /// Awake that finds isInitializedParms cleared applies the new value to the whole process.
        /// </summary>
        private static string userAgent = "VIVERSEFORBUSINESS Mozilla/5.0 (Macintosh; " +
            "Intel Mac OS X 10_15_7) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/128.0.0.0 Safari/537.36";
        /// <summary>
        /// Same string as userAgent plus one extra leading token; Awake picks it when
        /// PDSSettingsUtils.ForceStageServerLocationConfig is set.
        /// </summary>
        private static string stageUserAgent = "VIVERSEFORBUSINESS HTCVRSDET Mozilla/5.0 (Macintosh; " +
            "Intel Mac OS X 10_15_7) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/128.0.0.0 Safari/537.36";

        /// <summary>
        /// Recreated by Pause and Resume, so handlers and settings attached to it must be reapplied
        /// after each rebuild, which InitWebViewPrefab and Resume do.
        /// </summary>
        private WebViewPrefab _webViewPrefab;

        /// <summary>
        /// Gate for SetUrl, TypeText, PressKey, navigation and Resize; set either right in the
        /// Initialized handler on Windows and Mac or on the first Finished load on other platforms.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// While true, the next Finished progress event only marks the view initialized and
        /// returns, without injecting the page script.
        /// </summary>
        private bool onFirstLoad = true;

        private bool isShow;

        /// <summary>
        /// One-shot callback from SetUrl: it gets false on Started and Updated progress and true on
        /// Finished or Failed, after which it is cleared.
        /// </summary>
        private System.Action<bool> specialOnLoadedAction;

        /// <summary>
        /// Pending zoom written by Zoom and applied later by SetZoomByInterval; needSetZoom marks
        /// that a value is waiting.
        /// </summary>
        private float tmpZoom;

        private bool needSetZoom;

        /// <summary>
        /// Last zoom actually applied, returned by GetZoom and used by Zoom as the reference when
        /// useGecko is false.
        /// </summary>
        private float zoomFactor = 1.0f;

        private bool useGecko = true;

        /// <summary>
        /// Set to false in Awake on Windows and Mac and exposed only through IsGecko.
        /// </summary>
        private bool isGecko = false;

        private bool isUseRenderTexture = true;

        private bool isFixedRenderTextureSize = false;

        private int fixedRenderTextureWidth = 1280;

        private int fixedRenderTextureHeight = 720;

        /// <summary>
        /// Holds a popup web view from a PopupRequested event until the next InitWebViewPrefab on
        /// any instance wraps it and clears it.
        /// </summary>
        private static bool isInitializeGecko = false;

        private static Vuplex.WebView.IWebView webviewForPopup = null;

        /// <summary>
        /// Read when the prefab initializes, so changing it affects only prefabs initialized
        /// afterwards.
        /// </summary>
        public static PopupMode PopupMode = PopupMode.LoadInNewWebView;

        /// <summary>
        /// Last url reported to onUrlChanged; repeated UrlChanged events with the same url are not
        /// reported again.
        /// </summary>
        private string changedUrl = "";

        private INewWebViewUISpawner uiSpawner;

        /// <summary>
        /// Kept so Resume can rebuild the prefab with the same platform plugin choice.
        /// </summary>
        private WebViewOptions option;

        /// <summary>
        /// Kept so Resume can put the same mesh on a rebuilt prefab.
        /// </summary>
        private Mesh nowMesh;

        private Coroutine checkIsInitialzationCoroutine;

        /// <summary>
        /// Remembered so a later isPasswordElement message can report the editable state alongside
        /// the password flag.
        /// </summary>
        private bool nowIsEditable;

        /// <summary>
        /// Process-wide flag: true once the browser process has been restarted and global settings
        /// applied, so later Awake calls skip that work.
        /// </summary>
        private static bool isInitializedParms = false;

        public bool IsGecko 
        { 
            get { return this.isGecko; }
        }

        public bool IsUseRenderTexture 
        {
            get { return this.isUseRenderTexture; }
        }

        /// <summary>
        /// Async void, so the caller does not wait: onInstanceAwakeDone fires and isAwakeDone is
        /// set only after the first instance's awaited browser process restart completes.
        /// </summary>
        async void Awake()
        {
            option = new WebViewOptions
            {
                clickWithoutStealingFocus = false,
                disableVideo = false,
            };
            // On Windows and Mac the native plugin is forced; on other platforms preferredPlugins
            // stays null, which later stops the CloseRequested handler from being attached.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                option.preferredPlugins = new WebPluginType[] { WebPluginType.Windows };
                isGecko = false;
            }
            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                option.preferredPlugins = new WebPluginType[] { WebPluginType.Mac };
                isGecko = false;
            }
            InitWebViewPrefab(option);
            Debug.Log("[VuplexWebView::Awake] InitWebViewPrefab");
            // Global settings are applied once per process; a failure in any call is logged and
            // the flag is still set, so it is not retried until SetUserAgent(string) clears it.
            if (!isInitializedParms)
            {
                try
                {
                    // Restarting the browser process first lets the autoplay, camera and user
                    // agent settings that follow apply to a fresh process.
                    await StandaloneWebView.TerminateBrowserProcess();
                    Web.SetAutoplayEnabled(true);
                    Web.SetCameraAndMicrophoneEnabled(false);
                    // Four user agents result: with IsChinaSku a fixed prefix is added before the
                    // chosen string, and ForceStageServerLocationConfig picks the stage string
                    // over the production one in both cases.
                    if (VRMeeting.Version.IsChinaSku)
                    {
                        Debug.Log("[VuplexWebView::Awake] SetUserAgent IsChinaSku: true");
                        if (VRMeeting.PDSSettingsUtils.ForceStageServerLocationConfig)
                        {
                            Web.SetUserAgent("VFBCN_avatar " + stageUserAgent);
                        }
                        else
                        { 
                            Web.SetUserAgent("VFBCN_avatar " + userAgent);
                        }
                    }
                    else
                    {
                        if (VRMeeting.PDSSettingsUtils.ForceStageServerLocationConfig)
                        {
                            Debug.Log("[VuplexWebView::Awake] SetUserAgent Stage");
                            Web.SetUserAgent(stageUserAgent);
                        }
                        else
                        {
                            Debug.Log("[VuplexWebView::Awake] SetUserAgent Production");
                            Web.SetUserAgent(userAgent);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.LogWarning("Vuplex VuplexWebView -- SetUserAgent or SetAutoplayEnabled: " + ex.ToString());
                }
                isInitializedParms = true;
            }

            onInstanceAwakeDone?.Invoke();
            isAwakeDone = true;            
        }


        private void DisableAndroidGeckoLog()
        {
        }

        /// <summary>
        /// Creates the prefab, places it under this object, configures texture output and
        /// subscribes Initialized, where page loading and the watchdog start; it is called from
        /// Awake and again from Resume.
        /// </summary>
        void InitWebViewPrefab(WebViewOptions option)
        {
            // A pending popup web view is wrapped instead of creating a new 1 by 1 view, and its
            // url becomes this instance's url; clearing the static afterwards lets only one
            // instance take each popup.
            if(webviewForPopup == null)
            {
                _webViewPrefab = WebViewPrefab.Instantiate(1, 1, option);
            }
            else
            {
                _webViewPrefab = WebViewPrefab.Instantiate(webviewForPopup);
                Debug.Log($"[VuplexWebView::InitWebViewPrefab] has webviewForPopup url {webviewForPopup.Url}");
                url = webviewForPopup.Url;
                webviewForPopup = null;
            }

            // Placed half a unit above this object's origin and turned 180 degrees about Y
            // relative to it.
            _webViewPrefab.transform.parent = this.transform;
            _webViewPrefab.transform.localPosition = new Vector3(0f, 0.5f, 0f);
			_webViewPrefab.transform.localRotation = Quaternion.Euler(0f, -180f, 0f);
            _webViewPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
            _webViewPrefab.ScrollingEnabled = true;
            _webViewPrefab.ScrollingSensitivity = 0.3f;

            // Render texture settings come from fields so values changed by SetUseRenderTexture or
            // SetFixedRenderTextureSize survive a rebuild.
            _webViewPrefab.GetComponent<MipmappedTextureUpdater>().IsUseRenderTexture = isUseRenderTexture;
            _webViewPrefab.GetComponent<MipmappedTextureUpdater>().SetFixedRenderTextureSize(isFixedRenderTextureSize, fixedRenderTextureWidth, fixedRenderTextureHeight);
            Debug.Log($"[VuplexWebView::InitWebViewPrefab] MipmappedTextureUpdater IsUseRenderTexture:{isUseRenderTexture}, isFixedRenderTextureSize:{isFixedRenderTextureSize}, fixedRenderTextureWidth:{fixedRenderTextureWidth}, fixedRenderTextureHeight:{fixedRenderTextureHeight}");
            // Runs once the underlying web view exists, so events can only be hooked and pages
            // loaded from here.
            _webViewPrefab.Initialized += (sender, e) =>
            {
                Debug.Log("[VuplexWebView::InitWebViewPrefab] do Initialize start..");
                InitAndRegisterEvents(option);

                // Reset on every initialization; desktop platforms clear it again below, so only
                // other platforms wait for the first Finished load to count as initialized.
                onFirstLoad = true;

                if (Application.platform == RuntimePlatform.WindowsPlayer 
                    || Application.platform == RuntimePlatform.WindowsEditor
                    || Application.platform == RuntimePlatform.OSXEditor
                    || Application.platform == RuntimePlatform.OSXPlayer)
                {
                    initialized = true;
                    if (onInitialized != null)
                    {
                        onInitialized.Invoke();
                    }
                    onFirstLoad = false;
                }

                Debug.Log("[VuplexWebView::InitWebViewPrefab] do Initialize with url:" + url);

                // A url given to SetUrl before initialization, or taken from a popup, is loaded
                // here; with none, about:blank is loaded so a Finished event still follows.
                if (!string.IsNullOrEmpty(url))
                {
                    _webViewPrefab.WebView.LoadUrl(url);
                }
                else
                {
                    Debug.Log("[VuplexWebView::InitWebViewPrefab] Load blank page...");
                    _webViewPrefab.WebView.LoadUrl("about:blank");
                }

                // Any earlier watchdog is stopped so only one runs for the current prefab.
                if(checkIsInitialzationCoroutine != null)
                {
                    StopCoroutine(checkIsInitialzationCoroutine);
                    checkIsInitialzationCoroutine = null;
                }
                checkIsInitialzationCoroutine = StartCoroutine(CheckIsInitialzation());
            };
            this.transform.localPosition = new Vector3(0f, 0f, 0f);

            // A spawner set before this rebuild is registered again, because its Initialized
            // handler belonged to the destroyed prefab.
            if (uiSpawner != null)
            {
                SetNewBrowserUISpawner(uiSpawner);
            }

            // Polls every 0.35 seconds so zoom requests made before the web view exists are
            // applied once it does.
            InvokeRepeating("SetZoomByInterval", 0, 0.35f);
        }

        /// <summary>
        /// Watchdog: each pass waits one real-time second and then checks initialized. The loop
        /// runs for nowWaitSeconds 0 through 5, so about six seconds pass before Pause and Resume
        /// destroy and rebuild the prefab; the rebuilt prefab's Initialized handler starts a new
        /// watchdog, so the check repeats for every rebuild.
        /// </summary>
        IEnumerator CheckIsInitialzation()
        {
            Debug.Log("[VuplexWebView::CheckIsInitialzation]");
            int maxWaitSeconds = 5;
            int nowWaitSeconds = 0;
            while (nowWaitSeconds <= maxWaitSeconds)
            {
                Debug.Log($"[VuplexWebView::CheckIsInitialzation] nowWaitSeconds:{nowWaitSeconds}");
                yield return new WaitForSecondsRealtime(1);
                nowWaitSeconds++;

                if (initialized)
                {
                    Debug.Log($"[VuplexWebView::CheckIsInitialzation] initialized:{initialized} break");
                    yield break;
                }
            }
            Debug.Log("[VuplexWebView::CheckIsInitialzation] still not Initialzation destroy and new it again");
            this.Pause();
            this.Resume();
        }

        /// <summary>
        /// Destroys the prefab's game object; any call that uses _webViewPrefab afterwards needs
        /// Resume to have run first.
        /// </summary>
        void DestroyWebViewPrefab()
        {
            Destroy(_webViewPrefab.gameObject);
            _webViewPrefab = null;
        }

        /// <summary>
        /// Subscribes this class's handlers to the new web view; called from the Initialized
        /// handler, so each rebuild subscribes fresh handlers on a fresh web view.
        /// </summary>
        void InitAndRegisterEvents(WebViewOptions option)
        {
            Debug.Log("[VuplexWebView::InitAndRegisterEvents]");
            _webViewPrefab.WebView.MessageEmitted += WebView_MessageEmitted;
            _webViewPrefab.WebView.LoadProgressChanged += new System.EventHandler<ProgressChangedEventArgs>(OnLoadProgressChangedFunc);
            _webViewPrefab.WebView.UrlChanged += new System.EventHandler<UrlChangedEventArgs>(OnUrlChangedFunc);
            _webViewPrefab.WebView.TitleChanged += new System.EventHandler<EventArgs<string>>(OnTitleChangedFunc);
            _webViewPrefab.WebView.LoadFailed += new System.EventHandler<LoadFailedEventArgs>(OnLoadFailed);
            _webViewPrefab.WebView.Terminated += new System.EventHandler<TerminatedEventArgs>(OnTerminatedFunc);
            // CloseRequested is hooked only when the first preferred plugin is AndroidGecko,
            // Windows or Mac; with preferredPlugins left null, as on platforms other than Windows
            // and Mac, it is not hooked.
            if (option.preferredPlugins != null && option.preferredPlugins[0] != WebPluginType.Android)
            {
                if (option.preferredPlugins[0] == WebPluginType.AndroidGecko
                    || option.preferredPlugins[0] == WebPluginType.Windows
                    || option.preferredPlugins[0] == WebPluginType.Mac)
                {
                    _webViewPrefab.WebView.CloseRequested += new System.EventHandler((s3, e3) => 
                    {
                        Debug.Log("[VuplexWebView::CreateInstance] CloseRequested");
                        // A close request from the page destroys this prefab and asks the spawner
                        // to remove the popup object.
                        _webViewPrefab.Destroy();
                        uiSpawner.DestroyPopupWebviewObj();
                    });
                }
            }
        }

        /// <summary>
        /// Handles JSON messages posted by page scripts, including the script injected after page
        /// loads. The type field picks the branch and the value is read as a string; every branch
        /// logs the value but returns before raising a callback while the view is hidden.
        /// </summary>
        private void WebView_MessageEmitted(object sender, EventArgs<string> e)
        {
            string typeString = e.Value;
            string type = JsonUtility.FromJson<Vuplex.WebView.Internal.BridgeMessage>(typeString).type;
            if (type == "isEditableChanged")
            {
                string isElementEditableString = Vuplex.WebView.Internal.StringBridgeMessage.ParseValue(typeString);
                Debug.Log("VuplexWebView:WebView_MessageEmitted -- isEditableChanged:" + isElementEditableString);
                if (!isShow) return;
                if (onNodeEditableChanged != null)
                {
                    nowIsEditable = false;
                    // Only the exact string "true" counts as editable; any other value, such as
                    // "false", clears the state.
                    if (isElementEditableString == "true")
                    {
                        nowIsEditable = true;
                    }
                    else
                    {
                        nowIsEditable = false;
                    }
                    onNodeEditableChanged.Invoke("", nowIsEditable, false);
                }
            }
            else if (type == "isPasswordElement")
            {
                string isElementPasswordString = Vuplex.WebView.Internal.StringBridgeMessage.ParseValue(typeString);
                Debug.Log("VuplexWebView:WebView_MessageEmitted -- isPasswordElement:" + isElementPasswordString);
                if (!isShow) return;
                if (onNodeEditableChanged != null)
                {
                    bool isPassword = false;
                    if (isElementPasswordString == "true")
                    {
                        isPassword = true;
                    }
                    else
                    {
                        isPassword = false;
                    }
                    // The password flag is sent together with the editable state last stored from
                    // an isEditableChanged message.
                    onNodeEditableChanged.Invoke("", nowIsEditable, isPassword);
                }
            }
            else if (type == "cursorTypeChanged")
            {
                string cursorTypeString = Vuplex.WebView.Internal.StringBridgeMessage.ParseValue(typeString);
                Debug.Log("VuplexWebView:WebView_MessageEmitted -- cursorTypeChanged:" + cursorTypeString);
                if (!isShow) return;
                if (onCursorChanged != null)
                {
                    // Cursor values map as default or auto to Pointer, text to IBeam and pointer
                    // to Hand; any other CSS cursor, such as "move", is reported as Pointer.
                    CursorType cursorType = CursorType.Pointer;
                    if(cursorTypeString == "default" || cursorTypeString == "auto")
                    {
                        cursorType = CursorType.Pointer;
                    }
                    else if(cursorTypeString == "text")
                    {
                        cursorType = CursorType.IBeam;
                    }
                    else if(cursorTypeString == "pointer")
                    {
                        cursorType = CursorType.Hand;
                    }
                    onCursorChanged.Invoke(cursorType);
                }
            }
            else if (type == "OnMessage")
            {
                string strValue = Vuplex.WebView.Internal.StringBridgeMessage.ParseValue(typeString);
                Debug.Log("VuplexWebView:WebView_MessageEmitted -- onMessage:" + strValue);
                if (!isShow) return;
                // The value is split at commas and its first two parts are passed on, so
                // "name,data" yields ("name", "data").
                string[] splitValue = strValue.Split(',');
                onMessage.Invoke(splitValue[0], splitValue[1]);

            }
        }

        private void OnPageLoadFailed(object sender, System.EventArgs e)
        {
            UnityEngine.Debug.LogErrorFormat("[VuplexWebView:OnPageLoadFailed] Url:{0}",
                                            _webViewPrefab.WebView?.Url ?? string.Empty);
            if (onLoadFailed != null)
            {
                onLoadFailed.Invoke();
            }
        }

        /// <summary>
        /// Logs the web view's current url, or an empty string without a web view, and raises
        /// onLoadFailed with no details.
        /// </summary>
        private void OnLoadFailed(object sender, LoadFailedEventArgs e)
        {
            UnityEngine.Debug.LogErrorFormat("[VuplexWebView:OnLoadFailed] Url:{0}",
                                            _webViewPrefab.WebView?.Url ?? string.Empty);
            if (onLoadFailed != null)
            {
                onLoadFailed.Invoke();
            }
        }

        /// <summary>
        /// Forwards the termination type as its enum name string.
        /// </summary>
        private void OnTerminatedFunc(object sender, TerminatedEventArgs e)
        {
            UnityEngine.Debug.LogErrorFormat("[VuplexWebView:OnTerminatedFunc] Url:{0} Type:{1}",
                                            _webViewPrefab.WebView?.Url ?? string.Empty, e.Type);
            if (onTerminated != null)
            {
                onTerminated.Invoke(e.Type.ToString());
            }
        }

        /// <summary>
        /// Last progress type and value, updated on every LoadProgressChanged event before
        /// callbacks run.
        /// </summary>
        private ProgressChangeType nowProgressType;
        private float progress;
        /// <summary>
        /// Forwards every progress event as an int type plus a value, drives the one-shot SetUrl
        /// callback, and on Finished either completes first-load initialization or injects the
        /// state-polling script.
        /// </summary>
        private void OnLoadProgressChangedFunc(object sender, ProgressChangedEventArgs e)
        {
            UnityEngine.Debug.LogFormat("[VuplexWebView:OnLoadProgressChangedFunc] Type:{0} Progress:{1}",
                                        e.Type, e.Progress);

            nowProgressType = e.Type;
            progress = e.Progress;
            if(onLoadProgressChanged != null)
            {
                onLoadProgressChanged.Invoke((int)nowProgressType, progress);
            }
            if (e.Type == ProgressChangeType.Started || e.Type == ProgressChangeType.Updated)
            {
                if (specialOnLoadedAction != null)
                {
                    specialOnLoadedAction(false);
                }
            }
            if (e.Type == ProgressChangeType.Finished)
            {
                Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, ");
                // On platforms that wait for a page load, the first Finished event sets
                // initialized, raises onInitialized once, and returns without injecting the script
                // or calling the SetUrl callback.
                if (onFirstLoad)
                {
                    Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] Finished and enter OnFirstLoad");
                    if (!initialized)
                    {
                        Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] enter initialized");
                        initialized = true;
                        if (onInitialized != null)
                        {
                            onInitialized.Invoke();
                        }
                    }
                    onFirstLoad = false;
                    Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, return when onFirstLoad");
                    return;
                }

                Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, Execute java script..}");

                // Injects a script that every 100 ms compares the focused element, editable and
                // password state and hovered cursor against its last values and posts a message
                // only when one changes. A focus change first posts editable false, so a switch
                // between two inputs still produces a false then true pair. Links with an auto
                // cursor report pointer, and inputs with an auto cursor report text for type text,
                // pointer for buttons, and auto otherwise. The script is injected on each Finished
                // load after the first-load case.
                _webViewPrefab.WebView?.ExecuteJavaScript(@"setInterval(sendMessageToCSharp, 100);

var isElementEditable = false;
var isElementPassword = false;
var nowCursorType = 'auto';
var preFocusElement = null;

function sendMessageToCSharp()
{
  if(preFocusElement !== document.activeElement)
  {
    isElementEditable = false;
    window.vuplex.postMessage({ type: 'isEditableChanged', value: isElementEditable });
  }
  var isEditable = focusedElementIsEditable();
  if(isElementEditable != isEditable)
  {
      isElementEditable = isEditable;
      console.log(""sendMessageToCSharp isElementEditable is "" + isElementEditable);
      window.vuplex.postMessage({ type: 'isEditableChanged', value: isEditable });
  }

  var isPassword = isPasswordElement();
  if(isElementPassword != isPassword)
  {
	  isElementPassword = isPassword;
      console.log(""sendMessageToCSharp isElementPassword is "" + isElementPassword);
	  window.vuplex.postMessage({ type: 'isPasswordElement', value: isPassword });
  }
  
   var cursorType = getCursorType();
   if(nowCursorType != cursorType)
   {
      nowCursorType = cursorType;
      console.log(""sendMessageToCSharp cursorType is "" + cursorType);
      window.vuplex.postMessage({ type: 'cursorTypeChanged', value: cursorType });
   }

   preFocusElement = document.activeElement;
}

function getCursorType()
{
    var elements  = document.querySelectorAll(':hover');
    if (!elements.length) {
        return 'default';
    }
    var element = elements[elements.length - 1];
    var style = window.getComputedStyle(element);
    var cursorType = style.cursor;
    if (cursorType === 'auto' && element.tagName.toLowerCase() === 'a') {
        return 'pointer';
    }
    else if(cursorType === 'auto' && element.tagName.toLowerCase() === 'input')
    {
      var typeName = element.getAttribute('type');
      console.log('typeName:' + typeName);
      if(typeName === 'text')
        return 'text';
      else if(typeName == 'button')
        return 'pointer';
      else
        return 'auto';
    }
    return cursorType || 'default';
}

function focusedElementIsEditable()
{
    var element = document.activeElement;
    if (!element) {
        return false;
    }
    return element instanceof HTMLInputElement || element instanceof HTMLTextAreaElement || element.isContentEditable;
}

function isPasswordElement()
{
    var element = document.activeElement;
    if (!element) {
        return false;
    }
	
	var type = document.activeElement.type;
	if(type == ""password"")
	{
		return true;
	}
	return false;
}");
                Debug.Log("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, Complete java script..}");

                if (specialOnLoadedAction != null)
                {
                    Debug.Log(string.Format("[VuplexWebView:OnLoadProgressChangedFunc] ProgressType:Finished, call specialOnLoadedAction progress:{0}",
                                    e.Progress));
                    // Called with true and cleared, so a later page load does not call it again.
                    specialOnLoadedAction(true);
                    specialOnLoadedAction = null;
                }
            }
            // A failed load also completes the one-shot callback with true, so callers learn the
            // load ended.
            if (e.Type == ProgressChangeType.Failed)
            {
                if (specialOnLoadedAction != null)
                {
                    Debug.Log(string.Format("[VuplexWebView:OnLoadProgressChangedFunc] Failed call specialOnLoadedAction progress:{0}",
                                    e.Progress));
                    specialOnLoadedAction(true);
                    specialOnLoadedAction = null;
                }
            }
        }

        /// <summary>
        /// Stores every url as the current url, but raises onUrlChanged only when it differs from
        /// the last reported one, with an empty title argument.
        /// </summary>
        private void OnUrlChangedFunc(object sender, UrlChangedEventArgs e)
        {
            Debug.Log("[VuplexWebView:OnUrlChangedFunc] ChageType:" + e.Type + ", Is initialize: " + this.initialized);
            this.url = e.Url;
            if (this.changedUrl != e.Url)
            {
                this.changedUrl = e.Url;
                Debug.Log("[VuplexWebView:OnUrlChangedFunc] Invoke url changed callback");
                if (onUrlChanged != null)
                {
                    onUrlChanged.Invoke(changedUrl, string.Empty);
                }
            }
        }

        /// <summary>
        /// Titles reuse onUrlChanged with an empty url argument, so a listener tells url and title
        /// changes apart by which argument is empty.
        /// </summary>
        private void OnTitleChangedFunc(object sender, EventArgs<string> e)
        {
            Debug.Log("[VuplexWebView:OnTitleChangedFunc] EventValue(title):" + e.Value);
            if (onUrlChanged != null)
            {
                Debug.Log("[VuplexWebView::OnTitleChangedFunc] Invoke change callback..");
                onUrlChanged.Invoke(string.Empty, e.Value);
            }
        }

        /// <summary>
        /// Before initialization the url is only stored for the Initialized handler to load, and
        /// OnLoaded is not kept; afterwards the page is loaded and OnLoaded is stored to run on
        /// later progress events.
        /// </summary>
        public override void SetUrl(string nowUrl, System.Action<bool> OnLoaded = null)
        {
            if (!initialized)
            {
                this.url = nowUrl;
                UnityEngine.Debug.Log("[VuplexWebView:setUrl] not initialize,  skip the setUrl");
                return;
            }

            this.url = nowUrl;
            _webViewPrefab.WebView?.LoadUrl(nowUrl);

            specialOnLoadedAction = OnLoaded;
            Debug.Log("[VuplexWebView:setUrl]");
        }

        /// <summary>
        /// Sends the text one character at a time as separate key presses.
        /// </summary>
        public override void TypeText(string text)
        {
            if (!initialized)
            {
                UnityEngine.Debug.Log("not initialize skip the typeText, length:" + text?.Length);
                return;
            }
            for (int i = 0; i < text.Length; i++)
            {
                _webViewPrefab.WebView?.SendKey(text[i].ToString());
            }
        }

        /// <summary>
        /// Maps a fixed set of Unity keys to web key names: Backspace, Return as Enter, F, the four
        /// arrows and Escape; any other key is ignored.
        /// </summary>
        public override void PressKey(KeyCode key)
        {
            if (!initialized)
            {
                UnityEngine.Debug.Log("not initialize skip the pressKey:" + key.ToString());
                return;
            }

            if (key == KeyCode.Backspace)
            {
                _webViewPrefab.WebView?.SendKey("Backspace");
            }

            if (key == KeyCode.Return)
            {
                _webViewPrefab.WebView?.SendKey("Enter");
            }

            if (key == KeyCode.F)
            {
                _webViewPrefab.WebView?.SendKey("F");
            }

            if (key == KeyCode.LeftArrow)
            {
                _webViewPrefab.WebView?.SendKey("ArrowLeft");
            }

            if (key == KeyCode.RightArrow)
            {
                _webViewPrefab.WebView?.SendKey("ArrowRight");
            }

            if (key == KeyCode.UpArrow)
            {
                _webViewPrefab.WebView?.SendKey("ArrowUp");
            }

            if (key == KeyCode.DownArrow)
            {
                _webViewPrefab.WebView?.SendKey("ArrowDown");
            }

            if (key == KeyCode.Escape)
            {
                _webViewPrefab.WebView?.SendKey("Escape");
            }
        }

        public override void GoBack()
        {
            if (!initialized)
            {
                UnityEngine.Debug.Log("not initialize skip the GoBack");
                return;
            }
            _webViewPrefab.WebView?.GoBack();
        }

        public override void GoForward()
        {
            if (!initialized)
            {
                UnityEngine.Debug.Log("not initialize skip the GoForward");
                return;
            }
            _webViewPrefab.WebView?.GoForward();
        }

        public override void Reload()
        {
            if (!initialized)
            {
                UnityEngine.Debug.Log("not initialize skip the reload");
                return;
            }
            _webViewPrefab.WebView?.Reload();
        }

        /// <summary>
        /// Pixel sizes are divided by 1000 before being passed to the prefab, so 1280 by 720
        /// becomes 1.28 by 0.72.
        /// </summary>
        public override void Resize(int width, int height)
            {
            if (!initialized)
            {
                UnityEngine.Debug.Log("not initialize skip the Resize");
                return;
            }
            this._webViewPrefab.Resize(width/1000f,height/1000f);
        }

        public override bool IsShow()
        {
            return isShow;
        }

        /// <summary>
        /// Turns off video-only mode before hiding; the visibility flag also gates the callbacks
        /// raised from page messages.
        /// </summary>
        public override void Show(bool bShow)
        {
            isShow = bShow;
            if (!isShow)
            {
                _webViewPrefab.SetOnlyVideo(false);
            }
            _webViewPrefab.show(isShow);
        }

        public override void Focus()
        {
            _webViewPrefab.WebView?.SetFocused(true);
        }

        public override void Blur()
        {
            _webViewPrefab.WebView?.SetFocused(false);
        }

        public override void Move(UnityEngine.Vector2 mousePos, float deltaX, float deltaY)
        {
            this._webViewPrefab.Move(mousePos, deltaX, deltaY);
        }

        /// <summary>
        /// Called by InvokeRepeating; applies a pending zoom only once both the prefab and its web
        /// view exist, then records it as the current zoom.
        /// </summary>
        private void SetZoomByInterval()
        {
            if (needSetZoom)
            {
                if (_webViewPrefab == null)
                {
                    return;
                }
                if (_webViewPrefab.WebView == null)
                {
                    return;
                }
                _webViewPrefab.ZoomBy(tmpZoom);
                Debug.Log("[VuplexWebView::Zoom] tmpZoom: " + tmpZoom);
                zoomFactor = tmpZoom;
                needSetZoom = false;
            }
        }

        /// <summary>
        /// With useGecko set the requested factor is queued unchanged. Otherwise the queued value
        /// is relative to the current zoom: with zoomFactor 1.0 and factor 1.2, 1.0 - 1.2 is below
        /// epsilon, so the result is 1 - 0.2 = 0.8; with factor 0.7 it is 1 + 0.3 = 1.3. Either way
        /// SetZoomByInterval applies it later.
        /// </summary>
        public override void Zoom(float factor)
        {
            Debug.Log("[VuplexWebView::Zoom] factor: " + factor);
            float realZoomFactor = 1.0f;

            if (!useGecko)
            {
                factor = checkZoomFactor(factor);
                if (zoomFactor - factor < float.Epsilon)
                {
                    realZoomFactor = 1.0f - (factor - zoomFactor);
                }
                else
                {
                    realZoomFactor = 1.0f + (zoomFactor - factor);
                }
                realZoomFactor = checkZoomFactor(realZoomFactor);
            } else {
                realZoomFactor = factor;  
            }
            Debug.Log("[VuplexWebView::Zoom] realZoomFactor: " + realZoomFactor);
            tmpZoom = realZoomFactor;
            needSetZoom = true;
        }


        /// <summary>
        /// Values at or below 0.011 become 0.011 and values of 100 or more become 1, so 0.005 gives
        /// 0.011 and 150 gives 1.
        /// </summary>
        float checkZoomFactor(float factor)
        {
            if(factor <= 0.011f)
            {
                factor = 0.011f;
            }
            if(factor >= 100)
            {
                factor = 1;
            }
            return factor;
        }

        public override float GetZoom()
        {
            return zoomFactor;
        }

        /// <summary>
        /// The vertical coordinate is flipped, so 0.2 becomes 0.8. Then an x at or beyond 0 or 1 is
        /// set to 0 and a flipped y at or beyond 0 or 1 is set to 1; for example (1.2, 0.3) becomes
        /// (0, 0.7) before the click is sent.
        /// </summary>
        public override void Click(UnityEngine.Vector2 mousePos)
        {
            Debug.Log(string.Format("VuplexWebView:Click mousePos: {0}", mousePos));
            mousePos.y = 1 - mousePos.y;
            if(mousePos.x <= 0 || mousePos.x >= 1)
            {
                mousePos.x = 0;
            }
            if(mousePos.y <= 0 || mousePos.y >= 1)
            {
                mousePos.y = 1;
            }
            this._webViewPrefab.MouseClicked(mousePos);
        }

        /// <summary>
        /// Same flip and edge handling as Click before the press is sent to the prefab.
        /// </summary>
        public override void PressDown(UnityEngine.Vector2 mousePos)
        {
            mousePos.y = 1 - mousePos.y;
            if(mousePos.x <= 0 || mousePos.x >= 1)
            {
                mousePos.x = 0;
            }
            if(mousePos.y <= 0 || mousePos.y >= 1)
            {
                mousePos.y = 1;
            }
            this._webViewPrefab.PressDown(mousePos);
        }

        /// <summary>
        /// Same flip and edge handling as Click before the release is sent to the prefab.
        /// </summary>
        public override void PressUp(UnityEngine.Vector2 mousePos)
        {
            mousePos.y = 1 - mousePos.y;
            if(mousePos.x <= 0 || mousePos.x >= 1)
            {
                mousePos.x = 0;
            }
            if(mousePos.y <= 0 || mousePos.y >= 1)
            {
                mousePos.y = 1;
            }
            this._webViewPrefab.PressUp(mousePos);
        }

        /// <summary>
        /// Same flip and edge handling as Click before the cursor move is sent to the prefab.
        /// </summary>
        public override void CursorMove(UnityEngine.Vector2 mousePos)
        {
            mousePos.y = 1 - mousePos.y;
            if(mousePos.x <= 0 || mousePos.x >= 1)
            {
                mousePos.x = 0;
            }
            if(mousePos.y <= 0 || mousePos.y >= 1)
            {
                mousePos.y = 1;
            }
            this._webViewPrefab.CursorMove(mousePos);
        }

        public override void SetOnlyVideo(bool isOnlyVideo)
        {
            _webViewPrefab.SetOnlyVideo(isOnlyVideo);
        }

        /// <summary>
        /// Passes the mobile or desktop choice to the Vuplex global setting; any exception is
        /// logged instead of thrown.
        /// </summary>
        public override void SetUserAgent(bool isMobile)
        {
            base.SetUserAgent(isMobile);
            try
            {
                Web.SetUserAgent(isMobile);
            } catch(System.Exception ex)
            {
                Debug.LogWarning("VuplexWebView::SetUserAgent :" + ex.ToString());
            }

        }

        public void CaptureScreenshot()
        {
            _webViewPrefab.WebView?.CaptureScreenshot();
        }

        /// <summary>
        /// A popup web view from the spawner takes precedence, so the shared material follows the
        /// latest popup rather than this prefab.
        /// </summary>
        public override Material GetShareMaterial()
        {
            if (uiSpawner != null && uiSpawner.GetLastPopupWebView() != null) 
            {
                return uiSpawner.GetLastPopupWebView().GetShareMaterial();
            }
            return _webViewPrefab.allRenderer.sharedMaterial;
        }

        public override bool GetIsFixedRenderTextureSize()
        {
            return isFixedRenderTextureSize;
        }

        public override int GetFixedRenderTextureSizeWidth()
        {
            return fixedRenderTextureWidth;
        }

        public override int GetFixedRenderTextureSizeHeight()
        {
            return fixedRenderTextureHeight;
        }

        /// <summary>
        /// Stores the values so a prefab rebuilt by Resume gets them in InitWebViewPrefab, and
        /// applies them to the current prefab's texture updater at once.
        /// </summary>
        public override void SetFixedRenderTextureSize(bool isFixedRenderTextureSize, int fixedrenderTextureWidth, int fixedrenderTextureHeight)
        {
            Debug.Log($"VuplexWebView::SetFixedRenderTextureSize MipmappedTextureUpdater fixed: {isFixedRenderTextureSize}, fixed size:{ fixedrenderTextureWidth}, { fixedrenderTextureHeight}");
            this.isFixedRenderTextureSize = isFixedRenderTextureSize;
            this.fixedRenderTextureWidth = fixedrenderTextureWidth;
            this.fixedRenderTextureHeight = fixedrenderTextureHeight;
            _webViewPrefab.GetComponent<MipmappedTextureUpdater>().SetFixedRenderTextureSize(isFixedRenderTextureSize, fixedrenderTextureWidth, fixedrenderTextureHeight);
        }

        public override bool GetIsUseRenderTexture()
        {
            return isUseRenderTexture;
        }

        /// <summary>
        /// The flag is stored first, and the Unity object check lets this run when no prefab
        /// exists; the next InitWebViewPrefab applies it.
        /// </summary>
        public override void SetUseRenderTexture(bool isUseRenderTexture)
        {
            this.isUseRenderTexture = isUseRenderTexture;
            if (_webViewPrefab)
            {
                _webViewPrefab.GetComponent<MipmappedTextureUpdater>().IsUseRenderTexture = isUseRenderTexture;
                UnityEngine.Debug.Log("[VuplexWebView::OnEnable] MipmappedTextureUpdater IsUseRenderTexture:" + isUseRenderTexture);
            }
        }

        /// <summary>
        /// Returns null without a prefab or when render-texture output is off, otherwise the
        /// updater's render texture.
        /// </summary>
        public override Texture GetTexture()
        {
            if (_webViewPrefab == null)
            {
                return null;
            }
            if (!isUseRenderTexture)
            {
                return null;
            }
            return _webViewPrefab.GetComponent<MipmappedTextureUpdater>().GetRenderTexture();
        }

        /// <summary>
        /// Puts the same mesh on both the page renderer and the video renderer and keeps it for
        /// Resume.
        /// </summary>
        public override void SetRenderMesh(Mesh newMesh)
        {
            nowMesh = newMesh;
            _webViewPrefab.allRenderer.gameObject.GetComponent<MeshFilter>().mesh = newMesh;
            _webViewPrefab.videoRenderer.gameObject.GetComponent<MeshFilter>().mesh = newMesh;
        }

        public override void EvalJS(string script, System.Action<string> resultCallback = null)
        {
            _webViewPrefab.WebView.ExecuteJavaScript(script, resultCallback);
        }

        public override INewWebViewUISpawner GetNewBrowserUISpawner()
        {
            return uiSpawner;
        }

        /// <summary>
        /// Adds an Initialized handler that sets the static popup mode and, on each popup request,
        /// stores the popup web view in the static field before asking the spawner to build its UI.
        /// Web views without popup support only log and skip this.
        /// </summary>
        public override void SetNewBrowserUISpawner(INewWebViewUISpawner uiSpawner)
        {
            this.uiSpawner = uiSpawner;

            _webViewPrefab.Initialized += (sender, e) => {
                IWithPopups webViewWithPopups = _webViewPrefab.WebView as IWithPopups;
                if (webViewWithPopups == null)
                {
                    Debug.Log("[VuplexWebView::SetNewBrowserUISpawner] NOT_SUPPORTED_HTML webViewWithPopups is null");
                    return;
                }
                Debug.Log($"[VuplexWebView::SetNewBrowserUISpawner] SetPopupMode: {PopupMode}");
                webViewWithPopups.SetPopupMode(PopupMode);
                webViewWithPopups.PopupRequested += (object webView, PopupRequestedEventArgs eventArgs) => {
                    Debug.Log($"[VuplexWebView::PopupRequested] PopupRequested url:" + eventArgs.Url);
                    webviewForPopup = eventArgs.WebView;
                    if (uiSpawner != null)
                    {
                        uiSpawner.PopupNewWebViewUI(eventArgs.Url);
                    }
                };
            };
        }

        /// <summary>
        /// On Windows the agent is only stored and the once-per-process flag cleared, so the next
        /// Awake restarts the browser process and applies it; on other platforms it is applied
        /// immediately.
        /// </summary>
        public static void SetUserAgent(string nowUA)
        {
            UnityEngine.Debug.Log($"VuplexWebView::SetUserAgent nowUA:{nowUA} initialize:{isInitializedParms}, reset initialize to false");
            if (Application.platform == RuntimePlatform.WindowsPlayer 
                    || Application.platform == RuntimePlatform.WindowsEditor)
            {
                userAgent = nowUA;
                isInitializedParms = false;
                return;
            }
            Web.SetUserAgent(nowUA);
        }

        // UnityEngine/IWebView.cs 的介面
        public override void Pause()
        {
            Debug.Log("[VuplexWebView::Pause]");
            // Destroys the prefab and with it the web view; Resume builds a new one.
            DestroyWebViewPrefab();
        }

        // UnityEngine/IWebView.cs 的介面
        public override void Resume()
        {
            Debug.Log("[VuplexWebView::Resume]");
            // Clears both flags before rebuilding; the new Initialized handler then sets
            // onFirstLoad again and decides per platform when initialized becomes true.
            onFirstLoad = false;
            initialized = false;
            // Rebuilds with the stored options, then restores the saved mesh and visibility on the
            // new prefab.
            InitWebViewPrefab(option);
            SetRenderMesh(nowMesh);
            _webViewPrefab.show(isShow);
        }

        /// <summary>
        /// 應用程式暫停，切換前景背景時用到
        /// </summary>
        /// <param name="isPaused"></param>
        private void OnApplicationPause(bool isPaused)
        {
            Debug.Log(string.Format("[VuplexWebView::OnApplicationPause] isPaused:{0}", isPaused));
        }

        private void OnApplicationQuit()
        {
            // Terminates the browser process only if this process applied the global settings, and
            // clears the flag; the returned task is not awaited.
            if (isInitializedParms)
            {
                Debug.LogWarning("Vuplex VuplexWebView -- OnApplicationQuit -- terminateBrowserProcess");
                StandaloneWebView.TerminateBrowserProcess();
                isInitializedParms = false;
            }
           
        }

        /// <summary>
        /// 隱藏 WebView 滾輪
        /// </summary>
        public override void HideScrollBar()
        {
            Debug.Log("[VuplexWebView]:[HideScrollBar]");
            // With a prefab the prefab hides its own scroll bars; without one, the CSS is queued
            // as a page-load script on a pending popup web view.
            if (_webViewPrefab != null)
            {
                Debug.Log("[VuplexWebView]:[HideScrollBar]: _webViewPrefab");
                _webViewPrefab.HideScrollBar();
            }
            else
            {
                if (webviewForPopup != null)
                {
                    Debug.Log("[VuplexWebView]:[HideScrollBar]: webviewForPopup");
                    // The doubled braces are escapes in the interpolated string, so the page
                    // receives single braces in the CSS rules that hide scroll bars for WebKit,
                    // standard and older Microsoft styles.
                    string jsString = $@"
                    var styleElement = document.createElement('style');
                    styleElement.innerText = `
                      *::-webkit-scrollbar {{
                        display: none;
                      }}
                      * {{
                        scrollbar-width: none;
                        -ms-overflow-style: none;
                      }}
                    `;
                    document.head.appendChild(styleElement);
                ";
                    webviewForPopup.PageLoadScripts.Add(jsString);
                }
            }

        }
    }
}
