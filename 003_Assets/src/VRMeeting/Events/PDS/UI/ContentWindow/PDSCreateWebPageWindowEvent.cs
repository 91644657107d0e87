using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> Asks the window stack to create a web page window. </summary>
    public class PDSCreateWebPageWindowEvent : PDSCreateContentWindowBaseEvent
    {
        /// <summary>
        /// Reference form. The base fills the pose fields with zero and identity.
        /// </summary>
        public PDSCreateWebPageWindowEvent(Hand openHand, GameObject refGameObject, object otherInfo)
            : base(openHand, refGameObject, otherInfo)
        {
        }

        /// <summary>
        /// Pose form; every argument reaches the base exactly as given.
        /// </summary>
        public PDSCreateWebPageWindowEvent(Hand openHand, object otherInfo, Vector3 targetPosition, Quaternion targetRotation, bool setPublicByDefault = false, GameObject refGameObject = null)
            : base(openHand, otherInfo, targetPosition, targetRotation, setPublicByDefault, refGameObject)
        {
        }
    }
}
