namespace FriendGraph
{
    // Base of the websocket notification arguments.
    public interface INotificationEventArgsBase
    {
    }
}
