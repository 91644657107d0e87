/*
 * Tracks whether the meeting client is blocked waiting on a web request, by turning request,
 * completion and error events from the shared event bus into one WaitForRequestEvent. Each start
 * event (sharing, opening, closing or uploading files, clearing the room, file lists, presenter
 * and PDF status saves, big-screen data, table sharing, joining a room) re-raises
 * WaitForRequestEvent with true, and each matching complete or error event re-raises it with
 * false, some of them forwarding the event's msg. This component also listens for
 * WaitForRequestEvent, and OnWaitForRequest is the only place that writes isWaitingForRequest,
 * which other code reads through IsWaitingForRequest on the static instance. Two more flags track
 * a file close in progress and a room join whose wait ends on the first Draw3D state result or
 * error. Handlers are subscribed only between OnEnable and OnDisable.
 */
using UnityEngine;

namespace VRMeeting
{
    public class VRMeetingWebProtectManager : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance, filled lazily by the instance getter; it stays null until first
        /// read and is searched for again whenever Unity reports the cached object as destroyed.
        /// </summary>
        private static VRMeetingWebProtectManager webProtectManager = null; //Static instance, for singleton principle
        
        /// <summary>
        /// Static singleton property
        /// </summary>
        public static VRMeetingWebProtectManager instance
        {
            // Resolves the component on first read rather than at startup; nothing else in the
            // class assigns the cached field.
            get
            {
                // Unity's overloaded boolean test treats both a null reference and a destroyed
                // component as false, so a stale reference left after its object is destroyed
                // triggers a fresh search.
                if (!webProtectManager)
                {
                    // FindObjectOfType returns the first active loaded object of this type; while
                    // none exists, every read of the property repeats the search.
                    webProtectManager = FindObjectOfType(typeof(VRMeetingWebProtectManager)) as VRMeetingWebProtectManager;

                    // Logging only: the getter still returns null in this case, so callers must
                    // handle a missing manager.
                    if (!webProtectManager)
                    {
                        Debug.LogError("There need to be one active VRMeetingWebProtectManager script on a GameObject in your scene.");
                    }
                }

                return webProtectManager;
            }
        }
        /// <summary>
        /// True between a WaitForRequestEvent(true) and the next WaitForRequestEvent(false)
        /// received while enabled. It is one boolean, not a count, so with two overlapping requests
        /// the first completion or error to arrive clears it while the other is still pending.
        /// </summary>
        private bool isWaitingForRequest = false;
        public bool IsWaitingForRequest
        {
            get { return isWaitingForRequest; }
        }

        /// <summary>
        /// Set only by CloseFileRequestEvent and cleared by either the close completion or the
        /// close error event, letting callers tell a file close apart from other kinds of waits.
        /// </summary>
        private bool isClosingFile = false;
        public bool IsClosingFile
        {
            get { return isClosingFile; }
        }

