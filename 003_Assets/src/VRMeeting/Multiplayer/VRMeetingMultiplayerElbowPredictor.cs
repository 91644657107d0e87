using UnityEngine;
using CommonComponent;

namespace VRMeeting.Multiplayer {
	/// <summary>
	/// Elbow positions of another player, smoothed between the updates that arrive over the network
	/// </summary>
	public class VRMeetingMultiplayerElbowPredictor {
		/// <summary>
		/// One predictor per elbow, so an update on one side never changes the other.
		/// </summary>
		private readonly SimplePositionPrediction leftElbowPrediction = new SimplePositionPrediction();
		private readonly SimplePositionPrediction rightElbowPrediction = new SimplePositionPrediction();

		public void SetLeftElbowPosition(Vector3 position) {
			leftElbowPrediction.SetPosition(position);
		}

		public void SetRightElbowPosition(Vector3 position) {
			rightElbowPrediction.SetPosition(position);
		}

		/// <summary>
		/// Validity is tracked per elbow, so one side can be valid while the other is not.
		/// </summary>
		public bool IsLeftElbowValid() {
			return leftElbowPrediction.IsValid();
		}

		public bool IsRightElbowValid() {
			return rightElbowPrediction.IsValid();
		}

		public Vector3 GetLeftElbowPosition() {
			return leftElbowPrediction.GetPosition();
		}

		public Vector3 GetRightElbowPosition() {
			return rightElbowPrediction.GetPosition();
		}
	}
}
