using VRAvatar;
using VRMeeting.AvatarCollider;
using VRMeeting.Events.AvatarEvents;

namespace VRMeeting
{
    public partial class VRMeetingAvatarManager
    {
        /// <summary>
        /// The local avatar's pose state changed: sitting users can't touch hands
        /// </summary>
        private void OnAvatarPoseStateChangeEvent(AvatarPoseStateChangeEvent eventArg)
        {
            // The pose is cached before the null check, so CheckHandsShouldInIdle sees the latest
            // pose even while there is no self avatar or collider manager yet.
            currentSelfAvatarPoseState = eventArg.avatarPoseState;
            if (selfAvatar == null || selfAvatar.colliderManager == null)
            {
                return;
            }

            // Only Sit and HighSit disable the hand colliders; LowSit and standing poses keep them
            // enabled.
            bool isSittingState = eventArg.avatarPoseState == AvatarPoseState.Sit ||
                                  eventArg.avatarPoseState == AvatarPoseState.HighSit;
            selfAvatar.colliderManager.SetColliderEnabled(AvatarColliderType.LeftHandCollider, !isSittingState);
            selfAvatar.colliderManager.SetColliderEnabled(AvatarColliderType.RightHandCollider, !isSittingState);
        }
    }
}
