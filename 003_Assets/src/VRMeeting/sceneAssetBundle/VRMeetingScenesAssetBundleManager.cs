namespace VRMeeting.sceneAssetBundle
{
    using System.Collections;
    using System.Collections.Generic;
    using CommonComponent;
    using UnityEngine;
    using BRARIBEX.UnityPlugin.Vive;
    using TMPro;
    using UnityEngine.Networking;
    using UnityEngine.SceneManagement;
    using SmartLocalization;
    using VRMeeting.Data;
    using VRMeeting.Events;
    using VRMeeting.Events.UI;
    using VRMeeting.Events.AppEvents;
    using VRMeeting.Events.TelemetryEvents;
    using VRMeeting.SceneAssetBundleTool;
    using VRMeeting.Menu;
    using VRMeeting.Messages.Session;
    using VRMeeting.Notification;
    using VRMeeting.ToolObject;
    using VRMeeting.Users;
    using VRMeeting.Altatro.VFB.Component;
    using VRMeeting.Altatro.VFB.Events;

    public class VRMeetingScenesAssetBundleManager : ManagerComponent<VRMeetingScenesAssetBundleManager>
    {
        #region Variables

        private bool isDownloadingCommonRes = false;
        private bool isDownloadResError = false;

        private float bundleResSize;
        private Coroutine downloadCommonResCoroutine;
        private UnityWebRequest downloadCommonResRequest;
        private bool checkingDownloadCommonRes = false;
        private int tempDownloadCommonResProgress = 0;
        private float countResTimeout = 0f;
        private readonly float fDownloadCommonResTimeout = 15f;
        private string downloadErrorStringKey = "";

        private AssetBundle tempAssetRes;
        private AssetBundle tempAssetScene;
        private string loadSceneKey = "";
        private string tempLoadSceneKey = "";
        private string loadSceneFailSceneName = "";
        private bool bLoadCommonRes = false;
        private bool isGoToAssetScene = false;
        private bool isLoadSceneDone = false;
        private bool isLoadSceneFail = false;

        private SceneAssetBundleInfo assetBundleInfo;
        private float checkCacheTime = 0f;
        private const float checkCacheDeltaTime = 1f;
        private const float checkCacheTimeOut = 360f;

        private string infoTitleName = "SceneAssetBundleInfo";
        private string meetingAssetPath = "";
        private SceneAssetDataInfo tempAssetVersionInfo;
        private bool startDownloadMeetingInfo = false;
        private bool localMeetingTest = false;

        private const long customSceneS3versionID = 20240312L;

        private string syncAssetDefaultPath = "https://assets-global.scenes.example/static/sync/";
        private string customAssetDefaultPath = "https://assets-global.scenes.example/static/sync/CustomAssetBundles/";

        private List<SceneAssetDownloadHandler> listSceneAssetDownloadHandler = new List<SceneAssetDownloadHandler>();
        List<SceneAssetDownloadHandler> listTempSceneAssetDownloadData = new List<SceneAssetDownloadHandler>();

        [SerializeField]
        private GameObject testPortalPrefab;
        private GameObject testDownloadPortal;
        private TextMeshProUGUI testDownloadPortalProgress;
        private bool testDownloadChangeScene;
        private bool testChangeScene;
        private long testChangeSceneUgcId;
        private long testTempUgcId;
        private long testGoMyUgcId;
        private string testChangeSceneKey = "";
        private string testTempRoomId = "";
        private string testTempRoomPw = "";
        private string testTempRoomToken = "";
        private string testTempSceneKey = "";

        #endregion

        #region Tool object

        [System.Serializable]
        public class WebRequestBaseReturnData
        {
            // input field
            public string version;

            // output
            public string error;
        }

        [System.Serializable]
        public class WebRequestCustomSceneData
        {
            public long id;
            public string uniqueId;
            public string urlPc;
            public string urlAndroid;
            public string urlIos;
            public string urlMac;
            public string configJson;
            public long createTime;
            public long updateTime;
            public string description;
            public string coverImgUrl;
            public string assetBundlePcCrc;
            public string assetBundleAndroidCrc;
            public string assetBundleIosCrc;
            public string assetBundleMacCrc;
            public string name;
            public string packageUrl;
            public string abS3KeyPc;
            public string abS3KeyAndroid;
            public string abS3KeyIos;
            public string abS3KeyMac;
            public string coverImgS3Key;
            public string packageS3Key;
            public string unitySceneUrl;
            public string unitySceneS3Key;
        }

        [System.Serializable]
        public class GetUserCustomScenesReturnData : WebRequestBaseReturnData
        {
            public WebRequestCustomSceneData[] data;
        }

        private delegate void StringDelegate(string inStr);
        private delegate void WebRequestCompleteCb<T>(T obj) where T : WebRequestBaseReturnData;

        private enum DownloadErrorType
        {
            None = 0,
            DidntDownloadCompleted,
            GetDownloadInfoFail,
            GetCommonAssetFail,
            GetSceneAssetFail,
            CrcDismatch,
            DecompressionError,
            NetworkError,
            TimeOut
        }

        #endregion

        public bool IsDownloadingCommonRes
        {
            get { return isDownloadingCommonRes; }
        }

        public float ResDownloadingProgress
        {
            get
            {
                if (isDownloadingCommonRes && downloadCommonResRequest != null && !downloadCommonResRequest.isDone && bundleResSize != 0)
                {
                    return downloadCommonResRequest.downloadedBytes / bundleResSize;
                }

                return 0.0f;
            }
        }

        public bool IsDownloadResError
        {
            get { return isDownloadResError; }
        }

        public string DownloadErrorStringKey
        {
            get { return downloadErrorStringKey; }
        }

        public string LoadSceneKey
        {
            get { return loadSceneKey; }
        }

        public bool IsGoToAssetScene
        {
            get { return isGoToAssetScene; }
        }

        public void ResetGoToAssetScene()
        {
            isGoToAssetScene = false;
        }

        public bool IsLoadSceneDone
        {
            get { return isLoadSceneDone; }
        }

        public bool IsLoadSceneFail
        {
            get { return isLoadSceneFail; }
        }

        public string LoadSceneFailSceneName
        {
            get { return loadSceneFailSceneName; }
        }

        #region Public functions

        private void OnEnable()
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnEnable]:[Function On]");
            EventBus.StartListeningEvent<AgendaOpenedEvent>(OnAgendaOpenedEvent);
            EventBus.StartListeningEvent<AssetBundleCancelDownloadEvent>(OnCancelDownload);
            EventBus.StartListeningEvent<AssetBundleConfirmReDownloadCommonResEvent>(OnDownloadCommonResAgain);
            EventBus.StartListeningEvent<SceneAssetBundleLoadEvent>(OnAssetbundleSceneLoad);

            EventBus.StartListeningEvent<TestChangeSceneEvent>(OnTestChangeSceneEvent);
            EventBus.StartListeningEvent<TestBackToPreScene>(OnTestBackToPreScene);
            EventBus.StartListeningEvent<TestChangeMyUgcIdSceneEvent>(OnTestChangeMyUgcIdSceneEvent);

            var userLoginManager = VRMeetingUserLoginManager.instance;
            userLoginManager.ConfirmedLoginCallback += OnLoginConfirm;
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<AgendaOpenedEvent>(OnAgendaOpenedEvent);
            EventBus.StopListeningEvent<AssetBundleCancelDownloadEvent>(OnCancelDownload);
            EventBus.StopListeningEvent<AssetBundleConfirmReDownloadCommonResEvent>(OnDownloadCommonResAgain);
            EventBus.StopListeningEvent<SceneAssetBundleLoadEvent>(OnAssetbundleSceneLoad);

            EventBus.StopListeningEvent<TestChangeSceneEvent>(OnTestChangeSceneEvent);
            EventBus.StopListeningEvent<TestBackToPreScene>(OnTestBackToPreScene);
            EventBus.StopListeningEvent<TestChangeMyUgcIdSceneEvent>(OnTestChangeMyUgcIdSceneEvent);
        }

        private void Update()
        {
            if (checkingDownloadCommonRes)
            {
                countResTimeout += Time.deltaTime;

                if (countResTimeout >= fDownloadCommonResTimeout)
                {
                    countResTimeout = 0;

                    int getCommonDownloadProg = (int)((downloadCommonResRequest.downloadedBytes / bundleResSize) * 100);

                    if (tempDownloadCommonResProgress == getCommonDownloadProg)
                    {
                        checkingDownloadCommonRes = false;
                        tempDownloadCommonResProgress = 0;

                        DownloadCommonResError(DownloadErrorType.TimeOut);
                        Debug.Log("[VRMeetingScenesAssetBundleManager]: checkingDownloadCommonRes : TimeOut : " + tempDownloadCommonResProgress);
                    }
                    else
                    {
                        tempDownloadCommonResProgress = getCommonDownloadProg;
                    }
                }
            }

            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (!listSceneAssetDownloadHandler[i].IsDownloadError)
                    listSceneAssetDownloadHandler[i].CheckDownloadTimeOut(Time.deltaTime);
            }

            if (testDownloadChangeScene && testDownloadPortalProgress != null)
            {
                if (testChangeSceneUgcId > 0)
                    testDownloadPortalProgress.text = ((int)(GetSceneDownloadProgress(testChangeSceneUgcId) * 100)).ToString() + "%";
                else
                    testDownloadPortalProgress.text = ((int)(GetSceneDownloadProgress(testChangeSceneKey) * 100)).ToString() + "%";
            }
        }

        private void OnLoginConfirm()
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnLoginConfirm]");

            var userLoginManager = VRMeetingUserLoginManager.instance;
            userLoginManager.ConfirmedLoginCallback -= OnLoginConfirm;

            if (listTempSceneAssetDownloadData != null && listTempSceneAssetDownloadData.Count > 0)
                listTempSceneAssetDownloadData.Clear();

            if (Version.IsChinaSku)
            {
                syncAssetDefaultPath = "https://assets-cn.scenes.example/static/sync/";
                customAssetDefaultPath = "https://assets-cn.scenes.example/static/sync/CustomAssetBundles/";
            }
            else
            {
                syncAssetDefaultPath = "https://assets-global.scenes.example/static/sync/";
                customAssetDefaultPath = "https://assets-global.scenes.example/static/sync/CustomAssetBundles/";
            }

#if UNITY_ANDROID && !UNITY_EDITOR
            customAssetDefaultPath = customAssetDefaultPath + "ovr_vrh_oem/";
#else
            customAssetDefaultPath = customAssetDefaultPath + "mac/";
