using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Opens a mirror window of a movie window. </summary>
    public class PDSOpenMirrorWindowForMovEvent
    {
        /// <summary>
        /// The movie window to mirror. Each content type has its own event type with this same
        /// field.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSOpenMirrorWindowForMovEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
