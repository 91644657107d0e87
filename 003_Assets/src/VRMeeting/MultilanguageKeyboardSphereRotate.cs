/*
 * Moves a keyboard panel in a VR meeting by ray-dragging it over a sphere centred on the user's
 * head, and lets the user push it nearer or farther, tilt it and turn it. A drag starts in
 * OnButtonPressDown, which picks the controller or hand-ray object that casts the ray, records how
 * far the hit point lies from the panel, and registers per-hand touch-pad commands. Each
 * LateUpdate then casts that ray against the sphere and moves targetTransform so the grabbed point
 * follows the ray. A press held longer than one second ends the drag on release; a shorter click
 * leaves it attached until the next press of the same hand. While hand tracking is active, a fist
 * gesture stops the drag and turns the panel about the vertical axis instead, following sideways
 * hand movement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Commands;
using VRMeeting.Events.UI;
using VRMeeting.HandTracking;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.HandTracking;


namespace VRMeeting
{
    /// <summary>
    /// The public press, release and callback methods are the entry points. isDragging, dragObj,
    /// currentDraggingHand and the per-hand registered flags form the drag state, and every path
    /// that ends a drag (StopDragging, the in-drag press, OnDisable, LateUpdate and
    /// OnApplicationPause) resets them.
    /// </summary>
    public class MultilanguageKeyboardSphereRotate : MonoBehaviour
    {
        /// <summary>
        /// The transform that is actually moved and rotated. This component's own transform serves
        /// only as the pivot and axis source for the tilt rotation and for CalculateNewPosition.
        /// </summary>
        [SerializeField] private Transform targetTransform;
        /// <summary>
        /// Added to hitPointDistance each time that radius is recomputed, so a positive value
        /// places the drag sphere farther out than the grabbed point.
        /// </summary>
        [SerializeField] private float moveTowardDistanceWhenStartDragging;

        /// <summary>
        /// Milliseconds since 1970 when the grip of each hand last started a drag. Both are zeroed
        /// whenever a drag is released, so the next hold check sees a very large elapsed time.
        /// </summary>
        private long gripPressDownForRightTimeStamp;
        private long gripPressDownForLeftTimeStamp;
        /// <summary>
        /// Hold threshold in seconds. It is compared against millisecond differences after being
        /// multiplied by 1000.
        /// </summary>
        private const float holdGripTimeSpan = 1f;

        /// <summary>
        /// The controller object or hand-ray object whose position and forward vector cast the drag
        /// ray. When it is non-null, a press has started a drag; OnDragEnd nulls it.
        /// </summary>
        private GameObject dragObj;
        /// <summary>
        /// Length of dragPositionOffset, used as the second leg when SetMenuDistance rebuilds the
        /// sphere radius.
        /// </summary>
        private float hitOffsetLen;
        /// <summary>
        /// Radius of the head-centred sphere that the drag ray is intersected with each frame.
        /// </summary>
        private float hitPointDistance;
        /// <summary>
        /// Set true on the first frame the panel actually moves. Only ResetPosition or the
        /// IsDragged setter clears it.
        /// </summary>
        private bool isDragged;
        /// <summary>
        /// True only after LateUpdate has found a ray hit at least once since the press, not merely
        /// after a press. OnButtonPressDown relies on this to choose between starting and releasing
        /// a drag.
        /// </summary>
        private bool isDragging;
        private Hand currentDraggingHand;
        /// <summary>
        /// Last world point where the drag ray met the sphere. The rotate and look-at steps rebuild
        /// dragPositionOffset from it so the grabbed point stays under the ray after the panel
        /// turns.
        /// </summary>
        private Vector3 draggingHitPoint;
        /// <summary>
        /// Point of the first ray hit in targetTransform's local space. The Y-rotation methods add
        /// it to the panel position to form their pivot, and the fist gesture overwrites it with a
        /// fixed offset.
        /// </summary>
        private Vector3 localDragStartPointOnTarget;

        /// <summary>
        /// Metres added to or taken from menuDistance per touch-pad step. OnEnable may raise it to
        /// 0.025.
        /// </summary>
        [SerializeField] private float depthChangeStep = 0.01f;
        /// <summary>
        /// Degrees per touch-pad rotation step. The fist gesture multiplies it by a speed factor.
        /// </summary>
        [SerializeField] private float rotationStep = 1.0f;
        /// <summary>
        /// Lower clamp for menuDistance, applied only inside SetMenuDistance.
        /// </summary>
        [SerializeField] private float minMenuDistance = 0.5f;
        [SerializeField] private float thresholdToTeleportCollider = 0.33f;

        /// <summary>
        /// Vector from the head to the panel. ResetPosition and IsNearNorthSouthPole write it.
        /// </summary>
        private Vector3 relativeHeadPos = -Vector3.forward;
        /// <summary>
        /// Horizontal distance at which PollUpKeyboard places the panel from the head, and the
        /// first leg of the radius computed in SetMenuDistance.
        /// </summary>
        private float menuDistance = 1.0f;
        /// <summary>
        /// World offset from the panel position to the grabbed point. LateUpdate subtracts it from
        /// each new hit point so the panel keeps its place relative to the ray.
        /// </summary>
        private Vector3 dragPositionOffset = Vector3.zero;

        public float MoveTowardDistanceWhenStartDragging
        {
            get => moveTowardDistanceWhenStartDragging;
            set => moveTowardDistanceWhenStartDragging = value;
        }

        /// <summary>
        /// Writes from outside take effect on the next LateUpdate frame. Any rotation or look-at
        /// step during a drag overwrites the value.
        /// </summary>
        public Vector3 DragPositionOffset
        {
            get => dragPositionOffset;
            set => dragPositionOffset = value;
        }

        /// <summary>
        /// The setter lets callers clear the moved flag without calling ResetPosition.
        /// </summary>
        public bool IsDragged
        {
            get => isDragged;
            set => isDragged = value;
        }

        public bool IsDragging => isDragging;

        public Hand CurrentDraggingHand => currentDraggingHand;

        /// <summary>
        /// Logs on every read and write. The fist handlers write the backing field directly, so
        /// those changes are not logged.
        /// </summary>
        public bool AllowDrag
        {
            get
            {
                Debug.Log($"[ObjUserSphereDragHelper] return allowDrag : {allowDrag}");
                return allowDrag;
            }
            set
            {
                allowDrag = value;
                Debug.Log($"[ObjUserSphereDragHelper] set allowDrag : {allowDrag}");
            }
        }

        /// <summary>
        /// Subscriber lists. The Add methods keep each delegate at most once, and every invocation
        /// loop skips null entries. startDraggingCbs fires on every frame the panel moves, not once
        /// per drag.
        /// </summary>
        private List<CallbackDefs.VoidDelegate> startDraggingCbs = new List<CallbackDefs.VoidDelegate>();
        private List<CallbackDefs.VoidDelegate> endDraggingCbs = new List<CallbackDefs.VoidDelegate>();
        private List<CallbackDefs.ObjDelegate> startDraggingWithHandCbs = new List<CallbackDefs.ObjDelegate>();
        private List<CallbackDefs.ObjDelegate> endDraggingWithHandCbs = new List<CallbackDefs.ObjDelegate>();
        private List<CallbackDefs.ObjDelegate> endDraggingNotInPressDownWithHandCbs = new List<CallbackDefs.ObjDelegate>();

        /// <summary>
        /// Right-hand touch-pad and grip commands. They are created lazily when a drag starts and
        /// are set to null by the Destroy methods.
        /// </summary>
        private ObjDragRotateLocalYClockwiseCommand rotateLocalYClockwiseCmdForRightHand;
        private ObjDragRotateLocalYCounterClockwiseCommand rotateLocalYCounterClockwiseCmdForRightHand;
        private ObjDragIncreaseDepthCommand incDepthOrRotateXCWCmdForRightHand;
        private ObjDragDecreaseDepthCommand decDepthOrRotateXCCWCmdForRightHand;
        private ObjDragSwitchDepthOrRotateModeCommand switchDepthOrRotateCmdForRightHand;

        private ObjDragRotateLocalYClockwiseCommand rotateLocalYClockwiseCmdForLeftHand;
        private ObjDragRotateLocalYCounterClockwiseCommand rotateLocalYCounterClockwiseCmdForLeftHand;
        private ObjDragIncreaseDepthCommand incDepthOrRotateXCWCmdForLeftHand;
        private ObjDragDecreaseDepthCommand decDepthOrRotateXCCWCmdForLeftHand;
        private ObjDragSwitchDepthOrRotateModeCommand switchDepthOrRotateCmdForLeftHand;

        /// <summary>
        /// True while this hand's touch-pad commands are registered with the hot-key manager. This
        /// guards against registering twice and tells the release paths whether there is anything
        /// to unregister.
        /// </summary>
        private bool isDepthAndRotateCommandForRightHandRegistered = false;
        private bool isDepthAndRotateCommandForLeftHandRegistered = false;
        /// <summary>
        /// When set, the local Y rotation used by the fist gesture turns the panel about world up
        /// through its own position instead of the grab pivot.
        /// </summary>
        [SerializeField]
        private bool isRotateInLocal = false;
        /// <summary>
        /// Chooses whether the up and down touch-pad commands change distance or tilt the panel.
        /// Every drag release and both switch handlers set it to true.
        /// </summary>
        private bool isDepthMode = true;
        /// <summary>
        /// Estimated at press time by comparing head height with the sitting HMD height.
        /// PollUpKeyboard uses it to pick the height band.
        /// </summary>
        private bool guessIsStandPose = true;
        private bool allowDrag = true;

        /// <summary>
        /// True while a fist gesture checker is registered for that hand. It keeps the register
        /// methods from creating a second checker and tells the unregister methods to act.
        /// </summary>
        private bool isHandTrackingCmdForRightHandRegistered = false;
        private bool isHandTrackingCmdForLeftHandRegistered = false;

        /// <summary>
        /// Unix epoch in UTC, the base for GetTimeStampInMiliSec.
        /// </summary>
        private readonly DateTime timeOf1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Gesture command objects that carry the fist start, update and end callbacks. They are
        /// cleared and nulled when unregistered.
        /// </summary>
        private PDSUiZoomHandGestureCommand rightHandGestureCmd;
        private PDSUiZoomHandGestureCommand leftHandGestureCmd;

        /// <summary>
        /// True between fist detection and fist release. While either flag is set, press and
        /// release input is ignored and delayed unregistration is cancelled.
        /// </summary>
        private bool isRightHandMakeFist = false;
        private bool isLeftHandMakeFist = false;

        /// <summary>
        /// The checkers handed to the hand-tracking manager. The delayed unregister compares
        /// against these so it never removes a newer checker.
        /// </summary>
        private GestureChecker pdsUiContentGestureCheckerForRightHand;
        private GestureChecker pdsUiContentGestureCheckerForLeftHand;

        /// <summary>
        /// Hand-ray position when the fist closed. It is the origin for measuring sideways hand
        /// movement and is reset to zero on release.
        /// </summary>
        private Vector3 rightHandMakeFistInitPos;
        private Vector3 leftHandMakeFistInitPos;

        /// <summary>
        /// If the dominant hand's controller reports the Phone render model type, the depth step is
        /// enlarged to 0.025. Nothing restores the serialized value afterwards.
        /// </summary>
        private void OnEnable()
        {
            IControllerManager anchorHand = VRSystem.instance.RightControllerManager.isDominantHand
                ? VRSystem.instance.RightControllerManager
                : VRSystem.instance.LeftControllerManager;

            if (null != anchorHand && VRControllerRenderModelType.Phone == anchorHand.GetRenderModelType())
            {
                Debug.Log($"[ObjUserSphereDragHelper][OnEnable] it's PAC controller, enlarge the move step");
                depthChangeStep = 0.025f;
            }
        }

        /// <summary>
        /// Sets the panel's head-relative vector and takes its length as menuDistance; for example,
        /// (0, 0, -0.8) gives 0.8. This value is not clamped to minMenuDistance until
        /// SetMenuDistance runs. Only the two flags are cleared: dragObj and any registered
        /// commands are left as they are.
        /// </summary>
        public void ResetPosition(Vector3 relativePosition)
        {
            relativeHeadPos = relativePosition;
            menuDistance = relativePosition.magnitude;
            isDragged = false;
            isDragging = false;
        }

        /// <summary>
        /// Handles a grip or select press. If no drag has reached the dragging state, the press
        /// starts one. If a drag is active with the same hand, the press releases it, but only when
        /// more than one second has passed since that drag began, which is what ends a
        /// click-started sticky drag.
        /// </summary>
        public void OnButtonPressDown(Hand inHand, InputInfo inInfo)
        {
            // Ignore the press if the manager reports that this hand is already dragging a
            // different UI, identified by this target's instance ID.
            if ((Hand.RIGHT == inHand && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsRightHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID())) || 
                (Hand.LEFT == inHand && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsLeftHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID())))
            {
                return;
            }
            if (false == allowDrag)
            {
                return;
            }
            // A closed fist turns the panel through the gesture callbacks, so ray dragging stays
            // off until the fist opens.
            if (isRightHandMakeFist || isLeftHandMakeFist)
            {
                return;
            }
            // The input counts as hand tracking when the hand has no controller manager but does
            // have a hand manager. This decides which object casts the ray and whether a fist
            // checker is registered.
            bool isHandTracking = false;
            if (Hand.RIGHT == inHand && null == inInfo.RightControl.controlManager && null != inInfo.RightControl.handManager)
            {
                isHandTracking = true;
                Debug.Log($"[ObjUserSphereDragHelper][OnButtonPressDown] hand tracking, right");
            }
            if (Hand.LEFT == inHand && null == inInfo.LeftControl.controlManager && null != inInfo.LeftControl.handManager)
            {
                isHandTracking = true;
                Debug.Log($"[ObjUserSphereDragHelper][OnButtonPressDown] hand tracking, left");
            }
            // isDragging becomes true only in LateUpdate. A press that never produced a ray hit
            // therefore falls to the start branch again instead of releasing.
            if (isDragging)
            {
                if (currentDraggingHand != inHand)
                    return;

                // Example: the drag started at 10,000 ms. A press at 10,600 ms gives 600, which is
                // not greater than 1000, so it is ignored. A press at 11,200 ms gives 1200 and
                // releases the drag.
                long tempCurTimeStamp = GetTimeStampInMiliSec();
                bool tempNeedRelease = false;
                if (inHand == Hand.RIGHT)
                {
                    tempNeedRelease = (tempCurTimeStamp - gripPressDownForRightTimeStamp) > (holdGripTimeSpan * 1000f);
                }
                else if (inHand == Hand.LEFT)
                {
                    tempNeedRelease = (tempCurTimeStamp - gripPressDownForLeftTimeStamp) > (holdGripTimeSpan * 1000f);
                }
                else
                {
                    // An unknown hand is treated as an expired hold so the drag is released rather
                    // than left attached.
                    Debug.LogError($"[ObjUserSphereDragHelper][OnButtonPressDown] Unknown hand : {inHand}");
                    tempNeedRelease = true;
                }
                Debug.Log($"[ObjUserSphereDragHelper][OnButtonPressDown] tempNeedRelease : {tempNeedRelease}");
                if (tempNeedRelease)
                {
                    // Zeroing both timestamps makes the next hold comparison count from the epoch,
                    // so a leftover value cannot keep a later drag attached.
                    gripPressDownForRightTimeStamp = 0;
                    gripPressDownForLeftTimeStamp = 0;

                    if (inHand == Hand.RIGHT)
                    {
                        if (isDepthAndRotateCommandForRightHandRegistered)
                        {
                            VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForRightHand, Command.TriggerHand.RightOnly);
                            VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForRightHand, Command.TriggerHand.RightOnly);

                            VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                            VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);

                            VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(switchDepthOrRotateCmdForRightHand, Command.TriggerHand.RightOnly);

                            // These Destroy calls also clear the hand's registered flag, so the
                            // explicit assignment after them repeats that state.
                            DestroyOperateDepthOrRotateXCommands(Hand.RIGHT);
                            DestroyOperateRotateYCommands(Hand.RIGHT);
                            DestroySwitchDepthOrRotateCommands(Hand.RIGHT);

                            isDepthAndRotateCommandForRightHandRegistered = false;
                            SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isDepthAndRotateCommandForRightHandRegistered);
                            SetTeleportEnableOnPac(!isDepthAndRotateCommandForRightHandRegistered);
                        }
                    }
                    else if (inHand == Hand.LEFT)
                    {
                        if (isDepthAndRotateCommandForLeftHandRegistered)
                        {
                            VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForLeftHand, Command.TriggerHand.LeftOnly);
                            VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForLeftHand, Command.TriggerHand.LeftOnly);

                            VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                            VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);

                            VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(switchDepthOrRotateCmdForLeftHand, Command.TriggerHand.LeftOnly);

                            DestroyOperateDepthOrRotateXCommands(Hand.LEFT);
                            DestroyOperateRotateYCommands(Hand.LEFT);
                            DestroySwitchDepthOrRotateCommands(Hand.LEFT);

                            isDepthAndRotateCommandForLeftHandRegistered = false;
                            SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isDepthAndRotateCommandForLeftHandRegistered);
                            SetTeleportEnableOnPac(!isDepthAndRotateCommandForLeftHandRegistered);
                        }
                    }

                    // OnDragEndOnlyWhenPressUp must run before OnDragEnd, because OnDragEnd nulls
                    // dragObj and the former does nothing without it.
                    EventBus.TriggerEvent(new GrabMenuEndEvent(inHand));
                    OnDragEndOnlyWhenPressUp();
                    OnDragEnd();

                    // The fist guard above has already returned if any fist was closed, so both
                    // calls proceed. They unregister with the 0.5-second delay, which a fist made
                    // within that window cancels.
                    if (false == isRightHandMakeFist)
                    {
                        UnregisterRightHandMakeFistGestureCommand(false);
                    }
                    if (false == isLeftHandMakeFist)
                    {
                        UnregisterLeftHandMakeFistGestureCommand(false);
                    }

                    // Each new drag starts in distance mode whatever mode the last one ended in.
                    isDepthMode = true;
                    EventBus.TriggerEvent(new UiStopDragEvent(targetTransform.gameObject, inHand));
                }
            }
            else
            {
                // Clears a dragObj left by an earlier press whose ray never hit. If dragObj is
                // null this does nothing, so no end callbacks fire.
                OnDragEnd();

                // Immediate unregistration on an active component starts a zero-delay coroutine
                // that finishes before its first yield, so the old checker is gone before the
                // register call below creates a fresh one.
                if (false == isRightHandMakeFist)
                {
                    UnregisterRightHandMakeFistGestureCommand(true);
                }
                if (false == isLeftHandMakeFist)
                {
                    UnregisterLeftHandMakeFistGestureCommand(true);
                }

                // Start events are raised before dragObj and the hit data are set, so handlers see
                // the values from any previous drag.
                EventBus.TriggerEvent(new GrabMenuStartEvent(inHand));
                EventBus.TriggerEvent(new DraggableUiPressedEvent(targetTransform.gameObject));
                EventBus.TriggerEvent(new UiStartDragEvent(targetTransform.gameObject, inHand));

                // Read here for its raycast hit, which is used after the hand-specific setup
                // below.
                var controlInfo = MenuUtil.GetControlOfHand(inHand, inInfo);
                if (Hand.RIGHT == inHand)
                {
                    if (isHandTracking)
                    {
                        // With hand tracking the ray comes from the hand-ray object, and a fist
                        // checker is added so the hand can switch to turning the panel.
                        dragObj = inInfo.RightControl.handManager.HandRayObj;

                        RegisterRightHandMakeFistGestureCommand();
                    }
                    else
                    {
                        dragObj = inInfo.RightControl.controlManager.ControllerObj;
                    }
                    // Only the pressing hand keeps a timestamp; zeroing the other hand's value
                    // ties the hold check to this hand.
                    gripPressDownForRightTimeStamp = GetTimeStampInMiliSec();
                    gripPressDownForLeftTimeStamp = 0;
                    // The flag keeps commands from being registered twice when a new press arrives
                    // before the previous drag released them. The right hand registers the four
                    // touch-pad directions here.
                    if (isDepthAndRotateCommandForRightHandRegistered == false)
                    {
                        CreateDepthOrRotateXOperationCommand(Hand.RIGHT);
                        CreateRotateYOperationCommand(Hand.RIGHT);
                        CreateSwitchDepthOrRotateCommand(Hand.RIGHT);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForRightHand, Command.TriggerHand.RightOnly);

                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);

                        isDepthAndRotateCommandForRightHandRegistered = true;
                        SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isDepthAndRotateCommandForRightHandRegistered);
                        SetTeleportEnableOnPac(!isDepthAndRotateCommandForRightHandRegistered);
                    }
                }
                else if (Hand.LEFT == inHand)
                {
                    if (isHandTracking)
                    {
                        dragObj = inInfo.LeftControl.handManager.HandRayObj;

                        RegisterLeftHandMakeFistGestureCommand();
                    }
                    else
                    {
                        dragObj = inInfo.LeftControl.controlManager.ControllerObj;
                    }
                    gripPressDownForLeftTimeStamp = GetTimeStampInMiliSec();
                    gripPressDownForRightTimeStamp = 0;
                    if (isDepthAndRotateCommandForLeftHandRegistered == false)
                    {
                        CreateDepthOrRotateXOperationCommand(Hand.LEFT);
                        CreateRotateYOperationCommand(Hand.LEFT);
                        CreateSwitchDepthOrRotateCommand(Hand.LEFT);

                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        // For the left hand, the grip command that resets to distance mode is
                        // registered along with the four directions.
                        VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(switchDepthOrRotateCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        isDepthAndRotateCommandForLeftHandRegistered = true;
                        SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isDepthAndRotateCommandForLeftHandRegistered);
                        SetTeleportEnableOnPac(!isDepthAndRotateCommandForLeftHandRegistered);

                    }
                }

                // Called with the pressing hand before currentDraggingHand is updated below, so
                // subscribers reading CurrentDraggingHand still see the previous value.
                if (null != startDraggingWithHandCbs)
                {
                    for (int i = 0; i < startDraggingWithHandCbs.Count; ++i)
                    {
                        if (null != startDraggingWithHandCbs[i])
                        {
                            startDraggingWithHandCbs[i](inHand);
                        }
                    }
                }
                // Without a hit, the offset, local start point and radius from the previous drag
                // stay in use.
                if (controlInfo.raycastHit.HasValue)
                {
                    var hitPoint = controlInfo.raycastHit.Value.point;
                    draggingHitPoint = hitPoint;
                    localDragStartPointOnTarget = targetTransform.InverseTransformPoint(draggingHitPoint);
                    dragPositionOffset = hitPoint - targetTransform.position;
                    hitOffsetLen = dragPositionOffset.magnitude;
                    // Example: head at (0, 1.6, 0) and hit at (0, 1.4, 0.8) give sqrt(0.04 + 0.64)
                    // ≈ 0.825 m. With moveTowardDistanceWhenStartDragging = 0.1, the sphere radius
                    // becomes ≈ 0.925 m.
                    hitPointDistance = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position - hitPoint).magnitude;
                    hitPointDistance += moveTowardDistanceWhenStartDragging;
                }
                // Paired with the unregister event raised in OnDragEnd and in LateUpdate's forced
                // end, both keyed by this component's instance ID.
                EventBus.TriggerEvent(new MenuUiRegisterTouchPadCmdEvent(gameObject.GetInstanceID()));
                Debug.Log($"[ObjUserSphereDragHelper][OnButtonPressDown] RegisterTouchPad hand: {inHand}");

                // LateUpdate's trigger poll and the release guards use this hand from now on.
                currentDraggingHand = inHand;
                // Example: with the rig at y = 0 and a sitting HMD height of 1.2, a head at 1.5
                // counts as standing and a head at 1.1 as sitting.
                if (VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y
                    > VRSystem.instance.CameraRigRoot.transform.position.y + VRMeetingAvatarManager.instance.SitPoseHmdHeight)
                {
                    guessIsStandPose = true;
                }
                else
                {
                    guessIsStandPose = false;
                }
            }
        }

        /// <summary>
        /// Handles a release while the ray points at the panel. It also receives releases forwarded
        /// from LateUpdate and OnButtonPressUpNoMatterHovering. A release more than one second
        /// after the press ends the drag; a quicker one leaves the drag attached, so a short click
        /// becomes a sticky drag.
        /// </summary>
        public void OnButtonPressUp(Hand hand, InputInfo info)
        {
            // The guards ignore the release if: this hand is dragging another UI, a fist is
            // closed, the other hand owns the drag, no drag was started, or dragging is disabled.
            if ((Hand.RIGHT == hand && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsRightHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID())) || 
                (Hand.LEFT == hand && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsLeftHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID())))
            {
                return;
            }
            if (isRightHandMakeFist || isLeftHandMakeFist)
            {
                return;
            }
            if (isDragging && currentDraggingHand != hand)
            {
                return;
            }
            // Only a prior press sets dragObj, so a stray release without a press stops here.
            if (dragObj == null)
            {
                return;
            }
            if (false == allowDrag)
            {
                return;
            }
            Debug.Log($"[ObjUserSphereDragHelper][OnButtonPressUp][Enter]");
            // Example: pressed at 5,000 ms and released at 6,300 ms gives 1300 > 1000, a hold, so
            // the panel is dropped. Released at 5,400 ms gives 400, so it stays attached.
            long tempCurTimeStamp = GetTimeStampInMiliSec();
            bool tempNeedRelease = false;
            if (hand == Hand.RIGHT)
            {
                tempNeedRelease = (tempCurTimeStamp - gripPressDownForRightTimeStamp) > (holdGripTimeSpan * 1000f);
            }
            else if (hand == Hand.LEFT)
            {
                tempNeedRelease = (tempCurTimeStamp - gripPressDownForLeftTimeStamp) > (holdGripTimeSpan * 1000f);
            }
            else
            {
                Debug.LogError($"[ObjUserSphereDragHelper][OnButtonPressUp] Unknown hand : {hand}");
                tempNeedRelease = true;
            }
            Debug.Log($"[ObjUserSphereDragHelper][OnButtonPressUp] tempNeedRelease : {tempNeedRelease}");
            if (tempNeedRelease)
            {
                // The height is clamped and the panel turned toward the head before StopDragging
                // clears dragObj and raises the stop events, so listeners see the final pose.
                PollUpKeyboard();
                StopDragging(hand);

                // StopDragging has already run the immediate unregister, so these calls only act
                // if a checker is still flagged as registered.
                UnregisterRightHandMakeFistGestureCommand(false);
                UnregisterLeftHandMakeFistGestureCommand(false);
            }
            Debug.Log($"[ObjUserSphereDragHelper][OnButtonPressUp][Leave]");
        }

        /// <summary>
        /// Ends a drag for the given hand unconditionally, with no timing or isDragging check. It
        /// unregisters and destroys that hand's touch-pad commands, fires the end callbacks, drops
        /// fist checkers and resets to distance mode.
        /// </summary>
        public void StopDragging(Hand inHand)
        {
            Debug.Log($"[ObjUserSphereDragHelper][StopDragging]");
            // Both timestamps are cleared even when only one hand was dragging.
            gripPressDownForRightTimeStamp = 0;
            gripPressDownForLeftTimeStamp = 0;

            if (inHand == Hand.RIGHT)
            {
                if (isDepthAndRotateCommandForRightHandRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForRightHand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForRightHand, Command.TriggerHand.RightOnly);

                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);

                    VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(switchDepthOrRotateCmdForRightHand, Command.TriggerHand.RightOnly);

                    DestroyOperateDepthOrRotateXCommands(Hand.RIGHT);
                    DestroyOperateRotateYCommands(Hand.RIGHT);
                    DestroySwitchDepthOrRotateCommands(Hand.RIGHT);

                    isDepthAndRotateCommandForRightHandRegistered = false;
                    SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isDepthAndRotateCommandForRightHandRegistered);
                    SetTeleportEnableOnPac(!isDepthAndRotateCommandForRightHandRegistered);
                }
            }
            else if (inHand == Hand.LEFT)
            {
                if (isDepthAndRotateCommandForLeftHandRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForLeftHand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForLeftHand, Command.TriggerHand.LeftOnly);

                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);

                    VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(switchDepthOrRotateCmdForLeftHand, Command.TriggerHand.LeftOnly);

                    DestroyOperateDepthOrRotateXCommands(Hand.LEFT);
                    DestroyOperateRotateYCommands(Hand.LEFT);
                    DestroySwitchDepthOrRotateCommands(Hand.LEFT);

                    isDepthAndRotateCommandForLeftHandRegistered = false;
                    SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isDepthAndRotateCommandForLeftHandRegistered);
                    SetTeleportEnableOnPac(!isDepthAndRotateCommandForLeftHandRegistered);
                }
            }

            // The end-not-in-press-down callbacks must come before OnDragEnd, which nulls dragObj
            // that they need in order to work out the hand.
            EventBus.TriggerEvent(new GrabMenuEndEvent(inHand));
            OnDragEndOnlyWhenPressUp();
            OnDragEnd();

            // Immediate unregistration: a no-op when the hand has no checker, and it runs
            // synchronously through MoveNext if the component is inactive.
            UnregisterRightHandMakeFistGestureCommand(true);
            UnregisterLeftHandMakeFistGestureCommand(true);

            // The stop event is raised last, after callbacks and state reset, with the hand passed
            // in rather than currentDraggingHand.
            isDepthMode = true;
            EventBus.TriggerEvent(new UiStopDragEvent(targetTransform.gameObject, inHand));
        }

        /// <summary>
        /// Releases with an empty InputInfo. OnButtonPressUp never reads that argument, so the
        /// release goes through the same guards and hold timing as a hovered release.
        /// </summary>
        public void OnButtonPressUpNoMatterHovering(Hand hand)
        {
            Debug.Log($"[ObjUserSphereDragHelper][OnButtonPressUpNoMatterHovering][Enter]");

            OnButtonPressUp(hand, new InputInfo());

            Debug.Log($"[ObjUserSphereDragHelper][OnButtonPressUpNoMatterHovering][Leave]");
        }

        public void OnEverySingleHandHoverEnter(Hand inHand, InputInfo inInfo)
        {
        }

        public void OnEverySingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
        }
        public void OnEverySingleHandHoverExit(Hand inHand, InputInfo inInfo)
        {
        }

        /// <summary>
        /// Fires endDraggingNotInPressDownWithHandCbs with the hand inferred from dragObj's name.
        /// It neither clears state nor nulls dragObj, which is why callers run it before OnDragEnd.
        /// </summary>
        public void OnDragEndOnlyWhenPressUp()
        {
            if (dragObj != null)
            {
                // The hand comes from a case-insensitive match on the object name, defaulting to
                // right. For example, "LeftHandRay" gives LEFT, and a name containing both words
                // gives RIGHT because "right" is tested first.
                Hand tempEndDraggingHand = Hand.RIGHT;
                if (dragObj.gameObject.name.ToLower().Contains("right"))
                {
                    tempEndDraggingHand = Hand.RIGHT;
                }
                else if (dragObj.gameObject.name.ToLower().Contains("left"))
                {
                    tempEndDraggingHand = Hand.LEFT;
                }
                if (null != endDraggingNotInPressDownWithHandCbs)
                {
                    for (int i = 0; i < endDraggingNotInPressDownWithHandCbs.Count; ++i)
                    {
                        if (null != endDraggingNotInPressDownWithHandCbs[i])
                        {
                            endDraggingNotInPressDownWithHandCbs[i](tempEndDraggingHand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the drag if a drag object exists: nulls dragObj, raises the touch-pad unregister
        /// event, sets isDragging false, then fires the plain and hand end callbacks. With dragObj
        /// null it does nothing, so repeated calls are harmless.
        /// </summary>
        public void OnDragEnd()
        {
            if (dragObj != null)
            {
                Hand tempEndDraggingHand = Hand.RIGHT;
                if (dragObj.gameObject.name.ToLower().Contains("right"))
                {
                    tempEndDraggingHand = Hand.RIGHT;
                }
                else if (dragObj.gameObject.name.ToLower().Contains("left"))
                {
                    tempEndDraggingHand = Hand.LEFT;
                }

                // dragObj is nulled before the callbacks run, so a callback that starts a new drag
                // is not undone by this one.
                dragObj = null;
                Debug.Log($"[ObjUserSphereDragHelper][OnDragEnd] UnregisterTouchPad hand: {currentDraggingHand}");
                EventBus.TriggerEvent(new MenuUiUnRegisterTouchPadCmdEvent(gameObject.GetInstanceID()));
                // Cleared before the callbacks so subscribers reading IsDragging see the drag as
                // finished.
                isDragging = false;
                if (null != endDraggingCbs)
                {
                    for (int i = 0; i < endDraggingCbs.Count; ++i)
                    {
                        if (null != endDraggingCbs[i])
                        {
                            endDraggingCbs[i]();
                        }
                    }
                }
                if (null != endDraggingWithHandCbs)
                {
                    for (int i = 0; i < endDraggingWithHandCbs.Count; ++i)
                    {
                        if (null != endDraggingWithHandCbs[i])
                        {
                            endDraggingWithHandCbs[i](tempEndDraggingHand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disabling mid-drag raises the stop event with the current hand and ends the drag without
        /// unregistering touch-pad commands; OnDestroy and the next release handle those. The fist
        /// unregister falls back to MoveNext if the component is no longer active and enabled.
        /// </summary>
        private void OnDisable()
        {
            if (isDragging)
            {
                EventBus.TriggerEvent(new UiStopDragEvent(targetTransform.gameObject, currentDraggingHand));
            }
            OnDragEndOnlyWhenPressUp();
            OnDragEnd();
            UnregisterRightHandMakeFistGestureCommand(true);
            UnregisterLeftHandMakeFistGestureCommand(true);
        }

        /// <summary>
        /// Unregisters any touch-pad commands still registered, then destroys every command for
        /// both hands. The Destroy methods skip null fields, so running all six is harmless.
        /// </summary>
        private void OnDestroy()
        {
            if (isDepthAndRotateCommandForRightHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForRightHand, Command.TriggerHand.RightOnly);

                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);

                VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(switchDepthOrRotateCmdForRightHand, Command.TriggerHand.RightOnly);

                isDepthAndRotateCommandForRightHandRegistered = false;
                SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isDepthAndRotateCommandForRightHandRegistered);
                SetTeleportEnableOnPac(!isDepthAndRotateCommandForRightHandRegistered);
            }
            if (isDepthAndRotateCommandForLeftHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForLeftHand, Command.TriggerHand.LeftOnly);

                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);

                VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(switchDepthOrRotateCmdForLeftHand, Command.TriggerHand.LeftOnly);

                isDepthAndRotateCommandForLeftHandRegistered = false;
                SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isDepthAndRotateCommandForLeftHandRegistered);
                SetTeleportEnableOnPac(!isDepthAndRotateCommandForLeftHandRegistered);
            }

            // Runs outside the registered checks so commands created but never registered are also
            // detached from their handlers.
            DestroyOperateDepthOrRotateXCommands(Hand.RIGHT);
            DestroyOperateDepthOrRotateXCommands(Hand.LEFT);
            DestroyOperateRotateYCommands(Hand.RIGHT);
            DestroyOperateRotateYCommands(Hand.LEFT);
            DestroySwitchDepthOrRotateCommands(Hand.RIGHT);
            DestroySwitchDepthOrRotateCommands(Hand.LEFT);
        }

        /// <summary>
        /// On release, clamps the panel's height into a band between the estimated eye height and a
        /// bottom height below it. If clamping applies, the panel is repositioned horizontally
        /// menuDistance from the head along its current bearing. Then it turns the panel toward the
        /// head.
        /// </summary>
        private void PollUpKeyboard()
        {
            var head = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            float tempHmdHeight = float.NaN;
            if (guessIsStandPose)
            {
                tempHmdHeight = VRSystem.instance.CameraRigRoot.transform.position.y + VRMeetingAvatarManager.instance.StandPoseHmdHeight;
            }
            else
            {
                tempHmdHeight = VRSystem.instance.CameraRigRoot.transform.position.y + VRMeetingAvatarManager.instance.SitPoseHmdHeight;
            }
            // The band depth is 2.5/9 of the standing HMD height. Example: standing height 1.8 and
            // rig at y = 0 give eye height 1.8 and bottom 1.8 − 0.5 = 1.3, so a panel at y = 1.0
            // moves up to 1.3 and one at 2.0 moves down to 1.8.
            float tempBottomHeight = tempHmdHeight - (2.5f * (VRMeetingAvatarManager.instance.StandPoseHmdHeight / 9f));
            // Only the horizontal direction from head to panel is kept. If the panel is directly
            // above or below the head this vector is zero, normalizing it gives zero, and the
            // panel lands at the head's x and z.
            var relativePos = new Vector3(targetTransform.position.x - head.x, 0, targetTransform.position.z - head.z);
            if (targetTransform.position.y < tempBottomHeight)
            {
                targetTransform.position = new Vector3(head.x, tempBottomHeight, head.z) + (relativePos.normalized * menuDistance);
            }
            else if (targetTransform.position.y > tempHmdHeight)
            {
                targetTransform.position = new Vector3(head.x, tempHmdHeight, head.z) + (relativePos.normalized * menuDistance);
            }
            // Also runs when the height was already inside the band, so every release refreshes
            // the facing and the drag offset.
            SetKeyboardLookAt();
        }

        /// <summary>
        /// Clamps the requested distance to minMenuDistance and rebuilds the sphere radius from it.
        /// It switches keyboard orientation with a gap between the thresholds: vertical switches to
        /// horizontal at 0.7 m or more, horizontal switches to vertical at 0.5 m or less, and
        /// between 0.5 and 0.7 the current layout is kept.
        /// </summary>
        private void SetMenuDistance(float arg)
        {
            menuDistance = arg;
            if (menuDistance < minMenuDistance)
            {
                menuDistance = minMenuDistance;
            }

            // The radius is the hypotenuse of the distance and the grab offset. Example:
            // menuDistance 1.0 and hitOffsetLen 0.2 give sqrt(1.04) ≈ 1.02, plus
            // moveTowardDistanceWhenStartDragging.
            hitPointDistance = Mathf.Sqrt(menuDistance * menuDistance + hitOffsetLen * hitOffsetLen);
            hitPointDistance += moveTowardDistanceWhenStartDragging;
            // With the default minMenuDistance of 0.5, clamping to the minimum still meets the ≤
            // 0.5 test and switches to vertical.
            if (ManagerComponent<MultiLanguageKeyboardManager>.Instance.IsCurrentKeyboardVertical)
            {
                if (menuDistance >= 0.7f)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.IsCurrentKeyboardVertical = false;
                }
            }
            else
            {
                if (menuDistance <= 0.5f)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.IsCurrentKeyboardVertical = true;
                }
            }
        }

        /// <summary>
        /// A vertical keyboard looks at a point level with itself under the head, so it turns only
        /// about the vertical axis. A horizontal keyboard looks at the head transform itself. The
        /// drag offset is then rebuilt because turning the panel moves it relative to the last hit
        /// point.
        /// </summary>
        private void SetKeyboardLookAt()
        {
            if (ManagerComponent<MultiLanguageKeyboardManager>.Instance.IsCurrentKeyboardVertical)
            {
                // Head x and z with the panel's own y, so the look-at direction stays horizontal.
                var tempPfb = new Vector3(VRSystem.instance.HmdManager.CameraHeadObj.transform.position.x, targetTransform.position.y, VRSystem.instance.HmdManager.CameraHeadObj.transform.position.z);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLookAt(tempPfb);
            }
            else
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLookAt(VRSystem.instance.HmdManager.CameraHeadObj.transform);
            }
            // Keeps the grabbed point under the ray on the next frame after the panel's pose
            // changes.
            dragPositionOffset = draggingHitPoint - targetTransform.position;
            hitOffsetLen = dragPositionOffset.magnitude;
        }

        /// <summary>
        /// Runs after normal updates each frame. It forwards trigger releases that happen while the
        /// ray is off the panel, moves the panel to follow the drag ray, and force-ends the drag if
        /// dragObj has gone (for example when the controller disappears) while isDragging is still
        /// true.
        /// </summary>
        private void LateUpdate()
        {
            if (false == allowDrag)
            {
                return;
            }
            if (dragObj != null)
            {
                if (isDragging)
                {
                    // A trigger release that never reached OnButtonPressUp through hovering is
                    // forwarded here with an empty InputInfo, using the same one-second hold rule.
                    if ((Hand.RIGHT == currentDraggingHand && VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT)) ||
                        (Hand.LEFT == currentDraggingHand && VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT)))
                    {
                        Debug.LogError($"[ObjUserSphereDragHelper] User press up when the controller not point on the dragger, currentDraggingHand : {currentDraggingHand}");
                        OnButtonPressUp(currentDraggingHand, new InputInfo());
                    }
                }

                // Checked again because the forwarded release may have ended the drag and nulled
                // dragObj.
                if (null != dragObj)
                {
                    Vector3 tempHitPoint;
                    // If the ray misses the sphere this frame, the panel stays where it is and
                    // isDragging keeps its value.
                    if (GetRayTargetPos(dragObj.transform, hitPointDistance, out tempHitPoint))
                    {
                        draggingHitPoint = tempHitPoint;
                        // Subtracting the stored offset moves the panel so the grabbed point sits
                        // on the ray, not its origin.
                        var newPosition = tempHitPoint - dragPositionOffset;
                        if (null != startDraggingCbs)
                        {
                            for (int i = 0; i < startDraggingCbs.Count; ++i)
                            {
                                if (null != startDraggingCbs[i])
                                {
                                    startDraggingCbs[i]();
                                }
                            }
                        }
                        // The first successful hit turns a pressed state into a real drag; only
                        // after this can a press on the same hand release it.
                        isDragged = true;
                        if (!isDragging)
                        {
                            isDragging = true;
                        }
                        targetTransform.position = newPosition;
                        SetKeyboardLookAt();
                    }
                }
            }
            else if (isDragging)
            {
                isDragging = false;

                UnregisterRightHandMakeFistGestureCommand(true);
                UnregisterLeftHandMakeFistGestureCommand(true);

                Debug.LogError($"[ObjUserSphereDragHelper][Update] Controller disappeared during dragging, force end drag, cur dragging hand : {currentDraggingHand}");
                EventBus.TriggerEvent(new UiStopDragEvent(targetTransform.gameObject, currentDraggingHand));
                EventBus.TriggerEvent(new MenuUiUnRegisterTouchPadCmdEvent(gameObject.GetInstanceID()));
                if (null != endDraggingCbs)
                {
                    for (int i = 0; i < endDraggingCbs.Count; ++i)
                    {
                        if (null != endDraggingCbs[i])
                        {
                            endDraggingCbs[i]();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the hit position minus the offset rotated by this component's rotation, which
        /// turns a local offset into a world position.
        /// </summary>
        private Vector3 CalculateNewPosition(Vector3 hitPos, Vector3 offset)
        {
            Vector3 newPosition = hitPos - (transform.rotation * offset);
            return newPosition;
        }

        /// <summary>
        /// Intersects the ray from inDraggerTrans along its forward vector with MenuUtil's sphere
        /// test, given the head position and distance. The test's result is read as a hit count.
        /// With two or more, the larger distance is used; with one, d1 is used; otherwise it
        /// returns false with targetPos set to zero.
        /// </summary>
        private bool GetRayTargetPos(Transform inDraggerTrans, float distance, out Vector3 targetPos)
        {
            Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;

            targetPos = Vector3.zero;

            if (null != inDraggerTrans)
            {
                var controllerTrans = inDraggerTrans;
                Vector3 ctlPos = controllerTrans.position;
                Vector3 ctlForward = controllerTrans.forward;

                float d1;
                float d2;
                var alert = MenuUtil.GetRaySphereCollision(headPos, distance, ctlPos, ctlForward, out d1, out d2);
                // Taking the farther of two intersections puts the point on the far side of the
                // sphere along the ray.
                if (alert >= 2)
                {
                    float d = d1 > d2 ? d1 : d2;
                    targetPos = ctlPos + (ctlForward * d);
                    return true;
                }
                else if (alert >= 1)
                {
                    targetPos = ctlPos + (ctlForward * d1);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports whether a position lies close to straight above or below the head. As a side
        /// effect it stores the head-to-position vector in relativeHeadPos.
        /// </summary>
        private bool IsNearNorthSouthPole(Vector3 pos)
        {
            Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            relativeHeadPos = pos - headPos;
            float d = Vector3.Dot(relativeHeadPos.normalized, Vector3.up);

            // A dot product above 0.85 with world up is about 31.8 degrees from vertical, so
            // positions within that cone above or below the head count as near a pole.
            if (d > 0.85f || d < -0.85f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The Add methods remove an existing copy first, so a delegate is never listed twice and
        /// re-adding moves it to the end of the call order.
        /// </summary>
        public void AddStartDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (startDraggingCbs.Contains(inCb))
                startDraggingCbs.Remove(inCb);

            startDraggingCbs.Add(inCb);
        }

        public void AddStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startDraggingWithHandCbs.Contains(inCb))
                startDraggingWithHandCbs.Remove(inCb);

            startDraggingWithHandCbs.Add(inCb);
        }

        public void AddEndDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (endDraggingCbs.Contains(inCb))
                endDraggingCbs.Remove(inCb);

            endDraggingCbs.Add(inCb);
        }

        public void AddEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
                endDraggingWithHandCbs.Remove(inCb);

            endDraggingWithHandCbs.Add(inCb);
        }

        public void AddEndDraggingNotInPressDownWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingNotInPressDownWithHandCbs.Contains(inCb))
                endDraggingNotInPressDownWithHandCbs.Remove(inCb);

            endDraggingNotInPressDownWithHandCbs.Add(inCb);
        }

        /// <summary>
        /// The Remove methods remove one occurrence; removing a delegate that is absent does
        /// nothing.
        /// </summary>
        public void RemoveStartDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (startDraggingCbs.Contains(inCb))
                startDraggingCbs.Remove(inCb);
        }

        public void RemoveStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startDraggingWithHandCbs.Contains(inCb))
                startDraggingWithHandCbs.Remove(inCb);
        }

        public void RemoveEndDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (endDraggingCbs.Contains(inCb))
                endDraggingCbs.Remove(inCb);
        }

        public void RemoveEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
                endDraggingWithHandCbs.Remove(inCb);
        }

        public void RemoveEndDraggingNotInPressDownWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingNotInPressDownWithHandCbs.Contains(inCb))
                endDraggingNotInPressDownWithHandCbs.Remove(inCb);
        }

        /// <summary>
        /// Creates the right or left up/down commands only if they do not exist, and wires their
        /// press callbacks to that hand's distance-or-tilt handlers. Registration with the hot-key
        /// manager is left to the caller.
        /// </summary>
        private void CreateDepthOrRotateXOperationCommand(Hand inHand)
        {
            Debug.Log($"[ObjUserSphereDragHelper][CreateDepthOrRotateXOperationCommand][Enter] inHand : {inHand}");
            if (Hand.RIGHT == inHand)
            {
                if (null == incDepthOrRotateXCWCmdForRightHand)
                {
                    incDepthOrRotateXCWCmdForRightHand = new ObjDragIncreaseDepthCommand();
                    incDepthOrRotateXCWCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    incDepthOrRotateXCWCmdForRightHand.PressCallback += IncreaseDepthOrRotateXCWForRightHand;
                }
                if (null == decDepthOrRotateXCCWCmdForRightHand)
                {
                    decDepthOrRotateXCCWCmdForRightHand = new ObjDragDecreaseDepthCommand();
                    decDepthOrRotateXCCWCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    decDepthOrRotateXCCWCmdForRightHand.PressCallback += DecreaseDepthOrRotateXCCWForRightHand;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (null == incDepthOrRotateXCWCmdForLeftHand)
                {
                    incDepthOrRotateXCWCmdForLeftHand = new ObjDragIncreaseDepthCommand();
                    incDepthOrRotateXCWCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    incDepthOrRotateXCWCmdForLeftHand.PressCallback += IncreaseDepthOrRotateXCWForLeftHand;
                }
                if (null == decDepthOrRotateXCCWCmdForLeftHand)
                {
                    decDepthOrRotateXCCWCmdForLeftHand = new ObjDragDecreaseDepthCommand();
                    decDepthOrRotateXCCWCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    decDepthOrRotateXCCWCmdForLeftHand.PressCallback += DecreaseDepthOrRotateXCCWForLeftHand;
                }
            }
            else
            {
                Debug.LogError($"[ObjUserSphereDragHelper][CreateDepthOrRotateXOperationCommand] Unknown hand : {inHand}");
            }
            Debug.Log($"[ObjUserSphereDragHelper][CreateDepthOrRotateXOperationCommand][Leave]");
        }

        /// <summary>
        /// Creates the right or left, clockwise or counter-clockwise Y-rotation commands if they
        /// are missing and hooks them to the per-hand callbacks, which turn the panel about world
        /// up.
        /// </summary>
        private void CreateRotateYOperationCommand(Hand inHand)
        {
            Debug.Log($"[ObjUserSphereDragHelper][CreateRotateYOperationCommand][Enter] inHand : {inHand}");
            if (Hand.RIGHT == inHand)
            {
                if (null == rotateLocalYClockwiseCmdForRightHand)
                {
                    rotateLocalYClockwiseCmdForRightHand = new ObjDragRotateLocalYClockwiseCommand();
                    rotateLocalYClockwiseCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    rotateLocalYClockwiseCmdForRightHand.PressCallback += RotateLocalYClockwiseForRightHandCb;
                }
                if (null == rotateLocalYCounterClockwiseCmdForRightHand)
                {
                    rotateLocalYCounterClockwiseCmdForRightHand = new ObjDragRotateLocalYCounterClockwiseCommand();
                    rotateLocalYCounterClockwiseCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    rotateLocalYCounterClockwiseCmdForRightHand.PressCallback += RotateLocalYCounterClockwiseForRightHandCb;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (null == rotateLocalYClockwiseCmdForLeftHand)
                {
                    rotateLocalYClockwiseCmdForLeftHand = new ObjDragRotateLocalYClockwiseCommand();
                    rotateLocalYClockwiseCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    rotateLocalYClockwiseCmdForLeftHand.PressCallback += RotateLocalYClockwiseForLeftHandCb;
                }
                if (null == rotateLocalYCounterClockwiseCmdForLeftHand)
                {
                    rotateLocalYCounterClockwiseCmdForLeftHand = new ObjDragRotateLocalYCounterClockwiseCommand();
                    rotateLocalYCounterClockwiseCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    rotateLocalYCounterClockwiseCmdForLeftHand.PressCallback += RotateLocalYCounterClockwiseForLeftHandCb;
                }
            }
            else
            {
                Debug.LogError($"[ObjUserSphereDragHelper][CreateRotateYOperationCommand] Unknown hand : {inHand}");
            }
            Debug.Log($"[ObjUserSphereDragHelper][CreateRotateYOperationCommand][Leave]");
        }

        /// <summary>
        /// The mode-switch command fires on press-up, unlike the touch-pad commands, which use
        /// PressCallback. Its handlers only ever set distance mode.
        /// </summary>
        private void CreateSwitchDepthOrRotateCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (null == switchDepthOrRotateCmdForRightHand)
                {
                    switchDepthOrRotateCmdForRightHand = new ObjDragSwitchDepthOrRotateModeCommand();
                    switchDepthOrRotateCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    switchDepthOrRotateCmdForRightHand.PressUpCallback += SwitchDepthOrRotateCommandForRightHand;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (null == switchDepthOrRotateCmdForLeftHand)
                {
                    switchDepthOrRotateCmdForLeftHand = new ObjDragSwitchDepthOrRotateModeCommand();
                    switchDepthOrRotateCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    switchDepthOrRotateCmdForLeftHand.PressUpCallback += SwitchDepthOrRotateCommandForLeftHand;
                }
            }
            else
            {
                Debug.LogError($"[ObjUserSphereDragHelper][CreateSwitchDepthOrRotateCommand] Unknown hand : {inHand}");
            }
        }

        /// <summary>
        /// Up on the right touch pad adds one depth step, and in distance mode this applies only
        /// while isDragging is true. In tilt mode the panel turns by +rotationStep about an axis
        /// built from this component's right vector, pivoting at this component's position.
        /// </summary>
        private void IncreaseDepthOrRotateXCWForRightHand()
        {
            if (isDepthMode)
            {
                if (isDragging)
                {
                    SetMenuDistance(menuDistance + depthChangeStep);
                }
            }
            else
            {
                // This component's right vector in its own local space, then mapped through
                // targetTransform to world space as the tilt axis.
                Vector3 localRight = transform.worldToLocalMatrix.MultiplyVector(transform.right);
                Vector3 axis = targetTransform.TransformVector(localRight);
                targetTransform.RotateAround(transform.position, axis, rotationStep);
                // The tilt moves the panel relative to the last hit point, so the offset is
                // rebuilt to keep the grabbed point under the ray.
                dragPositionOffset = draggingHitPoint - targetTransform.position;
            }
        }

        /// <summary>
        /// Left-hand version of the up step. Unlike the right hand, the distance branch runs
        /// whether or not isDragging is true.
        /// </summary>
        private void IncreaseDepthOrRotateXCWForLeftHand()
        {
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance + depthChangeStep);
            }
            else
            {
                Vector3 localRight = transform.worldToLocalMatrix.MultiplyVector(transform.right);
                Vector3 axis = targetTransform.TransformVector(localRight);
                targetTransform.RotateAround(transform.position, axis, rotationStep);
                dragPositionOffset = draggingHitPoint - targetTransform.position;
            }
        }

        /// <summary>
        /// Down on the touch pad takes one depth step off; SetMenuDistance keeps the result at or
        /// above minMenuDistance. In tilt mode it turns by −rotationStep.
        /// </summary>
        private void DecreaseDepthOrRotateXCCWForRightHand()
        {
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance - depthChangeStep);
            }
            else
            {
                Vector3 localRight = transform.worldToLocalMatrix.MultiplyVector(transform.right);
                Vector3 axis = targetTransform.TransformVector(localRight);
                targetTransform.RotateAround(transform.position, axis, -rotationStep);
                dragPositionOffset = draggingHitPoint - targetTransform.position;
            }
        }

        private void DecreaseDepthOrRotateXCCWForLeftHand()
        {
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance - depthChangeStep);
            }
            else
            {
                Vector3 localRight = transform.worldToLocalMatrix.MultiplyVector(transform.right);
                Vector3 axis = targetTransform.TransformVector(localRight);
                targetTransform.RotateAround(transform.position, axis, -rotationStep);
                dragPositionOffset = draggingHitPoint - targetTransform.position;
            }
        }

        /// <summary>
        /// The touch-pad callback turns about world up at speed 1, meaning one rotationStep per
        /// press.
        /// </summary>
        private void RotateLocalYClockwiseForRightHandCb()
        {
            RotateGolbalYClockwiseForRightHand(1f);
        }

        /// <summary>
        /// Used by the fist gesture with a variable speed. The axis is world up expressed in the
        /// panel's local space, and the pivot is the panel position plus the local start point.
        /// With isRotateInLocal set, it turns about world up through the panel's own position.
        /// </summary>
        private void RotateLocalYClockwiseForRightHand(float inSpeedMag)
        {
            Vector3 axis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 pivotPoint = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal)
            {
                axis = Vector3.up;
                pivotPoint = targetTransform.position;
            }
            targetTransform.RotateAround(pivotPoint, axis, -rotationStep * inSpeedMag);
        }

        /// <summary>
        /// Turns by −rotationStep × speed about world up, pivoting at the panel position plus the
        /// local start point.
        /// </summary>
        private void RotateGolbalYClockwiseForRightHand(float inSpeedMag)
        {
            Vector3 axis = Vector3.up;
            Vector3 pivotPoint = targetTransform.position + localDragStartPointOnTarget;
            targetTransform.RotateAround(pivotPoint, axis, -rotationStep * inSpeedMag);
        }

        private void RotateLocalYClockwiseForLeftHandCb()
        {
            RotateGlobalYClockwiseForLeftHand(1f);
        }

        private void RotateLocalYClockwiseForLeftHand(float inSpeedMag)
        {
            Vector3 axis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 pivotPoint = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal)
            {
                axis = Vector3.up;
                pivotPoint = targetTransform.position;
            }
            targetTransform.RotateAround(pivotPoint, axis, -rotationStep * inSpeedMag);
        }

        private void RotateGlobalYClockwiseForLeftHand(float inSpeedMag)
        {
            Vector3 axis = Vector3.up;
            Vector3 pivotPoint = targetTransform.position + localDragStartPointOnTarget;
            targetTransform.RotateAround(pivotPoint, axis, -rotationStep * inSpeedMag);
        }

        /// <summary>
        /// Counter-clockwise uses the positive angle, the mirror of the clockwise callbacks.
        /// </summary>
        private void RotateLocalYCounterClockwiseForRightHandCb()
        {
            RotateGlobalYCounterClockwiseForRightHand(1f);
        }

        private void RotateLocalYCounterClockwiseForRightHand(float inSpeedMag)
        {
            Vector3 axis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 pivotPoint = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal)
            {
                axis = Vector3.up;
                pivotPoint = targetTransform.position;
            }
            targetTransform.RotateAround(pivotPoint, axis, rotationStep * inSpeedMag);
        }

        private void RotateGlobalYCounterClockwiseForRightHand(float inSpeedMag)
        {
            Vector3 axis = Vector3.up;
            Vector3 pivotPoint = targetTransform.position + localDragStartPointOnTarget;
            targetTransform.RotateAround(pivotPoint, axis, rotationStep * inSpeedMag);
        }

        private void RotateLocalYCounterClockwiseForLeftHandCb()
        {
            RotateGlobalYCounterClockwiseForLeftHand(1f);
        }

        private void RotateLocalYCounterClockwiseForLeftHand(float inSpeedMag)
        {
            Vector3 axis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 pivotPoint = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal)
            {
                axis = Vector3.up;
                pivotPoint = targetTransform.position;
            }
            targetTransform.RotateAround(pivotPoint, axis, rotationStep * inSpeedMag);
        }

        private void RotateGlobalYCounterClockwiseForLeftHand(float inSpeedMag)
        {
            Vector3 axis = Vector3.up;
            Vector3 pivotPoint = targetTransform.position + localDragStartPointOnTarget;
            targetTransform.RotateAround(pivotPoint, axis, rotationStep * inSpeedMag);
        }

        /// <summary>
        /// Sets distance mode rather than toggling; tilt mode is entered nowhere in the shown code.
        /// </summary>
        private void SwitchDepthOrRotateCommandForRightHand()
        {
            isDepthMode = true;
            Debug.Log($"[ObjUserSphereDragHelper][SwitchDepthOrRotateCommandForRightHand] isDepthMode : {isDepthMode}");
        }

        private void SwitchDepthOrRotateCommandForLeftHand()
        {
            isDepthMode = true;
            Debug.Log($"[ObjUserSphereDragHelper][SwitchDepthOrRotateCommandForLeftHand] isDepthMode : {isDepthMode}");
        }

        /// <summary>
        /// Detaches the up/down handlers and nulls the command fields for one hand, and clears that
        /// hand's registered flag. It does not unregister the commands from the hot-key manager, so
        /// callers do that first.
        /// </summary>
        private void DestroyOperateDepthOrRotateXCommands(Hand inHand)
        {
            Debug.Log($"[ObjUserSphereDragHelper][DestroyOperateDepthOrRotateXCommands][Enter] inHand : {inHand}");
            if (Hand.RIGHT == inHand)
            {
                if (null != incDepthOrRotateXCWCmdForRightHand)
                {
                    incDepthOrRotateXCWCmdForRightHand.PressCallback -= IncreaseDepthOrRotateXCWForRightHand;
                    incDepthOrRotateXCWCmdForRightHand = null;
                }
                if (null != decDepthOrRotateXCCWCmdForRightHand)
                {
                    decDepthOrRotateXCCWCmdForRightHand.PressCallback -= DecreaseDepthOrRotateXCCWForRightHand;
                    decDepthOrRotateXCCWCmdForRightHand = null;
                }
                isDepthAndRotateCommandForRightHandRegistered = false;
            }
            else if (Hand.LEFT == inHand)
            {
                if (null != incDepthOrRotateXCWCmdForLeftHand)
                {
                    incDepthOrRotateXCWCmdForLeftHand.PressCallback -= IncreaseDepthOrRotateXCWForLeftHand;
                    incDepthOrRotateXCWCmdForLeftHand = null;
                }
                if (null != decDepthOrRotateXCCWCmdForLeftHand)
                {
                    decDepthOrRotateXCCWCmdForLeftHand.PressCallback -= DecreaseDepthOrRotateXCCWForLeftHand;
                    decDepthOrRotateXCCWCmdForLeftHand = null;
                }
                isDepthAndRotateCommandForLeftHandRegistered = false;
            }
            else
            {
                Debug.LogError($"[ObjUserSphereDragHelper][DestroyOperateDepthOrRotateXCommands] Unknown hand : {inHand}");
            }
            Debug.Log($"[ObjUserSphereDragHelper][DestroyOperateDepthOrRotateXCommands][Leave]");
        }

        /// <summary>
        /// Detaches the Y-rotation handlers for one hand and clears its registered flag. It is safe
        /// to call when the commands were never created.
        /// </summary>
        private void DestroyOperateRotateYCommands(Hand inHand)
        {
            Debug.Log($"[ObjUserSphereDragHelper][DestroyOperateRotateYCommands][Enter] inHand : {inHand}");
            if (Hand.RIGHT == inHand)
            {
                if (null != rotateLocalYClockwiseCmdForRightHand)
                {
                    rotateLocalYClockwiseCmdForRightHand.PressCallback -= RotateLocalYClockwiseForRightHandCb;
                    rotateLocalYClockwiseCmdForRightHand = null;
                }
                if (null != rotateLocalYCounterClockwiseCmdForRightHand)
                {
                    rotateLocalYCounterClockwiseCmdForRightHand.PressCallback -= RotateLocalYCounterClockwiseForRightHandCb;
                    rotateLocalYCounterClockwiseCmdForRightHand = null;
                }
                isDepthAndRotateCommandForRightHandRegistered = false;
            }
            else if (Hand.LEFT == inHand)
            {
                if (null != rotateLocalYClockwiseCmdForLeftHand)
                {
                    rotateLocalYClockwiseCmdForLeftHand.PressCallback -= RotateLocalYClockwiseForLeftHandCb;
                    rotateLocalYClockwiseCmdForLeftHand = null;
                }
                if (null != rotateLocalYCounterClockwiseCmdForLeftHand)
                {
                    rotateLocalYCounterClockwiseCmdForLeftHand.PressCallback -= RotateLocalYCounterClockwiseForLeftHandCb;
                    rotateLocalYCounterClockwiseCmdForLeftHand = null;
                }
                isDepthAndRotateCommandForLeftHandRegistered = false;
            }
            else
            {
                Debug.LogError($"[ObjUserSphereDragHelper][DestroyOperateRotateYCommands] Unknown hand : {inHand}");
            }
            Debug.Log($"[ObjUserSphereDragHelper][DestroyOperateRotateYCommands][Leave]");
        }

        /// <summary>
        /// Detaches the mode-switch handler for one hand. Unlike the other Destroy methods, it
        /// leaves the registered flag alone.
        /// </summary>
        private void DestroySwitchDepthOrRotateCommands(Hand inHand)
        {
            Debug.Log($"[ObjUserSphereDragHelper][DestroySwitchDepthOrRotateCommands][Enter] inHand : {inHand}");
            if (Hand.RIGHT == inHand)
            {
                if (null != switchDepthOrRotateCmdForRightHand)
                {
                    switchDepthOrRotateCmdForRightHand.PressUpCallback -= SwitchDepthOrRotateCommandForRightHand;
                    switchDepthOrRotateCmdForRightHand = null;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (null != switchDepthOrRotateCmdForLeftHand)
                {
                    switchDepthOrRotateCmdForLeftHand.PressUpCallback -= SwitchDepthOrRotateCommandForLeftHand;
                    switchDepthOrRotateCmdForLeftHand = null;
                }
            }
            else
            {
                Debug.LogError($"[ObjUserSphereDragHelper][DestroySwitchDepthOrRotateCommands] Unknown hand : {inHand}");
            }
            Debug.Log($"[ObjUserSphereDragHelper][DestroySwitchDepthOrRotateCommands][Leave]");
        }

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC. Using UtcNow keeps local clock zone changes
        /// out of the hold timing.
        /// </summary>
        private long GetTimeStampInMiliSec()
        {
            return (long)((DateTime.UtcNow - timeOf1970).TotalMilliseconds);
        }

        private void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled)
        {
        }

        private void SetTeleportEnableOnPac(bool inEnable)
        {
        }

        /// <summary>
        /// Registers one fist checker for the right hand, with start, update and end callbacks,
        /// unless one is already registered.
        /// </summary>
        private void RegisterRightHandMakeFistGestureCommand()
        {
            if (isHandTrackingCmdForRightHandRegistered)
            {
                return;
            }
            Debug.Log($"[ObjUserSphereDragHelper][RegisterRightHandMakeFistGestureCommand]");

            rightHandGestureCmd = new PDSUiZoomHandGestureCommand();
            rightHandGestureCmd.AddCbOnGestureDetectStart(OnUserRightHandMakeFist);
            rightHandGestureCmd.AddCbOnGestureDetectUpdate(OnUserRightHandMakeFistUpdate);
            rightHandGestureCmd.AddCbOnGestureDetectEnd(OnUserRightHandReleaseFist);
            pdsUiContentGestureCheckerForRightHand = new GestureChecker(CommonComponent.HandTracking.GestureType.Fist, GestureChecker.HandMode.Right, GestureChecker.HandOrientation.Any, rightHandGestureCmd);
            VRMeetingHandTrackingManager.instance.RegisterGestureChecker(pdsUiContentGestureCheckerForRightHand);
            isHandTrackingCmdForRightHandRegistered = true;
            Debug.Log($"[ObjUserSphereDragHelper][RegisterRightHandMakeFistGestureCommand] isHandTrackingRotateCmdForRightHandRegistered : {isHandTrackingCmdForRightHandRegistered}");
        }

        private void RegisterLeftHandMakeFistGestureCommand()
        {
            if (isHandTrackingCmdForLeftHandRegistered)
            {
                return;
            }
            Debug.Log($"[ObjUserSphereDragHelper][RegisterLeftHandMakeFistGestureCommand]");

            leftHandGestureCmd = new PDSUiZoomHandGestureCommand();
            leftHandGestureCmd.AddCbOnGestureDetectStart(OnUserLeftHandMakeFist);
            leftHandGestureCmd.AddCbOnGestureDetectUpdate(OnUserLeftHandMakeFistUpdate);
            leftHandGestureCmd.AddCbOnGestureDetectEnd(OnUserLeftHandReleaseFist);
            pdsUiContentGestureCheckerForLeftHand = new GestureChecker(CommonComponent.HandTracking.GestureType.Fist, GestureChecker.HandMode.Left, GestureChecker.HandOrientation.Any, leftHandGestureCmd);
            VRMeetingHandTrackingManager.instance.RegisterGestureChecker(pdsUiContentGestureCheckerForLeftHand);
            isHandTrackingCmdForLeftHandRegistered = true;
            Debug.Log($"[ObjUserSphereDragHelper][RegisterLeftHandMakeFistGestureCommand] isHandTrackingRotateCmdForLeftHandRegistered : {isHandTrackingCmdForLeftHandRegistered}");
        }

        /// <summary>
        /// Does nothing when no checker is registered. An immediate request on an inactive
        /// component steps the coroutine once with MoveNext, because a coroutine cannot be started
        /// there; with zero delay that single step completes the unregistration. Otherwise a
        /// coroutine runs with zero delay or 0.5 seconds.
        /// </summary>
        private void UnregisterRightHandMakeFistGestureCommand(bool inImmediate)
        {
            if (false == isHandTrackingCmdForRightHandRegistered)
            {
                return;
            }
            if (inImmediate && !isActiveAndEnabled)
            {
                DelayUnregRightHandMakeFistCmd(0f).MoveNext();
            }
            else if (inImmediate)
            {
                StartCoroutine(DelayUnregRightHandMakeFistCmd(0f));
            }
            else
            {
                StartCoroutine(DelayUnregRightHandMakeFistCmd(0.5f));
            }
        }

        /// <summary>
        /// The checker is captured at the start so that, after the wait, only that same checker is
        /// removed; a checker registered in the meantime survives.
        /// </summary>
        private IEnumerator DelayUnregRightHandMakeFistCmd(float inDelay)
        {
            GestureChecker tempChecker = pdsUiContentGestureCheckerForRightHand;
            float tempTimer = 0f;
            while (tempTimer < inDelay)
            {
                tempTimer += Time.unscaledDeltaTime;
                // A fist during the wait pushes the timer past the delay to end the loop early,
                // and the check below then skips unregistration. Example: with 0.5 s and a fist at
                // 0.2 s, the timer reaches 0.7, the loop exits, and the checker is kept.
                if (isRightHandMakeFist)
                {
                    tempTimer += inDelay;
                }
                yield return null;
            }

            Debug.Log($"[ObjUserSphereDragHelper][DelayUnregRightHandMakeFistCmd] isRightHandMakeFist : {isRightHandMakeFist}");
            // Unregisters and clears the callbacks only if no fist is closed and the captured
            // checker is still current; otherwise it leaves everything registered.
            if (false == isRightHandMakeFist && null != tempChecker && tempChecker == pdsUiContentGestureCheckerForRightHand)
            {
                VRMeetingHandTrackingManager.instance.UnregisterGestureChecker(pdsUiContentGestureCheckerForRightHand);
                pdsUiContentGestureCheckerForRightHand = null;
                rightHandGestureCmd.ClearAllCbs();
                rightHandGestureCmd = null;
                isHandTrackingCmdForRightHandRegistered = false;
            }
        }

        private void UnregisterLeftHandMakeFistGestureCommand(bool inImmediate)
        {
            if (false == isHandTrackingCmdForLeftHandRegistered)
            {
                return;
            }
            if (inImmediate && !isActiveAndEnabled)
            {
                DelayUnregLeftHandMakeFistCmd(0f).MoveNext();
            }
            else if (inImmediate)
            {
                StartCoroutine(DelayUnregLeftHandMakeFistCmd(0f));
            }
            else
            {
                StartCoroutine(DelayUnregLeftHandMakeFistCmd(0.5f));
            }
        }

        private IEnumerator DelayUnregLeftHandMakeFistCmd(float inDelay)
        {
            GestureChecker tempChecker = pdsUiContentGestureCheckerForLeftHand;
            float tempTimer = 0f;
            while (tempTimer < inDelay)
            {
                tempTimer += Time.unscaledDeltaTime;
                if (isLeftHandMakeFist)
                {
                    tempTimer += inDelay;
                }
                yield return null;
            }

            Debug.Log($"[ObjUserSphereDragHelper][DelayUnregLeftHandMakeFistCmd] isLeftHandMakeFist : {isLeftHandMakeFist}");
            if (false == isLeftHandMakeFist && null != tempChecker && tempChecker == pdsUiContentGestureCheckerForLeftHand)
            {
                VRMeetingHandTrackingManager.instance.UnregisterGestureChecker(pdsUiContentGestureCheckerForLeftHand);
                pdsUiContentGestureCheckerForLeftHand = null;
                leftHandGestureCmd.ClearAllCbs();
                leftHandGestureCmd = null;
                isHandTrackingCmdForLeftHandRegistered = false;
            }
        }

        /// <summary>
        /// On fist detection it records the hand-ray position as the origin for turning, blocks ray
        /// dragging, sets the pivot offset, and ends any right-hand drag through StopDragging. The
        /// immediate unregister inside StopDragging does not remove the checker, because the fist
        /// flag is already set.
        /// </summary>
        private void OnUserRightHandMakeFist()
        {
            Debug.Log("[ObjUserSphereDragHelper][OnUserRightHandMakeFist][Enter]");

            isRightHandMakeFist = true;
            rightHandMakeFistInitPos = CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;

            allowDrag = false;

            // Replaces the grab-based pivot offset for the Y rotations that follow.
            localDragStartPointOnTarget = new Vector3(0f, -0.28f, 0f);

            StopDragging(Hand.RIGHT);

            Debug.Log($"[ObjUserSphereDragHelper][OnUserRightHandMakeFist][Leave]");
        }

        /// <summary>
        /// Each gesture update projects the current hand-ray position onto the plane through the
        /// start point facing the head. It then expresses the displacement in head space and uses
        /// its sideways x component to turn the panel.
        /// </summary>
        private void OnUserRightHandMakeFistUpdate()
        {
            Vector3 tempToTargetDir = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position - rightHandMakeFistInitPos).normalized;
            Plane tempPlane = new Plane(tempToTargetDir, rightHandMakeFistInitPos);
            Vector3 tempHandPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.InverseTransformDirection(tempPlane.ClosestPointOnPlane(CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position) - rightHandMakeFistInitPos);
            // Example: a 0.04 m move to the right gives speed 5 × 0.04 = 0.2, so the panel turns
            // by 0.2 × rotationStep degrees counter-clockwise this update. Movement within ±0.001
            // m is a dead zone.
            if (tempHandPos.x > 0.001f)
            {
                RotateLocalYCounterClockwiseForRightHand(5f * Mathf.Abs(tempHandPos.x));
            }
            else if (tempHandPos.x < -0.001f)
            {
                RotateLocalYClockwiseForRightHand(5f * Mathf.Abs(tempHandPos.x));
            }
            else
            {
                Debug.Log($"[ObjUserSphereDragHelper][OnUserRightHandMakeFistUpdate] on center");
            }
        }

        /// <summary>
        /// Opening the fist clears the origin and flag, re-enables dragging, and removes the
        /// checker at once. The coroutine sees the flag already false, so unregistration is not
        /// skipped.
        /// </summary>
        private void OnUserRightHandReleaseFist()
        {
            Debug.Log("[ObjUserSphereDragHelper][OnUserRightHandReleaseFist][Enter]");

            rightHandMakeFistInitPos = Vector3.zero;

            isRightHandMakeFist = false;
            allowDrag = true;

            UnregisterRightHandMakeFistGestureCommand(true);

            Debug.Log($"[ObjUserSphereDragHelper][OnUserRightHandReleaseFist][Leave]");
        }

        /// <summary>
        /// Left-hand counterpart of OnUserRightHandMakeFist: it records the left hand-ray origin,
        /// blocks dragging, sets the pivot offset and ends any left-hand drag.
        /// </summary>
        private void OnUserLeftHandMakeFist()
        {
            Debug.Log("[ObjUserSphereDragHelper][OnUserLeftHandMakeFist][Enter]");

            isLeftHandMakeFist = true;
            leftHandMakeFistInitPos = CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;

            allowDrag = false;

            localDragStartPointOnTarget = new Vector3(0f, -0.28f, 0f);

            StopDragging(Hand.LEFT);

            Debug.Log($"[ObjUserSphereDragHelper][OnUserLeftHandMakeFist][Leave]");
        }

        /// <summary>
        /// Left-hand counterpart of the fist update: it uses the left hand-ray's sideways
        /// displacement in head space, with the same 5× speed factor and ±0.001 m dead zone.
        /// </summary>
        private void OnUserLeftHandMakeFistUpdate()
        {
            Vector3 tempToTargetDir = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position - leftHandMakeFistInitPos).normalized;
            Plane tempPlane = new Plane(tempToTargetDir, leftHandMakeFistInitPos);
            Vector3 tempHandPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.InverseTransformDirection(tempPlane.ClosestPointOnPlane(CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position) - leftHandMakeFistInitPos);
            if (tempHandPos.x > 0.001f)
            {
                RotateLocalYCounterClockwiseForLeftHand(5f * Mathf.Abs(tempHandPos.x));
            }
            else if (tempHandPos.x < -0.001f)
            {
                RotateLocalYClockwiseForLeftHand(5f * Mathf.Abs(tempHandPos.x));
            }
            else
            {
                Debug.Log($"[ObjUserSphereDragHelper][OnUserLeftHandMakeFistUpdate] on center");
            }
        }

        /// <summary>
        /// Left-hand counterpart of the fist release: it clears the origin and flag, re-enables
        /// dragging and unregisters the checker immediately.
        /// </summary>
        private void OnUserLeftHandReleaseFist()
        {
            Debug.Log("[ObjUserSphereDragHelper][OnUserLeftHandReleaseFist][Enter]");

            leftHandMakeFistInitPos = Vector3.zero;

            isLeftHandMakeFist = false;
            allowDrag = true;

            UnregisterLeftHandMakeFistGestureCommand(true);

            Debug.Log($"[ObjUserSphereDragHelper][OnUserLeftHandReleaseFist][Leave]");
        }

        /// <summary>
        /// Pausing during a drag ends it with StopDragging for the current hand, so the panel is
        /// not left attached to a ray that stops updating. Resuming does nothing.
        /// </summary>
        private void OnApplicationPause(bool inPause)
        {
            Debug.Log($"[ObjUserSphereDragHelper][OnApplicationPause][Enter]");

            // isDragging is cleared before StopDragging, which does not check it. OnDragEnd inside
            // StopDragging would clear it as well.
            if (isDragging & inPause)
            {
                Debug.Log($"[ObjUserSphereDragHelper][OnApplicationPause] inPause : {inPause}, isDragging : {isDragging}, user suspend when dragging window, force end drag this window");
                isDragging = false;
                StopDragging(currentDraggingHand);

                UnregisterRightHandMakeFistGestureCommand(true);
                UnregisterLeftHandMakeFistGestureCommand(true);
            }

            Debug.Log($"[ObjUserSphereDragHelper][OnApplicationPause][Leave]");
        }
    }
}
