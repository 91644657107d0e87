/*
 * Carries a user identifier, a seat index, and a seat position and direction, each set once by the
 * constructor.
 */
#region Namespaces

    using UnityEngine;

#endregion // Namespaces

namespace VRMeeting.Events.TableEvents
{
    #region Classes

    public class LockToSeatEvent
    {
        #region Members

        public readonly string requestUserId;
        /// <summary>
        /// The index is stored as given; nothing here checks it against a seat count, so negative
        /// values pass through.
        /// </summary>
        public readonly int seatIndex;
        public readonly Vector3 seatPosition;
        public readonly Vector3 seatDirection;

        #endregion // Members

        #region Constructors

        public LockToSeatEvent(string requestUserId, int seatIndex, Vector3 seatPosition, Vector3 seatDirection)
        {
            this.requestUserId = requestUserId;
            this.seatIndex = seatIndex;
            this.seatPosition = seatPosition;
            this.seatDirection = seatDirection;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
