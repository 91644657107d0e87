using System;

namespace VRMeeting.Events.Sketchfab
{
    // A downloadable model of the Sketchfab store, as the model list shows it.
    [Serializable]
    public class SketchfabModel
    {
        /// <summary>
        /// Unity serializes these public fields by name, so renaming one loses stored values.
        /// </summary>
        public string uid;
        public string name;
        public string authorName;
        public string thumbnailUrl;
        public string viewerUrl;
    }
}
