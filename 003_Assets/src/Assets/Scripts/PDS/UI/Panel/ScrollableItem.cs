using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// An item of a scroll list that knows whether it is inside the list's viewport: items scrolled out of sight are told
    /// so (SetItemVisible) and can turn off their buttons.
    /// </summary>
    public abstract class ScrollableItem : MonoBehaviour
    {
        protected bool isVisible = true;

        public bool IsVisible
        {
            get { return isVisible; }
        }

        /// <summary> Checks the item against the viewport of its list and tells the item when that changed. </summary>
        public void UpdateVisibility(RectTransform viewport)
        {
            RectTransform itemRect = transform as RectTransform;
            if (null == viewport || null == itemRect)
            {
                return;
            }
            bool visible = GetWorldRect(viewport).Overlaps(GetWorldRect(itemRect));
            if (visible != isVisible)
            {
                isVisible = visible;
                SetItemVisible(visible);
            }
        }

        protected abstract void SetItemVisible(bool isVisible);

        private static Rect GetWorldRect(RectTransform rectTransform)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            return Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
        }
    }
}
