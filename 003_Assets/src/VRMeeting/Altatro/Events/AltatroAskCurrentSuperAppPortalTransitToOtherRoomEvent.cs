namespace VRMeeting.Altatro.Events
{
    // Asks the opened super app portal to take the user to its room.
    public class AltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent
    {
    }
}
