/*
 * Shows one remote user's screen-capture device in the scene. It places and orients the device,
 * turns a billboard toward the local headset each frame, and shows that user's avatar snapshot. It
 * also drives a countdown label, the flash animations and an indicator animator from a countdown
 * number. Callers set TargetUserID before Start and push state through the public setters. Start
 * wires the reactive bindings, so values pushed earlier are applied once it subscribes, and
 * because the countdown is a reactive property, only changes in the number reach the UI.
 */
using System;
using System.Linq;
using CommonComponent;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Users;

namespace VRMeeting.ScreenCapture.NetworkView
{
    public class ScreenCaptureNetworkViewController : MonoBehaviour
    {
        [SerializeField] Transform camModeRotateRig;
        [SerializeField] Transform billboardRig;
        [SerializeField] Animation flashAnimator;
        [Space] [SerializeField] Animator indicatorAnimator;
        [SerializeField] RawImage avatarImage;
        [SerializeField] TextMeshProUGUI countdownText;

        Texture2D avatarSnapshotTexture;
        /// <summary>
        /// Starts at 0, and subscribing in BindUIPresents emits the current value at once. So when
        /// Start runs, the indicator takes the close-then-idle path unless a positive count was
        /// already pushed.
        /// </summary>
        IntReactiveProperty countingNumber = new IntReactiveProperty();

        public string TargetUserID { get; set; }

        void Start()
        {
            RegisterDisposables();
            BindUIPresents();
            // TargetUserID must already be set when Start runs, because the snapshot is looked up
            // by that ID.
            LoadAvatarSnapshot(TargetUserID);
        }

        void RegisterDisposables()
        {
            countingNumber.AddTo(this);
        }

        public void LoadAvatarSnapshot(string uid)
        {
            var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(uid);
            // An unknown or offline user clears the stored texture, and the per-frame observer in
            // BindUIPresents then removes it from the avatar image.
            if (user == null)
            {
                Debug.Log("[ScreenCaptureNetworkViewController][LoadAvatarSnapshot] Get user fail. UID:" + uid);
                avatarSnapshotTexture = null;
                return;
            }

            // The success callback may arrive later; it only stores the texture, and the per-frame
            // observer applies it. A failure only logs, leaving any earlier texture shown.
            VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(user, (txr, _, _) => { avatarSnapshotTexture = txr; },
                err =>
                {
                    Debug.LogFormat(
                        "[ScreenCaptureNetworkViewController][LoadAvatarSnapshot] Get AvatarSnapshot fail. UID:{0} Error:{1}",
                        uid, err);
                });
        }

        public void SetPositionAndRotation(Vector3 pos, Vector3 rot)
        {
            transform.SetPositionAndRotation(pos, Quaternion.Euler(rot));
        }

        public void SetAsSelfieMode()
        {
            // Turns the device rig half a turn about its local X axis for selfie mode;
            // SetAsNormalMode puts it back to no rotation.
            camModeRotateRig.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
        }

        public void SetAsNormalMode()
        {
            camModeRotateRig.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }

        public void TriggerBigFlash()
        {
            flashAnimator.Play("Big Flash");
        }

        public void UpdateCountingNumber(int number)
        {
            countingNumber.Value = number;
        }

        void BindUIPresents()
        {
            // Polls the field every frame, so a texture stored later by the asynchronous snapshot
            // callback is shown on the next frame.
            this.ObserveEveryValueChanged(x => x.avatarSnapshotTexture)
                .Subscribe(ApplyAvatarTexture)
                .AddTo(this);

            // Keeps the billboard facing the local head while staying upright. The target takes
            // the head's X and Z but this object's own Y, so the rig only turns about the vertical
            // axis.
            this.UpdateAsObservable()
                .Select(_ => VRSystem.instance.HmdManager.CameraHeadObj.transform.position)
                .Select(aimPoint => new Vector3(aimPoint.x, transform.position.y, aimPoint.z))
                .Subscribe(aimPoint => { billboardRig.LookAt(aimPoint); })
                .AddTo(this);

            countingNumber.Subscribe(OnCountingNumberChanged).AddTo(this);
        }

        void ApplyAvatarTexture(Texture2D txr)
        {
            avatarImage.texture = txr;
        }

        void OnCountingNumberChanged(int n)
        {
            // Zero or below ends the countdown: the number is hidden, the indicator closes, and
            // one second later it returns to its avatar state.
            if (n <= 0)
            {
                countdownText.alpha = 0;
                countdownText.text = "";

                TweenIndicatorToCloseState();

                Observable.Timer(TimeSpan.FromSeconds(1d))
                    .Subscribe(_ => { TweenIndicatorToAvatarState(); });
            }
            else
            {
                countdownText.alpha = 1;
                countdownText.text = n.ToString();
                flashAnimator.Play("Small Flash");

                // Called for every number, but CrossFadeToAnimState skips it once the animator is
                // in OpenTimer or Opened. In a 3, 2, 1 countdown only the 3 opens the timer, while
                // every number still updates the text and plays the small flash.
                TweenIndicatorToCountingState();
            }
        }

        void TweenIndicatorToCloseState()
        {
            CrossFadeToAnimState("Close", 0f, "Close", "OpenUserIcon");
        }

        void TweenIndicatorToAvatarState()
        {
            CrossFadeToAnimState("Idle", 0f, "Idle");
        }

        void TweenIndicatorToCountingState()
        {
            CrossFadeToAnimState("OpenTimer", 0f, "OpenTimer", "Opened");
        }

        /// <summary>
        /// Cross-fades layer 0 to targetState unless the current state matches one of
        /// excludeFromStates, so a repeated request does not restart a state already reached. A
        /// duration of 0 switches at once.
        /// </summary>
        void CrossFadeToAnimState(string targetState, float normalizedTransitionDuration, params string[] excludeFromStates)
        {
            var currentAnimatorStateInfo= indicatorAnimator.GetCurrentAnimatorStateInfo(0);
            if (excludeFromStates.Any(currentAnimatorStateInfo.IsName))
            {
                return;
            }

            indicatorAnimator.CrossFade(targetState, normalizedTransitionDuration);
        }
    }
}
