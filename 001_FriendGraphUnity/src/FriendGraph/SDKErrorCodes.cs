/*
 * SDK error codes. Zero means no error, and each failure is a distinct negative number from -1 to
 * -16, unlike the five-digit positive values in CSErrorCodes.
 */
namespace FriendGraph 
{
    public enum SDKErrorCodes
    {
        NoError = 0,
        InvaidTimeStamp = -1,
        InvaidArgument = -2,
        Timeout = -3,
        InvaidIri = -4,
        SessionClose = -5,
        WebSocketInvaidStatus = -6,
        WebSocketNotFound = -7,
        WebSocketClose = -8,
        WebSocketOpenFail = -9,
        WebSocketReconnectFail = -10,
        WebSocketResponseError = -11,
        InvaidAccountID = -12,
        InvaidBRARIBEXToken = -13,
        InternalError = -14,
        SessionNotExist = -15,
        BusinessSessionNotFound = -16,
    }
}
