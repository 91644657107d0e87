namespace VRMeeting.ViverseHome.Events
{
    // Asks to leave the dressing room.
    public class LeaveRequestFromDressingRoomEvent
    {
    }
}
