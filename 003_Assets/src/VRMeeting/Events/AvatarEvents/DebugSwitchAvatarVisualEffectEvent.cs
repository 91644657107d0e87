namespace VRMeeting.Events.AvatarEvents
{
    // Debug: switch the visual effect that a feature puts on the avatars to the next one.
    public class DebugSwitchAvatarVisualEffectEvent
    {
        /// <summary>
        /// Selects which of the manager's controller types the switch applies to.
        /// </summary>
        public readonly VRAvatarVisualEffectManager.ControllerType controllerType;

        public DebugSwitchAvatarVisualEffectEvent(VRAvatarVisualEffectManager.ControllerType inControllerType)
        {
            controllerType = inControllerType;
        }
    }
}
