/*
 * Carries a user identifier, a seat index and a seat direction, each set once; it has the same
 * fields as the occupy-seat message.
 */
using UnityEngine;

namespace VRMeeting.Events.TableEvents
{
    public class RequestTeleportEnterSeatEvent
    {
        #region Members

        public readonly string requestUserId;
        public readonly int seatIndex;
        /// <summary>
        /// The direction is copied as given, neither normalized nor checked against a zero vector.
        /// </summary>
        public readonly Vector3 seatDirection;

        #endregion // Members

        #region Constructors

        public RequestTeleportEnterSeatEvent(string requestUserId, int seatIndex, Vector3 seatDirection)
        {
            this.requestUserId = requestUserId;
            this.seatIndex = seatIndex;
            this.seatDirection = seatDirection;
        }

        #endregion // Constructors
    }
}
