using VRAvatar;

namespace VRMeeting.Events.AvatarEvents
{
    /// <summary>
    /// Raised with the new lip sync type; receivers cannot reassign the readonly field.
    /// </summary>
    public class AvatarLipSyncTypeChangeEvent
    {
        public readonly LipSyncType lipSyncType;

        public AvatarLipSyncTypeChangeEvent(LipSyncType lipSyncType)
        {
            this.lipSyncType = lipSyncType;
        }
    }
}
