// Stand-in for the Photon streaming big-screen cast module (PhotonStreaming.BigscreenCast): the code imports the namespace and uses none of its types.
namespace PhotonStreaming.BigscreenCast { internal static class PhotonStreamingBigscreenCastPlaceholder { } }
