using System;

namespace VRMeeting.Events.UI
{
    public static partial class FileOpUiEvents
    {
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
                if (null == blobServiceURL || 0 == blobServiceURL.Length)
                {
                    return string.Empty;
                }

                for (int i = 0; i < blobServiceURL.Length; ++i)
                {
                    if (null != blobServiceURL[i] && string.Equals(blobServiceURL[i].location, inAreaKey, StringComparison.OrdinalIgnoreCase))
                    {
                        return blobServiceURL[i].url;
                    }
                }

                for (int i = 0; i < blobServiceURL.Length; ++i)
                {
                    if (null != blobServiceURL[i] && !string.IsNullOrEmpty(blobServiceURL[i].url))
                    {
                        return blobServiceURL[i].url;
                    }
                }
                return string.Empty;
            }

            // The thumbnail blob url stored in the given area; the first one when that area has none.
            public string GetThumbnailBlobUrl(string inAreaKey)
            {
                if (null == thumbnailBlobServiceURL || 0 == thumbnailBlobServiceURL.Length)
                {
                    return string.Empty;
                }

                for (int i = 0; i < thumbnailBlobServiceURL.Length; ++i)
                {
                    if (null != thumbnailBlobServiceURL[i] && string.Equals(thumbnailBlobServiceURL[i].location, inAreaKey, StringComparison.OrdinalIgnoreCase))
                    {
                        return thumbnailBlobServiceURL[i].url;
                    }
                }

                for (int i = 0; i < thumbnailBlobServiceURL.Length; ++i)
                {
                    if (null != thumbnailBlobServiceURL[i] && !string.IsNullOrEmpty(thumbnailBlobServiceURL[i].url))
                    {
                        return thumbnailBlobServiceURL[i].url;
                    }
                }
                return string.Empty;
            }
        }
    }
}
