using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Opens a mirror window of a pdf window. </summary>
    public class PDSOpenMirrorWindowForPdfEvent
    {
        /// <summary>
        /// The pdf window to mirror. It is stored as given, and null is not rejected.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSOpenMirrorWindowForPdfEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
