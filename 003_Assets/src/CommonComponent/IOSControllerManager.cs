using UnityEngine;

namespace CommonComponent
{
	/// <summary> The implementation of ControllerManager on iOS (the touch screen stands for the right controller). </summary>
	public class IOSControllerManager : IControllerManager
	{
		public override bool IsReady()
		{
			// Always ready, because no controller is paired on this platform.
			return true;
		}

		public override bool IsControllerMoving()
		{
			// Never reports movement, and tracking is fixed at 3DoF.
			return false;
		}

		public override ControllerTrackingType TrackingType()
		{
			return ControllerTrackingType.Tracking3Dof;
		}

		public override VRControllerRenderModelType GetRenderModelType()
		{
			return VRControllerRenderModelType.Phone;
		}

		protected override void UpdateControllerData(GameObject controllerObj)
		{
		}

		protected override void UpdateControllerIndex()
		{
		}

		/// <summary>
		/// Haptic pulses do nothing on this platform.
		/// </summary>
		public override void HapticPulse(float secs)
		{
		}

		public override void HapticPulse(float secs, float amplitude)
		{
		}

		protected override bool SetControllerModelVisible(bool visible)
		{
			// Reports success even though no model is shown.
			return true;
		}
	}  // class IOSControllerManager
} // namespace CommonComponent
