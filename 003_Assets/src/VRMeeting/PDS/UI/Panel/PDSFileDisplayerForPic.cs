/*
 * Shows a picture file from the personal file store inside a panel and lets the user open it in
 * its own picture window, either flat or as a 360 image. Show picks a source (an S3 key resolved
 * to a URL, a CDN or blob URL, or the web server with the session token), and every route ends in
 * OnDownloadPicComplete. That callback decodes the bytes, retries very small results up to twice,
 * caps the size at 1920x1080, fits the Image to the picture's aspect ratio, and records texture
 * memory for the owning window. currentTexture is owned by this component and is destroyed on
 * replacement, Hide and OnDestroy. The isDestroyed flag stops late downloads and the retry
 * coroutine from touching a destroyed object.
 */
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using TMPro;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.RecordMemory;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Adds picture loading, aspect-ratio fitting, the 360 open button and texture memory
    /// bookkeeping to the shared file displayer behaviour of PDSFileDisplayerBase.
    /// </summary>
    public class PDSFileDisplayerForPic : PDSFileDisplayerBase
    {
        /// <summary>
        /// UI Image that shows the loaded picture; its design-time size, read in Awake, is the box
        /// every picture is fitted into.
        /// </summary>
        [SerializeField]
        private Image displayImg;

        /// <summary>
        /// Second open button, shown only for files whose blob data is flagged as a 360 image; it
        /// is enabled and disabled together with the base open button.
        /// </summary>
        [SerializeField]
        private InteractButton openAs360ImageBtn;

        [SerializeField]
        protected TextMeshProUGUI openAs360ImageBtnText;

        /// <summary>
        /// Texture made from the downloaded bytes, or copied from another texture; it is handed to
        /// new picture windows in OpenToPicWindow.
        /// </summary>
        private Texture2D currentTexture;

        /// <summary>
        /// Position and scale applied to the Image after each load; Show falls back to (0, 0, 1, 1)
        /// when the caller passes no PDSDisplayPicParam.
        /// </summary>
        private PDSDisplayPicParam displayParam;
        /// <summary>
        /// 16 is Unity's highest anisotropic filtering level; it is applied both to the Image's
        /// existing texture and to every texture made here.
        /// </summary>
        private readonly int anisotropicLevel = 16;
        private readonly float mipmapBias = 0.0f;

        /// <summary>
        /// These defaults hold only when displayImg is not assigned; Awake overwrites them from the
        /// Image's RectTransform.
        /// </summary>
        private int origDisplayImgWidth = 850;
        private int origDisplayImgHeight = 500;
        private float origDisplayImgRatio = 1.7f;
        /// <summary>
        /// False while a download is pending or has failed; set true only once
        /// OnDownloadPicComplete has put a sprite on the Image.
        /// </summary>
        private bool imgDownloaded;

        public Texture2D CurrentTexture => currentTexture;

        public bool ImgDownloaded => imgDownloaded;

        private const string thumbnailPostFix = "_tmbnl";
        /// <summary>
        /// Counts small-texture retries for the lifetime of this component; it is never reset, so
        /// at most two retries happen in total, even across several Show calls.
        /// </summary>
        private int retryCounter;

        private Coroutine delayRequestOpenPicFileAgainCoroutine;
        /// <summary>
        /// Set in OnDestroy; download callbacks and the retry coroutine can still fire after
        /// destruction, so they check it first.
        /// </summary>
        private bool isDestroyed;

        private RectTransform imgRectTrans;

        /// <summary>
        /// Caches the design-time size before any picture resizes the Image, so each load fits
        /// against the same box rather than the last picture's size. If the height is 0, the width
        /// and height are still read but the 1.7 default ratio is kept, avoiding a division by
        /// zero.
        /// </summary>
        private void Awake()
        {
            if (null != displayImg)
            {
                origDisplayImgWidth = (int) displayImg.rectTransform.sizeDelta.x;
                origDisplayImgHeight = (int) displayImg.rectTransform.sizeDelta.y;
                if (0.0f != displayImg.rectTransform.sizeDelta.y)
                {
                    origDisplayImgRatio = displayImg.rectTransform.sizeDelta.x / displayImg.rectTransform.sizeDelta.y;

                    Debug.Log("[PDSFileDisplayerForPic][Awake] origDisplayImgRatio : " + origDisplayImgRatio);
                }
            }
        }
        
        /// <summary>
        /// Starts an asynchronous load and returns at once; the picture appears later through
        /// OnDownloadPicComplete. inCb and inErrCb are not forwarded to base.Show.
        /// </summary>
        public override void Show(FileOpUiEvents.SingleFileData inFileData, object inOtherParam, 
            CallbackDefs.ObjDelegate inCb=null, CallbackDefs.StringDelegate inErrCb = null, bool inUseThumbnail = false)
        {
            Debug.Log("[PDSFileDisplayerForPic][Show] inUseThumbnail : " + inUseThumbnail);
            base.Show(inFileData, inOtherParam, null, null);

            string tempFilename = fileData.name;

            displayParam = inOtherParam as PDSDisplayPicParam;
            if (null == displayParam)
            {
                displayParam = new PDSDisplayPicParam(0.0f, 0.0f, 1.0f, 1.0f);
            }

            // Only the texture already on the Image (for example a placeholder) is tuned here;
            // downloaded textures get the same settings when they are created.
            if (null != displayImg && null != displayImg.mainTexture)
            {
                displayImg.mainTexture.anisoLevel = anisotropicLevel;
                displayImg.mainTexture.mipMapBias = mipmapBias;

                Debug.Log("[PDSFileDisplayerForPic][Show] displayImg.mainTexture.anisoLevel : " +
                          displayImg.mainTexture.anisoLevel + ", mipmap : " + displayImg.mainTexture.mipmapCount);
            }

            string s3Key = "";
            // A thumbnail request reads thumbnailS3Key, so a file with a full S3 key but no
            // thumbnail key falls through to the blob route.
            if (inUseThumbnail)
            {
                s3Key = fileData.thumbnailS3Key;
            }
            else
            {
                s3Key = fileData.s3Key;
            }

            if (string.IsNullOrEmpty(s3Key))
            {
                Debug.Log("[PDSFileDisplayerForPic][Show] No S3 key, should use blob");

                RequestOpenPicFile(tempFilename, fileData.underFolder, fileData.blobData, OnDownloadPicComplete,
                    inUseThumbnail);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPic][Show] Use S3 key");

                RequestPicByS3Key(tempFilename, s3Key, OnDownloadPicComplete);
            }

            // The button state depends on how many private picture windows are already open, not
            // on this file, so it is set on every Show.
            if (CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePicNumberLimit())
            {
                Debug.Log("[PDSFileDisplayerForPic][Show] Over limit, disable the open button");
                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPic][Show] Not over limit, enable the open button");
                EnableOpenBtn(true);
            }

            if (null != openAs360ImageBtn)
            {
                if (null != fileData.blobData && fileData.blobData.is360Img)
                {
                    openAs360ImageBtn.gameObject.SetActive(true);
                }
                else
                {
                    openAs360ImageBtn.gameObject.SetActive(false);
                }
            }
            
            // Runs last because the open button label depends on whether fileData's blob data is a
            // 360 image.
            SetupL10NTexts();
        }

        public override void Hide()
        {
            Debug.Log("[PDSFileDisplayerForPic][Hide]");

            // DestroyImmediate frees the texture right away, before the base class hides the
            // panel.
            if (null != currentTexture)
            {
                DestroyImmediate(currentTexture);
                currentTexture = null;
            }

            base.Hide();
        }

        /// <summary>
        /// Picks a download URL and hands the request to VRMeetingDownloadImgManager, which later
        /// calls inCb with the bytes and the landing path. URL priority: the CDN URL, used for
        /// thumbnails too; then, in thumbnail mode, the thumbnail blob URL and then the full blob
        /// URL; otherwise the full blob URL. Blob URLs need a fast area key, so if the web request
        /// manager is missing or is not a VRMeetingWebRequestManager, only the CDN URL can be used,
        /// and an empty URL means downloading from the web server.
        /// </summary>
        public void RequestOpenPicFile(string inFilename, string inUnderFolder, FileOpUiEvents.FileBlobInfoData inBlobInfoData,WebRequestDownloadComplete inCb, bool inUseThumbnail = false)
        {
            // Cleared here so callers can tell that a new load is in progress.
            imgDownloaded = false;

            VRMeetingWebRequestManager webRequestMgr = CommonComponent.ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
            string tempFastAreaKey = string.Empty;
            string tempBlobUrl = string.Empty;
            if (null != webRequestMgr)
            {
                tempFastAreaKey = webRequestMgr.GetFastAreaKey();
            }

            if (null != inBlobInfoData)
            {
                Debug.Log("[PDSFileDisplayerForPic][RequestOpenPicFile] inUseThumbnail : " + inUseThumbnail);

                // CDN service URL
                if (!string.IsNullOrEmpty(inBlobInfoData.cdnServiceURL))
                {
                    Debug.Log("[PDSFileDisplayerForPic][RequestOpenPicFile] CDN URL existed, use it");
                    tempBlobUrl = inBlobInfoData.cdnServiceURL;
                }
                else if (inUseThumbnail)
                {
                    // thumbnail blob URL
                    if (null != inBlobInfoData.thumbnailBlobServiceURL && 0 < inBlobInfoData.thumbnailBlobServiceURL.Length && !string.IsNullOrEmpty(tempFastAreaKey))
                    {
                        tempBlobUrl = inBlobInfoData.GetThumbnailBlobUrl(tempFastAreaKey);
                    }

                    // original blob service URL
                    if (string.IsNullOrEmpty(tempBlobUrl) && null != inBlobInfoData.blobServiceURL &&
                        0 < inBlobInfoData.blobServiceURL.Length && !string.IsNullOrEmpty(tempFastAreaKey))
                    {
                        tempBlobUrl = inBlobInfoData.GetBlobUrl(tempFastAreaKey);
                    }
                }
                else
                {
                    // original blob service URL
                    if (null != inBlobInfoData.blobServiceURL && 0 < inBlobInfoData.blobServiceURL.Length && !string.IsNullOrEmpty(tempFastAreaKey))
                    {
                        tempBlobUrl = inBlobInfoData.GetBlobUrl(tempFastAreaKey);
                    }
                }
            }

            Debug.Log("[PDSFileDisplayerForPic][RequestOpenPicFile]");

            VrMeetingWebServiceHelper vrMeetingWebService = new VrMeetingWebServiceHelper();
            FileOpUiEvents.DownloadFileBtnClickEvent btnClickedEvent = new FileOpUiEvents.DownloadFileBtnClickEvent();

            string filename = inFilename;
            // Files land under persistentDataPath/temp/<filename>; the filename may contain
            // subfolders, which is why the directory of the full path is created.
            string finalPath =
                System.IO.Path.Combine(System.IO.Path.Combine(Application.persistentDataPath, "temp"), filename);

            string newPath = PathProcess(finalPath);

            // CreateDirectory does nothing when the directory already exists, so repeated loads of
            // the same file are fine.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(newPath));

            btnClickedEvent.landingPath = newPath;
            btnClickedEvent.filename = filename;
            btnClickedEvent.underFolder = inUnderFolder;

            if (string.IsNullOrEmpty(tempBlobUrl))
            {
                Debug.Log("[PDSFileDisplayerForPic][RequestOpenPicFile] Blob URL is empty, download from web server");

                FileAndTokenData fileAndTokenData = new FileAndTokenData();

                fileAndTokenData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                // The web server keeps thumbnails under the file path with the "_tmbnl" suffix,
                // e.g. "a.png" becomes "a.png_tmbnl".
                if (inUseThumbnail)
                {
                    fileAndTokenData.filepath = inFilename + thumbnailPostFix;
                }
                else
                {
                    fileAndTokenData.filepath = inFilename;
                }

                fileAndTokenData.underFolder = inUnderFolder;

                // Only the web server and blob routes pass OnDownloadPictureError, so only their
                // failures raise a FileRequestErrorEvent.
                CommonComponent.ManagerComponent<VRMeetingDownloadImgManager>.Instance
                    .DownloadFileWithTokenRequestEx(fileAndTokenData, btnClickedEvent, null, inCb,
                    OnDownloadPictureError, 20);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPic][RequestOpenPicFile] Download from blob URL");

                CommonComponent.ManagerComponent<VRMeetingDownloadImgManager>.Instance
                    .DownloadImgFromUrl(tempBlobUrl, btnClickedEvent, null, inCb, OnDownloadPictureError, 60,
                    false, null, "");
            }
        }

        /// <summary>
        /// Resolves the S3 key to a download URL through a web service, then downloads from that
        /// URL. Both steps are asynchronous, so "[Leave]" is logged before the URL arrives. Every
        /// failure calls inCb(null, ""), which OnDownloadPicComplete ignores as empty data, leaving
        /// the Image unchanged.
        /// </summary>
        public void RequestPicByS3Key(string inFilename, string inS3Key, WebRequestDownloadComplete inCb)
        {
            Debug.Log("[PDSFileDisplayerForPic][RequestPicByS3Key][Enter]");

            RetrieveUrlByS3KeyInputData inputData = new RetrieveUrlByS3KeyInputData();
            inputData.s3Key = inS3Key;

            VrMeetingWebServiceHelperForCustomScene webServiceHelper =
                new VrMeetingWebServiceHelperForCustomScene();

            webServiceHelper.RetrieveUrlByS3KeyRequest(inputData, inStr =>
                {
                    UrlsData tempUrlsData = null;

                    // An empty reply and a reply that fails to parse both leave tempUrlsData null
                    // and go to the failure callback.
                    if (!string.IsNullOrEmpty(inStr))
                    {
                        try
                        {
                            tempUrlsData = JsonUtility.FromJson<UrlsData>(inStr);
                        }
                        catch (System.Exception ex)
                        {
                            Debug.LogError("[PDSFileDisplayerForPic][RequestPicByS3Key] Exception : " + ex.Message +
                                           ", raw data : " + inStr);
                        }
                    }

                    if (null == tempUrlsData)
                    {
                        if (null != inCb)
                        {
                            inCb(null, "");
                        }
                    }
                    else
                    {
                        Debug.Log("[PDSFileDisplayerForPic][RequestPicByS3Key] Got S3 URL");

                        FileOpUiEvents.DownloadFileBtnClickEvent btnClickedEvent =
                            new FileOpUiEvents.DownloadFileBtnClickEvent();

                        string filename = inFilename;
                        string finalPath =
                            System.IO.Path.Combine(
                                System.IO.Path.Combine(Application.persistentDataPath, "temp"), filename);

                        string newPath = PathProcess(finalPath);

                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(newPath));

                        btnClickedEvent.landingPath = newPath;
                        btnClickedEvent.filename = filename;
                        // Unlike the blob route, the landing folder here is the current user's
                        // profile id rather than the file's own folder.
                        btnClickedEvent.underFolder = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

                        // Only the first URL in the reply is used; a reply whose Urls list is
                        // empty is not checked here. No error callback is passed, so a failed
                        // download here raises no FileRequestErrorEvent.
                        CommonComponent.ManagerComponent<VRMeetingDownloadImgManager>.Instance
                            .DownloadImgFromUrl(tempUrlsData.Urls[0].Url, btnClickedEvent,
                                null, inCb, null, 60, false, null, "");
                    }
                },
                inErr =>
                {
                    Debug.LogError("[PDSFileDisplayerForPic][RequestPicByS3Key] Got S3 URL err : " + inErr);
                    if (null != inCb)
                    {
                        inCb(null, "");
                    }
                });

            Debug.Log("[PDSFileDisplayerForPic][RequestPicByS3Key][Leave]");
        }

        /// <summary>
        /// Shared completion callback for every download route and for retries. It turns the bytes
        /// into a texture, shrinks oversized pictures, fits the Image's box to the picture's aspect
        /// ratio, shows it as a sprite, applies displayParam, and reports texture memory to the
        /// owning window.
        /// </summary>
        public void OnDownloadPicComplete(byte[] inData, string inPath)
        {
            if (isDestroyed)
            {
                Debug.LogError("[PDSFileDisplayerForPic][OnDownloadPicComplete] The parent gameObject was destroyed, no need to execute the callback");
                return;
            }

            Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] File size : " + (null != inData ? inData.Length : 0));
            // Null or empty data, which the S3 failure paths send on purpose, ends the load
            // quietly: no sprite, and imgDownloaded stays false.
            if (null == inData || 0 >= inData.Length)
            {
                return;
            }

            Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] Try to load as texture");

            if (null != currentTexture)
            {
                Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] Previous page existed, release it");
                // Destroy is deferred to the end of the frame, which is fine because the old
                // texture is no longer referenced here.
                Destroy(currentTexture);
                currentTexture = null;
            }

            if (null == currentTexture)
            {
                Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] Create new texture");
                // The 2x2 size is temporary; LoadImage replaces it with the decoded image's size
                // and format. The last argument asks for mipmaps, which the bias and anisotropy
                // settings affect.
                currentTexture = new Texture2D(2, 2, TextureFormat.ARGB32, true);
                currentTexture.mipMapBias = mipmapBias;
                currentTexture.anisoLevel = anisotropicLevel;

                currentTexture.name = "PicTex_" + inPath;
            }

            currentTexture.LoadImage(inData);

            // The decoded size is kept before resizing and compression, because the memory record
            // reports the original picture size.
            int origWidth = currentTexture.width;
            int origHeight = currentTexture.height;
            Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] currentTexture width : " +
                      currentTexture.width
                      + ", height : " + currentTexture.height
                      + ", format : " + currentTexture.format);

            // Catches results 8 pixels or smaller on a side, such as the placeholder LoadImage
            // leaves when the bytes do not decode, and downloads again after a short delay. After
            // two retries a small texture is shown as it is.
            if (retryCounter < 2)
            {
                Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] retryCounter : " + retryCounter);
                // Workaround for a bug
                if (8 >= currentTexture.width ||
                    8 >= currentTexture.height)
                {
                    Debug.LogError(
                        "[PDSFileDisplayerForPic][OnDownloadPicComplete] Loaded a very small texture, need to re-download it again");

                    Destroy(currentTexture);
                    currentTexture = null;

                    // Only one retry may be pending; starting a new one cancels the old one.
                    if (null != delayRequestOpenPicFileAgainCoroutine)
                    {
                        StopCoroutine(delayRequestOpenPicFileAgainCoroutine);
                        delayRequestOpenPicFileAgainCoroutine = null;
                    }
                    
                    delayRequestOpenPicFileAgainCoroutine = StartCoroutine(DelayRequestOpenPicFileAgain(fileData));
                    
                    retryCounter++;
                    return;
                }
            }

            int newWidth;
            int newHeight;
            DetermineNewSize(currentTexture.width, currentTexture.height, out newWidth, out newHeight);
            // ResizeTexture runs only when DetermineNewSize changed something, e.g. 3840x2160
            // becomes 1920x1080, while 1280x720 is kept.
            if (currentTexture.width != newWidth || currentTexture.height != newHeight)
            {
                currentTexture = ResizeTexture(currentTexture, newWidth, newHeight, currentTexture.name);
            }

            // Fits the Image inside the original box while keeping the picture's ratio. With the
            // default 850x500 box (ratio 1.7), a 1920x1080 picture (ratio 1.78) is wider, so it
            // gets width 850 and height 850 / 1.78 = 478. A square picture gets height 500 and
            // width 500.
            if (null != currentTexture && 8 < currentTexture.height &&
                8 < currentTexture.width && 0 < origDisplayImgWidth &&
                0 < origDisplayImgHeight)
            {
                float tempTexRatio = currentTexture.width / ((float) currentTexture.height);
                Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] tempTexRatio :  " +
                          tempTexRatio);
                if (tempTexRatio > origDisplayImgRatio)
                {
                    float newHeightValue = 1.0f / tempTexRatio * origDisplayImgWidth;
                    if (null != displayImg)
                    {
                        displayImg.rectTransform.sizeDelta = new Vector2(origDisplayImgWidth, newHeightValue);
                    }
                }
                else
                {
                    float newWidthValue = tempTexRatio * origDisplayImgHeight;
                    if (null != displayImg)
                    {
                        displayImg.rectTransform.sizeDelta = new Vector2(newWidthValue, origDisplayImgHeight);
                    }
                }
            }
            
            // Width, height and format are logged again afterwards so the effect of Compress can
            // be compared with the values logged before.
            TextureUtils.Compress(currentTexture, 8);
            Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] Compressed texture width : " +
                      currentTexture.width
                      + ", height : " + currentTexture.height
                      + ", format : " + currentTexture.format);

            if (null != displayImg)
            {
                displayImg.sprite = Sprite.Create(currentTexture,
                    new Rect(0.0f, 0.0f, currentTexture.width, currentTexture.height), new Vector2(0.5f, 0.5f));
            }
            
            // displayParam is set in Show, so this is null only if the callback runs without a
            // prior Show.
            if (null != displayParam)
            {
                UpdateImagePosAndSize(displayParam.x, displayParam.y, displayParam.scaleX,
                    displayParam.scaleY);
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForPic][OnDownloadPicComplete] displayParam is null");
            }

            imgDownloaded = true;

            Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] Record memory usage");

            // Memory is reported to one owner: a content window controller on this object is keyed
            // by its own GameObject id, and a flat UI decoration controller is keyed by its
            // ParentWindow's id. If neither is present, nothing is recorded.
            PDSContentWindowPicMenuController tempContentWinCtrl = GetComponent<PDSContentWindowPicMenuController>();
            if (null != tempContentWinCtrl)
            {
                Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] Record memory usage for pic content window");
                TextureInfo texInfo = new TextureInfo(currentTexture.GetInstanceID(),
                    origWidth, origHeight, currentTexture.format,
                    true, tempContentWinCtrl.GetOwnerName(), tempContentWinCtrl.GetFileName(), RecordContentType.contentWindowPic);
                CommonComponent.EventBus.TriggerEvent(new RecordContentWindowTextureMemoryUsageEvent(tempContentWinCtrl.gameObject.GetInstanceID(), texInfo));
            }
            else
            {
                PdsFlatUiContentWindowPicController tempDecorateWinCtrl = GetComponent<PdsFlatUiContentWindowPicController>();
                if (null != tempDecorateWinCtrl)
                {
                    Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] Record memory usage for pic decoration window");
                    
                    TextureInfo texInfo = new TextureInfo(currentTexture.GetInstanceID(),
                        origWidth, origHeight, currentTexture.format,
                        true, tempDecorateWinCtrl.GetOwnerName(), tempDecorateWinCtrl.GetFileName(), RecordContentType.decorationPic);
                    
                    if (null != tempDecorateWinCtrl.ParentWindow)
                    {
                        CommonComponent.EventBus.TriggerEvent(
                            new RecordContentWindowTextureMemoryUsageEvent(
                                tempDecorateWinCtrl.ParentWindow.GetInstanceID(), texInfo));
                    }
                    else
                    {
                        Debug.LogError("[PDSFileDisplayerForPic][OnDownloadPicComplete] decorateWindow.ParentWindow is null");
                    }
                }
                else
                {
                    Debug.Log("[PDSFileDisplayerForPic][OnDownloadPicComplete] contentWindow is null and decorateWindow is null");
                }
            }
        }

        /// <summary>
        /// Waits a random 1 to 3 seconds so that retries from several displayers are spread out,
        /// then checks isDestroyed again because the object may have gone during the wait. Retries
        /// always ask for the full-size file through s3Key or the blob route, even if Show asked
        /// for a thumbnail.
        /// </summary>
        private System.Collections.IEnumerator DelayRequestOpenPicFileAgain(FileOpUiEvents.SingleFileData inFileData)
        {
            float tempDelay = Random.Range(1.0f, 3.0f);
            Debug.Log("[PDSFileDisplayerForPic][DelayRequestOpenPicFileAgain] tempDelay : " + tempDelay);
            yield return new WaitForSeconds(tempDelay);
            if (null != inFileData && !isDestroyed)
            {
                if (string.IsNullOrEmpty(inFileData.s3Key))
                {
                    Debug.Log("[PDSFileDisplayerForPic][DelayRequestOpenPicFileAgain] No S3 key, should use blob");

                    RequestOpenPicFile(inFileData.name, inFileData.underFolder, inFileData.blobData,
                        OnDownloadPicComplete);
                }
                else
                {
                    Debug.Log("[PDSFileDisplayerForPic][DelayRequestOpenPicFileAgain] Use S3 key");

                    RequestPicByS3Key(inFileData.name, inFileData.s3Key, OnDownloadPicComplete);
                }
            }
        }

        /// <summary>
        /// Shows an already loaded texture by copying it into a new texture of the same size and
        /// format, then fits and shows it like a download. Unlike OnDownloadPicComplete, it does
        /// not resize, compress, apply displayParam or set imgDownloaded, and it records memory
        /// only for decoration windows.
        /// </summary>
        public void CopyTextureAndShowOnDisplayImg(Texture2D inTex)
        {
            Debug.Log("[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg][Enter]");

            if (null == inTex)
            {
                Debug.LogError("[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] Input texture is null");
                return;
            }

            Debug.Log("[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] inTex : " + inTex.width +
                      ", " + inTex.height + ", format : " + inTex.format);

            currentTexture = null;

            Debug.Log("[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] Create new texture, width: " +
                      inTex.width + ", height: " + inTex.height);

            int width = inTex.width;
            int height = inTex.height;

            currentTexture = new Texture2D(inTex.width, inTex.height, inTex.format, true);
            currentTexture.mipMapBias = mipmapBias;
            currentTexture.anisoLevel = anisotropicLevel;
            // Graphics.CopyTexture needs matching size and format, which is guaranteed here
            // because the target is built from inTex's own width, height and format.
            Graphics.CopyTexture(inTex, currentTexture);

            if (null != currentTexture && 8 < currentTexture.height &&
                8 < currentTexture.width && 0 < origDisplayImgWidth &&
                0 < origDisplayImgHeight)
            {
                float tempTexRatio = currentTexture.width / ((float) currentTexture.height);
                Debug.Log("[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] tempTexRatio :  " +
                          tempTexRatio);
                if (tempTexRatio > origDisplayImgRatio)
                {
                    float newHeight = 1.0f / tempTexRatio * origDisplayImgWidth;
                    displayImg.rectTransform.sizeDelta = new Vector2(origDisplayImgWidth, newHeight);
                }
                else
                {
                    float newWidth = tempTexRatio * origDisplayImgHeight;
                    displayImg.rectTransform.sizeDelta = new Vector2(newWidth, origDisplayImgHeight);
                }
            }

            displayImg.sprite = Sprite.Create(currentTexture,
                new Rect(0.0f, 0.0f, currentTexture.width, currentTexture.height), new Vector2(0.5f, 0.5f));

            Debug.Log("[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] Record memory usage");

            PdsFlatUiContentWindowPicController tempDecorateWinCtrl = GetComponent<PdsFlatUiContentWindowPicController>();
            if (null != tempDecorateWinCtrl)
            {
                Debug.Log(
                    "[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] Record memory usage for pic decoration window");

                TextureInfo texInfo = new TextureInfo(currentTexture.GetInstanceID(),
                    width, height, currentTexture.format,
                    true, tempDecorateWinCtrl.GetOwnerName(), tempDecorateWinCtrl.GetFileName(), 
                    RecordContentType.decorationPic);

                if (null != tempDecorateWinCtrl.ParentWindow)
                {
                    CommonComponent.EventBus.TriggerEvent(
                        new RecordContentWindowTextureMemoryUsageEvent(
                            tempDecorateWinCtrl.ParentWindow.GetInstanceID(), texInfo));
                }
                else
                {
                    Debug.LogError(
                        "[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] decorateWindow.ParentWindow is null");
                }
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] decorateWindow is null");
            }

            Debug.Log("[PDSFileDisplayerForPic][CopyTextureAndShowOnDisplayImg][Leave]");
        }

        /// <summary>
        /// Reports the failure to listeners with an empty message; the Image keeps whatever it
        /// showed before.
        /// </summary>
        private void OnDownloadPictureError(string inError)
        {
            Debug.LogError("[PDSFileDisplayerForPic][OnDownloadPictureError] Error : " + inError);

            CommonComponent.EventBus.TriggerEvent(new FileRequestErrorEvent(""));
        }

        /// <summary>
        /// Makes the path use forward slashes only, e.g. "C:\data\temp/a.png" becomes
        /// "C:/data/temp/a.png".
        /// </summary>
        private string PathProcess(string p_path)
        {
            return p_path.Replace('\\', '/');
        }

        private void OnDestroy()
        {
            Debug.Log("[PDSFileDisplayerForPic][OnDestroy]");

            Debug.Log("[PDSFileDisplayerForPic][OnDestroy] Remove memory usage");

            // The memory record is removed before the texture is destroyed, because the remove
            // event needs the texture's instance id.
            PDSContentWindowPicMenuController tempContentWinCtrl = GetComponent<PDSContentWindowPicMenuController>();
            if (null != tempContentWinCtrl)
            {
                if (currentTexture != null)
                {
                    CommonComponent.EventBus.TriggerEvent(new RemoveContentWindowTextureMemoryUsageEvent(tempContentWinCtrl.gameObject.GetInstanceID(), currentTexture.GetInstanceID()));
                }
            }
            else
            {
                PdsFlatUiContentWindowPicController tempDecorateWinCtrl =
                    GetComponent<PdsFlatUiContentWindowPicController>();
                if (null != tempDecorateWinCtrl && currentTexture != null)
                {
                    CommonComponent.EventBus.TriggerEvent(new RemoveContentWindowTextureMemoryUsageEvent(tempDecorateWinCtrl.gameObject.GetInstanceID(), currentTexture.GetInstanceID()));
                }
            }

            if (null != currentTexture)
            {
                DestroyImmediate(currentTexture);
                currentTexture = null;
            }

            // Set before the coroutine is stopped, so any download callback that arrives later
            // returns at once.
            isDestroyed = true;
            if (null != delayRequestOpenPicFileAgainCoroutine)
            {
                StopCoroutine(delayRequestOpenPicFileAgainCoroutine);
                delayRequestOpenPicFileAgainCoroutine = null;
            }
        }

        /// <summary>
        /// Opens the picture in a flat picture window; the 360 button calls the same method with
        /// true.
        /// </summary>
        public void OnOpenBtnClick()
        {
            Debug.Log("[PDSFileDisplayerForPic][OnOpenBtnClick][Enter]");

            OpenToPicWindow(false);

            Debug.Log("[PDSFileDisplayerForPic][OnOpenBtnClick][Leave]");
        }

        /// <summary>
        /// Moves and scales the Image's RectTransform, keeping its current z position and z scale;
        /// the RectTransform is looked up once and cached.
        /// </summary>
        public void UpdateImagePosAndSize(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (null == displayImg)
            {
                Debug.LogError("[PDSFileDisplayerForPic][UpdateImagePosAndSize] displayImg is null");
                return;
            }

            if (null == imgRectTrans)
            {
                imgRectTrans = displayImg.GetComponent<RectTransform>();
            }

            if (null == imgRectTrans)
            {
                Debug.LogError("[PDSFileDisplayerForPic][UpdateImagePosAndSize] imgRectTrans is null");
                return;
            }

            if (null != imgRectTrans)
            {
                imgRectTrans.localPosition = new Vector3(inX, inY, imgRectTrans.localPosition.z);
                imgRectTrans.localScale = new Vector3(inScaleX, inScaleY, imgRectTrans.localScale.z);
            }
        }

        /// <summary>
        /// Turning the Image off and on in the same call runs its disable and enable handling,
        /// which makes the UI redraw it.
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
        /// Scales a picture down to fit inside 1920x1080 while keeping its ratio; pictures already
        /// inside the box and non-positive sizes are returned unchanged. The side that goes
        /// furthest over the limit decides the scale: 4000x1000 gives ratios 2.08 and 0.93, so the
        /// result is 1920x480. 1000x3000 is height-bound and becomes 360x1080. The other side is
        /// truncated to an int.
        /// </summary>
        private void DetermineNewSize(int inWidth, int inHeight, out int newWidth, out int newHeight)
        {
            Debug.Log("[PDSFileDisplayerForPic][DetermineNewSize][Enter] inWidth : " + inWidth +
                      ", inHeight : " + inHeight);
            newWidth = inWidth;
            newHeight = inHeight;

            if (0 >= inWidth || 0 >= inHeight)
            {
                Debug.Log("[PDSFileDisplayerForPic][DetermineNewSize][Leave] inWidth or inHeight is smaller than 0");
                return;
            }

            float tempWidthAspectRatio = inWidth / 1920.0f;
            float tempHeightAspectRatio = inHeight / 1080.0f;
            if (tempWidthAspectRatio > 1.0f || tempHeightAspectRatio > 1.0f)
            {
                if (tempWidthAspectRatio >= tempHeightAspectRatio)
                {
                    newWidth = 1920;
                    newHeight = (int) (inHeight * (1920.0f / inWidth));

                    Debug.Log("[PDSFileDisplayerForPic][DetermineNewSize] Calc based on width, newWidth : " + newWidth
                              + ", newHeight : " + newHeight);
                }
                else
                {
                    newHeight = 1080;
                    newWidth = (int) (inWidth * (1080.0f / inHeight));

                    Debug.Log("[PDSFileDisplayerForPic][DetermineNewSize] Calc based on height, newWidth : " + newWidth
                              + ", newHeight : " + newHeight);
                }
            }
            else
            {
                Debug.Log(
                    "[PDSFileDisplayerForPic][DetermineNewSize] width and height are both not over 1080p, no need to re-scale");
            }

            Debug.Log("[PDSFileDisplayerForPic][DetermineNewSize][Leave]");
        }

        /// <summary>
        /// Keeps the 360 button in step with the base open button, so both respect the private
        /// picture limit.
        /// </summary>
        public override void EnableOpenBtn(bool inEnable)
        {
            Debug.Log("[PDSFileDisplayerForPic][EnableOpenBtn][Enter]");

            base.EnableOpenBtn(inEnable);

            if (null != openAs360ImageBtn)
            {
                openAs360ImageBtn.SetBtnEnable(inEnable);
            }

            Debug.Log("[PDSFileDisplayerForPic][EnableOpenBtn][Leave]");
        }

        public void OnOpenAs360BtnClick()
        {
            Debug.Log("[PDSFileDisplayerForPic][OnOpenAs360BtnClick][Enter]");

            OpenToPicWindow(true);

            Debug.Log("[PDSFileDisplayerForPic][OnOpenAs360BtnClick][Leave]");
        }

        /// <summary>
        /// Asks for a new picture window holding fileData, currentTexture and the 360 flag.
        /// currentTexture is still null if the download has not finished yet. The window is created
        /// through an event, after which the button state is refreshed and the file browser is
        /// closed.
        /// </summary>
        private void OpenToPicWindow(bool in360Mode)
        {
            Debug.Log("[PDSFileDisplayerForPic][OpenToPicWindow][Enter]");

            PDSPicDataPackage tempDataPackage = new PDSPicDataPackage(fileData, currentTexture, in360Mode);

            PDSPanelFileBrowserController tempFileBrowserController = null;

            if (null != parentPanelGameObject)
            {
                tempFileBrowserController = parentPanelGameObject.GetComponent<PDSPanelFileBrowserController>();
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForPic][OpenToPicWindow] No parentPanelGameObject");
            }

            // A browser that is being dragged is dropped first, so that the new window is created
            // after the drag has ended.
            if (null != tempFileBrowserController && tempFileBrowserController.StatusBar.IsDragging())
            {
                Debug.Log(
                    "[PDSFileDisplayerForPic][OpenToPicWindow] The file browser is dragging, need to stop drag to put it in a new stack then create new content window");
                tempFileBrowserController.StatusBar.StopDragging();
            }

            // Without VR, the window is placed 1.0 in front of the view camera by moving a
            // temporary GameObject there and reading its position and rotation. In VR, the window
            // is placed relative to the parent panel.
            if (CommonComponent.VRSystem.instance.IsNonVRMode && parentPanelGameObject != null)
            {
                Debug.Log(
                    "[PDSFileDisplayerForPic][OpenToPicWindow] Create content window in specific transform in viewer mode.");
                GameObject tempGameObj = new GameObject();
                // get target position for viewer mode
                NoneVRPlayerUtils.MoveInFrontOfViewCameraImmediately(tempGameObj.transform, 1.0f);

                CommonComponent.EventBus.TriggerEvent(
                    new PDSCreatePicFileWindowEvent(CommonComponent.Hand.RIGHT, tempDataPackage,
                        tempGameObj.transform.position, tempGameObj.transform.rotation, false));
            }
            else
            {
                CommonComponent.EventBus.TriggerEvent(
                    new PDSCreatePicFileWindowEvent(CommonComponent.Hand.RIGHT, parentPanelGameObject,
                        tempDataPackage));
            }

            // Checked again after the create request because the new window may have reached the
            // private picture limit.
            if (CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePicNumberLimit())
            {
                Debug.Log("[PDSFileDisplayerForPic][OpenToPicWindow] Over limit, disable the open button");
                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForPic][OpenToPicWindow] Not over limit, enable the open button");
                EnableOpenBtn(true);
            }

            if (null != tempFileBrowserController)
            {
                Debug.Log(
                    "[PDSFileDisplayerForPic][OpenToPicWindow] Try to close file browser when open a content window");
                tempFileBrowserController.OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError(
                    "[PDSFileDisplayerForPic][OpenToPicWindow] parentPanelGameObject is not a file browser");
            }

            Debug.Log("[PDSFileDisplayerForPic][OpenToPicWindow] Send telemetry");

            // The same Picture telemetry event is sent for flat and 360 opens.
            CommonComponent.EventBus.TriggerEvent(new TelemetryOpenFileRequestEvent(FileType.Picture));

            Debug.Log("[PDSFileDisplayerForPic][OpenToPicWindow][Leave]");
        }
        
        /// <summary>
        /// For 360 images the main open button is relabeled as the 2D view, since the separate 360
        /// button offers the immersive view.
        /// </summary>
        protected override void SetupL10NTexts()
        {
            base.SetupL10NTexts();
            
            if (null != openAs360ImageBtnText)
            {
                openAs360ImageBtnText.text = SmartLocalization.LanguageManager.Instance
                    .GetTextValue("STRING_FileBrowser_Btn_Open_360video");
            }

            if (null != fileData && null != fileData.blobData && fileData.blobData.is360Img)
            {
                if (null != openBtnText)
                {
                    openBtnText.text = SmartLocalization.LanguageManager.Instance
                        .GetTextValue("STRING_FileBrowser_Btn_Open_2DView");
                }
            }
        }
    }
}
