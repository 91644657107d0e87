/*
 * Carries the same panel and model pair as the author-webview message; only the type differs
 * between the two.
 */
using VRMeeting.Sketchfab.UI;

namespace VRMeeting.Events.Sketchfab
{
    public class OpenSketchfabModelInfoWebviewEvent
    {
        public readonly SketchfabPanelController panelController;
        public readonly SketchfabModel model;

        public OpenSketchfabModelInfoWebviewEvent(SketchfabPanelController panel, SketchfabModel model)
        {
            panelController = panel;
            this.model = model;
        }
    }
}
