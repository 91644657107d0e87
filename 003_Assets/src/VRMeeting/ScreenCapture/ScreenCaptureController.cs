/*
 * Runs a hand-held in-world camera tool. Init builds a ScreenCaptureService, the bindings connect
 * the ScreenCaptureView buttons and slider and the ScreenCaptureReviewHelper streams to it, and
 * Enable and Disable turn capture on and off. Enable registers trigger and pinch hotkeys for the
 * holding hand, opens the preview and announces the tool on the EventBus; Disable reverses these
 * steps. Captures go through a countdown observable whose completion calls the service's Capture.
 * Mode and field-of-view changes are raised as EventBus events and applied in handlers this class
 * also listens to. Overlay menus, pointing at UI, handshake events and host lock requests can
 * pause, resume or remove the tool.
 */
using System;
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using UniRx;
using System.Linq;
using VRMeeting.AvatarCollider;
using VRMeeting.Commands;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.UI;
using VRMeeting.HandTracking;
using VRMeeting.ShareScreen;
using VRMeeting.SavedData;
using VRMeeting.Events.PDS;
using VRMeeting.Events.Handshake;
using VRMeeting.Multiplayer;
using VRMeeting.SyncMenu.Tool;

namespace VRMeeting.ScreenCapture
{
    /// <summary>
    /// One instance per spawned camera tool. Most state below belongs to the instance, but the
    /// three public static fields are shared by every instance and are reset whenever an instance
    /// runs Init.
    /// </summary>
    public class ScreenCaptureController : UiAwareTool
    {
        /// <summary>
        /// Scene references assigned in the inspector. Init, Enable and the bindings use them
        /// without null checks, so both must be set.
        /// </summary>
        [SerializeField]
        ScreenCaptureView screenCaptureView;
        [SerializeField]
        ScreenCaptureReviewHelper screenCaptureReviewHelper;

        /// <summary>
        /// Created in Init and disposed in OnDestroy. Every method that touches it assumes Init has
        /// already run.
        /// </summary>
        ScreenCaptureService screenCaptureService;
        /// <summary>
        /// Found in the scene by type in Init. Its isScreenCaptureControllerOnHand flag decides
        /// whether hotkeys capture and whether pointing at UI pauses the tool.
        /// </summary>
        ScreenCaptureDevice screenCaptureDevice;
        /// <summary>
        /// Two commands share one handler: one is bound to the trigger button and the other to a
        /// hand pinch. Both are re-created on every Enable and unregistered in Disable.
        /// </summary>
        ScreenCaptureTakePictureCommand pictureCommand;
        ScreenCaptureTakePictureCommand handTrackingPictureCommand;
        /// <summary>
        /// Records whether capture was on when the first overlay menu gained focus. The last menu
        /// losing focus only re-enables a tool that was on before.
        /// </summary>
        private bool isEnableWhenOverlayMenuFocused;
        /// <summary>
        /// Number of overlay menus currently focused. OnOverlayMenuFocus raises it and
        /// OnOverlayMenuLeaveFocus lowers it.
        /// </summary>
        private int overlayMenuCount;
        private GameObject dummySphereFor3Dof; // 因為螢幕截圖偵測3D動向改以相機系統偵測針對Quest 3與PICO 4 Ultra執行，因此該變數為遺留用。
        /// <summary>
        /// Read in Start, Init, Enable and Disable, so it needs to be set through CurrentHoldHand
        /// before Start runs. It should also stay unchanged between Enable and Disable, because
        /// Disable unregisters the hotkeys from whichever hand it names.
        /// </summary>
        private Hand currentHoldHand;

        /// <summary>
        /// Normalized zoom in 0..1, where 0 maps to fovDegree_Min and 1 to fovDegree_Max; the
        /// slider shows 1 minus this value. The starting 0.5 gives 30 + 0.5 × 68 = 64 degrees.
        /// </summary>
        private float currentFovDegreeNormal = 0.5f;
        const float fovDegree_Min = 30f;
        const float fovDegree_Max = 98f;

