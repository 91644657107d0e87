// Stand-in for Agora RTM's older namespace (AgoraRtm): the code imports the namespace and uses none of its types.
namespace AgoraRtm { internal static class AgoraRtmPlaceholder { } }
