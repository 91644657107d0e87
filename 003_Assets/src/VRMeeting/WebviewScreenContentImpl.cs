using SelteRen;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Screen content of a web view: dragging scrolls the page, scaling zooms it.
    /// </summary>
    public class WebviewScreenContentImpl : ScreenContentImpl
    {
        [SerializeField]
        private WebViewActionsController actionsController;

        /// <summary>
        /// Only mirrors the value given to SetScaleRatio. The actions controller is not read back.
        /// </summary>
        private float scaleRatio = 1f;
        private Vector2 previousPoint = Vector2.zero;

        public override bool IsInteractable()
        {
            return actionsController != null && actionsController.isActiveAndEnabled;
        }

        public override float GetScaleRatio()
        {
            return scaleRatio;
        }

        public override void SetScaleRatio(float scaleRatio)
        {
            this.scaleRatio = scaleRatio;
            if (null != actionsController)
            {
                actionsController.SetScaleRatioByHoldGrip(scaleRatio);
            }
        }

        public override void SetScaleRatio(float scaleRatio, Vector2 center)
        {
            this.scaleRatio = scaleRatio;
            if (null != actionsController)
            {
                actionsController.SetScaleRatioByHoldGrip(scaleRatio, center);
            }
        }

        public override void Move(float x, float y, bool CheckBound)
        {
            if (null != actionsController)
            {
                // X is inverted and Y is not. With OnTouch, a drag from (0.2, 0.1) to (0.3, 0.1)
                // gives distance (-0.1, 0), which becomes MoveByHoldTouchPad(0.1, 0).
                actionsController.MoveByHoldTouchPad(-x, y);
            }
        }

        public override void OnInteractionFinish()
        {
            // A zero previousPoint means no drag is in progress.
            previousPoint = Vector2.zero;
        }

        private void OnEnable()
        {
            if (actionsController == null)
            {
                // Falls back to a controller on the same GameObject when none is assigned.
                actionsController = GetComponent<WebViewActionsController>();
            }

            if (null == actionsController)
            {
                Debug.LogError("[WebviewScreenContentImpl][OnEnable]actionsController is null in ScreenContent");
            }
        }

        /// <summary>
        /// for touch pad callback
        /// </summary>
        public void OnTouch(CommonComponent.Hand hand, Vector2 pressedPoint)
        {
            // A zero point means the finger is off the pad. Resetting the baseline keeps the next
            // touch from jumping by its full offset.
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
    }
}
