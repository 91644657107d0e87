namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show the toast after the player joined the room again.
    public class PlayerReJoinedRoomShowToastEvent
    {
    }
}
