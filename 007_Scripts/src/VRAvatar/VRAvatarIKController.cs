/*
 * Connects a VRAvatarIK component on the same GameObject to the avatar's head and hand transforms.
 * Initialize fetches the component, enables it and assigns the spine head target and both arm
 * targets from AvatarController, so AvatarController must be set first; Deinitialize only disables
 * it and needs Initialize to have run.
 */
using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// VRAvatarIK控制器類別
    /// 使用內部套件控制三向量IK
    /// </summary>
    [RequireComponent(typeof(VRAvatarIK))]
    public class VRAvatarIKController : BaseIKController
    {
        private VRAvatarIK ik;

        /// <summary>
        /// VRAvatarIK初始化
        /// </summary>
        public override void Initialize()
        {
            ik = GetComponent<VRAvatarIK>();

            ik.enabled = true;
            ik.solver.spine.headTarget = AvatarController.Head;
            ik.solver.leftArm.target = AvatarController.LeftHand;
            ik.solver.rightArm.target = AvatarController.RightHand;
        }

        /// <summary>
        /// VRAvatarIK更新
        /// </summary>
        public override void UpdateController()
        {
            // Nothing to do.
        }

        /// <summary>
        /// VRAvatarIK不設為初始化
        /// </summary>
        public override void Deinitialize()
        {
            ik.enabled = false;
        }
    }
}
