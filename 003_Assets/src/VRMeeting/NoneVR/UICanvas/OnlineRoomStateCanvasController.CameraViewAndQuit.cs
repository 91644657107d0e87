/*
 * Drives the non-VR in-room view. It switches the on-screen view camera between first-person,
 * content-window and power-save framings, draws one cursor per laser pen over the selected content
 * window, and handles the quit, mute, stand/sit and hover buttons. SetCameraView is the hub: the
 * Set*View helpers call it, it fills nowCamParms and applies them through SetCameraParms, then
 * refreshes avatar visibility, the power-save mask, the joystick icon and the control-bar buttons.
 * The shared nowMode field is also read by the laser-pen handler and the camera button, so a mode
 * change at once decides whether pen cursors are drawn. Quitting goes from QuitClicked to a
 * Display*QuitDialog that raises OpenCommonMessageMenuEvent, or straight to LeaveMeeting, which
 * either joins a container room through a portal or falls back to BackToPersonalOffice.
 */
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu;
using VRMeeting.PDS.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    public partial class OnlineRoomStateCanvasController : MenuController
    {
        /* 雷射筆的 cursor */
        private void OnViewerContentWindowLaserPenCursorEvent(ViewerContentWindowLaserPenCursorEvent theEvent)
        {
            // Keeps one cursor per laser pen in ContentWindowCursors, keyed by laserPenInstanceId.
            // The pen's cursor is hidden and the method returns when the view is not ContentView,
            // when the ray misses, or when the ray hits a content window other than the selected
            // one. Otherwise the pen's cursor is reused or created, coloured, scaled and moved
            // onto the event's cursorObject pose.
            ViewerContentWindowCursor outViewerContentWindowCursor = null;

            // Outside ContentView the view camera is not framing a content window, so any cursor
            // already made for this pen is deactivated rather than destroyed and can be shown
            // again later.
            if (nowMode != CameraMode.ContentView)
            {
                if (ContentWindowCursors.TryGetValue(theEvent.laserPenInstanceId, out outViewerContentWindowCursor))
                {
                    outViewerContentWindowCursor.gameObject.SetActive(false);
                }
                return;
            }

            // A miss hides only this pen's cursor; cursors belonging to other pens keep their
            // state.
            if (theEvent.isHit == false)
            {
                if (ContentWindowCursors.TryGetValue(theEvent.laserPenInstanceId, out outViewerContentWindowCursor))
                {
                    outViewerContentWindowCursor.gameObject.SetActive(false);
                }
                return;
            }
            else
            {
                // The selected-window check runs only when the hit transform and its parent both
                // exist. If no PDSUiStackObj is found above the hit, or no window is selected, the
                // check is skipped and the cursor is shown.
                if (theEvent.hitTargetTrans != null &&
                    theEvent.hitTargetTrans.parent != null)
                { // 雷射筆打到某個東西
                    PDSUiStackObj uiStackObj = theEvent.hitTargetTrans.GetComponentInParent<PDSUiStackObj>();

                    // Windows are compared by GameObject instance ID. For example, a pen pointing
                    // at window A while window B is selected hides that pen's cursor instead of
                    // drawing it over B's view.
                    if (uiStackObj != null && contentWindowPanel.SelectedContentWindowGameObject != null &&
                        uiStackObj.gameObject.GetInstanceID() != contentWindowPanel.SelectedContentWindowGameObject.GetInstanceID())
                    {// 雷射筆打到的不是目前選中的content window
                        if (ContentWindowCursors.TryGetValue(theEvent.laserPenInstanceId, out outViewerContentWindowCursor))
                        {
                            outViewerContentWindowCursor.gameObject.SetActive(false);
                        }
                        return;
                    }
                }

                // The lookup comes first so each pen keeps a single cursor object. A new one,
                // labelled with the event's userName, is created only on the pen's first visible
                // hit.
                if (ContentWindowCursors.TryGetValue(theEvent.laserPenInstanceId, out outViewerContentWindowCursor))
                {
                    // the cursor has already exist
                }
                else
                {
                    outViewerContentWindowCursor = CreateContentWindowCursor(theEvent.laserPenInstanceId, theEvent.userName);
                }

                // The cursor scale follows the world-space x scale of the selected window, so a
                // window with lossyScale.x of 2 passes 2 to SetSize.
                float size = contentWindowPanel.SelectedContentWindowGameObject.transform.lossyScale.x;

                // Covers CreateContentWindowCursor returning null; in that case nothing is shown.
                if (outViewerContentWindowCursor == null)
                {
                    Debug.LogError($"[OnlineRoomStateCanvasController::OnViewerContentWindowLaserPenCursorEvent] cursor is null.");
                    return;
                }

                outViewerContentWindowCursor.SetCursorColor(theEvent.cursorColor);
                outViewerContentWindowCursor.SetSize(size);
                // Position and rotation are copied in world space from the event's cursorObject,
                // so the cursor sits where the pen hit was resolved.
                outViewerContentWindowCursor.transform.position = theEvent.cursorObject.transform.position;
                outViewerContentWindowCursor.transform.rotation = theEvent.cursorObject.transform.rotation;

                // Activation comes last so the cursor never appears with an old colour, size or
                // pose.
                outViewerContentWindowCursor.gameObject.SetActive(true);
            }
        }

        public void UpdateTextureParamByQuality(VisualQuality quality)
        {
            // The quality argument is only logged. currentRenderQuality is always set to High, so
            // the switch below takes the High branch and the Mid and Low branches are not reached
            // through this method.
            currentRenderQuality = VisualQuality.High; // Only one parameter in current version
            Debug.Log($"[OnlineRoomStateCanvasController::UpdateTextureParamByQuality] value:{quality}, set quality to:{currentRenderQuality}");

            // Each quality pairs a RawImage material with a camera render texture. Both are
            // changed together so the image displays the texture the camera now renders into.
            switch (currentRenderQuality)
            {
                case VisualQuality.High:
                    rawImage.material = image_MatHigh;
                    viewCamera.targetTexture = camRT_High;
                    break;
                case VisualQuality.Mid:
                    rawImage.material = image_MatMid;
                    viewCamera.targetTexture = camRT_Mid;
                    break;
                case VisualQuality.Low:
                    rawImage.material = image_MatLow;
                    viewCamera.targetTexture = camRT_Low;
                    break;
                default:
                    // Should Not reached here !
                    Debug.LogError($"[OnlineRoomStateCanvasController::UpdateTextureParamByQuality] Unexpect quality:{currentRenderQuality.ToString()}");
                    break;
            }

            // Once the target texture has changed, the avatar move controller is handed the new
            // texture so its size matches what viewCamera now renders to.
            if (avatarMoveController != null && viewCamera != null)
            {
                avatarMoveController.UpdateRenderTextureSize(viewCamera.targetTexture);
            }
        }

        private void UpdateTextureParamByCurrentQualitySetting()
        {
            // Reads the stored visual-quality setting and reapplies it; SetCameraView uses this
            // when the view leaves ContentView.
            VisualQuality currentQuality = PDSSettingsUtils.GetVisualQuality();
            UpdateTextureParamByQuality(currentQuality);
        }

        public void SetCameraView(CameraMode newMode)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::SetCameraView] new mode:{newMode}");

            // This check reads nowMode before the assignment below overwrites it. If it ran after
            // the assignment it could never see the old ContentView mode, and the render quality
            // would not be refreshed on leaving.
            if (nowMode == CameraMode.ContentView && newMode != CameraMode.ContentView
            )
            { // leave content view state, need to update render quality
                Debug.Log($"[OnlineRoomStateCanvasController::SetCameraView] Force update render quality when leave content view.");
                UpdateTextureParamByCurrentQualitySetting();
            }

            nowMode = newMode;

            // FirstPerson copies the HMD camera head's world position and Euler angles into a
            // perspective camera with the default rect, every layer (mask -1 has all bits set) and
            // skybox clearing. The pose is sampled once here; with no parent the camera does not
            // follow the head afterwards.
            if (nowMode == CameraMode.FirstPerson)
            {
                var cameraHeadObj = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                nowCamParms.SetParms(
                    false,
                    0.0f,
                    null,
                    cameraHeadObj.position,
                    cameraHeadObj.eulerAngles,
                    DefaultRect,
                    -1,// all layer mask
                    CameraClearFlags.Skybox);
                // The same nowCamParms object is refilled for every mode and applied at once.
                SetCameraParms(nowCamParms);
            }
            else if (nowMode == CameraMode.ContentView)
            {
                Vector3 anchorPosition = contentWindowPanel.SelectedContentWindowAnchor.transform.position;
                Vector3 anchorAngle = contentWindowPanel.SelectedContentWindowAnchor.transform.eulerAngles;

                // Only the 2DBigScreen layer bit is set. If that layer is index 8, the mask is 1
                // << 8 = 256, so the camera renders only objects on that layer.
                int contentLayerMask = 1 << LayerMask.NameToLayer("2DBigScreen");

                // ContentView uses an orthographic camera placed on the selected window's anchor,
                // with a full-screen rect and solid-colour clearing. Its orthographic size comes
                // from the anchor's x world scale through ConvertContentWindowScaleToCameraSize.
                float size = ConvertContentWindowScaleToCameraSize(contentWindowPanel.SelectedContentWindowAnchor.transform.lossyScale.x);

                nowCamParms.SetParms(
                    true,
                    size,
                    null,
                    anchorPosition,
                    anchorAngle,
                    new Rect(0, 0, 1, 1),
                    contentLayerMask,
                    CameraClearFlags.SolidColor);
                SetCameraParms(nowCamParms);
            }
            else if (nowMode == CameraMode.PowerSave)
            {
                // PowerSave keeps the head pose but uses mask 0, so no layer is drawn and only the
                // solid clear colour remains.
                var cameraHeadObj = VRSystem.instance.HmdManager.CameraHeadObj.transform;

                nowCamParms.SetParms(
                    false,
                    0.0f,
                    null,
                    cameraHeadObj.position,
                    cameraHeadObj.eulerAngles,
                    DefaultRect,
                    0,// no layer shows
                    CameraClearFlags.SolidColor);
                SetCameraParms(nowCamParms);
            }
            else
            {
                // God, WebView and any other mode land here. Camera parameters keep their previous
                // values, but nowMode has already changed and the steps below still run.
                Debug.Log($"[OnlineRoomStateCanvasController::SetCameraView] Unexpect case. It should not happen in this time.");
            }

            // The follow-up steps run for every mode, so avatar visibility, the power-save mask
            // and the 360 video hint all reflect the new nowMode.
            HandleSelfAvatarFullBodyVisible();

            if (rawImage != null)
            {
                // In PowerSave the rendered image stops receiving pointer raycasts and the
                // power-save mask is shown over it; every other mode reverses both.
                rawImage.raycastTarget = (nowMode == CameraMode.PowerSave) ? false : true;
            }
            onlineRoomCanvasView.SetPowerSaveMaskVisible((nowMode == CameraMode.PowerSave) ? true : false);
            Handle360VideoHintIconVisible();

            // The joystick is handled only when the controller exists and supports joystick
            // movement. Entering ContentView stops any movement in progress and hides the icon, so
            // the avatar cannot keep moving while the view is fixed on a window.
            if (avatarMoveController != null && avatarMoveController.IsSupportJoyStickMove)
            {
                if (nowMode == CameraMode.ContentView)
                {
                    avatarMoveController.ForceStopJoyStickMove();
                    avatarMoveController.SetJoyStickIconVisible(false);
                }
                else
                {
                    bool vrPanelVisible = IsAnyVrPanelVisible;

                    if (!avatarMoveController.IsJoyStickIconVisible() && !vrPanelVisible && !isHostLockTeleport)
                    { // need to check, because SetParmsByMeetingKitValue may call AvatarMoveController::SetJoyStickIconVisible already.
                      // Also, if vr context panel is visible, we should not display joy stick icon.
                      // In LockTeleport, we also should not display joy stick icon.
                        avatarMoveController.SetJoyStickIconVisible(true);
                    }
                }
            }

            // This runs last, so button interactability is computed from the final mode and
            // joystick state.
            UpdateInRoomControlBarButtonsInteractable();
        }

        public void SetCameraParms(CameraParms camParms)
        {
            // Every field of camParms is copied onto viewCamera. orthographicSize is written even
            // in perspective modes, where Unity ignores it.
            viewCamera.cullingMask = camParms.LayerMask;
            viewCamera.orthographic = camParms.Orthographic;
            viewCamera.orthographicSize = camParms.OrthographicSize;
            viewCamera.rect = camParms.rect;
            viewCamera.clearFlags = camParms.clearFlags;
            // With no parent the camera object is detached and placed in world space. With a
            // parent the same values become local offsets. Rotation is rebuilt from the Euler
            // angles with Quaternion.Euler.
            if (camParms.parent == null)
            {
                viewCameraObj.transform.SetParent(null);

                viewCameraObj.transform.position = camParms.CamPos;
                viewCameraObj.transform.rotation = Quaternion.Euler(camParms.CamRot.x, camParms.CamRot.y, camParms.CamRot.z);
            }
            else
            {
                viewCameraObj.transform.SetParent(camParms.parent);

                viewCameraObj.transform.localPosition = camParms.CamPos;
                viewCameraObj.transform.localRotation = Quaternion.Euler(camParms.CamRot.x, camParms.CamRot.y, camParms.CamRot.z);
            }

        }
        private void SetViewCameraActive(bool value)
        {
            // The enabled state is written and logged only when it actually changes, so repeated
            // calls with the same value do nothing.
            if (viewCamera != null)
            {
                if (viewCamera.enabled != value)
                {
                    Debug.Log($"[OnlineRoomStateCanvasController::SetViewCameraActive] value:{value.ToString()}");
                    viewCamera.enabled = value;
                }
            }
        }
        private void SetGodView()
        {
            // The Set*View helpers wrap SetCameraView; some of them add view-specific UI changes
            // after the mode switch.
            SetCameraView(CameraMode.God);
        }
        private void SetFirstPersonView()
        {
            SetCameraView(CameraMode.FirstPerson);
            // The minimize share item is shown again only when lastMinimizeItemId holds a
            // non-empty ID.
            onlineRoomCanvasView.SetMinimizeShareItemVisible(lastMinimizeItemId != "");
        }
        private void SetWebView()
        {
            SetCameraView(CameraMode.WebView);
        }
        private void SetContentView()
        {
            SetCameraView(CameraMode.ContentView);
            // This follows SetCameraView, because entering ContentView does not refresh quality
            // inside SetCameraView. The High texture is applied here, and the minimize share item
            // is hidden while a window fills the view.
            UpdateTextureParamByQuality(VisualQuality.High);
            onlineRoomCanvasView.SetMinimizeShareItemVisible(false);
        }

        private void SetPowerSaveView()
        {
            SetCameraView(CameraMode.PowerSave);
            // Power-save also closes the settings panel, the action tutorial and the send-log UI.
            // Each is touched only if it exists, and the last two only if they are active.
            if (settingsPanel != null)
            {
                settingsPanel.SetPanelActive(false);
            }
            if (actionTutorialUI != null && actionTutorialUI.activeSelf)
            {
                actionTutorialUI.SetActive(false);
            }
            if (SendLogUI != null && SendLogUI.activeSelf)
            {
                SendLogUI.SetActive(false);
            }
        }

        public void QuitClicked()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::QuitClicked]");

            // The dialog is chosen from the current room token. Org meeting data selects the
            // dynamic, persistent or container dialog, checked in that order. An org room of none
            // of these types, or a token with no org data, gets the general dialog.
            string tokenStr = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(tokenStr) != null)
            {
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(tokenStr))
                {// Dynamic Room
                    DisplayDynamicQuitDialog();
                }
                else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(tokenStr))
                {// Persistent Room
                    DisplayPersistentQuitDialog();
                }
                else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(tokenStr))
                {// Container
                    DisplayContainerQuitDialog();
                }
                else
                {
                    DisplayGeneralQuitDialog();
                }
            }
            else
            {
                Debug.Log($"[OnlineRoomStateCanvasController::QuitClicked] Can't find current vfb room data, open general quit dialog.");
                DisplayGeneralQuitDialog();
            }

            // Set after the dialog has been raised, marking that this click came from a UI button.
            isUiButtonClick = true;
        }

        private void DisplayGeneralQuitDialog()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::DisplayGeneralQuitDialog]");

            // When the user chose to always be asked, a confirm/cancel dialog with a checkbox
            // opens, and it receives both the localized text and its key. Otherwise the meeting is
            // left at once with no dialog.
            if (PDSSettingsUtils.GetAlwaysAskWhenLeaveMeeting())
            {// 設定為要問
                // The temporary flag mirrors the setting: false while asking, true when leaving
                // without asking.
                isDontShowAgainLeaveMeetingTempData = false;

                string title = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Title_LeaveMeeting");
                string content = "STRING_Viewer_InRoom_LeaveTheMeeting";
                EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                    title,
                    LanguageManager.Instance.GetTextValue(content),
                    content,
                    CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                    CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomQuit,
                    VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox,
                    "STRING_Viewer_MessageMenu_Btn_Confirm",
                    "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"));
            }
            else
            {// 設定為不用問
                isDontShowAgainLeaveMeetingTempData = true;

                // LeaveMeeting is called with the default General type here. Without a fast-pass
                // launch, this always ends in BackToPersonalOffice.
                LeaveMeeting();
            }
        }

        private void DisplayContainerQuitDialog()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::DisplayContainerQuitDialog]");

            // The building name starts as the room description and is replaced by the org meeting
            // name whenever org data exists for the token.
            string name = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.description;
            string tokenStr = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            var orgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(tokenStr);
            if (orgMeetingData != null)
            {
                name = orgMeetingData.name;
            }

            // The localized title template receives the name as its format argument. The body text
            // and its key are both empty, so the dialog carries only the title. This dialog
            // differs from the persistent and dynamic ones only in its DlgGoal value.
            string title = string.Format(LanguageManager.Instance.GetTextValue("STRING_Altatro_MessageMenu_Title_Leave_Building"), name);
            string content = "";
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                 title,
                 "",
                 content,
                 CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                 CommonMessageDlgCanvasController.DlgGoal.NonVrInContainerQuitDialog,
                 VRMeetingDialogManager.DialogType.Confirm,
                 "STRING_Viewer_MessageMenu_Btn_Confirm",
                 "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"));
        }

        private void DisplayPersistentQuitDialog()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::DisplayPersistentQuitDialog]");

            // Same name lookup as the container dialog: the room description is used unless org
            // data supplies a name.
            string name = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.description;
            string tokenStr = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            var orgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(tokenStr);
            if (orgMeetingData != null)
            {
                name = orgMeetingData.name;
            }

            // Same title and buttons as the container dialog, tagged with the persistent-room
            // DlgGoal.
            string title = string.Format(LanguageManager.Instance.GetTextValue("STRING_Altatro_MessageMenu_Title_Leave_Building"), name);
            string content = "";
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                 title,
                 "",
                 content,
                 CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                 CommonMessageDlgCanvasController.DlgGoal.NonVrInPeristentRoomQuitDialog,
                 VRMeetingDialogManager.DialogType.Confirm,
                 "STRING_Viewer_MessageMenu_Btn_Confirm",
                 "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"));
        }

        private void DisplayDynamicQuitDialog()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::DisplayDynamicQuitDialog]");

            // Same name lookup as the other building dialogs.
            string name = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.description;
            string tokenStr = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            var orgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(tokenStr);
            if (orgMeetingData != null)
            {
                name = orgMeetingData.name;
            }

            // Same title and buttons as the other building dialogs, tagged with the dynamic-room
            // DlgGoal.
            string title = string.Format(LanguageManager.Instance.GetTextValue("STRING_Altatro_MessageMenu_Title_Leave_Building"), name);
            string content = "";

            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                 title,
                 "",
                 content,
                 CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                 CommonMessageDlgCanvasController.DlgGoal.NonVrInDynamicRoomQuitDialog,
                 VRMeetingDialogManager.DialogType.Confirm,
                 "STRING_Viewer_MessageMenu_Btn_Confirm",
                 "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"));
        }

        private void DisplayClearWindowDialog()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::DisplayClearWindowDialog]");
            // The clear-space dialog uses ConfirmCancel with Clear and Keep button keys. It passes
            // both the localized message and its key, and its result is tagged
            // NonVrClearWindowsDialog.
            string title = LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_Title_ClearSpace");
            string content = "STRING_Viewer_MessageMenu_Message_ClearSpace";
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                 title,
                 LanguageManager.Instance.GetTextValue(content),
                 content,
                 CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                 CommonMessageDlgCanvasController.DlgGoal.NonVrClearWindowsDialog,
                 VRMeetingDialogManager.DialogType.ConfirmCancel,
                 "STRING_Viewer_MessageMenu_Btn_Clear",
                 "STRING_Viewer_MessageMenu_Btn_Keep"));
        }
        private void LeaveMeeting(ViewerVfbRoomType vfbRoomType = ViewerVfbRoomType.General)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::LeaveMeeting] type:{vfbRoomType}");

            // A fast-pass launch stops the application instead of moving to another room, and
            // skips every room lookup below.
            if (ExtendArgumentUtils.BHasFastPassTicket)
            {
                Debug.Log($"[OnlineRoomStateCanvasController::LeaveMeeting] Fast pass.");
                VRMeetingErrorHandlingManager.instance.StopApplication();
                return;
            }

            string tokenStr = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            // Without org data for the current token there is no container to return to, so every
            // room type falls back to the personal office.
            var orgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(tokenStr);
            if (orgMeetingData == null)
            {
                Debug.Log($"[OnlineRoomStateCanvasController::LeaveMeeting] Can't find current vfb room data, back to personal office.");
                BackToPersonalOffice();
                return;
            }

            // Dynamic rooms belong to a container. If the container ID is in OmcBuildings, the
            // user counts as the building owner and is sent back into the container through a
            // portal. A guest goes back only when IsGuestAndAllowBackToContainer allows it and
            // container data is available.
            if (vfbRoomType == ViewerVfbRoomType.Dynamic) // Create by container
            {
                string currentContainerId = orgMeetingData.belongToContainer;
                VRMeeting.Data.OrgMeetingAndTypeModel currentContainerRoomData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentContainerId);

                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.OmcBuildings.ContainsKey(currentContainerId))
                {// Exist in person building list, that consider as building owner
                    Debug.Log($"[OnlineRoomStateCanvasController::LeaveMeeting] In self build dynamic session.");
                    if (currentContainerRoomData != null)
                    {
                        // The container's room info is stored in tempNextRoomInfo before
                        // DoJoinRoomByPortal is called; every portal branch keeps this order.
                        tempNextRoomInfo = GenerateViewerRoomInfo(currentContainerRoomData);
                        DoJoinRoomByPortal();
                    }
                    else
                    {
                        Debug.Log($"[OnlineRoomStateCanvasController::LeaveMeeting] Can't find container room data, back to personal office.");
                        BackToPersonalOffice();
                    }
                }
                else
                {
                    bool isSupportBackContainer = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsGuestAndAllowBackToContainer();
                    Debug.Log($"[OnlineRoomStateCanvasController::LeaveMeeting] Not in self building dynamic session, IsSupportBackContainer:{isSupportBackContainer}");
                    if (isSupportBackContainer && (currentContainerRoomData != null || theDynamicContainerRoomInfo != null))
                    {
                        // Looked-up container data is preferred; theDynamicContainerRoomInfo is
                        // used only when the lookup returned null.
                        tempNextRoomInfo = currentContainerRoomData != null ? GenerateViewerRoomInfo(currentContainerRoomData) : GenerateViewerRoomInfo(theDynamicContainerRoomInfo);
                        DoJoinRoomByPortal();
                    }
                    else
                    {
                        Debug.Log($"[OnlineRoomStateCanvasController::LeaveMeeting] Can't find container room data, back to personal office.");
                        BackToPersonalOffice();
                    }
                }

            }
            else if (vfbRoomType == ViewerVfbRoomType.Persistent) // Belong to container room
            {
                // Persistent rooms also return to their container, but with no owner or guest
                // check. Only missing container data sends the user to the personal office.
                string currentContainerId = orgMeetingData.belongToContainer;

                VRMeeting.Data.OrgMeetingAndTypeModel currentContainerRoomData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentContainerId);

                if (currentContainerRoomData != null)
                {
                    tempNextRoomInfo = GenerateViewerRoomInfo(currentContainerRoomData);
                    DoJoinRoomByPortal();
                }
                else
                {
                    Debug.Log($"[OnlineRoomStateCanvasController::LeaveMeeting] Can't find container room data, back to personal office.");
                    BackToPersonalOffice();
                }
            }
            else
            {
                // General rooms, and any other type, go straight to the personal office.
                Debug.Log($"[OnlineRoomStateCanvasController::LeaveMeeting] Back to personal office directly.");
                BackToPersonalOffice();
            }
        }

        private void BackToPersonalOffice()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::BackToPersonalOffice] Back to personal office.");

            // Both flags are set before any event fires, so they are already in place when the
            // events' listeners run.
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;

            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;

            // The events fire in this order: the leave cause (LeaveButton), a menu-select event,
            // and then the change to RoomDisconnectionState.
            EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            EventBus.TriggerEvent(new StateToChangeEvent(
                VRMeetingStateEnum.RoomDisconnectionState));
        }


        private void DisplayNoRoomPermissionDialog()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::DisplayNoRoomPermissionDialog]");

            // The title and key are empty and the body is a fixed English sentence that does not
            // go through LanguageManager. OnlyConfirm gives a single button.
            string title = "";
            string content = "";
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                 title,
                 "You don't have the authority to enter this space, please contact the building owner.",
                 content,
                 CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                 CommonMessageDlgCanvasController.DlgGoal.NonVrNoRoomPermissionDialog,
                 VRMeetingDialogManager.DialogType.Confirm,
                 "STRING_Viewer_MessageMenu_Btn_Confirm",
                 "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel"));
        }

        public void OnCameraButtonClick()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnCameraButtonClick] nowMode:{nowMode.ToString()}");

            // The public entry point delegates to the PC toggle and then marks the click as coming
            // from the UI.
            OnPcCameraButtonClick();

            isUiButtonClick = true;
        }

        private void OnPcCameraButtonClick()
        {
            // The PC button toggles only between FirstPerson and ContentView. BigScreen,
            // BigScreenBlack, God, WebView and PowerSave log an error and keep the current mode,
            // and any other value does nothing.
            switch (nowMode)
            {
                case CameraMode.BigScreen:
                case CameraMode.BigScreenBlack:
                case CameraMode.God:
                case CameraMode.WebView:
                case CameraMode.PowerSave:
                    Debug.LogError("Not implemented");
                    break;
                case CameraMode.FirstPerson:
                    SetContentView();
                    break;
                case CameraMode.ContentView:
                    SetFirstPersonView();
                    break;
                default:
                    break;
            }
        }

        private void OnMobileCameraButtonClick()
        {
            // Alternates between God and FirstPerson: God goes to first person, and every other
            // mode goes to God.
            if (nowMode == CameraMode.God)
            {
                SetFirstPersonView();
            }
            else
            {
                SetGodView();
            }
        }

        public void OnMuteButtonClick()
        {
            // isMute is read but not changed here; its current value picks which mic event to
            // send. Both branches send a menu-select event first and a telemetry event last, and
            // tag the mic request with the Viewer requester ID.
            Debug.Log($"[OnlineRoomStateCanvasController::OnMuteButtonClick] isMute:{isMute}");

            if (isMute)
            {
                EventBus.TriggerEvent(new MenuItemSelectEvent());
                EventBus.TriggerEvent(new LocalMicUnmuteEvent(
                    (int)CommonComponent.VoiceChat.MuteLocalMicRequester.Viewer));
                UpdateMuteIcon(false);

                EventBus.TriggerEvent(new TelemetryLocalMicUnmuteEvent());
            }
            else
            {
                EventBus.TriggerEvent(new MenuItemSelectEvent());
                EventBus.TriggerEvent(new LocalMicMuteEvent(
                    (int)CommonComponent.VoiceChat.MuteLocalMicRequester.Viewer));
                UpdateMuteIcon(true);

                EventBus.TriggerEvent(new TelemetryLocalMicMuteEvent());
            }

            isUiButtonClick = true;
        }
        private void UpdateMuteIcon(bool value)
        {
            // Both the control bar and the canvas view are updated. The muted state shows the
            // unmute button and always hides the speaking background. The unmuted state shows the
            // mute button, and the background follows isSelfSpeaking.
            if (inRoomControlBar != null)
            {
                inRoomControlBar.UpdateMuteIcon(value);
            }

            if (value == true)
            {
                // update mute icon
                onlineRoomCanvasView.SetButtonUnmute();
                onlineRoomCanvasView.SetSelfSpeakingBackgroundVisible(false);
            }
            else
            {
                // update unmute icon
                onlineRoomCanvasView.SetButtonMute();
                onlineRoomCanvasView.SetSelfSpeakingBackgroundVisible(isSelfSpeaking);
            }

        }

        private void SetMuteButtonInteractable(bool value)
        {
            // Each target is null-checked on its own, so a missing control bar does not stop the
            // canvas view from updating, and the reverse also holds.
            if (inRoomControlBar != null)
            {
                inRoomControlBar.SetMuteButtonInteractable(value);
            }
            if (onlineRoomCanvasView != null)
            {
                onlineRoomCanvasView.SetMuteButtonInteractable(value);
            }
        }


        public void OnStandSitButtonClick()
        {
            // Returns before isStanding is flipped, so a click while the avatar manager or self
            // avatar is missing leaves the stored pose unchanged.
            if (VRMeetingAvatarManager.instance == null || VRMeetingAvatarManager.instance.SelfAvatar == null)
            {
                Debug.LogWarning($"[OnlineRoomStateCanvasController::OnStandSitButtonClick] Avatar manager not ready.");
                return;
            }

            Debug.Log($"[OnlineRoomStateCanvasController::OnStandSitButtonClick] isStanding:{isStanding}");

            // switch
            isStanding = !isStanding;

            // handle avatar pose
            HandleAvatarStandSitPose(controlByUi: true);

            isUiButtonClick = true;
        }


        private void HandleAvatarStandSitPose(bool controlByUi = false, bool isSpecificSeat = false, int seatIndex = -1)
        {
            // Standing disables the height adjuster's always-sit mode and sets the Stand pose;
            // sitting does the opposite. Both paths set isSelfAvatarForceIdle. The icon shows the
            // other pose, so while standing UpdateStandSitIcon(false) selects the sit button.
            if (isStanding)
            {// stand
                VRMeetingAvatarManager.instance.HMDHeightAdjuster.DisableAlwaysSitMode();
                VRMeetingAvatarManager.instance.SelfAvatar.avatarController.PoseMode = VRAvatar.AvatarPoseMode.Stand;
                NoneVRPlayerUtils.isSelfAvatarForceIdle = true;
                UpdateStandSitIcon(false);

                // Seat events fire only for non-UI calls that name a specific seat, so a stand/sit
                // button click never raises them. Sitting passes seatIndex, which defaults to -1.
                if (!controlByUi)
                {
                    if (isSpecificSeat)
                    {
                        EventBus.TriggerEvent(new ViewerModeAvatarStandEvent());
                    }
                }
            }
            else
            {// sit
                VRMeetingAvatarManager.instance.HMDHeightAdjuster.EnableAlwaysSitMode();
                VRMeetingAvatarManager.instance.SelfAvatar.avatarController.PoseMode = VRAvatar.AvatarPoseMode.Sit;
                NoneVRPlayerUtils.isSelfAvatarForceIdle = true;
                UpdateStandSitIcon(true);

                if (!controlByUi)
                {
                    if (isSpecificSeat)
                    {
                        EventBus.TriggerEvent(new ViewerModeAvatarSitEvent(seatIndex));
                    }
                }
            }
        }

        private void UpdateStandSitIcon(bool isStand)
        {
            // Maps the flag onto the view's button: true selects SetButtonStand and false selects
            // SetButtonSit.
            if (isStand)
            {
                // update stand icon
                onlineRoomCanvasView.SetButtonStand();
            }
            else
            {
                // update sit icon
                onlineRoomCanvasView.SetButtonSit();
            }
        }

        public void OnMuteButtonHoverEnter()
        {
            // Each hover pair sets its hovering flag and shows or hides the matching button label.
            // Enter and exit write fixed values, so an exit without a prior enter still leaves the
            // label hidden.
            isMuteButtonHovering = true;
            onlineRoomCanvasView.SetMuteButtonTextVisible(true);
        }
        public void OnMuteButtonHoverExit()
        {
            isMuteButtonHovering = false;
            onlineRoomCanvasView.SetMuteButtonTextVisible(false);
        }

        public void OnQuitButtonHoverEnter()
        {
            isQuitButtonHovering = true;
            onlineRoomCanvasView.SetQuitButtonTextVisible(true);
        }
        public void OnQuitButtonHoverExit()
        {
            isQuitButtonHovering = false;
            onlineRoomCanvasView.SetQuitButtonTextVisible(false);
        }

        public void OnSwitchCameraButtonHoverEnter()
        {
            isSwitchCameraButtonHovering = true;
            onlineRoomCanvasView.SetSwitchCameraButtonTextVisible(true);
        }
        public void OnSwitchCameraButtonHoverExit()
        {
            isSwitchCameraButtonHovering = false;
            onlineRoomCanvasView.SetSwitchCameraButtonTextVisible(false);
        }

        public void OnSendLogButtonHoverEnter()
        {
            isSendLogButtonHovering = true;
            onlineRoomCanvasView.SetSendLogButtonTextVisible(true);
        }
        public void OnSendLogButtonHoverExit()
        {
            isSendLogButtonHovering = false;
            onlineRoomCanvasView.SetSendLogButtonTextVisible(false);
        }

        public void OnStandSitButtonHoverEnter()
        {
            isStandSitButtonHovering = true;
            onlineRoomCanvasView.SetStandSitButtonTextVisible(true);
        }
        public void OnStandSitButtonHoverExit()
        {
            isStandSitButtonHovering = false;
            onlineRoomCanvasView.SetStandSitButtonTextVisible(false);
        }
    }
}
