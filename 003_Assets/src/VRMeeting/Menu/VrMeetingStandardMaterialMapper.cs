using TriLibCore.Mappers;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The material mapper used for shared 3D models; textures bigger than TextureResolutionLimit are scaled down (0 keeps them as they are).
    /// </summary>
    public class VrMeetingStandardMaterialMapper : MaterialMapper
    {
        /// <summary>
        /// The limit is static, so one value is shared by every instance of this mapper.
        /// </summary>
        public static int TextureResolutionLimit = 0;
    }
}
