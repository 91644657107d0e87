/*
 * Event carrying nothing but the sender id.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
	public class VRMeetingMultiplayerRequestToGetPortalDataEvent: VRMeetingMultiplayerBaseEvent{
		public VRMeetingMultiplayerRequestToGetPortalDataEvent(string senderPlayerId) : base(senderPlayerId) {
		}
	}
}
