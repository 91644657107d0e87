using Newtonsoft.Json;

namespace VRAvatar.AvatarCreator
{
    /// <summary>
    /// Define where the avatar assets come from
    /// </summary>
    public enum AssetSource
    {
        Local = 0,
        AssetBundle = 1,
        Nft = 2,
        // assets under development, loaded as local ones
        Developer = 3,
    }

    /// <summary>
    /// Define the texture type of a body part
    /// </summary>
    public enum AvatarBodyPartTextureType
    {
        AlbedoMap = 0,
        SkinMask = 1,
        ColorMask = 2,
        PatternAlbedoMap = 3,
    }

    /// <summary>
    /// Define how the avatar is controlled
    /// </summary>
    public enum AvatarControlType
    {
        /// <summary>
        /// Self and Npc are aliases, so they can't be told apart from VrControl and NpcControl at
        /// runtime.
        /// </summary>
        VrControl = 0,
        NoVrControl = 1,
        NpcControl = 2,
        // no input, the avatar keeps its pose
        Static = 3,
        ViveTracker6Points = 4,

        // the local user's avatar, driven by the headset and controllers
        Self = VrControl,
        Npc = NpcControl,
    }

    /// <summary>
    /// Define avatar gender
    /// </summary>
    public enum AvatarGender
    {
        /// <summary>
        /// FEMALE and MALE are aliases of Female and Male; NotDefined is the only value outside
        /// them.
        /// </summary>
        Female = 0,
        Male = 1,
        NotDefined = 2,
        FEMALE = Female,
        MALE = Male,
    }

    /// <summary>
    /// Define which lods are generated
    /// </summary>
    public enum AvatarGenerateLod
    {
        /// <summary>
        /// Each single LOD is one bit (2, 4, 8, 16) and the combined values are their sums, e.g.
        /// Lod1_3 = 2 | 8 = 10. Default (14) doesn't include Lod4.
        /// </summary>
        None = 0,
        Lod1 = 2,
        Lod2 = 4,
        Lod3 = 8,
        Lod1_2 = 6,
        Lod1_3 = 10,
        Lod2_3 = 12,
        Lod1_2_3 = 14,
        // the most detailed LOD only
        High = Lod1,
        Lod4 = 16,
        // all LODs
        Default = Lod1_2_3,
        // the small preview size: the least detailed LOD
        SIZE_S = Lod3,
    }

    /// <summary>
    /// Define avatar lod
    /// </summary>
    public enum AvatarLod
    {
        /// <summary>
        /// Same bit values as AvatarGenerateLod, so a single LOD cast to AvatarGenerateLod and
        /// masked with a generated set is nonzero when that LOD was generated.
        /// </summary>
        None = 0,
        Lod1 = 2,
        Lod2 = 4,
        Lod3 = 8,
    }

    /// <summary>
    /// Define avatar parts type
    /// </summary>
    public enum AvatarPartsType
    {
        /// <summary>
        /// The alias names share values, so as dictionary keys UpperBodyEquipment and UpperBody are
        /// the same entry and overwrite each other.
        /// </summary>
        Head = 0,
        Hand = 10,
        UpperBody = 20,
        LowerBody = 30,
        Feet = 40,
        Other = 50,
        Glasses = 51,
        Hair = 52,

        Upperbody = UpperBody,
        Lowerbody = LowerBody,
        // the clothing worn on the upper and lower body
        UpperBodyEquipment = UpperBody,
        LowerBodyEquipment = LowerBody,
    }

    /// <summary>
    /// Define avatar type
    /// </summary>
    [JsonConverter(typeof(VRAvatar.AvatarData.AvatarStringEnumConverter), AvatarType.Unknown)]
    public enum AvatarType
    {
        /// <summary>
        /// Null (-2) and Unknown (-1) are the non-types; None (28) is a real avatar type. Preset,
        /// Face and Body share numbers with other names and can't be told apart after parsing.
        /// </summary>
        Null = -2,
        Unknown = -1,
        Stylized = 0,
        Realistic = 1,
        HandMadeAvatarHead = 2,
        HandMadeAvatarFullBody = 3,
        Vrm = 4,
        NftVrm = 5,
        HalfBody = 6,
        CartoonFullBodyVrm = 7,
        Realistic2Vrm = 8,
        Cartoon2Vrm = 9,
        CartoonVrm = 10,
        UMA = 11,
        // a preset avatar of the app
        DEFAULT = 12,
        Preset = DEFAULT,
        // a glb avatar from the avatar service
        Glb = 13,
        // a vrm file shipped with the app
        LocalVrm = 14,
        // an avatar object of the scene, without avatar data
        UNITY = 15,
        Custom = 16,
        // character creator base bodies
        CC3BaseMale = 17,
        CC3BaseFemale = 18,
        CC3BaseMasculine = 19,
        CC3BaseFeminine = 20,
        // avatar models loaded as they are (no decoration)
        M_Model = 21,
        LocalAvatar = 22,
        // hand made avatars: head only, full body, outfit
        Face = HandMadeAvatarHead,
        Body = HandMadeAvatarFullBody,
        Cloth = 23,
        // built-in avatars of the older app
        Builtin = 24,
        EscapeBuiltin = 25,
        // a default avatar picked by its index in the avatar list
        SimplifiedProceduralModel = 26,
        // an avatar that another user shared
        PersonalSharable = 27,
        // a default avatar of the dressing room, picked by its index
        None = 28,
        // the default custom avatar made with face tracking
        FT = 29,
        // a default avatar saved under an avatar id of the user (not made by the user)
        Pretend = 30,
    }

    internal static class Constants
    {
        public static class Avatar
        {
            public static class Realistic
            {
                public const string GENERATED_HAIR_STYLE = "hairstyles_id_avatarsdk_generated";
            }
        }
    }

    /// <summary>
    /// Define rendering quality
    /// </summary>
    public enum RenderingQuality
    {
        Standard = 0,
        LowQuality = 1,
        VeryHigh = 2,
    }
}
