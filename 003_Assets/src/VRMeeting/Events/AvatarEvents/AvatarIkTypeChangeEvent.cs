using VRAvatar;

namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// Raised with the new IK type; receivers cannot reassign the readonly field.
    /// </summary>
    public class AvatarIkTypeChangeEvent
    {
        public readonly IKType ikType;

        public AvatarIkTypeChangeEvent(IKType ikType)
        {
            this.ikType = ikType;
        }
    }
}
