/*
 * Runs a state machine over an array of IState components, indexed by state id; subclasses fill
 * the array in InitStates. SetState exits the current state only if it was already entered,
 * cancels any pending entry, switches curState, and enters the new state one frame later in a
 * coroutine. Update calls UpdateState each frame, but only after that delayed entry has run.
 * OnEnteringState and OnExitedState let subclasses hook around each transition.
 */
using System.Collections;
using UnityEngine;

namespace CommonComponent
{
    public abstract class IStateManager : MonoBehaviour
    {
        private uint majorVersion = 2;
        private uint minorVersion = 0;
        private uint debugVersion = 0;

        protected IState curState;
        protected IState[] states;
        /// <summary>
        /// True from a state's EnterState until the next SetState. It gates both the exit call in
        /// SetState and the per-frame UpdateState.
        /// </summary>
        private bool executeEnterState = false;
        private Coroutine enterStateRoutine;

        public int GetCurStateId()
        {
            if (curState == null) return -1;
            return curState.stateId;
        }

        public abstract void InitStates();

        protected virtual void OnEnteringState(int stateId) { }
        protected virtual void OnExitedState(int stateId) { }

        public void SetState(int stateId)
        {
            if (stateId < 0 || stateId >= states.Length)
            {
                Debug.LogError("[IStateManager.SetState] stateId: " + stateId + " out of array index");
                return;
            }

            if (states[stateId] == null)
            {
                Debug.LogError("[IStateManager.SetState] the new state is null");
                return;
            }

            if (curState != null && executeEnterState)
            {
                Debug.Log(curState.GetType() + " Exit");
                curState.ExitState();

                OnExitedState(curState.stateId);

                executeEnterState = false;
            }

            // A second SetState in the same frame cancels the earlier pending entry, so the
            // skipped state gets neither EnterState nor ExitState.
            if (enterStateRoutine != null)
            {
                StopCoroutine(enterStateRoutine);
                enterStateRoutine = null;
            }

            curState = states[stateId];
            enterStateRoutine = StartCoroutine(DelayEnterState(stateId));
        }

        private IEnumerator DelayEnterState(int stateId)
        {
            yield return null;
            

            OnEnteringState(stateId);

            Debug.Log(curState.GetType() + " Enter");
            curState.EnterState();

            executeEnterState = true;
        }

        private void Start()
        {
            Debug.Log(string.Format("StateManager version V{0}.{1}.{2}", majorVersion, minorVersion, debugVersion));
        }

        private void Update()
        {
            if (curState != null && executeEnterState)
            {
                curState.UpdateState();
            }
        }
    }
}
