/*
 * Carries only the requesting user's identifier, set once; it matches the local close message
 * field for field, so only the type tells them apart.
 */
#region Namespaces

#endregion // Namespaces

namespace VRMeeting.Events.TableEvents
{
    #region Classes

    public class RemoteCloseTableEvent
    {
        #region Members

        public readonly string requestUserId;

        #endregion // Members

        #region Constructors

        public RemoteCloseTableEvent(string requestUserId)
        {
            this.requestUserId = requestUserId;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
