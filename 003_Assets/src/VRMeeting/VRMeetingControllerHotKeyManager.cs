/*
 * Routes controller hot-key commands to two per-hand ControllerHotKeyHandler components, which the
 * manager adds to its own GameObject in Awake: one is tagged Hand.LEFT and the other Hand.RIGHT.
 * Other code reaches the manager through the static instance property, which searches the scene on
 * first use and caches the result. Register and Unregister methods take a Command.TriggerHand and
 * pass the same Command object to the left handler, the right handler, or both, always left before
 * right. Getters pick one handler's stored command by Hand, and Enable, Disable and
 * CleanAllButtonsCommand act on both handlers. Awake must run before any instance method, because
 * the two handler fields are only assigned there.
 */
using UnityEngine;

using CommonComponent;
using VRMeeting.Commands;
using VRMeeting.ControllerHotKey;

namespace VRMeeting
{
    public class VRMeetingControllerHotKeyManager : MonoBehaviour
    {
        //Singleton
        private static VRMeetingControllerHotKeyManager hotkeyManager;

        /// <summary>
        /// Resolves the manager lazily. The cached reference is reused while it still points at a
        /// live object; otherwise the scene is searched again on this access.
        /// </summary>
        public static VRMeetingControllerHotKeyManager instance
        {
            get
            {
                // Unity overloads the bool check on UnityEngine.Object, so a destroyed manager
                // also reads as false here. The next access then searches again instead of
                // returning the dead reference.
                if (!hotkeyManager)
                {
                    // FindObjectOfType only returns an active, loaded object, and the as cast
                    // yields null when nothing matches. If several managers are active, this code
                    // does not decide which one is returned.
                    hotkeyManager = FindObjectOfType(typeof(VRMeetingControllerHotKeyManager)) as VRMeetingControllerHotKeyManager;

                    if (!hotkeyManager)
                    {
                        // Execution continues after the error and the property returns null, so a
                        // chained call such as instance.RegisterAButtonCommand throws
                        // NullReferenceException. The cache stays null, so every later access
                        // repeats the search and logs again until a manager exists.
                        Debug.LogError("There need to be one active VRMeetingControllerHotKeyManager script on a GameObject in your scene.");
                    }
                }

                return hotkeyManager;
            }
        }

