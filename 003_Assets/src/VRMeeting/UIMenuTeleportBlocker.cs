/*
 * Tracks, per controller hand, whether it is hovering a non-teleport UI area, and while it is,
 * registers an EmptyCommand for that hand's four touchpad directions with the hot-key manager and
 * activates the boundary objects. Entering a non-teleport area sets the hand's hover flag, raises
 * a hover-start event and registers at most once per hand. Entering a teleport area undoes this
 * for a hand that was hovering, and hides the boundaries only once neither hand hovers. Disabling
 * the component ends hover for both hands.
 */
using CommonComponent;
using VRMeeting.Commands;
using VRMeeting.Events.UI;
using UnityEngine;

namespace VRMeeting
{
    public class UIMenuTeleportBlocker : MonoBehaviour
    {
        /// <summary>
        /// Objects switched on and off together by EnableTeleportBoundaries; null elements are
        /// skipped.
        /// </summary>
        [SerializeField] private GameObject[] enableTeleportBoundaries;

        /// <summary>
        /// One instance per hand, created in Awake; the same instance is passed to the Unregister
        /// calls as to the Register calls.
        /// </summary>
        private EmptyCommand leftEmptyCommand;
        private EmptyCommand rightEmptyCommand;

        private bool isHovering = false;
        /// <summary>
        /// Hover flags record UI hover per hand, while the Registered flags make registration and
        /// unregistration happen once, even if enter events repeat for the same hand.
        /// </summary>
        private bool isLeftHandHovering = false;
        private bool isRightHandHovering = false;
        private bool isRightHandRegistered = false;
        private bool isLeftHandRegistered = false;

        public void OnEverySingleHandHoverEnterNonTeleportArea(CommonComponent.Hand hand, InputInfo info)
        {
            // Only the matching hand's flag becomes true; the other hand keeps its current value.
            isLeftHandHovering = hand == CommonComponent.Hand.LEFT ? true : isLeftHandHovering;
            isRightHandHovering = hand == CommonComponent.Hand.RIGHT ? true : isRightHandHovering;

            // Raised on every call, including repeated enters by a hand already hovering.
            ScreenContentInteractableHoverStartEvent evt = new ScreenContentInteractableHoverStartEvent(hand, info);
            EventBus.TriggerEvent<ScreenContentInteractableHoverStartEvent>(evt);

            // A hand that is neither LEFT nor RIGHT gets leftEmptyCommand here but matches neither
            // branch below, so nothing is registered for it.
            EmptyCommand cmd = hand == CommonComponent.Hand.RIGHT ? rightEmptyCommand : leftEmptyCommand;

            isHovering = true;

            if (hand == CommonComponent.Hand.LEFT)
            {
                // Skips registration when this hand's command is already registered, so two enters
                // in a row register all four directions only once.
                if(!isLeftHandRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    isLeftHandRegistered = true;
                    Debug.Log("[UIMenuTeleportBlocker][OnEverySingleHandHoverEnterNonTeleportArea] Register empty command for left hand");
                }
            }
            else if (hand == CommonComponent.Hand.RIGHT)
            {
                if (!isRightHandRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayUpButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayDownButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayLeftButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.RegisterTouchPad4WayRightButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    isRightHandRegistered = true;
                    Debug.Log("[UIMenuTeleportBlocker][OnEverySingleHandHoverEnterNonTeleportArea] Register empty command for right hand");
                }
            }

            // Runs on every enter, whichever hand triggered it.
            EnableTeleportBoundaries(true);
        }

