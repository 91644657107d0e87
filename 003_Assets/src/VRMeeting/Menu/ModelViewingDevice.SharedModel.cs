using UnityEngine;
using CommonComponent;
using VRMeeting.Gizmo3D;
using VRMeeting.Multiplayer;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice
    {
        internal partial class SharedModel
        {
            #region Helpers are dropped once their stage is over

            /// <summary>
            /// Each helper is only needed for its own stage. Dropping the reference makes later
            /// null checks, such as the ones in Close and DeleteTempFile, skip it.
            /// </summary>
            internal void RemoveBroadcaster()
            {
                modelBroadcaster = null;
            }

            internal void RemoveDownloader()
            {
                modelDownloader = null;
            }

            internal void RemoveLoader()
            {
                modelLoader = null;
            }

            #endregion

            #region Methods for Downloader

            // Another model is loading the same file: wait for it and copy it instead of downloading again.
            internal void WaitForClone()
            {
                CurrentState = State.WaitForClone;
            }

            internal void TryToClone()
            {
                // The source is the other model already loading the same file. It is only
                // reachable through the downloader.
                SharedModel source = (modelDownloader != null) ? modelDownloader.sameSource : null;
                // A source that is in an error state, cancelled or closing will never reach Using.
                // In that case this model falls back to its own download.
                if (source == null || !source.IsAlivedState)
                {
                    Debug.Log("[SharedModel][TryToClone] source model is gone, download by myself, file id " + id);
                    if (modelDownloader != null)
                    {
                        // Forget the dead source so it is not looked at again.
                        modelDownloader.sameSource = null;
                    }
                    CurrentState = State.WaitForDownload;
                    return;
                }

                // Wait until the source is fully in use and has its wrapped child. RawModel reads
                // GetChild(0), which would throw on an empty wrapper.
                if (source.CurrentState != State.Using || source.Model == null || source.Model.transform.childCount == 0)
                {
                    // not ready yet, try again next update
                    return;
                }

                Debug.Log("[SharedModel][TryToClone] clone from model " + source.ID + " to " + id);
                // Copy only the inner raw model, not the source's wrapper. The copy then goes
                // through the same OnLoadSuccess path as a freshly loaded model.
                GameObject rawModel = UnityEngine.Object.Instantiate(source.RawModel);
                // Instantiate appends "(Clone)" to the name, so the source name is restored.
                rawModel.name = source.RawModel.name;
                rawModel.SetActive(true);
                // Take file type, name, triangle count and texture size from the source, since
                // this model skips loading and never measures them itself.
                CopyLoadedInfo(source.metadata);
                // No download happens for a clone, so the downloader is dropped before entering
                // Loading.
                RemoveDownloader();
                CurrentState = State.Loading;
                instance.OnLoadSuccess(rawModel, this);
            }

            // The model pool still holds a loaded copy of this file: use it.
            internal void AssignRawModel(ModelMetadata poolMetadata, GameObject rawModel)
            {
                Debug.Log("[SharedModel][AssignRawModel] file id " + id);
                CopyLoadedInfo(poolMetadata);
                // Detach the pooled object from its current parent before it is handed on like a
                // newly loaded model.
                rawModel.transform.SetParent(null);
                rawModel.SetActive(true);
                CurrentState = State.Loading;
                instance.OnLoadSuccess(rawModel, this);
            }

            void CopyLoadedInfo(ModelMetadata loaded)
            {
                // Null leaves the metadata as it is. Only the four load-time fields are copied;
                // owner, position, lock and the other per-model fields stay this model's own.
                if (loaded == null)
                {
                    return;
                }
                metadata.fileType = loaded.fileType;
                metadata.objectName = loaded.objectName;
                metadata.triangleCount = loaded.triangleCount;
                metadata.textureAccumulatedSize = loaded.textureAccumulatedSize;
            }

            // The user agreed to show an asset bundle model that is over the limits: finish loading it.
            internal void OnLoadAssetbundleComplete()
            {
                // Without a loader nothing can be finished, and the state is left unchanged.
                if (modelLoader == null)
                {
                    Debug.LogError("[SharedModel][OnLoadAssetbundleComplete] no loader, file id " + id);
                    return;
                }
                CurrentState = State.Loading;
                modelLoader.OnLoadObjectComplete();
            }

            internal bool DeleteTempFile()
            {
                // No loader means no temp file was created through it, so this reports success.
                if (modelLoader == null)
                {
                    return true;
                }
                return modelLoader.DeleteTempFile();
            }

            #endregion Methods for Downloader

            #region Changes from other players

            internal void SetLock(bool isLocked)
            {
                // Metadata is updated even when the model is not loaded, and the event is raised
                // in every case.
                metadata.isLocked = isLocked;
                ModelControl modelControl = ModelControlRef;
                if (modelControl != null)
                {
                    modelControl.IsLocked = isLocked;
                }
                EventBus.TriggerEvent(new VRMeeting.Events.ModelInteraction.ModelRequestControlStatusChangedEvent(id));
            }

            internal void SetAutoRotate(bool isAutoRotating)
            {
                metadata.isAutoRotating = isAutoRotating;
                ModelControl modelControl = ModelControlRef;
                if (modelControl != null)
                {
                    modelControl.SetAutoRotate(isAutoRotating);
                }
            }

            internal void SetInitScale(Vector3 scale)
            {
                metadata.modelInitScale = scale;
                ModelControl modelControl = ModelControlRef;
                if (modelControl != null)
                {
                    modelControl.SetInitScale(scale);
                }
            }

            #endregion

            #region Methods for Owner

            // Save the co-owners (and the requester that left) of this model to the server.
            internal void UpdateRequesterDataToServer(CallbackDefs.StringDelegate onComplete, CallbackDefs.StringDelegate onError)
            {
                ModelControl modelControl = ModelControlRef;
                if (modelControl == null)
                {
                    Debug.LogError("[SharedModel][UpdateRequesterDataToServer] model is not loaded, file id " + id);
                    if (onError != null)
                    {
                        onError("model is not loaded");
                    }
                    return;
                }
                // The upload is done by the model control, so it is given this model's co-owner
                // data first.
                modelControl.modelCoOwnerData = metadata.modelCoOwnerData;
                modelControl.UpdateCoOwnerDataToServer(onComplete, onError);
            }

            /// <summary>
            /// Stop sharing this model: remove it from the room on the server, close it here and ask the others to refresh.
            /// </summary>
            /// <param name="immediately">true to close it here at once, false to wait for the server</param>
            internal void UnShare(bool immediately)
            {
                // UnShare runs at most once per model. Later calls return at once, even while the
                // first server request is still pending.
                if (isUnshared)
                {
                    return;
                }
                isUnshared = true;
                Debug.Log("[SharedModel][UnShare] file id " + id + " immediately " + immediately);

                // With immediately, the model is closed before the request is sent. Otherwise it
                // is closed in whichever callback runs, success or error, so it closes either way.
                if (immediately)
                {
                    CloseAndForget();
                }

                // Id 0, or no current room data, means there is nothing to remove on the server.
                // The model is then only closed here.
                if (id == 0 || VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.SessionData == null
                    || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                {
                    // never saved to the server
                    if (!immediately)
                    {
                        CloseAndForget();
                    }
                    return;
                }

                VRMeeting.Session.UpdateOrRemoveContentRoomModelInput removeData = new VRMeeting.Session.UpdateOrRemoveContentRoomModelInput();
                removeData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                removeData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                removeData.id = id;

                VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                // The callbacks capture id and immediately. They run after the request completes,
                // possibly after this model has been closed.
                helper.RemoveContentRoomMultipleModelDataRequest(removeData,
                    (string inData) =>
                    {
                        Debug.Log("[SharedModel][UnShare] removed from server, file id " + id);
                        if (!immediately)
                        {
                            CloseAndForget();
                        }
                        // Other players are asked to refresh only after the server removal
                        // succeeded, never on error.
                        if (VRMeetingMultiplayerManager.instance != null)
                        {
                            VRMeetingMultiplayerManager.instance.SendAskToRefresh3DModelDataMessage();
                        }
                    },
                    (string inError) =>
                    {
                        Debug.LogError("[SharedModel][UnShare] remove from server failed, file id " + id + ", err : " + inError);
                        if (!immediately)
                        {
                            CloseAndForget();
                        }
                    });
            }

            void CloseAndForget()
            {
                // Close runs before the model is removed from the list.
                Close();
                if (instance != null)
                {
                    instance.sharedModels.Remove(this);
                }
            }

            #endregion Methods for Owner
        }
    }
}
