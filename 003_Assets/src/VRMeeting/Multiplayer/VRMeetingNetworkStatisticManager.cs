using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The app's network statistics: the multiplayer round trip time of the base class, plus the download speed of
    /// asset bundles (a sliding window of KB per sample, compared with the server's threshold) and video stalls.
    /// </summary>
    public class VRMeetingNetworkStatisticManager : NetworkStatisticManager
    {
        private const string performanceTag = "[PerfLog][Network]";

        /// <summary>
        /// There is one window per asset name. samples holds at most size values, oldest first.
        /// slowCount counts the slow full windows for as long as the window lives.
        /// </summary>
        private class DownloadSpeedWindow
        {
            public int size;
            public float threshold;
            public readonly Queue<int> samples = new Queue<int>();
            public int slowCount;
        }

        /// <summary>
        /// There is one record per video name. stalledAt means something only while isStalled is
        /// true. stalledSeconds adds up only the stalls that have ended.
        /// </summary>
        private class VideoStallRecord
        {
            public DateTime stalledAt;
            public bool isStalled;
            public int stallCount;
            public double stalledSeconds;
        }

        private readonly Dictionary<string, DownloadSpeedWindow> downloadWindows = new Dictionary<string, DownloadSpeedWindow>();
        private readonly Dictionary<string, VideoStallRecord> videoStalls = new Dictionary<string, VideoStallRecord>();

        private static VRMeetingNetworkStatisticManager vrMeetingNetworkStatisticManager;

        /// <summary>
        /// Hides the base class's instance so callers get this type. The object found is cached.
        /// The Unity bool test also treats a destroyed object as missing, so it is looked up again
        /// on the next get.
        /// </summary>
        public static new VRMeetingNetworkStatisticManager instance
        {
            get
            {
                if (!vrMeetingNetworkStatisticManager)
                {
                    vrMeetingNetworkStatisticManager = FindObjectOfType(typeof(VRMeetingNetworkStatisticManager)) as VRMeetingNetworkStatisticManager;

                    if (!vrMeetingNetworkStatisticManager)
                        Debug.LogWarning("[VRMeetingNetworkStatisticManager] There need to be one active VRMeetingNetworkStatisticManager script on a GameObject in your scene.");
                }

                return vrMeetingNetworkStatisticManager;
            }
        }

        #region Download speed
        /// <summary> Starts a window of windowSize samples for an asset; threshold is the lowest fine average (KB per sample). </summary>
        public void InitDownloadSpeedWindow(int windowSize, float threshold, string assetName)
        {
            // A null or empty name is ignored. Starting a window for a name that already has one
            // replaces it, and its samples and slow count are lost.
            if (string.IsNullOrEmpty(assetName))
                return;

            // Mathf.Max keeps size at 1 or more, so a windowSize of 0 or less judges every single
            // sample.
            downloadWindows[assetName] = new DownloadSpeedWindow
            {
                size = Mathf.Max(1, windowSize),
                threshold = threshold,
            };
        }

        /// <summary> Adds the KB downloaded in the last sample; logs when the window's average is under the threshold. </summary>
        public void UpdateDownloadSpeed(string assetName, int dataTransferKB)
        {
            DownloadSpeedWindow window;
            // Samples for an asset whose window was never started are dropped.
            if (string.IsNullOrEmpty(assetName) || !downloadWindows.TryGetValue(assetName, out window))
                return;

            if (window.samples.Count >= window.size)
                window.samples.Dequeue();
            window.samples.Enqueue(dataTransferKB);

            // Nothing is judged until the window is full. With size 5, the first four samples only
            // fill it.
            if (window.samples.Count < window.size)
                return;

            float average = GetAverage(window.samples);
            // Example: with size 3 and threshold 50, samples 40, 50, 45 average 45, which is slow
            // and is logged. Each later sample is judged again, so a slow spell logs once per
            // sample.
            if (average < window.threshold)
            {
                window.slowCount++;
                string log = performanceTag + "[Download_Slow] {\"asset\":\"" + assetName + "\",\"avgKB\":" + average.ToString("f1") +
                    ",\"threshold\":" + window.threshold.ToString("f1") + ",\"count\":" + window.slowCount + "}";
                Debug.LogWarning("[VRMeetingNetworkStatisticManager] " + log);
                // The warning is always written. The performance log gets the entry only when
                // dumpImmediately is set and a LogManager exists.
                if (dumpImmediately && CommonComponent.LogManager.LogManager.instance != null)
                    CommonComponent.LogManager.LogManager.instance.PerformanceLog(log);
            }
        }

        /// <summary> Average KB per sample of the asset's window, or -1 if there is none. </summary>
        public float GetDownloadSpeed(string assetName)
        {
            DownloadSpeedWindow window;
            if (string.IsNullOrEmpty(assetName) || !downloadWindows.TryGetValue(assetName, out window) || window.samples.Count == 0)
                return -1f;
            return GetAverage(window.samples);
        }

        private static float GetAverage(Queue<int> samples)
        {
            // The sum is a long so that many large int samples cannot overflow before the
            // division.
            long sum = 0;
            foreach (int sample in samples)
                sum += sample;
            return samples.Count == 0 ? 0f : (float)sum / samples.Count;
        }
        #endregion

        #region Video stall
        /// <summary>
        /// Monitoring starts in the stalled state, so the first stall is counted at once.
        /// </summary>
        public void StartMonitorVideoStalledEvent(string videoName)
        {
            UpdateMonitorVideoState(videoName, VideoPlayingState.Stalled);
        }

        public void UpdateMonitorVideoState(string videoName, VideoPlayingState state)
        {
            if (string.IsNullOrEmpty(videoName))
                return;

            VideoStallRecord record;
            if (!videoStalls.TryGetValue(videoName, out record))
            {
                record = new VideoStallRecord();
                videoStalls[videoName] = record;
            }

            if (state == VideoPlayingState.Stalled)
            {
                // A repeated Stalled state while already stalled does not reset the start time or
                // count again.
                if (!record.isStalled)
                {
                    record.isStalled = true;
                    record.stalledAt = DateTime.UtcNow;
                    record.stallCount++;
                }
            }
            else if (record.isStalled)
            {
                // Any state other than Stalled ends a running stall and adds its length.
                record.isStalled = false;
                record.stalledSeconds += (DateTime.UtcNow - record.stalledAt).TotalSeconds;
            }
        }

        /// <summary> Ends the monitoring of a video and logs how often and how long it stalled. </summary>
        public void StopMonitorVideoStalledEvent(string videoName)
        {
            VideoStallRecord record;
            if (string.IsNullOrEmpty(videoName) || !videoStalls.TryGetValue(videoName, out record))
                return;

            // A running stall is closed first so that its time is included in the logged seconds.
            // A video that never stalled logs nothing.
            UpdateMonitorVideoState(videoName, VideoPlayingState.Unstalled);
            videoStalls.Remove(videoName);

            if (record.stallCount > 0)
            {
                string log = performanceTag + "[Video_Stalled] {\"video\":\"" + videoName + "\",\"count\":" + record.stallCount +
                    ",\"seconds\":" + record.stalledSeconds.ToString("f1") + "}";
                Debug.Log("[VRMeetingNetworkStatisticManager] " + log);
                if (dumpImmediately && CommonComponent.LogManager.LogManager.instance != null)
                    CommonComponent.LogManager.LogManager.instance.PerformanceLog(log);
            }
        }
        #endregion
    }
}
