/*
 * Fieldless message; the parameterless constructor does nothing else.
 */
namespace VRMeeting.Events.Sketchfab
{
    public class SketchfabRequestMoreModelListEvent
    {
        public SketchfabRequestMoreModelListEvent() { }
    }
}
