/*
 * Holds no data; the type alone tells receivers what happened.
 */
namespace VRMeeting.Events.SyncMenu
{
    #region Classes

    public class PDSStatusMenuOpenedEvent
    {
        #region Constructors

        public PDSStatusMenuOpenedEvent() { }

        #endregion // Constructors 
    }

    #endregion // Classes
}
