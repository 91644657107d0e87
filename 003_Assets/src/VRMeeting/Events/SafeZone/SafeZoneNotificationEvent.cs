/*
 * Pairs a user identifier with a string key, strKey, both readonly and set once; the constructor
 * stores both unchanged, leaving any use of the key to receivers.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class SafeZoneNotificationEvent
    {
        #region Members

        public readonly string userId;
        public readonly string strKey;

        #endregion

        #region Constructors

        public SafeZoneNotificationEvent(string userId, string strKey)
        {
            this.userId = userId;
            this.strKey = strKey;
        }

        #endregion
    }

    #endregion
}
