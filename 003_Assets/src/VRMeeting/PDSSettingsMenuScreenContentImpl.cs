using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting
{
    /// <summary>
    /// Screen content of the settings menu: dragging scrolls its list; it does not scale.
    /// </summary>
    public class PDSSettingsMenuScreenContentImpl : ScreenContentImpl
    {
        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private float scrollFactor = 1f;

        private Vector2 previousPoint = Vector2.zero;

        public override bool IsInteractable()
        {
            // Drag input is accepted only while a list exists and is active and enabled.
            return scrollRect != null && scrollRect.isActiveAndEnabled;
        }

        public override float GetScaleRatio()
        {
            return 1;
        }

        public override void SetScaleRatio(float scaleRatio)
        {
        }

        public override void SetScaleRatio(float scaleRatio, Vector2 center)
        {
        }

        public override void Move(float x, float y, bool CheckBound)
        {
            if (null == scrollRect)
            {
                return;
            }

            // normalizedPosition runs from 0 to 1 on each axis, and both axes are clamped so a
            // drag stops at the edge. Example: with y at 0.5, a delta of 0.2 and a factor of 1, y
            // becomes 0.3.
            Vector2 position = scrollRect.normalizedPosition;
            position.x = Mathf.Clamp01(position.x + x * scrollFactor);
            position.y = Mathf.Clamp01(position.y - y * scrollFactor);
            scrollRect.normalizedPosition = position;
        }

        public override void OnInteractionFinish()
        {
            previousPoint = Vector2.zero;
        }

        private void OnEnable()
        {
            if (scrollRect == null)
            {
                // The lookup includes inactive children, so a list under a disabled object is
                // still found.
                scrollRect = GetComponentInChildren<ScrollRect>(true);
            }

            if (null == scrollRect)
            {
                Debug.LogError("[PDSSettingsMenuScreenContentImpl][OnEnable]scrollRect is null in ScreenContent");
            }
        }

        /// <summary>
        /// for touch pad callback
        /// </summary>
        public void OnTouch(CommonComponent.Hand hand, Vector2 pressedPoint)
        {
            // A zero point is read as no contact: it only resets the reference point and never
            // scrolls.
            if (pressedPoint == Vector2.zero)
            {
                previousPoint = pressedPoint;
                return;
            }
            // The delta is previous minus current. A finger moving up by 0.1 gives -0.1, which
            // Move turns into +0.1 on the list position.
            Vector2 distance = previousPoint - pressedPoint;
            previousPoint = pressedPoint;

            this.Move(distance.x, distance.y, false);
        }

        public void OnTouchUp(CommonComponent.Hand hand, Vector2 pressedPoint)
        {
            previousPoint = Vector2.zero;
        }

        public void OnTouchDown(CommonComponent.Hand hand, Vector2 pressedPoint)
        {
            previousPoint = pressedPoint;
        }
    }
}
