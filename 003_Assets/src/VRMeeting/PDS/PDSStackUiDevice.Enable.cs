/*
 * Each time the component is enabled, the device makes sure it has a request-content-window
 * control handler and binds that handler to itself. It then registers its own handler methods with
 * EventBus for the kinds of events listed below, and one application-pause callback with
 * VRMeetingAppLifeCycleManager. Those kinds are panel opening, content-window create and close,
 * multiplayer window sync, window-count queries, publishing, room membership, web requests, placed
 * objects, telemetry and texture memory. Order matters here. The handler's own listeners start
 * only after it holds this device. The room state is then read, the first-fetch flag is set, and
 * the content-window data request is started last.
 */
using CommonComponent;
using Newtonsoft.Json;
using RestSharp;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TriLibCore;

namespace VRMeeting.PDS
{
    public partial class PDSStackUiDevice : MonoBehaviour
    {
        /// <summary>
        /// Unity calls OnEnable every time the component or its GameObject becomes active, not just
        /// once, so every step below runs again on each re-enable. The handler field is kept across
        /// those calls, while the listener registrations, the room snapshot and the first-fetch
        /// flag are set again each time.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[PDSStackUiDevice][OnEnable][Enter]");
            // The handler is created lazily, only while the field is still null. A later enable
            // after a disable reuses the same instance instead of building a new one.
            if(requestControlHandler == null)
            {
                requestControlHandler = new UI.PDSRequestContentWindowControlHandler();
            }
            if (requestControlHandler != null)
            {
                // The device is bound here, before requestControlHandler.ListenEvents further
                // down, so the handler already holds this device when its own listeners are
                // registered.
                requestControlHandler.SetDevice(this);
            }
            else
            {
                Debug.LogError("[PDSStackUiDevice][OnEnable] requestControlHandler is null");
            }
            //Add event listener
            EventBus.StartListeningEvent<Events.PDS.UI.Panel.PDSOpenFileBrowserPanelEvent>(OnOpenFileBrowserPanelEvent);
            // Together with the file-browser line above, these lines register one handler per
            // panel kind: file browser, web browser, virtual desktop, Teams, settings, host
            // control, whiteboard and address book. Each event type maps to its own method on this
            // class.
            EventBus.StartListeningEvent<Events.PDS.UI.Panel.PDSOpenWebBrowserPanelEvent>(OnOpenWebBrowserPanelEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.Panel.PDSOpenVirtualDesktopPanelEvent>(OnOpenVirtualDesktopPanelEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.Panel.PDSOpenTeamsPanelEvent>(OnOpenTeamsPanelEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.Panel.PDSOpenSettingsPanelEvent>(OnOpenSettingsPanelEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.Panel.PDSOpenHostControlPanelEvent>(OnOpenHostControlPanelEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.Panel.PDSOpenWhiteboardPanelEvent>(OnOpenWhiteboardPanelEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.Panel.PDSOpenAddressBookPanelEvent>(OnOpenAddressBookPanelEvent);
            // Creation listeners, one per content kind: ppt, pdf, picture, movie, model, web page,
            // virtual desktop and whiteboard. Web pages have two creation events, a normal one and
            // one that places the window at a fixed point.
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCreatePptFileWindowEvent>(OnPDSCreatePptFileWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCreatePdfFileWindowEvent>(OnPDSCreatePdfFileWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCreatePicFileWindowEvent>(OnPDSCreatePicFileWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCreateMovFileWindowEvent>(OnPDSCreateMovFileWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCreateModelFileWindowEvent>(OnPDSCreateModelFileWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCreateWebPageWindowEvent>(OnPDSCreateWebPageWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCreateWebPageWindowAtFixedPointEvent>(OnPDSCreateWebPageWindowAtFixedPointEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCreateVirtualDesktopWindowEvent>(OnPDSCreateVirtualDesktopWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCreateWhiteboardWindowEvent>(OnPDSCreateWhiteboardWindowEvent);
            // Close listeners for the same content kinds. Only one web-page close event is
            // listened for, while there are two web-page creation events above.
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSClosePptWindowEvent>(OnPDSClosePptWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSClosePdfWindowEvent>(OnPDSClosePdfWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSClosePicWindowEvent>(OnPDSClosePicWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCloseMovWindowEvent>(OnPDSCloseMovWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCloseModelWindowEvent>(OnPDSCloseModelWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCloseWebPageWindowEvent>(OnPDSCloseWebPageWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCloseVirtualDesktopWindowEvent>(OnPDSCloseVirutalDesktopWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSCloseWhiteboardWindowEvent>(OnPDSCloseWhiteboardWindowEvent);
            // A menu focus-loss listener, followed by the multiplayer events that keep content
            // windows in step between players. These cover drag start and end, transform and scale
            // updates, deletion, publishing of a new window, scaling, the flat, deco-lock and
            // lock-transform flags, pdf and ppt page changes, and the owner entering 360-image
            // mode.
            EventBus.StartListeningEvent<Events.UI.MenuLeaveFocusEvent>(OnMenuLeaveFocusEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerStartDragContentWindowEvent>(OnVRMeetingMultiplayerStartDragContentWindowEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerEndDragContentWindowEvent>(OnVRMeetingMultiplayerEndDragContentWindowEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerEndDragContentWindowScaleEvent>(OnVRMeetingMultiplayerEndDragContentWindowScaleEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerUpdateContentWindowTransformEvent>(OnVRMeetingMultiplayerUpdateContentWindowTransformEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerUpdateContentWindowTransformScaleEvent>(OnVRMeetingMultiplayerUpdateContentWindowTransformScaleEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerDelContentWindowEvent>(OnVRMeetingMultiplayerDelContentWindowEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerPublishNewContentWindowEvent>(OnVRMeetingMultiplayerPublishNewContentWindowEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerScaleContentWindowEvent>(OnVRMeetingMultiplayerScaleContentWindowEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerSetFlatContentWindowEvent>(OnVRMeetingMultiplayerSetFlatContentWindowEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerSetDecoLockContentWindowEvent>(OnVRMeetingMultiplayerSetDecoLockContentWindowEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerSetLockTransformContentWindowEvent>(OnVRMeetingMultiplayerSetLockTransformContentWindowEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerPdfContentWindowChangePageEvent>(OnVRMeetingMultiplayerPdfContentWindowChangePageEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerPptContentWindowChangePageEvent>(OnVRMeetingMultiplayerPptContentWindowChangePageEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerOwnerEnter360ImageModeEvent>(OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent);
            // Window-count queries. Private counts are asked per kind for pic, pdf, ppt, mov, web
            // page and virtual desktop. Published counts cover the same kinds plus whiteboard.
            // There are also queries for the device's own published windows, its own streaming
            // windows, windows by owner, and the number of panels.
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPrivatePicWindowNumEvent>(OnPDSQueryPrivatePicWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPrivatePdfWindowNumEvent>(OnPDSQueryPrivatePdfWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPrivatePptWindowNumEvent>(OnPDSQueryPrivatePptWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPrivateMovWindowNumEvent>(OnPDSQueryPrivateMovWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPrivateWebPageWindowNumEvent>(OnPDSQueryPrivateWebPageWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPrivateVirDesktopWindowNumEvent>(OnPDSQueryPrivateVirDesktopWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPublishedPicWindowNumEvent>(OnPDSQueryPublishedPicWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPublishedPdfWindowNumEvent>(OnPDSQueryPublishedPdfWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPublishedPptWindowNumEvent>(OnPDSQueryPublishedPptWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPublishedMovWindowNumEvent>(OnPDSQueryPublishedMovWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPublishedWebPageWindowNumEvent>(OnPDSQueryPublishedWebPageWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPublishedVirDesktopWindowNumEvent>(OnPDSQueryPublishedVirDesktopWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPublishedWhiteboardWindowNumEvent>(OnPDSQueryPublishedWhiteboardWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQuerySelfPublishedWindowNumEvent>(OnPDSQuerySelfPublishedWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQuerySelfStreamingPublishedWindowNumEvent>(OnPDSQuerySelfStreamingPublishedWindowNumEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryWindowByOwnerEvent>(OnPDSQueryWindowByOwnerEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSQueryPanelNumEvent>(OnPDSQueryPanelNumEvent);
            // Publishing control for the device's own windows: publish, unpublish, clear its
            // published windows and clear its streaming-published windows. The forced clear of
            // every published window follows the focus-UI listener.
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSPublishSelfWindowEvent>(OnPDSPublishSelfWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSUnPublishSelfWindowEvent>(OnPDSUnPublishSelfWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSClearSelfPublishedWindowsEvent>(OnPDSClearSelfPublishedWindowsEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSClearSelfStremingPublishedWindowsEvent>(OnPDSClearSelfStremingPublishedWindowsEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSSetFocusUiEvent>(OnPDSSetFocusUiEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSForcedClearAllPublishContentWindowEvent>(OnPDSForcedClearAllPublishContentWindowEvent);
            // Room-membership events for other players and for the local player, plus the start of
            // a rejoin. The listener for a completed rejoin is registered separately, just after
            // the pause callback.
            EventBus.StartListeningEvent<Events.Multiplayer.OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<Events.Multiplayer.PlayerLeftRoomEvent>(OnPlayerLeftRoomEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.PlayerStartReJoiningRoomEvent>(OnPlayerStartReJoiningRoomEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSRetrievePublishedWindowEvent>(OnPDSRetrievePublishedWindowEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSRetrieveContentWindowsEvent>(OnPDSRetrieveContentWindowsEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent>(OnVRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent);
            EventBus.StartListeningEvent<Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            // This is not an EventBus listener. OnPDSContentWindowsApplicationPause is registered
            // with the app life-cycle manager under the PDSContentWindows priority value,
            // alongside the EventBus registrations made in the same method.
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.PDSContentWindows, OnPDSContentWindowsApplicationPause);
            EventBus.StartListeningEvent<Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.ContentWindow.PDSForcedClearBigScreenDataEvent>(OnPDSForcedClearBigScreenDataEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent>(OnVRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent);
            EventBus.StartListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<Events.Multiplayer.VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent>(OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent);
            // The web-request error and success events come in as a pair, so the device hears both
            // outcomes of a checked web request.
            EventBus.StartListeningEvent<Events.WebRequest.WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StartListeningEvent<Events.WebRequest.WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSMakeSelfPublishWindowIsRoomCreatorEvent>(OnPDSMakeSelfPublishWindowIsRoomCreatorEvent);
            EventBus.StartListeningEvent<Events.PDS.UI.PDSMakeWindowIsRoomCreatorEvent>(OnPDSMakeWindowIsRoomCreatorEvent);
            EventBus.StartListeningEvent<Events.UserName.UpdateUserNameEvent>(OnUpdateUserNameEvent);
            EventBus.StartListeningEvent<Events.GetContentRoomPresenterDataScreensCompleteEvent>(OnGetContentRoomPresenterDataScreensCompleteEvent);
            // Placed-object retrieval and removal, the telemetry window count, and the
            // RecordMemory texture-usage record, remove and list events all share this block.
            EventBus.StartListeningEvent<Events.PlacedObjects.RetrieveContentWindowPlacedInfosEvent>(OnRetrieveContentWindowPlacedInfosEvent);
            EventBus.StartListeningEvent<Events.PlacedObjects.RemovePlacedContentWindowEvent>(OnRemovePlacedContentWindowEvent);
            EventBus.StartListeningEvent<Events.TelemetryEvents.TelemetryRetrieveContentWindowNumberEvent>(OnTelemetryRetrieveContentWindowNumberEvent);
            EventBus.StartListeningEvent<RecordMemory.RecordContentWindowTextureMemoryUsageEvent>(OnRecordContentWindowTextureMemoryUsageEvent);
            EventBus.StartListeningEvent<RecordMemory.RemoveContentWindowTextureMemoryUsageEvent>(OnRemoveContentWindowTextureMemoryUsageEvent);
            EventBus.StartListeningEvent<RecordMemory.GetContentWindowTextureMemoryUsageListEvent>(OnGetContentWindowTextureMemoryUsageListEvent);
            // Display-group changes for the whole room and for a single window. These event types
            // come from the PlacedObjects namespace rather than from Events.
            EventBus.StartListeningEvent<PlacedObjects.VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
            EventBus.StartListeningEvent<PlacedObjects.VRMeetingMultiplayerChangeWindowDisplayGroupEvent>(OnWindowDisplayGroupChanged);
            //PDS Event
            if (requestControlHandler != null)
            {
                // The handler starts listening only after SetDevice above, so the device is
                // already set by the time any handler listener is registered.
                requestControlHandler.ListenEvents();
            }
            // This is the only device listener registered after the handler's ListenEvents call.
            EventBus.StartListeningEvent<Events.SavedContents.AskCloseAllPublishedWindowEvent>(OnAskCloseAllPublishedWindowEvent);
            // The value is taken from the multiplayer manager's current state when the component
            // is enabled. This way it reflects the room even when the room was joined before the
            // listeners above existed.
            selfPlayerJoinedRoom = Multiplayer.VRMeetingMultiplayerManager.instance.IsInRoom();
            // The flag is set to true on every enable, before the request on the next line starts.
            // The completion of the first data request after each enable therefore always finds it
            // set.
            isFirstTimeGetWindowData = true;
            Debug.Log("[PDSStackUiDevice][OnEnable] Set isFirstTimeGetWindowData : " + isFirstTimeGetWindowData);
            // The request is started last, after every listener above and the handler's listeners
            // are in place. Its completion is routed to
            // OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow.
            GetContentWindowsData(OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow);
            Debug.Log("[PDSStackUiDevice][OnEnable][Leave]");
        }
    }
}
