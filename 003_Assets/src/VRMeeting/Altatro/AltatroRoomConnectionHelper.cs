/*
 * Turns a failed room join or create result into a localized error dialog whose only button quits
 * the application. HandleJoinOrCreateRoomFailed maps the error code to a localization key and
 * passes it to OpenErrorMenu. OpenErrorMenu shows the key in two ways at once: it spawns a
 * world-space message board from the prefab manager, and it raises an OpenCommonMessageMenuEvent
 * built with UpdateText, which falls back to a default when no translation exists.
 * GotoNewLobbyLandingState takes a separate route: it clears the session and requests a return to
 * the login scene state.
 */
using UnityEngine;

using CommonComponent;
using VRMeeting.NewLobby;
using VRMeeting.Dialog;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.Altatro
{
    public class AltatroRoomConnectionHelper
    {
        /// <summary>
        /// Holds the board spawned by the latest OpenErrorMenu call; each call replaces it with a
        /// new instance.
        /// </summary>
        GameObject commonBoard;

        public void HandleJoinOrCreateRoomFailed(NetworkConnectionErrorCode errorCode)
        {
            // Success returns without any dialog, so callers can pass every connection result
            // through this method.
            if (errorCode != NetworkConnectionErrorCode.Success)
            {
                Debug.LogError("[AltatroRoomConnectionHelper][HandleJoinOrCreateRoomFailed] Can not join or create room, pop up dialog.");

                // Fallback key: any code without its own case below, for example one not listed in
                // the switch, keeps this generic message.
                string tempDialogMessageId = "STRING_ErrorHandling_Network_Exception";
                switch(errorCode)
                {
                    case NetworkConnectionErrorCode.DisconnectByClientTimeout:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_DisconnectByClientTimeout";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerTimeout:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_DisconnectByServerTimeout";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerUserLimit:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_DisconnectByServerUserLimit";
                        break;
                    case NetworkConnectionErrorCode.ExceptionOnConnect:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_ExceptionOnConnect";
                        break;
                    case NetworkConnectionErrorCode.DisconnectByServerLogic:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_DisconnectByServerLogic";
                        break;
                    // These four codes share the generic key, which is the same as the fallback
                    // value.
                    case NetworkConnectionErrorCode.Exception:
                    case NetworkConnectionErrorCode.DisconnectByServerReasonUnknown:
                    case NetworkConnectionErrorCode.CustomAuthenticationFailed:
                    case NetworkConnectionErrorCode.OperationNotAllowedInCurrentState:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_Exception";
                        break;
                    case NetworkConnectionErrorCode.InvalidAuthentication:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_InvalidAuthentication";
                        break;
                    case NetworkConnectionErrorCode.MaxCcuReached:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_MaxCcuReached";
                        break;
                    case NetworkConnectionErrorCode.InvalidRegion:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_InvalidRegion";
                        break;
                    case NetworkConnectionErrorCode.SecurityExceptionOnConnect:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_SecurityExceptionOnConnect";
                        break;
                    case NetworkConnectionErrorCode.InternalReceiveException:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_InternalReceiveException";
                        break;
                    case NetworkConnectionErrorCode.AuthenticationTicketExpired:
                        tempDialogMessageId = "STRING_ErrorHandling_Network_AuthenticationTicketExpired";
                        break;
                }
                OpenErrorMenu(tempDialogMessageId);
            }
        }

        /// <summary>
        /// Every call instantiates a new board, so two failures in a row produce two boards on
        /// screen.
        /// </summary>
        void OpenErrorMenu(string dialogMessageId)
        {
            Debug.Log("[AltatroRoomConnectionHelper][OpenErrorMenu]");

            // The prefab comes from the shared prefab manager, so that manager must be set up
            // before any error can be shown.
            GameObject tempPrefabBoard = VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard;
            commonBoard = GameObject.Instantiate(tempPrefabBoard);
            commonBoard.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
            commonBoard.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
            // The board is placed with the lobby menu position and rotation and scaled up fivefold
            // from its prefab size.
            commonBoard.transform.localScale = Vector3.one * 5f;

            var tempLobbyCommonDailogController = commonBoard.GetComponent<NewLobbyCommonDailogController>();
            // Content, the OnConfirmed handler and the follow-the-player setting are applied
            // inside the callback handed to Open, so they take effect when the controller invokes
            // it. dialogMessageId is passed as both the key and the default text.
            tempLobbyCommonDailogController.Open(() => {
                tempLobbyCommonDailogController.InitCommonDialog("", "", dialogMessageId, dialogMessageId, "STRING_BtnHint_Confirm", "Confirm", "", "", OnConfirmed, null);
                tempLobbyCommonDailogController.SetAlwaysMoveInFrontOfPlayer(true, 2f);
            });

            // The same key also goes out on the event bus. The title looks up an empty key and
            // falls back to an empty string, while the message falls back to the raw key. A cancel
            // key is passed even though the type is OnlyConfirm.
            CommonComponent.EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                // title
                title: UpdateText("", ""),
                // message
                message: UpdateText(dialogMessageId, dialogMessageId),
                // message Text Key
                messageKey: dialogMessageId,
                nowDlgType: CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                nowDlgGoal: CommonMessageDlgCanvasController.DlgGoal.None,
                // Dialog Type
                nowDialogOptionType: VRMeetingDialogManager.DialogType.Confirm,
                confirmButtonTextKey: "STRING_BtnHint_Confirm",
                cancelButtonTextKey: "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel",
                goalArgus: null
                ));
        }

        /// <summary>
        /// Returns the localized text for key, or defaultText when the lookup gives null or empty.
        /// For example, a key with no translation, passed as its own default, comes back unchanged.
        /// </summary>
        string UpdateText(string key, string defaultText)
        {
            var tempValue = SmartLocalization.LanguageManager.Instance.GetTextValue(key);
            if (string.IsNullOrEmpty(tempValue))
            {
                return defaultText;
            }
            else
            {
                return tempValue;
            }
        }

        /// <summary>
        /// Confirm handler for the error board: it closes the whole application rather than
        /// returning to the lobby.
        /// </summary>
        void OnConfirmed()
        {
            Debug.Log("[AltatroRoomConnectionHelper][OnConfirmed]");

            Application.Quit();
        }

        /// <summary>
        /// In non-VR mode the message menu is closed first. Then the session is cleared and the
        /// lobby-return flag is set, and only after that is the login scene state requested.
        /// </summary>
        void GotoNewLobbyLandingState()
        {
            if (VRSystem.instance.IsNonVRMode)
            {
                CommonComponent.EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            }

            VRMeetingDataManager.instance.SessionData.ClearSessionData();
            // Back to landing mode
            VRMeetingAppFlowSupportingData.IsErrorBackToLobby = true;
            // The error flag is written before this event is raised, so it is already set when the
            // state change is triggered.
            CommonComponent.EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.LoadUserLoginSceneState));
        }
    }
}
