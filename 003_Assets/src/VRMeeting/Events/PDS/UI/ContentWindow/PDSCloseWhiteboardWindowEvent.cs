using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to close a whiteboard window. </summary>
    public class PDSCloseWhiteboardWindowEvent : PDSCloseContentWindowBaseEvent
    {
        /// <summary>
        /// Only the type differs from the base, so it is the sole marker of a whiteboard window to
        /// close.
        /// </summary>
        public PDSCloseWhiteboardWindowEvent(Hand closeHand, GameObject targetGameObject, object otherInfo = null)
            : base(closeHand, targetGameObject, otherInfo)
        {
        }
    }
}
