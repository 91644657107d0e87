namespace VRAvatar
{
    /// <summary>
    /// 表情狀態的基底類別; a state moves the controller on by itself
    /// </summary>
    public abstract class VRAvatarFacialBaseState
    {
        protected readonly VRAvatarRandomFacialController facialController;
        protected readonly int stateIndex;

        public int StateIndex { get { return stateIndex; } }

        /// <summary>
        /// Both fields are readonly, so a state stays tied to one controller and one index.
        /// </summary>
        protected VRAvatarFacialBaseState(VRAvatarRandomFacialController facialController, int stateIndex)
        {
            this.facialController = facialController;
            this.stateIndex = stateIndex;
        }

        public abstract void EnterState();
        public abstract void ExitState();
        public abstract void UpdateState();

        /// <summary>
        /// A state only asks the controller to switch; it holds no reference to other states.
        /// </summary>
        protected void GoToNoFacialState()
        {
            facialController.SetNoFacialState();
        }

        protected void GoToRandomFacialState()
        {
            facialController.SetRandomFacialState();
        }
    }
}
