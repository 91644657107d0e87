/*
 * Decides every frame whether the left and right laser pointers are shown, for both physical
 * controllers and tracked hands. Event handlers subscribed in OnEnable update per-hand and shared
 * flags and two menu counters, and nothing is applied at that moment. Update then calls
 * CheckLaserPointer. That method evaluates NeedToOpenLeftLaserPointer and
 * NeedToOpenRightLaserPointer over those flags, passes the results to ShowLaserPointer, and then
 * sets ray visibility through SetLaserPointerRayVisibility. The overlay menu count also chooses
 * which layers the pointers hit. CloseAllTools clears the tool flags in one call, and F12 dumps
 * the flag state to the log.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using System;
using UnityEngine;
using VRMeeting.AvatarCollider;
using VRMeeting.Emoji;
using VRMeeting.Events;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.Gizmo3D;
using VRMeeting.Events.Handshake;
using VRMeeting.Events.HandTracking;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Log;
using VRMeeting.Events.ModelPlacing;
using VRMeeting.Events.PDS;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Events.Viverse;
using VRMeeting.Events.Video360;
using static VRMeeting.LaserPen;
using VRMeeting.ModelPlacing;
using VRMeeting.ScreenCapture;
using VRMeeting.Altatro.Events;

namespace VRMeeting
{
    public class VRMeetingControllerLaserPointerManager : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance behind the instance property. It stays null until the first access
        /// finds a component in the scene.
        /// </summary>
        private static VRMeetingControllerLaserPointerManager controllerLaserPointerMgr = null;
        /// <summary>
        /// Lazy scene lookup. It returns the cached component, or searches the scene with
        /// FindObjectOfType when nothing is cached. If no active component exists, it logs an error
        /// and returns null, so callers that dereference the result need one of these components in
        /// the scene.
        /// </summary>
        public static VRMeetingControllerLaserPointerManager instance
        {
            get
            {
                // Uses UnityEngine.Object's implicit bool conversion. A component that has been
                // destroyed tests false like a null reference, so the next access searches the
                // scene again.
                if (!controllerLaserPointerMgr)
                {
                    controllerLaserPointerMgr = FindObjectOfType(typeof(VRMeetingControllerLaserPointerManager)) as VRMeetingControllerLaserPointerManager;

                    if (!controllerLaserPointerMgr)
                    {
                        Debug.LogError("There need to be one active VRMeetingControllerLaserPointerManager script on a GameObject in your scene.");
                    }
                }

                return controllerLaserPointerMgr;
            }
        }


        /// <summary>
        /// Controls whether a focused menu is needed before a pointer may open, through the
        /// menu-count clause of NeedToOpenLeftLaserPointer and NeedToOpenRightLaserPointer.
        /// </summary>
        private enum LaserPointerEnableRule
        {
            AlwaysEnable,
            EnableOnMenuRequest
        }

        /// <summary>
        /// With AlwaysEnable, the clause "focusedMenuCount != 0 || AlwaysEnable" is true for any
        /// count. A pointer can then show with zero menus focused, and the other conditions decide
        /// alone. With EnableOnMenuRequest, the count must be nonzero.
        /// </summary>
        private LaserPointerEnableRule laserPointerEnableRule = LaserPointerEnableRule.AlwaysEnable;

        private bool isLaserPointerOpen = false;
        /// <summary>
        /// Flipped by each F12 press in Update. It only decides whether that press prints the dump:
        /// the press that turns it on prints, and the next press prints nothing.
        /// </summary>
        private bool isDebugging = false;

        /// <summary>
        /// Number of menus currently focused. It goes up on MenuFocusEvent and on
        /// OverlayMenuFocusEvent, and down on the matching leave events. The open predicates
        /// compare it with != 0, so under EnableOnMenuRequest a count of 2 or of -1 both count as a
        /// focused menu.
        /// </summary>
        [SerializeField]
        private int focusedMenuCount = 0;
        /// <summary>
        /// Number of focused overlay menus, counted both here and in focusedMenuCount. Any positive
        /// value makes IsOverlayMenuFocused true, which switches the pointer layer masks in
        /// ShowLaserPointer.
        /// </summary>
        [SerializeField]
        private int overlayMenuCount = 0;
        /// <summary>
        /// Per-hand screen capture state. It blocks that hand's pointer only while
        /// isScreenCaptureToolOnHand is also true; enabled with the tool not held leaves the
        /// pointer free.
        /// </summary>
        [SerializeField]
        private bool isLeftScreenCapturerEnabled = false;
        [SerializeField]
        private bool isRightScreenCapturerEnabled = false;
        /// <summary>
        /// One flag for both hands, set from ScreenCaptureHoldingEvent. It matters only together
        /// with the per-hand capturer flags above.
        /// </summary>
        [SerializeField]
        private bool isScreenCaptureToolOnHand = false;
        /// <summary>
        /// Per-hand laser pen state. While true for a hand, that hand's pointer stays closed.
        /// </summary>
        [SerializeField]
        private bool isLeftLaserPenEnabled = false;
        [SerializeField]
        private bool isRightLaserPenEnabled = false;
        /// <summary>
        /// Per-hand teleporter state. Both teleport-point searching and rotate mode set and clear
        /// it, so a stop event from either source clears it. For example, starting a right-hand
        /// search, then starting right rotate mode, then stopping rotate mode leaves the right flag
        /// false.
        /// </summary>
        [SerializeField]
        private bool isLeftTeleporterEnabled = false;
        [SerializeField]
        private bool isRightTeleporterEnabled = false;
        /// <summary>
        /// Per-hand drawing pen state, set and cleared by DrawingPenEnableEvent and
        /// DrawingPenDisableEvent.
        /// </summary>
        [SerializeField]
        private bool isLeftDrawingPenEnabled = false;
        [SerializeField]
        private bool isRightDrawingPenEnabled = false;
        /// <summary>
        /// Per-hand emoji controller state. It takes the enable value carried by
        /// EnableSelfEmojiControllerEvent, so one event type both opens and closes it.
        /// </summary>
        [SerializeField]
        private bool isLeftEmojiEnabled = false;
        [SerializeField]
        private bool isRightEmojiEnabled = false;
        /// <summary>
        /// True while that hand is near gizmo handles, from HandCloseGizmoEvent until
        /// HandLeaveGizmoEvent.
        /// </summary>
        [SerializeField]
        private bool isLeftHandCloseGizmoHanles = false;
        [SerializeField]
        private bool isRightHandCloseGizmoHanles = false;
        /// <summary>
        /// True while that hand drags a gizmo handle. It is kept apart from the proximity flag
        /// above, and either one alone blocks the pointer.
        /// </summary>
        [SerializeField]
        private bool isLeftHandDraggingGizmoHandle = false;
        [SerializeField]
        private bool isRightHandDraggingGizmoHandle = false;
        /// <summary>
        /// Per-hand annotation tool visibility, copied from the show field of
        /// PDSShowAnnotationToolEvent.
        /// </summary>
        [SerializeField]
        private bool isLeftAnnotationEnabled = false;
        [SerializeField]
        private bool isRightAnnotationEnabled = false;
        /// <summary>
        /// True between the start and end grab-move events of a new annotation for that hand.
        /// </summary>
        [SerializeField]
        private bool isLeftHandGrabMoveAnnotation = false;
        [SerializeField]
        private bool isRightHandGrabMoveAnnotation = false;
        /// <summary>
        /// True between the start and end grab-scale events of a new annotation for that hand.
        /// </summary>
        [SerializeField]
        private bool isLeftHandGrabScaleAnnotation = false;
        [SerializeField]
        private bool isRightHandGrabScaleAnnotation = false;
        /// <summary>
        /// One flag for both hands. It is true only while the last HandshakeSyncEvent carried
        /// TouchStart, and while true neither pointer opens.
        /// </summary>
        [SerializeField]
        private bool isHandshaking = false;
        /// <summary>
        /// Per-hand UI drag state from PDSStartDragUiEvent and PDSEndDragUiEvent. The right flag is
        /// declared first here, but both are used the same way.
        /// </summary>
        [SerializeField]
        private bool isLeftHandDraggingPdsUi = false;
        [SerializeField]
        private bool isRightHandDraggingPdsUi = false;
        /// <summary>
        /// Per-hand model placing menu state. While enabled, that hand's laser pointer stays
        /// closed.
        /// </summary>
        [SerializeField]
        private bool isLeftHandModelPlacingPointerEnabled = false;
        [SerializeField]
        private bool isRightHandModelPlacingPointerEnabled = false;
        /// <summary>
        /// Starts true, unlike the blocking flags, because both open predicates require it. It
        /// follows ControllerManagerInputFocusChangedEvent, so losing input focus closes both
        /// pointers.
        /// </summary>
        [SerializeField]
        private bool inInputFocus = true;
        /// <summary>
        /// Per-hand portal-preview pointing state, copied from isPoint. CloseAllTools does not
        /// reset it.
        /// </summary>
        [SerializeField]
        private bool isRightHandPointToPortalPreview = false;
        [SerializeField]
        private bool isLeftHandPointToPortalPreview = false;
        /// <summary>
        /// One flag for both hands, copied from HideLaserPointerIn360ModeEvent. While true, both
        /// pointers stay closed.
        /// </summary>
        [SerializeField]
        private bool isHideIn360Video = false;
        /// <summary>
        /// Per-hand palm-flip state reported by hand tracking. While true, that hand's pointer
        /// stays closed.
        /// </summary>
        [SerializeField]
        private bool isLeftHandPalmFlip = false;
        [SerializeField]
        private bool isRightHandPalmFlip = false;
        /// <summary>
        /// One flag for both hands, true while the screen fader cube box is shown. It blocks both
        /// pointers, and the debug dump does not print it.
        /// </summary>
        [SerializeField]
        private bool isScreenFaderCubeBoxShowing = false;

        /// <summary>
        /// Viewer-mode permission for the right pointer. It starts true and must stay true for the
        /// right pointer to open.
        /// </summary>
        [SerializeField]
        bool isViewerNeedLaserPointerRight = true;
        /// <summary>
        /// Left counterpart of the viewer-mode permission. It also starts true.
        /// </summary>
        [SerializeField]
        bool isViewerNeedLaserPointerLeft = true;
        /// <summary>
        /// Stored as "hide" although the event carries "visible". It only changes ray visibility
        /// through SetLaserPointerRayVisibility, never whether a pointer is enabled.
        /// </summary>
        [SerializeField]
        bool isViewerHideLaserRayVisibility = false;


        /// <summary>
        /// True while at least one overlay menu is focused. ShowLaserPointer uses it to switch from
        /// the normal hit layers to OverlayUI alone.
        /// </summary>
        private bool IsOverlayMenuFocused
        {
            get
            {
                return overlayMenuCount > 0;
            }
        }

        /// <summary>
        /// Runs every frame and reapplies the pointer state from scratch. A flag changed by an
        /// event takes effect on the next Update, and Enable/Disable calls are repeated each frame
        /// even when nothing changed.
        /// </summary>
        void Update()
        {
            CheckLaserPointer();

            // F12 toggles isDebugging and prints the flag dump only when the toggle turns it on.
            if (Input.GetKeyDown(KeyCode.F12))
            {
                isDebugging = !isDebugging;
                if (isDebugging)
                {
                    PrintDebug();
                }
            }
        }

        /// <summary>
        /// Builds a multi-line name/value dump of most inputs to NeedToOpenLeftLaserPointer. It
        /// leaves out isScreenFaderCubeBoxShowing, the enable rule and the hand-tracking clause. A
        /// dump in which every printed flag allows the pointer can therefore still belong to a
        /// closed pointer.
        /// </summary>
        private string PrepareLeftLaserPointerDebugString()
        {
            string debugString = "isLeftTeleporterEnabled: " + isLeftTeleporterEnabled.ToString() + "\n";
            debugString += "focusedMenuCount: " + focusedMenuCount.ToString() + "\n";
            debugString += "isViewerNeedLaserPointerLeft: " + isViewerNeedLaserPointerLeft.ToString() + "\n";
            debugString += "isHandshaking: " + isHandshaking.ToString() + "\n";
            debugString += "isLeftLaserPenEnabled: " + isLeftLaserPenEnabled.ToString() + "\n";
            debugString += "isLeftScreenCapturerEnabled: " + isLeftScreenCapturerEnabled.ToString() + "\n";
            debugString += "isScreenCaptureToolOnHand: " + isScreenCaptureToolOnHand.ToString() + "\n";
            debugString += "isLeftDrawingPenEnabled: " + isLeftDrawingPenEnabled.ToString() + "\n";
            debugString += "isLeftEmojiEnabled: " + isLeftEmojiEnabled.ToString() + "\n";
            debugString += "isLeftHandCloseGizmoHanles: " + isLeftHandCloseGizmoHanles.ToString() + "\n";
            debugString += "isLeftHandDraggingGizmoHandle: " + isLeftHandDraggingGizmoHandle.ToString() + "\n";
            debugString += "isLeftAnnotationEnabled: " + isLeftAnnotationEnabled.ToString() + "\n";
            debugString += "isLeftHandDraggingPdsUi: " + isLeftHandDraggingPdsUi.ToString() + "\n";
            debugString += "isLeftHandModelPlacingPointerEnabled: " + isLeftHandModelPlacingPointerEnabled.ToString() + "\n";
            debugString += "isLeftHandGrabMoveAnnotation: " + isLeftHandGrabMoveAnnotation.ToString() + "\n";
            debugString += "isLeftHandGrabScaleAnnotation: " + isLeftHandGrabScaleAnnotation.ToString() + "\n";
            debugString += "isLeftHandPointToPortalPreview: " + isLeftHandPointToPortalPreview.ToString() + "\n";
            debugString += "isLeftHandPalmFlip: " + isLeftHandPalmFlip.ToString() + "\n";
            debugString += "isHideIn360Video: " + isHideIn360Video.ToString() + "\n";
            debugString += "inInputFocus: " + inInputFocus.ToString() + "\n";
            return debugString;
        }

        /// <summary>
        /// Right-hand mirror of the left dump. It uses the right-hand flags plus the same shared
        /// flags, with the same omissions.
        /// </summary>
        private string PrepareRightLaserPointerDebugString()
        {
            string debugString = "isRightTeleporterEnabled: " + isRightTeleporterEnabled.ToString() + "\n";
            debugString += "focusedMenuCount: " + focusedMenuCount.ToString() + "\n";
            debugString += "isViewerNeedLaserPointerRight: " + isViewerNeedLaserPointerRight.ToString() + "\n";
            debugString += "isHandshaking: " + isHandshaking.ToString() + "\n";
            debugString += "isRightLaserPenEnabled: " + isRightLaserPenEnabled.ToString() + "\n";
            debugString += "isRightScreenCapturerEnabled: " + isRightScreenCapturerEnabled.ToString() + "\n";
            debugString += "isScreenCaptureToolOnHand: " + isScreenCaptureToolOnHand.ToString() + "\n";
            debugString += "isRightDrawingPenEnabled: " + isRightDrawingPenEnabled.ToString() + "\n";
            debugString += "isRightEmojiEnabled: " + isRightEmojiEnabled.ToString() + "\n";
            debugString += "isRightHandCloseGizmoHanles: " + isRightHandCloseGizmoHanles.ToString() + "\n";
            debugString += "isRightHandDraggingGizmoHandle: " + isRightHandDraggingGizmoHandle.ToString() + "\n";
            debugString += "isRightAnnotationEnabled: " + isRightAnnotationEnabled.ToString() + "\n";
            debugString += "isRightHandDraggingPdsUi: " + isRightHandDraggingPdsUi.ToString() + "\n";
            debugString += "isRightHandModelPlacingPointerEnabled: " + isRightHandModelPlacingPointerEnabled.ToString() + "\n";
            debugString += "isRightHandGrabMoveAnnotation: " + isRightHandGrabMoveAnnotation.ToString() + "\n";
            debugString += "isRightHandGrabScaleAnnotation: " + isRightHandGrabScaleAnnotation.ToString() + "\n";
            debugString += "isRightHandPointToPortalPreview: " + isRightHandPointToPortalPreview.ToString() + "\n";
            debugString += "isRightHandPalmFlip: " + isRightHandPalmFlip.ToString() + "\n";
            debugString += "isHideIn360Video: " + isHideIn360Video.ToString() + "\n";
            debugString += "inInputFocus: " + inInputFocus.ToString() + "\n";
            return debugString;
        }

        /// <summary>
        /// Builds both dumps and writes them as two separate log entries, left first.
        /// </summary>
        void PrintDebug()
        {
            string leftDebugString = PrepareLeftLaserPointerDebugString();
            string rightDebugString = PrepareRightLaserPointerDebugString();
            Debug.Log("[VRMeetingControllerLaserPointerManager::PrintDebug] Left laser pointer: \n" + leftDebugString);
            Debug.Log("[VRMeetingControllerLaserPointerManager::PrintDebug] Right laser pointer: \n" + rightDebugString);
        }

        /// <summary>
        /// Both hands read the single viewer-mode flag, so the left and right results are always
        /// equal. The two methods keep the per-hand call shape used by CheckLaserPointer.
        /// </summary>
        private bool NeedToHideLeftLaserPointerRay()
        {
            return isViewerHideLaserRayVisibility;
        }

        /// <summary>
        /// Same shared flag as the left-hand check.
        /// </summary>
        private bool NeedToHideRightLaserPointerRay()
        {
            return isViewerHideLaserRayVisibility;
        }


        /// <summary>
        /// Returns true only when no blocking flag for the left hand or for both hands is set, and
        /// all the required conditions hold: viewer permission, input focus and the menu rule. The
        /// left hand-tracking clause must also pass. For example, when isLeftEmojiEnabled is true
        /// the whole conjunction is false and the left pointer closes on the next Update, whatever
        /// the other flags are.
        /// </summary>
        private bool NeedToOpenLeftLaserPointer()
        {
            // The last clause reads HandTrackingSystem.instance, so that system must exist
            // whenever this runs. It is true when the left hand is not detected. When the hand is
            // detected, it is true only if the hand's motion is not None, so a detected hand with
            // motion None closes the pointer.
            if (!isLeftTeleporterEnabled &&
                (focusedMenuCount != 0 || LaserPointerEnableRule.AlwaysEnable == laserPointerEnableRule) &&
                isViewerNeedLaserPointerLeft &&
                !isHandshaking &&
                !isLeftLaserPenEnabled &&
                !(isLeftScreenCapturerEnabled && isScreenCaptureToolOnHand) &&
                !isLeftDrawingPenEnabled &&
                !isLeftEmojiEnabled &&
                !isLeftHandCloseGizmoHanles &&
                !isLeftHandDraggingGizmoHandle &&
                !isLeftAnnotationEnabled &&
                !isLeftHandDraggingPdsUi &&
                !isLeftHandModelPlacingPointerEnabled &&
                !isLeftHandGrabMoveAnnotation &&
                !isLeftHandGrabScaleAnnotation&&
                !isLeftHandPointToPortalPreview &&
                !isLeftHandPalmFlip &&
                !isHideIn360Video &&
                !isScreenFaderCubeBoxShowing &&
                inInputFocus &&
                (!CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandDetected ||
                 !CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandMotionNone()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Right-hand version of the same conjunction. The shared flags (menu count, handshake,
        /// tool on hand, 360 hide, fader, input focus) affect both hands alike, while the per-hand
        /// flags only affect the right pointer.
        /// </summary>
        private bool NeedToOpenRightLaserPointer()
        {
            if (!isRightTeleporterEnabled &&
                (focusedMenuCount != 0 || LaserPointerEnableRule.AlwaysEnable == laserPointerEnableRule) &&
                isViewerNeedLaserPointerRight &&
                !isHandshaking &&
                !isRightLaserPenEnabled &&
                !(isRightScreenCapturerEnabled && isScreenCaptureToolOnHand) &&
                !isRightDrawingPenEnabled &&
                !isRightEmojiEnabled &&
                !isRightHandCloseGizmoHanles &&
                !isRightHandDraggingGizmoHandle &&
                !isRightAnnotationEnabled &&
                !isRightHandDraggingPdsUi &&
                !isRightHandModelPlacingPointerEnabled &&
                !isRightHandGrabMoveAnnotation &&
                !isRightHandGrabScaleAnnotation&&
                !isRightHandPointToPortalPreview &&
                !isRightHandPalmFlip &&
                !isHideIn360Video &&
                !isScreenFaderCubeBoxShowing &&
                inInputFocus &&
                (!CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.IsHandDetected ||
                 !CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.IsHandMotionNone()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Two separate steps. The first decides whether each pointer is enabled. The second
        /// decides whether its ray is drawn, from the shared viewer-mode flag, so a hidden ray does
        /// not disable a pointer and an enabled pointer can still have no visible ray.
        /// </summary>
        private void CheckLaserPointer()
        {
            bool showLeftLaserPointer = NeedToOpenLeftLaserPointer();
            bool showRightLaserPointer = NeedToOpenRightLaserPointer();
            ShowLaserPointer(showLeftLaserPointer, showRightLaserPointer);

            bool showLeftLaserPointerRay = !NeedToHideLeftLaserPointerRay();
            bool showRightLaserPointerRay = !NeedToHideRightLaserPointerRay();
            SetLaserPointerRayVisibility(showLeftLaserPointerRay, showRightLaserPointerRay);
        }

        /// <summary>
        /// Registers one handler per event type. Each registration has a matching
        /// StopListeningEvent in OnDisable, and a new flag-driving event needs both lines to avoid
        /// leaving a handler registered after this component is disabled.
        /// </summary>
        void OnEnable()
        {
            // Registers for log-upload events. The handler only writes the current flag state and
            // predicate results to the log.
            EventBus.StartListeningEvent<StartUploadingCurrentLogEvent>(OnStartUploadingCurrentLog);

            // The plain and overlay menu focus events drive the two counters. Both counters depend
            // on every focus being paired with a leave.
            EventBus.StartListeningEvent<MenuFocusEvent>(OnMenuFocus);
            EventBus.StartListeningEvent<MenuLeaveFocusEvent>(OnMenuLeaveFocus);
            EventBus.StartListeningEvent<OverlayMenuFocusEvent>(OnOverlayMenuFocus);
            EventBus.StartListeningEvent<OverlayMenuLeaveFocusEvent>(OnOverlayMenuLeaveFocus);
            EventBus.StartListeningEvent<EnableScreenCaptureEvent>(OnEnableScreenCapture);
            EventBus.StartListeningEvent<DisableScreenCaptureEvent>(OnDisableScreenCapture);
            EventBus.StartListeningEvent<ScreenCaptureHoldingEvent>(OnScreenCaptureHoldingSwitch);
            EventBus.StartListeningEvent<EnableSelfLaserPenEvent>(OnEnableSelfLaserPen);
            EventBus.StartListeningEvent<DisableSelfLaserPenEvent>(OnDisableSelfLaserPen);
            EventBus.StartListeningEvent<DrawingPenEnableEvent>(OnDrawingPenEnable);
            EventBus.StartListeningEvent<DrawingPenDisableEvent>(OnDrawingPenDisable);
            EventBus.StartListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StartListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);
            // Rotate mode events write the same teleporter flags as the teleport-search events
            // registered just above.
            EventBus.StartListeningEvent<StartRotateModeEvent>(OnStartRotateMode);
            EventBus.StartListeningEvent<StopRotateModeEvent>(OnStopRotateMode);
            EventBus.StartListeningEvent<HandCloseGizmoEvent>(OnHandCloseGizmo);
            EventBus.StartListeningEvent<HandLeaveGizmoEvent>(OnHandLeaveGizmo);
            EventBus.StartListeningEvent<StartDragGizmoHandleEvent>(OnStartDragGizmoHandle);
            EventBus.StartListeningEvent<EndDragGizmoHandleEvent>(OnEndDragGizmoHandle);
            EventBus.StartListeningEvent<EnableSelfEmojiControllerEvent>(OnEnableSelfEmojiController);
            // Handshake and annotation-tool events feed the shared handshake flag and the per-hand
            // annotation flags.
            EventBus.StartListeningEvent<HandshakeSyncEvent>(OnHandshakeSyncEvent);
            EventBus.StartListeningEvent<PDSShowAnnotationToolEvent>(OnPDSShowAnnotationToolEvent);
            EventBus.StartListeningEvent<PDSNewAnnotationStartGrabMoveEvent>(OnPDSNewAnnotationStartGrabMoveEvent);
            EventBus.StartListeningEvent<PDSNewAnnotationEndGrabMoveEvent>(OnPDSNewAnnotationEndGrabMoveEvent);
            EventBus.StartListeningEvent<PDSNewAnnotationStartGrabScaleEvent>(OnPDSNewAnnotationStartGrabScaleEvent);
            EventBus.StartListeningEvent<PDSNewAnnotationEndGrabScaleEvent>(OnPDSNewAnnotationEndGrabScaleEvent);
            EventBus.StartListeningEvent<PDSStartDragUiEvent>(OnPDSStartDragUiEvent);
            EventBus.StartListeningEvent<PDSEndDragUiEvent>(OnPDSEndDragUiEvent);
            EventBus.StartListeningEvent<ModelPlacingMenuEnabledEvent>(OnModelPlacingMenuEnabledEvent);
            EventBus.StartListeningEvent<ModelPlacingMenuDisabledEvent>(OnModelPlacingMenuDisabledEvent);
            // Input focus, portal preview, 360 video, palm flip and screen fader events each copy
            // one boolean from their event into a field.
            EventBus.StartListeningEvent<ControllerManagerInputFocusChangedEvent>(OnControllerManagerInputFocusChanged);
            EventBus.StartListeningEvent<ViverseRightHandPointToPortalPreviewEvent>(OnViverseRightHandPointToPortalPreviewEvent);
            EventBus.StartListeningEvent<ViverseLeftHandPointToPortalPreviewEvent>(OnViverseLeftHandPointToPortalPreviewEvent);
	        EventBus.StartListeningEvent<HideLaserPointerIn360ModeEvent>(OnHideLaserPointerIn360ModeEvent);
	        EventBus.StartListeningEvent<HandTrackingPalmFlipEvent>(OnHandTrackingPalmFlipEvent);
            EventBus.StartListeningEvent<ScreenFader3D.ShowHideScreenFaderCubeBoxEvent>(OnScreenFaderCubeBoxShowHide);

            // Viewer mode events control permission to open each pointer and the shared ray-hide
            // flag.
            EventBus.StartListeningEvent<ViewerModeActiveLaserPointerEvent>(OnViewerModeActiveLaserPointerEvent);
            EventBus.StartListeningEvent<ViewerModeControlLaserRayVisibleEvent>(OnViewerModeControlLaserRayVisibleEvent);
        }

        /// <summary>
        /// Removes every handler registered in OnEnable. Flags keep their last values while
        /// disabled, and events published in that time are not seen. After re-enabling, a flag can
        /// therefore stay set until its opposite event arrives or CloseAllTools runs.
        /// </summary>
        void OnDisable()
        {
            EventBus.StopListeningEvent<StartUploadingCurrentLogEvent>(OnStartUploadingCurrentLog);

            EventBus.StopListeningEvent<MenuFocusEvent>(OnMenuFocus);
            EventBus.StopListeningEvent<MenuLeaveFocusEvent>(OnMenuLeaveFocus);
            EventBus.StopListeningEvent<OverlayMenuFocusEvent>(OnOverlayMenuFocus);
            EventBus.StopListeningEvent<OverlayMenuLeaveFocusEvent>(OnOverlayMenuLeaveFocus);
            EventBus.StopListeningEvent<EnableScreenCaptureEvent>(OnEnableScreenCapture);
            EventBus.StopListeningEvent<DisableScreenCaptureEvent>(OnDisableScreenCapture);
            EventBus.StopListeningEvent<ScreenCaptureHoldingEvent>(OnScreenCaptureHoldingSwitch);
            EventBus.StopListeningEvent<EnableSelfLaserPenEvent>(OnEnableSelfLaserPen);
            EventBus.StopListeningEvent<DisableSelfLaserPenEvent>(OnDisableSelfLaserPen);
            EventBus.StopListeningEvent<DrawingPenEnableEvent>(OnDrawingPenEnable);
            EventBus.StopListeningEvent<DrawingPenDisableEvent>(OnDrawingPenDisable);
            EventBus.StopListeningEvent<StartSearchingTeleportingPointEvent>(OnStartSearchingTeleportingPoint);
            EventBus.StopListeningEvent<StopSearchingTeleportingPointEvent>(OnStopSearchingTeleportingPoint);
            EventBus.StopListeningEvent<StartRotateModeEvent>(OnStartRotateMode);
            EventBus.StopListeningEvent<StopRotateModeEvent>(OnStopRotateMode);
            EventBus.StopListeningEvent<HandCloseGizmoEvent>(OnHandCloseGizmo);
            EventBus.StopListeningEvent<HandLeaveGizmoEvent>(OnHandLeaveGizmo);
            EventBus.StopListeningEvent<StartDragGizmoHandleEvent>(OnStartDragGizmoHandle);
            EventBus.StopListeningEvent<EndDragGizmoHandleEvent>(OnEndDragGizmoHandle);
            EventBus.StopListeningEvent<EnableSelfEmojiControllerEvent>(OnEnableSelfEmojiController);
            EventBus.StopListeningEvent<HandshakeSyncEvent>(OnHandshakeSyncEvent);
            EventBus.StopListeningEvent<PDSShowAnnotationToolEvent>(OnPDSShowAnnotationToolEvent);
            EventBus.StopListeningEvent<PDSNewAnnotationStartGrabMoveEvent>(OnPDSNewAnnotationStartGrabMoveEvent);
            EventBus.StopListeningEvent<PDSNewAnnotationEndGrabMoveEvent>(OnPDSNewAnnotationEndGrabMoveEvent);
            EventBus.StopListeningEvent<PDSNewAnnotationStartGrabScaleEvent>(OnPDSNewAnnotationStartGrabScaleEvent);
            EventBus.StopListeningEvent<PDSNewAnnotationEndGrabScaleEvent>(OnPDSNewAnnotationEndGrabScaleEvent);
            EventBus.StopListeningEvent<PDSStartDragUiEvent>(OnPDSStartDragUiEvent);
            EventBus.StopListeningEvent<PDSEndDragUiEvent>(OnPDSEndDragUiEvent);
            EventBus.StopListeningEvent<ModelPlacingMenuEnabledEvent>(OnModelPlacingMenuEnabledEvent);
            EventBus.StopListeningEvent<ModelPlacingMenuDisabledEvent>(OnModelPlacingMenuDisabledEvent);
            EventBus.StopListeningEvent<ControllerManagerInputFocusChangedEvent>(OnControllerManagerInputFocusChanged);
            EventBus.StopListeningEvent<ViverseRightHandPointToPortalPreviewEvent>(OnViverseRightHandPointToPortalPreviewEvent);
            EventBus.StopListeningEvent<ViverseLeftHandPointToPortalPreviewEvent>(OnViverseLeftHandPointToPortalPreviewEvent);
	        EventBus.StopListeningEvent<HideLaserPointerIn360ModeEvent>(OnHideLaserPointerIn360ModeEvent);
            EventBus.StopListeningEvent<HandTrackingPalmFlipEvent>(OnHandTrackingPalmFlipEvent);
            EventBus.StopListeningEvent<ScreenFader3D.ShowHideScreenFaderCubeBoxEvent>(OnScreenFaderCubeBoxShowHide);

            EventBus.StopListeningEvent<ViewerModeActiveLaserPointerEvent>(OnViewerModeActiveLaserPointerEvent);
            EventBus.StopListeningEvent<ViewerModeControlLaserRayVisibleEvent>(OnViewerModeControlLaserRayVisibleEvent);
        }

        #region Event Handlers
        /// <summary>
        /// Writes both predicate results and both flag dumps to the log. Evaluating the predicates
        /// here changes no state and opens or closes no pointer. It does read
        /// HandTrackingSystem.instance through the predicates.
        /// </summary>
        void OnStartUploadingCurrentLog(StartUploadingCurrentLogEvent theEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStartUploadingCurrentLog] Flush current state log.");
            bool needToReopenLeftLaserPointer = NeedToOpenLeftLaserPointer();
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStartUploadingCurrentLog] NeedToOpenLeftLaserPointer:" + needToReopenLeftLaserPointer.ToString());
            bool needToReopenRightLaserPointer = NeedToOpenRightLaserPointer();
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStartUploadingCurrentLog] NeedToOpenRightLaserPointer:" + needToReopenRightLaserPointer.ToString());

            string leftDebugString = PrepareLeftLaserPointerDebugString();
            string rightDebugString = PrepareRightLaserPointerDebugString();
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStartUploadingCurrentLog] Left laser pointer related information:" + leftDebugString);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStartUploadingCurrentLog] Right laser pointer related information:" + rightDebugString);
        }

        private void LogForDebugging()
        {
        }

        /// <summary>
        /// Adds one focused menu. The count is the only state changed, and it affects pointers only
        /// through the menu rule in the open predicates.
        /// </summary>
        void OnMenuFocus(MenuFocusEvent theEvent)
        {
            focusedMenuCount += 1;
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnMenuFocus] " + theEvent.menuName + " (Menu Count: " + focusedMenuCount + ")");
            LogForDebugging();
        }

        /// <summary>
        /// OverlayMenuFocusEvent is passed to OnMenuFocus, so it must convert to MenuFocusEvent.
        /// Each overlay focus therefore raises both counters. For example, one normal menu plus one
        /// overlay menu gives focusedMenuCount 2 and overlayMenuCount 1.
        /// </summary>
        void OnOverlayMenuFocus(OverlayMenuFocusEvent theEvent)
        {
            OnMenuFocus(theEvent);
            overlayMenuCount += 1;
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnOverlayMenuFocus] " + theEvent.menuName + " (Overlay Menu Count: " + overlayMenuCount + ")");
        }

        /// <summary>
        /// Subtracts one focused menu and logs an error when the count drops below zero, without
        /// clamping it. A count of -1 returns to 0 on the next focus event rather than 1, so later
        /// counts stay offset until leaves and focuses balance.
        /// </summary>
        void OnMenuLeaveFocus(MenuLeaveFocusEvent theEvent)
        {
            focusedMenuCount -= 1;
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnMenuLeaveFocus] " + theEvent.menuName + " (Menu Count: " + focusedMenuCount + ")");
            if (focusedMenuCount < 0)
            {
                Debug.LogError("[VRMeetingControllerLaserPointerManager::OnMenuLeaveFocus] Closing " + theEvent.menuName +
                      " make the menu number in the scene become " + focusedMenuCount + ". You need to check because something's wrong.");
            }
            LogForDebugging();
        }

        /// <summary>
        /// Calls the plain leave handler first, so both counters drop by one. Like the plain
        /// counter, the overlay counter is only logged when negative, not clamped.
        /// </summary>
        void OnOverlayMenuLeaveFocus(OverlayMenuLeaveFocusEvent theEvent)
        {
            OnMenuLeaveFocus(theEvent);
            overlayMenuCount -= 1;
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnOverlayMenuLeaveFocus] " + theEvent.menuName + " (Overlay Menu Count: " + overlayMenuCount + ")");
            if (overlayMenuCount < 0)
            {
                Debug.LogError("[VRMeetingControllerLaserPointerManager::OnOverlayMenuLeaveFocus] Closing " + theEvent.menuName +
                      " make the overlay menu number in the scene become " + overlayMenuCount + ". You need to check because something's wrong.");
            }
        }

        /// <summary>
        /// Two separate checks on handId. LEFT sets the left flag, RIGHT sets the right flag, and
        /// any other value leaves both unchanged.
        /// </summary>
        void OnDrawingPenEnable(DrawingPenEnableEvent theEvent)
        {
            if (theEvent.handId == Hand.LEFT)
            {
                isLeftDrawingPenEnabled = true;
            }
            if (theEvent.handId == Hand.RIGHT)
            {
                isRightDrawingPenEnabled = true;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnDrawingPenEnable] isLeftDrawingPenEnabled = " + isLeftDrawingPenEnabled);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnDrawingPenEnable] isRightDrawingPenEnabled = " + isRightDrawingPenEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Clears the drawing pen flag for the given hand. Any other hand value changes nothing.
        /// </summary>
        void OnDrawingPenDisable(DrawingPenDisableEvent theEvent)
        {
            if (theEvent.handId == Hand.LEFT)
            {
                isLeftDrawingPenEnabled = false;
            }
            if (theEvent.handId == Hand.RIGHT)
            {
                isRightDrawingPenEnabled = false;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnDrawingPenDisable] isLeftDrawingPenEnabled = " + isLeftDrawingPenEnabled);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnDrawingPenDisable] isRightDrawingPenEnabled = " + isRightDrawingPenEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Only RIGHT selects the right flag. Every other hand value, not just LEFT, sets the left
        /// teleporter flag.
        /// </summary>
        void OnStartSearchingTeleportingPoint(StartSearchingTeleportingPointEvent theEvent)
        {
            if (theEvent.hand == Hand.RIGHT)
            {
                isRightTeleporterEnabled = true;
            }
            else
            {
                isLeftTeleporterEnabled = true;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStartSearchingTeleportingPoint] isRightTeleporterEnabled = " + isRightTeleporterEnabled + " isLeftTeleporterEnabled = " + isLeftTeleporterEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Uses the same RIGHT-or-else-left split as the start handler.
        /// </summary>
        void OnStopSearchingTeleportingPoint(StopSearchingTeleportingPointEvent theEvent)
        {
            if (theEvent.hand == Hand.RIGHT)
            {
                isRightTeleporterEnabled = false;
            }
            else
            {
                isLeftTeleporterEnabled = false;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStopSearchingTeleportingPoint] isRightTeleporterEnabled = " + isRightTeleporterEnabled + " isLeftTeleporterEnabled = " + isLeftTeleporterEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Rotate mode reuses the teleporter flags, so it blocks the same pointer as teleport
        /// searching. Hand values other than RIGHT map to left.
        /// </summary>
        void OnStartRotateMode(StartRotateModeEvent theEvent)
        {
            if (theEvent.hand == Hand.RIGHT)
            {
                isRightTeleporterEnabled = true;
            }
            else
            {
                isLeftTeleporterEnabled = true;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStartRotateMode] isRightTeleporterEnabled = " + isRightTeleporterEnabled + " isLeftTeleporterEnabled = " + isLeftTeleporterEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Clears the same teleporter flag that the stop-search handler clears.
        /// </summary>
        void OnStopRotateMode(StopRotateModeEvent theEvent)
        {
            if (theEvent.hand == Hand.RIGHT)
            {
                isRightTeleporterEnabled = false;
            }
            else
            {
                isLeftTeleporterEnabled = false;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStopRotateMode] isRightTeleporterEnabled = " + isRightTeleporterEnabled + " isLeftTeleporterEnabled = " + isLeftTeleporterEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Marks that hand as near gizmo handles. LEFT and RIGHT are checked separately, and other
        /// values change nothing.
        /// </summary>
        void OnHandCloseGizmo(HandCloseGizmoEvent theEvent)
        {
            if (theEvent.handId == Hand.LEFT)
            {
                isLeftHandCloseGizmoHanles = true;
            }
            if (theEvent.handId == Hand.RIGHT)
            {
                isRightHandCloseGizmoHanles = true;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnHandCloseGizmo] isLeftHandCloseGizmoHanles = " + isLeftHandCloseGizmoHanles);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnHandCloseGizmo] isRightHandCloseGizmoHanles = " + isRightHandCloseGizmoHanles);
            LogForDebugging();
        }

        /// <summary>
        /// Clears only the proximity flag. A drag flag set by StartDragGizmoHandleEvent remains
        /// until EndDragGizmoHandleEvent.
        /// </summary>
        void OnHandLeaveGizmo(HandLeaveGizmoEvent theEvent)
        {
            if (theEvent.handId == Hand.LEFT)
            {
                isLeftHandCloseGizmoHanles = false;
            }
            if (theEvent.handId == Hand.RIGHT)
            {
                isRightHandCloseGizmoHanles = false;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnHandLeaveGizmo] isLeftHandCloseGizmoHanles = " + isLeftHandCloseGizmoHanles);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnHandLeaveGizmo] isRightHandCloseGizmoHanles = " + isRightHandCloseGizmoHanles);
            LogForDebugging();
        }

        /// <summary>
        /// Sets the drag flag for LEFT or RIGHT. It is independent of the proximity flag, and
        /// either flag alone blocks the pointer.
        /// </summary>
        void OnStartDragGizmoHandle(StartDragGizmoHandleEvent theEvent)
        {
            if (theEvent.handId == Hand.LEFT)
            {
                isLeftHandDraggingGizmoHandle = true;
            }
            if (theEvent.handId == Hand.RIGHT)
            {
                isRightHandDraggingGizmoHandle = true;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStartDragGizmoHandle] isLeftHandDraggingGizmoHandle = " + isLeftHandDraggingGizmoHandle);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnStartDragGizmoHandle] isRightHandDraggingGizmoHandle = " + isRightHandDraggingGizmoHandle);
            LogForDebugging();
        }

        /// <summary>
        /// Clears the drag flag for the given hand.
        /// </summary>
        void OnEndDragGizmoHandle(EndDragGizmoHandleEvent theEvent)
        {
            if (theEvent.handId == Hand.LEFT)
            {
                isLeftHandDraggingGizmoHandle = false;
            }
            if (theEvent.handId == Hand.RIGHT)
            {
                isRightHandDraggingGizmoHandle = false;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnEndDragGizmoHandle] isLeftHandDraggingGizmoHandle = " + isLeftHandDraggingGizmoHandle);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnEndDragGizmoHandle] isRightHandDraggingGizmoHandle = " + isRightHandDraggingGizmoHandle);
            LogForDebugging();
        }

        /// <summary>
        /// Clears the capturer flag for LEFT or RIGHT. Other values fall through the switch without
        /// a change.
        /// </summary>
        void OnDisableScreenCapture(DisableScreenCaptureEvent theEvent)
        {
            switch (theEvent.targetHand)
            {
                case Hand.LEFT:
                    isLeftScreenCapturerEnabled = false;
                    break;
                case Hand.RIGHT:
                    isRightScreenCapturerEnabled = false;
                    break;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnDisableScreenCapture] isLeftScreenCapturerEnabled = " + isLeftScreenCapturerEnabled +
                  ", isRightScreenCapturerEnabled = " + isRightScreenCapturerEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Sets the capturer flag for the target hand. This alone does not close the pointer,
        /// because the open predicates also need isScreenCaptureToolOnHand.
        /// </summary>
        void OnEnableScreenCapture(EnableScreenCaptureEvent theEvent)
        {
            switch (theEvent.targetHand)
            {
                case Hand.LEFT:
                    isLeftScreenCapturerEnabled = true;
                    break;
                case Hand.RIGHT:
                    isRightScreenCapturerEnabled = true;
                    break;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnEnableScreenCapture] isLeftScreenCapturerEnabled = " + isLeftScreenCapturerEnabled +
                  ", isRightScreenCapturerEnabled = " + isRightScreenCapturerEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Copies the holding state into the single shared flag. Since the flag is shared, holding
        /// the tool blocks whichever hand has its capturer enabled.
        /// </summary>
        void OnScreenCaptureHoldingSwitch(ScreenCaptureHoldingEvent theEvent)
        {
            isScreenCaptureToolOnHand = theEvent.isScreenCaptureToolOnHand;
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnScreenCaptureHoldingSwitch] isScreenCaptureToolOnHand = " + isScreenCaptureToolOnHand);
            LogForDebugging();
        }

        /// <summary>
        /// Copies the event's enable value, so the same event type turns the emoji controller on or
        /// off for LEFT or RIGHT.
        /// </summary>
        void OnEnableSelfEmojiController(EnableSelfEmojiControllerEvent theEvent)
        {
            switch (theEvent.handId)
            {
                case Hand.LEFT:
                    isLeftEmojiEnabled = theEvent.enable;
                    break;
                case Hand.RIGHT:
                    isRightEmojiEnabled = theEvent.enable;
                    break;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnEnableSelfEmojiController] isLeftEmojiEnabled = " + isLeftEmojiEnabled +
                  ", isRightEmojiEnabled = " + isRightEmojiEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Sets the laser pen flag for LEFT or RIGHT. Other hand values are ignored by the switch.
        /// </summary>
        void OnEnableSelfLaserPen(EnableSelfLaserPenEvent theEvent)
        {
            switch (theEvent.handId)
            {
                case Hand.LEFT:
                    isLeftLaserPenEnabled = true;
                    break;
                case Hand.RIGHT:
                    isRightLaserPenEnabled = true;
                    break;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnEnableSelfLaserPen] isLeftLaserPenEnabled = " + isLeftLaserPenEnabled +
                  ", isRightLaserPenEnabled = " + isRightLaserPenEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Clears the laser pen flag for the given hand.
        /// </summary>
        void OnDisableSelfLaserPen(DisableSelfLaserPenEvent theEvent)
        {
            switch (theEvent.handId)
            {
                case Hand.LEFT:
                    isLeftLaserPenEnabled = false;
                    break;
                case Hand.RIGHT:
                    isRightLaserPenEnabled = false;
                    break;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnDisableSelfLaserPen] isLeftLaserPenEnabled = " + isLeftLaserPenEnabled +
                  ", isRightLaserPenEnabled = " + isRightLaserPenEnabled);
            LogForDebugging();
        }

        void OnTriggerSelfLaserPen(TriggerSelfLaserPenEvent theEvent)
        {
            switch (theEvent.handId)
            {
                case Hand.LEFT:
                    isLeftLaserPenEnabled = theEvent.open;
                    break;
                case Hand.RIGHT:
                    isRightLaserPenEnabled = theEvent.open;
                    break;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnTriggerSelfLaserPen] isLeftLaserPenEnabled = " + isLeftLaserPenEnabled +
                  ", isRightLaserPenEnabled = " + isRightLaserPenEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Any touch state other than TouchStart clears the flag, so a later sync event with a
        /// different state releases both pointers.
        /// </summary>
        void OnHandshakeSyncEvent(HandshakeSyncEvent inEvent)
        {
            isHandshaking = (inEvent.touchState == TouchState.TouchStart);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnHandshakeSyncEvent] isHandshaking = " + isHandshaking);
        }

        /// <summary>
        /// Copies the show value for the given hand, so the same event both opens and closes the
        /// annotation tool flag.
        /// </summary>
        void OnPDSShowAnnotationToolEvent(PDSShowAnnotationToolEvent inEvent)
        {
            switch (inEvent.hand)
            {
                case Hand.LEFT:
                    isLeftAnnotationEnabled = inEvent.show;
                    break;
                case Hand.RIGHT:
                    isRightAnnotationEnabled = inEvent.show;
                    break;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSShowAnnotationToolEvent] isLeftAnnotationEnabled = " + isLeftAnnotationEnabled +
                  ", isRightAnnotationEnabled = " + isRightAnnotationEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Start of a grab-move on a new annotation. LEFT and RIGHT are handled by separate checks.
        /// </summary>
        void OnPDSNewAnnotationStartGrabMoveEvent(PDSNewAnnotationStartGrabMoveEvent inEvent)
        {
            if (inEvent.handId == Hand.LEFT)
            {
                isLeftHandGrabMoveAnnotation = true;
            }
            if (inEvent.handId == Hand.RIGHT)
            {
                isRightHandGrabMoveAnnotation = true;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSNewAnnotationStartGrabMoveEvent] isLeftHandGrabMoveAnnotation = " + isLeftHandGrabMoveAnnotation);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSNewAnnotationStartGrabMoveEvent] isRightHandGrabMoveAnnotation = " + isRightHandGrabMoveAnnotation);
            LogForDebugging();
        }

        /// <summary>
        /// End of a grab-move. It clears only the move flag, not the scale flag.
        /// </summary>
        void OnPDSNewAnnotationEndGrabMoveEvent(PDSNewAnnotationEndGrabMoveEvent inEvent)
        {
            if (inEvent.handId == Hand.LEFT)
            {
                isLeftHandGrabMoveAnnotation = false;
            }
            if (inEvent.handId == Hand.RIGHT)
            {
                isRightHandGrabMoveAnnotation = false;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSNewAnnotationEndGrabMoveEvent] isLeftHandGrabMoveAnnotation = " + isLeftHandGrabMoveAnnotation);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSNewAnnotationEndGrabMoveEvent] isRightHandGrabMoveAnnotation = " + isRightHandGrabMoveAnnotation);
            LogForDebugging();
        }

        /// <summary>
        /// Start of a grab-scale on a new annotation, tracked apart from grab-move.
        /// </summary>
        void OnPDSNewAnnotationStartGrabScaleEvent(PDSNewAnnotationStartGrabScaleEvent inEvent)
        {
            if (inEvent.handId == Hand.LEFT)
            {
                isLeftHandGrabScaleAnnotation = true;
            }
            if (inEvent.handId == Hand.RIGHT)
            {
                isRightHandGrabScaleAnnotation = true;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSNewAnnotationStartGrabScaleEvent] isLeftHandGrabScaleAnnotation = " + isLeftHandGrabScaleAnnotation);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSNewAnnotationStartGrabScaleEvent] isRightHandGrabScaleAnnotation = " + isRightHandGrabScaleAnnotation);
            LogForDebugging();
        }

        /// <summary>
        /// End of a grab-scale for the given hand.
        /// </summary>
        void OnPDSNewAnnotationEndGrabScaleEvent(PDSNewAnnotationEndGrabScaleEvent inEvent)
        {
            if (inEvent.handId == Hand.LEFT)
            {
                isLeftHandGrabScaleAnnotation = false;
            }
            if (inEvent.handId == Hand.RIGHT)
            {
                isRightHandGrabScaleAnnotation = false;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSNewAnnotationEndGrabScaleEvent] isLeftHandGrabScaleAnnotation = " + isLeftHandGrabScaleAnnotation);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSNewAnnotationEndGrabScaleEvent] isRightHandGrabScaleAnnotation = " + isRightHandGrabScaleAnnotation);
            LogForDebugging();
        }

        /// <summary>
        /// Logs the hand before changing state. Only RIGHT and LEFT set a flag, and other values
        /// are logged and ignored.
        /// </summary>
        void OnPDSStartDragUiEvent(PDSStartDragUiEvent inEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSStartDragUiEvent] hand = " + inEvent.dragHand);

            if (Hand.RIGHT == inEvent.dragHand)
            {
                isRightHandDraggingPdsUi = true;
            }
            else if (inEvent.dragHand == Hand.LEFT)
            {
                isLeftHandDraggingPdsUi = true;
            }
        }

        /// <summary>
        /// Clears the drag flag of the hand named in the event.
        /// </summary>
        void OnPDSEndDragUiEvent(PDSEndDragUiEvent inEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnPDSEndDragUiEvent] hand = " + inEvent.dragHand);

            if (Hand.RIGHT == inEvent.dragHand)
            {
                isRightHandDraggingPdsUi = false;
            }
            else if (inEvent.dragHand == Hand.LEFT)
            {
                isLeftHandDraggingPdsUi = false;
            }
        }

        /// <summary>
        /// Sets the model placing flag for the given hand.
        /// </summary>
        void OnModelPlacingMenuEnabledEvent(ModelPlacingMenuEnabledEvent inEvent)
        {
            if (inEvent.handId == Hand.LEFT)
            {
                isLeftHandModelPlacingPointerEnabled = true;
            }
            if (inEvent.handId == Hand.RIGHT)
            {
                isRightHandModelPlacingPointerEnabled = true;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnBeginPlaceModelEvent] isLeftHandModelPlacingPointerEnabled = " + isLeftHandModelPlacingPointerEnabled);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnBeginPlaceModelEvent] isRightHandModelPlacingPointerEnabled = " + isRightHandModelPlacingPointerEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Clears the model placing flag for the given hand.
        /// </summary>
        void OnModelPlacingMenuDisabledEvent(ModelPlacingMenuDisabledEvent inEvent)
        {
            if (inEvent.handId == Hand.LEFT)
            {
                isLeftHandModelPlacingPointerEnabled = false;
            }
            if (inEvent.handId == Hand.RIGHT)
            {
                isRightHandModelPlacingPointerEnabled = false;
            }
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnEndPlaceModelEvent] isLeftHandModelPlacingPointerEnabled = " + isLeftHandModelPlacingPointerEnabled);
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnEndPlaceModelEvent] isRightHandModelPlacingPointerEnabled = " + isRightHandModelPlacingPointerEnabled);
            LogForDebugging();
        }

        /// <summary>
        /// Copies the focus state. A false value closes both pointers on the next frame.
        /// </summary>
        void OnControllerManagerInputFocusChanged(ControllerManagerInputFocusChangedEvent theEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnControllerManagerInputFocusChanged] In focus: " + theEvent.inFocus);
            inInputFocus = theEvent.inFocus;
        }

        /// <summary>
        /// Copies isPoint into the right-hand portal preview flag. The left and right events are
        /// separate types.
        /// </summary>
        void OnViverseRightHandPointToPortalPreviewEvent(ViverseRightHandPointToPortalPreviewEvent inEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnViverseRightHandPointToPortalPreviewEvent] inEvent.isPoint : " + inEvent.isPoint);
            isRightHandPointToPortalPreview = inEvent.isPoint;
        }

        void OnViverseLeftHandPointToPortalPreviewEvent(ViverseLeftHandPointToPortalPreviewEvent inEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnViverseLeftHandPointToPortalPreviewEvent] inEvent.isPoint : " + inEvent.isPoint);
            isLeftHandPointToPortalPreview = inEvent.isPoint;
        }

        /// <summary>
        /// Copies isHide into the shared 360 flag. True closes both pointers.
        /// </summary>
        void OnHideLaserPointerIn360ModeEvent(HideLaserPointerIn360ModeEvent inEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnHideLaserPointerIn360ModeEvent] inEvent.isShow : " + inEvent.isHide);
            isHideIn360Video = inEvent.isHide;
        }

        /// <summary>
        /// Only RIGHT and LEFT update a flag. Other hand values are logged and ignored.
        /// </summary>
        void OnHandTrackingPalmFlipEvent(HandTrackingPalmFlipEvent inEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnHandTrackingPalmFlipEvent] handId: " + inEvent.handId + " isPalmFlip: " + inEvent.isPalmFlip);
            if (inEvent.handId == Hand.RIGHT)
            {
                isRightHandPalmFlip = inEvent.isPalmFlip;
            }
            else if (inEvent.handId == Hand.LEFT)
            {
                isLeftHandPalmFlip = inEvent.isPalmFlip;
            }
        }

        /// <summary>
        /// Copies the show state of the fader cube box into the shared flag.
        /// </summary>
        void OnScreenFaderCubeBoxShowHide(ScreenFader3D.ShowHideScreenFaderCubeBoxEvent theEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnScreenFaderCubeBoxShowHide] show: " + theEvent.show);
            isScreenFaderCubeBoxShowing = theEvent.show;
        }

        /// <summary>
        /// Updates viewer-mode permission for one hand. A false isActive keeps that pointer closed
        /// even when nothing else blocks it.
        /// </summary>
        void OnViewerModeActiveLaserPointerEvent(ViewerModeActiveLaserPointerEvent theEvent)
        {
            Debug.Log($"[VRMeetingControllerLaserPointerManager::ViewerModeActiveLaserPointerEvent] Hand:{theEvent.handId}, isActive:{theEvent.isActive}");
            if (theEvent.handId == Hand.RIGHT)
            {
                isViewerNeedLaserPointerRight = theEvent.isActive;
            }
            else if (theEvent.handId == Hand.LEFT)
            {
                isViewerNeedLaserPointerLeft = theEvent.isActive;
            }
        }

        /// <summary>
        /// Stores the inverse: isVisible true gives a hide flag of false, and CheckLaserPointer
        /// then passes true as both ray visibilities.
        /// </summary>
        void OnViewerModeControlLaserRayVisibleEvent(ViewerModeControlLaserRayVisibleEvent theEvent)
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::OnViewerModeControlLaserRayVisibleEvent] isVisible: " + theEvent.isVisible);
            isViewerHideLaserRayVisibility = !theEvent.isVisible;
        }

        #endregion

        /// <summary>
        /// Asks VRMeetingControllerModelManager.instance whether the pointer on the given side may
        /// be enabled only when that controller is the dominant hand. isRight false stands for the
        /// left side.
        /// </summary>
        private bool OnlyEnableWhenDominant(bool isRight)
        {
            return VRMeetingControllerModelManager.instance.IsOnlyEnableWhenDominant(isRight);
        }

        #region Handler Attached

        /// <summary>
        /// Applies the open decisions to the controllers and the hand-tracking hands. The defaults
        /// of true are not used by CheckLaserPointer, which always passes both values. If
        /// VRSystem.instance is null it returns before touching any pointer, leaving them as they
        /// were.
        /// </summary>
        private void ShowLaserPointer(bool openLeftLaserPointer = true, bool openRightLaserPointer = true)
        {
            // Should set this value before VRSystem::LeftControllerManager.EnableLaserPointer() and VRSystem::RightControllerManager.EnableLaserPointer()
            if (VRSystem.instance == null)
            {
                return;
            }

            // Layer masks are rewritten only when at least one pointer opens. When both close, the
            // previous masks remain until a pointer opens again.
            if (openLeftLaserPointer || openRightLaserPointer)
            {
                // With an overlay menu focused, the UI, UIExcludeFromScreenCapture and Avatar
                // layers are switched off and OverlayUI is switched on. With none focused, it is
                // the reverse. Because ILaserPointer is called statically, one mask setting serves
                // both hands.
                ILaserPointer.SetLayerMask("UI", !IsOverlayMenuFocused);
                ILaserPointer.SetLayerMask("UIExcludeFromScreenCapture", !IsOverlayMenuFocused);

                // HasInstance is checked before instance is read. During a private talk, avatars
                // are left out of the hit layers even when no overlay menu is focused.
                bool isPrivateTalking = VRMeeting.PrivateTalk.VRMeetingPrivateTalkManager.HasInstance && VRMeeting.PrivateTalk.VRMeetingPrivateTalkManager.instance.IsPrivateTalking();

                ILaserPointer.SetLayerMask("Avatar", !IsOverlayMenuFocused && !isPrivateTalking);
                ILaserPointer.SetLayerMask("OverlayUI", IsOverlayMenuFocused);
                ILaserPointer.SetMeshRendererLayerMask("MirrorCameraIgnore");
            }

            // One style for both controllers: NonVRLaserPointer in non-VR mode, otherwise
            // BentLaserPointer.
            LaserPointerStyle laserPointerStyle =
                VRSystem.instance.IsNonVRMode ? LaserPointerStyle.NonVRLaserPointer : LaserPointerStyle.BentLaserPointer;

            // Show or hide left hand laser pointer
            if (VRSystem.instance.LeftControllerManager != null)
            {
                // A controller pointer opens only when the request is true and hand tracking is
                // not detected. With tracked hands present, the controller pointer is disabled
                // even if the predicate asked for it.
                if (openLeftLaserPointer && !HandTrackingSystem.instance.IsDetectedHandTracking)
                {
                    // When the model manager reports dominant-only for this side and the left
                    // controller is not dominant, the pointer is disabled and the choice is
                    // logged. This happens again every frame while the condition holds.
                    if (OnlyEnableWhenDominant(false) && !VRSystem.instance.LeftControllerManager.isDominantHand)
                    {
                        VRSystem.instance.LeftControllerManager.DisableLaserPointer();
                        Debug.Log("[VRMeetingControllerLaserPointerManager::ShowLaserPointer disable for non dominmnt hand left]");
                    }
                    else
                    {
                        // The offset stays zero in non-VR mode. In VR it is read from
                        // VRMeetingControllerModelManager according to the controller's render
                        // model type.
                        Vector3 controllerLaserPointerOffset = Vector3.zero;
                        if (!VRSystem.instance.IsNonVRMode)
                        {
                            VRControllerRenderModelType renderModelType = VRSystem.instance.LeftControllerManager.GetRenderModelType();
                            switch (renderModelType)
                            {
                                // The default label shares the first branch, so any render model
                                // type not listed gets the same offset as the first case.
                                case VRControllerRenderModelType.Vive:
                                default:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.ViveLeftControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.Horus:
                                case VRControllerRenderModelType.Oculus:
                                case VRControllerRenderModelType.Index:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.JoystickLeftControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.Focus:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.FocusPlusLeftControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.FocusFinch:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.FocusFinchLeftControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.OculusQuest:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.QuestLeftControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.Phone:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.PacLeftControllerLaserPointerOffset;
                                        break;
                                    }
                            }
                        }
                        // Called every frame while the left pointer stays open, with the offset
                        // and style worked out above.
                        VRSystem.instance.LeftControllerManager.EnableLaserPointer(controllerLaserPointerOffset, laserPointerStyle);
                    }
                }
                else
                {
                    VRSystem.instance.LeftControllerManager.DisableLaserPointer();
                }
            }


            // Show or hide right hand laser pointer
            if (VRSystem.instance.RightControllerManager != null)
            {
                // Right controller path. Hand-tracking detection and the dominant-hand rule gate
                // it the same way as the left path.
                if (openRightLaserPointer && !HandTrackingSystem.instance.IsDetectedHandTracking)
                {
                    if (OnlyEnableWhenDominant(true) && !VRSystem.instance.RightControllerManager.isDominantHand)
                    {
                        VRSystem.instance.RightControllerManager.DisableLaserPointer();
                        Debug.Log("[VRMeetingControllerLaserPointerManager::ShowLaserPointer disable for non dominmnt hand right]");
                    }
                    else
                    {
                        Vector3 controllerLaserPointerOffset = Vector3.zero;
                        if (!VRSystem.instance.IsNonVRMode)
                        {
                            VRControllerRenderModelType renderModelType = VRSystem.instance.RightControllerManager.GetRenderModelType();
                            // The case order differs from the left switch but the mapping is the
                            // same, with the right-hand offset constants.
                            switch (renderModelType)
                            {
                                case VRControllerRenderModelType.Vive:
                                default:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.ViveRightControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.Oculus:
                                case VRControllerRenderModelType.Index:
                                case VRControllerRenderModelType.Horus:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.JoystickRightControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.Focus:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.FocusPlusRightControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.FocusFinch:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.FocusFinchRightControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.OculusQuest:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.QuestRightControllerLaserPointerOffset;
                                        break;
                                    }
                                case VRControllerRenderModelType.Phone:
                                    {
                                        controllerLaserPointerOffset = VRMeetingControllerModelManager.PacRightControllerLaserPointerOffset;
                                        break;
                                    }
                            }
                        }
                        // Called every frame while the right pointer stays open.
                        VRSystem.instance.RightControllerManager.EnableLaserPointer(controllerLaserPointerOffset, laserPointerStyle);
                    }
                }
                else
                {
                    VRSystem.instance.RightControllerManager.DisableLaserPointer();
                }
            }


            // Show or hide hand tracking ray
            {
                // The hand-tracking rays use a fixed style. They are enabled from the same open
                // decisions but are not gated on IsDetectedHandTracking; the only extra check is
                // that hand touch is off. Detection is already part of the open predicates,
                // through the IsHandDetected clause.
                HandLaserPointerStyle handLaserPointerStyle = HandLaserPointerStyle.CustomizedStyle_Omni3;

                // While hand touch input is enabled, both hand rays are disabled whatever the open
                // decisions say.
                if (openLeftLaserPointer && !HandTrackingSystem.instance.Input.IsEnableHandTouch)
                {
                    HandTrackingSystem.instance.LeftHandManager.EnableLaserPointer(handLaserPointerStyle);
                }
                else
                {
                    HandTrackingSystem.instance.LeftHandManager.DisableLaserPointer();
                }

                if (openRightLaserPointer && !HandTrackingSystem.instance.Input.IsEnableHandTouch)
                {
                    HandTrackingSystem.instance.RightHandManager.EnableLaserPointer(handLaserPointerStyle);
                }
                else
                {
                    HandTrackingSystem.instance.RightHandManager.DisableLaserPointer();
                }
            }

        }

        /// <summary>
        /// Sends the visibility values to all four pointer owners. Each controller or hand manager
        /// is null-checked on its own, while VRSystem.instance is checked first and
        /// HandTrackingSystem.instance is read without a check.
        /// </summary>
        private void SetLaserPointerRayVisibility(bool leftRayVisible, bool rightRayVisible)
        {
            if (VRSystem.instance == null)
            {
                return;
            }

            if (VRSystem.instance.LeftControllerManager != null)
            {
                VRSystem.instance.LeftControllerManager.SetLaserPointerRayVisible(leftRayVisible);
            }
            if (VRSystem.instance.RightControllerManager != null)
            {
                VRSystem.instance.RightControllerManager.SetLaserPointerRayVisible(rightRayVisible);
            }
            if (HandTrackingSystem.instance.LeftHandManager != null)
            {
                HandTrackingSystem.instance.LeftHandManager.SetLaserPointerRayVisible(leftRayVisible);
            }
            if (HandTrackingSystem.instance.RightHandManager != null)
            {
                HandTrackingSystem.instance.RightHandManager.SetLaserPointerRayVisible(rightRayVisible);
            }
        }

        /// <summary>
        /// Exposes the overlay counter. A result above zero means IsOverlayMenuFocused is true.
        /// </summary>
        public int GetCurrentOverlayMenuCount()
        {
            return overlayMenuCount;
        }

        /// <summary>
        /// Resets the per-tool blocking flags at once, without waiting for each tool's own stop
        /// event. Menu counters, input focus, portal preview, 360 hide, fader, tool holding and
        /// viewer-mode flags keep their values. The pointers reopen on the next Update if those
        /// remaining conditions allow it.
        /// </summary>
        public void CloseAllTools()
        {
            Debug.Log("[VRMeetingControllerLaserPointerManager::CloseAllTools]");

            // The shared handshake flag is cleared along with the per-hand tool flags, so a later
            // HandshakeSyncEvent with TouchStart is needed to block both pointers again.
            isHandshaking = false;

            isLeftTeleporterEnabled = false;
            isRightTeleporterEnabled = false;

            isLeftScreenCapturerEnabled = false;
            isRightScreenCapturerEnabled = false;

            isLeftLaserPenEnabled = false;
            isRightLaserPenEnabled = false;

            isLeftDrawingPenEnabled = false;
            isRightDrawingPenEnabled = false;

            isLeftEmojiEnabled = false;
            isRightEmojiEnabled = false;

            isLeftHandCloseGizmoHanles = false;
            isRightHandCloseGizmoHanles = false;

            isLeftHandDraggingGizmoHandle = false;
            isRightHandDraggingGizmoHandle = false;

            isLeftAnnotationEnabled = false;
            isRightAnnotationEnabled = false;

            isLeftHandGrabMoveAnnotation = false;
            isRightHandGrabMoveAnnotation = false;
            isLeftHandGrabScaleAnnotation = false;
            isRightHandGrabScaleAnnotation = false;

            isLeftHandModelPlacingPointerEnabled = false;
            isRightHandModelPlacingPointerEnabled = false;

            isLeftHandDraggingPdsUi = false;
            isRightHandDraggingPdsUi = false;

            // Palm flip is cleared here as well, although hand tracking sets it rather than a
            // tool. A later HandTrackingPalmFlipEvent sets it again.
            isLeftHandPalmFlip = false;
            isRightHandPalmFlip = false;
        }
        #endregion
    }
}
