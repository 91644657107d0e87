/*
 * Carries one panel controller reference, readonly after the constructor stores the panel
 * argument.
 */
using VRMeeting.Sketchfab.UI;

namespace VRMeeting.Events.Sketchfab
{
    public class SketchfabPanelOpenedEvent
    {
        public readonly SketchfabPanelController panelController;

        public SketchfabPanelOpenedEvent(SketchfabPanelController panel) 
        {
            panelController = panel;
        }
    }
}
