using System;

namespace VRMeeting.Events.UI
{
    public static partial class FileOpUiEvents
    {
        /// <summary>
        /// The public field names are the serialized keys, so renaming one changes the data format.
        /// </summary>
        [Serializable]
        public class FileBlobInfoData
        {
            public string filename;
            public BlobInfo[] blobServiceURL;
            public BlobInfo[] thumbnailBlobServiceURL;
            public string cdnServiceURL;
            public string[] cdnURLForPlatforms;
            public PologonService pologonService;
            public S3KeyData[] s3Keys;
            public bool is360Img;
            public string SketchfabId;
            public string SketchfabMetadata;

            // The blob url stored in the given area; the first one when that area has none.
            public string GetBlobUrl(string inAreaKey)
            {
                return GetUrl(blobServiceURL, inAreaKey);
            }

            // The thumbnail blob url stored in the given area; the first one when that area has none.
            public string GetThumbnailBlobUrl(string inAreaKey)
            {
                return GetUrl(thumbnailBlobServiceURL, inAreaKey);
            }

            private static string GetUrl(BlobInfo[] infos, string inAreaKey)
            {
                // A null or empty array gives string.Empty, never null.
                if (null == infos || 0 == infos.Length)
                {
                    return string.Empty;
                }

                for (int i = 0; i < infos.Length; ++i)
                {
                    // The first entry whose area matches wins, and its url is returned as it is,
                    // even when null or empty. The fallback below is then not tried.
                    if (null != infos[i] && string.Equals(infos[i].location, inAreaKey, StringComparison.OrdinalIgnoreCase))
                    {
                        return infos[i].url;
                    }
                }

                // Fallback: the first non-null entry with a non-empty url, in array order. For
                // example, entries us:"" and eu:"b" with key "jp" give "b".
                for (int i = 0; i < infos.Length; ++i)
                {
                    if (null != infos[i] && !string.IsNullOrEmpty(infos[i].url))
                    {
                        return infos[i].url;
                    }
                }
                // Reached when every entry is null or has no url.
                return string.Empty;
            }
        }
    }
}
