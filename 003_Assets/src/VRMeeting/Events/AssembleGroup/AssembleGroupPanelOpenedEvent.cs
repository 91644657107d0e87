using VRMeeting.AssembleGroup.UI;

namespace VRMeeting.Events.AssembleGroup
{
    public class AssembleGroupPanelOpenedEvent
    {
        /// <summary>
        /// Controller of the panel that was opened, so listeners can tell panels apart.
        /// </summary>
        public readonly AssembleGroupPanelController panelController;

        public AssembleGroupPanelOpenedEvent(AssembleGroupPanelController inPanelController)
        {
            panelController = inPanelController;
        }
    }
}
