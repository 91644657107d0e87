/*
 * Failure callback for FriendGraphSession requests, carrying the request time and an
 * ErrorResponse.
 */
namespace FriendGraph
{
    public delegate void FailedCallback(FriendGraphSession session, long requestTime, ErrorResponse errorResponse);
}
