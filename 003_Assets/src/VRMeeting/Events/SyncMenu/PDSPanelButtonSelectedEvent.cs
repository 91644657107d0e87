/*
 * Carries the selected panel button as a PDSIPanelButtonMenuController reference from
 * VRMeeting.SyncMenu.Panel; the constructor stores it unchanged, and the referenced object is
 * shared, not copied.
 */
#region Namespaces

    using VRMeeting.SyncMenu.Panel;

#endregion // Namespaces

namespace VRMeeting.Events.SyncMenu
{
    #region Classes

    public class PDSPanelButtonSelectedEvent
    {
        #region Members

        public readonly PDSIPanelButtonMenuController selectedPanelButton;

        #endregion // Members

        #region Constructors

        public PDSPanelButtonSelectedEvent(PDSIPanelButtonMenuController selectedPanelButton)
        {
            this.selectedPanelButton = selectedPanelButton;
        }

        #endregion // Constructors 
    }

    #endregion // Classes
}
