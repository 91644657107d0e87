using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Opens the presentation note window beside a ppt window. </summary>
    public class PDSOpenPresentationWindowEvent
    {
        /// <summary>
        /// The ppt window the note window opens beside. The pdf case uses a separate event type.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSOpenPresentationWindowEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
