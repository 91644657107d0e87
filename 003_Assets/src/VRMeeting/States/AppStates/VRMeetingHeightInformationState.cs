using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Menu;
using VRMeeting.NewLobby;
using VRMeeting.SavedData;

namespace VRMeeting.States.AppStates
{
    // The user's height typed in the height information menu: it is the standing height, kept in the personal data.
    public class VRMeetingHeightInformationState : IState
    {
        private HeightInformationMenuController heightInformationMenuController;

        /// <summary>
        /// Each entry makes a new menu instance; ExitState destroys it, so this state owns one menu
        /// at a time.
        /// </summary>
        public override void EnterState()
        {
            Debug.Log("[VRMeetingHeightInformationState][EnterState]");
            GameObject menu = GameObject.Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.heightInformationMenuPrefab);
            menu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
            menu.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
            heightInformationMenuController = menu.GetComponent<HeightInformationMenuController>();
            float standingHeight = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData.standingHeight;
            // A standing height of 0 or below counts as never set, and the avatar manager's
            // default height is shown instead.
            heightInformationMenuController.SetUnitAndHeight(CalibrationUnit.Metric,
                standingHeight > 0 ? standingHeight : VRMeetingAvatarManager.DefaultUserHeight);
            // The back button is shown only when this state was reached from the new lobby.
            heightInformationMenuController.SetBackButtonActive(IsEditedFromNewLobby);
            heightInformationMenuController.ConfirmButtonCallback = OnHeightConfirmed;
            // Back takes the same route as confirm but keeps the saved height unchanged and sends
            // nothing to the server.
            heightInformationMenuController.BackButtonCallback = GotoNextState;
            heightInformationMenuController.Open();
        }

        public override void ExitState()
        {
            if (heightInformationMenuController != null)
            {
                // The controller is nulled after destroying, so a second ExitState does nothing.
                GameObject.Destroy(heightInformationMenuController.gameObject);
                heightInformationMenuController = null;
            }
        }

        public override void UpdateState()
        {
        }

        // Edited from the new lobby: go back to it, otherwise go on with the avatar setup.
        private static bool IsEditedFromNewLobby => VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.NewLobbyLandingState);

        private void OnHeightConfirmed(float heightMeters, CalibrationUnit unit)
        {
            // The avatar takes the new height before the personal data is written and saved, so
            // the server gets the value already in use.
            VRMeetingAvatarManager.instance.SetStandHeight(heightMeters);
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData.standingHeight = heightMeters;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            GotoNextState();
        }

        private void GotoNextState()
        {
            Debug.Log("[VRMeetingHeightInformationState][GotoNextState] from the new lobby: " + IsEditedFromNewLobby);
            EventBus.TriggerEvent(new StateToChangeEvent((int)(IsEditedFromNewLobby ? VRMeetingStateEnum.NewLobbyLandingState : VRMeetingStateEnum.PoseSelectionState)));
        }
    }
}
