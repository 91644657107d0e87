using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Asks the window stack to open or close the web browser panel. </summary>
    public class PDSOpenWebBrowserPanelEvent
    {
        /// <summary>
        /// The hand that asked for the panel, passed on as given.
        /// </summary>
        public readonly Hand OpenHand;
        public readonly GameObject RefGameObject;

        /// <summary>
        /// Both values are stored as given; a null reference object is not rejected here.
        /// </summary>
        public PDSOpenWebBrowserPanelEvent(Hand openHand, GameObject refGameObject)
        {
            this.OpenHand = openHand;
            this.RefGameObject = refGameObject;
        }
    }
}
