namespace VRMeeting.Altatro.DynamicSession
{
    // Raised when dynamic sessions were created.
    public class CreatedVFBDynamicSessionEvent
    {
        /// <summary>
        /// Held by reference, not copied.
        /// </summary>
        public readonly DynamicSessionDataArray sessionDatas;

        public CreatedVFBDynamicSessionEvent(DynamicSessionDataArray inSessionDatas)
        {
            sessionDatas = inSessionDatas;
        }
    }
}
