using System.Collections.Generic;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// Queue that other threads (network callbacks, audio) fill and the main thread empties
    /// </summary>
    public class MultiThreadQueue<T> : IMultiThreadDataBase<T>
    {
        private readonly object lockObj = new object();
        private Queue<T> queue = new Queue<T>();
        private bool isDisposed = false;

        public int Count
        {
            get
            {
                lock (lockObj)
                {
                    return queue.Count;
                }
            }
        }

        public void Enqueue(T data)
        {
            lock (lockObj)
            {
                if (isDisposed)
                {
                    return;
                }
                queue.Enqueue(data);
            }
        }

        public T Dequeue()
        {
            lock (lockObj)
            {
                if (queue.Count == 0)
                {
                    // For value types this default looks like a real item, so check Count first
                    // when that matters.
                    return default(T);
                }
                return queue.Dequeue();
            }
        }

        public void Dispose()
        {
            lock (lockObj)
            {
                // Once disposed, Enqueue drops items silently; Dequeue keeps working and returns
                // default.
                isDisposed = true;
                queue.Clear();
            }
        }
    }
}
