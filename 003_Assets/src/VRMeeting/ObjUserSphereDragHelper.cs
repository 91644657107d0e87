/*
 * Moves a target object along a controller or hand-tracking ray. A press records where the ray hit
 * the target and that point's distance from the head. Each LateUpdate then intersects the ray with
 * a sphere of that radius around the head and places the target so the grab point stays on the
 * ray. While a hand holds the target, per-hand commands registered with the hot key manager change
 * that radius or rotate the target, and grip switches between depth and rotate modes. With hand
 * tracking, a fist gesture stops the drag and turns the target about the vertical. Timing decides
 * release: a press-up within one second of the press keeps the drag, and a press-up after that, or
 * a second press more than a second later, ends it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Commands;
using VRMeeting.Events.UI;
using VRMeeting.PDS.UI.HandTracking;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.HandTracking;
#pragma warning disable 618

namespace VRMeeting
{
    /// <summary>
    /// Nothing in this class calls OnButtonPressDown, so a drag only begins when outside code calls
    /// it with a hand and an InputInfo. Movement itself happens only in LateUpdate.
    /// </summary>
    public class ObjUserSphereDragHelper : MonoBehaviour
    {
        /// <summary>
        /// Metres added to or taken from menuDistance per up or down touchpad command in depth
        /// mode. OnEnable raises it to 0.025 when the dominant controller reports the Phone render
        /// model.
        /// </summary>
        [SerializeField]
        private float depthChangeStep = 0.01f;
        /// <summary>
        /// Degrees per rotate command. The fist-gesture rotation multiplies it by a speed factor
        /// taken from the hand's sideways offset.
        /// </summary>
        [SerializeField]
        private float rotationStep = 1.0f;
        /// <summary>
        /// Lower bound applied by SetMenuDistance, so repeated decrease commands stop shrinking the
        /// radius at this value.
        /// </summary>
        [SerializeField]
        private float minMenuDistance = 0.5f;
        /// <summary>
        /// The object that is moved and rotated. Its GameObject instance id identifies it to the
        /// window manager and to the drag events. Most paths use it without a null check, so it
        /// must be assigned.
        /// </summary>
        [SerializeField]
        private Transform targetTransform;
        /// <summary>
        /// Cursor 开始移动时与头盔保持的距离
        /// </summary>
        [SerializeField]
        private float moveTowardDistanceWhenStartDragging;
        /// <summary>
        /// Used only as a switch: when it is null, GetCurProjectedTeleportArea returns zero and no
        /// release path lifts the target.
        /// </summary>
        [SerializeField]
        private Transform plateRootTransform;
        /// <summary>
        /// Multiplied by targetTransform.localScale.x to get the distance from the target's pivot
        /// down to its lowest point. The teleport lift uses this value.
        /// </summary>
        [SerializeField]
        private float plateRootTransformRadius = 0.36f;
        /// <summary>
        /// Millisecond stamps of the latest press for each hand. Zero means no pending press, which
        /// makes any later elapsed-time check exceed the hold span.
        /// </summary>
        private long gripPressDownForRightTimeStamp;
        private long gripPressDownForLeftTimeStamp;
        /// <summary>
        /// In seconds. The code compares it against millisecond differences after multiplying by
        /// 1000.
        /// </summary>
        private const float holdGripTimeSpan = 1.0f;
        private Vector3 relativeHeadPos = -Vector3.forward;
        /// <summary>
        /// Added to hitPointDistance both when a press begins and on every SetMenuDistance, so the
        /// grab sphere is always this much larger than the measured distance.
        /// </summary>
        public float MoveTowardDistanceWhenStartDragging
        {
            get
            {
                return moveTowardDistanceWhenStartDragging;
            }
            set
            {
                moveTowardDistanceWhenStartDragging = value;
            }
        }
        /// <summary>
        /// Base radius used only by SetMenuDistance. ResetPosition sets it from a vector's length;
        /// the press does not set it, so the first depth step recomputes the radius from this value
        /// rather than from the grab-time distance.
        /// </summary>
        private float menuDistance = 1.0f;
        /// <summary>
        /// World-space vector from the target's position to the grab point. LateUpdate subtracts it
        /// from each new ray point, so the target keeps the same offset from the ray and does not
        /// turn with it.
        /// </summary>
        private Vector3 dragPositionOffset = Vector3.zero;
        public Vector3 DragPositionOffset
        {
            get
            {
                return dragPositionOffset;
            }
            set
            {
                dragPositionOffset = value;
            }
        }

        /// <summary>
        /// The ray source object (controller or hand ray). A non-null value means a press is
        /// active. OnDragEnd clears it, and a destroyed object compares equal to null in Unity,
        /// which triggers the forced end in LateUpdate.
        /// </summary>
        private GameObject dragObj;
        /// <summary>
        /// Length of dragPositionOffset at press time. SetMenuDistance combines it with
        /// menuDistance by Pythagoras.
        /// </summary>
        private float hitOffsetLen;
        /// <summary>
        /// Radius of the head-centred sphere passed to GetRaySphereCollision each frame. It is set
        /// at press time and by depth steps.
        /// </summary>
        private float hitPointDistance;

        /// <summary>
        /// Becomes true the first frame the target actually moves and stays true until
        /// ResetPosition or the setter clears it. It records that the target has ever been dragged.
        /// </summary>
        bool isDragged;
        public bool IsDragged
        {
            get
            {
                return isDragged;
            }
            set
            {
                isDragged = value;
            }
        }

        /// <summary>
        /// Set only in LateUpdate, once a ray point is found. It stays false between a press and
        /// the next LateUpdate, and stays false if the ray never meets the sphere.
        /// </summary>
        bool isDragging;
        public bool IsDragging
        {
            get
            {
                return isDragging;
            }
        }

        /// <summary>
        /// Assigned at the end of a fresh press. Press and release handlers ignore the other hand
        /// while isDragging is true.
        /// </summary>
        Hand currentDraggingHand;
        public Hand CurrentDraggingHand
        {
            get
            {
                return currentDraggingHand;
            }
        }

        /// <summary>
        /// True makes the up and down commands change depth; false makes them rotate about the
        /// target's x axis. Grip toggles it, and every StopDragging resets it to true.
        /// </summary>
        bool isDepthMode = true;
        /// <summary>
        /// When false, the press, release and LateUpdate logic do nothing. Fist gestures clear it
        /// and releasing the fist restores it.
        /// </summary>
        bool allowDrag = true;
        public bool AllowDrag
        {
            get
            {
                Debug.Log("[ObjUserSphereDragHelper] return allowDrag : " + allowDrag);
                return allowDrag;
            }
            set
            {
                allowDrag = value;
                Debug.Log("[ObjUserSphereDragHelper] set allowDrag : " + allowDrag);
            }
        }

        /// <summary>
        /// Callback lists for drag phases. The Add methods keep each list free of duplicates, and
        /// every invocation loop skips null entries.
        /// </summary>
        private List<CallbackDefs.VoidDelegate> startDraggingCbs = new List<CallbackDefs.VoidDelegate>();
        private List<CallbackDefs.VoidDelegate> endDraggingCbs = new List<CallbackDefs.VoidDelegate>();
        private List<CallbackDefs.ObjDelegate> startDraggingWithHandCbs = new List<CallbackDefs.ObjDelegate>();
        private List<CallbackDefs.ObjDelegate> endDraggingWithHandCbs = new List<CallbackDefs.ObjDelegate>();
        private List<CallbackDefs.ObjDelegate> endDraggingNotInPressDownWithHandCbs = new List<CallbackDefs.ObjDelegate>();
        /// <summary>
        /// Latest world point on the ray sphere. Rotate-mode steps use it to rebuild
        /// dragPositionOffset after turning the target.
        /// </summary>
        private Vector3 draggingHitPoint;
        /// <summary>
        /// Offset added to the target position to form the Y-rotation pivot. It is set from the hit
        /// point at press time and overwritten with a fixed downward offset when a fist starts.
        /// </summary>
        private Vector3 localDragStartPointOnTarget;
        /// <summary>
        /// One set of touchpad and grip commands per hand. The Create methods build them lazily,
        /// and the Destroy methods unsubscribe and null them.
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
        /// True while that hand's five commands are registered with the hot key manager. This guard
        /// stops double registration and double unregistration.
        /// </summary>
        private bool isDepthAndRotateCommandForRightHandRegistered;
        private bool isDepthAndRotateCommandForLeftHandRegistered;
        /// <summary>
        /// When true, the fist-gesture rotation turns about world up through the target's own
        /// position instead of the offset pivot.
        /// </summary>
        [SerializeField]
        private bool isRotateInLocal;
        /// <summary>
        /// When true, a fresh press from a hand-tracking ray is ignored after the previous drag has
        /// been cleaned up.
        /// </summary>
        bool disableDragByHandTracking;
        /// <summary>
        /// True while a fist GestureChecker for that hand is registered. It blocks duplicate
        /// registration and is cleared only inside the delayed unregister coroutine.
        /// </summary>
        bool isHandTrackingCmdForRightHandRegistered;
        bool isHandTrackingCmdForLeftHandRegistered;
        PDSUiZoomHandGestureCommand rightHandGestureCmd;
        PDSUiZoomHandGestureCommand leftHandGestureCmd;
        /// <summary>
        /// True between a fist's detect-start and detect-end. Press and release handlers return
        /// early while either one is set.
        /// </summary>
        bool isRightHandMakeFist = false;
        bool isLeftHandMakeFist = false;
        GestureChecker pdsUiContentGestureCheckerForRightHand;
        GestureChecker pdsUiContentGestureCheckerForLeftHand;
        /// <summary>
        /// Hand ray position when the fist closed. Each update measures the hand's sideways travel
        /// from this point.
        /// </summary>
        private Vector3 rightHandMakeFistInitPos;
        private Vector3 leftHandMakeFistInitPos;

        /// <summary>
        /// Fixed UTC reference instant for GetTimeStampInMiliSec. Only differences between stamps
        /// are used.
        /// </summary>
        private readonly DateTime timeOf1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Layer mask for the downward teleport raycasts, computed on first use. Zero means not yet
        /// computed.
        /// </summary>
        private int maskForCheckTeleportCollider;

        [SerializeField]
        private float thresholdToTeleportCollider = 0.33f;

        /// <summary>
        /// Write-only switch read by OnButtonPressDown to skip drags that start from a
        /// hand-tracking ray.
        /// </summary>
        public bool DisableDragByHandTracking
        {
            set
            {
                disableDragByHandTracking = value;
            }
        }

        /// <summary>
        /// Chooses the dominant hand's controller manager. If its render model is Phone, the depth
        /// step is enlarged so each touchpad command moves the target further.
        /// </summary>
        private void OnEnable()
        {
            IControllerManager tempIControllerManager = VRSystem.instance.RightControllerManager.isDominantHand ? VRSystem.instance.RightControllerManager : VRSystem.instance.LeftControllerManager;
            if (null != tempIControllerManager && VRControllerRenderModelType.Phone == tempIControllerManager.GetRenderModelType())
            {
                Debug.Log("[ObjUserSphereDragHelper][OnEnable] it's PAC controller, enlarge the move step");
                depthChangeStep = 0.025f;
            }
        }

        /// <summary>
        /// Stores the position and sets menuDistance to its length, for example (0, 0, -1.2) gives
        /// 1.2, and clears both drag flags. It does not clear dragObj or unregister commands.
        /// </summary>
        public void ResetPosition(Vector3 relativePosition)
        {
            this.relativeHeadPos = relativePosition;
            menuDistance = relativePosition.magnitude;
            isDragged = false;
            isDragging = false;
        }

        /// <summary>
        /// Acts as both grab and release. With no drag, it clears stale state, picks the ray
        /// object, registers per-hand commands and records the grab geometry. During a drag on the
        /// same hand, it ends the drag if more than holdGripTimeSpan has passed since that hand's
        /// press.
        /// </summary>
        public void OnButtonPressDown(Hand inHand, InputInfo inInfo)
        {
            // Another window already held by this hand blocks the press, so one hand never drags
            // two windows at once.
            if (Hand.RIGHT == inHand
                && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsRightHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID()))
            {
                return;
            }

            if (Hand.LEFT == inHand 
                && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsLeftHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID()))
            {
                return;
            }

            if (!allowDrag)
            {
                return;
            }

            // Checked before the drag state so that a fist rotation in progress cannot be turned
            // into a new grab or a release.
            if (isRightHandMakeFist || isLeftHandMakeFist)
            {
                // prevent start dragging when operating 
                return;
            }

            // A hand counts as hand-tracked when its InputInfo control has a hand manager but no
            // controller manager.
            bool isHandTracking = false;
            // in hand tracking mode, you can grab the plate by hand ray
            if (Hand.RIGHT == inHand
                && null == inInfo.RightControl.controlManager
                && null != inInfo.RightControl.handManager)
            {
                isHandTracking = true;
                Debug.Log("[ObjUserSphereDragHelper][OnButtonPressDown] hand tracking, right");
            }

            if (Hand.LEFT == inHand
                && null == inInfo.LeftControl.controlManager
                && null != inInfo.LeftControl.handManager)
            {
                isHandTracking = true;
                Debug.Log("[ObjUserSphereDragHelper][OnButtonPressDown] hand tracking, left");
            }

            // A press from the other hand is ignored. A press from the same hand within the hold
            // span falls through and changes nothing.
            if (isDragging)
            {
                if (currentDraggingHand != inHand)
                {
                    return;
                }

                // For example, a press at 1000 ms followed by another at 1800 ms gives 800, which
                // is not over 1000, so the drag continues. A second press at 2500 ms gives 1500
                // and releases it.
                long timeStamp = GetTimeStampInMiliSec();
                bool tempNeedRelease = false;
                if (Hand.RIGHT == inHand)
                {
                    tempNeedRelease = (timeStamp - gripPressDownForRightTimeStamp > holdGripTimeSpan * 1000);
                }
                else if (Hand.LEFT == inHand)
                {
                    tempNeedRelease = (timeStamp - gripPressDownForLeftTimeStamp > holdGripTimeSpan * 1000);
                }
                else
                {
                    Debug.LogError("[ObjUserSphereDragHelper][OnButtonPressDown] Unknown hand : " + inHand);
                    tempNeedRelease = true;
                }

                Debug.Log("[ObjUserSphereDragHelper][OnButtonPressDown] tempNeedRelease : " + tempNeedRelease);
                if (tempNeedRelease)
                {
                    // Both stamps are cleared so a later release check on either hand counts as
                    // long elapsed.
                    gripPressDownForRightTimeStamp = 0;
                    gripPressDownForLeftTimeStamp = 0;
                    if (Hand.RIGHT == inHand)
                    {
                        // Unregistering from the hot key manager has to come before the Destroy
                        // calls, because those null the command fields that the unregister calls
                        // pass in.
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
                            // The log reads targetTransform.name and the instance id; the catch
                            // keeps a logging failure from interrupting the release.
                            try
                            {
                                if (null != targetTransform)
                                {
                                    Debug.Log("[ObjUserSphereDragHelper][OnButtonPressDown] Unreg touchpad 4 way command for right hand, targetTransform : " + targetTransform.name
                                        + ", goid : " + targetTransform.gameObject.GetInstanceID());
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("[ObjUserSphereDragHelper][OnButtonPressDown] exception : " + e.Message);
                            }
                        }
                    }
                    else if (Hand.LEFT == inHand)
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
                            try
                            {
                                if (null != targetTransform)
                                {
                                    Debug.Log("[ObjUserSphereDragHelper][OnButtonPressDown] Unreg touchpad 4 way command for left hand, targetTransform : " + targetTransform.name
                                        + ", goid : " + targetTransform.gameObject.GetInstanceID());
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("[ObjUserSphereDragHelper][OnButtonPressDown] exception : " + e.Message);
                            }
                        }
                    }

                    // protect from that the target transform intersects with teleport collider
                    Vector3 tempProjectTeleportAreaPos = GetCurProjectedTeleportArea();
                    Debug.Log("[ObjUserSphereDragHelper][OnButtonPressDown] tempProjectTeleportAreaPos : "
                        + tempProjectTeleportAreaPos.x + ", " + tempProjectTeleportAreaPos.y + ", " + tempProjectTeleportAreaPos.z);

                    // Lifts the target when its lowest point is below the projected teleport
                    // surface. With radius 0.36, scale 1, y = 0.2 and surface y = 0.3, the bottom
                    // is at -0.16, so y becomes 0.66. A zero result from
                    // GetCurProjectedTeleportArea skips the lift.
                    if (tempProjectTeleportAreaPos != Vector3.zero && targetTransform.position.y - plateRootTransformRadius * targetTransform.localScale.x < tempProjectTeleportAreaPos.y)
                    {
                        Debug.LogError("[ObjUserSphereDragHelper][OnButtonPressDown] It's under teleport area, need to raise it up, obj Y : " + targetTransform.position.y + ", teleport area Y : " + tempProjectTeleportAreaPos.y);
                        targetTransform.position = new Vector3(targetTransform.position.x, tempProjectTeleportAreaPos.y + plateRootTransformRadius * targetTransform.localScale.x, targetTransform.position.z);
                    }

                    EventBus.TriggerEvent(new GrabMenuEndEvent(inHand));
                    // OnDragEndOnlyWhenPressUp must run before OnDragEnd. OnDragEnd nulls dragObj,
                    // and both methods do nothing when dragObj is null.
                    OnDragEndOnlyWhenPressUp();
                    OnDragEnd();

                    // Passing false delays the unregister by half a second, which lets a fist that
                    // forms right after the release keep its checker.
                    if (!isRightHandMakeFist)
                    {
                        UnregisterRightHandMakeFistGestureCommand(false);
                    }

                    if (!isLeftHandMakeFist)
                    {
                        UnregisterLeftHandMakeFistGestureCommand(false);
                    }

                    isDepthMode = true;

                    // UiStopDragEvent is raised last, after callbacks and flags have been reset.
                    EventBus.TriggerEvent(new UiStopDragEvent(targetTransform.gameObject, inHand));
                    return;
                }
            }
            else
            {
                // OnDragEnd clears any leftover dragObj from a drag that never reached the release
                // path before the new press sets up its own state.
                OnDragEnd();
                if (!isRightHandMakeFist)
                {
                    // prevent cancel make fist state before make fist again
                    UnregisterRightHandMakeFistGestureCommand(true);
                }

                if (!isLeftHandMakeFist)
                {
                    // prevent cancel make fist state before make fist again
                    UnregisterLeftHandMakeFistGestureCommand(true);
                }

                // The state above is cleared even when the press is skipped, so a skipped
                // hand-tracking press still ends any leftover drag.
                if (isHandTracking && disableDragByHandTracking)
                {
                    Debug.Log("[ObjUserSphereDragHelper][OnButtonPressDown] Skip for hand tracking hand: " + inHand);
                    return;
                }

                // These three events are raised before dragObj is assigned, so listeners run
                // before this press has recorded any grab geometry.
                EventBus.TriggerEvent(new GrabMenuStartEvent(inHand));
                EventBus.TriggerEvent(new DraggableUiPressedEvent(targetTransform.gameObject));
                EventBus.TriggerEvent(new UiStartDragEvent(targetTransform.gameObject, inHand));
                // Read now, while the InputInfo holds this press's ray hit; its raycastHit
                // supplies the grab point below.
                ControllerInfo controllerInfo = VRMeeting.Menu.MenuUtil.GetControlOfHand(inHand, inInfo);

                if (Hand.RIGHT == inHand)
                {
                    // A hand-tracking press also registers the fist checker, which lets a fist
                    // made while holding stop the drag and rotate the target.
                    if (isHandTracking)
                    {
                        dragObj = inInfo.RightControl.handManager.HandRayObj;
                        RegisterRightHandMakeFistGestureCommand();
                    }
                    else
                    {
                        dragObj = inInfo.RightControl.controlManager.ControllerObj;
                    }
                    // Stamping this hand and zeroing the other makes the next release check
                    // measure from this press only.
                    gripPressDownForRightTimeStamp = GetTimeStampInMiliSec();
                    gripPressDownForLeftTimeStamp = 0;
                    // The registered flag keeps a repeated press from registering the same
                    // commands with the hot key manager twice.
                    if (!isDepthAndRotateCommandForRightHandRegistered)
                    {
                        CreateDepthOrRotateXOperationCommand(Hand.RIGHT);
                        CreateRotateYOperationCommand(Hand.RIGHT);
                        CreateSwitchDepthOrRotateCommand(Hand.RIGHT);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(switchDepthOrRotateCmdForRightHand, Command.TriggerHand.RightOnly);
                        isDepthAndRotateCommandForRightHandRegistered = true;
                        SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isDepthAndRotateCommandForRightHandRegistered);
                        SetTeleportEnableOnPac(!isDepthAndRotateCommandForRightHandRegistered);
                        try
                        {
                            if (null != targetTransform)
                            {
                                Debug.Log("[ObjUserSphereDragHelper][OnButtonPressDown] Reg touchpad 4 way command for right hand, targetTransform : " + targetTransform.name
                                    + ", goid : " + targetTransform.gameObject.GetInstanceID());
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[ObjUserSphereDragHelper][OnButtonPressDown] exception : " + e.Message);
                        }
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
                    if (!isDepthAndRotateCommandForLeftHandRegistered)
                    {
                        CreateDepthOrRotateXOperationCommand(Hand.LEFT);
                        CreateRotateYOperationCommand(Hand.LEFT);
                        CreateSwitchDepthOrRotateCommand(Hand.LEFT);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(switchDepthOrRotateCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        isDepthAndRotateCommandForLeftHandRegistered = true;
                        SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isDepthAndRotateCommandForLeftHandRegistered);
                        SetTeleportEnableOnPac(!isDepthAndRotateCommandForLeftHandRegistered);
                        try
                        {
                            if (null != targetTransform)
                            {
                                Debug.Log("[ObjUserSphereDragHelper][OnButtonPressDown] Reg touchpad 4 way command for left hand, targetTransform : " + targetTransform.name
                                    + ", goid : " + targetTransform.gameObject.GetInstanceID());
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[ObjUserSphereDragHelper][OnButtonPressDown] exception : " + e.Message);
                        }
                    }
                }

                // These callbacks run once per press with the hand. The per-frame startDraggingCbs
                // run from LateUpdate instead.
                if (null != startDraggingWithHandCbs)
                {
                    for (int i = 0; i < startDraggingWithHandCbs.Count; i++)
                    {
                        if (null != startDraggingWithHandCbs[i])
                        {
                            startDraggingWithHandCbs[i](inHand);
                        }
                    }
                }
            
                // Without a ray hit, the offset, hit distance and pivot keep their previous
                // values, so the target moves using the last grab's geometry.
                if (controllerInfo.raycastHit != null)
                {
                    Vector3 hitPos = controllerInfo.raycastHit.Value.point;
                    this.draggingHitPoint = hitPos;
                    this.localDragStartPointOnTarget = targetTransform.InverseTransformPoint(this.draggingHitPoint);

                    // For example, a target at (0, 1, 2) hit at (0.1, 1.2, 2) gives offset (0.1,
                    // 0.2, 0) and hitOffsetLen of about 0.224.
                    dragPositionOffset = hitPos - targetTransform.position;
                    hitOffsetLen = dragPositionOffset.magnitude;
                    // The head-to-hit distance becomes the radius of the sphere that LateUpdate
                    // intersects with the ray each frame.
                    hitPointDistance = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position - hitPos).magnitude;
                    hitPointDistance += moveTowardDistanceWhenStartDragging;
                }
                EventBus.TriggerEvent(new MenuUiRegisterTouchPadCmdEvent(this.gameObject.GetInstanceID()));
                // Set last, so the same-hand checks above still see the previous dragging hand
                // during this call.
                currentDraggingHand = inHand;
            }
        }

        /// <summary>
        /// Ends the drag only when the release comes more than holdGripTimeSpan after the press. A
        /// quick click therefore leaves the target attached until a later press or a long hold ends
        /// it.
        /// </summary>
        public void OnButtonPressUp(Hand hand, InputInfo info)
        {
            if (Hand.RIGHT == hand
                && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsRightHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID()))
            {
                return;
            }

            if (Hand.LEFT == hand
                && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsLeftHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID()))
            {
                return;
            }

            // prevent ending drag when make fist
            if (isRightHandMakeFist || isLeftHandMakeFist)
            {
                return;
            }

            // While dragging, a release from the non-dragging hand is ignored; with no drag,
            // either hand passes.
            if (isDragging && currentDraggingHand != hand)
            {
                return;
            }
                        
            if (!allowDrag)
            {
                return;
            }

            Debug.Log("[ObjUserSphereDragHelper][OnButtonPressUp][Enter]");
            // For example, a press at 1000 ms and a release at 1400 ms gives 400, which is not
            // over 1000, so the drag stays. A release at 2200 ms gives 1200 and the drag ends.
            long timeStamp = GetTimeStampInMiliSec();
            bool tempNeedRelease = false;
            if (hand == Hand.RIGHT)
            {
                tempNeedRelease = (timeStamp - gripPressDownForRightTimeStamp > holdGripTimeSpan * 1000);
            }
            else if (hand == Hand.LEFT)
            {
                tempNeedRelease = (timeStamp - gripPressDownForLeftTimeStamp > holdGripTimeSpan * 1000);
            }
            else
            {
                Debug.LogError("[ObjUserSphereDragHelper][OnButtonPressUp] Unknown hand : " + hand);
                tempNeedRelease = true;
            }
            Debug.Log("[ObjUserSphereDragHelper][OnButtonPressUp] tempNeedRelease : " + tempNeedRelease);

            // When the stamp is zero, for example after StopDragging, the difference is the full
            // time since the reference instant, so this branch always runs.
            if (tempNeedRelease)
            {
                // protect from that the target transform intersects with teleport collider
                Vector3 tempProjectTeleportAreaPos = GetCurProjectedTeleportArea();
                Debug.Log("[ObjUserSphereDragHelper][OnButtonPressUp] tempProjectTeleportAreaPos : "
                    + tempProjectTeleportAreaPos.x + ", " + tempProjectTeleportAreaPos.y + ", " + tempProjectTeleportAreaPos.z);

                if (tempProjectTeleportAreaPos != Vector3.zero && targetTransform.position.y - plateRootTransformRadius * targetTransform.localScale.x < tempProjectTeleportAreaPos.y)
                {
                    Debug.Log("[ObjUserSphereDragHelper][OnButtonPressUp] It's under teleport area, need to raise it up, obj Y : " + targetTransform.position.y + ", teleport area Y : " + tempProjectTeleportAreaPos.y);
                    targetTransform.position = new Vector3(targetTransform.position.x, tempProjectTeleportAreaPos.y + plateRootTransformRadius * targetTransform.localScale.x, targetTransform.position.z);
                }

                // StopDragging handles command teardown, callbacks, events and the depth-mode
                // reset for this hand.
                StopDragging(hand);

                // Both hands get the delayed unregister. A fist formed within half a second keeps
                // its checker alive.
                UnregisterRightHandMakeFistGestureCommand(false);
                UnregisterLeftHandMakeFistGestureCommand(false);
            }

            Debug.Log("[ObjUserSphereDragHelper][OnButtonPressUp][Leave]");
        }

        /// <summary>
        /// Public teardown for one hand. It unregisters and destroys that hand's commands, fires
        /// the end callbacks and events, asks both fist checkers to unregister at once, and resets
        /// depth mode. It does not lift the target above the teleport area.
        /// </summary>
        public void StopDragging(Hand inHand)
        {
            Debug.Log("[ObjUserSphereDragHelper][StopDragging]");
            // Clearing both stamps means any later release on either hand is treated as long
            // elapsed.
            gripPressDownForRightTimeStamp = 0;
            gripPressDownForLeftTimeStamp = 0;
            if (inHand == Hand.RIGHT)
            {
                // Only the given hand's commands are removed. Commands registered for the other
                // hand stay in place.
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
                    try
                    {
                        if (null != targetTransform)
                        {
                            Debug.Log("[ObjUserSphereDragHelper][StopDragging] Unreg touchpad 4 way command for right hand, targetTransform : " + targetTransform.name
                                + ", goid : " + targetTransform.gameObject.GetInstanceID());
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[ObjUserSphereDragHelper][StopDragging] exception : " + e.Message);
                    }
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
                    try
                    {
                        if (null != targetTransform)
                        {
                            Debug.Log("[ObjUserSphereDragHelper][StopDragging] Unreg touchpad 4 way command for left hand, targetTransform : " + targetTransform.name
                                + ", goid : " + targetTransform.gameObject.GetInstanceID());
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[ObjUserSphereDragHelper][StopDragging] exception : " + e.Message);
                    }
                }
            }

            // GrabMenuEndEvent is raised even when no drag was active, so repeated StopDragging
            // calls repeat the events.
            EventBus.TriggerEvent(new GrabMenuEndEvent(inHand));
            // The same order as the press-down release: the press-up callbacks first, then
            // OnDragEnd, which nulls dragObj.
            OnDragEndOnlyWhenPressUp();
            OnDragEnd();

            // Immediate unregister still checks the fist flag inside the coroutine, so a fist in
            // progress, such as when a fist start calls this method, keeps its checker.
            UnregisterRightHandMakeFistGestureCommand(true);
            UnregisterLeftHandMakeFistGestureCommand(true);

            isDepthMode = true;

            EventBus.TriggerEvent(new UiStopDragEvent(targetTransform.gameObject, inHand));
        }

        /// <summary>
        /// Passes an empty InputInfo, so only the hand matters. This lets a release that happens
        /// away from the target still reach the timing check.
        /// </summary>
        public void OnButtonPressUpNoMatterHovering(Hand hand)
        {
            Debug.Log("[ObjUserSphereDragHelper][OnButtonPressUpNoMatterHovering][Enter]");
            OnButtonPressUp(hand, new InputInfo());
            Debug.Log("[ObjUserSphereDragHelper][OnButtonPressUpNoMatterHovering][Leave]");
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
        /// Fires the end callbacks for release paths: the press-down release, StopDragging and
        /// OnDisable. The fresh-press cleanup and the forced end in LateUpdate skip it.
        /// </summary>
        public void OnDragEndOnlyWhenPressUp()
        {
            if (dragObj != null)
            {
                // The hand comes from the ray object's name: "right" is checked first, then
                // "left", and any other name defaults to RIGHT.
                Hand dragHand = Hand.RIGHT;
                //根据拖拽物体的名字判断左右手
                if (dragObj.gameObject.name.ToLower().Contains("right"))
                {
                    dragHand = Hand.RIGHT;
                }
                else if (dragObj.gameObject.name.ToLower().Contains("left"))
                {
                    dragHand = Hand.LEFT;
                }

                if (null != endDraggingNotInPressDownWithHandCbs)
                {
                    for (int i = 0; i < endDraggingNotInPressDownWithHandCbs.Count; i++)
                    {
                        if (null != endDraggingNotInPressDownWithHandCbs[i])
                        {
                            endDraggingNotInPressDownWithHandCbs[i](dragHand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without dragObj. Otherwise it nulls dragObj, raises the touchpad-unregister
        /// event, clears isDragging, then runs the void end callbacks before the hand-taking ones.
        /// </summary>
        public void OnDragEnd()
        {
            if (dragObj != null)
            {

                Hand dragHand = Hand.RIGHT;
                //通知拖拽物体事件控制类，取消拖拽。
                //根据拖拽物体的名字判断左右手
                if (dragObj.gameObject.name.ToLower().Contains("right"))
                {
                    dragHand = Hand.RIGHT;
                }
                else if (dragObj.gameObject.name.ToLower().Contains("left"))
                {
                    dragHand = Hand.LEFT;
                }

                // Clearing dragObj here stops LateUpdate from moving the target on the next frame
                // and makes a second call a no-op.
                dragObj = null;
                EventBus.TriggerEvent(new MenuUiUnRegisterTouchPadCmdEvent(this.gameObject.GetInstanceID()));

                isDragging = false;

                if (null != endDraggingCbs)
                {
                    for (int i = 0; i < endDraggingCbs.Count; i++)
                    {
                        if (null != endDraggingCbs[i])
                        {
                            endDraggingCbs[i]();
                        }
                    }
                }

                if (null != endDraggingWithHandCbs)
                {
                    for (int i = 0; i < endDraggingWithHandCbs.Count; i++)
                    {
                        if (null != endDraggingWithHandCbs[i])
                        {
                            endDraggingWithHandCbs[i](dragHand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends any drag as the component goes inactive. The fist unregister calls here take the
        /// synchronous path because isActiveAndEnabled is already false.
        /// </summary>
        void OnDisable()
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
        /// Unregisters any commands still registered for either hand, then destroys all six command
        /// sets. Destroying after unregistering keeps the command references valid for the
        /// unregister calls.
        /// </summary>
        void OnDestroy()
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
                try
                {
                    if (null != targetTransform)
                    {
                        Debug.Log("[ObjUserSphereDragHelper][OnDestroy] Unreg touchpad 4 way command for right hand, targetTransform : " + targetTransform.name
                            + ", goid : " + targetTransform.gameObject.GetInstanceID());
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[ObjUserSphereDragHelper][OnDestroy] exception : " + e.Message);
                }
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
                try
                {
                    if (null != targetTransform)
                    {
                        Debug.Log("[ObjUserSphereDragHelper][OnDestroy] Unreg touchpad 4 way command for left hand, targetTransform : " + targetTransform.name
                            + ", goid : " + targetTransform.gameObject.GetInstanceID());
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[ObjUserSphereDragHelper][OnDestroy] exception : " + e.Message);
                }
            }
            // Each Destroy method checks for null fields itself, so calling them for a hand that
            // never registered is harmless.
            DestroyOperateDepthOrRotateXCommands(Hand.RIGHT);
            DestroyOperateDepthOrRotateXCommands(Hand.LEFT);
            DestroyOperateRotateYCommands(Hand.RIGHT);
            DestroyOperateRotateYCommands(Hand.LEFT);
            DestroySwitchDepthOrRotateCommands(Hand.RIGHT);
            DestroySwitchDepthOrRotateCommands(Hand.LEFT);
        }

        /// <summary>
        /// Clamps the base distance to minMenuDistance and rebuilds the ray-sphere radius from it.
        /// For example, menuDistance 1.0 plus step 0.01 gives 1.01; with hitOffsetLen 0.3 that is
        /// sqrt(1.0201 + 0.09), about 1.054, plus the toward distance.
        /// </summary>
        private void SetMenuDistance(float arg)
        {
            menuDistance = arg;
            // For example, with minimum 0.5, a decrease from 0.5 by 0.01 gives 0.49 and is set
            // back to 0.5, so the radius stops shrinking.
            if (menuDistance < minMenuDistance)
            {
                menuDistance = minMenuDistance;
            }
            hitPointDistance = Mathf.Sqrt(menuDistance * menuDistance + hitOffsetLen * hitOffsetLen);
            hitPointDistance += moveTowardDistanceWhenStartDragging;
        }

        /// <summary>
        /// Each frame with an active ray object, finds where the ray meets the head-centred sphere
        /// and moves the target there less the grab offset. If the ray object has vanished while
        /// dragging, it ends the drag instead.
        /// </summary>
        private void LateUpdate()
        {
            if (!allowDrag)
                return;

            if (null != dragObj)
            {
                // The trigger release is read directly from input, so a release made while the ray
                // points away from the target still ends the drag through the timing check.
                if (isDragging)
                {
                    // safe
                    if ((currentDraggingHand == Hand.RIGHT && VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                        || (currentDraggingHand == Hand.LEFT && VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT)))
                    {
                        Debug.LogError("[ObjUserSphereDragHelper] User press up when the controller not point on the dragger, currentDraggingHand : " + currentDraggingHand);
                        OnButtonPressUp(currentDraggingHand, new InputInfo());
                    }
                }

                Vector3 hitPos;
                // dragObj is checked again because the OnButtonPressUp call above may have cleared
                // it.
                if (null != dragObj && GetRayTargetPos((dragObj).transform, hitPointDistance, out hitPos))
                {
                    this.draggingHitPoint = hitPos;
                    // For example, a new ray point (0.5, 1.2, 1.8) minus offset (0.1, 0.2, 0)
                    // places the target at (0.4, 1.0, 1.8).
                    Vector3 desiredPos = hitPos - dragPositionOffset;

                    // These callbacks run on every frame that a ray point is found, not once per
                    // drag.
                    if(null != startDraggingCbs)
                    {
                        for(int i = 0; i < startDraggingCbs.Count; i ++)
                        {
                            if(null != startDraggingCbs[i])
                            {
                                startDraggingCbs[i]();
                            }
                        }
                    }

                    isDragged = true;

                    if (!isDragging)
                    {
                        isDragging = true;
                    }
                    
                    this.targetTransform.position = desiredPos;
                }
            }
            else
            {
                // safe
                if (isDragging)
                {
                    isDragging = false;

                    UnregisterRightHandMakeFistGestureCommand(true);
                    UnregisterLeftHandMakeFistGestureCommand(true);

                    Debug.LogError("[ObjUserSphereDragHelper][Update] Controller disappeared during dragging, force end drag, cur dragging hand : " + currentDraggingHand);
                    EventBus.TriggerEvent(new UiStopDragEvent(targetTransform.gameObject, currentDraggingHand));
                    EventBus.TriggerEvent(new MenuUiUnRegisterTouchPadCmdEvent(this.gameObject.GetInstanceID()));

                    if (null != endDraggingCbs)
                    {
                        for (int i = 0; i < endDraggingCbs.Count; i++)
                        {
                            if (null != endDraggingCbs[i])
                            {
                                endDraggingCbs[i]();
                            }
                        }
                    }
                }
            }
        }

        private Vector3 CalculateNewPosition(Vector3 hitPos, Vector3 offset)
        {
            Vector3 worldOffset = base.transform.rotation * offset;
            return hitPos - worldOffset;
        }

        /// <summary>
        /// Passes the head position, radius, and the dragger's position and forward to
        /// GetRaySphereCollision. On success it returns a point along that forward direction;
        /// otherwise targetPos stays zero and it returns false.
        /// </summary>
        private bool GetRayTargetPos(Transform inDraggerTrans, float distance, out Vector3 targetPos)
        {
            Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            targetPos = Vector3.zero;
            if (null != inDraggerTrans)
            {
                Transform targetTransform = inDraggerTrans;
                Vector3 pos = targetTransform.position;
                Vector3 direction = targetTransform.forward;
                float length1, length2;
                int condition = VRMeeting.Menu.MenuUtil.GetRaySphereCollision(headPos, distance, pos, direction, out length1, out length2);
                // With a condition of 2 or more, the larger length is used, which picks the
                // farther of the two points along the ray.
                if (condition >= 2)
                {
                    float lengh = length1 > length2 ? length1 : length2;
                    targetPos = pos + direction * lengh;
                    return true;
                }
                else if (condition >= 1)
                {
                    targetPos = pos + direction * length1;
                    return true;
                }
            }
            return false;
        }

        private bool IsNearNorthSouthPole(Vector3 pos)
        {
            Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            relativeHeadPos = pos - headPos;
            float dot = Vector3.Dot(relativeHeadPos.normalized, Vector3.up);
            if (dot > 0.85f || dot < -0.85f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An existing entry is removed before it is re-added, so a repeated add never duplicates a
        /// callback and moves it to the end of the call order.
        /// </summary>
        public void AddStartDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (startDraggingCbs.Contains(inCb))
            {
                startDraggingCbs.Remove(inCb);
            }

            startDraggingCbs.Add(inCb);
        }

        public void AddStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startDraggingWithHandCbs.Contains(inCb))
            {
                startDraggingWithHandCbs.Remove(inCb);
            }

            startDraggingWithHandCbs.Add(inCb);
        }

        public void AddEndDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (endDraggingCbs.Contains(inCb))
            {
                endDraggingCbs.Remove(inCb);
            }

            endDraggingCbs.Add(inCb);
        }

        public void AddEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
            {
                endDraggingWithHandCbs.Remove(inCb);
            }

            endDraggingWithHandCbs.Add(inCb);
        }

        public void AddEndDraggingNotInPressDownWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if(endDraggingNotInPressDownWithHandCbs.Contains(inCb))
            {
                endDraggingNotInPressDownWithHandCbs.Remove(inCb);
            }

            endDraggingNotInPressDownWithHandCbs.Add(inCb);
        }

        /// <summary>
        /// Removing a callback that was never added does nothing. Because Add prevents duplicates,
        /// a single Remove fully detaches it.
        /// </summary>
        public void RemoveStartDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (startDraggingCbs.Contains(inCb))
            {
                startDraggingCbs.Remove(inCb);
            }
        }

        public void RemoveStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if(startDraggingWithHandCbs.Contains(inCb))
            {
                startDraggingWithHandCbs.Remove(inCb);
            }
        }

        public void RemoveEndDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (endDraggingCbs.Contains(inCb))
            {
                endDraggingCbs.Remove(inCb);
            }
        }

        public void RemoveEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
            {
                endDraggingWithHandCbs.Remove(inCb);
            }
        }

        public void RemoveEndDraggingNotInPressDownWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if(endDraggingNotInPressDownWithHandCbs.Contains(inCb))
            {
                endDraggingNotInPressDownWithHandCbs.Remove(inCb);
            }
        }

        /// <summary>
        /// Builds the up and down commands for one hand only when they are missing, so a repeated
        /// press reuses them. Each command's press callback is wired to this hand's depth-or-rotate
        /// handler.
        /// </summary>
        private void CreateDepthOrRotateXOperationCommand(Hand inHand)
        {
            Debug.Log("[ObjUserSphereDragHelper][CreateDepthOrRotateXOperationCommand][Enter] inHand : " + inHand);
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
                Debug.LogError("[ObjUserSphereDragHelper][CreateDepthOrRotateXOperationCommand] Unknown hand : " + inHand);
            }
            Debug.Log("[ObjUserSphereDragHelper][CreateDepthOrRotateXOperationCommand][Leave]");
        }

        /// <summary>
        /// Builds the right and left touchpad rotation commands for one hand when they are missing.
        /// Their press callbacks go to the Cb wrappers, which rotate by one step.
        /// </summary>
        private void CreateRotateYOperationCommand(Hand inHand)
        {
            Debug.Log("[ObjUserSphereDragHelper][CreateRotateYOperationCommand][Enter] inHand : " + inHand);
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
                Debug.LogError("[ObjUserSphereDragHelper][CreateRotateYOperationCommand] Unknown hand : " + inHand);
            }
            Debug.Log("[ObjUserSphereDragHelper][CreateRotateYOperationCommand][Leave]");
        }

        /// <summary>
        /// Unlike the other commands, the mode switch reacts on PressUpCallback, so isDepthMode
        /// toggles once per grip release.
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
                Debug.LogError("[ObjUserSphereDragHelper][CreateSwitchDepthOrRotateCommand] Unknown hand : " + inHand);
            }
        }

        /// <summary>
        /// In depth mode it pushes the radius out by one step. Otherwise it rotates the target one
        /// step about its own x axis, pivoting at this helper's position.
        /// </summary>
        private void IncreaseDepthOrRotateXCWForRightHand()
        {
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance + depthChangeStep);
            }
            else
            {
                // The helper's right vector in its own space feeds TransformVector on the target,
                // so the resulting direction is the target's local x axis in world space.
                Vector3 tempRotateAxis = this.transform.worldToLocalMatrix.MultiplyVector(this.transform.right);
                Vector3 tempRotateGlobalAxis = this.targetTransform.TransformVector(tempRotateAxis);
                (targetTransform).RotateAround(this.transform.position, tempRotateGlobalAxis, rotationStep);
                // The target moved, so the offset is rebuilt from the current ray point; otherwise
                // LateUpdate would subtract the old offset and undo the rotation's shift.
                dragPositionOffset = this.draggingHitPoint - targetTransform.position;
            }
        }

        /// <summary>
        /// Left-hand version of the increase handler, with the same depth and rotation steps.
        /// </summary>
        private void IncreaseDepthOrRotateXCWForLeftHand()
        {
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance + depthChangeStep);
            }
            else
            {
                Vector3 tempRotateAxis = this.transform.worldToLocalMatrix.MultiplyVector(this.transform.right);
                Vector3 tempRotateGlobalAxis = this.targetTransform.TransformVector(tempRotateAxis);
                (this.targetTransform).RotateAround(this.transform.position, tempRotateGlobalAxis, rotationStep);
                dragPositionOffset = this.draggingHitPoint - targetTransform.position;
            }
        }

        /// <summary>
        /// Mirror of the increase handler. The radius shrinks, down to the SetMenuDistance floor,
        /// or the target turns by a negative step about the same axis and pivot.
        /// </summary>
        private void DecreaseDepthOrRotateXCCWForRightHand()
        {
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance - depthChangeStep);
            }
            else
            {
                Vector3 tempRotateAxis = this.transform.worldToLocalMatrix.MultiplyVector(this.transform.right);
                Vector3 tempRotateGlobalAxis = this.targetTransform.TransformVector(tempRotateAxis);
                (targetTransform).RotateAround(this.transform.position, tempRotateGlobalAxis, -rotationStep);
                dragPositionOffset = this.draggingHitPoint - targetTransform.position;
            }
        }

        /// <summary>
        /// Left-hand version of the decrease handler.
        /// </summary>
        private void DecreaseDepthOrRotateXCCWForLeftHand()
        {
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance - depthChangeStep);
            }
            else
            {
                Vector3 tempRotateAxis = this.transform.worldToLocalMatrix.MultiplyVector(this.transform.right);
                Vector3 tempRotateGlobalAxis = this.targetTransform.TransformVector(tempRotateAxis);
                (targetTransform).RotateAround(this.transform.position, tempRotateGlobalAxis, -rotationStep);
                dragPositionOffset = this.draggingHitPoint - targetTransform.position;
            }
        }

        /// <summary>
        /// The touchpad command turns the target by one negative step about world up, through the
        /// target position plus localDragStartPointOnTarget.
        /// </summary>
        private void RotateLocalYClockwiseForRightHandCb()
        {
            RotateGolbalYClockwiseForRightHand(1);
        }

        /// <summary>
        /// Used by the fist gesture. It turns by a negative angle scaled by inSpeedMag. Without
        /// isRotateInLocal, the axis is world up expressed in the target's local space and the
        /// pivot is offset by localDragStartPointOnTarget. With it, the turn is about world up
        /// through the target's own position.
        /// </summary>
        private void RotateLocalYClockwiseForRightHand(float inSpeedMag)
        {
            Vector3 tempRotateAxis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 tempRotateGlobalCenter = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal)
            {
                tempRotateAxis = Vector3.up;
                tempRotateGlobalCenter = targetTransform.position;
            }
            (targetTransform).RotateAround(tempRotateGlobalCenter, tempRotateAxis, -rotationStep * inSpeedMag);
        }

        /// <summary>
        /// World-up rotation through the offset pivot, with no isRotateInLocal option. The negative
        /// sign matches the fist-driven clockwise method.
        /// </summary>
        private void RotateGolbalYClockwiseForRightHand(float inSpeedMag)
        {
            Vector3 tempRotateAxis = Vector3.up;
            Vector3 tempRotateGlobalCenter = targetTransform.position + localDragStartPointOnTarget;
            (targetTransform).RotateAround(tempRotateGlobalCenter, tempRotateAxis, -rotationStep * inSpeedMag);
        }

        /// <summary>
        /// Left-hand touchpad wrapper, identical to the right-hand one: one negative step about
        /// world up.
        /// </summary>
        private void RotateLocalYClockwiseForLeftHandCb()
        {
            RotateGlobalYClockwiseForLeftHand(1);
        }

        /// <summary>
        /// Left-hand fist rotation, identical in axis and pivot choice to the right-hand version.
        /// </summary>
        private void RotateLocalYClockwiseForLeftHand(float inSpeedMag)
        {
            Vector3 tempRotateAxis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 tempRotateGlobalCenter = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal)
            {
                tempRotateAxis = Vector3.up;
                tempRotateGlobalCenter = targetTransform.position;
            }
            (targetTransform).RotateAround(tempRotateGlobalCenter, tempRotateAxis, -rotationStep * inSpeedMag);
        }

        /// <summary>
        /// Left-hand world-up rotation by a negative angle, used by the touchpad wrapper.
        /// </summary>
        private void RotateGlobalYClockwiseForLeftHand(float inSpeedMag)
        {
            Vector3 tempRotateAxis = Vector3.up;
            Vector3 tempRotateGlobalCenter = targetTransform.position + localDragStartPointOnTarget;
            (targetTransform).RotateAround(tempRotateGlobalCenter, tempRotateAxis, -rotationStep * inSpeedMag);
        }

        /// <summary>
        /// Positive counterpart of the clockwise wrapper: one positive step about world up.
        /// </summary>
        private void RotateLocalYCounterClockwiseForRightHandCb()
        {
            RotateGlobalYCounterClockwiseForRightHand(1);
        }

        /// <summary>
        /// Same axis and pivot rules as the clockwise version, but with a positive angle. The fist
        /// update calls it when the hand moves toward the head's right.
        /// </summary>
        private void RotateLocalYCounterClockwiseForRightHand(float inSpeedMag)
        {
            Vector3 tempRotateAxis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 tempRotateGlobalCenter = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal)
            {
                tempRotateAxis = Vector3.up;
                tempRotateGlobalCenter = targetTransform.position;
            }
            (targetTransform).RotateAround(tempRotateGlobalCenter, tempRotateAxis, rotationStep * inSpeedMag);
        }

        /// <summary>
        /// World-up rotation by a positive angle through the offset pivot.
        /// </summary>
        private void RotateGlobalYCounterClockwiseForRightHand(float inSpeedMag)
        {
            Vector3 tempRotateAxis = Vector3.up;
            Vector3 tempRotateGlobalCenter = targetTransform.position + localDragStartPointOnTarget;
            (targetTransform).RotateAround(tempRotateGlobalCenter, tempRotateAxis, rotationStep * inSpeedMag);
        }

        /// <summary>
        /// Left-hand touchpad wrapper for the positive world-up step.
        /// </summary>
        private void RotateLocalYCounterClockwiseForLeftHandCb()
        {
            RotateGlobalYCounterClockwiseForLeftHand(1);
        }

        /// <summary>
        /// Left-hand fist rotation with a positive angle.
        /// </summary>
        private void RotateLocalYCounterClockwiseForLeftHand(float inSpeedMag)
        {
            Vector3 tempRotateAxis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 tempRotateGlobalCenter = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal)
            {
                tempRotateAxis = Vector3.up;
                tempRotateGlobalCenter = targetTransform.position;
            }
            (targetTransform).RotateAround(tempRotateGlobalCenter, tempRotateAxis, rotationStep * inSpeedMag);
        }

        /// <summary>
        /// Left-hand world-up rotation by a positive angle.
        /// </summary>
        private void RotateGlobalYCounterClockwiseForLeftHand(float inSpeedMag)
        {
            Vector3 tempRotateAxis = Vector3.up;
            Vector3 tempRotateGlobalCenter = targetTransform.position + localDragStartPointOnTarget;
            (targetTransform).RotateAround(tempRotateGlobalCenter, tempRotateAxis, rotationStep * inSpeedMag);
        }

        /// <summary>
        /// Both hands' grip commands toggle the same shared flag, so the mode is per helper, not
        /// per hand.
        /// </summary>
        private void SwitchDepthOrRotateCommandForRightHand()
        {
            isDepthMode = !isDepthMode;
            Debug.Log("[ObjUserSphereDragHelper][SwitchDepthOrRotateCommandForRightHand] isDepthMode : " + isDepthMode);
        }

        private void SwitchDepthOrRotateCommandForLeftHand()
        {
            isDepthMode = !isDepthMode;
            Debug.Log("[ObjUserSphereDragHelper][SwitchDepthOrRotateCommandForLeftHand] isDepthMode : " + isDepthMode);
        }

        /// <summary>
        /// Unsubscribes and nulls one hand's depth commands and clears that hand's registered flag.
        /// It does not unregister them from the hot key manager, so callers must do that first.
        /// </summary>
        private void DestroyOperateDepthOrRotateXCommands(Hand inHand)
        {
            Debug.Log("[ObjUserSphereDragHelper][DestroyOperateDepthOrRotateXCommands][Enter] inHand : " + inHand);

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
                Debug.LogError("[ObjUserSphereDragHelper][DestroyOperateDepthOrRotateXCommands] Unknown hand : " + inHand);
            }
            Debug.Log("[ObjUserSphereDragHelper][DestroyOperateDepthOrRotateXCommands][Leave]");
        }

        /// <summary>
        /// Same teardown for the rotation commands, including clearing the registered flag.
        /// </summary>
        private void DestroyOperateRotateYCommands(Hand inHand)
        {
            Debug.Log("[ObjUserSphereDragHelper][DestroyOperateRotateYCommands][Enter] inHand : " + inHand);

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
                Debug.LogError("[ObjUserSphereDragHelper][DestroyOperateRotateYCommands] Unknown hand : " + inHand);
            }

            Debug.Log("[ObjUserSphereDragHelper][DestroyOperateRotateYCommands][Leave]");
        }

        /// <summary>
        /// Teardown for the grip mode-switch command. It leaves the registered flag alone because
        /// the other Destroy calls already clear it.
        /// </summary>
        private void DestroySwitchDepthOrRotateCommands(Hand inHand)
        {
            Debug.Log("[ObjUserSphereDragHelper][DestroySwitchDepthOrRotateCommands][Enter] inHand : " + inHand);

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
                Debug.LogError("[ObjUserSphereDragHelper][DestroySwitchDepthOrRotateCommands] Unknown hand : " + inHand);
            }

            Debug.Log("[ObjUserSphereDragHelper][DestroySwitchDepthOrRotateCommands][Leave]");
        }

        /// <summary>
        /// Milliseconds since the fixed reference instant, truncated to a long. Only differences
        /// are used, against holdGripTimeSpan times 1000.
        /// </summary>
        private long GetTimeStampInMiliSec()
        {
            return (long)(DateTime.UtcNow - timeOf1970).TotalMilliseconds;
        }

        private void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled)
        {
        }

        private void SetTeleportEnableOnPac(bool inEnable)
        {
        }

        /// <summary>
        /// Creates a fist checker for the right hand with any orientation and registers it with the
        /// hand-tracking manager. The detect start, update and end steps map to fist start,
        /// per-frame rotation and fist release.
        /// </summary>
        private void RegisterRightHandMakeFistGestureCommand()
        {
            if (isHandTrackingCmdForRightHandRegistered)
            {
                // Prevent from registering it repeatedly
                return;
            }

            Debug.Log("[ObjUserSphereDragHelper][RegisterRightHandMakeFistGestureCommand]");

            rightHandGestureCmd = new PDSUiZoomHandGestureCommand();
            rightHandGestureCmd.AddCbOnGestureDetectStart(OnUserRightHandMakeFist);
            rightHandGestureCmd.AddCbOnGestureDetectUpdate(OnUserRightHandMakeFistUpdate);
            rightHandGestureCmd.AddCbOnGestureDetectEnd(OnUserRightHandReleaseFist);

            pdsUiContentGestureCheckerForRightHand = new GestureChecker(
                    GestureType.Fist,
                    GestureChecker.HandMode.Right,
                    GestureChecker.HandOrientation.Any,
                    rightHandGestureCmd);
            VRMeetingHandTrackingManager.instance.RegisterGestureChecker(pdsUiContentGestureCheckerForRightHand);
            isHandTrackingCmdForRightHandRegistered = true;

            Debug.Log("[ObjUserSphereDragHelper][RegisterRightHandMakeFistGestureCommand] isHandTrackingRotateCmdForRightHandRegistered : " + isHandTrackingCmdForRightHandRegistered);
        }

        /// <summary>
        /// Left-hand counterpart. The checker uses HandMode.Left and the left fist handlers.
        /// </summary>
        private void RegisterLeftHandMakeFistGestureCommand()
        {
            if (isHandTrackingCmdForLeftHandRegistered)
            {
                // Prevent from registering it repeatedly
                return;
            }

            Debug.Log("[ObjUserSphereDragHelper][RegisterLeftHandMakeFistGestureCommand]");

            leftHandGestureCmd = new PDSUiZoomHandGestureCommand();
            leftHandGestureCmd.AddCbOnGestureDetectStart(OnUserLeftHandMakeFist);
            leftHandGestureCmd.AddCbOnGestureDetectUpdate(OnUserLeftHandMakeFistUpdate);
            leftHandGestureCmd.AddCbOnGestureDetectEnd(OnUserLeftHandReleaseFist);

            pdsUiContentGestureCheckerForLeftHand = new GestureChecker(
                    GestureType.Fist,
                    GestureChecker.HandMode.Left,
                    GestureChecker.HandOrientation.Any,
                    leftHandGestureCmd);
            VRMeetingHandTrackingManager.instance.RegisterGestureChecker(pdsUiContentGestureCheckerForLeftHand);
            isHandTrackingCmdForLeftHandRegistered = true;

            Debug.Log("[ObjUserSphereDragHelper][RegisterLeftHandMakeFistGestureCommand] isHandTrackingRotateCmdForLeftHandRegistered : " + isHandTrackingCmdForLeftHandRegistered);
        }

        /// <summary>
        /// Does nothing if no checker is registered. Otherwise it runs the unregister coroutine
        /// with no delay, or with half a second when inImmediate is false.
        /// </summary>
        private void UnregisterRightHandMakeFistGestureCommand(bool inImmediate)
        {
            if (!isHandTrackingCmdForRightHandRegistered)
            {
                return;
            }

            // Unity cannot start coroutines on an inactive object, so the enumerator is stepped
            // once by hand. With a zero delay the wait loop is skipped and that single step
            // performs the whole unregister.
            if (inImmediate && !isActiveAndEnabled)
            {
                DelayUnregRightHandMakeFistCmd(0.0f).MoveNext();
            }
            else if (inImmediate)
            {
                StartCoroutine(DelayUnregRightHandMakeFistCmd(0.0f));
            }
            else
            {
                StartCoroutine(DelayUnregRightHandMakeFistCmd(0.5f));
            }
        }

        /// <summary>
        /// Waits up to inDelay of unscaled time, then unregisters the checker unless a fist is
        /// active or the checker has been replaced. For example, with a 0.5 s delay, a fist at 0.08
        /// s pushes the timer to 0.58, the loop ends, and the checker stays.
        /// </summary>
        private IEnumerator DelayUnregRightHandMakeFistCmd(float inDelay)
        {
            float tempTimer = 0.0f;
            // The checker is captured at start, so a coroutine left over from an earlier request
            // will not remove a checker registered later.
            GestureChecker tempChecker = pdsUiContentGestureCheckerForRightHand;
            while (tempTimer < inDelay)
            {
                tempTimer += Time.unscaledDeltaTime;
                // Adding the full delay ends the wait on the next pass; the final check then sees
                // the fist and keeps the checker.
                if (isRightHandMakeFist)
                {
                    tempTimer += inDelay;
                }
                yield return null;
            }

            Debug.Log("[ObjUserSphereDragHelper][DelayUnregRightHandMakeFistCmd] isRightHandMakeFist : " + isRightHandMakeFist);
            // Clearing the command's callbacks as well as unregistering means the handlers cannot
            // fire again through a reference kept elsewhere.
            if (!isRightHandMakeFist && null != tempChecker && tempChecker == pdsUiContentGestureCheckerForRightHand)
            {
                VRMeetingHandTrackingManager.instance.UnregisterGestureChecker(pdsUiContentGestureCheckerForRightHand);
                pdsUiContentGestureCheckerForRightHand = null;
                rightHandGestureCmd.ClearAllCbs();
                rightHandGestureCmd = null;
                isHandTrackingCmdForRightHandRegistered = false;
            }
        }

        /// <summary>
        /// Left-hand counterpart of the right-hand unregister, with the same inactive, immediate
        /// and delayed paths.
        /// </summary>
        private void UnregisterLeftHandMakeFistGestureCommand(bool inImmediate)
        {
            if (!isHandTrackingCmdForLeftHandRegistered)
            {
                return;
            }

            if (inImmediate && !isActiveAndEnabled)
            {
                DelayUnregLeftHandMakeFistCmd(0.0f).MoveNext();
            }
            else if (inImmediate)
            {
                StartCoroutine(DelayUnregLeftHandMakeFistCmd(0.0f));
            }
            else
            {
                StartCoroutine(DelayUnregLeftHandMakeFistCmd(0.5f));
            }
        }

        /// <summary>
        /// Left-hand delayed unregister with the same timer, fist and identity checks.
        /// </summary>
        private IEnumerator DelayUnregLeftHandMakeFistCmd(float inDelay)
        {
            float tempTimer = 0.0f;
            GestureChecker tempChecker = pdsUiContentGestureCheckerForLeftHand;
            while (tempTimer < inDelay)
            {
                tempTimer += Time.unscaledDeltaTime;
                if (isLeftHandMakeFist)
                {
                    tempTimer += inDelay;
                }
                yield return null;
            }

            Debug.Log("[ObjUserSphereDragHelper][DelayUnregLeftHandMakeFistCmd] isLeftHandMakeFist : " + isLeftHandMakeFist);
            if (!isLeftHandMakeFist && null != tempChecker && tempChecker == pdsUiContentGestureCheckerForLeftHand)
            {
                VRMeetingHandTrackingManager.instance.UnregisterGestureChecker(pdsUiContentGestureCheckerForLeftHand);
                pdsUiContentGestureCheckerForLeftHand = null;
                leftHandGestureCmd.ClearAllCbs();
                leftHandGestureCmd = null;
                isHandTrackingCmdForLeftHandRegistered = false;
            }
        }

        /// <summary>
        /// A fist turns the grab into rotation. It records the hand ray position as the neutral
        /// point, blocks dragging, moves the pivot offset down the local y, and ends the current
        /// drag.
        /// </summary>
        private void OnUserRightHandMakeFist()
        {
            Debug.Log("[ObjUserSphereDragHelper][OnUserRightHandMakeFist][Enter]");

            isRightHandMakeFist = true;
            rightHandMakeFistInitPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
            // Set before StopDragging, so LateUpdate and the press handlers stay idle until the
            // fist is released.
            allowDrag = false;

            localDragStartPointOnTarget = new Vector3(0.0f, -0.28f, 0.0f);

            // isRightHandMakeFist is already true here, so the fist unregister inside StopDragging
            // leaves this checker registered.
            StopDragging(Hand.RIGHT);

            Debug.Log("[ObjUserSphereDragHelper][OnUserRightHandMakeFist][Leave]");
        }

        /// <summary>
        /// Projects the hand ray position onto a plane through the neutral point facing the head,
        /// then takes its component along the head's right. Anything beyond 1 mm rotates the
        /// target, at a rate proportional to the offset.
        /// </summary>
        private void OnUserRightHandMakeFistUpdate()
        {
            Vector3 tempResDirection = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position - rightHandMakeFistInitPos).normalized;
            Plane tempPlane = new Plane(tempResDirection, rightHandMakeFistInitPos);
            Vector3 tempCurProjectPoint = tempPlane.ClosestPointOnPlane(HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position) - rightHandMakeFistInitPos;
            float tempHorizontal = Vector3.Dot(tempCurProjectPoint, VRSystem.instance.HmdManager.CameraHeadObj.transform.right);

            // For example, a 0.04 m offset to the right gives a speed of 0.2, so with rotationStep
            // 1 the target turns 0.2 degrees per update. This repeats every update while the hand
            // stays offset.
            if (tempHorizontal > 0.001f)
            {
                RotateLocalYCounterClockwiseForRightHand(5.0f * Mathf.Abs(tempHorizontal));
            }
            else if(tempHorizontal < -0.001f)
            {
                RotateLocalYClockwiseForRightHand(5.0f * Mathf.Abs(tempHorizontal));
            }
            else
            {
                Debug.Log("[ObjUserSphereDragHelper][OnUserRightHandMakeFistUpdate] on center");
            }
        }

        /// <summary>
        /// Clears the neutral point and fist flag, re-enables dragging, and unregisters the checker
        /// at once. The fist flag is now false, so the coroutine removes it.
        /// </summary>
        private void OnUserRightHandReleaseFist()
        {
            Debug.Log("[ObjUserSphereDragHelper][OnUserRightHandReleaseFist][Enter]");
            rightHandMakeFistInitPos = Vector3.zero;
            isRightHandMakeFist = false;
            allowDrag = true;
            UnregisterRightHandMakeFistGestureCommand(true);
            Debug.Log("[ObjUserSphereDragHelper][OnUserRightHandReleaseFist][Leave]");
        }

        /// <summary>
        /// Left-hand fist start, with the same neutral-point, pivot and drag-stop steps as the
        /// right hand.
        /// </summary>
        private void OnUserLeftHandMakeFist()
        {
            Debug.Log("[ObjUserSphereDragHelper][OnUserLeftHandMakeFist][Enter]");
            isLeftHandMakeFist = true;
            leftHandMakeFistInitPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
            allowDrag = false;

            localDragStartPointOnTarget = new Vector3(0.0f, -0.28f, 0.0f);

            StopDragging(Hand.LEFT);

            Debug.Log("[ObjUserSphereDragHelper][OnUserLeftHandMakeFist][Leave]");
        }

        /// <summary>
        /// Left-hand fist update using the left hand ray, with the same 1 mm dead zone and speed
        /// factor of 5.
        /// </summary>
        private void OnUserLeftHandMakeFistUpdate()
        {
            Vector3 tempResDirection = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position - leftHandMakeFistInitPos).normalized;
            Plane tempPlane = new Plane(tempResDirection, leftHandMakeFistInitPos);
            Vector3 tempCurProjectPoint = tempPlane.ClosestPointOnPlane(HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position) - leftHandMakeFistInitPos;
            float tempHorizontal = Vector3.Dot(tempCurProjectPoint, VRSystem.instance.HmdManager.CameraHeadObj.transform.right);

            if (tempHorizontal > 0.001f)
            {
                RotateLocalYCounterClockwiseForLeftHand(5.0f * Mathf.Abs(tempHorizontal));
            }
            else if (tempHorizontal < -0.001f)
            {
                RotateLocalYClockwiseForLeftHand(5.0f * Mathf.Abs(tempHorizontal));
            }
            else
            {
                Debug.Log("[ObjUserSphereDragHelper][OnUserLeftHandMakeFistUpdate] on center");
            }
        }

        /// <summary>
        /// Left-hand fist release. It restores dragging and unregisters the left checker at once.
        /// </summary>
        private void OnUserLeftHandReleaseFist()
        {
            Debug.Log("[ObjUserSphereDragHelper][OnUserLeftHandReleaseFist][Enter]");
            leftHandMakeFistInitPos = Vector3.zero;
            isLeftHandMakeFist = false;
            allowDrag = true;
            UnregisterLeftHandMakeFistGestureCommand(true);
            Debug.Log("[ObjUserSphereDragHelper][OnUserLeftHandReleaseFist][Leave]");
        }

        //应用程序暂停时清除拖拽状态
        void OnApplicationPause(bool inPause)
        {
            Debug.Log("[ObjUserSphereDragHelper][OnApplicationPause][Enter]");
            // Only a pause during an active drag does anything. Resuming, or pausing while idle,
            // leaves the state unchanged.
            if (isDragging&& inPause)
            {
                Debug.Log("[ObjUserSphereDragHelper][OnApplicationPause] inPause : " + inPause + ", isDragging : " + isDragging
                    + ", user suspend when dragging window, force end drag this window");
                // isDragging is cleared before StopDragging, which clears it through OnDragEnd
                // only when dragObj is still set.
                isDragging = false;
                StopDragging(this.currentDraggingHand);
                UnregisterRightHandMakeFistGestureCommand(true);
                UnregisterLeftHandMakeFistGestureCommand(true);
            }
            Debug.Log("[ObjUserSphereDragHelper][OnApplicationPause][Leave]");
        }

        /// <summary>
        /// Reused buffer of downward hit points, cleared on each call, holding at most two entries.
        /// </summary>
        private List<Vector3> hitPoints = new List<Vector3>();
        /// <summary>
        /// Finds the teleport surface under the target. It casts down on the Teleport layer from 10
        /// units above the target, then casts again from 0.5 below that hit to find a second
        /// surface. Of the hits, it keeps the one nearest the head in height that lies below the
        /// head. It returns zero when there is no plate root or no suitable hit.
        /// </summary>
        private Vector3 GetCurProjectedTeleportArea()
        {
            if(null != plateRootTransform)
            {
                hitPoints.Clear();
                // The mask is computed on the first call and cached, so NameToLayer runs only
                // once.
                if(maskForCheckTeleportCollider == 0)
                {
                    maskForCheckTeleportCollider = 1 << LayerMask.NameToLayer("Teleport");
                }
                RaycastHit[] results = new RaycastHit[1];
                if (Physics.RaycastNonAlloc(new Ray(targetTransform.position + new Vector3(0.0f, 10.0f, 0.0f), Vector3.down),
                    results, 1000.0f, maskForCheckTeleportCollider) > 0)
                {
                    hitPoints.Add(results[0].point);

                    RaycastHit[] anotherResults = new RaycastHit[1];
                    // Starting 0.5 below the first hit skips that collider and finds the next
                    // Teleport surface beneath it, if one exists.
                    if (Physics.RaycastNonAlloc(new Ray(results[0].point + new Vector3(0.0f, -0.5f, 0.0f), Vector3.down),
                        anotherResults, 1000.0f, maskForCheckTeleportCollider) > 0)
                    {
                        hitPoints.Add(anotherResults[0].point);
                    }
                }

                if(hitPoints.Count > 0)
                {
                    float tempMinYDistance = float.MaxValue;
                    Vector3 tempRes = Vector3.zero;
                    Vector3 tempPlayerPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                    for (int i = 0; i < hitPoints.Count; i++)
                    {
                        float tempDistance = Mathf.Abs(tempPlayerPos.y - hitPoints[i].y);
                        // A hit at or above head height is rejected, so a ceiling-like surface on
                        // the Teleport layer never becomes the floor used for the lift.
                        if(tempDistance < tempMinYDistance && tempPlayerPos.y > hitPoints[i].y)
                        {
                            tempMinYDistance = tempDistance;
                            tempRes = hitPoints[i];
                        }   
                    }
                    return tempRes;
                }
            }
            // Callers treat this zero vector as "no surface" and skip the lift.
            return Vector3.zero;
        }
    }
}
