namespace CommonComponent
{
    /// <summary> The state of both controllers that an interactable object receives. </summary>
    public class InputInfo
    {
        /// <summary>
        /// Both controllers are created with the object, so neither is null until reassigned.
        /// </summary>
        public ControllerInfo LeftControl = new ControllerInfo();
        public ControllerInfo RightControl = new ControllerInfo();
    }
}
