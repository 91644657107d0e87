using UnityEngine;

namespace VRMeeting.SyncUiObj
{
    /// <summary>
    /// Tells which items of a scroll list are inside the viewport, so that lists load head icons
    /// and enable colliders only for the visible items.
    /// </summary>
    public class PDSUGUIViewportHelper : MonoBehaviour
    {
        [SerializeField]
        private RectTransform viewport = null;
        [SerializeField]
        private RectTransform content = null;
        /// <summary> Height of one row of items, spacing included. </summary>
        [SerializeField]
        private float rowHeight = 0.0f;
        /// <summary> Space above the first row of the content. </summary>
        [SerializeField]
        private float topPadding = 0.0f;

        /// <summary>
        /// One buffer reused for GetWorldCorners, so no array is made per call.
        /// </summary>
        private readonly Vector3[] itemCorners = new Vector3[4];

        private RectTransform Viewport
        {
            get
            {
                // Falls back to this object's own RectTransform and keeps it.
                if (null == viewport)
                {
                    viewport = transform as RectTransform;
                }
                return viewport;
            }
        }

        /// <summary> True when some part of the item is inside the viewport. </summary>
        public bool IsItemVisible(RectTransform inItem)
        {
            if (null == inItem || null == Viewport)
            {
                return false;
            }

            // An inactive item counts as hidden wherever it is.
            if (!inItem.gameObject.activeInHierarchy)
            {
                return false;
            }

            Rect viewportRect = Viewport.rect;
            inItem.GetWorldCorners(itemCorners);

            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < itemCorners.Length; ++i)
            {
                // Corners are taken into viewport space, so a scaled or rotated item is tested by
                // the box around its four corners.
                Vector3 local = Viewport.InverseTransformPoint(itemCorners[i]);
                minX = Mathf.Min(minX, local.x);
                minY = Mathf.Min(minY, local.y);
                maxX = Mathf.Max(maxX, local.x);
                maxY = Mathf.Max(maxY, local.y);
            }

            // An item touching an edge counts as visible.
            return maxX >= viewportRect.xMin && minX <= viewportRect.xMax &&
                   maxY >= viewportRect.yMin && minY <= viewportRect.yMax;
        }

        /// <summary>
        /// The rows (0-based, end included) inside the viewport, from the scroll position of the content.
        /// Returns false when the helper has no content or row height to compute with.
        /// </summary>
        public bool GetVisibleItemRow(out bool isAllVisible, out int visibleRowStart, out int visibleRowEnd)
        {
            isAllVisible = false;
            visibleRowStart = 0;
            visibleRowEnd = 0;

            if (null == Viewport || null == content || rowHeight <= 0.0f)
            {
                return false;
            }

            float viewportHeight = Viewport.rect.height;
            float contentHeight = content.rect.height;
            // At least one row. Example: content 500, topPadding 20, rowHeight 100 gives Ceil(4.8)
            // = 5 rows.
            int rowCount = Mathf.Max(1, Mathf.CeilToInt((contentHeight - topPadding) / rowHeight));

            // Everything fits: rows 0 to rowCount - 1, whatever the scroll position.
            if (contentHeight <= viewportHeight)
            {
                isAllVisible = true;
                visibleRowEnd = rowCount - 1;
                return true;
            }

            // The content is anchored at the top: scrolling down moves it up.
            float scrolled = Mathf.Max(0.0f, content.anchoredPosition.y - topPadding);
            // Example: anchored y 270, topPadding 20 gives scrolled 250; with rowHeight 100 the
            // first row is 2.
            visibleRowStart = Mathf.Clamp(Mathf.FloorToInt(scrolled / rowHeight), 0, rowCount - 1);
            // With viewport 300, Floor(550 / 100) gives row 5; the last row may be only partly
            // shown.
            visibleRowEnd = Mathf.Clamp(Mathf.FloorToInt((scrolled + viewportHeight) / rowHeight), visibleRowStart, rowCount - 1);
            return true;
        }
    }
}
