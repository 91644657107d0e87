/*
 * Shows a dialog card whose text and buttons are driven by localization keys, and hands the
 * confirm and "not now" clicks to callbacks supplied by the caller. Almost every public method
 * forwards to the view set in SetMenuView, so that must run before any setter or before OnEnable.
 * Each frame the card is either moved in front of the player by the front-menu manager or turned
 * in place to face the head camera. While enabled it announces menu focus and re-localizes its
 * view whenever the language setting changes; disabling it announces leaving focus and
 * unsubscribes.
 */
using UnityEngine;
using System;
using VRMeeting.Common;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.UI;

namespace VRMeeting.Menu
{
    public class SurvivalGuideDialogMenuController : MenuController
    {

        /// <summary>
        /// Assigned only by an `as` cast in SetMenuView, so a view of any other type leaves it null
        /// and every forwarding method would then throw.
        /// </summary>
        protected SurvivalGuideDialogMenuView churchTutorialCardMenuView;
        /// <summary>
        /// Null means the confirm click does nothing; each call to the setter replaces the previous
        /// callback.
        /// </summary>
        private Action confirmedCallback;
        private Action notNowCallback;
        /// <summary>
        /// Chooses between the two per-frame placement modes in Update.
        /// </summary>
        private bool alwaysMoveInFrontOfPlayer = false;

        private void Update()
        {
            if (alwaysMoveInFrontOfPlayer)
            {
                // Called every frame with this transform and a delay argument of 1.0, instead of
                // the look-at rotation below.
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, 1.0f);
            }
            else
            {
                UpdateLookAtUser();
            }
        }
        protected override void SetMenuView(MenuView view)
        {
            churchTutorialCardMenuView = view as SurvivalGuideDialogMenuView;
        }

        protected override void CreateMenuModel() { }

        /// <summary>
        /// Turns the card so its forward axis points away from the head camera, then keeps only
        /// yaw. For example, with the head at (0,1.6,0) and the card at (0,1,2), the direction is
        /// (0,-0.6,2), which would tilt the card downward. Zeroing pitch and roll leaves it upright
        /// with yaw 0.
        /// </summary>
        private void UpdateLookAtUser()
        {
            Vector3 pos = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            Vector3 dir = transform.position - pos;
            transform.LookAt(transform.position + dir);

            var rot = transform.rotation.eulerAngles;
            transform.rotation = Quaternion.Euler(0, rot.y, 0);
        }

        public void SetConfirmedCallback(Action confirmedCallback)
        {
            this.confirmedCallback = confirmedCallback;
        }

        public void SetNotNowCallback(Action notNowCallback)
        {
            this.notNowCallback = notNowCallback;
        }

        public void SetTitle(string localizationKey)
        {
            churchTutorialCardMenuView.SetTitle(localizationKey);
        }

        public void SetSubtitle(string localizationKey)
        {
            churchTutorialCardMenuView.SetSubtitle(localizationKey);
        }

        public void SetMessage(string localizationKey)
        {
            churchTutorialCardMenuView.SetMessage(localizationKey);
        }

        public void SetButtonText(string localizationKey)
        {
            churchTutorialCardMenuView.SetButtonText(localizationKey);
        }

        public void SetNotNowButtonText(string localizationKey)
        {
            churchTutorialCardMenuView.SetNotNowButtonText(localizationKey);
        }

        public void ShowSubtitle()
        {
            churchTutorialCardMenuView.ShowSubtitle();
        }

        public void HideSubtitle()
        {
            churchTutorialCardMenuView.HideSubtitle();
        }

        public void ShowButton()
        {
            churchTutorialCardMenuView.ShowButton();
        }

        public void HideButton()
        {
            churchTutorialCardMenuView.HideButton();
        }

        public void ShowNotNowButton()
        {
            churchTutorialCardMenuView.ShowNotNowButton();
        }

        public void HideNotNowButton()
        {
            churchTutorialCardMenuView.HideNotNowButton();
        }

        protected virtual void OnEnable()
        {
            CommonComponent.EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent(this.gameObject.name));
            CommonComponent.EventBus.StartListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            // Refreshes text at once, because a language change made while the card was disabled
            // raised no event here.
            churchTutorialCardMenuView.ChangeLanguage();
        }

        protected virtual void OnDisable()
        {
            CommonComponent.EventBus.TriggerEvent<MenuLeaveFocusEvent>(new MenuLeaveFocusEvent(this.gameObject.name));
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnLanguageSettingsChanged(Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            // Other settings changes are ignored; only the language item triggers a
            // re-localization.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                churchTutorialCardMenuView.ChangeLanguage();
            }
        }

        public void OnConfirmButtonClicked()
        {
            if (confirmedCallback != null)
            {
                confirmedCallback();
            }
        }

        public void OnNotNowButtonClicked()
        {
            if (notNowCallback != null)
            {
                notNowCallback();
            }
        }

        public void SetAlwaysMoveInFrontOfPlayer(bool follow)
        {
            this.alwaysMoveInFrontOfPlayer = follow;
        }
    }
}
