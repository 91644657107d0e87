using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to create a whiteboard window. </summary>
    public class PDSCreateWhiteboardWindowEvent : PDSCreateContentWindowBaseEvent
    {
        /// <summary>
        /// Opens beside refGameObject without a caller pose; the base supplies defaults.
        /// </summary>
        public PDSCreateWhiteboardWindowEvent(Hand openHand, GameObject refGameObject, object otherInfo)
            : base(openHand, refGameObject, otherInfo)
        {
        }

        /// <summary>
        /// Opens at the given pose. setPublicByDefault and refGameObject are optional.
        /// </summary>
        public PDSCreateWhiteboardWindowEvent(Hand openHand, object otherInfo, Vector3 targetPosition, Quaternion targetRotation, bool setPublicByDefault = false, GameObject refGameObject = null)
            : base(openHand, otherInfo, targetPosition, targetRotation, setPublicByDefault, refGameObject)
        {
        }
    }
}
