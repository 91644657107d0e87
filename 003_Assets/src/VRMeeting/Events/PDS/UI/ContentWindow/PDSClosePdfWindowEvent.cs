using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to close a pdf window. </summary>
    public class PDSClosePdfWindowEvent : PDSCloseContentWindowBaseEvent
    {
        /// <summary>
        /// Only the type differs from the base, and that marks the window as a pdf.
        /// </summary>
        public PDSClosePdfWindowEvent(Hand closeHand, GameObject targetGameObject, object otherInfo = null)
            : base(closeHand, targetGameObject, otherInfo)
        {
        }
    }
}
