/*
 * Manages the sharing, closing and ownership of 3D models that the device tracks in sharedModels.
 * The local user can un-share models it controls, and models received from other players can be
 * closed one at a time or all together. A new-model announcement starts a full refetch of the
 * room's model state. The result is parsed into ModelsInRoom, models the room creator published
 * may be reassigned to the local user, and Create3DModels either plays each model or force-removes
 * it when its owner is offline. After that, a coroutine waits for any fetch to finish, collects
 * models whose owners are offline into noOwnerModelsMap and force-closes them three seconds later.
 * The flags isGettingAndCreating3DModels and selfPlayerJoinedRoom are set by room and fetch
 * events, and they decide when that search runs and whether online-user checks apply.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonComponent;
using VRMeeting.Multiplayer;
using VRMeeting.Events;
using VRMeeting.Events.DataTracking;
using VRMeeting.Events.DataTracking.PDS;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.Notifications;
using VRMeeting.Events.UI;
using VRMeeting.Avatar;
using VRMeeting.Users;
using VRMeeting.Events.UI.Meeting;
using VRMeeting.Events.PDS;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Data;
using VRMeeting.Telemetry;
using BRARIBEX.UnityPlugin.PoseTracker;
using BRARIBEX.UnityPlugin.Utility;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        /// <summary>
        /// Get called when the current host assigned a user (or multiple users) as co-host.
        /// Update user controls accordingly.
        /// </summary>
        /// <param name="inEvent">params</param>
        private void OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent(VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeAssignedCoHostEvent inEvent)
        {
            // Both co-host events ignore their payload and re-run
            // CheckModelControlRightByMeetingType, so control rights are recomputed from the
            // current state whichever way the assignment changed.
            CheckModelControlRightByMeetingType();
        }
        /// <summary>
        /// Get called when the current host un-assigned a user (or multiple users) as co-host.
        /// Update user controls accordingly.
        /// </summary>
        /// <param name="inEvent">params</param>
        private void OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(VRMeeting.Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent inEvent)
        {
            CheckModelControlRightByMeetingType();
        }
        /// <summary>
        /// Get the model count.
        /// </summary>
        /// <returns>
        /// The count of shared model which can be un-shared by the user.
        /// </returns>
        public int GetSelfModelCount()
        {
            Debug.Log("[ModelViewingDevice][GetSelfModelCount] number of all models: " + sharedModels.Count);

            // Counts entries of sharedModels whose metadata.modelControlOwner matches the local
            // player id; with 3 shared models of which 2 carry that owner, the result is 2. The
            // static string.Equals treats two null strings as equal.
            int count = 0;
            string userId = GetLocalPlayerID();
            for (int i = sharedModels.Count - 1; i >= 0; --i)
            {
                if (string.Equals(sharedModels[i].metadata.modelControlOwner, userId))
                {
                    count++;
                }
            }

            Debug.Log("[ModelViewingDevice][GetSelfModelCount] number of my models: " + count);

            return count;
        }

        /// <summary>
        /// Stop sharing all the models which is shared by the user.
        /// </summary>
        /// <param name="immediately">
        /// True to immediately remove the models from all players or false to do it async. True should be paired with DestroyImmediate instead of Destroy.
        /// </param>
        private void UnShareAllModels(bool immediately)
        {
            Debug.Log("[ModelViewingDevice][UnShareAllModels] number of models: " + sharedModels.Count);
            string userId = GetLocalPlayerID();
            // Walks from the end so that, if UnShare shrinks sharedModels during the loop, the
            // indices not yet visited stay valid; models owned by anyone else are left untouched.
            for (int i = sharedModels.Count - 1; i >= 0; --i)
            {
                SharedModel model = sharedModels[i];
                if (string.Equals(model.metadata.modelControlOwner, userId))
                {
                    model.UnShare(immediately);
                }
            }
        }

        /// <summary>
        /// Stop sharing a shared model by its id.
        /// </summary>
        /// <param name="modelId">
        /// The id of the shared model.
        /// </param>
        /// <param name="immediately">
        /// True to immediately remove the models from all players or false to do it async. True should be paired with DestroyImmediate instead of Destroy.
        /// </param>
        internal void UnShareModel(long modelId, bool immediately = false)
        {
            // Linear search for the first wrapper with a matching ID; if none matches, item stays
            // null and UnShareModelInternal only logs an error.
            SharedModel item = null;
            foreach (SharedModel tempIterator in this.sharedModels)
            {
                if (tempIterator.ID == modelId)
                {
                    item = tempIterator;
                    break;
                }
            }

            this.UnShareModelInternal(item, immediately);
        }

        /// <summary>
        /// Stop sharing a shared model by its game object.
        /// </summary>
        /// <param name="model">
        /// The shared model game object.
        /// </param>
        /// <param name="immediately">
        /// True to immediately remove the models from all players or false to do it async. True should be paired with DestroyImmediate instead of Destroy.
        /// </param>
        internal void UnShareModel(GameObject model, bool immediately = false)
        {
            string userId = GetLocalPlayerID();
            SharedModel item = null;

            // Matches by GameObject reference rather than by id, with the same null fall-through
            // as the id overload.
            foreach (SharedModel tempIterator in this.sharedModels)
            {
                if (tempIterator.Model == model)
                {
                    item = tempIterator;
                    break;
                }
            }

            this.UnShareModelInternal(item, immediately);
        }

        /// <summary>
        /// Stop sharing a shared model by its shared model wrapper.
        /// </summary>
        /// <param name="model">
        /// The shared model wrapper.
        /// </param>
        /// <param name="immediately">
        /// True to immediately remove the models from all players or false to do it async. True should be paired with DestroyImmediate instead of Destroy.
        /// </param>
        private void UnShareModelInternal(SharedModel model, bool immediately = false)
        {
            // Both UnShareModel overloads funnel here, so this null check handles every lookup
            // miss.
            if (model != null)
            {
                Debug.Log("[ModelViewingDevice][UnShareModelInternal] " + model.ID);
                model.UnShare(immediately);
            }
            else
            { 
                Debug.LogError("[ModelViewingDevice][UnShareModelInternal] can not find my model");
            }
        }

        /// <summary>
        /// Closing read only model from another player
        /// </summary>
        /// <param name="senderPlayerId"></param>
        /// <param name="id"></param>
        private void CloseSharedModel(string senderPlayerId, long id)
        {
            Debug.Log("[ModelViewingDevice][CloseSharedModel] senderPlayerId=" + senderPlayerId + " object id=" + id);

            SharedModel sharedModel = null;
            // An id of 0 skips the lookup and leaves sharedModel null, so nothing is closed, but
            // the stop-receiving telemetry below is still raised.
            if (id != 0)
            {
                sharedModel = this.FindSharedModel(id);
            }
            if (sharedModel != null)
            {
                Debug.Log("[StopDownloading][sharedModel.Close]");
                // Closing and removing together keep closed wrappers out of sharedModels, which
                // the ownership scans later in this file iterate.
                sharedModel.Close();
                sharedModels.Remove(sharedModel);
            }

            Debug.Log("[ModelViewingDevice][CloseSharedModel] TelemetryStopReceivingContentEvent: FileType.Any3DModel: " + id);
            // Raised on every call, whether or not a model was found, with the id sent as a
            // string.
            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, VRMeeting.Events.UI.FileType.Any3DModel, id.ToString()));
        }

        /// <summary>
        /// Closing all other player's contents
        /// </summary>
        private void CloseAllSharedModels()
        {
            // Reverse order lets RemoveAt drop the current item without shifting the ones not yet
            // visited; afterwards sharedModels is empty, including any models the local user owns.
            for (int i = sharedModels.Count - 1; i >= 0; --i)
            {
                sharedModels[i].Close();
                sharedModels.RemoveAt(i);
            }
        }

        internal ModelPool ModelPooling
        {
            get
            {
                return modelPooling;
            }
        }

        private void OnVRMeetingMultiplayerPlayNew3DModelEvent(VRMeetingMultiplayerPlayNew3DModelEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayerPlayNew3DModelEvent] User : " + inEvent.senderPlayerId);
            // Any new-model announcement triggers a full refetch of the room's model state instead
            // of adding only the announced model; the result arrives in
            // OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel.
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnReceivePlay3DModelMessage]", OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel);
        }

        private void OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel(string inStr)
        {
            Debug.Log("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel]");

            // Every early exit clears isGettingAndCreating3DModels, so nothing keeps waiting on a
            // fetch whose models will not be created.
            if (isDestroy)
            {
                isGettingAndCreating3DModels = false;
                Debug.LogError("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel] This ModelViewingDevice gameObject is destroyed");
                return;
            }

            // ModelsInRoom parses the raw string, and a null urdList marks a failed parse. The
            // code below reads urdList and modelStateList by the same index, so entry i of each
            // must describe the same model.
            ModelsInRoom modelsData = new ModelsInRoom(inStr);

            if (modelsData.urdList == null)
            {
                isGettingAndCreating3DModels = false;
                Debug.LogError("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel] Parse 3d models failed, raw string : " + inStr);
                return;
            }

            if (modelsData.urdList != null && modelsData.urdList.Count > 0)
            {
                for (int i = 0; i < modelsData.urdList.Count; i++)
                {
                    if (modelsData.urdList[i] != null)
                    {
                        Debug.Log("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel] model : " + modelsData.urdList[i].id);
                    }
                }
            }

            // Check if need to update model's ownership
            // Only need to update model which created by room creator
            // The room creator might login our app in another device, or the room creator logout impromptu, or creator already left the room
            bool tempNeedToUpdateModelOwner = false;
            // Reassignment applies only when the signed-in account is the room's creator and the
            // room either keeps public windows permanently or is a personal office.
            if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    tempNeedToUpdateModelOwner = true;
                    Debug.Log("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel] tempNeedToUpdateModelOwner : " + tempNeedToUpdateModelOwner);
                }
            }
            if (tempNeedToUpdateModelOwner)
            {
                Debug.Log("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel] Room creator login, need to update current 3d models owner");
                // For each model the room creator published, the local user's id is written into
                // the state entry taken from modelStateList, which Create3DModels reads next. The
                // owner change is then sent with the model's co-owners, timestamps, lock and
                // auto-rotate flags and the user's name. Example: local id A, state OwnerId X,
                // creator-published, so OwnerId becomes A before the models are created.
                for (int i = 0; i < modelsData.urdList.Count; ++i)
                {
                    VRMeeting3DModelState tempState = modelsData.modelStateList[i];
                    if (modelsData.urdList[i].isPublishedByRoomCreator)
                    {
                        Debug.Log("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel] Update model : " + modelsData.urdList[i].id + ", owner id : " + tempState.OwnerId + " to server");
                        VRMeeting.Users.UserProfile tempUserProfile = VRMeetingDataManager.instance.UsersData.Me.Profile;
                        tempState.OwnerId = tempUserProfile.Id;
                        VRMeetingMultiplayerManager.instance.Update3DModelOwnerId(modelsData.urdList[i].id, modelsData.urdList[i].coOwnerIds, tempState.LastWriteTimeStamp, tempState.IsLocked, tempState.IsAutoRotating, tempState.CreateTimeStamp, tempUserProfile.Name);
                    }
                }
            }

            // Persistent meetings create 3dmodels without checking if their owners are online
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel] It's persistent meeting");
                Create3DModels(modelsData);
            }
            else
            {
                Create3DModels(modelsData, true);
            }

            // The flag is cleared only after models are created, and that is what
            // SearchNoOwner3DModels waits for.
            isGettingAndCreating3DModels = false;

            if (selfPlayerJoinedRoom)
            {
                Debug.Log("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel] Player joined room, should have online user data, can search no owner windows and help to close them");
                // The search starts only once the local player has joined, because online-user
                // data is needed to judge ownership; the 0.5-second delay comes on top of any wait
                // for a fetch still in progress.
                StartToSearchNoOwner3DModels(0.5f);
            }
        }

        private void Create3DModels(ModelsInRoom inData, bool checkOwnerOnline = false)
        {
            // Let's get all online user and check each window
            if (checkOwnerOnline)
            {
                User[] tempUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
                if (tempUsers != null)
                {
                    for (int j = 0; j < tempUsers.Length; j++)
                    {
                        if (tempUsers[j] != null)
                        {
                            Debug.Log("[ModelViewingDevice][Create3DModels] user id : " + tempUsers[j].Profile.Id);
                        }
                    }
                }
            }

            // Iterates by modelStateList and reads urdList at the same index; null state entries
            // are skipped, so they are neither played nor removed.
            for (int k = 0; k < inData.modelStateList.Count; k++)
            {
                if (inData.modelStateList[k] != null)
                {
                    Debug.Log("[ModelViewingDevice][Create3DModels] Try to create model : " + inData.urdList[k].id);
                    bool tempIsNoOwnerModel = false;
                    // A model counts as no-owner when its owner is not the local user, the local
                    // player has joined the room and the owner is missing from the online users.
                    // Example: local id A, owner B, joined, B offline gives no-owner; owner A is
                    // always kept.
                    if (checkOwnerOnline)
                    {
                        if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == inData.modelStateList[k].OwnerId)
                        {
                            tempIsNoOwnerModel = false;
                        }
                        else if (selfPlayerJoinedRoom)
                        {
                            if (VRMeetingDataManager.instance.UsersData.GetOnlineUser(inData.modelStateList[k].OwnerId) == null)
                            {
                                tempIsNoOwnerModel = true;
                                Debug.Log("[ModelViewingDevice][Create3DModels] set tempIsNoOwnerModel : " + tempIsNoOwnerModel);
                            }
                        }
                        // While disconnected in one's own personal office, every model the room
                        // creator did not publish is treated as no-owner, even if the owner check
                        // above kept it.
                        if (!VRMeetingMultiplayerManager.instance.IsConnected() && IsInSelfPersonalOffice())
                        {
                            Debug.Log("[ModelViewingDevice][Create3DModels] Not connected, it should be alone in self personal office, other user's model should be closed automatically");
                            if (!inData.urdList[k].isPublishedByRoomCreator)
                            {
                                tempIsNoOwnerModel = true;
                                Debug.Log("[ModelViewingDevice][Create3DModels] No one in self personal office, set tempIsNoOwnerModel : " + tempIsNoOwnerModel);
                            }
                        }
                    }
                    // IsAbleToClearIfOwnerOffline has the final say: when it returns false for the
                    // model's creator flag, the model is played whatever the checks above decided.
                    if (!IsAbleToClearIfOwnerOffline(inData.urdList[k].isPublishedByRoomCreator))
                    {
                        Debug.Log("[ModelViewingDevice][Create3DModels] The model : " + inData.urdList[k].id + " is published by room creator, no need to treat it as no owner model");
                        tempIsNoOwnerModel = false;
                    }
                    Debug.Log("[ModelViewingDevice][Create3DModels] tempIsNoOwnerModel : " + tempIsNoOwnerModel);
                    Debug.Log("[ModelViewingDevice][Create3DModels] tempIsNoOwnerModel : " + tempIsNoOwnerModel);

                    // Kept models are passed to TriggerPlay3DModelEvent with their state, id,
                    // co-owners, creator flag and display group.
                    if (!tempIsNoOwnerModel)
                    {
                        Debug.Log("[ModelViewingDevice][Create3DModels] TriggerPlay3DModelEvent() id=" + 
                            inData.urdList[k].id + " coOwnerIds: " + inData.urdList[k].coOwnerIds + " LastWriteTimeStamp: " + inData.modelStateList[k].LastWriteTimeStamp);
                        VRMeetingMultiplayerManager.instance.TriggerPlay3DModelEvent(inData.modelStateList[k], inData.urdList[k].id, inData.urdList[k].coOwnerIds, inData.urdList[k].isPublishedByRoomCreator, inData.urdList[k].displayGroup);
                    }                    
                    else
                    {                      
                        // Only help to close no owner windows if the window is owned by user
                        if (!IsAbleToClearIfOwnerOffline(inData.urdList[k].isPublishedByRoomCreator))
                        {
                            Debug.Log("[ModelViewingDevice][Create3DModels] The model owner is offline, but it's published by room creator, no need to help to un-publish it, model : " + inData.urdList[k].id);
                        }
                        else if (checkOwnerOnline)
                        {
                            Debug.LogError("[ModelViewingDevice][Create3DModels] The model owner is offline, help to un-publish it, model : " + inData.urdList[k].id + ", owner : " + inData.modelStateList[k].OwnerId);
                            VRMeetingMultiplayerManager.instance.ForceRemove3DModel(inData.urdList[k].id);
                        }
                    }
                }
            }

            // Send event to clear closed 3dmodel
            EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateClosed3DModelEvent(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, inData.urdList));
        }

        /// <summary>
        /// Callback when pds room setting changed event triggered.
        /// </summary>
        /// <param name="inEvent">Event that includes changed settings</param>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnPDSSettingsChangedEvent][Enter]");

            // Only the AllowPermissionRequest setting is handled; newSettingValue is cast straight
            // to bool, so a value of another type throws InvalidCastException.
            if (SettingsItemId.AllowPermissionRequest == inEvent.settingItemId)
            {
                bool tempAllowPermissionRequest = (bool)inEvent.newSettingValue;
                Debug.Log("[PDSStackUiDevice][OnPDSSettingsChangedEvent] tempAllowPermissionRequest : " + tempAllowPermissionRequest);
                // Turning requests off first rejects pending requests and then strips co-owners,
                // both only on models the local user owns; turning them on changes nothing here.
                if (!tempAllowPermissionRequest)
                {
                    RejectRequestingPermissionOfSelfWindows();
                    RemoveCoOwnersOfSelfWindows();
                }
            }

            Debug.Log("[ModelViewingDevice][OnPDSSettingsChangedEvent][Leave]");
        }

        private void OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent(VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent][Enter]");
            // Refreshes the request-control buttons on models owned by the sender, through
            // HandleRequestControlBtns.
            HandleRequestControlBtns(inEvent.senderPlayerId, inEvent.allowPermissionRequest);
            Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent][Leave]");
        }

        /// <summary>
        /// Can not requesting model control buttons
        /// </summary>
        private void RejectRequestingPermissionOfSelfWindows()
        {
            Debug.Log("[ModelViewingDevice][RejectRequestingPermissionOfSelfWindows][Enter]");
            foreach (SharedModel tempIterator in sharedModels)
            {
                // Unity null check
                if (null != tempIterator.ModelControlRef)
                {
                    // Models without a control component, or owned by someone else, are skipped.
                    if (tempIterator.metadata.modelControlOwner == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        tempIterator.ModelControlRef.ForceRejectRequestPermissionControl();
                    }                    
                }
            }
            Debug.Log("[ModelViewingDevice][RejectRequestingPermissionOfSelfWindows][Leave]");
        }

        /// <summary>
        /// Callback when received meeting room permanent status event from network.
        /// </summary>
        /// <param name="inEvent"></param>
        private void OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent(VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent inEvent)
        {
            Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Enter]");

            // Refresh all windows permission request buttons
            foreach (SharedModel tempIterator in sharedModels)
            {
                // Unity null check
                if (null != tempIterator.ModelControlRef)
                {
                    EventBus.TriggerEvent(new ModelRequestControlStatusChangedEvent(tempIterator.ID));
                }
            }

            Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Leave]");
        }

        private void RemoveCoOwnersOfSelfWindows()
        {
            Debug.Log("[ModelViewingDevice][RemoveCoOwnersOfSelfWindows][Enter]");
            foreach (SharedModel tempIterator in sharedModels)
            {
                // Unity null check
                if (null != tempIterator.ModelControlRef)
                {
                    // Same filter as RejectRequestingPermissionOfSelfWindows: only locally owned
                    // models with a live control component.
                    if (tempIterator.metadata.modelControlOwner == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        tempIterator.ModelControlRef.ForceRemoveCoOwners();
                    }                    
                }
            }
            Debug.Log("[ModelViewingDevice][RemoveCoOwnersOfSelfWindows][Leave]");
        }

        private void HandleRequestControlBtns(string inUserId, bool inAllowPermissionControl)
        {
            Debug.Log("[ModelViewingDevice][HandleRequestControlBtns][Enter] inUserId : " + inUserId + ", inAllowPermissionControl : " + inAllowPermissionControl);

            foreach (SharedModel tempModel in sharedModels)
            {
                // Unity null check
                if (null != tempModel.ModelControlRef)
                {
                    // A null or empty owner never matches, even when inUserId is empty, so
                    // ownerless models are not refreshed.
                    if (!string.IsNullOrEmpty(tempModel.metadata.modelControlOwner) && tempModel.metadata.modelControlOwner == inUserId)
                    {
                        EventBus.TriggerEvent(new ModelRequestControlStatusChangedEvent(tempModel.ID));
                    }
                }
            }

            Debug.Log("[ModelViewingDevice][HandleRequestControlBtns][Leave]");
        }

        /// <summary>
        /// Get called when player join room, PDS should handle the current window list which is out dated.
        /// </summary>
        /// <param name="inEvent"></param>
        private void OnPlayerJoinedRoomEvent(PlayerJoinedRoomEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnPlayerJoinedRoomEvent][Enter]");
            // selfPlayerJoinedRoom is set only once the local profile is available; Create3DModels
            // and the fetch callback rely on it before consulting online users.
            if (null != VRMeetingDataManager.instance.UsersData && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                Debug.Log("[ModelViewingDevice][OnPlayerJoinedRoomEvent] My id : " + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                selfPlayerJoinedRoom = true;
                Debug.Log("[ModelViewingDevice][OnPlayerJoinedRoomEvent] selfPlayerJoinedRoom : " + selfPlayerJoinedRoom);
            }
            // Unlike the new-model path, no completion callback is passed, so this request does
            // not reach OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel from here.
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnPlayerJoinedRoom]", null);
            Debug.Log("[ModelViewingDevice][OnPlayerJoinedRoomEvent][Leave]");
        }

        private void OnPlayerLeftRoomEvent(PlayerLeftRoomEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnPlayerLeftRoomEvent][Enter]");
            // Clearing the flag stops Create3DModels from marking models no-owner by online status
            // and keeps the fetch callback from starting a search.
            selfPlayerJoinedRoom = false;
            Debug.Log("[ModelViewingDevice][OnPlayerLeftRoomEvent][Leave] selfPlayerJoinedRoom : " + selfPlayerJoinedRoom);
        }

        private void OnGet3DModelDataStart(Get3DModelDataStartEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnVRMeetingGet3DModelDataStart][Enter]");
            // Marks a fetch as in progress so SearchNoOwner3DModels waits, and stops any running
            // search so it does not judge ownership against models that are only partly updated.
            isGettingAndCreating3DModels = true;
            if (searchNoOwner3DModelsCoroutine != null)
            {
                Debug.Log("[ModelViewingDevice][OnVRMeetingGet3DModelDataStart] Start getting 3DModel data, stop seaching no-owner models");
                StopCoroutine(searchNoOwner3DModelsCoroutine);
            }
            Debug.Log("[ModelViewingDevice][OnVRMeetingGet3DModelDataStart][Leave]");
        }

        private void OnGet3DModelDataEnd(Get3DModelDataEndEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnVRMeetinGet3DModelDataEndEvent][Enter]");
            // Ending the fetch releases the first wait loop in SearchNoOwner3DModels.
            isGettingAndCreating3DModels = false;
            Debug.Log("[ModelViewingDevice][OnVRMeetinGet3DModelDataEndEvent][Leave]");
        }

        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnOtherPlayerJoinedRoom] Other user joined room, " +
                "check if any model in the \"ready to force close\" list was owned by the new joined user, if yes, remove the model");
            // Ids are collected first because removing from noOwnerModelsMap while enumerating it
            // would throw InvalidOperationException. Dropping these entries spares a returning
            // owner's models during the 3-second wait before ForceCloseNoOwner3DModels runs.
            List<long> tempIds = new List<long>();
            tempIds.Clear();
            foreach (KeyValuePair<long, string> kvp in noOwnerModelsMap)
            {
                if (kvp.Value == inEvent.userId)
                {
                    tempIds.Add(kvp.Key);
                }
            }
            for (int i = 0; i < tempIds.Count; ++i)
            {
                if (noOwnerModelsMap.ContainsKey(tempIds[i]))
                {
                    Debug.Log("[ModelViewingDevice][OnOtherPlayerJoinedRoom] User re-join room, and the user has 3D Model in no owner model list, need to remove it, model id : " + tempIds[i]);
                    noOwnerModelsMap.Remove(tempIds[i]);
                }
            }
        }

        private void OnApplicationPause(bool inPause)
        {
            // Unity calls this on pause and on resume. Pausing stops the pending search and nulls
            // its field, and resuming does not restart it here.
            Debug.Log("[ModelViewingDevice][OnApplicationPause] inPause : " + inPause);

            // Stop event if search no owner windows when app not on focus
            if (inPause)
            {
                if (searchNoOwner3DModelsCoroutine != null)
                {
                    Debug.Log("[PDSStackUiDevice][OnApplicationPause] Stop searchNoOwner3DModelsCoroutine");
                    StopCoroutine(searchNoOwner3DModelsCoroutine);
                    searchNoOwner3DModelsCoroutine = null;
                }
            }
        }

        private void StartToSearchNoOwner3DModels(float inDelay = 10)
        {
            // The default delay is 10 seconds; the fetch callback passes 0.5.
            Debug.Log("[ModelViewingDevice][StartToSearchNoOwner3DModels][Enter]");

            try
            {
                // Stopping the previous coroutine first keeps at most one search running.
                if (searchNoOwner3DModelsCoroutine != null)
                {
                    StopCoroutine(searchNoOwner3DModelsCoroutine);
                }

                searchNoOwner3DModelsCoroutine = StartCoroutine(SearchNoOwner3DModels(inDelay));
            }
            catch (System.Exception tempExcep)
            {
                // Exceptions are only logged, so a failed start leaves the search unscheduled.
                Debug.Log("[ModelViewingDevice][StartToSearchNoOwner3DModels] Exception : " + tempExcep.Message);
            }

            Debug.Log("[ModelViewingDevice][StartToSearchNoOwner3DModels][Leave]");
        }

        private System.Collections.IEnumerator SearchNoOwner3DModels(float inDelay)
        {
            Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] isGettingAndCreatingPublishedWins : " + isGettingAndCreating3DModels);

            // Wait for at most 10 sec if get3dmodels not complete
            // After starts timer, the windows has game objects, but hasn't update network status.
            float tempTimer = 0;
            // The first phase waits while a fetch is in progress, capped at 10 seconds of unscaled
            // time so the time scale cannot stretch it; the second phase adds inDelay. Example: if
            // the fetch ends after 2 s and inDelay is 0.5, the scan starts about 2.5 s in; if the
            // fetch never ends, about 10.5 s in.
            while (isGettingAndCreating3DModels && tempTimer < 10)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }

            // Wait for delay sec
            tempTimer = 0;
            while (tempTimer < inDelay)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }

            // Try to pick up no owner models and remove them
            Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] Try to pick up no owner 3DModels");
            User[] tempUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            if (tempUsers != null)
            {
                for (int j = 0; j < tempUsers.Length; j++)
                {
                    if (tempUsers[j] != null)
                    {
                        Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] user id : " + tempUsers[j].Profile.Id);
                    }
                }
            }
            Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] permanent : " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows);
            // If the business manager instance is missing, the room type is not checked and the
            // scan goes ahead.
            if (null == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance)
            {
                Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] VRMeetingViverseForBusinessManager is null");
            }
            else
            {
                Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] org meeting room type : " + ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingType(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token));
                // Persistent and dynamic org meeting types end the coroutine without scanning.
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                {
                    Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] The meeting room is persistent, no need to close no owner models");
                    yield break;
                }
                else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                {
                    Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] The meeting room is dynamic, no need to close no owner models");
                    yield break;
                }
            }
            PickUpNoOwnerModels();
            if (noOwnerModelsMap.Count > 0)
            {
                Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] Has No owner model(s), count : " + noOwnerModelsMap.Count);
                // This 3-second wait uses scaled time, unlike the loops above; during it
                // OnOtherPlayerJoinedRoom can drop the entries of owners who rejoin.
                yield return new WaitForSeconds(3);
                ForceCloseNoOwner3DModels();
            }
        }

        private void PickUpNoOwnerModels()
        {
            // The map is rebuilt from scratch on each scan. Models that
            // IsAbleToClearIfOwnerOffline protects are skipped, and the rest are added, with the
            // owner id as value, when the owner is not online. Dictionary.Add throws
            // ArgumentException on a repeated key, so ids in sharedModels must be unique.
            noOwnerModelsMap.Clear();
            foreach (SharedModel tempIterator in sharedModels)
            {
                if (tempIterator != null)
                {
                    Debug.Log("[ModelViewingDevice][PickUpNoOwnerModels] model : " + tempIterator.ID + " isPublishedByRoomCreator " + tempIterator.metadata.isPublishedByRoomCreator);
                    if (!IsAbleToClearIfOwnerOffline(tempIterator.metadata.isPublishedByRoomCreator))
                    {
                        Debug.Log("[ModelViewingDevice][PickUpNoOwnerModels] model : " + tempIterator.ID + " belongs to room creator, do not clear it");
                        continue;
                    }
                    // Owner not online but window still exists
                    if (!IsModelOwnerOnline(tempIterator.ID))
                    {
                        Debug.Log("[ModelViewingDevice][PickUpNoOwnerModels] No owner model : " + tempIterator.ID + ", owner : " + tempIterator.metadata.modelControlOwner);
                        noOwnerModelsMap.Add(tempIterator.ID, tempIterator.metadata.modelControlOwner);
                    }
                }
            }
        }

        private void ForceCloseNoOwner3DModels()
        {
            Debug.Log("[ModelViewingDevice][ForceCloseNoOwner3DModels][Enter]");
            // An entry is force-removed only if its id is still in sharedModels, which covers
            // models closed during the 3-second wait; the map is cleared afterwards in either
            // case.
            foreach (KeyValuePair<long, string> kvp in noOwnerModelsMap)
            {
                foreach (SharedModel window in sharedModels)
                {
                    if (window.ID == kvp.Key)
                    {
                        Debug.Log("[ModelViewingDevice][ForceCloseNoOwner3DModels] try to close 3DModel id : " + kvp.Key);
                        VRMeetingMultiplayerManager.instance.ForceRemove3DModel(kvp.Key);
                        break;
                    }
                }
            }
            noOwnerModelsMap.Clear();
            Debug.Log("[ModelViewingDevice][ForceCloseNoOwner3DModels][Leave]");
        }

        private bool IsModelOwnerOnline(long inModelId)
        {
            // Returns true for models owned by the local user or by someone in the online user
            // list. It returns false when the metadata or owner is empty, when the owner is
            // offline, or when the id is not in sharedModels, which is logged as an error.
            foreach (SharedModel tempIterator in sharedModels)
            {
                if (tempIterator.ID == inModelId)
                {
                    if (tempIterator != null && null != tempIterator.metadata && !string.IsNullOrEmpty(tempIterator.metadata.modelControlOwner))
                    { 
                        if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == tempIterator.metadata.modelControlOwner)
                        {
                            Debug.Log("[ModelViewingDevice][IsModelOwnerOnline] The 3D Model : " + tempIterator.ID + " is owned by self");
                            return true;
                        }
                        else
                        {
                            User tempUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(tempIterator.metadata.modelControlOwner);
                            if (tempUser != null)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            Debug.LogError("[ModelViewingDevice][IsModelOwnerOnline] model id: " + inModelId + "not found in sharedModels");
            return false;
        }
    }
}
