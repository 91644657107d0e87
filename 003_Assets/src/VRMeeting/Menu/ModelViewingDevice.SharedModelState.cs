/*
 * Tracks one shared 3D model through its lifecycle as a State value, and holds the data and helper
 * objects for each stage. On the owner side, the constructor creates a ModelBroadcaster and sets
 * WaitForSave when isFirstTimeCreated is true; StartBroadcast then hands save callbacks to it. On
 * the downloader side, WaitForDownload must run before StartDownload because it creates the
 * ModelDownloader, and WaitForLoad must run before any StartLoad* method because it creates the
 * ModelLoader. StartUseModel takes the finished GameObject, registers it with the transform sync
 * manager and closes the loading board. Close cancels any pending download and load, pools and
 * destroys the GameObject, and finishes in Closed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using AssetBundleTool;
using VRMeeting.Users;
using VRMeeting.Networking.Http;
using VRMeeting.Networking.Http.ErrorHandling;
using VRMeeting.AvatarManager;
using VRMeeting.Telemetry.TelemetryManager;
using VRMeeting.Telemetry;
using System;
using VRMeeting.Multiplayer;
using VRMeeting.Menu.ContextMenu;
using VRMeeting.Events.ContextMenu;
using VRMeeting.Menu.MenuInterface;
using VRMeeting.Io.Cloud;
using VRMeeting.Io.Cloud.SystemMessage;
using VRMeeting.FileManager;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Io.Cloud.AoiPos;
using VRMeeting.Io.Cloud.VRMeetingFile3dModelContextMenuPosition;
using VRMeeting.Io.Net;
using VRMeeting.Networking.Http.DataPool;
using VRMeeting.ContentManagement;
using VRMeeting.Gizmo3D;
using VRMeeting.Events.Event3DModel;
using CommonComponent;
using VRMeeting.UI;

using VRMeeting.AssetBundleManagement;
using VRMeeting.Events.UI;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.Menu 
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        internal partial class SharedModel
        {
            /// <summary>
            /// Stages are listed in lifecycle order, but the CurrentState setter does not enforce
            /// any order; callers set each state directly. IsAlivedState below groups the error,
            /// cancel, abort, closing and closed values as not alive.
            /// </summary>
            public enum State
            {
                None,            // not started yet
                WaitForSave,     // Stage 1: 正在同步 Where to find model
                Saving,          // Stage 1: saving the model state to the server
                Saved,           // Stage 1: model state saved
                SaveError,       // Stage 1: 同步 Where to find model 失敗

                WaitForDownload, // Stage 2: 正在下載 模型
                Downloading,     // Stage 2: downloading
                Downloaded,      // Stage 2: downloaded
                WaitForClone,    // Stage 2: the same file is being loaded by another model, copy it when it is ready

                /// <summary>
                ///    WaitForUserConfirmDownload          
                /// ( Yes / No ) ( Yes / No ) ( Yes / No )     Max_Times_ConfirmRetry = 3    
                ///  DownloadError * State <= 3         WaitForUserConfirmRetryDownload
                ///   (Yes)       (No)
                ///   Retry    WaitForNotifyDownloadError
                /// </summary>
                DownloadError,                  // if user confirm, go to WaitForNotifyDownloadError state
                WaitForUserConfirmDownload,     // if tired to download 
                WaitForNotifyDownloadError,     // if user want to cancel download 
                WaitForUserConfirmRetryDownload,// wait for user to confirm is the donwload retried, if success to go to   WaitForRetryDownload
                WaitForRetryDownload,　         // if user confirm, go to WaitForDownload state
                CancelDownload,                 // if user confirm, cancel to Download state

                WaitForUserConfirmLoad, // Stage 3: 詢問 使用者是 否需要下載模型
                WaitForLoad,     // Stage 3: 正在 讀取載好的模型(通常指 ab)

                LoadError,           // Stage 3: 不需要下載模型，或模型下載失敗
                AbortLoad,

                Loading,         // Stage 4: 正在 讀取 模型
                Loaded,          // Stage 4: loaded, being set up
                Using,           // Stage 4: 模型 顯示在台前

                Closing,         // Stage 5: 模型關閉中
                Closed,          // Stage 6: 模型 已關閉
            }

            /// <summary>
            /// Set through ID; its string form is the key used to register and unregister the model
            /// with the transform sync manager.
            /// </summary>
            long id;
            State currentState;
            public ModelMetadata metadata;
            /// <summary>
            /// Stays empty until WaitForUserConfirmLoad receives a non-empty key; a later empty key
            /// does not clear it.
            /// </summary>
            public string errorMessageKey = string.Empty;

            // ----------------------------------------
            public bool ConfirmedToDownload = false;
            /// <summary>
            /// Public flags that are only stored here; nothing in this class reads them.
            /// </summary>
            public bool ConfirmedToLoad = false;
            /// <summary>
            /// Retry counter exposed through DownloadRetryTime, with no bounds or reset applied in
            /// this class.
            /// </summary>
            private int downloadRetryTime = 0;

            // UI
            GameObject modelLoadingBoardMenuObj;
            /// <summary>
            /// Fetched from the board object in Open3DLoadingUI; until then ChangeProgress does
            /// nothing.
            /// </summary>
            ModelLoadingBoardMenuController modelLoadingBoardMenuController;

            bool isUnshared = false;

            // Info For Owner
            ModelBroadcaster modelBroadcaster; // Info for Owner (含include file server 做 模型存檔)

            // Info For Downloaders
            ModelDownloader modelDownloader;
            /// <summary>
            /// Null until WaitForLoad creates it; Close aborts it if it exists.
            /// </summary>
            ModelLoader modelLoader;

            /// <summary>
            /// Assigned in StartUseModel and set back to null on destroy. It is a wrapper object
            /// whose first child is the actual model.
            /// </summary>
            GameObject model;

            /// <summary>
            /// True only between a RecordModelControlStatus that found a ModelControl and the next
            /// RecoverModelControlStatus that consumed the backup.
            /// </summary>
            bool isBackUpModelControlStatus = false;

            /// <summary>
            /// Lazily cached ModelControl component of the model; see ModelControlRef.
            /// </summary>
            VRMeeting.Gizmo3D.ModelControl modelControlRef = null;

            // ModelControl 的狀態聲明, 目前有 3 種狀態
            // isHideGizmo, isUseWorldSpace, isSpanToGrid
            ModelControlStatus modelControlStatus = new ModelControlStatus();
            #region Properties

            public long ID
            {
                get { return id; }
                set
                {
                    id = value;
                    Debug.Log("[SharedModel] Assign id " + id + " to model");
                }
            }

            /// <summary>
            /// (请参考 SharedModel.md)
            /// 表示现在的模型状态, 状态应该只能向前推进, 不能回退
            /// </summary>
            public State CurrentState
            {
                get { return currentState; }
                set
                {
                    // Logs only when the value changes, but the assignment happens either way, so
                    // setting the same state twice is harmless.
                    if (currentState != value)
                    {
                        Debug.Log("SharedModel " + id + " set state to " + value + ", previous state " + currentState);
                    }
                    currentState = value;
                }
            }

            /// <summary>
            ///  模型处于活性中, 若不是, 則有可能正在 -- 1. 載入中, 2. 要被關掉 3.已關閉了
            /// </summary>
            public bool IsAlivedState
            {
                get
                {
                    // Examples: None, Downloading and Using count as alive; LoadError,
                    // CancelDownload and Closed do not. WaitForUserConfirmLoad and WaitForClone
                    // are not in the list, so they count as alive.
                    return !(
                    CurrentState == State.SaveError ||
                    CurrentState == State.DownloadError ||
                    CurrentState == State.WaitForUserConfirmDownload ||
                    CurrentState == State.WaitForNotifyDownloadError ||
                    CurrentState == State.WaitForUserConfirmRetryDownload ||
                    CurrentState == State.WaitForRetryDownload ||
                    CurrentState == State.CancelDownload ||
                    CurrentState == State.LoadError ||
                    CurrentState == State.AbortLoad ||
                    CurrentState == State.Closing ||
                    CurrentState == State.Closed);
                }
            }

            /// <summary>
            /// Plain pass-through; any int is accepted, including negatives.
            /// </summary>
            public int DownloadRetryTime
            {
                get
                {
                    return downloadRetryTime;
                }
                set
                {
                    downloadRetryTime = value;
                }
            }

            /// <summary>
            /// 可做為 Local Transform 也可做為 World Transform-- 視客戶端的座標系統定義是一致/不一致 而定
            /// </summary>
            public GameObject Model
            {
                get { return model; }
            }

            // 模型檔 model 會多包一個空的 GameObject ， 把 模型 包起來，這是真正的模型
            // 這裡對應到空的 GO
            public GameObject RawModel
            {
                // Assumes Model is set and has at least one child; before StartUseModel or after
                // destruction, this access fails instead of returning null.
                get { return model.transform.GetChild(0).gameObject; }
            }

            /// <summary>
            /// try to find it in the temporary cache first, other wise try to find it form the model object
            /// </summary>
            public ModelControl ModelControlRef
            {
                get
                {
                    // Unity's overloaded null check treats a destroyed component as null, so a
                    // stale cache falls through to a fresh GetComponent lookup.
                    if (modelControlRef != null)
                    {
                        return modelControlRef;
                    }
                    // Returns null before StartUseModel has supplied a model, and after Destroy
                    // has cleared it.
                    if (Model == null)
                    {
                        return null;
                    }
                    modelControlRef = Model.GetComponent<ModelControl>();

                    return modelControlRef;
                }
            }

            internal bool IsBackUpModelControlStatus
            {
                get
                {
                   return isBackUpModelControlStatus;
                }
            }

            #endregion Properties

            #region ModelControlStatus 的錄製和回復, 會在 Polygon-streaming 資料錄製和回復過程中被智性
            /// <summary>
            /// 錄製 ModelControl 的狀態聲明, e.g,   HideGizmo, WorldSpace, SpanToGrid
            /// </summary>
            public void RecordModelControlStatus()
            {
                // Copies the three gizmo flags and the reset position, rotation and scale into the
                // backup. It also clears isFirstTimeCreated, so IsMyFirstTimeCreated is false from
                // then on. With no ModelControl nothing is copied and neither flag changes.
                Debug.Log("[SharedModel][PolygonStreaming][RecordModelControlStatus] file id = " + id);
                VRMeeting.Gizmo3D.ModelControl modelControl = ModelControlRef;
                if (modelControl != null)
                {
                    modelControlStatus.isHideGizmo = modelControl.isHideGizmo;
                    modelControlStatus.isUseWorldSpace = modelControl.gizmoManager.isUseWorldSpace;
                    modelControlStatus.isSpanToGrid = modelControl.gizmoManager.isSpanToGrid;
                    modelControlStatus.position = modelControl.resetInfo.position;
                    modelControlStatus.rotation =  modelControl.resetInfo.rotation;
                    modelControlStatus.scale = modelControl.resetInfo.scale;
                    isBackUpModelControlStatus = true;
                    metadata.isFirstTimeCreated = false;
                }
            }

            /// <summary>
            /// 回復 ModelControl 的狀態聲明, e.g, HideGizmo, WorldSpae, SpanToGrid
            /// </summary>
            public void RecoverModelControlStatus()
            {
                Debug.Log("[SharedModel][PolygonStreaming][RecoverModelControlStatus] file id = " + id);
                VRMeeting.Gizmo3D.ModelControl modelControl = ModelControlRef;
                // Restores only when a backup exists. It then clears the flag, so a second Recover
                // without a new Record changes nothing.
                if (isBackUpModelControlStatus &&
                    modelControl != null)
                {
                    modelControl.isHideGizmo = modelControlStatus.isHideGizmo;
                    modelControl.gizmoManager.isUseWorldSpace = modelControlStatus.isUseWorldSpace;
                    modelControl.gizmoManager.isSpanToGrid = modelControlStatus.isSpanToGrid;
                    modelControl.resetInfo.position = modelControlStatus.position;
                    modelControl.resetInfo.rotation = modelControlStatus.rotation;
                    modelControl.resetInfo.scale = modelControlStatus.scale;
                    isBackUpModelControlStatus = false;
                }
            }
            #endregion

            public bool IsMine()
            {
                // Ownership is an ordinal string comparison between the stored owner id and the
                // local player id; string.Equals also returns true when both are null.
                return string.Equals(metadata.modelControlOwner, GetLocalPlayerID());
            }

            public bool IsMyFirstTimeCreated()
            {
                // Becomes false once RecordModelControlStatus clears isFirstTimeCreated, even for
                // the owner.
                return IsMine() && metadata.isFirstTimeCreated;
            }

            #region Constructors

            /// <summary>
            /// Fills the metadata from the arguments. isOriginalModel is true unless the file name
            /// ends in ".ab" in any letter case: for example, "car.AB" gives false and "car.fbx"
            /// gives true. A null filename throws at that check. Without isFirstTimeCreated no
            /// broadcaster exists and the state stays None.
            /// </summary>
            internal SharedModel(string owner, string filename, string underFolder, GameObject loadingMenu, FileOpUiEvents.FileBlobInfoData blobData, UnityEngine.Vector3 position, long lastWriteTimeStamp, bool isPublishedByRoomCreator, bool isFirstTimeCreated, string inS3Key, long inFileSize, string displayGroup)
            {
                metadata = new ModelMetadata();
                metadata.displayGroup = displayGroup;
                metadata.modelControlOwner = owner;
                metadata.fileName = filename;
                metadata.modelInitPosition = position;
                metadata.underFolder = underFolder;
                metadata.lastWriteTimeStamp = lastWriteTimeStamp;
                metadata.isPublishedByRoomCreator = isPublishedByRoomCreator;
                metadata.isFirstTimeCreated = isFirstTimeCreated;

                metadata.isOriginalModel = !filename.ToLower().EndsWith(".ab");
                metadata.polygonService = blobData.pologonService;
                metadata.sketchfabId = blobData.SketchfabId;
                metadata.sketchfabMetadata = blobData.SketchfabMetadata;
                metadata.s3Key = inS3Key;
                metadata.fileSize = inFileSize;

                modelLoadingBoardMenuObj = loadingMenu;

                // OWNER uses ONLY
                if (isFirstTimeCreated)// === IsMine()  ( isFirstTimeCreated can define it is owner or not )
                {
                    // Only this path creates a broadcaster, so StartBroadcast is a no-op for every
                    // instance built with isFirstTimeCreated false.
                    modelBroadcaster = new ModelBroadcaster(this, blobData);
                    CurrentState = State.WaitForSave;
                }
            }

            #endregion Constructors

            #region Model-Loading-UI

            internal void Open3DLoadingUI(string requestBy, Vector3 position)
            {
                // 若 modelLoadingBoardMenu 不存在，則生出來
                if (modelLoadingBoardMenuObj == null)
                {
                    // The board is created inactive so it can face the headset and be positioned
                    // before it becomes visible.
                    modelLoadingBoardMenuObj = Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.modelLoadingMenuPrefab);
                    modelLoadingBoardMenuObj.SetActive(false);
                }

                // 取得 ModelLoadingMenu Controller
                if (modelLoadingBoardMenuController == null)
                {
                    // After Close3DLoadingUI destroys a board, the old controller compares equal
                    // to null, so the controller is fetched again from the new board.
                    modelLoadingBoardMenuController = modelLoadingBoardMenuObj.GetComponent<ModelLoadingBoardMenuController>();
                }

                // 設定 ModelLoadingMenu
                // -- 面向 目標
                modelLoadingBoardMenuController.SetFacingTarget(GetHMDTransform());
                // -- 位置
                modelLoadingBoardMenuController.SetFloorPosition(new Vector3(position.x, position.y - ModelLoadingBoardMenuView.MenuHeight, position.z));
                // -- 請求者是誰像
                modelLoadingBoardMenuController.SetRequestByName(requestBy);

                // 讓他啟動
                if (modelLoadingBoardMenuObj.activeSelf == false)
                {
                    // The board was placed with its floor MenuHeight below the given position and
                    // turned toward the headset before this activation, so it first appears
                    // already in place.
                    modelLoadingBoardMenuObj.SetActive(true);
                }
            }

            internal void Close3DLoadingUI()
            {
                if (modelLoadingBoardMenuObj != null)
                {
                    // 摧毀 ModelLoadingMenu (也許可以減少關閉載入UI時留下的殘物, 不確定是否造成 memory leak)
                    // 砍掉再生，也許可以由程式控管這聲量(但目前 modelLoadingBoardMenu close time 還無法控制)
                    UnityEngine.Object.Destroy(modelLoadingBoardMenuObj);
                    // Clearing the reference makes the next Open3DLoadingUI instantiate a new
                    // board instead of reusing a destroyed one.
                    modelLoadingBoardMenuObj = null;
                }
            }

            internal void ChangeProgress(float inProg)
            {
                if (modelLoadingBoardMenuController != null)
                {
                    // Silently ignored when the loading board was never opened.
                    modelLoadingBoardMenuController.ChangeProgress(inProg);
                }
            }

            #endregion Model-Loading-UI

            #region Methods for Owner

            /// <param name="onSaveSuccess">儲存模型成功時，要做的事情</param>
            /// <param name="onSaveError">儲存模型失敗時，要做的事情</param>
            internal void StartBroadcast(SaveSuccessDelegate onSaveSuccess, SaveErrorDelegate onSaveError)
            {
                // Only an owner-built instance has a broadcaster; on any other instance the
                // callbacks are never invoked.
                Debug.Log("[SharedModel][StartBroadcast] file id " + id);
                if (modelBroadcaster != null)
                {
                    modelBroadcaster.StartSaveModelState(onSaveSuccess, onSaveError);
                }
            } // StartBroadcast

            #endregion Methods of Owner

            #region Methods for Downloader

            // 等我能夠下載到這個模型時
            internal void WaitForDownload(VRMeetingMultiplayerPlay3DModelEvent playEvent, string requestBy)
            {
                // 說我將進入 等待下載
                CurrentState = State.WaitForDownload;

                // 做好下載內容
                modelDownloader = new ModelDownloader(this, playEvent, requestBy);

                // 開啟 更新進度條面板
                Open3DLoadingUI(requestBy, playEvent.position);
            }

            /// <summary>
            /// Only changes the state; the confirmation prompt itself is driven elsewhere by
            /// watching CurrentState.
            /// </summary>
            internal void WaitForUserConfirmDownload()
            {
                // 說我將進入 等待使用者確認
                CurrentState = State.WaitForUserConfirmDownload;
            }

            // 通常是要做為 ( 呼叫者 或 被呼叫者 ) 的方法，兩者都行
            internal void WaitForUserConfirmLoad(string errorMessageKey)
            {
                // An empty or null key keeps the previously stored message key.
                if (!string.IsNullOrEmpty(errorMessageKey))
                {
                    this.errorMessageKey = errorMessageKey;
                }

                // 說我將進入 等待使用者確認
                CurrentState = State.WaitForUserConfirmLoad;
            }

            /// <summary>
            /// Requires WaitForDownload to have run first; otherwise modelDownloader is null and
            /// this call throws.
            /// </summary>
            internal void StartDownload(DownloadSuccessDelegate onDownloadSuccess, DownloadErrorDelegate onDownloadError)
            {
                // 開始下載
                modelDownloader.StartDownload(onDownloadSuccess, onDownloadError);
            }

            /// <summary>
            /// Only prepares the loader for the given working path; nothing is read until one of
            /// the StartLoad* methods runs.
            /// </summary>
            internal void WaitForLoad(string workingPath)
            {
                // 準備連基礎設定都沒有的物件
                CurrentState = State.WaitForLoad;

                // 開始讀取的檔案(助手) Helper 他並不實際開啟 模型只是做前置準備
                modelLoader = new ModelLoader(workingPath, this);
            }

            /// <summary>
            /// Each StartLoad* variant sets Loading before delegating, so CurrentState already
            /// reads Loading when the loader invokes its success or error callback. All of them
            /// require WaitForLoad first.
            /// </summary>
            internal void StartLoadObject(AssetBundleHelper abHelper, LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                // 開始讀取我們的模型
                CurrentState = State.Loading;

                modelLoader.LoadObject(abHelper, onLoadSuccess, onLoadError);
            }
            internal void StartLoadOriginalObject(LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                // 開始讀取我們的模型
                CurrentState = State.Loading;

                modelLoader.LoadOriginalObject(onLoadSuccess, onLoadError);
            }

            /// <summary>
            /// Same pattern as the asset bundle path, but the loader is given the stream controller
            /// that supplies the polygon-streamed data.
            /// </summary>
            internal void StartLoadPolygonStreamingObject(StreamController streamStronller, LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                // 開始讀取我們的模型
                CurrentState = State.Loading;

                modelLoader.LoadPolygonStreamingObject(streamStronller, onLoadSuccess, onLoadError);
            }

            internal void StartLoadSketchfabObject(LoadSuccessDelegate onLoadSuccess, LoadErrorDelegate onLoadError)
            {
                // 開始讀取我們的模型
                CurrentState = State.Loading;

                modelLoader.LoadSketchfabObject(onLoadSuccess, onLoadError);
            }

            #endregion Methods for Downloader

            #region Methods for Downloader and Owner

            /// <summary>
            /// Stores the model even when it is null; it only logs an error, then still sets Using
            /// and registers with the sync manager.
            /// </summary>
            internal void StartUseModel(GameObject model, bool isOwner)
           {
                this.model = model;
                if (null != this.model)
                {
                    Debug.Log("[SharedModel][StartUseModel] model : " + model.gameObject.name);
                }
                else
                {
                    Debug.LogError("[SharedModel][StartUseModel] model is null");
                }

                CurrentState = State.Using;

                #region Sychronization Manager; EXPERIMENTAL
                // Registers under the same ID string that Destroy later unregisters. The
                // co-owner-empty flag is taken from the current metadata at this moment.
                VRMeetingMultiplayerTransformSyncManager.instance.RegisterObject(ID.ToString(), model, metadata.fileName, metadata.underFolder, metadata.fileName, metadata.isOriginalModel, isOwner, metadata.modelCoOwnerData.IsCoOwnerEmpty(), metadata.isAutoRotating);
                #endregion


                // 碰！ 它正在 占用 Gundam
                Close3DLoadingUI(); 


                // Telemetry is sent only by the owner. For example, if 5 models are in use and 2
                // belong to the local player, the counts sent are 2 and 3.
                if (IsMine())
                {
                    int localUserModelNumber = ModelViewingDevice.instance.GetUsingModelNumberByOwner(GetLocalPlayerID());
                    int otherUserModelNumber = ModelViewingDevice.instance.GetUsingModelNumber() - localUserModelNumber;
                    Debug.Log("[SharedModel][StartUseModel] Send telemetry, file type=" + metadata.fileType);
                    EventBus.TriggerEvent(new ShareFileEvent(metadata.fileType));
                    Debug.Log(string.Format("[SharedModel][StartUseModel] Send telemetry, localUserModelNumber={0}, otherUserModelNumber={1}", localUserModelNumber, otherUserModelNumber));
                    EventBus.TriggerEvent(new TelemetryCurrent3DModelNumberEvent(localUserModelNumber, otherUserModelNumber));
                }
            }
            #endregion Methods for Downloader and Owner

            #region Methods for Owner and Downloader and Visitor

            /// <summary>
            /// Can be called from any stage. It tears down whatever exists (loading board,
            /// downloader, loader, GameObject) and always ends in Closed.
            /// </summary>
            internal void Close()
            {
                Debug.Log("[SharedModel][Close][Enter]");

                // Captured first because the next step overwrites the state with Closing, and
                // Destroy needs to know whether the model was in use.
                bool wasUsing = (CurrentState == State.Using);

                // 是否內建關閉信號應該要由外部設定
                CurrentState = State.Closing;

                // close the 3D loading UI if it exists
                Close3DLoadingUI();

                // cancel the downloading of AB
                if (modelDownloader != null)
                {
                    modelDownloader.Cancel();
                }

                // if downloaded, Abort it...
                if (modelLoader != null)
                {
                    modelLoader.Abort();
                }

                // destroy GO if exists
                if (null != model)
                {
                    // Skipped when no GameObject was ever assigned, for example when the model is
                    // closed during download.
                    Destroy(wasUsing);
                }
                
                // 內建關閉信號
                CurrentState = State.Closed;

                Debug.Log("[SharedModel][Close][Leave]");
            }

            /// <summary>
            /// Unregisters from sync by ID, closes the model's context menu if it is open, pools
            /// this instance when appropriate, and then destroys the GameObject.
            /// </summary>
            void Destroy(bool wasUsing)
            {
                Debug.Log("[SharedModel][Destroy][Enter]");
                // Unity's bool conversion skips unregistering when the sync manager is missing or
                // already destroyed.
                if (VRMeetingMultiplayerTransformSyncManager.instance)
                {
                    VRMeetingMultiplayerTransformSyncManager.instance.UnregisterObject(ID.ToString());
                }

                // 如果我打開它的 content 的 context menu 則關掉它
                
                if (null != VRMeetingModelContextMenuManager.Instance && true == VRMeetingModelContextMenuManager.Instance.IsContextMenuOpened(model))
                {
                    // The menu is open at this point, so the toggle event closes it.
                    EventBus.TriggerEvent(new ToggleModelContextMenuEvent(model));
                }

                // Pooling happens before DestroyModel, so the pool receives this instance while
                // the GameObject still exists. Polygon-streamed models and models that never
                // reached Using are not pooled.
                if (wasUsing && !metadata.IsPolygonStreaming) // if the model was handed long to be use 
                {
                    instance.ModelPooling.SaveInPool(this);
                }

                DestroyModel();
                model = null;
                Debug.Log("[SharedModel][Destroy][Leave]");
            }

            /// <summary>
            /// Also callable on its own to drop the GameObject without unregistering or pooling.
            /// Object.Destroy takes effect at the end of the frame.
            /// </summary>
            internal void DestroyModel()
            {
                if ((model) != null)
                {
                    UnityEngine.Object.Destroy(model);
                    model = null;
                }
            }
            #endregion Methods for Owner and Downloader and Visitor
        } // SharedModel
    } // ModelViewingDevice
} // VRMeeting.Menu
