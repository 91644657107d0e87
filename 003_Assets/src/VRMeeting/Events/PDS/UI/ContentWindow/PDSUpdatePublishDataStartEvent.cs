namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> A window started to send its published data. </summary>
    public class PDSUpdatePublishDataStartEvent
    {
        /// <summary>
        /// Id of the window's game object, set once here and never reassigned.
        /// </summary>
        public readonly int goId;

        public PDSUpdatePublishDataStartEvent(int goId)
        {
            this.goId = goId;
        }
    }
}
