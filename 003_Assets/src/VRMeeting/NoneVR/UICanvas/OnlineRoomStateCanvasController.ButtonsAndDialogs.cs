/*
 * Handles the in-room non-VR canvas's button hovers and clicks, the shared confirm, cancel and
 * checkbox dialog events, the local voice chat events and the in-room control bar callbacks. Hover
 * handlers set per-button flags, which isAnyButtonHovering ORs together with the profile viewer's
 * and control bar's own hover state. Dialog events branch on the menu's DialogGoal: quit
 * confirmations call LeaveMeeting with a room type and close the common message menu, and
 * cancellations drop the pending tempNextRoomInfo. Checkbox events only store "don't show again"
 * choices in temp fields, which the confirm and cancel handlers later save. Control bar panel
 * callbacks recompute the first-person camera offset and then call OnVrUiPanelVisibleCallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BRARIBEX.UnityPlugin.Utility;
using Newtonsoft.Json;
using CommonComponent;
using VRAvatar;
using VRMeeting.Network;
using VRMeeting.Menu;
using VRMeeting.Dialog;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Events.VoiceChat;
using VRMeeting.Communications;
using VRMeeting.Service.ViveVideoCloud;
using VRMeeting.MWC2025;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.NoneVR.UICanvas.SharedContent;
using VRMeeting.NewLobby.DressingRoom;
using VRMeeting.IntroGuide;
using UnityEngine.SceneManagement;

namespace VRMeeting.NoneVR.UICanvas
{
    public partial class OnlineRoomStateCanvasController : MenuController
    {
        #region VFB Details button.
        /// <summary>
        /// Each hover enter/exit pair below sets a flag that isAnyButtonHovering reads, and shows
        /// or hides the button's label through onlineRoomCanvasView. An exit must undo its enter,
        /// or the flag stays true and the canvas keeps reporting a hover.
        /// </summary>
        public void OnContentWindowButtonHoverEnter()
        {
            isContentWindowButtonHovering = true;
            onlineRoomCanvasView.SetContentWindowButtonTextVisible(true);
        }

        public void OnContentWindowButtonHoverExit()
        {
            isContentWindowButtonHovering = false;
            onlineRoomCanvasView.SetContentWindowButtonTextVisible(false);
        }

        public void OnSettingsButtonHoverEnter()
        {
            isSettingButtonHovering = true;
            onlineRoomCanvasView.SetSettingsButtonTextVisible(true);
        }

        public void OnSettingsButtonHoverExit()
        {
            isSettingButtonHovering = false;
            onlineRoomCanvasView.SetSettingsButtonTextVisible(false);
        }

        public void OnDressingRoomButtonHoverEnter()
        {
            isDressingRoomButtonHovering = true;
            onlineRoomCanvasView.SetDressingRoomButtonTextVisible(true);
        }

        public void OnDressingRoomButtonHoverExit()
        {
            isDressingRoomButtonHovering = false;
            onlineRoomCanvasView.SetDressingRoomButtonTextVisible(false);
        }

        /// <summary>
        /// The group teleport button has no label to toggle, so its hover handlers only set the
        /// flag, which still counts in isAnyButtonHovering.
        /// </summary>
        public void OnGroupTeleportButtonHoverEnter()
        {
            isGroupTeleportButtonHovering = true;
        }

        public void OnGroupTeleportButtonHoverExit()
        {
            isGroupTeleportButtonHovering = false;
        }

        public void OnContainerButtonHoverEnter()
        {
            isContainerButtonHovering = true;
            onlineRoomCanvasView.SetContainerButtonTextVisible(true);
        }

        public void OnContainerButtonHoverExit()
        {
            isContainerButtonHovering = false;
            onlineRoomCanvasView.SetContainerButtonTextVisible(false);
        }

        public void OnAgendaButtonHoverEnter()
        {
            isAgendaButtonHovering = true;
            onlineRoomCanvasView.SetAgendaButtonTextVisible(true);
        }

        public void OnAgendaButtonHoverExit()
        {
            isAgendaButtonHovering = false;
            onlineRoomCanvasView.SetAgendaButtonTextVisible(false);
        }

        /// <summary>
        /// Stops sharing the item whose id was stored in lastMinimizeItemId, hides the minimized
        /// share item and resets the id to an empty string. If contentWindowPanel is null, nothing
        /// changes, not even the stored id.
        /// </summary>
        public void OnMinimizeUnshareButtonClick()
        {
            if (contentWindowPanel != null)
            {
                contentWindowPanel.StopShareTargetItem(lastMinimizeItemId);
                onlineRoomCanvasView.SetMinimizeShareItemVisible(false);
                lastMinimizeItemId = "";
            }
        }
        #endregion

        private void SetSwitchCameraButtonInteractable(bool value)
        {
            onlineRoomCanvasView.SetSwitchCameraButtonInteractable(value);
        }

        #region Common event handling method
        /// <summary>
        /// Only the local avatar's creation is handled; remote avatars return at once. The logo and
        /// canvas are made visible before the full-body renderer is wired up.
        /// </summary>
        private void OnAvatarCreateEvent(CreateAvatarEvent eventArg)
        {
            if (!eventArg.isLocal)
            {
                return;
            }

            Debug.Log("[OnlineRoomStateCanvasController::OnAvatarCreateEvent]");

            ControlLogoAndCanvasVisible(true);

            // Create component for FullBody rendering.
            if (renderFullAvatarBodyController == null)
            {
                renderFullAvatarBodyController = viewCamera.gameObject.AddComponent<VRAvatarRenderingFullBodyObject> ();
            }

            // The avatar controller is rebound on every local creation event, so a recreated local
            // avatar replaces the previous one before HandleSelfAvatarFullBodyVisible runs.
            if (renderFullAvatarBodyController != null)
            {
                renderFullAvatarBodyController.AvatarController = eventArg.avatarController;
            }

            HandleSelfAvatarFullBodyVisible();
        }

        /// <summary>
        /// Only logs the key press; it has no other effect.
        /// </summary>
        private void OnEscapeButtonPressDownEvent(EscapeButtonPressDownEvent inEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnEscapeButtonPressDownEvent]");
        }

        /// <summary>
        /// Handles the confirm button of the shared message dialog by branching on DialogGoal. A
        /// null menuController is logged as an error and ignored. Goals not listed below are
        /// ignored after the log line.
        /// </summary>
        public void OnReceiveCommonConfirmMenuClicked(CommonConfirmMenuClickedEvent nowEvent)
        {
            if (nowEvent.menuController == null)
            {
                Debug.LogError("[OnlineRoomStateCanvasController::OnReceiveCommonConfirmMenuClicked] Menu is null.");
                return;
            }
            Debug.Log("[OnlineRoomStateCanvasController::OnReceiveCommonConfirmMenuClicked] goal:" + nowEvent.menuController.DialogGoal.ToString());
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomQuit)
            {
                // Saves the inverse of the checkbox value that OnReceiveCommonCheckBoxSelected
                // captured. A ticked "don't show again" box (true) stores false for "always ask
                // when leaving".
                PDSSettingsUtils.SaveAlwaysAskWhenLeaveMeeting(!isDontShowAgainLeaveMeetingTempData, true);
                LeaveMeeting(ViewerVfbRoomType.General);
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInContainerQuitDialog)
            {
                LeaveMeeting(ViewerVfbRoomType.Container);
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInPeristentRoomQuitDialog)
            {
                LeaveMeeting(ViewerVfbRoomType.Persistent);
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInDynamicRoomQuitDialog)
            {
                // For a dynamic room the quit dialog is closed first. Four managers are then asked
                // whether the local user still owns published windows, annotations, 3D drawing
                // lines or spatial models. Each check tests for null first, so a missing manager
                // counts as owning nothing.
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                bool haveSelfPublishedWindow = CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance != null &&
                                               CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedSelfWindowsNum() > 0;
                bool haveSelfPublishedAnnotation = CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance != null &&
                                                   CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedSelfAnnotationNumber() > 0;
                bool haveSelfDrawing = Draw3D.PDSDraw3DDevice.Instance != null &&
                                       Draw3D.PDSDraw3DDevice.Instance.GetSelfLinesCount() > 0;
                bool isHaveSelfSpatialModel = VRMeeting.Menu.ModelViewingDevice.instance != null &&
                                              VRMeeting.Menu.ModelViewingDevice.instance.GetSelfModelCount() > 0;

                // If the user owns any content, the clear-window dialog is shown. Its confirm or
                // cancel comes back into these handlers under NonVrClearWindowsDialog.
                if (haveSelfPublishedWindow || haveSelfPublishedAnnotation || haveSelfDrawing || isHaveSelfSpatialModel)
                {
                    DisplayClearWindowDialog();
                }
                else
                {
                    Debug.Log("[OnlineRoomStateCanvasController::OnReceiveCommonConfirmMenuClicked] Don't need display clear window dialog, force quit.");
                    // NeedToWaitUnPublishWindowThenTransit is set before LeaveMeeting runs, in the
                    // same order as the clear-windows confirm branch below.
                    CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.NeedToWaitUnPublishWindowThenTransit = true;
                    LeaveMeeting(ViewerVfbRoomType.Dynamic);
                    EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                }
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrClearWindowsDialog)
            {
                // Confirming the clear-windows dialog sets the unpublish-wait flag and leaves.
                // Cancelling it, in the cancel handler, leaves without setting the flag.
                Debug.Log("[OnlineRoomStateCanvasController::OnReceiveCommonCancelMenuClicked] Clear window and leave room directly.");
                CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.NeedToWaitUnPublishWindowThenTransit = true;
                LeaveMeeting(ViewerVfbRoomType.Dynamic);
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrJoinPersistentRoomConfirmDialog ||
                     nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrNoRoomPermissionDialog ||
                     nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrNoAvailableRoomSessionDialog)
            {
                // These three informational dialogs close with their own goal rather than None.
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrNotifyBigScreenSharing ||
                     nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrNotifyNewBigScreenSharing)
            {
                // Big-screen sharing notices are forwarded to the content window panel with true
                // for confirm. The cancel handler passes false for the same goals.
                if (contentWindowPanel != null)
                {
                    contentWindowPanel.HandleCommonDialogNotifyButtonCallback(true, nowEvent.menuController);
                }
            }
        }

        /// <summary>
        /// Mirrors the confirm handler for the dialog's cancel button and also branches on
        /// DialogGoal. A null menuController is logged and ignored.
        /// </summary>
        public void OnReceiveCommonCancelMenuClicked(CommonCancelMenuClickedEvent nowEvent)
        {
            if (nowEvent.menuController == null)
            {
                Debug.LogError("[OnlineRoomStateCanvasController::OnReceiveCommonCancelMenuClicked] Menu is null.");
                return;
            }
            Debug.Log("[OnlineRoomStateCanvasController::OnReceiveCommonCancelMenuClicked] goal:" + nowEvent.menuController.DialogGoal.ToString());
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomQuit ||
                nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInContainerQuitDialog ||
                nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInPeristentRoomQuitDialog ||
                nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInDynamicRoomQuitDialog)
            {
                // Cancelling any quit dialog discards the pending next-room target, so the user
                // stays in the current room with nothing queued.
                tempNextRoomInfo = null;
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrClearWindowsDialog)
            {
                // Choosing not to clear windows still leaves the dynamic room, but it leaves
                // without setting NeedToWaitUnPublishWindowThenTransit.
                Debug.Log("[OnlineRoomStateCanvasController::OnReceiveCommonCancelMenuClicked] Don't clear window, just leave directly.");
                LeaveMeeting(ViewerVfbRoomType.Dynamic);
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomMainScreenActive)
            {
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                // The main-screen and web-view-screen dialogs both save to the same
                // "SwitchCameraDialog" key, using the checkbox value that
                // OnReceiveCommonCheckBoxSelected captured.
                VRMeetingDialogManager.instance.SaveDontShowAgain("SwitchCameraDialog", isDontShowAgainSharingNotifyTempData, "DialogOptionCancel");
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomWebViewScreenActive)
            {
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                VRMeetingDialogManager.instance.SaveDontShowAgain("SwitchCameraDialog", isDontShowAgainSharingNotifyTempData, "DialogOptionCancel");
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrJoinPersistentRoomConfirmDialog)
            {
                // Cancelling a persistent-room join clears tempNextRoomInfo, which the confirm
                // branch leaves untouched.
                tempNextRoomInfo = null;
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(nowEvent.menuController.DialogGoal));
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrNotifyBigScreenSharing ||
                     nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrNotifyNewBigScreenSharing)
            {
                if (contentWindowPanel != null)
                {
                    contentWindowPanel.HandleCommonDialogNotifyButtonCallback(false, nowEvent.menuController);
                }
            }
        }

        /// <summary>
        /// Only records checkbox state in temp fields; nothing is saved here. The sharing-notify
        /// value is saved when its dialog is cancelled, and the leave-meeting value is saved when
        /// the quit dialog is confirmed. Checkboxes on other dialog goals are logged and ignored.
        /// </summary>
        private void OnReceiveCommonCheckBoxSelected(CommonCheckBoxSelectedEvent nowEvent)
        {
            if (nowEvent.menuController == null)
            {
                Debug.LogError("[OnlineRoomStateCanvasController::OnReceiveCommonCheckBoxSelected] Menu is null.");
                return;
            }
            Debug.Log("[OnlineRoomStateCanvasController::OnReceiveCommonCheckBoxSelected] Goal:" +
                          nowEvent.menuController.DialogGoal.ToString() + ", isChecked:" +
                          nowEvent.isChecked.ToString());
            if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomMainScreenActive ||
                nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomWebViewScreenActive)
            {
                isDontShowAgainSharingNotifyTempData = nowEvent.isChecked;
            }
            else if (nowEvent.menuController.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomQuit)
            {
                isDontShowAgainLeaveMeetingTempData = nowEvent.isChecked;
            }
        }

        /// <summary>
        /// On joining the voice session, the mute icon is reapplied from the current isMute, the
        /// voice improvement feature is enabled and powerSaveTimer is reset to zero.
        /// </summary>
        private void OnVoiceChatLocalPlayerJoinedSessionEvent(VoiceChatLocalPlayerJoinedSessionEvent theEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnVoiceChatLocalPlayerJoinedSessionEvent]");

            UpdateMuteIcon(isMute);

            EnableVoiceImproveFeature(true);
            powerSaveTimer = 0f;
        }

        /// <summary>
        /// Does the same steps as the join handler, without the log line.
        /// </summary>
        private void OnVoiceChatLocalPlayerRejoinedSessionEvent(VoiceChatLocalPlayerRejoinedSessionEvent theEvent)
        {
            UpdateMuteIcon(isMute);

            EnableVoiceImproveFeature(true);
            powerSaveTimer = 0f;
        }

        /// <summary>
        /// isSelfSpeaking is recorded even while muted, so CheckSelfSpeakingCoroutine can show the
        /// mute toast. The speaking background only appears when the user is unmuted.
        /// </summary>
        private void OnVoiceChatLocalPlayerStartedSpeakingEvent(VoiceChatLocalPlayerStartedSpeakingEvent theEvent)
        {
            isSelfSpeaking = true;
            if (!isMute)
            {
                onlineRoomCanvasView.SetSelfSpeakingBackgroundVisible(true);
            }
        }

        /// <summary>
        /// Stopping always clears the flag and hides the background, whatever the mute state.
        /// </summary>
        private void OnVoiceChatLocalPlayerStoppedSpeakingEvent(VoiceChatLocalPlayerStoppedSpeakingEvent theEvent)
        {
            isSelfSpeaking = false;
            onlineRoomCanvasView.SetSelfSpeakingBackgroundVisible(false);
        }
        #endregion

        #region Common UI display control method
        /// <summary>
        /// Shows the self-mute toast while the user speaks muted. The coroutine exits at once for
        /// the room owner. Otherwise it shows the toast once at start and then loops until the
        /// object is gone or isDestroying is set.
        /// </summary>
        private IEnumerator CheckSelfSpeakingCoroutine()
        {
            float countDownTime = 0f;

            // Do not display in self room.
            if (IsRoomOwner())
            {
                Debug.Log("[OnlineRoomStateCanvasController::CheckSelfSpeakingCoroutine] Force stop self speaking check coroutine in self home.");
                yield break;
            }

            // Display notification menu when mic status update in first time.
            countDownTime = selfSpeakingMenuDisplayPeriod;
            toastController.DisplaySelfMuteNotification();

            while (this.gameObject != null && !isDestroying)
            {
                // Speaking while muted restarts the countdown and reshows the toast. Being unmuted
                // with time left zeroes the countdown, so the toast hides after this pass.
                if (isMute && isSelfSpeaking)
                {
                    countDownTime = selfSpeakingMenuDisplayPeriod;
                    toastController.DisplaySelfMuteNotification();
                }
                else if (!isMute && countDownTime > 0)
                {
                    countDownTime = 0f;
                }

                yield return checkSelfSpeakingInterval;
                // The countdown drops by a fixed 0.5 each pass. For example, with a display period
                // of 3 and no more muted speech, it runs 2.5, 2, 1.5, 1, 0.5, 0, and the toast
                // hides after the sixth wait. After that, Hide is called on every pass while the
                // value keeps falling below zero.
                countDownTime -= 0.5f;
                if (countDownTime <= 0f)
                {
                    toastController.HideSelfMuteNotification();
                }
            }
        }

        /// <summary>
        /// Hides the logo and canvas, then waits DELAY_DISPLAY_UI_TIMEOUT seconds. If no canvas is
        /// assigned, it returns without hiding anything.
        /// </summary>
        private IEnumerator DelayDisplayUiCoroutine()
        {
            if (uiCanvas == null)
            {
                yield break;
            }

            Debug.Log("[OnlineRoomStateCanvasController::DelayDisplayUiCoroutine] Start");
            ControlLogoAndCanvasVisible(false);

            // Waiting time-out.
            yield return new WaitForSeconds(DELAY_DISPLAY_UI_TIMEOUT);

            // Check time-out or not.
            if (uiCanvas.sortingOrder < 1)
            {
                Debug.Log("[OnlineRoomStateCanvasController::DelayDisplayUiCoroutine] Time-out, force set UI visible.");
                ControlLogoAndCanvasVisible(true);
            }
            else
            {
                Debug.Log("[OnlineRoomStateCanvasController::DelayDisplayUiCoroutine] End");
            }
        }

        /// <summary>
        /// True when any tracked hover is active. userProfileScrollViewer and inRoomControlBar are
        /// read without null checks, so both must be assigned before this is called.
        /// </summary>
        private bool isAnyButtonHovering()
        {
            return userProfileScrollViewer.IsIconHovering ||
                   inRoomControlBar.IsIconHovering ||
                   isSwitchCameraButtonHovering ||
                   isQuitButtonHovering ||
                   isMuteButtonHovering ||
                   isSendLogButtonHovering ||
                   isStandSitButtonHovering ||
                   isActionTutorialButtonHovering ||
                   isContentWindowButtonHovering ||
                   isSettingButtonHovering ||
                   isDressingRoomButtonHovering ||
                   isGroupTeleportButtonHovering ||
                   isContainerButtonHovering ||
                   isAgendaButtonHovering;
        }
        #endregion

        /// <summary>
        /// Back and the send-log icon only turn SendLogUI off and on.
        /// </summary>
        private void OnSendLogBack()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnSendLogBack]");
            SendLogUI.SetActive(false);
        }

        public void OnSendLogIconBtnClicked()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnSendLogIconBtnClicked]");
            SendLogUI.SetActive(true);
        }

        #region toroubleshooting
        public void OnActionTutorialButtonHoverEnter()
        {
            isActionTutorialButtonHovering = true;
            onlineRoomCanvasView.SetActionTutorialButtonTextVisible(true);
        }

        public void OnActionTutorialButtonHoverExit()
        {
            isActionTutorialButtonHovering = false;
            onlineRoomCanvasView.SetActionTutorialButtonTextVisible(false);
        }

        /// <summary>
        /// Does nothing without a tutorial service. Otherwise the service's UI is shown before the
        /// tutorial starts, with OnVfbTutorialFinish passed as the callback.
        /// </summary>
        public void OnActionTutorialBtnClicked()
        {
            if (vfbTutorialService != null)
            {
                vfbTutorialService.SetUiVisible(true);
                vfbTutorialService.StartTutorial(OnVfbTutorialFinish);
            }
        }

        /// <summary>
        /// Cancel turns off actionTutorialUI, not the tutorial service's UI.
        /// </summary>
        public void OnActionTutorialCancelBtnClicked()
        {
            actionTutorialUI.SetActive(false);
        }
        #endregion

        #region Android audio setting
        private void UpdateViewerAudioSolutionAndroid()
        {

        }

        private void RestartVoiceChatSpeakers()
        {

        }
        #endregion

        #region Thumbnail icon callback Methods
        /// <summary>
        /// Opens the content window panel in its default view-all-shared mode.
        /// </summary>
        public void OnContentWindowIconClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnContentWindowIconClick]");
            OpenContentWindowPanel();
        }

        /// <summary>
        /// isUiButtonClick is set even when no settings panel exists.
        /// </summary>
        public void OnSettingsButtonClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnSettingsButtonClick]");
            if (settingsPanel != null)
            {
                settingsPanel.SetPanelActive(true);
            }
            isUiButtonClick = true;
        }

        /// <summary>
        /// The profile and agenda views are kept mutually exclusive: the other view is hidden
        /// before this one is shown.
        /// </summary>
        public void OnCommonUserProfileClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnCommonUserProfileClick]");
            SetCommonAgendaVisible(false);
            SetCommonUserProfileVisible(true);
        }

        /// <summary>
        /// Does the reverse of OnCommonUserProfileClick: the profile is hidden before the agenda is
        /// shown.
        /// </summary>
        public void OnCommonAgendaClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnCommonAgendaClick]");
            SetCommonUserProfileVisible(false);
            SetCommonAgendaVisible(true);
        }

        /// <summary>
        /// Opening the personal space also shows the agenda. Closing it hides the space, the
        /// profile and the agenda.
        /// </summary>
        public void OnOpenSelfPersonalSpaceUiClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnOpenSelfPersonalSpaceUiClick]");
            SetSelfPersonalSpaceUiVisible(true);
            SetCommonAgendaVisible(true);
        }

        public void OnCloseSelfPersonalSpaceUiClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnCloseSelfPersonalSpaceUiClick]");
            SetSelfPersonalSpaceUiVisible(false);
            SetCommonUserProfileVisible(false);
            SetCommonAgendaVisible(false);
        }

        /// <summary>
        /// The content window panel is deactivated before ShowOrHideMwc2025QrCodeUi is called on
        /// it. A null panel is logged as an error and nothing else happens.
        /// </summary>
        public void ShowMwc2025QrCodeUi()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::ShowMwc2025QrCodeUi][Enter]");
            if (null == contentWindowPanel)
            {
                Debug.LogError($"[OnlineRoomStateCanvasController::ShowMwc2025QrCodeUi][Leave] contentWindowPanel is null");
                return;
            }

            contentWindowPanel.SetPanelActive(false);
            contentWindowPanel.ShowOrHideMwc2025QrCodeUi();
            Debug.Log($"[OnlineRoomStateCanvasController::ShowMwc2025QrCodeUi][Leave]");
        }
        #endregion

        /// <summary>
        /// true switches the panel to view all shared items and false to the user's own shared
        /// items. isUiButtonClick is set even when the panel is null.
        /// </summary>
        private void OpenContentWindowPanel(bool isOpenViewAllSharedMode = true)
        {
            if (contentWindowPanel != null)
            {
                contentWindowPanel.SetPanelActive(true);
                if (isOpenViewAllSharedMode)
                {
                    contentWindowPanel.SwitchToViewAllShareMode();
                }
                else
                {
                    contentWindowPanel.SwitchToViewMySharedMode();
                }
            }
            isUiButtonClick = true;
        }

        /// <summary>
        /// Calls the setter only when the current state differs from value, and then passes
        /// !isVisible, which equals value. For example, hidden (false) with value true sets true,
        /// while matching states make no call.
        /// </summary>
        private void SetCommonUserProfileVisible(bool value)
        {
            bool isVisible = VRMeeting2DMenuManager.instance.IsViewerCommonUserProfileVisible();

            if (value != isVisible)
            {
                VRMeeting2DMenuManager.instance.SetViewerCommonUserProfileVisible(!isVisible);
            }
        }

        /// <summary>
        /// Changes the 2D agenda only when needed, like the profile setter.
        /// ViewerModeControlVRAgendaVisibleEvent is raised with value every time, even when the 2D
        /// state was already correct.
        /// </summary>
        private void SetCommonAgendaVisible(bool value)
        {
            bool isVisible = VRMeeting2DMenuManager.instance.IsViewerCommonAgendaVisible();

            if (value != isVisible)
            {
                VRMeeting2DMenuManager.instance.SetViewerCommonAgendaVisible(!isVisible);
            }

            if (value)
            {
                EventBus.TriggerEvent(new ViewerModeControlVRAgendaVisibleEvent(true));
            }
            else
            {
                EventBus.TriggerEvent(new ViewerModeControlVRAgendaVisibleEvent(false));
            }
        }

        #region Dressing Room Related Logic
        /// <summary>
        /// Reads the static flag on DressingRoomController, not the cached instance.
        /// </summary>
        private bool IsInDressingRoom()
        {
            return DressingRoomController.IsUserInDressingRoom;
        }

        /// <summary>
        /// Returns early if the user is not in the dressing room. The controller is found with
        /// FindObjectOfType only when nothing is cached yet, and the result is kept for later
        /// calls. An error is logged if none exists.
        /// </summary>
        private void ExitDressingRoom()
        {
            if (!IsInDressingRoom())
            {
                return;
            }

            if (dressingRoomController == null)
            {
                dressingRoomController = FindObjectOfType<DressingRoomController>();
            }

            if (dressingRoomController != null)
            {
                dressingRoomController.OnExitBtnClick();
            }
            else
            {
                Debug.LogError("[OnlineRoomStateCanvasController::ExitDressingRoom] Unexpected case.");
            }
        }
        #endregion

        /// <summary>
        /// Toggles the dressing room by the static flag: exit if inside, entrance otherwise. Unlike
        /// ExitDressingRoom, it does nothing and logs nothing when no controller is found.
        /// </summary>
        public void OnEnterExitDressingRoomButtonClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnEnterExitDressingRoomButtonClick]");
            if (dressingRoomController == null)
            {
                dressingRoomController = FindObjectOfType<DressingRoomController>();
            }

            if (dressingRoomController != null)
            {
                if (DressingRoomController.IsUserInDressingRoom)
                {
                    dressingRoomController.OnExitBtnClick();
                }
                else
                {
                    dressingRoomController.OnEntranceBtnClick();
                }
            }
        }

        #region Group teleport button method.
        /// <summary>
        /// The callback func of group teleport button.
        /// </summary>
        public void OnGroupTeleportButtonClick(int index)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnGroupTeleportButtonClick] index:{index}");
            // index is passed unchanged to OnGoBtnPress. Without a groupTeleportController, an
            // error is logged instead.
            if (groupTeleportController != null)
            {
                groupTeleportController.OnGoBtnPress(index);
            }
            else
            {
                Debug.LogError("[OnlineRoomStateCanvasController::OnGroupTeleportButtonClick] Unexpect case.");
            }
        }
        #endregion

        #region Web3D container button.
        /// <summary>
        /// Only logs the click; the button has no other effect here.
        /// </summary>
        public void OnContainerButtonClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnContainerButtonClick]");
        }
        #endregion

        /// <summary>
        /// Shows the agenda without hiding the user profile, unlike OnCommonAgendaClick.
        /// </summary>
        public void OnAgendaButtonClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnAgendaButtonClick]");
            SetCommonAgendaVisible(true);
        }

        #region Callback method of ControlBar.
        /// <summary>
        /// The list is read only for its Count in the log line.
        /// </summary>
        private void OnUserListButtonClick(List<UserProfile2DController> userProfileList)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnUserListButtonClick] user count:" + userProfileList.Count.ToString());
            isUiButtonClick = true;
        }

        private void OnControlBarLiveCaptionUiCallback(GameObject obj, bool value)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarLiveCaptionUiCallback] value:{value}");

            // When value is true, obj is reparented under liveCaptionUiRoot. When value is false,
            // its parent is left unchanged.
            if (liveCaptionUiRoot != null && obj != null)
            {
                if (value)
                {
                    obj.transform.SetParent(liveCaptionUiRoot);
                }
            }
        }

        private void OnControlBarGetViewCameraCallback()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnControlBarGetViewCameraCallback]");

            // The control bar gets the view camera only when both exist; otherwise the call is
            // silently skipped.
            if (inRoomControlBar != null && viewCamera != null)
            {
                inRoomControlBar.SetViewCamera(viewCamera);
            }
        }

        private void OnControlBarSelfProfileCallback(bool isVisible)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnControlBarSelfProfileCallback] value:" + isVisible.ToString());
            isUiButtonClick = true;

            // While any control bar panel is open, the camera moves to
            // VIEW_CAMERA_FAR_AWAY_POSITION and zoom is ignored. Otherwise the offset is a Lerp
            // from zero to MaxZoomDeltaVector3, so a zoomDeltaRatio of 0.5 gives half of
            // MaxZoomDeltaVector3 and 0 gives zero.
            bool isAnyPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            float realZoomDeltaRatio = isAnyPanelVisible ? 0f : zoomDeltaRatio;
            firstPersonCameraCurrentOffset = isAnyPanelVisible ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, realZoomDeltaRatio);
            // An open self profile forces High texture quality. Closing it restores the user's
            // saved quality, unless the camera is in ContentView mode or the quality already
            // matches.
            if (isVisible)
            {
                if (currentRenderQuality != VisualQuality.High)
                {
                    UpdateTextureParamByQuality(VisualQuality.High);
                }
            }
            else
            {
                if (nowMode != CameraMode.ContentView && currentRenderQuality != PDSSettingsUtils.GetVisualQuality())
                {
                    UpdateTextureParamByCurrentQualitySetting();
                }
            }

            // Runs only after the offset and quality have been updated.
            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Only logs and marks a UI click.
        /// </summary>
        private void OnControlBarInRoomUsersCallback()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnControlBarInRoomUsersCallback]");
            isUiButtonClick = true;
        }

        private void OnControlBarPerspectiveSwitchCallback()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnControlBarPerspectiveSwitchCallback] ");
            isUiButtonClick = true;
            if (inRoomControlBar != null)
            {
                // Toggles the zoom ratio: 0 becomes DEFAULT_ZOOM_DELTA_RATIO and any nonzero ratio
                // becomes 0. The button mode is then updated to match. isUiButtonClick is set even
                // when no control bar exists.
                ForceControlFirstPersonViewZoomRatio(zoomDeltaRatio == 0f ? DEFAULT_ZOOM_DELTA_RATIO : 0f);
                UpdatePerspectiveSwitchButtonMode();
            }
        }

        private void OnControlBarQuitCallback()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnControlBarQuitCallback]");
            isUiButtonClick = true;
            // The click is marked before QuitClicked starts the quit flow.
            QuitClicked();
        }

        private void OnControlBarDashboardPanelVisibleCallback(bool isVisible)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnControlBarDashboardPanelVisibleCallback] value:" + isVisible.ToString());
            isUiButtonClick = true;

            // Uses the same offset rule as the self-profile callback, but does not change texture
            // quality.
            bool isAnyPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            float realZoomDeltaRatio = isAnyPanelVisible ? 0f : zoomDeltaRatio;
            firstPersonCameraCurrentOffset = isAnyPanelVisible ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, realZoomDeltaRatio);

            OnVrUiPanelVisibleCallback();
        }
        #endregion

    }
}
