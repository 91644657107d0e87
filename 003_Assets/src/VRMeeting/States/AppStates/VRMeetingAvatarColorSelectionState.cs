/*
 * Runs the avatar colour-selection step. On entry it places a mirror and the colour menu with the
 * same pose, subscribes to the menu's callbacks, and preselects the outfit group, outfit colour
 * and shirt colour or pattern from the local user's current avatar data. Menu callbacks write
 * straight into that avatar data (body styles, shirt colour or pattern, body rates). Button
 * callbacks raise state changes to head selection, outfit selection or avatar confirmation. In
 * non-VR mode selection is skipped by confirming at once. ExitState destroys the mirror and the
 * menu and sends the page-out telemetry event.
 */
using UnityEngine;

using Cysharp.Threading.Tasks;

using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.Users;
using VRMeeting.BroadcastingEvents;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingAvatarColorSelectionState : IState
    {
        private AvatarColorSelectionMenuController avatarColorSelectionMenuController;
        private GameObject mirror;
        private bool isInSetupState = false;

        /// <summary>
        /// Upper-body ids indexed by the suit index from the menu. There are nine entries, so the
        /// index must be 0 to 8 and the last three entries share id_0.
        /// </summary>
        public string[] maleUpperBodyId =
            new string[] { "upperbody_male_id_4","upperbody_male_id_2","upperbody_male_id_6","upperbody_male_id_3","upperbody_male_id_1","upperbody_male_id_5","upperbody_male_id_0" ,"upperbody_male_id_0","upperbody_male_id_0"};
        public string[] femaleUpperBodyId =
            new string[] { "upperbody_female_id_4","upperbody_female_id_2","upperbody_female_id_6", "upperbody_female_id_3", "upperbody_female_id_1","upperbody_female_id_5","upperbody_female_id_0","upperbody_female_id_0","upperbody_female_id_0" };
        /// <summary>
        /// Lower-body ids. With three entries, OnBlazerColorSelected picks one by suit index modulo
        /// 3, so consecutive suits cycle through them.
        /// </summary>
        public string[] maleLowerBodyId =
            new string[] { "lowerbody_male_id_1", "lowerbody_male_id_0", "lowerbody_male_id_2"};
        public string[] femaleLowerBodyId =
            new string[] { "lowerbody_female_id_1", "lowerbody_female_id_0", "lowerbody_female_id_2" };

        public override void EnterState()
        {
            isInSetupState = true;

            OpenMirror();
            OpenAvatarColorSelectionMenu();

            // do nothing colors selection in NonVR mode.
            if (VRSystem.instance.IsNonVRMode)
            {
                // Confirming here raises the change to AvatarConfirmState right after the menu was
                // built. ExitState then removes the menu and mirror again.
                OnConfirmClicked();
            }
        }

        public override void ExitState()
        {
            isInSetupState = false;

            CloseMirror();
            CloseAvatarColorSelectionMenu();
        }

        public override void UpdateState() { }

        private void OpenMirror()
        {
            GameObject avatarMirrorPrefab = VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarMirrorPrefab;
            // Placed 2.827 units along negative Z and turned 180° about Y. The colour menu is
            // created with exactly the same pose.
            mirror = GameObject.Instantiate(avatarMirrorPrefab, new Vector3(0f, 0f, -2.827f), Quaternion.Euler(new Vector3(0f, 180f, 0f)));
        }

        private void CloseMirror()
        {
            // The null check lets ExitState run even if the mirror was never created or was
            // already destroyed.
            if (mirror != null)
            {
                GameObject.Destroy(mirror);
            }
        }

        private void OpenAvatarColorSelectionMenu()
        {
            GameObject avatarColorSelectionMenu = Object.Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarColorSelectionMenuPrefab, new Vector3(0f, 0f, -2.827f), Quaternion.Euler(new Vector3(0f, 180f, 0f)));
            // The prefab must carry an AvatarColorSelectionMenuController, because every later
            // call goes through this reference.
            avatarColorSelectionMenuController = avatarColorSelectionMenu.GetComponent<AvatarColorSelectionMenuController>();
            avatarColorSelectionMenuController.BlazerColorSelectedCallback += OnBlazerColorSelected;
            avatarColorSelectionMenuController.OutfitSelectedCallback += OnOutfitSelected;
            avatarColorSelectionMenuController.ShirtColorSelectedCallback += OnShirtColorSelected;
            avatarColorSelectionMenuController.ShirtPatternSelectedCallback += OnShirtPatternSelected;
            avatarColorSelectionMenuController.ConfirmClickedCallback += OnConfirmClicked;
            avatarColorSelectionMenuController.BackClickedCallback += OnBackClicked;
            avatarColorSelectionMenuController.AvatarOutfitSelectedCallback += OnAvatarOutfitSelected;
            avatarColorSelectionMenuController.AvatarHeadSelectedCallback += OnAvatarHeadSelected;
            avatarColorSelectionMenuController.ThinFatChangedCallback += OnFatRateChanged;
            avatarColorSelectionMenuController.MuscleRateChangeCallback += OnMuscleRateChanged;
            avatarColorSelectionMenuController.Open();

            EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("FTUE_ColorSelection"));

            // The outfit type is derived from the stored upper-body style and mapped one-to-one
            // onto the menu's own OutfitType enum. A type outside these eight falls to default,
            // and ShowOutfitTypeGroup is not called at all.
            AvatarOutfitUtils.OutfitType outfitType = AvatarOutfitUtils.GetCorrespondingOutfitType(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyStyle);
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

            // Marks the menu's current choices from the saved data: the lower-body style as the
            // outfit colour, then the shirt colour and pattern passed together.
            avatarColorSelectionMenuController.SelectOnOutfitColor(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.lowerBodyStyle);
            string color = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyColor;
            string pattern = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyPatternStyle;
            avatarColorSelectionMenuController.SelectOnShirtColorOrPattern(color, pattern);

        }

        /// <summary>
        /// Unsubscribes the handlers listed here, closes the menu, destroys its GameObject and
        /// sends the page-out event. It expects OpenAvatarColorSelectionMenu to have run, since the
        /// controller is used without a null check.
        /// </summary>
        private void CloseAvatarColorSelectionMenu()
        {
            avatarColorSelectionMenuController.BlazerColorSelectedCallback -= OnBlazerColorSelected;
            avatarColorSelectionMenuController.OutfitSelectedCallback -= OnOutfitSelected;
            avatarColorSelectionMenuController.ShirtColorSelectedCallback -= OnShirtColorSelected;
            avatarColorSelectionMenuController.ShirtPatternSelectedCallback -= OnShirtPatternSelected;
            avatarColorSelectionMenuController.ConfirmClickedCallback -= OnConfirmClicked;
            avatarColorSelectionMenuController.BackClickedCallback -= OnBackClicked;
            avatarColorSelectionMenuController.AvatarOutfitSelectedCallback -= OnAvatarOutfitSelected;
            avatarColorSelectionMenuController.AvatarHeadSelectedCallback -= OnAvatarHeadSelected;
            avatarColorSelectionMenuController.Close();
            GameObject.Destroy(avatarColorSelectionMenuController.gameObject);
            EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("FTUE_ColorSelection", ""));
        }

        /// <summary>
        /// Maps the menu's suit index to both body styles, with gender 1 counted as male. Example:
        /// suitIndex 4 for a male gives upperbody_male_id_1 and, since 4 % 3 = 1,
        /// lowerbody_male_id_0. The male list's length is the modulus for both genders; both
        /// lower-body lists hold three ids.
        /// </summary>
        private void OnBlazerColorSelected(int suitIndex)
        {
            UserAvatarInfo avatarInfo = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo;
            bool isMale = avatarInfo.CurrentUsedAvatarData.gender == 1;
            avatarInfo.SetCurrentUsedUpperBodyStyle((isMale ? maleUpperBodyId : femaleUpperBodyId)[suitIndex]);
            avatarInfo.SetCurrentUsedLowerBodyStyle((isMale ? maleLowerBodyId : femaleLowerBodyId)[suitIndex % maleLowerBodyId.Length]);
        }

        /// <summary>
        /// Takes both ids from the menu as given, unlike OnBlazerColorSelected, which derives them
        /// from an index.
        /// </summary>
        private void OnOutfitSelected(string upperBodyId, string lowerBodyId)
        {
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.SetCurrentUsedUpperBodyStyle(upperBodyId);
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.SetCurrentUsedLowerBodyStyle(lowerBodyId);
        }

        /// <summary>
        /// Stores the colour as a six-digit RGB hex string without '#'. It clears any pattern so
        /// the plain colour replaces it, and applies the colour to the self avatar at once.
        /// </summary>
        private void OnShirtColorSelected(Color shirtColor)
        {
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyColor = ColorUtility.ToHtmlStringRGB(shirtColor);
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyPatternStyle = string.Empty;
            VRMeetingAvatarManager.instance.SetSelfClothColor(shirtColor);
        }

        /// <summary>
        /// Only the data changes here. Unlike a colour pick, nothing is applied to the self avatar
        /// and the stored colour is left as it was.
        /// </summary>
        private void OnShirtPatternSelected(string shirtPatternKey)
        {
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyPatternStyle = shirtPatternKey;
        }

        /// <summary>
        /// Writes the slider value straight into the current avatar data, with no range check in
        /// this handler.
        /// </summary>
        private void OnFatRateChanged(float val)
        {
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.bodyTypeFatRate = val;
        }
        private void OnMuscleRateChanged(float val)
        {
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.bodyTypeMuscleRate = val;
        }

        private void OnAvatarOutfitSelected()
        {
            GotoAvatarOutfitSelectionState();
        }

        private void OnAvatarHeadSelected()
        {
            GotoAvatarHeadSelectionState();
        }

        private void OnConfirmClicked()
        {
            GotoAvatarConfirmState();
        }

        /// <summary>
        /// Back leads to outfit selection, the same target as the outfit button.
        /// </summary>
        private void OnBackClicked()
        {
            GotoAvatarOutfitSelectionState();
        }

        private void GotoAvatarHeadSelectionState()
        {
            // Each Goto method only raises a StateToChangeEvent carrying the target state's enum
            // value as an int.
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.AvatarHeadSelectionState));
        }

        private void GotoAvatarOutfitSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.AvatarOutfitSelectionState));
        }

        private void GotoAvatarConfirmState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.AvatarConfirmState));            
        }

        private void GotoWaitLoginState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.WaitLoginState));
        }
    }
}
