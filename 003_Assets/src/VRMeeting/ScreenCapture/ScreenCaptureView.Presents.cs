using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace VRMeeting.ScreenCapture {
    public partial class ScreenCaptureView {

        // Shows the states of the view (submenus, review mode, countdown, uploading, review image).
        void BindUIPresents () {
            isTimerSubmenuOn
                .Subscribe(SetSelectedTimerSubmenu)
                .AddTo(this);

            isResolutionSubmenuOn
                .Subscribe(SetSelectedResolutionSubmenu)
                .AddTo(this);

            // the submenu panel opens with the first submenu and closes with the last one
            var isAnySubmenuOn = isTimerSubmenuOn
                .CombineLatest(isResolutionSubmenuOn, (timerOn, resolutionOn) => timerOn || resolutionOn)
                .DistinctUntilChanged();
            // The combined flag changes only on a transition, so the panel appears once when the
            // first submenu opens, not again for the second.
            isAnySubmenuOn
                .Where(x => x)
                .Subscribe(PlaySubmenuAppearAnimation)
                .AddTo(this);
            // Skip(1) drops the first combined value, so the starting closed state never plays the
            // disappear animation.
            isAnySubmenuOn
                .Skip(1)
                .Where(x => !x)
                .Subscribe(PlaySubmenuDisappearAnimation)
                .AddTo(this);

            isReviewImageModeActived
                .Subscribe(SetSelectedReviewImageMode)
                .AddTo(this);

            // no central buttons while counting down
            isCountdowning
                .Subscribe(SetActiveCountdownText)
                .AddTo(this);
            isCountdowning
                .Where(x => x)
                .Subscribe(ActiveCentralBtns)
                .AddTo(this);
            isCountdowning
                .Where(x => !x)
                .Subscribe(InactiveCentralBtns)
                .AddTo(this);

            isImageUploading
                .Subscribe(x => cloudImageLoadingIndicator.SetActive(x))
                .AddTo(this);

            // ObserveEveryValueChanged checks the field every frame. A new texture reference
            // updates the review image, but changes made inside the same texture do not.
            this.ObserveEveryValueChanged(x => x.tumbnailTexture)
                .Subscribe(SetReviewingImage)
                .AddTo(this);
        }
    }
}
