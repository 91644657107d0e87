namespace VRMeeting.Events.AppEvents
{
    /// <summary>
    /// Sent by the state manager just before a state is entered.
    /// </summary>
    public class GoingToEnterAppStateEvent
    {
        /// <summary>
        /// The state about to be entered, given as an int, not as an enum.
        /// </summary>
        public readonly int stateToEnter;

        public GoingToEnterAppStateEvent(int stateToEnter)
        {
            this.stateToEnter = stateToEnter;
        }
    }
}
