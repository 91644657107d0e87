/*
 * Routes one hand's controller buttons, touch pad and tracked-hand gestures to registered command
 * objects, calling their press-down, held and press-up handlers once per frame. Update refreshes
 * hand tracking and turns the touch pad axis into direction readings. It then runs the top command
 * of each enabled slot in a fixed order, and only after that copies current readings and gestures
 * into the previous-state fields that the edge checks compare against. Each slot is a stack:
 * registering pushes a command and resets the one it covers, while unregistering pops it or
 * splices it out, with links kept separately per hand. Touch pad slots stack whole layout groups
 * instead of single commands, and joystick-type controllers are served through the touch paths
 * with a larger axis threshold.
 */
using UnityEngine;
using System;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Commands;
using ViveHandTracking;

// hanlde additional hotkeys for Vive Controller
namespace VRMeeting.ControllerHotKey
{
    /// <summary>
    /// One component instance serves one hand, chosen through the HandledHand setter. Every input
    /// query, every dispatch branch and every stack link below depends on that value, so until it
    /// is set the default Hand value decides which hand is served. The same command object can sit
    /// in a left-hand and a right-hand handler at the same time, because its left-hand and
    /// right-hand previous links form separate chains.
    /// </summary>
    public class ControllerHotKeyHandler : MonoBehaviour
    {
        /// <summary>
        /// This value is recorded that the previous press down direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousLeftHandPressed4WayDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// Right-hand counterpart of the field above. It is written only on a touch pad press-down
        /// edge in GetTouchPad4WayPressDown and read by the held and release checks, so a held
        /// press keeps reporting the region where it began.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousRightHandPressed4WayDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// Left and right 2-way latches for the horizontal axis. Like the 4-way ones, they are set
        /// only when the touch pad click goes down and stay unchanged until the next press-down, so
        /// the release is reported for the side where the press began.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousLeftHandPressed2WayHorizontalDirection = CommonComponent.TouchPadDirection.NONE;

        [SerializeField]
        private CommonComponent.TouchPadDirection previousRightHandPressed2WayHorizontalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// Vertical 2-way press latches. A click that starts with |y| at or below the threshold
        /// latches NONE, and then neither the UP nor the DOWN command sees that click at all.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousLeftHandPressed2WayVerticalDirection = CommonComponent.TouchPadDirection.NONE;

        [SerializeField]
        private CommonComponent.TouchPadDirection previousRightHandPressed2WayVerticalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value is recorded in previous update that the touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousLeftHandTouched4WayDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value recorded in this update is the touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection currentLeftHandTouched4WayDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value is recorded in previous update that the touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousRightHandTouched4WayDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value recorded in this update is the touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection currentRightHandTouched4WayDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value is recorded in previous update that the horizontal touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousLeftHandTouched2WayHorizontalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value recorded in this update is the horizontal touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection currentLeftHandTouched2WayHorizontalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value is recorded in previous update that the horizontal touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousRightHandTouched2WayHorizontalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value recorded in this update is the horizontal touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection currentRightHandTouched2WayHorizontalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value is recorded in previous update that the vertical touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousLeftHandTouched2WayVerticalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value recorded in this update is the vertical touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection currentLeftHandTouched2WayVerticalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value is recorded in previous update that the vertical touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousRightHandTouched2WayVerticalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value recorded in this update is the vertical touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection currentRightHandTouched2WayVerticalDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value is recorded in previous update that the touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousLeftHandTouchedWholeButtonDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value recorded in this update is the touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection currentLeftHandTouchedWholeButtonDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value is recorded in previous update that the touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection previousRightHandTouchedWholeButtonDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value recorded in this update is the touching direction of hand.
        /// </summary>
        [SerializeField]
        private CommonComponent.TouchPadDirection currentRightHandTouchedWholeButtonDirection = CommonComponent.TouchPadDirection.NONE;

        /// <summary>
        /// This value recorded in previous update is the touching gesture of hand.
        /// </summary>
        [SerializeField]
        private GestureType previousRightHandGestureType = GestureType.None;

        /// <summary>
        /// This value recorded in previous update is the touching gesture of hand.
        /// </summary>
        [SerializeField]
        private GestureType previousLeftHandGestureType = GestureType.None;

        /// <summary>
        /// This value recorded in previous update is whether to pinch.
        /// </summary>
        [SerializeField]
        private bool previousRightHandPinched = false;

        /// <summary>
        /// This value recorded in previous update is whether to pinch.
        /// </summary>
        [SerializeField]
        private bool previousLeftHandPinched = false;

        /// <summary>
        /// Each of these holds only the top of a command stack. Older entries hang off the top's
        /// LeftHandPreviousCommand or RightHandPreviousCommand, depending on the handled hand.
        /// Update executes only the top, so a newly registered command shadows the earlier ones
        /// until it is unregistered.
        /// </summary>
        private VRMeeting.Commands.Command appMenuButtonCommand = null;
        private VRMeeting.Commands.Command aButtonCommand = null;
        private VRMeeting.Commands.Command triggerButtonPressedCommand = null;
        private VRMeeting.Commands.Command gripButtonCommand = null;
        /// <summary>
        /// These expose the current top of each stack read-only. Changing a stack still has to go
        /// through the Register and Unregister methods, which maintain the chain links.
        /// </summary>
        public VRMeeting.Commands.Command AppMenuButtonCommand => appMenuButtonCommand;
        public VRMeeting.Commands.Command AButtonCommand => aButtonCommand;
        public VRMeeting.Commands.Command TriggerButtonPressedCommand => triggerButtonPressedCommand;
        public VRMeeting.Commands.Command GripButtonCommand => gripButtonCommand;

        /// <summary>
        /// Touch slots react to the button being touched rather than clicked. The touch pad one is
        /// fed by ExecuteTouchCommand with TOUCH_PAD and is not gated by touchPadDisableCount.
        /// </summary>
        private VRMeeting.Commands.Command triggerButtonTouchedCommand = null;
        private VRMeeting.Commands.Command touchPadButtonTouchedCommand = null;
        public VRMeeting.Commands.Command TriggerButtonTouchedCommand => triggerButtonTouchedCommand;
        public VRMeeting.Commands.Command TouchPadButtonTouchedCommand => touchPadButtonTouchedCommand;

        /// <summary>
        /// Pinch is tracked apart from the gesture slots below. It uses the pinch flag of the
        /// gesture provider instead of a GestureType.
        /// </summary>
        private VRMeeting.Commands.Command handPinchCommand = null;
        public VRMeeting.Commands.Command HandTrackingPinchCommand => handPinchCommand;

        /// <summary>
        /// There is one stack per supported gesture. The Register and Unregister switches cover
        /// exactly these nine GestureType values, so any other value, None included, is logged but
        /// not stored.
        /// </summary>
        private VRMeeting.Commands.Command handGesturePointCommand = null;
        private VRMeeting.Commands.Command handGestureFistCommand = null;
        private VRMeeting.Commands.Command handGestureOKCommand = null;
        private VRMeeting.Commands.Command handGestureLikeCommand = null;
        private VRMeeting.Commands.Command handGestureFiveCommand = null;
        private VRMeeting.Commands.Command handGestureVictoryCommand = null;
        private VRMeeting.Commands.Command handGestureGunCommand = null;
        private VRMeeting.Commands.Command handGesturePinchGunCommand = null;
        private VRMeeting.Commands.Command handGesturePalmPinchCommand = null;

        /// <summary>
        /// Dead zone for touch pad axis readings: a component must exceed it to count as a
        /// direction. Update overwrites it every frame with 0.9 for joystick-type controllers and
        /// 0.0001 otherwise, so a value set in the inspector lasts only until the first Update.
        /// </summary>
        [SerializeField]
        private float touchPadAxisThreshold = 0.0001f;

        /// <summary>
        /// Touch pad stacks hold whole layout groups (single, up/down, left/right or four-way)
        /// rather than single commands. The pressed group reacts to clicking the pad and the
        /// touched group to resting a finger on it. A null group means nothing is registered for
        /// that mode.
        /// </summary>
        private TouchPadCommandGroup touchPadPressedCommandGroup = null;
        private TouchPadCommandGroup touchPadTouchedCommandGroup = null;
        public TouchPadCommandGroup TouchPadPressedCommandGroup => touchPadPressedCommandGroup;
        public TouchPadCommandGroup TouchPadTouchedCommandGroup => touchPadTouchedCommandGroup;

        /// <summary>
        /// Nesting counter. Each DisableAppMenuButton adds one and each EnableAppMenuButton removes
        /// one, and the app menu command runs only while the count is zero or below.
        /// </summary>
        private int appMenuButtonDisableCount = 0;

        /// <summary>
        /// Same nesting rule for both touch pad groups. While the count is positive, neither the
        /// pressed nor the touched group executes, but direction readings keep updating.
        /// </summary>
        private int touchPadDisableCount = 0;
        
        /// <summary>
        /// The hand this instance serves. Every query for the other hand is skipped and evaluates
        /// to false.
        /// </summary>
        private Hand handledHand;
        /// <summary>
        /// Write-only. Set it before registering commands, because registration picks the left or
        /// right previous link from it, and a later change makes existing stacks be walked through
        /// the other chain.
        /// </summary>
        public Hand HandledHand { set { this.handledHand = value;  } }
        public enum ActiveHand
        {
            None,
            LeftHand,
            RightHand
        }

        // Update is called once per frame
        void Update()
        {
            // hand updates
            if (handledHand == Hand.LEFT)
                HandTrackingSystem.instance.LeftHandManager.UpdateHand();
            else
                HandTrackingSystem.instance.RightHandManager.UpdateHand();

            // Recomputed every frame before any direction is read, so all readings in one frame
            // use the same dead zone. With 0.9, x = 0.85 gives NONE while x = 0.95 gives RIGHT;
            // with 0.0001 almost any touch counts.
            touchPadAxisThreshold = ControllerInfoUtils.IsJoystickTypeController() ? 0.9f : 0.0001f;

            // Current directions must be read before any command runs, and previous ones are
            // overwritten only at the end of Update. The touch-edge getters compare the two, so
            // reversing that order would make every touch-down and touch-up edge vanish.
            UpdateCurrentTouchPadDirections();

            // button commands
            if (appMenuButtonDisableCount <= 0)
                ExecuteCommand(appMenuButtonCommand, ButtonId.APPLICATION_MENU);
            // These run regardless of either disable counter. ExecuteCommand checks press-down,
            // held and press-up independently, so whichever of them the input layer reports this
            // frame are all delivered, in that order.
            ExecuteCommand(aButtonCommand, ButtonId.A);
            ExecuteCommand(triggerButtonPressedCommand, ButtonId.TRIGGER);
            ExecuteCommand(gripButtonCommand, ButtonId.GRIP);

            // Touch variants of the same dispatch. Their edges come from the input layer's touch
            // queries, not from the axis-based touch pad directions computed above.
            ExecuteTouchCommand(triggerButtonTouchedCommand, ButtonId.TRIGGER);
            ExecuteTouchCommand(touchPadButtonTouchedCommand, ButtonId.TOUCH_PAD);


            // hand gesture commands
            ExecuteHandPinchCommand(handPinchCommand);

            // All gesture slots compare the hand's single current gesture for equality. So at most
            // one of them can see its gesture held in a frame, while another may see its release
            // in the same frame.
            ExecuteHandGestureCommand(handGesturePointCommand, GestureType.Point);
            ExecuteHandGestureCommand(handGestureFistCommand, GestureType.Fist);
            ExecuteHandGestureCommand(handGestureOKCommand, GestureType.OK);
            ExecuteHandGestureCommand(handGestureLikeCommand, GestureType.Like);
            ExecuteHandGestureCommand(handGestureFiveCommand, GestureType.Five);
            ExecuteHandGestureCommand(handGestureVictoryCommand, GestureType.Victory);
            ExecuteHandGestureCommand(handGestureGunCommand, GestureType.Gun);
            ExecuteHandGestureCommand(handGesturePinchGunCommand, GestureType.PinchGun);
            ExecuteHandGestureCommand(handGesturePalmPinchCommand, GestureType.Palm_Pinch);

            // Stores this frame's gestures and pinch flags only after all gesture commands have
            // run. During the checks above, the previous-gesture fields therefore still hold last
            // frame's values, which lets press-down and release be told apart. Both hands are
            // sampled whatever the handled hand is.
            UpdatePreviousGesture();

            // touch pad commands
            if (touchPadDisableCount <= 0)
            {
                //touched pad press commands
                if (null != touchPadPressedCommandGroup)
                {
                    // The group's division decides which command fields exist. The type pattern
                    // below guards each cast, so a group whose runtime type does not match its
                    // division executes nothing.
                    switch (touchPadPressedCommandGroup.CurrentTouchPadDivision)
                    {
                        case TouchPadDivision.Single:
                            {
                                // A single-area press uses the input layer's real touch pad click,
                                // just like a plain button, with no region check.
                                if (touchPadPressedCommandGroup is TouchPadSingleCommandGroup singleCommandGroup)
                                    ExecuteCommand(singleCommandGroup.touchPadWholeButtonCommand, ButtonId.TOUCH_PAD);
                                break;
                            }
                        case TouchPadDivision.UpDown:
                            {
                                if (touchPadPressedCommandGroup is TouchPad2WayVerticalCommandGroup vertical2WayCommandGroup)
                                {
                                    // Both directions of the pair are checked every frame. The
                                    // side is latched on the press-down edge, so for one click
                                    // only one of them can receive press-down.
                                    Execute2WayTouchPadPressCommand(vertical2WayCommandGroup.touchPad2WayUpButtonCommand, CommonComponent.TouchPadDirection.UP);
                                    Execute2WayTouchPadPressCommand(vertical2WayCommandGroup.touchPad2WayDownButtonCommand, CommonComponent.TouchPadDirection.DOWN);
                                }
                                break;
                            }
                        case TouchPadDivision.LeftRight:
                            {
                                if (touchPadPressedCommandGroup is TouchPad2WayHorizontalCommandGroup horizontal2WayCommandGroup)
                                {
                                    Execute2WayTouchPadPressCommand(horizontal2WayCommandGroup.touchPad2WayLeftButtonCommand, CommonComponent.TouchPadDirection.LEFT);
                                    Execute2WayTouchPadPressCommand(horizontal2WayCommandGroup.touchPad2WayRightButtonCommand, CommonComponent.TouchPadDirection.RIGHT);
                                }
                                break;
                            }
                        // Four-way click checks run in up, down, left, right order, and each
                        // re-reads the same latched region. A click therefore reaches only the
                        // command for the region it landed in.
                        case TouchPadDivision.UpDownLeftRight:
                            {
                                if (touchPadPressedCommandGroup is TouchPad4WayCommandGroup quadrant4WayCommandGroup)
                                {
                                    Execute4WayTouchPadPressCommand(quadrant4WayCommandGroup.touchPad4WayUpButtonCommand, CommonComponent.TouchPadDirection.UP);
                                    Execute4WayTouchPadPressCommand(quadrant4WayCommandGroup.touchPad4WayDownButtonCommand, CommonComponent.TouchPadDirection.DOWN);
                                    Execute4WayTouchPadPressCommand(quadrant4WayCommandGroup.touchPad4WayLeftButtonCommand, CommonComponent.TouchPadDirection.LEFT);
                                    Execute4WayTouchPadPressCommand(quadrant4WayCommandGroup.touchPad4WayRightButtonCommand, CommonComponent.TouchPadDirection.RIGHT);
                                }
                                break;
                            }
                    }
                }

                //touched pad touch commands
                if (null != touchPadTouchedCommandGroup)
                {
                    // Touched groups need no click. Their edges come from comparing the current
                    // and previous axis-derived directions computed at the start of Update.
                    switch (touchPadTouchedCommandGroup.CurrentTouchPadDivision)
                    {
                        case TouchPadDivision.Single:
                            {
                                // A whole-pad touch fires as soon as the axis vector leaves the
                                // dead zone in any direction. The test measures the vector's
                                // length rather than checking each axis.
                                if (touchPadTouchedCommandGroup is TouchPadSingleCommandGroup singleCommandGroup)
                                    ExecuteTouchPadWholeButtonTouchCommand(singleCommandGroup.touchPadWholeButtonCommand);
                                break;
                            }
                        case TouchPadDivision.UpDown:
                            {
                                if (touchPadTouchedCommandGroup is TouchPad2WayVerticalCommandGroup vertical2WayCommandGroup)
                                {
                                    Execute2WayTouchCommand(vertical2WayCommandGroup.touchPad2WayUpButtonCommand, CommonComponent.TouchPadDirection.UP);
                                    Execute2WayTouchCommand(vertical2WayCommandGroup.touchPad2WayDownButtonCommand, CommonComponent.TouchPadDirection.DOWN);
                                }
                                break;
                            }
                        case TouchPadDivision.LeftRight:
                            {
                                if (touchPadTouchedCommandGroup is TouchPad2WayHorizontalCommandGroup horizontal2WayCommandGroup)
                                {
                                    Execute2WayTouchCommand(horizontal2WayCommandGroup.touchPad2WayLeftButtonCommand, CommonComponent.TouchPadDirection.LEFT);
                                    Execute2WayTouchCommand(horizontal2WayCommandGroup.touchPad2WayRightButtonCommand, CommonComponent.TouchPadDirection.RIGHT);
                                }
                                break;
                            }
                        case TouchPadDivision.UpDownLeftRight:
                            {
                                if (touchPadTouchedCommandGroup is TouchPad4WayCommandGroup quadrant4WayCommandGroup)
                                {
                                    Execute4WayTouchCommand(quadrant4WayCommandGroup.touchPad4WayUpButtonCommand, CommonComponent.TouchPadDirection.UP);
                                    Execute4WayTouchCommand(quadrant4WayCommandGroup.touchPad4WayDownButtonCommand, CommonComponent.TouchPadDirection.DOWN);
                                    Execute4WayTouchCommand(quadrant4WayCommandGroup.touchPad4WayLeftButtonCommand, CommonComponent.TouchPadDirection.LEFT);
                                    Execute4WayTouchCommand(quadrant4WayCommandGroup.touchPad4WayRightButtonCommand, CommonComponent.TouchPadDirection.RIGHT);
                                }
                                break;
                            }
                    }
                }
            }

            // This runs even while the touch pad is disabled. On re-enabling, previous readings
            // are therefore no older than one frame, and no touch-down from before the disable is
            // replayed.
            UpdatePreviousTouchPadDirections();
        }

