/*
 * Moves a Unity ScrollRect's content from VR input in three ways: dragging with a controller
 * pointer or hand ray after a press on the content, holding touchpad up/down buttons, and swiping
 * on a phone-type controller's touchpad. Each frame Update returns early when the relevant
 * scrollbar's size is 1, otherwise runs the drag path first and falls back to per-hand command
 * registration when no drag is active. A hand's commands are registered with the hotkey manager
 * while that hand's controller ray hits inside the viewport rectangle, and unregistered when it
 * leaves. A drag starts in OnContentPressDown, which records a start point on the viewport plane
 * and drops all commands, and it ends on trigger or pinch release or in OnDisable.
 */
using CommonComponent;
using CommonComponent.Extension;
using CommonComponent.HandTracking;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRMeeting.Commands;

namespace VRMeeting.UI
{
    public class VrsScrollViewHandler : MonoBehaviour
    {
        /// <summary>
        /// Content movement in units per second while a touchpad up or down button command fires;
        /// the four hand scroll methods multiply it by Time.deltaTime.
        /// </summary>
        [SerializeField]
        float touchpadMoveSpeed = 250.0f;
        /// <summary>
        /// Speed factor for touchpad swipes in OnTouch, where it is scaled by Time.deltaTime and by
        /// the touch delta divided by 0.1.
        /// </summary>
        [SerializeField]
        float pacTouchPadMovepeed = 250.0f;

        [SerializeField]
        Menu.IScrollBarHelper scrollBar;
        [SerializeField]
        ScrollRect scrollRect;
        /// <summary>
        /// Read once in Awake: BottomToTop and TopToBottom give vertical scrolling, the other two
        /// horizontal.
        /// </summary>
        [SerializeField]
        Scrollbar.Direction direction = Scrollbar.Direction.BottomToTop;

        /// <summary>
        /// Raised when a touchpad up or down button command of either hand is pressed down and
        /// released.
        /// </summary>
        [SerializeField]
        UnityEvent onScrollBegan;
        [SerializeField]
        UnityEvent onScrollEnded;
        /// <summary>
        /// onDragBegan fires once a drag passes the movement threshold; onDragEnded fires one frame
        /// after such a drag stops.
        /// </summary>
        [SerializeField]
        UnityEvent onDragBegan;
        [SerializeField]
        UnityEvent onDragEnded;

        /// <summary>
        /// Rebuilt on every IsRayIntersectWithViewport call, so it follows the viewport as it moves
        /// in the world.
        /// </summary>
        Plane viewportPlane;

        bool bottomToTop;
        bool leftToRight;
        /// <summary>
        /// Selects the y axis of content and input when true, the x axis otherwise.
        /// </summary>
        bool isVertical;

        /// <summary>
        /// Last touchpad position seen by the touch command. It is seeded on press down and set to
        /// zero on press up or when a zero position arrives, so every swipe measures deltas from
        /// its own start.
        /// </summary>
        Vector2 previousPoint = Vector2.zero;

        /// <summary>
        /// Two commands per hand, wired to handlers in Awake and handed to the hotkey manager while
        /// that hand's ray is on the viewport.
        /// </summary>
        ScrollBarScrollUpByControllerButtonCommand scrollBarScrollUpByRightHandControllerButtonCommand;
        ScrollBarScrollDownByControllerButtonCommand scrollBarScrollDownByRightHandControllerButtonCommand;
        ScrollBarScrollUpByControllerButtonCommand scrollBarScrollUpByLeftHandControllerButtonCommand;
        ScrollBarScrollDownByControllerButtonCommand scrollBarScrollDownByLeftHandControllerButtonCommand;
        /// <summary>
        /// One instance serves both hands; it is registered with RightOnly or LeftOnly per hand.
        /// </summary>
        PACTouchCommand pacTouchCommand;
        /// <summary>
        /// True while either the button pair or the touch command is registered for that hand. The
        /// register and unregister methods test it, so calling them every frame adds or removes a
        /// command once. Because both kinds share the flag, a hand holding button commands does not
        /// also get the touch command.
        /// </summary>
        bool isRegisteredScrollCommandForRightHand;
        bool isRegisteredScrollCommandForLeftHand;

