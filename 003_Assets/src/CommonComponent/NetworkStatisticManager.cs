/*
 * Samples the round-trip time reported by NetworkManager once per second into a queue that keeps
 * the latest 120 values. Depending on dumpImmediately, each sample is written straight to
 * LogManager's performance log, or the whole queue is printed with Debug.Log every dumpInterval
 * seconds. Start launches these repeating invocations and OnDestroy cancels them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FrameworkComponent;
using CommonComponent.LogManager;

namespace CommonComponent
{
    public class NetworkStatisticManager : MonoBehaviour
    {
        private const string performanceTag = "[PerfLog][Network]";
        private const string performanceRttTag = "[Photon_Rtt]";
        private const string rttKey = "rtt";

        [SerializeField]
        protected bool dumpImmediately = true;
        [SerializeField]
        protected int dumpInterval = 120;

        [SerializeField]
        protected bool rttStatistic = true;
        float queryMultiplayerServerRttInterval = 1f;
        /// <summary>
        /// Capacity of the sample queue; at one sample per second, 120 entries cover the last two
        /// minutes.
        /// </summary>
        int queueMultiplayerServerRttNum = 120;
        Queue<int> multiplayerServerRttData;

        private static NetworkStatisticManager networkStatisticManager;

        public static NetworkStatisticManager instance
        {
            get
            {
                if (!networkStatisticManager)
                {
                    networkStatisticManager = FindObjectOfType(typeof(NetworkStatisticManager)) as NetworkStatisticManager;

                    if (!networkStatisticManager)
                        Debug.LogWarning("[NetworkStatisticManager] There need to be one active NetworkStatisticManager script on a GameObject in your scene.");
                }

                return networkStatisticManager;
            }
        }

        /// <summary>
        /// When rttStatistic is false the queue is never created, so GetMultiplayerServerRttData
        /// returns null.
        /// </summary>
        protected virtual void Start()
        {
            if (rttStatistic)
                StartMultiplayerServerRttStatistics();

            if (!dumpImmediately)
                StartDumpPeriodically();

            Debug.Log("[NetworkStatisticManager][Start] Start to monitor. " + DateTime.Now);
        }

        protected virtual void OnDestroy()
        {
            if (!dumpImmediately)
                StopDumpPeriodically();

            StopMultiplayerServerRttStatistics();
        }

        private void StartMultiplayerServerRttStatistics()
        {
            multiplayerServerRttData = new Queue<int>();
            // InvokeRepeating addresses its target by method name, so renaming
            // GetMultiplayerServerRttAndSave stops the sampling. The zero delay takes the first
            // sample right away.
            InvokeRepeating("GetMultiplayerServerRttAndSave", 0, queryMultiplayerServerRttInterval);
        }

        private void StopMultiplayerServerRttStatistics()
        {
            // The queue is null if sampling never started, which is why it is checked before
            // clearing.
            if (multiplayerServerRttData != null)
                multiplayerServerRttData.Clear();
            CancelInvoke("GetMultiplayerServerRttAndSave");
        }

        void GetMultiplayerServerRttAndSave()
        {
            int rtt = GetMultiplayerServerRtt();

            // Drops the oldest sample once the queue is full: with 120 stored, the 121st sample
            // evicts the first and the count stays at 120.
            if (multiplayerServerRttData.Count >= queueMultiplayerServerRttNum)
                multiplayerServerRttData.Dequeue();
            multiplayerServerRttData.Enqueue(rtt);
            if (dumpImmediately && LogManager.LogManager.instance != null)
                LogManager.LogManager.instance.PerformanceLog(performanceTag + performanceRttTag + " {\"rtt\":" + rtt + "}");
        }

        /// <summary>
        /// -1 marks a sample taken while not connected or with no NetworkManager in the scene; such
        /// values are queued and logged like real readings.
        /// </summary>
        public int GetMultiplayerServerRtt()
        {
            if (NetworkManager.instance != null && NetworkManager.instance.IsConnected())
            {
				return NetworkManager.instance.GetRoundTripTime();
            }
            return -1;
        }

        public Queue<int> GetMultiplayerServerRttData()
        {
            // Returns the live queue, so callers see later samples and the clearing done on
            // destroy.
            return multiplayerServerRttData;
        }

        private void StartDumpPeriodically()
        {
            InvokeRepeating("DumpNetworkStatisticsPeriodically", 0, dumpInterval);
        }

        private void StopDumpPeriodically()
        {
            CancelInvoke("DumpNetworkStatisticsPeriodically");
        }

        public virtual void DumpNetworkStatisticsPeriodically()
        {
            string txt = "";
            txt += "[NetworkStatisticManager] Network statistics. Time stamp: " + DateTime.Now + "\r\n";
            if (rttStatistic)
            {
                txt += "RTT per " + queryMultiplayerServerRttInterval + " second:\r\n";
                if (multiplayerServerRttData != null)
                {
                    // Samples are appended space-separated on one line, for example " 45 47 -1"
                    // after three samples.
                    foreach (int rtt in multiplayerServerRttData)
                    {
                        txt += " " + rtt;
                    }
                    txt += "\r\n";
                }
            }
            Debug.Log(txt);
        }
    }
}
