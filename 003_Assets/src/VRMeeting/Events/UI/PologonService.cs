using System;

namespace VRMeeting.Events.UI
{
    public static partial class FileOpUiEvents
    {
        // The polygon streaming copy of an uploaded model.
        [Serializable]
        public class PologonService
        {
            /// <summary>
            /// The field names are the serialized keys; renaming one changes the format.
            /// </summary>
            public string fileId;
            public string fileUrl;
        }
    }
}
