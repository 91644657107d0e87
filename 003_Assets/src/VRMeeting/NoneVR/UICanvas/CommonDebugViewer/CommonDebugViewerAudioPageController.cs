using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas.CommonDebugViewer
{
    /// <summary>
    /// Audio page of the viewer's debug info panel (microphone and voice chat).
    /// </summary>
    public class CommonDebugViewerAudioPageController : MonoBehaviour, ICommonDebugViewerPageController
    {
    }
}
