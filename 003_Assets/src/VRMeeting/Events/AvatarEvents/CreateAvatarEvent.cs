using UnityEngine;
using VRAvatar;

namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// Raised after an avatar was created. The object and controller are stored as given; nothing
    /// here checks them for null.
    /// </summary>
    public class CreateAvatarEvent
    {
        public readonly string userId;
        public readonly GameObject avatar;
        public readonly VRAvatarController avatarController;
        public readonly bool isLocal;
        public readonly bool isPlaySpawnSound;

        public CreateAvatarEvent(string userId, GameObject avatar, VRAvatarController avatarController, bool isLocal, bool isPlaySpawnSound)
        {
            this.userId = userId;
            this.avatar = avatar;
            this.avatarController = avatarController;
            this.isLocal = isLocal;
            this.isPlaySpawnSound = isPlaySpawnSound;
        }
    }
}
