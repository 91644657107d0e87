/*
 * Carries one search key string, stored exactly as given, with no trimming or null check.
 */
#region Namespaces

#endregion

namespace VRMeeting.Events.Sketchfab
{
    public class SketchfabRequestSearchEvent
    {
        public readonly string searchKey;

        public SketchfabRequestSearchEvent(string searchKey) 
        {
            this.searchKey = searchKey;
        }
    }
}
