using CommonComponent;
using UnityEngine.Events;
using VRMeeting.Commands;

namespace VRMeeting.PDS.UI.HandTracking
{
    /// <summary> Zooms the image of a window out while the button is held. </summary>
    public class PDSUiImageZoomOutCommand : Command
    {
        public UnityAction PressCallback;

        /// <summary>
        /// Only the press is forwarded, with no press-up handler; an unset callback does nothing.
        /// </summary>
        public override void ExecutePress(Hand handId)
        {
            PressCallback?.Invoke();
        }
    }
}
