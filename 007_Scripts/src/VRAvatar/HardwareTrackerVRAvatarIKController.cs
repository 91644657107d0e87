using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// 硬體追蹤器IK控制器類別
    /// </summary>
    public class HardwareTrackerVRAvatarIKController : BaseIKController
    {
        /// <summary>
        /// 硬體追蹤器IK初始化
        /// </summary>
        public override void Initialize()
        {
            // Nothing to do.
        }

        /// <summary>
        /// 硬體追蹤器IK更新
        /// </summary>
        public override void UpdateController()
        {
            // Nothing to do.
        }

        /// <summary>
        /// 硬體追蹤器IK取消初始化
        /// </summary>
        public override void Deinitialize()
        {
            // Nothing to do.
        }
    }
}
