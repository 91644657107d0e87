namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> A published window was created. </summary>
    public class PDSCreatePublishedWindowEvent
    {
        /// <summary>
        /// Guid of the new published window, the same kind of key the publish events use.
        /// </summary>
        public readonly string guid;

        public PDSCreatePublishedWindowEvent(string guid)
        {
            this.guid = guid;
        }
    }
}
