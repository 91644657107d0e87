namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the quick start guide call out hint.
    /// </summary>
    public class QuickStartGuideCallOutHintView : CallOutHintView
    {
        /// <summary>
        /// Refresh the hint shown on the view.
        /// </summary>
        public void UpdateView()
        {
            // Refreshing only redoes the localized text of the hint.
            ChangeLanguage();
        }
    }
}
