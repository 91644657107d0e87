/*
 * Carries a user identifier and a name-card flag, both readonly and set once; the identifier is
 * stored unchecked, so null or empty strings pass through.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class EnterSafeZoneEvent
    {
        #region Members

        public readonly string userId;
        public readonly bool isHideNameCard;

        #endregion

        #region Constructors

        public EnterSafeZoneEvent(string userId, bool isHideNameCard)
        {
            this.userId = userId;
            this.isHideNameCard = isHideNameCard;
        }

        #endregion
    }

    #endregion
}
