using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Menu.InteractionMenu
{
    /// <summary>
    /// A group of toggle buttons of which one at most is selected.
    /// </summary>
    public class ToggleGroupButtonCtrl : MonoBehaviour
    {
        [SerializeField] private Transform toggleBtnRoot = null;

        /// <summary>
        /// True: a click selects the clicked button at once. False: the owner selects it (SetSelectedToggleBtn), e.g. after a confirmation.
        /// </summary>
        public bool IsSwitchBtnDirectly { get; set; } = true;

        private readonly List<ToggleButtonCtrl> toggleBtns = new List<ToggleButtonCtrl>();
        private ToggleButtonCtrl selectedToggleBtn = null;

        public ToggleButtonCtrl SelectedToggleBtn
        {
            get { return selectedToggleBtn; }
        }

        /// <summary>
        /// Null and duplicate buttons are ignored. The button is reparented keeping its local
        /// transform values, starts unselected, and has its click callback replaced, so only this
        /// group receives its clicks.
        /// </summary>
        public void AddToggleBtn(ToggleButtonCtrl toggleBtn)
        {
            if (toggleBtn == null || toggleBtns.Contains(toggleBtn))
            {
                return;
            }

            toggleBtn.transform.SetParent(toggleBtnRoot != null ? toggleBtnRoot : transform, false);
            toggleBtn.SetSelected(false);
            toggleBtn.OnToggleBtnClick = OnToggleBtnClick;
            toggleBtns.Add(toggleBtn);
        }

        /// <summary>
        /// Destroys the button objects rather than just forgetting them; Destroy completes at the
        /// end of the frame.
        /// </summary>
        public void RemoveAllToggleBtns()
        {
            foreach (var toggleBtn in toggleBtns)
            {
                if (toggleBtn != null)
                {
                    Destroy(toggleBtn.gameObject);
                }
            }
            toggleBtns.Clear();
            selectedToggleBtn = null;
        }

        public void SetSelectedToggleBtn(ToggleButtonCtrl toggleBtn)
        {
            // Passing null or a button outside the group clears the selection and leaves every
            // button unselected.
            selectedToggleBtn = toggleBtns.Contains(toggleBtn) ? toggleBtn : null;
            foreach (var btn in toggleBtns)
            {
                if (btn != null)
                {
                    btn.SetSelected(btn == selectedToggleBtn);
                }
            }
        }

        private void OnToggleBtnClick(ToggleButtonCtrl toggleBtn)
        {
            if (IsSwitchBtnDirectly)
            {
                SetSelectedToggleBtn(toggleBtn);
            }
        }
    }
}
