/*
 * Resolves an avatar picture for the local user or for other users and hands it to callers through
 * a success callback (texture, gender index, whether it is a built-in picture) or a failure
 * callback. Picture-based avatars and preset avatars resolve to built-in textures set up in the
 * Inspector. Custom avatars resolve to a cached texture or to a network download of avatar data,
 * then of the snapshot image. Concurrent requests for one avatar id share a single helper kept in
 * a table until it finishes, retries or fails. The static setup methods fit a returned texture
 * into a material or a UI Image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRAvatar;
using AvatarCreator = VRAvatar.AvatarCreator;
using VRAvatar.AvatarData;
using CommonComponent;
using VRMeeting.Users;

namespace VRMeeting
{
    public class VRMeetingAvatarSnapshotManager : MonoBehaviour
    {
        /// <summary>
        /// UV centre handed to the material as the head region's horizontal centre.
        /// </summary>
        private const float DefaultSnapshotHeadCenterUV = 0.5f;
        private const float DefaultSnapshotHeadScaleUV = 1f;
        /// <summary>
        /// Upper bound on downloads of a snapshot that comes back too small before the request is
        /// failed.
        /// </summary>
        private const int MaxRetryCount = 3;
        /// <summary>
        /// A downloaded texture whose width or height is at or below this many pixels is discarded
        /// as invalid.
        /// </summary>
        private const int AvatarSnapshotSize = 64;

        /// <summary>
        /// Set by the instance getter or by Awake; the last Awake to run takes over.
        /// </summary>
        private static VRMeetingAvatarSnapshotManager _instance = null;

        /// <summary>
        /// Copied into headSetDeviceIconTable in Awake; each device may appear only once, because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        [SerializeField] private HeadSetDeviceData[] headSetDeviceDatas;        
        /// <summary>
        /// Searched linearly by avatar type and index. Body entries serve picture-based avatars,
        /// and any type serves preset avatars.
        /// </summary>
        [SerializeField] private HandmadeAvatarSnapshotData[] handmadeAvatarSnapshotDatas;
        /// <summary>
        /// Identifies the custom avatar whose snapshot sits on the local user's AvatarInfo. It is
        /// replaced whenever a self download succeeds, and a match on both id and update time lets
        /// later self loads skip the network.
        /// </summary>
        [SerializeField] private SelfCustomAvatarCacheData selfAvatarCacheData;

        private Dictionary<VRHeadSetDevice, Sprite> headSetDeviceIconTable = new Dictionary<VRHeadSetDevice, Sprite>();
        /// <summary>
        /// In-flight requests keyed by avatar id. An entry stays while its download runs or
        /// retries, so a later load for the same id adds its callbacks to that entry instead of
        /// starting another download.
        /// </summary>
        private Dictionary<long, RequestSnapshotHelper> requestDataTable = new Dictionary<long, RequestSnapshotHelper>();

        /// <summary>
        /// Returns the scene's manager, finding it or creating a persistent GameObject for it when
        /// none exists. In the created case the serialized arrays are empty, so that object
        /// resolves no built-in pictures or icons.
        /// </summary>
        public static VRMeetingAvatarSnapshotManager instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType(typeof(VRMeetingAvatarSnapshotManager)) as VRMeetingAvatarSnapshotManager;

                    if (!_instance)
                    {
                        Debug.LogError("There need to be one active VRMeetingAvatarSnapshotManager script on a GameObject in your scene.");

                        var obj = new GameObject("VRMeetingAvatarSnapshotManager");
                        _instance = obj.AddComponent<VRMeetingAvatarSnapshotManager>();

                        DontDestroyOnLoad(obj);
                    }
                }

                return _instance;
            }
        }

        private void Awake()
        {
            _instance = this;
            // Throws if headSetDeviceDatas was never assigned in the Inspector.
            foreach (var headSetDeviceData in headSetDeviceDatas)
            {
                headSetDeviceIconTable.Add(headSetDeviceData.headSetDevice, headSetDeviceData.deviceIcon);
            }
        }

        /// <summary>
        /// Frees the Unity objects held by the user's avatar info, which includes any snapshot
        /// texture stored for that user.
        /// </summary>
        public void UnloadAvatarSnapshot(User user)
        {
            user.AvatarInfo.DestroyUnityAssets();
        }

        /// <summary>
        /// Picks a source in order: a non-negative AvatarIndex gives a built-in body picture,
        /// otherwise a non-empty AvatarId gives the cached texture or a download, otherwise
        /// failedCallback runs at once. The success callback always runs on a later frame.
        /// </summary>
        public void LoadAvatarSnapshot(User user, Action<Texture2D, int, bool> succCallback, Action<string> failedCallback)
        {
            int avatarIndex = user.AvatarInfo.AvatarIndex;
            if (avatarIndex >= 0)
            {
                // Can return null when no Body entry has this index, and DelayLoadDefaultSnapshot
                // then reads fields from that null.
                var snapshotData = GetHandmadeAvatarSnapshotData(AvatarCreator.AvatarType.Body, avatarIndex);
                StartCoroutine(DelayLoadDefaultSnapshot(snapshotData, succCallback));
            }
            else if (!string.IsNullOrEmpty(user.AvatarInfo.AvatarId))
            {
                // AvatarId is stored as a string, but the request table uses numeric keys; a
                // non-numeric id throws here.
                long avatarId = long.Parse(user.AvatarInfo.AvatarId);
                string userId = user.Profile.Id;
                // A texture stored by an earlier successful download for this user is reused
                // without checking whether the avatar changed since.
                if (user.AvatarInfo.AvatarSnapshot != null)
                {
                    Debug.Log("[LoadAvatarSnapshot] From cache data. userId:" + userId + " avatarId:" + avatarId);
                    var snapshot = user.AvatarInfo.AvatarSnapshot;
                    var gender = user.AvatarInfo.CurrentUsedAvatarData.gender;
                    StartCoroutine(DelayLoadCachedSnapshot(snapshot, gender, succCallback));
                }
                else 
                {
                    if (requestDataTable.ContainsKey(avatarId))
                    {
                        Debug.Log("[LoadAvatarSnapshot] Add duplicate request. userId:" + userId + " avatarId:" + avatarId);
                        requestDataTable[avatarId].AddRequester(succCallback, failedCallback);
                    }
                    else
                    {
                        // The other-user helper stores the downloaded texture and gender on that
                        // user when they are online, so the next load takes the cache branch.
                        var requestDataHelper = new RequestOtherUserSnapshotHelper(userId, avatarId, succCallback, failedCallback);
                        requestDataHelper.RequestSnapshot();
                        // Added after RequestSnapshot runs. If the callbacks completed
                        // synchronously, OnRequestDataFinished would not find this id yet and
                        // would log an error, while the entry would stay in the table afterwards.
                        requestDataTable.Add(avatarId, requestDataHelper);
                    }
                }

            }
            else
            {
                var errorMessage = "AvatarIndex or AvatarId is invaild";
                Debug.LogError("[OnGetAvatarSnapshotFailed] " + errorMessage);
                failedCallback(errorMessage);
            }
        }

        /// <summary>
        /// Same flow as the User overload, but it takes the ids directly and never reads a cached
        /// texture, so every custom avatar goes through the request table. A negative avatarId
        /// counts as missing.
        /// </summary>
        public void LoadAvatarSnapshot(string userId, int avatarIndex, long avatarId, Action<Texture2D, int, bool> succCallback, Action<string> failedCallback)
        {
            if (avatarIndex >= 0)
            {
                var snapshotData = GetHandmadeAvatarSnapshotData(AvatarCreator.AvatarType.Body, avatarIndex);
                StartCoroutine(DelayLoadDefaultSnapshot(snapshotData, succCallback));
            }
            else if (avatarId >= 0)
            {
                if (requestDataTable.ContainsKey(avatarId))
                {
                    Debug.Log("[LoadAvatarSnapshot] Add duplicate request. userId:" + userId + " avatarId:" + avatarId);
                    requestDataTable[avatarId].AddRequester(succCallback, failedCallback);
                }
                else
                {
                    var requestDataHelper = new RequestOtherUserSnapshotHelper(userId, avatarId, succCallback, failedCallback);
                    requestDataHelper.RequestSnapshot();
                    requestDataTable.Add(avatarId, requestDataHelper);
                }
            }
            else
            {
                var errorMessage = "AvatarIndex or AvatarId is invaild";
                Debug.LogError("[OnGetAvatarSnapshotFailed] " + errorMessage);
                failedCallback(errorMessage);
            }

        }

        /// <summary>
        /// Loads the local user's picture. A custom avatar uses the cached texture only when the
        /// avatar creator's current data matches the id and update time recorded by the last self
        /// download.
        /// </summary>
        public void LoadSelfAvatarSnapshotFromCache(Action<Texture2D, int, bool> succCallback, Action<string> failedCallback)
        {
            var me = VRMeetingDataManager.instance.UsersData.Me;
            int avatarIndex = me.AvatarInfo.AvatarIndex;
            if (avatarIndex >= 0)
            {
                var snapshotData = GetHandmadeAvatarSnapshotData(AvatarCreator.AvatarType.Body, avatarIndex);
                StartCoroutine(DelayLoadDefaultSnapshot(snapshotData, succCallback));
            }
            else if (!string.IsNullOrEmpty(me.AvatarInfo.AvatarId))
            {
                // The id comes from the avatar creator's current data rather than from
                // AvatarInfo.AvatarId, which only decides that this is a custom avatar.
                var avatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;
                long avatarId = (long)avatarData.Id;
                if (CheckToUseCachedSnapshot(avatarData))
                {
                    Debug.Log("[LoadSelfAvatarSnapshotFromCache] From cache data. avatarId:" + avatarId);
                    var snapshot = me.AvatarInfo.AvatarSnapshot;
                    var gender = avatarData.ModelData.CustomizationData.gender;
                    StartCoroutine(DelayLoadCachedSnapshot(snapshot, gender, succCallback));
                }
                else 
                {
                    if (requestDataTable.ContainsKey(avatarId))
                    {
                        Debug.Log("[LoadSelfAvatarSnapshotFromCache] Add duplicate request. avatarId:" + avatarId);
                        requestDataTable[avatarId].AddRequester(succCallback, failedCallback);
                    }
                    else
                    {
                        // The self helper writes the result back as the local cached snapshot and
                        // records its id and update time.
                        var requestDataHelper = new RequestSelfSnapshotHelper(avatarId, succCallback, failedCallback);
                        requestDataHelper.RequestSnapshot();
                        requestDataTable.Add(avatarId, requestDataHelper);
                    }                    
                }
            }
            else
            {
                var errorMessage = "AvatarIndex or AvatarId is invaild";
                Debug.LogError("[OnGetAvatarSnapshotFailed] " + errorMessage);
                failedCallback(errorMessage);
            }
        }

        /// <summary>
        /// Loads the local user's picture for the given avatar data, ignoring AvatarIndex. On a
        /// cache miss it uses the base helper, whose InvokeCallback does nothing, so the downloaded
        /// texture goes only to the callbacks and the stored cache is left unchanged.
        /// </summary>
        public void LoadSelfAvatarSnapshot(VRAvatarData avatarData, Action<Texture2D, int, bool> succCallback, Action<string> failedCallback)
        {
            long avatarId = (long)avatarData.Id;
            if (CheckToUseCachedSnapshot(avatarData))
            {
                Debug.Log("[LoadSelfAvatarSnapshot] From cache data. avatarId:" + avatarId);
                var snapshot = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshot;
                var gender = avatarData.ModelData.CustomizationData.gender;
                StartCoroutine(DelayLoadCachedSnapshot(snapshot, gender, succCallback));
            }
            else
            {
                RequestSnapshotHelper requestDataHelper;
                if (requestDataTable.ContainsKey(avatarId))
                {
                    Debug.Log("[LoadSelfAvatarSnapshot] Add duplicate request. avatarId:" + avatarId);
                    requestDataHelper = requestDataTable[avatarId];
                    requestDataHelper.AddRequester(succCallback, failedCallback);
                }
                else
                {
                    requestDataHelper = new RequestSnapshotHelper(avatarId, succCallback, failedCallback);
                    requestDataHelper.RequestSnapshot();
                    requestDataTable.Add(avatarId, requestDataHelper);
                }
            }
        }

        /// <summary>
        /// True only when both the avatar id and UpdateTime equal the recorded cache entry. For
        /// example, id 42 with update time 1000 against a record of 42 and 999 forces a new
        /// download.
        /// </summary>
        private bool CheckToUseCachedSnapshot(VRAvatarData avatarData)
        {
            if (avatarData == null || selfAvatarCacheData == null)
                return false;
            
            var avatarId = avatarData.Id;
            return avatarId == selfAvatarCacheData.avatarId && avatarData.UpdateTime == selfAvatarCacheData.updateTime;
        }

        /// <summary>
        /// Called by a helper once it has an outcome. With isRetry set and fewer than MaxRetryCount
        /// attempts used, the entry stays in the table and the download is started again; otherwise
        /// the entry is removed, so the next load for this id starts fresh.
        /// </summary>
        private void OnRequestDataFinished(long requestId, bool isRetry = false)
        {
            if (requestDataTable.ContainsKey(requestId))
            {
                var requestData = requestDataTable[requestId];
                if(isRetry && requestData.RetryCount < MaxRetryCount)
                {
                    Debug.Log("[OnRequestDataFinished] Retry:" + requestId);
                    StartCoroutine(RetryRequestSnapshot(requestData));
                }
                else
                {
                    requestDataTable.Remove(requestId);
                    Debug.Log("[OnRequestDataFinished] " + requestId);
                }
            }
            else
            {
                Debug.LogError("Avatar snapshot request not found!");
            }
        }

        /// <summary>
        /// Waits one frame, then calls RequestSnapshot on the same helper, so callbacks added
        /// during the wait are still served.
        /// </summary>
        private IEnumerator RetryRequestSnapshot(RequestSnapshotHelper requestDataHelper)
        {
            yield return null;
            requestDataHelper.RequestSnapshot();
        }

        /// <summary>
        /// Replaces the local user's stored snapshot and records which avatar and update time it
        /// belongs to. The old texture is destroyed first, so anything still showing it loses its
        /// image.
        /// </summary>
        private void SaveAvatarSnapshot(long avatarId, Texture2D texture, long updateTime)
        {
            Debug.Log("[SaveAvatarSnapshot] avatarId:" + avatarId);
            var me = VRMeetingDataManager.instance.UsersData.Me;
            if (me.AvatarInfo.AvatarSnapshot != null)
            {
                Destroy(me.AvatarInfo.AvatarSnapshot);
            }            

            me.AvatarInfo.AvatarSnapshot = texture;
            // Makes CheckToUseCachedSnapshot succeed for this avatar until its update time
            // changes.
            selfAvatarCacheData = new SelfCustomAvatarCacheData(avatarId, updateTime);
        }

        /// <summary>
        /// Stores a downloaded snapshot on another user and writes the gender into their current
        /// avatar data. When the user is no longer online, nothing is stored, though the caller's
        /// callback still receives the texture.
        /// </summary>
        private void SaveAvatarSnapshot(string userId, Texture2D texture, int gender)
        {
            Debug.Log("[SaveAvatarSnapshot] userId:" + userId);
            var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogWarning("[SaveAvatarSnapshot] User not online! userId:" + userId);
                return;
            }

            if (user.AvatarInfo.AvatarSnapshot != null)
            {
                Destroy(user.AvatarInfo.AvatarSnapshot);
            }

            // Read, set the gender, then assign back through the property so the stored avatar
            // data carries the new gender.
            var modelData = user.AvatarInfo.CurrentUsedAvatarData;
            modelData.gender = gender;
            user.AvatarInfo.CurrentUsedAvatarData = modelData;

            user.AvatarInfo.AvatarSnapshot = texture;
        }


        /// <summary>
        /// Defers the callback one frame so cached results arrive after the load call returns, as
        /// downloaded results do. The final false marks the texture as not built in.
        /// </summary>
        private IEnumerator DelayLoadCachedSnapshot(Texture2D snapshot, int genderIdx, Action<Texture2D, int, bool> succCallback)
        {
            yield return null;
            succCallback?.Invoke(snapshot, genderIdx, false);
        }

        /// <summary>
        /// Deferred like the cached path, but it passes the built-in texture and gender index with
        /// true, marking a built-in picture.
        /// </summary>
        private IEnumerator DelayLoadDefaultSnapshot(HandmadeAvatarSnapshotData snapshotData, Action<Texture2D, int, bool> succCallback)
        {
            yield return null;
            succCallback?.Invoke(snapshotData.snapshotTex, snapshotData.genderIdx, true);
        }

        /// <summary>
        /// Sets shader values that pick the head region out of the snapshot; genderIdx and
        /// isDefaulAvatar are not read. Example: a 256x512 texture gives an aspect of 0.5, so _RoiV
        /// = 1 - 0.25 = 0.75 and _RoiScaleV = 0.5, while U stays centred at 0.5 with scale 1.
        /// </summary>
        public static void SetupAvatarTexture(Texture2D texture, Material material, int genderIdx, bool isDefaulAvatar)
        {
            float textureAspectRatio = texture.width / (float)texture.height;

            material.SetTexture("_TiledTex", texture);
            material.SetFloat("_RoiU", DefaultSnapshotHeadCenterUV);

            float roiV = 1 - textureAspectRatio * 0.5f;
            material.SetFloat("_RoiV", roiV);
            material.SetFloat("_RoiScaleU", DefaultSnapshotHeadScaleUV);
            material.SetFloat("_RoiScaleV", textureAspectRatio);

        }

        /// <summary>
        /// Sizes the Image to the texture's pixel size, centres it on its parent, then scales it so
        /// the texture width fills the rect height, shifted vertically by half the height
        /// difference. Example: a rect height of 100 with a 256x512 texture gives a scale of
        /// 100/256 ≈ 0.39 and a y offset of (256 - 512) × 0.5 × 0.39 = -50.
        /// </summary>
        public static void SetupAvatarTexture(Texture2D texture, Image image, int genderIdx, bool isDefaulAvatar)
        {
            RectTransform rectTransform = image.gameObject.GetComponent<RectTransform>();

            float autoScale = rectTransform.rect.height / texture.width;        // 圖片放大倍率
            float deltaY = (texture.width - texture.height) * 0.5f * autoScale; // y軸偏移量
            Vector2 offSet = new Vector2(0, deltaY);

            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);

            image.sprite = Sprite.Create(texture, rect, pivot);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            // Reads rect.height before this line changes the size, so the scale uses the Image's
            // original layout height.
            rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
            rectTransform.anchoredPosition = offSet;
            rectTransform.localScale = new Vector3(autoScale, autoScale, 1f);   //縮放
        }

        /// <summary>
        /// Returns the first entry matching both type and index, or null when none matches.
        /// </summary>
        public HandmadeAvatarSnapshotData GetHandmadeAvatarSnapshotData(AvatarCreator.AvatarType avatarType, int idx)
        {
            foreach (var handmadeAvatarSnapshotData in handmadeAvatarSnapshotDatas)
            {
                if (handmadeAvatarSnapshotData.avatarType == avatarType && handmadeAvatarSnapshotData.index == idx)
                {
                    return handmadeAvatarSnapshotData;
                }
            }
            return null;
        }

        /// <summary>
        /// Unknown devices fall back to the NotDefined icon, which must then exist in
        /// headSetDeviceDatas or the lookup throws.
        /// </summary>
        public Sprite LoadHeadSetDeviceIcon(VRHeadSetDevice headSetDevice)
        {
            if (!headSetDeviceIconTable.ContainsKey(headSetDevice))
            {
                Debug.LogError("[LoadHeadSetDeviceIcon] Unsupported headSetDevice: " + headSetDevice);
                return headSetDeviceIconTable[VRHeadSetDevice.NotDefined];
            }            

            return headSetDeviceIconTable[headSetDevice];            
        }

#region [Class]
        [Serializable]
        public class HeadSetDeviceData
        {
            public VRHeadSetDevice headSetDevice;
            public Sprite deviceIcon;
        }

        /// <summary>
        /// One built-in avatar picture. Face entries are loaded by file name from Resources, while
        /// Body and Cloth entries use the assigned texture.
        /// </summary>
        [Serializable]
        public class HandmadeAvatarSnapshotData
        {
            public string avatarSnapshotFile;
            public Texture2D snapshotTex;
            public AvatarCreator.AvatarType avatarType;
            public int genderIdx;
            public int index;

            private const string HandmadeHeadSnapshotFilePath = "HandmadeAvatar/Head/";

            /// <summary>
            /// Face pictures load from Resources under HandmadeAvatar/Head/ plus avatarSnapshotFile
            /// and come back null when no asset is found. Other avatar types return null.
            /// </summary>
            public Texture2D GetSnapshot()
            {
                switch (avatarType)
                {
                    case AvatarCreator.AvatarType.Face:
                        return Resources.Load<Texture2D>(HandmadeHeadSnapshotFilePath + avatarSnapshotFile);
                    case AvatarCreator.AvatarType.Body:
                    case AvatarCreator.AvatarType.Cloth:
                        return snapshotTex;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Serialized, so the Inspector can set an initial cache key, and SaveAvatarSnapshot
        /// replaces it at runtime.
        /// </summary>
        [Serializable]
        public class SelfCustomAvatarCacheData
        {
            public long avatarId;
            public long updateTime;

            public SelfCustomAvatarCacheData(long avatarId, long updateTime)
            {
                this.avatarId = avatarId;
                this.updateTime = updateTime;
            }
        }

        /// <summary>
        /// One download of a custom avatar's data and picture, shared by every requester of the
        /// same avatar id. Callbacks from AddRequester are combined into multicast delegates, so
        /// each requester gets the result once.
        /// </summary>
        private class RequestSnapshotHelper
        {
            protected long avatarId;
            private Action<Texture2D, int, bool> succCallback;
            private Action<string> failedCallback;

            /// <summary>
            /// Counts only downloads rejected for being too small; it persists across retries
            /// because the same helper is reused.
            /// </summary>
            private int retryCount = 0;
            public int RetryCount { get { return retryCount; } }

            public RequestSnapshotHelper(long avatarId, Action<Texture2D, int, bool> succCallback, Action<string> failedCallback)
            {
                this.avatarId = avatarId;
                this.succCallback = succCallback;
                this.failedCallback = failedCallback;
            }

            public void AddRequester(Action<Texture2D, int, bool> succCallback, Action<string> failedCallback)
            {
                this.succCallback += succCallback;
                this.failedCallback += failedCallback;
            }

            /// <summary>
            /// Downloads the avatar data first. Success continues to either a built-in picture or a
            /// snapshot download, and any other status goes to the failure path, which ends the
            /// request.
            /// </summary>
            public void RequestSnapshot()
            {
                VRMeetingAvatarCreatorManager.instance.DownloadAvatarData(avatarId, (requestStatus, avatarData, msg) =>
                {
                    if (requestStatus == AvatarDataManager.RequestStatus.SUCCESS)
                    {
                        OnDownloadAvatarDataSucceed(avatarData);
                    }
                    else
                    {
                        OnGetAvatarSnapshotFailed(msg);
                    }
                }, false);
            }

            /// <summary>
            /// Runs before the success callback on a valid download; subclasses use it to store the
            /// texture.
            /// </summary>
            protected virtual void InvokeCallback(Texture2D texture, VRAvatarData avatarData) { }

            /// <summary>
            /// Face avatars and any avatar with a positive preset index use a built-in picture, and
            /// other avatars download their snapshot image. Missing data or ModelData fails the
            /// request.
            /// </summary>
            private void OnDownloadAvatarDataSucceed(VRAvatarData avatarData)
            {
                if (avatarData != null && avatarData.ModelData != null)
                {
                    Debug.Log("[OnDownloadAvatarDataSucceed] avatarId: " + avatarData.Id + " dataType: " + avatarData.DataType);
                    if (avatarData.DataType == AvatarCreator.AvatarType.Face || avatarData.ModelData.CustomizationData.presetIndex > 0)
                    {
                        LoadHandmadeAvatarSnapshot(avatarData);
                    }
                    else
                    {
                        Debug.Log("[OnDownloadAvatarDataSucceed] DownloadAvatarSnapshot avatarId:" + avatarId);
                        VRMeetingAvatarCreatorManager.instance.DownloadAvatarSnapshot(avatarId,
                                (texture) =>
                                {
                                    OnGetAvatarSnapshotSucceed(texture, avatarData);
                                },
                                OnGetAvatarSnapshotFailed
                            );
                    }
                }
                else
                {
                    OnGetAvatarSnapshotFailed("VRAvatarData is null");
                }
            }

            private void LoadHandmadeAvatarSnapshot(VRAvatarData avatarData)
            {
                var avatarType = avatarData.DataType;
                var presetIndex = avatarData.ModelData.CustomizationData.presetIndex;
                Debug.Log("LoadHandmadeAvatarSnapshot avatarType:" + avatarType + " presetIndex:" + presetIndex);
                // Preset indexes start at 1 while built-in entries start at 0, so presetIndex 2
                // looks up the entry with index 1 of the same avatar type.
                var handmadeData = VRMeetingAvatarSnapshotManager.instance.GetHandmadeAvatarSnapshotData(avatarType, presetIndex - 1);
                if (handmadeData != null)
                {
                    var texture = handmadeData.GetSnapshot();
                    if (texture != null)
                    {
                        succCallback?.Invoke(texture, handmadeData.genderIdx, true);
                        VRMeetingAvatarSnapshotManager.instance.OnRequestDataFinished(avatarId);
                    }
                    else
                    {
                        OnGetAvatarSnapshotFailed("Avatar snapshot file not found!");
                    }
                }
                else
                {
                    OnGetAvatarSnapshotFailed("HandmadeAvatarSnapshotData not found! presetIndex:" + presetIndex);
                }
            }

            /// <summary>
            /// A texture with either side at or below 64 pixels is destroyed and counted. The third
            /// rejection fails the request, and the first two ask the manager to retry. A null
            /// texture calls neither callback, and the entry is removed.
            /// </summary>
            private void OnGetAvatarSnapshotSucceed(Texture2D texture, VRAvatarData avatarData)
            {
                bool isRetry = false;

                if (texture != null)
                {
                    Debug.Log("[OnGetAvatarSnapshotSucceed] Download snapshot succeed. avatarId:" + avatarId + " texture width:" + texture.width + " texture height:" + texture.height);
                    if (texture.width <= AvatarSnapshotSize || texture.height <= AvatarSnapshotSize)
                    {
                        Debug.LogError("[RequestSnapshotHelper] Load invalid texture data! retryCount:" + retryCount);
                        Destroy(texture);
                        texture = null;
                        retryCount++;
                        // Trace: rejections one and two set retryCount to 1 and 2 and retry; the
                        // third reaches 3, reports failure and removes the entry.
                        if (retryCount >= MaxRetryCount)
                        {
                            OnGetAvatarSnapshotFailed("Load invalid texture data!");
                            return;
                        }
                        isRetry = true;
                    }
                    else
                    {
                        InvokeCallback(texture, avatarData);

                        var gender = avatarData.ModelData.CustomizationData.gender;
                        // Downloaded snapshots always report false for the built-in flag and take
                        // the gender from the avatar data.
                        succCallback?.Invoke(texture, gender, false);
                    }
                }
                else
                {
                    Debug.Log("[OnGetAvatarSnapshotSucceed] Texture is null.");
                }
                // Runs for valid, null and retried textures alike; only the manager decides
                // between retry and removal.
                VRMeetingAvatarSnapshotManager.instance.OnRequestDataFinished(avatarId, isRetry);
            }

            /// <summary>
            /// Notifies every requester collected so far, then removes the table entry so a later
            /// load tries again.
            /// </summary>
            private void OnGetAvatarSnapshotFailed(string errorMessage)
            {
                Debug.Log("[OnGetAvatarSnapshotFailed] " + errorMessage);
                failedCallback(errorMessage);
                VRMeetingAvatarSnapshotManager.instance.OnRequestDataFinished(avatarId);
            }
        }

        /// <summary>
        /// Used for the local user's avatar: a valid download replaces the cached self snapshot and
        /// records its update time.
        /// </summary>
        private class RequestSelfSnapshotHelper : RequestSnapshotHelper
        {
            public RequestSelfSnapshotHelper(long avatarId, Action<Texture2D, int, bool> succCallback, Action<string> failedCallback) : base (avatarId, succCallback, failedCallback)
            {
            }

            protected override void InvokeCallback(Texture2D texture, VRAvatarData avatarData)
            {
                VRMeetingAvatarSnapshotManager.instance.SaveAvatarSnapshot(avatarId, texture, avatarData.UpdateTime);
            }
        }

        /// <summary>
        /// Used for other users: a valid download is stored on that user, along with the avatar's
        /// gender, when they are online.
        /// </summary>
        private class RequestOtherUserSnapshotHelper : RequestSnapshotHelper
        {
            private string userId;

            public RequestOtherUserSnapshotHelper(string userId, long avatarId, Action<Texture2D, int, bool> succCallback, Action<string> failedCallback) : base (avatarId, succCallback, failedCallback)
            {
                this.userId = userId;
            }

            protected override void InvokeCallback(Texture2D texture, VRAvatarData avatarData)
            {
                var gender = avatarData.ModelData.CustomizationData.gender;
                VRMeetingAvatarSnapshotManager.instance.SaveAvatarSnapshot(userId, texture, gender);
            }
        }
#endregion
    }
}
