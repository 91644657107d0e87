/*
 * Carries a user identifier, a seat index and a seat direction, set once; compared with the lock
 * message it has no seat position.
 */
#region Namespaces

    using UnityEngine;

#endregion // Namespaces

namespace VRMeeting.Events.TableEvents
{
    #region Classes

    public class OccupySeatEvent
    {
        #region Members

        public readonly string requestUserId;
        public readonly int seatIndex;
        /// <summary>
        /// Direction is a Vector3 copy, stored as given and not normalized.
        /// </summary>
        public readonly Vector3 seatDirection;

        #endregion // Members

        #region Constructors

        public OccupySeatEvent(string requestUserId, int seatIndex, Vector3 seatDirection)
        {
            this.requestUserId = requestUserId;
            this.seatIndex = seatIndex;
            this.seatDirection = seatDirection;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
