using System;

namespace VRMeeting.Events.UI
{
    public static partial class FileOpUiEvents
    {
        // Which file to download and where to write it (empty landingPath: keep it in memory).
        [Serializable]
        public class DownloadFileBtnClickEvent
        {
            /// <summary>
            /// The field names are the serialized keys, so renaming one changes the data format.
            /// </summary>
            public string filename;
            public string underFolder;
            public string landingPath;
        }
    }
}
