#pragma warning disable 0414

using AssetBundleTool;
using CommonComponent;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using RootMotion.FinalIK;
using TriLibCore.Mappers;
using UniRx;
using UnityEngine.Events;
using UnityEngine;
using VRMeeting.Events.Connection;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Meeting;
using VRMeeting.Events.Meeting.UI;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.SavedContents;
using VRMeeting.Events.UI;
using VRMeeting.Events;
using VRMeeting.Gizmo3D;
using VRMeeting.LaserPens;
using VRMeeting.Multiplayer;
using VRMeeting.Panels;
using VRMeeting.RecordMemory;
using VRMeeting.Responsive;
using VRMeeting.SimpleSelfLog;
using VRMeeting.Tools;
using VRMeeting.VRMenuKit;
using VRMeeting.VRMenuKit.Menus;
using VRMeeting.Events.WebRequest;
using VRMeeting.Events.MeetingRoom;
using VRMeeting.PlacedObjects;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.ModelPlacing;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Uis.Scripts;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.UI.ConfirmDialog;
using Valve.VR;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.FileExplorer;
using VRMeeting.Run;
using BRARIBEX.UnityPlugin.Vive;
using VRMeeting.Events.Memory;
using static UnityEngine.GraphicsBuffer;
using VRMeeting.Events.PlacedObjects;
using UniRx.Triggers;
using System.Diagnostics;
using static VRMeeting.Events.Multiplayer.VRMeetingMultiplayer3DModelSetLockEvent;
using static VRMeeting.Events.Multiplayer.VRMeetingMultiplayerPlayNew3DModelEvent;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        /// <summary>
        /// Reads a static field, so every instance sees the same value; Awake resets it to false
        /// each time a device wakes.
        /// </summary>
        public static bool IsHostLockedShare => isHostLockedShare;
        public string ModelControlOwner
        {
            get
            {
                return string.Empty;
            }
        }

        public bool IsCurrentModelExist
        {
            get
            {
                return false;
            }
        }

        public GameObject CurrentModel
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each flag below has only a getter, so other classes can read it but only this class can
        /// change it.
        /// </summary>
        bool isSyncMenuEnabled;
        public bool IsSyncMenuEnabled => isSyncMenuEnabled;

        bool isLeftScreenCapturerEnabled;
        public bool IsLeftScreenCapturerEnabled => isLeftScreenCapturerEnabled;

        bool isRightScreenCapturerEnabled;
        public bool IsRightScreenCapturerEnabled => isRightScreenCapturerEnabled;

        bool isLeftDrawingPenEnabled;
        public bool IsLeftDrawingPenEnabled => isLeftDrawingPenEnabled;

        bool isRightDrawingPenEnabled;
        public bool IsRightDrawingPenEnabled => isRightDrawingPenEnabled;

        /// <summary>
        /// Tools are tracked per hand, and each "Any" property ORs the pair: left false and right
        /// true gives true.
        /// </summary>
        public bool IsAnyDrawingPenEnabled => isLeftDrawingPenEnabled || isRightDrawingPenEnabled; 

        bool isLeftLaserPenEnabled;
        public bool IsLeftLaserPenEnabled => isLeftLaserPenEnabled;

        bool isRightLaserPenEnabled;
        public bool IsRightLaserPenEnabled => isRightLaserPenEnabled;

        public bool IsLaserPenEnabled => isLeftLaserPenEnabled || isRightLaserPenEnabled;

        bool isLeftEmojiEnabled;
        public bool IsLeftEmojiEnabled => isLeftEmojiEnabled;

        bool isRightEmojiEnabled;
        public bool IsRightEmojiEnabled => isRightEmojiEnabled;

        public bool IsAnyEmojiEnabled => isLeftEmojiEnabled || isRightEmojiEnabled;

        bool isLeftStickyNoteEnabled;
        public bool IsLeftStickyNoteEnabled => isLeftStickyNoteEnabled;

        bool isRightStickyNoteEnabled;
        public bool IsRightStickyNoteEnabled => isRightStickyNoteEnabled;
        public bool IsAnyStickyNoteEnabled => isLeftStickyNoteEnabled || isRightStickyNoteEnabled;

        bool isLeftHandDraggingUI;
        public bool IsLeftHandDraggingUI => isLeftHandDraggingUI;

        bool isRightHandDraggingUI;
        public bool IsRightHandDraggingUI => isRightHandDraggingUI;
        

        /// <summary>
        /// Counts of currently open option menus per tool type, all starting at zero.
        /// </summary>
        int numEmojiOptionMenus = 0;
        int numStickyNoteOptionMenus = 0;
        int numLaserPenOptionMenus = 0;
        int numDrawingPenOptionMenus = 0;
        int numScreenCaptureOptionMenus = 0;

        /// <summary>
        /// True when at least one counter is above zero; for example, one emoji menu open with
        /// every other count at 0 gives true. Because the test is "&gt; 0", a count that dropped
        /// below zero would read the same as none open.
        /// </summary>
        public bool HaveAnyToolOptionMenus => (numEmojiOptionMenus > 0 || 
                                               numStickyNoteOptionMenus > 0 ||
                                               numLaserPenOptionMenus > 0 ||
                                               numDrawingPenOptionMenus > 0 ||
                                               numScreenCaptureOptionMenus > 0);

        bool isLeftModelPlacingMenuEnabled;
        public bool IsLeftModelPlacingMenuEnabled => isLeftModelPlacingMenuEnabled;

        bool isRightModelPlacingMenuEnabled;
        public bool IsRightModelPlacingMenuEnabled => isRightModelPlacingMenuEnabled;

        /// <summary>
        /// These three are computed on every read by calling their methods, not cached, so reading
        /// them repeatedly in a loop repeats the work each time.
        /// </summary>
        public bool IsAnyModelExist => isAnyModelExist();

        public string[] ModelOwners => GetModelOwners();

        public int MyOwnedModelNumber => GetMyOwnedModelNumber();

        ModelControlHelper modelControlHelper;
        Request3DModelControlHandler requestControlHandler;

        /// <summary>
        /// Three quality tiers held as integer limits that rise from 1,000,000 to 3,000,000 to
        /// 10,000,000.
        /// </summary>
        private const int lowQuality = 1000000;
        private const int mediumQuality = 3000000;
        private const int highQuality = 10000000;

        /// <summary>
        /// Set at the very start of OnDestroy, before the cache cleanup, so code that checks it can
        /// tell teardown has begun.
        /// </summary>
        private bool isDestroy;

        private const string metaDataFileExtension = ".metadata";

        /// <summary>
        /// Two local folder names, one for the disk cache and one for models this user does not
        /// own, plus an age limit of 7 days held as a double.
        /// </summary>
        private const string hardDiskCacheLocalFolderName = "3DModel";
        private const string nonOwnerModelLocalFolderName = "temp";
        private const double hardDiskCacheExpiryDay = 7;

        private const int MaxDownloadFilesAtSameTime = 2;

        AssetBundleHelper abHelper;

        /// <summary>
        /// Serialized so it is assigned in the Unity Inspector rather than in code.
        /// </summary>
        [SerializeField] MaterialMapper materialMapper;

        /// <summary>
        /// Created in Awake and destroyed in OnDestroy; the component reference is taken from this
        /// object right after it is instantiated.
        /// </summary>
        GameObject streamControllerObject;
        StreamController streamController;

        string currentRoomType;

        bool isSessionInUse;

        bool canRemoveModel;

        /// <summary>
        /// Set in OnEnable from the multiplayer manager's room check and cleared in OnDestroy.
        /// </summary>
        bool selfPlayerJoinedRoom;

        /// <summary>
        /// Flag and coroutine handle for the model fetch-and-create work and the search for models
        /// without an owner.
        /// </summary>
        bool isGettingAndCreating3DModels;
        Coroutine searchNoOwner3DModelsCoroutine;

        private const float waitToForceCloseWinTime = 3f;

        /// <summary>
        /// Awake runs once per object and before the first OnEnable, so everything set here is
        /// ready before any event listener or model state request.
        /// </summary>
        void Awake()
        {
            UnityEngine.Debug.Log("[ModelViewingDevice][Awake][Enter] " + gameObject.GetInstanceID());

            // The static instance points at the most recently woken device, so a newer device
            // replaces an older one.
            instance = this;
            // Resets the shared lock so a new device starts unlocked even if an earlier one left
            // it set.
            isHostLockedShare = false;

            // GetComponent returns null when no ModelControlHelper is on the same GameObject, so
            // that component must be added alongside this one.
            modelControlHelper = gameObject.GetComponent<ModelControlHelper>();

            // AddComponent creates a new helper on this GameObject rather than looking up an
            // existing one.
            abHelper = gameObject.AddComponent<AssetBundleHelper>();

            modelPooling.Init();

            // prepare stream
            streamControllerObject = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamControllerPrefab); // stream use StreamController
            streamController = streamControllerObject.GetComponent<StreamController>();

            // Sets the triangle budget from the saved visual quality before OnEnable requests any
            // model state.
            SetTriangleBudget(PDSSettingsUtils.GetVisualQuality());
        }

        /// <summary>
        /// Runs the cleanup in a fixed order: flag teardown, prune the hard disk cache, prune
        /// temporary metadata and files, clear room membership, then free the stream object.
        /// </summary>
        void OnDestroy()
        {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnDestroy][Enter] " + gameObject.GetInstanceID());

            isDestroy = true;

            DeleteOutDatedFileFromHardDiskCache();
            DeleteOutDatedTempMetaDataAndFile();

            selfPlayerJoinedRoom = false;

            // Needed because the stream controller object is not a child of this device and would
            // otherwise outlive it.
            Destroy(streamControllerObject);

            UnityEngine.Debug.Log("[ModelViewingDevice][OnDestroy][Leave] " + gameObject.GetInstanceID());
        }

        /// <summary>
        /// Every enable registers the full set of listeners again, and the model state request
        /// comes only after the listeners are in place.
        /// </summary>
        void OnEnable()
        {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnEnable] " + gameObject.GetInstanceID());

            // The handler is created once and kept across disable and enable cycles, so later
            // enables reuse the same object.
            if (requestControlHandler == null)
            {
                requestControlHandler = new Request3DModelControlHandler();
            }

            if (requestControlHandler != null)
            {
                // Gives the handler a reference back to this device before it starts listening
                // further down.
                requestControlHandler.SetDevice(this);
            }
            else
            {
                UnityEngine.Debug.LogError("[ModelViewingDevice][OnEnable] requestControlHandler is null");
            }

            // Room join, rejoin and leave events for both this player and others.
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerAskToRefresh3DModelDataEvent>(OnVRMeetingMultiplayerAskToRefresh3DModelDataEvent);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoomEvent);
            EventBus.StartListeningEvent<Open3DModelFileEvent>(On3DModelFileClicked);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlay3DModelEvent>(OnPlay3DModel);
            EventBus.StartListeningEvent<VRMeetingMultiplayerClose3DModelEvent>(OnBeingRequestedToCloseModel);
            EventBus.StartListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StartListeningEvent<ClearSelfSharedModelsEvent>(OnClearSelfSharedModels);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateClosed3DModelEvent>(OnUpdateClosed3DModel);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlayNew3DModelEvent>(OnVRMeetingMultiplayerPlayNew3DModelEvent);
            
            // Tool state events from here to the UI drag events update the per-hand flags and
            // option-menu counters read by the properties above.
            EventBus.StartListeningEvent<PDSSyncMenuIsOpenedEvent>(OnSyncMenuIsOpenedEvent);
            EventBus.StartListeningEvent<PDSSyncMenuIsClosedEvent>(OnSyncMenuIsClosedEvent);
            
            EventBus.StartListeningEvent<PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnabledOrDisabled);
            EventBus.StartListeningEvent<PDSDraw3DOptionMenuEnableEvent>(OnDraw3DOptionMenuEnabledOrDisabled);
            EventBus.StartListeningEvent<CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StartListeningEvent<DestroySelfLaserPenEvent>(OnDestroySelfLaserPenEvent);
            EventBus.StartListeningEvent<CreateLaserPenOptionMenuEvent>(OnCreateLaserPenOptionMenuEvent);
            EventBus.StartListeningEvent<DestroyLaserPenOptionMenuEvent>(OnDestroyLaserPenOptionMenuEvent);
            EventBus.StartListeningEvent<EnableSelfEmojiEvent>(OnEmojiEnabled);
            EventBus.StartListeningEvent<CreateEmojiOptionMenuEvent>(OnCreateEmojiOptionMenuEvent);
            EventBus.StartListeningEvent<DestroyEmojiOptionMenuEvent>(OnDestroyEmojiOptionMenuEvent);
            EventBus.StartListeningEvent<PDSCreateAnnotationToolEvent>(OnCreateAnnotationToolEvent);
            EventBus.StartListeningEvent<PDSOpenAnnotationOptionMenuEvent>(OnOpenAnnotationOptionMenuEvent);
            EventBus.StartListeningEvent<PDSCloseAnnotationOptionMenuEvent>(OnCloseAnnotationOptionMenuEvent);
            EventBus.StartListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            EventBus.StartListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
            EventBus.StartListeningEvent<CreateScreenCaptureOptionMenuEvent>(OnCreateScreenCaptureOptionMenuEvent);
            EventBus.StartListeningEvent<DestroyScreenCaptureOptionMenuEvent>(OnDestroyScreenCaptureOptionMenuEvent);
            EventBus.StartListeningEvent<ModelPlacingMenuEnabledEvent>(OnModelPlacingMenuEnabled);
            EventBus.StartListeningEvent<ModelPlacingMenuDisabledEvent>(OnModelPlacingMenuDisabled);
            EventBus.StartListeningEvent<UiStartDragEvent>(OnUiStartDrag);
            EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDrag);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent>(OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);
            EventBus.StartListeningEvent<PDSQuerySelf3DModelNumEvent>(OnPDSQuerySelf3DModelNumEvent);
            EventBus.StartListeningEvent<LowMemoryStatusEvent>(OnLowMemoryStatus);

            EventBus.StartListeningEvent<Get3DModelDataStartEvent>(OnGet3DModelDataStart);
            EventBus.StartListeningEvent<Get3DModelDataEndEvent>(OnGet3DModelDataEnd);

            // The handler registers its own listeners after this device's model and tool
            // listeners.
            if (requestControlHandler != null)
            {
                requestControlHandler.ListenEvents();
            }
            
            EventBus.StartListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StartListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
            EventBus.StartListeningEvent<PDSMakeSelfPublishModelIsRoomCreatorEvent>(OnPDSMakeSelfPublishModelIsRoomCreatorEvent);
            EventBus.StartListeningEvent<PDSMakeModelIsRoomCreatorEvent>(OnPDSMakeModelIsRoomCreatorEvent);

            EventBus.StartListeningEvent<VRMeetingMultiplayer3DModelSetLockEvent>(OnVRMeetingMultiplayer3DModelSetLockEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayer3DModelSetAutoRotateEvent>(OnVRMeetingMultiplayer3DModelSetAutoRotateEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent);

            // Takes a snapshot of room membership at enable time, so a device enabled while
            // already in a room does not depend on a later join event.
            selfPlayerJoinedRoom = VRMeetingMultiplayerManager.instance.IsInRoom();

            CheckModelControlRightByMeetingType();

            // The string is a log tag; the result arrives through the callback, and because the
            // listeners are registered first, model events raised while this request is pending
            // still reach this device.
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnEnable]", OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel);

            EventBus.StartListeningEvent<RetrieveSharedModelPlacedInfosEvent>(OnRetrievePlacedSharedModelsEvent);
            EventBus.StartListeningEvent<RemovePlacedSharedModelEvent>(OnRemovePlacedSharedModelEvent);

            EventBus.StartListeningEvent<TelemetryRetrieveSharedModelNumberEvent>(OnTelemetryRetrieveSharedModelNumberEvent);

            // The fully qualified name selects the PDS namespace's settings event. Since that
            // namespace is also imported, it can be the same type as the settings event registered
            // earlier, which would give that event a second handler.
            EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnVisualQualityLevelSettingsChanged);

            EventBus.StartListeningEvent<VRMeetingMultiplayer3DModelSetInitScaleEvent>(OnVRMeetingMultiplayer3DModelSetInitScaleEvent);

            EventBus.StartListeningEvent<GetModelMemoryUsageListEvent>(OnGetModelMemoryUsageListEvent);

            // Display group changes for the whole room and for single 3D models.
            EventBus.StartListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerChange3DModelDisplayGroupEvent>(On3DModelDisplayGroupChanged);
            
            EventBus.StartListeningEvent<AskCloseAll3DModelsEvent>(OnAskCloseAll3DModelsEvent);
        }
    }
}
#pragma warning restore 0414
