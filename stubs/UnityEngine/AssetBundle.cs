// Stand-in for Unity's asset bundles (AssetBundle, requests, Caching, Hash128): loads complete with no content.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>, IComparable<Hash128>
    {
        ulong m_U64_0, m_U64_1;
        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m_U64_0 = ((ulong)u32_1 << 32) | u32_0; m_U64_1 = ((ulong)u32_3 << 32) | u32_2; }
        public Hash128(ulong u64_0, ulong u64_1) { m_U64_0 = u64_0; m_U64_1 = u64_1; }
        public bool isValid => m_U64_0 != 0 || m_U64_1 != 0;
        public static Hash128 Parse(string hashString)
        {
            var s = (hashString ?? "").PadRight(32, '0');
            ulong.TryParse(s.Substring(0, 16), System.Globalization.NumberStyles.HexNumber, null, out ulong a);
            ulong.TryParse(s.Substring(16, 16), System.Globalization.NumberStyles.HexNumber, null, out ulong b);
            return new Hash128(a, b);
        }
        public static Hash128 Compute(string data)
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            var h = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(data ?? ""));
            return new Hash128(BitConverter.ToUInt64(h, 0), BitConverter.ToUInt64(h, 8));
        }
        public void Append(string data) => this = Compute(ToString() + data);
        public override string ToString() => m_U64_0.ToString("x16") + m_U64_1.ToString("x16");
        public bool Equals(Hash128 obj) => m_U64_0 == obj.m_U64_0 && m_U64_1 == obj.m_U64_1;
        public override bool Equals(object obj) => obj is Hash128 h && Equals(h);
        public override int GetHashCode() => m_U64_0.GetHashCode() ^ m_U64_1.GetHashCode();
        public int CompareTo(Hash128 rhs) => m_U64_0 != rhs.m_U64_0 ? m_U64_0.CompareTo(rhs.m_U64_0) : m_U64_1.CompareTo(rhs.m_U64_1);
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        public bool isStreamedSceneAssetBundle { get; private set; }
        internal byte[] m_Bytes;

        static AssetBundle Make(string name, byte[] bytes)
        {
            var b = new AssetBundle { name = name ?? "", m_Bytes = bytes };
            lock (s_Loaded) s_Loaded.Add(b);
            return b;
        }
        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0u, 0ul);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0ul);
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) => System.IO.File.Exists(path) ? Make(System.IO.Path.GetFileName(path), null) : null;
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => LoadFromFileAsync(path, 0u, 0ul);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) => LoadFromFileAsync(path, crc, 0ul);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset) => Async(LoadFromFile(path, crc, offset));
        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0u);
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) => binary == null || binary.Length == 0 ? null : Make("", binary);
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => Async(LoadFromMemory(binary));
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) => Async(LoadFromMemory(binary, crc));
        public static AssetBundle LoadFromStream(System.IO.Stream stream) => LoadFromStream(stream, 0u, 0u);
        public static AssetBundle LoadFromStream(System.IO.Stream stream, uint crc, uint managedReadBufferSize) { var ms = new System.IO.MemoryStream(); stream.CopyTo(ms); return LoadFromMemory(ms.ToArray()); }
        public static AssetBundleCreateRequest LoadFromStreamAsync(System.IO.Stream stream) => Async(LoadFromStream(stream));
        static AssetBundleCreateRequest Async(AssetBundle b) { var r = new AssetBundleCreateRequest { m_Bundle = b }; EngineHost.RunNextFrame(r.SetDone); return r; }
        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { lock (s_Loaded) return s_Loaded.ToArray(); }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { lock (s_Loaded) s_Loaded.Clear(); }

        public bool Contains(string name) => m_Assets.ContainsKey(name);
        public string[] GetAllAssetNames() => m_Assets.Keys.ToArray();
        public string[] GetAllScenePaths() => new string[0];
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type) => m_Assets.TryGetValue(name ?? "", out var o) && type.IsInstanceOfType(o) ? o : null;
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { var r = new AssetBundleRequest { m_Asset = LoadAsset(name, type) }; EngineHost.RunNextFrame(r.SetDone); return r; }
        public Object[] LoadAllAssets() => m_Assets.Values.ToArray();
        public T[] LoadAllAssets<T>() where T : Object => m_Assets.Values.OfType<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => m_Assets.Values.Where(type.IsInstanceOfType).ToArray();
        public AssetBundleRequest LoadAllAssetsAsync() => LoadAllAssetsAsync(typeof(Object));
        public AssetBundleRequest LoadAllAssetsAsync<T>() => LoadAllAssetsAsync(typeof(T));
        public AssetBundleRequest LoadAllAssetsAsync(Type type) { var r = new AssetBundleRequest { m_All = LoadAllAssets(type) }; EngineHost.RunNextFrame(r.SetDone); return r; }
        public Object[] LoadAssetWithSubAssets(string name) => LoadAsset(name) is Object o ? new[] { o } : new Object[0];
        public void Unload(bool unloadAllLoadedObjects) { lock (s_Loaded) s_Loaded.Remove(this); m_Destroyed = true; }
        public AsyncOperation UnloadAsync(bool unloadAllLoadedObjects) { Unload(unloadAllLoadedObjects); var op = new AsyncOperation(); op.SetDone(); return op; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle => m_Bundle;
    }
    public class AssetBundleRequest : ResourceRequest
    {
        internal Object[] m_All;
        public new Object asset => m_Asset ?? m_All?.FirstOrDefault();
        public Object[] allAssets => m_All ?? (m_Asset != null ? new[] { m_Asset } : new Object[0]);
    }
    public class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles() => new string[0];
        public string[] GetAllAssetBundlesWithVariant() => new string[0];
        public Hash128 GetAssetBundleHash(string assetBundleName) => default;
        public string[] GetDirectDependencies(string assetBundleName) => new string[0];
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }

    public struct CachedAssetBundle
    {
        public string name { get; set; }
        public Hash128 hash { get; set; }
        public CachedAssetBundle(string name, Hash128 hash) { this.name = name; this.hash = hash; }
    }

    public struct Cache
    {
        internal int m_Handle;
        public bool valid => true;
        public bool ready => true;
        public string path => Caching.CachePath;
        public long spaceFree => long.MaxValue;
        public long maximumAvailableStorageSpace { get; set; }
        public long spaceOccupied => 0;
        public int expirationDelay { get; set; }
        public bool readOnly => false;
        public bool ClearCache() => true;
    }

    // Bundle cache: remembers which bundle versions were downloaded.
    public sealed class Caching
    {
        static readonly HashSet<string> s_Cached = new HashSet<string>();
        internal static string CachePath => System.IO.Path.Combine(Application.temporaryCachePath, "Bundles");
        public static bool compressionEnabled { get; set; } = true;
        public static bool ready => true;
        public static long spaceFree => long.MaxValue;
        public static long spaceOccupied => 0;
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        public static int expirationDelay { get; set; } = 150 * 24 * 3600;
        public static int cacheCount => 1;
        public static Cache defaultCache => new Cache();
        public static Cache currentCacheForWriting { get; set; }
        public static bool ClearCache() { lock (s_Cached) s_Cached.Clear(); return true; }
        public static bool ClearCache(int expiration) => ClearCache();
        public static bool ClearCachedVersion(string assetBundleName, Hash128 hash) { lock (s_Cached) return s_Cached.Remove(assetBundleName + "|" + hash); }
        public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash) => true;
        public static bool ClearAllCachedVersions(string assetBundleName) { lock (s_Cached) s_Cached.RemoveWhere(k => k.StartsWith(assetBundleName + "|")); return true; }
        public static bool IsVersionCached(string url, Hash128 hash) { lock (s_Cached) return s_Cached.Contains(url + "|" + hash); }
        public static bool IsVersionCached(CachedAssetBundle cachedBundle) => IsVersionCached(cachedBundle.name, cachedBundle.hash);
        public static bool IsVersionCached(string url, int version) => IsVersionCached(url, new Hash128(0, 0, 0, (uint)version));
        public static bool MarkAsUsed(string url, Hash128 hash) => IsVersionCached(url, hash);
        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions) { outCachedVersions.Clear(); }
        internal static void MarkCached(string url, Hash128 hash) { lock (s_Cached) s_Cached.Add(url + "|" + hash); }
        public static Cache AddCache(string cachePath) => new Cache();
        public static Cache GetCacheByPath(string cachePath) => new Cache();
        public static Cache GetCacheAt(int cacheIndex) => new Cache();
        public static bool RemoveCache(Cache cache) => true;
    }
}
