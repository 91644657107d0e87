using System;

namespace VRMeeting.Events.Sketchfab
{
    // A model category of the Sketchfab store.
    [Serializable]
    public class SketchfabCategory
    {
        /// <summary>
        /// Unity serializes these public fields by name, so renaming one loses stored values.
        /// </summary>
        public string uid;
        public string name;
        public string slug;
    }
}
