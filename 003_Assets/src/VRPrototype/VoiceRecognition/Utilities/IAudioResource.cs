namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// A looping audio buffer being recorded (microphone clip, ring buffer): the reader follows the write position
    /// </summary>
    public interface IAudioResource
    {
        bool IsValid();
        /// <summary>
        /// Valid and running are separate: MicResource reports running only while it is valid and
        /// its recording goes on.
        /// </summary>
        bool IsRunning();
        int GetFrequency();
        int GetChannels();
        /// <summary>Length of the buffer in samples</summary>
        int GetSampleLength();
        float GetLengthInSecs();
        /// <summary>Sample index the recorder writes next</summary>
        int GetWritePosition();
        /// <summary>Copy samples starting at the position into data, wrapping at the end of the buffer</summary>
        bool GetData(float[] data, int position);
    }
}
