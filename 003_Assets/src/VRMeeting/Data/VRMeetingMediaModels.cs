/*
 * Data shapes for HLS movie playback state, per-screen movie and PDF records, and PDF page and
 * blob entries.
 */
using UnityEngine;
using VRMeeting.Session;

namespace VRMeeting.Data
{
    [System.Serializable]
    public class MovieHlsData
    {
        public string filename;
        public string underFolder;
        public float totalVideoDuration;
        public string hlsFilePath;
        public string mediaServiceURL;
        public string hlsUrl;
        public string assetInfoId;
        public long movieStartTime;
        /// <summary>
        /// 没有存到数据库，用来记录/回传client影片目前进行到哪里了（client发送命令进来时，server在回给其他人，收到此命令的client端要seek到这里所记录的时间点）
        /// </summary>
        public long currentTime;
        public bool is360Video;

        /// <summary>
        /// Prefers mediaServiceURL and falls back to hlsUrl only when it is null or empty;
        /// hlsFilePath is not consulted.
        /// </summary>
        public string GetHlsFullUrl()
        {
            if (string.IsNullOrEmpty(mediaServiceURL))
            {
                return hlsUrl;
            }

            return mediaServiceURL;
        }

        /// <summary>
        /// Lists only filename and the two time fields, for logging.
        /// </summary>
        public override string ToString()
        {
            return $"MovieHlsData -- filename:{filename} , movieStartTime:{movieStartTime}, currentTime: {currentTime}";
        }
    }



    /// <summary>
    /// jsonData in MovFile at database
    /// </summary>
    public class MovFileData
    {
        public int id;
        public string roomId;
        public string token;
        public string data;
        /// <summary>
        /// Nullable, so a record can carry no screen index at all, which is distinct from screen 0.
        /// </summary>
        public int? screenIndex;

    }

    public class MovFileDataForAllScreens
    {
        public MovFileData[] screens;
    }

    public class PdfFileData
    {
        public int pageIndex;
        public float moveX;
        public float moveY;
        public float scale;

        public string ownerId;
        public string filename;
        public int totalPage;
        public string underFolder;

        public PdfPageInfoData[] pageInfos;
        /// <summary>
        /// Holds PdfBlobInfoData entries, each pairing a page idx with a Url, alongside the
        /// exported picture paths in pageInfos.
        /// </summary>
        public PdfBlobInfoData[] blobServiceURL;
    }

    public class PdfPageInfoData
    {

        public int idx;
        public string exportPicFilePath;
    }

    public class PdfBlobInfoData
    {
        public int idx;

        public string Url;
    }
}
