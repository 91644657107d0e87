/*
 * Pans and zooms screen content from one hand's input while this component is enabled. Each
 * hover-stay call turns movement of that hand's ray hit point into a Move on ScreenContentImpl.
 * While grip is held, touchpad up or down also nudges the content's scale ratio. Enabling the
 * component fires drag-began. Disabling it clears the stored hit point, tells ScreenContentImpl
 * the interaction finished and fires drag-ended.
 */
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Menu;

namespace VRMeeting
{
    public class ScreenContentDraggable : MonoBehaviour
    {
        [SerializeField]
        private Vector2 dragFactor = new Vector2(2.0f, 2.0f);
        [SerializeField]
        private ScreenContentImpl screenContentImpl;

        /// <summary>
        /// Only this hand, set by Init, is acted on. Hover calls for the other hand are ignored.
        /// </summary>
        private CommonComponent.Hand dragginHand;
        /// <summary>
        /// Vector3.zero means there is no previous sample, so the first hit after enabling only
        /// records a point. A hit exactly at the world origin is treated the same way.
        /// </summary>
        private Vector3 lastRayCastPoint = Vector3.zero;
        /// <summary>
        /// The drag delta is divided by this value, so a larger factor moves the content less for
        /// the same ray travel.
        /// </summary>
        private float screenScaleFactor = 1f;

        [SerializeField]
        private UnityEvent onDragBegan;
        [SerializeField]
        private UnityEvent onDragEnded;

        public void Init(CommonComponent.Hand hand)
        {
            dragginHand = hand;
        }

        public void SetScreenScaleFactor(float newScreenScaleFactor)
        {
            screenScaleFactor = newScreenScaleFactor;
        }

        public void OnEverySingleHandHoverStay(CommonComponent.Hand hand, CommonComponent.InputInfo info)
        {
            if (!this.enabled || hand != dragginHand) return;
            if (null == screenContentImpl)
            {
                Debug.LogError("screenContentImpl is null!");
                return;
            }
            CommonComponent.ControllerInfo controllerInfo = MenuUtil.GetControlOfHand(hand, info);

            // 射线拖动，Y方向需要反向
            if (controllerInfo.raycastHit.HasValue)
            {
                Vector3 currentInterSectPoint = controllerInfo.raycastHit.Value.point;
                // For example, a hit moving 0.1 along x with dragFactor.x at 2 and
                // screenScaleFactor at 1 moves the content by 0.2, and a 0.1 rise in y moves it by
                // -0.2.
                if (false == lastRayCastPoint.Equals(Vector3.zero))
                {
                    Vector3 deltaForWorld = currentInterSectPoint - lastRayCastPoint;
                    screenContentImpl.Move(deltaForWorld.x * dragFactor.x / screenScaleFactor, -deltaForWorld.y * dragFactor.y / screenScaleFactor, true);
                }
                lastRayCastPoint = currentInterSectPoint;
            }

            // GripTrigger拖动
            if (false == CommonComponent.VRSystem.instance.Input.GetPress(CommonComponent.ButtonId.GRIP, hand))
            {// 不需要处理缩放
                return;
            }
            // Each call with grip held and the pad pushed up or down applies a 0.3 step, so
            // holding the pad keeps scaling on every hover-stay call.
            CommonComponent.TouchPadDirection currentTouchPadDir = GetTouchPadDirection(hand);
            float currentScaleFactor = 0f;
            if (CommonComponent.TouchPadDirection.UP == currentTouchPadDir)
            {
                currentScaleFactor = 0.3f;
                SetScaleByfactor(currentScaleFactor);
            }
            if (CommonComponent.TouchPadDirection.DOWN == currentTouchPadDir)
            {
                currentScaleFactor = -0.3f;
                SetScaleByfactor(currentScaleFactor);
            }
        }

        private void SetScaleByfactor(float scaleFactor)
        {
            // Adds the step to the current ratio and clamps the result to the range -3 to 3. For
            // example, 2.8 + 0.3 = 3.1 becomes 3.
            float scaleRatio = screenContentImpl.GetScaleRatio();
            scaleRatio = scaleRatio + scaleFactor;
            scaleRatio = scaleRatio >= 3f ? 3f : scaleRatio;
            scaleRatio = scaleRatio <= -3 ? -3 : scaleRatio;
            screenContentImpl.SetScaleRatio(scaleRatio);
        }

        /// <summary>
        /// Picks the dominant axis of the stick or pad, and ties go to UP or DOWN. If either
        /// component is exactly 0, none of the quadrant tests match and NONE is returned, so (0.5,
        /// 0) gives NONE.
        /// </summary>
        private CommonComponent.TouchPadDirection GetTouchPadDirection(CommonComponent.Hand handId)
        {
            bool isJoystick = ControllerInfoUtils.IsJoystickTypeController();
            Vector2 axis = Vector2.zero;
            //摇杆Borderless不支持Press，对于摇杆类型的控制器，只检查Axis数值
            if (isJoystick)
            {
                axis = CommonComponent.VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId);
            }
            else
            {
                axis = CommonComponent.VRSystem.instance.Input.GetTouchPadAxis(handId);
            }
            if (axis.x > 0 && axis.y > 0)
            {
                if (Mathf.Abs(axis.x) > Mathf.Abs(axis.y))
                {
                    return CommonComponent.TouchPadDirection.RIGHT;
                }
                else
                {
                    return CommonComponent.TouchPadDirection.UP;
                }
            }
            else if (axis.x > 0 && axis.y < 0)
            {
                if (Mathf.Abs(axis.x) > Mathf.Abs(axis.y))
                {
                    return CommonComponent.TouchPadDirection.RIGHT;
                }
                else
                {
                    return CommonComponent.TouchPadDirection.DOWN;
                }
            }
            else if (axis.x < 0 && axis.y > 0)
            {
                if (Mathf.Abs(axis.x) > Mathf.Abs(axis.y))
                {
                    return CommonComponent.TouchPadDirection.LEFT;
                }
                else
                {
                    return CommonComponent.TouchPadDirection.UP;
                }
            }
            else if (axis.x < 0 && axis.y < 0)
            {
                if (Mathf.Abs(axis.x) > Mathf.Abs(axis.y))
                {
                    return CommonComponent.TouchPadDirection.LEFT;
                }
                else
                {
                    return CommonComponent.TouchPadDirection.DOWN;
                }
            }
            else
            {
                return CommonComponent.TouchPadDirection.NONE;
            }
        }

        public void SetDragFactor(Vector2 dragVector)
        {
            dragFactor = dragVector;
        }

        /// <summary>
        /// Disabling the component is what ends a drag. The reset makes the next enable start
        /// without a stale point, and the finish call and drag-ended fire only when
        /// screenContentImpl is set.
        /// </summary>
        private void OnDisable()
        {
            lastRayCastPoint = Vector3.zero;
            if (null != screenContentImpl)
            {
                screenContentImpl.OnInteractionFinish();
                this.onDragEnded?.Invoke();
            }
        }

        /// <summary>
        /// Drag-began fires on every enable, without checking screenContentImpl.
        /// </summary>
        private void OnEnable()
        {
            this.onDragBegan?.Invoke();
        }
    }
}
