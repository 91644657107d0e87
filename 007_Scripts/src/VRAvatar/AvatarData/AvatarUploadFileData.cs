using UnityEngine;
using VRAvatar.AvatarCreator;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Everything saved for a new or edited avatar: model data json, binary, VRM file and the two preview images
    /// </summary>
    public class AvatarUploadFileData
    {
        /// <summary>
        /// Model data json, sent on as AvatarUpdateData.data.
        /// </summary>
        public string data;
        public AvatarType dataType;

        /// <summary>
        /// Each file name belongs to the data field right below it.
        /// </summary>
        public string binaryDataFileName;
        public byte[] binaryData;

        public string vrmFileName;
        public byte[] vrmBinaryData;

        public string snapshotFileName;
        /// <summary>
        /// Textures are held by reference, not copied.
        /// </summary>
        public Texture2D snapshot;

        public string faceSnapshotFileName;
        public Texture2D faceSnapshot;
    }
}
