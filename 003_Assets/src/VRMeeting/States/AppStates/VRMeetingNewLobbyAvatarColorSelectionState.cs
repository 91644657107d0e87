/*
 * Runs a lobby step where the user picks outfit colours for their avatar while facing a mirror.
 * EnterState spawns a mirror and a colour selection menu, wires the menu's callbacks to handlers
 * here, and preselects the menu from the user's current avatar data. Menu buttons leave this step
 * only by raising a StateToChangeEvent on the EventBus, and ExitState then unsubscribes, closes
 * and destroys what EnterState created. The mirror and menu controller fields carry those objects
 * from EnterState to ExitState, so the two calls must stay paired. In non-VR mode the menu is
 * confirmed at once and the user moves straight on.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.HintTipEvents;
using VRMeeting.Menu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingNewLobbyAvatarColorSelectionState : IState
    {
        /// <summary>
        /// Nine upper-body ids in a fixed order; the last three positions all hold the same id_0
        /// entry.
        /// </summary>
        public string[] maleUpperBodyId = new string[]
        {
                    "upperbody_male_id_4",
                    "upperbody_male_id_2",
                    "upperbody_male_id_6",
                    "upperbody_male_id_3",
                    "upperbody_male_id_1",
                    "upperbody_male_id_5",
                    "upperbody_male_id_0",
                    "upperbody_male_id_0",
                    "upperbody_male_id_0"
        };

        /// <summary>
        /// Female counterpart of the male upper-body list, also nine entries with id_0 filling the
        /// last three positions.
        /// </summary>
        public string[] femaleUpperBodyId = new string[]
        {
                    "upperbody_female_id_6",
                    "upperbody_female_id_2",
                    "upperbody_female_id_4",
                    "upperbody_female_id_5",
                    "upperbody_female_id_1",
                    "upperbody_female_id_3",
                    "upperbody_female_id_0",
                    "upperbody_female_id_0",
                    "upperbody_female_id_0"
        };

        /// <summary>
        /// Three lower-body ids, listed in a different order from their numeric suffixes.
        /// </summary>
        public string[] maleLowerBodyId = new string[]
        {
                    "lowerbody_male_id_1",
                    "lowerbody_male_id_0",
                    "lowerbody_male_id_2"
        };

        public string[] femaleLowerBodyId = new string[]
        {
                    "lowerbody_female_id_1",
                    "lowerbody_female_id_0",
                    "lowerbody_female_id_2"
        };

        /// <summary>
        /// Set by OpenAvatarColorSelectionMenu and read without a null check by
        /// CloseAvatarColorSelectionMenu, so the menu must be opened before this state can exit.
        /// </summary>
        AvatarColorSelectionMenuController avatarColorSelectionMenuController;
        /// <summary>
        /// Holds the spawned mirror so ExitState can destroy it.
        /// </summary>
        GameObject mirror;

        bool isInSetupState;

        public override void EnterState()
        {
            // Marks the state as active; ExitState clears it again.
            isInSetupState = true;

            OpenMirror();
            // The menu is opened even in non-VR mode, because ExitState unsubscribes from and
            // destroys the controller unconditionally.
            OpenAvatarColorSelectionMenu();

            if (VRSystem.instance.IsNonVRMode)
            {
                // Skips the selection step by taking the same route a Confirm click would, so a
                // non-VR user never interacts with the menu.
                OnConfirmClicked();
            }
        }

        public override void ExitState()
        {
            isInSetupState = false;

            CloseMirror();
            CloseAvatarColorSelectionMenu();
        }

        public override void UpdateState()
        {
        }

        void OpenMirror()
        {
            GameObject mirrorPrefab = VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarMirrorPrefab;
            // Spawned at the same fixed position and Y-rotation as the menu so both appear
            // together in front of the user.
            mirror = GameObject.Instantiate<GameObject>(mirrorPrefab, new Vector3(0.000f, 0.000f, -2.827f), Quaternion.Euler(new Vector3(0, 180f, 0)));
        }

        void CloseMirror()
        {
            // Guards against exiting when no mirror was created or it was already destroyed.
            if (mirror != null)
            {
                GameObject.Destroy(mirror);
            }
        }

        void OpenAvatarColorSelectionMenu()
        {
            GameObject avatarColorSelectionMenuPrefab = VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarColorSelectionMenuPrefab;
            GameObject avatarColorSelectionMenu = GameObject.Instantiate<GameObject>(avatarColorSelectionMenuPrefab, new Vector3(0.000f, 0.000f, -2.827f), Quaternion.Euler(new Vector3(0, 180f, 0)));
            avatarColorSelectionMenuController = avatarColorSelectionMenu.GetComponent<AvatarColorSelectionMenuController>();
            // Each handler added here has a matching removal in CloseAvatarColorSelectionMenu;
            // adding a new callback means adding its removal there too, or the destroyed menu
            // would keep a reference to this state.
            avatarColorSelectionMenuController.BlazerColorSelectedCallback += OnBlazerColorSelected;
            avatarColorSelectionMenuController.OutfitSelectedCallback += OnOutfitSelected;
            avatarColorSelectionMenuController.ShirtColorSelectedCallback += OnShirtColorSelected;
            avatarColorSelectionMenuController.ShirtPatternSelectedCallback += OnShirtPatternSelected;
            avatarColorSelectionMenuController.ConfirmClickedCallback += OnConfirmClicked;

            // Both branches attach the same handler, so Back always leads to the avatar code entry
            // step whatever IsStu returns.
            if (IsStu())
            {
                avatarColorSelectionMenuController.BackClickedCallback += OnCustomAvatarClicked;
            }
            else
            {
                avatarColorSelectionMenuController.BackClickedCallback += OnCustomAvatarClicked;
            }

            avatarColorSelectionMenuController.AvatarOutfitSelectedCallback += OnAvatarOutfitSelected;
            avatarColorSelectionMenuController.AvatarHeadSelectedCallback += OnAvatarHeadSelected;

            // Opened before the page-in event and before preselection, so the menu is visible when
            // its groups and selections are set.
            avatarColorSelectionMenuController.Open();
            
            // Paired with the UIPageOutEvent of the same page name raised when the menu closes.
            EventBus.TriggerEvent(new UIPageInEvent("FTUE_ColorSelection"));

            // Derives the outfit type from the saved upper-body style so the menu shows the group
            // that matches what the avatar currently wears.
            AvatarOutfitUtils.OutfitType outfitType = AvatarOutfitUtils.GetCorrespondingOutfitType(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyStyle);
            // Translates the utility's outfit enum into the controller's own enum one case at a
            // time; an unmatched type falls to default and no outfit group is shown.
            switch (outfitType)
            {
                case AvatarOutfitUtils.OutfitType.MaleBlazerWithTie:
                    avatarColorSelectionMenuController.ShowOutfitTypeGroup(AvatarColorSelectionMenuController.OutfitType.MaleBlazerWithTie);
                    break;
                case AvatarOutfitUtils.OutfitType.MaleBlazerWithoutTie:
                    avatarColorSelectionMenuController.ShowOutfitTypeGroup(AvatarColorSelectionMenuController.OutfitType.MaleBlazerWithoutTie);
                    break;
                case AvatarOutfitUtils.OutfitType.MaleShirt:
                    avatarColorSelectionMenuController.ShowOutfitTypeGroup(AvatarColorSelectionMenuController.OutfitType.MaleShirt);
                    break;
                case AvatarOutfitUtils.OutfitType.MaleCasual:
                    avatarColorSelectionMenuController.ShowOutfitTypeGroup(AvatarColorSelectionMenuController.OutfitType.MaleCasual);
                    break;
                case AvatarOutfitUtils.OutfitType.FemaleBlazerWithTie:
                    avatarColorSelectionMenuController.ShowOutfitTypeGroup(AvatarColorSelectionMenuController.OutfitType.FemaleBlazerWithTie);
                    break;
                case AvatarOutfitUtils.OutfitType.FemaleBlazerWithoutTie:
                    avatarColorSelectionMenuController.ShowOutfitTypeGroup(AvatarColorSelectionMenuController.OutfitType.FemaleBlazerWithoutTie);
                    break;
                case AvatarOutfitUtils.OutfitType.FemaleShirt:
                    avatarColorSelectionMenuController.ShowOutfitTypeGroup(AvatarColorSelectionMenuController.OutfitType.FemaleShirt);
                    break;
                case AvatarOutfitUtils.OutfitType.FemaleCasual:
                    avatarColorSelectionMenuController.ShowOutfitTypeGroup(AvatarColorSelectionMenuController.OutfitType.FemaleCasual);
                    break;
                default:
                    break;
            }

            // Preselects the saved lower-body style, then the saved shirt colour and pattern, so
            // the menu opens on the avatar's current look.
            avatarColorSelectionMenuController.SelectOnOutfitColor(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.lowerBodyStyle);
            string shirtColor = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyColor;
            string shirtPattern = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyPatternStyle;
            avatarColorSelectionMenuController.SelectOnShirtColorOrPattern(shirtColor, shirtPattern);
        }

        void CloseAvatarColorSelectionMenu()
        {
            // Unsubscribes before Close and Destroy so no callback can reach this state once the
            // menu is gone.
            avatarColorSelectionMenuController.BlazerColorSelectedCallback -= OnBlazerColorSelected;
            avatarColorSelectionMenuController.OutfitSelectedCallback -= OnOutfitSelected;
            avatarColorSelectionMenuController.ShirtColorSelectedCallback -= OnShirtColorSelected;
            avatarColorSelectionMenuController.ShirtPatternSelectedCallback -= OnShirtPatternSelected;
            avatarColorSelectionMenuController.ConfirmClickedCallback -= OnConfirmClicked;

            if (IsStu())
            {
                avatarColorSelectionMenuController.BackClickedCallback -= OnCustomAvatarClicked;
            }
            else
            {
                avatarColorSelectionMenuController.BackClickedCallback -= OnCustomAvatarClicked;
            }

            avatarColorSelectionMenuController.AvatarOutfitSelectedCallback -= OnAvatarOutfitSelected;
            avatarColorSelectionMenuController.AvatarHeadSelectedCallback -= OnAvatarHeadSelected;

            avatarColorSelectionMenuController.Close();
            // Destroys the whole menu object, not only the component, since
            // OpenAvatarColorSelectionMenu instantiated it.
            GameObject.Destroy(avatarColorSelectionMenuController.gameObject);
            
            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_ColorSelection", ""));
        }

        void OnBlazerColorSelected(int suitIndex)
        {
            Debug.LogError($"[VRMeetingNewLobbyAvatarColorSelectionState::OnBlazerColorSelected] The function is empty!!!");
        }

        void OnOutfitSelected(string upperBodyId, string lowerBodyId)
        {
            Debug.LogError($"[VRMeetingNewLobbyAvatarColorSelectionState::OnOutfitSelected] The function is empty!!!");
        }

        void OnShirtColorSelected(Color shirtColor)
        {
            Debug.LogError($"[VRMeetingNewLobbyAvatarColorSelectionState::OnShirtColorSelected] The function is empty!!!");
        }

        void OnShirtPatternSelected(string shirtPatternKey)
        {
            Debug.LogError($"[VRMeetingNewLobbyAvatarColorSelectionState::OnShirtPatternSelected] The function is empty!!!");
        }

        /// <summary>
        /// Removes the user's own avatar before moving to the avatar code entry state.
        /// </summary>
        void OnCustomAvatarClicked()
        {
            DestroySelfAvatar();
            GotoNewLobbyWaitForEnterAvatarCodeState();
        }

        void DestroySelfAvatar()
        {
            VRMeetingAvatarManager.instance.DestroySelfAvatar();
        }

        /// <summary>
        /// Outfit and head buttons only switch states; the matching exit tears down this menu and
        /// mirror.
        /// </summary>
        void OnAvatarOutfitSelected()
        {
            GotoNewLobbyAvatarOutfitSelectionState();
        }

        void OnAvatarHeadSelected()
        {
            GotoNewLobbyAvatarHeadSelectionState();
        }

        void OnConfirmClicked()
        {
            // If the login wait state was already visited earlier in this run, confirming returns
            // there; otherwise the user goes on to the lobby landing state.
            if (VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitLoginState))
            {
                GotoWaitLoginState();
            }
            else
            {
                GotoNewLobbyLandingState();
            }
        }

        void OnCancelClicked()
        {
            // Follows the same routing rule as OnConfirmClicked.
            if (VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitLoginState))
            {
                GotoWaitLoginState();
            }
            else
            {
                GotoNewLobbyLandingState();
            }
        }

        void GotoNewLobbyLandingState()
        {
            // Each Goto method casts the state enum to int for StateToChangeEvent and leaves the
            // transition itself to whoever handles that event.
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }
        
        void GotoNewLobbyAvatarHeadSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyAvatarHeadSelectionState));
        }
        
        void GotoNewLobbyAvatarOutfitSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyAvatarOutfitSelectionState));
        }
        
        void GotoAvatarConfirmState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.AvatarConfirmState));
        }

        void GotoWaitLoginState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.WaitLoginState));
        }

        void GotoNewLobbyWaitForEnterAvatarCodeState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyWaitForEnterAvatarCodeState));
        }


        bool IsStu()
        {
            // True only when the lobby login page progress flag is set and demo mode is off.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage &&
                !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;
        }
    }
}
