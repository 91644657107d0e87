/*
 * Holds the event handlers of the shared 3D model viewer, which the EventBus and the
 * request-control handler drive. OnDisable closes every shared model, unregisters the
 * request-control handler's events, and stops listening to the EventBus handlers listed there. The
 * other handlers keep shared state up to date: they show or hide entries in sharedModels by
 * display group, drop co-owners when a player leaves, and set per-hand tool flags and the host
 * share lock. Requests to play a model pass through several gates in order: the host lock, an
 * empty file id, an earlier cancel, then the waiting check. Only after all of these does a
 * download start, and opening a local file runs similar checks before it prepares and broadcasts
 * the model.
 */
using CommonComponent;

using UnityEngine;
using TriLibCore;


using VRMeeting.Events;

using VRMeeting.Gizmo3D;
using TriLibCore.General;
using VRMeeting.PlacedObjects;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Multiplayer;

using VRMeeting.Events.Multiplayer;
using VRMeeting.Users;
using VRMeeting.ScreenCaptures;
using VRMeeting.Events.UI;
using VRMeeting.Drawing3D;
using VRMeeting.Events.AvatarChat.Telemetry;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.ModelPlacing;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.WebRequest;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.SavedContents;

using VRMeeting.Events.Memory;
using System;

using Newtonsoft.Json;

