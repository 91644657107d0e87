/*
 * Runs the avatar head selection step. On entry it spawns a mirror and the head menu at the same
 * pose and creates the local user's avatar if none exists. In non-VR mode it confirms at once, so
 * the step is skipped. The menu's navigation callbacks each unsubscribe and destroy the menu,
 * sometimes destroy the self avatar, and then raise a StateToChangeEvent on the EventBus. The
 * mirror is not touched by those handlers and stays until ExitState destroys it. isInSetupState is
 * true only between EnterState and ExitState.
 */
using CommonComponent;
using VRMeeting.Events.AppEvents;
using UnityEngine;
using VRMeeting;
using VRMeeting.Menu;
using VRMeeting.Users;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.States.AppStates
{
	public class VRMeetingNewLobbyAvatarHeadSelectionState : IState
	{
		/// <summary>
		/// Set by OpenAvatarHeadSelectionMenu. CloseAvatarHeadSelectionMenu reads it to remove the
		/// same handlers and destroy the menu's GameObject.
		/// </summary>
		private AvatarHeadSelectionMenuController avatarHeadSelectionMenuController;

		private GameObject mirror;

		private bool isInSetupState;

		public override void EnterState()
		{
			isInSetupState = true;
			OpenMirror();
			OpenAvatarHeadSelectionMenu();
			// The avatar is built from the saved AvatarIndex only when none exists, so entering
			// again while one is alive does not create a second one.
			if (VRMeetingAvatarManager.instance.SelfAvatar == null)
			{
				GenerateAvatar();
			}
			// Confirming here closes the menu that was just opened and raises the next state
			// change while still inside EnterState.
			if (VRSystem.instance.IsNonVRMode)
			{
				OnConfirmClicked();
			}
		}

		public override void ExitState()
		{
			// Clears the flag read by SafeToRestartVoipMode.
			isInSetupState = false;
			CloseMirror();
		}

		public override void UpdateState()
		{
		}

		private void GenerateAvatar()
		{
			int avatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;
			VRMeetingAvatarManager.instance.CreateSelfAvatar(avatarIndex, Vector3.zero, Quaternion.identity, false, false, false);
		}

		private void OpenMirror()
		{
			GameObject avatarMirrorPrefab = VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarMirrorPrefab;
			// The mirror sits at z = -2.827 and is turned 180 degrees about Y. The head menu is
			// spawned with exactly the same position and rotation.
			mirror = UnityEngine.Object.Instantiate(avatarMirrorPrefab, new Vector3(0f, 0f, -2.827f), Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		}

		private void CloseMirror()
		{
			// The guard makes ExitState harmless when no mirror was created.
			if (mirror != null)
			{
				UnityEngine.Object.Destroy(mirror);
			}
		}

		private void OpenAvatarHeadSelectionMenu()
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarHeadSelectionMenuPrefab, new Vector3(0f, 0f, -2.827f), Quaternion.Euler(new Vector3(0f, 180f, 0f)));
			avatarHeadSelectionMenuController = gameObject.GetComponent<AvatarHeadSelectionMenuController>();
			// Every += here has a matching -= in CloseAvatarHeadSelectionMenu. Keep the two lists
			// in step when adding or removing a callback.
			avatarHeadSelectionMenuController.AvatarSelectedCallback += OnAvatarSelected;
			avatarHeadSelectionMenuController.UseAppClickedCallback += OnUseAppClicked;
			avatarHeadSelectionMenuController.ConfirmClickedCallback += OnConfirmClicked;
			if (IsStu())
			{
				avatarHeadSelectionMenuController.BackClickedCallback += OnCustomAvatarClicked;
			}
			else
			{
				avatarHeadSelectionMenuController.BackClickedCallback += OnCustomAvatarClicked;
			}
			avatarHeadSelectionMenuController.AvatarOutfitSelectedCallback += OnAvatarOutfitSelected;
			avatarHeadSelectionMenuController.AvatarColorSelectedCallback += OnAvatarColorSelected;
			avatarHeadSelectionMenuController.Open(null);
			EventBus.TriggerEvent(new UIPageInEvent("FTUE_AvatarSelection"));
			// The icon is set only when a snapshot has data. The second argument is true when the
			// customized avatar's gender equals 1.
			if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus == UserAvatarInfo.AvatarDataStatus.HasData)
			{
				avatarHeadSelectionMenuController.SetAvatarIcon(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshot, VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData.gender == 1);
			}
			int avatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;
			// Highlights the head button for the stored AvatarIndex, so the menu opens on the
			// current choice.
			avatarHeadSelectionMenuController.SelectOnHead(avatarIndex);
		}

		/// <summary>
		/// Each navigation handler calls this before raising its state change. It removes the
		/// handlers, closes and destroys the menu, and sends the page-out event that matches the
		/// page-in sent when the menu opened.
		/// </summary>
		private void CloseAvatarHeadSelectionMenu()
		{
			avatarHeadSelectionMenuController.AvatarSelectedCallback -= OnAvatarSelected;
			avatarHeadSelectionMenuController.UseAppClickedCallback -= OnUseAppClicked;
			avatarHeadSelectionMenuController.ConfirmClickedCallback -= OnConfirmClicked;
			if (IsStu())
			{
				avatarHeadSelectionMenuController.BackClickedCallback -= OnCustomAvatarClicked;
			}
			else
			{
				avatarHeadSelectionMenuController.BackClickedCallback -= OnCustomAvatarClicked;
			}
			avatarHeadSelectionMenuController.AvatarOutfitSelectedCallback -= OnAvatarOutfitSelected;
			avatarHeadSelectionMenuController.AvatarColorSelectedCallback -= OnAvatarColorSelected;
			avatarHeadSelectionMenuController.Close(null);
			UnityEngine.Object.Destroy(avatarHeadSelectionMenuController.gameObject);
			EventBus.TriggerEvent(new UIPageOutEvent("FTUE_AvatarSelection", ""));
		}

		private void DestroySelfAvatar()
		{
			VRMeetingAvatarManager.instance.DestroySelfAvatar();
		}

		private void OnAvatarSelected(int selectedAvatarIndex)
		{
			Debug.LogError("[VRMeetingNewLobbyAvatarHeadSelectionState::OnAvatarSelected] The function is empty!!!");
		}

		private void OnAvatarOutfitSelected()
		{
			CloseAvatarHeadSelectionMenu();
			GotoNewLobbyAvatarOutfitSelectionState();
		}

		private void OnAvatarColorSelected()
		{
			CloseAvatarHeadSelectionMenu();
			GotoNewLobbyAvatarColorSelectionState();
		}

		private void OnUseAppClicked()
		{
			// This path destroys the self avatar, while the outfit and colour paths keep it.
			DestroySelfAvatar();
			CloseAvatarHeadSelectionMenu();
			GotoNewLobbyWaitForEnterAvatarCodeState();
		}

		private void OnConfirmClicked()
		{
			// The menu is closed before the avatar info is saved. The target is then
			// WaitLoginState if that state has been visited, and the landing state otherwise.
			CloseAvatarHeadSelectionMenu();
			SaveAvatarInfo();
			if (VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitLoginState))
			{
				GotoWaitLoginState();
			}
			else
			{
				GotoNewLobbyLandingState();
			}
		}

		private void OnCancelClicked()
		{
			DestroySelfAvatar();
			CloseAvatarHeadSelectionMenu();
			if (VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitLoginState))
			{
				GotoWaitLoginState();
			}
			else
			{
				GotoNewLobbyLandingState();
			}
		}

		private void OnCustomAvatarClicked()
		{
			DestroySelfAvatar();
			CloseAvatarHeadSelectionMenu();
			GotoNewLobbyWaitForEnterAvatarCodeState();
		}

		private void GotoNewLobbyAvatarColorSelectionState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(48));
		}

		private void GotoNewLobbyWaitForEnterAvatarCodeState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(52));
		}

		private void GotoNewLobbyAvatarOutfitSelectionState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(47));
		}

		private void GotoAvatarConfirmState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(26));
		}

		private void GotoCalibrationState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(24));
		}

		private void GotoWaitLoginState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(17));
		}

		private void GotoNewLobbyLandingState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(51));
		}

		private bool SafeToRestartVoipMode(bool pauseStatus)
		{
			// True only while in setup, with an audio manager present, the app not paused, and
			// VoIP mode not already active.
			return isInSetupState && NativeAudioManager.instance != null && !pauseStatus && !NativeAudioManager.instance.IsVoipMode();
		}

		private bool IsStu()
		{
			// True when the lobby login page progress flag is set and demo mode is off.
			return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage && !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;
		}

		private void SaveAvatarInfo()
		{
			VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex;
			VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData;
		}
	}
}
