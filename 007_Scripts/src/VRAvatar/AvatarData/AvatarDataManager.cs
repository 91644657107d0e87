using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using VRAvatar.AvatarCreator;
using System.Threading.Tasks;
using VRAvatar.Networking;
using VRMeeting.Data;

namespace VRAvatar.AvatarData
{
    public class AvatarDataManager : MonoBehaviour
    {
        private static readonly string TAG = typeof(AvatarDataManager).FullName;
        private Dictionary<long, VRAvatarBinaryData> avatarBinaryCache = new Dictionary<long, VRAvatarBinaryData>();
        private Dictionary<long, DownloadData> downloadDataCache = new Dictionary<long, DownloadData>();
        private Dictionary<long, DownloadData> downloadVRMCache = new Dictionary<long, DownloadData>();
        private IDownloadService downloadService;
        private IServerAvatarService serverAvatarService;
        private AvatarProfile selfAvatarProfile = new AvatarProfile();
        private VRAvatarData.AvatarDataStatus selfAvatarProfileStatus;

        public enum RequestStatus
        {
            Success = 0,
            NoData = 1,
            Timeout = 2,
            GeneralError = 3,

            /// <summary>
            /// SUCCESS and Empty are other names for Success and NoData with the same values. They
            /// cannot both be case labels in one switch, and ToString may return either name.
            /// </summary>
            SUCCESS = Success,
            Empty = NoData,
        }

        /// <summary>
        /// This holds the state for one avatar id while its download runs. The callbacks are
        /// multicast delegates that hold every caller waiting for the same download.
        /// </summary>
        private class DownloadData
        {
            public int timeoutSec;
            public int binaryDataDownloadRetryNum;
            public Action<byte[]> onDownloadBinaryDataSucceededCallback;
            public Action<String> onDownloadBinaryDataFailedCallback;
        }

        /// <summary>
        /// Init [AvatarDataManager] instance.
        /// </summary>
        /// <param name="serverAvatarService">Interface to upload / fetch / delete avtar data to server.</param>
        /// <param name="downloadService">Interface to use HTTP GET method to download file from url.</param>
        public void Init(IServerAvatarService serverAvatarService, IDownloadService downloadService)
        {
            this.serverAvatarService = serverAvatarService;
            this.downloadService = downloadService;
        }

        /// <summary>
        /// Avatar profile object which contains self avatar data list, current avatar data.
        /// </summary>
        public AvatarProfile AvatarProfile { get => selfAvatarProfile; }

        /// <summary>
        /// The <see cref="VRAvatarData">VRAvatarData</see> of target avatar(currenty avatar).
        /// Avatar SDK will auto generate VRM file from <see cref="VRAvatarData">VRAvatarData</see> and show the VRM avatar on the screen.
        /// </summary>
        public VRAvatarData CurrentAvatarData
        {
            get
            {
                if (selfAvatarProfile == null)
                {
                    Debug.LogError("[AvatarDataManager::CurrentAvatarData] selfAvatarProfile is null. Thus there is no CurrentAvatarData.");
                    return null;
                }

                return selfAvatarProfile.CurrentAvatarData;
            }
            set
            {
                selfAvatarProfile.CurrentAvatarData = value;
            }

        }

        /// <summary>
        /// Update input avatarData with server DTO.
        /// </summary>
        /// <param name="avatarData">Current avatar data.</param>
        /// <param name="serverAvatarDataDataString">Avatar Json data object in string.</param>
        /// <returns>Updated avatar.</returns>
        private VRAvatarData UpdateAvatarDataByServerAvatarData(VRAvatarData avatarData, String serverAvatarDataDataString)
        {
            ServerAvatarData serverAvatarData = JsonConvert.DeserializeObject<ServerAvatarData>(serverAvatarDataDataString);
            return UpdateAvatarDataByServerAvatarData(avatarData, serverAvatarData);
        }

        /// <summary>
        /// Update input avatarData with server DTO.
        /// </summary>
        /// <param name="avatarData">Current avatar data.</param>
        /// <param name="serverAvatarData">Avatar Json data object.</param>
        /// <returns>Updated avatar.</returns>
        private VRAvatarData UpdateAvatarDataByServerAvatarData(VRAvatarData avatarData, ServerAvatarData serverAvatarData)
        {
            avatarData.UpdateData(serverAvatarData.id,
                            serverAvatarData.binaryDataUrl,
                            serverAvatarData.vrmBinaryDataUrl,
                            serverAvatarData.dataType,
                            serverAvatarData.data,
                            serverAvatarData.updateTime,
                            serverAvatarData.metadata,
                            serverAvatarData.isEncrypted);
            return avatarData;
        }

        /// <summary>
        /// A new helper is made on every call. Any type not listed gives null, which callers treat
        /// as unsupported.
        /// </summary>
        private AvatarBinaryDataHelper GetBinaryDataHelper(VRAvatarData avatarData)
        {
            switch (avatarData.DataType)
            {
                case AvatarType.HandMadeAvatarHead:
                case AvatarType.HandMadeAvatarFullBody:
                    return new HandMadeAvatarBinaryDataHelper(avatarData);
                case AvatarType.Unknown:
                case AvatarType.Stylized:
                case AvatarType.Realistic:
                case AvatarType.Vrm:
                case AvatarType.NftVrm:
                case AvatarType.CartoonFullBodyVrm:
                case AvatarType.Realistic2Vrm:
                case AvatarType.Cartoon2Vrm:
                    return new VrmAvatarBinaryDataHelper(avatarData);
            }
            return null;
        }

        /// <summary>
        /// Clear all local avatar data. Clear the directory of avatar.
        /// </summary>
        public void ClearLocalBinaryData()
        {
            Debug.Log("[AvatarDataManager::ClearLocalBinaryData] ClearLocalBinaryData start");
            string rootPath = Application.persistentDataPath;
            if (!Directory.Exists(rootPath))
            {
                return;
            }
            else
            {
                // Delete avatar specific local folder.
                rootPath = Path.Combine(rootPath, "avatars");
                if (!Directory.Exists(rootPath))
                {
                    return;
                }
                else
                {
                    // Every per-avatar folder is deleted with its contents. Files directly in
                    // avatars, and the avatars folder itself, are kept.
                    string[] directories = Directory.GetDirectories(rootPath);
                    foreach (string directory in directories)
                    {
                        Directory.Delete(directory, true);
                    }
                }
            }
            Debug.Log("[AvatarDataManager::ClearLocalBinaryData] ClearLocalBinaryData end");
        }

        /// <summary>
        /// Download avatar snapshot by avatar id from server.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="id">Id of avatar</param>
        /// <param name="onDownloadAvatarSnapshotSucceededCallback">Callback to catch the result of download avatar snapshot is succeed.</param>
        /// <param name="onDownloadAvatarSnapshotFailedCallback">Callback to catch the result of download avatar snapshot is failed.</param>
        public void DownloadAvatarSnapshot(string accessToken, long id, Action<Texture2D> onDownloadAvatarSnapshotSucceededCallback, Action<string> onDownloadAvatarSnapshotFailedCallback)
        {
            serverAvatarService.DownloadAvatarSnapshot(accessToken, id, onDownloadAvatarSnapshotSucceededCallback, onDownloadAvatarSnapshotFailedCallback);
        }

        /// <summary>
        /// Download avatar head icon by avatar id from server.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="id">Id of avatar.</param>
        /// <param name="onDownloadAvatarSnapshotSucceededCallback">Callback to catch the result of download avatar snapshot is succeed.</param>
        /// <param name="onDownloadAvatarSnapshotFailedCallback">Callback to catch the result of download avatar snapshot is failed.</param>
        public void DownloadAvatarHeadIcon(string accessToken, long id, Action<Texture2D> onDownloadAvatarSnapshotSucceededCallback, Action<string> onDownloadAvatarSnapshotFailedCallback)
        {
            serverAvatarService.DownloadAvatarHeadIcon(accessToken, id, onDownloadAvatarSnapshotSucceededCallback, onDownloadAvatarSnapshotFailedCallback);
        }

