namespace VRMeeting.Events.Assistant
{
    public class SaveAudioResponseEvent
    {
        /// <summary>
        /// The audio bytes are stored as given, not copied, so the array is shared.
        /// </summary>
        public readonly byte[] audioContent;

        public SaveAudioResponseEvent(byte[] inAudioContent)
        {
            audioContent = inAudioContent;
        }
    }
}
