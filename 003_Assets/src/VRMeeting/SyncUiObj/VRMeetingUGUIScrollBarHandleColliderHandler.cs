/*
 * Turns a controller ray's drag on a scrollbar on 3D UI into changes of Scrollbar.value. On press,
 * the hit point is stored in the scrollbar's local space together with the bar's value. The
 * collider is also enlarged through PDSUGUIScrollBarBoxColliderSizeHelper so the ray keeps hitting
 * it. Each OnPress then passes the distance moved since the press to Drag, which sets the value
 * relative to that start value. Release and hover exit both clear the stored press, but only
 * release asks the helper to restore the collider.
 */
using CommonComponent;
using BRARIBEX.UnityPlugin.Vive;
using Michsky.MUIP;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VRMeeting.SyncUiObj;
namespace VRMeeting.SyncUiObj
{
    /// <summary>
    /// 用於處理牆上版面上的UiSrollBar的sliderHandle的Raycast碰撞事件
    /// </summary>
    public class VRMeetingUGUIScrollBarHandleColliderHandler : MonoBehaviour
    {

        /// <summary>
        /// Used only with fixedScrollSpeed: each 0.1 local units of pointer travel scroll this many
        /// units of the scrollable content height.
        /// </summary>
        [SerializeField]
        float fixedScrollStep = 0.1f;
        [SerializeField]
        float scrollSpeed = 1;
        [SerializeField]
        PDSUGUIScrollBarBoxColliderSizeHelper helper = null;
        [SerializeField]
        RectTransform scrollbarRectTrans;
        [SerializeField]
        Scrollbar scrollBar;
        [SerializeField]
        bool reverseScrolling;
        [Header("Scroll value settings")]
        [SerializeField]
        bool fixedScrollSpeed;
        [SerializeField]
        RectTransform targetScrollViewRectTransform;//應該要是被滾動的RectTransform Scroll View 的rect transform
        [SerializeField]
        RectTransform targetContentRectTransform;//滑動的最大距離為content的高度-targetScrollViewRectTransform的高度

        /// <summary>
        /// 記錄按下按鈕時的射線投射點
        /// </summary>
        Vector3 pressDownhitPosCanvas;
        /// <summary>
        /// Holds the bar value at the start of the drag. Drag always offsets from it rather than
        /// from the current value, so repeated calls don't accumulate.
        /// </summary>
        float nowScrollBarValue = 0;
        Vector3 operBoxSize;

