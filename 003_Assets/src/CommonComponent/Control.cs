namespace CommonComponent
{
    /// <summary> How a controller reaches an object: its laser ray, hovering over it, or its collider touching it. </summary>
    public enum Control
    {
        /// <summary>
        /// RAYCAST is 0, the enum's default and ControllerInfo's starting way.
        /// </summary>
        RAYCAST = 0,
        HOVER,
        COLLIDER,
    }
}
