using System;

namespace Braribex.Magnet.Apis
{
    // One image of a content (by image name in ContentDetailsInfo.ImageMap) and the checksum of its file.
    public class ContentImageInfo
    {
        public string ChecksumType { get; set; }
        public string ChecksumValue { get; set; }
        /// <summary>
        /// No default is set, so this is null until assigned.
        /// </summary>
        public Uri ImageUri { get; set; }
    }
}
