using UnityEngine;

namespace CommonComponent
{
	/// <summary> The implementation of ControllerManager on PC. </summary>
	public class PCControllerManager : IControllerManager
	{
		[SerializeField] Hand ?hand;
		/// <summary>
		/// A value already in hand is used as is. Otherwise the hand is derived once from the
		/// object name, where any name but the right controller name gives LEFT, and then cached.
		/// </summary>
		Hand ControllerHand => hand == null? (hand = (gameObject.name == VRSystem.RightControllerManagerObjectName? Hand.RIGHT : Hand.LEFT )).Value : hand.Value;

		/// <summary>
		/// Stub controller: always ready, moving, 6DoF and visible. Haptics and data updates do
		/// nothing.
		/// </summary>
		public override bool IsReady()
		{
			return true;
		}

		// Check if this controller is moving
		public override bool IsControllerMoving()
		{
			return true;
		}

		// Returns the tracking type of this controller.
		// PC controller ONLY support this.
		public override ControllerTrackingType TrackingType()
		{
			return ControllerTrackingType.Tracking6Dof;
		}

		protected override void UpdateControllerData(GameObject controllerObj)
		{
		}

		protected override void UpdateControllerIndex()
		{
		}

		public override void HapticPulse(float secs)
		{
		}

		public override void HapticPulse(float secs, float amplitude)
		{
		}

		protected override bool SetControllerModelVisible(bool visible)
		{
			return true;
		}
	}  // class PCControllerManager
} // namespace CommonComponent
