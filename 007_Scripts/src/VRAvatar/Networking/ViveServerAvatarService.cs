/*
 * Carries out avatar server operations for a Unity scene. Each call becomes a request object from
 * an AvatarWebRequests factory, which is handed to the assigned WebRequestManager, and that
 * manager reports back through the success and failure callbacks. Awake copies the avatar data
 * base URL from serverUrlSettings into AvatarWebRequests.ServerUrl, so requests built later use
 * it. Most public methods send a single request, and the two downloads rebuild a Texture2D from
 * the received bytes. The AvatarUploadFileData overload of UpdateAvatarCustomData chains four file
 * uploads of three requests each, then submits the collected file keys in one final data update.
 */
using Newtonsoft.Json;
using System;
using VRAvatar.AvatarData;
using UnityEngine;

namespace VRAvatar.Networking
{
    public class ViveServerAvatarService : MonoBehaviour, IServerAvatarService
    {
        private const string TAG = "ViveServerAvatarService";

        /// <summary>
        /// Must be assigned before Awake runs, because Awake reads it. webRequestManager must be
        /// assigned before any request method is called, since each of them dereferences it.
        /// </summary>
        public ServerUrlSettings serverUrlSettings;
        public WebRequestManager webRequestManager;

        private VRAvatarData.AvatarDataStatus selfAvatarProfileStatus;
        public Action<AvatarProfile> onDownloadSelfAvatarProfileSucceededCallbacks;

        private AvatarProfile selfAvatarProfile;

        /// <summary>
        /// Shape of each element in the array the server returns when a file entry is registered.
        /// Json.NET fills the fields by property name, and only key and presignedUrl are read.
        /// </summary>
        private class ServerAvatarFileData
        {
            public string fileType;
            public string key;
            public string presignedUrl;
        }

        /// <summary>
        /// Runs when the component wakes, so requests built after that point pick up the configured
        /// base URL.
        /// </summary>
        void Awake()
        {
            ReloadServerSettings();
        }

        /// <summary>
        /// Writes through the AvatarWebRequests type rather than this instance, so the value is
        /// shared by every request built afterwards. Call it again after changing serverUrlSettings
        /// at runtime.
        /// </summary>
        public void ReloadServerSettings()
        {
            AvatarWebRequests.ServerUrl.accessAvatarDataUrl = serverUrlSettings.AvatarDataApiBase;
        }

        public void GetAvatarList(string accessToken, Action<string> onSuccess, Action<string> onFailed,
            bool includeEncryptedAvatar,
            bool includeGlbAvatar)
        {

            Debug.Log("[" + TAG+ "::GetAvatarList] includeEncryptedAvatar: " + includeEncryptedAvatar + ", includeGlbAvatar: " + includeGlbAvatar);

            // The callbacks are wrapped so that a null onSuccess or onFailed is tolerated. The
            // other request methods below follow the same pattern.
            var requestData = AvatarWebRequests.CreateDataToGetAvatarList(accessToken,
            (result) => { onSuccess?.Invoke(result); }, (result) => { onFailed?.Invoke(result); }, includeEncryptedAvatar, includeGlbAvatar);

            webRequestManager.ExecuteWebRequest(requestData);
        }

        public void GetAvatarData(string accessToken, long avatarId, Action<string> onSuccess, Action<string> onFailed)
        {

            Debug.Log("[" + TAG + "::GetAvatarData] avatarId: " + avatarId);

            var requestData = AvatarWebRequests.CreateDataToGetAvatarData(accessToken, avatarId,
            (result) => { onSuccess?.Invoke(result); }, (result) => { onFailed?.Invoke(result); });

            webRequestManager.ExecuteWebRequest(requestData);
        }

        public void UpdateAvatarCustomData(string accessToken, VRAvatarData avatarData, Action<string> onSuccess, Action<string> onFailed)
        {
            Debug.Log("[" + TAG+ "::UpdateAvatarCustomData]");

            var requestData = AvatarWebRequests.CreateDataToUpdateAvatarCustomData(accessToken, avatarData,
            (result) => { onSuccess?.Invoke(result); }, (result) => { onFailed?.Invoke(result); });

            webRequestManager.ExecuteWebRequest(requestData);
        }