        /// <summary>
        /// Download avatar Json / Binary data by avatar id.
        /// Prepare VRAvatarData with data from server. Call EnsureAvatarDataReady to get avatar Binary data. Set as current avatar.
        /// 
        /// This function only download <see cref="VRAvatarData">VRAvatarData</see>. 
        /// If set <paramref name="isDownloadBinaryData"/> to false, it does not download relative avatar binary data.
        /// Caller should do something like following steps:
        /// 1. Check <see cref="VRAvatarData">VRAvatarData</see> if there is relative binary data. Find by <see cref="VRAvatarData.BinaryDataStatus">BinaryDataStatus</see>. 
        /// 2. If the <see cref="VRAvatarData">VRAvatarData</see> has not downloaded the binary data, 
        /// please call <see cref="EnsureAvatarDataReady">EnsureAvatarDataReady</see> to check binary data of this avatar from server and download it.
        /// 3. Call <see cref="SetAsCurrentAvatarData(long)">SetAsCurrentAvatarData</see> to set as current avatar.
        /// </summary>
        /// <param name="accessToken">Client credential</param>
        /// <param name="id"> Id of avatar.</param>
        /// <param name="downloadCallback">Callback to catch the result of download avatar data.</param>
        /// <param name="isDownloadBinaryData">True to also download avatar Binary data.</param>
        public void DownloadAvatarData(string accessToken, long id, Action<RequestStatus, VRAvatarData, String> downloadCallback, bool isDownloadBinaryData)
        {
            Debug.Log("[AvatarDataManager::DownloadAvatarData] Download avatar Json / Binary data for id: " + id);

            serverAvatarService.GetAvatarData(accessToken, id, (dataString) =>
            {
                Debug.Log("[AvatarDataManager::DownloadAvatarData] Downloaded avatar Json / Binary data for id: " + id + " succeed: " + dataString);
                ServerAvatarData serverAvatarData = JsonConvert.DeserializeObject<ServerAvatarData>(dataString);
                // A new object is built on every call. It is neither added to the profile list nor
                // made current here.
                VRAvatarData avatarData = new VRAvatarData(serverAvatarData);
                Debug.Log($"[AvatarDataManager::DownloadAvatarData] avatarData.DataType: {avatarData.DataType}");
                // This is the same type list as in EnsureAvatarDataReady, so keep both in step.
                // Here the URL only decides whether a download is attempted at all.
                string BinaryDataUrl = avatarData.DataType == AvatarType.Vrm ||
                                      avatarData.DataType == AvatarType.CartoonFullBodyVrm ||
                                      avatarData.DataType == AvatarType.NftVrm ||
                                      avatarData.DataType == AvatarType.Realistic2Vrm ||
                                      avatarData.DataType == AvatarType.Realistic ||
                                      avatarData.DataType == AvatarType.Unknown ||
                                      avatarData.DataType == AvatarType.Cartoon2Vrm
                                      ? avatarData.VrmBinaryDataUrl
                                      : avatarData.BinaryDataUrl;
                if (isDownloadBinaryData && !string.IsNullOrEmpty(BinaryDataUrl))
                {
                    Debug.Log("[AvatarDataManager::DownloadAvatarData] To download binary data.");
                    EnsureAvatarDataReady(avatarData, (requestCode, msg) =>
                    {
                        // Only the status is forwarded. The message from EnsureAvatarDataReady is
                        // dropped, and the string passed on is always empty.
                        downloadCallback?.Invoke(requestCode, avatarData, "");
                    });
                }
                else
                {
                    Debug.Log("[AvatarDataManager::DownloadAvatarData] Not to download binary data, directly invoke callback.");
                    downloadCallback?.Invoke(RequestStatus.Success, avatarData, "");
                }
            }, (errorMsg) =>
            {
                // On failure the avatar data passed back is null.
                downloadCallback?.Invoke(RequestStatus.GeneralError, null, errorMsg);
            });
        }

        /// <summary>
        /// Upload current avatar data to server. Including Json data, preview image, binary data.
        /// Call <see cref="UpdateAvatarPlaygroundEnvironment">UpdateAvatarPlaygroundEnvironment</see> to update the entire environment.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="onUploadAvatarDataSucceededCallback">Callback to catch the result of upload avatar data is succeed.</param>
        /// <param name="onUploadAvatarDataFailedCallback">Callback to catch the result of upload avatar data is failed.</param>
        public void UploadCurrentAvatarData(string accessToken, Action onUploadAvatarDataSucceededCallback, Action<string> onUploadAvatarDataFailedCallback)
        {
            Debug.Log($"[AvatarDataManager::UploadAvatarData]");
            if (CurrentAvatarData == null)
            {
                Debug.LogError($"[AvatarDataManager::UploadCurrentAvatarData] CurrentAvatarData is null. Ignore.");
                return;
            }

            // The avatar is captured before the request, so the response updates this object even
            // if CurrentAvatarData changes meanwhile.
            VRAvatarData uploadingAvatarData = CurrentAvatarData;
            serverAvatarService.UpdateAvatarCustomData(accessToken, uploadingAvatarData, (dataString) =>
            {
                Debug.Log("[AvatarDataManager::UploadAvatarData::OnSuccess] " + dataString);
                ServerAvatarData serverAvatarData = JsonConvert.DeserializeObject<ServerAvatarData>(dataString);
                // The id and update time come from the server, so a new avatar gets its id only
                // here.
                uploadingAvatarData.Id = serverAvatarData.id;
                uploadingAvatarData.UpdateTime = serverAvatarData.updateTime;

                // Update self avatar data list.
                List<VRAvatarData> avatarDataList = selfAvatarProfile.AvatarDataList;
                if (avatarDataList == null)
                {
                    // The list holds copies, so later edits to the current avatar do not change
                    // the list entry.
                    VRAvatarData newAvatarData = new VRAvatarData(uploadingAvatarData);
                    selfAvatarProfile.AvatarDataList = new List<VRAvatarData>();
                    selfAvatarProfile.AvatarDataList.Add(newAvatarData);
                }
                else
                {
                    bool isNewData = true;
                    for (int i = 0; i < avatarDataList.Count; ++i)
                    {
                        VRAvatarData avatarData = avatarDataList[i];
                        // Entries without an id never match. Only the first entry with the same id
                        // is replaced.
                        if (avatarData != null && avatarData.Id != null && avatarData.Id.Value == uploadingAvatarData.Id.Value)
                        {
                            avatarDataList[i] = new VRAvatarData(uploadingAvatarData);
                            isNewData = false;
                            break;
                        }
                    }

                    // If this is a new AvatarData.
                    if (isNewData)
                    {
                        VRAvatarData newAvatarData = new VRAvatarData(uploadingAvatarData);
                        avatarDataList.Add(newAvatarData);
                    }
                }

                onUploadAvatarDataSucceededCallback?.Invoke();
            }, (dataString) =>
            {
                Debug.LogError("[AvatarDataManager::UploadAvatarData::OnFailed] " + dataString);
                onUploadAvatarDataFailedCallback?.Invoke(dataString);
            });
        }

