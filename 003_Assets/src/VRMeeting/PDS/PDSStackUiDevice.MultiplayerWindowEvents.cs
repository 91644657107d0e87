/*
 * Applies meeting-wide changes to shared content windows and answers queries that ask how many
 * windows of each kind exist. Each multiplayer handler looks up the target window by its guid in
 * publishedUis and then acts on it: it deletes the window, rescales it, flattens or restores it,
 * locks its decoration or transform, turns a PDF or PPT page, or offers a 360 image view. Deletion
 * also keeps unpublishedUiGuids and contentWindows in step and sends a stop-receiving telemetry
 * event. The query handlers reply at once on the EventBus with a count from CountWindowType, or
 * with panels.Count.
 */
using CommonComponent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Dialog;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.StdNtf;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Telemetry;
using VRMeeting.Users;

namespace VRMeeting.PDS
{
    public partial class PDSStackUiDevice : MonoBehaviour
    {
        //Callback from vr meeting
        void OnVRMeetingMultiplayerDelContentWindowEvent(VRMeetingMultiplayerDelContentWindowEvent inEvent)
        {
            // A null event is only logged; nothing is removed and no events are sent.
            if (inEvent == null)
            {
                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] inEvent is null");
            }
            else
            {
                // An empty guid is treated like a missing one, so the lookup below is never tried
                // with it.
                if (string.IsNullOrEmpty(inEvent.guid) == true)
                {
                    Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] guid is null or empty");
                }
                else
                {
                    Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] User : " + inEvent.senderPlayerId + " try to delete/unshare window, guid : " + inEvent.guid);
                    // A guid that is not in publishedUis falls through silently, with only the log
                    // line above, so a repeated delete for the same window does nothing the second
                    // time.
                    if (publishedUis.ContainsKey(inEvent.guid) == true)
                    {
                        // The guid is recorded at most once, even if delete events for it arrive
                        // several times before the entry is gone.
                        if (!unpublishedUiGuids.Contains(inEvent.guid))
                        {
                            unpublishedUiGuids.Add(inEvent.guid);
                        }

                        // This else-if chain finds the content type by which controller component
                        // the window carries, checked in the order virtual desktop, movie,
                        // picture, PowerPoint, PDF, web page, whiteboard, so at most one telemetry
                        // event is sent. For example, a picture window matches the third test and
                        // reports category File with FileType.Picture. A window with none of these
                        // components sends no telemetry but is still destroyed below.
                        if (publishedUis[inEvent.guid].GetComponent<PDSContentWindowVirtualDesktopMenuController>())
                        {
                            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] TelemetryStopReceivingContentEvent, FileType.VirtualDesktop: " + inEvent.guid);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.VirtualDesktop, FileType.VirtualDesktop, inEvent.guid));
                        }
                        else if (publishedUis[inEvent.guid].GetComponent<PDSContentWindowMovMenuController>())
                        {
                            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] TelemetryStopReceivingContentEvent, FileType.Movie: " + inEvent.guid);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.Movie, inEvent.guid));

                        }
                        else if (publishedUis[inEvent.guid].GetComponent<PDSContentWindowPicMenuController>())
                        {
                            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] TelemetryStopReceivingContentEvent, FileType.Picture: " + inEvent.guid);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.Picture, inEvent.guid));

                        }
                        else if (publishedUis[inEvent.guid].GetComponent<PDSContentWindowPptMenuController>())
                        {
                            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] TelemetryStopReceivingContentEvent, FileType.PowerPoint: " + inEvent.guid);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.PowerPoint, inEvent.guid));

                        }
                        else if (publishedUis[inEvent.guid].GetComponent<PDSContentWindowPdfMenuController>())
                        {
                            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] TelemetryStopReceivingContentEvent, FileType.Pdf: " + inEvent.guid);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.Pdf, inEvent.guid));

                        }
                        else if (publishedUis[inEvent.guid].GetComponent<PDSContentWindowWebPageMenuController>())
                        {
                            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] TelemetryStopReceivingContentEvent, FileType.Webpage: " + inEvent.guid);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.WebNonVideo, FileType.Webpage, inEvent.guid));

                        }
                        else if (publishedUis[inEvent.guid].GetComponent<PDSContentWindowWhiteboardController>())
                        {
                            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerDelContentWindowEvent] TelemetryStopReceivingContentEvent, FileType.Whiteboard: " + inEvent.guid);
                            EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.Whiteboard, FileType.Whiteboard, inEvent.guid));

                        }

                        // The base controller, if present, is cleaned up before its GameObject is
                        // destroyed: first it is dropped from the contentWindows list, then its
                        // flat UI is destroyed, then it is closed. A window without this component
                        // skips straight to the destroy.
                        PDSContentWindowBaseController tempContentWindowBaseController = publishedUis[inEvent.guid].GetComponent<PDSContentWindowBaseController>();
                        if (null != tempContentWindowBaseController)
                        {
                            RemoveFromContentWindowlList(tempContentWindowBaseController);
                            tempContentWindowBaseController.DestroyFlatUi();
                            tempContentWindowBaseController.Close();
                        }

                        // Unity's Destroy takes effect after the current frame, so the dictionary
                        // entry can still be read right after this call.
                        Destroy(publishedUis[inEvent.guid].gameObject);
                        // The key is checked again so the destroy event and the removal happen
                        // only if the entry is still present after the cleanup calls above.
                        if (publishedUis.ContainsKey(inEvent.guid) == true)
                        {
                            // Listeners get the destroy notice while the guid is still in
                            // publishedUis; the entry is removed on the next line.
                            EventBus.TriggerEvent(new PDSDestroyPublishedWindowEvent(inEvent.guid));
                            publishedUis.Remove(inEvent.guid);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The event's guid is used only for logging. No window is built from the event itself: all
        /// content window data is fetched again, and building or clearing windows is left to the
        /// completion callback.
        /// </summary>
        void OnVRMeetingMultiplayerPublishNewContentWindowEvent(VRMeetingMultiplayerPublishNewContentWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerPublishNewContentWindowEvent] User : " + inEvent.senderPlayerId + " publish a new window, guid : " + inEvent.guid);

            //Because time running in different client may be different, so the local data may exsit before new content window request arrive
            //Ensure: Old window generated -> Local client publish anew window(new window request arrive) -> local data is not update -> generate new window -> local data updated
            GetContentWindowsData(OnGetContentWindowDataRequestCompleteAndClearNoOwnerWindow);
        }
        /// <summary>
        /// The three scale components are packed into one Vector3 as given. An unknown guid is
        /// ignored without an error log, unlike the flat and lock handlers.
        /// </summary>
        void OnVRMeetingMultiplayerScaleContentWindowEvent(VRMeetingMultiplayerScaleContentWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerScaleContentWindowEvent] User : " + inEvent.senderPlayerId + ", scaleX : " + inEvent.scaleX + ", scaleY : " + inEvent.scaleY + ", scaleZ : " + inEvent.scaleZ);
            if (publishedUis.ContainsKey(inEvent.guid) == true)
            {
                publishedUis[inEvent.guid].UpdateScale(new Vector3(inEvent.scaleX, inEvent.scaleY, inEvent.scaleZ));
            }
        }
        void OnVRMeetingMultiplayerSetFlatContentWindowEvent(VRMeetingMultiplayerSetFlatContentWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerSetFlatContentWindowEvent] User : " + inEvent.senderPlayerId + ", flat : " + inEvent.flat);

            // The flat flag is written to the window's data before the visuals change, so the data
            // matches what is shown; if the data is null the visuals still change.
            if (publishedUis.ContainsKey(inEvent.guid) == true)
            {
                if (null != publishedUis[inEvent.guid])
                {
                    if (publishedUis[inEvent.guid].MyPublishedContentWindowData != null)
                    {
                        publishedUis[inEvent.guid].MyPublishedContentWindowData.isFlat = inEvent.flat;
                    }

                    // Going flat builds the flat UI first and then hides the 3D window object.
                    // Coming back aligns the window with the flat UI before DestroyFlatUi runs,
                    // while the flat UI still exists, so the window reappears where the flat UI
                    // was, and only then shows it again.
                    if (inEvent.flat == true)
                    {
                        publishedUis[inEvent.guid].GenerateFlatUi();
                        publishedUis[inEvent.guid].gameObject.SetActive(false);
                    }
                    else
                    {
                        publishedUis[inEvent.guid].MakeTransformAlignWithFlatUi();
                        publishedUis[inEvent.guid].DestroyFlatUi();
                        publishedUis[inEvent.guid].gameObject.SetActive(true);
                    }

                    // The update event is sent for any window entry that is not null, whether flat
                    // was turned on or off and even if its data was null.
                    EventBus.TriggerEvent(new PDSContentWindowUpdateFlatEvent(inEvent.guid, inEvent.flat));
                }
            }
            else
            {
                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerSetFlatContentWindowEvent] Not found window guid : " + inEvent.guid);
            }
        }
        void OnVRMeetingMultiplayerSetDecoLockContentWindowEvent(VRMeetingMultiplayerSetDecoLockContentWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerSetDecoLockContentWindowEvent] User : " + inEvent.senderPlayerId + ", decoLock : " + inEvent.decoLock);

            // Unlike the flat handler, the lock state and its visual switch both depend on the
            // window data being present. A null data object leaves the window unchanged, and no
            // error is logged.
            if (publishedUis.ContainsKey(inEvent.guid) == true)
            {
                if (null != publishedUis[inEvent.guid])
                {
                    if (publishedUis[inEvent.guid].MyPublishedContentWindowData != null)
                    {
                        publishedUis[inEvent.guid].MyPublishedContentWindowData.isLocked = inEvent.decoLock;
                        // A true decoLock switches the window to the locked decoration and false
                        // switches it back to unlocked, so the flag and the visuals stay in step.
                        if (inEvent.decoLock == true)
                        {
                            publishedUis[inEvent.guid].SwitchToDecoLock();
                        }
                        else
                        {
                            publishedUis[inEvent.guid].SwitchToDecoUnlock();
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerSetDecoLockContentWindowEvent] Not found window guid : " + inEvent.guid);
            }
        }
        void OnVRMeetingMultiplayerSetLockTransformContentWindowEvent(VRMeetingMultiplayerSetLockTransformContentWindowEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerSetLockTransformContentWindowEvent][Enter] User : " + inEvent.senderPlayerId + ", set window : " + inEvent.guid + ", lock transform : " + inEvent.lockTransform);
            // Both early returns log an error and leave the window untouched: first when the guid
            // is unknown, then when its entry is null.
            if (publishedUis.ContainsKey(inEvent.guid) != true)
            {
                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerSetLockTransformContentWindowEvent] Window guid not found");
                return;
            }

            PDSUiStackObj tempTargetUi = publishedUis[inEvent.guid];
            if (null == tempTargetUi)
            {
                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerSetLockTransformContentWindowEvent] tempTargetUi is null");
                return;
            }

            // Dragging is the inverse of the lock. For example, lockTransform true gives
            // SetEnableDrag(false). The owner buttons are set up again before the per-button
            // changes below, which then adjust that result.
            tempTargetUi.UpdateLockTransformData(inEvent.lockTransform);
            tempTargetUi.SetEnableDrag(!inEvent.lockTransform);
            tempTargetUi.SetupOwnerButtons();

            // Locking disables publish, cast and the scale menu button, hides the flat button, and
            // turns the toggle into an unlock button. The scale menu is closed before its open
            // button is disabled, so a menu that is already open is closed rather than left
            // showing.
            if (true == inEvent.lockTransform)
            {
                tempTargetUi.StatusBar.StatusBarView.SetPublishBtnEnable(false);
                tempTargetUi.StatusBar.StatusBarView.SetCastRootBtnEnable(false);
                tempTargetUi.StatusBar.StatusBarView.OnCloseScaleMenuBtnClick();
                tempTargetUi.StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                tempTargetUi.StatusBar.StatusBarView.SwitchToUnlockTransformBtn();
                tempTargetUi.StatusBar.StatusBarView.ShowFlatBtn(false);

                // The transform bar button is changed only in non-VR mode; in VR mode it keeps its
                // current state.
                if (true == VRSystem.instance.IsNonVRMode)
                {
                    tempTargetUi.StatusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
                }

                //Check local client is in co-owner instead owner
                if (tempTargetUi.MyPublishedContentWindowData != null &&
                    tempTargetUi.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id) == true)
                {
                    // A co-owner has the cast-to-big-screen and unpublish buttons hidden whether
                    // the window is being locked or unlocked; only the scale menu button differs,
                    // turned off when locked and on when unlocked.
                    Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerSetLockTransformContentWindowEvent] Local client is co-owner");
                    tempTargetUi.StatusBar.StatusBarView.ShowCastToBigScreenBtn(false);
                    tempTargetUi.StatusBar.StatusBarView.ShowUnPublishBtn(false);
                    tempTargetUi.StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                }
            }
            else
            {
                // Unlocking re-enables the same buttons, shows the lock button and shows the flat
                // button again. The scale menu stays closed; only its open button becomes usable.
                tempTargetUi.StatusBar.StatusBarView.SetPublishBtnEnable(true);
                tempTargetUi.StatusBar.StatusBarView.SetCastRootBtnEnable(true);
                tempTargetUi.StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(true);
                tempTargetUi.StatusBar.StatusBarView.SwitchToLockTransformBtn();
                tempTargetUi.StatusBar.StatusBarView.ShowFlatBtn(true);

                if (true == VRSystem.instance.IsNonVRMode)
                {
                    tempTargetUi.StatusBar.StatusBarView.SetOpenTransformBarBtnEnable(true);
                }

                //Check local client is in co-owner instead owner
                if (tempTargetUi.MyPublishedContentWindowData != null &&
                    tempTargetUi.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id) == true)
                {
                    Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerSetLockTransformContentWindowEvent] Local client is co-owner");
                    tempTargetUi.StatusBar.StatusBarView.ShowCastToBigScreenBtn(false);
                    tempTargetUi.StatusBar.StatusBarView.ShowUnPublishBtn(false);
                    tempTargetUi.StatusBar.StatusBarView.SetOpenScaleMenuBtnEnable(true);
                }
            }
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerSetLockTransformContentWindowEvent][Leave]");
        }
        void OnVRMeetingMultiplayerPdfContentWindowChangePageEvent(VRMeetingMultiplayerPdfContentWindowChangePageEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerPdfContentWindowChangePageEvent] target guid : " + inEvent.guid + ", page : " + inEvent.page);

            if (publishedUis.ContainsKey(inEvent.guid) == true)
            {
                // The stored window is cast with "as", so the result is null when the window is
                // not a PDF controller. In that case an error is logged and no page changes.
                PDSContentWindowPdfMenuController tempPdfMenuController = publishedUis[inEvent.guid] as PDSContentWindowPdfMenuController;
                if (null != tempPdfMenuController)
                {
                    tempPdfMenuController.BeRequestToShowSpecificPage(inEvent.page);
                }
                else
                {
                    Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerPdfContentWindowChangePageEvent] The window is not a PDF window");
                }
            }
            else
            {
                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerPdfContentWindowChangePageEvent] unable to find the the window, guid :" + inEvent.guid);
            }
        }
        void OnVRMeetingMultiplayerPptContentWindowChangePageEvent(VRMeetingMultiplayerPptContentWindowChangePageEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerPptContentWindowChangePageEvent] target guid : " + inEvent.guid + ", page : " + inEvent.page);
            if (publishedUis.ContainsKey(inEvent.guid) == true)
            {
                // As for PDF, a window of another type gives null here, and the page request is
                // dropped with an error log.
                PDSContentWindowPptMenuController tempPptMenuController = publishedUis[inEvent.guid] as PDSContentWindowPptMenuController;
                if (null != tempPptMenuController)
                {
                    tempPptMenuController.BeRequestToShowSpecificPage(inEvent.page);
                }
                else
                {
                    Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerPptContentWindowChangePageEvent] The window is not a PPT window");
                }
            }
            else
            {
                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerPptContentWindowChangePageEvent] unable to find the the window, guid :" + inEvent.guid);
            }
        }
        void OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent(VRMeetingMultiplayerOwnerEnter360ImageModeEvent inEvent)
        {
            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent][Enter] target guid : " + inEvent.guid);
            // The guid is checked before the user is asked, so no dialog opens for a window that
            // does not exist.
            if (publishedUis.ContainsKey(inEvent.guid) != true)
            {
                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent] Unable to find target window");
                return;
            }

            // The sender must be an online user with a non-empty profile name, because that name
            // is passed to the dialog as its only format argument. Otherwise no dialog opens and
            // an error is logged.
            User tempSenderUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(inEvent.senderPlayerId);
            if (tempSenderUser != null && string.IsNullOrEmpty(tempSenderUser.Profile.Name) == false)
            {
                // The dialog text and buttons are passed as localization keys. The accept and deny
                // actions run only when the user answers, not during this handler.
                VRMeetingDialogManager.instance.OpenDialog("EnterImage360ModeDialog", VRMeetingDialogManager.DialogPriority.Info,
                    VRMeetingDialogManager.DialogType.AltatroConfirmCancel,
                    "STRING_MessageMenu_Message_360ImageSharingRequest_Title",
                    "STRING_MessageMenu_Message_360ImageSharingRequest_Desc",
                    "STRING_MessageMenu_Btn_Accept",
                    "STRING_MessageMenu_Btn_Deny",
                    () =>
                    {
                        Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent] User clicked accept");
                        // Every picture window in contentWindows has its 360 sphere hidden first,
                        // including the target, so afterwards only the target's sphere can be
                        // shown.
                        for (int i = 0; i < contentWindows.Count; i++)
                        {
                            PDSContentWindowPicMenuController tempPicMenuController = contentWindows[i] as PDSContentWindowPicMenuController;
                            if (null != tempPicMenuController)
                            {
                                tempPicMenuController.Hide360ImageSphere();
                            }
                        }

                        // Because accept can run long after the event arrived, the window is
                        // looked up again; if it was deleted in the meantime, nothing is shown and
                        // an error is logged.
                        if(publishedUis.ContainsKey(inEvent.guid) == true && null != publishedUis[inEvent.guid])
                        {
                            PDSContentWindowPicMenuController tempPicMenuController = publishedUis[inEvent.guid] as PDSContentWindowPicMenuController;
                            if (null != tempPicMenuController)
                            {
                                Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent] Found the pic window, try to enter 360 mode");
                                tempPicMenuController.ShowImageOnSphere();
                            }
                            else
                            {
                                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent] Unable to get the pic window, do nothing");
                            }
                        }
                        else
                        {
                            Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent] The pic window should been destroyed, do nothing");
                        }
                    },
                    () =>
                    {
                        // Deny changes no window state and sends nothing back to the sender.
                        Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent] User clicked deny");
                    },
                    true,
                    true,
                    new string[] { tempSenderUser.Profile.Name });
            }
            else
            {
                Debug.LogError("[PDSStackUiDevice][OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent] Unable to find user : " + inEvent.senderPlayerId);
            }

            Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerOwnerEnter360ImageModeEvent][Leave]");
        }

        // Query
        void OnPDSQueryPrivatePicWindowNumEvent(PDSQueryPrivatePicWindowNumEvent inEvent)
        {
            // Each query handler replies at once with a return event carrying one count. The
            // private queries pass false to CountWindowType and the published queries pass true,
            // each with the controller type that matches the query.
            EventBus.TriggerEvent(new PDSReturnPrivatePicWindowNumEvent(CountWindowType<PDSContentWindowPicMenuController>(false)));
        }
        void OnPDSQueryPrivatePdfWindowNumEvent(PDSQueryPrivatePdfWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPrivatePdfWindowNumEvent(CountWindowType<PDSContentWindowPdfMenuController>(false)));
        }
        void OnPDSQueryPrivatePptWindowNumEvent(PDSQueryPrivatePptWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPrivatePptWindowNumEvent(CountWindowType<PDSContentWindowPptMenuController>(false)));
        }
        void OnPDSQueryPrivateMovWindowNumEvent(PDSQueryPrivateMovWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPrivateMovWindowNumEvent(CountWindowType<PDSContentWindowMovMenuController>(false)));
        }
        void OnPDSQueryPrivateWebPageWindowNumEvent(PDSQueryPrivateWebPageWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPrivateWebPageWindowNumEvent(CountWindowType<PDSContentWindowWebPageMenuController>(false)));
        }
        void OnPDSQueryPrivateVirDesktopWindowNumEvent(PDSQueryPrivateVirDesktopWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPrivateVirDesktopWindowNumEvent(CountWindowType<PDSContentWindowVirtualDesktopMenuController>(false)));
        }
        void OnPDSQueryPublishedPicWindowNumEvent(PDSQueryPublishedPicWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPublishedPicWindowNumEvent(CountWindowType<PDSContentWindowPicMenuController>(true)));
        }
        void OnPDSQueryPublishedPdfWindowNumEvent(PDSQueryPublishedPdfWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPublishedPdfWindowNumEvent(CountWindowType<PDSContentWindowPdfMenuController>(true)));
        }
        void OnPDSQueryPublishedPptWindowNumEvent(PDSQueryPublishedPptWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPublishedPptWindowNumEvent(CountWindowType<PDSContentWindowPptMenuController>(true)));
        }
        void OnPDSQueryPublishedMovWindowNumEvent(PDSQueryPublishedMovWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPublishedMovWindowNumEvent(CountWindowType<PDSContentWindowMovMenuController>(true)));
        }
        void OnPDSQueryPublishedWebPageWindowNumEvent(PDSQueryPublishedWebPageWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPublishedWebPageWindowNumEvent(CountWindowType<PDSContentWindowWebPageMenuController>(true)));
        }
        void OnPDSQueryPublishedVirDesktopWindowNumEvent(PDSQueryPublishedVirDesktopWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPublishedVirDesktopWindowNumEvent(CountWindowType<PDSContentWindowVirtualDesktopMenuController>(true)));
        }
        /// <summary>
        /// Whiteboard windows have only a published count here; no private whiteboard query is
        /// handled.
        /// </summary>
        void OnPDSQueryPublishedWhiteboardWindowNumEvent(PDSQueryPublishedWhiteboardWindowNumEvent inEvent)
        {
            EventBus.TriggerEvent(new PDSReturnPublishedWhiteboardWindowNumEvent(CountWindowType<PDSContentWindowWhiteboardController>(true)));
        }
        void OnPDSQueryPanelNumEvent(PDSQueryPanelNumEvent inEvent)
        {
            // The panel count is the size of the panels collection; it does not depend on content
            // type or on whether a panel is published.
            EventBus.TriggerEvent(new PDSReturnPanelNumEvent(panels.Count));
        }
    }
}
