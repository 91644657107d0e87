using CommonComponent;
using ExitGames.Client.Photon;
using I18N.West;
using Photon.Pun;
using Photon.Realtime;
using SpeechLib;
using TriLibCore;
using TriLibCore.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Avatar;
using VRMeeting.Common;
using VRMeeting.Common.Infrastructure;
using VRMeeting.Common.Tutorial;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.AvatarHead.LipSync;
using VRMeeting.Events.ExanReceived;
using VRMeeting.Events.Movie;
using VRMeeting.Events.UI;
using VRMeeting.Events.WebView;
using VRMeeting.Events;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Events.VoiceChat;
using VRMeeting.Events.Bluetooth;
using VRMeeting.Events.MeetingMinutes;
using VRMeeting.Events.SoundEffect;
using VRMeeting.Events.ScreenLayout;
using VRMeeting.Events.SpawnLocation;
using VRMeeting.Menu;
using VRMeeting.NoneVR.MenuCanvas.WindowContentsTable;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.UserAction;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.NetworkMessage.SharePacsScreen;
using VRMeeting.PlacedObjects;
using VRMeeting.UserAction;
using VRMeeting.Common.NativeLib;
using VRMeeting.Events.ScreenRecord;
using VRMeeting.VpsMap;
using VRMeeting.Events.MobileNative;
using VRMeeting.MotionGesture;
using static UnityEngine.UI.GridLayoutGroup;
using VRMeeting.Events.OfficeRequestJoinMenu;
using VRMeeting.Events.Dataset360Image;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.AIChatWindow;
using Photon.Voice.Unity;
using VRMeeting.SmartSNS;
using VRMeeting.Events.JoinConferenceRestriction;
using static UnityEngine.XR.Management.XRManagementAnalytics;
#if !UNITY_STANDALONE
using VRMeeting.Events.LockFunctionHandler;
using VRMeeting.Events.CaptureStation;
using VRMeeting.Events.MapUtil;
#endif
namespace VRMeeting.NoneVR.UICanvas
{
    public partial class OnlineRoomStateCanvasController : MenuController
    {
        #region ------------------ Lifecycle: OnEnable ------------------
        private void OnEnable()
        {
            onlineRoomCanvasView.ChangeLanguage();

            if (VRMeetingAudioMixerManager.instance != null)
            {
                VRMeetingAudioMixerManager.instance.SetEnvironmentSoundVolume(EnvironmentSoundInRoomValue);
            }

            EventBus.StartListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StartListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StartListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
            EventBus.StartListeningEvent<CommonCheckBoxSelectedEvent>(OnReceiveCommonCheckBoxSelected);
            EventBus.StartListeningEvent<VoiceChatLocalPlayerJoinedSessionEvent>(OnVoiceChatLocalPlayerJoinedSessionEvent);
            EventBus.StartListeningEvent<VoiceChatLocalPlayerRejoinedSessionEvent>(OnVoiceChatLocalPlayerRejoinedSessionEvent);
            EventBus.StartListeningEvent<VoiceChatLocalPlayerStartedSpeakingEvent>(OnVoiceChatLocalPlayerStartedSpeakingEvent);
            EventBus.StartListeningEvent<VoiceChatLocalPlayerStoppedSpeakingEvent>(OnVoiceChatLocalPlayerStoppedSpeakingEvent);
            EventBus.StartListeningEvent<MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StartListeningEvent<ViewerContentWindowLaserPenCursorEvent>(OnViewerContentWindowLaserPenCursorEvent);
            EventBus.StartListeningEvent<DestroyMirrorCursorEvent>(OnLaserPenDestroy);
            EventBus.StartListeningEvent<LocalMicMuteEvent>(OnLocalMicMute);
            EventBus.StartListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmute);
            EventBus.StartListeningEvent<Events.HostControl.HostControlBeRequestedToMuteEvent>(OnHostControlBeRequestedToMuteEvent);
            EventBus.StartListeningEvent<Events.HostControl.HostControlBeRequestedToLockTeleportEvent>(OnHostControlBeRequestedToLockTeleportEvent);
            EventBus.StartListeningEvent<ViewerModeHandleLockToSeatEvent>(OnViewerModeHandleLockToSeatEvent);
            EventBus.StartListeningEvent<SpectatorCameraActiveEvent>(OnSpectatorCameraActiveEvent);
            EventBus.StartListeningEvent<LocalMicSetupEvent>(OnLocalMicSetupEvent);
            EventBus.StartListeningEvent<BluetoothHeadsetActiveEvent>(OnBluetoothHeadsetActiveEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<ViewerModeOpenSendLogEvent>(OnViewerModeOpenSendLogEvent);
            EventBus.StartListeningEvent<ViewerModeOpenTutorialEvent>(OnViewerModeOpenTutorialEvent);
            EventBus.StartListeningEvent<MeetingMinutesBeRequestToStartRecordingEvent>(OnStartRecordingMeetingMinutes);
            EventBus.StartListeningEvent<MeetingMinutesBeRequestToStopRecordingEvent>(OnStopRecordingMeetingMinutes);
            EventBus.StartListeningEvent<MobileHeadsetPlugInOutEvent>(OnMobileHeadsetPlugInOutEvent);
            EventBus.StartListeningEvent<AgoraChannelLeaveEvent>(OnAgoraChannelLeaveEvent);
            EventBus.StartListeningEvent<AgoraRouteChangedBluetoothEvent>(OnAgoraRouteChangedBluetoothEvent);
            EventBus.StartListeningEvent<ViewerModeRetrievePrivateTalkMenuEvent>(OnViewerModeRetrievePrivateTalkMenuEvent);
            EventBus.StartListeningEvent<ViewerModeOpenUserActionMenuEvent>(OnViewerModeOpenUserActionMenuEvent);
            EventBus.StartListeningEvent<Enter360VideoEvent>(OnEnter360VideoEvent);
            EventBus.StartListeningEvent<Exit360VideoEvent>(OnExit360VideoEvent);
            EventBus.StartListeningEvent<PDSEnter360ImageEvent>(OnPDSEnter360ImageEvent);
            EventBus.StartListeningEvent<PDSExit360ImageEvent>(OnPDSExit360ImageEvent);
            EventBus.StartListeningEvent<ViewerModeRetrieveOfficeRequestJoinMenuEvent>(OnViewerModeRetrieveOfficeRequestJoinMenuEvent);
            EventBus.StartListeningEvent<ViewerModeRetrieveOfficeInviteJoinMenuEvent>(OnViewerModeRetrieveOfficeInviteJoinMenuEvent);
            EventBus.StartListeningEvent<PDSDestroyPublishedWindowEvent>(OnPDSDestroyPublishedWindowEvent);
            EventBus.StartListeningEvent<ViewerModeReturnProgressUiEvent>(OnViewerModeReturnProgressUiEvent);
            EventBus.StartListeningEvent<MoveCameraRigToSpawnLocationEvent>(OnMoveCameraRigToSpawnLocationEvent);
            EventBus.StartListeningEvent<VoiceChatRecorderStartEvent>(OnVoiceChatRecorderStartEvent);
            EventBus.StartListeningEvent<PDSCreateWebPageWindowAtFixedPointEvent>(OnPDSCreateWebPageWindowAtFixedPointEvent);
            EventBus.StartListeningEvent<PDSNotifyViewerContentWindowObjectCreatedEvent>(OnPDSNotifyViewerContentWindowObjectCreatedEvent);
            EventBus.StartListeningEvent<StartModelInteractionEvent>(OnStartModelInteractionEvent);
            EventBus.StartListeningEvent<StopModelInteractionEvent>(OnStopModelInteractionEvent);
            EventBus.StartListeningEvent<Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StartListeningEvent<Events.HostControl.HostControlBeRequestedToLockEmojiEvent>(OnHostControlBeRequestedToLockEmojiEvent);
            EventBus.StartListeningEvent<ViewerModeRetrieveAdvanceModelMenuEvent>(OnViewerModeRetrieveAdvanceModelMenuEvent);
            EventBus.StartListeningEvent<ShowPerformanceInfoEvent>(OnShowPerformanceInfoEvent);
        }
        #endregion ------------------ Lifecycle: OnEnable ------------------

