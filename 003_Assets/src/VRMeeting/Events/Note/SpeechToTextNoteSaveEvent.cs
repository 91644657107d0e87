namespace VRMeeting.Events.Note
{
    public class SpeechToTextNoteSaveEvent
    {
        /// <summary>
        /// The text to save, stored as given. The constructor does not check it.
        /// </summary>
        public readonly string text;

        public SpeechToTextNoteSaveEvent(string inText)
        {
            text = inText;
        }
    }
}
