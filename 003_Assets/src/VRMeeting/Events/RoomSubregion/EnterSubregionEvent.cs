/*
 * Carries one region identifier string, fixed at construction; the constructor stores it as given,
 * including null or empty values.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.RoomSubregion
{
    #region Classes
    public class EnterSubregionEvent
    {
        #region Members

        public readonly string regionId;

        #endregion

        #region Constructors

        public EnterSubregionEvent(string regionId)
        {
            this.regionId = regionId;
        }

        #endregion
    }

    #endregion
}
