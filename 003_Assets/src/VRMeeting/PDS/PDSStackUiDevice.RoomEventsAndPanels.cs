/*
 * Keeps this device's content windows and panels in line with room and network state.
 * Display-group events show or hide windows, pausing a playing movie window before it is hidden.
 * Join, rejoin and start-rejoin events stop or start the blocker coroutine in
 * showContentWindowsBlockerCoroutine, block every window and request content window data again.
 * Other handlers unpublish or close published windows, toggle one instance of each panel type, and
 * create content windows and place them on the UI stack. They share the contentWindows and panels
 * lists, the publishedUis dictionary, stackUiHandler and the selfPlayerJoinedRoom flag.
 */
using CommonComponent;
using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.SavedContents;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.PlacedObjects;
using static VRMeeting.Version;

namespace VRMeeting.PDS
{
    public partial class PDSStackUiDevice : MonoBehaviour
    {
        #region Room Display Group Related

        /// <summary>
        /// Handles a room-wide display group change by passing the event's group string straight to
        /// ShowHideWindowsBasedOnDisplayGroup.
        /// </summary>
        private void OnRoomDisplayGroupChanged(VRMeetingMultiplayerChangeRoomDisplayGroupEvent theEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnRoomDisplayGroupChanged)}][Enter]");

            ShowHideWindowsBasedOnDisplayGroup(theEvent.displayGroup);

            Debug.Log($"[PDSStackUiDevice][{nameof(OnRoomDisplayGroupChanged)}][Exit]");
        }

        /// <summary>
        /// Checks every content window against the room group with
        /// DisplayGroupUtil.ShouldShowObject(windowGroup, roomGroup) and toggles the window's
        /// GameObject. SetActive is called only when the active state actually changes. Null list
        /// entries are skipped.
        /// </summary>
        private void ShowHideWindowsBasedOnDisplayGroup(string roomDisplayGroupString)
        {
            contentWindows.ForEach((PDSContentWindowBaseController window) =>
            {
                if (window != null)
                {
                    if (DisplayGroupUtil.ShouldShowObject(window.MyPublishedContentWindowData.displayGroup, roomDisplayGroupString))
                    {
                        if (!window.gameObject.activeSelf)
                        {
                            window.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // A window that is already inactive is left untouched. Only a visible
                        // window goes through the pause-then-hide steps.
                        if (window.gameObject.activeSelf)
                        {
                            // The `as` cast gives null for any window that is not a movie menu
                            // controller, so only movie windows get the pause step.
                            PDSContentWindowMovMenuController controllerMov = window as PDSContentWindowMovMenuController;
                            if (controllerMov != null)
                            {
                                if (controllerMov.IsPlay)
                                {
                                    // A playing movie gets its play/pause button handler called
                                    // before its GameObject is deactivated, so playback is paused
                                    // rather than left running on a hidden window.
                                    controllerMov.OnPlayPauseBtnClicked();
                                }
                            }

                            window.gameObject.SetActive(false);
                        }
                    }
                }
            });
        }

        #endregion

        #region Window Display Group Related

        /// <summary>
        /// Updates the display group of every window whose published guid equals the event's
        /// windowGuid, then re-checks that window's visibility against the current room group taken
        /// from VRMeetingDataManager session data. If no guid matches, nothing changes.
        /// </summary>
        private void OnWindowDisplayGroupChanged(VRMeetingMultiplayerChangeWindowDisplayGroupEvent theEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnWindowDisplayGroupChanged)}][Enter]");

            contentWindows.ForEach((PDSContentWindowBaseController window) =>
            {
                if (window != null)
                {
                    if (window.MyPublishedContentWindowData.guid == theEvent.windowGuid)
                    {
                        Debug.Log($"[PDSStackUiDevice][{nameof(OnWindowDisplayGroupChanged)}] Change window (guid = {theEvent.windowGuid} display group as {theEvent.displayGroup}.");

                        // The new group is stored in the window's published data before the check.
                        // The check below, and later room-wide passes through
                        // ShowHideWindowsBasedOnDisplayGroup, therefore use the updated value.
                        window.MyPublishedContentWindowData.displayGroup = theEvent.displayGroup;

                        if (DisplayGroupUtil.ShouldShowObject(window.MyPublishedContentWindowData.displayGroup, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup))
                        {
                            if (!window.gameObject.activeSelf)
                            {
                                window.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            // This uses the same pause-then-hide sequence as the room-wide path.
                            if (window.gameObject.activeSelf)
                            {
                                PDSContentWindowMovMenuController controllerMov = window as PDSContentWindowMovMenuController;
                                if (controllerMov != null)
                                {
                                    if (controllerMov.IsPlay)
                                    {
                                        controllerMov.OnPlayPauseBtnClicked();
                                    }
                                }

                                window.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            });

            Debug.Log($"[PDSStackUiDevice][{nameof(OnWindowDisplayGroupChanged)}][Leave]");
        }

        #endregion

        #region Application Pause Event Handler
        /// <summary>
        /// Only the pause transition (inPause true) is broadcast as
        /// PDSStackUiDeviceApplicationPauseEvent. Resuming (false) is only logged.
        /// </summary>
        private void OnPDSContentWindowsApplicationPause(bool inPause)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnPDSContentWindowsApplicationPause)}] inPause : {inPause}");
            if (inPause)
            {
                EventBus.TriggerEvent(new PDSStackUiDeviceApplicationPauseEvent(inPause));
            }
        }
        #endregion

        #region On Player Join/Leave Events

        /// <summary>
        /// Rejoin flow: stops any blocker coroutine started by OnPlayerStartReJoiningRoomEvent,
        /// blocks all windows, requests content window data, and in the callback unblocks the
        /// windows and passes the response string to OnGetContentWindowDataRequestComplete.
        /// </summary>
        private void OnPlayerReJoinedRoomEvent(PlayerReJoinedRoomEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerReJoinedRoomEvent)}][Enter] User rejoined room, need to get published content windows data again");

            // If the coroutine was running, its handle is cleared and every window is unblocked
            // first. The blocker state is reset before it is set again in the loop below.
            if (showContentWindowsBlockerCoroutine != null)
            {
                StopCoroutine(showContentWindowsBlockerCoroutine);
                Debug.Log($"[PDSStackUiDevice] showContentWindowsBlockerCoroutine stop");
                showContentWindowsBlockerCoroutine = null;

                for (int i = 0; i < contentWindows.Count; i++)
                {
                    if (null != contentWindows[i])
                    {
                        contentWindows[i].SetBlockerActive(false, true);
                    }
                }
            }

            // Block all content windows, because here is the step before requesting for data
            for (int i = 0; i < contentWindows.Count; i++)
            {
                if (null != contentWindows[i])
                {
                    contentWindows[i].SetBlockerActive(true, true);
                }
            }

            // Get Content Window data first, then handle the window setup in call back
            GetContentWindowsData((string inStr) =>
            {
                // Unlock the windows now
                for (int i = 0; i < contentWindows.Count; i++)
                {
                    if (null != contentWindows[i])
                    {
                        contentWindows[i].SetBlockerActive(false, true);
                    }
                }
                // The blocker is cleared before the completion handler processes the response
                // string.
                OnGetContentWindowDataRequestComplete(inStr);
            });

            Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerReJoinedRoomEvent)}][Leave]");
        }

        /// <summary>
        /// Join flow: sets selfPlayerJoinedRoom when the local profile exists, then runs the same
        /// stop, unblock and block steps as the rejoin path. The fetched data goes to
        /// OnResumeGetContentWindowDataRequestComplete. This method does not unblock the windows
        /// after the request, unlike the rejoin path.
        /// </summary>
        private void OnPlayerJoinedRoomEvent(PlayerJoinedRoomEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerJoinedRoomEvent)}][Enter]");

            // Each level of the chain is null-checked. If any level is missing,
            // selfPlayerJoinedRoom keeps its previous value, but the blocking and the data request
            // below still run.
            if (null != VRMeetingDataManager.instance.UsersData && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerJoinedRoomEvent)}] My id : {VRMeetingDataManager.instance.UsersData.Me.Profile.Id}");

                selfPlayerJoinedRoom = true;
                Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerJoinedRoomEvent)}] selfPlayerJoinedRoom : {selfPlayerJoinedRoom}");
            }
            if (showContentWindowsBlockerCoroutine != null)
            {
                StopCoroutine(showContentWindowsBlockerCoroutine);
                Debug.Log($"[PDSStackUiDevice] showContentWindowsBlockerCoroutine stop");
                showContentWindowsBlockerCoroutine = null;

                for (int i = 0; i < contentWindows.Count; i++)
                {
                    if (null != contentWindows[i])
                    {
                        contentWindows[i].SetBlockerActive(false, true);
                    }
                }
            }

            // Block all content windows, because here is the step before requesting for data
            for (int i = 0; i < contentWindows.Count; i++)
            {
                if (null != contentWindows[i])
                {
                    contentWindows[i].SetBlockerActive(true, true);
                }
            }

            // Get Content Window data first, then handle the window setup in call back
            GetContentWindowsData(OnResumeGetContentWindowDataRequestComplete);

            Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerJoinedRoomEvent)}][Leave]");
        }

        private void OnPlayerLeftRoomEvent(PlayerLeftRoomEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerLeftRoomEvent)}][Enter]");

            // Leaving the room only clears the joined flag. Window and blocker state stay as they
            // are.
            selfPlayerJoinedRoom = false;

            Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerLeftRoomEvent)}][Leave] selfPlayerJoinedRoom : {selfPlayerJoinedRoom}");
        }

        /// <summary>
        /// Only one ShowContentWindowsBlocker coroutine runs at a time: a previous one is stopped
        /// before a new one starts. The handle is kept so the joined and rejoined handlers can stop
        /// it. Unlike those handlers, stopping the coroutine here does not unblock the windows.
        /// </summary>
        private void OnPlayerStartReJoiningRoomEvent(PlayerStartReJoiningRoomEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerStartReJoiningRoomEvent)}][Enter] Player try to re-join the room, block window operation");

            if (showContentWindowsBlockerCoroutine != null)
            {
                StopCoroutine(showContentWindowsBlockerCoroutine);
                Debug.Log($"[PDSStackUiDevice] showContentWindowsBlockerCoroutine stop");
                showContentWindowsBlockerCoroutine = null;
            }

            showContentWindowsBlockerCoroutine = StartCoroutine(ShowContentWindowsBlocker());
            Debug.Log($"[PDSStackUiDevice] showContentWindowsBlockerCoroutine start");

            Debug.Log($"[PDSStackUiDevice][{nameof(OnPlayerStartReJoiningRoomEvent)}][Leave]");
        }

        #endregion

        #region Ask Close Windows Event Handler

        /// <summary>
        /// Unpublishes the content windows whose ownerId equals the local user's profile id.
        /// Windows that IsAbleToClearIfOwnerOffline rejects for their content type and room-creator
        /// flag are skipped. A window with an empty ownerId is never unpublished. Me.Profile is
        /// read without null checks, so it must exist whenever a window reaches the owner
        /// comparison with a non-empty ownerId.
        /// </summary>
        private void UnPublishSelfWindows()
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(UnPublishSelfWindows)}] publishedUis :" +
                $"{publishedUis.Count}, contentWindows : {contentWindows.Count}");

            // This null chain only guards the permanentPublicWindows log line. The loop below does
            // not depend on it.
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                Debug.Log($"[PDSStackUiDevice][{nameof(UnPublishSelfWindows)}] permanent : {VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows}");
            }

            for (int i = 0; i < contentWindows.Count; i++)
            {
                if (null != contentWindows[i] && contentWindows[i].MyPublishedContentWindowData != null)
                {
                    // A window that cannot be cleared while its owner is offline stays published,
                    // even when the local user owns it.
                    if (!IsAbleToClearIfOwnerOffline(contentWindows[i].MyPublishedContentWindowData.contentType,
                        contentWindows[i].MyPublishedContentWindowData.isPublishedByRoomCreator))
                    {
                        Debug.Log($"[PDSStackUiDevice][{nameof(UnPublishSelfWindows)}] The window is published by room creator, guid : {contentWindows[i].MyPublishedContentWindowData.guid}");
                        continue;
                    }

                    if (!string.IsNullOrEmpty(contentWindows[i].MyPublishedContentWindowData.ownerId) &&
                        contentWindows[i].MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        Debug.Log($"[PDSStackUiDevice][{nameof(UnPublishSelfWindows)}] Try to unpublish self window : {contentWindows[i].MyPublishedContentWindowData.guid}");
                        contentWindows[i].QuickUnPublishAndUnCastToBigScreen();
                    }
                }
            }
        }
        /// <summary>
        /// Calls the close button handler on the status bar of each published window, skipping
        /// entries that lack data or a status bar. After issuing these close requests, it empties
        /// unpublishedUiGuids.
        /// </summary>
        private void OnAskCloseAllPublishedWindowEvent(AskCloseAllPublishedWindowEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnAskCloseAllPublishedWindowEvent)}][Enter]");

            foreach (KeyValuePair<string, PDSUiStackObj> pair in publishedUis)
            {
                if (null != pair.Value && pair.Value.MyPublishedContentWindowData != null && null != pair.Value.StatusBar)
                {
                    Debug.Log($"[PDSStackUiDevice][{nameof(OnAskCloseAllPublishedWindowEvent)}] Try to close window : {pair.Value.MyPublishedContentWindowData.guid}");
                    pair.Value.StatusBar.OnCloseBtnClick();
                }
            }

            unpublishedUiGuids.Clear();

            Debug.Log($"[PDSStackUiDevice][{nameof(OnAskCloseAllPublishedWindowEvent)}][Leave]");
        }

        #endregion

        #region Panel Events Handler

        /// <summary>
        /// Each open-panel handler follows the same steps. It aborts with an error if panelFactory
        /// is unassigned. It records the event's reference object as the sync menu reference only
        /// when none is set yet. Then it toggles the panel type. The file browser is the only
        /// caller that passes an explicit position and rotation.
        /// </summary>
        private void OnOpenFileBrowserPanelEvent(PDSOpenFileBrowserPanelEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnOpenFileBrowserPanelEvent)}] hand : {inEvent.OpenHand} ref go : {inEvent.RefGameObject}");

            if (null == panelFactory)
            {
                Debug.LogError($"[PDSStackUiDevice][{nameof(OnOpenFileBrowserPanelEvent)}] No panelFactory, please assign it");
                return;
            }

            // The first reference object stays in place; later events carrying other objects do
            // not replace it.
            if (null == stackUiHandler.GetSyncMenuRef())
            {
                stackUiHandler.SetSyncMenuRef(inEvent.RefGameObject);
            }

            OpenOrClosePanel<PDSPanelFileBrowserController>(inEvent.SpecificPosition, inEvent.SpecificEuler);
        }

        private void OnOpenWebBrowserPanelEvent(PDSOpenWebBrowserPanelEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnOpenWebBrowserPanelEvent)}] hand : {inEvent.OpenHand} ref go : {inEvent.RefGameObject}");

            if (null == panelFactory)
            {
                Debug.LogError($"[PDSStackUiDevice][{nameof(OnOpenWebBrowserPanelEvent)}] No panelFactory, please assign it");
                return;
            }

            if (null == stackUiHandler.GetSyncMenuRef())
            {
                stackUiHandler.SetSyncMenuRef(inEvent.RefGameObject);
            }

            // No pose is passed, so a newly created web browser panel keeps whatever placement the
            // stack handler gives it.
            OpenOrClosePanel<PDSPanelWebBrowserController>();
        }

        private void OnOpenVirtualDesktopPanelEvent(PDSOpenVirtualDesktopPanelEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnOpenVirtualDesktopPanelEvent)}] hand : {inEvent.OpenHand} ref go : {inEvent.RefGameObject}");

            if (null == panelFactory)
            {
                Debug.LogError($"[PDSStackUiDevice][{nameof(OnOpenVirtualDesktopPanelEvent)}] No panelFactory, please assign it");
                return;
            }

            if (null == stackUiHandler.GetSyncMenuRef())
            {
                stackUiHandler.SetSyncMenuRef(inEvent.RefGameObject);
            }

            OpenOrClosePanel<PDSPanelVirtualDesktopController>();
        }

        private void OnOpenTeamsPanelEvent(PDSOpenTeamsPanelEvent inEvent)
        {

        }

        private void OnOpenSettingsPanelEvent(PDSOpenSettingsPanelEvent inEvent)
        {
        }

        private void OnOpenHostControlPanelEvent(PDSOpenHostControlPanelEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnOpenHostControlPanelEvent)}] hand : {inEvent.OpenHand} ref go : {inEvent.RefGameObject}");

            if (null == panelFactory)
            {
                Debug.LogError($"[PDSStackUiDevice][{nameof(OnOpenHostControlPanelEvent)}] No panelFactory, please assign it");
                return;
            }

            if (null == stackUiHandler.GetSyncMenuRef())
            {
                stackUiHandler.SetSyncMenuRef(inEvent.RefGameObject);
            }

            OpenOrClosePanel<PDSPanelHostControlController>();
        }

        private void OnOpenWhiteboardPanelEvent(PDSOpenWhiteboardPanelEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnOpenWhiteboardPanelEvent)}] hand : {inEvent.OpenHand} ref go : {inEvent.RefGameObject}");

            if (null == panelFactory)
            {
                Debug.LogError($"[PDSStackUiDevice][{nameof(OnOpenWhiteboardPanelEvent)}] No panelFactory, please assign it");
                return;
            }

            if (null == stackUiHandler.GetSyncMenuRef())
            {
                stackUiHandler.SetSyncMenuRef(inEvent.RefGameObject);
            }

            OpenOrClosePanel<PDSPanelWhiteboardController>();
        }

        private void OnOpenAddressBookPanelEvent(PDSOpenAddressBookPanelEvent inEvent)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(OnOpenAddressBookPanelEvent)}] hand : {inEvent.OpenHand} ref go : {inEvent.RefGameObject}");

            if (null == panelFactory)
            {
                Debug.LogError($"[PDSStackUiDevice][{nameof(OnOpenAddressBookPanelEvent)}] No panelFactory, please assign it");
                return;
            }

            if (null == stackUiHandler.GetSyncMenuRef())
            {
                stackUiHandler.SetSyncMenuRef(inEvent.RefGameObject);
            }

            OpenOrClosePanel<PDSPanelAddressBookController>();
        }

        /// <summary>
        /// Returns the first entry in panels that has a component of type T, or null if none does.
        /// Because GetComponent is used, a panel of a type derived from T also matches. The list
        /// order decides which panel wins.
        /// </summary>
        private T GetExistedPanel<T>() where T : PDSPanelBaseController
        {
            T thePanel = null;

            for (int i = 0; i < panels.Count; i++)
            {
                thePanel = panels[i].GetComponent<T>();
                if (null != thePanel)
                {
                    return thePanel;
                }
            }

            return thePanel;
        }

        /// <summary>
        /// Keeps panels free of duplicates. An entry that is already present is removed and added
        /// again, which moves it to the end of the list.
        /// </summary>
        private void AddToPanelList(PDSPanelBaseController inPanel)
        {
            if (panels.Contains(inPanel))
            {
                Debug.LogError($"[PDSStackUiDevice][{nameof(AddToPanelList)}] panels have the panel already : {inPanel.name}, remove it first");
                panels.Remove(inPanel);
            }

            panels.Add(inPanel);
        }

        private void RemoveFromPanelList(PDSPanelBaseController inPanel)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(RemoveFromPanelList)}] Try to remove panel : {inPanel.name} from list");

            // Removing a panel that is not in the list does nothing beyond the log line.
            if (panels.Contains(inPanel))
            {
                panels.Remove(inPanel);
            }
        }

        /// <summary>
        /// Toggles a single instance of panel type T. An existing one is taken off the stack and
        /// the list and then closed. Otherwise a new one is created, registered, stacked, opened
        /// and focused. For example, the first file-browser event opens the panel and the second
        /// closes it.
        /// </summary>
        private void OpenOrClosePanel<T>(Vector3? inSpecificPos = null, Vector3? inSpecificEuler = null) where T : PDSPanelBaseController
        {
            // typeName is the full type name. The file-browser check below matches by Contains, so
            // it is true when T is PDSPanelFileBrowserController.
            string typeName = typeof(T).ToString();
            T existPanel = GetExistedPanel<T>();
            if (null != existPanel)
            {
                Debug.Log($"[PDSStackUiDevice][{nameof(OpenOrClosePanel)}] {typeName} already existed, close it");
                // The panel is removed from the stack and from the panel list before Close, so
                // neither of them still holds the closed panel.
                stackUiHandler.RemoveUiObjFromStack(existPanel);
                RemoveFromPanelList(existPanel);
                existPanel.Close();

                if (typeName.Contains(typeof(PDSPanelFileBrowserController).ToString()))
                {
                    // Only closing the file browser broadcasts a close event. Other panel types
                    // close without one.
                    EventBus.TriggerEvent(new PDSCloseFileBrowserPanelEvent());
                }
            }
            else
            {
                T targetPanel = panelFactory.CreatePanel<T>();
                // If the factory returns null, the method stops before anything is registered, so
                // the list and stack stay unchanged.
                if (null == targetPanel)
                {
                    Debug.LogError($"[PDSStackUiDevice][{nameof(OpenOrClosePanel)}] Unable to create panel of {typeName}");
                    return;
                }

                AddToPanelList(targetPanel);
                // A null reference object leaves the placement of the new panel to the stack
                // handler.
                stackUiHandler.AddUiToOtherStackOfUi(null, targetPanel);

                Debug.Log($"[PDSStackUiDevice][{nameof(OpenOrClosePanel)}] Try to open panel of type : {typeName}");

                targetPanel.Open();
                targetPanel.SetupStatusBar();
                targetPanel.SetupDeviceRef(this);
                targetPanel.IsFocus = true;

                // The explicit pose overrides the stack placement only when both position and
                // Euler angles are given. A position with a null rotation leaves the
                // stack-assigned transform as it is.
                if (inSpecificPos != null && inSpecificEuler != null)
                {
                    targetPanel.transform.position = inSpecificPos.Value;
                    targetPanel.transform.rotation = Quaternion.Euler(inSpecificEuler.Value);
                }
            }
        }

        #endregion

        #region Content Window Events Handler

        /// <summary>
        /// Like AddToPanelList, adding a window that is already present moves it to the end. Every
        /// call fires PDSContentWindowNumChangedEvent tagged with this device's GameObject instance
        /// id, so listeners can tell which device's window count changed.
        /// </summary>
        private void AddToContentWindowList(PDSContentWindowBaseController inWin)
        {
            if (contentWindows.Contains(inWin))
            {
                Debug.LogError($"[PDSStackUiDevice][{nameof(AddToContentWindowList)}] winList have the window already : {inWin.name}, remove it first");
                contentWindows.Remove(inWin);
            }

            contentWindows.Add(inWin);

            EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(gameObject.GetInstanceID()));
        }

        /// <summary>
        /// The count-changed event fires even when the window was not in the list.
        /// </summary>
        private void RemoveFromContentWindowlList(PDSContentWindowBaseController inWin)
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(RemoveFromContentWindowlList)}] Try to remove window : {inWin.name} from list");

            if (contentWindows.Contains(inWin))
            {
                contentWindows.Remove(inWin);
            }

            EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(gameObject.GetInstanceID()));
        }

        /// <summary>
        /// Drops the window's entry from publishedUis by guid. Windows with no published data, an
        /// empty guid or a guid missing from the dictionary are ignored. The destroy event is
        /// raised before the removal, so listeners run while the entry is still in the dictionary.
        /// </summary>
        private void RemoveFromPublishedWindowList(PDSContentWindowBaseController inWin)
        {
            if (inWin.MyPublishedContentWindowData != null && !string.IsNullOrEmpty(inWin.MyPublishedContentWindowData.guid))
            {
                Debug.Log($"[PDSStackUiDevice][{nameof(RemoveFromPublishedWindowList)}] Try to remove window : {inWin.MyPublishedContentWindowData.guid} from published UI list");

                if (publishedUis.ContainsKey(inWin.MyPublishedContentWindowData.guid))
                {
                    EventBus.TriggerEvent(new PDSDestroyPublishedWindowEvent(inWin.MyPublishedContentWindowData.guid));
                    publishedUis.Remove(inWin.MyPublishedContentWindowData.guid);
                }
            }
        }

        /// <summary>
        /// Creates a window of type T and places it in one of three ways. It is stacked on the
        /// reference object's stack object when a reference is given. It is stacked with no
        /// reference when the target position is Vector3.zero. Otherwise it is placed at the
        /// event's position and rotation. It then gets the host-lock flag, is registered, opened
        /// with OtherInfo, linked to this device, focused, and optionally published.
        /// </summary>
        private void CreateContentWindowAndPutToStack<T>(PDSCreateContentWindowBaseEvent inEvent) where T : PDSContentWindowBaseController
        {
            Debug.Log($"[PDSStackUiDevice][{nameof(CreateContentWindowAndPutToStack)}] Try to create window : {typeof(T).ToString()}");

            T createdWin = contentWinFactory.CreateContentWindow<T>();

            if (null != createdWin)
            {
                Debug.Log($"[PDSStackUiDevice][{nameof(CreateContentWindowAndPutToStack)}] Created window, GOID : {createdWin.gameObject.GetInstanceID()}");
                if (null != inEvent.RefGameObject)
                {
                    // refUiObj is null when the reference object has no PDSUiStackObj component,
                    // and the handler then receives null as the reference.
                    PDSUiStackObj refUiObj = inEvent.RefGameObject.GetComponent<PDSUiStackObj>();
                    stackUiHandler.AddUiToOtherStackOfUi(refUiObj, createdWin);
                }
                else
                {
                    // Vector3.zero means that no position was given. A window requested exactly at
                    // the world origin is therefore stacked instead of being placed there.
                    if (inEvent.TargetPosition == Vector3.zero)
                    {
                        stackUiHandler.AddUiToOtherStackOfUi(null, createdWin);
                    }
                    else
                    {
                        createdWin.transform.position = inEvent.TargetPosition;
                        createdWin.transform.rotation = inEvent.TargetRotation;
                    }
                }

                // The lock flag is copied onto the window before Open. ProcessBtnsByHostControl
                // below also locks the cast and publish buttons when the flag is set.
                createdWin.IsHostControlLockedSharing = hostControlLockSharing;

                AddToContentWindowList(createdWin);
                createdWin.Open(inEvent.OtherInfo);
                createdWin.SetupDeviceRef(this);
                createdWin.IsFocus = true;

                if (hostControlLockSharing)
                {
                    Debug.Log($"[PDSStackUiDevice][{nameof(CreateContentWindowAndPutToStack)}] hostControlLockSharing : {hostControlLockSharing}, need to make the cast to big screen and publish buttons to lock");
                    createdWin.ProcessBtnsByHostControl(hostControlLockSharing);
                }

                if (inEvent.SetPublicByDefault)
                {
                    Debug.Log($"[PDSStackUiDevice][{nameof(CreateContentWindowAndPutToStack)}] Set Public By Default!");
                    // Default publishing calls both the status bar's publish handler and its
                    // view's publish handler, the same entry points the publish button uses.
                    createdWin.StatusBar.OnPublishBtnClick();
                    createdWin.StatusBar.StatusBarView.OnPublishBtnClick();
                }
            }
            else
            {
                Debug.LogError($"[PDSStackUiDevice][{nameof(CreateContentWindowAndPutToStack)}] Create content window failed");
            }
        }

        #endregion
    }
}
