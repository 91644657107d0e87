namespace CommonComponent.Utilities
{
    /// <summary>
    /// Format of a PCM wave file: channels, sample rate and bits per sample.
    /// </summary>
    public class WaveFormat
    {
        public int Channels { get; private set; }
        public int SampleRate { get; private set; }
        public int BitsPerSample { get; private set; }

        /// <summary>
        /// Bytes of one frame over all channels; 16-bit stereo gives 2 × 2 = 4.
        /// </summary>
        public int BlockAlign
        {
            get { return Channels * (BitsPerSample / 8); }
        }

        /// <summary>
        /// For example, 48000 Hz × 4 bytes = 192000 bytes per second.
        /// </summary>
        public int AverageBytesPerSecond
        {
            get { return SampleRate * BlockAlign; }
        }

        /// <summary>
        /// The values are not checked. The writer supports only 8 and 16 bits per sample.
        /// </summary>
        public WaveFormat(int inChannels, int inSampleRate, int inBitsPerSample = 16)
        {
            Channels = inChannels;
            SampleRate = inSampleRate;
            BitsPerSample = inBitsPerSample;
        }
    }
}
