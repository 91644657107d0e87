/*
 * Turns failure and recovery events from EventBus into dialogs, toasts and app state changes. The
 * events cover web requests, login, voice chat, multiplayer rooms, file requests and cloud
 * storage. Callers enable two separate sets of subscriptions, each guarded against double
 * registration: a generic set for web request login and retry results, and an in-room set for
 * room, voice, token, file, storage and access right events. Two pairs of flags track whether the
 * web request and multiplayer channels are still reconnecting and whether their last attempt
 * succeeded, and success handlers close the reconnecting dialog only once both sides have finished
 * well. Most handlers stay silent while WebRequestManager is in offline or connecting mode, and
 * confirming a failure dialog usually publishes a leave-room cause, may force offline mode, and
 * requests RoomDisconnectionState to send the user to their own personal office.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using Newtonsoft.Json.Linq;
using RestSharp;
using UnityEngine;
using VRMeeting;
using VRMeeting.AppFlowConstants;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.CloudStorage;
using VRMeeting.Events.NetworkMonitor;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.Events.WebRequest;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Dialog;
using VRMeeting.NetworkMonitor;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.VoiceChat;
using VRMeeting.Events.UI;
using VRMeeting.Events;
using VerseHomeUI;

namespace VRMeeting
{
    /// <summary>
    /// VRMeeting error handling manager.
    /// </summary>
    public class VRMeetingErrorHandlingManager : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton reference, filled lazily by the instance getter; it stays null until a
        /// lookup finds a component in the scene.
        /// </summary>
        private static VRMeetingErrorHandlingManager errorHandlingManager;

        /// <summary>
        /// Gets the instance of VRMeetingErrorHandlingManager.
        /// </summary>
        /// <value>The instance.</value>
        public static VRMeetingErrorHandlingManager instance
        {
            get
            {
                // Uses Unity's overloaded bool test on UnityEngine.Object, so a reference to a
                // destroyed component also counts as missing and triggers a fresh scene search
                // instead of returning a dead object.
                if (!errorHandlingManager)
                {
                    // FindObjectOfType(Type) returns only active objects, so a component on an
                    // inactive GameObject is not found and the error below is logged.
                    errorHandlingManager = FindObjectOfType(typeof(VRMeetingErrorHandlingManager)) as VRMeetingErrorHandlingManager;
                    if (!errorHandlingManager)
                    {
                        Debug.LogError("There need to be one active VRMeetingErrorHandlingManager script on a GameObject in your scene.");
                    }
                }
                // Returns null when no active component exists, so a caller that dereferences the
                // result, as every handler here does with other managers' instance properties,
                // would get a NullReferenceException.
                return errorHandlingManager;
            }
        }

        /// <summary>
        /// Dialog ids are the keys passed to VRMeetingDialogManager for OpenDialog, CloseDialog and
        /// IsDialogOpened. The reconnect, not-reachable and failed-to-connect ids are shared by
        /// many handlers, so renaming one changes which dialogs those handlers test and close.
        /// </summary>
        private const string DialogIdReconnect = "ReconnectDialog";
        private const string DialogIdInternetNotReachable = "InternetNotReachableDialog";
        private const string DialogIdFailedToConnect = "FailedToConnectDialog";
        private const string DialogIdFailedRefreshToken = "FailedRefreshTokenDialog";
        private const string DialogIdFileRequestError = "FileRequestErrorDialog";
        private const string DialogIdCloudStorageAccessFalse = "CloudStorageAccessFalseDialog";
        private const string DialogIdGetRemainingTimeError = "GetRemainingTimeErrorDialog";
        private const string DialogIdVfbAccountHasNoAccessRightDialog = "VfbAccountHasNoAccessRightDialog";

        /// <summary>
        /// Subscription guards: each Start method subscribes only while its flag is false and then
        /// sets it, and the matching Stop method clears it unconditionally so a later Start can
        /// subscribe again.
        /// </summary>
        private bool isEverListenCommonNetworkEvents = false;
        private bool isEverListenInRoomNetworkEvents = false;
        private bool isEverListenInRoomVfbAccessRightEvents = false;
        /// <summary>
        /// Dialog controller that OnConfirmGameFullDialog hands by ref to
        /// DestroyViverseHomeDialogue.
        /// </summary>
        private VerseHomeUI.ViverseHomeDialog gameFullDialogController;

        /// <summary>
        /// The two reconnecting flags mark a retry still running on the multiplayer and web request
        /// channels; the two result flags remember whether the last attempt on each channel
        /// succeeded. A success handler closes the reconnecting dialog only when neither channel is
        /// reconnecting and the other channel's result is true.
        /// </summary>
        private bool isMultiplayerReconnecting = false;
        private bool isWebRequestReconnecting = false;
        /// <summary>
        /// Retry cadence for the reconnecting dialog. A handler opens it when the retry count is
        /// above this value and count minus one is a multiple of it, so with 5 it can appear on
        /// retries 6, 11, 16 and so on, and never on retries 1 to 5.
        /// </summary>
        private int countToPopupReconnectingDialog = 5;
        private bool multiplayerReconnectionResult = true;
        private bool webRequestReconnectionResult = true;
        /// <summary>
        /// Set when a join or rejoin fails because the room is full; read and reset by other code
        /// through IsGameRoomFull.
        /// </summary>
        private bool isGameRoomFull = false;
        /// <summary>
        /// Snapshot of VRMeetingJoinRoomManager.LastJoinedFileRoomData, taken when a full-room
        /// failure is handled, just before the personal office state change is requested.
        /// </summary>
        private FileRoomData cachedLastJoinedNormallyRoomData = null;
        /// <summary>
        /// Set once a multiple-device login has been handled and the multiplayer connection
        /// dropped; nothing in this class clears it, so readers must reset it through the property.
        /// </summary>
        private bool isMultiLoginDisconnect = false;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is game room full.
        /// </summary>
        /// <value><c>true</c> if this instance is game room full; otherwise, <c>false</c>.</value>
        public bool IsGameRoomFull
        {
            get
            {
                return isGameRoomFull;
            }

            set
            {
                isGameRoomFull = value;
            }
        }

        /// <summary>
        /// Gets or sets the cached last joined normally room data.
        /// </summary>
        /// <value>The cached last joined normally room data.</value>
        public FileRoomData CachedLastJoinedNormallyRoomData
        {
            get
            {
                return cachedLastJoinedNormallyRoomData;
            }

            set
            {
                cachedLastJoinedNormallyRoomData = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is multi login disconnect.
        /// </summary>
        /// <value><c>true</c> if this instance is multi login disconnect; otherwise, <c>false</c>.</value>
        public bool IsMultiLoginDisconnect
        {
            get
            {
                return isMultiLoginDisconnect;
            }

            set
            {
                isMultiLoginDisconnect = value;
            }
        }

        /// <summary>
        /// MonoBehaviour.OnEnable()
        /// </summary>
        private void OnEnable()
        {
        }

        /// <summary>
        /// MonoBehaviour.OnDestroy()
        /// </summary>
        private void OnDestroy()
        {
            // Removes the three common web request handlers from EventBus, which is used through
            // static calls and would otherwise keep delegates bound to this destroyed component.
            StopListenCommonNetworkEvents();
        }

        #region MMCore API
        /// <summary>
        /// Starts the error handling.
        /// </summary>
        public void StartGenericErrorHandling()
        {
            // Web request state is reset before subscribing, so a stale failure from an earlier
            // session cannot stop a later multiplayer success from closing the reconnecting
            // dialog.
            isWebRequestReconnecting = false;
            webRequestReconnectionResult = true;

            StartListenCommonNetworkEvents();
        }

        /// <summary>
        /// Stops the error handling.
        /// </summary>
        public void StopGenericErrorHandling()
        {
            StopListenCommonNetworkEvents();
        }

        /// <summary>
        /// Starts the in room error handling.
        /// </summary>
        public void StartInRoomErrorHandling()
        {
            // Multiplayer state is reset before subscribing, so a rejoin failure from an earlier
            // room does not keep dialogs open in the new one.
            isMultiplayerReconnecting = false;
            multiplayerReconnectionResult = true;

            // Network events and the access right event have separate guards, so each set is
            // subscribed once even if StartInRoomErrorHandling runs repeatedly.
            StartListeningInRoomNetworkEvents();
            StartListeningInRoomAccessRightEvents();
        }

        /// <summary>
        /// Stops the in room error handling.
        /// </summary>
        public void StopInRoomErrorHandling()
        {
            StopListeningInRoomNetworkEvents();
            StopListeningInRoomAccessRightEvents();
        }
        #endregion

        /// <summary>
        /// Stops the application.
        /// </summary>
        public void StopApplication()
        {
            // Application.Quit has no effect inside the Unity editor; in this class it is reached
            // from the quit-on-confirm dialog callbacks.
            Application.Quit();
        }
      
        #region Common Error Handling
        /// <summary>
        /// Starts the listen common network events.
        /// </summary>
        private void StartListenCommonNetworkEvents()
        {
            // A second Start call while subscribed only logs a warning, so the same handlers are
            // not registered a second time.
            if (isEverListenCommonNetworkEvents)
            {
                Debug.LogWarning("[VRMeetingErrorHandlingManager][StartListenCommonNetworkEvents] Ignore this action, event is listening");
                return;
            }
            Debug.Log("[VRMeetingErrorHandlingManager][StartListenCommonNetworkEvents]");
            isEverListenCommonNetworkEvents = true;

            EventBus.StartListeningEvent<WebRequestMultipleDeviceLoginErrorEvent>(OnWebRequestMultipleDeviceLoginError);
            EventBus.StartListeningEvent<WebRequestExecuteRetrySuccessEvent>(OnWebRequestExecuteRetrySuccessEvent);
            EventBus.StartListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
        }

        /// <summary>
        /// Stops the listen common network events.
        /// </summary>
        private void StopListenCommonNetworkEvents()
        {
            // No guard here: the flag is cleared and all handlers removed whether or not Start ran
            // first, which lets OnDestroy and StopGenericErrorHandling call it unconditionally.
            Debug.Log("[VRMeetingErrorHandlingManager][StopListenCommonNetworkEvents]");
            isEverListenCommonNetworkEvents = false;

            EventBus.StopListeningEvent<WebRequestMultipleDeviceLoginErrorEvent>(OnWebRequestMultipleDeviceLoginError);
            EventBus.StopListeningEvent<WebRequestExecuteRetrySuccessEvent>(OnWebRequestExecuteRetrySuccessEvent);
            EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
        }
        #endregion

        #region InRoom Error Handling
        /// <summary>
        /// Starts the listening in room network events.
        /// </summary>
        private void StartListeningInRoomNetworkEvents()
        {
            // Same single-registration guard as the common set, using its own flag.
            if (isEverListenInRoomNetworkEvents)
            {
                Debug.LogWarning("[VRMeetingErrorHandlingManager][StartListeningInRoomNetworkEvents] Ignore this action, event is listening");
                return;
            }
            Debug.Log("[VRMeetingErrorHandlingManager][StartListeningInRoomNetworkEvents]");
            isEverListenInRoomNetworkEvents = true;

            // Twelve handlers cover voice chat rejoin progress, room join, rejoin and create
            // results, file request errors, token refresh failure and cloud storage access; the
            // Stop method must list the same twelve or a handler stays registered.
            EventBus.StartListeningEvent<VoiceChatLocalPlayerStartRejoiningSessionEvent>(OnVoiceChatLocalPlayerStartRejoiningSessionEvent);
            EventBus.StartListeningEvent<VoiceChatLocalPlayerRejoinSessionFailedEvent>(OnVoiceChatLocalPlayerRejoinSessionFailedEvent);
            EventBus.StartListeningEvent<VoiceChatLocalPlayerRejoinedSessionEvent>(OnVoiceChatLocalPlayerRejoinedSession);
            EventBus.StartListeningEvent<PlayerJoinRoomFailedEvent>(OnPlayerJoinRoomFailed);
            EventBus.StartListeningEvent<PlayerReJoinRoomFailedEvent>(OnPlayerReJoinRoomFailed);
            EventBus.StartListeningEvent<PlayerCreateRoomFailedEvent>(OnPlayerCreateRoomFailed);
            EventBus.StartListeningEvent<FileRequestErrorEvent>(OnFileRequestError);
            EventBus.StartListeningEvent<PlayerStartReJoiningRoomEvent>(OnPlayerStartReJoiningRoom);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<RefreshTokenFailedEvent>(OnRefreshTokenFailedEvent);
            EventBus.StartListeningEvent<CloudStorageAccessFalseEvent>(OnCloudStorageAccessFalse);
        }

        /// <summary>
        /// Stops the listening in room network events.
        /// </summary>
        private void StopListeningInRoomNetworkEvents()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][StopListeningInRoomNetworkEvents]");
            isEverListenInRoomNetworkEvents = false;

            EventBus.StopListeningEvent<VoiceChatLocalPlayerStartRejoiningSessionEvent>(OnVoiceChatLocalPlayerStartRejoiningSessionEvent);
            EventBus.StopListeningEvent<VoiceChatLocalPlayerRejoinSessionFailedEvent>(OnVoiceChatLocalPlayerRejoinSessionFailedEvent);
            EventBus.StopListeningEvent<VoiceChatLocalPlayerRejoinedSessionEvent>(OnVoiceChatLocalPlayerRejoinedSession);
            EventBus.StopListeningEvent<PlayerJoinRoomFailedEvent>(OnPlayerJoinRoomFailed);
            EventBus.StopListeningEvent<PlayerReJoinRoomFailedEvent>(OnPlayerReJoinRoomFailed);
            EventBus.StopListeningEvent<PlayerCreateRoomFailedEvent>(OnPlayerCreateRoomFailed);
            EventBus.StopListeningEvent<FileRequestErrorEvent>(OnFileRequestError);
            EventBus.StopListeningEvent<PlayerStartReJoiningRoomEvent>(OnPlayerStartReJoiningRoom);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<RefreshTokenFailedEvent>(OnRefreshTokenFailedEvent);
            EventBus.StopListeningEvent<CloudStorageAccessFalseEvent>(OnCloudStorageAccessFalse);
        }

        /// <summary>
        /// Starts the listening in room access right events.
        /// </summary>
        private void StartListeningInRoomAccessRightEvents()
        {
            if (isEverListenInRoomVfbAccessRightEvents)
            {
                Debug.LogWarning("[VRMeetingErrorHandlingManager][StartListeningInRoomAccessRightEvents] Ignore this action, event is listening");
                return;
            }
            Debug.Log("[VRMeetingErrorHandlingManager][StartListeningInRoomAccessRightEvents]");
            isEverListenInRoomVfbAccessRightEvents = true;

            EventBus.StartListeningEvent<VfbAccountHasNoAccessRightEvent>(OnVfbAccountHasNoAccessRightEvent);
        }

        /// <summary>
        /// Stops the listening in room access right events.
        /// </summary>
        private void StopListeningInRoomAccessRightEvents()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][StopListeningInRoomAccessRightEvents]");
            isEverListenInRoomVfbAccessRightEvents = false;

            EventBus.StopListeningEvent<VfbAccountHasNoAccessRightEvent>(OnVfbAccountHasNoAccessRightEvent);
        }

        /// <summary>
        /// Called when voice chat rejoins its session; it closes the reconnecting and
        /// internet-not-reachable dialogs without consulting the web request or multiplayer flags.
        /// </summary>
        private void OnVoiceChatLocalPlayerRejoinedSession(VoiceChatLocalPlayerRejoinedSessionEvent eventArg)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinedSession]");
            // The open check must run before CloseDialog below; with the order reversed the
            // reconnected toast would never be raised.
            if (VRMeetingDialogManager.instance.IsDialogOpened(DialogIdReconnect))
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinedSession] Show connected toast only if reconnecting dialog is opened.");
                EventBus.TriggerEvent(new PlayerReJoinedRoomShowToastEvent());
            }

            Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinedSession] Close DialogIdReconnect dialog.");
            VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

            Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinedSession] Close DialogIdInternetNotReachable dialog.");
            VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);
        }

        private void OnVoiceChatLocalPlayerStartRejoiningSessionEvent(VoiceChatLocalPlayerStartRejoiningSessionEvent eventArg)
        {
            Debug.LogError("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerStartRejoiningSessionEvent] Retry count: " + eventArg.currentRetryCount);
            // While WebRequestManager is offline or connecting, the handler returns before
            // touching dialogs. The same gate recurs in most handlers, so no network dialogs pile
            // up once the app has already switched away from online mode.
            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode ||
               ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.ConnectingMode)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerStartRejoiningSessionEvent] Do not popup dialog due to already in offline mode.");
                // Do nothing when already in offline mode.
                return;
            }

            // Internet reachable again means the not-reachable dialog is stale, even though voice
            // chat is still retrying.
            if (DeviceInfoManager.instance.GetWifiIsInternetConnected())
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerStartRejoiningSessionEvent] Network reachable. Close DialogIdInternetNotReachable dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);
            }

            // With the threshold of 5, currentRetryCount 6 passes (6 > 5 and 5 % 5 == 0) and may
            // open the dialog; 7 to 10 fail the modulo test, and 11 passes again.
            if (eventArg.currentRetryCount > countToPopupReconnectingDialog && (eventArg.currentRetryCount - 1) % countToPopupReconnectingDialog == 0)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerStartRejoiningSessionEvent] Retry count " + eventArg.currentRetryCount);
                // Skipped when either the failure dialog or the reconnecting dialog is already up,
                // so this handler neither stacks a second reconnecting dialog nor covers a final
                // error.
                if (false == VRMeetingDialogManager.instance.IsDialogOpened(DialogIdFailedToConnect) &&
                    false == VRMeetingDialogManager.instance.IsDialogOpened(DialogIdReconnect))
                {
                    // Hard code to 0 due to voice is always disconnected, and UnityNetwork is gone.
                    EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                        false,
                        NetworkMonitorTarget.None));

                    // Informational, button-less dialog with an empty title; the user cannot
                    // dismiss it, so it stays until a success or failure handler closes it.
                    VRMeetingDialogManager.instance.OpenDialog(DialogIdReconnect,
                    VRMeetingDialogManager.DialogPriority.Info,
                    VRMeetingDialogManager.DialogType.ViverseNoButton,
                    "",
                    "STRING_ErrorHandling_Network_Timeout");
                }
                else
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerStartRejoiningSessionEvent] Do not popup dialog due to network disconnected dialog has popup.");
                }
            }
        }

        /// <summary>
        /// Called when voice chat gives up rejoining. It maps the cause to a message id, then shows
        /// either the not-reachable dialog or a failed-to-connect dialog whose confirm leaves the
        /// room and falls back to offline mode.
        /// </summary>
        private void OnVoiceChatLocalPlayerRejoinSessionFailedEvent(VoiceChatLocalPlayerRejoinSessionFailedEvent eventArg)
        {
            Debug.LogError("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinSessionFailedEvent]");
            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode ||
               ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.ConnectingMode)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinSessionFailedEvent] Do not popup dialog due to already in offline mode.");
                // Do nothing when already in offline mode.
                return;
            }

            // Default message; only MaxCcuReached changes it, and the default branch assigns the
            // same value again.
            string errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";

            switch (eventArg.disconnectedCause)
            {
                case VoiceChatDisconnectedCause.MaxCcuReached:
                    errorStringId = "STRING_ErrorHandling_Network_DisconnectByServerUserLimit";
                    break;

                // These three causes are not shown to the user: the handler logs a warning and
                // returns before any toast or dialog change.
                case VoiceChatDisconnectedCause.None:
                case VoiceChatDisconnectedCause.DisconnectByClientLogic:
                case VoiceChatDisconnectedCause.ApplicationQuit:
                    Debug.LogWarning("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinSessionFailedEvent] Unexpected error code: " + eventArg.disconnectedCause);
                    return;

                default:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;
            }

            {
                // The warning toast is raised and the reconnecting dialog closed first, so the
                // error dialog below replaces the reconnecting one.
                EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                false,
                NetworkMonitorTarget.None));
                VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

                // Reachability picks the dialog: with no internet the generic connection error
                // opens with OnInternetNotReachableConfirmed as its callback; with internet the
                // not-reachable dialog is closed and the server disconnection dialog is shown
                // instead.
                if (!DeviceInfoManager.instance.GetWifiIsInternetConnected())
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinSessionFailedEvent] Network not reachable. Popup internet not reachable dialog.");
                    VRMeetingDialogManager.instance.OpenDialog(DialogIdInternetNotReachable,
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "",
                "STRING_DownloadAssets_ConnectError",
                "STRING_MessageMenu_Btn_GotIt",
                "",
                OnInternetNotReachableConfirmed);
                }
                else
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinSessionFailedEvent] Network reachable. Close DialogIdInternetNotReachable dialog.");
                    VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);

                    Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerRejoinSessionFailedEvent] Network reachable. Popup rejoined room failed dialog.");
                    List<VRMeetingDialogManager.CommonMessageAdditionString> addonStrings = new List<VRMeetingDialogManager.CommonMessageAdditionString>();
                    // Appends the numeric cause padded to five digits in parentheses, so an
                    // underlying value of 42 renders as (00042). The one-entry bool array matches
                    // the single {0} placeholder.
                    addonStrings.Add(DialogUtils.GenerateCommonAdditionText("({0})", new string[] { ((int)eventArg.disconnectedCause).ToString("D5") }, new bool[] { false }));
                    // Confirm runs OnNoInternetDialogConfirmed, which publishes the Disconnect
                    // leave-room cause and heads to the personal office in offline mode.
                    VRMeetingDialogManager.instance.OpenDialog(DialogIdFailedToConnect,
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "STRING_ErrorHandling_Network_Title_ServerDisconnection",
                errorStringId,
                "STRING_MessageMenu_Btn_GotIt",
                "",
                OnNoInternetDialogConfirmed,
                null,
                        true,
                        false, null,
                        VRMeetingDialogManager.DialogIconType.Error, null,
                        addonStrings.ToArray()
                        );
                }
            }
        }

        /// <summary>
        /// NOTE: This flow deprecated temporary due to we confuse 2 events, 1: in received session token, 2: disconnect after receiving session token.
        /// This disconnected from any session will trigger this event, not only when receiving session token.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnVoiceChatLocalPlayerDisconnected(VoiceChatLocalPlayerDisconnectedEvent eventArg)
        {
            Debug.LogWarning("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerDisconnected] Cause: " + eventArg.disconnectedCause.ToString());
            Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerDisconnected] web request mgr mode : " + ManagerComponent<WebRequestManager>.Instance.ServiceMode.ToString());
            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode ||
               ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.ConnectingMode)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerDisconnected] Do not popup dialog due to already in offline mode.");
                // Do nothing when already in offline mode.
                return;
            }

            // Here MaxCcuReached uses the voice-specific message id, whereas the rejoin-failed
            // handler uses the server user limit message for the same cause.
            string errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";

            switch (eventArg.disconnectedCause)
            {
                case VoiceChatDisconnectedCause.MaxCcuReached:
                    errorStringId = "STRING_ErrorHandling_Voice_MaxCcuReached";
                    break;

                // Only None is skipped in this handler; DisconnectByClientLogic and
                // ApplicationQuit fall through to default and still produce a dialog.
                case VoiceChatDisconnectedCause.None:
                    Debug.LogWarning("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerDisconnected] Unexpected disconnection cause: None.");
                    return;                    

                default:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;
            }

            EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                false,
                NetworkMonitorTarget.None));
            VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

            if (!DeviceInfoManager.instance.GetWifiIsInternetConnected())
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerDisconnected] Network not reachable. Popup internet not reachable dialog.");
                VRMeetingDialogManager.instance.OpenDialog(DialogIdInternetNotReachable,
            VRMeetingDialogManager.DialogPriority.Error,
            VRMeetingDialogManager.DialogType.ViverseConfirm,
            "",
            "STRING_DownloadAssets_ConnectError",
            "STRING_MessageMenu_Btn_GotIt",
            "",
            OnInternetNotReachableConfirmed);
            }
            else
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerDisconnected] Network reachable. Close DialogIdInternetNotReachable dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);

                Debug.Log("[VRMeetingErrorHandlingManager][OnVoiceChatLocalPlayerDisconnected] Network reachable. Popup voice disconnected dialog.");
                List<VRMeetingDialogManager.CommonMessageAdditionString> addonStrings = new List<VRMeetingDialogManager.CommonMessageAdditionString>();
                addonStrings.Add(DialogUtils.GenerateCommonAdditionText(
                    "({0})", new string[] { ((int)eventArg.disconnectedCause).ToString("D5") }, new bool[] { false }));
                // Confirm goes to OnNoVoiceConnectionDialogConfirmed, which publishes
                // VoiceDisconnect instead of Disconnect as the leave-room cause; this dialog also
                // has an empty title.
                VRMeetingDialogManager.instance.OpenDialog(DialogIdFailedToConnect,
            VRMeetingDialogManager.DialogPriority.Error,
            VRMeetingDialogManager.DialogType.ViverseConfirm,
            "",
            errorStringId,
            "STRING_MessageMenu_Btn_GotIt",
            "",
            OnNoVoiceConnectionDialogConfirmed,
                    null,
                    true,
                    false, null,
                    VRMeetingDialogManager.DialogIconType.Error, null,
                    addonStrings.ToArray()
                    );
            }
        }

        /// <summary>
        /// Triggers when Player received refresh token failed event.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnRefreshTokenFailedEvent(RefreshTokenFailedEvent eventArg)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnRefreshTokenFailedEvent] Refresh token failed, pop up failed dialog");
            // No offline gate applies: a token refresh failure opens its dialog even in offline or
            // connecting mode.
            VRMeetingDialogManager.instance.OpenDialog(DialogIdFailedRefreshToken,
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "",
                "STRING_ErrorHandling_UserLogin_RefreshTokenFailed",
                "STRING_MessageMenu_Btn_GotIt",
                "",
                OnRefreshTokenFailedDialogConfirmed);
        }

        private void OnRefreshTokenFailedDialogConfirmed()
        {
            // The NeedReLogin leave-room cause is raised before
            // RefreshTokenFailedDialogConfirmedEvent; keep this order if any listener of the
            // second event relies on the cause having been published first.
            EventBus.TriggerEvent(
                new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.NeedReLogin));

            EventBus.TriggerEvent(new RefreshTokenFailedDialogConfirmedEvent());
        }

        /// <summary>
        /// Triggers when Player joined room successfully.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent eventArg)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerJoinedRoom] Join room successfully.");
            // The multiplayer side is marked finished and successful first, so a web request retry
            // success arriving later sees multiplayerReconnectionResult true and may close the
            // dialogs itself.
            isMultiplayerReconnecting = false;
            multiplayerReconnectionResult = true;

            // With the multiplayer flag just cleared, this returns only while a web request retry
            // is still running; that retry's success handler then does the cleanup.
            if (isMultiplayerReconnecting || isWebRequestReconnecting)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerJoinedRoom] Web request is still retrying. Do not close reconnect dialog");
                return;
            }

            // If the last web request retry failed, its error dialog stays open, so a successful
            // room join does not hide a web request failure.
            if (webRequestReconnectionResult)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerJoinedRoom] Close DialogIdReconnect dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerJoinedRoom] Close DialogIdInternetNotReachable dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);
            }
            else
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerJoinedRoom] Web request reconnect failed. Do not close error dialog.");
            }
        }

        /// <summary>
        /// Triggers when Player joined room failed.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnPlayerJoinRoomFailed(PlayerJoinRoomFailedEvent eventArg)
        {
            Debug.LogWarning("[VRMeetingErrorHandlingManager][OnPlayerJoinRoomFailed] Error code: " + eventArg.errorCode.ToString() + ". Close timeout dialog.");
            isMultiplayerReconnecting = false;

            // Stays empty for every code except Exception and GameFull, and an empty id means the
            // handler shows no dialog at all for that code.
            string errorStringId = string.Empty;

            switch (eventArg.errorCode)
            {
                case NetworkConnectionErrorCode.Exception:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;

                case NetworkConnectionErrorCode.GameFull:
                    // A full room is handled before the offline gate and without any dialog: the
                    // game-full flags are set, the last joined room data is cached, and the
                    // personal office state change is requested. LastJoinedFileRoomData is read
                    // before that request is raised.
                    AppFlowUtils.isGameFull = true;
                    errorStringId = "STRING_ErrorHandling_Network_DisconnectByServerUserLimit";
                    isGameRoomFull = true;

                    cachedLastJoinedNormallyRoomData = ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData;
                    GoSelfPersonalOffice();
                    return;
            }

            Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerJoinRoomFailed] web request mgr mode : " + ManagerComponent<WebRequestManager>.Instance.ServiceMode.ToString());
            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode ||
               ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.ConnectingMode)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerJoinRoomFailed] Do not popup dialog due to already in offline mode.");
                // Do nothing when already in offline mode.
                return;
            }

            // Reached only for Exception, the sole remaining code with a message, and only when
            // the offline gate passed.
            if (!string.IsNullOrEmpty(errorStringId))
            {
                EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                    false,
                    NetworkMonitorTarget.None));
                VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

                List<VRMeetingDialogManager.CommonMessageAdditionString> addonStrings = new List<VRMeetingDialogManager.CommonMessageAdditionString>();
                // Same five-digit code suffix as the voice handlers, here built from the join
                // error code.
                addonStrings.Add(DialogUtils.GenerateCommonAdditionText("({0})", new string[] { ((int)eventArg.errorCode).ToString("D5") }, new bool[] { false }));
                VRMeetingDialogManager.instance.OpenDialog(DialogIdFailedToConnect,
                    VRMeetingDialogManager.DialogPriority.Error,
                    VRMeetingDialogManager.DialogType.ViverseConfirm,
                    "",
                    errorStringId,
                    "STRING_MessageMenu_Btn_GotIt",
                    "",
                    OnNoInternetDialogConfirmed,
                    null,
                    true,
                    false, null,
                    VRMeetingDialogManager.DialogIconType.Error, null,
                    addonStrings.ToArray()
                    );
            }
        }

        /// <summary>
        /// Triggers when Player start re-joining room.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnPlayerStartReJoiningRoom(PlayerStartReJoiningRoomEvent eventArg)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerStartReJoiningRoom] web request mgr mode : " + ManagerComponent<WebRequestManager>.Instance.ServiceMode.ToString());
            // Both multiplayer flags are updated before the offline gate, so even a silent rejoin
            // counts as in progress and makes OnWebRequestExecuteRetrySuccessEvent leave the
            // reconnecting dialog open.
            isMultiplayerReconnecting = true;
            multiplayerReconnectionResult = false;

            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode ||
               ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.ConnectingMode)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerStartReJoiningRoom] Do not popup dialog due to already in offline mode.");
                // Do nothing when already in offline mode.
                return;
            }

            if (DeviceInfoManager.instance.GetWifiIsInternetConnected())
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerStartReJoiningRoom] Network reachable. Close DialogIdInternetNotReachable dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);
            }

            int compareNum = eventArg.isDeviceResume ? countToPopupReconnectingDialog : countToPopupReconnectingDialog;
            // Same cadence as the voice handler: retryCount 6, 11 and 16 may open the reconnecting
            // dialog, while other counts leave dialogs alone apart from the not-reachable close
            // above.
            if (eventArg.retryCount > compareNum && (eventArg.retryCount - 1) % compareNum == 0)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerStartReJoiningRoom] Retry count " + eventArg.retryCount);
                // The toast and reconnecting dialog are skipped if either connection dialog is
                // already showing.
                if (false == VRMeetingDialogManager.instance.IsDialogOpened(DialogIdFailedToConnect) &&
                    false == VRMeetingDialogManager.instance.IsDialogOpened(DialogIdReconnect))
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerStartReJoiningRoom] Network reachable. Popup retry connecting dialog.");
                    // Hard code to 0 due to voice is always disconnected, and UnityNetwork is gone.
                    EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                        false,
                        NetworkMonitorTarget.None));

                    VRMeetingDialogManager.instance.OpenDialog(DialogIdReconnect,
                        VRMeetingDialogManager.DialogPriority.Info,
                        VRMeetingDialogManager.DialogType.ViverseNoButton,
                        "",
                        "STRING_ErrorHandling_Network_Timeout");
                }
                else
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerStartReJoiningRoom] Do not popup dialog due to network disconnected dialog has popup.");
                }
            }
        }

        /// <summary>
        /// Triggers when Player re-joined room successfully.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnPlayerReJoinedRoom(PlayerReJoinedRoomEvent eventArg)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinedRoom] Rejoin room successfully. Close reconnecting dialog.");
            isMultiplayerReconnecting = false;
            multiplayerReconnectionResult = true;

            // As in OnPlayerJoinedRoom, this returns only while a web request retry is still
            // running, because the multiplayer flag was just cleared.
            if (isMultiplayerReconnecting || isWebRequestReconnecting)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinedRoom] Web request is still retrying. Do not close reconnect dialog");
                return;
            }

            // Same dual-channel rule as OnPlayerJoinedRoom, plus a reconnected toast raised only
            // when the reconnecting dialog was actually showing; the open check must precede the
            // close.
            if (webRequestReconnectionResult)
            {
                if (VRMeetingDialogManager.instance.IsDialogOpened(DialogIdReconnect))
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinedRoom] Show connected toast only if reconnecting dialog is opened.");
                    EventBus.TriggerEvent(new PlayerReJoinedRoomShowToastEvent());
                }

                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinedRoom] Close DialogIdReconnect dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinedRoom] Close DialogIdInternetNotReachable dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);
            }
            else
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinedRoom] Web request reconnect failed. Do not close error dialog.");
            }
        }

        /// <summary>
        /// Triggers when Player re-joined room failed.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnPlayerReJoinRoomFailed(PlayerReJoinRoomFailedEvent eventArg)
        {
            Debug.LogError("[VRMeetingErrorHandlingManager][OnPlayerReJoinRoomFailed] Error code: " + eventArg.cause.ToString() + ". Close reconnecting dialog.");
            Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinRoomFailed] web request mgr mode : " + ManagerComponent<WebRequestManager>.Instance.ServiceMode.ToString());
            isMultiplayerReconnecting = false;
            // A false result keeps a later web request retry success from closing the error dialog
            // this handler opens.
            multiplayerReconnectionResult = false;

            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode ||
               ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.ConnectingMode)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinRoomFailed] Do not popup dialog due to already in offline mode.");
                // Do nothing when already in offline mode.
                return;
            }

            string errorStringId = "";

            // Most codes map to the generic unable-to-connect message; MaxCcuReached gets its own
            // id, and DisconnectByServerUserLimit and GameFull get the user limit message.
            switch (eventArg.cause)
            {
                case NetworkConnectionErrorCode.DisconnectByClientTimeout:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;

                case NetworkConnectionErrorCode.DisconnectByServerTimeout:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;

                // Unlike OnPlayerJoinRoomFailed, the full-room cases break instead of return: the
                // game-full state is recorded and the personal office requested, and then the
                // failure dialog below is still shown.
                case NetworkConnectionErrorCode.DisconnectByServerUserLimit:
                    errorStringId = "STRING_ErrorHandling_Network_DisconnectByServerUserLimit";
                    isGameRoomFull = true;
                    cachedLastJoinedNormallyRoomData = ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData;
                    GoSelfPersonalOffice();
                    break;

                case NetworkConnectionErrorCode.ExceptionOnConnect:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;

                case NetworkConnectionErrorCode.DisconnectByServerLogic:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;

                case NetworkConnectionErrorCode.Exception:
                case NetworkConnectionErrorCode.InvalidAuthentication:
                case NetworkConnectionErrorCode.DisconnectByServerReasonUnknown:
                case NetworkConnectionErrorCode.CustomAuthenticationFailed:
                case NetworkConnectionErrorCode.OperationNotAllowedInCurrentState:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;

                case NetworkConnectionErrorCode.MaxCcuReached:
                    errorStringId = "STRING_ErrorHandling_Network_MaxCcuReached";
                    break;

                case NetworkConnectionErrorCode.GameFull:
                    errorStringId = "STRING_ErrorHandling_Network_DisconnectByServerUserLimit";
                    isGameRoomFull = true;
                    cachedLastJoinedNormallyRoomData = ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData;
                    GoSelfPersonalOffice();
                    break;

                case NetworkConnectionErrorCode.InvalidRegion:
                case NetworkConnectionErrorCode.SecurityExceptionOnConnect:
                case NetworkConnectionErrorCode.InternalReceiveException:
                case NetworkConnectionErrorCode.AuthenticationTicketExpired:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;

                // Success carries no failure, so the handler returns before any toast or dialog
                // change.
                case NetworkConnectionErrorCode.Success:
                    Debug.LogWarning("[VRMeetingErrorHandlingManager][OnPlayerReJoinRoomFailed] Unexpected error code: Success.");
                    return;

                default:
                    errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";
                    break;
            }

            {
            
                EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                false,
                NetworkMonitorTarget.None));
                VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

                // With no internet the generic connection error opens; otherwise the not-reachable
                // dialog is closed and the detailed failure dialog takes its place.
                if (!DeviceInfoManager.instance.GetWifiIsInternetConnected())
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinRoomFailed] Network not reachable. Popup internet not reachable dialog.");
                    VRMeetingDialogManager.instance.OpenDialog(DialogIdInternetNotReachable,
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "",
                "STRING_DownloadAssets_ConnectError",
                "STRING_MessageMenu_Btn_GotIt",
                "",
                OnInternetNotReachableConfirmed);
                }
                else
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinRoomFailed] Network reachable. Close DialogIdInternetNotReachable dialog.");
                    VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);

                    Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerReJoinRoomFailed] Network reachable. Popup rejoined room failed dialog.");
                    List<VRMeetingDialogManager.CommonMessageAdditionString> addonStrings = new List<VRMeetingDialogManager.CommonMessageAdditionString>();
                    addonStrings.Add(DialogUtils.GenerateCommonAdditionText("({0})", new string[] { ((int)eventArg.cause).ToString("D5") }, new bool[] { false }));
                    // This dialog carries the server disconnection title, while the join-failed
                    // and create-failed dialogs pass an empty title.
                    VRMeetingDialogManager.instance.OpenDialog(DialogIdFailedToConnect,
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "STRING_ErrorHandling_Network_Title_ServerDisconnection",
                errorStringId,
                "STRING_MessageMenu_Btn_GotIt",
                "",
                OnNoInternetDialogConfirmed,
                null,
                        true,
                        false, null,
                        VRMeetingDialogManager.DialogIconType.Error, null,
                        addonStrings.ToArray()
                        );
                }
            }
        }

        /// <summary>
        /// Triggers when cause of join room failed by create room failed.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnPlayerCreateRoomFailed(PlayerCreateRoomFailedEvent eventArg)
        {
            Debug.LogError("[VRMeetingErrorHandlingManager][OnPlayerCreateRoomFailed]");
            // Only the reconnecting flag is cleared; multiplayerReconnectionResult keeps whatever
            // value it had.
            isMultiplayerReconnecting = false;
            // The message is fixed, so the empty check below always passes and the dialog opens
            // whenever the offline gate does.
            string errorStringId = "STRING_ErrorHandling_Network_Message_UnableToConnectToServer";

            Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerCreateRoomFailed] web request mgr mode : " + ManagerComponent<WebRequestManager>.Instance.ServiceMode.ToString());
            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode ||
               ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.ConnectingMode)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnPlayerCreateRoomFailed] Do not popup dialog due to already in offline mode.");
                // Do nothing when already in offline mode.
                return;
            }

            if (!string.IsNullOrEmpty(errorStringId))
            {
                EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                    false,
                    NetworkMonitorTarget.None));
                VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

                // No error code suffix is attached, unlike the join and rejoin failure dialogs.
                VRMeetingDialogManager.instance.OpenDialog(DialogIdFailedToConnect,
                    VRMeetingDialogManager.DialogPriority.Error,
                    VRMeetingDialogManager.DialogType.ViverseConfirm,
                    "",
                    errorStringId,
                    "STRING_MessageMenu_Btn_GotIt",
                    "",
                    OnNoInternetDialogConfirmed
                    );
            }
        }

        /// <summary>
        /// Triggers when file request error.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnFileRequestError(FileRequestErrorEvent eventArg)
        {
            // The event's msg is passed where other handlers pass message ids, so the sender
            // decides the content; a null or empty msg shows nothing, and no offline gate applies.
            // Confirm goes to OnDialogConfirmed, which has an empty body.
            if (!string.IsNullOrEmpty(eventArg.msg))
            {
                VRMeetingDialogManager.instance.OpenDialog(DialogIdFileRequestError,
                    VRMeetingDialogManager.DialogPriority.Error,
                    VRMeetingDialogManager.DialogType.ViverseConfirm,
                    "",
                    eventArg.msg,
                    "STRING_MessageMenu_Btn_GotIt",
                    "",
                    OnDialogConfirmed
                    );
            }
        }
        #endregion

        #region Common

        /// <summary>
        /// Triggers when cloud storage access false event.
        /// </summary>
        /// <param name="eventArg">Event argument.</param>
        private void OnCloudStorageAccessFalse(CloudStorageAccessFalseEvent eventArg)
        {
            // In non-VR mode no dialog is shown and the confirmed event is raised at once, so
            // CloudStorageAccessFalseConfirmedEvent follows the failure in both modes, with or
            // without user input.
            if (VRSystem.instance.IsNonVRMode)
            {
                OnCloudStorageAccessFalseDialogConfirmed();
            }
            else
            {
                VRMeetingDialogManager.instance.OpenDialog(DialogIdCloudStorageAccessFalse,
                    VRMeetingDialogManager.DialogPriority.Error,
                    VRMeetingDialogManager.DialogType.ViverseConfirm,
                    "",
                    "STRING_ErrorHandling_CloudStorageAccessFalse",
                    "STRING_MessageMenu_Btn_GotIt",
                    "",
                    OnCloudStorageAccessFalseDialogConfirmed
                );
            }
        }
        #endregion

        #region Web Request Error Handling

        /// <summary>
        /// Handle web reuqest error which can't catch from handling flow.
        /// </summary>
        /// <param name="inEvent">in event.</param>
        private void OnWebRequestGenericError(WebRequestGenericErrorEvent inEvent)
        {
        }

        /// <summary>
        /// Triggers after reached retry max count.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnWebRequestEncounterErrorEvent(WebRequestEncounterErrorEvent inEvent)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestEncounterErrorEvent][Enter] Triggered by UI: " + inEvent.triggeredByUi);
            // The web request channel is marked finished and failed before any early return, so
            // OnPlayerJoinedRoom and OnPlayerReJoinedRoom will not close dialogs until a web
            // request success resets the result.
            isWebRequestReconnecting = false;
            webRequestReconnectionResult = false;

            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode ||
                ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.ConnectingMode)
            {
                // Do nothing when already in offline mode.
                return;
            }

            // OnWebRequestEncounterErrorConfirmed raises this event with triggeredByUi true;
            // returning here keeps that confirmation from reopening the same error dialog.
            if (inEvent.triggeredByUi)
            {
                return;
            }

            ShowWebRequestEncounterErrorDialogue();

            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestEncounterErrorEvent][Leave]");
        }

        /// <summary>
        /// Handle timeout error.
        /// </summary>
        /// <param name="inEvent">in event.</param>
        private void OnWebRequestTimeoutError(WebRequestTimeoutErrorEvent inEvent)
        {
            // No offline gate or reachability check: a timeout closes the reconnecting dialog and
            // opens the failed-to-connect dialog, whose confirm only logs.
            EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                false,
                NetworkMonitorTarget.None));
            VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

            VRMeetingDialogManager.instance.OpenDialog(DialogIdFailedToConnect,
            VRMeetingDialogManager.DialogPriority.Error,
            VRMeetingDialogManager.DialogType.ViverseConfirm,
            "",
            "STRING_ErrorHandling_WebRequestTimeout",
            "STRING_MessageMenu_Btn_GotIt",
            "",
            OnWebRequestTimeoutErrorConfirmed);
        }

        /// <summary>
        /// Handle error to notify user re-login due to web request status code 5000 only when user loggined.
        /// </summary>
        /// <param name="inEvent">in event.</param>
        private void OnWebRequestMultipleDeviceLoginError(WebRequestMultipleDeviceLoginErrorEvent inEvent)
        {
            // If user not logged account yet, no need to popup multiple login error dialog.
            if (SocialManager.instance.HasLoggedUser())
            {
                // On a device already registered, the error is ignored entirely: no disconnect
                // happens and isMultiLoginDisconnect keeps its value.
                if (VRMeetingAppFlowSupportingData.IsRegisterCurrentDevice)
                {
                    Debug.LogError("[VRMeetingErrorHandlingManager][OnWebRequestMultipleDeviceLoginError] Already registered current device, forcibly do nothing");
                    return;
                }

                Debug.LogError("[VRMeetingErrorHandlingManager][OnWebRequestMultipleDeviceLoginError] Detect multiple login, " +
                    "disconnect multiplayer manager, then bring user back to vfb personal office.");
                isMultiLoginDisconnect = true;

                // Normally, user should go to personal office by login, but login only run once, so check personal office to correct to go.
                bool isPersonalOffice = false;
                // The personal office test runs before ClearSessionData because it reads
                // CurrentFileRoomData; the null checks make a missing session or room count as not
                // being in the office.
                if (null != VRMeetingDataManager.instance.SessionData &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                    ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene &&
                    SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                {
                    Debug.LogError("[VRMeetingErrorHandlingManager][OnWebRequestMultipleDeviceLoginError] It's in personal office, reload login scene");
                    isPersonalOffice = true;
                }

                // Clear current file data before leave session.
                if (null != VRMeetingDataManager.instance.SessionData &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
                {
                    VRMeetingDataManager.instance.SessionData.ClearSessionData();
                }

                // The multiplayer connection is dropped before either branch raises its state
                // change.
                VRMeetingMultiplayerManager.instance.DisconnectToServer(true);

                // Need to handle login scene in Login phase, due to Unity offline Connect Flow will change scene too.
                if (isPersonalOffice)
                {
                    // Already in the user's own office: unlike GoSelfPersonalOffice,
                    // SignOutFromSelfPersonalOffice is set to true before moving to
                    // RoomDisconnectionState.
                    Debug.LogError("[VRMeetingErrorHandlingManager][OnWebRequestMultipleDeviceLoginError] Already in personal office, need to go to LoadUserLoginSceneState");
                    VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = true;
                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                    VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                    EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));
                }
                else
                {
                    GoSelfPersonalOffice();
                }
            }
            else
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestMultipleDeviceLoginError] Don't display this error dialog before account login.");
            }
        }

        /// <summary>
        /// Handle error after encounter error to call get remaining time.
        /// </summary>
        /// <param name="inEvent">in event.</param>
        private void OnWebRequestGetRemainingTimeErrorEvent(WebRequestGetRemainingTimeErrorEvent inEvent)
        {
            // No offline gate applies, and confirming quits the application through
            // StopApplication.
            VRMeetingDialogManager.instance.OpenDialog(DialogIdGetRemainingTimeError,
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirm, "",
                "STRING_Business_Menu_Content_GetUserRemainingTimeFail",
                "STRING_MessageMenu_Btn_GotIt", "",
                OnWebRequestGetRemainingTimeErrorConfirmed);
        }

        /// <summary>
        /// Called when on web request execute retry.
        /// </summary>
        /// <param name="theEvent">theEvent.</param>
        private void OnWebRequestExecuteRetryEvent(WebRequestExecuteRetryEvent theEvent)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetryEvent] Retry count: " + theEvent.retryCounter);
            // Marks the web channel as retrying and not yet successful, so multiplayer success
            // handlers keep the reconnecting dialog open until a web retry success arrives.
            isWebRequestReconnecting = true;
            webRequestReconnectionResult = false;
           
            // If network reconnect when rejoining room, close not reachable dialog, which can't detect only web request.
            if (DeviceInfoManager.instance.GetWifiIsInternetConnected())
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetryEvent] Network reachable. Close DialogIdInternetNotReachable dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);
            }

            // With the threshold of 5, retryCounter 6, 11 and 16 may open the reconnecting dialog;
            // counts 1 to 5 and those in between do not.
            if (theEvent.retryCounter > countToPopupReconnectingDialog && (theEvent.retryCounter - 1) % countToPopupReconnectingDialog == 0)
            {
                if (false == VRMeetingDialogManager.instance.IsDialogOpened(DialogIdFailedToConnect) &&
                    false == VRMeetingDialogManager.instance.IsDialogOpened(DialogIdReconnect))
                {
                    // If get in network not reachable when web request retering, hard code not to popup reconnecting dialog.
                    if (DeviceInfoManager.instance.GetWifiIsInternetConnected())
                    {
                        Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetryEvent] Network reachable. Popup retry connecting dialog.");
                        EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                        false,
                        NetworkMonitorTarget.None));
                        VRMeetingDialogManager.instance.OpenDialog(DialogIdReconnect,
                        VRMeetingDialogManager.DialogPriority.Info,
                        VRMeetingDialogManager.DialogType.ViverseNoButton,
                        "",
                        "STRING_ErrorHandling_Network_Timeout");
                    }
                    else
                    {
                        Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetryEvent] Network not reachable. Should popup not reachable dialog and not retry connecting dialog.");
                    }
                }
                else
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetryEvent] Do not popup dialog due to network disconnected dialog has popup.");
                }
            }
        }

        /// <summary>
        /// Triggers when web reuqest retry successed.
        /// </summary>
        /// <param name="theEvent">Event argument.</param>
        private void OnWebRequestExecuteRetrySuccessEvent(WebRequestExecuteRetrySuccessEvent theEvent)
        {
            // Reconnected web request successfully, but multiplayer manager reconnecting may be fail.
            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetrySuccessEvent]");
            isWebRequestReconnecting = false;
            webRequestReconnectionResult = true;

            // With the web flag just cleared, this returns only while multiplayer is still
            // rejoining; OnPlayerJoinedRoom or OnPlayerReJoinedRoom then finishes the cleanup.
            if (isMultiplayerReconnecting || isWebRequestReconnecting)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetrySuccessEvent] Multiplayer is still retrying. Do not close reconnect dialog");
                return;
            }

            // A failed multiplayer rejoin leaves its error dialog in place even though web
            // requests recovered.
            if (multiplayerReconnectionResult)
            {
                if (VRMeetingDialogManager.instance.IsDialogOpened(DialogIdReconnect))
                {
                    Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetrySuccessEvent] Show connected toast only if reconnecting dialog is opened.");
                    EventBus.TriggerEvent(new PlayerReJoinedRoomShowToastEvent());
                }

                Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetrySuccessEvent] Close DialogIdReconnect dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

                Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetrySuccessEvent] Close DialogIdInternetNotReachable dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);
            }
            else
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestExecuteRetrySuccessEvent] Multiplayer reconnect failed. Do not close error dialog.");
            }
        }

        /// <summary>
        /// Triggers when immediate web request error.
        /// </summary>
        /// <param name="theEvent">Event argument.</param>
        private void OnImmediateWebRequestEncounterErrorEvent(ImmediateWebRequestEncounterErrorEvent theEvent)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnImmediateWebRequestEncounterErrorEvent] Not handled.");
        }

        /// <summary>
        /// On web request check web request success event.
        /// </summary>
        /// <param name="inEvent">In event.</param>
        private void OnWebRequestCheckWebRequestSuccessEvent(WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestCheckWebRequestSuccessEvent]");
            // Unlike the other success handlers, this one ignores the reconnecting flags: it marks
            // both channels successful and closes all three connection dialogs, including the
            // failed-to-connect dialog. The reconnecting flags keep their values.
            webRequestReconnectionResult = true;
            multiplayerReconnectionResult = true;

            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestCheckWebRequestSuccessEvent] close dialog: DialogIdInternetNotReachable");
            VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);

            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestCheckWebRequestSuccessEvent] close dialog: DialogIdReconnect");
            VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestCheckWebRequestSuccessEvent] close dialog: DialogIdFailedToConnect");
            VRMeetingDialogManager.instance.CloseDialog(DialogIdFailedToConnect);
        }

        /// <summary>
        /// Triggers when network monitor internet not reachable.
        /// </summary>
        /// <param name="theEvent">the triggered event.</param>
        private void OnNetworkMonitorInternetNotReachableEvent(NetworkMonitorInternetNotReachableEvent theEvent)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnNetworkMonitorInternetNotReachableEvent]");
            Debug.Log("[VRMeetingErrorHandlingManager] web request mgr mode : " + ManagerComponent<WebRequestManager>.Instance.ServiceMode.ToString());
            if (ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.OfflineMode ||
               ManagerComponent<WebRequestManager>.Instance.ServiceMode == WebRequestManager.Mode.ConnectingMode)
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnNetworkMonitorInternetNotReachableEvent] Do not popup dialog due to already in offline mode.");
                // Do nothing when already in offline mode.
                return;
            }

            // Same ordering as the failure handlers: warning toast, then the reconnecting dialog
            // closed before the not-reachable dialog opens.
            EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                false,
                NetworkMonitorTarget.None));
            VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

            // This variant has a no-internet title and an OK button, while the other handlers open
            // the same dialog id with an empty title and a GotIt button.
            VRMeetingDialogManager.instance.OpenDialog(DialogIdInternetNotReachable,
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "STRING_Viverse_BtnHint_Menu_Wifi_NoInternet",
                "STRING_DownloadAssets_ConnectError",
                "STRING_MessageMenu_Btn_OK",
                "",
                OnInternetNotReachableConfirmed);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Raises the dialog confirmed event.
        /// </summary>
        private void OnDialogConfirmed()
        {
        }

        /// <summary>
        /// For network down dialog.
        /// </summary>
        private void OnNoInternetDialogConfirmed()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnNoInternetDialogConfirmed]");
            // Both reconnecting flags are cleared first, matching the user's decision to give up
            // on this connection.
            isMultiplayerReconnecting = false;
            isWebRequestReconnecting = false;

            EventBus.TriggerEvent(
                new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.Disconnect));

            if (!VRSystem.instance.IsNonVRMode)
            {
                // Offline mode is forced only in VR mode; once set, the offline gate in most
                // handlers suppresses further network dialogs.
                ManagerComponent<WebRequestManager>.Instance.ServiceMode = WebRequestManager.Mode.OfflineMode;
            }

            GoSelfPersonalOfficeWithOffline();
        }

        /// <summary>
        /// For voice connection failed dialog.
        /// </summary>
        private void OnNoVoiceConnectionDialogConfirmed()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnNoVoiceConnectionDialogConfirmed]");

            // Same flow as OnNoInternetDialogConfirmed but with cause VoiceDisconnect; it does not
            // clear the reconnecting flags itself, though GoSelfPersonalOfficeWithOffline resets
            // them.
            EventBus.TriggerEvent(
                new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.VoiceDisconnect));

            if (!VRSystem.instance.IsNonVRMode)
            {
                ManagerComponent<WebRequestManager>.Instance.ServiceMode = WebRequestManager.Mode.OfflineMode;
            }
            GoSelfPersonalOfficeWithOffline();
        }

        private void OnCloudStorageAccessFalseDialogConfirmed()
        {
            EventBus.TriggerEvent(new CloudStorageAccessFalseConfirmedEvent());
        }

        /// <summary>
        /// Handle web reuqest error which can't catch from handling flow.
        /// </summary>
        private void OnWebRequestGenericErrorConfirmed()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestGenericErrorConfirmed]");
        }

        /// <summary>
        /// Raises the timeout error confirmed event.
        /// </summary>
        private void OnWebRequestTimeoutErrorConfirmed()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestTimeoutErrorConfirmed]");
        }

        private void OnWebRequestMultipleDeviceLoginErrorConfirmed()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestMultipleDeviceLoginErrorConfirmed] Quit application.");
            StopApplication();
        }

        private void OnWebRequestGetRemainingTimeErrorConfirmed()
        {
            // This callback and the multiple-device login one end the application outright rather
            // than changing state.
            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestGetRemainingTimeErrorConfirmed] Quit application.");
            StopApplication();
        }

        /// <summary>
        /// Uses to pass Go Room Disconnection State in VRMeetingAppFlowManager.
        /// </summary>
        private void GotoRoomDisconnectionState()
        {
            // Differs from the personal office routes: it sets IsErrorBackToLobby and leaves the
            // office and room-to-room flags untouched.
            VRMeetingAppFlowSupportingData.IsErrorBackToLobby = true;
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));
        }

        /// <summary>
        /// Should be called when need to go self personal office.
        /// Will go offlinehome state if there are issues to connecting to multiplayer server
        /// </summary>
        private void GoSelfPersonalOfficeWithOffline()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][GoSelfPersonalOfficeWithOffline][Enter]");
            // Resets both channels to idle and successful, so no earlier failure blocks later
            // success handlers from closing dialogs.
            isWebRequestReconnecting = false;
            isMultiplayerReconnecting = false;
            webRequestReconnectionResult = true;
            multiplayerReconnectionResult = true;

            // ResetGoToAssetScene runs even when the early return below is taken.
            ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.ResetGoToAssetScene();

            // When the user is already in their own office, no state change or disconnect is
            // requested.
            if (IsInSelfPersonalOffice())
            {
                Debug.Log("[VRMeetingErrorHandlingManager][GoSelfPersonalOfficeWithOffline][Leave] User is in self Home, no need to return Home again");
                return;
            }

            VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = false;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
            // IsBackToOfflineHome is what sets this route apart from GoSelfPersonalOffice, which
            // never touches it.
            VRMeetingAppFlowSupportingData.IsBackToOfflineHome = true;
            // The state change is raised before DisconnectToServer(true); GoSelfPersonalOffice
            // raises the same state without disconnecting.
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));

            // Goto self Personal Office.
            VRMeetingMultiplayerManager.instance.DisconnectToServer(true);
            Debug.Log("[VRMeetingErrorHandlingManager][GoSelfPersonalOfficeWithOffline][Leave]");
        }

        /// <summary>
        /// Goes to self personal office.
        /// </summary>
        public void GoSelfPersonalOffice()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][GoSelfPersonalOffice][Enter]");
            // Used here for full rooms and for multiple logins outside the office. It does not
            // check whether the user is already in their office, reset the reconnect flags or
            // disconnect; it only sets routing flags and requests RoomDisconnectionState.
            VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = false;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));

            Debug.Log("[VRMeetingErrorHandlingManager][GoSelfPersonalOffice][Leave]");
        }
        
        
        /// <summary>
        /// Triggers when Player received vfb account has no access right event.
        /// </summary>
        /// <param name="inEvent">in event.</param>
        private void OnVfbAccountHasNoAccessRightEvent(VfbAccountHasNoAccessRightEvent inEvent)
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnVfbAccountHasNoAccessRightEvent][Enter]");
            // No offline gate; the icon type is None, unlike the error-icon network dialogs, and
            // confirm only logs.
            VRMeetingDialogManager.instance.OpenDialog(DialogIdVfbAccountHasNoAccessRightDialog,
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "STRING_VFB_Invalid_Account_Title",
                "STRING_VFB_Invalid_Account_Msg",
                "STRING_MessageMenu_Btn_GotIt",
                "",
                OnVfbAccountHasNoAccessRightConfirmed,
                null,
                true,
                false, null,
                VRMeetingDialogManager.DialogIconType.None);
            Debug.Log("[VRMeetingErrorHandlingManager][OnVfbAccountHasNoAccessRightEvent][Leave]");
        }

        private void OnVfbAccountHasNoAccessRightConfirmed()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnVfbAccountHasNoAccessRightConfirmed]");
        }
        #endregion

        public void HandleGameFullAfterLeftRoom()
        {
                    // Delays the room-full notification through a coroutine owned by this
                    // MonoBehaviour, so deactivating or destroying its GameObject during the wait
                    // cancels the event.
                    StartCoroutine(MoveIntoRoom());
        }

        IEnumerator MoveIntoRoom()
        {
            // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the event is not raised
            // until time resumes.
            yield return new WaitForSeconds(1f);
            Debug.Log("[VRMeetingErrorHandlingManager]:[HandleGameFullAfterLeftRoom]:Show room full notification");
            EventBus.TriggerEvent(new MeetingRoomFullEvent());
        }

        private void OnConfirmGameFullDialog()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnConfirmGameFullDialog]");
            // The controller is passed by ref, so the dialog manager can reset this field; the
            // backdrop is hidden afterwards.
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref gameFullDialogController);
            BackdropUiManager.instance.HideBackdropUi();
        }

        /// <summary>
        /// Used to popup web request encounter error dialogue which can still handle error.
        /// </summary>
        private void ShowWebRequestEncounterErrorDialogue()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][ShowWebRequestEncounterErrorDialogue][Enter]");
            // Mirrors the failure branches of the rejoin handlers: warning toast, reconnecting
            // dialog closed, then reachability chooses between the not-reachable dialog and a
            // failed-to-connect dialog whose confirm goes to OnWebRequestEncounterErrorConfirmed.
            // No title or code suffix is added.
            EventBus.TriggerEvent(new NetworkMonitorShowWarningToastEvent(
                false,
                NetworkMonitorTarget.None));
            VRMeetingDialogManager.instance.CloseDialog(DialogIdReconnect);

            if (!DeviceInfoManager.instance.GetWifiIsInternetConnected())
            {
                Debug.Log("[VRMeetingErrorHandlingManager][ShowWebRequestEncounterErrorDialogue] Network not reachable. Popup internet not reachable dialog.");
                VRMeetingDialogManager.instance.OpenDialog(DialogIdInternetNotReachable,
                VRMeetingDialogManager.DialogPriority.Error,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "",
                "STRING_DownloadAssets_ConnectError",
                "STRING_MessageMenu_Btn_GotIt",
                "",
                OnInternetNotReachableConfirmed);
            }
            else
            {
                Debug.Log("[VRMeetingErrorHandlingManager][ShowWebRequestEncounterErrorDialogue] Network reachable. Close DialogIdInternetNotReachable dialog.");
                VRMeetingDialogManager.instance.CloseDialog(DialogIdInternetNotReachable);

                Debug.Log("[VRMeetingErrorHandlingManager][ShowWebRequestEncounterErrorDialogue] Network reachable. Popup web request failed dialog.");
                VRMeetingDialogManager.instance.OpenDialog(DialogIdFailedToConnect,
                                VRMeetingDialogManager.DialogPriority.Error,
                                VRMeetingDialogManager.DialogType.ViverseConfirm,
                                "",
                                "STRING_ErrorHandling_Network_Message_UnableToConnectToServer",
                                "STRING_MessageMenu_Btn_GotIt",
                                "",
                                OnWebRequestEncounterErrorConfirmed);
            }
            Debug.Log("[VRMeetingErrorHandlingManager][ShowWebRequestEncounterErrorDialogue][Leave]");
        }

        /// <summary>
        /// triggers the not reachable dialog.
        /// </summary>
        public void OnInternetNotReachableConfirmed()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnInternetNotReachableConfirmed]");
            isMultiplayerReconnecting = false;
            isWebRequestReconnecting = false;

            // Leaves the room unless the user is in their own office while online with internet.
            // Outside the office it always leaves; in the office, online, with internet, it stays;
            // in the office but connecting or without internet it still leaves, and
            // GoSelfPersonalOfficeWithOffline then returns early, so the effect is the leave-room
            // event and, in VR, the switch to offline mode.
            if (false == IsInSelfPersonalOffice() || (WebRequestManager.Mode.OnlineMode != ManagerComponent<WebRequestManager>.Instance.ServiceMode
                || false == DeviceInfoManager.instance.GetWifiIsInternetConnected()))
            {
                EventBus.TriggerEvent(
                    new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.NetworkNotReachable));

                if (!VRSystem.instance.IsNonVRMode)
                {
                    // As in the other confirm callbacks, offline mode is forced only outside
                    // non-VR mode.
                    ManagerComponent<WebRequestManager>.Instance.ServiceMode = WebRequestManager.Mode.OfflineMode;
                }

                GoSelfPersonalOfficeWithOffline();
            }
            else
            {
                Debug.Log("[VRMeetingErrorHandlingManager][OnInternetNotReachableConfirmed] " +
                    "Do not go to offline node because internet connected and not offline mode.");
            }
        }

        /// <summary>
        /// Raises the web request encounter error confirmed event.
        /// </summary>
        private void OnWebRequestEncounterErrorConfirmed()
        {
            Debug.Log("[VRMeetingErrorHandlingManager][OnWebRequestEncounterErrorConfirmed]");
            isMultiplayerReconnecting = false;
            isWebRequestReconnecting = false;

            // Treat confirm as rejoin failed.
            EventBus.TriggerEvent(
                new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.WebRequestDisconnect));

            // Re-raises WebRequestEncounterErrorEvent with triggeredByUi true; if
            // OnWebRequestEncounterErrorEvent receives it, that handler marks the web channel
            // failed but returns before opening any dialog.
            EventBus.TriggerEvent(new WebRequestEncounterErrorEvent(true));

            GoSelfPersonalOfficeWithOffline();
        }

        private bool IsInSelfPersonalOffice()
        {
            // True only when session data and its current room exist, the room is flagged as a
            // personal office, its customScene equals the join manager's
            // PersonalOfficeCustomScene, and SocialManager reports the room creator as the
            // signed-in account. Because && short-circuits, a null anywhere in the chain yields
            // false instead of throwing.
            if (null != VRMeetingDataManager.instance.SessionData &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene &&
                SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                return true;
            }
            return false;
        }
    }
}
