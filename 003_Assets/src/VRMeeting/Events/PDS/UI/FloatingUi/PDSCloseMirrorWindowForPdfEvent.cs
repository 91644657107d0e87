using VRMeeting.PDS.UI.FloatingUi;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> A mirror window closed; the floating ui device destroys it. </summary>
    public class PDSCloseMirrorWindowForPdfEvent
    {
        /// <summary>
        /// Carries the mirror window itself, not its parent. The open events carry a PDSUiStackObj
        /// instead.
        /// </summary>
        public readonly PDSFloatingUiBaseController targetUi;

        public PDSCloseMirrorWindowForPdfEvent(PDSFloatingUiBaseController targetUi)
        {
            this.targetUi = targetUi;
        }
    }
}
