using System;
using System.IO;
using UnityEngine;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// VRM avatars: the VRM file is written to the avatar's folder, named after the record's update time so a newer one is downloaded again
    /// </summary>
    public class VrmAvatarBinaryDataHelper : AvatarBinaryDataHelper
    {
        private const int VrmDownloadTimeoutSec = 60;

        public VrmAvatarBinaryDataHelper(VRAvatarData avatarData) : base(avatarData)
        {
        }

        public string GetVrmFileName()
        {
            // Example: id 42 with UpdateTime 1234 gives "42_1234.vrm"; an avatar without id uses
            // 0.
            return string.Format("{0}_{1}.vrm", avatarData.Id.HasValue ? avatarData.Id.Value : 0, avatarData.UpdateTime);
        }

        private string GetVrmFilePath()
        {
            return Path.Combine(GetBinaryDataLocalDirectory(), GetVrmFileName());
        }

        public override bool NeedDownloadBinary()
        {
            // A binary in memory or a file for the current update time both count as present.
            return avatarData.BinaryData == null && !File.Exists(GetVrmFilePath());
        }

        public override bool CheckBinaryDataUrl()
        {
            // Either url is enough to try a download.
            return !string.IsNullOrEmpty(avatarData.VrmBinaryDataUrl) || !string.IsNullOrEmpty(avatarData.BinaryDataUrl);
        }

        public override bool HasVRMData()
        {
            return avatarData.BinaryData != null || File.Exists(GetVrmFilePath());
        }

        public override long GetVRMFileSize()
        {
            string path = GetVrmFilePath();
            // A file on disk is measured before the in-memory binary; 0 when neither exists.
            if (File.Exists(path))
            {
                return new FileInfo(path).Length;
            }
            return avatarData.BinaryData != null ? avatarData.BinaryData.Length : 0;
        }

        public override int GetDownloadTimeout()
        {
            return VrmDownloadTimeoutSec;
        }

        public override void OnDownloadAvatarBinaryDataSuccess(byte[] data, Action<AvatarDataManager.RequestStatus, string> callback)
        {
            // An empty response writes nothing and keeps any earlier files.
            if (data == null || data.Length == 0)
            {
                avatarData.VRMBinaryDataStatus = VRAvatarData.AvatarDataStatus.NoData;
                callback?.Invoke(AvatarDataManager.RequestStatus.NoData, "VRM data is empty.");
                return;
            }
            try
            {
                string directory = GetBinaryDataLocalDirectory();
                if (Directory.Exists(directory))
                {
                    // an older VRM of this avatar is no longer needed
                    foreach (string oldFile in Directory.GetFiles(directory, "*.vrm"))
                    {
                        // Every .vrm in the folder goes, including one with the same name as the
                        // new file.
                        File.Delete(oldFile);
                    }
                }
                else
                {
                    Directory.CreateDirectory(directory);
                }
                // Written only after the old files are deleted, so a failed write leaves no VRM
                // file here.
                File.WriteAllBytes(GetVrmFilePath(), data);
            }
            catch (IOException e)
            {
                // Only IOException is handled here; the status is left unchanged. Other
                // exceptions, such as UnauthorizedAccessException, propagate.
                Debug.LogError("[VrmAvatarBinaryDataHelper::OnDownloadAvatarBinaryDataSuccess] write VRM failed: " + e.Message);
                callback?.Invoke(AvatarDataManager.RequestStatus.GeneralError, e.Message);
                return;
            }
            // HasData is set only after the file has been written.
            avatarData.VRMBinaryDataStatus = VRAvatarData.AvatarDataStatus.HasData;
            callback?.Invoke(AvatarDataManager.RequestStatus.Success, string.Empty);
        }
    }
}
