/*
 * Runs one version card in the minimap room info panel: it labels the room type, picks a status
 * icon, and sends the enter button to a portal, a confirmation dialog or a join input dialog.
 * SetRoomInformation must run first, because it fills the token, type and menu controller that
 * later steps read. UpdateRoomState then chooses a container, persistent or dynamic check. Each
 * check calls manager services with callbacks that end in a Show method, which sets the icons and
 * the enter button. Fields those callbacks write, such as canEnterDynamicSpaceDirectly and
 * ongoingDynamicSessionData, steer the later click.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using TMPro;
using SmartLocalization;

using CommonComponent;

using UnityEngine.Events;

using VRMeeting;
using VRMeeting.Events.PDS;
using VRMeeting.Events.Minimap;
using VRMeeting.Data;
using VRMeeting.TimeUtils;

using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.Events;

using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.BaseSession;
using VRMeeting.Vfb.Ui.Util;

namespace VRMeeting.Minimap
{
    public class MinimapRoomInfoVersionCard : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI versionText;
        [SerializeField] TextMeshProUGUI roomTypeText;
        /// <summary>
        /// Shown by ShowAvailableIcon and ShowInUseIcon, and hidden by OnEnable and by the locked
        /// and no-permission states. The card offers no entry until a check succeeds.
        /// </summary>
        [SerializeField] GameObject enterButton;
        [SerializeField] GameObject roomLockIcon;
        [SerializeField] GameObject roomNoPermissionIcon;
        [SerializeField] GameObject roomAvailableIcon;
        [SerializeField] GameObject roomFullIcon;
        /// <summary>
        /// Overlay turned on together with the no-permission icon in the locked and no-permission
        /// states, and turned off in the available and in-use states.
        /// </summary>
        [SerializeField] GameObject disabledMask;
        [SerializeField] MinimapDecisionDialog decisionDialog;
        [SerializeField] MinimapJoinInputDialog joinInputDialog; // For dynamic space
        /// <summary>
        /// Given by SetRoomInformation. It must be set before UpdateRoomState runs for a dynamic
        /// room, because the dynamic check reads it first.
        /// </summary>
        BusinessMinimapMenuController mapMenuController;

        /// <summary>
        /// Kept so OpenPortal and the decision dialog can reuse the room id, token, password and
        /// scene key from the portal model.
        /// </summary>
        ViverseSuperAppPortalModel portalVersionData;

        string roomName;
        string roomToken;
        string roomType;
        /// <summary>
        /// Falls back to "version 1" when the meeting data has no version text.
        /// </summary>
        string roomVersionInfo;

        bool isRoomLocked = false;
        bool isNoPermission = false;
        /// <summary>
        /// Written only by the permission reply in the container-member branch of the dynamic
        /// check. Until that reply arrives it stays false, so a click on a dynamic room opens the
        /// join input dialog.
        /// </summary>
        bool canEnterDynamicSpaceDirectly = false;
        /// <summary>
        /// Set only by the guest reply event handler and cleared in OnDisable. The container check
        /// reads it right after it triggers its query.
        /// </summary>
        bool isGuestAllowToContainer = false;
        /// <summary>
        /// Only assigned when a session matches the current time, and not reset in OnEnable, so
        /// otherwise it keeps the last match from an earlier check.
        /// </summary>
        DynamicSessionData ongoingDynamicSessionData; // If this dynamic space is on-going, save the corresponding time period data here.

        /// <summary>
        /// Resets the entry flags and hides every icon, the enter button and the mask. A reused
        /// card therefore shows nothing until UpdateRoomState's callbacks pick a state.
        /// </summary>
        void OnEnable()
        {
            isRoomLocked = false;
            isNoPermission = false;
            canEnterDynamicSpaceDirectly = false;

            roomLockIcon.SetActive(false);
            roomNoPermissionIcon.SetActive(false);
            roomAvailableIcon.SetActive(false);
            roomFullIcon.SetActive(false);
            enterButton.SetActive(false);
            disabledMask.SetActive(false);

            // Relabels with the current roomType. On a fresh card, before SetRoomInformation has
            // run, roomType is null and the label text becomes null.
            ChangeLanguage();

            // Listeners added here are removed in OnDisable, so the subscriptions last only while
            // the card is active.
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);

            CommonComponent.EventBus.StartListeningEvent<VfbReturnIsGuestAndBackToContainerEvent>(OnVfbReturnIsGuestAndBackToContainerEvent);
        }

        void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);

            CommonComponent.EventBus.StopListeningEvent<VfbReturnIsGuestAndBackToContainerEvent>(OnVfbReturnIsGuestAndBackToContainerEvent);

            // Cleared so that a guest reply from an earlier activation is not reused by the next
            // container check.
            isGuestAllowToContainer = false;
        }

        void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only a language change relabels the card; other settings changes are ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[ScreenCaptureController::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        /// <summary>
        /// Maps the three literal type strings to localized labels; any other value, including
        /// null, goes to the label unchanged. For example, roomType "dynamic" shows the localized
        /// dynamic label, while "custom" shows "custom". Nothing is written when no label is
        /// assigned.
        /// </summary>
        public void ChangeLanguage()
        {
            string roomTypeString = roomType;
            switch (roomType)
            {
                case "container":
                    roomTypeString = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Container");
                    break;
                case "persistent":
                    roomTypeString = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Persistent");
                    break;
                case "dynamic":
                    roomTypeString = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Dynamic");
                    break;
                default:
                    break;
            }
            if (roomTypeText != null)
            {
                roomTypeText.text = roomTypeString;
            }
        }


        /// <summary>
        /// Chooses a check by comparing roomType with the manager's type constants. The result
        /// appears later through callbacks, not on return. An unmatched type only logs, which
        /// leaves the icons as OnEnable left them.
        /// </summary>
        public void UpdateRoomState()
        {
            if (roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
            {
                UpdateRoomStateForContainerSpace();
            }
            else if (roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
            {
                UpdateRoomStateForPersistentSpace();
            }
            else if (roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
            {
                UpdateRoomStateForDynamicSpace();
            }
            else
            {
                Debug.LogError("[MinimapRoomInfoVersionCard::UpdateRoomState] The room type is unknown: " + roomType);
            }
        }

        /// <summary>
        /// A guest can be let in through a query and reply event. Anyone else, or a guest not let
        /// in, is shown as available only if roomToken is among their building ids. A failed lookup
        /// only logs, so no icon or enter button appears.
        /// </summary>
        void UpdateRoomStateForContainerSpace()
        {
            Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForContainerSpace][" + roomName + "]");

            if (VRMeetingDataManager.instance.UsersData.Me.IsGuest)
            { 
                // The flag is read right after this trigger. If the reply handler has not set it
                // by then, the code goes on to the building lookup below.
                CommonComponent.EventBus.TriggerEvent<VfbQueryIsGuestAndBackToContainerEvent>(new VfbQueryIsGuestAndBackToContainerEvent());

                if (isGuestAllowToContainer)
                {
                    Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForContainerSpace] Guest allowed back to container space [" + roomName + "] Show green icon.");

                    ShowAvailableIcon();

                    return;
                }
            }

            string userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // The callbacks read roomName and roomToken from the fields when they run, not when
            // the request is made.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(userId, inData =>
            {
                bool isMeContainerSpaceMember = false;
                // Linear search for a building whose id equals roomToken. An empty list means no
                // membership, which leads to the no-permission state.
                foreach (VfbUserBuildingInfo buildingInfo in inData.buildings)
                {
                    if (buildingInfo.building_id == roomToken)
                    {
                        isMeContainerSpaceMember = true;
                        break;
                    }
                }

                Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForContainerSpace][GetUserBuildings-Succeed][" + roomName + "] Is Me Container Space Member: " + isMeContainerSpaceMember);

                if (isMeContainerSpaceMember)
                {
                    Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForContainerSpace][GetUserBuildings-Succeed][" + roomName + "] Show green icon.");

                    ShowAvailableIcon();
                }
                else
                {
                    Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForContainerSpace][GetUserBuildings-Succeed][" + roomName + "] Show no permission icon.");
                    ShowNoPermissionIcon();
                }
            }, inErr =>
            {
                Debug.LogError("[MinimapRoomInfoVersionCard::UpdateRoomStateForContainerSpace][GetUserBuildings-Failed][" + roomName + "] Error: " + inErr.Msg);
            });
        }


        /// <summary>
        /// Two chained checks: permission first, then lock status only when permission is granted.
        /// The outcomes are no permission, locked or available. If either request fails, it only
        /// logs and the icons stay as they were.
        /// </summary>
        void UpdateRoomStateForPersistentSpace()
        {
            Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][" + roomName + "]");

            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfContainerOrPersistentSpace(
                roomToken,
                hasPermission =>
                {
                    Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][" + roomName + "] Token: " + roomToken + " - hasPermission: " + hasPermission.ToString());
                    if (hasPermission)
                    {
                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][" + roomName + "] Has permission, check room locked.");
                        // Reached only with permission, so a locked room never hides a missing
                        // permission.
                        ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(
                            roomToken,
                            (locked) =>
                            {
                                Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "] Token: " + roomToken + " - locked: " + locked.ToString());
                                if (locked)
                                {
                                    Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "] Show room locked icon.");
                                    ShowLockedIcon();
                                }
                                else
                                {
                                    Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "] Show available icon.");
                                    ShowAvailableIcon();
                                }
                            },
                            msg =>
                            {
                                Debug.LogError("[MinimapRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Failed][" + roomName + "] Error message: " + msg);
                            }
                        );
                    }
                    else
                    {
                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][" + roomName + "] Show no permission icon.");
                        ShowNoPermissionIcon();
                    }
                },
                errorMsg =>
                {
                    Debug.LogError("[MinimapRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Failed][" + roomName + "]" + errorMsg);
                }
            );
        }


        /// <summary>
        /// Members of the current container start a permission check and a lock check one after the
        /// other without waiting, then look up sessions if the room is unlocked. Everyone else runs
        /// a permission check first and a lock check second.
        /// </summary>
        void UpdateRoomStateForDynamicSpace()
        {
            Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][" + roomName + "]");

            // Read once, as the controller holds it at this moment; the value is not awaited or
            // refreshed.
            if (mapMenuController.IsMeCurrentContainerSpaceMember)
            {
                Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][" + roomName + "] I'm the current container space member. Check room lock.");

                // First check whether this room is the dynamic space and has permission
                // If yes, we can enter it directly. tell decision dialog to show permission granted
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(
                    roomToken,
                    (hasPermission) =>
                    {
                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Succeed][" + roomName + "] Has permission: " + hasPermission.ToString());
                        // Only this flag is set here. The icon comes from the lock check below,
                        // and nothing here orders this reply against that one.
                        canEnterDynamicSpaceDirectly = hasPermission;
                    },
                    (errorMsg) =>
                    {
                        // On failure the flag keeps its earlier value, which is false after
                        // OnEnable.
                        Debug.LogError("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Failed][" + roomName + "] Error message: " + errorMsg);
                    });

                // Check this room is not locked and has on-going dynamic space session
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(
                    roomToken,
                    (locked) =>
                    {
                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "] Token: " + roomToken + " - locked: " + locked.ToString());
                        if (locked)
                        {
                            Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "] Show room locked icon.");
                            ShowLockedIcon();
                        }
                        else
                        {
                            Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "] Not locked, check session on-going or not.");

                            // -5 / 5 minutes from now
                            RetrieveDynamicSessionTimePreiodInputModel input = new RetrieveDynamicSessionTimePreiodInputModel();
                            // This window only narrows what the service returns. Whether a session
                            // counts as ongoing is decided below against GetCurTimeStamp.
                            var startNow = DateTime.Now.AddMinutes(-5);
                            var endNow = DateTime.Now.AddMinutes(5);
                            input.startTimestamp = TimeUtility.DateTimeToTimestamp(startNow);
                            input.endTimestamp = TimeUtility.DateTimeToTimestamp(endNow);
                            input.token = roomToken;
                            VrMeetingWebServiceHelperForVfbDynamicSession webHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
                            webHelper.RetrieveDynamicSessionTimePeriodRequest(
                                input,
                                (dataMsg) =>
                                {
                                    long currentTimestamp = TimeUtility.GetCurTimeStamp();
                                    Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "] currentTimestamp: " + currentTimestamp);
                                    bool dynamicSpaceOngoing = false;
                                    // Parsed with JsonUtility, so dataMsg must be a JSON object
                                    // whose sessions array matches DynamicSessionDataArray.
                                    var dynamicSessionDataArray = JsonUtility.FromJson<DynamicSessionDataArray>(dataMsg);
                                    foreach (var theData in dynamicSessionDataArray.sessions)
                                    {
                                        var startTime = theData.sessionStartTime;
                                        var endTime = theData.sessionEndTime;
                                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "] A session: " + startTime + " - " + endTime);
                                        // A session counts when it is not removed and start <= now
                                        // < end. With start 1000 and end 2000, now 1500 matches
                                        // but now 2000 does not. The loop does not break, so when
                                        // several sessions match, the last one is kept.
                                        if (!theData.removed && (currentTimestamp >= startTime) && (currentTimestamp < endTime))
                                        {
                                            Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "] Session time overlap with now. The dynamic room is in use.");
                                            ongoingDynamicSessionData = theData;
                                            dynamicSpaceOngoing = true;
                                        }
                                    }

                                    if (dynamicSpaceOngoing)
                                    {
                                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "] Show in use icon.");

                                        // In-use shows the full icon but keeps the enter button
                                        // active, so entry still goes through the click handler
                                        // with the stored session.
                                        ShowInUseIcon();
                                    }
                                    else
                                    {
                                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "] Show available icon.");

                                        ShowAvailableIcon();
                                    }
                                },
                                (errorMsg) =>
                                {
                                    // A failed session lookup only logs, so the card shows no icon
                                    // or enter button.
                                    Debug.LogError("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Failed][" + roomName + "] Error message: " + errorMsg);
                                });
                        }
                    },
                    (msg) =>
                    {
                        // A failed lock check only logs, leaving the card without an icon or enter
                        // button.
                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Failed][" + roomName + "] Error message: " + msg);
                    }
                );
            }
            else
            {
                Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][" + roomName + "] I'm the current container space guest.");

                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(
                    roomToken,
                    (hasPermission) =>
                    {
                        // For a guest, permission is taken to mean that an invited session is
                        // ongoing. An unlocked room therefore shows in-use without a session
                        // lookup.
                        if (hasPermission)
                        {
                            Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][" + roomName + "] Has permission, meaning there is an invited session on-going. Check locked or not.");

                            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(
                                roomToken,
                                (locked) =>
                                {
                                    if (locked)
                                    {
                                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][" + roomName + "] Locked. Show locked icon.");
                                        ShowLockedIcon();
                                    }
                                    else
                                    {
                                        Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][" + roomName + "] Not locked. Show in use icon.");
                                        // On this path ongoingDynamicSessionData is not assigned,
                                        // so the dialogs receive whatever an earlier check stored.
                                        ShowInUseIcon();
                                    }
                                },
                                (errorMsg) =>
                                {
                                    Debug.LogError("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckLocked-Failed][" + roomName + "] Error message: " + errorMsg);
                                }
                            );
                        }
                        else
                        {
                            Debug.Log("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][" + roomName + "] Show no permission icon.");

                            ShowNoPermissionIcon();
                        }
                    },
                    (errorMsg) =>
                    {
                        Debug.LogError("[MinimapRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Failed][" + roomName + "] Error message: " + errorMsg);
                    });
            }
        }


        /// <summary>
        /// Available state: clears both flags, shows the available icon and the enter button, and
        /// hides the mask. Each object is null-checked here, so a missing reference only skips that
        /// object.
        /// </summary>
        private void ShowAvailableIcon()
        {
            isNoPermission = false;
            isRoomLocked = false;

            if (roomLockIcon != null)
            {
                roomLockIcon.SetActive(false);
            }
            if (roomNoPermissionIcon != null)
            {
                roomNoPermissionIcon.SetActive(false);
            }
            if (roomAvailableIcon != null)
            {
                roomAvailableIcon.SetActive(true);
            }
            if (roomFullIcon != null)
            {
                roomFullIcon.SetActive(false);
            }
            if (enterButton != null)
            {
                enterButton.SetActive(true);
            }
            if (disabledMask != null)
            {
                disabledMask.SetActive(false);
            }
        }

        /// <summary>
        /// Same as the available state, except the full icon replaces the available icon. The enter
        /// button stays active.
        /// </summary>
        private void ShowInUseIcon()
        {
            isNoPermission = false;
            isRoomLocked = false;

            if (roomLockIcon != null)
            {
                roomLockIcon.SetActive(false);
            }
            if (roomNoPermissionIcon != null)
            {
                roomNoPermissionIcon.SetActive(false);
            }
            if (roomAvailableIcon != null)
            {
                roomAvailableIcon.SetActive(false);
            }
            if (roomFullIcon != null)
            {
                roomFullIcon.SetActive(true);
            }
            if (enterButton != null)
            {
                enterButton.SetActive(true);
            }
            if (disabledMask != null)
            {
                disabledMask.SetActive(false);
            }
        }

        /// <summary>
        /// Sets isRoomLocked, shows the no-permission icon and the mask, hides the enter button,
        /// then relabels the room type.
        /// </summary>
        private void ShowLockedIcon()
        {
            isNoPermission = false;
            isRoomLocked = true;

            if (roomLockIcon != null)
            {
                roomLockIcon.SetActive(false);
            }
            if (roomNoPermissionIcon != null)
            {
                roomNoPermissionIcon.SetActive(true);
            }
            if (roomAvailableIcon != null)
            {
                roomAvailableIcon.SetActive(false);
            }
            if (roomFullIcon != null)
            {
                roomFullIcon.SetActive(false);
            }
            if (enterButton != null)
            {
                enterButton.SetActive(false);
            }
            if (disabledMask != null)
            {
                disabledMask.SetActive(true);
            }

            ChangeLanguage();
        }

        // No permission and locked will be shown in the same way
        private void ShowNoPermissionIcon()
        {
            // Differs from the locked state only in which flag it sets.
            isNoPermission = true;
            isRoomLocked = false;

            if (roomLockIcon != null)
            {
                roomLockIcon.SetActive(false);
            }
            if (roomNoPermissionIcon != null)
            {
                roomNoPermissionIcon.SetActive(true);
            }
            if (roomAvailableIcon != null)
            {
                roomAvailableIcon.SetActive(false);
            }
            if (roomFullIcon != null)
            {
                roomFullIcon.SetActive(false);
            }
            if (enterButton != null)
            {
                enterButton.SetActive(false);
            }
            if (disabledMask != null)
            {
                disabledMask.SetActive(true);
            }

            ChangeLanguage();
        }

        /// <summary>
        /// Must run before UpdateRoomState. Looks up meeting data by the portal's room token; on a
        /// null result it logs and returns, keeping every field from any earlier call. roomType
        /// comes from the manager, not from the portal model.
        /// </summary>
        public void SetRoomInformation(ViverseSuperAppPortalModel portalVersionData, BusinessMinimapMenuController mapMenuController, bool hideVersionText)
        {
            OrgMeetingAndTypeModel orgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(portalVersionData.RoomToken);

            if (orgMeetingData == null)
            {
                Debug.LogError("[MinimapRoomInfoVersionCard::SetRoomInformation] data is null. Ignore.");
                return;
            }

            this.portalVersionData = portalVersionData;

            roomName = orgMeetingData.name;
            roomToken = portalVersionData.RoomToken;
            roomType = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingType(roomToken);
            roomVersionInfo = (!string.IsNullOrEmpty(orgMeetingData.versionInfo ) ) ? orgMeetingData.versionInfo  : "version 1";
            this.mapMenuController = mapMenuController;

            versionText.text = roomVersionInfo;
            // Only hides the text. A later call with false does not show it again.
            if (hideVersionText)
            {
                versionText.gameObject.SetActive(false);
            }

            Debug.Log("[MinimapRoomInfoVersionCard::SetRoomInformation] roomName: " + roomName + " - version: " + roomVersionInfo + " - roomType: " + roomType);

            // Relabels now that roomType is known.
            ChangeLanguage();
        }

        public void HidePanel()
        {
            Debug.Log("[MinimapRoomInfoVersionCard::HidePanel]");
            // Deactivating triggers OnDisable, which removes the listeners and clears the guest
            // flag.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The order decides the route. A dynamic room without direct permission always opens the
        /// join input dialog, even when the skip setting is on. Otherwise the saved skip setting
        /// opens the portal at once, and if it is off, the decision dialog is shown.
        /// </summary>
        public void OnEnterRoomButtonClicked()
        {
            Debug.Log("[MinimapRoomInfoVersionCard::OnEnterRoomButtonClicked]");

            if (roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC && !canEnterDynamicSpaceDirectly)
            {
                Debug.Log("[MinimapRoomInfoVersionCard::OnEnterRoomButtonClicked] Show ID/PWD dialog.");
                ShowHideJoinInputDialog(true);
            }
            else if (VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog)
            {
                Debug.Log("[MinimapRoomInfoVersionCard::OnEnterRoomButtonClicked] Skip decision dialog. Show portal.");
                // skip confirmation dialog, just show portal to enter room
                OpenPortal();
            }
            else
            {
                Debug.Log("[MinimapRoomInfoVersionCard::OnEnterRoomButtonClicked] Show decision dialog.");
                // show confirmation dialog
                ShowHideDecisionDialog(true);
                // The dialog is activated before the data is passed, so any setup it does on
                // enable happens first. ongoingDynamicSessionData can be null here, for example
                // for container or persistent rooms on a fresh card.
                decisionDialog.SetRoomInformation(roomToken, roomName, portalVersionData, ongoingDynamicSessionData);
            }
        }

        void ShowHideDecisionDialog(bool show)
        {
            // Toggles only when the state differs, so repeated calls do nothing.
            if (decisionDialog.gameObject.activeSelf != show)
            {
                decisionDialog.gameObject.SetActive(show);
            }
        }

        void ShowHideJoinInputDialog(bool show)
        {
            // Data is pushed only when the dialog switches from hidden to shown. If it is already
            // open, it keeps its earlier token and session.
            if (joinInputDialog.gameObject.activeSelf != show)
            {
                joinInputDialog.gameObject.SetActive(show);
                if (show)
                {
                    // 塞入目前判斷出的該房間在時程表上的資訊
                    joinInputDialog.SetTargetRoomToken(roomToken);      // for checking permission
                    // May be null when no ongoing session has been found.
                    joinInputDialog.SetDynamicSessionData(ongoingDynamicSessionData);
                }
            }
        }

        /// <summary>
        /// Builds a new portal model from four copied fields plus a pose taken from this panel's
        /// transform, announces the transit, then closes the minimap.
        /// </summary>
        void OpenPortal()
        {
            Debug.Log("[MinimapRoomInfoVersionCard::OpenPortal]");
            ViverseSuperAppPortalModel portalJumpData = new ViverseSuperAppPortalModel();
            portalJumpData.RoomId = portalVersionData.RoomId;
            portalJumpData.RoomToken = portalVersionData.RoomToken;
            portalJumpData.Password = portalVersionData.Password;
            portalJumpData.sceneKey = portalVersionData.sceneKey;
            // Position and rotation are written through ref into the new model's own fields.
            VfbUiUtil.GetPortalPositionAndRotationForPanel(this.transform, ref portalJumpData.OpenOnPosition, ref portalJumpData.OpenOnRotation);
            // The transit event fires before the close event, with null as its second argument.
            CommonComponent.EventBus.TriggerEvent<ViverseUseSuperAppPortalTransitToOtherRoomEvent>(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(portalJumpData, null));
            CommonComponent.EventBus.TriggerEvent<CloseMinimapEvent>(new CloseMinimapEvent());
        }

        /// <summary>
        /// Reply to the query that the container check triggers. It stores the guest permission
        /// that UpdateRoomStateForContainerSpace reads.
        /// </summary>
        void OnVfbReturnIsGuestAndBackToContainerEvent(VfbReturnIsGuestAndBackToContainerEvent inEvent)
        {
            isGuestAllowToContainer = inEvent.isGuestAndAllowToContainer;
            Debug.Log("[MinimapRoomInfoVersionCard::OnVfbReturnIsGuestAndBackToContainerEvent] isGuestAllowToContainer : " + isGuestAllowToContainer);
        }
    }
}
