namespace VRMeeting.Events.MultiLangKeyboard
{
    // The keyboard's voice input stopped recording.
    public class KeyboardStopRecordingEvent
    {
        /// <summary>
        /// Empty constructor; the event holds no state.
        /// </summary>
        public KeyboardStopRecordingEvent()
        {
        }
    }
}
