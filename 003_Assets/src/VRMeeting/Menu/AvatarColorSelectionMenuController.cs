using CommonComponent;
using System;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar color selection menu controller: outfit colors of the selected outfit type, shirt colors and patterns, body shape.
    /// </summary>
    public class AvatarColorSelectionMenuController : MenuController
    {
        /// <summary>
        /// The outfit type whose color group is shown.
        /// </summary>
        public enum OutfitType
        {
            /// <summary>
            /// The declaration order is the index into the view's outfit groups. Reordering or
            /// inserting a value needs the same change to the view's group array.
            /// </summary>
            MaleBlazerWithTie,
            MaleBlazerWithoutTie,
            MaleShirt,
            MaleCasual,
            FemaleBlazerWithTie,
            FemaleBlazerWithoutTie,
            FemaleShirt,
            FemaleCasual,
        }

        // Menu view.
        private AvatarColorSelectionMenuView avatarColorSelectionMenuView = null;

        private OutfitType currentOutfitType = OutfitType.MaleBlazerWithTie;

        public UnityAction<int> BlazerColorSelectedCallback { get; set; } = null;
        public UnityAction<string, string> OutfitSelectedCallback { get; set; } = null;
        public UnityAction<Color> ShirtColorSelectedCallback { get; set; } = null;
        public UnityAction<string> ShirtPatternSelectedCallback { get; set; } = null;
        public UnityAction<float> ThinFatChangedCallback { get; set; } = null;
        public UnityAction<float> MuscleRateChangeCallback { get; set; } = null;
        public UnityAction AvatarOutfitSelectedCallback { get; set; } = null;
        public UnityAction AvatarHeadSelectedCallback { get; set; } = null;
        public UnityAction ConfirmClickedCallback { get; set; } = null;
        public UnityAction BackClickedCallback { get; set; } = null;

        public OutfitType CurrentOutfitType => currentOutfitType;

        public override void Open(Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        public override void Close(Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        protected override void SetMenuView(MenuView view)
        {
            // This stays null if the view is of another type, and then every call into the view
            // does nothing.
            avatarColorSelectionMenuView = view as AvatarColorSelectionMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            // Text is refreshed on each enable, so a language change made while the menu was
            // hidden still shows.
            if (avatarColorSelectionMenuView != null)
                avatarColorSelectionMenuView.ChangeLanguage();
        }

        /// <summary>
        /// Shows the color group of the given outfit type only.
        /// </summary>
        public void ShowOutfitTypeGroup(OutfitType outfitType)
        {
            // The type is kept even without a view, because later item clicks and
            // SelectOnOutfitColor index their group with it.
            currentOutfitType = outfitType;
            if (avatarColorSelectionMenuView != null)
                avatarColorSelectionMenuView.ShowOutfitGroup((int)outfitType);
        }

        /// <summary>
        /// Marks the outfit color item of the given lower body style.
        /// </summary>
        public void SelectOnOutfitColor(string lowerBodyStyle)
        {
            if (avatarColorSelectionMenuView != null)
                avatarColorSelectionMenuView.SelectOutfitByLowerBodyId((int)currentOutfitType, lowerBodyStyle);
        }

        /// <summary>
        /// Marks the shirt color (html color string) or, if the shirt has one, its pattern.
        /// </summary>
        public void SelectOnShirtColorOrPattern(string color, string pattern)
        {
            if (avatarColorSelectionMenuView == null)
                return;

            // A pattern wins over a color. In either case the view clears the other set of marks.
            if (!string.IsNullOrEmpty(pattern))
            {
                avatarColorSelectionMenuView.SelectShirtPattern(pattern);
            }
            else
            {
                avatarColorSelectionMenuView.SelectShirtColor(color);
            }
        }

        // Outfit color item of the shown group clicked.
        public void OnOutfitColorItemClicked(int itemIndex)
        {
            if (avatarColorSelectionMenuView == null)
                return;

            string upperBodyId;
            string lowerBodyId;
            // An out-of-range group or item index does nothing: no mark is set and no callback is
            // invoked.
            if (avatarColorSelectionMenuView.TryGetOutfitItem((int)currentOutfitType, itemIndex, out upperBodyId, out lowerBodyId))
            {
                // Marking goes by lower body id, so every item in the group that shares that id is
                // marked, not only the clicked one.
                avatarColorSelectionMenuView.SelectOutfitByLowerBodyId((int)currentOutfitType, lowerBodyId);
                // The index is within the current outfit group, not across all groups.
                BlazerColorSelectedCallback?.Invoke(itemIndex);
                OutfitSelectedCallback?.Invoke(upperBodyId, lowerBodyId);
            }
        }

        public void OnShirtColorItemClicked(int itemIndex)
        {
            if (avatarColorSelectionMenuView == null)
                return;

            Color color;
            if (avatarColorSelectionMenuView.TryGetShirtColor(itemIndex, out color))
            {
                // Marking round-trips through an RRGGBB string, so other items with the same RGB
                // and a different alpha are marked too.
                avatarColorSelectionMenuView.SelectShirtColor(ColorUtility.ToHtmlStringRGB(color));
                ShirtColorSelectedCallback?.Invoke(color);
            }
        }

        public void OnShirtPatternItemClicked(int itemIndex)
        {
            if (avatarColorSelectionMenuView == null)
                return;

            string patternKey;
            if (avatarColorSelectionMenuView.TryGetShirtPattern(itemIndex, out patternKey))
            {
                avatarColorSelectionMenuView.SelectShirtPattern(patternKey);
                ShirtPatternSelectedCallback?.Invoke(patternKey);
            }
        }

        public void OnThinFatSliderChanged(float value)
        {
            ThinFatChangedCallback?.Invoke(value);
        }

        public void OnMuscleSliderChanged(float value)
        {
            MuscleRateChangeCallback?.Invoke(value);
        }

        public void OnOutfitSelectionButtonClicked()
        {
            AvatarOutfitSelectedCallback?.Invoke();
        }

        public void OnHeadSelectionButtonClicked()
        {
            AvatarHeadSelectedCallback?.Invoke();
        }

        public void OnConfirmButtonClicked()
        {
            ConfirmClickedCallback?.Invoke();
        }

        public void OnBackButtonClicked()
        {
            BackClickedCallback?.Invoke();
        }
    }
}
