/*
 * Empty marker type: no state, and the parameterless constructor does nothing beyond creating the
 * instance.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class DisableSafeZoneVisualizationEvent
    {
        #region Constructors

        public DisableSafeZoneVisualizationEvent() { }

        #endregion
    }

    #endregion
}
