namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Hides the highlight on the file browser panel (tutorial). </summary>
    public class PDSHidePanelFileBrowserHighLightEffectEvent
    {
        /// <summary>
        /// Carries no fields. The event type alone is the request.
        /// </summary>
        public PDSHidePanelFileBrowserHighLightEffectEvent()
        {
        }
    }
}
