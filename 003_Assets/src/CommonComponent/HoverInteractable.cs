/*
 * Turns per-frame hover reports into per-hand enter, stay and exit events, plus first, last,
 * single-hand and both-hand variants and button events while hovering. GetRaycastMessage or
 * GetColliderMessage, chosen by userControlWay, sets this frame's hovered flags and hover count,
 * then raises button events for hovered hands. Update compares those flags with the previous
 * frame's, raises the hover events and resets the flags. As a result, a hand stays hovered only
 * while messages keep arriving. A press that began while hovering keeps raising the
 * NoMatterHovering events until release. Start may add a paired HandTrackingInteractable that
 * shares the same events.
 */
using UnityEngine;

namespace CommonComponent
{
    public sealed class HoverInteractable : IInteractable<ButtonPressWithControllerInfoEvent, ButtonBothPressWithControllerInfoEvent>
    {
        /// <summary>
        /// Selects which message type is honoured; the other message is ignored.
        /// </summary>
        public UserSelectedControlWay userControlWay;

        public HoverEvent everySingleHandHoverEnterEvents;
        public HoverEvent everySingleHandHoverStayEvents;
        public HoverEvent everySingleHandHoverExitEvents;
        public HoverEvent firstHandHoverEnterEvents;
        public HoverEvent lastHandHoverEnterEvents;
        public HoverEvent singleHandHoverStayEvents;
        public BothHoverEvent bothHandHoverStayEvents;
        public HoverEvent firstHandHoverExitEvents;
        public HoverEvent lastHandHoverExitEvents;

        /// <summary>
        /// Current flags are set by the messages and cleared at the end of each hover handler; the
        /// previous flags keep the last handled state for detecting enter and exit.
        /// </summary>
        private bool leftColliderHovered;
        private bool leftColliderPreviousHovered;
        private bool rightColliderHovered;
        private bool rightColliderPreviousHovered;
        /// <summary>
        /// Hands hovering this frame, 0 to 2; it chooses between the first, last and single-hand
        /// events.
        /// </summary>
        private int colliderHoveredNumber;

        private bool leftRaycastHovered;
        private bool leftRaycastPreviousHovered;
        private bool rightRaycastHovered;
        private bool rightRayCastPreviousHovered;
        private int raycastHoveredNumber;

        /// <summary>
        /// Set when a press starts while that hand hovers; keeps the NoMatterHovering events going
        /// until the button is released.
        /// </summary>
        private bool isLeftControllerButtonsPressedDown;
        private bool isRightControllerButtonsPressedDown;

        /// <summary>
        /// Read only in Start, so SetSupportHandTracking must be called before Start to have any
        /// effect.
        /// </summary>
        private bool isEnableHandTracking = true;
        /// <summary>
        /// Stays Both if userControlWay matches neither case in Start.
        /// </summary>
        private HandTracking.HandTrackingInteractable.UserSelectedControlWay userHandTrackingControlWay = HandTracking.HandTrackingInteractable.UserSelectedControlWay.Both;

        private void OnDisable()
        {
            // Any hand still hovering gets its exit events, so listeners see each enter matched by
            // an exit when the component is disabled.
            ForceHoverExit();
        }

        private void ForceHoverExit()
        {
            // A handler runs only if a hand was hovering; clearing the current flags makes it see
            // both hands as gone. HandleRaycastHoverEvent also runs its held-button block here.
            if (leftRaycastPreviousHovered || rightRayCastPreviousHovered)
            {
                leftRaycastHovered    = false;
                rightRaycastHovered   = false;
                raycastHoveredNumber  = 0;
                HandleRaycastHoverEvent();
            }

            if (leftColliderPreviousHovered || rightColliderPreviousHovered)
            {
                leftColliderHovered   = false;
                rightColliderHovered  = false;
                colliderHoveredNumber = 0;
                HandleCollideHoverEvent();
            }
        }

