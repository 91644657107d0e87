/*
 * Handles upkeep for the PDS stack UI device: clearing big screens and published content windows
 * whose owner has gone, and keeping window ownership data in step with the server. After a
 * real-time delay, the big-screen coroutine walks the screens from the big screen manager. For
 * each one it either gives a creator-held screen to the signed-in creator, leaves it alone in
 * dynamic or persistent spaces, or raises a forced-clear event that ends in a presenter-data
 * request and an uncast multiplayer event. Other handlers react to event-bus events by closing the
 * user's own windows, refetching window data, or sending room-creator and owner-name updates
 * through VrMeetingWebServiceHelper. The partial class shares publishedUis, contentWindows,
 * lastFocused and the coroutine handle fields with its other parts. Pausing the application stops
 * the two search coroutines, and regaining focus on non-desktop platforms shows a click blocker on
 * the content windows for a while.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using VRMeeting.PDS.UI;
using VRMeeting.Session;
using VRMeeting.PDSBigScreen;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS.UI.ContentWindow;

namespace VRMeeting.PDS
{
    public partial class PDSStackUiDevice : MonoBehaviour
    {
        #region Clear no owner windows and big screen
        /// <summary>
        /// Waits, then checks each big screen index once, all in a single frame, and takes at most
        /// one action per screen from three branches chained with else if and checked in order.
        /// </summary>
        private IEnumerator SearchNoOwnerCastedBigScreensAndClearCoroutine(float inDelay)
        {
            Debug.Log("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine][Enter]");
            float tempTimer = 0;

            // Counts unscaled time, so a slowed or zero timeScale does not stretch the wait; with
            // inDelay 2 at 60 frames per second the loop yields about 120 frames before
            // continuing.
            while (tempTimer < inDelay)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }

            // The screen count is read after the delay, so the loop uses the screens present at
            // that moment; indices run from 0 to tempScreenNum - 1, and a count of 0 skips the
            // loop entirely.
            int tempScreenNum = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();
            Debug.Log("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] Try to clear presenter data for no owner big screens, tempScreenNum : " + tempScreenNum);
            for (int a = 0; a < tempScreenNum; ++a)
            {
                GameObject tempBigScreenObj = VRMeetingPDSBigScreenManager.instance.GetBigScreenObject(a);
                if (null != tempBigScreenObj)
                {
                    PDSBigScreenController tempBigScreenController = tempBigScreenObj.GetComponent<PDSBigScreenController>();
                    // A missing controller is logged and that screen is skipped; the loop goes on
                    // with the next index, as it also does for a missing screen object.
                    if (null == tempBigScreenController)
                    {
                        Debug.LogError("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] tempBigScreenController is null");
                    }
                    else
                    {
                        /// Should reset big screen presenter data if room is permanent, and big screen is occupied by room creator
                        if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows && tempBigScreenController.IsOccupiedByRoomCreator())
                        {
                            // First branch: permanent public windows with a screen held by the
                            // room creator. Because of the else if chain, such a screen never
                            // reaches the offline-presenter check below, even when this client is
                            // not the creator and so does nothing for it.
                            Debug.Log("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] Room permanent is on, and this big screen is occupied by room creator, big screen : " + a);

                            // Only the signed-in room creator rewrites the presenter to itself. On
                            // success it broadcasts a cast event carrying the screen index and
                            // creator flag from the returned data; on failure it broadcasts an
                            // uncast event for that screen instead.
                            if (CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                            {
                                /// Make next client be able to cast big screen
                                Debug.Log("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] Client is room creator, try to update presenter id of this big screen which is occupied by room creator");
                                // Copies the loop index for the error callback: the lambda
                                // captures a variable, and the for loop's a is one shared variable
                                // that may have moved on by the time the callback runs, while a
                                // fresh tempScreenIndex exists for each iteration.
                                int tempScreenIndex = a;
                                // Here a is passed directly because an argument is evaluated at
                                // the call; the success callback reads the index from the returned
                                // data rather than from a captured variable.
                                UpdatePresenterOfScreenIndex(a, VRMeetingDataManager.instance.UsersData.Me.Profile.Id, VRMeetingDataManager.instance.UsersData.Me.Profile.Name,
                                (VRMeeting.Session.PresenterAndWebViewOwnerData inData) => {
                                    Debug.Log("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] Update presenter data for big screen : " + inData.screenIndex);
                                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Multiplayer.VRMeetingMultiplayerCastPDSScreenWithScreenIndexEvent(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, inData.screenIndex, inData.isOccupiedByRoomCreator));
                                },
                                (string inErr) => {
                                    Debug.LogError("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] Err : " + inErr);
                                    Debug.LogError("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] Server returned error, it forced clear big screen, so send event");
                                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexEvent(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, tempScreenIndex));
                                });
                            }
                        }
                        else if (CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token) ||
                        CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                        {
                            // Second branch: in dynamic or persistent organization spaces this
                            // loop clears no other user's screen.
                            Debug.Log("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] It's dynamic or persistent space, no need to help other user to clear big screen");
                        }
                        else if (tempBigScreenController.IsPresenterNotMeAndOffline() && null != VRMeetingDataManager.instance.SessionData)
                        {
                            // Third branch: the presenter is someone else and is offline. Raising
                            // the event type that OnPDSForcedClearBigScreenDataEvent takes routes
                            // the clear through that handler instead of calling
                            // ForceClearPresenterOfScreenIndex directly.
                            Debug.Log("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] Try to clear presenter data for big screen : " + a);
                            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.PDS.UI.ContentWindow.PDSForcedClearBigScreenDataEvent(a));
                        }
                    }
                }
                else
                {
                    Debug.LogError("[PDSStackUiDevice][SearchNoOwnerCastedBigScreensAndClearCoroutine] Get big screen game object failed, i : " + a);
                }
            }
        }

        /// <summary>
        /// Clears the presenter of the given screen on the server and then raises an uncast event
        /// for that screen whether the request succeeded or failed, so the uncast event goes out in
        /// both cases.
        /// </summary>
        void OnPDSForcedClearBigScreenDataEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSForcedClearBigScreenDataEvent inEvent)
        {
            int tempIndex = inEvent.screenIndex;
            Debug.Log("[PDSStackUiDevice][OnPDSForcedClearBigScreenDataEvent] index : " + tempIndex);

            ForceClearPresenterOfScreenIndex(tempIndex,
                (VRMeeting.Session.PresenterAndWebViewOwnerData inData) => {
                    Debug.Log("[PDSStackUiDevice][OnPDSForcedClearBigScreenDataEvent] Cleared presenter data for big screen : " + inData.screenIndex + ", need to trigger event to make sky bright");
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexEvent(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, inData.screenIndex));
                },
                (string inErr) => {
                    Debug.LogError("[PDSStackUiDevice][OnPDSForcedClearBigScreenDataEvent] Err : " + inErr);
                    Debug.LogError("[PDSStackUiDevice][OnPDSForcedClearBigScreenDataEvent] Server returned error, it forced clear big screen, so send event");
                    // tempIndex from the event is used here because the error callback receives
                    // only a message, not the returned presenter data.
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexEvent(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, tempIndex));
                });
        }

        /// <summary>
        /// Builds the same request as UpdatePresenterOfScreenIndex, with version, room id and token
        /// taken from the current room, but leaves the presenter id and name empty instead of
        /// taking them from arguments. SessionData and CurrentFileRoomData must be non-null, since
        /// both are dereferenced without checks.
        /// </summary>
        private void ForceClearPresenterOfScreenIndex(int inScreenIndex, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[PDSStackUiDevice][ForceClearPresenterOfScreenIndex] Try to clear presenter of screen index : " + inScreenIndex);

            // A new helper is made for each request and no reference to it is kept here; the
            // outcome arrives only through inCb and inErrCb.
            VrMeetingWebServiceHelper tempWebServiceHelper = new VrMeetingWebServiceHelper();

            VRMeeting.Session.UpdateContentRoomPresenterDataScreens tempUpdateData = new VRMeeting.Session.UpdateContentRoomPresenterDataScreens();
            tempUpdateData.version = VRMeeting.Version.GetFullVersion();
            tempUpdateData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            tempUpdateData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempUpdateData.presenterId = "";
            tempUpdateData.presenterName = "";
            tempUpdateData.screenIndex = inScreenIndex;

            tempWebServiceHelper.SetContentRoomPresenterDataScreensRequest(tempUpdateData, inCb, inErrCb, true);
        }

        /// <summary>
        /// Sets the screen's presenter to the given id and name; the caller in this file passes the
        /// signed-in user's profile id and name. Results come back only through inCb and inErrCb.
        /// </summary>
        private void UpdatePresenterOfScreenIndex(int inScreenIndex, string inPresenterId, string inPresenterName, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[PDSStackUiDevice][UpdatePresenterOfScreenIndex] Try to update presenter of screen index : " + inScreenIndex);

            VrMeetingWebServiceHelper tempWebServiceHelper = new VrMeetingWebServiceHelper();

            VRMeeting.Session.UpdateContentRoomPresenterDataScreens tempUpdateData = new VRMeeting.Session.UpdateContentRoomPresenterDataScreens();
            tempUpdateData.version = VRMeeting.Version.GetFullVersion();
            tempUpdateData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            tempUpdateData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempUpdateData.presenterId = inPresenterId;
            tempUpdateData.presenterName = inPresenterName;
            tempUpdateData.screenIndex = inScreenIndex;

            tempWebServiceHelper.SetContentRoomPresenterDataScreensRequest(tempUpdateData, inCb, inErrCb, true);
        }
        #endregion

        #region Publish Ui
        /// <summary>
        /// Returns the published stack object for the guid, or null when the guid is not a key. A
        /// key stored with a null value also yields null, so callers cannot tell the two cases
        /// apart.
        /// </summary>
        public VRMeeting.PDS.UI.PDSUiStackObj GetPublishedUiByGuid(string inGuid)
        {
            if (publishedUis.ContainsKey(inGuid))
            {
                return publishedUis[inGuid];
            }
            return null;
        }
        #endregion

        #region Update Content Window Data
        /// <summary>
        /// Refetches all content window data and hands the result to
        /// OnGetContentWindowDataRequestComplete; the event's own fields are not read.
        /// </summary>
        private void OnVRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent(VRMeeting.Events.Multiplayer.VRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent][Enter]");
            GetContentWindowsData(OnGetContentWindowDataRequestComplete);
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerPDSAskToRefreshPublishedContentWindowDataEvent][Leave]");
        }
        #endregion

        #region Clear Self Published Windows
        /// <summary>
        /// Closes each published window whose data names the signed-in user as owner by calling the
        /// status bar's close-button handler, so the same path runs as for a user click. Entries
        /// with a null object or null window data are skipped.
        /// </summary>
        void OnPDSClearSelfPublishedWindowsEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSClearSelfPublishedWindowsEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSClearSelfPublishedWindowsEvent][Enter]");
            foreach (KeyValuePair<string, VRMeeting.PDS.UI.PDSUiStackObj> itr in publishedUis)
            {
                if (null != itr.Value && null != itr.Value.MyPublishedContentWindowData)
                {
                    if (itr.Value.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        Debug.Log("[PDSStackUiDevice][OnPDSClearSelfPublishedWindowsEvent] Try to close window : " + itr.Key + ", win type : " + itr.Value.MyPublishedContentWindowData.contentType);
                        itr.Value.StatusBar.OnCloseBtnClick();
                    }
                }
            }
            Debug.Log("[PDSStackUiDevice][OnPDSClearSelfPublishedWindowsEvent][Leave]");
        }

        /// <summary>
        /// Works like OnPDSClearSelfPublishedWindowsEvent but only for the content types webpage,
        /// ppt and virtualdesktop; other types owned by the user, and any window owned by someone
        /// else, stay open.
        /// </summary>
        void OnPDSClearSelfStremingPublishedWindowsEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSClearSelfStremingPublishedWindowsEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSClearSelfStremingPublishedWindowsEvent][Enter]");
            foreach (KeyValuePair<string, VRMeeting.PDS.UI.PDSUiStackObj> itr in publishedUis)
            {
                if (null != itr.Value && null != itr.Value.MyPublishedContentWindowData)
                {
                    if (itr.Value.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        // The comparison is exact string equality, so a type that differs only in
                        // letter case does not match.
                        if (itr.Value.MyPublishedContentWindowData.contentType == "webpage" || itr.Value.MyPublishedContentWindowData.contentType == "ppt" || itr.Value.MyPublishedContentWindowData.contentType == "virtualdesktop")
                        {
                            Debug.Log("[PDSStackUiDevice][OnPDSClearSelfStremingPublishedWindowsEvent] Try to close window : " + itr.Key + ", win type : " + itr.Value.MyPublishedContentWindowData.contentType);
                            itr.Value.StatusBar.OnCloseBtnClick();
                        }
                    }
                }
            }
            Debug.Log("[PDSStackUiDevice][OnPDSClearSelfStremingPublishedWindowsEvent][Leave]");
        }
        #endregion

        #region Focus Event
        /// <summary>
        /// Only a pause acts: it stops both search coroutines and nulls their handles, so later
        /// checks of the handles see nothing running. Resuming does not restart them here, and the
        /// blocker coroutine is left alone.
        /// </summary>
        private void OnApplicationPause(bool inPause)
        {
            Debug.Log("[PDSStackUiDevice][OnApplicationPause] inPause : " + inPause);
            if (inPause)
            {
                if (null != searchNoOwnerPublishedWindowsCoroutine)
                {
                    Debug.Log("[PDSStackUiDevice][OnApplicationPause] Stop searchNoOwnerPublishedWindowsCoroutine");
                    StopCoroutine(searchNoOwnerPublishedWindowsCoroutine);
                    searchNoOwnerPublishedWindowsCoroutine = null;
                }

                if (null != searchNoOwnerCastedBigScreensAndClearCoroutine)
                {
                    Debug.Log("[PDSStackUiDevice][OnApplicationPause] Stop searchNoOwnerCastedBigScreensAndClearCoroutine");
                    StopCoroutine(searchNoOwnerCastedBigScreensAndClearCoroutine);
                    searchNoOwnerCastedBigScreensAndClearCoroutine = null;
                }
            }
        }

        /// <summary>
        /// Desktop platforms (None, PC, MacOS) return before lastFocused is updated, so there it
        /// keeps its old value. On other platforms a blocker starts only on a change from unfocused
        /// to focused: lastFocused false with inFocus true starts it, while focused to focused or
        /// losing focus only records the new state.
        /// </summary>
        private void OnApplicationFocus(bool inFocus)
        {
            Debug.Log("[PDSStackUiDevice][OnApplicationFocus][Enter] inFocus : " + inFocus + ", lastFocused : " + lastFocused);

            if (CommonComponent.VRSystem.instance.CurrentPlatform == CommonComponent.VRSystem.VRPlatform.None ||
            CommonComponent.VRSystem.instance.CurrentPlatform == CommonComponent.VRSystem.VRPlatform.PC ||
            CommonComponent.VRSystem.instance.CurrentPlatform == CommonComponent.VRSystem.VRPlatform.MacOS)
            {
                Debug.Log("[PDSStackUiDevice][OnApplicationFocus][Leave] It is SteamVR, PC or Mac, no need to execute showContentWindowsBlockerCoroutine");
                return;
            }

            if (!lastFocused)
            {
                if (inFocus)
                {
                    // A blocker still running from an earlier regain is stopped first. Its hide
                    // step then never runs, but the new coroutine shows the blockers again and
                    // hides them after its own full wait, so windows are not left blocked.
                    if (null != showContentWindowsBlockerCoroutine)
                    {
                        StopCoroutine(showContentWindowsBlockerCoroutine);
                        Debug.Log("[PDSStackUiDevice][OnApplicationFocus] showContentWindowsBlockerCoroutine stop");
                        showContentWindowsBlockerCoroutine = null;
                    }

                    /// Try to prevent click occurs while application regains focus
                    showContentWindowsBlockerCoroutine = StartCoroutine(ShowContentWindowsBlocker());
                    Debug.Log("[PDSStackUiDevice][OnApplicationFocus] showContentWindowsBlockerCoroutine start");
                }
            }
            // Recorded after the check so the next call compares against this call's state.
            lastFocused = inFocus;
            Debug.Log("[PDSStackUiDevice][OnApplicationFocus][Leave]");
        }

        /// <summary>
        /// Turns the blocker on for each non-null entry of contentWindows, waits 20 seconds of
        /// scaled time, then turns it off for each non-null entry. Because Time.deltaTime follows
        /// timeScale, a timeScale of 0.5 makes the wait about 40 real seconds, and a timeScale of 0
        /// never ends it. The list is read again after the wait, so windows added meanwhile are
        /// also switched off.
        /// </summary>
        private IEnumerator ShowContentWindowsBlocker()
        {
            Debug.Log("[PDSStackUiDevice][ShowContentWindowsBlocker][Enter]");
            if (null != contentWindows)
            {
                Debug.Log("[PDSStackUiDevice][ShowContentWindowsBlocker] Show windows blocker");
                for (int i = 0; i < contentWindows.Count; ++i)
                {
                    if (null != contentWindows[i])
                    {
                        contentWindows[i].SetBlockerActive(true, true);
                    }
                }

                float tempTimer = 0;
                while (tempTimer < 20)
                {
                    tempTimer += Time.deltaTime;
                    yield return null;
                }

                Debug.Log("[PDSStackUiDevice][ShowContentWindowsBlocker] Hide windows blocker");
                for (int i = 0; i < contentWindows.Count; ++i)
                {
                    if (null != contentWindows[i])
                    {
                        contentWindows[i].SetBlockerActive(false, true);
                    }
                }
            }
            Debug.Log("[PDSStackUiDevice][ShowContentWindowsBlocker][Leave]");
        }
        #endregion

        #region WebRequest Check
        /// <summary>
        /// Decides whether a published window may be cleared when its owner is offline. Checks run
        /// in order: virtualdesktop and webpage return true; then persistent or dynamic spaces
        /// return false; then a window published by the room creator returns false in a personal
        /// office or container space, or otherwise when permanent public windows are on; anything
        /// else returns true. A ppt window in a persistent space gives false, but a webpage there
        /// gives true because the type checks come first.
        /// </summary>
        private bool IsAbleToClearIfOwnerOffline(string inWindowType, bool inPublishByRoomCreator)
        {
            Debug.Log("[PDSStackUiDevice][IsAbleToClearIfOwnerOffline][Enter] inWindowType : " + inWindowType + ", permanent : " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows + ", is personal office : " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice);

            // All three organization-type lookups run before any early return and use the room
            // token; the container result is only read in the personal office branch.
            bool tempIsRoomDynamic = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
            bool tempIsRoomPersistent = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
            bool tempIsRoomContainer = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
            Debug.Log("[PDSStackUiDevice][IsAbleToClearIfOwnerOffline] tempIsRoomPersistent : " + tempIsRoomPersistent);

            /// It's virtualdesktop, it's not depending on if the window published by room creator or not, so it's ableToClear
            if ("virtualdesktop" == inWindowType)
            {
                Debug.Log("[PDSStackUiDevice][IsAbleToClearIfOwnerOffline][Leave] It's virtualdesktop, can clear it");
                return true;
            }
            
            if ("webpage" == inWindowType)
            {
                Debug.Log("[PDSStackUiDevice][IsAbleToClearIfOwnerOffline][Leave] It's web page, can clear it");
                return true;
            }

            if (tempIsRoomPersistent || tempIsRoomDynamic)
            {
                Debug.Log("[PDSStackUiDevice][IsAbleToClearIfOwnerOffline][Leave] It's Persistent or Dynamic, no need to clear it");
                return false;
            }

            /// It's personal office or container space, and content widow is published by room creator, so clear is not necessary
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice || tempIsRoomContainer)
            {
                // The personal office or container test takes precedence: in such a room the
                // permanent flag is never looked at, and a window not published by the creator
                // falls through to true.
                if (inPublishByRoomCreator)
                {
                    Debug.Log("[PDSStackUiDevice][IsAbleToClearIfOwnerOffline][Leave] It's personal office or dynamic space, and window is published by room creator, unable to clear it");
                    return false;
                }
            }
            else if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows)
            {
                /// Permanent is on, and publisher published windows on public space, so just clear it
                /// Only the window is published on public space will be clear if permanent is on, because the rooom controllor might not in the same space of the windows, 
                /// it will let the windows' owner see the windows be closed automatically, it's not good. 
                if (inPublishByRoomCreator)
                {
                    Debug.Log("[PDSStackUiDevice][IsAbleToClearIfOwnerOffline][Leave] Permanent is on, and window is published by room creator, unable to clear it");
                    return false;
                }
            }

            Debug.Log("[PDSStackUiDevice][IsAbleToClearIfOwnerOffline][Leave] Able to clear it");
            return true;
        }

        /// <summary>
        /// On a web request error, destroys all stack UI, but only in the user's own personal
        /// office; in any other room the error is ignored here.
        /// OnWebRequestCheckWebRequestSuccessEvent is the counterpart under the same condition.
        /// </summary>
        private void OnWebRequestEncounterErrorEvent(VRMeeting.Events.WebRequest.WebRequestEncounterErrorEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnWebRequestEncounterErrorEvent][Enter]");

            if (IsInSelfPersonalOffice())
            {
                ForceDestroyAllStackUi();
            }

            Debug.Log("[PDSStackUiDevice][OnWebRequestEncounterErrorEvent][Leave]");
        }

        /// <summary>
        /// After a successful check request in the user's own personal office, reloads the content
        /// window data, so the windows removed by ForceDestroyAllStackUi after an error are
        /// requested from the server again.
        /// </summary>
        private void OnWebRequestCheckWebRequestSuccessEvent(VRMeeting.Events.WebRequest.WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnWebRequestCheckWebRequestSuccessEvent][Enter]");

            if (IsInSelfPersonalOffice())
            {
                GetContentWindowsData(OnGetContentWindowDataRequestComplete);
            }
            
            Debug.Log("[PDSStackUiDevice][OnWebRequestCheckWebRequestSuccessEvent][Leave]");
        }
        #endregion

        #region Window Room Creator
        /// <summary>
        /// Collects the guids of all published windows owned by the signed-in user and sends one
        /// request that sets their room-creator flag to the event's value for the current room
        /// token. The completion event is raised on all three paths (success, error, and no owned
        /// windows), so a listener waiting on it always gets an answer; only success first sends
        /// the publish-new-content-window multiplayer message.
        /// </summary>
        private void OnPDSMakeSelfPublishWindowIsRoomCreatorEvent(VRMeeting.Events.PDS.UI.PDSMakeSelfPublishWindowIsRoomCreatorEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSMakeSelfPublishWindowIsRoomCreatorEvent][Enter]");

            VRMeeting.Data.ForceUpdateIsPublishByRoomCreatorInputData tempInData = new VRMeeting.Data.ForceUpdateIsPublishByRoomCreatorInputData();

            List<string> tempGuidList = new List<string>();
            foreach (KeyValuePair<string, VRMeeting.PDS.UI.PDSUiStackObj> itr in publishedUis)
            {
                if (null != itr.Value &&
                itr.Value.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    tempGuidList.Add(itr.Value.MyPublishedContentWindowData.guid);
                    Debug.Log("[PDSStackUiDevice][OnPDSMakeSelfPublishWindowIsRoomCreatorEvent] Add guid : " + itr.Value.MyPublishedContentWindowData.guid);
                }
            }

            // ToArray gives an empty array when nothing matched, and the length test below sends
            // such a case to the no-guid path.
            tempInData.guid = tempGuidList.ToArray();

            if (null != tempInData.guid && tempInData.guid.Length > 0)
            {
                Debug.Log("[PDSStackUiDevice][OnPDSMakeSelfPublishWindowIsRoomCreatorEvent] User has windows need to keep in the meeting room");
                for (int i = 0; i < tempInData.guid.Length; ++i)
                {
                    Debug.Log("[PDSStackUiDevice][OnPDSMakeSelfPublishWindowIsRoomCreatorEvent] Window guid : " + tempInData.guid[i]);
                }
                tempInData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                tempInData.isPublishedByRoomCreator = inEvent.isPublishedByRoomCreator;

                VRMeeting.VrMeetingWebServiceHelper tempWebServiceHelper = new VRMeeting.VrMeetingWebServiceHelper();
                tempWebServiceHelper.ForceUpdateIsPublishByRoomCreatorRequest(tempInData,
                (string inStr) => {
                    Debug.Log("[PDSStackUiDevice][OnPDSMakeSelfPublishWindowIsRoomCreatorEvent] complete");

                    VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage("");

                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.PDS.UI.PDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent());
                },
                (string inErr) => {
                    Debug.LogError("[PDSStackUiDevice][OnPDSMakeSelfPublishWindowIsRoomCreatorEvent] inErr : " + inErr);

                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.PDS.UI.PDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent());
                },
                false);
            }
            else
            {
                Debug.LogError("[PDSStackUiDevice][OnPDSMakeSelfPublishWindowIsRoomCreatorEvent] No windows guid");

                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.PDS.UI.PDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent());
            }

            Debug.Log("[PDSStackUiDevice][OnPDSMakeSelfPublishWindowIsRoomCreatorEvent][Leave]");
        }

        /// <summary>
        /// Sets the room-creator flag for the single window the event names. Unlike the self-owned
        /// variant, success does nothing and no completion event is raised on any path; errors are
        /// only logged.
        /// </summary>
        private void OnPDSMakeWindowIsRoomCreatorEvent(VRMeeting.Events.PDS.UI.PDSMakeWindowIsRoomCreatorEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnPDSMakeWindowIsRoomCreatorEvent][Enter]");

            List<string> tempGuidList = new List<string>();
            tempGuidList.Add(inEvent.windowGuid);

            VRMeeting.Data.ForceUpdateIsPublishByRoomCreatorInputData tempInData = new VRMeeting.Data.ForceUpdateIsPublishByRoomCreatorInputData();
            tempInData.guid = tempGuidList.ToArray();
            tempInData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempInData.isPublishedByRoomCreator = inEvent.isPublishedByRoomCreator;

            VRMeeting.VrMeetingWebServiceHelper tempWebServiceHelper = new VRMeeting.VrMeetingWebServiceHelper();
            tempWebServiceHelper.ForceUpdateIsPublishByRoomCreatorRequest(tempInData,
            (string inStr) => {
                
            },
            (string inErr) => {
                Debug.LogError("[PDSStackUiDevice][OnPDSMakeWindowIsRoomCreatorEvent] inErr : " + inErr);
            },
            true);

            Debug.Log("[PDSStackUiDevice][OnPDSMakeWindowIsRoomCreatorEvent][Leave]");
        }
        #endregion

        #region Update Self Content Winodw Owner Name
        /// <summary>
        /// Sends the new user name as the owner name of the user's own content windows. Only
        /// ownerName is filled in, with no window guid or room token. Success and failure are both
        /// only logged, and nothing local is updated.
        /// </summary>
        private void OnUpdateUserNameEvent(VRMeeting.Events.UserName.UpdateUserNameEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnUpdateUserNameEvent][Enter]");

            VRMeeting.Data.UpdateSelfContentWindowOwnerNameInputData tempInData = new VRMeeting.Data.UpdateSelfContentWindowOwnerNameInputData();
            tempInData.ownerName = inEvent.userName;

            VRMeeting.VrMeetingWebServiceHelper tempWebServiceHelper = new VRMeeting.VrMeetingWebServiceHelper();
            tempWebServiceHelper.UpdateSelfContentWindowOwnerNameRequest(tempInData,
            (string inStr) => {
                Debug.Log("[PDSStackUiDevice][OnUpdateUserNameEvent] UpdateSelfContentWindowOwnerNameRequest complete, inStr : " + inStr);
            },
            (string inErr) => {
                Debug.Log("[PDSStackUiDevice][OnUpdateUserNameEvent] UpdateSelfContentWindowOwnerNameRequest failed, inErr : " + inErr);
            },
            false);

            Debug.Log("[PDSStackUiDevice][OnUpdateUserNameEvent][Leave]");
        }
        #endregion

        /// <summary>
        /// True only when all of these hold: session data and room data exist, the room is a
        /// personal office, its custom scene equals the join manager's personal office scene, and
        /// the signed-in account is the room creator. The null checks come first, so
        /// short-circuiting keeps the later member accesses from running when session or room data
        /// is missing.
        /// </summary>
        private bool IsInSelfPersonalOffice()
        {
            bool tempIsSelfPersonalOffice = null != VRMeetingDataManager.instance.SessionData &&
            null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData &&
            VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
            CommonComponent.ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene &&
            CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);

            return tempIsSelfPersonalOffice;
        }
    }
}
