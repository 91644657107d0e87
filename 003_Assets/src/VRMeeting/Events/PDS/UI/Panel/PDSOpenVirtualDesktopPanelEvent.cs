using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Asks the window stack to open or close the virtual desktop panel. </summary>
    public class PDSOpenVirtualDesktopPanelEvent
    {
        /// <summary>
        /// The hand that asked for the panel, passed on as given.
        /// </summary>
        public readonly Hand OpenHand;
        public readonly GameObject RefGameObject;

        /// <summary>
        /// Both values are stored as given, with no null check on the reference object.
        /// </summary>
        public PDSOpenVirtualDesktopPanelEvent(Hand openHand, GameObject refGameObject)
        {
            this.OpenHand = openHand;
            this.RefGameObject = refGameObject;
        }
    }
}
