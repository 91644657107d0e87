using UnityEngine;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Scroll bar helper for a content rect made of several stacked parts (e.g. outfits above feet):
    /// the scrolled height is the sum of the parts' heights.
    /// </summary>
    public class MultipleContentRectScrollBarHelper : SingleContentRectScrollBarHelper
    {
        /// <summary>
        /// Only parts that are non-null and active themselves count; activeSelf ignores whether a
        /// parent is inactive.
        /// </summary>
        [SerializeField] private RectTransform[] subContentRects = default;
        [SerializeField] private float subContentSpacing = 0f;

        protected override float ContentRectHeight
        {
            get
            {
                float height = 0f;
                int shown = 0;
                foreach (var rect in subContentRects)
                {
                    if (rect != null && rect.gameObject.activeSelf)
                    {
                        height += rect.sizeDelta.y;
                        shown++;
                    }
                }
                // Spacing goes only between shown parts, e.g. heights 100 and 50 with spacing 10
                // give 160. With none shown, Max keeps the result at 0 rather than -spacing.
                return height + Mathf.Max(0, shown - 1) * subContentSpacing;
            }
        }

        protected override void MoveScrollContent()
        {
            float contentHeight = ContentRectHeight;
            // The content rect is resized to the stacked height before the base scroll step runs.
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, contentHeight);
            base.MoveScrollContent();
        }
    }
}
