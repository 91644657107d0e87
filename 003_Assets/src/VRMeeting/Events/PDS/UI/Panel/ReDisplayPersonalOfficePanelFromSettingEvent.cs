namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Shows the personal office panel again after the settings closed. </summary>
    public class ReDisplayPersonalOfficePanelFromSettingEvent
    {
        /// <summary>
        /// Carries no data; the event type alone is the message.
        /// </summary>
        public ReDisplayPersonalOfficePanelFromSettingEvent()
        {
        }
    }
}
