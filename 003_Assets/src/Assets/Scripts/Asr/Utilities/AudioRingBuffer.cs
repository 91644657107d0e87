namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// Audio of a source (e.g. a remote voice from OnAudioFilterRead) kept in a ring buffer with its format
    /// </summary>
    public class AudioRingBuffer
    {
        public FloatRingBuffer Buffer { get; private set; }
        public int Frequency { get; private set; }
        public int Channel { get; private set; }

        public AudioRingBuffer(int lengthInSecs, int frequency, int channel)
        {
            Frequency = frequency;
            Channel = channel;
            Buffer = new FloatRingBuffer(lengthInSecs * frequency * channel);
        }
    }
}
