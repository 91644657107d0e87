/*
 * Carries one Hand, reached through the CommonComponent using directive rather than written with
 * its prefix, set once by the constructor.
 */
#region Namespaces

    using CommonComponent;

#endregion // Namespaces

namespace VRMeeting.Events.SyncMenu
{
    #region Classes

    public class PDSSyncMenuIsOpenedEvent
    {
        #region Members

        public readonly Hand handId;

        #endregion // Members

        #region Constructors

        public PDSSyncMenuIsOpenedEvent(Hand handId)
        {
            this.handId = handId;
        }

        #endregion // Constructors 
    }

    #endregion // Classes
}
