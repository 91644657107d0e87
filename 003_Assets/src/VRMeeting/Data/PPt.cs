/*
 * Per-screen models for PDF, picture and PowerPoint HLS content, each with a ForAllScreens wrapper
 * whose array starts as null. PptHlsData adds deck data to the playback position fields it
 * inherits. After its arrays are filled, PostProcess must be called to build the Pages lookup and
 * copy blob URLs onto the pages. GetHlsFullUrl chooses the stream address to play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Data
{
    public class PdfFileDataWithScreenIndex : PdfFileData
    {
        public int screenIndex;
    }

    public class PdfFileDataForAllScreens
    {
        public PdfFileDataWithScreenIndex[] screens = null;
    }

    public class PicFileData
    {
        public int id;
        public string roomId;
        public string token;
        public string data;
        /// <summary>
        /// Nullable, so a picture can have no screen assigned; the PDF and HLS models use a plain
        /// int.
        /// </summary>
        public int? screenIndex = null;
    }

    public class PicFileDataForAllScreens
    {
        public PicFileData[] screens = null;
    }

    [System.Serializable]
    public class PptHlsContainer
    {
        public int id;
        public int screenIndex;
        public string token;
        public string data;
    }

    [System.Serializable]
    public class PptHlsData : PptHlsPageIndexData
    {
        public int screenIndex; // index
        public string filename;
        public int totalPage = 0;
        public float totalVideoDuration = 0;

        public string hlsFilePath;
        public string mediaServiceURL;
        public string assetInfoId;

        public SinglePageInfo[] pageInfos;
        public SingleBlobServiceURL[] blobServiceURL;

        /// <summary>
        /// Lookup from page idx to page info. It is filled only by PostProcess and stays empty
        /// until that call.
        /// </summary>
        public Dictionary<int, SinglePageInfo> Pages = new Dictionary<int, SinglePageInfo>();

        /// <summary>
        /// Rebuilds Pages from pageInfos. For a repeated idx, only the first page is kept. Each
        /// kept page takes the Url of the last blob entry with the same idx, and keeps its old url
        /// when there is no match. For example, pages idx 1, 2, 1 with blobs idx 2 give Pages {1,
        /// 2}, and only page 2 gets a new url.
        /// </summary>
        public void PostProcess()
        {
            Pages.Clear();
            if (pageInfos != null)
            {
                for (int i = 0; i < pageInfos.Length; i++)
                {
                    if (!Pages.ContainsKey(pageInfos[i].idx))
                    {
                        if (blobServiceURL != null)
                        {
                            for (int j = 0; j < blobServiceURL.Length; j++)
                            {
                                if (blobServiceURL[j].idx == pageInfos[i].idx)
                                    pageInfos[i].url = blobServiceURL[j].Url;
                            }
                        }
                        Pages.Add(pageInfos[i].idx, pageInfos[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Prefers mediaServiceURL and falls back to hlsFilePath only when the service URL is null
        /// or empty. The fallback itself can also be null.
        /// </summary>
        public string GetHlsFullUrl()
        {
            if (string.IsNullOrEmpty(mediaServiceURL))
                return hlsFilePath;

            return mediaServiceURL;
        }
    }

    public class PptHlsDataForAllScreens
    {
        public PptHlsData[] screens = null;
    }

    [System.Serializable]
    public class SinglePageInfo
    {
        public int idx;
        public int totalSteps;
        public float transitionStartTime = 0;
        public float transitionDuration = 0;
        public float pageStartTime = 0;
        public float pageDuration = 0;

        public string exportPicFilePath;
        public string comments;
        public string url;
    }

    [System.Serializable]
    public class SingleBlobServiceURL
    {
        public string Location;
        public string Url;
        public long idx;
    }
    
    [System.Serializable]
    public class PptPageInfoData
    {
        public int idx;
        public string exportPicFilePath;
        public string comments;
    }

    /// <summary>
    /// Playback position used for page syncing, given as a seek position and timestamps for the
    /// page change and the current moment.
    /// </summary>
    [System.Serializable]
    public class PptHlsPageIndexData
    {
        public int pageIndex;
        public double playerSeekPosition = 0d;
        public double changePageTimeStamp = 0d;
        public double currentTimeStamp = 0d;
        public float currentAndChangePageDuration = 0;
    }
}
