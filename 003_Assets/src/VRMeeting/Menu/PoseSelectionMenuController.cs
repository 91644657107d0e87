using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Lets the user choose whether they stand or sit during meetings.
    /// </summary>
    public class PoseSelectionMenuController : MenuController
    {
        private PoseSelectionMenuView poseSelectionMenuView = null;

        public Action OnStandingPoseClickCallback { get; set; } = null;
        public Action OnSittingPoseClickCallback { get; set; } = null;

        /// <summary>
        /// If the view is not a PoseSelectionMenuView, the field stays null and OnEnable skips the
        /// text refresh.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            poseSelectionMenuView = view as PoseSelectionMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Texts are refreshed on every enable, so a language change made while hidden shows up.
        /// Focus and leave-focus events are paired by the game object name.
        /// </summary>
        private void OnEnable()
        {
            if (poseSelectionMenuView != null)
            {
                poseSelectionMenuView.ChangeLanguage();
            }
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        /// <summary>
        /// The select event fires before the callback. Callbacks may be unset, and then only the
        /// event is raised.
        /// </summary>
        public void OnStandingPoseButtonClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            OnStandingPoseClickCallback?.Invoke();
        }

        public void OnSittingPoseButtonClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            OnSittingPoseClickCallback?.Invoke();
        }
    }
}
