using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas.CommonDebugViewer
{
    /// <summary>
    /// One page of the viewer's debug info panel, shown or hidden by its tab.
    /// </summary>
    public interface ICommonDebugViewerPageController
    {
        /// <summary>
        /// MonoBehaviour implementers meet this through their inherited gameObject property, so a
        /// page is shown or hidden through it.
        /// </summary>
        GameObject gameObject { get; }
    }
}
