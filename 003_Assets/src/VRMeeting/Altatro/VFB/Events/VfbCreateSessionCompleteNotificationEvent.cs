namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show that a session was created or updated.
    public class VfbCreateSessionCompleteNotificationEvent
    {
        public readonly string sessionName;
        /// <summary>
        /// True when an existing session was updated, false when a new one was created.
        /// </summary>
        public readonly bool isUpdate;

        public VfbCreateSessionCompleteNotificationEvent(string inSessionName, bool inIsUpdate)
        {
            sessionName = inSessionName;
            isUpdate = inIsUpdate;
        }
    }
}
