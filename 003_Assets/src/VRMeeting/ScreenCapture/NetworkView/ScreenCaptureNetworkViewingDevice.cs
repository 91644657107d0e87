/*
 * Mirrors screen-capture devices between players in a multiplayer room. Local capture events from
 * the event bus update one shared ScreenCaptureStatus, and most handlers pass the whole status to
 * the multiplayer manager at once. Transform changes are instead polled and sent at most about
 * every 0.3 seconds. Status messages from other players spawn, update or remove one
 * ScreenCaptureNetworkViewController per sender ID, kept in a dictionary, while room join, rejoin
 * and leave events clear, resend or remove entries. Subscriptions exist only while the component
 * is enabled, and every send is skipped when no multiplayer manager instance exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using UniRx;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Multiplayer;

namespace VRMeeting.ScreenCapture.NetworkView
{
    public class ScreenCaptureNetworkViewingDevice : MonoBehaviour
    {
        /// <summary>
        /// Maps a sender's user ID to the view spawned for it. It holds at most one view per user,
        /// and an entry is removed together with its GameObject.
        /// </summary>
        Dictionary<string, ScreenCaptureNetworkViewController> networkObjectDictionary =
            new Dictionary<string, ScreenCaptureNetworkViewController>();

        /// <summary>
        /// The single status of the local device. Each handler changes some fields and sends the
        /// whole object, so fields an event does not touch keep their last values.
        /// </summary>
        ScreenCaptureStatus localStatus = new ScreenCaptureStatus();

        GameObject networkPrefab => VRMeetingPrefabManager.instance.ToolPrefabsCategory.screenCaptureNetworkPrefab;
        VRMeetingMultiplayerManager MultiplayerMgr => VRMeetingMultiplayerManager.instance;

        void Start()
        {
            NotifyNetworkViewToUpdatePositionAndRotation();
        }

        void NotifyNetworkViewToUpdatePositionAndRotation()
        {
            // Both streams poll the status every frame. CombineLatest emits once both have a value
            // and again on either change. Sample forwards only the latest pair per 0.3-second
            // window, so a fast drag yields at most about three sends per second and a still
            // device yields none.
            var position = localStatus.ObserveEveryValueChanged(x => x.Position);
            var rotation = localStatus.ObserveEveryValueChanged(x => x.Rotation);

            position.CombineLatest(rotation, (pos, rot) => (pos, rot))
                .Sample(TimeSpan.FromSeconds(0.3f))
                .Subscribe(_ =>
                {
                    if (MultiplayerMgr != null)
                    {
                        // Sends the whole status, not just the pair, so the message also carries
                        // the current IsSpawned, mode and countdown.
                        MultiplayerMgr.SendTriggerScreenCaptureMessage(localStatus);
                    }
                })
                .AddTo(this);
        }

        void OnEnable()
        {
            EventBus.StartListeningEvent<ScreenCaptureObjectSpawnEvent>(OnScreenCaptureObjectSpawn);
            EventBus.StartListeningEvent<ScreenCaptureObjectDestroyEvent>(OnScreenCaptureObjectDestroy);
            EventBus.StartListeningEvent<ScreenCaptureUpdateTrasnformEvent>(OnScreenCaptureTrasnformUpdated);
            EventBus.StartListeningEvent<ChangeScreenCaptureModeEvent>(OnScreenCaptureModeChanged);
            EventBus.StartListeningEvent<ScreenCaptureCountEvent>(OnScreenCaptureCount);
            EventBus.StartListeningEvent<ScreenCaptureEvent>(OnScreenCaptured);

            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeaveRoom);
            EventBus.StartListeningEvent<VRMeetingMultiplayerTriggerScreenCaptureEvent>(
                OnOtherPlayerTriggerNetworkScreenCaptureEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerEnableScreenCaptureEvent>(
                OnOtherPlayerEnableScreenCaptureEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<ScreenCaptureObjectSpawnEvent>(OnScreenCaptureObjectSpawn);
            EventBus.StopListeningEvent<ScreenCaptureObjectDestroyEvent>(OnScreenCaptureObjectDestroy);
            EventBus.StopListeningEvent<ScreenCaptureUpdateTrasnformEvent>(OnScreenCaptureTrasnformUpdated);
            EventBus.StopListeningEvent<ChangeScreenCaptureModeEvent>(OnScreenCaptureModeChanged);
            EventBus.StopListeningEvent<ScreenCaptureCountEvent>(OnScreenCaptureCount);
            EventBus.StopListeningEvent<ScreenCaptureEvent>(OnScreenCaptured);

            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeaveRoom);
            EventBus.StopListeningEvent<VRMeetingMultiplayerTriggerScreenCaptureEvent>(
                OnOtherPlayerTriggerNetworkScreenCaptureEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerEnableScreenCaptureEvent>(
                OnOtherPlayerEnableScreenCaptureEvent);
        }

        void OnScreenCaptureObjectSpawn(ScreenCaptureObjectSpawnEvent spawnEvent)
        {
            Debug.LogFormat(
                "[ScreenCaptureNetworkViewingDevice::OnScreenCaptureObjectSpawn] position:{0} rotation:{1}",
                spawnEvent.position, spawnEvent.rotation);

            // The big-flash flag is cleared so a spawn message never asks other players for a big
            // flash.
            localStatus.IsSpawned = true;
            localStatus.IsSelfieMode = spawnEvent.isSelfieMode;
            localStatus.Position = spawnEvent.position;
            localStatus.Rotation = spawnEvent.rotation;
            localStatus.IsBigFlashTriggerd = false;

            if (MultiplayerMgr != null)
            {
                MultiplayerMgr.SendTriggerScreenCaptureMessage(localStatus);
            }
        }

        void OnScreenCaptureObjectDestroy(ScreenCaptureObjectDestroyEvent destroyEvent)
        {
            Debug.Log("[ScreenCaptureNetworkViewingDevice::OnScreenCaptureObjectDestroy]");
            // Only IsSpawned changes; a receiver handling this in
            // OnOtherPlayerTriggerNetworkScreenCaptureEvent removes the sender's view.
            localStatus.IsSpawned = false;

            if (MultiplayerMgr != null)
            {
                MultiplayerMgr.SendTriggerScreenCaptureMessage(localStatus);
            }
        }

        /// <summary>
        /// Only stores the transform; the sampled stream set up in Start does the sending, so
        /// per-frame moves do not each produce a message.
        /// </summary>
        void OnScreenCaptureTrasnformUpdated(ScreenCaptureUpdateTrasnformEvent theEvent)
        {
            localStatus.Position = theEvent.position;
            localStatus.Rotation = theEvent.rotation;
        }

        void OnScreenCaptureModeChanged(ChangeScreenCaptureModeEvent theEvent)
        {
            Debug.LogFormat("[ScreenCaptureNetworkViewingDevice::OnScreenCaptureModeChanged] Mode: {0}",
                theEvent.captureMode);
            localStatus.IsSelfieMode = theEvent.captureMode == ScreenCaptureMode.SelfieMode;

            if (MultiplayerMgr != null)
            {
                MultiplayerMgr.SendTriggerScreenCaptureMessage(localStatus);
            }
        }

        void OnScreenCaptureCount(ScreenCaptureCountEvent theEvent)
        {
            Debug.LogFormat("[ScreenCaptureNetworkViewingDevice::OnScreenCaptureCount] Number: {0}",
                theEvent.currentNumber);
            localStatus.CountdownNumber = theEvent.currentNumber;

            if (MultiplayerMgr != null)
            {
                MultiplayerMgr.SendTriggerScreenCaptureMessage(localStatus);
            }
        }

        void OnScreenCaptured(ScreenCaptureEvent theEvent)
        {
            Debug.LogFormat("[ScreenCaptureNetworkViewingDevice::OnScreenCaptured] Make big flash");
            // The flag is true only for this one send and is cleared right after. Later sends of
            // the same status carry false, so the big flash plays once per capture on receiving
            // views.
            localStatus.IsBigFlashTriggerd = true;

            if (MultiplayerMgr != null)
            {
                MultiplayerMgr.SendTriggerScreenCaptureMessage(localStatus);
            }

            localStatus.IsBigFlashTriggerd = false;
        }

        void OnPlayerJoinedRoom(PlayerJoinedRoomEvent selfJoinedRoomEvent)
        {
            Debug.LogFormat("[ScreenCaptureNetworkViewingDevice::OnPlayerJoinedRoom] users qty: {0}", selfJoinedRoomEvent.usersId.Length);
            // Views from a previous room are dropped, and the own status is announced only if a
            // device is currently spawned.
            ClearAllNetworkObjects();
            if (localStatus.IsSpawned && MultiplayerMgr != null)
            {
                MultiplayerMgr.SendTriggerScreenCaptureMessage(localStatus);
            }
        }

        void OnPlayerReJoinedRoom(PlayerReJoinedRoomEvent rejoinedRoomEvent)
        {
            Debug.LogFormat("[ScreenCaptureNetworkViewingDevice::OnPlayerReJoinedRoom]");
            // Unlike the first join, this sends even when not spawned. A status with IsSpawned
            // false tells receivers to remove any view they still keep for this user.
            ClearAllNetworkObjects();
            if (MultiplayerMgr != null)
            {
                MultiplayerMgr.SendTriggerScreenCaptureMessage(localStatus);
            }
        }

        void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent joinedRoomEvent)
        {
            Debug.LogFormat("[ScreenCaptureNetworkViewingDevice::OnOtherPlayerJoinedRoom] user: {0}",
                joinedRoomEvent.userId);
            // Waits one second, then sends the current status only to the newcomer, addressed by
            // its user ID.
            Observable.Timer(TimeSpan.FromSeconds(1f))
                .Subscribe(_ =>
                {
                    if (MultiplayerMgr != null)
                    {
                        MultiplayerMgr.SendTriggerScreenCaptureMessage(localStatus, joinedRoomEvent.userId);
                    }
                });
        }

        void OnOtherPlayerLeaveRoom(OtherPlayerLeftRoomEvent leftRoomEvent)
        {
            Debug.LogFormat("[ScreenCaptureNetworkViewingDevice::OnOtherPlayerLeaveRoom] rmv user: {0}",
                leftRoomEvent.user.Profile.Id);
            RemoveTargetNetworkObject(leftRoomEvent.user.Profile.Id);
        }

        void OnOtherPlayerTriggerNetworkScreenCaptureEvent(VRMeetingMultiplayerTriggerScreenCaptureEvent networkEvent)
        {
            Debug.LogFormat(
                "[ScreenCaptureNetworkViewingDevice::OnOtherPlayerTriggerNetworkScreenCaptureEvent] user: {0}",
                networkEvent.senderPlayerId);
            // A status with IsSpawned false removes the sender's view; otherwise the view is
            // created or updated from the status.
            if (networkEvent.status.IsSpawned)
            {
                SpawnOrUpdateNetworkObject(networkEvent.senderPlayerId, networkEvent.status);
            }
            else
            {
                RemoveTargetNetworkObject(networkEvent.senderPlayerId);
            }
        }

        void SpawnOrUpdateNetworkObject(string userID, ScreenCaptureStatus status)
        {
            // Applies every field of the status to a view. UpdateCountingNumber sets a reactive
            // property, so a repeated count, such as 3 followed by 3, does not replay the small
            // flash. A big flash plays only when this message has the flag set.
            void UpdateStatus(ScreenCaptureNetworkViewController ctrlr)
            {
                ctrlr.SetPositionAndRotation(status.Position, status.Rotation);
                ctrlr.UpdateCountingNumber(status.CountdownNumber);
                if (status.IsBigFlashTriggerd)
                {
                    ctrlr.TriggerBigFlash();
                }

                if (status.IsSelfieMode)
                {
                    ctrlr.SetAsSelfieMode();
                }
                else
                {
                    ctrlr.SetAsNormalMode();
                }
            }

            if (!networkObjectDictionary.ContainsKey(userID))
            {
                // TargetUserID is set right after Instantiate, before the view's Start runs,
                // because Start loads the avatar snapshot for that ID. A count applied here before
                // Start is shown once Start binds the view's UI.
                var ctrlr = Instantiate(networkPrefab).GetComponent<ScreenCaptureNetworkViewController>();
                ctrlr.TargetUserID = userID;
                UpdateStatus(ctrlr);
                networkObjectDictionary.Add(userID, ctrlr);
                Debug.LogFormat(
                    "[ScreenCaptureNetworkViewingDevice::SpawnAndUpdateNetworkObject] spawn for the first time, usedID: {0}",
                    userID);
            }
            else
            {
                // The key is known to be present here; TryGetValue only guards the lookup.
                if (networkObjectDictionary.TryGetValue(userID, out var ctrlr))
                {
                    UpdateStatus(ctrlr);
                }
            }
        }

        void RemoveTargetNetworkObject(string userID)
        {
            // Unknown IDs are ignored, such as a player who leaves without having a spawned
            // device.
            if (!networkObjectDictionary.ContainsKey(userID))
            {
                return;
            }

            Destroy(networkObjectDictionary[userID].gameObject);
            networkObjectDictionary.Remove(userID);
            Debug.LogFormat(
                "[ScreenCaptureNetworkViewingDevice::DestroyNetworkObject] destroy network screen cap of user: {0}",
                userID);
        }

        void ClearAllNetworkObjects()
        {
            // Iterates a new list of the values, then clears the map. The null check uses Unity's
            // destroyed-object comparison, so views whose GameObject was already destroyed
            // elsewhere are skipped.
            var ctrlers = networkObjectDictionary.Values.ToList();
            ctrlers.ForEach(ctrlr =>
            {
                if (ctrlr != null)
                {
                    Destroy(ctrlr.gameObject);
                }
            });
            networkObjectDictionary.Clear();
        }

        void OnOtherPlayerEnableScreenCaptureEvent(
            VRMeetingMultiplayerEnableScreenCaptureEvent inEvent)
        {
            Debug.LogFormat(
                "[ScreenCaptureNetworkViewingDevice::OnOtherPlayerEnableScreenCaptureEvent] user: {0}",
                inEvent.senderPlayerId);
            // A message for a sender without a view is ignored, so enabling or disabling before
            // the first spawn message has no effect. Otherwise the view's GameObject is shown or
            // hidden but stays in the map.
            if (!networkObjectDictionary.ContainsKey(inEvent.senderPlayerId))
            {
                return;
            }

            if (!networkObjectDictionary.TryGetValue(inEvent.senderPlayerId, out var networkModel))
            {
                return;
            }

            networkModel.gameObject.SetActive(inEvent.isEnable);
        }
    }
}
