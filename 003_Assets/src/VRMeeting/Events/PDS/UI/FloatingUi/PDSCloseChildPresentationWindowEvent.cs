using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Closes the presentation note window that belongs to a content window. </summary>
    public class PDSCloseChildPresentationWindowEvent
    {
        /// <summary>
        /// The parent of the note window to close. The field is readonly, so one event names one
        /// parent.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSCloseChildPresentationWindowEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
