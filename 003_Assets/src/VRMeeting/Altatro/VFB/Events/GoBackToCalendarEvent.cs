namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to go back to the calendar.
    public class GoBackToCalendarEvent
    {
    }
}
