namespace VRMeeting.Events.Assistant
{
    /// <summary>
    /// Marks an assistant error response. It carries no detail of the error.
    /// </summary>
    public class ErrorResponseEvent
    {
        public ErrorResponseEvent()
        {
        }
    }
}
