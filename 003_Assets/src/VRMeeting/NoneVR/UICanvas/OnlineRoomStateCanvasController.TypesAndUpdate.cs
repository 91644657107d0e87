/*
 * Holds the nested data types, tuning fields and per-frame loop of the online-room canvas
 * controller. Each frame, Update refreshes the render image rect and then moves the view camera.
 * In FirstPerson mode the camera follows the head, and in ContentView mode it follows the content
 * window. Update then runs the zoom/drag, UI auto-hide, power-save, audio reset, camera-enable and
 * background handlers in a fixed order, and clears the per-frame click flags last. CameraParms
 * holds one camera setup, which nowCamParms keeps between mode changes. CheckAudioModeCoroutine is
 * a bounded check that forces the native audio mode to in-communication after repeated mismatches
 * on a Bluetooth SCO device.
 */
using System;
using System.Collections;
using UnityEngine;
using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.PlatformBackend;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Events.AccountAndFile;
using VRMeeting.Events.EventParams;
using VRMeeting.Events.FileLoad;
using VRMeeting.Events.PlaySync;
using VRMeeting.Events.ViewerMode.Viewer360Image;
using VRMeeting.Events.MR;
using System.Collections.Generic;
using VRMeeting.Events.Performance;
using VRMeeting.Events.PlayerEditor;
using VRMeeting.Events.VirtualGhost;
using VRMeeting.Events.TableSurfaceContainingAndPlayerSetting;
using VRMeeting.Events.UI.NonVRUI;
using VRMeeting.Events.ViewerMode.Teleport;
using TMPro;
using VRMeeting.Events.Videos;
using VRMeeting.PortalObjects;
using VRMeeting.Events;
using VRMeeting.PlacedObjects;

namespace VRMeeting.NoneVR.UICanvas
{
    public partial class OnlineRoomStateCanvasController : MenuController
    {
        /// <summary>
        /// Room kinds with explicit integer values; Unknown is -1, which keeps it outside the
        /// non-negative range used by the other kinds.
        /// </summary>
        private enum ViewerVfbRoomType
        {
            Unknown = -1,
            General = 0,
            Container = 1,
            Persistent = 2,
            Dynamic = 3,
            Floating = 4
        }

        private class ViewerRoomInfo
        {
            public string roomId;

            public string title;

            public string hostCode;

            public string guestCode;

            public string token;

            public string sceneKey;

            public ViewerRoomInfo()
            {
            }

            /// <summary>
            /// sceneKey is optional and becomes an empty string when the caller leaves it out.
            /// </summary>
            public ViewerRoomInfo(string roomId, string title, string hostCode, string guestCode, string token, string sceneKey = "")
            {
                this.roomId = roomId;
                this.title = title;
                this.hostCode = hostCode;
                this.guestCode = guestCode;
                this.token = token;
                this.sceneKey = sceneKey;
            }
        }

        public enum CameraMode
        {
            BigScreen = 0,
            BigScreenBlack = 1,
            God = 2,
            WebView = 3,
            FirstPerson = 4,
            ContentView = 5,
            PowerSave = 6,
            Clean = 7,
        }


        /// <summary>
        /// One camera configuration: projection, parent, local pose, viewport rect, culling layer
        /// mask and clear flags. The constructor and SetParms assign the same eight values, so an
        /// existing instance such as nowCamParms can be overwritten in place instead of being
        /// replaced.
        /// </summary>
        public class CameraParms
        {
            public bool Orthographic;
            public float OrthographicSize;
            public Transform parent;
            public Vector3 CamPos;
            public Vector3 CamRot;
            public Rect rect;
            /// <summary>
            /// -1 sets every bit of the mask, which Unity treats as all layers.
            /// </summary>
            public int LayerMask = -1;
            public CameraClearFlags clearFlags;
            public CameraParms(bool isOrthgraphic, float orgSize, Transform parent, Vector3 pos, Vector3 rot, Rect rect, int layerMask, CameraClearFlags clearFlags)
            {
                this.Orthographic = isOrthgraphic;
                this.OrthographicSize = orgSize;
                this.parent = parent;
                this.CamPos = pos;
                this.CamRot = rot;
                this.rect = rect;
                this.LayerMask = layerMask;
                this.clearFlags = clearFlags;
            }

            public void SetParms(bool isOrthgraphic, float orgSize, Transform parent, Vector3 pos, Vector3 rot, Rect rect, int layerMask, CameraClearFlags clearFlags)
            {
                this.Orthographic = isOrthgraphic;
                this.OrthographicSize = orgSize;
                this.parent = parent;
                this.CamPos = pos;
                this.CamRot = rot;
                this.rect = rect;
                this.LayerMask = layerMask;
                this.clearFlags = clearFlags;
            }
        }

