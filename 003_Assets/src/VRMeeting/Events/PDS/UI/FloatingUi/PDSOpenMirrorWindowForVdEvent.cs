using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Opens a mirror window of a virtual desktop window. </summary>
    public class PDSOpenMirrorWindowForVdEvent
    {
        /// <summary>
        /// The virtual desktop window to mirror. Same field as the other open mirror events.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSOpenMirrorWindowForVdEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
