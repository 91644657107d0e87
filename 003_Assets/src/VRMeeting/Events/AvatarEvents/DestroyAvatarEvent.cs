using UnityEngine;

namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// Raised for an avatar object being removed; isLocal marks the user's own.
    /// </summary>
    public class DestroyAvatarEvent
    {
        public readonly GameObject avatar;
        public readonly bool isLocal;

        public DestroyAvatarEvent(GameObject avatar, bool isLocal)
        {
            this.avatar = avatar;
            this.isLocal = isLocal;
        }
    }
}
