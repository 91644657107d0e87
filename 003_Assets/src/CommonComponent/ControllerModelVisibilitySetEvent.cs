namespace CommonComponent
{
    /// <summary> Someone (invokerTag) asked to show or hide the model of a controller. </summary>
    public class ControllerModelVisibilitySetEvent
    {
        /// <summary>
        /// False means the left controller.
        /// </summary>
        public readonly bool isRight;
        public readonly bool visible;
        /// <summary>
        /// Tells who asked, so requests for the same model can be told apart.
        /// </summary>
        public readonly string invokerTag;

        public ControllerModelVisibilitySetEvent(bool isRight, bool visible, string invokerTag)
        {
            this.isRight = isRight;
            this.visible = visible;
            this.invokerTag = invokerTag;
        }
    }
}
