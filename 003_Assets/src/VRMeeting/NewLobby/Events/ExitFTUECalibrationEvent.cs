namespace VRMeeting.NewLobby.Events
{
    // The first-time height calibration menu was closed before the end.
    public class ExitFTUECalibrationEvent
    {
        /// <summary>
        /// Carries no data; a completed calibration sends FinishFTUECalibrationEvent instead.
        /// </summary>
        public ExitFTUECalibrationEvent()
        {
        }
    }
}
