/*
 * Previews one PowerPoint page inside a file browser panel and lets the user open the file as a
 * content window. Show chooses the route: with no page parameter it previews page 1, via an S3
 * thumbnail key when one is given; with a parameter it first fetches the total page count if that
 * is unknown, then loads the page. Loading a page asks the server for HLS page data and downloads
 * the page image from that page's URL. It falls back to a request by page index when the URL is
 * empty or the HLS call fails. Hide and OnDestroy release the current texture, and isDestroyed
 * stops late image callbacks from touching it.
 */
using System;
using System.IO;
using VRMeeting.TimeUtils;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.PDS.UI.ContentWindow;
using TelemetryEvents = VRMeeting.Events.TelemetryEvents;
using PDSEvents_CW = VRMeeting.Events.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Tells Show which page to load; Show falls back to page 1 with empty comments when the passed
    /// object is null or not of this type.
    /// </summary>
    public class PDSDisplayPptParam
    {
        /// <summary>
        /// Sent to the server as PageIndex and used as the key into the HLS Pages map; defaults to
        /// 1 when no parameter is given.
        /// </summary>
        public int pageIndex;
        public string comments;

        public PDSDisplayPptParam(int inPageIndex, string inStr)
        {
            pageIndex = inPageIndex;
            comments = inStr;
        }
    }

    public class PDSFileDisplayerForPpt : PDSFileDisplayerBase
    {
        /// <summary>
        /// -1 marks the count as unknown: Show fetches it only while the value is &lt;= 0, and both
        /// Hide and a failed parse set it back to -1.
        /// </summary>
        int totalPageNum = -1; // Need to control by who create this file displayer.
        /// <summary>
        /// Applied as anisoLevel to every page texture built in OnPptPageIndexImageComplete.
        /// </summary>
        readonly int anisotropicLevel = 16;

        [SerializeField]
        Image displayImg = default;

        PDSDisplayPptParam displayParam = null;

        Texture2D currentTexture = null;

        PptHlsData pptHlsDetailData = null;

        PDSPanelFileBrowserController fileBrowser = null;

        /// <summary>
        /// A negative mipmap bias makes sampling choose a sharper mip level; it is applied together
        /// with anisotropicLevel to each page texture.
        /// </summary>
        readonly float mipmapBias = -0.5f;

        /// <summary>
        /// Set on every Show and invoked with null after each indexed or URL page image result,
        /// including empty ones; the thumbnail route never calls it.
        /// </summary>
        CallbackDefs.ObjDelegate cbForRequestPageComplete = null;

        /// <summary>
        /// Counts page loads since the previous texture was last destroyed; it is compared with
        /// gcForEvery4kPages or gcForEveryNon4kPages.
        /// </summary>
        int loadPageCounter = 0;

        /// <summary>
        /// Handle of the download in flight, kept so that the next DownloadPageFromUrl can cancel
        /// it before starting another.
        /// </summary>
        Coroutine downloadFromUrlCoroutine;

        /// <summary>
        /// Set only in OnDestroy; page image callbacks that arrive later return before touching
        /// displayImg or currentTexture.
        /// </summary>
        bool isDestroyed = false;

        public int TotalPageNum
        {
            get { return totalPageNum; }
            set { totalPageNum = value; }
        }

        /// <summary>
        /// Show a single PPT page and display the total page num
        /// </summary>
        public override void Show(FileOpUiEvents.SingleFileData inFileData, object inOtherParam, CallbackDefs.ObjDelegate inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inUseThumbnail = false)
        {
            Debug.Log("[PDSFileDisplayerForPpt][Show] inUseThumbnail :" + inUseThumbnail);
            base.Show(inFileData, inOtherParam);

            // The browser is looked up once and cached; without a parent it stays null, and every
            // blocker and browser call below is then skipped.
            if (null == fileBrowser)
            {
                if (null != parentPanelGameObject)
                {
                    fileBrowser = parentPanelGameObject.GetComponent<PDSPanelFileBrowserController>();
                }
                else
                {
                    Debug.LogError("[PDSFileDisplayerForPpt][Show] No parentPanelGameObject");
                }
            }

            // The `as` cast yields null for a null or wrongly typed parameter, which selects the
            // default-page route below.
            displayParam = inOtherParam as PDSDisplayPptParam;
            cbForRequestPageComplete = inCb;

            if (null == displayParam)
            {
                // Only this route passes the thumbnail key, so a preview without page parameters
                // can come from the S3 thumbnail instead of the page service.
                displayParam = new PDSDisplayPptParam(1, "");
                if (null != inFileData)
                {
                    ShowPptSinglePage(inFileData.name, inFileData.underFolder, inFileData.thumbnailS3Key);
                }
            }
            else
            {
                // The count is fetched only once and then reused until Hide resets it.
                if (totalPageNum <= 0)
                {
                    GetPptTotalPageNumWebRequest((inStr) =>
                    {
                        // int.TryParse writes 0 when it fails, so the value is set back to -1 to
                        // keep the unknown marker; for example, "12" gives 12 while "abc" gives
                        // -1.
                        if (!int.TryParse(inStr, out totalPageNum))
                        {
                            totalPageNum = -1;
                        }
                        Debug.Log("[PDSFileDisplayerForPpt][Show] Got total page num : " + totalPageNum);

                        if (null != inFileData)
                        {
                            // The page loads only after the count response arrives; if the count
                            // request fails, its error handler only raises FileRequestErrorEvent
                            // and this page is never requested.
                            ShowPptSinglePage(inFileData.name, inFileData.underFolder);
                        }
                    });
                }
                else
                {
                    if (null != inFileData)
                    {
                        ShowPptSinglePage(inFileData.name, inFileData.underFolder);
                    }
                }
            }


            // The open button follows the private PPT window limit; the same check runs again in
            // OnOpenBtnClick after a window is created.
            bool isOverLimit = VRMeetingPDSContentWindowNumManager.Instance.IsOverPrivatePptNumberLimit();
            if (isOverLimit)
            {
                Debug.Log("[PDSFileDisplayerForPpt][Show] Over limit, disable the open button");

                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPpt][Show] Not over limit, enable the open button");

                EnableOpenBtn(true);
            }
        }

        public override void Hide()
        {
            Debug.Log("[PDSFileDisplayerForPpt][Hide]");
            // Resetting the count forces the next Show with a page parameter to fetch it again.
            totalPageNum = -1;
            displayParam = null;
            if (null != currentTexture)
            {
                DestroyImmediate(currentTexture);
                currentTexture = null;
            }
            base.Hide();
        }

        /// <summary>
        /// Reads this.fileData, so the file data must already be set before this is called.
        /// </summary>
        public void GetPptTotalPageNumWebRequest(CallbackDefs.StringDelegate inCb)
        {
            VrMeetingWebServiceHelper webServiceWorker = new VrMeetingWebServiceHelper();
            FileAndTokenData tokenInfo = new FileAndTokenData();
            tokenInfo.filepath = this.fileData.name;
            tokenInfo.underFolder = this.fileData.underFolder;
            tokenInfo.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            webServiceWorker.GetPptTotalPagesNumRequest(tokenInfo, inCb, OnGetPptTotalPageNumRequestError);
        }

        /// <summary>
        /// Only logs and raises an error event; the callback passed to the count request is not
        /// invoked.
        /// </summary>
        void OnGetPptTotalPageNumRequestError(string inStr)
        {
            Debug.LogError("[PDSFileDisplayerForPpt][OnGetPptTotalPageNumRequestError] inStr: " + inStr);
            CommonComponent.EventBus.TriggerEvent(new FileRequestErrorEvent(""));
        }

        /// <summary>
        /// Fallback page request by index; the image arrives through inCb, and the server's string
        /// reply goes to OnOpenPptRequestComplete.
        /// </summary>
        void RequestPptPageIndex(WebRequestDownloadComplete inCb, PDSDisplayPptParam inParam)
        {
            FileNameTokenUid tokenInfo = new FileNameTokenUid();
            tokenInfo.filepath = this.fileData.name;
            tokenInfo.underFolder = this.fileData.underFolder;
            tokenInfo.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (null != VRMeetingDataManager.instance.UsersData.Me)
            {
                tokenInfo.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForPpt][RequestPptPageIndex] Unable to get user ID");
                // Without a current user the uid falls back to "1", so the request is still sent.
                tokenInfo.Uid = "1";
            }
            tokenInfo.PageIndex = inParam.pageIndex;

            VrMeetingWebServiceHelper webServiceWorker = new VrMeetingWebServiceHelper();
            webServiceWorker.OpenPptFileWithTokenRequest(tokenInfo, inCb, OnOpenPptRequestComplete, OnOpenPptRequestError, 20);
        }

        void OnPptPageIndexImageComplete(byte[] inData, string inFilename)
        {
            // The early return also skips cbForRequestPageComplete.
            if (isDestroyed)
            {
                Debug.LogError("[PDSFileDisplayerForPpt][OnPptPageIndexImageComplete] The parent gameObject was destroyed, no need to execute the callback");
                return;
            }

            Debug.Log("[PDSFileDisplayerForPpt][OnPptPageIndexImageComplete] File size : " + (null != inData ? inData.Length : 0));
            // For null or empty data the displayed image stays unchanged, but the completion
            // callback below still runs.
            if (null != inData && inData.Length > 0)
            {
                Debug.Log("[PDSFileDisplayerForPpt][OnPptPageIndexImageComplete] Try to load as texture");

                // The 2x2 size is only the starting size: LoadImage resizes the texture to the
                // decoded image, and mipmaps are enabled so the bias and anisotropy take effect.
                var bufferTex = new Texture2D(2, 2, TextureFormat.ARGB32, true);
                bufferTex.name = "PptTempBufferTex_" + inFilename;
                bufferTex.LoadImage(inData);
                bufferTex.anisoLevel = anisotropicLevel;
                bufferTex.mipMapBias = mipmapBias;
                Debug.Log("[PDSFileDisplayerForPpt][OnPdfPageIndexImageComplete] buffer texture width : " + bufferTex.width + ", height : " + bufferTex.height);
                // The previous texture is destroyed only every N loads; on other loads its
                // reference is overwritten below without Destroy.
                if (null != currentTexture)
                {
                    ++loadPageCounter;

                    // A width of 3840 or more counts as 4K: a 3840x2160 page is checked against
                    // gcForEvery4kPages, and a 1920x1080 page against gcForEveryNon4kPages.
                    bool isFourkTexture = bufferTex.width >= 3840;
                    bool isLoadEnoughPages = false;
                    if (isFourkTexture)
                    {
                        isLoadEnoughPages = loadPageCounter >= gcForEvery4kPages;
                    }
                    else
                    {
                        isLoadEnoughPages = loadPageCounter >= gcForEveryNon4kPages;
                    }

                    if (isLoadEnoughPages)
                    {
                        Debug.Log("[PDSFileDisplayerForPpt][OnPdfPageIndexImageComplete] Previous page existed, release it");

                        loadPageCounter = 0;
                        Destroy(currentTexture);
                        currentTexture = null;
                    }
                }
                currentTexture = bufferTex;
                // The sprite covers the whole texture and has a centred pivot, so each new page
                // replaces the displayed image.
                displayImg.sprite = Sprite.Create(currentTexture, new Rect(0, 0, currentTexture.width, currentTexture.height), new Vector2(0.5f, 0.5f));
            }
            if (null != cbForRequestPageComplete)
            {
                cbForRequestPageComplete(null);
            }
        }

        void OnOpenPptRequestComplete(string inStr)
        {
        }

        void OnOpenPptRequestError(string inStr)
        {
            Debug.LogError("[PDSFileDisplayerForPpt][OnOpenPptRequestError] inStr: " + inStr);
            CommonComponent.EventBus.TriggerEvent(new FileRequestErrorEvent(""));
        }

        /// <summary>
        /// Builds a PPT package from fileData, stops any browser drag, and raises the window
        /// creation event. It then refreshes the limit state of the open button, closes the browser
        /// and sends open-file telemetry.
        /// </summary>
        public void OnOpenBtnClick()
        {
            Debug.Log("[PDSFileDisplayerForPpt][OnOpenBtnClick]");

            PDSPptDataPackage packageData = new PDSPptDataPackage(fileData);

            // This local variable shadows the cached field, so the browser is looked up again from
            // the parent on each click.
            PDSPanelFileBrowserController fileBrowser = null;
            if (null != parentPanelGameObject)
            {
                fileBrowser = parentPanelGameObject.GetComponent<PDSPanelFileBrowserController>();
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForPpt][OnOpenBtnClick] No parentPanelGameObject");
            }

            // Dragging is stopped before the creation event is raised.
            if (null != fileBrowser && fileBrowser.StatusBar.IsDragging())
            {
                Debug.Log("[PDSFileDisplayerForPpt][OnOpenBtnClick] The file browser is dragging, need to stop drag to put it in a new stack then create new content window");
                fileBrowser.StatusBar.StopDragging();
            }

            if (CommonComponent.VRSystem.instance.IsNonVRMode && parentPanelGameObject != null)
            {
                Debug.Log("[PDSFileDisplayerForPpt][OnOpenBtnClick] Create content window in specific transform in viewer mode.");

                // An empty object gives a pose 1.0 in front of the view camera; only its position
                // and rotation are passed with the event.
                GameObject tempGo = new GameObject();
                NoneVRPlayerUtils.MoveInFrontOfViewCameraImmediately(tempGo.transform, 1.0f);

                CommonComponent.EventBus.TriggerEvent(new PDSEvents_CW.PDSCreatePptFileWindowEvent(CommonComponent.Hand.RIGHT, packageData, tempGo.transform.position, tempGo.transform.rotation));
            }
            else
            {
                CommonComponent.EventBus.TriggerEvent(new PDSEvents_CW.PDSCreatePptFileWindowEvent(CommonComponent.Hand.RIGHT, parentPanelGameObject, packageData));
            }

            // The limit is checked again after the create event is raised, so the button state can
            // change as a result of this open.
            bool isOverLimit = VRMeetingPDSContentWindowNumManager.Instance.IsOverPrivatePptNumberLimit();
            if (isOverLimit)
            {
                Debug.Log("[PDSFileDisplayerForPpt][OnOpenBtnClick] Over limit, disable the open button");

                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPpt][OnOpenBtnClick] Not over limit, enable the open button");

                EnableOpenBtn(true);
            }

            if (null != fileBrowser)
            {
                Debug.Log("[PDSFileDisplayerForPpt][OnOpenBtnClick] Try to close file browser when open a content window");
                // The browser is closed only after the content window has been requested.
                fileBrowser.OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForPpt][OnOpenBtnClick] parentPanelGameObject is not a file browser");
            }

            Debug.Log("[PDSFileDisplayerForPpt][OnOpenBtnClick] Send telemetry");
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryOpenFileRequestEvent(FileType.PowerPoint));
        }

        /// <summary>
        /// Only stores the data; nothing is requested or displayed until Show or a page load runs.
        /// </summary>
        public void SetFileData(FileOpUiEvents.SingleFileData inData)
        {
            this.fileData = inData;
        }

        /// <summary>
        /// With an empty thumbnail key it requests HLS page data and turns on the browser blocker.
        /// Otherwise it resolves the S3 key to an image URL and downloads that image.
        /// </summary>
        void ShowPptSinglePage(string inFilename, string inUnderFolder, string inThumbnailS3Key = "")
        {
            Debug.Log("[PDSFileDisplayerForPpt][ShowPptSinglePage][Enter] inThumbnailS3Key : " + inThumbnailS3Key);
            if (string.IsNullOrEmpty(inThumbnailS3Key))
            {
                var webService = new VrMeetingWebServiceHelper();
                FileNameTokenUid tokenInfo = new FileNameTokenUid();
                tokenInfo.filepath = inFilename;
                tokenInfo.underFolder = inUnderFolder;
                tokenInfo.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                if (VRMeetingDataManager.instance.UsersData.Me != null)
                {
                    tokenInfo.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                }
                else
                {
                    Debug.LogError("[PDSFileDisplayerForPpt][ShowPptSinglePage] No user profile and id");
                    tokenInfo.Uid = "1";
                }

                // Without a display parameter the request asks for page 1.
                if (null != displayParam)
                {
                    tokenInfo.PageIndex = displayParam.pageIndex;
                }
                else
                {
                    tokenInfo.PageIndex = 1;
                }

                if (null != fileBrowser)
                {
                    // Both OnGetPptHlsDataComplete and OnGetPptHlsDataError turn the blocker off
                    // again.
                    fileBrowser.SetBlockerActive(true, true);
                }
                webService.GetPptHlsData(
                    tokenInfo,
                    OnGetPptHlsDataComplete,
                    OnGetPptHlsDataError
                );
            }
            else
            {
                // The thumbnail route uses no blocker and does not invoke
                // cbForRequestPageComplete.
                var retrieveImageUrlByS3KeyInputData = new RetrieveDeepLinkImageUrlByS3KeyInputData();
                retrieveImageUrlByS3KeyInputData.s3Key = inThumbnailS3Key;

                var webService = new VrMeetingWebServiceHelperForVfbOrgDeepLink();
                webService.RetrieveDeepLinkImageUrlByS3KeyRequest(retrieveImageUrlByS3KeyInputData, OnRetrieveImageUrlByS3KeyComplete, OnRetrieveImageUrlByS3KeyFailed);
            }
            Debug.Log("[PDSFileDisplayerForPpt][ShowPptSinglePage][Leave]");
        }

        void OnRetrieveImageUrlByS3KeyComplete(string inStr)
        {
            Debug.Log("[PDSFileDisplayerForPpt][OnRetrieveImageUrlByS3KeyComplete][Enter]");
            // On a parse exception the error is logged, urlsData stays null and nothing is
            // downloaded.
            UrlsData urlsData = null;
            if (!string.IsNullOrEmpty(inStr))
            {
                try
                {
                    urlsData = JsonUtility.FromJson<UrlsData>(inStr);
                }
                catch (Exception e)
                {
                    Debug.LogError("[PDSFileDisplayerForPpt][OnRetrieveImageUrlByS3KeyComplete] Exception : " + e.Message + ", raw data : " + inStr);
                }
            }

            // Only the first URL in the list is used, and only when it is non-empty.
            if (null != urlsData && null != urlsData.Urls && urlsData.Urls.Length > 0 && !string.IsNullOrEmpty(urlsData.Urls[0].Url))
            {
                Debug.Log("[PDSFileDisplayerForPpt][OnRetrieveImageUrlByS3KeyComplete] Try to download thumbnail from URL");

                var webService = new VrMeetingWebServiceHelper();
                string url = urlsData.Urls[0].Url;
                WebRequestDownloadTextureComplete completeCb = (inTexture, inLandingPath) =>
                {
                    // The thumbnail texture is assigned directly and bypasses loadPageCounter.
                    currentTexture = inTexture;
                    displayImg.sprite = Sprite.Create(currentTexture, new Rect(0, 0, currentTexture.width, currentTexture.height), new Vector2(0.5f, 0.5f));
                };
                CallbackDefs.StringDelegate errCb = (inErr) =>
                {
                    Debug.LogError("[PDSFileDisplayerForPpt][OnRetrieveImageUrlByS3KeyComplete] Download thumbnail failed, err : " + inErr);
                };

                // The landing file name is the current timestamp followed by "_thumbnail.png".
                webService.DownloadFromUrl(url, completeCb, errCb, TimeUtility.GetCurTimeStamp().ToString() + "_thumbnail.png");
            }
        }
        
        void OnRetrieveImageUrlByS3KeyFailed(string inErr)
        {
            Debug.LogError("[PDSFileDisplayerForPpt][OnRetrieveImageUrlByS3KeyFailed] inErr : " + inErr);
        }

        void OnGetPptHlsDataComplete(string inStr)
        {
            Debug.Log("[PDSFileDisplayerForPpt][OnGetPptHlsDataComplete][Enter]");
            if (null != fileBrowser)
            {
                fileBrowser.SetBlockerActive(false, true);
            }
            // The outer JSON holds the page data as a string field that is parsed a second time
            // below.
            var pptHlsMetaData = JsonUtility.FromJson<PptHlsContainer>(inStr);
            if (pptHlsMetaData != null)
            {
                pptHlsDetailData = JsonUtility.FromJson<PptHlsData>(pptHlsMetaData.data);
                if (pptHlsDetailData == null)
                {
                    Debug.LogError("[PDSContentWindowPptMenuController][OnGetPptHlsComplete][Leave] Error when parsing data from server");
                    return;
                }
                // PostProcess runs before Pages is read below.
                pptHlsDetailData.PostProcess();
            }
            else
            {
                Debug.LogError("[PDSContentWindowPptMenuController][OnGetPptHlsComplete] Parse PPT HLS data failed, raw string : " + inStr);
                return;
            }

            // If the requested page is not in the map, nothing is loaded and the completion
            // callback is not invoked.
            if (pptHlsDetailData.Pages.ContainsKey(displayParam.pageIndex))
            {
                var url = pptHlsDetailData.Pages[displayParam.pageIndex].url;
                // An empty page URL falls back to the request by page index.
                if (string.IsNullOrEmpty(url))
                {
                    Debug.Log("[PDSContentWindowPptMenuController][OnGetPptHlsComplete] url of the page is null or empty");
                    RequestPptPageIndex(OnPptPageIndexImageComplete, displayParam);
                }
                else
                {
                    DownloadPageFromUrl(fileData.name, fileData.underFolder, url, OnPptPageIndexImageComplete);
                }
            }
            else
            {
                Debug.LogError("[PDSContentWindowPptMenuController][OnGetPptHlsComplete] pptHlsDetailData has no this page : " + displayParam.pageIndex);
            }
            Debug.Log("[PDSFileDisplayerForPpt][OnGetPptHlsDataComplete][Leave]");
        }

        /// <summary>
        /// A failed HLS request falls back to the request by page index for the same displayParam.
        /// </summary>
        void OnGetPptHlsDataError(string inErr)
        {
            Debug.Log("[PDSFileDisplayerForPpt][OnGetPptHlsDataError] inErr : " + inErr);
            if (null != fileBrowser)
            {
                fileBrowser.SetBlockerActive(false, true);
            }
            RequestPptPageIndex(OnPptPageIndexImageComplete, displayParam);
        }

        /// <summary>
        /// Keeps only one URL download at a time by cancelling the previous one. The file lands at
        /// persistentDataPath/temp/&lt;filename&gt; with forward slashes, and the directories are
        /// created first; for example "a/deck.pptx" lands in temp/a/deck.pptx after temp/a is
        /// created.
        /// </summary>
        void DownloadPageFromUrl(string inFilename, string inUnderFolder, string inUrl, WebRequestDownloadComplete inCb)
        {
            Debug.Log("[PDSFileDisplayerForPpt][DownloadPageFromUrl] Blob url");
            var webServiceHelper = new VrMeetingWebServiceHelper();

            if (downloadFromUrlCoroutine != null)
            {
                Debug.LogWarning("[PDSFileDisplayerForPpt][DownloadPageFromUrl] Last download is still doing, cancel it.");

                webServiceHelper.CancelDownloadImmediately(downloadFromUrlCoroutine);
                downloadFromUrlCoroutine = null;
            }

            var uiData = new FileOpUiEvents.DownloadFileBtnClickEvent();

            string outputFileName = inFilename;
            var tempDirPath = Path.Combine(Path.Combine(Application.persistentDataPath, "temp"), outputFileName);
            var landingPath = PathProcess(tempDirPath);
            Directory.CreateDirectory(Path.GetDirectoryName(landingPath));
            uiData.landingPath = landingPath;
            uiData.filename = outputFileName;
            uiData.underFolder = inUnderFolder;

            downloadFromUrlCoroutine = webServiceHelper.DownloadFromUrl(inUrl, uiData, null, inCb, null);
        }

         /// <summary>
         /// Turns backslashes into forward slashes, e.g. "C:\data\temp\x.pptx" becomes
         /// "C:/data/temp/x.pptx".
         /// </summary>
         string PathProcess(string p_path)
        {
            return p_path.Replace('\\', '/');
        }

        /// <summary>
        /// Releases the displayed sprite and texture, then sets isDestroyed so later page callbacks
        /// return early.
        /// </summary>
        void OnDestroy()
        {
            // The implicit bool check on a Unity object is also false once the object has been
            // destroyed.
            if (displayImg.sprite != null && displayImg.sprite)
            {
                Destroy(displayImg.sprite);
            }

            if (null != currentTexture)
            {
                DestroyImmediate(currentTexture);
                currentTexture = null;
            }

            isDestroyed = true;
        }
    }
}
