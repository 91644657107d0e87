using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Base of the events that ask the window stack to close a content window. </summary>
    public class PDSCloseContentWindowBaseEvent
    {
        public readonly Hand CloseHand;
        public readonly GameObject TargetGameObject;
        /// <summary>
        /// Optional and null by default. It is typed as object, so each handler casts it to what
        /// its close event expects.
        /// </summary>
        public readonly object OtherInfo;

        public PDSCloseContentWindowBaseEvent(Hand closeHand, GameObject targetGameObject, object otherInfo = null)
        {
            CloseHand = closeHand;
            TargetGameObject = targetGameObject;
            OtherInfo = otherInfo;
        }
    }
}
