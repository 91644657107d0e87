using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> Opens a mirror window of a picture window. </summary>
    public class PDSOpenMirrorWindowForPicEvent
    {
        /// <summary>
        /// The picture window to mirror. The field is readonly, so one event names one window.
        /// </summary>
        public readonly PDSUiStackObj parentUi;

        public PDSOpenMirrorWindowForPicEvent(PDSUiStackObj parentUi)
        {
            this.parentUi = parentUi;
        }
    }
}
