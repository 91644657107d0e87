/*
 * Lets the user choose between a custom and a preset avatar before setup continues. In non-VR mode
 * no menu is built and the preset path runs at once. Otherwise EnterState creates the menu, wires
 * its two callbacks to this state and reports a page-in telemetry event. Each choice moves on by
 * posting a StateToChangeEvent on the EventBus rather than switching states directly. ExitState
 * later unhooks, closes and destroys the menu.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingSelectAvatarSetupWayState : IState
    {
        private AvatarSetupWayMenuController avatarSetupWayMenuController;

        public override void EnterState()
        {
            // In non-VR mode the controller field stays null, so CloseAvatarSetupWayMenu skips its
            // cleanup and no page-out event is reported.
            if (VRSystem.instance.IsNonVRMode)
            {
                OnPresetAvatarSelected();
                return;
            }
            OpenAvatarSetupWayMenu();
        }

        public override void ExitState()
        {
            CloseAvatarSetupWayMenu();
        }

        public override void UpdateState()
        {
        }

        private void OpenAvatarSetupWayMenu()
        {
            // The menu is spawned at z = -2.827 and turned 180 degrees about the vertical axis;
            // the state owns this instance until CloseAvatarSetupWayMenu destroys it.
            GameObject menuObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.avatarSetupWayMenuPrefab, new Vector3(0f, 0f, -2.827f), Quaternion.Euler(180f * Vector3.up));
            avatarSetupWayMenuController = menuObject.GetComponent<AvatarSetupWayMenuController>();

            avatarSetupWayMenuController.CustomAvatarSelectedCallback += OnCustomAvatarSelected;
            avatarSetupWayMenuController.PresetAvatarSelectedCallback += OnPresetAvatarSelected;

            avatarSetupWayMenuController.Open(null);

            // Report UIPageIn event after setupWayMenu opened. 
            EventBus.TriggerEvent(new UIPageInEvent("FTUE_AvatarSetupWay"));
        }

        private void CloseAvatarSetupWayMenu()
        {
            // Unity's object truth test is false both for a field never assigned and for a
            // destroyed controller.
            if (avatarSetupWayMenuController)
            {
                // Handlers are detached before the object is destroyed, so the destroyed menu's
                // delegates no longer point at this state.
                avatarSetupWayMenuController.CustomAvatarSelectedCallback -= OnCustomAvatarSelected;
                avatarSetupWayMenuController.PresetAvatarSelectedCallback -= OnPresetAvatarSelected;

                avatarSetupWayMenuController.Close(null);
                GameObject.Destroy(avatarSetupWayMenuController.gameObject);

                // Report UIPageOut event after setupWayMenu closed. 
                EventBus.TriggerEvent(new UIPageOutEvent("FTUE_AvatarSetupWay", ""));
            }
        }

        private void OnCustomAvatarSelected()
        {
            Debug.Log("[VRMeetingSelectAvatarSetupWayState::OnCustomAvatarClicked]");
            // The custom path sets the index to -1 and points the in-use avatar data at the
            // customized data together, then goes on to ask for an avatar code.
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = -1;
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData;
            GotoWaitForEnterAvatarCodeState();
        }

        private void OnPresetAvatarSelected()
        {
            Debug.LogError("[VRMeetingSelectAvatarSetupWayState::OnPresetAvatarClicked] The function is empty!!!");
            GotoCheckCalibrationDataState();
        }

        private void GotoWaitForEnterAvatarCodeState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitForEnterAvatarCodeState));
        }

        private void GotoCheckCalibrationDataState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.CheckCalibrationDataState));
        }
    }
}
