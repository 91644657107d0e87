namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Publishes one of my windows. </summary>
    public class PDSPublishSelfWindowEvent
    {
        /// <summary>
        /// Guid of the window to publish; the unpublish event uses the same key.
        /// </summary>
        public readonly string guid;

        public PDSPublishSelfWindowEvent(string guid)
        {
            this.guid = guid;
        }
    }
}
