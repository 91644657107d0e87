// Stand-in for Unity's UnityEngine.Resources and TextAsset: assets come from what the host registers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers an asset under a Resources path (host and tests; not a Unity API).</summary>
        public static void Register(string path, Object asset) { lock (s_Assets) s_Assets[Normalize(path)] = asset; }
        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            lock (s_Assets)
            {
                if (!s_Assets.TryGetValue(Normalize(path), out var o) || !Object.IsAlive(o)) return null;
                if (systemTypeInstance.IsInstanceOfType(o)) return o;
                if (o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
                return null;
            }
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { m_Asset = Load(path, type) };
            EngineHost.RunNextFrame(() => r.SetDone());
            return r;
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var p = Normalize(path);
            lock (s_Assets)
                return s_Assets.Where(kv => (p.Length == 0 || kv.Key.Equals(p, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(p + "/", StringComparison.OrdinalIgnoreCase)) && Object.IsAlive(kv.Value) && systemTypeInstance.IsInstanceOfType(kv.Value))
                    .Select(kv => kv.Value).ToArray();
        }
        public static T GetBuiltinResource<T>(string path) where T : Object => Load<T>(path);
        public static Object[] FindObjectsOfTypeAll(Type type) => EngineHost.FindObjects(type, true).ToArray();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineHost.FindObjects(typeof(T), true).Cast<T>().ToArray();
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); EngineHost.RunNextFrame(op.SetDone); return op; }

        internal static void ResetState() { lock (s_Assets) s_Assets.Clear(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public long dataSize => m_Bytes.Length;
        public override string ToString() => text;
    }
}
