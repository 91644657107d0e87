/*
 * Carries a category list; readonly fixes only the reference, so the list's items can still be
 * added or removed.
 */
using System.Collections.Generic;

namespace VRMeeting.Events.Sketchfab
{
    public class SketchfabRetrieveCategoryListEvent
    {
        public readonly List<SketchfabCategory> categoryList;

        public SketchfabRetrieveCategoryListEvent(List<SketchfabCategory> categoryList) 
        {
            this.categoryList = categoryList;
        }
    }
}
