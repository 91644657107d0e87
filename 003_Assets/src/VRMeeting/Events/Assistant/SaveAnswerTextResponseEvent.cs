namespace VRMeeting.Events.Assistant
{
    public class SaveAnswerTextResponseEvent
    {
        /// <summary>
        /// Answer text from the assistant, to be saved.
        /// </summary>
        public readonly string textContent;

        public SaveAnswerTextResponseEvent(string inTextContent)
        {
            textContent = inTextContent;
        }
    }
}
