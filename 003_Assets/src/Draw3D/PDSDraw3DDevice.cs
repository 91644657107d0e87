/*
 * Records the local user's 3D pen strokes, sends them through the multiplayer manager, and keeps
 * the drawn lines in step with other users and with the stored room state. A stroke grows in Draw
 * each frame, is flushed in part at an interval so others see it in progress, and is finished in
 * Stop, which sends the whole line and pushes a history entry; erasing pushes an Erase entry. Undo
 * and Redo only peek at a stack and send a request; the matching completion event, or an error
 * callback, then pops the entry, moves it to the other stack and clears the in-flight flag. A
 * state result rebuilds every line, while single-line, delete and clear events update them one at
 * a time. In container-type meetings the master client fetches the host list and deletes the lines
 * of users who are not on it.
 */
using UnityEngine;
using VRMeeting.Multiplayer;
using VRMeeting.Users;
using CommonComponent;
using System;
using VRMeeting;
using System.Collections.Generic;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.TimeUtils;
using VRMeeting.PlacedObjects;
using VRMeeting.Menu;

namespace Draw3D
{
    public class PDSDraw3DDevice : DrawingDevice
    {
        /// <summary>
        /// Prefix for every log message written by this class.
        /// </summary>
        private static readonly string TAG = "PDSDraw3DDevice";
        /// <summary>
        /// Set in Awake, so the last instance to wake is the one returned by Instance.
        /// </summary>
        private static PDSDraw3DDevice instance;
        /// <summary>
        /// Creates, looks up, serializes and deletes the Draw3DLine objects; every local and remote
        /// change to lines goes through it.
        /// </summary>
        [SerializeField] private PDSDrawLinesHelper linesHelper;
        /// <summary>
        /// The stroke being drawn right now; created lazily on the first Draw frame and set back to
        /// null at the end of Stop, so it is null between strokes.
        /// </summary>
        private Draw3DLine currentLine;
        /// <summary>
        /// True from Undo until the matching set or delete completion (or an error callback)
        /// arrives; while this or isRedoing is set, Draw returns early and erasing is refused.
        /// </summary>
        private bool isUndoing = false;
        /// <summary>
        /// Redo counterpart of isUndoing; Undo and Redo both refuse to start while either flag is
        /// set, so at most one history request is in flight.
        /// </summary>
        private bool isRedoing = false;
        /// <summary>
        /// Most recent local action on top: Stop pushes Draw entries and EraseLine pushes Erase
        /// entries; a confirmed redo pushes its entry back here.
        /// </summary>
        private Stack<LineHistoryData> lineHistory = new Stack<LineHistoryData>();
        /// <summary>
        /// Entries undone since the last new action; cleared whenever a new stroke starts or a line
        /// is erased, so redo never replays over newer work.
        /// </summary>
        private Stack<LineHistoryData> lineRedoStack = new Stack<LineHistoryData>();

        /// <summary>
        /// Pairs a line with the action that was done to it; undo applies the inverse action and
        /// redo applies the same one again.
        /// </summary>
        private class LineHistoryData
        {
            public Draw3DLine line;
            public DrawAction action;

            public LineHistoryData(Draw3DLine line, DrawAction action)
            {
                this.line = line;
                this.action = action;
            }
        }

        public enum DrawAction{
            Draw,
            Erase
        }
        public static PDSDraw3DDevice Instance { get { return instance; } }
        [SerializeField] private GameObject optionMenuPrefab;

        /// <summary>
        /// Built from optionMenuPrefab the first time the menu is opened and reused (reactivated)
        /// afterwards.
        /// </summary>
        private VRMeeting.Menu.PDSDrawingOptionMenuController drawingOptionMenuController;

        /// <summary>
        /// Account ids from the host-list response; in container spaces, lines drawn by these users
        /// are kept when others' lines are removed. Filled once and not deduplicated.
        /// </summary>
        List<string> containerOwnerList = new List<string>();

        /// <summary>
        /// One-shot flag set in Start only for the master client in a container space; the first
        /// full state load consumes it and starts the non-owner cleanup.
        /// </summary>
        bool isClearAllLinesButContainerOwner = false;
        /// <summary>
        /// True from the host-list request until its response; the cleanup coroutines wait on it so
        /// they never act on an empty owner list.
        /// </summary>
        bool isFetchingContainerOwner = false;
        bool isInContainerSpace = false;
        /// <summary>
        /// Registers the lifecycle callback that OnDestroy unregisters, limits pointing to the two
        /// synced menu UI layers, and starts the pen at initColor.
        /// </summary>
        void Awake()
        {
            instance = this;
            pointingUIMask = LayerMask.GetMask("SyncMenuSystemUi", "SyncMenuSystemUiExcludeFromScreenCapture");
            RegisterCallback(VRMeetingAppLifeCyclePriority.Draw3D);
            PenColor = initColor;
        }

        void OnDestroy()
        {
            UnregisterCallback(VRMeetingAppLifeCyclePriority.Draw3D);
        }

        /// <summary>
        /// The host-list listener is added before the request is triggered, so a response raised
        /// during TriggerEvent is still caught. Only a client that is master at Start marks the
        /// first state load for non-owner cleanup.
        /// </summary>
        void Start()
        {
            if (VRMeetingDataManager.instance.SessionData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(token))
                {
                    isInContainerSpace = true;
                    isFetchingContainerOwner = true;

                    Debug.Log(string.Format("[{0}::Start] isInContainerSpace: {1}", TAG, isInContainerSpace));

                    EventBus.StartListeningEvent<VRMeeting.Events.HostControl.VfbHostControlResponseHostListEvent>(OnHostControlResponseHostList);
                    EventBus.TriggerEvent(new VRMeeting.Events.HostControl.VfbHostControlRequestHostListEvent());
                }
            }

