// Stand-in for the Sos streaming/occlusion package: the normals option of streamed models, and its imported namespace.
namespace Sos
{
    public enum NormalsMode { Import = 0, Calculate = 1, None = 2 }
}

namespace Sos.StreamingOcclusionCulling { internal static class StreamingOcclusionCullingPlaceholder { } }
