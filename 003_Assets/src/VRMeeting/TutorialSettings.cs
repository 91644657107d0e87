/*
 * Runs a tutorial settings panel with two toggles, one for always showing the tutorial and one for
 * demo mode, plus a full reset of the user's saved data that ends by stopping the application.
 * Each toggle flips a flag in the saved settings, plays the knob animation and keeps a waiting
 * overlay up for half a second. A reset, and switching demo mode off, both need confirmation from
 * one confirm-or-cancel menu, created on first use under confirmOrCancelMessageMenuRoot and reused
 * afterwards. Once confirmed, Reset clears and saves the data and unregisters the avatar with a
 * web request when the user has avatar data. OnResetComplete then stops the application.
 */
namespace VRMeeting
{
    using System;
    using System.Collections;
    using UnityEngine;
    using VRMeeting.Menu;
    using VRMeeting.Session;
    using VRMeeting.UI;

    public class TutorialSettings : MonoBehaviour
    {
        [SerializeField]
        private ToggleKnob alwaysOnToggleKnob;
        [SerializeField]
        private ToggleKnob demoModeToggleKnob;
        [SerializeField]
        private GameObject demoModeUiObj;
        [SerializeField]
        private Transform confirmOrCancelMessageMenuRoot;
        [SerializeField]
        private GameObject waitForRequestObj;

        private bool isWaitingForReset = false;
        private CommonConfirmMessageMenuController confirmOrCancelMessageMenuController;

        public void OnResetClicked()
        {
            this.OpenConfirmOrCancelMessageMenu(this.OnResetConfirmed);
        }

        /// <summary>
        /// Confirm path for switching demo mode off: the flag is flipped and the knob animated,
        /// then the reset runs. Turning demo mode off therefore also resets the data and stops the
        /// application.
        /// </summary>
        private void OnDemoModeToggleOffConfirmed()
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode = !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;
            demoModeToggleKnob.TriggerAnim();
            this.OnResetConfirmed();
        }

        /// <summary>
        /// Reset starts first and the menu is closed right after, while the unregister request may
        /// still be pending.
        /// </summary>
        public void OnResetConfirmed()
        {
            this.Reset();

            this.confirmOrCancelMessageMenuController.Close();
        }

        /// <summary>
        /// The cleared data is saved before the avatar branch. Both branches end in
        /// OnResetComplete, which stops the application.
        /// </summary>
        public void Reset()
        {
            // Reset all data
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.Reset();
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();

            // Unregister avatar key and tellemex
            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus == Users.UserAvatarInfo.AvatarDataStatus.HasData)
            {
                this.UnRegisterAvatarKeyAndTellemex();
            }
            else
            {
                this.OnResetComplete();
            }
        }

        /// <summary>
        /// Set as the cancel callback for both the reset and the demo-mode confirmation. Either
        /// cancel hides the overlay shown when the menu opened and leaves every setting unchanged.
        /// </summary>
        public void OnResetCancel()
        {
            this.isWaitingForReset = false;
            this.waitForRequestObj.SetActive(false);

            this.confirmOrCancelMessageMenuController.Close();
        }

        public void OnAlwaysShowToggleClicked()
        {
            this.StartCoroutine(this.ToggleAlwaysShowCoroutine());
        }

        public void OnDemoModeToggleClicked()
        {
            this.StartCoroutine(this.ToggleDemoModeCoroutine());
        }

        /// <summary>
        /// The knob is synced only when the object ends up active; hiding it leaves the knob as it
        /// was.
        /// </summary>
        public void ToggleDemoModeUiObj()
        {
            this.demoModeUiObj.SetActive(!this.demoModeUiObj.activeInHierarchy);

            if(this.demoModeUiObj.activeInHierarchy)
            {
                this.demoModeToggleKnob.SetValue(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode);
            }
        }

        private IEnumerator ToggleAlwaysShowCoroutine()
        {
            waitForRequestObj.SetActive(true);

            // The flag flips relative to its stored value, not to the knob's position. OnEnable
            // and ToggleDemoModeUiObj sync the knobs from storage.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.alwaysShowTutorial = !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.alwaysShowTutorial;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            this.alwaysOnToggleKnob.TriggerAnim();

            yield return new WaitForSeconds(0.5f);

            waitForRequestObj.SetActive(false);
        }

        private IEnumerator ToggleDemoModeCoroutine()
        {
            waitForRequestObj.SetActive(true);

            // Only switching demo mode off asks for confirmation. yield break leaves the overlay
            // up until the menu's confirm or cancel path hides it.
            if (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode)
            {
                this.OpenConfirmOrCancelMessageMenu(this.OnDemoModeToggleOffConfirmed);

                yield break;
            }
            else
            {
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode = !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;
                demoModeToggleKnob.TriggerAnim();
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();

                yield return new WaitForSeconds(0.5f);

                waitForRequestObj.SetActive(false);
            }
        }

        /// <summary>
        /// The overlay stays up until OnResetCancel or OnResetComplete hides it. Both callbacks and
        /// the message are set again on every call, because the same menu instance serves both the
        /// reset and the demo-mode prompts.
        /// </summary>
        private void OpenConfirmOrCancelMessageMenu(Action confirmedCallback)
        {
            this.isWaitingForReset = true;
            this.waitForRequestObj.SetActive(true);

            if (this.confirmOrCancelMessageMenuController == null)
            {
                var confirmOrCancelMessageMenu = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmOrCancelMessageMenuPrefab, this.confirmOrCancelMessageMenuRoot);
                this.confirmOrCancelMessageMenuController = confirmOrCancelMessageMenu.GetComponent<CommonConfirmMessageMenuController>();
            }

            if (this.confirmOrCancelMessageMenuController != null)
            {
                this.confirmOrCancelMessageMenuController.SetConfirmedCallback(confirmedCallback);
                this.confirmOrCancelMessageMenuController.SetCanceledCallback(this.OnResetCancel);
                this.confirmOrCancelMessageMenuController.SetMessage("STRING_Setting_ConfirmMsg_TutorialReset");
                this.confirmOrCancelMessageMenuController.Open();
            }
        }

        private void OnEnable()
        {
            this.alwaysOnToggleKnob.SetValue(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.alwaysShowTutorial);
            this.demoModeToggleKnob.SetValue(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode);
        }

        private void UnRegisterAvatarKeyAndTellemex()
        {
            var webServiceHelper = new VrMeetingWebServiceHelper();
            RetrieveUserAvatarInputData inputData = new RetrieveUserAvatarInputData();
            inputData.TellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            // Success and failure both end in OnResetComplete; a failed unregister is only logged
            // and the reset still finishes.
            webServiceHelper.UnRegisterAvatarKeyAndTellemexRequest(inputData, (string successMessage) =>
            {
                Debug.Log("[Reset] UnRegisterAvatarKeyAndTellemexRequest success");
                this.OnResetComplete();
            }, (string failMessage) =>
            {
                Debug.LogError("[Reset] UnRegisterAvatarKeyAndTellemexRequest fail: " + failMessage);
                this.OnResetComplete();
            });
        }

        /// <summary>
        /// Last step of every reset path.
        /// </summary>
        private void OnResetComplete()
        {
            // Quit the application
            this.isWaitingForReset = false;
            this.waitForRequestObj.SetActive(false);

            VRMeetingErrorHandlingManager.instance.StopApplication();
        }
    }
}
