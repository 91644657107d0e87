using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> A panel was closed. </summary>
    public class PDSPanelClosedEvent
    {
        /// <summary>
        /// The controller of the closed panel, stored as passed, without checks.
        /// </summary>
        public readonly PDSPanelBaseController panelController;

        public PDSPanelClosedEvent(PDSPanelBaseController panelController)
        {
            this.panelController = panelController;
        }
    }
}
