/*
 * Tracks the avatar state of every remote player in a multiplayer room and exchanges the local
 * player's extra pose data with them. Room events from the EventBus drive the lifecycle. Joining a
 * room creates one entry per remote player id in each per-player dictionary. A remote player
 * leaving removes that player's entries, and leaving the room or disconnecting clears them all.
 * Outgoing data is built by GetLocalPlayerCustomSyncData as one keyed dictionary, incoming
 * dictionaries are routed by SetOtherPlayerCustomSyncData into the matching predictor or flag, and
 * readers query the GetOtherPlayerPose overloads, the full-body getter and the Is... checks by
 * player id.
 */
using UnityEngine;
using System.Collections.Generic;

using CommonComponent;
using CommonComponent.Multiplayer;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Data;

namespace VRMeeting.Multiplayer {
	// ** This class is used to manage players' avatars in multiplayer **
	public class VRMeetingMultiplayerAvatarManager : MultiplayerAvatarManager {

		/// <summary>
		/// Lazily looks up the component in the scene on first access and caches it in the static
		/// field. When none is found it logs a warning and returns null, so every caller must
		/// handle a null result.
		/// </summary>
		public static VRMeetingMultiplayerAvatarManager instance {
			get {
				// Unity overloads the bool conversion so that a destroyed component tests as
				// false, which makes this search run again after the cached object has been
				// destroyed.
				if(!vRMeetingMultiplayerAvatarManager) {
					vRMeetingMultiplayerAvatarManager = FindObjectOfType(typeof(VRMeetingMultiplayerAvatarManager)) as VRMeetingMultiplayerAvatarManager;
					
					if(!vRMeetingMultiplayerAvatarManager) {
						Debug.LogWarning("[VRMeetingMultiplayerAvatarManager] There need to be one active VRMeetingMultiplayerManager script on a GameObject in your scene.");
					}
				}
				
				return vRMeetingMultiplayerAvatarManager;	
			}
		}
		/// <summary>
		/// Static backing field for instance, shared process-wide and filled only on demand.
		/// </summary>
		private static VRMeetingMultiplayerAvatarManager vRMeetingMultiplayerAvatarManager;

        /// <summary>
        /// Per-remote-player state, each keyed by the player id string. An entry is created by the
        /// matching Register method when a player joins, removed when that player leaves, and
        /// cleared on leaving the room or disconnecting, so a lookup for an unknown id finds
        /// nothing.
        /// </summary>
        public Dictionary<string, VRMeetingMultiplayerElbowPredictor> elbowsPredictors = new Dictionary<string, VRMeetingMultiplayerElbowPredictor>();
        public Dictionary<string, VRMeetingMultiplayerFacialPredictor> facialPredictors = new Dictionary<string, VRMeetingMultiplayerFacialPredictor>();
        public Dictionary<string, VRMeetingMultiplayerHandPosePredictor> handPosePredictors = new Dictionary<string, VRMeetingMultiplayerHandPosePredictor>();
		public Dictionary<string, VRMeetingMultiplayerFullBodyBonePredictor> fullBodyBonePredictors = new Dictionary<string, VRMeetingMultiplayerFullBodyBonePredictor>();
		/// <summary>
		/// Head local rotation is fed by the HeadLocalRotation sync key, which the sender only
		/// includes when an eye tracking type is active.
		/// </summary>
		public Dictionary<string, SimpleRotationPrediction> headLocalRotationPredictors = new Dictionary<string, SimpleRotationPrediction>();

		// Avatar data used to determine control way/locomotion
		public Dictionary<string, bool> 	controlWayWasdFlags 				= new Dictionary<string, bool>();
		/// <summary>
		/// Flag entries start false when registered and are overwritten by each incoming sync
		/// dictionary that carries the matching key.
		/// </summary>
		public Dictionary<string, bool> 	forcedToIdleFlags 					= new Dictionary<string, bool>();
		public Dictionary<string, bool> 	forcedLeftHandToIdleFlags 			= new Dictionary<string, bool>();
		public Dictionary<string, bool> 	forcedRightHandToIdleFlags 			= new Dictionary<string, bool>();

		//
		// Cache
		//
		private 	Dictionary<MultiplayerAvatarCustomDataKey, object> customDatas = new Dictionary<MultiplayerAvatarCustomDataKey, object>();





		/// <summary>
		/// Subscribes to room events when the component starts, so room events posted before Start
		/// are not seen here.
		/// </summary>
		void Start() {

			// listen event
			StartListeningVRMeetingEvent();
		}

		/// <summary>
		/// Unsubscribes from everything so no handler runs on a destroyed component, then calls
		/// ClearAllOtherPlayersAvatar; the per-player dictionaries are not emptied here.
		/// </summary>
		void OnDestroy() {

			// Stop listening
			StopListeningNetworkManagerEvent();
			StopLocalPlayerPoseTracker();
			StopListeningVRMeetingEvent();

			// Clear all
			ClearAllOtherPlayersAvatar();
		}

