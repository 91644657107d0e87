using VRMeeting.PDS.UI.FloatingUi;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> A floating window was disabled. </summary>
    public class PDSFloatingUiDisableEvent
    {
        /// <summary>
        /// The window that was disabled. The reference is kept as given and never reassigned.
        /// </summary>
        public readonly PDSFloatingUiBaseController targetFloatingUi;

        public PDSFloatingUiDisableEvent(PDSFloatingUiBaseController targetFloatingUi)
        {
            this.targetFloatingUi = targetFloatingUi;
        }
    }
}
