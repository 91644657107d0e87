using VRMeeting.PDS.UI.FloatingUi;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> A floating window was enabled. </summary>
    public class PDSFloatingUiEnableEvent
    {
        /// <summary>
        /// Pairs with PDSFloatingUiDisableEvent. Both carry the same controller type for one
        /// window.
        /// </summary>
        public readonly PDSFloatingUiBaseController targetFloatingUi;

        public PDSFloatingUiEnableEvent(PDSFloatingUiBaseController targetFloatingUi)
        {
            this.targetFloatingUi = targetFloatingUi;
        }
    }
}
