namespace VRMeeting.Telemetry
{
    /// <summary>
    /// Names that the telemetry events carry.
    /// </summary>
    public static class VRMeetingTelemetryDefinition
    {
        /// <summary>
        /// Pages and dialogs of the funnel, sent when the user navigates to them.
        /// </summary>
        public enum Funnel
        {
            /// <summary>
            /// The menu page entries come first, then the dialog entries. Each group has its own
            /// Close entry.
            /// </summary>
            VR_Page_Menu_Close,
            VR_Page_Menu_Settings_General,
            VR_Page_Menu_Settings_Audio,
            VR_Page_Menu_Settings_Input,
            VR_Page_Menu_Settings_Language,
            VR_Page_Menu_Settings_Help_Feedback,
            VR_Page_Menu_Settings_About,
            VR_Page_Dialog_New_Feature_Available,
            VR_Page_Dialog_Close,
        }

        /// <summary>
        /// Areas of the home that a hot-key takes the user to.
        /// </summary>
        public enum HomeKeyArea
        {
        }
    }
}
