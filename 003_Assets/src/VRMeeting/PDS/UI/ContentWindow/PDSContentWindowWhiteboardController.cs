/*
 * Runs one whiteboard window in a VR meeting. It places the board in front of the headset,
 * forwards drawing work to boardHelper and publishes or casts the board through web service
 * requests and multiplayer messages. A board the user creates enters through Open, which also sets
 * isMine. A board rebuilt from published data enters through SetupPublishedContentWindowData,
 * where ownership is checked against the local user id. Event bus listeners are added in OnEnable
 * and removed in OnDisable, and each one filters by board id, window identity or published guid.
 * Drawing is turned off while an operation blocker or a drag is active, and is turned back on only
 * when neither is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CommonComponent;
using CommonComponent.Events.HandTracking;
using CommonComponent.HandTracking;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.Whiteboard;
using VRMeeting.Multiplayer;
using VRMeeting.PDSBigScreen;
using VRMeeting.Data;
using VRMeeting.Session;
using VRMeeting.Telemetry;
using VRMeeting.TimeUtils;
using VRMeeting.Whiteboard;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// Reads uiView, statusBar, IsPublished, IsUnPublishing, myPublishedContentWindowData and
    /// isCastingToBigScreens from PDSContentWindowBaseController, since none of them is declared
    /// here. It overrides the base open, publish and cast hooks to add whiteboard-specific steps
    /// around the base calls.
    /// </summary>
    public class PDSContentWindowWhiteboardController : PDSContentWindowBaseController
    {
        /// <summary>
        /// Used as the class-name prefix in the formatted log messages. Some other log lines write
        /// the prefix out in full instead.
        /// </summary>
        private const string TAG = "WhiteboardContentWindowController";

        /// <summary>
        /// Holds the drawn lines. Every drawing, layer, sensitivity and vibration change in this
        /// controller goes through it, so it must be assigned in the inspector before Open or
        /// SetupPublishedContentWindowData runs.
        /// </summary>
        [SerializeField] private WhiteboardBoardHelper boardHelper = null;
        /// <summary>
        /// Renders the board and either uploads it as a snapshot when the owner closes it, or
        /// exports it as an image. It is initialized with the board id and the lower-cased board
        /// title.
        /// </summary>
        [SerializeField] private WhiteboardCaptureHelper captureHelper = null;
        /// <summary>
        /// Shows the named confirmation dialog. Only the clear-canvas flow uses it here.
        /// </summary>
        [SerializeField] private PDSContentWindowWhiteboardDialogController dialogController = null;

        /// <summary>
        /// Board id taken from WhiteboardDataPackage.boardId. Every board-specific event handler
        /// compares the event's boardId with this value and ignores events for other boards.
        /// </summary>
        [SerializeField] private long uid = 0;
        /// <summary>
        /// True for a board opened locally through Open, or a published board whose ownerId equals
        /// the local profile id. Owners upload a snapshot on close and report view time; other
        /// users only close the window.
        /// </summary>
        [SerializeField] private bool isMine = false;

        /// <summary>
        /// Cast from the base uiView in Open or SetupPublishedContentWindowData. It stays null
        /// until one of them runs, so BoardObj and the view calls in the event handlers need one of
        /// those calls first.
        /// </summary>
        private PDSContentWindowWhiteboardView whiteboardView = null;

        /// <summary>
        /// Built from the same data package as uid. It supplies InitialScale, ContentType and
        /// GenericData, and records whether and where the board is cast.
        /// </summary>
        private PDSContentWindowWhiteboardModel whiteboardModel = null;

        /// <summary>
        /// Layer indices looked up by name in Awake. Lines are moved to snapshotLayer while a
        /// capture runs and moved back to drawLineLayer afterwards. Unity's NameToLayer returns -1
        /// when a layer of that name does not exist.
        /// </summary>
        private int snapshotLayer = 0;
        private int drawLineLayer = 0;

        // Private variables of PDSStatusBarController
        private bool isEditMode = false;
        /// <summary>
        /// Set by both the local stack-UI drag events and the multiplayer drag events. Every place
        /// that would turn drawing back on checks it first, so a blocker that ends during a drag
        /// leaves drawing off.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Hand from the last WhiteboardDrawingEnableEvent for this board. Each later pen-toggle or
        /// option-menu event is sent with this hand, so the tool on the hand that opened edit mode
        /// is the one that responds.
        /// </summary>
        private Hand toggleEditModeHand = Hand.RIGHT;

        /// <summary>
        /// A new board is placed 1.5 units in front of the head and 0.6 units above it. The same
        /// pair is used again by MoveToInFrontOfHmd.
        /// </summary>
        [SerializeField] private const float initBoardDist = 1.5f;
        [SerializeField] private const float initBoardHeightOffset = 0.6f;
        /// <summary>
        /// After placement, the board's world y must be at least this much above the camera rig
        /// root. InitializePos raises the board when it ends up lower.
        /// </summary>
        private const float minBoardPosY = 2f;

        /// <summary>
        /// Seconds spent on an owned, unpublished board. Update adds to it each frame, and
        /// OnDestroy reports it through telemetry.
        /// </summary>
        private float localPlayTotalTime = 0.0f;
        /// <summary>
        /// Time stamp from TimeUtility.GetCurTimeStamp, taken again on each Open or
        /// SetupPublishedContentWindowData call. Read through OpenedTime.
        /// </summary>
        private long openedTime = 0;

        /// <summary>
        /// Child window that SetAttachParent can move to another parent. SetToolMenuAttachPos hangs
        /// tool menus under it.
        /// </summary>
        [SerializeField] private GameObject childWindowObj = null;

        public long UID
        {
            get { return uid; }
            set { uid = value; }
        }

        /// <summary>
        /// Reaches into whiteboardView, so reading it before the view is assigned throws a null
        /// reference exception.
        /// </summary>
        public GameObject BoardObj { get { return whiteboardView.BoardObj; } }

        public long OpenedTime { get { return openedTime; } }

        /// <summary>
        /// Each value names the operation that raised a blocker in the view. Every operation clears
        /// its own blocker when it finishes, and drawing is turned back on only when
        /// IsBlockerShowing reports that no blocker is left.
        /// </summary>
        public enum WhiteboardCommand
        {
            Others = 0,
            ClearCanvas = 1,
            UploadSnapshot = 2,
            ExportImage = 3,
            UpdateScale = 4,
            Publish = 5,
            UnPublish = 6
        }

        /// <summary>
        /// Layer lookups happen in Awake, so they are ready before any capture or export can change
        /// line layers.
        /// </summary>
        void Awake()
        {
            snapshotLayer = LayerMask.NameToLayer("2DBigScreen");
            drawLineLayer = LayerMask.NameToLayer("Draw3DLine");
        }


        #region Time
        /// <summary>
        /// Counts only frame time while the board is owned and not published. Once published,
        /// sharing is reported by the start and stop sharing telemetry events instead.
        /// </summary>
        void Update()
        {
            if (isMine && !IsPublished)
            {
                localPlayTotalTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// Sends the view-content telemetry only if the board is still owned and unpublished when
        /// it is destroyed. The value sent is the total time collected in Update. The base cleanup
        /// runs after the event is sent.
        /// </summary>
        protected override void OnDestroy()
        {
            if (isMine && !IsPublished)
            {
                Debug.Log("[WhiteboardContentWindowController::OnDestroy] TelemetryViewContentEvent, FileType.Whiteboard");
                EventBus.TriggerEvent(new TelemetryViewContentEvent(TelemetryContentCategory.Whiteboard, VRMeeting.Events.UI.FileType.Whiteboard, localPlayTotalTime));
            }
            base.OnDestroy();
        }
        #endregion

        #region position and angle
        /// <summary>
        /// Places a new board relative to the headset. The board is parented to the camera head and
        /// placed at (0, headOffset, distance) locally, then turned to face the head and detached
        /// with its world pose kept. Finally it gets a uniform scale, its pitch is removed and its
        /// height is raised to the minimum if needed. Example: rig root at y 0 and a head at y 1.2
        /// give a board at y 1.8, which is raised to 2.0.
        /// </summary>
        private void InitializePos(float distance, float headOffset, float scale)
        {
            Debug.Log(string.Format("[{0}::InitializePos] distance: {1} headOffset: {2} scale: {3}", TAG, distance, headOffset, scale));

            var hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            // Parenting to the head means the local offset below is measured along the head's own
            // axes, so the board appears straight ahead of where the user is looking.
            this.transform.SetParent(hmdTransform);
            this.transform.localPosition = new Vector3(0, headOffset, distance);
            // LookAt points the board's forward axis at the head, and the 180-degree turn about up
            // then points that axis away from the head.
            this.transform.LookAt(hmdTransform);
            this.transform.Rotate(Vector3.up, 180);
            // Detaching with worldPositionStays true keeps the pose worked out from the head. The
            // scale is set afterwards so that the head's transform does not change it.
            this.transform.SetParent(null, true);
            this.transform.localScale = new Vector3(scale, scale, scale);

            // With no parent, localRotation is the world rotation. Zeroing the x euler angle
            // removes the head's pitch so the board stands upright, while yaw and roll are kept.
            this.transform.localRotation = Quaternion.Euler(0f, this.transform.localRotation.eulerAngles.y, this.transform.localRotation.eulerAngles.z);

            var minPosY = VRSystem.instance.CameraRigRoot.transform.position.y + minBoardPosY;
            if (this.transform.position.y < minPosY)
            {
                this.transform.position = new Vector3(this.transform.position.x, minPosY, this.transform.position.z);
                Debug.Log(string.Format("[{0}::InitializePos] Adjust minPosY: {1}", TAG, minPosY));
            }
        }

        /// <summary>
        /// Applies a world pose recorded in published data as given. No head-relative placement or
        /// minimum height is applied.
        /// </summary>
        private void InitializePos(Vector3 pos, Vector3 angle, Vector3 scale)
        {
            this.transform.position = pos;
            this.transform.eulerAngles = angle;
            this.transform.localScale = scale;
        }
        #endregion

        #region BoardHelper
        /// <summary>
        /// These board operations only pass straight through to boardHelper, with no board-id or
        /// state checks added here.
        /// </summary>
        public void AddLines(List<Draw3D.WhiteboardLine> lineList)
        {
            boardHelper.AddLines(lineList);
        }

        public List<Draw3D.WhiteboardLine> GetAllLines()
        {
            return boardHelper.GetAllLines();
        }

        public void SetSensitiveMode(bool isEnable)
        {
            boardHelper.SetSensitiveMode(isEnable);
        }

        public void SetDrawTool(Draw3D.PDSDrawTool drawTool)
        {
            boardHelper.SetDrawTool(drawTool);
        }

        public Vector3 GetProjectionPoint(Vector3 point)
        {
            return boardHelper.GetProjectionPoint(point);
        }
        #endregion

        /// <summary>
        /// Subscriptions are added after the base enable and mirrored one for one in OnDisable. A
        /// handler added here without a matching removal would stay registered after the window is
        /// disabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            EventBus.StartListeningEvent<PDSStartDraggingStackUiEvent>(OnPDSStartDraggingStackUiEvent);
            EventBus.StartListeningEvent<PDSStopDraggingStackUiEvent>(OnPDSStopDraggingStackUiEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerStartDragContentWindowEvent>(OnVRMeetingMultiplayerStartDragContentWindowEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerEndDragContentWindowEvent>(OnVRMeetingMultiplayerEndDragContentWindowEvent);
            EventBus.StartListeningEvent<WhiteboardDrawingEnableEvent>(OnWhiteboardDrawingEnableEvent);
            EventBus.StartListeningEvent<WhiteboardAddLineEvent>(OnAddLineEvent);
            EventBus.StartListeningEvent<WhiteboardRemoveLineEvent>(OnRemoveLineEvent);
            EventBus.StartListeningEvent<WhiteboardSyncClearCanvasEvent>(OnSyncClearCanvasEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockTeleportEvent>(OnHostControlBeRequestedToLockTeleportEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<DetectedHandTrackingEvent>(OnHandTrackingDetectedChanged);
            EventBus.StartListeningEvent<PDSWhiteboardOptionMenuEnableEvent>(OnOptionMenuEnableEvent);
            EventBus.StartListeningEvent<WhiteboardDeleteResultEvent>(OnWhiteboardDeleteResultEvent);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            EventBus.StopListeningEvent<PDSStartDraggingStackUiEvent>(OnPDSStartDraggingStackUiEvent);
            EventBus.StopListeningEvent<PDSStopDraggingStackUiEvent>(OnPDSStopDraggingStackUiEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerStartDragContentWindowEvent>(OnVRMeetingMultiplayerStartDragContentWindowEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerEndDragContentWindowEvent>(OnVRMeetingMultiplayerEndDragContentWindowEvent);
            EventBus.StopListeningEvent<WhiteboardDrawingEnableEvent>(OnWhiteboardDrawingEnableEvent);
            EventBus.StopListeningEvent<WhiteboardAddLineEvent>(OnAddLineEvent);
            EventBus.StopListeningEvent<WhiteboardRemoveLineEvent>(OnRemoveLineEvent);
            EventBus.StopListeningEvent<WhiteboardSyncClearCanvasEvent>(OnSyncClearCanvasEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockTeleportEvent>(OnHostControlBeRequestedToLockTeleportEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<DetectedHandTrackingEvent>(OnHandTrackingDetectedChanged);
            EventBus.StopListeningEvent<PDSWhiteboardOptionMenuEnableEvent>(OnOptionMenuEnableEvent);
            EventBus.StopListeningEvent<WhiteboardDeleteResultEvent>(OnWhiteboardDeleteResultEvent);
        }

        #region Override
        /// <summary>
        /// Opens a board the local user created. After the base open, the info must be a
        /// WhiteboardDataPackage; otherwise it logs and returns with uid, the model and the helpers
        /// left as they were. On success the board is owned, placed in front of the head at the
        /// package scale, titled, and the capture and board helpers are initialized. Sensitivity
        /// comes from saved settings, and controller vibration is turned off when hand tracking is
        /// detected.
        /// </summary>
        public override void Open(object inInfo)
        {
            base.Open(inInfo);
            whiteboardView = uiView as PDSContentWindowWhiteboardView;

            var whiteboardData = inInfo as WhiteboardDataPackage;
            if (whiteboardData == null)
            {
                Debug.LogError("[WhiteboardContentWindowController::Open] whiteboardData is not WhiteboardDataPackage!");
                return;
            }

            uid = whiteboardData.boardId;
            isMine = true;
            openedTime = TimeUtility.GetCurTimeStamp();
            var scale = whiteboardData == null ? 1f : whiteboardData.scale;
            Debug.Log(string.Format("[{0}::Open] boardId: {1} isMine: {2} openedTime: {3} scale: {4}", TAG, uid, isMine, openedTime, scale));
            InitializePos(initBoardDist, initBoardHeightOffset, scale);

            whiteboardModel = new PDSContentWindowWhiteboardModel(whiteboardData);

            var title = whiteboardData.WhiteboardName;
            StatusBar.StatusBarView.SetTitleText(title);

            // The capture helper gets the board id and the lower-cased title, whereas the status
            // bar shows the title with its original case.
            captureHelper.Initialize(uid, title.ToLower());
            boardHelper.Initialize(uid);
            var isSensitive = PDSSettingsUtils.GetWhiteboardHighSensitivity();
            boardHelper.SetSensitiveMode(isSensitive);
            var isHandTracking = HandTrackingSystem.instance.IsDetectedHandTracking;
            boardHelper.SetEnableControllerVibrate(!isHandTracking);

            // Tells listeners the window is open, passing the id, this controller and ownership.
            EventBus.TriggerEvent(new WhiteboardWindowOpenEvent(uid, this, isMine));
        }

        /// <summary>
        /// After the base close, edit mode is ended with the stored hand, and then the close event
        /// for this board is sent. The pen toggle is sent only while edit mode is on, so it
        /// switches the pen off rather than on. The same pattern is used before cast, close-button
        /// and delete paths.
        /// </summary>
        public override void Close()
        {
            Debug.Log("[WhiteboardContentWindowController::Close]");
            base.Close();

            if (isEditMode)
            {
                EventBus.TriggerEvent(new PDSWhiteboardTogglePenToolEvent(uid, toggleEditModeHand));
            }
            EventBus.TriggerEvent(new WhiteboardWindowCloseEvent(uid, this, isMine));
        }

        /// <summary>
        /// Builds or refreshes a board from published data, whether owned by this user or another.
        /// It can be called more than once for the same window, so isFirstOpen is read before the
        /// base call assigns the view, and the open event fires only on the first call. With no
        /// uiView it returns at once; with a view of the wrong type it returns after the base
        /// setup.
        /// </summary>
        public override void SetupPublishedContentWindowData(PublishedContentWindowData inData)
        {
            if (null == uiView)
            {
                Debug.LogError("[WhiteboardContentWindowController::SetupPublishedContentWindowData] uiView is null");
                return;
            }

            var isFirstOpen = whiteboardView == null;
            base.SetupPublishedContentWindowData(inData);
            whiteboardView = uiView as PDSContentWindowWhiteboardView;
            if (whiteboardView == null)
            {
                Debug.LogError("[WhiteboardContentWindowController::SetupPublishedContentWindowData] uiView is not PDSContentWindowWhiteboardView!");
                return;
            }

            // genericData holds the whiteboard package as JSON and is parsed with Unity's
            // JsonUtility. The package supplies the board id, title, scale and cast screen index.
            var whiteboardData = JsonUtility.FromJson<WhiteboardDataPackage>(inData.genericData);
            whiteboardModel = new PDSContentWindowWhiteboardModel(whiteboardData);

            uid = whiteboardData.boardId;
            // Ownership is not stored in the published data. It is worked out by comparing the
            // owner id with the local user's profile id.
            isMine = inData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            openedTime = TimeUtility.GetCurTimeStamp();
            var pos = new Vector3(inData.posX, inData.posY, inData.posZ);
            var angle = new Vector3(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
            var scale = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);
            Debug.Log(string.Format("[{0}::SetupPublishedContentWindowData] boardId: {1} isMine: {2} openedTime: {3} scale: {4} castScreenIndex: {5}", TAG, uid, isMine, openedTime, scale, whiteboardData.castScreenIndex));
            InitializePos(pos, angle, scale);

            // A castScreenIndex of 0 or more means the board sits on a big screen. In that case
            // the canvas buttons are hidden and any active pen is turned off.
            var isCasting = whiteboardData.castScreenIndex >= 0;
            whiteboardView.SetCanvasBtnRootEnable(!isCasting);
            if (isEditMode && isCasting)
            {
                EventBus.TriggerEvent(new PDSWhiteboardTogglePenToolEvent(uid, toggleEditModeHand));
            }

            var title = whiteboardData.WhiteboardName;
            StatusBar.StatusBarView.SetTitleText(title);

            captureHelper.Initialize(uid, title.ToLower());
            boardHelper.Initialize(uid);

            // Line width follows how much larger the window is now than the scale saved in the
            // package. For example, a window at x scale 3 with a package scale of 1.5 draws lines
            // twice as wide. transform.localScale has just been set by InitializePos above.
            var lineWidthScale = transform.localScale.x / whiteboardData.scale;
            boardHelper.SetLineWidthScale(lineWidthScale);
            var isSensitive = PDSSettingsUtils.GetWhiteboardHighSensitivity();
            boardHelper.SetSensitiveMode(isSensitive);
            var isHandTracking = HandTrackingSystem.instance.IsDetectedHandTracking;
            boardHelper.SetEnableControllerVibrate(!isHandTracking);

            if (isFirstOpen)
            {
                EventBus.TriggerEvent(new WhiteboardWindowOpenEvent(uid, this, isMine));
            }
        }

        /// <summary>
        /// After the base handling, only an unpublished window reacts. When the
        /// published-whiteboard limit is reached, its publish and cast buttons are disabled;
        /// otherwise both are enabled. Published windows keep their buttons as they are.
        /// </summary>
        protected override void OnPDSContentWindowNumChangedEvent(PDSContentWindowNumChangedEvent inEvent)
        {
            Debug.Log("[WhiteboardContentWindowController::OnPDSContentWindowNumChangedEvent]");
            base.OnPDSContentWindowNumChangedEvent(inEvent);

            if (!IsPublished)
            {
                if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPublishedWhiteboardNumberLimit())
                {
                    Debug.Log("[WhiteboardContentWindowController::OnPDSContentWindowNumChangedEvent] Published Whiteboard window number is over limit, disable PublishBtn");
                    statusBar.StatusBarView.SetPublishBtnEnable(false);
                    statusBar.StatusBarView.SetCastRootBtnEnable(false);
                }
                else
                {
                    Debug.Log("[WhiteboardContentWindowController::OnPDSContentWindowNumChangedEvent] Published Whiteboard window number is NOT over limit, enable PublishBtn");
                    statusBar.StatusBarView.SetPublishBtnEnable(true);
                    statusBar.StatusBarView.SetCastRootBtnEnable(true);
                }
            }
        }

        protected override void OnPDSContentWindowShareToBigScreenWithIndexEvent(PDSContentWindowShareToBigScreenWithIndexEvent inEvent)
        {
            base.OnPDSContentWindowShareToBigScreenWithIndexEvent(inEvent);

            // The event is matched to this window by GameObject instance id. The screen index is
            // bounds-checked against the casting flags before that flag is read, so an index past
            // the array is ignored instead of throwing.
            if (this.gameObject.GetInstanceID() == inEvent.goId && isCastingToBigScreens.Length > inEvent.screenIndex && isCastingToBigScreens[inEvent.screenIndex])
            {
                // The model records which screen the board went to. The pen is then turned off,
                // since the board now sits on a big screen.
                whiteboardModel.SetCastToBigScreen(inEvent.screenIndex);
                if (isEditMode)
                {
                    EventBus.TriggerEvent(new PDSWhiteboardTogglePenToolEvent(uid, toggleEditModeHand));
                }
            }
        }

        /// <summary>
        /// When the board is moved back to the headset, scale returns to the model's initial scale
        /// and line width goes back to 1, undoing the big-screen scale. The model is marked as no
        /// longer cast in both cases.
        /// </summary>
        public override void OnClearPresenterOfScreenIndexComplete(PresenterAndWebViewOwnerData inData, bool inNeedToMoveBackToHmd = true)
        {
            base.OnClearPresenterOfScreenIndexComplete(inData, inNeedToMoveBackToHmd);

            if (inNeedToMoveBackToHmd)
            {
                this.transform.localScale = new Vector3(whiteboardModel.InitialScale, whiteboardModel.InitialScale, whiteboardModel.InitialScale);
                boardHelper.SetLineWidthScale(1f);
            }
            whiteboardModel.SetUnCastToBigScreen();
        }

        /// <summary>
        /// Uses the same head-relative placement as InitializePos with the default distance and
        /// height. The difference is that scale is reset to 1 before parenting rather than set
        /// afterwards, and no minimum-height clamp is applied.
        /// </summary>
        public override void MoveToInFrontOfHmd()
        {
            Debug.Log("[WhiteboardContentWindowController::MoveToInFrontOfHmd][Enter]");
            this.transform.localScale = Vector3.one;

            var hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            this.transform.SetParent(hmdTransform);
            this.transform.localPosition = new Vector3(0, initBoardHeightOffset, initBoardDist);
            this.transform.LookAt(hmdTransform);
            this.transform.Rotate(Vector3.up, 180);
            this.transform.SetParent(null, true);

            this.transform.localRotation = Quaternion.Euler(0f, this.transform.localRotation.eulerAngles.y, this.transform.localRotation.eulerAngles.z);
            Debug.Log("[WhiteboardContentWindowController::MoveToInFrontOfHmd][Leave]");
        }
        #endregion

        #region Handlers of Events
        /// <summary>
        /// Reacts only when the dragged stack UI's parent is this window. Drawing is turned off for
        /// the whole drag so pen input cannot add lines while the window moves.
        /// </summary>
        private void OnPDSStartDraggingStackUiEvent(PDSStartDraggingStackUiEvent inEvent)
        {
            if (inEvent == null || null == inEvent.parentUiObj || inEvent.parentUiObj != this)
            {
                // drag event from other window, ignore
                return;
            }
            isDragging = true;
            boardHelper.SetDrawingEnable(false);
        }

        /// <summary>
        /// Matches on uiObj, whereas the start handler matches on parentUiObj. Drawing comes back
        /// only if no operation blocker is still showing in the view.
        /// </summary>
        private void OnPDSStopDraggingStackUiEvent(PDSStopDraggingStackUiEvent inEvent)
        {
            if (inEvent == null || null == inEvent.uiObj || inEvent.uiObj != this)
            {
                // drag event from other window, ignore
                return;
            }
            isDragging = false;
            if (!whiteboardView.IsBlockerShowing() && !isDragging)
            {
                boardHelper.SetDrawingEnable(true);
            }
        }

        /// <summary>
        /// Multiplayer drags are matched by published guid. An unpublished window has no published
        /// data and ignores them all.
        /// </summary>
        private void OnVRMeetingMultiplayerStartDragContentWindowEvent(VRMeetingMultiplayerStartDragContentWindowEvent inEvent)
        {
            if (myPublishedContentWindowData == null || inEvent.guid != myPublishedContentWindowData.guid)
            {
                // drag event from other window, ignore
                return;
            }
            isDragging = true;
            boardHelper.SetDrawingEnable(false);
        }

        /// <summary>
        /// Ends a multiplayer drag for this published window. As with the local drag, drawing
        /// returns only when no blocker remains.
        /// </summary>
        private void OnVRMeetingMultiplayerEndDragContentWindowEvent(VRMeetingMultiplayerEndDragContentWindowEvent inEvent)
        {
            if (myPublishedContentWindowData == null || inEvent.guid != myPublishedContentWindowData.guid)
            {
                // drag event from other window, ignore
                return;
            }
            isDragging = false;
            if (!whiteboardView.IsBlockerShowing() && !isDragging)
            {
                boardHelper.SetDrawingEnable(true);
            }
        }

        /// <summary>
        /// Ignored for other boards and when WhiteboardDevice.IsFuncEnable is false. Otherwise it
        /// stores the hand and the edit state, syncs the pen button and the board helper's editor
        /// mode, and in non-VR mode passes the new state on through WhiteboardEditModeEnableEvent.
        /// </summary>
        private void OnWhiteboardDrawingEnableEvent(WhiteboardDrawingEnableEvent inEvent)
        {
            if (uid != inEvent.boardId || !WhiteboardDevice.IsFuncEnable)
            {
                return;
            }
            Debug.Log(string.Format("[{0}::OnWhiteboardDrawingEnableEvent hand:{1} isEnable:{2}", TAG, inEvent.hand, inEvent.isEnable));
            toggleEditModeHand = inEvent.hand;
            isEditMode = inEvent.isEnable;

            whiteboardView.TogglePenToolButton(isEditMode);
            boardHelper.SetEditorModeEnable(toggleEditModeHand, isEditMode);

            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new WhiteboardEditModeEnableEvent(this, inEvent.isEnable));
            }
        }

        /// <summary>
        /// Applies a synced line to this board only. isNewLine is passed to the helper as given.
        /// </summary>
        private void OnAddLineEvent(WhiteboardAddLineEvent inEvent)
        {
            if (inEvent.boardId != uid)
            {
                return;
            }

            boardHelper.AddLine(inEvent.line, inEvent.isNewLine);
        }

        /// <summary>
        /// Removes a line by id, and only when the event targets this board.
        /// </summary>
        private void OnRemoveLineEvent(WhiteboardRemoveLineEvent inEvent)
        {
            if (inEvent.boardId != uid)
            {
                return;
            }

            boardHelper.RemoveLine(inEvent.lineId);
        }

        /// <summary>
        /// Clear-canvas runs in two phases. The start event raises the ClearCanvas blocker and
        /// turns drawing off. The end event removes that blocker and turns drawing back on if
        /// nothing else blocks, then erases local lines only when the clear succeeded. A failed
        /// clear keeps the existing lines.
        /// </summary>
        private void OnSyncClearCanvasEvent(WhiteboardSyncClearCanvasEvent inEvent)
        {
            if (inEvent.boardId != uid)
            {
                return; 
            }

            Debug.Log(string.Format("[{0}::OnSyncClearCanvasEvent] isStart : {1} isSucc: {2}", TAG, inEvent.isStart, inEvent.isSucc));
            if (inEvent.isStart)
            {
                whiteboardView.SetBlockerActive(WhiteboardCommand.ClearCanvas, true);
                boardHelper.SetDrawingEnable(false);
            }
            else
            {
                whiteboardView.SetBlockerActive(WhiteboardCommand.ClearCanvas, false);
                if (!whiteboardView.IsBlockerShowing() && !isDragging)
                {
                    boardHelper.SetDrawingEnable(true);
                }

                if (inEvent.isSucc)
                {
                    boardHelper.ClearAllLines();
                }
            }
        }

        /// <summary>
        /// When the host locks teleport, an active pen is switched off with the stored hand. An
        /// unlock, or a lock while the pen is off, does nothing.
        /// </summary>
        private void OnHostControlBeRequestedToLockTeleportEvent(HostControlBeRequestedToLockTeleportEvent inEvent)
        {
            Debug.Log(string.Format("[{0}::OnHostControlBeRequestedToLockTeleportEvent] lock : {1}", TAG, inEvent.isLock));
            if (inEvent.isLock && isEditMode)
            {
                EventBus.TriggerEvent(new PDSWhiteboardTogglePenToolEvent(uid, toggleEditModeHand));
            }
        }

        /// <summary>
        /// Only the whiteboard sensitivity setting is handled. Its new value is cast straight to
        /// bool, so any other value type would throw.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (inEvent != null && inEvent.settingItemId == SettingsItemId.WhiteboardSensitivity)
            {
                var isSensitiveMode = (bool)inEvent.newSettingValue;
                Debug.Log(string.Format("[{0}::OnPDSSettingsChangedEvent] isSensitiveMode : {1}", TAG, isSensitiveMode));
                boardHelper.SetSensitiveMode(isSensitiveMode);
            }
        }

        /// <summary>
        /// Controller vibration is turned off whenever hand tracking is detected, and turned back
        /// on when it is lost.
        /// </summary>
        private void OnHandTrackingDetectedChanged(DetectedHandTrackingEvent theEvent)
        {
            boardHelper.SetEnableControllerVibrate(!theEvent.isDetected);
        }

        /// <summary>
        /// Not filtered by board id, so every enabled whiteboard window updates its option-menu
        /// button for each event.
        /// </summary>
        private void OnOptionMenuEnableEvent(PDSWhiteboardOptionMenuEnableEvent theEvent)
        {
            whiteboardView.ToggleOptionMenuButton(theEvent.isEnable);
        }

        /// <summary>
        /// A delete result for this board starts the delete coroutine only when the delete
        /// succeeded. Failures are logged and the window stays open.
        /// </summary>
        private void OnWhiteboardDeleteResultEvent(WhiteboardDeleteResultEvent inEvent)
        {
            if (uid != inEvent.boardId)
            {
                return;
            }

            Debug.Log(string.Format("[WhiteboardContentWindowController::OnWhiteboardDeleteResultEvent] isSucc:{0} boardId:{1}",
                inEvent.isSucc, inEvent.boardId));
            if (!inEvent.isSucc)
            {
                return;
            }

            StartCoroutine(CoroutineDeleteBoard());
        }
        #endregion

        #region Methods of PDSStatusBarController.cs
        /// <summary>
        /// Opens the clear-canvas confirmation dialog. Confirming sends WhiteboardClearCanvasEvent
        /// for this board, and null is passed as the cancel callback. Lines are removed here only
        /// when a WhiteboardSyncClearCanvasEvent for this board later reports success.
        /// </summary>
        public void OnOpenClearCanvasDialogClick()
        {
            Debug.Log("[WhiteboardContentWindowController::OnOpenClearCanvasDialogClick]");
            var clearCanvasDialog = "ClearWhiteboardCanvasDialog";
            dialogController.Open(clearCanvasDialog, () =>
            {
                EventBus.TriggerEvent(new WhiteboardClearCanvasEvent(uid));
            }, null);
        }

        /// <summary>
        /// Closes the board. The pen is turned off first, then the board is uncast or unpublished.
        /// Another user's board is closed right away. For an owned board, a snapshot is uploaded
        /// with drawing blocked and lines moved to the snapshot layer, and the window closes when
        /// the upload callback returns.
        /// </summary>
        public void OnCloseBoardBtnClick()
        {
            Debug.Log(string.Format("[{0}::OnCloseBoardBtnClick] isEditMode:{1} IsPublished:{2} isMine:{3}", TAG, isEditMode, IsPublished, isMine));

            if (isEditMode)
            {
                EventBus.TriggerEvent(new PDSWhiteboardTogglePenToolEvent(uid, toggleEditModeHand));
            }

            UnPublishWindow();

            if (!isMine)
            {
                // Board from others need to close only
                EventBus.TriggerEvent(new PDSCloseWhiteboardWindowEvent(Hand.RIGHT, this.gameObject, null));
                return;
            }

            whiteboardView.SetBlockerActive(WhiteboardCommand.UploadSnapshot, true);
            boardHelper.SetDrawingEnable(false);
            boardHelper.ChangeAllLinesLayer(snapshotLayer);

            // The snapshot is taken at the board's scale relative to its initial scale. For
            // example, 2.0 / 1.0 gives 2.
            var currentScale = this.transform.localScale.x / whiteboardModel.InitialScale;
            captureHelper.UploadingSnapshot(currentScale, (bool isSucc, string inData) =>
            {
                Debug.Log(string.Format("[{0}::OnCloseBoardBtnClick] UploadingSnapshot isSucc:{1} message:{2}", TAG, isSucc, inData));
                // The upload finishes asynchronously and the window may be destroyed before then.
                // In that case the callback stops before touching the view or the helpers.
                if (IsDestroyed)
                {
                    Debug.LogWarning("[WhiteboardContentWindowController::OnCloseBoardBtnClick] Skip it if script had been destroyed!");
                    return;
                }

                // Lines go back to the drawing layer and the UploadSnapshot blocker is cleared.
                // The result is then handled and the close event is sent, whether or not the
                // upload succeeded.
                boardHelper.ChangeAllLinesLayer(drawLineLayer);
                whiteboardView.SetBlockerActive(WhiteboardCommand.UploadSnapshot, false);
                if (!whiteboardView.IsBlockerShowing() && !isDragging)
                {
                    boardHelper.SetDrawingEnable(true);
                }

                OnUploadingSnapshotResult(inData);
                EventBus.TriggerEvent(new PDSCloseWhiteboardWindowEvent(Hand.RIGHT, this.gameObject, null));
            });
        }

        /// <summary>
        /// Toggles between the two scale ratios. Any x scale above 1 goes back to ONE; 1 or below
        /// goes to TWO.
        /// </summary>
        public void OnScaleBoardBtnClick()
        {
            if (this.transform.localScale.x > 1f)
            {
                OnScaleBtnClick(PDSStatusBarBaseView.UiScaleRatio.ONE);
                return;
            }
            OnScaleBtnClick(PDSStatusBarBaseView.UiScaleRatio.TWO);
        }

        /// <summary>
        /// Resizes through the base ScaleUiSize first, so the scale sent afterwards is the new one.
        /// </summary>
        public void OnScaleBtnClick(PDSStatusBarBaseView.UiScaleRatio scaleRatio)
        {
            ScaleUiSize(scaleRatio);
            SendScaleInfoToServerAndInformOthers(this.transform.localScale);
        }

        /// <summary>
        /// Raises the Publish blocker before the request. Both the success and the failure
        /// callbacks clear it.
        /// </summary>
        public void OnPublishBtnClick()
        {
            whiteboardView.SetBlockerActive(WhiteboardCommand.Publish, true);
            UpdateContentWindowDataToServer(OnUpdateContentWindowDataRequestComplete, this.OnUpdateContentWindowDataRequestFailed);
        }

        public void OnUnPublishBtnClick()
        {
            UnPublishContentWindowDataToServer();
        }

        /// <summary>
        /// Sends the pen toggle with the hand that pressed the button. The stored hand is updated
        /// only when the resulting WhiteboardDrawingEnableEvent comes back.
        /// </summary>
        public void OnDrawingPenBtnClick(Hand hand, InputInfo info)
        {
            Debug.Log(string.Format("[{0}::OnDrawingPenBtnClick] hand:{1}", TAG, hand));
            EventBus.TriggerEvent(new PDSWhiteboardTogglePenToolEvent(uid, hand));
        }

        /// <summary>
        /// Exports the board as an image using the same layer swap and blocker as the snapshot
        /// upload. Unlike the close path, the callback does not check whether the window was
        /// destroyed. The view is told whether saving succeeded.
        /// </summary>
        public void OnSaveAsScreenshotBtnClick()
        {
            Debug.Log("[WhiteboardContentWindowController::OnSaveAsScreenshotBtnClick]");

            whiteboardView.SetBlockerActive(WhiteboardCommand.ExportImage, true);
            boardHelper.SetDrawingEnable(false);
            boardHelper.ChangeAllLinesLayer(snapshotLayer);

            captureHelper.ExportingImage((bool isSucc, string inData) =>
            {
                Debug.Log(string.Format("[{0}::OnSaveAsScreenshotBtnClick] ExportingImage isSucc:{1} message:{2}", TAG, isSucc, inData));
                boardHelper.ChangeAllLinesLayer(drawLineLayer);
                whiteboardView.SetBlockerActive(WhiteboardCommand.ExportImage, false);
                if (!whiteboardView.IsBlockerShowing() && !isDragging)
                {
                    boardHelper.SetDrawingEnable(true);
                }

                whiteboardView.SetSavedResult(isSucc);
            });
        }

        /// <summary>
        /// Sends the option-menu toggle with the hand that last changed edit mode.
        /// </summary>
        public void OnOptionMenuBtnClick()
        {
            Debug.Log("[WhiteboardContentWindowController::OnOptionMenuBtnClick]");
            EventBus.TriggerEvent(new PDSWhiteboardToggleOptionMenuEvent(uid, toggleEditModeHand));
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Builds the published data on the first publish and reuses it afterwards. The owner, room
        /// token and content type are filled in once, and OnPublished is called on the model only
        /// then. On every call, genericData is refreshed from the model and the current transform
        /// is recorded before the request is sent. Publishing, rescaling and drag updates all go
        /// through here, each with its own callbacks.
        /// </summary>
        private void UpdateContentWindowDataToServer(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // if this window is the first time being published, creat a new PublishedContentWindowData and fill in its properties,
            // else just use the one it already has and update it
            if (myPublishedContentWindowData == null)
            {
                myPublishedContentWindowData = new PublishedContentWindowData();
                myPublishedContentWindowData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                myPublishedContentWindowData.ownerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                myPublishedContentWindowData.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                myPublishedContentWindowData.contentType = whiteboardModel.ContentType;
                whiteboardModel.OnPublished();
            }

            if (whiteboardModel == null)
            {
                Debug.LogError("[WhiteboardContentWindowController::UpdateContentWindowDataToServer] whiteboardModel is null");
            }
            else
            {
                myPublishedContentWindowData.genericData = whiteboardModel.GenericData;
            }

            RecordTransformAndUpdateToPublishedContentWindowData();

            var webHelper = new VrMeetingWebServiceHelper();
            webHelper.UpdateContentWindowDataRequest(myPublishedContentWindowData, inCb, inErrCb, false);
        }

        /// <summary>
        /// Handles a successful publish. Parsed server data replaces the local copy, and publishing
        /// goes ahead only if a non-empty guid is present. Start-sharing telemetry goes to big
        /// screen or public panel depending on casting. Other users are told, lock buttons are
        /// shown and IsPublished is set. The publish and count events fire. The Publish blocker is
        /// cleared on every path.
        /// </summary>
        private void OnUpdateContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[WhiteboardContentWindowController::OnUpdateContentWindowDataRequestComplete][Enter] " + inStr);

            var resultData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
            if (resultData != null)
            {
                myPublishedContentWindowData = resultData;
            }

            if (myPublishedContentWindowData != null && !string.IsNullOrEmpty(myPublishedContentWindowData.guid))
            {
                Debug.Log("[WhiteboardContentWindowController::OnUpdateContentWindowDataRequestComplete] Tell others I published window, guid : " + myPublishedContentWindowData.guid);
                if (IsCastingToAnyBigScreen())
                {
                    EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(TelemetryContentCategory.Whiteboard,
                                                                                VRMeeting.Events.UI.FileType.Whiteboard,
                                                                                TelemetrySharingTarget.BigScreen,
                                                                                myPublishedContentWindowData.guid));
                }
                else
                {
                    EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(TelemetryContentCategory.Whiteboard,
                                                                                VRMeeting.Events.UI.FileType.Whiteboard,
                                                                                TelemetrySharingTarget.PublicPanel,
                                                                                myPublishedContentWindowData.guid));
                }
                VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(myPublishedContentWindowData.guid);

                statusBar.StatusBarView.SetLockTransformBtnEnable(true);
                statusBar.StatusBarView.ShowLockTransformBtn(true);
                statusBar.StatusBarView.ShowUnlockTransformBtn(false);

                IsPublished = true;

                EventBus.TriggerEvent(new PDSPublishSelfWindowEvent(myPublishedContentWindowData.guid));

                EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(this.gameObject.GetInstanceID()));

                statusBar.StatusBarView.SwitchToUnPublishBtn();

                // The first screen found casting switches the status bar to cast mode. It also
                // widens lines by current scale over initial scale and disables the lock button;
                // the loop stops there, so later screens change nothing.
                if (isCastingToBigScreens != null)
                {
                    for (int i = 0; i < isCastingToBigScreens.Length; i++)
                    {
                        if (isCastingToBigScreens[i])
                        {
                            statusBar.SetToCastToBigScreenMode();

                            var lineWidthScale = transform.localScale.x / whiteboardModel.InitialScale;
                            boardHelper.SetLineWidthScale(lineWidthScale);

                            statusBar.StatusBarView.SetLockTransformBtnEnable(false);
                            break;
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("[WhiteboardContentWindowController::OnUpdateContentWindowDataRequestComplete] this window has no PublishedContentWindowData, cannot publish");
            }

            whiteboardView.SetBlockerActive(WhiteboardCommand.Publish, false);

            // if it's container space, and this user is the one who created it, consider it the 'creator'
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[WhiteboardContentWindowController::OnUpdateContentWindowDataRequestComplete] It's container space");
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsSelfCurrentRoomOwner())
                {
                    Debug.Log("[WhiteboardContentWindowController::OnUpdateContentWindowDataRequestComplete] User is container space owner");
                    EventBus.TriggerEvent(new PDSMakeSelfPublishWindowIsRoomCreatorEvent(true));
                }
            }
        }

        /// <summary>
        /// Only the blocker is cleared. Published data created for a first publish stays in place,
        /// so a retry reuses it and does not call OnPublished again.
        /// </summary>
        private void OnUpdateContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[WhiteboardContentWindowController::OnUpdateContentWindowDataRequestFailed] Err : " + inErr);
            whiteboardView.SetBlockerActive(WhiteboardCommand.Publish, false);
        }

        /// <summary>
        /// Sends a delete request only for data that has a guid. IsPublished is cleared before the
        /// request, and IsUnPublishing stays true until either callback runs, which lets
        /// CoroutineDeleteBoard wait for the result.
        /// </summary>
        private void UnPublishContentWindowDataToServer()
        {
            if (myPublishedContentWindowData != null && !string.IsNullOrEmpty(myPublishedContentWindowData.guid))
            {
                Debug.Log("[WhiteboardContentWindowController::UnPublishContentWindowDataToServer] try to unpublish window guid : " + myPublishedContentWindowData.guid);

                IsPublished = false;
                this.IsUnPublishing = true;
                whiteboardView.SetBlockerActive(WhiteboardCommand.UnPublish, true);

                VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
                webHelper.DeleteContentWindowDataRequest(myPublishedContentWindowData, OnDeleteContentWindowDataRequestComplete, this.OnDeleteContentWindowDataRequestFailed, true);
            }
            else
            {
                Debug.LogError("[WhiteboardContentWindowController::UnPublishContentWindowDataToServer] this window has no PublishedContentWindowData, cannot unpublish");
            }
        }

        /// <summary>
        /// Handles a successful unpublish. Stop-sharing telemetry, the buttons, drag, the
        /// multiplayer delete message and the unpublish and count events all use the current
        /// published data. It is set to null only after the last use, so a later publish starts
        /// from a fresh record.
        /// </summary>
        private void OnDeleteContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[WhiteboardContentWindowController::OnDeleteContentWindowDataRequestComplete] inStr : " + inStr);

            this.IsUnPublishing = false;
            var guid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
            EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.Whiteboard,
                                                                       VRMeeting.Events.UI.FileType.Whiteboard,
                                                                       TelemetrySharingTarget.PublicPanel,
                                                                       guid));

            statusBar.StatusBarView.ShowLockTransformBtn(false);
            statusBar.StatusBarView.ShowUnlockTransformBtn(false);
            SetEnableDrag(true);
            // The delete message carries a millisecond time stamp from the base class, alongside
            // the guid.
            VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(myPublishedContentWindowData.guid, this.GetTimeStampInMiliSec());
            EventBus.TriggerEvent(new PDSUnPublishSelfWindowEvent(myPublishedContentWindowData.guid));

            EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(this.gameObject.GetInstanceID()));

            statusBar.StatusBarView.SwitchToPublishBtn();
            myPublishedContentWindowData = null;

            whiteboardView.SetBlockerActive(WhiteboardCommand.UnPublish, false);
        }

        /// <summary>
        /// Clears the in-flight flag so a waiting delete can go ahead. IsPublished stays false
        /// after a failure because it was cleared before the request.
        /// </summary>
        private void OnDeleteContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[WhiteboardContentWindowController::OnDeleteContentWindowDataRequestFailed] inErr : " + inErr);
            this.IsUnPublishing = false;
            whiteboardView.SetBlockerActive(WhiteboardCommand.UnPublish, false);
        }

        /// <summary>
        /// Runs only when published data exists. Without a guid the window is marked unpublished. A
        /// published window raises the UpdateScale blocker and re-sends its full data with
        /// scale-specific callbacks. A window that was never published sends nothing.
        /// </summary>
        private void SendScaleInfoToServerAndInformOthers(Vector3 inScale)
        {
            if (myPublishedContentWindowData != null)
            {
                if (string.IsNullOrEmpty(myPublishedContentWindowData.guid))
                {
                    IsPublished = false;
                    Debug.Log("[WhiteboardContentWindowController::SendScaleInfoToServerAndInformOthers] This content window has no GUID, means not published, no need to inform others it's re-scaled");
                }
                else if (IsPublished)
                {
                    whiteboardView.SetBlockerActive(WhiteboardCommand.UpdateScale, true);
                    UpdateContentWindowDataToServer(OnUpdateContentWindowScaleRequestComplete, this.OnUpdateContentWindowScaleRequestFailed);
                }
                else
                {
                    Debug.Log("[WhiteboardContentWindowController::SendScaleInfoToServerAndInformOthers] not a published window, no need to send info to server");
                }
            }
        }

        /// <summary>
        /// Keeps the server's copy when it parses, then sends the x, y and z scale to other users
        /// under the guid. The UpdateScale blocker is cleared in both cases.
        /// </summary>
        private void OnUpdateContentWindowScaleRequestComplete(string inStr)
        {
            Debug.Log("[WhiteboardContentWindowController::OnUpdateContentWindowScaleRequestComplete] try to send message to others");

            var resultData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
            if (resultData != null)
            {
                myPublishedContentWindowData = resultData;
            }

            if (myPublishedContentWindowData != null && !string.IsNullOrEmpty(myPublishedContentWindowData.guid))
            {
                VRMeetingMultiplayerManager.instance.SendScaleContentWindowMessage(myPublishedContentWindowData.guid, this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);
            }
            else
            {
                Debug.LogError("[WhiteboardContentWindowController::OnUpdateContentWindowScaleRequestComplete] this window has no PublishedContentWindowData, cannot publish");
            }
            whiteboardView.SetBlockerActive(WhiteboardCommand.UpdateScale, false);
        }

        private void OnUpdateContentWindowScaleRequestFailed(string inErr)
        {
            Debug.LogError("[WhiteboardContentWindowController::OnUpdateContentWindowScaleRequestFailed] Err : " + inErr);
            whiteboardView.SetBlockerActive(WhiteboardCommand.UpdateScale, false);
        }

        /// <summary>
        /// Re-sends the window data after a drag and reports through the caller's callbacks. A
        /// response that does not parse goes to the error callback with the raw text. On success
        /// the local published data is replaced before inCb runs. No blocker is raised here.
        /// </summary>
        public void UpdateDragMoveDataToServer(CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            UpdateContentWindowDataToServer((string inStr) =>
            {
                Debug.Log("[WhiteboardContentWindowController::UpdateDragMoveDataToServer] UpdateContentWindowDataToServer");

                var resultData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
                if (resultData == null)
                {
                    string err = "parse data error, raw str : " + inStr;
                    Debug.LogError("[WhiteboardContentWindowController::UpdateDragMoveDataToServer] UpdateContentWindowDataToServer Failed Err : " + err);
                    inErrCb(err);
                }
                else
                {
                    myPublishedContentWindowData = resultData;
                    inCb();
                }
            }, (string inError) =>
            {
                Debug.LogError("[WhiteboardContentWindowController::UpdateDragMoveDataToServer] UpdateContentWindowDataToServer Failed Err : " + inError);
                inErrCb(inError);
            });
        }

        /// <summary>
        /// An empty result is ignored without a log. Otherwise it is parsed as
        /// SingleWhiteboardData, and only the board id goes out in WhiteboardUploadSnapshotEvent.
        /// </summary>
        private void OnUploadingSnapshotResult(string inData)
        {
            if (string.IsNullOrEmpty(inData)) 
            { 
                return;
            }
            SingleWhiteboardData sData = JsonUtility.FromJson<SingleWhiteboardData>(inData);
            if (sData == null)
            {
                Debug.LogError("[WhiteboardContentWindowController::OnUploadingSnapshotResult] Parse WhiteboardFullData failed");
                return;
            }
            Debug.Log("[WhiteboardContentWindowController::OnUploadingSnapshotResult] snapshotUrl:" + sData.snapshotUrl + " s3Key:" + sData.s3Key);
            EventBus.TriggerEvent(new WhiteboardUploadSnapshotEvent(uid));
        }

        /// <summary>
        /// The guid is read before the base uncast, so the big-screen stop-sharing telemetry uses
        /// the value that was current when the uncast began.
        /// </summary>
        public override void UnCastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null,
                                            CallbackDefs.StringDelegate inErrCb = null, bool inImmediately = false, bool inNeedToMoveToHmd = true)
        {
            var guid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
            base.UnCastToScreen(inScreenIndex, inCb, inErrCb, inImmediately, inNeedToMoveToHmd);
            EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.Whiteboard,
                                                                       VRMeeting.Events.UI.FileType.Whiteboard,
                                                                       TelemetrySharingTarget.BigScreen,
                                                                       guid));
        }

        /// <summary>
        /// A published board that is not yet on any big screen ends its public-panel sharing
        /// telemetry before casting. The start of big-screen sharing is reported when the publish
        /// completes. The base result is returned unchanged.
        /// </summary>
        public override bool CastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            Debug.Log("[WhiteboardContentWindowController::CastToScreen]");
            if (IsPublished)
            {
                if (!IsCastingToAnyBigScreen())
                {
                    var guid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
                    EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.Whiteboard,
                                                                               VRMeeting.Events.UI.FileType.Whiteboard,
                                                                               TelemetrySharingTarget.PublicPanel,
                                                                               guid));
                }
            }
            return base.CastToScreen(inScreenIndex, inCb, inErrCb);
        }

        /// <summary>
        /// Runs after this user is saved as presenter of a screen. Other users are told, the local
        /// share event fires, and the window takes the slot's scale and the position and rotation
        /// of the slot's whiteboard pivot, or of the slot itself when there is none. The transform
        /// is then recorded and the publish path runs through the status bar, even when the slot is
        /// not found.
        /// </summary>
        public override void OnSaveMeAsPresenterToScreenIndexComplete(PresenterAndWebViewOwnerData inData)
        {
            Debug.Log(string.Format("[{0}::OnSaveMeAsPresenterToScreenIndexComplete] inData.screenIndex: {1}", TAG, inData.screenIndex));

            if (VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
            {
                VRMeetingMultiplayerManager.instance.SendCastPDSScreenWithScreenIndexMessage(inData.screenIndex, inData.isOccupiedByRoomCreator);
            }

            EventBus.TriggerEvent(new PDSContentWindowShareToBigScreenWithIndexEvent(this.gameObject.GetInstanceID(), inData.screenIndex));

            var bigScreenTransform = VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(inData.screenIndex);
            if (null != bigScreenTransform)
            {
                this.transform.localScale = bigScreenTransform.localScale;

                Debug.Log("[WhiteboardContentWindowController::OnSaveMeAsPresenterToScreenIndexComplete] Try to get special pivot for whiteboard");
                var bigScreenController = bigScreenTransform.GetComponent<PDSBigScreenController>();
                if (null != bigScreenController)
                {
                    var whiteboardPivot = bigScreenController.GetPivotForWhiteboard();
                    if (null != whiteboardPivot)
                    {
                        bigScreenTransform = whiteboardPivot;
                        Debug.Log("[WhiteboardContentWindowController::OnSaveMeAsPresenterToScreenIndexComplete] Got pivot for whiteboard");
                    }
                }

                this.transform.position = bigScreenTransform.position;
                this.transform.rotation = bigScreenTransform.rotation;
                statusBar.StatusBarView.ReEnableOwnerName();

                Debug.Log("[WhiteboardContentWindowController::OnSaveMeAsPresenterToScreenIndexComplete] Set UI transform to big screen");
            }
            else
            {
                Debug.LogError(string.Format("[{0}::OnSaveMeAsPresenterToScreenIndexComplete] unable to find big screen of index : {1}", TAG, inData.screenIndex));
            }

            RecordTransformAndUpdateToPublishedContentWindowData();

            statusBar.OnPublishBtnClick();
            statusBar.StatusBarView.OnPublishBtnClick();
            statusBar.SetEnableDrag(false);
            statusBar.ShowOpenTutorialCardBtn(false);
        }

        /// <summary>
        /// Closes sharing on every path. Each screen this window is casting to is uncast at once
        /// without moving back to the headset. Example: flags [false, true] uncast screen 1 only. A
        /// separate unpublish runs only when nothing was uncast and the window is published.
        /// </summary>
        private void UnPublishWindow()
        {
            bool isUnCastToScreen = false;
            if (isCastingToBigScreens != null)
            {
                for (int i = 0; i < isCastingToBigScreens.Length; i++)
                {
                    if (isCastingToBigScreens[i])
                    {
                        UnCastToScreen(i, null, null, true, false);
                        isUnCastToScreen = true;
                    }
                }
            }

            if (!isUnCastToScreen && IsPublished)
            {
                OnUnPublishBtnClick();
            }
        }

        /// <summary>
        /// Deletes the board in order: the pen is turned off, sharing is closed, then the close
        /// event is sent. The close waits one frame at a time while an unpublish request is
        /// pending. With nothing pending, the loop is skipped and the close event is sent in the
        /// same frame.
        /// </summary>
        private IEnumerator CoroutineDeleteBoard()
        {
            Debug.Log("[WhiteboardContentWindowController::CoroutineDeleteBoard]");
            if (isEditMode)
            {
                EventBus.TriggerEvent(new PDSWhiteboardTogglePenToolEvent(uid, toggleEditModeHand));
            }

            UnPublishWindow();

            while (IsUnPublishing)
            {
                yield return null;
            }
            EventBus.TriggerEvent(new PDSCloseWhiteboardWindowEvent(Hand.RIGHT, this.gameObject, null));
        }

        /// <summary>
        /// With no parent, the child window goes back under this window just above its centre at
        /// unit scale. With a parent, it moves there at the given offset and copies this window's
        /// local scale, so it keeps the board's size. In both cases its local rotation is reset to
        /// zero.
        /// </summary>
        public void SetAttachParent(Transform parent, Vector3 offset)
        {
            if (parent == null)
            {
                childWindowObj.transform.SetParent(transform);
                childWindowObj.transform.localPosition = new Vector3(0, 0.023f, 0);
                childWindowObj.transform.localScale = Vector3.one;
            }
            else
            {
                childWindowObj.transform.SetParent(parent);
                childWindowObj.transform.localPosition = offset;
                childWindowObj.transform.localScale = transform.localScale;
            }
            childWindowObj.transform.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Parents a tool menu to the child window, 0.01 back along its local z, with no local
        /// rotation and 0.0005 scale. It therefore follows wherever SetAttachParent has placed that
        /// window.
        /// </summary>
        public void SetToolMenuAttachPos(Transform toolObjTransform)
        {
            toolObjTransform.SetParent(childWindowObj.transform);
            toolObjTransform.localPosition = new Vector3(0, 0, -0.01f);
            toolObjTransform.localEulerAngles = Vector3.zero;
            toolObjTransform.localScale = Vector3.one * 0.0005f;
        }
        #endregion
    }
}
