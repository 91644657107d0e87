/*
 * Forwards crash-handler setup, log uploads and a test crash to a Java-side agent object, reached
 * through Unity's AndroidJavaObject calls. Upload requests made on the thread recorded in Awake go
 * straight to the agent. Requests from any other thread are stored in a queue under a lock. A
 * coroutine started in Awake drains that queue every 0.1 seconds on the main thread, and OnDestroy
 * stops the coroutine and drains whatever is left once more. IsMainThread can only return true
 * after Awake has run, because Awake is what records the main thread.
 */
using CommonComponent.HandTracking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using UnityEngine;
using UnityEngine.Android;

namespace CommonComponent.LogManager
{
    public class FocusLogShipperManager : MonoBehaviour
    {
#region fields
        private AndroidJavaClass  unityClass;
        private AndroidJavaObject activity;
        /// <summary>
        /// Java-side object that receives initCrashHandler, startUploadLogs and testCrash; each
        /// public method calls InitAgent while it is null and gives up with an error log if it is
        /// still null afterwards.
        /// </summary>
        private AndroidJavaObject agent;
        /// <summary>
        /// Holds the arguments of one startUploadLogs call captured off the main thread, so the
        /// coroutine or OnDestroy can replay it later in enqueue order.
        /// </summary>
        private class UploadData
        {
            public string appName;
            public string roomId;
            public string platform;
            public string destLogPathOnServer;
            public string[] localLogPaths;

            public UploadData(string appName, string roomId, string platform, string destLogPathOnServer, string[] localLogPaths)
            {
                this.appName = appName;
                this.roomId = roomId;
                this.platform = platform;
                this.destLogPathOnServer = destLogPathOnServer;
                this.localLogPaths = localLogPaths;
            }
        }
        /// <summary>
        /// Guards every Enqueue and Dequeue on uploadDataQueue, since StartUploadLogs may enqueue
        /// from worker threads while the main thread dequeues.
        /// </summary>
        private object                   uploadDataQueueLock = new object();
        private Queue<UploadData>        uploadDataQueue     = new Queue<UploadData>();
        /// <summary>
        /// Keeps the same iterator that was passed to StartCoroutine, so OnDestroy can stop exactly
        /// that coroutine.
        /// </summary>
        private IEnumerator              uploadCoroutine;
        /// <summary>
        /// Static, so all instances share one recorded thread; the last Awake to run sets it.
        /// </summary>
        private static Thread            mainThread;
#endregion

#region properties
        private static FocusLogShipperManager _instance;

        /// <summary>
        /// Finds the active scene instance on first use and caches it; if none exists it logs an
        /// error and returns null, and the search is repeated on the next access.
        /// </summary>
        public static FocusLogShipperManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(FocusLogShipperManager)) as FocusLogShipperManager;
                    if (_instance == null)
                    {
                        Debug.LogError("There need to be one active FocusLogShipperManager script on a GameObject in your scene.");
                    }
                }

                return _instance;
            }
        }

        private void Awake()
        {
            // Awake runs on Unity's main thread, so this is the reference IsMainThread compares
            // against.
            mainThread = Thread.CurrentThread;
            uploadCoroutine = UploadCoroutine();
            StartCoroutine(uploadCoroutine);
        }
#endregion

