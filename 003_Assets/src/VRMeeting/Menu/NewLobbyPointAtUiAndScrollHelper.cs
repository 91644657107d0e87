/*
 * Lets a VR controller scroll a menu while its ray points at one target collider. Each frame,
 * Update casts a ray from each controller and registers commands with the hot-key manager for a
 * hand when its ray hits the collider, unregistering them when it misses. Phone-type controllers
 * get one touch command that scrolls by finger drag, and other controllers get up/down button
 * commands that scroll by a fixed step. Both paths share a per-hand registered flag, so repeated
 * calls reach the manager only when that state changes. The command objects are built in Awake and
 * their callbacks are detached in OnDestroy.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Commands;

namespace VRMeeting.Menu
{
    public class NewLobbyPointAtUiAndScrollHelper : MonoBehaviour
    {
        [SerializeField]
        private Collider targetCollider;

        /// <summary>
        /// The name of the layer used to build the raycast mask; only colliders on this layer can
        /// be hit.
        /// </summary>
        [SerializeField]
        private string targetColliderLayerName;

        /// <summary>
        /// Every scroll handler reads and writes the scroll position through this helper.
        /// </summary>
        [SerializeField]
        private IScrollBarHelper scrollBar;

        // Vertical Scroll
        [SerializeField] private float scrollStep = 0.015f;
        /// <summary>
        /// This is the scroll value change per 0.1 of vertical touch movement on a phone-type
        /// controller.
        /// </summary>
        [SerializeField] private float pacScrollStep = 0.015f;

        /// <summary>
        /// Each hand has its own up and down command instance, so each can be registered for that
        /// hand alone.
        /// </summary>
        private Command scrollBarScrollUpByRightHandControllerButtonCommand = null;
        private Command scrollBarScrollDownByRightHandControllerButtonCommand = null;
        private Command scrollBarScrollUpByLeftHandControllerButtonCommand = null;
        private Command scrollBarScrollDownByLeftHandControllerButtonCommand = null;
        /// <summary>
        /// A single touch command instance is registered separately for each hand, with a different
        /// trigger hand each time.
        /// </summary>
        private PACTouchCommand pacTouchCommand = null;
        /// <summary>
        /// This holds the last touch point seen, and zero stands for no finger on the pad, so the
        /// next movement is measured from here.
        /// </summary>
        private Vector2 previousPoint = Vector2.zero;
        /// <summary>
        /// These flags are shared by the PAC and button paths: a set flag blocks registering either
        /// kind again for that hand until an unregister clears it.
        /// </summary>
        private bool isRegisteredScrollCommandForRightHand = false;
        private bool isRegisteredScrollCommandForLeftHand = false;
        /// <summary>
        /// This is a reusable hit buffer for RaycastNonAlloc, so that casts made every frame do not
        /// allocate.
        /// </summary>
        private RaycastHit[] raycastHits = null;

        private void Awake()
        {
            // The buffer size caps how many hits one cast reports, and IsPointToCollider's loop
            // bound matches it.
            raycastHits = new RaycastHit[5];

            scrollBarScrollUpByRightHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
            scrollBarScrollDownByRightHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
            (scrollBarScrollUpByRightHandControllerButtonCommand as ScrollBarScrollUpByControllerButtonCommand).Callback += RightHandScrollUp;
            (scrollBarScrollDownByRightHandControllerButtonCommand as ScrollBarScrollDownByControllerButtonCommand).Callback += RightHandScrollDown;

            scrollBarScrollUpByLeftHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
            scrollBarScrollDownByLeftHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
            (scrollBarScrollUpByLeftHandControllerButtonCommand as ScrollBarScrollUpByControllerButtonCommand).Callback += LeftHandScrollUp;
            (scrollBarScrollDownByLeftHandControllerButtonCommand as ScrollBarScrollDownByControllerButtonCommand).Callback += LeftHandScrollDown;

            // Press, press-down and press-up events from the touch pad drive drag scrolling
            // through OnTouch, OnPacTouchDown and OnPacTouchUp.
            pacTouchCommand = new PACTouchCommand();
            pacTouchCommand.OnPress += OnTouch;
            pacTouchCommand.OnPressDown += OnPacTouchDown;
            pacTouchCommand.OnPressUp += OnPacTouchUp;

        }
        /// <summary>
        /// Each callback is removed and its field cleared, so the commands no longer hold delegates
        /// to this component.
        /// </summary>
        private void OnDestroy()
        {
            if (scrollBarScrollUpByRightHandControllerButtonCommand != null)
            {
                (scrollBarScrollUpByRightHandControllerButtonCommand as ScrollBarScrollUpByControllerButtonCommand).Callback -= RightHandScrollUp;
                scrollBarScrollUpByRightHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByRightHandControllerButtonCommand != null)
            {
                (scrollBarScrollDownByRightHandControllerButtonCommand as ScrollBarScrollDownByControllerButtonCommand).Callback -= RightHandScrollDown;
                scrollBarScrollDownByRightHandControllerButtonCommand = null;
            }

            if (scrollBarScrollUpByLeftHandControllerButtonCommand != null)
            {
                (scrollBarScrollUpByLeftHandControllerButtonCommand as ScrollBarScrollUpByControllerButtonCommand).Callback -= LeftHandScrollUp;
                scrollBarScrollUpByLeftHandControllerButtonCommand = null;
            }

            if (scrollBarScrollDownByLeftHandControllerButtonCommand != null)
            {
                (scrollBarScrollDownByLeftHandControllerButtonCommand as ScrollBarScrollDownByControllerButtonCommand).Callback -= LeftHandScrollDown;
                scrollBarScrollDownByLeftHandControllerButtonCommand = null;
            }

            if (pacTouchCommand != null)
            {
                pacTouchCommand.OnPress -= OnTouch;
                pacTouchCommand.OnPressDown -= OnPacTouchDown;
                pacTouchCommand.OnPressUp -= OnPacTouchUp;
                pacTouchCommand = null;
            }
        }

        /// <summary>
        /// This unregisters both hands for the current controller type so no commands stay with the
        /// hot-key manager while the helper is inactive.
        /// </summary>
        void OnDisable()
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
        /// This runs every frame; register and unregister return early when the flag already
        /// matches, so steady pointing causes no extra calls.
        /// </summary>
        void Update()
        {
            // With no target collider set, nothing is registered or unregistered, and any existing
            // registration stays until OnDisable.
            if (null == targetCollider)
            {
                return;
            }


            // The controller type is checked again on each branch, so the path taken follows the
            // connected controllers at that frame.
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
        /// This is true when either controller has the phone render model type, and then both hands
        /// use the touch command path.
        /// </summary>
        private bool IsControllerPAC()
        {
            return VRSystem.instance.Input.OneOfControllerIsType(VRControllerRenderModelType.Phone);
        }

        /// <summary>
        /// The ray starts at the controller object's position and follows its forward axis.
        /// </summary>
        private bool IsRightControllerPointToCollider()
        {
            var originPoint = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
            var dir = VRSystem.instance.RightControllerManager.ControllerObj.transform.forward;
            return IsPointToCollider(originPoint, dir);
        }

        private bool IsLeftControllerPointToCollider()
        {
            var originPoint = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
            var dir = VRSystem.instance.LeftControllerManager.ControllerObj.transform.forward;
            return IsPointToCollider(originPoint, dir);
        }

        /// <summary>
        /// This returns true only if the target collider is among the hits on the named layer
        /// within 100 units along the ray.
        /// </summary>
        private bool IsPointToCollider(Vector3 inOrigPoint, Vector3 inDir)
        {
            int layerMask = 1 << LayerMask.NameToLayer(targetColliderLayerName);
            int hitCount = Physics.RaycastNonAlloc(inOrigPoint, inDir, raycastHits, 100, layerMask);
            if (hitCount > 0)
            {
                // Hits are not in distance order, so every reported hit is compared, and any hit
                // on the target counts even behind another collider on the same layer.
                for (int i = 0; i < hitCount && i < 5; ++i)
                {
                    if (raycastHits[i].collider == targetCollider)
                    {
                        return true;
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// This adds the touch command once per hand and sets that hand's shared flag; a second
        /// call while the flag is set does nothing.
        /// </summary>
        protected void RegisterPACCommand(Hand hand)
        {
            if (Hand.LEFT == hand)
            {
                if (!isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand,
                        Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = true;
                    Debug.Log("[PDSNewLobbyPointAtUiAndScrollHelper][RegisterPACCommand] Register pacTouchCommand for left hand");
                }
            }
            else if (Hand.RIGHT == hand)
            {
                if (!isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPadButtonTouchCommand(pacTouchCommand,
                        Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = true;
                    Debug.Log("[PDSNewLobbyPointAtUiAndScrollHelper][RegisterPACCommand] Register pacTouchCommand for right hand");
                }
            }
            else
            {
                Debug.LogError("[PDSNewLobbyPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + hand.ToString());
            }
        }

        /// <summary>
        /// This removes the touch command only for a hand whose flag is set, then clears the flag
        /// so a later pointing can register again.
        /// </summary>
        private void UnregisterPacCommand(Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand,
                        Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = false;
                    Debug.Log("[PDSNewLobbyPointAtUiAndScrollHelper][UnRegisterPACCommand] UnRegister pacTouchCommand for right hand");
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPadButtonTouchCommand(pacTouchCommand,
                        Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = false;
                    Debug.Log("[PDSNewLobbyPointAtUiAndScrollHelper][UnRegisterPACCommand] UnRegister pacTouchCommand for left hand");
                }
            }
            else
            {
                Debug.LogError("[PDSNewLobbyPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }

        /// <summary>
        /// This adds both the up and down button commands for the given hand, once, and marks the
        /// hand as registered.
        /// </summary>
        private void RegisterScrollCommand(CommonComponent.Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (!isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByRightHandControllerButtonCommand,
                        Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByRightHandControllerButtonCommand,
                        Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = true;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (!isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByLeftHandControllerButtonCommand,
                        Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByLeftHandControllerButtonCommand,
                        Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = true;
                }
            }
            else
            {
                Debug.LogError("[PDSPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }

        /// <summary>
        /// This removes both button commands for the hand only if it is marked registered, then
        /// clears the mark.
        /// </summary>
        private void UnregisterScrollCommand(CommonComponent.Hand inHand)
        {
            if (Hand.RIGHT == inHand)
            {
                if (isRegisteredScrollCommandForRightHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByRightHandControllerButtonCommand,
                        Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByRightHandControllerButtonCommand,
                        Command.TriggerHand.RightOnly);
                    isRegisteredScrollCommandForRightHand = false;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (isRegisteredScrollCommandForLeftHand)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByLeftHandControllerButtonCommand,
                        Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByLeftHandControllerButtonCommand,
                        Command.TriggerHand.LeftOnly);
                    isRegisteredScrollCommandForLeftHand = false;
                }
            }
            else
            {
                Debug.LogError("[PDSPointAtUiAndScrollHelper][RegisterScrollCommand] Unknown hand : " + inHand.ToString());
            }
        }


        /// <summary>
        /// This converts finger movement between successive touch points into a scroll change
        /// proportional to the vertical distance moved.
        /// </summary>
        public void OnTouch(CommonComponent.Hand hand, Vector2 pressedPoint)
        {
            Debug.Log(string.Format("NewLobbyPointAtUiAndScrollHelpers::OnTouch hand:{0}, pressedPoint:{1}, previousPoint:{2}", 
                hand, pressedPoint, previousPoint));

            // A zero point is treated as no contact: the reference resets and nothing scrolls, so
            // the next real point is measured from zero.
            if (pressedPoint == Vector2.zero)
            {
                previousPoint = pressedPoint;
                return;
            }

            // The difference is previous minus current, so moving the finger down on the pad gives
            // a positive y.
            Vector2 diffPoint = previousPoint - pressedPoint;
            previousPoint = pressedPoint;

            float tempScrollValue = scrollBar.GetScrollValue();
            // Both branches equal value minus pacScrollStep times diff.y over 0.1. For example, y
            // going from 0.5 to 0.3 gives diff.y 0.2, and the value drops by 0.015 × 2 = 0.03.
            if (diffPoint.y > 0)
            {
                scrollBar.SetScrollValue(tempScrollValue - pacScrollStep * (diffPoint.y / 0.1f));
            }
            else if (diffPoint.y < 0)
            {
                scrollBar.SetScrollValue(tempScrollValue + pacScrollStep * ((-diffPoint.y) / 0.1f));
            }
        }

        /// <summary>
        /// Resetting to zero on release stops the next touch from being measured against the old
        /// position.
        /// </summary>
        public void OnPacTouchUp(CommonComponent.Hand hand, Vector2 pressedPoint)
        {
            previousPoint = Vector2.zero;
        }

        /// <summary>
        /// Seeding with the first contact point means the next OnTouch measures movement from there
        /// rather than from zero.
        /// </summary>
        public void OnPacTouchDown(CommonComponent.Hand hand, Vector2 pressedPoint)
        {
            previousPoint = pressedPoint;
        }


        /// <summary>
        /// Up lowers the scroll value and down raises it; the left-hand handlers below do exactly
        /// the same.
        /// </summary>
        private void RightHandScrollUp()
        {
            float currentValue = scrollBar.GetScrollValue();
            scrollBar.SetScrollValue(currentValue - scrollStep);
        }

        private void RightHandScrollDown()
        {
            float currentValue = scrollBar.GetScrollValue();
            scrollBar.SetScrollValue(currentValue + scrollStep);
        }

        private void LeftHandScrollUp()
        {
            float currentValue = scrollBar.GetScrollValue();
            scrollBar.SetScrollValue(currentValue - scrollStep);
        }

        private void LeftHandScrollDown()
        {
            float currentValue = scrollBar.GetScrollValue();
            scrollBar.SetScrollValue(currentValue + scrollStep);
        }

        private void SetTouchPadSwipeAsTouchPadPress(Hand hand, bool enabled)
        {

        }

    }
}