        /// <summary>
        /// Upload avatar data json to server.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="avatarData">Avatar data.</param>
        /// <param name="onUploadAvatarDataSucceededCallback">Callback to catch the result of upload avatar data is succeed.</param>
        /// <param name="onUploadAvatarDataFailedCallback">Callback to catch the result of upload avatar data is failed.</param>
        public void UploadAvatarCustomData(string accessToken, VRAvatarData avatarData, Action<VRAvatarData> onUploadAvatarDataSucceededCallback, Action<string> onUploadAvatarDataFailedCallback)
        {
            Debug.Log($"[AvatarDataManager::UploadAvatarCustomData]");
            if (avatarData == null)
            {
                Debug.LogError($"[AvatarDataManager::UploadAvatarCustomData] avatarData is null. Ignore.");
                return;
            }

            serverAvatarService.UpdateAvatarCustomData(accessToken, avatarData, (dataString) =>
            {
                Debug.Log("[AvatarDataManager::UploadAvatarCustomData::OnSuccess] " + dataString);
                ServerAvatarData serverAvatarData = JsonConvert.DeserializeObject<ServerAvatarData>(dataString);
                avatarData.Id = serverAvatarData.id;
                avatarData.UpdateTime = serverAvatarData.updateTime;

                // Update self avatar data list.
                bool isNewData = true;

                // Ensure the avatar data list exists before it is searched.
                if (selfAvatarProfile.AvatarDataList == null)
                {
                    selfAvatarProfile.AvatarDataList = new List<VRAvatarData>();
                }
                var list = selfAvatarProfile.AvatarDataList;

                for (int i = 0; i < list.Count; ++i)
                {
                    VRAvatarData avatarDataTemp = list[i];
                    if (avatarDataTemp != null && avatarDataTemp.Id != null && avatarDataTemp.Id.Value == avatarData.Id.Value)
                    {
                        // An existing entry is replaced by the passed object itself, while a new
                        // one is added as a copy. Only in the first case do the list and the
                        // caller share the object.
                        list[i] = avatarData;
                        isNewData = false;
                        break;
                    }
                }

                // If this is a new AvatarData.
                if (isNewData)
                {
                    VRAvatarData newAvatarData = new VRAvatarData(avatarData);
                    list.Add(newAvatarData);
                }

                onUploadAvatarDataSucceededCallback?.Invoke(avatarData);
            }, (dataString) =>
            {
                Debug.LogError("[AvatarDataManager::UploadAvatarCustomData::OnFailed] " + dataString);
                onUploadAvatarDataFailedCallback?.Invoke(dataString);
            });
        }

        /// <summary>
        /// Set an avatar as activated avatar data by specific avatar data.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="avatarData">Specific avatar.</param>
        /// <param name="onSucceededCallback">Callback to catch the result of set as activated avatar is succeed.</param>
        /// <param name="onFailedCallback">Callback to catch the result of set as activated avatar is failed.</param>
        public void SetAsActivateAvatar(string accessToken, VRAvatarData avatarData, Action<VRAvatarData> onSucceededCallback, Action<string> onFailedCallback)
        {
            if (avatarData == null || avatarData.Id == null)
            {
                Debug.LogError($"[AvatarDataManager::SetAsActivateAvatar] Current avatar id is null. Ignore.");
                return;
            }

            Debug.Log($"[AvatarDataManager::SetAsActivateAvatar] Set avatar id as activated:" + avatarData.Id);

            // Only the server is told. The local current avatar is not changed here.
            serverAvatarService.SetCurrentAvatarActivateById(accessToken, avatarData.Id.Value, (dataString) =>
            {
                Debug.Log("[AvatarDataManager::SetAsActivateAvatar::OnSuccess] " + dataString);
                onSucceededCallback?.Invoke(avatarData);
            }, (dataString) =>
            {
                Debug.LogError("[AvatarDataManager::SetAsActivateAvatar::OnFailed] " + dataString);
                onFailedCallback?.Invoke(dataString);
            });
        }

        /// <summary>
        /// Upload current avatar data as activated avatar data.
        /// This function make the current data id is activated avatar id in profile.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="onUploadAvatarDataSucceededCallback">Callback to catch the result of upload avatar data is succeed.</param>
        /// <param name="onUploadAvatarDataFailedCallback">Callback to catch the result of upload avatar data is failed.</param>
        public void UploadCurrentAvatarAsActivated(string accessToken, Action onUploadAvatarDataSucceededCallback, Action<string> onUploadAvatarDataFailedCallback)
        {
            if (CurrentAvatarData == null || CurrentAvatarData.Id == null)
            {
                Debug.LogError($"[AvatarDataManager::UploadCurrentActivatedAvatarId] Current avatar id is null. Ignore.");
                return;
            }

            Debug.Log("[AvatarDataManager::UploadCurrentAvatarAsActivated] Set avatar id as activated:" + CurrentAvatarData.Id.Value);

            // Only the server is told, and CurrentAvatarData stays as it is.
            serverAvatarService.SetCurrentAvatarActivateById(accessToken, CurrentAvatarData.Id.Value, (dataString) =>
            {
                Debug.Log("[AvatarDataManager::UploadCurrentAvatarAsActivated::OnSuccess] " + dataString);
                onUploadAvatarDataSucceededCallback?.Invoke();
            }, (dataString) =>
            {
                Debug.LogError("[AvatarDataManager::UploadCurrentAvatarAsActivated::OnFailed] " + dataString);
                onUploadAvatarDataFailedCallback?.Invoke(dataString);
            });
        }

        /// <summary>
        /// The order matters. First the memory cache with a matching update time, then bytes
        /// already on the avatar, then a known NoData failure, and only then a download. Unknown
        /// and Requesting both go to DownloadBinaryData, which joins a running request.
        /// </summary>
        private void GetOrDownloadAvatarBinaryData(VRAvatarData avatarData, Action<byte[]> onDownloadBinaryDataSucceededCallback, Action<String> onDownloadBinaryDataFailedCallback, int inTimeout = 20)
        {
            // Get binary data from memory cache.
            if (avatarData.Id != null && avatarBinaryCache.ContainsKey(avatarData.Id.Value))
            {
                VRAvatarBinaryData data = avatarBinaryCache[avatarData.Id.Value];
                // A cached entry with a different update time is ignored, so a newer server
                // version is downloaded again.
                if (data != null && data.updateTime == avatarData.UpdateTime)
                {
                    onDownloadBinaryDataSucceededCallback?.Invoke(data.binaryData);
                    return;
                }
            }

            // Return directly if there is already binary data at local.
            if (avatarData.BinaryDataStatus == VRAvatarData.AvatarDataStatus.HasData)
            {
                onDownloadBinaryDataSucceededCallback?.Invoke(avatarData.BinaryData);
            }
            else if (avatarData.BinaryDataStatus == VRAvatarData.AvatarDataStatus.NoData)
            {
                // NoData fails at once without a request. DownloadBinaryData sets NoData when the
                // URL is empty.
                onDownloadBinaryDataFailedCallback?.Invoke("Binary data status: " + avatarData.BinaryDataStatus);
            }
            else
            {
                DownloadBinaryData(avatarData, onDownloadBinaryDataSucceededCallback, onDownloadBinaryDataFailedCallback, inTimeout);
            }
        }