#endif

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnLoginConfirm]: syncAssetDefaultPath = " + syncAssetDefaultPath);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnLoginConfirm]: customAssetDefaultPath = " + customAssetDefaultPath);
        }
        #endregion

        #region Private Functions

        #region Download Asset
        private void DownloadMeetingAssetBundleInfo()
        {
            meetingAssetPath = Application.streamingAssetsPath + "/Scenes/";

            string scriptURL = meetingAssetPath + infoTitleName + ".json";

            scriptURL = "file://" + scriptURL;
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadMeetingAssetBundleInfo]: " + scriptURL);

            StartCoroutine(DownloadMeetingAssetInfoCoroutine(scriptURL, LoadLocalMeetingAssetInfoCallback));
        }

        private IEnumerator DownloadMeetingAssetInfoCoroutine(string sURL, System.Action<string, string> callback)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadMeetingAssetInfoCoroutine]: " + sURL);
            using (UnityWebRequest uwr = UnityWebRequest.Get(sURL))
            {
                yield return uwr.SendWebRequest();

                if (uwr.result != UnityWebRequest.Result.Success)
                {
                    callback(sURL, "");
                }
                else
                {
                    string sJson = uwr.downloadHandler.text;
                    callback(sURL, sJson);
                }
            }
        }

        // local asset info
        private void LoadLocalMeetingAssetInfoCallback(string sURL, string sJson)
        {
            if (sJson == null || sJson == "")
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadLocalMeetingAssetInfoCallback]: No Local Data: Request From Server");
                WebServiceSceneAssetBundleHelper webServiceSceneAssetBundle = new WebServiceSceneAssetBundleHelper();
                webServiceSceneAssetBundle.GetAssetBundleInfo(RequestMeetingAssetBundleInfoCallback);
            }
            else
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadLocalMeetingAssetInfoCallback]: Have Local Data");
                localMeetingTest = true;
                SetMeetingBundleData(sJson);
                GetCommonResourceSize();
            }
        }

        // server asset info
        private void RequestMeetingAssetBundleInfoCallback(SceneAssetDataInfo sceneAssetDataInfo)
        {
            if (sceneAssetDataInfo == null
                || string.IsNullOrEmpty(sceneAssetDataInfo.vrHomeMin)
                || string.IsNullOrEmpty(sceneAssetDataInfo.appMin)
                || string.IsNullOrEmpty(sceneAssetDataInfo.root)
                || string.IsNullOrEmpty(sceneAssetDataInfo.LatestVersion)
                || string.IsNullOrEmpty(sceneAssetDataInfo.PrevVersion))
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: Error");
                DownloadCommonResError(DownloadErrorType.GetDownloadInfoFail);
                return;
            }

            tempAssetVersionInfo = sceneAssetDataInfo;
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: LatestVersion: " + sceneAssetDataInfo.LatestVersion);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: PrevVersion: " + sceneAssetDataInfo.PrevVersion);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: root: " + sceneAssetDataInfo.root);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: appMin: " + sceneAssetDataInfo.appMin);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: vrHomeMin: " + sceneAssetDataInfo.vrHomeMin);

            string verPath = sceneAssetDataInfo.LatestVersion;

            if (Version.GetFullVersion().Contains(BuildNumber.BUILD_NUMBER)) // local build
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: Local Build");
                verPath = sceneAssetDataInfo.LatestVersion;
            }
            else
            {
                string downloadSceneAppVersion = "";
#if UNITY_ANDROID && !UNITY_EDITOR
                downloadSceneAppVersion = sceneAssetDataInfo.vrHomeMin;
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: vrHomeMin");
#else
                downloadSceneAppVersion = sceneAssetDataInfo.appMin;
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: appMin");
#endif

                Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: Server Response Version: " + downloadSceneAppVersion);
                string[] splitAppMin = downloadSceneAppVersion.Split('.');

                Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: Client Major Version: " + Version.majorVersion);
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: Client Minor Version: " + Version.minorVersion);

                // Check APP support or not
                if (Version.majorVersion > uint.Parse(splitAppMin[0]))
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: Latest Version: Client Major Version > Server Major Version");
                    verPath = sceneAssetDataInfo.LatestVersion;
                }
                else if (Version.majorVersion == uint.Parse(splitAppMin[0]))
                {
                    if (splitAppMin.Length > 1)
                    {
                        if (Version.minorVersion >= uint.Parse(splitAppMin[1]))
                        {
                            // App support minor item 
                            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: Latest Version: Client Minor Version >= Server Minor Version");
                            verPath = sceneAssetDataInfo.LatestVersion;
                        }
                        else
                        {
                            // App not support minor item
                            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: Pre Version: Client Minor Version < Server Minor Version");
                            verPath = sceneAssetDataInfo.PrevVersion;
                        }
                    }
                    else
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: PrevVersion: Server Response Version Length < 1");
                        verPath = sceneAssetDataInfo.PrevVersion;
                    }
                }
                else
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: PrevVersion: Client Major Version < Server Major Version");
                    verPath = sceneAssetDataInfo.PrevVersion;
                }
            }

            SetMeetingAssetInfoFullURL(verPath);

            string scriptURL = meetingAssetPath + infoTitleName + ".json";
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[RequestMeetingAssetBundleInfoCallback]: " + scriptURL);

            StartCoroutine(DownloadMeetingAssetInfoCoroutine(scriptURL, DownloadMeetingAssetInfoCallback));
        }

        private void SetMeetingAssetInfoFullURL(string verPath)
        {
            if (tempAssetVersionInfo == null)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[SetMeetingAssetInfoFullURL]: Error");
                return;
            }

            meetingAssetPath = syncAssetDefaultPath + tempAssetVersionInfo.root + "/" + verPath;
#if UNITY_ANDROID && !UNITY_EDITOR
            meetingAssetPath = meetingAssetPath + "/ovr_vrh_oem/";
#else
            meetingAssetPath = meetingAssetPath + "/mac/";
