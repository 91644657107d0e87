/*
 * Base class for one state run by an IStateManager. Init binds the owning manager and this state's
 * index, and the manager then calls EnterState, UpdateState and ExitState.
 */
using UnityEngine;

namespace CommonComponent
{
    public abstract class IState : MonoBehaviour
    {
        public int stateId { get; private set; }

        protected IStateManager stateManager;

        public void Init(IStateManager stateManager, int stateId)
        {
            this.stateManager = stateManager;
            this.stateId = stateId;
        }

        public abstract void EnterState();

        public abstract void ExitState();

        public abstract void UpdateState();
    }
}
