/*
 * Drives the non-VR viewer's camera and idle behaviour each frame, as one part of a partial
 * controller class whose fields it shares. Scroll-wheel and two-finger pinch input feed a zoom
 * ratio (zoomDeltaRatio). In first-person mode that ratio becomes an offset of the view camera
 * from the head transform; in content view a separate ratio becomes the scale of the rendered
 * image. Mouse movement, key presses and timers decide when the control-bar icons auto-hide and
 * when the camera drops into power-save mode, and focus changes toggle power-save mode and, once
 * the window is minimized, disable the view camera. The remaining helpers raise dialog and
 * room-transition events through EventBus, save a tutorial flag, and poll for meeting room data,
 * fetching a container room's info when it is not cached.
 */
using CommonComponent;
using JalveVik;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Log;
using VRMeeting.Menu;
using VRMeeting.NoneVR.DecorationMode;
using VRMeeting.NoneVR.Helper;
using VRMeeting.NoneVR.UI;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Tutorial;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// ViewerMode 的 Camera 相關功能區
    /// </summary>
    public partial class OnlineRoomStateCanvasController
    {
        /// <summary>
        /// Zoom input is applied only when scroll view changes are supported, no control-bar panel
        /// is open, no 360 video sphere is shown and the local user is not viewing a 360 image. The
        /// first-person placement further down runs whenever the mode is first person, whatever
        /// these gates decide.
        /// </summary>
        private void UpdateViewCameraFollowHead()
        {
            if (isSupportScrollChangeView)
            {
                if (!inRoomControlBar || !inRoomControlBar.IsAnyPanelVisible())
                {
                    if (!Video360SphereManager.Instance || !Video360SphereManager.Instance.IsShow)
                    {
                        if (VRMeetingDataManager.instance.UsersData.Me.IsPlaying360Image == false)
                        { 
                            // 滑鼠滾輪控制攝影機遠近的比例
                            float mouseScrollDeltaValue = Input.GetAxis("Mouse ScrollWheel") * -1.0f;
                            bool isJoystickPressing = avatarMoveController.IsJoyStickPressing;
                            const float jotstickDamping = 0.6f;
                            float deltaTouchInputFactor = CalcTwoTouchesInputDeltaFactor();
                            // Pinch input is ignored while the joystick is held, so a two-finger
                            // touch that moves the avatar does not also zoom. Otherwise it is
                            // damped to 60% and its sign is flipped, like the scroll wheel above,
                            // so spreading the fingers lowers the ratio and brings the camera
                            // toward the head.
                            deltaTouchInputFactor = isJoystickPressing ? 0.0f : deltaTouchInputFactor * jotstickDamping * -1.0f;
                            float finalDeltaInputFactor = mouseScrollDeltaValue + deltaTouchInputFactor;
                            if (finalDeltaInputFactor != 0.0f)
                            {
                                zoomDeltaRatio += finalDeltaInputFactor;
                                // Ratios strictly between zero and the minimum are never kept.
                                // Zooming out from 0 jumps straight to the minimum, and zooming in
                                // below it snaps to 0, which is pure first person. With a minimum
                                // of 0.2, a +0.1 step from 0 gives 0.1, which becomes 0.2; a -0.1
                                // step from 0.25 gives 0.15, which becomes 0.
                                if (zoomDeltaRatio <= firstPersonCameraMinDeltaRatio && zoomDeltaRatio > 0.0f)
                                {
                                    zoomDeltaRatio = finalDeltaInputFactor > 0.0f ? firstPersonCameraMinDeltaRatio : 0.0f;
                                }
                                // The clamp keeps the ratio in [0,1] after snapping. The offset is
                                // a world-space interpolation toward MaxZoomDeltaVector3, so a
                                // ratio of 0.5 gives half that vector.
                                zoomDeltaRatio = Mathf.Clamp01(zoomDeltaRatio);
                                firstPersonCameraCurrentOffset = Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, zoomDeltaRatio);
                                NoneVRPlayerUtils.cameraZoomDeltaRatio = zoomDeltaRatio;
                                UpdatePerspectiveSwitchButtonMode();
                                // At ratio 0 the camera sits on the head, so the main camera's
                                // rotation is resynced from the view camera right away.
                                if (avatarMoveController != null && zoomDeltaRatio == 0.0f)
                                {
                                    avatarMoveController.ForceUpdateMainCameraRotationWithViewCamera();
                                }
                            }
                        }
                    }
                }
            }

            // 第一人稱的攝影機看向遊玩者的頭部
            if (nowMode == CameraMode.FirstPerson)
            {
                // With spectator view active and a spectator camera present, the view camera
                // copies that camera's pose exactly and ignores the zoom offset.
                if (VRSystem.instance.HmdManager.IsSpectatorViewActive && VRMeetingDebugManager.instance.SpectatorCamera != null)
                {
                    viewCamera.transform.position = VRMeetingDebugManager.instance.SpectatorCamera.transform.position;
                    viewCamera.transform.rotation = VRMeetingDebugManager.instance.SpectatorCamera.transform.rotation;
                }
                else
                {
                    Transform headCenterEyeTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                    // The offset is added in world space, so it does not turn with the head.
                    // UpdateViewCameraTransform instead applies its offset in the head's local
                    // space.
                    viewCamera.transform.position = headCenterEyeTransform.position + firstPersonCameraCurrentOffset;
                    // The camera looks back at the head only when zoomed out to at least the
                    // minimum and the control bar exists with no panel open. At ratio 0 the camera
                    // keeps its own rotation.
                    if (zoomDeltaRatio >= firstPersonCameraMinDeltaRatio && inRoomControlBar && !inRoomControlBar.IsAnyPanelVisible())
                    {
                        viewCamera.transform.LookAt(headCenterEyeTransform);
                    }
                }
                // This runs on every first-person frame, so the self-avatar body render follows
                // the current offset.
                HandleSelfAvatarFullBodyVisible();
            }
        }

        /// <summary>
        /// Places the camera in the head's local space: firstPersonCameraMaxOffset, scaled by the
        /// ratio, goes through the head's TransformPoint. The resulting world-space difference is
        /// stored as both the current offset and the cache, so UpdateViewCameraFollowHead keeps
        /// that position on later frames. It returns early when the camera, VRSystem or head object
        /// is missing.
        /// </summary>
        private void UpdateViewCameraTransform()
        {
            if (viewCamera == null || VRSystem.instance == null || VRSystem.instance.HmdManager.CameraHeadObj == null)
            {
                return;
            }
            Transform headCenterEyeTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            viewCamera.transform.position = headCenterEyeTransform.TransformPoint(Vector3.Lerp(Vector3.zero, firstPersonCameraMaxOffset, zoomDeltaRatio));
            firstPersonCameraCurrentOffset = viewCamera.transform.position - headCenterEyeTransform.position;
            firstPersonCameraOffsetCache = firstPersonCameraCurrentOffset;
            viewCamera.transform.LookAt(headCenterEyeTransform);
        }

        /// <summary>
        /// Acts only at ratio 0. It levels the camera by keeping its yaw and dropping pitch and
        /// roll, then clears the offset cache.
        /// </summary>
        private void SetViewCameraHorizontalInFirstPersonView()
        {
            if (viewCamera == null)
            {
                return;
            }
            if (zoomDeltaRatio > 0.0f)
            {
                return;
            }
            Vector3 horizontalEulerAngles = new Vector3(0.0f, viewCamera.transform.eulerAngles.y, 0.0f);
            viewCamera.transform.eulerAngles = horizontalEulerAngles;
            firstPersonCameraOffsetCache = Vector3.zero;
        }

        /// <summary>
        /// Sets the ratio directly. Unlike the scroll path, it does not clamp, snap to the minimum
        /// or refresh the perspective button. Vector3.Lerp still clamps its factor, so the offset
        /// stays between zero and the maximum even when the stored ratio does not.
        /// </summary>
        private void ForceControlFirstPersonViewZoomRatio(float value)
        {
            zoomDeltaRatio = value;
            firstPersonCameraCurrentOffset = Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, zoomDeltaRatio);
            NoneVRPlayerUtils.cameraZoomDeltaRatio = zoomDeltaRatio;
            if (avatarMoveController != null && value == 0.0f)
            {
                avatarMoveController.ForceUpdateMainCameraRotationWithViewCamera();
            }
        }

        private void UpdatePerspectiveSwitchButtonMode()
        {
            if (inRoomControlBar)
            {
                // The button is set to first-person mode only when the ratio is exactly 0; any
                // zoom-out, however small, counts as the other mode.
                inRoomControlBar.SetPerspectiveSwitchButtonMode(zoomDeltaRatio == 0.0f);
            }
        }

        /// <summary>
        /// With no selected anchor the camera is left where it was, so this cannot clear a previous
        /// placement.
        /// </summary>
        private void UpdateViewCameraFollowContentWindow()
        {
            if (contentWindowPanel != null && contentWindowPanel.SelectedContentWindowAnchor != null)
            {
                viewCamera.transform.position = contentWindowPanel.SelectedContentWindowAnchor.transform.position;
                viewCamera.transform.eulerAngles = contentWindowPanel.SelectedContentWindowAnchor.transform.eulerAngles;
            }
        }

        private void HandleContentViewZoomingAndDragging()
        {
            // Writes enabled only when it changes, so calling this every frame does not toggle the
            // component again and again.
            void SetRenderImageDragableHandleEnable(bool isEnable)
            {
                if (renderImageDragableHandle.enabled != isEnable)
                {
                    renderImageDragableHandle.enabled = isEnable;
                }
            }

            // Leaving content view resets the image position and scale and sets the target scale
            // to 1, so the next visit starts unzoomed. contentViewZoomDeltaRatio is not reset
            // here, so the next zoom input continues from its old value.
            if (nowMode != CameraMode.ContentView)
            {
                rawImage.transform.localPosition = Vector3.zero;
                rawImage.transform.localScale = Vector3.one;
                contentViewImageTargetScale = 1.0f;
                SetRenderImageDragableHandleEnable(false);
                return;
            }
            if (isSupportScrollChangeView && !(inRoomControlBar && inRoomControlBar.IsAnyPanelVisible()))
            {
                SetRenderImageDragableHandleEnable(true);
                // Unlike the first-person path, this input is not inverted: scrolling up or
                // spreading the fingers raises the ratio and enlarges the image.
                float mouseScrollDeltaValue = Input.GetAxis("Mouse ScrollWheel");
                float deltaTouchInputFactor = CalcTwoTouchesInputDeltaFactor();
                float finalDeltaInputFactor = mouseScrollDeltaValue + deltaTouchInputFactor;
                if (finalDeltaInputFactor != 0.0f)
                {
                    contentViewZoomDeltaRatio += finalDeltaInputFactor;
                    contentViewZoomDeltaRatio = Mathf.Clamp01(contentViewZoomDeltaRatio);
                    contentViewImageTargetScale = Mathf.Lerp(contentViewImageScale_Min, contentViewImageScale_Max, contentViewZoomDeltaRatio);
                }
                // Only the x scale is read, because the image is always scaled uniformly below.
                float nowScaleValue = rawImage.transform.localScale.x;
                // Within 0.0001 of the target, easing stops and the scale is left unchanged.
                if (Mathf.Abs(contentViewImageTargetScale - nowScaleValue) < 0.0001f)
                {
                    return;
                }
                // t = 50·dt², clamped to [0.3,0.7]. At 60 fps dt≈0.0167, giving about 0.014, so
                // the floor of 0.3 applies and each frame closes 30% of the remaining gap. The
                // factor only rises above 0.3 below roughly 13 fps, and it reaches 0.7 when dt is
                // about 0.118 s or more.
                float t = 50.0f * Time.deltaTime * Time.deltaTime;
                t = Mathf.Clamp(t, 0.3f, 0.7f);
                rawImage.transform.localScale = Vector3.one * Mathf.Lerp(nowScaleValue, contentViewImageTargetScale, t);
            }
            else
            {
                SetRenderImageDragableHandleEnable(false);
            }
        }

        /// <summary>
        /// 計算雙指觸碰的手勢大小
        /// </summary>
        private float CalcTwoTouchesInputDeltaFactor()
        {
            // Returns the change since the last frame in the ratio of the current finger distance
            // to the starting distance. Any touch count other than exactly two gives 0.
            if (Input.touchCount != 2)
            {
                return 0.0f;
            }
            // 第一個觸摸點的信息獲取
            Touch touch1 = Input.GetTouch(0);
            // 第二個觸摸點的信息獲取
            Touch touch2 = Input.GetTouch(1);
            // 當兩個手指都剛剛開始放到屏幕上的時候
            float currentDistance = Vector2.Distance(touch1.position, touch2.position);
            var is1Began = touch1.phase == TouchPhase.Began;
            var is2Began = touch2.phase == TouchPhase.Began;
            // When either finger has just landed, the start distance is rebased and the last
            // factor reset to 1, so that frame returns 0 and no jump occurs.
            if (is1Began || is2Began)
            {
                twoTouchesStartDistance = currentDistance;
                lastTouchZoomInputFactor = 1.0f;
            }
            // 後續手指在屏幕上，及放開第一個時候
            float nowTouchZoomInputFactor = (currentDistance / twoTouchesStartDistance);
            float offset = nowTouchZoomInputFactor - lastTouchZoomInputFactor;
            lastTouchZoomInputFactor = nowTouchZoomInputFactor;
            return offset;
        }

        /// <summary>
        /// Clears the temporary don't-show-again flag, then fills the localized message with value.
        /// The message key is also passed as the dialog's title-key argument. The resulting
        /// confirm/cancel dialog with a checkbox is tagged with the main-screen goal, so its answer
        /// is routed to that case.
        /// </summary>
        private void DisplayMainScreenPresenterNotifyCommonMenu(string value)
        {
            // 在詢問是否上台時, 如果有開啟 Don't show this again, 進房時會被設成 false
            isDontShowAgainSharingNotifyTempData = false;

            string title = "STRING_Viewer_MessageMenu_BigScreenCheck_Msg";
            string msg = LanguageManager.Instance.GetTextValue(title);
            msg = string.Format(msg, value);
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(LanguageManager.Instance.GetTextValue(""), msg, title,
                CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomMainScreenActive, VRMeeting.Dialog.VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBoxOption, "STRING_Viewer_MessageMenu_Btn_Confirm", "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"));
        }

        /// <summary>
        /// Matches the main-screen variant above except for its goal,
        /// NonVrInRoomWebViewScreenActive.
        /// </summary>
        private void DisplayWebViewScreenPresenterNotifyCommonMenu(string value)
        {
            // 在詢問是否上台時, 如果有開啟 Don't show this again, 進房時會被設成 false
            isDontShowAgainSharingNotifyTempData = false;

            var title = "STRING_Viewer_MessageMenu_BigScreenCheck_Msg";
            string msg = LanguageManager.Instance.GetTextValue(title);
            msg = string.Format(msg, value);
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(LanguageManager.Instance.GetTextValue(""), msg, title,
                CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomWebViewScreenActive, VRMeeting.Dialog.VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBoxOption, "STRING_Viewer_MessageMenu_Btn_Confirm", "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"));
        }

        /// <summary>
        /// Returns true unless the dialog manager reports don't-show-again for SwitchCameraDialog.
        /// A missing manager also means the notice is shown.
        /// </summary>
        private bool IsNeedDisplayPresenterNotify()
        {
            if (VRMeetingDialogManager.instance != null)
            {
                string choice = "";
                return !VRMeetingDialogManager.instance.GetDontShowAgain("SwitchCameraDialog", out choice);
            }

            return true;
        }

        /// <summary>
        /// The return value of GetDontShowAgain is ignored and only the stored choice is read. The
        /// result is true only for "DialogOptionOk", and false when the manager is missing.
        /// </summary>
        private bool IsAlwaysSwitchPresentWhenSharing()
        {
            if (VRMeetingDialogManager.instance != null)
            {
                string choice = "";
                VRMeetingDialogManager.instance.GetDontShowAgain("SwitchCameraDialog", out choice);

                if (choice == "DialogOptionOk")
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsEverTeachViewerModeActionTutorial()
        {
            // Each link of the chain is null-checked, so any missing piece reads as "not yet
            // taught".
            return (VRMeetingDataManager.instance != null &&
                    VRMeetingDataManager.instance.PersonalSavedData != null &&
                    VRMeetingDataManager.instance.PersonalSavedData.CurrentData != null &&
                    VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting != null &&
                    VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.viewerModeActionTutorial);
        }

        private void UpdateEverTeachViewerModeActionTutorialStatus(bool value)
        {
            // The flag is written and saved to the server only when the whole chain exists;
            // otherwise the call does nothing apart from the guard.
            if (VRMeetingDataManager.instance != null &&
                VRMeetingDataManager.instance.PersonalSavedData != null &&
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData != null &&
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting != null)
            {
                Debug.Log("[OnlineRoomStateCanvasController::UpdateEverTeachViewerModeActionTutorialStatus] value:" + value);
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.viewerModeActionTutorial = value;
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }
        }

        /// <summary>
        /// Returns null when there is no content window panel, so callers must handle a null array.
        /// </summary>
        private string[] OnGetViewerCastingPresenterIds()
        {
            if (contentWindowPanel != null)
            {
                return contentWindowPanel.GetCastingPresenterIds();
            }
            return null;
        }

        private void OnUserActionPrivateTalkButtonClick(string userId)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnUserActionPrivateTalkButtonClick] userId:" + userId);
            // Nothing happens without the action menu. Setting isUiButtonClick makes
            // HandleUiAutoHideLogic count the click as activity, so the icons show or stay shown.
            if (userActionMenu != null)
            {
                isUiButtonClick = true;
                userActionMenu.SetUiVisible(false);
                EventBus.TriggerEvent(new PrivateTalkMenuEvent(userId, true));
            }
        }

        private void OnUserActionPinButtonClick(string userId, bool isPinned)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnUserActionPinButtonClick] userId:" + userId);
            // Follows the private-talk handler, but raises a pin event that carries isPinned.
            if (userActionMenu != null)
            {
                isUiButtonClick = true;
                userActionMenu.SetUiVisible(false);
                EventBus.TriggerEvent(new ViewerModeUserPinEvent(userId, isPinned));
            }
        }

        private void OnLeave360VideoButtonClick()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnLeave360VideoButtonClick]");
            // Leaves both 360 modes: it hides the video sphere if shown, then, for a 360 image,
            // hides the sphere on each content window.
            if (Video360SphereManager.Instance.IsShow)
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnLeave360VideoButtonClick] Detect video 360 mode, force leave video 360.");
                Video360SphereManager.Instance.Hide();
            }
            if (VRMeetingDataManager.instance.UsersData.Me.IsPlaying360Image)
            {
                List<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowBaseController> contentWindows = ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetContentWindows();
                for (int i = 0; i < contentWindows.Count; i++)
                {
                    // 1, 取得event.ContentIndex 所屬的ContentWindow
                    PDSContentWindowPicMenuController contentWindow = (contentWindows[i] as PDSContentWindowPicMenuController);
                    if (null != contentWindow)
                    {
                        Debug.Log("[OnlineRoomStateCanvasController::OnLeave360VideoButtonClick] Detect image 360, force levae 360 mode.");
                        contentWindow.Hide360ImageSphere();
                    }
                }
            }
            // Refreshed after both exits, so the hint icon and control-bar buttons reflect the new
            // state.
            Handle360VideoHintIconVisible();
            UpdateInRoomControlBarButtonsInteractable();
        }

        private void Handle360VideoHintIconVisible()
        {
            if (viewer360HintController == null)
            {
                return;
            }
            // The hint shows only in first person while a 360 video or image is active; every
            // other mode hides it.
            if (nowMode == CameraMode.FirstPerson)
            {
                bool isInWatchingVideo = Video360SphereManager.Instance.IsShow || VRMeetingDataManager.instance.UsersData.Me.IsPlaying360Image;
                viewer360HintController.SetUiVisible(isInWatchingVideo);
                return;
            }
            viewer360HintController.SetUiVisible(false);
        }

        private void OnVfbTutorialFinish()
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnVfbTutorialFinish]");
            // Marks the tutorial as taught and saves it to the server before hiding the tutorial
            // UI.
            UpdateEverTeachViewerModeActionTutorialStatus(true);
            vfbTutorialService.SetUiVisible(false);
        }

        private void DoJoinRoomByPortal()
        {
            Debug.Log("[OnlineRoomStateCanvasController][DoJoinRoom]");
            // Without stored next-room info nothing is raised.
            if (tempNextRoomInfo == null)
            {
                Debug.Log("[OnlineRoomStateCanvasController][DoJoinRoom] Room info is null");
                return;
            }

            Vector3 invalidVector = new Vector3(-999f, -999f, -999f);
            // Only the room id, token and guest code come from tempNextRoomInfo. The remaining
            // arguments are empty strings, nulls, a zero vector and a vector of -999 components.
            ViverseSuperAppPortalModel portalInfo = new ViverseSuperAppPortalModel(
                                        tempNextRoomInfo.roomId,
                                        tempNextRoomInfo.token,
                                        tempNextRoomInfo.guestCode,
                                        "",
                                        invalidVector,
                                        Vector3.zero,
                                        "", "", "", "", "", "",
                                        null,
                                        "", "")
            {
                sceneKey = "",
            };
            EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(portalInfo, null));
        }

        private void DoUiHide(bool value)
        {
            // true hides the control-bar icons, live captions, content-view title and canvas
            // icons, and false shows them. Both ways reset the idle timer, so the countdown
            // restarts.
            if (value == true)
            {
                inRoomControlBar.HideIcon();
                onlineRoomCanvasView.HideLiveCaptionLayoutGroup();
                contentWindowPanel.HideConentViewTitle();
                onlineRoomCanvasView.HideIcon();
                isHideIcon = true;
                accumulatedNotMoveTimer = 0.0f;
            }
            else
            {
                inRoomControlBar.ShowIcon();
                onlineRoomCanvasView.ShowLiveCaptionLayoutGroup();
                contentWindowPanel.ShowConentViewTitle();
                onlineRoomCanvasView.ShowIcon();
                isHideIcon = false;
                accumulatedNotMoveTimer = 0.0f;
            }

            if (avatarMoveController != null)
            {
                // The joystick centre fades in while the icons are hidden. During a tutorial step
                // that allows movement it is forced off.
                bool isEnableJoyStick = isHideIcon;
                if (vfbTutorialService != null && vfbTutorialService.IsInTutorial())
                {
                    if (vfbTutorialService.IsAllowMove())
                    {
                        isEnableJoyStick = false;
                    }
                }
                avatarMoveController.FadeInOutJoyStickCenter(isEnableJoyStick);
            }
        }

        private void HandleUiAutoHideLogic()
        {
            // && binds tighter than ||, so "not content view and a panel is visible" is one
            // condition. Any of these cases hides the UI and zeroes the mouse delta for this
            // frame. This return also skips updating previousMousePos, which keeps its older
            // value.
            if (SendLogUI.activeInHierarchy || actionTutorialUI.activeInHierarchy || nowMode == CameraMode.PowerSave
                || (vfbTutorialService != null && vfbTutorialService.IsNeedHideControlBar())
                || nowMode != CameraMode.ContentView && inRoomControlBar != null && inRoomControlBar.IsAnyPanelVisible()
                || avatarMoveController != null && avatarMoveController.IsSupportJoyStickMove && avatarMoveController.IsJoyStickPressing)
            {
                DoUiHide(true);
                deltaMousePos = Vector3.zero;
                return;
            }
            
            // The frame's mouse delta is compared against 1 pixel to tell movement from stillness.
            // HandlePowerSaveLogic reads the same field.
            deltaMousePos = Input.mousePosition - previousMousePos;
            if (isHideIcon)
            {
                if (deltaMousePos.x > 1.0f || deltaMousePos.y > 1.0f
                    || isAnyButtonHovering() 
                    || (vfbTutorialService != null && vfbTutorialService.IsInTutorial() && vfbTutorialService.IsNeedDisplayControlBar())
                    || isMouseClickDetected || isUiButtonClick)
                {
                    // The UI reappears only while the app has focus, so activity in the background
                    // does not reveal it.
                    if (Application.isFocused)
                    {
                        DoUiHide(false);
                    }
                }
            }
            else
            {
                // Idle frames add up time until uiAutoHidePeriod seconds pass, then the UI hides.
                // Any movement, hover or click resets the count.
                if (deltaMousePos.x <= 1.0f && deltaMousePos.y <= 1.0f
                    && !isAnyButtonHovering() && !isMouseClickDetected && !isUiButtonClick)
                {
                    accumulatedNotMoveTimer += Time.deltaTime;
                    if (accumulatedNotMoveTimer >= uiAutoHidePeriod)
                    {
                        DoUiHide(true);
                    }
                }
                else
                {
                    accumulatedNotMoveTimer = 0.0f;
                }
            }
            previousMousePos = Input.mousePosition;
        }

        private bool IsDetectUserInteraction()
        {
            // Input.anyKey is also true while a mouse button is held, so clicks count as
            // interaction.
            if (Input.anyKey == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Uses deltaMousePos as last set by HandleUiAutoHideLogic, so it depends on that method
        /// having run first.
        /// </summary>
        private void HandlePowerSaveLogic()
        {
            if (!isSupportPowerSaveMode)
            {
                return;
            }
            if (nowMode == CameraMode.PowerSave)
            {
                // Movement, a key, or visible content-view UI wakes the viewer while focused:
                // power-save mode turns off, first person returns, the camera is enabled and the
                // timer resets.
                if (deltaMousePos.x > 1.0f || deltaMousePos.y > 1.0f || IsDetectUserInteraction() || contentWindowPanel.IsContentViewUiVisible)
                {
                    if (Application.isFocused)
                    {
                        NoneVRPlayerUtils.SetPowerSaveModeActive(false);
                        SetFirstPersonView();
                        SetViewCameraActive(true);
                        powerSaveTimer = 0.0f;
                    }
                }
            }
            else
            {
                // Content view never enters power save; its timer is held at 0.
                if (nowMode == CameraMode.ContentView)
                {
                    powerSaveTimer = 0.0f;
                    return;
                }

                if (deltaMousePos.x <= 1.0f && deltaMousePos.y <= 1.0f)
                {
                    if (!IsDetectUserInteraction() && !contentWindowPanel.IsContentViewUiVisible)
                    {
                        // After powerSavePeriod idle seconds the power-save view is set and the
                        // camera disabled. On the next frame the mode is PowerSave, so the wake
                        // branch above takes over.
                        powerSaveTimer += Time.deltaTime;
                        if (powerSaveTimer >= powerSavePeriod)
                        {
                            SetPowerSaveView();
                            SetViewCameraActive(false);
                            NoneVRPlayerUtils.SetPowerSaveModeActive(true);
                        }
                        return;
                    }
                }
                // Any movement, key or visible content-view UI restarts the idle count.
                powerSaveTimer = 0.0f;
            }
        }

        private bool IsCurrentWindowIconic()
        {
            // A main window whose position has both coordinates negative is treated as minimized.
            if (Screen.mainWindowPosition.x < 0)
            {
                if (Screen.mainWindowPosition.y < 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnApplicationFocus(bool focus)
        {
            // The method does nothing unless dynamic frame rate is enabled, and IsCurrentFocus is
            // set only in that case.
            if (!isDynamicFrameRate)
            {
                return;
            }
            Debug.Log("[OnlineRoomStateCanvasController::OnApplicationFocus] Focus:" + focus);
            IsCurrentFocus = focus;

            // Three cases: unfocused and already minimized turns on power save and disables the
            // camera; unfocused only turns on power save and starts polling; focused re-enables
            // the camera and turns off power save.
            if (!focus && IsCurrentWindowIconic())
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnApplicationFocus] app is iconical directly, downgrade FPS and inactive camera");
                NoneVRPlayerUtils.SetPowerSaveModeActive(true);
                SetViewCameraActive(false);
            }
            else if (!focus)
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnApplicationFocus] app is not focused, downgrade FPS");
                NoneVRPlayerUtils.SetPowerSaveModeActive(true);
                // A new polling coroutine starts on each loss of focus while the window is not
                // minimized.
                StartCoroutine(PollingWindowMinimized());
            }
            else
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnApplicationFocus] app is focused, upgrade FPS");
                SetViewCameraActive(true);
                NoneVRPlayerUtils.SetPowerSaveModeActive(false);
            }
        }
        /// <summary>
        /// Waits one frame, then checks once per second until focus returns or the window is
        /// minimized. The camera is disabled only in the minimized case.
        /// </summary>
        private IEnumerator PollingWindowMinimized()
        {
            yield return null;
            while (!IsCurrentFocus && !IsCurrentWindowIconic())
            {
                yield return new WaitForSeconds(1.0f);
            }
            if (IsCurrentWindowIconic())
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnApplicationFocus] app is also iconical, inactive camera");
                SetViewCameraActive(false);
            }
            Debug.Log("[OnlineRoomStateCanvasController::OnApplicationFocus] app is focused, polling finished");
        }

        private void HandleAgoraAudioResetLogic()
        {
        }

        private void HandleViewCameraEnableLogic()
        {
            if (viewCamera == null || settingsPanel == null)
            {
                return;
            }
            // Every viewCameraCheckPeriod seconds, re-enables the camera if it is off while
            // settings are hidden and the mode is not power save. This recovers a camera that was
            // left disabled.
            viewCameraCheckTimer += Time.deltaTime;
            if (viewCameraCheckTimer > viewCameraCheckPeriod)
            {
                viewCameraCheckTimer = 0.0f;
                if (!viewCamera.enabled && settingsPanel.IsSettingsUiVisible == false && nowMode != CameraMode.PowerSave)
                {
                    Debug.Log("[OnlineRoomStateCanvasController::HandleViewCameraEnableLogic] Detect un-expected case, force open view camera.");
                    SetViewCameraActive(true);
                }
            }
        }

        private void SetSelfPersonalSpaceUiVisible(bool value)
        {
            // SetGameObjectActive applies the visibility to the self personal-space UI object.
            SetGameObjectActive(selfPersonalSpaceUi, value);
        }

        private void HandleSelfAvatarFullBodyVisible()
        {
            if (renderFullAvatarBodyController == null)
            {
                return;
            }
            // The full-body render turns on in first person once the offset is at least 0.1 units;
            // at ratio 0 the offset is zero, so it stays off.
            var isShowHalfBody = nowMode == CameraMode.FirstPerson && firstPersonCameraCurrentOffset.magnitude >= 0.1f;
            renderFullAvatarBodyController.enabled = isShowHalfBody;
        }

        private void HandleViewCameraBackgroundVisible()
        {
            if (viewCameraBackgroundMaker == null)
            {
                return;
            }

            // Content view always hides the background maker.
            if (nowMode == CameraMode.ContentView)
            {
                if (viewCameraBackgroundMaker.IsUiVisible())
                {
                    viewCameraBackgroundMaker.SetUiVisible(false);
                }
                return;
            }

            if (nowMode == CameraMode.FirstPerson)
            {
                // In first person the background shows only while a VR panel is visible and the
                // offset equals VIEW_CAMERA_FAR_AWAY_POSITION exactly. Its root transform is
                // updated only when it changes from hidden to shown. Other modes leave it
                // unchanged.
                if (IsAnyVrPanelVisible && firstPersonCameraCurrentOffset == VIEW_CAMERA_FAR_AWAY_POSITION)
                {
                    if (!viewCameraBackgroundMaker.IsUiVisible())
                    {
                        viewCameraBackgroundMaker.SetUiVisible(true);
                        viewCameraBackgroundMaker.UpdateUiRootTransform(true);
                    }
                    return;
                }

                if (viewCameraBackgroundMaker.IsUiVisible())
                {
                    viewCameraBackgroundMaker.SetUiVisible(false);
                }
            }
        }

        private ViewerRoomInfo GenerateViewerRoomInfo(OrgMeetingAndTypeModel vfbRoomData)
        {
            // A null input gives null; otherwise the six fields are copied into a new
            // ViewerRoomInfo.
            if (vfbRoomData == null)
            {
                return null;
            }
            return new ViewerRoomInfo(vfbRoomData.roomId, vfbRoomData.name, vfbRoomData.hostCode, vfbRoomData.partCode, vfbRoomData.roomToken, vfbRoomData.customScene);
        }

        private IEnumerator RetrieveVBOrgMeetingRoomDataCoroutine()
        {
            // Note currentFileRoomToken has been set in previous flow. 
            string currentFileRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null? VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token : "";
            // Stops at once when there is no file room token.
            if (string.IsNullOrEmpty(currentFileRoomToken))
            {
                Debug.Log("[OnlineRoomStateCanvasController::RetrieveVBOrgMeetingRoomDataCoroutine] Stop coroutine due to file room token is empty.");
                yield break;
            }

            yield return null;
            int checkTime = 0;
            OrgMeetingAndTypeModel vfbCurrentRoomData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentFileRoomToken);
            // Polls every 2 s. checkTime runs from 0 to 10, allowing up to 11 waits, about 22 s,
            // before giving up.
            while (vfbCurrentRoomData == null && checkTime <= 10)
            {
                yield return new WaitForSeconds(2f);
                vfbCurrentRoomData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentFileRoomToken);
                checkTime++;
            }
            // get current vfb room data successfully
            if (vfbCurrentRoomData != null)
            {
                // for Viverse for Business only
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(currentFileRoomToken))
                {
                    Debug.Log("[OnlineRoomStateCanvasController::RetrieveVBOrgMeetingRoomDataCoroutine] It's dynamic session.");
                    // A dynamic session points to its container room through belongToContainer.
                    // The container is fetched only when it is not already cached.
                    string dynamicContainerRoomToken = vfbCurrentRoomData.belongToContainer;
                    OrgMeetingAndTypeModel vfbDynamicParentRoom = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(dynamicContainerRoomToken);
                    if (vfbDynamicParentRoom == null)
                    {
                        // The request completes asynchronously, so the coroutine ends before
                        // theDynamicContainerRoomInfo is filled.
                        RetrieveVBOrgMeetingRoomData(dynamicContainerRoomToken);
                    }
                }
                else
                {
                    Debug.Log("[OnlineRoomStateCanvasController::RetrieveVBOrgMeetingRoomDataCoroutine] Not in dynamic session, do nothing in this coroutine.");
                }
            }
            else
            {
                Debug.Log("[OnlineRoomStateCanvasController::RetrieveVBOrgMeetingRoomDataCoroutine] Stop coroutine due to can't get current vfb room data.");
            }
        }

        private void RetrieveVBOrgMeetingRoomData(string roomToken)
        {
            Debug.Log("[OnlineRoomStateCanvasController::RetrieveVBOrgMeetingRoomData] Start to query the dynamic session's container info.");
            RetrieveOrgMeetingTypeByRoomTokenInputData inputData = new RetrieveOrgMeetingTypeByRoomTokenInputData();
            inputData.roomToken = roomToken;

            VrMeetingWebServiceHelperForCustomScene webServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
            // On success the JSON reply is parsed into theDynamicContainerRoomInfo; if parsing
            // throws, the exception is logged and the field keeps its old value. On a request
            // error the field is set to null.
            webServiceHelper.RetrieveOrgMeetingTypeByRoomTokenRequest(inputData,
            delegate (string inStr)
            {
                try
                {
                    theDynamicContainerRoomInfo = JsonUtility.FromJson<OrgMeetingAndTypeModel>(inStr);
                    Debug.Log("[OnlineRoomStateCanvasController::RetrieveVBOrgMeetingRoomData] Query the dynamic session's container info complete.");
                }
                catch (Exception e)
                {
                    Debug.LogError($"[OnlineRoomStateCanvasController::RetrieveVBOrgMeetingRoomData] e : {e.Message}");
                }
            },
            delegate (string inErr)
            {
                Debug.LogError($"[OnlineRoomStateCanvasController::RetrieveVBOrgMeetingRoomData] inErr : {inErr}, back to vfb personal office");
                theDynamicContainerRoomInfo = null;
            });
        }

        private void ControlLogoAndCanvasVisible(bool value)
        {
            Debug.Log(string.Format("[OnlineRoomStateCanvasController::ControlLogoAndCanvasVisible] value:{0}", value));
            if (uiCanvas != null)
            {
                // true draws the canvas at sorting order 1 and hides the centre logo; false uses
                // -1 and shows the logo. Both steps are skipped when uiCanvas is null.
                uiCanvas.sortingOrder = value ? 1 : -1;
                VRMeeting2DMenuManager.instance.ShowCenterLogo(!value);
            }
        }
    }
}
