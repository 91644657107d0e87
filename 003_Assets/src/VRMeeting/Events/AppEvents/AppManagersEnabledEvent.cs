namespace VRMeeting.Events.AppEvents
{
    /// <summary>
    /// The app's managers are enabled: the boot up screen can drop its own camera.
    /// </summary>
    public class AppManagersEnabledEvent
    {
        /// <summary>
        /// Carries no data; sending the event is the whole signal.
        /// </summary>
        public AppManagersEnabledEvent()
        {
        }
    }
}
