/*
 * Event carrying a laser pen color as an int index, stored without checks, plus the sender id.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
	public class VRMeetingMultiplayerChangeLaserPenColorEvent: VRMeetingMultiplayerBaseEvent {
		public readonly int colorIndex;

		public VRMeetingMultiplayerChangeLaserPenColorEvent(string senderPlayerId, int colorIndex) : base(senderPlayerId) {
			this.colorIndex = colorIndex;
		}
	}
}