        /// <summary>
        /// This is separate from the private overload further down, which takes an
        /// AvatarUploadFileType and raw bytes. This one passes a whole VRAvatarData and a file name
        /// to a single request.
        /// </summary>
        public void UpdateAvatarBinaryData(string accessToken, string binaryFileName, VRAvatarData avatarData, Action<string> onSuccess, Action<string> onFailed)
        {
            Debug.Log("[" + TAG+ "::UpdateAvatarBinaryData]");

            var requestData = AvatarWebRequests.CreateDataToUpdateAvatarBinaryData(accessToken, avatarData, binaryFileName,
            (result) => { onSuccess?.Invoke(result); }, (result) => { onFailed?.Invoke(result); });

            webRequestManager.ExecuteWebRequest(requestData);
        }

        public void SetCurrentAvatarActivateById(string accessToken, long avatarId, Action<string> onSuccess, Action<string> onFailed)
        {
            Debug.Log("[" + TAG + "::SetCurrentAvatarActivateById]");

            var requestData = AvatarWebRequests.CreateDataToSetCurrentAvatarActivateById(accessToken, avatarId,
            (result) =>{ onSuccess?.Invoke(result); }, (result) => { onFailed?.Invoke(result); });

            webRequestManager.ExecuteWebRequest(requestData);
        }

        public void UpdateAvatarSnapshot(string accessToken, long avatarId, string fileName, Texture2D image, Action<string> onSuccess, Action<string> onFailed)
        {
            Debug.Log("[" + TAG + "::UpdateAvatarSnapshot]");

            // The texture is encoded to PNG synchronously, before the request is built, so image
            // must not be null.
            var requestData = AvatarWebRequests.CreateDataToUploadAvatarSnapshot(accessToken, avatarId, fileName, image.EncodeToPNG(),
            (msg) => { onSuccess?.Invoke(msg); }, (result) => { onFailed?.Invoke(result); });

            webRequestManager.ExecuteWebRequest(requestData);
        }

        public void DownloadAvatarSnapshot(string accessToken, long avatarId, Action<Texture2D> onDownloadSuccess, Action<string> onDownloadFailed, int timeoutSec = 20)
        {

            Debug.Log("[" + TAG+ "::DownloadAvatarSnapshot]");

            var requestData = AvatarWebRequests.CreateDataToDownloadAvatarSnapshot(accessToken, avatarId, timeoutSec,
            (data, landingPath) =>
            {
                // The 64x64 size is only a starting value, because LoadImage resizes the texture
                // to the decoded image's own dimensions. Apply is then called on the result.
                Texture2D avatarSnapshot = new Texture2D(64,64, TextureFormat.RGBA32, false);
                avatarSnapshot.name = "tex_avatar_snapshot_" + avatarId;
                avatarSnapshot.LoadImage(data);
                avatarSnapshot.Apply();

                onDownloadSuccess?.Invoke(avatarSnapshot);

            },
            (result) => {
                onDownloadFailed?.Invoke(result);
            });

            // Sent through DownloadFile rather than ExecuteWebRequest, because its success
            // callback receives raw bytes for LoadImage instead of a string.
            webRequestManager.DownloadFile(requestData);
        }

        public void UpdateAvatarHeadIcon(string accessToken, long avatarId, string fileName, Texture2D image, Action<string> onSuccess, Action<string> onFailed)
        {
            Debug.Log("[" + TAG + "::UpdateAvatarHeadIcon]");

            var requestData = AvatarWebRequests.CreateDataToUploadAvatarHeadIcon(accessToken, avatarId, fileName, image.EncodeToPNG(),
            (msg) => { onSuccess?.Invoke(msg); }, (result) => { onFailed?.Invoke(result); });

            webRequestManager.ExecuteWebRequest(requestData);
        }

