namespace VRMeeting.Events.PDS.UI
{
    /// <summary> A window published by another user was created here. </summary>
    public class PDSCreatePublishedWindowFromOtherEvent
    {
        /// <summary>
        /// The guid is kept as a string. Nothing here checks that it is non-empty or well formed.
        /// </summary>
        public readonly string guid;

        public PDSCreatePublishedWindowFromOtherEvent(string guid)
        {
            this.guid = guid;
        }
    }
}
