/*
 * Internal handler given a session, int kind and code, and a raw JSON string.
 */
namespace FriendGraph
{
    internal interface INotificationListener
    {
        void HandleMessage(IUserSession session, int kind, int code, string resJsonStr);
    }
}
