namespace CommonComponent
{
    /// <summary> How the buttons a hand uses on an object combine: any of them (Union) or all of them (Intersection). </summary>
    public enum ButtonPressLogic
    {
        /// <summary>
        /// Union is 0, so an unset field means any button.
        /// </summary>
        Union = 0,
        Intersection,
    }
}