        /// <summary>
        /// Upload snapshot to server. The snapshot will show on VRAvatar Web platform as avatar preview.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="fileName">File name of uploading snapshot data. (include extension e.g., jpg, png) Only for temp to serialize.</param>
        /// <param name="avatarData">The avatar data which need to upload. The avatar data must contains the binary.</param>
        /// <param name="snapshot">Snapshot of avatar.</param>
        /// <param name="onSucceededCallback">Callback to catch the result of upload avatar snapshot is succeed.</param>
        /// <param name="onFailedCallback">Callback to catch the result of upload avatar snapshot is failed.</param>
        public void UploadAvatarSnapshot(string accessToken, string fileName, VRAvatarData avatarData, Texture2D snapshot, Action<VRAvatarData> onSucceededCallback, Action<string> onFailedCallback)
        {
            Debug.Log("[AvatarDataManager::UploadAvatarSnapshot]");
            if (avatarData == null)
            {
                Debug.LogError($"[AvatarDataManager::UploadAvatarSnapshot] avatarData is null. Ignore.");
                return;
            }

            // avatarData.Id must be set, because Id.Value throws InvalidOperationException for a
            // null id.
            serverAvatarService.UpdateAvatarSnapshot(accessToken, avatarData.Id.Value, fileName, snapshot, (dataString) =>
            {
                onSucceededCallback?.Invoke(avatarData);
            }, (dataString) =>
            {
                Debug.LogError("[AvatarDataManager::UploadAvatarSnapshot::OnFailed] " + dataString);
                onFailedCallback?.Invoke(dataString);
            });
        }

        /// <summary>
        /// Upload head icon to server. The head icon will show on VRAvatar Web platform as avatar preview.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="fileName">File name of uploading head icon data. (include extension e.g., jpg, png) Only for temp to serialize.</param>
        /// <param name="avatarData">The avatar data which need to upload. The avatar data must contains the binary.</param>
        /// <param name="snapshot">Head icon of avatar.</param>
        /// <param name="onSucceededCallback">Callback to catch the result of head icon.</param>
        /// <param name="onFailedCallback">Callback to catch the result of upload avatar snapshot is failed.</param>
        public void UploadAvatarHeadIcon(string accessToken, string fileName, VRAvatarData avatarData, Texture2D snapshot, Action<VRAvatarData> onSucceededCallback, Action<string> onFailedCallback)
        {
            Debug.Log("[AvatarDataManager::UploadAvatarHeadIcon]");
            if (avatarData == null)
            {
                Debug.LogError($"[AvatarDataManager::UploadAvatarHeadIcon] avatarData is null. Ignore.");
                return;
            }

            // avatarData.Id must be set here as well.
            serverAvatarService.UpdateAvatarHeadIcon(accessToken, avatarData.Id.Value, fileName, snapshot, (dataString) =>
            {
                onSucceededCallback?.Invoke(avatarData);
            }, (dataString) =>
            {
                Debug.LogError("[AvatarDataManager::UploadAvatarHeadIcon::OnFailed] " + dataString);
                onFailedCallback?.Invoke(dataString);
            });
        }


        /// <summary>
        /// Upload avatar binary data to server.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="fileName">File name of uploading binary data. (include extension e.g., jpg, png) Only for temp to serialize.</param>
        /// <param name="avatarData">Avatar data.</param>
        /// <param name="onSucceededCallback">Callback to catch the result of upload avatar snapshot is succeed.</param>
        /// <param name="onUploadAvatarDataFailedCallback">Callback to catch the result of upload avatar snapshot is failed.</param>
        public void UploadAvatarBinaryData(string accessToken, string fileName, VRAvatarData avatarData, Action<VRAvatarData> onSucceededCallback, Action<string> onUploadAvatarDataFailedCallback)
        {
            Debug.Log("[AvatarDataManager::UploadAvatarBinaryData]");
            if (avatarData == null)
            {
                Debug.LogError($"[AvatarDataManager::UploadAvatarBinaryData] avatarData is null. Ignore.");
                return;
            }

            serverAvatarService.UpdateAvatarBinaryData(accessToken, fileName, avatarData, (dataString) =>
            {
                // Keep the current textureURL
                string textureUrl = avatarData.ModelData.CustomizationData.faceTexture;

                // Update avatar data info by server avatar data.
                avatarData = UpdateAvatarDataByServerAvatarData(avatarData, dataString);

                // Restore the current textureURL
                VRAvatarModelData avatarModelData = avatarData.ModelData.CustomizationData;
                // The customization data is read, changed and assigned back, so the restored face
                // texture reaches ModelData even if CustomizationData hands out a copy.
                avatarModelData.faceTexture = textureUrl;
                avatarData.ModelData.CustomizationData = avatarModelData;

                onSucceededCallback?.Invoke(avatarData);
            }, (dataString) =>
            {
                Debug.LogError("[AvatarDataManager::UploadAvatarBinaryData::OnFailed] " + dataString);
                onUploadAvatarDataFailedCallback?.Invoke(dataString);
            });
        }

        /// <summary>
        /// Download avatar binary data from server, in Asynchronous Method.
        /// </summary>
        /// <param name="avatarData">Avatar data.</param>
        /// <param name="onDownloadBinaryDataSucceededCallback">Callback to catch the result of download avatar snapshot is succeed.</param>
        /// <param name="onDownloadBinaryDataFailedCallback">Callback to catch the result of download avatar snapshot is failed.</param>
        /// <param name="inTimeout">Timeout in seconds.</param>
        /// <param name="retryNum">Retry number of binary data downloading request.</param>
        public void DownloadBinaryData(VRAvatarData avatarData, Action<byte[]> onDownloadBinaryDataSucceededCallback, Action<String> onDownloadBinaryDataFailedCallback, int inTimeout = 20, int retryNum = 5)
        {
            if (string.IsNullOrEmpty(avatarData.BinaryDataUrl))
            {
                Debug.LogError($"[{TAG}::DownloadBinaryData] Binary data url is null or empty.");
                avatarData.BinaryDataStatus = VRAvatarData.AvatarDataStatus.NoData;
                onDownloadBinaryDataFailedCallback?.Invoke("Binary data url is null or empty.");
                return;
            }

            DownloadData data = null;
            // avatarData.Id must be set. All callers waiting on one avatar id share a single
            // DownloadData entry.
            if (downloadDataCache.ContainsKey(avatarData.Id.Value))
            {
                data = downloadDataCache[avatarData.Id.Value];
            }
            else
            {
                data = new DownloadData();
                downloadDataCache[avatarData.Id.Value] = data;
            }

            int timeout = inTimeout;
            // Callbacks are added before the Requesting check, so a caller that arrives while a
            // download runs joins it and is called when it ends, instead of starting a second
            // request.
            data.onDownloadBinaryDataSucceededCallback += onDownloadBinaryDataSucceededCallback;
            data.onDownloadBinaryDataFailedCallback += onDownloadBinaryDataFailedCallback;

            // If status is requesting, do not start duplicate request.
            if (avatarData.BinaryDataStatus == VRAvatarData.AvatarDataStatus.Requesting)
            {
                return;
            }

            // Only the first caller gets here. Its retry count and timeout apply to the whole
            // request, and the values passed by later callers are ignored.
            avatarData.BinaryDataStatus = VRAvatarData.AvatarDataStatus.Requesting;
            data.binaryDataDownloadRetryNum = retryNum;
            data.timeoutSec = timeout;
            // Inside these callbacks, data is the downloaded byte array, not the DownloadData
            // entry above.
            this.downloadService.DownloadFromUrl(avatarData.BinaryDataUrl, (data, inLandingPath) =>
            {
                OnDownloadBinaryDataSucceeded(avatarData, data, inLandingPath);
            },
            (errorString) =>
            {
                OnDownloadBinaryDataFailed(avatarData, errorString);
            }, timeout);
        }

