namespace VRMeeting.Events.Assistant
{
    public class SaveQuestionTextResponseEvent
    {
        /// <summary>
        /// uId goes with the question text that is saved.
        /// </summary>
        public readonly string uId;
        public readonly string textContent;

        public SaveQuestionTextResponseEvent(string inUId, string inTextContent)
        {
            uId = inUId;
            textContent = inTextContent;
        }
    }
}
