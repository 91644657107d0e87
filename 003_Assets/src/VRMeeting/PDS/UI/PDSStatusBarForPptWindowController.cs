using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.Events.UI;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// Status bar of the ppt window. The ppt window controller does the page changes, publishing and
    /// server updates itself; the bar forwards its buttons to it.
    /// </summary>
    public class PDSStatusBarForPptWindowController : PDSStatusBarBaseController
    {
        /// <summary>
        /// Resolved from parentUiStackObj in Awake and again on demand by GetPptMenuController
        /// while it is still null.
        /// </summary>
        private PDSContentWindowPptMenuController pptMenuController = null;

        private PDSStatusBarForPptWindowView statusBarViewForPpt = null;

        protected override void Awake()
        {
            base.Awake();

            pptMenuController = parentUiStackObj as PDSContentWindowPptMenuController;

            if (null == pptMenuController)
            {
                Debug.LogError("[PDSStatusBarForPptWindowController][Awake] Unable to get pptMenuController");
            }
        }

        /// <summary>
        /// Retries the cast on every call while the cache is null, so a parent that becomes a ppt
        /// menu controller after Awake is still picked up. Returns null otherwise, and the callers
        /// then skip the ppt action.
        /// </summary>
        private PDSContentWindowPptMenuController GetPptMenuController()
        {
            if (null == pptMenuController)
            {
                pptMenuController = parentUiStackObj as PDSContentWindowPptMenuController;
            }
            return pptMenuController;
        }

        public void OnNextPageBtnClick()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnNextPageBtnClick]");

            // When there is no ppt controller the page change is skipped, but the click event
            // below still fires.
            if (null != GetPptMenuController())
            {
                pptMenuController.ShowNextPage();
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnPreviousPageBtnClick()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnPreviousPageBtnClick]");

            if (null != GetPptMenuController())
            {
                pptMenuController.ShowPreviousPage();
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnReloadPageBtnClick()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnReloadPageBtnClick]");

            if (null != GetPptMenuController())
            {
                pptMenuController.ReplayCurrentPage();
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public override void OnPublishBtnClick()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnPublishBtnClick]");

            if (null != GetPptMenuController())
            {
                pptMenuController.PublishWindow();
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public override void OnUnPublishBtnClick()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnUnPublishBtnClick]");

            // Unlike the other buttons, a missing ppt controller stops here, before the laser pen
            // collider change and the click event.
            if (null == GetPptMenuController())
            {
                Debug.LogError("[PDSStatusBarForPptWindowController][OnUnPublishBtnClick] pptMenuController is null");
                return;
            }

            // The laser pen collider is switched off before the unpublish call is made.
            parentUiStackObj.SetLaserPenColliderActive(false);

            pptMenuController.UnPublishWindow();

            EventBus.TriggerEvent(new ClickEvent());
        }

        override public void OnCloseBtnClick()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnCloseBtnClick]");

            // The base close runs first. The co-owner removal and the ppt controller's OnClose
            // follow it.
            base.OnCloseBtnClick();

            if (null != GetPptMenuController())
            {
                // A co-owner is removed only when published data exists, it lists co-owner ids,
                // and a co-owner icon is present.
                if ((pptMenuController.MyPublishedContentWindowData != null) &&
                    (string.IsNullOrEmpty(pptMenuController.MyPublishedContentWindowData.coOwnerIds) == false) &&
                    (null != CoOwnerIcon))
                {
                    CoOwnerIcon.OnRemoveCoOwnerBtnClick();
                }

                pptMenuController.OnClose();
            }

            EventBus.TriggerEvent(new ClickEvent());
        }

        public void OnOpenPresentationWindowBtnClick()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnOpenPresentationWindowBtnClick]");

            EventBus.TriggerEvent(new PDSOpenPresentationWindowEvent(parentUiStackObj));
        }

        public override void OnClosePresentationWindowBtnClick()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnClosePresentationWindowBtnClick]");

            EventBus.TriggerEvent(new PDSCloseChildPresentationWindowEvent(parentUiStackObj));
        }

        public void SwitchToOpenPresentationWindowBtn()
        {
            // The view is cast once and cached. A status bar view that is not a ppt view leaves
            // the button unchanged.
            if (null == statusBarViewForPpt)
            {
                statusBarViewForPpt = statusBarView as PDSStatusBarForPptWindowView;
            }

            if (null != statusBarViewForPpt)
            {
                statusBarViewForPpt.SwitchToOpenPresentationWindowBtn();
            }
        }

        override public void OnUnrequestControlBtnClick()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnUnrequestControlBtnClick]");

            // The child presentation window is asked to close before the base handles the
            // unrequest.
            OnClosePresentationWindowBtnClick();

            base.OnUnrequestControlBtnClick();
        }

        override protected void OnDestroy()
        {
            Debug.Log("[PDSStatusBarForPptWindowController][OnDestroy][Enter]");

            base.OnDestroy();

            // Sent after base.OnDestroy, so a child presentation window is asked to close whenever
            // this bar is destroyed.
            EventBus.TriggerEvent(new PDSCloseChildPresentationWindowEvent(parentUiStackObj));

            Debug.Log("[PDSStatusBarForPptWindowController][OnDestroy][Leave]");
        }
    }
}
