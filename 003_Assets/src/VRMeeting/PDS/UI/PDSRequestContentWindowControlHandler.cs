/*
 * Reacts to multiplayer events about asking for co-control of a published content window: it
 * updates that window's prompts and status-bar buttons and sends replies through the multiplayer
 * manager. Each handler finds the window by guid on the device given to SetDevice, then branches
 * on whether the local user's profile id equals the window's ownerId, and on the window's co-owner
 * list. On the owner's side a request is rejected when settings forbid requests, when the window
 * is not found, or when someone else is already co-owner; otherwise an accept/reject prompt
 * appears, or a busy reply goes out if a prompt is already open. On the requester's and viewers'
 * side, accept, reject, cancel and busy replies switch the status bar between request, waiting and
 * control states. SetDevice has to run before events arrive, and UnListenEvents detaches the same
 * six handlers that ListenEvents attaches.
 */
namespace VRMeeting.PDS.UI
{
    using CommonComponent;
    using CommonComponent.Helper;
    using UnityEngine;
    using VRMeeting.Events.Multiplayer;
    using VRMeeting.Multiplayer;
    using VRMeeting.Users;

    // Request control
    public class PDSRequestContentWindowControlHandler
    {
        /// <summary>
        /// Prefix for every log line this class writes, so its messages can be filtered together.
        /// </summary>
        private const string LOGTAG = "[PDSRequestContentWindowControlHandler]";

        /// <summary>
        /// Device that owns the published windows looked up by guid. It stays null until SetDevice
        /// is called. Only the cancel handler checks it for null; every other handler uses it
        /// directly.
        /// </summary>
        private PDSStackUiDevice deviceRef = null;

        /// <summary>
        /// Replaces the device reference without checking it. Call this before ListenEvents,
        /// because any event received earlier would reach handlers that use deviceRef.
        /// </summary>
        public void SetDevice(PDSStackUiDevice inDevice)
        {
            deviceRef = inDevice;
        }

        // Main Methods

        public void ListenEvents()
        {
            // Each of the six event types below is bound to exactly one handler method of this
            // instance.
            Debug.Log(LOGTAG + "[ListenEvents][Enter]");

            // Arrival of a control request for a window. It runs on every client that gets the
            // event, and the handler tells the owner's side apart from everyone else's.
            EventBus.StartListeningEvent<VRMeetingMultiplayerRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerRequestControlContentWindowEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUnRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerUnRequestControlContentWindowEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerAcceptRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerRejectRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerRejectRequestControlContentWindowEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerCancelRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUnderRequestingControlContentWindowEvent>(
                OnVRMeetingMultiplayerUnderRequestingControlContentWindowEvent);

            Debug.Log(LOGTAG + "[ListenEvents][Leave]");
        }

