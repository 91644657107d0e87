namespace VRMeeting.NewLobby.Events
{
    // The first-time height calibration started.
    public class EnterFTUECalibrationEvent
    {
        /// <summary>
        /// Carries no data; the event type alone is the signal.
        /// </summary>
        public EnterFTUECalibrationEvent()
        {
        }
    }
}
