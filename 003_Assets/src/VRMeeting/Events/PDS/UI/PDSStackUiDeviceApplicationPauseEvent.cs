namespace VRMeeting.Events.PDS.UI
{
    /// <summary> The application was paused or resumed. </summary>
    public class PDSStackUiDeviceApplicationPauseEvent
    {
        /// <summary>
        /// True when the application is paused, false when it is resumed.
        /// </summary>
        public readonly bool isPause;

        public PDSStackUiDeviceApplicationPauseEvent(bool isPause)
        {
            this.isPause = isPause;
        }
    }
}
