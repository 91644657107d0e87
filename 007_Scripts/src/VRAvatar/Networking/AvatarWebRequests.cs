using UnityEngine;
using VRAvatar.AvatarData;
using VRMeeting;

namespace VRAvatar.Networking
{
    /// <summary>
    /// The requests of the avatar data service: avatar records, their files and the avatar in use
    /// </summary>
    public static class AvatarWebRequests
    {
        /// <summary>
        /// accessAvatarDataUrl stays empty until assigned. Its value is passed in when each request
        /// is created, so it must be set before the first request is built.
        /// </summary>
        public static class ServerUrl
        {
            /// <summary>
            /// Base address of the avatar data api, from the server settings
            /// </summary>
            public static string accessAvatarDataUrl = string.Empty;
        }

        /// <summary>
        /// Routes are relative to accessAvatarDataUrl. One avatar is avatars/{id}, e.g.
        /// avatars/42/snapshot.
        /// </summary>
        private const string AvatarsApi = "avatars";
        private const string ActiveAvatarApi = "avatars/active";
        private const string FilesApi = "avatars/files";
        private const string FileStatusApi = "avatars/files/status";

        private static string AvatarApi(long avatarId)
        {
            return AvatarsApi + "/" + avatarId;
        }

        /// <summary>
        /// Every request built here goes to the same base url with the access token and retry 0.
        /// The timeout is 20 unless given.
        /// </summary>
        private static WebRequestData Create(string accessToken, string api, WEB_REQUEST_METHOD method, object data, bool useJson,
            StringDelegate onSuccess, StringDelegate onFailed, int timeout = 20)
        {
            return new WebRequestData(
                inUrl: ServerUrl.accessAvatarDataUrl,
                inApi: api,
                inMethod: method,
                inData: data,
                inCb: onSuccess,
                inErrorCb: onFailed,
                inUseJson: useJson,
                inTimeOut: timeout,
                inAuToken: accessToken,
                inRetry: 0);
        }

        /// <summary>
        /// The file goes in the "file" field under its name. A null name is sent as an empty
        /// "fileName" field.
        /// </summary>
        private static WWWForm CreateFileForm(string fileName, byte[] content)
        {
            WWWForm form = new WWWForm();
            form.AddBinaryData("file", content, fileName);
            form.AddField("fileName", fileName ?? string.Empty);
            return form;
        }

        /// <summary>
        /// An avatar without model data sends an empty data string.
        /// </summary>
        private static AvatarUpdateData ToUpdateData(VRAvatarData avatarData)
        {
            return new AvatarUpdateData
            {
                data = avatarData.ModelData != null ? avatarData.ModelData.ToJson() : string.Empty,
                dataType = avatarData.DataType
            };
        }

        public static WebRequestData CreateDataToGetAvatarList(string accessToken, StringDelegate onSuccess, StringDelegate onFailed,
            bool includeEncryptedAvatar, bool includeGlbAvatar)
        {
            // bool.ToString would give "True" or "False", so the lower-case words are written out.
            string api = AvatarsApi + "?includeEncrypted=" + (includeEncryptedAvatar ? "true" : "false")
                + "&includeGlb=" + (includeGlbAvatar ? "true" : "false");
            return Create(accessToken, api, WEB_REQUEST_METHOD.Get, null, false, onSuccess, onFailed);
        }

        public static WebRequestData CreateDataToGetAvatarData(string accessToken, long avatarId, StringDelegate onSuccess, StringDelegate onFailed)
        {
            return Create(accessToken, AvatarApi(avatarId), WEB_REQUEST_METHOD.Get, null, false, onSuccess, onFailed);
        }

        /// <summary>
        /// Create the record of a new avatar, or update it when it has an id
        /// </summary>
        public static WebRequestData CreateDataToUpdateAvatarCustomData(string accessToken, VRAvatarData avatarData, StringDelegate onSuccess, StringDelegate onFailed)
        {
            // A missing, zero or negative id creates a record (POST avatars). A positive id
            // updates it (PATCH avatars/{id}).
            if (avatarData.Id.HasValue && avatarData.Id.Value > 0)
            {
                return CreateDataToUpdateAvatarData(accessToken, avatarData.Id.Value, ToUpdateData(avatarData), onSuccess, onFailed);
            }
            return CreateDataToUpdateAvatarData(accessToken, ToUpdateData(avatarData), onSuccess, onFailed);
        }

        public static WebRequestData CreateDataToUpdateAvatarBinaryData(string accessToken, VRAvatarData avatarData, string binaryFileName, StringDelegate onSuccess, StringDelegate onFailed)
        {
            long avatarId = avatarData.Id.HasValue ? avatarData.Id.Value : -1;
            return Create(accessToken, AvatarApi(avatarId) + "/binary", WEB_REQUEST_METHOD.Post, CreateFileForm(binaryFileName, avatarData.BinaryData), false, onSuccess, onFailed);
        }

        public static WebRequestData CreateDataToSetCurrentAvatarActivateById(string accessToken, long avatarId, StringDelegate onSuccess, StringDelegate onFailed)
        {
            return Create(accessToken, ActiveAvatarApi + "/" + avatarId, WEB_REQUEST_METHOD.Put, new byte[0], false, onSuccess, onFailed);
        }

