namespace VRMeeting.Events.Audio
{
    // Audio settings were reset; audio sources must restart with the new channel count
    public class AudioSourceRestart
    {
        /// <summary>
        /// The channel count the audio sources must restart with.
        /// </summary>
        public readonly int outputChannelCount;

        public AudioSourceRestart(int inOutputChannelCount)
        {
            outputChannelCount = inOutputChannelCount;
        }
    }
}
