using UnityEngine;

namespace VRAvatar.State
{
    /// <summary>
    /// Standing, the whole body follows the headset and both controllers
    /// </summary>
    public class VRAvatarFreePoseState : VRAvatarBasePoseState
    {
        private float startLeftWeight;
        private float startRightWeight;

        protected override void OnEnterState()
        {
            PoseModifier.RestoreOriginTransforms();
            SetPose(PoseType.StandDefault);
            // The blend starts from the weights the previous state left, so the arms do not snap.
            // Without IK it starts from 1.
            startLeftWeight = IK != null ? IK.solver.leftArm.positionWeight : 1f;
            startRightWeight = IK != null ? IK.solver.rightArm.positionWeight : 1f;
        }

        protected override void OnUpdateState()
        {
            // Reaches full arm IK once LerpProgress hits 1.
            SetArmWeights(Mathf.Lerp(startLeftWeight, 1f, LerpProgress), Mathf.Lerp(startRightWeight, 1f, LerpProgress));
        }
    }
}
