/*
 * Lets a user resize an annotation's background by pointing a VR controller at one of its corners
 * and holding the trigger. Hover-stay events fill a per-hand 0.2-second timer; once it is full,
 * that hand is marked as staying and Update watches for its trigger press. On press-down the
 * component saves its own world position and the background's two corners, then notifies the start
 * callbacks. On each later frame it casts the controller's pointer ray onto a plane, converts the
 * offset from the saved position into background units, and moves the corners this trigger owns.
 * Release re-enables dragging and the scaler colliders and notifies the end callbacks with the
 * hand.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;

namespace VRMeeting.Menu.Annotation
{
    /// <summary>
    /// Component responsible for detecting the scaling interactions from the user
    /// </summary>
    public class AnnotationCanScaleTrigger : MonoBehaviour
    {
        #region Constructor (making sure this file has different Instance ID)
        public AnnotationCanScaleTrigger() { }
        #endregion

        /// <summary>
        /// Selects which background points Update moves. UpperLeft moves only the upper-left point
        /// and BottomRight only the bottom-right one. UpperRight and BottomLeft split the x and y
        /// of the offset between the two stored points.
        /// </summary>
        [SerializeField] AnnotationCorner corner;
        /// <summary>
        /// Defines the plane the pointer ray is cast onto: it passes through this transform's
        /// position and has -up as its normal.
        /// </summary>
        [SerializeField] Transform planeTrans;
        /// <summary>
        /// Added to the upper-left point when the outline frame is placed during a scale, so the
        /// frame can sit apart from the background. The Br field does the same for the bottom-right
        /// point.
        /// </summary>
        [SerializeField] Vector2 outlineCanDragScalingOffsetUl = new Vector2(0, 0);
        [SerializeField] Vector2 outlineCanDragScalingOffsetBr = new Vector2(0, 0);

        // Control and callbacks
        const float canScaleTriggerPeriod = 0.2f;    // Seconds of press-and-holding threshold to detect canDrag
        /// <summary>
        /// Delay after a hover exit before the full outline edges come back; a later hover stay on
        /// either hand cancels it through StopDelayTimer.
        /// </summary>
        const float backToWholeFramePeriod = 1.5f;   // Buffered Seconds to Retoggle to whole frame when hover exit
        /// <summary>
        /// Invoked with the Hand when a trigger press starts a scale; the register methods keep
        /// each delegate in the list at most once.
        /// </summary>
        List<CallbackDefs.ObjDelegate> startScaleWithHandCallbacks = new List<CallbackDefs.ObjDelegate>();
        /// <summary>
        /// Invoked with a Hand whenever a scale ends, including the forced releases inside Update.
        /// </summary>
        List<CallbackDefs.ObjDelegate> endScaleWithHandCallbacks = new List<CallbackDefs.ObjDelegate>();

        /// <summary>
        /// Both are looked up in Awake and used without null checks, so the ancestor that carries
        /// them must exist before any hover event or Update runs.
        /// </summary>
        private AnnotationMenuController menuController = null;
        private AnnotationMenuView menuView = null;

        private bool isScaling;

        /// <summary>
        /// Set once a hand has hovered for canScaleTriggerPeriod; Update returns at once while both
        /// flags are false.
        /// </summary>
        private bool isRightHandStay;
        private bool isLeftHandStay;

        /// <summary>
        /// Accumulated unscaled hover time for each hand, reset to zero on hover exit and on
        /// release.
        /// </summary>
        private float triggerCanScaleTimerLeft;
        private float triggerCanScaleTimerRight;

        /// <summary>
        /// True from trigger press-down until release; while either flag is set, hover exits are
        /// ignored.
        /// </summary>
        private bool isLeftPress;
        private bool isRightPress;

        /// <summary>
        /// World position of this trigger object taken at press-down; each frame's offset is
        /// measured from it, not from the previous frame.
        /// </summary>
        private Vector3 leftControllerStartToScalePos;
        private Vector3 rightControllerStartToScalePos;

        /// <summary>
        /// Background corners saved at press-down and shared by both hands. Offsets are always
        /// applied to this saved state rather than added up frame by frame, and a press by the
        /// other hand overwrites them.
        /// </summary>
        private Vector2 startScaleUpperLeftCorner;
        private Vector2 startScaleBottomRightCorner;

        private Collider selfCollider;

        private Transform cachedAnnotationTransform;
        
        /// <summary>
        /// Pointer ray of the hand that is pressing, read again each frame before the plane
        /// intersection.
        /// </summary>
        private Vector3 controllerPointerDir;
        private Vector3 controllerPos;

        void Awake()
        {
            // Walks four parents up to the object that carries AnnotationMenuController; if the
            // hierarchy is shallower, reading parent of a null transform throws here.
            cachedAnnotationTransform = transform.parent.parent.parent.parent;
            menuController = cachedAnnotationTransform.gameObject.GetComponent<AnnotationMenuController>();
            // The view comes from the same GameObject as the controller.
            menuView = menuController.GetComponent<AnnotationMenuView>();
        }

        /// <summary>
        /// Finds the Collider on the first call and keeps it; if the object has no Collider, the
        /// call does nothing.
        /// </summary>
        public void SetEnableCollider(bool inEnable)
        {
            if (null == selfCollider)
            {
                selfCollider = GetComponent<Collider>();
            }

            if (null != selfCollider)
            {
                selfCollider.enabled = inEnable;
                Debug.Log("[AnnotationCanScaleTrigger::SetEnableCollider] Enable : " + inEnable);
            }
        }

        /// <summary>
        /// No action on enter; the hover timing starts in OnEverySingleHandHoverStay.
        /// </summary>
        public void OnEverySingleHandHoverEnter(Hand inHand, InputInfo inInfo)
        {

        }

        /// <summary>
        /// Ignored while either trigger is held, so a scale in progress keeps its state when the
        /// pointer leaves the corner. Otherwise it clears that hand's timer and stay flag. It then
        /// schedules the edges to return after backToWholeFramePeriod, with canScaleTriggerPeriod
        /// passed as the animation argument.
        /// </summary>
        public void OnEverySingleHandHoverExit(Hand inHand, InputInfo info)
        {
            if (isLeftPress || isRightPress)
            {
                return;
            }

            switch (inHand)
            {
                case Hand.LEFT:
                    triggerCanScaleTimerLeft = 0.0f;
                    isLeftHandStay = false;
                    Debug.Log("[AnnotationCanScaleTrigger::OnEverySingleHandHoverExit] controller out, trigger : " + inHand);

                    menuView.DelayTimer(backToWholeFramePeriod, () =>
                    {
                        menuView.ShowOutlineEdges(true);
                        menuView.PlayOutlineFrameScaleDownAnim(canScaleTriggerPeriod);
                    });
                    break;

                case Hand.RIGHT:
                    triggerCanScaleTimerRight = 0.0f;
                    isRightHandStay = false;
                    Debug.Log("[AnnotationCanScaleTrigger::OnEverySingleHandHoverExit] controller out, trigger : " + inHand);

                    menuView.DelayTimer(backToWholeFramePeriod, () =>
                    {
                        menuView.ShowOutlineEdges(true);
                        menuView.PlayOutlineFrameScaleDownAnim(canScaleTriggerPeriod);
                    });
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Runs each frame the hand hovers and is skipped while the controller reports a scale.
        /// Until the hand qualifies, it cancels any pending edge restore, shows the corners, hides
        /// the edges and adds unscaled time, so a time scale of zero does not stall it. Example: at
        /// 90 fps, about 18 frames of hover pass 0.2 s and set the stay flag; after that the case
        /// breaks at once.
        /// </summary>
        public void OnEverySingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
            if (menuController.IsScaling())
                return;

            switch (inHand)
            {
                case Hand.LEFT:
                    if (isLeftHandStay)
                        break;
                    menuView.StopDelayTimer();
                    menuView.ShowOutlineCorners(true);
                    menuView.ShowOutlineEdges(false);
                    {
                        if (triggerCanScaleTimerLeft < canScaleTriggerPeriod)
                        {
                            triggerCanScaleTimerLeft += Time.unscaledDeltaTime;
                            if (triggerCanScaleTimerLeft >= canScaleTriggerPeriod)
                            {
                                isLeftHandStay = true;
                                Debug.Log("[AnnotationCanScaleTrigger::OnEverySingleHandHoverStay] controller stay, trigger : " + inHand);
                            }
                        }
                    }
                    break;

                case Hand.RIGHT:
                    if (isRightHandStay)
                        break;
                    menuView.StopDelayTimer();
                    menuView.ShowOutlineCorners(true);
                    menuView.ShowOutlineEdges(false);
                    {
                        if (triggerCanScaleTimerRight < canScaleTriggerPeriod)
                        {
                            triggerCanScaleTimerRight += Time.unscaledDeltaTime;
                            if (triggerCanScaleTimerRight >= canScaleTriggerPeriod)
                            {
                                isRightHandStay = true;
                                Debug.Log("[AnnotationCanScaleTrigger::OnEverySingleHandHoverStay] controller stay, trigger : " + inHand);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removing before adding keeps a delegate unique and moves a re-registered one to the end
        /// of the call order.
        /// </summary>
        public void RegisterStartScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startScaleWithHandCallbacks.Contains(inCb))
            {
                startScaleWithHandCallbacks.Remove(inCb);
            }
            startScaleWithHandCallbacks.Add(inCb);
        }

        /// <summary>
        /// Does nothing if the delegate is not registered; UnRegisterEndScaleWithHandCb works the
        /// same way.
        /// </summary>
        public void UnRegisterStartScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startScaleWithHandCallbacks.Contains(inCb))
            {
                startScaleWithHandCallbacks.Remove(inCb);
            }
        }

        public void RegisterEndScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endScaleWithHandCallbacks.Contains(inCb))
            {
                endScaleWithHandCallbacks.Remove(inCb);
            }
            endScaleWithHandCallbacks.Add(inCb);
        }

        public void UnRegisterEndScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endScaleWithHandCallbacks.Contains(inCb))
            {
                endScaleWithHandCallbacks.Remove(inCb);
            }
        }

        /// <summary>
        /// Runs once per frame. For each hand: if the hand qualifies, a trigger press-down starts a
        /// scale; if it does not, a trigger press-up resets that hand and fires the end callbacks.
        /// After that, the ray of whichever hand is pressing moves the corners.
        /// </summary>
        void Update()
        {
            if (!isLeftHandStay && !isRightHandStay)
                return;

            if (isLeftHandStay)
            {
                // Press-down is only accepted while the hand is not already pressing, so the
                // values below are saved once per scale.
                if (!isLeftPress && VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, Hand.LEFT))
                {
                    isLeftPress = true;
                    // The start reference is this object's world position, not the point where the
                    // pointer hits the plane.
                    leftControllerStartToScalePos = transform.position;

                    startScaleUpperLeftCorner = menuView.GetBgUpperLeftCorner();
                    startScaleBottomRightCorner = menuView.GetBgBottomRightCorner();

                    for (int i = 0; i < startScaleWithHandCallbacks.Count; i++)
                    {
                        if (null != startScaleWithHandCallbacks[i])
                        {
                            startScaleWithHandCallbacks[i](Hand.LEFT);
                        }
                    }
                    Debug.Log("[AnnotationCanScaleTrigger::Update] leftControllerStartToScalePos :" + leftControllerStartToScalePos);
                }
            }
            else
            {
                // This branch runs only when the right hand qualifies, because of the early return
                // above. A left press-up here resets the left hand and fires the end callbacks
                // with Hand.LEFT.
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                {
                    Debug.Log("[AnnotationCanScaleTrigger::Update] isLeftHandStay : " + isLeftHandStay + ", " + "left hand trigger press up");
                    isLeftPress = false;
                    isLeftHandStay = false;
                    triggerCanScaleTimerLeft = 0.0f;

                    menuController.SetCanDrag(true);
                    menuController.SetEnableScalerCollider(true);

                    for (int i = 0; i < endScaleWithHandCallbacks.Count; i++)
                    {
                        if (null != endScaleWithHandCallbacks[i])
                        {
                            endScaleWithHandCallbacks[i](Hand.LEFT);
                        }
                    }
                }
            }

            // Right Hand
            if (isRightHandStay)
            {
                if (!isRightPress && VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, Hand.RIGHT))
                {
                    isRightPress = true;
                    rightControllerStartToScalePos = transform.position;

                    startScaleUpperLeftCorner = menuView.GetBgUpperLeftCorner();
                    startScaleBottomRightCorner = menuView.GetBgBottomRightCorner();

                    for (int i = 0; i < startScaleWithHandCallbacks.Count; i++)
                    {
                        if (null != startScaleWithHandCallbacks[i])
                        {
                            startScaleWithHandCallbacks[i](Hand.RIGHT);
                        }
                    }

                    Debug.Log("[AnnotationCanScaleTrigger::Update] rightControllerStartToScalePos :" + rightControllerStartToScalePos);
                }
            }
            else
            {
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                {
                    Debug.Log("[AnnotationCanScaleTrigger::Update] isRightHandStay : " + isRightHandStay + ", " + "right hand trigger press up");
                    isRightPress = false;
                    isRightHandStay = false;
                    triggerCanScaleTimerRight = 0.0f;

                    menuController.SetCanDrag(true);
                    menuController.SetEnableScalerCollider(true);

                    for (int i = 0; i < endScaleWithHandCallbacks.Count; i++)
                    {
                        if (null != endScaleWithHandCallbacks[i])
                        {
                            endScaleWithHandCallbacks[i](Hand.RIGHT);
                        }
                    }
                }
            }

            // If the controller manager or its pointer is missing, the left scale ends and the
            // method returns, which also skips the right-hand block for this frame.
            if (isLeftPress)
            {
                {
                    IControllerManager leftController = null;
                    leftController = VRSystem.instance.LeftControllerManager;
                    if (null != leftController)
                    {
                        if (null != leftController.Pointer)
                        {
                            controllerPointerDir = leftController.Pointer.pointer.transform.forward;
                            controllerPos = leftController.Pointer.pointer.transform.position;
                        }
                        else
                        {
                            Debug.LogError("[AnnotationCanScaleTrigger][Update] The pointer of left hand is null, just release the left hand trigger");
                            LeftHandReleaseTrigger();
                            return;
                        }
                    }
                    else
                    {
                        Debug.LogError("[AnnotationCanScaleTrigger][Update] The controller manager is null, just release the left hand trigger");
                        LeftHandReleaseTrigger();
                        return;
                    }
                }

                Vector3 desPos = Vector3.zero;

                // If the ray misses the plane, the corners stay as they are. The scale ends only
                // if the trigger is released on this frame, and the return skips the right-hand
                // block.
                if (!IsRayIntersectWithPlane(controllerPos, controllerPointerDir, planeTrans.position, -planeTrans.up, out desPos))
                {
                    Debug.LogError("[AnnotationCanScaleTrigger][Update] The controller does not point to the plane");
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                    {
                        LeftHandReleaseTrigger();
                    }
                    return;
                }

                // InverseTransformVector removes the background's rotation and scale but not its
                // position. Dividing by BgOneUnit gives the offset in the same units as the saved
                // corners it is added to. Example: a local move of 0.1 along x with BgOneUnit 0.05
                // gives desOffset.x = 2, so for UpperLeft the upper-left x ends 2 past its saved
                // value.
                Vector3 temp = desPos - leftControllerStartToScalePos;
                Vector3 desOffset = menuController.GetBgTransform().InverseTransformVector(temp) * (1.0f / menuView.BgOneUnit);

                Debug.Log("[AnnotationCanScaleTrigger::Update] Controller moved : "
                    + temp
                    + ", move on annotation : " + desOffset);

                // Only x and y of the offset are used; local z is dropped.
                switch (corner)
                {
                    case AnnotationCorner.UpperLeft:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(desOffset.x, desOffset.y), startScaleBottomRightCorner);
                        menuView.SetOutlineFrameCorner(startScaleUpperLeftCorner + new Vector2(desOffset.x, desOffset.y) + outlineCanDragScalingOffsetUl, 
                            startScaleBottomRightCorner + outlineCanDragScalingOffsetBr, false);
                        break;
                    // UpperRight applies y to the upper-left point and x to the bottom-right
                    // point; BottomLeft does the reverse.
                    case AnnotationCorner.UpperRight:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(0, desOffset.y), startScaleBottomRightCorner + new Vector2(desOffset.x, 0));
                        menuView.SetOutlineFrameCorner(startScaleUpperLeftCorner + new Vector2(0, desOffset.y) + outlineCanDragScalingOffsetUl, 
                            startScaleBottomRightCorner + new Vector2(desOffset.x, 0) + outlineCanDragScalingOffsetBr, false);
                        break;
                    case AnnotationCorner.BottomLeft:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(desOffset.x, 0), startScaleBottomRightCorner + new Vector2(0, desOffset.y));
                        menuView.SetOutlineFrameCorner(startScaleUpperLeftCorner + new Vector2(desOffset.x, 0) + outlineCanDragScalingOffsetUl, 
                            startScaleBottomRightCorner + new Vector2(0, desOffset.y) + outlineCanDragScalingOffsetBr, false);
                        break;
                    case AnnotationCorner.BottomRight:
                        menuView.SetBgCorner(startScaleUpperLeftCorner, startScaleBottomRightCorner + new Vector2(desOffset.x, desOffset.y));
                        menuView.SetOutlineFrameCorner(startScaleUpperLeftCorner + outlineCanDragScalingOffsetUl, 
                            startScaleBottomRightCorner + new Vector2(desOffset.x, desOffset.y) + outlineCanDragScalingOffsetBr, false);
                        break;
                }
                // The text layout follows the new background bounds on every frame of the scale.
                menuView.AdjustContentTextPosAndSizeBaseOnBg();
                menuView.AdjustOwnerNameTextPosBaseOnBg();
                menuView.AdjustHintTextPosBaseOnBg();

                // Dragging and the scaler colliders are switched off on every frame of the scale,
                // with this object passed to SetEnableScalerCollider.
                menuController.SetCanDrag(false);
                menuController.SetEnableScalerCollider(false, gameObject);

                // Release is checked after the corner update, so the movement of the final frame
                // is kept.
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                {
                    LeftHandReleaseTrigger();
                }

                // A right-hand press-up during a left scale clears both hands' state, re-enables
                // dragging and the colliders, and fires the end callbacks with Hand.RIGHT.
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                {
                    Debug.LogError("[AnnotationCanScaleTrigger][Update] User left trigger pressed down, but detected press up of right hand!");
                    isLeftPress = false;
                    isRightPress = false;
                    isLeftHandStay = false;
                    isRightHandStay = false;
                    triggerCanScaleTimerLeft = 0.0f;
                    triggerCanScaleTimerRight = 0.0f;
                    menuController.SetCanDrag(true);
                    menuController.SetEnableScalerCollider(true);

                    for (int i = 0; i < endScaleWithHandCallbacks.Count; i++)
                    {
                        if (null != endScaleWithHandCallbacks[i])
                        {
                            endScaleWithHandCallbacks[i](Hand.RIGHT);
                        }
                    }
                }
            }
            // Same steps as the left-hand block, using the right controller and
            // rightControllerStartToScalePos. It is reached only if the left block did not return
            // on this frame.
            if (isRightPress)
            {
                {
                    IControllerManager rightController = null;
                    rightController = VRSystem.instance.RightControllerManager;
                    if (null != rightController)
                    {
                        if (null != rightController.Pointer)
                        {
                            controllerPointerDir = rightController.Pointer.pointer.transform.forward;
                            controllerPos = rightController.Pointer.pointer.transform.position;
                        }
                        else
                        {
                            Debug.LogError("[AnnotationCanScaleTrigger][Update] The pointer of right hand is null, just release the trigger");
                            RightHandReleaseTrigger();
                            return;
                        }
                    }
                    else
                    {
                        Debug.LogError("[AnnotationCanScaleTrigger][Update] The controller manager is null, just release the trigger");
                        RightHandReleaseTrigger();
                        return;
                    }
                }

                Vector3 desPos = Vector3.zero;

                if (!IsRayIntersectWithPlane(controllerPos, controllerPointerDir, planeTrans.position, -planeTrans.up, out desPos))
                {
                    Debug.LogError("[AnnotationCanScaleTrigger][Update] The controller does not point to the plane");
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                    {
                        RightHandReleaseTrigger();
                    }
                    return;
                }

                Vector3 temp = desPos - rightControllerStartToScalePos;
                Vector3 desOffset = menuController.GetBgTransform().InverseTransformVector(temp) * (1.0f / menuView.BgOneUnit);

                Debug.Log("[AnnotationCanScaleTrigger::Update] Controller moved : "
                    + temp
                    + ", move on annotation : " + desOffset);

                switch (corner)
                {
                    case AnnotationCorner.UpperLeft:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(desOffset.x, desOffset.y), startScaleBottomRightCorner);
                        menuView.SetOutlineFrameCorner(startScaleUpperLeftCorner + new Vector2(desOffset.x, desOffset.y) + outlineCanDragScalingOffsetUl, 
                            startScaleBottomRightCorner + outlineCanDragScalingOffsetBr, false);
                        break;
                    case AnnotationCorner.UpperRight:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(0, desOffset.y), startScaleBottomRightCorner + new Vector2(desOffset.x, 0));
                        menuView.SetOutlineFrameCorner(startScaleUpperLeftCorner + new Vector2(0, desOffset.y) + outlineCanDragScalingOffsetUl, 
                            startScaleBottomRightCorner + new Vector2(desOffset.x, 0) + outlineCanDragScalingOffsetBr, false);
                        break;
                    case AnnotationCorner.BottomLeft:
                        menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(desOffset.x, 0), startScaleBottomRightCorner + new Vector2(0, desOffset.y));
                        menuView.SetOutlineFrameCorner(startScaleUpperLeftCorner + new Vector2(desOffset.x, 0) + outlineCanDragScalingOffsetUl, 
                            startScaleBottomRightCorner + new Vector2(0, desOffset.y) + outlineCanDragScalingOffsetBr, false);
                        break;
                    case AnnotationCorner.BottomRight:
                        menuView.SetBgCorner(startScaleUpperLeftCorner, startScaleBottomRightCorner + new Vector2(desOffset.x, desOffset.y));
                        menuView.SetOutlineFrameCorner(startScaleUpperLeftCorner + outlineCanDragScalingOffsetUl, 
                            startScaleBottomRightCorner + new Vector2(desOffset.x, desOffset.y) + outlineCanDragScalingOffsetBr, false);
                        break;
                }

                menuView.AdjustContentTextPosAndSizeBaseOnBg();
                menuView.AdjustOwnerNameTextPosBaseOnBg();
                menuView.AdjustHintTextPosBaseOnBg();

                menuController.SetCanDrag(false);
                menuController.SetEnableScalerCollider(false, gameObject);

                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                {
                    RightHandReleaseTrigger();
                }

                // A left-hand press-up during a right scale clears both hands' state and fires the
                // end callbacks with Hand.LEFT.
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                {
                    Debug.LogError("[AnnotationCanScaleTrigger][Update] User right trigger pressed down, but detected press up of left hand!");
                    isLeftPress = false;
                    isRightPress = false;
                    isLeftHandStay = false;
                    isRightHandStay = false;
                    triggerCanScaleTimerLeft = 0.0f;
                    triggerCanScaleTimerRight = 0.0f;
                    menuController.SetCanDrag(true);
                    menuController.SetEnableScalerCollider(true);

                    for (int i = 0; i < endScaleWithHandCallbacks.Count; i++)
                    {
                        if (null != endScaleWithHandCallbacks[i])
                        {
                            endScaleWithHandCallbacks[i](Hand.LEFT);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plane.Raycast returns false when the ray is parallel to the plane or the hit lies behind
        /// the ray origin; the out point is then zero.
        /// </summary>
        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);
            Ray ray = new Ray(inRayOrigin, inRayDir);

            float enter = 0.0f;
            if (plane.Raycast(ray, out enter))
            {
                outIntersectPoint = ray.GetPoint(enter);
                return true;
            }

            outIntersectPoint = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Ends a left-hand scale. It clears that hand's flags and timer, re-enables dragging and
        /// the scaler colliders, then fires the end callbacks with Hand.LEFT. The right hand's
        /// state is left as it is.
        /// </summary>
        private void LeftHandReleaseTrigger()
        {
            isLeftPress = false;
            isLeftHandStay = false;
            triggerCanScaleTimerLeft = 0.0f;
            menuController.SetCanDrag(true);
            menuController.SetEnableScalerCollider(true);

            for (int i = 0; i < endScaleWithHandCallbacks.Count; i++)
            {
                if (null != endScaleWithHandCallbacks[i])
                {
                    endScaleWithHandCallbacks[i](Hand.LEFT);
                }
            }
        }

        /// <summary>
        /// Right-hand version of LeftHandReleaseTrigger, firing the end callbacks with Hand.RIGHT.
        /// </summary>
        private void RightHandReleaseTrigger()
        {
            isRightPress = false;
            isRightHandStay = false;
            triggerCanScaleTimerRight = 0.0f;
            menuController.SetCanDrag(true);
            menuController.SetEnableScalerCollider(true);

            for (int i = 0; i < endScaleWithHandCallbacks.Count; i++)
            {
                if (null != endScaleWithHandCallbacks[i])
                {
                    endScaleWithHandCallbacks[i](Hand.RIGHT);
                }
            }
        }
    }
}
