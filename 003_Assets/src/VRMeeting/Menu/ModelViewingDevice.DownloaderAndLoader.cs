/*
 * Downloads a shared 3D model and turns it into a scene object. ModelDownloader.StartDownload
 * copies the incoming play event into sharedModel.metadata and resolves a file path under a cache
 * folder chosen by whether the local user owns the model. It then tries, in order, a polygon
 * streaming URL, Sketchfab, the model pool, cloning from a live model with the same source, an
 * up-to-date file on disk, a URL looked up by S3 key, a regional blob URL, and finally a
 * token-authenticated web server download. Finished downloads reach the caller through
 * OnWrDownloadComplete and failures through OnDownloadFileError. ModelLoader then builds a
 * GameObject from an asset bundle, a polygon stream or Sketchfab, checking memory and mobile
 * limits, and both classes report progress through sharedModel.CurrentState.
 */
using UnityEngine;
using VRMeeting.UI;
using VRMeeting.UI.Message;
using TriLibCore;
using System.IO;
using System.IO.Compression;
using System;
using System.Collections.Generic;
using VRMeeting.Events;
using VRMeeting;
using VRMeeting.Events.Multiplayer;
using System.Linq;
using VRMeeting.Events.UI;
using VRMeeting.TextureSource;
using VRMeeting.Sketchfab;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        internal partial class ModelDownloader
        {
            /// <summary>
            /// FileStart processing download
            /// </summary>
            internal void StartDownload(DownloadSuccessDelegate onDownloadSuccess, DownloadErrorDelegate onDownloadError)
            {
                Debug.Log($"[ModelDownloader][StartDownload][Enter] file id {playEvent.id}" +
                          $"playEvent.scale: {playEvent.scale}" +
                          $"playEvent.createTimeStamp: {playEvent.createTimeStamp}" );
                // The delegates are stored before anything else because every later exit,
                // including the path check just below, reports through OnDownloadError or
                // OnDownloadSuccess.
                this.OnDownloadSuccess = onDownloadSuccess;
                this.OnDownloadError = onDownloadError;

                // The metadata is filled in first because the pool lookup, the same-source search,
                // the disk-cache check and Cancel's metadata save all read it rather than
                // playEvent.
                sharedModel.CurrentState = SharedModel.State.Downloading;
                sharedModel.metadata.fileName = playEvent.fileId;
                sharedModel.metadata.underFolder = playEvent.underFolder;
                sharedModel.metadata.objectName = playEvent.objectName;
                sharedModel.metadata.modelControlOwner = playEvent.senderPlayerId;
                sharedModel.metadata.isOriginalModel = playEvent.isOriginalModel;
                sharedModel.metadata.modelInitPosition = playEvent.position;
                sharedModel.metadata.modelInitRotation = playEvent.rotation;
                sharedModel.metadata.modelInitScale = playEvent.scale;
                sharedModel.metadata.modelCoOwnerData.coOwnerIds = playEvent.coOwnerIds;
                sharedModel.metadata.isLocked = playEvent.isLocked;
                sharedModel.metadata.isAutoRotating = playEvent.isAutoRotating;
                sharedModel.metadata.createTimeStamp = playEvent.createTimeStamp;
                sharedModel.metadata.ownerName = playEvent.ownerName;
                sharedModel.metadata.fileSize = playEvent.fileSize;
                
                // When the local profile Id equals the sender's id, the file goes into
                // hardDiskCacheLocalFolderName; otherwise it goes into
                // nonOwnerModelLocalFolderName, so the two groups of files never share a folder.
                string workingFolder = VRMeetingDataManager.instance.UsersData.Me.Profile.Id == sharedModel.metadata.modelControlOwner ? hardDiskCacheLocalFolderName : nonOwnerModelLocalFolderName;
                FileOpUiEvents.DownloadFileBtnClickEvent downloadFileData = new FileOpUiEvents.DownloadFileBtnClickEvent();
                // An original model keeps its fileId unchanged, while any other model's id is
                // passed through GetProperFileID. The result names both the landing file and the
                // id sent to the servers.
                string properFileID = playEvent.isOriginalModel ? playEvent.fileId : GetProperFileID(playEvent.fileId);

                string hardDiskLocalFolder = Path.Combine(Application.persistentDataPath, workingFolder);
                string landingPath = Path.Combine(hardDiskLocalFolder, properFileID);
                workingPath = PathProcess(landingPath);
                // The id comes from a network event, so the processed path is checked to be inside
                // the cache folder. For example, an id such as "../x" resolves outside the folder,
                // fails here and is reported as an error before any directory is created.
                if (!IsPathUnderFolder(workingPath, hardDiskLocalFolder))
                {
                    Debug.LogError($"[ModelDownloader][StartDownload] file id resolves outside of the cache folder: {playEvent.fileId}");
                    OnDownloadFileError("Invalid file id");
                    return;
                }
                // The parent directory of workingPath is created before the source is chosen,
                // because an id containing subfolders lands in nested folders that may not exist
                // yet.
                Directory.CreateDirectory(Path.GetDirectoryName(workingPath));


                downloadFileData.landingPath = workingPath;
                downloadFileData.filename = properFileID;
                downloadFileData.underFolder = playEvent.underFolder;
                Debug.Log($"[ModelDownloader][StartDownload] workingFolder: {hardDiskLocalFolder}");
                // Polygon streaming returns here, before the pool, clone and disk-cache checks, so
                // streamed models always download again. The URL comes from polygonService, and
                // the helper is given a timeout of 5 and saveToFile false.
                if (sharedModel.metadata.IsPolygonStreaming)
                {
                    string url = sharedModel.metadata.polygonService.fileUrl;
                    sharedModel.metadata.downloadFileID = properFileID;
                    sharedModel.metadata.downloadURL = url;

                    Debug.Log($"[ModelDownloader][StartDownload][PolygonStreaming] DownloadFromUrl");
                    VrMeetingWebServiceHelper wsHelp = new VrMeetingWebServiceHelper();
                    currentDownloadingCoroutine = wsHelp.DownloadFromUrl(url, downloadFileData,
                                        OnDownloadFileComplete,
                                        OnWrDownloadComplete,
                                        OnDownloadFileError,
                                        inTimeout: 5,
                                        saveToFile: false,
                                        inProgressCb: DownloadProgressCb,
                                        inPath: workingPath);
                    return;
                }

                // A Sketchfab model is fetched entirely by SketchfabManager. On success it is
                // passed on as if it were a normal download, with null data and workingPath, so it
                // gets the same Downloaded state and success callback.
                if (sharedModel.metadata.IsSketchfabFile)
                {
                    string sketchfabId = sharedModel.metadata.sketchfabId;
                    string sketchfabMetadata = sharedModel.metadata.sketchfabMetadata;
                    SketchfabManager.instance.DownloadModel(sketchfabId, sketchfabMetadata, DownloadProgressCb, () =>
                    {
                        OnWrDownloadComplete(null, workingPath);
                    }, OnDownloadFileError);
                    return;
                }

                // The "as" cast gives null when the singleton is of another type, which is why the
                // area key is read only after a null check.
                VRMeetingWebRequestManager webRequestManager = VRMeetingWebRequestManager.Instance as VRMeetingWebRequestManager;
                string fastKey = string.Empty;
                string tempFastUrl = string.Empty;
                // A CDN URL in the event takes priority, and the area-key matching below is
                // skipped.
                if (!String.IsNullOrEmpty(playEvent.cdnUrl))
                {
                    Debug.Log("[ModelDownloader][StartDownload] Got CDN URL, use it");
                    tempFastUrl = playEvent.cdnUrl;
                }
                else 
                {
                    if (webRequestManager != null)
                    {
                        fastKey = webRequestManager.GetFastAreaKey();
                    }

                    // areaKeys and urls are parallel arrays, so index i of one pairs with index i
                    // of the other, and matching is case-insensitive. For example, fastKey "EU"
                    // with areaKeys ["us","eu"] and urls [u0,u1] picks u1. With no match, u0 is
                    // used. With empty or mismatched arrays tempFastUrl stays empty, which later
                    // leads to a token download.
                    if (!string.IsNullOrEmpty(fastKey) && playEvent.areaKeys != null && playEvent.urls != null &&
                        playEvent.areaKeys.Length == playEvent.urls.Length)
                    {
                        int tempFastKeyIndex = -1;
                        for (int i = 0; i < playEvent.areaKeys.Length; i++)
                        {
                            if (playEvent.areaKeys[i].ToLower() == fastKey.ToLower())
                            {
                                tempFastKeyIndex = i;
                                break;
                            }
                        }

                        if (tempFastKeyIndex >= 0)
                        {
                            tempFastUrl = playEvent.urls[tempFastKeyIndex];
                            Debug.Log($"[ModelDownloader][StartDownload] The fast key is : {fastKey}");
                        }
                        else
                        {
                            if (playEvent.urls.Length > 0)
                            {
                                Debug.Log("[ModelDownloader][StartDownload] tempFastKeyIndex < 0, use the 1st url");
                                tempFastUrl = playEvent.urls[0];
                            }
                            else
                            {
                                Debug.LogError("[ModelDownloader][StartDownload] playEvent.urls.Length is 0");
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("[ModelDownloader][StartDownload] No data for area keys and URLs");
                    }
                }
                // The chosen URL is recorded even when it is empty, so the metadata always shows
                // which id and URL this attempt used.
                sharedModel.metadata.downloadFileID = properFileID;
                sharedModel.metadata.downloadURL = tempFastUrl;

                // When the pool supplies the model, the method returns without calling either
                // delegate here.
                if (ModelViewingDevice.instance.ModelPooling.GetFromPool(sharedModel))
                {
                    Debug.Log($"[ModelDownloader][StartDownload][Leave] {playEvent.id} get from ModelPool.");
                    return;
                }

                // sameSource is kept in a field. Instead of downloading the same source twice,
                // this model waits to be cloned from a live model that already has it.
                sameSource = ModelViewingDevice.instance.FindAlivedSameSourceModel(sharedModel);
                if (sameSource != null)
                {
                    Debug.Log($"[ModelDownloader][StartDownload] find same model source, my id={sharedModel.ID} sameSource id={sameSource.ID}");
                    sharedModel.WaitForClone();
                    Debug.Log($"[ModelDownloader][StartDownload][Leave] {playEvent.id} wait for clone.");
                    return;
                }

            
                // The disk cache is checked only after the pool and the clone search. An
                // up-to-date file goes straight to OnDownloadSuccess with null data, which skips
                // OnWrDownloadComplete, so CurrentState is not set to Downloaded on this path.
                if (File.Exists(workingPath))
                {
                    Debug.Log($"[ModelDownloader][StartDownload] {playEvent.id} hard disk file found");
                    if (ModelViewingDevice.instance.IsHardDiskCacheFileUpToDate(sharedModel.metadata.lastWriteTimeStamp, workingPath))
                    {
                        Debug.Log($"[ModelDownloader][StartDownload] hard disk data up to date");
                        OnDownloadSuccess(null, workingPath, sharedModel);
                        Debug.Log($"[ModelDownloader][StartDownload][Leave] {playEvent.id} get from hard disk cache");
                        return;
                    }
                }

                // With an S3 key, a download URL is requested first. The fallback order is the
                // first returned URL, then the blob URL, then the token download.
                if (!String.IsNullOrEmpty(playEvent.s3Key))
                {
                    Debug.Log($"[ModelDownloader][StartDownload] Found S3 key, request the url first, s3Key : {playEvent.s3Key}");
                    VRMeeting.Data.RetrieveUrlByS3KeyInputData inputData = new VRMeeting.Data.RetrieveUrlByS3KeyInputData();
                    inputData.s3Key = playEvent.s3Key;
                    VrMeetingWebServiceHelperForCustomScene wsHelp = new VrMeetingWebServiceHelperForCustomScene();
                    wsHelp.RetrieveUrlByS3KeyRequest(inputData,
                        (inStr) =>
                        {
                            VRMeeting.Data.UrlsData retdata = null;
                            if (!String.IsNullOrEmpty(inStr))
                            {
                                try
                                {
                                    // A parse exception is logged and leaves retdata null, so bad
                                    // JSON follows the same fallback as an empty reply.
                                    retdata = JsonUtility.FromJson<VRMeeting.Data.UrlsData>(inStr);
                                }
                                catch (Exception e)
                                {
                                    Debug.LogError($"[ModelDownloader][StartDownload] Exception : {e.Message}, raw data : {inStr}");
                                }
                            }
                            else
                            {
                                Debug.LogError("[ModelDownloader][StartDownload] Got null return");
                            }

                            // Only the first returned URL is tried, and the other entries are
                            // ignored.
                            if (retdata != null && retdata.Urls.Length > 0)
                            {
                                Debug.Log($"[ModelDownloader][StartDownload] Got URL from S3key, try to download file from URL");
                                DownloadFromUrl(retdata.Urls[0].Url, downloadFileData);
                            }
                            else
                            {
                                Debug.LogError($"[ModelDownloader][StartDownload] Failed to get URL from S3key! Use blob");
                                if (String.IsNullOrEmpty(tempFastUrl))
                                {
                                    Debug.Log($"[ModelDownloader][StartDownload] No blob URL, try to download from sync web server");
                                    DownloadWithToken(properFileID, playEvent.underFolder, downloadFileData);
                                }
                                else
                                {
                                    Debug.Log($"[ModelDownloader][StartDownload] using blob URL (tempFastUrl)");
                                    DownloadFromUrl(tempFastUrl, downloadFileData);
                                }
                            }

                        },
                        (inErr) =>
                        {
                            Debug.LogError($"[ModelDownloader][StartDownload] Got S3 URL err : {inErr}");
                            if (String.IsNullOrEmpty(tempFastUrl))
                            {
                                Debug.Log($"[ModelDownloader][StartDownload] No blob URL, try to download from sync web server");
                                DownloadWithToken(properFileID, playEvent.underFolder, downloadFileData);
                            }
                            else
                            {
                                Debug.Log($"[ModelDownloader][StartDownload] using blob URL (tempFastUrl)");
                                DownloadFromUrl(tempFastUrl, downloadFileData);
                            }
                        }
                        );
                }
                else
                {
                    // download from blob fast URL, or from web server when there is none
                    if (String.IsNullOrEmpty(tempFastUrl))
                    {
                        Debug.Log($"[ModelDownloader][StartDownload] No blob URL, try to download from sync web server");
                        DownloadWithToken(properFileID, playEvent.underFolder, downloadFileData);
                    }
                    else
                    {
                        Debug.Log($"[ModelDownloader][StartDownload] using blob URL (tempFastUrl)");
                        DownloadFromUrl(tempFastUrl, downloadFileData);
                    }

                }

                // Leave is logged while the download or the S3 lookup may still be running, since
                // every branch above starts asynchronous work.
                Debug.Log($"[ModelDownloader][StartDownload][Leave] {playEvent.id}");
            }

            /// <summary>
            /// Both paths are made absolute, which removes "..", and the folder gets exactly one
            /// trailing separator so that a sibling folder does not match by prefix. For example,
            /// the folder /d/cache becomes "/d/cache/", so /d/cache2/a is rejected and
            /// /d/cache/sub/a is accepted. The comparison is ordinal, so it is case-sensitive.
            /// </summary>
            private static bool IsPathUnderFolder(string inPath, string inFolder)
            {
                string fullFolder = Path.GetFullPath(inFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(inPath);
                return fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
            }

            /// <summary>
            /// This is the last resort when no usable URL exists. It downloads by file path and
            /// folder, authenticated with the current file room token, using a timeout of 180 and
            /// true for the next flag. The coroutine is stored so that Cancel can stop it.
            /// </summary>
            private void DownloadWithToken(string inProperFileID, string inUnderFolder, FileOpUiEvents.DownloadFileBtnClickEvent inDownloadFileData)
            {
                Debug.Log($"[ModelDownloader][DownloadWithToken][Enter]");
                VRMeeting.Data.FileAndTokenData sendData = new VRMeeting.Data.FileAndTokenData();
                sendData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                sendData.filepath = inProperFileID;
                sendData.underFolder = inUnderFolder; 

                // send request to download file
                Debug.Log($"lpath: {inDownloadFileData.landingPath} ,fname: {inDownloadFileData.filename}");
                // The token is masked in the log, and only whether it is empty is shown.
                Debug.Log($"token: {(string.IsNullOrEmpty(sendData.token) ? "<empty>" : "***")} filepath: {sendData.filepath}, under folder :{sendData.underFolder}");
                VrMeetingWebServiceHelper wsHelp = new VrMeetingWebServiceHelper();
                currentDownloadingCoroutine = wsHelp.DownloadFileWithTokenRequestEx(sendData, inDownloadFileData,
                                                  OnDownloadFileComplete,
                                                  OnWrDownloadComplete,
                                                  OnDownloadFileError,
                                                  180, true,
                                                  DownloadProgressCb);
                Debug.Log($"[ModelDownloader][DownloadWithToken][Leave]");
            }

            /// <summary>
            /// The content length is fetched first, and the download starts only inside that
            /// callback, after the mobile size limits are checked. On platforms other than mobile
            /// the limits are ignored.
            /// </summary>
            private void DownloadFromUrl(string inUrl, FileOpUiEvents.DownloadFileBtnClickEvent inDownloadFileData)
            {
                Debug.Log($"[ModelDownloader][DownloadFromUrl][Enter]");
                CommonComponent.ManagerComponent<WebRequestManager>.Instance.GetContentLength(inUrl, (length) =>
                {
                    bool goodToDownload = true;
                    LimitationForMobile.Limitation fileSizeLimitation = LimitationForMobile.CheckFileSize(length);
                    // At the Warning level the download goes ahead only if the user already
                    // confirmed it. Otherwise the model waits for confirmation and nothing starts
                    // here.
                    if (LimitationForMobile.Limitation.Warning == fileSizeLimitation && IsMobilePlatform())
                    {
                        goodToDownload = sharedModel.ConfirmedToDownload;
                        if(!goodToDownload)
                        {
                            Debug.Log($"[ModelDownloader][DownloadFromUrl] model file size warning, file id: {playEvent.id}");
                            sharedModel.WaitForUserConfirmDownload();
                        }
                    }
                    else if (LimitationForMobile.Limitation.Error == fileSizeLimitation && IsMobilePlatform())
                    {
                        Debug.Log($"[ModelDownloader][DownloadFromUrl] model file size error, file id: {playEvent.id}");
                        goodToDownload = false;
                        sharedModel.Close3DLoadingUI();
                        sharedModel.CurrentState = SharedModel.State.DownloadError;
                        OnDownloadError("STRING_MemoryLimit", false, sharedModel);
                    }

                    if (goodToDownload)
                    {
                        Debug.Log($"[ModelDownloader][DownloadFromUrl] goodToDownload: DownloadFromUrl");
                        VrMeetingWebServiceHelper wsHelp = new VrMeetingWebServiceHelper();
                        // The timeout grows with file size but never goes below 60, using integer
                        // division. For example, 10,485,760 bytes gives 10240 / 50 = 204, while
                        // 1,048,576 bytes gives 20 and is raised to 60.
                        currentDownloadingCoroutine = wsHelp.DownloadFromUrl(inUrl, inDownloadFileData,
                                        OnDownloadFileComplete,
                                        OnWrDownloadComplete,
                                        OnDownloadFileError,
                                        inTimeout: Mathf.Max(60, (int)(length / 1024 / 50)),
                                        saveToFile: true,
                                        inProgressCb: DownloadProgressCb,
                                        inPath: workingPath);
                    }
                });
                // This is logged before the content-length callback has necessarily run.
                Debug.Log($"[ModelDownloader][DownloadFromUrl][Leave]");
            }

            /// <summary>
            /// Cancel sets CancelDownload, stops any running coroutine and clears the reference to
            /// it. For regular files it also saves the metadata next to workingPath.
            /// </summary>
            public void Cancel()
            {
                Debug.Log($"[ModelDownloader][Cancel][Enter] file id={sharedModel.ID}");
                sharedModel.CurrentState = SharedModel.State.CancelDownload;
                if (currentDownloadingCoroutine != null)
                {
                    VrMeetingWebServiceHelper wsHelp = new VrMeetingWebServiceHelper();
                    wsHelp.CancelDownloadImmediately(currentDownloadingCoroutine);
                    currentDownloadingCoroutine = null;
                }
                sharedModel.Close3DLoadingUI();
                ModelViewingDevice.ModelMetadata metadata = sharedModel.metadata;
                // Polygon streaming and Sketchfab models are excluded because they do not use
                // workingPath as their landing file.
                if (!metadata.IsPolygonStreaming && !metadata.IsSketchfabFile)
                {
                    Debug.Log("[ModelViewingDevice][OnDownloadSuccess][PolygonStreaming] get streaming url");
                    ModelViewingDevice.instance.SaveMetaDataFile(workingPath, metadata, false);
                }   

                Debug.Log($"[ModelDownloader][Cancel][Leave] file id={sharedModel.ID}");
            }

            private void OnDownloadFileComplete(string msg)
            {
                Debug.Log($"[ModelDownloader][OnDownloadFileComplete] msg={msg}");
            }

            private void DownloadProgressCb(float inProg)
            {
                // Progress values go straight to sharedModel, which drives the loading UI.
                sharedModel.ChangeProgress(inProg);
            }

            /// <summary>
            /// All successful sources meet here: streaming, Sketchfab, URL and token downloads. The
            /// coroutine reference is cleared so that a later Cancel does not try to stop a
            /// finished download.
            /// </summary>
            private void OnWrDownloadComplete(byte[] inData, string inLandingPath)
            {
                Debug.Log("[ModelDownloader][OnWrDownloadComplete][Enter]");

                sharedModel.CurrentState = SharedModel.State.Downloaded;
                currentDownloadingCoroutine = null;
                OnDownloadSuccess(inData, inLandingPath, sharedModel);

                Debug.Log("[ModelDownloader][OnWrDownloadComplete][Leave]");
            }

            /// <summary>
            /// Download failures from every source end here, with the state set to DownloadError
            /// and the loading UI closed before the caller is told.
            /// </summary>
            private void OnDownloadFileError(string msg)
            {
                Debug.LogError($"[ModelDownloader][OnDownloadFileError] msg: {msg}");
                sharedModel.CurrentState = SharedModel.State.DownloadError;
                sharedModel.Close3DLoadingUI();
                OnDownloadError(msg, true, sharedModel);
            }
        }

        internal partial class ModelLoader
        {
            /// <summary>
            /// These delegates are set by each Load method and called later by the asynchronous
            /// completion handlers.
            /// </summary>
            LoadSuccessDelegate OnLoadSuccess;
            LoadErrorDelegate OnLoadError;
            string workingPath = string.Empty;
            internal SharedModel sharedModel;
            internal GameObject currentModel;
            /// <summary>
            /// Cleared by Abort. This code never sets it.
            /// </summary>
            private AssetLoaderContext assetLoaderContext = null;
            /// <summary>
            /// Holds a finished asset-bundle result while the load waits for user confirmation. The
            /// parameterless OnLoadObjectComplete replays it, and Abort drops its asset.
            /// </summary>
            private AssetBundleTool.ABLoadCompleteStatus aBLoadCompleteStatus = new AssetBundleTool.ABLoadCompleteStatus();

            /// <summary>
            /// workingPath is the file the downloader produced; asset-bundle loading and
            /// DeleteTempFile both use it.
            /// </summary>
            internal ModelLoader(string workingPath, SharedModel sharedModel)
            {
                this.workingPath = workingPath;
                this.sharedModel = sharedModel;
            }

            /// <summary>
            /// Sets AbortLoad first so that polygon streaming callbacks arriving later see a state
            /// other than Loading and discard their object. It then clears loader tasks, drops the
            /// parked asset, destroys a streamed object still held here, and deletes the downloaded
            /// file.
            /// </summary>
            public void Abort()
            {
                Debug.Log($"[ModelDownloader][Abort][Enter] id {sharedModel.ID}");
                sharedModel.CurrentState = SharedModel.State.AbortLoad;
                if(assetLoaderContext != null)
                {
                    assetLoaderContext.Tasks.Clear();
                    assetLoaderContext = null;
                }
                aBLoadCompleteStatus.assetGameObjectObject = null;
                if (sharedModel.metadata.IsPolygonStreaming && currentModel != null)
                {
                    UnityEngine.Object.Destroy(currentModel);
                    currentModel = null;
                }
                DeleteTempFile();

                Debug.Log($"[ModelDownloader][Abort][Leave] id {sharedModel.ID}");
            }

            internal void LoadObject(AssetBundleTool.AssetBundleHelper abHelper, LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                OnLoadSuccess = onLoadSuccess;
                OnLoadError = onLoadError;
                sharedModel.CurrentState = SharedModel.State.Loading;

                // Memory is checked against the file at workingPath, with a factor of 1.5, before
                // the bundle is read.
                instance.CheckOutOfMemoryBeforeLoadModel(workingPath, 1.5f);
                bool loadSync = false;
                // loadSync is false, so the bundle loads asynchronously and the result arrives
                // through the completion callback.
                abHelper.LoadBundle(workingPath, sharedModel.metadata.underFolder, sharedModel.metadata.objectName, loadSync, OnLoadObjectComplete);
            }

            /// <summary>
            /// Re-runs the checks with the status parked by a Warning, for example after the user
            /// confirms the load.
            /// </summary>
            internal void OnLoadObjectComplete()
            {
                OnLoadObjectComplete(aBLoadCompleteStatus);
            }

            /// <summary>
            /// The checks run in this order: load success, total graphics memory, then, unless
            /// already confirmed, face count and texture size. The object is instantiated only
            /// after all of them pass.
            /// </summary>
            internal void OnLoadObjectComplete(AssetBundleTool.ABLoadCompleteStatus loadCompleteStatus)
            {
                sharedModel.metadata.fileType = VRMeeting.Events.UI.FileType.AssetBundle;
                if (loadCompleteStatus.isSuccess && loadCompleteStatus.assetGameObjectObject != null)
                {
                    ModelViewingDevice.RemoveAssetbundlePlatformSuffix(ref sharedModel.metadata.fileName);

                    List<Texture> allTextures = new List<Texture>();
                    ModelViewingDevice.GetAllTexturesOfObject(loadCompleteStatus.assetGameObjectObject, allTextures);

                    int totalTextureSize = 0;
                    foreach (var texture in allTextures)
                    {
                        int textureSize = ModelViewingDevice.GetTextureSizeInBytes(texture);
                        totalTextureSize += textureSize;
                    }
                    // Integer division gives whole megabytes for the log only. For example,
                    // 3,000,000 bytes logs as 2MB.
                    int totalTextureSizeMb = totalTextureSize / 1048576;
                    Debug.Log($"{sharedModel.ID} total texture size={totalTextureSizeMb}MB");

                    // graphicsMemorySize is in MB, and loading is refused at 85 percent. For
                    // example, on a 4096 MB card the limit is 3481.6 MB, so 3000 MB already in use
                    // plus 500 MB of new textures fails.
                    float remainMemSize = SystemInfo.graphicsMemorySize * 0.85f;
                    if (((long)UnityEngine.Texture.currentTextureMemory + totalTextureSize) / 1048576.0f >= remainMemSize)
                    {
                        Debug.LogError($"[ModelLoader][OnLoadObjectComplete] out of graphics memory error, file: {sharedModel.metadata.fileName}");
                        sharedModel.CurrentState = SharedModel.State.LoadError;
                        OnLoadError("STRING_3DModelOutOfMemory", sharedModel);
                        return;
                    }

                    // Once ConfirmedToLoad is true, both the face-count and texture-size checks
                    // are skipped, so a confirmed warning does not stop the load again.
                    if(!sharedModel.ConfirmedToLoad)
                    {
                        LimitationForMobile.Limitation faceCountLimitation = LimitationForMobile.CheckFaceCount(loadCompleteStatus.faceCount);
                        if(LimitationForMobile.Limitation.Error == faceCountLimitation)
                        {
                            Debug.LogError($"[ModelLoader][OnLoadObjectComplete] too many polygon error.");
                            sharedModel.CurrentState = SharedModel.State.LoadError;
                            OnLoadError("STRING_TooManyPolygons", sharedModel);
                            return;
                        }
                        else if(LimitationForMobile.Limitation.Warning == faceCountLimitation)
                        {
                            Debug.LogError($"[ModelLoader][OnLoadObjectComplete] too many polygon warning.");
                            // The status is parked so the load can resume from this point without
                            // loading the bundle again.
                            aBLoadCompleteStatus = loadCompleteStatus;
                            sharedModel.WaitForUserConfirmLoad("STRING_3DModelFaceCountWarning");
                            return;
                        }

                        // The same variable is reused for the texture-size check. This check runs
                        // only when the face count was below both limits.
                        faceCountLimitation = LimitationForMobile.CheckTextureSize((uint)totalTextureSize);
                        if (LimitationForMobile.Limitation.Error == faceCountLimitation)
                        {
                            Debug.LogError($"[ModelLoader][OnLoadObjectComplete] too many texture error, file: {sharedModel.metadata.fileName}");
                            ModelViewingDevice.DumpTextures(allTextures);
                            sharedModel.CurrentState = SharedModel.State.LoadError;
                            OnLoadError("STRING_MemoryLimit", sharedModel);
                            return;
                        }
                        else if (LimitationForMobile.Limitation.Warning == faceCountLimitation)
                        {
                            Debug.LogError($"[ModelLoader][OnLoadObjectComplete] too many texture warning, file: {sharedModel.metadata.fileName}");
                            ModelViewingDevice.DumpTextures(allTextures);
                            aBLoadCompleteStatus = loadCompleteStatus;
                            sharedModel.WaitForUserConfirmLoad("STRING_3DModelTextureSizeWarning");
                            return;
                        }
                    }

                    // The object is instantiated with no parent and given the bundle's main object
                    // name. The loaded asset itself is left untouched as the template.
                    currentModel = UnityEngine.Object.Instantiate(loadCompleteStatus.assetGameObjectObject, null, false);

                    currentModel.name = loadCompleteStatus.assetBundleMainObjectName;
                    OnLoadSuccess(currentModel, sharedModel);
                }
                else
                {
                    Debug.LogError("asset bundle load fail");
                    sharedModel.CurrentState = SharedModel.State.LoadError;
                    OnLoadError("STRING_LoadFailed", sharedModel);
                }
            }

            /// <summary>
            /// Returns true without deleting anything for polygon streaming and Sketchfab, since
            /// they leave no landing file. Otherwise it deletes the model file and its metadata
            /// sidecar. It returns false for an empty path or when an exception is thrown, and a
            /// missing file still counts as success.
            /// </summary>
            internal bool DeleteTempFile()
            {
                if (sharedModel.metadata.IsPolygonStreaming)
                {
                    Debug.Log($"[ModelLoader][PolygonStreaming][DeleteTempFile] file: {workingPath}");
                    return true;
                }

                if (sharedModel.metadata.IsSketchfabFile)
                {
                    Debug.Log($"[ModelLoader][Sketchfab][DeleteTempFile] file: {workingPath}");
                    return true;
                }

                if (!String.IsNullOrEmpty(workingPath))
                {
                    try
                    {
                        if (File.Exists(workingPath))
                        {
                            Debug.Log($"[ModelLoader][DeleteTempFile] delete file. sharedModel.ID: {sharedModel.ID}");
                            File.Delete(workingPath);
                        }

                        // The sidecar is the file Cancel saves, named as workingPath plus
                        // metaDataFileExtension.
                        string metadataFilePath = workingPath + metaDataFileExtension;
                        if (File.Exists(metadataFilePath))
                        {
                            File.Delete(metadataFilePath);
                            Debug.Log($"[ModelLoader][DeleteTempFile] delete meta data file sharedModel.ID: {sharedModel.ID}");
                        }
                        return true;
                    }
                    catch (Exception e)
                    {
                        Debug.Log("[ModelLoader][DeleteTempFile] " + e.Message);
                    }
                }
                return false;
            }

            /// <summary>
            /// Fails at once without a streaming URL. Otherwise it creates a "Model Parent" object
            /// with the streaming prefab as its child and keeps the parent in currentModel until
            /// one of the two callbacks fires.
            /// </summary>
            internal void LoadPolygonStreamingObject(StreamController streamController, LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObject]");
                OnLoadSuccess = onLoadSuccess;
                OnLoadError = onLoadError;

                if (String.IsNullOrEmpty(sharedModel.metadata.polygonStreamingUrl))
                {
                    Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObject] No polygon streaming url");
                    LoadPolygonStreamingObjectFail(new System.Exception("No polygon streaming url"));
                    return;
                }

                GameObject parentObj = new GameObject("Model Parent");

                StreamingModel streamingModel = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamModelPrefab).GetComponent<StreamingModel>();
                streamingModel.sourceUrl = sharedModel.metadata.polygonStreamingUrl;
                streamingModel.streamController = streamController;
                streamingModel.transform.parent = parentObj.transform;
                sharedModel.metadata.fileType = FileType.Polygon_Streaming;

                // currentModel is set before the callbacks are registered, so Abort or either
                // callback can destroy the parent if loading stops.
                currentModel = parentObj;
                streamingModel.SetLoadedCallback(LoadPolygonStreamingObjectSuccess);
                streamingModel.SetLoadFailedCallback(LoadPolygonStreamingObjectFail);
            }

            internal void LoadPolygonStreamingObjectSuccess()
            {
                Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObjectSuccess]");
                // A state other than Loading means the model was aborted or removed while
                // streaming, so the object is destroyed instead of being handed over.
                if(sharedModel.CurrentState != SharedModel.State.Loading)
                {
                    Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObjectSuccess] model is removed");
                    if(currentModel != null)
                    {
                        UnityEngine.Object.Destroy(currentModel);
                        currentModel = null;
                    }
                    return;
                }
                OnLoadSuccess(currentModel, sharedModel);
                // Ownership passes to the success handler, and clearing the field keeps a later
                // Abort from destroying the delivered object.
                currentModel = null;
            }

            internal void LoadPolygonStreamingObjectFail(System.Exception e)
            {
                Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObjectFail]");
                // The partly built parent is destroyed in every case before the state is checked.
                if (currentModel != null)
                {
                    UnityEngine.Object.Destroy(currentModel);
                    currentModel = null;
                }

                // An aborted model gets no error report, only the cleanup above.
                if (sharedModel.CurrentState != SharedModel.State.Loading)
                {
                    Debug.Log("[ModelLoader][PolygonStreaming][LoadPolygonStreamingObjectSuccess] model is removed");
                    return;
                }
                OnLoadError("STRING_NoModel", sharedModel);
            }

            internal void LoadSketchfabObject(LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                Debug.Log($"[ModelLoader][LoadSketchfabObject]");

                // Unlike the other loaders, this one does not set the Loading state.
                sharedModel.metadata.fileType = FileType.Sketchfab;

                string sketchfabId = sharedModel.metadata.sketchfabId;
                // Both callbacks are null-checked. Any Sketchfab error text is replaced by
                // "STRING_NoModel" before it reaches the caller.
                SketchfabManager.instance.LoadModel(sketchfabId, (GameObject obj) =>
                {
                    onLoadSuccess?.Invoke(obj, sharedModel);
                }, (string errorMsg) =>
                {
                    onLoadError?.Invoke("STRING_NoModel", sharedModel);
                });
            }
        }
    }
}
