namespace CommonComponent
{
    /// <summary> The controller buttons the input layer reports. </summary>
    public enum ButtonId
    {
        /// <summary>
        /// 0 is the default value, for buttons that are not implemented.
        /// </summary>
        NOT_IMPLEMENTED_BUTTON = 0,
        TRIGGER,
        GRIP,
        TOUCH_PAD,
        APPLICATION_MENU,
        A,
    }
}
