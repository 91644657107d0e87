namespace VRMeeting.Events.Note
{
    /// <summary>
    /// The screen capture note was closed without saving.
    /// </summary>
    public class ScreenCaptureNoteCloseEvent
    {
        /// <summary>
        /// Carries no data, so subscribers react to the event type alone.
        /// </summary>
        public ScreenCaptureNoteCloseEvent()
        {
        }
    }
}
