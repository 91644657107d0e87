using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace CommonComponent.BI
{
    /// <summary>
    /// Base of the app's BI data point sender. A data point is opened with Log(category), filled with
    /// AddDataString and handed over with SendAndFree; sent data points are kept in a queue that is written
    /// to the BI folder under the data path when it grows or on FlushAll.
    /// </summary>
    public class BIManager : MonoBehaviour
    {
        private const string biFolderName = "BI";
        /// <summary>
        /// Number of queued data points that makes SendAndFree write the queue to file.
        /// </summary>
        private const int flushQueueSize = 20;

        /// <summary>
        /// Set before Init to write to the "stage_" file instead.
        /// </summary>
        protected bool isStage = false;

        /// <summary>
        /// One lock guards the open logs, the queue, the handle counter and the paths.
        /// </summary>
        private readonly object dataLock = new object();
        private readonly Dictionary<long, Dictionary<string, string>> openLogs = new Dictionary<long, Dictionary<string, string>>();
        private readonly List<string> sendQueue = new List<string>();
        /// <summary>
        /// Handles start at 1 and only grow, so a handle is never reused and 0 never names a log.
        /// </summary>
        private long nextLogHandle = 1;
        private string appId;
        private string logFilePath;

        public string LogFilePath
        {
            get { return logFilePath; }
        }

        /// <summary>
        /// Returns false on an empty id or path, or when the folder can't be created.
        /// AppendAllLines creates the file on the first flush.
        /// </summary>
        public bool Init(string inAppId, string inDataPath)
        {
            if (string.IsNullOrEmpty(inAppId) || string.IsNullOrEmpty(inDataPath))
            {
                Debug.LogError("[BIManager][Init] App id or data path is empty.");
                return false;
            }

            try
            {
                string folder = Path.Combine(inDataPath, biFolderName);
                Directory.CreateDirectory(folder);
                lock (dataLock)
                {
                    appId = inAppId;
                    logFilePath = Path.Combine(folder, (isStage ? "stage_" : "") + "bi_data.log");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[BIManager][Init] Failed to prepare BI folder: " + e.Message);
                return false;
            }

            Debug.Log("[BIManager][Init] BI data file: " + logFilePath);
            return true;
        }

        public nint Log(string inCategory)
        {
            lock (dataLock)
            {
                long handle = nextLogHandle++;
                Dictionary<string, string> data = new Dictionary<string, string>();
                data["category"] = inCategory;
                data["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
                openLogs[handle] = data;
                return (nint)handle;
            }
        }

        public void AddDataString(nint inLog, string inKey, string inValue)
        {
            if (string.IsNullOrEmpty(inKey))
            {
                return;
            }

            lock (dataLock)
            {
                Dictionary<string, string> data;
                if (openLogs.TryGetValue(inLog, out data))
                {
                    // A null value is stored as empty; an empty key was dropped before this.
                    data[inKey] = inValue ?? string.Empty;
                }
                else
                {
                    Debug.LogWarning("[BIManager][AddDataString] Unknown log: " + inLog);
                }
            }
        }

        public void SendAndFree(nint inLog)
        {
            bool needFlush = false;
            lock (dataLock)
            {
                Dictionary<string, string> data;
                if (!openLogs.TryGetValue(inLog, out data))
                {
                    Debug.LogWarning("[BIManager][SendAndFree] Unknown log: " + inLog);
                    return;
                }

                // The point is removed first, so a handle is sent only once. app_id is read at
                // send time, so points sent before Init carry an empty one.
                openLogs.Remove(inLog);
                data["app_id"] = appId ?? string.Empty;
                sendQueue.Add(JsonConvert.SerializeObject(data));
                needFlush = sendQueue.Count >= flushQueueSize;
            }

            // This flush runs outside the lock; FlushAll takes the lock itself.
            if (needFlush)
            {
                FlushAll();
            }
        }

        public void FlushAll()
        {
            lock (dataLock)
            {
                if (sendQueue.Count == 0)
                {
                    return;
                }

                // Before Init there is no file, so the queue is kept for a later flush.
                if (string.IsNullOrEmpty(logFilePath))
                {
                    Debug.LogWarning("[BIManager][FlushAll] Not initialized, keep " + sendQueue.Count + " data points.");
                    return;
                }

                try
                {
                    File.AppendAllLines(logFilePath, sendQueue);
                    // The queue is cleared only after a successful append; a failed write keeps
                    // the points for the next flush.
                    sendQueue.Clear();
                }
                catch (Exception e)
                {
                    Debug.LogError("[BIManager][FlushAll] Failed to write BI data: " + e.Message);
                }
            }
        }
    }
}
