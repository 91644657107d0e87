/*
 * Lets a user resize an annotation's background by grabbing one of its corners with a controller
 * trigger or a hand pinch. A hand becomes armed after hovering over this object's collider for a
 * short time; a press or pinch while armed starts a drag and records where the corners were. Every
 * frame while the press is held, Update casts the hand's pointer ray onto the annotation plane,
 * turns the offset from the start position into background units, and moves the chosen corner
 * through the menu view. A release, a lost pointer or a disabled collider ends the drag, clears
 * the hand's state and calls every registered end callback with that hand.
 */
#define USE_LOG
using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.PDS.Tool.Annotation;
using VRMeeting.Events.Annotation;
using CommonComponent;
using HandTracking = CommonComponent.HandTracking;
// The PDS and NORVATEC notes share one view.
using PDSNewAnnotationMenuView = VRMeeting.NORVATEC.Tool.Annotation.NORVATECNewAnnotationMenuView;

namespace VRMeeting.Menu.Annotation
{
    using HandTracking = CommonComponent.HandTracking;

    /// <summary>
    /// Drags one corner of the annotation background, which is set by the corner field. Hover
    /// events from the input system arm a hand, and Update turns presses and pointer movement into
    /// corner positions on menuView.
    /// </summary>
    public class PDSNewAnnotationCanScaleTrigger : MonoBehaviour
    {
        /// <summary>
        /// Seconds of unscaled time a hand must keep hovering before it is armed. For example, at
        /// 0.1 s frames the second hover-stay call reaches 0.2 and arms the hand.
        /// </summary>
        const float canScaleTriggerPeriod = 0.2f;
        const float backToWholeFramePeriod = 1.5f;
        /// <summary>
        /// Selects which branch of the corner switch in Update runs, and so which background edges
        /// the drag moves.
        /// </summary>
        [SerializeField] private AnnotationCorner corner = default;
        /// <summary>
        /// Its position and negated forward vector define the plane that pointer rays are
        /// intersected with during a drag.
        /// </summary>
        [SerializeField] private Transform planeTrans = default;
        // View & Controller
        [SerializeField] private PDSNewAnnotationMenuController menuController = default;
        /// <summary>
        /// Supplies the background corners captured at drag start, the size of one background unit
        /// and the scaling highlight, and receives the new corners every drag frame.
        /// </summary>
        [SerializeField] private PDSNewAnnotationMenuView menuView = default;
        bool isScaling = false;
        // Hover Events
        bool isRightHandStay = false;
        bool isLeftHandStay = false;
        /// <summary>
        /// Hover time gathered per hand toward canScaleTriggerPeriod. It is reset to zero on hover
        /// exit and on every release, so each new hover has to wait the full period again.
        /// </summary>
        float triggerCanScaleTimerLeft = 0f;
        float triggerCanScaleTimerRight = 0f;
        // Press Events
        bool isLeftPress = false;
        bool isRightPress = false;
        /// <summary>
        /// World position of this trigger object, taken when the press starts. Each drag frame
        /// measures the ray hit point against it.
        /// </summary>
        Vector3 leftControllerStartToScalePos = Vector3.zero;
        Vector3 rightControllerStartToScalePos = Vector3.zero;
        /// <summary>
        /// Snapshot of both background corners at drag start. Each drag frame adds the offset to
        /// this snapshot rather than to the current corners, so the result depends only on where
        /// the pointer is now and does not build up error over frames.
        /// </summary>
        Vector2 startScaleUpperLeftCorner = Vector2.zero;
        Vector2 startScaleBottomRightCorner = Vector2.zero;
        // Collider
        private Collider selfCollider;
        /// <summary>
        /// Called with the hand that started the drag. The register methods below keep each
        /// delegate in the list at most once.
        /// </summary>
        List<CallbackDefs.ObjDelegate> startScaleWithHandCallbacks =
            new List<CallbackDefs.ObjDelegate>();
        List<CallbackDefs.ObjDelegate> endScaleWithHandCallbacks =
            new List<CallbackDefs.ObjDelegate>();

        Transform cachedAnnotationTransform = null;

