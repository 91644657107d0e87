using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary> A joystick direction: acts every frame while the stick is held that way. </summary>
    public class ScreenJoystickCommand : Screen2DAxisCommand
    {
        /// <summary>
        /// Fires on every frame the direction stays held, not only on press down.
        /// </summary>
        public override void ExecutePress(Hand handId)
        {
            PressCallback?.Invoke(handId);
        }
    }
}
