/*
 * Drives the non-VR view camera and related device settings in response to room UI events. Most
 * panel-visible handlers follow the same steps. Each sets the shared isUiButtonClick flag and asks
 * the control bar whether any panel is open. From that answer it recomputes
 * firstPersonCameraCurrentOffset from zoomDeltaRatio, then calls OnVrUiPanelVisibleCallback to
 * hide or restore the movement joystick icon. Content-window callbacks switch the view between
 * nowMode values, scale the orthographic size, or spawn a virtual desktop window in front of the
 * HMD head object. The rest sets screen orientation, tunes voice-chat processing, and sizes the
 * render image against the canvas scaler.
 */
using System;
using CommonComponent;
using CommonComponent.XinputJoys;
using CommonComponent.AVProVideoPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valve.VR;
using VRMeeting.MessageSystem;
using VRMeeting.UI.ScreenBlock;
using VRMeeting.ModelFileImporter;
using VRMeeting.UI.PDFViewer;
using VRMeeting.ExtentionUi;
using VRMeeting.PointCloudTracking.Ui;
using VRMeeting.PDS;
using VRMeeting.PDS.UI.Office;
using VRMeeting.PDS.UI.Model;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.ExternalSpawnObjManager;
using VRMeeting2DMenu;
using VRMeeting.PDS.UI;
using VRMeeting.PDBV;
using static CommonComponent.Hand;
using VRMeeting.Menu;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.Spawn;
using VRMeeting.Events.PDS.UI.ExternalObjManager;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.Board;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PointCloudTracking;
using VRMeeting.UI.SelectHintButton;
using VRMeeting.LogBuilder;
using VRMeeting.ExtentionUi.Social.Card;
using VRMeeting.ExtentionUi.Social;
using VRMeeting.Events.PDS.UI.ExternalSpawnObjManager;
using VRMeeting.PDS.UI.ContentFileBrowser;
using VRMeeting.PDS.UI.ExternalSpawnObjManager.Board;
using VRMeeting.Events.PDS.PDBV;
using VRMeeting.Events.PDS.Placement;
using VRMeeting.PDS.Placement;
using VRMeeting.Events.ColorScheme;
using VRMeeting.ExtentionUi.Popup;
using VRMeeting.UI;
using VRMeeting.Events.Popup;
using VRMeeting.Events.Popup.ErrorAction;
using VRMeeting.ExtentionUi.GradeRating;
using VRMeeting.Voice;
using VRMeeting.LODCore.Ui;
using UnityEngine.Networking;
using Photon.Pun.Demo.PunBasics;
using TriLib;
using VRMeeting.ModelFileImporter.TriLib;
using VRMeeting.Tracker.Selfie;
using VRMeeting.PDS.UI.Reactions;
using System.Linq;
using VRMeeting.ExtentionUi.WebContentShare;
using VRMeeting.Events.ExtentionUi;
using VRMeeting.Events.UIToggle.Short;
using VRMeeting.Events.UIToggle.Long;
using VRMeeting.BaseUiData;
using VRMeeting.AOIManager;
using Tellemex;
using CommonComponent.Timeline;
using VRMeeting.Events.Voice;
using VRMeeting.PDS.UI.PublicSpacePoster;
using VRMeeting.AppStateManager.LifeTime;
using LightBuzz.Pool;
using VRMeeting.Extentions.PDS.UI.Board;
using VRMeeting.ExtentionUi.VideoOnlineCase;
using VRMeeting.ObjInventoryCore;
using VRMeeting.PointCloudTracking;
using VRMeeting.Mic;
using VRMeeting.Events.PDS.LODCore;
using VRMeeting.Events.UI.FeatureTutorial;
using VRMeeting.Events.Hint;
using VRMeeting.PDS.LODCore.UI;
using BRARIBEX.UnityPlugin.ColliderEvent;
using VRMeeting.Events.Hmd;
using VRMeeting.PDS.UI.ContentFileBrowser.ExternalPlatformServices.VirtualDesktop;
using VRMeeting.ExtentionUi.CloudServicesBilling;
using VRMeeting.Networking;
using VRMeeting.ContentTransmitter;
using VRMeeting.UI.TutorialWindow;
using VRMeeting.SpawnManager;
using VRMeeting.ExtentionUi.VirtualDesktop;
using VRMeeting.PlatformServicesCommonCore;
using VRMeeting.ExtentionUi.VirtualDesktop.ConnectingTarget;
using VRMeeting.Events.Networking.Session;
using VRMeeting.ExtentionUi.AIAudience;
using VRMeeting.PDS.StreamingAssets;
using VRMeeting.ExtentionUi.AssembleGroup;
using VRMeeting.Voice.NativeFeature.SoundFocus;
using VRMeeting.ExtentionUi.ExternalContent;
using VRMeeting.ExtentionUi.SketchfabNetwork;
using VRMeeting.SharedContentCore;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.PDS.RoomState;
using VRMeeting.Voice.NativeFeature;
using VRMeeting.Voice.NativeFeature.VoiceIdentification;
using VRMeeting.Mic.NativeFeature.NoiseSuppression;
using VRMeeting.JumpPlaceCore;
using VRMeeting.ExtentionUi.VideoWallCore;
using VRMeeting.PDS.SpecialSession;
using VRMeeting.ExtentionUi.MapNavigation.MapGears;
using VRMeeting.ExtentionUi.MapNavigation;
using VRMeeting.Events.Voice.NativeFeature;
using VRMeeting.Events.ExtentionUi.MapNavigation;
using VRMeeting.UI.TutorialWindow.Controller;
using VRMeeting.UI.TutorialWindow.Registratable;
using VRMeeting.ExtentionUi.GlbMaker;
using VRMeeting.ExtentionUi.SceneCapture;
using VRMeeting.ColorScheme;
using VRMeeting.ExtentionUi.TeleportationObjectCore;
using VRMeeting.Events.TeleportationObjectCore;