        /// <summary>
        /// Normalized viewport covering the whole screen: origin 0,0 with width and height 1.
        /// </summary>
        private static readonly Rect DefaultRect = new Rect(0.0f, 0.0f, 1f, 1f);

        private readonly float EnvironmentSoundInRoomValue = 5f;
        private readonly float EnvironmentSoundLeaveRoomValue = 30f;
        /// <summary>
        /// Voice-detection thresholds depend on speaker state: 0.02 with the speaker off, and with
        /// it on either 0.07 (GenericSpeakerOn) or 0.03 (PixelSpeakerOn).
        /// </summary>
        private readonly float VoiceDetectThresholdSpeakerOff = 0.02f;
        private readonly float VoiceDetectThresholdGenericSpeakerOn = 0.07f;
        private readonly float VoiceDetectThresholdPixelSpeakerOn = 0.03f;
        private readonly float contentViewOrthographicSize = 0.25f;
        private readonly float viewCameraCheckPeriod = 1f;
        private VisualQuality currentRenderQuality = VisualQuality.Mid;

        [SerializeField]
        private Color color = new Color32(255, 132, 0, 255);

        /// <summary>
        /// Starting camera setup: perspective, no parent, zero position and rotation, full-screen
        /// rect, all layers and skybox clearing.
        /// </summary>
        private CameraParms nowCamParms = new CameraParms(false, 0f, null, Vector3.zero, Vector3.zero, new Rect(0f, 0f, 1f, 1f), -1, CameraClearFlags.Skybox);

        /// <summary>
        /// A single WaitForSeconds instance shared by every pass of CheckAudioModeCoroutine, giving
        /// 0.5 s between checks without allocating a new wait each time.
        /// </summary>
        private WaitForSeconds checkSelfSpeakingInterval = new WaitForSeconds(0.5f);

        private readonly float selfSpeakingMenuDisplayPeriod = 1f;

        private Vector3 previousMousePos = Vector3.zero;

        private Vector3 deltaMousePos = Vector3.zero;

        private bool isStanding = true;

        private float uiAutoHidePeriod = 7f;

        private float powerSavePeriod = 99999f;

        private bool isSupportPowerSaveMode = true;

        private Dictionary<int, MirrorCursorParms> MirrorCursors = new Dictionary<int, MirrorCursorParms>();

        private Dictionary<int, ViewerContentWindowCursor> ContentWindowCursors = new Dictionary<int, ViewerContentWindowCursor>();

        /// <summary>
        /// Serialized, so a value set in the Inspector replaces this default.
        /// </summary>
        [SerializeField]
        private Vector3 firstPersonCameraMaxOffset = new Vector3(0f, 0.2f, -3f);

        [SerializeField]
        private float firstPersonCameraMinDeltaRatio = 0.3f;

        private Vector3 firstPersonCameraCurrentOffset = Vector3.zero;

        private Vector3 firstPersonCameraOffsetCache = Vector3.zero;

        private float lastTouchZoomInputFactor = 1f;

        private readonly float DEFAULT_ZOOM_DELTA_RATIO = 0.7f;

        /// <summary>
        /// Pairs a cursor GameObject with its controller; MirrorCursors stores these under an
        /// integer key.
        /// </summary>
        class MirrorCursorParms
        {
            public GameObject cursor;
            public MirrorCursorController cursorController;

            public MirrorCursorParms(GameObject cursor, MirrorCursorController cursorController)
            {
                this.cursor = cursor;
                this.cursorController = cursorController;
            }
        }

        /// <summary>
        /// A point 500 units straight up from the origin.
        /// </summary>
        private readonly Vector3 VIEW_CAMERA_FAR_AWAY_POSITION = Vector3.up * 500f;
        /// <summary>
        /// Content view image scale range, 1 to 4, with the target scale starting at the minimum.
        /// </summary>
        private float contentViewImageScale_Min = 1f;
        private float contentViewImageScale_Max = 4f;
        private float contentViewImageTargetScale = 1f;

        public OnlineRoomStateCanvasController()
        {
        }

        /// <summary>
        /// Only FirstPerson and ContentView change the control bar; in any other mode the buttons
        /// keep their current state, and nothing happens without a control bar. In FirstPerson the
        /// specific buttons are disabled while the 360 hint UI is visible or the local user is
        /// playing a 360 image, and re-enabled otherwise. In ContentView they are always disabled.
        /// </summary>
        private void UpdateInRoomControlBarButtonsInteractable()
        {
            if (inRoomControlBar != null)
            {
                if (nowMode == CameraMode.FirstPerson)
                {
                    if ((viewer360HintController != null && viewer360HintController.IsUiVisible()) || VRMeetingDataManager.instance.UsersData.Me.IsPlaying360Image)
                    {
                        inRoomControlBar.ControlSpecificButtonsInteractable(false);
                    }
                    else
                    {
                        inRoomControlBar.ControlSpecificButtonsInteractable(true);
                    }
                }
                else if (nowMode == CameraMode.ContentView)
                {
                    inRoomControlBar.ControlSpecificButtonsInteractable(false);
                }
            }
        }

