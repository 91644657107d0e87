namespace VRMeeting.Events.Assistant
{
    /// <summary>
    /// Asks to change the assistant solution. It carries no data.
    /// </summary>
    public class ChangeAssistantSolutionEvent
    {
        public ChangeAssistantSolutionEvent()
        {
        }
    }
}
