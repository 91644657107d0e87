// Stand-in for TriLib 2 (TriLibCore and its sub-namespaces): model loading reports the file as one empty model object; formats are not parsed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TriLibCore.General;
using TriLibCore.Interfaces;
using TriLibCore.Mappers;
using TriLibCore.Utils;
using UnityEngine;

namespace TriLibCore
{
    public interface IContextualizedError
    {
        object GetContext();
        Exception GetInnerException();
    }

    public class ContextualizedError<T> : Exception, IContextualizedError
    {
        public T ErrorContext { get; }

        public ContextualizedError(Exception innerException, T errorContext) : base(innerException?.Message, innerException)
        {
            ErrorContext = errorContext;
        }

        public object GetContext() { return ErrorContext; }
        public Exception GetInnerException() { return InnerException; }
    }

    public class AssetLoaderOptions : ScriptableObject
    {
        public bool ImportMeshes = true;
        public bool ImportCameras = true;
        public bool ImportLights = true;
        public bool ImportMaterials = true;
        public bool ImportTextures = true;
        public bool AddAssetUnloader = true;
        public bool AutomaticallyPlayLegacyAnimations;
        public bool DiscardUnusedTextures = true;
        public bool ForceGCCollectionWhileLoading;
        public bool GenerateAssets;
        public bool UseAlphaMaterials = true;
        public AlphaMaterialMode AlphaMaterialMode = AlphaMaterialMode.CutoutAndTransparent;
        public MaterialMapper[] MaterialMappers = new MaterialMapper[1];
        public float ScaleFactor = 1f;
        public int Timeout = 180;
    }

    public class AssetLoaderContext
    {
        public string Filename;
        public string FileExtension;
        public string BasePath;
        public AssetLoaderOptions Options;
        public GameObject RootGameObject;
        public GameObject WrapperGameObject;
        public object CustomData;
        public bool IsZipFile;
        public readonly Dictionary<IMaterial, Material> LoadedMaterials = new Dictionary<IMaterial, Material>();
        public readonly Dictionary<string, Texture> LoadedTextures = new Dictionary<string, Texture>();
        public readonly HashSet<Texture> UsedTextures = new HashSet<Texture>();
        public readonly List<Task> Tasks = new List<Task>();

        public void AddUsedTexture(Texture texture)
        {
            if (texture != null) UsedTextures.Add(texture);
        }
    }

    public class TextureLoadingContext
    {
        public AssetLoaderContext Context;
        public Texture UnityTexture;
        public Texture OriginalUnityTexture;
    }

    /// <summary>Hands the loader callbacks out on the next frame.</summary>
    internal class TriLibDispatcher : MonoBehaviour
    {
        private static TriLibDispatcher instance;
        private static readonly Queue<Action> pending = new Queue<Action>();

