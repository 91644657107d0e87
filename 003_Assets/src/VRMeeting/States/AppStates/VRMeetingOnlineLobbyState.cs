/*
 * Leaves the multiplayer lobby on entry and, once the player-left-lobby event arrives, moves on to
 * loading room resources. A disconnect with an error code opens a localized error dialog and also
 * raises a common message menu event. Confirming the dialog disconnects if still connected and,
 * when launched with the NewLobby argument, either re-raises the player-left-lobby event or
 * returns to the landing state. An exiting flag, set in ExitState and cleared in EnterState, makes
 * both transitions do nothing once the state has begun to exit, since the dialog callback can fire
 * later. Leaving the state mutes environment sound.
 */
using CommonComponent;
using SmartLocalization;
using ViLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRAvatar.AvatarData;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Utils;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingOnlineLobbyState : IState
    {
        /// <summary>
        /// Dialog callbacks can run after ExitState, so both transition methods check this flag and
        /// do nothing once exit has begun.
        /// </summary>
        private bool isStateExiting = false;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingOnlineLobbyState][EnterState][Enter]");
            isStateExiting = false;

            EventBus.StartListeningEvent<PlayerLeftLobbyEvent>(OnPlayerLeftLobby);
            EventBus.StartListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);

            // Subscribing before calling Leave means a player-left-lobby event raised during Leave
            // is still caught.
            VRMeetingMultiplayerManager.instance.Leave();

            Debug.Log("[VRMeetingOnlineLobbyState][EnterState][Leave]");
        }

        public override void ExitState()
        {
            Debug.Log("[VRMeetingOnlineLobbyState][ExitState][Enter]");
            isStateExiting = true;

            // Mutes environment sound only if it is not already muted.
            if (VRMeetingAudioMixerManager.instance.IsEnvironmentSoundMute() == false)
            {
                VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMute(true);
            }

            EventBus.StopListeningEvent<PlayerLeftLobbyEvent>(OnPlayerLeftLobby);
            EventBus.StopListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);

            Debug.Log("[VRMeetingOnlineLobbyState][ExitState][Leave]");
        }

        public override void UpdateState()
        {

        }

        private void OnPlayerLeftLobby(PlayerLeftLobbyEvent eventArg)
        {
            Debug.Log("[VRMeetingOnlineLobbyState][OnPlayerLeftLobby][Enter]");
            // This is also reached when OnConfirmed raises the event itself for a personal office
            // owned by the signed-in account.
            GotoLoadRoomResourceState();
            Debug.Log("[VRMeetingOnlineLobbyState][OnPlayerLeftLobby][Leave]");
        }

        private void GotoLoadRoomResourceState()
        {
            Debug.Log("[VRMeetingOnlineLobbyState][GotoLoadRoomResourceState][Enter]");
            if (isStateExiting)
            {
                Debug.LogError("[VRMeetingOnlineLobbyState][GotoLoadRoomResourceState] State is exiting, skip this action.");
                return;
            }
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.LoadRoomResourceState));
            Debug.Log("[VRMeetingOnlineLobbyState][GotoLoadRoomResourceState][Leave]");
        }

        private void OnDisconnectedToServer(VRMeeting.Events.Multiplayer.DisconnectedToServerEvent theEvent)
        {
            HandleDisconnectedToServer(theEvent.errorCode);
        }

        private void HandleDisconnectedToServer(NetworkConnectionErrorCode errorCode)
        {
            //Success is normal, and GameFull has other work to handle.
            if (errorCode != NetworkConnectionErrorCode.Success)
            {
                Debug.LogError("[VRMeetingOnlineLobbyState][HandleDisconnectedToServer] Disconnected to server, pop up dialog.");

                // Codes with no case of their own keep this generic key; for example,
                // DisconnectByClientTimeout is replaced by its own key and then shown.
                string dialogMessageId = "STRING_ErrorHandling_Network_Exception";
                switch (errorCode)
                {
                    case NetworkConnectionErrorCode.DisconnectByClientTimeout:
                        dialogMessageId = "STRING_ErrorHandling_Network_DisconnectByClientTimeout";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerTimeout:
                        dialogMessageId = "STRING_ErrorHandling_Network_DisconnectByServerTimeout";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerUserLimit:
                        dialogMessageId = "STRING_ErrorHandling_Network_DisconnectByServerUserLimit";
                        break;
                    case NetworkConnectionErrorCode.ExceptionOnConnect:
                        dialogMessageId = "STRING_ErrorHandling_Network_ExceptionOnConnect";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerLogic:
                        dialogMessageId = "STRING_ErrorHandling_Network_DisconnectByServerLogic";
                        break;
                    case NetworkConnectionErrorCode.InvalidAuthentication:
                        dialogMessageId = "STRING_ErrorHandling_Network_InvalidAuthentication";
                        break;
                    case NetworkConnectionErrorCode.MaxCcuReached:
                        dialogMessageId = "STRING_ErrorHandling_Network_MaxCcuReached";
                        break;
                    case NetworkConnectionErrorCode.InvalidRegion:
                        dialogMessageId = "STRING_ErrorHandling_Network_InvalidRegion";
                        break;
                    case NetworkConnectionErrorCode.SecurityExceptionOnConnect:
                        dialogMessageId = "STRING_ErrorHandling_Network_SecurityExceptionOnConnect";
                        break;
                    case NetworkConnectionErrorCode.InternalReceiveException:
                        dialogMessageId = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.AuthenticationTicketExpired:
                        dialogMessageId = "STRING_ErrorHandling_Network_AuthenticationTicketExpired";
                        break;
                    case NetworkConnectionErrorCode.Exception:
                    case NetworkConnectionErrorCode.DisconnectByServerReasonUnknown:
                    case NetworkConnectionErrorCode.CustomAuthenticationFailed:
                    case NetworkConnectionErrorCode.OperationNotAllowedInCurrentState:
                        dialogMessageId = "STRING_ErrorHandling_Network_Exception";
                        break;
                    // Returns before any dialog opens.
                    case NetworkConnectionErrorCode.Success:
                    case NetworkConnectionErrorCode.GameFull:
                        return;
                }               

                OpenErrorMenu(dialogMessageId);
            }
        }

        /// <summary>
        /// Shows the same message twice over: once through the dialog manager, whose confirm button
        /// runs OnConfirmed, and once as a common message menu event.
        /// </summary>
        private void OpenErrorMenu(string dialogMessageId)
        {
            VRMeetingDialogManager.instance.OpenDialog("FailedToConnectDialog",
                                            VRMeetingDialogManager.DialogPriority.Error,
                                            VRMeetingDialogManager.DialogType.ViverseConfirm,
                                            string.Empty,
                                            dialogMessageId,
                                            "STRING_MessageMenu_Btn_GotIt",
                                            string.Empty,
                                            OnConfirmed,
                                            null,
                                            true,
                                            false,
                                            null,
                                            VRMeetingDialogManager.DialogIconType.Error);

            // Texts for the event are resolved through UpdateText, so a key with no translation is
            // shown as the key itself and the empty title stays empty.
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                UpdateText(string.Empty, string.Empty),
                UpdateText(dialogMessageId, dialogMessageId),
                dialogMessageId,
                CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                CommonMessageDlgCanvasController.DlgGoal.None,
                VRMeetingDialogManager.DialogType.Confirm,
                "STRING_MessageMenu_Btn_GotIt",
                "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel",
                null
                ));

        }

        private void OnConfirmed()
        {
            // Disconnect is requested only while still connected, so a second confirm after the
            // connection is gone skips it.
            if (VRMeetingMultiplayerManager.instance.IsConnected())
            {
                VRMeetingMultiplayerManager.instance.DisconnectToServer(true);
                Debug.Log("[VRMeetingOnlineLobbyState][OnConfirmed] DisconnectToServer.");
            }
            // Without the NewLobby launch argument, confirming only disconnects and no state
            // change is requested.
            if (ExtendArgumentUtils.IsContainArgument(ExtendArgument.NewLobby))
            {
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    // A personal office created by the signed-in account is re-entered by raising
                    // player-left-lobby, which this state's handler turns into the room-resource
                    // loading state.
                    if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                    {
                        EventBus.TriggerEvent(new PlayerLeftLobbyEvent());
                        Debug.Log("[VRMeetingOnlineLobbyState][OnConfirmed] Force trigger PlayerLeftLobbyEvent and would enter LoadRoomResourceState.");
                    }
                    else
                    {
                        GotoNewLobbyLandingState();
                        Debug.Log("[VRMeetingOnlineLobbyState][OnConfirmed] GotoNewLobbyLandingState.");
                    }
                }
                else
                {
                    GotoNewLobbyLandingState();
                    Debug.Log("[VRMeetingOnlineLobbyState][OnConfirmed] GotoNewLobbyLandingState.");
                }
            }
        }

        private void GotoNewLobbyLandingState()
        {
            if (isStateExiting)
            {
                Debug.LogError("[VRMeetingOnlineLobbyState][GotoNewLobbyLandingState] State is exiting, skip this action.");
                return;
            }

            // In non-VR mode the common message menu opened by OpenErrorMenu is closed before
            // leaving.
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            }
            // Session data is cleared and the error-return flag is set before the landing state is
            // requested, so that state sees both.
            VRMeetingDataManager.instance.SessionData.ClearSessionData();
            VRMeetingAppFlowSupportingData.IsErrorBackToLobby = true;
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }

        /// <summary>
        /// Returns the localized text for the key, or the default when the lookup gives null or
        /// empty; for example, an untranslated key with itself as default yields the key.
        /// </summary>
        private string UpdateText(string key, string defaultText)
        {
            var result = LanguageManager.Instance.GetTextValue(key);

            if (string.IsNullOrEmpty(result))
            {
                return defaultText;
            }
            else
            {
                return result;
            }
        }
    }
}
