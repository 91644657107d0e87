using UnityEngine;

using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// The up/down buttons beside a scroll bar: enabled only while the bar can still move that way.
    /// </summary>
    public class ScrollBarButtonHelper : MonoBehaviour
    {
        [SerializeField] private IScrollBarHelper scrollBarHelper;
        [SerializeField] private InteractButton scrollUpBtn;
        [SerializeField] private InteractButton scrollDownBtn;

        private bool isEnable = true;

        public void RefreshScrollButton()
        {
            // Without a bar helper the value is 0, so the up button stays off and the down button
            // follows isEnable.
            float value = scrollBarHelper != null ? scrollBarHelper.GetScrollValue() : 0f;

            if (scrollUpBtn != null)
            {
                // At 0 the bar is at its start and up is off. At 1 down is off. While isEnable is
                // false, both are off.
                scrollUpBtn.SetBtnEnable(isEnable && value > 0f);
            }

            if (scrollDownBtn != null)
            {
                scrollDownBtn.SetBtnEnable(isEnable && value < 1f);
            }
        }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public void SetEnable(bool inEnable)
        {
            isEnable = inEnable;
            // The buttons are refreshed at once so the change shows without waiting for a scroll.
            RefreshScrollButton();
        }
    }
}
