/*
 * Drives the floating control panel shown while a movie plays on a 360 sphere. Each frame it
 * copies playback state from a MovieTexture into the view, and it forwards button and bar events
 * to the content controller of a PDSStatusBarForMovWindowController. It also switches the sphere
 * material's stereo packing. SetMovieCore must bind a movie before Update or the play mode calls
 * do anything useful, and UnInit unbinds it. Showing the panel lifts the controller and hand
 * materials to a foreground render queue and starts an auto-hide countdown of about four seconds.
 * Hiding restores the controller queues, hides the controller models and laser pointer, and
 * registers a hand pinch command that brings the panel back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting;
using VRMeeting.Commands;
using VRMeeting.PDS.UI.Panel;
using RenderHeads.Media.AVProVideo;

namespace JalveVik
{
    public class Control360PanelController : MonoBehaviour
    {
        /// <summary>
        /// Stereo layout of the video. SetPlayMode maps Normal to StereoPacking.None, UpDown to
        /// TopBottom and LeftRight to LeftRight. Normal is zero, so it is the default value of
        /// nowPlayMode.
        /// </summary>
        public enum PlayMode
        {
            Normal = 0,
            LeftRight,
            UpDown,
        }

        /// <summary>
        /// Render queue given to controller and hand materials while the panel is visible. It is
        /// above Unity's Transparent queue of 3000, so these materials draw after objects left in
        /// the default transparent queue.
        /// </summary>
        private static readonly int ForegroundRenderQueue = 3100;

        [SerializeField]
        private GameObject sphereObj;
        /// <summary>
        /// Instance material taken from Renderer.material in Awake, so stereo changes made by
        /// SetPlayMode affect only this sphere and not the shared asset.
        /// </summary>
        private Material sphereMaterial;
        /// <summary>
        /// Stereo helper on the sphere. Awake points it at the HMD eye camera.
        /// </summary>
        private UpdateMultiPassStereo avproMultiPassStereo;
        [SerializeField]
        private GameObject panelObj;
        [SerializeField]
        private Control360PanelView view;
        public Control360PanelView View { get { return view; } }
        /// <summary>
        /// Set by SetMovieCore and cleared by UnInit. While it is null, Update returns at once and
        /// most click handlers log an error and return.
        /// </summary>
        private PDSStatusBarForMovWindowController statusBarMovController;
        private MovieTexture nowTexture = null;
        /// <summary>
        /// Scale the content controller had before SetOriPanelScale shrank it. ResetOriPanelScale
        /// puts it back.
        /// </summary>
        private Vector3 originalPanelScale;
        /// <summary>
        /// Kept so that SetUIStatus can disable the publish button again when it rebuilds the
        /// buttons for an unpublished movie.
        /// </summary>
        private bool isOverLimit = false;
        private PlayMode nowPlayMode;
        /// <summary>
        /// Whether panelObj is meant to be visible. It starts true and is set back to true by
        /// SetMovieCore.
        /// </summary>
        private bool isShow = true;
        private Video360SphereHandPinchCommand handPinchCmd;
        /// <summary>
        /// Tracks registration with the hotkey manager. Every register or unregister call checks it
        /// first, so each state change happens only once.
        /// </summary>
        private bool isRegisterHanPinchCmd = false;
        /// <summary>
        /// Frames counted while the panel is hidden. Update ignores press-ups until it reaches 35,
        /// and the counter wraps to 0 at 10000 so it stays bounded.
        /// </summary>
        private int HideCount = 0;
        /// <summary>
        /// Handle of the running auto-hide countdown, or null when none runs. It lets a new
        /// countdown stop the old one.
        /// </summary>
        private Coroutine hideControlBarAfterSecsCoroutine;
        /// <summary>
        /// Seconds ticked by HideControlBarAfterSecs. OnHoverPanel resets it to 0, which restarts
        /// the countdown while the pointer stays on the panel.
        /// </summary>
        private int hidePanelCount = 0;

        /// <summary>
        /// Pinch command registered only while the panel is hidden. Releasing the pinch toggles the
        /// panel back on, unless OnExitClicked has set the exit flag.
        /// </summary>
        private class Video360SphereHandPinchCommand : Command
        {
            public override string HintNameKey => "STRING_CallOutHint_OpenVideoControl";

            private Control360PanelController panelCtrl;
            /// <summary>
            /// While this is true, ExecutePressUp does nothing. OnExitClicked sets it, and every
            /// other path that touches it sets it to false.
            /// </summary>
            private bool isExit360Mode = false;

            public Video360SphereHandPinchCommand(Control360PanelController panelCtrl)
            {
                this.panelCtrl = panelCtrl;
            }

            public void SetIsExit360Mode(bool isExit360Mode)
            {
                this.isExit360Mode = isExit360Mode;
            }

            public override void ExecutePress(Hand handId)
            {

            }

            public override void ExecutePressDown(Hand handId)
            {

            }

            /// <summary>
            /// Only the release acts; the press and hold overrides are empty.
            /// </summary>
            public override void ExecutePressUp(Hand handId)
            {
                if (isExit360Mode)
                    return;

                panelCtrl.ToogleShowHide();
            }
        }


        /// <summary>
        /// Creates the pinch command once, then caches the sphere's material instance and binds the
        /// multi-pass stereo helper to the eye camera. sphereObj must carry both a Renderer and an
        /// UpdateMultiPassStereo.
        /// </summary>
        void Awake()
        {
            if (handPinchCmd == null)
            {
                handPinchCmd = new Video360SphereHandPinchCommand(this);
            }
            sphereMaterial = sphereObj.GetComponent<Renderer>().material;
            avproMultiPassStereo = sphereObj.GetComponent<UpdateMultiPassStereo>();
            avproMultiPassStereo.Camera = VRSystem.instance.HmdManager.CameraEyeObj.GetComponent<Camera>();
           
        }

        void OnEnable()
        {
            VRMeetingAvatar selfAvatar = VRMeetingAvatarManager.instance.SelfAvatar;
            VRAvatarVisualEffectManager.instance.SetVisualEffectEnable(selfAvatar, VRAvatarVisualEffectManager.ControllerType.Video360, true);

            // The original queues must be stored before they are overwritten with
            // ForegroundRenderQueue. In the other order the stored values would already be 3100,
            // and the restore calls would leave the materials in the foreground.
            StoreControllerRenderQueue();
            UpdateControllerRenderQueueToForeground();
            StoreHandRenderQueue();
            UpdateHandRenderQueueToForeground();

            MovePanelFrontOfPlayer();

            //in non vr mode, there is no pinch gesture
            if (VRSystem.instance.IsNonVRMode)
            {
                handPinchCmd.SetIsExit360Mode(false);
                if (isRegisterHanPinchCmd)
                {
                    Debug.Log("[Control360PanelController::OnEnable] isRegisterHanPinchCmd true do unregister hand pinch");
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(handPinchCmd, Command.TriggerHand.Either);
                    isRegisterHanPinchCmd = false;
                }
            }
            else
            {
                // In VR mode the auto-hide countdown starts right away. The non-VR branch above
                // starts no countdown and drops any pinch registration.
                StartHideControlBar();
            }

            // The play mode is reapplied one frame later. StopAllCoroutines in OnDisable cancels
            // this if the object is disabled before then.
            StartCoroutine(ResetPlayModeCoroutine());
        }

        IEnumerator ResetPlayModeCoroutine()
        {
            yield return null;
            ReSetPlayMode();
        }

        /// <summary>
        /// Undoes OnEnable. It puts back the stored controller and hand queues, shows the
        /// controller models and laser pointer again, turns off the avatar effect and unregisters
        /// the pinch command.
        /// </summary>
        void OnDisable()
        {
            StopAllCoroutines();
            RestoreControllerRenderQueue();
            RestoreHandRenderQueue();
            HideControllerModel(false);
            HideLaserPointerIn360Mode(false);
            VRMeetingAvatar selfAvatar = VRMeetingAvatarManager.instance.SelfAvatar;
            VRAvatarVisualEffectManager.instance.SetVisualEffectEnable(selfAvatar, VRAvatarVisualEffectManager.ControllerType.Video360, false);
            handPinchCmd.SetIsExit360Mode(false);
            if (isRegisterHanPinchCmd)
            {
                Debug.Log("[Control360PanelController::OnDisable] isRegisterHanPinchCmd true do unregister hand pinch");
                VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(handPinchCmd, Command.TriggerHand.Either);
                isRegisterHanPinchCmd = false;
            }
        }

        /// <summary>
        /// Binds a movie to the panel. Each call adds another buffering subscription, so it should
        /// be paired with UnInit, which removes one. The panel is forced visible and isShow is set
        /// to true to match, so the pinch command is unregistered.
        /// </summary>
        public void SetMovieCore(PDSStatusBarForMovWindowController statusBarMovController, MovieTexture texture, float duration)
        {
            Debug.Log("[Control360PanelController::SetMovieCore]");
            this.statusBarMovController = statusBarMovController;

            nowTexture = texture;
            ReceiveBufferingEvent();
            // The buffering indicator stays on until the texture reports its first frame, after
            // which OnBufferingChanged takes over.
            view.SetBuffering(!nowTexture.IsGetFirstFrame());
            view.SetDuration(duration);
            MovePanelFrontOfPlayer();
            
            panelObj.SetActive(true);

            if (handPinchCmd == null)
            {
                handPinchCmd = new Video360SphereHandPinchCommand(this);
            }
            handPinchCmd.SetIsExit360Mode(false);
            if (isRegisterHanPinchCmd)
            {
                Debug.Log("[Control360PanelController::SetMovieCore] isRegisterHanPinchCmd true do unregister hand pinch");
                VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(handPinchCmd, Command.TriggerHand.Either);
                isRegisterHanPinchCmd = false;
            }
            isShow = true;
        }

        /// <summary>
        /// Does nothing when no texture is bound. It subscribes OnBufferingChanged to the current
        /// nowTexture.
        /// </summary>
        public void ReceiveBufferingEvent()
        {
            Debug.Log("[Control360PanelController::ReceiveBufferingEvent]");
            if (nowTexture == null)
                return;

            nowTexture.OnBufferingChanged += OnBufferingChanged;
        }

        /// <summary>
        /// Does nothing when no texture is bound. It must run before nowTexture is replaced or
        /// cleared, or the old texture keeps the subscription.
        /// </summary>
        public void UnReceiveBufferingEvent()
        {
            Debug.Log("[Control360PanelController::UnReceiveBufferingEvent]");
            if (nowTexture == null)
                return;

            nowTexture.OnBufferingChanged -=OnBufferingChanged;
        }

        void OnBufferingChanged(object obj, bool isBuffering)
        {
            Debug.LogFormat("[Control360PanelController][OnBufferingChanged] isBuffering:{0}", isBuffering);
            if (view != null)
            {
                view.SetBuffering(isBuffering);
            }
        }

        /// <summary>
        /// Flattens the head's forward vector onto the horizontal plane without normalizing it,
        /// steps 0.8 times that vector ahead, lowers the point by 0.2 and faces the panel along the
        /// flattened vector. For example, a head at (0,1.6,0) looking along (0,0.5,0.866) gives vec
        /// (0,0,0.866) and a position of (0,1.4,0.693), so the panel comes closer as the head tilts
        /// up or down.
        /// </summary>
        void MovePanelFrontOfPlayer()
        {
            Vector3 vec = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            vec.y = 0;
            Vector3 pos = (VRSystem.instance.HmdManager.CameraHeadObj.transform.position + vec * 0.8f);
            pos.y -= 0.2f;
            transform.position = pos;
            transform.LookAt(transform.position + vec);
        }

        /// <summary>
        /// Viewers who did not create the movie get no publish or play-mode buttons. The creator
        /// gets the lock button while sharing is locked, and otherwise publish or unpublish
        /// depending on isPublish. The over-limit state disables the button only while the movie is
        /// unpublished.
        /// </summary>
        public void SetUIStatus(bool isPublish, bool isSelfCreate)
        {
            Debug.Log($"[Control360PanelController::SetUIStatus] isPublish:{isPublish}, isSelfCreate:{isSelfCreate}");
            view.ChangeStyle(isPublish);
            if (!isSelfCreate)
            {
                view.SetPublishBtnUI(false, false, false);
                view.SetPlayModeBtnUI(false);
                view.HideControl();
            }
            else
            {
                view.ShowControl();
                if (statusBarMovController != null && statusBarMovController.IsLockShare)
                {
                    view.SwitchToPublishBtnLock();
                }
                else
                {
                    view.SetPublishBtnUI(!isPublish, isPublish, false);
                }

                if (isOverLimit && !isPublish)
                {
                    SetOverLimit(true);
                }
            }
        }

        /// <summary>
        /// Stores the flag for later SetUIStatus calls and enables or disables the publish button
        /// now.
        /// </summary>
        public void SetOverLimit(bool isOverLimit)
        {
            this.isOverLimit = isOverLimit;
            if (isOverLimit)
            {
                view.SetPublishBtnDisabled();
            }
            else
            {
                view.SetPublishBtnEnabled();
            }
        }

        public void InitTitle(string title)
        {
            Debug.Log("[Control360PanelController::InitTitle]");
            view.SetTitleText(title);
        }

        public void InitVolumeUI(int volume, bool isMute)
        {
            Debug.Log("[Control360PanelController::InitVolumeUI]");
            view.SetAudioVolume(volume);
            view.SetMute(isMute);
        }

        /// <summary>
        /// Leaves 360 mode on the content side. It restores the content scale if that is still
        /// shrunk, lets the content controller sync volume and exit, and stops the auto-hide
        /// countdown. It needs a bound statusBarMovController and logs an error otherwise.
        /// </summary>
        public void Hide()
        {
            Debug.Log("[Control360PanelController::Hide]");
            if (statusBarMovController == null)
            {
                Debug.LogError("[Control360PanelController::Hide] statusBarMovController should not null, please check init/uninit functions");
                return;
            }
            ResetOriPanelScale();
            statusBarMovController.GetContentController().CheckVolumeAndSyncDataWhenExit360Mode();
            statusBarMovController.GetContentController().On360ModeExit();
            StopHideControlBarCoroutine();
        }

        /// <summary>
        /// The unsubscribe has to come first, because UnReceiveBufferingEvent needs nowTexture
        /// before it is set to null.
        /// </summary>
        public void UnInit()
        {
            Debug.Log("[Control360PanelController::UnInit]");
            UnReceiveBufferingEvent();
            statusBarMovController = null;
            nowTexture = null;
        }

        /// <summary>
        /// The scale argument is not what gets saved. The content controller's current scale is
        /// saved, then the argument is applied. Update calls this with 0.001 whenever the content
        /// grows above 0.2, so a content scale of (1,1,1) is saved and replaced by
        /// (0.001,0.001,0.001). A null statusBarMovController is not checked here.
        /// </summary>
        public void SetOriPanelScale(Vector3 scale)
        {
            originalPanelScale = statusBarMovController.GetContentController().transform.localScale;
            Debug.Log($"[Control360PanelController][SetOriPanelScale] SetScale:{scale}, originalPanelScale:{originalPanelScale}");
            statusBarMovController.GetContentController().transform.localScale = scale;
        }

        public Vector3 GetOriPanelScale()
        {
            Debug.Log($"[Control360PanelController][GetOriPanelScale] originalPanelScale:{originalPanelScale}");
            return originalPanelScale;
        }

        /// <summary>
        /// Restores the saved scale only while x is at most 0.1, that is, while the content still
        /// has the shrunk scale. A scale already above that is left alone.
        /// </summary>
        public void ResetOriPanelScale()
        {
            Debug.Log($"[Control360PanelController][ResetOriPanelScale] originalPanelScale:{originalPanelScale}");
            if (statusBarMovController.GetContentController().transform.localScale.x <= 0.1f)
            {
                statusBarMovController.GetContentController().transform.localScale = originalPanelScale;
            }
        }

        /// <summary>
        /// Runs each frame once a movie is bound. Position is divided by 1000 to turn milliseconds
        /// into seconds, and the second argument is false while the time bar is held down.
        /// </summary>
        void Update()
        {
            if (statusBarMovController == null) return;
            view.SetBtnState(nowTexture.GetState());
            view.SetCurrentPlayTime(nowTexture.GetCurrentPosition() / 1000f,!statusBarMovController.GetContentController().GetIsPlayTimeBarPressDown());

            // Keeps the content window shrunk while in 360 mode. The first shrink after a restore
            // saves the normal scale through SetOriPanelScale.
            if (statusBarMovController.GetContentController().transform.localScale.x > 0.2f)
            {
                 SetOriPanelScale(new Vector3(0.001f, 0.001f, 0.001f));
            }

            // While the panel is hidden, any press-up counts only after 35 frames. HideCount keeps
            // counting past 35, so later presses are also accepted, and the toggle sets it back to
            // 0.
            if (!isShow)
            {
                if (HideCount >= 35)
                {
                   if(IsUserPressUp())
                   {
                       ToogleShowHide();
                       HideCount = 0;
                   }
                }
                HideCount++;
                if (HideCount >= 10000)
                {
                    HideCount = 0;
                }
            }
        }

        /// <summary>
        /// In non-VR mode only a trigger release on either hand counts. In VR mode a trigger, grip
        /// or touch pad release on either hand counts.
        /// </summary>
        private bool IsUserPressUp()
        {
            bool isUserPressUp = false;
            if (VRSystem.instance.IsNonVRMode)
            {
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT) ||
                   VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                {
                    isUserPressUp = true;
                }
            }
            else
            {
                if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT) ||
                        VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT) ||
                        VRSystem.instance.Input.GetPressUp(ButtonId.GRIP, Hand.LEFT) ||
                        VRSystem.instance.Input.GetPressUp(ButtonId.GRIP, Hand.RIGHT) ||
                        VRSystem.instance.Input.GetPressUp(ButtonId.TOUCH_PAD, Hand.LEFT) ||
                        VRSystem.instance.Input.GetPressUp(ButtonId.TOUCH_PAD, Hand.RIGHT))
                {
                    isUserPressUp = true;
                }
            }
            return isUserPressUp;
        }

        /// <summary>
        /// Flips visibility. The show branch raises only the controller queues, not the hand
        /// queues; that call also shows the controller models and laser pointer. It then recenters
        /// the panel and unregisters the pinch. The hide branch restores the controller queues,
        /// hides the models and pointer, and registers the pinch. StartHideControlBar then starts a
        /// countdown only when the panel is now shown.
        /// </summary>
        public void ToogleShowHide()
        {
            Debug.Log("[Control360PanelController::ToogleShowHide]");
            isShow = !isShow;
            panelObj.SetActive(isShow);
            if (isShow)
            {
                UpdateControllerRenderQueueToForeground();
                MovePanelFrontOfPlayer();
                HideCount = 0;
                handPinchCmd.SetIsExit360Mode(false);
                if (isRegisterHanPinchCmd)
                {
                    Debug.Log("[Control360PanelController::ToogleShowHide] isRegisterHanPinchCmd true do unregister hand pinch");
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(handPinchCmd, Command.TriggerHand.Either);
                    isRegisterHanPinchCmd = false;
                }
            }
            else
            {
                HideCount = 0;
                RestoreControllerRenderQueue();
                HideControllerModel(true);
                HideLaserPointerIn360Mode(true);
                handPinchCmd.SetIsExit360Mode(false);
                if (!isRegisterHanPinchCmd)
                {
                    Debug.Log("[Control360PanelController::ToogleShowHide] isRegisterHanPinchCmd false do register hand pinch");
                    VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(handPinchCmd, Command.TriggerHand.Either);
                    isRegisterHanPinchCmd = true;
                }
            }

            StartHideControlBar();
        }

        /// <summary>
        /// Always stops the previous countdown first, so at most one runs. Each control handler
        /// calls this, which pushes the auto-hide back; when the panel is hidden no new countdown
        /// starts.
        /// </summary>
        private void StartHideControlBar()
        {
            Debug.Log("[Control360PanelController::StartHideControlBar]");
            StopHideControlBarCoroutine();

            if (!isShow) return;

            Debug.Log("[Control360PanelController::StartHideControlBar] before StartCoroutine");
            hideControlBarAfterSecsCoroutine = StartCoroutine(HideControlBarAfterSecs());
        }

        private void StopHideControlBarCoroutine()
        {
            if (hideControlBarAfterSecsCoroutine != null)
            {
                StopCoroutine(hideControlBarAfterSecsCoroutine);
                hideControlBarAfterSecsCoroutine = null;
            }
        }

        /// <summary>
        /// The loop runs while the count is at most 3, so the count goes 1, 2, 3, 4 with a
        /// one-second wait after each step. That hides the panel after about four seconds without a
        /// hover. The hide steps match the hide branch of ToogleShowHide.
        /// </summary>
        IEnumerator HideControlBarAfterSecs()
        {
            hidePanelCount = 0; // To avoid the the sum of seconds is over 3 caused by ToogleShowHide function
            while (hidePanelCount <= 3)
            {
                hidePanelCount++;
                Debug.Log($"[Control360PanelController::HideControlBarAfterSecs] before hidePanelCount:{hidePanelCount}");
                yield return new WaitForSeconds(1.0f);
            }

            panelObj.SetActive(false);
            isShow = false;
            hidePanelCount = 0;
            RestoreControllerRenderQueue();
            HideControllerModel(true);
            HideLaserPointerIn360Mode(true);
            handPinchCmd.SetIsExit360Mode(false);
            if (!isRegisterHanPinchCmd)
            {
                Debug.Log("[Control360PanelController::HideControlBarAfterSecs] isRegisterHanPinchCmd false do register hand pinch");
                VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(handPinchCmd, Command.TriggerHand.Either);
                isRegisterHanPinchCmd = true;
            }

            Debug.Log($"[Control360PanelController::HideControlBarAfterSecs] after hidePanelCount:{hidePanelCount}");
        }

        /// <summary>
        /// Updates the view, lets the status bar controller publish, then restarts the countdown.
        /// </summary>
        public void OnPublishBtnClick()
        {
            Debug.Log("[Control360PanelController::OnPublishBtnClick]");
            view.OnPublishBtnClick();
            statusBarMovController.OnPublishBtnClick();
            StartHideControlBar();
        }

        public void OnUnPublishBtnClick()
        {
            Debug.Log("[Control360PanelController::OnUnPublishBtnClick]");
            view.OnUnPublishBtnClick();
            statusBarMovController.UnPublishAndCast();
            StartHideControlBar();
        }

        /// <summary>
        /// The exit flag is set before the sphere manager hides, so a pinch release that arrives
        /// while exiting does not reopen the panel. The controller visuals go back to normal here.
        /// </summary>
        public void OnExitClicked()
        {
            Debug.Log("[Control360PanelController::OnExitClicked]");
            handPinchCmd.SetIsExit360Mode(true);
            RestoreControllerRenderQueue();
            HideControllerModel(false);
            HideLaserPointerIn360Mode(false);
            Video360SphereManager.Instance.Hide();
        }

        public void OnPlayPauseClicked()
        {
            Debug.Log("[Control360PanelController::OnPlayPauseClicked]");
            if (statusBarMovController == null)
            {
                Debug.LogError("[Control360PanelController::OnPlayPauseClicked] statusBarMovController is null");
                return;
            }
            statusBarMovController.GetContentController().OnPlayPauseBtnClicked();
            view.ShowPlayPauseNotify(statusBarMovController.GetContentController().IsPlay);
            StartHideControlBar();
        }

        public void OnVolumeChanged(float volume)
        {
            Debug.Log($"[Control360PanelController::OnVolumeChanged] volume:{volume}");
            if (statusBarMovController == null)
            {
                Debug.LogError("[Control360PanelController::OnVolumeChanged] statusBarMovController is null");
                return;
            }
            // Exactly zero shows the mute icon, and any other value clears it. The comparison is
            // an exact float comparison.
            if (volume == 0)
                view.SetMute(true);
            else
                view.SetMute(false);

            statusBarMovController.GetContentController().OnVolumeChanged(volume);
            StartHideControlBar();
        }

        public void OnVolumeBarPressUp(Hand hand, InputInfo info)
        {
            Debug.Log($"[Control360PanelController::OnVolumeBarPressUp] hand:{hand}");
            if (statusBarMovController == null)
            {
                Debug.LogError("[Control360PanelController::OnVolumeBarPressUp] statusBarMovController is null");
                return;
            }
            statusBarMovController.GetContentController().OnVolumeBarPressUp(hand, info);
            StartHideControlBar();
        }

        public void OnAudioBtnClicked()
        {
            Debug.Log($"[Control360PanelController::OnAudioBtnClicked]");
            if (statusBarMovController == null)
            {
                Debug.LogError("[Control360PanelController::OnAudioBtnClicked] statusBarMovController is null");
                return;
            }
            // After mute is toggled, the view shows 0 while muted, and otherwise the texture
            // volume cut down to an int.
            statusBarMovController.GetContentController().OnAudioBtnClicked();
            if (statusBarMovController.GetContentController().IsMute())
            {
                view.SetAudioVolume(0);
            }
            else
            {
                view.SetAudioVolume((int)nowTexture.GetVolume());
            }           
            StartHideControlBar();
        }

        public void OnPlayTimeBarPressDown(Hand hand, InputInfo info)
        {
            Debug.Log("[Control360PanelController::OnPlayTimeBarPressDown]");
            if (statusBarMovController == null)
            {
                Debug.LogError("[Control360PanelController::OnPlayTimeBarPressDown] statusBarMovController is null");
                return;
            }
            statusBarMovController.GetContentController().OnPlayTimeBarPressDown(hand, info);
            StartHideControlBar();
        }

        public void OnPlayTimeBarPress(Hand hand, InputInfo info)
        {
            Debug.Log("[Control360PanelController::OnPlayTimeBarPress]");
            if (statusBarMovController == null)
            {
                Debug.LogError("[Control360PanelController::OnPlayTimeBarPress] statusBarMovController is null");
                return;
            }
            statusBarMovController.GetContentController().OnPlayTimeBarPress(hand, info);
            StartHideControlBar();
        }

        public void OnPlayTimeBarPressUp(Hand hand)
        {
            Debug.Log("[Control360PanelController::OnPlayTimeBarPressUp]");
            if (statusBarMovController == null)
            {
                Debug.LogError("[Control360PanelController::OnPlayTimeBarPressUp] statusBarMovController is null");
                return;
            }

            // The seek target is read from the view's play time before the release is forwarded,
            // so the content controller has it when it handles the release.
            statusBarMovController.GetContentController().SetSeekTimeOnUI(view.GetCurrentPlayTime());
            statusBarMovController.GetContentController().OnPlayTimeBarPressUp(hand);
            StartHideControlBar();
        }

        public void OnHoverPanel(Hand hand, InputInfo info)
        {
            // Only resets the second count. It does not start a countdown if none is running.
            hidePanelCount = 0;
        }

        public void DisableControls(bool isDisable)
        {
            view.DisableControls(isDisable, nowTexture);
        }

        /// <summary>
        /// The mode is stored and shown in the view before the material check, so the UI changes
        /// even when the material is missing. In non-VR mode the right eye is forced for the
        /// material. The final call needs a bound statusBarMovController.
        /// </summary>
        public void SetPlayMode(PlayMode mode)
        {
            Debug.Log($"[Control360PanelController::SetPlayMode] {mode}");
            nowPlayMode = mode;
            view.SetPlayMode(mode);
            if (sphereMaterial == null)
            {
                Debug.LogWarningFormat($"[Control360PanelController::SetPlayMode] {mode} sphereMaterial is null");
                return;
            }
            if (mode == PlayMode.Normal)
            {
                VideoRender.SetupStereoMaterial(sphereMaterial, StereoPacking.None);
            }
            else if (mode == PlayMode.UpDown)
            {
                VideoRender.SetupStereoMaterial(sphereMaterial, StereoPacking.TopBottom);
            }
            else if (mode == PlayMode.LeftRight)
            {
                VideoRender.SetupStereoMaterial(sphereMaterial, StereoPacking.LeftRight);
            }
            if (VRSystem.instance.IsNonVRMode)
            {
                VideoRender.SetupStereoEyeModeMaterial(sphereMaterial, StereoEye.Right);
            }

            statusBarMovController.GetContentController().On360PlayModeChanged(mode);
        }

        /// <summary>
        /// Applies the stored mode again, which is Normal until a mode has been set.
        /// </summary>
        public void ReSetPlayMode()
        {
            Debug.Log($"[Control360PanelController::ReSetPlayMode] {nowPlayMode}");
            SetPlayMode(nowPlayMode);
        }

        public PlayMode GetPlayMode()
        {
            return nowPlayMode;
        }

        public void OnPlayModeNormalBtnClick()
        {
            Debug.Log("[Control360PanelController::OnPlayModeNormalBtnClick]");
            SetPlayMode(PlayMode.Normal); 
        }

        public void OnPlayModeUpDownBtnClick()
        {
            Debug.Log("[Control360PanelController::OnPlayModeUpDownBtnClick]");
            SetPlayMode(PlayMode.UpDown);
        }

        public void OnPlayModeLeftRightBtnClick()
        {
            Debug.Log("[Control360PanelController::OnPlayModeLeftRightBtnClick]");
            SetPlayMode(PlayMode.LeftRight);
        }

        /// <summary>
        /// Only hides the panel, and only while it is shown. Clicks in non-VR mode are ignored;
        /// while the panel is hidden, the pinch command and Update's press-up check reopen it.
        /// </summary>
        public void OnVRSystemSphereClicked()
        {
            Debug.Log("[Control360PanelController::OnVRSystemSphereClicked]");
            if (isShow)
            {
                if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode)
                {
                    Debug.Log("[Control360PanelController::OnVRSystemSphereClicked] Ignore this action in viewer mode.");
                    return;
                }
                ToogleShowHide();
            }
        }
            
        public void ShowErrorMsg(string title, string msg)
        {
            // The buffering indicator is turned off first so that it does not sit over the error
            // message.
            view.SetBuffering(false);
            view.ShowErrorMsg(title, msg);
        }

        public void HideErrorMsg()
        {
            view.HideErrorMsg();
        }
        /// <summary>
        /// Shows or hides the models on both controller managers together.
        /// </summary>
        private void HideControllerModel(bool isHide)
        {
            if (isHide)
            {
                VRSystem.instance.LeftControllerManager.HideControllerModel("");
                VRSystem.instance.RightControllerManager.HideControllerModel("");
            }
            else
            {
                VRSystem.instance.LeftControllerManager.ShowControllerModel("");
                VRSystem.instance.RightControllerManager.ShowControllerModel("");
            }
        }
        /// <summary>
        /// Sends a HideLaserPointerIn360ModeEvent carrying isHide on the EventBus.
        /// </summary>
        private void HideLaserPointerIn360Mode(bool isHide)
        {
            
            if (isHide)
            {
                EventBus.TriggerEvent(new VRMeeting.Events.Video360.HideLaserPointerIn360ModeEvent(true));
            }
            else
            {
                EventBus.TriggerEvent(new VRMeeting.Events.Video360.HideLaserPointerIn360ModeEvent(false));
            }
        }
        /// <summary>
        /// Maps each renderer to the render queue its sharedMaterial had at the last store call.
        /// Because sharedMaterial is used, changing a queue affects every renderer that shares that
        /// material.
        /// </summary>
        private Dictionary<Renderer, int> originControllerRenderQueues = new Dictionary<Renderer, int>();
        private Dictionary<Renderer, int> originHandRenderQueues = new Dictionary<Renderer, int>();
        /// <summary>
        /// The dictionary is cleared before it is refilled, because Dictionary.Add throws on a key
        /// that is already present. GetComponentsInChildren with true also collects renderers on
        /// inactive children.
        /// </summary>
        private void StoreControllerRenderQueue()
        {
            originControllerRenderQueues.Clear();

            Renderer[] renderers;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(renderers, originControllerRenderQueues);
            }

            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(renderers, originControllerRenderQueues);
            }
        }

        /// <summary>
        /// Same as the controller store, but for the tracked hand model when one exists.
        /// </summary>
        private void StoreHandRenderQueue()
        {
            originHandRenderQueues.Clear();

            if (HandTrackingSystem.instance.GetHandModelObj() != null)
            {
                var renderers = HandTrackingSystem.instance.GetHandModelObj().GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(renderers, originHandRenderQueues);
            }
        }

        /// <summary>
        /// Sets every controller renderer, including inactive ones, to ForegroundRenderQueue, then
        /// shows the controller models and the laser pointer.
        /// </summary>
        private void UpdateControllerRenderQueueToForeground()
        {
            Renderer[] renderers;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null )
            {
                renderers = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                UpdateRenderQueue(renderers, ForegroundRenderQueue);
            }

            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                UpdateRenderQueue(renderers, ForegroundRenderQueue);
            }
            HideControllerModel(false);
            HideLaserPointerIn360Mode(false);
        }

        private void UpdateHandRenderQueueToForeground()
        {
            if (HandTrackingSystem.instance.GetHandModelObj() != null)
            {
                var renderers = HandTrackingSystem.instance.GetHandModelObj().GetComponentsInChildren<Renderer>(true);
                UpdateRenderQueue(renderers, ForegroundRenderQueue);
            }
        }

        /// <summary>
        /// Only renderers recorded by the last store are restored. Renderers added to the
        /// controllers after that keep the foreground queue.
        /// </summary>
        private void RestoreControllerRenderQueue()
        {
            Renderer[] renderers;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(renderers, originControllerRenderQueues);
            }

            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(renderers, originControllerRenderQueues);
            }
        }
        private void RestoreHandRenderQueue()
        {
            if (HandTrackingSystem.instance.GetHandModelObj() != null)
            {
                var renderers = HandTrackingSystem.instance.GetHandModelObj().GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(renderers, originHandRenderQueues);
            }
        }

        /// <summary>
        /// Skips renderers that have no shared material.
        /// </summary>
        private void UpdateRenderQueue(Renderer[] renderers, int targetRenderQueue)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = targetRenderQueue;
                }
            }
        }

        /// <summary>
        /// Records each renderer's current shared material queue. A renderer with no shared
        /// material is not recorded, and a duplicate renderer would make Add throw.
        /// </summary>
        private void StoreOriginalRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    renderQueues.Add(renderers[i], renderers[i].sharedMaterial.renderQueue);
                }
            }
        }

        /// <summary>
        /// Restores a queue only for renderers that were recorded and still have a shared material.
        /// Others are left as they are.
        /// </summary>
        private void RestoreRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderQueues.ContainsKey(renderers[i]) && renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = renderQueues[renderers[i]];
                }
            }
        }
    }
}
