using UnityEngine;

namespace VRMeeting.Events.Note
{
    public class WhiteboardSnapshotSaveEvent
    {
        public readonly long uid;
        /// <summary>
        /// The texture and file name are stored as given, and neither is checked for null.
        /// </summary>
        public readonly Texture2D texture2D;
        public readonly string fileName;

        public WhiteboardSnapshotSaveEvent(long inUid, Texture2D inTexture2D, string inFileName)
        {
            uid = inUid;
            texture2D = inTexture2D;
            fileName = inFileName;
        }
    }
}
