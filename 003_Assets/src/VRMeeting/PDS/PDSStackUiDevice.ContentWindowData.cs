/*
 * Turns server responses listing a room's published content windows into local window UIs, and
 * applies drag and transform messages from other users to those windows. The three completion
 * callbacks parse the JSON into ContentWindowsInRoom and hand it to CreateContentWindows. For each
 * listed window, CreateContentWindows decides whether to create it, skip it, or delete it because
 * its owner is gone. It then removes local windows that the server no longer lists. The callbacks
 * share the publishedUis dictionary, the unpublishedUiGuids set, and the
 * isGettingAndCreatingPublishedWins and isFirstTimeGetWindowData flags. The multiplayer handlers
 * lock a window against local dragging while someone else moves it, and unlock it for its owner or
 * a co-owner when the drag ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.Multiplayer;
using VRMeeting.PDS.UI;

namespace VRMeeting.PDS
{
    /// <summary>
    /// This class should be on the scene
    /// </summary>
    public partial class PDSStackUiDevice : MonoBehaviour
    {
        #region TellemexDevice APIs
        /// <summary>
        /// Completion callback for the full join path: parse, optionally hand room-creator windows
        /// to the signed-in creator, create windows, then start the search for ownerless windows.
        /// isGettingAndCreatingPublishedWins is cleared on every return path, including the
        /// destroyed and parse-failure exits.
        /// </summary>
        private void OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow(string inStr)
        {
            Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow]");

            // A response that arrives after the device was destroyed is dropped. Both flags are
            // still reset first, so the device is not left marked as fetching.
            if (true == isDestroy)
            {
                isFirstTimeGetWindowData = false;
                Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] Set isFirstTimeGetWindowData : " + isFirstTimeGetWindowData);
                
                isGettingAndCreatingPublishedWins = false;
                Debug.LogError("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] This PDSStackUiDevice gameObject is destroyed");
                return;
            }
            
            // If parsing yields null, no window is created or removed and only the fetch flag is
            // cleared. isFirstTimeGetWindowData keeps its value on this path.
            VRMeeting.Data.ContentWindowsInRoom tempData = JsonUtility.FromJson<VRMeeting.Data.ContentWindowsInRoom>(inStr);
            if (null == tempData)
            {
                isGettingAndCreatingPublishedWins = false;
                Debug.LogError("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] Parse ContentWindowsInRoom failed, raw string : " + inStr);
                return;
            }

            // Logging only: every non-null entry's guid is written out, and null entries are
            // skipped.
            if (null != tempData.contentWindows)
            {
                if (0 < tempData.contentWindows.Length)
                {
                    for (int i = 0; i < tempData.contentWindows.Length; i++)
                    {
                        if (null != tempData.contentWindows[i])
                        {
                            Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] window : " + tempData.contentWindows[i].guid);
                        }
                    }
                }
            }
            
            // Ownership takeover happens only when the signed-in account is the room's creator and
            // the room either keeps permanent public windows or is a personal office.
            bool tempNeedToUpdateWinOwner = false;
            if (CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows || 
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                {
                    tempNeedToUpdateWinOwner = true;
                    Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] tempNeedToUpdateWinOwner : " + tempNeedToUpdateWinOwner);
                }
            }

            if (true == tempNeedToUpdateWinOwner)
            {
                if (null != tempData.contentWindows)
                {
                    Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] Room creator login, need to update current published windows owner");
                    // Each window published by the room creator, except the virtualdesktop type,
                    // gets its ownerId rewritten in the parsed data before CreateContentWindows
                    // runs, so the later owner checks treat it as mine. Example: ownerId "A" and
                    // my id "B" gives local data "B", and an owner update for that guid is sent to
                    // the server.
                    for (int i = 0; i < tempData.contentWindows.Length; i++)
                    {
                        if (true == tempData.contentWindows[i].isPublishedByRoomCreator && 
                            "virtualdesktop" != tempData.contentWindows[i].contentType)
                        {
                            tempData.contentWindows[i].ownerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

                            Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] Update window : " + tempData.contentWindows[i].guid + ", owner id : " + tempData.contentWindows[i].ownerId + " to server");
                            VRMeeting.Data.UpdateContentWindowOwnerIdInputData tempUpdateOwnerData = new VRMeeting.Data.UpdateContentWindowOwnerIdInputData();
                            tempUpdateOwnerData.guid = tempData.contentWindows[i].guid;
                            tempUpdateOwnerData.ownerId = tempData.contentWindows[i].ownerId;

                            // A separate helper and request are made for each window. Their
                            // callbacks are independent and may arrive after CreateContentWindows
                            // below has already built the UIs.
                            VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
                            tempHelper.UpdateContentWindowOwnerIdRequest(tempUpdateOwnerData,
                                (string inResultStr) =>
                                {
                                    Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] UpdateContentWindowOwnerIdRequest complete");
                                    // On success the window is looked up by guid in publishedUis.
                                    // If it is not there yet, nothing is updated.
                                    // tempUpdateOwnerData is declared inside the loop body, so
                                    // each lambda captures its own guid.
                                    if (publishedUis.ContainsKey(tempUpdateOwnerData.guid))
                                    {
                                        // Only PPT and MOV controllers get the self-published flag
                                        // and the cast button refresh. For other window types both
                                        // casts yield null and the window is left unchanged.
                                        PDSContentWindowPptMenuController tempCurCtrl = publishedUis[tempUpdateOwnerData.guid] as PDSContentWindowPptMenuController;
                                        if (null != tempCurCtrl)
                                        {
                                            // This current client is the owner of this window, update the status to control ui objs
                                            Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] If the window is PPT window, need to set IsSelfPublished and update the 'cast to screen' btn status");
                                            tempCurCtrl.SetIsSelfPublishedAndRefreshCastRootBtn(true);
                                        }
                                        else
                                        {
                                            PDSContentWindowMovMenuController tempCurMovCtrl = publishedUis[tempUpdateOwnerData.guid] as PDSContentWindowMovMenuController;
                                            if (null != tempCurMovCtrl)
                                            {
                                                // This current client is the owner of this window, update the status to control ui objs
                                                Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] If the window is MOV window, need to set IsSelfPublished and update the 'cast to screen' btn status");
                                                tempCurMovCtrl.SetIsSelfPublishedAndRefreshCastRootBtn(true);
                                            }
                                        }
                                    }
                                },
                                (string inErr) =>
                                {
                                    Debug.LogError("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] UpdateContentWindowOwnerIdRequest failed : " + inErr);
                                },
                                false);
                        }
                    }
                }
                else
                {
                    Debug.LogError("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] tempData.contentWindows is null");
                }
            }

            // Persistent meetings create windows without the owner-online checks, so no window is
            // deleted for having an absent owner on this path. All other meeting types run those
            // checks.
            if (CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] It's persistent meeting");
                CreateContentWindows(tempData, false);
            }
            else
            {
                CreateContentWindows(tempData, true);
            }

            // Both flags are cleared before the ownerless search starts. Later calls to
            // CreateContentWindows then no longer apply the first-fetch rule for web and virtual
            // desktop windows.
            isGettingAndCreatingPublishedWins = false;
            isFirstTimeGetWindowData = false;
            Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] Set isFirstTimeGetWindowData : " + isFirstTimeGetWindowData);
            // The ownerless-window search only starts in online mode. Offline, nothing further
            // happens after creation.
            if (WebRequestManager.Mode.OnlineMode == CommonComponent.ManagerComponent<WebRequestManager>.Instance.ServiceMode)
            {
                Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow] Player joined room, should have online user data, " + "can search no owner windows and help to close them");
                StartToSearchNoOwnerPublishedWindows(0.5f);
            }
        }

        /// <summary>
        /// Plain completion path: it parses and creates windows with checkOwnerOnline false and
        /// changes no owners. Unlike the join path, it leaves isFirstTimeGetWindowData as it is.
        /// </summary>
        private void OnGetContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestComplete][Enter]");
            
            if (true == isDestroy)
            {
                isGettingAndCreatingPublishedWins = false;
                Debug.LogError("[PDSStackUiDevice][OnGetContentWindowDataRequestComplete] This PDSStackUiDevice gameObject is destroyed");
                return;
            }
            
            // A null parse result clears only the fetch flag and leaves every local window
            // untouched.
            VRMeeting.Data.ContentWindowsInRoom tempData = JsonUtility.FromJson<VRMeeting.Data.ContentWindowsInRoom>(inStr);
            if (null == tempData)
            {
                isGettingAndCreatingPublishedWins = false;
                Debug.LogError("[PDSStackUiDevice][OnGetContentWindowDataRequestComplete] Parse ContentWindowsInRoom failed, raw string : " + inStr);
                return;
            }

            if (null != tempData.contentWindows)
            {
                if (0 < tempData.contentWindows.Length)
                {
                    for (int i = 0; i < tempData.contentWindows.Length; i++)
                    {
                        if (null != tempData.contentWindows[i])
                        {
                            Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestComplete] window : " + tempData.contentWindows[i].guid);
                        }
                    }
                }
            }

            // With checkOwnerOnline false, a window marked ownerless by the first-fetch rule is
            // skipped: it is neither created nor deleted, because deletion requires the owner
            // check.
            CreateContentWindows(tempData, false);

            isGettingAndCreatingPublishedWins = false;
            Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestComplete][Leave]");
        }

        /// <summary>
        /// (3) Except of aux items, use contents in getdata response to un-publish , update and publish local contents window ui
        /// </summary>
        /// <param name="inStr"></param>
        private void OnResumeGetContentWindowDataRequestComplete(string inStr)
        {
            // The resume path checks for destruction itself before delegating. That way a
            // destroyed device neither rebuilds windows nor raises the pause event below.
            Debug.Log("[PDSStackUiDevice][OnResumeGetContentWindowDataRequestComplete][Enter]");
            
            if (true == isDestroy)
            {
                isGettingAndCreatingPublishedWins = false;
                Debug.LogError("[PDSStackUiDevice][OnResumeGetContentWindowDataRequestComplete][Leave] This PDSStackUiDevice gameObject is destroyed");
                return;
            }
            
            // Create or update all windows
            OnGetContentWindowDataRequestComplete(inStr);

            // Cleared again here, so the flag is false before the blockers and the pause event are
            // handled, whichever path the delegate took.
            isGettingAndCreatingPublishedWins = false;

            // Disable the blocker active auto, it should be handled via triangle or hover event
            for (int i = 0; i < contentWindows.Count; i++)
            {
                if (null != contentWindows[i])
                {
                    contentWindows[i].SetBlockerActive(false, true);
                }
            }

            // The pause event, carrying false, is raised only after windows are rebuilt and
            // blockers cleared. Listeners therefore see the updated window set.
            CommonComponent.EventBus.TriggerEvent(new PDSStackUiDeviceApplicationPauseEvent(false));

            Debug.Log("[PDSStackUiDevice][OnResumeGetContentWindowDataRequestComplete][Leave]");
        }

        /// <summary>
        /// (2) Get current published window data from server then compare to current dictionary, and create the differences items in the list
        /// <param name="checkOwnerOnline"> When VimeoPlay app is disconnect and reconnect to server, need to sync owner status first, then create window ui</param>
        /// </summary>
        private void CreateContentWindows(VRMeeting.Data.ContentWindowsInRoom inData, bool checkOwnerOnline = false)
        {
            // Checks each server window against local state and chooses create, skip or delete for
            // it. It then closes locally published windows missing from inData, raises the
            // finished event, and applies the room's display group. With checkOwnerOnline, this
            // first block only logs the online user ids.
            if (true == checkOwnerOnline)
            {
                VRMeeting.Users.User[] allOnlineUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
                if (null != allOnlineUsers)
                {
                    for (int i = 0; i < allOnlineUsers.Length; i++)
                    {
                        if (null != allOnlineUsers[i])
                        {
                            Debug.Log("[PDSStackUiDevice][CreateContentWindows] user id : " + allOnlineUsers[i].Profile.Id);
                        }
                    }
                }
            }

            Debug.Log("[PDSStackUiDevice][CreateContentWindows] isFirstTimeGetWindowData : " + isFirstTimeGetWindowData);

            // Holds the last non-empty guid reported by CreatePublishedContentWindow during this
            // pass. It is passed in the finished event and stays empty if no guid was reported.
            string tempUiTypeOpenedWithNewGuid = "";
            // The null test sits in the loop condition, so a missing contentWindows array skips
            // creation entirely, while the cleanup pass below still runs.
            for (int i = 0; null != inData.contentWindows && i < inData.contentWindows.Length; i++)
            {
                if (null != inData.contentWindows[i])
                {
                    Debug.Log("[PDSStackUiDevice][CreateContentWindows] Try to create window : " + inData.contentWindows[i].guid + ", type : " + inData.contentWindows[i].contentType + ", lock trans : " + inData.contentWindows[i].isLockTransform);
                    // Guids in unpublishedUiGuids are skipped completely, neither created nor
                    // deleted, even when the server still lists them.
                    if (true == unpublishedUiGuids.Contains(inData.contentWindows[i].guid))
                    {
                        Debug.LogError("[PDSStackUiDevice][CreateContentWindows] The window guid : " + inData.contentWindows[i].guid + " was deleted before, no need to create it again");
                    }
                    else
                    {
                        // tempIsNoOwnerWindow starts false and each rule below may overwrite it,
                        // so later rules win. Example: an online-check ownerless result is reset
                        // to false by the clearability test, but the first-fetch rule can set it
                        // to true again.
                        bool tempIsNoOwnerWindow = false;

                        if (true == checkOwnerOnline)
                        {
                            // My own windows are never judged ownerless by presence. Another
                            // user's window is judged ownerless only after selfPlayerJoinedRoom is
                            // true and its owner is not among the online users. Before joining, no
                            // window is marked by this rule.
                            if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == inData.contentWindows[i].ownerId)
                            {
                                tempIsNoOwnerWindow = false;
                            }
                            else if (true == selfPlayerJoinedRoom && null == VRMeetingDataManager.instance.UsersData.GetOnlineUser(inData.contentWindows[i].ownerId))
                            {
                                tempIsNoOwnerWindow = true;
                                Debug.Log("[PDSStackUiDevice][CreateContentWindows] set tempIsNoOwnerWindow : " + tempIsNoOwnerWindow);
                            }

                            if (false == VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.IsConnected() && true == IsInSelfPersonalOffice())
                            {
                                Debug.Log("[PDSStackUiDevice][CreateContentWindows] Not connected, it should be alone in self personal office, other user's windows should be closed automatically");
                                if (false == inData.contentWindows[i].isPublishedByRoomCreator)
                                {
                                    tempIsNoOwnerWindow = true;
                                    Debug.Log("[PDSStackUiDevice][CreateContentWindows] No one in self personal office, set tempIsNoOwnerWindow : " + tempIsNoOwnerWindow);
                                }
                            }
                        }

                        // Windows that IsAbleToClearIfOwnerOffline rejects are forced back to
                        // not-ownerless. This runs after the presence rules and so overrides them,
                        // but it runs before the first-fetch rule.
                        if (false == IsAbleToClearIfOwnerOffline(inData.contentWindows[i].contentType, inData.contentWindows[i].isPublishedByRoomCreator))
                        {
                            Debug.Log("[PDSStackUiDevice][CreateContentWindows] The window : " + inData.contentWindows[i].guid + " is published by room creator, no need to treat it as no owner window");
                            tempIsNoOwnerWindow = false;
                        }

                        // On the first fetch, my own webpage or virtualdesktop windows in dynamic
                        // or persistent meetings are marked for clearing. Example: in a dynamic
                        // meeting (checkOwnerOnline true) such a window is deleted below. In a
                        // persistent meeting (checkOwnerOnline false) it is only skipped.
                        if (true == isFirstTimeGetWindowData && VRMeetingDataManager.instance.UsersData.Me.Profile.Id == inData.contentWindows[i].ownerId)
                        {
                            if ((true == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)) ||
                                (true == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)))
                            {
                                if ("webpage" == inData.contentWindows[i].contentType ||
                                    "virtualdesktop" == inData.contentWindows[i].contentType)
                                {
                                    // When enter dynamic / persistent meeting, should re-created web and vd windows which you are the owner
                                    Debug.Log("[PDSStackUiDevice][CreateContentWindows] It's first time get window data to create window, and window is owned by self, type is web or vd, need to clear it");
                                    tempIsNoOwnerWindow = true;
                                }
                            }
                        }

                        Debug.Log("[PDSStackUiDevice][CreateContentWindows] tempIsNoOwnerWindow : " + tempIsNoOwnerWindow);

                        if (false == tempIsNoOwnerWindow)
                        {
                            string tempNewCreatedGuid = "";
                            // The content type is matched as an exact, case-sensitive string. An
                            // unknown type is logged and nothing is created, so tempNewCreatedGuid
                            // stays empty and the last-guid value keeps its earlier value.
                            switch (inData.contentWindows[i].contentType)
                            {
                                case "ppt":
                                    CreatePublishedContentWindow<PDSContentWindowPptMenuController>(inData.contentWindows[i], out tempNewCreatedGuid);
                                    break;
                                case "pdf":
                                    CreatePublishedContentWindow<PDSContentWindowPdfMenuController>(inData.contentWindows[i], out tempNewCreatedGuid);
                                    break;
                                case "pic":
                                    CreatePublishedContentWindow<PDSContentWindowPicMenuController>(inData.contentWindows[i], out tempNewCreatedGuid);
                                    break;
                                case "mov":
                                    CreatePublishedContentWindow<PDSContentWindowMovMenuController>(inData.contentWindows[i], out tempNewCreatedGuid);
                                    break;
                                case "webpage":
                                    CreatePublishedContentWindow<PDSContentWindowWebPageMenuController>(inData.contentWindows[i], out tempNewCreatedGuid);
                                    break;
                                case "virtualdesktop":
                                    CreatePublishedContentWindow<PDSContentWindowVirtualDesktopMenuController>(inData.contentWindows[i], out tempNewCreatedGuid);
                                    break;
                                case "whiteboard":
                                    CreatePublishedContentWindow<PDSContentWindowWhiteboardController>(inData.contentWindows[i], out tempNewCreatedGuid);
                                    break;

                                default:
                                    Debug.LogError("[PDSStackUiDevice][CreateContentWindows] Unknown content type : " + inData.contentWindows[i].contentType);
                                    break;
                            }

                            // Only a non-empty output replaces the tracked guid, so a later window
                            // that reports nothing does not erase an earlier one.
                            if (false == string.IsNullOrEmpty(tempNewCreatedGuid))
                            {
                                tempUiTypeOpenedWithNewGuid = tempNewCreatedGuid;
                            }
                        }
                        else if (false == IsAbleToClearIfOwnerOffline(inData.contentWindows[i].contentType, inData.contentWindows[i].isPublishedByRoomCreator))
                        {
                            // An ownerless window that cannot be cleared is neither created nor
                            // deleted. It is only logged.
                            Debug.Log("[PDSStackUiDevice][CreateContentWindows] The window owner is offline, but it's published by room creator, no need to help to un-publish it, window : " + inData.contentWindows[i].guid);
                        }
                        else if (true == checkOwnerOnline)
                        {
                            // Deletion happens only when the owner-online check is active.
                            // Otherwise an ownerless window is simply not created.
                            Debug.LogError("[PDSStackUiDevice][CreateContentWindows] The window owner is offline, help to un-publish it, window : " + inData.contentWindows[i].guid + ", owner : " + inData.contentWindows[i].ownerId);

                            // Other clients are told about the deletion first, stamped with the
                            // current time in milliseconds, and then the server record is deleted.
                            // This client never creates the window.
                            VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(inData.contentWindows[i].guid, GetTimeStampInMiliSec());

                            // Delete undestroy ui on the server
                            VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
                            tempHelper.DeleteContentWindowDataRequest(inData.contentWindows[i],
                                (string inStr) =>
                                {
                                    Debug.Log("[PDSStackUiDevice][CreateContentWindows] DeleteContentWindowDataRequest, inStr : " + inStr);
                                },
                                (string inErr) =>
                                {
                                    Debug.LogError("[PDSStackUiDevice][CreateContentWindows] DeleteContentWindowDataRequest, inErr : " + inErr);
                                },
                                true);
                        }
                    }
                }
            }

            // Check the items which are included by localUis but not in server response list
            List<string> tempNeedToRemoveUis = new List<string>();
            // Guids are collected first and removed in a second loop, because removing entries
            // from a Dictionary while enumerating it with foreach throws an
            // InvalidOperationException.
            foreach (var tempLocalUi in publishedUis)
            {
                if (false == inData.HasContentWindowWithGuid(tempLocalUi.Key))
                {
                    // This ui doesn't contain in response contentWindows list, need to remove it from client
                    tempNeedToRemoveUis.Add(tempLocalUi.Key);
                }
            }

            for (int i = 0; i < tempNeedToRemoveUis.Count; i++)
            {
                // An entry whose value is null skips the close call but is still removed from the
                // dictionary below.
                if (null != publishedUis[tempNeedToRemoveUis[i]])
                {
                    Debug.LogError("[PDSStackUiDevice][CreateContentWindows] Try to remove window with GUID :" + tempNeedToRemoveUis[i] + " which is in client but not on server DB");
                    
                    // The close goes through the same event type used for a user closing a window,
                    // with the right hand and the window's GameObject.
                    CloseContentWindow(new PDSCloseContentWindowBaseEvent(CommonComponent.Hand.RIGHT, publishedUis[tempNeedToRemoveUis[i]].gameObject, null));
                }

                // The destroy event and the dictionary removal happen only if the guid is still a
                // key after the close step. The event is raised before the entry is removed.
                if (true == publishedUis.ContainsKey(tempNeedToRemoveUis[i]))
                {
                    CommonComponent.EventBus.TriggerEvent(new PDSDestroyPublishedWindowEvent(tempNeedToRemoveUis[i]));
                    publishedUis.Remove(tempNeedToRemoveUis[i]);
                }
            }

            // Raised once per pass, after both creation and cleanup, carrying the last new guid or
            // an empty string. Display-group visibility is then applied to the updated set of
            // windows.
            CommonComponent.EventBus.TriggerEvent(new PDSCreatePublishedWindowsFinishedEvent(tempUiTypeOpenedWithNewGuid));

            ShowHideWindowsBasedOnDisplayGroup(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup);
        }

        /// <summary>
        /// On a failed fetch both flags are cleared. publishedUis is left exactly as it was, so
        /// existing windows stay open.
        /// </summary>
        private void OnGetContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[PDSStackUiDevice][OnGetContentWindowDataRequestFailed] Err : " + inErr);
            isGettingAndCreatingPublishedWins = false;
            isFirstTimeGetWindowData = false;
            Debug.Log("[PDSStackUiDevice][OnGetContentWindowDataRequestFailed] Set isFirstTimeGetWindowData : " + isFirstTimeGetWindowData);
        }
        #endregion

        #region Multiplayer
        /// <summary>
        /// Another user started dragging. The local copy is flagged, its drag is disabled and its
        /// blocker is shown. Unknown guids are ignored. Drag stays disabled until an end event
        /// re-enables it.
        /// </summary>
        private void OnVRMeetingMultiplayerStartDragContentWindowEvent(VRMeetingMultiplayerStartDragContentWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerStartDragContentWindowEvent] User : " + inEvent.senderPlayerId + " is starting dragging window, guid : " + inEvent.guid);
            if (true == publishedUis.ContainsKey(inEvent.guid))
            {
                publishedUis[inEvent.guid].IsDraggingByOther = true;
                publishedUis[inEvent.guid].SetEnableDrag(false);
                publishedUis[inEvent.guid].SetBlockerActive(true, false);
                
                // Only pic type window need the post process effect, so only treat pic type content window as person who dragging by manipulator
                PDSContentWindowPicMenuController tempPicMenuCtrl = publishedUis[inEvent.guid] as PDSContentWindowPicMenuController;
                if (tempPicMenuCtrl != null)
                {
                    tempPicMenuCtrl.IsDraggingViaManipulatorByOther = true;
                }
            }
        }

        /// <summary>
        /// End of another user's drag: the flags are cleared, the blocker is hidden, and the window
        /// snaps to the final pose. Drag is re-enabled only for the owner or a co-owner, while
        /// everyone else keeps it disabled.
        /// </summary>
        private void OnVRMeetingMultiplayerEndDragContentWindowEvent(VRMeetingMultiplayerEndDragContentWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerEndDragContentWindowEvent] User : " + inEvent.senderPlayerId + " is ending dragging window, guid : " + inEvent.guid);
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerEndDragContentWindowEvent] Transform, x : " + inEvent.posX + ", y : " + inEvent.posY + ", z : " + inEvent.posZ + ", rotX : " + inEvent.rotX + ", rotY : " + inEvent.rotY + ", rotZ : " + inEvent.rotZ);

            if (true == publishedUis.ContainsKey(inEvent.guid))
            {
                PDSUiStackObj tempUi = publishedUis[inEvent.guid];
                if (null != tempUi)
                {
                    tempUi.IsDraggingByOther = false;
                    // Only pic type window need the post process effect, so only treat pic type content window as person who dragging by manipulator
                    PDSContentWindowPicMenuController tempPicMenuCtrl = tempUi as PDSContentWindowPicMenuController;
                    if (tempPicMenuCtrl != null)
                    {
                        tempPicMenuCtrl.IsDraggingViaManipulatorByOther = false;
                    }

                    tempUi.SetBlockerActive(false, false);
                    // Quaternion.Euler takes degrees and applies the rotations about z, then x,
                    // then y. Example: rotY 90 with the others at 0 turns the window a quarter
                    // turn about the vertical axis.
                    tempUi.UpdateTransform(new Vector3(inEvent.posX, inEvent.posY, inEvent.posZ), Quaternion.Euler(inEvent.rotX, inEvent.rotY, inEvent.rotZ));

                    // Without published data, drag stays disabled on this client even if the user
                    // is the owner.
                    if (null != tempUi.MyPublishedContentWindowData)
					{
                        if ((VRMeetingDataManager.instance.UsersData.Me.Profile.Id == tempUi.MyPublishedContentWindowData.ownerId) ||
                            true == tempUi.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
						{
                            tempUi.SetEnableDrag(true);
						}
					}
                }
            }
        }

        /// <summary>
        /// Same as the plain end-drag handler, but the final pose also carries scale and is applied
        /// with UpdateTransformWithScale.
        /// </summary>
        private void OnVRMeetingMultiplayerEndDragContentWindowScaleEvent(VRMeetingMultiplayerEndDragContentWindowScaleEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerEndDragContentWindowScaleEvent] User : " + inEvent.senderPlayerId + " is ending dragging window, guid : " + inEvent.guid);
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerEndDragContentWindowScaleEvent] Transform, x : " + inEvent.posX + ", y : " + inEvent.posY + ", z : " + inEvent.posZ + ", rotX : " + inEvent.rotX + ", rotY : " + inEvent.rotY + ", rotZ : " + inEvent.rotZ + ", sclX : " + inEvent.scaleX + ", sclY : " + inEvent.scaleY + ", sclZ : " + inEvent.scaleZ);

            if (true == publishedUis.ContainsKey(inEvent.guid))
            {
                PDSUiStackObj tempUi = publishedUis[inEvent.guid];
                if (null != tempUi)
                {
                    tempUi.IsDraggingByOther = false;
                    // Only pic type window need the post process effect, so only treat pic type content window as person who dragging by manipulator
                    PDSContentWindowPicMenuController tempPicMenuCtrl = tempUi as PDSContentWindowPicMenuController;
                    if (tempPicMenuCtrl != null)
                    {
                        tempPicMenuCtrl.IsDraggingViaManipulatorByOther = false;
                    }

                    tempUi.SetBlockerActive(false, false);
                    tempUi.UpdateTransformWithScale(new Vector3(inEvent.posX, inEvent.posY, inEvent.posZ), Quaternion.Euler(inEvent.rotX, inEvent.rotY, inEvent.rotZ), new Vector3(inEvent.scaleX, inEvent.scaleY, inEvent.scaleZ));

                    if (null != tempUi.MyPublishedContentWindowData)
                    {
                        // The same owner or co-owner test as in the plain end-drag handler decides
                        // whether local dragging comes back.
                        if ((VRMeetingDataManager.instance.UsersData.Me.Profile.Id == tempUi.MyPublishedContentWindowData.ownerId) ||
                           true == tempUi.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                        {
                            tempUi.SetEnableDrag(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every in-progress transform message sets the dragging flags again and disables drag. A
        /// window is therefore locked even if no start message was handled. The blocker is not
        /// changed here.
        /// </summary>
        private void OnVRMeetingMultiplayerUpdateContentWindowTransformEvent(VRMeetingMultiplayerUpdateContentWindowTransformEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerUpdateContentWindowTransformEvent] User : " + inEvent.senderPlayerId + " is dragging window, guid : " + inEvent.guid);
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerUpdateContentWindowTransformEvent] Transform, x : " + inEvent.posX + ", y : " + inEvent.posY + ", z : " + inEvent.posZ + ", rotX : " + inEvent.rotX + ", rotY : " + inEvent.rotY + ", rotZ : " + inEvent.rotZ);

            if (true == publishedUis.ContainsKey(inEvent.guid))
            {
                publishedUis[inEvent.guid].IsDraggingByOther = true;
                // Only pic type window need the post process effect, so only treat pic type content window as person who dragging by manipulator
                PDSContentWindowPicMenuController tempPicMenuCtrl = publishedUis[inEvent.guid] as PDSContentWindowPicMenuController;
                if (tempPicMenuCtrl != null)
                {
                    tempPicMenuCtrl.IsDraggingViaManipulatorByOther = true;
                }

                publishedUis[inEvent.guid].SetEnableDrag(false);
                // Each message moves the window straight to the sent pose. Intermediate poses come
                // only from how often messages arrive.
                publishedUis[inEvent.guid].UpdateTransform(new Vector3(inEvent.posX, inEvent.posY, inEvent.posZ), Quaternion.Euler(inEvent.rotX, inEvent.rotY, inEvent.rotZ));
            }
        }

        /// <summary>
        /// Same as the transform handler above, with the sent scale applied as well through
        /// UpdateTransformWithScale.
        /// </summary>
        private void OnVRMeetingMultiplayerUpdateContentWindowTransformScaleEvent(VRMeetingMultiplayerUpdateContentWindowTransformScaleEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerUpdateContentWindowTransformScaleEvent] User : " + inEvent.senderPlayerId + " is dragging window, guid : " + inEvent.guid);
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerUpdateContentWindowTransformScaleEvent] Transform, x : " + inEvent.posX + ", y : " + inEvent.posY + ", z : " + inEvent.posZ + ", rotX : " + inEvent.rotX + ", rotY : " + inEvent.rotY + ", rotZ : " + inEvent.rotZ + ", sclX : " + inEvent.scaleX + ", sclY : " + inEvent.scaleY + ", sclZ : " + inEvent.scaleZ );

            if (true == publishedUis.ContainsKey(inEvent.guid))
            {
                publishedUis[inEvent.guid].IsDraggingByOther = true;
                // Only pic type window need the post process effect, so only treat pic type content window as person who dragging by manipulator
                PDSContentWindowPicMenuController tempPicMenuCtrl = publishedUis[inEvent.guid] as PDSContentWindowPicMenuController;
                if (tempPicMenuCtrl != null)
                {
                    tempPicMenuCtrl.IsDraggingViaManipulatorByOther = true;
                }

                // Drag is disabled again on each message and is only restored by an end event for
                // the owner or a co-owner.
                publishedUis[inEvent.guid].SetEnableDrag(false);
                publishedUis[inEvent.guid].UpdateTransformWithScale(new Vector3(inEvent.posX, inEvent.posY, inEvent.posZ), Quaternion.Euler(inEvent.rotX, inEvent.rotY, inEvent.rotZ), new Vector3(inEvent.scaleX, inEvent.scaleY, inEvent.scaleZ));
            }
        }
        #endregion
    }
}
