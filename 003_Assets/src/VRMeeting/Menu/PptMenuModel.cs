/*
 * Tracks one presentation file from the file room and sends the web-service requests that open it,
 * move between its pages and close it. There are two modes: a page-by-page mode closed over RTSP,
 * and an HLS video mode where each page maps to a seek time. OpenPptFile sets filename and
 * underFolder (ShowPpt sets only filename), and every later request reuses them. currentPageIndex
 * is 1-based and is moved by UpdatePageInfo, which also computes the seek time that
 * RequestPptPageIndexHls sends. Request errors are logged and turned into UI events on
 * CommonComponent.EventBus.
 */
using System.IO;
using UnityEngine;
using VRMeeting.Events.Sticky;
using VRMeeting.AddressBook;
using VRMeeting.Data;

namespace VRMeeting.Menu
{
    public class PptMenuModel
    {
        /// <summary>
        /// These two attributes denote as cloud-file-id.
        /// </summary>
        private string filename;
        private string underFolder;

        /// <summary>
        /// 1-based page number. OpenPptFile resets it to 1, and PagePrev never moves it below 1.
        /// </summary>
        private int currentPageIndex = 1;

        private string currentRtspUrl = string.Empty;
        private string currentHlsUrl = string.Empty;

        /// <summary>
        /// Zero until set through TotalPageNum or ParseTotalPageNum; UpdatePageInfo uses it as the
        /// upper bound for PageNext.
        /// </summary>
        private int totalPageNum = 0;

        /// <summary>
        /// HLS player position for the current page. It starts at 0, is computed by UpdatePageInfo
        /// from PptHlsDetailData, and is sent by RequestPptPageIndexHls.
        /// </summary>
        private double currentPlayerSeekTime;

        public string Filename
        {
            get { return filename; }
        }

        public string UnderFolder
        {
            get { return underFolder; }
        }

        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
        }

        public string CurrentRtspUrl
        {
            get { return currentRtspUrl; }
            set { currentRtspUrl = value; }
        }

        public string CurrentHlsUrl
        {
            get { return currentHlsUrl; }
            set { currentHlsUrl = value; }
        }

        /// <summary>
        /// Per-page timing for HLS mode. While it is null, UpdatePageInfo changes only the page
        /// index and leaves the seek time alone.
        /// </summary>
        public PptHlsData PptHlsDetailData
        {
            get;
            set;
        }

        public int TotalPageNum
        {
            get { return totalPageNum; }
            set { totalPageNum = value; }
        }

        /// <summary>
        /// Try to parse total page number of PPT
        /// </summary>
        public void ParseTotalPageNum(string str)
        {
            // A string that is not an integer counts as one page: "12" gives 12, and "abc" or null
            // gives 1. A parsed "0" or negative number is kept as is.
            if (false == int.TryParse(str, out totalPageNum))
            {
                totalPageNum = 1;
            }
        }

        #region Request

        /// <summary>
        /// Only filename and the page change here. underFolder keeps whatever an earlier
        /// OpenPptFile set, and the request reads both fields.
        /// </summary>
        public void ShowPpt(string filename, int pageIndex, WebRequestDownloadComplete completeCb)
        {
            this.filename = filename;
            currentPageIndex = pageIndex;
            RequestPptPageIndex(completeCb);
        }

        /// <summary>
        /// Ask total page count of ppt before download ppt or page to ensure the reality of page up down.
        /// </summary>
        public void GetPptTotalPageNum(CallbackDefs.StringDelegate completeCb)
        {
            // Uses the stored filename and underFolder, so a file must already be set on the
            // model. The reply reaches completeCb as a string, and errors raise
            // FileRequestErrorEvent.
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();

            FileAndTokenData pptFileAndTokenData = new FileAndTokenData();
            pptFileAndTokenData.filepath = filename; //It is the cloud-file-id, NOT the filename in web service.
            pptFileAndTokenData.underFolder = underFolder;
            pptFileAndTokenData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            helper.GetPptTotalPagesNumRequest(pptFileAndTokenData, completeCb, OnGetPptTotalPageNumRequestError);
        }

        public void OpenPptFile(string filename, string underFolder, WebRequestDownloadComplete completeCb)
        {
            this.filename = filename;
            this.underFolder = underFolder;

            FileNameTokenUid pptFileNameTokenUid = new FileNameTokenUid();
            pptFileNameTokenUid.filepath = filename; //It is the cloud-file-id, NOT the filename in web service.
            pptFileNameTokenUid.underFolder = underFolder;
            pptFileNameTokenUid.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // With no current user the request still goes out, using the fixed Uid "1" and logging
            // an error; every request in this class builds the Uid this way.
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                pptFileNameTokenUid.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                pptFileNameTokenUid.Uid = "1";
            }

