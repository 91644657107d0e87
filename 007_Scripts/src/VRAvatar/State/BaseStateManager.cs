using UnityEngine;

namespace VRAvatar.State
{
    /// <summary>
    /// Runs one state of its states at a time
    /// </summary>
    public abstract class BaseStateManager : MonoBehaviour
    {
        protected BaseState[] states;
        protected BaseState curState;

        /// <summary>
        /// GetState looks a state up by its array index while GetCurStateId reports StateId, so
        /// each state's index should equal its StateId.
        /// </summary>
        public abstract void InitStates();

        public int GetCurStateId()
        {
            // Stays -1 until the first successful SetState. The pose detector and the state
            // modifier read a negative id as "not initialized yet".
            return curState != null ? curState.StateId : -1;
        }

        public BaseState GetState(int id)
        {
            if (states == null || id < 0 || id >= states.Length)
            {
                return null;
            }
            return states[id];
        }

        public virtual void SetState(int id)
        {
            BaseState next = GetState(id);
            // An unknown id is logged and the current state keeps running.
            if (next == null)
            {
                Debug.LogError("[BaseStateManager::SetState] no state " + id);
                return;
            }
            // Setting the id that is already current still exits and re-enters that state.
            if (curState != null)
            {
                curState.ExitState();
            }
            curState = next;
            curState.EnterState();
        }

        protected virtual void Update()
        {
            if (curState != null)
            {
                curState.UpdateState();
            }
        }
    }
}
