/*
 * Pairs a user identifier with a region identifier, both readonly strings set once by the
 * constructor; neither is checked, so null or empty values pass through.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.RoomSubregion
{
    #region Classes
    public class OtherPlayerEnterSubregionEvent
    {
        #region Members

        public readonly string userId;
        public readonly string regionId;

        #endregion

        #region Constructors

        public OtherPlayerEnterSubregionEvent(string userId, string regionId)
        {
            this.userId = userId;
            this.regionId = regionId;
        }

        #endregion
    }

    #endregion
}
