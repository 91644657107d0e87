namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> A window finished sending its published data. </summary>
    public class PDSUpdatePublishDataEndEvent
    {
        /// <summary>
        /// The window's int id, unlike the guid that the publish events use.
        /// </summary>
        public readonly int goId;

        public PDSUpdatePublishDataEndEvent(int goId)
        {
            this.goId = goId;
        }
    }
}