        internal static void Post(Action a)
        {
            lock (pending) pending.Enqueue(a);
            if (instance == null)
            {
                var go = new GameObject("TriLibDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TriLibDispatcher>();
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

    public static class AssetLoader
    {
        /// <summary>Checks the model's triangle count before it is built; throwing stops the load.</summary>
        public static Action<uint> VerifyTriangleLimitCallback;
        /// <summary>Checks the model's total texture size before it is built; throwing stops the load.</summary>
        public static Action<uint> VerifyTextureLimitCallback;

        public static uint TriangleCount { get; internal set; }
        public static uint TextureAccumulatedSize { get; internal set; }

        public static AssetLoaderOptions CreateDefaultLoaderOptions(bool generateAssets = false, bool supressWarning = false)
        {
            var options = ScriptableObject.CreateInstance<AssetLoaderOptions>();
            options.GenerateAssets = generateAssets;
            return options;
        }

        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onLoadProgress = null, Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null,
            AssetLoaderOptions options = null, object customContextData = null)
        {
            return Load(path, false, onLoad, onMaterialsLoad, onLoadProgress, onError, wrapperGameObject, options, customContextData);
        }

        /// <summary>
        /// Loads in the background as TriLib does: the file must exist and pass the limit checks; the model is
        /// one object named after the file (no mesh data), reported through onLoad and then onMaterialsLoad.
        /// </summary>
        internal static AssetLoaderContext Load(string path, bool isZip, Action<AssetLoaderContext> onLoad, Action<AssetLoaderContext> onMaterialsLoad,
            Action<AssetLoaderContext, float> onLoadProgress, Action<IContextualizedError> onError, GameObject wrapperGameObject,
            AssetLoaderOptions options, object customContextData)
        {
            var context = new AssetLoaderContext
            {
                Filename = path,
                FileExtension = FileUtils.GetFileExtension(path, true),
                BasePath = FileUtils.GetFileDirectory(path),
                Options = options ?? CreateDefaultLoaderOptions(),
                WrapperGameObject = wrapperGameObject,
                CustomData = customContextData,
                IsZipFile = isZip
            };
            TriangleCount = 0;
            TextureAccumulatedSize = 0;
            TriLibDispatcher.Post(() =>
            {
                try
                {
                    if (string.IsNullOrEmpty(path) || !File.Exists(path)) throw new FileNotFoundException("Model file not found", path);
                    VerifyTriangleLimitCallback?.Invoke(TriangleCount);
                    VerifyTextureLimitCallback?.Invoke(TextureAccumulatedSize);
                    onLoadProgress?.Invoke(context, 0f);
                    var root = new GameObject(FileUtils.GetFilenameWithoutExtension(path));
                    if (wrapperGameObject != null) root.transform.SetParent(wrapperGameObject.transform, false);
                    context.RootGameObject = root;
                    onLoadProgress?.Invoke(context, 1f);
                    onLoad?.Invoke(context);
                    onMaterialsLoad?.Invoke(context);
                }
                catch (Exception e)
                {
                    if (context.RootGameObject != null) UnityEngine.Object.Destroy(context.RootGameObject);
                    var error = e as IContextualizedError ?? new ContextualizedError<AssetLoaderContext>(e, context);
                    if (onError != null) onError(error);
                    else Debug.LogException(e);
                }
            });
            return context;
        }
    }

    public static class AssetLoaderZip
    {
        public static AssetLoaderContext LoadModelFromZipFile(string path, Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onLoadProgress = null, Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null,
            AssetLoaderOptions options = null, object customContextData = null, string fileExtension = null)
        {
            var context = AssetLoader.Load(path, true, onLoad, onMaterialsLoad, onLoadProgress, onError, wrapperGameObject, options, customContextData);
            if (!string.IsNullOrEmpty(fileExtension)) context.FileExtension = fileExtension;
            return context;
        }
    }
}

namespace TriLibCore.Utils
{
    using System.IO;

    public static class FileUtils
    {
        public static string GetFileExtension(string path, bool includeDot = true)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var ext = Path.GetExtension(path);
            if (string.IsNullOrEmpty(ext)) return ext;
            return includeDot ? ext : ext.Substring(1);
        }

        public static string GetFileDirectory(string path)
        {
            return string.IsNullOrEmpty(path) ? null : Path.GetDirectoryName(path);
        }

        public static string GetFilename(string path) { return string.IsNullOrEmpty(path) ? null : Path.GetFileName(path); }
        public static string GetFilenameWithoutExtension(string path) { return string.IsNullOrEmpty(path) ? null : Path.GetFileNameWithoutExtension(path); }
        public static string GetShortFilename(string path) { return GetFilename(path); }
    }
}

namespace TriLibCore.General
{
    public enum AlphaMaterialMode { None, Cutout, Transparent, CutoutAndTransparent }
}

namespace TriLibCore.Interfaces
{
    public interface IMaterial
    {
        string Name { get; set; }
        int Index { get; set; }
    }
}

namespace TriLibCore.Mappers
{
    /// <summary>Turns loaded materials into engine materials; override in a project mapper.</summary>
    public class MaterialMapper : ScriptableObject
    {
        public virtual bool IsCompatible(object materialMapperContext) { return true; }
    }
}

namespace TriLibCore.Extensions { internal static class ExtensionsPlaceholder { } }
namespace TriLibCore.SFB { internal static class SFBPlaceholder { } }
namespace TriLibCore.Runtime { internal static class RuntimePlaceholder { } }
namespace TriLibCore.PLY.Loaders { internal static class PlyLoadersPlaceholder { } }
namespace TriLib { internal static class TriLibPlaceholder { } }
namespace TriLib1_8Utils { internal static class TriLib18UtilsPlaceholder { } }