        public static WebRequestData CreateDataToUploadAvatarSnapshot(string accessToken, long avatarId, string fileName, byte[] image, StringDelegate onSuccess, StringDelegate onFailed)
        {
            return Create(accessToken, AvatarApi(avatarId) + "/snapshot", WEB_REQUEST_METHOD.Post, CreateFileForm(fileName, image), false, onSuccess, onFailed);
        }

        public static WebRequestData CreateDataToDownloadAvatarSnapshot(string accessToken, long avatarId, int timeoutSec, WebRequestDownloadCompleteDelegate onComplete, StringDelegate onFailed)
        {
            // No success string callback: the file arrives through m_WebRequestDownloadComplete,
            // set after construction. The caller picks the timeout.
            WebRequestData data = Create(accessToken, AvatarApi(avatarId) + "/snapshot", WEB_REQUEST_METHOD.Get, null, false, null, onFailed, timeoutSec);
            data.m_WebRequestDownloadComplete = onComplete;
            return data;
        }

        public static WebRequestData CreateDataToUploadAvatarHeadIcon(string accessToken, long avatarId, string fileName, byte[] image, StringDelegate onSuccess, StringDelegate onFailed)
        {
            return Create(accessToken, AvatarApi(avatarId) + "/headicon", WEB_REQUEST_METHOD.Post, CreateFileForm(fileName, image), false, onSuccess, onFailed);
        }

        public static WebRequestData CreateDataToDownloadAvatarHeadIcon(string accessToken, long avatarId, int timeoutSec, WebRequestDownloadCompleteDelegate onComplete, StringDelegate onFailed)
        {
            // Built like the snapshot download, on the headicon route.
            WebRequestData data = Create(accessToken, AvatarApi(avatarId) + "/headicon", WEB_REQUEST_METHOD.Get, null, false, null, onFailed, timeoutSec);
            data.m_WebRequestDownloadComplete = onComplete;
            return data;
        }

        public static WebRequestData CreateDataToUpdateAvatarVRMData(string accessToken, long avatarId, string fileName, byte[] vrmData, StringDelegate onSuccess, StringDelegate onFailed)
        {
            // The VRM upload gets 60 instead of the default 20.
            return Create(accessToken, AvatarApi(avatarId) + "/vrm", WEB_REQUEST_METHOD.Post, CreateFileForm(fileName, vrmData), false, onSuccess, onFailed, 60);
        }

        /// <summary>
        /// The web request manager has no DELETE, so the service takes the delete as a post on the avatar
        /// </summary>
        public static WebRequestData CreateDataToDeleteAvatar(string accessToken, long avatarId, StringDelegate onSuccess, StringDelegate onFailed)
        {
            return Create(accessToken, AvatarApi(avatarId) + "/delete", WEB_REQUEST_METHOD.Post, new WWWForm(), false, onSuccess, onFailed);
        }

        /// <summary>
        /// Ask for the upload url of a file; the reply lists fileType, key and presignedUrl
        /// </summary>
        public static WebRequestData CreateDataToUpdateAvatarBinaryFiles(string accessToken, ServerAvatarUploadFileData fileData, StringDelegate onSuccess, StringDelegate onFailed)
        {
            // Sent as JSON, as are the file status and record requests.
            return Create(accessToken, FilesApi, WEB_REQUEST_METHOD.Post, fileData, true, onSuccess, onFailed);
        }

        /// <summary>
        /// Put the file to the upload url the server gave (no auth header, the url is signed)
        /// </summary>
        public static WebRequestData CreateDataToUploadBinaryFiles(string presignedUrl, byte[] binaryData, StringDelegate onSuccess, StringDelegate onFailed)
        {
            // The presigned url is the whole address, with an empty api path and no access token.
            // It sends raw bytes with timeout 60 and retry 0.
            return new WebRequestData(
                inUrl: presignedUrl,
                inApi: string.Empty,
                inMethod: WEB_REQUEST_METHOD.Put,
                inData: binaryData,
                inCb: onSuccess,
                inErrorCb: onFailed,
                inTimeOut: 60,
                inRetry: 0);
        }

        public static WebRequestData CreateDataToUpdateAvatarFileStatus(string accessToken, ServerAvatarUploadFileStatus fileStatus, StringDelegate onSuccess, StringDelegate onFailed)
        {
            // PATCH with a JSON body.
            return Create(accessToken, FileStatusApi, WEB_REQUEST_METHOD.Patch, fileStatus, true, onSuccess, onFailed);
        }

        /// <summary>
        /// Create a new avatar record
        /// </summary>
        public static WebRequestData CreateDataToUpdateAvatarData(string accessToken, AvatarUpdateData updateData, StringDelegate onSuccess, StringDelegate onFailed)
        {
            return Create(accessToken, AvatarsApi, WEB_REQUEST_METHOD.Post, updateData, true, onSuccess, onFailed);
        }

        /// <summary>
        /// Update the record of an avatar
        /// </summary>
        public static WebRequestData CreateDataToUpdateAvatarData(string accessToken, long avatarId, AvatarUpdateData updateData, StringDelegate onSuccess, StringDelegate onFailed)
        {
            // The two overloads differ only by the id: without it, POST to avatars; with it, PATCH
            // to avatars/{id}.
            return Create(accessToken, AvatarApi(avatarId), WEB_REQUEST_METHOD.Patch, updateData, true, onSuccess, onFailed);
        }
    }
}
