/*
 * Drives one PDF content window in a shared meeting scene. It loads pages through a PDF displayer,
 * tracks the current page and the pan and zoom of the inner image, and mirrors that state into a
 * window record that goes to a web service and to other users. A window starts locally in Open,
 * becomes shared through PublishWindow, and is rebuilt on other clients by
 * SetupPublishedContentWindowData from the server record. In that record, genericData holds the
 * file description as JSON, and extraData holds the page, total pages, position and scale as JSON.
 * Page changes all pass through ShowSpecificPage, while drag and zoom callbacks from the zoom
 * helper throttle their network updates by counting callbacks. Closing runs the big-screen uncast,
 * then the server delete, then a close event, in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting;
using VRMeeting.Events.UI;
using VRMeeting.Data;
using VRMeeting.Events.TelemetryEvents;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Session;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.PDS.UI.ExtandedCompoent;
using VRMeeting.Multiplayer;


namespace VRMeeting.PDS.UI.ContentWindow

{
    /// <summary>
    /// Builds on PDSContentWindowBaseController, which supplies StatusBar, uiView, IsPublished,
    /// myPublishedContentWindowData and the big-screen casting state used throughout; this class
    /// adds the PDF page, zoom and publish logic on top.
    /// </summary>
    public class PDSContentWindowPdfMenuController : PDSContentWindowBaseController
    {
        /// <summary>
        /// Loads and shows page images; its TotalPageNum, current image rect sizes and original
        /// image sizes feed the page text and the zoom arithmetic below.
        /// </summary>
        [SerializeField] private PDSFileDisplayerForPdf displayer;
        /// <summary>
        /// Its blocker is lowered by OnSetPdfShareStatusComplete; every other request in this class
        /// uses the base uiView blocker instead.
        /// </summary>
        [SerializeField] private PDSContentWindowPdfMenuView menuView;

        public PDSContentWindowPdfMenuView MenuView { get { return menuView; } }
        /// <summary>
        /// Inner image drag and zoom helper. Awake hooks its callbacks, and its local position and
        /// scale are read whenever page state is packed into extra data. Most callers fall back to
        /// position (0,0) and scale (1,1) when it is null.
        /// </summary>
        [SerializeField] private PDSUiTwoHandsZoomHelper uiZoomHelper;

        /// <summary>
        /// Created lazily inside the Open display callback and refreshed from this controller every
        /// time Open finishes loading a file.
        /// </summary>
        private PDSContentWindowPdfMenuModel contentWindowModel;
        /// <summary>
        /// The same object as StatusBar, cast in Awake; it stays null if StatusBar is of another
        /// type.
        /// </summary>
        private PDSStatusBarForPdfWindowController statusBarForPdf;

        /// <summary>
        /// Pages are numbered from 1; Open starts here and ShowPreviousPage never goes below it.
        /// </summary>
        private const int initPage = 1;

        /// <summary>
        /// Stays -1 until Open or SetupPublishedContentWindowData sets a real page, so a window
        /// built purely from server data always finds a different page and downloads it.
        /// </summary>
        private int currentPage = -1;
        /// <summary>
        /// Holds the file description; set by Open, or created by SetupPublishedContentWindowData
        /// for a window that arrives from the server with extra data.
        /// </summary>
        private PDSPdfDataPackage dataPackage;
        /// <summary>
        /// Seconds this window has spent unpublished, summed in Update and reported once in
        /// OnDestroy.
        /// </summary>
        private float localPlayTotalTime = 0f;

        //---------------------------------------

        public PDSContentWindowPdfMenuModel ContentWindowModel
        {
            get
            {
                return contentWindowModel;
            }
        }

        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
        }

        /// <summary>
        /// Falls back to currentPage when no displayer is assigned.
        /// </summary>
        public int TotalPage
        {
            get
            {
                if(null != displayer)
                {
                    return displayer.TotalPageNum;
                }

                return currentPage;
            }
        }

        /// <summary>
        /// Allows one retry in ShowSpecificPage after a failed page download; only a successful
        /// load sets it back to 0.
        /// </summary>
        private int downloadPageRetryCounter = 0;

        /// <summary>
        /// Publish and unpublish callbacks are kept here because the request handlers run later;
        /// each handler invokes its callback once and then clears it.
        /// </summary>
        private CallbackDefs.VoidDelegate publishWindowCb;
        private CallbackDefs.StringDelegate publishWindowErrCb;
        private CallbackDefs.VoidDelegate unPublishWindowCb;
        private CallbackDefs.VoidDelegate unPublishWindowErrCb;
        private int draggingUpdateCounter = 0;
        /// <summary>
        /// Threshold for the drag and zoom counters, counted per helper callback. A counter must
        /// exceed it before the next callback sends. Example: from 0, callbacks 1 to 91 raise the
        /// counter to 91, and callback 92 sends and resets it, so one update goes out every 92
        /// callbacks.
        /// </summary>
        private const int updateMoveZoomDataToServerFrames = 90;
        private int zoomingUpdateCounter = 0;

        //--------------------------------------
        #region Unity Script Life Circle

        void Awake()
        {
            // The PDF status bar type adds the zoom value and zoom button controls used by the
            // zoom handlers.
            statusBarForPdf = StatusBar as PDSStatusBarForPdfWindowController;

            // The four callbacks registered here are removed in OnDestroy with the same method
            // groups, so registration and removal match one to one.
            if (null != uiZoomHelper)
            {
                uiZoomHelper.RegisterCbForDraggingStart(OnInnerContentDraggingStart);
                uiZoomHelper.RegisterCbForDraggingUpdate(OnInnerContentDraggingUpdate);
                uiZoomHelper.RegisterCbForDraggingEnd(OnInnerContentDraggingEnd);
                uiZoomHelper.RegisterCbForZoomUpdate(OnInnerContentZoomUpdate);
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][Awake] uiZoomHelper is null");
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Only unpublished time counts. Publishing pauses this timer and unpublishing resumes
            // it.
            if(!IsPublished)
            {
                localPlayTotalTime += Time.deltaTime;
            }
        }

        protected override void OnDestroy()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][OnDestroy]");
            // Viewing time is reported only when the window is unpublished at destruction; it then
            // includes every unpublished stretch, even ones before an earlier publish.
            if (!IsPublished)
            {
                Debug.Log("[PDSContentWindowPdfMenuController][OnDestroy] TelemetryViewContentEvent: FileType.Pdf");
                EventBus.TriggerEvent(new TelemetryViewContentEvent(Telemetry.TelemetryContentCategory.File,
                                                                    FileType.Pdf,
                                                                    localPlayTotalTime));
            }
            // Base teardown runs before the zoom helper callbacks are removed.
            base.OnDestroy();
            if (null != uiZoomHelper)
            {
                uiZoomHelper.UnregisterCbForDraggingStart(OnInnerContentDraggingStart);
                uiZoomHelper.UnregisterCbForDraggingUpdate(OnInnerContentDraggingUpdate);
                uiZoomHelper.UnregisterCbForDraggingEnd(OnInnerContentDraggingEnd);
                uiZoomHelper.UnregisterCbForZoomUpdate(OnInnerContentZoomUpdate);
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][OnDestroy] uiZoomHelper is null");
            }
        }

        #endregion

        //------------------------------------------
        #region Request From Base Class

        public override void Open(object inInfo)
        {
            // Base open runs first; the page is then reset to 1 for every file opened this way.
            base.Open(inInfo);
            currentPage = initPage;
            // A null or different info object gives null here and takes the error branch, leaving
            // page 1 set and no file shown.
            dataPackage = inInfo as PDSPdfDataPackage;
            Debug.Log("[PDSContentWindowPdfMenuController][Open] currentPage : " + currentPage);
            if (dataPackage != null)
            {
                Debug.Log("[PDSContentWindowPdfMenuController][Open]");

                // The helper's current position and scale are reused, so an already zoomed image
                // keeps its view; without a helper the page shows at the origin with scale 1.
                PDSDisplayPdfParam tempPdfDisplayParam = null;
                if (null != uiZoomHelper)
                {
                    tempPdfDisplayParam = new PDSDisplayPdfParam(currentPage,
                                                                                        uiZoomHelper.GetControlledTransformLocalPos().x,
                                                                                        uiZoomHelper.GetControlledTransformLocalPos().y,
                                                                                        uiZoomHelper.GetControlledTransformScale().x,
                                                                                        uiZoomHelper.GetControlledTransformScale().y);
                }
                else
                {
                    tempPdfDisplayParam = new PDSDisplayPdfParam(currentPage, 0f, 0f, 1f, 1f);
                }
                StatusBar.StatusBarView.SetTitleText(dataPackage.fileData.name);
                // The completion callback fills the status bar and the window record, and it reads
                // TotalPageNum only once the page has been shown.
                displayer.Show(dataPackage.fileData,
                                        tempPdfDisplayParam,
                                        (inObj) =>
                                        {
                                            StatusBar.StatusBarView.SetPageText(currentPage, displayer.TotalPageNum);
                                            StatusBar.ShowOwnerVisibleUis();

                                            // Packs page, total pages and the helper's position
                                            // and scale; PublishWindow builds extra data with the
                                            // same layout.
                                            PDSContentWindowPdfExtraData tempExtraData = new PDSContentWindowPdfExtraData();
                                            tempExtraData.currentPage = currentPage;
                                            tempExtraData.totalPage = displayer.TotalPageNum;
                                            if (null != uiZoomHelper)
                                            {
                                                tempExtraData.x = uiZoomHelper.GetControlledTransformLocalPos().x;
                                                tempExtraData.y = uiZoomHelper.GetControlledTransformLocalPos().y;
                                                tempExtraData.scaleX = uiZoomHelper.GetControlledTransformScale().x;
                                                tempExtraData.scaleY = uiZoomHelper.GetControlledTransformScale().y;
                                            }
                                            else
                                            {
                                                tempExtraData.x = 0f;
                                                tempExtraData.y = 0f;
                                                tempExtraData.scaleX = 1f;
                                                tempExtraData.scaleY = 1f;
                                            }
                                            Debug.Log("[PDSContentWindowPdfMenuController][Open] extra data, " +
                                                        "x : " + tempExtraData.x + ", " +
                                                        "y : " + tempExtraData.y + ", " +
                                                        "scaleX : " + tempExtraData.scaleX + ", " +
                                                        "scaleY : " + tempExtraData.scaleY);
                                            // Creates or refreshes the local window record even
                                            // though nothing is published yet, so page changes and
                                            // the drag and zoom handlers have extraData to parse
                                            // later.
                                            UpdatePublishedContentWindowData(JsonUtility.ToJson(dataPackage.fileData),
                                                                                                        JsonUtility.ToJson(tempExtraData));
                                            if (contentWindowModel == null)
                                            {
                                                contentWindowModel = new PDSContentWindowPdfMenuModel();
                                            }
                                            // The model is refreshed from this controller and then
                                            // given the file JSON as its generic data.
                                            contentWindowModel.UpdateContentWindowData(this);
                                            contentWindowModel.SetGenericData(JsonUtility.ToJson(dataPackage.fileData));
                                        }
                                        );
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][Open] dataPackage is null");
            }

        }

        public override void SetupPublishedContentWindowData(PublishedContentWindowData inData)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData]");
            // A destroyed window returns before base setup, so no transform or displayer is
            // touched.
            if (IsDestroyed)
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData] This pdf window is destroyed, unable to setup data");
                return;
            }

            base.SetupPublishedContentWindowData(inData);

            if (inData != null)
            {
                // Server values are world position, Euler rotation and local scale, applied
                // directly to this window.
                transform.position = new Vector3(inData.posX, inData.posY, inData.posZ);
                transform.rotation = Quaternion.Euler(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
                transform.localScale = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);

                // genericData holds the SingleFileData JSON written by Open and PublishWindow;
                // extraData holds the page and view JSON.
                SingleFileData tempSingleFileData = JsonUtility.FromJson<SingleFileData>(inData.genericData);
                PDSContentWindowPdfExtraData tempExtraData = JsonUtility.FromJson<PDSContentWindowPdfExtraData>(inData.extraData);

                if (null != tempSingleFileData)
                {
                    bool tempNeedToDownload = false;
                    StatusBar.StatusBarView.SetTitleText(tempSingleFileData.name);
                    PDSDisplayPdfParam tempPdfDisplayParam = null;
                    if (null != tempExtraData)
                    {
                        Debug.Log("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData] currentPage : " + currentPage);
                        Debug.Log("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData] tempExtraData : " + tempExtraData.ToString());
                        // Compared before the page is clamped, so a fresh window with currentPage
                        // -1 always downloads; a matching page only repositions the image further
                        // down.
                        if (currentPage != tempExtraData.currentPage)
                        {
                            Debug.Log("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData] local currentPage is different with data from server, need to download page again.");
                            tempNeedToDownload = true;
                        }
                        // Server pages below 1 become 1. Example: a stored page of 0 is shown as
                        // page 1, and currentPage takes 1.
                        if (tempExtraData.currentPage <= 0)
                        {
                            tempExtraData.currentPage = 1;
                        }
                        currentPage = tempExtraData.currentPage;
                        // Total pages come from the server, so the page text and ShowNextPage's
                        // upper clamp have a value before the displayer has loaded anything here.
                        displayer.TotalPageNum = tempExtraData.totalPage;
                        tempPdfDisplayParam = new PDSDisplayPdfParam(tempExtraData.currentPage,
                                                                                        tempExtraData.x, tempExtraData.y,
                                                                                        tempExtraData.scaleX, tempExtraData.scaleY);
                        // Windows that did not come through Open get a dataPackage here, because
                        // page changes and publish updates read dataPackage.fileData.
                        if(dataPackage == null)
                        {
                            Debug.Log("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData] Try to create dataPackage");
                            dataPackage = new PDSPdfDataPackage(tempSingleFileData);
                        }
                    }
                    else
                    {
                        // With no extra data, tempNeedToDownload stays false, so this display
                        // param is not passed to the displayer below; only the title has been set.
                        Debug.LogError("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData] No extra data, show the first page");
                        tempPdfDisplayParam = new PDSDisplayPdfParam(initPage, 0f, 0f, 1f, 1f);
                    }
                    Debug.Log("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData] tempNeedToDownload : " + tempNeedToDownload);
                    if (tempNeedToDownload)
                    {
                        // Download path: the new page is shown with the server's position and
                        // scale, then the image is re-enabled in the callback.
                        displayer.Show(tempSingleFileData,
                                                tempPdfDisplayParam,
                                                (inObj) =>
                                                {
                                                    displayer.ReEnableImg();
                                                });
                    }
                    else
                    {
                        // Same page as local: only the server's position and scale are applied,
                        // with no reload.
                        if (tempExtraData != null)
                        {
                            displayer.UpdateImagePosAndSize(tempExtraData.x, tempExtraData.y, tempExtraData.scaleX, tempExtraData.scaleY);
                        }
                        else
                        {
                            Debug.LogError("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData] tempExtraData is null");
                        }
                    }
                }
                else
                {
                    Debug.LogError("[PDSContentWindowPdfMenuController][SetupPublishedContentWindowData] SingleFileData not found, close self");
                    // A record whose genericData does not parse closes the window through the full
                    // uncast, unpublish and close path.
                    UnCastBigScreenAndUnPublishThenDestroy();
                }
            }
        }

        public override void SetupStatusBar()
        {
            base.SetupStatusBar();
            // Page text is set after base setup; it shows -1 if no page has been set yet.
            StatusBar.StatusBarView.SetPageText(currentPage, displayer.TotalPageNum);
        }

        #endregion

        //-------------------------------------------
        //Public Functions

        #region Server Request Or Reply

        private void UpdatePdfStatusWithScreenIndexToServer(int inScreenIndex, int inPage, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][UpdatePdfStatusWithScreenIndexToServer]");
            // The ScaledViewer camera status supplies the pan and scale sent with the share
            // status.
            ScaledViewer.CamStatus tempCamStatus = ScaledViewer.instance.GetCameraStatus();
            FilePdfInputDataScreens tempInputData = new FilePdfInputDataScreens();
            tempInputData.version = Version.GetFullVersion();
            tempInputData.filepath = dataPackage.fileData.name;
            tempInputData.underFolder = dataPackage.fileData.underFolder;
            tempInputData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // IsShare reports whether this window is already cast to the given screen.
            tempInputData.IsShare = IsCastingToBigScreen(inScreenIndex);
            tempInputData.moveX = tempCamStatus.PositionX;
            tempInputData.moveY = tempCamStatus.PositionY;
            tempInputData.scale = tempCamStatus.Scale;
            // Without a current user an error is logged and a fixed fallback id is sent instead.
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                tempInputData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][UpdatePdfStatusToServer] Unable to get user ID");
                tempInputData.Uid = "1";
            }
            tempInputData.PageIndex = inPage;
            tempInputData.screenIndex = inScreenIndex;
            VrMeetingWebServiceHelper tempService = new VrMeetingWebServiceHelper();
            // The request result goes to inCb or inErrorCb.
            tempService.SetPdfShareStatusScreensRequest(tempInputData, false, inCb, inErrorCb);
        }
        private void OnSetPdfShareStatusComplete(string inStr)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][OnSetPdfShareStatusComplete]");
            // The screen index comes from the reply; an unparseable reply falls back to screen 0.
            PdfStatusDataWithScreenIndex tempData = JsonUtility.FromJson<PdfStatusDataWithScreenIndex>(inStr);
            int tempScreenIndex = 0;
            if (tempData != null)
            {
                tempScreenIndex = tempData.screenIndex;
            }
            ScaledViewer.CamStatus tempCamStatus = ScaledViewer.instance.GetCameraStatus();
            // Local listeners receive the file, the current page texture and the camera view;
            // ShareFileEvent for the PDF type follows.
            EventBus.TriggerEvent(new SharePdfFileEvent
            {
                filename = dataPackage.fileData.name,
                texture = displayer.GetTexture(),
                pageIndex = currentPage,
                underFolder = dataPackage.fileData.underFolder,
                moveX = tempCamStatus.PositionX,
                moveY = tempCamStatus.PositionY,
                scale = tempCamStatus.Scale,
                screenIndex = tempScreenIndex
            });

            EventBus.TriggerEvent(new ShareFileEvent(FileType.Pdf));

            Debug.Log("[PDSContentWindowPdfMenuController][OnSetPdfShareStatusComplete] tempScreenIndex : " + tempScreenIndex);
            // Other users are sent the full URL of the current page together with screen, file,
            // page and camera values.
            string tempFullFileUrl = displayer.GetUrlByPageIndex(currentPage);
            VRMeetingMultiplayerManager.instance.SendSharePdfWithScreenIndexMessage(tempScreenIndex,
                                                                                              dataPackage.fileData.name,
                                                                                              dataPackage.fileData.underFolder,
                                                                                              currentPage,
                                                                                              tempCamStatus.PositionX,
                                                                                              tempCamStatus.PositionY,
                                                                                              tempCamStatus.Scale,
                                                                                              tempFullFileUrl);
            // Lowers the menu view's blocker, not uiView's.
            menuView.SetBlockerActive(false);
        }

        public  void UnCastBigScreenAndUnPublishThenDestroy()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][UnCastBigScreenAndUnPublishThenDestroy][Enter]");
            // Finds only the first screen this window is cast to; -1 means none. Example: flags
            // {false, true, true} give index 1, and only screen 1 is cleared here.
            int tempUncastScreenIndex = -1;
            if (null != isCastingToBigScreens)
            {
                for (int i = 0; i < isCastingToBigScreens.Length; i++)
                {
                    if (isCastingToBigScreens[i])
                    {
                        tempUncastScreenIndex = i;
                        break;
                    }
                }
            }
            string tempWindowGuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
            // Big-screen stop telemetry is sent on every call, even when nothing is cast; the guid
            // is empty when there is no record.
            EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(Telemetry.TelemetryContentCategory.File,
                                                                       FileType.Pdf, TelemetrySharingTarget.BigScreen,
                                                                       tempWindowGuid));
            if (tempUncastScreenIndex >= 0)
            {
                Debug.Log("[PDSContentWindowPdfMenuController][UnCastBigScreenAndUnPublishThenDestroy] This window was cast to big screen, try to uncast, tempUncastScreenIndex : " + tempUncastScreenIndex);
                uiView.SetBlockerActive(true);
                // Both outcomes of clearing the presenter continue to UnPublishThenDestroy; only
                // success also clears the casting flag, tells other users and lowers the blocker.
                ClearPresenterOfScreenIndex(tempUncastScreenIndex,
                                                    (inData) =>
                                                    {
                                                        SetIsCastingToBigScreen(inData.screenIndex, false);

                                                        if (VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
                                                        {
                                                            VRMeetingMultiplayerManager.instance.SendUnCastPDSScreenWithScreenIndexMessage(inData.screenIndex);
                                                        }
                                                        uiView.SetBlockerActive(false);
                                                        UnPublishThenDestroy();
                                                    },
                                                    (inErr) =>
                                                    {
                                                        Debug.LogError("[PDSContentWindowPdfMenuController][UnCastBigScreenAndUnPublishThenDestroy] Err : " + inErr);
                                                        UnPublishThenDestroy();
                                                    }, true);
            }
            else
            {
                UnPublishThenDestroy();
            }
            Debug.Log("[PDSContentWindowPdfMenuController][UnCastBigScreenAndUnPublishThenDestroy][Leave]");
        }

        private void UnPublishThenDestroy()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][UnPublishThenDestroy] IsPublished : " + IsPublished);
            // A published window is deleted on the server first, with the blocker up while
            // waiting; success and failure both end with the close event.
            if (IsPublished)
            {
                uiView.SetBlockerActive(true);
                UnPublishWindow(
                    () =>
                    {
                        // Runs inside UnPublishWindow's success callback, which fires before
                        // OnDeleteContentWindowDataRequestComplete empties the guid, so this
                        // message still carries the real guid.
                        if(MyPublishedContentWindowData != null)
                        {
                            Debug.Log("[PDSContentWindowPdfMenuController][UnPublishThenDestroy] Tell others I unpublished window, guid : " + MyPublishedContentWindowData.guid);
                            VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(MyPublishedContentWindowData.guid, GetTimeStampInMiliSec());
                        }
                        uiView.SetBlockerActive(false);
                        // The close event names this gameObject and the right hand; removing the
                        // window is left to whoever handles that event.
                        EventBus.TriggerEvent(new PDSClosePdfWindowEvent(CommonComponent.Hand.RIGHT, gameObject, null));
                    },
                    () =>
                    {
                        Debug.LogError("[PDSContentWindowPdfMenuController][UnPublishThenDestroy] Unpublish failed, still need to close this window");
                        uiView.SetBlockerActive(false);
                        EventBus.TriggerEvent(new PDSClosePdfWindowEvent(CommonComponent.Hand.RIGHT, gameObject, null));
                    });
            }
            else
            {
                Debug.Log("[PDSContentWindowPdfMenuController][UnPublishThenDestroy] The window is not published, just close it");
                EventBus.TriggerEvent(new PDSClosePdfWindowEvent(CommonComponent.Hand.RIGHT, gameObject, null));
            }
        }

        #endregion



        #region Page Changing

        public void ShowNextPage(CallbackDefs.VoidDelegate inCb = null)
        {
            // Increment, then clamp to TotalPageNum. Example: on page 5 of 5, currentPage becomes
            // 6, is clamped back to 5, and page 5 is loaded and pushed again.
            currentPage++;
            Debug.Log("[PDSContentWindowPdfMenuController][ShowNextPage] currentPage : " + currentPage + ", total page : " + displayer.TotalPageNum);
            if (currentPage > displayer.TotalPageNum)
            {
                currentPage = displayer.TotalPageNum;
            }
            ShowSpecificPage(currentPage, inCb);
        }

        /// <summary>
        /// Call by controller only, to handle the request from Network window (page changed notify)
        /// </summary>
        /// <param name="inPageIndex"></param>
        public void BeRequestToShowSpecificPage(int inPageIndex)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][BeRequestToShowSpecificPage] inPageIndex : " + inPageIndex);
            // Only windows with a record can follow a remote page change; a window without one
            // returns with its page unchanged.
            if (null == myPublishedContentWindowData)
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][BeRequestToShowSpecificPage] No myPublishedContentWindowData, this one should be not published one");
                return;
            }
            // The requested page is taken as given, with no range clamp.
            currentPage = inPageIndex;
            SingleFileData tempSingleFileData = JsonUtility.FromJson<SingleFileData>(myPublishedContentWindowData.genericData);
            PDSContentWindowPdfExtraData tempExtraData = JsonUtility.FromJson<PDSContentWindowPdfExtraData>(myPublishedContentWindowData.extraData);
            if (tempSingleFileData != null)
            {
                PDSDisplayPdfParam tempPdfDisplayParam = null;
                if (tempExtraData != null)
                {
                    // Position and scale come from the stored extra data, not from the zoom
                    // helper, so the view matches the last saved state.
                    tempPdfDisplayParam = new PDSDisplayPdfParam(inPageIndex,
                                                                                        tempExtraData.x,
                                                                                        tempExtraData.y,
                                                                                        tempExtraData.scaleX,
                                                                                        tempExtraData.scaleY);
                    // The new page is written only into the local record; no server request is
                    // made here.
                    tempExtraData.currentPage = currentPage;
                    myPublishedContentWindowData.extraData = JsonUtility.ToJson(tempExtraData);
                    Debug.Log("[PDSContentWindowPdfMenuController][BeRequestToShowSpecificPage] Set current page in extra data to : " + tempExtraData.currentPage);
                }
                else
                {
                    tempPdfDisplayParam = new PDSDisplayPdfParam(inPageIndex,
                                                                                        0f,
                                                                                        0f,
                                                                                        1f,
                                                                                        1f);
                }
                // Called without completion or error callbacks, so a failed download here is
                // neither retried nor reported.
                displayer.Show(tempSingleFileData,
                                        tempPdfDisplayParam);
                StatusBar.StatusBarView.SetPageText(inPageIndex, displayer.TotalPageNum);
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][BeRequestToShowSpecificPage] Unable to parse data from genericData");
            }
        }

        public void ShowSpecificPage(int inPageIndex, CallbackDefs.VoidDelegate inCb = null)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] inPageIndex : " + inPageIndex);
            PDSDisplayPdfParam tempPdfDisplayParam = null;
            // The helper's position and scale are kept so the zoom survives the page change; only
            // moveY may be recomputed below.
            if (null != uiZoomHelper)
            {
                tempPdfDisplayParam = new PDSDisplayPdfParam(inPageIndex,
                                                                                    uiZoomHelper.GetControlledTransformLocalPos().x,
                                                                                    uiZoomHelper.GetControlledTransformLocalPos().y,
                                                                                    uiZoomHelper.GetControlledTransformScale().x,
                                                                                    uiZoomHelper.GetControlledTransformScale().y);
            }
            else
            {
                tempPdfDisplayParam = new PDSDisplayPdfParam(inPageIndex, 0f, 0f, 1f, 1f);
            }
            // Page text and currentPage change before the load, so the retry path below reloads
            // currentPage.
            StatusBar.StatusBarView.SetPageText(inPageIndex, displayer.TotalPageNum);
            currentPage = inPageIndex;
            // A ratio above 1 takes the landscape branch. A positive width over a zero height
            // gives infinity and goes landscape; zero over zero gives NaN and takes the other
            // branch.
            float tempImageRatio = displayer.GetCurrentImgRectWidth() / displayer.GetCurrentImgRectHeight();
            Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] tempData.scaleX : " + tempPdfDisplayParam.scaleX + ", imgRatio : " + tempImageRatio);
            if (tempImageRatio > 1f)
            {
                if (tempPdfDisplayParam.scaleX > 1f)
                {
                    Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] User zoomed in, need to help to set the Y to top of the image");
                    // With rect height H, original height O and scale s, moveY = -(H(s-1)/2 -
                    // (O-H)(s-1)/2) - (O-H)(s-2)/2. Example: H 600, O 800, s 2 gives -(300 - 100)
                    // - 0 = -200; s 3 gives -(600 - 200) - 100 = -500.
                    tempPdfDisplayParam.moveY = -(displayer.GetCurrentImgRectHeight() * (tempPdfDisplayParam.scaleX - 1f) / 2f
                                                            - (displayer.OrigImgHeight - displayer.GetCurrentImgRectHeight()) * (tempPdfDisplayParam.scaleX - 1f) / 2f)
                                                            - (displayer.OrigImgHeight - displayer.GetCurrentImgRectHeight()) * ((tempPdfDisplayParam.scaleX - 2f) / 2f);
                }
                else if(tempPdfDisplayParam.scaleX < 1f)
                {
                    // Zoomed-out pages go back to y 0; a scale of exactly 1 keeps the helper's y
                    // in both branches.
                    tempPdfDisplayParam.moveY = 0f;
                }
            }
            else
            {
                if (tempPdfDisplayParam.scaleX > 1f)
                {
                    Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] User zoomed in, need to help to set the Y to top of the image");
                    // Portrait case: the helper scale is divided by the fit-width scale, original
                    // width over rect width, and moveY is derived from that. Example: widths 1000
                    // and 500 give 2; a helper scale of 4 gives 2; with original height 800, moveY
                    // = -(1600 - 400) = -1200.
                    float tempXScaleForImageHeightDiff = displayer.OrigImgWidth / displayer.GetCurrentImgRectWidth();
                    Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] tempXScale :" + tempXScaleForImageHeightDiff + ", cur scale :" + uiZoomHelper.GetControlledTransformScale().x);
                    float tempCurScale = uiZoomHelper.GetControlledTransformScale().x / tempXScaleForImageHeightDiff;
                    tempPdfDisplayParam.moveY = -(displayer.OrigImgHeight * tempCurScale - displayer.OrigImgHeight / 2f);
                }
                else if (tempPdfDisplayParam.scaleX < 1f)
                {
                    Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] User zoomed out, reset the Y position");
                    tempPdfDisplayParam.moveY = 0f;
                }
            }
            Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] tempData.moveY : " + tempPdfDisplayParam.moveY);
            //Display first ,then update the data, in this way we can make sure the backup of last extran data or genericdata is still works if the download failed.
            uiView.SetBlockerActive(true);
            // The blocker stays up until the load finishes or fails; on success it is lowered and
            // the retry count is reset before any server work.
            displayer.Show(dataPackage.fileData,
                                    tempPdfDisplayParam,
                                    (inObj) =>
                                    {
                                        uiView.SetBlockerActive(false);
                                        downloadPageRetryCounter = 0;
                                        // Only published windows with a record push the new page;
                                        // local windows stop after the load.
                                        if (IsPublished && null != myPublishedContentWindowData)
                                        {
                                            Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] This window is published, need to update data to server then inform other users");
                                            // The page is patched into the previously saved extra
                                            // data, so the stored position and scale are kept
                                            // rather than the helper's.
                                            PDSContentWindowPdfExtraData tempExtraData = JsonUtility.FromJson<PDSContentWindowPdfExtraData>(myPublishedContentWindowData.extraData);
                                            if (tempExtraData != null)
                                            {
                                                tempExtraData.currentPage = currentPage;
                                            }
                                            UpdatePublishedContentWindowData(JsonUtility.ToJson(dataPackage.fileData),
                                                                                                        JsonUtility.ToJson(tempExtraData));
                                            UpdatePublishedContentWindowInputData tempTargetData = myPublishedContentWindowData;
                                            tempTargetData.extraData = myPublishedContentWindowData.extraData;
                                            tempTargetData.version = Version.GetFullVersion();
                                            tempTargetData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                                            // A missing size, 0 or below, is filled from the file
                                            // description, and a positive stored size is kept;
                                            // PublishWindow and the drag and zoom updates use the
                                            // same rule.
                                            if (dataPackage != null && dataPackage.fileData != null && tempTargetData.fileSize <= 0L)
                                            {
                                                tempTargetData.fileSize = dataPackage.fileData.size;
                                            }
                                            uiView.SetBlockerActive(true);
                                            VrMeetingWebServiceHelper tempService = new VrMeetingWebServiceHelper();
                                            // inCb runs only after the server accepts this update,
                                            // including an update reached through the retry; a
                                            // load that fails twice never calls it.
                                            tempService.UpdateContentWindowDataRequest(tempTargetData,
                                                                                                            (inStr) =>
                                                                                                            {
                                                                                                                Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] Update the data to server complete");
                                                                                                                uiView.SetBlockerActive(false);
                                                                                                                if (null != inCb)
                                                                                                                {
                                                                                                                    inCb();
                                                                                                                }
                                                                                                            },
                                                                                                            (inErr) =>
                                                                                                            {
                                                                                                                uiView.SetBlockerActive(false);
                                                                                                                Debug.LogError("[PDSContentWindowPdfMenuController][ShowSpecificPage] Err : " + inErr);
                                                                                                            });
                                        }
                                    },
                                    (inErr) =>
                                    {
                                        Debug.LogError("[PDSContentWindowPdfMenuController][ShowSpecificPage] download err : " + inErr + ", downloadPageRetryCounter : " + downloadPageRetryCounter);
                                        uiView.SetBlockerActive(false);
                                        // One retry per failure streak: the first failure sets the
                                        // counter to 1 and reloads currentPage, and a second
                                        // failure stops. The counter goes back to 0 only on a
                                        // successful load, so until then a further failure gets no
                                        // retry.
                                        if (downloadPageRetryCounter < 1)
                                        {
                                            downloadPageRetryCounter++;
                                            Debug.Log("[PDSContentWindowPdfMenuController][ShowSpecificPage] Try to download again, currentPage : " + currentPage);
                                            ShowSpecificPage(currentPage, inCb);
                                        }
                                        
                                    },
                                    false);
        }

        public void ShowPreviousPage(CallbackDefs.VoidDelegate inCb = null)
        {
            // Decrement, then clamp at 1. Example: on page 1, currentPage becomes 0, is clamped
            // back to 1, and page 1 is reloaded.
            currentPage--;
            if (currentPage < 1)
            {
                currentPage = 1;
            }
            Debug.Log("[PDSContentWindowPdfMenuController][ShowPreviousPage] currentPage : " + currentPage);
            ShowSpecificPage(currentPage, inCb);
        }
        #endregion


        private ScaledViewer.CamStatus ResetViewerPositionIfFitWidthMode()
        {
            // Any mode other than FitFree returns the top-left of the viewer's current bound with
            // the current scale; FitFree returns the origin at scale 1.
            if (ScaledViewer.instance.GetFitMode() != ScaledViewer.FitMode.FitFree)
            {
                ScaledViewer.CamStatus tempCamStatus = ScaledViewer.instance.GetCameraStatus();
                return new ScaledViewer.CamStatus(
                    ScaledViewer.instance.CurrentViewerBound.topLeft.x,
                    ScaledViewer.instance.CurrentViewerBound.topLeft.y,
                    tempCamStatus.Scale
                );
            }

            return new ScaledViewer.CamStatus(0, 0, 1f);
        }

        private void OnSetPdfUnShareStatusError(string inStr)
        {
            Debug.LogError("[PDSContentWindowPdfMenuController][OnSetPdfUnShareStatusError] str : " + inStr);

            // The closing-file error is reported with a null payload.
            EventBus.TriggerEvent(new CloseFileRequestErrorEvent(null));
        }

        #region Publish And Unpublish Window Logic

        /// <summary>
        /// Publish this window to let all the remote users to see it.
        /// Current Implement: Post a update request to server to update window address on server, others will still need the windowAddress reminder to connect with this window and download data.
        /// </summary>
        /// <param name="inCb"></param>
        /// <param name="inErrCb"></param>
        public void PublishWindow(CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][PublishWindow][Enter]");
            // Kept until the request handlers run; a second publish before the reply replaces both
            // callbacks.
            publishWindowCb = inCb;
            publishWindowErrCb = inErrCb;

            //Set the published data
            PDSContentWindowPdfExtraData tempExtraData = new PDSContentWindowPdfExtraData();
            // Page, total pages and the view are gathered in the same layout Open writes.
            tempExtraData.currentPage = currentPage;
            tempExtraData.totalPage = displayer.TotalPageNum;
            if (null != uiZoomHelper)
            {
                tempExtraData.x = uiZoomHelper.GetControlledTransformLocalPos().x;
                tempExtraData.y = uiZoomHelper.GetControlledTransformLocalPos().y;
                tempExtraData.scaleX = uiZoomHelper.GetControlledTransformScale().x;
                tempExtraData.scaleY = uiZoomHelper.GetControlledTransformScale().y;
            }
            else
            {
                tempExtraData.x = 0f;
                tempExtraData.y = 0f;
                tempExtraData.scaleX = 1f;
                tempExtraData.scaleY = 1f;
            }
            Debug.Log("[PDSContentWindowPdfMenuController][PublishWindow] tempExtraData : " + tempExtraData.ToString());
            // Refreshes genericData, extraData and the recorded transform before the record is
            // sent.
            UpdatePublishedContentWindowData(JsonUtility.ToJson(dataPackage.fileData), JsonUtility.ToJson(tempExtraData));
            UpdatePublishedContentWindowInputData tempTargetData = myPublishedContentWindowData;
            // Ownership is set to the local user; OnPDSContentWindowNumChangedEvent compares this
            // id to decide who controls the publish buttons.
            tempTargetData.ownerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            tempTargetData.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            tempTargetData.extraData = myPublishedContentWindowData.extraData;
            tempTargetData.version = Version.GetFullVersion();
            tempTargetData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (dataPackage != null && dataPackage.fileData != null && tempTargetData.fileSize <= 0L)
            {
                tempTargetData.fileSize = dataPackage.fileData.size;
            }
            VrMeetingWebServiceHelper tempService = new VrMeetingWebServiceHelper();
            // The reply goes to OnUpdateContentWindowDataRequestComplete, which is where the
            // window becomes published.
            tempService.UpdateContentWindowDataRequest(tempTargetData, OnUpdateContentWindowDataRequestComplete, OnUpdateContentWindowDataRequestFailed);
            Debug.Log("[PDSContentWindowPdfMenuController][PublishWindow][Leave]");
        }

        private void OnUpdateContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][OnUpdateContentWindowDataRequestComplete]");
            // The reply is the stored record, applied through SetupPublishedContentWindowData; its
            // page usually matches currentPage, so the image is only repositioned.
            PublishedContentWindowData tempData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
            if (tempData != null)
            {
                SetupPublishedContentWindowData(tempData);
                // IsPublished turns true only after setup and only for a reply that parses; the
                // publish callback below runs in both cases.
                IsPublished = true;
                Debug.Log("[PDSContentWindowPdfMenuController][OnUpdateContentWindowDataRequestComplete] Published a content window, guid : " + myPublishedContentWindowData.guid);
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][OnUpdateContentWindowDataRequestComplete] Unable to parse the return data, raw data : " + inStr);
            }

            if (null != publishWindowCb)
            {
                publishWindowCb();
                publishWindowCb = null;
            }
        }

        private void OnUpdateContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[PDSContentWindowPdfMenuController][OnUpdateContentWindowDataRequestFailed] inErr : " + inErr);
            // Failure leaves the window unpublished and passes on the error string.
            IsPublished = false;
            if (null != publishWindowErrCb)
            {
                publishWindowErrCb(inErr);
                publishWindowErrCb = null;
            }
        }


        public void UnPublishWindow(CallbackDefs.VoidDelegate inCb = null, CallbackDefs.VoidDelegate inErrCb = null)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][UnPublishWindow][Enter]");
            // The guid is read before anything is deleted so the telemetry names this window.
            string tempWindowGuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
            EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(Telemetry.TelemetryContentCategory.File,
                                                                       FileType.Pdf, TelemetrySharingTarget.PublicPanel,
                                                                       tempWindowGuid));
            unPublishWindowCb = inCb;
            unPublishWindowErrCb = inErrCb;
            // Cleared before the request, so the local timer resumes and the drag handlers stop
            // sending at once, whether or not the delete succeeds.
            IsPublished = false;
            if (null != myPublishedContentWindowData)
            {
                Debug.Log("[PDSContentWindowPdfMenuController][UnPublishWindow] try to unpublish window, guid : " + myPublishedContentWindowData.guid);
                UpdatePublishedContentWindowInputData tempData = myPublishedContentWindowData;
                tempData.version = Version.GetFullVersion();
                tempData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                // Marks the pending delete; both completion handlers clear it.
                IsUnPublishing = true;
                VrMeetingWebServiceHelper tempService = new VrMeetingWebServiceHelper();
                tempService.DeleteContentWindowDataRequest(tempData, OnDeleteContentWindowDataRequestComplete, OnDeleteContentWindowDataRequestFailed);
            }
            else
            {
                Debug.Log("[PDSContentWindowPdfMenuController][UnPublishWindow] myPublishedContentWindowData is null, execute the callback directly");
                // Without a record this counts as an immediate successful delete, so the success
                // callback still runs.
                OnDeleteContentWindowDataRequestComplete("");
            }
            Debug.Log("[PDSContentWindowPdfMenuController][UnPublishWindow][Leave]");
        }

        private void OnDeleteContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][OnDeleteContentWindowDataRequestComplete] inStr : " + inStr);
            IsUnPublishing = false;
            // The success callback runs before the guid is cleared; UnPublishThenDestroy depends
            // on this order to tell others the guid.
            if (null != unPublishWindowCb)
            {
                unPublishWindowCb();
                unPublishWindowCb = null;
            }

            if (null != myPublishedContentWindowData)
            {
                // An empty guid makes the drag and zoom handlers skip sending, since they need a
                // non-empty guid.
                myPublishedContentWindowData.guid = "";
            }
        }

        private void OnDeleteContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[PDSContentWindowPdfMenuController][OnDeleteContentWindowDataRequestFailed] inErr : " + inErr);
            IsUnPublishing = false;
            if (null != unPublishWindowErrCb)
            {
                unPublishWindowErrCb();
                unPublishWindowErrCb = null;
            }
            if (null != myPublishedContentWindowData)
            {
                myPublishedContentWindowData.guid = "";
            }
        }
        #endregion

        #region Publish Data Update

        public void UpdatePublishedContentWindowData(string inGenericData, string inExtraData)
        {
            // The first call creates a pdf record with no owner; an empty ownerId counts as owned
            // by the local user in OnPDSContentWindowNumChangedEvent.
            if (myPublishedContentWindowData == null)
            {
                myPublishedContentWindowData = new PublishedContentWindowData
                {
                    contentType = "pdf",
                    genericData = inGenericData,
                    extraData = inExtraData,
                    ownerId = string.Empty
                };
            }
            // The transform is recorded on every call, then type and both JSON strings are
            // written; a newly created record gets the same values twice.
            RecordTransformAndUpdateToPublishedContentWindowData();
            myPublishedContentWindowData.contentType = "pdf";
            myPublishedContentWindowData.genericData = inGenericData;
            myPublishedContentWindowData.extraData = inExtraData;
        }

        #endregion

        #region Event

        protected override void OnPDSContentWindowNumChangedEvent(PDSContentWindowNumChangedEvent inEvent)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][OnPDSContentWindowNumChangedEvent][Enter]");

            // Base handling runs first, then the owner buttons and the cast menu button are set up
            // before the checks below.
            base.OnPDSContentWindowNumChangedEvent(inEvent);

            SetupOwnerButtons();

            StatusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();

            // A window with no record, or whose owner id is empty or matches the local user,
            // counts as owned here.
            bool tempAmITheOwner = false;
            if (myPublishedContentWindowData != null)
            {
                if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                    || string.IsNullOrEmpty(myPublishedContentWindowData.ownerId))
                {
                    tempAmITheOwner = true;
                }
            }
            else
            {
                tempAmITheOwner = true;
            }

            if (tempAmITheOwner)
            {
                // Each limit check sets its own buttons. Example: over the published limit but
                // under the private one, publish is disabled, unpublish enabled, the cast submenu
                // closed, and the cast buttons disabled too if this window is unpublished.
                if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePdfNumberLimit())
                {
                    Debug.Log("[PDSContentWindowPdfMenuController][OnPDSContentWindowNumChangedEvent] Private Pdf window number is over limit, disable UnPublishBtn");
                    StatusBar.StatusBarView.SetUnPublishBtnEnable(false);
                }
                else
                {
                    Debug.Log("[PDSContentWindowPdfMenuController][OnPDSContentWindowNumChangedEvent] Private Pdf window number is NOT over limit, enable UnPublishBtn");
                    StatusBar.StatusBarView.SetUnPublishBtnEnable(true);
                }
                if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPublishedPdfNumberLimit())
                {
                    Debug.Log("[PDSContentWindowPdfMenuController][OnPDSContentWindowNumChangedEvent] Published Pdf window number is over limit, disable PublishBtn");
                    StatusBar.StatusBarView.SetPublishBtnEnable(false);
                    StatusBar.StatusBarView.SetUnPublishBtnEnable(true);
                    StatusBar.StatusBarView.OnCloseCastToBigScreenSubMenuClick();
                    if(!IsPublished)
                    {
                        StatusBar.StatusBarView.SetOpenCastToScreenMenuBtnEnable(false);
                        StatusBar.StatusBarView.SetCastRootBtnEnable(false);
                    }
                }
                else
                {
                    Debug.Log("[PDSContentWindowPdfMenuController][OnPDSContentWindowNumChangedEvent] Published Pdf window number is NOT over limit, enable PublishBtn");
                    StatusBar.StatusBarView.SetPublishBtnEnable(true);
                    StatusBar.StatusBarView.SetCastRootBtnEnable(true);
                }
            }

            // Runs after the owner checks, so a cast window ends with publish, unpublish, scale
            // and transform buttons disabled whatever the limits allowed.
            if (GetCastingToBigScreenIndice().Count > 0)
            {
                Debug.Log("[PDSContentWindowPdfMenuController][OnPDSContentWindowNumChangedEvent] This is a window cast as big screen, need to disable scale and publish buttons");
                StatusBar.StatusBarView.SetPublishBtnEnable(false);
                StatusBar.StatusBarView.SetUnPublishBtnEnable(false);
                StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                StatusBar.StatusBarView.SetCloseScaleMenuBtnEnable(false);
                StatusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
                StatusBar.StatusBarView.SetLockTransformBtnEnable(false);
            }

            // The host control lock is applied last, over every button state set above.
            if(IsHostControlLockedSharing)
            {
                ProcessBtnsByHostControl(IsHostControlLockedSharing);
            }

            Debug.Log("[PDSContentWindowPdfMenuController][OnPDSContentWindowNumChangedEvent][Leave]");
        }
        #endregion

        #region Zoom And Move Functions

        public override void UpdateContentImageZoomAndMovement(float inX, float inY, float inScaleX, float inScaleY)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][OnPDSContentWindowNumChangedEvent][Enter] inX : " + inX + " inY : "  + inY);

            // Base handling runs first; the PDF record, displayer and zoom display are updated
            // after it.
            base.UpdateContentImageZoomAndMovement(inX, inY, inScaleX, inScaleY);

            //Update the extra data
            if (myPublishedContentWindowData != null)
            {
                // Only position and scale change in the record; page and total stay as stored, and
                // nothing is sent to the server.
                PDSContentWindowPdfExtraData tempExtraData = JsonUtility.FromJson<PDSContentWindowPdfExtraData>(myPublishedContentWindowData.extraData);
                if (tempExtraData != null)
                {
                    tempExtraData.x = inX;
                    tempExtraData.y = inY;
                    tempExtraData.scaleX = inScaleX;
                    tempExtraData.scaleY = inScaleY;
                    myPublishedContentWindowData.extraData = JsonUtility.ToJson(tempExtraData);
                }
            }

            //tell the displayer to update the image if needed
            displayer.UpdateImagePosAndSize(inX, inY, inScaleX, inScaleY);

            // The image is re-enabled after its rect changes, and the zoom display shows the x
            // scale.
            displayer.ReEnableImg();

            statusBarForPdf.SetZoomValue(inScaleX);

            Debug.Log("[PDSContentWindowPdfMenuController][OnPDSContentWindowNumChangedEvent][Leave]");
        }
        #endregion

        #region Inner Content Draging Logic
        private void OnInnerContentDraggingStart(float inX, float inY, float inScaleX, float inScaleY)
        {
            // Sends once at drag start, but only for a published window with a non-empty guid, the
            // same condition each drag and zoom handler checks.
            if (myPublishedContentWindowData != null
                            && !string.IsNullOrEmpty(myPublishedContentWindowData.guid)
                            && IsPublished)
            {
                SendInnerImageMoveZoomInfoToOthers();
            }
        }

        private void OnInnerContentDraggingUpdate(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (myPublishedContentWindowData != null
                && !string.IsNullOrEmpty(myPublishedContentWindowData.guid)
                && IsPublished)
            {
                // Throttled by draggingUpdateCounter; on the sending callback other users are
                // messaged and the whole record is posted to the server.
                if (draggingUpdateCounter > updateMoveZoomDataToServerFrames)
                {
                    draggingUpdateCounter = 0;
                    // Position and scale are read from the helper, not from the callback
                    // arguments.
                    Vector3 tempPos = uiZoomHelper.GetControlledTransformLocalPos();
                    Vector3 tempScale = uiZoomHelper.GetControlledTransformScale();
                    SendInnerImageMoveZoomInfoToOthers();

                    if (myPublishedContentWindowData != null)
                    {
                        PDSContentWindowPdfExtraData tempExtraData = JsonUtility.FromJson<PDSContentWindowPdfExtraData>(myPublishedContentWindowData.extraData);
                        if (tempExtraData != null)
                        {
                            // The page is stored too, so the server record keeps the page
                            // alongside the view.
                            tempExtraData.currentPage = currentPage;
                            tempExtraData.x = tempPos.x;
                            tempExtraData.y = tempPos.y;
                            tempExtraData.scaleX = tempScale.x;
                            tempExtraData.scaleY = tempScale.y;
                        }
                        UpdatePublishedContentWindowData(JsonUtility.ToJson(dataPackage.fileData),
                                                                                    JsonUtility.ToJson(tempExtraData));
                        UpdatePublishedContentWindowInputData tempTargetData = myPublishedContentWindowData;
                        tempTargetData.extraData = myPublishedContentWindowData.extraData;
                        tempTargetData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                        if (dataPackage != null && dataPackage.fileData != null && tempTargetData.fileSize <= 0L)
                        {
                            tempTargetData.fileSize = dataPackage.fileData.size;
                        }
                        VrMeetingWebServiceHelper tempService = new VrMeetingWebServiceHelper();
                        // Posted without callbacks or blocker, so dragging is never interrupted by
                        // the request.
                        tempService.UpdateContentWindowDataRequest(tempTargetData, null, null, false);
                    }
                }
                else
                {
                    draggingUpdateCounter++;
                }
            }
        }

        public void SendInnerImageMoveZoomInfoToOthers()
        {
            // Reads the helper's current transform and sends it with the record guid; the handlers
            // in this class check that the record exists and the guid is non-empty before calling.
            Vector3 tempPos = uiZoomHelper.GetControlledTransformLocalPos();
            Vector3 tempScale = uiZoomHelper.GetControlledTransformScale();
            VRMeetingMultiplayerManager.instance.SendPDSContentWindowUpdateImageMoveZoomMessage(myPublishedContentWindowData.guid,
                                                                                                                                    tempPos.x,
                                                                                                                                    tempPos.y,
                                                                                                                                    tempScale.x,
                                                                                                                                    tempScale.y);
        }

        private void OnInnerContentDraggingEnd(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (myPublishedContentWindowData != null
                            && !string.IsNullOrEmpty(myPublishedContentWindowData.guid)
                            && IsPublished)
            {
                // Both counters reset, so the next drag or zoom counts from 0 again before its
                // first throttled send.
                draggingUpdateCounter = 0;
                zoomingUpdateCounter = 0;
                Vector3 tempPos = uiZoomHelper.GetControlledTransformLocalPos();
                Vector3 tempScale = uiZoomHelper.GetControlledTransformScale();
                SendInnerImageMoveZoomInfoToOthers();

                // Unlike the drag update, the page is not patched here; the stored page stays as
                // it was.
                PDSContentWindowPdfExtraData tempExtraData = JsonUtility.FromJson<PDSContentWindowPdfExtraData>(myPublishedContentWindowData.extraData);
                tempExtraData.x = tempPos.x;
                tempExtraData.y = tempPos.y;
                tempExtraData.scaleX = tempScale.x;
                tempExtraData.scaleY = tempScale.y;
                UpdatePublishedContentWindowData(JsonUtility.ToJson(dataPackage.fileData), JsonUtility.ToJson(tempExtraData));
                UpdatePublishedContentWindowInputData tempTargetData = myPublishedContentWindowData;
                tempTargetData.extraData = myPublishedContentWindowData.extraData;
                tempTargetData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                if (dataPackage != null && dataPackage.fileData != null && tempTargetData.fileSize <= 0L)
                {
                    tempTargetData.fileSize = dataPackage.fileData.size;
                }
                VrMeetingWebServiceHelper tempService = new VrMeetingWebServiceHelper();
                // The final state is posted without callbacks, like the throttled drag update.
                tempService.UpdateContentWindowDataRequest(tempTargetData, null, null, false);
            }
        }

        private void OnInnerContentZoomUpdate(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (myPublishedContentWindowData != null
                            && !string.IsNullOrEmpty(myPublishedContentWindowData.guid)
                            && IsPublished)
            {
                // Throttled zoom updates only message other users; unlike drag updates they do not
                // post to the server.
                if (zoomingUpdateCounter > updateMoveZoomDataToServerFrames)
                {
                    zoomingUpdateCounter = 0;
                    SendInnerImageMoveZoomInfoToOthers();
                }
                else
                {
                    zoomingUpdateCounter++;
                }
            }
            // Runs for every zoom update, published or not: re-enables the image and refreshes the
            // zoom buttons against the helper's limits and the zoom value.
            displayer.ReEnableImg();
            statusBarForPdf.CheckZoomInOutButtonsEnable(inScaleX, uiZoomHelper.GetZoomMax(), uiZoomHelper.GetZoomMin());
            statusBarForPdf.SetZoomValue(inScaleX);
        }

        public void ForceZoomUpdateCbExecute()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][ForceZoomUpdateCbExecute]");
            // Puts the counter one past the threshold, so the next published zoom callback sends
            // at once and resets it. Example: a threshold of 90 gives 91, which passes the check.
            zoomingUpdateCounter = updateMoveZoomDataToServerFrames + 1;
        }
        #endregion

        #region Dragging and Zooming

        public override void SetAllowInnerContentDragging(bool inAllow)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][SetAllowInnerContentDragging][Enter] inAllow : " + inAllow);
            if (null != uiZoomHelper)
            {
                uiZoomHelper.Allow = inAllow;
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][SetAllowInnerContentDragging] uiZoomHelper is null");
            }

            Debug.Log("[PDSContentWindowPdfMenuController][SetAllowInnerContentDragging][Leave]");
        }

        public void InnerContentFitScreen()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentFitScreen][Enter]");
            if (null != uiZoomHelper && null != displayer)
            {
                // Scale 1 at the origin; InnerContentResetMoveAndZoom takes the same steps.
                uiZoomHelper.ZoomTo(1f, 1f);
                uiZoomHelper.MoveTo(0f, 0f);
                displayer.ReEnableImg();
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][InnerContentFitScreen] uiZoomHelper or displayer is null");
            }

            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentFitScreen][Leave]");
        }

        public void InnerContentFitWidth()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentFitWidth][Enter]");
            if (null != uiZoomHelper && null != displayer)
            {
                // The fit-width scale is the original width over the current rect width. Example:
                // 1000 over 500 gives 2, so the image is zoomed to 2 on both axes.
                float tempXScale = displayer.OrigImgWidth / displayer.GetCurrentImgRectWidth();
                uiZoomHelper.ZoomTo(tempXScale, tempXScale);
                if (displayer.GetCurrentImgRectWidth() / displayer.GetCurrentImgRectHeight() < 1f)
                {
                    // For a portrait rect the image moves down by half its original height.
                    // Example: an original height of 800 gives y -400; landscape rects stay at the
                    // origin.
                    uiZoomHelper.MoveTo(0f, -1f * displayer.OrigImgHeight / 2f);
                }
                else
                {
                    uiZoomHelper.MoveTo(0f, 0f);
                }
                displayer.ReEnableImg();
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][InnerContentFitWidth] uiZoomHelper or displayer is null");
            }

            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentFitWidth][Leave]");
        }

        /// <summary>
        /// Reset the position and zoom - InnerContentResetMoveAndZoom
        /// </summary>
        public void InnerContentResetMoveAndZoom()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentResetMoveAndZoom][Enter]");
            if (null != uiZoomHelper && null != displayer)
            {
                uiZoomHelper.ZoomTo(1f, 1f);
                uiZoomHelper.MoveTo(0f, 0f);
                displayer.ReEnableImg();
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][InnerContentResetMoveAndZoom] uiZoomHelper or displayer is null");
            }

            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentResetMoveAndZoom][Leave]");
        }

        public void InnerContentStepZoomIn()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentStepZoomIn][Enter]");
            if (null != uiZoomHelper && null != displayer)
            {
                // After the helper steps, the new scale is saved into the record and, if
                // published, sent to the server.
                uiZoomHelper.ZoomInStep();
                displayer.ReEnableImg();
                InnerContentZoomDataUpdate();
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][InnerContentStepZoomIn] uiZoomHelper or displayer is null");
            }
            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentStepZoomIn][Leave]");
        }

        public void InnerContentStepZoomOut()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentStepZoomOut][Enter]");
            if (null != uiZoomHelper && null != displayer)
            {
                uiZoomHelper.ZoomOutStep();
                displayer.ReEnableImg();
                InnerContentZoomDataUpdate();
            }
            else
            {
                Debug.LogError("[PDSContentWindowPdfMenuController][InnerContentStepZoomOut] uiZoomHelper or displayer is null");
            }
            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentStepZoomOut][Leave]");
        }

        private void InnerContentZoomDataUpdate()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentZoomDataUpdate][Enter]");
            // Only scale is patched into the record; position and page keep their stored values.
            if(myPublishedContentWindowData != null && myPublishedContentWindowData.extraData != null)
            {
                PDSContentWindowPdfExtraData tempExtraData = JsonUtility.FromJson<PDSContentWindowPdfExtraData>(myPublishedContentWindowData.extraData);
                if(tempExtraData != null)
                {
                    tempExtraData.scaleX = uiZoomHelper.GetControlledTransformScale().x;
                    tempExtraData.scaleY = uiZoomHelper.GetControlledTransformScale().y;
                    myPublishedContentWindowData.extraData = JsonUtility.ToJson(tempExtraData);
                    Debug.Log("[PDSContentWindowPdfMenuController][InnerContentZoomDataUpdate] updated extra data");
                }
                if(IsPublished)
                {
                    // The blocker stays up until the server replies, on success or on error.
                    uiView.SetBlockerActive(true);
                    if (dataPackage != null && dataPackage.fileData != null && myPublishedContentWindowData.fileSize <= 0L)
                    {
                        // Same size-fill rule as the other updates, written straight into the
                        // record here.
                        myPublishedContentWindowData.fileSize = dataPackage.fileData.size;
                    }
                    Debug.Log("[PDSContentWindowPdfMenuController][InnerContentZoomDataUpdate] update to server");
                    VrMeetingWebServiceHelper tempService = new VrMeetingWebServiceHelper();
                    tempService.UpdateContentWindowDataRequest(myPublishedContentWindowData, 
                                                                                    (inStr) =>
                                                                                    {
                                                                                        Debug.Log("[PDSContentWindowPdfMenuController][InnerContentZoomDataUpdate] update complete");
                                                                                        uiView.SetBlockerActive(false);
                                                                                    },
                                                                                    (inErr) =>
                                                                                    {
                                                                                        Debug.LogError("[PDSContentWindowPdfMenuController][InnerContentZoomDataUpdate] Err : " + inErr);
                                                                                        uiView.SetBlockerActive(false);
                                                                                    }, false
                                                               );
                }
            }
            Debug.Log("[PDSContentWindowPdfMenuController][InnerContentZoomDataUpdate][Leave]");
        }
        #endregion

        #region Telemetry
        public override void UnCastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inImmediately = false, bool inNeedToMoveToHmd = true)
        {
            // The guid is read before the base uncast runs, and the telemetry is sent after it.
            string tempWindowGuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
            base.UnCastToScreen(inScreenIndex, inCb, inErrCb, inImmediately, inNeedToMoveToHmd);
            EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(Telemetry.TelemetryContentCategory.File,
                                                                                                FileType.Pdf, TelemetrySharingTarget.BigScreen,
                                                                                                tempWindowGuid));
        }

        public override bool CastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            Debug.Log("[PDSContentWindowPdfMenuController][CastToScreen]");
            // Casting a published window that is not cast yet ends its public panel sharing, so
            // that end is reported before the base cast; the base result is returned unchanged.
            if (IsPublished && !IsCastingToAnyBigScreen())
            {
                string tempWindowGuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
                EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(Telemetry.TelemetryContentCategory.File,
                                                                                                    FileType.Pdf, TelemetrySharingTarget.PublicPanel,
                                                                                                    tempWindowGuid));
            }

            return base.CastToScreen(inScreenIndex, inCb, inErrCb);
        }
        #endregion Telemetry
        public Texture2D GetDisplayTexture()
        {
            // Texture of the page now shown, as returned by the displayer.
            return displayer.GetTexture();
        }

        public string GetFileName()
        {
            Debug.Log("[PDSContentWindowPdfMenuController][GetFileName]");
            // Returns an empty string when no file has been opened or set up.
            if(null != dataPackage && null != dataPackage.fileData)
            {
                Debug.Log("[PDSContentWindowPdfMenuController][GetFileName] fileData.name : " + SyncStringUtils.GetHideString(dataPackage.fileData.name, 3));
                return dataPackage.fileData.name;
            }
            Debug.LogError("[PDSContentWindowPdfMenuController][GetFileName] dataPackage or dataPackage.fileData is null");
            return "";
        }

        public string GetOwnerName()
        {
            // Published windows report the stored owner name, or an empty string without a record;
            // unpublished windows report the local user's name.
            if(IsPublished)
            {
                return myPublishedContentWindowData != null ? myPublishedContentWindowData.ownerName : "";
            }
            else
            {
                return VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            }
        }
    }
}
