using System.Collections.Generic;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> The content windows; answers PDSRetrieveContentWindowsEvent. </summary>
    public class PDSReturnContentWindowsEvent
    {
        /// <summary>
        /// The list reference itself is kept, so the sender and every listener share one list.
        /// Readonly stops only reassignment.
        /// </summary>
        public readonly List<PDSContentWindowBaseController> contentWindows;

        public PDSReturnContentWindowsEvent(List<PDSContentWindowBaseController> contentWindows)
        {
            this.contentWindows = contentWindows;
        }
    }
}
