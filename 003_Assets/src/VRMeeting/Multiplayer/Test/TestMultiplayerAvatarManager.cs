using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Multiplayer.Test
{
	public class TestMultiplayerAvatarManager : CommonComponent.Multiplayer.MultiplayerAvatarManager
	{
		#region Instance
		/// <summary>
		/// Cached scene instance; it stays null until `instance` is first read.
		/// </summary>
		private static TestMultiplayerAvatarManager testMultiplayerAvatarManager;

		/// <summary>
		/// Looks the component up lazily and caches it. Unity's overloaded bool test also treats a
		/// destroyed instance as missing, which triggers a fresh search. If no active instance
		/// exists, a warning is logged and null is returned.
		/// </summary>
		public static TestMultiplayerAvatarManager instance
		{
			get
			{
				if (!testMultiplayerAvatarManager)
				{
					testMultiplayerAvatarManager = FindObjectOfType(typeof(TestMultiplayerAvatarManager)) as TestMultiplayerAvatarManager;

					if (!testMultiplayerAvatarManager)
						Debug.LogWarning("[TestMultiplayerAvatarManager] There need to be one active TestMultiplayerAvatarManager script on a GameObject in your scene.");
				}
				return testMultiplayerAvatarManager;
			}
		}
		#endregion

		/// <summary>
		/// These three values are copied into all four tracked transforms by GetLocalPlayerPose.
		/// </summary>
		private Vector3 testPosition = Vector3.zero;
		private Quaternion testQuaternion = Quaternion.identity;
		private Vector3 testScale = new Vector3(1f, 1f, 1f);
		private const string rightElbowKey = "RightElbow";
		private const string leftElbowKey = "LeftElbow";

		/// <summary>
		/// Only the room and connection events are subscribed here; network listening and pose
		/// tracking wait until a room is joined.
		/// </summary>
		void Start()
		{
			StartListeningVRMeetingEvent();
		}

		/// <summary>
		/// Runs the same teardown as leaving a room, and also unsubscribes from the event bus so no
		/// handler is left pointing at a destroyed component.
		/// </summary>
		private void OnDestroy()
		{
			StopListeningNetworkManagerEvent();
			StopLocalPlayerPoseTracker();
			StopListeningVRMeetingEvent();
			ClearAllOtherPlayersAvatar();
		}

		private void StartListeningVRMeetingEvent()
		{
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.DisconnectedToServerEvent>(OnDisconnectedToServer);
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerLeftRoomEvent>(OnPlayerLeftRoom);
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
		}

		private void StopListeningVRMeetingEvent()
		{
			CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.DisconnectedToServerEvent>(OnDisconnectedToServer);
			CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerLeftRoomEvent>(OnPlayerLeftRoom);
			CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
		}

		/// <summary>
		/// Stops network listening and the pose tracker, then clears the avatars, in the same order
		/// as OnPlayerLeftRoom.
		/// </summary>
		public void OnDisconnectedToServer(VRMeeting.Events.Multiplayer.DisconnectedToServerEvent eventArg)
		{
			StopListeningNetworkManagerEvent();
			StopLocalPlayerPoseTracker();
			ClearAllOtherPlayersAvatar();
		}

		public void OnPlayerJoinedRoom(VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent eventArg)
		{
			Debug.Log("[TestMultiplayerAvatarManager][OnPlayerJoinedRoom] Joined room.");
			// The local id must be set before registration so the local player is known; the loop
			// also skips it, so no avatar is created for yourself.
			SetLocalPlayerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
			foreach (string id in eventArg.usersId)
			{
				if (id != VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
				{
					RegisterOtherPlayersAvatar(id);
				}
			}
			// Listening and pose tracking start only after every existing player has been
			// registered.
			StartListeningNetworkManagerEvent();
			StartLocalPlayerPoseTracker();
		}

		public void OnPlayerLeftRoom(VRMeeting.Events.Multiplayer.PlayerLeftRoomEvent eventArg)
		{
			Debug.Log("[TestMultiplayerAvatarManager][OnPlayerJoinedRoom] Left room.");
			StopListeningNetworkManagerEvent();
			StopLocalPlayerPoseTracker();
			ClearAllOtherPlayersAvatar();
		}

		public void OnOtherPlayerJoinedRoom(VRMeeting.Events.Multiplayer.OtherPlayerJoinedRoomEvent eventArg)
		{
			Debug.Log("[TestMultiplayerAvatarManager][OnOtherPlayerJoinedRoom] Player id: " + eventArg.userId);
			RegisterOtherPlayersAvatar(eventArg.userId);
		}

		public void OnOtherPlayerLeftRoom(VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent eventArg)
		{
			Debug.Log("[TestMultiplayerAvatarManager][OnOtherPlayerLeftRoom] Player id: " + eventArg.user.Profile.Id);
			UnregisterOtherPlayersAvatar(eventArg.user.Profile.Id);
		}

		#region Implement what ever you want to trace
		/// <summary>
		/// Returns true or false exactly as the four-output pose overload does. Both elbow outputs
		/// stay null on every path, even when the pose is found.
		/// </summary>
		public bool GetOtherPlayerPose(string playerId, out CommonComponent.TransformData rigData, out CommonComponent.TransformData headData, out CommonComponent.TransformData lhandData, out CommonComponent.TransformData rHandData, out Vector3? leftElbowPosition, out Vector3? rightElbowPosition)
		{
			rigData = null;
			headData = null;
			lhandData = null;
			rHandData = null;

			leftElbowPosition = null;
			rightElbowPosition = null;

			if (GetOtherPlayerPose(playerId, out rigData, out headData, out lhandData, out rHandData))
			{
				return true;
			}
			return false;
		}	
		/// <summary>
		/// Builds a new dictionary on each call. It holds a single RightElbow entry set to
		/// Vector3.zero, and there is no left elbow entry.
		/// </summary>
		public override Dictionary<CommonComponent.Multiplayer.MultiplayerAvatarCustomDataKey, object> GetLocalPlayerCustomSyncData()
		{
			Dictionary<CommonComponent.Multiplayer.MultiplayerAvatarCustomDataKey, object> customDataPackage = new Dictionary<CommonComponent.Multiplayer.MultiplayerAvatarCustomDataKey, object>();
			customDataPackage.Add(CommonComponent.Multiplayer.MultiplayerAvatarCustomDataKey.RightElbow, Vector3.zero);
			return customDataPackage;
		}

		public override void SetOtherPlayerCustomSyncData(string playerId, Dictionary<CommonComponent.Multiplayer.MultiplayerAvatarCustomDataKey, object> customData)
		{	
		}
		#endregion

		/// <summary>
		/// Writes the test values into the inherited my*Transform objects and hands those same
		/// instances back. Every call therefore overwrites the objects a caller may still hold.
		/// This method always returns true.
		/// </summary>
		protected override bool GetLocalPlayerPose(out CommonComponent.TransformData rigTransform, out CommonComponent.TransformData headTransform, out CommonComponent.TransformData rhandTransform, out CommonComponent.TransformData lHandTransform)
		{
			rigTransform = null;
			headTransform = null;
			rhandTransform = null;
			lHandTransform = null;

			myRigTransform.position = testPosition;
			myRigTransform.rotation = testQuaternion;
			myRigTransform.scale = testScale;
			rigTransform = myRigTransform;

			myHeadTransform.position = testPosition;
			myHeadTransform.rotation = testQuaternion;
			myHeadTransform.scale = testScale;
			headTransform = myHeadTransform;

			myRightHandTransform.position = testPosition;
			myRightHandTransform.rotation = testQuaternion;
			myRightHandTransform.scale = testScale;
			rhandTransform = myRightHandTransform;

			myLeftHandTransform.position = testPosition;
			myLeftHandTransform.rotation = testQuaternion;
			myLeftHandTransform.scale = testScale;
			lHandTransform = myLeftHandTransform;

			return true;
		}
	}
}