        /// <summary>
        /// Get avatar binary data from server success callback.
        /// </summary>
        /// <param name="avatarData">Avatar data.</param>
        /// <param name="data">Avatar binary data.</param>
        /// <param name="inLandingPath">Local binary data path.</param>
        private void OnDownloadBinaryDataSucceeded(VRAvatarData avatarData, byte[] data, string inLandingPath)
        {
            // The status is HasData before the callbacks run, so a callback that asks
            // GetOrDownloadAvatarBinaryData again gets these bytes without a new request.
            avatarData.BinaryData = data;
            avatarData.BinaryDataStatus = VRAvatarData.AvatarDataStatus.HasData;

            // Update memory cache of avatar binary data.
            if (avatarData.Id != null)
            {
                // The update time is stored with the bytes. GetOrDownloadAvatarBinaryData serves
                // them only while the avatar's UpdateTime still equals it.
                avatarBinaryCache[avatarData.Id.Value] = new VRAvatarBinaryData(avatarData.UpdateTime, avatarData.BinaryData);
            }

            DownloadData requestData = null;
            // The entry is removed after its callbacks run, so the next download for this id
            // starts with a fresh entry and no stale callbacks.
            if (downloadDataCache.TryGetValue(avatarData.Id.Value, out requestData) && requestData != null)
            {
                if (requestData.onDownloadBinaryDataSucceededCallback != null)
                {
                    requestData.onDownloadBinaryDataSucceededCallback.Invoke(data);

                    downloadDataCache.Remove(avatarData.Id.Value);
                }
            }
            else
            {
                Debug.LogError($"[{TAG}::OnDownloadBinaryDataSucceeded] " +
                    $"Avatar data not found in download cache." +
                    $"Maybe it had been deleted. Avatar id {avatarData.Id.Value}");
                return;
            }
        }

        /// <summary>
        /// Get avatar binary data from server fail callback.
        /// </summary>
        /// <param name="avatarData">Avatar data.</param>
        /// <param name="errorString">Error string.</param>
        private void OnDownloadBinaryDataFailed(VRAvatarData avatarData, string errorString)
        {
            // The entry is created in DownloadBinaryData before the first request. It is removed
            // only after a finished request has run its callbacks.
            DownloadData data = downloadDataCache[avatarData.Id.Value];
            // With the default retryNum of 5 the URL is requested at most 6 times, each with the
            // timeout stored by the first call. The count is decremented before each retry.
            if (data.binaryDataDownloadRetryNum > 0)
            {
                Debug.LogError($"[{TAG}::OnDownloadBinaryDataFailed] Downloading binary data failed. Error: {errorString} " +
                    $"ID: {avatarData.Id.Value} Try to download it again. Remain retry count: {data.binaryDataDownloadRetryNum}");

                data.binaryDataDownloadRetryNum--;
                this.downloadService.DownloadFromUrl(avatarData.BinaryDataUrl, (data, inLandingPath) =>
                {
                    OnDownloadBinaryDataSucceeded(avatarData, data, inLandingPath);
                }, (error) =>
                {
                    OnDownloadBinaryDataFailed(avatarData, error);
                }, data.timeoutSec);

                return;
            }

            Debug.LogError($"[{TAG}::OnDownloadBinaryDataFailed] Downloading binary data failed. Error: {errorString} ID: {avatarData.Id.Value}");
            // The status becomes Unknown, not NoData, so a later call tries the download again.
            // NoData would make GetOrDownloadAvatarBinaryData fail at once without a request.
            avatarData.BinaryDataStatus = VRAvatarData.AvatarDataStatus.Unknown;

            if (data.onDownloadBinaryDataFailedCallback != null)
            {
                data.onDownloadBinaryDataFailedCallback.Invoke(errorString);
                downloadDataCache.Remove(avatarData.Id.Value);
            }
        }

#region VRM
        private void OnDownloadVRMBinaryDataSucceeded(VRAvatarData avatarData, byte[] data, string inLandingPath)
        {
            // The helper stores the bytes on avatarData. Its status and message are not passed on,
            // and waiting callers get the bytes as they are.
            GetBinaryDataHelper(avatarData).OnDownloadAvatarVRMBinaryDataSuccess(data, (status, msg) =>
            {
                // Resetting to Unknown keeps the Requesting check in DownloadVRMBinaryData from
                // swallowing a later download of the same avatar.
                avatarData.VRMBinaryDataStatus = VRAvatarData.AvatarDataStatus.Unknown;
                // This needs the entry created in DownloadVRMBinaryData. The entry is removed
                // after its callbacks run.
                DownloadData requestData = downloadVRMCache[avatarData.Id.Value];
                requestData.onDownloadBinaryDataSucceededCallback?.Invoke(data);
                downloadVRMCache.Remove(avatarData.Id.Value);
            });
        }

        private void OnDownloadVRMBinaryDataFailed(VRAvatarData avatarData, string errorString)
        {
            // Retries follow the ordinary binary path: up to retryNum more requests with the
            // stored timeout. Each one repeats the IV header read and the decryption.
            DownloadData data = downloadVRMCache[avatarData.Id.Value];
            if (data.binaryDataDownloadRetryNum > 0)
            {
                Debug.LogError($"[{TAG}::OnDownloadVRMBinaryDataFailed] Downloading VRM binary data failed. Error: {errorString} " +
                    $"ID: {avatarData.Id.Value} Try to download it again. Remain retry count: {data.binaryDataDownloadRetryNum}");

                data.binaryDataDownloadRetryNum--;
                this.downloadService.DownloadFromUrl(avatarData.VrmBinaryDataUrl, (data, inLandingPath) =>
                {
                    // Encrypted content is decrypted with StrIv, which the header callback passed
                    // to DownloadFromUrl sets from the response.
                    if (avatarData.IsEncrypted)
                    {
                        AvatarEncryptUtility.AsyncDecryptBinaryData(data, avatarData.StrIv, (decryptData) =>
                        {
                            OnDownloadVRMBinaryDataSucceeded(avatarData, decryptData, inLandingPath);
                        });
                    }
                    else
                    {
                        OnDownloadVRMBinaryDataSucceeded(avatarData, data, inLandingPath);
                    }
                }, (error) =>
                {
                    OnDownloadVRMBinaryDataFailed(avatarData, error);
                }, data.timeoutSec, (responseObj) =>
                {
                    Dictionary<string, string> headers = responseObj as Dictionary<string, string>;
                    if (headers != null && headers.ContainsKey(AvatarEncryptUtility.ResponseHeader))
                    {
                        avatarData.StrIv = headers[AvatarEncryptUtility.ResponseHeader];
                    }
                });

                return;
            }

            Debug.LogError($"[{TAG}::OnDownloadVRMBinaryDataFailed] Downloading VRM binary data failed. Error: {errorString} ID: {avatarData.Id.Value}");
            // Unknown lets a later call start the VRM download again.
            avatarData.VRMBinaryDataStatus = VRAvatarData.AvatarDataStatus.Unknown;

            if (data.onDownloadBinaryDataFailedCallback != null)
            {
                data.onDownloadBinaryDataFailedCallback.Invoke(errorString);
                downloadVRMCache.Remove(avatarData.Id.Value);
            }
        }
        #region API

        /// <summary>
        /// Upload vrm to server.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="fileName">File name of uploading vrm file. (include extension e.g., vrm) Only for temp to serialize.</param>
        /// <param name="avatarData">Avatar data.</param>
        /// <param name="vrmBinary">Vrm binary data.</param>
        /// <param name="onSucceededCallback">The callback will be invoked when the server do success to update this avatar data.</param>
        /// <param name="onUploadAvatarDataFailedCallback">Callback to catch the result of upload avatar data is failed.</param>
        public void UploadAvatarVRMData(string accessToken, string fileName, VRAvatarData avatarData, byte[] vrmBinary, Action<VRAvatarData> onSucceededCallback, Action<string> onUploadAvatarDataFailedCallback)
        {
            Debug.Log("[AvatarDataManager::UploadAvatarVRMData]");
            if (avatarData == null)
            {
                Debug.LogError($"[AvatarDataManager::UploadAvatarVRMData] avatarData is null. Ignore.");
                return;
            }

            // avatarData.Id must be set. The server response replaces the avatar's fields,
            // including the VRM URL.
            serverAvatarService.UpdateAvatarVRMData(accessToken, avatarData.Id.Value, fileName, vrmBinary, (dataString) =>
            {
                Debug.Log("[AvatarDataManager::UploadAvatarVRMData::OnSuccess]");

                // Update avatar data info by server avatar data, because VRMBinaryDataUrl has changed.
                avatarData = UpdateAvatarDataByServerAvatarData(avatarData, dataString);
                onSucceededCallback?.Invoke(avatarData);
            }, (dataString) =>
            {
                Debug.LogError("[AvatarDataManager::UploadAvatarVRMData::OnFailed] " + dataString);
                onUploadAvatarDataFailedCallback?.Invoke(dataString);
            });
        }

