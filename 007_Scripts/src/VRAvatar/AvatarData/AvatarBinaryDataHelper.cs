using System;
using System.IO;
using UnityEngine;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Where the binary of an avatar is kept and whether it still has to be downloaded; one helper per kind of avatar
    /// </summary>
    public abstract class AvatarBinaryDataHelper
    {
        protected const int DefaultDownloadTimeoutSec = 20;

        protected readonly VRAvatarData avatarData;

        protected AvatarBinaryDataHelper(VRAvatarData avatarData)
        {
            this.avatarData = avatarData;
        }

        /// <summary>
        /// Folder of this avatar's files: [persistent data]/avatars/[id]
        /// </summary>
        public string GetBinaryDataLocalDirectory()
        {
            // With no avatar data or no id, the files go under a shared "local" folder. Id 42
            // gives [persistent data]/avatars/42.
            string id = avatarData != null && avatarData.Id.HasValue ? avatarData.Id.Value.ToString() : "local";
            return Path.Combine(Application.persistentDataPath, "avatars", id);
        }

        public virtual bool NeedDownloadBinary()
        {
            // A HasData status alone is not enough. The bytes must also be held in memory, or a
            // download is needed.
            return avatarData.BinaryDataStatus != VRAvatarData.AvatarDataStatus.HasData || avatarData.BinaryData == null;
        }

        public virtual bool CheckBinaryDataUrl()
        {
            return !string.IsNullOrEmpty(avatarData.BinaryDataUrl);
        }

        public virtual bool HasVRMData()
        {
            return false;
        }

        public virtual long GetVRMFileSize()
        {
            return 0;
        }

        public virtual int GetDownloadTimeout()
        {
            return DefaultDownloadTimeoutSec;
        }

        public virtual void OnDownloadAvatarBinaryDataSuccess(byte[] data, Action<AvatarDataManager.RequestStatus, string> callback)
        {
            // Null or zero-length data counts as no data. BinaryData keeps its old value and the
            // caller gets NoData, not Success.
            if (data == null || data.Length == 0)
            {
                avatarData.BinaryDataStatus = VRAvatarData.AvatarDataStatus.NoData;
                callback?.Invoke(AvatarDataManager.RequestStatus.NoData, "Binary data is empty.");
                return;
            }
            avatarData.BinaryData = data;
            avatarData.BinaryDataStatus = VRAvatarData.AvatarDataStatus.HasData;
            callback?.Invoke(AvatarDataManager.RequestStatus.Success, string.Empty);
        }

        /// <summary>
        /// The base class treats VRM bytes the same as ordinary binary data.
        /// </summary>
        public virtual void OnDownloadAvatarVRMBinaryDataSuccess(byte[] data, Action<AvatarDataManager.RequestStatus, string> callback)
        {
            OnDownloadAvatarBinaryDataSuccess(data, callback);
        }
    }
}
