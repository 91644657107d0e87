namespace VRMeeting.Events.AppEvents
{
    /// <summary>
    /// Sent when going to another room through the portal of the super app failed.
    /// </summary>
    public class ViverseUseSuperAppPortalTransitToOtherRoomFailedEvent
    {
        /// <summary>
        /// Error text of the failed transit, as given by the sender.
        /// </summary>
        public readonly string error;

        public ViverseUseSuperAppPortalTransitToOtherRoomFailedEvent(string error)
        {
            this.error = error;
        }
    }
}
