using VRAvatar;

namespace VRMeeting.Events.AvatarEvents
{
    public class AvatarEyeTrackingTypeChangeEvent
    {
        /// <summary>
        /// The avatar's new eye tracking type.
        /// </summary>
        public readonly EyeTrackingType eyeTrackingType;

        public AvatarEyeTrackingTypeChangeEvent(EyeTrackingType eyeTrackingType)
        {
            this.eyeTrackingType = eyeTrackingType;
        }
    }
}