		/// <summary>
		/// Each handler added here must be removed with the same method in
		/// StopListeningVRMeetingEvent; if the two lists drift apart, a handler stays subscribed
		/// after the component is gone.
		/// </summary>
		private void StartListeningVRMeetingEvent() {
			EventBus.StartListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);
			EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			EventBus.StartListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
			EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
		}
		private void StopListeningVRMeetingEvent() {
			EventBus.StopListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);
			EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
			EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
		}



        // Event: Disconnected to server
		public void OnDisconnectedToServer(DisconnectedToServerEvent eventArg) {

			// Stop listening
			StopListeningNetworkManagerEvent();
			// Same teardown as OnPlayerLeftRoom: listeners and the local pose tracker stop before
			// the per-player data is cleared.
			StopLocalPlayerPoseTracker();

			// Clear all
			ClearAllOtherPlayersAvatar();
			// Every per-player dictionary is emptied. After a disconnect each Is... check returns
			// false and each pose getter fails until OnPlayerJoinedRoom registers players again.
			ClearAllOtherPlayersElbowPredictor();
            ClearAllOtherPlayersFacialPredictor();
            ClearAllOtherPlayersHandPosePredictor();
			ClearAllOtherPlayersControlWayWasd();
			ClearAllOtherPlayersForcedToIdleFlag();
			ClearAllOtherPlayersForcedRightHandToIdleFlag();
			ClearAllOtherPlayersForcedLeftHandToIdleFlag();
			ClearAllOtherPlayersFullBodyBonePredictor();
			ClearAllOtherPlayersHeadLocalRotationPredictor();
		}

        // Event: Player joined room
		public void OnPlayerJoinedRoom(PlayerJoinedRoomEvent eventArg) {
			// Runs when the local player enters a room. The local id is set first, then every id
			// in the event except the local one gets entries, and the network listeners and local
			// pose tracker start only after that. A repeated id in usersId is harmless because
			// each Register method returns early for a known id.
			Debug.Log("[VRMeetingMultiplayerAvatarManager][OnPlayerJoinedRoom] Joined room.");

			// Register local id
			SetLocalPlayerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            foreach (string userId in eventArg.usersId) {
                // The local player is skipped so no remote entries exist for the player's own id.
                // The ControlWayWasd flag is not registered in this loop; its entry is added by
                // the first incoming ControlWayWasd value, and until then
                // IsOtherPlayerControlWayWasd reports false.
                if (userId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id) {
                    RegisterOtherPlayersAvatar(userId);
                    RegisterOtherPlayersElbowPredictor(userId);
                    RegisterOtherPlayersFacialPredictor(userId);
                    RegisterOtherPlayersHandPosePredictor(userId);
                    RegisterOtherPlayersForceToIdleFlag(userId);
                    RegisterOtherPlayersForceLeftHandToIdleFlag(userId);
                    RegisterOtherPlayersForceRightHandToIdleFlag(userId);
                    RegisterOtherPlayersFullBodyBonePredictor(userId);
                    RegisterOtherPlayersHeadLocalRotationPredictor(userId);
                }
            }
			
			// Start listening
			StartListeningNetworkManagerEvent();
			StartLocalPlayerPoseTracker();
		}

        // Event: Player left room
		public void OnPlayerLeftRoom(PlayerLeftRoomEvent eventArg) {
			// Identical teardown to OnDisconnectedToServer; a new per-player dictionary must be
			// cleared in both handlers.
			Debug.Log("[VRMeetingMultiplayerAvatarManager][OnPlayerLeftRoom] Left room.");

			// Stop listening
			StopListeningNetworkManagerEvent();
			StopLocalPlayerPoseTracker();

			// Clear all
			ClearAllOtherPlayersAvatar();
			ClearAllOtherPlayersElbowPredictor();
            ClearAllOtherPlayersFacialPredictor();
            ClearAllOtherPlayersHandPosePredictor();
			ClearAllOtherPlayersControlWayWasd();
			ClearAllOtherPlayersForcedToIdleFlag();
			ClearAllOtherPlayersForcedRightHandToIdleFlag();
			ClearAllOtherPlayersForcedLeftHandToIdleFlag();
			ClearAllOtherPlayersFullBodyBonePredictor();
			ClearAllOtherPlayersHeadLocalRotationPredictor();
		}

        // Event: Other player joined room
		public void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent eventArg) {
			// Registers one remote player who arrived after the local player; unlike the room-join
			// loop, this path also registers the ControlWayWasd flag.
			Debug.Log("[VRMeetingMultiplayerAvatarManager][OnOtherPlayerJoinedRoom] Player id: " + eventArg.userId);

			// Register other player avatar
			RegisterOtherPlayersAvatar(eventArg.userId);
			RegisterOtherPlayersElbowPredictor(eventArg.userId);
			RegisterOtherPlayersFacialPredictor(eventArg.userId);
			RegisterOtherPlayersHandPosePredictor(eventArg.userId);
			RegisterOtherPlayersControlWayWasdFlag(eventArg.userId);
			RegisterOtherPlayersForceToIdleFlag(eventArg.userId);
			RegisterOtherPlayersForceLeftHandToIdleFlag(eventArg.userId);
			RegisterOtherPlayersForceRightHandToIdleFlag(eventArg.userId);
			RegisterOtherPlayersFullBodyBonePredictor(eventArg.userId);
			RegisterOtherPlayersHeadLocalRotationPredictor(eventArg.userId);
		}

        // Event: Other player left room
		public void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent eventArg) {
			// The leaving player is identified through user.Profile.Id while joins use a plain
			// userId string, so both must carry the same id for the removal to find the entries.
			// Each Unregister call does nothing for an id that was never registered.
			Debug.Log("[VRMeetingMultiplayerAvatarManager][OnOtherPlayerLeftRoom] Player id: " + eventArg.user.Profile.Id);
			
			// Unregister other player avatar
			UnregisterOtherPlayersAvatar(eventArg.user.Profile.Id);
			UnregisterOtherPlayersElbowPredictor(eventArg.user.Profile.Id);
            UnregisterOtherPlayersFacialPredictor(eventArg.user.Profile.Id);
            UnregisterOtherPlayersHandPosePredictor(eventArg.user.Profile.Id);
			UnregisterOtherPlayersControlWayWasdFlag(eventArg.user.Profile.Id);
			UnregisterOtherPlayersForceToIdleFlag(eventArg.user.Profile.Id);
			UnregisterOtherPlayersForceLeftHandToIdleFlag(eventArg.user.Profile.Id);
			UnregisterOtherPlayersForceRightHandToIdleFlag(eventArg.user.Profile.Id);
			UnregisterOtherPlayersFullBodyBonePredictor(eventArg.user.Profile.Id);
			UnregisterOtherPlayersHeadLocalRotationPredictor(eventArg.user.Profile.Id);
		}



		// Get pose of other player
		public bool GetOtherPlayerPose(string playerId, out TransformData rigData, out TransformData headData, out TransformData lhandData, out TransformData rHandData, out Vector3? leftElbowPosition, out Vector3? rightElbowPosition) {
			// Adds elbow positions to the base pose lookup. It returns false when the base lookup
			// fails, and also when no elbow predictor is registered for the id even though the
			// base pose was found. An elbow position stays null whenever the predictor reports it
			// as invalid, so a true result can still come with null elbows.
			rigData = null;
			headData = null;
			lhandData = null;
			rHandData = null;
			leftElbowPosition = null;
			rightElbowPosition = null;

			// This resolves to the overload without elbow outputs, which assigns the four
			// transform outputs again.
			if(GetOtherPlayerPose(playerId, out rigData, out headData, out lhandData, out rHandData)) {
				
				// Get other player's elbow position
				VRMeetingMultiplayerElbowPredictor elbowsPredictorRef = null;
				// The null test on the stored value also rejects an entry that exists but holds
				// null.
				if(elbowsPredictors.TryGetValue(playerId, out elbowsPredictorRef) && elbowsPredictorRef != null) {
					if(elbowsPredictorRef.IsRightElbowValid()) {
						rightElbowPosition = elbowsPredictorRef.GetRightElbowPosition();
					}
					if(elbowsPredictorRef.IsLeftElbowValid()) {
						leftElbowPosition = elbowsPredictorRef.GetLeftElbowPosition();
					}
				}
				else {
					return false;
				}

				// Success
				return true;
			}

			// Failed
			return false;
		}

		/// <summary>
		/// Each Is... check returns the stored flag, or false for an unknown id, because
		/// TryGetValue sets the out value to default when the key is missing.
		/// </summary>
		public bool IsOtherPlayerControlWayWasd(string playerId) {
			bool result = false;
			controlWayWasdFlags.TryGetValue(playerId, out result);
			return result;
		}
		public bool IsOtherPlayerForcedToIdle(string playerId) {
			bool result = false;
			forcedToIdleFlags.TryGetValue(playerId, out result);
			return result;
		}
		public bool IsOtherPlayerForcedLeftHandToIdle(string playerId) {
			bool result = false;
			forcedLeftHandToIdleFlags.TryGetValue(playerId, out result);
			return result;
		}
		public bool IsOtherPlayerForcedRightHandToIdle(string playerId) {
			bool result = false;
			forcedRightHandToIdleFlags.TryGetValue(playerId, out result);
			return result;
		}

		/// <summary>
		/// Fullest pose query. It chains to the elbow overload and, only when that succeeds, fills
		/// facial data, hand poses and head local rotation from whichever predictors are
		/// registered. On failure facialData and both hand poses are null and headLocalRotation is
		/// identity.
		/// </summary>
		public bool GetOtherPlayerPose(string playerId, out TransformData rigData, out TransformData headData, out TransformData lhandData, out TransformData rHandData, out Vector3? leftElbowPosition, out Vector3? rightElbowPosition, out AvatarFacialData facialData, out Quaternion headLocalRotation, out AvatarHandPoseData leftHandPoseData, out AvatarHandPoseData rightHandPoseData) {
			VRMeetingMultiplayerFacialPredictor facialPredictorRef = null;
			VRMeetingMultiplayerHandPosePredictor handPosePredictorRef = null;
			SimpleRotationPrediction headLocalRotationPredictorRef = null;
			
			facialData = null;
			leftHandPoseData = null;
			rightHandPoseData = null;
			headLocalRotation = Quaternion.identity;

			// Success here already implies an elbow predictor exists; the other predictors are
			// looked up independently, and a missing one leaves its outputs at the defaults set
			// above.
			if(GetOtherPlayerPose(playerId, out rigData, out headData, out lhandData, out rHandData, out leftElbowPosition, out rightElbowPosition)) {
				
				// Get other player's facial data
				facialData = new AvatarFacialData();
				// facialData is a new object on every successful call; any part the predictor
				// marks invalid, or all parts when no facial predictor exists, keeps the field
				// defaults of AvatarFacialData.
				if(facialPredictors.TryGetValue(playerId, out facialPredictorRef) && facialPredictorRef != null) {
					if(facialPredictorRef.IsLeftEyeGazeDirectionValid()) {
                        facialData.leftEyeGazeDirection = facialPredictorRef.GetLeftEyeGazeDirection();
                    }
                    if (facialPredictorRef.IsRightEyeGazeDirectionValid()) {
                        facialData.rightEyeGazeDirection = facialPredictorRef.GetRightEyeGazeDirection();
                    }
					if(facialPredictorRef.IsEyeFacialValid()) {
						facialData.eyeWeightings = facialPredictorRef.GetEyeFacial();
					}
					if(facialPredictorRef.IsLipFacialValid()) {
						facialData.lipWeightings = facialPredictorRef.GetLipFacial();
					}
				}

				// Get other player's hand pose
				if(handPosePredictors.TryGetValue(playerId, out handPosePredictorRef) && handPosePredictorRef != null) {
					// Both hand poses are passed through as returned; GetOtherPlayerCustomSyncData
					// treats a null result here as no pose for that hand.
					leftHandPoseData = handPosePredictorRef.GetLeftHandPoseData();
					rightHandPoseData = handPosePredictorRef.GetRightHandPoseData();
				}

				// Get other player's head local rotation
				if(headLocalRotationPredictors.TryGetValue(playerId, out headLocalRotationPredictorRef) && headLocalRotationPredictorRef != null) {
					headLocalRotation = headLocalRotationPredictorRef.GetRotation();
				}

				// Success
				return true;
			}

			// Failed
			return false;
		}

		/// <summary>
		/// Independent of the pose overloads: it succeeds whenever a full-body predictor is
		/// registered for the id, and the value from GetData is returned without being checked.
		/// </summary>
		public bool GetOtherPlayerFullBodyBoneData(string playerId, out AvatarFullBodyBoneData fullBodyBoneData) {
            VRMeetingMultiplayerFullBodyBonePredictor fullBodyBoneDataPredictor = null;

            fullBodyBoneData = null;
			if(fullBodyBonePredictors.TryGetValue(playerId, out fullBodyBoneDataPredictor) && fullBodyBoneDataPredictor != null) {
				fullBodyBoneData = fullBodyBoneDataPredictor.GetData();
				return true;
			}

			// Failed
			return false;
		}

		/// <summary>
		/// Builds the outgoing dictionary. The same cached instance is returned on every call, so a
		/// caller must finish with it before the next call. Every entry is conditional, so the
		/// result can be empty, for example with no self avatar and no known elbow positions.
		/// </summary>
		public override Dictionary<MultiplayerAvatarCustomDataKey, object> GetLocalPlayerCustomSyncData() {
			// Clearing first is required because the dictionary is reused and Add throws on a key
			// left from the previous call; after this, each key is added at most once per call.
			customDatas.Clear();

			// Send local player elbow position
			VRMeetingAvatar selfAvatar = VRMeetingAvatarManager.instance.SelfAvatar;
			// The right elbow is sent whenever its position is known and the app is not in non-VR
			// mode.
			if(VRMeetingAvatarManager.instance.PlayerRightElbowPosition != null && !VRSystem.instance.IsNonVRMode) {
				Vector3 elbowPosition = VRMeetingAvatarManager.instance.PlayerRightElbowPosition.Value;
				customDatas.Add(
					MultiplayerAvatarCustomDataKey.RightElbow, 
					elbowPosition
				);
			}
			// The left elbow is also gated on 6DoF controller tracking, so with any other tracking
			// method only RightElbow can be sent.
			if(VRMeetingDataManager.instance.UsersData.Me.ControllerTrackingMethod == VRMeeting.Users.UserDeviceTrackingMethod._6DoFControllerTracking) {
				if(VRMeetingAvatarManager.instance.PlayerLeftElbowPosition != null && !VRSystem.instance.IsNonVRMode) {
					Vector3 elbowPosition = VRMeetingAvatarManager.instance.PlayerLeftElbowPosition.Value;
					customDatas.Add(
						MultiplayerAvatarCustomDataKey.LeftElbow, 
						elbowPosition
					);
				}
			}

			// Send local player avatar controlWayWasd flag
			if(selfAvatar != null) {
				// The four flag entries need only selfAvatar and are sent on every call, not just
				// on change; the receiver overwrites its stored flag each time.
				customDatas.Add(
					MultiplayerAvatarCustomDataKey.ControlWayWasd, 
					selfAvatar.avatarController.IsControlWayWASD
				);
			}

			// Send local player avatar forcedIdle flag
			if(selfAvatar != null) {
				customDatas.Add(
					MultiplayerAvatarCustomDataKey.ForcedIdle, 
					selfAvatar.avatarController.IsForceToIdle
				);
			}

			// Send local player avatar forcedLeftHandIdle flag
			if(selfAvatar != null) {
				customDatas.Add(
					MultiplayerAvatarCustomDataKey.ForcedLeftHandIdle, 
					selfAvatar.avatarController.IsForceLeftHandToIdle
				);
			}

			// Send local player avatar forcedRightHandIdle flag
			if(selfAvatar != null) {
				customDatas.Add(
					MultiplayerAvatarCustomDataKey.ForcedRightHandIdle, 
					selfAvatar.avatarController.IsForceRightHandToIdle
				);
			}

			// Send local player facial-related data
			if(selfAvatar != null) {
				// localPlayerFacialData is created by whichever branch needs it first, so it is
				// sent only when eye tracking or lip sync uses one of the listed types. Example:
				// EyeTrackingType EyeGaze with a lip sync type outside the three listed yields an
				// object with both gaze directions and eye weightings, lip weightings left at
				// their default, plus a HeadLocalRotation entry.
				AvatarFacialData localPlayerFacialData = null;
				VRAvatar.VRAvatarController avatarControllerRef = selfAvatar.avatarController;
				if(avatarControllerRef.EyeTrackingType == VRAvatar.EyeTrackingType.EyeGaze || 
					avatarControllerRef.EyeTrackingType == VRAvatar.EyeTrackingType.BlendShapes || 
					avatarControllerRef.EyeTrackingType == VRAvatar.EyeTrackingType.EyeGazeAndBlendShapes) {
					if(localPlayerFacialData == null) {
						localPlayerFacialData = new AvatarFacialData();
					}
					localPlayerFacialData.leftEyeGazeDirection = avatarControllerRef.LeftEyeGazeDirection;
					localPlayerFacialData.rightEyeGazeDirection = avatarControllerRef.RightEyeGazeDirection;
					localPlayerFacialData.eyeWeightings = avatarControllerRef.EyeWeightings;

					// Head local rotation is added only inside this branch, so it is sent only
					// while one of the three eye tracking types is active.
					customDatas.Add(
						MultiplayerAvatarCustomDataKey.HeadLocalRotation, 
						selfAvatar.avatarController.HeadLocalRotation
					);
				}
				if(avatarControllerRef.LipSyncType == VRAvatar.LipSyncType.BlendShapesWithVisemeBlending || 
					avatarControllerRef.LipSyncType == VRAvatar.LipSyncType.BlendShapesWithoutVisemeBlending || 
					avatarControllerRef.LipSyncType == VRAvatar.LipSyncType.AmplitudeAndBlendShapes) {
					if(localPlayerFacialData == null) {
						localPlayerFacialData = new AvatarFacialData();
					}
					localPlayerFacialData.lipWeightings = avatarControllerRef.LipWeightings;
				}
				// Send to others
				if(localPlayerFacialData != null) {
					// Facial data goes under the Generic key, and SetOtherPlayerCustomSyncData
					// casts that key's value back to AvatarFacialData, so Generic must not carry
					// any other type.
					customDatas.Add(
						MultiplayerAvatarCustomDataKey.Generic, 
						localPlayerFacialData
					);
				}
			}

			// Send local player left hand pose
			if(selfAvatar != null && selfAvatar.HandPoseTracker.LeftHandPoseData != null) {
				// Each hand pose is sent only when the tracker currently holds data for that hand.
				customDatas.Add(
					MultiplayerAvatarCustomDataKey.LeftHandPose, 
					selfAvatar.HandPoseTracker.LeftHandPoseData
				);
			}

			// Send local player right hand pose
			if(selfAvatar != null && selfAvatar.HandPoseTracker.RightHandPoseData != null) {
				customDatas.Add(
					MultiplayerAvatarCustomDataKey.RightHandPose, 
					selfAvatar.HandPoseTracker.RightHandPoseData
				);
			}

			// Send local player full-body bone data
			if(selfAvatar != null && selfAvatar.avatarController.BoneTransformDatas != null) {
				// The bone transforms are wrapped in a new AvatarFullBodyBoneData on each call, so
				// no wrapper object from an earlier call is reused.
				AvatarFullBodyBoneData fullBodyBoneData = new AvatarFullBodyBoneData(selfAvatar.avatarController.BoneTransformDatas);
				customDatas.Add(
					MultiplayerAvatarCustomDataKey.FullBodyBone, 
					fullBodyBoneData
				);
			}

			// Done
			return customDatas;
		}

		/// <summary>
		/// Routes one remote player's incoming dictionary to that player's predictors and flags.
		/// Data for a player not in elbowsPredictors is dropped, which covers sync data that
		/// arrives before the join event. The other predictor dictionaries are read with the
		/// indexer, which throws KeyNotFoundException for a missing key, so every predictor must be
		/// registered together with the elbow predictor. Keys not handled below are ignored.
		/// </summary>
		public override void SetOtherPlayerCustomSyncData(string playerId, Dictionary<MultiplayerAvatarCustomDataKey, object> customData) {
			
			// Check if contains other player(avoid recentlly joined player's data arrives before player joined event apply)
			if(elbowsPredictors.ContainsKey(playerId)) {

				// Apply custom data to other player 
				foreach(var data in customData) {
					
					// Set other player's right elbow position
					if(data.Key == MultiplayerAvatarCustomDataKey.RightElbow) {
						// Each value is cast to the type the sender stored under that key, and a
						// mismatched type throws InvalidCastException. The branches are separate
						// ifs, but each key appears once per dictionary, so at most one branch
						// matches per entry.
						elbowsPredictors[playerId].SetRightElbowPosition((Vector3)data.Value);
					}

					// Set other player's left elbow position
					if(data.Key == MultiplayerAvatarCustomDataKey.LeftElbow) {
						elbowsPredictors[playerId].SetLeftElbowPosition((Vector3)data.Value);
					}

					// Set other player's generic facial-related data
					if(data.Key == MultiplayerAvatarCustomDataKey.Generic) {
						// All four facial fields are forwarded, including ones the sender left at
						// their defaults because that tracking type was inactive.
						facialPredictors[playerId].SetLeftEyeGazeDirection(((AvatarFacialData)data.Value).leftEyeGazeDirection);
						facialPredictors[playerId].SetRightEyeGazeDirection(((AvatarFacialData)data.Value).rightEyeGazeDirection);
						facialPredictors[playerId].SetEyeFacial(((AvatarFacialData)data.Value).eyeWeightings);
						facialPredictors[playerId].SetLipFacial(((AvatarFacialData)data.Value).lipWeightings);
					}

					// Set other player's head local rotation
					if(data.Key == MultiplayerAvatarCustomDataKey.HeadLocalRotation) {
						headLocalRotationPredictors[playerId].SetRotation((Quaternion)data.Value);
					}

					// Set other player's left hand pose
					if(data.Key == MultiplayerAvatarCustomDataKey.LeftHandPose) {
						handPosePredictors[playerId].SetLeftHandPoseData(((AvatarHandPoseData)data.Value));
					}

					// Set other player's right hand pose
					if(data.Key == MultiplayerAvatarCustomDataKey.RightHandPose) {
						handPosePredictors[playerId].SetRightHandPoseData(((AvatarHandPoseData)data.Value));
					}

					// Set other player's control way WASD flag
					if(data.Key == MultiplayerAvatarCustomDataKey.ControlWayWasd) {
						// The flags are written with the indexer, which adds an entry when none
						// exists, so a flag can appear for a player whose flag Register method was
						// never called.
						controlWayWasdFlags[playerId] = (bool)data.Value;
					}

					// Set other player's forced idle flag
					if(data.Key == MultiplayerAvatarCustomDataKey.ForcedIdle) {
						forcedToIdleFlags[playerId] = (bool)data.Value;
					}

					// Set other player's forced left hand idle flag
					if(data.Key == MultiplayerAvatarCustomDataKey.ForcedLeftHandIdle) {
						forcedLeftHandToIdleFlags[playerId] = (bool)data.Value;
					}

					// Set other player's forced right hand idle flag
					if(data.Key == MultiplayerAvatarCustomDataKey.ForcedRightHandIdle) {
						forcedRightHandToIdleFlags[playerId] = (bool)data.Value;
					}

					// Set other player's full-body bone data
					if(data.Key == MultiplayerAvatarCustomDataKey.FullBodyBone) {
						fullBodyBonePredictors[playerId].SetData((AvatarFullBodyBoneData)data.Value);
					}
				}
			}
		}

		/// <summary>
		/// Each Register method is idempotent. A known id logs and returns without touching the
		/// existing value, so registering again never resets state; new flags start false.
		/// </summary>
		private void RegisterOtherPlayersControlWayWasdFlag(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersControlWayWasdFlag] Register control way WASD flag of player " + playerId);

			// Check if there is already an entry with the same player id
			if(controlWayWasdFlags.ContainsKey(playerId)) {
				Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersControlWayWasdFlag] Already registered.");
				return;
			}

			// Add
			controlWayWasdFlags.Add(playerId, false);
		}
		/// <summary>
		/// Each Unregister method does nothing for an unknown id, so a leave event for a player who
		/// never joined is harmless.
		/// </summary>
		private void UnregisterOtherPlayersControlWayWasdFlag(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][UnregisterOtherPlayersControlWayWasdFlag] Unregister control way WASD flag of player " + playerId);

			// Remove if found in list
			if(controlWayWasdFlags.ContainsKey(playerId)) {
				controlWayWasdFlags.Remove(playerId);
			}
		}
		private void RegisterOtherPlayersForceToIdleFlag(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersForceToIdleFlag] Register forced to idle flag of player " + playerId);

			// Check if there is already an entry with the same player id
			if(forcedToIdleFlags.ContainsKey(playerId)) {
				Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersForceToIdleFlag] Already registered.");
				return;
			}

			// Add
			forcedToIdleFlags.Add(playerId, false);
		}
		private void UnregisterOtherPlayersForceToIdleFlag(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][UnregisterOtherPlayersForceToIdleFlag] Unregister forced to idle flag of player " + playerId);

			// Remove if found in list
			if(forcedToIdleFlags.ContainsKey(playerId)) {
				forcedToIdleFlags.Remove(playerId);
			}
		}
		private void RegisterOtherPlayersForceLeftHandToIdleFlag(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersForceLeftHandToIdleFlag] Register forced LeftHand to idle flag of player " + playerId);

			// Check if there is already an entry with the same player id
			if(forcedLeftHandToIdleFlags.ContainsKey(playerId)) {
				Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersForceLeftHandToIdleFlag] Already registered.");
				return;
			}

			// Add
			forcedLeftHandToIdleFlags.Add(playerId, false);
		}
		private void UnregisterOtherPlayersForceLeftHandToIdleFlag(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][UnregisterOtherPlayersForceLeftHandToIdleFlag] Unregister forced LeftHand to idle flag of player " + playerId);

			// Remove if found in list
			if(forcedLeftHandToIdleFlags.ContainsKey(playerId)) {
				forcedLeftHandToIdleFlags.Remove(playerId);
			}
		}
		private void RegisterOtherPlayersForceRightHandToIdleFlag(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersForceRightHandToIdleFlag] Register forced RightHand to idle flag of player " + playerId);

			// Check if there is already an entry with the same player id
			if(forcedRightHandToIdleFlags.ContainsKey(playerId)) {
				Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersForceRightHandToIdleFlag] Already registered.");
				return;
			}

			// Add
			forcedRightHandToIdleFlags.Add(playerId, false);
		}
		private void UnregisterOtherPlayersForceRightHandToIdleFlag(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][UnregisterOtherPlayersForceRightHandToIdleFlag] Unregister forced RightHand to idle flag of player " + playerId);

			// Remove if found in list
			if(forcedRightHandToIdleFlags.ContainsKey(playerId)) {
				forcedRightHandToIdleFlags.Remove(playerId);
			}
		}

		/// <summary>
		/// A fresh predictor is created for each player, so once an id has been unregistered or
		/// cleared, nothing carries over when it registers again.
		/// </summary>
		private void RegisterOtherPlayersElbowPredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersElbowPredictor] Register elbow predictors of player " + playerId);

			// Check if there is already an entry with the same player id
			if(elbowsPredictors.ContainsKey(playerId)) {
				Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersElbowPredictor] Already registered.");
				return;
			}

			// Add
			VRMeetingMultiplayerElbowPredictor t = new VRMeetingMultiplayerElbowPredictor();
			elbowsPredictors.Add(playerId, t);
		}
		private void RegisterOtherPlayersFacialPredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersFacialPredictor] Register facial predictors of player " + playerId);

			// Check if there is already an entry with the same player id
			if(facialPredictors.ContainsKey(playerId)) {
				Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersFacialPredictor] Already registered.");
				return;
			}

			// Add
			VRMeetingMultiplayerFacialPredictor t = new VRMeetingMultiplayerFacialPredictor();
			facialPredictors.Add(playerId, t);
		}
		private void RegisterOtherPlayersHandPosePredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersHandPosePredictor] Register hand pose predictor of player " + playerId);

			// Check if there is already an entry with the same player id
			if(handPosePredictors.ContainsKey(playerId)) {
				Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersHandPosePredictor] Already registered.");
				return;
			}

			// Add
			VRMeetingMultiplayerHandPosePredictor t = new VRMeetingMultiplayerHandPosePredictor();
			handPosePredictors.Add(playerId, t);
		}
		private void RegisterOtherPlayersFullBodyBonePredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersFullBodyBonePredictor] Register full-body bone predictors of player " + playerId);

			// Check if there is already an entry with the same player id
			if(fullBodyBonePredictors.ContainsKey(playerId)) {
				Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersFullBodyBonePredictor] Already registered.");
				return;
			}

			// Add
			VRMeetingMultiplayerFullBodyBonePredictor t = new VRMeetingMultiplayerFullBodyBonePredictor();
			fullBodyBonePredictors.Add(playerId, t);
		}
		private void RegisterOtherPlayersHeadLocalRotationPredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersHeadLocalRotationPredictor] Register head local rotation predictors of player " + playerId);

			// Check if there is already an entry with the same player id
			if(headLocalRotationPredictors.ContainsKey(playerId)) {
				Debug.Log("[VRMeetingMultiplayerAvatarManager][RegisterOtherPlayersHeadLocalRotationPredictor] Already registered.");
				return;
			}

			// Add
			SimpleRotationPrediction t = new SimpleRotationPrediction();
			headLocalRotationPredictors.Add(playerId, t);
		}

		private void UnregisterOtherPlayersElbowPredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][UnregisterOtherPlayersElbowPredictor] Unregister elbow predictors of player " + playerId);

			// Remove if found in list
			if(elbowsPredictors.ContainsKey(playerId)) {
				elbowsPredictors.Remove(playerId);
			}
		}
		private void UnregisterOtherPlayersFacialPredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][UnregisterOtherPlayersFacialPredictor] Unregister facial predictors of player " + playerId);

			// Remove if found in list
			if(facialPredictors.ContainsKey(playerId)) {
				facialPredictors.Remove(playerId);
			}
		}
		private void UnregisterOtherPlayersHandPosePredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][UnregisterOtherPlayersHandPosePredictor] Unregister hand pose predictor of player " + playerId);

			// Remove if found in list
			if(handPosePredictors.ContainsKey(playerId)) {
				handPosePredictors.Remove(playerId);
			}
		}
		private void UnregisterOtherPlayersFullBodyBonePredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][UnregisterOtherPlayersFullBodyBonePredictor] Unregister full-body bone predictors of player " + playerId);

			// Remove if found in list
			if(fullBodyBonePredictors.ContainsKey(playerId)) {
				fullBodyBonePredictors.Remove(playerId);
			}
		}
		private void UnregisterOtherPlayersHeadLocalRotationPredictor(string playerId) {
			Debug.Log("[VRMeetingMultiplayerAvatarManager][UnregisterOtherPlayersHeadLocalRotationPredictor] Unregister head local rotation predictors of player " + playerId);

			// Remove if found in list
			if(headLocalRotationPredictors.ContainsKey(playerId)) {
				headLocalRotationPredictors.Remove(playerId);
			}
		}



		/// <summary>
		/// The Clear methods empty a whole dictionary at once and are used by the room-leave and
		/// disconnect handlers; per-player removal goes through the Unregister methods.
		/// </summary>
		private void ClearAllOtherPlayersControlWayWasd() {
			controlWayWasdFlags.Clear();
		}
		private void ClearAllOtherPlayersForcedToIdleFlag() {
			forcedToIdleFlags.Clear();
		}
		private void ClearAllOtherPlayersForcedLeftHandToIdleFlag() {
			forcedLeftHandToIdleFlags.Clear();
		}
		private void ClearAllOtherPlayersForcedRightHandToIdleFlag() {
			forcedRightHandToIdleFlags.Clear();
		}
		private void ClearAllOtherPlayersElbowPredictor() {
			elbowsPredictors.Clear();
		}
		private void ClearAllOtherPlayersFacialPredictor() {
			facialPredictors.Clear();
		}
		private void ClearAllOtherPlayersHandPosePredictor() {
			handPosePredictors.Clear();
		}
		private void ClearAllOtherPlayersFullBodyBonePredictor() {
			fullBodyBonePredictors.Clear();
		}
		private void ClearAllOtherPlayersHeadLocalRotationPredictor() {
			headLocalRotationPredictors.Clear();
		}



		/// <summary>
		/// Override of the base method that lets remote hand transforms come from hand pose data.
		/// When a hand's pose data exists, its ray position and rotation replace lHandData or
		/// rHandData; otherwise the value passed in is left unchanged. rigData and headData are
		/// never modified. The otherPlayerLeftHandData and otherPlayerRightHandData objects are
		/// written and handed out by reference, so each call overwrites what an earlier call
		/// returned.
		/// </summary>
		protected override void GetOtherPlayerCustomSyncData(string playerId, ref TransformData rigData, ref TransformData headData, ref TransformData lHandData, ref TransformData rHandData) {
			VRMeetingMultiplayerHandPosePredictor handPosePredictorRef = null;
			// With no hand pose predictor for the id, neither hand is touched.
			if(handPosePredictors.TryGetValue(playerId, out handPosePredictorRef) && handPosePredictorRef != null) {
				AvatarHandPoseData leftHandPoseData = handPosePredictorRef.GetLeftHandPoseData();
				if(leftHandPoseData != null) {
					otherPlayerLeftHandData.position = leftHandPoseData.handRayPosition;
					otherPlayerLeftHandData.rotation = leftHandPoseData.handRayRotation;
					lHandData = otherPlayerLeftHandData;
				}
				AvatarHandPoseData rightHandPoseData = handPosePredictorRef.GetRightHandPoseData();
				if(rightHandPoseData != null) {
					otherPlayerRightHandData.position = rightHandPoseData.handRayPosition;
					otherPlayerRightHandData.rotation = rightHandPoseData.handRayRotation;
					rHandData = otherPlayerRightHandData;
				}

				return;
			}
		}
	}
}
