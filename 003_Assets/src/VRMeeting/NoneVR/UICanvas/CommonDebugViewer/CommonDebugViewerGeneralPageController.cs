using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas.CommonDebugViewer
{
    /// <summary>
    /// General page of the viewer's debug info panel (app, device and frame rate).
    /// </summary>
    public class CommonDebugViewerGeneralPageController : MonoBehaviour, ICommonDebugViewerPageController
    {
    }
}
