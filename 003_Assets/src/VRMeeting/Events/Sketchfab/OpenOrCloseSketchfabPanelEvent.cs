/*
 * Fieldless message; its empty constructor only creates the instance.
 */
namespace VRMeeting.Events.Sketchfab
{
    public class OpenOrCloseSketchfabPanelEvent
    {
        public OpenOrCloseSketchfabPanelEvent()
        {
        }

    }
}
