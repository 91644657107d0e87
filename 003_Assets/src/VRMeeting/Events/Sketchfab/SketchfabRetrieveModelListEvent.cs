/*
 * Carries a model list and an isNewList flag; readonly fixes only the list reference, not its
 * contents.
 */
using System.Collections.Generic;

namespace VRMeeting.Events.Sketchfab
{
    public class SketchfabRetrieveModelListEvent
    {
        public readonly List<SketchfabModel> modelList;
        public readonly bool isNewList;

        public SketchfabRetrieveModelListEvent(List<SketchfabModel> modelList, bool isNewList) 
        {
            this.modelList = modelList;
            this.isNewList = isNewList;
        }
    }
}