        public void DownloadAvatarHeadIcon(string accessToken, long avatarId, Action<Texture2D> onDownloadSuccess, Action<string> onDownloadFailed, int timeoutSec = 20)
        {
            Debug.Log("[" + TAG+ "::DownloadAvatarHeadIcon]");

            var requestData = AvatarWebRequests.CreateDataToDownloadAvatarHeadIcon(accessToken, avatarId, timeoutSec,
            (data, landingPath) =>
            {

                // Decoded the same way as DownloadAvatarSnapshot, and only the texture name
                // differs. For example, avatarId 42 gives tex_avatar_headicon_42.
                Texture2D avatarIcon = new Texture2D(64,64, TextureFormat.RGBA32, false);
                avatarIcon.name = "tex_avatar_headicon_" + avatarId;
                avatarIcon.LoadImage(data);
                avatarIcon.Apply();

                onDownloadSuccess?.Invoke(avatarIcon);
            },
            (result) => {
                onDownloadFailed?.Invoke(result);
            });

            webRequestManager.DownloadFile(requestData);
        }


        /// <summary>
        /// vrmData is passed on as given, unlike the texture uploads, which encode to PNG here
        /// first.
        /// </summary>
        public void UpdateAvatarVRMData(string accessToken, long avatarId, string fileName, byte[] vrmData, Action<string> onSuccess, Action<string> onFailed)
        {

            Debug.Log("[" + TAG + "::UpdateAvatarVRMData]");

            var requestData = AvatarWebRequests.CreateDataToUpdateAvatarVRMData(accessToken, avatarId, fileName, vrmData,
            (msg) => { onSuccess?.Invoke(msg); }, (result) => { onFailed?.Invoke(result); });

            webRequestManager.ExecuteWebRequest(requestData);
        }

        public void DeleteAvatarById(string accessToken, long avatarId, Action<string> onSuccess, Action<string> onFailed)
        {
            Debug.Log("[" + TAG + "::DeleteAvatarById]");

            var requestData = AvatarWebRequests.CreateDataToDeleteAvatar(accessToken, avatarId,
            (result) => { onSuccess?.Invoke(result); }, (result) => { onFailed?.Invoke(result); });

            webRequestManager.ExecuteWebRequest(requestData);
        }

