using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // Thrown inside the OMC manager when a call fails.
    public class ErrorResponseException : Exception
    {
        public ErrorResponse ErrorResponse { get; private set; }

        /// <summary>
        /// A null error gives an empty message instead of failing while the exception is built.
        /// </summary>
        public ErrorResponseException(ErrorResponse errorResponse) : base(errorResponse == null ? "" : errorResponse.ToString())
        {
            ErrorResponse = errorResponse;
        }
    }
}
