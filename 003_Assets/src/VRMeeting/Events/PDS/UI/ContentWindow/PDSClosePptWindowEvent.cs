using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to close a ppt window. </summary>
    public class PDSClosePptWindowEvent : PDSCloseContentWindowBaseEvent
    {
        /// <summary>
        /// Same fields as the base; this type alone marks the target as a ppt window.
        /// </summary>
        public PDSClosePptWindowEvent(Hand closeHand, GameObject targetGameObject, object otherInfo = null)
            : base(closeHand, targetGameObject, otherInfo)
        {
        }
    }
}
