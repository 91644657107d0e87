/*
 * Runs the lobby's drop-down menu of avatar creator, recalibration, settings, edit height and sign
 * out buttons. It opens and closes the menu on the menu button event. It greys out and disables
 * the buttons during a room login or a meeting confirmation, and it hides the avatar creator
 * button while a personal space is chosen. Opening plays each button's ScaleUp trigger and shows
 * the root at once. Closing plays ScaleDown and hides the root after about 0.33 seconds in a
 * coroutine, which a later open cancels through isCloseingMenuBT. The click handlers forward to
 * bus events, a state change, the settings menu or the logout flow.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NewLobby.Events.UI;

namespace VRMeeting.NewLobby
{
    public class NewlobbyMenuBtnController : NewLobbyBaseController
    {
        [SerializeField] private GameObject menuBtnRoot;
        /// <summary>
        /// Shown at initial UI only on Focus or Hubble headsets.
        /// </summary>
        [SerializeField] private GameObject focusEditHeight;

        [SerializeField] private InteractButton avatarCreatorBtn;
        [SerializeField] private InteractButton recalibrationBtn;
        [SerializeField] private InteractButton settingsBtn;
        [SerializeField] private InteractButton editHeightBtn;
        [SerializeField] private InteractButton signOutBtn;

        [SerializeField] private Animator avatarCreatorAnimator;
        [SerializeField] private Animator recalibrationAnimator;
        [SerializeField] private Animator settingsAnimator;
        [SerializeField] private Animator editHeightAnimator;
        [SerializeField] private Animator signOutAnimator;

        /// <summary>
        /// Its alpha drops to 0.5 while the buttons are disabled.
        /// </summary>
        [SerializeField] private CanvasGroup canvasGroup;

        /// <summary>
        /// True while a close is pending; DisableMenuButton checks it after each frame and exits
        /// without hiding the root once it is cleared.
        /// </summary>
        private bool isCloseingMenuBT = false;

        protected override void OnEnabled()
        {
            EventBus.StartListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StartListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
        }

        protected override void OnDisabled()
        {
            EventBus.StopListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StopListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
        }

        protected override void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
            switch (theEvent.btnType)
            {
                case NewLobbyLandingBtnType.MenuBtn:
                    // A false status opens the menu, and a true status starts closing it.
                    if (!theEvent.currentBtnStatus)
                    {
                        StopCoroutine(DisableMenuButton());
                        // Clearing the flag is what ends a close still in progress: its next check
                        // exits before menuBtnRoot is deactivated.
                        isCloseingMenuBT = false;
                        TriggerAnimatorScaleUp();
                        menuBtnRoot.SetActive(true);
                        SetAllButtonEnable(true);
                    }
                    else if (theEvent.currentBtnStatus)
                    {
                        isCloseingMenuBT = true;
                        StartCoroutine(DisableMenuButton());
                    }
                    break;
                case NewLobbyLandingBtnType.LoginRoomBtn:
                    if (theEvent.currentBtnStatus)
                    {
                        // Buttons are toggled only while the menu is visible; a hidden menu gets
                        // its buttons enabled again by the open branch.
                        if (menuBtnRoot.activeInHierarchy)
                            SetAllButtonEnable(true);
                    }
                    else if (!theEvent.currentBtnStatus)
                    {
                        if (menuBtnRoot.activeInHierarchy)
                            SetAllButtonEnable(false);
                    }
                    break;
                case NewLobbyLandingBtnType.LobbyPersonalSpaceBtn:
                    // Hides the avatar creator button and the edit-height animator's object while
                    // a personal space is being chosen; CancelSelectPersonalSpaceBtn shows them
                    // again.
                    avatarCreatorBtn.gameObject.SetActive(false);
                    editHeightAnimator.gameObject.SetActive(false);
                    break;
                case NewLobbyLandingBtnType.CancelSelectPersonalSpaceBtn:
                    avatarCreatorBtn.gameObject.SetActive(true);
                    editHeightAnimator.gameObject.SetActive(true);
                    break;

            }
        }

        protected override void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
            // Every initial UI event begins with the menu closed.
            menuBtnRoot.SetActive(false);
            focusEditHeight.SetActive(NeedShowEditHeightIcon());
        }

        /// <summary>
        /// Both confirm events grey the visible menu; a later LoginRoomBtn event with a true status
        /// restores it.
        /// </summary>
        private void On2DUIConfirmClicked(UI2DRoomIdPasswordConfirmClickEvent nowEvent)
        {
            if (menuBtnRoot.activeInHierarchy)
                SetAllButtonEnable(false);
        }

        private void OnRecurrentMeetingConfirmClicked(RecurrentMeetingClickedConfirmEvent nowEvent)
        {
            if (menuBtnRoot.activeInHierarchy)
                SetAllButtonEnable(false);
        }

        private bool NeedShowEditHeightIcon()
        {
            // Only Focus and Hubble return true; every other device hides the edit-height focus
            // icon.
            VRHeadSetDevice device = VRSystem.instance.CurrentHeadSetDevice;
            if (device == VRHeadSetDevice.Focus || device == VRHeadSetDevice.Hubble)
                return true;

            return false;
        }

        private void TriggerAnimatorScaleUp()
        {
            // Each name must match a trigger parameter in the button's Animator.
            avatarCreatorAnimator.SetTrigger("ScaleUp");
            recalibrationAnimator.SetTrigger("ScaleUp");
            settingsAnimator.SetTrigger("ScaleUp");
            editHeightAnimator.SetTrigger("ScaleUp");
            signOutAnimator.SetTrigger("ScaleUp");
        }

        private void TriggerAnimatorScaleDown()
        {
            avatarCreatorAnimator.SetTrigger("ScaleDown");
            recalibrationAnimator.SetTrigger("ScaleDown");
            settingsAnimator.SetTrigger("ScaleDown");
            editHeightAnimator.SetTrigger("ScaleDown");
            signOutAnimator.SetTrigger("ScaleDown");
        }

        private void SetAllButtonEnable(bool active)
        {
            // Halved alpha is the visual cue, while SetBtnEnable turns interaction off.
            canvasGroup.alpha = active ? 1.0f : 0.5f;
            avatarCreatorBtn.SetBtnEnable(active);
            recalibrationBtn.SetBtnEnable(active);
            settingsBtn.SetBtnEnable(active);
            editHeightBtn.SetBtnEnable(active);
            signOutBtn.SetBtnEnable(active);
        }

        public void OnAvatarCreatorBtnClicked()
        {
            // This controller's own switch has no case for AvatarCreatorBtn or EditHeightBtn, so
            // other listeners handle them.
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.AvatarCreatorBtn, false));
        }

        public void OnReCalibrationBtnClicked()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RedoCalibrationState));
        }

        public void OnSettingBtnClicked()
        {
            // Reopens the last shown settings page, spawned to follow the user.
            PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.PreviousOpened, LaunchSettingsMenuMethod.Manually, PDSGlobalSettingsMenuController.SpawnPosType.FollowUser);
        }

        public void OnEditHeightBtnClicked()
        {
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.EditHeightBtn, false));
        }


        public void OnSignOutBtnClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            // The callback is set before the menu opens, so confirming logout quits through
            // DoAppllicationQuit.
            VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = DoAppllicationQuit;
            VRMeetingUserLoginManager.instance.OpenLogoutMenu();
        }

        private void DoAppllicationQuit()
        {
            VRMeetingErrorHandlingManager.instance.StopApplication();
        }

        IEnumerator DisableMenuButton()
        {
            float timer = 0;
            // ScaleDown starts at once, and the root is hidden only after the animation window.
            TriggerAnimatorScaleDown();
            // The timer rises before each yield, so at 60 fps the loop lasts about 20 frames (20 ×
            // 0.0167 ≈ 0.333 > 0.33).
            while (timer <= 0.33f)
            {
                timer += Time.deltaTime;
                yield return null;
                if (!isCloseingMenuBT)
                    yield break;

            }
            // Catches a reopen during the final frame, just before the root would be hidden.
            if (!isCloseingMenuBT)
                yield break;

            menuBtnRoot.SetActive(false);
        }
    }
}
