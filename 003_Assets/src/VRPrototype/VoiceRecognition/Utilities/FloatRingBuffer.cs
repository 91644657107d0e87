using System;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// Fixed-size ring of samples: writes wrap at the end, WritePosition is the index written next
    /// </summary>
    public class FloatRingBuffer
    {
        private readonly object lockObj = new object();
        private readonly float[] data;
        private int writePosition = 0;

        public FloatRingBuffer(int capacity)
        {
            // A capacity of zero or less still gives one slot, so the modulo below never divides
            // by zero.
            data = new float[Math.Max(1, capacity)];
        }

        public int Capacity { get { return data.Length; } }

        public int WritePosition
        {
            get
            {
                lock (lockObj)
                {
                    return writePosition;
                }
            }
        }

        public void PushData(float[] samples)
        {
            if (samples == null)
            {
                return;
            }
            lock (lockObj)
            {
                for (int i = 0; i < samples.Length; i++)
                {
                    data[writePosition] = samples[i];
                    // When more samples than Capacity are pushed, only the last Capacity remain:
                    // with capacity 4, six samples pushed from position 0 leave WritePosition at
                    // 2.
                    writePosition = (writePosition + 1) % data.Length;
                }
            }
        }

        /// <summary>
        /// Copy samples starting at the position into target, wrapping at the end of the ring
        /// </summary>
        public void GetData(float[] target, int fromPosition)
        {
            if (target == null)
            {
                return;
            }
            lock (lockObj)
            {
                // Negative positions wrap too: with capacity 4, -1 reads from slot 3.
                int pos = ((fromPosition % data.Length) + data.Length) % data.Length;
                for (int i = 0; i < target.Length; i++)
                {
                    target[i] = data[pos];
                    pos = (pos + 1) % data.Length;
                }
            }
        }
    }
}
