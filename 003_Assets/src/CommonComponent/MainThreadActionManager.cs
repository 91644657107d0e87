/*
 * Lets any thread hand actions to the Unity main thread. Enqueue adds them to a static queue under
 * a lock, and Update empties the queue and runs every action on the main thread each frame.
 */
namespace CommonComponent
{
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using UnityEngine;

    /// <summary>
    /// Action을 MainThread에서 수행하기 위한 Class
    /// </summary>
    public class MainThreadActionManager : MonoBehaviour
    {
        private static MainThreadActionManager mainThreadActionMgr = null;
        private static readonly Queue<Action> actionQueue = new Queue<Action>();

        public static MainThreadActionManager instance
        {
            get
            {
                // Only Awake sets the instance and only OnDestroy clears it; nothing is searched
                // for or created here.
                if (!mainThreadActionMgr)
                {
                    Debug.LogError("There need to be one active MainThreadActionManager script on a GameObject in your scene.");
                }

                return mainThreadActionMgr;
            }
        }

        #region Unity Functions
        private void Awake()
        {
            mainThreadActionMgr = this;
        }

        private void OnDestroy()
        {
            mainThreadActionMgr = null;
        }
        #endregion

        #region Public Methods
        public void Enqueue(Action action)
        {
            lock (actionQueue)
            {
                actionQueue.Enqueue(action);
            }
        }
        #endregion

        private void Update()
        {
            lock (actionQueue)
            {
                // The lock is held while actions run, so other threads block in Enqueue until the
                // queue is empty. An action that enqueues on the main thread re-enters the lock,
                // and its new action runs in the same frame.
                while (actionQueue.Count > 0)
                {
                    actionQueue.Dequeue().Invoke();
                }
            }
        }
    }
}
