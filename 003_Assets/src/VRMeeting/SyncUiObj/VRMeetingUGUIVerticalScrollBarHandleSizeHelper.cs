/*
 * Widens a scrollbar handle while a hand hovers it and restores it after the last hand leaves. The
 * handle's width and offsetMin are captured at the end of the frame after each enable. Hover enter
 * moves offsetMin.x left by the extra width, and exit puts the captured offsetMin back. Each time,
 * the handle collider can be resized to the rect's new size.
 */
using CommonComponent;
using BRARIBEX.UnityPlugin.Vive;
using Michsky.MUIP;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.SyncUiObj
{
    /// <summary>
    /// 用於VRMeeting中的 3DUi Scroll bar  射線按下時調整牆上的實體滑桿按鈕大小
    /// </summary>
    public class VRMeetingUGUIVerticalScrollBarHandleSizeHelper : MonoBehaviour
    {
        [SerializeField]
        float resizeRatio = 2f;
        [SerializeField]
        bool adjustHandleColliderSize = true;
        [SerializeField]
        RectTransform targetScrollbarHandleRectTrans;
        [SerializeField]
        BoxCollider handleCollider;
        float originalWidth = 0;
        float originalHeight = 0;
        Vector2 originalOffsetMin;

        private void OnEnable()
        {
            StartCoroutine(GetScrollBarSizeCoroutine());
        }

        IEnumerator GetScrollBarSizeCoroutine()
        {
            yield return new WaitForEndOfFrame();

            if (targetScrollbarHandleRectTrans != null)
            {
                originalWidth = targetScrollbarHandleRectTrans.rect.width;
                originalHeight = targetScrollbarHandleRectTrans.sizeDelta.y;
                originalOffsetMin = targetScrollbarHandleRectTrans.offsetMin;
            }
        }

        public void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
            if (targetScrollbarHandleRectTrans != null)
            {
                // E.g. width 20 and resizeRatio 2 give a change of 20, so the left edge moves 20
                // left and the handle grows to 40 wide while its right edge stays put.
                float change = originalWidth * resizeRatio - originalWidth;
                targetScrollbarHandleRectTrans.offsetMin = new Vector2(originalOffsetMin.x - change, originalOffsetMin.y);

                if (adjustHandleColliderSize && handleCollider != null)
                {
                    // Reads rect after setting offsetMin, which updates the rect at once, so the
                    // collider matches the widened handle.
                    handleCollider.size = new Vector3(targetScrollbarHandleRectTrans.rect.width, targetScrollbarHandleRectTrans.rect.height, handleCollider.size.z);
                }
            }
        }

        public void OnLastHandHoverExit(Hand hand, InputInfo info)
        {
            if (targetScrollbarHandleRectTrans != null)
            {
                targetScrollbarHandleRectTrans.offsetMin = originalOffsetMin;

                if (adjustHandleColliderSize && handleCollider != null)
                {
                    handleCollider.size = new Vector3(targetScrollbarHandleRectTrans.rect.width, targetScrollbarHandleRectTrans.rect.height, handleCollider.size.z);
                }
            }
        }
    }
}
