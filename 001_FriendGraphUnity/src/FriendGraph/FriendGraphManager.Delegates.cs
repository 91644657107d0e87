using System;
using System.Collections.Generic;

namespace FriendGraph
{
    public partial class FriendGraphManager
    {
        /// <summary>Report an error of a session (or of the SDK) to the SDK error delegates of its kind.</summary>
        internal static void HandleSDKException(IUserSession session, Exception exception)
        {
            // Any other exception is wrapped as InternalError, so delegates always receive an
            // ErrorResponseException.
            ErrorResponseException e = exception as ErrorResponseException
                ?? ErrorResponseException.SDKException(SDKErrorCodes.InternalError, exception != null ? exception.Message : "unknown error");
            _logger.LogException(e);

            // The error is logged before this check, so it still reaches the log when no manager
            // exists.
            FriendGraphManager manager = Instance;
            if (manager == null)
            {
                return;
            }
            if (session is Business.BusinessFriendGraphSession businessSession)
            {
                manager.OnBusinessSDKError(businessSession, e);
            }
            else
            {
                // Any non-business session, or null, goes to the community delegates. A session of
                // another type arrives as null.
                manager.OnSDKError(session as FriendGraphSession, e);
            }
        }

        /// <summary>Call invoke on every listener registered for T or for an interface that extends it.</summary>
        public void InvorkDelegate<T>(Action<T> invoke)
        {
            if (invoke == null)
            {
                return;
            }

            // One listener throwing is logged and does not stop the rest.
            List<T> listeners = _delegatesTable.GetEntriesOf<T>();
            foreach (T listener in listeners)
            {
                try
                {
                    invoke(listener);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                }
            }
        }
    }
}
