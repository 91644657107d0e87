/*
 * Scrolls a ScrollRect's content from VR input in two ways: by dragging a controller pointer or
 * hand-tracking ray across the viewport, and by touchpad buttons or a phone-style controller's
 * touchpad while a controller points at the viewport. Update runs the drag path first and falls
 * back to per-frame registration of hotkey commands only when no drag is active.
 * OnContentPressDown starts a drag, and a trigger release or pinch release ends it. Starting a
 * drag removes every registered touchpad command, so the two paths never move the content at once.
 * The UnityEvents report when scrolling and dragging begin and end.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRMeeting.Commands;
using VRMeeting.Menu;

namespace VRMeeting.UI
{
    public class ScrollViewDragAndScrollHandler : MonoBehaviour
    {
        /// <summary>
        /// Content units per second for the 2-way touchpad buttons. Awake halves it once, so the
        /// serialized 250 gives an effective 125.
        /// </summary>
        [SerializeField]
        private float touchpadMoveSpeed = 250.0f;
        /// <summary>
        /// Base speed for phone-style touchpad swipes in OnTouch. It is scaled by the swipe delta,
        /// not halved.
        /// </summary>
        [SerializeField]
        private float pacTouchPadMovepeed = 250.0f;
        /// <summary>
        /// Read only in OnTouch, where its value is fetched but not used to move the content.
        /// </summary>
        [SerializeField]
        private IScrollBarHelper scrollBar = null;
        /// <summary>
        /// Only the axis matters: BottomToTop and TopToBottom make the handler vertical, and any
        /// other value makes it horizontal. The sign of the movement does not change with it.
        /// </summary>
        [SerializeField]
        private Scrollbar.Direction direction = Scrollbar.Direction.BottomToTop;
        [SerializeField]
        private ScrollRect scrollRect = null;
        /// <summary>
        /// Last touchpad position seen by OnTouch. Vector2.zero means no touch is in progress, so
        /// the next sample only records its position.
        /// </summary>
        private Vector2 previousPoint = Vector2.zero;

        [SerializeField]
        private UnityEvent onScrollBegan = null, onScrollEnded = null;
        [SerializeField]
        private UnityEvent onDragBegan = null, onDragEnded = null;
        /// <summary>
        /// Rebuilt on every ray test from the viewport's current transform, so it follows the
        /// viewport if the panel moves.
        /// </summary>
        private Plane viewportPlane;
        private bool bottomToTop;
        private bool leftToRight;

        private bool isVertical;

        private ScrollBarScrollUpByControllerButtonCommand _scrollBarScrollUpByRightHandControllerButtonCommand;
        private ScrollBarScrollDownByControllerButtonCommand _scrollBarScrollDownByRightHandControllerButtonCommand;
        private ScrollBarScrollUpByControllerButtonCommand _scrollBarScrollUpByLeftHandControllerButtonCommand;
        private ScrollBarScrollDownByControllerButtonCommand _scrollBarScrollDownByLeftHandControllerButtonCommand;
        private PACTouchCommand _pacTouchCommand;

        /// <summary>
        /// One flag per hand covers whichever command set was registered, PAC or 2-way. While the
        /// flag is set, Register calls for either set do nothing for that hand.
        /// </summary>
        private bool _isRegisteredScrollCommandForRightHand;
        private bool _isRegisteredScrollCommandForLeftHand;

        private RaycastHit[] raycastHits;
        /// <summary>
        /// Distance in viewport-local units that a drag must travel from its start point before
        /// onDragBegan fires.
        /// </summary>
        private readonly int THRESHOLD_DIFF_ON_SCROLL = 5;

        /// <summary>
        /// At most one of these two flags is true. OnContentPressDown refuses to start a drag with
        /// one hand while the other hand is dragging.
        /// </summary>
        private bool _isRightHandPressedDown;
        private bool _isLeftHandPressedDown;
        private bool _isUseHandTracking;
        /// <summary>
        /// Signed offset along the scroll axis, in viewport-local units, from the drag start point
        /// to where the ray hits the viewport this frame. _lastPressAndScrollDiffValue holds last
        /// frame's value, so only the change between frames moves the content.
        /// </summary>
        private float _pressAndScrollDiffValue;
        private float _lastPressAndScrollDiffValue;
        /// <summary>
        /// Viewport-local point where the drag ray first hit the viewport plane. Every later offset
        /// is measured from it.
        /// </summary>
        private Vector3 _startToScrollPoint;
        /// <summary>
        /// Becomes true once the offset passes the threshold, and guards against a second
        /// onDragBegan in the same drag.
        /// </summary>
        private bool _isStartDragScrolling;

        private void Awake()
        {
            raycastHits = new RaycastHit[5];

            // Each hand gets its own up and down command instances, so each can be registered with
            // the hotkey manager under RightOnly or LeftOnly. All four share the same began and
            // ended handlers, so pressing any of these buttons raises onScrollBegan.
            _scrollBarScrollUpByRightHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
            _scrollBarScrollDownByRightHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
            _scrollBarScrollUpByRightHandControllerButtonCommand.Callback += RightHandScrollUp;
            _scrollBarScrollDownByRightHandControllerButtonCommand.Callback += RightHandScrollDown;
            _scrollBarScrollUpByRightHandControllerButtonCommand.OnPressedDown += OnScrollBagan;
            _scrollBarScrollUpByRightHandControllerButtonCommand.OnPressedUp += OnScrollEnded;
            _scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedDown += OnScrollBagan;
            _scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedUp += OnScrollEnded;

            _scrollBarScrollUpByLeftHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
            _scrollBarScrollDownByLeftHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
            _scrollBarScrollUpByLeftHandControllerButtonCommand.Callback += LeftHandScrollUp;
            _scrollBarScrollUpByLeftHandControllerButtonCommand.OnPressedDown += OnScrollBagan;
            _scrollBarScrollUpByLeftHandControllerButtonCommand.OnPressedUp += OnScrollEnded;
            _scrollBarScrollDownByLeftHandControllerButtonCommand.Callback += LeftHandScrollDown;
            _scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedDown += OnScrollBagan;
            _scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedUp += OnScrollEnded;

            // A single PAC command instance serves both hands. Only the hand filter passed at
            // registration differs.
            _pacTouchCommand = new PACTouchCommand();
            _pacTouchCommand.OnPress += OnTouch;
            _pacTouchCommand.OnPressDown += OnPacTouchDown;
            _pacTouchCommand.OnPressUp += OnPacTouchUp;

            bottomToTop = direction == Scrollbar.Direction.BottomToTop;
            leftToRight = direction == Scrollbar.Direction.LeftToRight;

            // Update and all scroll handlers branch only on isVertical.
            isVertical = (direction == Scrollbar.Direction.BottomToTop) || (direction == Scrollbar.Direction.TopToBottom);
            // Applied once per Awake, so the serialized value must hold twice the wanted speed.
            // For example, 250 gives 125 units per second.
            touchpadMoveSpeed *= 0.5f;
        }

        private void OnDestroy()
        {
            if (_scrollBarScrollUpByRightHandControllerButtonCommand != null)
            {
                _scrollBarScrollUpByRightHandControllerButtonCommand.Callback -= RightHandScrollUp;
                _scrollBarScrollUpByRightHandControllerButtonCommand = null;
            }
            if (_scrollBarScrollDownByRightHandControllerButtonCommand != null)
            {
                _scrollBarScrollDownByRightHandControllerButtonCommand.Callback -= RightHandScrollDown;
                _scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }

            if (_scrollBarScrollDownByRightHandControllerButtonCommand != null)
            {
                _scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedDown -= OnScrollBagan;
                _scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }
            if (_scrollBarScrollDownByRightHandControllerButtonCommand != null)
            {
                _scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedUp -= OnScrollEnded;
                _scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }
            if (_scrollBarScrollUpByLeftHandControllerButtonCommand != null)
            {
                _scrollBarScrollUpByLeftHandControllerButtonCommand.Callback -= LeftHandScrollUp;
                _scrollBarScrollUpByLeftHandControllerButtonCommand = null;
            }
            if (_scrollBarScrollDownByLeftHandControllerButtonCommand != null)
            {
                _scrollBarScrollDownByLeftHandControllerButtonCommand.Callback -= LeftHandScrollDown;
                _scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }

            if (_scrollBarScrollDownByLeftHandControllerButtonCommand != null)
            {
                _scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedDown -= OnScrollBagan;
                _scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }
            if (_scrollBarScrollDownByLeftHandControllerButtonCommand != null)
            {
                _scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedUp -= OnScrollEnded;
                _scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }

            if (_scrollBarScrollUpByRightHandControllerButtonCommand != null)
            {
                _scrollBarScrollUpByRightHandControllerButtonCommand.OnPressedDown -= OnScrollBagan;
                _scrollBarScrollUpByRightHandControllerButtonCommand = null;
            }
            if (_scrollBarScrollUpByLeftHandControllerButtonCommand != null)
            {
                _scrollBarScrollUpByLeftHandControllerButtonCommand.OnPressedUp -= OnScrollEnded;
                _scrollBarScrollUpByLeftHandControllerButtonCommand = null;
            }
            // Removes all three touch handlers from the PAC command and drops the reference.
            if (_pacTouchCommand != null)
            {
                _pacTouchCommand.OnPress -= OnTouch;
                _pacTouchCommand.OnPressDown -= OnPacTouchDown;
                _pacTouchCommand.OnPressUp -= OnPacTouchUp;
                _pacTouchCommand = null;
            }
        }

        /// <summary>
        /// Hides the touchpad commands from the hotkey manager for both hands and ends any drag in
        /// progress, so nothing stays registered while the component is off.
        /// </summary>
        private void OnDisable()
        {
            UnregisterAllCommand(Hand.RIGHT);
            UnregisterAllCommand(Hand.LEFT);

            OnStopDragScroll();
        }

        private void Update()
        {
            // A scrollbar size of exactly 1 means the content fits the viewport. In that case the
            // frame does nothing: no drag, no command registration.
            if (isVertical)
            {
                if (scrollRect.verticalScrollbar.size == 1.0f)
                {
                    return;
                }
            }
            else
            {
                if (scrollRect.horizontalScrollbar.size == 1.0f)
                {
                    return;
                }
            }
            // Drag takes priority. Command registration only runs on frames where
            // UpdateForDragScroll reports no active drag, including the frame on which the drag is
            // released.
            if (!UpdateForDragScroll())
            {
                UpdateForScroll();
            }
        }

        /// <summary>
        /// 레이가 뷰포트에 충돌하는지 검사, 충돌 했다면 교차 지점을 반환(좌표는 월드)
        /// </summary>
        /// <param name="inRayOrigin">광선 시작 지점</param>
        /// <param name="inRayDir">광선 방향</param>
        /// <param name="outIntersectPoint">광선의 뷰포트 평면에 대한 교차 지점</param>
        /// <returns>충돌 여부 반환, 충돌 했다면 true 아니면 false</returns>
        private bool IsRayIntersectWithViewport(
            Vector3 inRayOrigin,
            Vector3 inRayDir,
            out Vector3 outIntersectPoint)
        {
            var controllerRay = new Ray(
                inRayOrigin,
                inRayDir);

            // The normal is the negated viewport forward, and the plane passes through the
            // viewport position. The test is made against the infinite plane, so callers that need
            // the visible area must check the rect bounds themselves.
            viewportPlane = new Plane(
                -scrollRect.viewport.forward,
                scrollRect.viewport.position);

            float outDistToIntersection = 0.0f;
            // 뷰포트 평면과 교차하는 경우!
            if (viewportPlane.Raycast(controllerRay, out outDistToIntersection))
            {
                outIntersectPoint = controllerRay.GetPoint(outDistToIntersection);
                return true;
            }

            outIntersectPoint = Vector3.zero;
            return false;
        }



        /// <summary>
        /// Runs every frame when no drag is active. It keeps each hand's commands registered only
        /// while that hand's controller points into the viewport. Register and Unregister do
        /// nothing when the flag already matches, so calling them each frame costs nothing after
        /// the first change.
        /// </summary>
        private void UpdateForScroll()
        {
            if (IsRightControllerPointToViewport())
            {
                // The phone check covers both controllers, so one phone-type controller switches
                // both hands to the PAC command.
                if (IsControllerPAC())
                {
                    // PAC은 2 Way Up/Down 지원 안함
                    RegisterPACCommand(Hand.RIGHT);
                }
                else
                {
                    RegisterScrollCommand(Hand.RIGHT);
                }
            }
            else
            {
                // 레이가 뷰포트와 교차되지 않는 경우,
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
        /// True when either connected controller reports the Phone render model type, regardless of
        /// which hand is asking.
        /// </summary>
        bool IsControllerPAC()
        {
            return VRSystem.instance.Input.OneOfControllerIsType(VRControllerRenderModelType.Phone);
        }

        bool IsRightControllerPointToViewport()
        {
            // Uses the controller object's transform. The drag path uses the pointer object's
            // transform, so the two paths may cast from slightly different rays.
            var rightControllerOrigin = VRSystem.instance.RightControllerManager.ControllerObj.transform.position; ;
            var rightControllerForward = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward; ;

            Vector3 outIntersection;
            if (IsRayIntersectWithViewport(rightControllerOrigin, rightControllerForward, out outIntersection))
            {
                // 교차점 로컬 좌표로 변환
                var localPoint = scrollRect.viewport.InverseTransformPoint(outIntersection);

                // Strict comparisons, so a hit exactly on an edge counts as outside. For example,
                // with xMin -200 and xMax 200, a local x of 200 returns false.
                if (scrollRect.viewport.rect.xMin < localPoint.x && localPoint.x < scrollRect.viewport.rect.xMax &&
                    scrollRect.viewport.rect.yMin < localPoint.y && localPoint.y < scrollRect.viewport.rect.yMax)
                {
                    return true;
                }
            }

            return false;
        }

        bool IsLeftControllerPointToViewport()
        {
            var leftControllerOrigin = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position; ;
            var leftControllerForward = VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward; ;

            Vector3 outIntersection;
            if (IsRayIntersectWithViewport(leftControllerOrigin, leftControllerForward, out outIntersection))
            {
                // 교차점 로컬 좌표로 변환
                var localPoint = scrollRect.viewport.InverseTransformPoint(outIntersection);

                if (scrollRect.viewport.rect.xMin < localPoint.x && localPoint.x < scrollRect.viewport.rect.xMax &&
                    scrollRect.viewport.rect.yMin < localPoint.y && localPoint.y < scrollRect.viewport.rect.yMax)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Registers the shared PAC touch command with the hotkey manager under a hand filter. The
        /// hand's shared flag makes repeated calls a no-op until UnregisterPacCommand clears it.
        /// </summary>
        protected void RegisterPACCommand(Hand hand)
        {
            if (Hand.LEFT == hand)
            {
                if (!_isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(_pacTouchCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    _isRegisteredScrollCommandForLeftHand = true;
                    Debug.Log("[ScrollViewDragAndScrollHandler::RegisterPACCommand] Register pacTouchCommand for left hand");
                }
            }
            else if (Hand.RIGHT == hand)
            {
                if (!_isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(_pacTouchCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    _isRegisteredScrollCommandForRightHand = true;
                    Debug.Log("[ScrollViewDragAndScrollHandler::RegisterPACCommand] Register pacTouchCommand for right hand");
                }
            }
            else
            {
                Debug.LogError("[ScrollViewDragAndScrollHandler::RegisterScrollCommand] Unknown hand : " + hand.ToString());
            }
        }

        /// <summary>
        /// Mirror of RegisterPACCommand. It only calls the hotkey manager when the hand's flag says
        /// something is registered.
        /// </summary>
        private void UnregisterPacCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (_isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(_pacTouchCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    _isRegisteredScrollCommandForRightHand = false;
                    Debug.Log("[ScrollViewDragAndScrollHandler::UnRegisterPACCommand] UnRegister pacTouchCommand for right hand");
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (_isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(_pacTouchCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    _isRegisteredScrollCommandForLeftHand = false;
                    Debug.Log("[ScrollViewDragAndScrollHandler::UnRegisterPACCommand] UnRegister pacTouchCommand for left hand");
                }
            }
            else
            {
                Debug.LogError("[ScrollViewDragAndScrollHandler::RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }

        /// <summary>
        /// Registers both the up and the down 2-way commands for one hand together, so they are
        /// always added and removed as a pair under the same flag.
        /// </summary>
        private void RegisterScrollCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (!_isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(_scrollBarScrollUpByRightHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(_scrollBarScrollDownByRightHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    _isRegisteredScrollCommandForRightHand = true;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (!_isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(_scrollBarScrollUpByLeftHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(_scrollBarScrollDownByLeftHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    _isRegisteredScrollCommandForLeftHand = true;
                }
            }
            else
            {
                Debug.LogError("[ScrollViewDragAndScrollHandler::RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }

        private void UnregisterScrollCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (_isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(_scrollBarScrollUpByRightHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(_scrollBarScrollDownByRightHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    _isRegisteredScrollCommandForRightHand = false;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (_isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(_scrollBarScrollUpByLeftHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(_scrollBarScrollDownByLeftHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    _isRegisteredScrollCommandForLeftHand = false;
                }
            }
            else
            {
                Debug.LogError("[ScrollViewDragAndScrollHandler::RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }

        /// <summary>
        /// Chooses which command set to remove from the current controller type, not from a record
        /// of what was registered. Both sets share one flag per hand.
        /// </summary>
        private void UnregisterAllCommand(Hand hand)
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
        /// Called on every touchpad sample from the PAC command. It moves the content by the change
        /// since the previous sample, and a zero point resets the baseline instead of moving.
        /// Dividing by 0.1 scales the delta by ten. For example, previous y 0.3 and current y 0.2
        /// give direction.y 0.1, a factor of 1. The content's y then drops by 250 × deltaTime,
        /// about 4.2 units at 60 fps.
        /// </summary>
        public void OnTouch(Hand hand, Vector2 pressedPoint)
        {
            if (pressedPoint == Vector2.zero)
            {
                previousPoint = pressedPoint;
                return;
            }

            // Previous minus current, so a swipe toward negative y gives a positive delta, which
            // subtracting then turns into a downward move of the content.
            Vector2 direction = previousPoint - pressedPoint;
            previousPoint = pressedPoint;

            float scrollValue = scrollBar.GetScrollValue();

            if (isVertical)
            {
                if (0 < direction.y)
                {
                    scrollRect.content.anchoredPosition -= Vector2.up * pacTouchPadMovepeed * Time.deltaTime * (direction.y / 0.1f);
                }
                else if (0 > direction.y)
                {
                    scrollRect.content.anchoredPosition -= Vector2.up * pacTouchPadMovepeed * Time.deltaTime * (direction.y / 0.1f);
                }
            }
            else
            {
                if (0 < direction.x)
                {
                    scrollRect.content.anchoredPosition -= Vector2.right * pacTouchPadMovepeed * Time.deltaTime * (direction.x / 0.1f);
                }
                else if (0 > direction.x)
                {
                    scrollRect.content.anchoredPosition -= Vector2.right * pacTouchPadMovepeed * Time.deltaTime * (direction.x / 0.1f);
                }
            }
        }

        /// <summary>
        /// Clearing to zero makes the next OnTouch treat its sample as a fresh start, so no jump is
        /// carried over from the last touch.
        /// </summary>
        public void OnPacTouchUp(Hand hand, Vector2 pressedPoint)
        {
            previousPoint = Vector2.zero;
        }

        /// <summary>
        /// Seeds the baseline with the press point, so the first OnTouch after a press measures
        /// from where the finger landed.
        /// </summary>
        public void OnPacTouchDown(Hand hand, Vector2 pressedPoint)
        {
            previousPoint = pressedPoint;
        }

        /// <summary>
        /// Moves the content by touchpadMoveSpeed × deltaTime for each command callback. "Up"
        /// lowers the anchored y, or the anchored x when the handler is horizontal. At 125 units
        /// per second and a deltaTime of 0.02, each call moves 2.5 units.
        /// </summary>
        private void RightHandScrollUp()
        {
            if (isVertical)
            {
                scrollRect.content.anchoredPosition -= Vector2.up * touchpadMoveSpeed * Time.deltaTime;
            }
            else
            {
                scrollRect.content.anchoredPosition -= Vector2.right * touchpadMoveSpeed * Time.deltaTime;
            }
        }

        /// <summary>
        /// Subtracting Vector2.down raises the anchored y, or raises x through Vector2.left, which
        /// is the opposite of RightHandScrollUp.
        /// </summary>
        private void RightHandScrollDown()
        {
            if (isVertical)
            {
                scrollRect.content.anchoredPosition -= Vector2.down * touchpadMoveSpeed * Time.deltaTime;
            }
            else
            {
                scrollRect.content.anchoredPosition -= Vector2.left * touchpadMoveSpeed * Time.deltaTime;
            }
        }

        /// <summary>
        /// Same movement as the right-hand up handler, kept separate so each hand's command holds
        /// its own delegate.
        /// </summary>
        private void LeftHandScrollUp()
        {
            if (isVertical)
            {
                scrollRect.content.anchoredPosition -= Vector2.up * touchpadMoveSpeed * Time.deltaTime;
            }
            else
            {
                scrollRect.content.anchoredPosition -= Vector2.right * touchpadMoveSpeed * Time.deltaTime;
            }
        }

        private void LeftHandScrollDown()
        {
            if (isVertical)
            {
                scrollRect.content.anchoredPosition -= Vector2.down * touchpadMoveSpeed * Time.deltaTime;
            }
            else
            {
                scrollRect.content.anchoredPosition -= Vector2.left * touchpadMoveSpeed * Time.deltaTime;
            }
        }

        private void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled)
        {
        }

        /// <summary>
        /// Bound to both the up and down commands of both hands, so onScrollBegan fires on any of
        /// these button presses.
        /// </summary>
        private void OnScrollBagan()
        {
            onScrollBegan?.Invoke();
        }
        private void OnScrollEnded()
        {
            onScrollEnded?.Invoke();
        }

        /// <summary>
        /// Advances an active drag by one frame and returns whether it is still active. The offset
        /// is sampled before the release check. On release, the drag stops without moving the
        /// content and returns false, so Update runs UpdateForScroll on that same frame. With no
        /// hand pressed, it returns false at once.
        /// </summary>
        private bool UpdateForDragScroll()
        {
            if (_isRightHandPressedDown)
            {
                // The offset is measured from the stored start point, not from last frame, so
                // UpdateContentPosition can turn it into a per-frame step.
                _pressAndScrollDiffValue = CalcControllerScrollDiffValue(Hand.RIGHT, _isUseHandTracking);

                if (_isUseHandTracking)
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
                // The threshold check only decides when onDragBegan fires. The content follows the
                // ray from the first frame, even below the threshold.
                CheckStartDragScroll();
                UpdateContentPosition();
            }
            else if (_isLeftHandPressedDown)
            {
                _pressAndScrollDiffValue = CalcControllerScrollDiffValue(Hand.LEFT, _isUseHandTracking);

                if (_isUseHandTracking)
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
        /// Adds the change in offset since last frame to the content position, then stores the
        /// current offset. The content therefore moves as far as the ray point moved in
        /// viewport-local space. For example, offsets of 3 and then 7 move it by 3 and then by 4.
        /// </summary>
        private void UpdateContentPosition()
        {
            if (isVertical)
            {
                scrollRect.content.anchoredPosition += Vector2.up * (_pressAndScrollDiffValue - _lastPressAndScrollDiffValue);
            }
            else
            {
                scrollRect.content.anchoredPosition += Vector2.right * (_pressAndScrollDiffValue - _lastPressAndScrollDiffValue);
            }
            _lastPressAndScrollDiffValue = _pressAndScrollDiffValue;
        }

        private void CheckStartDragScroll()
        {
            // Uses the offset from the start point, not the per-frame step. With a start y of 10,
            // a hit at y 17 gives an offset of 7, which passes 5 and begins the drag; a hit at y
            // 13 does not.
            if (!_isStartDragScrolling && Mathf.Abs(_pressAndScrollDiffValue) > THRESHOLD_DIFF_ON_SCROLL)
            {
                OnStartDragScroll();
            }
        }

        private void OnStartDragScroll()
        {
            if (!_isStartDragScrolling)
            {
                _isStartDragScrolling = true;
                onDragBegan.Invoke();
            }
        }

        /// <summary>
        /// Clears both hands' pressed flags at once. onDragEnded fires only when onDragBegan fired
        /// for this drag, so a press that never crossed the threshold raises neither event.
        /// </summary>
        private void OnStopDragScroll()
        {
            _isRightHandPressedDown = false;
            _isLeftHandPressedDown = false;
            if (_isStartDragScrolling)
            {
                _isStartDragScrolling = false;
                StartCoroutine(DelayOnDragEnded());
            }
        }

        /// <summary>
        /// Waits one frame, so onDragEnded listeners run on the frame after the release or disable.
        /// </summary>
        IEnumerator DelayOnDragEnded()
        {
            yield return null;
            onDragEnded.Invoke();
        }

        /// <summary>
        /// Starts a drag for the hand that pressed on the content. It takes its ray from the
        /// controller's pointer when the input info has a controller manager, and from the hand ray
        /// otherwise; that choice also sets which release signal ends the drag. The drag begins
        /// only if the ray hits the viewport plane. The rect is not checked here.
        /// </summary>
        public void OnContentPressDown(Hand inHand, InputInfo inInfo)
        {
            if(Hand.RIGHT == inHand)
            {
                // Only one hand can drag at a time. A press from the second hand is ignored until
                // OnStopDragScroll clears the first.
                if (_isLeftHandPressedDown) return;
                if (!_isRightHandPressedDown)
                {
                    Vector3 rayOrigin = Vector3.zero;
                    Vector3 rayForward = Vector3.zero;

                    if (null != inInfo.RightControl.controlManager)
                    {
                        rayOrigin = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                        rayForward = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                        _isUseHandTracking = false;
                    }
                    else if (null != inInfo.RightControl.handManager)
                    {
                        rayOrigin = inInfo.RightControl.handManager.HandRayObj.transform.position;
                        rayForward = inInfo.RightControl.handManager.HandRayObj.transform.forward;
                        _isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[ScrollViewDragAndScrollHandler::OnListItemPressDown] Both controlManager and handManager are null");
                        _isUseHandTracking = false;
                        return;
                    }
                    // Both offsets are reset before the hit test, even when the test fails, so a
                    // stale offset can never move the content on the next drag.
                    _pressAndScrollDiffValue = 0.0f;
                    _lastPressAndScrollDiffValue = 0.0f;

                    Vector3 outIntersection;
                    if (IsRayIntersectWithViewport(rayOrigin, rayForward, out outIntersection))
                    {
                        _startToScrollPoint = scrollRect.viewport.InverseTransformPoint(outIntersection);
                        _isRightHandPressedDown = true;
                        _isStartDragScrolling = false;

                        // Removing both hands' touchpad commands keeps button or touch scrolling
                        // from moving the content during the drag. UpdateForScroll registers them
                        // again once the drag ends.
                        UnregisterAllCommand(Hand.RIGHT);
                        UnregisterAllCommand(Hand.LEFT);
                    }
                }
            }
            else if (Hand.LEFT == inHand)
            {
                // Left-hand mirror of the branch above. A right-hand drag in progress blocks it.
                if (_isRightHandPressedDown) return;
                if (!_isLeftHandPressedDown)
                {
                    Vector3 rayOrigin = Vector3.zero;
                    Vector3 rayForward = Vector3.zero;
                    if (null != inInfo.LeftControl.controlManager)
                    {
                        rayOrigin = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                        rayForward = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                        _isUseHandTracking = false;
                    }
                    else if (null != inInfo.LeftControl.handManager)
                    {
                        rayOrigin = inInfo.LeftControl.handManager.HandRayObj.transform.position;
                        rayForward = inInfo.LeftControl.handManager.HandRayObj.transform.forward;
                        _isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[ScrollViewDragAndScrollHandler::OnListItemPressDown] Both controlManager and handManager are null");
                        _isUseHandTracking = false;
                        return;
                    }
                    _pressAndScrollDiffValue = 0.0f;
                    _lastPressAndScrollDiffValue = 0.0f;

                    Vector3 outIntersection;
                    if (IsRayIntersectWithViewport(rayOrigin, rayForward, out outIntersection))
                    {
                        _startToScrollPoint = scrollRect.viewport.InverseTransformPoint(outIntersection);
                        _isLeftHandPressedDown = true;
                        _isStartDragScrolling = false;

                        UnregisterAllCommand(Hand.RIGHT);
                        UnregisterAllCommand(Hand.LEFT);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the signed offset along the scroll axis, in viewport-local units, between this
        /// frame's ray hit and _startToScrollPoint. With hand tracking, it reads the
        /// HandTrackingSystem hand managers rather than the managers passed at press time.
        /// </summary>
        private float CalcControllerScrollDiffValue(Hand inHand, bool inIsUseHandTracking)
        {
            Vector3 rayOrigin = Vector3.zero;
            Vector3 rayForward = Vector3.zero;
            if (Hand.RIGHT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    rayOrigin = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                    rayForward = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    rayOrigin = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                    rayForward = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    rayOrigin = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                    rayForward = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.forward;
                }
                else
                {
                    rayOrigin = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                    rayForward = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                }
            }

            Vector3 outIntersection;
            float diffValue = 0.0f;
            // When the ray misses the plane, the result stays 0. The next UpdateContentPosition
            // then moves the content back by the previous offset; a last offset of 7 gives a step
            // of -7.
            if (IsRayIntersectWithViewport(rayOrigin, rayForward, out outIntersection))
            {
                if (isVertical)
                {
                    diffValue = scrollRect.viewport.InverseTransformPoint(outIntersection).y - _startToScrollPoint.y;
                }
                else
                {
                    diffValue = scrollRect.viewport.InverseTransformPoint(outIntersection).x - _startToScrollPoint.x;
                }
            }
            return diffValue;
        }
    }
}