        /// <summary>
        /// Uploads four files in a fixed nested order: binary, model, snapshot, then head icon.
        /// Each returned key is stored in updateData, and the finished updateData goes through the
        /// private overload. A failure at any step is logged and reported once through
        /// onFailedCallback, and the later steps are not started.
        /// </summary>
        public void UpdateAvatarCustomData(
            string accessToken, 
            long avatarId,
            AvatarUploadFileData avatarUploadFileData,
            Action<string> onSucceededCallback,
            Action<string> onFailedCallback)
        {
            Debug.Log("[" + TAG + "::UpdateAvatarCustomData]");

            // Checked first because every later step reads from avatarUploadFileData.
            if(avatarUploadFileData == null)
            {
                Debug.LogError("[" + TAG + "::UpdateAvatarCustomData] upload file data is null. Ignore.");
                onFailedCallback?.Invoke("Upload file data is null");
                return;
            }

            // Receives data and dataType now and one key per file as each upload finishes. The
            // nested callbacks all share this one object.
            AvatarUpdateData updateData = new AvatarUpdateData();

            updateData.data = avatarUploadFileData.data;
            updateData.dataType = avatarUploadFileData.dataType;

            // A file whose bytes are null or whose name is empty is skipped and yields an empty
            // key, so the chain carries on to the next file.
            UpdateAvatarBinaryData(
                accessToken,
                AvatarUploadFileType.binary,
                avatarUploadFileData.binaryDataFileName,
                avatarUploadFileData.binaryData,
                (dataKey) => {

                    Debug.Log("[" + TAG + "::UpdateAvatarCustomData::OnUploadBinarySuccess] dataKey: " + dataKey);
                    updateData.keyBinary = dataKey;

                    UpdateAvatarBinaryData(
                        accessToken,
                        AvatarUploadFileType.model,
                        avatarUploadFileData.vrmFileName,
                        avatarUploadFileData.vrmBinaryData,
                        (dataKey) => {

                            Debug.Log("[" + TAG + "::UpdateAvatarCustomData::OnUploadVrmSuccess] dataKey: " + dataKey);
                            updateData.keyModel = dataKey;

                            // snapshot must be non-null, because EncodeToPNG runs here before the
                            // private upload method can skip empty input.
                            byte[] snapshotBytes = avatarUploadFileData.snapshot.EncodeToPNG();

                            UpdateAvatarBinaryData(
                                accessToken,
                                AvatarUploadFileType.snapshot,
                                avatarUploadFileData.snapshotFileName,
                                snapshotBytes,
                                (dataKey) => {

                                    Debug.Log("[" + TAG + "::UpdateAvatarCustomData::OnUploadSnapshotSuccess] dataKey: " + dataKey);
                                    updateData.keySnapshot = dataKey;

                                    // For the same reason, faceSnapshot must also be non-null.
                                    byte[] faceSnapshotBytes = avatarUploadFileData.faceSnapshot.EncodeToPNG();

                                    UpdateAvatarBinaryData(
                                        accessToken,
                                        AvatarUploadFileType.headicon,
                                        avatarUploadFileData.faceSnapshotFileName,
                                        faceSnapshotBytes,
                                        (dataKey) => {

                                            Debug.Log("[" + TAG + "::UpdateAvatarCustomData::OnUploadHeadIconSuccess] dataKey: " + dataKey);
                                            updateData.keyHeadIcon = dataKey;

                                            // Runs once all four keys are set, some of which may
                                            // be empty strings. avatarId is passed through
                                            // unchanged, so -1 still selects the id-less request
                                            // in the private overload.
                                            UpdateAvatarCustomData(accessToken, avatarId, updateData,
                                            (dataString) => {
                                                    Debug.Log("[" + TAG + "::UpdateAvatarCustomData::OnSuccess] dataString: " + dataString);
                                                    onSucceededCallback?.Invoke(dataString);

                                            }, (dataString) => {
                                                    // Error
                                                    Debug.LogError("[" + TAG + "::UpdateAvatarCustomData::OnFailed] error: " + dataString);
                                                    onFailedCallback?.Invoke(dataString);
                                            });

                                        },
                                        (dataString) => {
                                            // Error
                                            Debug.LogError("[" + TAG + "::UpdateAvatarCustomData::OnFailed] error: " + dataString);
                                            onFailedCallback?.Invoke(dataString);
                                        }
                                    );

                                },
                                (dataString) => {
                                    // Error
                                    Debug.LogError("[" + TAG + "::UpdateAvatarCustomData::OnFailed] error: " + dataString);
                                    onFailedCallback?.Invoke(dataString);
                                }
                            );


                        },
                        (dataString) => {
                            // Error
                            Debug.LogError("[" + TAG + "::UpdateAvatarCustomData::OnFailed] error: " + dataString);
                            onFailedCallback?.Invoke(dataString);
                        }
                    );

                },
                (dataString) => {
                    // Error
                    Debug.LogError("[" + TAG + "::UpdateAvatarCustomData::OnFailed] error: " + dataString);
                    onFailedCallback?.Invoke(dataString);
                }
            );

        }

