using System;

namespace VRMeeting.Events.UI
{
    public static partial class FileOpUiEvents
    {
        // One storage location of a file: the area key and the url of the blob in that area.
        [Serializable]
        public class BlobInfo
        {
            /// <summary>
            /// GetUrl matches this against an area key, ignoring case.
            /// </summary>
            public string location;
            public string url;
            // page index, for files stored one page a blob
            public int idx;
        }
    }
}
