using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to create a picture file window. </summary>
    public class PDSCreatePicFileWindowEvent : PDSCreateContentWindowBaseEvent
    {
        /// <summary>
        /// Reference form. The base leaves the position zero, the rotation identity, and public
        /// false.
        /// </summary>
        public PDSCreatePicFileWindowEvent(Hand openHand, GameObject refGameObject, object otherInfo)
            : base(openHand, refGameObject, otherInfo)
        {
        }

        /// <summary>
        /// Explicit pose form. refGameObject defaults to null and is passed through untouched.
        /// </summary>
        public PDSCreatePicFileWindowEvent(Hand openHand, object otherInfo, Vector3 targetPosition, Quaternion targetRotation, bool setPublicByDefault = false, GameObject refGameObject = null)
            : base(openHand, otherInfo, targetPosition, targetRotation, setPublicByDefault, refGameObject)
        {
        }
    }
}
