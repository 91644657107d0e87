/*
 * Runs the avatar head step of avatar setup: on entry it spawns a mirror and the head selection
 * menu, creates the user's own avatar if none exists, and in Non-VR mode confirms at once. The
 * menu controller reports clicks through callbacks that this state subscribes to when it opens the
 * menu. Each handler closes the menu and then asks for the next state by raising a
 * StateToChangeEvent on the EventBus. Back and "use app" also destroy the self avatar, while the
 * other exits keep it for the following step. ExitState only removes the mirror, so every handler
 * must close the menu itself.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.InputEvents.Components;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingAvatarHeadSelectionState : IState
    {
        /// <summary>
        /// Set by OpenAvatarHeadSelectionMenu and used by CloseAvatarHeadSelectionMenu to
        /// unsubscribe, close and destroy the menu object.
        /// </summary>
        private AvatarHeadSelectionMenuController avatarHeadSelectionMenuController;
        /// <summary>
        /// Spawned in EnterState and destroyed in ExitState.
        /// </summary>
        private GameObject mirror = null;

        /// <summary>
        /// True between EnterState and ExitState; SafeToRestartVoipMode reads it.
        /// </summary>
        bool isInSetupState;

        public override void EnterState()
        {
            isInSetupState = true;

            OpenMirror();
            OpenAvatarHeadSelectionMenu();

            // The avatar is only created when none exists, so coming back from the outfit or color
            // step keeps the avatar that is already built.
            if (VRMeetingAvatarManager.instance.SelfAvatar == null)
            {
                GenerateAvatar();
            }

            // This must run after the menu is opened, because OnConfirmClicked closes the menu
            // through avatarHeadSelectionMenuController.
            if (VRSystem.instance.IsNonVRMode)
            {
                // Automatically select confirm button if in Non-VR Mode.
                OnConfirmClicked();
            }
        }

        public override void ExitState()
        {
            isInSetupState = false;

            CloseMirror();
        }

        public override void UpdateState() { }

        private void GenerateAvatar()
        {
            int currentUserUsedAvatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;
            VRMeetingAvatarManager.instance.CreateSelfAvatar(currentUserUsedAvatarIndex, Vector3.zero, Quaternion.identity, false, false, false);
        }

        private void OpenMirror()
        {
            var mirrorPrefab = VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.avatarMirrorPrefab;
            // Same position and yaw as the selection menu, so the mirror and the menu spawn at one
            // spot.
            mirror = UnityEngine.Object.Instantiate(mirrorPrefab, new Vector3(0, 0, -2.827f), Quaternion.Euler(new Vector3(0, 180, 0)));
        }

        private void CloseMirror()
        {
            // Guards against ExitState running when no mirror was spawned.
            if (mirror != null)
            {
                UnityEngine.Object.Destroy(mirror);
            }
        }

        private void OpenAvatarHeadSelectionMenu()
        {
            var selectionMenu = UnityEngine.Object.Instantiate<GameObject>(VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarHeadSelectionMenuPrefab, new Vector3(0, 0, -2.827f), Quaternion.Euler(new Vector3(0, 180, 0)));
            avatarHeadSelectionMenuController = selectionMenu.GetComponent<AvatarHeadSelectionMenuController>();

            // Handlers are attached before Open, so clicks from the opened menu already reach this
            // state. Each one is removed again in CloseAvatarHeadSelectionMenu.
            avatarHeadSelectionMenuController.AvatarSelectedCallback += OnAvatarSelected;
            avatarHeadSelectionMenuController.UseAppClickedCallback += OnUseAppClicked;
            avatarHeadSelectionMenuController.ConfirmClickedCallback += OnConfirmClicked;
            avatarHeadSelectionMenuController.BackClickedCallback += OnBackClicked;
            avatarHeadSelectionMenuController.AvatarOutfitSelectedCallback += OnAvatarOutfitSelected;
            avatarHeadSelectionMenuController.AvatarColorSelectedCallback += OnAvatarColorSelected;

            avatarHeadSelectionMenuController.Open();

            EventBus.TriggerEvent(new UIPageInEvent("FTUE_AvatarSelection"));

            // Set avatar icon with main avatar.
            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus == VRMeeting.Users.UserAvatarInfo.AvatarDataStatus.HasData)
            {
                // The snapshot icon is only set when the stored snapshot status is HasData. The
                // second argument is true when the customized data's gender equals 1.
                avatarHeadSelectionMenuController.SetAvatarIcon(
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshot,
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData.gender == 1
                    );
            }

            int currentUserUsedAvatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;
            // Highlights the head the user currently has stored.
            avatarHeadSelectionMenuController.SelectOnHead(currentUserUsedAvatarIndex);
        }

        private void CloseAvatarHeadSelectionMenu()
        {
            // Unsubscribes the same six handlers before the menu object is destroyed, so the
            // controller keeps no references into this state.
            avatarHeadSelectionMenuController.AvatarSelectedCallback -= OnAvatarSelected;
            avatarHeadSelectionMenuController.UseAppClickedCallback -= OnUseAppClicked;
            avatarHeadSelectionMenuController.ConfirmClickedCallback -= OnConfirmClicked;
            avatarHeadSelectionMenuController.BackClickedCallback -= OnBackClicked;
            avatarHeadSelectionMenuController.AvatarOutfitSelectedCallback -= OnAvatarOutfitSelected;
            avatarHeadSelectionMenuController.AvatarColorSelectedCallback -= OnAvatarColorSelected;

            avatarHeadSelectionMenuController.Close();

            UnityEngine.Object.Destroy(avatarHeadSelectionMenuController.gameObject);

            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_AvatarSelection"));
        }

        private void DestroySelfAvatar()
        {
            VRMeetingAvatarManager.instance.DestroySelfAvatar();
        }

        private void OnAvatarSelected(int selectedAvatarIndex)
        {
            // Creator data is only reloaded when the index actually changes, so picking the
            // current head again leaves its data as it is. The index is still written and the
            // avatar rebuilt either way.
            if (selectedAvatarIndex != VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex)
            {
                VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarDataByAvatarIndex(selectedAvatarIndex);
            }
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = selectedAvatarIndex;
            GenerateAvatar();
        }

        private void OnAvatarOutfitSelected()
        {
            CloseAvatarHeadSelectionMenu();
            GotoAvatarOutfitSelectionState();
        }

        private void OnAvatarColorSelected()
        {
            CloseAvatarHeadSelectionMenu();
            GotoAvatarColorSelectionState();
        }

        private void OnUseAppClicked()
        {
            // Leaving for avatar-code entry drops the self avatar; a new one is created on a later
            // entry because EnterState finds SelfAvatar null.
            DestroySelfAvatar();
            CloseAvatarHeadSelectionMenu();
            GotoWaitForEnterAvatarCodeState();
        }

        private void OnConfirmClicked()
        {
            CloseAvatarHeadSelectionMenu();
            GotoAvatarOutfitSelectionState();
        }

        private void OnBackClicked()
        {
            DestroySelfAvatar();
            CloseAvatarHeadSelectionMenu();
            GotoCalibrationState();
        }

        private void GotoAvatarColorSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarColorSelectionState));
        }

        private void GotoWaitForEnterAvatarCodeState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitForEnterAvatarCodeState));
        }

        private void GotoAvatarOutfitSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarOutfitSelectionState));
        }

        private void GotoAvatarConfirmState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarConfirmState));
        }

        private void GotoCalibrationState()
        {
            // Despite the method name, this requests AvatarSetupState.
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarSetupState));
        }

        private void GotoWaitLoginState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitLoginState));
        }

        private bool SafeToRestartVoipMode(bool pauseStatus)
        {
            // True only while this state is active, a NativeAudioManager instance exists, the app
            // is not paused and VoIP mode is off.
            return this.isInSetupState == true && NativeAudioManager.instance != null && pauseStatus == false && !NativeAudioManager.instance.IsVoipMode();
        }
    }
}
