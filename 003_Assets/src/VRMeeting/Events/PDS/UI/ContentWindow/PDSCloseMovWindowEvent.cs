using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to close a movie window. </summary>
    public class PDSCloseMovWindowEvent : PDSCloseContentWindowBaseEvent
    {
        /// <summary>
        /// No extra fields; handlers tell movie windows apart by this type alone.
        /// </summary>
        public PDSCloseMovWindowEvent(Hand closeHand, GameObject targetGameObject, object otherInfo = null)
            : base(closeHand, targetGameObject, otherInfo)
        {
        }
    }
}
