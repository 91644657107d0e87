namespace VRMeeting.Events.Audio
{
    // The channel count of the audio output device changed
    public class AudioOutputDeviceChannelChanged
    {
        /// <summary>
        /// The output device's channel count after the change.
        /// </summary>
        public readonly int outputChannelCount;

        public AudioOutputDeviceChannelChanged(int inOutputChannelCount)
        {
            outputChannelCount = inOutputChannelCount;
        }
    }
}
