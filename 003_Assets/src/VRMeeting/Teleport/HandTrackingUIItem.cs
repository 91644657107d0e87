using UnityEngine;

namespace VRMeeting.Teleport
{
    /// <summary> Marks a collider that the hand ray can point at while teleporting with hand tracking. </summary>
    public class HandTrackingUIItem : MonoBehaviour
    {
        /// <summary>
        /// Type this collider reports to the hand ray; defaults to None.
        /// </summary>
        public HandTrackingTeleportController.HandTrackingUIType UIType = HandTrackingTeleportController.HandTrackingUIType.None;
    }
}
