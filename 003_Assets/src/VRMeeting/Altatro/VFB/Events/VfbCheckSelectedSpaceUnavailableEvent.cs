namespace VRMeeting.Altatro.VFB.Events
{
    // Asks the session ui to check whether the selected space is still available.
    public class VfbCheckSelectedSpaceUnavailableEvent
    {
    }
}