        /// <summary>
        /// Countdown length in seconds, set to 0, 3 or 10 by the delay buttons.
        /// </summary>
        private int captureDelayTime = 0;
        /// <summary>
        /// Holds the running countdown subscription. While it exists and is not disposed, new
        /// capture requests are ignored.
        /// </summary>
        private CompositeDisposable countdownRxHandle;
        /// <summary>
        /// Wraps EventBus listening as an observable: subscribing registers a listener, and
        /// disposing the subscription removes it.
        /// </summary>
        private IObservable<ScreenCaptureUploadCallbackEvent> onImageUploadCallback = Observable.FromEvent<Callback<ScreenCaptureUploadCallbackEvent>, ScreenCaptureUploadCallbackEvent>(
            h => new Callback<ScreenCaptureUploadCallbackEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent
        );
        private IObservable<PDSSettingsChangedEvent> onPDSSettingsChanged = Observable.FromEvent<Callback<PDSSettingsChangedEvent>, PDSSettingsChangedEvent>(
            h => new Callback<PDSSettingsChangedEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent
        );
        /// <summary>
        /// Emits only for changes to the ScreenshotResolution setting and drops the event payload.
        /// </summary>
        IObservable<Unit> onCaptureResolutionSettingsChanged => onPDSSettingsChanged.Where(e => e.settingItemId == SettingsItemId.ScreenshotResolution).AsUnitObservable();

        /// <summary>
        /// 是否為太空人手中的螢幕截圖器，如果是，則截出來的影片是否要鎖定右上角的名牌
        /// </summary>
        public static bool CurrentNameTagVisibility = false;
        /// <summary>
        /// Static and set to this instance's transform in Init, so with several instances it refers
        /// to the one that initialized last.
        /// </summary>
        public static Transform LastCamTransform;
        /// <summary>
        /// Shared by all instances. Init resets it to NormalMode and OnScreenCaptureModeChanged
        /// updates it; Enable and the spawn events read it.
        /// </summary>
        public static ScreenCaptureMode CurrentScreenCaptureMode = ScreenCaptureMode.NormalMode;

        bool isScreenCaptureControllerOnHand => screenCaptureDevice.isScreenCaptureControllerOnHand;

        public Hand CurrentHoldHand
        {
            set
            {
                this.currentHoldHand = value;
            }
        }

