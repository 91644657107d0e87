/*
 * Creates, refreshes and removes the PDS content windows that this device keeps on its UI stack.
 * CreatePublishedContentWindow reconciles a published window record with the publishedUis
 * dictionary, keyed by guid. If an entry already exists, it is refreshed in place. Otherwise the
 * factory builds a new controller, which is registered, configured and announced over the
 * EventBus. The per-type create handlers forward to CreateContentWindowAndPutToStack, and every
 * close handler goes through CloseContentWindow, which detaches a window from the stack and from
 * both window lists before closing and destroying it. GetContentWindowsData starts the web request
 * for the current file room's windows.
 */
using System;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using CommonComponent;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Data;
using VRMeeting.NoneVR;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.PDSBigScreen;

namespace VRMeeting.PDS
{
    public partial class PDSStackUiDevice : MonoBehaviour
    {
        /// <summary>
        /// Shows a published window of controller type T from inData, either by updating the window
        /// already registered under inData.guid or by creating and registering a new one. It sets
        /// drag, status bar buttons and lock state from the local user's role. The out value is
        /// inData.guid when the window's transform matches a big screen, and is otherwise left as
        /// the empty string.
        /// </summary>
        private void CreatePublishedContentWindow<T>(PublishedContentWindowData inData, out string newPublishedToBigScreenWin) where T : PDSContentWindowBaseController
        {
            Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow][Enter] Try to create window : " + typeof(T));
            // Callers get the empty string unless one of the two big-screen checks below matches.
            newPublishedToBigScreenWin = "";
            // A null or empty guid never matches an existing entry, so it always takes the create
            // branch.
            if (!string.IsNullOrEmpty(inData.guid) && publishedUis.ContainsKey(inData.guid))
            {
                Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] The window guid : " + inData.guid + " is already in published list, no need to create it again, just update the data");
                // The stored data is read before SetupPublishedContentWindowData below hands
                // inData to the window, so the comparison sees the previous transform.
                PublishedContentWindowData tmpData = publishedUis[inData.guid].MyPublishedContentWindowData;
                // Only a change in position or rotation triggers the big-screen test. A scale-only
                // change leaves the out value empty even though scale is part of the match below.
                if (tmpData.posX != inData.posX || tmpData.posY != inData.posY || tmpData.posZ != inData.posZ || tmpData.rotEulerX != inData.rotEulerX || tmpData.rotEulerY != inData.rotEulerY || tmpData.rotEulerZ != inData.rotEulerZ)
                {
                    Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] Published window pos or rot changed, check if casted to big screen");
                    Vector3 posVec = new Vector3(inData.posX, inData.posY, inData.posZ);
                    Vector3 rotVec = new Vector3(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
                    Vector3 scaleVec = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);
                    // Uses the incoming transform, not the window's current one, to decide whether
                    // the window now sits on a big screen.
                    if (VRMeetingPDSBigScreenManager.instance.IsTransformMatchAnyBigScreen(posVec, rotVec, scaleVec))
                    {
                        newPublishedToBigScreenWin = inData.guid;
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] newPublishedToBigScreenWin : " + newPublishedToBigScreenWin);
                    }
                }
                // The refresh applies to any existing entry, whether or not its transform changed.
                publishedUis[inData.guid].IsPublished = true;
                publishedUis[inData.guid].SetupPublishedContentWindowData(inData);
                publishedUis[inData.guid].SetupStatusBar();
                publishedUis[inData.guid].SetLaserPenColliderActive(true);
                publishedUis[inData.guid].StatusBar.StatusBarView.ReEnableTitleText();
                publishedUis[inData.guid].StatusBar.StatusBarView.ReEnableOwnerName();
                // Ownership is judged against the local user's profile Id, and being either the
                // owner or a listed co-owner grants the editing rights below.
                if (inData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id || inData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                {
                    Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] Local user is owner or co-owner");
                    // A window already sized as a big screen keeps its placement, so owners lose
                    // drag, the scale menu button and the flat button; any other window gets all
                    // three back.
                    if (publishedUis[inData.guid].IsSizeAsBigScreen())
                    {
                        publishedUis[inData.guid].SetEnableDrag(false);
                        publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                        publishedUis[inData.guid].StatusBar.StatusBarView.ShowFlatBtn(false);
                    }
                    else
                    {
                        publishedUis[inData.guid].SetEnableDrag(true);
                        publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(true);
                        publishedUis[inData.guid].StatusBar.StatusBarView.ShowFlatBtn(true);
                    }
                    publishedUis[inData.guid].SetAllowInnerContentDragging(true);
                    // This branch is also taken by an owner whose Id appears in the co-owner list.
                    if (inData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                    {
                        publishedUis[inData.guid].StatusBar.StatusBarView.ShowNumberLimitWarn(false);
                        // The transform bar button exists only in non-VR mode. For a
                        // big-screen-sized window it is shown but disabled, matching the disabled
                        // drag above.
                        if (VRSystem.instance.IsNonVRMode)
                        {
                            publishedUis[inData.guid].StatusBar.StatusBarView.ShowOpenTransformBarBtn(true);
                            if (publishedUis[inData.guid].IsSizeAsBigScreen())
                            {
                                publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
                                publishedUis[inData.guid].StatusBar.StatusBarView.ShowFlatBtn(false);
                            }
                            else
                            {
                                publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenTransformBarBtnEnable(true);
                                publishedUis[inData.guid].StatusBar.StatusBarView.ShowFlatBtn(true);
                            }
                        }
                    }
                    else
                    {
                        // An owner who is not also a co-owner has the transform bar button hidden
                        // in non-VR mode.
                        if (VRSystem.instance.IsNonVRMode)
                        {
                            publishedUis[inData.guid].StatusBar.StatusBarView.ShowOpenTransformBarBtn(false);
                        }
                    }
                }
                else
                {
                    // Viewers who neither own nor co-own the window can move neither the window
                    // nor its inner content.
                    Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] Local user is not owner and not co-owner");
                    publishedUis[inData.guid].SetEnableDrag(false);
                    publishedUis[inData.guid].SetAllowInnerContentDragging(false);
                    publishedUis[inData.guid].StatusBar.StatusBarView.ShowNumberLimitWarn(false);
                }
                Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] isLockTransform : " + inData.isLockTransform);
                // The lock runs after the role branches, so it overrides them; for example, an
                // owner of a normal-sized window gets SetEnableDrag(true) above and then
                // SetEnableDrag(false) here.
                if (inData.isLockTransform)
                {
                    publishedUis[inData.guid].SetEnableDrag(false);
                    publishedUis[inData.guid].StatusBar.StatusBarView.SetPublishBtnEnable(false);
                    publishedUis[inData.guid].StatusBar.StatusBarView.SetCastRootBtnEnable(false);
                    // The scale menu is closed before its open button is disabled, so a menu left
                    // open cannot remain usable under the lock.
                    publishedUis[inData.guid].StatusBar.StatusBarView.OnCloseScaleMenuBtnClick();
                    publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenTransformBarBtn();
                        publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
                    }
                }
            }
            else
            {
                Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow]: CreateContentWindow");
                // The factory may return null, in which case nothing is registered but the
                // PDSCreatePublishedWindowEvent at the end still fires.
                T ui = contentWinFactory.CreateContentWindow<T>();
                if (null != ui)
                {
                    ui.IsPublished = true;                    
                    // The entry is added before setup, and every publishedUis[inData.guid] lookup
                    // later in this branch depends on it.
                    publishedUis.Add(inData.guid, ui);
                    ui.SetupPublishedContentWindowData(inData);
                    Vector3 posVec = new Vector3(inData.posX, inData.posY, inData.posZ);
                    Vector3 rotVec = new Vector3(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
                    Vector3 scaleVec = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);
                    // Unlike the update path, a new window is always tested against the big
                    // screens, whatever its transform.
                    if (VRMeetingPDSBigScreenManager.instance.IsTransformMatchAnyBigScreen(posVec, rotVec, scaleVec))
                    {
                        newPublishedToBigScreenWin = inData.guid;
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] newPublishedToBigScreenWin : " + newPublishedToBigScreenWin);
                    }
                    PDSContentWindowBaseController cwBaseCtrl = ui;
                    if (null != cwBaseCtrl)
                    {
                        // Compares the window's transform as it stands after the data setup
                        // against each big screen, and marks the window as casting to every screen
                        // that passes. Each test uses a squared difference below 0.1. For
                        // position, an offset of (0.3, 0, 0) gives 0.09 and passes, while (0.4, 0,
                        // 0) gives 0.16 and fails. Rotation is compared on raw Euler angles and
                        // scale on localScale, with the same threshold.
                        int curBigScreenNum = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();
                        for (int i = 0; i < curBigScreenNum; i++)
                        {
                            GameObject curBigScreenGo = VRMeetingPDSBigScreenManager.instance.GetBigScreenObject(i);
                            if (Vector3.SqrMagnitude(curBigScreenGo.transform.position - cwBaseCtrl.transform.position) < 0.1f)
                            {
                                if (Vector3.SqrMagnitude(curBigScreenGo.transform.rotation.eulerAngles - cwBaseCtrl.transform.rotation.eulerAngles) < 0.1f
										   && Vector3.SqrMagnitude(curBigScreenGo.transform.localScale - cwBaseCtrl.transform.localScale) < 0.1f)
                                {
                                    Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] Window is near big screen, index : " + i);
                                    cwBaseCtrl.SetIsCastingToBigScreen(i, true);
                                }
                            }
                        }
                    }
                    // The status bar and owner buttons are built before the status bar view calls
                    // and role settings below use them. The device reference is handed over before
                    // the window joins the content window list.
                    ui.SetupStatusBar();
                    ui.SetupOwnerButtons();
                    // Sets up the cast-to-big-screen menu button according to the current number
                    // of big screens.
                    ui.StatusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();
                    ui.SetupDeviceRef(this);
                    ui.SetLaserPenColliderActive(true);
                    ui.StatusBar.StatusBarView.ReEnableTitleText();
                    ui.StatusBar.StatusBarView.ReEnableOwnerName();
                    AddToContentWindowList(ui); 
                    // Applies the same role rule as the update path, but changes only drag, inner
                    // dragging and the number-limit warning; the status bar buttons are left as
                    // SetupOwnerButtons set them.
                    if (inData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id || inData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                    {
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] Local user is owner or co-owner");
                        if(publishedUis[inData.guid].IsSizeAsBigScreen())
                        {
                            publishedUis[inData.guid].SetEnableDrag(false);
                        }
                        else
                        {
                            publishedUis[inData.guid].SetEnableDrag(true);
                        }
                        publishedUis[inData.guid].SetAllowInnerContentDragging(true);

                        if (inData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                        {
                            publishedUis[inData.guid].StatusBar.StatusBarView.ShowNumberLimitWarn(false);
                        }
                    }
                    else
                    {
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] Local user is not owner and not co-owner");
                        publishedUis[inData.guid].StatusBar.StatusBarView.ShowNumberLimitWarn(false);
                    }
                    Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] isLockTransform : " + inData.isLockTransform);
                    // The lock handling repeats the update path's, so a window that arrives locked
                    // is restricted from the start.
                    if (inData.isLockTransform)
                    {
                        publishedUis[inData.guid].SetEnableDrag(false);
                        publishedUis[inData.guid].StatusBar.StatusBarView.SetPublishBtnEnable(false);
                        publishedUis[inData.guid].StatusBar.StatusBarView.SetCastRootBtnEnable(false);
                        publishedUis[inData.guid].StatusBar.StatusBarView.OnCloseScaleMenuBtnClick();
                        publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                        if (VRSystem.instance.IsNonVRMode)
                        {
                            publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenTransformBarBtn();
                            publishedUis[inData.guid].StatusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
                        }
                    }

                    // This event is raised only when a window was newly created here, not when an
                    // existing one was refreshed.
                    EventBus.TriggerEvent<PDSCreatePublishedWindowFromOtherEvent>(
                            new PDSCreatePublishedWindowFromOtherEvent(inData.guid));
                    // The telemetry file type is chosen by a substring test on T's full type name,
                    // and the first matching branch wins. A type with no listed name, such as the
                    // model controller, sends no telemetry.
                    if (typeof(T).ToString().Contains("PDSContentWindowPptMenuController"))
                    {
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] TelemetryStartReceivingContentEvent: FileType.PowerPoint: " + inData.guid);
                        EventBus.TriggerEvent<TelemetryStartReceivingContentEvent>(
                            new TelemetryStartReceivingContentEvent(Telemetry.TelemetryContentCategory.File, FileType.PowerPoint, inData.guid));
                    }
                    else if (typeof(T).ToString().Contains("PDSContentWindowPdfMenuController"))
                    {
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] TelemetryStartReceivingContentEvent: FileType.Pdf: " + inData.guid);
                        EventBus.TriggerEvent<TelemetryStartReceivingContentEvent>(
                            new TelemetryStartReceivingContentEvent(Telemetry.TelemetryContentCategory.File, FileType.Pdf, inData.guid));
                    }
                    else if (typeof(T).ToString().Contains("PDSContentWindowPicMenuController"))
                    {
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] TelemetryStartReceivingContentEvent: FileType.Pic: " + inData.guid);
                        EventBus.TriggerEvent<TelemetryStartReceivingContentEvent>(
                            new TelemetryStartReceivingContentEvent(Telemetry.TelemetryContentCategory.File, FileType.Picture, inData.guid));
                    }
                    else if (typeof(T).ToString().Contains("PDSContentWindowMovMenuController"))
                    {
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] TelemetryStartReceivingContentEvent: FileType.Movie: " + inData.guid);
                        EventBus.TriggerEvent<TelemetryStartReceivingContentEvent>(
                            new TelemetryStartReceivingContentEvent(Telemetry.TelemetryContentCategory.File, FileType.Movie, inData.guid));
                    }
                    else if (typeof(T).ToString().Contains("PDSContentWindowWebPageMenuController"))
                    {
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] TelemetryStartReceivingContentEvent: FileType.Webpage: " + inData.guid);
                        // Web pages are reported under the WebNonVideo category rather than File.
                        EventBus.TriggerEvent<TelemetryStartReceivingContentEvent>(
                            new TelemetryStartReceivingContentEvent(Telemetry.TelemetryContentCategory.WebNonVideo, FileType.Webpage, inData.guid));
                    }
                    else if (typeof(T).ToString().Contains("PDSContentWindowVirtualDesktopMenuController"))
                    {
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] TelemetryStartReceivingContentEvent: FileType.VirtualDesktop: " + inData.guid);
                        EventBus.TriggerEvent<TelemetryStartReceivingContentEvent>(
                            new TelemetryStartReceivingContentEvent(Telemetry.TelemetryContentCategory.VirtualDesktop, FileType.VirtualDesktop, inData.guid));
                    }
                    else if (typeof(T).ToString().Contains("PDSContentWindowWhiteboardController"))
                    {
                        Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow] TelemetryStartReceivingContentEvent: FileType.Whiteboard: " + inData.guid);
                        EventBus.TriggerEvent<TelemetryStartReceivingContentEvent>(
                            new TelemetryStartReceivingContentEvent(Telemetry.TelemetryContentCategory.Whiteboard, FileType.Whiteboard, inData.guid));
                    }
                }
            }
            // Raised on both paths, including when the factory returned null.
            EventBus.TriggerEvent<PDSCreatePublishedWindowEvent>(new PDSCreatePublishedWindowEvent(inData.guid));
            Debug.Log("[PDSStackUiDevice][CreatePublishedContentWindow][Leave]");
        }

        /// <summary>
        /// Each file-type create handler builds its controller type and puts it on the stack. The
        /// ppt, pdf, picture and movie handlers also tell viewers which content item type was
        /// created.
        /// </summary>
        private void OnPDSCreatePptFileWindowEvent(PDSCreatePptFileWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCreatePptFileWindowEvent]");
            CreateContentWindowAndPutToStack<PDSContentWindowPptMenuController>(inEvent);
            EventBus.TriggerEvent<PDSNotifyViewerContentWindowObjectCreatedEvent>(
                new PDSNotifyViewerContentWindowObjectCreatedEvent(VRMeeting.NoneVR.UICanvas.ContentItemType.PowerPoint));
        }

        private void OnPDSCreatePdfFileWindowEvent(PDSCreatePdfFileWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCreatePdfFileWindowEvent]");
            CreateContentWindowAndPutToStack<PDSContentWindowPdfMenuController>(inEvent);
            EventBus.TriggerEvent<PDSNotifyViewerContentWindowObjectCreatedEvent>(
                new PDSNotifyViewerContentWindowObjectCreatedEvent(VRMeeting.NoneVR.UICanvas.ContentItemType.Pdf));
        }

        private void OnPDSCreatePicFileWindowEvent(PDSCreatePicFileWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCreatePicFileWindowEvent]");
            CreateContentWindowAndPutToStack<PDSContentWindowPicMenuController>(inEvent);
            EventBus.TriggerEvent<PDSNotifyViewerContentWindowObjectCreatedEvent>(
                new PDSNotifyViewerContentWindowObjectCreatedEvent(VRMeeting.NoneVR.UICanvas.ContentItemType.Picture));
        }

        private void OnPDSCreateMovFileWindowEvent(PDSCreateMovFileWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCreateMovFileWindowEvent]");
            CreateContentWindowAndPutToStack<PDSContentWindowMovMenuController>(inEvent);
            EventBus.TriggerEvent<PDSNotifyViewerContentWindowObjectCreatedEvent>(
                new PDSNotifyViewerContentWindowObjectCreatedEvent(VRMeeting.NoneVR.UICanvas.ContentItemType.Movie));
        }

        /// <summary>
        /// The model, web page, virtual desktop and whiteboard handlers raise no viewer
        /// notification.
        /// </summary>
        private void OnPDSCreateModelFileWindowEvent(PDSCreateModelFileWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCreateModelFileWindowEvent]");
            CreateContentWindowAndPutToStack<PDSContentWindowModelMenuController>(inEvent);
        }

        private void OnPDSCreateWebPageWindowEvent(PDSCreateWebPageWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCreateWebPageWindowEvent]");
            CreateContentWindowAndPutToStack<PDSContentWindowWebPageMenuController>(inEvent);
        }

        private void OnPDSCreateVirtualDesktopWindowEvent(PDSCreateVirtualDesktopWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCreateVirtualDesktopWindowEvent]");
            CreateContentWindowAndPutToStack<PDSContentWindowVirtualDesktopMenuController>(inEvent);
        }

        private void OnPDSCreateWhiteboardWindowEvent(PDSCreateWhiteboardWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCreateWhiteboardWindowEvent]");
            CreateContentWindowAndPutToStack<PDSContentWindowWhiteboardController>(inEvent);
        }
        
        /// <summary>
        /// Tears down the content window on the event's target GameObject. That object must carry
        /// both a PDSUiStackObj and a PDSContentWindowBaseController. If the object is null or
        /// lacks either component, an error is logged and nothing is changed.
        /// </summary>
        private void CloseContentWindow(PDSCloseContentWindowBaseEvent inEvent)
        {
            if (null != inEvent.TargetGameObject)
            {
                PDSUiStackObj menu = inEvent.TargetGameObject.GetComponent<PDSUiStackObj>();
                if (null != menu)
                {
                    PDSContentWindowBaseController cont = inEvent.TargetGameObject.GetComponent<PDSContentWindowBaseController>();
                    if (null != cont)
                    {
                        // The window is taken off the stack and out of both lists before Close and
                        // Destroy, so none of them keeps a reference to an object Unity will
                        // destroy at the end of the frame.
                        stackUiHandler.RemoveUiObjFromStack(menu);
                        RemoveFromContentWindowlList(cont);
                        RemoveFromPublishedWindowList(cont);
                        cont.Close();
                        Destroy(cont.gameObject);
                    }
                    else
                    {
                        Debug.LogError("[PDSStackUiDevice][CloseContentWindow] The target Game Object is not a content window");
                    }
                }
                else
                {
                    Debug.LogError("[PDSStackUiDevice][CloseContentWindow] The target Game Object has no PDSUiStackObj");
                }
            }
            else
            {
                Debug.LogError("[PDSStackUiDevice][CloseContentWindow] Target Game Object is null");
            }
        }

        /// <summary>
        /// The close handlers differ only in their log tag; each event type is passed on as a
        /// PDSCloseContentWindowBaseEvent.
        /// </summary>
        private void OnPDSClosePptWindowEvent(PDSClosePptWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSClosePptWindowEvent]");
            CloseContentWindow(inEvent);
        }

        private void OnPDSClosePdfWindowEvent(PDSClosePdfWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSClosePdfWindowEvent]");
            CloseContentWindow(inEvent);
        }

        private void OnPDSClosePicWindowEvent(PDSClosePicWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSClosePicWindowEvent]");
            CloseContentWindow(inEvent);
        }

        private void OnPDSCloseMovWindowEvent(PDSCloseMovWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCloseMovWindowEvent]");
            CloseContentWindow(inEvent);
        }

        private void OnPDSCloseModelWindowEvent(PDSCloseModelWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCloseModelWindowEvent]");
            CloseContentWindow(inEvent);
        }

        private void OnPDSCloseWebPageWindowEvent(PDSCloseWebPageWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCloseWebPageWindowEvent]");
            CloseContentWindow(inEvent);
        }

        private void OnPDSCloseVirutalDesktopWindowEvent(PDSCloseVirtualDesktopWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCloseVirutalDesktopWindowEvent]");
            CloseContentWindow(inEvent);
        }
        
        private void OnPDSCloseWhiteboardWindowEvent(PDSCloseWhiteboardWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSCloseWhiteboardWindowEvent]");
            CloseContentWindow(inEvent);
        }
        
        private void OnMenuLeaveFocusEvent(MenuLeaveFocusEvent inEvent)
        {
            // Matches any menu name that contains "sync menu" regardless of case, so "Sync Menu
            // Panel" qualifies too.
            if (inEvent.menuName.ToLower().Contains("sync menu"))
            {
                Debug.Log("[PDSStackUiDevice][OnMenuLeaveFocusEvent] sync menu closed, try to clear default stack and put the existed UI to a new stack");
                // Copies the UI objects from the sync menu's default stack into a new stack and
                // clears the default one, and only then drops the sync menu reference.
                stackUiHandler.DuplicateSyncMenuDefaultStackAndClear();
                stackUiHandler.SetSyncMenuRef(null);
            }
        }

        /// <summary>
        /// Requests the content window data for the current file room, using the room token. On
        /// success, callbackWhenComplete receives the response string; on failure,
        /// OnGetContentWindowDataRequestFailed is called instead.
        /// </summary>
        private void GetContentWindowsData(CallbackDefs.StringDelegate callbackWhenComplete)
        {
            Debug.Log("[PDSStackUiDevice][GetContentWindowsData]");
            if(null != VRMeetingDataManager.instance.SessionData && null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                // The flag is set before the request goes out and is not cleared here, so clearing
                // it is left to the code that handles the result.
                isGettingAndCreatingPublishedWins = true;
                // Any running search for no-owner published windows is stopped, so it does not run
                // alongside the fetch and creation of windows.
                if(null != searchNoOwnerPublishedWindowsCoroutine)
                {
                    Debug.Log("[PDSStackUiDevice][GetContentWindowsData] Start getting content window data, stop seaching no-owner windows");
                    StopCoroutine(searchNoOwnerPublishedWindowsCoroutine);
                }
                GetContentWindowsInputData inData = new GetContentWindowsInputData();
                inData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                // A new helper is made for each request, and the call passes both callbacks to it.
                VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                helper.GetContentWindowDataRequest(inData, callbackWhenComplete,
                    new CallbackDefs.StringDelegate(OnGetContentWindowDataRequestFailed));
            }
            else
            {
                // Without session or file room data, no request is made, the flag stays unchanged
                // and neither callback is invoked.
                Debug.LogError("[PDSStackUiDevice][GetContentWindowsData] Session data is null");
            }
        }
    }
}
