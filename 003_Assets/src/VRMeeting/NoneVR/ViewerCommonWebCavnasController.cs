/*
 * Shows an in-app web page in response to bus events and hides it again on a close-button click or
 * an Escape press. The bus handlers are registered in OnEnable and removed in OnDisable, so events
 * sent while the component is disabled are missed. A stored close callback marks a page as open: a
 * second open request is rejected until the first is closed. Closing hides the UI root, runs the
 * callback once, then clears it. Canvas scaling is recomputed from the platform and orientation on
 * enable and on every orientation change.
 */
using System;
using UnityEngine;
using SelteRen;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using CommonComponent;

namespace VRMeeting.NoneVR {
    public class ViewerCommonWebCavnasController : MenuController {
        [SerializeField]
        private GameObject uiRoot;
        [SerializeField]
        private UnityEngine.UI.CanvasScaler uiCanvasScaler;
        [SerializeField]
        private CanvasWebViewController webController;

        private ViewerCommonWebCavnasView commonWebView;

        /// <summary>
        /// Besides notifying the opener, a non-null value marks a page as open, and the open
        /// handler rejects new requests while it is set.
        /// </summary>
        public System.Action closeCallback;
        public bool IsUiVisible {
            get {
                // Reports false when uiRoot is unassigned, not only when it is inactive.
                return null != uiRoot && uiRoot.activeSelf;
            }
        }

        protected override void CreateMenuModel() { }

        /// <summary>
        /// The `as` cast leaves commonWebView null when the view passed in is of another type.
        /// </summary>
        protected override void SetMenuView(MenuView view) { commonWebView = view as ViewerCommonWebCavnasView; }

        private void OnEnable() {
            EventBus.StartListeningEvent<ViewerModeCommonWebActiveEvent>(OnViewerModeCommonWebActiveEvent);
            EventBus.StartListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);
            EventBus.StartListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
            // Orientation events are not received while disabled, so the match is recomputed here
            // to catch up.
            UpdateCanvasScaleMatch();
        }

        private void OnDisable() {
            EventBus.StopListeningEvent<ViewerModeCommonWebActiveEvent>(OnViewerModeCommonWebActiveEvent);
            EventBus.StopListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);
            EventBus.StopListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
        }

        /// <summary>
        /// Unity also calls a method named Reset in the editor when the component is reset; here it
        /// only drops the callback, so the next open event is accepted.
        /// </summary>
        private void Reset() {
            closeCallback = null;
        }

        private void OnEscapeButtonPressDownEvent(EscapeButtonPressDownEvent inEvent) {
            Debug.Log("[ViewerCommonWebCavnasController::OnEscapeButtonPressDownEvent]");
            SetGameObjectActive(uiRoot, false);
            // The callback runs before Reset clears it, so it fires exactly once per close. The
            // same order is used on the Escape path and the close-button path.
            closeCallback?.Invoke();
            Reset();
        }

        private void OnViewerModeUiOrientationChangeEvent(ViewerModeUiOrientationChangeEvent theEvent) {
            Debug.Log("[ViewerCommonWebCavnasController::OnViewerModeUiOrientationChangeEvent] orientation:" + theEvent.uiOrientation);
            UpdateCanvasScaleMatch();
        }

        private void OnViewerModeCommonWebActiveEvent(ViewerModeCommonWebActiveEvent theEvent) {
            if (theEvent.isActive) {
                // Both checks matter: the root may already be hidden while a callback is still
                // stored, and either condition means a page is still open.
                if (true == IsUiVisible || null != closeCallback) {
                    Debug.LogError("[ViewerCommonWebCavnasController::OnViewerModeCommonWebActiveEvent] Previous web haven't close, ignore this event.");
                    return;
                }
                // The callback is stored before the page opens and the root is shown, so a close
                // arriving right after always finds it.
                closeCallback = theEvent.closeCallback;
                webController.Open(theEvent.url);
                SetGameObjectActive(uiRoot, true);
            } else {
                throw new NotImplementedException("No support this feature");
            }
        }

        public void OnCloseButtonClick() {
            Debug.Log("[ViewerCommonWebCavnasController::OnCloseButtonClick]");
            SetGameObjectActive(uiRoot, false);
            closeCallback?.Invoke();
            Reset();
        }


        private void UpdateCanvasScaleMatch() {
            if (null == uiCanvasScaler) {
                return;
            }

            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad) {
                // In CanvasScaler, 0 matches width and 1 matches height. An iPad in portrait uses
                // 0 (width) and in landscape uses 1 (height). A phone always uses 1, and any other
                // platform uses 0.
                uiCanvasScaler.matchWidthOrHeight = (VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait ? 0.0f : 1.0f);
            }
            else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone) {
                uiCanvasScaler.matchWidthOrHeight = 1.0f;
            }
            else {
                uiCanvasScaler.matchWidthOrHeight = 0.0f;
            }
        }

        private void SetGameObjectActive(GameObject obj, bool value) {
            // SetActive is called only when the state would change, and an unassigned object is
            // skipped.
            if (null != obj && value != obj.activeSelf) obj.SetActive(value);
        }
    }
}
