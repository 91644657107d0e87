/*
 * Carries one float height set once by the constructor, with no clamping, so any float value,
 * including negatives, is passed on.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class SetSafeZoneHeightEvent
    {
        #region Members

        public readonly float height;

        #endregion

        #region Constructors

        public SetSafeZoneHeightEvent(float height)
        {
            this.height = height;
        }

        #endregion
    }

    #endregion
}
