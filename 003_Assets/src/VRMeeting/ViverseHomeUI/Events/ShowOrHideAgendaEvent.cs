namespace VRMeeting.ViverseHomeUI.Events
{
    // Asks to show or hide the agenda.
    public class ShowOrHideAgendaEvent
    {
        /// <summary>
        /// True to show the agenda, false to hide it.
        /// </summary>
        public readonly bool bShow;

        public ShowOrHideAgendaEvent(bool show)
        {
            bShow = show;
        }
    }
}
