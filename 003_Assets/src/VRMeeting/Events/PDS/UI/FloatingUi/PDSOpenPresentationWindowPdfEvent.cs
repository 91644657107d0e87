using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Opens the presentation note window beside a pdf window. </summary>
    public class PDSOpenPresentationWindowPdfEvent
    {
        /// <summary>
        /// The pdf window the note window opens beside. The ppt case uses
        /// PDSOpenPresentationWindowEvent instead.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSOpenPresentationWindowPdfEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
