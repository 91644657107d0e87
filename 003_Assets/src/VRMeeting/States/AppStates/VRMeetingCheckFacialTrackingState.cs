/*
 * Decides at start-up whether to turn on eye and lip tracking, and if so takes the user through it
 * before moving to the lobby landing state. EnterState sends most cases straight to GotoNextState:
 * every headset other than VivePro or VivePro2, PC and non-VR modes, and VivePro users whose saved
 * facialTracking setting is off. Otherwise ShowDialog asks for consent. Cancel turns the setting
 * off, saves it and moves on. Confirm starts SRanipal, and a coroutine then waits for both
 * frameworks to leave STOP before showing a success or failure dialog. Each dialog is a 3D menu
 * held in a field and is paired with an OpenCommonMessageMenu event. Each close path raises
 * CloseCommonMessageMenu and destroys the menu, then either advances or stops the app.
 */
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.AvatarControl;
using VRMeeting.Dialog;
using VRMeeting.Menu;
using VRMeeting.NewLobby;
using VRMeeting.UI;
using CommonComponent;
using VRMeeting.Events.VRMeetingUIEvents.Menu;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingCheckFacialTrackingState : IState
    {
        /// <summary>
        /// Consent prompt board, created on first use in ShowDialog and destroyed by OnConfirmed or
        /// OnCanceled; a null check decides whether a fresh prefab is instantiated.
        /// </summary>
        private NewLobbyCommonDailogController commonDailogController = null;

        /// <summary>
        /// Result menu for the status dialog. ShowSucceedDialog creates it from the confirm-only
        /// prefab and ShowFailedDialog from the confirm-or-cancel prefab; one confirm leads to only
        /// one of them.
        /// </summary>
        private SRanipalConfirmMessageMenuController sranipalResultConfirmMenuController;

        /// <summary>
        /// 這是FacialTracking的檢查型態
        /// 只有Vivepro跟Vivepro2有實際的FacialTracking作用
        /// 會檢查Data裡面的選項 再用VRMeetingSRanipalInitializer來開啟SRanipal
        /// 如果不支援就會直接進入下一個狀態
        /// </summary>
        public override void EnterState()
        {
            // PC and non-VR mobile modes are tested first and leave for the lobby without reading
            // VRSystem or the saved settings.
            if (NoneVRPlayerUtils.IsPcMode() || NoneVRPlayerUtils.IsNonVrMobileMode())
            {
                Debug.Log("[VRMeetingCheckFacialTrackingState::EnterState] IsPcMode or IsNonVrMobileMode. Skip enabling facial tracking.");
                GotoNextState();
            }
            else if (VRSystem.instance.IsNonVRMode)
            {
                Debug.Log("[VRMeetingCheckFacialTrackingState::EnterState] IsNonVRMode. Skip enabling facial tracking.");
                GotoNextState();
            }
            else if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro2)
            {
                Debug.Log("[VRMeetingCheckFacialTrackingState::EnterState] Using VivePro or VivePro2. Check flag in personal saved data.");
                // The saved facialTracking flag gates the consent prompt. OnCanceled writes it to
                // false and saves it, so a user who declined once takes the else branch on later
                // entries.
                if (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.facialTracking)
                {
                    ShowDialog();
                }
                else
                {
                    Debug.Log("[VRMeetingCheckFacialTrackingState::EnterState] Settings of facial tracking is false. Skip enabling facial tracking.");
                    GotoNextState();
                }
            }
            else if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise || 
                     VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15 ||
                     VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra)
            {
                Debug.Log("[VRMeetingCheckFacialTrackingState::EnterState] Not WaveXR platform. Skip enabling facial tracking.");
                GotoNextState();
            }
            else
            {
                Debug.Log("[VRMeetingCheckFacialTrackingState::EnterState] Not VivePro nor Vivepro2. Skip enabling facial tracking.");
                GotoNextState();
            }
        }

        public override void ExitState()
        {

        }

        public override void UpdateState()
        {

        }

        /// <summary>
        /// Every exit that keeps the app running ends here, whether from EnterState, OnCanceled or
        /// OnResultConfirmed, so changing the follow-on state only needs this call changed.
        /// </summary>
        private void GotoNextState()
        {
            Debug.Log("[VRMeetingCheckFacialTrackingState::GotoNextState]");
            EventBus.TriggerEvent(new Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }

        /// <summary>
        /// Runs as the coroutine started by OnConfirmed after StartSRanipal, so the dialog reflects
        /// the frameworks after start-up rather than before it.
        /// </summary>
        private IEnumerator ShowSRanipalResultDialog()
        {
            Debug.Log("[VRMeetingCheckFacialTrackingState::ShowSRanipalResultDialog]");
            var eyeStatus = VRMeetingSRanipalInitializer.instance.GetEyeTrackingStatus();
            var lipStatus = VRMeetingSRanipalInitializer.instance.GetLipTrackingStatus();
            // Re-reads both statuses once per resumed frame while either one is still STOP. There
            // is no time limit, so the dialog waits as long as a status stays STOP.
            while (eyeStatus == SRanipal_Eye_Framework.FrameworkStatus.STOP || lipStatus == SRanipal_Lip_Framework.FrameworkStatus.STOP)
            {
                eyeStatus = VRMeetingSRanipalInitializer.instance.GetEyeTrackingStatus();
                lipStatus = VRMeetingSRanipalInitializer.instance.GetLipTrackingStatus();
                yield return null;
            }
            Debug.Log("[VRMeetingCheckFacialTrackingState::ShowSRanipalResultDialog] Eye tracking status: " + eyeStatus.ToString());
            Debug.Log("[VRMeetingCheckFacialTrackingState::ShowSRanipalResultDialog] Lip tracking status: " + lipStatus.ToString());
            // Success needs both statuses to be WORKING. For example, eye WORKING together with
            // lip in any state other than STOP or WORKING leads to the failure dialog.
            if (eyeStatus == SRanipal_Eye_Framework.FrameworkStatus.WORKING && lipStatus == SRanipal_Lip_Framework.FrameworkStatus.WORKING)
            {
                ShowSucceedDialog();
            }
            else
            {
                ShowFailedDialog();
            }
        }

        /// <summary>
        /// Builds the result menu with a continue button only. OnResultConfirmed is the sole
        /// callback, so from here the user can only advance.
        /// </summary>
        private void ShowSucceedDialog()
        {
            Debug.Log("[VRMeetingCheckFacialTrackingState::ShowSucceedDialog]");
            // Reuses the menu if the field still holds one; otherwise it instantiates the
            // confirm-only prefab.
            if (sranipalResultConfirmMenuController == null)
            {
                var sranipalResultConfirmMenuObj = GameObject.Instantiate(VRMeetingPrefabManager.instance.InitPrefab.MenuPrefabsCategory.sranipalConfirmMessageMenuPrefab);
                sranipalResultConfirmMenuController = sranipalResultConfirmMenuObj.GetComponent<SRanipalConfirmMessageMenuController>();
            }
            string titleKey = "STRING_MessageMenu_Title_SRanipalStatus";
            string contentKey = "STRING_MessageMenu_Message_SRanipalStatus_Succeed";
            string confirmBtnKey = "STRING_MessageMenu_Btn_Continue";
            string eyeTrackingLabelKey = "STRING_MessageMenu_SRanipalStatue_EyeTracking";
            string lipTrackingLabelKey = "STRING_MessageMenu_SRanipalStatue_LipTracking";
            string workingKey = "STRING_MessageMenu_SRanipalStatus_Working";
            string failedKey = "STRING_MessageMenu_SRanipalStatus_Failed";
            string notDetectedKey = "STRING_MessageMenu_SRanipalStatus_NotDetected";
            sranipalResultConfirmMenuController.SetTitle(titleKey);
            sranipalResultConfirmMenuController.SetMessage(contentKey);
            sranipalResultConfirmMenuController.SetConfirmButtonText(confirmBtnKey);
            sranipalResultConfirmMenuController.SetEyeLabelText(eyeTrackingLabelKey);
            sranipalResultConfirmMenuController.SetLipLabelText(lipTrackingLabelKey);
            // The working, failed and not-detected keys are handed to the menu together; choosing
            // among them is left to SRanipalConfirmMessageMenuController.
            sranipalResultConfirmMenuController.SetTrackingResultText(workingKey, failedKey, notDetectedKey);
            object eventdata = null;
            // These strings feed only the OpenCommonMessageMenu event below. UpdateText falls back
            // to the English label when the key has no localized text, which gives "Eye tracking -
            // ".
            string eyeTrackingMsg = UpdateText(eyeTrackingLabelKey, "Eye tracking") + " - ";
            string lipTrackingMsg = UpdateText(lipTrackingLabelKey, "Lip tracking") + " - ";
            string closeDialogMessageStr = "";
            sranipalResultConfirmMenuController.SetConfirmedCallback(OnResultConfirmed);
            // The menu is set to stay in front of the player without following, and the front-menu
            // manager repositions it after a 2.5 delay; both are arranged before Open is called.
            sranipalResultConfirmMenuController.SetAlwaysMoveInFrontOfPlayer(true);
            sranipalResultConfirmMenuController.AlwaysFollowUser(false, Vector3.zero);
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(sranipalResultConfirmMenuController.transform, 2.5f);
            sranipalResultConfirmMenuController.Open(null);
            // With both fallbacks used this becomes "Eye tracking - <br>Lip tracking - ", which is
            // passed as the default text of the event message.
            closeDialogMessageStr = eyeTrackingMsg + "<br>" + lipTrackingMsg;
            // Raises a confirm-only message event with the same title, so OpenCommonMessageMenu
            // listeners show a matching message next to the 3D menu. OnResultConfirmed closes it
            // with CloseCommonMessageMenu.
            EventBus.TriggerEvent(CommonComponent.Events.EventName.OpenCommonMessageMenu,
                                                new Events.UI.OpenCommonMessageMenuEvent(
                                                    UpdateText(titleKey, "Title"),
                                                    UpdateText("", closeDialogMessageStr),
                                                    "STRING_MessageMenu_Message_InitSRanipal",
                                                    CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                                                    CommonMessageDlgCanvasController.DlgGoal.None,
                                                    VRMeetingDialogManager.DialogType.Confirm,
                                                    confirmBtnKey,
                                                    "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel",
                                                    eventdata));

        }

        /// <summary>
        /// Confirm callback shared by both result dialogs. It closes the paired message menu, then
        /// closes and destroys the 3D menu. It advances to the lobby landing state whether or not
        /// tracking is working.
        /// </summary>
        private void OnResultConfirmed()
        {
            Debug.LogError("[VRMeetingCheckFacialTrackingState::ShowSucceedDialog]");
            if (sranipalResultConfirmMenuController != null)
            {
                EventBus.TriggerEvent(CommonComponent.Events.EventName.CloseCommonMessageMenu, new Events.UI.CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                sranipalResultConfirmMenuController.Close(null);
                GameObject.Destroy(sranipalResultConfirmMenuController.gameObject);
            }

            GotoNextState();
        }

        /// <summary>
        /// Cancel callback, wired only by ShowFailedDialog. It tears the dialogs down the same way
        /// as OnResultConfirmed, but stops the application instead of changing state.
        /// </summary>
        private void OnResultRejected()
        {
            if (sranipalResultConfirmMenuController != null)
            {
                EventBus.TriggerEvent(CommonComponent.Events.EventName.CloseCommonMessageMenu, new Events.UI.CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                sranipalResultConfirmMenuController.Close(null);
                GameObject.Destroy(sranipalResultConfirmMenuController.gameObject);
            }

            // Quit app since cannot get tracking data.
            VRMeetingErrorHandlingManager.instance.StopApplication();
        }

        /// <summary>
        /// Same layout as ShowSucceedDialog, but built from the confirm-or-cancel prefab with a
        /// Quit button. The user picks between continuing without working tracking
        /// (OnResultConfirmed) and quitting (OnResultRejected).
        /// </summary>
        private void ShowFailedDialog()
        {

            Debug.Log("[VRMeetingCheckFacialTrackingState::ShowFailedDialog]");
            if (sranipalResultConfirmMenuController == null)
            {
                var sranipalResultConfirmMenuObj = GameObject.Instantiate(VRMeetingPrefabManager.instance.InitPrefab.MenuPrefabsCategory.sranipalConfirmOrCancelMessageMenuPrefab);
                sranipalResultConfirmMenuController = sranipalResultConfirmMenuObj.GetComponent<SRanipalConfirmMessageMenuController>();
            }
            string titleKey = "STRING_MessageMenu_Title_SRanipalStatus";
            string contentKey = "STRING_MessageMenu_Message_SRanipalStatus_Failed";
            string confirmBtnKey = "STRING_MessageMenu_Btn_Continue";
            string cancelBtnKey = "STRING_MessageMenu_Button_Quit";
            string eyeTrackingLabelKey = "STRING_MessageMenu_SRanipalStatue_EyeTracking";
            string lipTrackingLabelKey = "STRING_MessageMenu_SRanipalStatue_LipTracking";
            string workingKey = "STRING_MessageMenu_SRanipalStatus_Working";
            string failedKey = "STRING_MessageMenu_SRanipalStatus_Failed";
            string notDetectedKey = "STRING_MessageMenu_SRanipalStatus_NotDetected";
            sranipalResultConfirmMenuController.SetTitle(titleKey);
            sranipalResultConfirmMenuController.SetMessage(contentKey);
            sranipalResultConfirmMenuController.SetConfirmButtonText(confirmBtnKey);
            sranipalResultConfirmMenuController.SetCancelButtonText(cancelBtnKey);
            sranipalResultConfirmMenuController.SetEyeLabelText(eyeTrackingLabelKey);
            sranipalResultConfirmMenuController.SetLipLabelText(lipTrackingLabelKey);
            sranipalResultConfirmMenuController.SetTrackingResultText(workingKey, failedKey, notDetectedKey);
            object eventdata = null;
            string eyeTrackingMsg = UpdateText(eyeTrackingLabelKey, "Eye tracking") + " - ";
            string lipTrackingMsg = UpdateText(lipTrackingLabelKey, "Lip tracking") + " - ";
            string closeDialogMessageStr = "";
            sranipalResultConfirmMenuController.SetConfirmedCallback(OnResultConfirmed);
            sranipalResultConfirmMenuController.SetCanceledCallback(OnResultRejected);
            sranipalResultConfirmMenuController.SetAlwaysMoveInFrontOfPlayer(true);
            sranipalResultConfirmMenuController.AlwaysFollowUser(false, Vector3.zero);
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(sranipalResultConfirmMenuController.transform, 2.5f);
            sranipalResultConfirmMenuController.Open(null);
            closeDialogMessageStr = eyeTrackingMsg + "<br>" + lipTrackingMsg;
            // Published as a ConfirmCancel event that carries both button keys, matching the two
            // choices of the 3D menu.
            EventBus.TriggerEvent(CommonComponent.Events.EventName.OpenCommonMessageMenu,
                                                new Events.UI.OpenCommonMessageMenuEvent(
                                                    UpdateText(titleKey, "Title"),
                                                    UpdateText("", closeDialogMessageStr),
                                                    "STRING_MessageMenu_Message_InitSRanipal",
                                                    CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                                                    CommonMessageDlgCanvasController.DlgGoal.None,
                                                    VRMeetingDialogManager.DialogType.ConfirmCancel, 
                                                    confirmBtnKey, 
                                                    cancelBtnKey, 
                                                    eventdata));
        }

        /// <summary>
        /// Shows the consent prompt before SRanipal is started. The board prefab is created once,
        /// placed at the lobby common-menu position and angle, scaled to five times unit size, and
        /// reused while the field holds it.
        /// </summary>
        private void ShowDialog()
        {
            if (commonDailogController == null)
            {
                GameObject tempMsgBoardObj = GameObject.Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard);
                tempMsgBoardObj.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                tempMsgBoardObj.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                tempMsgBoardObj.transform.localScale = Vector3.one * 5f;
                commonDailogController = tempMsgBoardObj.GetComponent<NewLobbyCommonDailogController>();
            }
            string dialogTitleLocalizationKey = "STRING_MessageMenu_Title_InitSRanipal";
            string dialogMessageLocalizationKey = "STRING_MessageMenu_Message_InitSRanipal";
            string dialogConfirmBtnKey = "STRING_MessageMenu_Btn_Continue";
            string dialogCancelBtnKey = "STRING_MessageMenu_Btn_Cancel";

            // InitCommonDialog is passed as the callback to Open. It attaches the texts and the
            // OnConfirmed/OnCanceled handlers, and each key is paired with the English text used
            // when localization is missing.
            commonDailogController.Open(() =>
            {
                commonDailogController.InitCommonDialog(dialogTitleLocalizationKey, "Title",
                                                        dialogMessageLocalizationKey, "Content",
                                                        dialogConfirmBtnKey, "Continue",
                                                        dialogCancelBtnKey, "Cancel",
                                                        OnConfirmed, OnCanceled);
            });

            // Also raises OpenCommonMessageMenu with the same localized title and content.
            // OnConfirmed and OnCanceled close it again with CloseCommonMessageMenu.
            EventBus.TriggerEvent(CommonComponent.Events.EventName.OpenCommonMessageMenu,
                                                new Events.UI.OpenCommonMessageMenuEvent(
                                                    UpdateText(dialogTitleLocalizationKey, "Title"),
                                                    UpdateText(dialogMessageLocalizationKey, "Content"),
                                                    dialogMessageLocalizationKey,
                                                    CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                                                    CommonMessageDlgCanvasController.DlgGoal.None,
                                                    VRMeetingDialogManager.DialogType.ConfirmCancel,
                                                    dialogConfirmBtnKey, dialogCancelBtnKey));
        }

        /// <summary>
        /// Starts SRanipal first, then tears down the prompt, and last starts the coroutine that
        /// waits on both statuses. GotoNextState is left to the result dialog's callback.
        /// </summary>
        private void OnConfirmed()
        {
            Debug.Log("[VRMeetingCheckFacialTrackingState::OnConfirmed]");
            Debug.Log("[VRMeetingCheckFacialTrackingState::OnConfirmed] Start SRanipal eye and lip tracking.");
            VRMeetingSRanipalInitializer.instance.StartSRanipal();

            if (commonDailogController != null)
            {
                EventBus.TriggerEvent(CommonComponent.Events.EventName.CloseCommonMessageMenu, new Events.UI.CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                commonDailogController.Close(null);
                GameObject.Destroy(commonDailogController.gameObject);
            }
            StartCoroutine(ShowSRanipalResultDialog());
        }

        private void OnCanceled()
        {
            Debug.Log("[VRMeetingCheckFacialTrackingState::OnCanceled]");
            // Turning the flag off and saving it to the server records the refusal, so EnterState
            // skips the prompt for this user on later runs.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.facialTracking = false;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();

            if (commonDailogController != null)
            {
                EventBus.TriggerEvent(CommonComponent.Events.EventName.CloseCommonMessageMenu, new Events.UI.CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                commonDailogController.Close(null);
                GameObject.Destroy(commonDailogController.gameObject);
            }
            GotoNextState();
        }

        /// <summary>
        /// Looks the key up in LanguageManager and returns defaultText when the lookup yields null
        /// or an empty string; a key with no localized text and default "Title" returns "Title".
        /// </summary>
        private string UpdateText(string key, string defaultText)
        {
            string str = LanguageManager.Instance.GetTextValue(key);
            if (string.IsNullOrEmpty(str))
            {
                return defaultText;
            }
            else
            {
                return str;
            }
        }
    }
}
