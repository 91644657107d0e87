/*
 * Carries a user identifier and a seat index, readonly after construction; unlike the enter
 * message, it has no direction field.
 */
namespace VRMeeting.Events.TableEvents
{
    public class RequestTeleportExitSeatEvent
    {
        #region Members

        public readonly string requestUserId;
        public readonly int seatIndex;

        #endregion // Members

        #region Constructors

        public RequestTeleportExitSeatEvent(string requestUserId, int seatIndex)
        {
            this.requestUserId = requestUserId;
            this.seatIndex = seatIndex;
        }

        #endregion // Constructors
    }
}
