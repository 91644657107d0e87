/*
 * Keeps the device's map of published content windows (publishedUis, keyed by window guid) in step
 * with event-bus messages, answers queries about it, and closes shared windows whose owners have
 * left the meeting. Publish and unpublish handlers add and remove map entries, taking windows from
 * the local contentWindows list, and the query handlers reply by raising matching return events.
 * When another player leaves, a single restartable coroutine waits for loading to settle and
 * collects ownerless windows into noOwnerWindowsMap. It then waits three more seconds and closes
 * those still without an online owner, and finally clears big screens that are marked as sharing
 * but have no published window on them. A player who joins before the close runs has their windows
 * dropped from noOwnerWindowsMap, so those windows stay open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.InstanceIO;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.TellemexPlusManager;
using VRMeeting.Events.UI.BroadcastApp;
using VRMeeting.Events.UI;
using VRMeeting.Events.UI.Dialog;
using VRMeeting.Events.TranslateUtility;
using VRMeeting.Events.YoutubeControl;
using VRMeeting.Events.TwoStageAuth;
using VRMeeting.Events.HostControl;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.PDSBigScreen;
using VRMeeting.Telemetry;

namespace VRMeeting.PDS
{
    public partial class PDSStackUiDevice : MonoBehaviour
    {
        #region event handler methods
        /*
          In case that the window ownerId has been changed (host request some one share content). 
          We can not rely on the ownerId store in local ContentWindow because the content stays at the instance back through networking.
          So we need to iterate all published ui to get the winds publihsed by given ownerId.
        */
        private void OnPDSQueryWindowByOwnerEvent(PDSQueryWindowByOwnerEvent inEvent)
        {
            // The owner is matched against the ownerId in each window's published data rather than
            // any other field, as the comment above explains.
            Debug.LogFormat("[PDSStackUiDevice][OnPDSQueryWindowByOwnerEvent][Enter] Query window owned by : {0}", inEvent.windowOwnerId);
            // With a null or empty map the method returns before raising any reply, so a listener
            // gets no PDSReturnWindowTransformInfoEvent at all. A non-empty map with no matching
            // owner still replies, with an empty array.
            if (null == publishedUis || publishedUis.Count <= 0)
            {
                Debug.LogFormat("[PDSStackUiDevice][OnPDSQueryWindowByOwnerEvent][Leave] No publishedUis");
               return;
            }
            List<Transform> tmpWindows = new List<Transform>();
            foreach (var pair in publishedUis)
            {
                // Entries with a null window or null published data are skipped rather than
                // compared, so they never appear in the result.
                if (null != pair.Value && null != pair.Value.MyPublishedContentWindowData)
                {
                    if (pair.Value.MyPublishedContentWindowData.ownerId == inEvent.windowOwnerId)
                    {
                        Debug.LogFormat("[PDSStackUiDevice][OnPDSQueryWindowByOwnerEvent] Got window : {0}", pair.Value.MyPublishedContentWindowData.guid);
                        tmpWindows.Add(pair.Value.transform);
                    }
                }
            }
            // The reply carries the transforms of every matching window. For example, two windows
            // owned by the queried id give a two-element array.
            EventBus.TriggerEvent(new PDSReturnWindowTransformInfoEvent(tmpWindows.ToArray()));
            Debug.LogFormat("[PDSStackUiDevice][OnPDSQueryWindowByOwnerEvent][Leave]");
        }
        /// <summary>
        /// Counts the windows in publishedUis whose owner id equals the local user's profile id and
        /// raises the count as a reply. The loop has no null or empty check on publishedUis, unlike
        /// the owner query above.
        /// </summary>
        private void OnPDSQuerySelfPublishedWindowNumEvent(PDSQuerySelfPublishedWindowNumEvent inEvent)
        {
            int returnValue = 0;
            foreach (var pair in publishedUis)
            {
                // While the local profile is null no window can match, so the reply is 0 rather
                // than being skipped.
                if (VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                {
                    if (null != pair.Value && null != pair.Value.MyPublishedContentWindowData)
                    {
                        if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == pair.Value.MyPublishedContentWindowData.ownerId)
                        {
                            returnValue++;
                        }
                    }
                }
            }
            EventBus.TriggerEvent(new PDSReturnSelfPublishedWindowNumEvent(returnValue));
        }

        /// <summary>
        /// Same count as the method above, restricted to the content types listed below.
        /// </summary>
        private void OnPDSQuerySelfStreamingPublishedWindowNumEvent(PDSQuerySelfStreamingPublishedWindowNumEvent inEvent)
        {
            int returnValue = 0;
            foreach (var pair in publishedUis)
            {
                if (VRMeetingDataManager.instance.UsersData.Me.Profile != null)
                {
                    if (null != pair.Value && null != pair.Value.MyPublishedContentWindowData)
                    {
                        if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == pair.Value.MyPublishedContentWindowData.ownerId)
                        {
                            // The comparison is exact and case-sensitive: only "ppt", "webpage"
                            // and "virtualdesktop" count. A "pdf" or "whiteboard" window owned by
                            // the local user adds nothing.
                            if (pair.Value.MyPublishedContentWindowData.contentType == "ppt" || pair.Value.MyPublishedContentWindowData.contentType == "webpage" || pair.Value.MyPublishedContentWindowData.contentType == "virtualdesktop")
                            {
                                returnValue++;
                            }
                        }
                    }
                }
            }
            EventBus.TriggerEvent(new PDSReturnSelfStreamingPublishedWindowNumEvent(returnValue));
        }

        /// <summary>
        /// Counts entries of contentWindows that can be cast to T and whose IsPublished flag equals
        /// inPublished. For example, with inPublished false, it counts the still-private windows of
        /// type T.
        /// </summary>
        private int CountWindowType<T>(bool inPublished) where T : PDS.UI.PDSUiStackObj
        {
            int ret = 0;
            for (int i = 0; i < contentWindows.Count; ++i)
            {
                // The 'as' cast yields null for windows of another type, which the null test then
                // skips.
                T win = contentWindows[i] as T;
                if (null != win && inPublished == win.IsPublished)
                {
                    ++ret;
                }
            }
            return ret;
        }


        /// <summary>
        /// Moves a local content window into publishedUis once its guid is reported as published,
        /// and shows the owner's name on that window's status bar.
        /// </summary>
        private void OnPDSPublishSelfWindowEvent(PDSPublishSelfWindowEvent inEvent)
        {
            Debug.LogFormat("[PDSStackUiDevice][OnPDSPublishSelfWindowEvent] guid : {0}", inEvent.guid);
            //In case the string is not null or empty
            if (!string.IsNullOrEmpty(inEvent.guid))
            {
                //Only do something if the guid is not in the map
                if (!publishedUis.ContainsKey(inEvent.guid))
                {
                    //iterate the content window to find the window that contain this guid
                    for (int i = 0; i < contentWindows.Count; ++i)
                    {
                        // Windows whose published data is still null cannot match, and the break
                        // stops at the first window carrying the guid. If no window matches, the
                        // map stays unchanged.
                        if (null != contentWindows[i].MyPublishedContentWindowData && inEvent.guid == contentWindows[i].MyPublishedContentWindowData.guid)
                        {
                            //If we find it, add it in the dictionary
                            publishedUis.Add(inEvent.guid, contentWindows[i]);
                            // The owner name comes from the window's own published data, set
                            // before this event is handled.
                            contentWindows[i].StatusBar.StatusBarView.SetOwnerName(contentWindows[i].MyPublishedContentWindowData.ownerName);
                            Debug.LogFormat("[PDSStackUiDevice][OnPDSPublishSelfWindowEvent] Add window guid : {0} to published UI", inEvent.guid);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the guid in unpublishedUiGuids and, if the window was published, reverts its
        /// status bar to private, announces its destruction and drops it from the map.
        /// </summary>
        private void OnPDSUnPublishSelfWindowEvent(PDSUnPublishSelfWindowEvent inEvent)
        {
            Debug.LogFormat("[PDSStackUiDevice][OnPDSUnPublishSelfWindowEvent] guid : {0}", inEvent.guid);
            //In case the string is not null or empty
            if (!string.IsNullOrEmpty(inEvent.guid))
            {
                // The guid is recorded even when it is not in publishedUis, and the Contains test
                // keeps it in the list at most once.
                if (!unpublishedUiGuids.Contains(inEvent.guid))
                {
                    unpublishedUiGuids.Add(inEvent.guid);
                }

                //Only do something if the ui is published
                if (publishedUis.ContainsKey(inEvent.guid))
                {
                    // A map entry whose window is null skips the status-bar call but is still
                    // announced and removed below.
                    if (null != publishedUis[inEvent.guid])
                    {
                        publishedUis[inEvent.guid].StatusBar.StatusBarView.SetOwnerToPrivate();
                    }

                    // The destroy event is raised before the entry is removed, so the guid is
                    // still in publishedUis when the event goes out.
                    EventBus.TriggerEvent(new PDSDestroyPublishedWindowEvent(inEvent.guid));
                    publishedUis.Remove(inEvent.guid);
                    Debug.LogFormat("[PDSStackUiDevice][OnPDSUnPublishSelfWindowEvent] Remove window guid : {0} from published UI", inEvent.guid);
                }
            }
        }
        /// <summary>
        /// Clears the IsFocus flag on every panel and content window other than the target. The
        /// target's own flag is not set here.
        /// </summary>
        private void OnPDSSetFocusUiEvent(PDSSetFocusUiEvent inEvent)
        {
            // A null target returns before either loop, so no focus flags change.
            if(null == inEvent.targetUiObj)
            {
                Debug.LogFormat("[PDSStackUiDevice][OnPDSSetFocusUiEvent] targetUiObj is null");
                return;
            }
            Debug.LogFormat("[PDSStackUiDevice][OnPDSSetFocusUiEvent][Enter] focus go : {0}", inEvent.targetUiObj.gameObject.GetInstanceID());
            // Objects are compared by GameObject instance ID, so only the target's own GameObject
            // keeps its current focus state.
            for (int i = 0; i < panels.Count; ++i)
            {
                //If the panel is not focused UI
                if (null != panels[i] && inEvent.targetUiObj.gameObject.GetInstanceID() != panels[i].gameObject.GetInstanceID())
                {
                    panels[i].IsFocus = false;
                }
            }
            for (int i = 0; i < contentWindows.Count; ++i)
            {
                if (null != contentWindows[i] && inEvent.targetUiObj.gameObject.GetInstanceID() != contentWindows[i].gameObject.GetInstanceID())
                {
                    contentWindows[i].IsFocus = false;
                }
            }
            Debug.LogFormat("[PDSStackUiDevice][OnPDSSetFocusUiEvent][Leave]");
        }

        /// <summary>
        /// Hands the clearing work to GetContentWindowsData, passing
        /// OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow as the callback it receives.
        /// </summary>
        private void OnPDSForcedClearAllPublishContentWindowEvent(PDSForcedClearAllPublishContentWindowEvent inEvent)
        {
            Debug.LogFormat("[PDSStackUiDevice][OnPDSForcedClearAllPublishContentWindowEvent][Enter]");
            GetContentWindowsData(OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow);
            Debug.LogFormat("[PDSStackUiDevice][OnPDSForcedClearAllPublishContentWindowEvent][Leave]");
        }

        /// <summary>
        /// Applies another user's move and zoom values to the local copy of a published window,
        /// looked up by guid.
        /// </summary>
        private void OnVRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent(VRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent inEvent)
        {
            Debug.LogFormat("[PDSStackUiDevice][OnVRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent]");
            if (publishedUis.ContainsKey(inEvent.guid))
            {
                publishedUis[inEvent.guid].UpdateContentImageZoomAndMovement(inEvent.x, inEvent.y, inEvent.scaleX, inEvent.scaleY);
            }
            else
            {
                // An unknown guid is only logged. The update is dropped and the window is not
                // created or fetched here.
                Debug.LogErrorFormat("[PDSStackUiDevice][OnVRMeetingMultiplayerPDSContentWindowUpdateImageMoveZoomEvent] Other user tried to update window guid : {0} but it cannot be found in local", inEvent.guid);
            }
        }

        /// <summary>
        /// Stores the host's share-lock request in hostControlLockSharing. Nothing else happens
        /// here.
        /// </summary>
        private void OnHostControlBeRequestedToLockShareEvent(HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.LogFormat("[PDSStackUiDevice][OnHostControlBeRequestedToLockShareEvent] lock : {0}", inEvent.isLock);
            hostControlLockSharing = inEvent.isLock;
        }

        /// <summary>
        /// Cancels a pending force close for a player who returns: every noOwnerWindowsMap entry
        /// whose owner id equals the joining user's id is removed.
        /// </summary>
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent inEvent)
        {
            Debug.LogFormat("[PDSStackUiDevice][OnOtherPlayerJoinedRoom] Other user joined room, check if any window in the \"ready to force close\" list was owned by the new joined user, if yes, remove the window");

            // The keys are collected first and removed in a second loop, because removing from a
            // Dictionary while enumerating it with foreach throws InvalidOperationException.
            List<string> removeWinList = new List<string>();
            removeWinList.Clear();
            foreach (var pair in noOwnerWindowsMap)
            {
                if(pair.Value == inEvent.userId)
                {
                    removeWinList.Add(pair.Key);
                }
            }

            for(int i=0; i<removeWinList.Count; i++)
            {
                if(noOwnerWindowsMap.ContainsKey(removeWinList[i]))
                {
                    Debug.LogFormat("[PDSStackUiDevice][OnOtherPlayerJoinedRoom] User re-join room, and the user has published window in no owner window list, need to remove it, win guid : {0}", removeWinList[i]);
                    noOwnerWindowsMap.Remove(removeWinList[i]);
                }
            }
        }

        /// <summary>
        /// When another player leaves, schedules the ownerless-window search, but only once the
        /// local player has joined the room.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent inEvent)
        {
            Debug.LogFormat("[PDSStackUiDevice][OnOtherPlayerLeftRoom] Some one left the room, user :{0}, help to check the published windows were closed or not", inEvent.user.Profile.Id);
            Debug.LogFormat("[PDSStackUiDevice][OnOtherPlayerLeftRoom] selfPlayerJoinedRoom : {0}", selfPlayerJoinedRoom);
            if(selfPlayerJoinedRoom)
            {
                // UnityEngine.Random.Range with float bounds picks a delay between 5 and 8
                // seconds, so the delay differs from call to call.
                float waitTimer = Random.Range(5.0f, 8.0f);
                StartToSearchNoOwnerPublishedWindows(waitTimer);
            }
        }

        private void OnPDSRetrievePublishedWindowEvent(PDSRetrievePublishedWindowEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPublishedWindowEvent(publishedUis));
        }

        private void OnPDSRetrieveContentWindowsEvent(PDSRetrieveContentWindowsEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnContentWindowsEvent(contentWindows));
        }
        #endregion

        #region general methods
        /// <summary>
        /// Starts the ownerless-window search, first stopping any search already running, so at
        /// most one search runs at a time. Another leave during the wait restarts all delays from
        /// zero.
        /// </summary>
        private void StartToSearchNoOwnerPublishedWindows(float inDelay = 10.0f)
        {
            Debug.LogFormat("[PDSStackUiDevice][StartToSearchNoOwnerPublishedWindows][Enter]");
            if(null != searchNoOwnerPublishedWindowsCoroutine)
            {
                StopCoroutine(searchNoOwnerPublishedWindowsCoroutine);
            }
            // The handle is kept so that a later call, or other code holding it, can stop this
            // coroutine.
            searchNoOwnerPublishedWindowsCoroutine = StartCoroutine(SearchNoOwnerPublishedWindows(inDelay));
            Debug.LogFormat("[PDSStackUiDevice][StartToSearchNoOwnerPublishedWindows][Leave]");
        }

        /// <summary>
        /// Waits for loading to settle, picks up ownerless windows, closes them after three seconds
        /// and then clears empty big screens. Each wait is bounded, so the search runs even if a
        /// flag never changes. With inDelay 8 the longest path is 10 + 5 + 8 + 3 = 26 seconds.
        /// </summary>
        private IEnumerator SearchNoOwnerPublishedWindows(float inDelay)
        {
            Debug.LogFormat("[PDSStackUiDevice][SearchNoOwnerPublishedWindows] isGettingAndCreatingPublishedWins : {0}", isGettingAndCreatingPublishedWins);
            float timer = 0.0f;
            // The first wait lasts up to 10 seconds while published windows are still being
            // fetched and created. Unscaled time keeps these waits independent of Time.timeScale.
            while (isGettingAndCreatingPublishedWins && timer < 10.0f)
            {
                timer += Time.unscaledDeltaTime;
                yield return null;
            }

            timer = 0.0f;
            // The second wait lasts up to 5 seconds for big-screen data to finish loading.
            while (!isGettingBigScreenDataComplete && timer < 5.0f)
            {
                timer += Time.unscaledDeltaTime;
                yield return null;
            }

            timer = 0.0f;
            // The caller's delay is counted only after both waits above end.
            while (timer < inDelay)
            {
                timer += Time.unscaledDeltaTime;
                yield return null;
            }
            Debug.LogFormat("[PDSStackUiDevice][SearchNoOwnerPublishedWindows] Try to pick up no owner windows");

            // Lines from here to PickUpNoOwnerWindows only log the online users, the room's
            // permanent-window flag and the meeting type. No decision depends on them.
            var tmpUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            if (null != tmpUsers)
            {
                for (int i = 0; i < tmpUsers.Length; i++)
                {
                    if (null != tmpUsers[i])
                    {
                        Debug.LogFormat("[PDSStackUiDevice][SearchNoOwnerPublishedWindows] user id : {0}", tmpUsers[i].Profile.Id);
                    }
                }
            }
            Debug.LogFormat("[PDSStackUiDevice][SearchNoOwnerPublishedWindows] permanent : {0}", VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows);
            Debug.LogFormat("[PDSStackUiDevice][SearchNoOwnerPublishedWindows] org meeting room type : {0}", CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingType(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token));
            
            PickUpNoOwnerWindows();
            // The three-second wait gives a returning owner time to be removed from
            // noOwnerWindowsMap by OnOtherPlayerJoinedRoom before anything is closed.
            if (noOwnerWindowsMap.Count > 0)
            {
                Debug.LogFormat("[PDSStackUiDevice][SearchNoOwnerPublishedWindows] Has No owner window(s), count : {0}", noOwnerWindowsMap.Count);
                yield return new WaitForSeconds(3.0f);
                ForceCloseNoOwnerPublishedWindows();
            }
            // The big-screen check runs whether or not any window was closed.
            CheckAndClearNoWindowBigScreenPresenter();
        }

        /// <summary>
        /// Rebuilds noOwnerWindowsMap from scratch as guid to owner id, for each published window
        /// that may be cleared and whose owner is not online.
        /// </summary>
        private void PickUpNoOwnerWindows()
        {
            noOwnerWindowsMap.Clear();
            foreach (var pair in publishedUis)
            {
                if(null != pair.Value)
                {
                    // Windows for which IsAbleToClearIfOwnerOffline, given the content type and
                    // the room-creator flag, returns false are skipped and never closed by this
                    // search.
                    if(!IsAbleToClearIfOwnerOffline(pair.Value.MyPublishedContentWindowData.contentType, pair.Value.MyPublishedContentWindowData.isPublishedByRoomCreator))
                    {
                        Debug.LogFormat("[PDSStackUiDevice][PickUpNoOwnerWindows] window : {0} is published by room creator, do not clear it", pair.Key);
                        continue;
                    }

                    // IsPublishedWindowOwnerOnline also returns false for a window with missing
                    // data or an empty ownerId, so such windows are added as ownerless.
                    if(!IsPublishedWindowOwnerOnline(pair.Key))
                    {
                        Debug.LogFormat("[PDSStackUiDevice][PickUpNoOwnerWindows] No owner window : {0}, owner : {1}", pair.Key, pair.Value.MyPublishedContentWindowData.ownerId);
                        noOwnerWindowsMap.Add(pair.Key, pair.Value.MyPublishedContentWindowData.ownerId);
                    }
                }
            }
        }

        /// <summary>
        /// Closes each window still listed in noOwnerWindowsMap, raising a stop-receiving telemetry
        /// event for its content type, then empties the map.
        /// </summary>
        private void ForceCloseNoOwnerPublishedWindows()
        {
            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows][Enter]");
            foreach (var pair in noOwnerWindowsMap)
            {
                // Guids already removed from publishedUis during the wait, for example by an
                // unpublish, are skipped.
                if (publishedUis.ContainsKey(pair.Key))
                {
                    Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] Trying to close window GUID : {0}", pair.Key);
                    /*
                        * Therea are circumstances that some window didn't recover well but owner is online
                        * OffLine user master can clear the window and its guid was saved ar map
                        * Owner back online
                        * The window is cross screeing and can't be clear.
                        */
                    bool shouldClear = true;
                    if(null != publishedUis[pair.Key].MyPublishedContentWindowData)
                    {
                        Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] Window owner : {0}", publishedUis[pair.Key].MyPublishedContentWindowData.ownerId);
                        // The owner is checked again at closing time, because the owner may have
                        // come back online since the map was built.
                        var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(publishedUis[pair.Key].MyPublishedContentWindowData.ownerId);
                        if (null != user)
                        {
                            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] Owner is online, don't clear this window");
                            shouldClear = false;
                        }
                    }
                    
                    if(shouldClear)
                    {
                        Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] Close window GUID : {0}", pair.Key);
                        var win = publishedUis[pair.Key];
                        // The first controller component found decides the telemetry category and
                        // file type, tested in this order. A window with none of these components
                        // gets no telemetry event but is still closed.
                        if (win.GetComponent<PDSContentWindowVirtualDesktopMenuController>())
                        {
                            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] TelemetryStopReceivingContentEvent, FileType.VirtualDesktop: {0}", pair.Key);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.VirtualDesktop, FileType.VirtualDesktop, pair.Key));
                        }
                        else if (win.GetComponent<PDSContentWindowMovMenuController>())
                        {
                            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] TelemetryStopReceivingContentEvent, FileType.Movie: {0}", pair.Key);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.Movie, pair.Key));
                        }
                        else if (win.GetComponent<PDSContentWindowPicMenuController>())
                        {
                            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] TelemetryStopReceivingContentEvent, FileType.Picture: {0}", pair.Key);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.Picture, pair.Key));
                        }
                        else if (win.GetComponent<PDSContentWindowPptMenuController>())
                        {
                            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] TelemetryStopReceivingContentEvent, FileType.PowerPoint: {0}", pair.Key);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.PowerPoint, pair.Key));
                        }
                        else if (win.GetComponent<PDSContentWindowPdfMenuController>())
                        {
                            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] TelemetryStopReceivingContentEvent, FileType.Pdf: {0}", pair.Key);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.Pdf, pair.Key));
                        }
                        else if (win.GetComponent<PDSContentWindowWebPageMenuController>())
                        {
                            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] TelemetryStopReceivingContentEvent, FileType.Webpage: {0}", pair.Key);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.WebNonVideo, FileType.Webpage, pair.Key));
                        }
                        else if (win.GetComponent<PDSContentWindowWhiteboardController>())
                        {
                            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows] TelemetryStopReceivingContentEvent, FileType.Whiteboard: {0}", pair.Key);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.Whiteboard, FileType.Whiteboard, pair.Key));
                        }
                        // Closing goes through the status bar's close-button handler, the same
                        // path a user click takes.
                        publishedUis[pair.Key].StatusBar.OnCloseBtnClick();
                    }
                }
            }
            // The map is emptied even for entries that were skipped or kept open, so each search
            // starts from an empty map.
            noOwnerWindowsMap.Clear();
            Debug.LogFormat("[PDSStackUiDevice][ForceCloseNoOwnerPublishedWindows][Leave]");
        }

        /// <summary>
        /// For each big screen that reports sharing, looks for a published window lying on that
        /// screen's slot. If none is found, asks the web service to clear that screen's presenter.
        /// </summary>
        private void CheckAndClearNoWindowBigScreenPresenter()
        {
            Debug.LogFormat("[PDSStackUiDevice][CheckAndClearNoWindowBigScreenPresenter][Enter]");
            int bigScreenNumber = PDSBigScreen.VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();
            for (int i = 0; i < bigScreenNumber; i++)
            {
                if(PDSBigScreen.VRMeetingPDSBigScreenManager.instance.IsBigScreenSharing(i))
                {
                    bool hasWindowOnIt = false;
                    Debug.LogFormat("[PDSStackUiDevice][CheckAndClearNoWindowBigScreenPresenter] Big screen : {0} is sharing, pos : {1}, rot : {2} , scl : {3}",
                        i,
                        PDSBigScreen.VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(i).position,
                        PDSBigScreen.VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(i).eulerAngles,
                        PDSBigScreen.VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(i).localScale);

                    foreach (var pair in publishedUis)
                    {
                        Debug.LogFormat("[PDSStackUiDevice][CheckAndClearNoWindowBigScreenPresenter] win : {0}, win pos : {1}, rot : {2}, scl : {3}", pair.Key, pair.Value.transform.position, pair.Value.transform.eulerAngles, pair.Value.transform.localScale);
                        // A window counts as on the slot only when all three differences are under
                        // 0.1. Squared position distance under 0.1 means closer than about 0.316
                        // units, the angle test uses EulerAngleSqrDiff in degrees, and scale uses
                        // the squared vector difference.
                        if (((pair.Value.transform.position - PDSBigScreen.VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(i).position).sqrMagnitude < 0.1f) &&
                            (EulerAngleSqrDiff(pair.Value.transform.eulerAngles, PDSBigScreen.VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(i).eulerAngles) < 0.1f) &&
                            ((pair.Value.transform.localScale - PDSBigScreen.VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(i).localScale).sqrMagnitude < 0.1f))
                        {
                            Debug.LogFormat("[PDSStackUiDevice][CheckAndClearNoWindowBigScreenPresenter] window : {0} is on big screen : {1}", pair.Value.MyPublishedContentWindowData.guid, i);
                            hasWindowOnIt = true;
                        }
                    }

                    if(!hasWindowOnIt)
                    {
                        Debug.LogFormat("[PDSStackUiDevice][CheckAndClearNoWindowBigScreenPresenter] Big screen : {0} is sharing, but no window at the same position, try to clear big screen", i);
                        VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                        // An empty presenterId and presenterName together with this screen index
                        // form the clear request for that screen.
                        VRMeeting.Session.UpdateContentRoomPresenterDataScreens data = new VRMeeting.Session.UpdateContentRoomPresenterDataScreens();
                        data.version = Version.GetFullVersion();
                        data.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                        data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                        data.presenterId = "";
                        data.presenterName = "";
                        data.screenIndex = i;
                        // On success the uncast message uses the screen index returned in the
                        // response, and is sent only if both manager instances still exist when
                        // the callback runs.
                        helper.SetContentRoomPresenterDataScreensRequest(data, (VRMeeting.Session.PresenterAndWebViewOwnerData inData) =>
                        {
                            if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
                            {
                                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendUnCastPDSScreenWithScreenIndexMessage(inData.screenIndex);
                            }
                        }, (string inErr) =>
                        {
                            // A failed request is only logged, and the screen stays marked as
                            // sharing.
                            Debug.LogErrorFormat("[PDSStackUiDevice][CheckAndClearNoWindowBigScreenPresenter] Err : {0}", inErr);
                        }, false);
                    }
                }
                else
                {
                    Debug.LogFormat("[PDSStackUiDevice][CheckAndClearNoWindowBigScreenPresenter] Big screen : {0} is not sharing", i);
                }
            }
        }

        /// <summary>
        /// Returns the squared length of the per-axis angle differences, each wrapped by
        /// Mathf.DeltaAngle into the range -180 to 180 degrees. For example, y angles of 359 and 1
        /// give a difference of -2, which squares to 4, not 358 squared.
        /// </summary>
        private static float EulerAngleSqrDiff(Vector3 inA, Vector3 inB)
        {
            return new Vector3(Mathf.DeltaAngle(inB.x, inA.x), Mathf.DeltaAngle(inB.y, inA.y), Mathf.DeltaAngle(inB.z, inA.z)).sqrMagnitude;
        }

        /// <summary>
        /// Returns true when the window's owner is the local user or is found among the online
        /// users. A missing guid, a null window, null data or an empty ownerId all return false.
        /// </summary>
        private bool IsPublishedWindowOwnerOnline(string inWinGuid)
        {
            if (publishedUis.ContainsKey(inWinGuid))
            {
                var win = publishedUis[inWinGuid];
                if (null != win && null != win.MyPublishedContentWindowData && !string.IsNullOrEmpty(win.MyPublishedContentWindowData.ownerId))
                {
                    //Special case. self is the owner but we can not find self in online users.
                    if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == win.MyPublishedContentWindowData.ownerId)
                    {
                        Debug.LogFormat("[PDSStackUiDevice][IsPublishedWindowOwnerOnline] The window : {0} is owned by self", win.MyPublishedContentWindowData.guid);
                        return true;
                    }

                    // GetOnlineUser returning null is treated as the owner being offline.
                    var owner = VRMeetingDataManager.instance.UsersData.GetOnlineUser(win.MyPublishedContentWindowData.ownerId);
                    if (null != owner)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Starts the casted-big-screen search with the same stop-then-restart pattern as
        /// StartToSearchNoOwnerPublishedWindows, keeping a separate coroutine handle so the two
        /// searches do not cancel each other.
        /// </summary>
        private void SearchNoOwnerCastedBigScreensAndClear(float inDelay = 10.0f)
        {
            Debug.LogFormat("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClear][Enter]");
            if(null != searchNoOwnerCastedBigScreensAndClearCoroutine)
            {
                StopCoroutine(searchNoOwnerCastedBigScreensAndClearCoroutine);
            }
            searchNoOwnerCastedBigScreensAndClearCoroutine = StartCoroutine(SearchNoOwnerCastedBigScreensAndClearCoroutine(inDelay));
            Debug.LogFormat("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClear][Leave]");
        }
        #endregion
    }
}
