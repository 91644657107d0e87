namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Shows the highlight on the file browser panel (tutorial). </summary>
    public class PDSShowPanelFileBrowserHighLightEffectEvent
    {
        /// <summary>
        /// Carries no data; the event type alone is the signal.
        /// </summary>
        public PDSShowPanelFileBrowserHighLightEffectEvent()
        {
        }
    }
}
