/*
 * Lets an annotation object be carried by the right or left hand. OnGrab parents targetTransform
 * under the grabbing hand's ray object or controller so that it follows that hand, and OnRelease
 * detaches it while keeping its world pose. The hover callbacks and OnDestroy only post start and
 * end grab-move events on the event bus. The per-hand allow flags gate both grab and release, and
 * turning a flag off during a drag forces a release first. isDragging and curGrabbingHand are
 * shared between grab, release and the setters, and registered callbacks are told which hand
 * started or ended a drag.
 */
using Caress;
using UnityEngine;

namespace VRMeeting
{
    public class PDSNewAnnotationGrabMoveHelper : MonoBehaviour
    {
        /// <summary>
        /// The getter and setter log every access. Clearing the flag during a drag releases the
        /// current hand before the flag changes, because OnRelease ignores a hand whose flag is
        /// already false. Setting the flag to true never starts a drag.
        /// </summary>
        public bool AllowDragForRightHand
        {
            get
            {
                Debug.Log("[PDSNewAnnotationGrabMoveHelper] return allowDragForRightHand : " + allowDragForRightHand);
                return allowDragForRightHand;
            }
            set
            {
                if (false == value && isDragging)
                {
                    Debug.Log("[PDSNewAnnotationGrabMoveHelper] set allowDrag to false, and it's dragging now, force release dragging");
                    OnRelease(curGrabbingHand);
                }
                allowDragForRightHand = value;
                Debug.Log("[PDSNewAnnotationGrabMoveHelper] set allowDragForRightHand : " + allowDragForRightHand);
            }
        }
        /// <summary>
        /// Follows the same rules as AllowDragForRightHand. Clearing either flag releases
        /// curGrabbingHand, whichever hand that is, provided that hand's own flag is still true.
        /// </summary>
        public bool AllowDragForLeftHand
        {
            get
            {
                Debug.Log("[PDSNewAnnotationGrabMoveHelper] return allowDragForLeftHand : " + allowDragForLeftHand);
                return allowDragForLeftHand;
            }
            set
            {
                if (false == value && isDragging)
                {
                    Debug.Log("[PDSNewAnnotationGrabMoveHelper] set allowDrag to false, and it's dragging now, force release dragging");
                    OnRelease(curGrabbingHand);
                }
                allowDragForLeftHand = value;
                Debug.Log("[PDSNewAnnotationGrabMoveHelper] set allowDragForLeftHand : " + allowDragForLeftHand);
            }
        }
        public bool IsDragging
        {
            get
            {
                return this.isDragging;
            }
        }

        /// <summary>
        /// This is the object that gets reparented and moved. Grab and release use it without a
        /// null check, so it must be assigned.
        /// </summary>
        [SerializeField]
        private Transform targetTransform;

        /// <summary>
        /// Holds the parent chosen in OnGrab. It is cleared at the start of each grab and on
        /// release.
        /// </summary>
        private Transform followControllerTrans;
        /// <summary>
        /// Scratch copies of the world pose, taken in OnRelease so the pose survives the
        /// unparenting.
        /// </summary>
        private Vector3 lastPos;
        private Quaternion lastRot;
        private bool isDragging = false;

