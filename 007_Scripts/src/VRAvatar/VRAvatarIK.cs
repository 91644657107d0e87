using RootMotion.FinalIK;
using UnityEngine;
using VRAvatar.AvatarCreator;

namespace VRAvatar
{
    /// <summary>
    /// VRIK with the avatar kit's default settings for each skeleton
    /// </summary>
    public class VRAvatarIK : VRIK
    {
        /// <summary>
        /// Defaults for a body driven by a headset and two controllers: arms reach the controllers, legs step by locomotion
        /// </summary>
        public void SetupDefaultParams(AvatarGender gender, SkeletonType skeletonType)
        {
            // Feet are left to the locomotion settings below, so the solver does not pin them to
            // the ground.
            solver.plantFeet = false;

            solver.spine.positionWeight = 1f;
            solver.spine.rotationWeight = 1f;
            // With zero pelvis weights the spine bends from the head target alone, and no pelvis
            // target is followed.
            solver.spine.pelvisPositionWeight = 0f;
            solver.spine.pelvisRotationWeight = 0f;
            solver.spine.maxRootAngle = 25f;
            // Lowest head height the solver allows: 0.6 for VRM skeletons, 0.8 for every other
            // skeleton type.
            solver.spine.minHeadHeight = skeletonType == SkeletonType.Vrm ? 0.6f : 0.8f;

            SetupArm(solver.leftArm, gender);
            SetupArm(solver.rightArm, gender);

            // With zero leg weights no foot targets are followed, so only locomotion places the
            // feet.
            solver.leftLeg.positionWeight = 0f;
            solver.leftLeg.rotationWeight = 0f;
            solver.rightLeg.positionWeight = 0f;
            solver.rightLeg.rotationWeight = 0f;

            solver.locomotion.weight = 1f;
            // Stance width: 0.25 for female avatars, 0.3 for all others.
            solver.locomotion.footDistance = gender == AvatarGender.Female ? 0.25f : 0.3f;
            solver.locomotion.stepThreshold = 0.3f;
            solver.locomotion.angleThreshold = 60f;
            solver.locomotion.maxVelocity = 0.4f;
            solver.locomotion.velocityFactor = 0.4f;
            solver.locomotion.rootSpeed = 20f;
            solver.locomotion.stepSpeed = 3f;
        }

        /// <summary>
        /// Full weights make each hand reach its controller, and a zero bend goal weight leaves the
        /// elbow to the solver.
        /// </summary>
        private static void SetupArm(IKSolverVR.Arm arm, AvatarGender gender)
        {
            arm.positionWeight = 1f;
            arm.rotationWeight = 1f;
            arm.shoulderRotationWeight = 0.5f;
            arm.swivelOffset = 0f;
            arm.armLengthMlp = 1f;
            arm.bendGoalWeight = 0f;
        }
    }
}
