using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> A panel was opened. </summary>
    public class PDSPanelOpenedEvent
    {
        /// <summary>
        /// The controller of the opened panel, stored as passed, without checks.
        /// </summary>
        public readonly PDSPanelBaseController panelController;

        public PDSPanelOpenedEvent(PDSPanelBaseController panelController)
        {
            this.panelController = panelController;
        }
    }
}
