// Stand-in for namespaces of the headset SDKs and of framework code that some files import and use none of the types of.
namespace Braribex.Magnet.Apis.Http { internal static class BraribexMagnetApisHttpPlaceholder { } }
namespace Braribex.Vrs.Common { internal static class BraribexVrsCommonPlaceholder { } }
namespace Braribex.Vrs.Common.NetworkInfo { internal static class BraribexVrsCommonNetworkInfoPlaceholder { } }
namespace Braribex.Vrs.Common.Token { internal static class BraribexVrsCommonTokenPlaceholder { } }
namespace Braribex.Vrs.SDK { internal static class BraribexVrsSDKPlaceholder { } }
namespace AudioSpectrum_SampleExample { internal static class AudioSpectrumSampleExamplePlaceholder { } }
namespace VRListSpace { internal static class VRListSpacePlaceholder { } }
namespace FrameworkComponent { internal static class FrameworkComponentPlaceholder { } }
namespace Braribex.Magnet.Apis.Embedded { internal static class BraribexMagnetApisEmbeddedPlaceholder { } }