        /// <summary>
        /// Info from the latest message; the hover events raised from Update pass it on.
        /// </summary>
        private InputInfo inputInfo;
        public void GetRaycastMessage(InputInfo info)
        {
            if (userControlWay == UserSelectedControlWay.Raycast)
            {
                inputInfo            = info;

                // Hover flags are set before CheckButtonPressing, which reads them to decide which
                // hands may raise button events.
                CheckSingleHandRaycastHovering(handInfo[Hand.RIGHT].enabled, info.RightControl, ref rightRaycastHovered);
                CheckSingleHandRaycastHovering(handInfo[Hand.LEFT].enabled,  info.LeftControl,  ref leftRaycastHovered);

                CheckButtonPressing(info);
            }
        }

        public void GetColliderMessage(InputInfo info)
        {
            // Same flow as GetRaycastMessage, but for collider contact and only in ColliderTrigger
            // mode.
            if (userControlWay == UserSelectedControlWay.ColliderTrigger)
            {
                inputInfo            = info;

                CheckSingleHandColliderHovering(handInfo[Hand.RIGHT].enabled, info.RightControl, ref rightColliderHovered);
                CheckSingleHandColliderHovering(handInfo[Hand.LEFT].enabled,  info.LeftControl,  ref leftColliderHovered);

                CheckButtonPressing(info);
            }
        }

        private void OnEverySingleHandHoverEnter(Hand hand, InputInfo info)
        {
            everySingleHandHoverEnterEvents?.Invoke(hand, info);
        }

        private void OnEverySingleHandHoverStay(Hand hand, InputInfo info)
        {
            everySingleHandHoverStayEvents?.Invoke(hand, info);
        }

        private void OnEverySingleHandHoverExit(Hand hand, InputInfo info)
        {
            everySingleHandHoverExitEvents?.Invoke(hand, info);
        }

        private void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
            firstHandHoverEnterEvents?.Invoke(hand, info);
        }

        private void OnLastHandHoverEnter(Hand hand, InputInfo info)
        {
            lastHandHoverEnterEvents?.Invoke(hand, info);
        }

        private void OnSingleHandHoverStay(Hand hand, InputInfo info)
        {
            singleHandHoverStayEvents?.Invoke(hand, info);
        }

        private void OnBothHandHoverStay(InputInfo info)
        {
            bothHandHoverStayEvents?.Invoke(info);
        }

        private void OnFirstHandHoverExit(Hand hand, InputInfo info)
        {
            firstHandHoverExitEvents?.Invoke(hand, info);
        }

        private void OnLastHandHoverExit(Hand hand, InputInfo info)
        {
            lastHandHoverExitEvents?.Invoke(hand, info);
        }

        private void CheckBothButtonPressEvents(InputInfo info, bool leftPressDown, bool leftPress, bool leftPressUp, bool rightPressDown, bool rightPress, bool rightPressUp)
        {
            // Both-down fires when both buttons go down together, or when one goes down while the
            // other is held.
            if (leftPressDown & rightPressDown || 
                leftPressDown & rightPress      ||
                leftPress     & rightPressDown)
            {
                buttonBothPressDownEvents?.Invoke(info);
            }

            if (leftPress & rightPress)
            {
                buttonBothPressEvents?.Invoke(info);
            }

            // Both-up fires when both are released together, or when one is released while the
            // other is held.
            if (leftPressUp & rightPressUp || 
                leftPressUp & rightPress    ||
                leftPress   & rightPressUp)
            {
                buttonBothPressUpEvents?.Invoke(info);
            }
        }

