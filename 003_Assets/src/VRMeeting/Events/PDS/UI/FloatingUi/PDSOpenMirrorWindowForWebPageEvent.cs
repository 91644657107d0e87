using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Opens a mirror window of a web page window. </summary>
    public class PDSOpenMirrorWindowForWebPageEvent
    {
        /// <summary>
        /// The web page window to mirror. It is stored as given, and null is not rejected here.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSOpenMirrorWindowForWebPageEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