using System.Linq;
using VRMeeting.RecordMemory;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        #region MonoBehaviour functions
        /// <summary>
        /// Shared models are closed while this instance is still subscribed, and the listeners are
        /// removed after that. Once each StopListeningEvent call has run, that event type no longer
        /// reaches this instance's handler.
        /// </summary>
        void OnDisable()
        {
            Debug.Log("[ModelViewingDevice][OnDisable] " + this.gameObject.GetInstanceID().ToString());
            CloseAllSharedModels();

            // A missing request-control handler is only logged as an error, not thrown, so the
            // EventBus unsubscriptions below still run.
            if (requestControlHandler != null)
            {
                requestControlHandler.UnListenEvents();
            }
            else
            {
                Debug.LogError("[ModelViewingDevice][OnDisable] requestControlHandler is null");
            }
            // Each call must pass the same event type and handler method that were used to
            // subscribe, or that subscription stays in place.
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoomEvent);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAskToRefresh3DModelDataEvent>(OnVRMeetingMultiplayerAskToRefresh3DModelDataEvent);

            EventBus.StopListeningEvent<VRMeeting.Events.UI.Open3DModelFileEvent>(On3DModelFileClicked);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlay3DModelEvent>(OnPlay3DModel);
            EventBus.StopListeningEvent<VRMeetingMultiplayerClose3DModelEvent>(OnBeingRequestedToCloseModel);

            EventBus.StopListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StopListeningEvent<ClearSelfSharedModelsEvent>(OnClearSelfSharedModels);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateClosed3DModelEvent>(OnUpdateClosed3DModel);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlayNew3DModelEvent>(OnVRMeetingMultiplayerPlayNew3DModelEvent);


            EventBus.StopListeningEvent<PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnabledOrDisabled);
            EventBus.StopListeningEvent<PDSDraw3DOptionMenuEnableEvent>(OnDraw3DOptionMenuEnabledOrDisabled);

            EventBus.StopListeningEvent<CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StopListeningEvent<DestroySelfLaserPenEvent>(OnDestroySelfLaserPenEvent);
            EventBus.StopListeningEvent<CreateLaserPenOptionMenuEvent>(OnCreateLaserPenOptionMenuEvent);
            EventBus.StopListeningEvent<DestroyLaserPenOptionMenuEvent>(OnDestroyLaserPenOptionMenuEvent);

            EventBus.StopListeningEvent<EnableSelfEmojiEvent>(OnEmojiEnabled);
            EventBus.StopListeningEvent<CreateEmojiOptionMenuEvent>(OnCreateEmojiOptionMenuEvent);
            EventBus.StopListeningEvent<DestroyEmojiOptionMenuEvent>(OnDestroyEmojiOptionMenuEvent);

            EventBus.StopListeningEvent<PDSCreateAnnotationToolEvent>(OnCreateAnnotationToolEvent);
            EventBus.StopListeningEvent<PDSOpenAnnotationOptionMenuEvent>(OnOpenAnnotationOptionMenuEvent);
            EventBus.StopListeningEvent<PDSCloseAnnotationOptionMenuEvent>(OnCloseAnnotationOptionMenuEvent);
            EventBus.StopListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            EventBus.StopListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);

            EventBus.StopListeningEvent<CreateScreenCaptureOptionMenuEvent>(OnCreateScreenCaptureOptionMenuEvent);
            EventBus.StopListeningEvent<DestroyScreenCaptureOptionMenuEvent>(OnDestroyScreenCaptureOptionMenuEvent);

            EventBus.StopListeningEvent<ModelPlacingMenuEnabledEvent>(OnModelPlacingMenuEnabled);
            EventBus.StopListeningEvent<ModelPlacingMenuDisabledEvent>(OnModelPlacingMenuDisabled);

            EventBus.StopListeningEvent<UiStartDragEvent>(OnUiStartDrag);
            EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDrag);

            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent>(OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);

            EventBus.StopListeningEvent<PDSQuerySelf3DModelNumEvent>(OnPDSQuerySelf3DModelNumEvent);

            EventBus.StopListeningEvent<LowMemoryStatusEvent>(OnLowMemoryStatus);

            #region ModelInteraction
            EventBus.StopListeningEvent<Get3DModelDataStartEvent>(OnGet3DModelDataStart);
            EventBus.StopListeningEvent<Get3DModelDataEndEvent>(OnGet3DModelDataEnd);
            #endregion

            EventBus.StopListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);

            EventBus.StopListeningEvent<PDSMakeSelfPublishModelIsRoomCreatorEvent>(OnPDSMakeSelfPublishModelIsRoomCreatorEvent);
            EventBus.StopListeningEvent<PDSMakeModelIsRoomCreatorEvent>(OnPDSMakeModelIsRoomCreatorEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayer3DModelSetLockEvent>(OnVRMeetingMultiplayer3DModelSetLockEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayer3DModelSetAutoRotateEvent>(OnVRMeetingMultiplayer3DModelSetAutoRotateEvent);

            EventBus.StopListeningEvent<RetrieveSharedModelPlacedInfosEvent>(OnRetrievePlacedSharedModelsEvent);
            EventBus.StopListeningEvent<RemovePlacedSharedModelEvent>(OnRemovePlacedSharedModelEvent);

            EventBus.StopListeningEvent<TelemetryRetrieveSharedModelNumberEvent>(OnTelemetryRetrieveSharedModelNumberEvent);

            // PDSSettingsChangedEvent appears twice in this list because two different handlers
            // listen to it, OnPDSSettingsChangedEvent and this one, and each is removed on its
            // own.
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnVisualQualityLevelSettingsChanged);

            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayer3DModelSetInitScaleEvent>(OnVRMeetingMultiplayer3DModelSetInitScaleEvent);
            EventBus.StopListeningEvent<GetModelMemoryUsageListEvent>(OnGetModelMemoryUsageListEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChange3DModelDisplayGroupEvent>(On3DModelDisplayGroupChanged);

            EventBus.StopListeningEvent<AskCloseAll3DModelsEvent>(OnAskCloseAll3DModelsEvent);
        }

        /// <summary>
        /// The room's new display group is compared with each shared model's own group through
        /// DisplayGroupUtil.ShouldShowObject. Only the GameObject's active state changes; hidden
        /// models stay in sharedModels and keep their metadata.
        /// </summary>
        void OnRoomDisplayGroupChanged(VRMeetingMultiplayerChangeRoomDisplayGroupEvent theEvent)
        {
            Debug.Log("[SharedItemDisplayGroupDevice][OnRoomDisplayGroupChanged] DisplayGroup: " + theEvent.displayGroup);
            sharedModels.ForEach(sharedModel =>
            {
                if (DisplayGroupUtil.ShouldShowObject(sharedModel.metadata.displayGroup, theEvent.displayGroup))
                {
                    sharedModel.Model.SetActive(true);
                }else
                {
                    sharedModel.Model.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Only the model whose ID matches the event is changed: its stored display group is
        /// replaced first, and then its visibility is decided against the room group from session
        /// data, not from the event. If no ID matches, nothing changes.
        /// </summary>
        void On3DModelDisplayGroupChanged(VRMeetingMultiplayerChange3DModelDisplayGroupEvent theEvent)
        {
            Debug.Log($"[ModelViewingDevice][On3DModelDisplayGroupChanged] ModelId: {theEvent.modelId}, DisplayGroup: {theEvent.displayGroup}");
            sharedModels.ForEach(sharedModel => {
                if(sharedModel.ID == theEvent.modelId)
                {
                    sharedModel.metadata.displayGroup = theEvent.displayGroup;
                    if (DisplayGroupUtil.ShouldShowObject(sharedModel.metadata.displayGroup, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup))
                    {
                        sharedModel.Model.SetActive(true);
                    }
                    else
                    {
                        sharedModel.Model.SetActive(false);
                    }
                }
            });
        }

        /// <summary>
        /// Unshares all models at once and then broadcasts CloseModelCommandEvent(true). This is
        /// the same pair of steps the host share lock runs when it turns on.
        /// </summary>
        void OnAskCloseAll3DModelsEvent(AskCloseAll3DModelsEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnAskCloseAll3DModelsEvent][Enter]");
            UnShareAllModels(true);
            EventBus.TriggerEvent(new CloseModelCommandEvent(true));
            Debug.Log("[ModelViewingDevice][OnAskCloseAll3DModelsEvent][Leave]");
        }

        /// <summary>
        /// The handler does anything only when the event, its user and the user's profile are all
        /// present; otherwise it just writes the enter and leave logs.
        /// </summary>
        void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnOtherPlayerLeftRoom][Enter]");
            if (inEvent != null && inEvent.user != null && inEvent.user.Profile != null)
            {
                Debug.Log("[ModelViewingDevice][OnOtherPlayerLeftRoom] Some one left the room, user :" + inEvent.user.Profile.Id + ", help to check the published windows were closed or not");
                // The user who left is removed as co-owner from each shared model, but only for
                // models this client owns (see RemoveCoOwner).
                foreach (SharedModel sharedModel in sharedModels)
                {
                    RemoveCoOwner(sharedModel, inEvent.user.Profile.Id);
                }

                Debug.Log("[ModelViewingDevice][OnOtherPlayerLeftRoom] selfPlayerJoinedRoom : " + selfPlayerJoinedRoom.ToString());
                // A search for models without an owner starts only after the local player has
                // joined the room. Each leave draws a new limit in the range 5.0 to 8.0, since
                // Unity's float Random.Range includes both ends; for example, it might draw 6.3.
                if (selfPlayerJoinedRoom)
                {
                    float randomLimit = UnityEngine.Random.Range(5.0f, 8.0f);
                    StartToSearchNoOwner3DModels(randomLimit);
                }
            }
            Debug.Log("[ModelViewingDevice][OnOtherPlayerLeftRoom][Leave]");
        }

        /// <summary>
        /// Nothing happens unless the model's co-owner data lists this id and the model's
        /// ModelControl reports it as this client's own model. In that case the removal goes
        /// through ModelControl, with null passed for its last two arguments.
        /// </summary>
        void RemoveCoOwner(SharedModel sharedModel, string coOwnerId)
        {
            Debug.Log("[ModelViewingDevice][RemoveCoOwner][Enter]");
            if (sharedModel.metadata.modelCoOwnerData.HasCoOwnerId(coOwnerId))
            {
                ModelControl newPlayerLoader = sharedModel.Model.GetComponent<ModelControl>();
                if (newPlayerLoader.IsMyOwnModel())
                {
                    newPlayerLoader.RemoveCoOwner(coOwnerId, null, null);
                }
            }
            Debug.Log("[ModelViewingDevice][RemoveCoOwner][Leave]");
        }

        /// <summary>
        /// A rejoin asks the multiplayer manager for the current 3D model state again. The string
        /// is a tag that names the caller.
        /// </summary>
        void OnPlayerReJoinedRoomEvent(PlayerReJoinedRoomEvent theEvent)
        {
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnPlayerReJoinedRoom]", null);
        }

        /// <summary>
        /// Does the same state request as a rejoin, with a different caller tag, when the
        /// multiplayer layer asks for a refresh.
        /// </summary>
        void OnVRMeetingMultiplayerAskToRefresh3DModelDataEvent(VRMeetingMultiplayerAskToRefresh3DModelDataEvent theEvent)
        {
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnVRMeetingMultiplayerAskToRefresh3DModelDataEvent]", null);
        }

        void OnSyncMenuIsOpenedEvent(PDSSyncMenuIsOpenedEvent theEvent)
        {
            // Only records that the sync menu is open; this handler changes nothing else.
            isSyncMenuEnabled = true;
        }

        void OnSyncMenuIsClosedEvent(PDSSyncMenuIsClosedEvent theEvent)
        {
            isSyncMenuEnabled = false;
        }

        /// <summary>
        /// Each hand has its own flag that tracks the event's value. A hand value other than LEFT
        /// or RIGHT leaves both flags unchanged.
        /// </summary>
        void OnDraw3DDeviceEnabledOrDisabled(PDSDraw3DDeviceEnableEvent theEvent)
        {
            if (Hand.LEFT == theEvent.hand)
            {
                isLeftDrawingPenEnabled = theEvent.isEnable;
            }
            else if (Hand.RIGHT == theEvent.hand)
            {
                isRightDrawingPenEnabled = theEvent.isEnable;
            }
        }

        /// <summary>
        /// Creating a laser pen sets the flag only for the target hand.
        /// </summary>
        void OnCreateSelfLaserPenEvent(CreateSelfLaserPenEvent theEvent)
        {
            if (Hand.LEFT == theEvent.targetHand)
            {
                isLeftLaserPenEnabled = true;
            }
            else if (Hand.RIGHT == theEvent.targetHand)
            {
                isRightLaserPenEnabled = true;
            }
        }

        void OnDestroySelfLaserPenEvent(DestroySelfLaserPenEvent theEvent)
        {
            // Destroying a laser pen clears the flags of both hands, whichever hand the pen was
            // on.
            isLeftLaserPenEnabled = false;
            isRightLaserPenEnabled = false;
        }

        /// <summary>
        /// Follows the same per-hand pattern as the drawing pen: the flag takes the event's enable
        /// value.
        /// </summary>
        void OnEmojiEnabled(EnableSelfEmojiEvent theEvent)
        {
            if (Hand.LEFT == theEvent.handId)
            {
                isLeftEmojiEnabled = theEvent.enable;
            }
            else if (Hand.RIGHT == theEvent.handId)
            {
                isRightEmojiEnabled = theEvent.enable;
            }
        }

        /// <summary>
        /// The sticky-note flags for each hand follow the tool's open value in the event.
        /// </summary>
        void OnCreateAnnotationToolEvent(PDSCreateAnnotationToolEvent theEvent)
        {
            if (Hand.LEFT == theEvent.hand)
            {
                isLeftStickyNoteEnabled = theEvent.open;
            }
            else if (Hand.RIGHT == theEvent.hand)
            {
                isRightStickyNoteEnabled = theEvent.open;
            }
        }

        /// <summary>
        /// Creating a screen capturer sets the flag for the target hand only. Destroying one,
        /// below, clears both hands.
        /// </summary>
        void OnCreateScreenCaptureTool(CreateScreenCaptureToolEvent theEvent)
        {
            if (Hand.LEFT == theEvent.targetHand)
            {
                isLeftScreenCapturerEnabled = true;
            }
            else if (Hand.RIGHT == theEvent.targetHand)
            {
                isRightScreenCapturerEnabled = true;
            }
        }

        void OnDestroyScreenCaptureTool(DestroyScreenCaptureToolEvent theEvent)
        {
            isLeftScreenCapturerEnabled = false;
            isRightScreenCapturerEnabled = false;
        }

        /// <summary>
        /// With clearAll set, every shared model is closed. Otherwise only the model identified by
        /// the sender and the model id is closed.
        /// </summary>
        void OnBeingRequestedToCloseModel(VRMeetingMultiplayerClose3DModelEvent theEvent)
        {
            Debug.Log("OnBeingRequestedToCloseModel from :" + theEvent.senderPlayerId + " isclearAll=" + theEvent.clearAll);
            if (theEvent.clearAll)
            {
                CloseAllSharedModels();
            }
            else
            {
                CloseSharedModel(theEvent.senderPlayerId, theEvent.id);
            }
        }

        /// <summary>
        /// Several checks must pass before a model from a play event is downloaded, and the first
        /// one that fails returns early. The first two failing cases cancel the download for that
        /// id, while a download that was already cancelled just returns.
        /// </summary>
        void OnPlay3DModel(VRMeetingMultiplayerPlay3DModelEvent playEvent)
        {
            Debug.Log("[ModelViewingDevice][OnPlay3DModel] " + this.gameObject.GetInstanceID().ToString());

            Debug.Log("[ModelViewingDevice][OnPlay3DModel] isHostLockedShare : " + isHostLockedShare.ToString());

            string ownerPlayerId = playEvent.senderPlayerId;
            Debug.Log("[ModelViewingDevice][OnPlay3DModel] owner : " + ownerPlayerId + ", self : " + GetLocalPlayerID());

            // When the host has locked sharing and the play event came from the local player, the
            // local model is not opened and its download is cancelled.
            if (isHostLockedShare && string.Equals(playEvent.senderPlayerId, GetLocalPlayerID()))
            {
                Debug.Log("[ModelViewingDevice][OnPlay3DModel] Host requested to lock share, and self user is playing 3D model, so no need to open 3D model");
                
                CancelDownloadModel(playEvent.id);
                return;
            }

            // A play event with a null or empty file id cannot be downloaded, so its id is
            // cancelled.
            if (String.IsNullOrEmpty(playEvent.fileId))
            {
                Debug.Log("[ModelViewingDevice][OnPlay3DModel] model event null");
                CancelDownloadModel(playEvent.id);
                return;
            }

            //If the model is already canceled, then don't download
            if (IsCanceledDownlaod(playEvent.id))
            {
                // This id was cancelled before, so the handler returns without cancelling it again
                // and without updating co-owners.
                Debug.Log("[ModelViewingDevice][OnPlay3DModel] model canceled download before, id=" + playEvent.id);
                return;
            }

            // Co-owner data and the room-creator flag from the event are applied before the
            // waiting check. They therefore take effect even when the model is not waiting for a
            // download.
            requestControlHandler.UpdateCoOwnerFromPlayEvent(playEvent.id, playEvent.coOwnerIds, playEvent.isPublishedByRoomCreator);

            // Finds the owner name to pass on with the download. For a remote sender it is the
            // online user's profile name, or an empty string if that user is not online. For the
            // local player it is the local name.
            if (isModelWaitForDownload(playEvent.id))
            {
                Debug.Log("senderPlayerId: " + playEvent.senderPlayerId + "\nMe: " + GetLocalPlayerID());
                string playerName = String.Empty;
                if (!String.Equals(playEvent.senderPlayerId, GetLocalPlayerID()))
                {
                    User onlienUserData = VRMeetingDataManager.instance.UsersData.GetOnlineUser(playEvent.senderPlayerId);
                    if (onlienUserData != null)
                    {
                        playerName = onlienUserData.Profile.Name;
                    }
                    else
                    {
                        Debug.Log("[ModelViewingDevice][OnPlay3DModel] Can't find 3D model: " + playEvent.id + " online owner");
                    }
                }
                else
                {
                    playerName = GetLocalPlayerName();
                }

                // The resolved name may be empty, and the download still goes ahead with it.
                WaitForDownloadModel(playEvent, playerName);
            }
            else
            {
                Debug.Log("[ModelViewingDevice][OnPlay3DModel] model is not waiting for download.");
            }
        }

        /// <summary>
        /// Each check below only clears isStart instead of returning, so every failing condition
        /// writes its own error log before the request is rejected.
        /// </summary>
        void On3DModelFileClicked(Open3DModelFileEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][On3DModelFileClicked] isHostLockedShare : " + isHostLockedShare.ToString());

            bool isStart = true;
            if (isHostLockedShare)
            {
                Debug.LogError("[ModelViewingDevice][On3DModelFileClicked] The host requested to lock share");
                isStart = false;
            }

            string filename = theEvent.filename;
            // A null filename does not match this comparison with string.Empty, so it goes on to
            // CheckIsValidModelFile.
            if (theEvent.filename == string.Empty)
            {
                Debug.LogError("[ModelViewingDevice][On3DModelFileClicked] File name is empty.");
                isStart = false;
            }

            if (!CheckIsValidModelFile(filename))
            {
                Debug.LogError("[ModelViewingDevice][On3DModelFileClicked] " + theEvent.filename + " is not a 3DModel extention");
                isStart = false;
            }

            // When a request is rejected, the loading board that came with the event is destroyed.
            // The event's reference is then set to null so it no longer points to the destroyed
            // object.
            if (!isStart)
            {
                if (null != theEvent.loadingBoardMenu)
                {
                    Destroy(theEvent.loadingBoardMenu);
                    theEvent.loadingBoardMenu = null;
                }
                return;
            }

            // The local player is the owner of a model opened from a file. It is prepared first
            // and then broadcast to the room.
            SharedModel model = PrepareSharedModel(GetLocalPlayerID(), theEvent);
            StartBroadcast(model);
        }

        /// <summary>
        /// Stores the lock that OnPlay3DModel and On3DModelFileClicked read. Turning the lock on
        /// unshares all models at once and broadcasts a close-all command. Turning it off only
        /// clears the flag, and nothing is reopened.
        /// </summary>
        void OnHostControlBeRequestedToLockShareEvent(HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnHostControlBeRequestedToLockShareEvent] lock : " + inEvent.isLock.ToString());
            isHostLockedShare = inEvent.isLock;

            if (isHostLockedShare)
            {
                UnShareAllModels(true);
                EventBus.TriggerEvent(new CloseModelCommandEvent(true));
            }
        }

        /// <summary>
        /// Passes the event's immediately value straight to UnShareAllModels.
        /// </summary>
        void OnStopAllMySharing(StopAllMySharingEvent theEvent)
        {
            UnShareAllModels(theEvent.immediately);
        }
        #endregion

    }

}
