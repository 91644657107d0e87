namespace VRMeeting.Events.AssembleGroup
{
    /// <summary>
    /// One event both opens and closes the panel. It carries no data.
    /// </summary>
    public class OpenOrCloseAssembleGroupPanelEvent
    {
        public OpenOrCloseAssembleGroupPanelEvent()
        {
        }
    }
}
