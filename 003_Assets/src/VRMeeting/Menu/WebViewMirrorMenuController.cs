/*
 * Mirrors the shared VRMeeting web view on a display screen menu. Init requests the web view
 * material when that controller exists, or clears the mirror otherwise, and sets the owner overlay
 * from IsShareOwner. While enabled, material updates, unshare and laser-pen cursor events are
 * passed to the view, and unsharing clears the mirror. The screen-texture overrides report no
 * texture.
 */
using CommonComponent;
using Altatro.WebViewIntegration;
using UnityEngine;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.WebView;

namespace VRMeeting.Menu
{
    public class WebViewMirrorMenuController : DisplayScreenMenuController
    {
        private WebViewMirrorMenuView mirroringMenuView;

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            this.mirroringMenuView = view as WebViewMirrorMenuView;
        }

        /// <summary>
        /// Subscriptions are made on every enable and removed in OnDisable; events raised while
        /// disabled are missed.
        /// </summary>
        void OnEnable()
        {
            Debug.Log("MirroringMenuController::Start");
            mirroringMenuView.ChangeLanguage();

            EventBus.StartListeningEvent<WebViewMaterialUpdatedEvent>(OnWebViewMaterialUpdate);
            EventBus.StartListeningEvent<WebViewUnShareEvent>(OnWebViewUnShared);
            EventBus.StartListeningEvent<MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StartListeningEvent<DestroyMirrorCursorEvent>(OnLaserPenDestroy);
        }

        public override void Init()
        {
            Debug.Log("MirroringMenuController::Init");
            // base.Init runs first; the requested material returns as WebViewMaterialUpdatedEvent,
            // handled only while the menu is enabled.
            base.Init();
            TriggerWebViewUpdateMaterialEvent();
            CheckWebViewIsPresenterMe();
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<WebViewMaterialUpdatedEvent>(OnWebViewMaterialUpdate);
            EventBus.StopListeningEvent<WebViewUnShareEvent>(OnWebViewUnShared);
            EventBus.StopListeningEvent<MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StopListeningEvent<DestroyMirrorCursorEvent>(OnLaserPenDestroy);
        }

        /// <summary>
        /// Every pixel reads as black, matching the zero width and height below.
        /// </summary>
        public override Color GetScreenPixelColor(int x, int y)
        {
            return Color.black;
        }

        public override int GetScreenTextureWidth()
        {
            return 0;
        }

        public override int GetScreenTextureHeight()
        {
            return 0;
        }

        private void TriggerWebViewUpdateMaterialEvent()
        {
            VRMeetingWebViewController webViewController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (webViewController != null)
            {
                EventBus.TriggerEvent(new GetWebViewMaterialEvent(VRMeetingWebViewController.VRmeetingWebViewId));
            }
            else
            {
                // With no web view controller, a null update clears the mirror, the same as an
                // unshare.
                mirroringMenuView.OnWebViewMaterialUpdate(null);
            }
        }

        private void OnWebViewMaterialUpdate(WebViewMaterialUpdatedEvent theEvent)
        {
            mirroringMenuView.OnWebViewMaterialUpdate(theEvent);
        }

        private void OnWebViewUnShared(WebViewUnShareEvent theEvent)
        {
            mirroringMenuView.OnWebViewMaterialUpdate(null);
        }


        /// <summary>
        /// The owner overlay is active only when the controller exists and reports the local user
        /// as share owner.
        /// </summary>
        private void CheckWebViewIsPresenterMe()
        {
            bool isActive = false;
            VRMeetingWebViewController webViewController = IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId) as VRMeetingWebViewController;
            if (webViewController == null)
            {
                isActive = false;
            }
            else
            {
                isActive = webViewController.IsShareOwner();
            }
            mirroringMenuView.SetIsOwnerOverlayActive(isActive);
        }

        private void OnLaserPenDestroy(DestroyMirrorCursorEvent theEvent)
        {
            mirroringMenuView.OnLaserPenDestroy(theEvent);
        }

        private void OnMirrorLaserPenCursorEvent(MirrorLaserPenCursorEvent theEvent)
        {
            mirroringMenuView.OnMirrorLaserPenCursorEvent(theEvent);
        }
    }
}
