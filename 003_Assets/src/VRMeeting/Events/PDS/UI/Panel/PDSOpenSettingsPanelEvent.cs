using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Asks the window stack to open the settings panel. </summary>
    public class PDSOpenSettingsPanelEvent
    {
        /// <summary>
        /// The hand that asked for the panel, stored as given.
        /// </summary>
        public readonly Hand OpenHand;
        /// <summary>
        /// Reference object handed on with the request. It is not checked for null here.
        /// </summary>
        public readonly GameObject RefGameObject;

        public PDSOpenSettingsPanelEvent(Hand openHand, GameObject refGameObject)
        {
            this.OpenHand = openHand;
            this.RefGameObject = refGameObject;
        }
    }
}
