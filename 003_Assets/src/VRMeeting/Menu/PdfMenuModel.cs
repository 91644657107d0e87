/*
 * Tracks one open PDF (file, folder, page, pan offsets, zoom and optional per-page blob links) and
 * fetches rendered pages for it. When a direct URL is known, either from the per-page blob list or
 * from a one-shot shared URL, the page is downloaded into a temp folder under
 * Application.persistentDataPath. Otherwise a page request goes to the web service. OpenPdfFile
 * starts at page 1 with default view values, and ShowPdf jumps to a given page and view.
 * UpdatePageInfo moves within 1..totalPageNum. Failures are logged and raised as
 * FileRequestErrorEvent.
 */
using System;
using VRMeeting.Data;
using VRMeeting.Enums;
using UnityEngine;
using static VRMeeting.Events.UI.FileOpUiEvents;
using System.IO;
using CommonComponent;
using VRMeeting.Events.UI;
using VRMeeting.Events.Whiteboard;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Pdf menu model
    /// </summary>
    public class PdfMenuModel : MonoBehaviour
    {
        private string filename;
        /// <summary>
        /// file name
        /// </summary>
        public string Filename { get { return filename; } }

        private string underFolder;
        /// <summary>
        /// What folder the file is under
        /// </summary>
        public string UnderFolder { get { return underFolder; } }

        /// <summary>
        /// Pages are 1-based. The index starts at 1, and OpenPdfFile resets it to 1.
        /// </summary>
        private int currentPageIndex = 1;
        /// <summary>
        /// Current page index
        /// </summary>
        public int CurrentPageIndex { get { return currentPageIndex; } }

        /// <summary>
        /// Stays 0 until ParseTotalPageNum or the setter runs; UpdatePageInfo uses it as the upper
        /// bound for PageNext.
        /// </summary>
        private int totalPageNum;
        /// <summary>
        /// total page number
        /// </summary>
        public int TotalPageNum { get { return totalPageNum; } set { totalPageNum = value; } }

        /// <summary>
        /// The pan and zoom fields are sent with page requests from RequestPdfPageIndex.
        /// OpenPdfFile and ClosePdf send 0, 0 and 1 instead without changing these fields.
        /// </summary>
        private float moveX;
        /// <summary>
        /// Move x(Percent)
        /// </summary>
        public float MoveX { get { return moveX; } set { moveX = value; } }

        private float moveY;
        /// <summary>
        /// Move y(Percent)
        /// </summary>
        public float MoveY { get { return moveY; } set { moveY = value; } }

        private float scale = 1f;
        /// <summary>
        /// Scale
        /// </summary>
        public float Scale { get { return scale; } set { scale = value; } }

        /// <summary>
        /// Per-page blob links set by OpenPdfFile. They are kept across page changes so
        /// RequestPdfPageIndex can download directly, and ShowPdf does not replace them.
        /// </summary>
        private FileOpUiEvents.FileBlobInfoData blobInfoData;

        /// <summary>
        /// One-shot URL set by ShowPdf. It takes priority over the blob lookup and is cleared once
        /// a download uses it.
        /// </summary>
        private string otherShareBlobUrl = string.Empty;

        /// <summary>
        /// Open Pdf file from cloud
        /// </summary>
        /// <param name="inFilename">file name</param>
        /// <param name="inUnderFolder">What folder the file is under</param>
        /// <param name="inCompleteCb">Request complete callback</param>
        public void OpenPdfFile(string inFilename, string inUnderFolder, FileOpUiEvents.FileBlobInfoData inBlobData, WebRequestDownloadComplete inCompleteCb)
        {
            Debug.Log($"[PdfMenuModel::OpenPdfFile]");

            filename = inFilename;
            underFolder = inUnderFolder;

            string url = string.Empty;
            blobInfoData = inBlobData;
            //request page url
            FilePdfInputData uploadData = new FilePdfInputData();
            uploadData.version = Version.GetFullVersion();
            uploadData.filepath = inFilename;
            uploadData.underFolder = inUnderFolder;
            // CurrentFileRoomData is read without a null check, unlike in GetPdfTotalPageNum, so a
            // file room must be active.
            uploadData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            uploadData.IsShare = false;
            uploadData.moveX = 0f;
            uploadData.moveY= 0f;
            uploadData.scale = 1f;
            // The request data is always filled in, but it is only sent when no direct page URL is
            // found below.
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                uploadData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                uploadData.Uid = "1";
            }
            uploadData.PageIndex = 1;

            // Only page 1 is looked up here. If the blob list has no entry with idx 1, the URL
            // stays empty and the web service path is used.
            if(blobInfoData != null && blobInfoData.blobServiceURL != null)
            {
                url = GetUrlByPageIndex(1);
                Debug.Log($"[PdfMenuModel::OpenPdfFile] Has blob, got url : {url}");
            }
            if(!string.IsNullOrEmpty(url))
            {
                DownloadPdfPageFromUrl(inFilename, inUnderFolder, url, inCompleteCb);
            }
            else
            {
                Debug.Log($"[PdfMenuModel::OpenPdfFile] Has no blob URL");
                VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                helper.OpenPdfPageIndexRequest(uploadData, inCompleteCb, OnOpenPdfRequestComplete, OnOpenPdfRequestError);
            }
            
            // Set after the fetch is started; the value is always 1 on this path.
            currentPageIndex = uploadData.PageIndex;
        }

        private void OnOpenPdfRequestComplete(string str)
        {

        }

        private void OnOpenPdfRequestError(string str)
        {
            Debug.LogError($"[PdfMenuModel::OnOpenPdfRequestError] Error:{str}");
            EventBus.TriggerEvent(new FileRequestErrorEvent());
        }

        /// <summary>
        /// Unlike OpenPdfFile, this keeps the existing blobInfoData, so pages of a file opened
        /// earlier can still resolve through its blob list.
        /// </summary>
        public void ShowPdf(string inFilename, string inUnderFolder, int inPageIndex, float inMoveX, float inMoveY, float inScale, WebRequestDownloadComplete inCb, string inOtherShareBlobUrl)
        {
            Debug.Log($"[PdfMenuModel::ShowPdf] Filename : {inFilename}, under folder :{inUnderFolder}, page index : {inPageIndex}");

            filename = inFilename;
            currentPageIndex = inPageIndex;
            underFolder = inUnderFolder;
            moveX = inMoveX;
            moveY = inMoveY;
            scale = inScale;
            otherShareBlobUrl = inOtherShareBlobUrl;

            RequestPdfPageIndex(inCb);
        }

        /// <summary>
        /// Request Pdf page index
        /// </summary>
        /// <param name="inCompleteCb"></param>
        public void RequestPdfPageIndex(WebRequestDownloadComplete inCompleteCb)
        {
            Debug.Log($"[PdfMenuModel::RequestPdfPageIndex] move x : {moveX}, move y : {moveY}, scale : {scale}");

            FilePdfInputData uploadData = new FilePdfInputData();
            uploadData.version = Version.GetFullVersion();
            uploadData.filepath = filename;
            uploadData.underFolder = underFolder;

            uploadData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // The request carries the current page, offsets and scale; IsShare is not set here.
            uploadData.PageIndex = currentPageIndex;
            uploadData.moveX = moveX;
            uploadData.moveY = moveY;
            uploadData.scale = scale;
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                uploadData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                uploadData.Uid = "1";
            }

            string url = string.Empty;
            if (blobInfoData != null && blobInfoData.blobServiceURL != null)
            {
                url = GetUrlByPageIndex(currentPageIndex);
                Debug.Log($"[PdfMenuModel::RequestPdfPageIndex] Has blob, got url : {url}");
            }

            // A non-empty shared URL overrides any blob URL found above. Example: if the blob list
            // has an entry for page 3 and otherShareBlobUrl is set, page 3 is downloaded from the
            // shared URL.
            if(!string.IsNullOrEmpty(otherShareBlobUrl))
            {
                url = otherShareBlobUrl;
            }

            if(!string.IsNullOrEmpty(url))
            {
                 DownloadPdfPageFromUrl(uploadData.filepath, uploadData.underFolder, url, inCompleteCb);
                // Cleared after its first use, so the next page change falls back to the blob list
                // or the web service.
                otherShareBlobUrl = string.Empty;
            }
            else
            {
                Debug.Log($"[PdfMenuModel::RequestPdfPageIndex] Has no blob URL");
                VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                helper.OpenPdfPageIndexRequest(uploadData, inCompleteCb, OnOpenPdfPageIndexComplete, OnOpenPdfPageIndexError);
            }

        }

        private void OnOpenPdfPageIndexComplete(string str)
        {

        }

        private void OnOpenPdfPageIndexError(string str)
        {
            Debug.LogError("[PdfMenuModel::OnOpenPdfPageIndexError] Err: " + str);
            EventBus.TriggerEvent(new FileRequestErrorEvent());
        }

        /// <summary>
        /// Acquire total pages(file for page 1)
        /// </summary>
        /// <param name="completeCb"></param>
        /// <returns></returns>
        public bool GetPdfTotalPageNum(CallbackDefs.StringDelegate completeCb)
        {
            // Returns false without sending anything when no file room is active; true only means
            // the request was started, and the reply goes to completeCb.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
            {
                Debug.Log("[PdfMenuModel][GetPdfTotalPageNum] CurrentFileRoomData is null");
                return false;
            }

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            FileAndTokenData inData = new FileAndTokenData();
            inData.filepath = filename;
            inData.underFolder = underFolder;
            inData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            helper.GetPdfTotalPagesRequest(inData, completeCb, OnGetPdfTotalPageRequestError);
            return true;
        }

        private void OnGetPdfTotalPageRequestError(string str)
        {
            Debug.LogError("[PdfMenuModel::OnGetPdfTotalPageRequestError] Error: " + str);
            EventBus.TriggerEvent(new FileRequestErrorEvent());
        }

        /// <summary>
        /// Parse total page num
        /// </summary>
        /// <param name="str"></param>
        public void ParseTotalPageNum(string str)
        {
            // TryParse writes 0 when it fails, so the fallback below is needed. Example: "12"
            // gives 12, while null or "12 pages" give 1.
            if (!int.TryParse(str, out totalPageNum))
            {
                // Set page number to 1 if parse failed
                totalPageNum = 1;
            }

        }

        /// <summary>
        /// update page index info, when receive MSG_FILE_CHANGE_PAGE
        /// </summary>
        public void UpdatePageInfo(PageAct pageAct)
        {
            switch (pageAct)
            {
                case PageAct.PagePrev:
                    // Example: page 4 goes to 3, and page 1 stays at 1.
                    if (currentPageIndex > 1)
                    {
                        currentPageIndex--;
                    }
                    else
                    {
                        currentPageIndex = 1;
                    }
                    break;
                case PageAct.PageNext:
                    // Example with 10 pages: page 9 goes to 10, and page 10 stays at 10.
                    // totalPageNum must be set before PageNext is used, since at its default of 0
                    // the page becomes 0.
                    if (currentPageIndex < totalPageNum)
                    {
                        currentPageIndex++;
                    }
                    else
                    {
                        currentPageIndex = totalPageNum;
                    }
                    break;
            }

        }

        /// <summary>
        /// Close pdf
        /// </summary>
        /// <param name="inCb"></param>
        /// <param name="inErrorCb"></param>
        public void ClosePdf(bool isShared, bool immediatelyRequest, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[PdfMenuModel::ClosePdf]");
            // The close event is raised before the request is built, so listeners hear of the
            // close whatever the request's outcome.
            EventBus.TriggerEvent(new CloseFileRequestEvent());

            FilePdfInputData uploadData = new FilePdfInputData();
            uploadData.version = Version.GetFullVersion();
            uploadData.filepath = filename;
            uploadData.underFolder = underFolder;
            uploadData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // The request resets offsets and scale to defaults and reports the current page as is;
            // the fields of this object are left unchanged.
            uploadData.IsShare = isShared;
            uploadData.moveX = 0f;
            uploadData.moveY = 0f;
            uploadData.scale = 1f;
            if(VRMeetingDataManager.instance.UsersData.Me != null)
            {
                uploadData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                uploadData.Uid = "1";
            }
            uploadData.PageIndex = currentPageIndex;

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            // immediatelyRequest and both callbacks are forwarded unchanged.
            helper.SetPdfShareStatusRequest(uploadData, immediatelyRequest, inCb, inErrorCb);
        }

        /// <summary>
        /// Can be passed as ClosePdf's inCb; it raises CloseFileCompleteEvent with a null argument
        /// whatever the reply string holds.
        /// </summary>
        public void OnClosePdfComplete(string str)
        {
            EventBus.TriggerEvent(new CloseFileCompleteEvent(null));
        }

        public void OnClosePdfError(string str)
        {
            Debug.LogError("OnClosePdfError: " + str);
            EventBus.TriggerEvent(new CloseFileRequestErrorEvent(null));
        }

        /// <summary>
        /// Download from URL
        /// </summary>
        /// <param name="inUrl"></param>
        /// <param name="inCb"></param>
        private void DownloadPdfPageFromUrl(string inFilename, string inUnderFolder, string inUrl, WebRequestDownloadComplete inCb)
        {
            Debug.Log($"[PdfMenuModel][DownloadPdfPageFromUrl] Blob url : {inUrl}");
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();

            // Event for getting file path
            DownloadFileBtnClickEvent e = new DownloadFileBtnClickEvent();
            // Both paths are made absolute, which resolves any ".." segments in the file name
            // before the prefix check below.
            string tempFolder = Path.GetFullPath(Path.Combine(Application.persistentDataPath, "temp"));
            string actualPath = Path.GetFullPath(Path.Combine(tempFolder, inFilename));
            // The prefix ends with a separator so a sibling folder such as temp2 does not pass.
            // Example: with temp folder /data/temp, "../a.pdf" resolves to /data/a.pdf and is
            // rejected, while "docs/a.pdf" resolves to /data/temp/docs/a.pdf and passes.
            string tempFolderPrefix = tempFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Ordinal comparison is exact and case-sensitive, so the path must match the prefix
            // character for character.
            if (!actualPath.StartsWith(tempFolderPrefix, StringComparison.Ordinal))
            {
                OnDownloadPdfPageFromUrlError($"Invalid file name : {inFilename}");
                return;
            }
            // Backslashes become forward slashes, so the landing path uses one separator style on
            // every platform.
            string actualPathProcessed = PathProcess(actualPath);
            // Creates any subfolders the file name contains; Directory.CreateDirectory does
            // nothing if the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(actualPathProcessed));
            e.landingPath = actualPathProcessed;
            
            e.filename = inFilename;
            e.underFolder = inUnderFolder;

            // The landing path, file name and folder travel inside the event object. Success goes
            // to the caller's callback, and errors go to OnDownloadPdfPageFromUrlError.
            helper.DownloadFromUrl(inUrl, e, null, inCb, OnDownloadPdfPageFromUrlError, 60, false, null, "");
        }

        private void OnDownloadPdfPageFromUrlError(string inErr)
        {
            Debug.LogError($"[PdfMenuModel][OnDownloadPdfPageFromUrlError] Error : {inErr}");
            EventBus.TriggerEvent(new FileRequestErrorEvent());
        }

        /// <summary>
        /// Only swaps separators; it does not resolve or validate the path.
        /// </summary>
        private string PathProcess(string p_path)
        {
            //windows and OSX need replace
            string path = p_path.Replace('\\', '/');
            return path;
        }


        /// <summary>
        /// Searches blobServiceURL in order for the first entry whose idx equals inIndex. It
        /// returns empty when there is no blob list or no match, and callers then use the web
        /// service. Example: with entries idx 1, 2 and 3, inIndex 2 returns the second entry's url.
        /// </summary>
        public string GetUrlByPageIndex(int inIndex)
        {
            if(blobInfoData == null || blobInfoData.blobServiceURL == null)
            {
                return string.Empty;
            }
            for(int i = 0; i < blobInfoData.blobServiceURL.Length; i++)
            {
                if(blobInfoData.blobServiceURL[i].idx == inIndex)
                {
                    return blobInfoData.blobServiceURL[i].url;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// PagePrev and PageNext are the page moves UpdatePageInfo handles; each one clamps to the
        /// valid page range.
        /// </summary>
        public enum PageAct
        {
            PagePrev,
            PageNext
        }

    }
}
