using System;
using WebSocketSharp;

namespace FriendGraph
{
    // Thrown by the SDK when a request or the websocket fails; carries the ErrorResponse given to the FailedCallback.
    public class ErrorResponseException : Exception
    {
        /// <summary>
        /// Never null once constructed.
        /// </summary>
        public ErrorResponse ErrorResponse { get; private set; }

        /// <summary>
        /// A null response still gives a usable exception: the message "unknown error" and an empty
        /// ErrorResponse.
        /// </summary>
        public ErrorResponseException(ErrorResponse errorResponse)
            : base(errorResponse != null ? errorResponse.ToString() : "unknown error")
        {
            ErrorResponse = errorResponse ?? new ErrorResponse();
        }

        /// <summary>
        /// Errors raised by the SDK itself are typed SDK_ERROR, apart from the BE_ERROR of failed
        /// requests.
        /// </summary>
        public static ErrorResponseException SDKException(SDKErrorCodes code, string message)
        {
            ErrorResponse res = new ErrorResponse();
            // The code is stored as its integer text, which SDKErrorCode parses back with
            // Enum.TryParse.
            res.Code = ((int)code).ToString();
            res.Msg = message;
            res.errorType = ErrorResponse.ErrorType.SDK_ERROR;
            return new ErrorResponseException(res);
        }

        public static ErrorResponseException InvaidAccountIDException(string accountID)
        {
            return SDKException(SDKErrorCodes.InvaidAccountID, $"invalid account id: {accountID}");
        }

        public static ErrorResponseException SessionCloseException(string accountID)
        {
            return SDKException(SDKErrorCodes.SessionClose, $"session of {accountID} is closed");
        }

        public static ErrorResponseException WebSocketNotFoundException(string accountID)
        {
            return SDKException(SDKErrorCodes.WebSocketNotFound, $"no websocket connection for {accountID}");
        }

        public static ErrorResponseException WebSocketInvaidStatusException(string accountID)
        {
            return SDKException(SDKErrorCodes.WebSocketInvaidStatus, $"websocket of {accountID} is not connected");
        }

        public static ErrorResponseException WebSocketResponseErrorException(string accountID, string response)
        {
            return SDKException(SDKErrorCodes.WebSocketResponseError, $"websocket of {accountID} answered an error: {response}");
        }

        /// <summary>
        /// The close code and reason go into Msg only; Code is always WebSocketClose.
        /// </summary>
        public static ErrorResponseException WebSocketCloseException(string accountID, CloseStatusCode code, string reason)
        {
            return SDKException(SDKErrorCodes.WebSocketClose, $"websocket of {accountID} closed ({code}): {reason}");
        }

        public static ErrorResponseException WebSocketReconnectFailException(string accountID)
        {
            return SDKException(SDKErrorCodes.WebSocketReconnectFail, $"websocket of {accountID} could not reconnect");
        }
    }
}
