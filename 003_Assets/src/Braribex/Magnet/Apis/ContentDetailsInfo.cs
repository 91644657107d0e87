using System.Collections.Generic;

namespace Braribex.Magnet.Apis
{
    // Title, author, images and stores of a content branch.
    public class ContentDetailsInfo
    {
        public string Author { get; set; }
        public string Branch { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Keys are image names compared case-sensitively by the default string comparer. The map
        /// starts empty.
        /// </summary>
        public Dictionary<string, ContentImageInfo> ImageMap { get; set; } = new Dictionary<string, ContentImageInfo>();
        public List<ContentStoreType> StoreList { get; set; } = new List<ContentStoreType>();
        public List<string> SubContentList { get; set; } = new List<string>();
        public string Title { get; set; }
    }
}
