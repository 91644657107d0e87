using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to create a 3D model file window. </summary>
    public class PDSCreateModelFileWindowEvent : PDSCreateContentWindowBaseEvent
    {
        /// <summary>
        /// Places the window beside refGameObject. Target position and rotation keep their
        /// defaults.
        /// </summary>
        public PDSCreateModelFileWindowEvent(Hand openHand, GameObject refGameObject, object otherInfo)
            : base(openHand, refGameObject, otherInfo)
        {
        }

        /// <summary>
        /// Places the window at the given pose, and every argument passes through to the base
        /// unchanged.
        /// </summary>
        public PDSCreateModelFileWindowEvent(Hand openHand, object otherInfo, Vector3 targetPosition, Quaternion targetRotation, bool setPublicByDefault = false, GameObject refGameObject = null)
            : base(openHand, otherInfo, targetPosition, targetRotation, setPublicByDefault, refGameObject)
        {
        }
    }
}
