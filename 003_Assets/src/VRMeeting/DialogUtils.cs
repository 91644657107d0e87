/*
 * Runs the flow for leaving a meeting room. It picks a destination (a portal's own launch target,
 * the owning container space, or the personal lobby) from the current room token and its org type.
 * It may show a leave confirmation dialog or a clear-room dialog, and then starts the transition.
 * All state is static and shared by every caller: the reused leave dialog, the `isLeaving` guard
 * that lets only one return-to-container or return-to-lobby go through until `ResetLeavingVFB`,
 * and `leavePortal`. `ShowLeaveSessionDialogVFB` sets `leavePortal`, and `ForceLeaveSessionVFB`
 * clears it. When `leavePortal` is set, confirm actions use its `CheckCcuThenTransitToOtherRoom`
 * instead of `OnBackToCantainerSpace`.
 */
using UnityEngine;
using SmartLocalization;
using CommonComponent;
using VerseHomeUI;
using System.Collections.Generic;
using VRMeeting;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using CallbackDefs;
using System;
using VRMeeting.Data;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using TelemetryEvents = VRMeeting.Events.TelemetryEvents;

using VRMeeting.Menu;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.VerseHome.LoadingProgress;

namespace VRMeeting
{
    /// <summary>
    /// Stateless in its API but not in behaviour: the three static fields below carry one leave
    /// flow across dialog callbacks and web responses, so a second leave started before the first
    /// finishes sees the same dialog, portal and guard.
    /// </summary>
    public static class DialogUtils
    {
        /// <summary>
        /// Filled by `OpenViverseHomeDialogue` and cleared by `DestroyViverseHomeDialogue`, both
        /// through `ref`. The cancel handler, the clean-room step and both back paths destroy it
        /// before moving on.
        /// </summary>
        private static ViverseHomeDialog leaveSessionDialogueController;
        /// <summary>
        /// Set only after `OnBackToCantainerSpace` or `OnBackToLobby` has dispatched a leave. While
        /// it is true, both of them return at once. Only `ResetLeavingVFB` sets it back to false.
        /// </summary>
        private static bool isLeaving = false;
        /// <summary>
        /// Read when each confirm or keep callback is built. If it is non-null, that portal's
        /// `CheckCcuThenTransitToOtherRoom` replaces `OnBackToCantainerSpace` as the leave action.
        /// </summary>
        private static AltatroSuperAppPortalController leavePortal;
        
        /// <summary>
        /// Builds the substitution data for a common dialog message. Each non-null value becomes a
        /// variable, flagged for localization only when the flags array reaches its index. Example:
        /// values {"A", null, "B"} with flags {true} gives ("A", true) and ("B", false), because
        /// "B" sits at index 2 and the flags array has length 1.
        /// </summary>
        public static VRMeetingDialogManager.CommonMessageAdditionString GenerateCommonAdditionText(string pattern, string[] values, bool[] isSupportLocaizations = null)
        {
            // A null or empty values array returns null instead of an object with no variables, so
            // callers must handle null.
            if (null != values && values.Length > 0)
            {
                List<VRMeetingDialogManager.CommonMessageVariable> vars = new List<VRMeetingDialogManager.CommonMessageVariable>();
                for (int i = 0; i < values.Length; ++i)
                {
                    // Null entries are dropped, so the result can be shorter than `values`. An
                    // array of only nulls gives an empty variable array, not null.
                    if (null != values[i])
                    {
                        // The flag is looked up by the original index `i`, not by the position in
                        // `vars`, so dropping a null does not shift later flags.
                        VRMeetingDialogManager.CommonMessageVariable tempVar = new VRMeetingDialogManager.CommonMessageVariable(values[i], (null != isSupportLocaizations && (isSupportLocaizations.Length > i)) ? isSupportLocaizations[i] : false);
                        vars.Add(tempVar);
                    }
                }
                return new VRMeetingDialogManager.CommonMessageAdditionString(pattern, vars.ToArray());
            }
            return null;
        }
        
        /// <summary>
        /// Entry point for the leave button. It first resolves a scene key, taken from the portal
        /// or from the custom scene of the container that owns this room. With no scene key it
        /// goes, in order, to the clean dialog for permitted guests, to a direct portal launch, or
        /// to the lobby. With a scene key it either leaves at once (when "don't show again" is set)
        /// or opens the confirmation dialog.
        /// </summary>
        public static void ShowLeaveSessionDialogVFB(AltatroSuperAppPortalController portalController)
        {
            Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB]");

            // Stored before any branch so every callback built later in this flow (confirm, keep,
            // clean) binds to this portal, including null.
            leavePortal = portalController;

