/*
 * Loads a 3D model file through TriLib, keeps per-model metadata, caches loaded models for reuse,
 * and applies co-owner updates for shared models. ModelLoader.LoadOriginalObject sets the static
 * TriLib limit callbacks and the loader options, then starts an asynchronous load. The load ends
 * either in OnAssetLoaded, which fills sharedModel.metadata and calls the success delegate, or in
 * HandleLoadModelExceptions, which turns the exception into a localized message key or a
 * confirm-to-load prompt. ModelPool holds up to PoolSizeMax hidden raw models, matched by
 * ModelMetadata.IsSameFileSource, so a later SharedModel can take one over instead of loading
 * again. Request3DModelControlHandler subscribes to the request-control events and pushes co-owner
 * changes to the UI and the transform sync manager.
 */
using System;
using UnityEngine;
using Cysharp.Threading.Tasks;
using CommonComponent;
using CommonComponent.UI;
using System.Collections.Generic;
using UnityEngine.UI;
using TriLibCore.General;
using VRMeeting.Events.UI;
using TriLibCore;
using TriLibCore.Mappers;
using TriLibCore.Extensions;
using TriLibCore.Utils;
using static VRMeeting.Events.UI.FileOpUiEvents;
using TriLibCore.SFB;
using Networking;
using TriLibCore.Interfaces;
using VRMeeting.Multiplayer;
using Microsoft.CognitiveServices.Speech.Transcription;
using TriLibCore.PLY.Loaders;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        internal partial class ModelLoader
        {
            /// <summary>
            /// Stores both delegates before the load starts, because the TriLib callbacks reach
            /// them later through OnAssetLoaded and HandleLoadModelExceptions. onLoadSuccess is
            /// never called from here directly; it runs only after materials have loaded.
            /// </summary>
            internal void LoadOriginalObject(LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                Debug.Log("[ModelLoader][LoadOriginalObject]");
                this.OnLoadSuccess = onLoadSuccess;
                this.OnLoadError = onLoadError;
                instance.CheckOutOfMemoryBeforeLoadModel(this.workingPath, 4f);

                // The AssetLoader verify callbacks are static, so they apply to every load. They
                // are set again on each call: the mobile or PC limit checks when the user has not
                // yet confirmed, and none once ConfirmedToLoad is true, so a confirmed model loads
                // without the face and texture checks.
                if (!sharedModel.ConfirmedToLoad)
                {
                    if (ModelViewingDevice.IsMobilePlatform())
                    {
                        AssetLoader.VerifyTriangleLimitCallback = LimitationForMobile.VerifyFaceLimit;
                        AssetLoader.VerifyTextureLimitCallback = LimitationForMobile.VerifyTextureLimit;
                    }
                    else
                    {
                        AssetLoader.VerifyTriangleLimitCallback = LimitationForMobile.VerifyFaceLimitPC;
                        AssetLoader.VerifyTextureLimitCallback = LimitationForMobile.VerifyTextureLimitPC;
                    }
                } else { 
                    AssetLoader.VerifyTriangleLimitCallback = null;
                    AssetLoader.VerifyTextureLimitCallback = null;
                }
                // Caps texture resolution at 2048 on mobile platforms and sets it to 0 on all
                // others.
                VrMeetingStandardMaterialMapper.TextureResolutionLimit = ModelViewingDevice.IsMobilePlatform() ? 2048 : 0;

                // Cameras and lights from the file are skipped. Legacy animations start playing
                // automatically, and an asset unloader is attached to the loaded model.
                var assetLoaderOptions = AssetLoader.CreateDefaultLoaderOptions();
                assetLoaderOptions.ImportCameras = false;
                assetLoaderOptions.ImportLights = false;
                assetLoaderOptions.AddAssetUnloader = true;
                assetLoaderOptions.AutomaticallyPlayLegacyAnimations = true;

                // Replaces only the first material mapper in the default options, so a default
                // options object with at least one mapper is assumed.
                if (instance.materialMapper != null) {
                    assetLoaderOptions.MaterialMappers[0] = instance.materialMapper;
                }
                assetLoaderOptions.DiscardUnusedTextures = true;
                assetLoaderOptions.ForceGCCollectionWhileLoading = false;
                // The extension includes the dot and is lowercased. For "Chair.FBX" this gives
                // ".fbx", which is the form OnAssetLoaded compares against.
                var extension = TriLibCore.Utils.FileUtils.GetFileExtension(this.workingPath, true).ToLowerInvariant();
                try
                {
                    // A .zip goes through AssetLoaderZip, and every other extension goes to
                    // AssetLoader directly. Both pass onLoad null, so control returns only through
                    // onMaterialsLoad or OnError.
                    if (extension == ".zip")
                    {
                        Debug.Log("[ModelLoader][LoadOriginalObject] zip LoadFromFileWithTextures");
                        assetLoaderContext = AssetLoaderZip.LoadModelFromZipFile(
                                                    workingPath,
                                                    onLoad: null, onLoadProgress: null,
                                                    onError: OnError,
                                                    onMaterialsLoad: (AssetLoaderContext assetLoaderContext) =>
                                                    {
                                                        // For a zip, the outer extension is ".zip", so it is
                                                        // swapped for the extension of the model file TriLib
                                                        // found inside the archive before the file type is
                                                        // set.
                                                        extension = assetLoaderContext.FileExtension.ToLowerInvariant();
                                                        OnAssetLoaded(assetLoaderContext, extension);
                                                    },
                                                    options: assetLoaderOptions
                                                    );
                    }
                    else {
                        assetLoaderContext = AssetLoader.LoadModelFromFile(
                                                    workingPath,
                                                    onLoad: null, onLoadProgress: null,
                                                    onError: OnError,
                                                    onMaterialsLoad: (AssetLoaderContext assetLoaderContext) =>
                                                    {
                                                        OnAssetLoaded(assetLoaderContext, extension);
                                                    },
                                                    options: assetLoaderOptions
                                                );
                    }
                }
                catch (Exception e)
                {
                    // Exceptions thrown synchronously while the load starts share the same mapping
                    // to messages as errors reported through the OnError callback.
                    HandleLoadModelExceptions(e);
                }
            }

        /// <summary>
        /// Runs as the onMaterialsLoad callback. It sets the file type, softens overly glossy
        /// materials, records the size statistics and then calls the success or error delegate.
        /// </summary>
        private void OnAssetLoaded(AssetLoaderContext assetLoaderContext, string extension)
            {
                Debug.Log("[ModelLoader][OnAssetLoaded] extension: " + extension);
                // Only .obj, .fbx, .gltf and .glb change fileType, and .gltf and .glb both map to
                // Model_glTF. Any other extension leaves the earlier value in place, which starts
                // as Unknown.
                if (".obj" == extension)
                {
                    sharedModel.metadata.fileType = VRMeeting.Events.UI.FileType.Model_Obj;
                }
                else if (".fbx" == extension)
                {
                    sharedModel.metadata.fileType = VRMeeting.Events.UI.FileType.Model_Fbx;
                }
                else if (".gltf" == extension)
                {
                    sharedModel.metadata.fileType = VRMeeting.Events.UI.FileType.Model_glTF;
                }
                else if (".glb" == extension)
                {
                    sharedModel.metadata.fileType = VRMeeting.Events.UI.FileType.Model_glTF;
                }
                var loadGameObject = assetLoaderContext.RootGameObject;


                // Each loaded material is checked for all three gloss-related properties, because
                // different shaders expose different names for them.
                foreach (KeyValuePair<IMaterial, UnityEngine.Material> kvp in assetLoaderContext.LoadedMaterials)
                {

                    UnityEngine.Material mat = kvp.Value;
                    AdjustMaterialFloat(mat, "_Smoothness");
                    AdjustMaterialFloat(mat, "_Glossiness");
                    AdjustMaterialFloat(mat, "_GlossMapScale");
                }

                // A null RootGameObject counts as a failed load: it reports "STRING_NoModel"
                // through OnLoadError and does not touch the metadata counts.
                if (loadGameObject != null)
                {
                    // TriangleCount and TextureAccumulatedSize are read from static AssetLoader
                    // properties, so they describe the most recent load.
                    sharedModel.metadata.triangleCount = AssetLoader.TriangleCount;
                    sharedModel.metadata.textureAccumulatedSize = AssetLoader.TextureAccumulatedSize;

                    // Converts bytes to mebibytes for the log only. For example, 5242880 / 1024 /
                    // 1024 = 5.00 MB; the metadata keeps the raw byte count.
                    float TextureAccumulatedSize = sharedModel.metadata.textureAccumulatedSize / 1024f / 1024f;
                    Debug.Log(string.Format("[ModelLoader][OnAssetLoaded] loaded model TriangleCount: {0} TextureAccumulatedSize: {1} MB", AssetLoader.TriangleCount, TextureAccumulatedSize.ToString("F2")));

                    // currentModel is set before the success delegate runs, so the delegate and
                    // any later code see the same GameObject.
                    currentModel = loadGameObject;
                    OnLoadSuccess.Invoke(currentModel, sharedModel);
                }
                else
                {
                    Debug.LogError("[LoadOriginalObject][OnAssetLoaded] no model");
                    OnLoadError.Invoke("STRING_NoModel", sharedModel);
                }
            }

            /// <summary>
            /// A property set to the 0.99 ceiling or above is lowered to 0.5. For example,
            /// _Smoothness 1.0 becomes 0.5, while 0.99 itself is left unchanged. Materials without
            /// the property are skipped.
            /// </summary>
            private void AdjustMaterialFloat(UnityEngine.Material mat, string name)
            {
                if (mat.HasProperty(name) && mat.GetFloat(name) > 0.99f)
                {
                    Debug.Log("[ModelLoader][AdjustMaterialFloat] adjust " + name);
                    mat.SetFloat(name, 0.50f);
                }
            }

            /// <summary>
            /// Receives TriLib load errors and passes the inner exception on, so the mapping below
            /// sees the real exception type rather than the contextual wrapper.
            /// </summary>
            void OnError(IContextualizedError obj)
            {
                Debug.LogError(string.Format("An error occurred while loading your Model: {0}", obj.GetInnerException()));
                var exception = obj.GetInnerException();
                HandleLoadModelExceptions(exception);
            }

            /// <summary>
            /// Marks the shared model as LoadError first, then picks a localized message key from
            /// the exception type and reports it through OnLoadError. The two warning branches
            /// return early without reporting an error.
            /// </summary>
            void HandleLoadModelExceptions(Exception e)
            {
                this.sharedModel.CurrentState = SharedModel.State.LoadError;
                string msg = String.Empty;


                if ( e is StackOverflowException) {
                    Debug.LogError("[HandleLoadModelExceptions] memory limit " + e);
                    msg = "STRING_MemoryLimit";
                }
                if (e is OutOfMemoryException) {
                    Debug.LogError("[HandleLoadModelExceptions] out of memory" + e);
                    msg = "STRING_3DModelOutOfMemory";
                }
                else if (e is TextureSizeExceedException)
                {
                    Debug.LogError("[HandleLoadModelExceptions] large texture " + e);
                    // The limit helper classifies the texture byte size reported by the exception.
                    // A Warning asks the user to confirm, and an Error becomes a hard failure.
                    var resultCode = LimitationForMobile.CheckTextureSize((e as TextureSizeExceedException).sizeInBytes);
                    if (LimitationForMobile.Limitation.Warning == resultCode)
                    {
                        // A Warning does not call OnLoadError. The shared model is left waiting
                        // for the user to confirm, and the ConfirmedToLoad branch in
                        // LoadOriginalObject is the path that loads without the limit checks.
                        this.sharedModel.WaitForUserConfirmLoad("STRING_3DModelTextureSizeWarning");
                        return;
                    }
                    else if (LimitationForMobile.Limitation.Error == resultCode)
                    {
                        msg = "STRING_LargeTexture";
                    }
                }
                else if (e is IndexOutOfRangeException)
                {
                    // IndexOutOfRangeException is reported with the same large-texture message as
                    // a texture size error.
                    Debug.LogError("[HandleLoadModelExceptions] large texture " + e);
                    msg = "STRING_LargeTexture";
                }
                else if (e is MissingFieldException)
                {
                    // MissingFieldException is taken as a failed zip extraction and gets its own
                    // message key.
                    Debug.LogError("[HandleLoadModelExceptions] uncompress zip failed " + e);
                    msg = "STRING_UnZipFailed";
                }
                else if (e is TooManyPolygonsException)
                {
                    Debug.LogError("[HandleLoadModelExceptions] too many polygons " + e);

                    // Works the same way as the texture branch, but uses the face count carried by
                    // the exception: a Warning prompts the user, and an Error reports too many
                    // polygons.
                    var resultCode = LimitationForMobile.CheckFaceCount((e as TooManyPolygonsException).numFaces);
                    if (LimitationForMobile.Limitation.Warning == resultCode)
                    {
                        this.sharedModel.WaitForUserConfirmLoad("STRING_3DModelFaceCountWarning");
                        return;
                    }
                    else if (LimitationForMobile.Limitation.Error == resultCode)
                    {
                        msg = "STRING_TooManyPolygons";
                    }
                }
                else if (e is global::ModelInteraction.LoadFailedException) {
                    Debug.LogError("[HandleLoadModelExceptions] load model failed " + e);
                    // Two known failure reasons map to specific message keys, and any other reason
                    // falls through to the generic 401 dialog key.
                    switch ((e as global::ModelInteraction.LoadFailedException).reason ) {
                        case global::ModelInteraction.LoadFailedException.Reason.gltfNotSupportedCompression:
                            msg = "STRING_gltfNotSupportedCompression";
                            break;

                        case global::ModelInteraction.LoadFailedException.Reason.NotSupportedTiffTextureFile:
                            msg = "STRING_NotSupportedTiffTextureFile";
                            break;

                        default:
                            msg = "ShowLoadErrorDialog: 401";
                            break;
                    }
                    
                }
                else
                {
                    Debug.LogError("[HandleLoadModelExceptions] object null or zip broken " + e);
                    // Any exception type not matched above ends here with the 404 dialog key.
                    msg = "ShowLoadErrorDialog: 404";
                }

                // OnLoadError must already have been set by LoadOriginalObject, since this is the
                // only error path that reaches the caller.
                this.OnLoadError.Invoke(msg, sharedModel);
            }
        }

        /// <summary>
        /// Holds the state of one shared model: its ownership and co-ownership, its source
        /// identifiers, the load statistics, its initial transform and the timing for polygon
        /// streaming. ModelPool uses it to match cached models and to judge whether they are
        /// current.
        /// </summary>
        internal class ModelMetadata
        {
            internal string modelControlOwner = string.Empty;
            internal bool isPublishedByRoomCreator = false;
            internal string displayGroup = string.Empty;
            /// <summary>
            /// Starts as an empty co-owner record. Request3DModelControlHandler replaces its
            /// coOwnerIds and requestingUser when a play event arrives.
            /// </summary>
            internal ModelInteraction.ModelCoOwnerData modelCoOwnerData = new ModelInteraction.ModelCoOwnerData();
            internal bool isOriginalModel = false;
            internal string ownerName;
            internal string sketchfabId;
            internal string sketchfabMetadata;
            /// <summary>
            /// Filled by OnAssetLoaded from the static AssetLoader counters after a successful
            /// load.
            /// </summary>
            internal uint triangleCount = 0;
            internal long textureAccumulatedSize = 0;
        /* only 3d model object has
         * 
         * different from file name, 3d model object has no extention in name,
         * but filename is 3d model file name in project file system, has extention.
         */
        internal string objectName = string.Empty;
            /* 上傳到伺服器 3D model 歸在哪一個子資料夾
             * If there are no folders, just put an empty string.
             */
            internal string underFolder = string.Empty;
            internal string s3Key;

            internal VRMeeting.Events.UI.FileType fileType = VRMeeting.Events.UI.FileType.Unknown;
           
            internal long fileSize;
            
            internal string downloadFileID = string.Empty;
            internal string downloadURL = string.Empty;
            /* NOTES: filename do not include extensions of download file type,
             * because extension can be obtain from AssetLoaderContext.Filename.
            */
            internal string fileName = string.Empty;

            /// <summary>
            /// Matches in two ways. If this instance has a downloadURL, it matches when the URLs
            /// are equal. Otherwise, when this instance has a downloadFileID, the file IDs and the
            /// modelControlOwner must both be equal. The check reads only this instance's fields
            /// for emptiness, so a.IsSameFileSource(b) can differ from b.IsSameFileSource(a).
            /// </summary>
            internal bool IsSameFileSource(ModelMetadata other)
            {
                if (!string.IsNullOrEmpty(downloadURL) && other.downloadURL == downloadURL)
                {
                    return true;
                }
                // The file ID counts only together with the control owner. For example, the same
                // ID "x" published by two different owners gives no match.
                if (!string.IsNullOrEmpty(downloadFileID) && other.downloadFileID == downloadFileID && other.modelControlOwner == modelControlOwner)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Initial placement defaults: one unit up, no rotation and unit scale.
            /// </summary>
            internal Vector3 modelInitPosition = Vector3.up;
            internal Quaternion modelInitRotation = Quaternion.identity;
            internal Vector3 modelInitScale = Vector3.one;
            /// <summary>
            /// ModelPool.GetFromPool reuses a pooled model only when the requester's timestamp is
            /// less than or equal to the pooled one.
            /// </summary>
            internal long lastWriteTimeStamp = Int64.MaxValue; /*initial value set to maximum for finding up to date model data in pool*/
            internal long createTimeStamp = 123;
            /// <summary>
            /// IsPolygonStreaming is true only when this service is set and has both a fileId and a
            /// fileUrl.
            /// </summary>
            internal PologonService polygonService = null;
            internal string polygonStreamingUrl;
            internal DateTime polygonStreamingModelDataExpiredTime;
            const float DataKeepTime = 7170f; // 1hr 59.5min, server will store 2 hr, we have 30s as netwrok latency

        internal bool isLocked = false;
        internal bool isAutoRotating = false;
        /// <summary>
        /// when isFirstTimeCreated is true, ModelViewingDevice will set to TurnToFirstPersonView
        /// to make primary camera as head position.
        /// </summary>
        internal bool isFirstTimeCreated = false;

            /// <summary>
            /// Restarts the expiry window from the current local time, adding DataKeepTime seconds.
            /// </summary>
            internal void UpdatePolygonStramingExpireTime()
            {
                this.polygonStreamingModelDataExpiredTime = DateTime.Now.AddSeconds(DataKeepTime);
            }
            /// <summary>
            /// Returns true once the current time is strictly later than the stored expiry. Before
            /// the first update, the field holds default(DateTime), which is the earliest possible
            /// value, so the data counts as expired.
            /// </summary>
            internal bool IsPolygonStramingExpire()
            {
                return DateTime.Compare(DateTime.Now, this.polygonStreamingModelDataExpiredTime) > 0;
            }

            internal bool IsPolygonStreaming
            {
                get
                {
                    return null != this.polygonService && !String.IsNullOrEmpty(this.polygonService.fileId) && !String.IsNullOrEmpty(this.polygonService.fileUrl);
                }
            }
            /// <summary>
            /// Any non-empty sketchfabId marks the model as a Sketchfab file.
            /// </summary>
            internal bool IsSketchfabFile
            {
                get
                {
                    return !String.IsNullOrEmpty(this.sketchfabId);
                }
            }
        }

        /// <summary>
        /// One pool entry: the metadata object and the hidden raw model GameObject that belongs to
        /// it.
        /// </summary>
        internal class ModelPoolData
        {
            public ModelMetadata modelMetadata;
            public GameObject rawModel;
          
            /// <summary>
            /// Clears the metadata reference and destroys the raw model through Unity, so a
            /// destroyed entry has null metadata, which FindSameSourceModel skips.
            /// </summary>
            public void Destroy()
            {
                modelMetadata = null;
                if (rawModel)
                {
                    UnityEngine.Object.Destroy(rawModel);
                    rawModel = null;
                }
            }
        }
        /*
         * model pool 有什麼用處?
         * 用來減少 model 的 sharedModel.GetDataTask loading 的 overhead.
         * just let shared model 自己開啟舊的 allocate memory 來替代創造新的記憶體 memory.
         */
        public class ModelPool
        {
            /// <summary>
            /// Capacity of the FIFO pool. At 0, SaveInPool stores nothing.
            /// </summary>
            public int PoolSizeMax = 2;
            /// <summary>
            /// Kept in insertion order: index 0 is the oldest entry and the first one Dequeue
            /// evicts.
            /// </summary>
            List<ModelPoolData> modelPoolDataList = new List<ModelPoolData>();
            public void Init()
            {
            }

            public int Count()
            {
                return this.modelPoolDataList.Count;
            }

            /// <summary>
            /// Destroys and removes the oldest entry. It must only be called on a non-empty list,
            /// because index 0 is read without a check.
            /// </summary>
            internal void Dequeue()
            {
                modelPoolDataList[0].Destroy();
                modelPoolDataList.RemoveAt(0);
            }

            /// <summary>
            /// Destroys every pooled raw model and then empties the list.
            /// </summary>
            internal void ClearAll()
            {
                foreach (ModelPoolData modelPoolData in this.modelPoolDataList)
                {
                    modelPoolData.Destroy();
                }
                modelPoolDataList.Clear();
            }
            /// <summary>
            /// Returns false without storing when a same-source entry already exists or the pool
            /// size is 0. A full pool evicts its oldest entry first, so with PoolSizeMax 2, saving
            /// a third model destroys the first.
            /// </summary>
            internal bool SaveInPool(SharedModel sharedModel)
            {
                Debug.Log("[ModelViewingDevice][ModelPool][SaveInPool][Enter]");
                if (null != FindSameSourceModel(sharedModel))
                {
                    Debug.Log("[ModelViewingDevice][ModelPool][SaveInPool][Leave] model with the same file source already in the pool");
                    return false;
                }
                if (0 == PoolSizeMax)
                {
                    Debug.Log("[ModelViewingDevice][ModelPool][SaveInPool][Leave] PoolSizeMax: " + PoolSizeMax);
                    return false;
                }

                if (modelPoolDataList.Count == PoolSizeMax)
                {
                    Dequeue();
                }
                ModelPoolData modelPoolData = new ModelPoolData();
                // Stores the same ModelMetadata instance the shared model holds, not a copy, so
                // later changes to that metadata show through in the pool.
                modelPoolData.modelMetadata = sharedModel.metadata;
                GameObject rawModel = sharedModel.RawModel;
                // Moves the raw model to the parent of sharedModel.Model and deactivates it. This
                // keeps the raw model in the scene while hidden. sharedModel.Model must still
                // exist at this point.
                rawModel.transform.SetParent(sharedModel.Model.transform.parent);
                rawModel.SetActive(false);
                modelPoolData.rawModel = rawModel;
                modelPoolDataList.Add(modelPoolData);

                Debug.Log("[ModelViewingDevice][ModelPool][SaveInPool][Leave] save to pool succeed. pool count: " + modelPoolDataList.Count);
                return true;

            }
            /// <summary>
            /// Returns true only when a same-source entry exists and is not older than the
            /// requester. In both the hit and the stale case, the entry leaves the pool.
            /// </summary>
            internal bool GetFromPool(SharedModel targetSharedModel)
            {
                UnityEngine.Debug.Log("[ModelViewingDevice][ModelPool][GetFromPool][Enter] targetSharedModel: " + targetSharedModel);
                ModelPoolData pooldata
                    = FindSameSourceModel(targetSharedModel);

                if (null == pooldata)
                {
                    Debug.Log("[ModelViewingDevice][GetFromPool][Leave] same source model not found");
                    return false;
                }

                // For example, a requester with lastWriteTimeStamp 100 and a pooled entry with 120
                // reuses the entry. A requester with 150 against 120 destroys the stale entry and
                // returns false, so the caller has to load again.
                bool poolDataUpToDate = targetSharedModel.metadata.lastWriteTimeStamp <= pooldata.modelMetadata.lastWriteTimeStamp;
                if (poolDataUpToDate)
                {
                    // The pooled raw model and metadata pass to the target, whose downloader is
                    // then removed because no download is needed.
                    targetSharedModel.AssignRawModel(pooldata.modelMetadata, pooldata.rawModel);
                    targetSharedModel.RemoveDownloader();
                }
                else
                {
                    pooldata.Destroy();
                }
                // On a hit the entry is removed without calling Destroy, so the GameObject now
                // belongs to the target shared model and must not be destroyed here.
                modelPoolDataList.Remove(pooldata);
                UnityEngine.Debug.Log("[ModelViewingDevice][ModelPool][GetFromPool][Leave] targetSharedModel: " + targetSharedModel + " poolDataUpToDate: " + poolDataUpToDate + " pool count: " + modelPoolDataList.Count);
                return poolDataUpToDate;
            }

            /// <summary>
            /// Does a linear search in insertion order and returns the first entry whose metadata
            /// matches the target's file source, or null.
            /// </summary>
            ModelPoolData FindSameSourceModel(SharedModel targetSharedModel)
            {
                UnityEngine.Debug.Log("[ModelViewingDevice][ModelPool][FindSameSourceModel][Enter] targetSharedModel: " + targetSharedModel);
                if (modelPoolDataList.Count <= 0)
                {
                    Debug.Log("[ModelViewingDevice][ModelPool][FindSameSourceModel][Leave] pool empty");
                    return null;
                }

                foreach (ModelPoolData data in modelPoolDataList)
                {
                    if (null == data.modelMetadata)
                    {
                        Debug.LogError("[ModelViewingDevice][ModelPool][FindSameSourceModel] modelMetadata null");
                        continue;
                    }
                    // Calls IsSameFileSource on the pooled metadata, so the pooled entry's URL or
                    // file ID decides whether the match is made.
                    if (data.modelMetadata.IsSameFileSource(targetSharedModel.metadata))
                    {
                        UnityEngine.Debug.Log("[ModelViewingDevice][ModelPool][FindSameSourceModel][Leave] SameSource  found");

                        return data;
                    }
                }
                Debug.Log("[ModelViewingDevice][ModelPool][FindSameSourceModel][Leave] SameSource not found");

                return null;
            }
        }

        internal partial class Request3DModelControlHandler
        {
            /// <summary>
            /// Must be set through SetDevice before UpdateCoOwnerFromPlayEvent runs, because that
            /// method dereferences it without a null check.
            /// </summary>
            ModelViewingDevice deviceRef;

            public void SetDevice(ModelViewingDevice inDevice)
            {
                this.deviceRef = inDevice;
            }

            /* Events
             * [VRMeeting.Events.Multiplayer.VRMeetingMultiplayerRequestControl3DModelEvent]
             * request 的 operation 應該統一換成 modelOwnerName, model 來登別，
             * 如果是 publishing model, requester_modelOwnerName 會等於 modelOwnerName
             * 
             * 以下的 events 沒有 requester 的，就是給 publishing sites 的,
             * 有帶 requester_modelOwnerName 的，就是給 requester site 的.
             * 有兩個 sites 會收到 request control sites 的發送訊號，一個是 publishing site 一個是 requester site
             * 
             */

            public void ListenEvents()
            {
                UnityEngine.Debug.Log("[Request3DModelControlHandler][ListenEvents][Enter]");

                // Subscribes six multiplayer request-control event types. UnListenEvents stops the
                // same six with the same handler methods, so the two calls are meant to be paired.
                EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerRequestControl3DModelEvent>(this.OnVRMeetingMultiplayerRequestControl3DModelEvent);
                EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerAcceptRequestControl3dModelEvent>(this.OnVRMeetingMultiplayerAcceptRequestControl3dModelEvent);
                EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerRejectRequestControl3DModelEvent>(this.OnVRMeetingMultiplayerRejecRequestControl3dModelEvent);
                /* UnRequest 的 sites: Publish site
                 * 1. publish site 主動説要 unrequest 要自己把對方的 co-Owner 刪除
                 * 2. unrequested site 讓自己的 model cannot be controlled.
                 */
                EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUnRequestControl3DModelEvent>(this.OnVRMeetingMultiplayerUnRequestControl3DModelEvent);
                EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerCancelRequestControl3DModelEvent>(this.OnVRMeetingMultiplayerCancelRequestControl3DModelEvent);
                EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUnderRequestingControl3DModelEvent>(this.OnVRMeetingMultiplayerUnderRequestingControl3DModelEvent);
                UnityEngine.Debug.Log("[Request3DModelControlHandler][ListenEvents][Leave]");
            }

            /// <summary>
            /// Removes exactly the subscriptions ListenEvents added. Calling it without a matching
            /// ListenEvents call leaves nothing subscribed.
            /// </summary>
            public void UnListenEvents()
            {
                UnityEngine.Debug.Log("[Request3DModelControlHandler][UnListenEvents][Enter]");
                EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerRequestControl3DModelEvent>(this.OnVRMeetingMultiplayerRequestControl3DModelEvent);
                EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerAcceptRequestControl3dModelEvent>(this.OnVRMeetingMultiplayerAcceptRequestControl3dModelEvent);
                EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerRejectRequestControl3DModelEvent>(this.OnVRMeetingMultiplayerRejecRequestControl3dModelEvent);
                EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUnRequestControl3DModelEvent>(this.OnVRMeetingMultiplayerUnRequestControl3DModelEvent);
                EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerCancelRequestControl3DModelEvent>(this.OnVRMeetingMultiplayerCancelRequestControl3DModelEvent);
                EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUnderRequestingControl3DModelEvent>(this.OnVRMeetingMultiplayerUnderRequestingControl3DModelEvent);
                UnityEngine.Debug.Log("[Request3DModelControlHandler][UnListenEvents][Leave]");
            }

            /// <summary>
            /// Applies the co-owner list and the publisher flag carried by a play event to the
            /// matching shared model, then refreshes the UI and the sync state. An unknown modelId
            /// is only logged.
            /// </summary>
            public void UpdateCoOwnerFromPlayEvent(long modelId, string coOwnerIds, bool isPublishedByRoomCreator)
            {
                UnityEngine.Debug.Log("[Request3DModelControlHandler][UpdateCoOwnerFromPlayEvent][Enter] modelId: " + modelId);

                SharedModel sharedModel = deviceRef.FindSharedModel(modelId);
                if (sharedModel != null)
                {
                    /*
                     * Problem: FilePlay command MultiPlayerPlayCommand.cs 函數中把 CoOwnerIds sync 送出去的時候
                     * 是要送目前的 owner 加 co owner，但會因為 request control 兩邊的訊息時間不同， requested site 慢於 publishing site，
                     * 可能收到 H master 被拿掉的訊號後，一下子又收到 FilePlay command 訊號，兩邊狀態就不同了。
                     * 所以只 delegate publishing site 去送 FilePlay command sync 訊號，負責更新 co-Owner 群 textblock for requested site (in this handler)
                     * 其他 site 不做 sync.
                     */
                    sharedModel.metadata.isPublishedByRoomCreator = isPublishedByRoomCreator;
                    Debug.Log("[Request3DModelControlHandler][UpdateCoOwnerFromPlayEvent] coOwnerIds: " + coOwnerIds
                        + " isPublishedByRoomCreator: " + isPublishedByRoomCreator);
                    // Replaces the whole co-owner string rather than merging it, so the play event
                    // is the authoritative list.
                    sharedModel.metadata.modelCoOwnerData.coOwnerIds = coOwnerIds;

                    // Hides the waiting UI and then clears requestingUser, because the play event
                    // ends any pending request for this model.
                    ShowWaitingRequestControlUi(false, sharedModel);
                    sharedModel.metadata.modelCoOwnerData.requestingUser = string.Empty;
                    /*
                     * 用event trigger 更改 model co-owner ui, 比強制更改好
                     */
                    EventBus.TriggerEvent<VRMeeting.Events.ModelInteraction.ModelRequestControlStatusChangedEvent>(new VRMeeting.Events.ModelInteraction.ModelRequestControlStatusChangedEvent(sharedModel.ID));
                    // The transform sync manager is told whether the model now has no co-owners.
                    // The step is skipped when no manager instance exists.
                    if (null != VRMeetingMultiplayerTransformSyncManager.instance)
                    {
                        VRMeetingMultiplayerTransformSyncManager.instance.UpdateCoOwner(modelId.ToString(), sharedModel.metadata.modelCoOwnerData.IsCoOwnerEmpty());
                    }

                    /*
                     * force menu open close, only close and reopened when context menu for the file has been opened before.
                     */
                    if ((null != Menu.ContextMenu.VRMeetingModelContextMenuManager.Instance)
                        && null != sharedModel.Model
                        && Menu.ContextMenu.VRMeetingModelContextMenuManager.Instance.IsContextMenuOpened(sharedModel.Model))
                    {
                        // Raises the toggle event for the model's own GameObject. The event is
                        // raised only after both the manager and sharedModel.Model have been
                        // checked for null.
                        CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.ContextMenu.ToggleModelContextMenuEvent>(new VRMeeting.Events.ContextMenu.ToggleModelContextMenuEvent(sharedModel.Model));
                    }


                }

                UnityEngine.Debug.Log("[Request3DModelControlHandler][UpdateCoOwnerFromPlayEvent][Leave] modelId: " + modelId);
            }
        }
    }
}
