/*
 * Drives a presentation-note panel tied to a PDF content window: it mirrors the parent's pages
 * through the parent's mirror camera and forwards page navigation to the parent and its PDF status
 * bar. SetParentUi must run first; it checks that the parent is a PDF menu controller, sizes a new
 * render texture to the parent's display texture, and copies the page number, page count and
 * title. EventBus handlers, matched by instance ID, keep the panel in step with the parent:
 * publish-data start and end show and hide a loading blocker, a page-change event resets the page
 * number and buttons, and a close-child event closes the panel.
 */
using UnityEngine;

using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.Events.PDS;

namespace VRMeeting.PDS.UI.FloatingUi
{
    public class PDSFloatingUiPresNoteForPdfController : PDSFloatingUiPresentationNoteController
    {
        [SerializeField]
        PDSFloatingUiPresNoteForPdfView menuView;

        [SerializeField]
        PDSPresNoteBarInputPageBaseController inputPageController;

        /// <summary>
        /// Typed views of parentUi, set by SetParentUi and cleared in OnDestroy.
        /// </summary>
        PDSContentWindowPdfMenuController parentPdfController;
        PDSStatusBarForPdfWindowController parentPdfStatusBar;

        Camera mirrorCamera;

        /// <summary>
        /// Page number and page count shown in the input page controller; totalPage is set only in
        /// SetParentUi, while currentPage is also reset by OnPDSContentWindowChangePageEvent.
        /// </summary>
        int currentPage;
        int totalPage;

