/*
 * A Unity UI button that keeps the normal Button behaviour and also passes each pointer press and
 * release to one optional callback apiece. Registering replaces any earlier callback instead of
 * adding to it, and clearing sets it back to null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VRMeeting
{
    namespace TwoDUI
    {
        public class PressDownReleaseButton : UnityEngine.UI.Button
        {
            private OnPressDownOrUp onPressDown;
            private OnPressDownOrUp onPressUp;

            public delegate void OnPressDownOrUp(PointerEventData pointerEvent);

            public void RegisterPressDown(OnPressDownOrUp inCb)
            {
                this.onPressDown = inCb;
            }

            public void RegisterPressUp(OnPressDownOrUp inCb)
            {
                this.onPressUp = inCb;
            }

            public void ClearPressDownCb()
            {
                this.onPressDown = null;
            }

            public void ClearPressUpCb()
            {
                this.onPressUp = null;
            }

            public override void OnPointerDown(PointerEventData inEvent)
            {
                // The base handler runs first, so the button's own pressed state updates before
                // the callback sees the event.
                base.OnPointerDown(inEvent);

                if (null != this.onPressDown)
                {
                    this.onPressDown(inEvent);
                }
            }

            public override void OnPointerUp(PointerEventData inEvent)
            {
                base.OnPointerUp(inEvent);
                // With no callback registered, a release gets only the base Button handling.
                if (null != this.onPressUp)
                {
                    this.onPressUp(inEvent);
                }
            }
        }
    }
}
