/*
 * Drives the non-VR viewer's in-room canvas: at start it creates a dedicated view camera, starts
 * the self-speaking check, optionally starts the first-time tutorial, and loads the UI auto-hide,
 * power-save and dynamic-frame-rate settings. Most of the remaining methods handle event-bus
 * events. Host-control events lock or unlock the mute, teleport, seat, share and emoji controls
 * and show toasts. 360 media and content-window events reset the first-person zoom to 0. "Retrieve
 * menu" events instantiate a prefab and answer with a matching return event. Laser-pen events
 * place per-pen cursors on a display screen, kept in dictionaries keyed by the pen's instance id.
 * OnDestroy stops the tracked coroutines and destroys the camera object made in Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TriLibCore;
using Tellemex;
using VRMeeting.NoneVR.ScreenCameraStreaming;
using CommonComponent;
using RootMotion.FinalIK;
using LightBuzz.JPEG;
using VRMeeting.Log;
using VRMeeting.PlayerController.NoneVR;
using VRMeeting.PDSKit;
using Photon.Pun;
using VRMeeting.Events.NoneVR;
using VRMeeting.AvatarController.NoneVR;
using VRMeeting.UI;
using VRMeeting.AvatarController;
using VRMeeting.Events.HostControlEvent;
using VRMeeting.Events.UIEvent;
using ViveSR.anipal.Lip;
using UnityEngine.Rendering.PostProcessing;
using VRMeeting.NoneVR;
using VRMeeting.Events.LaserPen;
using VRMeeting.PDSKit.Coturn;
using UnityEngine.EventSystems;
using Vuplex.WebView;
using VRMeeting.Common;
using VRMeeting.Events.PDS;
using CommonComponent.VB;
using VRMeeting.Menu;
using VFBTutorial;
using VRMeeting.ViewerPhotoAlbum;
using VRMeeting.JPhoton;
using VRMeeting.SocialGateway;
using UnityEngine.Rendering.PostProcessing;
using VRMeeting.Events.UI.ContentWindow;
using VRMeeting.WebView2;
using VRMeeting.EmojiEffect;
using VRMeeting.ModelInteraction;
using VRMeeting.Events.HostControl;
using CommonComponent.HostControl;

namespace VRMeeting.NoneVR.UICanvas
{
    public partial class OnlineRoomStateCanvasController : MenuController
    {
        // Start is called before the first frame update
        void Start()
        {
            // On the iPad UI platform the canvas scaler's reference resolution is lowered to
            // 768x432 (16:9); the check on canvasScaler keeps this from failing when none is
            // assigned.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad && canvasScaler != null)
            {
                canvasScaler.referenceResolution = new Vector2(768f, 432f);   
            }
            
            // Without a prefab only an empty GameObject is made, so viewCamera stays as it was and
            // no PostProcessLayer is fetched; the null check below then adds a Camera.
            if (viewCameraPrefab == null)
            {
                viewCameraObj = new GameObject("uGUI camera");
            }
            else
            {
                // In the prefab path the Camera and PostProcessLayer come from the instance; if
                // the prefab has no Camera, GetComponent returns null and the fallback below adds
                // one.
                viewCameraObj = Instantiate(viewCameraPrefab);
                viewCameraObj.name = "uGUI camera(prefab)";
                viewCamera = viewCameraObj.GetComponent<Camera>();
                viewCameraPostProcessLayer = viewCameraObj.GetComponent<PostProcessLayer>();
            }
            // Whichever path ran, a Camera exists after this block, so the later calls can use
            // viewCamera without null checks.
            if (viewCamera == null)
            {
                viewCamera = viewCameraObj.AddComponent<Camera>();
            }
            viewCamera.backgroundColor = Color.black;
            // Texture parameters follow the current quality setting; the same call runs again when
            // the VisualQuality setting changes in OnPDSSettingsChangedEvent.
            UpdateTextureParamByCurrentQualitySetting();

            // The viewer always starts in first person; the camera transform and the self-avatar
            // full-body visibility are updated after the mode is set.
            var viewMode = CameraMode.FirstPerson;
            SetCameraView(viewMode);
            UpdateViewCameraTransform();
            HandleSelfAvatarFullBodyVisible();
            // The control bar and background maker receive the camera only after it has been
            // created or found above.
            if (inRoomControlBar != null)
            {
                inRoomControlBar.SetViewCamera(viewCamera);
            }
            if (viewCameraBackgroundMaker != null)
            {
                viewCameraBackgroundMaker.SetViewCamera(viewCamera);
            }
            // avatar blink and speaking state
            if (checkSelfSpeakingCoroutine != null)
            {
                // Any earlier speaking-check coroutine is stopped first, so only one instance runs
                // at a time; OnDestroy stops it the same way.
                StopCoroutine(checkSelfSpeakingCoroutine);
                checkSelfSpeakingCoroutine = null;
            }
            checkSelfSpeakingCoroutine = StartCoroutine(CheckSelfSpeakingCoroutine());
            // Per the inline legend, 7 is 1 + 2 + 4, so the display, voice and hmd icon bits are
            // all enabled.
            userProfileScrollViewer.SetAvailableAvatarIcon(7);//display:1,voice:2,hmd:4
            // The tutorial starts only when it has never been taught, the user is not the room
            // owner and the tutorial service exists; OnVfbTutorialFinish runs when it ends.
            if (!IsEverTeachViewerModeActionTutorial() && !IsRoomOwner() && vfbTutorialService != null)
            {
                vfbTutorialService.SetUiVisible(true);
                vfbTutorialService.StartTutorial(OnVfbTutorialFinish);
            }
            // With "UI always on", the period is UI_AUTO_HIDE_PERIOD_MAX; otherwise the UI hides
            // after 7 seconds. OnPDSSettingsChangedEvent applies the same rule when the setting
            // changes.
            uiAutoHidePeriod = PDSSettingsUtils.GetViewerUiAlwaysOn() ? UI_AUTO_HIDE_PERIOD_MAX : 7f;
            Debug.Log("[OnlineRoomStateCanvasController::Start] Ui auto hide period:" + uiAutoHidePeriod);
            
            //Power Save Mode
            powerSavePeriod = PDSSettingsUtils.GetViewerPowerSavePeriod();
            Debug.Log("[OnlineRoomStateCanvasController::Start] Power save period:" + powerSavePeriod);
            
            //Dynamic Frame Rate
            isDynamicFrameRate = PDSSettingsUtils.GetDynamicFrameRate();
            Debug.Log("[OnlineRoomStateCanvasController::Start] Dynamic Frame Rate:" + isDynamicFrameRate);

            //other peripheral cameras
            SetSwitchCameraButtonInteractable(IsAllowCameraButtonInteractable);
            
            // Power-save mode starts off; OnDestroy switches it off again on teardown.
            NoneVRPlayerUtils.SetPowerSaveModeActive(false);
        }
        
        /// <summary>
        /// Returns true only when the current file room is a personal office whose creator id is
        /// the signed-in account.
        /// </summary>
        bool IsRoomOwner()
        {
            // Any missing manager or missing room data counts as "not owner", so the tutorial
            // check in Start can still run.
            if (VRMeetingDataManager.instance==null || SocialManager.instance==null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData==null)
            {
                return false;
            }
            
            string ownerId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator;
            return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && SocialManager.instance.IsSignInAccount(ownerId);
        }
        
        #region Mirror pointer from laser pen
        /// <summary>
        /// Builds a hidden cursor for one laser pen, tints its material's _Color with the field
        /// color, and registers it in MirrorCursors under guid. Dictionary.Add throws on a
        /// duplicate key, so callers look the guid up first, as OnMirrorLaserPenCursorEvent does.
        /// </summary>
        private MirrorCursorParms CreateMirrorCursor(int guid, string userName)
        {
            GameObject cursor = GameObject.Instantiate(mirrorCursorPrefab);
            cursor.transform.SetParent(transform);
            // Renderer.material gives this cursor its own material instance, so the tint does not
            // change other cursors.
            cursor.GetComponent<Renderer>().material.SetColor("_Color", color);
            cursor.SetActive(false);
            MirrorCursorController cursorController = cursor.GetComponent<MirrorCursorController>();
            MirrorCursorParms parms = new MirrorCursorParms(cursor, cursorController);
            MirrorCursors.Add(guid, parms);
            cursorController.SetUserName(userName);
            return parms;
        }

        /// <summary>
        /// Content-window counterpart of CreateContentWindowCursor: sets the display name, parents
        /// the cursor under this canvas, keeps it hidden, and stores it in ContentWindowCursors
        /// under guid. Add throws if the guid is already present.
        /// </summary>
        ViewerContentWindowCursor CreateContentWindowCursor(int guid, string userName)
        {
            GameObject cursor = GameObject.Instantiate(contentWindowCursorPrefab);
            ViewerContentWindowCursor cursorController = cursor.GetComponent<ViewerContentWindowCursor>();
            cursorController.SetName(userName);
            cursor.transform.SetParent(transform);
            cursor.SetActive(false);
            ContentWindowCursors.Add(guid, cursorController);
            return cursorController;
        }
        #endregion

        #region Event
        /// <summary>
        /// Removes both the mirror cursor and the content-window cursor for the pen id; the
        /// dictionary entry is removed even when its object is already gone.
        /// </summary>
        void OnLaserPenDestroy(DestroyMirrorCursorEvent theEvent)
        {
            MirrorCursorParms parms = null;
            if (MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out parms))
            {
                if (parms.cursor != null)
                {
                    GameObject.Destroy(parms.cursor);
                }
                MirrorCursors.Remove(theEvent.laserPenInstanceId);
            }

            ViewerContentWindowCursor cursorController = null;
            if (ContentWindowCursors.TryGetValue(theEvent.laserPenInstanceId, out cursorController))
            {
                if (cursorController != null)
                {
                    GameObject.Destroy(cursorController.gameObject);
                }
                ContentWindowCursors.Remove(theEvent.laserPenInstanceId);
            }
        }

        /// <summary>
        /// Only mutes requested by the Viewer requester update the icon here; host-requested mutes
        /// raise a ByHost requester and update the icon in OnHostControlBeRequestedToMuteEvent.
        /// </summary>
        void OnLocalMicMute(VRMeeting.Events.LocalMic.LocalMicMuteEvent theEvent)
        {
            if (theEvent.requester == (int)CommonComponent.VoiceChat.MuteLocalMicRequester.Viewer)
            {
                UpdateMuteIcon(true);
            }
        }

        /// <summary>
        /// Same requester filter as OnLocalMicMute, so unmutes from other requesters leave the icon
        /// unchanged.
        /// </summary>
        void OnLocalMicUnmute(VRMeeting.Events.LocalMic.LocalMicUnmuteEvent theEvent)
        {
            if (theEvent.requester == (int)CommonComponent.VoiceChat.MuteLocalMicRequester.Viewer)
            {
                UpdateMuteIcon(false);
            }
        }

        /// <summary>
        /// When the host locks the mic, a ByHost mute event is raised, the icon shows muted and the
        /// mute button is disabled. When the host unlocks it, no unmute event is raised; the button
        /// is re-enabled and the icon goes back to the viewer's own isMute state.
        /// </summary>
        void OnHostControlBeRequestedToMuteEvent(HostControlBeRequestedToMuteEvent inEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnHostControlBeRequestedToMuteEvent] value:{inEvent.isMute}");
            if (inEvent.isMute)
            {
                //mute
                CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.LocalMic.LocalMicMuteEvent>(new VRMeeting.Events.LocalMic.LocalMicMuteEvent((int)CommonComponent.VoiceChat.MuteLocalMicRequester.ByHost));

                //display host control UI
                UpdateMuteIcon(true);
                // Disabling the button keeps the viewer from unmuting while the host lock holds.
                SetMuteButtonInteractable(false);
                
                //display toast
                toastController.DisplayHostMicrophoneLockNotification();
            }
            else
            {
                //set button  interactable
                SetMuteButtonInteractable(true);

                //display host control UI
                UpdateMuteIcon(isMute);//Apply current mute state
                
                //display toast
                toastController.DisplayHostMicrophoneUnlockNotification();
            }
        }

        /// <summary>
        /// The lock flag is stored before anything else, so the joystick logic below and other
        /// readers of isHostLockTeleport see the new state.
        /// </summary>
        void OnHostControlBeRequestedToLockTeleportEvent(HostControlBeRequestedToLockTeleportEvent inEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnHostControlBeRequestedToLockTeleportEvent] lock : " + inEvent.isLock);
            isHostLockTeleport = inEvent.isLock;
            // A toast is shown only when the event has no sender; with a sender set, only a log
            // line is written.
            if (string.IsNullOrEmpty(inEvent.sender))
            {
                if (isHostLockTeleport)
                {
                    toastController.DisplayHostTeleportLockNotification();
                }
                else
                {
                    toastController.DisplayHostTeleportUnlockNotification();
                }
            }
            else
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnHostControlBeRequestedToLockTeleportEvent] Don't display toast in 360 mode.");
            }
            // Joystick handling only applies when a move controller exists and supports joystick
            // movement.
            if (avatarMoveController != null
                && avatarMoveController.IsSupportJoyStickMove)
            {
                if (isHostLockTeleport)
                {
                    // Locking stops any joystick movement in progress before hiding the icon, so
                    // the avatar does not keep drifting.
                    avatarMoveController.ForceStopJoyStickMove();
                    avatarMoveController.SetJoyStickIconVisible(false);
                }
                else
                {
                    // Unlocking shows the joystick icon again only if it is hidden and no VR panel
                    // is visible.
                    if (!avatarMoveController.IsJoyStickIconVisible() && !IsAnyVrPanelVisible)
                    {
                        avatarMoveController.SetJoyStickIconVisible(true);
                    }
                }
            }
        }
        /// <summary>
        /// Locking seats the avatar (at the given seat index when isSpecificSeat is set), disables
        /// the stand/sit button and shows a toast. Unlocking refreshes the icon from isStanding and
        /// re-enables the button.
        /// </summary>
        void OnViewerModeHandleLockToSeatEvent(VRMeeting.Events.ViewerMode.ViewerModeHandleLockToSeatEvent inEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnViewerModeHandleLockToSeatEvent] isLock : " + inEvent.isLock);


            // Without the avatar manager, its HMD height adjuster or the self avatar, the event is
            // dropped and the UI keeps its previous lock state.
            if (null == VRMeetingAvatarManager.instance || VRMeetingAvatarManager.instance.HMDHeightAdjuster == null || VRMeetingAvatarManager.instance.SelfAvatar == null)
            {
                UnityEngine.Debug.LogError("[OnlineRoomStateCanvasController::OnViewerModeHandleLockToSeatEvent] Avatar is null. Do nothing.");
                return;
            }

            if (inEvent.isLock)
            {
                // isStanding is cleared before the pose change, so the unlock branch later sees
                // the avatar as seated.
                isStanding = false;
                // handle avatar standing
                HandleAvatarStandSitPose(false,inEvent.isSpecificSeat,inEvent.seatIndex);

                // disable standing
                onlineRoomCanvasView.SetStandSitButtonInteractable(false);
                // The button is disabled and its text set for the seated state.
                onlineRoomCanvasView.UpdateStandSitButtonText(true,false);

                toastController.DisplayHostLockToSeatNotification();
            }
            else
            {
                // enable standing
                UpdateStandSitIcon(!isStanding);

                // enable standing, keep the last standing state
                onlineRoomCanvasView.SetStandSitButtonInteractable(true);
                toastController.DisplayHostUnlockSeatNotification();
            }
        }

        /// <summary>
        /// Only logs the new spectator-camera state; nothing else reacts here.
        /// </summary>
        private void OnSpectatorCameraActiveEvent(VRMeeting.Events.UI.SpectatorCameraActiveEvent inEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnSpectatorCameraActiveEvent] isActive:" + inEvent.isActive);
        }

        /// <summary>
        /// Only logs the selected microphone device name.
        /// </summary>
        private void OnLocalMicSetupEvent(VRMeeting.Events.LocalMic.LocalMicSetupEvent inEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnLocalMicSetupEvent] name:" + inEvent.devName);
        }

        /// <summary>
        /// Only logs the Bluetooth headset state.
        /// </summary>
        private void OnBluetoothHeadsetActiveEvent(VRMeeting.Events.Bluetooth.BluetoothHeadsetActiveEvent inEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnBluetoothHeadsetActiveEvent] value:" + inEvent.isActive);
        }

        /// <summary>
        /// Handles the viewer settings that affect this canvas; other setting ids fall through
        /// without effect. Casts of newSettingValue throw InvalidCastException if the boxed value
        /// has a different type.
        /// </summary>
        void OnPDSSettingsChangedEvent(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                if (onlineRoomCanvasView != null)
                {
                    Debug.Log("[OnlineRoomStateCanvasController::OnPDSSettingsChangedEvent] Language change:" + (string)theEvent.newSettingValue);
                    onlineRoomCanvasView.ChangeLanguage();
                }
            }
            else if (theEvent.settingItemId == SettingsItemId.ViewerUiAlwaysOn)
            {
                var value = (bool)theEvent.newSettingValue;
                // Recomputed with the same rule as in Start: the maximum period when always-on is
                // true, otherwise 7 seconds.
                uiAutoHidePeriod = value ? UI_AUTO_HIDE_PERIOD_MAX : 7f;
                Debug.Log("[OnlineRoomStateCanvasController::OnPDSSettingsChangedEvent] ViewerUiAlwaysOn:" + value +", period:"+uiAutoHidePeriod);
                // If the UI is hidden when always-on is turned on, it is shown at once instead of
                // waiting for user input.
                if (isHideIcon)
                {
                    if (value)
                    {
                        DoUiHide(false);
                    }
                }
                // Turning always-on off resets the idle timer, so the full 7-second countdown
                // starts from now.
                if (!value)
                {
                    accumulatedNotMoveTimer = 0.0f;
                }
            }
            else if (theEvent.settingItemId == SettingsItemId.ViewerPowerSavePeriod)
            {
                // The power-save timer is reset so the new period is counted from zero instead of
                // from time already spent.
                powerSaveTimer = 0.0f;
                powerSavePeriod = (int)theEvent.newSettingValue;
                Debug.Log("[OnlineRoomStateCanvasController::OnPDSSettingsChangedEvent] ViewerPowerSavePeriod:" + powerSavePeriod);
            }
            else if (theEvent.settingItemId == SettingsItemId.DynamicFrameRate)
            {
                isDynamicFrameRate = (bool)theEvent.newSettingValue;
            }
            else if (theEvent.settingItemId == SettingsItemId.VisualQuality)
            {
                // Visual quality changes re-derive the view camera's texture parameters, as Start
                // does.
                UpdateTextureParamByCurrentQualitySetting();
            }
        }

        /// <summary>
        /// Opens the send-log UI, then closes the settings panel the request came from.
        /// </summary>
        void OnViewerModeOpenSendLogEvent(VRMeeting.Events.ViewerMode.ViewerModeOpenSendLogEvent theEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnViewerModeOpenSendLogEvent]");
            OnSendLogIconBtnClicked();
            if (settingsPanel != null)
            {
                settingsPanel.SetPanelActive(false);
            }
        }

        /// <summary>
        /// Opens the action tutorial, then closes the settings panel.
        /// </summary>
        void OnViewerModeOpenTutorialEvent(VRMeeting.Events.ViewerMode.ViewerModeOpenTutorialEvent theEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnViewerModeOpenTutorialEvent]");
            OnActionTutorialBtnClicked();
            if (settingsPanel != null)
            {
                settingsPanel.SetPanelActive(false);
            }
        }

        /// <summary>
        /// Host-started minutes recording shows a toast and opens the minutes dialog; the stop
        /// handler below reverses both.
        /// </summary>
        private void OnStartRecordingMeetingMinutes(VRMeeting.Events.MeetingMinutes.MeetingMinutesBeRequestToStartRecordingEvent theEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnStartRecordingMeetingMinutes]");
            toastController.DisplayHostStartMeetingMinutesNotification();
            onlineRoomCanvasView.SetMeetingMinutesDialogVisible(true);
        }

        private void OnStopRecordingMeetingMinutes(VRMeeting.Events.MeetingMinutes.MeetingMinutesBeRequestToStopRecordingEvent theEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnStopRecordingMeetingMinutes]");
            toastController.DisplayHostStopMeetingMinutesNotification();
            onlineRoomCanvasView.SetMeetingMinutesDialogVisible(false);
        }

        /// <summary>
        /// Only logs the headset plug state.
        /// </summary>
        private void OnMobileHeadsetPlugInOutEvent(VRMeeting.Events.MobileNative.MobileHeadsetPlugInOutEvent theEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnMobileHeadsetPlugInOutEvent] isPlugOut:{theEvent.isPlugOut}");
        }

        /// <summary>
        /// Only logs the channel that was left.
        /// </summary>
        private void OnAgoraChannelLeaveEvent(VRMeeting.Events.WebView.AgoraChannelLeaveEvent theEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnAgoraChannelLeaveEvent] channel:{theEvent.channelId}");
        }

        /// <summary>
        /// Only logs the current VoIP-mode and speaker state after a Bluetooth route change.
        /// </summary>
        private void OnAgoraRouteChangedBluetoothEvent(VRMeeting.Events.WebView.AgoraRouteChangedBluetoothEvent theEvent)
        {
            bool isVoipMode = NativeAudioManager.instance.IsVoipMode();
            bool isSpeakerOn = NativeAudioManager.instance.IsSpeakerOn();
            Debug.Log($"[OnlineRoomStateCanvasController::OnAgoraRouteChangedBluetoothEvent] isVoipMode:{isVoipMode}, isSpeakerOn:{isSpeakerOn}");
        }

        /// <summary>
        /// Instantiates the private-talk menu under its root and answers with a return event. If
        /// the prefab or root is missing, an error is logged and the reply still goes out with a
        /// null controller, so the requester always gets an answer.
        /// </summary>
        private void OnViewerModeRetrievePrivateTalkMenuEvent(VRMeeting.Events.ViewerMode.ViewerModeRetrievePrivateTalkMenuEvent theEvent)
        {
            VRMeeting.Menu.PrivateTalk.IPrivateTalkMenuController privateTalkMenuController = null;
            if (viewerPrivateTalkMenuPrefab != null && privateTalkMenuRoot != null)
            {
                privateTalkMenuController = GameObject.Instantiate(viewerPrivateTalkMenuPrefab, privateTalkMenuRoot).GetComponent<VRMeeting.Menu.PrivateTalk.IPrivateTalkMenuController>();
            }
            else
            {
                Debug.LogError("[OnlineRoomStateCanvasController::OnViewerModeRetrievePrivateTalkMenuEvent] Unexpected case.");
            }

            VRMeeting.Events.ViewerMode.ViewerModeReturnPrivateTalkMenuEvent returnEvent = new VRMeeting.Events.ViewerMode.ViewerModeReturnPrivateTalkMenuEvent(privateTalkMenuController);
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.ViewerMode.ViewerModeReturnPrivateTalkMenuEvent>(returnEvent);
        }

        private void OnViewerModeOpenUserActionMenuEvent(VRMeeting.Events.ViewerMode.ViewerModeOpenUserActionMenuEvent theEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnViewerModeOpenUserActionMenuEvent]");
            if (userActionMenu != null)
            {
                userActionMenu.SetUserInfo(theEvent.userId, theEvent.userName, theEvent.userSnapshotMat);
                userActionMenu.SetUiVisible(true);
            }
        }

        /// <summary>
        /// In content view the content window is closed and nothing else happens. In first person
        /// the 360 hint is handled, zoom is forced to 0 and the buttons are refreshed. Other camera
        /// modes ignore the event.
        /// </summary>
        private void OnEnter360VideoEvent(VRMeeting.Events.Movie.Enter360VideoEvent theEvent)
        {
            if (nowMode == CameraMode.ContentView)
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnEnter360VideoEvent] Force close content window.");
                contentWindowPanel.OnCloseButtonClick();
                return;
            }
            if (nowMode == CameraMode.FirstPerson)
            {
                Handle360VideoHintIconVisible();

                // 360 video doesn't support scaling
                ForceControlFirstPersonViewZoomRatio(0f);
                UpdatePerspectiveSwitchButtonMode();
                
                //Activate/Deactivate Button Interactable
                UpdateInRoomControlBarButtonsInteractable();
            }
        }

        /// <summary>
        /// Hides the 360 hint if present and refreshes the control-bar buttons, whatever the camera
        /// mode.
        /// </summary>
        private void OnExit360VideoEvent(VRMeeting.Events.Movie.Exit360VideoEvent theEvent)
        {
            if (viewer360HintController != null)
            {
                viewer360HintController.SetUiVisible(false);
            }

            //Activate/Deactivate Button Interactable
            UpdateInRoomControlBarButtonsInteractable();
        }

        /// <summary>
        /// Same handling as OnEnter360VideoEvent, for 360 images.
        /// </summary>
        private void OnPDSEnter360ImageEvent(VRMeeting.Events.PDS.PDSEnter360ImageEvent theEvent)
        {
            if (nowMode == CameraMode.ContentView)
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnPDSEnter360ImageEvent] Force close content window.");
                contentWindowPanel.OnCloseButtonClick();
                return;
            }
            if (nowMode == CameraMode.FirstPerson)
            {
                Handle360VideoHintIconVisible();
                
                // 360 image doesn't support scaling
                ForceControlFirstPersonViewZoomRatio(0f);
                UpdatePerspectiveSwitchButtonMode();
                
                //Activate/Deactivate Button Interactable
                UpdateInRoomControlBarButtonsInteractable();
            }
        }

        /// <summary>
        /// Same handling as OnExit360VideoEvent, for 360 images.
        /// </summary>
        private void OnPDSExit360ImageEvent(VRMeeting.Events.PDS.PDSExit360ImageEvent theEvent)
        {
            if (viewer360HintController != null)
            {
                viewer360HintController.SetUiVisible(false);
            }

            //Activate/Deactivate Button Interactable
            UpdateInRoomControlBarButtonsInteractable();
        }

        /// <summary>
        /// Same request/reply pattern as the private-talk menu: the reply event is always raised,
        /// with a null controller when the prefab or root is missing.
        /// </summary>
        private void OnViewerModeRetrieveOfficeRequestJoinMenuEvent(VRMeeting.Events.ViewerMode.ViewerModeRetrieveOfficeRequestJoinMenuEvent theEvent)
        {
            VRMeeting.Menu.UserRole.IRequestToJoinMenuController requestToJoinMenuController = null;
            if (requestToJoinMenuPrefab != null && requestToJoinMenuRoot != null)
            {
                requestToJoinMenuController = GameObject.Instantiate(requestToJoinMenuPrefab, requestToJoinMenuRoot).GetComponent<VRMeeting.Menu.UserRole.IRequestToJoinMenuController>();
            }
            else
            {
                Debug.LogError("[OnlineRoomStateCanvasController::OnViewerModeRetrieveOfficeRequestJoinMenuEvent] Unexpected case.");
            }

            VRMeeting.Events.ViewerMode.ViewerModeReturnOfficeRequestJoinMenuEvent returnEvent = new VRMeeting.Events.ViewerMode.ViewerModeReturnOfficeRequestJoinMenuEvent(requestToJoinMenuController);
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.ViewerMode.ViewerModeReturnOfficeRequestJoinMenuEvent>(returnEvent);
        }

        /// <summary>
        /// The invite menu is spawned under requestToJoinMenuRoot, so it depends on the same root
        /// as the request-to-join menu.
        /// </summary>
        private void OnViewerModeRetrieveOfficeInviteJoinMenuEvent(VRMeeting.Events.ViewerMode.ViewerModeRetrieveOfficeInviteJoinMenuEvent theEvent)
        {
            VRMeeting.Menu.UserRole.IInviteToJoinMenuController inviteToJoinMenuController = null;
            if (inviteToJoinMenuPrefab != null && requestToJoinMenuRoot != null)
            {
                inviteToJoinMenuController = GameObject.Instantiate(inviteToJoinMenuPrefab, requestToJoinMenuRoot).GetComponent<VRMeeting.Menu.UserRole.IInviteToJoinMenuController>();
            }
            else
            {
                Debug.LogError("[OnlineRoomStateCanvasController::OnViewerModeRetrieveOfficeInviteJoinMenuEvent] Unexpected case.");
            }

            VRMeeting.Events.ViewerMode.ViewerModeReturnOfficeInviteJoinMenuEvent returnEvent = new VRMeeting.Events.ViewerMode.ViewerModeReturnOfficeInviteJoinMenuEvent(inviteToJoinMenuController);
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.ViewerMode.ViewerModeReturnOfficeInviteJoinMenuEvent>(returnEvent);
        }

        /// <summary>
        /// The minimized-share item is hidden only when the destroyed window is the one last
        /// minimized; clearing lastMinimizeItemId keeps later destroys from matching it.
        /// </summary>
        private void OnPDSDestroyPublishedWindowEvent(VRMeeting.Events.PDS.UI.PDSDestroyPublishedWindowEvent inEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnPDSDestroyPublishedWindowEvent] id: " + inEvent.guid);
            if (lastMinimizeItemId == inEvent.guid)
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnPDSDestroyPublishedWindowEvent] Hide minimize item.");
                onlineRoomCanvasView.SetMinimizeShareItemVisible(false);
                lastMinimizeItemId = "";
            }
        }

        /// <summary>
        /// Replies are matched by this component's GetInstanceID, so progress UIs returned to other
        /// requesters are ignored.
        /// </summary>
        private void OnViewerModeReturnProgressUiEvent(VRMeeting.Events.ViewerMode.ViewerModeReturnProgressUiEvent theEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnViewerModeReturnProgressUiEvent] ");
            if (theEvent.requestInstanceId == GetInstanceID())
            {
                Debug.Log("[OnlineRoomStateCanvasController::OnViewerModeReturnProgressUiEvent] Get the progress UI controller.");
                progressUiController = theEvent.uiController;
            }
        }

        /// <summary>
        /// Moving the camera rig to the spawn location makes the logo and canvas visible.
        /// </summary>
        private void OnMoveCameraRigToSpawnLocationEvent(VRMeeting.Events.SpawnLocation.MoveCameraRigToSpawnLocationEvent theEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnMoveCameraRigToSpawnLocationEvent] ");
            ControlLogoAndCanvasVisible(true);
        }

        /// <summary>
        /// Only logs which microphone type the recorder started with.
        /// </summary>
        private void OnVoiceChatRecorderStartEvent(VRMeeting.Events.VoiceChat.VoiceChatRecorderStartEvent theEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnVoiceChatRecorderStartEvent] mic:{theEvent.micType}");
        }
        
        /// <summary>
        /// Content windows do not support scaling, so zoom is forced to 0, the perspective button
        /// is refreshed and the camera is levelled in first-person view.
        /// </summary>
        private void OnPDSCreateWebPageWindowAtFixedPointEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSCreateWebPageWindowAtFixedPointEvent theEvent)
        {
            Debug.Log("[OnlineRoomStateCanvasController::OnPDSCreateWebPageWindowAtFixedPointEvent]");

            // content cannot scale
            ForceControlFirstPersonViewZoomRatio(0f);
            UpdatePerspectiveSwitchButtonMode();
            
            //move view camera horizontal
            SetViewCameraHorizontalInFirstPersonView();
        }

        /// <summary>
        /// Same zoom reset and camera levelling as the fixed-point web page handler, for any viewer
        /// content window.
        /// </summary>
        private void OnPDSNotifyViewerContentWindowObjectCreatedEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSNotifyViewerContentWindowObjectCreatedEvent theEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnPDSNotifyViewerContentWindowObjectCreatedEvent] type:{theEvent.itemType}");

            // content cannot scale
            ForceControlFirstPersonViewZoomRatio(0f);
            UpdatePerspectiveSwitchButtonMode();

            //move view camera horizontal
            SetViewCameraHorizontalInFirstPersonView();
        }

        /// <summary>
        /// Remembers the model being interacted with; the stop event below clears it to null.
        /// </summary>
        private void OnStartModelInteractionEvent(VRMeeting.Events.ModelInteraction.StartModelInteractionEvent theEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnStartModelInteractionEvent]");
            currentInteractingModelObject = theEvent.interactionObject;
        }

        private void OnStopModelInteractionEvent(VRMeeting.Events.ModelInteraction.StopModelInteractionEvent theEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnStopModelInteractionEvent]");
            currentInteractingModelObject = null;
        }

        /// <summary>
        /// Only shows a lock or unlock toast; no button state changes here.
        /// </summary>
        private void OnHostControlBeRequestedToLockShareEvent(VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent theEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnHostControlBeRequestedToLockShareEvent] isLock:{theEvent.isLock}");

            if (theEvent.isLock)
            {
                //Display toast
                toastController.DisplayHostLockShareNotification();
            }
            else
            {
                //Display toast
                toastController.DisplayHostUnlockShareNotification();
            }
        }

        /// <summary>
        /// Only shows a lock or unlock toast for emoji.
        /// </summary>
        private void OnHostControlBeRequestedToLockEmojiEvent(VRMeeting.Events.HostControl.HostControlBeRequestedToLockEmojiEvent theEvent)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnHostControlBeRequestedToLockEmojiEvent] isLock:{theEvent.isLock}");
            if (theEvent.isLock)
            {
                //Display toast
                toastController.DisplayHostLockEmojiNotification();
            }
            else
            {
                //Display toast
                toastController.DisplayHostUnlockEmojiNotification();
            }
        }

        /// <summary>
        /// Same request/reply pattern: the model context menu is spawned under
        /// modelAdvancePanelSpawnRoot, or the reply carries null after an error log.
        /// </summary>
        private void OnViewerModeRetrieveAdvanceModelMenuEvent(VRMeeting.Events.ViewerMode.ViewerModeRetrieveAdvanceModelMenuEvent theEvent)
        {
            VRMeeting.Menu.ContextMenu.IModelContextMenuController modelContextMenuController = null;
            if (modelAdvanceControlPanelPrefab != null && modelAdvancePanelSpawnRoot != null)
            {
                modelContextMenuController = GameObject.Instantiate(modelAdvanceControlPanelPrefab, modelAdvancePanelSpawnRoot).GetComponent<VRMeeting.Menu.ContextMenu.IModelContextMenuController>();
            }
            else
            {
                Debug.LogError("[OnlineRoomStateCanvasController::OnViewerModeRetrieveAdvanceModelMenuEvent] Unexpected case.");
            }

            VRMeeting.Events.ViewerMode.ViewerModeReturnAdvanceModelMenuEvent returnEvent = new VRMeeting.Events.ViewerMode.ViewerModeReturnAdvanceModelMenuEvent(modelContextMenuController);
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.ViewerMode.ViewerModeReturnAdvanceModelMenuEvent>(returnEvent);
        }

        #endregion Event
        
        /// <summary>
        /// isDestroying is set first. Then the self avatar is forced idle, power save is turned
        /// off, the VR-UI interaction controller is disabled where supported, and each tracked
        /// coroutine is stopped and cleared.
        /// </summary>
        void OnDestroy()
        {
            isDestroying = true;
            
            // Power save mode
            NoneVRPlayerUtils.isSelfAvatarForceIdle = true;
            NoneVRPlayerUtils.SetPowerSaveModeActive(false);

            // Disabling the VR-UI interaction controller only applies in non-VR mode with VR-UI
            // interaction support, mirroring the condition under which it is used.
            if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode && NoneVRPlayerUtils.IsSupportInteractVrUi)
            {
                avatarMoveController.SetInteractVrUiContollerActive(false);
            }
            
            if (checkSelfSpeakingCoroutine != null)
            {
                StopCoroutine(checkSelfSpeakingCoroutine);
                checkSelfSpeakingCoroutine = null;
            }
            if (checkAudioModeCoroutine != null)
            {
                StopCoroutine(checkAudioModeCoroutine);
                checkAudioModeCoroutine = null;
            }
            if (joinRoomWithDownloadCoroutine != null)
            {
                StopCoroutine(joinRoomWithDownloadCoroutine);
                joinRoomWithDownloadCoroutine = null;
            }
            if (delayDisplayUiCoroutine != null)
            {
                StopCoroutine(delayDisplayUiCoroutine);
                delayDisplayUiCoroutine = null;
            }

            if (retrieveVBOrgMeetingCoroutine != null)
            {
                StopCoroutine(retrieveVBOrgMeetingCoroutine);
                retrieveVBOrgMeetingCoroutine = null;
            }

            
            EnableVoiceImproveFeature(false);

            // The camera object was created without a parent in Start, so it is not destroyed with
            // this canvas and must be destroyed here.
            UnityEngine.Object.Destroy(viewCameraObj);
        }

        #region vr laser pen mirror on display screen
        /// <summary>
        /// Positions this pen's mirror cursor on the display screen from the hit texture
        /// coordinate. Outside first-person view, or when the ray misses, only this pen's cursor is
        /// hidden and the method returns.
        /// </summary>
        private void OnMirrorLaserPenCursorEvent(MirrorLaserPenCursorEvent theEvent)
        {
            MirrorCursorParms parms = null;
            if (nowMode != CameraMode.FirstPerson)
            {
                //Hide all mirror cursor
                if (MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out parms))
                {
                    parms.cursor.SetActive(false);
                }
                return;
            }

            if (! theEvent.isHit)
            {
                //Hide all mirror cursor
                if (MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out parms))
                {
                    parms.cursor.SetActive(false);
                }
                return;
            }

            //Cache display screen
            if (displayScreen == null)
            {
                // The first hit target is cached with its MeshCollider, whose bounds give the
                // screen size used below.
                displayScreenCollider = theEvent.hitTarget.GetComponent<MeshCollider>();
                displayScreen = theEvent.hitTarget;
            }

            //Get mirror cursor parms
            if (!MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out parms))
            {
                //Create
                parms = CreateMirrorCursor(theEvent.laserPenInstanceId, theEvent.userName);
            }

            // A cursor is created the first time a pen hits; later hits reuse the dictionary
            // entry.
            if (parms == null)
            {
                Debug.LogError("[OnlineRoomStateCanvasController::OnMirrorLaserPenCursorEvent] cursor is null.");
                return;
            }
            // bounds.size is the world-space axis-aligned size of the collider.
            Vector3 displayScreenSize = displayScreenCollider.bounds.size;

            //Notice: here thinking the x size greater than y size by now.
            parms.cursor.transform.position = displayScreen.transform.position
                                            - (theEvent.texcoord.x - 0.5f) * displayScreenSize.x * displayScreen.transform.right
                                            + (theEvent.texcoord.y - 0.5f) * displayScreenSize.y * displayScreen.transform.up
                                            + displayScreen.transform.forward * 0.01f;
            // Misses returned earlier, so this branch always runs. The cursor is shown, its name
            // label fades with the hint text, and it is given the view camera.
            if (theEvent.isHit)
            {
                parms.cursor.SetActive(true);
                parms.cursorController.SetUserNameAlpha(onlineRoomCanvasView.GetHintTextAlphaValue());
                parms.cursorController.SetViewCamera(viewCameraObj);
            }
        }
        #endregion vr laser pen mirror to display screen
    }
}