        public override void OnEnable()
        {
            base.OnEnable();
            CommonComponent.EventBus.StartListeningEvent<PDSUpdatePublishDataStartEvent>(OnPDSUpdatePublishDataStartEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSUpdatePublishDataEndEvent>(OnPDSUpdatePublishDataEndEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSCloseChildPresentationWindowEvent>(OnPDSCloseChildPresentationWindowEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSContentWindowChangePageEvent>(OnPDSContentWindowChangePageEvent);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            CommonComponent.EventBus.StopListeningEvent<PDSUpdatePublishDataStartEvent>(OnPDSUpdatePublishDataStartEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSUpdatePublishDataEndEvent>(OnPDSUpdatePublishDataEndEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSCloseChildPresentationWindowEvent>(OnPDSCloseChildPresentationWindowEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSContentWindowChangePageEvent>(OnPDSContentWindowChangePageEvent);
        }

        public override void SetParentUi(PDSUiStackObj inUi)
        {
            Debug.Log("[PDSFloatingUiPresNoteForPdfController][SetParentUi][Enter]");

            // base stores parentUi, which the camera helpers and the event filters depend on.
            base.SetParentUi(inUi);

            if (null != parentUi)
            {
                parentPdfController = parentUi as PDSContentWindowPdfMenuController;
            }

            // A null or non-PDF parent closes the panel straight away and skips all setup below.
            if (null == parentPdfController)
            {
                Debug.LogError("[PDSFloatingUiPresNoteForPdfController][SetParentUi] No parent PDF UI, close this UI");
                Close();
                return;
            }
            else
            {
                parentPdfStatusBar = parentPdfController.StatusBar as PDSStatusBarForPdfWindowController;
            }

            Debug.Log("[PDSFloatingUiPresNoteForPdfController][SetParentUi] texture width : " + parentPdfController.GetDisplayTexture().width.ToString() + ", height : " + parentPdfController.GetDisplayTexture().height.ToString());

            Debug.Log("[PDSFloatingUiPresNoteForPdfController][SetParentUi] Try to get mirror cam");

            // Enable mirror camera and get it
            SetMirrorCamraActive(true);

            mirrorCamera = GetMirrorCamera();

            // A new texture is created here even if the camera already has one, sized to the
            // parent's display texture; for example, a 1024 by 768 page texture gives a 1024 by
            // 768 mirror texture.
            mirrorCamera.targetTexture = menuView.CreateRenderTexture(parentPdfController.GetDisplayTexture().width, parentPdfController.GetDisplayTexture().height);
            menuView.SetDisplayTexture(mirrorCamera.targetTexture);

            currentPage = parentPdfController.CurrentPage;
            totalPage = parentPdfController.TotalPage;

            inputPageController.SetPageText(currentPage);
            inputPageController.SetTotalPageText(totalPage);
            // Prev/next buttons are configured from the copied page number and count.
            menuView.SetupPrevNextBtnByPageIndex(currentPage, totalPage);

            menuView.SetTitleText(parentPdfStatusBar.StatusBarView.GetTitleText());

            Debug.Log("[PDSFloatingUiPresNoteForPdfController][SetParentUi][Leave]");
        }

        /// <summary>
        /// Runs base.Close first, then switches off the parent's mirror camera, resets the status
        /// bar's presentation button and raises PDSClosePresentationWindowPdfEvent with this
        /// controller.
        /// </summary>
        public override void Close()
        {
            Debug.Log("[PDSFloatingUiPresNoteForPdfController][Close][Enter]");

            base.Close();

            SetMirrorCamraActive(false);

            if (null != parentPdfStatusBar)
            {
                parentPdfStatusBar.SwitchToOpenPresentationWindowBtn();
            }
            else
            {
                Debug.LogError("[PDSFloatingUiPresNoteForPdfController][Close] parentPdfStatusBar is null");
            }
            
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.PDS.UI.FloatingUi.PDSClosePresentationWindowPdfEvent>(new Events.PDS.UI.FloatingUi.PDSClosePresentationWindowPdfEvent(this));

            Debug.Log("[PDSFloatingUiPresNoteForPdfController][Close][Leave]");
        }

        /// <summary>
        /// base raises the click sound event; Close then does the teardown.
        /// </summary>
        public override void OnCloseBtnClick()
        {
            Debug.Log("[PDSFloatingUiPresNoteForPdfController][OnCloseBtnClick]");
            base.OnCloseBtnClick();

            Close();
        }

        /// <summary>
        /// Page turns go to the parent's PDF status bar after the click event; currentPage is not
        /// changed here and only follows a later page-change event for the parent.
        /// </summary>
        public override void OnNextPageBtnClick()
        {
            base.OnNextPageBtnClick();

            parentPdfStatusBar.OnNextPageBtnClick();
        }

        public override void OnPreviousPageBtnClick()
        {
            base.OnPreviousPageBtnClick();

            parentPdfStatusBar.OnPreviousPageBtnClick();
        }

        /// <summary>
        /// base.ShowSpecificPage does nothing; the parent PDF controller shows the page and
        /// receives a callback that, for a published window only, sends the parent's guid and its
        /// CurrentPage to other participants and then its inner image move/zoom state.
        /// </summary>
        public override void ShowSpecificPage(int inPageIndex)
        {
            Debug.Log("[PDSFloatingUiPresNoteForPdfController][ShowSpecificPage] inPageIndex : " + inPageIndex.ToString());
            base.ShowSpecificPage(inPageIndex);

            parentPdfController.ShowSpecificPage(inPageIndex, () => {
                                                                      if (parentPdfController.IsPublished == true)
                                                                      {
                                                                          VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendPdfContentWindowChangePageMessage(parentPdfController.MyPublishedContentWindowData.guid, parentPdfController.CurrentPage);
                                                                          parentPdfController.SendInnerImageMoveZoomInfoToOthers();
                                                                      }
                                                                  });
        }

        /// <summary>
        /// Publish start and end events are filtered by the parent GameObject's instance ID, so
        /// only this parent's updates toggle the loading blocker.
        /// </summary>
        private void OnPDSUpdatePublishDataStartEvent(PDSUpdatePublishDataStartEvent inEvent)
        {
            if (null != parentPdfController && inEvent.goId == parentPdfController.gameObject.GetInstanceID())
            {
                menuView.ShowLoadingBlocker(true);
            }
        }

        private void OnPDSUpdatePublishDataEndEvent(PDSUpdatePublishDataEndEvent inEvent)
        {
            if (null != parentPdfController && inEvent.goId == parentPdfController.gameObject.GetInstanceID())
            {
                menuView.ShowLoadingBlocker(false);
            }
        }

        /// <summary>
        /// Same parent check as the mirror window's close handler, but this calls Close directly,
        /// so no click event is raised.
        /// </summary>
        private void OnPDSCloseChildPresentationWindowEvent(PDSCloseChildPresentationWindowEvent inEvent)
        {
            Debug.Log("[PDSFloatingUiPresNoteForPdfController][OnPDSCloseChildPresentationWindowEvent][Enter]");

            if (null == inEvent.parentUi)
            {
                Debug.LogError("[PDSFloatingUiPresNoteForPdfController][OnPDSCloseChildPresentationWindowEvent] parent ui is null");
                return;
            }

            if (null == parentUi)
            {
                Debug.LogError("[PDSFloatingUiPresNoteForPdfController][OnPDSCloseChildPresentationWindowEvent] self parent ui is null");
                return;
            }

            if (inEvent.parentUi.GetInstanceID() != parentUi.GetInstanceID())
            {
                Debug.LogError("[PDSFloatingUiPresNoteForPdfController][OnPDSCloseChildPresentationWindowEvent] not self parent ui");
                return;
            }

            Close();

            Debug.Log("[PDSFloatingUiPresNoteForPdfController][OnPDSCloseChildPresentationWindowEvent][Leave]");
        }

        /// <summary>
        /// Clears the typed parent references after base clears parentUi.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            mirrorCamera = null;
            parentPdfController = null;
            parentPdfStatusBar = null;
        }

        private void OnPDSContentWindowChangePageEvent(PDSContentWindowChangePageEvent inEvent)
        {
            Debug.Log("[PDSFloatingUiPresNoteForPdfController][OnPDSContentWindowChangePageEvent][Enter]");
            if (null != parentUi && null != inEvent.pdsWindowGo)
            {
                if (parentUi.gameObject.GetInstanceID() == inEvent.pdsWindowGo.GetInstanceID())
                {
                    Debug.Log("[PDSFloatingUiPresNoteForPdfController][OnPDSContentWindowChangePageEvent] set page text : " + inEvent.pageText);

                    // Page text is read as current/total; for example "3/12" gives 3. Text without
                    // a slash keeps the default 1, and an unparsable first part gives 0, because
                    // TryParse sets its output to 0 on failure. The total after the slash is not
                    // read.
                    string[] splitedData = inEvent.pageText.Split('/');

                    int tmpPageToSet = 1;
                    
                    if (splitedData != null && splitedData.Length >= 2)
                    {
                        if(false == int.TryParse(splitedData[0], out tmpPageToSet))
                        {
                            Debug.LogError("[PDSFloatingUiPresNoteForPdfController][OnPDSContentWindowChangePageEvent] current page is not a number, raw text : " + splitedData[0]);
                        }
                    }

                    // currentPage is set even when parsing failed, so in that case the buttons are
                    // configured for page 0 or 1.
                    currentPage = tmpPageToSet;
                    inputPageController.SetPageText(tmpPageToSet);
                    menuView.SetupPrevNextBtnByPageIndex(currentPage, totalPage);
                }
            }
            Debug.Log("[PDSFloatingUiPresNoteForPdfController][OnPDSContentWindowChangePageEvent][Leave]");
        }
    }
}
