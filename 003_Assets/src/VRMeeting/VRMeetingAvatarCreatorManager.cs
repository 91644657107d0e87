/*
 * Unity component that sits in front of the avatar creation and avatar data libraries for the
 * meeting app. It looks up the signed-in user's token, forwards list, download, upload, snapshot
 * and activation requests to AvatarDataManager, and copies the resulting current avatar into the
 * user's AvatarInfo. Public GenerateAvatar* entry points apply preset substitution and an expiry
 * check, then hand off to GenerateAvatarInternal, which waits for EnsureAvatarDataReady before the
 * generator builds and places the model; NPCs take a separate route. Service setup waits for
 * CheckChinaSkuEndEvent, so list, download and generation calls need that event to have fired
 * first. An expiry time taken from the X-Amz-Date parameter of VRM download URLs decides when
 * GenerateAvatar fetches avatar JSON again.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using VRAvatar;
using VRAvatar.AvatarCreator;
using VRAvatar.AvatarData;
using VRAvatar.Networking;
using VRMeeting.Events.AppEvents;
using Newtonsoft.Json;
using CommonComponent;
using VRMeeting.Multiplayer;
using VRMeeting.Users;


namespace VRMeeting
{
    public class VRMeetingAvatarCreatorManager : MonoBehaviour
    {
        private static VRMeetingAvatarCreatorManager avatarCreatorMgr = null;
        /// <summary>
        /// The first access searches the scene and caches what it finds. If no component exists, it
        /// logs an error and creates one on a new GameObject that survives scene loads. A component
        /// created this way has none of its inspector-assigned fields set, so its ?.-guarded calls
        /// do nothing.
        /// </summary>
        public static VRMeetingAvatarCreatorManager instance
        {
            get
            {
                // Unity's overloaded bool test also treats a destroyed component as missing, so a
                // cached instance that has since been destroyed triggers a fresh search.
                if (!avatarCreatorMgr)
                {
                    avatarCreatorMgr = FindObjectOfType(
                        (typeof(VRMeetingAvatarCreatorManager))) as
                        VRMeetingAvatarCreatorManager;

                    if (!avatarCreatorMgr)
                    {
                        Debug.LogError("There need to be one active " +
                        "VRMeetingAvatarCreatorManager script on a GameObject " +
                        "in your scene.");
                        GameObject obj = new GameObject("VRMeetingAvatarCreatorManager");
                        avatarCreatorMgr = obj.AddComponent
                            <VRMeetingAvatarCreatorManager>();
                        DontDestroyOnLoad(obj);
                    }
                }
                return avatarCreatorMgr;
            }
        }

        /// <summary>
        /// InitialViveService copies this into the static AvatarCreatorManager.Quality, so it
        /// affects every avatar built after setup.
        /// </summary>
        private const RenderingQuality quality = RenderingQuality.VeryHigh;

        [SerializeField]
        private AvatarCreatorManager avatarCreatorManager;

        [SerializeField]
        private AvatarDataManager avatarDataManager;

        [SerializeField]
        private ViveServerAvatarService serverAvatarService;

        [SerializeField]
        private ViveDownloadService downloadService;

        /// <summary>
        /// JSON assets indexed by preset avatar index. GetPresetAvatarModelData deserializes one on
        /// each call, and both GenerateAvatar and GeneratePresetAvatarData read through it.
        /// </summary>
        [SerializeField]
        private TextAsset[] presetAvatarDataList;

        /// <summary>
        /// Chosen in CoroutineSetupAnimator when customization gender is 1; any other gender value,
        /// including the 0 used when ModelData is null, gets femaleAnimController.
        /// </summary>
        [SerializeField]
        private RuntimeAnimatorController maleAnimController;

        [SerializeField]
        private RuntimeAnimatorController femaleAnimController;
        /// <summary>
        /// Seconds added to a URL's signing time or to now when computing avatarDataExpiredTime:
        /// 7170 s is 7200 s minus 30 s.
        /// </summary>
        private const float DataKeepTime = 7170f; // 2 hours - 30 secs.
        /// <summary>
        /// Starts at default(DateTime), the minimum value, so IsDataExpired reports true until
        /// DownloadAvatarList first succeeds and sets a real time.
        /// </summary>
        private DateTime avatarDataExpiredTime = new DateTime();
        /// <summary>
        /// Compared in megabytes of 1024 × 1024 bytes, inclusive: a VRM of exactly 40 MB counts as
        /// large.
        /// </summary>
        private const float LargeVrmSizeInMb = 40f;

        private static readonly string TAG = typeof(VRMeetingAvatarCreatorManager).Name;
        /// <summary>
        /// LOD for the local user's own avatar, picked whenever an isSelf argument is true;
        /// GenerateLod covers everyone else and NPCs. Both start at Default.
        /// </summary>
        private static AvatarGenerateLod GenerateSelfLod = AvatarGenerateLod.Default;
        private static AvatarGenerateLod GenerateLod = AvatarGenerateLod.Default;

        /// <summary>
        /// One inspector entry per NPC, addressed by its position in npcDataArray. binaryData is
        /// read as JSON text for Preset, as raw bytes for LocalVrm, and is not read for Glb, which
        /// downloads by avatarId instead.
        /// </summary>
        [Serializable]
        public class NpcData
        {
            public TextAsset binaryData;
            public long avatarId;
            public AvatarGender gender;
            public AvatarType type;
        }

        [SerializeField]
        private NpcData[] npcDataArray;

        /// <summary>
        /// Both flags are passed to GetAvatarList so the listing request includes encrypted and GLB
        /// avatars.
        /// </summary>
        private bool includeEncryptedAvatar = true;
        private bool includeGlbAvatar = true;

        private Hand hand;
        private ButtonId buttonA = ButtonId.APPLICATION_MENU;
        private ButtonId buttonB = ButtonId.TRIGGER;
        /// <summary>
        /// Drives UpdateCheckCalibrationHotKey. The L key moves Idle to Calibration, and a second
        /// press moves Calibration to CoolDown. EndCalibration returns to Idle one second later,
        /// and presses during CoolDown are ignored.
        /// </summary>
        private CalibrationState calibrationState = CalibrationState.Idle;
        public enum CalibrationState
        {
            Idle = 0,
            Calibration = 1,
            CoolDown = 2,
        }

        /// <summary>
        /// Vive service setup is deferred to OnCheckChinaSkuEnd because the server option and URL
        /// roots depend on Version.IsChinaSku. The debug menu entry is registered under the same
        /// key that OnDestroy removes.
        /// </summary>
        void Awake()
        {
            Debug.Log("[" + TAG + "::Awake]");
            EventBus.StartListeningEvent<CheckChinaSkuEndEvent>(OnCheckChinaSkuEnd);
            DebugGUIMenuManager.RegisterGUIMenuFunc("AvatarCreator", UpdateGUIMenu);
        }

        void Update()
        {
        }

        /// <summary>
        /// Only the GUI menu is unregistered here; the CheckChinaSkuEndEvent listener removes
        /// itself in OnCheckChinaSkuEnd.
        /// </summary>
        private void OnDestroy()
        {
            // Unregister to debugGUIMenuManager
            DebugGUIMenuManager.UnregisterGUIMenuFunc("AvatarCreator");
        }

        /// <summary>
        /// Runs as an immediate-mode GUI callback. It lists only entries with a non-null Id, and
        /// the Delete button returns true on the click frame, so each click sends one delete for
        /// that entry.
        /// </summary>
        private void UpdateGUIMenu()
        {
            List<VRAvatarData> avatarDataList = avatarDataManager?.AvatarDataList;
            if (avatarDataList != null)
            {
                GUILayout.Label("================Avatar list================");
                for (int i = 0; i < avatarDataList.Count; i++)
                {
                    VRAvatarData avatarData = avatarDataList[i];
                    if (avatarData != null)
                    {
                        if (avatarData.Id != null)
                        {
                            GUILayout.Label("Id: " + avatarData.Id + " Type: " + avatarData.DataType + " AvatarIndex: " + avatarData.ModelData.AvatarIndex);
                            if (GUILayout.Button("Delete"))
                            {
                                DeleteAvatar(avatarData);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletion goes through AvatarDataManager with the signed-in user's token; nothing happens
        /// if no data manager is assigned.
        /// </summary>
        void DeleteAvatar(VRAvatarData avatarData)
        {
            string accessToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            avatarDataManager?.DeleteAvatar(accessToken, avatarData);
        }

        /// <summary>
        /// Stops listening before initializing, so a second CheckChinaSkuEndEvent does not run the
        /// setup again.
        /// </summary>
        private void OnCheckChinaSkuEnd(CheckChinaSkuEndEvent theEvent)
        {
            Debug.Log("[" + TAG + "::OnCheckChinaSkuEnd]");
            EventBus.StopListeningEvent<CheckChinaSkuEndEvent>(OnCheckChinaSkuEnd);
            InitialViveService();
        }

        private void InitialViveService()
        {
            // The as-cast relies on the service's settings object being a
            // ServerUrlSettingsWithSelection; any other type yields null here.
            ServerUrlSettingsWithSelection settings = serverAvatarService.serverUrlSettings as ServerUrlSettingsWithSelection;
            // Four combinations are possible: production or staging, each with a China or global
            // server option and matching static URL roots that other code reads from UrlUtils.
            if (Version.IsProduction)
            {
                settings.serverOption = Version.IsChinaSku
                    ? ServerUrlSettingsWithSelection.ServerOption.ProductChina
                    : ServerUrlSettingsWithSelection.ServerOption.ProductGlobal;

                UrlUtils.AvatarWebRootUrl = Version.IsChinaSku ? UrlUtils.AvatarWebRootUrlCn_PRD : UrlUtils.AvatarWebRootUrlGlobal_PRD;
                UrlUtils.ViverseWebRootUrl = Version.IsChinaSku ? UrlUtils.AvatarWebRootUrlCn_PRD : UrlUtils.ViverseWebRootUrlGlobal_PRD;
            }
            else
            {
                settings.serverOption = Version.IsChinaSku
                    ? ServerUrlSettingsWithSelection.ServerOption.StagingChina
                    : ServerUrlSettingsWithSelection.ServerOption.StagingGlobal;

                UrlUtils.AvatarWebRootUrl = Version.IsChinaSku ? UrlUtils.AvatarWebRootUrlCn_STG : UrlUtils.AvatarWebRootUrlGlobal_STG;
                UrlUtils.ViverseWebRootUrl = Version.IsChinaSku ? UrlUtils.AvatarWebRootUrlCn_STG : UrlUtils.ViverseWebRootUrlGlobal_STG;
            }
            Debug.Log("[" + TAG + "::InitialViveService] ServerOption: " + settings.serverOption);
            Debug.Log("[" + TAG + "::InitialViveService] AvatarWebRootUrl: " + UrlUtils.AvatarWebRootUrl);
            Debug.Log("[" + TAG + "::InitialViveService] ViverseWebRootUrl: " + UrlUtils.ViverseWebRootUrl);

            // Order matters: settings reload with the new option first, the service then reloads
            // from those settings, and only then is the data manager initialized with that service
            // and the download service.
            settings.Reload();
            serverAvatarService.ReloadServerSettings();
            avatarDataManager.Init(serverAvatarService, downloadService);
            AvatarCreatorManager.Quality = quality;
            Debug.Log("[" + TAG + "::InitialViveService] Rendering quality: " + quality);
        }

        public VRAvatarData CurrentAvatarData
        {
            get { return avatarDataManager?.CurrentAvatarData; }
        }

        public List<VRAvatarData> AvatarDataList
        {
            get
            {
                return avatarDataManager?.AvatarDataList;
            }
        }

        /// <summary>
        /// Without a data manager this reports Ready rather than a pending or failed state.
        /// </summary>
        public VRAvatarData.AvatarDataStatus AvatarProfileStatus
        {
            get
            {
                if (avatarDataManager != null)
                {
                    return avatarDataManager.AvatarProfileStatus;
                }
                return VRAvatarData.AvatarDataStatus.Ready;
            }
        }

        /// <summary>
        /// Three outcomes are possible. Success sets the expiry time and copies the current
        /// avatar's id, index and customization into the user's AvatarInfo. Empty makes preset
        /// index 0 current and still calls onSucceeded. Any other status calls onFailed with the
        /// status and message.
        /// </summary>
        public void DownloadAvatarList(Action onSucceeded, Action<string> onFailed)
        {
            Debug.Log("[" + TAG + "::DownloadAvatarList]");
            string accessToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            avatarDataManager?.GetAvatarList(accessToken, (status, msg) =>
            {
                if (status == AvatarDataManager.RequestStatus.Success)
                {
                    // Computed right after a successful list fetch, because GetAvatarExpiredTime
                    // reads the URLs of the list just received.
                    avatarDataExpiredTime = GetAvatarExpiredTime();
                    string avatarId = CurrentAvatarData.Id.ToString();
                    int avatarIndex = CurrentAvatarData.ModelData.AvatarIndex;
                    Debug.Log(string.Format("[{0}::DownloadAvatarList] Current avatar id: {1} index: {2} expiredTime: {3}", TAG, avatarId, avatarIndex, avatarDataExpiredTime));
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId = avatarId;
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = avatarIndex;
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData = CurrentAvatarData.ModelData.CustomizationData;
                    onSucceeded.Invoke();
                }
                else if (status == AvatarDataManager.RequestStatus.Empty)
                {
                    int avatarIndex = 0;
                    // With an empty list and no current avatar,
                    // UpdateCurrentAvatarDataByAvatarIndex builds a fresh record carrying index 0.
                    // AvatarId in AvatarInfo is left as it was.
                    UpdateCurrentAvatarDataByAvatarIndex(avatarIndex);
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = avatarIndex;
                    onSucceeded.Invoke();
                }
                else
                {
                    Debug.LogError("[" + TAG + "::DownloadAvatarList] Get avatar list failed! status: " + status.ToString() + " msg: " + msg);
                    onFailed.Invoke("DownloadAvatarList failed! status: " + status.ToString() + " msg: " + msg);
                }
            }, includeEncryptedAvatar: includeEncryptedAvatar, includeGlbAvatar: includeGlbAvatar);
        }

        /// <summary>
        /// Thin pass-through that adds the user's token. isDownloadBinaryData decides whether the
        /// binary payload is fetched along with the JSON.
        /// </summary>
        public void DownloadAvatarData(long avatarId, Action<AvatarDataManager.RequestStatus, VRAvatarData, string> downloadCallback, bool isDownloadBinaryData)
        {
            Debug.Log("[" + TAG + "::DownloadAvatarData] Download avatar Json / Binary data, avatarId: " + avatarId);
            string accessToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            avatarDataManager?.DownloadAvatarData(accessToken, avatarId, downloadCallback, isDownloadBinaryData: isDownloadBinaryData);
        }

        /// <summary>
        /// Tries the head icon first and falls back to the full snapshot only when that fails. Both
        /// paths share the success callback, and the caller's failure callback is reached only if
        /// the fallback also fails.
        /// </summary>
        public void DownloadAvatarSnapshot(
            long id,
            Action<Texture2D> onDownloadAvatarSnapshotSucceededCallback,
            Action<string> onDownloadAvatarSnapshotFailedCallback)
        {
            Debug.Log("[" + TAG + "::DownloadAvatarSnapshot] avatarId: " + id);
            string accessToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            avatarDataManager?.DownloadAvatarHeadIcon(
                accessToken,
                id,
                onDownloadAvatarSnapshotSucceededCallback,
                (msg) =>
                {
                    Debug.Log("[" + TAG + "::DownloadAvatarSnapshot] DownloadAvatarHeadIcon failed, avatarId: " + id);
                    avatarDataManager?.DownloadAvatarSnapshot(
                        accessToken,
                        id,
                        onDownloadAvatarSnapshotSucceededCallback,
                        onDownloadAvatarSnapshotFailedCallback
                    );
                }
            );
        }

        /// <summary>
        /// The success callback reads CurrentAvatarData at the time the upload completes, so the
        /// caller receives the manager's current record after the upload.
        /// </summary>
        public void UploadCurrentAvatarData(Action<VRAvatarData> onUploadAvatarDataSucceeded, Action<string> onUploadAvatarDataFailed)
        {
            Debug.Log("[" + TAG + "::UploadCurrentAvatarData]");
            string accessToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            avatarDataManager?.UploadCurrentAvatarData(
                accessToken,
                () =>
                {
                    onUploadAvatarDataSucceeded(this.CurrentAvatarData);
                },
                onUploadAvatarDataFailed
            );
        }

        /// <summary>
        /// On success, the now-current avatar's id and index are mirrored into AvatarInfo before
        /// the caller is notified, so later reads of AvatarInfo match the activated avatar.
        /// </summary>
        public void UploadCurrentAvatarAsActivated(Action onSetAsActiveAvatarSucceeded, Action<string> onSetAsActiveAvatarFailed)
        {
            Debug.Log("[" + TAG + "::UploadCurrentAvatarAsActivated]");
            string accessToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            avatarDataManager?.UploadCurrentAvatarAsActivated(
                accessToken,
                () =>
                {
                    string avatarId = CurrentAvatarData.Id.ToString();
                    int avatarIndex = CurrentAvatarData.ModelData.AvatarIndex;
                    Debug.Log("[" + TAG + "::UploadCurrentAvatarAsActivated] Current avatar id: " + avatarId + " index: " + avatarIndex);
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId = avatarId;
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = avatarIndex;
                    onSetAsActiveAvatarSucceeded.Invoke();
                },
                onSetAsActiveAvatarFailed
            );
        }

        /// <summary>
        /// Waits for EnsureAvatarDataReady before generating, so the generator runs only on data
        /// the manager reports as ready. On success, the spawned object is moved to the given pose
        /// before the callback fires. Either failure is logged and reported through
        /// onGenerateAvatarFailed with its status and message.
        /// </summary>
        private void GenerateAvatarInternal(
            VRAvatarData avatarData,
            AvatarGenerateLod lod,
            Vector3 spawnPosition,
            Quaternion spawnRotation,
            Action<GameObject, VRAvatarData> onGenerateAvatarSucceeded,
            Action<string> onGenerateAvatarFailed)
        {
            avatarDataManager?.EnsureAvatarDataReady(avatarData, (requestStatus, msg) =>
            {
                if (requestStatus == AvatarDataManager.RequestStatus.Success)
                {
                    Debug.Log("[" + TAG + "::GenerateAvatarInternal] EnsureAvatarDataReady success, avatarId: " + avatarData.Id);
                    avatarCreatorManager.Generator.GenerateAvatar(avatarData, lod,
                        (generatedAvatarBase) =>
                        {
                            Debug.Log("[" + TAG + "::GenerateAvatarInternal] GenerateAvatar success, avatarId: " + avatarData.Id);
                            generatedAvatarBase.gameObject.transform.position = spawnPosition;
                            generatedAvatarBase.gameObject.transform.rotation = spawnRotation;
                            onGenerateAvatarSucceeded(generatedAvatarBase.gameObject, avatarData);
                        },
                        (errorMsg) =>
                        {
                            Debug.LogError("[" + TAG + "::GenerateAvatarInternal] GenerateAvatar failed! avatarId: " + avatarData.Id + ", status: " + requestStatus.ToString() + " msg: " + errorMsg);
                            onGenerateAvatarFailed("GenerateAvatar failed! status: " + requestStatus.ToString() + " msg: " + errorMsg);
                        },
                        AvatarControlType.Self
                    );
                }
                else
                {
                    Debug.LogError("[" + TAG + "::GenerateAvatarInternal] DownloadAvatarBinaryData failed! avatarId: " + avatarData.Id + ", status: " + requestStatus.ToString() + " msg: " + msg);
                    onGenerateAvatarFailed("DownloadAvatarBinaryData failed! status: " + requestStatus.ToString() + " msg: " + msg);
                }
            });
        }

        /// <summary>
        /// Preset data is rebuilt from local JSON in one of two ways. AvatarIndex 0 or above loads
        /// that entry directly. Otherwise a presetIndex above 0 loads entry presetIndex − 1 and
        /// keeps presetIndex, so presetIndex 3 reads entry 2. Any other avatar is fetched again
        /// (JSON only) once the expiry time has passed; otherwise it goes straight to
        /// GenerateAvatarInternal.
        /// </summary>
        public void GenerateAvatar(
            VRAvatarData avatarData,
            AvatarGenerateLod lod,
            Vector3 spawnPosition,
            Quaternion spawnRotation,
            Action<GameObject, VRAvatarData> onGenerateAvatarSucceeded,
            Action<string> onGenerateAvatarFailed)
        {
            Debug.Log("[" + TAG + "::GenerateAvatar]");

            bool didAssignData = false;
            // If avatarIndex > -1, override CustomizationData with preset data
            if (avatarData.DataType == AvatarType.Preset)
            {
                if (avatarData.ModelData.AvatarIndex >= 0)
                {
                    Debug.Log("[" + TAG + "::GenerateAvatar] Assign CustomizationData from preset avatar data. AvatarIndex: " + avatarData.ModelData.AvatarIndex);
                    int avatarIdx = avatarData.ModelData.AvatarIndex;
                    // An index at or past presetAvatarDataList.Length makes
                    // GetPresetAvatarModelData return null, and .Value then throws
                    // InvalidOperationException.
                    avatarData.ModelData.CustomizationData = GetPresetAvatarModelData(avatarIdx).Value;
                    didAssignData = true;
                }
                else if (avatarData.ModelData.CustomizationData.presetIndex > 0)
                {
                    Debug.Log("[" + TAG + "::GenerateAvatar] Assign CustomizationData from preset avatar data. presetIndex: " + avatarData.ModelData.CustomizationData.presetIndex);
                    int presetIndex = avatarData.ModelData.CustomizationData.presetIndex;
                    int avatarIdx = presetIndex - 1;
                    VRAvatarModelData modelData = GetPresetAvatarModelData(avatarIdx).Value;
                    // The deserialized preset carries its own presetIndex value, so the record's
                    // original presetIndex is written back before the data replaces
                    // CustomizationData.
                    modelData.presetIndex = presetIndex;
                    avatarData.ModelData.CustomizationData = modelData;
                    didAssignData = true;
                }
            }
            // Check is data expired
            if (IsDataExpired && !didAssignData)
            {
                Debug.Log("[" + TAG + "::GenerateAvatar] Avatar data expired and try to download avatarData, avatarId: " + avatarData.Id);
                DownloadAvatarData(
                    (long)avatarData.Id,
                    (requestStatus, newAvatarData, msg) =>
                    {
                        if (requestStatus == AvatarDataManager.RequestStatus.Success)
                        {
                            Debug.Log("[" + TAG + "::GenerateAvatar] DownloadAvatarData success, avatarId: " + avatarData.Id);
                            // Generation continues with the freshly downloaded record, not the
                            // stale one passed in, although log lines still cite the original id.
                            GenerateAvatarInternal(newAvatarData, lod, spawnPosition, spawnRotation, onGenerateAvatarSucceeded, onGenerateAvatarFailed);
                        }
                        else
                        {
                            Debug.LogError("[" + TAG + "::GenerateAvatar] DownloadAvatarData failed! avatarId: " + avatarData.Id + ", status: " + requestStatus.ToString() + " msg: " + msg);
                            onGenerateAvatarFailed("DownloadAvatarData failed! status: " + requestStatus.ToString() + " msg: " + msg);
                        }
                    },
                    isDownloadBinaryData: false
                );
            }
            else
            {
                GenerateAvatarInternal(avatarData, lod, spawnPosition, spawnRotation, onGenerateAvatarSucceeded, onGenerateAvatarFailed);
            }
        }

        public void GenerateAvatar(
            VRAvatarData avatarData,
            bool isSelf,
            Vector3 spawnPosition,
            Quaternion spawnRotation,
            Action<GameObject, VRAvatarData> onGenerateAvatarSucceeded,
            Action<string> onGenerateAvatarFailed)
        {
            // Maps the isSelf flag to the self or shared LOD and defers all other work to the LOD
            // overload.
            AvatarGenerateLod lod = isSelf ? GenerateSelfLod : GenerateLod;
            GenerateAvatar(avatarData, lod, spawnPosition, spawnRotation,
                onGenerateAvatarSucceeded, onGenerateAvatarFailed);
        }

        /// <summary>
        /// Downloads the record's JSON first without binary data and then goes through
        /// GenerateAvatar, so preset substitution and the expiry check apply. The error callback is
        /// wrapped so failures are logged with this avatar id.
        /// </summary>
        public void GenerateAvatarByAvatarId(
            long avatarId,
            bool isSelf,
            Vector3 spawnPosition,
            Quaternion spawnRotation,
            Action<GameObject, VRAvatarData> onGenerateAvatarSucceeded,
            Action<string> onGenerateAvatarFailed)
        {
            string accessToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            Debug.Log("[" + TAG + "::GenerateAvatarByAvatarId] Download avatar Json / Binary data for avatarId: " + avatarId);
            avatarDataManager?.DownloadAvatarData(accessToken, avatarId, (requestStatus, avatarData, msg) =>
            {
                if (requestStatus == AvatarDataManager.RequestStatus.Success)
                {
                    Debug.Log("[" + TAG + "::GenerateAvatarByAvatarId] Download avatar Json / Binary data success. avatarId: " + avatarId);
                    AvatarGenerateLod lod = isSelf ? GenerateSelfLod : GenerateLod;
                    GenerateAvatar(avatarData, lod, spawnPosition, spawnRotation,
                        onGenerateAvatarSucceeded, (errorMsg) =>
                        {
                            Debug.LogError("[" + TAG + "::GenerateAvatarByAvatarId] GenerateAvatar failed! avatarId: " + avatarId + ", status: " + requestStatus.ToString() + " msg: " + errorMsg);
                            onGenerateAvatarFailed("GenerateAvatar failed! status: " + requestStatus.ToString() + " msg: " + errorMsg);
                        });
                }
                else
                {
                    Debug.LogError("[" + TAG + "::GenerateAvatarByAvatarId] Download avatar Json / Binary data failed! avatarId: " + avatarId + ",status: " + requestStatus.ToString() + " msg: " + msg);
                    onGenerateAvatarFailed("DownloadAvatarBinaryData failed! status: " + requestStatus.ToString() + " msg: " + msg);
                }
            }, isDownloadBinaryData: false);
        }

        public void GenerateAvatarByAvatarIndex(
            int avatarIndex,
            bool isSelf,
            Vector3 spawnPosition,
            Quaternion spawnRotation,
            Action<GameObject, VRAvatarData> onGenerateAvatarSucceeded,
            Action<string> onGenerateAvatarFailed)
        {
            Debug.Log("[" + TAG + "::GenerateAvatarByAvatarIndex] avatarIndex: " + avatarIndex);
            // Builds a placeholder record with id 0 that carries only the index; GenerateAvatar
            // and the data manager fill in the rest.
            VRAvatarData avatarData = new VRAvatarData(id: 0, avatarModelData: new VRAvatarIndexWithModelData(index: avatarIndex));
            AvatarGenerateLod lod = isSelf ? GenerateSelfLod : GenerateLod;
            GenerateAvatar(avatarData, lod, spawnPosition, spawnRotation, onGenerateAvatarSucceeded, (errorMsg) =>
            {
                Debug.LogError("[" + TAG + "::GenerateAvatarByAvatarIndex] GenerateAvatar failed! avatarIndex: " + avatarIndex + ", msg: " + errorMsg);
                onGenerateAvatarFailed("GenerateAvatar failed! msg: " + errorMsg);
            });
        }

        /// <summary>
        /// Builds from a VRM bundled under Resources and calls GenerateAvatarInternal directly,
        /// skipping the preset and expiry handling in GenerateAvatar. If the resource is missing,
        /// Resources.Load returns null and reading .bytes throws.
        /// </summary>
        public void GenerateDefaultAvatar(
            bool isSelf, Vector3 spawnPosition,
            Quaternion spawnRotation,
            Action<GameObject, VRAvatarData> onGenerateAvatarSucceeded,
            Action<string> onGenerateAvatarFailed)
        {
            Debug.Log("[" + TAG + "::GenerateDefaultAvatar]");
            VRAvatarData avatarData = new VRAvatarData(avatarModelData: new VRAvatarIndexWithModelData(),
                dataType: AvatarType.Vrm);

            TextAsset txtAsset = Resources.Load<TextAsset>("DefaultAvatars/DefaultAvatarVrm");
            avatarData.BinaryData = txtAsset.bytes;
            AvatarGenerateLod lod = isSelf ? GenerateSelfLod : GenerateLod;
            GenerateAvatarInternal(avatarData, lod, spawnPosition, spawnRotation, onGenerateAvatarSucceeded, (errorMsg) =>
            {
                Debug.LogError("[" + TAG + "::GenerateDefaultAvatar] Generate default avatar failed! , msg: " + errorMsg);
                onGenerateAvatarFailed("GenerateAvatar failed! msg: " + errorMsg);

            });
        }

        public void RetryGenerateAvatar(VRMeetingAvatar avatar)
        {
            StartCoroutine(CoroutineGenerateAvatar(avatar));
        }

        /// <summary>
        /// Waits two seconds of scaled game time before asking the avatar to generate itself again,
        /// giving the decryption and deserialization process the time noted in the comment.
        /// </summary>
        private IEnumerator CoroutineGenerateAvatar(VRMeetingAvatar avatar)
        {
            yield return new WaitForSeconds(2f); // Wait for decryption & descrialization process to complete
            avatar.GenerateAvatar();
        }

        /// <summary>
        /// Looks up npcDataArray[npcId], so an id outside the array throws
        /// IndexOutOfRangeException. Preset and LocalVrm entries are built from local assets and
        /// generated in the same call. Glb entries download JSON plus binary first. Any other type
        /// falls to default, where no callback fires.
        /// </summary>
        public void GenerateNpcAvatar(
            int npcId,
            Vector3 pos,
            Vector3 angle,
            Action<AvatarBase> onGenerateAvatarSucceeded,
            Action<string> onGenerateAvatarFailed)
        {
            Debug.Log("[" + TAG + "::GenerateNpcAvatar]");

            NpcData data = npcDataArray[npcId];
            AvatarType type = data.type;
            switch (type)
            {
                case AvatarType.Preset:
                    {
                        VRAvatarModelData avatarData =
                            JsonConvert.DeserializeObject<VRAvatarModelData>(data.binaryData.text);

                        // The gender stored in the preset JSON is overwritten from the inspector
                        // entry: FEMALE stays FEMALE and every other value becomes MALE.
                        avatarData.gender = data.gender == AvatarGender.FEMALE
                            ? (int)AvatarGender.FEMALE
                            : (int)AvatarGender.MALE;

                        VRAvatarData avatarDataObj = new VRAvatarData(avatarModelData: new VRAvatarIndexWithModelData(avatarData), dataType: data.type);

                        OnDownloadNpcAvatarSucceeded(AvatarDataManager.RequestStatus.Success, avatarDataObj, "");
                        break;
                    }
                case AvatarType.Glb:
                    DownloadAvatarData(
                        data.avatarId,
                        OnDownloadNpcAvatarSucceeded,
                        isDownloadBinaryData: true
                    );
                    break;
                case AvatarType.LocalVrm:
                    {
                        // A LocalVrm NPC has no customization JSON, so only the gender is set and
                        // the VRM comes from the asset's raw bytes.
                        VRAvatarModelData avatarData = new VRAvatarModelData
                        {
                            gender = data.gender == AvatarGender.FEMALE
                            ? (int)AvatarGender.FEMALE
                            : (int)AvatarGender.MALE
                        };

                        VRAvatarData avatarDataObj = new VRAvatarData(avatarModelData: new VRAvatarIndexWithModelData(avatarData), dataType: data.type)
                        {
                            BinaryData = data.binaryData.bytes
                        };

                        OnDownloadNpcAvatarSucceeded(AvatarDataManager.RequestStatus.Success, avatarDataObj, "");

                        break;
                    }
                default:
                    break;
            }

            // Serves both as the download callback for Glb entries and as a direct call for local
            // entries, so a non-success status can come only from the download. NPCs use the
            // shared LOD and AvatarControlType.Npc, and they are posed with Euler angles rather
            // than a quaternion.
            void OnDownloadNpcAvatarSucceeded(AvatarDataManager.RequestStatus requestStatus, VRAvatarData avatarData, string message)
            {
                if (requestStatus != AvatarDataManager.RequestStatus.Success)
                {
                    Debug.LogError("[" + TAG + "::GenerateNpcAvatar] DownloadAvatarData failed! msg: " + message);
                    onGenerateAvatarFailed("DownloadAvatarData failed! msg: " + message);
                    return;
                }

                avatarCreatorManager.Generator.GenerateAvatar(avatarData, GenerateLod,
                    (generatedAvatarBase) =>
                    {
                        Debug.Log("[" + TAG + "::GenerateNpcAvatar] GenerateAvatar success");
                        generatedAvatarBase.transform.position = pos;
                        generatedAvatarBase.transform.eulerAngles = angle;

                        onGenerateAvatarSucceeded(generatedAvatarBase);
                    },
                    (errorMsg) =>
                    {
                        Debug.LogError("[" + TAG + "::GenerateNpcAvatar] GenerateAvatar failed! msg: " + errorMsg);
                        onGenerateAvatarFailed("GenerateNpcAvatar failed! msg: " + errorMsg);
                    },
                    AvatarControlType.Npc
                );
            }
        }

        public void SetAsCurrentAvatarData(long avatarId)
        {
            Debug.Log("[" + TAG + "::SetAsCurrentAvatarData] avatarId: " + avatarId);
            avatarDataManager?.SetAsCurrentAvatarData(avatarId);
        }

        public void UpdateCurrentAvatarDataByAvatarIndex(int avatarIdx)
        {
            Debug.Log("[" + TAG + "::UpdateCurrentAvatarDataByAvatarIndex] avatarIdx: " + avatarIdx);
            // A pick keeps the avatar in use (its record and files) with the picked index, as the dressing room's pick does.
            VRAvatarData avatarData = CurrentAvatarData != null ? new VRAvatarData(CurrentAvatarData)
                : new VRAvatarData(availableBatchSize: -1, avatarModelData: new VRAvatarIndexWithModelData(index: avatarIdx));
            // Set after construction, so a copied record also takes the picked index. For example,
            // a current custom record with index -1 and a pick of 2 yields a copy with the same id
            // and index 2.
            avatarData.ModelData.AvatarIndex = avatarIdx;
            avatarDataManager?.UpdateCurrentAvatarData(avatarData);
        }

        /// <summary>
        /// Logs by id when there is one and by index otherwise, then hands the record to the data
        /// manager unchanged.
        /// </summary>
        public void UpdateCurrentAvatarData(VRAvatarData avatarData)
        {
            if (avatarData.Id != null)
            {
                Debug.Log("[" + TAG + "::UpdateCurrentAvatarData] id: " + avatarData.Id + " type: " + avatarData.DataType);
            }
            else
            {
                Debug.Log("[" + TAG + "::UpdateCurrentAvatarData] avatarIdx: " + avatarData.ModelData.AvatarIndex + " type: " + avatarData.DataType);
            }
            avatarDataManager?.UpdateCurrentAvatarData(avatarData);
        }

        /// <summary>
        /// Returns null for an index outside the asset array. With five assets, -1 and 5 both give
        /// null, while 0 to 4 deserialize that entry's JSON.
        /// </summary>
        VRAvatarModelData? GetPresetAvatarModelData(int avatarIndex)
        {
            if (avatarIndex < 0 || avatarIndex >= presetAvatarDataList.Length)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<VRAvatarModelData>(presetAvatarDataList[avatarIndex].text);
        }

        /// <summary>
        /// Returns null for an out-of-range index instead of throwing. Otherwise it wraps the
        /// preset JSON with its index and availableBatchSize -1, the same value used for fresh
        /// records in UpdateCurrentAvatarDataByAvatarIndex.
        /// </summary>
        public VRAvatarData GeneratePresetAvatarData(int avatarIndex)
        {
            VRAvatarModelData? possibleModelData = GetPresetAvatarModelData(avatarIndex);
            if (!possibleModelData.HasValue)
            {
                return null;
            }
            VRAvatarModelData modelData = possibleModelData.Value;
            return new VRAvatarData(availableBatchSize: -1, avatarModelData: new VRAvatarIndexWithModelData(index: avatarIndex, modelData));
        }

        public void UpdateClothing(VRAvatarModelData avatarData)
        {
            // Expects the self avatar object to carry an AvatarBase component, so a missing self
            // avatar or component surfaces as a NullReferenceException here.
            AvatarBase self = VRMeetingAvatarManager.instance.SelfAvatar.avatarObj
                .GetComponent<AvatarBase>();

            avatarCreatorManager.Decorator.SetUpperbody(self, avatarData, AssetSource.Developer);
            avatarCreatorManager.Decorator.SetLowerbody(self, avatarData, AssetSource.Developer);
            avatarCreatorManager.Decorator.SetFeet(self, avatarData, AssetSource.Developer);

            // Change back to avatar layer
            LayerUtils.SetLayerRecursively(self.ModelRoot, "Avatar");
        }

        public void UpdateClothing(VRAvatarModelData avatarData, AvatarPartsType partsType)
        {
            AvatarBase self = VRMeetingAvatarManager.instance.SelfAvatar.avatarObj
                .GetComponent<AvatarBase>();

            // Only Upperbody, Lowerbody and Feet change anything; other part types fall through
            // and only re-apply the layer.
            switch (partsType)
            {
                case AvatarPartsType.Upperbody:
                    avatarCreatorManager.Decorator.SetUpperbody(self, avatarData, AssetSource.Developer);
                    break;
                case AvatarPartsType.Lowerbody:
                    avatarCreatorManager.Decorator.SetLowerbody(self, avatarData, AssetSource.Developer);
                    break;
                case AvatarPartsType.Feet:
                    avatarCreatorManager.Decorator.SetFeet(self, avatarData, AssetSource.Developer);
                    break;
            }
            // Change back to avatar layer
            LayerUtils.SetLayerRecursively(self.ModelRoot, "Avatar");
        }

        /// <summary>
        /// The Animator is read from the avatar's root object, and the work runs as a coroutine
        /// because the eye correction has to wait one frame after the controller changes.
        /// </summary>
        public void SetupAnimator(GameObject avatarObj, VRAvatarData avatarData, bool useDefaultIdle = true)
        {
            Animator animator = avatarObj.GetComponent<Animator>();

            StartCoroutine(CoroutineSetupAnimator(animator, avatarData, useDefaultIdle));
        }

        /// <summary>
        /// For Glb and Preset avatars, this walks each eye bone's first-child chain to the parent
        /// of the deepest leaf and records that parent's local position before the controller
        /// changes. One frame later, it sets the leaf's local position to inverse(parentRotation) ×
        /// (stored − currentParentPosition) divided by the parent's scale. That places the leaf, in
        /// the grandparent's space, exactly where the parent stood before animation moved it.
        /// </summary>
        private IEnumerator CoroutineSetupAnimator(Animator animator, VRAvatarData avatarData, bool useDefaultIdle)
        {
            int gender = 0;
            if (avatarData.ModelData != null)
            {
                gender = avatarData.ModelData.CustomizationData.gender;
            }

            HumanBodyBones[] storeBoneArray = {
                HumanBodyBones.LeftEye,
                HumanBodyBones.RightEye
            };

            List<Vector3> storePositionList = new List<Vector3>();

            if (avatarData.DataType == AvatarType.Glb || avatarData.DataType == AvatarType.Preset)
            {
                for (int i = 0; i < storeBoneArray.Length; i++)
                {
                    Transform boneTransform = animator.GetBoneTransform(storeBoneArray[i]);
                    if (boneTransform == null || boneTransform.childCount <= 0)
                    {
                        // A zero entry is still added for a missing or childless bone so list
                        // positions stay aligned with storeBoneArray; the second pass skips the
                        // same bones.
                        storePositionList.Add(Vector3.zero);
                        continue;
                    }
                    Transform child = boneTransform.GetChild(0);
                    while (child.childCount > 0)
                    {
                        boneTransform = child;
                        child = boneTransform.GetChild(0);
                    }

                    storePositionList.Add(boneTransform.localPosition);
                }
            }

            if (useDefaultIdle)
            {
                // Gender 1 selects the male controller; every other value, including 0 from a
                // missing ModelData, gets the female one.
                RuntimeAnimatorController animController =
                    gender == 1 ? maleAnimController : femaleAnimController;
                animator.runtimeAnimatorController = animController;
            }
            else
            {
                // Load trigger version animator controller for dynamic loading
                SkeletonType skeletonType = gender == 1 ? SkeletonType.SkeletonA : SkeletonType.SkeletonB;
                AvatarAnimationUtils.LoadAnimatorControllerIntoAnimator(animator,
                    skeletonType, HandMode.Invalid);
                animator.SetTrigger("Pose.StandIdle");
            }

            // For idling performance, animation needs to be playing at all times.
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

            // Waits one frame so the new controller has posed the skeleton before the eye leaves
            // are repositioned against the moved bones.
            yield return null;

            // The list is filled only for Glb and Preset avatars, where it always holds two
            // entries, so other types skip the correction entirely.
            if (storePositionList.Count > 0)
            {
                for (int i = 0; i < storeBoneArray.Length; i++)
                {
                    Transform boneTransform = animator.GetBoneTransform(storeBoneArray[i]);
                    if (boneTransform == null || boneTransform.childCount <= 0)
                    {
                        continue;
                    }
                    Transform child = boneTransform.GetChild(0);
                    while (child.childCount > 0)
                    {
                        boneTransform = child;
                        child = boneTransform.GetChild(0);
                    }

                    Vector3 scale = boneTransform.localScale;
                    Vector3 newPosition = Quaternion.Inverse(boneTransform.localRotation)
                        * (storePositionList[i] - boneTransform.localPosition);
                    newPosition = new Vector3(
                        newPosition.x / scale.x,
                        newPosition.y / scale.y,
                        newPosition.z / scale.z);
                    child.localPosition = newPosition;
                }
            }
        }

        /// <summary>
        /// Returns false when the record is null or its size is unknown. Otherwise it compares
        /// megabytes inclusively, so 41,943,040 bytes is 40.0 MB and returns true, while 30 MB
        /// returns false.
        /// </summary>
        public bool CheckIsLargeVrmFile(VRAvatarData avatarData)
        {
            if (avatarData == null)
            {
                return false;
            }
            // Check file size
            long? fileSize = avatarDataManager?.GetVrmFileSize(avatarData);
            if (fileSize == null)
            {
                return false;
            }

            float fileSizeInMb = (float)fileSize / (1024 * 1024);
            Debug.Log(string.Format("[{0}::CheckIsLargeVrmFile] File size: {1} mb / {2} mb", TAG, fileSizeInMb, LargeVrmSizeInMb));
            return fileSizeInMb >= LargeVrmSizeInMb;
        }

        /// <summary>
        /// True from the moment DateTime.Now reaches avatarDataExpiredTime, including before any
        /// list has loaded. Each true result is logged at error level.
        /// </summary>
        public bool IsDataExpired
        {
            get
            {
                if (DateTime.Compare(DateTime.Now, this.avatarDataExpiredTime) >= 0)
                {
                    Debug.LogError(string.Format("[{0}::IsDataExpired] CurrentTime: {1} ExpiredTime: {2}",
                        TAG, DateTime.Now, this.avatarDataExpiredTime));
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Uses only the first list entry whose URL yields a signing time. If that time plus
        /// DataKeepTime has already passed, or no entry yields one, the result is now plus 7170 s.
        /// Otherwise it is that entry's computed time.
        /// </summary>
        private DateTime GetAvatarExpiredTime()
        {
            foreach (VRAvatarData avatarData in avatarDataManager.AvatarDataList)
            {
                DateTime newDataExpiredTime = GetAvatarDataExpiredTime(avatarData);
                // DateTime.MaxValue is the marker from GetAvatarDataExpiredTime for an entry with
                // no usable URL or date, so such entries are skipped.
                if (!DateTime.Equals(DateTime.MaxValue, newDataExpiredTime))
                {
                    if (DateTime.Compare(DateTime.Now, newDataExpiredTime) >= 0)
                    {
                        DateTime newTime = DateTime.Now;
                        return newTime.AddSeconds(DataKeepTime);
                    }
                    return newDataExpiredTime;
                }
            }
            return DateTime.Now.AddSeconds(DataKeepTime);
        }

        /// <summary>
        /// Returns DateTime.MaxValue when the URL or its X-Amz-Date value is missing. Otherwise it
        /// parses the compact stamp in the format below and converts it to local time, so it can be
        /// compared with DateTime.Now, before adding DataKeepTime. A value that does not match the
        /// format makes ParseExact throw FormatException.
        /// </summary>
        private DateTime GetAvatarDataExpiredTime(VRAvatarData avatarData)
        {
            if (String.IsNullOrEmpty(avatarData.VrmBinaryDataUrl))
            {
                return DateTime.MaxValue;
            }
            string amzDate = ParseAmzDateStr(avatarData.VrmBinaryDataUrl);
            if (String.IsNullOrEmpty(amzDate))
            {
                return DateTime.MaxValue;
            }
            DateTime outDate = DateTime.ParseExact(amzDate, "yyyyMMddTHHmmssZ",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.RoundtripKind);
            return outDate.ToLocalTime().AddSeconds(DataKeepTime);
        }

        /// <summary>
        /// Splits the URL on &amp; and each piece on =, returning the value of the first pair whose
        /// key matches X-Amz-Date exactly and case-sensitively. For "a=1&amp;X-Amz-Date=V&amp;b=2"
        /// it returns "V"; with no such key it returns null.
        /// </summary>
        private string ParseAmzDateStr(string dataUrl)
        {
            string[] contents = dataUrl.Split('&');
            foreach (var content in contents)
            {
                string[] split = content.Split('=');
                if (string.Equals(split[0], "X-Amz-Date"))
                {
                    return split[1];
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing until a self avatar exists. In Idle, L refetches the avatar list to rebuild
        /// the self avatar and starts calibration in the same frame. In Calibration, L starts the
        /// one-second cool-down back to Idle.
        /// </summary>
        private void UpdateCheckCalibrationHotKey()
        {

            if (VRMeetingAvatarManager.instance == null || VRMeetingAvatarManager.instance.SelfAvatar == null)
            {
                return;
            }
            switch (this.calibrationState)
            {
                case CalibrationState.Idle:
                    {
                        if (Input.GetKeyDown(KeyCode.L))
                        {
                            this.calibrationState = CalibrationState.Calibration;
                            DownloadAvatarData();
                            StartCoroutine(StartCalibration());
                        }
                        break;
                    }
                case CalibrationState.Calibration:
                    {
                        if (Input.GetKeyDown(KeyCode.L))
                        {
                            this.calibrationState = CalibrationState.CoolDown;
                            StartCoroutine(EndCalibration());
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// True on the press-down frame and while held, but false on the frame the button is
        /// released, even though the button was down during it.
        /// </summary>
        private bool IsButtonPress(ButtonId buttonId, Hand handId)
        {
            bool pressDown = VRSystem.instance.Input.GetPressDown(buttonId, handId);
            bool press = VRSystem.instance.Input.GetPress(buttonId, handId);
            bool pressUp = VRSystem.instance.Input.GetPressUp(buttonId, handId);
            return (pressDown || press) && !pressUp;
        }


        /// <summary>
        /// Records the standing height and a default sitting height into personal data and saves
        /// them to the server. After a one-frame wait, it calibrates the self avatar's controller
        /// with the standing height, fits the user into the avatar, and sends both heights to other
        /// players.
        /// </summary>
        private IEnumerator StartCalibration()
        {
            float standingHeight = VRMeetingAvatarManager.instance.RecordStandPoseHeight();
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData.standingHeight = standingHeight;

            // Set default sit height for uplift hmd estimation
            float sittingHeight = VRMeetingAvatarManager.instance.SetDefaultSitPoseHeight();

            Debug.Log($"{TAG}::StartCalibration standingHeight: {standingHeight} sittingHeight: {sittingHeight}");
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData.sittingHeight = sittingHeight;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();

            yield return null;
            // Read after the one-frame wait, so this uses whatever self avatar exists on the next
            // frame.
            VRAvatarController avatarController = VRMeetingAvatarManager.instance.SelfAvatar.avatarController;
            Debug.Log(TAG + "::StartCalibration CalibrateAvatar");

            avatarController.CalibrateAvatar(standingHeight);

            VRMeetingAvatarManager.instance.FitUserIntoAvatar();

            VRMeetingMultiplayerManager.instance.SendStandingHeightUpdateMessage(standingHeight, sittingHeight);
        }

        /// <summary>
        /// Holds CoolDown for one second of scaled time so a quick repeat of the hotkey cannot
        /// restart calibration at once.
        /// </summary>
        private IEnumerator EndCalibration()
        {
            Debug.Log($"{TAG}::EndCalibration calibrationState: {this.calibrationState}");
            yield return new WaitForSeconds(1f);
            this.calibrationState = CalibrationState.Idle;
            Debug.Log($"{TAG}::EndCalibration calibrationState: {this.calibrationState}");
        }

        /// <summary>
        /// Parameterless private overload used by the calibration hotkey. A current record with an
        /// Id and index below 0 is treated as custom and keeps its id. Otherwise the id is cleared,
        /// and the index comes from the record, or is 0 with a fresh record when there is none.
        /// AvatarInfo is then updated and the self avatar is recreated.
        /// </summary>
        private void DownloadAvatarData()
        {
            Debug.Log(TAG + "::DownloadAvatarData");
            DownloadAvatarList(() =>
            {
                Debug.Log(TAG + "::OnGetAvatarListSucceeded");
                VRAvatarData avatarData = CurrentAvatarData;
                int avatarIndex;
                string avatarId;
                // avatarIndex >= 0, use default avatar
                // avatarIndex < 0, use custom avatar
                if (avatarData != null && avatarData.Id != null && avatarData.ModelData.AvatarIndex < 0)
                {
                    // custom avatar
                    avatarId = avatarData.Id.ToString();
                    avatarIndex = avatarData.ModelData.AvatarIndex;
                    Debug.Log(TAG + "::SetSelectCustomAvatar avatarId:" + avatarId + " avatarIndex: " + avatarIndex);
                }
                else
                {
                    avatarId = String.Empty;
                    if (avatarData == null)
                    {
                        avatarIndex = 0;
                        UpdateCurrentAvatarDataByAvatarIndex(avatarIndex);
                    }
                    else
                    {
                        avatarIndex = avatarData.ModelData.AvatarIndex;
                        UpdateCurrentAvatarData(avatarData);
                    }

                    Debug.Log(TAG + "::SetSelectDefaultAvatar avatarIndex: " + avatarIndex);
                }

                User userInfo = VRMeetingDataManager.instance.UsersData.Me;
                userInfo.AvatarInfo.AvatarId = avatarId;
                userInfo.AvatarInfo.AvatarIndex = avatarIndex;

                // When the right controller manager reports isDominantHand, the right controller's
                // tracking type decides; otherwise the left one's does. 3DoF tracking yields true.
                bool isNonDominanceHandWaist = VRSystem.instance.RightControllerManager.isDominantHand ?
                    VRSystem.instance.RightControllerManager.TrackingType() == ControllerTrackingType.Tracking3Dof :
                    VRSystem.instance.LeftControllerManager.TrackingType() == ControllerTrackingType.Tracking3Dof;

                // The self avatar is created at the origin with identity rotation and mesh
                // combining off, passing index 0 and the elbow flag computed above.
                VRMeetingAvatarManager.instance.CreateSelfAvatar(
                    avatarIndex: 0,
                    spawnPosition: Vector3.zero,
                    spawnRotation: Quaternion.identity,
                    isCombineMesh: false,
                    isCombineShadowMesh: false,
                    isPushElbowOffsetTowardOut: isNonDominanceHandWaist
                );

            }, (errorString) =>
            {
                // A failed list fetch is only logged, so no self avatar is created and the
                // calibration coroutine still runs.
                Debug.LogError(TAG + "::OnDownloadAvatarProfileFailed Download avatar profile failed. Error: " + errorString);
            });
        }
    }
}
