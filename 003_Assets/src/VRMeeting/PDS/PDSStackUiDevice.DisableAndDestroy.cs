/*
 * Tears down this stack UI device in two Unity lifecycle stages. On disable, it detaches every
 * EventBus handler it names (panel opening, create and close for each content type, multiplayer
 * window sync, window count queries, publishing, room membership, web request, telemetry and
 * texture memory events), unregisters its application pause callback and tells
 * requestControlHandler to stop listening. On destroy, it force-destroys its stack UI, marks
 * itself destroyed, halts its coroutines and resets its room-join flag and unpublished GUID set.
 * Unity calls OnDisable before OnDestroy when an enabled component is destroyed, so destruction
 * runs both stages in that order.
 */
using UnityEngine;
using CommonComponent;
using Photon.Pun;
using VRMeeting.Enums;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS.PdfFile;
using VRMeeting.Events.PDS.SettingsAndEnvironment;
using VRMeeting.Events.PDS.Telemetry;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.SavedContents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.UserName;
using VRMeeting.Events.WebRequest;
using VRMeeting.Events;
using VRMeeting.Models.PDS.PdfFile;
using VRMeeting.Models.PDS.UI.ContentWindow;
using VRMeeting.Models.PDS.UI;
using VRMeeting.PDS.UI;
using VRMeeting.PlacedObjects;
using VRMeeting.RecordMemory;
using VRMeeting.PDS.Models.SavedContents;

