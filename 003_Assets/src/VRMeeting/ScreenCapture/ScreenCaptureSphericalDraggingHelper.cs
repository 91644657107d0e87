using System.Collections;
using System.Collections.Generic;
using CallbackDefs;
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using VRMeeting.Commands;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.HandTracking;
using VRMeeting.Tools.HandTracking;
using VRMeeting.HandTracking;
using System;


/// <summary>
///  ScreenCaptureSphericalDraggingHelper 修改自
///  VRMeeting.PDS.UI.PDSUiSphericalDraggingHelper.cs
/// </summary>
namespace VRMeeting.ScreenCapture{
    public class ScreenCaptureSphericalDraggingHelper : MonoBehaviour
    {
        [SerializeField] float depthChangeStep = 0.01f;
        [SerializeField] float rotationStep = 1f;
        [SerializeField] Transform targetTransform = null;
        [SerializeField] float minMenuDistance = 0.5f;
        [SerializeField] float moveTowardDistanceWhenStartDragging = 0.02f;
        [SerializeField] Transform plateRootTransform = null;
        [SerializeField] float plateRootTransformRadius = 0.36f;
        [SerializeField] float thresholdToTeleportCollider = 0.33f;

        Vector3 relativeHeadPos = -Vector3.forward;
        float menuDistance = 1;

        public float MoveTowardDistanceWhenStartDragging {
            get { return moveTowardDistanceWhenStartDragging; }
            set { moveTowardDistanceWhenStartDragging = value; }
        }

        Vector3 dragPositionOffset = Vector3.zero;
        public Vector3 DragPositionOffset {
            get { return dragPositionOffset; }
            set { dragPositionOffset = value; }
        }

        List<VoidDelegate> startDraggingCbs = new List<VoidDelegate>();
        List<VoidDelegate> endDraggingCbs = new List<VoidDelegate>();

        List<ObjDelegate> startDraggingWithHandCbs = new List<ObjDelegate>();
        List<ObjDelegate> endDraggingWithHandCbs = new List<ObjDelegate>();
        List<ObjDelegate> endDraggingNotInPressDownWithHandCbs = new List<ObjDelegate>();

        long gripPressDownForRightTimeStamp = 0;
        long gripPressDownForLeftTimeStamp = 0;
        const float holdGripTimeSpan = 1f;
        GameObject dragObj = null;

        float hitOffsetLen = 0;
        float hitPointDistance;

        bool isDepthMode = true;

        bool isDragged = false;
        public bool IsDragged
        {
            get { return isDragged; }
            set { isDragged = value; }
        }

        bool isDragging = false;
        public bool IsDragging
        {
            get { return isDragging; }
        }

        CommonComponent.Hand currentDraggingHand;
        public CommonComponent.Hand CurrentDraggingHand
        {
            get { return currentDraggingHand; }
        }

        Vector3 draggingHitPoint;
        Vector3 localDragStartPointOnTarget;

        #region Menu Operation commands
        ObjDragRotateLocalYClockwiseCommand rotateLocalYClockwiseCmdForRightHand;
        ObjDragRotateLocalYCounterClockwiseCommand rotateLocalYCounterClockwiseCmdForRightHand;

        ObjDragIncreaseDepthCommand incDepthOrRotateXCWCmdForRightHand;
        ObjDragDecreaseDepthCommand decDepthOrRotateXCCWCmdForRightHand;

        ObjDragSwitchDepthOrRotateModeCommand switchDepthOrRotateCmdForRightHand;

        ObjDragRotateLocalYClockwiseCommand rotateLocalYClockwiseCmdForLeftHand;
        ObjDragRotateLocalYCounterClockwiseCommand rotateLocalYCounterClockwiseCmdForLeftHand;

        ObjDragIncreaseDepthCommand incDepthOrRotateXCWCmdForLeftHand;
        ObjDragDecreaseDepthCommand decDepthOrRotateXCCWCmdForLeftHand;

        ObjDragSwitchDepthOrRotateModeCommand switchDepthOrRotateCmdForLeftHand;

        bool isDepthAndRotateCommandForRightHandRegistered = false;
        bool isDepthAndRotateCommandForLeftHandRegistered = false;

        [SerializeField] bool isRotateInLocal = false;
        #endregion

        #region Hand Tracking
        bool disableDragByHandTracking = false;
        bool isHandTrackingCmdForRightHandRegistered = false;
        bool isHandTrackingCmdForLeftHandRegistered = false;

        PDSUiZoomHandGestureCommand rightHandGestureCmd = null;
        PDSUiZoomHandGestureCommand leftHandGestureCmd = null;

        bool isRightHandMakeFist = false;
        bool isLeftHandMakeFist = false;

        GestureChecker pdsUiContentGestureCheckerForRightHand = null;
        GestureChecker pdsUiContentGestureCheckerForLeftHand = null;

        Vector3 rightHandMakeFistInitPos = Vector3.zero;
        Vector3 leftHandMakeFistInitPos = Vector3.zero;
        #endregion

        bool allowDrag = true;
        public bool AllowDrag
        {
            get
            {
                Debug.Log("[ScreenCaptureSphericalDraggingHelper] return allowDrag : " + allowDrag);
                return allowDrag;
            }
            set
            {
                allowDrag = value;
                Debug.Log("[ScreenCaptureSphericalDraggingHelper] set allowDrag : " + allowDrag);
            }
        }

        public bool DisableDragByHandTracking
        {
            set
            {
                disableDragByHandTracking = value;
            }
        }

        #region Unity 基础函数
        void OnEnable()
        {
            IControllerManager manager = (VRSystem.instance.RightControllerManager.isDominantHand) ? VRSystem.instance.RightControllerManager : VRSystem.instance.LeftControllerManager;
            if (null != manager && VRControllerRenderModelType.Phone == manager.GetRenderModelType())
            {
                Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnEnable] it's PAC controller, enlarge the move step");
                depthChangeStep = 0.025f;
            }
        }

        void ResetPosition()
        {
            Vector3 vec = VRSystem.instance.HmdManager.CameraHeadObj.transform.position - transform.position;
            relativeHeadPos = vec;
            menuDistance = vec.magnitude;

            isDragged = false;
            isDragging = false;
        }

