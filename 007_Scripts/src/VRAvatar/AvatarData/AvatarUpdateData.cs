using System;
using VRAvatar.AvatarCreator;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Request body that creates or updates an avatar record: model data and the keys of its uploaded files
    /// </summary>
    [Serializable]
    public class AvatarUpdateData
    {
        /// <summary>
        /// The customization json; the key fields name files already uploaded and carry no file
        /// data.
        /// </summary>
        public string data;
        public AvatarType dataType;
        public string keyBinary;
        public string keyModel;
        public string keySnapshot;
        public string keyHeadIcon;
    }
}