        /// <summary>
        /// Pointer ray direction and origin for the current drag frame, taken from the hand ray
        /// object when pinching or from the controller pointer otherwise.
        /// </summary>
        Vector3 controllerPointerDir = Vector3.zero;
        Vector3 controllerPos = Vector3.zero;

        /// <summary>
        /// One flag shared by both hands. It is set by a pinch down on either hand and cleared by a
        /// pinch up. While it is true, a drag reads the hand-tracking ray and ends on pinch up
        /// instead of trigger up.
        /// </summary>
        bool isHandPinched = false;

        /// <summary>
        /// Turns the trigger's collider on or off, finding the collider on first use. Turning it
        /// off also force-releases any hand that is pressing or armed, so no drag is left active
        /// and listeners receive their end callbacks.
        /// </summary>
        public void SetEnableCollider(bool inEnable){
            if(null == selfCollider)
                selfCollider = GetComponent<Collider>();
            if(null != selfCollider)
            {
                selfCollider.enabled = inEnable;
                Debug.Log("[PDSNewAnnotationCanScaleTrigger][SetEnableCollider] Enable : " + inEnable.ToString());
            }
            // Each hand is released on its own, so a hand that is neither pressing nor armed does
            // not cause an extra end callback.
            if(!inEnable){
                Debug.Log("[PDSNewAnnotationCanScaleTrigger][SetEnableCollider] Disable the collider, may need to force release scaling");
                if(isLeftPress || isLeftHandStay){
                    LeftHandReleaseTrigger();
                }
                if(isRightPress || isRightHandStay){
                    RightHandReleaseTrigger();
                }
            }
        }

        #region For receiving the event

        /// <summary>
        /// Only forwards the hover-enter to the EventBus as a PDSNewAnnotationHoverEnterEvent.
        /// Arming the hand is left to the hover-stay calls.
        /// </summary>
        public void OnEverySingleHandHoverEnter(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo){
            EventBus.TriggerEvent(new PDSNewAnnotationHoverEnterEvent(inHand, inInfo));
        }

        public void OnEverySingleHandHoverExit(CommonComponent.Hand inHand, CommonComponent.InputInfo info)
        {
            // While either hand is pressing, a hover exit is ignored. This lets the pointer leave
            // the small corner collider during a drag without ending it.
            if (isLeftPress || isRightPress)
                return;

            switch (inHand)
            {
                case CommonComponent.Hand.LEFT:
                    // Leaving the collider before the timer finishes throws away the hover time
                    // already gathered, and also disarms a hand that was armed.
                    triggerCanScaleTimerLeft = 0f;
                    isLeftHandStay = false;
                    Debug.Log("[PDSNewAnnotationCanScaleTrigger][OnEverySingleHandHoverExit] controller out, trigger : " + inHand.ToString());

                    // Show visual effect of scaling effect
                    menuView.ShowScalingEffect(false);

                    break;
                case CommonComponent.Hand.RIGHT:
                    triggerCanScaleTimerRight = 0f;
                    isRightHandStay = false;
                    Debug.Log("[PDSNewAnnotationCanScaleTrigger][OnEverySingleHandHoverExit] controller out, trigger : " + inHand.ToString());

                    // Show visual effect of scaling effect
                    menuView.ShowScalingEffect(false);

                    break;
                default:
                    break;
            }
        }

