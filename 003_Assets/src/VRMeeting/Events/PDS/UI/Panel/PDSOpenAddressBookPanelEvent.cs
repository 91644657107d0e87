using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Asks the window stack to open or close the address book panel. </summary>
    public class PDSOpenAddressBookPanelEvent
    {
        /// <summary>
        /// The hand that asked for the panel, stored as given.
        /// </summary>
        public readonly Hand OpenHand;
        /// <summary>
        /// Reference object handed on with the request. It is not checked for null here.
        /// </summary>
        public readonly GameObject RefGameObject;

        public PDSOpenAddressBookPanelEvent(Hand openHand, GameObject refGameObject)
        {
            this.OpenHand = openHand;
            this.RefGameObject = refGameObject;
        }
    }
}
