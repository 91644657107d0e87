using System;
using UnityEngine;

namespace VRMeeting.Menu.InteractionMenu
{
    /// <summary>
    /// One button of a ToggleGroupButtonCtrl: shows a selected or unselected look and reports its clicks to the group.
    /// </summary>
    public class ToggleButtonCtrl : MonoBehaviour
    {
        [SerializeField] private InteractButton button = null;
        [SerializeField] private GameObject selectedStateObj = null;
        [SerializeField] private GameObject unselectedStateObj = null;

        /// <summary> Called when the button is clicked. </summary>
        public Action<ToggleButtonCtrl> OnToggleBtnClick;

        private bool isSelected = false;

        public bool IsSelected
        {
            get { return isSelected; }
        }

        /// <summary>
        /// Falls back to an InteractButton on the same object. The listener is on press-up, so a
        /// click counts on release. UpdateView shows the unselected look before any group sets the
        /// state.
        /// </summary>
        private void Awake()
        {
            if (button == null)
            {
                button = GetComponent<InteractButton>();
            }
            if (button != null)
            {
                button.OnPressedUpEvent.AddListener(OnBtnClick);
            }
            UpdateView();
        }

        /// <summary>
        /// Removes the listener added in Awake.
        /// </summary>
        private void OnDestroy()
        {
            if (button != null)
            {
                button.OnPressedUpEvent.RemoveListener(OnBtnClick);
            }
        }

        public void SetSelected(bool selected)
        {
            isSelected = selected;
            UpdateView();
        }

        /// <summary>
        /// Let the button be clicked or not (e.g. when it is scrolled out of view).
        /// </summary>
        public void SetEnable(bool isEnable)
        {
            if (button != null)
            {
                button.SetColliderEnable(isEnable);
            }
        }

        private void OnBtnClick()
        {
            // Does not change the selection itself; the group decides.
            OnToggleBtnClick?.Invoke(this);
        }

        private void UpdateView()
        {
            if (selectedStateObj != null)
            {
                selectedStateObj.SetActive(isSelected);
            }
            if (unselectedStateObj != null)
            {
                unselectedStateObj.SetActive(!isSelected);
            }
        }
    }
}
