/*
 * Drives the status bar of a PDF content window, routing page, zoom, fit, publish, unpublish,
 * close, presentation and mirror clicks to the parent PDF menu controller, which is
 * parentUiStackObj cast to PDSContentWindowPdfMenuController. After an action it tells other
 * players through the multiplayer manager and raises EventBus events, usually ending with a
 * ClickEvent. Publish and unpublish raise the menu's blocker before the asynchronous call and
 * lower it in the callbacks, and page turns are ignored while it is up.
 * UpdateContentWindowDataToServer keeps the caller's callbacks in fields until the web request
 * answers, then runs and clears them. The PDF controller and PDF-specific view are resolved by
 * cast in Awake or lazily on first use.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Telemetry;
using VRMeeting.UI;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.PDS.UI
{
    public class PDSStatusBarForPdfWindowController : PDSStatusBarBaseController
    {
        /// <summary>
        /// Null when the parent is not a PDF menu; most handlers then do nothing but raise the
        /// click event, and several retry the cast first.
        /// </summary>
        private PDSContentWindowPdfMenuController pdfMenuController = null;

        /// <summary>
        /// Held from UpdateContentWindowDataToServer until the web response; a second call before
        /// the answer replaces it, and it is cleared after running once.
        /// </summary>
        private CallbackDefs.VoidDelegate updateContentWindowCb = null;
        
        /// <summary>
        /// Error counterpart of updateContentWindowCb, cleared after running once.
        /// </summary>
        private CallbackDefs.StringDelegate updateContentWindowErrCb = null;

        /// <summary>
        /// Cast lazily from the base statusBarView the first time a zoom or presentation-button
        /// method needs calls that only the PDF view has.
        /// </summary>
        private PDSStatusBarForPdfWindowView statusBarViewForPdf = null;

        protected override void Awake()
        {
            base.Awake();

            // Runs after base.Awake; a failed cast is only logged here.
            pdfMenuController =  parentUiStackObj as PDSContentWindowPdfMenuController;

            if (null == pdfMenuController)
            {
                Debug.LogError("[PDSStatusBarForPdfWindowController][Awake] Unable to get pdfMenuController");
            }
        }

        public void OnNextPageBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnNextPageBtnClick]");

            if (null != pdfMenuController)
            {
                // Returns before the ClickEvent is raised, so a click made while the blocker is up
                // leaves no trace at all.
                if (pdfMenuController.MenuView.IsBlockerShowing())
                {
                    return;
                }

                // The page message is sent only after the page has changed and only for a
                // published window, followed by the inner image move and zoom state for the new
                // page.
                pdfMenuController.ShowNextPage(
                    ()=>{
                        if(pdfMenuController.IsPublished)
                        {
                            VRMeetingMultiplayerManager.instance.SendPdfContentWindowChangePageMessage(pdfMenuController.MyPublishedContentWindowData.guid,pdfMenuController.CurrentPage);
                            pdfMenuController.SendInnerImageMoveZoomInfoToOthers();
                        }
                    }
                    );
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnPreviousPageBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnPreviousPageBtnClick]");

            if (null != pdfMenuController)
            {
                if (pdfMenuController.MenuView.IsBlockerShowing())
                {
                    return;
                }

                // Same flow as OnNextPageBtnClick, moving one page back.
                pdfMenuController.ShowPreviousPage(
                    ()=>{
                        if(pdfMenuController.IsPublished)
                        {
                            VRMeetingMultiplayerManager.instance.SendPdfContentWindowChangePageMessage(pdfMenuController.MyPublishedContentWindowData.guid,pdfMenuController.CurrentPage);
                            pdfMenuController.SendInnerImageMoveZoomInfoToOthers();
                        }
                    }
                    );
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public override void OnPublishBtnClick() 
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnPublishBtnClick]");

            if (null != pdfMenuController)
            {
                // Blocker goes up before the request and is lowered in both callbacks, which also
                // blocks page turns meanwhile.
                pdfMenuController.MenuView.SetBlockerActive(true, true);

                pdfMenuController.PublishWindow(() =>
                {
                    pdfMenuController.MenuView.SetBlockerActive(false, true);

                    // After publishing, the lock button is shown and enabled and the unlock button
                    // hidden; the lock button may be disabled again below if casting.
                    statusBarView.SetLockTransformBtnEnable(true);
                    statusBarView.ShowLockTransformBtn(true);
                    statusBarView.ShowUnlockTransformBtn(false);

                    Debug.Log("[PDSStatusBarForPdfWindowController][OnPublishBtnClick] Tell others I published window, guid : " + parentUiStackObj.MyPublishedContentWindowData.guid);

                    VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid);

                    if (parentUiStackObj.MyPublishedContentWindowData != null)
                    {
                        EventBus.TriggerEvent(new PDSPublishSelfWindowEvent(parentUiStackObj.MyPublishedContentWindowData.guid));
                    }

                    EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(parentUiStackObj.gameObject.GetInstanceID()));

                    // A window already cast to a big screen switches the bar to cast mode, and the
                    // lock button enabled above is disabled again.
                    var indice = pdfMenuController.GetCastingToBigScreenIndice();
                    Debug.Log("[PDSStatusBarForPdfWindowController][OnPublishBtnClick] GetCastingToBigScreenIndice count : " + indice.Count);
                    if (indice.Count > 0)
                    {
                        SetToCastToBigScreenMode();

                        statusBarView.SetLockTransformBtnEnable(false);
                    }

                    parentUiStackObj.SetLaserPenColliderActive(true);

                    //Container space
                    if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                    {
                        // Only the current room owner in a container space marks its own published
                        // window as published by the room creator.
                        Debug.Log("[PDSStatusBarForPdfWindowController][OnPublishBtnClick] It's container space");

                        if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsSelfCurrentRoomOwner())
                        {
                            Debug.Log("[PDSStatusBarForPdfWindowController][OnPublishBtnClick] User is container space owner");

                            EventBus.TriggerEvent(new PDSMakeSelfPublishWindowIsRoomCreatorEvent(true));
                        }
                    }

                    // Telemetry target is BigScreen when the window is cast to any big screen,
                    // otherwise PublicPanel; both record a PDF file share with the window guid.
                    if (pdfMenuController.IsCastingToAnyBigScreen())
                    {
                        //Telemetry shareContent, content cast to big screen
                        EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(
                            TelemetryContentCategory.File, Events.UI.FileType.Pdf, 
                            TelemetrySharingTarget.BigScreen, pdfMenuController.MyPublishedContentWindowData.guid));
                    }
                    else
                    {
                        //Telemetry shareFile, 3d UI
                        EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(
                            TelemetryContentCategory.File, Events.UI.FileType.Pdf, 
                            TelemetrySharingTarget.PublicPanel, pdfMenuController.MyPublishedContentWindowData.guid));
                    }
                }, (inErr) =>
                {
                    Debug.LogError("[PDSStatusBarForPdfWindowController][OnPublishBtnClick] Error : " + inErr);

                    pdfMenuController.MenuView.SetBlockerActive(false, true);

                    // On failure, the cast indices are scanned and only the first one still
                    // casting is force-uncast, because the loop breaks on the first hit; with no
                    // casting index nothing more happens.
                    bool isCasting = false;
                    int index = -1;
                    var indice = pdfMenuController.GetCastingToBigScreenIndice();
                    for (int i = 0; i < indice.Count; i++)
                    {
                        if (pdfMenuController.IsCastingToBigScreen(indice[i]))
                        {
                            isCasting = true;
                            index = indice[i];
                            Debug.Log("[PDSStatusBarForPdfWindowController][OnPublishBtnClick] Was casting as big screen, index : " + index);
                            break;
                        }
                    }

                    if (isCasting)
                    {
                        Debug.Log("[PDSStatusBarForPdfWindowController][OnPublishBtnClick] Try to uncast big screen, index : " + index);

                        StatusBarView.CastToScreenSubMenu.ForceClickUnCastToScreenBtnAndNoMoveBack(index, true);
                    }
                });
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public override void OnUnPublishBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnUnPublishBtnClick]");

            // Retries the cast so unpublish still works if Awake could not resolve the controller.
            if (pdfMenuController == null)
            {
                pdfMenuController =  parentUiStackObj as PDSContentWindowPdfMenuController;
            }
            if (pdfMenuController == null)
            {
                Debug.LogError("[PDSStatusBarForPdfWindowController][OnUnPublishBtnClick] pdfMenuController is null");
                return;
            }

            // The laser pen collider is turned off before the limit check and turned back on if
            // unpublishing is refused because the private PDF count is over its limit.
            parentUiStackObj.SetLaserPenColliderActive(false);

            if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePdfNumberLimit())
            {
                Debug.Log("[PDSStatusBarForPdfWindowController][OnUnPublishBtnClick] Private pdf is over limit, unable to unpublish this pdf window");

                parentUiStackObj.SetLaserPenColliderActive(true);
            }
            else
            {
                pdfMenuController.MenuView.SetBlockerActive(true, true);

                // On success the transform controls return to their private state, with the
                // transform bar button enabled only in non-VR mode; the error callback only lowers
                // the blocker.
                pdfMenuController.UnPublishWindow(() =>
                {
                    pdfMenuController.MenuView.SetBlockerActive(false, true);

                    statusBarView.ShowLockTransformBtn(false);
                    statusBarView.ShowUnlockTransformBtn(false);
                    SetEnableDrag(true);
                    statusBarView.SetOpenScaleMenuBtnEnable(true);
                    
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        statusBarView.SetOpenTransformBarBtnEnable(true);
                    }

                    Debug.Log("[PDSStatusBarForPdfWindowController][OnUnPublishBtnClick] Tell others I unpublished window, guid : " + parentUiStackObj.MyPublishedContentWindowData.guid);

                    // Peers are told to delete the window with a millisecond timestamp; the guid
                    // is read here and in the event below before the published data is cleared.
                    VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid, GetTimeStampInMiliSec());

                    if (parentUiStackObj.MyPublishedContentWindowData != null)
                    {
                        EventBus.TriggerEvent(new PDSUnPublishSelfWindowEvent(parentUiStackObj.MyPublishedContentWindowData.guid));
                    }

                    // Clearing the published data must come after every read of its guid above.
                    parentUiStackObj.SetupPublishedContentWindowData(null);

                    EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(parentUiStackObj.gameObject.GetInstanceID()));
                }, () =>
                {
                    Debug.LogError("[PDSStatusBarForPdfWindowController][OnUnPublishBtnClick] Error");

                    pdfMenuController.MenuView.SetBlockerActive(false, true);
                });
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        /// <summary>
        /// Returns early without calling either callback when the parent or the PDF controller is
        /// missing; base runs after the parent check but before the lazy cast.
        /// </summary>
        override protected void UpdateContentWindowDataToServer(CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            if (null == parentUiStackObj)
            {
                Debug.LogError("[PDSStatusBarForPdfWindowController][UpdateContentWindowDataToServer] parentUiStackObj is null");
                return;
            }

            base.UpdateContentWindowDataToServer(inCb, inErrCb);

            updateContentWindowCb = inCb;
            updateContentWindowErrCb = inErrCb;

            if (null == pdfMenuController)
            {
                pdfMenuController = parentUiStackObj as PDSContentWindowPdfMenuController;
            }

            if (null == pdfMenuController)
            {
                Debug.LogError("[PDSStatusBarForPdfWindowController][UpdateContentWindowDataToServer] pdfMenuController is null");
                return;
            }
            // The current transform is recorded into the published data before it is chosen as the
            // request body.
            pdfMenuController.RecordTransformAndUpdateToPublishedContentWindowData();

            UpdatePublishedContentWindowInputData updateData = null;
            if (pdfMenuController.MyPublishedContentWindowData != null)
            {
                updateData = pdfMenuController.MyPublishedContentWindowData;
            }
            // Falls back to the model's content window data when the window has no published data.
            if (updateData == null)
            {
                updateData = new UpdatePublishedContentWindowInputData();
                updateData = pdfMenuController.ContentWindowModel.ContentWindowData;
            }
            Debug.Log("[PDSStatusBarForPdfWindowController][UpdateContentWindowDataToServer] Try to update guid : " + updateData.guid);
            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.UpdateContentWindowDataRequest(updateData, OnUpdateContentWindowDataRequestComplete, OnUpdateContentWindowDataRequestFailed, false);
        }

        private void OnUpdateContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnUpdateContentWindowDataRequestComplete][Enter]");

            // The success callback below runs even when parsing fails, so the caller sees the
            // update as complete.
            PublishedContentWindowData result = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
            if (result != null)
            {
                // Replaces the parent's published data with the server's copy.
                parentUiStackObj.SetupPublishedContentWindowData(result);

                //Container space
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token) &&
                    ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsSelfCurrentRoomOwner())
                {
                    Debug.Log("[PDSStatusBarForPdfWindowController][OnUpdateContentWindowDataRequestComplete] It's container space, and self is space owner");

                    // As container-space owner, only windows whose ownerId equals the local user's
                    // profile id are flagged as published by the room creator.
                    if (result.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        Debug.Log("[PDSStatusBarForPdfWindowController][OnUpdateContentWindowDataRequestComplete] Window is owned by self, make this window's isPublishedByRoomCreator to true");

                        EventBus.TriggerEvent(new PDSMakeWindowIsRoomCreatorEvent(result.guid, true));
                    }
                }
            }
            else
            {
                Debug.LogError("[PDSStatusBarForPdfWindowController][OnUpdateContentWindowDataRequestComplete] parse data error, raw str : " + inStr);
            }

            if (updateContentWindowCb != null)
            {
                updateContentWindowCb();
                updateContentWindowCb = null;
            }

            Debug.Log("[PDSStatusBarForPdfWindowController][OnUpdateContentWindowDataRequestComplete][Leave]");
        }

        private void OnUpdateContentWindowDataRequestFailed(string inErr)
        {
            // Only the error callback is run and cleared here.
            Debug.LogError("[PDSStatusBarForPdfWindowController][OnUpdateContentWindowDataRequestFailed] Err : " + inErr);

            if (updateContentWindowErrCb != null)
            {
                updateContentWindowErrCb(inErr);
                updateContentWindowErrCb = null;
            }
        }

        override public void OnCloseBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnCloseBtnClick]");

            // Base close runs first; then, if the published data lists any co-owner ids and the
            // icon exists, the co-owner is removed through the icon before the window is uncast,
            // unpublished and destroyed.
            base.OnCloseBtnClick();

            if (null != pdfMenuController)
            {
                if ((pdfMenuController.MyPublishedContentWindowData != null) &&
                    (string.IsNullOrEmpty(pdfMenuController.MyPublishedContentWindowData.coOwnerIds) == false) &&
                    (null != CoOwnerIcon))
                {
                    CoOwnerIcon.OnRemoveCoOwnerBtnClick();
                }

                pdfMenuController.UnCastBigScreenAndUnPublishThenDestroy();
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnOpenPresentationWindowBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnOpenPresentationWindowBtnClick][Enter]");

            // The parent window is passed in the event so listeners can tell which window's
            // presentation view to open.
            EventBus.TriggerEvent(new PDSOpenPresentationWindowPdfEvent(parentUiStackObj));

            Debug.Log("[PDSStatusBarForPdfWindowController][OnOpenPresentationWindowBtnClick][Leave]");
        }

        public override void OnClosePresentationWindowBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnClosePresentationWindowBtnClick][Enter]");

            // Closes the presentation window belonging to this parent; also used by
            // OnUnrequestControlBtnClick and OnDestroy.
            EventBus.TriggerEvent(new PDSCloseChildPresentationWindowEvent(parentUiStackObj));

            Debug.Log("[PDSStatusBarForPdfWindowController][OnClosePresentationWindowBtnClick][Leave]");
        }

        public void OnFitScreenBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnFitScreenBtnClick]");

            // Each zoom handler calls ForceZoomUpdateCbExecute before changing the inner content,
            // in the same order.
            pdfMenuController.ForceZoomUpdateCbExecute();

            pdfMenuController.InnerContentFitScreen();

            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnFitWidthBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnFitWidthBtnClick]");

            pdfMenuController.ForceZoomUpdateCbExecute();

            pdfMenuController.InnerContentFitWidth();

            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnZoomInBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnZoomInBtnClick]");

            // Zoom in and zoom out retry the cast; fit-screen, fit-width and reset do not.
            if (null == pdfMenuController)
            {
                pdfMenuController =  parentUiStackObj as PDSContentWindowPdfMenuController;
            }

            if (null != pdfMenuController)
            {
                pdfMenuController.ForceZoomUpdateCbExecute();

                pdfMenuController.InnerContentStepZoomIn();
            }
            else
            {
                Debug.LogError("[PDSStatusBarForPdfWindowController][OnZoomInBtnClick] pdfMenuController is null");
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnZoomOutBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnZoomOutBtnClick]");

            if (null == pdfMenuController)
            {
                pdfMenuController =  parentUiStackObj as PDSContentWindowPdfMenuController;
            }

            if (null != pdfMenuController)
            {
                pdfMenuController.ForceZoomUpdateCbExecute();

                pdfMenuController.InnerContentStepZoomOut();
            }
            else
            {
                Debug.LogError("[PDSStatusBarForPdfWindowController][OnZoomInBtnClick] pdfMenuController is null");
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnResetMoveAndZoomBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnResetMoveAndZoomBtnClick]");

            pdfMenuController.ForceZoomUpdateCbExecute();

            pdfMenuController.InnerContentResetMoveAndZoom();

            EventBus.TriggerEvent(new ClickEvent());
        }

        override public void OnOpenMirrorWindowBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnOpenMirrorWindowBtnClick]");

            // Base handling runs before the PDF-specific mirror window event.
            base.OnOpenMirrorWindowBtnClick();

            EventBus.TriggerEvent(new PDSOpenMirrorWindowForPdfEvent(parentUiStackObj));
        }

        override public void OnCloseMirrorWindowBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnCloseMirrorWindowBtnClick]");

            // Base handling runs before the event closing this parent's mirror window.
            base.OnCloseMirrorWindowBtnClick();

            EventBus.TriggerEvent(new PDSCloseChildMirrorWindowEvent(parentUiStackObj));
        }

        /// <summary>
        /// With max 3 and min 0.5: scale 3 turns zoom in off and zoom out on, scale 0.5 turns zoom
        /// out off and zoom in on, and scale 1 enables both. If max is not above min, the first
        /// branch wins. Nothing happens when the view is not the PDF view.
        /// </summary>
        public void CheckZoomInOutButtonsEnable(float inCurScale, float inMax, float inMin)
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][CheckZoomInOutButtonsEnable] inCurScale : " + inCurScale);

            if (null == statusBarViewForPdf)
            {
                statusBarViewForPdf = statusBarView as PDSStatusBarForPdfWindowView;
            }

            if (null != statusBarViewForPdf)
            {
                if (inCurScale >= inMax)
                {
                    statusBarViewForPdf.SetZoomInBtnEnable(false);
                    statusBarViewForPdf.SetZoomOutBtnEnable(true);
                }
                else if (inCurScale <= inMin)
                {
                    statusBarViewForPdf.SetZoomOutBtnEnable(false);
                    statusBarViewForPdf.SetZoomInBtnEnable(true);
                }
                else
                {
                    statusBarViewForPdf.SetZoomOutBtnEnable(true);
                    statusBarViewForPdf.SetZoomInBtnEnable(true);
                }
            }
        }

        /// <summary>
        /// Passes the scale to the PDF view for display; skipped when the view is not a PDF view.
        /// </summary>
        public void SetZoomValue(float inScale)
        {
            if (null == statusBarViewForPdf)
            {
                statusBarViewForPdf = statusBarView as PDSStatusBarForPdfWindowView;
            }

            if (null != statusBarViewForPdf)
            {
                statusBarViewForPdf.SetZoomValue(inScale);
            }
        }

        /// <summary>
        /// Resets the presentation toggle to its open state on the PDF view, if present.
        /// </summary>
        public void SwitchToOpenPresentationWindowBtn()
        {
            if (null == statusBarViewForPdf)
            {
                statusBarViewForPdf = statusBarView as PDSStatusBarForPdfWindowView;
            }

            if (null != statusBarViewForPdf)
            {
                statusBarViewForPdf.SwitchToOpenPresentationWindowBtn();
            }
        }

        override public void OnUnrequestControlBtnClick()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnUnrequestControlBtnClick]");

            // The presentation window is closed before the base drops the control request.
            OnClosePresentationWindowBtnClick();

            base.OnUnrequestControlBtnClick();
        }

        override protected void OnDestroy()
        {
            Debug.Log("[PDSStatusBarForPdfWindowController][OnDestroy][Enter]");

            base.OnDestroy();

            // Sent unconditionally after base teardown, whether or not a presentation window is
            // open.
            EventBus.TriggerEvent(new PDSCloseChildPresentationWindowEvent(parentUiStackObj));

            Debug.Log("[PDSStatusBarForPdfWindowController][OnDestroy][Leave]");
        }
    }
}
