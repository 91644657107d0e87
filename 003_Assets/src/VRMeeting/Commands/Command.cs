using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary>
    /// A command bound to a controller button (or hand gesture) by the controller hot-key handler.
    /// The handler calls ExecuteCommandPressDown/Press/PressUp for the hand whose button is pressed,
    /// if the command takes that hand. Commands bound to the same button form a stack per hand:
    /// the previous command comes back when this one is unbound.
    /// </summary>
    public abstract class Command
    {
        /// <summary> Which hand a command takes. </summary>
        public enum TriggerHand
        {
            /// <summary>
            /// NONE takes no hand, so a command set to it never runs.
            /// </summary>
            NONE = 0,
            Either,
            LeftOnly,
            RightOnly,

            // Other spellings used by some modules.
            LEFT = LeftOnly,
            LeftHand = LeftOnly,
            RIGHT = RightOnly,
            RightHand = RightOnly,
            HAND_LEFT = LeftOnly,
            HAND_RIGHT = RightOnly,
        }

        public TriggerHand CurrentTriggerHand { get; set; } = TriggerHand.Either;

        public Command LeftHandPreviousCommand { get; set; }
        public Command RightHandPreviousCommand { get; set; }

        /// <summary> The localization key of the hint shown at the button this command is bound to. </summary>
        public virtual string HintNameKey => string.Empty;

        /// <summary> The hand that pressed the button down, while it is held. </summary>
        public Hand? PressingHand { get; private set; }

        public bool IsPressing => PressingHand.HasValue;

        public void ExecuteCommandPressDown(Hand handId)
        {
            // A press from a hand this command does not take changes nothing, PressingHand
            // included.
            if (!TakesHand(handId))
            {
                return;
            }
            // This is set before the override runs, so ExecutePressDown already sees IsPressing
            // true.
            PressingHand = handId;
            ExecutePressDown(handId);
        }

        public void ExecuteCommandPress(Hand handId)
        {
            if (!TakesHand(handId))
            {
                return;
            }
            ExecutePress(handId);
        }

        public void ExecuteCommandPressUp(Hand handId)
        {
            if (!TakesHand(handId))
            {
                return;
            }
            // This is cleared on any accepted press up, even from a hand other than the one that
            // pressed.
            PressingHand = null;
            ExecutePressUp(handId);
        }

        /// <summary> Ends a press that is going on (the command is unbound or replaced). </summary>
        public virtual void Reset()
        {
            if (PressingHand.HasValue)
            {
                Hand hand = PressingHand.Value;
                // Cleared first so the press up is sent only once, even if Reset is called again.
                PressingHand = null;
                ExecutePressUp(hand);
            }
        }

        bool TakesHand(Hand handId)
        {
            switch (CurrentTriggerHand)
            {
                case TriggerHand.Either: return true;
                case TriggerHand.LeftOnly: return handId == Hand.LEFT;
                case TriggerHand.RightOnly: return handId == Hand.RIGHT;
                // Also reached for NONE; LeftOnly and RightOnly reject Hand.BOTH.
                default: return false;
            }
        }

        public virtual void ExecutePressDown(Hand handId)
        {
        }

        public virtual void ExecutePress(Hand handId)
        {
        }

        public virtual void ExecutePressUp(Hand handId)
        {
        }
    }
}
