using VRMeeting.PDS.UI.FloatingUi;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> A pdf presentation note window closed; the floating ui device destroys it. </summary>
    public class PDSClosePresentationWindowPdfEvent
    {
        /// <summary>
        /// Same shape as PDSClosePresentationWindowEvent, but a separate type, so listeners for pdf
        /// notes and ppt notes stay apart.
        /// </summary>
        public readonly PDSFloatingUiBaseController targetUi;

        public PDSClosePresentationWindowPdfEvent(PDSFloatingUiBaseController targetUi)
        {
            this.targetUi = targetUi;
        }
    }
}
