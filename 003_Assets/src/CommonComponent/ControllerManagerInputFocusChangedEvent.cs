namespace CommonComponent
{
    /// <summary> The controllers' input got or lost the focus (e.g. a system menu over the app). </summary>
    public class ControllerManagerInputFocusChangedEvent
    {
        /// <summary>
        /// True when focus came back, false when it was lost.
        /// </summary>
        public readonly bool inFocus;

        public ControllerManagerInputFocusChangedEvent(bool inFocus)
        {
            this.inFocus = inFocus;
        }
    }
}