            if (VRMeetingMultiplayerManager.instance != null && VRMeetingMultiplayerManager.instance.IsMasterClient())
            {
                if (isInContainerSpace)
                {
                    isClearAllLinesButContainerOwner = true;
                    Debug.Log(string.Format("[{0}::Start] isClearAllLinesButContainerOwner: {1}", TAG, isClearAllLinesButContainerOwner));
                }
            }
        }

        /// <summary>
        /// Each subscription here has a matching unsubscription in OnDisable; a handler added to
        /// one list must be added to the other, or it keeps firing while the component is disabled.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.MySetCompletedEvent>(OnMySetCompleted);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.MyClearCompletedEvent>(OnMyClearCompleted);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.MyDeleteCompletedEvent>(OnMyDeleteCompleted);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.GetDraw3DStateResultEvent>(OnGetDraw3DState);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.Draw3DErrorEvent>(ErrorFromEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.GetDraw3DDataEvent>(OnOthersDraw3DDataComing);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.DeleteDraw3DDataEvent>(OnOthersDeleteLinesComing);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.ClearDraw3DDataEvent>(OnOthersClearAllUserLinesComing);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.AutoDestroyEvent>(OnAutoDestroy);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.DrawingLineDataEvent>(OnOthersDraw3DLineData);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<VRMeeting.Events.AvatarEvents.CreateAvatarEvent>(OnCreateAvatar);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.OtherDrawingPenEvent>(OnOtherDraw3DToolUpdate);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnableEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DOptionMenuEnableEvent>(OnDraw3DOptionMenuEnableEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DEraserEnableEvent>(OnDraw3DEraserEnableEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.ClearDrawingLineEvent>(OnClearDrawingLine);
            EventBus.StartListeningEvent<VRMeeting.Events.UI.PDSSelectDrawingColorEvent>(OnSelectDrawingColor);
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLock3dDrawingEvent>(OnHostControlBeRequestedToLock3dDrawingEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.PlacedObjects.RetrieveDrawlinePlacedInfosEvent>(OnRetrieveDrawlinePlacedInfos);
            EventBus.StartListeningEvent<VRMeeting.Events.PlacedObjects.RemovePlacedDrawlineEvent>(OnRemovePlacedDrawline);
            EventBus.StartListeningEvent<VRMeeting.Events.TelemetryEvents.TelemetryRetrieveDrawlineNumberEvent>(OnTelemetryRetrieveDrawlineNumber);
            EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.RequestReloadDraw3DEvent>(OnRequestReloadDraw3DEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.WebRequest.WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.WebRequest.WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);


            DebugGUIMenuManager.RegisterGUIMenuFunc("PSD3DDrawing", UpdateGUIMenu);
            DirtyDrawTools();
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.MySetCompletedEvent>(OnMySetCompleted);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.MyClearCompletedEvent>(OnMyClearCompleted);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.MyDeleteCompletedEvent>(OnMyDeleteCompleted);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.GetDraw3DStateResultEvent>(OnGetDraw3DState);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.Draw3DErrorEvent>(ErrorFromEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.GetDraw3DDataEvent>(OnOthersDraw3DDataComing);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.DeleteDraw3DDataEvent>(OnOthersDeleteLinesComing);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.ClearDraw3DDataEvent>(OnOthersClearAllUserLinesComing);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.AutoDestroyEvent>(OnAutoDestroy);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.DrawingLineDataEvent>(OnOthersDraw3DLineData);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<VRMeeting.Events.AvatarEvents.CreateAvatarEvent>(OnCreateAvatar);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.OtherDrawingPenEvent>(OnOtherDraw3DToolUpdate);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnableEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DOptionMenuEnableEvent>(OnDraw3DOptionMenuEnableEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.PDSDraw3DEraserEnableEvent>(OnDraw3DEraserEnableEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.ClearDrawingLineEvent>(OnClearDrawingLine);
            EventBus.StopListeningEvent<VRMeeting.Events.UI.PDSSelectDrawingColorEvent>(OnSelectDrawingColor);
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLock3dDrawingEvent>(OnHostControlBeRequestedToLock3dDrawingEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.PlacedObjects.RetrieveDrawlinePlacedInfosEvent>(OnRetrieveDrawlinePlacedInfos);
            EventBus.StopListeningEvent<VRMeeting.Events.PlacedObjects.RemovePlacedDrawlineEvent>(OnRemovePlacedDrawline);
            EventBus.StopListeningEvent<VRMeeting.Events.TelemetryEvents.TelemetryRetrieveDrawlineNumberEvent>(OnTelemetryRetrieveDrawlineNumber);
            EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.RequestReloadDraw3DEvent>(OnRequestReloadDraw3DEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.WebRequest.WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.WebRequest.WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);


            DebugGUIMenuManager.UnregisterGUIMenuFunc("PSD3DDrawing");
            DirtyDrawTools();
        }

        /// <summary>
        /// Broadcasts pen on/off, colour, eraser state and active hand; does nothing when there is
        /// no multiplayer manager.
        /// </summary>
        protected override void SendPenStateMessage(bool isOn, bool useEraser)
        {
            if (VRMeetingMultiplayerManager.instance != null)
            {
                VRMeetingMultiplayerManager.instance.SendDraw3DPenMessage(isOn, PenColor, useEraser, currentActivedHand);
            }
        }

        protected override bool IsAllowDrawing()
        {
            return isTriggerOn;
        }

        /// <summary>
        /// Erasing is also blocked during undo or redo because EraseLine pushes onto lineHistory
        /// and clears lineRedoStack, which would move or drop the entry that the pending completion
        /// expects to pop.
        /// </summary>
        protected override bool IsAllowErasing()
        {
            return isTriggerOn && !isUndoing && !isRedoing;
        }

        void OnAutoDestroy(VRMeeting.Events.Draw3D.AutoDestroyEvent evt)
        {

        }

        /// <summary>
        /// On resume, if a clear is still waiting for its completion, the state fetch is deferred
        /// by setting isGettingWhenClearing and OnMyClearCompleted runs it later; otherwise lines
        /// are reloaded and the current pen state is re-sent. On pause, other users' pen visuals
        /// are removed and the pen is announced as off.
        /// </summary>
        protected override void OnPause(bool pauseState)
        {
            if (!pauseState)
            {
                if (isClearing)
                {
                    isGettingWhenClearing = true;
                }
                else
                {
                    if (VRMeetingMultiplayerManager.instance != null)
                    {
                        VRMeetingMultiplayerManager.instance.GetDraw3DState();
                    }
                    SendPenStateMessage(IsDrawModeOn, IsEraserModeOn);
                }
            }
            else
            {
                deviceHelper.ClearOtherDraw3DTool();
                SendPenStateMessage(false, false);
            }
        }

        /// <summary>
        /// Locking ends an in-progress stroke through Stop, so the line is finished and sent rather
        /// than left open; unlocking reactivates every line.
        /// </summary>
        void OnHostControlBeRequestedToLock3dDrawingEvent(VRMeeting.Events.HostControl.HostControlBeRequestedToLock3dDrawingEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlBeRequestedToLock3dDrawingEvent] lock : " + inEvent.isLock);
            isHostControlLockDraw = inEvent.isLock;

            if (inEvent.isLock)
            {
                if (IsDrawing)
                {
                    // force stop drawing action
                    Stop();
                }
            }
            else
            {
                Debug.Log("[" + TAG + "::OnHostControlBeRequestedToLock3dDrawingEvent] Eanble all lines");
                linesHelper.ActivateAllLines();
            }
        }

        /// <summary>
        /// Sends the delete with the line's own failure callback, then records an Erase entry and
        /// empties the redo stack; the history entry is pushed even when the manager is missing and
        /// nothing was sent.
        /// </summary>
        protected override void EraseLine(Draw3DLine line)
        {
            if (VRMeetingMultiplayerManager.instance != null)
            {
                VRMeetingMultiplayerManager.instance.SendDraw3DDeleteMessage(line.lineId, line.OnDeletingFailed);
            }
            else
            {
                Debug.LogError("[" + TAG + "::EraseLine] VRMeetingMultiplayerManager null");
            }


            lineHistory.Push(new LineHistoryData(line, DrawAction.Erase));
            lineRedoStack.Clear();
        }

        /// <summary>
        /// Called per frame while drawing is allowed. Returns early during undo or redo so no new
        /// history entry is pushed while one is pending. The first frame of a stroke plays the
        /// sound and empties the redo stack.
        /// </summary>
        protected override void Draw()
        {
            if (isUndoing || isRedoing)
            {
                return;
            }

            if (!IsDrawing)
            {
                PlayDrawingSound();
                lineRedoStack.Clear();
            }
            IsDrawing = true;

            drawingFetchStunElapse += Time.deltaTime;

            // The line is created on the first accepted frame, and the first partial flush is
            // scheduled one interval later.
            if (currentLine == null)
            {
                currentLine = linesHelper.Create3DLine(PenColor);
                flushDrawingLineTime = Time.time + flushDrawingLineInterval;
            }
            Vector3? currentPoint = GetCurrentPoint();
            // Only points with z at most 999 are used. A point is added if it is the first one, if
            // it moved at least fecthPointDistanceStep, or if drawingFetchTime has passed; squared
            // lengths avoid a square root. Example: with a step of 0.01, a move of 0.008 gives
            // 0.000064 < 0.0001 and is skipped unless the timer has run out.
            if (currentPoint.HasValue && currentPoint.Value.z <= 999f)
            {
                if (!prePosition.HasValue ||//first point
                    (currentPoint.Value - prePosition.Value).sqrMagnitude >= (fecthPointDistanceStep * fecthPointDistanceStep) ||
                    drawingFetchStunElapse >= drawingFetchTime)
                {
                    currentLine.AddPoint(currentPoint.Value, true, simplifiedTolerence, smoothPointSegmentLength);
                    prePosition = currentPoint;
                    drawingFetchStunElapse = 0;

                    // The partial flush is checked only when a point is accepted. Its serialized
                    // data reaches others as DrawingLineDataEvent and is appended in
                    // OnOthersDraw3DLineData.
                    if (flushDrawingLineTime < Time.time)
                    {
                        if (VRMeetingMultiplayerManager.instance != null)
                        {
                            string json = linesHelper.SerializePartial(currentLine);
                            VRMeetingMultiplayerManager.instance.SendDraw3DMessage(json);
                        }
                        flushDrawingLineTime = Time.time + flushDrawingLineInterval;
                    }
                }
            }
        }

        /// <summary>
        /// Finishes the line (simplify, smooth, bounding box), stamps it with the current timestamp
        /// and sends the full serialization with ErrorWhenAddingLine as failure callback, then
        /// records a Draw entry and releases currentLine.
        /// </summary>
        protected override void Stop()
        {
            StopDrawingSound();
            IsDrawing = false;
            drawingFetchStunElapse = 0;

            if (currentLine != null)
            {
                currentLine.OnLineCreated(true, simplifiedTolerence, smoothPointSegmentLength);
                currentLine.AddBoundingBox();
                if (VRMeetingMultiplayerManager.instance != null)
                {
                    currentLine.utcTime = (ulong)TimeUtility.GetCurTimeStamp();
                    VRMeetingMultiplayerManager.instance.SendDraw3DMessage(linesHelper.Serialize(currentLine), ErrorWhenAddingLine, false, false, currentLine.lineId);
                }
            }
            prePosition = null;

            lineHistory.Push(new LineHistoryData(currentLine, DrawAction.Draw));
            currentLine = null;
        }

        /// <summary>
        /// Server confirmation of a set. Outside undo and redo it only copies the server time onto
        /// the local line. During undo (of an Erase) or redo (of a Draw), the top entry of the
        /// source stack is popped and compared by lineId; a mismatch is pushed back untouched, so
        /// an unrelated confirmation does not consume the pending entry.
        /// </summary>
        private void OnMySetCompleted(VRMeeting.Events.Draw3D.MySetCompletedEvent evt)
        {
            SerializedData data = linesHelper.DeserializeLine(evt.inData.data);
            if (data == null)
            {
                Debug.LogError("[" + TAG + "::OnMySetCompleted]: Deserialize json failed");
                return;
            }
            Draw3DLine line = data.SerializedLine();
            if (line == null)
            {
                Debug.LogError("[" + TAG + "::OnMySetCompleted]: SerializedLine failed");
                return;
            }

            if (line.Type != Draw3DLineTypes.Drawing)
            {
                return;
            }

            string lineId = line.lineId;
            if (isRedoing || isUndoing)
            {
                Stack<LineHistoryData> historyStack = isUndoing ? lineHistory : lineRedoStack;
                LineHistoryData currentData = historyStack.Pop();
                if (currentData.line.lineId != lineId)
                {
                    historyStack.Push(currentData);
                    return;
                }

                // On a match, a fresh line is built from the confirmed data and stamped with the
                // server time; it replaces the old object in the history. An undone Erase becomes
                // an Erase entry on the redo stack, and a redone Draw becomes a Draw entry on
                // lineHistory.
                Draw3DLine newLine = linesHelper.CopyLine(line, simplifiedTolerence, smoothPointSegmentLength);
                if (newLine == null)
                {
                    Debug.LogError("[" + TAG + "::OnMySetCompleted]: CopyLine failed");
                    return;
                }
                newLine.utcTime = evt.inData.utcTime;

                if (isUndoing)
                {
                    lineRedoStack.Push(new LineHistoryData(newLine, DrawAction.Erase));
                    isUndoing = false;
                }
                else if (isRedoing)
                {
                    lineHistory.Push(new LineHistoryData(newLine, DrawAction.Draw));
                    isRedoing = false;
                }
            }
            else
            {
                linesHelper.UpdateLineTime(lineId, evt.inData.utcTime);
            }
        }


        /// <summary>
        /// Peeks rather than pops, so the entry stays in place until a completion event moves it; a
        /// failure only resets the flags and the same undo can be tried again. A Draw entry is
        /// undone by deleting the line, an Erase entry by sending its serialized data again.
        /// </summary>
        private void Undo()
        {
            if (IsDrawing || isUndoing || isRedoing || lineHistory.Count <= 0)
            {
                return;
            }

            LineHistoryData data = lineHistory.Peek();
            if (data == null || data.line == null)
            {
                return;
            }

            isUndoing = true;
            Draw3DLine line = data.line;
            if (data.action == DrawAction.Draw)
            {
                line.IsDeleting = true;
                VRMeetingMultiplayerManager.instance.SendDraw3DDeleteMessage(line.lineId, ErrorWhenDelLine);
            }
            else if (data.action == DrawAction.Erase)
            {
                line.IsDeleting = false;
                VRMeetingMultiplayerManager.instance.SendDraw3DMessage(linesHelper.Serialize(line), ErrorWhenAddLine, false, false, line.lineId);
            }
        }

        /// <summary>
        /// Mirror of Undo on the redo stack: a Draw entry is sent again and an Erase entry is
        /// deleted again, with the move between stacks done by the completion handlers.
        /// </summary>
        private void Redo()
        {
            if (IsDrawing || isUndoing || isRedoing || lineRedoStack.Count <= 0)
            {
                return;
            }

            LineHistoryData data = lineRedoStack.Peek();
            if (data == null || data.line == null)
            {
                return;
            }

            isRedoing = true;
            Draw3DLine line = data.line;
            if (data.action == DrawAction.Draw)
            {
                line.IsDeleting = false;
                VRMeetingMultiplayerManager.instance.SendDraw3DMessage(linesHelper.Serialize(line), ErrorWhenAddLine, false, false, line.lineId);
            }
            else if (data.action == DrawAction.Erase)
            {
                line.IsDeleting = true;
                VRMeetingMultiplayerManager.instance.SendDraw3DDeleteMessage(line.lineId, ErrorWhenDelLine);
            }
        }

        /// <summary>
        /// Local-only clear. An in-progress stroke is passed to the helper and added back
        /// afterwards, so a remote or reload clear does not cut the user's current stroke. Both
        /// stacks are emptied because their entries point at lines that no longer exist.
        /// </summary>
        private void ClearAllLines()
        {
            Debug.Log("[" + TAG + "::ClearAllLines]");
            linesHelper.ClearAllLines(currentLine);

            lineHistory.Clear();
            lineRedoStack.Clear();

            if (currentLine != null)
            {
                linesHelper.AddLine(currentLine, false);
            }
        }

        /// <summary>
        /// isClearing stays set until OnMyClearCompleted; meanwhile state loads are deferred. The
        /// clear is sent as an empty payload with the clear flag set.
        /// </summary>
        [ContextMenu("Clear All User Lines")]
        public void ClearAllUserLines()
        {
            isClearing = true;
            ClearAllLines();

            if (VRMeetingMultiplayerManager.instance != null)
            {
                VRMeetingMultiplayerManager.instance.SendDraw3DMessage("", ErrorWhenClearAllLines, true, false, "");
            }
        }

        /// <summary>
        /// Ends the clear and runs a state fetch that was deferred while it was pending.
        /// </summary>
        private void OnMyClearCompleted(VRMeeting.Events.Draw3D.MyClearCompletedEvent evt)
        {
            isClearing = false;
            if (isGettingWhenClearing)
            {
                isGettingWhenClearing = false;
                VRMeetingMultiplayerManager.instance.GetDraw3DState();
            }
        }

        /// <summary>
        /// A clear from another user is applied locally only and is not sent again.
        /// </summary>
        private void OnOthersClearAllUserLinesComing(VRMeeting.Events.Draw3D.ClearDraw3DDataEvent evt)
        {
            ClearAllLines();
        }

        /// <summary>
        /// Server confirmation of a delete. During undo (of a Draw) or redo (of an Erase), a
        /// matching top entry moves to the opposite stack and both flags are cleared; a mismatch is
        /// pushed back. The line is removed locally in every case.
        /// </summary>
        private void OnMyDeleteCompleted(VRMeeting.Events.Draw3D.MyDeleteCompletedEvent evt)
        {
            if (isUndoing || isRedoing)
            {
                Stack<LineHistoryData> historyStack = isUndoing ? lineHistory : lineRedoStack;
                Stack<LineHistoryData> targetStack = isUndoing ? lineRedoStack : lineHistory;
                LineHistoryData currentData = historyStack.Pop();

                if (currentData.line.lineId == evt.lineId)
                {
                    isUndoing = false;
                    isRedoing = false;
                    targetStack.Push(currentData);
                }
                else
                {
                    historyStack.Push(currentData);
                }
            }

            linesHelper.DeleteLine(evt.lineId);
        }

        private void OnOthersDeleteLinesComing(VRMeeting.Events.Draw3D.DeleteDraw3DDataEvent evt)
        {
            linesHelper.DeleteLine(evt.lineId);
        }

        /// <summary>
        /// A full clear affects everyone's lines; otherwise only the local user's own lines are
        /// deleted.
        /// </summary>
        private void OnClearDrawingLine(VRMeeting.Events.Draw3D.ClearDrawingLineEvent theEvent)
        {
            Debug.Log(string.Format("[{0}::OnClearDrawingLine] isClearAll: {1}", TAG, theEvent.isClearAll));
            if (theEvent.isClearAll)
            {
                ClearAllUserLines();
            }
            else
            {
                string userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                StartCoroutine(CoroutineDeleteUserLines(userId));
            }
        }

        /// <summary>
        /// Sends one delete per frame. The list is taken once at the start, so lines added while
        /// the coroutine runs are not deleted.
        /// </summary>
        private System.Collections.IEnumerator CoroutineDeleteUserLines(string userId)
        {
            List<Draw3DLine> listList = linesHelper.GetLinesByUserId(userId);
            Debug.Log(string.Format("[{0}::CoroutineDeleteUserLines] userId: {1} listList: {2}", TAG, userId, listList.Count));
            foreach (var line in listList)
            {
                VRMeetingMultiplayerManager.instance.SendDraw3DDeleteMessage(line.lineId, line.OnDeletingFailed);
                yield return null;
            }
        }

        private void OnSelectDrawingColor(VRMeeting.Events.UI.PDSSelectDrawingColorEvent theEvent)
        {
            PenColor = theEvent.color;
        }

        /// <summary>
        /// In-progress data from another user: points are appended to a known line, or a new line
        /// is added. Undecodable data is dropped without a log.
        /// </summary>
        private void OnOthersDraw3DLineData(VRMeeting.Events.Draw3D.DrawingLineDataEvent theEvent)
        {
            SerializedData data = linesHelper.DeserializeLine(theEvent.lineData);
            if (data == null)
            {
                return;
            }
            Draw3DLine line = data.SerializedLine();
            if (line == null)
            {
                Debug.LogError("[" + TAG + "::OnOthersDraw3DLineData]: Serialized Line failed");
                return;
            }

            // drop other types
            if (line.Type != Draw3DLineTypes.Drawing)
            {
                return;
            }

            Draw3DLine oldLine = linesHelper.GetLine(line.lineId);
            if (oldLine != null)
            {
                line.AddTo(oldLine, simplifiedTolerence, smoothPointSegmentLength);
                return;
            }

            linesHelper.AddToLine(line, simplifiedTolerence, smoothPointSegmentLength);
        }

        /// <summary>
        /// Applies one stored line. While a clear is pending, the load is deferred. Data that
        /// cannot be decoded clears every local line. A known line id is merged into the existing
        /// line; otherwise a new line is created from the data.
        /// </summary>
        private void GetOthersLinesFromDatabase(VRMeeting.Events.RoomDataEvents.RequestRoomDataEvent inData)
        {
            if (isClearing)
            {
                isGettingWhenClearing = true;
                return;
            }

            SerializedData data = linesHelper.DeserializeLine(inData.data);
            if (data == null)
            {
                ClearAllLines();
                return;
            }
            Draw3DLine line = data.SerializedLine();
            if (line == null)
            {
                Debug.LogError("[" + TAG + "::GetOthersLinesFromDatabase]: Serialized Line failed");
                return;
            }

            // drop other types
            if (line.Type != Draw3DLineTypes.Drawing)
            {
                return;
            }

            Draw3DLine oldLine = linesHelper.GetLine(line.lineId);
            if (oldLine != null)
            {
                line.MergeTo(oldLine, simplifiedTolerence, smoothPointSegmentLength);
                return;
            }

            Draw3DLine newLine = linesHelper.CopyLine(line, simplifiedTolerence, smoothPointSegmentLength);

            Debug.Log("[" + TAG + "::GetOthersLinesFromDatabase] line.lineId: " + newLine.lineId);
        }

        private void OnOthersDraw3DDataComing(VRMeeting.Events.Draw3D.GetDraw3DDataEvent evt)
        {
            GetOthersLinesFromDatabase(evt.inData);
        }

        /// <summary>
        /// Full rebuild from the stored state: all local lines and history are cleared, then each
        /// line is merged or created. If the payload holds a line id twice, the second copy merges
        /// into the first.
        /// </summary>
        private void GetAllLinesFromDatabase(VRMeeting.Events.RoomDataEvents.RequestRoomDataEvent inData)
        {
            if (isClearing)
            {
                isGettingWhenClearing = true;
                return;
            }

            Debug.Log("[" + TAG + "::GetAllLinesFromDatabase]");
            ClearAllLines();

            DeserializedData data = linesHelper.Deserialize(inData.data);
            if (data != null)
            {
                int lineCount = data.serializedData.Count;
                for (int i = 0; i < lineCount; i++)
                {
                    Draw3DLine line = data.serializedData[i].SerializedLine();
                    // drop other types
                    if (line.Type != Draw3DLineTypes.Drawing)
                    {
                        continue;
                    }

                    Draw3DLine oldLine = linesHelper.GetLine(line.lineId);
                    if (oldLine != null)
                    {
                        Debug.Log("[" + TAG + "::GetAllLinesFromDatabase] oldLine.lineId: " + oldLine.lineId);
                        line.MergeTo(oldLine, simplifiedTolerence, smoothPointSegmentLength);
                        continue;
                    }
                    else
                    {
                        Draw3DLine newLine = linesHelper.CopyLine(line, simplifiedTolerence, smoothPointSegmentLength);
                        Debug.Log("[" + TAG + "::GetAllLinesFromDatabase] line.lineId: " + newLine.lineId);
                    }
                }
            }

            // The one-shot container cleanup runs only after the first full load, so it sees every
            // stored line. The placed-info list is then republished; its handler does not read the
            // event argument, so null is passed.
            if (isClearAllLinesButContainerOwner)
            {
                isClearAllLinesButContainerOwner = false;
                StartCoroutine(CoroutineDeleteExceptUserLines());
            }

            OnRetrieveDrawlinePlacedInfos(null);
        }

        /// <summary>
        /// Waits for the host list only in container spaces, then deletes one line per frame for
        /// every author not in containerOwnerList.
        /// </summary>
        private System.Collections.IEnumerator CoroutineDeleteExceptUserLines()
        {
            while (isInContainerSpace && isFetchingContainerOwner)
            {
                yield return null;
            }
            List<Draw3DLine> listList = linesHelper.GetLinesExceptUserId(containerOwnerList);
            Debug.Log(string.Format("[{0}::CoroutineDeleteExceptUserLines] containerOwnerList: {1} listList: {2}", TAG, containerOwnerList.Count, listList.Count));
            foreach (var line in listList)
            {
                VRMeetingMultiplayerManager.instance.SendDraw3DDeleteMessage(line.lineId, line.OnDeletingFailed);
                yield return null;
            }
        }

        private void OnGetDraw3DState(VRMeeting.Events.Draw3D.GetDraw3DStateResultEvent evt)
        {
            GetAllLinesFromDatabase(evt.inData);
        }

        /// <summary>
        /// Errors starting with "Set:" carry the serialized line after the four-character prefix,
        /// e.g. "Set:{...}" yields "{...}"; that line is deleted locally so a rejected line does
        /// not stay visible. Other errors are only logged.
        /// </summary>
        private void ErrorWhenAddingLine(string errorLog)
        {
            Debug.LogError("[" + TAG + "::ErrorWhenAddingLine]: " + errorLog);

            if (errorLog.StartsWith("Set:"))
            {
                string inSerialize = errorLog.Substring(4);
                SerializedData data = linesHelper.DeserializeLine(inSerialize);
                if (data == null)
                {
                    Debug.LogError("[" + TAG + "::ErrorWhenAddingLine]: Deserialize json failed");
                    return;
                }
                Draw3DLine line = data.SerializedLine();
                if (line == null)
                {
                    Debug.LogError("[" + TAG + "::ErrorWhenAddingLine]: Serialized Line failed");
                    return;
                }

                linesHelper.DeleteLine(line.lineId);
            }
        }

        /// <summary>
        /// Clears the flags so undo or redo can run again; the entry is still on its stack because
        /// Undo and Redo only peeked.
        /// </summary>
        private void ErrorWhenDelLine(string errorLog)
        {
            Debug.LogError("[" + TAG + "::ErrorWhenDelLine]: " + errorLog);
            isUndoing = false;
            isRedoing = false;
        }

        /// <summary>
        /// Same local cleanup as a failed normal add, then releases the undo/redo flags.
        /// </summary>
        private void ErrorWhenAddLine(string errorLog)
        {
            ErrorWhenAddingLine(errorLog);
            isUndoing = false;
            isRedoing = false;
        }

        private void ErrorWhenClearAllLines(string errorLog)
        {
            Debug.LogError("[" + TAG + "::ErrorWhenClearAllLines]: " + errorLog);
        }

        private void ErrorFromEvent(VRMeeting.Events.Draw3D.Draw3DErrorEvent evt)
        {
            Debug.LogError("[" + TAG + "::ErrorFromEvent]: " + evt.errorLog);
        }

        private void OnOtherDraw3DToolUpdate(VRMeeting.Events.Draw3D.OtherDrawingPenEvent evt)
        {
            deviceHelper.OnOtherDraw3DToolUpdate(evt.playerId, evt.activedHand, evt.penColor, evt.isPenOpened, evt.isEraserOpened);
        }

        private void OnPlayerReJoinedRoom(VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent eventArg)
        {
            deviceHelper.ClearOtherDraw3DTool();
        }

        /// <summary>
        /// Only the master client in a container space removes a leaving user's lines.
        /// </summary>
        private void OnOtherPlayerLeftRoom(VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent eventArg)
        {
            if (!isInContainerSpace || !VRMeetingMultiplayerManager.instance.IsMasterClient())
            {
                return;
            }

            string leftUserId = eventArg.user.Profile.Id;
            Debug.Log("[" + TAG + "::OnOtherPlayerLeftRoom] leftuserId: " + leftUserId);
            StartCoroutine(CoroutineDeleteLeftUserLines(leftUserId));
        }

        /// <summary>
        /// Waits for the host list, then deletes the leaver's lines one per frame unless their id
        /// matches an owner id exactly.
        /// </summary>
        private System.Collections.IEnumerator CoroutineDeleteLeftUserLines(string userId)
        {
            while (isFetchingContainerOwner)
            {
                yield return null;
            }

            bool found = false;
            foreach (var otherUserId in containerOwnerList)
            {
                if (string.Equals(userId, otherUserId))
                {
                    Debug.Log("[" + TAG + "::CoroutineDeleteLeftUserLines] leftuserId: " + userId + " was found in containerOwnerList");
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // delete
                List<Draw3DLine> listList = linesHelper.GetLinesByUserId(userId);
                Debug.Log(string.Format("[{0}::CoroutineDeleteLeftUserLines] userId: {1} listList: {2}", TAG, userId, listList.Count));
                foreach (var line in listList)
                {
                    VRMeetingMultiplayerManager.instance.SendDraw3DDeleteMessage(line.lineId, line.OnDeletingFailed);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// When the local avatar is created, the full drawing state is fetched. When another avatar
        /// is created and the local pen or eraser is active, the pen state is sent to that user
        /// alone so they see it.
        /// </summary>
        private void OnCreateAvatar(VRMeeting.Events.AvatarEvents.CreateAvatarEvent theEvent)
        {
            if (theEvent.isLocal)
            {
                if (VRMeetingMultiplayerManager.instance != null)
                {
                    VRMeetingMultiplayerManager.instance.GetDraw3DState();
                }
            }
            else
            {
                if (VRMeetingMultiplayerManager.instance != null && (IsDrawModeOn || IsEraserModeOn))
                {
                    VRMeetingMultiplayerManager.instance.SendDraw3DPenMessage(IsDrawModeOn, PenColor, IsEraserModeOn, currentActivedHand, theEvent.userId);
                }
            }
        }

        /// <summary>
        /// Enabling picks the hand, restores currentColor and, if draw mode was off, turns it on
        /// with the eraser off. Disabling turns off both draw and eraser mode only if draw mode was
        /// on.
        /// </summary>
        private void OnDraw3DDeviceEnableEvent(VRMeeting.Events.Draw3D.PDSDraw3DDeviceEnableEvent inEvent)
        {
            if (inEvent.isEnable)
            {
                currentActivedHand = inEvent.hand;
                myDrawTool.activeHand = inEvent.hand;
                PenColor = currentColor;
                if (!IsDrawModeOn)
                {
                    IsDrawModeOn = true;
                    myDrawTool.draw3DTriggerCommand.isEraserModeOn = false;
                }
            }
            else
            {
                if (IsDrawModeOn)
                {
                    IsDrawModeOn = false;
                    IsEraserModeOn = false;
                }
            }
        }

        /// <summary>
        /// When a spawn location is given, the menu uses that pose with the scale multiplied by
        /// 0.001, so a spawnScale of (1,1,1) becomes 0.001. Otherwise it is placed one unit ahead
        /// of the head along the level forward direction and turned to face further along it.
        /// </summary>
        private void OnDraw3DOptionMenuEnableEvent(VRMeeting.Events.Draw3D.PDSDraw3DOptionMenuEnableEvent inEvent)
        {
            if (inEvent.isEnable)
            {
                GameObject optionMenuGo;
                if (drawingOptionMenuController == null)
                {
                    optionMenuGo = Instantiate(optionMenuPrefab);
                    drawingOptionMenuController = optionMenuGo.GetComponent<PDSDrawingOptionMenuController>();
                    drawingOptionMenuController.InitialMenuStatus(currentColor);
                }
                else
                {
                    optionMenuGo = drawingOptionMenuController.gameObject;
                    optionMenuGo.SetActive(true);
                }
                drawingOptionMenuController.IsEraserOn = isEraserModeOn;
                if (inEvent.setSpawnLocation)
                {
                    optionMenuGo.transform.SetPositionAndRotation(inEvent.spawnPosition, inEvent.spawnRotation);
                    optionMenuGo.transform.localScale = inEvent.spawnScale * 0.001f;
                }
                else
                {
                    Vector3 playerForward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                    playerForward.y = 0;
                    playerForward.Normalize();
                    Vector3 spawnPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                    spawnPosition = spawnPosition + playerForward * 1;
                    optionMenuGo.transform.position = spawnPosition;
                    Vector3 lookAtPosition = spawnPosition + playerForward;
                    optionMenuGo.transform.LookAt(lookAtPosition);
                }
            }
            else
            {
                if (drawingOptionMenuController != null)
                {
                    drawingOptionMenuController.Close();
                }
            }
        }

        /// <summary>
        /// The eraser can be toggled only while draw mode is on.
        /// </summary>
        private void OnDraw3DEraserEnableEvent(VRMeeting.Events.Draw3D.PDSDraw3DEraserEnableEvent inEvent)
        {
            if (!IsDrawModeOn)
            {
                return;
            }
            IsEraserModeOn = inEvent.isEnable;
        }

        /// <summary>
        /// Debug GUI. Clear goes through ClearDrawingLineEvent so it takes the same path as other
        /// clears; Undo and Redo buttons appear only when their guards would let them run.
        /// </summary>
        private void UpdateGUIMenu()
        {
            if (GUILayout.Button("ClearAllLines"))
            {
                EventBus.TriggerEvent(new VRMeeting.Events.Draw3D.ClearDrawingLineEvent(true));
            }
            if (!IsDrawing && !isUndoing && !isRedoing && lineHistory.Count > 0 && GUILayout.Button("Undo"))
            {
                Undo();
            }
            if (!IsDrawing && !isUndoing && !isRedoing && lineRedoStack.Count > 0 && GUILayout.Button("Redo"))
            {
                Redo();
            }
        }

        /// <summary>
        /// In the user's own personal office, a web request error clears lines locally and a later
        /// success reloads them from the stored state.
        /// </summary>
        private void OnWebRequestEncounterErrorEvent(VRMeeting.Events.WebRequest.WebRequestEncounterErrorEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnWebRequestEncounterErrorEvent][Enter]");
            if (IsInSelfPersonalOffice())
            {
                ClearAllLines();
            }

            Debug.Log("[" + TAG + "::OnWebRequestEncounterErrorEvent][Leave]");
        }

        private void OnWebRequestCheckWebRequestSuccessEvent(VRMeeting.Events.WebRequest.WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnWebRequestCheckWebRequestSuccessEvent][Enter]");
            if (IsInSelfPersonalOffice() && null != VRMeetingMultiplayerManager.instance)
            {
                VRMeetingMultiplayerManager.instance.GetDraw3DState();
            }

            Debug.Log("[" + TAG + "::OnWebRequestCheckWebRequestSuccessEvent][Leave]");
        }

        /// <summary>
        /// True only when the current room is a personal office, uses the personal office custom
        /// scene, and was created by the signed-in account.
        /// </summary>
        bool IsInSelfPersonalOffice()
        {
            return null != VRMeetingDataManager.instance.SessionData &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                    ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene &&
                    SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
        }

        /// <summary>
        /// One-shot listener that removes itself, adds each non-empty account id from the host
        /// table, and then clears isFetchingContainerOwner to release the waiting cleanup
        /// coroutines.
        /// </summary>
        private void OnHostControlResponseHostList(VRMeeting.Events.HostControl.VfbHostControlResponseHostListEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnHostControlResponseHostList]");
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.VfbHostControlResponseHostListEvent>(OnHostControlResponseHostList);

            Dictionary<string, VfbOwnerInfoBasic> hostTable = inEvent.vfbHostTable;
            foreach (KeyValuePair<string, VfbOwnerInfoBasic> item in hostTable)
            {
                VfbOwnerInfoBasic vfbOwnerInfoBasic = item.Value;
                if (vfbOwnerInfoBasic != null)
                {
                    if (!string.IsNullOrEmpty(vfbOwnerInfoBasic.acc_id))
                    {
                        containerOwnerList.Add(vfbOwnerInfoBasic.acc_id);
                    }
                }
            }

            isFetchingContainerOwner = false;
        }

        /// <summary>
        /// Counts the lines whose author is the local user.
        /// </summary>
        public int GetSelfLinesCount()
        {
            var myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            List<Draw3DLine> listList = linesHelper.GetLinesByUserId(myUserId);
            Debug.Log(string.Format("[{0}::GetSelfLineCount] Count: {1}", TAG, listList.Count));
            return listList.Count;
        }

        /// <summary>
        /// Builds one entry per author. It uses the author's newest utcTime (0 if all are 0) in
        /// 12-hour local form with AM/PM, and an empty name when the author is neither the local
        /// user nor online.
        /// </summary>
        private void OnRetrieveDrawlinePlacedInfos(VRMeeting.Events.PlacedObjects.RetrieveDrawlinePlacedInfosEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnRetrieveDrawlinePlacedInfos]");
            List<PlacedObjectInfo> resultInfo = new List<PlacedObjectInfo>();
            string category = "Drawing pen";
            string myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            foreach (KeyValuePair<string, List<Draw3DLine>> item in linesHelper.GetGroupedLineTable())
            {
                string userId = item.Key;
                string userName;
                bool isMyObject = (myUserId == userId);
                if (isMyObject)
                {
                    userName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                }
                else
                {
                    VRMeeting.Users.User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
                    userName = (user == null) ? string.Empty : user.Profile.Name;
                }

                // foreach line in list, find latest time
                List<Draw3DLine> list = item.Value;
                long maxUnixTime = 0;
                foreach (var line in list)
                {
                    if ((long)line.utcTime > maxUnixTime)
                    {
                        maxUnixTime = (long)line.utcTime;
                    }
                }

                DateTime dateTime = TimeUtility.GetDateTimeFromTimeStamp(maxUnixTime, 0).ToLocalTime();
                string dateTimeStr = dateTime.ToString("yyyy/MM/dd hh:mm tt");

                DrawlinePlacedInfo spawnedPlacedObjectInfo = new DrawlinePlacedInfo(category, userId, userName, dateTimeStr, isMyObject);
                resultInfo.Add(spawnedPlacedObjectInfo);
            }

            EventBus.TriggerEvent(new VRMeeting.Events.PlacedObjects.ReturnDrawlinePlacedInfosEvent(resultInfo));
        }

        /// <summary>
        /// Deletes every line of the given user, one per frame.
        /// </summary>
        private void OnRemovePlacedDrawline(VRMeeting.Events.PlacedObjects.RemovePlacedDrawlineEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnRemovePlacedDrawline] userId: " + inEvent.userId);
            StartCoroutine(CoroutineDeleteUserLines(inEvent.userId));
        }

        /// <summary>
        /// Returns the number of authors in the grouped table, not the number of lines; 0 when the
        /// helper or its table is null.
        /// </summary>
        private void OnTelemetryRetrieveDrawlineNumber(VRMeeting.Events.TelemetryEvents.TelemetryRetrieveDrawlineNumberEvent theEvent)
        {
            Debug.Log("[" + TAG + "::OnTelemetryRetrieveDrawlineNumber]");
            int tableCount = 0;
            if (linesHelper != null)
            {
                Dictionary<string, List<Draw3DLine>> tableData = linesHelper.GetGroupedLineTable();
                if (tableData != null) {
                    tableCount = tableData.Count;
                }
            }
            EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryReturnDrawlineNumberEvent(tableCount));
        }

        /// <summary>
        /// Fetches the drawing state again; the result arrives through OnGetDraw3DState and
        /// rebuilds every line.
        /// </summary>
        private void OnRequestReloadDraw3DEvent(VRMeeting.Events.Draw3D.RequestReloadDraw3DEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnRequestReloadDraw3DEvent]");
            VRMeetingMultiplayerManager.instance.GetDraw3DState();
        }

    }

}
