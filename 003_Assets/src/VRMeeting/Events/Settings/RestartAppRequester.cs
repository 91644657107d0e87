namespace VRMeeting.Events.Settings
{
    public static class RestartAppRequester
    {
        /// <summary>
        /// Each flag is one bit, so flags combine with bitwise or, e.g. 1 | 4 = 5.
        /// </summary>
        public const int None = 0;
        public const int SettingsMenuVisualQuality = 1 << 0; /// VisualQuality setting changed in SettingsMenu
        public const int SettingsMenuFacialTracking = 1 << 1; /// FacialTracking setting changed in SettingsMenu
        public const int SettingsMenuReset = 1 << 2; /// Settings reset in SettingsMenu
        public const int SettingsAgoraProxy = 1 << 3; /// AgoraProxy setting changed in SettingsMenu
    }
}
