/*
 * Drives the in-world screen capture panel: it shows a camera render texture on a mesh, switches
 * to a review material to page through captured images, and runs the timer and resolution
 * submenus, the countdown label, the FOV slider and the localized hint texts. State lives in UniRx
 * reactive properties and subjects that are disposed with the GameObject. Awake runs Init, then
 * RegistDisposables, then BindUIReacts, which turns button presses into changes on those
 * properties, then BindUIPresents. Other code drives the panel through the public Set, Open, Close
 * and flash methods, reads the exposed buttons, and listens to the FOV slider streams. Opening the
 * timer or the resolution submenu closes the other one, and a shared SerialDisposable holds a
 * pending close timer that opening a submenu cancels.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;
using System;
using VRMeeting;
using VRMeeting.SavedData;
using SmartLocalization;
using DG.Tweening;

namespace VRMeeting.ScreenCapture {
    public partial class ScreenCaptureView : MonoBehaviour {

        /// <summary>
        /// DecideMashForTargetPlatform keeps meshForPc and destroys meshForMobile.
        /// OpenCaptureScreen shows capEnableMesh and snaps it back to its parent's origin, and
        /// CloseCaptureScreen hides it.
        /// </summary>
        [Header("Containers")]
        [SerializeField] GameObject meshForPc;
        [SerializeField] GameObject meshForMobile;
        [SerializeField] GameObject capEnableMesh;

        /// <summary>
        /// These values are only read here, through CameraParentTransform, CameraLocalPosition and
        /// CameraLocalQuaternion.
        /// </summary>
        [Header("Camera")]
        [SerializeField] GameObject cameraParent;
        [SerializeField] Vector3 cameraLocalPosition;
        [SerializeField] Quaternion cameraLocalQuaternion;

        /// <summary>
        /// displayMaterial shows the live render texture and carries the _Flash and _FlipX shader
        /// floats. reviewImageMaterial shows the image under review. SetSelectedReviewImageMode
        /// swaps which of the two displayRenderer uses.
        /// </summary>
        [Header("Display & Review")]
        [SerializeField] MeshRenderer displayRenderer;
        [SerializeField] Material displayMaterial;
        [SerializeField] Material reviewImageMaterial;
        
        [Header("Timer & Resolution Toggles Control")]
        [SerializeField] Animator timerAndResolutionSubMenuAnimator;
        [SerializeField] GameObject centralButtonRoot;
        [SerializeField] GameObject timerTogglesPanelRoot;
        [SerializeField] GameObject resolutionTogglesPanelRoot;
        /// <summary>
        /// Number of open submenus, from 0 to 2. It is recomputed by CountActivedSubmenu each time
        /// a timer or resolution open button is pressed.
        /// </summary>
        IntReactiveProperty openedSubmenuCount = new IntReactiveProperty();
        /// <summary>
        /// Open state of the timer and resolution submenus. The open buttons toggle them, while the
        /// set buttons and the central buttons force them to false.
        /// </summary>
        BoolReactiveProperty isTimerSubmenuOn = new BoolReactiveProperty();
        BoolReactiveProperty isResolutionSubmenuOn = new BoolReactiveProperty();
        /// <summary>
        /// The review button flips this, and the back and delete buttons force it to false.
        /// SetReviewingImage also reads it to hide the review button while reviewing.
        /// </summary>
        BoolReactiveProperty isReviewImageModeActived = new BoolReactiveProperty();
        /// <summary>
        /// Written only through SetCountdownState.
        /// </summary>
        BoolReactiveProperty isCountdowning = new BoolReactiveProperty();
        /// <summary>
        /// Public so another class can set it. While it is true, the delete and publish buttons are
        /// hidden.
        /// </summary>
        [HideInInspector] public BoolReactiveProperty isImageUploading = new BoolReactiveProperty();
        /// <summary>
        /// Set from outside this class. Each of these drives the active state of the matching prev
        /// or next review button.
        /// </summary>
        [HideInInspector] public BoolReactiveProperty isCanNavigatePrevReviewImage = new BoolReactiveProperty();
        [HideInInspector] public BoolReactiveProperty isCanNavigateNextReviewImage = new BoolReactiveProperty();

        [Header("MiscUI")]
        [SerializeField] GameObject uiGroup;
        [SerializeField] TMPro.TextMeshProUGUI countdownText;
        [SerializeField] Slider fovSlider;
        [SerializeField] GameObject controlBtnGroup;
        [SerializeField] GameObject reviewBtnGroup;
        [SerializeField] GameObject fovSliderGroup;
        [SerializeField] GameObject closeButtonObject;
        [SerializeField] Toggle showHideNameTagToggle;
        [SerializeField] GameObject cloudImageLoadingIndicator;
        
        /// <summary>
        /// onFovNormalValueChange relays the slider's normalized value. onFovSliderDragging fires
        /// on every frame while the slider is being dragged, not once per drag.
        /// </summary>
        Subject<float> onFovNormalValueChange = new Subject<float>();
        Subject<Unit> onFovSliderDragging = new Subject<Unit>();
        
        /// <summary>
        /// Holds the pending delayed-close timer from PlaySubmenuDisappearAnimation. Assigning a
        /// new timer or disposing the handle cancels the previous one.
        /// </summary>
        SerialDisposable submenuAnimRxHandle = new();

        [Space]
        [SerializeField] private CommonComponent.IVRButton captureBtn;
        [SerializeField] private CommonComponent.IVRButton switchCaptureModeBtn;
        [SerializeField] private CommonComponent.IVRButton reviewBtn;
        [SerializeField] private CommonComponent.IVRButton reviewPrevBtn;
        [SerializeField] private CommonComponent.IVRButton reviewNextBtn;
        [SerializeField] private CommonComponent.IVRButton zoomResetBtn;
        [SerializeField] private CommonComponent.IVRButton showHideNameTagToggleBtn;

        // timer setting
        [SerializeField] private CommonComponent.IVRButton openDelayOptions00SecBtn;
        [SerializeField] private CommonComponent.IVRButton openDelayOptions03SecBtn;
        [SerializeField] private CommonComponent.IVRButton openDelayOptions10SecBtn;
        /// <summary>
        /// Check marks on the three timer open buttons. UpdateTimerToggleBtns shows or hides all
        /// three together.
        /// </summary>
        [SerializeField] private GameObject openDelayOptions00SecToggleOnMark;
        [SerializeField] private GameObject openDelayOptions03SecToggleOnMark;
        [SerializeField] private GameObject openDelayOptions10SecToggleOnMark;

        /// <summary>
        /// Option buttons inside the timer submenu. Pressing any of them closes the submenu, and
        /// they are exposed through the SetDelay properties.
        /// </summary>
        [SerializeField] private CommonComponent.IVRButton setDelay00SecBtn;
        [SerializeField] private CommonComponent.IVRButton setDelay03SecBtn;
        [SerializeField] private CommonComponent.IVRButton setDelay10SecBtn;

        // resolution setting
        [SerializeField] private CommonComponent.IVRButton openResolutionOptionsFHDBtn;
        [SerializeField] private CommonComponent.IVRButton openResolutionOptions2KBtn;
        [SerializeField] private CommonComponent.IVRButton openResolutionOptions4KBtn;
        [SerializeField] private GameObject openResolutionOptionFHDToggleOnMark;
        [SerializeField] private GameObject openResolutionOption2KToggleOnMark;
        [SerializeField] private GameObject openResolutionOption4KToggleOnMark;

        /// <summary>
        /// Option buttons inside the resolution submenu. Pressing any of them closes that submenu,
        /// and they are exposed through the SetResolution properties.
        /// </summary>
        [SerializeField] private CommonComponent.IVRButton setResolutionFHDBtn;
        [SerializeField] private CommonComponent.IVRButton setResolution2KBtn;
        [SerializeField] private CommonComponent.IVRButton setResolution4KBtn;
        
        [SerializeField] private CommonComponent.IVRButton backFromReviewImageModeBtn;
        [SerializeField] private CommonComponent.IVRButton deleteReviewingImageBtn;
        [SerializeField] private CommonComponent.IVRButton publicReviewingImageBtn;

        [SerializeField] private CommonComponent.IVRButton closeBtn;

        #region  [ Hint Text ]
        /// <summary>
        /// The hint labels are optional: ChangeLanguage skips any that are left unassigned.
        /// </summary>
        [Header("Hint text")]
        [SerializeField] TMPro.TextMeshProUGUI closeBtnHintText;
        [SerializeField] TMPro.TextMeshProUGUI switchCameraBtnHintText;
        [SerializeField] TMPro.TextMeshProUGUI shutterBtnHintText;
        [SerializeField] TMPro.TextMeshProUGUI resetZoomBtnHintText;
        [SerializeField] TMPro.TextMeshProUGUI openDelayOptions00SecHintText;
        [SerializeField] TMPro.TextMeshProUGUI openDelayOptions03SecHintText;
        [SerializeField] TMPro.TextMeshProUGUI openDelayOptions10SecHintText;
        [SerializeField] TMPro.TextMeshProUGUI openResolutionOptionFHDHintText;
        [SerializeField] TMPro.TextMeshProUGUI openResolutionOption2KHintText;
        [SerializeField] TMPro.TextMeshProUGUI openResolutionOption4KHintText;
        [SerializeField] TMPro.TextMeshProUGUI backBtnHintText;
        [SerializeField] TMPro.TextMeshProUGUI deleteBtnHintText;
        [SerializeField] TMPro.TextMeshProUGUI publicReviewingImageBtnHintText;
        [SerializeField] TMPro.TextMeshProUGUI nameplateBtnHintText;
        #endregion


        #region  [ Props ]
        /// <summary>
        /// Read-only access to the buttons, so other classes can subscribe to presses without
        /// replacing them.
        /// </summary>
        public CommonComponent.IVRButton CaptureBtn => captureBtn;
        public CommonComponent.IVRButton SwitchCaptureModeBtn => switchCaptureModeBtn;
        public CommonComponent.IVRButton ZoomResetBtn => zoomResetBtn;
        public CommonComponent.IVRButton ReviewPrevBtn => reviewPrevBtn;
        public CommonComponent.IVRButton ReviewNextBtn => reviewNextBtn;
        public CommonComponent.IVRButton SetDelay00SecBtn => setDelay00SecBtn;
        public CommonComponent.IVRButton SetDelay03SecBtn => setDelay03SecBtn;
        public CommonComponent.IVRButton SetDelay10SecBtn => setDelay10SecBtn;
        public CommonComponent.IVRButton SetResolutionFHDBtn => setResolutionFHDBtn;
        public CommonComponent.IVRButton SetResolution2KBtn => setResolution2KBtn;
        public CommonComponent.IVRButton SetResolution4KBtn => setResolution4KBtn;
        public CommonComponent.IVRButton BackFromReviewImageModeBtn => backFromReviewImageModeBtn;
        public CommonComponent.IVRButton PublicReviewingImageBtn => publicReviewingImageBtn;
        public CommonComponent.IVRButton DeleteReviewingImageBtn => deleteReviewingImageBtn;
        public CommonComponent.IVRButton CloseBtn => closeBtn;
        public CommonComponent.IVRButton ShowHideNameTagToggle => showHideNameTagToggleBtn;
        #endregion


        public GameObject CloudImageLoadingIndicator => cloudImageLoadingIndicator;
        
        public Transform CameraParentTransform => cameraParent.transform;
        public Vector3 CameraLocalPosition => cameraLocalPosition;
        public Quaternion CameraLocalQuaternion => cameraLocalQuaternion;

        /// <summary>
        /// Consumers get read-only streams, so only this class can push values into them.
        /// </summary>
        public IObservable<float> onFovNormalValueChangeAsObserable => onFovNormalValueChange;
        public IObservable<Unit> onFovSliderDraggingAsObserable => onFovSliderDragging;


        /// <summary>
        /// Turns on the UI Toggle of the matching resolution option button; for example, _2K turns
        /// on setResolution2KBtn's Toggle. Any other value leaves every toggle as it is. The chosen
        /// button must carry a Toggle component.
        /// </summary>
        public void InitResolutionSubmenuToggleState (ScreenshotResolutionType resType) {
            var selectedResOptionBtn = resType switch
            {
                ScreenshotResolutionType._1080P => setResolutionFHDBtn,
                ScreenshotResolutionType._2K    => setResolution2KBtn,
                ScreenshotResolutionType._4K    => setResolution4KBtn,
                _ => null,
            };

            if (selectedResOptionBtn != null)
            {
                selectedResOptionBtn.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            }
        }


        /// <summary>
        /// The last thumbnail passed to SetTumbnailTexture, which SetReviewTumbnailToReviewBtn
        /// returns. It can be null.
        /// </summary>
        Texture2D tumbnailTexture;
        

        /// <summary>
        /// Init runs first, so the mobile mesh is gone and the flash is reset before any stream is
        /// bound. RegistDisposables ties the reactive fields to this object's lifetime before
        /// BindUIReacts and BindUIPresents subscribe to them.
        /// </summary>
        void Awake () {
            Init();
            RegistDisposables();
            BindUIReacts();
            BindUIPresents();
        }

        /// <summary>
        /// Starts _Flash at 0 so the display shows no flash until TriggerFlash runs.
        /// </summary>
        void Init () {
            DecideMashForTargetPlatform();

            displayMaterial.SetFloat("_Flash", 0f);
        }

        /// <summary>
        /// Refreshes the hint texts on every enable, because language-change events are only
        /// received while the view is enabled. OnDisable removes the listener again.
        /// </summary>
        void OnEnable() {
            ChangeLanguage();
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        void OnDisable() {
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        /// <summary>
        /// Only language changes matter here; all other setting changes are ignored.
        /// </summary>
        void OnPDSSettingsChangedEvent(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
                ChangeLanguage();
        }

        /// <summary>
        /// Reads each hint from the SmartLocalization LanguageManager singleton. The three timer
        /// buttons share one key, and the three resolution buttons share another.
        /// </summary>
        public void ChangeLanguage()
        {
            if (closeBtnHintText != null) closeBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_CloseBtn");
            if (switchCameraBtnHintText != null) switchCameraBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_SwitchCameraBtn");
            if (shutterBtnHintText != null) shutterBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_ShutterBtn");
            if (resetZoomBtnHintText != null) resetZoomBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_ResetZoomBtn");
            if (openDelayOptions00SecHintText != null) openDelayOptions00SecHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_TimerBtn");
            if (openDelayOptions03SecHintText != null) openDelayOptions03SecHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_TimerBtn");
            if (openDelayOptions10SecHintText != null) openDelayOptions10SecHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_TimerBtn");
            if (openResolutionOptionFHDHintText != null) openResolutionOptionFHDHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_ResolutionBtn");
            if (openResolutionOption2KHintText != null) openResolutionOption2KHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_ResolutionBtn");
            if (openResolutionOption4KHintText != null) openResolutionOption4KHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_ResolutionBtn");
            if (backBtnHintText != null) backBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_BackBtn");
            if (deleteBtnHintText != null) deleteBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_DeleteBtn");
            if (publicReviewingImageBtnHintText != null) publicReviewingImageBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PublishBtn_HintText");
            if (nameplateBtnHintText != null) nameplateBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_Hint_ScreenCaptureTool_NameplateBtn");
        }


        /// <summary>
        /// AddTo(this) disposes each item when this GameObject is destroyed, which completes the
        /// reactive properties and subjects. Disposing submenuAnimRxHandle also cancels any pending
        /// close timer, and that timer's cancel callback then hides both submenu panels.
        /// </summary>
        void RegistDisposables () {
            openedSubmenuCount
                .AddTo(this);

            isTimerSubmenuOn
                .AddTo(this);

            isResolutionSubmenuOn
                .AddTo(this);
            
            isReviewImageModeActived
                .AddTo(this);

            isCountdowning
                .AddTo(this);

            isImageUploading
                .AddTo(this);

            isCanNavigatePrevReviewImage
                .AddTo(this);

            isCanNavigateNextReviewImage
                .AddTo(this);

            onFovNormalValueChange
                .AddTo(this);

            onFovSliderDragging
                .AddTo(this);
            submenuAnimRxHandle
                .AddTo(this);
        }


        /// <summary>
        /// Turns each button's pressed-up event into a stream and wires these streams into the
        /// submenu and review-mode properties. Presses here change only state; nothing in this
        /// method activates the submenu panels directly.
        /// </summary>
        void BindUIReacts () {
            Func<CommonComponent.IVRButton, IObservable<Unit>> ObservableBtnPressedUp = b => b
                .OnPressedUpEvent
                .AsObservable();


            var btnTriggered_ZoomReset = ObservableBtnPressedUp(zoomResetBtn);

            var btnTriggered_SwitchCaptureMode = ObservableBtnPressedUp(switchCaptureModeBtn);
            var btnTriggered_ShowHideNameTagToggle = ObservableBtnPressedUp(showHideNameTagToggleBtn);

            var btnTriggered_OpenDelayOptions00Sec = ObservableBtnPressedUp(openDelayOptions00SecBtn);
            var btnTriggered_OpenDelayOptions03Sec = ObservableBtnPressedUp(openDelayOptions03SecBtn);
            var btnTriggered_OpenDelayOptions10Sec = ObservableBtnPressedUp(openDelayOptions10SecBtn);

            var btnTriggered_SetDelay00Sec = ObservableBtnPressedUp(setDelay00SecBtn);
            var btnTriggered_SetDelay03Sec = ObservableBtnPressedUp(setDelay03SecBtn);
            var btnTriggered_SetDelay10Sec = ObservableBtnPressedUp(setDelay10SecBtn);

            var btnTriggered_OpenResolutionOptionsFHD = ObservableBtnPressedUp(openResolutionOptionsFHDBtn);
            var btnTriggered_OpenResolutionOptions2K = ObservableBtnPressedUp(openResolutionOptions2KBtn);
            var btnTriggered_OpenResolutionOptions4K = ObservableBtnPressedUp(openResolutionOptions4KBtn);

            var btnTriggered_SetResolutionFHD = ObservableBtnPressedUp(setResolutionFHDBtn);
            var btnTriggered_SetResolution2K = ObservableBtnPressedUp(setResolution2KBtn);
            var btnTriggered_SetResolution4K = ObservableBtnPressedUp(setResolution4KBtn);

            var btnTriggered_Review = ObservableBtnPressedUp(reviewBtn);

            var btnTriggered_BackFromReviewImageMode = ObservableBtnPressedUp(backFromReviewImageModeBtn);
            var btnTriggered_DeleteReviewingImage = ObservableBtnPressedUp(deleteReviewingImageBtn);

            
            // uploading...
            isImageUploading
                .Subscribe(x => {
                    // The buttons are hidden during an upload and shown again when it finishes. A
                    // ReactiveProperty emits its current value on subscribe, so both buttons start
                    // out visible.
                    deleteReviewingImageBtn.gameObject.SetActive(!x);
                    publicReviewingImageBtn.gameObject.SetActive(!x);
                });

            // slider value change
            fovSlider
                .ObserveEveryValueChanged(x => x.normalizedValue)
                .Subscribe(onFovNormalValueChange);

            // slider dragging
            var sliderHelper = fovSlider.GetComponent<ScreenCaptureFovVerticalScrollBarHelper>();
            // ObserveEveryValueChanged above polls once per frame and also catches changes made in
            // code, so SetFovSliderValue shows up on onFovNormalValueChange as well. This stream
            // sends a Unit on every frame while the helper reports dragging.
            this.UpdateAsObservable()
                .Select(_ => sliderHelper.IsDragging())
                .Where(x => x)
                .Subscribe(_ => onFovSliderDragging.OnNext(Unit.Default));


            // count openning submenus
            Observable
                .Merge(
                    btnTriggered_OpenDelayOptions00Sec,
                    btnTriggered_OpenDelayOptions03Sec,
                    btnTriggered_OpenDelayOptions10Sec,
                    btnTriggered_OpenResolutionOptionsFHD,
                    btnTriggered_OpenResolutionOptions2K,
                    btnTriggered_OpenResolutionOptions4K
                )
                .Select(_ => CountActivedSubmenu())
                .Subscribe(subMenuQty => openedSubmenuCount.Value = subMenuQty);


            // open or close review image mode
            btnTriggered_Review
                .Subscribe(_ => isReviewImageModeActived.Value = !isReviewImageModeActived.Value);
            
            // The back and delete buttons always leave review mode, while the review button
            // toggles it.
            Observable
                .Merge(
                    btnTriggered_BackFromReviewImageMode,
                    btnTriggered_DeleteReviewingImage)
                .Subscribe(_ => isReviewImageModeActived.Value = false);

            // review prev and next
            isCanNavigatePrevReviewImage
                .Subscribe(
                    x => reviewPrevBtn.gameObject.SetActive(x)
                );

            // Each navigation button's visibility follows its own property, starting from that
            // property's current value.
            isCanNavigateNextReviewImage
                .Subscribe(
                    x => reviewNextBtn.gameObject.SetActive(x)
                );


            // All three timer open buttons toggle the same flag, so pressing any of them while the
            // submenu is open closes it.
            var isOpenSubmenus = Observable
                .Merge(
                    btnTriggered_OpenDelayOptions00Sec,
                    btnTriggered_OpenDelayOptions03Sec,
                    btnTriggered_OpenDelayOptions10Sec)
                .AsUnitObservable();
            
            // Picking any delay closes the timer submenu.
            var isSetSubmenuItem = Observable
                .Merge(
                    btnTriggered_SetDelay00Sec,
                    btnTriggered_SetDelay03Sec,
                    btnTriggered_SetDelay10Sec)
                .AsUnitObservable();
            
            isOpenSubmenus
                .Subscribe(_ =>
                {
                    isTimerSubmenuOn.Value = !isTimerSubmenuOn.Value;
                });
            
            isSetSubmenuItem
                .Subscribe(_ => 
                {
                    isTimerSubmenuOn.Value = false;
                });

            // The resolution submenu follows the same toggle-and-close pattern as the timer
            // submenu.
            var isOpenResolutionSubmenu = Observable
                .Merge(
                    btnTriggered_OpenResolutionOptionsFHD,
                    btnTriggered_OpenResolutionOptions2K,
                    btnTriggered_OpenResolutionOptions4K)
                .AsUnitObservable();
            
            var isSetResolution = Observable
                .Merge(
                    btnTriggered_SetResolutionFHD,
                    btnTriggered_SetResolution2K,
                    btnTriggered_SetResolution4K)
                .AsUnitObservable();
            
            isOpenResolutionSubmenu
                .Subscribe(_ =>
                {
                    isResolutionSubmenuOn.Value = !isResolutionSubmenuOn.Value;
                });

            isSetResolution
                .Subscribe(_ =>
                {
                    isResolutionSubmenuOn.Value = false;
                });

            // close submenu when user click central btns
            Observable
            .Merge(
                btnTriggered_ZoomReset,
                btnTriggered_SwitchCaptureMode,
                btnTriggered_ShowHideNameTagToggle,
                btnTriggered_Review
            )
            .Subscribe(_ =>
            {
                // Zoom reset, camera switch, the name tag toggle and review all close both
                // submenus. The review button also toggles review mode in its own subscription
                // above.
                isTimerSubmenuOn.Value = false;
                isResolutionSubmenuOn.Value = false;
            });

        }

        // count submenu that is openning
        int CountActivedSubmenu () {
            // Counts how many of the two submenu flags are true, giving 0, 1 or 2. For example,
            // with the timer open and resolution closed, it returns 1.
            var cnt = 0;
            if (isTimerSubmenuOn.Value)
            {
                cnt++;
            }
            if (isResolutionSubmenuOn.Value)
            {
                cnt++;
            }
            return cnt;
        }

        /// <summary>
        /// Sets every submenu flag to false except the one whose field name equals the argument. A
        /// name that matches neither field closes both submenus.
        /// </summary>
        void InstantlyCloseOtherSubmenusExcludeFocused (string focusedStateParamName) {
            if (nameof(isTimerSubmenuOn) != focusedStateParamName) {
                this.isTimerSubmenuOn.Value = false;
            }

            if (nameof(isResolutionSubmenuOn) != focusedStateParamName) {
                this.isResolutionSubmenuOn.Value = false;
            }
            
        }


        /// <summary>
        /// Keeps the PC mesh and destroys the mobile mesh unconditionally, so nothing after Init
        /// may use meshForMobile.
        /// </summary>
        void DecideMashForTargetPlatform () {
            meshForPc.SetActive(true);
            meshForMobile.SetActive(false);
            Destroy(meshForMobile);
        }

        public void SetCountdownState (bool isCounting) {
            this.isCountdowning.Value = isCounting;
        }
        
        /// <summary>
        /// Hides the label through alpha rather than by disabling it. For example, 3 shows "3" at
        /// full alpha, while 0 writes "0" at alpha 0.
        /// </summary>
        public void SetCountdownLabelText (int count) {
            countdownText.alpha = count > 0 ? 1f : 0f;
            countdownText.text = count.ToString();
        }

        /// <summary>
        /// Selfie mode and normal mode differ only in the _FlipX float on displayMaterial;
        /// reviewImageMaterial is not touched.
        /// </summary>
        public void SetSelfieModeScreen () {
            displayMaterial.SetFloat("_FlipX", 1);
        }
        
        public void SetNormalModeScreen () {
            displayMaterial.SetFloat("_FlipX", 0);
        }

        /// <summary>
        /// The argument is a 0 to 1 position across the slider's range. The per-frame watcher picks
        /// the change up and re-emits it on onFovNormalValueChange.
        /// </summary>
        public void SetFovSliderValue (float normalFovValue) {
            fovSlider.normalizedValue = normalFovValue;
        }

        public void SetTumbnailTexture (Texture2D txr) {
            tumbnailTexture = txr;
        }
        

        /// <summary>
        /// Shows the panel and points displayMaterial at the given render texture. capEnableMesh is
        /// reset to its local origin each time the panel opens.
        /// </summary>
        public void OpenCaptureScreen (RenderTexture displayRenderTexture) {
            Debug.Log("[ScreenCaptureView::OpenCaptureScreen]");

            capEnableMesh.transform.localPosition = Vector3.zero;
            capEnableMesh.SetActive(true);
            
            displayRenderer.gameObject.SetActive(true);
            uiGroup.SetActive(true);

            displayMaterial.mainTexture = displayRenderTexture;
        }


        /// <summary>
        /// Only hides objects. displayMaterial keeps the last render texture until the next
        /// OpenCaptureScreen.
        /// </summary>
        public void CloseCaptureScreen () {
            Debug.Log("[ScreenCaptureView::CloseCaptureScreen]");

            displayRenderer.gameObject.SetActive(false);
            uiGroup.SetActive(false);

            capEnableMesh.SetActive(false);
        }
        
        /// <summary>
        /// Resets _Flash to 0, then tweens it to 0.5 over 0.6 s and back again (two yoyo loops). A
        /// flash therefore lasts 1.2 s and ends at 0.
        /// </summary>
        public void TriggerFlash () {
            displayMaterial.SetFloat("_Flash", 0f);
            displayMaterial.DOFloat(0.5f, "_Flash", 0.6f)
                .SetEase(Ease.OutQuint)
                .SetLoops(2, LoopType.Yoyo);
        }


        /// <summary>
        /// Setting isOn fires the Toggle's value-changed event, just as a user click would.
        /// </summary>
        void SetNameTagIsVisable (bool isVisable) {
            showHideNameTagToggle.isOn = isVisable;
        }

        /// <summary>
        /// Review mode switches the display to reviewImageMaterial and replaces the FOV slider and
        /// the capture controls with the review buttons. Turning it off restores the live material
        /// and the controls.
        /// </summary>
        void SetSelectedReviewImageMode (bool isOn) {
            if (isOn) {
                displayRenderer.material = reviewImageMaterial;
                fovSliderGroup.SetActive(false);
                controlBtnGroup.SetActive(false);
                reviewBtnGroup.SetActive(true);
            }
            else {
                displayRenderer.material = displayMaterial;
                fovSliderGroup.SetActive(true);
                controlBtnGroup.SetActive(true);
                reviewBtnGroup.SetActive(false);
            }
        }

        /// <summary>
        /// Updates the check marks first, then the panel. When opening, it cancels any pending
        /// delayed close before activating the panel, because that timer's cancel callback hides
        /// both panels and would otherwise undo the SetActive(true). If both submenus are then
        /// open, the resolution flag is cleared. When closing, it hides the panel at once only if
        /// another submenu is still open; with none open, the panel is left active here.
        /// </summary>
        void SetSelectedTimerSubmenu (bool isOn) {
            UpdateTimerToggleBtns(isOn);

            if (isOn) {
                submenuAnimRxHandle.Disposable?.Dispose();

                timerTogglesPanelRoot.SetActive(true);
                if (CountActivedSubmenu() > 1) {
                    InstantlyCloseOtherSubmenusExcludeFocused(nameof(isTimerSubmenuOn));
                }
            }
            else {
                if (CountActivedSubmenu() > 0) {
                    timerTogglesPanelRoot.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Mirrors SetSelectedTimerSubmenu for the resolution panel. For example, with the timer
        /// open and the resolution button pressed, the count is 2, so the timer flag is cleared.
        /// </summary>
        void SetSelectedResolutionSubmenu (bool isOn) {
            UpdateResolutionToggleBtns(isOn);

            if (isOn) {
                // Cancel the closing submenu close action.
                submenuAnimRxHandle.Disposable?.Dispose();

                // Set active menu submenu activated.
                resolutionTogglesPanelRoot.SetActive(true);

                // Check current number of openning submenu qty.
                if (CountActivedSubmenu() > 1) {
                    InstantlyCloseOtherSubmenusExcludeFocused(nameof(isResolutionSubmenuOn));
                }
            }
            else {
                if (CountActivedSubmenu() > 0) {
                    resolutionTogglesPanelRoot.SetActive(false);
                }
            }
        }

        void ActiveCentralBtns (bool a) {
            centralButtonRoot.SetActive(false);
        }

        void InactiveCentralBtns (bool a) {
            centralButtonRoot.SetActive(true);
        }

        /// <summary>
        /// CrossFade with a duration of 0 jumps straight into the "Open" state of the shared
        /// submenu animator.
        /// </summary>
        void PlaySubmenuAppearAnimation (bool a) {
                timerAndResolutionSubMenuAnimator.CrossFade("Open", 0);
        }

        /// <summary>
        /// Jumps to "Close", then hides both panels after 1 s. If the handle is replaced or
        /// disposed first, DoOnCancel hides both panels at that moment instead. Either way both
        /// panels end up hidden unless a caller activates one afterwards.
        /// </summary>
        void PlaySubmenuDisappearAnimation (bool a) {
            timerAndResolutionSubMenuAnimator.CrossFade("Close", 0);
            submenuAnimRxHandle.Disposable = Observable
                .Timer(TimeSpan.FromSeconds(1.0f))
                .DoOnCancel(() => {
                    timerTogglesPanelRoot.SetActive(false);
                    resolutionTogglesPanelRoot.SetActive(false);
                })
                .Subscribe(_ => {
                    timerTogglesPanelRoot.SetActive(false);
                    resolutionTogglesPanelRoot.SetActive(false);
                });
        }

        /// <summary>
        /// All three marks share one state, so they show whether the timer submenu is open, not
        /// which delay is selected.
        /// </summary>
        void UpdateTimerToggleBtns (bool isOn) {
            openDelayOptions00SecToggleOnMark.SetActive(isOn);
            openDelayOptions03SecToggleOnMark.SetActive(isOn);
            openDelayOptions10SecToggleOnMark.SetActive(isOn);
        }

        void UpdateResolutionToggleBtns (bool isOn) {
            // Set toggle mark active according to submenu open/close state.
            openResolutionOptionFHDToggleOnMark.SetActive(isOn);
            openResolutionOption2KToggleOnMark.SetActive(isOn);
            openResolutionOption4KToggleOnMark.SetActive(isOn);
        }

        /// <summary>
        /// Keeps syncStateObj's GameObject active exactly while the Toggle on toggleObj is on. It
        /// starts from the toggle's current value, because UniRx emits that value on subscribe.
        /// toggleObj must carry a Toggle component.
        /// </summary>
        internal static void GameObjectActiveAlwaysFollowToggleState (
            Component toggleObj,
            Component syncStateObj) {

            var toggle = toggleObj.GetComponent<Toggle>();
            toggle.OnValueChangedAsObservable()
                    .Subscribe(syncStateObj.gameObject.SetActive);

        }

        /// <summary>
        /// While the countdown text is shown, the FOV slider and the close button are hidden, and
        /// the reverse when it is not.
        /// </summary>
        void SetActiveCountdownText (bool x) {
            countdownText.enabled = x;
            fovSliderGroup.SetActive(!x);
            closeButtonObject.SetActive(!x);
        }

        /// <summary>
        /// Ignores its Unit argument and returns the stored thumbnail, which is null if none has
        /// been set. Its signature fits a Select over a Unit stream.
        /// </summary>
        Texture2D SetReviewTumbnailToReviewBtn (Unit _) {
            return tumbnailTexture;
        }

        /// <summary>
        /// The review button shows only when there is an image and review mode is off. A null
        /// texture hides the button and clears the review material's texture.
        /// </summary>
        void SetReviewingImage (Texture2D x) {
            reviewBtn.gameObject.SetActive(x != null && isReviewImageModeActived.Value == false);
            reviewImageMaterial.mainTexture = x;
            
        }

    }
}
