/*
 * Carries a user identifier and a seat index, both readonly and set once by the constructor; its
 * fields match the local release message, so the type alone distinguishes the two.
 */
#region Namespaces

   

#endregion // Namespaces

namespace VRMeeting.Events.TableEvents
{
    #region Classes

    public class RemoteReleaseSeatEvent
    {
        #region Members

        public readonly string requestUserId;
        public readonly int seatIndex;

        #endregion // Members

        #region Constructors

        public RemoteReleaseSeatEvent(string requestUserId, int seatIndex)
        {
            this.requestUserId = requestUserId;
            this.seatIndex = seatIndex;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
