using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to close a picture window. </summary>
    public class PDSClosePicWindowEvent : PDSCloseContentWindowBaseEvent
    {
        /// <summary>
        /// Adds no data. The subclass type identifies a picture window to handlers.
        /// </summary>
        public PDSClosePicWindowEvent(Hand closeHand, GameObject targetGameObject, object otherInfo = null)
            : base(closeHand, targetGameObject, otherInfo)
        {
        }
    }
}
