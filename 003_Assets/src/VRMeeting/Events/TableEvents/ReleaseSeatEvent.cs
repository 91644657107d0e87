/*
 * Carries a user identifier and a seat index, both readonly; the index is stored unchecked, and
 * the remote-release and remote-occupy messages share this exact shape.
 */
#region Namespaces

   

#endregion // Namespaces

namespace VRMeeting.Events.TableEvents
{
    #region Classes

    public class ReleaseSeatEvent
    {
        #region Members

        public readonly string requestUserId;
        public readonly int seatIndex;

        #endregion // Members

        #region Constructors

        public ReleaseSeatEvent(string requestUserId, int seatIndex)
        {
            this.requestUserId = requestUserId;
            this.seatIndex = seatIndex;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
