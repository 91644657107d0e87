using System;

namespace VRMeeting.Events.UI
{
    public static partial class FileOpUiEvents
    {
        // The storage key of one converted page of a file (a pdf page).
        [Serializable]
        public class S3KeyData
        {
            /// <summary>
            /// The field name is the serialized key; renaming it changes the format.
            /// </summary>
            public string s3Key;
        }
    }
}
