/*
 * Carries one flag marking the user as new or not.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryUserTypeEvent
    {
        public readonly bool isNewUser;
        public TelemetryUserTypeEvent(bool isNewUser)
        {
            this.isNewUser = isNewUser;
        }
    }
}