#region public functions
        private void OnDestroy()
        {
            if (uploadCoroutine != null)
            {
                StopCoroutine(uploadCoroutine);
                uploadCoroutine = null;
            }

            // Without main thread context to call java code, so try to upload logs at OnDestroy callback.
            // For crash case Register service will try to check and upload.
            int count = uploadDataQueue.Count;
            // Bounded by the count read before the loop, so this drain handles only the entries
            // present at that moment.
            for (int i = 0; i < count; i++)
            {
                UploadData uploadData;
                lock (uploadDataQueueLock)
                {
                    uploadData = uploadDataQueue.Dequeue();
                }

                if (uploadData != null)
                {
                    for (int j = 0; j < uploadData.localLogPaths.Length; j++)
                    {
                        Debug.Log("[FocusLogShipperManager][OnDestroy] Upload " + uploadData.localLogPaths[j]);
                    }

                    // Arguments are passed in the same order StartUploadLogs uses for its direct
                    // call.
                    agent.Call("startUploadLogs", new object[] { uploadData.appName, uploadData.roomId, uploadData.platform, uploadData.destLogPathOnServer, uploadData.localLogPaths});
                }
            }
        }

        public bool IsMainThread()
        {
            if (mainThread == null)
            {
                // Before any Awake has run, every caller is treated as off the main thread and its
                // uploads are queued.
                return false;
            }

            return mainThread.Equals(Thread.CurrentThread);
        }

        public void InitCrashHandler(string appName, string roomId, string platform, string userId, string logFolder, string currentLog, bool autoUpload)
        {
            if (agent == null)
            {
                InitAgent();
            }

            if (agent == null)
            {
                Debug.LogError("[FocusLogShipperManager][InitCrashHandler] Failed to init crash handler.");
                return;
            }

            // The seven arguments reach the Java method in exactly this order, with autoUpload
            // passed as a bool.
            agent.Call("initCrashHandler", new object[] { appName, roomId, platform, userId, logFolder, currentLog, autoUpload });
        }

        public void StartUploadLogs(string appName, string roomId, string platform, string destLogPathOnServer, string[] localLogPaths, int ticketNumber = -1)
        {
            if (agent == null)
            {
                InitAgent();
            }

            if (agent == null)
            {
                Debug.LogError("[FocusLogShipperManager][StartUploadLogs] Failed to init LogShipperService.");
                return;
            }

            // Appends the ticket to the room id: roomId "R1" with ticketNumber 42 becomes "R1_42",
            // while zero or the default -1 leaves it unchanged. The suffix is applied before
            // queuing, so queued entries already carry it.
            if (ticketNumber > 0)
            {
                roomId = roomId + "_" + ticketNumber;
            }

            // Agent calls are made directly only on the main thread; other threads hand their
            // request to the queue instead.
            if (IsMainThread())
            {
                agent.Call("startUploadLogs", new object[] { appName, roomId, platform, destLogPathOnServer, localLogPaths});
            }
            else
            {
                Debug.Log("[FocusLogShipperManager][StartUploadLogs] StartUploadLogs() is called from non main thread. Put log data to queue.");
                lock (uploadDataQueueLock)
                {
                    uploadDataQueue.Enqueue(new UploadData(appName, roomId, platform, destLogPathOnServer, localLogPaths));
                }
            }
        }

        /// <summary>
        /// Runs for the component's lifetime on the main thread, so its agent calls happen there no
        /// matter which thread queued the data.
        /// </summary>
        private IEnumerator UploadCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);

                int queueCnt = uploadDataQueue.Count;
                // Only entries present when the count is read are drained on this tick; anything
                // enqueued meanwhile waits for the next 0.1 s pass.
                for (int i = 0; i < queueCnt; i++)
                {
                    UploadData uploadData;
                    lock (uploadDataQueueLock)
                    {
                        uploadData = uploadDataQueue.Dequeue();
                    }

                    if (uploadData != null)
                    {
                        for (int j = 0; j < uploadData.localLogPaths.Length; j++)
                        {
                            Debug.Log("[FocusLogShipperManager][UploadCoroutine] Upload " + uploadData.localLogPaths[j]);
                        }

                        agent.Call("startUploadLogs", new object[] { uploadData.appName, uploadData.roomId, uploadData.platform, uploadData.destLogPathOnServer, uploadData.localLogPaths});
                    }
                }
            }
        }
        
        public void TestCrash()
        {
            if (agent == null)
            {
                InitAgent();
            }

            if (agent == null)
            {
                Debug.LogError("[FocusLogShipperManager][TestCrash] Failed to test crash.");
                return;
            }

            // Forwards to the Java method testCrash with no arguments.
            agent.Call("testCrash");
        }
#endregion

#region private functions
        /// <summary>
        /// Invoked by every public method while agent is null; each caller re-checks agent
        /// afterwards instead of relying on a result from this method.
        /// </summary>
        private void InitAgent()
        {
        }
#endregion
    }
}
