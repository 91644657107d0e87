namespace VRMeeting.Events.CloudStorage
{
    /// <summary> The cloud storage refused the access (e.g. the storage token is no longer valid). </summary>
    public class CloudStorageAccessFalseEvent
    {
        /// <summary>
        /// Empty constructor; receivers get only the fact of the refusal.
        /// </summary>
        public CloudStorageAccessFalseEvent()
        {
        }
    }
}
