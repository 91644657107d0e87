/*
 * Holds one panel controller reference, copied from the panel argument, with the same shape as the
 * guideline message.
 */
using VRMeeting.Sketchfab.UI;

namespace VRMeeting.Events.Sketchfab
{
    public class OpenSketchfabPrivacyWebviewEvent
    {
        public readonly SketchfabPanelController panelController;

        public OpenSketchfabPrivacyWebviewEvent(SketchfabPanelController panel)
        {
            panelController = panel;
        }
    }
}
