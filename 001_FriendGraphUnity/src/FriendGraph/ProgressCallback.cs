/*
 * Reports float progress and the request time for a FriendGraphSession request.
 */
namespace FriendGraph
{
    public delegate void ProgressCallback(FriendGraphSession session, long requestTime, float progress);
}
