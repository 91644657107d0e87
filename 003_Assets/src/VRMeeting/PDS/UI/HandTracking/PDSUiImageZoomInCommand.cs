using CommonComponent;
using UnityEngine.Events;
using VRMeeting.Commands;

namespace VRMeeting.PDS.UI.HandTracking
{
    /// <summary> Zooms the image of a window in while the button is held. </summary>
    public class PDSUiImageZoomInCommand : Command
    {
        public UnityAction PressCallback;

        /// <summary>
        /// Only the press is forwarded; an unset callback does nothing.
        /// </summary>
        public override void ExecutePress(Hand handId)
        {
            PressCallback?.Invoke();
        }
    }
}