        // Track if the controller button is pressed down when the controller hovers for pressing without holding
        private void CheckButtonPressing(InputInfo info)
        {
            bool leftPressDown        = false;
            bool leftPress            = false;
            bool leftPressUp          = false;
            bool rightPressDown       = false;
            bool rightPress           = false;
            bool rightPressUp         = false;

            // Only hands hovered in this message raise button events; a press-down also arms the
            // held-button tracking in HandleRaycastHoverEvent.
            if (leftRaycastHovered || leftColliderHovered)
            {
                if (GetLeftControllerButtonPressDown())
                {
                    leftPressDown = true;
                    buttonPressDownEvents?.Invoke(Hand.LEFT, info);
                    isLeftControllerButtonsPressedDown = true;
                }

                if (GetLeftControllerButtonPress())
                {
                    leftPress = true;
                    buttonPressEvents?.Invoke(Hand.LEFT, info);
                }

                if (GetLeftControllerButtonPressUp())
                {
                    leftPressUp = true;
                    buttonPressUpEvents?.Invoke(Hand.LEFT, info);
                }
            }

            if (rightRaycastHovered || rightColliderHovered)
            {
                if (GetRightControllerButtonPressDown())
                {
                    rightPressDown = true;
                    buttonPressDownEvents?.Invoke(Hand.RIGHT, info);
                    isRightControllerButtonsPressedDown = true;
                }

                if (GetRightControllerButtonPress())
                {
                    rightPress = true;
                    buttonPressEvents?.Invoke(Hand.RIGHT, info);
                }

                if (GetRightControllerButtonPressUp())
                {
                    rightPressUp = true;
                    buttonPressUpEvents?.Invoke(Hand.RIGHT, info);
                }
            }

            // The both-hand check uses only the flags set above, so a hand that is not hovering
            // counts as not pressed.
            CheckBothButtonPressEvents(info, leftPressDown, leftPress, leftPressUp, rightPressDown, rightPress, rightPressUp);
        }

        private void CheckSingleHandRaycastHovering(bool handEnabled, ControllerInfo controllerInfo, ref bool hovered)
        {
            // raycastHit is nullable; a hit counts only if it is on this GameObject's collider and
            // the controller is in RAYCAST mode.
            if (handEnabled && controllerInfo.controlManager != null && controllerInfo.raycastHit != null)
            {
                if (controllerInfo.raycastHit.Value.collider.gameObject == gameObject &&
                    controllerInfo.controlWay == Control.RAYCAST                      &&
                    userControlWay == UserSelectedControlWay.Raycast)
                {
                    hovered = true;
                    // Each qualifying hand adds one, so two hovering hands give 2.
                    raycastHoveredNumber++;
                }
            }
        }

        private void CheckSingleHandColliderHovering(bool handEnabled, ControllerInfo controllerInfo, ref bool hovered)
        {
            // Collider hover requires no raycast hit, HOVER control mode and a contacted collider
            // on this GameObject.
            if (handEnabled                                      && controllerInfo.controlManager != null &&
                controllerInfo.raycastHit        == null         &&
                controllerInfo.controlWay        == Control.HOVER && controllerInfo.collider != null      &&
                controllerInfo.collider.gameObject == gameObject &&
                userControlWay                   == UserSelectedControlWay.ColliderTrigger)
            {
                hovered = true;
                colliderHoveredNumber++;
            }
        }

        /// <summary>
        /// Compares hovered with previousHovered: a rise raises enter, a steady true raises stay
        /// and a fall raises exit, then hovered is stored. The other hand's flag comes from its
        /// previous state; for the right hand, which is handled second, the left's flag has already
        /// been updated.
        /// </summary>
        private void UpdateHoverEvents(Hand hand,
                                       bool hovererd,
                                       ref bool previousHovered,
                                       int hoverCount,
                                       ref bool hoverEnter,
                                       ref bool hoverExit,
                                       bool anotherHandHoverEnter,
                                       bool anotherHandHoverExit)
        {
            if (hovererd)
            {
                if (!previousHovered)
                {
                    OnEverySingleHandHoverEnter(hand, inputInfo);
                    // Count 1 means this hand hovers alone. If the count is 2 and the other hand
                    // was not in before, both entered this frame: left gets First, and right,
                    // seeing left's updated flag, gets Last. If the other hand was already in,
                    // this hand gets Last.
                    if (hoverCount == 1 || (hoverCount == 2 && anotherHandHoverEnter))
                    {
                        OnFirstHandHoverEnter(hand, inputInfo);
                    }
                    else if(hoverCount == 2)
                    {
                        OnLastHandHoverEnter(hand, inputInfo);
                    }
                    hoverEnter = true;
                }
                else
                {
                    OnEverySingleHandHoverStay(hand, inputInfo);
                    // Single-hand stay fires only while this hand is the only one hovering.
                    if (hoverCount == 1)
                    {
                        OnSingleHandHoverStay(hand, inputInfo);
                    }
                }
            }
            else if(previousHovered)
            {
                OnEverySingleHandHoverExit(hand, inputInfo);
                // Count 1 means the other hand still hovers, so this hand is the first to leave.
                // If the count is 0 and the other hand was in before, both left this frame: left
                // gets First and right gets Last. If the count is 0 otherwise, this hand gets
                // Last.
                if (hoverCount == 1 || (hoverCount == 0 && anotherHandHoverExit))
                {
                    OnFirstHandHoverExit(hand, inputInfo);
                }
                else if(hoverCount == 0)
                {
                    OnLastHandHoverExit(hand, inputInfo);
                }
                hoverExit = true;
            }

            // Stored last so the next frame detects transitions against this frame's state.
            previousHovered = hovererd;
        }