        private RaycastHit[] raycastHits;

        // Drag Scroll
        private const int THRESHOLD_DIFF_ON_SCROLL = 5;
        /// <summary>
        /// The press-down handler ignores one hand while the other is dragging, so at most one of
        /// these is set.
        /// </summary>
        private bool isRightHandPressedDown;
        private bool isLeftHandPressedDown;
        /// <summary>
        /// Chosen at press time from which manager the input info carries. It decides whether the
        /// ray comes from the hand-tracking ray or the controller pointer, and whether release
        /// means pinch-up or trigger press-up.
        /// </summary>
        private bool isUseHandTracking;
        /// <summary>
        /// Offset along the scroll axis, in viewport local units, between the current ray hit and
        /// startToScrollPoint. The last value holds what has already been applied, so each frame
        /// adds only the change: start y 0, hit 3 moves content +3, then hit 8 moves it +5, 8 in
        /// total.
        /// </summary>
        private float pressAndScrollDiffValue;
        private float lastPressAndScrollDiffValue;
        /// <summary>
        /// Press point in viewport local space, the origin for all drag offsets.
        /// </summary>
        private Vector3 startToScrollPoint;
        /// <summary>
        /// Becomes true once the offset exceeds the threshold, and pairs onDragBegan with a later
        /// onDragEnded.
        /// </summary>
        private bool isStartDragScrolling;

        void Awake()
        {
            raycastHits = new RaycastHit[5];

            scrollBarScrollUpByRightHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
            scrollBarScrollDownByRightHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
            // Callback moves the content while a button is held, and OnPressedDown and OnPressedUp
            // bracket that with the scroll began and ended events. Up and down commands of both
            // hands share those two event handlers.
            scrollBarScrollUpByRightHandControllerButtonCommand.Callback += RightHandScrollUp;
            scrollBarScrollDownByRightHandControllerButtonCommand.Callback += RightHandScrollDown;
            scrollBarScrollUpByRightHandControllerButtonCommand.OnPressedDown += OnScrollBagan;
            scrollBarScrollUpByRightHandControllerButtonCommand.OnPressedUp += OnScrollEnded;
            scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedDown += OnScrollBagan;
            scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedUp += OnScrollEnded;
            scrollBarScrollUpByLeftHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
            scrollBarScrollDownByLeftHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
            scrollBarScrollUpByLeftHandControllerButtonCommand.Callback += LeftHandScrollUp;
            scrollBarScrollUpByLeftHandControllerButtonCommand.OnPressedDown += OnScrollBagan;
            scrollBarScrollUpByLeftHandControllerButtonCommand.OnPressedUp += OnScrollEnded;
            scrollBarScrollDownByLeftHandControllerButtonCommand.Callback += LeftHandScrollDown;
            scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedDown += OnScrollBagan;
            scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedUp += OnScrollEnded;

            // OnPress streams touch positions into OnTouch; press down and up seed and reset
            // previousPoint.
            pacTouchCommand = new PACTouchCommand();
            pacTouchCommand.OnPress += this.OnTouch;
            pacTouchCommand.OnPressDown += OnPacTouchDown;
            pacTouchCommand.OnPressUp += OnPacTouchUp;

            bottomToTop = (direction == Scrollbar.Direction.BottomToTop);
            leftToRight = (direction == Scrollbar.Direction.LeftToRight);
            // The movement code reads isVertical, so both vertical directions scroll with the same
            // sign.
            isVertical = (direction == Scrollbar.Direction.BottomToTop || direction == Scrollbar.Direction.TopToBottom);
        }

