namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> All published windows were cleared. </summary>
    public class PDSForcedClearAllPublishContentWindowEvent
    {
        /// <summary>
        /// No payload. It applies to every published window, not just the local user's.
        /// </summary>
        public PDSForcedClearAllPublishContentWindowEvent()
        {
        }
    }
}
