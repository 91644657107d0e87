using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to close a web page window. </summary>
    public class PDSCloseWebPageWindowEvent : PDSCloseContentWindowBaseEvent
    {
        /// <summary>
        /// Adds nothing to the base. The type alone marks a web page window for handlers.
        /// </summary>
        public PDSCloseWebPageWindowEvent(Hand closeHand, GameObject targetGameObject, object otherInfo = null)
            : base(closeHand, targetGameObject, otherInfo)
        {
        }
    }
}