        /// <summary>
        /// Detaches this component's handlers from the command objects and drops the references.
        /// </summary>
        void OnDestroy()
        {
            if (null != scrollBarScrollUpByRightHandControllerButtonCommand)
            {
                scrollBarScrollUpByRightHandControllerButtonCommand.Callback -= RightHandScrollUp;
                scrollBarScrollUpByRightHandControllerButtonCommand = null;
            }
            if (null != scrollBarScrollDownByRightHandControllerButtonCommand)
            {
                scrollBarScrollDownByRightHandControllerButtonCommand.Callback -= RightHandScrollDown;
                scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }
            if (null != scrollBarScrollDownByRightHandControllerButtonCommand)
            {
                scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedDown -= OnScrollBagan;
                scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }
            if (null != scrollBarScrollDownByRightHandControllerButtonCommand)
            {
                scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedUp -= OnScrollEnded;
                scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }
            if (null != scrollBarScrollUpByLeftHandControllerButtonCommand)
            {
                scrollBarScrollUpByLeftHandControllerButtonCommand.Callback -= LeftHandScrollUp;
                scrollBarScrollUpByLeftHandControllerButtonCommand = null;
            }
            if (null != scrollBarScrollDownByLeftHandControllerButtonCommand)
            {
                scrollBarScrollDownByLeftHandControllerButtonCommand.Callback -= LeftHandScrollDown;
                scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }
            if (null != scrollBarScrollDownByLeftHandControllerButtonCommand)
            {
                scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedDown -= OnScrollBagan;
                scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }
            if (null != scrollBarScrollDownByLeftHandControllerButtonCommand)
            {
                scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedUp -= OnScrollEnded;
                scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }
            if (null != scrollBarScrollUpByRightHandControllerButtonCommand)
            {
                scrollBarScrollUpByRightHandControllerButtonCommand.OnPressedDown -= OnScrollBagan;
                scrollBarScrollUpByRightHandControllerButtonCommand = null;
            }
            if (null != scrollBarScrollUpByLeftHandControllerButtonCommand)
            {
                scrollBarScrollUpByLeftHandControllerButtonCommand.OnPressedUp -= OnScrollEnded;
                scrollBarScrollUpByLeftHandControllerButtonCommand = null;
            }
            if (null != pacTouchCommand)
            {
                pacTouchCommand.OnPress -= this.OnTouch;
                pacTouchCommand.OnPressDown -= OnPacTouchDown;
                pacTouchCommand.OnPressUp -= OnPacTouchUp;
                pacTouchCommand = null;
            }
        }

        /// <summary>
        /// Removes command registrations for both hands and ends any drag, so a disabled view keeps
        /// no hotkey commands and a drag does not carry over when it is enabled again.
        /// </summary>
        void OnDisable()
        {
            UnregisterAllCommand(Hand.RIGHT);
            UnregisterAllCommand(Hand.LEFT);
            OnStopDragScroll();
        }

        /// <summary>
        /// Per-frame entry point. The scrollbar check gates both drag and command handling, and
        /// drag handling runs before command registration.
        /// </summary>
        private void Update()
        {
            if (isVertical)
            {
                // A scrollbar size of 1 means the handle fills the track, so the content fits the
                // viewport and there is nothing to scroll this frame.
                if (scrollRect.verticalScrollbar.size == 1
                    || scrollRect.verticalScrollbar.size == 1
                    || scrollRect.verticalScrollbar.size == 1)
                {
                    return;
                }
            }
            else
            {
                if (scrollRect.horizontalScrollbar.size == 1
                    || scrollRect.horizontalScrollbar.size == 1
                    || scrollRect.horizontalScrollbar.size == 1)
                {
                    return;
                }
            }

            // On the frame a drag is released this returns false, so command registration runs
            // again in that same frame.
            if (!UpdateForDragScroll())
            {
                UpdateForScroll();
            }
        }

