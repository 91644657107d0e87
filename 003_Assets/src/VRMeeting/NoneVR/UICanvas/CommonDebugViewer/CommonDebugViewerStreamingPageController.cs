using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas.CommonDebugViewer
{
    /// <summary>
    /// Streaming page of the viewer's debug info panel (video and screen sharing).
    /// </summary>
    public class CommonDebugViewerStreamingPageController : MonoBehaviour, ICommonDebugViewerPageController
    {
    }
}