        /// <summary>
        /// Detaches the handlers attached in ListenEvents. The same method groups are passed, so
        /// each delegate equals the one registered, because it has the same target and method. A
        /// handler left attached would keep running against this instance and its device.
        /// </summary>
        public void UnListenEvents()
        {
            Debug.Log(LOGTAG + "[UnListenEvents][Enter]");

            EventBus.StopListeningEvent<VRMeetingMultiplayerRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerRequestControlContentWindowEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUnRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerUnRequestControlContentWindowEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAcceptRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerRejectRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerRejectRequestControlContentWindowEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerCancelRequestControlContentWindowEvent>(
                OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUnderRequestingControlContentWindowEvent>(
                OnVRMeetingMultiplayerUnderRequestingControlContentWindowEvent);

            Debug.Log(LOGTAG + "[UnListenEvents][Leave]");
        }

        // Event Handlers

        private void OnVRMeetingMultiplayerRequestControlContentWindowEvent(
            VRMeetingMultiplayerRequestControlContentWindowEvent inEvent)
        {
            // Owner side: decides whether to accept, reject or defer a request. Non-owners only
            // disable their own request button.
            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerRequestControlContentWindowEvent][Enter]");

            // A null event is skipped; only the Enter and Leave logs appear.
            if (null != inEvent)
            {
                // If the guid is unknown here, the else branch at the end replies to the requester
                // with reason "noWindow".
                PDSUiStackObj tempWindow = deviceRef.GetPublishedUiByGuid(inEvent.guid);
                if (null != tempWindow)
                {
                    // This is a window belong to me
                    if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id ==
                        tempWindow.MyPublishedContentWindowData.ownerId)
                    {
                        // @AlwaysAllow
                        bool tempAllowPermissionRequest = PDSSettingsUtils.GetAllowPermissionRequest();
                        // When the settings forbid permission requests, the owner answers
                        // "NotAllow" with an empty owner id and returns at once, before any prompt
                        // or co-owner check. The requester's reject handler treats "NotAllow" like
                        // a plain reject and re-enables its request button.
                        if (!tempAllowPermissionRequest)
                        {
                            VRMeetingMultiplayerManager.instance.SendPDSRejectRequestControlContentWindowMessage(
                                inEvent.guid, "", inEvent.requesterId, "NotAllow");
                            Debug.Log(LOGTAG +
                                      "[OnVRMeetingMultiplayerRequestControlContentWindowEvent][Leave] tempAllowPermissionRequest : " +
                                      tempAllowPermissionRequest);
                            return;
                        }

                        // @Show Ui
                        if (tempWindow.MyPublishedContentWindowData.IsCoOwnerEmpty())
                        {
                            // Only one co-owner is accepted at a time, so the prompt is offered
                            // only while the co-owner list is empty.
                            Debug.Log(LOGTAG +
                                      "[OnVRMeetingMultiplayerRequestControlContentWindowEvent] " +
                                      "I am the owner, and no co-owner now, show UI to select accept or reject");
                            // The requester must be among the online users. If not, only an error
                            // is logged, and no reply goes back to the requester.
                            User tempRequesterData = VRMeetingDataManager.instance.UsersData.GetOnlineUser(
                                inEvent.requesterId);
                            if (null != tempRequesterData)
                            {
                                // @AlreadyShowing
                                if (true == tempWindow.IsRequestControlUiShowing())
                                {
                                    // A second request that arrives while a prompt is open gets a
                                    // busy ("under requesting") reply. On the second requester's
                                    // side that hides the waiting UI and disables the request and
                                    // owner-controllable buttons. The open prompt is left
                                    // unchanged.
                                    Debug.LogError(LOGTAG +
                                                   "[OnVRMeetingMultiplayerRequestControlContentWindowEvent] " +
                                                   "Already showing the request control UI, igore the following request");
                                    VRMeetingMultiplayerManager.instance.SendPDSUnderRequestingControlContentWindowMessage(
                                        tempWindow.MyPublishedContentWindowData.guid, inEvent.requesterId);
                                }
                                else
                                {
                                    // Opens the accept/reject prompt for this requester. The
                                    // cancel handler closes it again if the requester withdraws.
                                    tempWindow.ShowSomeoneRequestControlUi(true, tempRequesterData.Profile.Id);
                                }
                            }
                            else
                            {
                                Debug.LogError(LOGTAG +
                                               "[OnVRMeetingMultiplayerRequestControlContentWindowEvent] Unable to find the user data of the requester, id : " +
                                               inEvent.requesterId);
                            }
                        }
                        // @Already have a co-owner
                        else
                        {
                            // Reached when the window already has at least one co-owner.
                            Debug.Log(LOGTAG +
                                      "[OnVRMeetingMultiplayerRequestControlContentWindowEvent] Current co-owner : " +
                                      tempWindow.MyPublishedContentWindowData.coOwnerIds);
                            // A repeat request from someone who is already co-owner gets no reply;
                            // it is only logged as a warning.
                            if (tempWindow.MyPublishedContentWindowData.HasCoOwnerId(inEvent.requesterId))
                            {
                                Debug.LogWarning(LOGTAG +
                                                 "[OnVRMeetingMultiplayerRequestControlContentWindowEvent] " +
                                                 "Requester is already a co-owner, but got his/her request again!");
                            }
                            else
                            {
                                // Example: if A is co-owner and B asks, B gets reason
                                // "hasOtherCoOwner" with the owner's id. B's reject handler then
                                // hides the waiting UI and leaves the request button disabled.
                                Debug.Log(LOGTAG +
                                          "[OnVRMeetingMultiplayerRequestControlContentWindowEvent] " +
                                          "There is another co-owner already, reject the request");
                                VRMeetingMultiplayerManager.instance.SendPDSRejectRequestControlContentWindowMessage(
                                    tempWindow.MyPublishedContentWindowData.guid,
                                    tempWindow.MyPublishedContentWindowData.ownerId, inEvent.requesterId,
                                    "hasOtherCoOwner");
                            }
                        }
                    }
                    // This is a window belong to other client
                    else
                    {
                        // Every non-owner client that sees the request disables its own request
                        // button. The cancel handler re-enables it when the co-owner list is
                        // empty, and so does the unrequest handler.
                        Debug.Log(LOGTAG +
                                  "[OnVRMeetingMultiplayerRequestControlContentWindowEvent] " +
                                  "Not window owner, disable the \"request btn\"");
                        // The button is disabled without checking whether this client is the one
                        // asking.
                        tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(false);
                    }
                }
                else
                {
                    // No local window has this guid, so ownership cannot be checked. The reply
                    // carries an empty owner id.
                    Debug.LogError(LOGTAG +
                                   "[OnVRMeetingMultiplayerRequestControlContentWindowEvent] Window not found, guid : " +
                                   inEvent.guid);
                    // The requester's reject handler only logs "noWindow" and changes no UI.
                    VRMeetingMultiplayerManager.instance.SendPDSRejectRequestControlContentWindowMessage(inEvent.guid,
                        "", inEvent.requesterId, "noWindow");
                }
            }

            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerRequestControlContentWindowEvent][Leave]");
        }

        /// <summary>
        /// Handles a co-owner giving up control. The owner removes them and syncs with the server;
        /// other clients get their request button back.
        /// </summary>
        private void OnVRMeetingMultiplayerUnRequestControlContentWindowEvent(
            VRMeetingMultiplayerUnRequestControlContentWindowEvent inEvent)
        {
            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerUnRequestControlContentWindowEvent][Enter]");

            // As in the other handlers, a null event only produces the Enter and Leave logs.
            if (null != inEvent)
            {
                // An unknown guid is only logged. Nothing is sent back in that case.
                PDSUiStackObj tempWindow = deviceRef.GetPublishedUiByGuid(inEvent.guid);
                if (null != tempWindow)
                {
                    // This is a window belong to me
                    if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id ==
                        tempWindow.MyPublishedContentWindowData.ownerId)
                    {
                        // Only the owner edits the co-owner list and uploads it.
                        Debug.Log(LOGTAG +
                                  "[OnVRMeetingMultiplayerUnRequestControlContentWindowEvent] " +
                                  "I am owner, co-owner gives up the control");
                        // An empty requester id cannot match a co-owner, so it is logged and
                        // ignored.
                        if (!string.IsNullOrEmpty(inEvent.requesterId))
                        {
                            // Ids that are not in the co-owner list are ignored without a log.
                            if (tempWindow.MyPublishedContentWindowData.HasCoOwnerId(inEvent.requesterId))
                            {
                                // Example: with coOwnerIds holding only "u2" and requesterId "u2",
                                // the list becomes empty. A later request then takes the
                                // IsCoOwnerEmpty branch and shows the prompt again.
                                Debug.Log(LOGTAG +
                                          "[OnVRMeetingMultiplayerUnRequestControlContentWindowEvent] Window guid : " +
                                          inEvent.guid + ", remove co-owner : " + inEvent.requesterId);
                                // The co-owner removal and the transform record both change the
                                // window's local data before it is uploaded by the next call.
                                tempWindow.MyPublishedContentWindowData.RemoveCoOwnerId(inEvent.requesterId);
                                // The window's current transform is written into its published
                                // data before the upload starts.
                                tempWindow.RecordTransformAndUpdateToPublishedContentWindowData();
                                // The upload is asynchronous. The UI changes and the refresh
                                // broadcast wait for the success callback.
                                tempWindow.UpdateRequesterDataToServer(
                                    delegate(string inStr)
                                    {
                                        // The co-owner icon is hidden and the unpublish button is
                                        // shown again only after the server accepts the change.
                                        // Then all clients are asked to refresh their published
                                        // window data.
                                        Debug.Log(LOGTAG +
                                                  "[OnVRMeetingMultiplayerUnRequestControlContentWindowEvent] UpdateRequesterDataToServer complete");

                                        // Remove co-owner icon
                                        tempWindow.StatusBar.CoOwnerIcon.Show(false);

                                        // Show "unpublish btn"
                                        tempWindow.StatusBar.StatusBarView.ShowUnPublishBtn(true);

                                        // Broadcast so that the other clients reload the updated
                                        // co-owner list.
                                        VRMeetingMultiplayerManager.instance
                                            .SendPDSAskToRefreshPublishedContentWindowDataMessage();
                                    }, delegate(string inErr)
                                    {
                                        // On failure the co-owner is already removed from the
                                        // local data, but the icon and buttons keep their previous
                                        // state.
                                        Debug.LogError(LOGTAG +
                                                       "[OnVRMeetingMultiplayerUnRequestControlContentWindowEvent] Remove co-owner failed, err : " +
                                                       inErr);
                                    });
                            }
                        }
                        else
                        {
                            // Logged only; the co-owner list is not touched.
                            Debug.LogError(LOGTAG +
                                           "[OnVRMeetingMultiplayerUnRequestControlContentWindowEvent] Requester id is null or empty");
                        }
                    }
                    // This is a window belong to other client, and him/her is "my" co-owner
                    else
                    {
                        // Switch to "reuqest control bar"
                        tempWindow.StatusBar.StatusBarView.SwitchToRequestControlBtn();
                        // Non-owners switch their bar back to the request button and enable it, so
                        // anyone can ask for control again.
                        tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(true);
                    }
                }
                else
                {
                    // Only logged; no reply is sent.
                    Debug.LogError(LOGTAG +
                                   "[OnVRMeetingMultiplayerUnRequestControlContentWindowEvent] Window not found, guid : " +
                                   inEvent.guid);
                }
            }

            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerUnRequestControlContentWindowEvent][Leave]");
        }

        /// <summary>
        /// Acceptance of a request: turns this window's status bar into the co-owner control state.
        /// The handler does not check ownership itself; it assumes the event reaches the client
        /// that was accepted.
        /// </summary>
        private void OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent(
            VRMeetingMultiplayerAcceptRequestControlContentWindowEvent inEvent)
        {
            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent][Enter]");

            if (null != inEvent)
            {
                Debug.Log(
                    LOGTAG +
                    "[OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent] window guid :" +
                    inEvent.guid);
                // An unknown guid is only logged, and no buttons change.
                PDSUiStackObj tempWindow = deviceRef.GetPublishedUiByGuid(inEvent.guid);
                if (null != tempWindow)
                {
                    // Only in non-VR mode is the transform-bar button shown. It and the flat
                    // button are disabled or hidden while the window is big-screen sized.
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        tempWindow.StatusBar.StatusBarView.ShowOpenTransformBarBtn(true);
                        if (tempWindow.IsSizeAsBigScreen())
                        {
                            tempWindow.StatusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
                            tempWindow.StatusBar.StatusBarView.ShowFlatBtn(false);
                        }
                        else
                        {
                            tempWindow.StatusBar.StatusBarView.SetOpenTransformBarBtnEnable(true);
                            tempWindow.StatusBar.StatusBarView.ShowFlatBtn(true);
                        }
                    }

                    // Order of steps: hide the waiting UI, disable the request button, enable the
                    // owner-controllable buttons, close any mirror window, show the
                    // presentation-window button, then set the cast-to-big-screen menu from the
                    // number of big screens.
                    tempWindow.ShowWaitingRequestControlUi(false);
                    tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(false);
                    tempWindow.StatusBar.StatusBarView.SetOwnerControlableBtnsEnable(true);
                    tempWindow.StatusBar.OnCloseMirrorWindowBtnClick();
                    tempWindow.StatusBar.StatusBarView.MirrorBtnsView.ShowPresentationWindowBtn(true);
                    tempWindow.StatusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();

                    // 只要不是大螢幕的樣子，我都要show scale button
                    tempWindow.StatusBar.StatusBarView.ShowOpenScaleBtn(true);
                    // The scale button shown just above is hidden again for big-screen-sized
                    // windows, and drag is turned off for them.
                    if (tempWindow.IsSizeAsBigScreen())
                    {
                        tempWindow.StatusBar.SetEnableDrag(false);
                        tempWindow.StatusBar.StatusBarView.ShowOpenScaleBtn(false);
                    }
                    else
                    {
                        tempWindow.StatusBar.SetEnableDrag(true);
                    }

                    Debug.Log(LOGTAG +
                              "[OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent] isLockTransform : " +
                              tempWindow.MyPublishedContentWindowData.isLockTransform);
                    // The lock flag is applied last, so it overrides the drag setting chosen
                    // above. Example: a window that is not big-screen sized and is locked gets
                    // drag on, then off, and a disabled scale menu. A big-screen window that is
                    // unlocked keeps drag off.
                    if (tempWindow.MyPublishedContentWindowData.isLockTransform)
                    {
                        tempWindow.StatusBar.StatusBarView.SwitchToUnlockTransformBtn();
                        tempWindow.StatusBar.SetEnableDrag(false);
                        tempWindow.StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                    }
                    else
                    {
                        // watch中如果不是大螢幕 不能關掉當前window的drag功能
                        if (!tempWindow.IsSizeAsBigScreen())
                        {
                            // Drag is restored only for windows that are not big-screen sized, so
                            // big-screen windows stay fixed even when unlocked.
                            tempWindow.StatusBar.SetEnableDrag(true);
                        }

                        // The unlocked state shows the lock button, which lets the co-owner lock
                        // the transform.
                        tempWindow.StatusBar.StatusBarView.SwitchToLockTransformBtn();
                    }
                }
                else
                {
                    // Only logged; nothing is shown to the user.
                    Debug.LogError(
                        LOGTAG +
                        "[OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent] Window not found, guid : " +
                        inEvent.guid);
                }
            }

            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent][Leave]");
        }

        /// <summary>
        /// Maps the owner's reason string to the requester's UI. The request handler sends
        /// "noWindow", "hasOtherCoOwner" and "NotAllow"; "isRequesting" and "reject" are also
        /// handled here.
        /// </summary>
        private void OnVRMeetingMultiplayerRejectRequestControlContentWindowEvent(
            VRMeetingMultiplayerRejectRequestControlContentWindowEvent inEvent)
        {
            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerRejectRequestControlContentWindowEvent][Enter]");

            if (null != inEvent)
            {
                // The window may be null. "noWindow" ignores it, and every other case checks it
                // before use.
                PDSUiStackObj tempWindow = deviceRef.GetPublishedUiByGuid(inEvent.guid);
                Debug.Log(LOGTAG +
                          "[OnVRMeetingMultiplayerRejectRequestControlContentWindowEvent] reason : " +
                          inEvent.reason);
                switch (inEvent.reason)
                {
                    // The owner had no such window, so the request state is left as it is.
                    case "noWindow":
                        Debug.LogError(LOGTAG +
                                       "[OnVRMeetingMultiplayerRejectRequestControlContentWindowEvent] The owner cannot find the window, do nothing");
                        break;
                    // "isRequesting" and "hasOtherCoOwner" have the same effect: the waiting UI
                    // closes and both the request button and the owner-controllable buttons stay
                    // disabled.
                    case "isRequesting":
                        if (null != tempWindow)
                        {
                            tempWindow.ShowWaitingRequestControlUi(false);
                            tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(false);
                            tempWindow.StatusBar.StatusBarView.SetOwnerControlableBtnsEnable(false);
                        }

                        break;
                    case "hasOtherCoOwner":
                        if (null != tempWindow)
                        {
                            tempWindow.ShowWaitingRequestControlUi(false);
                            tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(false);
                            tempWindow.StatusBar.StatusBarView.SetOwnerControlableBtnsEnable(false);
                        }

                        break;
                    // "NotAllow", "reject" and any unrecognised reason all return the bar to an
                    // enabled request button, so the user can ask again.
                    case "NotAllow":
                    case "reject":
                    default:
                        if (null != tempWindow)
                        {
                            tempWindow.ShowWaitingRequestControlUi(false);
                            tempWindow.StatusBar.StatusBarView.SwitchToRequestControlBtn();
                            tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(true);
                            tempWindow.StatusBar.StatusBarView.SetOwnerControlableBtnsEnable(false);
                        }

                        break;
                }
            }

            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerRejectRequestControlContentWindowEvent][Leave]");
        }

        /// <summary>
        /// Handles a requester withdrawing a request. The owner closes the prompt, and other
        /// clients restore their bar to match the current co-owner state.
        /// </summary>
        private void OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent(
            VRMeetingMultiplayerCancelRequestControlContentWindowEvent inEvent)
        {
            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent][Enter]");

            if (null != inEvent)
            {
                // This handler alone checks deviceRef, and it returns early if the device is gone.
                if (null == deviceRef)
                {
                    Debug.LogError(LOGTAG +
                                   "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent][Leave] Device is null, might be destroyed");
                    return;
                }

                // A missing window ends the handler early; only the Leave log is written in that
                // path.
                PDSUiStackObj tempWindow = deviceRef.GetPublishedUiByGuid(inEvent.guid);
                if (null == tempWindow)
                {
                    Debug.LogError(LOGTAG +
                                   "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent][Leave] tempWindow is null, might be destroyed");
                    return;
                }

                // This is a window belong to me
                if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id ==
                    tempWindow.MyPublishedContentWindowData.ownerId)
                {
                    // The owner closes the prompt that was opened for this requester.
                    Debug.Log(LOGTAG +
                              "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent] I am the owner, requester cancel the request");
                    // The canceller's id is passed along with false; the prompt had been opened
                    // with the requester's id.
                    tempWindow.ShowSomeoneRequestControlUi(false, inEvent.requesterId);
                }
                // This is a window belong to other client
                else
                {
                    // Non-owners rebuild their bar from the co-owner list in one of three cases:
                    // the list is empty, the local user is in it, or someone else is in it.
                    Debug.Log(LOGTAG +
                              "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent] Not window owner, requester cancel the request");

                    // No co-owner, so clients can see the "request btn"
                    if (tempWindow.MyPublishedContentWindowData.IsCoOwnerEmpty())
                    {
                        // No co-owner exists, which reverses the disable done when the request was
                        // first seen.
                        Debug.Log(LOGTAG +
                                  "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent] No co-owner, enable the \"request control btn\"");
                        tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(true);
                    }
                    // I am the co-owner
                    else if (tempWindow.MyPublishedContentWindowData.HasCoOwnerId(
                        VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                    {
                        // The local user is already co-owner. The full co-owner bar is restored:
                        // both prompts close, the control bar appears with casting hidden, the
                        // owner controls are enabled and visible, and the give-up button is shown
                        // enabled.
                        Debug.LogWarning(LOGTAG +
                                         "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent] " +
                                         "Local client is co-owner, but got \"cancel\" request message");
                        tempWindow.ShowWaitingRequestControlUi(false);
                        tempWindow.ShowSomeoneRequestControlUi(false, "");
                        tempWindow.StatusBar.StatusBarView.SwitchToControlBar();
                        tempWindow.StatusBar.StatusBarView.ShowCastToBigScreenBtn(false);
                        tempWindow.StatusBar.SetOwnerControlableBtns(true);
                        tempWindow.StatusBar.ShowOwnerVisibleUis(true);
                        tempWindow.StatusBar.StatusBarView.SwitchToUnRequestControlBtn();
                        tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(true);
                    }
                    // Other co-owner already have the permission
                    else
                    {
                        // Another user holds co-control, so this client gets the requester bar
                        // with owner controls hidden and the request button shown but disabled.
                        Debug.Log(LOGTAG +
                                  "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent] Other user is co-owner");
                        tempWindow.StatusBar.StatusBarView.SwitchToRequesterBar();
                        tempWindow.StatusBar.SetOwnerControlableBtns(false);
                        tempWindow.StatusBar.ShowOwnerVisibleUis(false);
                        tempWindow.StatusBar.StatusBarView.SwitchToRequestControlBtn();
                        tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(false);
                    }
                }
            }
            else
            {
                // Unlike the other handlers, this one logs a null event as an error.
                Debug.LogError(LOGTAG +
                               "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent] Input event is null");
            }

            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerCancelRequestControlContentWindowEvent][Leave]");
        }

        /// <summary>
        /// Busy reply from an owner whose prompt is already open for another requester.
        /// </summary>
        private void OnVRMeetingMultiplayerUnderRequestingControlContentWindowEvent(
            VRMeetingMultiplayerUnderRequestingControlContentWindowEvent inEvent)
        {
            Debug.Log(LOGTAG +
                      "[OnVRMeetingMultiplayerUnderRequestingControlContentWindowEvent][Enter] guid : " +
                      inEvent.guid);
            // This handler has no null check on the event or on deviceRef before this lookup.
            PDSUiStackObj tempWindow = deviceRef.GetPublishedUiByGuid(inEvent.guid);
            if (null != tempWindow)
            {
                // Same UI result as the "isRequesting" and "hasOtherCoOwner" rejects: the waiting
                // UI closes and the request and owner-controllable buttons stay disabled.
                tempWindow.ShowWaitingRequestControlUi(false);
                tempWindow.StatusBar.StatusBarView.SetRequestControlBtnEnable(false);
                tempWindow.StatusBar.StatusBarView.SetOwnerControlableBtnsEnable(false);
            }

            Debug.Log(LOGTAG + "[OnVRMeetingMultiplayerUnderRequestingControlContentWindowEvent][Leave]");
        }
    }
}
