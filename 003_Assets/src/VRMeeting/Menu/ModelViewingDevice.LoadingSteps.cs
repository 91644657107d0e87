using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Caress;
using CommonComponent;
using DateTime = System.DateTime;
using Debug = UnityEngine.Debug;

#if PLATFORM_IS_PSVR2
using Common.UI;
using Common.UI.Desktop;
using Common.UI.QuickDialog;
#else


#if PLATFORM_IS_TELLEMEX
using TelleMex.BRARIBEXStore;
using BRARIBEX.UnityPlugin.PoseTracker;
#elif PLATFORM_IS_BRARIBEX
using BRARIBEX.UnityPlugin.PoseTracker;
#endif
#endif
using ICSharpCode.SharpZipLib.Zip;
using TriLibCore;
using TriLibCore.General;
using TriLibCore.Mappers;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Video;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu.ContextMenu;
using VRMeeting.Multiplayer;
using VRMeeting.RecordMemory;
using VRMeeting.SceneState;
using VRMeeting.TimeUtils;
using VRMeeting.UI;
using VRMeeting.Users;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.VFB.OMC;


#if !PLATFORM_IS_PSVR2
using System.IO.Compression;
#endif

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        private void UpdateWaitForDownload()
        {
            int downloadFilesCount = 0;
            bool havePopUITreeOpen = false;
            bool needToUpdate = false;

            foreach (SharedModel sharedModel in sharedModels)
            {
                if (SharedModel.State.Downloading == sharedModel.CurrentState)
                {
                    downloadFilesCount++;
                }
                else if (sharedModel.metadata.IsPolygonStreaming)
                {
                    if (SharedModel.State.Loading == sharedModel.CurrentState || SharedModel.State.WaitForRetryDownload == sharedModel.CurrentState)
                    {
                        downloadFilesCount++;
                    }
                }

                if (!havePopUITreeOpen && null != VRMeetingModelContextMenuManager.Instance && null != sharedModel.Model && VRMeetingModelContextMenuManager.Instance.IsContextMenuOpened(sharedModel.Model))
                {
                    havePopUITreeOpen = true;
                }
            }

            if (downloadFilesCount < 2)
            {
                foreach (SharedModel sharedModel in sharedModels)
                {
                    if (SharedModel.State.WaitForDownload == sharedModel.CurrentState)
                    {
                        if (IsAppLowMemory)
                        {
                            OnLowMemoryAbortLoad(sharedModel);
                            break;
                        }

                        sharedModel.StartDownload(OnDownloadSuccess, OnDownloadError);
                        downloadFilesCount++;
                        if (downloadFilesCount >= 2)
                        {
                            Debug.Log("[ModelViewingDevice][UpdateWaitForDownload] max download files.");
                            break;
                        }
                    }
                    else if (sharedModel.metadata.IsPolygonStreaming && !havePopUITreeOpen && SharedModel.State.Using == sharedModel.CurrentState && sharedModel.metadata.IsPolygonStramingExpire() && !sharedModel.Model.GetComponent<ModelControl>().gizmoManager.IsDragging)
                    {
                        sharedModel.RecordModelControlStatus();
                        sharedModel.DestroyModel();
                        sharedModel.CurrentState = SharedModel.State.WaitForRetryDownload;
                        needToUpdate = true;
                        downloadFilesCount++;
                        if (downloadFilesCount >= 2)
                        {
                            Debug.Log("[ModelViewingDevice][PolygonStreaming][UpdateReDownloadPolygonStreaming] max download files.");
                            break;
                        }
                    }
                }
            }

            foreach (SharedModel sharedModel in sharedModels)
            {
                if (SharedModel.State.WaitForClone == sharedModel.CurrentState)
                {
                    sharedModel.TryToClone();
                }
            }

            if (needToUpdate)
            {
                Debug.Log("[ModelViewingDevice][PolygonStreaming][updateReDownloadPolygonStreaming] need to update");
                VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[UpdateReDownloadPolygonStreaming]", null);
            }
        }

        private void UpdateWaitForUserConfirmDownload()
        {
            foreach (SharedModel sharedModel in sharedModels)
            {
                if (SharedModel.State.WaitForUserConfirmDownload == sharedModel.CurrentState)
                {
                    OnConfirmToDownload(sharedModel);
                    break;
                }
            }
        }

        private void WaitForDownloadModel(VRMeetingMultiplayerPlay3DModelEvent playEvent, string requestBy)
        {
            Debug.Log("[ModelViewingDevice][WaitForDownloadModel][Enter]");

            SharedModel sharedModel = FindSharedModel(playEvent.id);
            if (sharedModel == null)
            {
                sharedModel = new SharedModel(
                    playEvent.senderPlayerId,
                    playEvent.fileId,
                    string.Empty,
                    null,
                    playEvent.blobInfoData,
                    Vector3.up,
                    playEvent.lastWriteTimeStamp,
                    playEvent.isPublishedByRoomCreator,
                    false,
                    playEvent.s3Key,
                    playEvent.fileSize,
                    playEvent.displayGroup
                );
                sharedModel.ID = playEvent.id;
                sharedModels.Add(sharedModel);
            }

            sharedModel.WaitForDownload(playEvent, requestBy);
            Debug.Log("[ModelViewingDevice][WaitForDownloadModel][Leave]");
        }

        private void CancelDownloadModel(long id)
        {
            var sharedModel = FindSharedModel(id);
            if (sharedModel != null)
            {
                sharedModel.Close();
            }
        }

        private void OnDownloadSuccess(byte[] inData, string inLandingPath, SharedModel sharedModel)
        {
            Debug.Log("[ModelViewingDevice][OnDownloadSuccess][Enter]  file id: " + sharedModel.ID);

            ModelMetadata metadata = sharedModel.metadata;

            // Fix Unity AssetBundle cannot load some local file path
            string absolutePath = PathProcess(inLandingPath);

            metadata.fileName = Path.GetFileName(absolutePath);
            metadata.objectName = metadata.fileName;

            sharedModel.RemoveDownloader();

            if (false == metadata.isOriginalModel)
            {
                RemoveAssetbundlePlatformSuffix(ref metadata.fileName);
                metadata.objectName = metadata.fileName.Replace(".ab", "");
                Debug.Log("[OnDownloadSuccess] RemoveAssetbundlePlatformSuffix");
            }

            if (metadata.IsPolygonStreaming)
            {
                Debug.Log("[ModelViewingDevice][OnDownloadSuccess][PolygonStreaming] get streaming url");

                //refresh timeoutcheck

                sharedModel.metadata.UpdatePolygonStramingExpireTime();

                if (null == inData)
                {
                    Debug.LogError("[ModelViewingDevice][OnDownloadSuccess][PolygonStreaming] download content is null");
                }
                else
                {
                    PolygonStreamingResp streamingResp = JsonUtility.FromJson<PolygonStreamingResp>(Encoding.UTF8.GetString(inData));
                    if (null == streamingResp)
                    {
                        Debug.LogError("[ModelViewingDevice][OnDownloadSuccess][PolygonStreaming] json data is null");
                    }
                    else
                    {
                        metadata.polygonStreamingUrl = streamingResp.data.downloadUrl;
                    }
                }
            }
            else if (metadata.IsSketchfabFile)
            {
                Debug.Log("[ModelViewingDevice][OnDownloadSuccess][SketchfabFile]");
            }
            else
            {
                instance.SaveMetaDataFile(absolutePath, metadata, true);
            }

            sharedModel.WaitForLoad(absolutePath);
        }

        private void OnDownloadError(string msg, bool askRetryDownload, SharedModel sharedModel)
        {
            Debug.Log("[ModelViewingDevice][OnDownloadError][Enter]");
            sharedModel.RemoveDownloader();

            sharedModel.CurrentState = SharedModel.State.WaitForUserConfirmRetryDownload;
            if (askRetryDownload)
            {
                Debug.Log("[ModelViewingDevice][OnDownloadError] DownloadRetryTime " + sharedModel.DownloadRetryTime);
                EventBus.TriggerEvent(new FileRequestErrorEvent(""));
                if (sharedModel.DownloadRetryTime < 2)
                {
                    sharedModel.DownloadRetryTime++;
                    sharedModel.CurrentState = SharedModel.State.WaitForRetryDownload;
                    VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnDownloadFileError-Retry]", null);
                }
                else
                {
                    var errCode = msg.Contains("timeout")? "408" : "400";
                    Debug.Log("[ModelViewingDevice][OnDownloadError] ShowLoadErrorDialog, msg: " + errCode);
                    if (errCode == "408" || sharedModel.IsMine())
                    {
                        ShowLoadErrorDialog(sharedModel, errCode, () => {
                            Debug.Log("[ModelViewingDevice][OnDownloadError][Confirm]");
                            ignoredFiles.Add(sharedModel.ID);
                            sharedModels.Remove(sharedModel);
                            if (sharedModel.IsMine())
                            {
                                sharedModel.UnShare(true);
                            }
                        });
                    }
                    else
                    {
                        Debug.Log("[ModelViewingDevice][OnDownloadError][Confirm] for non file owner");
                        ignoredFiles.Add(sharedModel.ID);
                        sharedModels.Remove(sharedModel);
                    }
                }
            }
            else
            {
                EventBus.TriggerEvent(new FileRequestErrorEvent(msg));
                if (sharedModel.IsMine())
                {
                    sharedModel.UnShare(true);
                }
            }
        }

        private void OnConfirmToDownload(SharedModel sharedModel)
        {
            Debug.Log("[ModelViewingDevice][OnConfirmToDownload] file: " + sharedModel.metadata.fileName);

            sharedModel.CurrentState = SharedModel.State.WaitForUserConfirmRetryDownload;
            sharedModel.ConfirmedToDownload = true;
            sharedModel.CurrentState = SharedModel.State.WaitForDownload;
        }

        private void OnLowMemoryAbortLoad(SharedModel sharedModel)
        {
            Debug.Log("[ModelViewingDevice][OnLowMemoryAbortLoad] Application System Low Memory!");

            if (sharedModel.IsMyFirstTimeCreated())
            {
                sharedModel.UnShare(true);
            }
            else
            {
                sharedModel.Close();
            }

            sharedModels.Remove(sharedModel);
            
            EventBus.TriggerEvent(new FileRequestErrorEvent("STRING_3DModelOutOfMemory"));
        }

        private void UpdateWaitForLoad()
        {
            SharedModel sharedModel = GetSharedModelByState(SharedModel.State.WaitForLoad);
            if (sharedModel != null)
            {
                var loadingModel = GetSharedModelByState(SharedModel.State.Loading);
                if (loadingModel == null) {
                    StartLoadObject(sharedModel);
                }
            }
        }

        private void UpdateWaitForUserConfirmLoad()
        {
            foreach (SharedModel sharedModel in sharedModels)
            {
                if (SharedModel.State.WaitForUserConfirmLoad == sharedModel.CurrentState)
                {
                    OnConfirmToLoad(sharedModel);

                    break;
                }
            }
        }

        private void StartLoadObject(SharedModel sharedModel)
        {
            if (sharedModel.metadata.IsPolygonStreaming)
            {
                sharedModel.StartLoadPolygonStreamingObject(streamController, OnOriginalObjectLoadSuccess, OnOriginalObjectLoadError);
            }
            else if (sharedModel.metadata.IsSketchfabFile)
            {
                sharedModel.StartLoadSketchfabObject(OnOriginalObjectLoadSuccess, OnOriginalObjectLoadError);   
            }
            else if(sharedModel.metadata.isOriginalModel)
            {
                sharedModel.StartLoadOriginalObject(OnOriginalObjectLoadSuccess, OnOriginalObjectLoadError);
            }
            else
            {
                sharedModel.StartLoadObject(abHelper, OnLoadSuccess, OnLoadError);
            }
        }

        internal void OnLoadSuccess(GameObject rawModel, SharedModel sharedModel)
        {
            Debug.Log("[ModelViewingDevice][OnLoadSuccess][Enter] " + sharedModel.ID);

            if (sharedModel.CurrentState == SharedModel.State.AbortLoad ||
                sharedModel.CurrentState == SharedModel.State.Closed)
            {
                if (rawModel)
                {
                    Destroy(rawModel);
                }

                Debug.Log("[ModelViewingDevice][OnLoadSuccess][Leave] AbortLoad " + sharedModel.ID);
                return;
            }

            sharedModel.CurrentState = SharedModel.State.Loaded;

            var isControlOwner = string.Equals(sharedModel.metadata.modelControlOwner, GetLocalPlayerID());
            
            rawModel.AddComponent<ModelOutlineController>();
            rawModel.transform.SetPositionAndRotation(sharedModel.metadata.modelInitPosition,
                sharedModel.metadata.modelInitRotation);
            rawModel = PrepareModelControl(rawModel, sharedModel.metadata, sharedModel.ID);

            if (sharedModel.ID != 0)
            {
                if (isControlOwner)
                {
                    if (null != VRMeetingMultiplayerManager.instance)
                    {
                        Debug.Log("[ModelViewingDevice][OnLoadSuccess] owner Update3DModelTransform");

                        VRMeetingMultiplayerManager.instance.Update3DModelTransform(sharedModel.ID,
                            rawModel.transform.position, rawModel.transform.rotation, rawModel.transform.localScale,
                            sharedModel.metadata.modelCoOwnerData.coOwnerIds,
                            sharedModel.metadata.lastWriteTimeStamp, sharedModel.metadata.isLocked,
                            sharedModel.metadata.isAutoRotating, sharedModel.metadata.createTimeStamp,
                            sharedModel.metadata.ownerName, sharedModel.metadata.fileSize,
                            null, null);
                    }

                    modelControlHelper.UpdateObjectTransform(sharedModel.metadata.modelControlOwner, rawModel.transform,
                        sharedModel.ID);
                }
            }

            sharedModel.StartUseModel(rawModel, isControlOwner);

            EventBus.TriggerEvent(new OpenFileCompleteEvent(sharedModel.metadata.fileType));
            if (isControlOwner)
            {
                if (null != VRMeetingMultiplayerTransformSyncManager.instance)
                    VRMeetingMultiplayerTransformSyncManager.instance.SendCurrentTransform(
                        sharedModel.ID.ToString());
            }
            else if (null != VRMeetingMultiplayerManager.instance)
            {
                VRMeetingMultiplayerManager.instance.Send3DModelAskTransformMessage(sharedModel.ID,
                    sharedModel.metadata.modelControlOwner, GetLocalPlayerID());
            }

            sharedModel.RemoveLoader();
            // add ModelMemoryUsageEstimator component
            sharedModel.Model.AddComponent<ModelMemoryUsageEstimator>().EstimateMemoryUsage(
                sharedModel.metadata.objectName,
                sharedModel.metadata.ownerName,
                sharedModel.metadata.textureAccumulatedSize,
                sharedModel.metadata.IsPolygonStreaming);
            sharedModel.Model.AddComponent<ModelThumbnailCaptureHelper>().Setup(sharedModel.ModelControlRef);
            Debug.Log("[ModelViewingDevice][OnLoadSuccess][Leave] " + sharedModel.ID);

            if (DisplayGroupUtil.ShouldShowObject(
                    sharedModel.metadata.displayGroup,
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup))
            {
                sharedModel.Model.SetActive(true);
            }
            else
            {
                sharedModel.Model.SetActive(false);
            }
        }

        private void OnLoadError(string stringKey, SharedModel sharedModel)
        {
            Debug.Log("[ModelViewingDevice][OnLoadError][Enter] " + stringKey);
            sharedModel.Close3DLoadingUI();
            if (stringKey.StartsWith("ShowLoadErrorDialog"))
            {
                var splitIndex = stringKey.IndexOf(": ");
                var errCode = splitIndex < 0? "" : stringKey.Substring(splitIndex + 1);
                ShowLoadErrorDialog(sharedModel, errCode, null);
            }
            else
            {
                EventBus.TriggerEvent(new FileRequestErrorEvent(stringKey));
            }

            sharedModel.RemoveLoader();

            sharedModels.Remove(sharedModel);
            ignoredFiles.Add(sharedModel.ID);

            if (sharedModel.IsMine())
            {
                sharedModel.UnShare(true);
            }

            Debug.Log("[ModelViewingDevice][OnLoadError][Leave] " + stringKey);
        }

        private void OnOriginalObjectLoadSuccess(GameObject rawModel, SharedModel sharedModel)
        {
            try
            {
                StartCoroutine(LoadSuccessCoroutine(rawModel, sharedModel));
            }
            catch (Exception e)
            {
                Debug.Log("[ModelViewingDevice][OnOriginalObjectLoadSuccess] " + e.Message);
                OnLoadError(e.Message, sharedModel);
            }
        }

        private void OnOriginalObjectLoadError(string stringKey, SharedModel sharedModel)
        {
            try
            {
                StartCoroutine(LoadErrorCoroutine(stringKey, sharedModel));
            }
            catch (Exception e)
            {
                Debug.Log("[ModelViewingDevice][OnOriginalObjectLoadError] " + e.Message);
                stringKey.Replace("ShowLoadErrorDialog", "");
                OnLoadError(stringKey, sharedModel);
            }
        }

        private IEnumerator LoadErrorCoroutine(string stringKey, SharedModel sharedModel)
        {
            bool isDeleted = false;
            while (!isDeleted)
            {
                try
                {
                    isDeleted = sharedModel.DeleteTempFile();
                }
                catch (Exception e)
                {
                    Debug.Log("[ModelViewingDevice][LoadErrorCoroutine] " + e.Message);
                }

                yield return new WaitForSeconds(0.1f);
            }

            OnLoadError(stringKey, sharedModel);
        }


        private IEnumerator LoadSuccessCoroutine(GameObject gameObject, SharedModel sharedModel)
        {
            bool shouldDeleteFile =
                VRMeetingDataManager.instance.UsersData.Me.Profile.Id != sharedModel.metadata.modelControlOwner;
            bool isDeleted = false;

            while (shouldDeleteFile && !isDeleted)
            {
                try
                {
                    isDeleted = sharedModel.DeleteTempFile();
                }
                catch (Exception e)
                {
                    Debug.Log("[ModelViewingDevice][LoadSuccessCoroutine] " + e.Message);
                }

                yield return new WaitForSeconds(0.1f);
            }

            OnLoadSuccess(gameObject, sharedModel);
        }

        private void OnConfirmToLoad(SharedModel sharedModel)
        {
            ShowConfirmDialogBox(string.Empty,sharedModel.errorMessageKey, sharedModel.metadata.fileName + "\n", () =>
            {
                OnConfirmToLoadClicked(sharedModel);
            }, () =>
            {
                sharedModel.CurrentState = SharedModel.State.Closed;
                if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id != sharedModel.metadata.modelControlOwner)
                {
                    sharedModel.DeleteTempFile();
                }
                sharedModel.Close3DLoadingUI();

                ignoredFiles.Add(sharedModel.ID);
                sharedModels.Remove(sharedModel);

                if (sharedModel.IsMine())
                {
                    sharedModel.UnShare(true);
                }
            });
        }

        private void OnConfirmToLoadClicked(SharedModel sharedModel)
        {
            sharedModel.ConfirmedToLoad = true;
            if (FileType.AssetBundle == sharedModel.metadata.fileType)
            {
                sharedModel.OnLoadAssetbundleComplete();
            }
            else
            {
                sharedModel.CurrentState = SharedModel.State.WaitForLoad;
            }
        }

        public bool CanRemoveModel => canRemoveModel;

        private void CheckModelControlRightByMeetingType()
        {
            if (null == VRMeetingViverseForBusinessManager.Instance)
            {
                Debug.LogError("[ModelViewingDevice][CheckModelControlRightByMeetingType][Leave] VRMeetingViverseForBusinessManager.Instance is null");
                return;
            }

            currentRoomType = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingType(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
            Debug.Log("[ModelViewingDevice][CheckModelControlRightByMeetingType] Current room type: " + currentRoomType);
            if (currentRoomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_CONTAINER)
            {
                BuildingOwnerCanRemoveModel();
            }
            else if (currentRoomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_PERSISTENT)
            {
                SpaceOwnerCanRemoveModel();
            }
            else if (currentRoomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_DYNAMIC)
            {
                RetrieveDynamicSessionTimePreiodInputModel retrieveDynamicSessionTimePreiodInputModel = new RetrieveDynamicSessionTimePreiodInputModel();
                retrieveDynamicSessionTimePreiodInputModel.startTimestamp = TimeUtility.DateTimeToTimestamp(DateTime.Now);
                retrieveDynamicSessionTimePreiodInputModel.endTimestamp = TimeUtility.DateTimeToTimestamp(DateTime.Now);
                retrieveDynamicSessionTimePreiodInputModel.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                isSessionInUse = false;
                VrMeetingWebServiceHelperForVfbDynamicSession vrMeetingWebServiceHelperForVfbDynamicSession = new VrMeetingWebServiceHelperForVfbDynamicSession();
                vrMeetingWebServiceHelperForVfbDynamicSession.RetrieveDynamicSessionTimePeriodRequest(retrieveDynamicSessionTimePreiodInputModel, (dataMsg) =>
                {
                    long currentTimestamp = TimeUtility.GetCurTimeStamp();
                    Debug.Log("[ModelViewingDevice][CheckModelControlRightByMeetingType][GetDynamicSession-Succeed] CurrentTimestamp: " + currentTimestamp);

                    DynamicSessionDataArray dynamicSessionDataArray = JsonUtility.FromJson<DynamicSessionDataArray>(dataMsg);
                    Debug.Log(string.Format("[ModelViewingDevice][CheckModelControlRightByMeetingType][GetDynamicSession-Succeed] Session count: {0}", dynamicSessionDataArray?.sessions?.Length ?? 0));
                    if (dynamicSessionDataArray != null && dynamicSessionDataArray.sessions != null && dynamicSessionDataArray.sessions.Length > 0)
                    {
                        for (int i = 0; i < dynamicSessionDataArray.sessions.Length; i++)
                        {
                            if (!dynamicSessionDataArray.sessions[i].removed)
                            {
                                long sessionStartTime = dynamicSessionDataArray.sessions[i].sessionStartTime;
                                long sessionEndTime = dynamicSessionDataArray.sessions[i].sessionEndTime;
                                Debug.Log("[ModelViewingDevice][CheckModelControlRightByMeetingType][GetDynamicSession-Succeed] A session: " + sessionStartTime + " - " + sessionEndTime);
                                if (currentTimestamp < sessionStartTime || currentTimestamp >= sessionEndTime)
                                {
                                    break;
                                }

                                Debug.Log("[ModelViewingDevice][CheckModelControlRightByMeetingType][GetDynamicSession-Succeed] Session time overlap with now. The dynamic room is in use.");
                                isSessionInUse = true;
                                User me = VRMeetingDataManager.instance.UsersData.Me;
                                bool isHostAndHaveRoomRights = !me.IsGuest && me.IsHost;
                                canRemoveModel = isHostAndHaveRoomRights;
                                EventBus.TriggerEvent<ModelStatusChangedEvent>(new ModelStatusChangedEvent());
                                break;
                            }
                        }
                    }
                    if (!isSessionInUse)
                    {
                        BuildingOwnerCanRemoveModel();
                    }
                }, (errorMsg) =>
                {
                    Debug.LogError("[ModelViewingDevice][CheckModelControlRightByMeetingType][GetDynamicSession-Failed] Error message: " + errorMsg);
                });
            }
            else
            {
                Debug.LogError("[ModelViewingDevice][CheckModelControlRightByMeetingType] The room type is unknown: " + currentRoomType);
            }
        }

        private void BuildingOwnerCanRemoveModel()
        {
            Debug.Log("[ModelViewingDevice][BuildingOwnerCanRemoveModel][Enter]");
            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                Debug.LogError("[ModelViewingDevice][BuildingOwnerCanRemoveModel][Leave] VRMeetingDataManager.instance.SessionData or CurrentFileRoomData is null");
                return;
            }
            string currentRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (null == VRMeetingVFBOMCManager.Instance)
            {
                Debug.LogError("[ModelViewingDevice][BuildingOwnerCanRemoveModel][Leave] VRMeetingVFBOMCManager.Instance is null");
                return;
            }
            if (null == VRMeetingViverseForBusinessManager.Instance)
            {
                Debug.LogError("[ModelViewingDevice][BuildingOwnerCanRemoveModel][Leave] VRMeetingViverseForBusinessManager.Instance is null");
                return;
            }
            OrgMeetingAndTypeModel orgMeetingData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(currentRoomToken);
            if (orgMeetingData == null)
            {
                Debug.LogError("[ModelViewingDevice][BuildingOwnerCanRemoveModel][Leave] orgMeetingData is null");
                return;
            }
            string buildingId = orgMeetingData.belongToContainer;
            Debug.Log("[ModelViewingDevice][BuildingOwnerCanRemoveModel] VRMeetingVFBOMCManager.Instance.GetBuildingInfo with buildingId: " + buildingId);
            VRMeetingVFBOMCManager.Instance.GetBuildingInfo(buildingId, (inBuildingInfo) => {
                Debug.Log("[ModelViewingDevice][BuildingOwnerCanRemoveModel][OnComplete]] buildingId: " + buildingId + " inBuildingInfo.building_info.is_owner " + inBuildingInfo.building_info.is_owner);
                this.canRemoveModel = inBuildingInfo.building_info.is_owner;
                EventBus.TriggerEvent<ModelStatusChangedEvent>(new ModelStatusChangedEvent());
            }, (inErr) => {
                Debug.LogError("[ModelViewingDevice][BuildingOwnerCanRemoveModel] Err: " + inErr.Msg);
            }, true);
            Debug.Log("[ModelViewingDevice][BuildingOwnerCanRemoveModel][Leave]");
        }

        private void SpaceOwnerCanRemoveModel()
        {
            Debug.Log("[ModelViewingDevice][SpaceOwnerCanRemoveModel][Enter]");
            if (null == VRMeetingDataManager.instance.SessionData || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                Debug.LogError("[ModelViewingDevice][SpaceOwnerCanRemoveModel][Leave] VRMeetingDataManager.instance.SessionData or CurrentFileRoomData is null");
                return;
            }
            string currentRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (null == VRMeetingVFBOMCManager.Instance)
            {
                Debug.LogError("[ModelViewingDevice][SpaceOwnerCanRemoveModel][Leave] VRMeetingVFBOMCManager.Instance is null");
                return;
            }
            Debug.Log("[ModelControl][SpaceOwnerCanRemoveModel] VRMeetingVFBOMCManager.Instance.GetSpaceInfo:  " + currentRoomToken);
            VRMeetingVFBOMCManager.Instance.GetSpaceInfo(currentRoomToken, (inSpaceInfo) => {
                Debug.Log("[ModelControl][SpaceOwnerCanRemoveModel][OnComplete]] currentRoomToken " + currentRoomToken + " inSpaceInfo.space.is_owner " + inSpaceInfo.space.is_owner);
                this.canRemoveModel = inSpaceInfo.space.is_owner;
                EventBus.TriggerEvent<ModelStatusChangedEvent>(new ModelStatusChangedEvent());
            }, (inErr) => {
                Debug.LogError("[ModelControl][SpaceOwnerCanRemoveModel] Err: " + inErr.Msg);
            }, true);
            Debug.Log("[ModelViewingDevice][SpaceOwnerCanRemoveModel][Leave]");
        }
    }
}