        /// <summary>
        /// Posts a start grab-move event for the hand on every call. It does not touch any dragging
        /// state.
        /// </summary>
        public void OnSingleHandHoverStay(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo)
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Annotation.PDSNewAnnotationStartGrabMoveEvent(inHand));
        }

        public void OnFirstHandHoverExit(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo)
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Annotation.PDSNewAnnotationEndGrabMoveEvent(inHand));
        }

        public void OnGrab(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo)
        {
            Debug.Log("[PDSNewAnnotationGrabMoveHelper][OnGrab] inHand : " + inHand + ", GOID : " + this.gameObject.GetInstanceID());
            Debug.Log("[PDSNewAnnotationGrabMoveHelper][OnGrab] allowDragForRightHand : " + allowDragForRightHand + ", allowDragForLeftHand : " + allowDragForLeftHand);
            // Cleared first so that a rejected hand or a disallowed flag leaves it null, and the
            // method then returns before reparenting.
            followControllerTrans = null;
            // Hand tracking is used only when the input has no controller manager but does have a
            // hand manager for that side. Every other case, including both being null, uses the
            // controller object.
            if (true == allowDragForRightHand && CommonComponent.Hand.RIGHT == inHand)
            {
                if (null == inInfo.RightControl.controlManager && null != inInfo.RightControl.handManager)
                {
                    Debug.Log("[PDSNewAnnotationGrabMoveHelper][OnGrab] Use hand tracking");
                    followControllerTrans = CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj.transform;
                }
                else
                {
                    Debug.Log("[PDSNewAnnotationGrabMoveHelper][OnGrab] Use controller");
                    followControllerTrans = CommonComponent.VRSystem.instance.RightControllerManager.ControllerObj.transform;
                }
            }
            else if (true == allowDragForLeftHand && CommonComponent.Hand.LEFT == inHand)
            {
                if (null == inInfo.LeftControl.controlManager && null != inInfo.LeftControl.handManager)
                {
                    Debug.Log("[PDSNewAnnotationGrabMoveHelper][OnGrab] Use hand tracking");
                    followControllerTrans = CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform;
                }
                else
                {
                    Debug.Log("[PDSNewAnnotationGrabMoveHelper][OnGrab] Use controller");
                    followControllerTrans = CommonComponent.VRSystem.instance.LeftControllerManager.ControllerObj.transform;
                }
            }
            else
            {
                Debug.LogError("[PDSNewAnnotationGrabMoveHelper][OnGrab] Unknown hand : " + inHand);
            }
            // check
            if (null == followControllerTrans)
            {
                Debug.LogError("[PDSNewAnnotationGrabMoveHelper][OnGrab] followControllerTrans is null");
                return;
            }
            // start follow
            targetTransform.SetParent(followControllerTrans);
            // Being a child of the hand's transform is what makes the object follow. These two
            // fields are set only after a successful reparent, so a failed grab leaves the earlier
            // state as it was.
            isDragging = true;
            curGrabbingHand = inHand;
            // callback
            for (int i = 0; i < startDraggingWithHandCbs.Count; ++i)
            {
                // Null entries are skipped, and each callback receives the hand that grabbed.
                if (null != startDraggingWithHandCbs[i])
                {
                    startDraggingWithHandCbs[i].Invoke(curGrabbingHand);
                }
            }
        }

        /// <summary>
        /// Entry point for the input system. The release logic does not need inInfo.
        /// </summary>
        public void OnRelease(CommonComponent.Hand inHand, CommonComponent.InputInfo inInfo)
        {
            OnRelease(inHand);
        }

        public void OnRelease(CommonComponent.Hand inHand)
        {
            Debug.Log("[PDSNewAnnotationGrabMoveHelper][OnRelease] inHand : " + inHand + ", GOID : " + this.gameObject.GetInstanceID());
            Debug.Log("[PDSNewAnnotationGrabMoveHelper][OnRelease] allowDragForRightHand : " + allowDragForRightHand + ", allowDragForLeftHand : " + allowDragForLeftHand);
            // A release is honoured only for a hand whose allow flag is still true and that
            // matches the hand recorded at grab time. A release from the other hand does nothing.
            if ((CommonComponent.Hand.RIGHT == inHand && true == allowDragForRightHand)
                || (CommonComponent.Hand.LEFT == inHand && true == allowDragForLeftHand))
            {
                if (inHand == curGrabbingHand)
                {
                    followControllerTrans = null;
                    // SetParent(null, false) turns the local values into the new world values. The
                    // world pose is therefore saved beforehand and written back afterwards, so the
                    // object stays where it was dropped.
                    lastPos = targetTransform.position;
                    lastRot = targetTransform.rotation;
                    targetTransform.SetParent(null, false);
                    targetTransform.position = lastPos;
                    targetTransform.rotation = lastRot;
                    // Scale is reset to one rather than restored.
                    targetTransform.localScale = Vector3.one;
                    isDragging = false;

                    // callback
                    for (int i = 0; i < endDraggingWithHandCbs.Count; ++i)
                    {
                        if (null != endDraggingWithHandCbs[i])
                        {
                            endDraggingWithHandCbs[i].Invoke(curGrabbingHand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback lists kept in call order. The Add and Remove methods keep each delegate in a
        /// list at most once.
        /// </summary>
        private System.Collections.Generic.List<CallbackDefs.ObjDelegate> startDraggingWithHandCbs = new System.Collections.Generic.List<CallbackDefs.ObjDelegate>();
        private System.Collections.Generic.List<CallbackDefs.ObjDelegate> endDraggingWithHandCbs = new System.Collections.Generic.List<CallbackDefs.ObjDelegate>();
        /// <summary>
        /// Defaults to RIGHT, so a forced release before any grab targets the right hand.
        /// </summary>
        private CommonComponent.Hand curGrabbingHand = CommonComponent.Hand.RIGHT;
        private bool allowDragForRightHand = true;
        private bool allowDragForLeftHand = true;

        /// <summary>
        /// Adding a delegate that is already present moves it to the end of the list instead of
        /// duplicating it, so it then runs last.
        /// </summary>
        public void AddStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startDraggingWithHandCbs.Contains(inCb))
            {
                startDraggingWithHandCbs.Remove(inCb);
            }
            startDraggingWithHandCbs.Add(inCb);
        }

        public void RemoveStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startDraggingWithHandCbs.Contains(inCb))
            {
                startDraggingWithHandCbs.Remove(inCb);
            }
        }

        public void AddEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
            {
                endDraggingWithHandCbs.Remove(inCb);
            }
            endDraggingWithHandCbs.Add(inCb);
        }

        public void RemoveEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
            {
                endDraggingWithHandCbs.Remove(inCb);
            }
        }

        /// <summary>
        /// Posts end events for both hands so listeners stop the grab-move state for this object.
        /// It does not run the end-dragging callbacks.
        /// </summary>
        private void OnDestroy()
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Annotation.PDSNewAnnotationEndGrabMoveEvent(CommonComponent.Hand.RIGHT));
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Annotation.PDSNewAnnotationEndGrabMoveEvent(CommonComponent.Hand.LEFT));
        }
    }
}
