/*
 * Holds a task's GameTaskState for subclasses to set and others to read, with InformTaskComplete
 * forcing it to Complete.
 */
using UnityEngine;

namespace CommonComponent
{
    public class GameTaskBase : MonoBehaviour
    {
        protected GameTaskState m_state;
        public  GameTaskState   m_State => m_state;

        public void InformTaskComplete()
        {
            m_state = GameTaskState.Complete;
        }
    }
}