        /// <summary>
        /// Reads the touch pad axis once for each layout and hand, eight reads in all, and stores
        /// every result. Only the handled hand's values are later consulted by the Execute methods.
        /// </summary>
        private void UpdateCurrentTouchPadDirections()
        {
            currentLeftHandTouched4WayDirection = GetTouchPadTouch4WayDirection(Hand.LEFT);
            currentRightHandTouched4WayDirection = GetTouchPadTouch4WayDirection(Hand.RIGHT);

            currentLeftHandTouched2WayHorizontalDirection = GetTouchPadTouch2WayHorizontalDirection(Hand.LEFT);
            currentRightHandTouched2WayHorizontalDirection = GetTouchPadTouch2WayHorizontalDirection(Hand.RIGHT);

            currentLeftHandTouched2WayVerticalDirection = GetTouchPadTouch2WayVerticalDirection(Hand.LEFT);
            currentRightHandTouched2WayVerticalDirection = GetTouchPadTouch2WayVerticalDirection(Hand.RIGHT);

            currentLeftHandTouchedWholeButtonDirection = GetTouchPadTouchWholeButtonDirection(Hand.LEFT);
            currentRightHandTouchedWholeButtonDirection = GetTouchPadTouchWholeButtonDirection(Hand.RIGHT);
        }

        /// <summary>
        /// Copies every current direction into its previous field. It must stay the last step of
        /// Update so the next frame's edge checks treat this frame as the past.
        /// </summary>
        private void UpdatePreviousTouchPadDirections()
        {
            previousLeftHandTouched4WayDirection = currentLeftHandTouched4WayDirection;
            previousRightHandTouched4WayDirection = currentRightHandTouched4WayDirection;

            previousLeftHandTouched2WayHorizontalDirection = currentLeftHandTouched2WayHorizontalDirection;
            previousRightHandTouched2WayHorizontalDirection = currentRightHandTouched2WayHorizontalDirection;

            previousLeftHandTouched2WayVerticalDirection = currentLeftHandTouched2WayVerticalDirection;
            previousRightHandTouched2WayVerticalDirection = currentRightHandTouched2WayVerticalDirection;

            previousLeftHandTouchedWholeButtonDirection = currentLeftHandTouchedWholeButtonDirection;
            previousRightHandTouchedWholeButtonDirection = currentRightHandTouchedWholeButtonDirection;
        }

        /// <summary>
        /// An undetected hand counts as GestureType.None, and a null gesture-provider hand counts
        /// as not pinching. A hand that loses tracking mid-gesture is therefore seen as releasing
        /// it.
        /// </summary>
        private void UpdatePreviousGesture()
        {
            previousRightHandGestureType = HandTrackingSystem.instance.RightHandManager.IsHandDetected ? HandTrackingSystem.instance.Input.GetGesture(Hand.RIGHT) : GestureType.None;
            previousLeftHandGestureType = HandTrackingSystem.instance.LeftHandManager.IsHandDetected ? HandTrackingSystem.instance.Input.GetGesture(Hand.LEFT) : GestureType.None;
            previousRightHandPinched = GestureProvider.RightHand != null ? GestureProvider.RightHand.pinch.isPinching : false;
            previousLeftHandPinched = GestureProvider.LeftHand != null ? GestureProvider.LeftHand.pinch.isPinching : false;
        }


        /// <summary>
        /// Pushes newCommand onto the stack whose top is held in the ref slot. The old top is reset
        /// first, then linked beneath the new one through the handled hand's previous link, and the
        /// slot is pointed at the new command. Example: with A in the slot, registering B gives B→A
        /// with A reset, and registering C then gives C→B→A. For a Hand value other than LEFT or
        /// RIGHT no link is written.
        /// </summary>
        private void RegisterNewCommand(ref VRMeeting.Commands.Command originalCommand, VRMeeting.Commands.Command newCommand)
        {

            // The covered command gets Reset because it receives no further input events until
            // every command above it is unregistered.
            if (null != originalCommand )
            {
               originalCommand.Reset();
            }

            if ( handledHand == Hand.LEFT )
                newCommand.LeftHandPreviousCommand = originalCommand;
            else if ( handledHand == Hand.RIGHT ) 
            { 
                newCommand.RightHandPreviousCommand = originalCommand;
            }
            
            // Assigning through the ref parameter updates the caller's field or group slot
            // directly.
            originalCommand = newCommand;
        }

        /// <summary>
        /// Removes a command from the stack rooted at the ref slot and returns whether it was
        /// removed. With no target, it pops the top and returns true even when the slot is empty.
        /// With a target, it searches down the handled hand's chain and pops the target if it is
        /// the top, or splices it out if it lies deeper. A target not in the stack is logged as an
        /// error and returns false, which lets UnregisterTouchPadCommand keep searching older
        /// groups.
        /// </summary>
        private bool UnregisterCommand(ref VRMeeting.Commands.Command commandToUnregister, VRMeeting.Commands.Command targetCommand = null)
        {
            //no specific target
            if (null == targetCommand)
            {
                // Only the popped command is Reset. The command that becomes the new top is
                // neither reset nor notified; it simply starts receiving input on the next
                // dispatch.
                if (null != commandToUnregister)
                {
                    commandToUnregister.Reset();
                    UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterCommand] Unregister command successfully: " + commandToUnregister.GetType().ToString());
                    // Pops by pointing the slot at the entry beneath, using the handled hand's
                    // link. If that link is null, the slot becomes empty.
                    commandToUnregister = handledHand == Hand.LEFT ? commandToUnregister.LeftHandPreviousCommand : commandToUnregister.RightHandPreviousCommand;
                }
                return true;
            }

            //unregister specific command which stored in stack
            //find target command
            Command previousCommand = commandToUnregister;
            // previousCommand trails one step behind searchingCommand. When the target is found
            // deeper in the chain, previousCommand is the entry directly above it, whose link must
            // be rewired.
            Command searchingCommand = commandToUnregister;
            bool foundFlag = false;
            // Walks from the top toward the oldest entry. Example: stack C→B→A with target B. C
            // does not match, so previousCommand becomes C and searchingCommand becomes B, which
            // matches; the splice then sets C's link to A, leaving C→A with B reset. An empty slot
            // never enters the loop and ends as not found.
            while (null != searchingCommand && false == foundFlag)
            {
                if (searchingCommand == targetCommand)
                {
                    foundFlag = true;
                    break;
                }

                previousCommand = searchingCommand;
                searchingCommand = handledHand == Hand.LEFT ? searchingCommand.LeftHandPreviousCommand : searchingCommand.RightHandPreviousCommand;
            }

            //unregister target command
            if (true == foundFlag)
            {
                // searchingCommand is never null here, because the loop sets the found flag only
                // on a non-null entry. The check only guards the Reset and the log.
                if (null != searchingCommand)
                {
                    searchingCommand.Reset();
                    UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterCommand] Unregister command successfully: " + searchingCommand.GetType().ToString());
                }

