// Stand-in for Unity's UnityEngine.Application: paths, platform, version and the log and quit events.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Lumin = 33, Stadia = 34
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum ApplicationInstallMode { Unknown = 0, Store = 1, DeveloperBuild = 2, Adhoc = 3, Enterprise = 4, Editor = 5 }
    public enum ApplicationSandboxType { Unknown = 0, NotSandboxed = 1, Sandboxed = 2, SandboxBroken = 3 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10,
        Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21,
        Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Hungarian = 18, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        static RuntimePlatform s_Platform = RuntimePlatform.LinuxPlayer;
        static string s_PersistentPath;
        internal static bool s_Focused = true;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;
        public static event LowMemoryCallback lowMemory;
        public static event Action onBeforeRender;

        public static RuntimePlatform platform { get => s_Platform; set => s_Platform = value; }
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => s_Focused;
        public static bool isBatchMode => true;
        public static bool isMobilePlatform => s_Platform == RuntimePlatform.Android || s_Platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => false;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static string version => Environment.GetEnvironmentVariable("UNITY_APP_VERSION") is string v && v.Length > 0 ? v : "0.0.0";
        public static string unityVersion => "2019.4.0f1";
        public static string productName { get; set; } = "VRMeeting";
        public static string companyName { get; set; } = "DefaultCompany";
        public static string identifier { get; set; } = "com.DefaultCompany.VRMeeting";
        public static string installerName => "";
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Unknown;
        public static ApplicationSandboxType sandboxType => ApplicationSandboxType.NotSandboxed;
        public static string cloudProjectId => "";
        public static string buildGUID => "";
        public static string absoluteURL => "";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; } = true;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                var path = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), companyName, productName);
                if (path != s_PersistentPath) { Directory.CreateDirectory(path); s_PersistentPath = path; }
                return path;
            }
        }
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath { get { var p = Path.Combine(Path.GetTempPath(), companyName, productName, "Cache"); Directory.CreateDirectory(p); return p; } }
        public static string consoleLogPath => "";

        static readonly StackTraceLogType[] s_StackTraceTypes = { StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly };
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) => s_StackTraceTypes[(int)logType] = stackTraceType;
        public static StackTraceLogType GetStackTraceLogType(LogType logType) => s_StackTraceTypes[(int)logType];

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            var w = wantsToQuit;
            if (w != null) foreach (Func<bool> f in w.GetInvocationList()) if (!f()) return;
            EngineHost.RequestQuit();
        }
        // The system browser opening the page: the log says which.
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
        public static bool CanStreamedLevelBeLoaded(string levelName) => true;
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => true;
        public static bool HasUserAuthorization(UserAuthorization mode) => true;
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { var op = new AsyncOperation(); op.SetDone(); return op; }
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) => false;
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static void Unload() { }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try { logMessageReceivedThreaded?.Invoke(condition, stackTrace, type); } catch { }
            // As in Unity, logMessageReceived only hears the main thread; other threads reach logMessageReceivedThreaded.
            if (EngineHost.IsMainThread || !EngineHost.HasMainThread)
                try { logMessageReceived?.Invoke(condition, stackTrace, type); } catch { }
        }
        internal static void RaiseQuitting() { try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); } }
        internal static void RaiseFocus(bool focus) { try { focusChanged?.Invoke(focus); } catch (Exception e) { Debug.LogException(e); } }
        internal static void RaiseLowMemory() => lowMemory?.Invoke();
        internal static void ResetState()
        {
            s_Platform = RuntimePlatform.LinuxPlayer;
            s_Focused = true;
            logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; wantsToQuit = null; focusChanged = null; lowMemory = null; onBeforeRender = null;
            targetFrameRate = -1; runInBackground = true; systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Flags] public enum UserAuthorization { WebCam = 1, Microphone = 2 }
}
