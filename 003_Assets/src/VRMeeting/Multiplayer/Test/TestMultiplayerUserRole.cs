/*
 * A debug helper that reconfigures the multiplayer manager from the keyboard and has handlers that
 * log room-role events. Pressing keypad 9 turns on room user roles, makes this client the owner
 * and caps the room at three users. The join-request handler keeps the most recent requester's id
 * in `requestJoinUserId`. The pre-join handlers log the local user's current role.
 */
using UnityEngine;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.Multiplayer.Test
{
	public class TestMultiplayerUserRole : MonoBehaviour
	{
		private string requestJoinUserId;

		private void OnEnable()
		{
		}

		private void OnDisable()
		{
		}

		private void Update()
		{
			if (Input.GetKeyDown( KeyCode.Keypad9 ) )
			{
				Debug.LogError("[TestMultiplayerUserRole][Update] Init VRMeetingMultiplayerManager");
				// The flag is set before the role and capacity values on the manager.
				VRMeetingMultiplayerManager.instance.EnableRoomUserRole = true;
				VRMeetingMultiplayerManager.instance.CurrentRoomUserRole = RoomUserRole.Owner;
				VRMeetingMultiplayerManager.instance.MaxCapacity = 3;
			}
		}

		private void OnUserJoinRoomRequest(VRMeetingMultiplayerUserJoinRoomRequestEvent theEvent)
		{
			Debug.LogError("[TestMultiplayerUserRole][OnUserJoinRoomRequest] " + theEvent.userId + " " + theEvent.userName + " requests to join.");
			requestJoinUserId = theEvent.userId;
		}

		private void OnRoomAcceptedUserCountChanged(MultiplayerRoomAcceptedUserCountChangedEvent theEvent)
		{
			Debug.LogError(string.Format("[TestMultiplayerUserRole][OnRoomAcceptedUserCountChanged] {0}.", theEvent.currentUserCount));
		}

		private void OnUserOnlineStatusChanged(MultiplayerRoomUserOnlineStatusChangedEvent theEvent)
		{
			Debug.LogError(string.Format("[TestMultiplayerUserRole][OnUserOnlineStatusChanged] {0} {1}.", theEvent.userOnlineStatus, theEvent.isRoomOwner));
		}

		public void OnPlayerPreJoinedRoom(PlayerPreJoinedRoomEvent theEvent)
		{
			Debug.Log(string.Format("[TestMultiplayerUserRole][OnPlayerPreJoinedRoom] My role {0}", VRMeetingMultiplayerManager.instance.CurrentRoomUserRole));
		}

		public void OnOtherPlayerPreJoinedRoom(OtherPlayerPreJoinedRoomEvent theEvent)
		{
			Debug.Log(string.Format("[TestMultiplayerUserRole][OnOtherPlayerPreJoinedRoom] My role {0}", VRMeetingMultiplayerManager.instance.CurrentRoomUserRole));
		}

	}
}
