namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Unpublishes one of my windows. </summary>
    public class PDSUnPublishSelfWindowEvent
    {
        /// <summary>
        /// Guid of the window to unpublish, the same key used when publishing it.
        /// </summary>
        public readonly string guid;

        public PDSUnPublishSelfWindowEvent(string guid)
        {
            this.guid = guid;
        }
    }
}
