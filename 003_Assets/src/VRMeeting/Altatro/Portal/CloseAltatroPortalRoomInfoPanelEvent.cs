namespace VRMeeting.Altatro.Portal
{
    // Asks to close the room info panel of the portal.
    public class CloseAltatroPortalRoomInfoPanelEvent
    {
    }
}
