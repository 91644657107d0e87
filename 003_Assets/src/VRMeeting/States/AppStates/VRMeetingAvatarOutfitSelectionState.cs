/*
 * Runs the outfit step of avatar setup: on entry it spawns a mirror and the outfit menu, hides the
 * option set that does not fit the stored gender and highlights the button for the current
 * upper-body style. Picking an outfit maps the menu's gender-neutral choice to a gender-specific
 * outfit type. AvatarOutfitUtils then turns that type into upper- and lower-body ids, which are
 * written to the user's current avatar data; the menu stays open. Confirm and the color tab go on
 * to color selection, while back and the head tab go back to head selection. Each of these
 * handlers closes the menu before raising a StateToChangeEvent, because ExitState only removes the
 * mirror.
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
    public class VRMeetingAvatarOutfitSelectionState : IState
    {
        /// <summary>
        /// Set by OpenAvatarOutfitSelectionMenu and used by every method that reads or closes the
        /// menu.
        /// </summary>
        private AvatarOutfitSelectionMenuController avatarOutfitSelectionMenuController;
        private GameObject mirror = null;
        /// <summary>
        /// True between EnterState and ExitState; SafeToRestartVoipMode reads it.
        /// </summary>
        bool isInSetupState;

        public override void EnterState()
        {
            isInSetupState = true;

            OpenMirror();
            OpenAvatarOutfitSelectionMenu();

            // Non-VR mode skips this step: the menu that was just opened is closed and color
            // selection is requested straight away.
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

        /// <summary>
        /// Public id tables with nine upper-body entries per gender; the _0 id appears at indices
        /// 2, 5 and 8.
        /// </summary>
        public string[] maleUpperBodyId = new string[] { "upperbody_male_id_4", "upperbody_male_id_3", "upperbody_male_id_0", "upperbody_male_id_6", "upperbody_male_id_5", "upperbody_male_id_0", "upperbody_male_id_2", "upperbody_male_id_1", "upperbody_male_id_0" };
        public string[] femaleUpperBodyId = new string[] { "upperbody_female_id_6", "upperbody_female_id_5", "upperbody_female_id_0", "upperbody_female_id_4", "upperbody_female_id_3", "upperbody_female_id_0", "upperbody_female_id_2", "upperbody_female_id_1", "upperbody_female_id_0" };

        public string[] maleLowerBodyId = new string[] { "lowerbody_male_id_1", "lowerbody_male_id_2", "lowerbody_male_id_0", "lowerbody_male_id_4", "lowerbody_male_id_5", "lowerbody_male_id_3" };
        /// <summary>
        /// Six lower-body entries per gender, in the same order for both genders.
        /// </summary>
        public string[] femaleLowerBodyId = new string[] { "lowerbody_female_id_1", "lowerbody_female_id_2", "lowerbody_female_id_0", "lowerbody_female_id_4", "lowerbody_female_id_5", "lowerbody_female_id_3" };

        private void OpenMirror()
        {
            var mirrorPrefab = VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarMirrorPrefab;
            // This mirror prefab comes from MenuPrefabsCategory, and it uses the same pose as the
            // outfit menu.
            mirror = UnityEngine.Object.Instantiate(mirrorPrefab, new Vector3(0, 0, -2.827f), Quaternion.Euler(new Vector3(0, 180, 0)));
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
            var selectionMenu = UnityEngine.Object.Instantiate<GameObject>(VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarOutfitSelectionMenuPrefab, new Vector3(0, 0, -2.827f), Quaternion.Euler(new Vector3(0, 180, 0)));

            avatarOutfitSelectionMenuController = selectionMenu.GetComponent<AvatarOutfitSelectionMenuController>();

            // Handlers are attached before Open and removed in CloseAvatarOutfitSelectionMenu in
            // the same set of five.
            avatarOutfitSelectionMenuController.OutfitSelectedCallback += OnOutfitSelected;
            avatarOutfitSelectionMenuController.ConfirmClickedCallback += OnConfirmClicked;
            avatarOutfitSelectionMenuController.BackClickedCallback += OnBackClicked;
            avatarOutfitSelectionMenuController.AvatarColorSelectedCallback += OnAvatarColorSelected;
            avatarOutfitSelectionMenuController.AvatarHeadSelectedCallback += OnAvatarHeadSelected;

            avatarOutfitSelectionMenuController.Open();

            EventBus.TriggerEvent(new UIPageInEvent("FTUE_OutfitSelection"));

            // Both steps read CurrentUsedAvatarData, so the menu reflects the avatar as it stands
            // when the state is entered.
            ShowCorrespondingOutfit();
            HighlightCorrespondingButton();
        }

        private void CloseAvatarOutfitSelectionMenu()
        {
            avatarOutfitSelectionMenuController.OutfitSelectedCallback -= OnOutfitSelected;
            avatarOutfitSelectionMenuController.ConfirmClickedCallback -= OnConfirmClicked;
            avatarOutfitSelectionMenuController.BackClickedCallback -= OnBackClicked;
            avatarOutfitSelectionMenuController.AvatarColorSelectedCallback -= OnAvatarColorSelected;
            avatarOutfitSelectionMenuController.AvatarHeadSelectedCallback -= OnAvatarHeadSelected;

            avatarOutfitSelectionMenuController.Close();

            // Destroying the controller's GameObject removes the whole menu instance created in
            // OpenAvatarOutfitSelectionMenu.
            UnityEngine.Object.Destroy(avatarOutfitSelectionMenuController.gameObject);

            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_OutfitSelection"));
        }

        private void ShowCorrespondingOutfit()
        {
            int gender = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.gender;

            // Gender 0 hides the male options and gender 1 hides the female options. Any other
            // value hides neither set.
            switch (gender)
            {
                case 0:
                    avatarOutfitSelectionMenuController.HideMaleOptions();
                    break;
                case 1:
                    avatarOutfitSelectionMenuController.HideFemaleOptions();
                    break;
            }
        }

        private void HighlightCorrespondingButton()
        {
            string currentUsedUpperBodyId = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyStyle;

            // The male and female variants of each outfit type share one menu button. Types not
            // listed, and the default case, leave no button selected.
            var corresponingOutfitType = AvatarOutfitUtils.GetCorrespondingOutfitType(currentUsedUpperBodyId);
            switch (corresponingOutfitType)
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
                default:
                    break;
            }
        }

        private void OnOutfitSelected(AvatarOutfitSelectionMenuController.SelectableOutfitType outfitType)
        {
            // The current lower-body id is passed to AvatarOutfitUtils together with the target
            // type, which resolves both ids from it.
            string currentLowerbodyId = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.lowerBodyStyle;

            // Empty strings act as "not found": they stay empty if the gender or the outfit type
            // matches no case.
            string correspondingUpperbodyId = string.Empty;
            string correspondingLowerbodyId = string.Empty;

            int gender = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.gender;
            // Gender 0 resolves to the Female* outfit types and gender 1 to the Male* types. For
            // example, gender 1 with Shirt calls GetCorrespondingOutfitIds with MaleShirt.
            switch (gender)
            {
                case 0:
                    switch (outfitType)
                    {

                        case AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithTie:
                            AvatarOutfitUtils.GetCorrespondingOutfitIds(currentLowerbodyId, AvatarOutfitUtils.OutfitType.FemaleBlazerWithTie, out correspondingUpperbodyId, out correspondingLowerbodyId);
                            break;
                        case AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithoutTie:
                            AvatarOutfitUtils.GetCorrespondingOutfitIds(currentLowerbodyId, AvatarOutfitUtils.OutfitType.FemaleBlazerWithoutTie, out correspondingUpperbodyId, out correspondingLowerbodyId);
                            break;
                        case AvatarOutfitSelectionMenuController.SelectableOutfitType.Shirt:
                            AvatarOutfitUtils.GetCorrespondingOutfitIds(currentLowerbodyId, AvatarOutfitUtils.OutfitType.FemaleShirt, out correspondingUpperbodyId, out correspondingLowerbodyId);
                            break;
                        case AvatarOutfitSelectionMenuController.SelectableOutfitType.Casual:
                            AvatarOutfitUtils.GetCorrespondingOutfitIds(currentLowerbodyId, AvatarOutfitUtils.OutfitType.FemaleCasual, out correspondingUpperbodyId, out correspondingLowerbodyId);
                            break;
                        default:
                            break;
                    }
                    break;
                case 1:
                    switch (outfitType)
                    {

                        case AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithTie:
                            AvatarOutfitUtils.GetCorrespondingOutfitIds(currentLowerbodyId, AvatarOutfitUtils.OutfitType.MaleBlazerWithTie, out correspondingUpperbodyId, out correspondingLowerbodyId);
                            break;
                        case AvatarOutfitSelectionMenuController.SelectableOutfitType.BlazerWithoutTie:
                            AvatarOutfitUtils.GetCorrespondingOutfitIds(currentLowerbodyId, AvatarOutfitUtils.OutfitType.MaleBlazerWithoutTie, out correspondingUpperbodyId, out correspondingLowerbodyId);
                            break;
                        case AvatarOutfitSelectionMenuController.SelectableOutfitType.Shirt:
                            AvatarOutfitUtils.GetCorrespondingOutfitIds(currentLowerbodyId, AvatarOutfitUtils.OutfitType.MaleShirt, out correspondingUpperbodyId, out correspondingLowerbodyId);
                            break;
                        case AvatarOutfitSelectionMenuController.SelectableOutfitType.Casual:
                            AvatarOutfitUtils.GetCorrespondingOutfitIds(currentLowerbodyId, AvatarOutfitUtils.OutfitType.MaleCasual, out correspondingUpperbodyId, out correspondingLowerbodyId);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            // If either id is missing, nothing is written, so the upper and lower body are never
            // updated one without the other.
            if (string.IsNullOrEmpty(correspondingUpperbodyId) || string.IsNullOrEmpty(correspondingLowerbodyId))
            {
                Debug.LogError("[VRMeetingAvatarOutfitSelectionState::OnOutfitSelected] Can't find corresponding upperbody and lowerbody IDs. currentLowerbodyId: " + currentLowerbodyId);
                return;
            }

            // The upper body is written first and then the lower body. The menu stays open, so the
            // user can keep trying outfits.
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.SetCurrentUsedUpperBodyStyle(correspondingUpperbodyId);
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.SetCurrentUsedLowerBodyStyle(correspondingLowerbodyId);
        }

        /// <summary>
        /// The color tab and Confirm both lead to color selection, and the head tab and Back both
        /// lead to head selection.
        /// </summary>
        private void OnAvatarColorSelected()
        {
            CloseAvatarOutfitSelectionMenu();
            GotoAvatarColorSelectionState();
        }

        private void OnAvatarHeadSelected()
        {
            CloseAvatarOutfitSelectionMenu();
            GotoAvatarHeadSelectionState();
        }

        /// <summary>
        /// The self avatar is kept on every exit from this step.
        /// </summary>
        private void OnConfirmClicked()
        {
            CloseAvatarOutfitSelectionMenu();
            GotoAvatarColorSelectionState();
        }

        private void OnBackClicked()
        {
            CloseAvatarOutfitSelectionMenu();
            GotoAvatarHeadSelectionState();
        }

        private void GotoAvatarHeadSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarHeadSelectionState));
        }

        private void GotoAvatarColorSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarColorSelectionState));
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
