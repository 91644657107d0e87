/*
 * Controls the floating presentation-note window for a PPT content window. It attaches to a parent
 * PPT menu controller, points the mirror camera at a render texture shown in the view, and copies
 * the parent's page number, page count, comments and title into the view. Navigation, reload and
 * jump-to-page actions are passed on to the parent's status bar or controller rather than handled
 * here. While enabled it listens on the EventBus for loading start and end, parent-driven close
 * and page-change events, and acts only on events whose instance IDs match its own parent.
 * SetParentUi has to run first, because the handlers rely on the parent references it sets.
 */
using System.Reflection;
using CommonComponent;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;
using UnityEngine;

namespace VRMeeting.PDS.UI.FloatingUi
{
    /// <summary>
    ///
    ///由於這個是用PPT圖檔先做轉換而不是直接用PPTX檔案
    ///有部份內容無法在這個簡報筆記窗中呈現
    ///比如ppt可以由中間某個頁面開始在新的視窗中播放
    ///由於並沒有去翻譯PPTX的內容，所以無法知道
    ///中間某個頁面開始到最後一頁的內容又要如何呈現
    ///
    /// </summary>
    public class PDSFloatingUiPresNoteForPptController : PDSFloatingUiPresentationNoteController
    {
        /// <summary>
        /// All visual changes of this window go through this view.
        /// </summary>
        [SerializeField]
        private PDSFloatingUiPresNoteForPptView menuView;

        /// <summary>
        /// 用於評論區的scroll bar
        /// </summary>
        [SerializeField]
        private IScrollBarHelper scrollBar;

        /// <summary>
        /// Shows the current page number and the total page count in the note bar.
        /// </summary>
        [SerializeField]
        private PDSPresNoteBarInputPageBaseController inputPageController;

        /// <summary>
        /// The parent cast to the PPT menu type in SetParentUi. It stays null when the parent is
        /// missing or of another type, and in that case the window closes.
        /// </summary>
        private PDSContentWindowPptMenuController parentPptController;
        private PDSStatusBarForPptWindowController parentPptStatusBar;

        /// <summary>
        /// Fetched in SetParentUi; its target texture is the view's render texture.
        /// </summary>
        private Camera mirrorCamera;
        private int currentPage = 0;
        /// <summary>
        /// Set only in SetParentUi. Page-change events update currentPage but leave this value
        /// unchanged.
        /// </summary>
        private int totalPage = 0;

        public override void OnEnable()
        {
            // Base subscriptions come first, then this class's four. OnDisable removes the same
            // four, so no handler stays registered once the window is disabled.
            base.OnEnable();
            EventBus.StartListeningEvent<PDSUpdatePublishDataStartEvent>(OnPDSUpdatePublishDataStartEvent);
            EventBus.StartListeningEvent<PDSUpdatePublishDataEndEvent>(OnPDSUpdatePublishDataEndEvent);
            EventBus.StartListeningEvent<PDSCloseChildPresentationWindowEvent>(OnPDSCloseChildPresentationWindowEvent);
            EventBus.StartListeningEvent<PDSContentWindowChangePageEvent>(OnPDSContentWindowChangePageEvent);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            EventBus.StopListeningEvent<PDSUpdatePublishDataStartEvent>(OnPDSUpdatePublishDataStartEvent);
            EventBus.StopListeningEvent<PDSUpdatePublishDataEndEvent>(OnPDSUpdatePublishDataEndEvent);
            EventBus.StopListeningEvent<PDSCloseChildPresentationWindowEvent>(OnPDSCloseChildPresentationWindowEvent);
            EventBus.StopListeningEvent<PDSContentWindowChangePageEvent>(OnPDSContentWindowChangePageEvent);
        }

        public override void SetParentUi(PDSUiStackObj inUi)
        {
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Enter]");
            base.SetParentUi(inUi);

            if (null != parentUi)
            {
                // The "as" cast yields null when the parent is not a PPT menu controller, which
                // leads into the error branch below.
                parentPptController = parentUi as PDSContentWindowPptMenuController;
            }
            if (null == parentPptController)
            {
                Debug.LogError("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "] No parent ppt UI, close this UI");
                // Close also turns off the mirror camera and raises the close event. The return
                // then skips every later step that needs the parent.
                Close();
                return;
            }

            // Used for the title text and for passing on navigation; the cast yields null if the
            // parent has a different status bar type.
            parentPptStatusBar = parentPptController.StatusBar as PDSStatusBarForPptWindowController;

            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "] Try to get mirror cam");
            SetMirrorCamraActive(true);
            mirrorCamera = GetMirrorCamera();
            // The view scales 1920x1080 against its 850x500 base, giving a texture of about
            // 1920x1129. The same texture is then handed to the display, so the view shows exactly
            // what the camera renders.
            mirrorCamera.targetTexture = menuView.CreateRenderTexture(1920, 1080);
            menuView.SetDisplayTexture(mirrorCamera.targetTexture);

            //至少要有兩頁才需要算下一頁，上一頁的啟用，禁用
            currentPage = parentPptController.CurrentPage;
            totalPage = parentPptController.TotalPage;

            // The initial state is copied from the parent so the page label, buttons, comments and
            // title match the page the parent currently shows.
            inputPageController.SetPageText(currentPage);
            inputPageController.SetTotalPageText(totalPage);

