namespace VRMeeting.Events.BusinessProfile
{
    // Carries the remaining usage time of the user, in minutes.
    public class BProfileGetRemainingTimeEvent
    {
        public readonly int remainMinutes;

        public BProfileGetRemainingTimeEvent(int inRemainMinutes)
        {
            // Whole minutes; no sign or range check is done here.
            remainMinutes = inRemainMinutes;
        }
    }
}