        /// <summary>
        /// 記錄按下位置並暫時放大BoxCollider
        /// </summary>
        /// <param name="hand"></param>
        /// <param name="info"></param>
        public void OnPressDown(Hand hand, InputInfo info)
        {
            ControllerInfo controllerInfo = Menu.MenuUtil.GetControlOfHand(hand, info);
            if (controllerInfo.raycastHit != null)
            {
                Vector3 hitPos = controllerInfo.raycastHit.Value.point;//射線點位在3DUi世界座標的位置

                pressDownhitPosCanvas = scrollbarRectTrans.InverseTransformPoint(hitPos);//射線點位在物件空間中的位置

                nowScrollBarValue = scrollBar.value;

                if (helper != null)
                {
                    operBoxSize = helper.GetBoxSize();
                    // Adds 200 units to x and y so the ray stays on the collider while the pointer
                    // drifts during a drag; the helper applies this only when its UpdateBoxSize is
                    // set.
                    operBoxSize = new Vector3(operBoxSize.x + 200, operBoxSize.y + 200, operBoxSize.z);
                    helper.SetBoxSize(operBoxSize);
                }
            }
        }
        public void OnPressUp(Hand hand, InputInfo info)
        {
            pressDownhitPosCanvas = Vector3.zero;
            if (helper != null)
            {
                // The helper re-measures and restores the collider one second later, again only
                // when its UpdateBoxSize is set.
                helper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// 拖曳
        /// </summary>
        /// <param name="hand"></param>
        /// <param name="info"></param>
        public void OnPress(Hand hand, InputInfo info)
        {
            ControllerInfo controllerInfo = Menu.MenuUtil.GetControlOfHand(hand, info);
            if (controllerInfo.raycastHit != null)
            {
                Vector3 hitPos = controllerInfo.raycastHit.Value.point;//射線點位在3DUi世界座標的位置

                Vector3 currentPointCanvas = scrollbarRectTrans.InverseTransformPoint(hitPos);//射線點位在物件空間中的位置

                // Vector3.zero means no press is recorded. Because a drag can begin without
                // OnPressDown, e.g. after OnHoverExit cleared the press, the first OnPress anchors
                // it here instead of scrolling.
                if (pressDownhitPosCanvas == Vector3.zero)
                {
                    pressDownhitPosCanvas = currentPointCanvas;
                    nowScrollBarValue = scrollBar.value;
                    if (helper != null)
                    {
                        operBoxSize = helper.GetBoxSize();
                        operBoxSize = new Vector3(operBoxSize.x + 200, operBoxSize.y + 200, operBoxSize.z);
                        helper.SetBoxSize(operBoxSize);
                    }
                }
                else
                {
                    // This is the press point minus the current point, so moving the pointer down
                    // gives a positive y.
                    Vector3 pressDiff = pressDownhitPosCanvas - currentPointCanvas;

                    Drag(pressDiff);
                }
            }
        }


        /// <summary>
        /// 將世界座標投射到RectTransfrom的射線線交點  以RectTransfrom為基礎的座標系
        /// </summary>
        /// <param name="worldPoint"></param>
        /// <returns></returns>
        public Vector3 TransformWorldPositionToCanvasSpace(Vector3 worldPoint)
        {
            return scrollbarRectTrans.InverseTransformPoint(worldPoint);
        }

        /// <summary>
        /// Re-bases later Drag calls on the current value, so a value set elsewhere mid-drag isn't
        /// replaced by the stored start value.
        /// </summary>
        public void UpdateNowScrollBarValue()
        {
            nowScrollBarValue = scrollBar.value;
        }

        /// <summary>
        /// 實際套用拖曳偏移量的地方   控制scrollBar value的改變
        /// </summary>
        /// <param name="pointDiff"></param>
        public void Drag(Vector3 pointDiff)
        {
            // Only the y component is used below, so no branch changes the value for LeftToRight
            // or RightToLeft bars.
            Vector3 scroll = pointDiff * scrollSpeed;
            if (fixedScrollSpeed)
            {
                // When both rects are unassigned, these defaults give a scrollable height of 1, so
                // ratio becomes fixedScrollStep capped at 1.
                float content = targetContentRectTransform == null ? 2f : targetContentRectTransform.rect.height;//[pxl] content preferred height
                float scrollView = targetScrollViewRectTransform == null ? 1f : targetScrollViewRectTransform.rect.height;//[pxl] scroll view open area height
                float scrollPreHeight = content - scrollView;
                if (scrollPreHeight != 0)
                {
                    // E.g. with content 1000 and view 400 the scrollable height is 600 and ratio
                    // is 0.1/600. A 6-unit drag is 60 steps of 0.1, which moves the value by 0.01.
                    float ratio = fixedScrollStep / scrollPreHeight;
                    ratio = Mathf.Min(ratio, 1);//ratio should not larger than 1 not likely 2, 3...
                    if (reverseScrolling)
                    {
                        // Without reverseScrolling, a TopToBottom bar's value rises and a
                        // BottomToTop bar's value falls as the pointer moves down;
                        // reverseScrolling swaps both signs.
                        if (scrollBar.direction == Scrollbar.Direction.TopToBottom)
                        {
                            scrollBar.value = nowScrollBarValue - ratio * (scroll.y / 0.1f);
                        }
                        else if (scrollBar.direction == Scrollbar.Direction.BottomToTop)
                        {
                            scrollBar.value = nowScrollBarValue + ratio * (scroll.y / 0.1f);
                        }
                    }
                    else
                    {
                        if (scrollBar.direction == Scrollbar.Direction.TopToBottom)
                        {
                            scrollBar.value = nowScrollBarValue + ratio * (scroll.y / 0.1f);
                        }
                        else if (scrollBar.direction == Scrollbar.Direction.BottomToTop)
                        {
                            scrollBar.value = nowScrollBarValue - ratio * (scroll.y / 0.1f);
                        }
                    }
                }
            }
            else
            {
                //finger distance / Height of all of the content
                float scrollPreHeight = scrollbarRectTrans.rect.height - (helper == null ? 0f : helper.Height);//scroll 可以移動的距離
                // The scrollbar's height minus the helper's rect height (0 without a helper) is
                // the travel. E.g. 400 - 100 = 300, so a 30-unit drag moves the value by 0.1.
                if (scrollPreHeight != 0)
                {
                    if (reverseScrolling)
                    {
                        if (scrollBar.direction == Scrollbar.Direction.TopToBottom)
                        {
                            scrollBar.value = nowScrollBarValue - scroll.y / scrollPreHeight;
                        }
                        else if (scrollBar.direction == Scrollbar.Direction.BottomToTop)
                        {
                            scrollBar.value = nowScrollBarValue + scroll.y / scrollPreHeight;
                        }
                    }
                    else
                    {
                        if (scrollBar.direction == Scrollbar.Direction.TopToBottom)
                        {
                            scrollBar.value = nowScrollBarValue + scroll.y / scrollPreHeight;
                        }
                        else if (scrollBar.direction == Scrollbar.Direction.BottomToTop)
                        {
                            scrollBar.value = nowScrollBarValue - scroll.y / scrollPreHeight;
                        }
                    }
                }
            }

            // Limits overshoot to 0.2 past either end of the 0..1 range, however long the drag.
            if (scrollBar.value <= -0.2f)
            {
                scrollBar.value = -0.2f;
            }
            if (scrollBar.value >= 1.2f)
            {
                scrollBar.value = 1.2f;
            }
        }

        /// <summary>
        /// Clears the press so the next OnPress starts a fresh drag; the enlarged collider is left
        /// as it is.
        /// </summary>
        public void OnHoverExit(Hand hand, InputInfo info)
        {
            pressDownhitPosCanvas = Vector3.zero;
        }
    }
}
