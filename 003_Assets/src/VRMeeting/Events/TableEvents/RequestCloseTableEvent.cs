/*
 * Carries only the requesting user's identifier, readonly after construction, and matches the
 * close and remote-close messages in shape.
 */
namespace VRMeeting.Events.TableEvents
{
    #region Classes

    public class RequestCloseTableEvent
    {
        #region Members

        public readonly string requestUserId;

        #endregion // Members

        #region Constructors

        public RequestCloseTableEvent(string requestUserId)
        {
            this.requestUserId = requestUserId;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
