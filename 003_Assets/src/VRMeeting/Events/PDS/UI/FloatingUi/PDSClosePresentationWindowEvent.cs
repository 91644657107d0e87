using VRMeeting.PDS.UI.FloatingUi;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> A ppt presentation note window closed; the floating ui device destroys it. </summary>
    public class PDSClosePresentationWindowEvent
    {
        /// <summary>
        /// Holds the floating window to destroy rather than its parent content window. It is stored
        /// as given.
        /// </summary>
        public readonly PDSFloatingUiBaseController targetUi;

        public PDSClosePresentationWindowEvent(PDSFloatingUiBaseController targetUi)
        {
            this.targetUi = targetUi;
        }
    }
}