            // Staying empty means no custom scene was found, which selects the branch at the
            // "IsNullOrEmpty(sceneKey)" check.
            string sceneKey = "";
            if (null != portalController)
            {
                sceneKey = portalController.DownloadSceneKey;
            }
            else
            {
                // With no portal, the key is found through the room's owning container: dynamic or
                // persistent table, then `belongToContainer`, then
                // `ContainerMeetings[...].customScene`.
                string currentRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                string orgToken = "";
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(currentRoomToken))
                {
                    if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.DynamicMeetings.ContainsKey(currentRoomToken))
                    {
                        orgToken = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.DynamicMeetings[currentRoomToken].belongToContainer;
                    }
                }
                else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(currentRoomToken))
                {
                    if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.PersistentMeetings.ContainsKey(currentRoomToken))
                    {
                        orgToken = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.PersistentMeetings[currentRoomToken].belongToContainer;
                    }
                }
                // `ContainsKey` guards the lookup, so a room whose container is not cached leaves
                // `sceneKey` empty instead of throwing.
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ContainerMeetings.ContainsKey(orgToken))
                {
                    sceneKey = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ContainerMeetings[orgToken].customScene;
                }
            }

            bool isUriPortal = false;
            // Without a scene key, the leave dialog is never shown. Each route below starts a
            // transition or returns.
            if (string.IsNullOrEmpty(sceneKey))
            {
                bool isGuestAndAllowBackToContainer = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsGuestAndAllowBackToContainer();
                string orgMeetingToken = "";
                string currentRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                if (!string.IsNullOrEmpty(currentRoomToken))
                {
                    // `orgMeetingToken` is only used to test whether the room belongs to a
                    // container for the guest check below. A failed lookup leaves it empty, which
                    // rules out that route.
                    VRMeeting.Data.OrgMeetingAndTypeModel orgMeetingAndTypeModel = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentRoomToken);
                    if (null != orgMeetingAndTypeModel)
                    {
                        orgMeetingToken = orgMeetingAndTypeModel.belongToContainer;
                    }
                    else
                    {
                        Debug.LogError("[DialogUtils::ShowLeaveSessionDialogVFB] Failed to get org meeting data.");
                    }
                }
                else
                {
                    Debug.LogError("[DialogUtils::ShowLeaveSessionDialogVFB] File room token is null.");
                }
                // A guest who may return to the container, in a room that has one, goes through
                // the clean-room step instead of the lobby.
                if (isGuestAndAllowBackToContainer && !string.IsNullOrEmpty(orgMeetingToken))
                {
                    Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB] isGuestAndAllowBackToContainer");
                    OpenCleanSessionDialogue();
                    return;
                }
                if (null != leavePortal)
                {
                    // Any one of the three launch fields being non-empty means the portal can
                    // launch its target itself, so the transition starts here with no dialog.
                    if (!string.IsNullOrEmpty(leavePortal.GetData().IntentActivity) || !string.IsNullOrEmpty(leavePortal.GetData().Uri) || !string.IsNullOrEmpty(leavePortal.GetData().LanuncherScene))
                    {
                        Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB]: data has IntentActivity, uri, or LanuncherScene, just use portal to launch it.");
                        isUriPortal = true;
                        leavePortal.CheckCcuThenTransitToOtherRoom();
                    }
                }
                // No portal, or a portal with no launch data, sends the user to the personal
                // lobby.
                if (!isUriPortal)
                {
                    Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB]: go back to personal lobby");
                    OnBackToLobby();
                    return;
                }
            }

            Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB]: sceneKey: " + sceneKey);
            Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB]: isUriPortal: " + isUriPortal);
            // `isUriPortal` can only be true when the portal transition has already been started
            // above, so nothing is left to do.
            if (isUriPortal)
            {
                Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB]: Portal has Uri data, earily return");
                return;
            }

            // From here on, `sceneKey` is non-empty.
            string tempToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            //Skip the default logic if user has previously checked the checkbox
            string temp;
            // Uses the same "LeaveMeetingDialog" id that `ShowLeaveSessionDialogueImp` passes to
            // `ActiveCheckBox`, so ticking that box turns on this shortcut next time. The out
            // string is not read.
            if (VRMeetingDialogManager.instance.GetDontShowAgain("LeaveMeetingDialog", out temp))
            {
                Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB] Don't show leave dialogue");
                //Directly leaves when user has checked the don't ask me again option
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(tempToken))
                {
                    Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB] IsMeetingOrgTypePersistent");
                    if (null == leavePortal)
                    {
                        OnBackToCantainerSpace();
                    }
                    else
                    {
                        leavePortal.CheckCcuThenTransitToOtherRoom();
                    }
                    return;
                }

                // Dynamic rooms still get the clean-room check even when the leave dialog is
                // skipped. A room of neither type takes no action in this branch.
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(tempToken))
                {
                    Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB] IsMeetingOrgTypeDynamic");
                    OpenCleanSessionDialogue();
                    return;
                }
            }
            else
            {
                Debug.Log("[DialogUtils::ShowLeaveSessionDialogVFB] OpenLeaveSessionDialogue");
                OpenLeaveSessionDialogue();
            }
        }
        
        /// <summary>
        /// Shows the leave confirmation for the current room. The title needs a space name: it uses
        /// the cached org data when that has a name, and otherwise asks `GetSpaceInfo`
        /// asynchronously. Confirm in a persistent room leaves through the portal or container.
        /// Confirm in a dynamic room goes to the clean-room step.
        /// </summary>
        private static void OpenLeaveSessionDialogue()
        {
            Debug.Log("[DialogUtils::OpenLeaveSessionDialogue]");
            Debug.Log("[DialogUtils::OpenLeaveSessionDialogue]: CloseDialog: DialogIdCleanRoom");
            // Closes any open clear-room dialog first, so it is not left behind the leave dialog.
            VRMeetingDialogManager.instance.CloseDialog("ClearRoom");

            string currentRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
        
            OrgMeetingAndTypeModel orgMeetingAndTypeModel = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentRoomToken);
            if (null != orgMeetingAndTypeModel && !string.IsNullOrEmpty(orgMeetingAndTypeModel.name))
            {
                Debug.Log("[DialogUtils::OpenLeaveSessionDialogue] Has space name in local, no need to get it from OMC");
                // The ternary reads `leavePortal` now, so the confirm action is bound to whichever
                // portal is stored at this moment.
                ShowLeaveSessionDialogueImp(orgMeetingAndTypeModel.name, currentRoomToken,
                    leavePortal == null ? new Action(OnBackToCantainerSpace) : leavePortal.CheckCcuThenTransitToOtherRoom,
                    new Action(() =>
                    {
                        OpenCleanSessionDialogue();
                    }));
            }
            else
            {
                Debug.Log("[DialogUtils::OpenLeaveSessionDialogue] No space name in local, need to get it from OMC");
                // Asynchronous. The "End" log below can print before the dialog appears, and the
                // ternaries inside the callback read `leavePortal` when the response arrives.
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(currentRoomToken,
                    (inSpaceInfo) =>
                    {
                        if (null != inSpaceInfo)
                        {
                            ShowLeaveSessionDialogueImp(inSpaceInfo.space.name, currentRoomToken,
                                leavePortal == null ? new Action(OnBackToCantainerSpace) : leavePortal.CheckCcuThenTransitToOtherRoom,
                                new Action(() =>
                                {
                                    OpenCleanSessionDialogue();
                                }));
                        }
                        else
                        {
                            // A null space info still opens the dialog, with an empty name, so the
                            // title becomes the leave text plus a trailing space.
                            ShowLeaveSessionDialogueImp("", currentRoomToken,
                                leavePortal == null ? new Action(OnBackToCantainerSpace) : leavePortal.CheckCcuThenTransitToOtherRoom,
                                new Action(() =>
                                {
                                    OpenCleanSessionDialogue();
                                }));
                        }
                    },
                    (inErr) =>
                    {
                        // On a request error only a log is written. No dialog opens and the user
                        // stays in the room.
                        Debug.LogError("[DialogUtils::OpenLeaveSessionDialogue] Err: " + inErr.Msg);
                    }, true);
            }
            Debug.Log("[DialogUtils::OpenLeaveSessionDialogue] : End");
        }
        
        /// <summary>
        /// Same dialog and name lookup as `OpenLeaveSessionDialogue`, but the caller's callback is
        /// the confirm action for both persistent and dynamic rooms, and `leavePortal` is not used.
        /// Cancel still runs `OnLeaveSessionCancel`.
        /// </summary>
        public static void OpenLeaveSessionDialogueWithCb(Action inCb)
        {
            Debug.Log("[DialogUtils::OpenLeaveSessionDialogueWithCb]");
            Debug.Log("[DialogUtils::OpenLeaveSessionDialogueWithCb]: CloseDialog: DialogIdCleanRoom");
            VRMeetingDialogManager.instance.CloseDialog("ClearRoom");

            string currentRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            OrgMeetingAndTypeModel orgMeetingAndTypeModel = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentRoomToken);
            if (null != orgMeetingAndTypeModel && !string.IsNullOrEmpty(orgMeetingAndTypeModel.name))
            {
                Debug.Log("[DialogUtils::OpenLeaveSessionDialogueWithCb] Has space name in local, no need to get it from OMC");
                // `inCb` is passed twice because `ShowLeaveSessionDialogueImp` chooses between the
                // two by room type.
                ShowLeaveSessionDialogueImp(orgMeetingAndTypeModel.name, currentRoomToken, inCb, inCb);
            }
            else
            {
                Debug.Log("[DialogUtils::OpenLeaveSessionDialogueWithCb] No space name in local, need to get it from OMC");
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(currentRoomToken,
                    (inSpaceInfo) =>
                    {
                        if (null != inSpaceInfo)
                        {
                            ShowLeaveSessionDialogueImp(inSpaceInfo.space.name, currentRoomToken, inCb, inCb);
                        }
                        else
                        {
                            ShowLeaveSessionDialogueImp("", currentRoomToken, inCb, inCb);
                        }
                    },
                    (inErr) =>
                    {
                        Debug.LogError("[DialogUtils::OpenLeaveSessionDialogueWithCb] Err: " + inErr.Msg);
                    }, true);
            }
            Debug.Log("[DialogUtils::OpenLeaveSessionDialogueWithCb] : End");
        }

        /// <summary>
        /// Fills the shared dialog. The title is the localized leave text, a space, then the space
        /// name; for example "Leave" and "Team Room" give "Leave Team Room". The confirm callback
        /// is chosen by the room's org type. The "don't show again" checkbox is registered here.
        /// </summary>
        private static void ShowLeaveSessionDialogueImp(string inSpaceName, string inRoomToken,
            Action inCbForPersistent, Action inCbForDynamic)
        {
            string spaceName = inSpaceName;
            string title = LanguageManager.Instance.GetTextValue("STRING_Viverse_MessageMenu_Btn_Leave");
            title = title + " " + spaceName;

            // Passing by `ref` lets the manager store the dialog in the static field, where later
            // callers destroy it.
            VRMeetingDialogManager.instance.OpenViverseHomeDialogue(ref leaveSessionDialogueController, "LeaveMeetingDialog");
            leaveSessionDialogueController.SetTitleText(title);
            leaveSessionDialogueController.SetContentText("");
            leaveSessionDialogueController.SetCancelBtnKey("STRING_MessageMenu_Btn_Cancel");
            leaveSessionDialogueController.SetConfirmBtnKey("STRING_Viverse_MessageMenu_Btn_Leave");

            // Persistent is checked before dynamic. A room matching neither logs an error, and
            // this method sets no confirm callback for it.
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(inRoomToken))
            {
                Debug.Log("[DialogUtils::ShowLeaveSessionDialogueImp]: Set ConfirmCallback if room is persistent");
                leaveSessionDialogueController.SetConfirmCallback(inCbForPersistent);
            }
            else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(inRoomToken))
            {
                Debug.Log("[DialogUtils::ShowLeaveSessionDialogueImp]: Set ConfirmCallback if room is dynamic");
                leaveSessionDialogueController.SetConfirmCallback(inCbForDynamic);
            }
            else
            {
                Debug.LogError("[DialogUtils::ShowLeaveSessionDialogueImp] Unable to get org meeting room type, room token : " + inRoomToken);
            }

            // Cancel always uses the same handler, whichever confirm callback was set.
            leaveSessionDialogueController.SetCancelCallback(OnLeaveSessionCancel);

            leaveSessionDialogueController.SetAlwaysMoveInFrontOfPlayer(true);
            // The checkbox id must match the key read by `GetDontShowAgain` in
            // `ShowLeaveSessionDialogVFB` for the skip to work.
            leaveSessionDialogueController.ActiveCheckBox("LeaveMeetingDialog", "STRING_MessageMenu_CheckBox_DontShowAgain", VRMeetingDialogManager.DialogType.ViverseConfirmCancelWithCheckBoxOption);
            leaveSessionDialogueController.AdjustCheckBoxOrder(5);
            // `Open` is called here only in non-VR mode.
            if (VRSystem.instance.IsNonVRMode)
            {
                leaveSessionDialogueController.Open();
            }
        }

        /// <summary>
        /// Runs after a dynamic-room leave is chosen. It destroys the leave dialog and counts what
        /// the user has placed in the room. If anything exists, it asks whether to clear it: Clear
        /// sets the wait flag and then leaves, while Keep leaves without it. If nothing exists, it
        /// leaves immediately.
        /// </summary>
        private static void OpenCleanSessionDialogue()
        {
            Debug.Log("[DialogUtils::OpenCleanSessionDialogue]");

            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leaveSessionDialogueController);

            Debug.Log("[DialogUtils::OpenCleanSessionDialogue]: CloseDialog: DialogIdCleanRoom");
            VRMeetingDialogManager.instance.CloseDialog("ClearRoom");
            // Any one of four self-owned counts being above zero is enough to ask: published
            // windows, annotations, 3D drawn lines, or models.
            if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedSelfWindowsNum() > 0 ||
                ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedSelfAnnotationNumber() > 0 ||
                Draw3D.PDSDraw3DDevice.Instance.GetSelfLinesCount() > 0 ||
                VRMeeting.Menu.ModelViewingDevice.instance.GetSelfModelCount() > 0)
            {
                Debug.Log(
                    "[DialogUtils::OpenCleanSessionDialogue]: OpenDialog: DialogIdCleanRoom, the number of self published window or annotation is more than 0");
                // The confirm button (Clear) runs `OnCleanRoomAndBackToCantainer`, and the cancel
                // button (Keep) runs the plain leave through the portal or container.
                VRMeetingDialogManager.instance.OpenDialog("ClearRoom",
                    VRMeetingDialogManager.DialogPriority.Info,
                    VRMeetingDialogManager.DialogType.ViverseConfirmCancel, "STRING_Viewer_MessageMenu_Title_ClearSpace",
                    "STRING_Viewer_MessageMenu_Message_ClearSpace",
                    "STRING_Viewer_MessageMenu_Btn_Clear", "STRING_Viewer_MessageMenu_Btn_Keep",
                    OnCleanRoomAndBackToCantainer,
                    leavePortal == null ? new Action(OnBackToCantainerSpace) : leavePortal.CheckCcuThenTransitToOtherRoom,
                    true, false);
            }
            else
            {
                Debug.Log("[DialogUtils::OpenCleanSessionDialogue] No self published window and annotations");
                // Nothing to clear, so the user leaves with no further dialog.
                if (null == leavePortal)
                {
                    OnBackToCantainerSpace();
                    return;
                }

                leavePortal.CheckCcuThenTransitToOtherRoom();
            }
        }

        /// <summary>
        /// Clear-then-leave. The wait flag on the business manager is set before either transition
        /// starts, so it is already in place when the leave is handled.
        /// </summary>
        private static void OnCleanRoomAndBackToCantainer()
        {
            Debug.Log("[DialogUtils::OnCleanRoomAndBackToCantainer]");

            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.NeedToWaitUnPublishWindowThenTransit = true;
            if (null == leavePortal)
            {
                OnBackToCantainerSpace();
                return;
            }
            leavePortal.CheckCcuThenTransitToOtherRoom();
        }
        
        /// <summary>
        /// Cancel fires the close-portal event and destroys the dialog. `isLeaving` and
        /// `leavePortal` are left unchanged.
        /// </summary>
        private static void OnLeaveSessionCancel()
        {
            Debug.Log("[DialogUtils::OnLeaveSessionCancel]");

            EventBus.TriggerEvent(new ViverseCloseSuperAppPortalEvent());

            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leaveSessionDialogueController);
        }

        /// <summary>
        /// Returns the user to the container space that owns the current room. A dynamic room goes
        /// to its container when the user may go there; member data is read from the local tables,
        /// and otherwise the container is fetched from the server. A dynamic-room guest without
        /// permission goes to their own selected container. A persistent room goes to its container
        /// from the tables. Any failed lookup falls back to the personal office: it sets
        /// `IsDirectlyPersonalOffice`, clears `IsRoomToRoom`, fires the leave-cause and menu
        /// events, and moves to `RoomDisconnectionState`.
        /// </summary>
        private static void OnBackToCantainerSpace()
        {
            Debug.Log("[DialogUtils::OnBackToCantainerSpace]");
            
            // Stops a second leave once one has been dispatched, for example from a double click
            // or a dialog callback firing after a forced leave.
            if (isLeaving)
            {
                Debug.Log("[DialogUtils::OnBackToCantainerSpace]: isLeaving, early return");
                return;
            }
            
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leaveSessionDialogueController);
            VRMeetingDialogManager.instance.CloseDialog("ClearRoom");
            // The try covers only the synchronous part. Exceptions thrown later inside the
            // web-request callbacks are not caught here.
            try
            {
                string currentToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                // Captured by the async callbacks below and filled with the container's room id,
                // token, `partCode` as password, and custom scene before being handed to
                // `CreateLeavePortalInFrontOfUserThenLeave`.
                ViverseSuperAppPortalModel portal = new ViverseSuperAppPortalModel();
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(currentToken))
                {
                    Debug.Log("[DialogUtils::OnBackToCantainerSpace] LEAVE_FROM_DYNAMIC");
                    
                    // Either condition is enough, so a non-guest is always allowed back, and a
                    // guest is allowed only when `IsGuestAndAllowBackToContainer` says so.
                    bool isReadyBackToOrgSpace = false;
                    if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsGuestAndAllowBackToContainer())
                    {
                        Debug.Log("[DialogUtils::OnBackToCantainerSpace] Allow guest back to container");
                        isReadyBackToOrgSpace = true;
                    }

                    if (!VRMeetingDataManager.instance.UsersData.Me.IsGuest)
                    {
                        Debug.Log("[DialogUtils::OnBackToCantainerSpace] Not guest");
                        isReadyBackToOrgSpace = true;
                    }

                    if (isReadyBackToOrgSpace)
                    {
                        Debug.Log("[DialogUtils::OnBackToCantainerSpace] Back to container");
                        if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.DynamicMeetings.ContainsKey(currentToken))
                        {
                            string orgContainerToken = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.DynamicMeetings[currentToken].belongToContainer;
                            // Indexed without `ContainsKey`. A missing container throws
                            // `KeyNotFoundException`, which the `SystemException` catch handles,
                            // so `isLeaving` stays false and a later call can try again.
                            OrgMeetingAndTypeModel tempOrgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ContainerMeetings[orgContainerToken];
                            portal.RoomId = tempOrgMeetingData.roomId;
                            portal.RoomToken = tempOrgMeetingData.roomToken;
                            portal.Password = tempOrgMeetingData.partCode;
                            portal.sceneKey = tempOrgMeetingData.customScene;
                            CreateLeavePortalInFrontOfUserThenLeave(portal);
                        }
                        else
                        {
                            Debug.Log("[DialogUtils::OnBackToCantainerSpace] Unable to find dynamic space information from token, the user might be not org member, need to get container information from server");
                            // When the room is missing from the dynamic table, this lookup
                            // supplies its `belongToContainer`. With no data at all, the user goes
                            // to the personal office.
                            OrgMeetingAndTypeModel tempOrgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentToken);
                            if (null == tempOrgMeetingData)
                            {
                                Debug.LogError("[DialogUtils::OnBackToCantainerSpace] tempOrgMeetingData is null, back to vfb personal office");
                                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                                //Log telemetry event for the room leave
                                EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                                EventBus.TriggerEvent(new MenuItemSelectEvent());
                                EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                            }
                            else
                            {
                                Debug.Log("[DialogUtils::OnBackToCantainerSpace] try to get container info from server");
                                RetrieveOrgMeetingTypeByRoomTokenInputData inputData = new RetrieveOrgMeetingTypeByRoomTokenInputData();
                                // The server is asked for the container's own meeting data, keyed
                                // by the container token.
                                inputData.roomToken = tempOrgMeetingData.belongToContainer;
                                VrMeetingWebServiceHelperForCustomScene vrMeetingWebServiceHelperForCustomScene = new VrMeetingWebServiceHelperForCustomScene();
                                vrMeetingWebServiceHelperForCustomScene.RetrieveOrgMeetingTypeByRoomTokenRequest(inputData,
                                    (inStr) =>
                                    {
                                        OrgMeetingAndTypeModel orgAndMeetingTypeData = null;
                                        try
                                        {
                                            // A parse exception logs and returns without starting
                                            // any leave, even though `isLeaving` has already been
                                            // set by then.
                                            orgAndMeetingTypeData = JsonUtility.FromJson<OrgMeetingAndTypeModel>(inStr);
                                        }
                                        catch (Exception e)
                                        {
                                            Debug.LogError("[DialogUtils::OnBackToCantainerSpace] e : " + e.Message + ", raw :  " + inStr);
                                            return;
                                        }
                                        portal.RoomId = orgAndMeetingTypeData.roomId;
                                        portal.RoomToken = orgAndMeetingTypeData.roomToken;
                                        portal.Password = orgAndMeetingTypeData.partCode;
                                        portal.sceneKey = orgAndMeetingTypeData.customScene;
                                        CreateLeavePortalInFrontOfUserThenLeave(portal);
                                    },
                                    (inErr) =>
                                    {
                                        // A failed request takes the same personal-office fallback
                                        // as a missing lookup.
                                        Debug.LogError("[DialogUtils::OnBackToCantainerSpace] inErr : " + inErr + ", back to vfb personal office");
                                        VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                                        ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                                        //Log telemetry event for the room leave
                                        EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                                        EventBus.TriggerEvent(new MenuItemSelectEvent());
                                        EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                                    });
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("[DialogUtils::OnBackToCantainerSpace] Guest not allow back to container, try to return to self container.");
                        // Looks up the organization and container the user selected, so a guest
                        // who cannot return to this room's container is sent to their own instead.
                        VrMeetingWebServiceHelperForVfbUserSelectedOrg vrMeetingWebServiceHelperForVfbUserSelectedOrg = new VrMeetingWebServiceHelperForVfbUserSelectedOrg();
                        vrMeetingWebServiceHelperForVfbUserSelectedOrg.RetrieveUserSelectedOrgIdAndContainerRequest((inStr) =>
                        {
                            Debug.Log("[DialogUtils::OnBackToCantainerSpace] RetrieveUserSelectedOrgIdAndContainer complete");
                            UserSelectedOrgAndContainerData userSelectedOrgAndContainerData = null;
                            try
                            {
                                // A parse exception is only logged. The data stays null and the
                                // personal-office branch below runs.
                                userSelectedOrgAndContainerData = JsonUtility.FromJson<UserSelectedOrgAndContainerData>(inStr);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("[DialogUtils::OnBackToCantainerSpace] Exception : " + e.Message);
                            }

                            if (null == userSelectedOrgAndContainerData)
                            {
                                Debug.Log("[DialogUtils::OnBackToCantainerSpace] userSelectedOrgAndContainerData is null, back to vfb personal office");
                                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                                //Log telemetry event for the room leave
                                EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                                EventBus.TriggerEvent(new MenuItemSelectEvent());
                                EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                            }
                            else
                            {
                                Debug.Log("[DialogUtils::OnBackToCantainerSpace] User has selected container, auto join the container");
                                // The org-loaded event is fired before the container data is
                                // looked up, so it fires even when that lookup then fails.
                                EventBus.TriggerEvent(new ViverseBusinessOrgLoadedEvent());
                                // Directly use container token to get org container data
                                OrgMeetingAndTypeModel tempOrgContainerData =
                                    ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(userSelectedOrgAndContainerData.containerToken);
                                if (null != tempOrgContainerData)
                                {
                                    // Instead of a portal, a container door button is instantiated
                                    // from the prefab, detached to the scene root at unit scale,
                                    // given the container data, and made to click itself once it
                                    // can. The flag below records that this auto-join happened.
                                    GameObject viverseVfbContainerEntryBtnDoorTemplate = VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.viverseVfbContainerEntryBtnDoorTemplate;
                                    VfbContainerDoorEntryBtnController tempVfbContainerDoorEntryBtnController = GameObject.Instantiate(viverseVfbContainerEntryBtnDoorTemplate).GetComponent<VfbContainerDoorEntryBtnController>();
                                    tempVfbContainerDoorEntryBtnController.transform.SetParent(null);
                                    tempVfbContainerDoorEntryBtnController.transform.localScale = Vector3.one;
                                    tempVfbContainerDoorEntryBtnController.SetData(tempOrgContainerData);
                                    tempVfbContainerDoorEntryBtnController.WaitCanClickThenOnDoorBtnClick();
                                    ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.UserAutoJoinedSelectedContainer = true;
                                }
                                else
                                {
                                    Debug.LogError("[DialogUtils::OnBackToCantainerSpace] User joined container data is null");
                                    VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                                    //Log telemetry event for the room leave
                                    EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                                    EventBus.TriggerEvent(new MenuItemSelectEvent());
                                    EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                                }
                            }
                        },
                        (inErr) =>
                        {
                            Debug.LogError("[DialogUtils::OnBackToCantainerSpace] Get selected container failed, back to vfb personal office, err : " + inErr);
                            Debug.Log("[DialogUtils::OnBackToCantainerSpace] Back to vfb personal office");
                            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                            //Log telemetry event for the room leave
                            EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                            EventBus.TriggerEvent(new MenuItemSelectEvent());
                            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                        });
                    }
                }
                else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(currentToken))
                {
                    Debug.Log("[DialogUtils::OnBackToCantainerSpace] LEAVE_FROM_PERSISTENT");
                    // Both tables are indexed directly. A missing key throws and is caught below,
                    // leaving `isLeaving` false.
                    string orgContainerToken = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.PersistentMeetings[currentToken].belongToContainer;
                    OrgMeetingAndTypeModel tempOrgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ContainerMeetings[orgContainerToken];
                    portal.RoomId = tempOrgMeetingData.roomId;
                    portal.RoomToken = tempOrgMeetingData.roomToken;
                    portal.Password = tempOrgMeetingData.partCode;
                    portal.sceneKey = tempOrgMeetingData.customScene;
                    CreateLeavePortalInFrontOfUserThenLeave(portal);
                }
                else
                {
                    // Neither dynamic nor persistent, so there is no container to return to. The
                    // user goes to the personal office.
                    Debug.Log("[DialogUtils::OnBackToCantainerSpace] LEAVE_FROM_UNKOWN");
                    VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                    //Log telemetry event for the room leave
                    EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                    EventBus.TriggerEvent(new MenuItemSelectEvent());
                    EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                }
                // Set as soon as the synchronous part finishes, including the branches whose real
                // transition waits on a web response.
                isLeaving = true;
            }
            catch (SystemException e)
            {
                Debug.Log("[DialogUtils::OnBackToCantainerSpace] error:" + e.Message);
            }
        }

        /// <summary>
        /// The only place the guard is cleared. Until this runs, `OnBackToCantainerSpace` and
        /// `OnBackToLobby` ignore every call.
        /// </summary>
        public static void ResetLeavingVFB()
        {
            isLeaving = false;
        }

        public static bool GetIsLeaving()
        {
            return isLeaving;
        }

        /// <summary>
        /// Leaves without any dialog. `leavePortal` is cleared so every destination is worked out
        /// from the room token. Container rooms go to the lobby and persistent rooms to their
        /// container. Dynamic rooms set the clear-then-wait flag when `inClearSelfWindows` is true
        /// (the default) before returning to the container. A token matching none of the three
        /// types does nothing.
        /// </summary>
        public static void ForceLeaveSessionVFB(bool inClearSelfWindows = true)
        {
            Debug.Log("[DialogUtils::ForceLeaveSessionVFB]");

            leavePortal = null;

            string currentToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(currentToken))
            {
                Debug.Log("[DialogUtils::ForceLeaveSessionVFB] IsMeetingOrgTypeContainer and back to lobby");
                OnBackToLobby();
            }
            else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(currentToken))
            {
                Debug.Log("[DialogUtils::ForceLeaveSessionVFB] IsMeetingOrgTypePersistent and back to cantainer space");
                OnBackToCantainerSpace();
            }
            else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(currentToken))
            {
                Debug.Log("[DialogUtils::ForceLeaveSessionVFB] IsMeetingOrgTypeDynamic and clean room and back to cantainer space, inClearSelfWindows : " + inClearSelfWindows);
                if (inClearSelfWindows)
                {
                    OnCleanRoomAndBackToCantainer();
                }
                else
                {
                    OnBackToCantainerSpace();
                }
            }
        }

        /// <summary>
        /// Sends the user to the personal lobby through the disconnection state. It uses the same
        /// guard and dialog cleanup as `OnBackToCantainerSpace`, but unlike that method's fallbacks
        /// it fires no `MenuItemSelectEvent`.
        /// </summary>
        private static void OnBackToLobby()
        {
            Debug.Log("[DialogUtils::OnBackToLobby]");
            
            if (isLeaving)
            {
                Debug.Log("[DialogUtils::OnBackToLobby]: isLeaving, early return");
                return;
            }
            
            VRMeetingDialogManager.instance.DestroyViverseHomeDialogue(ref leaveSessionDialogueController);
            VRMeetingDialogManager.instance.CloseDialog("ClearRoom");
            try
            {
                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;

                //Log telemetry event for the room leave
                EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RoomDisconnectionState));
                // Set only when every step above completed. An exception leaves the guard false.
                isLeaving = true;
            }
            catch (SystemException e)
            {
                Debug.Log("[DialogUtils::OnBackToLobby] error:" + e.Message);
            }
        }

        /// <summary>
        /// Positions the destination portal in front of the user and fires the transit event. The
        /// portal sits 1.5 units ahead of the head along the flattened view direction and 1.5 units
        /// above the camera rig root, facing the head's yaw. Example: head at (2, 1.7, 3) looking
        /// toward +Z and tilted down, rig root y = 0, gives position (2, 1.5, 4.5). Both display
        /// modes use the same placement.
        /// </summary>
        private static void CreateLeavePortalInFrontOfUserThenLeave(ViverseSuperAppPortalModel portalData)
        {
            Debug.Log("[DialogUtils::CreateLeavePortalInFrontOfUserThenLeave]");

            Vector3 portalPosition;
            Vector3 portalRotation;
            if (VRSystem.instance.IsNonVRMode)
            {
                float tempCameraRigRootHeight = VRSystem.instance.CameraRigRoot.transform.position.y;
                Transform tempCameraHeadTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                Vector3 tempCameraForward = tempCameraHeadTransform.forward;
                // Dropping the vertical part before normalizing keeps the 1.5 offset horizontal
                // when the user looks up or down. Looking straight up or down leaves a near-zero
                // vector, which Unity normalizes to zero, so the portal then lands directly above
                // the rig point.
                tempCameraForward.y = 0;
                tempCameraForward.Normalize();
                Vector3 tempCameraPosition = tempCameraHeadTransform.position;
                Vector3 tempCameraRotation = tempCameraHeadTransform.rotation.eulerAngles;
                // The rig root height is used instead of the head height, so the portal height
                // does not depend on how tall the user is or how they are standing.
                portalPosition = new Vector3(tempCameraPosition.x, tempCameraRigRootHeight, tempCameraPosition.z) +
                                 new Vector3(0, 1.5f, 0) + tempCameraForward * 1.5f;
                // Only the yaw is kept, so the portal stays upright whatever the head's pitch or
                // roll.
                portalRotation = new Vector3(0f, tempCameraRotation.y, 0f);
            }
            else
            {
                float tempCameraRigRootHeight = VRSystem.instance.CameraRigRoot.transform.position.y;
                Transform tempCameraHeadTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                Vector3 tempCameraForward = tempCameraHeadTransform.forward;
                tempCameraForward.y = 0;
                tempCameraForward.Normalize();
                Vector3 tempCameraPosition = tempCameraHeadTransform.position;
                Vector3 tempCameraRotation = tempCameraHeadTransform.rotation.eulerAngles;
                portalPosition = new Vector3(tempCameraPosition.x, tempCameraRigRootHeight, tempCameraPosition.z) +
                                 new Vector3(0, 1.5f, 0) + tempCameraForward * 1.5f;
                portalRotation = new Vector3(0f, tempCameraRotation.y, 0f);
            }
            
            portalData.OpenOnPosition = portalPosition;
            portalData.OpenOnRotation = portalRotation;

            // Start to leave
            EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(portalData, null));
            Debug.Log("[DialogUtils::CreateLeavePortalInFrontOfUserThenLeave]:Leave");
        }
    }
}
