/*
 * Carries only the requesting user's identifier, readonly after construction; it has the same
 * shape as the remote-close and request-close messages.
 */
#region Namespaces

   

#endregion // Namespaces

namespace VRMeeting.Events.TableEvents
{
    #region Classes

    public class CloseTableEvent
    {
        #region Members

        public readonly string requestUserId;

        #endregion // Members

        #region Constructors

        public CloseTableEvent(string requestUserId)
        {
            this.requestUserId = requestUserId;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
