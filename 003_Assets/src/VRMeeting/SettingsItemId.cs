namespace VRMeeting
{
    /// <summary>
    ///  user interface of settings
    /// </summary>
    public enum SettingsItemId
    {
        /// <summary>
        /// A member without a value takes the one before plus one; inserting a member shifts every
        /// later value, so add new ids only at a free number.
        /// </summary>
        SettingKeyDoNotDisturb = 1, // NewMeetingUI
        AllowPrivateTalk, // hearing
        Location, // community
        SafeZone = 4,
        SafeZoneSizeType = 5,
        SafeZoneMute = 6,
        SafeZoneNameplateCard = 7,
        EncryptWhileSharing, //community 
        NameplateCard = 21, // community
        ControllerHint, // controller
        VisualQuality = 23,
        AlwaysAskWhenLeaveMeeting = 24,
        AlwaysAskWhenQuittingApp = 25,
        ParticipantActivityNotification = 26, // community
        AlwaysAskDetectDifferentHeight,
        FacialTracking,
        AgoraProxy,
        VersionCheck,
        AlwaysAskWhenClearWhiteboardCanvas,
        AlwaysAskWhenDeleteWhiteboard,
        WhiteboardSensitivity,
        HandTracking = 34,
        /// <summary>
        /// Runs on from 34: these members are 35 up to SpeakingLanguage at 47.
        /// </summary>
        AllowPermissionRequest,
        ScreenshotResolution,
        Pod,
        AlwaysAskChairDisclaimer,
        AlwaysAskStaySignin,
        AskTurnOnLiveCaptionsWhenSwitchSpace, // community
        Language, // community
        StickyNoteLanguage,
        KeyboardLanguage,
        CaptionLanguage,
        CaptionMode, // community, off / simple / detail
        CaptionFontSize, // community
        SpeakingLanguage,
        SpeakerDevice = 61, // hearing
        SpeakerVolume = 62, // hearing
        MicrophoneDevice = 63, // hearing
        MicrophoneVolume = 64, // hearing
        EnvironmentAudio = 65, // hearing
        /// <summary>
        /// Runs on from 65: StreamingAudio is 66, up to NoiseCancelling at 71.
        /// </summary>
        StreamingAudio, // hearing
        SpeakingVoice, //new voice command 
        EnvironmentSoundVolume, // hearing
        EnvironmentSoundMute, // hearing
        PhotonAudioAgcStatus, // hearing
        NoiseCancelling,
        SurvivalGuideTutorialPassed = 81,
        FirstTimeTutorialCard,
        SurvivalGuideTutorialForPersonalSpacePassed,
        AlwaysAskSwitchToBigScreen = 101,
        OpenInFullScreen,
        ViewerUiAlwaysOn,
        ViewerPowerSavePeriod,
        /// <summary>
        /// Takes 105, right after ViewerPowerSavePeriod at 104.
        /// </summary>
        DynamicFrameRate, // hearing, features: Agora AI Noise Suppression

        // CN Cert only
        TransitionAnimation = 120,
        AutoClosePortals, // portal
        AutoLockRemoveVisitors, // remove visitor and lock meeting
        ResumeBackToAltatro, // add to lobby remember last meeting
        /// <summary>
        /// Same value 123 as ResumeBackToAltatro, so both names are one setting, and ToString may
        /// give either name.
        /// </summary>
        ResumeBackToViverse = ResumeBackToAltatro, // same setting, Viverse build

        Notification = 140,
        FriendRequestReceivedNotification,
        FriendRequestAcceptedNotification,
        NewChatMsgNotification,
        MeetingStartedNotification,
        ChatSendMessageByEnter = 160,
        IsMemoryWallEncounterNoFile = 200,
        VFBTextChatTutorialPassed = 201
    }
}
