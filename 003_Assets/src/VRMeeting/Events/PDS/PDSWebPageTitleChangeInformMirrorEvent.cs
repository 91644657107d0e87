namespace VRMeeting.Events.PDS
{
    /// <summary> The title of a web page window changed; its mirror window shows the new title. </summary>
    public class PDSWebPageTitleChangeInformMirrorEvent
    {
        /// <summary>
        /// An int id, not an object reference, so handlers must look the window up by it.
        /// </summary>
        public readonly int windowGoId;
        public readonly string title;

        public PDSWebPageTitleChangeInformMirrorEvent(int windowGoId, string title)
        {
            this.windowGoId = windowGoId;
            this.title = title;
        }
    }
}
