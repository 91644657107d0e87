namespace VRMeeting.NewLobby.Events
{
    // The first-time height calibration is done.
    public class FinishFTUECalibrationEvent
    {
        /// <summary>
        /// Carries no data; an early close sends ExitFTUECalibrationEvent instead.
        /// </summary>
        public FinishFTUECalibrationEvent()
        {
        }
    }
}
