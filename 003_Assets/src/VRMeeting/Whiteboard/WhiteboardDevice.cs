/*
 * Manages the local user's whiteboards and keeps their strokes in step with the web service and
 * with other players. The board list comes from the web service into whiteboardDataSet, and
 * whiteboardTable maps the ids of boards whose windows are open to their controllers. Strokes
 * drawn through Draw and Stop are broadcast through VRMeetingMultiplayerManager and queued in
 * requestList, which Update drains one batch per second. Lines that arrive for a board with no
 * open window are parked under noOwnerLineRoot until that window opens. Lines erased before the
 * server has given them an id wait in unassignedLineList, and their deletion is queued once
 * OnAddLineSucc or OnAssignLineIdEvent supplies the id. Awake subscribes to the event bus and
 * OnDestroy unsubscribes, while Start builds the parking root and fetches the first board list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CallbackDefs;
using CommonComponent;
using Draw3D;
using UnityEngine;
using VRMeeting;
using static VRMeeting.Commands.Command;
using VRMeeting.Data;
using VRMeeting.Dialog;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.Whiteboard;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PlacedObjects;
using VRMeeting.SyncMenu.Tool;
using VRMeeting.TimeUtils;

namespace VRMeeting.Whiteboard
{
    /// <summary>
    /// Overrides the DrawingDevice hooks for drawing, erasing, pausing and switching the tool
    /// model, so strokes land on whiteboard windows and are persisted per board.
    /// </summary>
    public class WhiteboardDevice : DrawingDevice
    {
        /// <summary>
        /// Sentinel used for a missing board id, for a missing slot index, for a line the server
        /// has not yet numbered, and as the board id reported when a delete fails.
        /// </summary>
        public const int InvalidId = -1;
        /// <summary>
        /// Caps the slot indices that FindEmptyItemIdx hands out to 1 through 3.
        /// </summary>
        public const int MaxWhiteboardNumber = 3;

        private static readonly string TAG = "WhiteboardDevice";
        /// <summary>
        /// These flags are static, so the debug menu toggles change the value for any code that
        /// reads them. IsFuncEnable gates the non-VR tool setup in Awake.
        /// </summary>
        public static bool IsHandSnapToWhiteboard = false;
        public static bool IsAutoDrawWithoutPressButton = true;
        public static bool IsFuncEnable = true;

        /// <summary>
        /// Holds the last board list parsed from the server and stays null until the first
        /// successful fetch. Its IsOpened flags are local and are recomputed by
        /// CheckWindowOpenState.
        /// </summary>
        private WhiteboardDataSet whiteboardDataSet;
        /// <summary>
        /// An entry is added when a board window opens and removed when it closes. Code here treats
        /// presence in this table as meaning the board is open.
        /// </summary>
        private Dictionary<long, PDSContentWindowWhiteboardController> whiteboardTable = new Dictionary<long, PDSContentWindowWhiteboardController>();
        /// <summary>
        /// Holds lines for boards with no open controller, keyed by board id, until
        /// CheckNoOwnerLine hands them to the controller.
        /// </summary>
        private Dictionary<long, List<WhiteboardLine>> noOwnerLineTable = new Dictionary<long, List<WhiteboardLine>>();
        /// <summary>
        /// Created inactive in Start, so lines parented to it stay hidden while they wait for their
        /// board.
        /// </summary>
        private GameObject noOwnerLineRoot;
        [SerializeField]
        private WhiteboardDrawLinesHelper linesHelper;

        /// <summary>
        /// The stroke in progress. Draw creates it on first use, and Stop finalizes it and sets it
        /// back to null.
        /// </summary>
        private WhiteboardLine currentLine;

        [SerializeField]
        private GameObject optionMenuPrefab;
        private PDSWhiteboardOptionMenuController drawingOptionMenuController;
        [SerializeField]
        private PDSWhiteboardPenButtonMenuController whiteboardPenToolButtonMenuController;

        /// <summary>
        /// Loaded from the saved setting in Awake and updated only from PDSSettingsChangedEvent.
        /// The debug menu writes the setting but never assigns this field directly.
        /// </summary>
        private bool isSensitiveMode = true;
        [SerializeField]
        private long touchWhiteboardId = InvalidId;
        [SerializeField]
        private bool isPenTouchWhiteboard = false;
        [SerializeField]
        private Draw3DPenVRMeetingControllerModel whiteboardNonVRPen;
        [SerializeField]
        private Draw3DEraserVRMeetingControllerModel whiteboardNonVREraser;

        /// <summary>
        /// Every listener added here has a matching removal in OnDestroy. Any new subscription
        /// needs both halves with the same handler.
        /// </summary>
        private void Awake()
        {
            DebugGUIMenuManager.RegisterGUIMenuFunc("Whiteboard", UpdateGUIMenu);

            EventBus.StartListeningEvent<GetWhiteboardListEvent>(OnGetWhiteboardListEvent);
            EventBus.StartListeningEvent<WhiteboardCreateEvent>(OnWhiteboardCreateEvent);
            EventBus.StartListeningEvent<WhiteboardDeleteEvent>(OnWhiteboardDeleteEvent);
            EventBus.StartListeningEvent<WhiteboardUploadSnapshotEvent>(OnWhiteboardUploadSnapshotEvent);
            EventBus.StartListeningEvent<WhiteboardWindowOpenEvent>(OnWhiteboardWindowOpenEvent);
            EventBus.StartListeningEvent<WhiteboardWindowCloseEvent>(OnWhiteboardWindowCloseEvent);
            EventBus.StartListeningEvent<WhiteboardTouchEvent>(OnWhiteboardTouchEvent);
            EventBus.StartListeningEvent<PDSWhiteboardOptionMenuEnableEvent>(OnWhiteboardOptionMenuEnableEvent);
            EventBus.StartListeningEvent<WhiteboardAddLineEvent>(OnAddLineEvent);
            EventBus.StartListeningEvent<WhiteboardSyncLineDataEvent>(OnOthersWhiteboardLineData);
            EventBus.StartListeningEvent<WhiteboardSyncDeleteLineEvent>(OnOthersWhiteboardDeleteLine);
            EventBus.StartListeningEvent<WhiteboardClearCanvasEvent>(OnClearCanvasEvent);
            EventBus.StartListeningEvent<WhiteboardSyncClearCanvasEvent>(OnSyncClearCanvasEvent);
            EventBus.StartListeningEvent<WhiteboardAssignLineIdEvent>(OnAssignLineIdEvent);
            EventBus.StartListeningEvent<WhiteboardDrawingEnableEvent>(OnWhiteboardDrawingEnableEvent);
            EventBus.StartListeningEvent<WhiteboardEraserEnableEvent>(OnWhiteboardEraserEnableEvent);
            EventBus.StartListeningEvent<OtherWhiteboardPenEvent>(OnOtherWhiteboardToolUpdate);
            EventBus.StartListeningEvent<SelectWhiteboardPenColorEvent>(OnSelectWhiteboardPenColorEvent);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnCreateAvatar);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<RetrieveWhiteboardPlacedInfosEvent>(OnRetrieveWhiteboardPlacedInfos);
            EventBus.StartListeningEvent<TelemetryRetrieveWhiteboardNumberEvent>(OnTelemetryRetrieveWhiteboardNumber);
            EventBus.StartListeningEvent<VRMeetingMultiplayerRequestReloadWhiteboardEvent>(OnVRMeetingMultiplayerRequestReloadWhiteboardEvent);

            // Takes the initial sensitivity from saved settings. Later changes arrive through
            // OnPDSSettingsChangedEvent.
            isSensitiveMode = PDSSettingsUtils.GetWhiteboardHighSensitivity();

            RegisterCallback(VRMeetingAppLifeCyclePriority.Whiteboard);
            DirtyDrawTools();

            // Limits UI pointing to the two sync-menu layers.
            pointingUIMask = LayerMask.GetMask("SyncMenuSystemUi", "SyncMenuSystemUiExcludeFromScreenCapture");

            // Starts the pen with initColor. Enabling drawing on a board later replaces it with
            // currentColor.
            PenColor = initColor;

            // In non-VR mode the pen and eraser models are moved onto the right controller and
            // handed to myDrawTool.
            if (IsFuncEnable && VRSystem.instance.IsNonVRMode)
            {
                SetupNonVRDrawTool();
            }
        }

        /// <summary>
        /// Mirrors Awake one for one, including the lifecycle callback with the same priority and
        /// the debug menu key.
        /// </summary>
        void OnDestroy()
        {
            DebugGUIMenuManager.UnregisterGUIMenuFunc("Whiteboard");

            EventBus.StopListeningEvent<GetWhiteboardListEvent>(OnGetWhiteboardListEvent);
            EventBus.StopListeningEvent<WhiteboardCreateEvent>(OnWhiteboardCreateEvent);
            EventBus.StopListeningEvent<WhiteboardDeleteEvent>(OnWhiteboardDeleteEvent);
            EventBus.StopListeningEvent<WhiteboardUploadSnapshotEvent>(OnWhiteboardUploadSnapshotEvent);
            EventBus.StopListeningEvent<WhiteboardWindowOpenEvent>(OnWhiteboardWindowOpenEvent);
            EventBus.StopListeningEvent<WhiteboardWindowCloseEvent>(OnWhiteboardWindowCloseEvent);
            EventBus.StopListeningEvent<WhiteboardTouchEvent>(OnWhiteboardTouchEvent);
            EventBus.StopListeningEvent<PDSWhiteboardOptionMenuEnableEvent>(OnWhiteboardOptionMenuEnableEvent);
            EventBus.StopListeningEvent<WhiteboardAddLineEvent>(OnAddLineEvent);
            EventBus.StopListeningEvent<WhiteboardSyncLineDataEvent>(OnOthersWhiteboardLineData);
            EventBus.StopListeningEvent<WhiteboardSyncDeleteLineEvent>(OnOthersWhiteboardDeleteLine);
            EventBus.StopListeningEvent<WhiteboardClearCanvasEvent>(OnClearCanvasEvent);
            EventBus.StopListeningEvent<WhiteboardSyncClearCanvasEvent>(OnSyncClearCanvasEvent);
            EventBus.StopListeningEvent<WhiteboardAssignLineIdEvent>(OnAssignLineIdEvent);
            EventBus.StopListeningEvent<WhiteboardDrawingEnableEvent>(OnWhiteboardDrawingEnableEvent);
            EventBus.StopListeningEvent<WhiteboardEraserEnableEvent>(OnWhiteboardEraserEnableEvent);
            EventBus.StopListeningEvent<OtherWhiteboardPenEvent>(OnOtherWhiteboardToolUpdate);
            EventBus.StopListeningEvent<SelectWhiteboardPenColorEvent>(OnSelectWhiteboardPenColorEvent);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnCreateAvatar);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<RetrieveWhiteboardPlacedInfosEvent>(OnRetrieveWhiteboardPlacedInfos);
            EventBus.StopListeningEvent<TelemetryRetrieveWhiteboardNumberEvent>(OnTelemetryRetrieveWhiteboardNumber);
            EventBus.StopListeningEvent<VRMeetingMultiplayerRequestReloadWhiteboardEvent>(OnVRMeetingMultiplayerRequestReloadWhiteboardEvent);
            UnregisterCallback(VRMeetingAppLifeCyclePriority.Whiteboard);
            DirtyDrawTools();
        }

        /// <summary>
        /// Runs after Awake, so event handlers that fire before Start would find noOwnerLineRoot
        /// still null. AddNoOwnerLine dereferences this root.
        /// </summary>
        void Start()
        {
            noOwnerLineRoot = new GameObject("NoOwnerLineRoot");
            noOwnerLineRoot.transform.SetParent(gameObject.transform);
            // Kept inactive so parked lines are not rendered.
            noOwnerLineRoot.SetActive(false);

            // Passing false stores the list without raising RetrieveWhiteboardListEvent.
            GetSelfWhiteboardDataList(false);
        }

        /// <summary>
        /// Debug IMGUI panel registered in Awake. Its buttons go through the same create, delete,
        /// publish, cast and drag paths that the event handlers and controllers use.
        /// </summary>
        private void UpdateGUIMenu()
        {
            if (GUILayout.Button("Retrieve whiteboard data"))
            {
                // Passing null is accepted because the handler never reads its event argument.
                OnRetrieveWhiteboardPlacedInfos(null);
            }

            if (IsHandSnapToWhiteboard)
            {
                if (GUILayout.Button("Disable Snap To Whiteboard"))
                {
                    IsHandSnapToWhiteboard = false;
                }
            }
            else if (GUILayout.Button("Enable Snap To Whiteboard"))
            {
                IsHandSnapToWhiteboard = true;
            }

            if (IsAutoDrawWithoutPressButton)
            {
                if (GUILayout.Button("Disable AutoDraw Without Pressing Button"))
                {
                    IsAutoDrawWithoutPressButton = false;
                }
            }
            else if (GUILayout.Button("Enable AutoDraw Without Pressing Button"))
            {
                IsAutoDrawWithoutPressButton = true;
            }

            if (isSensitiveMode)
            {
                // Both sensitivity buttons save the inverted current value. isSensitiveMode itself
                // changes only when the settings event comes back.
                if (GUILayout.Button("Disable Sensitive Mode"))
                {
                    PDSSettingsUtils.SaveWhiteboardHighSensitivity(!isSensitiveMode, true);
                }
            }
            else if (GUILayout.Button("Enable Sensitive Mode"))
            {
                PDSSettingsUtils.SaveWhiteboardHighSensitivity(!isSensitiveMode, true);
            }

            // Reads and writes the dont-show-again state stored under this key for the
            // clear-canvas dialog.
            string dontShowAgainKey = "ClearWhiteboardCanvasDialog";
            string reply;
            bool isChecked = VRMeetingDialogManager.instance.GetDontShowAgain(dontShowAgainKey, out reply);
            if (isChecked)
            {
                if (GUILayout.Button("Uncheck dont-show-again"))
                {
                    VRMeetingDialogManager.instance.SaveDontShowAgain(dontShowAgainKey, false, "DialogOptionOk", null);
                }
            }
            else
            {
                if (GUILayout.Button("Checked dont-show-again"))
                {
                    VRMeetingDialogManager.instance.SaveDontShowAgain(dontShowAgainKey, true, "DialogOptionOk", null);
                }
            }

            if (GUILayout.Button("Create Whiteboard"))
            {
                // When all slots are taken this returns InvalidId, and CreateWhiteboard then logs
                // a warning and stops.
                int itemIdx = FindEmptyItemIdx();
                CreateWhiteboard(null, itemIdx);
            }

            // The list section is skipped until a board list has been fetched.
            if (whiteboardDataSet == null || whiteboardDataSet.whiteboards == null)
                return;

            GUILayout.Label("========== Whiteboard List ==========");
            foreach (SingleWhiteboardData itemData in whiteboardDataSet.whiteboards)
            {
                long itemId = itemData.id;
                int itemIdx = itemData.CustomData.index;
                GUILayout.Label("Whiteboard uid:" + itemId + " idx:" + itemIdx);
                // IsOpened reflects whiteboardTable as of the last CheckWindowOpenState run.
                if (itemData.IsOpened)
                {
                    PDSContentWindowWhiteboardController whiteboardController = GetWhiteboardController(itemId);
                    if (whiteboardController != null)
                    {
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button("Delete"))
                        {
                            DeleteWhiteboard(itemId, false);
                        }
                        if (GUILayout.Button("Close"))
                        {
                            whiteboardController.OnCloseBoardBtnClick();
                        }
                        if (whiteboardController.IsPublished)
                        {
                            if (GUILayout.Button("UnPublish"))
                            {
                                whiteboardController.OnUnPublishBtnClick();
                            }
                        }
                        else
                        {
                            if (GUILayout.Button("Publish"))
                            {
                                whiteboardController.OnPublishBtnClick();
                            }
                        }
                        // Casting controls act on display index 0 only.
                        int displayerIndex = 0;
                        if (whiteboardController.IsCastingToBigScreen(displayerIndex))
                        {
                            if (GUILayout.Button("UnCastToBigScreen"))
                            {
                                whiteboardController.UnCastToScreen(displayerIndex, null, null, false, true);
                            }
                        }
                        else
                        {
                            if (GUILayout.Button("CastToBigScreen"))
                            {
                                whiteboardController.CastToScreen(displayerIndex, null, null);
                            }
                        }
                        if (GUILayout.Button("DragAndMove"))
                        {
                            StartCoroutine(CoroutineDragAndMoveWindow(whiteboardController));
                        }

                        GUILayout.EndHorizontal();
                    }
                }
                else
                {
                    if (GUILayout.Button("Open"))
                    {
                        // Opens a stored board by asking for a window for the right hand, using
                        // the slot index and id from the list.
                        WhiteboardDataPackage boardData = new WhiteboardDataPackage(itemIdx, itemId, 4f);
                        EventBus.TriggerEvent(new PDSCreateWhiteboardWindowEvent(Hand.RIGHT, null, boardData));
                    }
                    if (GUILayout.Button("Delete"))
                    {
                        DeleteWhiteboard(itemId, false);
                    }
                }
            }
        }

        /// <summary>
        /// Same action as the debug menu's create button: take the first free slot and create a
        /// board in it, with no panel object.
        /// </summary>
        public void DebugCreateWhiteboard()
        {
            int itemIdx = FindEmptyItemIdx();
            CreateWhiteboard(null, itemIdx);
        }

        /// <summary>
        /// Simulates a right-hand drag of a board window. It announces the start, moves the window
        /// 0.1 units along world x three times at 0.1 s intervals and sends each pose, then waits
        /// 0.5 s, stops dragging and saves the pose to the server. A window starting at x = 1.0
        /// ends at x = 1.3.
        /// </summary>
        private IEnumerator CoroutineDragAndMoveWindow(PDSContentWindowWhiteboardController whiteboardController)
        {
            Hand draggingHand = Hand.RIGHT;
            EventBus.TriggerEvent(new PDSStartDraggingStackUiEvent(whiteboardController, draggingHand));
            // Copies the current transform into MyPublishedContentWindowData before reading it, so
            // the messages carry the current pose.
            whiteboardController.RecordTransformAndUpdateToPublishedContentWindowData();

            long startTimeStamp = whiteboardController.StatusBar.GetTimeStampInMiliSec();
            // The start timestamp comes from the window's status bar, the same clock used for the
            // end message.
            VRMeetingMultiplayerManager.instance.SendStartDragContentWindowMessage(whiteboardController.MyPublishedContentWindowData.guid, startTimeStamp, draggingHand);

            for (int i = 0; i < 3; ++i)
            {
                yield return new WaitForSeconds(0.1f);
                Vector3 pos = whiteboardController.gameObject.transform.position;
                pos.x += 0.1f;
                whiteboardController.gameObject.transform.position = pos;

                // The pose is re-recorded after each move, so every dragging message reports the
                // shifted position.
                whiteboardController.RecordTransformAndUpdateToPublishedContentWindowData();
                VRMeetingMultiplayerManager.instance.SendDraggingContentWindowMessage(whiteboardController.MyPublishedContentWindowData.guid,
                    whiteboardController.MyPublishedContentWindowData.posX,
                    whiteboardController.MyPublishedContentWindowData.posY,
                    whiteboardController.MyPublishedContentWindowData.posZ,
                    whiteboardController.MyPublishedContentWindowData.rotEulerX,
                    whiteboardController.MyPublishedContentWindowData.rotEulerY,
                    whiteboardController.MyPublishedContentWindowData.rotEulerZ);
            }

            yield return new WaitForSeconds(0.5f);
            EventBus.TriggerEvent(new PDSStopDraggingStackUiEvent(whiteboardController, draggingHand));

            // The final dragging and end messages go out only after the server accepts the new
            // pose. On error the coroutine only logs.
            whiteboardController.UpdateDragMoveDataToServer(() =>
            {
                long endTimeStamp = whiteboardController.StatusBar.GetTimeStampInMiliSec();
                VRMeetingMultiplayerManager.instance.SendDraggingContentWindowMessage(whiteboardController.MyPublishedContentWindowData.guid,
                   whiteboardController.MyPublishedContentWindowData.posX,
                   whiteboardController.MyPublishedContentWindowData.posY,
                   whiteboardController.MyPublishedContentWindowData.posZ,
                   whiteboardController.MyPublishedContentWindowData.rotEulerX,
                   whiteboardController.MyPublishedContentWindowData.rotEulerY,
                   whiteboardController.MyPublishedContentWindowData.rotEulerZ);
                VRMeetingMultiplayerManager.instance.SendEndDragContentWindowMessage(whiteboardController.MyPublishedContentWindowData.guid,
                    endTimeStamp,
                    draggingHand,
                    whiteboardController.MyPublishedContentWindowData.posX,
                    whiteboardController.MyPublishedContentWindowData.posY,
                    whiteboardController.MyPublishedContentWindowData.posZ,
                    whiteboardController.MyPublishedContentWindowData.rotEulerX,
                    whiteboardController.MyPublishedContentWindowData.rotEulerY,
                    whiteboardController.MyPublishedContentWindowData.rotEulerZ);
            },
            (string inErr) =>
            {
                Debug.LogError("[PDSStatusBarBaseController][OnEndDragByRay] Error : " + inErr);
            }
            );
        }

        /// <summary>
        /// Returns null for a board with no open window. Callers use null as the signal that a
        /// board is not open here.
        /// </summary>
        private PDSContentWindowWhiteboardController GetWhiteboardController(long boardId)
        {
            if (!whiteboardTable.ContainsKey(boardId))
            {
                return null;
            }
            return whiteboardTable[boardId];
        }

        /// <summary>
        /// Creating takes two server calls. The first creates the board and opens its window, and
        /// the second stores the slot index as custom data, which then triggers a list refresh.
        /// </summary>
        private void CreateWhiteboard(GameObject panelObj, int boardIdx)
        {
            // InvalidId means FindEmptyItemIdx found no free slot out of MaxWhiteboardNumber.
            if (boardIdx == InvalidId)
            {
                Debug.LogWarning("[" + TAG + "][CreateWhiteboard] Create whiteboard failed! Over maximum limit for the number of whiteboard: " + MaxWhiteboardNumber);
                return;
            }

            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            // The success lambda runs later and captures boardIdx and panelObj from this call.
            webServiceHelper.CreateSelfWhiteboardRequest(
            (string inData) =>
            {
                Debug.Log("[" + TAG + "][CreateWhiteboard] OnCreateSelfWhiteboardSucc boardIdx: " + boardIdx);
                SingleWhiteboardData inNewData = JsonUtility.FromJson<SingleWhiteboardData>(inData);
                // A parse failure goes through the same failure path as a request failure, which
                // raises a result event with null data.
                if (inNewData == null)
                {
                    OnCreateSelfWhiteboardFailed("Parse New SingleWhiteboardData failed");
                    return;
                }
                long boardId = inNewData.id;
                WhiteboardDataPackage boardData = new WhiteboardDataPackage(boardIdx, boardId, 4f);

                // Listeners get the result before the window is requested. The failure path raises
                // the same event with null.
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Whiteboard.WhiteboardCreateResultEvent(inNewData));
                EventBus.TriggerEvent(new PDSCreateWhiteboardWindowEvent(Hand.RIGHT, panelObj, boardData));

                // The slot index is not part of the create call, so it is written in a second
                // request once the new id is known.
                WhiteboardCustomData customData = new WhiteboardCustomData();
                customData.index = boardIdx;
                UpdateSelfWhiteboardData(boardId, customData);
            }, OnCreateSelfWhiteboardFailed);
        }

        private void OnCreateSelfWhiteboardFailed(string inError)
        {
            Debug.LogError("[" + TAG + "][OnCreateSelfWhiteboardFailed] inError: " + inError);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Whiteboard.WhiteboardCreateResultEvent(null));
        }

        /// <summary>
        /// On success the response is parsed and its custom data checked for null, and then the
        /// board list is refetched so whiteboardDataSet picks up the new index.
        /// </summary>
        private void UpdateSelfWhiteboardData(long boardId, WhiteboardCustomData customData)
        {
            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.UpdateSelfWhiteboardRequest(boardId, customData, (string inUpdateData) =>
            {
                Debug.Log("[" + TAG + "][UpdateSelfWhiteboardData] OnUpdateSelfWhiteboardSucc boardId: " + boardId);
                SingleWhiteboardData inUpdateSingleData = JsonUtility.FromJson<SingleWhiteboardData>(inUpdateData);
                if (inUpdateSingleData == null)
                {
                    OnUpdateSelfWhiteboardFailed("Parse Update SingleWhiteboardData failed");
                    return;
                }
                // Reassigns the local parameter only. The parsed data is used just for the null
                // check before the refresh.
                customData = inUpdateSingleData.CustomData;
                if (customData == null)
                {
                    OnUpdateSelfWhiteboardFailed("Parse CustomData failed");
                    return;
                }
                GetSelfWhiteboardDataList(false);
            }, OnUpdateSelfWhiteboardFailed);
        }

        private void OnUpdateSelfWhiteboardFailed(string inError)
        {
            Debug.LogError("[" + TAG + "][OnUpdateSelfWhiteboardFailed] inError: " + inError);
        }

        /// <summary>
        /// A force delete and a normal delete go to different endpoints, but their success handling
        /// matches: both raise a result with the id and refetch the list.
        /// </summary>
        private void DeleteWhiteboard(long boardId, bool isForceDelete)
        {
            if (boardId == InvalidId)
            {
                OnRemoveWhiteboardFailed("Invalid delete Whiteboard id!");
                return;
            }
            Debug.Log("[" + TAG + "][DeleteWhiteboard] boardId: " + boardId);

            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            if (isForceDelete)
            {
                webServiceHelper.ForceRemoveWhiteboardDataByIdRequest(boardId, (string inData) =>
                {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Whiteboard.WhiteboardDeleteResultEvent(boardId, true));
                    GetSelfWhiteboardDataList(false);
                }, OnRemoveWhiteboardFailed);
            }
            else
            {
                webServiceHelper.RemoveWhiteboardDataByIdRequest(boardId, (string inData) =>
                {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Whiteboard.WhiteboardDeleteResultEvent(boardId, true));
                    GetSelfWhiteboardDataList(false);
                }, OnRemoveWhiteboardFailed);
            }
        }

        private void OnRemoveWhiteboardFailed(string inError)
        {
            Debug.LogError("[" + TAG + "][OnRemoveWhiteboardFailed] inError: " + inError);
            // The failure result carries InvalidId instead of the board id, so listeners cannot
            // tell which board failed.
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Whiteboard.WhiteboardDeleteResultEvent(InvalidId, false));
        }

        /// <summary>
        /// Returns the lowest slot from 1 to MaxWhiteboardNumber that no listed board uses,
        /// InvalidId when all are used, and 1 when no list has been fetched yet. If boards hold
        /// indices 1 and 3, the candidates [1,2,3] shrink to [2] and the result is 2. An index
        /// outside the range is ignored because List.Remove finds nothing to remove.
        /// </summary>
        private int FindEmptyItemIdx()
        {
            if (whiteboardDataSet == null)
            {
                return 1;
            }

            List<int> emptyIndexList = new List<int>();
            for (int i = 0; i < MaxWhiteboardNumber; i++)
            {
                emptyIndexList.Add(i + 1);
            }

            // A board with null custom data or index InvalidId claims no slot.
            foreach (SingleWhiteboardData itemData in whiteboardDataSet.whiteboards)
            {
                WhiteboardCustomData customData = itemData.CustomData;
                if (customData != null && customData.index != InvalidId)
                {
                    emptyIndexList.Remove(customData.index);
                }
            }
            if (emptyIndexList.Count <= 0)
            {
                return InvalidId;
            }
            return emptyIndexList[0];
        }

        /// <summary>
        /// Replaces the whole cached list with the server copy and recomputes its IsOpened flags.
        /// The list is rebroadcast only when isSendWhiteboardList is true.
        /// </summary>
        private void GetSelfWhiteboardDataList(bool isSendWhiteboardList)
        {
            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.GetSelfWhiteboardListRequest((string inData) =>
            {
                Debug.Log("[" + TAG + "][GetSelfWhiteboardDataList] OnGetSelfWhiteboardListSucc");
                WhiteboardDataSet inDatSET = JsonUtility.FromJson<WhiteboardDataSet>(inData);
                // On a parse failure the previous cached list is kept.
                if (inDatSET == null)
                {
                    OnGetSelfWhiteboardListFailed("Parse WhiteboardDataSet failed");
                    return;
                }
                whiteboardDataSet = inDatSET;
                CheckWindowOpenState(whiteboardDataSet);
                if (isSendWhiteboardList)
                {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Whiteboard.RetrieveWhiteboardListEvent(whiteboardDataSet));
                }
            }, OnGetSelfWhiteboardListFailed);
        }

        private void OnGetSelfWhiteboardListFailed(string inError)
        {
            Debug.LogError("[" + TAG + "][OnGetSelfWhiteboardListFailed] inError: " + inError);
        }

        /// <summary>
        /// IsOpened is local state that the server does not supply. Because of that it has to be
        /// recomputed after each fetch, window open and window close, all of which call this.
        /// </summary>
        private void CheckWindowOpenState(WhiteboardDataSet whiteboardDataSet)
        {
            if (whiteboardDataSet == null || whiteboardDataSet.whiteboards == null)
                return;
            foreach (SingleWhiteboardData itemData in whiteboardDataSet.whiteboards)
            {
                if (whiteboardTable.ContainsKey(itemData.id))
                {
                    itemData.IsOpened = true;
                }
                else
                {
                    itemData.IsOpened = false;
                }
            }
        }

        /// <summary>
        /// Replies with the cached list, which can be null before the first fetch finishes.
        /// </summary>
        private void OnGetWhiteboardListEvent(GetWhiteboardListEvent inEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Whiteboard.RetrieveWhiteboardListEvent(whiteboardDataSet));
        }

        private void OnWhiteboardCreateEvent(WhiteboardCreateEvent inEvent)
        {
            CreateWhiteboard(inEvent.panelObj, inEvent.boardIdx);
        }

        private void OnWhiteboardDeleteEvent(WhiteboardDeleteEvent inEvent)
        {
            DeleteWhiteboard(inEvent.boardId, inEvent.isForceDelete);
        }

        private void OnWhiteboardUploadSnapshotEvent(WhiteboardUploadSnapshotEvent inEvent)
        {
            GetSelfWhiteboardDataList(false);
        }

        /// <summary>
        /// Order matters here. The controller enters the table first, so that CheckNoOwnerLine can
        /// find it and so that WhiteboardAddLineEvent for the fetched lines reaches the board
        /// instead of being parked.
        /// </summary>
        private void OnWhiteboardWindowOpenEvent(WhiteboardWindowOpenEvent inEvent)
        {
            // If the id is already registered the first controller is kept. The new controller
            // still receives the draw tool.
            if (!whiteboardTable.ContainsKey(inEvent.boardId))
            {
                whiteboardTable.Add(inEvent.boardId, inEvent.whiteboardController);
            }
            inEvent.whiteboardController.SetDrawTool(myDrawTool);

            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            // Stored lines arrive asynchronously through OnGetWhiteboardDataSucc and are merged by
            // GetAllLinesFromDatabase.
            webServiceHelper.GetWhiteboardDataByIdRequest(inEvent.boardId, OnGetWhiteboardDataSucc, OnGetWhiteboardDataFailed);

            CheckWindowOpenState(whiteboardDataSet);
            CheckNoOwnerLine(inEvent.boardId);
        }

        /// <summary>
        /// Closing drops the board's lines from the helper before removing the table entry. A later
        /// OnAddLineSucc for this board is then ignored because the lookup returns null.
        /// </summary>
        private void OnWhiteboardWindowCloseEvent(WhiteboardWindowCloseEvent inEvent)
        {
            if (GetWhiteboardController(inEvent.boardId) == null)
            {
                Debug.LogError("[" + TAG + "][OnWhiteboardWindowCloseEvent] Whiteboard not found! ID: " + inEvent.boardId);
                return;
            }

            linesHelper.DeleteBoardLine(inEvent.boardId);
            whiteboardTable.Remove(inEvent.boardId);
            CheckWindowOpenState(whiteboardDataSet);
        }

        /// <summary>
        /// Handles added lines whose board has no open window by parking them. When the board is
        /// open, this handler does nothing further.
        /// </summary>
        private void OnAddLineEvent(WhiteboardAddLineEvent inEvent)
        {
            PDSContentWindowWhiteboardController whiteboardController = GetWhiteboardController(inEvent.boardId);
            if (whiteboardController == null)
            {
                Debug.LogWarning("[" + TAG + "][OnAddLineEvent] Whiteboard not found! ID: " + inEvent.boardId);
                AddNoOwnerLine(inEvent.boardId, inEvent.line);
                return;
            }
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (inEvent != null && inEvent.settingItemId == SettingsItemId.WhiteboardSensitivity)
            {
                // The new value is unboxed as bool, so this setting id must carry a bool value.
                isSensitiveMode = (bool)inEvent.newSettingValue;
            }
        }

        /// <summary>
        /// Creates the option menu once and later reactivates the same instance, syncs its eraser
        /// state, then places it. Non-VR mode attaches it to the touched board. VR mode uses the
        /// spawn pose, snapped onto the touched board if the spot overlaps UI. With no spawn pose,
        /// the menu goes 1 unit ahead of the head at head height.
        /// </summary>
        private void OnWhiteboardOptionMenuEnableEvent(PDSWhiteboardOptionMenuEnableEvent inEvent)
        {
            if (inEvent.isEnable)
            {
                GameObject drawingOptionMenu;
                if (drawingOptionMenuController == null)
                {
                    drawingOptionMenu = Instantiate(optionMenuPrefab);
                    drawingOptionMenuController = drawingOptionMenu.GetComponent<PDSWhiteboardOptionMenuController>();
                    // The color is applied only when the menu is first created. A reused menu
                    // keeps whatever state it already had.
                    drawingOptionMenuController.InitialMenuStatus(currentColor);
                }
                else
                {
                    drawingOptionMenu = drawingOptionMenuController.gameObject;
                    drawingOptionMenu.SetActive(true);
                }
                drawingOptionMenuController.IsEraserOn = isEraserModeOn;

                if (inEvent.setSpawnLocation)
                {
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        PDSContentWindowWhiteboardController whiteboardController = GetWhiteboardController(touchWhiteboardId);
                        if (whiteboardController != null)
                        {
                            whiteboardController.SetToolMenuAttachPos(drawingOptionMenu.transform);
                        }
                    }
                    else
                    {
                        Vector3 spawnPos = inEvent.spawnPosition;
                        Quaternion spawnRot = inEvent.spawnRotation;
                        // The overlap test matches any collider on the UI layer, but the snap uses
                        // the board in touchWhiteboardId and is skipped when that board is not
                        // open.
                        if (IsOverlapWithWhiteboard(spawnPos, spawnRot, 0.5f))
                        {
                            PDSContentWindowWhiteboardController whiteboardController = GetWhiteboardController(touchWhiteboardId);
                            if (whiteboardController != null)
                            {
                                Vector3 wbForward = whiteboardController.transform.forward;
                                // Projects the spawn point onto the board plane and pulls it back
                                // by 0.1 units, against the board's forward direction. The menu
                                // also takes the board's rotation.
                                spawnPos = whiteboardController.GetProjectionPoint(spawnPos) + (wbForward * -0.1f);
                                spawnRot = whiteboardController.transform.rotation;
                            }
                        }
                        drawingOptionMenu.transform.SetPositionAndRotation(spawnPos, spawnRot);
                        // The event's scale is multiplied by 0.001 before use.
                        drawingOptionMenu.transform.localScale = inEvent.spawnScale * 0.001f;
                    }
                }
                else
                {
                    // The forward direction is flattened to the horizontal plane. A head looking
                    // along (0, -0.5, 0.866) from (0, 1.6, 0) becomes (0, 0, 1), which puts the
                    // menu at (0, 1.6, 1) facing away from the head.
                    Vector3 forwardDir = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                    forwardDir.y = 0f;
                    forwardDir.Normalize();
                    Vector3 spawnPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                    spawnPos = spawnPos + (forwardDir * 1f);
                    drawingOptionMenu.transform.position = spawnPos;
                    Vector3 lookAtPoint = spawnPos + forwardDir;
                    drawingOptionMenu.transform.LookAt(lookAtPoint);
                }
            }
            else
            {
                if (drawingOptionMenuController != null)
                {
                    drawingOptionMenuController.Close(null);
                }
            }
        }

        /// <summary>
        /// Builds placed-object entries in two passes. The first covers the user's own boards that
        /// are open, published or not. The second covers open boards published by other users. Own
        /// published boards are skipped in the second pass so they are not listed twice.
        /// </summary>
        private void OnRetrieveWhiteboardPlacedInfos(RetrieveWhiteboardPlacedInfosEvent inEvent)
        {
            string objType = "Whiteboard";

            List<PlacedObjectInfo> boardInfoList = new List<PlacedObjectInfo>();
            string myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            string myUserName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            if (whiteboardDataSet != null && whiteboardDataSet.whiteboards != null)
            foreach (SingleWhiteboardData itemData in whiteboardDataSet.whiteboards)
            {
                if (itemData.IsOpened)
                {
                    long boardId = itemData.id;
                    PDSContentWindowWhiteboardController itemController = GetWhiteboardController(boardId);
                    if (itemController == null)
                    {
                        Debug.LogError("[" + TAG + "][OnRetrieveWhiteboardPlacedInfos] whiteboardController not found! boardId: " + boardId);
                        continue;
                    }
                    long publishedTime;
                    bool isPublished = itemController.MyPublishedContentWindowData != null;
                    if (isPublished)
                    {
                        // For a published board the time comes from the published package, or 0 if
                        // it does not parse. An unpublished board uses the time its window opened.
                        WhiteboardDataPackage dataPkg = JsonUtility.FromJson<WhiteboardDataPackage>(itemController.MyPublishedContentWindowData.genericData);
                        publishedTime = dataPkg == null ? 0 : dataPkg.publishedTime;
                    }
                    else
                    {
                        publishedTime = itemController.OpenedTime;
                    }
                    DateTime dt = TimeUtility.GetDateTimeFromTimeStamp(publishedTime, 0);
                    DateTime localTime = dt.ToLocalTime();
                    // Formats with a 12-hour clock and an AM/PM designator in the local time zone.
                    string timeStr = localTime.ToString("yyyy/MM/dd hh:mm tt");
                    WhiteboardPlacedInfo boardInfo = new WhiteboardPlacedInfo(objType, myUserId, myUserName, timeStr,
                        isPublished, true, boardId, itemController.gameObject, -1f, 0L);
                    boardInfoList.Add(boardInfo);
                }
            }

            // Boards opened from another user's publication appear in whiteboardTable but not in
            // the user's own list, which is why this second pass exists.
            foreach (KeyValuePair<long, PDSContentWindowWhiteboardController> whiteboardPair in whiteboardTable)
            {
                PDSContentWindowWhiteboardController whiteboardController = whiteboardPair.Value;
                PublishedContentWindowData windowData = whiteboardController.MyPublishedContentWindowData;
                if (windowData != null)
                {
                    string ownerId = windowData.ownerId;
                    if (ownerId == myUserId)
                    {
                        continue;
                    }
                    string ownerName = windowData.ownerName;
                    long boardId = whiteboardController.UID;
                    WhiteboardDataPackage dataPkg = JsonUtility.FromJson<WhiteboardDataPackage>(windowData.genericData);
                    DateTime dt = TimeUtility.GetDateTimeFromTimeStamp(dataPkg == null ? 0 : dataPkg.publishedTime, 0);
                    DateTime localTime = dt.ToLocalTime();
                    string timeStr = localTime.ToString("yyyy/MM/dd hh:mm tt");
                    bool isMyOwn = myUserId == ownerId;
                    WhiteboardPlacedInfo boardInfo = new WhiteboardPlacedInfo(objType, ownerId, ownerName, timeStr,
                        true, isMyOwn, boardId, whiteboardController.gameObject, -1f, 0L);
                    boardInfoList.Add(boardInfo);
                }
            }

            CommonComponent.EventBus.TriggerEvent(new ReturnWhiteboardPlacedInfosEvent(boardInfoList));
        }

        /// <summary>
        /// Counts boards the same way the placed-info pass lists them: the user's own boards that
        /// are open, plus open boards published by others.
        /// </summary>
        private void OnTelemetryRetrieveWhiteboardNumber(TelemetryRetrieveWhiteboardNumberEvent theEvent)
        {
            Debug.Log("[" + TAG + "::OnTelemetryRetrieveWhiteboardNumber]");  
            string myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

            int whiteboardCount = 0;
            foreach (SingleWhiteboardData itemData in whiteboardDataSet.whiteboards)
            {
                if (itemData.IsOpened)
                {
                    whiteboardCount += 1;
                }
            }

            foreach (KeyValuePair<long, PDSContentWindowWhiteboardController> whiteboardPair in whiteboardTable)
            {
                PDSContentWindowWhiteboardController whiteboardController = whiteboardPair.Value;
                PublishedContentWindowData windowData = whiteboardController.MyPublishedContentWindowData;
                if (windowData != null)
                {
                    string ownerId = windowData.ownerId;
                    if (ownerId == myUserId)
                    {
                        continue;
                    }
                    whiteboardCount += 1;

                }
            }
            CommonComponent.EventBus.TriggerEvent(new TelemetryReturnWhiteboardNumberEvent(whiteboardCount));
            
        }

        /// <summary>
        /// A reload request just refetches the list quietly, without rebroadcasting it.
        /// </summary>
        private void OnVRMeetingMultiplayerRequestReloadWhiteboardEvent(VRMeetingMultiplayerRequestReloadWhiteboardEvent inEvent)
        {
            Debug.Log("[" + TAG + "::OnVRMeetingMultiplayerRequestReloadWhiteboardEvent]");
            GetSelfWhiteboardDataList(false);
        }

        /// <summary>
        /// Parses one board with its stored lines and merges those lines into the scene.
        /// </summary>
        private void OnGetWhiteboardDataSucc(string inData)
        {
            WhiteboardFullData boardFullData = JsonUtility.FromJson<WhiteboardFullData>(inData);
            if (boardFullData == null)
            {
                OnGetWhiteboardDataFailed("Parse WhiteboardFullData failed");
                return;
            }
            Debug.Log("[" + TAG + "][OnGetWhiteboardDataSucc] id: " + boardFullData.id);
            GetAllLinesFromDatabase(boardFullData);
        }

        private void OnGetWhiteboardDataFailed(string inError)
        {
            Debug.LogError("[" + TAG + "][OnGetWhiteboardDataFailed] inError: " + inError);
        }

        /// <summary>
        /// Parks a line for a board with no open window. The board's list is created on first use,
        /// and the line is reparented under the hidden root.
        /// </summary>
        private void AddNoOwnerLine(long boardId, WhiteboardLine line)
        {
            Debug.Log("[" + TAG + "][AddNoOwnerLine] boardId: " + boardId + " lineId: " + line.lineId);
            List<WhiteboardLine> lineList;
            if (noOwnerLineTable.ContainsKey(boardId))
            {
                lineList = noOwnerLineTable[boardId];
            }
            else
            {
                lineList = new List<WhiteboardLine>();
                noOwnerLineTable.Add(boardId, lineList);
            }

            lineList.Add(line);
            line.SetAttachParent(noOwnerLineRoot.transform, true, false);
        }

        /// <summary>
        /// Both a parked list and an open controller are needed. The entry is removed after the
        /// handoff so the same lines are not added twice.
        /// </summary>
        private void CheckNoOwnerLine(long boardId)
        {
            if (!noOwnerLineTable.ContainsKey(boardId))
            {
                return;
            }

            PDSContentWindowWhiteboardController whiteboardController = GetWhiteboardController(boardId);
            if (whiteboardController == null)
            {
                return;
            }

            List<WhiteboardLine> lineList = noOwnerLineTable[boardId];
            Debug.Log("[" + TAG + "][CheckNoOwnerLine] boardId: " + boardId + " lineList: " + lineList.Count);
            whiteboardController.AddLines(lineList);
            noOwnerLineTable.Remove(boardId);
        }

        /// <summary>
        /// OverlapBox takes half extents, so a radius of 0.5 tests a box 1 by 1 units wide and 0.02
        /// deep, rotated by rot. The mask selects the layer named UI only.
        /// </summary>
        private bool IsOverlapWithWhiteboard(Vector3 pos, Quaternion rot, float radius)
        {
            int layerMask = 1 << LayerMask.NameToLayer("UI");
            Vector3 checkSize = new Vector3(radius, radius, 0.01f);
            var hitColliders = Physics.OverlapBox(pos, checkSize, rot, layerMask);
            return (hitColliders.Length > 0);
        }

        /// <summary>
        /// Passing false to SetParent keeps the models' local pose relative to the controller
        /// instead of their world pose.
        /// </summary>
        private void SetupNonVRDrawTool()
        {
            GameObject rightCtrllerObj = VRSystem.instance.RightControllerManager.ControllerObj;
            whiteboardNonVRPen.gameObject.transform.SetParent(rightCtrllerObj.transform, false);
            whiteboardNonVREraser.gameObject.transform.SetParent(rightCtrllerObj.transform, false);
            myDrawTool.SetTool(true, whiteboardNonVRPen, whiteboardNonVREraser);
            myDrawTool.activeHand = currentActivedHand;
        }

        /// <summary>
        /// VR mode defers to the base class. Non-VR mode keeps the pen and eraser mutually
        /// exclusive and acts only when the requested model's active state actually changes. For
        /// example, with the eraser shown, a call with isOn true and useEraserObj false hides the
        /// eraser, shows the pen and broadcasts pen on.
        /// </summary>
        protected override void SwitchModelInternal(bool isOn, bool useEraserObj, bool updateRegisterCommand)
        {
            if (!VRSystem.instance.IsNonVRMode)
            {
                base.SwitchModelInternal(isOn, useEraserObj, updateRegisterCommand);
                return;
            }
            // While the draw tool is not updating, no model switch happens.
            if (!myDrawTool.shouldUpdate)
            {
                return;
            }

            Hand inHand = currentActivedHand;
            bool isChanged = false;

            if (!useEraserObj && whiteboardNonVRPen.gameObject.activeSelf != isOn)
            {
                isChanged = true;
                // The drawing sound stops on any switch, so it does not keep playing from a tool
                // that was just hidden.
                StopDrawingSound();
                if (isOn && whiteboardNonVREraser.gameObject.activeSelf)
                {
                    whiteboardNonVREraser.gameObject.SetActive(false);
                }
                whiteboardNonVRPen.gameObject.SetActive(isOn);
            }
            else if (useEraserObj && whiteboardNonVREraser.gameObject.activeSelf != isOn)
            {
                isChanged = true;
                StopDrawingSound();
                if (isOn && whiteboardNonVRPen.gameObject.activeSelf)
                {
                    whiteboardNonVRPen.gameObject.SetActive(false);
                }
                whiteboardNonVREraser.gameObject.SetActive(isOn);
            }

            if (isChanged)
            {
                if (!isOn)
                {
                    // Turning a tool off releases the trigger as if the button had been let go,
                    // which ends a stroke in progress.
                    PressUpTriggerButton(inHand);
                }

                if (updateRegisterCommand)
                {
                    TriggerHand inTriggerHand = (inHand == Hand.RIGHT) ? TriggerHand.HAND_RIGHT : TriggerHand.HAND_LEFT;
                    // cmdRegistered keeps the trigger command from being registered twice, or
                    // unregistered when it was never registered.
                    if (isOn && !myDrawTool.cmdRegistered)
                    {
                        VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(
                            myDrawTool.draw3DTriggerCommand, inTriggerHand);
                        myDrawTool.draw3DTriggerCommand.CurrentTriggerHand = inTriggerHand;
                        myDrawTool.cmdRegistered = true;
                    }
                    else if (!isOn && myDrawTool.cmdRegistered)
                    {
                        VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(
                            myDrawTool.draw3DTriggerCommand, inTriggerHand);
                        myDrawTool.cmdRegistered = false;
                    }
                }

                // Only real changes are broadcast, so repeated calls with the same state send
                // nothing.
                SendPenStateMessage(isOn, useEraserObj);
            }
        }

        /// <summary>
        /// Sends the tool state together with the pen color and active hand. Nothing is sent when
        /// there is no multiplayer manager.
        /// </summary>
        protected override void SendPenStateMessage(bool isOn, bool useEraser)
        {
            if (VRMeetingMultiplayerManager.instance != null)
            {
                VRMeetingMultiplayerManager.instance.SendWhiteboardPenMessage(isOn, PenColor, useEraser, currentActivedHand);
            }
        }

        /// <summary>
        /// Drawing needs either the trigger or pen contact with a board, and the pen must be
        /// enabled. Erasing applies the same rule to the eraser.
        /// </summary>
        protected override bool IsAllowDrawing()
        {
            return ((isTriggerOn || isPenTouchWhiteboard) && myDrawTool.Pen.IsEnable);
        }

        protected override bool IsAllowErasing()
        {
            return ((isTriggerOn || isPenTouchWhiteboard) && myDrawTool.Eraser.IsEnable);
        }

        /// <summary>
        /// On resume the current tool state is rebroadcast unless a clear is in progress. On pause,
        /// other players' tool visuals are cleared locally and everyone is told the tool is off.
        /// </summary>
        protected override void OnPause(bool pauseState)
        {
            if (pauseState == false)
            {
                if (isClearing)
                {
                    return;
                }
                SendPenStateMessage(IsDrawModeOn, IsEraserModeOn);
            }
            else
            {
                deviceHelper.ClearOtherDraw3DTool();
                SendPenStateMessage(false, false);
            }
        }

        protected override void Update()
        {
            base.Update();
            // Runs after the base update so that requests queued by strokes finished this frame
            // are seen.
            UpdateRequestList();
        }

        /// <summary>
        /// Broadcasts the delete first, over the network when connected or through the local
        /// loopback otherwise. The server delete waits in unassignedLineList while the line has no
        /// server id; otherwise it joins the request queue.
        /// </summary>
        protected override void EraseLine(Draw3DLine line)
        {
            Debug.Log("[" + TAG + "][EraseLine] Line id: " + line.lineId);
            if (VRMeetingMultiplayerManager.instance != null)
            {
                WhiteboardLine boardLine = line as WhiteboardLine;
                if (boardLine == null)
                {
                    Debug.LogError("[" + TAG + "][EraseLine] Erased line is not WhiteboardLine!");

                    return;
                }
                if (VRMeetingMultiplayerManager.instance.IsConnected())
                {
                    VRMeetingMultiplayerManager.instance.SendWhiteboardDeleteLineMessage(boardLine.boardId, boardLine.lineId);
                }
                else
                {
                    VRMeetingMultiplayerManager.instance.LocalSendWhiteboardDeleteLineMessage(boardLine.boardId, boardLine.lineId);

                }
                // A line without a server id cannot be deleted on the server yet. Assigning the id
                // later moves it into a Delete request.
                if (boardLine.assignedId == InvalidId)
                {
                    Debug.LogError("[" + TAG + "][EraseLine] Add line to unassignedLineList id: " + boardLine.lineId);
                    unassignedLineList.Add(boardLine);
                }
                else
                {
                    AddWebRequest(RequestType.Delete, boardLine);
                }
            }
            else
            {
                Debug.LogError("[" + TAG + "][EraseLine] VRMeetingMultiplayerManager null");
            }
        }

        /// <summary>
        /// Only parses and logs the remaining line count, with no local state changing.
        /// </summary>
        private void OnDeleteLineSucc(string inData)
        {
            WhiteboardFullData boardFullData = JsonUtility.FromJson<WhiteboardFullData>(inData);
            if (boardFullData == null)
            {
                OnDeleteLineFailed("Parse WhiteboardFullData failed");
                return;
            }
            int lineCount = boardFullData.lineData == null ? 0 : boardFullData.lineData.Length;
            Debug.Log("[" + TAG + "][OnDeleteLineSucc] Whietboard id: " + boardFullData.id + " lineCount: " + lineCount);
        }

        private void OnDeleteLineFailed(string inError)
        {
            Debug.LogError("[" + TAG + "][OnDeleteLineFailed] Error: " + inError);
        }

        /// <summary>
        /// Called each frame while drawing. The first call of a stroke starts the sound, creates
        /// the line with the pen color and the touched board id, and announces it. A point is added
        /// when there is no previous point, when the pen moved at least fecthPointDistanceStep, or
        /// when drawingFetchTime has passed since the last point.
        /// </summary>
        protected override void Draw()
        {
            if (!IsDrawing)
                PlayDrawingSound();

            IsDrawing = true;
            drawingFetchStunElapse += Time.deltaTime;

            if (currentLine == null)
            {
                currentLine = linesHelper.CreateWhiteboardLine(PenColor);
                currentLine.SetBoardId(touchWhiteboardId);
                EventBus.TriggerEvent(new WhiteboardAddLineEvent(currentLine.boardId, currentLine, true));
                // Delays the first partial sync by one flush interval after the line is created.
                flushDrawingLineTime = Time.time + flushDrawingLineInterval;
            }

            Vector3? currentPoint = GetCurrentPoint();

            // A missing point, or one with z above 999, is skipped.
            if (currentPoint != null && currentPoint.Value.z <= 999f)
            {
                // Compares squared distances to avoid a square root. With a step of 0.01, a move
                // of 0.006 gives 0.000036, which is below 0.0001, so the move is skipped unless
                // the time limit has run out.
                if (prePosition == null ||
                    (currentPoint.Value - prePosition.Value).sqrMagnitude >= fecthPointDistanceStep * fecthPointDistanceStep ||
                    drawingFetchStunElapse >= drawingFetchTime
                )
                {
                    currentLine.AddPoint(currentPoint.Value, true, simplifiedTolerence, smoothPointSegmentLength);
                    prePosition = currentPoint;

                    drawingFetchStunElapse = 0f;
                    // Partial line data goes out at most once per flushDrawingLineInterval, and
                    // only when a point was just added.
                    if (flushDrawingLineTime < Time.time)
                    {
                        if (VRMeetingMultiplayerManager.instance != null)
                        {
                            string serializedLineData = linesHelper.SerializePartial(currentLine);
                            VRMeetingMultiplayerManager.instance.SendWhiteboarSyncLineDataMessage(serializedLineData);
                        }
                        flushDrawingLineTime = Time.time + flushDrawingLineInterval;
                    }
                }
            }
        }

        /// <summary>
        /// Finishes the stroke by finalizing its points, adding a bounding box, broadcasting the
        /// full line and queuing an Add request. Resetting prePosition makes the next stroke accept
        /// its first point right away.
        /// </summary>
        protected override void Stop()
        {
            StopDrawingSound();

            IsDrawing = false;
            drawingFetchStunElapse = 0f;
            if (currentLine != null)
            {
                currentLine.OnLineCreated(true, simplifiedTolerence, smoothPointSegmentLength);
                currentLine.AddBoundingBox();

                // Without a multiplayer manager the line is neither broadcast nor queued for the
                // server.
                if (VRMeetingMultiplayerManager.instance != null)
                {
                    VRMeetingMultiplayerManager.instance.SendWhiteboardAddLineMessage(linesHelper.Serialize(currentLine));
                    AddWebRequest(RequestType.Add, currentLine);
                }
            }
            prePosition = null;
            currentLine = null;
        }

        /// <summary>
        /// The response lists the board's stored lines. Each is matched by lineId to a local line,
        /// and lines without a server id get one. A line that was erased while still unnumbered now
        /// has its delete queued. The new ids are then broadcast so other players can number their
        /// copies.
        /// </summary>
        private void OnAddLineSucc(string inData)
        {
            WhiteboardFullData boardFullData = JsonUtility.FromJson<WhiteboardFullData>(inData);
            if (boardFullData == null)
            {
                OnAddLineFailed("Parse WhiteboardFullData failed");
                return;
            }
            // A closed board's lines were already removed from the helper, so the response is
            // ignored.
            if (GetWhiteboardController(boardFullData.id) == null)
            {
                Debug.Log("[" + TAG + "][OnAddLineSucc] Whietboard was closed! id: " + boardFullData.id);
                return;
            }
            if (boardFullData.lineData == null || boardFullData.lineData.Length == 0)
            {
                Debug.Log("[" + TAG + "][OnAddLineSucc] No line data in this Whietboard! id: " + boardFullData.id);
                return;
            }
            Debug.Log("[" + TAG + "][OnAddLineSucc] Whietboard id: " + boardFullData.id + " lineCount: " + boardFullData.lineData.Length);
            WhiteboardLineData[] lineDatas = boardFullData.lineData;
            List<WhiteboardLine> assignedLineList = new List<WhiteboardLine>();
            foreach (WhiteboardLineData itemData in lineDatas)
            {
                WhiteboardLine oriWBLine = JsonUtility.FromJson<WhiteboardLine>(itemData.data);
                WhiteboardLine existedWBLine = linesHelper.GetLine(oriWBLine.lineId);
                if (existedWBLine == null)
                {
                    Debug.LogError("[" + TAG + "][OnAddLineSucc] Could not find exist line: " + oriWBLine.lineId);
                }
                else if (existedWBLine.assignedId == InvalidId)
                {
                    existedWBLine.SetAssignedId(itemData.id);
                    assignedLineList.Add(existedWBLine);
                    if (unassignedLineList.Contains(existedWBLine))
                    {
                        AddWebRequest(RequestType.Delete, existedWBLine);
                        unassignedLineList.Remove(existedWBLine);
                        Debug.Log("[" + TAG + "][OnAddLineSucc] Remove line from unassignedLineList id: " + existedWBLine.lineId);
                    }
                }
                else if (existedWBLine.assignedId != itemData.id)
                {
                    // A line that already has a different server id keeps it, and the conflict is
                    // logged.
                    Debug.LogError("[" + TAG + "][OnAddLineSucc] Assigned lien id mismatch! oldLine: " + existedWBLine.assignedId + " newLine: " + itemData.id);
                }
            }

            // Parallel arrays: lineIds[i] received assignedIds[i].
            if (VRMeetingMultiplayerManager.instance != null && assignedLineList.Count > 0)
            {
                int totalLineCount = assignedLineList.Count;
                string[] lineIds = new string[totalLineCount];
                long[] assignedIds = new long[totalLineCount];
                for (int i = 0; i < totalLineCount; ++i)
                {
                    lineIds[i] = assignedLineList[i].lineId;
                    assignedIds[i] = assignedLineList[i].assignedId;
                }
                VRMeetingMultiplayerManager.instance.SendWhiteboardAssignLineIdMessage(assignedIds, lineIds);
            }
        }

        private void OnAddLineFailed(string inError)
        {
            Debug.LogError("[" + TAG + "][OnAddLineFailed] " + inError);
        }

        private void OnSelectWhiteboardPenColorEvent(SelectWhiteboardPenColorEvent theEvent)
        {
            PenColor = theEvent.color;
        }

        /// <summary>
        /// Applies another player's stroke data. Sync data is appended to an existing line, and any
        /// other data is merged. An unknown line is created and announced, which either reaches the
        /// board or gets parked.
        /// </summary>
        private void OnOthersWhiteboardLineData(WhiteboardSyncLineDataEvent theEvent)
        {
            SerializedData serializedData = linesHelper.DeserializeLine(theEvent.lineData);
            if (serializedData == null) return;

            Draw3DLine line = serializedData.SerializedLine();

            // Lines of other types are ignored.
            if (line == null || line.Type != LineType.WhiteboardLine)
            {
                return;
            }

            WhiteboardLine wbLine = linesHelper.GetLine(line.lineId);
            if (wbLine != null)
            {
                if (theEvent.isSyncData)
                {
                    line.AddTo(wbLine, simplifiedTolerence, smoothPointSegmentLength);
                }
                else
                {
                    line.MergeTo(wbLine, simplifiedTolerence, smoothPointSegmentLength);
                }
            }
            else
            {         
                WhiteboardLine addedWhiteboardLine;
                if (theEvent.isSyncData)
                {
                    addedWhiteboardLine = linesHelper.AddToLine(line, simplifiedTolerence, smoothPointSegmentLength);
                }
                else
                {
                    addedWhiteboardLine = linesHelper.CopyLine(line, simplifiedTolerence, smoothPointSegmentLength);
                }

                if (addedWhiteboardLine == null)
                {
                    return;
                }

                EventBus.TriggerEvent(new WhiteboardAddLineEvent(addedWhiteboardLine.boardId, addedWhiteboardLine, false));
            }
        }

        /// <summary>
        /// Tells the board to remove the line, then drops it from the helper.
        /// </summary>
        private void OnOthersWhiteboardDeleteLine(WhiteboardSyncDeleteLineEvent evt)
        {
            Debug.Log("[" + TAG + "][OnOthersWhiteboardDeleteLine] boardId: " + evt.boardId + " lineId: " + evt.lineId);
            EventBus.TriggerEvent(new WhiteboardRemoveLineEvent(evt.boardId, evt.lineId));
            linesHelper.DeleteLine(evt.lineId);
        }

        /// <summary>
        /// Merges lines from the server into the scene. Known lines are merged and new ones are
        /// copied, given their server id and announced. Nothing happens while a clear is running,
        /// so stored lines are not redrawn mid-clear.
        /// </summary>
        private void GetAllLinesFromDatabase(WhiteboardFullData whiteboardFullData)
        {
            if (isClearing) return;
            WhiteboardLineData[] whiteboardLineDataArray = whiteboardFullData.lineData;
            foreach (var item in whiteboardLineDataArray)
            {
                WhiteboardLine originalLine = JsonUtility.FromJson<WhiteboardLine>(item.data);
                if (originalLine == null)
                {
                    Debug.LogError("[" + TAG + "][GetAllLinesFromDatabase] ParseFromJson failed! boardId: " + item.ownedByWhiteBoardId + " lineId: " + item.id);
                    continue;
                }

                // The type is set explicitly after parsing so the helper treats the line as a
                // whiteboard line.
                originalLine.Type = LineType.WhiteboardLine;

                Draw3DLine existLine = linesHelper.GetLine(originalLine.lineId);
                if (existLine != null)
                {
                    // The merge path does not copy the server id onto the existing line.
                    originalLine.MergeTo(existLine, simplifiedTolerence, smoothPointSegmentLength);
                }
                else
                {
                    WhiteboardLine newLine = linesHelper.CopyLine(originalLine, simplifiedTolerence, smoothPointSegmentLength);
                    if (newLine == null)
                    {
                        Debug.LogError("[" + TAG + "][GetAllLinesFromDatabase] CopyLine failed! lineId: " + originalLine.lineId);
                        continue;
                    }
                    newLine.SetAssignedId(item.id);
                    EventBus.TriggerEvent(new WhiteboardAddLineEvent(newLine.boardId, newLine, false));
                }
            }
        }

        /// <summary>
        /// Broadcasts the start of a clear, then queues a Clear request holding the board's current
        /// lines. The lines stay on screen until the final success message arrives.
        /// </summary>
        private void OnClearCanvasEvent(WhiteboardClearCanvasEvent evt)
        {
            Debug.Log("[" + TAG + "][OnClearCanvasEvent] boardId: " + evt.boardId);
            SendClearBoardRequest(evt.boardId, true, true);
            AddClearBoardWebRequest(evt.boardId);
        }

        private void OnSyncClearCanvasEvent(WhiteboardSyncClearCanvasEvent evt)
        {
            Debug.Log("[WhiteboardDevice][OnSyncClearCanvasEvent] isSucc: " + evt.isSucc + ", isStart:" + evt.isStart);
            // Lines are removed locally only on the final success message. Start and failure
            // messages leave them in place.
            if (!evt.isStart && evt.isSucc)
            {
                linesHelper.DeleteBoardLine(evt.boardId);
            }
        }

        /// <summary>
        /// Applies server ids that another player received. Ids are paired with lines by index, and
        /// any line that was erased before its id arrived gets its delete queued.
        /// </summary>
        private void OnAssignLineIdEvent(WhiteboardAssignLineIdEvent evt)
        {
            for (int i = 0; i < evt.assignedIds.Length; ++i )
            {
                WhiteboardLine wbLine = linesHelper.GetLine(evt.lineIds[i]);
                if (wbLine == null)
                {
                    Debug.LogWarning("[" + TAG + "][OnAssignLineIdEvent] line not found! id: " + evt.lineIds[i]);
                    continue;
                }
                Debug.Log("[" + TAG + "][OnAssignLineIdEvent] Assigned line id: " + evt.assignedIds[i]);
                wbLine.SetAssignedId(evt.assignedIds[i]);
                if (unassignedLineList.Contains(wbLine))
                {
                    AddWebRequest(RequestType.Delete, wbLine);
                    unassignedLineList.Remove(wbLine);
                    Debug.Log("[" + TAG + "][OnAssignLineIdEvent] Remove line from unassignedLineList id: " + wbLine.lineId);
                }
            }
        }

        /// <summary>
        /// Forwards another player's tool state so the helper can show or hide that player's pen or
        /// eraser.
        /// </summary>
        private void OnOtherWhiteboardToolUpdate(OtherWhiteboardPenEvent evt)
        {
            deviceHelper.OnOtherDraw3DToolUpdate(evt.playerId, evt.activedHand, evt.penColor, evt.isPenOpened, evt.isEraserOpened);
        }

        private void OnPlayerReJoinedRoom(PlayerReJoinedRoomEvent theEvent)
        {
            deviceHelper.ClearOtherDraw3DTool();
        }

        /// <summary>
        /// When a remote avatar appears, the active tool state is resent so the newcomer can show
        /// it. Nothing is sent while both pen and eraser are off.
        /// </summary>
        private void OnCreateAvatar(CreateAvatarEvent theEvent)
        {
            if (!theEvent.isLocal)
            {
                if (VRMeetingMultiplayerManager.instance != null)
                {
                    if (IsDrawModeOn || IsEraserModeOn)
                    {
                        VRMeetingMultiplayerManager.instance.SendWhiteboardPenMessage(IsDrawModeOn, PenColor,
                            IsEraserModeOn, currentActivedHand);
                    }
                }
            }
        }

        /// <summary>
        /// Events for boards that are not open are ignored. Enabling sets the hand, the target
        /// board and the pen color. Disabling happens only if draw mode was on, and it also turns
        /// off the eraser, clears pen contact and the target board.
        /// </summary>
        private void OnWhiteboardDrawingEnableEvent(WhiteboardDrawingEnableEvent inEvent)
        {
            if (GetWhiteboardController(inEvent.boardId) == null)
            {
                return;
            }

            if (inEvent.isEnable)
            {
                currentActivedHand = inEvent.hand;
                myDrawTool.activeHand = inEvent.hand;
                touchWhiteboardId = inEvent.boardId;
                PenColor = currentColor;
                if (!IsDrawModeOn)
                {
                    IsDrawModeOn = true;
                }
            }
            else
            {
                if (IsDrawModeOn)
                {
                    IsDrawModeOn = false;
                    IsEraserModeOn = false;
                    if (isPenTouchWhiteboard)
                    {
                        isPenTouchWhiteboard = false;
                    }
                    touchWhiteboardId = InvalidId;
                }
            }
            
        }

        /// <summary>
        /// The eraser can be toggled only while draw mode is on.
        /// </summary>
        private void OnWhiteboardEraserEnableEvent(WhiteboardEraserEnableEvent inEvent)
        {
            if (!IsDrawModeOn)
            {
                return;
            }
            IsEraserModeOn = inEvent.isEnable;
        }

        /// <summary>
        /// When contact ends while the trigger is held, the trigger flag is cleared and the stroke
        /// is finished through Stop.
        /// </summary>
        private void OnWhiteboardTouchEvent(WhiteboardTouchEvent inEvent)
        {
            if (inEvent.isTouchStart)
            {
                isPenTouchWhiteboard = true;
            }
            else
            {
                isPenTouchWhiteboard = false;
                if (isTriggerOn)
                {
                    isTriggerOn = false;
                    Stop();
                }
            }
        }

        /// <summary>
        /// Clear is sent through the same remove-lines endpoint as Delete, with the board's full
        /// line list.
        /// </summary>
        private enum RequestType
        {
            Add,
            Delete,
            Clear
        }

        /// <summary>
        /// A batch of lines of one request type for one board, plus the number of retries already
        /// used.
        /// </summary>
        private class WebRequestData
        {
            public RequestType type;
            public List<WhiteboardLine> lineList = new List<WhiteboardLine>();
            public long boardId;
            public int retryCount = 0;

            public WebRequestData(RequestType type, long boardId)
            {
                this.type = type;
                this.boardId = boardId;
            }
        }

        /// <summary>
        /// FIFO queue that UpdateRequestList drains one batch at a time.
        /// </summary>
        private List<WebRequestData> requestList = new List<WebRequestData>();
        private List<WhiteboardLine> unassignedLineList = new List<WhiteboardLine>();
        /// <summary>
        /// A failed Add or Delete batch is resent up to three times, four attempts in all. Clear
        /// batches are not retried.
        /// </summary>
        private const int MaxRetryCount = 3;
        private const float UpdateWebRequestInterval = 1f;
        private float nextUpdateWebRequestTime = 0f;

        /// <summary>
        /// Appends to the last queued batch when it has the same type and board, and starts a new
        /// batch otherwise. Add L1, Add L2 and Delete L3 on board 1 give [Add L1 L2][Delete L3]. A
        /// later Add L4 then starts a third batch, so the order of operations is kept.
        /// </summary>
        private void AddWebRequest(RequestType type, WhiteboardLine line)
        {
            WebRequestData data = null;
            if (requestList.Count > 0)
            {
                data = requestList[requestList.Count - 1];
                if (data.type != type || data.boardId != line.boardId)
                {
                    data = new WebRequestData(type, line.boardId);
                    requestList.Add(data);
                }
            }
            else
            {
                data = new WebRequestData(type, line.boardId);
                requestList.Add(data);
            }
            data.lineList.Add(line);
        }

        /// <summary>
        /// Uses the same merging as AddWebRequest and copies the board's lines as they are when the
        /// request is queued.
        /// </summary>
        private void AddClearBoardWebRequest(long boardId)
        {
            RequestType type = RequestType.Clear;
            WebRequestData data = null;
            if (requestList.Count > 0)
            {
                data = requestList[requestList.Count - 1];
                if (data.type != type || data.boardId != boardId)
                {
                    data = new WebRequestData(type, boardId);
                    requestList.Add(data);
                }
            }
            else
            {
                data = new WebRequestData(type, boardId);
                requestList.Add(data);
            }
            List<WhiteboardLine> lineList = linesHelper.GetBoardLines(boardId);
            Debug.Log("[" + TAG + "][AddClearBoardWebRequest] lineCount: " + lineList.Count);
            data.lineList.AddRange(lineList);
        }

        /// <summary>
        /// Sends at most one batch per interval, timed from when a batch is sent rather than from
        /// its response. A failed batch goes back to the front of the queue, so its retry goes out
        /// ahead of later batches.
        /// </summary>
        private void UpdateRequestList()
        {
            if (Time.time < nextUpdateWebRequestTime)
            {
                return;
            }
            if (requestList.Count <= 0)
            {
                return;
            }
            WebRequestData data = requestList[0];
            // Removed before sending, so a later AddWebRequest cannot append lines to a batch
            // already in flight.
            requestList.Remove(data);
            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();

            Debug.Log("[" + TAG + "][UpdateRequestList] Send line request type: " + data.type + " boardId: " + data.boardId + " count: " + data.lineList.Count + " time: " + Time.time);
            switch (data.type)
            {
                case RequestType.Add:
                    webServiceHelper.AddLinesOnWhiteboardRequest(data.boardId, data.lineList, OnAddLineSucc, (string inError) =>
                    {
                        if (data.retryCount < MaxRetryCount)
                        {
                            data.retryCount += 1;
                            requestList.Insert(0, data);
                            Debug.LogError("[" + TAG + "][UpdateRequestList] Send line request failed! type: " + data.type + " boardId: " + data.boardId + " count: " + data.lineList.Count + " retryCount: " + data.retryCount);
                        }
                        OnAddLineFailed(inError);
                    });
                    break;

                case RequestType.Delete:
                    webServiceHelper.RemoveLinesOnWhiteboardRequest(data.boardId, data.lineList, OnDeleteLineSucc, (string inError) =>
                    {
                        if (data.retryCount < MaxRetryCount)
                        {
                            data.retryCount += 1;
                            requestList.Insert(0, data);
                            Debug.LogError("[" + TAG + "][UpdateRequestList] Send line request failed! type: " + data.type + " boardId: " + data.boardId + " count: " + data.lineList.Count + " retryCount: " + data.retryCount);
                        }
                        OnDeleteLineFailed(inError);
                    });
                    break;

                case RequestType.Clear:
                    webServiceHelper.RemoveLinesOnWhiteboardRequest(data.boardId, data.lineList, 
                        (string inData) =>
                        {
                            OnClearBoardLineRequestSucc(data.boardId, inData);
                        }, 
                        (string inError) =>
                        {
                            Debug.LogError("[" + TAG + "][OnClearBoardLineRequestFailed] Error: " + inError);
                            // A failed clear is reported straight away as a finished, unsuccessful
                            // clear, which leaves the lines on screen.
                            SendClearBoardRequest(data.boardId, false, false);
                        });
                    break;

                default:
                    break;
            }
            nextUpdateWebRequestTime = Time.time + UpdateWebRequestInterval;
        }

        /// <summary>
        /// A parse failure is reported as a failed clear. Lines still on the server are logged, but
        /// the clear is still reported as a success, which removes the lines locally.
        /// </summary>
        private void OnClearBoardLineRequestSucc(long boardId, string inData)
        {
            WhiteboardFullData boardFullData = JsonUtility.FromJson<WhiteboardFullData>(inData);
            if (boardFullData == null)
            {
                Debug.LogError("[" + TAG + "][OnClearBoardLineRequestSucc] Parse WhiteboardFullData failed");
                SendClearBoardRequest(boardId, false, false);
                return;
            }
            if (boardFullData.lineData != null && boardFullData.lineData.Length != 0)
            {
                Debug.LogError("[" + TAG + "][OnClearBoardLineRequestSucc] remaining lineCount: " + boardFullData.lineData.Length);
            }
            SendClearBoardRequest(boardId, false, true);
        }

        /// <summary>
        /// Uses the network when connected and the local loopback otherwise, the same split
        /// EraseLine uses.
        /// </summary>
        private void SendClearBoardRequest(long boardId, bool isStart, bool isSucc)
        {
            if (VRMeetingMultiplayerManager.instance.IsConnected())
            {
                VRMeetingMultiplayerManager.instance.SendWhiteboardClearCanvasRequestMessage(boardId, isStart, isSucc);
            }
            else
            {
                VRMeetingMultiplayerManager.instance.LocalSendWhiteboardClearCanvasRequestMessage(boardId, isStart, isSucc);
            }
        }
    }
}
