using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A 3D scroll bar that the controllers drag; the value runs from 0 (start) to 1 (end).
    /// </summary>
    public abstract class IScrollBarHelper : MonoBehaviour
    {
        public abstract void SetScrollValue(float inVal);

        public abstract float GetScrollValue();

        // Lays the bar and its content out again for the current value (after the content changed).
        public virtual void RefreshScrollBar()
        {
            // Re-applying the current value makes the subclass lay everything out again without
            // moving the scroll position.
            SetScrollValue(GetScrollValue());
        }
    }
}
