/*
 * Adapts the screen-content interface to the address book menu. Scaling is fixed at 1 and setting
 * it has no effect. Moves and the end of an interaction are forwarded to
 * PDSAddressbookMenuActionsController. The touch handlers keep the previous touch point and turn
 * pad movement into Move calls.
 */
using UnityEngine;

namespace VRMeeting.Menu
{
    public class PDSAddressbookMenuScreenContentImpl : ScreenContentImpl
    {
        [SerializeField]
        private PDSAddressbookMenuActionsController actionsController;

        public override bool IsInteractable()
        {
            return true;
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

        /// <summary>
        /// Negates x before forwarding and ignores CheckBound. Example: OnTouch with previous (0.2,
        /// 0.4) and current (0.3, 0.1) calls Move(-0.1, 0.3), so MoveByHoldTouchPad gets (0.1,
        /// 0.3).
        /// </summary>
        public override void Move(float x, float y, bool CheckBound)
        {
            if (null != actionsController)
            {
                actionsController.MoveByHoldTouchPad(-x, y);
            }
        }

        public override void OnInteractionFinish()
        {
            if (null != actionsController)
            {
                actionsController.OnInteractionFinish();
            }
        }

        /// <summary>
        /// Falls back to a controller on the same GameObject when none was assigned; if it is still
        /// missing, Move and OnInteractionFinish do nothing.
        /// </summary>
        private void OnEnable()
        {
            if (actionsController == null)
            {
                actionsController = GetComponent<PDSAddressbookMenuActionsController>();
            }

            if (null == actionsController)
            {
                Debug.LogError("[PDSSettingsMenuScreenContentImpl][OnEnable]actionsController is null in ScreenContent");
            }
        }

        /// <summary>
        /// for touch pad callback
        /// </summary>
        public void OnTouch(CommonComponent.Hand hand, Vector2 pressedPoint)
        {
            // A zero point is stored without moving; each later point moves the content by its
            // difference from the stored one.
            if (pressedPoint == Vector2.zero)
            {
                previousPoint = pressedPoint;
                return;
            }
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

        private Vector2 previousPoint = Vector2.zero;
    }
}
