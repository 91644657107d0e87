using System.Collections.Generic;

namespace Braribex.Magnet.Apis
{
    // The longer texts, channels and previews of a content branch.
    public class ContentDetailsExtraInfo
    {
        public string Branch { get; set; }
        /// <summary>
        /// Both lists start empty, so a new instance can be read or added to without a null check.
        /// </summary>
        public List<ContentChannelType> ChannelList { get; set; } = new List<ContentChannelType>();
        public string Description { get; set; }
        public string Developer { get; set; }
        public string Id { get; set; }
        public List<ContentPreviewInfo> PreviewList { get; set; } = new List<ContentPreviewInfo>();
        public string Publisher { get; set; }
        public string ReleaseNote { get; set; }
    }
}
