/*
 * Carries only the user identifier, readonly after construction; unlike the enter message it has
 * no name-card flag.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class LeaveSafeZoneEvent
    {
        #region Members

        public readonly string userId;

        #endregion

        #region Constructors

        public LeaveSafeZoneEvent(string userId)
        {
            this.userId = userId;
        }

        #endregion
    }

    #endregion
}
