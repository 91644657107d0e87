/*
 * Runs game tasks one at a time, in the order they were added. AddGameTask creates each task as an
 * inactive child object and queues it. Each frame, Update activates the next queued task when none
 * is running, and destroys the running one once its m_State reads Complete, so the next task
 * starts on the following frame. The force-stop methods only call InformTaskComplete and leave the
 * current task's teardown to Update.
 */
namespace CommonComponent
{
    using System.Collections.Generic;
    using UnityEngine;

    public class GameTaskManager : ManagerComponent<GameTaskManager>
    {
        #region Public Functions
        public T AddGameTask<T>()
            where T : GameTaskBase
        {
            // The object is named after the task type and stays inactive until Update dequeues it,
            // so its Unity callbacks wait until the task's turn comes.
            GameObject taskObject = new GameObject(typeof(T).ToString());
            if (null != taskObject)
            {
                taskObject.transform.SetParent(this.transform);
                taskObject.SetActive(false);

                T compo = taskObject.AddComponent<T>();
                if (null != compo)
                {
                    this.m_tasks.Enqueue(compo);

                    return compo;
                }
            }

            return null;
        }

        public void ForceStopAllGameTasks()
        {
            if (null != this.m_currentTask)
            {
                this.m_currentTask.InformTaskComplete();
            }

            // Dequeuing here removes the tasks from the queue, so Update will never activate them.
            while (this.m_tasks.Count > 0)
            {
                GameTaskBase task = this.m_tasks.Dequeue();
                if (null != task)
                {
                    task.InformTaskComplete();
                }
            }
        }

        public void ForceStopCurrentTask()
        {
            if (null != this.m_currentTask)
            {
                this.m_currentTask.InformTaskComplete();
            }
        }
        #endregion

        #region Private Member Declare
        private Queue<GameTaskBase> m_tasks = new Queue<GameTaskBase>();
        private GameTaskBase m_currentTask = null;
        #endregion

        private void Update()
        {
            if (null == this.m_tasks)
            {
                return;
            }

            if (null == this.m_currentTask)
            {
                if (this.m_tasks.Count > 0)
                {
                    this.m_currentTask = this.m_tasks.Dequeue();
                    this.m_currentTask.gameObject.SetActive(true);
                }
            }
            else
            {
                if (GameTaskState.Complete == this.m_currentTask.m_State)
                {
                    Destroy(this.m_currentTask.gameObject);
                    this.m_currentTask = null;
                }
            }
        }
    }
}
