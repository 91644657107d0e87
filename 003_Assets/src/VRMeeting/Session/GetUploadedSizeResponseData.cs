using System;

namespace VRMeeting.Session
{
    // How much the user has uploaded to the room files and how much may be uploaded, in bytes.
    [Serializable]
    public class GetUploadedSizeResponseData
    {
        public long UploadedSize;
        /// <summary>
        /// Both are longs, so sizes past 2 GiB fit; for example, 300 uploaded of 1000 leaves 700.
        /// </summary>
        public long SizeLimit;
    }
}
