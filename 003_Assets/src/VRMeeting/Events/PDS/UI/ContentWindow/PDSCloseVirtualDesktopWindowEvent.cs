using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to close a virtual desktop window. </summary>
    public class PDSCloseVirtualDesktopWindowEvent : PDSCloseContentWindowBaseEvent
    {
        /// <summary>
        /// No fields of its own; handlers recognize the virtual desktop window by this type only.
        /// </summary>
        public PDSCloseVirtualDesktopWindowEvent(Hand closeHand, GameObject targetGameObject, object otherInfo = null)
            : base(closeHand, targetGameObject, otherInfo)
        {
        }
    }
}