        private bool isSupportFirstPersonView = true;

        private bool isForceFirstPersonView = true;

        private bool isSupportScrollChangeView = true;

        private readonly float DELAY_DISPLAY_UI_TIMEOUT = 15f;

        private bool isSupportGroupTeleport = true;

        private IEnumerator CheckAudioModeCoroutine()
        {
            // The pre-decrement means the body runs at most 9 times, not 10. At 0.5 s per pass
            // that is about 4.5 s, so the 30 s deadline only ends the loop if the waits run far
            // longer than requested.
            int count = 10;
            float endTime = Time.time + 30f;
            int exceptionCount = 0;
            while (--count > 0 && Time.time < endTime && exceptionCount < 3)
            {
                yield return checkSelfSpeakingInterval;
                // The check applies only while a Bluetooth headset is connected and the Custom
                // microphone type is in use. If either stops holding mid-check, the coroutine ends
                // without forcing any mode.
                if (!NativeAudioManager.instance.IsBluetoothHeadsetConnected())
                {
                    Debug.Log("[OnlineRoomStateCanvasController::CheckAudioModeCoroutine] Unexpected BT status, break this check logic.");
                    yield break;
                }
                if (VRMeetingVoiceChatManager.instance.GetMicrophoneType() != IVoiceChat.MicrophoneType.Custom)
                {
                    Debug.Log("[OnlineRoomStateCanvasController::CheckAudioModeCoroutine] Unexpected mic type, break this check logic.");
                    yield break;
                }
                FocusNativeAudioManager.AudioMode currentAudioMode = focusNativeAudioMgr.GetMode();
                int currentAudioDevice = focusNativeAudioMgr.GetCommunicationDevice();
                bool currentSpeakerState = focusNativeAudioMgr.IsSpeakerOn();
                Debug.Log(String.Format("[OnlineRoomStateCanvasController::CheckAudioModeCoroutine] mode:{0}, devuce:{1}, speakerOn:{2}", (int)currentAudioMode, currentAudioDevice, currentSpeakerState));
                // A pass counts as a mismatch when the communication device is Bluetooth SCO but
                // the mode is not in-communication. Example: mismatches on passes 2, 4 and 5 bring
                // exceptionCount to 3, the loop exits after pass 5, and the mode is forced.
                if (currentAudioDevice == FocusNativeAudioManager.AUDIO_DEVICE_BLUETOOTH_SCO && currentAudioMode != FocusNativeAudioManager.AudioMode.ModeInCommunication)
                {
                    ++exceptionCount;
                }
            }
            if(exceptionCount >= 3)
            {
                Debug.Log("[OnlineRoomStateCanvasController::CheckAudioModeCoroutine] Unexpected mode, force update mode.");
                // The mode change is bracketed by turning the switch-audio-mode logic on and then
                // back off. The null-conditional calls skip all three steps if the manager is
                // absent.
                focusNativeAudioMgr?.SetSwitchAudioModeLogicActive(true);
                focusNativeAudioMgr?.SetMode(FocusNativeAudioManager.AudioMode.ModeInCommunication);
                focusNativeAudioMgr?.SetSwitchAudioModeLogicActive(false);
            }
            yield break;
        }

        private string lastMinimizeItemId = "";

        private bool isDynamicFrameRate = true;

        /// <summary>
        /// Ignores null objects and calls SetActive only when the active state actually differs.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        private void Update()
        {
            UpdateRenderImageRect();
            if (nowMode == CameraMode.FirstPerson)
            {
                UpdateViewCameraFollowHead();
            }
            else if (nowMode == CameraMode.ContentView)
            {
                UpdateViewCameraFollowContentWindow();
            }
            // These handlers run every frame in every camera mode, after the mode-specific camera
            // follow above.
            HandleContentViewZoomingAndDragging();
            HandleUiAutoHideLogic();
            HandlePowerSaveLogic();
            HandleAgoraAudioResetLogic();
            HandleViewCameraEnableLogic();
            HandleViewCameraBackgroundVisible();

            // The click flags are cleared only after every handler above has read them, so a click
            // is seen for one frame only.
            isMouseClickDetected = false;
            isUiButtonClick = false;
        }

        /// <summary>
        /// Forwards the performance-info event to the view so it shows the FPS readout.
        /// </summary>
        private void OnShowPerformanceInfoEvent(VRMeeting.PlacedObjects.ShowPerformanceInfoEvent inEvent)
        {
            onlineRoomCanvasView.ShowFpsInfo();
        }
    }
}
