/*
 * Lets either VR controller drag a target transform across a plane, and while dragging, move it
 * along that plane's normal or spin it about its own Y axis from the touchpad. Hover enter
 * registers a grip command for the pointing hand, and a grip press toggles dragging. While a hand
 * drags, Update re-casts that controller's ray each frame against a plane through the target's
 * current position and places the target at the hit point plus a grab offset. The plane normal,
 * per-hand flags and callback lists are shared state that release, hover exit and OnDestroy take
 * down in step with the hotkey manager registrations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Commands;
using VRMeeting.Events.PDS;

namespace VRMeeting
{
    public class ObjLocalSpacePlanarDragHelper : MonoBehaviour
    {
        /// <summary>
        /// The object that is moved and rotated; every drag, depth and rotate step reads it, so it
        /// must be assigned before any hand hovers.
        /// </summary>
        [SerializeField]
        private Transform targetTransform;

        /// <summary>
        /// World units the target moves along the captured normal each time a depth command's
        /// PressCallback fires; with 0.01, one callback moves it 0.01 units.
        /// </summary>
        [SerializeField]
        private float depthChangeStep = 0.01f;
        /// <summary>
        /// Degrees added to or taken from the target's local Y rotation each time a rotate
        /// command's PressCallback fires.
        /// </summary>
        [SerializeField]
        private float rotationStep = 0.5f;
        /// <summary>
        /// Distance the target is pushed along the captured normal on the first drag frame of a
        /// hand; the default 0 means no push.
        /// </summary>
        private float moveTowardDistanceWhenStartDragging = 0f;

        /// <summary>
        /// Read only at the moment a hand begins a drag, so a change takes effect on the next drag,
        /// not the current one.
        /// </summary>
        public float MoveTowardDistanceWhenStartDragging
        {
            set
            {
                moveTowardDistanceWhenStartDragging = value;
            }
            get
            {
                return moveTowardDistanceWhenStartDragging;
            }
        }

        /// <summary>
        /// Controller of whichever hand last ran DraggingWithHand; it is reassigned on every call
        /// before its ray is read.
        /// </summary>
        private IControllerManager dragController;

        /// <summary>
        /// Right-hand grip command created on hover enter; its press toggles dragging for the right
        /// hand.
        /// </summary>
        private ObjDragStartDraggingCommand startDraggingCmdForRightHand = null;
        /// <summary>
        /// Right-hand touchpad commands, created on the first drag frame and dropped again on
        /// release or hover exit once the hand is neither dragging nor pointing.
        /// </summary>
        private ObjDragRotateLocalYClockwiseCommand rotateLocalYClockwiseCmdForRightHand = null;
        private ObjDragRotateLocalYCounterClockwiseCommand rotateLocalYCounterClockwiseCmdForRightHand = null;
        private ObjDragIncreaseDepthCommand incDepthCmdForRightHand = null;
        private ObjDragDecreaseDepthCommand decDepthCmdForRightHand = null;

        /// <summary>
        /// Left-hand copies of the commands above, kept apart so each hand registers and tears down
        /// independently.
        /// </summary>
        private ObjDragStartDraggingCommand startDraggingCmdForLeftHand = null;
        private ObjDragRotateLocalYClockwiseCommand rotateLocalYClockwiseCmdForLeftHand = null;
        private ObjDragRotateLocalYCounterClockwiseCommand rotateLocalYCounterClockwiseCmdForLeftHand = null;
        private ObjDragIncreaseDepthCommand incDepthCmdForLeftHand = null;
        private ObjDragDecreaseDepthCommand decDepthCmdForLeftHand = null;

        /// <summary>
        /// Set on hover enter and cleared on hover exit; release only tears down a hand's commands
        /// when that hand no longer points at the object.
        /// </summary>
        private bool isRightHandPointToDragger = false;
        private bool isLeftHandPointToDragger = false;

        /// <summary>
        /// True once this drag's grab offset has been captured; cleared on release and in
        /// DestroyStartDraggingCommands so the next drag measures it again.
        /// </summary>
        private bool calculatedOffsetForRightHand = false;
        private bool calculatedOffsetForLeftHand = false;

        /// <summary>
        /// Mirror whether the four touchpad commands of a hand are currently registered with the
        /// hotkey manager, so registration and unregistration each happen once.
        /// </summary>
        private bool isDepthAndRotateCommandForRightHandRegistered = false;
        private bool isDepthAndRotateCommandForLeftHandRegistered = false;

        /// <summary>
        /// Per-hand drag state; Update drives the right hand whenever its flag is set, and the left
        /// hand only when the right is not dragging.
        /// </summary>
        private bool isDraggingByRightHand = false;
        private bool isDraggingByLeftHand = false;

        /// <summary>
        /// Target position minus the grab point projected onto the drag plane; adding it to each
        /// frame's ray-plane hit keeps the target where it was relative to the grab point instead
        /// of snapping its centre onto the ray.
        /// </summary>
        private Vector3 startDragPointToTargetOffsetForRightHand = Vector3.zero;
        private Vector3 startDragPointToTargetOffsetForLeftHand = Vector3.zero;

        /// <summary>
        /// Plane normal, taken as the target's backward direction when a drag begins and shared by
        /// both hands; it fixes the drag plane and depth direction so rotating the target mid-drag
        /// does not tilt them.
        /// </summary>
        private Vector3 targetNormalOnStartDragging = new Vector3();
        private bool isTargetNormalOnStartDraggingRetrieved = false;

        /// <summary>
        /// Mirror whether each hand's grip command is registered; set on hover enter, cleared on
        /// release, hover exit or destroy.
        /// </summary>
        private bool isStartDraggingCmdForRightHandRegistered = false;
        private bool isStartDraggingCmdForLeftHandRegistered = false;

        /// <summary>
        /// Each frame at most one hand moves the target; if both flags are set, only the right hand
        /// is followed.
        /// </summary>
        private void Update()
        {
            if (isDraggingByRightHand)
            {
                DraggingForRightHand();
            }
            else if(isDraggingByLeftHand)
            {
                DraggingForLeftHand();
            }
        }

        /// <summary>
        /// Unregisters whatever the flags say is still registered, then drops the command objects;
        /// unregistering must come first because the destroy helpers null the fields these calls
        /// pass.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[ObjLocalSpacePlanarDragHelper][OnDestroy][Enter]");

            if(isStartDraggingCmdForRightHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(startDraggingCmdForRightHand, Command.TriggerHand.RightOnly);
                isStartDraggingCmdForRightHandRegistered = false;
            }
            if (isStartDraggingCmdForLeftHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(startDraggingCmdForLeftHand, Command.TriggerHand.LeftOnly);
                isStartDraggingCmdForLeftHandRegistered = false;
            }

            if (isDepthAndRotateCommandForRightHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                isDepthAndRotateCommandForRightHandRegistered = false;
            }
            if(isDepthAndRotateCommandForLeftHandRegistered)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                isDepthAndRotateCommandForLeftHandRegistered = false;
            }

            // The destroy helpers skip commands that are already null, so calling them for both
            // hands in any state only resets flags and offsets for a hand that had nothing.
            DestroyStartDraggingCommands(Hand.RIGHT);
            DestroyStartDraggingCommands(Hand.LEFT);
            DestroyOperateDepthAndRotateCommands(Hand.RIGHT);
            DestroyOperateDepthAndRotateCommands(Hand.LEFT);

            Debug.Log("[ObjLocalSpacePlanarDragHelper][OnDestroy][Leave]");
        }

        /// <summary>
        /// Runs once from the grip press and then every Update while the hand drags, so every step
        /// below except the final placement is guarded to happen only once per drag; the start-drag
        /// event, though, is raised on every call.
        /// </summary>
        private void DraggingWithHand(Hand inHand)
        {
            EventBus.TriggerEvent(new PDSStartDragUiEvent(inHand));

            // Captured on the first call of a drag and kept until a release clears it, so later
            // frames use the same plane even if the target rotates.
            if (!isTargetNormalOnStartDraggingRetrieved)
            {
                targetNormalOnStartDragging = -targetTransform.forward;
                isTargetNormalOnStartDraggingRetrieved = true;
            }

            if (Hand.RIGHT == inHand)
            {
                dragController = VRSystem.instance.RightControllerManager;
            }
            else if (Hand.LEFT == inHand)
            {
                dragController = VRSystem.instance.LeftControllerManager;
            }
            
            // The drag ray starts at the controller and points along its forward axis.
            Vector3 rayOrigin = dragController.ControllerObj.transform.position;
            Vector3 rayDir = dragController.ControllerObj.transform.forward;

            if(Hand.RIGHT == inHand)
            {
                // Measures the grab offset once per drag. If the physics raycast hits nothing the
                // flag stays false, so the offset keeps its last value and the next frame tries
                // again.
                if (!calculatedOffsetForRightHand)
                {
                    // The one-element array only holds the out hit for Physics.Raycast.
                    RaycastHit[] rayHits = new RaycastHit[1];
                    if (Physics.Raycast(rayOrigin, rayDir, out rayHits[0]))
                    {
                        Vector3 projectOnTargetPlane;
                        // Projects the hit point onto the drag plane by casting from it along the
                        // target's forward. Example: target at (0,0,5) facing +z gives normal
                        // (0,0,-1); a hit at (0.2,0.3,5) projects to (0.2,0.3,5) and the offset
                        // becomes (-0.2,-0.3,0).
                        if (!IsRayIntersectWithPlane(rayHits[0].point, -targetNormalOnStartDragging, targetTransform.position, targetNormalOnStartDragging, out projectOnTargetPlane))
                        {
                            Debug.LogError("[ObjLocalSpacePlanarDragHelper][StartDraggingWithHand] Didn't find the projected point of the start dragging raycast hitpoint on the UI's plane");

                            // Plane.Raycast fails when the plane is behind the cast origin, as for
                            // a hit at (0.2,0.3,5.1) in the example; starting one unit back along
                            // the normal, from (0.2,0.3,4.1), reaches the plane at (0.2,0.3,5).
                            if(!IsRayIntersectWithPlane(rayHits[0].point + targetNormalOnStartDragging, -targetNormalOnStartDragging, targetTransform.position, targetNormalOnStartDragging, out projectOnTargetPlane))
                            {
                                Debug.LogError("[ObjLocalSpacePlanarDragHelper][StartDraggingWithHand] Re-calc the projected point again but didn't hit");
                                // If both casts fail the projection falls back to the target
                                // position, giving a zero offset.
                                projectOnTargetPlane = targetTransform.position;
                            }
                        }

                        // Target minus a point on the plane through the target, so the offset lies
                        // in the plane and adding it never changes the target's depth.
                        startDragPointToTargetOffsetForRightHand = targetTransform.position - projectOnTargetPlane;
                        Debug.Log("[ObjLocalSpacePlanarDragHelper][StartDraggingWithHand] offset : " + startDragPointToTargetOffsetForRightHand.ToString());
                        calculatedOffsetForRightHand = true;
                    }
                }
            }
            else if(Hand.LEFT == inHand)
            {
                if(!calculatedOffsetForLeftHand)
                {
                    // Same offset capture as for the right hand, writing the left-hand offset and
                    // flag.
                    RaycastHit[] rayHits = new RaycastHit[1];
                    if (Physics.Raycast(rayOrigin, rayDir, out rayHits[0]))
                    {
                        Vector3 projectOnTargetPlane;
                        if (!IsRayIntersectWithPlane(rayHits[0].point, -targetNormalOnStartDragging, targetTransform.position, targetNormalOnStartDragging, out projectOnTargetPlane))
                        {
                            Debug.LogError("[ObjLocalSpacePlanarDragHelper][StartDraggingWithHand] Didn't find the projected point of the start dragging raycast hitpoint on the UI's plane");

                            if(!IsRayIntersectWithPlane(rayHits[0].point + targetNormalOnStartDragging, -targetNormalOnStartDragging, targetTransform.position, targetNormalOnStartDragging, out projectOnTargetPlane))
                            {
                                Debug.LogError("[ObjLocalSpacePlanarDragHelper][StartDraggingWithHand] Re-calc the projected point again but didn't hit");
                                projectOnTargetPlane = targetTransform.position;
                            }
                        }

                        startDragPointToTargetOffsetForLeftHand = targetTransform.position - projectOnTargetPlane;
                        Debug.Log("[ObjLocalSpacePlanarDragHelper][StartDraggingWithHand] offset : " + startDragPointToTargetOffsetForLeftHand.ToString());
                        calculatedOffsetForLeftHand = true;
                    }
                }
            }
            else
            {
                Debug.LogError("[ObjLocalSpacePlanarDragHelper][StartDraggingWithHand] Unknown hand : " + inHand.ToString());
            }

            // The first frame of a drag notifies listeners, marks the hand as dragging and pushes
            // the target along the normal; the push comes after the offset was measured, and the
            // offset lies in the plane, so it still applies.
            if (Hand.RIGHT == inHand)
            {
                if (!isDraggingByRightHand)
                {
                    // Null entries in the callback list are skipped; each listener gets the hand
                    // that started dragging.
                    for (int i = 0; i < startDraggingWithHandCbs.Count; i++)
                    {
                        if (startDraggingWithHandCbs[i] != null)
                        {
                            startDraggingWithHandCbs[i](Hand.RIGHT);
                        }
                    }

                    isDraggingByRightHand = true;

                    // Move toward the normal direction
                    targetTransform.position = targetTransform.position + targetNormalOnStartDragging.normalized * moveTowardDistanceWhenStartDragging;
                }

                // Touchpad commands are registered once per drag;
                // CreateDepthAndRotateOperationCommand reuses any command objects that still
                // exist.
                if(!isDepthAndRotateCommandForRightHandRegistered)
                {
                    CreateDepthAndRotateOperationCommand(Hand.RIGHT);

                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(incDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(decDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);

                    isDepthAndRotateCommandForRightHandRegistered = true;
                }
            }
            else if(Hand.LEFT == inHand)
            {
                // Left-hand first-frame handling, matching the right-hand branch.
                if (!isDraggingByLeftHand)
                {
                    for (int i = 0; i < startDraggingWithHandCbs.Count; i++)
                    {
                        if (startDraggingWithHandCbs[i] != null)
                        {
                            startDraggingWithHandCbs[i](Hand.LEFT);
                        }
                    }

                    isDraggingByLeftHand = true;

                    // Move toward the normal direction
                    targetTransform.position = targetTransform.position + targetNormalOnStartDragging.normalized * moveTowardDistanceWhenStartDragging;
                }

                // Registers the left hand's touchpad commands only while none are registered for
                // it.
                if (!isDepthAndRotateCommandForLeftHandRegistered)
                {
                    CreateDepthAndRotateOperationCommand(Hand.LEFT);

                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(incDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(decDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);

                    isDepthAndRotateCommandForLeftHandRegistered = true;
                }
            }
            else
            {
                Debug.LogError("[ObjLocalSpacePlanarDragHelper][StartDraggingWithHand] Unknown hand : " + inHand.ToString());
            }

            // The plane is rebuilt through the target's current position each frame, so pushes and
            // depth changes made during the drag carry over. Example: plane z=5, controller at
            // (0,1,0) facing +z hits (0,1,5); with offset (-0.2,-0.3,0) the target goes to
            // (-0.2,0.7,5).
            if (Hand.RIGHT == inHand)
            {
                Vector3 intersectPos = Vector3.zero;
                // If the ray is parallel to the plane or points away from it, the target stays
                // where it is this frame.
                if (IsRayIntersectWithPlane(rayOrigin, rayDir, targetTransform.position, targetNormalOnStartDragging, out intersectPos))
                {
                    targetTransform.position = intersectPos + startDragPointToTargetOffsetForRightHand;
                }
            }
            else if(Hand.LEFT == inHand)
            {
                Vector3 intersectPos = Vector3.zero;
                if (IsRayIntersectWithPlane(rayOrigin, rayDir, targetTransform.position, targetNormalOnStartDragging, out intersectPos))
                {
                    targetTransform.position = intersectPos + startDragPointToTargetOffsetForLeftHand;
                }
            }
            else
            {
                Debug.LogError("[ObjLocalSpacePlanarDragHelper][StartDraggingWithHand] Unknown hand : " + inHand.ToString());
            }
        }

        /// <summary>
        /// Thin wrappers so Update and the grip toggle share one code path per hand.
        /// </summary>
        private void DraggingForRightHand()
        {
            DraggingWithHand(Hand.RIGHT);
        }

        private void DraggingForLeftHand()
        {
            DraggingWithHand(Hand.LEFT);
        }

        /// <summary>
        /// Wired to the right grip command's PressDownCallback: a press while not dragging starts
        /// the drag and runs its first step at once; the next press releases it.
        /// </summary>
        private void StartOrReleaseDraggingForRightHand()
        {
            Debug.Log("[ObjLocalSpacePlanarDragHelper][StartOrReleaseDraggingForRightHand] isDraggingByRightHand : " + isDraggingByRightHand.ToString());
            if (!isDraggingByRightHand)
            {
                DraggingForRightHand();
            }
            else
            {
                ReleaseDraggingForRightHand();
            }
        }

        /// <summary>
        /// Left-hand toggle, wired to the left grip command.
        /// </summary>
        private void StartOrReleaseDraggingForLeftHand()
        {
            Debug.Log("[ObjLocalSpacePlanarDragHelper][StartOrReleaseDraggingForLeftHand] isDraggingByLeftHand : " + isDraggingByLeftHand.ToString());
            if (!isDraggingByLeftHand)
            {
                DraggingForLeftHand();
            }
            else
            {
                ReleaseDraggingForLeftHand();
            }
        }

        /// <summary>
        /// The end event is raised and the flags reset even when the hand was not dragging. Because
        /// the normal is shared, clearing it here makes a hand that is still dragging recapture it
        /// from the target's current forward on its next frame.
        /// </summary>
        private void ReleaseDraggingForRightHand()
        {
            EventBus.TriggerEvent(new PDSEndDragUiEvent(Hand.RIGHT));

            isTargetNormalOnStartDraggingRetrieved = false;
            calculatedOffsetForRightHand = false;

            // End callbacks fire only for a drag that was actually running, so listeners see one
            // end per start.
            if (isDraggingByRightHand)
            {
                for (int i = 0; i < endDraggingWithHandCbs.Count; i++)
                {
                    if (endDraggingWithHandCbs[i] != null)
                    {
                        endDraggingWithHandCbs[i](Hand.RIGHT);
                    }
                }
                isDraggingByRightHand = false;

                // While the hand still points at the object its grip command stays registered for
                // another drag, and its touchpad commands stay registered with it; otherwise
                // everything for this hand is unregistered and dropped.
                if(!isRightHandPointToDragger && isStartDraggingCmdForRightHandRegistered)
                {
                    // Unregistering precedes the destroy calls, which null the command fields
                    // passed here.
                    VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(startDraggingCmdForRightHand, Command.TriggerHand.RightOnly);

                    if(isDepthAndRotateCommandForRightHandRegistered)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                        DestroyOperateDepthAndRotateCommands(Hand.RIGHT);

                        isDepthAndRotateCommandForRightHandRegistered = false;
                    }

                    DestroyStartDraggingCommands(Hand.RIGHT);

                    isStartDraggingCmdForRightHandRegistered = false;
                }
            }
        }

        /// <summary>
        /// Left-hand release; same order and conditions as the right-hand release.
        /// </summary>
        private void ReleaseDraggingForLeftHand()
        {
            EventBus.TriggerEvent(new PDSEndDragUiEvent(Hand.LEFT));

            isTargetNormalOnStartDraggingRetrieved = false;
            calculatedOffsetForLeftHand = false;

            if (isDraggingByLeftHand)
            {
                for (int i = 0; i < endDraggingWithHandCbs.Count; i++)
                {
                    if (endDraggingWithHandCbs[i] != null)
                    {
                        endDraggingWithHandCbs[i](Hand.LEFT);
                    }
                }
                isDraggingByLeftHand = false;
                // Left-hand commands are kept while the left hand still points at the object.
                if (!isLeftHandPointToDragger && isStartDraggingCmdForLeftHandRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(startDraggingCmdForLeftHand, Command.TriggerHand.LeftOnly);

                    if (isDepthAndRotateCommandForLeftHandRegistered)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        DestroyOperateDepthAndRotateCommands(Hand.LEFT);

                        isDepthAndRotateCommandForLeftHandRegistered = false;
                    }

                    DestroyStartDraggingCommands(Hand.LEFT);

                    isStartDraggingCmdForLeftHandRegistered = false;
                }
            }
        }

        /// <summary>
        /// Moves the target against the captured normal, which is along its forward at drag start.
        /// These commands are registered only from DraggingWithHand, after the normal has been
        /// captured.
        /// </summary>
        private void IncreaseDepthForRightHand()
        {
            targetTransform.position -= targetNormalOnStartDragging.normalized * depthChangeStep;
        }

        private void IncreaseDepthForLeftHand()
        {
            targetTransform.position -= targetNormalOnStartDragging.normalized * depthChangeStep;
        }

        /// <summary>
        /// Moves the target along the captured normal, toward the side its forward pointed away
        /// from at drag start.
        /// </summary>
        private void DecreaseDepthForRightHand()
        {
            targetTransform.position += targetNormalOnStartDragging.normalized * depthChangeStep;
        }

        private void DecreaseDepthForLeftHand()
        {
            targetTransform.position += targetNormalOnStartDragging.normalized * depthChangeStep;
        }

        /// <summary>
        /// Rotation is about the target's own Y axis; since the drag plane uses the captured
        /// normal, rotating does not change where the ray places the target.
        /// </summary>
        private void RotateLocalYClockwiseForRightHand()
        {
            targetTransform.Rotate(new Vector3(0, rotationStep, 0), Space.Self);
        }

        private void RotateLocalYClockwiseForLeftHand()
        {
            targetTransform.Rotate(new Vector3(0, rotationStep, 0), Space.Self);
        }

        /// <summary>
        /// Negative step, undoing one clockwise callback exactly.
        /// </summary>
        private void RotateLocalYCounterClockwiseForRightHand()
        {
            targetTransform.Rotate(new Vector3(0, -rotationStep, 0), Space.Self);
        }

        private void RotateLocalYCounterClockwiseForLeftHand()
        {
            targetTransform.Rotate(new Vector3(0, -rotationStep, 0), Space.Self);
        }

        /// <summary>
        /// Wraps Unity's Plane and Ray. It returns false when the ray is parallel to the plane or
        /// the plane lies behind the ray origin, and then sets the output to zero, so callers must
        /// check the result before using the point.
        /// </summary>
        private bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            Plane plane = new Plane(inPlaneNormal, inPlanePoint);

            Ray ray = new Ray(inRayOrigin, inRayDir);

            float intersectToRayDistance = 0f;
            if (plane.Raycast(ray, out intersectToRayDistance))
            {
                outIntersectPoint = ray.GetPoint(intersectToRayDistance);
                return true;
            }

            outIntersectPoint = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Listeners told which hand started or ended a drag; the Add methods keep at most one copy
        /// of each delegate, with the latest addition last.
        /// </summary>
        private List<CallbackDefs.ObjDelegate> startDraggingWithHandCbs = new List<CallbackDefs.ObjDelegate>();
        private List<CallbackDefs.ObjDelegate> endDraggingWithHandCbs = new List<CallbackDefs.ObjDelegate>();

        /// <summary>
        /// Marks the hand as pointing and, if dragging is allowed, creates and registers that
        /// hand's grip command once; the pointing flag is set even when dragging is not allowed.
        /// </summary>
        public void OnEverySingleHandHoverEnter(Hand inHand, InputInfo inInfo)
        {
            Debug.Log("[ObjLocalSpacePlanarDragHelper][OnEverySingleHandHoverEnter] hand : " + inHand.ToString());
            if (Hand.RIGHT == inHand)
            {
                isRightHandPointToDragger = true;

                if (allowDrag)
                {
                    if (!isStartDraggingCmdForRightHandRegistered)
                    {
                        CreateStartDraggingCommands(inHand);

                        VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(startDraggingCmdForRightHand, Command.TriggerHand.RightOnly);

                        isStartDraggingCmdForRightHandRegistered = true;
                    }
                }
                else
                {
                    Debug.Log("[ObjLocalSpacePlanarDragHelper][OnEverySingleHandHoverEnter] allowDrag is false, didn't register drag command");
                }
            }
            else if (Hand.LEFT == inHand)
            {
                isLeftHandPointToDragger = true;
                if (allowDrag)
                {
                    if (!isStartDraggingCmdForLeftHandRegistered)
                    {
                        CreateStartDraggingCommands(inHand);

                        VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(startDraggingCmdForLeftHand, Command.TriggerHand.LeftOnly);

                        isStartDraggingCmdForLeftHandRegistered = true;
                    }
                }
                else
                {
                    Debug.Log("[ObjLocalSpacePlanarDragHelper][OnEverySingleHandHoverEnter] allowDrag is false, didn't register drag command");
                }
            }
        }

        /// <summary>
        /// Hover stay needs no work; once the grip press starts a drag, Update moves the target.
        /// </summary>
        public void OnEverySingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
            
        }

        /// <summary>
        /// Clears the pointing flag. If the hand is dragging, its commands stay registered so the
        /// drag continues after the ray leaves the object and the release does the teardown. Any
        /// hand other than the right is treated as the left.
        /// </summary>
        public void OnEverySingleHandHoverExit(Hand inHand, InputInfo inInfo)
        {
            Debug.Log("[ObjLocalSpacePlanarDragHelper][OnEverySingleHandHoverExit] hand : " + inHand.ToString());
            if (Hand.RIGHT == inHand)
            {
                isRightHandPointToDragger = false;
                if (!isDraggingByRightHand && isStartDraggingCmdForRightHandRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(startDraggingCmdForRightHand, Command.TriggerHand.RightOnly);

                    if (isDepthAndRotateCommandForRightHandRegistered)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForRightHand, Command.TriggerHand.RightOnly);
                        DestroyOperateDepthAndRotateCommands(inHand);

                        isDepthAndRotateCommandForRightHandRegistered = false;
                    }

                    DestroyStartDraggingCommands(inHand);

                    isStartDraggingCmdForRightHandRegistered = false;
                }
            }
            else
            {
                isLeftHandPointToDragger = false;
                if (!isDraggingByLeftHand && isStartDraggingCmdForLeftHandRegistered)
                {
                    // Unregisters the left grip command, then the touchpad commands if registered,
                    // before the destroy helpers null them.
                    VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(startDraggingCmdForLeftHand, Command.TriggerHand.LeftOnly);

                    if (isDepthAndRotateCommandForLeftHandRegistered)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(incDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(decDepthCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(rotateLocalYClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(rotateLocalYCounterClockwiseCmdForLeftHand, Command.TriggerHand.LeftOnly);
                        DestroyOperateDepthAndRotateCommands(inHand);

                        isDepthAndRotateCommandForLeftHandRegistered = false;
                    }

                    DestroyStartDraggingCommands(inHand);

                    isStartDraggingCmdForLeftHandRegistered = false;
                }
            }
        }

        /// <summary>
        /// Creates a hand's grip command only if none exists, tags it with that hand and wires its
        /// PressDownCallback to the hand's toggle; registering it with the hotkey manager is left
        /// to the caller.
        /// </summary>
        private void CreateStartDraggingCommands(Hand inHand)
        {
            Debug.Log("[ObjLocalSpacePlanarDragHelper][CreateStartDraggingCommands][Enter] inHand : " + inHand.ToString());

            if (Hand.RIGHT == inHand)
            {
                if (startDraggingCmdForRightHand == null)
                {
                    startDraggingCmdForRightHand = new ObjDragStartDraggingCommand();
                    startDraggingCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    startDraggingCmdForRightHand.PressDownCallback += new UnityEngine.Events.UnityAction(StartOrReleaseDraggingForRightHand);
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (startDraggingCmdForLeftHand == null)
                {
                    startDraggingCmdForLeftHand = new ObjDragStartDraggingCommand();
                    startDraggingCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    startDraggingCmdForLeftHand.PressDownCallback += new UnityEngine.Events.UnityAction(StartOrReleaseDraggingForLeftHand);
                }
            }
            else
            {
                Debug.LogError("[ObjLocalSpacePlanarDragHelper][CreateStartDraggingCommands] Unknown hand : " + inHand.ToString());
            }

            Debug.Log("[ObjLocalSpacePlanarDragHelper][CreateStartDraggingCommands][Leave]");
        }

        /// <summary>
        /// Creates the four touchpad commands of a hand, each only if missing. These are wired to
        /// PressCallback, whereas the grip command uses PressDownCallback.
        /// </summary>
        private void CreateDepthAndRotateOperationCommand(Hand inHand)
        {
            Debug.Log("[ObjLocalSpacePlanarDragHelper][CreateDepthAndRotateOperationCommand][Enter] inHand : " + inHand.ToString());

            if (Hand.RIGHT == inHand)
            {
                if (incDepthCmdForRightHand == null)
                {
                    incDepthCmdForRightHand = new ObjDragIncreaseDepthCommand();
                    incDepthCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    incDepthCmdForRightHand.PressCallback += new UnityEngine.Events.UnityAction(IncreaseDepthForRightHand);
                }
                if (decDepthCmdForRightHand == null)
                {
                    decDepthCmdForRightHand = new ObjDragDecreaseDepthCommand();
                    decDepthCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    decDepthCmdForRightHand.PressCallback += new UnityEngine.Events.UnityAction(DecreaseDepthForRightHand);
                }
                if (rotateLocalYClockwiseCmdForRightHand == null)
                {
                    rotateLocalYClockwiseCmdForRightHand = new ObjDragRotateLocalYClockwiseCommand();
                    rotateLocalYClockwiseCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    rotateLocalYClockwiseCmdForRightHand.PressCallback += new UnityEngine.Events.UnityAction(RotateLocalYClockwiseForRightHand);
                }
                if (rotateLocalYCounterClockwiseCmdForRightHand == null)
                {
                    rotateLocalYCounterClockwiseCmdForRightHand = new ObjDragRotateLocalYCounterClockwiseCommand();
                    rotateLocalYCounterClockwiseCmdForRightHand.CurrentTriggerHand = Command.TriggerHand.RightOnly;
                    rotateLocalYCounterClockwiseCmdForRightHand.PressCallback += new UnityEngine.Events.UnityAction(RotateLocalYCounterClockwiseForRightHand);
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (incDepthCmdForLeftHand == null)
                {
                    incDepthCmdForLeftHand = new ObjDragIncreaseDepthCommand();
                    incDepthCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    incDepthCmdForLeftHand.PressCallback += new UnityEngine.Events.UnityAction(IncreaseDepthForLeftHand);
                }
                if (decDepthCmdForLeftHand == null)
                {
                    decDepthCmdForLeftHand = new ObjDragDecreaseDepthCommand();
                    decDepthCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    decDepthCmdForLeftHand.PressCallback += new UnityEngine.Events.UnityAction(DecreaseDepthForLeftHand);
                }
                if (rotateLocalYClockwiseCmdForLeftHand == null)
                {
                    rotateLocalYClockwiseCmdForLeftHand = new ObjDragRotateLocalYClockwiseCommand();
                    rotateLocalYClockwiseCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    rotateLocalYClockwiseCmdForLeftHand.PressCallback += new UnityEngine.Events.UnityAction(RotateLocalYClockwiseForLeftHand);
                }
                if (rotateLocalYCounterClockwiseCmdForLeftHand == null)
                {
                    rotateLocalYCounterClockwiseCmdForLeftHand = new ObjDragRotateLocalYCounterClockwiseCommand();
                    rotateLocalYCounterClockwiseCmdForLeftHand.CurrentTriggerHand = Command.TriggerHand.LeftOnly;
                    rotateLocalYCounterClockwiseCmdForLeftHand.PressCallback += new UnityEngine.Events.UnityAction(RotateLocalYCounterClockwiseForLeftHand);
                }
            }
            else
            {
                Debug.LogError("[ObjLocalSpacePlanarDragHelper][CreateDepthAndRotateOperationCommand] Unknown hand : " + inHand.ToString());
            }

            Debug.Log("[ObjLocalSpacePlanarDragHelper][CreateDepthAndRotateOperationCommand][Leave]");
        }

        /// <summary>
        /// Detaches the toggle and nulls the grip command so the next hover builds a fresh one, and
        /// clears the offset so the next drag measures it again. Removing with a new UnityAction
        /// works because delegates for the same method and instance compare equal.
        /// </summary>
        private void DestroyStartDraggingCommands(Hand inHand)
        {
            Debug.Log("[ObjLocalSpacePlanarDragHelper][DestroyStartDraggingCommands][Enter] inHand : " + inHand.ToString());

            if (Hand.RIGHT == inHand)
            {
                if (startDraggingCmdForRightHand != null)
                {
                    startDraggingCmdForRightHand.PressDownCallback -= new UnityEngine.Events.UnityAction(StartOrReleaseDraggingForRightHand);
                    startDraggingCmdForRightHand = null;
                }

                calculatedOffsetForRightHand = false;
                startDragPointToTargetOffsetForRightHand = Vector3.zero;
            }
            else if (Hand.LEFT == inHand)
            {
                if (startDraggingCmdForLeftHand != null)
                {
                    startDraggingCmdForLeftHand.PressDownCallback -= new UnityEngine.Events.UnityAction(StartOrReleaseDraggingForLeftHand);
                    startDraggingCmdForLeftHand = null;
                }

                calculatedOffsetForLeftHand = false;
                startDragPointToTargetOffsetForLeftHand = Vector3.zero;
            }
            else
            {
                Debug.LogError("[ObjLocalSpacePlanarDragHelper][DestroyStartDraggingCommands] Unknown hand : " + inHand.ToString());
            }

            Debug.Log("[ObjLocalSpacePlanarDragHelper][DestroyStartDraggingCommands][Leave]");
        }

        /// <summary>
        /// Detaches and nulls the hand's four touchpad commands and clears its registered flag;
        /// callers must unregister them from the hotkey manager first, since the references are
        /// gone afterwards.
        /// </summary>
        private void DestroyOperateDepthAndRotateCommands(Hand inHand)
        {
            Debug.Log("[ObjLocalSpacePlanarDragHelper][DestroyOperateDepthAndRotateCommands][Enter] inHand : " + inHand.ToString());

            if (Hand.RIGHT == inHand)
            {
                if (incDepthCmdForRightHand != null)
                {
                    incDepthCmdForRightHand.PressCallback -= new UnityEngine.Events.UnityAction(IncreaseDepthForRightHand);
                    incDepthCmdForRightHand = null;
                }
                if (decDepthCmdForRightHand != null)
                {
                    decDepthCmdForRightHand.PressCallback -= new UnityEngine.Events.UnityAction(DecreaseDepthForRightHand);
                    decDepthCmdForRightHand = null;
                }
                if (rotateLocalYClockwiseCmdForRightHand != null)
                {
                    rotateLocalYClockwiseCmdForRightHand.PressCallback -= new UnityEngine.Events.UnityAction(RotateLocalYClockwiseForRightHand);
                    rotateLocalYClockwiseCmdForRightHand = null;
                }
                if (rotateLocalYCounterClockwiseCmdForRightHand != null)
                {
                    rotateLocalYCounterClockwiseCmdForRightHand.PressCallback -= new UnityEngine.Events.UnityAction(RotateLocalYCounterClockwiseForRightHand);
                    rotateLocalYCounterClockwiseCmdForRightHand = null;
                }

                isDepthAndRotateCommandForRightHandRegistered = false;
            }
            else if (Hand.LEFT == inHand)
            {
                if (incDepthCmdForLeftHand != null)
                {
                    incDepthCmdForLeftHand.PressCallback -= new UnityEngine.Events.UnityAction(IncreaseDepthForLeftHand);
                    incDepthCmdForLeftHand = null;
                }
                if (decDepthCmdForLeftHand != null)
                {
                    decDepthCmdForLeftHand.PressCallback -= new UnityEngine.Events.UnityAction(DecreaseDepthForLeftHand);
                    decDepthCmdForLeftHand = null;
                }
                if (rotateLocalYClockwiseCmdForLeftHand != null)
                {
                    rotateLocalYClockwiseCmdForLeftHand.PressCallback -= new UnityEngine.Events.UnityAction(RotateLocalYClockwiseForLeftHand);
                    rotateLocalYClockwiseCmdForLeftHand = null;
                }
                if (rotateLocalYCounterClockwiseCmdForLeftHand != null)
                {
                    rotateLocalYCounterClockwiseCmdForLeftHand.PressCallback -= new UnityEngine.Events.UnityAction(RotateLocalYCounterClockwiseForLeftHand);
                    rotateLocalYCounterClockwiseCmdForLeftHand = null;
                }

                isDepthAndRotateCommandForLeftHandRegistered = false;
            }
            else
            {
                Debug.LogError("[ObjLocalSpacePlanarDragHelper][DestroyOperateDepthAndRotateCommands] Unknown hand : " + inHand.ToString());
            }

            Debug.Log("[ObjLocalSpacePlanarDragHelper][DestroyOperateDepthAndRotateCommands][Leave]");
        }

        /// <summary>
        /// Removing an existing copy before adding keeps each delegate in the list once and moves
        /// it to the end of the call order.
        /// </summary>
        public void AddStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if(startDraggingWithHandCbs.Contains(inCb))
            {
                startDraggingWithHandCbs.Remove(inCb);
            }

            startDraggingWithHandCbs.Add(inCb);
        }

        /// <summary>
        /// Same de-duplicating add for end-of-drag listeners.
        /// </summary>
        public void AddEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
            {
                endDraggingWithHandCbs.Remove(inCb);
            }

            endDraggingWithHandCbs.Add(inCb);
        }

        /// <summary>
        /// Because the add methods keep one copy, a single removal takes the listener out
        /// completely.
        /// </summary>
        public void RemoveStartDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if(startDraggingWithHandCbs.Contains(inCb))
            {
                startDraggingWithHandCbs.Remove(inCb);
            }
        }

        public void RemoveEndDraggingWithHandCb(CallbackDefs.ObjDelegate inCb)
        {
            if (endDraggingWithHandCbs.Contains(inCb))
            {
                endDraggingWithHandCbs.Remove(inCb);
            }
        }

        /// <summary>
        /// Gates only new grip registrations in hover enter; a grip command registered before
        /// dragging was disallowed stays registered.
        /// </summary>
        private bool allowDrag = true;

        // Let this helper start drag or not
        public void SetAllowDrag(bool inAllow)
        {
            // Turning dragging off ends any running drag through the normal release path, so end
            // events and callbacks still fire.
            allowDrag = inAllow;
            if(!allowDrag)
            {
                if(isDraggingByRightHand)
                {
                    ReleaseDraggingForRightHand();
                }

                if(isDraggingByLeftHand)
                {
                    ReleaseDraggingForLeftHand();
                }
            }
        }
    }
}
