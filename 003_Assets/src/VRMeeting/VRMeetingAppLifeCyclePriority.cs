namespace VRMeeting
{
    /// <summary>
    /// Life Cycle event registration priority.
    /// The lower the number, the higher the priority(will register before the those with higher priority).
    /// New priority item at the end and Size will updated automatically.
    /// </summary>
    public enum VRMeetingAppLifeCyclePriority
    {
        /// <summary>
        /// AppManagerHandler is zero and registers first. Each later member is one higher and
        /// registers after those before it.
        /// </summary>
        AppManagerHandler,
        MultiplayerManager,
        VoiceChatManager,
        WebRequestManager,
        TelemetryManager,
        MicrophoneManager,
        UserLoginManager,
        DeviceSettingsManager,
        AddressBookDataManager,
        VFBCommunityManager,
        SpawnLocationManager,
        PrivateTalkManager,
        ResourceUsageManager,
        CaptionManager,
        AssistantManager,
        GeniePptMenuController,
        GenieMovieMenuController,
        GeniePicMenuController,
        GenieModelMenuController,
        ScreenControlMenuController,
        NoteDevice,
        Draw3D,
        ClockCard,
        HotspotDevice,
        GeniePdfMenuController,
        AvatarRecalibration,
        WwwBookMarkMenuController,
        ScanQrCode,
        ControllerStatusDevice,
        HostControlDevice,
        WebViewController,
        HostControlMenuController,
        PDSContentWindows,
        SelfPDSContentWindow,
        ViewerLoginRoomController,
        Whiteboard,
        LobbyAvatar,
        UserRoleDevice,
        ARService,
        ARTutorial,
        Teleporter,
        DynamicSessionInvitedChecker,
        TableDevice,
        /// <summary>
        /// Size equals the number of members before it, forty-three here. Keep it last so it stays
        /// correct.
        /// </summary>
        Size,
    }
}
