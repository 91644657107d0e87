using System;
using Newtonsoft.Json;
using VRAvatar.AvatarCreator;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Model part of an avatar: index of the preset (default avatars) and the customization saved on the server (json)
    /// </summary>
    [Serializable]
    public class VRAvatarIndexWithModelData
    {
        /// <summary>
        /// -1 means no preset. Kept 0-based, while the json holds it as presetIndex counted from 1.
        /// </summary>
        public int AvatarIndex = -1;
        public VRAvatarModelData CustomizationData;

        /// <summary>
        /// Kept out of serialization, so a deserialized copy has no json and ConstructAvatarData
        /// returns false for it.
        /// </summary>
        [NonSerialized]
        private string customizationJson;

        public VRAvatarIndexWithModelData()
        {
        }

        public VRAvatarIndexWithModelData(int index)
        {
            AvatarIndex = index;
        }

        public VRAvatarIndexWithModelData(int index, string customizationJson)
        {
            AvatarIndex = index;
            this.customizationJson = customizationJson;
            // Parses at once; on bad json CustomizationData stays default and the error is only
            // logged.
            ConstructAvatarData(AvatarType.Unknown);
        }

        public VRAvatarIndexWithModelData(int index, VRAvatarModelData customizationData)
        {
            AvatarIndex = index;
            CustomizationData = customizationData;
        }

        public VRAvatarIndexWithModelData(VRAvatarModelData customizationData)
        {
            CustomizationData = customizationData;
        }

        public VRAvatarIndexWithModelData(VRAvatarIndexWithModelData other)
        {
            if (other == null)
            {
                return;
            }
            AvatarIndex = other.AvatarIndex;
            CustomizationData = other.CustomizationData;
            customizationJson = other.customizationJson;
        }

        /// <summary>
        /// Read the customization from the json this data was made with
        /// </summary>
        public bool ConstructAvatarData(AvatarType type)
        {
            // Nothing to parse: CustomizationData is left as it is.
            if (string.IsNullOrEmpty(customizationJson))
            {
                return false;
            }
            try
            {
                CustomizationData = JsonConvert.DeserializeObject<VRAvatarModelData>(customizationJson);
                // a preset's index is saved as presetIndex, counted from 1
                if (AvatarIndex < 0 && CustomizationData.presetIndex > 0)
                {
                    // Example: presetIndex 3 gives AvatarIndex 2; an index already set is kept.
                    AvatarIndex = CustomizationData.presetIndex - 1;
                }
                return true;
            }
            catch (JsonException e)
            {
                // Only JsonException is handled; CustomizationData keeps its earlier value.
                UnityEngine.Debug.LogError("[VRAvatarIndexWithModelData::ConstructAvatarData] type: " + type + ", invalid data: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The customization as saved on the server
        /// </summary>
        public string ToJson()
        {
            // CustomizationData is a struct, so setting presetIndex on this copy leaves the stored
            // value unchanged.
            VRAvatarModelData data = CustomizationData;
            if (AvatarIndex >= 0)
            {
                // Example: AvatarIndex 2 is written as presetIndex 3; with -1 the stored
                // presetIndex is written as is.
                data.presetIndex = AvatarIndex + 1;
            }
            return JsonConvert.SerializeObject(data);
        }
    }
}
