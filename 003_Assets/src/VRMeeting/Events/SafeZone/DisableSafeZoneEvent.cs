/*
 * Has no fields; receiving an instance of this type is the whole signal.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class DisableSafeZoneEvent
    {
        #region Constructors

        public DisableSafeZoneEvent() { }

        #endregion
    }

    #endregion
}