namespace VRMeeting.NoneVR.UICanvas
{
    public partial class OnlineRoomStateCanvasController : MenuController
    {
        /// <summary>
        /// Runs when the bulletin/agenda panel is shown or hidden. Its camera choice ignores
        /// isVisible: it asks the control bar whether any panel is open, so closing one panel while
        /// another stays open keeps the panel-open placement.
        /// </summary>
        void OnControlBarBulletinAgendaPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarBulletinAgendaPanelVisibleCallback] value:{isVisible}");

            // Marks the event as UI-driven through the shared isUiButtonClick flag, which nearly
            // every callback in this class raises.
            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();

            // When no panel is open, temp becomes zoomDeltaRatio and serves as the Lerp factor.
            // When a panel is open, temp is 0, but the next line takes the other branch, so that
            // zero never reaches Lerp.
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            // With a panel open, the offset is the fixed VIEW_CAMERA_FAR_AWAY_POSITION. Otherwise
            // it is interpolated along MaxZoomDeltaVector3: a ratio of 0.5 with (0, 2, -4) gives
            // (0, 1, -2). Vector3.Lerp clamps its factor to 0..1, so a ratio above 1 still yields
            // the full vector.
            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            // Runs after the offset is updated, so the joystick icon follows the same panel state.
            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same steps as the bulletin handler, triggered by the file browser panel.
        /// </summary>
        void OnControlBarFileBrowserPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarFileBrowserPanelVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same steps, for the host control panel.
        /// </summary>
        void OnControlBarHostControlPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarHostControlPanelVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnControlBarRolePermissionPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarRolePermissionPanelVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same steps, for the AI chat panel.
        /// </summary>
        void OnAIChatPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnAIChatPanelVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnControlBarAssembleGroupPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarAssembleGroupPanelVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same steps, for the Sketchfab panel.
        /// </summary>
        void OnControlBarSketchfabPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarSketchfabPanelVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnControlBarSwitchBuildingPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarSwitchBuildingPanelVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same steps, for the map panel; the two public-space handlers below match it too.
        /// </summary>
        void OnControlBarMapPanelVisibleCallbck(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarMapPanelVisibleCallbck] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnControlBarPublicSpaceListPanelVisibleCallbck(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarPublicSpaceListPanelVisibleCallbck] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnControlBarPublicSpaceSingleDetailPanelVisibleCallbck(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarPublicSpaceSingleDetailPanelVisibleCallbck] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnControlBarPublicSpaceSharePanelVisibleCallbck(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarPublicSpaceSharePanelVisibleCallbck] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same steps, for the calendar panel.
        /// </summary>
        void OnControlBarCalendarVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarCalendarVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnControlBarCreateSessionUiVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarCreateSessionUiVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Differs from the other handlers in two ways. Being room owner counts as a visible panel,
        /// and the panel-open placement is the zero offset.
        /// </summary>
        void OnControlBarSelectOrgUiVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarSelectOrgUiVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            // Because IsRoomOwner() is OR'd in, the flag is true for the room owner even with no
            // control-bar panel open, so the zoom-based Lerp is never used for them.
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible() || IsRoomOwner(); // 房長可看，避免出現剛退回來時，有 dialog 出現，但房長未被傳送的情況。
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            // The panel-open branch sets Vector3.zero here, not VIEW_CAMERA_FAR_AWAY_POSITION as
            // in the other handlers.
            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? Vector3.zero : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp); // 僅 VR 端有 dialog 時，拉出 2D。

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same owner and zero-offset rules as the organisation selection handler above.
        /// </summary>
        void OnControlBarSelectContainerUiVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarSelectContainerUiVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible() || IsRoomOwner(); // 房長可看，避免出現剛退回來時，有 dialog 出現，但房長未被傳送的情況。
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? Vector3.zero : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp); // 僅 VR 端有 dialog 時，拉出 2D。

            OnVrUiPanelVisibleCallback();
        }
        /// <summary>
        /// Back to the standard steps: a visible panel moves the camera to the far-away offset.
        /// </summary>
        void OnControlBarInviteParticipantUiVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarInviteParticipantUiVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnControlBarDynamicSessionInfoUiVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarDynamicSessionInfoUiVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same standard steps, for the avatar web UI.
        /// </summary>
        void OnAvatarWebUiVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnAvatarWebUiVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnPlacedObjectsPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnPlacedObjectsPanelVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnTextChatPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnTextChatPanelVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same standard steps, for the settings panel.
        /// </summary>
        void OnSettingPanelUiVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnSettingPanelUiVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        void OnUploadLogPanelUiVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnUploadLogPanelUiVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same steps, but the log line omits isVisible.
        /// </summary>
        void OnLiveCaptionSelectLanguageVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnLiveCaptionSelectLanguageVisibleCallback]");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Same standard steps, for the whiteboard.
        /// </summary>
        void OnWhiteboardVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnWhiteboardVisibleCallback] value:{isVisible}");

            isUiButtonClick = true;
            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// The calendar and text chat buttons only log and raise isUiButtonClick; neither opens
        /// anything from here.
        /// </summary>
        void OnControlBarCalendarCallback()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarCalendarCallback]");

            isUiButtonClick = true;
        }

        void OnControlBarTextChatCallback()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarTextChatCallback]");

            isUiButtonClick = true;
        }

        /// <summary>
        /// The flag is set before OnMuteButtonClick is called, so it is already true while that
        /// method runs.
        /// </summary>
        void OnControlBarMuteCallback()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarMuteCallback]");

            isUiButtonClick = true;
            OnMuteButtonClick();
        }

        /// <summary>
        /// The content window and shared item buttons both call OpenContentWindowPanel(true); only
        /// the screen-sharing button passes false.
        /// </summary>
        void OnControlBarContentWindowCallback()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarContentWindowCallback]");

            isUiButtonClick = true;
            OpenContentWindowPanel(true);
        }

        void OnControlBarScreenSharingButtonCallback()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarScreenSharingButtonCallback]");

            isUiButtonClick = true;
            OpenContentWindowPanel(false);
        }

        void OnControlBarSharedItemButtonCallback()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBaSharedItemButtonCallback]");

            isUiButtonClick = true;
            OpenContentWindowPanel(true);
        }


        void OnControlBarSettingsCallback()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnControlBarSettingsCallback]");

            isUiButtonClick = true;
            // Opens the settings menu on the page it last showed. It is marked as a manual launch
            // and spawned at a fixed position relative to the view camera's transform, with false
            // as the last argument.
            PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.PreviousOpened,
                                                   LaunchSettingsMenuMethod.Manually,
                                                   PDSGlobalSettingsMenuController.SpawnPosType.FixedPos,
                                                   viewCamera.transform,
                                                   false);
        }

        /// <summary>
        /// A null object means the content window has no active item. With an item, the content
        /// view is set. With no item, ContentView mode is forced back to first person, and
        /// FirstPerson mode only refreshes the 360-video hint and the control bar buttons. Any
        /// other mode changes nothing beyond isContentViewActive.
        /// </summary>
        void OnContentWindowItemChange(GameObject obj)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnContentWindowItemChange] nowMode: {nowMode}");
            isContentViewActive = obj != null;
            if (isContentViewActive)
            {
                SetContentView();
            }
            else if (!isContentViewActive && nowMode == CameraMode.ContentView)
            {
                Debug.Log($"[OnlineRoomStateCanvasController::OnContentWindowItemChange] Detect current content view close, force back to first person view.");
                SetFirstPersonView();
            }
            else if (!isContentViewActive && nowMode == CameraMode.FirstPerson)
            {
                Handle360VideoHintIconVisible();
                UpdateInRoomControlBarButtonsInteractable();
            }
        }

        /// <summary>
        /// Keeps the orthographic view in step with the window scale.
        /// </summary>
        void OnContentWindowScaleChange(float lossyScaleValue)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnContentWindowScaleChange] lossyScaleValue:{lossyScaleValue}");
            // Size is a straight multiple: with contentViewOrthographicSize 5, a lossy scale of
            // 0.8 gives 4.
            viewCamera.orthographicSize = ConvertContentWindowScaleToCameraSize(lossyScaleValue);
        }

        /// <summary>
        /// Only logs the new count.
        /// </summary>
        void OnContentWindowItemsCountChange(int value)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnContentWindowItemsCountChange] value:{value}");
        }

        void OnContentWindowMinimizeCallback(string minimizeItemId)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnContentWindowMinimizeCallback] itemId:{minimizeItemId}");
            // The id is saved first, then the view returns to first person, and only then is the
            // minimized-item indicator shown on the canvas view.
            lastMinimizeItemId = minimizeItemId;
            SetFirstPersonView();
            onlineRoomCanvasView.SetMinimizeShareItemVisible(true);
        }

        /// <summary>
        /// The value parameter only appears in the log. The zoom ratio is forced to 0 and the
        /// perspective switch button refreshed before the window is requested.
        /// </summary>
        void OnContentWindowShareVirtualDesktopCallback(int monitorID, bool value)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnContentWindowShareVirtualDesktopCallback] monitorID:{monitorID}, value:{value}");
            ForceControlFirstPersonViewZoomRatio(0f);
            UpdatePerspectiveSwitchButtonMode();
            // Places the window one unit in front of the head, since transform.forward has unit
            // length. Its rotation faces along the head's forward direction.
            Vector3 pos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            Quaternion rot = Quaternion.LookRotation(VRSystem.instance.HmdManager.CameraHeadObj.transform.forward);
            VirtualDesktopDataPackage vDesktopData = new VirtualDesktopDataPackage(0, 0, monitorID, false, false, false, true);
            // Requests the desktop window for the right hand, at the computed pose, with false as
            // the last argument.
            EventBus.TriggerEvent(new PDSCreateVirtualDesktopWindowEvent(CommonComponent.Hand.RIGHT, vDesktopData, pos, rot, false));

            // The camera mode switches only after the event is raised, and the first-person view
            // is then levelled horizontally.
            SetCameraView(CameraMode.FirstPerson);
            SetViewCameraHorizontalInFirstPersonView();
        }

        /// <summary>
        /// Linear in scaleValue: doubling the scale doubles the size, and a scale of 0 gives size
        /// 0.
        /// </summary>
        float ConvertContentWindowScaleToCameraSize(float scaleValue)
        {
            return contentViewOrthographicSize * scaleValue;
        }

        /// <summary>
        /// The check timer restarts at 0 on every call.
        /// </summary>
        void OnSettingsPanelActiveCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnSettingsPanelActiveCallback] isVisible: {isVisible}");
            viewCameraCheckTimer = 0f;
            // The view camera is active only while the settings panel is hidden and the mode is
            // not PowerSave. Showing the panel always turns it off; hiding it turns it back on
            // unless in PowerSave.
            SetViewCameraActive(!isVisible && nowMode != CameraMode.PowerSave);
        }

        /// <summary>
        /// Does nothing without an avatarMoveController, or when that controller does not support
        /// joystick movement.
        /// </summary>
        void OnVrUiPanelVisibleCallback()
        {
            if (avatarMoveController == null)
            {
                return;
            }

            if (avatarMoveController.IsSupportJoyStickMove)
            {
                // Reads the IsAnyVrPanelVisible member, not the
                // inRoomControlBar.IsAnyPanelVisible() call that its callers use.
                bool isAnyVrPanelVisible = IsAnyVrPanelVisible;
                if (avatarMoveController.IsJoyStickIconVisible())
                {
                    // While the icon is shown, a visible panel stops joystick movement first and
                    // then hides the icon, so no joystick motion is left running with the icon
                    // gone. With no panel visible, the icon is left as is.
                    if (isAnyVrPanelVisible)
                    {
                        avatarMoveController.ForceStopJoyStickMove();
                        avatarMoveController.SetJoyStickIconVisible(false);
                    }
                } else 
                {
                    // The icon returns only when no panel is visible and isHostLockTeleport is
                    // false; a host lock keeps it hidden.
                    if (!avatarMoveController.IsJoyStickIconVisible() && !isAnyVrPanelVisible && !isHostLockTeleport)
                    {
                        avatarMoveController.SetJoyStickIconVisible(true);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the view camera position after a look rotation. It keeps the camera's current
        /// direction from the head but resets the distance to zoomDeltaRatio *
        /// MaxDefaultZoomDeltaMagnitude: a ratio of 0.5 with magnitude 3 puts it 1.5 units away.
        /// </summary>
        void OnAvatarMoveControllerLookRotateCallback()
        {
            Transform cameraRootTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Vector3 ctrlViewCameraDirection = viewCamera.transform.position - cameraRootTransform.transform.position;
            float lengthRatio = zoomDeltaRatio * MaxDefaultZoomDeltaMagnitude;
            // If the camera sits exactly on the head, normalizing gives a zero vector, so the
            // offset stays zero whatever the ratio.
            ctrlViewCameraDirection = ctrlViewCameraDirection.normalized * lengthRatio;
            
            viewCamera.transform.position = cameraRootTransform.transform.position + ctrlViewCameraDirection;

            firstPersonCameraCurrentOffset = ctrlViewCameraDirection;
            // The cache keeps only offsets longer than 0.1. A shorter one, such as ratio 0.05 with
            // magnitude 1 giving 0.05, is replaced by a point 0.1 behind the camera's facing, so
            // the cache never holds a zero vector.
            if (firstPersonCameraCurrentOffset.magnitude > .1f)
            {
                firstPersonCameraOffsetCache = firstPersonCameraCurrentOffset;
            }
            else
            {
                firstPersonCameraOffsetCache = -viewCamera.transform.forward * .1f;
            }
        }

        /// <summary>
        /// Raises isUiButtonClick only on release (isPressing false), and only when joystick
        /// movement is supported.
        /// </summary>
        void OnAvatarMoveControllerJoyStickPressCallback(bool isPressing)
        {
            if (avatarMoveController == null || !avatarMoveController.IsSupportJoyStickMove)
            {
                return;
            }

            if (!isPressing)
            {
                isUiButtonClick = true;
            }
        }

        /// <summary>
        /// Same offset and joystick steps as the control-bar handlers, but this one does not set
        /// isUiButtonClick.
        /// </summary>
        void OnSavedContentsPanelVisibleCallback(bool isVisible)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnSavedContentsPanelVisibleCallback] value:{isVisible}");

            bool isAnyVrPanelVisible = inRoomControlBar.IsAnyPanelVisible();
            var temp = isAnyVrPanelVisible == true ? 0 : zoomDeltaRatio;

            firstPersonCameraCurrentOffset = isAnyVrPanelVisible == true ? VIEW_CAMERA_FAR_AWAY_POSITION : Vector3.Lerp(Vector3.zero, MaxZoomDeltaVector3, temp);

            OnVrUiPanelVisibleCallback();
        }

        /// <summary>
        /// Both landscape directions are always allowed, and upside-down portrait never is.
        /// Portrait is allowed only for the room owner.
        /// </summary>
        void SetScreenOrientationAutoRotation(bool isRoomOwner)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::SetScreenOrientationAutoRotation]");
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = isRoomOwner;
            Screen.autorotateToPortraitUpsideDown = false;
            // AutoRotation lets the device turn freely among the directions allowed above.
            Screen.orientation = ScreenOrientation.AutoRotation;
        }

        /// <summary>
        /// Fixes the screen to LandscapeLeft. The autorotate flags take effect only under
        /// AutoRotation, so the screen stays put until orientation is changed again.
        /// </summary>
        void SetScreenAutoLandscape()
        {
            Debug.Log($"[OnlineRoomStateCanvasController::SetScreenAutoLandscape]");
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }

        /// <summary>
        /// Only the enabling path acts, by restarting the voice chat audio source; passing false
        /// does nothing.
        /// </summary>
        void EnableVoiceImproveFeature(bool enabled) // MU04
        {
            if (enabled)
            {
                VRMeetingVoiceChatManager.instance.RestartAudioSource();
            }
        }

        void UpdateAudioNativeSpeakerStatus(bool isPlugIn) // Android
        {
            // MU01-01
        }

        void UpdateIosUnityMicAudioParameter() // iOS
        {
            // MU0101
        }

        /// <summary>
        /// Chooses one of three thresholds. With the speaker on, the Pixel value is used when
        /// SystemInfo.deviceModel contains googlePixelModelName (a case-sensitive substring match);
        /// any other model gets the generic value. With the speaker off, one value applies whatever
        /// the model.
        /// </summary>
        void UpdatetVoiceDetectionThreshold(bool isSpeakerOn)
        {
            if (isSpeakerOn)
            {
                if (SystemInfo.deviceModel.Contains(googlePixelModelName))
                {
                    VRMeetingVoiceChatManager.instance.SetVoiceDetectionThreshold(VoiceDetectThresholdPixelSpeakerOn);
                }
                else
                {
                    VRMeetingVoiceChatManager.instance.SetVoiceDetectionThreshold(VoiceDetectThresholdGenericSpeakerOn);
                }
            }
            else
            {
                VRMeetingVoiceChatManager.instance.SetVoiceDetectionThreshold(VoiceDetectThresholdSpeakerOff);
            }
        }

        void UpdateAudioProcessingSolution(bool isPlugIn) // MU02
        {
        }

        /// <summary>
        /// Calls EnableWebRtcDsp only when the reported state differs, so repeated calls with the
        /// same value do not toggle it again.
        /// </summary>
        void SetWebRtcDspActive(bool enabled)
        {
            if (VRMeetingVoiceChatManager.instance.IsWebRtcDspEnabled() != enabled)
            {
                VRMeetingVoiceChatManager.instance.EnableWebRtcDsp(enabled);
            }
        }

        /// <summary>
        /// Checks four features separately, in the order DSP, AEC, AGC, noise suppression. Each is
        /// switched only if its reported state differs from enabled, whatever the others reported.
        /// </summary>
        void EnableWebRtcDspFullSolution(bool enabled)
        {
            if (VRMeetingVoiceChatManager.instance.IsWebRtcDspEnabled() != enabled)
            {
                VRMeetingVoiceChatManager.instance.EnableWebRtcDsp(enabled);
            }

            if (VRMeetingVoiceChatManager.instance.IsAECEnabled() != enabled)
            {
                VRMeetingVoiceChatManager.instance.EnableAEC(enabled);
            }

            if (VRMeetingVoiceChatManager.instance.IsAGCEnabled() != enabled)
            {
                VRMeetingVoiceChatManager.instance.EnableAGC(enabled);
            }

            if (VRMeetingVoiceChatManager.instance.IsNoiseSuppressionEnabled() != enabled)
            {
                VRMeetingVoiceChatManager.instance.EnableNoiseSuppression(enabled);
            }
        }

        void UpdateRenderImageRect()
        {
            // Skipped entirely on WebGL, leaving sizeDelta untouched there.
            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                Vector2 referenceResolution = canvasScaler.referenceResolution;
                float matchWidthOrHeight = canvasScaler.matchWidthOrHeight;
                // Screen sizes are ints but the reference values are floats, so these are float
                // divisions. A 2400x1080 screen against a 1920x1080 reference gives 1.25 and 1.0.
                float widthScaleFactor = Screen.width / referenceResolution.x;
                float heightScaleFactor = Screen.height / referenceResolution.y;
                // Exact equality checks: a matchWidthOrHeight between 0 and 1 leaves sizeDelta as
                // it was.
                if (matchWidthOrHeight == 0)
                {
                    // Width matching scales the reference by height/width factor. In the example
                    // both sides shrink by 0.8, giving 1536x864.
                    RenderImageTransform.sizeDelta = new Vector2(referenceResolution.x * heightScaleFactor / widthScaleFactor, referenceResolution.y * heightScaleFactor / widthScaleFactor);
                }
                else if (matchWidthOrHeight == 1)
                {

                    // Height matching scales by width/height factor. The same example grows both
                    // sides by 1.25, giving 2400x1350.
                    RenderImageTransform.sizeDelta = new Vector2(referenceResolution.x * widthScaleFactor / heightScaleFactor, referenceResolution.y * widthScaleFactor / heightScaleFactor);
                }
                // These four modes override any size computed above and use the reference
                // resolution as is, whatever matchWidthOrHeight holds.
                if (nowMode == CameraMode.BigScreenBlack || nowMode == CameraMode.Clean ||
                    nowMode == CameraMode.WebView || nowMode == CameraMode.ContentView)
                {
                    RenderImageTransform.sizeDelta = referenceResolution;
                }
            }
        }
    }
}
