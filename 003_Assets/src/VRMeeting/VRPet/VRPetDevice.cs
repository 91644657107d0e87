/*
 * Spawns one pet the first time a room is joined and connects it to the local avatar, the dressing
 * room and a throwable ball. It listens to EventBus events from OnEnable until OnDisable. The
 * local avatar's creation and destruction point playerHook at that avatar or release it. Entering
 * the dressing room puts the pet to sleep, and leaving it makes the pet wander again. Only the
 * room owner's instance drives fetching: it reacts to ball drags directly, while other players
 * send a change-owner message and let owner-side events retarget the hook.
 */
using CommonComponent;
using MalbersAnimations.Scriptables;
using System;
using UnityEngine;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.VRPet;
using VRMeeting.Multiplayer;
using VRMeeting.NewLobby.Events;
using VRMeeting.VFX;

namespace VRMeeting.VRPet
{
    public class VRPetDevice : MonoBehaviour
    {
        private static readonly string TAG = nameof(VRPetDevice);
        
        [SerializeField] private GameObject petPrefab;
        [SerializeField] private Transform petSpawnTransform;
        [SerializeField] private TransformHook playerHook;
        [SerializeField] private Transform target;
        [SerializeField] private VRPetBall petBall;

        /// <summary>
        /// Set once when the pet is spawned. It is true only in a personal office whose creator is
        /// the signed-in account.
        /// </summary>
        private bool isRoomOwner = false;
        /// <summary>
        /// Null until the first PlayerJoinedRoomEvent, so every handler checks it before use.
        /// </summary>
        private MalbersPetController petController;

        private void OnEnable()
        {
            // Each subscription is removed again in OnDisable with the same handler, so disabled
            // instances receive no events.
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            EventBus.StartListeningEvent<DestroyAvatarEvent>(OnDestroyAvatarEvent);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<EnterDressingRoomEvent>(OnEnterDressingRoomEvent);
            EventBus.StartListeningEvent<ExitDressingRoomEvent>(OnExitDressingRoomEvent);
            EventBus.StartListeningEvent<VRPetChangeBallOwnerEvent>(OnChangeBallOwnerEvent);

            if (petBall != null)
            {
                petBall.StartDraggingCallback += OnStartDraggingCallback;
                petBall.StopDraggingCallback += OnStopDraggingCallback;
                petBall.RespawnCallback += OnRespawnCallback;
            }
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            EventBus.StopListeningEvent<DestroyAvatarEvent>(OnDestroyAvatarEvent);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<EnterDressingRoomEvent>(OnEnterDressingRoomEvent);
            EventBus.StopListeningEvent<ExitDressingRoomEvent>(OnExitDressingRoomEvent);
            EventBus.StopListeningEvent<VRPetChangeBallOwnerEvent>(OnChangeBallOwnerEvent);
            
            if (petBall != null)
            {
                petBall.StartDraggingCallback -= OnStartDraggingCallback;
                petBall.StopDraggingCallback -= OnStopDraggingCallback;
                petBall.RespawnCallback -= OnRespawnCallback;
            }
        }

        public void ArrivedAtWanderLocation()
        {
            if (petController == null || petController.IsFetching)
            {
                return;
            }
            
            Debug.Log($"[{TAG}::ArrivedAtWanderLocation]");

            // The int overload excludes the upper bound, so the roll is 1 to 10: 1 means sleep
            // (10%), 2 to 4 means sit (30%), and 5 to 10 does nothing (60%).
            int randomAction = UnityEngine.Random.Range(1, 11);
            if (randomAction == 1)
            {
                petController.Sleep(true);
            }
            else if (randomAction == 2 || randomAction == 3 || randomAction == 4)
            {
                petController.Sit();
            }
        }

        private void OnCreateAvatarEvent(CreateAvatarEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnCreateAvatarEvent] isLocal: {inEvent.isLocal}");
            // Only the local player's avatar moves the hook.
            if (!inEvent.isLocal)
            {
                return;
            }

            if (playerHook != null)
            {
                playerHook.Reference = inEvent.avatar.transform;
                playerHook.gameObject.SetActive(true);
            }
        }

        private void OnDestroyAvatarEvent(DestroyAvatarEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnDestroyAvatarEvent] isLocal: {inEvent.isLocal}");
            if (!inEvent.isLocal)
            {
                return;
            }

            if (playerHook != null)
            {
                // Points the hook back at itself and hides it, so it keeps no reference to the
                // destroyed avatar.
                playerHook.Reference = playerHook.gameObject.transform;
                playerHook.gameObject.SetActive(false);
            }
        }

        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnPlayerJoinedRoom]");
            // Guards the spawn so later joins reuse the existing pet instead of creating another.
            if (petController == null)
            {
                string roomCreator = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator;
                isRoomOwner = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && SocialManager.instance.IsSignInAccount(roomCreator);

                GameObject newPet = Instantiate(petPrefab, petSpawnTransform.position, petSpawnTransform.rotation);
                petController = newPet.GetComponent<MalbersPetController>();
                // The pet and the ball both receive the same owner flag, so they agree on which
                // side controls fetching.
                petController.Initialize(target, isRoomOwner);

                if (petBall != null)
                {
                    petBall.Initialize(isRoomOwner);
                }
            }
        }

        private void OnEnterDressingRoomEvent(EnterDressingRoomEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnEnterDressingRoomEvent]");
            if (petController != null)
            {
                // Any fetch in progress is cancelled before the pet is put to sleep.
                if (petController.IsFetching)
                {
                    petController.StopFetching();
                }
                petController.Sleep(false);
            }
        }

        private void OnExitDressingRoomEvent(ExitDressingRoomEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnExitDressingRoomEvent]");
            if (petController != null)
            {
                petController.Wander();
            }
        }

        private void OnChangeBallOwnerEvent(VRPetChangeBallOwnerEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnChangeBallOwnerEvent] isRoomOwner: {isRoomOwner} ownerId: {inEvent.ownerId}");
            // Only the room owner's instance reacts; on other clients the event is ignored.
            if (!isRoomOwner)
            {
                return;
            }

            if (playerHook != null)
            {
                VRMeetingAvatar ballOwner;
                // An id found among the other players means someone else now holds the ball, and
                // the pet goes for it unless it is already fetching. Any other id is treated as
                // the local player.
                if (VRMeetingAvatarManager.instance.OtherPlayersAvatars.ContainsKey(inEvent.ownerId))
                {
                    ballOwner = VRMeetingAvatarManager.instance.OtherPlayersAvatars[inEvent.ownerId];
                    if (petController != null && !petController.IsFetching)
                    {
                        petController.PickBall();
                    }
                }
                else
                {
                    ballOwner = VRMeetingAvatarManager.instance.SelfAvatar;
                }

                // Retargets the hook to the ball holder's avatar and refreshes it at once.
                playerHook.Reference = ballOwner.avatarObj.transform;
                playerHook.UpdateHook();
            }

            if (petBall != null)
            {
                petBall.SyncStartDragging();
            }
        }

        private void OnStartDraggingCallback()
        {
            // The owner makes the pet pick the ball directly. Other players only send a
            // change-owner message through the multiplayer manager.
            if (isRoomOwner)
            {
                if (petController != null)
                {
                    petController.PickBall();
                }
            }
            else
            {
                VRMeetingMultiplayerManager.instance.SendVRPetChangeBallOwnerMessage();
            }
        }

        private void OnStopDraggingCallback()
        {
        }

        private void OnRespawnCallback()
        {
            // A respawned ball cancels any fetch that is under way.
            if (petController != null && petController.IsFetching)
            {
                petController.StopFetching();
            }
        }
    }
}
