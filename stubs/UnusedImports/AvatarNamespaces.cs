// Stand-in for namespaces that the avatar code imports and uses none of the types of
// (each gets one internal placeholder type so that the using directive resolves).
namespace VRCustomization.Domain { internal static class VRCustomizationDomainPlaceholder { } }
namespace AvatarBundle { internal static class AvatarBundlePlaceholder { } }
