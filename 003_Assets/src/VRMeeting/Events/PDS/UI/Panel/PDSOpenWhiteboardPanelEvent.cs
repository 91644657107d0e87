using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Asks the window stack to open or close the whiteboard panel. </summary>
    public class PDSOpenWhiteboardPanelEvent
    {
        /// <summary>
        /// The hand that asked for the panel, passed on as given.
        /// </summary>
        public readonly Hand OpenHand;
        public readonly GameObject RefGameObject;

        /// <summary>
        /// Both values are stored as given; the constructor does not check either of them.
        /// </summary>
        public PDSOpenWhiteboardPanelEvent(Hand openHand, GameObject refGameObject)
        {
            this.OpenHand = openHand;
            this.RefGameObject = refGameObject;
        }
    }
}