        #region MonoBehavior
        /// <summary>
        /// Subscribes every handler below. Each StartListeningEvent here has a matching
        /// StopListeningEvent in OnDisable with the same delegate; keep the two lists in step when
        /// adding an event so that disabling removes exactly what enabling added.
        /// </summary>
        void OnEnable()
        {
            // File Events
            CommonComponent.EventBus.StartListeningEvent<Events.UI.WaitForRequestEvent>(OnWaitForRequest);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.RequestPptPageEvent>(OnRequestPptPage);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.PptStatusCompleteEvent>(OnPptStatusComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.PdfStatusCompleteEvent>(OnPdfStatusComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.ShareFileRequestEvent>(OnShareFileRequest);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.FileRequestErrorEvent>(OnFileRequestError);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.ShareFileCompleteEvent>(OnShareFileComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.OpenFileRequestEvent>(OnOpenFileRequest);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.OpenFileCompleteEvent>(OnOpenFileComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.CloseFileRequestEvent>(OnCloseFileRequest);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.CloseFileCompleteEvent>(OnCloseFileComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.CloseFileRequestErrorEvent>(OnCloseFileRequestError);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.UploadStartEvent>(OnUploadStart);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.UploadCompleteEvent>(OnUploadComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.UploadErrorEvent>(OnUploadError);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.ClearRoomRequestEvent>(OnClearRoomRequest);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.ClearRoomCompleteEvent>(OnClearRoomComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.ClearRoomRequestErrorEvent>(OnClearClearRoomRequestError);
            CommonComponent.EventBus.StartListeningEvent<Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            CommonComponent.EventBus.StartListeningEvent<Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            CommonComponent.EventBus.StartListeningEvent<Events.Draw3D.GetDraw3DStateResultEvent>(OnGetDraw3DState);
            CommonComponent.EventBus.StartListeningEvent<Events.Draw3D.Draw3DErrorEvent>(OnGetDraw3DStateError);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.FileListRequestEvent>(OnFileListRequest);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.FileListRequestCompleteEvent>(OnFileListRequestComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.FileListRequestErrorEvent>(OnFileListRequestError);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.SavePresenterRequestEvent>(OnSavePresenterRequest);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.SavePresenterRequestCompleteEvent>(OnSavePresenterRequestComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.SavePresenterRequestErrorEvent>(OnSavePresenterRequestError);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.UpdatePdfStatusRequestEvent>(OnUpdatePdfStatusRequest);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.UpdatePdfStatusRequestCompleteEvent>(OnUpdatePdfStatusRequestComplete);
            CommonComponent.EventBus.StartListeningEvent<Events.UI.UpdatePdfStatusRequestErrorEvent>(OnUpdatePdfStatusRequestError);
            CommonComponent.EventBus.StartListeningEvent<SaveBigScreenDataRequestEvent>(OnSaveBigScreenDataRequest);
            CommonComponent.EventBus.StartListeningEvent<SaveBigScreenDataRequestCompleteEvent>(OnSaveBigScreenDataRequestComplete);
            CommonComponent.EventBus.StartListeningEvent<SaveBigScreenDataRequestErrorEvent>(OnSaveBigScreenDataRequestError);
            // Table Events
            CommonComponent.EventBus.StartListeningEvent<Events.TableEvents.RequestShareTableEvent>(OnRequestShareTableStart);
            CommonComponent.EventBus.StartListeningEvent<Events.TableEvents.RequestShareTableSucceedEvent>(OnRequestShareTableSucceed);
            CommonComponent.EventBus.StartListeningEvent<Events.TableEvents.RequestShareTableFailEvent>(OnRequestShareTableFail);
        }

        /// <summary>
        /// Removes the delegates registered in OnEnable. Events raised while disabled are not seen
        /// here, so the three flags keep whatever values they had when the component was disabled.
        /// </summary>
        void OnDisable()
        {
            // File Events
            CommonComponent.EventBus.StopListeningEvent<Events.UI.WaitForRequestEvent>(OnWaitForRequest);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.RequestPptPageEvent>(OnRequestPptPage);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.PptStatusCompleteEvent>(OnPptStatusComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.PdfStatusCompleteEvent>(OnPdfStatusComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.ShareFileRequestEvent>(OnShareFileRequest);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.FileRequestErrorEvent>(OnFileRequestError);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.ShareFileCompleteEvent>(OnShareFileComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.OpenFileRequestEvent>(OnOpenFileRequest);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.OpenFileCompleteEvent>(OnOpenFileComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.CloseFileRequestEvent>(OnCloseFileRequest);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.CloseFileCompleteEvent>(OnCloseFileComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.CloseFileRequestErrorEvent>(OnCloseFileRequestError);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.UploadStartEvent>(OnUploadStart);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.UploadCompleteEvent>(OnUploadComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.UploadErrorEvent>(OnUploadError);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.ClearRoomRequestEvent>(OnClearRoomRequest);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.ClearRoomCompleteEvent>(OnClearRoomComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.ClearRoomRequestErrorEvent>(OnClearClearRoomRequestError);
            CommonComponent.EventBus.StopListeningEvent<Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            CommonComponent.EventBus.StopListeningEvent<Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            CommonComponent.EventBus.StopListeningEvent<Events.Draw3D.GetDraw3DStateResultEvent>(OnGetDraw3DState);
            CommonComponent.EventBus.StopListeningEvent<Events.Draw3D.Draw3DErrorEvent>(OnGetDraw3DStateError);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.FileListRequestEvent>(OnFileListRequest);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.FileListRequestCompleteEvent>(OnFileListRequestComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.FileListRequestErrorEvent>(OnFileListRequestError);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.SavePresenterRequestEvent>(OnSavePresenterRequest);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.SavePresenterRequestCompleteEvent>(OnSavePresenterRequestComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.SavePresenterRequestErrorEvent>(OnSavePresenterRequestError);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.UpdatePdfStatusRequestEvent>(OnUpdatePdfStatusRequest);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.UpdatePdfStatusRequestCompleteEvent>(OnUpdatePdfStatusRequestComplete);
            CommonComponent.EventBus.StopListeningEvent<Events.UI.UpdatePdfStatusRequestErrorEvent>(OnUpdatePdfStatusRequestError);
            CommonComponent.EventBus.StopListeningEvent<SaveBigScreenDataRequestEvent>(OnSaveBigScreenDataRequest);
            CommonComponent.EventBus.StopListeningEvent<SaveBigScreenDataRequestCompleteEvent>(OnSaveBigScreenDataRequestComplete);
            CommonComponent.EventBus.StopListeningEvent<SaveBigScreenDataRequestErrorEvent>(OnSaveBigScreenDataRequestError);
            // Table Events
            CommonComponent.EventBus.StopListeningEvent<Events.TableEvents.RequestShareTableEvent>(OnRequestShareTableStart);
            CommonComponent.EventBus.StopListeningEvent<Events.TableEvents.RequestShareTableSucceedEvent>(OnRequestShareTableSucceed);
            CommonComponent.EventBus.StopListeningEvent<Events.TableEvents.RequestShareTableFailEvent>(OnRequestShareTableFail);
        }

        #endregion

        #region File Related
        /// <summary>
        /// Sole writer of isWaitingForRequest. Every other handler in this class signals through
        /// the bus and depends on this subscription to bring the change back into the flag;
        /// WaitForRequestEvent raised by any other code sets it the same way.
        /// </summary>
        private void OnWaitForRequest(Events.UI.WaitForRequestEvent theEvent)
        {
            Debug.Log("[VRMeetingWebProtectManager] OnWaitForRequest " + theEvent.startWaiting.ToString());
            // Copies the requested state directly, so repeated true events or repeated false
            // events have no extra effect, and a false event with no earlier true simply leaves
            // the flag false.
            isWaitingForRequest = theEvent.startWaiting;
        }

        /// <summary>
        /// A PPT page request starts the wait; OnPptStatusComplete below is the handler that ends
        /// it.
        /// </summary>
        private void OnRequestPptPage(Events.UI.RequestPptPageEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true));
        }

        private void OnPptStatusComplete(Events.UI.PptStatusCompleteEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        /// <summary>
        /// PDF status completion ends the wait the same way as the PPT case, passing no message.
        /// </summary>
        private void OnPdfStatusComplete(Events.UI.PdfStatusCompleteEvent inEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        private void OnShareFileRequest(Events.UI.ShareFileRequestEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true));
        }

        /// <summary>
        /// A shared failure path for file requests that clears the wait whichever request started
        /// it, since no per-request state is kept.
        /// </summary>
        private void OnFileRequestError(Events.UI.FileRequestErrorEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        private void OnShareFileComplete(Events.UI.ShareFileCompleteEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        /// <summary>
        /// Open requests forward the event's msg as the second argument of the wait event; the open
        /// completion below ends the wait without one.
        /// </summary>
        private void OnOpenFileRequest(Events.UI.OpenFileRequestEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true, theEvent.msg));
        }

        private void OnOpenFileComplete(Events.UI.OpenFileCompleteEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        /// <summary>
        /// isClosingFile is set before the wait event is raised, so if the bus delivers
        /// synchronously, listeners reacting to that event already see the close in progress.
        /// </summary>
        private void OnCloseFileRequest(Events.UI.CloseFileRequestEvent theEvent)
        {
            isClosingFile = true;
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true, theEvent.msg));
        }

        /// <summary>
        /// Close success and close failure both clear isClosingFile and end the wait, each
        /// forwarding its own msg. A close that never receives either event leaves both flags set.
        /// </summary>
        private void OnCloseFileComplete(Events.UI.CloseFileCompleteEvent theEvent)
        {
            isClosingFile = false;
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false, theEvent.msg));
        }

        private void OnCloseFileRequestError(Events.UI.CloseFileRequestErrorEvent theEvent)
        {
            isClosingFile = false;
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false, theEvent.msg));
        }

        /// <summary>
        /// Upload start, completion and error follow the same start/stop pattern, and all three
        /// pass their msg through.
        /// </summary>
        private void OnUploadStart(Events.UI.UploadStartEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true, theEvent.msg));
        }

        private void OnUploadComplete(Events.UI.UploadCompleteEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false, theEvent.msg));
        }

        private void OnUploadError(Events.UI.UploadErrorEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false, theEvent.msg));
        }

        /// <summary>
        /// Room clearing follows the same pattern; OnClearClearRoomRequestError below is the
        /// handler registered for ClearRoomRequestErrorEvent.
        /// </summary>
        private void OnClearRoomRequest(Events.UI.ClearRoomRequestEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true, theEvent.msg));
        }

        private void OnClearRoomComplete(Events.UI.ClearRoomCompleteEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false, theEvent.msg));
        }

        private void OnClearClearRoomRequestError(Events.UI.ClearRoomRequestErrorEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false, theEvent.msg));
        }

        /// <summary>
        /// Marks that a join or rejoin is waiting for its first Draw3D state reply. Without this
        /// gate, Draw3D results from later, unrelated requests would also end waits they did not
        /// start.
        /// </summary>
        private bool isHandlingJoinRoom = false;
        /// <summary>
        /// Joining starts a wait that, in this class, only the next Draw3D state result or Draw3D
        /// error ends.
        /// </summary>
        private void OnPlayerJoinedRoom(Events.Multiplayer.PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("VRMeetingWebProtectManager::OnPlayerJoinedRoom");
            isHandlingJoinRoom = true;
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true));
        }

        /// <summary>
        /// A rejoin is handled exactly like a first join, so it waits on the same Draw3D reply.
        /// </summary>
        private void OnPlayerReJoinedRoom(Events.Multiplayer.PlayerReJoinedRoomEvent theEvent)
        {
            Debug.Log("VRMeetingWebProtectManager::OnPlayerReJoinedRoom");
            isHandlingJoinRoom = true;
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true));
        }

        /// <summary>
        /// Ends the join wait on the first Draw3D state result and forwards theEvent.inData.data as
        /// the message.
        /// </summary>
        private void OnGetDraw3DState(Events.Draw3D.GetDraw3DStateResultEvent theEvent)
        {
            // Results that arrive when no join is pending are ignored, so any other wait in
            // progress is left untouched.
            if (!isHandlingJoinRoom)
                return;

            // Cleared before the event is raised, so a second result for the same join returns
            // early. Example: join, then result A ends the wait, then result B is ignored.
            isHandlingJoinRoom = false;
            Debug.Log("VRMeetingWebProtectManager::OnGetDraw3DState stop waiting");
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false, theEvent.inData.data));
        }

        /// <summary>
        /// Error counterpart of OnGetDraw3DState. A Draw3D error after a join also ends the wait,
        /// forwarding errorLog, so a failed state fetch does not leave the client waiting.
        /// </summary>
        private void OnGetDraw3DStateError(Events.Draw3D.Draw3DErrorEvent theEvent)
        {
            if (!isHandlingJoinRoom)
                return;

            isHandlingJoinRoom = false;
            Debug.Log("VRMeetingWebProtectManager::OnGetDraw3DState stop waiting");
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false, theEvent.errorLog));
        }

        /// <summary>
        /// File list, presenter save, PDF status update and big-screen data save requests each
        /// start a wait that their own complete or error event ends. None of these pass a message.
        /// </summary>
        private void OnFileListRequest(Events.UI.FileListRequestEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true));
        }

        private void OnFileListRequestComplete(Events.UI.FileListRequestCompleteEvent theEvent)
        {
            Debug.Log("[VRMeetingWebProtectManager] OnFileListRequestComplete");
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        private void OnFileListRequestError(Events.UI.FileListRequestErrorEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        private void OnSavePresenterRequest(Events.UI.SavePresenterRequestEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true));
        }

        private void OnSavePresenterRequestComplete(Events.UI.SavePresenterRequestCompleteEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        private void OnSavePresenterRequestError(Events.UI.SavePresenterRequestErrorEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        private void OnUpdatePdfStatusRequest(Events.UI.UpdatePdfStatusRequestEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true));
        }

        private void OnUpdatePdfStatusRequestComplete(Events.UI.UpdatePdfStatusRequestCompleteEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        private void OnUpdatePdfStatusRequestError(Events.UI.UpdatePdfStatusRequestErrorEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        /// <summary>
        /// The big-screen data events are referenced without the Events.UI prefix used above, and
        /// they are wired the same way in both OnEnable and OnDisable.
        /// </summary>
        private void OnSaveBigScreenDataRequest(SaveBigScreenDataRequestEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true));
        }

        private void OnSaveBigScreenDataRequestComplete(SaveBigScreenDataRequestCompleteEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        private void OnSaveBigScreenDataRequestError(SaveBigScreenDataRequestErrorEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }
        #endregion File Related

        #region Table Related
        /// <summary>
        /// Table sharing uses the same start, succeed and fail pairing; a failure clears the wait
        /// just as a success does.
        /// </summary>
        private void OnRequestShareTableStart(Events.TableEvents.RequestShareTableEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(true));
        }

        private void OnRequestShareTableSucceed(Events.TableEvents.RequestShareTableSucceedEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }

        private void OnRequestShareTableFail(Events.TableEvents.RequestShareTableFailEvent theEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.WaitForRequestEvent(false));
        }
        #endregion Table Related
    }
}