        private void Update()
        {
            // Both handlers run every frame; normally only one source sets flags, because
            // userControlWay gates the messages.
            HandleRaycastHoverEvent();
            HandleCollideHoverEvent();
        }

        private void HandleCollideHoverEvent()
        {
            bool leftHoverEnter       = false;
            bool leftHoverExit        = false;
            bool rightHoverEnter      = false;
            bool rightHoverExit       = false;

            // Left's call sees right's previous flag before it is updated, but right's call sees
            // left's flag already updated, which orders the first and last events.
            UpdateHoverEvents(Hand.LEFT, leftColliderHovered, ref leftColliderPreviousHovered, colliderHoveredNumber,
                              ref leftHoverEnter, ref leftHoverExit, !rightColliderPreviousHovered, rightColliderPreviousHovered);
            UpdateHoverEvents(Hand.RIGHT, rightColliderHovered, ref rightColliderPreviousHovered, colliderHoveredNumber,
                              ref rightHoverEnter, ref rightHoverExit, !leftColliderPreviousHovered, leftColliderPreviousHovered);

            if (leftColliderHovered && rightColliderHovered)
            {
                OnBothHandHoverStay(inputInfo);
            }

            // Reset so a hand counts as hovered next frame only if a new collider message sets it
            // again.
            rightColliderHovered        = false;
            leftColliderHovered         = false;
            colliderHoveredNumber       = 0;
        }

        private void HandleRaycastHoverEvent()
        {
            bool leftHoverEnter       = false;
            bool leftHoverExit        = false;
            bool rightHoverEnter      = false;
            bool rightHoverExit       = false;

            UpdateHoverEvents(Hand.LEFT, leftRaycastHovered, ref leftRaycastPreviousHovered, raycastHoveredNumber,
                              ref leftHoverEnter, ref leftHoverExit, !rightRayCastPreviousHovered, rightRayCastPreviousHovered);

            UpdateHoverEvents(Hand.RIGHT, rightRaycastHovered, ref rightRayCastPreviousHovered, raycastHoveredNumber,
                              ref rightHoverEnter, ref rightHoverExit, !leftRaycastPreviousHovered, leftRaycastPreviousHovered);

            if (leftRaycastHovered && rightRaycastHovered)
            {
                OnBothHandHoverStay(inputInfo);
            }

            // Reset so a hand counts as hovered next frame only if a new raycast message sets it
            // again.
            rightRaycastHovered        = false;
            leftRaycastHovered         = false;
            raycastHoveredNumber       = 0;

            // A press begun while hovering keeps raising held and release events even after the
            // hand moves away, and release clears the tracking. This block runs for presses armed
            // in either mode.
            if (isLeftControllerButtonsPressedDown)
            {
                if (GetLeftControllerButtonPress())
                {
                    buttonPressNoMatterHoveringEvents?.Invoke(Hand.LEFT);
                }
                if (GetLeftControllerButtonPressUp())
                {
                    buttonPressUpNoMatterHoveringEvents?.Invoke(Hand.LEFT);
                    isLeftControllerButtonsPressedDown = false;
                }
            }

            if (isRightControllerButtonsPressedDown)
            {
                if (GetRightControllerButtonPress())
                {
                    buttonPressNoMatterHoveringEvents?.Invoke(Hand.RIGHT);
                }
                if (GetRightControllerButtonPressUp())
                {
                    buttonPressUpNoMatterHoveringEvents?.Invoke(Hand.RIGHT);
                    isRightControllerButtonsPressedDown = false;
                }                
            }
        }
        
