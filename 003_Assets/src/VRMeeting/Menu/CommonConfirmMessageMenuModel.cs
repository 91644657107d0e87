using VRMeeting.Dialog;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Data of a common confirm message dialog: its id, type and the saved "don't show again" choice.
    /// </summary>
    public class CommonConfirmMessageMenuModel : MenuModel
    {
        public string DialogId { get; set; } = string.Empty;

        public VRMeetingDialogManager.DialogType DialogType { get; set; } = VRMeetingDialogManager.DialogType.Confirm;

        /// <summary>
        /// Holds the saved "don't show again" flag after RefreshSetting, and the user's current
        /// choice while the dialog is shown.
        /// </summary>
        public bool IsChcekBoxChecked { get; set; }

        /// <summary> The option saved with the check box (DialogOptionOk or DialogOptionCancel). </summary>
        public string DialogOption { get; private set; } = string.Empty;

        /// <summary>
        /// Reads the saved "don't show again" setting of this dialog.
        /// </summary>
        public void RefreshSetting()
        {
            string option = string.Empty;
            bool dontShowAgain = false;
            // Without a manager or a dialog id, the result is unchecked with an empty option.
            if (VRMeetingDialogManager.instance != null && !string.IsNullOrEmpty(DialogId))
            {
                dontShowAgain = VRMeetingDialogManager.instance.GetDontShowAgain(DialogId, out option);
            }
            IsChcekBoxChecked = dontShowAgain;
            // A null out value becomes empty, so the controller's option comparisons never see
            // null.
            DialogOption = option ?? string.Empty;
        }
    }
}
