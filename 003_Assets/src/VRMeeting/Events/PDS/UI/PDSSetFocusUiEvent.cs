using VRMeeting.PDS.UI;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> A window got the focus; the others lose it. </summary>
    public class PDSSetFocusUiEvent
    {
        /// <summary>
        /// The single window to focus. Each event names exactly one window.
        /// </summary>
        public readonly PDSUiStackObj targetUiObj;

        public PDSSetFocusUiEvent(PDSUiStackObj targetUiObj)
        {
            this.targetUiObj = targetUiObj;
        }
    }
}