        /// <summary>
        /// Intersects a world-space ray with the viewport's plane, whose normal is the viewport's
        /// back direction through its position. Plane.Raycast returns false for a parallel ray or
        /// one whose hit lies behind the origin. The point is returned in world space, and callers
        /// convert it to viewport local coordinates.
        /// </summary>
        private bool IsRayIntersectWithViewport(Vector3 inRayOrigin, Vector3 inRayDir, out Vector3 outIntersectPoint)
        {
            Ray ray = new Ray(inRayOrigin, inRayDir);
            viewportPlane = new Plane(-scrollRect.viewport.forward, scrollRect.viewport.position);

            float enter = 0.0f;
            if (viewportPlane.Raycast(ray, out enter))
            {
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
        /// Keeps each hand's registration in line with where its controller points: registers while
        /// it points inside the viewport, unregisters otherwise. The flags make the repeated calls
        /// add or remove a command once.
        /// </summary>
        private void UpdateForScroll()
        {
            if (IsRightControllerPointToViewport())
            {
                if (IsControllerPAC())
                {
                    RegisterPACCommand(Hand.RIGHT);
                }
                else
                {
                    RegisterScrollCommand(Hand.RIGHT);
                }
            }
            else
            {
                UnregisterAllCommand(Hand.RIGHT);
            }

            if (IsLeftControllerPointToViewport())
            {
                if (IsControllerPAC())
                {
                    RegisterPACCommand(Hand.LEFT);
                }
                else
                {
                    RegisterScrollCommand(Hand.LEFT);
                }
            }
            else
            {
                UnregisterAllCommand(Hand.LEFT);
            }
        }


        /// <summary>
        /// Decides for both hands at once whether touch-position scrolling replaces the up/down
        /// buttons, based on whether a Phone render model type is reported.
        /// </summary>
        private bool IsControllerPAC()
        {
            var controllerType = VRSystem.instance.Input.OneOfControllerIsType(VRControllerRenderModelType.Phone);
            return controllerType;
        }

        /// <summary>
        /// Uses the controller object's transform, not the pointer used for dragging. The hit is
        /// taken into viewport local space and must lie strictly inside the rect: with xMin -200
        /// and xMax 200, a hit at x 200 returns false. z is not tested because the point lies on
        /// the viewport plane.
        /// </summary>
        private bool IsRightControllerPointToViewport()
        {
            Vector3 rightControllerPosition = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
            Vector3 rightControllerDirection = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
            // 지금 슬라이더가 2D UI이여서 평면 변환만 하고 직교로 바꾸지 않습니다.
            // 2D UI가 아닌경우는 직교변환 필요합니다.
            Vector3 IntersectPoint;
            if (IsRayIntersectWithViewport(rightControllerPosition, rightControllerDirection, out IntersectPoint))
            {
                IntersectPoint = scrollRect.viewport.InverseTransformPoint(IntersectPoint);
                return (scrollRect.viewport.rect.xMin < IntersectPoint.x) && (IntersectPoint.x < scrollRect.viewport.rect.xMax)
                        && (scrollRect.viewport.rect.yMin < IntersectPoint.y) && (IntersectPoint.y < scrollRect.viewport.rect.yMax);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same test as the right-hand version, using the left controller object.
        /// </summary>
        private bool IsLeftControllerPointToViewport()
        {
            Vector3 leftControllerPosition = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
            Vector3 leftControllerDirection = VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward;
            // 지금 슬라이더가 2D UI이여서 평면 변환만 하고 직교로 바꾸지 않습니다.
            // 2D UI가 아닌경우는 직교변환 필요합니다.
            Vector3 IntersectPoint;

            if (IsRayIntersectWithViewport(leftControllerPosition, leftControllerDirection, out IntersectPoint))
            {
                IntersectPoint = scrollRect.viewport.InverseTransformPoint(IntersectPoint);
                return (scrollRect.viewport.rect.xMin < IntersectPoint.x) && (IntersectPoint.x < scrollRect.viewport.rect.xMax)
                        && (scrollRect.viewport.rect.yMin < IntersectPoint.y) && (IntersectPoint.y < scrollRect.viewport.rect.yMax);
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Registers the shared touch command for one hand. Nothing happens if that hand's flag is
        /// already set, including when button commands hold it.
        /// </summary>
        protected void RegisterPACCommand(Hand hand)
        {
            if (Hand.LEFT == hand)
            {
                if (false == isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(this.pacTouchCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = true;

                    Debug.Log("[ScrollViewDragAndScrollHandler::RegisterPACCommand] Register pacTouchCommand for left hand");
                }
            }
            else if (Hand.RIGHT == hand)
            {
                if (false == isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(this.pacTouchCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = true;

                    Debug.Log("[ScrollViewDragAndScrollHandler::RegisterPACCommand] Register pacTouchCommand for right hand");
                }
            }
            else
            {
                Debug.LogError("[ScrollViewDragAndScrollHandler::RegisterScrollCommand] Unknown hand : " + hand.ToString());
            }
        }


        /// <summary>
        /// Counterpart of RegisterPACCommand; clears the hand's flag after unregistering the touch
        /// command.
        /// </summary>
        void UnregisterPacCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(this.pacTouchCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = false;

                    Debug.Log("[ScrollViewDragAndScrollHandler::UnRegisterPACCommand] UnRegister pacTouchCommand for right hand");
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(this.pacTouchCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = false;

                    Debug.Log("[ScrollViewDragAndScrollHandler::UnRegisterPACCommand] UnRegister pacTouchCommand for left hand");
                }
            }
            else
            {
                Debug.LogError("[ScrollViewDragAndScrollHandler::RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }


        /// <summary>
        /// Registers a hand's up and down commands as a pair under one flag, so they are added and
        /// removed together.
        /// </summary>
        void RegisterScrollCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isRegisteredScrollCommandForRightHand == false)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = true;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (isRegisteredScrollCommandForLeftHand == false)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = true;
                }
            }
            else
            {
                Debug.LogError("[ScrollViewDragAndScrollHandler::RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }

        /// <summary>
        /// Removes both button commands of a hand and clears its flag.
        /// </summary>
        void UnregisterScrollCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isRegisteredScrollCommandForRightHand == true)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = false;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (isRegisteredScrollCommandForLeftHand == true)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = false;
                }
            }
            else
            {
                Debug.LogError("[ScrollViewDragAndScrollHandler::RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }

        /// <summary>
        /// The kind removed follows IsControllerPAC at the moment of the call, not the kind that
        /// was registered.
        /// </summary>
        void UnregisterAllCommand(Hand hand)
        {
            if (IsControllerPAC())
            {
                UnregisterPacCommand(hand);
            }
            else
            {
                UnregisterScrollCommand(hand);
            }
        }

        /// <summary>
        /// Swipe scrolling: the content moves along the axis by minus speed times deltaTime times
        /// delta/0.1. For example, previous y 0.3 and current 0.5 give a delta of -0.2, a factor of
        /// -2, so at speed 250 and deltaTime 0.02 the content rises by 10 units. A zero delta
        /// leaves the content still.
        /// </summary>
        public void OnTouch(Hand hand, Vector2 pressedPoint)
        {
            // TouchPad Move
            if (pressedPoint == Vector2.zero)
            {
                previousPoint = pressedPoint;
                return;
            }

            // Holds the movement since the last sample, previous minus current, not a position.
            Vector2 currentPoint = previousPoint - pressedPoint;
            previousPoint = pressedPoint;

            var scroll = scrollBar.GetScrollValue();
            if (isVertical)
            {
                if (currentPoint.y > 0)
                {
                    scrollRect.content.anchoredPosition -= Vector2.up * pacTouchPadMovepeed * Time.deltaTime * (currentPoint.y / 0.1f);
                }

                else if (currentPoint.y < 0)
                {
                    scrollRect.content.anchoredPosition -= Vector2.up * pacTouchPadMovepeed * Time.deltaTime * (currentPoint.y / 0.1f);
                }
            }
            else
            {
                if (currentPoint.x > 0)
                {
                    scrollRect.content.anchoredPosition -= Vector2.right * pacTouchPadMovepeed * Time.deltaTime * (currentPoint.x / 0.1f);
                }

                else if (currentPoint.x < 0)
                {
                    scrollRect.content.anchoredPosition -= Vector2.right * pacTouchPadMovepeed * Time.deltaTime * (currentPoint.x / 0.1f);
                }
            }
        }

        /// <summary>
        /// Clearing to zero keeps the next swipe from measuring against this one's last position.
        /// </summary>
        public void OnPacTouchUp(Hand hand, Vector2 pressedPoint)
        {
            previousPoint = Vector2.zero;
        }

        /// <summary>
        /// Seeding with the press position makes the first OnPress delta small rather than the full
        /// distance from zero.
        /// </summary>
        public void OnPacTouchDown(Hand hand, Vector2 pressedPoint)
        {
            previousPoint = pressedPoint;
        }

        /// <summary>
        /// Subtracting Vector2.up lowers the content's anchored position by touchpadMoveSpeed per
        /// second, about 4 units per frame at 250 and a deltaTime of 0.016. Horizontally the
        /// content shifts left.
        /// </summary>
        void RightHandScrollUp()
        {
            if (isVertical)
                scrollRect.content.anchoredPosition -= Vector2.up * touchpadMoveSpeed * Time.deltaTime;
            else
                scrollRect.content.anchoredPosition -= Vector2.right * touchpadMoveSpeed * Time.deltaTime;
        }

        /// <summary>
        /// Subtracting Vector2.down raises the content; horizontally it shifts right.
        /// </summary>
        void RightHandScrollDown()
        {
            if (isVertical)
                scrollRect.content.anchoredPosition -= Vector2.down * touchpadMoveSpeed * Time.deltaTime;
            else
                scrollRect.content.anchoredPosition -= Vector2.left * touchpadMoveSpeed * Time.deltaTime;
        }

        /// <summary>
        /// Same movement as the right-hand up handler, attached to the left hand's up command.
        /// </summary>
        void LeftHandScrollUp()
        {
            if (isVertical)
                scrollRect.content.anchoredPosition -= Vector2.up * touchpadMoveSpeed * Time.deltaTime;
            else
                scrollRect.content.anchoredPosition -= Vector2.right * touchpadMoveSpeed * Time.deltaTime;
        }

        /// <summary>
        /// Same movement as the right-hand down handler, attached to the left hand's down command.
        /// </summary>
        void LeftHandScrollDown()
        {
            if (isVertical)
                scrollRect.content.anchoredPosition -= Vector2.down * touchpadMoveSpeed * Time.deltaTime;
            else
                scrollRect.content.anchoredPosition -= Vector2.left * touchpadMoveSpeed * Time.deltaTime;
        }

        void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled)
        {
        }

        /// <summary>
        /// Shared by the up and down commands of both hands on press down.
        /// </summary>
        void OnScrollBagan()
        {
            if (null != onScrollBegan)
            {
                onScrollBegan.Invoke();
            }
        }

        /// <summary>
        /// Shared by the up and down commands of both hands on press up.
        /// </summary>
        void OnScrollEnded()
        {
            if (null != onScrollEnded)
            {
                onScrollEnded.Invoke();
            }
        }

        #region Drag_Scroll
        /// <summary>
        /// Returns true while a drag continues, which keeps Update from touching command
        /// registration. The right hand is checked before the left.
        /// </summary>
        private bool UpdateForDragScroll()
        {
            if (isRightHandPressedDown)
            {
                // The offset is computed before the release check, so on the release frame it is
                // updated but not applied to the content.
                pressAndScrollDiffValue = CalcControllerScrollDiffValue(Hand.RIGHT, isUseHandTracking);

                if (isUseHandTracking)
                {
                    if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))
                    {
                        OnStopDragScroll();
                        return false;
                    }
                }
                else
                {
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                    {
                        OnStopDragScroll();
                        return false;
                    }
                }

                // The threshold check only gates the drag events; the content follows the ray from
                // the first frame.
                CheckStartDragScroll();
                UpdateContentPosition();
            }
            else if (isLeftHandPressedDown)
            {
                pressAndScrollDiffValue = CalcControllerScrollDiffValue(Hand.LEFT, isUseHandTracking);

                if (isUseHandTracking)
                {
                    if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))
                    {
                        OnStopDragScroll();
                        return false;
                    }
                }
                else
                {
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                    {
                        OnStopDragScroll();
                        return false;
                    }
                }

                CheckStartDragScroll();
                UpdateContentPosition();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies only the change since the last frame, so the content moves with the ray: a hit
        /// 10 local units higher moves the content 10 units up.
        /// </summary>
        void UpdateContentPosition()
        {
            if (isVertical)
                scrollRect.content.anchoredPosition += Vector2.up * (pressAndScrollDiffValue - lastPressAndScrollDiffValue);
            else
                scrollRect.content.anchoredPosition += Vector2.right * (pressAndScrollDiffValue - lastPressAndScrollDiffValue);

            lastPressAndScrollDiffValue = pressAndScrollDiffValue;
        }

        /// <summary>
        /// Strictly greater than 5 viewport local units, so an offset of exactly 5 does not start a
        /// drag.
        /// </summary>
        void CheckStartDragScroll()
        {
            if (!isStartDragScrolling && Mathf.Abs(pressAndScrollDiffValue) > THRESHOLD_DIFF_ON_SCROLL)
            {
                OnStartDragScroll();
            }
        }

        /// <summary>
        /// The flag check makes onDragBegan fire once per drag.
        /// </summary>
        void OnStartDragScroll()
        {
            if (!isStartDragScrolling)
            {
                isStartDragScrolling = true;
                onDragBegan.Invoke();
            }
        }

        /// <summary>
        /// Clears both hands' press flags. onDragEnded is scheduled only for a drag that crossed
        /// the threshold, so a short press raises neither drag event.
        /// </summary>
        void OnStopDragScroll()
        {
            isRightHandPressedDown = false;
            isLeftHandPressedDown = false;

            if (isStartDragScrolling)
            {
                isStartDragScrolling = false;
                StartCoroutine(DelayOnDragEnded());
            }
        }

        /// <summary>
        /// Waits one frame with yield null before raising onDragEnded.
        /// </summary>
        IEnumerator DelayOnDragEnded()
        {
            yield return null;
            onDragEnded.Invoke();
        }

        /// <summary>
        /// Entry point for drag scrolling. A press is ignored while the other hand is dragging or
        /// this hand already is. The ray source is the controller pointer when a control manager is
        /// present, otherwise the hand ray.
        /// </summary>
        public void OnContentPressDown(Hand inHand, InputInfo inInfo)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isLeftHandPressedDown)
                {
                    return;
                }

                if (!isRightHandPressedDown)
                {
                    Vector3 controllerPosition = Vector3.zero;
                    Vector3 controllerDirection = Vector3.zero;

                    if (null != inInfo.RightControl.controlManager)
                    {
                        controllerPosition = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                        controllerDirection = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                        isUseHandTracking = false;
                    }
                    else if (null != inInfo.RightControl.handManager)
                    {
                        controllerPosition = inInfo.RightControl.handManager.HandRayObj.transform.position;
                        controllerDirection = inInfo.RightControl.handManager.HandRayObj.transform.forward;
                        isUseHandTracking = true;
                    }
                    else
                    {
                        // With neither source present no drag starts and the press flags stay
                        // unchanged.
                        Debug.LogError("[ScrollViewDragAndScrollHandler::OnListItemPressDown] Both controlManager and handManager are null");
                        isUseHandTracking = false;
                        return;
                    }

                    // 2D UI이고 평면 변환만 한다.
                    pressAndScrollDiffValue = 0.0f;
                    // Both offsets start at zero so the first frame moves content by the full
                    // offset from the press point.
                    lastPressAndScrollDiffValue = 0.0f;
                    Vector3 intersectPoint;
                    // A ray that misses the viewport plane starts no drag.
                    if (IsRayIntersectWithViewport(controllerPosition, controllerDirection, out intersectPoint))
                    {
                        startToScrollPoint = scrollRect.viewport.InverseTransformPoint(intersectPoint);
                        isRightHandPressedDown = true;
                        isStartDragScrolling = false;

                        // Drops button and touch commands for both hands. They stay off while the
                        // drag lasts because UpdateForScroll is skipped until it ends.
                        UnregisterAllCommand(Hand.RIGHT);
                        UnregisterAllCommand(Hand.LEFT);
                    }
                }
            }
            else if (Hand.LEFT == inHand)
            {
                // Mirrors the right-hand branch using the left control manager, left pointer or
                // left hand ray.
                if (isRightHandPressedDown)
                {
                    return;
                }

                if (!isLeftHandPressedDown)
                {
                    Vector3 controllerPosition = Vector3.zero;
                    Vector3 controllerDirection = Vector3.zero;

                    if (null != inInfo.LeftControl.controlManager)
                    {
                        controllerPosition = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                        controllerDirection = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                        isUseHandTracking = false;
                    }
                    else if (null != inInfo.LeftControl.handManager)
                    {
                        controllerPosition = inInfo.LeftControl.handManager.HandRayObj.transform.position;
                        controllerDirection = inInfo.LeftControl.handManager.HandRayObj.transform.forward;
                        isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[ScrollViewDragAndScrollHandler::OnListItemPressDown] Both controlManager and handManager are null");
                        isUseHandTracking = false;
                        return;
                    }

                    // 2D UI이고 평면 변환만 한다.
                    pressAndScrollDiffValue = 0.0f;
                    lastPressAndScrollDiffValue = 0.0f;
                    Vector3 intersectPoint;
                    if (IsRayIntersectWithViewport(controllerPosition, controllerDirection, out intersectPoint))
                    {
                        startToScrollPoint = scrollRect.viewport.InverseTransformPoint(intersectPoint);
                        isLeftHandPressedDown = true;
                        isStartDragScrolling = false;

                        UnregisterAllCommand(Hand.RIGHT);
                        UnregisterAllCommand(Hand.LEFT);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the current offset along the scroll axis from the press point, in viewport local
        /// units. For hand tracking it reads the hand ray from HandTrackingSystem's managers, not
        /// from the input info used at press time. When the ray misses the plane it returns 0, and
        /// UpdateContentPosition then subtracts the last applied offset, putting the content back
        /// at its press position.
        /// </summary>
        private float CalcControllerScrollDiffValue(Hand inHand, bool inIsUseHandTracking)
        {
            Vector3 controllerPosition = Vector3.zero;
            Vector3 controllerDirection = Vector3.zero;

            if (Hand.RIGHT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    controllerPosition = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    controllerDirection = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                }
                else
                {

                    controllerPosition = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                    controllerDirection = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    controllerPosition = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    controllerDirection = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    controllerPosition = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                    controllerDirection = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                }
            }

            Vector3 intersectPoint;
            float scrollDiffValue = 0.0f;

            // 2D UI이고 평면 변환만 한다.
            if (IsRayIntersectWithViewport(controllerPosition, controllerDirection, out intersectPoint))
            {
                if (isVertical)
                {
                    // Example: start y 40 and current hit y 65 give an offset of 25.
                    scrollDiffValue = scrollRect.viewport.InverseTransformPoint(intersectPoint).y - startToScrollPoint.y;
                }
                else
                {
                    scrollDiffValue = scrollRect.viewport.InverseTransformPoint(intersectPoint).x - startToScrollPoint.x;
                }
            }

            return scrollDiffValue;
        }
        #endregion
    }
}
