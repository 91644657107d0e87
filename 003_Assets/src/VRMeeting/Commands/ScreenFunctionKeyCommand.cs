using CommonComponent;
using UnityEngine.Events;

namespace VRMeeting.Commands
{
    /// <summary> The grip button while a screen content is pointed at. </summary>
    public class ScreenFunctionKeyCommand : Command
    {
        public UnityAction<Hand> PressDownCallback;
        public UnityAction<Hand> PressUpCallback;

        /// <summary>
        /// Both callbacks get the hand, so a listener can pair each release with the press of the
        /// same hand.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            PressDownCallback?.Invoke(handId);
        }

        public override void ExecutePressUp(Hand handId)
        {
            PressUpCallback?.Invoke(handId);
        }
    }
}
