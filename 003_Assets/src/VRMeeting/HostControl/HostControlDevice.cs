/*
 * Connects the host-control component to the meeting's event bus and the Unity lifecycle. On Awake
 * the master client asks for the stored host-control status to be cleared, and every client
 * initializes portal data. Start registers an app-pause callback and, when a current meeting room
 * exists, records whether the local user is host and hands the local player info to the network
 * manager. OnEnable sets up the status holder, requests the room status and the lock status of
 * individual users, then subscribes the handlers. OnDisable removes the same subscriptions and
 * drops the status holder, and OnDestroy unregisters the pause callback.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Caption;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.HostControl.UI;
using VRMeeting.Models.APIData;
using VRMeeting.Models.WebsocketClient;
using VRMeeting.Altatro.Portal;
using static VRMeeting.VRMeetingAppLifeCycleManager;

namespace VRMeeting.HostControl
{
    public partial class HostControlDevice : MonoBehaviour
    {
        private const string All = "all";
        /// <summary>
        /// OnEnable creates this only when it is null, and OnDisable sets it back to null. Each
        /// enable after a disable therefore starts from a new instance, and the field is null
        /// whenever the component is disabled.
        /// </summary>
        private HostControlStatusData hostControlStatus;

        /// <summary>
        /// Each panel or toast is serialized as a prefab paired with a controller reference, so
        /// both values come from the Unity Inspector rather than from code.
        /// </summary>
        [SerializeField]
        private GameObject rolesAndPermissionPanelPrefab;
        
        [SerializeField]
        private RolesAndPermissionsPanelController rolesAndPermissionsPanelController;
        
        [SerializeField]
        private GameObject assembleGroupPanelPrefab;
        
        [SerializeField]
        private AssembleGroup.UI.AssembleGroupPanelController assembleGroupPanelController;
        
        [SerializeField]
        private GameObject transcribeToastPrefab;
        
        [SerializeField]
        private TranscribeToastController transcribeToastController;

        private bool isRetrieveRoomLockData;
        private bool isRetrieveUserLockData;
        public const float FinishAssembleGroupDelayTime = 1f;

        private HostControlGroupTeleportRegion[] groupTeleportRegions;
        private ViverseDeeplinkPosterUiHelper[] portalList;
        private IEnumerator initPortalDataCoroutine;
        private bool isInPublicSpace;
        private bool isRetrievingData;

        /// <summary>
        /// Sends the two status requests first and registers the event listeners afterwards. Every
        /// StartListeningEvent call here has a matching StopListeningEvent call in OnDisable with
        /// the same handler, so keep the two lists paired whenever a subscription is added or
        /// removed.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[" + TAG + "::OnEnable][Enter]");
            // After a disable this is null and gets rebuilt. If an instance already exists it is
            // kept rather than replaced.
            if (hostControlStatus == null)
            {
                hostControlStatus = new HostControlStatusData();
            }

            // The retrieve state is reset before either request below is issued, so it is already
            // in its starting state when their completion or error callbacks run.
            ResetRetrieveDataState();
            GetHostControlStatusData(OnGetHostControlStatusDataComplete, OnGetHostControlStatusDataError);

            // An empty id array is passed with no ids selected, and the local name labels it as
            // the request covering every individual user.
            string[] allIndividualUserIdList = { };
            // Both requests go out before any of the listeners below are registered, and their
            // results come back only through the complete and error callbacks passed in.
            GetHostControlIndividualUserLockStatusRequest(allIndividualUserIdList, OnGetHostControlIndividualUserLockStatusRequestComplete, OnGetHostControlIndividualUserLockStatusRequestError);
            

            // These three come from the local host-control UI: a lock toggle, and assigning or
            // removing co-host for a single user.
            EventBus.StartListeningEvent<HostControlUiTriggerLockEvent>(OnHostControlUiTriggerLockEvent);
            EventBus.StartListeningEvent<HostControlUiTriggerAssignCoHostSingleUserEvent>(OnHostControlUiTriggerAssignCoHostSingleUserEvent);
            EventBus.StartListeningEvent<HostControlUiTriggerUnAssignCoHostSingleUserEvent>(OnHostControlUiTriggerUnAssignCoHostSingleUserEvent);
            // Requests from the multiplayer layer aimed at this client, with one event type per
            // controlled feature. In order they are mute, teleport, share, seat, laser, 3D draw,
            // team note, snapshot, emoji, a specific seat, and all features at once.
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestMuteEvent>(OnHostControlBeRequestMuteEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockTeleportEvent>(OnHostControlBeRequestLockTeleportEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockShareEvent>(OnHostControlBeRequestLockShareEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockToSeatEvent>(OnHostControlBeRequestLockToSeatEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockLaserEvent>(OnHostControlBeRequestLockLaserEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLock3dDrawEvent>(OnHostControlBeRequestLock3dDrawEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockTeamNoteEvent>(OnHostControlBeRequestLockTeamNoteEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockSnapshotEvent>(OnHostControlBeRequestLockSnapshotEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockEmojiEvent>(OnHostControlBeRequestLockEmojiEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockToSpecificSeatEvent>(OnHostControlBeRequestLockToSpecificSeatEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockAllEvent>(OnHostControlBeRequestLockAllEvent);

            // Notifications that the local user has been given or has lost co-host rights.
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent);
            // UI and content-window queries for status, share state, newly joined user data and
            // individual user data. Each one has its own handler.
            EventBus.StartListeningEvent<HostControlUiRequestStatusDataEvent>(OnHostControlUiRequestStatusDataEvent);
            EventBus.StartListeningEvent<HostControlUiRequestShareStatusEvent>(OnHostControlUiRequestShareStatusEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlUiRequestNewJoinRoomUserDataEvent>(OnHostControlUiRequestNewJoinRoomUserDataEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowUiRequestShareStatusEvent>(OnPDSContentWindowUiRequestShareStatusEvent);
            EventBus.StartListeningEvent<HostControlRetrieveIndUserDataEvent>(OnHostControlRetrieveIndUserDataEvent);
            // Room membership changes for the local player (join and rejoin) and for other players
            // (join and leave).
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            // Room clearing arrives as a UI completion event and as a multiplayer host-control
            // data event, and each has its own handler.
            EventBus.StartListeningEvent<VRMeeting.Events.UI.ClearRoomCompleteEvent>(OnClearRoomComplete);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlClearRoomDataEvent>(OnHostControlClearRoomDataEvent);
            EventBus.StartListeningEvent<PDSHostControlCheckHostCodeEvent>(OnCheckHostCodeRequestEvent);

            // Guest removal is subscribed three times: the UI can kick all guests or a single
            // guest, and a kick-all request can also arrive from the multiplayer layer.
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlUiTriggerKickAllGuestsEvent>(OnHostControlUiTriggerKickAllGuestEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlUiTriggerKickSingleGuestEvent>(OnHostControlUiTriggerKickSingleGuestEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestKickAllGuestsEvent>(OnVRMeetingMultiplayerHostControlBeRequestKickAllGuestsEventEvent);

            // Caption meeting-state changes are routed to the transcribe handler, and the app-flow
            // signal that all devices are ready is handled separately.
            EventBus.StartListeningEvent<VRMeeting.Events.Caption.CaptionMeetingStateUpdateEvent>(OnTranscribeStateUpdateEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.AppFlow.AllDevicesReadyEvent>(OnAllDevicesReady);

            // Group teleport, group teleport to scene and VFB listeners are registered through
            // helpers. OnDisable calls the matching Stop helpers.
            StartListeningGroupTeleportEvent();
            StartListeningGroupTeleportToSceneEvent();
            StartListeningVfbEvent();

            // The debug menu is keyed by the literal "HostControl", and OnDisable unregisters it
            // with the same literal, so both strings must change together.
            DebugGUIMenuManager.RegisterGUIMenuFunc("HostControl", OnGUIUpdate);
            Debug.Log("[" + TAG + "::OnEnable][Leave]");
        }

        /// <summary>
        /// Unsubscribes the same handlers OnEnable subscribed, then releases the status holder and
        /// the debug menu entry.
        /// </summary>
        private void OnDisable()
        {
            Debug.Log("[" + TAG + "::OnDisable][Enter]");
            
            EventBus.StopListeningEvent<HostControlUiTriggerLockEvent>(OnHostControlUiTriggerLockEvent);
            EventBus.StopListeningEvent<HostControlUiTriggerAssignCoHostSingleUserEvent>(OnHostControlUiTriggerAssignCoHostSingleUserEvent);
            EventBus.StopListeningEvent<HostControlUiTriggerUnAssignCoHostSingleUserEvent>(OnHostControlUiTriggerUnAssignCoHostSingleUserEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestMuteEvent>(OnHostControlBeRequestMuteEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockTeleportEvent>(OnHostControlBeRequestLockTeleportEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockShareEvent>(OnHostControlBeRequestLockShareEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockToSeatEvent>(OnHostControlBeRequestLockToSeatEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockLaserEvent>(OnHostControlBeRequestLockLaserEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLock3dDrawEvent>(OnHostControlBeRequestLock3dDrawEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockTeamNoteEvent>(OnHostControlBeRequestLockTeamNoteEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockSnapshotEvent>(OnHostControlBeRequestLockSnapshotEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockEmojiEvent>(OnHostControlBeRequestLockEmojiEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockToSpecificSeatEvent>(OnHostControlBeRequestLockToSpecificSeatEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestLockAllEvent>(OnHostControlBeRequestLockAllEvent);

            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent);
            EventBus.StopListeningEvent<HostControlUiRequestStatusDataEvent>(OnHostControlUiRequestStatusDataEvent);
            EventBus.StopListeningEvent<HostControlUiRequestShareStatusEvent>(OnHostControlUiRequestShareStatusEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlUiRequestNewJoinRoomUserDataEvent>(OnHostControlUiRequestNewJoinRoomUserDataEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowUiRequestShareStatusEvent>(OnPDSContentWindowUiRequestShareStatusEvent);
            EventBus.StopListeningEvent<HostControlRetrieveIndUserDataEvent>(OnHostControlRetrieveIndUserDataEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<VRMeeting.Events.UI.ClearRoomCompleteEvent>(OnClearRoomComplete);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlClearRoomDataEvent>(OnHostControlClearRoomDataEvent);
            EventBus.StopListeningEvent<PDSHostControlCheckHostCodeEvent>(OnCheckHostCodeRequestEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlUiTriggerKickAllGuestsEvent>(OnHostControlUiTriggerKickAllGuestEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlUiTriggerKickSingleGuestEvent>(OnHostControlUiTriggerKickSingleGuestEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeRequestKickAllGuestsEvent>(OnVRMeetingMultiplayerHostControlBeRequestKickAllGuestsEventEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Caption.CaptionMeetingStateUpdateEvent>(OnTranscribeStateUpdateEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.AppFlow.AllDevicesReadyEvent>(OnAllDevicesReady);
            
            StopListeningGroupTeleportEvent();
            StopListeningGroupTeleportToSceneEvent();
            StopListeningVfbEvent();
            // Cleared after the listeners are removed, so the next OnEnable builds a new status
            // object.
            hostControlStatus = null;

            DebugGUIMenuManager.UnregisterGUIMenuFunc("HostControl");
            Debug.Log("[" + TAG + "::OnDisable][Leave]");
        }

        /// <summary>
        /// Unity calls Awake before OnEnable on the same object, so the master client's clear
        /// request is sent before the status request that OnEnable issues.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[" + TAG + "::Awake]");
            // Only the master client sends the clear request, and other clients leave the stored
            // status untouched. Portal data is initialized for every client regardless of role.
            if (Multiplayer.VRMeetingMultiplayerManager.instance.IsMasterClient())
            {
                SendClearHostControlStatusDataRequest(OnClearHostControlStatusDataComplete, OnClearHostControlStatusDataFailed);
            }
            InitializePortalData();
        }

        /// <summary>
        /// Registers for app-pause notifications with the HostControlDevice priority before it
        /// checks the session. The callback is therefore registered even when the early return
        /// below is taken.
        /// </summary>
        private void Start()
        {
            Debug.Log("[" + TAG + "::Start][Enter]");
            // The lifecycle manager may be absent, and in that case no pause callback is
            // registered. OnDestroy applies the same guard before it unregisters.
            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.HostControlDevice, OnApplicationPauseCallback);
            }

            // With no session data or no current room, Start stops here. The host flag and the
            // network player info are then left unset, but the pause callback stays registered.
            if (VRMeetingDataManager.instance.SessionData == null ||
                VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData == null)
            {
                return;
            }

            Debug.Log("[" + TAG + "::Start] User : " + VRMeetingDataManager.instance.UsersData.Me.Profile.Id +
                " is host : " + VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost);
            // Copies the host flag from the current room data into the local user's data, so the
            // user record matches the room.
            VRMeetingDataManager.instance.UsersData.SetMyIsHost(VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost);

            // Fetches the local player's info from the multiplayer manager and passes it to the
            // common network manager.
            PlayerInfo localPlayerInfo = Multiplayer.VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();

            CommonComponent.NetworkManager.instance.SetPlayerInfo(localPlayerInfo);
            Debug.Log("[" + TAG + "::Start][Leave]");
        }

        /// <summary>
        /// The pause callback lives from Start to OnDestroy rather than from OnEnable to OnDisable,
        /// so it stays registered while the component is disabled. It is removed here with the same
        /// priority and callback that Start used.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[" + TAG + "::OnDestroy][Enter]");
            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.HostControlDevice, OnApplicationPauseCallback);
            }
            Debug.Log("[" + TAG + "::OnDestroy][Leave]");
        }
    }
}
