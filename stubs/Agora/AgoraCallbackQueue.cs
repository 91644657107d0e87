// Stand-in for the Agora SDKs' main-thread callback dispatch: answers are queued and handed out once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Agora.Rtc
{
    internal class AgoraCallbackQueue : MonoBehaviour
    {
        private static AgoraCallbackQueue instance;
        private static readonly Queue<Action> pending = new Queue<Action>();

        internal static void Post(Action action)
        {
            lock (pending) pending.Enqueue(action);
            if (instance == null)
            {
                var go = new GameObject("AgoraCallbackQueue");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<AgoraCallbackQueue>();
            }
        }

        private void Update()
        {
            int count;
            lock (pending) count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                Action a;
                lock (pending)
                {
                    if (pending.Count == 0) break;
                    a = pending.Dequeue();
                }
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }
}
