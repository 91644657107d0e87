/*
 * Each time this component is enabled, it sets the assigned canvas's sorting order to
 * targetSortingOrder; nothing here puts the previous order back, and a null canvas is skipped.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.SyncUiObj
{
    /// <summary>
    /// 在3D UI的畫布底下維持dropDown被開啟時Canvas的SortingOrder為較高位確保不會被物件遮蔽
    ///  param name="targetSortingOrder"  開啟時需要維持的SortingOrder，高位數才會被顯示出來
    /// </summary>
    public class PDSUGUIDropDownCanvasHelper : MonoBehaviour
    {
        public Canvas targetCanvas;
        public int targetSortingOrder = 5;

        private void OnEnable()
        {
            if (targetCanvas != null)
            {
                targetCanvas.sortingOrder = targetSortingOrder;
            }
        }
    }
}
