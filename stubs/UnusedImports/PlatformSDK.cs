// Stand-in for the platform SDK namespace (PlatformSDK): the code imports the namespace and uses none of its types.
namespace PlatformSDK { internal static class PlatformSDKPlaceholder { } }
