using System;
using VRAvatar.AvatarCreator;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// One avatar of a user: server record (id, type, urls of the binary and VRM files), its model data and the downloaded binary
    /// </summary>
    [Serializable]
    public partial class VRAvatarData
    {
        public enum AvatarDataStatus
        {
            Unknown,
            NoData,
            Requesting,
            HasData,
            Ready,
        }

        /// <summary>
        /// Set only through AvatarSkeletonType; while null the type is worked out again from
        /// DataType and ModelData on every get.
        /// </summary>
        private SkeletonType? avatarSkeletonType;

        public long? Id { get; set; }
        public AvatarType DataType { get; set; }
        public VRAvatarIndexWithModelData ModelData { get; set; }
        public long UpdateTime { get; set; }
        public string BinaryDataUrl { get; set; }
        public string VrmBinaryDataUrl { get; set; }
        public string Metadata { get; set; }
        public bool IsEncrypted { get; set; }

        /// <summary>
        /// Initialization vector of an encrypted binary, from the download response header
        /// </summary>
        public string StrIv { get; set; }

        public byte[] BinaryData { get; set; }
        public AvatarDataStatus BinaryDataStatus { get; set; }
        public AvatarDataStatus VRMBinaryDataStatus { get; set; }

        /// <summary>
        /// How many more avatars can be made from this one (-1: no limit)
        /// </summary>
        public int AvailableBatchSize { get; set; }

        public SkeletonType AvatarSkeletonType
        {
            get
            {
                if (avatarSkeletonType.HasValue)
                {
                    return avatarSkeletonType.Value;
                }
                return GetSkeletonType(DataType, ModelData);
            }
            set
            {
                avatarSkeletonType = value;
            }
        }

        public VRAvatarData(long? id = null, string binaryDataUrl = null, string vrmBinaryDataUrl = null, AvatarType dataType = AvatarType.Unknown,
            VRAvatarIndexWithModelData avatarModelData = null, long updateTime = 0, int availableBatchSize = -1)
        {
            Id = id;
            BinaryDataUrl = binaryDataUrl;
            VrmBinaryDataUrl = vrmBinaryDataUrl;
            DataType = dataType;
            // ModelData starts non-null, but the setter can still set null, so readers check it.
            ModelData = avatarModelData ?? new VRAvatarIndexWithModelData();
            UpdateTime = updateTime;
            AvailableBatchSize = availableBatchSize;
            BinaryDataStatus = string.IsNullOrEmpty(binaryDataUrl) ? AvatarDataStatus.Unknown : AvatarDataStatus.NoData;
            VRMBinaryDataStatus = AvatarDataStatus.Unknown;
        }

        /// <summary>
        /// A null other gives the same object as the default constructor.
        /// </summary>
        public VRAvatarData(VRAvatarData other) : this()
        {
            if (other == null)
            {
                return;
            }
            Id = other.Id;
            DataType = other.DataType;
            // ModelData gets its own wrapper; its CustomizationData is a struct, so its fields are
            // copied.
            ModelData = new VRAvatarIndexWithModelData(other.ModelData);
            UpdateTime = other.UpdateTime;
            BinaryDataUrl = other.BinaryDataUrl;
            VrmBinaryDataUrl = other.VrmBinaryDataUrl;
            Metadata = other.Metadata;
            IsEncrypted = other.IsEncrypted;
            StrIv = other.StrIv;
            // The array is shared, not copied: changing its bytes shows in both objects.
            BinaryData = other.BinaryData;
            BinaryDataStatus = other.BinaryDataStatus;
            VRMBinaryDataStatus = other.VRMBinaryDataStatus;
            AvailableBatchSize = other.AvailableBatchSize;
            // Only an explicit skeleton type is copied; otherwise the copy derives it from its own
            // DataType and ModelData.
            avatarSkeletonType = other.avatarSkeletonType;
        }

        /// <summary>
        /// Take the server record; the binary is dropped when the record is newer than it
        /// </summary>
        public void UpdateData(long id, string binaryDataUrl, string vrmBinaryDataUrl, AvatarType dataType, string data, long updateTime, string metadata, bool isEncrypted)
        {
            // Must be read before the fields are overwritten. Example: UpdateTime 100 and an
            // update with 120 drops BinaryData; the same time and url keep it.
            bool isChanged = UpdateTime != updateTime || BinaryDataUrl != binaryDataUrl;
            Id = id;
            BinaryDataUrl = binaryDataUrl;
            VrmBinaryDataUrl = vrmBinaryDataUrl;
            DataType = dataType;
            UpdateTime = updateTime;
            Metadata = metadata;
            IsEncrypted = isEncrypted;

            // Empty data keeps the current ModelData; otherwise the json is parsed again.
            if (!string.IsNullOrEmpty(data))
            {
                // Keeping the old index means presetIndex in the json is used only when no index
                // is set yet (-1).
                int index = ModelData != null ? ModelData.AvatarIndex : -1;
                ModelData = new VRAvatarIndexWithModelData(index, data);
            }

            // Only update time and binary url decide this; a new VRM url alone keeps the current
            // binary and statuses.
            if (isChanged)
            {
                BinaryData = null;
                // Empty url: NoData, nothing to download; otherwise Unknown until fetched again.
                BinaryDataStatus = string.IsNullOrEmpty(binaryDataUrl) ? AvatarDataStatus.NoData : AvatarDataStatus.Unknown;
                VRMBinaryDataStatus = string.IsNullOrEmpty(vrmBinaryDataUrl) ? AvatarDataStatus.NoData : AvatarDataStatus.Unknown;
            }
        }

        /// <summary>
        /// VRM-based types and Unknown use the VRM skeleton. Other types are Male only when the
        /// customization gender is Male; a null ModelData or any other gender gives Female.
        /// </summary>
        private static SkeletonType GetSkeletonType(AvatarType type, VRAvatarIndexWithModelData modelData)
        {
            switch (type)
            {
                case AvatarType.Vrm:
                case AvatarType.NftVrm:
                case AvatarType.CartoonFullBodyVrm:
                case AvatarType.Realistic2Vrm:
                case AvatarType.Cartoon2Vrm:
                case AvatarType.Unknown:
                    return SkeletonType.Vrm;
            }
            if (modelData != null && modelData.CustomizationData.gender == (int)AvatarGender.Male)
            {
                return SkeletonType.Male;
            }
            return SkeletonType.Female;
        }

        public override string ToString()
        {
            return string.Format("[VRAvatarData] id: {0}, type: {1}, updateTime: {2}, binary: {3}, vrm: {4}", Id, DataType, UpdateTime, BinaryDataStatus, VRMBinaryDataStatus);
        }
    }
}