        public void OnEverySingleHandHoverEnterTeleportArea(CommonComponent.Hand hand, InputInfo info)
        {
            if (hand == CommonComponent.Hand.LEFT)
            {
                // A hand not marked as hovering raises no end event and unregisters nothing here.
                if (isLeftHandHovering == true)
                {
                    isLeftHandHovering = false;

                    ScreenContentInteractableHoverEndEvent evt = new ScreenContentInteractableHoverEndEvent(hand);
                    EventBus.TriggerEvent<ScreenContentInteractableHoverEndEvent>(evt);                    

                    UnRegisterTouchPadCommand(hand);
                }                
            }
            else if(CommonComponent.Hand.RIGHT == hand)
            {
                if (isRightHandHovering == true)
                {
                    isRightHandHovering = false;

                    ScreenContentInteractableHoverEndEvent evt = new ScreenContentInteractableHoverEndEvent(hand);
                    EventBus.TriggerEvent<ScreenContentInteractableHoverEndEvent>(evt);
                    UnRegisterTouchPadCommand(hand);
                }
            }
                
            // Example: both hands hover; right enters a teleport area, so its flag clears but left
            // is still true and the boundaries stay; then left enters, both flags are false and
            // the boundaries are hidden. This check also runs when the calling hand was not
            // hovering.
            if(isLeftHandHovering == false && isRightHandHovering == false)
            {
                EnableTeleportBoundaries(false);
            }           
        }

        private void UnRegisterTouchPadCommand(CommonComponent.Hand hand)
        {
            // Picks the same per-hand instance that was registered, so the manager receives the
            // matching object.
            EmptyCommand cmd = hand == CommonComponent.Hand.RIGHT ? rightEmptyCommand : leftEmptyCommand;
            if (hand == CommonComponent.Hand.LEFT)
            {
                // Does nothing for a hand that is not currently registered, which lets OnHoverEnd
                // call this for both hands unconditionally.
                if (isLeftHandRegistered == true)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                    isLeftHandRegistered = false;
                    Debug.Log("[UIMenuTeleportBlocker][UnRegisterTouchPadCommand] UnRegister empty command for left hand");
                }
            }
            else if (CommonComponent.Hand.RIGHT == hand)
            {
                if (isRightHandRegistered == true)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayUpButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayDownButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayLeftButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad4WayRightButtonCommand(cmd, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                    isRightHandRegistered = false;
                    Debug.Log("[UIMenuTeleportBlocker][UnRegisterTouchPadCommand] UnRegister empty command for right hand");
                }
            }
        }

        private void Awake()
        {
            // Created here so both commands exist before any hover callback can use them.
            leftEmptyCommand = new EmptyCommand();
            rightEmptyCommand = new EmptyCommand();
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
            // Clears hover state, registrations and boundaries when the component is switched off,
            // so none of them outlive it.
            OnHoverEnd();
        }

        private void OnHoverEnd()
        {
            Debug.Log("[UIMenuTeleportBlocker][OnHoverEnd] isHovering:" + isHovering);

            // End events are raised only for hands that were hovering; the resets and
            // unregistrations below happen regardless.
            if (isLeftHandHovering == true)
            {
                ScreenContentInteractableHoverEndEvent evt = new ScreenContentInteractableHoverEndEvent(CommonComponent.Hand.LEFT);
                EventBus.TriggerEvent<ScreenContentInteractableHoverEndEvent>(evt);
            }

            if (isRightHandHovering == true)
            {
                ScreenContentInteractableHoverEndEvent evt = new ScreenContentInteractableHoverEndEvent(CommonComponent.Hand.RIGHT);
                EventBus.TriggerEvent<ScreenContentInteractableHoverEndEvent>(evt);
            }

            isLeftHandHovering = false;
            isRightHandHovering = false;
            UnRegisterTouchPadCommand(CommonComponent.Hand.LEFT);
            UnRegisterTouchPadCommand(CommonComponent.Hand.RIGHT);
            // Boundaries are hidden unconditionally, even if neither hand was hovering.
            EnableTeleportBoundaries(false);
        }

        private void EnableTeleportBoundaries(bool enable)
        {
            for (int i = 0; i < enableTeleportBoundaries.Length; i++)
            {
                // Null elements in the serialized array are skipped instead of throwing.
                if (enableTeleportBoundaries[i] != null)
                {
                    enableTeleportBoundaries[i].SetActive(enable);
                }
            }
        }
    }

}
