using UnityEngine;

namespace VRAvatar.State
{
    /// <summary>
    /// A state of a state manager; the manager enters, updates and exits it
    /// </summary>
    public abstract class BaseState : MonoBehaviour
    {
        protected BaseStateManager stateManager;
        protected int stateId;

        public int StateId { get { return stateId; } }

        /// <summary>
        /// StateId reads the id given here and stays 0 until Init runs.
        /// </summary>
        public virtual void Init(BaseStateManager manager, int id)
        {
            stateManager = manager;
            stateId = id;
        }

        public abstract void EnterState();
        public abstract void UpdateState();
        public abstract void ExitState();
    }
}
