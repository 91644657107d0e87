using VRAvatar;

namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// Raised with the avatar's new pose state; the field is set only in the constructor.
    /// </summary>
    public class AvatarPoseStateChangeEvent
    {
        public readonly AvatarPoseState avatarPoseState;

        public AvatarPoseStateChangeEvent(AvatarPoseState avatarPoseState)
        {
            this.avatarPoseState = avatarPoseState;
        }
    }
}
