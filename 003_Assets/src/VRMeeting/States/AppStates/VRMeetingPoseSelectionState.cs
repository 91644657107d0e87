/*
 * Lets the user pick a standing or sitting pose. On entry it spawns the pose menu at the shared
 * lobby menu position, hooks its two click callbacks, opens it and raises a page-in event. Either
 * click sets the HMD height from the avatar manager, then tears the menu down and picks the next
 * state. Teardown unhooks both callbacks, closes the menu, destroys its object 0.01 seconds later
 * and raises a page-out event with the same page name.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu;
using VRMeeting.NewLobby;
using VRMeeting.Users;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingPoseSelectionState : IState
    {
        private PoseSelectionMenuController poseSelectionMenuController;

        public override void EnterState()
        {
            GameObject poseSelectionMenuObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.poseSelectionMenuPrefab);
            poseSelectionMenuObject.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
            poseSelectionMenuObject.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;

            poseSelectionMenuController = poseSelectionMenuObject.GetComponent<PoseSelectionMenuController>();
            // The handlers are detached again in DestroyMenu, so a click after teardown no longer
            // reaches this state.
            poseSelectionMenuController.OnStandingPoseClickCallback += OnStandPoseClicked;
            poseSelectionMenuController.OnSittingPoseClickCallback += OnSitPoseClicked;

            poseSelectionMenuController.Open(null);

            EventBus.TriggerEvent(new UIPageInEvent("FTUE_PoseSelection"));
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void OnSitPoseClicked()
        {
            // Sitting uses the unscaled sit-pose height; the stand handler differs only in using
            // the stand-pose value.
            VRMeetingAvatarManager.instance.HMDHeightAdjuster.SetHMDHeight(
                VRMeetingAvatarManager.instance.UnscaledSitPoseHmdHeight);
            DestroyMenu();
            GoToNextState();
        }

        private void OnStandPoseClicked()
        {
            VRMeetingAvatarManager.instance.HMDHeightAdjuster.SetHMDHeight(
                VRMeetingAvatarManager.instance.UnscaledStandPoseHmdHeight);
            DestroyMenu();
            GoToNextState();
        }

        private void DestroyMenu()
        {
            poseSelectionMenuController.OnStandingPoseClickCallback -= OnStandPoseClicked;
            poseSelectionMenuController.OnSittingPoseClickCallback -= OnSitPoseClicked;
            poseSelectionMenuController.Close(null);
            GameObject.Destroy(poseSelectionMenuController.gameObject, 0.01f);

            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_PoseSelection", ""));
        }

        private void GoToNextState()
        {
            // Order matters: the NewLobby argument is checked before avatar data. For example,
            // with the argument present, a user who has saved avatar data still goes to
            // NewLobbyLandingState, not AvatarConfirmState. Without the argument, HasData leads to
            // AvatarConfirmState and any other status leads to AvatarHeadSelectionState.
            if (ExtendArgumentUtils.IsContainArgument(ExtendArgument.NewLobby))
            {
                GotoNewLobbyLandingState();
                return;
            }

            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus ==
                UserAvatarInfo.AvatarDataStatus.HasData)
            {
                GotoAvatarConfirmState();
                return;
            }

            GotoAvatarHeadSelectionState();
        }

        private void GotoNewLobbyLandingState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.NewLobbyLandingState));
        }

        private void GotoAvatarConfirmState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarConfirmState));
        }

        private void GotoAvatarHeadSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarHeadSelectionState));
        }
    }
}
