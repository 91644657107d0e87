namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// Voice activity detection over the audio of a resource; the samples are fed in fixed-size chunks
    /// </summary>
    public interface IVad
    {
        /// <summary>
        /// Its queue type lets items be enqueued on one thread and dequeued on another.
        /// </summary>
        void Initialize(IAudioResource audioResource, IMultiThreadDataBase<float[]> multiThreadQueue);
        void Dispose();
        bool IsSpeaking();
        /// <summary>Samples the detector takes in one chunk</summary>
        int GetInputDataLength();
    }
}