namespace VRMeeting.PDS
{
    public partial class PDSStackUiDevice : MonoBehaviour
    {
        /// <summary>
        /// Unity calls this on every disable, not only the one before destruction, so these detach
        /// steps can run more than once over the component's life; each call names one event type
        /// and the handler method paired with it.
        /// </summary>
        private void OnDisable()
        {
            // Panel-opening requests come first, with one handler per panel kind, from the file
            // browser through the address book.
            EventBus.StopListeningEvent<PDSOpenFileBrowserPanelEvent>(OnOpenFileBrowserPanelEvent);
            EventBus.StopListeningEvent<PDSOpenWebBrowserPanelEvent>(OnOpenWebBrowserPanelEvent);
            EventBus.StopListeningEvent<PDSOpenVirtualDesktopPanelEvent>(OnOpenVirtualDesktopPanelEvent);
            EventBus.StopListeningEvent<PDSOpenTeamsPanelEvent>(OnOpenTeamsPanelEvent);
            EventBus.StopListeningEvent<PDSOpenSettingsPanelEvent>(OnOpenSettingsPanelEvent);
            EventBus.StopListeningEvent<PDSOpenHostControlPanelEvent>(OnOpenHostControlPanelEvent);
            EventBus.StopListeningEvent<PDSOpenWhiteboardPanelEvent>(OnOpenWhiteboardPanelEvent);
            EventBus.StopListeningEvent<PDSOpenAddressBookPanelEvent>(OnOpenAddressBookPanelEvent);

            // Window creation has one handler per content kind, and web pages have a second
            // handler for the fixed-point variant, so both must be detached for web page creation
            // requests to stop reaching this component.
            EventBus.StopListeningEvent<PDSCreatePptFileWindowEvent>(OnPDSCreatePptFileWindowEvent);
            EventBus.StopListeningEvent<PDSCreatePdfFileWindowEvent>(OnPDSCreatePdfFileWindowEvent);
            EventBus.StopListeningEvent<PDSCreatePicFileWindowEvent>(OnPDSCreatePicFileWindowEvent);
            EventBus.StopListeningEvent<PDSCreateMovFileWindowEvent>(OnPDSCreateMovFileWindowEvent);
            EventBus.StopListeningEvent<PDSCreateModelFileWindowEvent>(OnPDSCreateModelFileWindowEvent);
            EventBus.StopListeningEvent<PDSCreateWebPageWindowEvent>(OnPDSCreateWebPageWindowEvent);
            EventBus.StopListeningEvent<PDSCreateWebPageWindowAtFixedPointEvent>(OnPDSCreateWebPageWindowAtFixedPointEvent);
            EventBus.StopListeningEvent<PDSCreateVirtualDesktopWindowEvent>(OnPDSCreateVirtualDesktopWindowEvent);
            EventBus.StopListeningEvent<PDSCreateWhiteboardWindowEvent>(OnPDSCreateWhiteboardWindowEvent);

            // The eight close handlers match the content kinds created above, and a single web
            // page close handler serves both web page creation variants.
            EventBus.StopListeningEvent<PDSClosePptWindowEvent>(OnPDSClosePptWindowEvent);
            EventBus.StopListeningEvent<PDSClosePdfWindowEvent>(OnPDSClosePdfWindowEvent);
            EventBus.StopListeningEvent<PDSClosePicWindowEvent>(OnPDSClosePicWindowEvent);
            EventBus.StopListeningEvent<PDSCloseMovWindowEvent>(OnPDSCloseMovWindowEvent);
            EventBus.StopListeningEvent<PDSCloseModelWindowEvent>(OnPDSCloseModelWindowEvent);
            EventBus.StopListeningEvent<PDSCloseWebPageWindowEvent>(OnPDSCloseWebPageWindowEvent);
            EventBus.StopListeningEvent<PDSCloseVirtualDesktopWindowEvent>(OnPDSCloseVirutalDesktopWindowEvent);
            EventBus.StopListeningEvent<PDSCloseWhiteboardWindowEvent>(OnPDSCloseWhiteboardWindowEvent);

            // Menu focus loss is handled apart from the panel and window events.
            EventBus.StopListeningEvent<MenuLeaveFocusEvent>(OnMenuLeaveFocusEvent);

            // From here to the 360 image handler, the multiplayer events carry content window
            // state: drag start and end, scale, transform updates, deletion, publishing, the flat,
            // deco-lock and lock-transform states, and PDF and PPT page changes.
            EventBus.StopListeningEvent<VRMeetingMultiplayerStartDragContentWindowEvent>(
                OnVRMeetingMultiplayerStartDragContentWindowEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerEndDragContentWindowEvent>(
                OnVRMeetingMultiplayerEndDragContentWindowEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerEndDragContentWindowScaleEvent>(
                OnVRMeetingMultiplayerEndDragContentWindowScaleEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateContentWindowTransformEvent>(
                OnVRMeetingMultiplayerUpdateContentWindowTransformEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateContentWindowTransformScaleEvent>(
                OnVRMeetingMultiplayerUpdateContentWindowTransformScaleEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerDelContentWindowEvent>(
                OnVRMeetingMultiplayerDelContentWindowEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerPublishNewContentWindowEvent>(
                OnVRMeetingMultiplayerPublishNewContentWindowEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerScaleContentWindowEvent>(
                OnVRMeetingMultiplayerScaleContentWindowEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerSetFlatContentWindowEvent>(
                OnVRMeetingMultiplayerSetFlatContentWindowEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerSetDecoLockContentWindowEvent>(
                OnVRMeetingMultiplayerSetDecoLockContentWindowEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerSetLockTransformContentWindowEvent>(
                OnVRMeetingMultiplayerSetLockTransformContentWindowEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerPdfContentWindowChangePageEvent>(
                OnVRMeetingMultiplayerPdfContentWindowChangePageEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerPptContentWindowChangePageEvent>(
                OnVRMeetingMultiplayerPptContentWindowChangePageEvent);

            EventBus.StopListeningEvent<VRMeetingMultiplayerOwnerEnter360ImageModeEvent>(
                OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent);
            
            // Private window count queries cover six kinds, with no whiteboard or model query
            // among them.
            EventBus.StopListeningEvent<PDSQueryPrivatePicWindowNumEvent>(
                OnPDSQueryPrivatePicWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPrivatePdfWindowNumEvent>(
                OnPDSQueryPrivatePdfWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPrivatePptWindowNumEvent>(
                OnPDSQueryPrivatePptWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPrivateMovWindowNumEvent>(
                OnPDSQueryPrivateMovWindowNumEvent);
            
            EventBus.StopListeningEvent<PDSQueryPrivateWebPageWindowNumEvent>(
                OnPDSQueryPrivateWebPageWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPrivateVirDesktopWindowNumEvent>(
                OnPDSQueryPrivateVirDesktopWindowNumEvent);

            // Published window count queries cover seven kinds, adding whiteboard to the six
            // private kinds above.
            EventBus.StopListeningEvent<PDSQueryPublishedPicWindowNumEvent>(
                OnPDSQueryPublishedPicWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPublishedPdfWindowNumEvent>(
                OnPDSQueryPublishedPdfWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPublishedPptWindowNumEvent>(
                OnPDSQueryPublishedPptWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPublishedMovWindowNumEvent>(
                OnPDSQueryPublishedMovWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPublishedWebPageWindowNumEvent>(
                OnPDSQueryPublishedWebPageWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPublishedVirDesktopWindowNumEvent>(
                OnPDSQueryPublishedVirDesktopWindowNumEvent);

            EventBus.StopListeningEvent<PDSQueryPublishedWhiteboardWindowNumEvent>(
                OnPDSQueryPublishedWhiteboardWindowNumEvent);

            // Self-published counts are split into all self-published windows and the streaming
            // subset, matching the two self-clear events further down.
            EventBus.StopListeningEvent<PDSQuerySelfPublishedWindowNumEvent>(
                OnPDSQuerySelfPublishedWindowNumEvent);

            EventBus.StopListeningEvent<PDSQuerySelfStreamingPublishedWindowNumEvent>(
                OnPDSQuerySelfStreamingPublishedWindowNumEvent);
            
            EventBus.StopListeningEvent<PDSQueryWindowByOwnerEvent>(OnPDSQueryWindowByOwnerEvent);
            
            EventBus.StopListeningEvent<PDSQueryPanelNumEvent>(OnPDSQueryPanelNumEvent);

            
            // Publishing and unpublishing the local user's own windows are detached as a pair.
            EventBus.StopListeningEvent<PDSPublishSelfWindowEvent>(
                OnPDSPublishSelfWindowEvent);

            EventBus.StopListeningEvent<PDSUnPublishSelfWindowEvent>(
                OnPDSUnPublishSelfWindowEvent);

            EventBus.StopListeningEvent<PDSClearSelfPublishedWindowsEvent>(
                OnPDSClearSelfPublishedWindowsEvent);

            EventBus.StopListeningEvent<PDSClearSelfStremingPublishedWindowsEvent>(
                OnPDSClearSelfStremingPublishedWindowsEvent);

            EventBus.StopListeningEvent<PDSSetFocusUiEvent>(
                OnPDSSetFocusUiEvent);

            // Forced clearing of every published window has its own handler, separate from the
            // self-only clears above.
            EventBus.StopListeningEvent<PDSForcedClearAllPublishContentWindowEvent>(
                OnPDSForcedClearAllPublishContentWindowEvent);

            //Photon.
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            // Room membership handlers are split in two places: other players joining or leaving
            // and the local player's join and rejoin start are detached here, while the local
            // rejoin completion and leave are detached after the pause callback below.
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<PlayerStartReJoiningRoomEvent>(OnPlayerStartReJoiningRoomEvent);

            // Retrieval of published windows and retrieval of content windows use separate events.
            EventBus.StopListeningEvent<PDSRetrievePublishedWindowEvent>(
                OnPDSRetrievePublishedWindowEvent);

            EventBus.StopListeningEvent<PDSRetrieveContentWindowsEvent>(OnPDSRetrieveContentWindowsEvent);

            
            // Image move and zoom updates for content windows arrive as their own multiplayer
            // event, apart from the transform updates above.
            EventBus.StopListeningEvent<VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent>(
                OnVRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent);
            
            EventBus.StopListeningEvent<HostControlBeRequestedToLockShareEvent>(
                OnHostControlBeRequestedToLockShareEvent);

            // The lifecycle manager singleton may be null at this point, so the pause callback is
            // unregistered only when an instance exists; otherwise the step is skipped instead of
            // throwing a NullReferenceException.
            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                // Both the PDSContentWindows priority and the callback are passed, so the call
                // names the exact registration to remove.
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(
                    VRMeetingAppLifeCyclePriority.PDSContentWindows,
                    OnPDSContentWindowsApplicationPause);
            }


            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoomEvent);

            //Clear
            EventBus.StopListeningEvent<PDSForcedClearBigScreenDataEvent>(OnPDSForcedClearBigScreenDataEvent);
            
            //Refresh
            EventBus.StopListeningEvent<VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent>(
                    OnVRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent);
            
            // Changes to local settings and to other users' permission-request settings are
            // detached together.
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(
                    OnPDSSettingsChangedEvent);
            
            EventBus.StopListeningEvent<VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent>(
                    OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent);
            
            // Web request errors and web request success checks have one handler each.
            EventBus.StopListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
            
            // The room-creator events come in two forms, one for the local user's own published
            // windows and one for windows in general.
            EventBus.StopListeningEvent<PDSMakeSelfPublishWindowIsRoomCreatorEvent>(OnPDSMakeSelfPublishWindowIsRoomCreatorEvent);
            EventBus.StopListeningEvent<PDSMakeWindowIsRoomCreatorEvent>(OnPDSMakeWindowIsRoomCreatorEvent);

            EventBus.StopListeningEvent<UpdateUserNameEvent>(OnUpdateUserNameEvent);

            // This handler receives completion of the presenter screen data fetch for the content
            // room.
            EventBus.StopListeningEvent<GetContentRoomPresenterDataScreensCompleteEvent>(OnGetContentRoomPresenterDataScreensCompleteEvent);
            
            // Placed content window info retrieval and placed window removal are detached
            // together.
            EventBus.StopListeningEvent<RetrieveContentWindowPlacedInfosEvent>(OnRetrieveContentWindowPlacedInfosEvent);
            EventBus.StopListeningEvent<RemovePlacedContentWindowEvent>(OnRemovePlacedContentWindowEvent);

            // The telemetry request for the content window count has its own handler.
            EventBus.StopListeningEvent<TelemetryRetrieveContentWindowNumberEvent>
                (OnTelemetryRetrieveContentWindowNumberEvent);

            // The record, remove and list handlers for content window texture memory usage are
            // detached as a set of three.
            EventBus.StopListeningEvent<RecordContentWindowTextureMemoryUsageEvent>
                (OnRecordContentWindowTextureMemoryUsageEvent);

            EventBus.StopListeningEvent<RemoveContentWindowTextureMemoryUsageEvent>
                (OnRemoveContentWindowTextureMemoryUsageEvent);

            EventBus.StopListeningEvent<GetContentWindowTextureMemoryUsageListEvent>
                (OnGetContentWindowTextureMemoryUsageListEvent);

            // Display group changes have separate handlers at room level and at window level.
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>
                (OnRoomDisplayGroupChanged);

            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeWindowDisplayGroupEvent>
                (OnWindowDisplayGroupChanged);

            EventBus.StopListeningEvent<AskCloseAllPublishedWindowEvent>
                (OnAskCloseAllPublishedWindowEvent);

            // This is called last and without a null check, so requestControlHandler must be
            // assigned whenever the component is disabled; its listeners are released through that
            // handler rather than through the EventBus calls above.
            requestControlHandler.UnListenEvents();
        }

        /// <summary>
        /// When an enabled component is destroyed, Unity runs OnDisable first, so the handlers
        /// above are already detached when this body starts.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[PDSStackUiDevice][OnDestroy][Enter]");

            // Stack UI is force-destroyed before isDestroy is set, so ForceDestroyAllStackUi still
            // sees isDestroy with its earlier value.
            ForceDestroyAllStackUi();

            isDestroy = true;

            // Only coroutines started on this MonoBehaviour are stopped, and any of them still
            // running end at their current yield without finishing.
            StopAllCoroutines();

            // Because the flag is reset here, the leave log below always reports false.
            selfPlayerJoinedRoom = false;

            // Clearing the unpublished GUID set leaves no entries behind after the stack UI is
            // destroyed.
            unpublishedUiGuids.Clear();

            Debug.Log("[PDSStackUiDevice][OnDestroy][Leave] selfPlayerJoinedRoom : " + selfPlayerJoinedRoom);
        }
    }
}