#endif

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[SetMeetingAssetInfoFullURL]: " + meetingAssetPath);
        }

        // server asset info
        private void DownloadMeetingAssetInfoCallback(string sURL, string sJson)
        {
            localMeetingTest = false;
            if (sJson == null || sJson == "")
            {
                if (meetingAssetPath.Contains(tempAssetVersionInfo.LatestVersion))
                {
                    SetMeetingAssetInfoFullURL(tempAssetVersionInfo.PrevVersion);

                    string scriptURL = meetingAssetPath + infoTitleName + ".json";
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadMeetingAssetInfoCallback]: Replace Info URL: " + scriptURL);

                    StartCoroutine(DownloadMeetingAssetInfoCoroutine(scriptURL, DownloadMeetingAssetInfoCallback));
                    return;
                }
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadMeetingAssetInfoCallback]: Error");
                DownloadCommonResError(DownloadErrorType.GetDownloadInfoFail);
            }
            else
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadMeetingAssetInfoCallback]: Success");
                SetMeetingBundleData(sJson);
                GetCommonResourceSize();
            }
        }

        private void SetMeetingBundleData(string sJson)
        {
            BundleData[] bundleData = JsonHelper.FromJson<BundleData>(sJson);
            if (bundleData == null || bundleData.Length == 0)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[SetBundleData]: Fail");
                DownloadCommonResError(DownloadErrorType.GetDownloadInfoFail);
                return;
            }

            assetBundleInfo = new SceneAssetBundleInfo();
            assetBundleInfo.url = new string[bundleData.Length];
            assetBundleInfo.assetName = new string[bundleData.Length];
            assetBundleInfo.assetHash = new string[bundleData.Length];
            assetBundleInfo.assetCrc = new string[bundleData.Length];
            assetBundleInfo.assetSize = new string[bundleData.Length];
            assetBundleInfo.sceneName = new string[bundleData.Length];

            for (int i = 0; i < bundleData.Length; i++)
            {
                assetBundleInfo.assetName[i] = bundleData[i].AssetBundleName;
                assetBundleInfo.assetHash[i] = bundleData[i].Hash;
                assetBundleInfo.assetCrc[i] = bundleData[i].Crc;
                assetBundleInfo.assetSize[i] = bundleData[i].Size;
                if (bundleData[i].SceneName != null && bundleData[i].SceneName.Length > 0)
                {
                    assetBundleInfo.sceneName[i] = bundleData[i].SceneName[0];
                }
                else
                {
                    assetBundleInfo.sceneName[i] = "";
                }

                if (!localMeetingTest)
                {
                    assetBundleInfo.url[i] = meetingAssetPath + assetBundleInfo.assetName[i] + ".scene";
                }
                else
                {
                    assetBundleInfo.url[i] = Application.streamingAssetsPath + "/Scenes/" + assetBundleInfo.assetName[i] + ".scene";
                    assetBundleInfo.url[i] = "file://" + assetBundleInfo.url[i];
                }
            }
        }

        // Download common resource size
        private void GetCommonResourceSize()
        {
            if (assetBundleInfo == null)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[GetCommonResourceSize]: Error: AssetBundle Info == Null");
                DownloadCommonResError(DownloadErrorType.GetDownloadInfoFail);
                return;
            }

            string url = assetBundleInfo.GetURL(assetBundleInfo.commonResName);
            string hash = assetBundleInfo.GetHash(assetBundleInfo.commonResName);
            if (hash == null || hash.ToString() == "")
            {
                Debug.LogErrorFormat("[VRMeetingScenesAssetBundleManager]:[GetCommonResourceSize]: Error Hash: " + url);
                DownloadCommonResError(DownloadErrorType.GetDownloadInfoFail);
                return;
            }

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[GetCommonResourceSize]: " + url);
            StartCoroutine(GetBundleSize(url, Hash128.Parse(hash), GetCommonResSizeCallBack));
        }

        private IEnumerator GetBundleSize(string url, Hash128 hash, System.Action<string, float> callback)
        {
            // wait Caching system to be ready for use
            while (!Caching.ready)
            {
                yield return null;
            }

            string asset = "";
            if (IsCached(url, hash))
            {
                asset = assetBundleInfo.GetAssetName(url);
                callback(asset, 0);
                yield break;
            }

            if (localMeetingTest)
            {
                asset = assetBundleInfo.GetAssetName(url);
                float getSceneSize = assetBundleInfo.GetSize(asset);
                callback(asset, getSceneSize);
                yield break;
            }

            using (UnityWebRequest request = UnityWebRequest.Head(url))
            {
                float size = 0;
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogErrorFormat("[VRMeetingScenesAssetBundleManager]:[GetBundleSize]:[Error]: " + url);
                    callback(assetBundleInfo.GetAssetName(url), -1);
                    yield break;
                }

                float.TryParse(request.GetResponseHeader("Content-Length"), out size);
                asset = assetBundleInfo.GetAssetName(url);
                callback(asset, size);
            }
        }

        private void GetCommonResSizeCallBack(string res, float fSize)
        {
            if (fSize < 0)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[GetCommonResSizeCallBack]: Error: Size < 0");
                EventBus.TriggerEvent<AssetBundleShowResDownloadEvent>(new AssetBundleShowResDownloadEvent(false));
                EventBus.TriggerEvent<AssetBundleResumeBtnEvent>(new AssetBundleResumeBtnEvent(false));

                DownloadCommonResError(DownloadErrorType.GetCommonAssetFail);
            }
            else if (fSize > 0)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[GetCommonResSizeCallBack]: Download Common Resource");
                bundleResSize = fSize;

                EventBus.TriggerEvent<AssetBundleShowResDownloadEvent>(new AssetBundleShowResDownloadEvent(true));
                EventBus.TriggerEvent<AssetBundleResumeBtnEvent>(new AssetBundleResumeBtnEvent(false));

                DownloadCommonResource();
            }
            else if (fSize == 0)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[GetCommonResSizeCallBack]: No Common Resource Update");
                EventBus.TriggerEvent<AssetBundleShowResDownloadEvent>(new AssetBundleShowResDownloadEvent(false));
                EventBus.TriggerEvent<AssetBundleResumeBtnEvent>(new AssetBundleResumeBtnEvent(true));
            }
        }

        private void DownloadCommonResource()
        {
            isDownloadingCommonRes = true;

            string url = assetBundleInfo.GetURL(assetBundleInfo.commonResName);
            string hash = assetBundleInfo.GetHash(assetBundleInfo.commonResName);
            string crc = assetBundleInfo.GetCrc(assetBundleInfo.commonResName);

            if (hash == null || hash == "")
            {
                Debug.LogErrorFormat("[VRMeetingScenesAssetBundleManager]:[DownloadResource]:[Error Hash]: " + url);
                DownloadCommonResError(DownloadErrorType.GetDownloadInfoFail);
                return;
            }

            Caching.ClearAllCachedVersions(assetBundleInfo.commonResName);
            downloadCommonResCoroutine = StartCoroutine(DownloadCommonResBundle(url, Hash128.Parse(hash), uint.Parse(crc), DownloadCommonResourceCallBack));
        }

        private IEnumerator DownloadCommonResBundle(string url, Hash128 hash, uint crc, System.Action<AssetBundle, DownloadErrorType> callback)
        {
            while (!Caching.ready)
            {
                yield return null;
            }

            string assetName = assetBundleInfo.GetAssetName(url);
            Caching.ClearAllCachedVersions(assetName);

            // wait for cache to clear
            yield return new WaitForSeconds(0.5f);

            string szFunc = "[VRMeetingScenesAssetBundleManager:DownloadCommonResBundle]";
            
            NetworkMonitorCriteria monitorCriteria = VRMeetingStatisticManager.instance.GetMonitorItemCreteria(NetworkMonitorCriteria.DownloadType);
            if (monitorCriteria != null)
            {
                Debug.Log(szFunc + " : InitDownloadSpeedWindow");
                VRMeeting.Multiplayer.VRMeetingNetworkStatisticManager.instance.InitDownloadSpeedWindow(monitorCriteria.SlideWindowSize, monitorCriteria.Threshold, assetName);
            }
            else
            {
                Debug.LogWarning(szFunc + " : can not get network monitor");
            }

            using (downloadCommonResRequest = UnityWebRequestAssetBundle.GetAssetBundle(url, hash, crc))
            {
                Debug.LogWarningFormat(" {0} Start download common resource: {1} ", szFunc, assetName);
                downloadCommonResRequest.SendWebRequest();

                long ts0 = WebServiceRoomManagementHelper.GetTimestampSec();
                long ts1 = ts0; // last downloading timestampsec
                ulong prevDownloadByte = 0;

                while (!downloadCommonResRequest.isDone)
                {
                    if (isDownloadingCommonRes)
                    {
                        ts1 = WebServiceRoomManagementHelper.GetTimestampSec();

                        EventBus.TriggerEvent<AssetBundleResDownloadProgressEvent>(new AssetBundleResDownloadProgressEvent(downloadCommonResRequest.downloadedBytes / bundleResSize));

                        if (!checkingDownloadCommonRes)
                        {
                            checkingDownloadCommonRes = true;
                            tempDownloadCommonResProgress = (int)(downloadCommonResRequest.downloadedBytes / bundleResSize * 100);
                        }

                        if(monitorCriteria != null && 
                            (ts1-ts0) >= monitorCriteria.SamplingTime)
                        {
                            int dataTransfer = ( int)((downloadCommonResRequest.downloadedBytes - prevDownloadByte) / 1024) ;
                            Debug.LogWarningFormat("{0} total downloadedSize:{1}, diffSize:{2} KB ", szFunc, downloadCommonResRequest.downloadedBytes, dataTransfer);
                            VRMeeting.Multiplayer.VRMeetingNetworkStatisticManager.instance.UpdateDownloadSpeed(assetName, dataTransfer);

                            ts0 = ts1;
                            prevDownloadByte = downloadCommonResRequest.downloadedBytes;
                        }
                    }

                    yield return null;
                }

                Debug.Log("[VRMeetingScenesAssetBundleManager]: download asset : " + url);
                checkingDownloadCommonRes = false;
                tempDownloadCommonResProgress = 0;
                countResTimeout = 0;

                if (downloadCommonResRequest.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogErrorFormat("[VRMeetingScenesAssetBundleManager]:[DownloadAssetBundle]:[Error]: " + downloadCommonResRequest.error);
                    Debug.LogErrorFormat("[VRMeetingScenesAssetBundleManager]:[DownloadAssetBundle]:[Error]:[url]: " + url);

                    if (downloadCommonResRequest.error == "Request aborted")
                    {
                        callback?.Invoke(null, DownloadErrorType.DecompressionError);
                    }
                    else
                    {
                        callback?.Invoke(null, DownloadErrorType.NetworkError);
                    }

                    yield break;
                }

                AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(downloadCommonResRequest);
                if (bundle != null)
                {
                    callback?.Invoke(bundle, DownloadErrorType.None);
                }
                else
                {
                    callback?.Invoke(null, DownloadErrorType.CrcDismatch);
                }
            }
        }

        private void DownloadCommonResourceCallBack(AssetBundle bundle, DownloadErrorType errorType)
        {
            if (bundle == null)
            {
                Debug.LogErrorFormat("[VRMeetingScenesAssetBundleManager]:[DownloadResourceCallBack]:[Error]:[Bundle Is Null]");
                DownloadCommonResError(errorType);
                return;
            }

            bundle.Unload(true);
            isDownloadingCommonRes = false;

            EventBus.TriggerEvent<AssetBundleShowResDownloadEvent>(new AssetBundleShowResDownloadEvent(false));
            EventBus.TriggerEvent<AssetBundleResumeBtnEvent>(new AssetBundleResumeBtnEvent(true));
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadResourceCallBack]:[Common Resource Downloaded]");
        }

        private void DownloadCommonResError(DownloadErrorType theType)
        {
            isDownloadResError = true;

            StopDownloadCommonRes();

            switch (theType)
            {
                case DownloadErrorType.NetworkError:
                    downloadErrorStringKey = "STRING_DownloadAssets_ConnectError";
                    break;

                case DownloadErrorType.DecompressionError:
                    downloadErrorStringKey = "STRING_DownloadAssets_UnzipFailed";
                    break;

                case DownloadErrorType.TimeOut:
                    downloadErrorStringKey = "STRING_TimeOut";
                    break;

                default:
                    downloadErrorStringKey = "STRING_DownloadAssets_Failed";
                    break;
            }

            EventBus.TriggerEvent<AssetBundleResumeBtnEvent>(new AssetBundleResumeBtnEvent(false));
            EventBus.TriggerEvent<AssetBundleShowDownloadErrorEvent>(new AssetBundleShowDownloadErrorEvent(true, downloadErrorStringKey));

            Debug.LogError("[VRMeetingScenesAssetBundleManager]:[Download Error]:[" + downloadErrorStringKey + "]");
        }

        private void StopDownloadCommonRes()
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[StopDownload]");
            if (downloadCommonResCoroutine != null)
            {
                StopCoroutine(downloadCommonResCoroutine);
                downloadCommonResCoroutine = null;
            }
        }

        private void ResetCommonResDownload()
        {
            startDownloadMeetingInfo = false;
            isDownloadingCommonRes = false;
            bundleResSize = 0;
            downloadCommonResRequest = null;
            checkingDownloadCommonRes = false;
            tempDownloadCommonResProgress = 0;
            countResTimeout = 0f;
            tempAssetVersionInfo = null;

            if (downloadCommonResCoroutine != null)
            {
                StopCoroutine(downloadCommonResCoroutine);
                downloadCommonResCoroutine = null;
            }
        }

        private void OnCancelDownload(AssetBundleCancelDownloadEvent eventArg)
        {

        }

        private void OnDownloadCommonResAgain(AssetBundleConfirmReDownloadCommonResEvent eventArg)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager][OnDownloadCommonResAgain]");

            StopDownloadCommonRes();
            isDownloadResError = false;
            ResetCommonResDownload();

            EventBus.TriggerEvent<AssetBundleShowResDownloadEvent>(new AssetBundleShowResDownloadEvent(true));
            EventBus.TriggerEvent<AssetBundleResumeBtnEvent>(new AssetBundleResumeBtnEvent(false));

            // Start download scene info
            DownloadMeetingAssetBundleInfo();
        }

        private bool IsCached(string url, Hash128 hash)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(hash.ToString()))
            {
                return false;
            }
            return Caching.IsVersionCached(url, hash);
        }
        #endregion


        #region Agenda
        private void OnAgendaOpenedEvent(AgendaOpenedEvent theEvent)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[AgendaOpenedEvent]");
            EventBus.TriggerEvent<AssetBundleAgendaProcessEvent>(new AssetBundleAgendaProcessEvent(null));

            if (isDownloadingCommonRes)
            {
                EventBus.TriggerEvent<AssetBundleShowResDownloadEvent>(new AssetBundleShowResDownloadEvent(true));
                EventBus.TriggerEvent<AssetBundleResumeBtnEvent>(new AssetBundleResumeBtnEvent(false));
            }
            else
            {
                EventBus.TriggerEvent<AssetBundleShowResDownloadEvent>(new AssetBundleShowResDownloadEvent(false));
                EventBus.TriggerEvent<AssetBundleResumeBtnEvent>(new AssetBundleResumeBtnEvent(true));
            }
        }

        #endregion

        #region Search Scene

        // External use : Check : 

        //  -set information : 
        //  sceneType ugcID sceneKey

        //  -download response ( succeed , failed )

        public void CheckToDownloadSceneAsset(string sceneKey, long ugcSceneID = -1, System.Action<bool, string> resultCallback = null)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]");
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Scene key: " + sceneKey);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Ugc Id: " + ugcSceneID);

            if (IsSceneAssetDownloadFail(sceneKey))
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Re download scene asset");
                ReDownloadSceneAssetHandler(sceneKey);
                return;
            }

            if (IsSceneAssetDownloading(sceneKey))
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Scene asset is downloading");
                return;
            }
            
            var sceneName = VRMeetingSceneManager.instance.GetNameOfScene(VRMeetingScene.RoomScene, sceneKey);
            if (IsAssetBundleScene(sceneName))  //  not in built , normal room
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Assetbundle");

                // Ugc Custom
                if (ugcSceneID > 0)
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Custom Tool Scene");
                    DownloadAsset(DownloadSceneAssetType.CustomToolScene, sceneKey, ugcSceneID, resultCallback);
                    return;
                }
                // Custom scene
                else if (IsCustomScene(sceneName))
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Custom Scene");
                    DownloadAsset(DownloadSceneAssetType.CustomScene, sceneKey, 0, resultCallback);
                    return;
                }
                // Meeting Room
                else if (IsMeetingRoomScene(ref sceneName))
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Meeting Room");
                    if (assetBundleInfo != null)
                    {
                        NormalizeAssetName(ref sceneName);

                        string sUrl = assetBundleInfo.GetURL(sceneName);
                        string sHash = assetBundleInfo.GetHash(sceneName);

                        if (!string.IsNullOrEmpty(sUrl) && !string.IsNullOrEmpty(sHash))
                        {
                            bool isCached = IsCached(sUrl, Hash128.Parse(sHash));

                            if (!isCached)
                            {
                                DownloadAsset(DownloadSceneAssetType.MeetingRoom, sceneKey, 0, resultCallback);
                            }
                            else
                            {
                                Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Have Cache");
                                SceneAssetDownloadHandler theHandler = new SceneAssetDownloadHandler(DownloadSceneAssetType.MeetingRoom, sceneKey, 0, resultCallback);
                                theHandler.assetURL = assetBundleInfo.GetURL(sceneName);
                                theHandler.hash = assetBundleInfo.GetHash(sceneName);
                                theHandler.crc = assetBundleInfo.GetCrc(sceneName);
                                theHandler.assetName = assetBundleInfo.GetAssetName(theHandler.assetURL);
                                theHandler.sceneName = assetBundleInfo.GetSceneName(theHandler.assetURL);
                                theHandler.infoURL = meetingAssetPath + infoTitleName + ".json";

                                theHandler.InvokeResult(true, "Already have meeting scene asset cache");

                                TempDownloadedSceneHandlerData(theHandler);
                            }
                        }
                        else
                        {
                            Debug.LogError("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Error: string.IsNullOrEmpty(sUrl) || string.IsNullOrEmpty(sHash)");
                            EventBus.TriggerEvent<SceneAssetDownloadResultEvent>(new SceneAssetDownloadResultEvent(sceneKey, ugcSceneID, false, "Meeting room assetbundle data error"));
                        }
                    }
                    else
                    {
                        Debug.LogError("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Error: assetBundleInfo == null");
                        EventBus.TriggerEvent<SceneAssetDownloadResultEvent>(new SceneAssetDownloadResultEvent(sceneKey, ugcSceneID, false, "Meeting room assetbundle data is null"));

                        if (resultCallback != null)
                        {
                            resultCallback(false, "No Meeting Room Data");
                            return;
                        }
                    }
                }
            }
            else
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckToDownloadSceneAsset]: Have Build in");
                EventBus.TriggerEvent<SceneAssetDownloadResultEvent>(new SceneAssetDownloadResultEvent(sceneKey, ugcSceneID, true, "Have build in scene"));
                if (resultCallback != null)
                {
                    resultCallback(true, "Already Build in");
                }
            }
        }

        private void DownloadAsset(DownloadSceneAssetType sceneType, string sceneKey, long ugcID, System.Action<bool, string> resultCallback)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadAsset]");

            SceneAssetDownloadHandler theHandler = null;

            // Custom Scene
            if (sceneType == DownloadSceneAssetType.CustomToolScene || sceneType == DownloadSceneAssetType.CustomScene)
            {
                theHandler = new SceneAssetDownloadHandler(sceneType, sceneKey, ugcID, resultCallback);
                listSceneAssetDownloadHandler.Add(theHandler);

                // CustomToolScene
                if (sceneType == DownloadSceneAssetType.CustomToolScene)
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadAsset]: Custom Tool Scene");

                    DownloadCustomToolAssetInfo(theHandler);
                }
                // Custom Scene
                else if (sceneType == DownloadSceneAssetType.CustomScene)
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadAsset]: Custom Scene");
                    DownloadCustomAssetInfo(theHandler);
                }
            }
            // Meeting Room
            else if (sceneType == DownloadSceneAssetType.MeetingRoom)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadAsset]: Meeting Room");
                if (assetBundleInfo == null)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadAsset]: MeetingRoom: Error: assetBundleInfo == null");
                    return;
                }

                string sceneName = VRMeetingSceneManager.instance.GetNameOfScene(VRMeetingScene.RoomScene, sceneKey);
                if (string.IsNullOrEmpty(sceneName))
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadAsset]: MeetingRoom: Error: scene name is null or empty");
                    return;
                }

                NormalizeAssetName(ref sceneName);

                theHandler = new SceneAssetDownloadHandler(DownloadSceneAssetType.MeetingRoom, sceneKey, 0, resultCallback);
                theHandler.assetURL = assetBundleInfo.GetURL(sceneName);
                theHandler.hash = assetBundleInfo.GetHash(sceneName);
                theHandler.crc = assetBundleInfo.GetCrc(sceneName);
                theHandler.assetName = assetBundleInfo.GetAssetName(theHandler.assetURL);
                theHandler.sceneName = assetBundleInfo.GetSceneName(theHandler.assetURL);
                listSceneAssetDownloadHandler.Add(theHandler);

                DownloadMeetingSceneAsset(theHandler);
            }
        }

        private void DownloadCustomAssetInfo(SceneAssetDownloadHandler theHandler)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]");
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]: try to request by API");

            // so far we only support v2 version
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]: support v2");

                DownloadCustomJsonForV2();
            }

            void DownloadCustomJsonForV2()
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomJsonForV2]: Download Json for V2");
                if (string.IsNullOrEmpty(theHandler.SceneKey))
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomJsonForV2]: theHandler.SceneKey is null or empty");
                    DownloadCustomSceneJsonByDefaultUrl(theHandler);
                    return;
                }

                string jsonName = theHandler.SceneKey + "_v2_mac.json";
                string key = "ugcscene/personal/" + customSceneS3versionID.ToString() + "/" + jsonName;
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomJsonForV2]: Retrieve Json Url By S3Key: " + key);
                RetrieveUrlByS3Key(key, OnRetrieveCustomJsonV2UrlComplete, OnRetrieveCustomJsonV2UrlFailed);
            }

            void OnRetrieveCustomJsonV2UrlFailed(string inErr)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomJsonV2UrlFailed]");
                DownloadCustomJsonForV1();
            }

            void OnRetrieveCustomJsonV2UrlComplete(string inStr)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomJsonV2UrlComplete]");
                if (string.IsNullOrEmpty(inStr))
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomJsonV2UrlComplete]: error: inStr is null or empty");
                    DownloadCustomJsonForV1();
                    return;
                }

                if (theHandler == null)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomJsonV2UrlComplete]: error: theHandler == null");
                    DownloadCustomJsonForV1();
                    return;
                }

                UrlsData tempUrlsData = null;
                try
                {
                    tempUrlsData = JsonUtility.FromJson<UrlsData>(inStr);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomJsonV2UrlComplete]: Exception : " + e.Message);
                    DownloadCustomJsonForV1();
                    return;
                }

                if (tempUrlsData != null)
                {
                    theHandler.infoURL = tempUrlsData.Urls[0].Url;
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomJsonV2UrlComplete]: URL: " + theHandler.infoURL);
                    StartCoroutine(DownloadCustomAssetInfoCoroutine(theHandler, DownloadCustomAssetInfoV2ByApiCallback));
                    return;
                }

                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomJsonV2UrlComplete]: error: tempUrlsData is null");
                DownloadCustomJsonForV1();
            }

            void DownloadCustomAssetInfoV2ByApiCallback(bool bSuccess, string sJson, SceneAssetDownloadHandler infoHandler)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]");
                if (!bSuccess)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: failed");
                    DownloadCustomJsonForV1();
                    return;
                }

                if (string.IsNullOrEmpty(sJson))
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: sJson is null or empty");
                    DownloadCustomJsonForV1();
                    return;
                }

                BundleData[] theBD = JsonHelper.FromJson<BundleData>(sJson);
                if (theBD == null || theBD.Length == 0)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: Bundle data is error");
                    DownloadCustomJsonForV1();
                    return;
                }

                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: Success");
                if (infoHandler != null)
                {
                    infoHandler.sceneName = theBD[0].SceneName[0];
                    infoHandler.assetName = theBD[0].AssetBundleName;
                    infoHandler.crc = theBD[0].Crc;
                    infoHandler.hash = theBD[0].Hash;

                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: AssetName: " + infoHandler.assetName);
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: Hash: " + infoHandler.hash);
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: CRC: " + infoHandler.crc);
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: URL: " + infoHandler.assetURL);

                    string mySceneName = infoHandler.SceneKey + "_v2_mac.scene";
                    string key = "ugcscene/personal/" + customSceneS3versionID.ToString() + "/" + mySceneName;
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: Retrieve scene Url by s3Key: " + key);
                    RetrieveUrlByS3Key(key, OnRetrieveCustomSceneV2UrlComplete, OnRetrieveCustomSceneV2UrlFailed);
                    return;
                }

                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomAssetInfoV2ByApiCallback]: theHandler is null");
                DownloadCustomJsonForV1();
            }

            void OnRetrieveCustomSceneV2UrlFailed(string inErr)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlFailed] inErr : " + inErr);
                DownloadCustomJsonForV1();
            }

            void OnRetrieveCustomSceneV2UrlComplete(string inStr)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlComplete]");
                if (string.IsNullOrEmpty(inStr))
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlComplete]: error: inStr is null or empty");
                    DownloadCustomJsonForV1();
                    return;
                }

                if (theHandler == null)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlComplete]: error: theHandler == null");
                    DownloadCustomJsonForV1();
                    return;
                }

                UrlsData tempUrlsData = null;
                try
                {
                    tempUrlsData = JsonUtility.FromJson<UrlsData>(inStr);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlComplete]: Exception : " + e.Message);
                    DownloadCustomJsonForV1();
                    return;
                }

                if (tempUrlsData != null)
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlComplete]: " + tempUrlsData.Urls[0].Url);
                    theHandler.assetURL = tempUrlsData.Urls[0].Url;

                    if (!IsCached(theHandler.assetURL, Hash128.Parse(theHandler.hash)))
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlComplete]: No cache, starting download custom scene asset");
                        Caching.ClearAllCachedVersions(theHandler.assetName);
                        DownloadCustomSceneAsset(theHandler);
                        return;
                    }

                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlComplete]: Have Cache");
                    string tempKey = theHandler.SceneKey;
                    long tempId = theHandler.ugcID;
                    TempDownloadedSceneHandlerData(theHandler);

                    var getTempHandler = GetTempDownloadHandler(tempKey, tempId);
                    if (getTempHandler != null)
                    {
                        getTempHandler.InvokeResult(true, "Already have custom scene cache");
                        return;
                    }

                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlComplete]: handler is null");
                    return;
                }

                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[OnRetrieveCustomSceneV2UrlComplete]: error: tempUrlsData is null");
                DownloadCustomJsonForV1();
            }

            void DownloadCustomJsonForV1()
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomJsonForV1]: Download Json for V1");
                string jsonName = theHandler.SceneKey + "_mac.json";
                if (!string.IsNullOrEmpty(jsonName))
                {
                    string key = "ugcscene/personal/" + customSceneS3versionID.ToString() + "/" + jsonName;
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomJsonForV1]: RetrieveUrlByS3Key: " + key);
                    RetrieveUrlByS3Key(key, OnRetrieveCustomJsonUrlByS3KeyComplete, inErr => OnRetrieveCustomJsonUrlByS3KeyFailed(inErr, theHandler));
                    return;
                }

                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]:[DownloadCustomJsonForV1]: jsonName null or empty");
                DownloadCustomSceneJsonByDefaultUrl(theHandler);
            }
        }

        #region Download Custom Scene

        private void RetrieveUrlByS3Key(string key, CallbackDefs.StringDelegate successCallback, CallbackDefs.StringDelegate failedCallback)
        {
            RetrieveUrlByS3KeyInputData data = new RetrieveUrlByS3KeyInputData();
            data.s3Key = key;
            VrMeetingWebServiceHelperForCustomScene service = new VrMeetingWebServiceHelperForCustomScene();
            service.RetrieveUrlByS3KeyRequest(data, successCallback, failedCallback);
        }


        private void DownloadCustomSceneJsonByDefaultUrl()
        {
            DownloadCustomSceneJsonByDefaultUrl(listSceneAssetDownloadHandler[listSceneAssetDownloadHandler.Count - 1]);
        }

        private void DownloadCustomSceneJsonByDefaultUrl(SceneAssetDownloadHandler theHandler)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomSceneJsonByDefaultUrl]");

            theHandler.isDownloadingAssetInfo = true;
            theHandler.infoURL = customAssetDefaultPath + "CustomSceneInfo_" + theHandler.SceneKey + ".json?test=" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff");

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomSceneJsonByDefaultUrl]: " + theHandler.infoURL);
            StartCoroutine(DownloadCustomAssetInfoCoroutine(theHandler, DownloadCustomAssetInfoByDefaultUrlCallback));
        }

        private void OnRetrieveCustomJsonUrlByS3KeyFailed(string inErr, SceneAssetDownloadHandler theHandler)
        {
            Debug.LogError("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomJsonUrlByS3KeyFailed] inErr : " + inErr);
            DownloadCustomSceneJsonByDefaultUrl(theHandler);
        }

        private void OnRetrieveCustomJsonUrlByS3KeyComplete(string inStr)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomJsonUrlByS3KeyComplete]");

            if (string.IsNullOrEmpty(inStr))
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager][GetUgcPreSignedUrlComplete]: error: string.IsNullOrEmpty(inStr)");
                DownloadCustomSceneJsonByDefaultUrl();
                return;
            }

            var theHandler = listSceneAssetDownloadHandler[listSceneAssetDownloadHandler.Count - 1];
            if (theHandler == null)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager][GetUgcPreSignedUrlComplete]: error: theHandler == null");
                return;
            }

            UrlsData tempUrlsData = null;
            try
            {
                tempUrlsData = JsonUtility.FromJson<UrlsData>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveUrlByS3KeyRequestComplete]: Exception : " + e.Message);
                DownloadCustomSceneJsonByDefaultUrl();
                return;
            }

            if (tempUrlsData != null)
            {
                theHandler.infoURL = tempUrlsData.Urls[0].Url;
                Debug.Log("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomJsonUrlByS3KeyComplete]: URL: " + theHandler.infoURL);
                StartCoroutine(DownloadCustomAssetInfoCoroutine(theHandler, DownloadCustomAssetInfoByApiCallback));
                return;
            }
            else
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomJsonUrlByS3KeyComplete]: error: tempUrlsData is null");
            }
            DownloadCustomSceneJsonByDefaultUrl();
        }

        private IEnumerator DownloadCustomAssetInfoCoroutine(SceneAssetDownloadHandler theHandler, System.Action<bool, string, SceneAssetDownloadHandler> callback)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoCoroutine]");
            using (UnityWebRequest uwr = UnityWebRequest.Get(theHandler.infoURL))
            {
                yield return uwr.SendWebRequest();

                if (uwr.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoCoroutine]: error: " + uwr.result + " : " + uwr.downloadHandler.error);
                    callback?.Invoke(false, "", theHandler);
                    yield break;
                }
                string sJson = uwr.downloadHandler.text;

                callback?.Invoke(true, sJson, theHandler);
            }
        }

        private void DownloadCustomAssetInfoByApiCallback(bool bSuccess, string sJson, SceneAssetDownloadHandler theHandler)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]");

            if (!bSuccess || string.IsNullOrEmpty(sJson))
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]: Error: To get the json by default url");
                DownloadCustomSceneJsonByDefaultUrl(theHandler);
                return;
            }
            BundleData[] theBD = JsonHelper.FromJson<BundleData>(sJson);

            if (theBD == null || theBD.Length == 0)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]: Bundle data is error, to get the json by default url");
                DownloadCustomSceneJsonByDefaultUrl(theHandler);
                return;
            }

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]: Success");
            if (theHandler != null)
            {
                theHandler.sceneName = theBD[0].SceneName[0];
                theHandler.assetName = theBD[0].AssetBundleName;
                theHandler.crc = theBD[0].Crc;
                theHandler.hash = theBD[0].Hash;

                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]: AssetName: " + theHandler.assetName);
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]: Hash: " + theHandler.hash);
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]: CRC: " + theHandler.crc);
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]: URL: " + theHandler.assetURL);

                // Get url from server
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]: To get the scene asset url");

                    string mySceneName = "";
                    {
#if UNITY_ANDROID && !UNITY_EDITOR
                        mySceneName = theHandler.SceneKey + "_and.scene";
#else
                        mySceneName = theHandler.SceneKey + "_mac.scene";
#endif
                    }
                    string key = "ugcscene/personal/" + customSceneS3versionID.ToString() + "/" + mySceneName;
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfo]: RetrieveUrlByS3Key: " + key);
                    RetrieveUrlByS3Key(key, OnRetrieveCustomSceneUrlByS3KeyComplete, inErr => OnRetrieveCustomSceneUrlByS3KeyFailed(inErr, theHandler));
                }
            }
            else
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByApiCallback]: theHandler is null");
            }
        }

        private void OnRetrieveCustomSceneUrlByS3KeyFailed(string inErr, SceneAssetDownloadHandler theHandler)
        {
            Debug.LogError("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomSceneUrlByS3KeyFailed] inErr : " + inErr);
            DownloadCustomSceneJsonByDefaultUrl(theHandler);
        }

        private void OnRetrieveCustomSceneUrlByS3KeyComplete(string inStr)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomSceneUrlByS3KeyComplete]");

            if (string.IsNullOrEmpty(inStr))
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomSceneUrlByS3KeyComplete]: error: string.IsNullOrEmpty(inStr)");
                DownloadCustomSceneJsonByDefaultUrl();
                return;
            }

            var theHandler = listSceneAssetDownloadHandler[listSceneAssetDownloadHandler.Count - 1];
            if (theHandler == null)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomSceneUrlByS3KeyComplete]: error: theHandler == null");
                return;
            }

            UrlsData tempUrlsData = null;
            try
            {
                tempUrlsData = JsonUtility.FromJson<UrlsData>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneUrlByS3KeyComplete]: Exception : " + e.Message);
                DownloadCustomSceneJsonByDefaultUrl();
                return;
            }

            if (tempUrlsData != null)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomSceneUrlByS3KeyComplete]: " + tempUrlsData.Urls[0].Url);
                theHandler.assetURL = tempUrlsData.Urls[0].Url;

                if (!IsCached(theHandler.assetURL, Hash128.Parse(theHandler.hash)))
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneUrlByS3KeyComplete]: Starting download custom asset");
                    Caching.ClearAllCachedVersions(theHandler.assetName);
                    DownloadCustomSceneAsset(theHandler);
                }
                else
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneUrlByS3KeyComplete]: Have Cache");
                    string tempKey = theHandler.SceneKey;
                    long tempId = theHandler.ugcID;
                    TempDownloadedSceneHandlerData(theHandler);

                    var getTempHandler = GetTempDownloadHandler(tempKey, tempId);
                    if (getTempHandler != null)
                    {
                        getTempHandler.InvokeResult(true, "Already have custom scene cache");
                    }
                    else
                    {
                        Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnRetrieveCustomSceneUrlByS3KeyComplete]: handler is null");
                    }
                }
                return;
            }
            else
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager][OnRetrieveCustomSceneUrlByS3KeyComplete]: error: tempUrlsData is null");
            }
            DownloadCustomSceneJsonByDefaultUrl();
        }

        private void DownloadCustomAssetInfoByDefaultUrlCallback(bool bSuccess, string sJson, SceneAssetDownloadHandler theHandler)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]");

            if (theHandler == null)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: theHandler is null");
                return;
            }

            if (!bSuccess || string.IsNullOrEmpty(sJson))
            {
                if (theHandler.infoURL.Contains(Application.streamingAssetsPath))
                {
                    theHandler.infoURL = customAssetDefaultPath + "CustomSceneInfo_" + theHandler.SceneKey + ".json?test=" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: No Local Data , Request From Server: " + theHandler.infoURL);
                    StartCoroutine(DownloadCustomAssetInfoCoroutine(theHandler, DownloadCustomAssetInfoByDefaultUrlCallback));
                }
                else
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: Request From Server Fail: " + theHandler.infoURL);
                    theHandler.InvokeResult(false, "CustomScene Asset Data Download Fail");
                }
                return;
            }

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: Success");
            BundleData[] theBD = JsonHelper.FromJson<BundleData>(sJson);

            if (theBD == null || theBD.Length == 0)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: Error: Bundle Data is Error");
                theHandler.InvokeResult(false, "CustomScene Asset Data Download Error");
                return;
            }

            theHandler.isDownloadingAssetInfo = false;

            if (theHandler.infoURL.Contains(Application.streamingAssetsPath))
            {
#if UNITY_ANDROID && !UNITY_EDITOR
                theHandler.assetURL = Application.streamingAssetsPath + "/CustomScenes/" + theBD[0].AssetBundleName + "_" + theBD[0].Hash + ".scene_and";
#else
                theHandler.assetURL = Application.streamingAssetsPath + "/CustomScenes/" + theBD[0].AssetBundleName + "_" + theBD[0].Hash + ".scene";
#endif
                theHandler.assetURL = "file://" + theHandler.assetURL;
            }
            else
            {
#if UNITY_ANDROID && !UNITY_EDITOR
                theHandler.assetURL = customAssetDefaultPath + theBD[0].AssetBundleName + "_" + theBD[0].Hash + ".scene_and";
#else
                theHandler.assetURL = customAssetDefaultPath + theBD[0].AssetBundleName + "_" + theBD[0].Hash + ".scene";
#endif
            }

            theHandler.sceneName = theBD[0].SceneName[0];
            theHandler.assetName = theBD[0].AssetBundleName;
            theHandler.crc = theBD[0].Crc;
            theHandler.hash = theBD[0].Hash;

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: AssetName: " + theHandler.assetName);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: Hash: " + theHandler.hash);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: CRC: " + theHandler.crc);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: URL: " + theHandler.assetURL);

            if (!IsCached(theHandler.assetURL, Hash128.Parse(theHandler.hash)))
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: To download custom asset");
                Caching.ClearAllCachedVersions(theBD[0].AssetBundleName);
                DownloadCustomSceneAsset(theHandler);
            }
            else
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: Have cache");

                string tempKey = theHandler.SceneKey;
                long tempId = theHandler.ugcID;
                TempDownloadedSceneHandlerData(theHandler);

                var getTempHandler = GetTempDownloadHandler(tempKey, tempId);
                if (getTempHandler != null)
                {
                    getTempHandler.InvokeResult(true, "Already have custom scene cache");
                }
                else
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadCustomAssetInfoByDefaultUrlCallback]: handler is null");
                }
            }
        }

        private void DownloadCustomSceneAsset(SceneAssetDownloadHandler theHandler)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomSceneAsset]");
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomSceneAsset]: " + theHandler.assetURL);

            StartCoroutine(DownloadSceneAssetCoroutine(theHandler));
        }

        private IEnumerator DownloadSceneAssetCoroutine(SceneAssetDownloadHandler theHandler)
        {
            while (!Caching.ready)
            {
                yield return null;
            }

            string szFunc = "[VRMeetingScenesAssetBundleManager:DownloadSceneAssetCoroutine]";

            string assetName = theHandler.assetName;
            NetworkMonitorCriteria monitorCriteria = VRMeetingStatisticManager.instance.GetMonitorItemCreteria(NetworkMonitorCriteria.DownloadType);
            if (monitorCriteria != null)
            {
                Debug.Log(szFunc + " : InitDownloadSpeedWindow");
                VRMeeting.Multiplayer.VRMeetingNetworkStatisticManager.instance.InitDownloadSpeedWindow(monitorCriteria.SlideWindowSize, monitorCriteria.Threshold, assetName);
            }
            else
            {
                Debug.LogWarning(szFunc + " : can not get network monitor");
            }

            using (UnityWebRequest assetDownload = UnityWebRequestAssetBundle.GetAssetBundle(theHandler.assetURL, Hash128.Parse(theHandler.hash), uint.Parse(theHandler.crc)))
            {
                long ts0 = WebServiceRoomManagementHelper.GetTimestampSec();
                long ts1 = ts0; // last downloading timestampsec
                ulong prevDownloadByte = 0;
            
                assetDownload.SendWebRequest();

                while (!assetDownload.isDone)
                {
                    theHandler.progress = assetDownload.downloadProgress;
                    if (theHandler.progress > 1)
                    {
                        theHandler.progress = 1;
                    }

                    Debug.LogFormat("{0}: asset:{1},  progress:{2} , byte:{3}", szFunc, assetName,
                        assetDownload.downloadProgress, assetDownload.downloadedBytes);
                    ts1 = WebServiceRoomManagementHelper.GetTimestampSec();
                    if (monitorCriteria != null &&
                        (ts1 - ts0) >= monitorCriteria.SamplingTime)
                    {
                        int dataTransfer = (int)((assetDownload.downloadedBytes - prevDownloadByte) / 1024);
                        Debug.LogWarningFormat("{0} Asset:{1}, diffSize:{2} KB ", szFunc, assetName, dataTransfer);
                        VRMeeting.Multiplayer.VRMeetingNetworkStatisticManager.instance.UpdateDownloadSpeed(assetName, dataTransfer);

                        ts0 = ts1;
                        prevDownloadByte = assetDownload.downloadedBytes;
                    }

                    yield return null;
                }
            
                while (!assetDownload.downloadHandler.isDone)
                {
                    yield return null;
                }

                if (assetDownload.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadSceneAssetCoroutine]: Fail: " + theHandler.assetURL);
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadSceneAssetCoroutine]: UnityWebRequest result: " + assetDownload.result);
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadSceneAssetCoroutine]: UnityWebRequest error msg: " + assetDownload.error);
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadSceneAssetCoroutine]: UnityDownloadHandler error msg: " + assetDownload.downloadHandler.error);

                    Caching.ClearAllCachedVersions(theHandler.assetName);
                    theHandler.InvokeResult(false, assetDownload.error);
                    yield break;
                }

                AssetBundle sceneAsset = DownloadHandlerAssetBundle.GetContent(assetDownload);
                if (sceneAsset != null)
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadSceneAssetCoroutine]: Success");

                    theHandler.progress = 1;

                    sceneAsset.Unload(true);

                    string tempKey = theHandler.SceneKey;
                    long tempId = theHandler.ugcID;
                    TempDownloadedSceneHandlerData(theHandler);

                    var getTempHandler = GetTempDownloadHandler(tempKey, tempId);
                    if (getTempHandler != null)
                    {
                        getTempHandler.InvokeResult(true, "Download asset success");
                    }
                    else
                    {
                        Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadSceneAssetCoroutine]: handler is null");
                    }
                }
                else
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadSceneAssetCoroutine]: Fail: " + theHandler.assetURL);
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[DownloadSceneAssetCoroutine]: Error: DownloadHandlerAssetBundle.GetContent = null");
                    Caching.ClearAllCachedVersions(theHandler.assetName);
                    theHandler.InvokeResult(false, "Download asset error: Invalid data");
                }
            }
        }

        #endregion

        #region Download Meeting Scene
        private void DownloadMeetingSceneAsset(SceneAssetDownloadHandler theHandler)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadMeetingSceneAsset]: " + theHandler.assetURL);
            StartCoroutine(DownloadSceneAssetCoroutine(theHandler));
        }
        #endregion


        #region Download Ugc Tool Scene

        private void DownloadCustomToolAssetInfo(SceneAssetDownloadHandler downloadHandler)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager][DownloadCustomToolAssetInfo]");
            downloadHandler.RequestCustomToolSceneAssetInfo();
        }

        public void DownloadCustomToolSceneAsset(SceneAssetDownloadHandler theHandler)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[DownloadCustomToolSceneAsset]: " + theHandler.assetURL);
            StartCoroutine(DownloadSceneAssetCoroutine(theHandler));
        }

        #endregion

        #endregion

        #endregion

        #region Check Downloading Scene Asset

        public bool IsInDownloadHandler(string sceneKey)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (listSceneAssetDownloadHandler[i].SceneKey == sceneKey.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsInDownloadHandler(long ugcId)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (listSceneAssetDownloadHandler[i].ugcID == ugcId)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSceneAssetInfoDownloading(string sceneKey)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if ((listSceneAssetDownloadHandler[i].SceneKey == sceneKey.ToLower())
                    && !listSceneAssetDownloadHandler[i].IsDownloadError
                    && listSceneAssetDownloadHandler[i].isDownloadingAssetInfo)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSceneAssetInfoDownloading(long ugcId)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if ((listSceneAssetDownloadHandler[i].ugcID == ugcId)
                    && !listSceneAssetDownloadHandler[i].IsDownloadError
                    && listSceneAssetDownloadHandler[i].isDownloadingAssetInfo)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSceneAssetDownloading(string sceneKey)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (!listSceneAssetDownloadHandler[i].IsDownloadError
                    && listSceneAssetDownloadHandler[i].SceneKey == sceneKey.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSceneAssetDownloading(long ugcId)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (!listSceneAssetDownloadHandler[i].IsDownloadError
                    && listSceneAssetDownloadHandler[i].ugcID == ugcId)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSceneAssetDownloadFail(string sceneKey)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (listSceneAssetDownloadHandler[i].SceneKey == sceneKey.ToLower())
                {
                    return listSceneAssetDownloadHandler[i].IsDownloadError;
                }
            }
            return false;
        }

        public bool IsSceneAssetDownloadFail(long ugcId)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (listSceneAssetDownloadHandler[i].ugcID == ugcId)
                {
                    return listSceneAssetDownloadHandler[i].IsDownloadError;
                }
            }
            return false;
        }


        public float GetSceneDownloadProgress(string sceneKey)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (listSceneAssetDownloadHandler[i].SceneKey == sceneKey.ToLower())
                {
                    return listSceneAssetDownloadHandler[i].progress;
                }
            }
            return 0f;
        }

        public float GetSceneDownloadProgress(long ugcId)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (listSceneAssetDownloadHandler[i].ugcID == ugcId)
                {
                    return listSceneAssetDownloadHandler[i].progress;
                }
            }
            return 0f;
        }

        private string GetDownloadHandlerSceneKeyBySceneName(string sceneName)
        {
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (listSceneAssetDownloadHandler[i].sceneName.ToLower() == sceneName.ToLower())
                {
                    return listSceneAssetDownloadHandler[i].SceneKey;
                }
            }
            return "";
        }

        private DownloadSceneAssetType GetAssetSceneType(string sceneKey)
        {
            for (int i = 0; i < listTempSceneAssetDownloadData.Count; i++)
            {
                if (listTempSceneAssetDownloadData[i].SceneKey == sceneKey.ToLower())
                {
                    return listTempSceneAssetDownloadData[i].sceneType;
                }
            }

            return DownloadSceneAssetType.UnKnow;
        }

        private string GetTempAssetSceneUrl(string sceneKey)
        {
            for (int i = 0; i < listTempSceneAssetDownloadData.Count; i++)
            {
                if (listTempSceneAssetDownloadData[i].SceneKey == sceneKey.ToLower())
                {
                    return listTempSceneAssetDownloadData[i].assetURL;
                }
            }
            return "";
        }

        private string GetTempAssetSceneHash(string sceneKey)
        {
            for (int i = 0; i < listTempSceneAssetDownloadData.Count; i++)
            {
                if (listTempSceneAssetDownloadData[i].SceneKey == sceneKey.ToLower())
                {
                    return listTempSceneAssetDownloadData[i].hash;
                }
            }
            return "";
        }

        private string GetTempAssetSceneCrc(string sceneKey)
        {
            for (int i = 0; i < listTempSceneAssetDownloadData.Count; i++)
            {
                if (listTempSceneAssetDownloadData[i].SceneKey == sceneKey.ToLower())
                {
                    return listTempSceneAssetDownloadData[i].crc;
                }
            }
            return "";
        }

        public void TempDownloadedSceneHandlerData(SceneAssetDownloadHandler theHandler)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[TempDownloadedSceneHandlerData]");
            bool bHas = false;
            for (int i = 0; i < listTempSceneAssetDownloadData.Count; i++)
            {
                if (listTempSceneAssetDownloadData[i].SceneKey == theHandler.SceneKey)
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[TempDownloadedSceneHandlerData]: Copy temp data: " + theHandler.SceneKey);
                    listTempSceneAssetDownloadData[i].CopyData(theHandler);
                    bHas = true;
                    break;
                }
            }

            if (!bHas)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[TempDownloadedSceneHandlerData]: Add temp data: " + theHandler.SceneKey);
                var newTemp = new SceneAssetDownloadHandler(theHandler.sceneType, theHandler.SceneKey, theHandler.ugcID, theHandler.downloadResultCallback);
                newTemp.CopyData(theHandler);
                listTempSceneAssetDownloadData.Add(newTemp);
            }
            listSceneAssetDownloadHandler.Remove(theHandler);
        }

        private SceneAssetDownloadHandler GetTempDownloadHandler(string sceneKey, long ugcID)
        {
            for (int i = 0; i < listTempSceneAssetDownloadData.Count; i++)
            {
                if (listTempSceneAssetDownloadData[i].SceneKey == sceneKey
                    && listTempSceneAssetDownloadData[i].ugcID == ugcID)
                {
                    return listTempSceneAssetDownloadData[i];
                }
            }
            return null;
        }

        public void ReDownloadSceneAssetHandler(string sceneKey)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[ReDownloadSceneAssetHandler]: " + sceneKey);
            for (int i = 0; i < listSceneAssetDownloadHandler.Count; i++)
            {
                if (listSceneAssetDownloadHandler[i].SceneKey == sceneKey.ToLower())
                {
                    listSceneAssetDownloadHandler[i].ResetDownload();

                    if (listSceneAssetDownloadHandler[i].sceneType == DownloadSceneAssetType.CustomToolScene)
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[ReDownloadSceneAssetHandler]: Custom Tool Scene");
                        DownloadCustomToolAssetInfo(listSceneAssetDownloadHandler[i]);
                    }
                    else if (listSceneAssetDownloadHandler[i].sceneType == DownloadSceneAssetType.CustomScene)
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[ReDownloadSceneAssetHandler]: Custom Scene");
                        DownloadCustomAssetInfo(listSceneAssetDownloadHandler[i]);
                    }
                    else if (listSceneAssetDownloadHandler[i].sceneType == DownloadSceneAssetType.MeetingRoom)
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[ReDownloadSceneAssetHandler]: Meeting Room");
                        DownloadMeetingSceneAsset(listSceneAssetDownloadHandler[i]);
                    }
                    break;
                }
            }
        }
        #endregion

        #region Load Assetbundle scene

        private void OnAssetbundleSceneLoad(SceneAssetBundleLoadEvent eventArg)
        {
            if (isGoToAssetScene)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnAssetbundleSceneLoad]");
                isGoToAssetScene = false;

                DownloadSceneAssetType theType = GetAssetSceneType(loadSceneKey);
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnAssetbundleSceneLoad]: sceneType = " + theType);

                if (theType == DownloadSceneAssetType.CustomToolScene || theType == DownloadSceneAssetType.CustomScene)
                {
                    if (testChangeScene)
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnAssetbundleSceneLoad]: reset avatar spawn");
                        testChangeScene = false;
                        VRMeetingAvatarSpawnLocationManager.instance.ReFindAndMoveToSpawnLocation();
                    }
                }
                else
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnAssetbundleSceneLoad]: Reset shaders");
                    GameObject[] allObjects = FindObjectsOfType<GameObject>();
                    foreach (GameObject go in allObjects)
                    {
                        if (go.GetComponent<MeshRenderer>())
                        {
                            foreach (Material m in go.GetComponent<MeshRenderer>().materials)
                            {
                                Shader shader = Shader.Find(m.shader.name);
                                if (shader != null)
                                {
                                    m.shader = shader;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (tempAssetScene != null)
                {
                    tempAssetScene.Unload(true);
                    Destroy(tempAssetScene);
                    tempAssetScene = null;
                    Debug.Log("[VRMeetingScenesAssetBundleManager]: Unload Scene Asset");
                }

                if (tempAssetRes != null)
                {
                    tempAssetRes.Unload(true);
                    Destroy(tempAssetRes);
                    tempAssetRes = null;
                    Debug.Log("[VRMeetingScenesAssetBundleManager]: Unload Common Asset");
                }
            }
        }

        public void LoadScene(string sceneAssetBundleName, bool bRes)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadScene]");
            isLoadSceneDone = false;
            isLoadSceneFail = false;

            isGoToAssetScene = true;

            DownloadSceneAssetType theType = GetAssetSceneType(loadSceneKey);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadScene]: Scene key: " + loadSceneKey);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadScene]: Scene type: " + theType);

            if (theType == DownloadSceneAssetType.UnKnow)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[LoadScene]: Error: Unknow Scene Type: " + sceneAssetBundleName);
                return;
            }

            if (loadSceneKey != tempLoadSceneKey)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadScene]: Unload pre-scene asset");
                if (tempAssetScene != null)
                {
                    tempAssetScene.Unload(true);
                    Destroy(tempAssetScene);
                    tempAssetScene = null;
                }
            }

            string sUrlScene = GetTempAssetSceneUrl(loadSceneKey);
            string sHashScene = GetTempAssetSceneHash(loadSceneKey);
            string sCrcScene = GetTempAssetSceneCrc(loadSceneKey);

            if (theType == DownloadSceneAssetType.CustomScene || theType == DownloadSceneAssetType.CustomToolScene)
            {
                bLoadCommonRes = false;
                if (tempAssetRes != null)
                {
                    tempAssetRes.Unload(true);
                    Destroy(tempAssetRes);
                    tempAssetRes = null;
                }

                Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadScene]: LoadAssetCoroutine");
                StartCoroutine(LoadAssetCoroutine(sUrlScene, Hash128.Parse(sHashScene), uint.Parse(sCrcScene), sceneAssetBundleName));
            }
            else if (theType == DownloadSceneAssetType.MeetingRoom)
            {
                bLoadCommonRes = bRes;

                if (VRMeetingJoinRoomManager.CurrentRoomType == JoinRoomType.MeetingRoom)
                {
                    bLoadCommonRes = false;
                }

                if (bLoadCommonRes)
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadScene]: Loading meeting common resource");
                    string url = assetBundleInfo.GetURL(assetBundleInfo.commonResName);
                    string hash = assetBundleInfo.GetHash(assetBundleInfo.commonResName);
                    string crc = assetBundleInfo.GetCrc(assetBundleInfo.commonResName);
                    StartCoroutine(LoadAssetCoroutine(url, Hash128.Parse(hash), uint.Parse(crc), sceneAssetBundleName));

                }
                else
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadScene]: Loading Meeting Scene : " + sceneAssetBundleName);
                    StartCoroutine(LoadAssetCoroutine(sUrlScene, Hash128.Parse(sHashScene), uint.Parse(sCrcScene), sceneAssetBundleName));
                }
            }
        }

        private IEnumerator LoadAssetCoroutine(string url, Hash128 hash, uint crc, string sceneAssetBundleName)
        {
            // wait Caching system to be ready for use
            while (!Caching.ready)
            {
                yield return null;
            }

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadAssetCoroutine]");
            using (UnityWebRequest uwr = UnityWebRequestAssetBundle.GetAssetBundle(url, hash, crc))
            {
                yield return uwr.SendWebRequest();

                while (!uwr.isDone)
                {
                    yield return null;
                }
                while (!uwr.downloadHandler.isDone)
                {
                    yield return null;
                }

                if (uwr.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[LoadAssetCoroutine]:[Error]: " + uwr.error);
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[LoadAssetCoroutine]:[Result]: " + uwr.result);
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[LoadAssetCoroutine]:[msg]: " + uwr.downloadHandler.error);

                    if (bLoadCommonRes)
                    {
                        Debug.LogError("[VRMeetingScenesAssetBundleManager]:[LoadAssetCoroutine]:[Fail]: Meeting Common Resource");
                        Caching.ClearAllCachedVersions(assetBundleInfo.commonResName);
                        isLoadSceneFail = true;
                    }
                    else
                    {
                        Debug.LogError("[VRMeetingScenesAssetBundleManager]:[LoadAssetCoroutine]:[Fail]: Scene Asset");
                        Caching.ClearAllCachedVersions(sceneAssetBundleName);
                        isLoadSceneFail = true;
                    }
                    yield break;
                }

                AssetBundle asset = DownloadHandlerAssetBundle.GetContent(uwr);

                if (bLoadCommonRes)
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadAssetCoroutine]: Load CommonRes Success");
                    tempAssetRes = asset;
                    bLoadCommonRes = false;
                    LoadScene(sceneAssetBundleName, false);
                }
                else
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[LoadAssetCoroutine]: Load scene success : " + sceneAssetBundleName);
                    tempAssetScene = asset;
                    tempLoadSceneKey = loadSceneKey;
                    isLoadSceneDone = true;
                }
            }
        }
        #endregion

        #region Voice call

        public bool CheckLofiRoomDownloaded(int nL)
        {
            return false;
        }

        public bool CheckSceneAssetbundleDownloaded(string sceneKey)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckSceneAssetbundleDownloaded]: Scene Key: " + sceneKey);

            string sceneAssetName = VRMeetingSceneManager.instance.GetNameOfScene(VRMeetingScene.RoomScene, sceneKey);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckSceneAssetbundleDownloaded]: Scene Name: " + sceneAssetName);

            if (!IsAssetBundleScene(sceneAssetName))
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckSceneAssetbundleDownloaded]: Not assetbundle scene , return true");
                return true;
            }

            string sUrlScene = GetTempAssetSceneUrl(sceneKey);
            string sHashScene = GetTempAssetSceneHash(sceneKey);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckSceneAssetbundleDownloaded]: URL: " + sUrlScene);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckSceneAssetbundleDownloaded]: Hash: " + sHashScene);

            if (string.IsNullOrEmpty(sUrlScene) || string.IsNullOrEmpty(sHashScene))
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckSceneAssetbundleDownloaded]: Have no scene data, return false");
                return false;
            }

            if (!IsCached(sUrlScene, Hash128.Parse(sHashScene)))
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckSceneAssetbundleDownloaded]: Have no scene cache, return false");
                return false;
            }

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[CheckSceneAssetbundleDownloaded]: Have scene cache, return true");
            return true;
        }

        public void WaitingForAssetReady(string sceneKey, System.Action<bool> callBack)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[WaitingForAssetReady]");
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[WaitingForAssetReady]: Scene key : " + sceneKey);

            string sceneAssetName = VRMeetingSceneManager.instance.GetNameOfScene(VRMeetingScene.RoomScene, sceneKey);
            if (!IsAssetBundleScene(sceneAssetName))
            {
                Debug.LogWarning("[VRMeetingScenesAssetBundleManager]:[WaitAssetReady]: It's not asset bundle scene: " + sceneAssetName);
                if (callBack != null)
                {
                    callBack(true);
                }
                return;
            }

            loadSceneKey = sceneKey.ToLower();
            StartCoroutine(WaitAssetReady(callBack));
        }

        private IEnumerator WaitAssetReady(System.Action<bool> callBack)
        {
            // wait Caching system to be ready for use
            while (!Caching.ready)
            {
                yield return null;
            }

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[WaitAssetReady]: loadSceneKey: " + loadSceneKey);
            checkCacheTime = 0f;
            string sUrlScene = GetTempAssetSceneUrl(loadSceneKey);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[WaitAssetReady]: URL: " + sUrlScene);
            string sHashScene = GetTempAssetSceneHash(loadSceneKey);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[WaitAssetReady]: Hash: " + sHashScene);

            while (string.IsNullOrEmpty(sUrlScene) || string.IsNullOrEmpty(sHashScene))
            {
                sUrlScene = GetTempAssetSceneUrl(loadSceneKey);
                sHashScene = GetTempAssetSceneHash(loadSceneKey);
                checkCacheTime++;
                if (checkCacheTime > checkCacheTimeOut)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[WaitAssetReady]: TimeOut: scene asset info data error");
                    if (callBack != null)
                    {
                        callBack(false);
                    }
                    yield break;
                }
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[WaitAssetReady]: wait cache");
                yield return new WaitForSeconds(checkCacheDeltaTime);
            }

            checkCacheTime = 0f;
            while (!IsCached(sUrlScene, Hash128.Parse(sHashScene)))
            {
                checkCacheTime++;
                if (checkCacheTime > checkCacheTimeOut)
                {
                    Debug.LogError("[VRMeetingScenesAssetBundleManager]:[WaitAssetReady]: TimeOut: scene asset no cache");
                    if (callBack != null)
                    {
                        callBack(false);
                    }
                    yield break;
                }
                yield return new WaitForSeconds(checkCacheDeltaTime);
            }

            checkCacheTime = 0f;
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[WaitAssetReady]: Scene asset cache ready");
            if (callBack != null)
            {
                callBack(true);
            }
        }

        public void ReDownloadErrorScene(string sceneName)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]::[ReDownloadErrorScene]: Scene name: " + sceneName);
            isGoToAssetScene = false;

            if (tempAssetRes != null)
            {
                tempAssetRes.Unload(true);
                Destroy(tempAssetRes);
                tempAssetRes = null;
            }

            if (tempAssetScene != null)
            {
                tempAssetScene.Unload(true);
                Destroy(tempAssetScene);
                tempAssetScene = null;
            }

            string sceneKey = GetDownloadHandlerSceneKeyBySceneName(sceneName);
            Debug.Log("[VRMeetingScenesAssetBundleManager]::[ReDownloadErrorScene]: Scene key: " + sceneKey);
            ReDownloadSceneAssetHandler(sceneKey);
        }

        private void NormalizeAssetName(ref string assetName)
        {
            assetName = assetName?.ToLower();
            if (string.IsNullOrEmpty(assetName) || assetName.Length < 3)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]::[NormalizeAssetName]: the assetName is null or empty or length < 3");
                return;
            }
            if (assetName.Substring(assetName.Length - 3) == "low")
            {
                assetName = assetName.Remove(assetName.Length - 3);
            }
        }

        public bool IsAssetBundleScene(string sceneAssetName)
        {
            return SceneUtility.GetBuildIndexByScenePath(sceneAssetName) == -1;
        }

        public bool IsMeetingRoomScene(ref string sceneName)
        {
            if (assetBundleInfo == null)
            {
                Debug.LogWarning("[VRMeetingScenesAssetBundleManager]:[IsMeetingRoomScene]: assetBundleInfo == null");
                return false;
            }

            NormalizeAssetName(ref sceneName);

            for (int i = 0; i < assetBundleInfo.assetName.Length; i++)
            {
                if (assetBundleInfo.assetName[i] == sceneName)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsCustomScene(string sceneName)
        {
            if (!IsAssetBundleScene(sceneName))
            {
                return false;
            }
            if (assetBundleInfo == null)
            {
                return true;
            }
            if (string.IsNullOrEmpty(sceneName))
            {
                return true;
            }
            NormalizeAssetName(ref sceneName);
            for (int i = 0; i < assetBundleInfo.assetName.Length; i++)
            {
                if (assetBundleInfo.assetName[i] == sceneName)
                {
                    return false;
                }
            }

            return true;
        }

        public string GetCurrentCustomSceneNameByKey(string sKey)
        {
            for (int i = 0; i < listTempSceneAssetDownloadData.Count; i++)
            {
                if ((listTempSceneAssetDownloadData[i].SceneKey == sKey.ToLower()))
                {
                    return listTempSceneAssetDownloadData[i].sceneName;
                }
            }
            return "";
        }

        public string GetCurrentLoadSceneName(long ugcID, bool bLowQuality = false)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[GetCurrentLoadSceneName]");
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[GetCurrentLoadSceneName]: UgcID: " + ugcID);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[GetCurrentLoadSceneName]: loadSceneKey: " + loadSceneKey);

            bLowQuality = false;
            for (int i = 0; i < listTempSceneAssetDownloadData.Count; i++)
            {
                if ((listTempSceneAssetDownloadData[i].SceneKey == loadSceneKey.ToLower())
                    && (listTempSceneAssetDownloadData[i].ugcID == ugcID))
                {
                    string sceneName = listTempSceneAssetDownloadData[i].sceneName;
                    if (string.IsNullOrEmpty(sceneName))
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[GetCurrentLoadSceneName]: Cannot get scene name");
                        return "";
                    }

                    if (listTempSceneAssetDownloadData[i].sceneType == DownloadSceneAssetType.MeetingRoom)
                    {
                        if (bLowQuality)
                        {
                            sceneName = sceneName + "Low";
                        }
                    }
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[GetCurrentLoadSceneName]: sceneName: " + sceneName);
                    return sceneName;
                }
            }
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[GetCurrentLoadSceneName]: Cannot get scene name");
            return "";
        }

        #endregion

        #region Test
        private void OnTestChangeMyUgcIdSceneEvent(TestChangeMyUgcIdSceneEvent evt)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeMyUgcIdSceneEvent]");

            if (string.IsNullOrEmpty(evt.ugcId))
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnTestChangeMyUgcIdSceneEvent]: Error: UgcID is null or empty");
                NotifyFailedJoin("STRING_SceneAssetBundle_DownloadFail");
                return;
            }

            testGoMyUgcId = 0;
            int sceneUgcId = -1;
            int.TryParse(evt.ugcId, out sceneUgcId);
            Debug.Log(string.Format("[VRMeetingScenesAssetBundleManager]:[OnTestChangeMyUgcIdSceneEvent] UgcId: {0}", sceneUgcId));
            if (sceneUgcId <= 0)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeMyUgcIdSceneEvent]: UgcID is invalid");
                NotifyFailedJoin("STRING_SceneAssetBundle_DownloadFail");
                return;
            }

           Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeMyUgcIdSceneEvent]: get customer scene");
            testGoMyUgcId = sceneUgcId;
            GetUserUgcCustomScenesRequest(OnGetUserUgcCustomScenesComplete, OnGetUserUgcCustomScenesFailed);
        }

        private void OnGetUserUgcCustomScenesFailed(string inErr)
        {
            Debug.LogError("[VRMeetingScenesAssetBundleManager][OnGetUserCustomScenesRequestFailed][Enter] Err : " + inErr);
            NotifyFailedJoin("STRING_SceneAssetBundle_DownloadFail");
        }

        private void OnGetUserUgcCustomScenesComplete(GetUserCustomScenesReturnData inData)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager][OnGetUserCustomScenesRequestComplete]");
            if (inData == null || inData.data == null || inData.data.Length == 0)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager][OnGetUserCustomScenesRequestComplete] Got no custom scenes");
                NotifyFailedJoin("STRING_SceneAssetBundle_DownloadFail");
                return;
            }

            foreach (var i in inData.data)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager][OnGetUserCustomScenesRequestComplete] get scene ugc id: " + i.id);
                if (i.id == testGoMyUgcId)
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager][OnGetUserCustomScenesRequestComplete] Found scene ugc id" + i.id);
                    PDSSettingsMenuHelper.CloseSettingsMenu(false);
                    EventBus.TriggerEvent<TestChangeSceneEvent>(new TestChangeSceneEvent("ugcid" + testGoMyUgcId, testGoMyUgcId));
                    return;
                }
            }

            Debug.Log("[VRMeetingScenesAssetBundleManager][OnGetUserCustomScenesRequestComplete] Cannot find scene ugc id " + testGoMyUgcId);
            NotifyFailedJoin("STRING_Map_RoomInfoPanel_NoPermission");
        }

        private async void GetUserUgcCustomScenesRequest(WebRequestCompleteCb<GetUserCustomScenesReturnData> inCb, StringDelegate inErrCb)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager][GetUserCustomScenesRequest][Enter]");

            RestAPIData dataSet = new RestAPIData();

            // set rest api url
            string szUrl = "";
            if (Version.IsChinaSku)
            {
                if (Version.IsProduction)
                {
                    szUrl = "https://sync-cn.api.example/api/";
                }
                else
                {
                    szUrl = "https://sync-stage-cn.api.example/api/";
                }
            }
            else
            {
                if (Version.IsProduction)
                {
                    szUrl = "https://sync.api.example/api/";
                }
                else
                {
                    szUrl = "https://sync-stage.api.example/api/";
                }
            }

            Debug.Log("[VRMeetingScenesAssetBundleManager][GetUserCustomScenesRequest]: url: " + szUrl);
            dataSet.m_szUrl = szUrl;

            dataSet.m_szApi = "customscene/v1/customscene/getusercustomscenes";

            string szTokenStr = SocialManager.instance.GetAccessToken();
            dataSet.m_HeaderKeyVal.Add("AuthKey", szTokenStr);

            SimpleRestAPIUtil restAPIUtil = new SimpleRestAPIUtil(dataSet, UnityWebRequest.kHttpVerbGET, eRestAPIContent.Jason);
            var tempRet = await restAPIUtil.SendRequestStr();

            this.CommonReturnProcess<GetUserCustomScenesReturnData>(tempRet, inCb, inErrCb);

            Debug.Log("[VRMeetingScenesAssetBundleManager][GetUserCustomScenesRequest][Leave]");
        }

        private void CommonReturnProcess<T>(string inReturnStr, WebRequestCompleteCb<T> inCb, StringDelegate inErrCb) where T : WebRequestBaseReturnData
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager][CommonReturnProcess] inReturnStr : " + inReturnStr);
            if (string.IsNullOrEmpty(inReturnStr) && inErrCb != null)
            {
                inErrCb(inReturnStr);
                return;
            }

            try
            {
                var tempRetData = JsonUtility.FromJson<T>(inReturnStr);
                if (tempRetData == null && inErrCb != null)
                {
                    inErrCb(inReturnStr);
                    return;
                }

                if (!string.IsNullOrEmpty(tempRetData.error) && inErrCb != null)
                {
                    inErrCb(tempRetData.error);
                    return;
                }

                // pass
                inCb?.Invoke(tempRetData);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager][CommonReturnProcess] e: " + e.ToString());
                inErrCb(inReturnStr);
            }
        }

        private void OnTestChangeSceneEvent(TestChangeSceneEvent eventArg)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]");

            if (eventArg == null)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]: eventArg is null");
                return;
            }

            if (eventArg.ugcId < 0 && string.IsNullOrEmpty(eventArg.sceneKey))
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]: Error: UgcID and SceneKey are null or empty");
                NotifyFailedJoin("STRING_ContentWindow_MeeintgNotFound_Content");
                return;
            }

            // check the room data is valid or not
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]: Error: CurrentFileRoomData is null");
                NotifyFailedJoin("STRING_ContentWindow_MeeintgNotFound_Content");
                return;
            }

            if (eventArg.ugcId > 0)
            {
                testChangeSceneUgcId = eventArg.ugcId;
                testChangeSceneKey = "ugcid" + eventArg.ugcId;
            }
            else
            {
                testChangeSceneUgcId = -1;
                testChangeSceneKey = eventArg.sceneKey;
            }

            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]: UgcID: " + testChangeSceneUgcId);
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]: SceneKey: " + testChangeSceneKey);

            // for temporarily storage 
            testTempRoomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            testTempRoomPw = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.password;
            testTempRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            testTempUgcId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ugcSceneId;
            testTempSceneKey = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene;

            CreateTestPortal();
            
            testDownloadChangeScene = true;
            CheckToDownloadSceneAsset(testChangeSceneKey, testChangeSceneUgcId,
                (bool bResult, string sMsg) =>
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]:[resultCallback] Result: " + bResult + " , Msg: " + sMsg);
                    testDownloadChangeScene = false;

                    if (testDownloadPortal != null)
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]: Destroy test portal");
                        Destroy(testDownloadPortal);
                        testDownloadPortal = null;
                    }

                    if (bResult)
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]:[resultCallback] success");
                        testChangeScene = true;

                        VRMeetingJoinRoomManager.Instance.SetTestChangeScene(testChangeSceneUgcId, testChangeSceneKey);
                        VRMeetingRoomToRoomManager.Instance.RoomId = testTempRoomId;
                        VRMeetingRoomToRoomManager.Instance.Password = testTempRoomPw;
                        VRMeetingRoomToRoomManager.Instance.Token = testTempRoomToken;
                        VRMeetingRoomToRoomManager.Instance.IsRoomToRoom = true;

                        VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = false;
                        VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = false;
                        EventBus.TriggerEvent<LeaveRoomCauseEvent>(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.Portal));
                        EventBus.TriggerEvent<MenuItemSelectEvent>(new MenuItemSelectEvent());
                        EventBus.TriggerEvent<StateToChangeEvent>(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                    }
                    else
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]:[resultCallback] failed");
                        NotifyFailedJoin("STRING_SceneAssetBundle_DownloadFail");
                    }
                });
        }

        private void NotifyFailedJoin(string stringKey)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]:[NotifyFailedJoinSession]");
            string notifyContent = LanguageManager.Instance.GetTextValue(stringKey);
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(
                OmniCommonNotificationView.NotificationIcon.Notice,
                notifyContent,
                false, null));
        }

        private void OnTestBackToPreScene(TestBackToPreScene evt)
        {
            Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestBackToPreScene]");

            if (string.IsNullOrEmpty(testTempRoomId) || string.IsNullOrEmpty(testTempRoomToken) || string.IsNullOrEmpty(testTempRoomPw) || string.IsNullOrEmpty(testTempSceneKey))
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnTestBackToPreScene]: Error: RoomId, RoomToken, RoomPw, SceneKey are null or empty");
                NotifyFailedJoin("STRING_ContentWindow_MeeintgNotFound_Content");
                return;
            }

            CreateTestPortal();

            testDownloadChangeScene = true;
            CheckToDownloadSceneAsset(testTempSceneKey, testTempUgcId,
                (bool bResult, string sMsg) =>
                {
                    Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestBackToPreScene]:[resultCallback] Result: " + bResult + " , Msg: " + sMsg);
                    testDownloadChangeScene = false;

                    if (testDownloadPortal != null)
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestBackToPreScene]: Destroy test portal");
                        Destroy(testDownloadPortal);
                        testDownloadPortal = null;
                    }

                    if (bResult)
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestBackToPreScene]:[resultCallback] success");
                        testChangeScene = true;
                        VRMeetingJoinRoomManager.Instance.SetTestChangeScene(testTempUgcId, testTempSceneKey);
                        VRMeetingRoomToRoomManager.Instance.RoomId = testTempRoomId;
                        VRMeetingRoomToRoomManager.Instance.Password = testTempRoomPw;
                        VRMeetingRoomToRoomManager.Instance.Token = testTempRoomToken;
                        VRMeetingRoomToRoomManager.Instance.IsRoomToRoom = true;

                        VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = false;
                        VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = false;
                        EventBus.TriggerEvent<LeaveRoomCauseEvent>(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.Portal));
                        EventBus.TriggerEvent<MenuItemSelectEvent>(new MenuItemSelectEvent());
                        EventBus.TriggerEvent<StateToChangeEvent>(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                    }
                    else
                    {
                        Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestBackToPreScene]:[resultCallback] failed");
                        NotifyFailedJoin("STRING_SceneAssetBundle_DownloadFail");
                    }
                });
        }

        private void CreateTestPortal()
        {
            if (testPortalPrefab != null)
            {
                Debug.Log("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]: cretae test portal");
                testDownloadPortal = Instantiate(testPortalPrefab);
                var portalPos = Vector3.zero;
                var portalRotation = Vector3.zero;
                GetPortalPosAndRotation(out portalPos, out portalRotation);
                testDownloadPortal.transform.position = portalPos;
                testDownloadPortal.transform.rotation = Quaternion.Euler(portalRotation);

                testDownloadPortalProgress = testDownloadPortal.transform.Find("Portal_Circle/Center/Preview_Transition/Canvas/Progress").GetComponent<TextMeshProUGUI>();
            }
            else
            {
                Debug.LogError("[VRMeetingScenesAssetBundleManager]:[OnTestChangeSceneEvent]: testPortalPrefab is null");
            }
        }

        // Places the portal 1.5 m in front of the head, 1.5 m above the rig floor, facing the head's yaw
        internal static void GetPortalPosAndRotation(out Vector3 position, out Vector3 rotation)
        {
            float floorHeight = VRSystem.instance.CameraRigRoot.transform.position.y;
            Transform headTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;

            Vector3 flatForward = headTransform.forward;
            flatForward.y = 0f;
            flatForward.Normalize();

            Vector3 headPosition = headTransform.position;
            position = new Vector3(headPosition.x, floorHeight, headPosition.z) + new Vector3(0f, 1.5f, 0f) + flatForward * 1.5f;
            rotation = new Vector3(0f, headTransform.rotation.eulerAngles.y, 0f);
        }
        #endregion
    }
}
