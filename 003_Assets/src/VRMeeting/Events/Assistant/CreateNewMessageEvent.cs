namespace VRMeeting.Events.Assistant
{
    /// <summary>
    /// Asks the assistant to start a new message. It carries no data.
    /// </summary>
    public class CreateNewMessageEvent
    {
        public CreateNewMessageEvent()
        {
        }
    }
}