        public void OnEverySingleHandHoverStay(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo)
        {
            // No hover time is gathered while the menu controller reports it is scaling.
            if (menuController.IsScaling())
                return;

            switch (inHand)
            {
                case CommonComponent.Hand.LEFT:
                    // Once the hand is armed, further stay calls do nothing. Before that, each
                    // call shows the scaling highlight and adds the frame's unscaled time, so
                    // timeScale changes do not affect the hover delay.
                    if (!isLeftHandStay)
                    {
                        // Show visual effect of scaling effect
                        menuView.ShowScalingEffect(true);

                        if (triggerCanScaleTimerLeft < canScaleTriggerPeriod)
                        {
                            triggerCanScaleTimerLeft += Time.unscaledDeltaTime;
                            if (triggerCanScaleTimerLeft >= canScaleTriggerPeriod)
                            {
                                isLeftHandStay = true;
                                Debug.Log("[PDSNewAnnotationCanScaleTrigger][OnEverySingleHandHoverStay] controller stay, trigger : " + inHand.ToString());
                            }
                        }
                    }
                    break;
                case CommonComponent.Hand.RIGHT:
                    // Same arming logic as the left hand, with the right hand's timer and flag.
                    if (!isRightHandStay)
                    {
                        // Show visual effect of scaling effect
                        menuView.ShowScalingEffect(true);

                        if (triggerCanScaleTimerRight < canScaleTriggerPeriod)
                        {
                            triggerCanScaleTimerRight += Time.unscaledDeltaTime;
                            if (triggerCanScaleTimerRight >= canScaleTriggerPeriod)
                            {
                                isRightHandStay = true;
                                Debug.Log("[PDSNewAnnotationCanScaleTrigger][OnEverySingleHandHoverStay] controller stay, trigger : " + inHand.ToString());
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region For external use

        // Call this function before scaling with hand
        public void RegisterStartScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startScaleWithHandCallbacks.Contains(inCb))
                startScaleWithHandCallbacks.Remove(inCb);
            startScaleWithHandCallbacks.Add(inCb);
        }

        /// <summary>
        /// Removes the delegate if it is present; a delegate that is not registered is ignored.
        /// </summary>
        public void UnRegisterStartScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startScaleWithHandCallbacks.Contains(inCb))
                startScaleWithHandCallbacks.Remove(inCb);
        }

        // Call this function after scaling with hand
        public void RegisterEndScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            // Same dedupe rule as the start list: an existing entry is removed and the delegate is
            // appended again.
            if (endScaleWithHandCallbacks.Contains(inCb))
                endScaleWithHandCallbacks.Remove(inCb);
            endScaleWithHandCallbacks.Add(inCb);
        }

