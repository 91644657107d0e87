using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.QuitRoomOrMeeting;

namespace VRMeeting.SavedData.Data
{
    [Serializable]
    public class Setting
    {
        // 3 means the visual quality has not been chosen yet.
        public const int VISUAL_QUALITY_NOT_SET = 3;
        /// <summary>
        /// Stored in viewerPowerSavePeriod to mean never. Compare against this constant, not a
        /// literal.
        /// </summary>
        public const int VIEWER_POWER_SAVE_NEVER = 99999;
        public const int DEFAULT_ENVIRONMENT_SOUND_VOLUME = 50;

        public string preferedLanguage = "en-US";
        public string preferedStickyNoteLanguage = "en-US";
        public int preferedKeyboardLanguage = (int)KeyboardLanguageType.English;

        /// <summary>
        /// New settings start unset (3), not at the platform default. Only ResetVisualQuality
        /// applies GetDefaultVisualQuality.
        /// </summary>
        public int visualQuality = VISUAL_QUALITY_NOT_SET;
        public int screenshotResolution = (int)ScreenshotResolutionType._1080P;
        public bool dynamicFrameRate = true;
        public bool tansitionAnimation = true;
        public bool openInFullScreen = false;

        public int environmentSoundVolume = DEFAULT_ENVIRONMENT_SOUND_VOLUME;
        public bool environmentSoundMute = false;
        public int audioAgcStatus = (int)PhotonAudioAgcStatus.Default;

        public bool safeZone = false;
        public int safeZoneSizeType = (int)SafeZoneSizeType.Personal;
        public bool safeZoneMute = false;
        public bool safeZoneNameplateCard = true;
        public int nameplateCard = 0;

        public int location = 0;
        public bool doNotDisturb = false;
        public bool allowPrivateTalk = true;
        public bool allowPermissionRequest = true;

        public bool notifications = true;
        public bool newChatMsgNotification = true;
        public bool meetingStartedNotification = true;
        public bool participantActivityNotification = true;
        public bool friendRequestReceivedNotification = true;
        public bool friendRequestAcceptedNotification = true;
        public bool chatSendMessageByEnter = true;

        public bool controllerHint = true;
        public bool handTracking = true;
        public bool facialTracking = true;
        public bool bodyTracking = true;
        public bool whiteboardHighSensitivity = true;
        public bool pod = true;

        public bool demoMode = false;
        public bool alwaysShowTutorial = false;
        public bool viewerUiAlwaysOn = false;
        public bool viewerModeActionTutorial = false;
        public int viewerPowerSavePeriod = VIEWER_POWER_SAVE_NEVER;

        public bool autoClosePortals = true;
        public bool autoLockRemoveVisitors = false;
        public bool resumeBackToViverse = false;

        public int themeMusicIndex = 0;
        public int environmentThemeIndex = 0;

        public List<DialogSetting> dialogSettings = new List<DialogSetting>();
        public List<FirstTimeTutorialCard> firstTimeTutorialCards = new List<FirstTimeTutorialCard>();

        /// <summary>
        /// Mobile platforms default to Low and all others to Mid.
        /// </summary>
        public VisualQuality GetDefaultVisualQuality()
        {
            if (Application.isMobilePlatform)
            {
                return VisualQuality.Low;
            }
            return VisualQuality.Mid;
        }

        public void ResetVisualQuality()
        {
            visualQuality = (int)GetDefaultVisualQuality();
        }

        public void ResetDialogSettings()
        {
            // Replaces the list instead of clearing it, so other references to the old list keep
            // their entries.
            dialogSettings = new List<DialogSetting>();
        }

        public void Reset()
        {
            // A fresh Setting supplies the field defaults. Only the three language fields are
            // carried over, and everything else returns to defaults, including visualQuality going
            // back to VISUAL_QUALITY_NOT_SET and both lists emptied.
            Setting defaults = new Setting();

            // language choices are kept
            defaults.preferedLanguage = preferedLanguage;
            defaults.preferedStickyNoteLanguage = preferedStickyNoteLanguage;
            defaults.preferedKeyboardLanguage = preferedKeyboardLanguage;

            CopyFrom(defaults);
        }

        /// <summary>
        /// A null source leaves this unchanged. Every field must be listed here, or a new field
        /// keeps its old value on Reset and when settings are copied across platforms.
        /// </summary>
        public void CopyFrom(Setting other)
        {
            if (other == null)
            {
                return;
            }

            preferedLanguage = other.preferedLanguage;
            preferedStickyNoteLanguage = other.preferedStickyNoteLanguage;
            preferedKeyboardLanguage = other.preferedKeyboardLanguage;
            visualQuality = other.visualQuality;
            screenshotResolution = other.screenshotResolution;
            dynamicFrameRate = other.dynamicFrameRate;
            tansitionAnimation = other.tansitionAnimation;
            openInFullScreen = other.openInFullScreen;
            environmentSoundVolume = other.environmentSoundVolume;
            environmentSoundMute = other.environmentSoundMute;
            audioAgcStatus = other.audioAgcStatus;
            safeZone = other.safeZone;
            safeZoneSizeType = other.safeZoneSizeType;
            safeZoneMute = other.safeZoneMute;
            safeZoneNameplateCard = other.safeZoneNameplateCard;
            nameplateCard = other.nameplateCard;
            location = other.location;
            doNotDisturb = other.doNotDisturb;
            allowPrivateTalk = other.allowPrivateTalk;
            allowPermissionRequest = other.allowPermissionRequest;
            notifications = other.notifications;
            newChatMsgNotification = other.newChatMsgNotification;
            meetingStartedNotification = other.meetingStartedNotification;
            participantActivityNotification = other.participantActivityNotification;
            friendRequestReceivedNotification = other.friendRequestReceivedNotification;
            friendRequestAcceptedNotification = other.friendRequestAcceptedNotification;
            chatSendMessageByEnter = other.chatSendMessageByEnter;
            controllerHint = other.controllerHint;
            handTracking = other.handTracking;
            facialTracking = other.facialTracking;
            bodyTracking = other.bodyTracking;
            whiteboardHighSensitivity = other.whiteboardHighSensitivity;
            pod = other.pod;
            demoMode = other.demoMode;
            alwaysShowTutorial = other.alwaysShowTutorial;
            viewerUiAlwaysOn = other.viewerUiAlwaysOn;
            viewerModeActionTutorial = other.viewerModeActionTutorial;
            viewerPowerSavePeriod = other.viewerPowerSavePeriod;
            autoClosePortals = other.autoClosePortals;
            autoLockRemoveVisitors = other.autoLockRemoveVisitors;
            resumeBackToViverse = other.resumeBackToViverse;
            themeMusicIndex = other.themeMusicIndex;
            environmentThemeIndex = other.environmentThemeIndex;
            // New lists are made, so adding or removing items on one Setting does not change the
            // other. A null source list becomes empty.
            dialogSettings = new List<DialogSetting>(other.dialogSettings ?? new List<DialogSetting>());
            firstTimeTutorialCards = new List<FirstTimeTutorialCard>(other.firstTimeTutorialCards ?? new List<FirstTimeTutorialCard>());
        }
    }
}
