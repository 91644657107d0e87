using System;
using UnityEngine;
using VRAvatar.AvatarData;

namespace VRAvatar.Networking
{
    /// <summary>
    /// Avatar records and files on the server; results are the server's json
    /// </summary>
    public interface IServerAvatarService
    {
        /// <summary>
        /// The two flags choose whether encrypted and glb avatars are included in the returned
        /// list.
        /// </summary>
        void GetAvatarList(string accessToken, Action<string> onSuccess, Action<string> onFailed, bool includeEncryptedAvatar, bool includeGlbAvatar);
        void GetAvatarData(string accessToken, long avatarId, Action<string> onSuccess, Action<string> onFailed);
        void UpdateAvatarCustomData(string accessToken, VRAvatarData avatarData, Action<string> onSuccess, Action<string> onFailed);
        /// <summary>
        /// Overload keyed by avatar id that takes upload-file data instead of a whole VRAvatarData.
        /// </summary>
        void UpdateAvatarCustomData(string accessToken, long avatarId, AvatarUploadFileData avatarUploadFileData, Action<string> onSucceededCallback, Action<string> onFailedCallback);
        void UpdateAvatarBinaryData(string accessToken, string binaryFileName, VRAvatarData avatarData, Action<string> onSuccess, Action<string> onFailed);
        void SetCurrentAvatarActivateById(string accessToken, long avatarId, Action<string> onSuccess, Action<string> onFailed);
        void UpdateAvatarSnapshot(string accessToken, long avatarId, string fileName, Texture2D image, Action<string> onSuccess, Action<string> onFailed);
        /// <summary>
        /// timeoutSec defaults to 20 seconds. Success yields a texture rather than the server's
        /// json.
        /// </summary>
        void DownloadAvatarSnapshot(string accessToken, long avatarId, Action<Texture2D> onDownloadSuccess, Action<string> onDownloadFailed, int timeoutSec = 20);
        void UpdateAvatarHeadIcon(string accessToken, long avatarId, string fileName, Texture2D image, Action<string> onSuccess, Action<string> onFailed);
        /// <summary>
        /// Same shape as DownloadAvatarSnapshot, including the 20 second default timeout.
        /// </summary>
        void DownloadAvatarHeadIcon(string accessToken, long avatarId, Action<Texture2D> onDownloadSuccess, Action<string> onDownloadFailed, int timeoutSec = 20);
        void UpdateAvatarVRMData(string accessToken, long avatarId, string fileName, byte[] vrmData, Action<string> onSuccess, Action<string> onFailed);
        void DeleteAvatarById(string accessToken, long avatarId, Action<string> onSuccess, Action<string> onFailed);
    }
}