        /// <summary>
        /// Uploads one file through three dependent requests. It registers the file by name, size
        /// and type, sends the bytes to the returned presigned URL, then marks the file uploaded by
        /// its key. onSuccess gets the key only after all three requests succeed. For example,
        /// AvatarUploadFileType.model is sent as the string model.
        /// </summary>
        private void UpdateAvatarBinaryData(
            string accessToken,
            AvatarUploadFileType fileType,
            string fileName, byte[] binaryData,
            Action<string> onSuccess,
            Action<string> onFailed)
        {
            Debug.Log("[" + TAG + "::UpdateAvatarBinaryData] fileType: " + fileType + " fileName: " + fileName);

            // Null bytes or an empty name count as success with string.Empty rather than as a
            // failure, so a missing file does not stop the chain in UpdateAvatarCustomData.
            if (binaryData == null || string.IsNullOrEmpty(fileName))
            {
                Debug.Log("[" + TAG + "::UpdateAvatarBinaryData] upload file data is null or empty. Ignore it!");
                onSuccess?.Invoke(string.Empty);
                return;
            }

            ServerAvatarUploadFileData fileData = new ServerAvatarUploadFileData();
            fileData.fileName = fileName;
            fileData.fileSize = binaryData.Length;
            fileData.fileType = fileType.ToString();

            var requestData = AvatarWebRequests.CreateDataToUpdateAvatarBinaryFiles(accessToken, fileData,
            (msg) => {

                Debug.Log("[" + TAG + "::UpdateAvatarBinaryData::OnCreateDataSuccess]");

                // The reply is read as a JSON array, and only its first element is used. An empty
                // array would make the index access throw.
                ServerAvatarFileData[] serverAvatarFileData = JsonConvert.DeserializeObject<ServerAvatarFileData[]>(msg);
                ServerAvatarFileData serverAvatarFile = serverAvatarFileData[0];

                var requestUploadData = AvatarWebRequests.CreateDataToUploadBinaryFiles(serverAvatarFile.presignedUrl, binaryData,
                (msg) => {

                    Debug.Log("[" + TAG + "::UpdateAvatarBinaryData::OnUploadDataSuccess]");

                    // The status update identifies the file by key, not by the presigned URL, and
                    // that same key is what callers store.
                    ServerAvatarUploadFileStatus serverAvatarUploadFileStatus = new ServerAvatarUploadFileStatus();
                    serverAvatarUploadFileStatus.isUploaded = true;
                    serverAvatarUploadFileStatus.key = serverAvatarFile.key;

                    var requestUpdateStatusAvatarData = AvatarWebRequests.CreateDataToUpdateAvatarFileStatus(accessToken, serverAvatarUploadFileStatus,
                    (msg) => {
                        Debug.Log("[" + TAG + "::UpdateAvatarBinaryData::OnUpdateStatusSuccess]");

                        onSuccess?.Invoke(serverAvatarFile.key);

                    },
                    (result) => { 
                        Debug.LogError($"[{TAG}::UpdateAvatarBinaryData] Failed! fileType: {fileType} msg: {result}");
                        // All three failure paths log the fileType, but the callback receives only
                        // the result text prefixed with "msg: ".
                        onFailed?.Invoke("msg: " + result); 
                    });

                    webRequestManager.ExecuteWebRequest(requestUpdateStatusAvatarData);

                },
                (result) => { 
                    Debug.LogError($"[{TAG}::UpdateAvatarBinaryData] Failed! fileType: {fileType} msg: {result}");
                    onFailed?.Invoke("msg: " + result); 
                });

                // The bytes go to the presigned URL through UploadFile rather than
                // ExecuteWebRequest, and the access token is not passed to this request.
                webRequestManager.UploadFile(requestUploadData);

            },
            (result) => {
                Debug.LogError($"[{TAG}::UpdateAvatarBinaryData] Failed! fileType: {fileType} msg: {result}");
                onFailed?.Invoke("msg: " + result);
            });

            webRequestManager.ExecuteWebRequest(requestData);
        }
        /// <summary>
        /// Sends the collected data and file keys. avatarId -1 selects the factory overload that
        /// takes no avatar id, and any other value targets that id.
        /// </summary>
        private void UpdateAvatarCustomData(
            string accessToken,
            long avatarId,
            AvatarUpdateData updateData,
            Action<string> onSuccess,
            Action<string> onFailed)
        {
            Debug.Log("[" + TAG + "::UpdateAvatarData]");

            if (avatarId == -1)
            {
                var requestData = AvatarWebRequests.CreateDataToUpdateAvatarData(accessToken, updateData,
                (result) => { onSuccess?.Invoke(result); }, (result) => { onFailed?.Invoke(result); });

                webRequestManager.ExecuteWebRequest(requestData);
            }
            else
            {
                var requestData = AvatarWebRequests.CreateDataToUpdateAvatarData(accessToken, avatarId, updateData,
                (result) => { onSuccess?.Invoke(result); }, (result) => { onFailed?.Invoke(result); });

                webRequestManager.ExecuteWebRequest(requestData);
            }
        }

    }
}
