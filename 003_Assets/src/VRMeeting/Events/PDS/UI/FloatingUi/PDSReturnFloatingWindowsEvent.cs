using System.Collections.Generic;
using VRMeeting.PDS.UI.FloatingUi;

namespace VRMeeting.Events.PDS.UI.FloatingUi
{
    /// <summary> The floating windows that are open. </summary>
    public class PDSReturnFloatingWindowsEvent
    {
        /// <summary>
        /// The list reference is stored, not copied, so later changes made by the sender still show
        /// here. Readonly only stops reassignment.
        /// </summary>
        public readonly List<PDSFloatingUiBaseController> floatingUis;

        public PDSReturnFloatingWindowsEvent(List<PDSFloatingUiBaseController> floatingUis)
        {
            this.floatingUis = floatingUis;
        }
    }
}
