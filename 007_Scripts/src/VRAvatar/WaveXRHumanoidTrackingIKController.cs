using UnityEngine;

namespace VRAvatar
{
	/// <summary>
	/// WaveXR Humanoid Tracking IK Controller
	/// </summary>
	public class WaveXRHumanoidTrackingIKController : BaseIKController
	{
		/// <summary>
		/// WaveXR Humanoid Tracking初始化
		/// </summary>
		public override void Initialize()
		{
			// Initialize and Deinitialize only log; no IK state is created or released here.
			Debug.Log("[WaveXRHumanoidTrackingIKController::Initialize] Do nothing.");
		}

		/// <summary>
		/// WaveXR Humanoid Tracking更新
		/// </summary>
		public override void UpdateController()
		{
			// Nothing to do.
		}

		/// <summary>
		/// WaveXR Humanoid Tracking取消初始化
		/// </summary>
		public override void Deinitialize()
		{
			Debug.Log("[WaveXRHumanoidTrackingIKController::Deinitialize] Do nothing.");
		}
	}
}