        /// <summary>
        /// Falls back to false while the service is null, just as ScreenCaptureMode falls back to
        /// NormalMode.
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return screenCaptureService?.IsEnable ?? false;
            }
        }

        public Camera GetCaptureCamera()
        {
            return screenCaptureService?.GetCamera();
        }

        public ScreenCaptureMode ScreenCaptureMode
        {
            get
            {
                return screenCaptureService?.ScreenCaptureMode ?? ScreenCaptureMode.NormalMode;
            }
        }

        /// <summary>
        /// Order matters, because Init creates the service that the bindings, Enable and
        /// NotifyCurrentTransformInfos all use. Listeners added here are removed in OnDestroy,
        /// while the host-lock listener follows OnEnable and OnDisable.
        /// </summary>
        void Start()
        {
            Debug.Log("[ScreenCaptureController::Start]");

            Init();

            BindReacts();
            BindViewReacts();

            Enable();
            NotifyCurrentTransformInfos();

            EventBus.StartListeningEvent<OverlayMenuFocusEvent>(OnOverlayMenuFocus);
            EventBus.StartListeningEvent<OverlayMenuLeaveFocusEvent>(OnOverlayMenuLeaveFocus);
            EventBus.StartListeningEvent<ChangeScreenCaptureModeEvent>(OnScreenCaptureModeChanged);
            EventBus.StartListeningEvent<ChangeScreenCaptureFovEvent>(OnScreenCaptureFovChanged);
            EventBus.StartListeningEvent<HandshakeSyncEvent>(OnHandshakeSyncEvent);

            // spawn螢幕截圖器後瞬間傳送會改變螢幕截圖器的 local position,rotation，這會同時影響對方，所以需要再一次共享posRot
            EventBus.TriggerEvent<ScreenCaptureObjectSpawnEvent>(new ScreenCaptureObjectSpawnEvent(currentHoldHand, transform.position, transform.rotation.eulerAngles, CurrentScreenCaptureMode == ScreenCaptureMode.SelfieMode));

            // Tells listeners which hand holds the tool.
            EventBus.TriggerEvent<ScreenCaptureHandAssignedEvent>(new ScreenCaptureHandAssignedEvent(currentHoldHand));
        }

        /// <summary>
        /// Resets the shared statics, so each new tool starts in normal mode with the name tag
        /// hidden.
        /// </summary>
        void Init()
        {
            // Get ScreenCaptureDevice object.
            screenCaptureDevice = FindObjectOfType<ScreenCaptureDevice>();

            // Construct the functionality service
            screenCaptureService = new ScreenCaptureService();
            CurrentScreenCaptureMode = ScreenCaptureMode.NormalMode;
            CurrentNameTagVisibility = false;
            LastCamTransform = transform;
            screenCaptureView.SetFovSliderValue(currentFovDegreeNormal);
            bool isDetected = currentHoldHand == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager.IsHandDetected : HandTrackingSystem.instance.RightHandManager.IsHandDetected;
            // When nobody holds the device, the tool is placed in front of the head instead.
            if (!isScreenCaptureControllerOnHand)
            {
                // Set the position in front of camera if no one holding the controller
                SetAsNoTrackingModeTransform();
            }

            // Applies the saved resolution to the capture texture and marks the matching submenu
            // toggle before Enable opens the preview.
            UpdateCaptureTextureSizeByResolutionSettings();
            UpdateResolutionSubmenuToggleState();
        }

        /// <summary>
        /// ObserveEveryValueChanged polls each frame. CombineLatest emits once all three streams
        /// have a value, then whenever position, rotation or camera forward changes. Camera forward
        /// only acts as a trigger: the event carries the camera transform plus this transform's
        /// position and Euler rotation. AddTo ties the subscription to this GameObject.
        /// </summary>
        void NotifyCurrentTransformInfos()
        {
            var camTrans = screenCaptureService.GetCamera().transform;
            // Broadcast to overlay menu and all synced menus for update its position and rotation.
            transform.ObserveEveryValueChanged(x => x.position).CombineLatest(transform.ObserveEveryValueChanged(x => x.rotation.eulerAngles), camTrans.ObserveEveryValueChanged(x => x.forward),
                (pos, rot, camForward) => new { pos, rot, camForward })
                .Select(x => new ScreenCaptureUpdateTrasnformEvent(camTrans, x.pos, x.rot))
                .Subscribe(EventBus.TriggerEvent)
                .AddTo(this);
        }

        void Update()
        {
            SwitchPointerActivity();
            Update3DofDummySphereRotation();
        }

        bool previousPointingAtUi = false;
        /// <summary>
        /// Acts only on transitions: starting to point at UI disables capture and stopping
        /// re-enables it, while a steady state does nothing, so per-frame calls do not repeat
        /// Enable or Disable. It is skipped entirely when the device is not on a hand, which leaves
        /// previousPointingAtUi unchanged.
        /// </summary>
        void SwitchPointerActivity()
        {
            if (!isScreenCaptureControllerOnHand) { return; }

            bool pointingAtUi = IsPointingAtUi(currentHoldHand);
            if (!previousPointingAtUi && pointingAtUi)
            {
                Disable();
            }

            if (previousPointingAtUi && !pointingAtUi)
            {
                Enable();
            }

            previousPointingAtUi = pointingAtUi;
        }

        /// <summary>
        /// The host lock listener is tied to the component being enabled, so lock requests are not
        /// received while it is disabled.
        /// </summary>
        void OnEnable()
        {
            EventBus.StartListeningEvent<HostControlBeRequestedToLockSnapshotEvent>(OnHostControlBeRequestedToLockSnapshotEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<HostControlBeRequestedToLockSnapshotEvent>(OnHostControlBeRequestedToLockSnapshotEvent);
        }

        protected void OnDestroy()
        {
            EventBus.StopListeningEvent<OverlayMenuFocusEvent>(OnOverlayMenuFocus);
            EventBus.StopListeningEvent<OverlayMenuLeaveFocusEvent>(OnOverlayMenuLeaveFocus);
            EventBus.StopListeningEvent<ChangeScreenCaptureModeEvent>(OnScreenCaptureModeChanged);
            EventBus.StopListeningEvent<ChangeScreenCaptureFovEvent>(OnScreenCaptureFovChanged);
            EventBus.StopListeningEvent<HandshakeSyncEvent>(OnHandshakeSyncEvent);

            // Disable runs before the service is disposed because it calls the service and
            // unregisters the hotkeys.
            Disable();
            EventBus.TriggerEvent(new ScreenCaptureObjectDestroyEvent());
            screenCaptureService.Dispose();
            if (dummySphereFor3Dof != null)
            {
                Destroy(dummySphereFor3Dof);
            }
        }
        

        /// <summary>
        /// Unparents the tool and places it 0.7 units in front of the head and 0.1 below it.
        /// Forward is first projected onto the horizontal plane, so head pitch does not tilt the
        /// tool or change its height. For example, a head pitched 45° down still gets a level tool
        /// at head height minus 0.1, facing along the head's yaw.
        /// </summary>
        public void SetAsNoTrackingModeTransform()
        {
            var cameraHead = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            transform.SetParent(null);
            Vector3 forward = Vector3.ProjectOnPlane(cameraHead.forward, Vector3.up).normalized;
            float distance = 0.7f;
            float height = -0.1f;
            transform.position = cameraHead.position + forward * distance + Vector3.up * height;
            transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
        }

        /// <summary>
        /// 目前沒用.
        /// </summary>
        public void SetAsHandTrackingModeTransform()
        {
        }
        /// <summary>
        /// 目前沒用.
        /// </summary>
        public void SetAsControllerModeTransform()
        {
        }


        void Update3DofDummySphereRotation()
        {
            if (dummySphereFor3Dof == null) return;

            dummySphereFor3Dof.transform.rotation = currentHoldHand == Hand.LEFT ? VRSystem.instance.LeftControllerManager.ControllerObj.transform.rotation : VRSystem.instance.RightControllerManager.ControllerObj.transform.rotation;
        }

        /// <summary>
        /// Does nothing when the service is already on, so repeated calls register nothing twice.
        /// Otherwise it switches the holding hand's controller model to camera mode and shows the
        /// pinch indicator. It then registers fresh trigger and pinch commands for that hand,
        /// starts the service at the view's camera anchor in the current mode, and shows its
        /// preview texture.
        /// </summary>
        public void Enable()
        {
            Debug.Log("[ScreenCaptureController::Enable]");
            if (!screenCaptureService.IsEnable)
            {
                VRMeetingControllerModelManager.instance.SwitchModelModeStatus(currentHoldHand == Hand.RIGHT, ControllerModel.Mode.CameraTool, true);
                CreateSelfHandTrackingIcon();

                // Set up the take picture command
                pictureCommand = new ScreenCaptureTakePictureCommand(OnTakePictureHotkeyCommand);
                VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(pictureCommand, currentHoldHand == Hand.LEFT ? Command.TriggerHand.LeftHand : Command.TriggerHand.RightHand);

                // Set up the hand tracking take picture command
                handTrackingPictureCommand = new ScreenCaptureTakePictureCommand(OnTakePictureHotkeyCommand);
                VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(handTrackingPictureCommand, currentHoldHand == Hand.LEFT ? Command.TriggerHand.LeftHand : Command.TriggerHand.RightHand);

                // Enable the screen capture.
                screenCaptureService.Enable(screenCaptureView.CameraParentTransform, screenCaptureView.CameraLocalPosition, screenCaptureView.CameraLocalQuaternion, CurrentScreenCaptureMode);

                // Open the screen capture with preview.
                screenCaptureView.OpenCaptureScreen(screenCaptureService.PreviewCameraRenderTexture);

                // Picks the screen layout for the stored mode; any other mode value leaves the
                // layout unchanged.
                switch (CurrentScreenCaptureMode)
                {
                    case ScreenCaptureMode.NormalMode:
                        screenCaptureView.SetNormalModeScreen();
                        break;
                    case ScreenCaptureMode.SelfieMode:
                        screenCaptureView.SetSelfieModeScreen();
                        break;
                }

                EventBus.TriggerEvent<EnableScreenCaptureEvent>(new EnableScreenCaptureEvent(currentHoldHand));

                // spawn螢幕截圖器後瞬間傳送會改變螢幕截圖器的 local position,rotation，這會同時影響對方，所以需要再一次共享posRot
                EventBus.TriggerEvent<ScreenCaptureObjectSpawnEvent>(new ScreenCaptureObjectSpawnEvent(currentHoldHand, transform.position, transform.rotation.eulerAngles, CurrentScreenCaptureMode == ScreenCaptureMode.SelfieMode));
            }
        }

        /// <summary>
        /// Only acts when the service is on. It turns off the camera model mode, hides the pinch
        /// indicators and unregisters both commands from the hand currentHoldHand names. It then
        /// closes the preview, stops the service and raises both the disable and destroy events.
        /// </summary>
        public void Disable()
        {
            Debug.Log("[ScreenCaptureController::Disable]");
            if (screenCaptureService.IsEnable)
            {
                VRMeetingControllerModelManager.instance.SwitchModelModeStatus(currentHoldHand == Hand.RIGHT, ControllerModel.Mode.CameraTool, false);
                DestroySelfHandTrackingIcon();

                if (pictureCommand != null && VRMeetingControllerHotKeyManager.instance != null)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(pictureCommand, currentHoldHand == Hand.LEFT ? Command.TriggerHand.LeftHand : Command.TriggerHand.RightHand);
                }

                if (handTrackingPictureCommand != null && VRMeetingControllerHotKeyManager.instance != null)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(handTrackingPictureCommand, currentHoldHand == Hand.LEFT ? Command.TriggerHand.LeftHand : Command.TriggerHand.RightHand);
                }


                screenCaptureView.CloseCaptureScreen();
                screenCaptureService.Disable();
                EventBus.TriggerEvent<DisableScreenCaptureEvent>(new DisableScreenCaptureEvent(currentHoldHand));
                EventBus.TriggerEvent(new ScreenCaptureObjectDestroyEvent());
            }
        }

        /// <summary>
        /// Mirrors the review helper's thumbnail, navigation availability and cloud loading state
        /// into the view. It also resizes the capture texture whenever the resolution setting
        /// changes.
        /// </summary>
        void BindReacts()
        {
            screenCaptureReviewHelper.textureChangedAsObserable.Subscribe(screenCaptureView.SetTumbnailTexture);
            screenCaptureReviewHelper.isCanNavigatePrevReviewImage.Subscribe(x => screenCaptureView.isCanNavigatePrevReviewImage.Value = x);
            screenCaptureReviewHelper.isCanNavigateNextReviewImage.Subscribe(x => screenCaptureView.isCanNavigateNextReviewImage.Value = x);
            screenCaptureReviewHelper.isCloudImageLoading.Subscribe(x => screenCaptureView.CloudImageLoadingIndicator.SetActive(x));
            onCaptureResolutionSettingsChanged.Subscribe(_ => UpdateCaptureTextureSizeByResolutionSettings()).AddTo(this);
        }

        /// <summary>
        /// Maps the saved resolution to a 16:9 texture size, with any unrecognized value falling
        /// back to 1920×1080. For example, _2K gives SetCaptureTextureSize(2560, 1440).
        /// </summary>
        void UpdateCaptureTextureSizeByResolutionSettings()
        {
            var resolutionType = PDSSettingsUtils.GetScreenshotResolution();
            (int width, int height) captureTextureSize;
            switch (resolutionType)
            {
                case ScreenshotResolutionType._1080P:
                    captureTextureSize = (1920, 1080);
                    break;
                case ScreenshotResolutionType._2K:
                    captureTextureSize = (2560, 1440);
                    break;
                case ScreenshotResolutionType._4K:
                    captureTextureSize = (3840, 2160);
                    break;
                default:
                    captureTextureSize = (1920, 1080);
                    break;
            }

            screenCaptureService.SetCaptureTextureSize(captureTextureSize.width, captureTextureSize.height);
        }
        
        void UpdateResolutionSubmenuToggleState()
        {
            var resolutionType = PDSSettingsUtils.GetScreenshotResolution();
            screenCaptureView.InitResolutionSubmenuToggleState(resolutionType);
        }


        void CreateSelfHandTrackingIcon()
        {
            bool show = true;
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorStyle(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.CameraTool, Color.white, Color.cyan, currentHoldHand);
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.CameraTool, currentHoldHand, show);
        }

        /// <summary>
        /// Hides the camera pinch indicator on both hands, not only the holding one.
        /// </summary>
        void DestroySelfHandTrackingIcon()
        {
            bool show = false;
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.CameraTool, Hand.LEFT, show);
            VRMeetingHandTrackingManager.instance.PinchIndicator.SetIndicatorType(VRMeetingHandTrackingPinchIndicator.PinchIndicatorType.CameraTool, Hand.RIGHT, show);
        }

        /// <summary>
        /// Destroys nothing itself; it asks whoever handles DestroyScreenCaptureToolEvent to remove
        /// the tool.
        /// </summary>
        void OnDestroyCommand()
        {
            EventBus.TriggerEvent(new DestroyScreenCaptureToolEvent());
        }

        /// <summary>
        /// Shared by the trigger and pinch hotkeys. It is ignored unless the device is on a hand,
        /// whereas the view's capture button skips this check.
        /// </summary>
        void OnTakePictureHotkeyCommand()
        {
            if (!screenCaptureDevice.isScreenCaptureControllerOnHand) { return; }

            TriggerCountdownToCapture();
        }


        /// <summary>
        /// Starts a countdown only when none is running. The handle stays alive until CountdownEnd
        /// disposes it, about 1.2 seconds plus one frame after a completed countdown, so presses in
        /// that span are dropped.
        /// </summary>
        void TriggerCountdownToCapture()
        {
            if (countdownRxHandle == null || countdownRxHandle.IsDisposed)
            {
                StartCountdownToCapture(captureDelayTime);
            }
        }

        /// <summary>
        /// The handle is also tied to this component, so destroying it cancels the countdown
        /// through DoOnCancel and CountdownEnd(0). Each tick updates the label and raises
        /// ScreenCaptureCountEvent. On completion a picture is taken only if the service is still
        /// enabled, so a tool disabled mid-countdown takes none.
        /// </summary>
        void StartCountdownToCapture(int countdownSeconds = 3)
        {
            countdownRxHandle = new CompositeDisposable();
            countdownRxHandle.AddTo(this);

            CountdownFromToZero(countdownSeconds)
                .DoOnSubscribe(() => screenCaptureView.SetCountdownState(true))
                .DoOnCancel(() => CountdownEnd(0))
                .DoOnError(_ => CountdownEnd(0))
                .DoOnCompleted(() => CountdownEnd(1.2f))
                .ObserveOnMainThread()
                .Subscribe(nowSec =>
                    {
                        screenCaptureView.SetCountdownLabelText(nowSec);
                        EventBus.TriggerEvent(new ScreenCaptureCountEvent(nowSec));
                    }, () =>
                    {
                        if (screenCaptureService.IsEnable)
                        {
                            screenCaptureService.Capture();
                            screenCaptureView.TriggerFlash();
                        }
                    }).AddTo(countdownRxHandle);

            // Emits seconds, seconds−1, …, 0 one second apart, starting immediately. For seconds =
            // 3, Return gives 0 at once and Interval gives 1, 2, 3 after each second; these map to
            // 3, 2, 1, 0, and Take(4) completes after the 0. For seconds = 0, Take(1) emits 0 and
            // completes at once, so the capture is immediate.
            IObservable<int> CountdownFromToZero(int seconds)
            {
                var ob1 = Observable.Return(0);
                var ob2 = Observable.Interval(TimeSpan.FromSeconds(1));
                return Observable.Concat(ob1, ob2.Select(x => (int)x + 1))
                    .Select(x => seconds - x)
                    .Take(seconds + 1);
            }
        }

        /// <summary>
        /// Resets listeners' count to 0 right away. After resumeUIDelay seconds it hides the
        /// countdown UI, then disposes the handle one frame later, which lets
        /// TriggerCountdownToCapture start again. Cancel and error use no delay, while a normal
        /// finish keeps the UI for 1.2 seconds.
        /// </summary>
        void CountdownEnd(float resumeUIDelay)
        {
            EventBus.TriggerEvent(new ScreenCaptureCountEvent(0));
            Observable.Timer(TimeSpan.FromSeconds(resumeUIDelay)).Subscribe(_ =>
            {
                screenCaptureView.SetCountdownState(false);
                Observable.NextFrame().Subscribe(__ => countdownRxHandle?.Dispose());
            });
        }


        void BindViewReacts()
        {
            var v = screenCaptureView;

            // The command runs ResetFOV only while the gate is true. Each slider drag event sets
            // the gate false, and Throttle sets it true again once drag events have stopped for
            // one second, so a reset is not executed during a drag.
            var resetFovCooldownGate = new ReactiveProperty<bool>(initialValue: false).AddTo(this);
            var resetFovCommand = resetFovCooldownGate.ToReactiveCommand(initialValue: true).AddTo(this);
            var delayTimeTriggerInSec = 1.0f;
            v.onFovSliderDraggingAsObserable.Subscribe(_ => resetFovCooldownGate.Value = false);
            v.onFovSliderDraggingAsObserable.Throttle(TimeSpan.FromSeconds(delayTimeTriggerInSec)).Subscribe(_ => resetFovCooldownGate.Value = true);
            resetFovCommand.Subscribe(_ => ResetFOV());

            // The uploading flag is set by the capture button below and cleared by any upload
            // callback event, whatever its content.
            onImageUploadCallback.Subscribe(_ => v.isImageUploading.Value = false).AddTo(this);

            // ButtonEvents
            ObservableBtnPressedUp(v.CaptureBtn).Subscribe(_ =>
            {
                TriggerCountdownToCapture();
                v.isImageUploading.Value = true;
            });
            ObservableBtnPressedUp(v.SwitchCaptureModeBtn).Subscribe(_ => OnSwitchCaptureModeBtnClick());
            ObservableBtnPressedUp(v.ZoomResetBtn).Subscribe(_ => resetFovCommand.Execute());
            ObservableBtnPressedUp(v.ReviewPrevBtn).Subscribe(_ => screenCaptureReviewHelper.NavigateToPrevReviewImage());
            ObservableBtnPressedUp(v.ReviewNextBtn).Subscribe(_ => screenCaptureReviewHelper.NavigateToNextReviewImage());
            // The name tag flag is static, so the toggle affects every instance.
            ObservableBtnPressedUp(v.ShowHideNameTagToggle).Subscribe(_ => CurrentNameTagVisibility = !CurrentNameTagVisibility);
            ObservableBtnPressedUp(v.SetDelay00SecBtn).Subscribe(_ => captureDelayTime = 0);
            ObservableBtnPressedUp(v.SetDelay03SecBtn).Subscribe(_ => captureDelayTime = 3);
            ObservableBtnPressedUp(v.SetDelay10SecBtn).Subscribe(_ => captureDelayTime = 10);
            // These buttons only save the setting. The texture is resized by the
            // onCaptureResolutionSettingsChanged subscription in BindReacts when a matching
            // settings event arrives.
            ObservableBtnPressedUp(v.SetResolutionFHDBtn).Subscribe(_ => PDSSettingsUtils.SaveScreenshotResolution(ScreenshotResolutionType._1080P, true));
            ObservableBtnPressedUp(v.SetResolution2KBtn).Subscribe(_ => PDSSettingsUtils.SaveScreenshotResolution(ScreenshotResolutionType._2K, true));
            ObservableBtnPressedUp(v.SetResolution4KBtn).Subscribe(_ => PDSSettingsUtils.SaveScreenshotResolution(ScreenshotResolutionType._4K, true));
            ObservableBtnPressedUp(v.BackFromReviewImageModeBtn).Subscribe(_ => screenCaptureReviewHelper.NavigateToLastReviewImage());
            ObservableBtnPressedUp(v.DeleteReviewingImageBtn).Subscribe(_ => screenCaptureReviewHelper.DeleteFocusedImage());
            // When publishing completes, the tool is closed through the holding hand's tool menu;
            // the no-op path only logs.
            ObservableBtnPressedUp(v.PublicReviewingImageBtn).Subscribe(_ => screenCaptureReviewHelper.PublicFocusedImage(
                onComplate: () => CloseSelectedToolByHand(currentHoldHand),
                onNoOpreation: () => Debug.Log("[ScreenCaptureController][PublicFocusedImage] No opreation")
                ));
            ObservableBtnPressedUp(v.CloseBtn).Subscribe(_ => CloseSelectedToolByHand(currentHoldHand));

            IObservable<Unit> ObservableBtnPressedUp(IVRButton c) => c.OnPressedUpEvent.AsObservable();

            // Slider
            v.onFovNormalValueChangeAsObserable.Subscribe(OnFovSliderNormalValueChange);
        }

        /// <summary>
        /// Does not change the mode itself. It raises ChangeScreenCaptureModeEvent with the other
        /// mode, and OnScreenCaptureModeChanged applies it like any mode change from elsewhere.
        /// </summary>
        void OnSwitchCaptureModeBtnClick()
        {
            Debug.Log("[ScreenCaptureController::OnSwitchCaptureModeBtnClick]");
            switch (CurrentScreenCaptureMode)
            {
                case ScreenCaptureMode.NormalMode:
                    EventBus.TriggerEvent(new ChangeScreenCaptureModeEvent(ScreenCaptureMode.SelfieMode));
                    break;
                case ScreenCaptureMode.SelfieMode:
                    EventBus.TriggerEvent(new ChangeScreenCaptureModeEvent(ScreenCaptureMode.NormalMode));
                    break;
            }
        }

        /// <summary>
        /// Uses the same FOV event as the slider; 64 degrees maps back to slider position (64 − 30)
        /// / 68 = 0.5 in OnScreenCaptureFovChanged.
        /// </summary>
        void ResetFOV()
        {
            Debug.Log("[ScreenCaptureController::OnZoomResetBtnClick]");
            int degree = 64; // new camera fov option added, making it impossible to reset fov to default value, use a spec value instead.
            SendChangeFovEvent(degree);
        }

        /// <summary>
        /// Looks up the tool menu controller for that hand. Nothing happens for any hand other than
        /// LEFT or RIGHT, or when the menu is prohibited.
        /// </summary>
        void CloseSelectedToolByHand(Hand handId)
        {
            var controller = handId == Hand.RIGHT ? PDSIToolButtonMenuController.rightSelectedToolMenuController
                : handId == Hand.LEFT ? PDSIToolButtonMenuController.leftSelectedToolMenuController
                : null;
            if (controller != null && !controller.IsProhibited) controller.SelectOnTool(handId, default(InputInfo));
        }

        /// <summary>
        /// The slider runs opposite to the zoom value, so sliderNormal 0.25 gives normal 0.75 and
        /// 30 + 0.75 × 68 = 81 degrees. The cast truncates, so 81.6 would send 81.
        /// </summary>
        void OnFovSliderNormalValueChange(float sliderNormal)
        {
            currentFovDegreeNormal = 1f - sliderNormal;
            var fovDegree = GetFovDegreeFromNormal(currentFovDegreeNormal);
            SendChangeFovEvent((int)fovDegree);
        }

        float GetFovDegreeFromNormal(float normal)
        {
            return Mathf.Lerp(fovDegree_Min, fovDegree_Max, normal);
        }

        void SendChangeFovEvent(int degree)
        {
            EventBus.TriggerEvent<ChangeScreenCaptureFovEvent>(new ChangeScreenCaptureFovEvent(degree));
        }

        /// <summary>
        /// The first focus (count reaching 1) records whether capture was on, and every focus while
        /// it is on turns it off. With two menus opened over an enabled tool, the first records
        /// true and disables, the second records nothing, and only the second leave re-enables.
        /// </summary>
        void OnOverlayMenuFocus(OverlayMenuFocusEvent theEvent)
        {
            overlayMenuCount++;
            Debug.Log(
                "[ScreenCaptureController::OnOverlayMenuFocus] " + theEvent.menuName + " (Overlay Menu Count: " + overlayMenuCount + ")");
            if (overlayMenuCount <= 1)
            {
                isEnableWhenOverlayMenuFocused = IsEnable;
            }
            if (overlayMenuCount > 0 && IsEnable)
            {
                Disable();
            }
        }

        /// <summary>
        /// Re-enables only when the last menu leaves, capture is off, and it was on when the first
        /// menu arrived. A negative count means more leave than focus events and is only logged.
        /// </summary>
        void OnOverlayMenuLeaveFocus(OverlayMenuLeaveFocusEvent theEvent)
        {
            overlayMenuCount--;
            Debug.Log("[ScreenCaptureController::OnOverlayMenuLeaveFocus] " + theEvent.menuName + " (Overlay Menu Count: " + overlayMenuCount + ")");
            if (overlayMenuCount < 0)
            {
                Debug.LogError("[ScreenCaptureController::OnOverlayMenuLeaveFocus] Closing " + theEvent.menuName + " make the overlay menu number in the scene become " + overlayMenuCount + ". You need to check because something's wrong.");
            }
            else if (overlayMenuCount == 0 && !IsEnable && isEnableWhenOverlayMenuFocused)
            {
                Enable();
            }
        }
        
        /// <summary>
        /// Applies the degree to the camera and moves the slider to match, inverting the lerp in
        /// OnFovSliderNormalValueChange. For example, 81 degrees gives (81 − 30) / 68 = 0.75, so
        /// the slider is set to 0.25.
        /// </summary>
        void OnScreenCaptureFovChanged(ChangeScreenCaptureFovEvent theEvent)
        {
            screenCaptureService.ChangeCameraFov(theEvent.degree);
            var snapshotNormalizedFov = Mathf.InverseLerp(fovDegree_Min, fovDegree_Max, theEvent.degree);
            screenCaptureView.SetFovSliderValue(1f - snapshotNormalizedFov);
        }

        /// <summary>
        /// Updates the view and turns the camera, then stores the mode in the shared static so
        /// later Enable calls and spawn events use it.
        /// </summary>
        void OnScreenCaptureModeChanged(ChangeScreenCaptureModeEvent theEvent)
        {
            switch (theEvent.captureMode)
            {
                case ScreenCaptureMode.NormalMode:
                    screenCaptureView.SetNormalModeScreen();
                    break;
                case ScreenCaptureMode.SelfieMode:
                    screenCaptureView.SetSelfieModeScreen();
                    break;
            }

            screenCaptureService.ChangeCameraDirection(theEvent.captureMode);
            CurrentScreenCaptureMode = theEvent.captureMode;
        }

        /// <summary>
        /// Only a lock request removes the tool; an unlock does nothing here.
        /// </summary>
        void OnHostControlBeRequestedToLockSnapshotEvent(HostControlBeRequestedToLockSnapshotEvent inEvent)
        {
            Debug.Log("[ScreenCaptureController::OnHostControlBeRequestedToLockSnapshotEvent] lock : " + inEvent.isLock);
            if (inEvent.isLock)
            {
                OnDestroyCommand();
            }
        }

        /// <summary>
        /// TouchEnd enables capture and every other touch state disables it. The result is then
        /// sent to other players when the multiplayer manager exists.
        /// </summary>
        private void OnHandshakeSyncEvent(HandshakeSyncEvent inEvent)
        {
            bool isEnable = inEvent.touchState == TouchState.TouchEnd;
            if (isEnable)
            {
                Enable();
            }
            else
            {
                Disable();
            }

            if (VRMeetingMultiplayerManager.instance != null)
            {
                VRMeetingMultiplayerManager.instance.SendEnableScreenCaptureMessage(isEnable);
            }
        }
    }
}
