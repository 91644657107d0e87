using System.Collections.Generic;

namespace CommonComponent.HandTracking
{
    /// <summary> Gesture and pinch state of the tracked hands, as the hand tracking device reports them. </summary>
    public class HandTrackingInput
    {
        /// <summary>
        /// wasPinching is the previous frame's pinch; comparing it with pinching gives the down and
        /// up edges.
        /// </summary>
        class HandState
        {
            public GestureType gesture = GestureType.None;
            public bool pinching;
            public bool wasPinching;
        }

        readonly Dictionary<Hand, HandState> states = new Dictionary<Hand, HandState>()
        {
            { Hand.LEFT, new HandState() },
            { Hand.RIGHT, new HandState() },
        };

        bool noPinch = false;
        bool alwaysTrigger = false;
        bool easyTrigger = false;

        /// <summary> Whether touching objects with the hand is on (off while a laser pointer is used). </summary>
        public bool IsEnableHandTouch { get; set; } = false;

        /// <summary>
        /// Both trigger flags are only stored here; other code reads and acts on them.
        /// </summary>
        public bool IsEasyTrigger => easyTrigger;
        public bool IsAlwaysTrigger => alwaysTrigger;

        HandState StateOf(Hand hand)
        {
            HandState state;
            // BOTH reads the right hand, and so does any value missing from the table.
            return states.TryGetValue(hand == Hand.BOTH ? Hand.RIGHT : hand, out state) ? state : states[Hand.RIGHT];
        }

        /// <summary> Sets the gesture and pinch of a hand (device layer). </summary>
        public void SetHandState(Hand hand, GestureType gesture, bool pinching)
        {
            HandState state = StateOf(hand);
            state.gesture = gesture;
            state.pinching = pinching;
        }

        /// <summary> The pinch states of this frame become the previous ones (once a frame). </summary>
        public void EndFrame()
        {
            // Run once per frame, after all pinch queries; running it earlier makes GetPinchDown
            // and GetPinchUp miss the edge.
            foreach (HandState state in states.Values)
            {
                state.wasPinching = state.pinching;
            }
        }

        public GestureType GetGesture(Hand hand)
        {
            return StateOf(hand).gesture;
        }

        public bool GetPinchDown(Hand hand)
        {
            HandState s = StateOf(hand);
            // Example: pinching true and wasPinching false gives a down for this frame only.
            // noPinch masks all three queries but the state is still recorded.
            return !noPinch && s.pinching && !s.wasPinching;
        }

        public bool GetPinch(Hand hand)
        {
            return !noPinch && StateOf(hand).pinching;
        }

        public bool GetPinchUp(Hand hand)
        {
            HandState s = StateOf(hand);
            return !noPinch && !s.pinching && s.wasPinching;
        }

        public void SetNoPinch(bool isNoPinch)
        {
            noPinch = isNoPinch;
        }

        public void SetAlwaysTrigger(bool isAlwaysTrigger)
        {
            alwaysTrigger = isAlwaysTrigger;
        }

        public void SetEasyTrigger(bool isEasyTrigger)
        {
            easyTrigger = isEasyTrigger;
        }
    }
}
