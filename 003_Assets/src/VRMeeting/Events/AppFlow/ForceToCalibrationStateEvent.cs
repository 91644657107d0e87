namespace VRMeeting.Events.AppFlow
{
    /// <summary>
    /// Asks the avatar setup to go to the calibration.
    /// </summary>
    public class ForceToCalibrationStateEvent
    {
    }
}