                //connect unregistered command's previous command to the latest
                if (searchingCommand == commandToUnregister)
                    commandToUnregister = handledHand == Hand.LEFT ? searchingCommand.LeftHandPreviousCommand : searchingCommand.RightHandPreviousCommand;
                else
                {
                    // Splicing rewires only the handled hand's link. The other hand's chain
                    // through the same objects stays as it was.
                    switch (handledHand)
                    {
                        case Hand.LEFT:
                            previousCommand.LeftHandPreviousCommand = searchingCommand.LeftHandPreviousCommand; break;
                        case Hand.RIGHT:
                            previousCommand.RightHandPreviousCommand = searchingCommand.RightHandPreviousCommand; break;
                    }
                }
            }
            else
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterCommand] Target command not found in the stack: " + targetCommand.GetType().ToString());

            return foundFlag;
        }

        /// <summary>
        /// Registers a command in a layout-group stack, pressed or touched depending on which group
        /// slot is passed. If the slot is empty, a fresh group of the requested division is created
        /// and filled. If the top group already has that division, the command is pushed onto that
        /// direction's stack inside it. Otherwise, a new group is built around the command and
        /// pushed over the existing one, which is reset and kept as its previous group. Single
        /// ignores the direction; every other division needs a direction that fits it.
        /// </summary>
        private void RegisterTouchPadCommand(ref TouchPadCommandGroup touchPadCommandGroup, Command newCommand, TouchPadDivision targetTouchPadDivision, CommonComponent.TouchPadDirection direction = CommonComponent.TouchPadDirection.NONE)
        {
            // Creating the empty group here makes the division check below succeed, so a first
            // registration always takes the compatible branch.
            if (null == touchPadCommandGroup)
            {
                switch (targetTouchPadDivision)
                {
                    case TouchPadDivision.Single: touchPadCommandGroup = new TouchPadSingleCommandGroup(); break;
                    case TouchPadDivision.UpDown: touchPadCommandGroup = new TouchPad2WayVerticalCommandGroup(); break;
                    case TouchPadDivision.LeftRight: touchPadCommandGroup = new TouchPad2WayHorizontalCommandGroup(); break;
                    case TouchPadDivision.UpDownLeftRight: touchPadCommandGroup = new TouchPad4WayCommandGroup(); break;
                    // An unknown division returns before anything is stored or rebuilt, leaving
                    // the slot null.
                    default: UnityEngine.Debug.LogError("[ControllerHotKeyHandler::RegisterTouchPadCommand] Unknown TouchPadDivision: " + targetTouchPadDivision.ToString()); return;
                }
            }

            //new command is compatible with current touch pad command state
            if (touchPadCommandGroup.CurrentTouchPadDivision == targetTouchPadDivision)
            {
                // Compatible case: the group stays in place and only one direction's stack grows,
                // so earlier commands for other directions of the same layout keep running.
                // Example: a four-way group holds UP=U1; registering U2 for UP gives U2→U1 under
                // UP and leaves LEFT untouched.
                switch (targetTouchPadDivision)
                {
                    case TouchPadDivision.Single:
                        {
                            TouchPadSingleCommandGroup singleCommandGroup = touchPadCommandGroup as TouchPadSingleCommandGroup;
                            RegisterNewCommand(ref singleCommandGroup.touchPadWholeButtonCommand, newCommand);
                        }
                        break;
                    case TouchPadDivision.UpDown:
                        {
                            TouchPad2WayVerticalCommandGroup vertical2WayCommandGroup = touchPadCommandGroup as TouchPad2WayVerticalCommandGroup;
                            if (direction == CommonComponent.TouchPadDirection.UP)
                                RegisterNewCommand(ref vertical2WayCommandGroup.touchPad2WayUpButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.DOWN)
                                RegisterNewCommand(ref vertical2WayCommandGroup.touchPad2WayDownButtonCommand, newCommand);
                            else
                                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadCommand] Not compatiable direction and target division... Direction: " + direction.ToString() + "   Division: " + targetTouchPadDivision.ToString());
                        }
                        break;
                    case TouchPadDivision.LeftRight:
                        {
                            TouchPad2WayHorizontalCommandGroup horizontal2WayCommandGroup = touchPadCommandGroup as TouchPad2WayHorizontalCommandGroup;
                            if (direction == CommonComponent.TouchPadDirection.LEFT)
                                RegisterNewCommand(ref horizontal2WayCommandGroup.touchPad2WayLeftButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.RIGHT)
                                RegisterNewCommand(ref horizontal2WayCommandGroup.touchPad2WayRightButtonCommand, newCommand);
                            else
                                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadCommand] Not compatiable direction and target division... Direction: " + direction.ToString() + "   Division: " + targetTouchPadDivision.ToString());
                        }
                        break;
                    case TouchPadDivision.UpDownLeftRight:
                        {
                            TouchPad4WayCommandGroup quadrant4WayCommandGroup = touchPadCommandGroup as TouchPad4WayCommandGroup;
                            if (direction == CommonComponent.TouchPadDirection.UP)
                                RegisterNewCommand(ref quadrant4WayCommandGroup.touchPad4WayUpButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.DOWN)
                                RegisterNewCommand(ref quadrant4WayCommandGroup.touchPad4WayDownButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.LEFT)
                                RegisterNewCommand(ref quadrant4WayCommandGroup.touchPad4WayLeftButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.RIGHT)
                                RegisterNewCommand(ref quadrant4WayCommandGroup.touchPad4WayRightButtonCommand, newCommand);
                            else
                                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadCommand] Not compatiable direction and target division... Direction: " + direction.ToString() + "   Division: " + targetTouchPadDivision.ToString());
                        }
                        break;
                }
            }
            else
            {
                // Incompatible case: the whole current layout is shadowed by a new group. Example:
                // the pressed group is four-way with UP and LEFT commands, and a Single command is
                // registered. The new Single group becomes the top, the four-way group is reset
                // and linked beneath it, and none of its commands run until the Single group
                // empties and is unlinked.
                switch (targetTouchPadDivision)
                {
                    case TouchPadDivision.Single:
                        {
                            TouchPadSingleCommandGroup singleCommandGroup = new TouchPadSingleCommandGroup();
                            RegisterNewCommand(ref singleCommandGroup.touchPadWholeButtonCommand, newCommand);
                            // The previous-group link is written only for the handled hand, in the
                            // same way as command links.
                            if (handledHand == Hand.LEFT)
                                singleCommandGroup.LeftHandPreviousCommandGroup = touchPadCommandGroup;
                            else if (handledHand == Hand.RIGHT)
                                singleCommandGroup.RightHandPreviousCommandGroup = touchPadCommandGroup;
                            
                            // The covered group is reset only after the new group has been built
                            // and linked, and just before the slot switches to the new group.
                            touchPadCommandGroup.Reset();
                            touchPadCommandGroup = singleCommandGroup;
                        }
                        break;
                    case TouchPadDivision.UpDown:
                        {
                            TouchPad2WayVerticalCommandGroup vertical2WayCommandGroup = new TouchPad2WayVerticalCommandGroup();
                            if (direction == CommonComponent.TouchPadDirection.UP)
                                RegisterNewCommand(ref vertical2WayCommandGroup.touchPad2WayUpButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.DOWN)
                                RegisterNewCommand(ref vertical2WayCommandGroup.touchPad2WayDownButtonCommand, newCommand);
                            else
                                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadCommand] Not compatiable direction and target division... Direction: " + direction.ToString() + "   Division: " + targetTouchPadDivision.ToString());

                            if (handledHand == Hand.LEFT)
                                vertical2WayCommandGroup.LeftHandPreviousCommandGroup = touchPadCommandGroup;
                            else if (handledHand == Hand.RIGHT)
                                vertical2WayCommandGroup.RightHandPreviousCommandGroup = touchPadCommandGroup;

                            touchPadCommandGroup.Reset();
                            touchPadCommandGroup = vertical2WayCommandGroup;
                        }
                        break;
                    case TouchPadDivision.LeftRight:
                        {
                            TouchPad2WayHorizontalCommandGroup horizontal2WayCommandGroup = new TouchPad2WayHorizontalCommandGroup();
                            if (direction == CommonComponent.TouchPadDirection.LEFT)
                                RegisterNewCommand(ref horizontal2WayCommandGroup.touchPad2WayLeftButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.RIGHT)
                                RegisterNewCommand(ref horizontal2WayCommandGroup.touchPad2WayRightButtonCommand, newCommand);
                            else
                                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadCommand] Not compatiable direction and target division... Direction: " + direction.ToString() + "   Division: " + targetTouchPadDivision.ToString());

                            if (handledHand == Hand.LEFT)
                                horizontal2WayCommandGroup.LeftHandPreviousCommandGroup = touchPadCommandGroup;
                            else if (handledHand == Hand.RIGHT)
                                horizontal2WayCommandGroup.RightHandPreviousCommandGroup = touchPadCommandGroup;


                            touchPadCommandGroup.Reset();
                            touchPadCommandGroup = horizontal2WayCommandGroup;
                        }
                        break;
                    case TouchPadDivision.UpDownLeftRight:
                        {
                            TouchPad4WayCommandGroup quadrant4WayCommandGroup = new TouchPad4WayCommandGroup();
                            if (direction == CommonComponent.TouchPadDirection.UP)
                                RegisterNewCommand(ref quadrant4WayCommandGroup.touchPad4WayUpButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.DOWN)
                                RegisterNewCommand(ref quadrant4WayCommandGroup.touchPad4WayDownButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.LEFT)
                                RegisterNewCommand(ref quadrant4WayCommandGroup.touchPad4WayLeftButtonCommand, newCommand);
                            else if (direction == CommonComponent.TouchPadDirection.RIGHT)
                                RegisterNewCommand(ref quadrant4WayCommandGroup.touchPad4WayRightButtonCommand, newCommand);
                            else
                                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadCommand] Not compatiable direction and target division... Direction: " + direction.ToString() + "   Division: " + targetTouchPadDivision.ToString());

                            if (handledHand == Hand.LEFT)
                                quadrant4WayCommandGroup.LeftHandPreviousCommandGroup = touchPadCommandGroup;
                            else if (handledHand == Hand.RIGHT)
                                quadrant4WayCommandGroup.RightHandPreviousCommandGroup = touchPadCommandGroup;

                            touchPadCommandGroup.Reset();
                            touchPadCommandGroup = quadrant4WayCommandGroup;
                        }
                        break;
                }
            }

           // Every path that leaves a group in the slot ends by calling RebuildCommandList on it,
           // after all of its command fields have been set.
           if (null != touchPadCommandGroup)
                touchPadCommandGroup.RebuildCommandList();
        }

        /// <summary>
        /// Recursively removes a command from a stack of layout groups. At each level it tries the
        /// group in hand if its division matches. A group whose direction stacks all become empty
        /// is unlinked, either by replacing the slot (top level, no parent) or by rewiring the
        /// parent group's previous link. If the division did not match or the command was not
        /// found, the search recurses into the next older group. A successful removal in a matching
        /// group stops the search.
        /// </summary>
        private void UnregisterTouchPadCommand(ref TouchPadCommandGroup touchPadCommandGroup, TouchPadDivision targetTouchPadDivision, CommonComponent.TouchPadDirection targetDirection, VRMeeting.Commands.Command targetCommand = null, TouchPadCommandGroup parentTouchPadCommandGroup = null)
        {
            bool unregisterResult = false;
            bool commandGroupRemovedFlag = false;

            if (touchPadCommandGroup == null) // There should not be a command group to unregister
            {
                UnityEngine.Debug.LogError("["+handledHand.ToString()+"ControllerHotKeyHandler::UnregisterTouchPadCommand] Command group is null... logic error");
                return;
            }

            // Compatibility is decided once, before the switch can reassign the group variable.
            // The recursion test below therefore still reflects the group that was actually
            // examined.
            bool compatibleTouchPadDivisionFlag = (touchPadCommandGroup.CurrentTouchPadDivision == targetTouchPadDivision);

            if (compatibleTouchPadDivisionFlag)
            {
                switch (targetTouchPadDivision)
                {
                    case TouchPadDivision.Single:
                        {
                            TouchPadSingleCommandGroup singleCommandGroup = touchPadCommandGroup as TouchPadSingleCommandGroup;
                            // Single groups ignore targetDirection, which is why whole-pad
                            // unregistration can pass UP.
                            unregisterResult = UnregisterCommand(ref singleCommandGroup.touchPadWholeButtonCommand, targetCommand);
                            // The group survives while its stack still has an entry. Only a group
                            // that has been emptied is unlinked.
                            if (null != singleCommandGroup.touchPadWholeButtonCommand) //command not finish unregister
                                break;

                            // Marks that the examined group was unlinked. Together with a null
                            // parent, this means the ref variable already points at the next older
                            // group.
                            commandGroupRemovedFlag = true;
                            if (handledHand == Hand.LEFT)
                            {
                                if (null == parentTouchPadCommandGroup)
                                    touchPadCommandGroup = singleCommandGroup.LeftHandPreviousCommandGroup;
                                else
                                    parentTouchPadCommandGroup.LeftHandPreviousCommandGroup = singleCommandGroup.LeftHandPreviousCommandGroup;
                            }
                            else if (handledHand == Hand.RIGHT)
                            {
                                if (null == parentTouchPadCommandGroup)
                                    touchPadCommandGroup = singleCommandGroup.RightHandPreviousCommandGroup;
                                else
                                    parentTouchPadCommandGroup.RightHandPreviousCommandGroup = singleCommandGroup.RightHandPreviousCommandGroup;
                            }
                            break;
                        }
                    case TouchPadDivision.UpDown:
                        {
                            TouchPad2WayVerticalCommandGroup upDownArrowCommandGroup = touchPadCommandGroup as TouchPad2WayVerticalCommandGroup;
                            if (targetDirection == CommonComponent.TouchPadDirection.UP)
                                unregisterResult = UnregisterCommand(ref upDownArrowCommandGroup.touchPad2WayUpButtonCommand, targetCommand);
                            else if (targetDirection == CommonComponent.TouchPadDirection.DOWN)
                                unregisterResult = UnregisterCommand(ref upDownArrowCommandGroup.touchPad2WayDownButtonCommand, targetCommand);
                            // A two-way group is kept while either direction still holds a
                            // command. Removing the last UP command leaves the group in place if
                            // DOWN still has one.
                            if (null != upDownArrowCommandGroup.touchPad2WayUpButtonCommand || null != upDownArrowCommandGroup.touchPad2WayDownButtonCommand)
                                break;

                            commandGroupRemovedFlag = true;
                            if (handledHand == Hand.LEFT)
                            {
                                if (null == parentTouchPadCommandGroup)
                                    touchPadCommandGroup = upDownArrowCommandGroup.LeftHandPreviousCommandGroup;
                                else
                                    parentTouchPadCommandGroup.LeftHandPreviousCommandGroup = upDownArrowCommandGroup.LeftHandPreviousCommandGroup;
                            }
                            else if (handledHand == Hand.RIGHT)
                            {
                                if (null == parentTouchPadCommandGroup)
                                    touchPadCommandGroup = upDownArrowCommandGroup.RightHandPreviousCommandGroup;
                                else
                                    parentTouchPadCommandGroup.RightHandPreviousCommandGroup = upDownArrowCommandGroup.RightHandPreviousCommandGroup;
                            }
                            break;
                        }
                    case TouchPadDivision.LeftRight:
                        {
                            TouchPad2WayHorizontalCommandGroup leftRightArrowCommandGroup = touchPadCommandGroup as TouchPad2WayHorizontalCommandGroup;
                            if (targetDirection == CommonComponent.TouchPadDirection.LEFT)
                                unregisterResult = UnregisterCommand(ref leftRightArrowCommandGroup.touchPad2WayLeftButtonCommand, targetCommand);
                            else if (targetDirection == CommonComponent.TouchPadDirection.RIGHT)
                                unregisterResult = UnregisterCommand(ref leftRightArrowCommandGroup.touchPad2WayRightButtonCommand, targetCommand);
                            if (null != leftRightArrowCommandGroup.touchPad2WayLeftButtonCommand || null != leftRightArrowCommandGroup.touchPad2WayRightButtonCommand)
                                break;

                            commandGroupRemovedFlag = true;
                            if (handledHand == Hand.LEFT)
                            {
                                if (null == parentTouchPadCommandGroup)
                                    touchPadCommandGroup = leftRightArrowCommandGroup.LeftHandPreviousCommandGroup;
                                else
                                    parentTouchPadCommandGroup.LeftHandPreviousCommandGroup = leftRightArrowCommandGroup.LeftHandPreviousCommandGroup;
                            }
                            else if (handledHand == Hand.RIGHT)
                            {
                                if (null == parentTouchPadCommandGroup)
                                    touchPadCommandGroup = leftRightArrowCommandGroup.RightHandPreviousCommandGroup;
                                else
                                    parentTouchPadCommandGroup.RightHandPreviousCommandGroup = leftRightArrowCommandGroup.RightHandPreviousCommandGroup;
                            }
                            break;
                        }
                    case TouchPadDivision.UpDownLeftRight:
                        {
                            TouchPad4WayCommandGroup quadrant4WayCommandGroup = touchPadCommandGroup as TouchPad4WayCommandGroup;
                            if (targetDirection == CommonComponent.TouchPadDirection.UP)
                                unregisterResult = UnregisterCommand(ref quadrant4WayCommandGroup.touchPad4WayUpButtonCommand, targetCommand);
                            else if (targetDirection == CommonComponent.TouchPadDirection.DOWN)
                                unregisterResult = UnregisterCommand(ref quadrant4WayCommandGroup.touchPad4WayDownButtonCommand, targetCommand);
                            else if (targetDirection == CommonComponent.TouchPadDirection.LEFT)
                                unregisterResult = UnregisterCommand(ref quadrant4WayCommandGroup.touchPad4WayLeftButtonCommand, targetCommand);
                            else if (targetDirection == CommonComponent.TouchPadDirection.RIGHT)
                                unregisterResult = UnregisterCommand(ref quadrant4WayCommandGroup.touchPad4WayRightButtonCommand, targetCommand);

                            // A four-way group is removed only when all four direction stacks are
                            // empty.
                            if (null != quadrant4WayCommandGroup.touchPad4WayUpButtonCommand || null != quadrant4WayCommandGroup.touchPad4WayDownButtonCommand || null != quadrant4WayCommandGroup.touchPad4WayLeftButtonCommand || null != quadrant4WayCommandGroup.touchPad4WayRightButtonCommand)
                                break;

                            commandGroupRemovedFlag = true;
                            if (handledHand == Hand.LEFT)
                            {
                                if (null == parentTouchPadCommandGroup)
                                    touchPadCommandGroup = quadrant4WayCommandGroup.LeftHandPreviousCommandGroup;
                                else
                                    parentTouchPadCommandGroup.LeftHandPreviousCommandGroup = quadrant4WayCommandGroup.LeftHandPreviousCommandGroup;
                            }
                            else if (handledHand == Hand.RIGHT)
                            {
                                if (null == parentTouchPadCommandGroup)
                                    touchPadCommandGroup = quadrant4WayCommandGroup.RightHandPreviousCommandGroup;
                                else
                                    parentTouchPadCommandGroup.RightHandPreviousCommandGroup = quadrant4WayCommandGroup.RightHandPreviousCommandGroup;
                            }
                            break;
                        }
                }


            }

            // The search goes deeper only when this level could not take the command, either
            // because the division differs or because UnregisterCommand reported not found.
            // UnregisterCommand logs an error at each matching-division level where the target is
            // absent, before the search moves on.
            if ((null != touchPadCommandGroup) && (false == compatibleTouchPadDivisionFlag || false == unregisterResult))
            {
                if (handledHand == Hand.LEFT)
                {
                    // If the top-level group was just unlinked, the variable already holds the
                    // next older group, so recursion continues there as a new top with no parent.
                    // Otherwise it continues into the examined group's previous group, with the
                    // examined group as parent. Example: pressed stack Single{S} over
                    // four-way{UP=U}. Unregistering U mismatches at Single and recurses into the
                    // four-way group with Single as parent. It pops U, finds the group empty, and
                    // sets Single's previous group to whatever lay beneath the four-way group.
                    TouchPadCommandGroup targetParentTouchPadCommandGroup = commandGroupRemovedFlag && null == parentTouchPadCommandGroup ? null : touchPadCommandGroup;
                    TouchPadCommandGroup targetTouchPadCommandGroup = commandGroupRemovedFlag && null == parentTouchPadCommandGroup ? touchPadCommandGroup : touchPadCommandGroup.LeftHandPreviousCommandGroup;
                    if (null != targetTouchPadCommandGroup)
                        UnregisterTouchPadCommand(ref targetTouchPadCommandGroup, targetTouchPadDivision, targetDirection, targetCommand, targetParentTouchPadCommandGroup);
                }
                else if (handledHand == Hand.RIGHT)
                {
                    TouchPadCommandGroup targetParentTouchPadCommandGroup = commandGroupRemovedFlag && null == parentTouchPadCommandGroup ? null : touchPadCommandGroup;
                    TouchPadCommandGroup targetTouchPadCommandGroup = commandGroupRemovedFlag && null == parentTouchPadCommandGroup ? touchPadCommandGroup : touchPadCommandGroup.RightHandPreviousCommandGroup;
                    if (null != targetTouchPadCommandGroup)
                        UnregisterTouchPadCommand(ref targetTouchPadCommandGroup, targetTouchPadDivision, targetDirection, targetCommand, targetParentTouchPadCommandGroup);
                }
            }

            // Rebuilds whatever group the variable now holds. After an unlink at the top level,
            // that is the restored older group.
            if (null != touchPadCommandGroup)
                touchPadCommandGroup.RebuildCommandList();
        }

        /// <summary>
        /// Undoes one DisableAppMenuButton. The counter is decremented even below zero, and only an
        /// error is logged. Example: two Enables with no Disable leave -2; one Disable afterwards
        /// leaves -1, so the button still runs.
        /// </summary>
        public void EnableAppMenuButton()
        {
            appMenuButtonDisableCount -= 1;
            UnityEngine.Debug.Log("["+handledHand.ToString()+"ControllerHotKeyHandler::EnableAppMenuButton] appMenuButtonDisableCount: " + appMenuButtonDisableCount);

            if (appMenuButtonDisableCount < 0)
            {
                UnityEngine.Debug.LogError("["+handledHand.ToString()+"ControllerHotKeyHandler::EnableAppMenuButton] appMenuButtonDisableCount number is incorrect: " + appMenuButtonDisableCount);
            }
        }

        /// <summary>
        /// Each call should be paired with one EnableAppMenuButton. While the count is above zero,
        /// Update skips the app menu command but keeps its stack intact.
        /// </summary>
        public void DisableAppMenuButton()
        {
            appMenuButtonDisableCount += 1;
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::DisableAppMenuButton] appMenuButtonDisableCount: " + appMenuButtonDisableCount);
        }

        /// <summary>
        /// Enable touchpad function.
        /// </summary>
        public void EnableTouchPad()
        {
            // Same counting rule as EnableAppMenuButton, applied to both touch pad groups at once.
            touchPadDisableCount -= 1;
            UnityEngine.Debug.Log("["+handledHand.ToString()+"ControllerHotKeyHandler::EnableTouchPad] touchPadDisableCount: " + touchPadDisableCount);

            if (touchPadDisableCount < 0)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::EnableTouchPad] touchPadDisableCount number is incorrect: " + touchPadDisableCount);
            }
        }

        /// <summary>
        /// Disable touchpad function.
        /// </summary>
        public void DisableTouchPad()
        {
            touchPadDisableCount += 1;
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::DisableTouchPad] touchPadDisableCount: " + touchPadDisableCount);
        }

        /// <summary>
        /// Pushes onto the app menu stack. The command's type name is logged first, so a null
        /// command throws at the log line before it reaches the stack; this holds for every public
        /// Register and Unregister method here.
        /// </summary>
        public void RegisterAppMenuButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterAppMenuButtonCommand] " + command.GetType().ToString());

            RegisterNewCommand(ref appMenuButtonCommand, command);
        }

        /// <summary>
        /// Removes the given command wherever it sits in the app menu stack, not only at the top.
        /// The bool result of UnregisterCommand is discarded.
        /// </summary>
        public void UnregisterAppMenuButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterAppMenuButtonCommand] " + command.GetType().ToString());

            UnregisterCommand(ref appMenuButtonCommand, command);
        }

        public void RegisterAButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterAButtonCommand] " + command.GetType().ToString());
            RegisterNewCommand(ref aButtonCommand, command);
        }

        public void UnregisterAButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterAButtonCommand] " + command.GetType().ToString());

            UnregisterCommand(ref aButtonCommand, command);
        }

        /// <summary>
        /// Routes by controller type: joystick-type controllers get the command in the touched
        /// group, and others in the pressed group. The matching unregister method routes the same
        /// way, so if IsJoystickTypeController answers differently between the two calls, the
        /// search runs in the other group.
        /// </summary>
        public void RegisterTouchPadWholeButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadWholeButtonCommand] " + command.GetType().ToString());

            if(ControllerInfoUtils.IsJoystickTypeController())
            {
                RegisterTouchPadWholeButtonTouchCommand(command);
            }
            else
            {
                RegisterTouchPadWholeButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Explicit click form that skips the controller-type check. If the pressed stack's top
        /// group has a different layout, a new Single group is pushed over it.
        /// </summary>
        public void RegisterTouchPadWholeButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadWholeButtonPressCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadPressedCommandGroup, command, TouchPadDivision.Single, CommonComponent.TouchPadDirection.NONE);
        }

        public void RegisterTouchPadWholeButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadWholeButtonTouchCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadTouchedCommandGroup, command, TouchPadDivision.Single, CommonComponent.TouchPadDirection.NONE);
        }

        public void UnregisterTouchPadWholeButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPadWholeButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                UnregisterTouchPadWholeButtonTouchCommand(command);
            }
            else
            {
                UnregisterTouchPadWholeButtonPressCommand(command);
            }
        }

        /// <summary>
        /// The null check keeps an empty pressed slot out of the recursive helper and names this
        /// method in the error message.
        /// </summary>
        public void UnregisterTouchPadWholeButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPadWholeButtonPressCommand] " + command.GetType().ToString());

            if (null == touchPadPressedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPadWholeButtonPressCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }
            // The direction argument is not read for Single groups; UP only fills the parameter.
            UnregisterTouchPadCommand(ref touchPadPressedCommandGroup, TouchPadDivision.Single, CommonComponent.TouchPadDirection.UP, command);
        }

        public void UnregisterTouchPadWholeButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPadWholeButtonTouchCommand] " + command.GetType().ToString());

            if (null == touchPadTouchedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPadWholeButtonTouchCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadTouchedCommandGroup, TouchPadDivision.Single, CommonComponent.TouchPadDirection.UP, command);
        }

        public void RegisterTriggerButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTriggerButtonCommand] " + command.GetType().ToString());
            RegisterNewCommand(ref triggerButtonPressedCommand, command);
        }

        public void UnregisterTriggerButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTriggerButtonCommand] " + command.GetType().ToString());

            UnregisterCommand(ref triggerButtonPressedCommand, command);
        }

        public void RegisterTriggerButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTriggerButtonTouchCommand] " + command.GetType().ToString());
            RegisterNewCommand(ref triggerButtonTouchedCommand, command);
        }

        public void UnregisterTriggerButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTriggerButtonTouchCommand] " + command.GetType().ToString());

            UnregisterCommand(ref triggerButtonTouchedCommand, command);
        }

        public void RegisterGripButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterGripButtonCommand] " + command.GetType().ToString());
            RegisterNewCommand(ref gripButtonCommand, command);
        }

        public void UnregisterGripButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterGripButtonCommand] " + command.GetType().ToString());

            UnregisterCommand(ref gripButtonCommand, command);
        }

        public void RegisterTouchPadButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPadButtonTouchCommand] " + command.GetType().ToString());
            RegisterNewCommand(ref touchPadButtonTouchedCommand, command);
        }

        public void UnregisterTouchPadButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPadButtonTouchCommand] " + command.GetType().ToString());

            UnregisterCommand(ref touchPadButtonTouchedCommand, command);
        }

        /// <summary>
        /// Same controller-type routing as the whole-pad form, but into an up/down layout.
        /// </summary>
        public void RegisterTouchPad2WayUpButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayUpButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                RegisterTouchPad2WayUpButtonTouchCommand(command);
            }
            else
            {
                RegisterTouchPad2WayUpButtonPressCommand(command);
            }
        }
        /// <summary>
        /// Adds to the UP stack of the pressed up/down group. If the top pressed group has another
        /// layout, a new up/down group is pushed first.
        /// </summary>
        public void RegisterTouchPad2WayUpButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayUpButtonPressCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadPressedCommandGroup, command, TouchPadDivision.UpDown, CommonComponent.TouchPadDirection.UP);
        }

        public void RegisterTouchPad2WayUpButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayUpButtonTouchCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadTouchedCommandGroup, command, TouchPadDivision.UpDown, CommonComponent.TouchPadDirection.UP);
        }

        public void UnregisterTouchPad2WayUpButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayUpButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                UnregisterTouchPad2WayUpButtonTouchCommand(command);
            }
            else
            {
                UnregisterTouchPad2WayUpButtonPressCommand(command);
            }
        }

        /// <summary>
        /// Checks the slot before the recursive helper runs, since the helper would only log a
        /// generic logic error for a null group.
        /// </summary>
        public void UnregisterTouchPad2WayUpButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayUpButtonPressCommand] " + command.GetType().ToString());

            if (null == touchPadPressedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayUpButtonPressCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }
            UnregisterTouchPadCommand(ref touchPadPressedCommandGroup, TouchPadDivision.UpDown, CommonComponent.TouchPadDirection.UP, command);
        }

        public void UnregisterTouchPad2WayUpButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayUpButtonTouchCommand] " + command.GetType().ToString());

            if (null == touchPadTouchedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayUpButtonTouchCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadTouchedCommandGroup, TouchPadDivision.UpDown, CommonComponent.TouchPadDirection.UP, command);
        }

        public void RegisterTouchPad2WayDownButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayDownButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                RegisterTouchPad2WayDownButtonTouchCommand(command);
            }
            else
            {
                RegisterTouchPad2WayDownButtonPressCommand(command);
            }
        }

        public void RegisterTouchPad2WayDownButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayDownButtonPressCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadPressedCommandGroup, command, TouchPadDivision.UpDown, CommonComponent.TouchPadDirection.DOWN);
        }

        public void RegisterTouchPad2WayDownButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayDownButtonTouchCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadTouchedCommandGroup, command, TouchPadDivision.UpDown, CommonComponent.TouchPadDirection.DOWN);
        }

        public void UnregisterTouchPad2WayDownButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayDownButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                UnregisterTouchPad2WayDownButtonTouchCommand(command);
            }
            else
            {
                UnregisterTouchPad2WayDownButtonPressCommand(command);
            }
        }

        public void UnregisterTouchPad2WayDownButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayDownButtonPressCommand] " + command.GetType().ToString());

            if (null == touchPadPressedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayDownButtonPressCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }
            UnregisterTouchPadCommand(ref touchPadPressedCommandGroup, TouchPadDivision.UpDown, CommonComponent.TouchPadDirection.DOWN, command);
        }

        public void UnregisterTouchPad2WayDownButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayDownButtonTouchCommand] " + command.GetType().ToString());

            if (null == touchPadTouchedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayDownButtonTouchCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadTouchedCommandGroup, TouchPadDivision.UpDown, CommonComponent.TouchPadDirection.DOWN, command);
        }

        /// <summary>
        /// The left/right pair uses its own group type. Registering it while the top group is
        /// up/down pushes a new left/right group over the up/down one, which stops running until
        /// the new group empties.
        /// </summary>
        public void RegisterTouchPad2WayLeftButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayLeftButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                RegisterTouchPad2WayLeftButtonTouchCommand(command);
            }
            else
            {
                RegisterTouchPad2WayLeftButtonPressCommand(command);
            }
        }

        public void RegisterTouchPad2WayLeftButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayLeftButtonPressCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadPressedCommandGroup, command, TouchPadDivision.LeftRight, CommonComponent.TouchPadDirection.LEFT);
        }

        public void RegisterTouchPad2WayLeftButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayLeftButtonTouchCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadTouchedCommandGroup, command, TouchPadDivision.LeftRight, CommonComponent.TouchPadDirection.LEFT);
        }

        public void UnregisterTouchPad2WayLeftButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayLeftButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                UnregisterTouchPad2WayLeftButtonTouchCommand(command);
            }
            else
            {
                UnregisterTouchPad2WayLeftButtonPressCommand(command);
            }
        }

        public void UnregisterTouchPad2WayLeftButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayLeftButtonPressCommand] " + command.GetType().ToString());

            if (null == touchPadPressedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayLeftButtonPressCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }
            UnregisterTouchPadCommand(ref touchPadPressedCommandGroup, TouchPadDivision.LeftRight, CommonComponent.TouchPadDirection.LEFT, command);
        }

        public void UnregisterTouchPad2WayLeftButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayLeftButtonTouchCommand] " + command.GetType().ToString());

            if (null == touchPadTouchedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayLeftButtonTouchCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadTouchedCommandGroup, TouchPadDivision.LeftRight, CommonComponent.TouchPadDirection.LEFT, command);
        }

        public void RegisterTouchPad2WayRightButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayRightButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                RegisterTouchPad2WayRightButtonTouchCommand(command);
            }
            else
            {
                RegisterTouchPad2WayRightButtonPressCommand(command);
            }
        }

        public void RegisterTouchPad2WayRightButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayRightButtonPressCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadPressedCommandGroup, command, TouchPadDivision.LeftRight, CommonComponent.TouchPadDirection.RIGHT);
        }

        public void RegisterTouchPad2WayRightButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad2WayRightButtonTouchCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadTouchedCommandGroup, command, TouchPadDivision.LeftRight, CommonComponent.TouchPadDirection.RIGHT);
        }

        public void UnregisterTouchPad2WayRightButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayRightButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                UnregisterTouchPad2WayRightButtonTouchCommand(command);
            }
            else
            {
                UnregisterTouchPad2WayRightButtonPressCommand(command);
            }
        }

        public void UnregisterTouchPad2WayRightButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayRightButtonPressCommand] " + command.GetType().ToString());

            if (null == touchPadPressedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayRightButtonPressCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadPressedCommandGroup, TouchPadDivision.LeftRight, CommonComponent.TouchPadDirection.RIGHT, command);
        }

        public void UnregisterTouchPad2WayRightButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayRightButtonTouchCommand] " + command.GetType().ToString());

            if (null == touchPadTouchedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad2WayRightButtonTouchCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadTouchedCommandGroup, TouchPadDivision.LeftRight, CommonComponent.TouchPadDirection.RIGHT, command);
        }

        /// <summary>
        /// Four-way layouts split the pad into four regions by the dominant axis.
        /// GetTouchPadTouch4WayDirection shows how a reading maps to a region.
        /// </summary>
        public void RegisterTouchPad4WayUpButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayUpButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                RegisterTouchPad4WayUpButtonTouchCommand(command);
            }
            else
            {
                RegisterTouchPad4WayUpButtonPressCommand(command);
            }
        }

        public void RegisterTouchPad4WayUpButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayUpButtonPressCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadPressedCommandGroup, command, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.UP);
        }

        public void RegisterTouchPad4WayUpButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayUpButtonTouchCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadTouchedCommandGroup, command, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.UP);
        }

        public void UnregisterTouchPad4WayUpButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayUpButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                UnregisterTouchPad4WayUpButtonTouchCommand(command);
            }
            else
            {
                UnregisterTouchPad4WayUpButtonPressCommand(command);
            }
        }

        public void UnregisterTouchPad4WayUpButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayUpButtonPressCommand] " + command.GetType().ToString());

            if (null == touchPadPressedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayUpButtonPressCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadPressedCommandGroup, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.UP, command);
        }

        public void UnregisterTouchPad4WayUpButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayUpButtonTouchCommand] " + command.GetType().ToString());

            if (null == touchPadTouchedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayUpButtonTouchCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadTouchedCommandGroup, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.UP, command);
        }

        public void RegisterTouchPad4WayDownButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayDownButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                RegisterTouchPad4WayDownButtonTouchCommand(command);
            }
            else
            {
                RegisterTouchPad4WayDownButtonPressCommand(command);
            }
        }

        public void RegisterTouchPad4WayDownButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayDownButtonPressCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadPressedCommandGroup, command, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.DOWN);
        }

        public void RegisterTouchPad4WayDownButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayDownButtonTouchCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadTouchedCommandGroup, command, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.DOWN);
        }

        public void UnregisterTouchPad4WayDownButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayDownButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                UnregisterTouchPad4WayDownButtonTouchCommand(command);
            }
            else
            {
                UnregisterTouchPad4WayDownButtonPressCommand(command);
            }
        }

        public void UnregisterTouchPad4WayDownButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayDownButtonPressCommand] " + command.GetType().ToString());

            if (null == touchPadPressedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayDownButtonPressCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadPressedCommandGroup, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.DOWN, command);
        }

        public void UnregisterTouchPad4WayDownButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayDownButtonTouchCommand] " + command.GetType().ToString());

            if (null == touchPadTouchedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayDownButtonTouchCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadTouchedCommandGroup, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.DOWN, command);
        }

        public void RegisterTouchPad4WayLeftButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayLeftButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                RegisterTouchPad4WayLeftButtonTouchCommand(command);
            }
            else
            {
                RegisterTouchPad4WayLeftButtonPressCommand(command);
            }
        }

        public void RegisterTouchPad4WayLeftButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayLeftButtonPressCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadPressedCommandGroup, command, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.LEFT);
        }

        public void RegisterTouchPad4WayLeftButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayLeftButtonTouchCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadTouchedCommandGroup, command, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.LEFT);
        }

        public void UnregisterTouchPad4WayLeftButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayLeftButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                UnregisterTouchPad4WayLeftButtonTouchCommand(command);
            }
            else
            {
                UnregisterTouchPad4WayLeftButtonPressCommand(command);
            }
        }

        public void UnregisterTouchPad4WayLeftButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayLeftButtonPressCommand] " + command.GetType().ToString());

            if (null == touchPadPressedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayLeftButtonPressCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadPressedCommandGroup, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.LEFT, command);
        }

        public void UnregisterTouchPad4WayLeftButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayLeftButtonTouchCommand] " + command.GetType().ToString());

            if (null == touchPadTouchedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayLeftButtonTouchCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadTouchedCommandGroup, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.LEFT, command);
        }

        public void RegisterTouchPad4WayRightButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayRightButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                RegisterTouchPad4WayRightButtonTouchCommand(command);
            }
            else
            {
                RegisterTouchPad4WayRightButtonPressCommand(command);
            }
        }

        public void RegisterTouchPad4WayRightButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayRightButtonPressCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadPressedCommandGroup, command, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.RIGHT);
        }

        public void RegisterTouchPad4WayRightButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterTouchPad4WayRightButtonTouchCommand] " + command.GetType().ToString());

            RegisterTouchPadCommand(ref touchPadTouchedCommandGroup, command, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.RIGHT);
        }

        public void UnregisterTouchPad4WayRightButtonCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayRightButtonCommand] " + command.GetType().ToString());

            if (ControllerInfoUtils.IsJoystickTypeController())
            {
                UnregisterTouchPad4WayRightButtonTouchCommand(command);
            }
            else
            {
                UnregisterTouchPad4WayRightButtonPressCommand(command);
            }
        }

        public void UnregisterTouchPad4WayRightButtonPressCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayRightButtonPressCommand] " + command.GetType().ToString());

            if (null == touchPadPressedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayRightButtonPressCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadPressedCommandGroup, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.RIGHT, command);
        }

        public void UnregisterTouchPad4WayRightButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayRightButtonTouchCommand] " + command.GetType().ToString());

            if (null == touchPadTouchedCommandGroup)
            {
                UnityEngine.Debug.LogError("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterTouchPad4WayRightButtonTouchCommand] Can not unregister " + command.GetType().ToString() + ". There is no command group to unregister. Fix it now!");
                return;
            }

            UnregisterTouchPadCommand(ref touchPadTouchedCommandGroup, TouchPadDivision.UpDownLeftRight, CommonComponent.TouchPadDirection.RIGHT, command);
        }

        /// <summary>
        /// A pinch command that is a GestureCommand also gets an orientation check and keeps its
        /// own match history during execution; any other command is history-tracked through the
        /// previous-pinch fields.
        /// </summary>
        public void RegisterHandPinchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterHandPinchCommand] " + command.GetType().ToString());
            RegisterNewCommand(ref handPinchCommand, command);
        }

        public void UnregisterHandPinchCommand(VRMeeting.Commands.Command command)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterHandPinchCommand] " + command.GetType().ToString());

            UnregisterCommand(ref handPinchCommand, command);
        }

        /// <summary>
        /// Dispatches to one of the nine gesture stacks. A gesture type without a case is logged
        /// and dropped without an error.
        /// </summary>
        public void RegisterHandGestureCommand(VRMeeting.Commands.Command command, GestureType gestureType)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::RegisterHandGestureCommand] " + command.GetType().ToString() + " gestureType:" + gestureType.ToString());
            switch (gestureType)
            {
                case GestureType.Point: RegisterNewCommand(ref handGesturePointCommand, command); break;
                case GestureType.Fist: RegisterNewCommand(ref handGestureFistCommand, command); break;
                case GestureType.OK: RegisterNewCommand(ref handGestureOKCommand, command); break;
                case GestureType.Like: RegisterNewCommand(ref handGestureLikeCommand, command); break;
                case GestureType.Five: RegisterNewCommand(ref handGestureFiveCommand, command); break;
                case GestureType.Victory: RegisterNewCommand(ref handGestureVictoryCommand, command); break;
                case GestureType.Gun: RegisterNewCommand(ref handGestureGunCommand, command); break;
                case GestureType.PinchGun: RegisterNewCommand(ref handGesturePinchGunCommand, command); break;
                case GestureType.Palm_Pinch: RegisterNewCommand(ref handGesturePalmPinchCommand, command); break;
            }
        }

        public void UnregisterHandGestureCommand(VRMeeting.Commands.Command command, GestureType gestureType)
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::UnregisterHandGestureCommand] " + command.GetType().ToString() + " gestureType:" + gestureType.ToString());
            switch (gestureType)
            {
                case GestureType.Point: UnregisterCommand(ref handGesturePointCommand, command); break;
                case GestureType.Fist: UnregisterCommand(ref handGestureFistCommand, command); break;
                case GestureType.OK: UnregisterCommand(ref handGestureOKCommand, command); break;
                case GestureType.Like: UnregisterCommand(ref handGestureLikeCommand, command); break;
                case GestureType.Five: UnregisterCommand(ref handGestureFiveCommand, command); break;
                case GestureType.Victory: UnregisterCommand(ref handGestureVictoryCommand, command); break;
                case GestureType.Gun: UnregisterCommand(ref handGestureGunCommand, command); break;
                case GestureType.PinchGun: UnregisterCommand(ref handGesturePinchGunCommand, command); break;
                case GestureType.Palm_Pinch: UnregisterCommand(ref handGesturePalmPinchCommand, command); break;
            }
        }

        /// <summary>
        /// Drops every stack at once by nulling the slots. No command or group is Reset, the
        /// disable counters keep their values, and the direction latches and previous readings stay
        /// as they are.
        /// </summary>
        public void CleanAllButtonsCommand()
        {
            UnityEngine.Debug.Log("[" + handledHand.ToString() + "ControllerHotKeyHandler::CleanAllButtonsCommand]");
            appMenuButtonCommand = null;
            aButtonCommand = null;
            triggerButtonPressedCommand = null;
            triggerButtonTouchedCommand = null;
            touchPadButtonTouchedCommand = null;

            gripButtonCommand = null;
            // Nulling a group slot also discards every older layout linked beneath it.
            touchPadPressedCommandGroup = null;
            touchPadTouchedCommandGroup = null;

            handPinchCommand = null;
            handGesturePointCommand = null;
            handGestureFistCommand = null;
            handGestureOKCommand = null;
            handGestureLikeCommand = null;
            handGestureFiveCommand = null;
            handGestureVictoryCommand = null;
            handGestureGunCommand = null;
            handGesturePinchGunCommand = null;
            handGesturePalmPinchCommand = null;
        }

        #region private functions

        /// <summary>
        /// Runs a button command for the handled hand from the input layer's press edges. The
        /// command's trigger hand filters further: Either runs in whichever hand this instance
        /// serves, LeftOnly only in a left-hand instance, and RightOnly only in a right-hand one.
        /// Handlers run in down, held, up order.
        /// </summary>
        private void ExecuteCommand(VRMeeting.Commands.Command command, ButtonId buttonId)
        {
            if (null == command)
                return;

            // Queries for the hand this instance does not serve are replaced by false, so the
            // input layer is asked about one hand only.
            bool leftHandPressDown = handledHand == Hand.LEFT ? VRSystem.instance.Input.GetPressDown(buttonId, Hand.LEFT) : false;
            bool leftHandPress = handledHand == Hand.LEFT ? VRSystem.instance.Input.GetPress(buttonId, Hand.LEFT) : false;
            bool leftHandPressUp = handledHand == Hand.LEFT ? VRSystem.instance.Input.GetPressUp(buttonId, Hand.LEFT) : false;

            bool rightHandPressDown = handledHand == Hand.RIGHT ? VRSystem.instance.Input.GetPressDown(buttonId, Hand.RIGHT) : false;
            bool rightHandPress = handledHand == Hand.RIGHT ? VRSystem.instance.Input.GetPress(buttonId, Hand.RIGHT) : false;
            bool rightHandPressUp = handledHand == Hand.RIGHT ? VRSystem.instance.Input.GetPressUp(buttonId, Hand.RIGHT) : false;

            // A trigger-hand value outside these three cases runs nothing.
            switch (command.CurrentTriggerHand)
            {
                // Under Either, the handled hand decides which readings are used and which Hand
                // argument the command receives.
                case VRMeeting.Commands.Command.TriggerHand.Either:
                    if (handledHand == Hand.LEFT )
                    {
                        if (leftHandPressDown) command.ExecuteCommandPressDown(Hand.LEFT);
                        if (leftHandPress) command.ExecuteCommandPress(Hand.LEFT);
                        if (leftHandPressUp) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    else if (handledHand == Hand.RIGHT )
                    {
                        if (rightHandPressDown) command.ExecuteCommandPressDown(Hand.RIGHT);
                        if (rightHandPress) command.ExecuteCommandPress(Hand.RIGHT);
                        if (rightHandPressUp) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.LeftOnly:
                    if ( handledHand == Hand.LEFT )
                    {
                        if (leftHandPressDown) command.ExecuteCommandPressDown(Hand.LEFT);
                        if (leftHandPress) command.ExecuteCommandPress(Hand.LEFT);
                        if (leftHandPressUp) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.RightOnly:
                    if ( handledHand == Hand.RIGHT )
                    {
                        if (rightHandPressDown) command.ExecuteCommandPressDown(Hand.RIGHT);
                        if (rightHandPress) command.ExecuteCommandPress(Hand.RIGHT);
                        if (rightHandPressUp) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as ExecuteCommand but driven by touch edges. Touch edges are delivered
        /// through the command's press handlers, so the command receives the same calls for a touch
        /// as for a press.
        /// </summary>
        private void ExecuteTouchCommand(VRMeeting.Commands.Command command, ButtonId buttonId)
        {
            if (null == command) return;

            bool leftHandTouchDown = handledHand == Hand.LEFT ? VRSystem.instance.Input.GetTouchDown(buttonId, Hand.LEFT) : false;
            bool leftHandTouch = handledHand == Hand.LEFT ? VRSystem.instance.Input.GetTouch(buttonId, Hand.LEFT) : false;
            bool leftHandTouchUp = handledHand == Hand.LEFT ? VRSystem.instance.Input.GetTouchUp(buttonId, Hand.LEFT) : false;

            bool rightHandTouchDown = handledHand == Hand.RIGHT ? VRSystem.instance.Input.GetTouchDown(buttonId, Hand.RIGHT) : false;
            bool rightHandTouch = handledHand == Hand.RIGHT ? VRSystem.instance.Input.GetTouch(buttonId, Hand.RIGHT) : false;
            bool rightHandTouchUp = handledHand == Hand.RIGHT ? VRSystem.instance.Input.GetTouchUp(buttonId, Hand.RIGHT) : false;

            switch (command.CurrentTriggerHand)
            {
                case VRMeeting.Commands.Command.TriggerHand.Either:
                    if ( handledHand == Hand.LEFT )
                    {
                        if (leftHandTouchDown) command.ExecuteCommandPressDown(Hand.LEFT);
                        if (leftHandTouch) command.ExecuteCommandPress(Hand.LEFT);
                        if (leftHandTouchUp) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    else if ( handledHand == Hand.RIGHT )
                    {
                        if (rightHandTouchDown) command.ExecuteCommandPressDown(Hand.RIGHT);
                        if (rightHandTouch) command.ExecuteCommandPress(Hand.RIGHT);
                        if (rightHandTouchUp) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.LeftOnly:
                    if ( handledHand == Hand.LEFT )
                    {
                        if (leftHandTouchDown) command.ExecuteCommandPressDown(Hand.LEFT);
                        if (leftHandTouch) command.ExecuteCommandPress(Hand.LEFT);
                        if (leftHandTouchUp) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.RightOnly:
                    if ( handledHand == Hand.RIGHT )
                    {
                        if (rightHandTouchDown) command.ExecuteCommandPressDown(Hand.RIGHT);
                        if (rightHandTouch) command.ExecuteCommandPress(Hand.RIGHT);
                        if (rightHandTouchUp) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
            }
        }

        /// <summary>
        /// Whole-pad touch dispatch. Its edges come from this frame's and the previous frame's
        /// axis-derived whole-button direction, not from the input layer's touch query.
        /// </summary>
        private void ExecuteTouchPadWholeButtonTouchCommand(VRMeeting.Commands.Command command)
        {
            if (null == command)
                return;

            bool leftHandTouchDown = handledHand == Hand.LEFT ? GetTouchPadWholeButtonTouchDown(Hand.LEFT) : false;
            bool leftHandTouch = handledHand == Hand.LEFT ? GetTouchPadWholeButtonTouch(Hand.LEFT) : false;
            bool leftHandTouchUp = handledHand == Hand.LEFT ? GetTouchPadWholeButtonTouchUp(Hand.LEFT) : false;
            bool rightHandTouchDown = handledHand == Hand.RIGHT ? GetTouchPadWholeButtonTouchDown(Hand.RIGHT) : false;
            bool rightHandTouch = handledHand == Hand.RIGHT ? GetTouchPadWholeButtonTouch(Hand.RIGHT) : false;
            bool rightHandTouchUp = handledHand == Hand.RIGHT ? GetTouchPadWholeButtonTouchUp(Hand.RIGHT) : false;

            switch (command.CurrentTriggerHand)
            {
                case VRMeeting.Commands.Command.TriggerHand.Either:
                    if ( handledHand == Hand.LEFT )
                    {
                        if (leftHandTouchDown) command.ExecuteCommandPressDown(Hand.LEFT);
                        if (leftHandTouch) command.ExecuteCommandPress(Hand.LEFT);
                        if (leftHandTouchUp) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    else if ( handledHand == Hand.RIGHT )
                    {
                        if (rightHandTouchDown) command.ExecuteCommandPressDown(Hand.RIGHT);
                        if (rightHandTouch) command.ExecuteCommandPress(Hand.RIGHT);
                        if (rightHandTouchUp) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.LeftOnly:
                    if ( handledHand == Hand.LEFT )
                    {
                        if (leftHandTouchDown) command.ExecuteCommandPressDown(Hand.LEFT);
                        if (leftHandTouch) command.ExecuteCommandPress(Hand.LEFT);
                        if (leftHandTouchUp) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.RightOnly:
                    if ( handledHand == Hand.RIGHT )
                    {
                        if (rightHandTouchDown) command.ExecuteCommandPressDown(Hand.RIGHT);
                        if (rightHandTouch) command.ExecuteCommandPress(Hand.RIGHT);
                        if (rightHandTouchUp) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
            }
        }

        /// <summary>
        /// Two-way touch dispatch: the direction selects the horizontal or vertical readings, and
        /// edges compare the previous and current direction on that axis. Example: vertical
        /// previous NONE, current UP gives touch-down to the UP command. If the finger then moves
        /// to the lower half, the UP command gets touch-up and the DOWN command gets touch-down in
        /// the same frame.
        /// </summary>
        private void Execute2WayTouchCommand(VRMeeting.Commands.Command command, CommonComponent.TouchPadDirection direction)
        {
            if (null == command)
                return;

            // LEFT or RIGHT select the horizontal readings; every other direction, NONE included,
            // selects the vertical ones.
            bool isHorizontalArrow = (direction == CommonComponent.TouchPadDirection.LEFT || direction == CommonComponent.TouchPadDirection.RIGHT);

            bool leftHandTouchDown = handledHand == Hand.LEFT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalTouchDown(Hand.LEFT, direction) : GetTouchPad2WayVerticalTouchDown(Hand.LEFT, direction)) : false;
            bool leftHandTouch = handledHand == Hand.LEFT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalTouch(Hand.LEFT, direction) : GetTouchPad2WayVerticalTouch(Hand.LEFT, direction)) : false;
            bool leftHandTouchUp = handledHand == Hand.LEFT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalTouchUp(Hand.LEFT, direction) : GetTouchPad2WayVerticalTouchUp(Hand.LEFT, direction)) : false;

            bool rightHandTouchDown = handledHand == Hand.RIGHT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalTouchDown(Hand.RIGHT, direction) : GetTouchPad2WayVerticalTouchDown(Hand.RIGHT, direction)) : false;
            bool rightHandTouch = handledHand == Hand.RIGHT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalTouch(Hand.RIGHT, direction) : GetTouchPad2WayVerticalTouch(Hand.RIGHT, direction)) : false;
            bool rightHandTouchUp = handledHand == Hand.RIGHT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalTouchUp(Hand.RIGHT, direction) : GetTouchPad2WayVerticalTouchUp(Hand.RIGHT, direction)) : false;

            switch (command.CurrentTriggerHand)
            {
                case VRMeeting.Commands.Command.TriggerHand.Either:
                    if ( handledHand == Hand.LEFT )
                    {
                        if (leftHandTouchDown) command.ExecuteCommandPressDown(Hand.LEFT);
                        if (leftHandTouch) command.ExecuteCommandPress(Hand.LEFT);
                        if (leftHandTouchUp) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    else if ( handledHand == Hand.RIGHT )
                    {
                        if (rightHandTouchDown) command.ExecuteCommandPressDown(Hand.RIGHT);
                        if (rightHandTouch) command.ExecuteCommandPress(Hand.RIGHT);
                        if (rightHandTouchUp) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.LeftOnly:
                    if ( handledHand == Hand.LEFT )
                    {
                        if (leftHandTouchDown) command.ExecuteCommandPressDown(Hand.LEFT);
                        if (leftHandTouch) command.ExecuteCommandPress(Hand.LEFT);
                        if (leftHandTouchUp) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.RightOnly:
                    if ( handledHand == Hand.RIGHT )
                    {
                        if (rightHandTouchDown) command.ExecuteCommandPressDown(Hand.RIGHT);
                        if (rightHandTouch) command.ExecuteCommandPress(Hand.RIGHT);
                        if (rightHandTouchUp) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
            }
        }

        /// <summary>
        /// Two-way click dispatch. The click edges come from the input layer, and the side is the
        /// one latched when the click went down.
        /// </summary>
        private void Execute2WayTouchPadPressCommand(VRMeeting.Commands.Command command, CommonComponent.TouchPadDirection direction)
        {
            if (null == command)
                return;

            bool isHorizontalArrow = (direction == CommonComponent.TouchPadDirection.LEFT || direction == CommonComponent.TouchPadDirection.RIGHT);

            bool leftHandPressDown = handledHand == Hand.LEFT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalPressDown(Hand.LEFT, direction) : GetTouchPad2WayVerticalPressDown(Hand.LEFT, direction)) : false;
            bool leftHandPress = handledHand == Hand.LEFT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalPress(Hand.LEFT, direction) : GetTouchPad2WayVerticalPress(Hand.LEFT, direction)) : false;
            bool leftHandPressUp = handledHand == Hand.LEFT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalPressUp(Hand.LEFT, direction) : GetTouchPad2WayVerticalPressUp(Hand.LEFT, direction)) : false;

            bool rightHandPressDown = handledHand == Hand.RIGHT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalPressDown(Hand.RIGHT, direction) : GetTouchPad2WayVerticalPressDown(Hand.RIGHT, direction)) : false;
            bool rightHandPress = handledHand == Hand.RIGHT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalPress(Hand.RIGHT, direction) : GetTouchPad2WayVerticalPress(Hand.RIGHT, direction)) : false;
            bool rightHandPressUp = handledHand == Hand.RIGHT ? (isHorizontalArrow ? GetTouchPad2WayHorizontalPressUp(Hand.RIGHT, direction) : GetTouchPad2WayVerticalPressUp(Hand.RIGHT, direction)) : false;

            switch (command.CurrentTriggerHand)
            {
                case VRMeeting.Commands.Command.TriggerHand.Either:
                    if ( handledHand == Hand.LEFT )
                    {
                      if( leftHandPressDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                      if( leftHandPress ) command.ExecuteCommandPress(Hand.LEFT);
                      if( leftHandPressUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    else if ( handledHand == Hand.RIGHT )
                    {
                      if( rightHandPressDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                      if( rightHandPress ) command.ExecuteCommandPress(Hand.RIGHT);
                      if( rightHandPressUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.LeftOnly:
                    if ( handledHand == Hand.LEFT )
                    {
                       if( leftHandPressDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                       if( leftHandPress ) command.ExecuteCommandPress(Hand.LEFT);
                       if( leftHandPressUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.RightOnly:
                    if ( handledHand == Hand.RIGHT )
                    {
                       if( rightHandPressDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                       if( rightHandPress ) command.ExecuteCommandPress(Hand.RIGHT);
                       if( rightHandPressUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
            }
        }

        /// <summary>
        /// Four-way touch dispatch. Moving from one region to another is a touch-up for the old
        /// region's command and a touch-down for the new one, with no click needed.
        /// </summary>
        private void Execute4WayTouchCommand(VRMeeting.Commands.Command command, CommonComponent.TouchPadDirection direction)
        {
            if (null == command)
                return;

            bool leftHandTouchDown = handledHand == Hand.LEFT ? GetTouchPad4WayTouchDown(Hand.LEFT, direction) : false;
            bool leftHandTouch = handledHand == Hand.LEFT ? GetTouchPad4WayTouch(Hand.LEFT, direction) : false;
            bool leftHandTouchUp = handledHand == Hand.LEFT ? GetTouchPad4WayTouchUp(Hand.LEFT, direction) : false;

            bool rightHandTouchDown = handledHand == Hand.RIGHT ? GetTouchPad4WayTouchDown(Hand.RIGHT, direction) : false;
            bool rightHandTouch = handledHand == Hand.RIGHT ? GetTouchPad4WayTouch(Hand.RIGHT, direction) : false;
            bool rightHandTouchUp = handledHand == Hand.RIGHT ? GetTouchPad4WayTouchUp(Hand.RIGHT, direction) : false;

            switch (command.CurrentTriggerHand)
            {
                case VRMeeting.Commands.Command.TriggerHand.Either:
                    if ( handledHand == Hand.LEFT )
                    {
                       if( leftHandTouchDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                       if( leftHandTouch ) command.ExecuteCommandPress(Hand.LEFT);
                       if( leftHandTouchUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    else if ( handledHand == Hand.RIGHT )
                    {
                       if( rightHandTouchDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                       if( rightHandTouch ) command.ExecuteCommandPress(Hand.RIGHT);
                       if( rightHandTouchUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    } 
                    break;
                case VRMeeting.Commands.Command.TriggerHand.LeftOnly:
                    if ( handledHand == Hand.LEFT )
                    {
                      if( leftHandTouchDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                      if( leftHandTouch ) command.ExecuteCommandPress(Hand.LEFT);
                      if( leftHandTouchUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.RightOnly:
                    if (handledHand == Hand.RIGHT )
                    {
                     if( rightHandTouchDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                     if( rightHandTouch ) command.ExecuteCommandPress(Hand.RIGHT);
                     if( rightHandTouchUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
            }
        }

        /// <summary>
        /// Four-way click dispatch. The region is latched at press-down, so sliding while holding
        /// does not switch commands. Example: a press at (0.2, 0.8) latches UP; sliding to (0.9,
        /// 0.1) while held keeps delivering held events to the UP command, and releasing gives the
        /// UP command its press-up.
        /// </summary>
        private void Execute4WayTouchPadPressCommand(VRMeeting.Commands.Command command, CommonComponent.TouchPadDirection direction)
        {
            if (null == command)
                return;

            bool leftHandPressDown = handledHand == Hand.LEFT ? GetTouchPad4WayPressDown(Hand.LEFT, direction) : false;
            bool leftHandPress = handledHand == Hand.LEFT ? GetTouchPad4WayPress(Hand.LEFT, direction) : false;
            bool leftHandPressUp = handledHand == Hand.LEFT ? GetTouchPad4WayPressUp(Hand.LEFT, direction) : false;

            bool rightHandPressDown = handledHand == Hand.RIGHT ? GetTouchPad4WayPressDown(Hand.RIGHT, direction) : false;
            bool rightHandPress = handledHand == Hand.RIGHT ? GetTouchPad4WayPress(Hand.RIGHT, direction) : false;
            bool rightHandPressUp = handledHand == Hand.RIGHT ? GetTouchPad4WayPressUp(Hand.RIGHT, direction) : false;

            switch (command.CurrentTriggerHand)
            {
                case VRMeeting.Commands.Command.TriggerHand.Either:
                    if ( handledHand == Hand.LEFT )
                    {
                       if( leftHandPressDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                       if( leftHandPress ) command.ExecuteCommandPress(Hand.LEFT);
                       if( leftHandPressUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    else if ( handledHand == Hand.RIGHT )
                    {
                      if( rightHandPressDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                      if( rightHandPress ) command.ExecuteCommandPress(Hand.RIGHT);
                      if( rightHandPressUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.LeftOnly:
                    if ( handledHand == Hand.LEFT )
                    {
                       if( leftHandPressDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                       if( leftHandPress ) command.ExecuteCommandPress(Hand.LEFT);
                       if( leftHandPressUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.RightOnly:
                    if ( handledHand == Hand.RIGHT )
                    {
                       if( rightHandPressDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                       if( rightHandPress ) command.ExecuteCommandPress(Hand.RIGHT);
                       if( rightHandPressUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
            }
        }

        /// <summary>
        /// Turns the pinch flag into press-down, held and press-up edges for the handled hand. For
        /// a GestureCommand, the current match is stored on the command and its own previous-match
        /// flag serves as history. For any other command, the previous-pinch fields from
        /// UpdatePreviousGesture serve as history, and it always counts as orientation-matched.
        /// </summary>
        private void ExecuteHandPinchCommand(VRMeeting.Commands.Command command)
        {
            if (null == command)
                return;

            GestureCommand gestureCommand = command as GestureCommand;
            bool orientationMatch = (null == gestureCommand || gestureCommand.CheckGestureOrientation(handledHand));

            bool leftPinching = GestureProvider.LeftHand != null ? GestureProvider.LeftHand.pinch.isPinching : false;
            bool leftPressed = handledHand == Hand.LEFT && leftPinching && orientationMatch;
            // The current match is written on the command before its previous-match flag is read
            // below; the same order is kept for the right hand.
            if (null != gestureCommand && handledHand == Hand.LEFT )
                gestureCommand.SetHandGestureMatch(Hand.LEFT, leftPressed);

            bool leftPreviousPressed = null == gestureCommand ? previousLeftHandPinched : gestureCommand.IsPreviousLeftHandGestureMatch;

            // Edge table: pressed now but not before is press-down, pressed both times is held,
            // and pressed before but not now is press-up. Example: previous true and now false
            // because the pinch ended gives only press-up.
            bool leftPressDown = leftPressed && !leftPreviousPressed;
            bool leftPress = leftPressed && leftPreviousPressed;
            bool leftPressUp = !leftPressed && leftPreviousPressed;

            bool rightPinching = GestureProvider.RightHand != null ? GestureProvider.RightHand.pinch.isPinching && orientationMatch : false;
            bool rightPressed = handledHand == Hand.RIGHT && rightPinching && orientationMatch;
            if (null != gestureCommand && handledHand == Hand.RIGHT )
                gestureCommand.SetHandGestureMatch(Hand.RIGHT, rightPressed);

            bool rightPreviousPressed = null == gestureCommand ? previousRightHandPinched : gestureCommand.IsPreviousRightHandGestureMatch;

            bool rightPressDown = rightPressed && !rightPreviousPressed;
            bool rightPress = rightPressed && rightPreviousPressed;
            bool rightPressUp = !rightPressed && rightPreviousPressed;

            switch (command.CurrentTriggerHand)
            {
                case VRMeeting.Commands.Command.TriggerHand.Either:
                    if ( handledHand == Hand.LEFT )
                    {
                       if( leftPressDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                       if( leftPress ) command.ExecuteCommandPress(Hand.LEFT);
                       if( leftPressUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    else if ( handledHand == Hand.RIGHT )
                    {
                       if( rightPressDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                       if( rightPress ) command.ExecuteCommandPress(Hand.RIGHT);
                       if( rightPressUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.LeftOnly:
                    if ( handledHand == Hand.LEFT )
                    {
                       if( leftPressDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                       if( leftPress ) command.ExecuteCommandPress(Hand.LEFT);
                       if( leftPressUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.RightOnly:
                    if ( handledHand == Hand.RIGHT )
                    {
                       if( rightPressDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                       if( rightPress ) command.ExecuteCommandPress(Hand.RIGHT);
                       if( rightPressUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
            }
        }

        /// <summary>
        /// Gesture counterpart of the pinch dispatch. A hand counts as pressed when it is detected
        /// and its recognized gesture equals gestureType; for a GestureCommand, the orientation
        /// must match as well. History comes from the command's own match flags, or, for plain
        /// commands, from the previous-gesture fields.
        /// </summary>
        private void ExecuteHandGestureCommand(VRMeeting.Commands.Command command, GestureType gestureType)
        {
            if (null == command)
                return;

            GestureCommand gestureCommand = command as GestureCommand;

            bool orientationMatch = (null == gestureCommand || gestureCommand.CheckGestureOrientation(handledHand));

            // An undetected hand, or the hand this instance does not serve, reads as
            // GestureType.None. None never equals a registered gesture type, since no stack exists
            // for None.
            bool leftHandPressed = ( handledHand == Hand.LEFT && HandTrackingSystem.instance.LeftHandManager.IsHandDetected ? HandTrackingSystem.instance.Input.GetGesture(Hand.LEFT) : GestureType.None) == gestureType && orientationMatch;
            
            if (null != gestureCommand && handledHand == Hand.LEFT )
                gestureCommand.SetHandGestureMatch(Hand.LEFT, leftHandPressed);

            // For plain commands, equality with the previous gesture stands for "pressed last
            // frame". Example: last frame Fist, now Five. For gestureType Five, pressed is true
            // and previous is false, giving press-down; the Fist slot, checked earlier in Update,
            // gets press-up in the same frame.
            bool leftHandPreviousPressed = null == gestureCommand ? previousLeftHandGestureType == gestureType : gestureCommand.IsPreviousLeftHandGestureMatch ;

            bool leftHandPressDown = leftHandPressed && !leftHandPreviousPressed;
            bool leftHandPress = leftHandPressed && leftHandPreviousPressed;
            bool leftHandPressUp = !leftHandPressed && leftHandPreviousPressed;
            
            bool rightHandPressed = ( handledHand == Hand.RIGHT && HandTrackingSystem.instance.RightHandManager.IsHandDetected ? HandTrackingSystem.instance.Input.GetGesture(Hand.RIGHT) : GestureType.None) == gestureType && orientationMatch;

            if (null != gestureCommand && handledHand == Hand.RIGHT )
                gestureCommand.SetHandGestureMatch(Hand.RIGHT, rightHandPressed);

            bool rightHandPreviousPressed = null == gestureCommand ? previousRightHandGestureType == gestureType : gestureCommand.IsPreviousRightHandGestureMatch ;

            bool rightHandPressDown = rightHandPressed && !rightHandPreviousPressed;
            bool rightHandPress = rightHandPressed && rightHandPreviousPressed;
            bool rightHandPressUp = !rightHandPressed && rightHandPreviousPressed;
            
            // After a release, the command's match flags are cleared for this hand, and also for
            // the other hand if this hand was recorded as the one that pressed down. The second
            // argument is always false here, since press-up means the gesture is not matched now.
            if ( null != gestureCommand && handledHand == Hand.LEFT && leftHandPressUp) //clear button match flag after button release action
            {
                gestureCommand.ResetHandGestureMatch(Hand.LEFT, leftHandPressed);
                if ( gestureCommand.PressedDownHandId == Hand.LEFT )
                    gestureCommand.ResetHandGestureMatch(Hand.RIGHT, leftHandPressed);
            }

            if ( null != gestureCommand && handledHand == Hand.RIGHT && rightHandPressUp) //clear button match flag after button release action
            {
                gestureCommand.ResetHandGestureMatch(Hand.RIGHT, rightHandPressed);
                if ( gestureCommand.PressedDownHandId == Hand.RIGHT )
                    gestureCommand.ResetHandGestureMatch(Hand.LEFT, rightHandPressed);
            }

            switch (command.CurrentTriggerHand)
            {
                case VRMeeting.Commands.Command.TriggerHand.Either:
                    if ( handledHand == Hand.LEFT )
                    {
                      if( leftHandPressDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                      if( leftHandPress ) command.ExecuteCommandPress(Hand.LEFT);
                      if( leftHandPressUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    else if ( handledHand == Hand.RIGHT )
                    {
                       if( rightHandPressDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                       if( rightHandPress ) command.ExecuteCommandPress(Hand.RIGHT);
                       if( rightHandPressUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.LeftOnly:
                    if ( handledHand == Hand.LEFT )
                    {
                       if( leftHandPressDown ) command.ExecuteCommandPressDown(Hand.LEFT);
                     if( leftHandPress ) command.ExecuteCommandPress(Hand.LEFT);
                        if( leftHandPressUp ) command.ExecuteCommandPressUp(Hand.LEFT);
                    }
                    break;
                case VRMeeting.Commands.Command.TriggerHand.RightOnly:
                    if ( handledHand == Hand.RIGHT )
                    {
                        if( rightHandPressDown ) command.ExecuteCommandPressDown(Hand.RIGHT);
                        if( rightHandPress ) command.ExecuteCommandPress(Hand.RIGHT);
                        if( rightHandPressUp ) command.ExecuteCommandPressUp(Hand.RIGHT);
                    }
                    break;
            }
        }

        /// <summary>
        /// Whole-pad touch edges compare only against NONE. Which direction value was stored does
        /// not matter, only whether the pad is touched.
        /// </summary>
        private bool GetTouchPadWholeButtonTouchDown( Hand handId )
        {
            switch(handId)
            {
                case Hand.LEFT: return previousLeftHandTouchedWholeButtonDirection == CommonComponent.TouchPadDirection.NONE && currentLeftHandTouchedWholeButtonDirection != CommonComponent.TouchPadDirection.NONE;
                case Hand.RIGHT: return previousRightHandTouchedWholeButtonDirection == CommonComponent.TouchPadDirection.NONE && currentRightHandTouchedWholeButtonDirection != CommonComponent.TouchPadDirection.NONE;
                default: return false;
            }
        }

        private bool GetTouchPadWholeButtonTouch( Hand handId )
        {
            switch(handId)
            {
                case Hand.LEFT: return previousLeftHandTouchedWholeButtonDirection != CommonComponent.TouchPadDirection.NONE && currentLeftHandTouchedWholeButtonDirection != CommonComponent.TouchPadDirection.NONE;
                case Hand.RIGHT: return previousRightHandTouchedWholeButtonDirection != CommonComponent.TouchPadDirection.NONE && currentRightHandTouchedWholeButtonDirection != CommonComponent.TouchPadDirection.NONE;
                default: return false;
            }
        }

        private bool GetTouchPadWholeButtonTouchUp( Hand handId )
        {
            switch(handId)
            {
                case Hand.LEFT: return previousLeftHandTouchedWholeButtonDirection != CommonComponent.TouchPadDirection.NONE && currentLeftHandTouchedWholeButtonDirection == CommonComponent.TouchPadDirection.NONE;
                case Hand.RIGHT: return previousRightHandTouchedWholeButtonDirection != CommonComponent.TouchPadDirection.NONE && currentRightHandTouchedWholeButtonDirection == CommonComponent.TouchPadDirection.NONE;
                default: return false;
            }
        }

        /// <summary>
        /// Four-way touch edges per direction. A region change counts as leaving one direction and
        /// entering another in the same frame.
        /// </summary>
        private bool GetTouchPad4WayTouchDown( Hand handId, CommonComponent.TouchPadDirection direction)
        {
            switch(handId)
            {
                case Hand.LEFT: return previousLeftHandTouched4WayDirection != direction && currentLeftHandTouched4WayDirection == direction;
                case Hand.RIGHT: return previousRightHandTouched4WayDirection != direction && currentRightHandTouched4WayDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad4WayTouch( Hand handId, CommonComponent.TouchPadDirection direction)
        {
            switch(handId)
            {
                case Hand.LEFT: return previousLeftHandTouched4WayDirection == direction && currentLeftHandTouched4WayDirection == direction;
                case Hand.RIGHT: return previousRightHandTouched4WayDirection == direction && currentRightHandTouched4WayDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad4WayTouchUp( Hand handId, CommonComponent.TouchPadDirection direction)
        {
            switch(handId)
            {
                case Hand.LEFT: return previousLeftHandTouched4WayDirection == direction && currentLeftHandTouched4WayDirection != direction;
                case Hand.RIGHT: return previousRightHandTouched4WayDirection == direction && currentRightHandTouched4WayDirection != direction;
                default: return false;
            }
        }

        /// <summary>
        /// Horizontal two-way edges follow the four-way rule but use only the left/right reading,
        /// so vertical motion never affects them.
        /// </summary>
        private bool GetTouchPad2WayHorizontalTouchDown(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandTouched2WayHorizontalDirection != direction && currentLeftHandTouched2WayHorizontalDirection == direction;
                case Hand.RIGHT: return previousRightHandTouched2WayHorizontalDirection != direction && currentRightHandTouched2WayHorizontalDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad2WayHorizontalTouch(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandTouched2WayHorizontalDirection == direction && currentLeftHandTouched2WayHorizontalDirection == direction;
                case Hand.RIGHT: return previousRightHandTouched2WayHorizontalDirection == direction && currentRightHandTouched2WayHorizontalDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad2WayHorizontalTouchUp(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandTouched2WayHorizontalDirection == direction && currentLeftHandTouched2WayHorizontalDirection != direction;
                case Hand.RIGHT: return previousRightHandTouched2WayHorizontalDirection == direction && currentRightHandTouched2WayHorizontalDirection != direction;
                default: return false;
            }
        }

        /// <summary>
        /// Vertical two-way edges use only the up/down reading, so horizontal motion never affects
        /// them.
        /// </summary>
        private bool GetTouchPad2WayVerticalTouchDown(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandTouched2WayVerticalDirection != direction && currentLeftHandTouched2WayVerticalDirection == direction;
                case Hand.RIGHT: return previousRightHandTouched2WayVerticalDirection != direction && currentRightHandTouched2WayVerticalDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad2WayVerticalTouch(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandTouched2WayVerticalDirection == direction && currentLeftHandTouched2WayVerticalDirection == direction;
                case Hand.RIGHT: return previousRightHandTouched2WayVerticalDirection == direction && currentRightHandTouched2WayVerticalDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad2WayVerticalTouchUp(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandTouched2WayVerticalDirection == direction && currentLeftHandTouched2WayVerticalDirection != direction;
                case Hand.RIGHT: return previousRightHandTouched2WayVerticalDirection == direction && currentRightHandTouched2WayVerticalDirection != direction;
                default: return false;
            }
        }

        /// <summary>
        /// The touch pad click must go down this frame; only then is the touched region sampled and
        /// latched for the held and release checks that follow. Calling this for several directions
        /// in one frame re-latches the same region each time.
        /// </summary>
        private bool GetTouchPad4WayPressDown(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            if (! VRSystem.instance.Input.GetPressDown(ButtonId.TOUCH_PAD, handId))
                return false;

            switch (handId)
            {
                case Hand.LEFT :
                    previousLeftHandPressed4WayDirection = GetTouchPadTouch4WayDirection(Hand.LEFT);
                    return previousLeftHandPressed4WayDirection == direction;
                case Hand.RIGHT :
                    previousRightHandPressed4WayDirection = GetTouchPadTouch4WayDirection(Hand.RIGHT);
                    return previousRightHandPressed4WayDirection == direction;
                default: return false;
            }
        }

        /// <summary>
        /// Held check: the click must still be held, and the latched region must equal the
        /// direction. The current finger position is not read.
        /// </summary>
        private bool GetTouchPad4WayPress(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            if (!VRSystem.instance.Input.GetPress(ButtonId.TOUCH_PAD, handId))
                return false;

            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandPressed4WayDirection == direction;
                case Hand.RIGHT: return previousRightHandPressed4WayDirection == direction;
                default: return false;
            }
        }

        /// <summary>
        /// The release check uses the region latched at press-down, so the press-up goes to the
        /// same command that received the press-down.
        /// </summary>
        private bool GetTouchPad4WayPressUp(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            if (!VRSystem.instance.Input.GetPressUp(ButtonId.TOUCH_PAD, handId))
                return false;

            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandPressed4WayDirection == direction;
                case Hand.RIGHT: return previousRightHandPressed4WayDirection == direction;
                default: return false;
            }
        }

        /// <summary>
        /// Horizontal counterpart of the click latch. A click that begins with x inside the dead
        /// zone latches NONE and reaches neither side.
        /// </summary>
        private bool GetTouchPad2WayHorizontalPressDown(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            if (!VRSystem.instance.Input.GetPressDown(ButtonId.TOUCH_PAD, handId))
                return false;

            switch (handId)
            {
                case Hand.LEFT :
                    previousLeftHandPressed2WayHorizontalDirection = GetTouchPadTouch2WayHorizontalDirection(Hand.LEFT);
                    return previousLeftHandPressed2WayHorizontalDirection == direction;
                case Hand.RIGHT :
                    previousRightHandPressed2WayHorizontalDirection = GetTouchPadTouch2WayHorizontalDirection(Hand.RIGHT);
                    return previousRightHandPressed2WayHorizontalDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad2WayHorizontalPress(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            if (!VRSystem.instance.Input.GetPress(ButtonId.TOUCH_PAD, handId))
                return false;

            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandPressed2WayHorizontalDirection == direction;
                case Hand.RIGHT: return previousRightHandPressed2WayHorizontalDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad2WayHorizontalPressUp(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            if (!VRSystem.instance.Input.GetPressUp(ButtonId.TOUCH_PAD, handId))
                return false;

            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandPressed2WayHorizontalDirection == direction;
                case Hand.RIGHT: return previousRightHandPressed2WayHorizontalDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad2WayVerticalPressDown(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            if (!VRSystem.instance.Input.GetPressDown(ButtonId.TOUCH_PAD, handId))
                return false;

            switch (handId)
            {
                case Hand.LEFT :
                    previousLeftHandPressed2WayVerticalDirection = GetTouchPadTouch2WayVerticalDirection(Hand.LEFT);
                    return previousLeftHandPressed2WayVerticalDirection == direction;
                case Hand.RIGHT :
                    previousRightHandPressed2WayVerticalDirection = GetTouchPadTouch2WayVerticalDirection(Hand.RIGHT);
                    return previousRightHandPressed2WayVerticalDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad2WayVerticalPress(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            if (!VRSystem.instance.Input.GetPress(ButtonId.TOUCH_PAD, handId))
                return false;

            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandPressed2WayVerticalDirection == direction;
                case Hand.RIGHT: return previousRightHandPressed2WayVerticalDirection == direction;
                default: return false;
            }
        }

        private bool GetTouchPad2WayVerticalPressUp(Hand handId, CommonComponent.TouchPadDirection direction)
        {
            if (!VRSystem.instance.Input.GetPressUp(ButtonId.TOUCH_PAD, handId))
                return false;

            switch (handId)
            {
                case Hand.LEFT: return previousLeftHandPressed2WayVerticalDirection == direction;
                case Hand.RIGHT: return previousRightHandPressed2WayVerticalDirection == direction;
                default: return false;
            }
        }

        /// <summary>
        /// Classifies the touch pad axis into one of four regions or NONE. A component counts only
        /// beyond plus or minus the threshold. When both components are beyond it, the larger
        /// magnitude wins, and a tie goes to UP or DOWN. Examples with threshold 0.0001: (0.6,
        /// -0.3) gives RIGHT, (0.5, 0.5) gives UP and (0, 0) gives NONE; with the joystick
        /// threshold 0.9, (0.5, 0.5) gives NONE.
        /// </summary>
        private CommonComponent.TouchPadDirection GetTouchPadTouch4WayDirection(Hand handId)
        {
            Vector2 axisRead = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);

            // Strict comparisons: a component exactly at the threshold counts as neither positive
            // nor negative.
            bool xPositive = axisRead.x > touchPadAxisThreshold;
            bool yPositive = axisRead.y > touchPadAxisThreshold;
            bool xNegative = axisRead.x < -touchPadAxisThreshold;
            bool yNegative = axisRead.y < -touchPadAxisThreshold;

            // Diagonal quadrants compare magnitudes, and Mathf.Abs is needed because a negative
            // component enters the comparison.
            if (xPositive && yPositive)
            {
                return Mathf.Abs(axisRead.x) > Mathf.Abs(axisRead.y) ? CommonComponent.TouchPadDirection.RIGHT : CommonComponent.TouchPadDirection.UP;
            }
            else if (xPositive && yNegative)
            {
                return Mathf.Abs(axisRead.x) > Mathf.Abs(axisRead.y) ? CommonComponent.TouchPadDirection.RIGHT : CommonComponent.TouchPadDirection.DOWN;
            }
            else if (xNegative && yPositive)
            {
                return Mathf.Abs(axisRead.x) > Mathf.Abs(axisRead.y) ? CommonComponent.TouchPadDirection.LEFT : CommonComponent.TouchPadDirection.UP;
            }
            else if (xNegative && yNegative)
            {
                return Mathf.Abs(axisRead.x) > Mathf.Abs(axisRead.y) ? CommonComponent.TouchPadDirection.LEFT : CommonComponent.TouchPadDirection.DOWN;
            }
            else if (xPositive)
            {
                // Only one component is beyond the threshold here, so its sign alone decides the
                // region.
                return CommonComponent.TouchPadDirection.RIGHT;
            }
            else if (xNegative)
            {
                return CommonComponent.TouchPadDirection.LEFT;
            }
            else if (yPositive)
            {
                return CommonComponent.TouchPadDirection.UP;
            }
            else if (yNegative)
            {
                return CommonComponent.TouchPadDirection.DOWN;
            }

            // Both components lie inside the dead zone.
            return CommonComponent.TouchPadDirection.NONE;
        }

        /// <summary>
        /// Vertical split only; the x component is ignored. A reading of (0.9, 0.2) with the 0.0001
        /// threshold is UP even though it leans right.
        /// </summary>
        private CommonComponent.TouchPadDirection GetTouchPadTouch2WayVerticalDirection(Hand handId)
        {
            Vector2 axisRead = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);

            bool yPositive = axisRead.y > touchPadAxisThreshold;
            bool yNegative = axisRead.y < -touchPadAxisThreshold;

            if (yPositive)
            {
                return CommonComponent.TouchPadDirection.UP;
            }
            else if (yNegative)
            {
                return CommonComponent.TouchPadDirection.DOWN;
            }

            return CommonComponent.TouchPadDirection.NONE;
        }

        /// <summary>
        /// Horizontal split. Because of the &gt;= test, x equal to the threshold already counts as
        /// RIGHT, while x equal to minus the threshold gives NONE.
        /// </summary>
        private CommonComponent.TouchPadDirection GetTouchPadTouch2WayHorizontalDirection(Hand handId)
        {
            Vector2 axisRead = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);

            bool xPositive = axisRead.x >= touchPadAxisThreshold;
            bool xNegative = axisRead.x < -touchPadAxisThreshold;

            if (xPositive)
            {
                return CommonComponent.TouchPadDirection.RIGHT;
            }
            else if (xNegative)
            {
                return CommonComponent.TouchPadDirection.LEFT;
            }

            return CommonComponent.TouchPadDirection.NONE;
        }

        /// <summary>
        /// Whole-pad touch test: the squared length of the axis vector is compared with the squared
        /// threshold, which avoids a square root. Example with the joystick threshold 0.9: (0.7,
        /// 0.7) has squared length 0.98, above 0.81, so it counts as touched, although the four-way
        /// classifier gives NONE for the same reading.
        /// </summary>
        private CommonComponent.TouchPadDirection GetTouchPadTouchWholeButtonDirection(Hand handId)
        {
            Vector2 axisRead = VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);

            bool xPositive = (axisRead.x * axisRead.x + axisRead.y * axisRead.y) > touchPadAxisThreshold * touchPadAxisThreshold;

            if (xPositive)
            {
                // LEFT serves only as a not-NONE marker; the whole-button edge checks never look
                // at which direction it is.
                return CommonComponent.TouchPadDirection.LEFT;
            }

            return CommonComponent.TouchPadDirection.NONE;
        }

        /// <summary>
        /// Writes the handled hand's chain from top to oldest, each type name followed by "-&gt;",
        /// and logs it at error level.
        /// </summary>
        private void DebugPrintCommandStack( VRMeeting.Commands.Command command)
        {
            string output = "[" + handledHand.ToString() + "ControllerHotKeyHandler::DebugPrintCommandStack] ";
            while (null != command)
            {
                output += command.GetType().ToString() + "->";
                // Follows the same per-hand link that RegisterNewCommand writes, so the printout
                // lists exactly the entries UnregisterCommand would search.
                command = handledHand == Hand.LEFT ? command.LeftHandPreviousCommand : command.RightHandPreviousCommand;
            }

            UnityEngine.Debug.LogError(output);
        }

        #endregion
    }
}
