using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CommonComponent;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.NoneVR
{
    /// <summary>
    /// Use keyboard control player move and rotate.
    /// For non-VR user.
    /// </summary>
    public class NoneVRAvatarMoveController : MonoBehaviour
    {
        /// <summary>
        /// Sentinel for "no pointer owns the joystick"; IsJoyStickPressing compares
        /// lastJoyStickPointerId against it, and ForceStopJoyStickMove writes it back when the
        /// joystick is released.
        /// </summary>
        const int invalidPointerId = -99;
        /// <summary>
        /// Unity's event system gives touches ids from 0 upward and mouse buttons negative ids
        /// (left is -1), so id 0 is the first finger and IsTouchClick treats any id of 0 or more as
        /// a touch.
        /// </summary>
        const int firstPointerId = 0;

        /// <summary>
        /// The rig's head camera, resolved in Start; moving or turning its transform is what moves
        /// or turns the avatar, and its position is the "HMD position" that the ground checks test.
        /// </summary>
        private Camera mainCamera;
        /// <summary>
        /// Canvas whose worldCamera is passed to RectTransformUtility when joystick screen points
        /// are converted into imageRectTrans local coordinates.
        /// </summary>
        [SerializeField]
        private Canvas uiCanvas;
        /// <summary>
        /// Its reference resolution and matchWidthOrHeight drive every conversion from window
        /// pixels to canvas units and to render-texture pixels.
        /// </summary>
        [SerializeField]
        private CanvasScaler canvasScaler;
        /// <summary>
        /// The UI rect that displays the view camera's render texture; its anchored position and
        /// size locate the image inside the window, and its local space is the joystick's
        /// coordinate space.
        /// </summary>
        [SerializeField]
        private RectTransform imageRectTrans;
        /// <summary>
        /// Source of the camera mode, lock flags, tutorial flags and view camera; Update and
        /// OnPointerClick read it each time, and Update dereferences it without a null check, so it
        /// must be assigned.
        /// </summary>
        [SerializeField]
        private OnlineRoomStateCanvasController nonVrRoomStateController;
        /// <summary>
        /// Null when the room state controller is missing, which makes renderTexture null as well;
        /// the click and aim paths check both before casting rays.
        /// </summary>
        Camera viewCamera => nonVrRoomStateController ? nonVrRoomStateController.ViewCamera : null;
        /// <summary>
        /// Canvas size in reference units, e.g. 1920 x 1080, used as the unscaled canvas size in
        /// the mapping helpers.
        /// </summary>
        Vector2 canvasScalerSize => new Vector2(canvasScaler.referenceResolution.x, canvasScaler.referenceResolution.y);
        RenderTexture renderTexture => viewCamera ? viewCamera.targetTexture : null;
        /// <summary>
        /// Reads renderTexture directly, so callers check renderTexture for null before using it;
        /// the result turns normalised image coordinates into the pixel coordinates that
        /// viewCamera.ScreenPointToRay expects.
        /// </summary>
        Vector2 renderTextureSize => new Vector2(renderTexture.width, renderTexture.height);
        Vector2 ImageRectTransAnchorPos => imageRectTrans.anchoredPosition;
        Vector2 ImageRectTransSize => imageRectTrans.rect.size;
        /// <summary>
        /// Window size in pixels, read each time so resizing the window is picked up immediately.
        /// </summary>
        Vector2 CurrentWindowSize => new Vector2(Screen.width, Screen.height);

        /// <summary>
        /// 最左邊的座標系 (position & rotation)
        /// </summary>
        GameObject cameraRigRoot => VRSystem.instance.CameraRigRoot;

        /// <summary>
        /// 平移/轉動的動作區間 (單次行為的區間 => 數值越大 動作幅度越大)
        /// </summary>
        [SerializeField]
        private float stepDistanceForward = 1.8f;
        /// <summary>
        /// Step distances are distances per second: keyboard and joystick moves multiply them by
        /// Time.deltaTime, so 1.8 moves about 0.03 units in a 60 fps frame.
        /// </summary>
        [SerializeField]
        private float stepDistanceBack = 1.8f;
        [SerializeField]
        private float stepDistanceLateral = 1.8f;
        [SerializeField]
        private float stepInterval = 0.2f;
        /// <summary>
        /// Degrees turned per frame while Q or E is held; not scaled by Time.deltaTime, so the turn
        /// rate follows the frame rate.
        /// </summary>
        [SerializeField]
        private float keyboardRotateSpeed = 1.5f;
        /// <summary>
        /// Maximum radians per second that the head camera turns toward its horizontal walking
        /// direction after a keyboard or joystick move.
        /// </summary>
        [SerializeField]
        private float moveRotateSpeed = 10f;
        /// <summary>
        /// Maximum radians per second for HandleAutoAlignRotateLogic; 10 rad/s at 60 fps is about
        /// 0.17 rad, roughly 9.5 degrees, per frame.
        /// </summary>
        [SerializeField]
        private float autoAlignRotationSpeed = 10f;

        /// <summary>
        /// 是否支援額外邊緣偵測，如果支援，會有額外的偵測向量去檢查頭部前方走到邊緣的情況
        /// </summary>
        bool isSupportEdgeOutSideDetection = true;

        /// <summary>
        /// 如果支援額外邊緣偵測，設定要額外偵測多寬的寬度
        /// </summary>
        float edgeSideWidth = 0.2f;

        /// <summary>
        /// 如果支援額外邊緣偵測，設定要偵測幾步預判向量
        /// </summary>
        float edgePredictLength = 0.3f;

        /// <summary>
        /// 旋轉 icon
        /// </summary>
        [SerializeField]
        private GameObject cameraRotateIcon;

        /// <summary>
        /// 旋轉 icon rect
        /// </summary>
        [SerializeField]
        private RectTransform cameraRotateIconRect;

        #region scroll wheel step forward back

        float stepForwardTimer = 0f;

        float stepBackTimer = 0f;

        float stepLateralTimer = 0f;

        /// <summary>
        /// 偵測最後左右側移的按鍵(A/← =左移, D/→ =右移) 方向
        /// </summary>
        KeyCode lastLateralKey = KeyCode.A;

        /// <summary>
        /// 摇桿 icon (非RVU)
        /// </summary>
        [SerializeField]
        private GameObject joyStickIcon;

        /// <summary>
        /// Joy Stick 背景圓圈 (紅色框框的圓圈，有點半透明視覺瑕疵無法調整)
        /// </summary>
        [SerializeField]
        private RectTransform joyStickBackgroundRect;

        /// <summary>
        /// Joy Stick 背景圓圈 (紅色框框的圓圈) Image
        /// </summary>
        [SerializeField]
        private Image joyStickBackgroundImage;

        /// <summary>
        /// Joy Stick 中央圓圈 (白色圓圈)
        /// </summary>
        [SerializeField]
        private RectTransform joyStickCenterRect;

        /// <summary>
        /// Joy Stick 中央圓圈 (白色圓圈) Image
        /// </summary>
        [SerializeField]
        private Image joyStickCenterImage;

        /// <summary>
        /// Joy Stick 錨點 (一個灰色稍大一點的點位)
        /// </summary>
        [SerializeField]
        private Image joyStickAnchorPointerImage;

        /// <summary>
        /// Joy Stick 錨點移動範圍白紅漸層圓 (需要 Rect Trans 為了控制 angle Z)
        /// </summary>
        [SerializeField]
        private RectTransform joyStickEdgeRingRect;

        /// <summary>
        /// Joy Stick 錨點移動範圍白紅漸層圓
        /// </summary>
        [SerializeField]
        private Image joyStickEdgeRingImage;

        /// <summary>
        /// Joy Stick Fade In Out Flag, Fade Out 時，此值為 True
        /// </summary>
        bool isJoyStickFadeOut = false;

        /// <summary>
        /// Joy Stick 上一次 Fade In Out 時間點
        /// </summary>
        float lastUpdateJoyStickFadeInOutTime = 0f;

        /// <summary>
        /// Joy Stick 累計處理 Timer
        /// </summary>
        float updateJoyStickFadeInOutTimer = 0f;

        /// <summary>
        /// 此裝置是否支援 Joy Stick
        /// 不是所有的裝置都需要把 搖桿移動功能 開起來 (例如: 手機)
        /// </summary>
        bool isSupportJoyStickMove = false;
        /// <summary>
        /// Read-only view of the joystick support flag; HandleJoyStickMove and
        /// HandleJoyStickFadeInOut return immediately while it is false.
        /// </summary>
        public bool IsSupportJoyStickMove => isSupportJoyStickMove;

        /// <summary>
        /// 是否搖桿 Touch 範圍已經碰到了一定的範圍 (0.13f 以上) - for touch pad check
        /// </summary>
        bool isHitJoyStickMoveThreshold = false;

        /// <summary>
        /// Joy Stick 目前是否 Press 中
        /// </summary>
        public bool IsJoyStickPressing => !(lastJoyStickPointerId == invalidPointerId);
        #endregion

        /// <summary>
        /// 是否啟用與 VR UI 的互動
        /// </summary>
        bool isEnableInteractVrUi = false;

        /// <summary>
        /// 水平面上的前方/右方向量
        /// </summary>
        Vector3 mainCameraForwardVector => new Vector3(mainCamera.transform.forward.x, 0, mainCamera.transform.forward.z).normalized;
        Vector3 mainCameraRightVector => new Vector3(mainCamera.transform.right.x, 0, mainCamera.transform.right.z).normalized;

        /// <summary>
        /// Horizontal forward and right of the view camera, used as the axes for every keyboard and
        /// joystick move, so W walks where the view camera faces; Unity's normalized returns zero
        /// for a near-zero vector, so a view camera looking straight down gives no forward
        /// movement.
        /// </summary>
        Vector3 viewCameraForwardVector => new Vector3(viewCamera.transform.forward.x, 0, viewCamera.transform.forward.z).normalized;
        Vector3 viewCameraRightVector => new Vector3(viewCamera.transform.right.x, 0, viewCamera.transform.right.z).normalized;

        /// <summary>
        /// Time of the last single left click, kept by IsDoubleClick; 0 means no pending first
        /// click.
        /// </summary>
        float lastClickTime = 0f;
        float mouseCameraRotationX = 0;
        float mouseCameraRotationY = 0;
        [SerializeField]
        private float rotateSensitivityX = 15f;
        /// <summary>
        /// Degrees of orbit per second per canvas unit of horizontal drag, applied in
        /// HandleViewCameraRotateWithAnchor; the setter logs every change.
        /// </summary>
        public float RotateSensitivityX
        {
            get => rotateSensitivityX;
            set
            {
                rotateSensitivityX = value;
                Debug.Log("[NoneVRAvatarMoveController] Set RotateSensitivityX: " + rotateSensitivityX);
            }
        }
        [SerializeField]
        private float rotateSensitivityY = 15f;
        /// <summary>
        /// Vertical counterpart of RotateSensitivityX, applied to the view camera's up and down
        /// orbit.
        /// </summary>
        public float RotateSensitivityY
        {
            get => rotateSensitivityY;
            set
            {
                rotateSensitivityY = value;
                Debug.Log("[NoneVRAvatarMoveController] Set RotateSensitivityY: " + rotateSensitivityY);
            }
        }
        /// <summary>
        /// Elevation limits in degrees for the view camera's orbit: the offset from the head may go
        /// at most 45 below and 60 above the horizontal plane.
        /// </summary>
        [SerializeField]
        private float rotateMinimumY = -45f;
        [SerializeField]
        private float rotateMaximumY = 60f;

        /// <summary>
        /// 傳送區域 (Teleport layer) 的 LayerMask
        /// </summary>
        int layerMask;
        /// <summary>
        /// Set by OnPointerEnter and cleared by Update once a pointer exit has been pending for a
        /// frame; HandleInteractVrUiLogic needs it true to turn the laser pointer on.
        /// </summary>
        bool isMouseOnUi;
        /// <summary>
        /// Time of the last pointer exit; 0 means no exit is pending, and a left-mouse enter resets
        /// it to 0 to cancel the exit.
        /// </summary>
        float exitUiTime;
        /// <summary>
        /// Mirrors the latest SpectatorCameraActiveEvent; while true, mouse look, click teleport
        /// and keyboard and joystick movement are all skipped.
        /// </summary>
        bool isSpectatorCameraActive;

        Vector2 lastTouchEnterPos = Vector2.zero;
        Vector2 lastTouchTempPos = Vector2.zero;
        float lastTouchTime;
        public float sensitivyValue = 0.2f;
        /// <summary>
        /// Compared with 2 in OnPointerClick before a mouse double-click may teleport;
        /// ResetTouchInfo sets it back to 0.
        /// </summary>
        float dragDelta;

        float firstPointerExitTime;
        /// <summary>
        /// 上一次 Hit 位置
        /// </summary>
        Vector2 lastClickPos = Vector2.zero;
        /// <summary>
        /// A second click counts as a double-click only within 0.5 seconds of the first and within
        /// 3 pixels of it.
        /// </summary>
        readonly float CLICK_PERIOD = 0.5f;
        readonly float CLICK_MAX_DELTA = 3f;

        /// <summary>
        /// 旋轉的動作啟動點
        /// </summary>
        Vector2 lastRotatePointerPressStartPos = Vector2.zero;
        int lastRotatePointerId = invalidPointerId;

        /// <summary>
        /// 最後一次按下 PointerDown 的位置 (Joy stick 專用)
        /// </summary>
        Vector2 lastPointerDownPos = Vector2.zero;
        /// <summary>
        /// 最後一次按下 PointerId 的位置 (Joy stick 專用)
        /// </summary>
        int lastJoyStickPointerId = invalidPointerId;

        /// <summary>
        /// Joy Stick 透過中心點 [0,0] 到中心圓圈錨點的最大讀數 (float)
        /// </summary>
        float joyStickMoveMaxLength = 1;

        /// <summary>
        /// Joy Stick 計算 Action Direction 的啟動穿透層
        /// </summary>
        LayerMask interactVrUiLayerMask = 0;

        /// <summary>
        /// Joy Stick 相機旋轉比例
        /// </summary>
        public float lookRotateJaxSensitivity = 0.13f;

        /// <summary>
        /// 第一人稱移動攝影機的時候，攝影機角度時時刻刻跟上線上攝影機角度
        /// </summary>
        public System.Action lookRotateCallback;

        /// <summary>
        /// 無VR搖桿按鈕狀態監聽事件
        /// </summary>
        public System.Action<bool> joyStickPressCallback;

        /// <summary>
        /// Subscribes while enabled and unsubscribes in OnDisable, so the spectator flag is only
        /// tracked while this component is active.
        /// </summary>
        void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeeting.Events.UI.SpectatorCameraActiveEvent>(OnSpectatorCameraActiveEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.UI.SpectatorCameraActiveEvent>(OnSpectatorCameraActiveEvent);
        }

        void Start()
        {
            // Bit mask for the layer named "Teleport"; IsOutSide and FireCameraRay only consider
            // colliders on that layer.
            layerMask = 1 << LayerMask.NameToLayer("Teleport");
            mainCamera = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.GetComponent<Camera>();
            // Renders the head camera as an ordinary non-stereo camera and clears its local
            // rotation so looking starts level.
            mainCamera.stereoTargetEye = StereoTargetEyeMask.None;
            mainCamera.transform.localEulerAngles = Vector3.zero;
            DisableVrControllerLogic();
            float StandPoseHmdHeight = VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight;
            Debug.Log("[NoneVRAvatarMoveController::Start] StandPoseHmdHeight:" + StandPoseHmdHeight);
            // Puts the head camera at the user's standing HMD height above the rig root, so ground
            // rays and views start from eye level.
            mainCamera.transform.localPosition = Vector3.up * StandPoseHmdHeight;
            // These assignments overwrite the inspector values of the three step distances every
            // time Start runs.
            this.stepDistanceForward = 1.8f;
            this.stepDistanceBack = 1.8f;
            this.stepDistanceLateral = 1.8f;
            if (joyStickBackgroundRect != null && joyStickCenterRect != null)
            {                
                // Largest offset of the centre knob: half the background diagonal minus half the
                // knob diagonal, e.g. a 200 x 200 background (diagonal about 282.8) and an 80 x 80
                // knob (about 113.1) give 141.4 - 56.6 = 84.8 units.
                joyStickMoveMaxLength = joyStickBackgroundRect.sizeDelta.magnitude / 2 - joyStickCenterRect.sizeDelta.magnitude / 2;
            }
            // Starts with the knob fully transparent and the anchor point hidden;
            // HandleJoyStickFadeInOut fades the knob in after a joystick press.
            SetJoyStickCenterAlpha(0f);
            SetJoyStickAnchorPointVisible(false);
        }

        /// <summary>
        /// 提供 Initor 用來更新 render texture 的長寬但會影響搖桿的讀數
        /// </summary>
        /// <param name="rTexture"></param>
        public void UpdateRenderTextureSize(RenderTexture rTexture)
        {
            Debug.Log("[NoneVRAvatarMoveController::UpdateRenderTextureSize] ");
        }

        public void OnPointerEnter(BaseEventData data)
        {
            PointerEventData realData = (PointerEventData)data;
            
            // Entering marks the pointer as over the UI before the laser state is re-evaluated, so
            // the laser can switch on in the same call.
            isMouseOnUi = true;
            HandleInteractVrUiLogic();
            // Only the left mouse button (id -1) cancels a pending exit; touch enters leave
            // exitUiTime unchanged.
            if (realData != null && realData.pointerId == -1)
            {
                //滑鼠 enter the click event，則歸零 exitUiTime
                if(exitUiTime != 0f)
                {
                    exitUiTime = 0f;
                }
            }
        }

        public void OnPointerExit(BaseEventData data)
        {
            // The hover state is not cleared here; Update clears it on a later frame, giving a
            // following left-mouse enter the chance to cancel the exit first.
            exitUiTime = Time.time;
        }

        public void OnPointerDown(BaseEventData eventData)
        {
        }

        public void OnPointerUp(BaseEventData eventData)
        {
        }

        public void OnDrag(BaseEventData data)
        {
        }

        /// <summary>
        /// 左鍵點擊畫面時處理移動 (觸控單點 / 滑鼠雙擊) 
        ///  OnPointerClick: 不負責觸發 Button.onclick
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(BaseEventData eventData)
        {
            // Sets IsMouseClickDetected on every left click, whether or not a teleport follows;
            // the teleport needs God or first-person mode, no host lock, no spectator camera, and
            // no 360 video or image showing.
            PointerEventData realData = (PointerEventData)eventData;
            if (realData.button == PointerEventData.InputButton.Left && nonVrRoomStateController != null)
            {
                nonVrRoomStateController.IsMouseClickDetected = true;
                if ((nonVrRoomStateController.NowMode == OnlineRoomStateCanvasController.CameraMode.God || nonVrRoomStateController.NowMode == OnlineRoomStateCanvasController.CameraMode.FirstPerson) &&
                    !nonVrRoomStateController.IsHostLockTeleport && !isSpectatorCameraActive && !JalveVik.Video360SphereManager.Instance.IsShow 
                    && !VRMeetingDataManager.instance.UsersData.Me.IsPlaying360Image)
                {
                    // In the tutorial, teleport needs the tutorial to allow it; otherwise it needs
                    // the icons to be shown.
                    if ((nonVrRoomStateController.IsInVBTutorial && nonVrRoomStateController.IsVBTutorialAllowTeleport) || !nonVrRoomStateController.IsHideIcon)
                    {
                        // Touch taps teleport only for the first finger and only if it moved under
                        // 30 pixels between press and release; mouse clicks need a double-click
                        // with little dragging.
                        if (IsTouchClick(realData))
                        {
                            if (IsFirstTouchPointer(realData) && Vector2.Distance(realData.pressPosition, realData.position) < 30f)
                                HandleMouseClickMove(realData.position);
                        }
                        else if (IsDoubleClick(realData) &&  dragDelta <= 2f)
                        {
                            HandleMouseClickMove(realData.position);
                        }
                    }
                }
            }
            
            // Only the first touch clears the touch bookkeeping; mouse ids are negative, so mouse
            // clicks never reach ResetTouchInfo here.
            if (realData.pointerId == firstPointerId)
            {
                ResetTouchInfo();
            }
            
        }

        bool IsTouchClick(PointerEventData theData)
        {
            if (theData.pointerId >= 0) {
                return true;
            }
            return false;
        }

        bool IsFirstTouchPointer(PointerEventData theData)
        {
            if (theData.pointerId == firstPointerId) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Please calling this for all scene what you want to use VR ui logic.
        /// </summary>
        public void SetInteractVrUiContollerActive(bool value)
        {
            Debug.Log($"[NoneVRAvatarMoveController::SetInteractVrUiContollerActive] value:{value}");
            // Stores the flag and re-evaluates at once, so the laser pointer and input state
            // switch without waiting for a pointer event.
            isEnableInteractVrUi = value;
            HandleInteractVrUiLogic();
        }

        /// <summary>
        /// 如果 (滑鼠位置 + UI有互動 + 搖桿未顯示) => 啟動雷射指標
        /// </summary>
        void HandleInteractVrUiLogic()
        {
            // The laser is on only while interaction is enabled, the pointer is over the UI and
            // the joystick background is hidden; the events and DisableInput calls are sent on
            // every call, even when the state has not changed.
            if (isEnableInteractVrUi && isMouseOnUi && !IsJoyStickBackgroundVisible())
            {
                // -1 selects every layer, so FireCameraRayWithVrUiInteraction can hit any
                // collider; 0 selects none, so its raycast always misses.
                interactVrUiLayerMask = -1;
                IInputManager.DisableInput(false);
                EventBus.TriggerEvent(new VRMeeting.Events.ViewerMode.ViewerModeActiveLaserPointerEvent(true, Hand.RIGHT));
            }
            else
            {
                interactVrUiLayerMask = 0;
                IInputManager.DisableInput(true);
                EventBus.TriggerEvent(new VRMeeting.Events.ViewerMode.ViewerModeActiveLaserPointerEvent(false, Hand.RIGHT));
            }
        }

        /// <summary>
        /// 將滑鼠位置轉換成 render texture 上的座標後，以 viewCamera 射線偵測 VR UI，並讓左右控制器指向命中點
        /// </summary>
        void HandleMouseClickAction(Vector2 inputPosition)
        {
            // Runs every first-person frame with the current mouse position, not only on clicks,
            // so the controllers keep following the cursor.
            if (!isEnableInteractVrUi)
            {
                return;
            }
            if (viewCamera == null || renderTexture == null)
            {
                return;
            }
            Vector2 screenPos = inputPosition;
            // Picks the mapping that matches the canvas scaler's match mode and returns the cursor
            // position as a fraction of the image, computed from Input.mousePosition by the
            // helpers.
            Vector2 basePosition = IsFillWidth() ? GetPointWithWidthScaler() : GetPointWithHeightScaler();
            // Fraction times texture size gives render-texture pixels, e.g. (0.25, 0.75) on a 1280
            // x 720 texture gives (320, 540).
            screenPos = new Vector2(basePosition.x * renderTextureSize.x, basePosition.y * renderTextureSize.y);
            Vector3 hitVrPoint;
            if (FireCameraRayWithVrUiInteraction(screenPos, out hitVrPoint))
            {
                // Both controllers are turned toward the hit only on a real hit; on a miss they
                // keep their previous direction.
                VRSystem.instance.RightControllerManager.ControllerObj.transform.LookAt(hitVrPoint);
                VRSystem.instance.LeftControllerManager.ControllerObj.transform.LookAt(hitVrPoint);
            }
        }

        //==================== Avatar Walk Start ====================


        /// <summary>
        /// Handle Non Vr Avatar Move Logic
        /// Control the Non VR avatar move in VR scenario
        /// Attach Method: W,A,S,D,↑,↓,←,→ Move 、 Q,E Rotation
        /// </summary>
        void Update()
        {
            #region exit ui move view point
            // Time.time does not change within a frame, so an exit recorded this frame is only
            // processed on a later frame.
            if(exitUiTime != 0f && Time.time > exitUiTime)
            {
                if(isMouseOnUi)
                    isMouseOnUi = false;
                exitUiTime = 0f;
                HandleInteractVrUiLogic();
            }
            #endregion

            // Looking runs before mode checks, so it also works in modes where walking is not
            // allowed, as long as the room state allows camera rotation.
            HandleMouseLook();
            if(nonVrRoomStateController.NowMode == OnlineRoomStateCanvasController.CameraMode.FirstPerson)
            {
                HandleMouseClickAction(Input.mousePosition);
            }
            if (nonVrRoomStateController.NowMode == OnlineRoomStateCanvasController.CameraMode.FirstPerson
                    || nonVrRoomStateController.NowMode == OnlineRoomStateCanvasController.CameraMode.God)
            {
                // Walking is blocked by the host's teleport lock, any open VR panel, the
                // viewer-canvas keyboard, the spectator camera, or a 360 video or image.
                if (!nonVrRoomStateController.IsHostLockTeleport && !nonVrRoomStateController.IsAnyVrPanelVisible && !IsViewerCanvasKeyboardVisible()
                    && !isSpectatorCameraActive && !JalveVik.Video360SphereManager.Instance.IsShow
                    && !VRMeetingDataManager.instance.UsersData.Me.IsPlaying360Image)
                {
                    // VB CameraController lock control behavior in tutorial mode
                    if (!nonVrRoomStateController.IsInVBTutorial || nonVrRoomStateController.IsVBTutorialAllowMove)
                    {
                        // Both handlers run every frame; auto-alignment only runs when neither
                        // reported a move.
                        bool isKeyboardMoving = HandleKeyboardMove();
                        bool isJoyStickMoving = HandleJoyStickMove();
                        // Handle rotate with mouse action
                        if (!isKeyboardMoving && !isJoyStickMoving)
                        {
                            HandleAutoAlignRotateLogic();
                        }
                    }
                }
            }

            HandleJoyStickFadeInOut();
            // Both controllers sit at the view camera each frame; since this comes after
            // HandleMouseClickAction, the aim in a frame uses the position set in the previous
            // frame.
            if (viewCamera != null)
            {
                VRSystem.instance.RightControllerManager.ControllerObj.transform.position = viewCamera.transform.position;
                VRSystem.instance.LeftControllerManager.ControllerObj.transform.position = viewCamera.transform.position;
            }
        }

        /// <summary>
        /// Handle regular mouse look logic.
        /// </summary>
        void HandleMouseLook()
        {
            bool isMouse = true;
            // Returns before touching the rotation icon, so an icon shown before the spectator
            // camera became active stays as it was.
            if (mainCamera == null || isSpectatorCameraActive)
            {
                return;
            }

            if (nonVrRoomStateController == null || nonVrRoomStateController.IsAllowRotateCamera == false)
            {
                SetRotationIconVisible(false);
                return;
            }
            Vector2 currentPress = Input.mousePosition;
            // With touches present, one finger never rotates and two or more fingers switch to
            // touch rotation; without touches the right mouse button must be held.
            if (Input.touchCount > 0)
            {
                if (Input.touchCount < 2) // 單指不轉動
                {
                    SetRotationIconVisible(false);
                    return;
                }
                isMouse = false;
            }
            else if (!Input.GetMouseButton(1))
            {
                SetRotationIconVisible(false);
                return;
            }
            Vector2 oldCameraRotateIconPos = cameraRotateIconRect.anchoredPosition;
            // Converts window pixels to canvas units using the matched axis, e.g. reference width
            // 1920 in a 960-pixel-wide window gives 2, so screen (100, 50) places the icon at
            // (200, 100).
            float scaleValue = IsFillWidth() ? canvasScalerSize.x / CurrentWindowSize.x : canvasScalerSize.y / CurrentWindowSize.y;            
            cameraRotateIconRect.anchoredPosition = new Vector2(currentPress.x * scaleValue, currentPress.y * scaleValue);

            // The icon's movement since last frame, in canvas units, is the drag that drives the
            // orbit.
            Vector2 rotateIconDelta = cameraRotateIconRect.anchoredPosition - oldCameraRotateIconPos;
            // On the first visible frame the previous icon position is stale, so the delta is
            // zeroed to avoid a jump.
            if (!IsRotationIconVisible())
            {
                rotateIconDelta = Vector2.zero;
            }
            SetRotationIconVisible(true);
            if(isMouse)
            {
                // Yaw is taken from the head camera's current heading plus the mouse axis; pitch
                // accumulates and is clamped to the rotateMinimumY to rotateMaximumY range.
                mouseCameraRotationX = mainCamera.transform.localEulerAngles.y + Input.GetAxis("Mouse X") * rotateSensitivityX;
                mouseCameraRotationY += Input.GetAxis("Mouse Y") * rotateSensitivityY;
                mouseCameraRotationY = Mathf.Clamp(mouseCameraRotationY, rotateMinimumY, rotateMaximumY);
            }
            else
            {
                if (rotateIconDelta.magnitude > 1f) // 單指不轉動的保留動作區間，最小幅度動幅 => 微小方向盤轉動
                {
                    float oppositeX = rotateIconDelta.x > 0 ? rotateIconDelta.x : rotateIconDelta.x;
                    float oppositeY = rotateIconDelta.y > 0 ? rotateIconDelta.y : rotateIconDelta.y;                    
                    // Scales the drag relative to the canvas width and height, e.g. a 64-unit
                    // horizontal drag on a 1920-wide canvas gives 64 * 30 / 1920 = 1.
                    float usableMultiplyFactorX = oppositeX * 30 / canvasScalerSize.x;
                    float usableMultiplyFactorY = oppositeY * 15 / canvasScalerSize.y;
                    // Mouse X & Y represents mouse speed.
                    mouseCameraRotationX = mainCamera.transform.localEulerAngles.y + usableMultiplyFactorX * rotateSensitivityX;
                    mouseCameraRotationY += usableMultiplyFactorY * rotateSensitivityY;
                    mouseCameraRotationY = Mathf.Clamp(mouseCameraRotationY, rotateMinimumY, rotateMaximumY);
                }
                else
                {
                    // Touch drags of 1 canvas unit or less do nothing, which also skips the orbit
                    // and the callback for that frame.
                    return;
                }
            }         
            // The orbit of the view camera is driven by the icon delta in both mouse and touch
            // mode, and listeners are told afterwards.
            HandleViewCameraRotateWithAnchor(rotateIconDelta, isMouse); // viewCamera rotation only last handle.
            lookRotateCallback?.Invoke();
        }

        /// <summary>
        /// Orbits the view camera around the head camera along whichever drag axis is larger, one
        /// axis per frame.
        /// </summary>
        void HandleViewCameraRotateWithAnchor(Vector2 rotateIconDelta, bool isControlByMouse = true)
        {
            Vector2 mouseSpeed = rotateIconDelta;
            if (Mathf.Abs(mouseSpeed.x) > Mathf.Abs(mouseSpeed.y))
            {
                // Horizontal orbit in degrees: e.g. a 20-unit drag with sensitivity 15 at 0.016 s
                // per frame turns 20 * 15 * 0.016 = 4.8 degrees around the head's up axis.
                viewCamera.transform.RotateAround(mainCamera.transform.position, mainCamera.transform.up, Time.deltaTime * mouseSpeed.x * rotateSensitivityX);
            }
            else
            {
                //Avoid mainCamera.transform.forward is zero, because it will affect cross product calculation
                Vector3 mainCameraForward = viewCamera.transform.position - mainCamera.transform.position;
                // The offset from head to view camera defines the orbit; when the cameras nearly
                // coincide (under 0.1 units) the reverse of the view camera's forward is used so
                // the cross product below is not zero.
                Vector3 useStartDirection = mainCameraForward.magnitude > 0.1f ? mainCameraForward : -viewCamera.transform.forward;
                // The axis perpendicular to both the offset and up is horizontal, so rotating
                // about it tilts the view camera up or down.
                Vector3 rotationAxis = Vector3.Cross(useStartDirection, mainCamera.transform.up);
                //計算 viewCamera.transform.forward 與 xz 平面的角度差
                Vector3 horizontalPlane = new Vector3(useStartDirection.x, 0, useStartDirection.z);
                // Elevation of the offset above or below the horizontal plane, from 0 to 90
                // degrees.
                float vecAngle = Vector3.Angle(useStartDirection, horizontalPlane);
                float deltaValue = -Time.deltaTime * mouseSpeed.y * rotateSensitivityY;                
                if(useStartDirection.y > 0)
                {
                    // Caps the step so the elevation plus the step stays within the maximum, e.g.
                    // elevation 55, step 8 and maximum 60 shrink the step to 5.
                    if (vecAngle + deltaValue > rotateMaximumY)
                    {
                        deltaValue = rotateMaximumY - vecAngle;
                    }
                }
                else if(useStartDirection.y < 0)
                {
                    // Below the plane the elevation counts as negative, e.g. elevation 40 below,
                    // step -10 and minimum -45 shrink the step to -5.
                    if (-vecAngle + deltaValue < rotateMinimumY)
                    {
                        deltaValue = rotateMinimumY + vecAngle;
                    }
                }
                viewCamera.transform.RotateAround(mainCamera.transform.position, rotationAxis, deltaValue);
            }            
        }

        /// <summary>
        /// 強制更新主視角觀看方向
        /// </summary>
        public void ForceUpdateMainCameraRotationWithViewCamera()
        {
            if (viewCamera != null && mainCamera != null)
            {
                // Copies only the view camera's yaw, so the head camera ends up level with no
                // pitch or roll.
                Vector3 newCameraEuler = new Vector3(0, viewCamera.transform.eulerAngles.y, 0);
                mainCamera.transform.eulerAngles = newCameraEuler;
            }
        }

        #region Keyboard Move/Rotate
        /// <summary>
        /// 處理鍵盤移動邏輯
        /// Attach Method: W,A,S,D,↑,↓,←,→ Move 、 Q,E Rotate
        /// </summary>
        bool HandleKeyboardMove()
        {
            bool isMove = false;

            // Q and E turn around world up by a fixed number of degrees per frame.
            if (Input.GetKey(KeyCode.Q))
            {
                mainCamera.transform.Rotate(Vector3.up, -keyboardRotateSpeed, Space.World);
            }

            if (Input.GetKey(KeyCode.E))
            {
                mainCamera.transform.Rotate(Vector3.up, keyboardRotateSpeed, Space.World);
            }

            Vector3 lastHmdPosition = mainCamera.transform.position;

            // The compound |= evaluates each handler, so forward, back and sideways keys all apply
            // in the same frame.
            isMove |= HandleKeyboardForward();
            isMove |= HandleKeyboardBack();
            isMove |= HandleKeyboardLateral();

            // Turns the head camera toward the horizontal distance walked this frame, limited to
            // moveRotateSpeed * deltaTime radians; LookRotation keeps it upright.
            Vector3 offsetForwardMove = new Vector3(mainCamera.transform.position.x - lastHmdPosition.x, 0f, mainCamera.transform.position.z - lastHmdPosition.z);
            Vector3 newForward = Vector3.RotateTowards(mainCamera.transform.forward, offsetForwardMove, moveRotateSpeed * Time.deltaTime, 0);
            mainCamera.transform.rotation = Quaternion.LookRotation(newForward);

            if (isMove)
            {
                // The ground check runs after the turn, so a rejected step restores the position
                // but keeps the new heading.
                HandleAvatarOutside(lastHmdPosition);
                VRMeeting.Events.ViewerMode.ViewerModeAvatarMoveEvent avatarMoveEvent = new VRMeeting.Events.ViewerMode.ViewerModeAvatarMoveEvent();
                EventBus.TriggerEvent(avatarMoveEvent);
                return true;
            }

            return false;
        }

        bool HandleKeyboardForward()
        {
            bool isSetMove = false;
            // The press frame is also reported as a move, and the key held down moves along the
            // view camera's horizontal forward; holding W and S together cancels the distance but
            // still counts as moving.
            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
            {
                isSetMove = true;
            }

            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            {
                mainCamera.transform.position += viewCameraForwardVector * stepDistanceForward * Time.deltaTime;
                isSetMove = true;
            }
            return isSetMove;
        }

        bool HandleKeyboardBack()
        {
            bool isSetMove = false;
            if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                isSetMove = true;
            }

            if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            {
                // Backward uses the reversed view camera forward with its own distance per second.
                mainCamera.transform.position += -viewCameraForwardVector * stepDistanceBack * Time.deltaTime;
                isSetMove = true;
            }
            return isSetMove;
        }

        bool HandleKeyboardLateral()
        {
            bool isSetMove = false;
            // Only the most recently pressed of A, Left, D and Right moves; presses in one frame
            // are checked in that order, so the last one wins.
            if (Input.GetKeyDown(KeyCode.A))
            {
                lastLateralKey = KeyCode.A;
                isSetMove = true;
            }

            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                lastLateralKey = KeyCode.LeftArrow;
                isSetMove = true;
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                lastLateralKey = KeyCode.D;
                isSetMove = true;
            }

            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                lastLateralKey = KeyCode.RightArrow;
                isSetMove = true;
            }

            // Example: hold A, then press D, and D moves right; releasing D while A is still held
            // stops sideways movement until A is pressed again.
            if (Input.GetKey(lastLateralKey))
            {
                Vector3 horizontalVector = (lastLateralKey == KeyCode.A || lastLateralKey == KeyCode.LeftArrow) ? -viewCameraRightVector : viewCameraRightVector;
                mainCamera.transform.position += horizontalVector * stepDistanceLateral * Time.deltaTime;
                isSetMove = true;
            }
            return isSetMove;
        }
        #endregion

        /// <summary>
        /// Avatar 不走出範圍的阻擋機制, 移動後若在範圍外，會回到移動前的位置
        /// </summary>
        /// <param name="lastHmdPosition">移動前的 HMD 位置</param>
        void HandleAvatarOutside(Vector3 lastHmdPosition)
        {
            Vector3 direction = mainCamera.transform.position - lastHmdPosition;
            // A step is undone if the new centre is off the ground or any of three points
            // predicted ahead of the old position is.
            if (IsOutSide(mainCamera.transform.position) ||
                IsEdgeOutSide(lastHmdPosition, direction))
            {
                mainCamera.transform.position = lastHmdPosition;
            }
        }

        /// <summary>
        /// 除了中心點外, 左右兩側偵測
        /// Determines whether left right hmd position sense the outside.
        /// </summary>
        /// <param name="centerPos">中心點位置.</param>
        /// <param name="direction">今天要移動的方向向量.</param>
        /// <returns>
        ///   <c>true</c> if any predicted position is outside; otherwise, <c>false</c>.
        /// </returns>
        bool IsEdgeOutSide(Vector3 centerPos, Vector3 direction)
        {
            // Builds three probe points ahead of the old position: the centre and points
            // edgeSideWidth to each side, each pushed edgePredictLength along the move direction.
            if (!isSupportEdgeOutSideDetection) return false;
            // 先取得兩邊的 偵測框
            GameObject fakeParent = new GameObject();
            fakeParent.transform.position = centerPos;
            // A temporary object aimed along the move gives a right vector perpendicular to it;
            // one is created on every moving frame and Destroy removes it at the end of the frame.
            fakeParent.transform.LookAt(centerPos + direction);
            Vector3 leftCheckHmdPos = (fakeParent.transform.position + fakeParent.transform.right * edgeSideWidth);
            Vector3 rightCheckHmdPos = (fakeParent.transform.position + -fakeParent.transform.right * edgeSideWidth);
            if (fakeParent != null)
                Destroy(fakeParent);

            // 左右偵測點 再透過 移動方向向量 延長要檢查的單位長度
            Vector3 leftPredictedHmdPos = leftCheckHmdPos + direction.normalized * edgePredictLength;
            // Example: at the origin moving along +z, the probes are (0.2, 0, 0.3), (-0.2, 0, 0.3)
            // and (0, 0, 0.3).
            Vector3 rightPredictedHmdPos = rightCheckHmdPos + direction.normalized * edgePredictLength;
            Vector3 centerPredictedHmdPos = centerPos + direction.normalized * edgePredictLength;
            return IsOutSide(leftPredictedHmdPos) || IsOutSide(rightPredictedHmdPos) || IsOutSide(centerPredictedHmdPos);
        }

        /// <summary>
        /// 透過地面的射線偵測是否踏地面，如果沒有踏到可傳送的地面則會回饋 true，不能踏
        /// </summary>
        bool IsOutSide(Vector3 hmdPos)
        {
            RaycastHit hit;
            // Casts down from 2 units above the point over 10 units on the Teleport layer, so
            // ground must lie within 8 units below the point.
            if (Physics.Raycast(hmdPos + Vector3.up * 2, Vector3.down, out hit, 10f, layerMask))
            {
                // A hit on an object tagged NONE counts as off the ground; a hit on any other tag,
                // or on a collider without that component, counts as on it, and a miss counts as
                // off.
                if (hit.transform != null
                  && hit.transform.GetComponent<Teleport.TeleportableObject>() != null
                  && hit.transform.GetComponent<Teleport.TeleportableObject>().CurrentTeleportingTag == Teleport.TeleportingTag.NONE)
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        #region mouse click
        /// <summary>
        /// Player avatar just move to the place where the mouse click to on the screen.
        /// </summary>
        void HandleMouseClickMove(Vector2 inputPosition)
        {
            if (viewCamera == null || renderTexture == null)
            {
                return;
            }
            // Maps the cursor to render-texture pixels the same way as HandleMouseClickAction,
            // because viewCamera.ScreenPointToRay takes pixel coordinates of its target texture.
            Vector2 screenPos = inputPosition;
            Vector2 basePosition = IsFillWidth() ? GetPointWithWidthScaler() : GetPointWithHeightScaler();
            screenPos = new Vector2(basePosition.x * renderTextureSize.x, basePosition.y * renderTextureSize.y);
            FireCameraRay(screenPos);
        }

        /// <summary>
        /// Teleports the avatar to the Teleport-layer point under the given render-texture pixel,
        /// unless interactive VR UI is hit closer along the same ray.
        /// </summary>
        void FireCameraRay(Vector2 hitPos)
        {
            Ray r = viewCamera.ScreenPointToRay(hitPos);
            RaycastHit hit = new RaycastHit();
            bool haveHitVrUi = false;
            int checkLayerMask = 1 << LayerMask.NameToLayer("UI");
            RaycastHit[] allHit = new RaycastHit[3];
            // Up to 3 hits on the UI layer within 10 units; the nearest one carrying a hover or
            // pointer component sets hitDistanceVr, whose initial 99 lies beyond that range.
            int checkCount = Physics.RaycastNonAlloc(r, allHit, 10f, checkLayerMask);
            float hitDistanceVr = 99;
            if (checkCount > 0)
            {
                for (int i = 0; i < checkCount; i++)
                {
                    if (allHit[i].collider.gameObject != null)
                    {
                        if (allHit[i].collider.GetComponent<HoverInteractable>() != null || 
                            allHit[i].collider.GetComponent<Altatro.UI.ViverseParabolaPointer>() != null)
                        {
                            if (allHit[i].distance <= hitDistanceVr)
                            {
                                hitDistanceVr = allHit[i].distance;
                            }
                            haveHitVrUi = true;
                        }
                    }
                }
            }
            // The floor ray reaches 100 units, further than the UI ray, so floor beyond 10 units
            // is never blocked by UI.
            if (Physics.Raycast(r, out hit, 100f, layerMask))
            {
                Debug.Log("[NoneVRAvatarMoveController::FireCameraRay] hit:" + hit.point);
                if (hit.transform != null
                    && hit.transform.GetComponent<Teleport.TeleportableObject>() != null
                    && hit.transform.GetComponent<Teleport.TeleportableObject>().CurrentTeleportingTag == Teleport.TeleportingTag.NONE)
                {
                    Debug.Log("[NoneVRAvatarMoveController::FireCameraRay] Invalid teleport area.");
                    return;
                }
                // VR Touch UI event exclude TelePort.
                if (haveHitVrUi && hitDistanceVr <= hit.distance)
                {
                    Debug.Log($"[NoneVRAvatarMoveController::FireCameraRay] Hit VR Ui and teleporter in the same time, ignore the teleport behaviour. DistanceVR:{hitDistanceVr}, DistanceTeleport:{hit.distance}");
                    return;
                }
                Vector3 curPos = mainCamera.transform.position;
                // Faces the avatar toward the target at its own height before the teleport starts,
                // so it arrives looking the way it moved.
                mainCamera.transform.LookAt(new Vector3(hit.point.x, curPos.y, hit.point.z));
                EventBus.TriggerEvent(new VRMeeting.Events.TeleportEvents.StartTeleportingEvent(hit.point, Vector3.zero, false, false, 0));
                VRMeeting.Events.ViewerMode.ViewerModeAvatarTeleportEvent avatarTeleportEvent = new VRMeeting.Events.ViewerMode.ViewerModeAvatarTeleportEvent();
                EventBus.TriggerEvent(avatarTeleportEvent);
            }
        }

        /// <summary>
        /// 射線偵測，計算射線穿透 Layer 之下可以互動的 Vr Ui 物件
        /// </summary>
        /// <param name="canvasHitPos">UI按鈕座標</param>
        /// <param name="hitVrPos">雷射指標導引方向</param>
        bool FireCameraRayWithVrUiInteraction(Vector2 canvasHitPos, out Vector3 hitVrPos)
        {
            Ray r = viewCamera.ScreenPointToRay(canvasHitPos);
            RaycastHit hit = new RaycastHit();
            // The mask is -1 or 0 from HandleInteractVrUiLogic, so this only hits while the laser
            // pointer is on.
            if (Physics.Raycast(r, out hit, 100f, interactVrUiLayerMask))
            {                
                hitVrPos = hit.point;
                return true;
            }
            else
            {
                // On a miss the point 10 units along the ray is returned, but
                // HandleMouseClickAction ignores it because the result is false.
                hitVrPos = r.origin + r.direction * 10;
                return false;
            }
        }
        #endregion

        #region mouse click utility

        /// <summary>
        /// Is fit width canvas matchle height value 1 => fill height
        /// </summary>
        /// <returns></returns>
        bool IsFillWidth()
        {
            // Only an exact 0 counts as matching width; any other value, including blends such as
            // 0.5, uses the height mapping.
            return canvasScaler.matchWidthOrHeight == 0;
        }

        /// <summary>
        /// radio = CW/CS => scale => scaled canvas size = CS * scale => scaled img size = Img_Rect_Size * scale
        /// use height fix => img offset => 
        /// Img_SW = scaled canvas width => (CW - Scaled_CW) / 2 =>
        /// Img_SH = scaled canvas height => (Scaled_CH - Scaled_Img_H) / 2 =>
        /// </summary>
        Vector2 GetPointWithHeightScaler()
        {
            // Returns the cursor as a fraction of the image, with 0 at its left and bottom edges
            // and 1 at its right and top; values outside 0 to 1 mean the cursor is beyond the
            // image.
            Vector3 mousePos = Input.mousePosition;
            float radio = CurrentWindowSize.y / canvasScalerSize.y;
            float scaled_ch = radio * canvasScalerSize.y;
            float scaled_cw = radio * canvasScalerSize.x;
            float scaled_img_h = radio * ImageRectTransSize.y;
            float scaled_img_w = radio * ImageRectTransSize.x;
            float off_set_h = (scaled_ch - scaled_img_h) / 2;
            // Example: reference 1920 x 1080 in a 2560 x 1080 window gives radio 1 and 320-pixel
            // side bars; with a 1920 x 1080 image at anchor (0, 0), mouse (1280, 540) maps to (960
            // / 1920, 540 / 1080) = (0.5, 0.5).
            float off_set_w = (CurrentWindowSize.x - scaled_cw) / 2;
            float gapX = mousePos.x - (off_set_w) - ImageRectTransAnchorPos.x * radio;
            float gapY = mousePos.y - off_set_h - ImageRectTransAnchorPos.y * radio;
            return new Vector2(gapX / scaled_img_w, gapY / scaled_img_h);
        }

        /// <summary>
        /// use width fix => radio = cw / CS => Scaled_CH = canvas_h * radio => Img_SW =  (CW - Scaled_CW) / 2
        /// </summary>
        Vector2 GetPointWithWidthScaler()
        {
            Vector3 mousePos = Input.mousePosition;
            float radio = CurrentWindowSize.x / canvasScalerSize.x;
            float scaled_cw = radio * canvasScalerSize.x;
            float scaled_ch = radio * canvasScalerSize.y;
            float scaled_img_h = radio * ImageRectTransSize.y;
            float scaled_img_w = radio * ImageRectTransSize.x;
            // Example: reference 1920 x 1080 in a 1920 x 1200 window gives radio 1 and 60-pixel
            // bars above and below; a 1920 x 1080 image at anchor (0, 0) maps mouse (960, 600) to
            // (0.5, 540 / 1080) = (0.5, 0.5).
            float off_set_h = (CurrentWindowSize.y - scaled_ch) / 2;
            float off_set_w = (scaled_cw - scaled_img_w) / 2;
            float offSetImg_YW = (scaled_ch - scaled_img_h) / 2;
            float gapX = (mousePos.x - off_set_w - ImageRectTransAnchorPos.x * radio);
            float gapY = mousePos.y - (offSetImg_YW) - off_set_h - ImageRectTransAnchorPos.y * radio;
            return new Vector2(gapX / scaled_img_w, gapY / scaled_img_h);
        }

        /// <summary>
        /// Find out mousePos relative to imageRectTrans (height fix)
        /// </summary>
        Vector2 GetMobilePointWithHeightScaler()
        {
            Vector3 mousePos = Input.mousePosition;
            float radio = CurrentWindowSize.y / canvasScalerSize.y;
            float scaled_img_h = radio * ImageRectTransSize.y;
            float scaled_img_w = radio * ImageRectTransSize.x;
            //For imageRectTrans offset
            float hOffset = (scaled_img_h - CurrentWindowSize.y) / 2;
            return new Vector2(mousePos.x / scaled_img_w, (mousePos.y + hOffset) / scaled_img_h);
        }

        /// <summary>
        /// Find out mousePos relative to imageRectTrans (width fix)
        /// </summary>
        Vector2 GetMobilePointWithWidthScaler()
        {
            Vector3 mousePos = Input.mousePosition;
            float radio = CurrentWindowSize.x / canvasScalerSize.x;
            float scaled_img_h = radio * ImageRectTransSize.y;
            float scaled_img_w = radio * ImageRectTransSize.x;
            //For imageRectTrans offset
            float wOffset = (scaled_img_w - CurrentWindowSize.x) / 2;
            return new Vector2((mousePos.x + wOffset) / scaled_img_w, mousePos.y / scaled_img_h);
        }
        #endregion

        #region event callback

        /// <summary>
        /// 觀賞者 spec. or FPV. 角色飛行設置
        /// </summary>
        /// <param name="inEvent"></param>
        void OnSpectatorCameraActiveEvent(VRMeeting.Events.UI.SpectatorCameraActiveEvent inEvent)
        {
            Debug.Log("[NoneVRAvatarMoveController::OnSpectatorCameraActiveEvent] inEvent:" + inEvent);
            // Only stores the flag; every handler that checks it reads it afresh each frame or
            // click.
            isSpectatorCameraActive = inEvent.isActive;
        }
        #endregion

        void ResetClickValues()
        {
            lastClickTime = 0;
            lastClickPos = Vector2.zero;
        }

        bool IsDoubleClick(PointerEventData data)
        {
            // clickCount is Unity's count of consecutive clicks; any non-left button clears the
            // stored click.
            int pointTimesClick = data.clickCount;
            // for mobile - Windows has right click Event
            if (data.button != PointerEventData.InputButton.Left)
            {
                ResetClickValues();
                return false;
            }
            // A first click only stores its time and position.
            if (pointTimesClick == 1 || data.button != PointerEventData.InputButton.Left)
            {
                lastClickTime = data.clickTime;
                lastClickPos = data.position;
                return false;
            }
            if (pointTimesClick > 1)
            {
                // Example: a click at 10.0 s followed by a second at 10.3 s within 3 pixels
                // returns true; after success the stored click is cleared, so a third click in the
                // same run starts a new pair.
                if (lastClickTime == 0 || data.clickTime - lastClickTime > CLICK_PERIOD || Vector2.Distance(lastClickPos, data.position) > CLICK_MAX_DELTA)
                {
                    lastClickTime = data.clickTime;
                    lastClickPos = data.position;
                    return false;
                }
                ResetClickValues();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 重設觸控資訊
        /// </summary>
        void ResetTouchInfo()
        {
            lastTouchTime = 0;
            lastTouchEnterPos = Vector2.zero;
            lastTouchTempPos = Vector2.zero;
            dragDelta = 0f;
        }

        /// <summary>
        /// Set rotation icon visible
        /// </summary>
        /// <param name="value"></param>
        void SetRotationIconVisible(bool value)
        {
            // Acts only on a change, so the visibility event fires once per transition and not
            // every frame.
            if (null != cameraRotateIcon && cameraRotateIcon.activeSelf != value)
            {
                EventBus.TriggerEvent(new VRMeeting.Events.ViewerMode.ViewerModeRotationIconVisibleEvent(value));
                cameraRotateIcon.SetActive(value);
            }
        }

        /// <summary>
        /// 是否是旋轉 icon 顯示狀態
        /// </summary>
        bool IsRotationIconVisible()
        {
            if (null != cameraRotateIcon)
            {
                return cameraRotateIcon.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Disable left right vr controller logic
        /// </summary>
        void DisableVrControllerLogic()
        {
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
            }
            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
            }
        }

        /// <summary>
        /// MultiLanguageKeyboardManager.cs
        /// </summary>
        /// <returns></returns>
        public bool IsViewerCanvasKeyboardVisible()
        {
            if (MultiLanguageKeyboardManager.Instance == null)
            {
                return false;
            }
            // Counts only the keyboard of type VIEWER_CANVAS; while it is visible, Update skips
            // walking, so typed W, A, S and D do not move the avatar.
            if (MultiLanguageKeyboardManager.Instance.IsCurrentKeyboardVisible() &&
                MultiLanguageKeyboardManager.Instance.GetCurrentKeyboardLanguageType() == Menu.KeyboardLanguageType.VIEWER_CANVAS)
            {
                return true;
            }
            return false;
        }

        #region Joy Stick Move

        /// <summary>
        /// 處理 JoyStick 移動邏輯
        /// </summary>
        bool HandleJoyStickMove()
        {
            if (!isSupportJoyStickMove) return false;
            if (mainCamera == null || nonVrRoomStateController == null || isSpectatorCameraActive)
            {
                return false;
            }

            // Releasing the left mouse button ends a joystick drag by resetting the joystick.
            if (!Input.GetMouseButton(0))
            {
                if (IsJoyStickBackgroundVisible())
                {
                    ForceStopJoyStickMove();
                }
                return false;
            }

            // A press must first be registered by OnJoyStickPointerDown.
            if (lastJoyStickPointerId == invalidPointerId ||
                joyStickBackgroundRect == null)
            {
                return false;
            }

            Vector2 currentPointerPos = Input.mousePosition;
            Vector2 anchorPointInRect = ScreenPointToAnchoredPosition(lastPointerDownPos, imageRectTrans);
            Vector2 targetPointInRect = ScreenPointToAnchoredPosition(currentPointerPos, imageRectTrans);
            // Drag vector in imageRectTrans local units from where the press started to where the
            // pointer is now.
            Vector2 joyStickDir = targetPointInRect - anchorPointInRect;

            // The first frame of a drag only shows the background and re-evaluates the laser,
            // which turns it off because the background is now visible; the knob starts following
            // from the next frame.
            if (!IsJoyStickBackgroundVisible())
            {
                SetJoyStickBackgroundVisible(true);
                HandleInteractVrUiLogic();
            }
            else
            {
                SetJoyStickCenterAnchorPosition(joyStickDir);
                UpdatetJoyStickEdgeRingDirection();
            }
            // Knob offset divided by the maximum length, so each component lies between -1 and 1.
            Vector2 outDirection = JoyStickOutDirection;
            Vector3 lastHmdPosition = mainCamera.transform.position;
            // Dead zone: the output must exceed 0.13 once per press; after that any non-zero
            // output keeps moving, even below 0.13.
            if (!isHitJoyStickMoveThreshold)
            {
                // 最小動作幅度 (0.13f)
                if(outDirection.magnitude > 0.13f)
                {
                    isHitJoyStickMoveThreshold = true;
                }
                else
                {
                    return false;
                }
            }
            if (!IsJoyStickEdgeRingVisible())
            {
                SetJoyStickEdgeRingVisible(true);
            }

            if (outDirection.y != 0)
            {
                // Example: maximum length 84.8 and knob at (0, 42.4) give output (0, 0.5), so the
                // avatar walks forward at 0.5 * 1.8 = 0.9 units per second.
                Vector3 forwardVector = outDirection.y > 0 ? viewCameraForwardVector * stepDistanceForward : viewCameraForwardVector * stepDistanceBack;
                mainCamera.transform.position += forwardVector * outDirection.y * Time.deltaTime;
            }
            if (outDirection.x != 0)
            {
                mainCamera.transform.position += viewCameraRightVector * outDirection.x * stepDistanceLateral * Time.deltaTime;
            }
            // Same heading turn and ground check as keyboard walking, applied to the joystick
            // step.
            Vector3 offsetForwardMove = new Vector3(mainCamera.transform.position.x - lastHmdPosition.x, 0f, mainCamera.transform.position.z - lastHmdPosition.z);
            Vector3 newForward = Vector3.RotateTowards(mainCamera.transform.forward, offsetForwardMove, moveRotateSpeed * Time.deltaTime, 0);
            mainCamera.transform.rotation = Quaternion.LookRotation(newForward);
            if (outDirection != Vector2.zero)
            {                
                HandleAvatarOutside(lastHmdPosition);
                VRMeeting.Events.ViewerMode.ViewerModeAvatarMoveEvent avatarMoveEvent = new VRMeeting.Events.ViewerMode.ViewerModeAvatarMoveEvent();
                EventBus.TriggerEvent(avatarMoveEvent);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// NOTE:上帝視角(非 FPV 視角)時，viewCamera 會跟隨上帝視角運行，所以補正功能只有 FPV 模式會觸發
        /// </summary>
        void HandleAutoAlignRotateLogic()
        {
            if (nonVrRoomStateController == null || viewCamera == null || mainCamera == null)
            {
                return;
            }
            // Only in first person and not zoomed in, the head camera's yaw is turned toward the
            // view camera's by at most autoAlignRotationSpeed * deltaTime radians per frame, and
            // its pitch is reset to level.
            if (nonVrRoomStateController.NowMode == OnlineRoomStateCanvasController.CameraMode.FirstPerson &&
                nonVrRoomStateController.ZoomDeltaRatio <= 0)
            {
                // 只在水平面上把 mainCamera 的方向轉向 viewCamera 的方向
                Vector3 mainCameraRealTimeForward = mainCamera.transform.forward;
                Vector3 viewCameraRealTimeForward = viewCamera.transform.forward;
                mainCameraRealTimeForward.y = 0; viewCameraRealTimeForward.y = 0;
                Vector3 newForward = Vector3.RotateTowards(mainCameraRealTimeForward.normalized, viewCameraRealTimeForward.normalized, autoAlignRotationSpeed * Time.deltaTime, 0);
                mainCamera.transform.rotation = Quaternion.LookRotation(newForward);
            }
        }

        /// <summary>
        /// 強制停止搖桿移動，並回復到起始狀態。
        /// </summary>
        public void ForceStopJoyStickMove()
        {
            // Returns every joystick element and flag to its idle state, notifies listeners of the
            // release, and re-evaluates the laser now that the background is hidden.
            SetJoyStickBackgroundVisible(false);
            SetJoyStickEdgeRingVisible(false);
            SetJoyStickCenterAnchorPosition(Vector2.zero);
            lastPointerDownPos = Vector2.zero;
            lastJoyStickPointerId = invalidPointerId;
            isHitJoyStickMoveThreshold = false;
            joyStickPressCallback?.Invoke(false);
            HandleInteractVrUiLogic();
        }

        #region JoyStick 搖桿 pointer event
        /// <summary>
        /// Ignored while any VR panel is shown; otherwise records the press position and pointer,
        /// re-arms the dead zone, starts fading the knob in and notifies listeners.
        /// </summary>
        public void OnJoyStickPointerDown(BaseEventData eventData)
        {
            PointerEventData realData = (PointerEventData)eventData;
            if (nonVrRoomStateController != null && !nonVrRoomStateController.IsAnyVrPanelVisible)
            {
                Debug.Log($"[NoneVRAvatarMoveController::OnJoyStickPointerDown] id:{realData.pointerId}, {realData.position}");
                lastPointerDownPos = realData.position;
                lastJoyStickPointerId = realData.pointerId;
                isHitJoyStickMoveThreshold = false;
                FadeInOutJoyStickCenter(false);
                joyStickPressCallback?.Invoke(true);
            }
        }

        public void OnJoyStickPointerUp(BaseEventData eventData)
        {
            PointerEventData realData = (PointerEventData)eventData;
            Debug.Log($"[NoneVRAvatarMoveController::OnJoyStickPointerUp] id:{realData.pointerId}");
        }
        #endregion

        #region Joy Stick UI component

        /// <summary>
        /// 顯示/隱藏 Icon
        /// </summary>
        /// <param name="value"></param>
        public void SetJoyStickIconVisible(bool value)
        {
            if (null != joyStickIcon && joyStickIcon.activeSelf != value)
            {
                joyStickIcon.SetActive(value);
            }
        }

        /// <summary>
        /// 是否是搖桿顯示狀態
        /// </summary>
        public bool IsJoyStickIconVisible()
        {
            if (null != joyStickIcon)
            {
                return joyStickIcon.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// 便利 Method => 設置搖桿背景顯示狀態 
        /// </summary>
        void SetJoyStickBackgroundVisible(bool value)
        {
            // Background visibility doubles as the "joystick drag in progress" state read by
            // HandleJoyStickMove and HandleInteractVrUiLogic.
            if (null != joyStickBackgroundImage && joyStickBackgroundImage.enabled != value)
            {
                joyStickBackgroundImage.enabled = value;
            }
        }

        /// <summary>
        /// 便利 Method => 是否是搖桿背景顯示狀態
        /// </summary>
        bool IsJoyStickBackgroundVisible()
        {
            if (null != joyStickBackgroundImage)
            {
                return joyStickBackgroundImage.enabled;
            }
            return false;
        }

        /// <summary>
        /// 便利 Method => 設置搖桿中央方向 (anchoredPosition) => targetPos)
        /// </summary>
        void SetJoyStickCenterAnchorPosition(Vector2 targetPos)
        {
            if (null != joyStickCenterRect)
            {
                Vector2 realPos = targetPos;
                // Keeps the knob inside the ring, e.g. a target of (120, 160) with length 200 and
                // maximum 84.8 becomes (50.9, 67.8).
                if (targetPos.magnitude > joyStickMoveMaxLength)
                {
                    realPos = targetPos.normalized * joyStickMoveMaxLength;
                }
                joyStickCenterRect.anchoredPosition = realPos;
            }
        }

        /// <summary>
        /// 便利 Method => Fade In Out
        /// </summary>
        public void FadeInOutJoyStickCenter(bool isFadeOut)
        {
            // A fade-out request is ignored while the joystick is pressed; a change of direction
            // restarts the fade timer.
            if (isJoyStickFadeOut != isFadeOut)
            {
                if (isFadeOut && IsJoyStickPressing)
                {
                    return;
                }
                isJoyStickFadeOut = isFadeOut;
                updateJoyStickFadeInOutTimer = 0f;
            }
        }

        /// <summary>
        /// 取得中央 Joy Stick Image Alpha
        /// </summary>
        float GetJoyStickCenterAlpha()
        {
            if (joyStickCenterImage != null)
            {
                return joyStickCenterImage.color.a;
            }
            return 0f;
        }

        /// <summary>
        /// 中央 Joy Stick 直接改變 Alphachannel 不考慮動畫淡入淡出過渡
        /// </summary>
        void SetJoyStickCenterAlpha(float value)
        {
            if (joyStickCenterImage != null)
            {
                Color color = joyStickCenterImage.color;
                color.a = value;
                joyStickCenterImage.color = color;
            }
        }

        /// <summary>
        /// Donot use this method.
        /// </summary>
        void SetJoyStickCenterVisible(bool value)
        {
            if (null != joyStickCenterImage && joyStickCenterImage.enabled != value)
            {
                joyStickCenterImage.enabled = value;
            }
        }

        /// <summary>
        /// Donot use this method.
        /// </summary>
        bool IsJoyStickCenterVisible()
        {
            if (null != joyStickCenterImage)
            {
                return joyStickCenterImage.enabled;
            }
            return false;
        }

        /// <summary>
        /// 取得 Joy Stick Anchor Point Alpha
        /// </summary>
        float GetJoyStickAnchorPointAlpha()
        {
            if (joyStickAnchorPointerImage != null)
            {
                return joyStickAnchorPointerImage.color.a;
            }
            return 0f;
        }

        /// <summary>
        /// Joy Stick Anchor Point 直接改變 Alphachannel 不考慮動畫淡入淡出過渡
        /// </summary>
        void SetJoyStickAnchorPointAlpha(float value)
        {
            if (joyStickAnchorPointerImage != null)
            {
                Color color = joyStickAnchorPointerImage.color;
                color.a = value;
                joyStickAnchorPointerImage.color = color;
            }
        }

        /// <summary>
        /// 中央錨點 Joy Stick Anchor Point Image 直接顯示/隱藏 Image，不做淡入淡出過渡
        /// </summary>
        void SetJoyStickAnchorPointVisible(bool value)
        {
            if (null != joyStickAnchorPointerImage && joyStickAnchorPointerImage.enabled != value)
            {
                joyStickAnchorPointerImage.enabled = value;
            }
        }

        /// <summary>
        /// Joy Stick Anchor Point 顯示狀態
        /// </summary>
        bool IsJoyStickAnchorPointVisible()
        {
            if (null != joyStickAnchorPointerImage)
            {
                return joyStickAnchorPointerImage.enabled;
            }
            return false;
        }

        /// <summary>
        /// 搖桿方向顯示狀態
        /// </summary>
        bool IsJoyStickEdgeRingVisible()
        {
            if (null != joyStickEdgeRingImage)
            {
                return joyStickEdgeRingImage.enabled;
            }
            return false;
        }

        /// <summary>
        /// 搖桿方向顯示
        /// </summary>
        void SetJoyStickEdgeRingVisible(bool theValue)
        {
            if (null != joyStickEdgeRingImage && joyStickEdgeRingImage.enabled != theValue)
            {
                joyStickEdgeRingImage.enabled = theValue;
            }
        }

        /// <summary>
        /// 搖桿方向持續性更新
        /// </summary>
        void UpdatetJoyStickEdgeRingDirection()
        {
            if (null != joyStickEdgeRingRect && null != joyStickEdgeRingImage && null != joyStickCenterRect)
            {
                Vector2 anchoredPos = joyStickCenterRect.anchoredPosition;
                // Signed angle from up to the knob offset, positive counterclockwise, e.g. a knob
                // to the right gives -90, so the ring points toward the knob.
                float value = Vector2.SignedAngle(Vector2.up, anchoredPos);
                Vector3 finalEuler = new Vector3(0, 0, value);
                joyStickEdgeRingRect.localEulerAngles = finalEuler;
            }
        }

        /// <summary>
        /// 搖桿輸出方向 (中央圓圈位置 / 最大讀數)
        /// </summary>
        Vector2 JoyStickOutDirection
        {
            get
            {
                if (null != joyStickCenterRect)
                {
                    // A maximum length of 0 would divide by zero, so the output is zero instead.
                    if (joyStickMoveMaxLength == 0)
                    {
                        return Vector2.zero;
                    }
                    return joyStickCenterRect.anchoredPosition / joyStickMoveMaxLength;
                }
                return Vector2.zero;
            }
        }

        /// <summary>
        /// 用螢幕的座標系轉換成 targetRect 的 local rectTrans Position
        /// </summary>
        Vector2 ScreenPointToAnchoredPosition(Vector2 screenPosition, RectTransform targetRect)
        {
            Vector2 localPosition = Vector2.zero;
            if (targetRect == null || uiCanvas == null)
            {
                return localPosition;
            }
            // Returns zero when a reference is missing or the point cannot be projected onto the
            // rect's plane.
            if(RectTransformUtility.ScreenPointToLocalPointInRectangle(targetRect, screenPosition, uiCanvas.worldCamera, out localPosition))
            {
                return localPosition;
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Does the touch pointer id press.
        /// </summary>
        bool IsTargetTouchPointerPressing(int pointerId)
        {
            bool result = false;
            // Searches the current touches by finger id; the last match wins, and no match returns
            // false.
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == pointerId)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the target touch pointer position.
        /// </summary>
        /// <returns>The target touch pointer position.</returns>
        Vector2 GetTargetTouchPointerPosition(int pointerId)
        {
            // Returns the position of the touch with the given finger id, or zero when none
            // matches.
            Vector2 result = Vector2.zero;
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == pointerId)
                {
                    result = touch.position;
                }
            }
            return result;
        }

        /// <summary>
        /// Moves the knob alpha toward 1 or 0 at most once per frame; because the current alpha is
        /// read back each frame, the fade eases out and finishes once the timer reaches 0.5 s.
        /// </summary>
        void HandleJoyStickFadeInOut()
        {
            if (!isSupportJoyStickMove)
            {
                return;
            }
            if(joyStickCenterImage == null)
            {
                return;
            }
            if (Time.time > lastUpdateJoyStickFadeInOutTime)
            {
                lastUpdateJoyStickFadeInOutTime = Time.time;
                float now = GetJoyStickCenterAlpha();
                float target = isJoyStickFadeOut ? 0f : 1f;
                if (target != now)
                {
                    updateJoyStickFadeInOutTimer += Time.deltaTime;
                    // Example: from 0 toward 1 at 0.1 s per frame, alphas go 0.2, then 0.2 + 0.8 *
                    // 0.4 = 0.52, then 1 once the ratio reaches 0.6, since Lerp clamps it to 1.
                    float distance = Mathf.Lerp(now, target, updateJoyStickFadeInOutTimer / 0.5f);
                    SetJoyStickCenterAlpha(distance);
                }
            }
        }
        #endregion
    }
}
