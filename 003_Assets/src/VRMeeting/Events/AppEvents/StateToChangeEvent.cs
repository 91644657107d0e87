namespace VRMeeting.Events.AppEvents
{
    /// <summary>
    /// Asks the state manager to change to another app state.
    /// </summary>
    public class StateToChangeEvent
    {
        public readonly int stateToTransit;

        public StateToChangeEvent(int stateToTransit)
        {
            this.stateToTransit = stateToTransit;
        }

        /// <summary>
        /// Casts the enum to its int value, so both constructors set the same field.
        /// </summary>
        public StateToChangeEvent(VRMeetingStateEnum stateToTransit) : this((int)stateToTransit)
        {
        }
    }
}
