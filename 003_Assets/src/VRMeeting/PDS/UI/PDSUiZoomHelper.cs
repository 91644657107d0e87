/*
 * Pans and zooms a UI RectTransform inside its parent's plane. Input can come from VR controllers,
 * hand-tracking rays or a phone-style touchpad, and every change is reported through four callback
 * lists. A press starts a drag: the press handler records which controller or hand ray owns it and
 * an offset, then Update casts that ray onto the parent plane each frame and moves the content so
 * the grabbed point stays under the ray, clamped to limits derived from the current size and
 * scale. While a press is held, touchpad up and down are bound to small zoom increments. While
 * only hovering, the touchpad directions (or, on a phone-type controller, a single touch-swipe
 * command) are bound to panning, and each mode unregisters the other's commands. Zoom changes
 * rebuild the pan limits, and the release paths clear the drag owner and fire the drag-end
 * callbacks.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using CommonComponent;

using VRMeeting;
using VRMeeting.Commands;
using VRMeeting.Events;
using VRMeeting.Events.UI;

using CommonComponent.HandTracking;
using VRMeeting.HandTracking;

using VRMeeting.PDS.UI.HandTracking;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// Needs to sit on an object with a RectTransform and to have parentTransform assigned, because
    /// the press handler and Update dereference it. The press, release and hover handlers are
    /// public and driven from outside. Update carries an active drag between press and release.
    /// </summary>
    public class PDSUiZoomHelper : MonoBehaviour
    {
        /// <summary>
        /// Amount added to or subtracted from both scale axes on each ZoomIn or ZoomOut call; with
        /// the default, one call takes a scale of 1 to 1.006.
        /// </summary>
        [SerializeField] private float zoomSpeed = 0.006f;
        /// <summary>
        /// Upper bound for every zoom path. ZoomIn, ZoomInStep and ZoomTo set both axes to this
        /// value once scale x reaches it, so 7.999 plus one 0.006 increment becomes 8.
        /// </summary>
        [SerializeField] private float zoomMax = 8f;
        /// <summary>
        /// Lower bound for zoom. ZoomOut tests with a strict less-than, while ZoomTo and
        /// ZoomOutStep use less-or-equal; all three end with both axes set to this value.
        /// </summary>
        [SerializeField] private float zoomMin = 0.0625f;

        /// <summary>
        /// Local distance the content shifts per touchpad move callback. OnEnable multiplies it by
        /// five once for a phone-type controller, so the default 2 becomes 10.
        /// </summary>
        [SerializeField] private float moveStep = 2f;

        /// <summary>
        /// Ascending ladder of 14 preset scales used by ZoomInStep and ZoomOutStep. The neighbour
        /// lookups depend on this order, and a step down from the top entry returns index 12, which
        /// is 4.
        /// </summary>
        private float[] zoomSteps = new float[]
        {
            0.0625f, 
            0.125f, 
            0.25f,
            0.333f,
            0.5f, 
            0.667f,
            0.75f, 
            1f, 
            1.25f,
            1.5f,
            2f,
            3f,
            4f, 
            8f,
        };

        /// <summary>
        /// This object's own transform, cached in Awake. Every pan and zoom writes its
        /// localPosition and localScale, and each method that uses it checks for null first, so
        /// calls made before Awake change nothing.
        /// </summary>
        private Transform cachedTransform = null;
        /// <summary>
        /// Defines the drag plane: it passes through this transform's position with a normal
        /// opposite its forward. Ray hits are converted into its local space before being applied
        /// as the content's localPosition.
        /// </summary>
        [SerializeField] private Transform parentTransform = null;
        /// <summary>
        /// When false, any pan attempt while scale x is 1 or less puts the content back at the
        /// origin instead of moving it.
        /// </summary>
        [SerializeField] private bool canMoveWhenScaleSmallerThanOne;
        /// <summary>
        /// RectTransform of this same object, so its localScale is the zoom scale; sizeDelta times
        /// that scale gives the pan limits.
        /// </summary>
        private RectTransform targetRect = null;

        /// <summary>
        /// Symmetric pan bounds in parent-local units. CalcMoveLimit overwrites them in Awake and
        /// after zoom changes, so these starting values remain only if the RectTransform is
        /// missing.
        /// </summary>
        private float moveXMax = 500f;
        private float moveXMin = -500f;
        private float moveYMax = 200f;
        private float moveYMin = -200f;

        /// <summary>
        /// Record which hand's press began the current drag. A press on one hand does not take
        /// ownership while the other hand's flag is set, so the press handler never sets both.
        /// </summary>
        private bool isRightControllerPressDown = false;
        private bool isLeftControllerPressDown = false;
        private bool isRightControllerHover = false;
        private bool isLeftControllerHover = false;

        /// <summary>
        /// Owner of the current drag: a controller for tracked controllers, or a hand manager for
        /// hand-tracking rays. The press handler clears both and sets at most one, and Update
        /// returns at once while both are null.
        /// </summary>
        private IControllerManager draggingController = null;
        private IHandTrackingHandManager draggingHandController = null;
        /// <summary>
        /// Content localPosition minus the grab point in parent space, captured at press time so
        /// later frames keep the same point of the content under the ray.
        /// </summary>
        private Vector3 startDraggingOffset = Vector3.zero;

        /// <summary>
        /// Signature shared by all four callback lists: localPosition x and y, then localScale x
        /// and y, read after the change has been applied.
        /// </summary>
        public delegate void PDSUiImageChangeDelegate(float inX, float inY, float inScaleX, float inScaleY);
        /// <summary>
        /// Plain lists with no duplicate check, so a delegate added twice runs twice per event.
        /// Null entries are skipped when invoking, and OnDestroy empties all four lists.
        /// </summary>
        private List<PDSUiImageChangeDelegate> dragStartCbs = new List<PDSUiImageChangeDelegate>();
        private List<PDSUiImageChangeDelegate> dragEndCbs = new List<PDSUiImageChangeDelegate>();
        private List<PDSUiImageChangeDelegate> dragUpdateCbs = new List<PDSUiImageChangeDelegate>();
        private List<PDSUiImageChangeDelegate> zoomUpdateCbs = new List<PDSUiImageChangeDelegate>();

        /// <summary>
        /// Each flag records whether the matching command set is currently registered with the
        /// hotkey manager. The register and unregister paths test and flip it, so a command is not
        /// registered twice or removed when absent.
        /// </summary>
        private bool isZoomCmdForRightHandRegistered = false;
        private PDSUiImageZoomInCommand touchPadZoomInCmdForRightHand = null;
        private PDSUiImageZoomOutCommand touchPadZoomOutCmdForRightHand = null;
        private bool isMoveCmdForRightHandRegistered = false;
        private PDSUiImageMoveUpCommand touchPadMoveUpCmdForRightHand = null;
        private PDSUiImageMoveDownCommand touchPadMoveDownCmdForRightHand = null;
        private PDSUiImageMoveRightCommand touchPadMoveRightCmdForRightHand = null;
        private PDSUiImageMoveLeftCommand touchPadMoveLeftCmdForRightHand = null;
        private bool isZoomCmdForLeftHandRegistered = false;
        private PDSUiImageZoomInCommand touchPadZoomInCmdForLeftHand = null;
        private PDSUiImageZoomOutCommand touchPadZoomOutCmdForLeftHand = null;
        private bool isMoveCmdForLeftHandRegistered = false;
        private PDSUiImageMoveUpCommand touchPadMoveUpCmdForLeftHand = null;
        private PDSUiImageMoveDownCommand touchPadMoveDownCmdForLeftHand = null;
        private PDSUiImageMoveRightCommand touchPadMoveRightCmdForLeftHand = null;
        private PDSUiImageMoveLeftCommand touchPadMoveLeftCmdForLeftHand = null;

        /// <summary>
        /// One touch command shared by both hands on phone-type controllers. It is created when
        /// hovering begins and dropped on hover exit, or when a press happens while hovering.
        /// </summary>
        private PACTouchCommand pacTouchCommand = null;

        private bool isHandTrackingCmdForRightHandRegistered = false;
        private bool isHandTrackingCmdForLeftHandRegistered = false;
        private PDSUiZoomHandGestureCommand rightHandGestureCmd = null;
        private PDSUiZoomHandGestureCommand leftHandGestureCmd = null;

        private VRMeeting.HandTracking.GestureChecker pdsUiContentGestureCheckerForRightHand = null;
        private VRMeeting.HandTracking.GestureChecker pdsUiContentGestureCheckerForLeftHand = null;

        /// <summary>
        /// Gate for the public press, release and hover handlers, which return early when it is
        /// false. Update does not read it.
        /// </summary>
        private bool allow = true;

        //--- PAC controller's touch input
        private Vector2 previousPoint = Vector2.zero;
        /// <summary>
        /// Converts a touchpad delta to local movement. Combined with the sign of the delta in
        /// OnPacTouch, the content follows the finger: a swipe of +0.1 in x moves it +6 units.
        /// </summary>
        private float swipeMoveMag = -60f;
        /// <summary>
        /// Guards the five-fold moveStep increase in OnEnable so repeated enable cycles do not
        /// compound it (2, 10, 50 and so on).
        /// </summary>
        private bool isMoveStepEnlarged = false;

        public bool Allow
        {
            set { allow = value; }
            get { return allow; }
        }

        /// <summary>
        /// Caches the transform and RectTransform and sets the first pan limits from the starting
        /// size and scale. Without a RectTransform, CalcMoveLimit returns early and the field
        /// defaults stay in force.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[PDSUiZoomHelper][Awake][Enter]");
            cachedTransform = transform;
            // RectTransform is looked up on this same object, which is why its localScale tracks
            // the zoom applied through cachedTransform.
            targetRect = GetComponent<RectTransform>();
            if (null == targetRect)
            {
                Debug.LogError("[PDSUiZoomHelper][Awake] targetRect is null");
            }
            // Limits are derived here so a drag or pan before any zoom is already clamped to the
            // current size.
            CalcMoveLimit();
            Debug.Log("[PDSUiZoomHelper][Awake][Leave]");
        }

        private void OnEnable()
        {
            //--- [20211230] Improve for PAC: enlarge the move step
            var tempControllerManager = VRSystem.instance.RightControllerManager;
            // The right controller manager is checked first; the left one is used only when there
            // is no right manager.
            if (null == tempControllerManager)
            {
                tempControllerManager = VRSystem.instance.LeftControllerManager;
            }
            // The check runs on every enable, but the flag makes the step increase happen once for
            // the component's lifetime.
            if (!isMoveStepEnlarged && null != tempControllerManager && VRControllerRenderModelType.Phone == tempControllerManager.GetRenderModelType())
            {
                Debug.Log("[PDSUiZoomHelper][OnEnable] it's PAC controller, enlarge the move step");
                moveStep *= 5f;
                isMoveStepEnlarged = true;
            }
        }

        /// <summary>
        /// Starts a drag for the pressing hand. It records the drag owner, binds touchpad up and
        /// down to zoom, removes touchpad move bindings, notifies drag-start callbacks, and finally
        /// captures the grab offset that Update uses. A press from one hand while the other is down
        /// skips ownership but still reaches the offset capture, which then uses whatever owner is
        /// already stored.
        /// </summary>
        public void OnButtonPressDown(Hand inHand, InputInfo inInfo)
        {
            if (!allow)
            {
                Debug.Log("[PDSUiZoomHelper][OnButtonPressDown] allow : " + allow);
                return;
            }

            Debug.Log("[PDSUiZoomHelper][OnButtonPressDown] inHand : " + inHand);

            // Right and left branches mirror each other; each runs only when the opposite hand
            // holds no press.
            if (Hand.RIGHT == inHand)
            {
                if (!isLeftControllerPressDown)
                {
                    // The press flag is set before the owner lookup. If the lookup fails below,
                    // the method returns with this flag set but no owner, so Update stays idle.
                    isRightControllerPressDown = true;

                    // Both owners are cleared first so a stale owner from a previous drag cannot
                    // remain alongside the new one.
                    draggingController = null;
                    draggingHandController = null;
                    // A physical controller is preferred over a hand-tracking ray when both are
                    // present.
                    if (null != inInfo.RightControl.controlManager)
                    {
                        draggingController = inInfo.RightControl.controlManager;
                        Debug.Log("[PDSUiZoomHelper][OnButtonPressDown] Assign draggingController");
                    }
                    else if (null != inInfo.RightControl.handManager)
                    {
                        Debug.Log("[PDSUiZoomHelper][OnButtonPressDown] controlManager is null, should be hand tracking controller");
                        draggingHandController = inInfo.RightControl.handManager;
                    }
                    else
                    {
                        Debug.LogError("[PDSUiZoomHelper][OnButtonPressDown] Both controlManager and handManager are null!");
                        return;
                    }

                    //----- Improve Hubble with 3Dof controller
                    if (VRHeadSetDevice.Hubble == VRSystem.instance.CurrentHeadSetDevice &&
                            null != VRSystem.instance.RightControllerManager && 
                            VRControllerTracking.Trackable3Dof == VRSystem.instance.RightControllerManager.TrackingType())
                    {
                        Debug.Log("[PDSUiZoomHelper][OnButtonPressDown] This is Hubble with 3Dof controller, no need to reg zoom commands");
                    }
                    else
                    {
                        // Zoom commands are created and registered at most once until a release
                        // unregisters them; for the Hubble headset with a 3DoF right controller,
                        // the branch above skips zoom binding entirely.
                        if (!isZoomCmdForRightHandRegistered)
                        {
                            CreateZoomCommands(Hand.RIGHT);
                            // Registered with TriggerHand.Either on the hotkey manager while the
                            // command object itself carries RightOnly. Touchpad up zooms in and
                            // touchpad down zooms out.
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(touchPadZoomInCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.Either);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(touchPadZoomOutCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.Either);
                            isZoomCmdForRightHandRegistered = true;
                        }
                    }

                    // For non-phone controllers, both hands' touchpad move bindings are removed
                    // because up and down now belong to zoom. The phone touch command is not
                    // touched here.
                    if (!IsControllerPAC())
                    {
                        UnregisterRightHandMoveCommands();
                        UnregisterLeftHandMoveCommands();
                    }

                    // Drag-start callbacks receive the position and scale from before any drag
                    // movement.
                    if (null != draggingController || null != draggingHandController)
                    {
                        if (null != dragStartCbs)
                        {
                            for (int i = 0; i < dragStartCbs.Count; ++i)
                            {
                                if (null != dragStartCbs[i])
                                {
                                    dragStartCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                                }
                            }
                        }
                    }
                }
            }
            else if (Hand.LEFT == inHand)
            {
                // Left-hand branch: the same sequence as the right branch, using the left control
                // data and the left headset check.
                if (!isRightControllerPressDown)
                {
                    isLeftControllerPressDown = true;

                    draggingController = null;
                    draggingHandController = null;
                    if (null != inInfo.LeftControl.controlManager)
                    {
                        draggingController = inInfo.LeftControl.controlManager;
                        Debug.Log("[PDSUiZoomHelper][OnButtonPressDown] Assign draggingController");
                    }
                    else if (null != inInfo.LeftControl.handManager)
                    {
                        Debug.Log("[PDSUiZoomHelper][OnButtonPressDown] controlManager is null, should be hand tracking controller");
                        draggingHandController = inInfo.LeftControl.handManager;
                    }
                    else
                    {
                        Debug.LogError("[PDSUiZoomHelper][OnButtonPressDown] Both controlManager and handManager are null!");
                        return;
                    }

                    //----- Improve Hubble with 3Dof controller
                    if (VRHeadSetDevice.Hubble == VRSystem.instance.CurrentHeadSetDevice &&
                            null != VRSystem.instance.LeftControllerManager && 
                            VRControllerTracking.Trackable3Dof == VRSystem.instance.LeftControllerManager.TrackingType())
                    {
                        Debug.Log("[PDSUiZoomHelper][OnButtonPressDown] This is Hubble with 3Dof controller, no need to reg zoom commands");
                    }
                    else
                    {
                        // Same once-per-press guard as the right hand, keyed on the left flag.
                        if (!isZoomCmdForLeftHandRegistered)
                        {
                            CreateZoomCommands(Hand.LEFT);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(touchPadZoomInCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.Either);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(touchPadZoomOutCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.Either);
                            isZoomCmdForLeftHandRegistered = true;
                        }
                    }

                    // As on the right, touchpad move bindings for both hands are cleared for
                    // non-phone controllers.
                    if (!IsControllerPAC())
                    {
                        UnregisterRightHandMoveCommands();
                        UnregisterLeftHandMoveCommands();
                    }

                    if (null != draggingController || null != draggingHandController)
                    {
                        if (null != dragStartCbs)
                        {
                            for (int i = 0; i < dragStartCbs.Count; ++i)
                            {
                                if (null != dragStartCbs[i])
                                {
                                    dragStartCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                                }
                            }
                        }
                    }
                }
            }

            // Shared by both hands: derives the grab offset from the owner's ray, so the content
            // does not jump when the drag starts.
            if (null != draggingController || null != draggingHandController)
            {
                // Taken from the parent on each press and each frame, so a moved or rotated parent
                // carries the drag plane with it.
                Vector3 tempPlaneNormalForDraggingUi = -(parentTransform.forward);
                Transform tempDraggingTransform = null;
                // A controller drags with its controller object; a hand-tracking drag uses its
                // hand ray object. Both supply an origin and forward direction.
                if (null != draggingController)
                {
                    tempDraggingTransform = draggingController.ControllerObj.transform;
                }
                else
                {
                    tempDraggingTransform = draggingHandController.HandRayObj.transform;
                }
                Vector3 tempDraggingRayOrigin = tempDraggingTransform.position;
                Vector3 tempDraggingRayDir = tempDraggingTransform.forward;

                // One-element buffer: the physics query only needs to report that the ray hit
                // something. With no hit, no offset is captured and the previous offset remains.
                RaycastHit[] tempHitArray = new RaycastHit[1];
                if (Physics.RaycastNonAlloc(tempDraggingRayOrigin, tempDraggingRayDir, tempHitArray) > 0)
                {
                    Vector3 tempDraggingInitPos = tempHitArray[0].point;
                    // The out value replaces the physics hit point, so the offset is measured on
                    // the parent plane rather than on whichever collider was hit.
                    if (!IsRayIntersectWithPlane(tempDraggingRayOrigin, tempDraggingRayDir, parentTransform.position, tempPlaneNormalForDraggingUi, out tempDraggingInitPos))
                    {
                        Debug.LogError("[PDSUiZoomHelper][OnButtonPressDown] Fatal error, user click on the UI but the controller ray didn't hit the UI plane");
                    }
                    Vector3 tempTransformInitPos = parentTransform.InverseTransformPoint(tempDraggingInitPos);
                    Vector3 tempCurrentTransformLocalPos = cachedTransform.localPosition;
                    // Only x and y are kept. With the content at local (100, 0) and the grab point
                    // at (40, 10), the offset is (60, -10); a later hit at (90, 30) in Update then
                    // places the content at (150, 20) before clamping.
                    startDraggingOffset = new Vector3(tempCurrentTransformLocalPos.x - tempTransformInitPos.x, tempCurrentTransformLocalPos.y - tempTransformInitPos.y, 0f);
                    Debug.Log("[PDSUiZoomHelper][OnButtonPressDown] tempDraggingInitPos : " + tempTransformInitPos + ", tempTransformInitPos : " + tempCurrentTransformLocalPos);
                }
            }
        }

        /// <summary>
        /// Public release entry. The shared work, also used by Update's polling, lives in
        /// OnButtonPressUpNoMatterHovering.
        /// </summary>
        public void OnButtonPressUp(Hand inHand, InputInfo inInfo)
        {
            if (!allow)
            {
                Debug.Log("[PDSUiZoomHelper][OnButtonPressUp] allow : " + allow);
                return;
            }

            Debug.Log("[PDSUiZoomHelper][OnButtonPressUp][Enter] inHand : " + inHand);

            //---------[20211212] Unregister zoom command no matter the controller is hovering the UI plane or not
            OnButtonPressUpNoMatterHovering(inHand);

            Debug.Log("[PDSUiZoomHelper][OnButtonPressUp][Leave]");
        }

        /// <summary>
        /// Ends the drag for the given hand: unbinds that hand's zoom commands, clears its press
        /// flag, drops the drag owner and fires drag-end callbacks with the final position and
        /// scale. A release from a hand with no recorded press does nothing, except on a phone-type
        /// controller, where it still unbinds zoom and fires drag end.
        /// </summary>
        public void OnButtonPressUpNoMatterHovering(Hand inHand)
        {
            if (!allow)
            {
                Debug.Log("[PDSUiZoomHelper][OnButtonPressUpNoMatterHovering] allow : " + allow);
                return;
            }

            Debug.Log("[PDSUiZoomHelper][OnButtonPressUpNoMatterHovering][Enter] inHand : " + inHand);

            // Set only on paths that actually end a drag, so a release from a hand that never
            // pressed fires no drag-end on non-phone controllers.
            bool tempShouldSendDragEnd = false;

            if (Hand.RIGHT == inHand)
            {
                Debug.Log("[PDSUiZoomHelper][OnButtonPressUpNoMatterHovering] isRightControllerPressDown : " + isRightControllerPressDown);
                // Zoom bindings are removed before the flag is cleared; the other hand's zoom
                // bindings and press flag are not changed.
                if (isRightControllerPressDown)
                {
                    tempShouldSendDragEnd = true;
                    UnregisterRightHandZoomCommands();

                    isRightControllerPressDown = false;
                }
                else
                {
                    Debug.LogError("[PDSUiZoomHelper][OnButtonPressUpNoMatterHovering] isRightControllerPressDown flag is false, but detected user press up");

                    //--- Dirty workaround for PAC: sometimes there will be no press down event
                    if (IsControllerPAC())
                    {
                        Debug.Log("[PDSUiZoomHelper][OnButtonPressUpNoMatterHovering] Workaround for PAC, event not detected press down, once detected press up, send out the movement message.");
                        tempShouldSendDragEnd = true;
                        UnregisterRightHandZoomCommands();
                    }
                }
            }
            else if (Hand.LEFT == inHand)
            {
                Debug.Log("[PDSUiZoomHelper][OnButtonPressUpNoMatterHovering] isLeftControllerPressDown : " + isLeftControllerPressDown);
                if (isLeftControllerPressDown)
                {
                    tempShouldSendDragEnd = true;
                    UnregisterLeftHandZoomCommands();

                    isLeftControllerPressDown = false;
                }
                else
                {
                    Debug.LogError("[PDSUiZoomHelper][OnButtonPressUpNoMatterHovering] isLeftControllerPressDown flag is false, but detected user press up");

                    //--- Dirty workaround for PAC: sometimes there will be no press down event
                    if (IsControllerPAC())
                    {
                        Debug.Log("[PDSUiZoomHelper][OnButtonPressUpNoMatterHovering] Workaround for PAC, event not detected press down, once detected press up, send out the movement message.");
                        tempShouldSendDragEnd = true;
                        UnregisterLeftHandZoomCommands();
                    }
                }
            }

            // Clearing both owners makes Update return early from the next frame on, even if the
            // other hand's press flag is still set.
            if (tempShouldSendDragEnd)
            {
                draggingController = null;
                draggingHandController = null;
                ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            }

            Debug.Log("[PDSUiZoomHelper][OnButtonPressUpNoMatterHovering][Leave]");
        }

        public void OnEverySingleHandHoverEnter(Hand inHand, InputInfo inInfo)
        {
        }

        /// <summary>
        /// Called while a hand hovers the content; switches the touchpad between two modes. While
        /// any press is held, it removes move bindings so the touchpad serves zoom. Otherwise it
        /// installs move bindings for the hovering hand once. On phone-type controllers the move
        /// binding is the shared touch command, and hover start and end events are raised on the
        /// EventBus.
        /// </summary>
        public void OnEverySingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
            if (!allow)
            {
                Debug.Log("[PDSUiZoomHelper][OnEverySingleHandHoverStay] allow : " + allow);
                return;
            }

            if (Hand.RIGHT == inHand)
            {
                isRightControllerHover = true;
            }
            else if (Hand.LEFT == inHand)
            {
                isLeftControllerHover = true;
            }
            else
            {
                Debug.LogError("[PDSUiZoomHelper][OnEverySingleHandHoverStay] Unknown hand : " + inHand);
            }

            // Press active: remove move bindings from any hand that has them, leaving the touchpad
            // to the zoom commands registered at press.
            if (isRightControllerPressDown || isLeftControllerPressDown)
            {
                // Non-phone path unregisters all four right-hand directions with RightOnly,
                // matching how they were registered, before releasing the command objects.
                if (isMoveCmdForRightHandRegistered)
                {
                    if (IsControllerPAC())
                    {
                        UnregisterPacMovementCommand(inHand);
                        DestroyMoveCommandForPac(inHand);
                        VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent tempEvent = new VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent(inHand);
                        EventBus.TriggerEvent<VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent>(tempEvent);
                    }
                    else
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(touchPadMoveUpCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(touchPadMoveDownCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(touchPadMoveRightCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(touchPadMoveLeftCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                        DestroyMoveCommands(Hand.RIGHT);
                    }

                    isMoveCmdForRightHandRegistered = false;

                    SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isMoveCmdForRightHandRegistered);

                    SetTeleportEnableOnPac(!isMoveCmdForRightHandRegistered);
                }

                // Same teardown for the left hand's bindings, with LeftOnly.
                if (isMoveCmdForLeftHandRegistered)
                {
                    if (IsControllerPAC())
                    {
                        UnregisterPacMovementCommand(inHand);
                        DestroyMoveCommandForPac(inHand);
                        VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent tempEvent = new VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent(inHand);
                        EventBus.TriggerEvent<VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent>(tempEvent);
                    }
                    else
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(touchPadMoveUpCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(touchPadMoveDownCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(touchPadMoveRightCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(touchPadMoveLeftCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        DestroyMoveCommands(Hand.LEFT);
                    }

                    isMoveCmdForLeftHandRegistered = false;

                    SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isMoveCmdForLeftHandRegistered);

                    SetTeleportEnableOnPac(!isMoveCmdForLeftHandRegistered);
                }
            }
            else
            {
                // No press held: bind panning to the hovering hand. The registration flag means
                // this happens once per hover even though the method is called repeatedly.
                if (Hand.RIGHT == inHand)
                {
                    if (!isMoveCmdForRightHandRegistered)
                    {
                        // Reg movement commands for PAC
                        if (IsControllerPAC())
                        {
                            CreateMoveCommandForPac(inHand);
                            RegisterPacMovementCommand(inHand);
                            // The start event carries the hand and input info, and is raised only
                            // when the touch command is first registered, not on every hover
                            // frame.
                            VRMeeting.Events.UI.ScreenContentInteractableHoverStartEvent tempEvent = new VRMeeting.Events.UI.ScreenContentInteractableHoverStartEvent(inHand, inInfo);
                            EventBus.TriggerEvent<VRMeeting.Events.UI.ScreenContentInteractableHoverStartEvent>(tempEvent);
                        }
                        else
                        {
                            // Touchpad directions route to the Move* handlers attached in
                            // CreateMoveCommands; releasing any direction fires the drag-end
                            // callbacks.
                            CreateMoveCommands(inHand);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(touchPadMoveUpCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(touchPadMoveDownCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(touchPadMoveRightCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(touchPadMoveLeftCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                        }

                        // The flag is set on both paths, so a later hover exit or press knows to
                        // tear down whichever binding was installed.
                        isMoveCmdForRightHandRegistered = true;

                        SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isMoveCmdForRightHandRegistered);

                        SetTeleportEnableOnPac(!isMoveCmdForRightHandRegistered);
                    }
                }
                else if (Hand.LEFT == inHand)
                {
                    // Left-hand counterpart of the registration above, using LeftOnly bindings.
                    if (!isMoveCmdForLeftHandRegistered)
                    {
                        //--- Reg movement commands for PAC
                        if (IsControllerPAC())
                        {
                            CreateMoveCommandForPac(inHand);
                            RegisterPacMovementCommand(inHand);
                            VRMeeting.Events.UI.ScreenContentInteractableHoverStartEvent tempEvent = new VRMeeting.Events.UI.ScreenContentInteractableHoverStartEvent(inHand, inInfo);
                            EventBus.TriggerEvent<VRMeeting.Events.UI.ScreenContentInteractableHoverStartEvent>(tempEvent);
                        }
                        else
                        {
                            CreateMoveCommands(inHand);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(touchPadMoveUpCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(touchPadMoveDownCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(touchPadMoveRightCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                            VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(touchPadMoveLeftCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        }

                        isMoveCmdForLeftHandRegistered = true;

                        SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isMoveCmdForLeftHandRegistered);

                        SetTeleportEnableOnPac(!isMoveCmdForLeftHandRegistered);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the leaving hand's move bindings, either the phone touch command plus a hover-end
        /// event or the four touchpad directions, and clears its flag. Zoom bindings and any drag
        /// in progress are left alone, so a drag continues after the ray leaves the content.
        /// </summary>
        public void OnEverySingleHandHoverExit(Hand inHand, InputInfo inInfo)
        {
            if (!allow)
            {
                Debug.Log("[PDSUiZoomHelper][OnEverySingleHandHoverExit] allow : " + allow);
                return;
            }

            Debug.Log("[PDSUiZoomHelper][OnEverySingleHandHoverExit][Enter]");

            if (Hand.RIGHT == inHand)
            {
                // Nothing happens unless this hand's move bindings are currently registered, so
                // repeated exits are harmless.
                if (isMoveCmdForRightHandRegistered)
                {
                    if (IsControllerPAC())
                    {
                        UnregisterPacMovementCommand(inHand);
                        DestroyMoveCommandForPac(inHand);
                        VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent tempEvent = new VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent(inHand);
                        EventBus.TriggerEvent<VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent>(tempEvent);
                    }
                    else
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(touchPadMoveUpCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(touchPadMoveDownCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(touchPadMoveRightCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(touchPadMoveLeftCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                        DestroyMoveCommands(inHand);
                    }

                    isMoveCmdForRightHandRegistered = false;

                    SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isMoveCmdForRightHandRegistered);

                    SetTeleportEnableOnPac(!isMoveCmdForRightHandRegistered);
                }
            }
            else if (Hand.LEFT == inHand)
            {
                // Left-hand exit mirrors the right, with LeftOnly unregistration.
                if (isMoveCmdForLeftHandRegistered)
                {
                    if (IsControllerPAC())
                    {
                        UnregisterPacMovementCommand(inHand);
                        DestroyMoveCommandForPac(inHand);
                        VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent tempEvent = new VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent(inHand);
                        EventBus.TriggerEvent<VRMeeting.Events.UI.ScreenContentInteractableHoverEndEvent>(tempEvent);
                    }
                    else
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(touchPadMoveUpCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(touchPadMoveDownCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(touchPadMoveRightCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(touchPadMoveLeftCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        DestroyMoveCommands(inHand);
                    }

                    isMoveCmdForLeftHandRegistered = false;

                    SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isMoveCmdForLeftHandRegistered);

                    SetTeleportEnableOnPac(!isMoveCmdForLeftHandRegistered);
                }
            }

            Debug.Log("[PDSUiZoomHelper][OnEverySingleHandHoverExit][Leave]");
        }

        public void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
        }

        public void OnLastHandHoverEnter(Hand hand, InputInfo info)
        {
        }

        private void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled)
        {
        }

        private void SetTeleportEnableOnPac(bool inEnable)
        {
        }

        /// <summary>
        /// Moves the content while a drag is owned. Each frame it intersects the owner's ray with
        /// the parent plane, converts the hit to parent space, adds the press-time offset, clamps
        /// and applies the result, then fires drag-update callbacks. It also polls trigger and grip
        /// release for controller drags, so the drag can end when no release event reaches the
        /// handlers.
        /// </summary>
        private void Update()
        {
            // Cheap exit for the common idle case; both owners are null outside a drag.
            if (null == draggingController && null == draggingHandController)
            {
                return;
            }

            // An owner without a press flag (for example after a release cleared the flag but not
            // yet the owner) moves nothing.
            if (isRightControllerPressDown || isLeftControllerPressDown)
            {
                Vector3 tempPlaneNormalForDraggingUi = -(parentTransform.forward);

                Transform tempDraggingTransform = null;
                Vector3 tempDraggingRayOrigin = Vector3.zero;
                Vector3 tempDraggingRayDir = Vector3.zero;
                if (null != draggingController || null != draggingHandController)
                {
                    if (null != draggingController)
                    {
                        tempDraggingTransform = draggingController.ControllerObj.transform;
                    }
                    else
                    {
                        tempDraggingTransform = draggingHandController.HandRayObj.transform;
                    }
                    tempDraggingRayOrigin = tempDraggingTransform.position;
                    tempDraggingRayDir = tempDraggingTransform.forward;
                }
                else
                {
                    return;
                }

                Vector3 tempIntersectPoint;
                bool tempResult = IsRayIntersectWithPlane(tempDraggingRayOrigin, tempDraggingRayDir, parentTransform.position, tempPlaneNormalForDraggingUi, out tempIntersectPoint);

                // If the ray does not meet the plane (parallel, or plane behind the origin), the
                // content stays put and no update callbacks fire this frame.
                if (tempResult)
                {
                    //------ Don't move if smaller than 1.0
                    bool tempLocalScaleIsAtLeast1 = false;
                    // Small-scale rule: with canMoveWhenScaleSmallerThanOne false and scale x at
                    // most 1, the content is pinned to the origin for the whole drag.
                    if (!canMoveWhenScaleSmallerThanOne)
                    {
                        if (cachedTransform.localScale.x <= 1.0f)
                        {
                            tempLocalScaleIsAtLeast1 = true;
                        }
                    }

                    if (tempLocalScaleIsAtLeast1)
                    {
                        cachedTransform.localPosition = Vector3.zero;
                    }
                    else
                    {
                        // Only x and y of the parent-space hit are used; z is forced to 0 so the
                        // content stays in the parent's plane.
                        Vector3 tempTransformIntersectPoint = parentTransform.InverseTransformPoint(tempIntersectPoint);
                        Vector3 tempLimitedPos = new Vector3(tempTransformIntersectPoint.x + startDraggingOffset.x, tempTransformIntersectPoint.y + startDraggingOffset.y, 0f);
                        tempLimitedPos = ApplyMoveLimit(tempLimitedPos);

                        cachedTransform.localPosition = tempLimitedPos;
                    }

                    // Callbacks fire on every frame where the plane was hit, even when the clamp
                    // or the small-scale rule left the position unchanged.
                    if (null != dragUpdateCbs)
                    {
                        for (int i = 0; i < dragUpdateCbs.Count; ++i)
                        {
                            if (null != dragUpdateCbs[i])
                            {
                                dragUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                            }
                        }
                    }
                }

                //----For example, when the UI is all out of the user's sights. There is some issue with press up cuz the corresponding models are without walls
                if (isRightControllerPressDown && null != draggingController && Hand.RIGHT == draggingController.controllerHand)
                {
                    // Polling covers controller drags only. For a hand-tracking drag
                    // draggingController is null, so that drag ends only through the release
                    // handlers.
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT) || 
                            VRSystem.instance.Input.GetPressUp(ButtonId.GRIP, Hand.RIGHT))
                    {
                        Debug.Log("[PDSUiZoomHelper][Update] Right hand trigger or grip up while dragging");
                        OnButtonPressUpNoMatterHovering(Hand.RIGHT);
                    }
                }

                // Left-hand polling mirrors the right, checking that the owning controller is the
                // left one.
                if (isLeftControllerPressDown && null != draggingController && Hand.LEFT == draggingController.controllerHand)
                {
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT) ||
                            VRSystem.instance.Input.GetPressUp(ButtonId.GRIP, Hand.LEFT))
                    {
                        Debug.Log("[PDSUiZoomHelper][Update] Left hand trigger or grip up while dragging");
                        OnButtonPressUpNoMatterHovering(Hand.LEFT);
                    }
                }
            }
        }

        /// <summary>
        /// Removes hotkey bindings held by this component, then empties the callback lists. On a
        /// phone-type controller only the right-hand touch command is unregistered; otherwise move
        /// and zoom bindings for both hands are removed, each guarded by its flag.
        /// </summary>
        private void OnDestroy()
        {
            if (IsControllerPAC())
            {
                UnregisterPacMovementCommand(Hand.RIGHT);
                DestroyMoveCommandForPac(Hand.RIGHT);
            }
            else
            {
                UnregisterRightHandMoveCommands();
                UnregisterLeftHandMoveCommands();

                UnregisterRightHandZoomCommands();
                UnregisterLeftHandZoomCommands();
            }

            // Clearing the lists drops references to the registered delegates after the component
            // is gone.
            dragStartCbs.Clear();
            dragEndCbs.Clear();
            dragUpdateCbs.Clear();
            zoomUpdateCbs.Clear();
        }

        #region Set Callback
        /// <summary>
        /// Adds without a duplicate check. Each registration is invoked once per event, in
        /// registration order.
        /// </summary>
        public void RegisterCbForDraggingStart(PDSUiImageChangeDelegate inCb)
        {
            dragStartCbs.Add(inCb);
        }

        public void RegisterCbForDraggingEnd(PDSUiImageChangeDelegate inCb)
        {
            dragEndCbs.Add(inCb);
        }

        public void RegisterCbForDraggingUpdate(PDSUiImageChangeDelegate inCb)
        {
            dragUpdateCbs.Add(inCb);
        }

        public void RegisterCbForZoomUpdate(PDSUiImageChangeDelegate inCb)
        {
            zoomUpdateCbs.Add(inCb);
        }

        /// <summary>
        /// Removes one matching entry, so a delegate registered twice must be unregistered twice.
        /// Unknown delegates are ignored.
        /// </summary>
        public void UnregisterCbForDraggingStart(PDSUiImageChangeDelegate inCb)
        {
            if (dragStartCbs.Contains(inCb))
            {
                dragStartCbs.Remove(inCb);
            }
        }

        public void UnregisterCbForDraggingEnd(PDSUiImageChangeDelegate inCb)
        {
            if (dragEndCbs.Contains(inCb))
            {
                dragEndCbs.Remove(inCb);
            }
        }

        public void UnregisterCbForDraggingUpdate(PDSUiImageChangeDelegate inCb)
        {
            if (dragUpdateCbs.Contains(inCb))
            {
                dragUpdateCbs.Remove(inCb);
            }
        }

        public void UnregisterCbForZoomUpdate(PDSUiImageChangeDelegate inCb)
        {
            if (zoomUpdateCbs.Contains(inCb))
            {
                zoomUpdateCbs.Remove(inCb);
            }
        }
        #endregion

        #region Commands Functions
        /// <summary>
        /// Removes the four right-hand touchpad direction bindings and releases the command
        /// objects, then clears the flag; calling it again does nothing. The phone touch command is
        /// not handled here.
        /// </summary>
        private void UnregisterRightHandMoveCommands()
        {
            Debug.Log("[PDSUiZoomHelper][UnregisterRightHandMoveCommands][Enter] isMoveCmdForRightHandRegistered : " + isMoveCmdForRightHandRegistered);
            if (isMoveCmdForRightHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(touchPadMoveUpCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(touchPadMoveDownCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(touchPadMoveRightCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(touchPadMoveLeftCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                DestroyMoveCommands(Hand.RIGHT);
                isMoveCmdForRightHandRegistered = false;

                SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isMoveCmdForRightHandRegistered);

                SetTeleportEnableOnPac(!isMoveCmdForRightHandRegistered);
            }
            Debug.Log("[PDSUiZoomHelper][UnregisterRightHandMoveCommands][Leave]");
        }

        /// <summary>
        /// Left-hand counterpart, using LeftOnly for each direction.
        /// </summary>
        private void UnregisterLeftHandMoveCommands()
        {
            Debug.Log("[PDSUiZoomHelper][UnregisterLeftHandMoveCommands][Enter] isMoveCmdForLeftHandRegistered : " + isMoveCmdForLeftHandRegistered);
            if (isMoveCmdForLeftHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(touchPadMoveUpCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(touchPadMoveDownCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(touchPadMoveRightCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(touchPadMoveLeftCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                DestroyMoveCommands(Hand.LEFT);
                isMoveCmdForLeftHandRegistered = false;

                SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isMoveCmdForLeftHandRegistered);

                SetTeleportEnableOnPac(!isMoveCmdForLeftHandRegistered);
            }
            Debug.Log("[PDSUiZoomHelper][UnregisterLeftHandMoveCommands][Leave]");
        }

        /// <summary>
        /// Unbinds and releases the right hand's zoom commands with TriggerHand.Either, matching
        /// how the press handler registered them. Does nothing when the flag is false.
        /// </summary>
        private void UnregisterRightHandZoomCommands()
        {
            Debug.Log("[PDSUiZoomHelper][UnregisterRightHandZoomCommands][Enter] isZoomCmdForRightHandRegistered : " + isZoomCmdForRightHandRegistered);
            if (isZoomCmdForRightHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(touchPadZoomInCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.Either);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(touchPadZoomOutCmdForRightHand, VRMeeting.Commands.Command.TriggerHand.Either);
                DestroyZoomCommands(Hand.RIGHT);
                isZoomCmdForRightHandRegistered = false;
            }
            Debug.Log("[PDSUiZoomHelper][UnregisterRightHandZoomCommands][Leave]");
        }

        private void UnregisterLeftHandZoomCommands()
        {
            Debug.Log("[PDSUiZoomHelper][UnregisterLeftHandZoomCommands][Enter] isZoomCmdForLeftHandRegistered : " + isZoomCmdForLeftHandRegistered);
            if (isZoomCmdForLeftHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(touchPadZoomInCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.Either);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(touchPadZoomOutCmdForLeftHand, VRMeeting.Commands.Command.TriggerHand.Either);
                DestroyZoomCommands(Hand.LEFT);
                isZoomCmdForLeftHandRegistered = false;
            }
            Debug.Log("[PDSUiZoomHelper][UnregisterLeftHandZoomCommands][Leave]");
        }

        /// <summary>
        /// Creates zoom commands lazily. An existing command is reused, so its press callback is
        /// attached only once.
        /// </summary>
        private void CreateZoomCommands(Hand inHand)
        {
            Debug.Log("[PDSUiZoomHelper][CreateZoomCommands][Enter] inHand : " + inHand);

            if (Hand.RIGHT == inHand)
            {
                if (touchPadZoomInCmdForRightHand == null)
                {
                    touchPadZoomInCmdForRightHand = new PDSUiImageZoomInCommand();
                    touchPadZoomInCmdForRightHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.RightOnly;
                    // Press callback runs one continuous zoom increment and a limit rebuild
                    // through ZoomInForRightHand.
                    touchPadZoomInCmdForRightHand.PressCallback += ZoomInForRightHand;
                }

                if (touchPadZoomOutCmdForRightHand == null)
                {
                    touchPadZoomOutCmdForRightHand = new PDSUiImageZoomOutCommand();
                    touchPadZoomOutCmdForRightHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.RightOnly;
                    touchPadZoomOutCmdForRightHand.PressCallback += ZoomOutForRightHand;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (touchPadZoomInCmdForLeftHand == null)
                {
                    touchPadZoomInCmdForLeftHand = new PDSUiImageZoomInCommand();
                    touchPadZoomInCmdForLeftHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.LeftOnly;
                    touchPadZoomInCmdForLeftHand.PressCallback += ZoomInForLeftHand;
                }

                if (touchPadZoomOutCmdForLeftHand == null)
                {
                    touchPadZoomOutCmdForLeftHand = new PDSUiImageZoomOutCommand();
                    touchPadZoomOutCmdForLeftHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.LeftOnly;
                    touchPadZoomOutCmdForLeftHand.PressCallback += ZoomOutForLeftHand;
                }
            }
            else
            {
                Debug.LogError("[PDSUiZoomHelper][CreateZoomCommands] Unknown hand : " + inHand);
            }

            Debug.Log("[PDSUiZoomHelper][CreateZoomCommands][Leave]");
        }

        /// <summary>
        /// Each direction command gets a press callback that pans and a release callback that fires
        /// drag end. The null checks keep callbacks from being attached twice.
        /// </summary>
        private void CreateMoveCommands(Hand inHand)
        {
            Debug.Log("[PDSUiZoomHelper][CreateMoveCommands][Enter] inHand : " + inHand);

            if (Hand.RIGHT == inHand)
            {
                if (touchPadMoveUpCmdForRightHand == null)
                {
                    touchPadMoveUpCmdForRightHand = new PDSUiImageMoveUpCommand();
                    touchPadMoveUpCmdForRightHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.RightOnly;
                    touchPadMoveUpCmdForRightHand.PressCallback += MoveUpForRightHand;
                    touchPadMoveUpCmdForRightHand.PressUpCallback += MoveUpPressUpForRightHand;
                }

                if (touchPadMoveDownCmdForRightHand == null)
                {
                    touchPadMoveDownCmdForRightHand = new PDSUiImageMoveDownCommand();
                    touchPadMoveDownCmdForRightHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.RightOnly;
                    touchPadMoveDownCmdForRightHand.PressCallback += MoveDownForRightHand;
                    touchPadMoveDownCmdForRightHand.PressUpCallback += MoveDownPressUpForRightHand;
                }

                if (touchPadMoveRightCmdForRightHand == null)
                {
                    touchPadMoveRightCmdForRightHand = new PDSUiImageMoveRightCommand();
                    touchPadMoveRightCmdForRightHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.RightOnly;
                    touchPadMoveRightCmdForRightHand.PressCallback += MoveRightForRightHand;
                    touchPadMoveRightCmdForRightHand.PressUpCallback += MoveRightPressUpForRightHand;
                }

                if (touchPadMoveLeftCmdForRightHand == null)
                {
                    touchPadMoveLeftCmdForRightHand = new PDSUiImageMoveLeftCommand();
                    touchPadMoveLeftCmdForRightHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.RightOnly;
                    touchPadMoveLeftCmdForRightHand.PressCallback += MoveLeftForRightHand;
                    touchPadMoveLeftCmdForRightHand.PressUpCallback += MoveLeftPressUpForRightHand;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (touchPadMoveUpCmdForLeftHand == null)
                {
                    touchPadMoveUpCmdForLeftHand = new PDSUiImageMoveUpCommand();
                    touchPadMoveUpCmdForLeftHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.LeftOnly;
                    touchPadMoveUpCmdForLeftHand.PressCallback += MoveUpForLeftHand;
                    touchPadMoveUpCmdForLeftHand.PressUpCallback += MoveUpPressUpForLeftHand;
                }

                if (touchPadMoveDownCmdForLeftHand == null)
                {
                    touchPadMoveDownCmdForLeftHand = new PDSUiImageMoveDownCommand();
                    touchPadMoveDownCmdForLeftHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.LeftOnly;
                    touchPadMoveDownCmdForLeftHand.PressCallback += MoveDownForLeftHand;
                    touchPadMoveDownCmdForLeftHand.PressUpCallback += MoveDownPressUpForLeftHand;
                }

                if (touchPadMoveRightCmdForLeftHand == null)
                {
                    touchPadMoveRightCmdForLeftHand = new PDSUiImageMoveRightCommand();
                    touchPadMoveRightCmdForLeftHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.LeftOnly;
                    touchPadMoveRightCmdForLeftHand.PressCallback += MoveRightForLeftHand;
                    touchPadMoveRightCmdForLeftHand.PressUpCallback += MoveRightPressUpForLeftHand;
                }

                if (touchPadMoveLeftCmdForLeftHand == null)
                {
                    touchPadMoveLeftCmdForLeftHand = new PDSUiImageMoveLeftCommand();
                    touchPadMoveLeftCmdForLeftHand.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.LeftOnly;
                    touchPadMoveLeftCmdForLeftHand.PressCallback += MoveLeftForLeftHand;
                    touchPadMoveLeftCmdForLeftHand.PressUpCallback += MoveLeftPressUpForLeftHand;
                }
            }
            else
            {
                Debug.LogError("[PDSUiZoomHelper][CreateMoveCommands] Unknown hand : " + inHand);
            }

            Debug.Log("[PDSUiZoomHelper][CreateMoveCommands][Leave]");
        }

        /// <summary>
        /// Reuses or creates the shared touch command and attaches the three touch handlers on each
        /// call; the hover flags keep this to one call per registration.
        /// </summary>
        private void CreateMoveCommandForPac(Hand inHand)
        {
            Debug.Log("[PDSUiZoomHelper][CreateMoveCommandForPac][Enter]");

            if (pacTouchCommand == null)
            {
                pacTouchCommand = new PACTouchCommand();
            }
            pacTouchCommand.OnPress += new PACTouchCommand.ButtonEvent(OnPacTouch);
            pacTouchCommand.OnPressDown += new PACTouchCommand.ButtonEvent(OnPacTouchDown);
            pacTouchCommand.OnPressUp += new PACTouchCommand.ButtonEvent(OnPacTouchUp);

            Debug.Log("[PDSUiZoomHelper][CreateMoveCommandForPac][Leave]");
        }

        /// <summary>
        /// Detaches the three handlers and drops the reference; the single shared command is
        /// cleared whichever hand is passed.
        /// </summary>
        private void DestroyMoveCommandForPac(Hand inHand)
        {
            Debug.Log("[PDSUiZoomHelper][DestroyMoveCommandForPac][Enter]");

            if (pacTouchCommand != null)
            {
                pacTouchCommand.OnPress -= new PACTouchCommand.ButtonEvent(OnPacTouch);
                pacTouchCommand.OnPressDown -= new PACTouchCommand.ButtonEvent(OnPacTouchDown);
                pacTouchCommand.OnPressUp -= new PACTouchCommand.ButtonEvent(OnPacTouchUp);
                // Nulling the field makes the next CreateMoveCommandForPac build a fresh command
                // object.
                pacTouchCommand = null;
            }

            Debug.Log("[PDSUiZoomHelper][DestroyMoveCommandForPac][Leave]");
        }

        /// <summary>
        /// Detaches the zoom callbacks and nulls the fields so CreateZoomCommands builds fresh
        /// commands next time.
        /// </summary>
        private void DestroyZoomCommands(Hand inHand)
        {
            Debug.Log("[PDSUiZoomHelper][DestroyZoomCommands][Enter] inHand : " + inHand);

            if (Hand.RIGHT == inHand)
            {
                if (touchPadZoomInCmdForRightHand != null)
                {
                    touchPadZoomInCmdForRightHand.PressCallback -= ZoomInForRightHand;
                    touchPadZoomInCmdForRightHand = null;
                }

                if (touchPadZoomOutCmdForRightHand != null)
                {
                    touchPadZoomOutCmdForRightHand.PressCallback -= ZoomOutForRightHand;
                    touchPadZoomOutCmdForRightHand = null;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (touchPadZoomInCmdForLeftHand != null)
                {
                    touchPadZoomInCmdForLeftHand.PressCallback -= ZoomInForLeftHand;
                    touchPadZoomInCmdForLeftHand = null;
                }

                if (touchPadZoomOutCmdForLeftHand != null)
                {
                    touchPadZoomOutCmdForLeftHand.PressCallback -= ZoomOutForLeftHand;
                    touchPadZoomOutCmdForLeftHand = null;
                }
            }
            else
            {
                Debug.LogError("[PDSUiZoomHelper][DestroyZoomCommands] Unknown hand : " + inHand);
            }

            Debug.Log("[PDSUiZoomHelper][DestroyZoomCommands][Leave]");
        }

        /// <summary>
        /// Detaches both press and release callbacks for each direction and nulls the fields,
        /// mirroring CreateMoveCommands.
        /// </summary>
        private void DestroyMoveCommands(Hand inHand)
        {
            Debug.Log("[PDSUiZoomHelper][DestroyMoveCommands][Enter] inHand : " + inHand);

            if (Hand.RIGHT == inHand)
            {
                if (touchPadMoveUpCmdForRightHand != null)
                {
                    touchPadMoveUpCmdForRightHand.PressCallback -= MoveUpForRightHand;
                    touchPadMoveUpCmdForRightHand.PressUpCallback -= MoveUpPressUpForRightHand;
                    touchPadMoveUpCmdForRightHand = null;
                }

                if (touchPadMoveDownCmdForRightHand != null)
                {
                    touchPadMoveDownCmdForRightHand.PressCallback -= MoveDownForRightHand;
                    touchPadMoveDownCmdForRightHand.PressUpCallback -= MoveDownPressUpForRightHand;
                    touchPadMoveDownCmdForRightHand = null;
                }

                if (touchPadMoveRightCmdForRightHand != null)
                {
                    touchPadMoveRightCmdForRightHand.PressCallback -= MoveRightForRightHand;
                    touchPadMoveRightCmdForRightHand.PressUpCallback -= MoveRightPressUpForRightHand;
                    touchPadMoveRightCmdForRightHand = null;
                }

                if (touchPadMoveLeftCmdForRightHand != null)
                {
                    touchPadMoveLeftCmdForRightHand.PressCallback -= MoveLeftForRightHand;
                    touchPadMoveLeftCmdForRightHand.PressUpCallback -= MoveLeftPressUpForRightHand;
                    touchPadMoveLeftCmdForRightHand = null;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (touchPadMoveUpCmdForLeftHand != null)
                {
                    touchPadMoveUpCmdForLeftHand.PressCallback -= MoveUpForLeftHand;
                    touchPadMoveUpCmdForLeftHand.PressUpCallback -= MoveUpPressUpForLeftHand;
                    touchPadMoveUpCmdForLeftHand = null;
                }

                if (touchPadMoveDownCmdForLeftHand != null)
                {
                    touchPadMoveDownCmdForLeftHand.PressCallback -= MoveDownForLeftHand;
                    touchPadMoveDownCmdForLeftHand.PressUpCallback -= MoveDownPressUpForLeftHand;
                    touchPadMoveDownCmdForLeftHand = null;
                }

                if (touchPadMoveRightCmdForLeftHand != null)
                {
                    touchPadMoveRightCmdForLeftHand.PressCallback -= MoveRightForLeftHand;
                    touchPadMoveRightCmdForLeftHand.PressUpCallback -= MoveRightPressUpForLeftHand;
                    touchPadMoveRightCmdForLeftHand = null;
                }

                if (touchPadMoveLeftCmdForLeftHand != null)
                {
                    touchPadMoveLeftCmdForLeftHand.PressCallback -= MoveLeftForLeftHand;
                    touchPadMoveLeftCmdForLeftHand.PressUpCallback -= MoveLeftPressUpForLeftHand;
                    touchPadMoveLeftCmdForLeftHand = null;
                }
            }
            else
            {
                Debug.LogError("[PDSUiZoomHelper][DestroyMoveCommands] Unknown hand : " + inHand);
            }
            Debug.Log("[PDSUiZoomHelper][DestroyMoveCommands][Leave]");
        }

        /// <summary>
        /// Sets the scale directly and clamps using x alone: ZoomTo(10, 3) becomes (8, 8) with the
        /// default bounds, and z is kept. Callbacks fire before CalcMoveLimit, and the current
        /// position is not re-clamped to the new limits.
        /// </summary>
        public void ZoomTo(float inX, float inY)
        {
            if (null != cachedTransform)
            {
                cachedTransform.localScale = new Vector3(inX, inY, cachedTransform.localScale.z);

                if (cachedTransform.localScale.x >= zoomMax)
                {
                    cachedTransform.localScale = new Vector3(zoomMax, zoomMax, cachedTransform.localScale.z);
                }

                if (cachedTransform.localScale.x <= zoomMin)
                {
                    cachedTransform.localScale = new Vector3(zoomMin, zoomMin, cachedTransform.localScale.z);
                }

                if (null != zoomUpdateCbs)
                {
                    for (int i = 0; i < zoomUpdateCbs.Count; ++i)
                    {
                        if (null != zoomUpdateCbs[i])
                        {
                            zoomUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }

                CalcMoveLimit();
            }
        }

        /// <summary>
        /// Continuous zoom used by the touchpad bindings: adds zoomSpeed to x and y, keeps z, and
        /// caps at zoomMax. Pan limits are not rebuilt here; the per-hand wrappers call
        /// CalcMoveLimit afterwards.
        /// </summary>
        private void ZoomIn()
        {
            if (null != cachedTransform)
            {
                cachedTransform.localScale = cachedTransform.localScale + new Vector3(zoomSpeed, zoomSpeed, 0f);

                if (cachedTransform.localScale.x >= zoomMax)
                {
                    cachedTransform.localScale = new Vector3(zoomMax, zoomMax, cachedTransform.localScale.z);
                }

                if (null != zoomUpdateCbs)
                {
                    for (int i = 0; i < zoomUpdateCbs.Count; ++i)
                    {
                        if (null != zoomUpdateCbs[i])
                        {
                            zoomUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Jumps to the next ladder entry above the current x scale: 1.1 goes to 1.25, exactly 1
        /// goes to 1.25, and 8 or more stays at 8. Limits are rebuilt before the callbacks fire.
        /// </summary>
        public void ZoomInStep()
        {
            if (null != cachedTransform)
            {
                float tempNewScale = GetClosestUpperZoomStep(cachedTransform.localScale.x);
                if (tempNewScale >= zoomMax)
                {
                    tempNewScale = zoomMax;
                }

                cachedTransform.localScale = new Vector3(tempNewScale, tempNewScale, cachedTransform.localScale.z);
                CalcMoveLimit();

                if (null != zoomUpdateCbs)
                {
                    for (int i = 0; i < zoomUpdateCbs.Count; ++i)
                    {
                        if (null != zoomUpdateCbs[i])
                        {
                            zoomUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subtracts zoomSpeed from both axes. The strict less-than test leaves a result exactly
        /// equal to zoomMin unchanged.
        /// </summary>
        private void ZoomOut()
        {
            if (null != cachedTransform)
            {
                cachedTransform.localScale = cachedTransform.localScale - new Vector3(zoomSpeed, zoomSpeed, 0f);

                if (cachedTransform.localScale.x < zoomMin)
                {
                    cachedTransform.localScale = new Vector3(zoomMin, zoomMin, cachedTransform.localScale.z);
                }

                if (null != zoomUpdateCbs)
                {
                    for (int i = 0; i < zoomUpdateCbs.Count; ++i)
                    {
                        if (null != zoomUpdateCbs[i])
                        {
                            zoomUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Jumps to the ladder entry below: 1.1 goes to 1, exactly 1 goes to 0.75, 8 or more goes
        /// to 4, and anything at or below 0.0625 stays at 0.0625 before the zoomMin clamp.
        /// </summary>
        public void ZoomOutStep()
        {
            if (null != cachedTransform)
            {
                float tempNewScale = GetClosestBottomZoomStep(cachedTransform.localScale.x);
                if (tempNewScale <= zoomMin)
                {
                    tempNewScale = zoomMin;
                }

                cachedTransform.localScale = new Vector3(tempNewScale, tempNewScale, cachedTransform.localScale.z);
                CalcMoveLimit();

                if (null != zoomUpdateCbs)
                {
                    for (int i = 0; i < zoomUpdateCbs.Count; ++i)
                    {
                        if (null != zoomUpdateCbs[i])
                        {
                            zoomUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the highest ladder entry strictly below inCurScale. The exception is values at
        /// or above the top entry, which all return the second-to-last entry. The first guard
        /// ensures an exact match is never at index 0, so i - 1 stays in range.
        /// </summary>
        private float GetClosestBottomZoomStep(float inCurScale)
        {
            Debug.Log("[PDSUiZoomHelper][GetClosestBottomZoomStep] inCurScale : " + inCurScale);

            if (inCurScale <= zoomSteps[0])
            {
                Debug.Log("[PDSUiZoomHelper][GetClosestBottomZoomStep] inCurScale is very small, return : " + zoomSteps[0]);
                return zoomSteps[0];
            }
            if (inCurScale >= zoomSteps[zoomSteps.Length - 1])
            {
                Debug.Log("[PDSUiZoomHelper][GetClosestBottomZoomStep] inCurScale is very big, return : " + zoomSteps[zoomSteps.Length - 2]);
                return zoomSteps[zoomSteps.Length - 2];
            }

            for (int i = 0; i < zoomSteps.Length - 1; ++i)
            {
                // Exact equality holds only for scales set from ladder values; a scale reached
                // through zoomSpeed increments usually lands between entries and takes the next
                // branch.
                if (inCurScale == zoomSteps[i])
                {
                    Debug.Log("[PDSUiZoomHelper][GetClosestBottomZoomStep] return : " + zoomSteps[i - 1]);
                    return zoomSteps[i - 1];
                }
                if (inCurScale > zoomSteps[i] && inCurScale < zoomSteps[i + 1])
                {
                    Debug.Log("[PDSUiZoomHelper][GetClosestBottomZoomStep] return : " + zoomSteps[i]);
                    return zoomSteps[i];
                }
            }

            // Reached only when no comparison holds, which for a value between the two ends means
            // NaN.
            Debug.LogError("[PDSUiZoomHelper][GetClosestBottomZoomStep] impossible situation, return : " + inCurScale);
            return inCurScale;
        }

        /// <summary>
        /// Returns the lowest ladder entry strictly above inCurScale, capped at the last entry: 0.3
        /// gives 0.333, 0.0625 or less gives 0.125, and 8 or more gives 8.
        /// </summary>
        private float GetClosestUpperZoomStep(float inCurScale)
        {
            Debug.Log("[PDSUiZoomHelper][GetClosestUpperZoomStep] inCurScale : " + inCurScale);

            if (inCurScale <= zoomSteps[0])
            {
                Debug.Log("[PDSUiZoomHelper][GetClosestUpperZoomStep] inCurScale is very small, return : " + zoomSteps[1]);
                return zoomSteps[1];
            }
            if (inCurScale >= zoomSteps[zoomSteps.Length - 1])
            {
                Debug.Log("[PDSUiZoomHelper][GetClosestUpperZoomStep] inCurScale is very big, return : " + zoomSteps[zoomSteps.Length - 1]);
                return zoomSteps[zoomSteps.Length - 1];
            }

            for (int i = 0; i < zoomSteps.Length - 1; ++i)
            {
                if (inCurScale == zoomSteps[i])
                {
                    Debug.Log("[PDSUiZoomHelper][GetClosestUpperZoomStep] return : " + zoomSteps[i + 1]);
                    return zoomSteps[i + 1];
                }
                if (inCurScale > zoomSteps[i] && inCurScale < zoomSteps[i + 1])
                {
                    Debug.Log("[PDSUiZoomHelper][GetClosestUpperZoomStep] return : " + zoomSteps[i + 1]);
                    return zoomSteps[i + 1];
                }
            }

            // As in the downward lookup, reached only when every comparison fails, such as for
            // NaN.
            Debug.LogError("[PDSUiZoomHelper][GetClosestUpperZoomStep] impossible situation, return : " + inCurScale);
            return inCurScale;
        }

        /// <summary>
        /// Touchpad press handler: one continuous zoom increment, then the pan limits are rebuilt
        /// for the new scale.
        /// </summary>
        private void ZoomInForRightHand()
        {
            ZoomIn();
            CalcMoveLimit();
        }

        private void ZoomInForLeftHand()
        {
            ZoomIn();
            CalcMoveLimit();
        }

        private void ZoomOutForRightHand()
        {
            ZoomOut();
            CalcMoveLimit();
        }

        private void ZoomOutForLeftHand()
        {
            ZoomOut();
            CalcMoveLimit();
        }

        /// <summary>
        /// Shifts the content up by moveStep in parent-local units and clamps it to the limits.
        /// Under the small-scale rule it is pinned to the origin instead. Drag-update callbacks
        /// fire in either case.
        /// </summary>
        private void MoveUp()
        {
            if (null != cachedTransform)
            {
                //------ Don't move if smaller than 1.0
                bool tempLocalScaleIsAtLeast1 = false;
                if (!canMoveWhenScaleSmallerThanOne)
                {
                    if (cachedTransform.localScale.x <= 1.0f)
                    {
                        tempLocalScaleIsAtLeast1 = true;
                    }
                }

                if (tempLocalScaleIsAtLeast1)
                {
                    cachedTransform.localPosition = Vector3.zero;
                }
                else
                {
                    // With moveStep 2 and moveYMax 200, y 199 becomes 201 and is clamped back to
                    // 200.
                    Vector3 tempLimitedPos = cachedTransform.localPosition + new Vector3(0f, moveStep, 0f);
                    tempLimitedPos = ApplyMoveLimit(tempLimitedPos);
                    cachedTransform.localPosition = tempLimitedPos;
                }

                if (null != dragUpdateCbs)
                {
                    for (int i = 0; i < dragUpdateCbs.Count; ++i)
                    {
                        if (null != dragUpdateCbs[i])
                        {
                            dragUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as MoveUp but with -moveStep in y.
        /// </summary>
        private void MoveDown()
        {
            if (null != cachedTransform)
            {
                //------ Don't move if smaller than 1.0
                bool tempLocalScaleIsAtLeast1 = false;
                if (!canMoveWhenScaleSmallerThanOne)
                {
                    if (cachedTransform.localScale.x <= 1.0f)
                    {
                        tempLocalScaleIsAtLeast1 = true;
                    }
                }

                if (tempLocalScaleIsAtLeast1)
                {
                    cachedTransform.localPosition = Vector3.zero;
                }
                else
                {
                    Vector3 tempLimitedPos = cachedTransform.localPosition + new Vector3(0f, -moveStep, 0f);
                    tempLimitedPos = ApplyMoveLimit(tempLimitedPos);
                    cachedTransform.localPosition = tempLimitedPos;
                }

                if (null != dragUpdateCbs)
                {
                    for (int i = 0; i < dragUpdateCbs.Count; ++i)
                    {
                        if (null != dragUpdateCbs[i])
                        {
                            dragUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern along x with +moveStep.
        /// </summary>
        private void MoveRight()
        {
            if (null != cachedTransform)
            {
                //------ Don't move if smaller than 1.0
                bool tempLocalScaleIsAtLeast1 = false;
                if (!canMoveWhenScaleSmallerThanOne)
                {
                    if (cachedTransform.localScale.x <= 1.0f)
                    {
                        tempLocalScaleIsAtLeast1 = true;
                    }
                }

                if (tempLocalScaleIsAtLeast1)
                {
                    cachedTransform.localPosition = Vector3.zero;
                }
                else
                {
                    Vector3 tempLimitedPos = cachedTransform.localPosition + new Vector3(moveStep, 0f, 0f);
                    tempLimitedPos = ApplyMoveLimit(tempLimitedPos);
                    cachedTransform.localPosition = tempLimitedPos;
                }

                if (null != dragUpdateCbs)
                {
                    for (int i = 0; i < dragUpdateCbs.Count; ++i)
                    {
                        if (null != dragUpdateCbs[i])
                        {
                            dragUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern along x with -moveStep.
        /// </summary>
        private void MoveLeft()
        {
            if (null != cachedTransform)
            {
                //------ Don't move if smaller than 1.0
                bool tempLocalScaleIsAtLeast1 = false;
                if (!canMoveWhenScaleSmallerThanOne)
                {
                    if (cachedTransform.localScale.x <= 1.0f)
                    {
                        tempLocalScaleIsAtLeast1 = true;
                    }
                }

                if (tempLocalScaleIsAtLeast1)
                {
                    cachedTransform.localPosition = Vector3.zero;
                }
                else
                {
                    Vector3 tempLimitedPos = cachedTransform.localPosition + new Vector3(-moveStep, 0f, 0f);
                    tempLimitedPos = ApplyMoveLimit(tempLimitedPos);
                    cachedTransform.localPosition = tempLimitedPos;
                }

                if (null != dragUpdateCbs)
                {
                    for (int i = 0; i < dragUpdateCbs.Count; ++i)
                    {
                        if (null != dragUpdateCbs[i])
                        {
                            dragUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Absolute pan used by the phone touch handler: follows the small-scale rule, clamps,
        /// applies, and fires drag-update callbacks.
        /// </summary>
        public void MoveToUpdate(float inX, float inY)
        {
            if (null != cachedTransform)
            {
                //------ Don't move if smaller than 1.0
                bool tempLocalScaleIsAtLeast1 = false;
                if (!canMoveWhenScaleSmallerThanOne)
                {
                    if (cachedTransform.localScale.x <= 1.0f)
                    {
                        tempLocalScaleIsAtLeast1 = true;
                    }
                }

                if (tempLocalScaleIsAtLeast1)
                {
                    cachedTransform.localPosition = Vector3.zero;
                }
                else
                {
                    Vector3 tempLimitedPos = new Vector3(inX, inY, 0f);
                    tempLimitedPos = ApplyMoveLimit(tempLimitedPos);
                    cachedTransform.localPosition = tempLimitedPos;
                }

                if (null != dragUpdateCbs)
                {
                    for (int i = 0; i < dragUpdateCbs.Count; ++i)
                    {
                        if (null != dragUpdateCbs[i])
                        {
                            dragUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Absolute pan that does not apply the small-scale rule and reports through drag-end
        /// callbacks rather than drag-update ones.
        /// </summary>
        public void MoveTo(float inX, float inY)
        {
            if (null != cachedTransform)
            {
                Vector3 tempLimitedPos = new Vector3(inX, inY, 0f);
                tempLimitedPos = ApplyMoveLimit(tempLimitedPos);
                cachedTransform.localPosition = tempLimitedPos;

                ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            }
        }

        /// <summary>
        /// Each touchpad direction pans the content the opposite way: up calls MoveDown, down calls
        /// MoveUp, right calls MoveLeft, and left calls MoveRight.
        /// </summary>
        private void MoveUpForRightHand()
        {
            MoveDown();
        }

        /// <summary>
        /// Releasing a direction reports the settled position through the drag-end callbacks, once
        /// per release.
        /// </summary>
        private void MoveUpPressUpForRightHand()
        {
            Debug.Log("[PDSUiZoomHelper][MoveUpPressUpForRightHand][Enter]");
            ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            Debug.Log("[PDSUiZoomHelper][MoveUpPressUpForRightHand][Leave]");
        }

        private void MoveUpForLeftHand()
        {
            MoveDown();
        }

        private void MoveUpPressUpForLeftHand()
        {
            Debug.Log("[PDSUiZoomHelper][MoveUpPressUpForLeftHand][Enter]");
            ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            Debug.Log("[PDSUiZoomHelper][MoveUpPressUpForLeftHand][Leave]");
        }

        private void MoveDownForRightHand()
        {
            MoveUp();
        }

        private void MoveDownPressUpForRightHand()
        {
            Debug.Log("[PDSUiZoomHelper][MoveDownPressUpForRightHand][Enter]");
            ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            Debug.Log("[PDSUiZoomHelper][MoveDownPressUpForRightHand][Leave]");
        }

        private void MoveDownForLeftHand()
        {
            MoveUp();
        }

        private void MoveDownPressUpForLeftHand()
        {
            Debug.Log("[PDSUiZoomHelper][MoveDownPressUpForLeftHand][Enter]");
            ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            Debug.Log("[PDSUiZoomHelper][MoveDownPressUpForLeftHand][Leave]");
        }

        private void MoveRightForRightHand()
        {
            MoveLeft();
        }

        private void MoveRightPressUpForRightHand()
        {
            Debug.Log("[PDSUiZoomHelper][MoveRightPressUpForRightHand][Enter]");
            ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            Debug.Log("[PDSUiZoomHelper][MoveRightPressUpForRightHand][Leave]");
        }

        private void MoveRightForLeftHand()
        {
            MoveLeft();
        }

        private void MoveRightPressUpForLeftHand()
        {
            Debug.Log("[PDSUiZoomHelper][MoveRightPressUpForLeftHand][Enter]");
            ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            Debug.Log("[PDSUiZoomHelper][MoveRightPressUpForLeftHand][Leave]");
        }

        private void MoveLeftForRightHand()
        {
            MoveRight();
        }

        private void MoveLeftPressUpForRightHand()
        {
            Debug.Log("[PDSUiZoomHelper][MoveLeftPressUpForRightHand][Enter]");
            ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            Debug.Log("[PDSUiZoomHelper][MoveLeftPressUpForRightHand][Leave]");
        }

        private void MoveLeftForLeftHand()
        {
            MoveRight();
        }

        private void MoveLeftPressUpForLeftHand()
        {
            Debug.Log("[PDSUiZoomHelper][MoveLeftPressUpForLeftHand][Enter]");
            ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            Debug.Log("[PDSUiZoomHelper][MoveLeftPressUpForLeftHand][Leave]");
        }

        //--- PAC controller's touch input
        void OnPacTouch(Hand inHand, Vector2 inPoint)
        {
            // A zero point means no touch: it resets the reference so the next real point starts a
            // new swipe.
            if (inPoint == Vector2.zero)
            {
                previousPoint = inPoint;
                return;
            }

            // The delta is previous minus current, and swipeMoveMag is negative, so the content
            // moves with the finger: previous (0.2, 0.5) to current (0.3, 0.5) gives delta (-0.1,
            // 0) and a shift of +6 in x.
            Vector2 delta = previousPoint - inPoint;
            previousPoint = inPoint;

            Vector2 moveToNewPos = new Vector2(cachedTransform.localPosition.x + delta.x * swipeMoveMag, cachedTransform.localPosition.y + delta.y * swipeMoveMag);

            // Goes through MoveToUpdate so touch swipes obey the same clamp and small-scale rule
            // as the other pans.
            MoveToUpdate(moveToNewPos.x, moveToNewPos.y);
        }

        void OnPacTouchUp(Hand hand, Vector2 inPoint)
        {
            // Back to the no-touch marker when the finger lifts.
            previousPoint = Vector2.zero;
        }

        void OnPacTouchDown(Hand hand, Vector2 inPoint)
        {
            // Seeds the reference with the touch-down point so the first OnPacTouch delta is
            // measured from it.
            previousPoint = inPoint;
        }

        #endregion

        #region Get/Set for HVR
        /// <summary>
        /// Returns the origin if Awake has not yet cached the transform.
        /// </summary>
        public Vector3 GetControlledTransformLocalPos()
        {
            if (null != cachedTransform)
            {
                return (cachedTransform.localPosition);
            }
            return (Vector3.zero);
        }

        /// <summary>
        /// Falls back to unit scale when no transform is cached.
        /// </summary>
        public Vector3 GetControlledTransformScale()
        {
            if (null != cachedTransform)
            {
                return (cachedTransform.localScale);
            }
            return (Vector3.one);
        }
        #endregion

        #region Limit
        /// <summary>
        /// Sets symmetric limits to half the scaled size: sizeDelta (800, 600) at scale 2 gives x
        /// within ±800 and y within ±600, so zooming in widens the pan range.
        /// </summary>
        private void CalcMoveLimit()
        {
            if (null == targetRect)
            {
                Debug.LogError("[PDSUiZoomHelper][CalcMoveLimit] targetRect is null");
                return;
            }
            moveXMax = (targetRect.sizeDelta.x * targetRect.localScale.x) / 2f;
            moveXMin = -1f * moveXMax;
            moveYMax = (targetRect.sizeDelta.y * targetRect.localScale.y) / 2f;
            moveYMin = -1f * moveYMax;
            Debug.Log("[PDSUiZoomHelper][CalcMoveLimit] moveXMax : " + moveXMax + ", moveYMax : " + moveYMax);
        }

        /// <summary>
        /// Clamps each axis on its own and keeps z: with limits ±1000 and ±400, (1200, -500)
        /// becomes (1000, -400).
        /// </summary>
        private Vector3 ApplyMoveLimit(Vector3 inPos)
        {
            Debug.Log("[PDSUiZoomHelper][ApplyMoveLimit] inPos : " + inPos);
            Vector3 tempLimitedPos = inPos;
            if (tempLimitedPos.x > moveXMax)
            {
                tempLimitedPos = new Vector3(moveXMax, tempLimitedPos.y, tempLimitedPos.z);
            }
            if (tempLimitedPos.x < moveXMin)
            {
                tempLimitedPos = new Vector3(moveXMin, tempLimitedPos.y, tempLimitedPos.z);
            }
            if (tempLimitedPos.y > moveYMax)
            {
                tempLimitedPos = new Vector3(tempLimitedPos.x, moveYMax, tempLimitedPos.z);
            }
            if (tempLimitedPos.y < moveYMin)
            {
                tempLimitedPos = new Vector3(tempLimitedPos.x, moveYMin, tempLimitedPos.z);
            }
            Debug.Log("[PDSUiZoomHelper][ApplyMoveLimit] tempLimitedPos : " + tempLimitedPos);
            return tempLimitedPos;
        }

        /// <summary>
        /// Uses Unity's Plane.Raycast, which reports no hit when the ray is parallel to the plane
        /// or the plane lies behind the ray origin; outIntersectPoint is Vector3.zero in that case.
        /// </summary>
        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            //--- Calculation of intersection point.
            Plane tempDraggingPlane = new Plane(inPlaneNormal, inPlanePoint);
            Ray tempDraggingRay = new Ray(inRayOrigin, inRayDir);

            float tempLength = 0f;
            bool tempResult = tempDraggingPlane.Raycast(tempDraggingRay, out tempLength);
            if (true == tempResult)
            {
                outIntersectPoint = tempDraggingRay.GetPoint(tempLength);
                return true;
            }
            else
            {
                outIntersectPoint = Vector3.zero;
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Shared by the release, MoveTo and touchpad-release paths. The arguments are passed
        /// through unchanged, so each caller decides which position and scale are reported.
        /// </summary>
        private void ExecuteDragEndCb(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (null != dragEndCbs)
            {
                for (int i = 0; i < dragEndCbs.Count; ++i)
                {
                    if (null != dragEndCbs[i])
                    {
                        dragEndCbs[i](inX, inY, inScaleX, inScaleY);
                    }
                }
            }
        }

        public float GetZoomMax()
        {
            return zoomMax;
        }

        public float GetZoomMin()
        {
            return zoomMin;
        }

        private void OnUserRightHandMakeFistUpdate()
        {
        }

        private void OnUserLeftHandMakeFistUpdate()
        {
        }

        #region PAC Restriction
        /// <summary>
        /// True when either controller renders as a phone. A missing system or input yields false.
        /// Unlike OnEnable, which looks at the left controller only when the right manager is null,
        /// both controllers are considered here.
        /// </summary>
        private bool IsControllerPAC()
        {
            return null != VRSystem.instance && null != VRSystem.instance.Input && VRSystem.instance.Input.OneOfControllerIsType(VRControllerRenderModelType.Phone);
        }

        /// <summary>
        /// Binds the shared touch command to the touchpad touch event for one hand only.
        /// </summary>
        private void RegisterPacMovementCommand(Hand inHand)
        {
            Debug.Log("[PDSUiZoomHelper][RegisterPacMovementCommand][Enter] inHand : " + inHand);
            if (Hand.LEFT == inHand)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
            }
            else if (Hand.RIGHT == inHand)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
            }
            else
            {
                Debug.LogError("[PDSUiZoomHelper][RegisterPacMovementCommand] unknown hand");
            }
            Debug.Log("[PDSUiZoomHelper][RegisterPacMovementCommand][Leave] inHand : " + inHand);
        }

        /// <summary>
        /// Call before DestroyMoveCommandForPac, because that method nulls the command this one
        /// passes to the hotkey manager.
        /// </summary>
        private void UnregisterPacMovementCommand(Hand inHand)
        {
            Debug.Log("[PDSUiZoomHelper][UnregisterPacMovementCommand][Enter] inHand : " + inHand);
            if (Hand.LEFT == inHand)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
            }
            else if (Hand.RIGHT == inHand)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
            }
            else
            {
                Debug.LogError("[PDSUiZoomHelper][UnregisterPacMovementCommand] unknown hand");
            }
            Debug.Log("[PDSUiZoomHelper][UnregisterPacMovementCommand][Leave] inHand : " + inHand);
        }
        #endregion
    }
}
