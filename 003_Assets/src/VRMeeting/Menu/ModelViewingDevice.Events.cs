/*
 * Handles the events this class listens for and keeps the on-disk cache metadata for model files.
 * Counters and per-hand flags track open option menus, model-placing menus and UI drags.
 * Multiplayer and web-service events close, lock, rotate or rescale entries in the shared
 * `sharedModels` list, or push publish-by-room-creator changes to the server. Query events are
 * answered by building data from the shared models and raising a reply event on EventBus. Each
 * downloaded model file gets a JSON metadata file beside it, which is written after download, read
 * back to decide whether the cache is current, and deleted along with the model file once it is
 * more than seven days old.
 */
namespace VRMeeting.Menu {
    using System.Collections.Generic;
    using System.IO;
    using CommonComponent;
    using Multiplayer;
    using Events.Memory;
    using Events.ModelPlacing;
    using Events.Multiplayer;
    using Events.TelemetryEvents;
    using Events.UI;
    using RecordMemory;
    using Events.WebRequest;
    using Events.PlacedObjects;
    using Events.Annotation;
    using Events.Emoji;
    using Events.LaserPen;
    using Events.ScreenCapture;
    using Events.ModelInteraction;

    public partial class ModelViewingDevice {

        /// <summary>
        /// Passes the event's `immediately` flag straight to UnShareAllModels, so the caller
        /// decides whether unsharing happens at once.
        /// </summary>
        void OnClearSelfSharedModels(ClearSelfSharedModelsEvent theEvent) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnClearSelfSharedModels][Enter]");
            UnShareAllModels(theEvent.immediately);
            UnityEngine.Debug.Log("[ModelViewingDevice][OnClearSelfSharedModels][Leave]");
        }
        /// <summary>
        /// Linear search of the event's server-side list for the given id. An empty `urdList`
        /// returns false, so every local model then counts as closed. For example, ids {5, 9} with
        /// modelId 9 gives true, and with modelId 7 gives false.
        /// </summary>
        bool IsModelStillExist(VRMeetingMultiplayerUpdateClosed3DModelEvent theEvent, long modelId) {
            foreach (Session.UpdateContentRoomDataCoOwnerIds i in theEvent.urdList) {
                if (modelId == i.id) { return true; }
            }
            return false;
        }

        void OnUpdateClosed3DModel(VRMeetingMultiplayerUpdateClosed3DModelEvent theEvent) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnUpdateClosed3DModel][Enter]");

            // Doomed models are gathered first and removed in a second loop, because removing from
            // `sharedModels` inside this foreach would invalidate the enumerator and throw
            // InvalidOperationException.
            List<SharedModel> removeList = new List<SharedModel>();
            foreach (SharedModel sm in sharedModels) {
                if (!IsModelStillExist(theEvent, sm.ID)) {
                    removeList.Add(sm);
                }
            }
            // Each model is closed before it is dropped from `sharedModels`, so no model leaves
            // the list without its Close call. The backward order only affects the order of the
            // log lines and closes.
            for (int i = removeList.Count - 1; i >= 0; i--) {
                UnityEngine.Debug.Log("[ModelViewingDevice][OnUpdateClosed3DModel] close model: " + removeList[i].ID.ToString());
                removeList[i].Close();
                sharedModels.Remove(removeList[i]);
            }
            // The owner-less model search starts only after the local player has joined the room,
            // which is when online user data is available. It is passed 0.5f.
            if (selfPlayerJoinedRoom) {
                UnityEngine.Debug.Log("[ModelViewingDevice][OnUpdateClosed3DModel] Player joined room, should have online user data, can search no owner model and help to close them");
                StartToSearchNoOwner3DModels(0.5f);
            }
            UnityEngine.Debug.Log("[ModelViewingDevice][OnUpdateClosed3DModel][Leave]");
        }

        /// <summary>
        /// Polls the four waiting stages in a fixed order each call: download, user confirmation of
        /// the download, load, and user confirmation of the load.
        /// </summary>
        void Update() {
            UpdateWaitForDownload();
            UpdateWaitForUserConfirmDownload();
            UpdateWaitForLoad();
            UpdateWaitForUserConfirmLoad();
        }

        /// <summary>
        /// Enable increments the count and disable decrements it. The count is clamped at zero, so
        /// an unmatched disable cannot leave it negative. For example, one enable followed by two
        /// disables goes 1, 0, -1 and is then clamped to 0.
        /// </summary>
        void OnDraw3DOptionMenuEnabledOrDisabled(VRMeeting.Events.Draw3D.PDSDraw3DOptionMenuEnableEvent theEvent) {
            if (theEvent.isEnable) {
                numDrawingPenOptionMenus++;
            } else {
                numDrawingPenOptionMenus--;
                if (numDrawingPenOptionMenus < 0) {
                    numDrawingPenOptionMenus = 0;
                }
            }
        }

        void OnCreateLaserPenOptionMenuEvent(CreateLaserPenOptionMenuEvent theEvent) {
            numLaserPenOptionMenus++;
        }
        /// <summary>
        /// Same zero clamp as the drawing-pen counter. The create handler above has no upper bound,
        /// so the count is simply the number of creates minus destroys, floored at 0.
        /// </summary>
        void OnDestroyLaserPenOptionMenuEvent(DestroyLaserPenOptionMenuEvent theEvent) {
            numLaserPenOptionMenus--;
            if (numLaserPenOptionMenus < 0) {
                numLaserPenOptionMenus = 0;
            }
        }

        void OnCreateEmojiOptionMenuEvent(CreateEmojiOptionMenuEvent theEvent) {
            numEmojiOptionMenus++;
        }

        /// <summary>
        /// Destroy events that arrive without a matching create are absorbed by the clamp instead
        /// of driving the count negative.
        /// </summary>
        void OnDestroyEmojiOptionMenuEvent(DestroyEmojiOptionMenuEvent theEvent) {
            numEmojiOptionMenus--;
            if (numEmojiOptionMenus < 0) {
                numEmojiOptionMenus = 0;
            }
        }

        void OnOpenAnnotationOptionMenuEvent(PDSOpenAnnotationOptionMenuEvent theEvent) {
            numStickyNoteOptionMenus++;
        }

        /// <summary>
        /// Annotation menus open and close with the same counting and zero-clamp scheme as the
        /// other option menus.
        /// </summary>
        void OnCloseAnnotationOptionMenuEvent(PDSCloseAnnotationOptionMenuEvent theEvent) {
            numStickyNoteOptionMenus--;
            if (numStickyNoteOptionMenus < 0) {
                numStickyNoteOptionMenus = 0;
            }
        }
        void OnCreateScreenCaptureOptionMenuEvent(CreateScreenCaptureOptionMenuEvent theEvent) {
            numScreenCaptureOptionMenus++;
        }
        /// <summary>
        /// The screen-capture count follows the same clamp rule, so a late destroy after the count
        /// reaches 0 is a no-op.
        /// </summary>
        void OnDestroyScreenCaptureOptionMenuEvent(DestroyScreenCaptureOptionMenuEvent theEvent) {
            numScreenCaptureOptionMenus--;
            if (numScreenCaptureOptionMenus < 0) {
                numScreenCaptureOptionMenus = 0;
            }
        }

        /// <summary>
        /// Only LEFT and RIGHT are mapped to flags. Any other hand id leaves both flags unchanged.
        /// </summary>
        void OnModelPlacingMenuEnabled(ModelPlacingMenuEnabledEvent theEvent) {
            if (Hand.LEFT == theEvent.handId) {
                isLeftModelPlacingMenuEnabled = true;
            } else {
                if (Hand.RIGHT == theEvent.handId) {
                    isRightModelPlacingMenuEnabled = true;
                }
            }
        }

        /// <summary>
        /// Mirrors the enable handler: only the flag of the named hand is cleared, and the other
        /// hand's state is untouched.
        /// </summary>
        void OnModelPlacingMenuDisabled(ModelPlacingMenuDisabledEvent theEvent) {
            if (Hand.LEFT == theEvent.handId) {
                isLeftModelPlacingMenuEnabled = false;
            } else {
                if (Hand.RIGHT == theEvent.handId) {
                    isRightModelPlacingMenuEnabled = false;
                }
            }
        }

        /// <summary>
        /// The drag state is tracked per hand, so one hand can stop dragging while the other is
        /// still marked as dragging.
        /// </summary>
        void OnUiStartDrag(UiStartDragEvent theEvent) {
            if (Hand.LEFT == theEvent.Hand) {
                isLeftHandDraggingUI = true;
            } else {
                if (Hand.RIGHT == theEvent.Hand) {
                    isRightHandDraggingUI = true;
                }
            }
        }

        /// <summary>
        /// Clears only the named hand's drag flag. Hand ids other than LEFT and RIGHT are ignored.
        /// </summary>
        void OnUiStopDrag(UiStopDragEvent theEvent) {
            if (Hand.LEFT == theEvent.Hand) {
                isLeftHandDraggingUI = false;
            } else {
                if (Hand.RIGHT == theEvent.Hand) {
                    isRightHandDraggingUI = false;
                }
            }
        }

        /// <summary>
        /// A web request error closes all shared models, but only while the local user is in their
        /// own personal office. In any other room the models stay open.
        /// </summary>
        void OnWebRequestEncounterErrorEvent(WebRequestEncounterErrorEvent inEvent) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnWebRequestEncounterErrorEvent][Enter]");
            if (IsInSelfPersonalOffice()) {
                CloseAllSharedModels();
            }
            UnityEngine.Debug.Log("[ModelViewingDevice][OnWebRequestEncounterErrorEvent][Leave]");
        }

        /// <summary>
        /// After a successful web check in the user's own personal office, the multiplayer manager
        /// is asked for the current 3D model state. The bracketed string passed along identifies
        /// this caller.
        /// </summary>
        void OnWebRequestCheckWebRequestSuccessEvent(WebRequestCheckWebRequestSuccessEvent inEvent) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnWebRequestCheckWebRequestSuccessEvent][Enter]");
            if (IsInSelfPersonalOffice()) {
                VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnWebRequestCheckWebRequestSuccessEvent]");
            }
            UnityEngine.Debug.Log("[ModelViewingDevice][OnWebRequestCheckWebRequestSuccessEvent][Leave]");
        }

        /// <summary>
        /// Marks every shared model whose control owner equals the local player id as published or
        /// unpublished by the room creator, in a single server request for the current room token.
        /// </summary>
        void OnPDSMakeSelfPublishModelIsRoomCreatorEvent(PDSMakeSelfPublishModelIsRoomCreatorEvent inEvent) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent][Enter]");

            Session.ForceUpdateModelIsPublishedByRoomCreatorInputData forceUpdateData = new Session.ForceUpdateModelIsPublishedByRoomCreatorInputData();

            List<long> modelIdList = new List<long>();

            string creator = GetLocalPlayerID();

            // The match is an ordinal string comparison against the local player id. If no model
            // matches, the request is still sent, with an empty id array.
            for (int i = 0; i < sharedModels.Count; i++) {
                SharedModel sharedModel = sharedModels[i];
                if (string.Equals(sharedModel.metadata.modelControlOwner , creator)) {
                    modelIdList.Add(sharedModel.ID);
                    UnityEngine.Debug.Log("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent] Add ID : " + sharedModel.ID.ToString() );
                }
            }


            forceUpdateData.ids = modelIdList.ToArray();

            forceUpdateData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            forceUpdateData.isPublishedByRoomCreator = inEvent.isPublishedByRoomCreator;
            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            // Both callbacks raise the complete event, so listeners are released whether the
            // request succeeds or fails. Only on success is the play message sent to the other
            // players. The last argument is false here, whereas the single-model handler passes
            // true.
            vrMeetingWebServiceHelper.ForceUpdateIsPublishByRoomCreatorRequest(forceUpdateData,
                (string inStr) => {
                    UnityEngine.Debug.Log("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent] complete");

                    VRMeetingMultiplayerManager.instance.SendPlay3DModelMessage(NetworkTargets.OTHERS);

                    EventBus.TriggerEvent(new PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent());
                },
                (string inErr) => {
                    UnityEngine.Debug.LogError("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent] inErr : " + inErr);

                    EventBus.TriggerEvent(new PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent());
                }, false);

            UnityEngine.Debug.Log("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent][Leave]");
        }

        /// <summary>
        /// Sends the same kind of request as the handler above, but for the one model id carried by
        /// the event. Both callbacks only log, and no completion event is raised.
        /// </summary>
        void OnPDSMakeModelIsRoomCreatorEvent(PDSMakeModelIsRoomCreatorEvent inEvent) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnPDSMakeModelIsRoomCreatorEvent][Enter]");

            Session.ForceUpdateModelIsPublishedByRoomCreatorInputData forceUpdateData = new Session.ForceUpdateModelIsPublishedByRoomCreatorInputData();

            List<long> modelIdList = new List<long>();

            modelIdList.Add(inEvent.modelId);

            string creator = GetLocalPlayerID();

            forceUpdateData.ids = modelIdList.ToArray();
            forceUpdateData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            forceUpdateData.isPublishedByRoomCreator = inEvent.isPublishedByRoomCreator;
            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            vrMeetingWebServiceHelper.ForceUpdateIsPublishByRoomCreatorRequest(forceUpdateData,
                (string inStr) => {
                    UnityEngine.Debug.Log("[ModelViewingDevice][OnPDSMakeModelIsRoomCreatorEvent] complete");
                },
                (string inErr) => {
                    UnityEngine.Debug.LogError("[ModelViewingDevice][OnPDSMakeModelIsRoomCreatorEvent] inErr : " + inErr);
                }, true);

            UnityEngine.Debug.Log("[ModelViewingDevice][OnPDSMakeModelIsRoomCreatorEvent][Leave]");
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits left to right, so the null checks on SessionData and
        /// CurrentFileRoomData guard the member reads after them. A missing session or room gives
        /// false instead of an exception. The remaining conditions require a personal-office room
        /// whose custom scene matches the join manager's personal-office scene and whose creator is
        /// the signed-in account.
        /// </summary>
        bool IsInSelfPersonalOffice() {
            return null != VRMeetingDataManager.instance.SessionData &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                VRMeetingJoinRoomManager.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene &&
                SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
        }

        /// <summary>
        /// Answers the query synchronously with a reply event carrying GetSelfModelCount.
        /// </summary>
        void OnPDSQuerySelf3DModelNumEvent(VRMeeting.Events.PDS.UI.PDSQuerySelf3DModelNumEvent inEvent) {
            EventBus.TriggerEvent(new VRMeeting.Events.PDS.UI.PDSReturnSelf3DModelNumEvent(GetSelfModelCount()));
        }
        void OnLowMemoryStatus(LowMemoryStatusEvent inEvent) {
            OnLowMemory();
        }

        /// <summary>
        /// A null event is skipped, apart from the enter and leave logs. An id that matches no
        /// shared model is logged as an error, and no lock change is made.
        /// </summary>
        void OnVRMeetingMultiplayer3DModelSetLockEvent(VRMeetingMultiplayer3DModelSetLockEvent inEvent) {
            UnityEngine.Debug.Log("[Request3DModelControlHandler][VRMeetingMultiplayer3DModelSetLockEvent][Enter]");
            if (null != inEvent) {
                UnityEngine.Debug.Log("[Request3DModelControlHandler][VRMeetingMultiplayer3DModelSetLockEvent] modelId: " + inEvent.modelId.ToString());
                SharedModel model = FindSharedModel(inEvent.modelId);
                if (null == model) {
                    UnityEngine.Debug.LogError("[Request3DModelControlHandler][VRMeetingMultiplayer3DModelSetLockEvent] sharedModel not found. modelId: " + inEvent.modelId.ToString());
                } else {
                    model.SetLock(inEvent.isLocked);
                }
            }
            UnityEngine.Debug.Log("[Request3DModelControlHandler][VRMeetingMultiplayer3DModelSetLockEvent][Leave]");
        }

        /// <summary>
        /// Same lookup pattern as the lock handler: the auto-rotate state is applied only when
        /// FindSharedModel returns a model.
        /// </summary>
        void OnVRMeetingMultiplayer3DModelSetAutoRotateEvent(VRMeetingMultiplayer3DModelSetAutoRotateEvent inEvent) {
            UnityEngine.Debug.Log("[ModelViewingDevice][VRMeetingMultiplayer3DModelSetAutoRotateEvent][Enter]");
            if (null != inEvent) {
                UnityEngine.Debug.Log("[ModelViewingDevice][VRMeetingMultiplayer3DModelSetAutoRotateEvent] modelId: " + inEvent.modelId.ToString());
                SharedModel model = FindSharedModel(inEvent.modelId);
                if (null == model) {
                    UnityEngine.Debug.LogError("[ModelViewingDevice][VRMeetingMultiplayer3DModelSetAutoRotateEvent] sharedModel not found. modelId: " + inEvent.modelId.ToString());
                } else {
                    model.SetAutoRotate(inEvent.isAutoRotating);
                }
            }
            UnityEngine.Debug.Log("[ModelViewingDevice][VRMeetingMultiplayer3DModelSetAutoRotateEvent][Leave]");
        }

        /// <summary>
        /// The scale from the event is applied through SetInitScale. Unknown ids only produce an
        /// error log.
        /// </summary>
        void OnVRMeetingMultiplayer3DModelSetInitScaleEvent(VRMeetingMultiplayer3DModelSetInitScaleEvent inEvent) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayer3DModelSetInitScaleEvent][Enter]");
            if (null != inEvent) {
                UnityEngine.Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayer3DModelSetInitScaleEvent] modelId: " + inEvent.modelId.ToString());
                SharedModel model = FindSharedModel(inEvent.modelId);
                if (null == model) {
                    UnityEngine.Debug.LogError("[ModelViewingDevice][OnVRMeetingMultiplayer3DModelSetInitScaleEvent] sharedModel not found. modelId: " + inEvent.modelId.ToString());
                } else {
                    model.SetInitScale(inEvent.scale);
                }
            }
            UnityEngine.Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayer3DModelSetInitScaleEvent][Leave]");
        }

        /// <summary>
        /// Reassigns `sharedModels` from GetAllSharedModels before building one placed-object info
        /// per model, then returns the full list in a single reply event.
        /// </summary>
        void OnRetrievePlacedSharedModelsEvent(RetrieveSharedModelPlacedInfosEvent e) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnRetrievePlacedSharedModelsEvent][Enter]");
            List<VRMeeting.PlacedObjects.PlacedObjectInfo> allSharedModelInfos = new List<VRMeeting.PlacedObjects.PlacedObjectInfo>();
            var userData = VRMeetingDataManager.instance.UsersData;

            sharedModels = GetAllSharedModels();
            sharedModels.ForEach(x => {
                VRMeeting.Menu.ModelViewingDevice.ModelMetadata metadata = x.metadata;
                // A missing or whitespace-only owner name is shown as "-".
                string ownerName = !string.IsNullOrWhiteSpace(metadata.ownerName) ? metadata.ownerName : "-";
                System.DateTime shareTime = VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp(metadata.createTimeStamp);
                shareTime = shareTime.ToLocalTime();
                // The "hh" and "tt" format specifiers give a 12-hour clock with an AM/PM
                // designator, so a 14:05 local time renders as "02:05 PM" with its date.
                string shareTimeString = shareTime.ToString("yyyy/MM/dd hh:mm tt");
                bool isSharedBySelf = metadata.modelControlOwner == userData.Me.Profile.Id;
                // The model type is the text after the last dot of the object name. For example,
                // "chair.v2.fbx" gives "fbx", and a name with no dot gives the whole name.
                var nameSplit = x.metadata.objectName.Split('.');
                string modelType = nameSplit[nameSplit.Length - 1];
                // Stays -1 when the model has no memory estimator component, so the info then
                // carries -1 rather than a measured value.
                float usedMemoryMB = -1;
                if (null == x.Model) {
                    UnityEngine.Debug.LogError("[ModelViewingDevice][OnRetrievePlacedSharedModelsEvent] model is null : " + x.metadata?.ToString());
                    // This return exits only the lambda, so the model with a null Model is left
                    // out of the reply and the loop continues with the next model.
                    return;
                }
                var memory = x.Model.GetComponent<VRMeeting.RecordMemory.ModelMemoryUsageEstimator>();

                if (memory != null) {
                    UnityEngine.Debug.Log("[ModelViewingDevice][OnRetrievePlacedSharedModelsEvent] Estimate memory");
                    usedMemoryMB = memory.EstimateMemoryUsage(x.metadata.objectName, x.metadata.ownerName, x.metadata.textureAccumulatedSize, x.metadata.IsPolygonStreaming);
                }

                var sharedModelInfo = new VRMeeting.PlacedObjects.SharedModelPlacedInfo(x.Model, metadata.objectName, metadata.modelControlOwner, ownerName, 
                                                                                        shareTimeString, modelType, isSharedBySelf, x.ID, x.metadata.IsPolygonStreaming, 
                                                                                        usedMemoryMB, metadata.fileSize, metadata.displayGroup);
                allSharedModelInfos.Add(sharedModelInfo);
            });

            EventBus.TriggerEvent(new ReturnSharedModelPlacedInfosEvent(allSharedModelInfos));
        }
        /// <summary>
        /// Collects the memory estimator of every shared model that has both a loaded Model and the
        /// component. Only polygon-streaming models are re-estimated first; the others are added
        /// with whatever their estimators already hold.
        /// </summary>
        void OnGetModelMemoryUsageListEvent(GetModelMemoryUsageListEvent evt) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnGetContentWindowTextureMemoryUsageListEvent]");
            List<ModelMemoryUsageEstimator> modelMemoryUsageEstimatorList = new List<ModelMemoryUsageEstimator>();
            var userData = VRMeetingDataManager.instance.UsersData;

            sharedModels = GetAllSharedModels();
            sharedModels.ForEach(x => {
                // Models without a loaded GameObject are skipped, because GetComponent would be
                // called on null.
                if (null == x.Model) {
                    return;
                }
                VRMeeting.RecordMemory.ModelMemoryUsageEstimator estimator =
                    x.Model.GetComponent<VRMeeting.RecordMemory.ModelMemoryUsageEstimator>();
                if (estimator != null) {

                    if (x.metadata.IsPolygonStreaming) {
                        UnityEngine.Debug.Log("[ModelViewingDevice][OnGetModelMemoryUsageListEvent] PolygonStreaming model");
                        estimator.EstimateMemoryUsage(x.metadata.objectName, x.metadata.ownerName, x.metadata.textureAccumulatedSize, x.metadata.IsPolygonStreaming);
                    }
                    modelMemoryUsageEstimatorList.Add(estimator);
                }
            });

            EventBus.TriggerEvent(new ReceiveModelMemoryUsageListEvent(modelMemoryUsageEstimatorList));
        }
        /// <summary>
        /// Unshares the given id, passing false as the second argument of UnShareModel.
        /// </summary>
        void OnRemovePlacedSharedModelEvent(RemovePlacedSharedModelEvent e) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnRemovePlacedSharedModelEvent][Enter]");
            UnShareModel(e.id, false);
        }

        /// <summary>
        /// Reports 0 when GetAllSharedModels returns null, and otherwise reports the list's Count.
        /// </summary>
        void OnTelemetryRetrieveSharedModelNumberEvent(TelemetryRetrieveSharedModelNumberEvent theEvent) {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnTelemetryRetrieveSharedModelNumberEvent][Enter]");
            int sharedModelsNum = 0;
            List<SharedModel> sharedModelsList = GetAllSharedModels();
            if (null != sharedModelsList) { sharedModelsNum = sharedModelsList.Count; }

            EventBus.TriggerEvent(new TelemetryReturnSharedModelNumberEvent(sharedModelsNum));
        }

        /// <summary>
        /// Other settings changes are ignored. The raw setting value is cast to VisualQuality
        /// before the triangle budget is updated.
        /// </summary>
        void OnVisualQualityLevelSettingsChanged(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent) {
            if (theEvent.settingItemId == SettingsItemId.VisualQuality) {
                VisualQuality visualQuality = (VisualQuality)theEvent.newSettingValue;
                UnityEngine.Debug.Log("[ModelViewingDevice][PolygonStreaming][OnVisualQualityLevelSettingsChanged] " + visualQuality);
                SetTriangleBudget(visualQuality);
            }
        }

        /// <summary>
        /// Maps Low, Mid and High to their budget fields. Any other enum value falls back to the
        /// medium budget. The result is written into the stream controller's init options.
        /// </summary>
        void SetTriangleBudget(VisualQuality visualQuality) {
            int triangleBudget;
            switch (visualQuality) {
                case VisualQuality.Low:
                    triangleBudget = lowQuality;
                    break;
                case VisualQuality.Mid:
                    triangleBudget = mediumQuality;
                    break;
                case VisualQuality.High:
                    triangleBudget = highQuality;
                    break;
                default:
                    triangleBudget = mediumQuality;
                    break;
            }
            UnityEngine.Debug.Log("[ModelViewingDevice][PolygonStreaming][SetTriangleBudget] " + triangleBudget);
            streamController.streamControllerInitOptions.TriangleBudget = triangleBudget;
        }

        /// <summary>
        /// Reads the JSON metadata file stored at the model path plus the metadata extension. The
        /// cache counts as current only if that file exists, marks the download complete, and holds
        /// a write time no earlier than the model's.
        /// </summary>
        internal bool IsHardDiskCacheFileUpToDate(long modelLastWriteTimeStamp, string modelWorkingPath) {
            UnityEngine.Debug.Log("[ModelViewingDevice][IsHardDiskCacheFileUpToDate][Enter]");

            string metadataFilePath = modelWorkingPath + metaDataFileExtension;
            if (!File.Exists(metadataFilePath)) {
                UnityEngine.Debug.Log("[ModelViewingDevice][IsHardDiskCacheFileUpToDate][Leave] " + metadataFilePath + " not exist.");
                return false;
            }

            string metaDataString = LoadMetaDataFile(metadataFilePath);
            UnityEngine.Debug.Log("[ModelViewingDevice][IsHardDiskCacheFileUpToDate] " + metaDataString);
            VRMeeting.ModelInteraction.ModelHardDiskCacheMetaData metaData = Newtonsoft.Json.JsonConvert.DeserializeObject<VRMeeting.ModelInteraction.ModelHardDiskCacheMetaData>(metaDataString);

            // A missing `isDownloadComplete` field deserializes to false, so metadata written
            // before the download finished always forces a fresh download.
            if (metaData.isDownloadComplete == false) {
                UnityEngine.Debug.Log("[ModelViewingDevice][IsHardDiskCacheFileUpToDate][Leave] isDownloadComplete not existed or false");
                return false;
            }

            long hardDiskCacheLastWriteTimeStamp = metaData.LastWriteTimeStamp;

            UnityEngine.Debug.Log("[ModelViewingDevice][IsHardDiskCacheFileUpToDate]" +
                    "\ncurrent model LastWriteTimeStamp:" +
                    "\n" + modelLastWriteTimeStamp +
                    "\nhard disk file LastWriteTimeStamp:" +
                    "\n" + hardDiskCacheLastWriteTimeStamp);

            // For example, a model timestamp of 1000 against a cached 1200 gives true, while 1300
            // against 1200 gives false.
            bool isUpToDate = modelLastWriteTimeStamp <= hardDiskCacheLastWriteTimeStamp; //allow have smaller write time, that will caused by force update

            UnityEngine.Debug.Log("[ModelViewingDevice][IsHardDiskCacheFileUpToDate][Leave]");
            return isUpToDate;
        }

        /// <summary>
        /// Overwrites rather than appends, so each model's metadata file always holds a single JSON
        /// line. Any exception from the write is caught and logged, and the leave log is printed
        /// either way.
        /// </summary>
        internal void SaveMetaDataFile(string modelWorkingPath, ModelMetadata metadata, bool isDownloadComplete) {
            UnityEngine.Debug.Log("[ModelViewingDevice][SaveMetaDataFile][Enter]");

            try {

                if (string.IsNullOrEmpty(modelWorkingPath)) {
                    UnityEngine.Debug.LogError("[ModelViewingDevice][SaveMetaDataFile] modelWorkingPath is null or empty");
                    return;
                }

                // Because the file is rewritten on every save, its LastWriteTime resets. The
                // seven-day purge below therefore counts from the last save, not from the first
                // download.
                StreamWriter writer = new StreamWriter(modelWorkingPath + metaDataFileExtension, false); 
                // A timestamp of long.MaxValue is stored as 0. A later freshness check with a
                // model timestamp above 0 then sees the cache as older and reports it as not up to
                // date.
                string metaDataString = Newtonsoft.Json.JsonConvert.SerializeObject(new VRMeeting.ModelInteraction.ModelHardDiskCacheMetaData(metadata.lastWriteTimeStamp == long.MaxValue ? 0 : metadata.lastWriteTimeStamp, isDownloadComplete));
                writer.WriteLine(metaDataString);
                writer.Close();
            } catch (System.Exception e) {
                UnityEngine.Debug.LogError("[ModelViewingDevice][SaveMetaDataFile] Exception: " + e.Message);
            }
            UnityEngine.Debug.Log("[ModelViewingDevice][SaveMetaDataFile][Leave]  writer closed");
        }

        /// <summary>
        /// Reads the whole metadata file as one string. Any I/O exception propagates to the caller.
        /// </summary>
        string LoadMetaDataFile(string metaDataFilePath) { 
            UnityEngine.Debug.Log("[ModelViewingDevice][GetLastWriteTimeStampFromFile][Enter]");

            StreamReader reader = new StreamReader(metaDataFilePath);
            string metaDataStr = reader.ReadToEnd();
            reader.Close();
            UnityEngine.Debug.Log("[ModelViewingDevice][GetLastWriteTimeStampFromFile][Leave] " + metaDataStr);

            return metaDataStr;
        }


        /// <summary>
        /// Purges expired entries from the hard-disk cache folder.
        /// </summary>
        void DeleteOutDatedFileFromHardDiskCache() {
            UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedFileFromHardDiskCache][Enter] ");
            DeleteOutDatedMetaDataAndFile(hardDiskCacheLocalFolderName);
            UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedFileFromHardDiskCache][Leave] ");
        }
        /// <summary>
        /// Purges expired entries from the folder used for models the user does not own.
        /// </summary>
        void DeleteOutDatedTempMetaDataAndFile() {
            UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedTempMetaDataAndFile][Enter] ");
            DeleteOutDatedMetaDataAndFile(nonOwnerModelLocalFolderName);
            UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedTempMetaDataAndFile][Leave] ");
        }

        /// <summary>
        /// Looks under the application's persistent data path. A folder that does not exist means
        /// there is nothing to delete.
        /// </summary>
        void DeleteOutDatedMetaDataAndFile(string folderName) {
            UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedMetaDataAndFile][Enter] ");

            var hardDiskCachePath = Path.Combine(UnityEngine.Application.persistentDataPath, folderName);

            if (!Directory.Exists(hardDiskCachePath)) {
                UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedMetaDataAndFile][Leave] hardDiskCachePath " + hardDiskCachePath + " not exist");
                return;
            }


            DirectoryInfo directory = new DirectoryInfo(hardDiskCachePath);
            string searchPattern = "*" + metaDataFileExtension;

            // Without a SearchOption, GetFiles scans only the folder itself, so metadata files in
            // subfolders are never purged.
            FileInfo[] infos = directory.GetFiles(searchPattern);

            foreach (FileInfo fileInfo in infos) {
                UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedMetaDataAndFile] file.Length: " + fileInfo.Length + "\nLastWriteTime: " + fileInfo.LastWriteTime);
                // The age is measured against local time. For example, metadata last saved 8 days
                // ago is deleted, while metadata saved 6 days ago is kept.
                if (fileInfo.LastWriteTime < System.DateTime.Now.AddDays(-7)) {
                    // The companion model file's path is the metadata path with the extension
                    // removed. The model file is deleted before its metadata, and only if it still
                    // exists.
                    var filePathWithoutExtension = fileInfo.FullName.Replace(metaDataFileExtension, "");
                    if (File.Exists(filePathWithoutExtension)) {
                        UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedMetaDataAndFile] delete out dated model file");
                        File.Delete(filePathWithoutExtension);
                    }

                    UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedMetaDataAndFile] delete out dated metadata file");
                    fileInfo.Delete();
                }
            }
            UnityEngine.Debug.Log("[ModelViewingDevice][DeleteOutDatedMetaDataAndFile][Leave] ");
        }

        /// <summary>
        /// Broadcasting hands this class's success and error callbacks to the model, so cleanup
        /// runs here when the save finishes.
        /// </summary>
        internal void StartBroadcast(SharedModel sharedModel) {
            sharedModel.StartBroadcast(OnSaveSuccess, OnSaveError);
        }

        void OnSaveSuccess(SharedModel sharedModel) {
            sharedModel.RemoveBroadcaster();
        }

        /// <summary>
        /// A failed save hides the loading UI, detaches the broadcaster and drops the model from
        /// `sharedModels`. It does not call Close, unlike the closed-model path.
        /// </summary>
        void OnSaveError(string inData, SharedModel sharedModel) {
            sharedModel.Close3DLoadingUI();
            sharedModel.RemoveBroadcaster();
            sharedModels.Remove(sharedModel);
        }

        /// <summary>
        /// Linear search of `ignoredFiles`. An id appears there when its download has been
        /// cancelled, and an empty collection returns false.
        /// </summary>
        bool IsCanceledDownlaod(long modelID) {

            foreach (long id in ignoredFiles) {
                if (id == modelID) {
                    return true;
                }
            }
            return false;
        }
    }
}
