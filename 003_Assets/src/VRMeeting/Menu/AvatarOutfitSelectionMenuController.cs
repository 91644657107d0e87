using CommonComponent;
using System;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar outfit selection menu controller.
    /// </summary>
    public class AvatarOutfitSelectionMenuController : MenuController
    {
        /// <summary>
        /// Indicate the currently selected outfit types.
        /// </summary>
        public enum SelectableOutfitType
        {
            /// <summary>
            /// These values are cast to int for the view and cast back from int in
            /// OnOutfitTypeSelected, so reordering the members changes which outfit each number
            /// selects.
            /// </summary>
            BlazerWithTie,
            BlazerWithoutTie,
            Shirt,
            Casual,
        }

        // Menu view.
        private AvatarOutfitSelectionMenuView avatarOutfitSelectionMenuView = null;

        /// <summary>
        /// Holds the enum's default value until HideMaleOptions or HideFemaleOptions runs, and
        /// every SelectOutfit call passes it.
        /// </summary>
        private AvatarOutfitSelectionMenuView.Gender currentGender;

        /// <summary>
        /// Avatar head button click callback.
        /// </summary>
        public UnityAction AvatarHeadSelectedCallback { get; set; } = null;

        /// <summary>
        /// Avatar color button click callback.
        /// </summary>
        public UnityAction AvatarColorSelectedCallback { get; set; } = null;

        /// <summary>
        /// Outfit button click callback.
        /// </summary>
        public UnityAction<SelectableOutfitType> OutfitSelectedCallback { get; set; } = null;

        /// <summary>
        /// Confirm button click callback.
        /// </summary>
        public UnityAction ConfirmClickedCallback { get; set; } = null;

        /// <summary>
        /// Back button click callback.
        /// </summary>
        public UnityAction BackClickedCallback { get; set; } = null;

        public override void Open(Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
            // The focus event is raised after base.Open. Close raises the matching leave event
            // under the same gameObject.name.
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        public override void Close(Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        /// <summary>
        /// Init menu view.
        /// </summary>
        /// /// <param name="view">The generated menu view.</param>
        protected override void SetMenuView(MenuView view)
        {
            avatarOutfitSelectionMenuView = view as AvatarOutfitSelectionMenuView;
        }

        protected override void CreateMenuModel()
        {

        }

        private void OnEnable()
        {
            // SetMenuView must have assigned the view before this object is enabled. The 'as' cast
            // also yields null when the view is of another type.
            avatarOutfitSelectionMenuView.ChangeLanguage();
        }

        /// <summary>
        /// Avatar gender selected.
        /// </summary>
        public void HideMaleOptions()
        {
            avatarOutfitSelectionMenuView.HideMaleOptions();
            // Hiding the male options means female was chosen, so the stored gender is the
            // opposite of the method name.
            currentGender = AvatarOutfitSelectionMenuView.Gender.Female;
        }

        /// <summary>
        /// Avatar gender selected.
        /// </summary>
        public void HideFemaleOptions()
        {
            avatarOutfitSelectionMenuView.HideFemaleOptions();
            currentGender = AvatarOutfitSelectionMenuView.Gender.Male;
        }

        /// <summary>
        /// Avatar outfit button clicked.
        /// </summary>
        public void SelectOnOutfitButton(SelectableOutfitType outfitType)
        {
            // Only updates the view. Unlike OnOutfitTypeSelected, this never raises
            // OutfitSelectedCallback.
            avatarOutfitSelectionMenuView.SelectOutfit(currentGender, (int)outfitType);
        }

        /// <summary>
        /// Avatar outfit button clicked.
        /// </summary>
        public void OnOutfitTypeSelected(int outfitType)
        {
            avatarOutfitSelectionMenuView.SelectOutfit(currentGender, outfitType);
            // The int is not range-checked, so a value outside the enum still reaches the callback
            // as a SelectableOutfitType.
            OutfitSelectedCallback?.Invoke((SelectableOutfitType)outfitType);
        }

        /// <summary>
        /// Avatar color button clicked.
        /// </summary>
        public void OnColorSelectionButtonClicked()
        {
            AvatarColorSelectedCallback?.Invoke();
        }

        /// <summary>
        /// Avatar head button clicked.
        /// </summary>
        public void OnHeadSelectionButtonClicked()
        {
            AvatarHeadSelectedCallback?.Invoke();
        }

        /// <summary>
        /// Confirm button clicked.
        /// </summary>
        public void OnConfirmButtonClicked()
        {
            ConfirmClickedCallback?.Invoke();
        }

        /// <summary>
        /// Back button clicked.
        /// </summary>
        public void OnBackButtonClicked()
        {
            BackClickedCallback?.Invoke();
        }
    }
}
