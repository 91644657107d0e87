using VRMeeting.Data;

namespace VRMeeting.Multiplayer {
	/// <summary>
	/// Latest full-body bone data (hardware tracker IK) received from another player
	/// </summary>
	public class VRMeetingMultiplayerFullBodyBonePredictor {
		/// <summary>
		/// Unlike hand poses, this data never times out. The last data is returned until it is
		/// replaced, and it is null before any is set.
		/// </summary>
		private AvatarFullBodyBoneData data;

		public void SetData(AvatarFullBodyBoneData data) {
			this.data = data;
		}

		public AvatarFullBodyBoneData GetData() {
			return data;
		}
	}
}
