/*
 * Gives a GameObject grab-and-drag handling for both controller or hand rays and direct hand
 * contact, and reports each drag through overridable begin, update and end hooks. Awake adds two
 * HoverInteractable components, one driven by raycast and one by trigger contact. Their enter,
 * stay and exit callbacks record how each hand is hovering and register a grab command for that
 * hand with VRMeetingControllerHotKeyManager. Pressing that command on a hovering hand starts a
 * drag, fixes which hand and which device object is followed, and calls the begin hook. Update
 * then feeds the update hook every frame until the same hand releases, which calls the end hook.
 * Command registration and unregistration are frozen while IsDragging is true, so the grabbing
 * hand's command stays in place until release.
 */
using System;
using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// Draggable
    /// </summary>
    public class Draggable : MonoBehaviour
    {
        /// <summary>
        /// PointerDragEvent
        /// </summary>
        public struct PointerDragEvent
        {
            /// <summary>
            /// Position
            /// </summary>
            public Vector3 pos;
            /// <summary>
            /// Direction
            /// </summary>
            public Vector3 dir;
            /// <summary>
            /// Distance
            /// </summary>
            public float dist;
        }

        /// <summary>
        /// HandDragEvent
        /// </summary>
        public struct HandDragEvent
        {
            /// <summary>
            /// Position
            /// </summary>
            public Vector3 pos;
        }

        /// <summary>
        /// DraggingWay
        /// </summary>
        public enum DraggingWay
        {
            /// <summary>
            /// None
            /// </summary>
            None,
            /// <summary>
            /// Pointer
            /// </summary>
            Pointer,
            /// <summary>
            /// Hand
            /// </summary>
            Hand,
        }

        /// <summary>
        /// Hover detection by pointer ray
        /// </summary>
        private CommonComponent.HoverInteractable pointerHoverInteractable;
        /// <summary>
        /// Hover detection by hand contact
        /// </summary>
        private CommonComponent.HoverInteractable handHoverInteractable;

        /// <summary>
        /// Grab Command for right controller
        /// </summary>
        private VRMeeting.Commands.Gizmo3DGrabCommand grabCommandRight = new VRMeeting.Commands.Gizmo3DGrabCommand();
        /// <summary>
        /// Grab Command for left controller
        /// </summary>
        private VRMeeting.Commands.Gizmo3DGrabCommand grabCommandLeft = new VRMeeting.Commands.Gizmo3DGrabCommand();

        /// <summary>
        /// Hovering Left 
        /// </summary>
        private bool IsLeftHovering
        {
            get { return DraggingWay.None != leftHoveringBy; }
        }

        /// <summary>
        /// Hovering Right 
        /// </summary>
        private bool IsRightHovering
        {
            get { return DraggingWay.None != rightHoveringBy; }
        }

        /// <summary>
        /// Hovering
        /// </summary>
        public bool IsHovering
        {
            get { return IsLeftHovering || IsRightHovering; }
        }

        /// <summary>
        /// Which kind of hover each hand has right now, with None meaning that hand is not
        /// hovering. When ray and contact overlap on the same hand, the most recent enter event
        /// decides the value, and an exit of either kind clears it.
        /// </summary>
        protected DraggingWay leftHoveringBy;
        protected DraggingWay rightHoveringBy;

        /// <summary>
        /// Dragging
        /// </summary>
        public virtual bool IsDragging
        {
            get { return DraggingWay.None != draggingBy; }
        }

        /// <summary>
        /// Dragging flag
        /// </summary>
        protected DraggingWay draggingBy;
        /// <summary>
        /// Drag Hand
        /// </summary>
        protected WhichHand dragHand = WhichHand.None;
        /// <summary>
        /// Object of the controller or hand ray used for dragging
        /// </summary>
        protected GameObject dragControllerObj;
        /// <summary>
        /// Input snapshot from whichever hover callback ran last, for either hand. Press-down reads
        /// the controller objects and ray hit distance from it, so a drag starts from whatever the
        /// last hover event stored.
        /// </summary>
        private CommonComponent.InputInfo lastInputInfo;

        /// <summary>
        /// Reused event buffers. pointerDragEvent.dist persists between frames because
        /// MakePointerDragEvent only overwrites it with a nonzero value.
        /// </summary>
        private PointerDragEvent pointerDragEvent;
        private HandDragEvent handDragEvent;

        virtual protected void Awake()
        {
            // Two separate hover detectors share this object: this one follows controller or hand
            // rays, and the second one below reacts to trigger contact. Every event object is
            // created here so that OnEnable, which Unity runs after Awake, has events to attach
            // listeners to.
            pointerHoverInteractable = this.gameObject.AddComponent<CommonComponent.HoverInteractable>();
            pointerHoverInteractable.everySingleHandHoverEnterEvents = new CommonComponent.HoverEvent();
            pointerHoverInteractable.everySingleHandHoverStayEvents = new CommonComponent.HoverEvent();
            pointerHoverInteractable.everySingleHandHoverExitEvents = new CommonComponent.HoverEvent();
            pointerHoverInteractable.firstHandHoverEnterEvents = new CommonComponent.HoverEvent();
            pointerHoverInteractable.lastHandHoverEnterEvents = new CommonComponent.HoverEvent();
            pointerHoverInteractable.singleHandHoverStayEvents = new CommonComponent.HoverEvent();
            pointerHoverInteractable.bothHandHoverStayEvents = new CommonComponent.BothHoverEvent();
            pointerHoverInteractable.firstHandHoverExitEvents = new CommonComponent.HoverEvent();
            pointerHoverInteractable.lastHandHoverExitEvents = new CommonComponent.HoverEvent();
            // Both hands are enabled on each detector, so either side can hover and grab.
            pointerHoverInteractable.rightInfo.enabled = true;
            pointerHoverInteractable.leftInfo.enabled = true;
            pointerHoverInteractable.userControlWay = CommonComponent.UserSelectedControlWay.Raycast;
            handHoverInteractable = this.gameObject.AddComponent<CommonComponent.HoverInteractable>();
            handHoverInteractable.everySingleHandHoverEnterEvents = new CommonComponent.HoverEvent();
            handHoverInteractable.everySingleHandHoverStayEvents = new CommonComponent.HoverEvent();
            handHoverInteractable.everySingleHandHoverExitEvents = new CommonComponent.HoverEvent();
            handHoverInteractable.firstHandHoverEnterEvents = new CommonComponent.HoverEvent();
            handHoverInteractable.lastHandHoverEnterEvents = new CommonComponent.HoverEvent();
            handHoverInteractable.singleHandHoverStayEvents = new CommonComponent.HoverEvent();
            handHoverInteractable.bothHandHoverStayEvents = new CommonComponent.BothHoverEvent();
            handHoverInteractable.firstHandHoverExitEvents = new CommonComponent.HoverEvent();
            handHoverInteractable.lastHandHoverExitEvents = new CommonComponent.HoverEvent();
            handHoverInteractable.rightInfo.enabled = true;
            handHoverInteractable.leftInfo.enabled = true;
            handHoverInteractable.userControlWay = CommonComponent.UserSelectedControlWay.ColliderTrigger;
            // Unity raises trigger contacts only when one of the colliders has a Rigidbody. One
            // added here is kinematic with gravity off, so physics does not move the object; an
            // existing Rigidbody is left as it is.
            Rigidbody rigidbody = this.gameObject.GetComponent<Rigidbody>();
            if (null == rigidbody)
            {
                rigidbody = this.gameObject.AddComponent<Rigidbody>();
                rigidbody.useGravity = false;
                rigidbody.isKinematic = true;
            }

            // Both commands share the same handlers; the Hand argument passed to them tells left
            // and right apart.
            grabCommandRight.OnPressDown += OnButtonPressDown;
            grabCommandRight.OnPressUp += OnButtonPressUp;
            grabCommandLeft.OnPressDown += OnButtonPressDown;
            grabCommandLeft.OnPressUp += OnButtonPressUp;
        }

        /// <summary>
        /// Register Hover event
        /// </summary>
        virtual protected void OnEnable()
        {
            // Only the per-hand enter, stay and exit events get listeners; the first, last and
            // both-hand events created in Awake are left without listeners here.
            pointerHoverInteractable.everySingleHandHoverEnterEvents.AddListener(OnPointerHoverEnter);
            pointerHoverInteractable.everySingleHandHoverExitEvents.AddListener(OnPointerHoverExit);
            pointerHoverInteractable.everySingleHandHoverStayEvents.AddListener(OnPointerHoverStay);
            handHoverInteractable.everySingleHandHoverEnterEvents.AddListener(OnHandHoverEnter);
            handHoverInteractable.everySingleHandHoverExitEvents.AddListener(OnHandHoverExit);
            handHoverInteractable.everySingleHandHoverStayEvents.AddListener(OnHandHoverStay);
        }

        /// <summary>
        /// Unregister Hover event
        /// </summary>
        virtual protected void OnDisable()
        {
            //ドラギング中に外部要因によって無効にされた
            if (IsDragging)
            {
                //最後にどっちの手で掴んでいたかチェック
                if (WhichHand.None != dragHand)
                {
                    // Ends the drag through the normal release path so the end hook runs. The cast
                    // relies on WhichHand and CommonComponent.Hand sharing underlying values.
                    OnButtonPressUp((CommonComponent.Hand)dragHand);
                }
                // Cleared here as well so the case with no recorded hand also leaves the object
                // not dragging after it is disabled.
                draggingBy = DraggingWay.None;
                dragHand = WhichHand.None;
            }
            // Runs after the drag state is cleared, since UnregisterCommand does nothing while
            // IsDragging is true.
            StopHover();
            pointerHoverInteractable.everySingleHandHoverEnterEvents.RemoveListener(OnPointerHoverEnter);
            pointerHoverInteractable.everySingleHandHoverExitEvents.RemoveListener(OnPointerHoverExit);
            pointerHoverInteractable.everySingleHandHoverStayEvents.RemoveListener(OnPointerHoverStay);
            handHoverInteractable.everySingleHandHoverEnterEvents.RemoveListener(OnHandHoverEnter);
            handHoverInteractable.everySingleHandHoverExitEvents.RemoveListener(OnHandHoverExit);
            handHoverInteractable.everySingleHandHoverStayEvents.RemoveListener(OnHandHoverStay);
        }

        /// <summary>
        /// Update
        /// </summary>
        virtual protected void Update()
        {
            // Each frame of a drag rebuilds the event from the followed object's transform, and
            // only the kind chosen at press-down is dispatched.
            if (IsDragging)
            {
                if (DraggingWay.Hand == draggingBy)
                {
                    MakeHandDragEvent();
                    OnUpdateHandDrag(handDragEvent);
                }
                else if (DraggingWay.Pointer == draggingBy)
                {
                    // Zero keeps the ray distance captured at drag start. For example, a hit at
                    // 2.5 stays 2.5 for every update and for the end event.
                    MakePointerDragEvent(0.0f);
                    OnUpdatePointerDrag(pointerDragEvent);
                }
            }
        }

        /// <summary>
        /// Destroyの時に自分が登録したHotkeyを解除しておく
        /// </summary>
        virtual protected void OnDestroy()
        {
            // Unregistering is only attempted while the hotkey manager instance still exists.
            if (null != VRMeetingControllerHotKeyManager.instance)
            {
                UnregisterCommand(CommonComponent.Hand.LEFT);
                UnregisterCommand(CommonComponent.Hand.RIGHT);
            }
        }

        /// <summary>
        /// Make HandDragEvent
        /// </summary>
        private void MakeHandDragEvent()
        {
            // Hand drags carry only the position of the followed object.
            handDragEvent.pos = dragControllerObj.transform.position;
        }

        /// <summary>
        /// Make PointerDragEvent
        /// </summary>
        private void MakePointerDragEvent(float _dist)
        {
            // Position and forward come from the ray or controller object that press-down chose.
            pointerDragEvent.pos = dragControllerObj.transform.position;
            pointerDragEvent.dir = dragControllerObj.transform.forward;
            // Zero means keep the previous distance. A press-down whose snapshot has no ray hit
            // also passes zero, so dist then holds the value from an earlier drag.
            if (0.0f != _dist)
            {
                pointerDragEvent.dist = _dist;
            }
        }

        /// <summary>
        /// Stop to hover event
        /// </summary>
        public void StopHover()
        {
            // Unregistration is skipped while IsDragging is true, but the hover state of both
            // hands is cleared regardless.
            UnregisterCommand(CommonComponent.Hand.LEFT);
            UnregisterCommand(CommonComponent.Hand.RIGHT);
            leftHoveringBy = DraggingWay.None;
            rightHoveringBy = DraggingWay.None;
        }

        /// <summary>
        /// Marks the entering hand as ray-hovering, replacing any contact hover of that hand, and
        /// registers its grab command.
        /// </summary>
        private void OnPointerHoverEnter(CommonComponent.Hand _hand, CommonComponent.InputInfo _inputInfo)
        {
            if (CommonComponent.Hand.LEFT == _hand)
            {
                leftHoveringBy = DraggingWay.Pointer;
            }
            if (CommonComponent.Hand.RIGHT == _hand)
            {
                rightHoveringBy = DraggingWay.Pointer;
            }
            lastInputInfo = _inputInfo;
            RegisterCommand(_hand);
        }

        /// <summary>
        /// Unregisters first, then clears that hand's hover whether it came from the ray or from
        /// contact. During a drag the command stays registered because UnregisterCommand returns
        /// early.
        /// </summary>
        private void OnPointerHoverExit(CommonComponent.Hand _hand, CommonComponent.InputInfo _inputInfo)
        {
            UnregisterCommand(_hand);
            if (CommonComponent.Hand.LEFT == _hand)
            {
                leftHoveringBy = DraggingWay.None;
            }
            if (CommonComponent.Hand.RIGHT== _hand)
            {
                rightHoveringBy= DraggingWay.None;
            }
            lastInputInfo = _inputInfo;
        }

        private void OnPointerHoverStay(CommonComponent.Hand _hand, CommonComponent.InputInfo _inputInfo)
        {
            //移動中=他の手の要件によるStayは無視
            if (IsDragging)
            {
                // Stay events from either hand are ignored mid-drag, so no command is registered
                // and lastInputInfo is not overwritten.
                return;
            }
            // Called every frame. RegisterCommand returns early once a command exists, so in
            // effect this only retries a hand whose earlier attempt found neither a tracked hand
            // nor a controller.
            RegisterCommand(_hand);
            lastInputInfo = _inputInfo;
        }

        /// <summary>
        /// Same as the ray enter, but marks the hand as contact-hovering.
        /// </summary>
        private void OnHandHoverEnter(CommonComponent.Hand _hand, CommonComponent.InputInfo _inputInfo)
        {
            if (CommonComponent.Hand.LEFT == _hand)
            {
                leftHoveringBy = DraggingWay.Hand;
            }
            if (CommonComponent.Hand.RIGHT == _hand)
            {
                rightHoveringBy = DraggingWay.Hand;
            }
            lastInputInfo = _inputInfo;
            RegisterCommand(_hand);
        }

        private void OnHandHoverExit(CommonComponent.Hand _hand, CommonComponent.InputInfo _inputInfo)
        {
            UnregisterCommand(_hand);
            if (CommonComponent.Hand.LEFT == _hand)
            {
                leftHoveringBy = DraggingWay.None;
            }
            if (CommonComponent.Hand.RIGHT == _hand)
            {
                rightHoveringBy = DraggingWay.None;
            }
            lastInputInfo = _inputInfo;
        }

        private void OnHandHoverStay(CommonComponent.Hand _hand, CommonComponent.InputInfo _inputInfo)
        {
            //移動中=他の手の要件によるStayは無視
            if (IsDragging)
            {
                return;
            }
            // Restores contact hover if a ray exit on the same hand cleared it while the hand is
            // still touching. A ray hover that is still set is not replaced here.
            if (CommonComponent.Hand.LEFT == _hand && DraggingWay.None == leftHoveringBy)
            {
                leftHoveringBy = DraggingWay.Hand;
            }
            if (CommonComponent.Hand.RIGHT == _hand && DraggingWay.None == rightHoveringBy)
            {
                rightHoveringBy = DraggingWay.Hand;
            }
            RegisterCommand(_hand);
            lastInputInfo = _inputInfo;
        }

        /// <summary>
        /// Registering command to grab event. if now not dragging.
        /// </summary>
        private void RegisterCommand(CommonComponent.Hand _hand)
        {
            // No new registration happens during a drag.
            if (IsDragging)
            {
                return;
            }
            // A hand that already has a command keeps it, so repeated stay events do not register
            // it twice.
            if (CommonComponent.Hand.LEFT == _hand)
            {
                if (RegisterCmdType.None != leftCmdType)
                {
                    return;
                }
            }
            if (CommonComponent.Hand.RIGHT == _hand)
            {
                if (RegisterCmdType.None != rightCmdType)
                {
                    return;
                }
            }

            if (CommonComponent.Hand.LEFT == _hand)
            {
                // A tracked hand grabs by pinch; otherwise the controller trigger is used if a
                // controller manager exists. If neither is present, leftCmdType stays None and a
                // later stay event tries again.
                if (CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(grabCommandLeft, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    leftCmdType = RegisterCmdType.Hand;
                }
                else
                {
                    if (null != CommonComponent.VRSystem.instance.LeftControllerManager)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(grabCommandLeft, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                        leftCmdType = RegisterCmdType.Controller;
                    }
                }
            }
            // Mirrors the left-hand branch for the right hand.
            if (CommonComponent.Hand.RIGHT == _hand)
            {
                if (CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(grabCommandRight, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    rightCmdType = RegisterCmdType.Hand;
                }
                else
                {
                    if (null != CommonComponent.VRSystem.instance.RightControllerManager)
                    {
                        {
                            VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(grabCommandRight, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                            rightCmdType = RegisterCmdType.Controller;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unregistering command to grab event. if now not dragging.
        /// </summary>
        private void UnregisterCommand(CommonComponent.Hand _hand)
        {
            // Keeps the grabbing hand's command registered during the drag, so its release can
            // still arrive through OnPressUp.
            if (IsDragging)
            {
                return;
            }
            // A hand with nothing registered needs no work.
            if (CommonComponent.Hand.LEFT == _hand)
            {
                if (RegisterCmdType.None == leftCmdType)
                {
                    return;
                }
            }
            if (CommonComponent.Hand.RIGHT == _hand)
            {
                if (RegisterCmdType.None == rightCmdType)
                {
                    return;
                }
            }

            if (CommonComponent.Hand.LEFT == _hand)
            {
                // The recorded type selects the matching unregister call, since the hand may have
                // switched between pinch and controller after registering.
                if (RegisterCmdType.Hand == leftCmdType)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(grabCommandLeft, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                }
                else if (RegisterCmdType.Controller == leftCmdType)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(grabCommandLeft, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                }
                // Reset so the next hover can register again.
                leftCmdType = RegisterCmdType.None;
            }
            if (CommonComponent.Hand.RIGHT == _hand)
            {
                if (RegisterCmdType.Hand == rightCmdType)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(grabCommandRight, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                }
                else if (RegisterCmdType.Controller == rightCmdType)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(grabCommandRight, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                }
                rightCmdType = RegisterCmdType.None;
            }
        }


        /// <summary>
        /// Records which kind of grab command each hand has registered, so that UnregisterCommand
        /// undoes the same kind.
        /// </summary>
        private enum RegisterCmdType
        {
            None,
            Controller,
            Hand,
        }

        private RegisterCmdType leftCmdType = RegisterCmdType.None;
        private RegisterCmdType rightCmdType = RegisterCmdType.None;


        /// <summary>
        /// Starts a drag only if none is active and the pressing hand is hovering; a second hand
        /// pressing during a drag is ignored.
        /// </summary>
        private void OnButtonPressDown(CommonComponent.Hand hand)
        {
            if (IsDragging)
            {
                return;
            }
            if ((CommonComponent.Hand.LEFT == hand && IsLeftHovering) || (CommonComponent.Hand.RIGHT == hand && IsRightHovering))
            {
                // dragHand and draggingBy fix the hand and the hover kind for the whole drag.
                dragHand = (WhichHand)hand;

                if (WhichHand.Left == dragHand)
                {
                    draggingBy = leftHoveringBy;
                    // The followed object is the hand ray when that hand is tracked, otherwise the
                    // controller; both are read from the last hover snapshot.
                    if (CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandDetected) 
                    { 
                        dragControllerObj = lastInputInfo.LeftControl.handManager.HandRayObj;
                    } else
                    { 
                        dragControllerObj = lastInputInfo.LeftControl.controlManager.ControllerObj;
                    }
                }
                else if (WhichHand.Right == dragHand)
                {
                    draggingBy = rightHoveringBy;
                    if (CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                    { 
                        dragControllerObj = lastInputInfo.RightControl.handManager.HandRayObj;
                    }
                    else
                    { 
                        dragControllerObj = lastInputInfo.RightControl.controlManager.ControllerObj; 
                    }
                }
                //Dragイベントの開始をGizmoに教える
                //ポインター側の距離を取りに行く
                if (DraggingWay.Pointer == draggingBy) //input-pointer
                {
                    float distance = 0.0f;
                    // Distance to the pressing hand's ray hit, or 0 if that hand's snapshot has no
                    // hit.
                    if (WhichHand.Left == dragHand && lastInputInfo.LeftControl.raycastHit.HasValue)
                    {
                        distance = lastInputInfo.LeftControl.raycastHit.Value.distance;
                    }
                    else if (WhichHand.Right == dragHand && lastInputInfo.RightControl.raycastHit.HasValue)
                    {
                        distance = lastInputInfo.RightControl.raycastHit.Value.distance;
                    }
                    MakePointerDragEvent(distance);
                    OnBeginPointerDrag(pointerDragEvent);
                }
                else if (DraggingWay.Hand == draggingBy) //input-hand
                {
                    // Contact drags start from the followed object's current position.
                    MakeHandDragEvent();
                    OnBeginHandDrag(handDragEvent);
                }
            }
        }
        private void OnButtonPressUp(CommonComponent.Hand hand)
        {
            // Only the hand that started the drag can end it; releases from the other hand are
            // ignored.
            if (IsDragging && dragHand == (WhichHand)hand)
            {
                if (DraggingWay.Pointer == draggingBy)
                {
                    MakePointerDragEvent(0.0f);
                    OnEndPointerDrag(pointerDragEvent);
                }
                else if (DraggingWay.Hand == draggingBy)
                {
                    MakeHandDragEvent();
                    OnEndHandDrag(handDragEvent);
                }
                // draggingBy is cleared before unregistering, because UnregisterCommand skips
                // while IsDragging is true. dragHand keeps its value until the next drag.
                draggingBy = DraggingWay.None;
                UnregisterCommand(hand);
            }
        }


        /// <summary>
        /// OnDragEvent.(virtual)
        /// </summary>
        virtual protected void OnBeginPointerDrag(PointerDragEvent _dragEvent)
        {
        }

        /// <summary>
        /// OnDragEvent.(virtual)
        /// </summary>
        virtual protected void OnUpdatePointerDrag(PointerDragEvent _dragEvent)
        {
        }

        /// <summary>
        /// OnDragEvent.(virtual)
        /// </summary>
        virtual protected void OnEndPointerDrag(PointerDragEvent _dragEvent)
        {
        }

        /// <summary>
        /// OnDragEvent.(virtual)
        /// </summary>
        virtual protected void OnBeginHandDrag(HandDragEvent _dragEvent)
        {
        }

        /// <summary>
        /// OnDragEvent.(virtual)
        /// </summary>
        virtual protected void OnUpdateHandDrag(HandDragEvent _dragEvent)
        {
        }

        /// <summary>
        /// OnDragEvent.(virtual)
        /// </summary>
        virtual protected void OnEndHandDrag(HandDragEvent _dragEvent)
        {
        }
    }
}
