using System;
using UnityEngine;
using VRMeeting.Events.UI;
using CommonComponent;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Class for determining uiview controller.
    /// </summary>
    public class ConfirmMessageMenuController : MenuController
    {
        /// <summary>
        /// Set by SetMenuView; SetMessage and OnEnable use it, so the assigned view must be a
        /// ConfirmMessageMenuView.
        /// </summary>
        private ConfirmMessageMenuView confirmMessageMenuView; // View Class

        /// <summary>
        /// Holds only one callback: each call to SetConfirmedCallback replaces the previous one,
        /// and null makes confirm do nothing.
        /// </summary>
        private Action confirmedCallback; // Callback function  for confirm button clicked.

        /// <summary>
        /// Function for assigning a uiview to MenuController.
        /// </summary>
        /// <param name="view">uiview to be assigned.</param>
        protected override void SetMenuView(MenuView view)
        {
            // The cast gives null for any other MenuView subclass.
            confirmMessageMenuView = view as ConfirmMessageMenuView;
        }

        /// <summary>
        /// Function for new MenuModel.
        /// </summary>
        protected override void CreateMenuModel()
        {

        }

        /// <summary>
        /// Set confirmCallback
        /// </summary>
        /// <param name="confirmedCallback">Callback for confirm button clicked.</param>
        public void SetConfirmedCallback(Action confirmedCallback)
        {
            this.confirmedCallback = confirmedCallback;
        }

        /// <summary>
        /// set Set confirm message local key
        /// </summary>
        /// <param name="localizationKey">The localization key of the confirm message text.</param>
        public void SetMessage(string localizationKey)
        {
            confirmMessageMenuView.SetMessage(localizationKey);
        }

        private void OnEnable()
        {
            // Re-reads the stored key every time the menu is shown, so the text follows the
            // current language.
            confirmMessageMenuView.ChangeLanguage();
            
            // Focus and leave-focus events carry the GameObject name, so they pair up by name.
            EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent(gameObject.name));
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent<MenuLeaveFocusEvent>(new MenuLeaveFocusEvent(gameObject.name));
        }
        
        /// <summary>
        /// The function which will be called confirm button clicked
        /// </summary>
        public void OnConfirmButtonClicked()
        {
            // Callback confirmedCallback
            if (confirmedCallback != null)
            {
                confirmedCallback();
            }
        }

        /// <summary>
        /// The function which will control confirm message always follow user head or not
        /// </summary>
        /// <param name="isFollow">Follow user or not.</param>
        public void AlwaysFollowUser(bool isFollow, Vector3 worldPos)
        {
            // Without a CameraRigTracker on this object the call does nothing.
            CameraRigTracker tracker = GetComponent<CameraRigTracker>();
            if(tracker != null)
            {
                tracker.enabled = isFollow;
                // The world position is set whether following is turned on or off, and then the
                // menu is turned to face the HMD.
                tracker.SetWorldPosition(worldPos);
                MenuUtil.FaceHmd(transform, Vector3.up);
            }
        }
    }
}
