namespace VRMeeting.Events.LiveCaption
{
    /// <summary>
    /// Carries no flag, so it can only mean enable; the type is the whole message.
    /// </summary>
    public class LiveCaptionToolEnableEvent
    {
        public LiveCaptionToolEnableEvent()
        {
        }
    }
}
