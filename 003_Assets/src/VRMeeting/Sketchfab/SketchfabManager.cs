using System;
using System.IO;
using CommonComponent;
using TriLibCore;
using UnityEngine;
using VRMeeting.Events.Sketchfab;
using VRMeeting.Sketchfab.UI;

namespace VRMeeting.Sketchfab
{
    /// <summary>
    /// Downloads Sketchfab models into a local cache and loads them from there.
    /// The model's metadata is the answer of Sketchfab's download request: {"gltf":{"url":...,"size":...,"expires":...}}.
    /// </summary>
    public class SketchfabManager : MonoBehaviour
    {
        /// <summary>
        /// Field names match the json keys of the metadata, since JsonUtility fills fields by name.
        /// </summary>
        [Serializable]
        private class DownloadArchive
        {
            public string url;
            public long size;
            public long expires;
        }

        [Serializable]
        private class DownloadInfo
        {
            public DownloadArchive gltf;
        }

        private const string CacheFolderName = "Sketchfab";
        private const int DownloadTimeoutSecs = 180;

        private static SketchfabManager sInstance;

        [SerializeField]
        private GameObject panelPrefab;
        private SketchfabPanelController panel;

        public static SketchfabManager instance
        {
            get
            {
                // A manager placed in the scene is found first; a new object is made only when
                // none exists.
                if (sInstance == null)
                {
                    sInstance = FindObjectOfType<SketchfabManager>();
                }
                if (sInstance == null)
                {
                    sInstance = new GameObject("SketchfabManager").AddComponent<SketchfabManager>();
                }
                return sInstance;
            }
        }

        private void Awake()
        {
            // The first instance stays the static one; a later manager leaves sInstance as it is.
            if (sInstance == null)
            {
                sInstance = this;
            }
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<OpenOrCloseSketchfabPanelEvent>(OnOpenOrCloseSketchfabPanel);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<OpenOrCloseSketchfabPanelEvent>(OnOpenOrCloseSketchfabPanel);
        }

        // The Sketchfab panel opens, or closes when it is open.
        private void OnOpenOrCloseSketchfabPanel(OpenOrCloseSketchfabPanelEvent inEvent)
        {
            Debug.Log("[SketchfabManager][OnOpenOrCloseSketchfabPanel] panel is open : " + (panel != null));
            // Destroy runs the panel's OnDisable, which sends the closed event.
            if (panel == null)
            {
                // Instantiate runs the panel's OnEnable when the prefab is active, which sends the
                // opened event.
                panel = Instantiate(panelPrefab).GetComponent<SketchfabPanelController>();
            }
            else
            {
                Destroy(panel.gameObject);
                panel = null;
            }
        }

        private void OnDestroy()
        {
            // Clears the static only when it points here, so destroying a second manager leaves
            // the first one in place.
            if (sInstance == this)
            {
                sInstance = null;
            }
        }

        public string GetCachePath(string inModelId)
        {
            // Example: model id abc gives persistentDataPath/Sketchfab/abc.zip; a file at this
            // path alone counts as downloaded.
            return Path.Combine(Application.persistentDataPath, CacheFolderName, inModelId + ".zip");
        }

        public void DownloadModel(string inModelId, string inMetadata, Action<float> onProgress, Action onComplete, Action<string> onError)
        {
            Debug.Log("[SketchfabManager][DownloadModel] model : " + inModelId);
            // Parsed before the id check; bad or empty metadata gives an empty url and goes to
            // onError.
            string url = GetDownloadUrl(inMetadata);
            if (string.IsNullOrEmpty(inModelId) || string.IsNullOrEmpty(url))
            {
                Debug.LogError("[SketchfabManager][DownloadModel] no model id or download url");
                if (onError != null)
                {
                    onError("No download url");
                }
                return;
            }

            string path = GetCachePath(inModelId);
            // A file already at the cache path is taken as the finished download and completes at
            // once.
            if (File.Exists(path))
            {
                Debug.Log("[SketchfabManager][DownloadModel] already in cache");
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            // The cache folder may not exist yet; CreateDirectory does nothing when it does.
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            // The returned bytes are not used here; the cache file at path is what LoadModel reads
            // later.
            helper.DownloadFromUrl(url, null,
                (string inMsg) => { },
                (byte[] inData, string inLandingPath) =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                },
                (string inErr) =>
                {
                    Debug.LogError("[SketchfabManager][DownloadModel] download failed : " + inErr);
                    if (onError != null)
                    {
                        onError(inErr);
                    }
                },
                DownloadTimeoutSecs, true, onProgress, path);
        }

        /// <summary>
        /// Needs a finished DownloadModel for the same id; hands back the root object of the cached
        /// zip, or an error.
        /// </summary>
        public void LoadModel(string inModelId, Action<GameObject> onLoaded, Action<string> onError)
        {
            string path = GetCachePath(inModelId);
            if (!File.Exists(path))
            {
                Debug.LogError("[SketchfabManager][LoadModel] not downloaded : " + inModelId);
                if (onError != null)
                {
                    onError("Model not downloaded");
                }
                return;
            }

            AssetLoaderOptions options = AssetLoader.CreateDefaultLoaderOptions();
            // Cameras and lights in the model are not brought into the scene.
            options.ImportCameras = false;
            options.ImportLights = false;
            AssetLoaderZip.LoadModelFromZipFile(path,
                onMaterialsLoad: (AssetLoaderContext context) =>
                {
                    // A zip that loads without a root object still counts as an error.
                    if (context.RootGameObject == null)
                    {
                        if (onError != null)
                        {
                            onError("No model");
                        }
                        return;
                    }
                    if (onLoaded != null)
                    {
                        onLoaded(context.RootGameObject);
                    }
                },
                onError: (IContextualizedError error) =>
                {
                    Exception e = error.GetInnerException();
                    // The inner exception can be null; the log then shows an empty reason and the
                    // caller gets "Load failed".
                    Debug.LogError("[SketchfabManager][LoadModel] load failed : " + (e != null ? e.Message : string.Empty));
                    if (onError != null)
                    {
                        onError(e != null ? e.Message : "Load failed");
                    }
                },
                options: options);
        }

        private static string GetDownloadUrl(string inMetadata)
        {
            // Empty metadata means no url; the caller treats an empty url as failure.
            if (string.IsNullOrEmpty(inMetadata))
            {
                return string.Empty;
            }
            try
            {
                // JsonUtility throws ArgumentException on malformed json; it is logged and becomes
                // an empty url.
                DownloadInfo info = JsonUtility.FromJson<DownloadInfo>(inMetadata);
                // A missing gltf object or url also gives an empty string.
                if (info != null && info.gltf != null && !string.IsNullOrEmpty(info.gltf.url))
                {
                    return info.gltf.url;
                }
            }
            catch (ArgumentException e)
            {
                Debug.LogError("[SketchfabManager][GetDownloadUrl] bad metadata : " + e.Message);
            }
            return string.Empty;
        }
    }
}
