/*
 * Fieldless message whose meaning lies only in its type, mirroring the disable-visualization
 * message.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class EnableSafeZoneVisualizationEvent
    {
        #region Constructors

        public EnableSafeZoneVisualizationEvent() { }

        #endregion
    }

    #endregion
}