        #region ------------------ Lifecycle: OnDisable ------------------
        private void OnDisable()
        {
            if (VRMeetingAudioMixerManager.instance != null)
            {
                VRMeetingAudioMixerManager.instance.SetEnvironmentSoundVolume(EnvironmentSoundLeaveRoomValue);
            }

            EventBus.StopListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StopListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StopListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
            EventBus.StopListeningEvent<CommonCheckBoxSelectedEvent>(OnReceiveCommonCheckBoxSelected);
            EventBus.StopListeningEvent<VoiceChatLocalPlayerJoinedSessionEvent>(OnVoiceChatLocalPlayerJoinedSessionEvent);
            EventBus.StopListeningEvent<VoiceChatLocalPlayerRejoinedSessionEvent>(OnVoiceChatLocalPlayerRejoinedSessionEvent);
            EventBus.StopListeningEvent<VoiceChatLocalPlayerStartedSpeakingEvent>(OnVoiceChatLocalPlayerStartedSpeakingEvent);
            EventBus.StopListeningEvent<VoiceChatLocalPlayerStoppedSpeakingEvent>(OnVoiceChatLocalPlayerStoppedSpeakingEvent);
            EventBus.StopListeningEvent<MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StopListeningEvent<ViewerContentWindowLaserPenCursorEvent>(OnViewerContentWindowLaserPenCursorEvent);
            EventBus.StopListeningEvent<DestroyMirrorCursorEvent>(OnLaserPenDestroy);
            EventBus.StopListeningEvent<LocalMicMuteEvent>(OnLocalMicMute);
            EventBus.StopListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmute);
            EventBus.StopListeningEvent<Events.HostControl.HostControlBeRequestedToMuteEvent>(OnHostControlBeRequestedToMuteEvent);
            EventBus.StopListeningEvent<Events.HostControl.HostControlBeRequestedToLockTeleportEvent>(OnHostControlBeRequestedToLockTeleportEvent);
            EventBus.StopListeningEvent<ViewerModeHandleLockToSeatEvent>(OnViewerModeHandleLockToSeatEvent);
            EventBus.StopListeningEvent<SpectatorCameraActiveEvent>(OnSpectatorCameraActiveEvent);
            EventBus.StopListeningEvent<LocalMicSetupEvent>(OnLocalMicSetupEvent);
            EventBus.StopListeningEvent<BluetoothHeadsetActiveEvent>(OnBluetoothHeadsetActiveEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<ViewerModeOpenSendLogEvent>(OnViewerModeOpenSendLogEvent);
            EventBus.StopListeningEvent<ViewerModeOpenTutorialEvent>(OnViewerModeOpenTutorialEvent);
            EventBus.StopListeningEvent<MeetingMinutesBeRequestToStartRecordingEvent>(OnStartRecordingMeetingMinutes);
            EventBus.StopListeningEvent<MeetingMinutesBeRequestToStopRecordingEvent>(OnStopRecordingMeetingMinutes);
            EventBus.StopListeningEvent<MobileHeadsetPlugInOutEvent>(OnMobileHeadsetPlugInOutEvent);
            EventBus.StopListeningEvent<AgoraChannelLeaveEvent>(OnAgoraChannelLeaveEvent);
            EventBus.StopListeningEvent<AgoraRouteChangedBluetoothEvent>(OnAgoraRouteChangedBluetoothEvent);
            EventBus.StopListeningEvent<ViewerModeRetrievePrivateTalkMenuEvent>(OnViewerModeRetrievePrivateTalkMenuEvent);
            EventBus.StopListeningEvent<ViewerModeOpenUserActionMenuEvent>(OnViewerModeOpenUserActionMenuEvent);
            EventBus.StopListeningEvent<Enter360VideoEvent>(OnEnter360VideoEvent);
            EventBus.StopListeningEvent<Exit360VideoEvent>(OnExit360VideoEvent);
            EventBus.StopListeningEvent<PDSEnter360ImageEvent>(OnPDSEnter360ImageEvent);
            EventBus.StopListeningEvent<PDSExit360ImageEvent>(OnPDSExit360ImageEvent);
            EventBus.StopListeningEvent<ViewerModeRetrieveOfficeRequestJoinMenuEvent>(OnViewerModeRetrieveOfficeRequestJoinMenuEvent);
            EventBus.StopListeningEvent<ViewerModeRetrieveOfficeInviteJoinMenuEvent>(OnViewerModeRetrieveOfficeInviteJoinMenuEvent);
            EventBus.StopListeningEvent<PDSDestroyPublishedWindowEvent>(OnPDSDestroyPublishedWindowEvent);
            EventBus.StopListeningEvent<ViewerModeReturnProgressUiEvent>(OnViewerModeReturnProgressUiEvent);
            EventBus.StopListeningEvent<MoveCameraRigToSpawnLocationEvent>(OnMoveCameraRigToSpawnLocationEvent);
            EventBus.StopListeningEvent<VoiceChatRecorderStartEvent>(OnVoiceChatRecorderStartEvent);
            EventBus.StopListeningEvent<PDSCreateWebPageWindowAtFixedPointEvent>(OnPDSCreateWebPageWindowAtFixedPointEvent);
            EventBus.StopListeningEvent<PDSNotifyViewerContentWindowObjectCreatedEvent>(OnPDSNotifyViewerContentWindowObjectCreatedEvent);
            EventBus.StopListeningEvent<StartModelInteractionEvent>(OnStartModelInteractionEvent);
            EventBus.StopListeningEvent<StopModelInteractionEvent>(OnStopModelInteractionEvent);
            EventBus.StopListeningEvent<Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StopListeningEvent<Events.HostControl.HostControlBeRequestedToLockEmojiEvent>(OnHostControlBeRequestedToLockEmojiEvent);
            EventBus.StopListeningEvent<ViewerModeRetrieveAdvanceModelMenuEvent>(OnViewerModeRetrieveAdvanceModelMenuEvent);
            EventBus.StopListeningEvent<ShowPerformanceInfoEvent>(OnShowPerformanceInfoEvent);
        }
        #endregion ------------------ Lifecycle: OnDisable ------------------

        #region ------------------ Lifecycle: OnApplicationPause ------------------

        private void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log($"[OnlineRoomStateCanvasController::OnApplicationPause] pauseStatus:{pauseStatus}");

            if (!pauseStatus)
            {
                NoneVRPlayerUtils.SetPowerSaveModeActive(false);
            }
        }
        #endregion ------------------ Lifecycle: OnApplicationPause ------------------
    }
}
