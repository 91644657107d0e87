using CommonComponent;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar selection menu controller.
    /// </summary>
    public class AvatarSelectionMenuController : MenuController
    {
        private enum Gender
        {
            Male,
            Female
        }

        /// <summary>
        /// The palette is laid out as 10 rows by 2 columns, which gives 20 button slots for the
        /// model's cloth colors.
        /// </summary>
        private const int ColorButtonRowNum = 10;
        private const int ColorButtonColumnNum = 2;

        // Menu view.
        private AvatarSelectionMenuView avatarSelectionMenuView = null;
        private AvatarSelectionMenuModel avatarSelectionMenuModel = null;

        /// <summary>
        /// Avatar selected callback.
        /// </summary>
        public UnityAction<int> AvatarSelectedCallback { get; set; } = null;

        /// <summary>
        /// Confirm button click callback.
        /// </summary>
        public UnityAction ConfirmClickedCallback { get; set; } = null;

        /// <summary>
        /// Back button click callback.
        /// </summary>
        public UnityAction BackClickedCallback { get; set; } = null;

        /// <summary>
        /// Color palette button click callback.
        /// </summary>
        public UnityAction<Color> ColorPaletteClickedCallback { get; set; } = null;

        /// <summary>
        /// Kept so Close can stop an open sequence that is still waiting. It is null when no
        /// sequence is pending.
        /// </summary>
        private IEnumerator openMenuCoroutine = null;
        private int avatarIndex = 0;

        private bool isMale = true;

        public override void Open(Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            // Each Open starts a new sequence, and the reference is replaced with it.
            openMenuCoroutine = OpenMenuCoroutine();
            StartCoroutine(openMenuCoroutine);
        }

        private IEnumerator OpenMenuCoroutine()
        {
            // The model comes from CreateMenuModel and must exist before Open runs.
            Color[] clothColors = avatarSelectionMenuModel.AvatarClothColors;
            avatarSelectionMenuView.CreateColorPaletteButtons(clothColors, ColorButtonRowNum, ColorButtonColumnNum, ColorPaletteClickedCallback);

            // Wait next frame to start setting avatar to avoid that the background model was rendered before the setting of avatars was complete.
            yield return null;
            isMale = true;

            // Wait next frame to start setting avatar.
            yield return null;
            // Two frames after opening, the first cloth color becomes the default and the palette
            // highlights it. This reads index 0, so the color array must not be empty.
            ColorPaletteClickedCallback(clothColors[0]);
            avatarSelectionMenuView.UpdateColorPaletteState(clothColors[0]);
            // Cleared here so a later Close does not try to stop a sequence that has already
            // finished.
            openMenuCoroutine = null;
        }

        public override void Close(Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            // Stopping the pending sequence keeps the default color from being applied after the
            // menu has closed.
            if (openMenuCoroutine != null)
            {
                StopCoroutine(openMenuCoroutine);
                openMenuCoroutine = null;
            }
        }

        /// <summary>
        /// Init menu view.
        /// </summary>
        /// /// <param name="view">The generated menu view.</param>
        protected override void SetMenuView(MenuView view)
        {
            avatarSelectionMenuView = view as AvatarSelectionMenuView;
        }

        protected override void CreateMenuModel()
        {
            avatarSelectionMenuModel = new AvatarSelectionMenuModel();
        }

        private void OnEnable()
        {
            avatarSelectionMenuView.ChangeLanguage();
        }

        /// <summary>
        /// Avatar button clicked.
        /// </summary>
        public void OnAvatarSelected(int index)
        {
            avatarIndex = index;
            SelectAvatar(avatarIndex);
        }

        public void OnGenderSelected()
        {
            // Steps through indices 0 to 7 and wraps, so 7 goes to 0. This ignores the current
            // gender.
            avatarIndex = (avatarIndex + 1) % 8;
            SelectAvatar(avatarIndex);
        }

        public void SelectAvatar(int selectedAvatarIndex)
        {
            Debug.Log("Select avatar index: " + selectedAvatarIndex);
            // Every selection raises this event, including selections made by the gender toggle.
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            AvatarSelectedCallback?.Invoke(selectedAvatarIndex);
        }

        /// <summary>
        /// Confirm button clicked.
        /// </summary>
        public void OnConfirmButtonClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            EventBus.TriggerEvent(new PlayCompletionSoundEvent());
            ConfirmClickedCallback?.Invoke();
        }

        /// <summary>
        /// Recalibrate button clicked.
        /// </summary>
        public void OnRecalibrateButtonClicked()
        {
            // The confirmation event is raised before the back callback runs.
            EventBus.TriggerEvent(new ConfirmationEvent());
            BackClickedCallback?.Invoke();
        }
    }
}
