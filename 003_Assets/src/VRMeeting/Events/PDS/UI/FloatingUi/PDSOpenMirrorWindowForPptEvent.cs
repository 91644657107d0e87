using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Opens a mirror window of a ppt window. </summary>
    public class PDSOpenMirrorWindowForPptEvent
    {
        /// <summary>
        /// The ppt window to mirror. It is kept as given and never reassigned after construction.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSOpenMirrorWindowForPptEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
