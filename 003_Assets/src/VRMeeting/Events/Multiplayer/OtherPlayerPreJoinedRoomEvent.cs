namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent just before another player joins the room.
    /// </summary>
    public class OtherPlayerPreJoinedRoomEvent
    {
    }
}