        // Used for Hand Tracking
        public void SetSupportHandTracking(bool supportHandTracking)
        {
            isEnableHandTracking = supportHandTracking;
        }
        
        // Used for Hand Tracking (Need a "Hover Interactable" on this GameObject)
        private void Start()
        {
            // With hand tracking off, no paired component is added.
            if (!isEnableHandTracking)
            {
                return;
            }

            // Raycast maps to Raycast and ColliderTrigger maps to Touch; any other value keeps the
            // Both default.
            switch (userControlWay)
            {
                case UserSelectedControlWay.Raycast:
                    userHandTrackingControlWay = HandTracking.HandTrackingInteractable.UserSelectedControlWay.Raycast;
                    break;
                case UserSelectedControlWay.ColliderTrigger:
                    userHandTrackingControlWay = HandTracking.HandTrackingInteractable.UserSelectedControlWay.Touch;
                    break;
            }

            HandTracking.HandTrackingInteractable[] allHandTrackingInteractableComponenets = gameObject.GetComponents<HandTracking.HandTrackingInteractable>();
            // If a component on this GameObject is already paired with this one, setup stops so no
            // duplicate is added.
            foreach (HandTracking.HandTrackingInteractable allHandTrackingInteractableComponenet in allHandTrackingInteractableComponenets)
            {
                if (allHandTrackingInteractableComponenet != null && allHandTrackingInteractableComponenet.pairedHoverInteractable == this)
                {
                    return;
                }
            }

            // The new component is given the same event objects, not copies, so listeners
            // registered here also respond to hand-tracking input.
            HandTracking.HandTrackingInteractable handTrackingInteractable = gameObject.AddComponent<HandTracking.HandTrackingInteractable>();
            handTrackingInteractable.pairedHoverInteractable = this;
            handTrackingInteractable.userControlWay = userHandTrackingControlWay;
            handTrackingInteractable.buttonPressDownEvents = buttonPressDownEvents;
            handTrackingInteractable.buttonPressEvents = buttonPressEvents;
            handTrackingInteractable.buttonPressUpEvents = buttonPressUpEvents;
            handTrackingInteractable.buttonPressNoMatterHoveringEvents = buttonPressNoMatterHoveringEvents;
            handTrackingInteractable.buttonPressUpNoMatterHoveringEvents = buttonPressUpNoMatterHoveringEvents;
            handTrackingInteractable.buttonBothPressDownEvents = buttonBothPressDownEvents;
            handTrackingInteractable.buttonBothPressEvents = buttonBothPressEvents;
            handTrackingInteractable.buttonBothPressUpEvents = buttonBothPressUpEvents;
            handTrackingInteractable.everySingleHandHoverEnterEvents = everySingleHandHoverEnterEvents;
            handTrackingInteractable.everySingleHandHoverStayEvents = everySingleHandHoverStayEvents;
            handTrackingInteractable.everySingleHandHoverExitEvents = everySingleHandHoverExitEvents;
            handTrackingInteractable.firstHandHoverEnterEvents = firstHandHoverEnterEvents;
            handTrackingInteractable.lastHandHoverEnterEvents = lastHandHoverEnterEvents;
            handTrackingInteractable.singleHandHoverStayEvents = singleHandHoverStayEvents;
            handTrackingInteractable.bothHandHoverStayEvents = bothHandHoverStayEvents;
            handTrackingInteractable.firstHandHoverExitEvents = firstHandHoverExitEvents;
            handTrackingInteractable.lastHandHoverExitEvents = lastHandHoverExitEvents;
        }
    }
}
