/*
 * Carries nothing; the type alone tells receivers which message arrived.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class EnableSafeZoneEvent
    {
        #region Constructors

        public EnableSafeZoneEvent() { }

        #endregion
    }

    #endregion
}
