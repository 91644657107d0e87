/*
 * Runs the app's multiplayer server connection step. On entry it shows the server-connection page
 * and subscribes to connection, lobby, room-list and confirm-menu events. It then sets the app and
 * voice ids for the chosen server and asks the multiplayer manager to join a lobby. Results arrive
 * later as events. A failed connect or disconnect opens an error dialog whose confirm can lead
 * back to the new-lobby landing state, and a room-list update moves on to the online lobby.
 * ExitState removes the same five handlers and sets isStateExiting, so events that arrive late
 * cannot request another state change.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Assets;
using VRMeeting.Audio;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.HDMI;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.NoneVR.UICanvas;
using CommonComponent;
using System;
using VRMeeting.GettingStart;
using Newtonsoft.Json;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// A state object driven through the IState overrides EnterState, UpdateState and ExitState.
    /// All progress after EnterState comes from the event handlers it registers.
    /// </summary>
    public class VRMeetingServerConnectionState : IState
    {
        /// <summary>
        /// Destroyed by DestroyCommonBoard when it is not null. Unity's overloaded null check also
        /// treats an already destroyed object as null.
        /// </summary>
        private GameObject commonBoard;
        /// <summary>
        /// Set false on entry and true on exit. Both Goto methods check it, so an event delivered
        /// after ExitState cannot request a state change.
        /// </summary>
        private bool isStateExiting;

        public override void EnterState()
        {
            // Must be reset here, because a previous ExitState left it true, and every transition
            // would then be skipped.
            isStateExiting = false;
            
            // The page shown here is taken down by the UIPageOutEvent in GotoOnlineLobbyState.
            EventBus.TriggerEvent(new UIPageInEvent("FTUE_ServerConnection"));
            // Each subscription must be matched by a StopListeningEvent with the same method in
            // ExitState; otherwise the handler stays registered after the state ends.
            EventBus.StartListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);
            EventBus.StartListeningEvent<ConnectedToServerEvent>(OnConnectedToServerStatus);
            EventBus.StartListeningEvent<PlayerJoinedLobbyEvent>(OnPlayerJoinedLobby);
            EventBus.StartListeningEvent<RoomListUpdateEvent>(OnRoomListUpdate);
            EventBus.StartListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);

            VRMeetingMultiplayerManager.instance.SetNetworkType(NetworkType.Internet);
            // Passes the field, which starts as true. While it is true, OnPlayerJoinedLobby
            // returns early and OnRoomListUpdate makes the move to the online lobby.
            VRMeetingMultiplayerManager.instance.SetJoinNativeLobby(checkRoomFullBeforeJoinRoom);
            // The server choice has three outcomes: the local server, the official server (chosen
            // by config file, SKU, then area), or no selection, which shows an error without
            // trying to connect.
            if (VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.CurrentMultiplayerServer == MultiplayerServer.LocalYellowZoneServer)
            {
                // The local server uses an explicit address with port 5055 and false as the last
                // option, like the config-file branch for non-China ids.
                VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(ServerId.SERVER_ID_Local, "10.112.12.55", 5055, false));
            }
            else if (VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.CurrentMultiplayerServer == MultiplayerServer.OfficialServer)
            {
                Debug.Log($"[{nameof(VRMeetingServerConnectionState)}][{nameof(EnterState)}] Current file server: {VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.area}");
                Debug.Log($"[{nameof(VRMeetingServerConnectionState)}][{nameof(EnterState)}] IsChinaSku: {Version.IsChinaSku}");
                // The app and voice ids are reassigned before any JoinLobby call below, so the
                // connection uses the ids for this SKU. The China SKU takes both values from the
                // multiplayer manager's fields through DecryptString.
                if (Version.IsChinaSku)
                {
                    NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.dippakrowtenanihc));
                    NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.dippaeciovanihc));
                }
                else
                {
                    // The license ids are stored in the fields first and then passed through
                    // DecryptString, the same way as the China SKU values.
                    photonAppId =ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.appId;
                    photonVoiceAppId =ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.voiceAppId;
                    NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(photonAppId));
                    NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(photonVoiceAppId));
                }

                // A server id from the config file takes precedence over both the SKU check and
                // the file room's area code.
                if (VRMeetingMultiplayerManager.instance.ServerIdFromConfigFile != ServerId.SERVER_ID_UNKNOW)
                {
                    Debug.Log($"[{nameof(VRMeetingServerConnectionState)}][{nameof(EnterState)}] Connect to server accroding to config file.");
                    // A China id from the config still connects to NetworkManager's China address
                    // on port 5055, ignoring the config's address and port.
                    if (VRMeetingMultiplayerManager.instance.ServerIdFromConfigFile ==
                        ServerId.SERVER_ID_China)
                    {
                        VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(ServerId.SERVER_ID_China,
                            NetworkManager.instance.ChinaServerAddress, 5055));
                    }
                    else
                    {
                        // Any other config id uses the config's address and port, with false as
                        // the fourth option.
                        VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(
                            VRMeetingMultiplayerManager.instance.ServerIdFromConfigFile,
                            VRMeetingMultiplayerManager.instance.ServerAddressFromConfigFile,
                            VRMeetingMultiplayerManager.instance.ServerPortFromConfigFile, false));
                    }
                }
                else
                {
                    // With no config override, the China SKU always connects to the China server,
                    // whatever the area code says.
                    if (Version.IsChinaSku)
                    {
                        Debug.Log(
                            $"[{nameof(VRMeetingServerConnectionState)}][{nameof(EnterState)}] China server address: {NetworkManager.instance.ChinaServerAddress.GetHideString(3)}");
                        VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(ServerId.SERVER_ID_China,
                            NetworkManager.instance.ChinaServerAddress, 5055));
                    }
                    else
                    {
                        // Maps the file room's area code to a server id. Apart from China, each
                        // case passes an empty address and only the ServerId with port 5055. For
                        // example, "ap02" joins SERVER_ID_Asia.
                        switch (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.area)
                        {
                            // 美国
                            case "us01":
                                VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(
                                    ServerId.SERVER_ID_USA_West, "", 5055));
                                break;
                            // 日本
                            case "ap01":
                                VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(
                                    ServerId.SERVER_ID_Japan, "", 5055));
                                break;
                            // 亚洲
                            case "ap02":
                                VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(ServerId.SERVER_ID_Asia,
                                    "", 5055));
                                break;
                            // 欧洲
                            case "eu01":
                                VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(
                                    ServerId.SERVER_ID_Europe, "", 5055));
                                break;
                            // 中国
                            case "cn01":
                                Debug.Log(
                                    $"[{nameof(VRMeetingServerConnectionState)}][{nameof(EnterState)}] China server address: {NetworkManager.instance.ChinaServerAddress.GetHideString(3)}");
                                VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(
                                    ServerId.SERVER_ID_China, NetworkManager.instance.ChinaServerAddress, 5055));
                                break;
                            // An unlisted area code falls back to SERVER_ID_USA_West. So does a
                            // null code, because a string switch with no null case goes to
                            // default.
                            default:
                                VRMeetingMultiplayerManager.instance.JoinLobby(new ConnectOptions(
                                    ServerId.SERVER_ID_USA_West, "", 5055));
                                break;
                        }
                    }
                }
            }
            else
            {
                // No lobby join is attempted on this path. The error dialog opens straight away,
                // and the state waits for its confirm.
                Debug.LogWarning($"[{nameof(VRMeetingServerConnectionState)}][{nameof(EnterState)}] Multiplayer server is not selected.");
                List <VRMeetingDialogManager.CommonMessageAdditionString> 
                    additionnStringList = new List<VRMeetingDialogManager.CommonMessageAdditionString>();
                // The code is zero-padded to five digits and placed in "({0})". For example, an
                // enum value of 42 would show as "(00042)".
                additionnStringList.Add(DialogUtils.GenerateCommonAdditionText("({0})",new string[]{
                    ((int)NetworkConnectionErrorCode.Exception).ToString("D5")
                }, new bool[] { false }));
                // The dialog's confirm button calls OnConfirmed, which may move to the landing
                // state.
                OpenViverseOmniErrorMenu("STRING_ErrorHandling_Network_Exception",additionnStringList.ToArray());
            }
        }

        public override void ExitState()
        {
            // Set before teardown, so any handler that runs during DestroyCommonBoard or before
            // unsubscription sees the state as exiting.
            isStateExiting = true;
            DestroyCommonBoard();

            // Removes the same five handlers that EnterState added.
            EventBus.StopListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);
            EventBus.StopListeningEvent<ConnectedToServerEvent>(OnConnectedToServerStatus);
            EventBus.StopListeningEvent<PlayerJoinedLobbyEvent>(OnPlayerJoinedLobby);
            EventBus.StopListeningEvent<RoomListUpdateEvent>(OnRoomListUpdate);
            EventBus.StopListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
        }

        /// <summary>
        /// Nothing is polled here; every step of this state is driven by events.
        /// </summary>
        public override void UpdateState()
        {
        }

        private void GotoOnlineLobbyState()
        {
            // Guards against a late lobby or room-list event trying to leave a state that is
            // already leaving.
            if (isStateExiting)
            {
                Debug.LogError($"[{nameof(VRMeetingServerConnectionState)}][{nameof(GotoOnlineLobbyState)}] State is exiting, skip this action.");
                return;
            }

            // The state change is requested before the connection page is taken out.
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.OnlineLobbyState));
            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_ServerConnection"));
        }

        private void GotoNewLobbyLandingState()
        {
            if (isStateExiting)
            {
                Debug.LogError($"[{nameof(VRMeetingServerConnectionState)}][{nameof(GotoNewLobbyLandingState)}] State is exiting, skip this action.");
                // Same exit guard as GotoOnlineLobbyState.
                return;
            }
            // 清场
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            }
            // Clears the session data that EnterState read to choose a server, and flags that the
            // landing state is reached by an error return.
            VRMeetingDataManager.instance.SessionData.ClearSessionData();
            VRMeetingAppFlowSupportingData.IsErrorBackToLobby = true;
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.NewLobbyLandingState));
        }

        /// <summary>
        /// Handles the disconnect event with the same error mapping as OnConnectedToServerStatus.
        /// </summary>
        private void OnDisconnectedToServer(DisconnectedToServerEvent eventArg)
        {
            // A Success code opens no dialog, so a normal disconnect passes silently.
            if (eventArg.errorCode != NetworkConnectionErrorCode.Success)
            {
                Debug.LogError($"[{nameof(VRMeetingServerConnectionState)}][{nameof(OnDisconnectedToServer)}] Can not connect to multiplayer server, pop up dialog.");
                // The default key. Only DisconnectByServerUserLimit and MaxCcuReached select their
                // own keys, and any code not listed keeps this default.
                string message = "STRING_ErrorHandling_Network_InternalReceiveException";

                switch (eventArg.errorCode)
                {
                    case NetworkConnectionErrorCode.DisconnectByClientTimeout:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerTimeout:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerUserLimit:
                        message = "STRING_ErrorHandling_Network_DisconnectByServerUserLimit";
                        break;
                    case NetworkConnectionErrorCode.ExceptionOnConnect:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerLogic:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.Exception:
                    case NetworkConnectionErrorCode.DisconnectByServerReasonUnknown:
                    case NetworkConnectionErrorCode.CustomAuthenticationFailed:
                    case NetworkConnectionErrorCode.OperationNotAllowedInCurrentState:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.InvalidAuthentication:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.MaxCcuReached:
                        message = "STRING_ErrorHandling_Network_MaxCcuReached";
                        break;
                    case NetworkConnectionErrorCode.InvalidRegion:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.SecurityExceptionOnConnect:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.InternalReceiveException:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.AuthenticationTicketExpired:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                }
                // Appends the raw error code, padded to five digits, to the dialog text.
                List<VRMeetingDialogManager.CommonMessageAdditionString>  additionnStringList = new List<VRMeetingDialogManager.CommonMessageAdditionString>();
                additionnStringList.Add(DialogUtils.GenerateCommonAdditionText("({0})",new string[]{
                    ((int)eventArg.errorCode).ToString("D5")
                }, new bool[] { false }));
                OpenViverseOmniErrorMenu(message,additionnStringList.ToArray());
            }
        }

        /// <summary>
        /// Uses the same mapping as OnDisconnectedToServer, so a change to one switch has to be
        /// made in the other as well.
        /// </summary>
        private void OnConnectedToServerStatus(ConnectedToServerEvent eventArg)
        {
            if (eventArg.result != NetworkConnectionErrorCode.Success)
            {
                Debug.LogError($"[{nameof(VRMeetingServerConnectionState)}][{nameof(OnConnectedToServerStatus)}] Can not connect to multiplayer server, pop up dialog.");
                string message = "STRING_ErrorHandling_Network_InternalReceiveException";

                switch (eventArg.result)
                {
                    case NetworkConnectionErrorCode.DisconnectByClientTimeout:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerTimeout:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerUserLimit:
                        message = "STRING_ErrorHandling_Network_DisconnectByServerUserLimit";
                        break;
                    case NetworkConnectionErrorCode.ExceptionOnConnect:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerLogic:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.Exception:
                    case NetworkConnectionErrorCode.DisconnectByServerReasonUnknown:
                    case NetworkConnectionErrorCode.CustomAuthenticationFailed:
                    case NetworkConnectionErrorCode.OperationNotAllowedInCurrentState:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.InvalidAuthentication:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.MaxCcuReached:
                        message = "STRING_ErrorHandling_Network_MaxCcuReached";
                        break;
                    case NetworkConnectionErrorCode.InvalidRegion:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.SecurityExceptionOnConnect:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.InternalReceiveException:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.AuthenticationTicketExpired:
                        message = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                }
                List<VRMeetingDialogManager.CommonMessageAdditionString>  additionnStringList = new List<VRMeetingDialogManager.CommonMessageAdditionString>();
                additionnStringList.Add(DialogUtils.GenerateCommonAdditionText("({0})",new string[]{
                    ((int)eventArg.result).ToString("D5")
                }, new bool[] { false }));
                OpenViverseOmniErrorMenu(message,additionnStringList.ToArray());
            }
        }

        private void OnPlayerJoinedLobby(PlayerJoinedLobbyEvent eventArg)
        {
            // Raised on every lobby join, including when the move to the online lobby is left to
            // OnRoomListUpdate.
            EventBus.TriggerEvent(new FTUEFinishEvent());
            
            // While the flag is true, the room-list update makes the transition, so leaving here
            // as well would request the state change twice.
            if (checkRoomFullBeforeJoinRoom == true)
            {
                return;
            }
            GotoOnlineLobbyState();
        }

        /// <summary>
        /// Builds the room name from RoomId, "_", the login server location, the file room token
        /// and "_v2". There is no separator before the token. For example, "R1", "US" and "abc"
        /// give "R1_USabc_v2".
        /// </summary>
        private void OnRoomListUpdate(RoomListUpdateEvent eventArg)
        {
            string roomName = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId + "_" +
                              ManagerComponent<WebRequestManager>.Instance.GetCurrentSelectedLoginServerLocation().ToString();
           
            roomName += VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            roomName += "_v2";
            int maxUsers = 0;
            int currentUsers = 0;

            // A false return is logged as room not found.
            if (VRMeetingMultiplayerManager.instance.GetRoomUserNumbers(roomName, out maxUsers, out currentUsers))
            {
                Debug.LogFormat("[{0}][{1}] Check user number of room {2} (current {3} / max {4}) ",
                    nameof(VRMeetingServerConnectionState), nameof(OnRoomListUpdate), roomName.GetHideString(3),
                    currentUsers, maxUsers);
                // Every branch below calls GotoOnlineLobbyState; the user counts only decide which
                // log line is written.
                if (maxUsers > currentUsers)
                {
                    Debug.Log("[VRMeetingServerConnectionState][OnRoomListUpdate] GotoOnlineLobbyState");
                    GotoOnlineLobbyState();
                }
                else
                {
                    Debug.LogErrorFormat($"[{nameof(VRMeetingServerConnectionState)}][{nameof(OnRoomListUpdate)}] currentUsers > maxUsers");
                    GotoOnlineLobbyState();
                }
            }
            else
            {
                Debug.LogError(
                    "[VRMeetingServerConnectionState][OnRoomListUpdate] Room not found. Continue to create room.");
                GotoOnlineLobbyState();
            }
        }

        /// <summary>
        /// Shows the error in two ways: a dialog whose confirm calls OnConfirmed, and a common
        /// message menu event with only a confirm button.
        /// </summary>
        private void OpenErrorMenu(string dialogMessageId)
        {
            Debug.Log($"[VRMeetingServerConnectionState][OpenErrorMenu] MessageID:{dialogMessageId}");
            VRMeetingDialogManager.instance.OpenDialog("FailedToConnectDialog",
                VRMeetingDialogManager.DialogPriority.Error, VRMeetingDialogManager.DialogType.ViverseConfirm, "",
                dialogMessageId, "STRING_MessageMenu_Btn_GotIt", "", OnConfirmed, null, true, false, null, VRMeetingDialogManager.DialogIconType.Error,null,null);
            
            // The title is looked up from an empty key with an empty fallback. The message falls
            // back to the key itself when no localized text exists.
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(UpdateText(""
                    , ""),
                UpdateText(dialogMessageId,dialogMessageId), dialogMessageId,
                CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                CommonMessageDlgCanvasController.DlgGoal.None
                , VRMeetingDialogManager.DialogType.Confirm, "STRING_MessageMenu_Btn_GotIt",
                "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel", null));
        }
        
        /// <summary>
        /// Returns the localized text for the key, or defaultText when the lookup gives null or an
        /// empty string.
        /// </summary>
        private string UpdateText(string key, string defaultText)
        {
            string value = SmartLocalization.LanguageManager.Instance.GetTextValue(key);
            if (string.IsNullOrEmpty(value))
            {
                return defaultText;
            }

            return value;
        }

        /// <summary>
        /// Initialized to true and passed to SetJoinNativeLobby in EnterState. It decides whether
        /// OnPlayerJoinedLobby or OnRoomListUpdate makes the transition.
        /// </summary>
        private bool checkRoomFullBeforeJoinRoom = true;

        /// <summary>
        /// Closes the common message menu before moving on, so the menu is gone before
        /// GotoNewLobbyLandingState runs.
        /// </summary>
        private void OnReceiveCommonConfirmMenuClicked(CommonConfirmMenuClickedEvent nowEvent)
        {
            Debug.Log($"[{nameof(VRMeetingServerConnectionState)}][{nameof(OnReceiveCommonConfirmMenuClicked)}]");
            EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            GotoNewLobbyLandingState();
        }

        /// <summary>
        /// Cleared to empty by DestroyCommonBoard.
        /// </summary>
        private string lastErrorMsgId = "";

        /// <summary>
        /// The confirm callback for every error dialog opened by this state.
        /// </summary>
        private void OnConfirmed()
        {
            Debug.Log($"[{nameof(VRMeetingServerConnectionState)}][{nameof(OnConfirmed)}]");

            // Disconnects only when a connection exists, passing true to DisconnectToServer.
            if (VRMeetingMultiplayerManager.instance.IsConnected())
            {
                VRMeetingMultiplayerManager.instance.DisconnectToServer(true);
            }

            // The move to the landing state happens only when the NewLobby extended argument is
            // present. Otherwise the callback ends after the optional disconnect.
            if (ExtendArgumentUtils.IsContainArgument(ExtendArgument.NewLobby))
            {
                // Destroys the board before leaving. GotoNewLobbyLandingState sets
                // IsErrorBackToLobby again, and its exit guard can still skip the state change.
                DestroyCommonBoard();
                VRMeetingAppFlowSupportingData.IsErrorBackToLobby = true;
                GotoNewLobbyLandingState();
            }
        }

        /// <summary>
        /// Called from ExitState and OnConfirmed. It resets lastErrorMsgId and destroys the board
        /// only when it is set.
        /// </summary>
        private void DestroyCommonBoard()
        {
            lastErrorMsgId = "";
            if (commonBoard != null)
            {
                UnityEngine.Object.Destroy(commonBoard);
            }
        }

        /// <summary>
        /// Filled from the license data in EnterState's non-China branch before being passed
        /// through DecryptString.
        /// </summary>
        private string photonAppId = "", photonVoiceAppId = "";

        /// <summary>
        /// Picks one of two error dialogs by checking internet reachability, and both confirm
        /// through OnConfirmed. Only the second dialog receives additionStrings, so the error code
        /// is shown only when the network is reachable.
        /// </summary>
        private void OpenViverseOmniErrorMenu(string dialogMessageId,
            VRMeetingDialogManager.CommonMessageAdditionString[] additionStrings = null)
        {
            // With no internet, the connection error is replaced by a generic connect-error
            // message, and the given message id is not used.
            if (!DeviceInfoManager.instance.GetWifiIsInternetConnected())
            {
                Debug.Log("[VRMeetingServerConnectionState][OpenViverseOmniErrorMenu] Network not reachable. Popup internet not reachable dialog.");
                VRMeetingDialogManager.instance.OpenDialog("InternetNotReachableDialog",
                    VRMeetingDialogManager.DialogPriority.Error, VRMeetingDialogManager.DialogType.ViverseConfirm,
                    "",
                    "STRING_DownloadAssets_ConnectError", "STRING_MessageMenu_Btn_GotIt",
                    "", OnConfirmed, null, true,
                    false, null, VRMeetingDialogManager.DialogIconType.Error);
            }
            else
            {
                Debug.Log("[VRMeetingServerConnectionState][OpenViverseOmniErrorMenu] Network reachable. Popup disconnected dialog.");
                // With internet available, shows the mapped message key together with the padded
                // error code.
                VRMeetingDialogManager.instance.OpenDialog("FailedToConnectDialog",
                    VRMeetingDialogManager.DialogPriority.Error, VRMeetingDialogManager.DialogType.ViverseConfirm,
                    "",
                    dialogMessageId, "STRING_MessageMenu_Btn_GotIt",
                    "", OnConfirmed, null, true,
                    false, null, VRMeetingDialogManager.DialogIconType.Error, null,additionStrings);
            }
        }
    }
}
