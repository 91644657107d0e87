/*
 * Holds no data; unlike the panel-button message it names no button.
 */
namespace VRMeeting.Events.SyncMenu
{
    #region Classes

    public class PDSToolButtonSelectedEvent
    {
        #region Constructors

        public PDSToolButtonSelectedEvent() { }

        #endregion // Constructors 
    }

    #endregion // Classes
}
