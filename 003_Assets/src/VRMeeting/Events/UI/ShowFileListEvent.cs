using System;

namespace VRMeeting.Events.UI
{
    public static partial class FileOpUiEvents
    {
        // The answer of the file list api; also sent to the menus that show the files.
        [Serializable]
        public class ShowFileListEvent
        {
            /// <summary>
            /// The field name is the key the list is read by; keep it.
            /// </summary>
            public SingleFileData[] files;
        }
    }
}
