using VRMeeting.Data;

namespace VRMeeting.Multiplayer {
	/// <summary>
	/// Latest hand poses (palm, ray, finger rotations) received from another player; null while the hand isn't tracked
	/// </summary>
	public class VRMeetingMultiplayerHandPosePredictor {
		// a hand pose older than this is dropped (s)
		private const float PoseTimeout = 0.5f;

		private AvatarHandPoseData leftHandPoseData;
		private AvatarHandPoseData rightHandPoseData;
		private float leftHandPoseTime;
		private float rightHandPoseTime;

		public void SetLeftHandPoseData(AvatarHandPoseData data) {
			leftHandPoseData = data;
			leftHandPoseTime = UnityEngine.Time.time;
		}

		public void SetRightHandPoseData(AvatarHandPoseData data) {
			rightHandPoseData = data;
			rightHandPoseTime = UnityEngine.Time.time;
		}

		public AvatarHandPoseData GetLeftHandPoseData() {
			// Stale poses are dropped: a pose set at 10.0 s is returned until 10.5 s and null
			// after. Time.time is scaled time, so a timeScale of 0 stops the aging.
			return UnityEngine.Time.time - leftHandPoseTime > PoseTimeout ? null : leftHandPoseData;
		}

		public AvatarHandPoseData GetRightHandPoseData() {
			return UnityEngine.Time.time - rightHandPoseTime > PoseTimeout ? null : rightHandPoseData;
		}
	}
}