        /// <summary>
        /// Reports whether a headset family is handled as having a touch-sensitive trigger. It
        /// reads no fields, so it gives the same answer before and after Awake. For example, Index
        /// returns true, while any device not listed below, including enum members added later,
        /// falls to default and returns false.
        /// </summary>
        public bool IsTriggerTouchableDevice(VRHeadSetDevice device)
        {
            switch (device)
            {
                // These four labels share one return through case fall-through. To mark another
                // device as trigger-touchable, add a label to this group.
                case VRHeadSetDevice.Horus:
                case VRHeadSetDevice.Oculus:
                case VRHeadSetDevice.OculusQuest:
                case VRHeadSetDevice.Index:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Left-hand handler, created in Awake. Every left-side forward in this class goes through
        /// this reference, so it is null, and calls through it throw, until Awake has run.
        /// </summary>
        private ControllerHotKeyHandler leftControllerHotKeyHandler;
        /// <summary>
        /// Right-hand handler. It is the same component type as the left one and is distinguished
        /// only by its HandledHand value and by being stored in this field.
        /// </summary>
        private ControllerHotKeyHandler rightControllerHotKeyHandler;

        /// <summary>
        /// Creates both handlers as extra components on this manager's GameObject. A call reaching
        /// the manager before this runs, for example from another script's Awake that executes
        /// first, finds both handler fields null.
        /// </summary>
        void Awake()
        {
            // When the GameObject is active, AddComponent runs the new component's Awake at once.
            // Any setup inside the handler's Awake therefore runs before HandledHand is assigned
            // on the next line.
            leftControllerHotKeyHandler = gameObject.AddComponent<ControllerHotKeyHandler>();
            leftControllerHotKeyHandler.HandledHand = Hand.LEFT;

            // A second AddComponent of the same type gives a separate instance. The left and right
            // handlers share no fields through this manager, so each hand keeps its own
            // registrations.
            rightControllerHotKeyHandler = gameObject.AddComponent<ControllerHotKeyHandler>();
            rightControllerHotKeyHandler.HandledHand = Hand.RIGHT;
        }

        /////////////////////////////////////////////////////////
        // Public Command Getter in ControllerHotKeyHandler by Controller Button
        public Command GetAppMenuButtonCommand(Hand hand)
        {
            // Returns the application-menu command that the chosen hand's handler exposes. Any
            // Hand value other than LEFT or RIGHT reaches default and yields null, so callers must
            // null-check before invoking the result.
            switch (hand)
            {
                case Hand.LEFT:
                    return leftControllerHotKeyHandler.AppMenuButtonCommand;

                case Hand.RIGHT:
                    return rightControllerHotKeyHandler.AppMenuButtonCommand;

                default:
                    // The null from this branch looks the same to the caller as a null stored by
                    // the handler. The caller cannot tell an unknown hand from an empty slot.
                    return null;
            }
        }

        public Command GetAButtonCommand(Hand hand)
        {
            // Selects the A-button command per hand. For example, Hand.RIGHT returns
            // rightControllerHotKeyHandler.AButtonCommand and never looks at the left handler.
            switch (hand)
            {
                case Hand.LEFT:
                    return leftControllerHotKeyHandler.AButtonCommand;

                case Hand.RIGHT:
                    return rightControllerHotKeyHandler.AButtonCommand;

                default:
                    // An unmatched Hand value ends here with null, the same as in the other
                    // getters of this group.
                    return null;
            }
        }

        public Command GetTriggerButtonPressedCommand(Hand hand)
        {
            // Reads the command the handler exposes for a pressed trigger. The touched-trigger
            // variant is a separate getter that reads a different property, so the two can hold
            // different commands.
            switch (hand)
            {
                case Hand.LEFT:
                    return leftControllerHotKeyHandler.TriggerButtonPressedCommand;

                case Hand.RIGHT:
                    return rightControllerHotKeyHandler.TriggerButtonPressedCommand;

                default:
                    // Falls back to null for any Hand outside LEFT and RIGHT, and no error or log
                    // is raised.
                    return null;
            }
        }

        public Command GetGripButtonCommand(Hand hand)
        {
            // Chooses the grip command from one handler by hand. The manager stores nothing
            // itself, so the value comes from the handler's own state at the moment of the call.
            switch (hand)
            {
                case Hand.LEFT:
                    return leftControllerHotKeyHandler.GripButtonCommand;

                case Hand.RIGHT:
                    return rightControllerHotKeyHandler.GripButtonCommand;

                default:
                    // Like the other getters, an unrecognised Hand gives null instead of throwing,
                    // so a wrong value can pass unnoticed unless the caller checks.
                    return null;
            }
        }

        public Command GetTriggerButtonTouchedCommand(Hand hand)
        {
            // Returns the trigger-touched command for one hand. Whether the headset reports
            // trigger touch at all is a separate question answered by IsTriggerTouchableDevice,
            // and this getter does not consult it.
            switch (hand)
            {
                case Hand.LEFT:
                    return leftControllerHotKeyHandler.TriggerButtonTouchedCommand;

                case Hand.RIGHT:
                    return rightControllerHotKeyHandler.TriggerButtonTouchedCommand;

                default:
                    // Returns null for a Hand value that matches neither case.
                    return null;
            }
        }

        public Command GetTouchPadButtonTouchedCommand(Hand hand)
        {
            // Returns the touch-pad-touched command of one hand's handler. It is a single Command,
            // unlike the two getters below, which return a TouchPadCommandGroup.
            switch (hand)
            {
                case Hand.LEFT:
                    return leftControllerHotKeyHandler.TouchPadButtonTouchedCommand;

                case Hand.RIGHT:
                    return rightControllerHotKeyHandler.TouchPadButtonTouchedCommand;

                default:
                    // Null when the hand is neither LEFT nor RIGHT.
                    return null;
            }
        }
        public TouchPadCommandGroup GetTouchPadPressedCommandGroup(Hand hand)
        {
            // Returns a TouchPadCommandGroup, not a single Command: the pressed-touch-pad group of
            // the selected handler. It follows the same LEFT/RIGHT/default selection as the
            // Command getters.
            switch (hand)
            {
                case Hand.LEFT:
                    return leftControllerHotKeyHandler.TouchPadPressedCommandGroup;

                case Hand.RIGHT:
                    return rightControllerHotKeyHandler.TouchPadPressedCommandGroup;

                default:
                    // A caller that reads members of the group without a null check throws
                    // NullReferenceException when the hand is unrecognised, because this branch
                    // returns null.
                    return null;
            }
        }

        public TouchPadCommandGroup GetTouchPadTouchedCommandGroup(Hand hand)
        {
            // Returns the touched-touch-pad group for one hand. It is kept apart from the pressed
            // group above, so registering for one does not show up in the other through this
            // getter.
            switch (hand)
            {
                case Hand.LEFT:
                    return leftControllerHotKeyHandler.TouchPadTouchedCommandGroup;

                case Hand.RIGHT:
                    return rightControllerHotKeyHandler.TouchPadTouchedCommandGroup;

                default:
                    // Null for an unmatched Hand, as with every getter in this block.
                    return null;
            }
        }

        public Command GetHandTrackingPinchCommand(Hand hand)
        {
            // Returns the hand-tracking pinch command held by the selected handler. It pairs with
            // RegisterHandPinchCommand and UnregisterHandPinchCommand further down.
            switch (hand)
            {
                case Hand.LEFT:
                    return leftControllerHotKeyHandler.HandTrackingPinchCommand;

                case Hand.RIGHT:
                    return rightControllerHotKeyHandler.HandTrackingPinchCommand;

                default:
                    // An unknown Hand value returns null here.
                    return null;
            }
        }

        /////////////////////////////////////////////////////////
        // Controller Button Event on ControllerHotKeyHandler
        public void EnableAppMenuButton()
        {
            // Enables the application menu button on both controllers together. This manager
            // offers no per-hand choice for enabling; the log line is written before either
            // handler is changed.
            Debug.Log("[VRMeetingControllerHotKeyManager::EnableAppMenuButton]");
            // The left handler is switched first. If the left call throws, the right handler keeps
            // its previous state, and the two sides can then disagree.
            leftControllerHotKeyHandler.EnableAppMenuButton();
            rightControllerHotKeyHandler.EnableAppMenuButton();
        }

        public void DisableAppMenuButton()
        {
            // Disables the application menu button on both hands, the counterpart of
            // EnableAppMenuButton, in the same left-then-right order.
            Debug.Log("[VRMeetingControllerHotKeyManager::DisableAppMenuButton]");
            leftControllerHotKeyHandler.DisableAppMenuButton();
            rightControllerHotKeyHandler.DisableAppMenuButton();
        }

        public void EnableTouchPad()
        {
            // Turns the touch pad on for both controllers. Like the app-menu switch, it has no
            // hand parameter, so both sides always change together.
            Debug.Log("[VRMeetingControllerHotKeyManager::EnableTouchPad]");
            leftControllerHotKeyHandler.EnableTouchPad();
            rightControllerHotKeyHandler.EnableTouchPad();
        }

        public void DisableTouchPad()
        {
            // Turns the touch pad off on both controllers, left first, then right.
            Debug.Log("[VRMeetingControllerHotKeyManager::DisableTouchPad]");
            leftControllerHotKeyHandler.DisableTouchPad();
            rightControllerHotKeyHandler.DisableTouchPad();
        }
        /////////////////////////////////////////////////////////
        // Public Command Register/Unregister in ControllerHotKeyHandler by Controller Button
        public void RegisterAppMenuButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            // Passes command to the handlers selected by registeredHand, which defaults to Either.
            // The log line calls command.GetType() first, so a null command throws
            // NullReferenceException before either handler is touched. For example, LeftOnly
            // passes the first test and fails the second, so only the left handler registers it;
            // Either passes both.
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterAppMenuButtonCommand] " + command.GetType());

            // The two tests are independent ifs rather than if/else. Either therefore satisfies
            // both, and the same Command instance is registered on both handlers. A TriggerHand
            // value other than LeftOnly, RightOnly or Either passes neither test and silently does
            // nothing.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterAppMenuButtonCommand(command);
            }

