// Stand-in for the Hips chat SDK: the code imports the namespace and uses none of its types.
namespace HipsChatSDK { internal static class HipsChatSDKPlaceholder { } }
