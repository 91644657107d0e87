namespace VRMeeting.Events.AppEvents
{
    /// <summary>
    /// Sent by the state manager right after a state is exited.
    /// </summary>
    public class ExitedAppStateEvent
    {
        /// <summary>
        /// The state just left, given as an int, not as an enum.
        /// </summary>
        public readonly int stateJustExited;

        public ExitedAppStateEvent(int stateJustExited)
        {
            this.stateJustExited = stateJustExited;
        }
    }
}
