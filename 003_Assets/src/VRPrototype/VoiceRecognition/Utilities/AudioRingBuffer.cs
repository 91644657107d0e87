namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// Audio of a source (e.g. a remote voice from OnAudioFilterRead) kept in a ring buffer with its format; as an audio
    /// resource the recognizers read it up to where it is written
    /// </summary>
    public class AudioRingBuffer : IAudioResource
    {
        public FloatRingBuffer Buffer { get; private set; }
        public int Frequency { get; private set; }
        public int Channel { get; private set; }

        public AudioRingBuffer(int lengthInSecs, int frequency, int channel)
        {
            Frequency = frequency;
            Channel = channel;
            // Capacity counts interleaved samples of all channels, e.g. 10 s at 16000 Hz with 2
            // channels gives 320000 floats.
            Buffer = new FloatRingBuffer(lengthInSecs * frequency * channel);
        }

        /// <summary>
        /// Always valid and running, since the buffer exists from construction on.
        /// </summary>
        public bool IsValid() { return true; }
        public bool IsRunning() { return true; }
        public int GetFrequency() { return Frequency; }
        public int GetChannels() { return Channel; }
        public int GetSampleLength() { return Buffer.Capacity; }
        /// <summary>
        /// Inverse of the capacity, e.g. 320000 / (16000 * 2) = 10 s; the cast keeps the division
        /// from being integer.
        /// </summary>
        public float GetLengthInSecs() { return (float)Buffer.Capacity / (Frequency * Channel); }
        public int GetWritePosition() { return Buffer.WritePosition; }
        public bool GetData(float[] data, int position) { Buffer.GetData(data, position); return true; }
    }
}
