using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to create a ppt file window. </summary>
    public class PDSCreatePptFileWindowEvent : PDSCreateContentWindowBaseEvent
    {
        /// <summary>
        /// Places the window beside refGameObject. No pose is taken, so the base uses defaults.
        /// </summary>
        public PDSCreatePptFileWindowEvent(Hand openHand, GameObject refGameObject, object otherInfo)
            : base(openHand, refGameObject, otherInfo)
        {
        }

        /// <summary>
        /// Places the window at the given pose. Public-by-default and the reference window are
        /// optional extras.
        /// </summary>
        public PDSCreatePptFileWindowEvent(Hand openHand, object otherInfo, Vector3 targetPosition, Quaternion targetRotation, bool setPublicByDefault = false, GameObject refGameObject = null)
            : base(openHand, otherInfo, targetPosition, targetRotation, setPublicByDefault, refGameObject)
        {
        }
    }
}
