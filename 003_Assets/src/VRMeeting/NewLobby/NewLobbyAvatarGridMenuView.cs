using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// View of an avatar category menu: icons laid in a grid, the content rect sized to the rows shown.
    /// </summary>
    public class NewLobbyAvatarGridMenuView : MenuView
    {
        [SerializeField] protected GridLayoutGroup gridLayoutGroup = default;
        [SerializeField] protected RectTransform contentRect = default;
        [SerializeField] protected SingleContentRectScrollBarHelper scrollBarHelper = default;

        public Vector2 GetCellSize()
        {
            return gridLayoutGroup != null ? gridLayoutGroup.cellSize : Vector2.zero;
        }

        // Sizes the content to hold the given number of items and lays the scroll bar out again.
        public void RefreshView(int itemCount)
        {
            if (gridLayoutGroup != null && contentRect != null)
            {
                // Without a fixed column count, the grid is sized as a single column.
                int columnCount = gridLayoutGroup.constraint == GridLayoutGroup.Constraint.FixedColumnCount ? gridLayoutGroup.constraintCount : 1;
                // This is a ceiling division. 7 items in 3 columns give (7 + 2) / 3 = 3 rows, and
                // 0 items give 0 rows.
                int rows = (itemCount + columnCount - 1) / columnCount;
                // Spacing only sits between rows, hence rows - 1. Example: 3 rows of 100 with
                // spacing 10 and padding 5 + 5 give 300 + 20 + 10 = 330. With 0 rows the height is
                // just the padding.
                float height = rows * gridLayoutGroup.cellSize.y + Mathf.Max(0, rows - 1) * gridLayoutGroup.spacing.y
                    + gridLayoutGroup.padding.top + gridLayoutGroup.padding.bottom;
                contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, height);
            }

            if (scrollBarHelper != null)
            {
                // This runs after the resize so the scroll bar matches the new content height.
                scrollBarHelper.RefreshScrollBar();
            }
        }

        public void OpenMenu()
        {
            ShowMenu();
        }

        public void CloseMenu()
        {
            HideMenu();
        }
    }
}