        /// <summary>
        /// Check If this avatar data has vrm binary data.
        /// </summary>
        /// <param name="avatarData">The avatar data which need to be checked if it already has the VRM binary data or not.</param>
        /// <returns>True if the VRM binary data exist.</returns>
        public bool HasVRMBinaryData(VRAvatarData avatarData)
        {
            AvatarBinaryDataHelper avatarBinaryDataHelper = GetBinaryDataHelper(avatarData);
            // Types without a helper report false.
            return avatarBinaryDataHelper != null ? avatarBinaryDataHelper.HasVRMData() : false;
        }

        /// <summary>
        /// Download avatar vrm data from server, in Asynchronous Method.
        /// </summary>
        /// <param name="avatarData">Avatar data.</param>
        /// <param name="onSucceededCallback">Callback to catch the result of download vrm file is succeed.</param>
        /// <param name="onFailedCallback">Callback to catch the result of download vrm file is failed.</param>
        /// <param name="inTimeout">Timeout in seconds.</param>
        /// <param name="retryNum">Retry number of vrm binary data downloading request.</param>
        public void DownloadVRMBinaryData(VRAvatarData avatarData, Action<byte[]> onSucceededCallback, Action<String> onFailedCallback, int inTimeout = 60, int retryNum = 5)
        {
            // An empty URL marks the VRM as NoData and fails before the caller is added to any
            // pending entry.
            if (string.IsNullOrEmpty(avatarData.VrmBinaryDataUrl))
            {
                Debug.LogError($"[{TAG}::DownloadVRMBinaryData] VRM Binary data url is null or empty.");
                avatarData.VRMBinaryDataStatus = VRAvatarData.AvatarDataStatus.NoData;
                onFailedCallback?.Invoke("VRM Binary data url is null or empty.");
                return;
            }

            DownloadData data = null;
            // avatarData.Id must be set. As in DownloadBinaryData, one pending entry per avatar id
            // collects every waiting caller.
            if (downloadVRMCache.ContainsKey(avatarData.Id.Value))
            {
                data = downloadVRMCache[avatarData.Id.Value];
            }
            else
            {
                data = new DownloadData();
                downloadVRMCache[avatarData.Id.Value] = data;
            }

            int timeout = inTimeout;
            // These are added before the Requesting check, so a caller that arrives mid-download
            // joins it.
            data.onDownloadBinaryDataSucceededCallback += onSucceededCallback;
            data.onDownloadBinaryDataFailedCallback += onFailedCallback;

            // If status is requesting, do not start duplicate request.
            if (avatarData.VRMBinaryDataStatus == VRAvatarData.AvatarDataStatus.Requesting)
            {
                return;
            }

            avatarData.VRMBinaryDataStatus = VRAvatarData.AvatarDataStatus.Requesting;
            data.binaryDataDownloadRetryNum = retryNum;
            // The retry count and timeout come from the call that starts the request. The defaults
            // are 5 retries and 60 seconds, against 20 seconds for the ordinary binary.
            data.timeoutSec = timeout;
            this.downloadService.DownloadFromUrl(avatarData.VrmBinaryDataUrl, (data, inLandingPath) =>
            {
                if (avatarData.IsEncrypted)
                {
                    AvatarEncryptUtility.AsyncDecryptBinaryData(data, avatarData.StrIv, decryptData =>
                    {
                        OnDownloadVRMBinaryDataSucceeded(avatarData, decryptData, inLandingPath);
                    });
                }
                else
                {
                    OnDownloadVRMBinaryDataSucceeded(avatarData, data, inLandingPath);
                }
            },
            (errorString) =>
            {
                OnDownloadVRMBinaryDataFailed(avatarData, errorString);
            }, timeout, (responseObj)=>
            {
                // Headers arrive as a plain object. Anything that is not a string dictionary, or
                // that lacks the IV header, leaves StrIv unchanged.
                Dictionary<string, string> headers = responseObj as Dictionary<string, string>;
                if (headers != null && headers.ContainsKey(AvatarEncryptUtility.ResponseHeader))
                {
                    avatarData.StrIv = headers[AvatarEncryptUtility.ResponseHeader];
                }
            });
        }
#endregion
#endregion

        /// <summary>
        /// Get avatar data list from server.
        /// </summary>
        /// <param name="accessToken">Client credential.</param>
        /// <param name="callback">Callback to catch the result of avatar data parse.</param>
        /// <param name="includeEncryptedAvatar">Check if get encrypted avatar or not.</param>
        public void GetAvatarList(string accessToken, Action<RequestStatus, string> callback = null, bool includeEncryptedAvatar = false, bool includeGlbAvatar = false)
        {
            serverAvatarService.GetAvatarList(accessToken, (dataString) =>
            {
                OnGetAvatarListSuccess(dataString, callback);
            }, (msg) =>
            {
                OnGetAvatarListFailed(msg, callback);
            }, includeEncryptedAvatar, includeGlbAvatar);
        }

        /// <summary>
        /// Get avatar data list callback.
        /// </summary>
        /// <param name="dataString">Avatar list string.</param>
        /// <param name="callback">Callback to catch the result of avatar data parse.</param>
        private async void OnGetAvatarListSuccess(string dataString, Action<RequestStatus, string> callback = null)
        {
            Debug.Log($"[{TAG}::OnGetAvatarListSucceeded] Avatar list: {dataString}");
            // The profile is replaced before the parse, so until the parse finishes,
            // CurrentAvatarData and AvatarDataList read as null.
            selfAvatarProfile = new AvatarProfile();

            // Parse starts with a Task.Run to allow some coroutines to run. This is to prevent freezing when things get super-intensive.
            var newAvatarListData = await Task.Run(() =>
            {
                // Only the JSON parse runs on a worker thread. The profile is built after the
                // await, which in Unity resumes on the main thread when started from it.
                return JsonConvert.DeserializeObject<ServerAvatarListData>(dataString);
            });

            // After the deserialize, register the new list back to the variable.
            UpdateAvatarProfile(selfAvatarProfile, newAvatarListData);
            // The list stays null when the server returns no avatars, and it can also end up empty
            // when every entry is filtered out. Both cases end as NoData.
            if (selfAvatarProfile.AvatarDataList == null || selfAvatarProfile.AvatarDataList.Count <= 0)
            {
                Debug.LogError($"[{TAG}] Avatar list data is empty.");
                selfAvatarProfileStatus = VRAvatarData.AvatarDataStatus.NoData;
                callback?.Invoke(RequestStatus.NoData, "Avatar list data is null");
            }
            else
            {
                selfAvatarProfileStatus = VRAvatarData.AvatarDataStatus.HasData;
                callback?.Invoke(RequestStatus.Success, "");
            }
        }

        /// <summary>
        /// Get avatar data list fail callback.
        /// </summary>
        /// <param name="data">Avatar list string.</param>
        /// <param name="callback">Callback to catch the result of avatar data parse.</param>
        private void OnGetAvatarListFailed(string data, Action<RequestStatus, string> callback = null)
        {
            callback?.Invoke(RequestStatus.GeneralError, data);
        }

