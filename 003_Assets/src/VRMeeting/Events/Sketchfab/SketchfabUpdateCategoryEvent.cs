/*
 * Carries one SketchfabCategory value, set once by the constructor and readonly afterwards.
 */
namespace VRMeeting.Events.Sketchfab
{
    public class SketchfabUpdateCategoryEvent
    {
        public readonly SketchfabCategory category;

        public SketchfabUpdateCategoryEvent(SketchfabCategory category) 
        {
            this.category = category;
        }
    }
}