            // Evaluated even when the left branch ran; this second check is what lets Either reach
            // the right handler.
            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterAppMenuButtonCommand(command);
            }
        }

        /// <summary>
        /// Undoes RegisterAppMenuButtonCommand for the sides chosen by unregisteredHand. For
        /// example, a command registered with Either and then unregistered with LeftOnly stays
        /// registered on the right handler until a RightOnly or Either unregister follows.
        /// </summary>
        public void UnregisterAppMenuButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            // The log dereferences command, so unregistering null throws here before anything is
            // removed.
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterAppMenuButtonCommand] " + command.GetType());

            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterAppMenuButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterAppMenuButtonCommand(command);
            }
        }

        /// <summary>
        /// Registers command for the A button on the chosen sides. With RightOnly, the left test
        /// fails and only rightControllerHotKeyHandler.RegisterAButtonCommand runs.
        /// </summary>
        public void RegisterAButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterAButtonCommand] " + command.GetType());

            // Either is accepted alongside LeftOnly, so the default argument reaches the left
            // handler.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterAButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterAButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the A button on the chosen sides. It forwards whether or not the
        /// command was registered there; what a handler does with an unknown command is its own
        /// choice.
        /// </summary>
        public void UnregisterAButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterAButtonCommand] " + command.GetType());

            // The hand filter is checked per side, exactly as during registration, so matching
            // arguments undo a registration symmetrically.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterAButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterAButtonCommand(command);
            }
        }

        /// <summary>
        /// Registers command for the TouchPadWhole slot. This method and its Press and Touch
        /// variants call three distinct handler methods, and any link between those slots is
        /// decided inside the handler.
        /// </summary>
        public void RegisterTouchPadWholeButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPadWholeButtonCommand] " + command.GetType());

            // The left side receives the command when registeredHand is LeftOnly or the default
            // Either.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPadWholeButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPadWholeButtonCommand(command);
            }
        }

        /// <summary>
        /// Press variant of the whole-touch-pad registration. The hand filtering and the non-null
        /// requirement on command are unchanged; only the handler method differs.
        /// </summary>
        public void RegisterTouchPadWholeButtonPressCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPadWholeButtonPressCommand] " + command.GetType());

            // LeftOnly or Either sends the command to the left handler's press slot.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPadWholeButtonPressCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPadWholeButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Touch variant. With the default Either, the identical Command object is given to both
        /// handlers, so any state held inside that object is shared between the two hands.
        /// </summary>
        public void RegisterTouchPadWholeButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPadWholeButtonTouchCommand] " + command.GetType());

            // The left test runs first, matching the registration order used throughout this
            // class.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPadWholeButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPadWholeButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the TouchPadWhole slot on the selected sides. To undo a
        /// registration fully, pass the same hand choice used when registering.
        /// </summary>
        public void UnregisterTouchPadWholeButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPadWholeButtonCommand] " + command.GetType());

            // LeftOnly or Either removes from the left handler.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPadWholeButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPadWholeButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the whole-touch-pad press slot. It does not touch the plain or
        /// touch slots, which have their own unregister methods.
        /// </summary>
        public void UnregisterTouchPadWholeButtonPressCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPadWholeButtonPressCommand] " + command.GetType());

            // The left handler is reached when unregisteredHand is LeftOnly or Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPadWholeButtonPressCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPadWholeButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the whole-touch-pad touch slot for the selected hands.
        /// </summary>
        public void UnregisterTouchPadWholeButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPadWholeButtonTouchCommand] " + command.GetType());

            // The left side is handled first; a throw here skips the right side.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPadWholeButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPadWholeButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Registers command for the trigger button. The manager keeps no list of its own:
        /// GetTriggerButtonPressedCommand later reads whatever the handler exposes.
        /// </summary>
        public void RegisterTriggerButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTriggerButtonCommand] " + command.GetType());

            // LeftOnly or Either sends the command to the left trigger.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTriggerButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTriggerButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the trigger button on the chosen sides. Passing RightOnly leaves
        /// any left-side registration in place.
        /// </summary>
        public void UnregisterTriggerButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTriggerButtonCommand] " + command.GetType());

            // Checks the left side; Either also satisfies this test.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTriggerButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTriggerButtonCommand(command);
            }
        }

        /// <summary>
        /// Registers a trigger-touch command. This method does not check IsTriggerTouchableDevice,
        /// so the registration happens regardless of which headset is in use.
        /// </summary>
        public void RegisterTriggerButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTriggerButtonTouchCommand] " + command.GetType());

            // The left handler receives the command for LeftOnly and Either.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTriggerButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTriggerButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes a trigger-touch command from the chosen sides, mirroring
        /// RegisterTriggerButtonTouchCommand.
        /// </summary>
        public void UnregisterTriggerButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTriggerButtonTouchCommand] " + command.GetType());

            // Left-side removal runs for LeftOnly or Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTriggerButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTriggerButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Registers command for the grip button. For example, TriggerHand.RightOnly results in
        /// exactly one handler call, on the right side.
        /// </summary>
        public void RegisterGripButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterGripButtonCommand] " + command.GetType());

            // This test passes for LeftOnly and Either, not for RightOnly.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterGripButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterGripButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the grip button. The Command reference passed must be the one the
        /// handler holds for the handler to identify it, since only that object is forwarded.
        /// </summary>
        public void UnregisterGripButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterGripButtonCommand] " + command.GetType());

            // The left side is unregistered first when the filter allows it.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterGripButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterGripButtonCommand(command);
            }
        }

        /// <summary>
        /// Registers command for the touch-pad touch slot, the one GetTouchPadButtonTouchedCommand
        /// reads back per hand.
        /// </summary>
        public void RegisterTouchPadButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPadButtonTouchCommand] " + command.GetType());

            // Either and LeftOnly both include the left controller.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPadButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPadButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the touch-pad touch slot on the selected sides.
        /// </summary>
        public void UnregisterTouchPadButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPadButtonTouchCommand] " + command.GetType());

            // Left-side branch; the right side is evaluated independently afterwards.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPadButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPadButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Registers command for the TouchPad2WayUp slot. The 2Way Up, Down, Left and Right
        /// families below each have plain, Press and Touch register methods and matching unregister
        /// methods, all with this same hand filter.
        /// </summary>
        public void RegisterTouchPad2WayUpButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayUpButtonCommand] " + command.GetType());

            // LeftOnly or Either reaches the left handler's 2Way Up slot.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayUpButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayUpButtonCommand(command);
            }
        }

        /// <summary>
        /// Press variant of the 2Way Up registration. It differs from the previous method only in
        /// the handler method called.
        /// </summary>
        public void RegisterTouchPad2WayUpButtonPressCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayUpButtonPressCommand] " + command.GetType());

            // The left handler is selected for LeftOnly or Either.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayUpButtonPressCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayUpButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Touch variant of the 2Way Up registration. Under Either, the same Command object ends up
        /// in both handlers' touch slots.
        /// </summary>
        public void RegisterTouchPad2WayUpButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayUpButtonTouchCommand] " + command.GetType());

            // This condition has the same meaning as in the other methods; only the indentation
            // differs.
            if (registeredHand == Command.TriggerHand.LeftOnly
                 || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayUpButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayUpButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 2Way Up slot. A side left out of unregisteredHand keeps its
        /// registration.
        /// </summary>
        public void UnregisterTouchPad2WayUpButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayUpButtonCommand] " + command.GetType());

            // Left removal happens for LeftOnly and Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayUpButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayUpButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 2Way Up press slot on the selected sides.
        /// </summary>
        public void UnregisterTouchPad2WayUpButtonPressCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayUpButtonPressCommand] " + command.GetType());

            // Left side first.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayUpButtonPressCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayUpButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 2Way Up touch slot on the selected sides.
        /// </summary>
        public void UnregisterTouchPad2WayUpButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayUpButtonTouchCommand] " + command.GetType());

            // Runs for LeftOnly or Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayUpButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayUpButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Registers command for TouchPad2WayDown. For example, RightOnly skips this method's first
        /// branch and registers only on the right.
        /// </summary>
        public void RegisterTouchPad2WayDownButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayDownButtonCommand] " + command.GetType());

            // LeftOnly and Either include the left controller.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayDownButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayDownButtonCommand(command);
            }
        }

        /// <summary>
        /// Press variant of 2Way Down. Like every register method here, it requires a non-null
        /// command because of the log call.
        /// </summary>
        public void RegisterTouchPad2WayDownButtonPressCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayDownButtonPressCommand] " + command.GetType());

            // The left handler receives it unless RightOnly was given.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayDownButtonPressCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayDownButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Touch variant of 2Way Down, forwarded with the same left-then-right order.
        /// </summary>
        public void RegisterTouchPad2WayDownButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayDownButtonTouchCommand] " + command.GetType());

            // Left branch for LeftOnly or Either.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayDownButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayDownButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from 2Way Down on the chosen sides.
        /// </summary>
        public void UnregisterTouchPad2WayDownButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayDownButtonCommand] " + command.GetType());

            // The left handler's removal runs first.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayDownButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayDownButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 2Way Down press slot.
        /// </summary>
        public void UnregisterTouchPad2WayDownButtonPressCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayDownButtonPressCommand] " + command.GetType());

            // Applies to the left handler for LeftOnly or Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayDownButtonPressCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayDownButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 2Way Down touch slot.
        /// </summary>
        public void UnregisterTouchPad2WayDownButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayDownButtonTouchCommand] " + command.GetType());

            // Left side first; Either also reaches the right side in the next block.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayDownButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayDownButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Registers command for TouchPad2WayLeft. The direction in the name is a touch-pad slot,
        /// separate from which controller hand is chosen by registeredHand. Registering with
        /// RightOnly puts the command on the right controller's 2Way Left slot.
        /// </summary>
        public void RegisterTouchPad2WayLeftButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayLeftButtonCommand] " + command.GetType());

            // This test is about the controller hand, not the touch-pad direction.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayLeftButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayLeftButtonCommand(command);
            }
        }

        /// <summary>
        /// Press variant of 2Way Left.
        /// </summary>
        public void RegisterTouchPad2WayLeftButtonPressCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayLeftButtonPressCommand] " + command.GetType());

            // LeftOnly or Either selects the left controller.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayLeftButtonPressCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayLeftButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Touch variant of 2Way Left.
        /// </summary>
        public void RegisterTouchPad2WayLeftButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayLeftButtonTouchCommand] " + command.GetType());

            // The left controller is included for LeftOnly and Either.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayLeftButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayLeftButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from 2Way Left on the selected controllers.
        /// </summary>
        public void UnregisterTouchPad2WayLeftButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayLeftButtonCommand] " + command.GetType());

            // Left-controller removal comes first.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayLeftButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayLeftButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 2Way Left press slot.
        /// </summary>
        public void UnregisterTouchPad2WayLeftButtonPressCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayLeftButtonPressCommand] " + command.GetType());

            // Runs unless unregisteredHand is RightOnly or an unmatched value.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayLeftButtonPressCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayLeftButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 2Way Left touch slot.
        /// </summary>
        public void UnregisterTouchPad2WayLeftButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayLeftButtonTouchCommand] " + command.GetType());

            // The left controller is handled first.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayLeftButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayLeftButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Registers command for TouchPad2WayRight. With LeftOnly it lands only on the left
        /// controller's 2Way Right slot, since the hand and the direction are independent.
        /// </summary>
        public void RegisterTouchPad2WayRightButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayRightButtonCommand] " + command.GetType());

            // The left controller is selected for LeftOnly or Either.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayRightButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayRightButtonCommand(command);
            }
        }

        /// <summary>
        /// Press variant of 2Way Right.
        /// </summary>
        public void RegisterTouchPad2WayRightButtonPressCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayRightButtonPressCommand] " + command.GetType());

            // The left side is included unless RightOnly was given.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayRightButtonPressCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayRightButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Touch variant of 2Way Right.
        /// </summary>
        public void RegisterTouchPad2WayRightButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad2WayRightButtonTouchCommand] " + command.GetType());

            // Left-side registration happens first.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad2WayRightButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad2WayRightButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from 2Way Right on the selected controllers.
        /// </summary>
        public void UnregisterTouchPad2WayRightButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayRightButtonCommand] " + command.GetType());

            // Runs for LeftOnly or Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayRightButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayRightButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 2Way Right press slot.
        /// </summary>
        public void UnregisterTouchPad2WayRightButtonPressCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayRightButtonPressCommand] " + command.GetType());

            // The left controller is processed before the right.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayRightButtonPressCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayRightButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 2Way Right touch slot.
        /// </summary>
        public void UnregisterTouchPad2WayRightButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad2WayRightButtonTouchCommand] " + command.GetType());

            // Applies to the left handler when allowed by the filter.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad2WayRightButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad2WayRightButtonTouchCommand(command);
            }
        }


        /// <summary>
        /// Registers command for TouchPad4WayUp. The 4Way family calls handler methods distinct
        /// from the 2Way ones, so a command registered under 2Way Up is not thereby registered
        /// under 4Way Up through this manager.
        /// </summary>
        public void RegisterTouchPad4WayUpButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayUpButtonCommand] " + command.GetType());

            // LeftOnly or Either sends the command to the left handler.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayUpButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayUpButtonCommand(command);
            }
        }

        /// <summary>
        /// Press variant of 4Way Up.
        /// </summary>
        public void RegisterTouchPad4WayUpButtonPressCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayUpButtonPressCommand] " + command.GetType());

            // The left side is included for LeftOnly and Either.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayUpButtonPressCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayUpButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Touch variant of 4Way Up.
        /// </summary>
        public void RegisterTouchPad4WayUpButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayUpButtonTouchCommand] " + command.GetType());

            // Left first; the right side follows in the next block.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayUpButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayUpButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from 4Way Up on the chosen sides.
        /// </summary>
        public void UnregisterTouchPad4WayUpButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayUpButtonCommand] " + command.GetType());

            // Runs the left removal for LeftOnly or Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayUpButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayUpButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 4Way Up press slot, with the same filtering and null
        /// requirement as its neighbours.
        /// </summary>
        private void UnregisterTouchPad4WayUpButtonPressCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayUpButtonPressCommand] " + command.GetType());

            // The left handler is reached when the filter allows it.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayUpButtonPressCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayUpButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 4Way Up touch slot.
        /// </summary>
        public void UnregisterTouchPad4WayUpButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayUpButtonTouchCommand] " + command.GetType());

            // Left side first.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayUpButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayUpButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Registers command for TouchPad4WayDown on the selected controllers.
        /// </summary>
        public void RegisterTouchPad4WayDownButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayDownButtonCommand] " + command.GetType());

            // LeftOnly or Either includes the left controller.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayDownButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayDownButtonCommand(command);
            }
        }

        /// <summary>
        /// Press variant of 4Way Down.
        /// </summary>
        public void RegisterTouchPad4WayDownButtonPressCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayDownButtonPressCommand] " + command.GetType());

            // The left handler receives it unless RightOnly was given.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayDownButtonPressCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayDownButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Touch variant of 4Way Down.
        /// </summary>
        public void RegisterTouchPad4WayDownButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayDownButtonTouchCommand] " + command.GetType());

            // Left-side registration comes first.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayDownButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayDownButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from 4Way Down.
        /// </summary>
        public void UnregisterTouchPad4WayDownButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayDownButtonCommand] " + command.GetType());

            // Runs for LeftOnly or Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayDownButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayDownButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 4Way Down press slot.
        /// </summary>
        public void UnregisterTouchPad4WayDownButtonPressCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayDownButtonPressCommand] " + command.GetType());

            // The left handler is processed before the right.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayDownButtonPressCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayDownButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 4Way Down touch slot.
        /// </summary>
        public void UnregisterTouchPad4WayDownButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayDownButtonTouchCommand] " + command.GetType());

            // Left removal happens when the filter includes it.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayDownButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayDownButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Registers command for TouchPad4WayLeft. As with 2Way, the Left in the name is a
        /// touch-pad direction and has nothing to do with the controller hand selected by
        /// registeredHand.
        /// </summary>
        public void RegisterTouchPad4WayLeftButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayLeftButtonCommand] " + command.GetType());

            // This test selects the left controller, not the left direction.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayLeftButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayLeftButtonCommand(command);
            }
        }

        /// <summary>
        /// Press variant of 4Way Left.
        /// </summary>
        public void RegisterTouchPad4WayLeftButtonPressCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayLeftButtonPressCommand] " + command.GetType());

            // LeftOnly or Either selects the left handler.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayLeftButtonPressCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayLeftButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Touch variant of 4Way Left.
        /// </summary>
        public void RegisterTouchPad4WayLeftButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayLeftButtonTouchCommand] " + command.GetType());

            // The left side is handled first.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayLeftButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayLeftButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from 4Way Left on the selected controllers.
        /// </summary>
        public void UnregisterTouchPad4WayLeftButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayLeftButtonCommand] " + command.GetType());

            // Runs for LeftOnly and Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayLeftButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayLeftButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 4Way Left press slot.
        /// </summary>
        public void UnregisterTouchPad4WayLeftButtonPressCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayLeftButtonPressCommand] " + command.GetType());

            // Left handler first.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayLeftButtonPressCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayLeftButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 4Way Left touch slot.
        /// </summary>
        public void UnregisterTouchPad4WayLeftButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayLeftButtonTouchCommand] " + command.GetType());

            // Applies to the left controller when allowed.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayLeftButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayLeftButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Registers command for TouchPad4WayRight. For example, Either results in two handler
        /// calls with the same object, first left and then right.
        /// </summary>
        public void RegisterTouchPad4WayRightButtonCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayRightButtonCommand] " + command.GetType());

            // LeftOnly or Either includes the left controller.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayRightButtonCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayRightButtonCommand(command);
            }
        }

        /// <summary>
        /// Press variant of 4Way Right.
        /// </summary>
        public void RegisterTouchPad4WayRightButtonPressCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayRightButtonPressCommand] " + command.GetType());

            // The left handler is reached unless RightOnly was given.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayRightButtonPressCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayRightButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Touch variant of 4Way Right.
        /// </summary>
        public void RegisterTouchPad4WayRightButtonTouchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterTouchPad4WayRightButtonTouchCommand] " + command.GetType());

            // Left-side registration runs first.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterTouchPad4WayRightButtonTouchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterTouchPad4WayRightButtonTouchCommand(command);
            }
        }

        /// <summary>
        /// Removes command from 4Way Right on the chosen sides.
        /// </summary>
        public void UnregisterTouchPad4WayRightButtonCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayRightButtonCommand] " + command.GetType());

            // Runs for LeftOnly or Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayRightButtonCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayRightButtonCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 4Way Right press slot.
        /// </summary>
        public void UnregisterTouchPad4WayRightButtonPressCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayRightButtonPressCommand] " + command.GetType());

            // The left controller is processed first.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayRightButtonPressCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayRightButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Removes command from the 4Way Right touch slot.
        /// </summary>
        public void UnregisterTouchPad4WayRightButtonTouchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterTouchPad4WayRightButtonTouchCommand] " + command.GetType());

            // Left side first, then the right in the next block.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterTouchPad4WayRightButtonTouchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterTouchPad4WayRightButtonTouchCommand(command);
            }
        }


        /// <summary>
        /// Registers a pinch command for hand tracking. It is read back per hand through
        /// GetHandTrackingPinchCommand, and the same hand filter and null requirement apply as for
        /// the controller buttons.
        /// </summary>
        public void RegisterHandPinchCommand(Command command, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterHandPinchCommand] " + command.GetType());

            // LeftOnly or Either includes the left hand.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterHandPinchCommand(command);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterHandPinchCommand(command);
            }
        }

        /// <summary>
        /// Removes a pinch command from the selected hands.
        /// </summary>
        public void UnregisterHandPinchCommand(Command command, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterHandPinchCommand] " + command.GetType());

            // Left-hand removal comes first.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterHandPinchCommand(command);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterHandPinchCommand(command);
            }
        }

        /// <summary>
        /// Registers command against a specific gestureType. The gesture value is passed unchanged
        /// to each selected handler, so under Either one call binds the same gesture to both hands.
        /// The log records only the command type, not the gesture.
        /// </summary>
        public void RegisterHandGestureCommand(Command command, CommonComponent.HandTracking.GestureType gestureType, Command.TriggerHand registeredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::RegisterHandGestureCommand] " + command.GetType());

            // The left handler receives both the command and the gestureType when the filter
            // allows it.
            if (registeredHand == Command.TriggerHand.LeftOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.RegisterHandGestureCommand(command, gestureType);
            }

            if (registeredHand == Command.TriggerHand.RightOnly
                || registeredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.RegisterHandGestureCommand(command, gestureType);
            }
        }

        /// <summary>
        /// Removes a gesture binding. It forwards the same command and gestureType pair to the
        /// selected handlers, so pass the gesture used at registration if the handler keys removal
        /// on it.
        /// </summary>
        public void UnregisterHandGestureCommand(Command command, CommonComponent.HandTracking.GestureType gestureType, Command.TriggerHand unregisteredHand = Command.TriggerHand.Either)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::UnregisterHandGestureCommand] " + command.GetType());

            // The left hand is processed first for LeftOnly or Either.
            if (unregisteredHand == Command.TriggerHand.LeftOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                leftControllerHotKeyHandler.UnregisterHandGestureCommand(command, gestureType);
            }

            if (unregisteredHand == Command.TriggerHand.RightOnly
                || unregisteredHand == Command.TriggerHand.Either)
            {
                rightControllerHotKeyHandler.UnregisterHandGestureCommand(command, gestureType);
            }
        }

        /// <summary>
        /// Asks both handlers to run their CleanAllButtonsCommand with no hand filter, left before
        /// right. Anything it clears must afterwards be registered again through the Register
        /// methods. Because no command argument is logged, this method cannot throw from its log
        /// line.
        /// </summary>
        public void CleanAllButtonsCommand()
        {
            Debug.Log("[VRMeetingControllerHotKeyManager::CleanAllButtonsCommand]");

            // If the left handler throws while clearing, the right handler is not cleared, and the
            // two hands are left in different states.
            leftControllerHotKeyHandler.CleanAllButtonsCommand();
            rightControllerHotKeyHandler.CleanAllButtonsCommand();
        }
    }
}
