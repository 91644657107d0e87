/*
 * Runs the avatar outfit selection step. On entry it spawns the mirror and the outfit menu at the
 * same pose, hides the option set that does not match the current gender, and highlights the
 * button for the current upper-body style. In non-VR mode it confirms at once. Picking an outfit
 * does not leave the state: OnOutfitSelected turns the choice and the current lower-body style
 * into a pair of ids through AvatarOutfitUtils and writes both into the user's avatar info. The
 * colour, head, confirm and back handlers close the menu and raise a StateToChangeEvent on the
 * EventBus. Nothing here creates the self avatar; it is expected to exist from earlier. The mirror
 * lives until ExitState destroys it.
 */
using CommonComponent;
using VRMeeting.Events.AppEvents;
using UnityEngine;
using VRMeeting;
using VRMeeting.Menu;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.States.AppStates
{
	public class VRMeetingNewLobbyAvatarOutfitSelectionState : IState
	{
		/// <summary>
		/// Set by OpenAvatarOutfitSelectionMenu. CloseAvatarOutfitSelectionMenu reads it to remove
		/// the same handlers and destroy the menu object.
		/// </summary>
		private AvatarOutfitSelectionMenuController avatarOutfitSelectionMenuController;

		private GameObject mirror;

		private bool isInSetupState;

		public string[] maleUpperBodyId = new string[9] { "upperbody_male_id_4", "upperbody_male_id_3", "upperbody_male_id_0", "upperbody_male_id_6", "upperbody_male_id_5", "upperbody_male_id_0", "upperbody_male_id_2", "upperbody_male_id_1", "upperbody_male_id_0" };

		public string[] femaleUpperBodyId = new string[9] { "upperbody_female_id_6", "upperbody_female_id_5", "upperbody_female_id_0", "upperbody_female_id_4", "upperbody_female_id_3", "upperbody_female_id_0", "upperbody_female_id_2", "upperbody_female_id_1", "upperbody_female_id_0" };

		public string[] maleLowerBodyId = new string[6] { "lowerbody_male_id_1", "lowerbody_male_id_2", "lowerbody_male_id_0", "lowerbody_male_id_4", "lowerbody_male_id_5", "lowerbody_male_id_3" };

		public string[] femaleLowerBodyId = new string[6] { "lowerbody_female_id_1", "lowerbody_female_id_2", "lowerbody_female_id_0", "lowerbody_female_id_4", "lowerbody_female_id_5", "lowerbody_female_id_3" };

		public override void EnterState()
		{
			isInSetupState = true;
			OpenMirror();
			OpenAvatarOutfitSelectionMenu();
			// Confirming here closes the freshly opened menu and raises the next state change
			// during EnterState.
			if (VRSystem.instance.IsNonVRMode)
			{
				OnConfirmClicked();
			}
		}

		public override void ExitState()
		{
			isInSetupState = false;
			CloseMirror();
		}

		public override void UpdateState()
		{
		}

		private void OpenMirror()
		{
			GameObject avatarMirrorPrefab = VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarMirrorPrefab;
			// Uses the same position and rotation as the outfit menu and as the mirror in the head
			// step.
			mirror = UnityEngine.Object.Instantiate(avatarMirrorPrefab, new Vector3(0f, 0f, -2.827f), Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		}

		private void CloseMirror()
		{
			if (mirror != null)
			{
				UnityEngine.Object.Destroy(mirror);
			}
		}

		private void OpenAvatarOutfitSelectionMenu()
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarOutfitSelectionMenuPrefab, new Vector3(0f, 0f, -2.827f), Quaternion.Euler(new Vector3(0f, 180f, 0f)));
			avatarOutfitSelectionMenuController = gameObject.GetComponent<AvatarOutfitSelectionMenuController>();
			// Every += here has a matching -= in CloseAvatarOutfitSelectionMenu. Keep them paired
			// when editing.
			avatarOutfitSelectionMenuController.OutfitSelectedCallback += OnOutfitSelected;
			avatarOutfitSelectionMenuController.ConfirmClickedCallback += OnConfirmClicked;
			if (IsStu())
			{
				avatarOutfitSelectionMenuController.BackClickedCallback += OnCustomAvatarClicked;
			}
			else
			{
				avatarOutfitSelectionMenuController.BackClickedCallback += OnCustomAvatarClicked;
			}
			avatarOutfitSelectionMenuController.AvatarColorSelectedCallback += OnAvatarColorSelected;
			avatarOutfitSelectionMenuController.AvatarHeadSelectedCallback += OnAvatarHeadSelected;
			avatarOutfitSelectionMenuController.Open(null);
			EventBus.TriggerEvent(new UIPageInEvent("FTUE_OutfitSelection"));
			// Both calls read CurrentUsedAvatarData, so the menu reflects whatever gender and
			// upper body earlier steps stored there.
			ShowCorrespondingOutfit();
			HighlightCorrespondingButton();
		}

		/// <summary>
		/// Each leaving handler calls this before its state change. It unsubscribes, closes and
		/// destroys the menu, and sends the page-out event that matches the page-in.
		/// </summary>
		private void CloseAvatarOutfitSelectionMenu()
		{
			avatarOutfitSelectionMenuController.OutfitSelectedCallback -= OnOutfitSelected;
			avatarOutfitSelectionMenuController.ConfirmClickedCallback -= OnConfirmClicked;
			if (IsStu())
			{
				avatarOutfitSelectionMenuController.BackClickedCallback -= OnCustomAvatarClicked;
			}
			else
			{
				avatarOutfitSelectionMenuController.BackClickedCallback -= OnCustomAvatarClicked;
			}
			avatarOutfitSelectionMenuController.AvatarColorSelectedCallback -= OnAvatarColorSelected;
			avatarOutfitSelectionMenuController.AvatarHeadSelectedCallback -= OnAvatarHeadSelected;
			avatarOutfitSelectionMenuController.Close(null);
			UnityEngine.Object.Destroy(avatarOutfitSelectionMenuController.gameObject);
			EventBus.TriggerEvent(new UIPageOutEvent("FTUE_OutfitSelection", ""));
		}

		private void ShowCorrespondingOutfit()
		{
			// Gender 0 hides the male options and gender 1 hides the female ones. Any other value,
			// for example 2, hides neither set.
			int gender = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.gender;
			if (gender != 0)
			{
				if (gender == 1)
				{
					avatarOutfitSelectionMenuController.HideFemaleOptions();
				}
			}
			else
			{
				avatarOutfitSelectionMenuController.HideMaleOptions();
			}
		}

		private void HighlightCorrespondingButton()
		{
			// The male and female variants of each outfit type map to one shared button. A type
			// that matches no case leaves every button unselected.
			switch (AvatarOutfitUtils.GetCorrespondingOutfitType(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyStyle))
			{
			case AvatarOutfitUtils.OutfitType.MaleBlazerWithTie:
			case AvatarOutfitUtils.OutfitType.FemaleBlazerWithTie:
				avatarOutfitSelectionMenuController.SelectOnOutfitButton(AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithTie);
				break;
			case AvatarOutfitUtils.OutfitType.MaleBlazerWithoutTie:
			case AvatarOutfitUtils.OutfitType.FemaleBlazerWithoutTie:
				avatarOutfitSelectionMenuController.SelectOnOutfitButton(AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithoutTie);
				break;
			case AvatarOutfitUtils.OutfitType.MaleShirt:
			case AvatarOutfitUtils.OutfitType.FemaleShirt:
				avatarOutfitSelectionMenuController.SelectOnOutfitButton(AvatarOutfitSelectionMenuController.SelectableOutfitType.Shirt);
				break;
			case AvatarOutfitUtils.OutfitType.MaleCasual:
			case AvatarOutfitUtils.OutfitType.FemaleCasual:
				avatarOutfitSelectionMenuController.SelectOnOutfitButton(AvatarOutfitSelectionMenuController.SelectableOutfitType.Casual);
				break;
			}
		}

		private void OnOutfitSelected(AvatarOutfitSelectionMenuController.SelectableOutfitType outfitType)
		{
			// The current lower-body style goes into the lookup so that the new upper body is
			// paired with a lower body. Both output ids start empty.
			string lowerBodyStyle = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.lowerBodyStyle;
			string upperBody = string.Empty;
			string lowerBody = string.Empty;
			int gender = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.gender;
			// Gender 1 uses the Male outfit types and gender 0 the Female ones, which matches the
			// option sets ShowCorrespondingOutfit keeps visible. Any other gender skips both
			// switches, so the ids stay empty.
			if (gender != 0)
			{
				if (gender == 1)
				{
					switch (outfitType)
					{
					case AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithTie:
						AvatarOutfitUtils.GetCorrespondingOutfitIds(lowerBodyStyle, AvatarOutfitUtils.OutfitType.MaleBlazerWithTie, out upperBody, out lowerBody);
						break;
					case AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithoutTie:
						AvatarOutfitUtils.GetCorrespondingOutfitIds(lowerBodyStyle, AvatarOutfitUtils.OutfitType.MaleBlazerWithoutTie, out upperBody, out lowerBody);
						break;
					case AvatarOutfitSelectionMenuController.SelectableOutfitType.Shirt:
						AvatarOutfitUtils.GetCorrespondingOutfitIds(lowerBodyStyle, AvatarOutfitUtils.OutfitType.MaleShirt, out upperBody, out lowerBody);
						break;
					case AvatarOutfitSelectionMenuController.SelectableOutfitType.Casual:
						AvatarOutfitUtils.GetCorrespondingOutfitIds(lowerBodyStyle, AvatarOutfitUtils.OutfitType.MaleCasual, out upperBody, out lowerBody);
						break;
					}
				}
			}
			else
			{
				switch (outfitType)
				{
				case AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithTie:
					AvatarOutfitUtils.GetCorrespondingOutfitIds(lowerBodyStyle, AvatarOutfitUtils.OutfitType.FemaleBlazerWithTie, out upperBody, out lowerBody);
					break;
				case AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithoutTie:
					AvatarOutfitUtils.GetCorrespondingOutfitIds(lowerBodyStyle, AvatarOutfitUtils.OutfitType.FemaleBlazerWithoutTie, out upperBody, out lowerBody);
					break;
				case AvatarOutfitSelectionMenuController.SelectableOutfitType.Shirt:
					AvatarOutfitUtils.GetCorrespondingOutfitIds(lowerBodyStyle, AvatarOutfitUtils.OutfitType.FemaleShirt, out upperBody, out lowerBody);
					break;
				case AvatarOutfitSelectionMenuController.SelectableOutfitType.Casual:
					AvatarOutfitUtils.GetCorrespondingOutfitIds(lowerBodyStyle, AvatarOutfitUtils.OutfitType.FemaleCasual, out upperBody, out lowerBody);
					break;
				}
			}
			// If either id is empty, nothing is written and only an error is logged. The avatar
			// never ends up with just one half updated.
			if (string.IsNullOrEmpty(upperBody) || string.IsNullOrEmpty(lowerBody))
			{
				Debug.LogError("[VRMeetingAvatarOutfitSelectionState::OnOutfitSelected] Can't find corresponding upperbody and lowerbody IDs. currentLowerbodyId: " + lowerBodyStyle);
			}
			else
			{
				// Upper and lower body are set together so that they stay the pair the lookup
				// returned.
				VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.SetCurrentUsedUpperBodyStyle(upperBody);
				VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.SetCurrentUsedLowerBodyStyle(lowerBody);
			}
		}

		private void OnAvatarColorSelected()
		{
			CloseAvatarOutfitSelectionMenu();
			GotoNewLobbyAvatarColorSelectionState();
		}

		private void OnAvatarHeadSelected()
		{
			CloseAvatarOutfitSelectionMenu();
			GotoNewLobbyAvatarHeadSelectionState();
		}

		private void OnConfirmClicked()
		{
			// Unlike the head step, confirm saves nothing before leaving. The stored data already
			// holds the outfit written by OnOutfitSelected. The target is WaitLoginState if it has
			// been visited, and the landing state otherwise.
			CloseAvatarOutfitSelectionMenu();
			if (VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitLoginState))
			{
				GotoWaitLoginState();
			}
			else
			{
				GotoNewLobbyLandingState();
			}
		}

		/// <summary>
		/// Back is wired here in both IsStu branches. It destroys the self avatar before the menu
		/// closes and the flow moves to the next state.
		/// </summary>
		private void OnCustomAvatarClicked()
		{
			DestroySelfAvatar();
			CloseAvatarOutfitSelectionMenu();
			GotoNewLobbyWaitForEnterAvatarCodeState();
		}

		private void OnBackClicked()
		{
			CloseAvatarOutfitSelectionMenu();
			if (VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitLoginState))
			{
				GotoWaitLoginState();
			}
			else
			{
				GotoNewLobbyLandingState();
			}
		}

		private void DestroySelfAvatar()
		{
			VRMeetingAvatarManager.instance.DestroySelfAvatar();
		}

		private void GotoNewLobbyLandingState()
		{
			// This is the same state id the head step raises for its landing transition, so both
			// steps lead to the same target.
			EventBus.TriggerEvent(new StateToChangeEvent(51));
		}

		private void GotoNewLobbyWaitForEnterAvatarCodeState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(52));
		}

		private void GotoNewLobbyAvatarHeadSelectionState()
		{
			// This is the id that takes the flow back to the head step, which keeps the existing
			// self avatar because it builds one only when none exists.
			EventBus.TriggerEvent(new StateToChangeEvent(46));
		}

		private void GotoNewLobbyAvatarColorSelectionState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(48));
		}

		private void GotoWaitLoginState()
		{
			EventBus.TriggerEvent(new StateToChangeEvent(17));
		}

		private bool IsStu()
		{
			// True when the lobby login page progress flag is set and demo mode is off.
			return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage && !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;
		}

		private bool SafeToRestartVoipMode(bool pauseStatus)
		{
			// True only while isInSetupState is set, an audio manager exists, the app is not
			// paused, and VoIP mode is not active.
			return isInSetupState && NativeAudioManager.instance != null && !pauseStatus && !NativeAudioManager.instance.IsVoipMode();
		}
	}
}