            // The open request always asks for page 1, matching the reset of currentPageIndex
            // after the request is sent.
            pptFileNameTokenUid.PageIndex = 1;

            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            // Both completeCb and OnOpenPptRequestComplete are passed; the latter has an empty
            // body, and errors raise FileRequestErrorEvent.
            vrMeetingWebServiceHelper.OpenPptFileWithTokenRequest(pptFileNameTokenUid,
                completeCb,
                OnOpenPptRequestComplete,
                OnOpenPptRequestError);

            currentPageIndex = 1;
        }

        /// <summary>
        /// Client send library file id and slides index to WMS
        /// </summary>
        /// <param name="inFilename"> Cloud File id </param>
        /// <param name="inUnderFolder"> Library file folder </param>
        /// <param name="inPageIndex"> Page index </param>
        public void OpenPptFileHls(string inFilename, string inUnderFolder, int inPageIndex, CallbackDefs.StringDelegate inCb = null)
        {
            // Works only on its arguments. The stored filename, underFolder and page are neither
            // read nor updated, so later page requests still use the fields.
            Debug.Log("[PptMenuModel::OpenPptFileHls] file name : " + inFilename + ", folder:" + inUnderFolder + ", page : " + inPageIndex);

            FileNameTokenUid pptFileNameTokenUid = new FileNameTokenUid();

            pptFileNameTokenUid.filepath = inFilename; //It is the cloud-file-id, NOT the filename in web service.
            pptFileNameTokenUid.underFolder = inUnderFolder;
            pptFileNameTokenUid.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                pptFileNameTokenUid.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                pptFileNameTokenUid.Uid = "1";
            }

            pptFileNameTokenUid.PageIndex = inPageIndex;

            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            vrMeetingWebServiceHelper.OpenPptHlsRequest(
                pptFileNameTokenUid,
                inCb,
                OnOpenPptRequestError);
        }

        /// <summary>
        /// Send close RTSP request to WMS.
        /// </summary>
        public void ClosePptRtsp()
        {
            Debug.Log("[PptMenuModel::ClosePptRtsp]");

            // CloseFileRequestEvent is raised before the request is sent, so listeners hear of the
            // close whatever its outcome. Completion then raises CloseFileCompleteEvent, and
            // failure raises CloseFileRequestErrorEvent.
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.CloseFileRequestEvent());
            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            FileNameTokenUid pptFileNameTokenUid = new FileNameTokenUid();
            pptFileNameTokenUid.filepath = filename;
            pptFileNameTokenUid.underFolder = underFolder;

            // Unlike the other requests, this one checks the data manager and session first;
            // without them the token is left unset rather than throwing.
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.SessionData)
            {
                pptFileNameTokenUid.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            }

            if (null != VRMeetingDataManager.instance && VRMeetingDataManager.instance.UsersData.Me != null)
            {
                pptFileNameTokenUid.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                pptFileNameTokenUid.Uid = "1";
            }

            vrMeetingWebServiceHelper.ClosepptFileWithTokenRtspRequest(pptFileNameTokenUid,
                OnClosePptComplete, OnClosePptError);
        }

        /// <summary>
        /// Send close HLS request to WMS.
        /// </summary>
        public void ClosePptHls(bool immediatelyRequest, CallbackDefs.StringDelegate inCb, 
            CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[PptMenuModel::ClosePptHls]");

            // Raises CloseFileRequestEvent like ClosePptRtsp, but the outcome goes to the caller's
            // inCb and inErrorCb instead of this class's handlers. immediatelyRequest is passed
            // through unchanged.
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.CloseFileRequestEvent());

            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            HLSSlidesControlModel pptFileNameTokenUid = new HLSSlidesControlModel();
            pptFileNameTokenUid.filepath = filename;
            pptFileNameTokenUid.underFolder = underFolder;
            pptFileNameTokenUid.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                pptFileNameTokenUid.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                pptFileNameTokenUid.Uid = "1";
            }

            vrMeetingWebServiceHelper.ClosePptHls(pptFileNameTokenUid, immediatelyRequest, inCb, inErrorCb);
        }

        /// <summary>
        /// Request PPT's current page index, if index is correct, it returns PPT file URL in web service.
        /// </summary>
        public void RequestPptPageIndex(WebRequestDownloadComplete completeCb)
        {
            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            FileNameTokenUid pptFileNameTokenUid = new FileNameTokenUid();

            pptFileNameTokenUid.filepath = filename; //It is the cloud-file-id, NOT the filename in web service.
            pptFileNameTokenUid.underFolder = underFolder;
            pptFileNameTokenUid.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // Sends the page currently held in currentPageIndex, so call UpdatePageInfo or ShowPpt
            // first to pick the page.
            pptFileNameTokenUid.PageIndex = currentPageIndex;
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                pptFileNameTokenUid.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                pptFileNameTokenUid.Uid = "1";
            }

            vrMeetingWebServiceHelper.OpPptPageIndexWithUidRequest(pptFileNameTokenUid, completeCb,
                OnPptPageIndexComplete, OnPptPageUpDownError);
        }

        public void RequestPptPageIndexHls(CallbackDefs.StringDelegate completeCb)
        {
            Debug.Log("[PptMenuModel::RequestPptPageIndexHls]");

            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            HLSSlidesControlModel pptFileNameTokenUid =
                new HLSSlidesControlModel();

            pptFileNameTokenUid.filepath = filename; //It is the cloud-file-id, NOT the filename in web service.
            pptFileNameTokenUid.underFolder = underFolder;
            pptFileNameTokenUid.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            pptFileNameTokenUid.PageIndex = currentPageIndex;
            // Besides the page, the HLS request carries the seek position that UpdatePageInfo
            // computed, such as the next page's transitionStartTime after PageNext.
            pptFileNameTokenUid.playerSeekPosition = currentPlayerSeekTime;

            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                pptFileNameTokenUid.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                pptFileNameTokenUid.Uid = "1";
            }

            vrMeetingWebServiceHelper.ShowPptHlsPage(pptFileNameTokenUid, completeCb,
                OnPptPageUpDownError);
        }

        #endregion

        #region private functions

        /// <summary>
        /// Has an empty body; the caller's completeCb, passed alongside it, receives the result.
        /// </summary>
        private void OnOpenPptRequestComplete(string str)
        {
        }

        /// <summary>
        /// The three request-error handlers log the raw text but send listeners a
        /// FileRequestErrorEvent with an empty message.
        /// </summary>
        private void OnOpenPptRequestError(string str)
        {
            Debug.LogError("OnOpenPptRequestError: " + str);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.FileRequestErrorEvent(""));
        }

        private void OnPptPageIndexComplete(string str)
        {
        }

        private void OnPptPageUpDownError(string str)
        {
            Debug.LogError("OnPptPageUpDownError: " + str);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.FileRequestErrorEvent(""));
        }

        private void OnGetPptTotalPageNumRequestError(string str)
        {
            Debug.LogError("OnGetPptTotalPageNumRequestError: " + str);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.FileRequestErrorEvent(""));
        }

        /// <summary>
        /// Ignores the reply text and only raises CloseFileCompleteEvent.
        /// </summary>
        public void OnClosePptComplete(string str)
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.CloseFileCompleteEvent());
        }

        public void OnClosePptError(string str)
        {
            Debug.LogError("OnClosePptError: " + str);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.CloseFileRequestErrorEvent());
        }

        #endregion

        /// <summary>
        /// Page moves passed to UpdatePageInfo; the explicit values 0, 1 and 2 fix their integer
        /// form.
        /// </summary>
        public enum PageAct
        {
            PagePrev = 0,
            PageNext = 1,
            PageReplay = 2,
        };

        /// <summary>
        /// Moves currentPageIndex and, when PptHlsDetailData is set, takes the seek time from
        /// pageInfos[currentPageIndex - 1]. pageInfos therefore needs an entry for each page up to
        /// the current one.
        /// </summary>
        public void UpdatePageInfo(PageAct pageAct)
        {
            switch (pageAct)
            {
                case PageAct.PagePrev:
                    // Going back stops at page 1. From page 3 it moves to 2 and seeks to
                    // pageInfos[1].pageStartTime; from page 1 it stays on 1 and seeks to that
                    // page's start.
                    if (1 < currentPageIndex)
                    {
                        --currentPageIndex;
                    }
                    else
                    {
                        currentPageIndex = 1;
                    }

                    if (null != PptHlsDetailData)
                    {
                        currentPlayerSeekTime = PptHlsDetailData.pageInfos[currentPageIndex - 1].pageStartTime;
                    }
                    break;
                case PageAct.PageNext:

                    // Moving forward seeks to the new page's transitionStartTime, for example from
                    // page 2 of 5 to page 3 using pageInfos[2]. At the last page it stays put (5
                    // of 5) and seeks to pageStartTime instead, so the page restarts without a
                    // transition.
                    if (currentPageIndex < totalPageNum)
                    {
                        ++currentPageIndex;

                        if (null != PptHlsDetailData)
                        {
                            currentPlayerSeekTime = PptHlsDetailData.pageInfos[currentPageIndex - 1].transitionStartTime;
                        }
                    }
                    else
                    {
                        currentPageIndex = totalPageNum;

                        if (null != PptHlsDetailData)
                        {
                            currentPlayerSeekTime = PptHlsDetailData.pageInfos[currentPageIndex - 1].pageStartTime;
                        }
                    }
                    break;
                // Replay keeps the current page and seeks back to its pageStartTime.
                case PageAct.PageReplay:
                    if (null != PptHlsDetailData)
                    {
                        currentPlayerSeekTime = PptHlsDetailData.pageInfos[currentPageIndex - 1].pageStartTime;
                    }
                    break;
            }
        }
    }
}
