namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// Data handed from one thread to another
    /// </summary>
    public interface IMultiThreadDataBase<T>
    {
        void Enqueue(T data);
        /// <summary>The oldest item, or default when there is none</summary>
        T Dequeue();
        /// <summary>
        /// Only a snapshot; another thread may change it right after.
        /// </summary>
        int Count { get; }
        void Dispose();
    }
}
