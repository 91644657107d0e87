/*
 * Lets a VR controller ray scroll a scroll bar while the ray points at one target collider on the
 * menu. Each frame, Update casts a ray from each controller. While a hand hits the collider,
 * Update registers touch-pad commands for that hand with VRMeetingControllerHotKeyManager, and it
 * unregisters them when the ray leaves. When the input system reports a Phone render-model
 * controller, a single PACTouchCommand scrolls by finger movement (OnPacTouchDown, OnTouch,
 * OnPacTouchUp); otherwise per-hand up and down button commands move the bar by a fixed step and
 * raise onScrollBagan and onScrollEnded on press and release. Awake must run before Update, since
 * it builds every command the registration methods hand to the manager.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Commands;

namespace VRMeeting.Menu
{
    /// <summary>
    /// To check objects on the menu via PAC app and scroll them vertically using touch pads
    /// </summary>
    public class PDSAddressbookMenuPointAtUiAndScrollHelper : MonoBehaviour
    {
        /// <summary>
        /// A hand counts as pointing at the menu only when the hit stored first in the raycast
        /// buffer is this collider. When this field is unset, Update returns at once and no
        /// registration changes.
        /// </summary>
        [SerializeField]
        private Collider targetCollider;
        /// <summary>
        /// Name of the layer the raycast is limited to; IsPointToCollider turns it into a one-bit
        /// mask on every call.
        /// </summary>
        [SerializeField]
        private string targetColliderLayerName;
        /// <summary>
        /// Every scroll method reads this bar with GetScrollValue and writes it with
        /// SetScrollValue; no method here limits the value it writes.
        /// </summary>
        [SerializeField]
        private IScrollBarHelper scrollBar;
        /// <summary>
        /// Flips the sign of every step: when true, scrolling up adds to the bar value and
        /// scrolling down subtracts; when false, the reverse.
        /// </summary>
        [SerializeField]
        private bool bottomToTop;

        /// <summary>
        /// Fixed amount per button callback; OnTouch also uses it, scaled by finger travel, in the
        /// branch labelled scroll down, where the touch y coordinate grows between calls.
        /// </summary>
        [SerializeField]
        private float scrollStep = 0.015f;
        /// <summary>
        /// Step per 0.1 of travel that OnTouch uses in the scroll-up branch, where the touch y
        /// coordinate shrinks between calls.
        /// </summary>
        [SerializeField]
        private float pacScrollStep = 0.015f;

        /// <summary>
        /// Right-hand button commands; Awake creates them and wires their callbacks, and the same
        /// instances are registered and unregistered on every pass.
        /// </summary>
        private ScrollBarScrollUpByControllerButtonCommand scrollBarScrollUpByRightHandControllerButtonCommand;
        private ScrollBarScrollDownByControllerButtonCommand scrollBarScrollDownByRightHandControllerButtonCommand;

        /// <summary>
        /// Left-hand counterparts; they are separate instances so each hand can be registered and
        /// removed on its own.
        /// </summary>
        private ScrollBarScrollUpByControllerButtonCommand scrollBarScrollUpByLeftHandControllerButtonCommand;
        private ScrollBarScrollDownByControllerButtonCommand scrollBarScrollDownByLeftHandControllerButtonCommand;

        /// <summary>
        /// Last touch position seen on the pad; OnTouch measures each movement from here, and
        /// Vector2.zero is stored when a touch ends or a zero point arrives.
        /// </summary>
        private Vector2 previousPoint = Vector2.zero;
        /// <summary>
        /// One command shared by both hands; it is registered with LeftOnly or RightOnly per hand,
        /// so both registrations use the same instance.
        /// </summary>
        private PACTouchCommand pacTouchCommand;

        /// <summary>
        /// Per-hand flags that keep registration from repeating across frames; each flag covers
        /// both the touch command and the button commands of that hand.
        /// </summary>
        private bool isRegisteredScrollCommandForRightHand;
        private bool isRegisteredScrollCommandForLeftHand;
        /// <summary>
        /// Reused buffer for RaycastNonAlloc, created in Awake with room for five hits, so no array
        /// is allocated each frame.
        /// </summary>
        private RaycastHit[] raycastHits = null;

        /// <summary>
        /// callback when a player starts to scroll or is hold.
        /// </summary>
        [SerializeField]
        private UnityEvent onScrollBagan;

        /// <summary>
        /// callback when a player ends to scroll or release.
        /// </summary>
        [SerializeField]
        private UnityEvent onScrollEnded;

        /// <summary>
        /// Creates the four button commands and the touch command and subscribes their handlers, so
        /// Update has ready instances to register.
        /// </summary>
        private void Awake()
        {
            raycastHits = new RaycastHit[5];

            scrollBarScrollUpByRightHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
            scrollBarScrollDownByRightHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
            scrollBarScrollUpByRightHandControllerButtonCommand.Callback += RightHandScrollUp;
            scrollBarScrollDownByRightHandControllerButtonCommand.Callback += RightHandScrollDown;

            // Up and down commands of both hands feed the same two events, so listeners cannot
            // tell which hand or direction started the scroll.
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

            // OnPressDown seeds previousPoint, OnPress turns movement into a scroll, and OnPressUp
            // resets the stored point.
            pacTouchCommand = new PACTouchCommand();
            pacTouchCommand.OnPress += OnTouch;
            pacTouchCommand.OnPressDown += OnPacTouchDown;
            pacTouchCommand.OnPressUp += OnPacTouchUp;
        }

        /// <summary>
        /// Removes handlers from the commands and clears each reference in its block; each block
        /// runs only while its field is still non-null.
        /// </summary>
        private void OnDestroy()
        {
            if (scrollBarScrollUpByRightHandControllerButtonCommand != null)
            {
                scrollBarScrollUpByRightHandControllerButtonCommand.Callback -= RightHandScrollUp;
                scrollBarScrollUpByRightHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByRightHandControllerButtonCommand != null)
            {
                scrollBarScrollDownByRightHandControllerButtonCommand.Callback -= RightHandScrollDown;
                scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByRightHandControllerButtonCommand != null)
            {
                scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedDown -= OnScrollBagan;
                scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByRightHandControllerButtonCommand != null)
            {
                scrollBarScrollDownByRightHandControllerButtonCommand.OnPressedUp -= OnScrollEnded;
                scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }

            if (scrollBarScrollUpByLeftHandControllerButtonCommand != null)
            {
                scrollBarScrollUpByLeftHandControllerButtonCommand.Callback -= LeftHandScrollUp;
                scrollBarScrollUpByLeftHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByLeftHandControllerButtonCommand != null)
            {
                scrollBarScrollDownByLeftHandControllerButtonCommand.Callback -= LeftHandScrollDown;
                scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByLeftHandControllerButtonCommand != null)
            {
                scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedDown -= OnScrollBagan;
                scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByLeftHandControllerButtonCommand != null)
            {
                scrollBarScrollDownByLeftHandControllerButtonCommand.OnPressedUp -= OnScrollEnded;
                scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }

            if (scrollBarScrollUpByRightHandControllerButtonCommand != null)
            {
                scrollBarScrollUpByRightHandControllerButtonCommand.OnPressedDown -= OnScrollBagan;
                scrollBarScrollUpByRightHandControllerButtonCommand = null;
            }

            if (scrollBarScrollUpByLeftHandControllerButtonCommand != null)
            {
                scrollBarScrollUpByLeftHandControllerButtonCommand.OnPressedUp -= OnScrollEnded;
                scrollBarScrollUpByLeftHandControllerButtonCommand = null;
            }

            // The touch command loses all three of its handlers before the reference is dropped.
            if (pacTouchCommand != null)
            {
                pacTouchCommand.OnPress -= OnTouch;
                pacTouchCommand.OnPressDown -= OnPacTouchDown;
                pacTouchCommand.OnPressUp -= OnPacTouchUp;

                pacTouchCommand = null;
            }
        }

        /// <summary>
        /// Unregisters both hands so a disabled menu leaves no commands with the hot-key manager.
        /// The kind removed depends on the controller type at that moment, and the call does
        /// nothing for a hand whose flag is false.
        /// </summary>
        private void OnDisable()
        {
            if (IsControllerPAC())
            {
                UnregisterPacCommand(Hand.RIGHT);
                UnregisterPacCommand(Hand.LEFT);
            }
            else
            {
                UnregisterScrollCommand(Hand.RIGHT);
                UnregisterScrollCommand(Hand.LEFT);
            }
        }

        /// <summary>
        /// Tests each hand on its own, so one hand can hold a registration while the other has
        /// none. The per-hand flags guard every register and unregister call, so running them each
        /// frame reaches the manager only when the state changes.
        /// </summary>
        private void Update()
        {
            if (null == targetCollider)
            {
                return;
            }

            // The controller type is checked again in each branch, so the kind of command follows
            // the current controller every frame.
            if (IsRightControllerPointToCollider())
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
                if (IsControllerPAC())
                {
                    UnregisterPacCommand(Hand.RIGHT);
                }
                else
                {
                    UnregisterScrollCommand(Hand.RIGHT);
                }
            }

            if (IsLeftControllerPointToCollider())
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
                if (IsControllerPAC())
                {
                    UnregisterPacCommand(Hand.LEFT);
                }
                else
                {
                    UnregisterScrollCommand(Hand.LEFT);
                }
            }
        }

        /// <summary>
        /// Asks the input system about the Phone render-model type; that one answer picks the
        /// scroll mode for both hands.
        /// </summary>
        private bool IsControllerPAC()
        {
            return CommonComponent.VRSystem.instance.Input.OneOfControllerIsType(CommonComponent.VRControllerRenderModelType.Phone);
        }

        /// <summary>
        /// Uses the controller object's position and forward axis as the pointing ray.
        /// </summary>
        private bool IsRightControllerPointToCollider()
        {
            Vector3 point = CommonComponent.VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
            Vector3 dir = CommonComponent.VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;

            return IsPointToCollider(point, dir);
        }

        private bool IsLeftControllerPointToCollider()
        {
            Vector3 point = CommonComponent.VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
            Vector3 dir = CommonComponent.VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward;

            return IsPointToCollider(point, dir);
        }

        /// <summary>
        /// Casts up to 100 units along inDir against the target layer only. Returns true when the
        /// hit stored first in the buffer is the target collider, and false when there are no hits
        /// or another collider is in that slot.
        /// </summary>
        private bool IsPointToCollider(Vector3 inOrigPoint, Vector3 inDir)
        {
            // Example: a layer index of 8 gives the mask 256, so only colliders on layer 8 are
            // tested.
            int layerMask = 1 << LayerMask.NameToLayer(targetColliderLayerName);

            // hitCount is at most the buffer length of five; further hits are not stored.
            int hitCount = UnityEngine.Physics.RaycastNonAlloc(inOrigPoint, inDir, raycastHits, 100, layerMask);
            if (hitCount > 0)
            {
                if (raycastHits[0].collider == targetCollider)
                {
                    return true;
                }
            }

            return false;
        }

        #region ScrollCommand

        /// <summary>
        /// Registers the shared touch command for one hand once; later calls while that hand's flag
        /// is set do nothing. Any value other than LEFT or RIGHT is logged as an error.
        /// </summary>
        protected void RegisterPACCommand(Hand hand)
        {
            if (hand == Hand.LEFT)
            {
                if (isRegisteredScrollCommandForLeftHand == false)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = true;
                    Debug.Log("[PDSAddressbookMenuPointAtUiAndScrollHelper][RegisterPACCommand] Register pacTouchCommand for left hand");
                }
            }
            else if (Hand.RIGHT == hand)
            {
                if (isRegisteredScrollCommandForRightHand == false)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = true;
                    Debug.Log("[PDSAddressbookMenuPointAtUiAndScrollHelper][RegisterPACCommand] Register pacTouchCommand for right hand");
                }
            }
            else
            {
                Debug.LogError("[PDSAddressbookMenuPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + hand);
            }
        }

        /// <summary>
        /// Removes the touch command for a hand only if that hand's flag is set, so repeated calls
        /// each frame reach the manager once.
        /// </summary>
        private void UnregisterPacCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = false;
                    Debug.Log("[PDSAddressbookMenuPointAtUiAndScrollHelper][UnRegisterPACCommand] UnRegister pacTouchCommand for right hand");
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = false;
                    Debug.Log("[PDSAddressbookMenuPointAtUiAndScrollHelper][UnRegisterPACCommand] UnRegister pacTouchCommand for left hand");
                }
            }
            else
            {
                Debug.LogError("[PDSAddressbookMenuPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + inHand);
            }
        }

        /// <summary>
        /// Binds the hand's up and down commands to the pad's two-way up and down buttons only when
        /// the hand's flag is clear, then sets the flag so later frames skip it.
        /// </summary>
        private void RegisterScrollCommand(Hand inHand)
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
                Debug.LogError("[PDSAddressbookMenuPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + inHand);
            }
        }

        /// <summary>
        /// Mirror of RegisterScrollCommand: removes both commands of the hand only while its flag
        /// is set, then clears the flag.
        /// </summary>
        private void UnregisterScrollCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByRightHandControllerButtonCommand, Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = false;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByLeftHandControllerButtonCommand, Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = false;
                }
            }
            else
            {
                Debug.LogError("[PDSAddressbookMenuPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + inHand);
            }
        }

        /// <summary>
        /// Turns finger movement on the pad into a scroll; only the y change is used, divided by
        /// 0.1 to scale the step. Example: previousPoint (0, 0.5) and pressedPoint (0, 0.3) give
        /// distance.y 0.2, so with pacScrollStep 0.015 the change is 0.015 × 2 = 0.03, added when
        /// bottomToTop is true and subtracted otherwise.
        /// </summary>
        public void OnTouch(Hand hand, Vector2 pressedPoint)
        {
            Debug.Log(string.Format("PDSAddressbookMenuPointAtUiAndScrollHelper::OnTouch hand:{0}, pressedPoint:{1}, previousPoint:{2}", hand, pressedPoint, previousPoint));
            // A zero point does not scroll; it is stored, so the next non-zero point is measured
            // from zero.
            if (pressedPoint == Vector2.zero)
            {
                previousPoint = pressedPoint;
                return;
            }
            // Previous minus current, so a positive y means the touch y coordinate went down.
            Vector2 distance = previousPoint - pressedPoint;
            previousPoint = pressedPoint;

            // A distance.y of exactly zero matches neither branch and leaves the bar unchanged.
            float checkValue = scrollBar.GetScrollValue();
            // scroll up
            if (distance.y > 0)
            {
                if (bottomToTop)
                {
                    scrollBar.SetScrollValue(checkValue + (pacScrollStep * (distance.y / 0.1f)));
                }
                else
                {
                    scrollBar.SetScrollValue(checkValue - (pacScrollStep * (distance.y / 0.1f)));
                }
            }
            // scroll down
            else if (distance.y < 0)
            {
                // Example: previous y 0.3 and current y 0.5 give distance.y -0.2; negated and
                // divided by 0.1 that is 2, so the bar moves by scrollStep × 2.
                if (bottomToTop)
                {
                    scrollBar.SetScrollValue(checkValue - (scrollStep * (-distance.y / 0.1f)));
                }
                else
                {
                    scrollBar.SetScrollValue(checkValue + (scrollStep * (-distance.y / 0.1f)));
                }
            }
        }

        /// <summary>
        /// Clears the stored point on release, so the next touch does not continue from the old
        /// position.
        /// </summary>
        public void OnPacTouchUp(Hand hand, Vector2 pressedPoint)
        {
            previousPoint = Vector2.zero;
        }

        /// <summary>
        /// Seeds the stored point with the first contact, so the first OnTouch movement is measured
        /// from where the finger landed.
        /// </summary>
        public void OnPacTouchDown(Hand hand, Vector2 pressedPoint)
        {
            previousPoint = pressedPoint;
        }

        /// <summary>
        /// Step for the right hand's up command: with the default 0.015, a value of 0.5 becomes
        /// 0.515 when bottomToTop is true and 0.485 otherwise.
        /// </summary>
        private void RightHandScrollUp()
        {
            float checkValue = scrollBar.GetScrollValue();
            // scroll up
            if (bottomToTop)
            {
                scrollBar.SetScrollValue(checkValue + scrollStep);
            }
            else
            {
                scrollBar.SetScrollValue(checkValue - scrollStep);
            }
        }

        /// <summary>
        /// Opposite of RightHandScrollUp: subtracts scrollStep when bottomToTop is true and adds it
        /// otherwise.
        /// </summary>
        private void RightHandScrollDown()
        {
            float checkValue = scrollBar.GetScrollValue();
            if (bottomToTop)
            {
                scrollBar.SetScrollValue(checkValue - scrollStep);
            }
            else
            {
                scrollBar.SetScrollValue(checkValue + scrollStep);
            }
        }

        /// <summary>
        /// Same arithmetic as RightHandScrollUp, bound to the left hand's up command.
        /// </summary>
        private void LeftHandScrollUp()
        {
            float checkValue = scrollBar.GetScrollValue();
            if (bottomToTop)
            {
                scrollBar.SetScrollValue(checkValue + scrollStep);
            }
            else
            {
                scrollBar.SetScrollValue(checkValue - scrollStep);
            }
        }

        /// <summary>
        /// Same arithmetic as RightHandScrollDown, bound to the left hand's down command.
        /// </summary>
        private void LeftHandScrollDown()
        {
            float checkValue = scrollBar.GetScrollValue();
            if (bottomToTop)
            {
                scrollBar.SetScrollValue(checkValue - scrollStep);
            }
            else
            {
                scrollBar.SetScrollValue(checkValue + scrollStep);
            }
        }

        #endregion ScrollCommand

        private void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled)
        {
        }

        /// <summary>
        /// Raises the serialized begin event when a button command reports a press; the null check
        /// skips a field that is null.
        /// </summary>
        private void OnScrollBagan()
        {
            if (null != onScrollBagan)
            {
                onScrollBagan.Invoke();
            }
        }

        /// <summary>
        /// Raises the end event when a button command reports a release.
        /// </summary>
        private void OnScrollEnded()
        {
            if (null != onScrollEnded)
            {
                onScrollEnded.Invoke();
            }
        }
    }
}
