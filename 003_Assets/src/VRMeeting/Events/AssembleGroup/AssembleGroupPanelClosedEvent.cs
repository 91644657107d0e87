using VRMeeting.AssembleGroup.UI;

namespace VRMeeting.Events.AssembleGroup
{
    public class AssembleGroupPanelClosedEvent
    {
        /// <summary>
        /// Controller of the panel that was closed, so listeners can tell panels apart.
        /// </summary>
        public readonly AssembleGroupPanelController panelController;

        public AssembleGroupPanelClosedEvent(AssembleGroupPanelController inPanelController)
        {
            panelController = inPanelController;
        }
    }
}
