/*
 * Connects the Final IK VRIK component, which RequireComponent keeps on the same GameObject, to
 * the avatar's head and hand transforms. Initialize fetches and enables it and assigns the spine
 * head target and both arm targets from AvatarController, so AvatarController must be set first;
 * Deinitialize only disables it and needs Initialize to have run.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// VRIK控制器類別
    /// 使用RootMotion套件VRIK
    /// </summary>
    [RequireComponent(typeof(VRIK))]
    public class VRIKController : BaseIKController
    {
        private VRIK ik;

        /// <summary>
        /// VRIK初始化
        /// </summary>
        public override void Initialize()
        {
            ik = GetComponent<VRIK>();

            ik.enabled = true;
            ik.solver.spine.headTarget = AvatarController.Head;
            ik.solver.leftArm.target = AvatarController.LeftHand;
            ik.solver.rightArm.target = AvatarController.RightHand;
        }

        /// <summary>
        /// VRIK更新
        /// </summary>
        public override void UpdateController()
        {
            // Nothing to do.
        }

        /// <summary>
        /// VRIK不設為初始化
        /// </summary>
        public override void Deinitialize()
        {
            ik.enabled = false;
        }
    }
}
