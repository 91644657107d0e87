/*
 * Holds no data; the request is expressed by the type alone.
 */
namespace VRMeeting.Events.Sketchfab
{
    public class SketchfabRequestCategoryListEvent
    {
        public SketchfabRequestCategoryListEvent() { }
    }
}
