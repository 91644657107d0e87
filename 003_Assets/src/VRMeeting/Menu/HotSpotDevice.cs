/*
 * Drives what the shared meeting screen shows. When enabled, it finds the BigScreenMenuRoot and
 * builds the screen control menu, the PDF interaction object, the laser pen object and a
 * BigScreenStateHandler, all under that root. It then subscribes to two kinds of events: local
 * share events raised when this user presents, and multiplayer events raised for remote requests.
 * Each handler routes content to one of four viewer controllers (PPT, picture, movie, PDF),
 * creating it on demand, and broadcasts whether the screen is playing. Mirroring and duplicate
 * queries read the texture of whichever viewer exists. OnDisable reverses the subscriptions and
 * destroys the helper objects.
 */
using System;
using UnityEngine;
using CommonComponent;
using JalveVik;
using VRMeeting.Multiplayer;
using VRMeeting.BigScreenState;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.RoomControl;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Holds one viewer controller per content type. Each Create*Viewer method destroys the other
    /// three before building its own, so a new share replaces whatever the screen was showing.
    /// </summary>
    public class HotSpotDevice : MonoBehaviour
    {
        /// <summary>
        /// Each of these four viewer references stays null until its content type is first shown.
        /// Handlers test it to decide whether to reuse the viewer or create one.
        /// </summary>
        PptMenuController pptMenuController = null;
        PicMenuController picMenuController = null;
        HotspotMovieMenuController movieMenuController = null;
        PdfMenuController pdfMenuController = null;
        /// <summary>
        /// Owns the volume widget and the current presenter id. Several handlers call IsPresenterMe
        /// on it after SetPresenterId, so that call order matters.
        /// </summary>
        ScreenControlMenuController screenControlMenuController = null;
        /// <summary>
        /// Created inactive in OnEnable. It is switched on only when a PDF viewer is created while
        /// this user is the presenter.
        /// </summary>
        ScreenContentInteractable screenContentInteractable = null;
        /// <summary>
        /// Set once the PDF overlay tutorial has been shown through the always-show or demo-mode
        /// path. This limits that path to one showing for the life of this component.
        /// </summary>
        bool hasShowInteractionTutorial = false;

        /// <summary>
        /// Parent for every object this class instantiates; it also supplies the screen mesh handed
        /// to each viewer. Everything else depends on it, so OnEnable stops early if it is missing.
        /// </summary>
        BigScreenMenuRoot bigScreenMenuRoot = null;
        /// <summary>
        /// Added to this GameObject in CreateStateHandler. It is told when another user takes over
        /// the screen and when a viewer is closed.
        /// </summary>
        BigScreenStateHandler bigScreenStateHandler = null;
        /// <summary>
        /// Activated by every viewer creation. CreatePdfViewer turns it off again when the
        /// presenter gets the PDF interaction object instead.
        /// </summary>
        GameObject laserPenInteractionObj = null;

        /// <summary>
        /// The order below is required: the root must be found before the Create* calls, because
        /// they parent to it. CreateStateHandler must follow CreateScreenControlMenu, because it
        /// copies the menu controller reference. If the root is missing, the method returns before
        /// any listener is registered, so this device ignores every screen event.
        /// </summary>
        void OnEnable()
        {
            bigScreenMenuRoot = FindObjectOfType<BigScreenMenuRoot>();
            if (bigScreenMenuRoot == null)
            {
                Debug.LogError("[HotSpotDevice][OnEnable] BigScreenMenuRoot not found!");
                return;
            }
            // Stores this device on the root, so code holding the root can reach it.
            bigScreenMenuRoot.HotSpotDevice = this;

            CreateScreenControlMenu();
            CreateScreenContentInteractable();
            CreateLaserPenInteractable();
            CreateStateHandler();

            // The first group reacts to requests from the multiplayer layer, which may come from
            // any participant. Later entries such as SharePptRtspEvent, SharePptHlsEvent and the
            // Share*File events come from this user's own share actions. Every subscription here
            // has a matching StopListeningEvent in OnDisable.
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlayPptSlideRtspEvent>(OnBeingRequestedToPlayPptRtsp);
            EventBus.StartListeningEvent<VRMeetingMultiplayerChangePptSlideRtspEvent>(OnBeingRequestedToChangePptPageRtsp);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlayPptSlideHlsEvent>(OnBeingRequestedToPlayPptHls);
            EventBus.StartListeningEvent<VRMeetingMultiplayerChangePptSlideHlsEvent>(OnBeingRequestedToChangePptPageHls);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlayPptSlideImageEvent>(OnBeingRequestedToPlayPpt);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlayPicFileEvent>(OnBeingRequestedToPlayPic);
            EventBus.StartListeningEvent<VRMeetingMultiplayerClosePicEvent>(OnBeingRequestedToClosePic);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlayMovieFileEvent>(OnBeingRequestedToPlayMovieFileRtsp);
            EventBus.StartListeningEvent<VRMeetingMultiplayerClosePptEvent>(OnBeingRequestedToClosePpt);
            EventBus.StartListeningEvent<VRMeetingMultiplayerCloseMovEvent>(OnBeingRequestedToCloseMovie);
            EventBus.StartListeningEvent<SharePptRtspEvent>(OnSharePptRtsp);
            EventBus.StartListeningEvent<VRMeetingMultiplayerSharePdfEvent>(OnBeingRequestedToPlayPdf);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUnSharePdfEvent>(OnBeingRequestedToUnSharePdf);
            EventBus.StartListeningEvent<VRMeetingMultiplayerScaledViewerChangeEvent>(OnScaledViewerChange);
            EventBus.StartListeningEvent<SharePptHlsEvent>(OnSharePptHls);
            EventBus.StartListeningEvent<PlayPptHlsEvent>(OnPlayPptHls);
            EventBus.StartListeningEvent<ChangePagePptHlsEvent>(OnChangePagePptHls);
            EventBus.StartListeningEvent<UnsharePptHlsEvent>(OnUnsharePptHls);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlayMovieFileHlsEvent>(OnBeingRequestedToPlayMovieFileHls);
            EventBus.StartListeningEvent<VRMeetingMultiplayerReplayMovieFileHlsEvent>(OnBeingRequestedToReplayMovieFileHls);
            EventBus.StartListeningEvent<SharePptFileEvent>(OnSharePptFile);
            EventBus.StartListeningEvent<SharePictureFileEvent>(OnSharePicFile);
            EventBus.StartListeningEvent<ShareMovieFileEvent>(OnShareMovieFile);
            EventBus.StartListeningEvent<SharePdfFileEvent>(OnSharePdfFile);
            EventBus.StartListeningEvent<UnsharePdfFileEvent>(OnUnsharePdfFile);
            EventBus.StartListeningEvent<QueryHotSpotTextureEvent>(OnQueryHotSpotTexture);
            EventBus.StartListeningEvent<DuplicateHotSpotImgEvent>(OnDuplicateHotSpotImg);

            // Registered under the HotspotDevice priority slot; OnDisable removes it with the same
            // slot and delegate.
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.HotspotDevice, HotSpotOnApplicationPause);
        }

        /// <summary>
        /// Acts only on pause; resume does nothing here. PPT HLS and the movie are rebuilt by the
        /// next share or play request.
        /// </summary>
        private void HotSpotOnApplicationPause(bool pause)
        {
            if (pause)
            {
                // Need to stop PPT HLS if user goes to home menu
                // Otherwise, After user returns to meeting, it won't refresh
                if (pptMenuController)
                {
                    pptMenuController.StopPptHls();
                }

                // After pressing the home button, volume of the remote movies dont change and wont continuely play again
                // So, we destroy the movie and do recreat when next-time invocation
                MovieTexture mainMovieTex = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
                if (null != mainMovieTex)
                {
                    mainMovieTex.StopImmediatelyAndClear();
                }
            }
        }

        // Unregister listeners to avoid double register when calling 
        // OnEnable multiple times
        void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlayPptSlideRtspEvent>(OnBeingRequestedToPlayPptRtsp);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangePptSlideRtspEvent>(OnBeingRequestedToChangePptPageRtsp);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlayPptSlideHlsEvent>(OnBeingRequestedToPlayPptHls);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangePptSlideHlsEvent>(OnBeingRequestedToChangePptPageHls);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlayPptSlideImageEvent>(OnBeingRequestedToPlayPpt);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlayPicFileEvent>(OnBeingRequestedToPlayPic);
            EventBus.StopListeningEvent<VRMeetingMultiplayerClosePicEvent>(OnBeingRequestedToClosePic);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlayMovieFileEvent>(OnBeingRequestedToPlayMovieFileRtsp);
            EventBus.StopListeningEvent<VRMeetingMultiplayerClosePptEvent>(OnBeingRequestedToClosePpt);
            EventBus.StopListeningEvent<VRMeetingMultiplayerCloseMovEvent>(OnBeingRequestedToCloseMovie);
            EventBus.StopListeningEvent<VRMeetingMultiplayerSharePdfEvent>(OnBeingRequestedToPlayPdf);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUnSharePdfEvent>(OnBeingRequestedToUnSharePdf);
            EventBus.StopListeningEvent<VRMeetingMultiplayerScaledViewerChangeEvent>(OnScaledViewerChange);

            EventBus.StopListeningEvent<SharePptRtspEvent>(OnSharePptRtsp);
            EventBus.StopListeningEvent<SharePptHlsEvent>(OnSharePptHls);
            EventBus.StopListeningEvent<PlayPptHlsEvent>(OnPlayPptHls);
            EventBus.StopListeningEvent<ChangePagePptHlsEvent>(OnChangePagePptHls);
            EventBus.StopListeningEvent<UnsharePptHlsEvent>(OnUnsharePptHls);

            EventBus.StopListeningEvent<VRMeetingMultiplayerPlayMovieFileHlsEvent>(OnBeingRequestedToPlayMovieFileHls);
            EventBus.StopListeningEvent<VRMeetingMultiplayerReplayMovieFileHlsEvent>(OnBeingRequestedToReplayMovieFileHls);

            EventBus.StopListeningEvent<SharePptFileEvent>(OnSharePptFile);
            EventBus.StopListeningEvent<SharePictureFileEvent>(OnSharePicFile);
            EventBus.StopListeningEvent<ShareMovieFileEvent>(OnShareMovieFile);
            EventBus.StopListeningEvent<SharePdfFileEvent>(OnSharePdfFile);
            EventBus.StopListeningEvent<UnsharePdfFileEvent>(OnUnsharePdfFile);

            EventBus.StopListeningEvent<QueryHotSpotTextureEvent>(OnQueryHotSpotTexture);
            EventBus.StopListeningEvent<DuplicateHotSpotImgEvent>(OnDuplicateHotSpotImg);
            // Unregisters only if the lifecycle manager instance still exists at the moment this
            // component is disabled.
            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.HotspotDevice, HotSpotOnApplicationPause);
            }

            DestroyScreenControlMenu();
            DestroyScreenContentInteractable();
            DestroyLaserPenInteractable();
        }

        /// <summary>
        /// The volume widget starts hidden. CreatePptViewer and CreateMovieViewer turn it on, and
        /// OnViewerWithVolumeDestroyed turns it off again.
        /// </summary>
        void CreateScreenControlMenu()
        {
            // create ScreenControlMenu
            GameObject screenControlMenuObj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.screenControlMenuPrefab);
            // Passing false to SetParent keeps the prefab's local position, rotation and scale
            // relative to the new parent instead of its world pose. The same applies to every
            // SetParent call in this class.
            screenControlMenuObj.transform.SetParent(bigScreenMenuRoot.ScreenControlMenuRoot, false);
            screenControlMenuController = screenControlMenuObj.GetComponent<ScreenControlMenuController>();
            screenControlMenuController.SetMovieVolumeWidgetActive(false);
        }

        /// <summary>
        /// Clears the field after Destroy, so a later OnEnable starts from a null reference.
        /// </summary>
        void DestroyScreenControlMenu()
        {
            if (null != screenControlMenuController)
            {
                Destroy(screenControlMenuController.gameObject);
                screenControlMenuController = null;
            }
        }

        /// <summary>
        /// The object is deactivated right after creation. It stays hidden until CreatePdfViewer
        /// activates it for the presenter.
        /// </summary>
        private void CreateScreenContentInteractable()
        {
            Debug.Log("HotSpotDevice::CreateScreenContentInteractable");
            GameObject prefab = VRMeetingPrefabManager.instance.ToolPrefabsCategory.curvedScreenInteractionPrefabs;
            GameObject interactiveObj = Instantiate(prefab);
            interactiveObj.transform.SetParent(bigScreenMenuRoot.transform, false);
            screenContentInteractable = interactiveObj.GetComponent<ScreenContentInteractable>();
            interactiveObj.SetActive(false);
        }

        void DestroyScreenContentInteractable()
        {
            Debug.Log("HotSpotDevice::DestroyScreenContentInteractable");
            if (null != screenContentInteractable)
            {
                Destroy(screenContentInteractable.gameObject);
                screenContentInteractable = null;
            }
        }

        /// <summary>
        /// Unlike the PDF interaction object, this one keeps the prefab's active state after
        /// creation. Viewer creation turns it on.
        /// </summary>
        void CreateLaserPenInteractable()
        {
            Debug.Log("HotSpotDevice::CreateLaserPenInteractable");
            GameObject prefab = VRMeetingPrefabManager.instance.ToolPrefabsCategory.curvedScreenLaserPenInteractionPrefab;
            laserPenInteractionObj = Instantiate(prefab);
            laserPenInteractionObj.transform.SetParent(bigScreenMenuRoot.transform, false);
        }

        void DestroyLaserPenInteractable()
        {
            Debug.Log("HotSpotDevice::DestroyLaserPenInteractable");
            if (null != laserPenInteractionObj)
            {
                Destroy(laserPenInteractionObj);
                laserPenInteractionObj = null;
            }
        }

        /// <summary>
        /// Create state handler for BigSreen hide prediction
        /// </summary>
        void CreateStateHandler()
        {
            Debug.Log("HotSpotDevice::CreateStateHandler");
            bigScreenStateHandler = gameObject.AddComponent<BigScreenStateHandler>();
            bigScreenStateHandler.ScreenControlMenuController = screenControlMenuController;
            if (bigScreenStateHandler == null)
            {
                Debug.LogError("[HotSpotDevice][OnEnable] BigScreenStateHandler create fail!");
                return;
            }
        }

        /// <summary>
        /// Subscribed to a PDF viewer's OnDestroyCallback in CreatePdfViewer. It hides the
        /// interaction object when that viewer goes away, and does nothing if it is already hidden
        /// or missing.
        /// </summary>
        void OnScreenContentInteractableViewerDestroyed()
        {
            if (null != screenContentInteractable)
            {
                if (screenContentInteractable.gameObject.activeInHierarchy)
                {
                    Debug.Log("HotspotDevice::OnScreenContentInteractableViewerDestroyed Disable ScreenContentInteractable");
                    screenContentInteractable.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shared teardown step for the two viewer types that turn the volume widget on (PPT and
        /// movie).
        /// </summary>
        void OnViewerWithVolumeDestroyed()
        {
            if (screenControlMenuController != null)
            {
                screenControlMenuController.SetMovieVolumeWidgetActive(false);
            }
        }

        /// <summary>
        /// Clears the movie, picture and PDF viewers first, so only the PPT viewer remains. The
        /// movie teardown also stops its texture and hides the volume widget, which this method
        /// then turns back on.
        /// </summary>
        void CreatePptViewer()
        {
            DestroyMovieViewer();
            DestroyPicViewer();
            DestroyPdfViewer();

            laserPenInteractionObj.SetActive(true);
            GameObject pptMenuObj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.hotSpotPptViewerPrefab);
            pptMenuObj.transform.SetParent(bigScreenMenuRoot.transform, false);
            pptMenuController = pptMenuObj.GetComponent<PptMenuController>();

            // The viewer renders onto the root's screen mesh. The picture, movie and PDF viewers
            // receive the same mesh.
            pptMenuController.SetScreenMesh(bigScreenMenuRoot.ScreenMesh.mesh);

            screenControlMenuController.SetMovieVolumeWidgetActive(true);
        }

        /// <summary>
        /// Hides the volume widget before destroying the viewer, then clears the field, so the next
        /// PPT request builds a fresh viewer.
        /// </summary>
        void DestroyPptViewer()
        {
            if (null != pptMenuController)
            {
                OnViewerWithVolumeDestroyed();
                Destroy(pptMenuController.gameObject);
                pptMenuController = null;
            }
        }

        /// <summary>
        /// Same replacement pattern as CreatePptViewer, but the volume widget is not turned on for
        /// pictures.
        /// </summary>
        void CreatePicViewer()
        {
            DestroyMovieViewer();
            DestroyPptViewer();
            DestroyPdfViewer();

            laserPenInteractionObj.SetActive(true);
            GameObject picMenuObj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.hotSpotPicMenuPrefab);
            picMenuObj.transform.SetParent(bigScreenMenuRoot.transform, false);
            picMenuController = picMenuObj.GetComponent<PicMenuController>();

            picMenuController.SetScreenMesh(bigScreenMenuRoot.ScreenMesh.mesh);
        }

        void DestroyPicViewer()
        {
            if (null != picMenuController)
            {
                Destroy(picMenuController.gameObject);
                picMenuController = null;
            }
        }

        /// <summary>
        /// Checks that the prefab is present before anything else. If it is missing, the other
        /// viewers are left untouched and only an error is logged. If the instance has no
        /// HotspotMovieMenuController, the method returns with the field null, which is why callers
        /// test movieMenuController again after calling it.
        /// </summary>
        void CreateMovieViewer()
        {
            if (null != VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.hotSpotMovieMenuPrefab)
            {
                DestroyPptViewer();
                DestroyPicViewer();
                DestroyPdfViewer();

                laserPenInteractionObj.SetActive(true);
                GameObject movieMenuObj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.hotSpotMovieMenuPrefab);
                movieMenuObj.transform.SetParent(bigScreenMenuRoot.transform, false);
                movieMenuController = movieMenuObj.GetComponent<HotspotMovieMenuController>();

                if (null == movieMenuController)
                {
                    Debug.LogError("Unable to find MovieMenuController");
                    return;
                }

                movieMenuController.SetScreenMesh(bigScreenMenuRoot.ScreenMesh.mesh);

                screenControlMenuController.SetMovieVolumeWidgetActive(true);
            }
            else
            {
                Debug.LogError("Unable to find hotSpotMovieMenuPrefab, do you forget the add it to the VRMeetingPrefabManager or PrefabSettings?");
            }
        }

        /// <summary>
        /// Stops the movie texture before destroying the viewer object.
        /// </summary>
        void DestroyMovieViewer()
        {
            if (null != movieMenuController)
            {
                OnViewerWithVolumeDestroyed();
                movieMenuController.StopMovieTexture();
                Destroy(movieMenuController.gameObject);
                movieMenuController = null;
            }
        }

        /// <summary>
        /// Clears the other three viewers, then builds the PDF viewer in scaled-viewer mode. The
        /// presenter branch depends on SetPresenterId having been called before this method; every
        /// caller does so. Other participants keep the laser pen. The presenter gets the
        /// interaction object instead, plus a callback that hides it again when this viewer is
        /// destroyed.
        /// </summary>
        void CreatePdfViewer()
        {
            Debug.Log("HotspotDevice::CreatePdfViewer");

            DestroyMovieViewer();
            DestroyPptViewer();
            DestroyPicViewer();

            laserPenInteractionObj.SetActive(true);
            GameObject pdfViewerObj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.hotSpotPdfViewerPrefab);
            pdfViewerObj.transform.SetParent(bigScreenMenuRoot.transform, false);
            pdfMenuController = pdfViewerObj.GetComponent<PdfMenuController>();
            pdfMenuController.SetScreenMesh(bigScreenMenuRoot.ScreenMesh.mesh);
            pdfMenuController.SetupWithScaleViewer = true;

            if (screenControlMenuController.IsPresenterMe() && null != screenContentInteractable)
            {
                Debug.Log("HotspotDevice::CreatePdfViewer Enable ScreenContentInteractable");
                screenContentInteractable.gameObject.SetActive(true);
                this.laserPenInteractionObj.SetActive(false);

                screenContentInteractable.enabled = true;
                // The callback is added to the newly created controller, so each PDF viewer
                // carries exactly one subscription from here.
                pdfMenuController.OnDestroyCallback += OnScreenContentInteractableViewerDestroyed;

                bool showTutorialAllTime = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.alwaysShowTutorial;
                bool isDemoMode = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;

                // Shows the tutorial if the user has never completed PDF interaction, or if the
                // always-show or demo setting is on and this component has not yet shown it.
                // Example: progress true, alwaysShow true, hasShowInteractionTutorial false →
                // shown and the flag set; on the next PDF viewer the flag is true, so the overlay
                // is turned off.
                if (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingPdfInteraction == false
                    || (hasShowInteractionTutorial == false && (showTutorialAllTime || isDemoMode)))
                {
                    Debug.Log("Show PDF screen Overlay Tutorial on " + this.screenContentInteractable);
                    screenContentInteractable.SetOverlayTutorialActive(true);
                    this.hasShowInteractionTutorial = true;
                    // On the first-ever showing, records the progress and saves it to the server.
                    // After that, only the setting or demo path can show the tutorial again.
                    if (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingPdfInteraction == false)
                    {
                        VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingPdfInteraction = true;
                        VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
                    }
                }
                else
                {
                    screenContentInteractable.SetOverlayTutorialActive(false);
                }
            }
        }

        void DestroyPdfViewer()
        {
            if (null != pdfMenuController)
            {
                Destroy(pdfMenuController.gameObject);
                pdfMenuController = null;
            }
        }

        /// <summary>
        /// Local share: this user becomes the presenter. The existing PPT viewer is reused, or one
        /// is created, before the RTSP URL is shown. Every successful show ends by broadcasting
        /// HotSpotPlayStopEvent(true), so listeners know the screen has content.
        /// </summary>
        void OnSharePptRtsp(SharePptRtspEvent theEvent)
        {
            screenControlMenuController.SetPresenterId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            if (null == pptMenuController)
            {
                CreatePptViewer();
            }

            pptMenuController.ShowPptRtspUrlDirect(theEvent.rtspUrl);
            CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
        }

        /// <summary>
        /// HLS version of the local PPT share. The whole event is passed to the viewer rather than
        /// only a URL.
        /// </summary>
        void OnSharePptHls(SharePptHlsEvent inEvent)
        {
            Debug.Log("[HotSpotDevice::OnSharePptHls]");
            screenControlMenuController.SetPresenterId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            if (null == pptMenuController)
            {
                CreatePptViewer();
            }
            pptMenuController.ShowPptHlsUrlDirect(inEvent);
            CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
        }

        /// <summary>
        /// Wraps the detail data in a SharePptHlsEvent, so the same ShowPptHlsUrlDirect path serves
        /// both local shares and this play request. Unlike the share handlers, it leaves the
        /// presenter id unchanged.
        /// </summary>
        void OnPlayPptHls(PlayPptHlsEvent inEvent)
        {
            Debug.Log("[HotSpotDevice::OnPlayPptHls] inEvent, file : " + inEvent.PptHlsDetailData.filename + " index : " + inEvent.PptHlsDetailData.pageIndex.ToString());

            if (null == pptMenuController)
            {
                CreatePptViewer();
            }

            pptMenuController.ShowPptHlsUrlDirect(new SharePptHlsEvent(inEvent.PptHlsDetailData));

            CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
        }

        /// <summary>
        /// Only changes the page of an existing viewer. It never creates one, so a page change that
        /// arrives with no viewer is logged and dropped.
        /// </summary>
        void OnChangePagePptHls(ChangePagePptHlsEvent inEvent)
        {
            Debug.Log("[HotSpotDevice::OnChangePagePptHls] Change to page : " + inEvent.PageIndex.ToString());

            if (null != pptMenuController)
            {
                pptMenuController.ShowPptHlsPage(inEvent);
            }
            else
            {
                Debug.LogError("[HotSpotDevice::OnChangePagePptHls] pptMenuController is null");
            }
        }

        /// <summary>
        /// Stops HLS playback, hides the volume widget and destroys the viewer. Then it clears
        /// mirroring (null texture, RTSP off), broadcasts that playback stopped, and tells the
        /// state handler the screen menu closed.
        /// </summary>
        void OnUnsharePptHls(UnsharePptHlsEvent inEvent)
        {
            Debug.Log("[HotSpotDevice::OnUnsharePptHls]");
            if (null != pptMenuController)
            {
                pptMenuController.StopPptHls();
                OnViewerWithVolumeDestroyed();
                // The field is not cleared here. Later null checks rely on Unity's overloaded null
                // comparison reporting the object as null once its destruction has completed.
                Destroy(pptMenuController.gameObject);

                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(null, false));
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(false));

                bigScreenStateHandler.OnBigScreenMenuClosed();
            }
            else
            {
                Debug.LogError("[HotSpotDevice::OnUnsharePptHls] pptMenuController is null");
            }
        }

        /// <summary>
        /// Local share of a PPT file by name and page index; presenter and viewer handling match
        /// OnSharePptRtsp.
        /// </summary>
        void OnSharePptFile(SharePptFileEvent inData)
        {
            screenControlMenuController.SetPresenterId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            if (null == pptMenuController)
            {
                CreatePptViewer();
            }

            pptMenuController.ShowPpt(inData.filename, inData.pageIndex);

            CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
        }

        /// <summary>
        /// The sender id is this user's own id. It is passed both as the presenter and to the
        /// picture viewer.
        /// </summary>
        void OnSharePicFile(SharePictureFileEvent inEvent)
        {
            string senderId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            screenControlMenuController.SetPresenterId(senderId);
            if (null == picMenuController)
            {
                CreatePicViewer();
            }
            picMenuController.ShowPic(inEvent.filename, inEvent.underFolder, inEvent.blobInfoData, senderId);

            CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
        }

        /// <summary>
        /// Ensures a movie viewer exists and announces playback only if creation succeeded.
        /// </summary>
        void OnShareMovieFile(ShareMovieFileEvent inData)
        {
            string senderId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            screenControlMenuController.SetPresenterId(senderId);
            if (null == movieMenuController)
            {
                CreateMovieViewer();
            }

            if (null != movieMenuController)
            {
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else
            {
                Debug.LogError("Unable to find movieMenuController");
            }
        }

        /// <summary>
        /// The event's moveX, moveY and scale are only logged here. The view position and zoom come
        /// from the ScaledViewer's current camera status, so a local share keeps the current pan
        /// and zoom.
        /// </summary>
        void OnSharePdfFile(SharePdfFileEvent inEvent)
        {
            Debug.Log("[HotSpotDevice::OnSharePdfFile] filename : " + inEvent.filename
               + ", index : " + inEvent.pageIndex.ToString()
                + ", moveX : " + inEvent.moveX.ToString()
                  + ", moveY : " + inEvent.moveY.ToString()
                  + ", scale : " + inEvent.scale.ToString());

            ScaledViewer.CamStatus camStatus = ScaledViewer.instance.GetCameraStatus();

            Debug.Log("[HotSpotDevice::OnSharePdfFile] Current CamStatus : " + camStatus.ToString());

            string senderId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            screenControlMenuController.SetPresenterId(senderId);
            if (null == pdfMenuController)
            {
                CreatePdfViewer();
            }

            // A supplied texture is shown directly. Otherwise the page is loaded from the file
            // name, folder and page index.
            if (inEvent.texture != null)
            {
                pdfMenuController.ShowPdf(inEvent.texture, camStatus.PositionX, camStatus.PositionY, camStatus.Scale);
            }
            else
            {
                pdfMenuController.ShowPdf(inEvent.filename, inEvent.underFolder, inEvent.pageIndex, camStatus.PositionX, camStatus.PositionY, camStatus.Scale);
            }

            CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
        }

        /// <summary>
        /// Same close sequence as OnUnsharePptHls, but with the PDF viewer stopped instead of PPT
        /// HLS and without touching the volume widget.
        /// </summary>
        void OnUnsharePdfFile(UnsharePdfFileEvent inEvent)
        {
            Debug.Log("[HotSpotDevice::OnUnsharePdfFile]");
            if (null != pdfMenuController)
            {
                pdfMenuController.StopPdf();
                Destroy(pdfMenuController.gameObject);

                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(null, false));
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(false));

                bigScreenStateHandler.OnBigScreenMenuClosed();
            }
            else
            {
                Debug.LogError("[HotSpotDevice::OnUnsharePdfFile] pdfMenuController is null");
            }
        }

        /// <summary>
        /// Applies a remote pan or zoom to the shared ScaledViewer, then refreshes its minimaps so
        /// they match the new camera status.
        /// </summary>
        void OnScaledViewerChange(VRMeetingMultiplayerScaledViewerChangeEvent inEvent)
        {
            Debug.Log("[HotSpotDevice][OnScaledViewerChange]");

            if (ScaledViewer.instance != null)
            {
                ScaledViewer.instance.SetCameraStatus(new ScaledViewer.CamStatus(inEvent.MoveX, inEvent.MoveY, inEvent.Scale));
                ScaledViewer.instance.UpdateMinMaps();
            }
            else
            {
                Debug.LogError("[HotSpotDevice][OnScaledViewerChange] ScaledViewer is null");
            }
        }

        /// <summary>
        /// A sender id that differs from this user's means another participant took over the
        /// screen. The overwrite notice and OnOtherShare run only in that case. If the sender is
        /// this user, the image is still shown, because the same path is followed either way.
        /// </summary>
        void OnBeingRequestedToPlayPpt(VRMeetingMultiplayerPlayPptSlideImageEvent theEvent)
        {
            Debug.Log("OnBeingRequestedToPlayPpt " + theEvent.pageIndex.ToString());
            if (!string.Equals(theEvent.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                Debug.LogWarning(theEvent.senderPlayerId + " is overwritten your ppt sharing");
                CommonComponent.EventBus.TriggerEvent(new FileShareOverwrittenEvent(FileType.PowerPoint));
                bigScreenStateHandler.OnOtherShare();
            }
            screenControlMenuController.SetPresenterId(theEvent.senderPlayerId);

            if (null == pptMenuController)
            {
                CreatePptViewer();
            }

            pptMenuController.ShowPpt(theEvent.fileId, theEvent.pageIndex);

            CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
        }

        /// <summary>
        /// A viewer is created before the URL is checked, so an empty URL still leaves an empty PPT
        /// viewer in place, and no playing event is sent.
        /// </summary>
        void OnBeingRequestedToPlayPptRtsp(VRMeetingMultiplayerPlayPptSlideRtspEvent inEventData)
        {
            if (!string.Equals(inEventData.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                Debug.LogWarning(inEventData.senderPlayerId + " is overwritten your ppt sharing");
                CommonComponent.EventBus.TriggerEvent(new FileShareOverwrittenEvent(FileType.PowerPoint));
                bigScreenStateHandler.OnOtherShare();
            }

            screenControlMenuController.SetPresenterId(inEventData.senderPlayerId);
            if (null == pptMenuController)
            {
                CreatePptViewer();
            }

            if (!string.IsNullOrEmpty(inEventData.rtspUrl))
            {
                pptMenuController.ShowPptRtspUrlDirect(inEventData.rtspUrl);
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else
            {
                Debug.LogError("[OnBeingRequestedToPlayPptRtsp] RTSP URL is null or empty");
            }
        }

        /// <summary>
        /// Records the new presenter but creates no viewer. Instead, it asks the multiplayer
        /// manager for the current HLS presentation state.
        /// </summary>
        void OnBeingRequestedToPlayPptHls(VRMeetingMultiplayerPlayPptSlideHlsEvent inEventData)
        {
            Debug.Log("[HotSpotDevice::OnBeingRequestedToPlayPptHls]");
            // Share overwritten
            if (!string.Equals(inEventData.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                Debug.LogWarning(inEventData.senderPlayerId + " is overwritten your ppt sharing");
                CommonComponent.EventBus.TriggerEvent(new FileShareOverwrittenEvent(FileType.PowerPoint));
                bigScreenStateHandler.OnOtherShare();
            }

            screenControlMenuController.SetPresenterId(inEventData.senderPlayerId);
            // client can't play HLS directly, need query  event
            VRMeetingMultiplayerManager.instance.GetCurrentPresentationStateHls();
        }

        /// <summary>
        /// Page changes over RTSP arrive as a new stream URL, so this runs the same steps as
        /// OnBeingRequestedToPlayPptRtsp.
        /// </summary>
        void OnBeingRequestedToChangePptPageRtsp(VRMeetingMultiplayerChangePptSlideRtspEvent inEventData)
        {
            Debug.Log("[HotSpotDevice::OnBeingRequestedToChangePptPageRtsp]");
            // Share overwritten
            if (!string.Equals(inEventData.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                Debug.LogWarning(inEventData.senderPlayerId + " is overwritten your ppt sharing");
                CommonComponent.EventBus.TriggerEvent(new FileShareOverwrittenEvent(FileType.PowerPoint));
                bigScreenStateHandler.OnOtherShare();
            }

            screenControlMenuController.SetPresenterId(inEventData.senderPlayerId);
            if (null == pptMenuController)
            {
                CreatePptViewer();
            }

            if (!string.IsNullOrEmpty(inEventData.rtspUrl))
            {
                pptMenuController.ShowPptRtspUrlDirect(inEventData.rtspUrl);
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else
            {
                Debug.LogError("[HotSpotDevice::OnBeingRequestedToChangePptPageRtsp] RTSP URL is null or empty");
            }
        }

        void OnBeingRequestedToChangePptPageHls(VRMeetingMultiplayerChangePptSlideHlsEvent inEventData)
        {
            // Don't handle it because client can't play data directly
        }

        /// <summary>
        /// Builds the picture's blob info from two parallel arrays: slot i pairs areaKeys[i] with
        /// urls[i]. Example: two area keys give a two-entry blobServiceURL array. urls must be at
        /// least as long as areaKeys, or indexing throws. With no area keys, blobServiceURL is null
        /// and the picture is still passed to ShowPic.
        /// </summary>
        void OnBeingRequestedToPlayPic(VRMeetingMultiplayerPlayPicFileEvent inData)
        {
            FileOpUiEvents.FileBlobInfoData blobInfoData = new FileOpUiEvents.FileBlobInfoData();
            blobInfoData.filename = inData.fileId;
            if (inData.areaKeys != null)
            {
                blobInfoData.blobServiceURL = new FileOpUiEvents.BlobInfo[inData.areaKeys.Length];
                Debug.Log("[HotSpotDevice][OnBeingRequestedToPlayPic] Number of area key :" + blobInfoData.blobServiceURL.Length.ToString());
                for (int i = 0; i < blobInfoData.blobServiceURL.Length; ++i)
                {
                    if (blobInfoData.blobServiceURL[i] == null)
                    {
                        blobInfoData.blobServiceURL[i] = new FileOpUiEvents.BlobInfo();
                        blobInfoData.blobServiceURL[i].location = inData.areaKeys[i];
                        blobInfoData.blobServiceURL[i].url = inData.urls[i];
                    }
                    else
                    {
                        blobInfoData.blobServiceURL[i].location = inData.areaKeys[i];
                        blobInfoData.blobServiceURL[i].url = inData.urls[i];
                    }
                }
            }
            else
            {
                blobInfoData.blobServiceURL = null;
                Debug.LogError("[HotSpotDevice][OnBeingRequestedToPlayPic] No area keys");
            }


            Debug.Log("OnBeingRequestedToPlayPic " + inData.fileId);
            // The blob info is built before the overwrite check, so it is ready even when another
            // participant took over.
            if (!string.Equals(inData.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                Debug.LogWarning(inData.senderPlayerId + " is overwritten your picture sharing");
                CommonComponent.EventBus.TriggerEvent(new FileShareOverwrittenEvent(FileType.Picture));
                bigScreenStateHandler.OnOtherShare();
            }
            screenControlMenuController.SetPresenterId(inData.senderPlayerId);

            if (null == picMenuController)
            {
                CreatePicViewer();
            }
            picMenuController.ShowPic(inData.fileId, inData.underFolder, blobInfoData, inData.senderPlayerId);
            CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
        }

        /// <summary>
        /// Closes regardless of who sent the request. With no PPT viewer, the event is ignored and
        /// no stop is broadcast.
        /// </summary>
        void OnBeingRequestedToClosePpt(VRMeetingMultiplayerClosePptEvent theEvent)
        {
            Debug.Log("OnBeingRequestedToClosePpt from " + theEvent.senderPlayerId);
            if (null != pptMenuController)
            {
                OnViewerWithVolumeDestroyed();
                Destroy(pptMenuController.gameObject);

                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(null, false));
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(false));

                bigScreenStateHandler.OnBigScreenMenuClosed();
            }

        }

        /// <summary>
        /// Same close sequence for the picture viewer; the picture viewer never shows the volume
        /// widget, so it is left alone.
        /// </summary>
        void OnBeingRequestedToClosePic(VRMeetingMultiplayerClosePicEvent inData)
        {
            Debug.Log("OnBeingRequestedToClosePic from " + inData.senderPlayerId);
            if (null != picMenuController)
            {
                Destroy(picMenuController.gameObject);

                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(null, false));
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(false));

                bigScreenStateHandler.OnBigScreenMenuClosed();
            }
        }

        /// <summary>
        /// Hides the volume widget and stops the movie texture before destroying, as
        /// DestroyMovieViewer does. Then it broadcasts the stop and notifies the state handler.
        /// </summary>
        void OnBeingRequestedToCloseMovie(VRMeetingMultiplayerCloseMovEvent theEvent)
        {
            Debug.Log("OnBeingRequestedToCloseMovie from " + theEvent.senderPlayerId);

            if (null != movieMenuController)
            {
                OnViewerWithVolumeDestroyed();
                movieMenuController.StopMovieTexture();
                Destroy(movieMenuController.gameObject);

                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(null, false));
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(false));

                bigScreenStateHandler.OnBigScreenMenuClosed();
            }
        }

        /// <summary>
        /// Unlike the PPT RTSP path, the URL is not checked here; fileId, folder and URL go
        /// straight to the movie viewer.
        /// </summary>
        void OnBeingRequestedToPlayMovieFileRtsp(VRMeetingMultiplayerPlayMovieFileEvent inEventData)
        {
            if (!string.Equals(inEventData.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                Debug.LogWarning(inEventData.senderPlayerId + " is overwritten your movie sharing");
                CommonComponent.EventBus.TriggerEvent(new FileShareOverwrittenEvent(FileType.Movie));
                bigScreenStateHandler.OnOtherShare();
            }

            screenControlMenuController.SetPresenterId(inEventData.senderPlayerId);
            if (null == movieMenuController)
            {
                CreateMovieViewer();
            }

            if (null != movieMenuController)
            {
                movieMenuController.ShowMovieRtsp(inEventData.fileId, inEventData.underFolder, inEventData.rtspUrl);
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else
            {
                Debug.LogError("movieMenuController is null!");
            }
        }

        /// <summary>
        /// pauseForMonitor is forwarded unchanged to ShowMovieHls along with both the HLS file path
        /// and the URL.
        /// </summary>
        void OnBeingRequestedToPlayMovieFileHls(VRMeetingMultiplayerPlayMovieFileHlsEvent inEventData)
        {
            Debug.Log("OnBeingRequestedToPlayMovieFileHls, data : " + inEventData.filename + "  folder : " + inEventData.underFolder);
            // Share overwritten
            if (!string.Equals(inEventData.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                Debug.LogWarning(inEventData.senderPlayerId + " is overwritten your movie sharing");
                CommonComponent.EventBus.TriggerEvent(new FileShareOverwrittenEvent(FileType.Movie));
                bigScreenStateHandler.OnOtherShare();
            }

            screenControlMenuController.SetPresenterId(inEventData.senderPlayerId);
            if (null == movieMenuController)
            {
                CreateMovieViewer();
            }

            if (null != movieMenuController)
            {
                movieMenuController.ShowMovieHls(inEventData.filename, inEventData.underFolder, inEventData.hlsFilePath, inEventData.hlsUrl, inEventData.pauseForMonitor);
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else
            {
                Debug.LogError("movieMenuController is null!");
            }
        }

        /// <summary>
        /// Replays only on an existing movie viewer; it never creates one.
        /// </summary>
        void OnBeingRequestedToReplayMovieFileHls(VRMeetingMultiplayerReplayMovieFileHlsEvent inEventData)
        {
            Debug.Log("OnBeingRequestedToReplayMovieFileHls -- do replay");
            if (null != movieMenuController)
            {
                movieMenuController.ReplayMovieHls();
            }
            else
            {
                Debug.LogError("OnBeingRequestedToReplayMovieFileHls -- movieMenuController is null!");
            }
        }

        /// <summary>
        /// SetPresenterId runs first, so both IsPresenterMe checks below see the sender. If this
        /// user is the presenter and a PDF viewer already exists, the event changes nothing.
        /// Otherwise, another presenter triggers OnOtherShare, a viewer is created if needed, and
        /// the page is shown with the sender's pan and zoom.
        /// </summary>
        void OnBeingRequestedToPlayPdf(VRMeetingMultiplayerSharePdfEvent inData)
        {
            Debug.Log("[HotSpotDevice::OnBeingRequestedToPlayPdf] Filename : " + inData.Filename
               + ", under folder : " + inData.UnderFolder
                + ", index : " + inData.PageIndex.ToString()
                + ", move X : " + inData.MoveX.ToString()
                + ", move Y : " + inData.MoveY.ToString()
                + ", scale : " + inData.Scale.ToString()
                + ", blobUrl : " + inData.BlobUrl);

            screenControlMenuController.SetPresenterId(inData.senderPlayerId);

            if (screenControlMenuController.IsPresenterMe() && null != pdfMenuController)
            {
                return;
            }

            if (!screenControlMenuController.IsPresenterMe())
            {
                bigScreenStateHandler.OnOtherShare();
            }

            if (null == pdfMenuController)
            {
                CreatePdfViewer();
            }

            if (null != pdfMenuController)
            {
                pdfMenuController.ShowPdf(inData.Filename, inData.UnderFolder, inData.PageIndex,
                    inData.MoveX, inData.MoveY, inData.Scale, null, inData.BlobUrl);

                // Mirroring gets the ScaledViewer output rather than the viewer's own texture, so
                // mirrored copies include the current pan and zoom.
                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(ScaledViewer.instance.GetOutputTexture(),
                    pdfMenuController.GetRTSPMode()));

                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else
            {
                Debug.LogError("pdfMenuController is null!");
            }
        }

        /// <summary>
        /// Closes the PDF viewer on a remote unshare. With no viewer, it only logs and returns, so
        /// no stop event is sent.
        /// </summary>
        void OnBeingRequestedToUnSharePdf(VRMeetingMultiplayerUnSharePdfEvent inData)
        {
            Debug.Log("[HotSpotDevice::OnBeingRequestedToUnSharePdf]");
            if (null == pdfMenuController)
            {
                Debug.Log("[HotSpotDevice::OnBeingRequestedToUnSharePdf] There is no pdf Menu on Big Screen.");
                return;
            }

            Destroy(pdfMenuController.gameObject);

            CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(null, false));
            CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(false));

            bigScreenStateHandler.OnBigScreenMenuClosed();
        }

        /// <summary>
        /// Checks the viewers in fixed priority order (PPT, picture, movie, PDF) and returns the
        /// first one's texture. With none present, it sends the same cleared-mirroring and stopped
        /// pair as the close handlers.
        /// </summary>
        void OnDuplicateHotSpotImg(DuplicateHotSpotImgEvent inEvent)
        {
            if (null != pptMenuController)
            {
                CommonComponent.EventBus.TriggerEvent(new ReturnHotSpotImgEvent(pptMenuController.GetTexture()));
            }
            else if (null != picMenuController)
            {
                CommonComponent.EventBus.TriggerEvent(new ReturnHotSpotImgEvent(picMenuController.GetTexture()));
            }
            else if (null != movieMenuController)
            {
                CommonComponent.EventBus.TriggerEvent(new ReturnHotSpotImgEvent(movieMenuController.GetTexture()));
            }
            else if (null != pdfMenuController)
            {
                CommonComponent.EventBus.TriggerEvent(new ReturnHotSpotImgEvent(pdfMenuController.GetTexture()));
            }
            else
            {
                Debug.LogError("[HotSpotDevice::OnDuplicateHotSpotImg] Menu controllers are null");
                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(null, false));
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(false));
            }
        }

        /// <summary>
        /// Answers a mirroring query with the active viewer's texture and RTSP mode, in the same
        /// priority order as OnDuplicateHotSpotImg. For PDF it sends the ScaledViewer output
        /// instead of the controller texture. With no viewer, it sends a null texture and a stopped
        /// state.
        /// </summary>
        void OnQueryHotSpotTexture(QueryHotSpotTextureEvent theEvent)
        {
            if (null != pptMenuController)
            {
                Debug.Log("OnQueryHotSpotTexture from PPT " + pptMenuController);
                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(pptMenuController.GetTexture(),
                    pptMenuController.GetRTSPMode()));

                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else if (null != picMenuController)
            {
                Debug.Log("OnQueryHotSpotTexture from Picture " + picMenuController);
                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(picMenuController.GetTexture(),
                    picMenuController.GetRTSPMode()));

                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else if (null != movieMenuController)
            {
                Debug.Log("OnQueryHotSpotTexture from Movie " + movieMenuController);
                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(movieMenuController.GetTexture(),
                    movieMenuController.GetRTSPMode()));

                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else if (null != pdfMenuController)
            {
                Debug.Log("OnQueryHotSpotTexture from Pdf " + pdfMenuController);
                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(ScaledViewer.instance.GetOutputTexture(),
                    pdfMenuController.GetRTSPMode()));

                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(true));
            }
            else
            {
                Debug.Log("OnQueryHotSpotTexture null");
                CommonComponent.EventBus.TriggerEvent(new UpdateMirroringEvent(null, false));
                CommonComponent.EventBus.TriggerEvent(new HotSpotPlayStopEvent(false));
            }
        }

        /// <summary>
        /// Width of the PPT, picture or movie viewer texture, in that order. Returns 0 when none of
        /// those three exists.
        /// </summary>
        public int GetScreenTextureWidth()
        {
            if (null != pptMenuController)
            {
                return pptMenuController.GetScreenTextureWidth();
            }
            else if (null != picMenuController)
            {
                return picMenuController.GetScreenTextureWidth();
            }
            else if (null != movieMenuController)
            {
                return movieMenuController.GetScreenTextureWidth();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses the same order and 0 fallback as GetScreenTextureWidth, so both sizes come from the
        /// same viewer.
        /// </summary>
        public int GetScreenTextureHeight()
        {
            if (null != pptMenuController)
            {
                return pptMenuController.GetScreenTextureHeight();
            }
            else if (null != picMenuController)
            {
                return picMenuController.GetScreenTextureHeight();
            }
            else if (null != movieMenuController)
            {
                return movieMenuController.GetScreenTextureHeight();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Coordinates are checked against the current texture size before sampling. Example: at
        /// 1920×1080, (1919, 1079) is read from the viewer, while (1920, 0) returns black. With no
        /// viewer, width and height are 0, so every coordinate fails the check and returns black.
        /// </summary>
        public Color GetScreenPixelColor(int x, int y)
        {
            int width = GetScreenTextureWidth();
            int height = GetScreenTextureHeight();
            if (x < 0 || x >= width || y < 0 || y >= height)
            {
                return Color.black;
            }

            if (null != pptMenuController)
            {
                return pptMenuController.GetScreenPixelColor(x, y);
            }
            else if (null != picMenuController)
            {
                return picMenuController.GetScreenPixelColor(x, y);
            }
            else if (null != movieMenuController)
            {
                return movieMenuController.GetScreenPixelColor(x, y);
            }
            else
            {
                return Color.black;
            }
        }
    }

}
