using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Closes the mirror window that belongs to a content window. </summary>
    public class PDSCloseChildMirrorWindowEvent
    {
        /// <summary>
        /// The content window whose mirror should close. It is stored as given, and null is not
        /// rejected.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSCloseChildMirrorWindowEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
