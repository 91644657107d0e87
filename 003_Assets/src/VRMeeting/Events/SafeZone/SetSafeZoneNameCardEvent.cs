/*
 * Carries one readonly flag, hide, copied from the constructor argument; the message has no other
 * state and no behavior.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class SetSafeZoneNameCardEvent
    {
        #region Members

        public readonly bool hide;

        #endregion

        #region Constructors

        public SetSafeZoneNameCardEvent(bool hide)
        {
            this.hide = hide;
        }

        #endregion
    }

    #endregion
}
