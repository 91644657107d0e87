namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Shows or hides the meeting agenda. </summary>
    public class SwitchAgendaVisibleEvent
    {
        public readonly bool isVisible;

        public SwitchAgendaVisibleEvent(bool isVisible)
        {
            this.isVisible = isVisible;
        }
    }
}
