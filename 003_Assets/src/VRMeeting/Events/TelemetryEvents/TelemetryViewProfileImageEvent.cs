/*
 * Carries one TelemetryProfileImageLocation value, set once by the constructor and readonly
 * afterwards.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryViewProfileImageEvent
    {
        public readonly TelemetryProfileImageLocation profileImageLocation;
        public TelemetryViewProfileImageEvent(TelemetryProfileImageLocation profileImageLocation)
        {
            this.profileImageLocation = profileImageLocation;
        }
    }
}
