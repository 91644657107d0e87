using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Sketchfab;

namespace VRMeeting.Sketchfab.UI
{
    // The Sketchfab model browser panel; tells the others when it opens and closes.
    public class SketchfabPanelController : MonoBehaviour
    {
        private void OnEnable()
        {
            // Sent on every enable, including the first one right after Instantiate.
            EventBus.TriggerEvent(new SketchfabPanelOpenedEvent(this));
        }

        private void OnDisable()
        {
            // Sent on every disable, including the one that comes before Destroy.
            EventBus.TriggerEvent(new SketchfabPanelClosedEvent(this));
        }
    }
}
