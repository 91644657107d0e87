// Stand-in for Vuplex 3D WebView (Vuplex.WebView) with the project's prefab extensions: pages "load" in process (events raised, nothing fetched or rendered).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public enum WebPluginType { Android, AndroidGecko, iOS, Mac, Mock, UniversalWindowsPlatform, WebGL, Windows }
    public enum ProgressChangeType { Started, Updated, Finished, Failed }
    public enum PopupMode { LoadInOriginalWebView, LoadInNewWebView, NotifyWithoutLoading }
    public enum TerminationType { Crashed, Killed }
    public enum UrlActionType { Load, PushState, ReplaceState, Unknown }

    public struct WebViewOptions
    {
        public bool clickWithoutStealingFocus;
        public bool disableVideo;
        public WebPluginType[] preferredPlugins;
    }

    public class EventArgs<T> : EventArgs
    {
        public readonly T Value;
        public EventArgs(T value) { Value = value; }
    }

    public class ProgressChangedEventArgs : EventArgs
    {
        public readonly ProgressChangeType Type;
        public readonly float Progress;
        public ProgressChangedEventArgs(ProgressChangeType type, float progress) { Type = type; Progress = progress; }
    }

    public class UrlChangedEventArgs : EventArgs
    {
        public readonly string Url;
        public readonly string Type;
        public UrlChangedEventArgs(string url, string type) { Url = url; Type = type; }
    }

    public class TerminatedEventArgs : EventArgs
    {
        public readonly TerminationType Type;
        public TerminatedEventArgs(TerminationType type) { Type = type; }
    }

    public class LoadFailedEventArgs : EventArgs
    {
        public readonly string NativeErrorCode;
        public readonly string Url;
        public LoadFailedEventArgs(string url, string nativeErrorCode) { Url = url; NativeErrorCode = nativeErrorCode; }
    }

    public class PopupRequestedEventArgs : EventArgs
    {
        public readonly string Url;
        public readonly IWebView WebView;
        public PopupRequestedEventArgs(string url, IWebView webView) { Url = url; WebView = webView; }
    }

    public interface IWithPopups
    {
        event EventHandler<PopupRequestedEventArgs> PopupRequested;
        void SetPopupMode(PopupMode popupMode);
    }

    public interface ICookieManager
    {
        Task<bool> DeleteCookies(string url, string cookieName = null);
        Task<bool> SetCookie(string url, string name, string value);
        Task<string> GetCookie(string url, string name);
        Task<Cookie[]> GetCookies(string url, string cookieName = null);
    }

    public class Cookie
    {
        public string Name;
        public string Value;
        public string Domain;
        public string Path = "/";
    }

    public interface IWebView
    {
        event EventHandler CloseRequested;
        event EventHandler<EventArgs<string>> MessageEmitted;
        event EventHandler<LoadFailedEventArgs> LoadFailed;
        event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
        event EventHandler<TerminatedEventArgs> Terminated;
        event EventHandler<EventArgs<string>> TitleChanged;
        event EventHandler<UrlChangedEventArgs> UrlChanged;

        bool IsDisposed { get; }
        bool IsInitialized { get; }
        List<string> PageLoadScripts { get; }
        WebPluginType PluginType { get; }
        Vector2Int Size { get; }
        string Title { get; }
        string Url { get; }

        void LoadUrl(string url);
        void LoadUrl(string url, Dictionary<string, string> additionalHttpHeaders);
        void LoadHtml(string html);
        Task<string> ExecuteJavaScript(string javaScript);
        void ExecuteJavaScript(string javaScript, Action<string> callback);
        Task WaitForNextPageLoadToFinish();
        Task<bool> CanGoBack();
        Task<bool> CanGoForward();
        void GoBack();
        void GoForward();
        void Reload();
        void StopLoad();
        void SendKey(string key);
        void SetFocused(bool focused);
        void SetRenderingEnabled(bool enabled);
        void Resize(int width, int height);
        void ZoomIn();
        void ZoomOut();
        void PostMessage(string data);
        Task<byte[]> CaptureScreenshot();
        void Dispose();
    }

    /// <summary>
    /// An in-process page holder: loading a URL raises UrlChanged and the Started/Finished progress events
    /// on the next frame; the page has no content, and scripts evaluate to an empty string.
    /// </summary>
    public class InProcessWebView : IWebView, IWithPopups
    {
        public event EventHandler CloseRequested;
        public event EventHandler<EventArgs<string>> MessageEmitted;
        public event EventHandler<LoadFailedEventArgs> LoadFailed;
        public event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
        public event EventHandler<TerminatedEventArgs> Terminated;
        public event EventHandler<EventArgs<string>> TitleChanged;
        public event EventHandler<UrlChangedEventArgs> UrlChanged;
        public event EventHandler<PopupRequestedEventArgs> PopupRequested;

        private readonly List<TaskCompletionSource<bool>> pageLoadWaiters = new List<TaskCompletionSource<bool>>();
        private readonly List<string> history = new List<string>();
        private int historyIndex = -1;

        public bool IsDisposed { get; private set; }
        public bool IsInitialized { get; private set; } = true;
        public List<string> PageLoadScripts { get; } = new List<string>();
        public WebPluginType PluginType { get; set; } = WebPluginType.Mock;
        public Vector2Int Size { get; private set; } = new Vector2Int(1024, 768);
        public string Title { get; private set; } = "";
        public string Url { get; private set; } = "";
        public PopupMode PopupMode { get; private set; } = PopupMode.LoadInOriginalWebView;
        public bool Focused { get; private set; }
        public bool RenderingEnabled { get; private set; } = true;
        public float ZoomLevel { get; internal set; } = 1f;

        public void LoadUrl(string url) { Navigate(url, true); }
        public void LoadUrl(string url, Dictionary<string, string> additionalHttpHeaders) { Navigate(url, true); }
        public void LoadHtml(string html) { Navigate("about:blank", true); }

        private void Navigate(string url, bool addToHistory)
        {
            if (IsDisposed) return;
            if (addToHistory)
            {
                if (historyIndex < history.Count - 1) history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
                history.Add(url);
                historyIndex = history.Count - 1;
            }
            VuplexDispatcher.Post(() =>
            {
                if (IsDisposed) return;
                LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Started, 0f));
                if (!IsLoadable(url))
                {
                    LoadFailed?.Invoke(this, new LoadFailedEventArgs(url, "ERR_INVALID_URL"));
                    LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Failed, 1f));
                    FinishWaiters();
                    return;
                }
                Url = url;
                UrlChanged?.Invoke(this, new UrlChangedEventArgs(url, UrlActionType.Load.ToString()));
                Title = url;
                TitleChanged?.Invoke(this, new EventArgs<string>(Title));
                LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Finished, 1f));
                FinishWaiters();
            });
        }

        private static bool IsLoadable(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            if (url.StartsWith("about:") || url.StartsWith("data:") || url.StartsWith("file:") || url.StartsWith("streaming-assets:")) return true;
            return Uri.TryCreate(url, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https");
        }

        private void FinishWaiters()
        {
            var waiters = pageLoadWaiters.ToArray();
            pageLoadWaiters.Clear();
            foreach (var w in waiters) w.TrySetResult(true);
        }

        public Task<string> ExecuteJavaScript(string javaScript) { return Task.FromResult(""); }

        public void ExecuteJavaScript(string javaScript, Action<string> callback)
        {
            if (callback != null) VuplexDispatcher.Post(() => callback(""));
        }

        public Task WaitForNextPageLoadToFinish()
        {
            var tcs = new TaskCompletionSource<bool>();
            pageLoadWaiters.Add(tcs);
            return tcs.Task;
        }

        public Task<bool> CanGoBack() { return Task.FromResult(historyIndex > 0); }
        public Task<bool> CanGoForward() { return Task.FromResult(historyIndex < history.Count - 1); }

        public void GoBack()
        {
            if (historyIndex <= 0) return;
            historyIndex--;
            Navigate(history[historyIndex], false);
        }

        public void GoForward()
        {
            if (historyIndex >= history.Count - 1) return;
            historyIndex++;
            Navigate(history[historyIndex], false);
        }

        public void Reload() { if (!string.IsNullOrEmpty(Url)) Navigate(Url, false); }
        public void StopLoad() { }
        public void SendKey(string key) { }
        public void SetFocused(bool focused) { Focused = focused; }
        public void SetRenderingEnabled(bool enabled) { RenderingEnabled = enabled; }
        public void Resize(int width, int height) { Size = new Vector2Int(width, height); }
        public void ZoomIn() { ZoomLevel *= 1.1f; }
        public void ZoomOut() { ZoomLevel /= 1.1f; }
        public void PostMessage(string data) { }
        /// <summary>PNG bytes of the page; the page has no content here, so the array is empty.</summary>
        public Task<byte[]> CaptureScreenshot() { return Task.FromResult(new byte[0]); }
        public void SetPopupMode(PopupMode popupMode) { PopupMode = popupMode; }

        /// <summary>Hands a message from the page to the listeners, as window.vuplex.postMessage does.</summary>
        public void EmitMessage(string message) { MessageEmitted?.Invoke(this, new EventArgs<string>(message)); }

        public void Close() { CloseRequested?.Invoke(this, EventArgs.Empty); }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            IsInitialized = false;
            FinishWaiters();
        }
    }

    internal class VuplexDispatcher : MonoBehaviour
    {
        private static VuplexDispatcher instance;
        private static readonly Queue<Action> pending = new Queue<Action>();

        internal static void Post(Action a)
        {
            lock (pending) pending.Enqueue(a);
            if (instance == null)
            {
                var go = new GameObject("VuplexDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<VuplexDispatcher>();
            }
        }

        private void Update()
        {
            int n;
            lock (pending) n = pending.Count;
            for (int i = 0; i < n; i++)
            {
                Action a;
                lock (pending) a = pending.Dequeue();
                a();
            }
        }
    }

    public class InProcessCookieManager : ICookieManager
    {
        private readonly Dictionary<string, Dictionary<string, string>> cookies = new Dictionary<string, Dictionary<string, string>>();

        private static string Host(string url) { return Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.Host : url ?? ""; }

        public Task<bool> DeleteCookies(string url, string cookieName = null)
        {
            var host = Host(url);
            if (!cookies.TryGetValue(host, out var c)) return Task.FromResult(true);
            if (cookieName == null) cookies.Remove(host); else c.Remove(cookieName);
            return Task.FromResult(true);
        }

        public Task<bool> SetCookie(string url, string name, string value)
        {
            var host = Host(url);
            if (!cookies.TryGetValue(host, out var c)) cookies[host] = c = new Dictionary<string, string>();
            c[name] = value;
            return Task.FromResult(true);
        }

        public Task<string> GetCookie(string url, string name)
        {
            return Task.FromResult(cookies.TryGetValue(Host(url), out var c) && c.TryGetValue(name, out var v) ? v : null);
        }

        public Task<Cookie[]> GetCookies(string url, string cookieName = null)
        {
            var host = Host(url);
            var result = new List<Cookie>();
            if (cookies.TryGetValue(host, out var c))
                foreach (var kv in c)
                    if (cookieName == null || kv.Key == cookieName)
                        result.Add(new Cookie { Name = kv.Key, Value = kv.Value, Domain = host });
            return Task.FromResult(result.ToArray());
        }
    }

    public static class Web
    {
        public static ICookieManager CookieManager { get; } = new InProcessCookieManager();
        public static string UserAgent { get; private set; } = "";
        public static bool AutoplayEnabled { get; private set; }
        public static bool CameraAndMicrophoneEnabled { get; private set; }

        public static void SetUserAgent(string userAgent) { UserAgent = userAgent ?? ""; }
        public static void SetUserAgent(bool mobile) { UserAgent = mobile ? "Mobile" : ""; }
        public static void SetAutoplayEnabled(bool enabled) { AutoplayEnabled = enabled; }
        public static void SetCameraAndMicrophoneEnabled(bool enabled) { CameraAndMicrophoneEnabled = enabled; }
        public static void ClearAllData() { }
        public static IWebView CreateWebView() { return new InProcessWebView(); }
    }

    public static class StandaloneWebView
    {
        public static Task TerminateBrowserProcess() { return Task.CompletedTask; }
    }

    /// <summary>Render texture settings of a web view prefab; values are kept.</summary>
    public class MipmappedTextureUpdater : MonoBehaviour
    {
        public bool IsUseRenderTexture;
        public bool IsFixedRenderTextureSize { get; private set; }
        public int FixedWidth { get; private set; }
        public int FixedHeight { get; private set; }

        private RenderTexture renderTexture;

        public void SetFixedRenderTextureSize(bool isFixed, int width, int height)
        {
            IsFixedRenderTextureSize = isFixed;
            FixedWidth = width;
            FixedHeight = height;
        }

        /// <summary>The texture the page is drawn into (made on first use, at the fixed size when one is set).</summary>
        public RenderTexture GetRenderTexture()
        {
            int width = IsFixedRenderTextureSize && FixedWidth > 0 ? FixedWidth : 1280;
            int height = IsFixedRenderTextureSize && FixedHeight > 0 ? FixedHeight : 720;
            if (renderTexture == null || renderTexture.width != width || renderTexture.height != height)
            {
                renderTexture = new RenderTexture(width, height, 0);
            }
            return renderTexture;
        }
    }

    /// <summary>The project's renderers of a web view prefab: the whole page, the video only, and the video layer.</summary>
    public class WebViewPrefabControlRenderer : MonoBehaviour
    {
        public MeshRenderer allRenderer;
        public MeshRenderer onlyVideoRenderer;
        public MeshRenderer videoRenderer;

        internal static WebViewPrefabControlRenderer Create(Transform parent)
        {
            var go = new GameObject("ControlRenderer");
            go.transform.SetParent(parent, false);
            var control = go.AddComponent<WebViewPrefabControlRenderer>();
            control.allRenderer = CreateRenderer(go.transform, "AllRenderer");
            control.onlyVideoRenderer = CreateRenderer(go.transform, "OnlyVideoRenderer");
            control.videoRenderer = CreateRenderer(go.transform, "VideoRenderer");
            return control;
        }

        private static MeshRenderer CreateRenderer(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.AddComponent<MeshFilter>();
            return go.AddComponent<MeshRenderer>();
        }
    }

    /// <summary>Base of the web view prefabs: makes its web view and raises Initialized on the next frame.</summary>
    public class BaseWebViewPrefab : MonoBehaviour
    {
        public event EventHandler Initialized;

        public bool ScrollingEnabled = true;
        public float ScrollingSensitivity = 0.005f;
        public bool ClickingEnabled = true;
        public string InitialUrl;

        private bool visible = true;
        private Material material;

        public IWebView WebView { get; private set; }
        public bool IsShown { get; private set; } = true;
        public bool OnlyVideo { get; private set; }
        public Vector2 LastPointer { get; private set; }
        public bool PointerIsDown { get; private set; }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public Material Material
        {
            get { return material; }
            set { material = value; }
        }

        internal void Init(IWebView webView)
        {
            WebView = webView;
            // the material the page is shown through (blank: nothing is rendered)
            material = new Material(Shader.Find("Standard"));
            if (GetComponent<MipmappedTextureUpdater>() == null) gameObject.AddComponent<MipmappedTextureUpdater>();
            VuplexDispatcher.Post(() =>
            {
                if (this == null || WebView == null || WebView.IsDisposed) return;
                Initialized?.Invoke(this, EventArgs.Empty);
                if (!string.IsNullOrEmpty(InitialUrl)) WebView.LoadUrl(InitialUrl);
            });
        }

        public Task WaitUntilInitialized()
        {
            return Task.CompletedTask;
        }

        public void Destroy()
        {
            WebView?.Dispose();
            UnityEngine.Object.Destroy(gameObject);
        }

        public void show(bool isShow) { IsShown = isShow; Visible = isShow; }
        public void SetOnlyVideo(bool isOnlyVideo) { OnlyVideo = isOnlyVideo; }
        public void ZoomBy(float factor) { if (WebView is InProcessWebView w) w.ZoomLevel = factor; }
        public void Move(Vector2 mousePos, float deltaX, float deltaY) { LastPointer = mousePos; }
        public void MouseClicked(Vector2 mousePos) { LastPointer = mousePos; }
        public void PressDown(Vector2 mousePos) { LastPointer = mousePos; PointerIsDown = true; }
        public void PressUp(Vector2 mousePos) { LastPointer = mousePos; PointerIsDown = false; }
        public void CursorMove(Vector2 mousePos) { LastPointer = mousePos; }

        protected virtual void OnDestroy()
        {
            WebView?.Dispose();
        }
    }

    public class WebViewPrefab : BaseWebViewPrefab
    {
        public float Width { get; private set; } = 1f;
        public float Height { get; private set; } = 1f;

        public static WebViewPrefab Instantiate(float width, float height)
        {
            return Instantiate(width, height, new WebViewOptions());
        }

        public static WebViewPrefab Instantiate(float width, float height, WebViewOptions options)
        {
            var go = new GameObject("WebViewPrefab");
            var prefab = go.AddComponent<WebViewPrefab>();
            prefab.Width = width;
            prefab.Height = height;
            var plugin = options.preferredPlugins != null && options.preferredPlugins.Length > 0 ? options.preferredPlugins[0] : WebPluginType.Mock;
            prefab.Init(new InProcessWebView { PluginType = plugin });
            return prefab;
        }

        public static WebViewPrefab Instantiate(IWebView webView)
        {
            var go = new GameObject("WebViewPrefab");
            var prefab = go.AddComponent<WebViewPrefab>();
            prefab.Init(webView ?? new InProcessWebView());
            return prefab;
        }

        public void Resize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        private WebViewPrefabControlRenderer controlRenderer;

        private WebViewPrefabControlRenderer ControlRenderer
        {
            get
            {
                if (controlRenderer == null) controlRenderer = GetComponentInChildren<WebViewPrefabControlRenderer>();
                if (controlRenderer == null) controlRenderer = WebViewPrefabControlRenderer.Create(transform);
                return controlRenderer;
            }
        }

        public MeshRenderer allRenderer { get { return ControlRenderer.allRenderer; } }
        public MeshRenderer onlyVideoRenderer { get { return ControlRenderer.onlyVideoRenderer; } }
        public MeshRenderer videoRenderer { get { return ControlRenderer.videoRenderer; } }

        public bool IsScrollBarHidden { get; private set; }

        public void HideScrollBar() { IsScrollBarHidden = true; }
    }

    public class CanvasWebViewPrefab : BaseWebViewPrefab
    {
        public static CanvasWebViewPrefab Instantiate()
        {
            return Instantiate(new WebViewOptions());
        }

        public static CanvasWebViewPrefab Instantiate(WebViewOptions options)
        {
            var go = new GameObject("CanvasWebViewPrefab", typeof(RectTransform));
            var prefab = go.AddComponent<CanvasWebViewPrefab>();
            var plugin = options.preferredPlugins != null && options.preferredPlugins.Length > 0 ? options.preferredPlugins[0] : WebPluginType.Mock;
            prefab.Init(new InProcessWebView { PluginType = plugin });
            return prefab;
        }

        public static CanvasWebViewPrefab Instantiate(IWebView webView)
        {
            var go = new GameObject("CanvasWebViewPrefab", typeof(RectTransform));
            var prefab = go.AddComponent<CanvasWebViewPrefab>();
            prefab.Init(webView ?? new InProcessWebView());
            return prefab;
        }
    }
}

namespace Vuplex.WebView.Internal
{

    public static class ThreadDispatcher
    {
        /// <summary>Runs the action on the frame loop, on the next frame.</summary>
        public static void RunOnMainThread(Action action)
        {
            if (action == null) return;
            Vuplex.WebView.VuplexDispatcher.Post(action);
        }
    }

    [Serializable]
    public class BridgeMessage
    {
        public string type;
    }

    [Serializable]
    public class StringBridgeMessage : BridgeMessage
    {
        public string value;

        /// <summary>The "value" field of a JSON bridge message.</summary>
        public static string ParseValue(string serializedMessage)
        {
            if (string.IsNullOrEmpty(serializedMessage)) return null;
            try
            {
                var o = Newtonsoft.Json.Linq.JObject.Parse(serializedMessage);
                return (string)o["value"];
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }
    }
}

namespace Vuplex.WebView
{
    /// <summary>Named by an alias in the code; no members are used.</summary>
    public static class WebViewManager
    {
    }
}
