using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Asks the window stack to open or close the host control panel. </summary>
    public class PDSOpenHostControlPanelEvent
    {
        /// <summary>
        /// The hand that asked for the panel, stored as given.
        /// </summary>
        public readonly Hand OpenHand;
        /// <summary>
        /// Reference object handed on with the request. It is not checked for null here.
        /// </summary>
        public readonly GameObject RefGameObject;

        public PDSOpenHostControlPanelEvent(Hand openHand, GameObject refGameObject)
        {
            this.OpenHand = openHand;
            this.RefGameObject = refGameObject;
        }
    }
}
