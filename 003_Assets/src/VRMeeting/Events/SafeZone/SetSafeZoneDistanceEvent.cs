/*
 * Carries one float distance, fixed at construction; the constructor applies no bounds, so zero,
 * negative or NaN values pass through unchanged.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class SetSafeZoneDistanceEvent
    {
        #region Members

        public readonly float distance;

        #endregion

        #region Constructors

        public SetSafeZoneDistanceEvent(float distance)
        {
            this.distance = distance;
        }

        #endregion
    }

    #endregion
}
