/*
 * Fieldless message, unlike the opened message, which carries a hand.
 */
namespace VRMeeting.Events.SyncMenu
{
    #region Classes

    public class PDSSyncMenuIsClosedEvent
    {
        #region Constructors

        public PDSSyncMenuIsClosedEvent() { }

        #endregion // Constructors 
    }

    #endregion // Classes
}
