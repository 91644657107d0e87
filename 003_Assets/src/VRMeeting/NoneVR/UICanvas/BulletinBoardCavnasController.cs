/*
 * Drives a bulletin board canvas in viewer mode, reacting to events on the shared EventBus while
 * the component is enabled. When successful bulletin data arrives, the view gets the title and
 * info and the UI root is shown. A confirm click raises a confirm event that hides the UI root
 * again. Show and hide run only on a non-portrait instance, while orientation changes only resize
 * a portrait instance's canvas scaler.
 */
using UnityEngine;
using VRMeeting.NoneVR.HostModel;
using VRMeeting.NoneVR.UIView;
using VRMeeting.Menu;

using VRMeeting.Events.ViewerMode;
using VRMeeting.Events.Roster;
using VRMeeting.Events.Bulletin;
using VRMeeting.Events.Player;
using CommonComponent;

namespace VRMeeting.NoneVR.UICanvas
{
    public class BulletinBoardCavnasController : ViewerModeCanvasController
    {
        [SerializeField] bool isPortrait = false;
        [SerializeField] UnityEngine.UI.CanvasScaler uiCanvasScaler = null;

        private BulletinBoardCavnasView bulletinBoardView = null;

        /// <summary>
        /// Casts the base view to the bulletin board view, which is null if the view is another
        /// type, and sets uiId alongside it.
        /// </summary>
        protected override void SetMenuView(VRMeeting.Menu.MenuView view)
        {
            bulletinBoardView = view as BulletinBoardCavnasView;
            uiId = 12;
        }
        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// bulletinBoardView must already be assigned by SetMenuView, because it is used here
        /// before any null check.
        /// </summary>
        private void OnEnable()
        {
            bulletinBoardView.OnLanguageChange();
            EventBus.StartListeningEvent<ReceiveBulletinBoardInfoEvent>(OnReceiveBulletinBoardInfoEvent);
            EventBus.StartListeningEvent<BulletinBoardConfirmEvent>(OnBulletinBoardConfirmEvent);
            EventBus.StartListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);

            UpdateCanvasScaleMatch();
        }

        private void OnDisable()
        {
            // Unsubscribes the same handlers added in OnEnable, so a disabled canvas no longer
            // reacts to bulletin or orientation events.
            EventBus.StopListeningEvent<ReceiveBulletinBoardInfoEvent>(OnReceiveBulletinBoardInfoEvent);
            EventBus.StopListeningEvent<BulletinBoardConfirmEvent>(OnBulletinBoardConfirmEvent);
            EventBus.StopListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
        }
        public void OnConfirmdClick()
        {
            Debug.Log("[BulletinBoardCavnasController::OnConfirmdClick] isPortrait:" + isPortrait.ToString());
            // Raises the event for all listeners, including this controller's own
            // OnBulletinBoardConfirmEvent, which hides the root.
            CommonComponent.EventBus.TriggerEvent(new BulletinBoardConfirmEvent());
        }

        private void OnReceiveBulletinBoardInfoEvent(ReceiveBulletinBoardInfoEvent theEvent)
        {
            // Ignores null events and portrait instances, so only a non-portrait canvas shows the
            // board.
            if (theEvent == null || !IsTargetPlatform())
            {
                return;
            }
            Debug.Log("[BulletinBoardCavnasController::OnReceiveBulletinBoardInfoEvent] isSuccess:" + theEvent.isSuccess.ToString());
            if (!theEvent.isSuccess)
            {
                return;
            }

            if (bulletinBoardView != null && theEvent != null)
            {
                bulletinBoardView.SetTitle(theEvent.title);
                bulletinBoardView.SetInfo(theEvent.info);
                // Language is refreshed after the new title and info are set.
                bulletinBoardView.OnLanguageChange();
                SetUiRootActive(true);
            }
            else
            {
                Debug.LogError("[BulletinBoardCavnasController::OnReceiveBulletinBoardInfoEvent] Unexpect case.");
            }
        }
        private void OnBulletinBoardConfirmEvent(BulletinBoardConfirmEvent theEvent)
        {
            // Hides the UI root only on a non-portrait instance.
            if (!IsTargetPlatform())
            {
                return;
            }
            Debug.Log("[BulletinBoardCavnasController::OnBulletinBoardConfirmEvent]");
            SetUiRootActive(false);
        }

        private void OnViewerModeUiOrientationChangeEvent(ViewerModeUiOrientationChangeEvent theEvent)
        {
            UpdateCanvasScaleMatch();
        }
        private void UpdateCanvasScaleMatch()
        {
            if (uiCanvasScaler == null)
            {
                return;
            }
            // Only portrait instances adjust their scaler.
            if (!isPortrait)
            {
                return;
            }

            // For a mobile phone using Expand mode, landscape gives a 640 by 360 reference
            // resolution and any other orientation gives 360 by 640.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone &&
                uiCanvasScaler.screenMatchMode == UnityEngine.UI.CanvasScaler.ScreenMatchMode.Expand)
            {
                uiCanvasScaler.referenceResolution =
                    (VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Landscape) ?
                    new Vector2(640, 360) : new Vector2(360, 640);
            }
        }
        /// <summary>
        /// Returns true exactly when isPortrait is false.
        /// </summary>
        private bool IsTargetPlatform()
        {
            if(isPortrait)
            {
                return false;
            }
            return true;
        }
    }
}