            menuView.SetupPrevNextBtnByPageIndex(currentPage, totalPage);
            menuView.SetCommentsText(parentPptController.GetCurrentPageComments());
            menuView.SetTitleText(parentPptStatusBar.StatusBarView.GetTitleText());

            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Leave]");
        }

        public override void Close()
        {
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Enter]");
            // The base close runs first. Then the camera is turned off, the parent's status bar
            // switches back to its open-window button if a status bar was found, and a close event
            // carrying this instance is raised.
            base.Close();

            SetMirrorCamraActive(false);
            // parentPptStatusBar is still null when Close is reached from the failed parent check
            // in SetParentUi.
            if (null != parentPptStatusBar)
            {
                parentPptStatusBar.SwitchToOpenPresentationWindowBtn();
            }
            EventBus.TriggerEvent(new PDSClosePresentationWindowEvent(this));
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Leave]");
        }

        public void OnShowCommentsBtnClick()
        {
            menuView.ShowCommentsUi(true);
        }

        public void OnHideCommentsBtnClick()
        {
            menuView.ShowCommentsUi(false);
        }


        #region extend-functions

        public override void OnCloseBtnClick()
        {
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "]");
            base.OnCloseBtnClick();
            // The base click handler runs first, then the full teardown in Close.
            Close();
        }

        public override void OnNextPageBtnClick()
        {
            base.OnNextPageBtnClick();
            // Page turning is delegated to the parent's status bar. This window updates its own
            // page label only in OnPDSContentWindowChangePageEvent.
            parentPptStatusBar.OnNextPageBtnClick();
        }

        public override void OnPreviousPageBtnClick()
        {
            base.OnPreviousPageBtnClick();
            parentPptStatusBar.OnPreviousPageBtnClick();
        }

        public void OnReloadPageBtnClick()
        {
            // Reloading is handled entirely by the parent's status bar.
            parentPptStatusBar.OnReloadPageBtnClick();
        }

        public override void ShowSpecificPage(int inPageIndex)
        {
            Debug.Log("[" + this.GetType().Name + "]["+MethodBase.GetCurrentMethod().Name+"] inPageIndex : " + inPageIndex.ToString());
            base.ShowSpecificPage(inPageIndex);

            // The parent controller performs the jump; currentPage is not changed here.
            parentPptController.ShowSpecificPage(inPageIndex);

            
        }

        #endregion extend-functions

        private void OnPDSUpdatePublishDataStartEvent(PDSUpdatePublishDataStartEvent inEvent)
        {
            // Only loading events from this window's parent GameObject, matched by instance ID,
            // toggle the blocker. Events for other content windows are ignored.
            if (null != parentPptController
                && inEvent.goId == parentPptController.gameObject.GetInstanceID())
            {
                menuView.ShowLoadingBlocker(true);
            }
        }
        
        private void OnPDSUpdatePublishDataEndEvent(PDSUpdatePublishDataEndEvent inEvent)
        {
            if (null != parentPptController
                && inEvent.goId == parentPptController.gameObject.GetInstanceID())
            {
                menuView.ShowLoadingBlocker(false);
            }
        }

        private void OnPDSCloseChildPresentationWindowEvent(PDSCloseChildPresentationWindowEvent inEvent)
        {
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Enter]");

            if (null == inEvent.parentUi)
            {
                Debug.LogError("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "] parent ui is null");
                return;
            }
            if (null == parentUi)
            {
                Debug.LogError("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "] self parent ui is null");
                return;
            }

            // Compares the parent component instances. A close request aimed at another window's
            // parent returns without closing this one.
            if (inEvent.parentUi.GetInstanceID() != parentUi.GetInstanceID())
            {
                Debug.LogError("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "] not self parent ui");
                return;
            }

            Close();

            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Leave]");
        }

        private void OnPDSContentWindowChangePageEvent(PDSContentWindowChangePageEvent inEvent)
        {
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Enter]");

            // Matches the event's window GameObject against the parent's GameObject by instance
            // ID.
            if (null != parentUi && null != inEvent.pdsWindowGo
                && parentUi.gameObject.GetInstanceID() == inEvent.pdsWindowGo.GetInstanceID())
            {
                Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "] set page text : " + inEvent.pageText);
                //set page text
                string[] tempPageTexts = inEvent.pageText.Split('/');
                int tempCurPage = 1;
                // If the split yields fewer than two parts, TryParse is skipped by short-circuit
                // and the page stays 1. If TryParse runs and fails, it writes 0, so the page
                // becomes 0 after the error is logged.
                if (null != tempPageTexts && tempPageTexts.Length >= 2
                    && false == int.TryParse(tempPageTexts[0], out tempCurPage))
                {
                    Debug.LogError("["+ this.GetType().Name+ "]["+MethodBase.GetCurrentMethod().Name+"] current page is not a number, raw text : "+tempPageTexts[0]);
                }
                currentPage = tempCurPage;
                inputPageController.SetPageText(tempCurPage);
                // Reuses totalPage from SetParentUi; the total part of the event text is not
                // parsed.
                menuView.SetupPrevNextBtnByPageIndex(currentPage, totalPage);
                // Comments are re-read from the parent for the page it now shows.
                menuView.SetCommentsText(parentPptController.GetCurrentPageComments());
                
                //若滾輪有啟用中則調整滾輪回到最上方，使評論區的內容一定從第一行開始顯示
                if (null != scrollBar)
                {
                    Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "] Reset scroll value to 0");
                    scrollBar.SetScrollValue(1);
                }
            }

            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Leave]");
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // References are dropped after the base teardown, so the destroyed component no longer
            // holds the camera or parent objects.
            mirrorCamera = null;
            parentPptController = null;
            parentPptStatusBar = null;
        }
    } 
}