        public void OnButtonPressDown(Hand inHand, InputInfo inInfo)
        {
            if ((Hand.RIGHT == inHand && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsRightHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID()))
                || (Hand.LEFT == inHand && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsLeftHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID()))) {
                return;
            }
            if (!allowDrag) {
                return;
            }
            if (isRightHandMakeFist || isLeftHandMakeFist) {
                return;
            }

            bool isHandTracking = false;
            if (Hand.RIGHT == inHand && null == inInfo.RightControl.controlManager && null != inInfo.RightControl.handManager) {
                isHandTracking = true;
                Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] hand tracking, right");
            }
            if (Hand.LEFT == inHand && null == inInfo.LeftControl.controlManager && null != inInfo.LeftControl.handManager) {
                isHandTracking = true;
                Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] hand tracking, left");
            }

            if (isDragging) {
                if (currentDraggingHand != inHand) {
                    return;
                }

                long curTimeStamp = GetTimeStampInMiliSec();

                bool tempNeedRelease = false;
                if (inHand == Hand.RIGHT) {
                    tempNeedRelease = (curTimeStamp - gripPressDownForRightTimeStamp) > holdGripTimeSpan * 1000;
                } else if (inHand == Hand.LEFT) {
                    tempNeedRelease = (curTimeStamp - gripPressDownForLeftTimeStamp) > holdGripTimeSpan * 1000;
                } else {
                    Debug.LogError("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] Unknown hand : " + inHand.ToString());
                    tempNeedRelease = true;
                }
#if UNITY_EDITOR
                    if (UnityEditor.EditorApplication.isPlaying) {
                        tempNeedRelease = true;
                    }
#endif
                Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] tempNeedRelease : " + tempNeedRelease);

                if (tempNeedRelease) {
                    gripPressDownForRightTimeStamp = 0;
                    gripPressDownForLeftTimeStamp = 0;

                    if (inHand == Hand.RIGHT) {
                        if (isDepthAndRotateCommandForRightHandRegistered) {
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
                            try {
                                if (null != targetTransform) {
                                    Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] Unreg touchpad 4 way command for right hand, targetTransform : " + targetTransform.name + ", goid : " + targetTransform.gameObject.GetInstanceID());
                                }
                            } catch (System.Exception ex) {
                                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] exception : " + ex.Message);
                            }
                        }
                    } else if (inHand == Hand.LEFT) {
                        if (isDepthAndRotateCommandForLeftHandRegistered) {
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
                            try {
                                if (null != targetTransform) {
                                    Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] Unreg touchpad 4 way command for left hand, targetTransform : " + targetTransform.name + ", goid : " + targetTransform.gameObject.GetInstanceID());
                                }
                            } catch (System.Exception ex) {
                                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] exception : " + ex.Message);
                            }
                        }
                    }

                    GrabMenuEndEvent ge = new GrabMenuEndEvent(inHand);
                    EventBus.TriggerEvent(ge);

                    OnDragEndOnlyWhenPressUp();
                    OnDragEnd();
                    if (!isRightHandMakeFist) {
                        UnregisterRightHandMakeFistGestureCommand(false);
                    }
                    if (!isLeftHandMakeFist) {
                        UnregisterLeftHandMakeFistGestureCommand(false);
                    }
                    isDepthMode = true;

                    UiStopDragEvent e1 = new UiStopDragEvent(targetTransform.gameObject, inHand);
                    EventBus.TriggerEvent(e1);
                }
            } else {
                OnDragEnd();
                ResetPosition();
                if (!isRightHandMakeFist) {
                    UnregisterRightHandMakeFistGestureCommand(true);
                }
                if (!isLeftHandMakeFist) {
                    UnregisterLeftHandMakeFistGestureCommand(true);
                }
                //============================
                // Hand tracking ? stop:continue 
                //=============================
                if (isHandTracking && disableDragByHandTracking) {
                    Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] Skip for hand tracking hand: " + inHand);
                    return;
                }

                GrabMenuStartEvent e = new GrabMenuStartEvent(inHand);
                EventBus.TriggerEvent(e);

                // trigger event that pressed this dragging object before start drag this object
                {
                    DraggableUiPressedEvent de = new DraggableUiPressedEvent(this.targetTransform.gameObject);
                    EventBus.TriggerEvent(de);
                }

                // trigger event that start drag
                {
                    UiStartDragEvent sde = new UiStartDragEvent(this.targetTransform.gameObject, inHand);
                    EventBus.TriggerEvent(sde);
                }

                ControllerInfo curInfo = MenuUtil.GetControlOfHand(inHand, inInfo);
                if(isHandTracking){
                    if(Hand.RIGHT == inHand){
                        dragObj = inInfo.RightControl.handManager.HandRayObj;
                        RegisterRightHandMakeFistGestureCommand();
                    }else if(Hand.LEFT == inHand){
                        dragObj = inInfo.LeftControl.handManager.HandRayObj;
                        RegisterLeftHandMakeFistGestureCommand();
                    }
                }else{
                    if (Hand.RIGHT == inHand) {
                        dragObj = inInfo.RightControl.controlManager.ControllerObj;
                    } else if (Hand.LEFT == inHand) {
                        dragObj = inInfo.LeftControl.controlManager.ControllerObj;
                    }
                }

                if (Hand.RIGHT == inHand) {
                    gripPressDownForRightTimeStamp = GetTimeStampInMiliSec();
                    gripPressDownForLeftTimeStamp = 0;

                    if (!isDepthAndRotateCommandForRightHandRegistered) {
                        // right hand command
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

                            try {
                                if (null != targetTransform) {
                                    Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] Reg touchpad 4 way command for right hand, targetTransform : " + targetTransform.name + ", goid : " + targetTransform.gameObject.GetInstanceID());
                                }
                            } catch (System.Exception ex) {
                                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] exception : " + ex.Message);
                            }
                        }
                    }
                } else if (Hand.LEFT == inHand) {
                    gripPressDownForLeftTimeStamp = GetTimeStampInMiliSec();
                    gripPressDownForRightTimeStamp = 0;

                    if (!isDepthAndRotateCommandForLeftHandRegistered) {
                        // left hand command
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

                            try {
                                if (null != targetTransform) {
                                    Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] Reg touchpad 4 way command for left hand, targetTransform : " + targetTransform.name + ", goid : " + targetTransform.gameObject.GetInstanceID());
                                }
                            } catch (System.Exception ex) {
                                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][OnButtonPressDown] exception : " + ex.Message);
                            }
                        }
                    }
                }

                if (startDraggingWithHandCbs != null) {
                    for (int i = 0; i < startDraggingWithHandCbs.Count; i++) {
                        if (startDraggingWithHandCbs[i] != null) {
                            startDraggingWithHandCbs[i](inHand);
                        }
                    }
                }

                if (curInfo.raycastHit != null) {
                    Vector3 rayStartPos = curInfo.raycastHit.Value.point;
                    draggingHitPoint = rayStartPos;
                    localDragStartPointOnTarget = targetTransform.InverseTransformPoint(draggingHitPoint);
                    dragPositionOffset = (rayStartPos - targetTransform.position);
                    hitOffsetLen = dragPositionOffset.magnitude;
                    hitPointDistance = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position - rayStartPos).magnitude;
                    hitPointDistance += moveTowardDistanceWhenStartDragging;
                }

                EventBus.TriggerEvent(new MenuUiRegisterTouchPadCmdEvent(gameObject.GetInstanceID()));
                currentDraggingHand = inHand;
            }
        }

        public void OnButtonPressUp(Hand hand, InputInfo info) {
            if ((Hand.RIGHT == hand && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsRightHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID()))
                || (Hand.LEFT == hand && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsLeftHandDraggingOtherUi(targetTransform.gameObject.GetInstanceID()))) {
                return;
            }
            if (isRightHandMakeFist || isLeftHandMakeFist) {
                return;
            }
            if (isDragging && currentDraggingHand != hand) {
                return;
            }
            if (!allowDrag) {
                return;
            }

            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressUp][Enter]");

            long curTimeStamp = GetTimeStampInMiliSec();

            bool tempNeedRelease = false;
            if (hand == Hand.RIGHT) {
                tempNeedRelease = (curTimeStamp - gripPressDownForRightTimeStamp) > holdGripTimeSpan * 1000;
            } else if (hand == Hand.LEFT) {
                tempNeedRelease = (curTimeStamp - gripPressDownForLeftTimeStamp) > holdGripTimeSpan * 1000;
            } else {
                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][OnButtonPressUp] Unknown hand : " + hand.ToString());
                tempNeedRelease = true;
            }
