using UnityEngine;

namespace CommonComponent.HandTracking
{
    /// <summary>
    /// Makes a hand touching an object work as a button press on it: the touch starting is a press down,
    /// the touch going on is a press, the touch ending is a press up.
    /// </summary>
    public class TouchDetector
    {
        readonly GameObject target;
        readonly Hand hand;
        readonly ButtonPressWithControllerInfoEvent pressDownEvents;
        readonly ButtonPressWithControllerInfoEvent pressEvents;
        readonly ButtonPressWithControllerInfoEvent pressUpEvents;

        /// <summary>
        /// -1 never equals Time.frameCount, so no down or up is reported before the first touch.
        /// </summary>
        int touchDownFrame = -1;
        int touchUpFrame = -1;
        bool isTouching;

        public TouchDetector(GameObject target, Hand hand, ButtonPressWithControllerInfoEvent pressDownEvents,
            ButtonPressWithControllerInfoEvent pressEvents, ButtonPressWithControllerInfoEvent pressUpEvents)
        {
            this.target = target;
            this.hand = hand;
            this.pressDownEvents = pressDownEvents;
            this.pressEvents = pressEvents;
            this.pressUpEvents = pressUpEvents;
        }

        /// <summary> The touch started this frame. </summary>
        public bool IsTouchDown => touchDownFrame == Time.frameCount;

        /// <summary> The hand touches the object. </summary>
        public bool IsTouch => isTouching;

        /// <summary> The touch ended this frame. </summary>
        public bool IsTouchUp => touchUpFrame == Time.frameCount;

        public GameObject Target => target;

        public void OnHoverEnter(Hand inHand, InputInfo info)
        {
            // Events from the other hand are ignored; each detector serves one hand.
            if (inHand != hand)
            {
                return;
            }
            isTouching = true;
            // Storing the frame makes IsTouchDown true only during this frame.
            touchDownFrame = Time.frameCount;
            pressDownEvents?.Invoke(inHand, info);
        }

        public void OnHoverStay(Hand inHand, InputInfo info)
        {
            // Stay and exit count only after this hand's enter started a touch.
            if (inHand != hand || !isTouching)
            {
                return;
            }
            pressEvents?.Invoke(inHand, info);
        }

        public void OnHoverExit(Hand inHand, InputInfo info)
        {
            if (inHand != hand || !isTouching)
            {
                return;
            }
            isTouching = false;
            touchUpFrame = Time.frameCount;
            pressUpEvents?.Invoke(inHand, info);
        }
    }
}
