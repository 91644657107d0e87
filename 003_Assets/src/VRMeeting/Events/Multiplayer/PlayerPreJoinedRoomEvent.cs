namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Sent just before the local player joins the room.
    /// </summary>
    public class PlayerPreJoinedRoomEvent
    {
    }
}
