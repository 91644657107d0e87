/*
 * Carries one panel controller reference, set once from the panel argument; it matches the opened
 * message in shape.
 */
using VRMeeting.Sketchfab.UI;

namespace VRMeeting.Events.Sketchfab
{
    public class SketchfabPanelClosedEvent
    {
        public readonly SketchfabPanelController panelController;

        public SketchfabPanelClosedEvent(SketchfabPanelController panel)
        {
            panelController = panel;
        }
    }
}
