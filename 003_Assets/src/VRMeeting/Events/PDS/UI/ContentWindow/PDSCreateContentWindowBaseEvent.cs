using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary>
    /// Base of the events that ask the window stack to create a content window: either beside a reference
    /// window (RefGameObject) or at a given position and rotation. OtherInfo is the window's open data.
    /// </summary>
    public class PDSCreateContentWindowBaseEvent
    {
        public readonly Hand OpenHand;
        public readonly GameObject RefGameObject;
        public readonly object OtherInfo;
        public readonly Vector3 TargetPosition;
        public readonly Quaternion TargetRotation;
        /// <summary>
        /// False unless the position constructor sets it. The reference constructor always clears
        /// it.
        /// </summary>
        public readonly bool SetPublicByDefault;

        public PDSCreateContentWindowBaseEvent(Hand openHand, GameObject refGameObject, object otherInfo)
        {
            OpenHand = openHand;
            RefGameObject = refGameObject;
            OtherInfo = otherInfo;
            // With this constructor, placement comes from RefGameObject. Zero and identity only
            // fill the fields.
            TargetPosition = Vector3.zero;
            TargetRotation = Quaternion.identity;
            SetPublicByDefault = false;
        }

        /// <summary>
        /// Position form. RefGameObject is optional here and may be null, and SetPublicByDefault
        /// defaults to false.
        /// </summary>
        public PDSCreateContentWindowBaseEvent(Hand openHand, object otherInfo, Vector3 targetPosition, Quaternion targetRotation, bool setPublicByDefault = false, GameObject refGameObject = null)
        {
            OpenHand = openHand;
            RefGameObject = refGameObject;
            OtherInfo = otherInfo;
            TargetPosition = targetPosition;
            TargetRotation = targetRotation;
            SetPublicByDefault = setPublicByDefault;
        }
    }
}
