using UnityEngine;

namespace VRAvatar.State
{
    /// <summary>
    /// Sitting on a chair, the upper body follows the input
    /// </summary>
    public class VRAvatarSitPoseState : VRAvatarBasePoseState
    {
        protected override void OnEnterState()
        {
            PoseModifier.RestoreOriginTransforms();
            SetPose(PoseType.SitDefault);
        }

        protected override void OnUpdateState()
        {
            // Full arm IK is set every frame with no blend from the previous weights. LerpProgress
            // is not used here.
            SetArmWeights(1f, 1f);
        }

        /// <summary>
        /// The chair moved (turned around its pivot): carry the sitting body with it
        /// </summary>
        public void AddPlatformMotion(Vector3 deltaPosition, Quaternion deltaRotation, Vector3 platformPivot)
        {
            if (AvatarController == null)
            {
                return;
            }
            Transform root = AvatarController.transform;
            // Rotates the root about the pivot, then adds the translation. Example: with the pivot
            // at the origin and the root at (1,0,0), a 90° turn about y gives (0,0,-1) before
            // deltaPosition is added.
            root.position = platformPivot + deltaRotation * (root.position - platformPivot) + deltaPosition;
            // The rotation is applied on the world side, so the body turns with the chair.
            root.rotation = deltaRotation * root.rotation;
        }
    }
}
