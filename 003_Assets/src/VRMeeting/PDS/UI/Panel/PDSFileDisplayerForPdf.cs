/*
 * Displays one PDF page as a UI image inside a file panel. The page is fetched as a picture and
 * fitted into the image's original layout box. Show sets the page parameters and may first ask the
 * server for the page count; ShowPdfPage then picks a source in order: an S3 key resolved to a
 * URL, a per-page blob URL, or a server-side render request. All three routes end in
 * OnPdfPageIndexImageComplete, which decodes the bytes into a reused buffer texture, scales it
 * down to a quality-dependent cap, sizes the image to keep the aspect ratio, and applies the
 * stored move and scale. The callbacks stored by Show, the textures and the download coroutine
 * live in fields shared across these asynchronous steps, and Hide and OnDestroy release them.
 */
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Events.UI;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.RecordMemory;
using VRMeeting.Data;
using System.IO;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSFileDisplayerForPdf : PDSFileDisplayerBase
    {
        [SerializeField]
        Image displayImg = null;

        /// <summary>
        /// -1 means the page count is unknown. Show treats any value of zero or below as unknown
        /// and queries the server, and Hide resets it to -1.
        /// </summary>
        int totalPageNum = -1;
        PDSDisplayPdfParam displayParam = null;
        /// <summary>
        /// Fit box for page images. Awake replaces these defaults with the serialized image's size,
        /// and each loaded page is scaled to fit inside this box.
        /// </summary>
        float origImgWidth = 850.0f;
        float origImgHeight = 500.0f;
        /// <summary>
        /// Texture behind the current sprite. It is either tempBufferTex itself or a resized copy
        /// of it made by ResizeTexture.
        /// </summary>
        Texture2D currentTexture = null;
        /// <summary>
        /// Anisotropic level and mip bias applied to the image's existing texture in Show and to
        /// every texture built for a page.
        /// </summary>
        readonly int anisotropicLevel = 16;
        readonly float mipmapBias = 0.0f;
        /// <summary>
        /// The completion callback runs after each finished page load. The error callback is
        /// cleared after its first use, so one Show reports at most one error through it.
        /// </summary>
        CallbackDefs.ObjDelegate cbForRequestPageComplete = null;
        CallbackDefs.StringDelegate cbForRequestPageError = null;

        /// <summary>
        /// Handle of the blob-URL download in flight. A new blob download cancels it, and OnDestroy
        /// stops it.
        /// </summary>
        Coroutine downloadFromUrlCoroutine = null;
        /// <summary>
        /// Page loads since the textures were last destroyed. It is compared against
        /// gcForEvery4kPages or gcForEveryNon4kPages to decide when to free them.
        /// </summary>
        int loadPageCounter = 0;

        /// <summary>
        /// Decode target reused across pages. LoadImage refills it, so a new texture is created
        /// only while it is null.
        /// </summary>
        Texture2D tempBufferTex = null;

        /// <summary>
        /// Number of reloads made after decoding a tiny image. At two the image is shown anyway.
        /// </summary>
        int downloadTexAgainBecauseSizeCounter = 0;

        /// <summary>
        /// Set last in OnDestroy, so download callbacks that arrive afterwards return before
        /// touching destroyed objects.
        /// </summary>
        bool isDestroyed = false;

        RectTransform imgRectTrans = null;

        public Texture2D CurrentTexture
        {
            get
            {
                return currentTexture;
            }
        }

        /// <summary>
        /// Setting a positive value lets Show skip the page count request and load the page
        /// directly.
        /// </summary>
        public int TotalPageNum
        {
            get
            {
                return totalPageNum;
            }
            set
            {
                totalPageNum = value;
            }
        }

        public float OrigImgWidth
        {
            get
            {
                return origImgWidth;
            }
        }

        public float OrigImgHeight
        {
            get
            {
                return origImgHeight;
            }
        }

        #region MonoBehaviour functions

        /// <summary>
        /// Captures the layout size before any page load overwrites sizeDelta. Every later aspect
        /// fit reads these values instead of the image's current size.
        /// </summary>
        private void Awake()
        {
            origImgWidth = displayImg.rectTransform.sizeDelta.x;
            origImgHeight = displayImg.rectTransform.sizeDelta.y;
            Debug.Log("[PDSFileDisplayerForPdf][Awake] origImgWidth : " + origImgWidth + ", origImgHeight : " + origImgHeight);
        }

        #endregion // MonoBehaviour functions

        #region PDSFileDisplayerBase

        /// <summary>
        /// The new callbacks replace any stored ones. inUseThumbnail matters only when inOtherParam
        /// is not a PDSDisplayPdfParam; the other two paths always request the full page.
        /// </summary>
        public override void Show(VRMeeting.Events.UI.FileOpUiEvents.SingleFileData inFileData, object inOtherParam, CallbackDefs.ObjDelegate inCb = null,
            CallbackDefs.StringDelegate inErrCb = null, bool inUseThumbnail = false)
        {
            Debug.Log("[PDSFileDisplayerForPdf][Show] inUseThumbnail : " + inUseThumbnail);
            base.Show(inFileData, inOtherParam);
            // The 'as' cast yields null for null or any other type, which sends control to the
            // preview branch below.
            displayParam = inOtherParam as PDSDisplayPdfParam;
            cbForRequestPageComplete = inCb;
            cbForRequestPageError = inErrCb;
            // Filtering is set on whatever texture the image already holds, before a new page
            // arrives.
            if (null != displayImg.mainTexture)
            {
                displayImg.mainTexture.anisoLevel = anisotropicLevel;
                displayImg.mainTexture.mipMapBias = mipmapBias;
                Debug.Log("[PDSFileDisplayerForPdf][Show] displayImg.mainTexture.anisoLevel : " + displayImg.mainTexture.anisoLevel + ", mipmap : " + displayImg.mainTexture.mipmapCount);
            }

            if (displayParam == null)
            {
                Debug.Log("[PDSFileDisplayerForPdf][Show] No args, should be preview, show the first page.");
                // Preview defaults: page 1, no offset, scale 1 on both axes.
                displayParam = new PDSDisplayPdfParam(1, 0.0f, 0.0f, 1.0f, 1.0f);
                ShowPdfPage(inUseThumbnail);
            }
            else if (totalPageNum <= 0)
            {
                // The page load starts only in the success callback. If the request fails, no page
                // is requested and only FileRequestErrorEvent is raised.
                GetPdfTotalPageNumWebRequest(
                    (str) =>
                    {
                        // A reply that is not an integer leaves the count at -1, so the next Show
                        // asks again.
                        if (!int.TryParse(str, out totalPageNum))
                        {
                            totalPageNum = -1;
                        }
                        Debug.Log("[PDSFileDisplayerForPdf][Show] Got total page num : " + totalPageNum);

                        ShowPdfPage(false);
                    }
                );
            }
            else
            {
                ShowPdfPage(false);
            }
            
            // The open button is enabled only while the private PDF window count is not over its
            // limit.
            if (CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePdfNumberLimit())
            {
                Debug.Log("[PDSFileDisplayerForPdf][Show] Over limit, disable the open button");
                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPdf][Show] Not over limit, enable the open button");
                EnableOpenBtn(true);
            }
        }

        /// <summary>
        /// Resetting totalPageNum forces the next Show with parameters to re-query the page count.
        /// Only currentTexture is released here, and tempBufferTex stays in its field.
        /// </summary>
        public override void Hide()
        {
            Debug.Log("[PDSFileDisplayerForPdf][Hide]");
            totalPageNum = -1;
            displayParam = null;

            if (null != currentTexture)
            {
                GameObject.DestroyImmediate(currentTexture);
                currentTexture = null;
            }

            base.Hide();
        }

        #endregion

        /// <summary>
        /// Neither null check below calls a stored callback. Each route ends asynchronously in
        /// OnPdfPageIndexImageComplete.
        /// </summary>
        private void ShowPdfPage(bool inUseThumbnail = false)
        {
            if (displayParam == null)
            {
                Debug.LogError("[PDSFileDisplayerForPdf][ShowPdfPage] displayParam is null");
                return;
            }

            if (fileData == null)
            {
                Debug.LogError("[PDSFileDisplayerForPdf][ShowPdfPage] fileData is null");
                return;
            }
            
            Debug.Log("[PDSFileDisplayerForPdf][ShowPdfPage] x : " + displayParam.moveX + ", y : " + displayParam.moveY + ", scale X : " + displayParam.scaleX + ", scale Y :" + displayParam.scaleY);

            Debug.Log("[PDSFileDisplayerForPdf][ShowPdfPage] inUseThumbnail : " + inUseThumbnail);

            string targetS3Key = "";
            // A thumbnail is preferred, with the whole file's s3Key as the fallback when no
            // thumbnail key exists.
            if (inUseThumbnail)
            {
                if (!string.IsNullOrEmpty(fileData.thumbnailS3Key))
                {
                    targetS3Key = fileData.thumbnailS3Key;
                }
                else
                {
                    targetS3Key = fileData.s3Key;
                }
            }
            else
            {
                // pageIndex is 1-based, so page 3 reads s3Keys[2]. Only indexes from 1 to
                // s3Keys.Length - 1 pass this check; any other index leaves the key empty and
                // moves on to the blob URL path.
                if (fileData.blobData != null && fileData.blobData.s3Keys != null &&
                displayParam.pageIndex < fileData.blobData.s3Keys.Length && displayParam.pageIndex >= 1)
                {
                    targetS3Key = fileData.blobData.s3Keys[displayParam.pageIndex - 1].s3Key;
                }
            }

            if (!string.IsNullOrEmpty(targetS3Key))
            {
                Debug.Log("[PDSFileDisplayerForPdf][ShowPdfPage] Found S3 key, try to get S3 URL and download it");
                RetrieveDeepLinkImageUrlByS3KeyInputData inData = new RetrieveDeepLinkImageUrlByS3KeyInputData();
                inData.s3Key = targetS3Key;
                // The URL lookup is asynchronous. This method returns now, and
                // OnRetrieveImageUrlByS3KeyComplete continues the load.
                VrMeetingWebServiceHelperForVfbOrgDeepLink helper = new VrMeetingWebServiceHelperForVfbOrgDeepLink();
                helper.RetrieveDeepLinkImageUrlByS3KeyRequest(inData, OnRetrieveImageUrlByS3KeyComplete, OnRetrieveImageUrlByS3KeyFailed);
                return;
            }
            
            Debug.Log("[PDSFileDisplayerForPdf][ShowPdfPage] No S3 key, try to use blob URL to download it");

            string url = string.Empty;
            // Blob URL entries are matched by their idx field, not by position in the array.
            if (fileData.blobData != null && fileData.blobData.blobServiceURL != null)
            {
                url = GetUrlByPageIndex(displayParam.pageIndex);
                Debug.Log("[PDSFileDisplayerForPdf][ShowPdfPage] Page index : " + displayParam.pageIndex);
            }
            if (!string.IsNullOrEmpty(url))
            {
                Debug.Log("[PDSFileDisplayerForPdf][ShowPdfPage] Try to download from url");
                DownloadPdfPageFromUrl(fileData.name, fileData.underFolder, url, OnPdfPageIndexImageComplete);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPdf][ShowPdfPage] This PDF has NO blob URL");
                // Last route: the server renders the page with the current move and scale and
                // delivers the bytes to the same completion handler.
                RequestPdfPageIndex((data, fname) => OnPdfPageIndexImageComplete(data, fname), displayParam);
            }
        }

        /// <summary>
        /// Parses the JSON reply and downloads only the first URL. A reply that is empty, fails to
        /// parse, or has no usable first URL is only logged, and neither stored callback fires.
        /// </summary>
        private void OnRetrieveImageUrlByS3KeyComplete(string inStr)
        {
            Debug.Log("[PDSFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyComplete][Enter]");
            UrlsData urlData = null;
            if (!string.IsNullOrEmpty(inStr))
            {
                try
                {
                    urlData = JsonUtility.FromJson<UrlsData>(inStr);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("[PDSFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyComplete] Exception : " + e.Message + ", raw data : " + inStr);
                }

            }

            if (urlData != null && urlData.Urls != null && urlData.Urls.Length > 0 && !string.IsNullOrEmpty(urlData.Urls[0].Url))
            {
                Debug.Log("[PDSFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyComplete] Try to download from URL, length : " + urlData.Urls[0].Url.Length);
                FileOpUiEvents.DownloadFileBtnClickEvent data = new FileOpUiEvents.DownloadFileBtnClickEvent();

                string targetFileName = fileData.name;
                // Landing path is persistentDataPath/temp/file name, with slashes normalized.
                // CreateDirectory makes the temp folder when needed and does nothing when it
                // exists.
                string path = Path.Combine(Path.Combine(Application.persistentDataPath, "temp"), targetFileName);
                string landingPath = PathProcess(path);
                Directory.CreateDirectory(Path.GetDirectoryName(landingPath));
                data.landingPath = landingPath;
                data.filename = targetFileName;
                // The folder here is the current user's profile ID, whereas the blob route uses
                // the file's own underFolder. This download is not kept in
                // downloadFromUrlCoroutine; the isDestroyed check guards its late arrival.
                data.underFolder = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                CommonComponent.ManagerComponent<VRMeetingDownloadImgManager>.Instance.DownloadImgFromUrl(urlData.Urls[0].Url, data, null, OnPdfPageIndexImageComplete);
            }
            Debug.Log("[PDSFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyComplete][Leave]");
        }

        /// <summary>
        /// Passes the lookup error once to the stored error callback, then clears the callback.
        /// </summary>
        private void OnRetrieveImageUrlByS3KeyFailed(string inErr)
        {
            Debug.Log("[PDSFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyFailed] inErr : " + inErr);
            if (cbForRequestPageError != null)
            {
                cbForRequestPageError(inErr);
                cbForRequestPageError = null;
            }
        }

        /// <summary>
        /// Asks the server for the page count of fileData using the current file room token, and
        /// inCb receives the raw string reply. Without a current file room it logs and returns, so
        /// inCb never runs.
        /// </summary>
        public void GetPdfTotalPageNumWebRequest(CallbackDefs.StringDelegate inCb)
        {
            Debug.Log("[PDSFileDisplayerForPdf][GetPdfTotalPageNumWebRequest][Enter]");
            if (null == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                Debug.LogError("[PDSFileDisplayerForPdf][GetPdfTotalPageNumWebRequest] CurrentFileRoomData is null");
                return;
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();

            FileAndTokenData data = new FileAndTokenData();
            data.filepath = fileData.name;
            data.underFolder = fileData.underFolder;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            helper.GetPdfTotalPagesRequest(data, inCb, OnGetPdfTotalPageRequestError);
            Debug.Log("[PDSFileDisplayerForPdf][GetPdfTotalPageNumWebRequest][Leave]");
        }

        /// <summary>
        /// Raises FileRequestErrorEvent with an empty message. The stored page error callback is
        /// not used on this path.
        /// </summary>
        private void OnGetPdfTotalPageRequestError(string str)
        {
            Debug.LogError("[PDSFileDisplayerForPdf][OnGetPdfTotalPageRequestError] Error: " + str);
            CommonComponent.EventBus.TriggerEvent(new FileRequestErrorEvent(""));
        }

        /// <summary>
        /// Only one blob download is tracked. A pending one is cancelled before the next starts, so
        /// only the latest request's download keeps running.
        /// </summary>
        private void DownloadPdfPageFromUrl(string inFilename, string inUnderFolder, string inUrl, WebRequestDownloadComplete inCb)
        {
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            if (null != downloadFromUrlCoroutine)
            {
                Debug.LogWarning("[PDSFileDisplayerForPdf][DownloadPdfPageFromUrl] Last download is still doing, cancel it.");
                helper.CancelDownloadImmediately(downloadFromUrlCoroutine);
                downloadFromUrlCoroutine = null;

            }

            FileOpUiEvents.DownloadFileBtnClickEvent data = new FileOpUiEvents.DownloadFileBtnClickEvent();

            string targetFileName = inFilename;
            string path = Path.Combine(Path.Combine(Application.persistentDataPath, "temp"), targetFileName);
            string landingPath = PathProcess(path);
            Directory.CreateDirectory(Path.GetDirectoryName(landingPath));
            data.landingPath = landingPath;
            data.filename = targetFileName;
            data.underFolder = inUnderFolder;

            // The handle is stored so that the next call or OnDestroy can cancel this download.
            downloadFromUrlCoroutine = CommonComponent.ManagerComponent<VRMeetingDownloadImgManager>.Instance.DownloadImgFromUrl(inUrl, data, null, inCb, OnDownloadPdfPageFromUrlError);
        }

        private void OnDownloadPdfPageFromUrlError(string inErr)
        {
            Debug.LogError("[PDSFileDisplayerForPdf][OnDownloadPdfPageFromUrlError] Error : " + inErr);
            if (cbForRequestPageError != null)
            {
                cbForRequestPageError(inErr);
                cbForRequestPageError = null;
            }
        }

        /// <summary>
        /// Only scaleX is sent as the scale, while UpdateImagePosAndSize applies both axes locally.
        /// inCompleteCb receives the image bytes, and OnOpenPdfPageIndexComplete only logs the
        /// string reply.
        /// </summary>
        public void RequestPdfPageIndex(WebRequestDownloadComplete inCompleteCb, PDSDisplayPdfParam inParam)
        {
            Debug.Log("[PDSFileDisplayerForPdf][RequestPdfPageIndex] move x : " + inParam.moveX + ", move y : " + inParam.moveY + ", scale : "+ inParam.scaleX);
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();

            FilePdfInputData inData = new FilePdfInputData();
            inData.version = Version.GetFullVersion();
            inData.filepath = fileData.name;
            inData.underFolder = fileData.underFolder;
            inData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            inData.PageIndex = inParam.pageIndex;
            inData.moveX = inParam.moveX;
            inData.moveY = inParam.moveY;
            inData.scale = inParam.scaleX;
            // Without a current user, the request still goes out with the ID "1".
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                inData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForPdf][RequestPdfPageIndex] Unable to get user ID");
                inData.Uid = "1";
            }


            helper.OpenPdfPageIndexRequest(inData, inCompleteCb, OnOpenPdfPageIndexComplete, OnOpenPdfPageIndexError);
        }

        private void OnOpenPdfPageIndexComplete(string inStr)
        {
            Debug.Log("[PDSFileDisplayerForPdf][OnOpenPdfPageIndexComplete] inStr: " + inStr);
        }

        /// <summary>
        /// Reports the failure both through the one-shot error callback and as a
        /// FileRequestErrorEvent.
        /// </summary>
        private void OnOpenPdfPageIndexError(string inStr)
        {
            Debug.LogError("[PDSFileDisplayerForPdf][OnOpenPdfPageIndexError] Err: " + inStr);
            if (cbForRequestPageError != null)
            {
                cbForRequestPageError(inStr);
                cbForRequestPageError = null;
            }
            CommonComponent.EventBus.TriggerEvent(new FileRequestErrorEvent(""));
        }

        /// <summary>
        /// Shared end point of all three load routes. It decodes, may reload tiny images, resizes,
        /// fits the image rectangle, reapplies move and scale, and records texture memory. The
        /// completion callback then runs with null whether or not data arrived, except when a
        /// reload starts or the component is destroyed.
        /// </summary>
        private void OnPdfPageIndexImageComplete(byte[] inData, string inFilename)
        {
            // Downloads can finish after OnDestroy has freed the textures, so late callbacks stop
            // here.
            if (isDestroyed)
            {
                Debug.LogError("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] The parent gameObject was destroyed, no need to execute the callback");
                return;
            }
            Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] File size : " + (inData != null ? inData.Length : 0) + ", file name : " + inFilename);
            if (inData != null && inData.Length > 0)
            {
                Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] Try to load as texture");
                // Textures are not freed on every page. They are reused until loadPageCounter
                // reaches the threshold for the buffer's size class, where a width of 3840 or more
                // counts as 4K; then both are destroyed and rebuilt below.
                if (null != currentTexture)
                {
                    loadPageCounter++;
                    bool isTempTexture4K = false;
                    if (null != tempBufferTex)
                    {
                        isTempTexture4K = tempBufferTex.width >= 3840;
                    }
                    bool shouldGCNow = false;
                    if (isTempTexture4K)
                    {
                        shouldGCNow = loadPageCounter >= gcForEvery4kPages;
                    }
                    else
                    {
                        shouldGCNow = loadPageCounter >= gcForEveryNon4kPages;
                    }
                    if (shouldGCNow)
                    {
                        Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] Previous page existed, release it");
                        loadPageCounter = 0;
                        // The buffer is destroyed separately only when it is a different object
                        // from currentTexture, which is the case after a resized page.
                        if (null != tempBufferTex && tempBufferTex != currentTexture)
                        {
                            Destroy(tempBufferTex);
                        }
                        Destroy(currentTexture);
                        currentTexture = null;
                        tempBufferTex = null;
                    }
                }

                if (null == tempBufferTex)
                {
                    // LoadImage resizes this 2x2 texture to the decoded image. The last argument
                    // enables mipmaps.
                    tempBufferTex = new Texture2D(2, 2, TextureFormat.ARGB32, true);
                    Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] Create a texture buffer");
                }
                tempBufferTex.name = "PdfTempBufferTex_" + inFilename;
                tempBufferTex.LoadImage(inData);
                tempBufferTex.anisoLevel = anisotropicLevel;
                tempBufferTex.mipMapBias = mipmapBias;
                Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] buffer texture width : " + tempBufferTex.width + ", height : " + tempBufferTex.height);

                // Example: the first tiny decode raises the counter from 0 to 1 and reloads, and
                // the second raises it to 2 and reloads. The third logs the error, and the small
                // image is shown. A reload returns before the completion callback runs.
                if (tempBufferTex.width <= 8 && tempBufferTex.height <= 8)
                {
                    if (downloadTexAgainBecauseSizeCounter < 2)
                    {
                        downloadTexAgainBecauseSizeCounter++;
                        Debug.LogError("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] The texture size is too small, the file might be corrupt, download it again");
                        ShowPdfPage(false);
                        return;
                    }
                    else
                    {
                        Debug.LogError("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] Re-download too many times, downloadTexAgainBecauseSizeCounter : " + downloadTexAgainBecauseSizeCounter);
                    }
                    // After the reload limit is reached, the counter is reset and the small image
                    // is used as is.
                    downloadTexAgainBecauseSizeCounter = 0;
                }

                // Decoded size before any downscale. The memory record below reports these values,
                // not the resized ones.
                int rtWidth = tempBufferTex.width;
                int rtHeight = tempBufferTex.height;
                Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] width : " + rtWidth + ", height : " + rtHeight);

                int newWidth = 0;
                int newheight = 0;
                // Example at Mid quality: a 5000x3000 page becomes 3600x2160. A page already
                // within the cap keeps its size.
                DetermineNewSize(tempBufferTex.width, tempBufferTex.height, out newWidth, out newheight);
                Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] Will resize the texture to new width : " + newWidth + ", new height :" + newheight);

                // When no downscale is needed, the buffer itself becomes currentTexture. This is
                // why the release code above checks whether the two are the same object.
                if (tempBufferTex.width != newWidth || tempBufferTex.height != newheight)
                {
                    currentTexture = ResizeTexture(tempBufferTex, newWidth, newheight, "PdfTempRenderTex");
                }
                else
                {
                    currentTexture = tempBufferTex;
                }

                currentTexture.anisoLevel = anisotropicLevel;
                currentTexture.mipMapBias = mipmapBias;

                // Aspect fit into the 850x500 box, ratio 0.588. A 1000x1414 page (ratio 1.414) is
                // height-limited to 353.6x500. A 2000x1000 page (ratio 0.5) is width-limited to
                // 850x425.
                float imgRatio = currentTexture.height / (float)currentTexture.width;
                float origRatio = origImgHeight / origImgWidth;
                if (imgRatio > origRatio)
                {
                    float tempRatio = origImgHeight / currentTexture.height;
                    displayImg.rectTransform.sizeDelta = new Vector2(currentTexture.width * tempRatio, origImgHeight);
                }
                else
                {
                    float tempRatio = origImgWidth / currentTexture.width;
                    displayImg.rectTransform.sizeDelta = new Vector2(origImgWidth, currentTexture.height * tempRatio);
                }

                // Sprite covering the full texture, with centered pivot, 100 pixels per unit and
                // no border. A new sprite is created for each page.
                displayImg.sprite = Sprite.Create(
                    currentTexture,
                    new Rect(0, 0, currentTexture.width, currentTexture.height),
                    new Vector2(0.5f, 0.5f),
                    100,
                    0,
                    SpriteMeshType.FullRect,
                    new Vector4(0, 0, 0, 0));
                Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] currentTexture w : " + currentTexture.width + ", h : " + currentTexture.height + ", ratio :  " + (currentTexture.width / (float)currentTexture.height));
                // Position and scale come from displayParam and are set after the size change, so
                // the stored pan and zoom apply to the newly fitted rectangle.
                if (displayParam != null)
                {
                    UpdateImagePosAndSize(displayParam.moveX, displayParam.moveY, displayParam.scaleX, displayParam.scaleY);
                }
                else
                {
                    Debug.LogError("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] displayParam is null");
                }

                Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] Record memory usage");
                // Memory is recorded only when a PDF content window controller sits on this same
                // GameObject. The window's instance ID keys the record that OnDestroy removes.
                PDSContentWindowPdfMenuController contentWindow = GetComponent<PDSContentWindowPdfMenuController>();
                if (contentWindow != null)
                {
                    Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] Record memory usage for pdf content window");
                    TextureInfo info = new TextureInfo(currentTexture.GetInstanceID(), rtWidth, rtHeight,
                        currentTexture.format, currentTexture.mipmapCount > 0,
                        contentWindow.GetOwnerName(), contentWindow.GetFileName(), RecordContentType.contentWindowPdf);
                    CommonComponent.EventBus.TriggerEvent(new RecordContentWindowTextureMemoryUsageEvent(contentWindow.gameObject.GetInstanceID(), info));
                }
                else
                {
                    Debug.Log("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] contentWindow is null");
                }
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForPdf][OnPdfPageIndexImageComplete] inData is null or empty");
            }
            // Runs with null even after empty data. The reload path above returns before reaching
            // this point.
            if (cbForRequestPageComplete != null)
            {
                cbForRequestPageComplete(null);
            }
            // A page that reached this point clears the reload count for the next one.
            downloadTexAgainBecauseSizeCounter = 0;
        }
        #region Clear on destroy

        /// <summary>
        /// Order matters. The memory record is removed first, then the download is cancelled, then
        /// both textures are destroyed, and isDestroyed is set last.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[PDSFileDisplayerForPdf][OnDestroy]");

            Debug.Log("[PDSFileDisplayerForPdf][OnDestroy] Remove memory usage");
            PDSContentWindowPdfMenuController contentWindow = GetComponent<PDSContentWindowPdfMenuController>();
            // This must run before the texture is destroyed, because afterwards Unity's null check
            // on currentTexture is true and this branch would be skipped.
            if (currentTexture != null && null != contentWindow)
            {
                CommonComponent.EventBus.TriggerEvent(
                    new RemoveContentWindowTextureMemoryUsageEvent(
                        contentWindow.gameObject.GetInstanceID(),
                        currentTexture.GetInstanceID()));
            }

            if (null != downloadFromUrlCoroutine)
            {
                VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                helper.CancelDownloadImmediately(downloadFromUrlCoroutine);
                downloadFromUrlCoroutine = null;
            }

            if (null != currentTexture)
            {
                GameObject.DestroyImmediate(currentTexture);
                currentTexture = null;
            }

            if (null != tempBufferTex)
            {
                GameObject.DestroyImmediate(tempBufferTex);
                tempBufferTex = null;
            }

            isDestroyed = true;
        }

        #endregion

        #region UI events

        /// <summary>
        /// Opens the file in a new PDF content window, then refreshes the open button, closes the
        /// browser and sends telemetry.
        /// </summary>
        public void OnOpenBtnClick()
        {
            Debug.Log("[PDSFileDisplayerForPdf][OnOpenBtnClick]");

            PDSPdfDataPackage dataPackage = new PDSPdfDataPackage(fileData);

            PDSPanelFileBrowserController browser = null;
            if (null != parentPanelGameObject)
            {
                browser = parentPanelGameObject.GetComponent<PDSPanelFileBrowserController>();
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForPdf][OnOpenBtnClick] No parentPanelGameObject");
            }
            // A browser being dragged is stopped before the window creation event is raised.
            if (null != browser && browser.StatusBar.IsDragging())
            {
                Debug.Log("[PDSFileDisplayerForPdf][OnOpenBtnClick] The file browser is dragging, need to stop drag to put it in a new stack then create new content window");
                browser.StatusBar.StopDragging();
            }

            // In non-VR mode, a new GameObject is placed 1.0 unit in front of the view camera only
            // to supply the window's position and rotation.
            if (CommonComponent.VRSystem.instance.IsNonVRMode && parentPanelGameObject != null)
            {
                Debug.Log("[PDSFileDisplayerForPdf][OnOpenBtnClick] Create content window in specific transform in viewer mode.");
                GameObject go = new GameObject();
                NoneVRPlayerUtils.MoveInFrontOfViewCameraImmediately(go.transform, 1.0f);
                CommonComponent.EventBus.TriggerEvent(
                    new PDSCreatePdfFileWindowEvent(CommonComponent.Hand.RIGHT, dataPackage, go.transform.position, go.transform.rotation, false, null));
            }
            else
            {
                // In VR mode the new window is placed relative to the parent panel.
                CommonComponent.EventBus.TriggerEvent(
                    new PDSCreatePdfFileWindowEvent(CommonComponent.Hand.RIGHT, parentPanelGameObject, dataPackage));
            }

            // Checked again after the create event, because the new window may bring the count
            // over the limit.
            if (CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePdfNumberLimit())
            {
                Debug.Log("[PDSFileDisplayerForPdf][OnOpenBtnClick] Over limit, disable the open button");
                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPdf][OnOpenBtnClick] Not over limit, enable the open button");
                EnableOpenBtn(true);
            }

            if (null != browser)
            {
                Debug.Log("[PDSFileDisplayerForPdf][OnOpenBtnClick] Try to close file browser when open a content window");
                browser.OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForPdf][OnOpenBtnClick] parentPanelGameObject is not a file browser");
            }

            Debug.Log("[PDSFileDisplayerForPdf][OnOpenBtnClick] Send telemetry");
            CommonComponent.EventBus.TriggerEvent(new TelemetryOpenFileRequestEvent(FileType.Pdf));
        }

        #endregion // UI Event

        /// <summary>
        /// Linear search for the first entry whose idx equals inIndex. It returns an empty string
        /// when there is no blob data or no match, and ShowPdfPage treats that as having no URL.
        /// </summary>
        public string GetUrlByPageIndex(int inIndex)
        {
            if (fileData.blobData == null || fileData.blobData.blobServiceURL == null)
            {
                return string.Empty;
            }
            for (int i = 0; i < fileData.blobData.blobServiceURL.Length; ++i)
            {
                if (fileData.blobData.blobServiceURL[i].idx == inIndex)
                {
                    return fileData.blobData.blobServiceURL[i].url;
                }
            }
            return string.Empty;
        }

        #region Private file path process

        /// <summary>
        /// Normalizes separators only. For example, "C:\data\temp\a.pdf" becomes
        /// "C:/data/temp/a.pdf".
        /// </summary>
        private string PathProcess(string p_path)
        {
            string result = p_path.Replace('\\', '/');

            return result;
        }

        #endregion // Private file path process

        public Texture2D GetTexture()
        {
            return currentTexture;
        }

        /// <summary>
        /// Returns the fitted size set by the last page load, not the original layout size. The
        /// value is 1.0 when no image is assigned.
        /// </summary>
        public float GetCurrentImgRectWidth()
        {
            if (null != displayImg)
            {
                return displayImg.rectTransform.sizeDelta.x;
            }

            return 1.0f;
        }

        public float GetCurrentImgRectHeight()
        {
            if (null != displayImg)
            {
                return displayImg.rectTransform.sizeDelta.y;
            }

            return 1.0f;
        }

        /// <summary>
        /// Sets local position and scale on the image rectangle and keeps the existing z of both.
        /// The RectTransform lookup is cached after the first successful call.
        /// </summary>
        public void UpdateImagePosAndSize(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (null == displayImg)
            {
                Debug.LogError("[PDSFileDisplayerForPdf][UpdateImagePosAndSize] displayImg is null");
                return;
            }
            if (imgRectTrans == null)
            {
                imgRectTrans = displayImg.GetComponent<RectTransform>();
            }
            if (imgRectTrans == null)
            {
                Debug.LogError("[PDSFileDisplayerForPdf][UpdateImagePosAndSize] imgRectTrans is null");
                return;
            }

            if (null != imgRectTrans)
            {
                imgRectTrans.localPosition = new Vector3(inX, inY, imgRectTrans.localPosition.z);
                imgRectTrans.localScale = new Vector3(inScaleX, inScaleY, imgRectTrans.localScale.z);
            }
        }

        /// <summary>
        /// Turning the Image off and on runs its OnDisable and OnEnable, which makes the graphic
        /// rebuild with its current sprite.
        /// </summary>
        public void ReEnableImg()
        {
            if (null != displayImg)
            {
                displayImg.enabled = false;
                displayImg.enabled = true;
            }
        }

        /// <summary>
        /// Computes a size that fits within the cap for the current visual quality while keeping
        /// the aspect ratio. Each dimension is truncated to int, and sizes already within the cap
        /// are returned unchanged.
        /// </summary>
        private void DetermineNewSize(int inWidth, int inHeight, out int newWidth, out int newHeight)
        {
            float textureOriginalWidthIfTooLarge = 2048f;
            float textureOriginalHeightIfTooLarge = 2048f;
            // Caps are High 7680x4320, Mid 3840x2160 and Low 2048x2048. Any other quality keeps
            // the 2048 defaults, because the comparisons below assign both outputs in every case.
            if (PDSSettingsUtils.GetVisualQuality() == VisualQuality.High)
            {
                textureOriginalWidthIfTooLarge = 7680f;
                textureOriginalHeightIfTooLarge = 4320f;
            }
            else if (PDSSettingsUtils.GetVisualQuality() == VisualQuality.Mid)
            {
                textureOriginalWidthIfTooLarge = 3840f;
                textureOriginalHeightIfTooLarge = 2160f;
            }
            else if (PDSSettingsUtils.GetVisualQuality() == VisualQuality.Low)
            {
                textureOriginalWidthIfTooLarge = 2048f;
                textureOriginalHeightIfTooLarge = 2048f;
            }
            else
            {
                newWidth = inWidth;
                newHeight = inHeight;
            }

            if (inWidth > textureOriginalWidthIfTooLarge)
            {
                if (inHeight > textureOriginalHeightIfTooLarge)
                {
                    // When both sides exceed the cap, the side with the larger excess factor is
                    // pinned to its limit. Example at Mid, 5000x3000: 5000/3840 = 1.30 is not
                    // above 3000/2160 = 1.39, so the result is 3600x2160.
                    if ((inWidth / textureOriginalWidthIfTooLarge) > (inHeight / textureOriginalHeightIfTooLarge))
                    {
                        newWidth = (int)textureOriginalWidthIfTooLarge;
                        newHeight = (int)(inHeight * (textureOriginalWidthIfTooLarge / inWidth));
                    }
                    else
                    {
                        newWidth = (int)(inWidth * (textureOriginalHeightIfTooLarge / inHeight));
                        newHeight = (int)textureOriginalHeightIfTooLarge;
                    }
                }
                else
                {
                    // Only the width exceeds the cap. Example at Low, 3000x1000: the width becomes
                    // 2048 and the height 1000 * 2048 / 3000 = 682.67, truncated to 682.
                    newWidth = (int)textureOriginalWidthIfTooLarge;
                    newHeight = (int)(inHeight * (textureOriginalWidthIfTooLarge / inWidth));
                }
            }
            else
            {
                if (inHeight > textureOriginalHeightIfTooLarge)
                {
                    // Only the height exceeds the cap, so the height is pinned and the width is
                    // scaled by the same factor.
                    newWidth = (int)(inWidth * (textureOriginalHeightIfTooLarge / inHeight));
                    newHeight = (int)textureOriginalHeightIfTooLarge;
                }
                else
                {
                    newWidth = inWidth;
                    newHeight = inHeight;
                }
            }
        }
    }
}
