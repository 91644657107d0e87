/*
 * Lets a UI panel be dragged with one controller or hand ray and pinch-zoomed with two, by moving
 * and scaling either this object's own transform or a child created in Awake. A single-hand press
 * records the offset between the ray's hit on the parent panel plane and the current position.
 * Update then re-intersects that ray with the plane every frame and applies the same offset,
 * clamped to limits taken from the RectTransform size. A two-hand press records the starting hand
 * distance, scale and midpoint, and each held frame scales by the ratio of distances while keeping
 * that midpoint in place. Stepped zoom, ZoomTo and MoveTo drive the same transform, and every path
 * reports position and scale through the registered callback lists.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// A drag is driven by one hand at a time: a press from one hand is ignored while the other
    /// hand's press flag is set, and a two-hand press ends any single-hand drag before zooming
    /// starts.
    /// </summary>
    public class PDSUiTwoHandsZoomHelper : MonoBehaviour
    {
        private const string Tag = "PDSUiTwoHandsZoomHelper";

        // common
        [SerializeField]
        private float zoomMax = 8.0f;
        /// <summary>
        /// Upper bound for pinch zoom, ZoomTo and ZoomInStep; it equals the last entry of
        /// zoomSteps.
        /// </summary>
        [SerializeField]
        private float zoomMin = 0.0625f;
        /// <summary>
        /// Lower bound for the same zoom paths; it equals the first entry of zoomSteps.
        /// </summary>
        [SerializeField]
        private Transform parentTransform;
        /// <summary>
        /// Panel whose plane and local space are used for ray intersection and hand positions.
        /// Update, OnButtonPressDown and the two-hand handlers dereference it without a null check,
        /// so it must be assigned in the inspector.
        /// </summary>
        [SerializeField]
        private float moveStep = 2;
        /// <summary>
        /// Guards the one-time enlargement in OnEnable so repeated enables do not compound it: the
        /// default 2 becomes 10 once, not 50 after a second enable.
        /// </summary>
        private bool isMoveStepEnlarged = false;
        /// <summary>
        /// When false, single-hand presses and Update ignore dragging entirely; two-hand zoom is
        /// not affected.
        /// </summary>
        [SerializeField]
        private bool isSupportDragMove = true;
        /// <summary>
        /// Read once in Awake: true scales and moves this transform itself, false creates a child
        /// named ZoomObj and drives that child instead.
        /// </summary>
        [SerializeField]
        private bool isZoomDirectly = true;
        /// <summary>
        /// When false, pinch only scales without repositioning, move limits are neither recomputed
        /// nor applied, and drag callbacks sent through the Execute helpers are suppressed; zoom
        /// update callbacks still fire.
        /// </summary>
        [SerializeField]
        private bool isZoomAndMove = true;
        /// <summary>
        /// With false, any x scale at or below 1 pins the position to zero during both drag and
        /// pinch, so a zoomed-out panel stays centred.
        /// </summary>
        [SerializeField]
        private bool canMoveWhenScaleSmallerThanOne = false;
        /// <summary>
        /// The transform that is actually moved and scaled. It is null until Awake, which is why
        /// the public zoom and move methods check it first.
        /// </summary>
        private Transform cachedTransform;

        // zoom
        private float[] zoomSteps = new float[] { 0.0625f, 0.125f, 0.25f, 0.333f, 0.50f, 0.667f, 0.75f, 1f, 1.25f, 1.5f, 2f, 3f, 4f, 8f };


        // zoom and drag
        private float moveXMax = 500;
        private float moveXMin = -500;
        private float moveYMax = 200;
        private float moveYMin = -200;
        /// <summary>
        /// Source of the size used for move limits; it is null when this object has no
        /// RectTransform, in which case limits keep their defaults.
        /// </summary>
        private RectTransform targetRect;

        /// <summary>
        /// Set by OnButtonPressDown and cleared by ReleaseMoveUpdate. The flags are never both
        /// true, because each hand's press is ignored while the other's flag is set.
        /// </summary>
        private bool isRightControllerPressDown = false;
        private bool isLeftControllerPressDown = false;

        // draggingController or draggingHandController indicate dragging which hand, and same for isRightControllerPressDown or isLeftControllerPressDown
        private IControllerManager draggingController = null;
        private IHandTrackingHandManager draggingHandController = null;
        /// <summary>
        /// Current position minus the grab point, both in parentTransform's local XY, captured at
        /// press so the panel does not jump to the ray hit; z is always zero.
        /// </summary>
        private Vector3 startDraggingOffset;

        // zoom
        private bool isZooming = false;
        /// <summary>
        /// Distance between the two hand hits at zoom start, in parentTransform's local XY; it is
        /// the divisor of the pinch scale ratio.
        /// </summary>
        private float startZoomDistance;
        /// <summary>
        /// x scale of cachedTransform at zoom start; pinch scale is this value times the distance
        /// ratio.
        /// </summary>
        private float startZoomScale;
        /// <summary>
        /// Position of cachedTransform at zoom start with z zeroed, used as the base for
        /// repositioning while pinching.
        /// </summary>
        private Vector3 targetCenterPos;
        /// <summary>
        /// Midpoint of the two hits in cachedTransform's own local space at zoom start, so it names
        /// a point on the content rather than on the panel.
        /// </summary>
        private Vector3 zoomCenterPos;

        /// <summary>
        /// Gates only the press-down and held two-hand entry points. Release handlers run
        /// regardless, so an active drag or zoom can still end after Allow is turned off.
        /// </summary>
        public bool Allow { get => allow; set => allow = value; }

        /// <summary>
        /// Callback lists accept duplicates and null entries; null entries are skipped when
        /// invoking.
        /// </summary>
        private List<PDSUiImageChangeDelegate> dragStartCbs = new List<PDSUiImageChangeDelegate>();
        private List<PDSUiImageChangeDelegate> dragEndCbs = new List<PDSUiImageChangeDelegate>();
        private List<PDSUiImageChangeDelegate> dragUpdateCbs = new List<PDSUiImageChangeDelegate>();
        private List<PDSUiImageChangeDelegate> zoomUpdateCbs = new List<PDSUiImageChangeDelegate>();
        private bool allow = true;

        /// <summary>
        /// Every callback receives cachedTransform's local position x and y followed by its local
        /// scale x and y.
        /// </summary>
        public delegate void PDSUiImageChangeDelegate(float inX, float inY, float inScaleX, float inScaleY);

        /// <summary>
        /// Picks the transform to drive, then computes move limits; it runs before OnEnable, so
        /// cachedTransform is ready by the time any input arrives.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[PDSUiTwoHandsZoomHelper][Awake]");
            
            // zoom directly or zoom with an additional GameObject
            if (isZoomDirectly)
            {
                cachedTransform = transform;
            }
            else
            {
                // The child is created at runtime and parented to this transform, so it inherits
                // this object's placement and its own local position and scale start at their
                // identity values.
                cachedTransform = new GameObject("ZoomObj").transform;
                cachedTransform.SetParent(transform);
            }

            targetRect = GetComponent<RectTransform>();
            if (null == targetRect)
            {
                Debug.LogError("[PDSUiTwoHandsZoomHelper][Awake] targetRect is null");
            }
            // Replaces the default limits right away when a rect exists and isZoomAndMove is true;
            // otherwise the defaults remain.
            CalcMoveLimit();
        }

        /// <summary>
        /// Checks the right controller first and falls back to the left one; the step is enlarged
        /// only when the found controller reports the Phone render model.
        /// </summary>
        private void OnEnable()
        {
            var tmpController = VRSystem.instance.RightControllerManager;
            if (null == tmpController)
            {
                tmpController = VRSystem.instance.LeftControllerManager;
            }
            if (!isMoveStepEnlarged && null != tmpController && VRControllerRenderModelType.Phone == tmpController.GetRenderModelType())
            {
                Debug.Log("[PDSUiTwoHandsZoomHelper][OnEnable] it's PAC controller, enlarge the move step");
                moveStep *= 5;
                isMoveStepEnlarged = true;
            }
        }

        /// <summary>
        /// Drops all registered callbacks so no listener is invoked from a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            dragStartCbs.Clear();
            dragEndCbs.Clear();
            dragUpdateCbs.Clear();
            zoomUpdateCbs.Clear();
        }

        // Update is called once per frame
        private void Update()
        {
            // Exits when nothing is dragging, during a pinch, or when dragging is off; a press
            // that found neither controller nor hand manager also lands here.
            if ((null == draggingController && null == draggingHandController) || isZooming || (false == isSupportDragMove)) return;

            if (isRightControllerPressDown || isLeftControllerPressDown)
            {
                // The plane normal is the panel's backward direction; with a point on the panel it
                // defines the plane the ray is intersected with.
                var tmpParrentPanelForward = -parentTransform.forward;                
                Transform tmpDraggingTransform;
                Vector3 tmpDraggingTransformPos, tmpDraggingTransformForward;

                if (null != draggingController || null != draggingHandController)
                {
                    if (null != draggingController)
                    {
                        tmpDraggingTransform = draggingController.ControllerObj.transform;
                    }
                    else // only draggingHandController != null
                    {
                        tmpDraggingTransform = draggingHandController.HandRayObj.transform;
                    }
                    tmpDraggingTransformPos = tmpDraggingTransform.position;
                    tmpDraggingTransformForward = tmpDraggingTransform.forward;
                }
                else
                {
                    return;
                }

                Vector3 tmp;
                // If the ray is parallel to the panel or meets it behind its origin there is no
                // intersection, and the position is left unchanged this frame.
                if (IsRayIntersectWithPlane(tmpDraggingTransformPos, tmpDraggingTransformForward, parentTransform.position, tmpParrentPanelForward, out tmp))
                {
                    // Converts the world hit into parentTransform's local space and adds the grab
                    // offset. Example: offset (-20,-5) with a hit at (50,5) gives (30,0).
                    var tempDraggingPos = parentTransform.InverseTransformPoint(tmp);
                    var tmpOnPlane = new Vector3(tempDraggingPos.x + startDraggingOffset.x, tempDraggingPos.y + startDraggingOffset.y, 0);
                    
                    // Skip move if scale is smaller than one
                    var skipMove = false;
                    // Only the x scale is checked; with canMoveWhenScaleSmallerThanOne false,
                    // scale 1 and below keeps the panel at zero instead of following the ray.
                    if (!canMoveWhenScaleSmallerThanOne && cachedTransform.localScale.x <= 1)
                    {
                        skipMove = true;
                    }

                    if (skipMove)
                    {
                        cachedTransform.localPosition = Vector3.zero;
                    }
                    else
                    {
                        // Clamps to the rect-based limits before assigning, so a fast swipe cannot
                        // push the panel past half its scaled size.
                        tmpOnPlane = ApplyMoveLimit(tmpOnPlane);
                        cachedTransform.localPosition = tmpOnPlane;
                    }

                    // These callbacks are invoked directly and are not gated by isZoomAndMove,
                    // unlike ExecuteDragUpdateCb.
                    if (dragUpdateCbs != null)
                    {
                        for (var i = 0; i < dragUpdateCbs.Count; i++)
                        {
                            if (dragUpdateCbs[i] != null)
                            {
                                dragUpdateCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                            }
                        }
                    }
                }

                // It's necessary to detect whether or not it's pressing up outside the UI ScrollRect and DualCanvasUiInteractionGroup,
                // the pressed button may be used to drag, so that pressing up event caught from it couldn't be sent to the ScrollRect or DualCanvasUiInteractionGroup
                // so that, we have to detect it's pressing up here, to figure out dragging end event
                if (isRightControllerPressDown && null != draggingController && Hand.RIGHT == draggingController.controllerHand)
                {
                    // Only controller drags are polled here; hand-tracking drags leave
                    // draggingController null and end through the press-up events instead. Either
                    // trigger or grip release ends the drag.
                    if (CommonComponent.VRSystem.instance.Input.GetPressUp(CommonComponent.ButtonId.TRIGGER, CommonComponent.Hand.RIGHT) ||
                        CommonComponent.VRSystem.instance.Input.GetPressUp(CommonComponent.ButtonId.GRIP, CommonComponent.Hand.RIGHT))
                    {
                        Debug.Log("[PDSUiTwoHandsZoomHelper][Update] Right hand trigger or grip up while dragging");
                        OnButtonPressUpNoMatterHovering(CommonComponent.Hand.RIGHT);
                    }
                }
                if (isLeftControllerPressDown && null != draggingController && Hand.LEFT == draggingController.controllerHand)
                {
                    if (CommonComponent.VRSystem.instance.Input.GetPressUp(CommonComponent.ButtonId.TRIGGER, CommonComponent.Hand.LEFT) ||
                        CommonComponent.VRSystem.instance.Input.GetPressUp(CommonComponent.ButtonId.GRIP, CommonComponent.Hand.LEFT))
                    {
                        Debug.Log("[PDSUiTwoHandsZoomHelper][Update] Left hand trigger or grip up while dragging");
                        OnButtonPressUpNoMatterHovering(CommonComponent.Hand.LEFT);
                    }
                }
            }
        }

        /// <summary>
        /// cancel dragging,
        /// either from PressUp event or keep checking hand button PressUp event
        /// </summary>
        private void ReleaseMoveUpdate(CommonComponent.Hand inHand)
        {            
            // Only the hand that owns the drag can end it; a release from the other hand changes
            // nothing and fires no callback. When it does end, both sources are cleared and drag
            // end callbacks fire once.
            var bDragEnd = false;
            if (CommonComponent.Hand.RIGHT == inHand && isRightControllerPressDown)
            {
                Debug.Log("[PDSUiTwoHandsZoomHelper][ReleaseMoveUpdate] isRightControllerPressDown : " + isRightControllerPressDown);
                bDragEnd = true;
                isRightControllerPressDown = false;
            }
            else if (CommonComponent.Hand.LEFT == inHand && isLeftControllerPressDown)
            {
                Debug.Log("[PDSUiTwoHandsZoomHelper][ReleaseMoveUpdate] isLeftControllerPressDown : " + isLeftControllerPressDown);
                bDragEnd = true;
                isLeftControllerPressDown = false;
            }
            if (bDragEnd)
            {
                draggingController = null;
                draggingHandController = null;
                ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            }
        }

        /// <summary>
        /// Returns early when not zooming, so a release after a single-hand drag does not fire a
        /// second drag end. Ending a zoom fires drag end callbacks, as there is no separate zoom
        /// end list.
        /// </summary>
        private void ReleaseZoomUpdate()
        {
            if (false == isZooming)
            {
                return;
            }
            isZooming = false;
            ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
        }

        /// <summary>
        /// Starts a single-hand drag: it chooses the controller manager over the hand manager,
        /// fires drag start callbacks, then records the grab offset. Presses are ignored when Allow
        /// is false, while zooming, or when dragging is unsupported.
        /// </summary>
        public void OnButtonPressDown(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo)
        {
            if (!allow)
            {
                Debug.Log("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] allow : " + allow);
                return;
            }
            if (isZooming || false == isSupportDragMove)
            {
                Debug.Log(string.Format("[{0}][OnButtonPressDown] Skip if is zooming or not support dragging! isZooming: {1} isSupportDragMove: {2}", Tag, isZooming, isSupportDragMove));
                return;
            }

            Debug.Log("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] inHand : " + inHand);
            if (CommonComponent.Hand.RIGHT == inHand)
            {            // right hand
                // If the left hand already holds the drag, no state changes here, but the offset
                // block below still runs for the existing dragging source.
                if (!isLeftControllerPressDown)
                {
                    isRightControllerPressDown = true;

                    // initialize variables
                    draggingController = null;
                    draggingHandController = null;
                    // A physical controller is preferred; the hand-tracking manager is used only
                    // when no controller manager is present.
                    if (null != inInfo.RightControl.controlManager)
                    {
                        draggingController = inInfo.RightControl.controlManager;
                        Debug.Log("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] Assign draggingController");
                    }
                    else if (null != inInfo.RightControl.handManager)
                    {
                        Debug.Log("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] controlManager is null, should be hand tracking controller");
                        draggingHandController = inInfo.RightControl.handManager;
                    }
                    else
                    {
                        Debug.LogError("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] Both controlManager and handManager are null!");
                        // Returning here leaves the right press flag set with no dragging source,
                        // so Update exits early until a right release clears the flag.
                        return;
                    }

                    // execute dragStart callback
                    if ((null != draggingController || null != draggingHandController) && (dragStartCbs != null))
                    {
                        for (var i = 0; i < dragStartCbs.Count; i++)
                        {
                            if (dragStartCbs[i] != null)
                            {
                                dragStartCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                            }
                        }
                    }
                }
            }
            else if (CommonComponent.Hand.LEFT == inHand)
            {            // left hand
                if (!isRightControllerPressDown)
                {
                    // Mirrors the right-hand branch: the left press counts only while the right
                    // hand is not dragging.
                    isLeftControllerPressDown = true;

                    // initialize variables
                    draggingController = null;
                    draggingHandController = null;
                    if (null != inInfo.LeftControl.controlManager)
                    {
                        draggingController = inInfo.LeftControl.controlManager;
                        Debug.Log("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] Assign draggingController");
                    }
                    else if (null != inInfo.LeftControl.handManager)
                    {
                        Debug.Log("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] controlManager is null, should be hand tracking controller");
                        draggingHandController = inInfo.LeftControl.handManager;
                    }
                    else
                    {
                        Debug.LogError("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] Both controlManager and handManager are null!");
                        return;
                    }

                    // execute dragStart callback
                    if ((null != draggingController || null != draggingHandController) && (dragStartCbs != null))
                    {
                        for (var i = 0; i < dragStartCbs.Count; i++)
                        {
                            if (dragStartCbs[i] != null)
                            {
                                dragStartCbs[i](cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                            }
                        }
                    }
                }
            }

            // Records the grab offset at press time so later frames in Update can keep the same
            // relative position between ray hit and panel.
            if (null != draggingController || null != draggingHandController)
            {
                // calculate when it's first pressed
                var tmpParrentPanelForward = -parentTransform.forward;                
                Transform tmpDraggingTransform = null;

                if (null != draggingController)
                {
                    tmpDraggingTransform = draggingController.ControllerObj.transform;
                }
                else // only draggingHandController != null
                {
                    tmpDraggingTransform = draggingHandController.HandRayObj.transform;
                }

                Vector3 tmpDraggingTransformPos = tmpDraggingTransform.position;
                Vector3 tmpDraggingTransformForward = tmpDraggingTransform.forward;
                RaycastHit[] raycastHits = new RaycastHit[1];
                // A physics collider must be hit first, and only one hit is stored; with no hit
                // the offset keeps its previous value.
                if (Physics.RaycastNonAlloc(tmpDraggingTransformPos, tmpDraggingTransformForward, raycastHits) > 0)
                {
                    var tmp = raycastHits[0].point;
                    // The physics hit is then replaced by the intersection with the panel plane,
                    // giving the same point Update computes later. If the plane is missed, the out
                    // value is Vector3.zero after the error is logged.
                    if (!IsRayIntersectWithPlane(tmpDraggingTransformPos, tmpDraggingTransformForward, parentTransform.position, tmpParrentPanelForward, out tmp))
                    {
                        Debug.LogError("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] Fatal error, user click on the UI but the controller ray didn't hit the UI plane");
                    }

                    var tempDraggingInitPos = parentTransform.InverseTransformPoint(tmp);
                    var tempTransformInitPos = cachedTransform.localPosition;
                    // Example: position (10,0,0) and grab point (30,5,z) give offset (-20,-5,0);
                    // Update adds this back to each new hit.
                    startDraggingOffset = new Vector3(tempTransformInitPos.x - tempDraggingInitPos.x, tempTransformInitPos.y - tempDraggingInitPos.y, 0);
                    Debug.Log("[PDSUiTwoHandsZoomHelper][OnButtonPressDown] tempDraggingInitPos : " + tempDraggingInitPos + ", tempTransformInitPos : " + tempTransformInitPos);
                }
            }
        }

        /// <summary>
        /// Ends both a single-hand drag of that hand and any pinch; each release path fires drag
        /// end callbacks only if its state was active.
        /// </summary>
        public void OnButtonPressUp(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo)
        {
            Debug.Log("[PDSUiTwoHandsZoomHelper][OnButtonPressUp]");
            ReleaseMoveUpdate(inHand);
            ReleaseZoomUpdate();
        }

        /// <summary>
        /// workaround for the two buttons on DualCanvasUiInteractionGroup,
        /// their pressing up event is caught no matter hovering or not,
        /// and it ends dragging and zooming of the given hand.
        /// </summary>
        public void OnButtonPressUpNoMatterHovering(CommonComponent.Hand inHand)
        {
            // Same release as OnButtonPressUp, reached even when the ray no longer hovers the UI.
            Debug.Log("[PDSUiTwoHandsZoomHelper][OnButtonPressUpNoMatterHovering]");
            ReleaseMoveUpdate(inHand);
            ReleaseZoomUpdate();
        }

        /// <summary>
        /// Starts a pinch. Both rays must have hit something; otherwise it logs and returns without
        /// changing any state. Any single-hand drag is ended first, so drag end fires before the
        /// new drag start.
        /// </summary>
        public void OnBothHandsPressDown(CommonComponent.InputInfo inInfo)
        {
            if (!allow)
            {
                Debug.Log("[PDSUiTwoHandsZoomHelper][OnBothHandsPressDown] allow : " + allow);
                return;
            }
            Debug.Log("[PDSUiTwoHandsZoomHelper][OnBothHandsPressDown]");

            Vector3 rightHandPosOnPlane, targetRightHandPosOnPlane;
            if (inInfo.RightControl.raycastHit.HasValue)
            {
                var rightHand = inInfo.RightControl.raycastHit.Value;
                // Each hit is taken in two spaces: the panel's space for measuring hand distance,
                // and the content's own space for the zoom centre.
                rightHandPosOnPlane = parentTransform.InverseTransformPoint(rightHand.point);
                targetRightHandPosOnPlane = cachedTransform.InverseTransformPoint(rightHand.point);
            }
            else
            {
                Debug.LogError("[PDSUiTwoHandsZoomHelper][OnBothHandsPressDown] Fatal error, user click on the UI but the right controller ray didn't hit the UI plane");
                return;
            }

            Vector3 leftHandPosOnPlane, targetLeftHandPosOnPlane;
            if (inInfo.LeftControl.raycastHit.HasValue)
            {
                var leftHand = inInfo.LeftControl.raycastHit.Value;
                leftHandPosOnPlane = parentTransform.InverseTransformPoint(leftHand.point);
                targetLeftHandPosOnPlane = cachedTransform.InverseTransformPoint(leftHand.point);
            }
            else
            {
                Debug.LogError("[PDSUiTwoHandsZoomHelper][OnBothHandsPressDown] Fatal error, user click on the UI but the left controller ray didn't hit the UI plane");
                return;
            }

            // turn off the dragging state
            if (isLeftControllerPressDown)
            {
                // Only the hand whose flag is set is released, since at most one of the two flags
                // can be true.
                ReleaseMoveUpdate(Hand.LEFT);
            }
            else if (isRightControllerPressDown)
            {
                ReleaseMoveUpdate(Hand.RIGHT);
            }

            // record the states when zooming started
            targetCenterPos = cachedTransform.localPosition;
            // z is dropped so the pinch moves the content only within the panel plane.
            targetCenterPos.z = 0;
            // Example: content-space hits (40,10) and (60,30) give a zoom centre of (50,20).
            zoomCenterPos = (targetRightHandPosOnPlane + targetLeftHandPosOnPlane) / 2;
            zoomCenterPos.z = 0;

            //calculate the vector between the first pages,
            //the convert it to scale rate
            var tempZoomVector = rightHandPosOnPlane - leftHandPosOnPlane;
            // Distance is measured in the panel's XY only, so differences in depth between the
            // hands do not change the scale.
            tempZoomVector.z = 0;

            isZooming = true;
            // A zero start distance makes the later ratio divide by zero, so the pinch scale then
            // depends only on how Mathf.Clamp treats the result.
            startZoomDistance = tempZoomVector.magnitude;
            startZoomScale = cachedTransform.localScale.x;

            // execute dragStart callback
            ExecuteDragStartCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);

        }

        /// <summary>
        /// Runs each held frame and depends on startZoomDistance, startZoomScale, targetCenterPos
        /// and zoomCenterPos recorded by OnBothHandsPressDown. Frames where either ray misses are
        /// skipped and the transform keeps its last value.
        /// </summary>
        public void OnBothHandsPress(CommonComponent.InputInfo inInfo)
        {
            if (!allow)
            {
                return;
            }

            Vector3 rightHandPosOnPlane;
            if (inInfo.RightControl.raycastHit.HasValue)
            {
                var rightHand = inInfo.RightControl.raycastHit.Value;
                rightHandPosOnPlane = parentTransform.InverseTransformPoint(rightHand.point);
            }
            else
            {
                Debug.LogError("[PDSUiTwoHandsZoomHelper][OnBothHandsPress] Fatal error, user click on the UI but the right controller ray didn't hit the UI plane");
                return;
            }

            Vector3 leftHandPosOnPlane;
            if (inInfo.LeftControl.raycastHit.HasValue)
            {
                var leftHand = inInfo.LeftControl.raycastHit.Value;
                leftHandPosOnPlane = parentTransform.InverseTransformPoint(leftHand.point);
            }
            else
            {
                Debug.LogError("[PDSUiTwoHandsZoomHelper][OnBothHandsPress] Fatal error, user click on the UI but the left controller ray didn't hit the UI plane");
                return;
            }

            //calculate the vector between the first pages,
            //the convert it to scale rate
            var tempZoomVector = rightHandPosOnPlane - leftHandPosOnPlane;
            tempZoomVector.z = 0;
            var tempCurrentZoomDist = tempZoomVector.magnitude;
            // Scale follows the ratio of current to starting hand distance. Example: start scale
            // 1, start distance 100, current distance 150 gives 1.5; a ratio yielding 10 is
            // clamped to zoomMax 8.
            var tempZoomScaleTarget = Mathf.Clamp(startZoomScale * tempCurrentZoomDist / startZoomDistance, zoomMin, zoomMax);
            // Both x and y get the same clamped value while z keeps its current scale.
            cachedTransform.localScale = new Vector3(tempZoomScaleTarget, tempZoomScaleTarget, cachedTransform.localScale.z);
            {
                // Limits are recomputed after scaling so the clamp below uses the new size.
                CalcMoveLimit();
            }

            // execute only zoomUpdate callback
            ExecuteZoomUpdateCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);

            // With isZoomAndMove false the pinch only scales, leaving position and drag update
            // callbacks untouched.
            if (!isZoomAndMove)
            {
                return;
            }

            // Skip move if scale is smaller than one
            var skipMove = false;
            if (!canMoveWhenScaleSmallerThanOne && cachedTransform.localScale.x <= 1)
            {
                skipMove = true;
            }

            // Otherwise the position is targetCenterPos minus zoomCenterPos times the change in
            // scale, which keeps the content point under the hands' midpoint in place. Example:
            // start (0,0), centre (50,20), scale 1 to 2 gives (-50,-20), and -50 + 2*50 = 50
            // again.
            if (skipMove)
            {
                cachedTransform.localPosition = Vector3.zero;
            }
            else
            {
                //calculate the center point
                var tempOnPlane = targetCenterPos - (zoomCenterPos * (tempZoomScaleTarget - startZoomScale));
                tempOnPlane = ApplyMoveLimit(tempOnPlane);
                cachedTransform.localPosition = tempOnPlane;
            }

            // execute zoomUpdate and dragUpdate callback
            ExecuteDragUpdateCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
        }

        public void OnBothHandsPressUp(CommonComponent.InputInfo inInfo)
        {
            Debug.Log("[PDSUiTwoHandsZoomHelper][OnBothHandsPressUp]");
            // Ends the pinch only; a single-hand drag is released through the one-hand press-up
            // paths.
            ReleaseZoomUpdate();
        }

        /// <summary>
        /// Registration does not check for duplicates; a delegate added twice is invoked twice.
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
        /// Remove takes out one occurrence per call, so a delegate registered twice needs two
        /// unregister calls.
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

        /// <summary>
        /// set the scale of cachedTransform, clamped between zoomMin and zoomMax
        /// </summary>
        public void ZoomTo(float inScale)
        {
            // Applies the same value to both axes; clamping and callbacks happen in the
            // two-argument overload.
            ZoomTo(inScale, inScale);
        }

        /// <summary>
        /// Clamping is decided on the x value alone, and when it triggers both axes are set to the
        /// limit. Example: (10,3) becomes (8,8), while (2,0.01) stays unclamped because only x is
        /// checked. Position is left unchanged and not re-clamped.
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

                // execute only zoomUpdate callback
                ExecuteZoomUpdateCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
                // Limits are recomputed after the callbacks, so listeners run before the new
                // limits exist; the next drag or pinch uses the updated ones.
                CalcMoveLimit();
            }
        }

        /// <summary>
        /// Moves to the next preset scale above the current x scale and recentres the content at
        /// zero before scaling. Example: 1 gives 1.25, 1.1 gives 1.25, and 8 stays 8.
        /// </summary>
        public void ZoomInStep()
        {
            if (null != cachedTransform)
            {
                var tmpScale = GetClosestUpperZoomStep(cachedTransform.localScale.x);
                if (tmpScale >= zoomMax)
                {
                    tmpScale = zoomMax;
                }
                // Position is reset rather than clamped, so stepping always shows the content
                // centred.
                cachedTransform.localPosition = Vector3.zero;
                cachedTransform.localScale = new Vector3(tmpScale, tmpScale, cachedTransform.localScale.z);
                CalcMoveLimit();
                // execute only zoomUpdate callback
                ExecuteZoomUpdateCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            }
        }

        /// <summary>
        /// Moves to the next preset scale below the current x scale, also recentring at zero.
        /// Example: 1 gives 0.75, 1.1 gives 1, and anything at or below 0.0625 stays 0.0625.
        /// </summary>
        public void ZoomOutStep()
        {
            if (null != cachedTransform)
            {
                var tmpScale = GetClosestBottomZoomStep(cachedTransform.localScale.x);
                if (tmpScale <= zoomMin)
                {
                    tmpScale = zoomMin;
                }

                cachedTransform.localPosition = Vector3.zero;
                cachedTransform.localScale = new Vector3(tmpScale, tmpScale, cachedTransform.localScale.z);
                CalcMoveLimit();

                // execute only zoomUpdate callback
                ExecuteZoomUpdateCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            }
        }

        /// <summary>
        /// Returns the largest preset strictly below the current scale, or the current preset's
        /// lower neighbour on an exact match.
        /// </summary>
        private float GetClosestBottomZoomStep(float inCurScale)
        {
            Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestBottomZoomStep] inCurScale : " + inCurScale);

            // Handling the first entry here keeps the loop from reading index -1 when the scale
            // equals zoomSteps[0].
            if (inCurScale <= zoomSteps[0])
            {
                Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestBottomZoomStep] inCurScale is very small, return : " + zoomSteps[0]);
                return zoomSteps[0];
            }
            // At or above the top preset the result is the second-to-last entry: 9 or 8 both give
            // 4.
            if (inCurScale >= zoomSteps[zoomSteps.Length - 1])
            {
                Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestBottomZoomStep] inCurScale is very big, return : " + zoomSteps[zoomSteps.Length - 2]);
                return zoomSteps[zoomSteps.Length - 2];
            }
            for (var i = 0; i < zoomSteps.Length - 1; i++)
            {
                // The match is exact float equality, so it only triggers for values taken from
                // this table; 0.3331, for example, falls into the range test and gives 0.333.
                if (inCurScale == zoomSteps[i])
                {
                    Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestBottomZoomStep] return : " + zoomSteps[i - 1]);
                    return zoomSteps[i - 1];
                }
                if (inCurScale > zoomSteps[i] && inCurScale < zoomSteps[i + 1])
                {
                    Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestBottomZoomStep] return : " + zoomSteps[i]);
                    return zoomSteps[i];
                }
            }

            // Reached only when none of the comparisons above holds for the given scale; the scale
            // is then returned unchanged.
            Debug.LogError("[PDSUiTwoHandsZoomHelper][GetClosestBottomZoomStep] impossible situation, return : " + inCurScale);
            return inCurScale;
        }

        /// <summary>
        /// Returns the smallest preset strictly above the current scale; at or beyond the top
        /// preset it returns the last entry.
        /// </summary>
        private float GetClosestUpperZoomStep(float inCurScale)
        {
            Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestUpperZoomStep] inCurScale : " + inCurScale);

            // At or below the first preset the second entry is returned, so 0.05 and 0.0625 both
            // give 0.125.
            if (inCurScale <= zoomSteps[0])
            {
                Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestUpperZoomStep] inCurScale is very small, return : " + zoomSteps[1]);
                return zoomSteps[1];
            }
            if (inCurScale >= zoomSteps[zoomSteps.Length - 1])
            {
                Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestUpperZoomStep] inCurScale is very big, return : " + zoomSteps[zoomSteps.Length - 1]);
                return zoomSteps[zoomSteps.Length - 1];
            }

            for (var i = 0; i < zoomSteps.Length - 1; i++)
            {
                if (inCurScale == zoomSteps[i])
                {
                    Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestUpperZoomStep] return : " + zoomSteps[i + 1]);
                    return zoomSteps[i + 1];
                }
                if (inCurScale > zoomSteps[i] && inCurScale < zoomSteps[i + 1])
                {
                    Debug.Log("[PDSUiTwoHandsZoomHelper][GetClosestUpperZoomStep] return : " + zoomSteps[i + 1]);
                    return zoomSteps[i + 1];
                }
            }

            Debug.LogError("[PDSUiTwoHandsZoomHelper][GetClosestUpperZoomStep] impossible situation, return : " + inCurScale);
            return inCurScale;
        }

        /// <summary>
        /// Sets the position directly, clamped to the current limits, then reports it through drag
        /// end callbacks as a completed move; scale is untouched.
        /// </summary>
        public void MoveTo(float inX, float inY)
        {
            if (null != cachedTransform)
            {
                var position = new Vector3(inX, inY, 0);
                // Only need to apply the move limit which will limit the input position
                // is within the limit of UI panel when it's zoomed in
                position = ApplyMoveLimit(position);
                cachedTransform.localPosition = position;
                // Only drag end callbacks fire here, and only when isZoomAndMove is true, as
                // ExecuteDragEndCb checks that flag.
                ExecuteDragEndCb(cachedTransform.localPosition.x, cachedTransform.localPosition.y, cachedTransform.localScale.x, cachedTransform.localScale.y);
            }
        }

        /// <summary>
        /// Returns zero before Awake has set cachedTransform.
        /// </summary>
        public Vector3 GetControlledTransformLocalPos()
        {
            if (null != cachedTransform)
            {
                return cachedTransform.localPosition;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Returns unit scale before Awake has set cachedTransform.
        /// </summary>
        public Vector3 GetControlledTransformScale()
        {
            if (null != cachedTransform)
            {
                return cachedTransform.localScale;
            }

            return Vector3.one;
        }

        /// <summary>
        /// Limits are half the rect's size times its own local scale, centred on zero. Example:
        /// sizeDelta 1000x400 at scale 2 gives x in [-1000,1000] and y in [-400,400]. When
        /// isZoomDirectly is true that scale is the zoom itself, so zooming in allows more travel.
        /// </summary>
        private void CalcMoveLimit()
        {
            if (null == targetRect || !isZoomAndMove)
            {
                return;
            }

            moveXMax = targetRect.sizeDelta.x * targetRect.localScale.x / 2;
            moveXMin = -moveXMax;
            moveYMax = targetRect.sizeDelta.y * targetRect.localScale.y / 2;
            moveYMin = -moveYMax;
        }

        /// <summary>
        /// Clamps x and y independently to the current limits and never changes z; with
        /// isZoomAndMove false the input is returned as is.
        /// </summary>
        private Vector3 ApplyMoveLimit(Vector3 inPos)
        {
            if (!isZoomAndMove)
            {
                return inPos;
            }

            Vector3 tempReturnVector3 = inPos;
            if (tempReturnVector3.x > moveXMax)
            {
                tempReturnVector3 = new Vector3(moveXMax, tempReturnVector3.y, tempReturnVector3.z);
            }

            if (tempReturnVector3.x < moveXMin)
            {
                tempReturnVector3 = new Vector3(moveXMin, tempReturnVector3.y, tempReturnVector3.z);
            }

            if (tempReturnVector3.y > moveYMax)
            {
                tempReturnVector3 = new Vector3(tempReturnVector3.x, moveYMax, tempReturnVector3.z);
            }

            if (tempReturnVector3.y < moveYMin)
            {
                tempReturnVector3 = new Vector3(tempReturnVector3.x, moveYMin, tempReturnVector3.z);
            }

            return tempReturnVector3;
        }

        /// <summary>
        /// Builds a plane from normal and point and intersects the ray. Plane.Raycast reports false
        /// when the ray is parallel or the crossing lies behind the origin, and the out point is
        /// then Vector3.zero.
        /// </summary>
        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            var plane = new Plane(inPlaneNormal, inPlanePoint);
            var ray = new Ray(inRayOrigin, inRayDir);
            var enter = 0f;
            if (plane.Raycast(ray, out enter))
            {
                // enter is the distance along the normalized ray direction, so GetPoint returns
                // the world crossing point.
                outIntersectPoint = ray.GetPoint(enter);
                return true;
            }
            else
            {
                outIntersectPoint = Vector3.zero;
                return false;
            }
        }

        /// <summary>
        /// Used by the pinch path; the single-hand press loops over the same list inline without
        /// the isZoomAndMove check.
        /// </summary>
        private void ExecuteDragStartCb(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (dragStartCbs != null && isZoomAndMove)
            {
                for (var i = 0; i < dragStartCbs.Count; i++)
                {
                    if (dragStartCbs[i] != null)
                    {
                        dragStartCbs[i](inX, inY, inScaleX, inScaleY);
                    }
                }
            }
        }

        /// <summary>
        /// Suppressed when isZoomAndMove is false, so a scale-only pinch produces no drag updates.
        /// </summary>
        private void ExecuteDragUpdateCb(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (dragUpdateCbs != null && isZoomAndMove)
            {
                for (var i = 0; i < dragUpdateCbs.Count; i++)
                {
                    if (dragUpdateCbs[i] != null)
                    {
                        dragUpdateCbs[i](inX, inY, inScaleX, inScaleY);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by drag release, pinch release and MoveTo, so listeners cannot tell these endings
        /// apart from the arguments alone.
        /// </summary>
        private void ExecuteDragEndCb(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (dragEndCbs != null && isZoomAndMove)
            {
                for (var i = 0; i < dragEndCbs.Count; i++)
                {
                    if (dragEndCbs[i] != null)
                    {
                        dragEndCbs[i](inX, inY, inScaleX, inScaleY);
                    }
                }
            }
        }

        /// <summary>
        /// Not gated by isZoomAndMove, so scale changes are always reported, including from ZoomTo
        /// and the step methods.
        /// </summary>
        private void ExecuteZoomUpdateCb(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (zoomUpdateCbs != null)
            {
                for (var i = 0; i < zoomUpdateCbs.Count; i++)
                {
                    if (zoomUpdateCbs[i] != null)
                    {
                        zoomUpdateCbs[i](inX, inY, inScaleX, inScaleY);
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

        /// <summary>
        /// Wires the two-hand handlers and both release handlers to the interactable's events; the
        /// single-hand OnButtonPressDown is not added here.
        /// </summary>
        public void RegisterInteractableEvent(HoverInteractable interactable)
        {
            interactable.buttonBothPressDownEvents.AddListener(OnBothHandsPressDown);
            interactable.buttonBothPressEvents.AddListener(OnBothHandsPress);
            interactable.buttonBothPressUpEvents.AddListener(OnBothHandsPressUp);
            interactable.buttonPressUpEvents.AddListener(OnButtonPressUp);
            interactable.buttonPressUpNoMatterHoveringEvents.AddListener(OnButtonPressUpNoMatterHovering);
        }

        /// <summary>
        /// Removes the same method-group handlers; they compare equal to those added in
        /// RegisterInteractableEvent, so each listener is detached.
        /// </summary>
        public void UnregisterInteractableEvent(HoverInteractable interactable)
        {
            interactable.buttonBothPressDownEvents.RemoveListener(OnBothHandsPressDown);
            interactable.buttonBothPressEvents.RemoveListener(OnBothHandsPress);
            interactable.buttonBothPressUpEvents.RemoveListener(OnBothHandsPressUp);
            interactable.buttonPressUpEvents.RemoveListener(OnButtonPressUp);
            interactable.buttonPressUpNoMatterHoveringEvents.RemoveListener(OnButtonPressUpNoMatterHovering);
        }
    }
}
