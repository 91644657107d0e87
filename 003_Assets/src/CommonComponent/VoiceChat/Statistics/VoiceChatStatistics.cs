using System;
using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent.VoiceChat.Statistics
{
    /// <summary> Base of the voice chat statistics: lost frames per interval, volume helpers, and the statistics of the app (custom part). </summary>
    public abstract class VoiceChatStatistics : MonoBehaviour
    {
        /// <summary> Returned by the volume helpers when no volume can be measured. </summary>
        protected const float errorVolumeDb = -999f;

        /// <summary>
        /// Both volume helpers fill this one buffer, which each call overwrites.
        /// </summary>
        private const int VolumeSampleCount = 256;
        /// <summary>
        /// 20 * log10(1e-7) = -140 dB. Quieter frames count as silent and give errorVolumeDb.
        /// </summary>
        private const float MinRms = 1e-7f;

        [SerializeField] protected float lostFrameUpdateInterval = 1f;
        /// <summary>
        /// With the 1 s default interval, 120 entries keep the last two minutes of counts.
        /// </summary>
        [SerializeField] protected int lostFrameQueueNum = 120;

        /// <summary> Called each time a new lost frame count (of one interval) is added. </summary>
        public Action lostFrameUpdatedCallback;

        private readonly Queue<int> lostFrameQueue = new Queue<int>();
        private readonly float[] volumeSamples = new float[VolumeSampleCount];
        private int lostFramesInInterval = 0;
        private int currentLostFrame = 0;
        private float lostFrameTimer = 0f;
        private bool isStatisticsStarted = false;

        public bool IsStatisticsStarted { get { return isStatisticsStarted; } }

        protected virtual void OnEnable()
        {
            StartStatistics();
        }

        protected virtual void OnDisable()
        {
            StopStatistics();
        }

        public void StartStatistics()
        {
            if (isStatisticsStarted)
            {
                return;
            }
            isStatisticsStarted = true;
            // A restart drops the earlier history, so counts from before the stop are not mixed
            // in.
            lostFrameQueue.Clear();
            lostFramesInInterval = 0;
            currentLostFrame = 0;
            lostFrameTimer = 0f;
            StartCustomStatistics();
        }

        public void StopStatistics()
        {
            if (!isStatisticsStarted)
            {
                return;
            }
            isStatisticsStarted = false;
            StopCustomStatistics();
        }

        public void DumpStatistics()
        {
            Debug.Log("[VoiceChatStatistics][DumpStatistics] Lost frames per " + lostFrameUpdateInterval + " second: " + string.Join(",", lostFrameQueue));
            DumpCustomStatistics();
        }

        /// <summary> Called by the voice chat when frames of the incoming voice were lost. </summary>
        public void ReportLostFrames(int count)
        {
            // Zero and negative counts are ignored.
            if (count > 0)
            {
                lostFramesInInterval += count;
            }
        }

        public IEnumerable<int> GetLostFrameData()
        {
            // Returns a copy, so callers can iterate it while Update keeps changing the queue.
            return lostFrameQueue.ToArray();
        }

        public int GetCurrentLostFrame()
        {
            return currentLostFrame;
        }

        protected virtual void Update()
        {
            if (!isStatisticsStarted)
            {
                return;
            }

            // This is scaled game time, so with a time scale of 0 no interval ever closes.
            lostFrameTimer += Time.deltaTime;
            if (lostFrameTimer < lostFrameUpdateInterval)
            {
                return;
            }

            // Reset to zero rather than reduced by the interval. The frame's overshoot is dropped,
            // so intervals run slightly longer than lostFrameUpdateInterval.
            lostFrameTimer = 0f;
            currentLostFrame = lostFramesInInterval;
            lostFramesInInterval = 0;
            // The oldest count is dropped first, so the queue holds at most lostFrameQueueNum
            // entries.
            if (lostFrameQueue.Count >= lostFrameQueueNum)
            {
                lostFrameQueue.Dequeue();
            }
            lostFrameQueue.Enqueue(currentLostFrame);
            lostFrameUpdatedCallback?.Invoke();
        }

        /// <summary> Volume (dBFS) of what the audio source is playing now, or errorVolumeDb. </summary>
        protected float GetAveragedVolume(AudioSource audioSource)
        {
            if (audioSource == null)
            {
                return errorVolumeDb;
            }
            // Reads channel 0 only.
            audioSource.GetOutputData(volumeSamples, 0);
            return ToDb(volumeSamples);
        }

        /// <summary> Volume (dBFS) of what the audio listener hears now, or errorVolumeDb. </summary>
        protected float GetAveragedAudioListenerVolume()
        {
            AudioListener.GetOutputData(volumeSamples, 0);
            return ToDb(volumeSamples);
        }

        private static float ToDb(float[] samples)
        {
            float sum = 0f;
            for (int i = 0; i < samples.Length; i++)
            {
                sum += samples[i] * samples[i];
            }
            // A constant 0.5 signal gives rms 0.5, about -6 dB. Full scale (1.0) gives 0 dB.
            float rms = Mathf.Sqrt(sum / samples.Length);
            if (rms < MinRms)
            {
                return errorVolumeDb;
            }
            return 20f * Mathf.Log10(rms);
        }

        protected abstract void StartCustomStatistics();
        protected abstract void StopCustomStatistics();
        protected abstract void DumpCustomStatistics();
    }
}
