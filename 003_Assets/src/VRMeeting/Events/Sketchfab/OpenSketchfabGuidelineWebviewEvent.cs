/*
 * Carries only the panel controller reference, stored from the panel argument and readonly
 * afterwards.
 */
using VRMeeting.Sketchfab.UI;

namespace VRMeeting.Events.Sketchfab
{
    public class OpenSketchfabGuidelineWebviewEvent
    {
        public readonly SketchfabPanelController panelController;

        public OpenSketchfabGuidelineWebviewEvent(SketchfabPanelController panel) 
        {
            panelController = panel;
        }
    }
}
