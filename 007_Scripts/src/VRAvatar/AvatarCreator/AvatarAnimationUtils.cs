using UnityEngine;

namespace VRAvatar.AvatarCreator
{
    public static class AvatarAnimationUtils
    {
        // Resources folder of the avatar animator controllers, one per skeleton and hand mode: [skeleton]_[hand mode]
        public const string AnimatorControllerFolder = "AvatarAnimators/";

        public static string GetAnimatorControllerPath(SkeletonType skeletonType, HandMode handMode)
        {
            // Enum names form the path "AvatarAnimators/{skeleton}_{hand mode}", loaded from a
            // Resources folder without an extension. Renaming a member changes the path.
            return AnimatorControllerFolder + skeletonType + "_" + handMode;
        }

        /// <summary>
        /// Give the animator the controller of the skeleton and hand mode; the one for both hands when there is none for the mode
        /// </summary>
        public static bool LoadAnimatorControllerIntoAnimator(Animator animator, SkeletonType skeletonType, HandMode handMode)
        {
            if (animator == null)
            {
                Debug.LogError("[AvatarAnimationUtils::LoadAnimatorControllerIntoAnimator] animator is null");
                return false;
            }
            RuntimeAnimatorController controller = Resources.Load<RuntimeAnimatorController>(GetAnimatorControllerPath(skeletonType, handMode));
            // There is one fallback to Both; a missing Both controller is not tried again.
            if (controller == null && handMode != HandMode.Both)
            {
                controller = Resources.Load<RuntimeAnimatorController>(GetAnimatorControllerPath(skeletonType, HandMode.Both));
            }
            if (controller == null)
            {
                Debug.LogError("[AvatarAnimationUtils::LoadAnimatorControllerIntoAnimator] no animator controller for " + skeletonType + " " + handMode);
                return false;
            }
            // When false is returned, the animator keeps its previous controller.
            animator.runtimeAnimatorController = controller;
            return true;
        }
    }
}
