/*
 * Completion callbacks for FriendGraphSession requests, with an optional typed response.
 */
namespace FriendGraph
{
    public delegate void CompletedCallback(FriendGraphSession session, long requestTime);

    public delegate void CompletedCallback<T>(FriendGraphSession session, long requestTime, T response);
}
