namespace VRMeeting.Menu
{
    /// <summary>
    /// Web view dialog of the settings' About page that shows the regulatory information.
    /// </summary>
    public class PDSSettingsRegulatoryInfoMenuController : VRMeetingWebViewDialogController
    {
        /// <summary>
        /// Gives this dialog's web view its fixed id on Awake.
        /// </summary>
        protected override void SetWebViewIdWhenAwake()
        {
            id = "regulatoryInfoDialog";
        }
    }
}
