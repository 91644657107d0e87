namespace VRMeeting.Events
{
    // The app gained or lost the input focus (e.g. the system menu is over the app).
    public class InputFocusChangedEvent
    {
        /// <summary>
        /// One event covers gaining and losing the focus; handlers branch on this flag.
        /// </summary>
        public readonly bool inFocus;

        public InputFocusChangedEvent(bool inInFocus)
        {
            inFocus = inInFocus;
        }
    }
}
