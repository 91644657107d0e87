using CommonComponent;
using UnityEngine;

namespace VRMeeting.SyncMenu
{
    /// <summary>
    /// The option button that floats beside a controller while the sync menu is open; it follows the
    /// controller of the hand that holds it.
    /// </summary>
    public class PDSFloatingOptionButtonController : MonoBehaviour
    {
        [SerializeField]
        private Vector3 localOffset = new Vector3(0f, 0.05f, 0.05f);

        public Hand HoldingHand { get; set; } = Hand.RIGHT;

        /// <summary>
        /// LateUpdate reads the controller pose after this frame's Update calls have run.
        /// </summary>
        private void LateUpdate()
        {
            FollowHoldingController();
        }

        private void FollowHoldingController()
        {
            if (null == VRSystem.instance)
            {
                return;
            }

            // Follows the left controller only for Hand.LEFT; any other value uses the right.
            IControllerManager controllerManager = HoldingHand == Hand.LEFT ? VRSystem.instance.LeftControllerManager : VRSystem.instance.RightControllerManager;
            if (null == controllerManager || null == controllerManager.ControllerObj)
            {
                return;
            }

            Transform controllerTransform = controllerManager.ControllerObj.transform;
            // The offset is in controller space: by default 0.05 up and 0.05 forward of the
            // controller.
            transform.position = controllerTransform.TransformPoint(localOffset);
            transform.rotation = controllerTransform.rotation;
        }
    }
}
