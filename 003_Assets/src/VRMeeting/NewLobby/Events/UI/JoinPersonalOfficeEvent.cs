namespace VRMeeting.NewLobby.Events.UI
{
    // The local user joined his personal office.
    public class JoinPersonalOfficeEvent
    {
    }
}
