using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to close a 3D model window. </summary>
    public class PDSCloseModelWindowEvent : PDSCloseContentWindowBaseEvent
    {
        /// <summary>
        /// Adds nothing to the base. The type alone tells handlers which window kind closes.
        /// </summary>
        public PDSCloseModelWindowEvent(Hand closeHand, GameObject targetGameObject, object otherInfo = null)
            : base(closeHand, targetGameObject, otherInfo)
        {
        }
    }
}
