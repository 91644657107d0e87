using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Hand gestures of the avatar: a set gesture, or the fingers following the controller (trigger, grip, touch pad)
    /// </summary>
    public class VRAvatarGestureController
    {
        private const string LeftGestureParam = "LeftGesture";
        private const string RightGestureParam = "RightGesture";
        private const string LeftTriggerParam = "LeftTrigger";
        private const string RightTriggerParam = "RightTrigger";
        private const string LeftGripParam = "LeftGrip";
        private const string RightGripParam = "RightGrip";
        private const string LeftThumbParam = "LeftThumb";
        private const string RightThumbParam = "RightThumb";

        private readonly Animator animator;
        private readonly VRAvatarAnimationController animationController;
        /// <summary>
        /// Defaults are not sent to the animator; it only receives values assigned through the
        /// properties.
        /// </summary>
        private GestureType leftGesture = GestureType.Default;
        private GestureType rightGesture = GestureType.Default;
        private ControllerPose leftControllerPose;
        private ControllerPose rightControllerPose;

        public VRAvatarGestureController(Animator animator, VRAvatarAnimationController animationController)
        {
            this.animator = animator;
            this.animationController = animationController;
        }

        public GestureType LeftGesture
        {
            get { return leftGesture; }
            set
            {
                leftGesture = value;
                // The animator receives the enum's integer value, so reordering GestureType
                // members changes which gesture plays.
                SetInteger(LeftGestureParam, (int)value);
            }
        }

        public GestureType RightGesture
        {
            get { return rightGesture; }
            set
            {
                rightGesture = value;
                SetInteger(RightGestureParam, (int)value);
            }
        }

        public ControllerPose LeftControllerPose
        {
            get { return leftControllerPose; }
            set
            {
                leftControllerPose = value;
                ApplyControllerPose(value, LeftTriggerParam, LeftGripParam, LeftThumbParam);
            }
        }

        public ControllerPose RightControllerPose
        {
            get { return rightControllerPose; }
            set
            {
                rightControllerPose = value;
                ApplyControllerPose(value, RightTriggerParam, RightGripParam, RightThumbParam);
            }
        }

        private void ApplyControllerPose(ControllerPose pose, string triggerParam, string gripParam, string thumbParam)
        {
            // With no animator the property still keeps the value, so its getter returns the last
            // pose set.
            if (animator == null)
            {
                return;
            }
            // Clamped to 0..1: 1.3 becomes 1 and -0.2 becomes 0. Grip and touch pad are passed
            // through as is.
            animator.SetFloat(triggerParam, Mathf.Clamp01(pose.triggerValue));
            animator.SetBool(gripParam, pose.isGripPressed);
            animator.SetBool(thumbParam, pose.isTouchPadTouched);
        }

        private void SetInteger(string param, int value)
        {
            // Same null rule as ApplyControllerPose: the gesture is kept even when nothing is
            // animated.
            if (animator != null)
            {
                animator.SetInteger(param, value);
            }
        }
    }
}