#if UNITY_EDITOR
                                    if (UnityEditor.EditorApplication.isPlaying) {
                                        tempNeedRelease = true;
                                    }
#endif
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressUp] tempNeedRelease : " + tempNeedRelease);

            if (tempNeedRelease) {
                Vector3 tempProjectTeleportAreaPos = GetCurProjectedTeleportArea();
                Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressUp] tempProjectTeleportAreaPos : " + tempProjectTeleportAreaPos.x.ToString() + ", " + tempProjectTeleportAreaPos.y.ToString() + ", " + tempProjectTeleportAreaPos.z.ToString());
                if (tempProjectTeleportAreaPos != Vector3.zero) {
                    if (targetTransform.position.y - plateRootTransformRadius * targetTransform.localScale.x < tempProjectTeleportAreaPos.y) {
                        Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressUp] It's under teleport area, need to raise it up, obj Y : " + targetTransform.position.y + ", teleport area Y : " + tempProjectTeleportAreaPos.y);
                        targetTransform.position = new Vector3(targetTransform.position.x, tempProjectTeleportAreaPos.y + plateRootTransformRadius * targetTransform.localScale.x, targetTransform.position.z);
                    }
                }

                StopDragging(hand);
                UnregisterRightHandMakeFistGestureCommand(false);
                UnregisterLeftHandMakeFistGestureCommand(false);
            }

            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressUp][Leave]");
        }

        public void StopDragging(Hand inHand)
        {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][StopDragging]");
            gripPressDownForRightTimeStamp = 0;
            gripPressDownForLeftTimeStamp = 0;

            if (inHand == Hand.RIGHT) {
                if (isDepthAndRotateCommandForRightHandRegistered) {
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
                    try {
                        if (null != targetTransform) {
                            Debug.Log("[ScreenCaptureSphericalDraggingHelper][StopDragging] Unreg touchpad 4 way command for right hand, targetTransform : " + targetTransform.name + ", goid : " + targetTransform.gameObject.GetInstanceID());
                        }
                    } catch (System.Exception ex) {
                        Debug.LogError("[ScreenCaptureSphericalDraggingHelper][StopDragging] exception : " + ex.Message);
                    }
                }
            } else if (inHand == Hand.LEFT) {
                if (isDepthAndRotateCommandForLeftHandRegistered) {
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
                    try {
                        if (null != targetTransform) {
                            Debug.Log("[ScreenCaptureSphericalDraggingHelper][StopDragging] Unreg touchpad 4 way command for left hand, targetTransform : " + targetTransform.name + ", goid : " + targetTransform.gameObject.GetInstanceID());
                        }
                    }
                    catch(System.Exception ex) {
                        Debug.LogError("[ScreenCaptureSphericalDraggingHelper][StopDragging] exception : " + ex.Message);
                    }
                }
            }

            // trigger menu grab event
            {
                GrabMenuEndEvent e = new GrabMenuEndEvent(inHand);
                EventBus.TriggerEvent(e);
            }

            OnDragEndOnlyWhenPressUp();
            OnDragEnd();
            UnregisterRightHandMakeFistGestureCommand(true);
            UnregisterLeftHandMakeFistGestureCommand(true);
            isDepthMode = true;
            // trigger event that stop drag
            {
                UiStopDragEvent e = new UiStopDragEvent(this.targetTransform.gameObject, inHand);
                EventBus.TriggerEvent(e);
            }
        }

        public void OnButtonPressUpNoMatterHovering(Hand hand){
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressUpNoMatterHovering][Enter]");
            OnButtonPressUp(hand, new InputInfo());
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnButtonPressUpNoMatterHovering][Leave]");
        }

        public void OnEverySingleHandHoverEnter(Hand inHand, InputInfo inInfo)
        {
            // Do nothing    
        }

        public void OnEverySingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
            // Do nothing
        }

        public void OnEverySingleHandHoverExit(Hand inHand, InputInfo inInfo)
        {
            // Do nothing
        }

        public void OnDragEndOnlyWhenPressUp()
        {
            if (dragObj != null)
            {
                Hand tempHand = Hand.RIGHT;

                if (dragObj.gameObject.name.ToLower().Contains("right"))
                {
                    tempHand = Hand.RIGHT;
                }
                else if (dragObj.gameObject.name.ToLower().Contains("left"))
                {
                    tempHand = Hand.LEFT;
                }

                if (endDraggingNotInPressDownWithHandCbs != null)
                {
                    for (int i = 0; i < endDraggingNotInPressDownWithHandCbs.Count; i++)
                    {
                        if (endDraggingNotInPressDownWithHandCbs[i] != null)
                        {
                            endDraggingNotInPressDownWithHandCbs[i](tempHand);
                        }
                    }
                }

            }
        }

        public void OnDragEnd()
        {
            if (dragObj != null)
            {
                Hand tempHand = Hand.RIGHT;

                if (dragObj.gameObject.name.ToLower().Contains("right"))
                {
                    tempHand = Hand.RIGHT;
                }
                else if (dragObj.gameObject.name.ToLower().Contains("left"))
                {
                    tempHand = Hand.LEFT;
                }

                dragObj = null;

                EventBus.TriggerEvent(new MenuUiUnRegisterTouchPadCmdEvent(gameObject.GetInstanceID()));
                isDragging = false;
                if (endDraggingCbs != null)
                {
                    for (int i = 0; i < endDraggingCbs.Count; i++)
                    {
                        if (endDraggingCbs[i] != null)
                        {
                            endDraggingCbs[i]();
                        }
                    }
                }

                if (endDraggingWithHandCbs != null)
                {
                    for (int i = 0; i < endDraggingWithHandCbs.Count; i++)
                    {
                        if (endDraggingWithHandCbs[i] != null)
                        {
                            endDraggingWithHandCbs[i](tempHand);
                        }
                    }
                }
            }
        }

        void OnDisable()
        {
            if(isDragging){
                UiStopDragEvent e = new UiStopDragEvent(this.targetTransform.gameObject, currentDraggingHand);
                EventBus.TriggerEvent(e);
            }
            OnDragEndOnlyWhenPressUp();
            OnDragEnd();

            UnregisterRightHandMakeFistGestureCommand(true);
            UnregisterLeftHandMakeFistGestureCommand(true);
        }

        void OnDestroy() {
            if (isDepthAndRotateCommandForRightHandRegistered) {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(switchDepthOrRotateCmdForRightHand, Command.TriggerHand.RightOnly);
                isDepthAndRotateCommandForRightHandRegistered = false;
                SetTouchPadSwipeAsTouchPadPress(Hand.RIGHT, isDepthAndRotateCommandForRightHandRegistered);
                SetTeleportEnableOnPac(!isDepthAndRotateCommandForRightHandRegistered);
                try {
                    if (null != targetTransform) {
                        Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnDestroy] Unreg touchpad 4 way command for right hand, targetTransform : " + targetTransform.name + ", goid : " + targetTransform.gameObject.GetInstanceID());
                    }
                } catch (System.Exception ex) {
                    Debug.LogError("[ScreenCaptureSphericalDraggingHelper][OnDestroy] exception : " + ex.Message);
                }

            }

            if (isDepthAndRotateCommandForLeftHandRegistered) {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthOrRotateXCWCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthOrRotateXCCWCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(switchDepthOrRotateCmdForLeftHand, Command.TriggerHand.LeftOnly);
                isDepthAndRotateCommandForLeftHandRegistered = false;
                SetTouchPadSwipeAsTouchPadPress(Hand.LEFT, isDepthAndRotateCommandForLeftHandRegistered);
                SetTeleportEnableOnPac(!isDepthAndRotateCommandForLeftHandRegistered);
                try {
                    if (null != targetTransform) {
                        Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnDestroy] Unreg touchpad 4 way command for left hand, targetTransform : " + targetTransform.name + ", goid : " + targetTransform.gameObject.GetInstanceID());
                    }
                }
                catch (System.Exception ex) {
                    Debug.LogError("[ScreenCaptureSphericalDraggingHelper][OnDestroy] exception : " + ex.Message);
                }
            }

            DestroyOperateDepthOrRotateXCommands(Hand.RIGHT);
            DestroyOperateDepthOrRotateXCommands(Hand.LEFT);

            DestroyOperateRotateYCommands(Hand.RIGHT);
            DestroyOperateRotateYCommands(Hand.LEFT);

            DestroySwitchDepthOrRotateCommands(Hand.RIGHT);
            DestroySwitchDepthOrRotateCommands(Hand.LEFT);
        }

        void SetMenuDistance(float arg)
        {
            menuDistance = arg;
            if (menuDistance < minMenuDistance)
            {
                menuDistance = minMenuDistance;
            }

            hitPointDistance = Mathf.Sqrt(menuDistance * menuDistance + hitOffsetLen * hitOffsetLen);
            hitPointDistance += moveTowardDistanceWhenStartDragging;
        }

        #endregion Unity 基础函数

        /// <summary>
        /// Late the update.
        /// 
        /// This function only use to move the window by controller
        /// </summary>
        void LateUpdate()
        {
            if (!allowDrag) {
                return;
            }
            // update when dragging render model for controller
            if (null != dragObj)
            {
                if (isDragging)
                {
                    if (
                        (Hand.RIGHT == currentDraggingHand && VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                        || (Hand.LEFT == currentDraggingHand && VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                        )
                    {
                        Debug.LogError("[ScreenCaptureSphericalDraggingHelper] User press up when the controller not point on the dragger, currentDraggingHand : " + currentDraggingHand);
                        OnButtonPressUp(currentDraggingHand, new InputInfo());
                    }
                }

                if (null != (dragObj))
                {
                    Vector3 tempHit;
                    if (GetRayTargetPos(dragObj.transform, hitPointDistance, out tempHit))
                    {
                        draggingHitPoint = tempHit;
                        Vector3 newPosition = draggingHitPoint - dragPositionOffset;

                        if (startDraggingCbs != null)
                        {
                            for (int i = 0; i < startDraggingCbs.Count; i++)
                            {
                                if (startDraggingCbs[i] != null)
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

                        targetTransform.position = newPosition;

                        VRMeeting.Menu.MenuUtil.FaceHmd(targetTransform, Vector3.up);
                        return;
                    }
                }
            }
            else if (isDragging)
            {
                isDragging = false;

                UnregisterRightHandMakeFistGestureCommand(true);
                UnregisterLeftHandMakeFistGestureCommand(true);

                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][Update] Controller disappeared during dragging, force end drag, cur dragging hand : " + currentDraggingHand);
                UiStopDragEvent e = new UiStopDragEvent(this.targetTransform.gameObject, currentDraggingHand);
                EventBus.TriggerEvent(e);
                EventBus.TriggerEvent(new MenuUiUnRegisterTouchPadCmdEvent(gameObject.GetInstanceID()));

                if (endDraggingCbs != null)
                {
                    for (int i = 0; i < endDraggingCbs.Count; i++)
                    {
                        if (endDraggingCbs[i] != null)
                        {
                            endDraggingCbs[i]();
                        }
                    }
                }
            }
        }

        Vector3 CalculateNewPosition(Vector3 hitPos, Vector3 offset)
        {
            Vector3 offsetWorldSpace = transform.rotation * offset;
            Vector3 newPos = hitPos - offsetWorldSpace;
            return newPos;
        }

        bool GetRayTargetPos(Transform inDraggerTrans, float distance, out Vector3 targetPos)
        {
            Vector3 centerPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            targetPos = Vector3.zero;
            if (null != inDraggerTrans)
            {
                Transform tempRay = inDraggerTrans;
                Vector3 curWorldRayPos = tempRay.position;
                Vector3 curWorldRayDir = tempRay.forward;
                // get the intersect point
                float outInterDistance1;
                float outInterDistance2;
                int intersectionCount = MenuUtil.GetRaySphereCollision(centerPos, distance, curWorldRayPos, curWorldRayDir, out outInterDistance1, out outInterDistance2);
                if (intersectionCount >= 2)
                {
                    float dis = outInterDistance1 > outInterDistance2 ? outInterDistance1 : outInterDistance2;
                    targetPos = curWorldRayPos + curWorldRayDir * dis;
                    return true;
                }
                else if (intersectionCount >= 1)
                {
                    targetPos = curWorldRayPos + curWorldRayDir * outInterDistance1;
                    return true;
                }
            }

            return false;
        }

        bool IsNearNorthSouthPole(Vector3 pos)
        {
            Vector3 centerPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            relativeHeadPos = pos - centerPos;
            float dot = Vector3.Dot(relativeHeadPos.normalized, Vector3.up);

            if (dot > 0.85f || dot < -0.85f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the start dragging cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void AddStartDraggingCb(VoidDelegate inCb)
        {
            if (startDraggingCbs.Contains(inCb))
            {
                startDraggingCbs.Remove(inCb);
            }
            startDraggingCbs.Add(inCb);
        }

        /// <summary>
        /// Adds the start dragging with hand cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void AddStartDraggingWithHandCb(ObjDelegate inCb)
        {
            if (startDraggingWithHandCbs.Contains(inCb))
            {
                startDraggingWithHandCbs.Remove(inCb);
            }
            startDraggingWithHandCbs.Add(inCb);
        }

        /// <summary>
        /// Adds the end dragging cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void AddEndDraggingCb(VoidDelegate inCb)
        {
            if (endDraggingCbs.Contains(inCb))
            {
                endDraggingCbs.Remove(inCb);
            }
            endDraggingCbs.Add(inCb);
        }

        /// <summary>
        /// Adds the end dragging with hand cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void AddEndDraggingWithHandCb(ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
            {
                endDraggingWithHandCbs.Remove(inCb);
            }
            endDraggingWithHandCbs.Add(inCb);
        }

        /// <summary>
        /// Adds the end dragging not in press down with hand cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void AddEndDraggingNotInPressDownWithHandCb(ObjDelegate inCb)
        {
            if (endDraggingNotInPressDownWithHandCbs.Contains(inCb))
            {
                endDraggingNotInPressDownWithHandCbs.Remove(inCb);
            }
            endDraggingNotInPressDownWithHandCbs.Add(inCb);
        }

        /// <summary>
        /// Removes the start dragging cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void RemoveStartDraggingCb(VoidDelegate inCb)
        {
            if (startDraggingCbs.Contains(inCb))
            {
                startDraggingCbs.Remove(inCb);
            }
        }

        /// <summary>
        /// Removes the start dragging with hand cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void RemoveStartDraggingWithHandCb(ObjDelegate inCb)
        {
            if (startDraggingWithHandCbs.Contains(inCb))
            {
                startDraggingWithHandCbs.Remove(inCb);
            }
        }

        /// <summary>
        /// Removes the end dragging cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void RemoveEndDraggingCb(VoidDelegate inCb)
        {
            if (endDraggingCbs.Contains(inCb))
            {
                endDraggingCbs.Remove(inCb);
            }
        }

        /// <summary>
        /// Removes the end dragging with hand cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void RemoveEndDraggingWithHandCb(ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
            {
                endDraggingWithHandCbs.Remove(inCb);
            }
        }

        /// <summary>
        /// Removes the end dragging not in press down with hand cb.
        /// </summary>
        /// <param name="inCb">In cb.</param>
        public void RemoveEndDraggingNotInPressDownWithHandCb(ObjDelegate inCb)
        {
            if (endDraggingNotInPressDownWithHandCbs.Contains(inCb))
            {
                endDraggingNotInPressDownWithHandCbs.Remove(inCb);
            }
        }

        #region Dragging Operation
        private void CreateDepthOrRotateXOperationCommand(Hand inHand)
        {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][CreateDepthOrRotateXOperationCommand][Enter] inHand : " + inHand);
            if (Hand.RIGHT == inHand) {
                if (null == incDepthOrRotateXCWCmdForRightHand) {
                    incDepthOrRotateXCWCmdForRightHand = new ObjDragIncreaseDepthCommand();
                    incDepthOrRotateXCWCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    incDepthOrRotateXCWCmdForRightHand.PressCallback += IncreaseDepthOrRotateXCWForRightHand;
                }

                if (null == decDepthOrRotateXCCWCmdForRightHand) {
                    decDepthOrRotateXCCWCmdForRightHand = new ObjDragDecreaseDepthCommand();
                    decDepthOrRotateXCCWCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    decDepthOrRotateXCCWCmdForRightHand.PressCallback += DecreaseDepthOrRotateXCCWForRightHand;
                }
            } else if (Hand.LEFT == inHand) {
                if (null == incDepthOrRotateXCWCmdForLeftHand) {
                    incDepthOrRotateXCWCmdForLeftHand = new ObjDragIncreaseDepthCommand();
                    incDepthOrRotateXCWCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    incDepthOrRotateXCWCmdForLeftHand.PressCallback += IncreaseDepthOrRotateXCWForLeftHand;
                }

                if (null == decDepthOrRotateXCCWCmdForLeftHand) {
                    decDepthOrRotateXCCWCmdForLeftHand = new ObjDragDecreaseDepthCommand();
                    decDepthOrRotateXCCWCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    decDepthOrRotateXCCWCmdForLeftHand.PressCallback += DecreaseDepthOrRotateXCCWForLeftHand;
                }
            } else {
                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][CreateDepthOrRotateXOperationCommand] Unknown hand : " + inHand);
            }
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][CreateDepthOrRotateXOperationCommand][Leave]");
        }

        private void CreateRotateYOperationCommand(Hand inHand)
        {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][CreateRotateYOperationCommand][Enter] inHand : " + inHand);
            if (Hand.RIGHT == inHand) {
                if (null == rotateLocalYClockwiseCmdForRightHand) {
                    rotateLocalYClockwiseCmdForRightHand = new ObjDragRotateLocalYClockwiseCommand();
                    rotateLocalYClockwiseCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    rotateLocalYClockwiseCmdForRightHand.PressCallback += RotateLocalYClockwiseForRightHandCb;
                }

                if (null == rotateLocalYCounterClockwiseCmdForRightHand) {
                    rotateLocalYCounterClockwiseCmdForRightHand = new ObjDragRotateLocalYCounterClockwiseCommand();
                    rotateLocalYCounterClockwiseCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    rotateLocalYCounterClockwiseCmdForRightHand.PressCallback += RotateLocalYCounterClockwiseForRightHandCb;
                }
            } else if (Hand.LEFT == inHand) {
                if (null == rotateLocalYClockwiseCmdForLeftHand) {
                    rotateLocalYClockwiseCmdForLeftHand = new ObjDragRotateLocalYClockwiseCommand();
                    rotateLocalYClockwiseCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    rotateLocalYClockwiseCmdForLeftHand.PressCallback += RotateLocalYClockwiseForLeftHandCb;
                }

                if (null == rotateLocalYCounterClockwiseCmdForLeftHand) {
                    rotateLocalYCounterClockwiseCmdForLeftHand = new ObjDragRotateLocalYCounterClockwiseCommand();
                    rotateLocalYCounterClockwiseCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    rotateLocalYCounterClockwiseCmdForLeftHand.PressCallback += RotateLocalYCounterClockwiseForLeftHandCb;
                }
            } else {
                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][CreateRotateYOperationCommand] Unknown hand : " + inHand);
            }

            Debug.Log("[ScreenCaptureSphericalDraggingHelper][CreateRotateYOperationCommand][Leave]");
        }

        private void CreateSwitchDepthOrRotateCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand) {
                if(null == switchDepthOrRotateCmdForRightHand){
                    switchDepthOrRotateCmdForRightHand = new ObjDragSwitchDepthOrRotateModeCommand();
                    switchDepthOrRotateCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    switchDepthOrRotateCmdForRightHand.PressUpCallback += SwitchDepthOrRotateCommandForRightHand;
                }
            } else if (Hand.LEFT == inHand) {
                if (null == switchDepthOrRotateCmdForLeftHand) {
                    switchDepthOrRotateCmdForLeftHand = new ObjDragSwitchDepthOrRotateModeCommand();
                    switchDepthOrRotateCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    switchDepthOrRotateCmdForLeftHand.PressUpCallback += SwitchDepthOrRotateCommandForLeftHand;
                }
            } else {
                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][CreateSwitchDepthOrRotateCommand] Unknown hand : " + inHand);
            }
        }

        private void IncreaseDepthOrRotateXCWForRightHand(){
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance + depthChangeStep);
            }
            else
            {
                Vector3 localax = this.transform.worldToLocalMatrix.MultiplyVector(this.transform.right);
                Vector3 axis = targetTransform.TransformVector(localax);
                targetTransform.RotateAround(this.transform.position, axis, rotationStep);
                dragPositionOffset = draggingHitPoint - targetTransform.position;
            }
        }

        private void IncreaseDepthOrRotateXCWForLeftHand()
        {
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance + depthChangeStep);
            }
            else
            {
                Vector3 localax = this.transform.worldToLocalMatrix.MultiplyVector(this.transform.right);
                Vector3 axis = targetTransform.TransformVector(localax);
                targetTransform.RotateAround(this.transform.position, axis, rotationStep);
                dragPositionOffset = draggingHitPoint - targetTransform.position;
            }
        }

        private void DecreaseDepthOrRotateXCCWForRightHand()
        {
            if (isDepthMode)
            {
                SetMenuDistance(menuDistance - depthChangeStep);
            }
            else
            {
                Vector3 localax = this.transform.worldToLocalMatrix.MultiplyVector(this.transform.right);
                Vector3 axis = targetTransform.TransformVector(localax);
                targetTransform.RotateAround(this.transform.position, axis, -rotationStep);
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
                Vector3 localax = this.transform.worldToLocalMatrix.MultiplyVector(this.transform.right);
                Vector3 axis = targetTransform.TransformVector(localax);
                targetTransform.RotateAround(this.transform.position, axis, -rotationStep);
                dragPositionOffset = draggingHitPoint - targetTransform.position;
            }
        }

        private void RotateLocalYClockwiseForRightHandCb() {
            RotateGolbalYClockwiseForRightHand(1);
        }

        private void RotateLocalYClockwiseForRightHand(float inSpeedMag) {
            Vector3 axis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 rotationPtPosition = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal) {
                axis = Vector3.up;
                rotationPtPosition = targetTransform.position;
            }
            targetTransform.RotateAround(rotationPtPosition, axis, -rotationStep * inSpeedMag);
        }

        private void RotateGolbalYClockwiseForRightHand(float inSpeedMag) {
            Vector3 axis = Vector3.up;
            Vector3 rotationPtPosition = targetTransform.position + localDragStartPointOnTarget;
            targetTransform.RotateAround(rotationPtPosition, axis, -rotationStep * inSpeedMag);
        }

        private void RotateLocalYClockwiseForLeftHandCb() {
            RotateGlobalYClockwiseForLeftHand(1);
        }

        private void RotateLocalYClockwiseForLeftHand(float inSpeedMag) {
            Vector3 axis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 rotationPtPosition = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal) {
                axis = Vector3.up;
                rotationPtPosition = targetTransform.position;
            }
            targetTransform.RotateAround(rotationPtPosition, axis, -rotationStep * inSpeedMag);
        }

        private void RotateGlobalYClockwiseForLeftHand(float inSpeedMag) {
            Vector3 axis = Vector3.up;
            Vector3 rotationPtPosition = targetTransform.position + localDragStartPointOnTarget;
            targetTransform.RotateAround(rotationPtPosition, axis, -rotationStep * inSpeedMag);
        }

        private void RotateLocalYCounterClockwiseForRightHandCb() {
            RotateGlobalYCounterClockwiseForRightHand(1);
        }

        private void RotateLocalYCounterClockwiseForRightHand(float inSpeedMag) {
            Vector3 axis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 rotationPtPosition = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal) {
                axis = Vector3.up;
                rotationPtPosition = targetTransform.position;
            }
            targetTransform.RotateAround(rotationPtPosition, axis, rotationStep * inSpeedMag);
        }

        private void RotateGlobalYCounterClockwiseForRightHand(float inSpeedMag) {
            Vector3 axis = Vector3.up;
            Vector3 rotationPtPosition = targetTransform.position + localDragStartPointOnTarget;
            targetTransform.RotateAround(rotationPtPosition, axis, rotationStep * inSpeedMag);
        }

        private void RotateLocalYCounterClockwiseForLeftHandCb() {
            RotateGlobalYCounterClockwiseForLeftHand(1);
        }

        private void RotateLocalYCounterClockwiseForLeftHand(float inSpeedMag) {
            Vector3 axis = targetTransform.InverseTransformVector(Vector3.up);
            Vector3 rotationPtPosition = targetTransform.position + localDragStartPointOnTarget;
            if (isRotateInLocal) {
                axis = Vector3.up;
                rotationPtPosition = targetTransform.position;
            }
            targetTransform.RotateAround(rotationPtPosition, axis, rotationStep * inSpeedMag);
        }

        private void RotateGlobalYCounterClockwiseForLeftHand(float inSpeedMag) {
            Vector3 axis = Vector3.up;
            Vector3 rotationPtPosition = targetTransform.position + localDragStartPointOnTarget;
            targetTransform.RotateAround(rotationPtPosition, axis, rotationStep * inSpeedMag);
        }

        private void SwitchDepthOrRotateCommandForRightHand(){
            isDepthMode = !isDepthMode;
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][SwitchDepthOrRotateCommandForRightHand] isDepthMode : " + isDepthMode);
        }

        private void SwitchDepthOrRotateCommandForLeftHand()
        {
            isDepthMode = !isDepthMode;
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][SwitchDepthOrRotateCommandForLeftHand] isDepthMode : " + isDepthMode);
        }

        private void DestroyOperateDepthOrRotateXCommands(Hand inHand){
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][DestroyOperateDepthOrRotateXCommands][Enter] inHand : " + inHand);
            if (Hand.RIGHT == inHand) {
                if(null != incDepthOrRotateXCWCmdForRightHand){
                    incDepthOrRotateXCWCmdForRightHand.PressCallback -= IncreaseDepthOrRotateXCWForRightHand;
                    incDepthOrRotateXCWCmdForRightHand = null;
                }

                if(null != decDepthOrRotateXCCWCmdForRightHand){
                    decDepthOrRotateXCCWCmdForRightHand.PressCallback -= DecreaseDepthOrRotateXCCWForRightHand;
                    decDepthOrRotateXCCWCmdForRightHand = null;
                }

                isDepthAndRotateCommandForRightHandRegistered = false;
            } else if (Hand.LEFT == inHand) {
                if (null != incDepthOrRotateXCWCmdForLeftHand) {
                    incDepthOrRotateXCWCmdForLeftHand.PressCallback -= IncreaseDepthOrRotateXCWForLeftHand;
                    incDepthOrRotateXCWCmdForLeftHand = null;
                }

                if (null != decDepthOrRotateXCCWCmdForLeftHand) {
                    decDepthOrRotateXCCWCmdForLeftHand.PressCallback -= DecreaseDepthOrRotateXCCWForLeftHand;
                    decDepthOrRotateXCCWCmdForLeftHand = null;
                }

                isDepthAndRotateCommandForLeftHandRegistered = false;
            } else {
                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][DestroyOperateDepthOrRotateXCommands] Unknown hand : " + inHand);
            }
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][DestroyOperateDepthOrRotateXCommands][Leave]");
        }

        private void DestroyOperateRotateYCommands(Hand inHand) {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][DestroyOperateRotateYCommands][Enter] inHand : " + inHand);
            if (Hand.RIGHT == inHand) {
                if (null != rotateLocalYClockwiseCmdForRightHand) {
                    rotateLocalYClockwiseCmdForRightHand.PressCallback -= RotateLocalYClockwiseForRightHandCb;
                    rotateLocalYClockwiseCmdForRightHand = null;
                }

                if (null != rotateLocalYCounterClockwiseCmdForRightHand) {
                    rotateLocalYCounterClockwiseCmdForRightHand.PressCallback -= RotateLocalYCounterClockwiseForRightHandCb;
                    rotateLocalYCounterClockwiseCmdForRightHand = null;
                }

                isDepthAndRotateCommandForRightHandRegistered = false;
            } else if (Hand.LEFT == inHand) {
                if (null != rotateLocalYClockwiseCmdForLeftHand) {
                    rotateLocalYClockwiseCmdForLeftHand.PressCallback -= RotateLocalYClockwiseForLeftHandCb;
                    rotateLocalYClockwiseCmdForLeftHand = null;
                }

                if (null != rotateLocalYCounterClockwiseCmdForLeftHand) {
                    rotateLocalYCounterClockwiseCmdForLeftHand.PressCallback -= RotateLocalYCounterClockwiseForLeftHandCb;
                    rotateLocalYCounterClockwiseCmdForLeftHand = null;
                }

                isDepthAndRotateCommandForLeftHandRegistered = false;
            } else {
                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][DestroyOperateRotateYCommands] Unknown hand : " + inHand);
            }

            Debug.Log("[ScreenCaptureSphericalDraggingHelper][DestroyOperateRotateYCommands][Leave]");
        }

        private void DestroySwitchDepthOrRotateCommands(Hand inHand) {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][DestroySwitchDepthOrRotateCommands][Enter] inHand : " + inHand);
            if (Hand.RIGHT == inHand) {
                if (null != switchDepthOrRotateCmdForRightHand) {
                    switchDepthOrRotateCmdForRightHand.PressUpCallback -= SwitchDepthOrRotateCommandForRightHand;
                    switchDepthOrRotateCmdForRightHand = null;
                }
            } else if (Hand.LEFT == inHand) {
                if (null != switchDepthOrRotateCmdForLeftHand) {
                    switchDepthOrRotateCmdForLeftHand.PressUpCallback -= SwitchDepthOrRotateCommandForLeftHand;
                    switchDepthOrRotateCmdForLeftHand = null;
                }
            } else {
                Debug.LogError("[ScreenCaptureSphericalDraggingHelper][DestroySwitchDepthOrRotateCommands] Unknown hand : " + inHand);
            }

            Debug.Log("[ScreenCaptureSphericalDraggingHelper][DestroySwitchDepthOrRotateCommands][Leave]");
        }

        long GetTimeStampInMiliSec(){
            return (long)(DateTime.UtcNow - timeOf1970).TotalMilliseconds;
        }

        void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled) {
        }

        readonly DateTime timeOf1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        #endregion Dragging Operation

        void SetTeleportEnableOnPac(bool inEnable){
            // do nothing
        }

        #region hand tracking control
        void RegisterRightHandMakeFistGestureCommand() {
            if (isHandTrackingCmdForRightHandRegistered) {
                return;
            }
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][RegisterRightHandMakeFistGestureCommand]");
            {
                rightHandGestureCmd = new PDSUiZoomHandGestureCommand();
                rightHandGestureCmd.AddCbOnGestureDetectStart(OnUserRightHandMakeFist);
                rightHandGestureCmd.AddCbOnGestureDetectUpdate(OnUserRightHandMakeFistUpdate);
                rightHandGestureCmd.AddCbOnGestureDetectEnd(OnUserRightHandReleaseFist);
            }
            pdsUiContentGestureCheckerForRightHand = new GestureChecker(CommonComponent.HandTracking.GestureType.Fist, GestureChecker.HandMode.Right, GestureChecker.HandOrientation.Any, rightHandGestureCmd);
            VRMeetingHandTrackingManager.instance.RegisterGestureChecker(pdsUiContentGestureCheckerForRightHand);

            isHandTrackingCmdForRightHandRegistered = true;
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][RegisterRightHandMakeFistGestureCommand] isHandTrackingRotateCmdForRightHandRegistered : " + isHandTrackingCmdForRightHandRegistered);
        }

        void RegisterLeftHandMakeFistGestureCommand() {
            if (isHandTrackingCmdForLeftHandRegistered) {
                return;
            }
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][RegisterLeftHandMakeFistGestureCommand]");
            {
                leftHandGestureCmd = new PDSUiZoomHandGestureCommand();
                leftHandGestureCmd.AddCbOnGestureDetectStart(OnUserLeftHandMakeFist);
                leftHandGestureCmd.AddCbOnGestureDetectUpdate(OnUserLeftHandMakeFistUpdate);
                leftHandGestureCmd.AddCbOnGestureDetectEnd(OnUserLeftHandReleaseFist);
            }
            pdsUiContentGestureCheckerForLeftHand = new GestureChecker(CommonComponent.HandTracking.GestureType.Fist, GestureChecker.HandMode.Left, GestureChecker.HandOrientation.Any, leftHandGestureCmd);
            VRMeetingHandTrackingManager.instance.RegisterGestureChecker(pdsUiContentGestureCheckerForLeftHand);

            isHandTrackingCmdForLeftHandRegistered = true;
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][RegisterLeftHandMakeFistGestureCommand] isHandTrackingRotateCmdForLeftHandRegistered : " + isHandTrackingCmdForLeftHandRegistered);
        }

        void UnregisterRightHandMakeFistGestureCommand(bool inImmediate) {
            if (!isHandTrackingCmdForRightHandRegistered) {
                return;
            }

            if (inImmediate && !isActiveAndEnabled) {
                DelayUnregRightHandMakeFistCmd(0).MoveNext();
            } else if (inImmediate) {
                StartCoroutine(DelayUnregRightHandMakeFistCmd(0));
            } else {
                StartCoroutine(DelayUnregRightHandMakeFistCmd(0.5f));
            }
        }

        IEnumerator DelayUnregRightHandMakeFistCmd(float inDelay) {
            float tempTimer = 0;
            GestureChecker tempChecker = pdsUiContentGestureCheckerForRightHand;
            while(tempTimer < inDelay){
                tempTimer += Time.unscaledDeltaTime;
                if(isRightHandMakeFist){
                    tempTimer += inDelay;
                }
                yield return null;
            }
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][DelayUnregRightHandMakeFistCmd] isRightHandMakeFist : " + isRightHandMakeFist);
            if(!isRightHandMakeFist && null != tempChecker && tempChecker == pdsUiContentGestureCheckerForRightHand){
                VRMeetingHandTrackingManager.instance.UnregisterGestureChecker(pdsUiContentGestureCheckerForRightHand);
                pdsUiContentGestureCheckerForRightHand = null;
                rightHandGestureCmd.ClearAllCbs();
                rightHandGestureCmd = null;
                isHandTrackingCmdForRightHandRegistered = false;
            }
        }

        void UnregisterLeftHandMakeFistGestureCommand(bool inImmediate) {
            if (!isHandTrackingCmdForLeftHandRegistered) {
                return;
            }

            if (inImmediate && !isActiveAndEnabled) {
                DelayUnregLeftHandMakeFistCmd(0).MoveNext();
            } else if (inImmediate) {
                StartCoroutine(DelayUnregLeftHandMakeFistCmd(0));
            } else {
                StartCoroutine(DelayUnregLeftHandMakeFistCmd(0.5f));
            }
        }

        IEnumerator DelayUnregLeftHandMakeFistCmd(float inDelay) {
            float tempTimer = 0;
            GestureChecker tempChecker = pdsUiContentGestureCheckerForLeftHand;
            while (tempTimer < inDelay) {
                tempTimer += Time.unscaledDeltaTime;
                if (isLeftHandMakeFist) {
                    tempTimer += inDelay;
                }
                yield return null;
            }
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][DelayUnregLeftHandMakeFistCmd] isLeftHandMakeFist : " + isLeftHandMakeFist);
            if (!isLeftHandMakeFist && null != tempChecker && tempChecker == pdsUiContentGestureCheckerForLeftHand) {
                VRMeetingHandTrackingManager.instance.UnregisterGestureChecker(pdsUiContentGestureCheckerForLeftHand);
                pdsUiContentGestureCheckerForLeftHand = null;
                leftHandGestureCmd.ClearAllCbs();
                leftHandGestureCmd = null;
                isHandTrackingCmdForLeftHandRegistered = false;
            }
        }

        void OnUserRightHandMakeFist() {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserRightHandMakeFist][Enter]");
            isRightHandMakeFist = true;

            rightHandMakeFistInitPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;

            allowDrag = false;
            localDragStartPointOnTarget = new Vector3 (0, -0.28f, 0);
            StopDragging(Hand.RIGHT);
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserRightHandMakeFist][Leave]");
        }

        void OnUserRightHandMakeFistUpdate() {
            Vector3 up = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position - rightHandMakeFistInitPos).normalized;
            Plane plane = new Plane(up, rightHandMakeFistInitPos);

            Vector3 totalMove = VRSystem.instance.HmdManager.CameraHeadObj.transform.InverseTransformDirection(plane.ClosestPointOnPlane(HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position) - rightHandMakeFistInitPos);

            if(totalMove.x > 0.001f){
                RotateLocalYCounterClockwiseForRightHand(5 * Mathf.Abs (totalMove.x));
            }else if(totalMove.x < -0.001f){
                RotateLocalYClockwiseForRightHand(5 * Mathf.Abs (totalMove.x));
            }else{
                Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserRightHandMakeFistUpdate] on center");
            }
        }

        void OnUserRightHandReleaseFist() {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserRightHandReleaseFist][Enter]");

            rightHandMakeFistInitPos = Vector3.zero;

            isRightHandMakeFist = false;
            allowDrag = true;
            UnregisterRightHandMakeFistGestureCommand(true);
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserRightHandReleaseFist][Leave]");
        }

        void OnUserLeftHandMakeFist() {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserLeftHandMakeFist][Enter]");
            isLeftHandMakeFist = true;

            leftHandMakeFistInitPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;

            allowDrag = false;
            localDragStartPointOnTarget = new Vector3(0, -0.28f, 0);
            StopDragging(Hand.LEFT);
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserLeftHandMakeFist][Leave]");
        }

        void OnUserLeftHandMakeFistUpdate() {
            Vector3 up = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position - leftHandMakeFistInitPos).normalized;
            Plane plane = new Plane(up, leftHandMakeFistInitPos);
            Vector3 totalMove = VRSystem.instance.HmdManager.CameraHeadObj.transform.InverseTransformDirection(plane.ClosestPointOnPlane(HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position) - leftHandMakeFistInitPos);

            if (totalMove.x > 0.001f) {
                RotateLocalYCounterClockwiseForLeftHand(5 * Mathf.Abs(totalMove.x));
            } else if (totalMove.x < -0.001f) {
                RotateLocalYClockwiseForLeftHand(5 * Mathf.Abs(totalMove.x));
            } else {
                Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserLeftHandMakeFistUpdate] on center");
            }
        }

        void OnUserLeftHandReleaseFist() {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserLeftHandReleaseFist][Enter]");

            leftHandMakeFistInitPos = Vector3.zero;

            isLeftHandMakeFist = false;
            allowDrag = true;
            UnregisterLeftHandMakeFistGestureCommand(true);
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnUserLeftHandReleaseFist][Leave]");
        }

        #endregion hand tracking control

        void OnApplicationPause(bool inPause) {
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnApplicationPause][Enter]");
            if (isDragging & inPause) {
                Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnApplicationPause] inPause : " + inPause + ", isDragging : " + isDragging + ", user suspend when dragging window, force end drag this window");
                isDragging = false;
                StopDragging(currentDraggingHand);
                UnregisterRightHandMakeFistGestureCommand(true);
                UnregisterLeftHandMakeFistGestureCommand(true);
            }
            Debug.Log("[ScreenCaptureSphericalDraggingHelper][OnApplicationPause][Leave]");
        }

        #region Barrier

        Vector3 GetCurProjectedTeleportArea() {
            if (null != plateRootTransform) {
                hitPoints.Clear();

                if (maskForCheckTeleportCollider == 0) {
                    maskForCheckTeleportCollider = 1 << LayerMask.NameToLayer("Teleport");
                }

                RaycastHit[] re = new RaycastHit[1];
                if (Physics.RaycastNonAlloc(new Ray(targetTransform.position + new Vector3 (0, 100f, 0), Vector3.down), re, 1000, maskForCheckTeleportCollider) > 0) {
                    hitPoints.Add(re[0].point);

                    RaycastHit[] reBottom = new RaycastHit[1];
                    if (Physics.RaycastNonAlloc(new Ray(re[0].point + new Vector3(0, -0.5f, 0), Vector3.down), reBottom, 1000, maskForCheckTeleportCollider) > 0) {
                        hitPoints.Add(reBottom[0].point);
                    }
                }
                if (hitPoints.Count > 0) { // get the nearest barrier
                    float dis = float.MaxValue;
                    Vector3 ret = Vector3.zero;
                    Vector3 headPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                    for (int i = 0; i < hitPoints.Count; i++) {
                        float temp = Mathf.Abs(headPos.y - hitPoints[i].y);
                        if (temp < dis && headPos.y > hitPoints[i].y) {
                            dis = temp;
                            ret = hitPoints[i];
                        }
                    }
                    return ret;
                }
            }

            return Vector3.zero;
        }

        List<Vector3> hitPoints = new List<Vector3>();

        int maskForCheckTeleportCollider = 0;
        #endregion Barrier
    }
}
