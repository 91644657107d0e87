// Stand-in for Unity's Android JNI classes (AndroidJavaObject, AndroidJavaClass, AndroidJNI, Handheld).
// No Java VM here: every call goes through AndroidJavaObject.Bridge, which a host or test may set; by default it answers the
// device's MemoryStatus class (this machine's available memory), the battery's temperature (this machine's thermal zone)
// and returns default for any other call.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Answers JNI calls: (class name, method, arguments) -> result. Fields are read as "get:name" and written as "set:name".</summary>
        public static Func<string, string, object[], object> Bridge { get; set; } = Device;

        // The device: the app's activity; the battery-changed broadcast's temperature extra answers this machine's first
        // thermal zone (in tenths of a degree), else the caller's default; the device's own Java class
        // MemoryStatus.getAvailMemSizeInMB answers this machine's available memory.
        static object Device(string className, string method, object[] args)
        {
            if (className == "com.unity3d.player.UnityPlayer" && method == "get:currentActivity") return "android.app.Activity";
            if (className == "android.app.Activity" && method == "registerReceiver") return "android.content.Intent";
            if (className == "android.content.Intent" && method == "getIntExtra" && Equals(args[0], "temperature"))
            {
                string zone = "/sys/class/thermal/thermal_zone0/temp";
                return System.IO.File.Exists(zone) ? int.Parse(System.IO.File.ReadAllText(zone).Trim()) / 100 : args[1];
            }
            if (className != "MemoryStatus" || method != "getAvailMemSizeInMB") return null;
            if (System.IO.File.Exists("/proc/meminfo"))
                foreach (var line in System.IO.File.ReadLines("/proc/meminfo"))
                    if (line.StartsWith("MemAvailable:")) return long.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) / 1024;
            var info = GC.GetGCMemoryInfo();
            return (info.TotalAvailableMemoryBytes - info.MemoryLoadBytes) / (1024 * 1024);
        }

        protected readonly string m_ClassName;
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            if (!(this is AndroidJavaClass)) Invoke("<init>", args);
        }
        internal AndroidJavaObject(string className, bool noInit) { m_ClassName = className; }

        public string ClassName => m_ClassName;
        protected object Invoke(string method, object[] args) => Bridge?.Invoke(m_ClassName, method, args ?? new object[0]);
        protected static T As<T>(object value)
        {
            if (value == null) return default;
            if (value is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject) && value is string s) return (T)(object)new AndroidJavaObject(s, true);
            try { return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture); }
            catch { return default; }
        }

        public virtual void Call(string methodName, params object[] args) => Invoke(methodName, args);
        public virtual T Call<T>(string methodName, params object[] args) => As<T>(Invoke(methodName, args));
        public virtual void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);
        public virtual T CallStatic<T>(string methodName, params object[] args) => As<T>(Invoke(methodName, args));
        public virtual T Get<T>(string fieldName) => As<T>(Invoke("get:" + fieldName, new object[0]));
        public virtual void Set<T>(string fieldName, T val) => Invoke("set:" + fieldName, new object[] { val });
        public virtual T GetStatic<T>(string fieldName) => As<T>(Invoke("get:" + fieldName, new object[0]));
        public virtual void SetStatic<T>(string fieldName, T val) => Invoke("set:" + fieldName, new object[] { val });
        public IntPtr GetRawObject() => IntPtr.Zero;
        public IntPtr GetRawClass() => IntPtr.Zero;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            var m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            m?.Invoke(this, args);
            return null;
        }
    }
    public delegate void AndroidJavaRunnable();
    public sealed class AndroidJavaException : Exception { public AndroidJavaException(string message, string javaStackTrace) : base(message) { } }

    public struct jvalue { public bool z; public sbyte b; public char c; public short s; public int i; public long j; public float f; public double d; public IntPtr l; }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() => 0;
        public static int DetachCurrentThread() => 0;
        public static int GetVersion() => 0;
        public static IntPtr FindClass(string name) => IntPtr.Zero;
        public static IntPtr ExceptionOccurred() => IntPtr.Zero;
        public static void ExceptionClear() { }
        public static void ExceptionDescribe() { }
        public static IntPtr NewStringUTF(string bytes) => IntPtr.Zero;
        public static string GetStringUTFChars(IntPtr str) => "";
        public static void DeleteLocalRef(IntPtr obj) { }
        public static void DeleteGlobalRef(IntPtr obj) { }
        public static IntPtr NewGlobalRef(IntPtr obj) => IntPtr.Zero;
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static IntPtr GetFieldID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) => IntPtr.Zero;
        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { }
        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) => IntPtr.Zero;
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => IntPtr.Zero;
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => null;
        public static string CallStaticStringMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) => null;
        public static int CallIntMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => 0;
        public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => false;
    }
    public static class AndroidJNIHelper
    {
        public static bool debug { get; set; }
        public static jvalue[] CreateJNIArgArray(object[] args) => new jvalue[args?.Length ?? 0];
        public static void DeleteJNIArgArray(object[] args, jvalue[] jniArgs) { }
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "", bool isStatic = false) => IntPtr.Zero;
        public static IntPtr CreateJavaRunnable(AndroidJavaRunnable jrunnable) => IntPtr.Zero;
    }

    public class Handheld
    {
        public static void Vibrate() { }
        public static void PlayFullScreenMovie(string path) { }
        public static void PlayFullScreenMovie(string path, Color bgColor) { }
        public static void SetActivityIndicatorStyle(int style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static void ClearShaderCache() { }
        public static bool use32BitDisplayBuffer { get; set; } = true;
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string Microphone = "android.permission.RECORD_AUDIO";
        public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";
        public const string CoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
        public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
        public static bool HasUserAuthorizedPermission(string permission) => true;
        public static void RequestUserPermission(string permission) { }
        public static void RequestUserPermissions(string[] permissions) { }
    }
}
