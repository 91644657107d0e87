/*
 * Runs one picture window in a shared meeting space. It opens a picture package and downloads the
 * image, either from blob data or from a storage key, and keeps a model of the window's file data
 * and its inner pan and zoom values. While the window is published, drag and zoom gestures
 * reported by the zoom helper are sent to other users as multiplayer messages and written to the
 * web service, with frame counters limiting how often this happens. Closing runs a chain: uncast
 * from a big screen if one is cast, unpublish with a delete request, then raise a close-window
 * event, showing a loading blocker while requests are pending. The class also swaps the 3D window
 * for a flat UI copy, opens a 360 sphere view, sets status bar buttons from window-count limits
 * and ownership, and sends viewing and stop-sharing telemetry.
 */
using UnityEngine;

using System;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events;
using VRMeeting.Multiplayer;
using VRMeeting.PDSBigScreen;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Telemetry;
using VRMeeting.Telemetry.UI;
namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// Every member of this class reads the publish state (IsPublished,
    /// myPublishedContentWindowData), the status bar and uiView; none of them declares these.
    /// </summary>
    public class PDSContentWindowPicMenuController : PDSContentWindowBaseController
    {
        /// <summary>
        /// Does the downloading and showing of the picture. It also exposes the current texture and
        /// an ImgDownloaded flag, which SetupPublishedContentWindowData checks so it does not
        /// download the image a second time.
        /// </summary>
        [SerializeField]
        PDSFileDisplayerForPic displayer;
        /// <summary>
        /// Source of the drag and zoom callbacks for the inner picture. Its controlled transform's
        /// local position and scale, not the callback arguments, are the values stored and sent as
        /// pan and zoom data. If it is left unassigned, Awake logs an error and no gesture is
        /// tracked or synced.
        /// </summary>
        [SerializeField]
        PDSUiTwoHandsZoomHelper uiZoomHelper;

        /// <summary>
        /// Package passed to Open, or built from the published file data (with a null second
        /// argument) when the window was published by someone else. The download callbacks write
        /// the decoded texture into it, and the same package is handed to the flat UI and to the
        /// 360 sphere.
        /// </summary>
        PDSPicDataPackage pictureData;
        /// <summary>
        /// Created lazily by Open or by SetupPublishedContentWindowData and reused after that; it
        /// stays null until one of them runs. UpdateExtraData calls into it without a null check,
        /// so it must exist before the step zoom buttons are used.
        /// </summary>
        PDSContentWindowPicMenuModel contentWindowModel;
        /// <summary>
        /// Local copy of the inner pan (x, y) and zoom (scaleX, scaleY), with defaults of 0, 0, 1,
        /// 1. The gesture callbacks write it without a null check, so Open or
        /// SetupPublishedContentWindowData must have set it before any drag or zoom arrives.
        /// </summary>
        PDSContentWindowPicExtraData extraData;
        /// <summary>
        /// Set in Awake by casting StatusBar; it is null if the status bar is not the picture
        /// variant, and Open and the zoom callbacks use it without a check.
        /// </summary>
        PDSStatusBarForPicWindowController statusBarForPic;

        //For PDS Telemetry
        private float localPlayTotalTime = 0;

        /// <summary>
        /// Flat copy of this window. It exists only from GenerateFlatUi until DestroyFlatUi or
        /// until the unpublish chain destroys it.
        /// </summary>
        PdsFlatUiContentWindowPicController flatUi;

        /// <summary>
        /// Hooks for the pending delete request. Each one is dropped after it fires once, so a
        /// later reply cannot run it again.
        /// </summary>
        CallbackDefs.VoidDelegate unPublishWindowCb = null;
        CallbackDefs.VoidDelegate unPublishWindowErrCb = null;

        /// <summary>
        /// Counts drag update callbacks since the last send. With the limit of 90 the counter
        /// climbs from 0 to 91, and the callback that finds 91 &gt; 90 sends and resets it, so one
        /// send happens every 92 callbacks.
        /// </summary>
        int draggingUpdateCounter = 0;
        const int updateMoveZoomDataToServerFrames = 90;
        /// <summary>
        /// Same scheme for zoom updates. ForceZoomUpdateCbExecute pushes it to 91 so that the very
        /// next zoom callback sends.
        /// </summary>
        int zoomingUpdateCounter = 0;

        /// <summary>
        /// Sphere created by ShowImageOnSphere; Hide360ImageSphere and OnDestroy use it to leave
        /// 360 mode.
        /// </summary>
        PDS360ImageSphereObjController imgSphere = null;

        public PDSContentWindowPicMenuModel ContentWindowModel
        {
            get
            {
                return contentWindowModel;
            }
        }

        /// <summary>
        /// The null-conditional chain makes this return false when the package, its file data or
        /// the blob data is missing, instead of throwing.
        /// </summary>
        public bool Is360Image()
        {
            return pictureData?.fileData?.blobData?.is360Img ?? false;
        }

        /// <summary>
        /// The status bar cast is done here so that Open, which runs later, can switch the 360
        /// buttons. The four gesture callbacks registered here are the same four that OnDestroy
        /// unregisters.
        /// </summary>
        void Awake()
        {
            statusBarForPic = StatusBar as PDSStatusBarForPicWindowController;

            if (null != uiZoomHelper)
            {
                uiZoomHelper.RegisterCbForDraggingStart(OnInnerContentDraggingStart);
                uiZoomHelper.RegisterCbForDraggingUpdate(OnInnerContentDraggingUpdate);
                uiZoomHelper.RegisterCbForDraggingEnd(OnInnerContentDraggingEnd);

                uiZoomHelper.RegisterCbForZoomUpdate(OnInnerContentZoomUpdate);
            }
            else
            {
                Debug.LogError("[PDSContentWindowPicMenuController][Awake] uiZoomHelper is null");
            }
        }

        /// <summary>
        /// Adds each frame's Time.deltaTime in seconds while the window is unpublished. Publishing
        /// pauses the count and unpublishing resumes it, because UnPublishWindow clears IsPublished
        /// right away.
        /// </summary>
        void Update()
        {
            if (IsPublished == false)
            {
                //Just count the time spent on this site
                //If local user publish this site, stop count, because PictureDisplayTotalSharingTimeTelemetry will be sent
                localPlayTotalTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// View telemetry goes out only if the window is unpublished at the moment it is destroyed,
        /// and it carries the accumulated unpublished seconds. It is sent before base.OnDestroy
        /// runs.
        /// </summary>
        protected override void OnDestroy()
        {
            Debug.Log("[PDSContentWindowPicMenuController][OnDestroy]");

            if (IsPublished == false)
            {
                Debug.Log("[PDSContentWindowPicMenuController][OnDestroy] TelemetryViewContentEvent: FileType.Picture");
                VRMeeting.Events.TelemetryEvents.TelemetryViewContentEvent telemetryViewContentEvent = new VRMeeting.Events.TelemetryEvents.TelemetryViewContentEvent(TelemetryContentCategory.File, FileType.Picture, localPlayTotalTime);
                CommonComponent.EventBus.TriggerEvent(telemetryViewContentEvent);
            }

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
                Debug.LogError("[PDSContentWindowPicMenuController][OnDestroy] uiZoomHelper is null");
            }

            // Leaves 360 mode through the sphere's own exit handler if a sphere was ever created.
            Hide360ImageSphere();
        }

        public override void Open(object inInfo)
        {
            Debug.Log("[PDSContentWindowPicMenuController][Open][Enter]");

            // base.Open runs first, so when the argument is not a picture package the base state
            // is already set up while this method logs and returns with pictureData null.
            base.Open(inInfo);

            pictureData = inInfo as PDSPicDataPackage;
            if (null == pictureData)
            {
                Debug.LogError("[PDSContentWindowPicMenuController][Open][Leave] Fatal error, pictureData is null !");
                return;
            }

            if (null != pictureData.fileData)
            {
                if (pictureData.fileData.blobData.is360Img)
                {
                    statusBarForPic.SwitchToMake360ModeBtn();
                }
                else
                {
                    statusBarForPic.Hide360ModeBtn();
                }

                statusBar.StatusBarView.SetTitleText(pictureData.fileData.name);

                // A null or empty storage key means the picture comes from blob data under its
                // folder; otherwise it is fetched by key. Both completion callbacks give the bytes
                // to the displayer first and then copy its texture into the package, so the
                // texture is only there after the download ends.
                if (string.IsNullOrEmpty(pictureData.fileData.s3Key))
                {
                    Debug.Log("[PDSContentWindowPicMenuController][Open] No S3 key, should use blob");

                    displayer.RequestOpenPicFile(pictureData.fileData.name, pictureData.fileData.underFolder, pictureData.fileData.blobData,
                        (byte[] inRawData, string inPath) =>
                        {
                            displayer.OnDownloadPicComplete(inRawData, inPath);
                            pictureData.texture2d = displayer.CurrentTexture;
                        }
                    );
                }
                else
                {
                    Debug.Log("[PDSContentWindowPicMenuController][Open] Use S3 key");

                    displayer.RequestPicByS3Key(pictureData.fileData.name, pictureData.fileData.s3Key,
                        (byte[] inRawData, string inPath) =>
                        {
                            displayer.OnDownloadPicComplete(inRawData, inPath);
                            pictureData.texture2d = displayer.CurrentTexture;
                        }
                    );
                }


                // Keeps an existing model when the window is opened again. The model is refreshed
                // from this window and given the file data as JSON every time.
                if (null == contentWindowModel)
                {
                    contentWindowModel = new PDSContentWindowPicMenuModel();
                }
                contentWindowModel.UpdateContentWindowData(this);
                contentWindowModel.SetGenericData(JsonUtility.ToJson(pictureData.fileData));
                // Reads any stored pan and zoom back from the model. If parsing gives null,
                // defaults of position 0, 0 and scale 1, 1 are built and written back, so later
                // reads of the model find valid JSON.
                string extraDataString = contentWindowModel.GetExtraData();
                this.extraData = JsonUtility.FromJson<PDSContentWindowPicExtraData>(extraDataString);
                if (null == this.extraData)
                {
                    extraData = new PDSContentWindowPicExtraData();
                    extraData.x = 0;
                    extraData.y = 0;
                    extraData.scaleX = 1;
                    extraData.scaleY = 1;
                    contentWindowModel.SetExtraData(JsonUtility.ToJson(extraData));
                }

                // The sphere is created right after the download is requested, so it gets the
                // package before the texture has arrived.
                if (pictureData.openIn360Mode)
                {
                    Debug.Log("[PDSContentWindowPicMenuController][Open] User open image in 360 mode");
                    ShowImageOnSphere();
                }
            }
            else
            {
                Debug.LogError("[PDSContentWindowPicMenuController][Open] pictureData.fileData is null");
            }

            Debug.Log("[PDSContentWindowPicMenuController][Open][Leave]");
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Applies published window data from the server or another user: the world transform, the
        /// file described by genericData and the inner pan and zoom in extraData. Once the object
        /// is destroyed the call is ignored before base runs.
        /// </summary>
        public override void SetupPublishedContentWindowData(VRMeeting.Data.PublishedContentWindowData inData)
        {
            Debug.Log("[PDSContentWindowPicMenuController][SetupPublishedContentWindowData]");

            if (IsDestroyed == true)
            {
                Debug.LogError("[PDSContentWindowPicMenuController][SetupPublishedContentWindowData] gameObject destroyed, no need to update data");
                return;
            }

            base.SetupPublishedContentWindowData(inData);

            if (null != inData)
            {
                // Position, Euler rotation and scale are taken exactly as they appear in the data.
                transform.position = new Vector3(inData.posX, inData.posY, inData.posZ);
                transform.rotation = Quaternion.Euler(
                    inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);

                transform.localScale = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);

                // Parses genericData as file data and extraData as display parameters. The local
                // extraData hides the field of the same name, which is why the field is written
                // through this.extraData below.
                VRMeeting.Events.UI.FileOpUiEvents.SingleFileData fileData =
                    JsonUtility.FromJson<VRMeeting.Events.UI.FileOpUiEvents.SingleFileData>(inData.genericData);
                PDSDisplayPicParam extraData =
                    JsonUtility.FromJson<PDSDisplayPicParam>(inData.extraData);

                if (null != fileData)
                {
                    Debug.Log("[PDSContentWindowPicMenuController][SetupPublishedContentWindowData] Found SingleFileData, try to load and show it");
                    statusBar.StatusBarView.SetTitleText(fileData.name);

                    // If extraData is missing or does not parse, defaults of position 0, 0 and
                    // scale 1, 1 are used.
                    if (null == extraData)
                    {
                        extraData = new PDSDisplayPicParam(0, 0, 1.0f, 1.0f);
                    }

                    if (null == this.extraData)
                    {
                        this.extraData = new PDSContentWindowPicExtraData();
                    }
                    // The field is overwritten from the incoming values, so later local gestures
                    // start from the published pan and zoom.
                    this.extraData.x = extraData.x;
                    this.extraData.y = extraData.y;
                    this.extraData.scaleX = extraData.scaleX;
                    this.extraData.scaleY = extraData.scaleY;

                    // When the image is already downloaded only the pan and zoom are applied.
                    // Otherwise Show downloads the image with these parameters and re-enables the
                    // image when it finishes.
                    if (displayer.ImgDownloaded == true)
                    {
                        Debug.Log("[PDSContentWindowPicMenuController][SetupPublishedContentWindowData] Img was downloaded, no need to download again");
                        UpdateContentImageZoomAndMovement(extraData.x, extraData.y, extraData.scaleX, extraData.scaleY);
                    }
                    else
                    {
                        displayer.Show(fileData, extraData, (object inObj) =>
                        {
                            displayer.ReEnableImg();
                        });
                    }

                    // A null model means Open never ran on this client, so the window came from
                    // someone else's published data. Model and package are built from that data,
                    // and the incoming extraData string is stored unchanged rather than
                    // re-serialized.
                    if (null == contentWindowModel)
                    {
                        Debug.Log("[PDSContentWindowPicMenuController][SetupPublishedContentWindowData] contentWindowModel is null, this window should be other user published window");
                        if (null == pictureData)
                        {
                            pictureData = new PDSPicDataPackage(fileData, null);
                        }
                        contentWindowModel = new PDSContentWindowPicMenuModel();
                        contentWindowModel.UpdateContentWindowData(this);
                        contentWindowModel.SetGenericData(JsonUtility.ToJson(pictureData.fileData));
                        contentWindowModel.SetExtraData(inData.extraData);
                    }

                    // A window that matches a big screen transform gets no flat button and ignores
                    // isFlat. Any other window follows isFlat: when true, the 3D object is
                    // deactivated and a flat UI is generated; when false, the flat UI is destroyed
                    // and the 3D object is shown.
                    if (VRMeetingPDSBigScreenManager.instance.IsTransformMatchAnyBigScreen(transform.position, transform.rotation.eulerAngles, transform.localScale) == true)
                    {
                        Debug.Log("[PDSContentWindowPicMenuController][SetupPublishedContentWindowData] The window is on big screen, must be not flat window");
                        statusBar.StatusBarView.ShowFlatBtn(false);
                    }
                    else
                    {
                        Debug.Log("[PDSContentWindowPicMenuController][SetupPublishedContentWindowData] inData.isFlat : " + inData.isFlat.ToString());
                        if (inData.isFlat == true)
                        {
                            gameObject.SetActive(false);
                            GenerateFlatUi();
                        }
                        else
                        {
                            DestroyFlatUi();
                            gameObject.SetActive(true);
                        }

                        statusBar.StatusBarView.ShowFlatBtn();
                    }

                    // The 360 buttons follow the blob's is360Img flag. Here the control-bar 360
                    // button is also switched, which Open does not do.
                    if (null != fileData && null != fileData.blobData && true == fileData.blobData.is360Img)
                    {
                        Debug.Log("[PDSContentWindowPicMenuController][SetupPublishedContentWindowData] this picture is 360 image, show 360 btn on request control bar");
                        statusBarForPic.Set360ModeBtnOnRequestControlBarActive(true);

                        statusBarForPic.SwitchToMake360ModeBtn();
                    }
                    else
                    {
                        statusBarForPic.Set360ModeBtnOnRequestControlBarActive(false);
                        statusBarForPic.Hide360ModeBtn();
                    }
                }
                else
                {
                    // Without file data there is nothing to show, so the whole uncast, unpublish
                    // and close chain runs.
                    Debug.LogError("[PDSContentWindowPicMenuController][SetupPublishedContentWindowData] SingleFileData not found, close self");
                    UnCastBigScreenAndUnPublishThenDestroy();
                }
            }
        }

        /// <summary>
        /// Refreshes the model from the current window state and file data, and copies the file
        /// size into the model's window data.
        /// </summary>
        public void UpdateContentWindowData()
        {
            if (null != contentWindowModel)
            {
                contentWindowModel.UpdateContentWindowData(this);
                contentWindowModel.SetGenericData(JsonUtility.ToJson(pictureData.fileData));

                if (pictureData != null)
                {
                    contentWindowModel.ContentWindowData.fileSize = pictureData.fileData.size;
                }
            }
            else
            {
                Debug.LogError("[PDSContentWindowPicMenuController][UpdateContentWindowData] contentWindowModel is null");
            }
        }

        /// <summary>
        /// Only the first screen index whose casting flag is true gets uncast; a window cast to
        /// several screens releases just that one here. Big-screen stop-sharing telemetry is sent
        /// on every call, with an empty guid when there is no published data.
        /// </summary>
        public void UnCastBigScreenAndUnPublishThenDestroy()
        {
            Debug.Log("[PDSContentWindowPicMenuController][UnCastBigScreenAndUnPublishThenDestroy][Enter]");

            int tempUncastScreenIndex = -1;
            if (null != isCastingToBigScreens)
            {
                for (int i = 0; i < isCastingToBigScreens.Length; ++i)
                {
                    if (true == isCastingToBigScreens[i])
                    {
                        tempUncastScreenIndex = i;
                        break;
                    }
                }
            }

            //MainMenuSubOptionCastToBigScreenStopEvent casting stop telemetry
            var uidString = (myPublishedContentWindowData == null) ? "" : myPublishedContentWindowData.guid;
            TelemetryStopSharingContentEvent telemetryStopSharingContentEvent = new TelemetryStopSharingContentEvent(VRMeeting.Telemetry.TelemetryContentCategory.File, VRMeeting.Events.UI.FileType.Picture, VRMeeting.Events.TelemetryEvents.TelemetrySharingTarget.BigScreen, uidString);
            CommonComponent.EventBus.TriggerEvent(telemetryStopSharingContentEvent);

            if (tempUncastScreenIndex >= 0)
            {
                Debug.Log("[PDSContentWindowPicMenuController][UnCastBigScreenAndUnPublishThenDestroy] This window was cast to big screen, try to uncast, tempUncastScreenIndex : " + tempUncastScreenIndex.ToString());
                // The blocker covers the window while the presenter request is pending. Both the
                // success and the error callback go on to unpublish, so the window closes even if
                // the uncast fails.
                uiView.SetBlockerActive(true);
                ClearPresenterOfScreenIndex(tempUncastScreenIndex, (VRMeeting.Session.PresenterAndWebViewOwnerData inData) =>
                {
                    // On success the cast flag is cleared for the screen index the server
                    // returned, and other users are told only when both manager instances exist.
                    SetIsCastingToBigScreen(inData.screenIndex, false);

                    if (VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
                    {
                        VRMeetingMultiplayerManager.instance.SendUnCastPDSScreenWithScreenIndexMessage(inData.screenIndex);
                    }

                    uiView.SetBlockerActive(false);

                    UnPublishThenDestroy();
                }, (string inErr) =>
                {
                    Debug.LogError("[PDSContentWindowPicMenuController][UnCastBigScreenAndUnPublishThenDestroy] Err : " + inErr);
                    UnPublishThenDestroy();

                }, true);
            }
            else
            {
                UnPublishThenDestroy();
            }

            Debug.Log("[PDSContentWindowPicMenuController][UnCastBigScreenAndUnPublishThenDestroy][Leave]");
        }

        /// <summary>
        /// Both outcomes of the unpublish request end in the same close event, so the window always
        /// closes. Other users get the delete message only on success, after the server has deleted
        /// the data. The flat UI is destroyed here because it is a separate object.
        /// </summary>
        void UnPublishThenDestroy()
        {
            Debug.Log("[PDSContentWindowPicMenuController][UnPublishThenDestroy] IsPublished : " + IsPublished.ToString());
            if (IsPublished == true)
            {
                uiView.SetBlockerActive(true);

                // This callback runs from OnDeleteContentWindowDataRequestComplete before that
                // handler blanks the guid, so the guid sent below is still the deleted one.
                UnPublishWindow(() =>
                {
                    //Send message AFTER deleted ContentWindowData on the server
                    if (null != MyPublishedContentWindowData)
                    {
                        Debug.Log("[PDSContentWindowPicMenuController][UnPublishThenDestroy] Tell others I unpublished window, guid : " + MyPublishedContentWindowData.guid);
                        VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(MyPublishedContentWindowData.guid, GetTimeStampInMiliSec());
                    }

                    uiView.SetBlockerActive(false);
                    if (null != flatUi)
                    {
                        GameObject.Destroy(flatUi.gameObject);
                    }
                    CommonComponent.EventBus.TriggerEvent(new PDSClosePicWindowEvent(CommonComponent.Hand.RIGHT, this.gameObject));
                }, () =>
                {
                    Debug.LogError("[PDSContentWindowPicMenuController][UnPublishThenDestroy] Unpublish failed, still need to close this window");
                    uiView.SetBlockerActive(false);
                    if (null != flatUi)
                    {
                        GameObject.Destroy(flatUi.gameObject);
                    }
                    CommonComponent.EventBus.TriggerEvent(new PDSClosePicWindowEvent(CommonComponent.Hand.RIGHT, this.gameObject));
                });
            }
            else
            {
                Debug.Log("[PDSContentWindowPicMenuController][UnPublishThenDestroy] The window is not published, just close it");
                CommonComponent.EventBus.TriggerEvent(new PDSClosePicWindowEvent(CommonComponent.Hand.RIGHT, this.gameObject));
            }
        }

        /// <summary>
        /// IsPublished is cleared at once, before the server replies, and IsUnPublishing stays true
        /// until one of the two handlers runs. Public-panel stop telemetry is sent even when there
        /// is no published data, using an empty guid.
        /// </summary>
        public void UnPublishWindow(CallbackDefs.VoidDelegate inCb = null, CallbackDefs.VoidDelegate inErrCb = null)
        {
            Debug.Log("[PDSContentWindowPicMenuController][UnPublishWindow][Enter]");

            //MainMenuSubOptionCastToPublicPanelStopEvent casting stop telemetry
            var uidString = (myPublishedContentWindowData == null) ? "" : myPublishedContentWindowData.guid;
            TelemetryStopSharingContentEvent telemetryStopSharingContentEvent = new TelemetryStopSharingContentEvent(VRMeeting.Telemetry.TelemetryContentCategory.File, VRMeeting.Events.UI.FileType.Picture, VRMeeting.Events.TelemetryEvents.TelemetrySharingTarget.PublicPanel, uidString);
            CommonComponent.EventBus.TriggerEvent(telemetryStopSharingContentEvent);

            unPublishWindowCb = inCb;
            unPublishWindowErrCb = inErrCb;

            IsPublished = false;

            if (null != myPublishedContentWindowData)
            {
                Debug.Log("[PDSContentWindowPicMenuController][UnPublishWindow] try to unpublish window, guid : " + myPublishedContentWindowData.guid);

                // The request uses the published window data, stamped with the client version and
                // the token of the current file room.
                VRMeeting.Data.UpdatePublishedContentWindowInputData inputData = myPublishedContentWindowData;
                inputData.version = Version.GetFullVersion();
                inputData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                IsUnPublishing = true;

                VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
                webServiceHelper.DeleteContentWindowDataRequest(inputData, OnDeleteContentWindowDataRequestComplete, OnDeleteContentWindowDataRequestFailed);
            }
            else
            {
                //Try to unpublish an unpublished window, ignore it
                Debug.Log("[PDSContentWindowPicMenuController][UnPublishWindow] myPublishedContentWindowData is null, execute the callback directly");
                // With no published data the completion handler is called synchronously, so inCb
                // runs before this method returns.
                OnDeleteContentWindowDataRequestComplete("");
            }

            Debug.Log("[PDSContentWindowPicMenuController][UnPublishWindow][Leave]");
        }

        /// <summary>
        /// Clears the pending flag, runs the success hook once and blanks the guid. Because every
        /// gesture sync requires a non-empty guid, this stops any further move and zoom sends for
        /// the window.
        /// </summary>
        void OnDeleteContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSContentWindowPicMenuController][OnDeleteContentWindowDataRequestComplete]");

            IsUnPublishing = false;

            if (null != unPublishWindowCb)
            {
                unPublishWindowCb();
                unPublishWindowCb = null;
            }

            if (null != myPublishedContentWindowData)
            {
                myPublishedContentWindowData.guid = "";
            }
        }

        /// <summary>
        /// Mirrors the completion handler but runs the error hook. The guid is blanked here as
        /// well, so after a failed delete the window is still treated locally as unpublished.
        /// </summary>
        void OnDeleteContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[PDSContentWindowPicMenuController][OnDeleteContentWindowDataRequestFailed] Err : " + inErr);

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

        /// <summary>
        /// Shows or hides the window's blocker; by default the loading circle is shown along with
        /// it.
        /// </summary>
        public void SetLoadingBlockerActive(bool inShow, bool inWithLoadingCircle = true)
        {
            uiView.SetBlockerActive(inShow, inWithLoadingCircle);
        }

        /// <summary>
        /// Recomputes the status bar buttons whenever window counts change. Later steps override
        /// earlier ones: the limit checks apply only to owners, casting disables editing for
        /// everyone, and the owner buttons and host lock run last.
        /// </summary>
        protected override void OnPDSContentWindowNumChangedEvent(VRMeeting.Events.PDS.UI.PDSContentWindowNumChangedEvent inEvent)
        {
            Debug.Log("[PDSContentWindowPicMenuController][OnPDSContentWindowNumChangedEvent][Enter]");

            // Call base to disable buttons over the window number limit
            base.OnPDSContentWindowNumChangedEvent(inEvent);

            //Total number of big screen contents shared is used now, disable this button is a misunderstanding
            statusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();

            //Only owner can publish window
            bool ownerWindow = false;
            // A window counts as the user's own when it has no published data, has an empty owner
            // id (never published) or has an owner id equal to the local profile id.
            if (null != myPublishedContentWindowData)
            {
                if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                    || string.IsNullOrEmpty(myPublishedContentWindowData.ownerId))//Not a published window
                {
                    ownerWindow = true;
                }
            }
            else
            {
                ownerWindow = true;
            }

            if (ownerWindow == true)
            {
                // Over the private limit the window cannot go back to private, so unpublish is
                // disabled and the cast root button follows IsPublished.
                if (VRMeetingPDSContentWindowNumManager.Instance.IsOverPrivatePicNumberLimit() == true)
                {
                    Debug.Log("[PDSContentWindowPicMenuController][OnPDSContentWindowNumChangedEvent] Private Pic window number is over limit, disable UnPublishBtn");
                    statusBar.StatusBarView.SetUnPublishBtnEnable(false);

                    statusBar.StatusBarView.SetCastRootBtnEnable(IsPublished);
                }
                else
                {
                    Debug.Log("[PDSContentWindowPicMenuController][OnPDSContentWindowNumChangedEvent] Private Pic window number is NOT over limit, enable UnPublishBtn");
                    statusBar.StatusBarView.SetUnPublishBtnEnable(true);

                    statusBar.StatusBarView.SetCastRootBtnEnable(true);
                }

                // Over the published limit, publish is disabled and unpublish is re-enabled, which
                // overrides the private-limit step. Example with both limits exceeded on an
                // unpublished window: unpublish ends up enabled, while publish, the cast menu and
                // the cast root end up disabled.
                if (VRMeetingPDSContentWindowNumManager.Instance.IsOverPublishedPicNumberLimit() == true)
                {
                    Debug.Log("[PDSContentWindowPicMenuController][OnPDSContentWindowNumChangedEvent] Published Pic window number is over limit, disable PublishBtn");
                    statusBar.StatusBarView.SetPublishBtnEnable(false);

                    statusBar.StatusBarView.SetUnPublishBtnEnable(true);

                    statusBar.StatusBarView.OnCloseCastToBigScreenSubMenuClick();
                    
                    if(IsPublished == false)
                    {
                        statusBar.StatusBarView.SetOpenCastToScreenMenuBtnEnable(false);
                        statusBar.StatusBarView.SetCastRootBtnEnable(false);
                    }
                }
                else
                {
                    Debug.Log("[PDSContentWindowPicMenuController][OnPDSContentWindowNumChangedEvent] Published Pic window number is NOT over limit, enable PublishBtn");
                    statusBar.StatusBarView.SetPublishBtnEnable(true);

                    statusBar.StatusBarView.SetOpenCastToScreenMenuBtnEnable(true);
                    statusBar.StatusBarView.SetCastRootBtnEnable(true);
                }
            }
            

            // A window cast to a big screen loses publish, unpublish, scale and transform controls
            // regardless of ownership.
            if (IsCastingToAnyBigScreen() == true)
            {
                Debug.Log("[PDSContentWindowPicMenuController][OnPDSContentWindowNumChangedEvent] This is a window cast as big screen, need to disable scale and publish buttons");

                statusBar.StatusBarView.SetPublishBtnEnable(false);
                statusBar.StatusBarView.SetUnPublishBtnEnable(false);
                statusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetCloseScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
                statusBar.StatusBarView.SetLockTransformBtnEnable(false);
            }

            SetupOwnerButtons();

            if (IsHostControlLockedSharing == true)
            {
                ProcessBtnsByHostControl(IsHostControlLockedSharing);
            }

            Debug.Log("[PDSContentWindowPicMenuController][OnPDSContentWindowNumChangedEvent][Leave]");
        }

        //Update other client's control data
        public override void UpdateContentImageZoomAndMovement(float inX, float inY, float inScaleX, float inScaleY)
        {
            Debug.Log("[PDSContentWindowPicMenuController][OnPDSContentWindowNumChangedEvent][Enter]");

            // Applies pan and zoom that arrive from another client. The zoom value shown on the
            // status bar uses only the horizontal scale.
            base.UpdateContentImageZoomAndMovement(inX, inY, inScaleX, inScaleY);

            displayer.UpdateImagePosAndSize(inX, inY, inScaleX, inScaleY);
            displayer.ReEnableImg();
            statusBarForPic.SetZoomValue(inScaleX);

            Debug.Log("[PDSContentWindowPicMenuController][OnPDSContentWindowNumChangedEvent][Leave]");
        }

        /// <summary>
        /// The callback arguments are ignored in favor of the helper's transform. At drag start a
        /// published window sends its position and scale right away, without a server write, and
        /// the local copy is updated either way.
        /// </summary>
        void OnInnerContentDraggingStart(float inX, float inY, float inScaleX, float inScaleY)
        {
            Vector3 controlledTransformLocalPos = uiZoomHelper.GetControlledTransformLocalPos();
            Vector3 controlledTransformLocalScale = uiZoomHelper.GetControlledTransformScale();
            if (null != myPublishedContentWindowData &&
                string.IsNullOrEmpty(myPublishedContentWindowData.guid) == false &&
                IsPublished == true)
            {
                VRMeetingMultiplayerManager.instance.SendPDSContentWindowUpdateImageMoveZoomMessage(myPublishedContentWindowData.guid,
                    controlledTransformLocalPos.x, controlledTransformLocalPos.y,
                    controlledTransformLocalScale.x, controlledTransformLocalScale.y);
            }

            this.extraData.x = controlledTransformLocalPos.x;
            this.extraData.y = controlledTransformLocalPos.y;
            this.extraData.scaleX = controlledTransformLocalScale.x;
            this.extraData.scaleY = controlledTransformLocalScale.y;
        }

        /// <summary>
        /// For a published window every 92nd callback sends a multiplayer message and also writes
        /// the pan and zoom to the server without callbacks. The other callbacks only count, and
        /// the local copy is updated on every callback.
        /// </summary>
        void OnInnerContentDraggingUpdate(float inX, float inY, float inScaleX, float inScaleY)
        {
            Vector3 controlledTransformLocalPos = uiZoomHelper.GetControlledTransformLocalPos();
            Vector3 controlledTransformLocalScale = uiZoomHelper.GetControlledTransformScale();
            if (null != myPublishedContentWindowData &&
                string.IsNullOrEmpty(myPublishedContentWindowData.guid) == false &&
                IsPublished == true)
            {
                if (draggingUpdateCounter > updateMoveZoomDataToServerFrames)
                {
                    draggingUpdateCounter = 0;

                    VRMeetingMultiplayerManager.instance.SendPDSContentWindowUpdateImageMoveZoomMessage(myPublishedContentWindowData.guid,
                        controlledTransformLocalPos.x, controlledTransformLocalPos.y,
                        controlledTransformLocalScale.x, controlledTransformLocalScale.y);

                    if (null != myPublishedContentWindowData)
                    {
                        // Merges the new values into the published extraData JSON. If that JSON
                        // does not parse, a fresh object is used, so only these four values are
                        // kept.
                        PDSContentWindowPicExtraData publishedExtraData =
                            JsonUtility.FromJson<PDSContentWindowPicExtraData>(myPublishedContentWindowData.extraData);
                        if (null == publishedExtraData)
                        {
                            publishedExtraData = new PDSContentWindowPicExtraData();
                        }
                        publishedExtraData.x = controlledTransformLocalPos.x;
                        publishedExtraData.y = controlledTransformLocalPos.y;
                        publishedExtraData.scaleX = controlledTransformLocalScale.x;
                        publishedExtraData.scaleY = controlledTransformLocalScale.y;
                        myPublishedContentWindowData.extraData = JsonUtility.ToJson(publishedExtraData);

                        VRMeeting.Data.UpdatePublishedContentWindowInputData inputData = myPublishedContentWindowData;
                        inputData.extraData = myPublishedContentWindowData.extraData;
                        inputData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                        // A file size of zero or less in the outgoing data is filled in from the
                        // package.
                        if(null != pictureData && null != pictureData.fileData && 0 >= inputData.fileSize)
                        {
                            inputData.fileSize = pictureData.fileData.size;
                        }

                        VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
                        webServiceHelper.UpdateContentWindowDataRequest(inputData, null, null);
                    }
                }
                else
                {
                    ++draggingUpdateCounter;
                }
            }
            this.extraData.x = controlledTransformLocalPos.x;
            this.extraData.y = controlledTransformLocalPos.y;
            this.extraData.scaleX = controlledTransformLocalScale.x;
            this.extraData.scaleY = controlledTransformLocalScale.y;
        }

        /// <summary>
        /// The end of a drag always sends the final state and writes it to the server when the
        /// window is published. It also resets both counters, so the next gesture starts a full
        /// 92-callback count.
        /// </summary>
        void OnInnerContentDraggingEnd(float inX, float inY, float inScaleX, float inScaleY)
        {
            Vector3 controlledTransformLocalPos = uiZoomHelper.GetControlledTransformLocalPos();
            Vector3 controlledTransformLocalScale = uiZoomHelper.GetControlledTransformScale();
            if (null != myPublishedContentWindowData &&
                string.IsNullOrEmpty(myPublishedContentWindowData.guid) == false &&
                IsPublished == true)
            {
                draggingUpdateCounter = 0;
                zoomingUpdateCounter = 0;

                VRMeetingMultiplayerManager.instance.SendPDSContentWindowUpdateImageMoveZoomMessage(myPublishedContentWindowData.guid,
                    controlledTransformLocalPos.x, controlledTransformLocalPos.y,
                    controlledTransformLocalScale.x, controlledTransformLocalScale.y);

                PDSContentWindowPicExtraData publishedExtraData =
                    JsonUtility.FromJson<PDSContentWindowPicExtraData>(myPublishedContentWindowData.extraData);
                if (null == publishedExtraData)
                {
                    publishedExtraData = new PDSContentWindowPicExtraData();
                }
                publishedExtraData.x = controlledTransformLocalPos.x;
                publishedExtraData.y = controlledTransformLocalPos.y;
                publishedExtraData.scaleX = controlledTransformLocalScale.x;
                publishedExtraData.scaleY = controlledTransformLocalScale.y;
                myPublishedContentWindowData.extraData = JsonUtility.ToJson(publishedExtraData);

                VRMeeting.Data.UpdatePublishedContentWindowInputData inputData = myPublishedContentWindowData;
                inputData.extraData = myPublishedContentWindowData.extraData;
                inputData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                if (null != pictureData && null != pictureData.fileData && 0 >= inputData.fileSize)
                {
                    inputData.fileSize = pictureData.fileData.size;
                }

                VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
                webServiceHelper.UpdateContentWindowDataRequest(inputData, null, null);
            }

            //For local object, always use this
            this.extraData.x = controlledTransformLocalPos.x;
            this.extraData.y = controlledTransformLocalPos.y;
            this.extraData.scaleX = controlledTransformLocalScale.x;
            this.extraData.scaleY = controlledTransformLocalScale.y;
        }

        /// <summary>
        /// Zoom updates only send throttled multiplayer messages and never write to the server
        /// here; the server is written at the end of a drag or by a step zoom. The zoom buttons and
        /// the zoom readout use the horizontal scale checked against the helper's limits.
        /// </summary>
        void OnInnerContentZoomUpdate(float inX, float inY, float inScaleX, float inScaleY)
        {
            Vector3 controlledTransformLocalPos = uiZoomHelper.GetControlledTransformLocalPos();
            Vector3 controlledTransformLocalScale = uiZoomHelper.GetControlledTransformScale();
            if (null != myPublishedContentWindowData &&
                string.IsNullOrEmpty(myPublishedContentWindowData.guid) == false &&
                IsPublished == true)
            {
                if (zoomingUpdateCounter > updateMoveZoomDataToServerFrames)
                {
                    zoomingUpdateCounter = 0;

                    VRMeetingMultiplayerManager.instance.SendPDSContentWindowUpdateImageMoveZoomMessage(myPublishedContentWindowData.guid,
                        controlledTransformLocalPos.x, controlledTransformLocalPos.y,
                        controlledTransformLocalScale.x, controlledTransformLocalScale.y);
                    
                }
                else
                {
                    ++zoomingUpdateCounter;
                }
            }

            this.extraData.x = controlledTransformLocalPos.x;
            this.extraData.y = controlledTransformLocalPos.y;
            this.extraData.scaleX = controlledTransformLocalScale.x;
            this.extraData.scaleY = controlledTransformLocalScale.y;

            displayer.ReEnableImg();
            statusBarForPic.CheckZoomInOutButtonsEnable(inScaleX, uiZoomHelper.GetZoomMax(), uiZoomHelper.GetZoomMin());
            statusBarForPic.SetZoomValue(inScaleX);
        }

        /// <summary>
        /// Setting the counter to 91 makes the next zoom callback pass the &gt; 90 test and send
        /// immediately; nothing is sent by this call itself.
        /// </summary>
        public void ForceZoomUpdateCbExecute()
        {
            Debug.Log("[PDSContentWindowPicMenuController][ForceZoomUpdateCbExecute]");

            zoomingUpdateCounter = updateMoveZoomDataToServerFrames + 1;
        }

        /// <summary>
        /// Stores the local pan and zoom in the model as JSON; the model must already exist.
        /// </summary>
        public void UpdateExtraData()
        {
            if (null == extraData)
            {
                Debug.LogError("[PDSContentWindowPicMenuController][UpdateExtraData] extraData is null");
                return;
            }

            contentWindowModel.SetExtraData(JsonUtility.ToJson(extraData));
        }

        /// <summary>
        /// Forwards the flag to the zoom helper's Allow property.
        /// </summary>
        public override void SetAllowInnerContentDragging(bool inAllow)
        {
            Debug.Log("[PDSContentWindowPicMenuController][SetAllowInnerContentDragging][Enter] inAllow : " + inAllow.ToString());

            if (null != uiZoomHelper)
            {
                uiZoomHelper.Allow = inAllow;
            }
            else
            {
                Debug.LogError("[PDSContentWindowPicMenuController][SetAllowInnerContentDragging] uiZoomHelper is null");
            }

            Debug.Log("[PDSContentWindowPicMenuController][SetAllowInnerContentDragging][Leave]");
        }

        //Directly set zoom to 1.0 and move to origin
        public void InnerContentResetMoveAndZoom()
        {
            // Moves the helper to scale 1.0 at position 0, 0. Unlike the step zoom methods, it
            // does not call InnerContentZoomDataUpdate, so the model and server data are not
            // written here.
            Debug.Log("[PDSContentWindowPicMenuController][InnerContentResetMoveAndZoom][Enter]");

            if (null != uiZoomHelper && null != displayer)
            {
                uiZoomHelper.ZoomTo(1.0f);
                uiZoomHelper.MoveTo(0.0f,0.0f);

                displayer.ReEnableImg();
                
            }
            else
            {
                Debug.LogError("[PDSContentWindowPicMenuController][InnerContentResetMoveAndZoom] uiZoomHelper or displayer is null");
            }

            Debug.Log("[PDSContentWindowPicMenuController][InnerContentResetMoveAndZoom][Leave]");
        }

        public void InnerContentStepZoomIn()
        {
            Debug.Log("[PDSContentWindowPicMenuController][InnerContentStepZoomIn][Enter]");

            // One zoom-in step, then the new scale is saved to the model and, if the window is
            // published, to the server.
            if (null != uiZoomHelper && null != displayer)
            {
                uiZoomHelper.ZoomInStep();

                displayer.ReEnableImg();

                InnerContentZoomDataUpdate();
            }
            else
            {
                Debug.LogError("[PDSContentWindowPicMenuController][InnerContentStepZoomIn] uiZoomHelper or displayer is null");
            }

            Debug.Log("[PDSContentWindowPicMenuController][InnerContentStepZoomIn][Leave]");
        }

        public void InnerContentStepZoomOut()
        {
            Debug.Log("[PDSContentWindowPicMenuController][InnerContentStepZoomOut][Enter]");

            // One zoom-out step, saved the same way as the step zoom-in.
            if (null != uiZoomHelper && null != displayer)
            {
                uiZoomHelper.ZoomOutStep();

                displayer.ReEnableImg();

                InnerContentZoomDataUpdate();
            }
            else
            {
                Debug.LogError("[PDSContentWindowPicMenuController][InnerContentStepZoomOut] uiZoomHelper or displayer is null");
            }

            Debug.Log("[PDSContentWindowPicMenuController][InnerContentStepZoomOut][Leave]");
        }

        /// <summary>
        /// Copies only the scale, not the position, from the helper into the local copy and the
        /// model. It then serializes the copy into the published data and, when the window is
        /// published, keeps the blocker up until the server update succeeds or fails.
        /// </summary>
        void InnerContentZoomDataUpdate()
        {
            Debug.Log("[PDSContentWindowPicMenuController][InnerContentZoomDataUpdate][Enter]");
            if (null != extraData)
            {
                extraData.scaleX = uiZoomHelper.GetControlledTransformScale().x;
                extraData.scaleY = uiZoomHelper.GetControlledTransformScale().y;
                UpdateExtraData();
            }

            if (null != myPublishedContentWindowData)
            {
                myPublishedContentWindowData.extraData = JsonUtility.ToJson(extraData);

                Debug.Log("[PDSContentWindowPicMenuController][InnerContentZoomDataUpdate] Extra data update : " + myPublishedContentWindowData.extraData);


                if (IsPublished == true)
                {
                    uiView.SetBlockerActive(true);

                    Debug.Log("[PDSContentWindowPicMenuController][InnerContentZoomDataUpdate] update to server");
                    // The file size is filled in from the package only when the published data has
                    // zero or less.
                    if (null != pictureData && null != pictureData.fileData && 0 >= this.myPublishedContentWindowData.fileSize)
                    {
                        myPublishedContentWindowData.fileSize = pictureData.fileData.size;
                    }

                    VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
                    webServiceHelper.UpdateContentWindowDataRequest(myPublishedContentWindowData,
                        (string inStr) =>
                        {
                            Debug.Log("[PDSContentWindowPicMenuController][InnerContentZoomDataUpdate] update complete");
                            uiView.SetBlockerActive(false);
                        },
                        (string inErr) =>
                        {
                            Debug.LogError("[PDSContentWindowPicMenuController][InnerContentZoomDataUpdate] Err : " + inErr);
                            uiView.SetBlockerActive(false);
                        });
                }
            }

            Debug.Log("[PDSContentWindowPicMenuController][InnerContentZoomDataUpdate][Leave]");
        }

        /// <summary>
        /// The guid is captured before the base call, so the big-screen stop telemetry uses the
        /// value from when the call started.
        /// </summary>
        public override void UnCastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inImmediately = false, bool inNeedToMoveToHmd = true)
        {
            var uidString = (myPublishedContentWindowData == null) ? "" : myPublishedContentWindowData.guid;
            base.UnCastToScreen(inScreenIndex, inCb, inErrCb, inImmediately, inNeedToMoveToHmd);
            TelemetryStopSharingContentEvent telemetryStopSharingContentEvent = new TelemetryStopSharingContentEvent(VRMeeting.Telemetry.TelemetryContentCategory.File,
                VRMeeting.Events.UI.FileType.Picture, VRMeeting.Events.TelemetryEvents.TelemetrySharingTarget.BigScreen, uidString);
            CommonComponent.EventBus.TriggerEvent(telemetryStopSharingContentEvent);
        }

        public override bool CastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            Debug.Log("[PDSContentWindowPicMenuController][CastToScreen]");

            // Moving a published window from the public panel to a big screen ends its panel
            // sharing, so panel stop telemetry is sent unless it is already casting somewhere.
            if (IsPublished == true && IsCastingToAnyBigScreen() == false)
            {
                //MainMenuSubOptionCastToPublicPanelStopEvent casting stop telemetry
                var uidString = (myPublishedContentWindowData == null) ? "" : myPublishedContentWindowData.guid;
                TelemetryStopSharingContentEvent telemetryStopSharingContentEvent = new TelemetryStopSharingContentEvent(VRMeeting.Telemetry.TelemetryContentCategory.File, VRMeeting.Events.UI.FileType.Picture, VRMeeting.Events.TelemetryEvents.TelemetrySharingTarget.PublicPanel, uidString);
                CommonComponent.EventBus.TriggerEvent(telemetryStopSharingContentEvent);
            }

            return base.CastToScreen(inScreenIndex, inCb, inErrCb);
        }

        public override void SetFlat(bool inFlat, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            base.SetFlat(inFlat, inCb, inErrCb);
        }

        /// <summary>
        /// Replaces any previous flat UI with a new instance of the prefab, links it to this
        /// window, its published data and its package, and copies this window's transform.
        /// Thumbnail capture is then pointed at the flat UI's objects and pivot, so the flat UI
        /// must be built before anything relies on thumbnails.
        /// </summary>
        public override void GenerateFlatUi()
        {
            Debug.Log("[PDSContentWindowPicMenuController][GenerateFlatUi][Enter]");
            base.GenerateFlatUi();

            if (null != flatUi)
            {
                GameObject.Destroy(flatUi.gameObject);
                flatUi = null;
            }

            GameObject inst = GameObject.Instantiate(VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsFlatPicUiTemplate);
            if (null == inst)
            {
                Debug.LogError("[PDSContentWindowPicMenuController][GenerateFlatUi] Instantiate pdsFlatUiTemplate failed, please check prefab settings");
                return;
            }

            flatUi = inst.GetComponent<PdsFlatUiContentWindowPicController>();
            if (null == flatUi)
            {
                Debug.LogError("[PDSContentWindowPicMenuController][GenerateFlatUi] flatUi is null, please check prefab has the script or not");
                return;
            }

            flatUi.SetParentWindow(this);
            flatUi.SetPublishedContentWindowData(myPublishedContentWindowData);
            flatUi.SetPicDataPackage(pictureData);

            flatUi.gameObject.transform.position = this.transform.position;
            flatUi.gameObject.transform.rotation = this.transform.rotation;
            flatUi.gameObject.transform.localScale = this.transform.localScale;

            //Update PDSContentWindowThumbnailCaptureHelper
            PDSContentWindowThumbnailCaptureHelper thumbnailCam = GetComponent<PDSContentWindowThumbnailCaptureHelper>();
            thumbnailCam.PrimaryObject = flatUi.thumbnailPrimaryObject;
            thumbnailCam.AccessoryObjects = flatUi.thumbnailAccessoryObjects;
            thumbnailCam.ThumbnailCamSetup.camWorldPositionRef = flatUi.thumbnailCamPivot;
            thumbnailCam.BindScaleRoot(flatUi.transform);
            //--Update PDSContentWindowThumbnailCaptureHelper

            Debug.Log("[PDSContentWindowPicMenuController][GenerateFlatUi][Leave]");
        }

        /// <summary>
        /// Thumbnail capture is pointed back at this window's own objects and unbound from the flat
        /// UI's scale before that flat UI is destroyed.
        /// </summary>
        public override void DestroyFlatUi()
        {
            Debug.Log("[PDSContentWindowPicMenuController][DestroyFlatUi][Enter]");
            base.DestroyFlatUi();

            //Update PDSContentWindowThumbnailCaptureHelper
            PDSContentWindowThumbnailCaptureHelper thumbnailCam = GetComponent<PDSContentWindowThumbnailCaptureHelper>();
            thumbnailCam.ResumeToOrignalObjectRefsAndCamPivot();
            thumbnailCam.BindScaleRoot(null);
            //--Update PDSContentWindowThumbnailCaptureHelper
            if (null != flatUi)
            {
                GameObject.Destroy(flatUi.gameObject);
                flatUi = null;
            }

            Debug.Log("[PDSContentWindowPicMenuController][DestroyFlatUi][Leave]");
        }

        /// <summary>
        /// Takes the flat UI's position and rotation but resets the scale to one instead of copying
        /// the flat UI's scale.
        /// </summary>
        public override void MakeTransformAlignWithFlatUi()
        {
            Debug.Log("[PDSContentWindowPicMenuController][MakeTransformAlignWithFlatUi][Enter]");
            if (null != flatUi)
            {
                transform.position = flatUi.transform.position;
                transform.rotation = flatUi.transform.rotation;

                //Fix the bug, when PDS menu transforms have variant value, every model should handle it by themself
                transform.localScale = Vector3.one;
            }
            Debug.Log("[PDSContentWindowPicMenuController][MakeTransformAlignWithFlatUi][Leave]");
        }

        /// <summary>
        /// The manipulator is hidden for every user whose window has a flat UI. Owners and
        /// co-owners also stop any dragging in progress and switch the flat UI to its locked look.
        /// </summary>
        public override void SwitchToDecoLock()
        {
            Debug.Log("[PDSContentWindowPicMenuController][SwitchToDecoLock][Enter]");

            base.SwitchToDecoLock();
            if (null != flatUi)
            {
                flatUi.ForceHideTransformManipulater();//Should hide before change transform.position.
            }
            if (null != myPublishedContentWindowData)
            {
                if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                    || myPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                {
                    Debug.Log("[PDSContentWindowPicMenuController][SwitchToDecoLock] Use is owner or co-owner");

                    if (null != flatUi)
                    {
                        flatUi.ForceStopTransformManipulaterDragging();//Should stop dragging before change transform.position;
                        flatUi.SwitchToDecoLockVisual();//(Should call it after transformref update, because it will update canvas and mesh positions)
                    }
                    else
                    {
                        Debug.LogError("[PDSContentWindowPicMenuController][SwitchToDecoLock] flatUi is null");
                    }
                }
            }

            Debug.Log("[PDSContentWindowPicMenuController][SwitchToDecoLock][Leave]");
        }

        /// <summary>
        /// Only owners and co-owners switch the flat UI back to its unlocked look; for others only
        /// the base handling runs.
        /// </summary>
        public override void SwitchToDecoUnlock()
        {
            Debug.Log("[PDSContentWindowPicMenuController][SwitchToDecoUnlock][Enter]");

            base.SwitchToDecoUnlock();
            if (null != myPublishedContentWindowData)
            {
                if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                    || myPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                {
                    Debug.Log("[PDSContentWindowPicMenuController][SwitchToDecoUnlock] Use is owner or co-owner");
                    if (null != flatUi)
                    {
                        flatUi.SwitchToDecoUnlockVisual();
                    }
                    else
                    {
                        Debug.LogError("[PDSContentWindowPicMenuController][SwitchToDecoUnlock] flatUi is null");
                    }
                }
            }

            Debug.Log("[PDSContentWindowPicMenuController][SwitchToDecoUnlock][Leave]");
        }

        /// <summary>
        /// The flat UI gets the same transform set directly and is then told through its own
        /// method.
        /// </summary>
        public override void UpdateTransformWithScale(Vector3 inPos, Quaternion inRot, Vector3 inScale)
        {
            base.UpdateTransformWithScale(inPos, inRot, inScale);

            if (null != flatUi)
            {
                flatUi.transform.position = inPos;
                flatUi.transform.rotation = inRot;
                flatUi.transform.localScale = inScale;

                flatUi.UpdateTransformWithScale(inPos, inRot, inScale);
            }
        }

        /// <summary>
        /// Reads false when there is no flat UI or manipulator, and the setter does nothing in that
        /// case.
        /// </summary>
        public bool IsDraggingViaManipulatorByOther
        {
            get
            {
                return (null != flatUi) &&
                    (null != flatUi.TransformManipulater) && flatUi.TransformManipulater.IsDraggingByOthers;
            }
            set
            {
                if (null != flatUi && null != flatUi.TransformManipulater)
                {
                    flatUi.TransformManipulater.IsDraggingByOthers = value;
                }
            }
        }

        public override void SetupStatusBar()
        {
            Debug.Log("[PDSContentWindowPicMenuController][SetupStatusBar][Enter]");
            base.SetupStatusBar();

            Debug.Log("[PDSContentWindowPicMenuController][SetupStatusBar][Leave]");
        }

        /// <summary>
        /// The picture counts as the user's own when the window is unpublished or its owner id
        /// matches the local profile. The sphere starts at the camera rig root and is then placed
        /// in front of the head.
        /// </summary>
        public void ShowImageOnSphere()
        {
            Debug.Log("[PDSContentWindowPicMenuController][ShowImageOnSphere][Enter]");
            GameObject inst = GameObject.Instantiate(VRMeetingPrefabManager.instance.PDSFloatingUiPrefabsCategory.pds360ImgSphereTemplate);
            if (null != inst)
            {
                bool selfPicture = false;
                if (null == myPublishedContentWindowData ||
                    (null != MyPublishedContentWindowData && MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                {
                    selfPicture = true;
                }

                imgSphere = inst.GetComponent<PDS360ImageSphereObjController>();
                imgSphere.SetPictureData(pictureData, selfPicture);
                imgSphere.SetParentPicWinRef(this);
                imgSphere.transform.position = CommonComponent.VRSystem.instance.CameraRigRoot.transform.position;
                imgSphere.gameObject.SetActive(true);
                imgSphere.ShowInFrontOfUserHead();

                // The window's scale is recorded on the sphere before the window is shrunk to
                // 0.0001, which hides it while leaving it active; the shrink would overwrite that
                // value otherwise.
                imgSphere.RecordParentPicWinScale(this.transform.localScale);
                this.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
            }

            Debug.Log("[PDSContentWindowPicMenuController][ShowImageOnSphere][Leave]");
        }

        /// <summary>
        /// Does nothing when no sphere was ever created.
        /// </summary>
        public void Hide360ImageSphere()
        {
            Debug.Log("[PDSContentWindowPicMenuController][Hide360ImageSphere][Enter]");
            if (null != imgSphere)
            {
                imgSphere.OnExit360ModeBtnClick();
            }
            Debug.Log("[PDSContentWindowPicMenuController][Hide360ImageSphere][Leave]");
        }

        /// <summary>
        /// The log shows the name through GetHideString with 3 as the second argument, while the
        /// full name is returned. An empty string is returned when the package or its file data is
        /// missing.
        /// </summary>
        public string GetFileName()
        {
            Debug.Log("[PDSContentWindowPicMenuController][GetFileName]");

            if(null != pictureData && null != pictureData.fileData)
            {
                Debug.Log("[PDSContentWindowPicMenuController][GetFileName] fileData.name : " + SyncStringUtils.GetHideString(pictureData.fileData.name, 3));
                return pictureData.fileData.name;
            }
            else
            {
                Debug.LogError("[PDSContentWindowPicMenuController][GetFileName] pictureData or pictureData.fileData is null");
                return "";
            }
        }

        /// <summary>
        /// A published window reports its owner's name from the published data. An unpublished
        /// window is the local user's, so their profile name is returned.
        /// </summary>
        public string GetOwnerName()
        {
            Debug.Log("[PDSContentWindowPicMenuController][GetOwnerName]");

            if (true == IsPublished)
            {
                if(null != myPublishedContentWindowData)
                {
                    Debug.Log("[PDSContentWindowPicMenuController][GetOwnerName] ownerName : " + SyncStringUtils.GetHideString(myPublishedContentWindowData.ownerName, 3));
                    return myPublishedContentWindowData.ownerName;
                }
                else
                {
                    Debug.LogError("[PDSContentWindowPicMenuController][GetOwnerName] myPublishedContentWindowData is null");
                    return "";
                }
            }
            else
            {
                return VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            }
        }
    }
}