        /// <summary>
        /// Update profile after get avatar list.
        /// </summary>
        /// <param name="profile">Avatar profile object.</param>
        /// <param name="avatarListData">Server avatar list object.</param>
        private void UpdateAvatarProfile(AvatarProfile profile, ServerAvatarListData avatarListData)
        {
            if (avatarListData == null ||
                avatarListData.Avatars == null ||
                avatarListData.Avatars.Count <= 0)
            {
                // An empty server list returns before AvatarDataList is created, leaving it null
                // and no current avatar chosen.
                return;
            }

            profile.AvatarDataList = new List<VRAvatarData>();
            foreach (ServerAvatarData serverAvatarData in avatarListData.Avatars)
            {
                VRAvatarData vrmAvatarData = new VRAvatarData(serverAvatarData);
                // An entry is skipped when its type has no helper or the helper finds no binary
                // URL. A skipped entry is not in the list and cannot become current.
                AvatarBinaryDataHelper avatarBinaryDataHelper = GetBinaryDataHelper(vrmAvatarData);

                // Make sure all published avatars have a binary data url                
                if (avatarBinaryDataHelper != null && !avatarBinaryDataHelper.CheckBinaryDataUrl())
                {
                    Debug.LogError($"[AvatarDataManager::UpdateAvatarProfile] Invalid avatar data ID:{vrmAvatarData.Id} type:{vrmAvatarData.DataType} BinaryDataStatus:{vrmAvatarData.BinaryDataStatus} VRMBinaryDataStatus:{vrmAvatarData.VRMBinaryDataStatus}.");
                    continue;
                }

                if (avatarBinaryDataHelper == null)
                {
                    Debug.LogError($"[AvatarDataManager::UpdateAvatarProfile] Not support avatar type. ID:{vrmAvatarData.Id} type:{vrmAvatarData.DataType}.");
                    continue;
                }

                profile.AvatarDataList.Add(vrmAvatarData);

                // Set current avatar data.
                if (vrmAvatarData.Id == avatarListData.CurrentAvatarId)
                {
                    // The current avatar is a copy, not the list entry itself.
                    profile.CurrentAvatarData = new VRAvatarData(vrmAvatarData);
                }
            }

            // If there is no avatar set as [current avatar], select the newest one as current avatar.
            if (profile.CurrentAvatarData == null)
            {
                // RefreshCurrentAvatarData works on selfAvatarProfile, which is the profile
                // OnGetAvatarListSuccess passes here.
                RefreshCurrentAvatarData();
            }
        }

        /// <summary>
        /// Set the last updated avatar as current avatar.
        /// </summary>
        public void RefreshCurrentAvatarData()
        {
            // This picks the entry with the largest UpdateTime above zero, and a tie keeps the
            // earlier one: times 5, 9, 9 select the first 9. If no time is above zero, the current
            // avatar is left as it was. AvatarDataList must not be null and must hold no null
            // entries.
            long updateTime = 0;
            VRAvatarData lastUpdatedAvatarData = null;
            for (int i = 0; i < selfAvatarProfile.AvatarDataList.Count; i++)
            {
                if (selfAvatarProfile.AvatarDataList[i].UpdateTime > updateTime)
                {
                    updateTime = selfAvatarProfile.AvatarDataList[i].UpdateTime;
                    lastUpdatedAvatarData = selfAvatarProfile.AvatarDataList[i];
                }
            }

            if (lastUpdatedAvatarData != null)
            {
                selfAvatarProfile.CurrentAvatarData = new VRAvatarData(lastUpdatedAvatarData);
            }
        }

        /// <summary>
        /// Check target avatar data status to prepare avatar data for VRM generate, including Json data, preview image, binary data.
        /// If there is no local binary data, download binary data.
        /// </summary>
        /// <param name="avatarData">Avatar data.</param>
        /// <param name="callback">Callback to catch the result.</param>
        public void EnsureAvatarDataReady(VRAvatarData avatarData, Action<RequestStatus, string> callback = null)
        {
            Debug.Log($"[AvatarDataManager::EnsureAvatarDataReady]");
            // Types without a helper fail with GeneralError before any download.
            var avatarBinaryDataHelper = GetBinaryDataHelper(avatarData);
            if (avatarBinaryDataHelper == null)
            {
                Debug.LogError($"[AvatarDataManager::EnsureAvatarDataReady] Data helper is null. BinaryDataStatus:{avatarData.BinaryDataStatus} VRMBinaryDataStatus:{avatarData.VRMBinaryDataStatus}");
                callback?.Invoke(RequestStatus.GeneralError, "Data helper is null.");
                return;
            }

            if (avatarBinaryDataHelper.NeedDownloadBinary())
            {
                // VRM-type avatars fetch VrmBinaryDataUrl and keep the VRM bytes as BinaryData.
                // This list matches the one in DownloadAvatarData. Stylized has a VRM helper but
                // takes the binary path below.
                if (avatarData.DataType == AvatarType.Realistic
                    || avatarData.DataType == AvatarType.Unknown
                    || avatarData.DataType == AvatarType.Vrm
                    || avatarData.DataType == AvatarType.NftVrm
                    || avatarData.DataType == AvatarType.CartoonFullBodyVrm
                    || avatarData.DataType == AvatarType.Realistic2Vrm
                    || avatarData.DataType == AvatarType.Cartoon2Vrm)
                {
                    Debug.Log("[AvatarDataManager::EnsureAvatarDataReady] Avatar VRM file of ID " + avatarData.Id + " does not exist. Download it from server.");
                    DownloadVRMBinaryData(avatarData, (data) =>
                    {
                        // If the downloaded bytes are empty, the helper ends with NoData, not
                        // Success.
                        avatarBinaryDataHelper.OnDownloadAvatarBinaryDataSuccess(data, callback);
                    }, (msg) => { callback?.Invoke(RequestStatus.GeneralError, msg); });
                }
                else
                {
                    Debug.Log("[AvatarDataManager::EnsureAvatarDataReady] Avatar binary file of ID " + avatarData.Id + " does not exist. Download it from server.");
                    // Hand-made and Stylized avatars check the memory cache first. They use the
                    // helper's timeout, which is 20 seconds unless the helper overrides it.
                    GetOrDownloadAvatarBinaryData(avatarData, (data) =>
                    {
                        avatarBinaryDataHelper.OnDownloadAvatarBinaryDataSuccess(data, callback);
                    }, (msg) => { callback?.Invoke(RequestStatus.GeneralError, msg); }, avatarBinaryDataHelper.GetDownloadTimeout());
                }
            }
            else
            {
                // Note: Unknown type avatars might not have binary data (only icons for instance), so don't throw the error here until completely depreciated support.
                if (avatarData.BinaryData != null)
                {
                    Debug.Log("[AvatarDataManager::EnsureAvatarDataReady] BinaryData exists. Directly generate the VRM.");
                    callback?.Invoke(RequestStatus.Success, "");
                }
                else
                {
                    // Note: Invalid url/data are checked before AvatarDataManager::EnsureAvatarDataReady is called.
                    // This is to prevent adding an avatar to the system that can't be downloaded etc.
                    if (!avatarBinaryDataHelper.CheckBinaryDataUrl())
                    {
                        Debug.LogError($"[AvatarDataManager::EnsureAvatarDataReady] Avatar binary data Url is invalid. BinaryDataStatus:{avatarData.BinaryDataStatus} VRMBinaryDataStatus:{avatarData.VRMBinaryDataStatus}");
                        callback?.Invoke(RequestStatus.GeneralError, " Avatar binary data Url is invalid.");
                    }
                    else
                    {
                        Debug.Log("[AvatarDataManager::EnsureAvatarDataReady] Avatar binary file of ID " + avatarData.Id + " is already at local: " +
                            (avatarData.DataType == AvatarType.Vrm ? "VRM binary file" : "Normal binary file"));
                        callback?.Invoke(RequestStatus.Success, ""); // Note: Unknown types are via this else branch to ensure the callback is called.
                    }
                }
            }
        }

