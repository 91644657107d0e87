namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> A content window was created (for the viewer mode ui). </summary>
    public class PDSNotifyViewerContentWindowObjectCreatedEvent
    {
        /// <summary>
        /// Uses the fully qualified name because no using brings that namespace into this file.
        /// </summary>
        public readonly VRMeeting.NoneVR.UICanvas.ContentItemType itemType;

        public PDSNotifyViewerContentWindowObjectCreatedEvent(VRMeeting.NoneVR.UICanvas.ContentItemType itemType)
        {
            this.itemType = itemType;
        }
    }
}
