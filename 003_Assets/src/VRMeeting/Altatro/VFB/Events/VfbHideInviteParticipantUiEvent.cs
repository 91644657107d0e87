namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to hide the invite participant ui.
    public class VfbHideInviteParticipantUiEvent
    {
    }
}