        /// <summary>
        /// Removes the delegate from the end list if it is present; otherwise nothing changes.
        /// </summary>
        public void UnRegisterEndScaleWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endScaleWithHandCallbacks.Contains(inCb))
                endScaleWithHandCallbacks.Remove(inCb);
        }

        #endregion

        // Update is called once per frame
        void Update()
        {
            // ===================== Check Hands Press Triggered =====================
            if (!isLeftHandStay && !isRightHandStay)
                return;

            // Update does nothing until at least one hand is armed. For each hand it then starts a
            // drag on press or pinch, or handles a release. After that, each pressing hand moves
            // the corner using this frame's pointer ray.
            if (isLeftHandStay)
            {
                if (!isLeftPress)
                {
                    // A pinch down sets the shared flag. The next condition treats that flag the
                    // same as a trigger press down, so an armed hand starts dragging while the
                    // flag stays set.
                    if(HandTracking.HandTrackingSystem.instance.Input.GetPinchDown(Hand.LEFT))
                        isHandPinched = true;
                    if (VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, Hand.LEFT) || isHandPinched)
                    {
                        
                        // ===================== Start Trigger To Scale =====================
                        isLeftPress = true;
                        // The drag origin is this object's own position, not the pointer's hit
                        // point. The corner offset is therefore measured from the trigger's
                        // location.
                        leftControllerStartToScalePos = transform.position;
                        
                        // Both corners are captured even though some corners move only one of
                        // them. Every case of the corner switch rebuilds the background from this
                        // pair.
                        startScaleUpperLeftCorner = menuView.GetBgUpperLeftCorner();
                        startScaleBottomRightCorner = menuView.GetBgBottomRightCorner();

                        // ==================== Call Start Scale Callbacks ====================
                        for (int i = 0; i < startScaleWithHandCallbacks.Count; ++i)
                        {
                            if (null != startScaleWithHandCallbacks[i])
                            {
                                startScaleWithHandCallbacks[i](Hand.LEFT);
                            }
                        }
                        Debug.Log("[PDSNewAnnotationCanScaleTrigger][Update] leftControllerStartToScalePos :" + leftControllerStartToScalePos.ToString());
                    }
                }
                else
                {
                    // While the left hand is already pressing, only a pinch up is checked here. A
                    // trigger release for a pressing hand is handled in the drag section further
                    // down.
                    if(HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))
                    {
                        isHandPinched = false;
                        LeftHandReleaseTrigger();
                    }
                        
                }
            }
            else
            {
                // Runs when the right hand is armed but the left is not. A left pinch up or
                // trigger up then clears the left state and calls the end callbacks with the left
                // hand.
                bool isPinchedUp = false;
                if(HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))
                {
                    isHandPinched = false;
                    isPinchedUp = true;
                }
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT) || isPinchedUp)
                {
                    Debug.Log("[PDSNewAnnotationCanScaleTrigger][Update] isLeftHandStay : " + isLeftHandStay.ToString() + ", left hand trigger press up");
                    isLeftPress = false;
                    isLeftHandStay = false;
                    triggerCanScaleTimerLeft = 0f;
                    
                    // ==================== Call End Scale Callbacks ====================
                    for (int i = 0; i < endScaleWithHandCallbacks.Count; ++i)
                    {
                        if (null != endScaleWithHandCallbacks[i])
                        {
                            endScaleWithHandCallbacks[i](Hand.LEFT);
                        }
                    }
                }
            }

            // Mirror of the left-hand start and release logic, using the right-hand fields and
            // inputs.
            if (isRightHandStay)
            {
                if (!isRightPress)
                {
                    if(HandTracking.HandTrackingSystem.instance.Input.GetPinchDown(Hand.RIGHT))
                        isHandPinched = true;
                    
                    if (VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, Hand.RIGHT) || isHandPinched)
                    {
                        // ===================== Start Trigger To Scale =====================
                        isRightPress = true;
                        // Same drag origin rule as the left hand. Both hands share the corner
                        // snapshot, so the most recent press sets it.
                        rightControllerStartToScalePos = transform.position;
                        
                        startScaleUpperLeftCorner = menuView.GetBgUpperLeftCorner();
                        startScaleBottomRightCorner = menuView.GetBgBottomRightCorner();

                        // ==================== Call Start Scale Callbacks ====================
                        for (int i = 0; i < startScaleWithHandCallbacks.Count; ++i)
                        {
                            if (null != startScaleWithHandCallbacks[i])
                            {
                                startScaleWithHandCallbacks[i](Hand.RIGHT);
                            }
                        }
                        Debug.Log("[PDSNewAnnotationCanScaleTrigger][Update] rightControllerStartToScalePos :" + rightControllerStartToScalePos.ToString());
                    }
                }
                else
                {
                    if(HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))
                    {
                        isHandPinched = false;
                        RightHandReleaseTrigger();
                    }
                }
            }
            else
            {
                bool isPinchedUp = false;
                if(HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))
                {
                    isHandPinched = false;
                    isPinchedUp = true;
                }
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT) || isPinchedUp)
                {
                    Debug.Log("[PDSNewAnnotationCanScaleTrigger][Update] isRightHandStay : " + isRightHandStay.ToString() + ", right hand trigger press up");
                    isRightPress = false;
                    isRightHandStay = false;
                    triggerCanScaleTimerRight = 0f;

                    // ==================== Call End Scale Callbacks ====================
                    for (int i = 0; i < endScaleWithHandCallbacks.Count; ++i)
                    {
                        if (null != endScaleWithHandCallbacks[i])
                        {
                            endScaleWithHandCallbacks[i](Hand.RIGHT);
                        }
                    }
                }
            }

            // Left drag frame: get the pointer ray, intersect it with the annotation plane,
            // convert the offset and move the corner. Any missing pointer source releases the left
            // hand and returns, which also skips the right-hand drag for that frame.
            if (isLeftPress)
            {
                // The ray source follows the shared pinch flag, not which input actually started
                // this press.
                if(isHandPinched)
                {
                    if(null != HandTracking.HandTrackingSystem.instance.LeftHandManager && null != HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj)
                    {
                        controllerPointerDir = HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                        controllerPos = HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    }
                    else
                    {
                        Debug.LogError("[PDSNewAnnotationCanScaleTrigger][Update] The pointer of left hand is null, just release the left hand pinch");
                        LeftHandReleaseTrigger();
                        return;
                    }
                }
                else
                {
                    // When not pinching, the controller pointer's transform supplies the ray. A
                    // missing manager or pointer releases the left hand and returns.
                    CommonComponent.IControllerManager controllerManager = VRSystem.instance.LeftControllerManager;
                    if(null != controllerManager)
                    {
                        if(null != controllerManager.Pointer)
                        {
                            controllerPointerDir = controllerManager.Pointer.pointer.transform.forward;
                            controllerPos = controllerManager.Pointer.pointer.transform.position;
                        }
                        else
                        {
                            Debug.LogError("[PDSNewAnnotationCanScaleTrigger][Update] The pointer of left hand is null, just release the left hand trigger");
                            LeftHandReleaseTrigger();
                            return;
                        }
                    }
                    else
                    {
                        Debug.LogError("[PDSNewAnnotationCanScaleTrigger][Update] The controller manager is null, just release the left hand trigger");
                        LeftHandReleaseTrigger();
                        return;
                    }
                }
                
                // If the ray misses the plane, the corner stays at its last position. Only a
                // release for the current input type is checked before returning, so the drag goes
                // on once the ray hits the plane again.
                Vector3 controllerInterPoint = Vector3.zero;
                if (!IsRayIntersectWithPlane(controllerPos, controllerPointerDir, 
                    planeTrans.position, -planeTrans.forward, out controllerInterPoint))
                {
                    Debug.LogError("[PDSNewAnnotationCanScaleTrigger][Update] The controller does not point to the plane");
                    if (isHandPinched ? HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT) : VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                    {
                        LeftHandReleaseTrigger();
                    }
                    return;
                }
                // Offset in world space from the drag origin to the ray's hit point on the plane.
                var diffPos = controllerInterPoint - leftControllerStartToScalePos;
                // InverseTransformVector expresses the offset in the background's local axes,
                // applying its rotation and scale. Dividing by BgOneUnit gives background units.
                // For example, a local offset of (0.2, -0.1) with BgOneUnit 0.1 becomes (2, -1).
                var annoTransDiffPos = menuController.BgTransform.InverseTransformVector(diffPos) * (1f / menuView.BgOneUnit);
                Debug.Log("[PDSNewAnnotationCanScaleTrigger][Update] Controller moved : " + diffPos.ToString() + ", move on annotation : " + annoTransDiffPos.ToString());
                // Each corner moves the x and y edges it touches and leaves the opposite edges
                // from the snapshot. For example, a BottomRight drag of (2, -1) adds (2, -1) to
                // the bottom-right corner and leaves the upper-left unchanged.
                switch (corner)
                {
                    case AnnotationCorner.UpperLeft:
                        {
                            menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(annoTransDiffPos.x, annoTransDiffPos.y), 
                                startScaleBottomRightCorner);
                            break;
                        }
                    // The upper-right corner is made of the upper-left's y and the bottom-right's
                    // x, so the offset is split between the two stored corners.
                    case AnnotationCorner.UpperRight:
                        {
                            menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(0f, annoTransDiffPos.y), 
                                startScaleBottomRightCorner + new Vector2(annoTransDiffPos.x, 0f));
                            break;
                        }
                    // The bottom-left corner is made of the upper-left's x and the bottom-right's
                    // y.
                    case AnnotationCorner.BottomLeft:
                        {
                            menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(annoTransDiffPos.x, 0f), 
                                startScaleBottomRightCorner+ new Vector2(0f, annoTransDiffPos.y));
                            break;
                        }
                    case AnnotationCorner.BottomRight:
                        {
                            menuView.SetBgCorner(startScaleUpperLeftCorner, startScaleBottomRightCorner + new Vector2(annoTransDiffPos.x, annoTransDiffPos.y));
                            break;
                        }
                }

                // Left hand press up to cancel the trigger
                if(isHandPinched)
                {
                    if(HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))
                    {
                        LeftHandReleaseTrigger();
                    }
                }
                else
                {
                    // Trigger up on the left ends the left drag. A right trigger up during a left
                    // drag is handled below as a full reset of both hands.
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                    {
                        LeftHandReleaseTrigger();
                    }
                    // Clears every press, arm flag and timer for both hands, then calls the end
                    // callbacks with Hand.RIGHT.
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                    {
                        Debug.LogError("[PDSNewAnnotationCanScaleTrigger][Update] User left trigger pressed down, but detected press up of right hand!");
                        isLeftPress = false;
                        isRightPress = false;
                        isLeftHandStay = false;
                        isRightHandStay = false;
                        triggerCanScaleTimerLeft = 0f;
                        triggerCanScaleTimerRight = 0f;

                        // ==================== Call End Scale Callbacks ====================
                        for (int i = 0; i < endScaleWithHandCallbacks.Count; ++i)
                        {
                            if (null != endScaleWithHandCallbacks[i])
                            {
                                endScaleWithHandCallbacks[i](Hand.RIGHT);
                            }
                        }
                    }
                }
            }
            // Right drag frame, the same steps as the left: get the ray, intersect it, convert the
            // offset and move the corner. It uses rightControllerStartToScalePos and the corner
            // snapshot captured at the latest press.
            if (isRightPress)
            {
                // A missing hand ray or controller pointer releases the right hand and returns,
                // which ends this frame's Update.
                if(isHandPinched)
                {
                    if(null != HandTracking.HandTrackingSystem.instance.RightHandManager && null != HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj)
                    {
                        controllerPointerDir = HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                        controllerPos = HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    }
                    else
                    {
                        Debug.LogError("[PDSNewAnnotationCanScaleTrigger][Update] The pointer of right hand is null, just release the right hand pinch");
                        RightHandReleaseTrigger();
                        return;
                    }
                }
                else
                {
                    CommonComponent.IControllerManager controllerManager = null;
                    controllerManager = VRSystem.instance.RightControllerManager;
                    if(null != controllerManager)
                    {
                        if(null != controllerManager.Pointer)
                        {
                            controllerPointerDir = controllerManager.Pointer.pointer.transform.forward;
                            controllerPos = controllerManager.Pointer.pointer.transform.position;
                        }
                        else
                        {
                            Debug.LogError("[PDSNewAnnotationCanScaleTrigger][Update] The pointer of right hand is null, just release the trigger");
                            RightHandReleaseTrigger();
                            return;
                        }
                    }
                    else
                    {
                        Debug.LogError("[PDSNewAnnotationCanScaleTrigger][Update] The controller manager is null, just release the trigger");
                        RightHandReleaseTrigger();
                        return;
                    }
                }
                
                // A miss keeps the last corner position and only checks for a release before
                // returning.
                Vector3 controllerInterPoint = Vector3.zero;
                if (!IsRayIntersectWithPlane(controllerPos, controllerPointerDir,
                    planeTrans.position, -planeTrans.forward, out controllerInterPoint))
                {
                    Debug.Log("[PDSNewAnnotationCanScaleTrigger][Update] The controller does not point to the plane");
                    if (isHandPinched ? HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT) : VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                    {
                        RightHandReleaseTrigger();
                    }
                    return;
                }
                // Same conversion as the left: world offset from the drag origin, then
                // background-local axes divided by BgOneUnit.
                var diffPos = controllerInterPoint - rightControllerStartToScalePos;
                var annoTransDiffPos = menuController.BgTransform.InverseTransformVector(diffPos) * (1f / menuView.BgOneUnit);
                Debug.Log("[PDSNewAnnotationCanScaleTrigger][Update] Controller moved : " + diffPos.ToString() + ", move on annotation : " + annoTransDiffPos.ToString());
                // Same corner mapping as the left drag. Both hands write through SetBgCorner, so
                // if both are pressing, the right hand's result is applied last in the frame.
                switch (corner)
                {
                    case AnnotationCorner.UpperLeft:
                        {
                            menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(annoTransDiffPos.x, annoTransDiffPos.y), 
                                startScaleBottomRightCorner);
                            break;
                        }
                    case AnnotationCorner.UpperRight:
                        {
                            menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(0f, annoTransDiffPos.y), 
                                startScaleBottomRightCorner + new Vector2(annoTransDiffPos.x, 0f));
                            break;
                        }
                    case AnnotationCorner.BottomLeft:
                        {
                            menuView.SetBgCorner(startScaleUpperLeftCorner + new Vector2(annoTransDiffPos.x, 0f), 
                                startScaleBottomRightCorner + new Vector2(0f, annoTransDiffPos.y));
                            break;
                        }
                    case AnnotationCorner.BottomRight:
                        {
                            menuView.SetBgCorner(startScaleUpperLeftCorner, startScaleBottomRightCorner + new Vector2(annoTransDiffPos.x, annoTransDiffPos.y));
                            break;
                        }
                }

                // Right hand press up to cancel the trigger
                if(isHandPinched)
                {
                    if(HandTracking.HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))
                    {
                        RightHandReleaseTrigger();
                    }
                }
                else
                {
                    // Trigger up on the right ends the right drag. A left trigger up instead
                    // resets both hands and calls the end callbacks with Hand.LEFT.
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                    {
                        RightHandReleaseTrigger();
                    }
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                    {
                        Debug.LogError("[PDSNewAnnotationCanScaleTrigger][Update] User right trigger pressed down, but detected press up of left hand!");
                        isLeftPress = false;
                        isRightPress = false;
                        isLeftHandStay = false;
                        isRightHandStay = false;
                        triggerCanScaleTimerLeft = 0f;
                        triggerCanScaleTimerRight = 0f;

                        // ==================== Call End Scale Callbacks ====================
                        for (int i = 0; i < endScaleWithHandCallbacks.Count; ++i)
                        {
                            if (null != endScaleWithHandCallbacks[i])
                            {
                                endScaleWithHandCallbacks[i](Hand.LEFT);
                            }
                        }
                    }
                }
            }
        }

        // ray is from controller, and plane is the space of annoation
        bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, 
            out Vector3 outIntersectPoint)
        {
            // Plane from a normal and a point. The normal is the negated forward of planeTrans, so
            // the ray is tested against the annotation's surface.
            UnityEngine.Plane annoPlane = new UnityEngine.Plane(inPlaneNormal, inPlanePoint);
            Ray ray = new Ray(inRayOrigin, inRayDir);
            // Raycast gives the distance along the ray to the plane. It returns false when the ray
            // is parallel to the plane or the plane lies behind the ray's origin, and then the out
            // point is set to zero.
            if (annoPlane.Raycast(ray, out float dist))
            {
                outIntersectPoint = ray.GetPoint(dist);
                return true;
            }
            else
            {
                outIntersectPoint = Vector3.zero;
                return false;
            }
        }

        /// <summary>
        /// Ends the left drag or arming: clears the press, the arm flag and the hover timer, then
        /// calls every non-null end callback with Hand.LEFT. It does not touch the shared pinch
        /// flag.
        /// </summary>
        void LeftHandReleaseTrigger()
        {
            isLeftPress = false;
            isLeftHandStay = false;
            triggerCanScaleTimerLeft = 0f;
            // ==================== Call End Scale Callbacks ====================
            for (int i = 0; i < endScaleWithHandCallbacks.Count; ++i)
            {
                if (null != endScaleWithHandCallbacks[i])
                {
                    endScaleWithHandCallbacks[i](Hand.LEFT);
                }
            }
        }

        /// <summary>
        /// Right-hand counterpart: clears the right press, arm flag and timer, then calls every end
        /// callback with Hand.RIGHT.
        /// </summary>
        void RightHandReleaseTrigger()
        {
            isRightPress = false;
            isRightHandStay = false;
            triggerCanScaleTimerRight = 0f;
            // ==================== Call End Scale Callbacks ====================
            for (int i = 0; i < endScaleWithHandCallbacks.Count; ++i)
            {
                if (null != endScaleWithHandCallbacks[i])
                {
                    endScaleWithHandCallbacks[i](Hand.RIGHT);
                }
            }
        }
    }

}
