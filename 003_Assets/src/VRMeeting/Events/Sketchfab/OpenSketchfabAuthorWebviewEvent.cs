/*
 * Pairs a panel controller with a model; the constructor's panel argument is stored as
 * panelController, and both references are shared, not copied.
 */
using VRMeeting.Sketchfab.UI;

namespace VRMeeting.Events.Sketchfab
{
    public class OpenSketchfabAuthorWebviewEvent
    {
        public readonly SketchfabPanelController panelController;
        public readonly SketchfabModel model;

        public OpenSketchfabAuthorWebviewEvent(SketchfabPanelController panel, SketchfabModel model)
        {
            panelController = panel;
            this.model = model;
        }
    }
}
