using System;
using UnityEngine.Networking;

namespace FriendGraph
{
    // The error of a community service call: the service's own message and code, or the SDK's.
    [Serializable]
    public class ErrorResponse
    {
        public enum ErrorType
        {
            // from the backend (the service answered with an error)
            BE = 0,
            // from the community service
            CS,
            // from this SDK (request could not be sent, bad answer...)
            SDK,
            /// <summary>
            /// Failed HTTP requests get BE_ERROR, and ErrorResponseException.SDKException sets
            /// SDK_ERROR.
            /// </summary>
            BE_ERROR,
            SDK_ERROR
        }

        public string Msg;
        public string Code;
        /// <summary>
        /// Stays BE unless the body or the SDK sets it.
        /// </summary>
        public ErrorType errorType = ErrorType.BE;

        /// <summary>
        /// NonSerialized keeps Result out of JsonUtility, so a JSON body never overwrites it.
        /// </summary>
        [NonSerialized]
        public UnityWebRequest.Result Result;

        // The code as one of the SDK's error codes (an SDK error keeps its code there).
        public SDKErrorCodes SDKErrorCode
        {
            get
            {
                SDKErrorCodes code;
                // Enum.TryParse takes a member name or any integer text, even one no member has.
                // Null, empty or other text gives InternalError.
                if (!string.IsNullOrEmpty(Code) && Enum.TryParse(Code, out code))
                {
                    return code;
                }
                return SDKErrorCodes.InternalError;
            }
        }

        // The code as one of the community service's error codes.
        public CSErrorCodes CSErrorCodes
        {
            get
            {
                CSErrorCodes code;
                // The same parsing rule applies; anything unparsable gives UnknowError.
                if (!string.IsNullOrEmpty(Code) && Enum.TryParse(Code, out code))
                {
                    return code;
                }
                return CSErrorCodes.UnknowError;
            }
        }

        public override string ToString()
        {
            return $"[{errorType}] {Code}: {Msg}";
        }
    }
}
