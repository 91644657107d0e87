using VRMeeting.AvatarCollider;

namespace VRMeeting.Events.Handshake
{
    /// <summary>
    /// Pairs an avatar collider type with a touch state; both fields are read-only.
    /// </summary>
    public class HandshakeSyncEvent
    {
        public readonly AvatarColliderType colliderType;
        public readonly TouchState touchState;

        public HandshakeSyncEvent(AvatarColliderType inColliderType, TouchState inTouchState)
        {
            colliderType = inColliderType;
            touchState = inTouchState;
        }
    }
}