        /// <summary>
        /// Set an avatar data as current avatar data by avatar Id.
        /// The <see cref="CurrentAvatarData">CurrentAvatarData</see> is used by Avatar SDK to generate VRM object and show VRM avatar on the screen.
        /// </summary>
        /// <param name="avatarId">Avatar Id.</param>
        public void SetAsCurrentAvatarData(long avatarId)
        {
            for (int i = 0; i < selfAvatarProfile.AvatarDataList.Count; i++)
            {
                // This stores a copy of the first entry with this id. With no match, the current
                // avatar stays unchanged.
                if (selfAvatarProfile.AvatarDataList[i].Id == avatarId)
                {
                    VRAvatarData avatarData = selfAvatarProfile.AvatarDataList[i];
                    selfAvatarProfile.CurrentAvatarData = new VRAvatarData(avatarData);
                    break;
                }
            }
        }

        /// <summary>
        /// Set an avatar data as current avatar data by avatar data.
        /// The <see cref="CurrentAvatarData">CurrentAvatarData</see> is used by Avatar SDK to generate VRM object and show VRM avatar on the screen.
        /// </summary>
        /// <param name="avatarData">Avatar data.</param>
        public void UpdateCurrentAvatarData(VRAvatarData avatarData)
        {
            // Unlike SetAsCurrentAvatarData, the object is stored as given, not copied.
            selfAvatarProfile.CurrentAvatarData = avatarData;
        }

        /// <summary>
        /// All avatar data list of current user.
        /// </summary>
        public List<VRAvatarData> AvatarDataList
        {
            get
            {
                if (selfAvatarProfile == null)
                {
                    Debug.LogError("[AvatarDataManager::AvatarDataList] selfAvatarProfile is null. Thus there is no AvatarDataList.");
                    return null;
                }

                return selfAvatarProfile.AvatarDataList;
            }
        }

        /// <summary>
        /// Delete a avatar data by specific AvatarData object.
        /// It will delete the avatar data in server and update the AvatarDataList and CurrentAvatarData in local.
        /// </summary>
        /// <param name="accessToken">Client credential</param>
        /// <param name="avatarData">Avatar data.</param>
        /// <param name="onSucceededCallback">Callback to catch the result of delete avatar data is succeed.</param>
        /// <param name="onFailedCallback">Callback to catch the result of delete avatar data is failed.</param>
        public void DeleteAvatar(string accessToken, VRAvatarData avatarData, Action<String> onSucceededCallback = null, Action<String> onFailedCallback = null)
        {
            if (avatarData == null || avatarData.Id == null)
            {
                Debug.LogError("[AvatarDataManager::DeleteAvatar] id is null. Ignore.");
                return;
            }

            var oldId = avatarData.Id.Value;
            // This is read before the request and is -1 when there is no current avatar. A current
            // avatar, if any, must have an id.
            var currentAvatarId = (CurrentAvatarData == null) ? -1 : CurrentAvatarData.Id.Value;

            serverAvatarService.DeleteAvatarById(accessToken, avatarData.Id.Value, (msg) =>
            {
                var avatarDataList = selfAvatarProfile.AvatarDataList;
                for (int i = 0; i < avatarDataList.Count; ++i)
                {
                    VRAvatarData data = avatarDataList[i];
                    if (data != null && data.Id != null && data.Id.Value == oldId)
                    {
                        // Only the first entry with the deleted id is removed.
                        avatarDataList.RemoveAt(i);
                        // The current avatar is cleared only if it was the deleted one when
                        // DeleteAvatar was called.
                        if (currentAvatarId != oldId)
                        {
                            break;
                        }
                        else
                        {
                            this.CurrentAvatarData = null;
                            break;
                        }
                    }
                }

                Debug.Log("[AvatarDataManager::DeleteAvatar::OnSuccess] " + msg);
                onSucceededCallback?.Invoke(msg);
            }, (msg) =>
            {
                Debug.LogError("[AvatarDataManager::DeleteAvatarById::OnFailed] " + msg);
                onFailedCallback?.Invoke(msg);
            });
        }

        /// <summary>
        /// Get AvatarProfile status.
        /// </summary>
        public VRAvatarData.AvatarDataStatus AvatarProfileStatus
        {
            get
            {
                return selfAvatarProfileStatus;
            }
        }

        /// <summary>
        /// Get VRM binary file length(Bytes).
        /// This function is for debug.
        /// </summary>
        /// <param name="avatarData">Avatar data.</param>
        /// <returns>VRM binary file length. Bytes. 0 if no VRM file available.</returns>
        public long GetVrmFileSize(VRAvatarData avatarData)
        {
            if (avatarData == null)
            {
                return 0;
            }

            AvatarBinaryDataHelper avatarBinaryDataHelper = GetBinaryDataHelper(avatarData);
            if (avatarBinaryDataHelper != null)
            {
                return avatarBinaryDataHelper.GetVRMFileSize();
            }

            return 0;
        }

        /// <summary>
        /// Update avatar live set.
        /// </summary>
        /// <param name="accessToken">User access token.</param>
        /// <param name="avatarId">Avatar Id.</param>
        /// <param name="avatarUploadFileData">New upload file data.</param>
        /// <param name="onSucceededCallback">Callback to catch the result of upload avatar data is succeed.</param>
        /// <param name="onFailedCallback">Callback to catch the result of upload avatar data is failed.</param>
        public void UploadAvatarCustomData(string accessToken, long avatarId, AvatarUploadFileData avatarUploadFileData, Action<VRAvatarData> onSucceededCallback, Action<string> onFailedCallback)
        {
            Debug.Log($"[AvatarDataManager::UploadAvatarCustomData]");
            if (avatarUploadFileData == null)
            {
                Debug.LogError($"[AvatarDataManager::UploadAvatarCustomData] upload file data is null. Ignore.");
                onFailedCallback?.Invoke("Upload file data is null");
                return;
            }

            serverAvatarService.UpdateAvatarCustomData(accessToken, avatarId, avatarUploadFileData, (dataString) =>
            {
                Debug.Log("[AvatarDataManager::UploadAvatarCustomData::OnSuccess]");
                ServerAvatarData serverAvatarData = JsonConvert.DeserializeObject<ServerAvatarData>(dataString);
                // The list gets the object built from the server response, and the callback
                // receives that same object.
                VRAvatarData newAvatarData = new VRAvatarData(serverAvatarData);

                // Update self avatar data list.
                bool isNewData = true;

                if (selfAvatarProfile.AvatarDataList == null)
                {
                    selfAvatarProfile.AvatarDataList = new List<VRAvatarData>();
                }
                var list = selfAvatarProfile.AvatarDataList;

                for (int i = 0; i < list.Count; ++i)
                {
                    VRAvatarData avatarDataTemp = list[i];
                    if (avatarDataTemp != null && avatarDataTemp.Id != null && avatarDataTemp.Id.Value == newAvatarData.Id.Value)
                    {
                        list[i] = newAvatarData;
                        isNewData = false;
                        break;
                    }
                }

                // If this is a new AvatarData.
                if (isNewData)
                {
                    list.Add(newAvatarData);
                }

                onSucceededCallback?.Invoke(newAvatarData);
            }, (dataString) =>
            {
                Debug.LogError("[AvatarDataManager::UploadAvatarCustomData::OnFailed] error: " + dataString);
                onFailedCallback?.Invoke(dataString);
            });
        }
    }
}
