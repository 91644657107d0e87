using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// An item of a scroll list: items scrolled out of sight are told so (SetItemVisible) and can turn off their buttons.
    /// </summary>
    public abstract class ScrollableItem : MonoBehaviour
    {
        /// <summary>
        /// Starts true, so an item counts as visible until a subclass changes it.
        /// </summary>
        protected bool isVisible = true;

        public bool IsVisible
        {
            get { return isVisible; }
        }

        protected abstract void SetItemVisible(bool isVisible);
    }
}
