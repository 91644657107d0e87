/*
 * Lets a user move an annotation by hovering a VR controller over it and holding the trigger; for
 * the length of the press, the annotation's ancestor is parented to the controller. Hover-stay
 * events fill a per-hand 0.2-second timer. Update then watches qualified hands for a trigger
 * press-down, reparents the annotation while keeping its world pose, disables the scaler colliders
 * and notifies the start callbacks. While dragging, only the hand that started the drag can end it
 * with a press-up. That unparents the annotation, notifies the end callbacks and clears both
 * hands' hover state.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;

namespace VRMeeting.Menu.Annotation
{
    /// <summary>
    /// Component responsible for detecting the drag interactions from the user
    /// </summary>
    public class AnnotationDragHelper : MonoBehaviour
    {
        #region Constructor (making sure this file has different Instance ID)
        public AnnotationDragHelper() { }
        #endregion

        // Helpers
        bool[] isHandStay = new bool[2];
        /// <summary>
        /// These timers and the isHandStay flags are indexed by (int)Hand.
        /// CheckIfControllerStartDragging treats index 0 as the left hand and casts the index back
        /// to Hand, so Hand.LEFT and Hand.RIGHT must be 0 and 1.
        /// </summary>
        float[] triggerCanDragTimers = new float[2];
        const float canDragStayPeriod = 0.2f;       // Seconds of press-and-holding threshold to detect canDrag
        /// <summary>
        /// Delay before a hover exit restores the edges and corners; a hover stay on either hand
        /// cancels it.
        /// </summary>
        const float backToWholeFramePeriod = 1.5f;  // Buffered Seconds to Retoggle to whole frame when hover exit

        // Control and callbacks
        Transform cachedAnnotationTransform;
        /// <summary>
        /// Looked up in Awake; menuView is then used without null checks.
        /// </summary>
        AnnotationMenuController menuController;
        AnnotationMenuView menuView;
        bool isDragging = false;
        /// <summary>
        /// Decides which hand's press-up ends the drag.
        /// </summary>
        bool isLeftHandStartToDrag = false;
        /// <summary>
        /// The controller object the annotation is parented to while dragging; if it becomes null
        /// during a drag, Update drops the drag.
        /// </summary>
        Transform draggingControllerTransform;
        /// <summary>
        /// Start callbacks receive the hand index as an int; end callbacks take no arguments.
        /// </summary>
        List<CallbackDefs.ObjDelegate> startDraggingCbs = new List<CallbackDefs.ObjDelegate>();
        List<CallbackDefs.VoidDelegate> endDraggingCbs = new List<CallbackDefs.VoidDelegate>();
        Collider selfCollider;

        void Awake()
        {
            // Three parents up is the object holding the menu controller and view, and this is the
            // transform that gets reparented during a drag.
            cachedAnnotationTransform = transform.parent.parent.parent;
            menuController = cachedAnnotationTransform.gameObject.GetComponent<AnnotationMenuController>();
            menuView = cachedAnnotationTransform.gameObject.GetComponent<AnnotationMenuView>();
        }

        /// <summary>
        /// Finds the Collider on first use and keeps it; does nothing if the object has none.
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
            }
        }

        public void OnEverySingleHandHoverEnter(Hand hand, InputInfo info)
        {

        }

        /// <summary>
        /// Unlike hover stay, this also runs during a drag. It clears the hand's hover state and
        /// schedules the edges and corners to reappear after 1.5 s; other Hand values are only
        /// logged.
        /// </summary>
        public void OnEverySingleHandHoverExit(Hand inHand, InputInfo info)
        {
            Debug.Log("[AnnotationDragHelper::OnEverySingleHandHoverExit] Hand : " + inHand);

            if (Hand.LEFT == inHand || Hand.RIGHT == inHand)
            {
                isHandStay[(int)inHand] = false;
                triggerCanDragTimers[(int)inHand] = 0.0f;

                menuView.DelayTimer(backToWholeFramePeriod, () =>
                {
                    menuView.ShowOutlineEdges(true);
                    menuView.ShowOutlineCorners(true);
                    menuView.PlayOutlineFrameScaleDownAnim(0.1f);
                });
            }
            else
            {
                Debug.LogError("[AnnotationDragHelper::OnEverySingleHandHoverExit] unknown hand : " + inHand);
            }
        }

        /// <summary>
        /// While not dragging and not yet qualified, it cancels the pending restore, hides edges
        /// and corners, and adds unscaled time. At 0.2 s the hand qualifies; at 72 fps that takes
        /// about 15 frames.
        /// </summary>
        public void OnEverySingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
            if (isDragging)
                return;

            if (Hand.LEFT == inHand || Hand.RIGHT == inHand)
            {
                if (!isHandStay[(int)inHand])
                {
                    menuView.StopDelayTimer();
                    menuView.ShowOutlineEdges(false);
                    menuView.ShowOutlineCorners(false);

                    triggerCanDragTimers[(int)inHand] += Time.unscaledDeltaTime;
                    if (triggerCanDragTimers[(int)inHand] >= canDragStayPeriod)
                    {
                        isHandStay[(int)inHand] = true;
                        Debug.Log("[AnnotationDragHelper::OnEverySingleHandHoverStay] " + inHand + " hand can drag");
                    }
                }
            }
            else
            {
                Debug.LogError("[AnnotationDragHelper::OnEverySingleHandHoverStay] unknown hand : " + inHand);
            }
        }

        private void Update()
        {
            if (isDragging)
            {
                // A controller transform that is missing or destroyed ends the drag by clearing
                // state only: the annotation is not unparented and no end callbacks run.
                if (null == draggingControllerTransform)
                {
                    Debug.LogError("[AnnotationDragHelper::Update] No dragging controller");
                    isDragging = false;
                    for (int i = 0; i < isHandStay.Length; i++)
                    {
                        isHandStay[i] = false;
                    }
                    for (int i = 0; i < triggerCanDragTimers.Length; i++)
                    {
                        triggerCanDragTimers[i] = 0.0f;
                    }
                    return;
                }
                // Check whether dragging controller releases the trigger
                CheckIfDraggingControllerRelease();
            }
            else
            {
                CheckIfControllerStartDragging();
            }
        }

        /// <summary>
        /// Checks both hands each frame; a press-down on a qualified hand starts the drag.
        /// </summary>
        void CheckIfControllerStartDragging()
        {
            for (int i = 0; i < isHandStay.Length; i++)
            {
                if (isHandStay[i])
                {
                    if (VRSystem.instance.Input.GetPressDown(ButtonId.TRIGGER, (Hand)i))
                    {
                        if (i == 0)
                        {
                            // left controller trigger is pressed down => the left controller drag
                            draggingControllerTransform = VRSystem.instance.LeftControllerManager.ControllerObj.transform;
                            isLeftHandStartToDrag = true;
                        }
                        else
                        {
                            // right controller trigger is pressed down => the right controller drag
                            draggingControllerTransform = VRSystem.instance.RightControllerManager.ControllerObj.transform;
                            isLeftHandStartToDrag = false;
                        }

                        // worldPositionStays is true, so the annotation does not jump when
                        // parented and from then on moves with the controller.
                        cachedAnnotationTransform.SetParent(draggingControllerTransform, true);
                        isDragging = true;
                        menuView.PlayPointToArrowAnim();

                        // Radically disable trigger of scalers because on touchpad controller player may scale according to the direction of controller (like the plane direction)
                        // When other model of controller implementation , this line of code could be removed
                        if (null != menuController)
                        {
                            menuController.SetEnableScalerCollider(false);
                        }
                        else
                        {
                            Debug.LogError("[AnnotationDragHelper::CheckIfControllerStartDragging] Unable to find menu controller");
                        }

                        // Callbacks get i, the hand index, not a Hand value.
                        for (int j = 0; j < startDraggingCbs.Count; j++)
                        {
                            if (null != startDraggingCbs[j])
                            {
                                startDraggingCbs[j](i);
                            }
                        }
                        Debug.Log("[AnnotationDragHelper::CheckIfControllerStartDragging] start the dragging, hand : " + i);
                    }
                }
            }
        }

        /// <summary>
        /// Only the starting hand's press-up is checked; the other trigger has no effect on the
        /// drag.
        /// </summary>
        void CheckIfDraggingControllerRelease()
        {
            if (isLeftHandStartToDrag)
            {
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                {
                    // Detaches to the scene root while keeping the world pose, so the annotation
                    // stays where it was released.
                    cachedAnnotationTransform.SetParent(null, true);
                    draggingControllerTransform = null;
                    isDragging = false;

                    for (int j = 0; j < endDraggingCbs.Count; j++)
                    {
                        if (null != endDraggingCbs[j])
                        {
                            endDraggingCbs[j]();
                        }
                    }

                    // Because both hands' flags and timers are cleared, a new drag needs a fresh
                    // hover of canDragStayPeriod.
                    for (int i = 0; i < isHandStay.Length; i++)
                    {
                        isHandStay[i] = false;
                    }
                    for (int i = 0; i < triggerCanDragTimers.Length; i++)
                    {
                        triggerCanDragTimers[i] = 0.0f;
                    }
                    menuView.PlayArrowToPointAnim();
                    Debug.Log("[AnnotationDragHelper::CheckIfDraggingControllerRelease] Left hand release the dragging");
                }
            }
            else
            {
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                {
                    cachedAnnotationTransform.SetParent(null, true);
                    draggingControllerTransform = null;
                    isDragging = false;

                    for (int j = 0; j < endDraggingCbs.Count; j++)
                    {
                        if (null != endDraggingCbs[j])
                        {
                            endDraggingCbs[j]();
                        }
                    }

                    for (int i = 0; i < isHandStay.Length; i++)
                    {
                        isHandStay[i] = false;
                    }
                    for (int i = 0; i < triggerCanDragTimers.Length; i++)
                    {
                        triggerCanDragTimers[i] = 0.0f;
                    }
                    menuView.PlayArrowToPointAnim();
                    Debug.Log("[AnnotationDragHelper::CheckIfDraggingControllerRelease] Right hand release the dragging");
                }
            }
        }

        /// <summary>
        /// Remove-then-add keeps each delegate once and moves a re-added one to the end of the call
        /// order; the Remove methods do nothing for unknown delegates.
        /// </summary>
        public void AddStartDraggingCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startDraggingCbs.Contains(inCb))
            {
                startDraggingCbs.Remove(inCb);
            }
            startDraggingCbs.Add(inCb);
        }

        public void AddEndDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (endDraggingCbs.Contains(inCb))
            {
                endDraggingCbs.Remove(inCb);
            }
            endDraggingCbs.Add(inCb);
        }

        public void RemoveStartDraggingCb(CallbackDefs.ObjDelegate inCb)
        {
            if (startDraggingCbs.Contains(inCb))
            {
                startDraggingCbs.Remove(inCb);
            }
        }

        public void RemoveEndDraggingCb(CallbackDefs.VoidDelegate inCb)
        {
            if (endDraggingCbs.Contains(inCb))
            {
                endDraggingCbs.Remove(inCb);
            }
        }

        /// <summary>
        /// True from the press-down that parents the annotation until its release, or until the
        /// controller transform is lost.
        /// </summary>
        public bool IsDragging
        {
            get { return isDragging; }
        }
    }
}
