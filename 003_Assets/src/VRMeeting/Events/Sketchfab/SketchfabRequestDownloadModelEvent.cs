/*
 * Carries one SketchfabModel reference, set once by the constructor and shared, not copied.
 */
namespace VRMeeting.Events.Sketchfab
{
    public class SketchfabRequestDownloadModelEvent
    {
        public readonly SketchfabModel model;

        public SketchfabRequestDownloadModelEvent(SketchfabModel model) 
        {
            this.model = model;
        }
    }
}
