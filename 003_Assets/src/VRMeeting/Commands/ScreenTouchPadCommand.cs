using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary> A touch pad direction: acts once per press. </summary>
    public class ScreenTouchPadCommand : Screen2DAxisCommand
    {
        /// <summary>
        /// Fires once on press down. Holding the direction does not repeat it.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            PressCallback?.Invoke(handId);
        }
    }
}
