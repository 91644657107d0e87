namespace VRMeeting.Events.CloudStorage
{
    /// <summary> The user confirmed the cloud storage access error. </summary>
    public class CloudStorageAccessFalseConfirmedEvent
    {
        /// <summary>
        /// Empty constructor; the event carries no data, only the fact.
        /// </summary>
        public CloudStorageAccessFalseConfirmedEvent()
        {
        }
    }
}
