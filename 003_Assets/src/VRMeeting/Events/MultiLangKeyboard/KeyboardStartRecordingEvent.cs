namespace VRMeeting.Events.MultiLangKeyboard
{
    // The keyboard's voice input started recording.
    public class KeyboardStartRecordingEvent
    {
        /// <summary>
        /// Empty constructor; the event holds no state.
        /// </summary>
        public KeyboardStartRecordingEvent()
        {
        }
    }
}
