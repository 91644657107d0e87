using System;

namespace VRMeeting.Events.UI
{
    public static partial class FileOpUiEvents
    {
        // One file of the user's cloud storage, as the file list api returns it.
        [Serializable]
        public class SingleFileData
        {
            public string name;
            public string underFolder;
            public string category;
            public string s3Key;
            public string thumbnailS3Key;
            /// <summary>
            /// The size and both timestamps are long rather than int, so sizes of 2 GB and over
            /// still fit.
            /// </summary>
            public long size;
            public long lastWriteTimeStamp;
            public long createTimeStamp;
            public bool isAzureMedia;
            public bool is360Video;
            /// <summary>
            /// GetBlobUrl and GetThumbnailBlobUrl on this object pick a url by area key.
            /// </summary>
            public FileBlobInfoData blobData;
        }
    }
}
