/*
 * Carries one mute flag, readonly after construction; true and false are both explicit values
 * chosen by the caller.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.SafeZone
{
    #region Classes

    public class SetSafeZoneMuteEvent
    {
        #region Members

        public readonly bool mute;

        #endregion

        #region Constructors

        public SetSafeZoneMuteEvent(bool mute)
        {
            this.mute = mute;
        }

        #endregion
    }

    #endregion
}
