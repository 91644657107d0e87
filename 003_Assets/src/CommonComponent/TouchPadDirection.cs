namespace CommonComponent
{
    public enum TouchPadDirection
    {
        /// <summary>
        /// NONE is 0, so a default value means no direction.
        /// </summary>
        NONE = 0,
        UP,
        DOWN,
        LEFT,
        RIGHT,
    }
}
