/*
 * Fills and drives a minimap panel for one named room that may have several portal versions.
 * SetRoomInformation is the entry point: it sorts the versions, takes the first one's token as the
 * room token, and shows the room's type, occupancy and either its public-access window or its
 * access state. It is meant to run while the panel is enabled, because OnEnable clears icons,
 * flags and the preview. For rooms that are not public it calls UpdateRoomState, which starts
 * chains of asynchronous permission, lock and session queries for the room type. Their callbacks
 * call the Show* methods, which set the icons, the enter button and the flags that ChangeLanguage
 * reads to choose localized texts. The enter button then refuses a full room, asks for an ID and
 * password for some dynamic rooms, or opens a portal directly or through a decision dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using UnityEngine;
using BRARIBEX.UnityPlugin.VRModuleManagement;
using VRMeeting.TimeUtils;
using VRMeeting.Data;
using VRMeeting.Users;
using VRMeeting.Minimap;
using VRMeeting.Settings;
using VRMeeting.Events.PDS;
using VRMeeting.Events.Minimap;
using VRMeeting.Macabre2D;
using VRMeeting.WebService.Models;
using VRMeeting.Altatro.VIVERSE;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.Account;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.ViverseUsers;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.Events;
using VRMeeting.Notification;
using VRMeeting.VideoMonitor;
using VRMeeting.Vfb.Ui.Util;
using TMPro;
using UnityEngine.UI;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// Most state lives in fields rather than being passed between methods. SetRoomInformation and
    /// its asynchronous callbacks rewrite these fields, and OnEnable resets the ones that affect
    /// what is shown.
    /// </summary>
    public class MinimapRoomInfoPanel : MonoBehaviour
    {
        [Header("Text")]
        [SerializeField]
        private TextMeshProUGUI publicTagText;
        [SerializeField]
        private TextMeshProUGUI currentUserCountText;
        [SerializeField]
        private TextMeshProUGUI totalUserCountText;
        [SerializeField]
        private TextMeshProUGUI ccuHintText;
        [SerializeField]
        private TextMeshProUGUI roomNameText;
        [SerializeField]
        private TextMeshProUGUI spaceTypeLabelText;
        [SerializeField]
        private TextMeshProUGUI spaceTypeText;
        [SerializeField]
        private TextMeshProUGUI timeLabelText;
        [SerializeField]
        private TextMeshProUGUI timeText;
        [SerializeField]
        private TextMeshProUGUI enterButtonText;
        /// <summary>
        /// ChangeLanguage writes this text from the state flags. SetPublicSpaceInformation also
        /// writes it directly for public spaces the user cannot enter.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI disabledReasonText;
        [SerializeField]
        private TextMeshProUGUI disabledMaskText;

        /// <summary>
        /// Tinted together with currentUserCountText when occupancy reaches the fill threshold in
        /// SetCcuInformation, and reset to white below it.
        /// </summary>
        [Header("CCU")]
        [SerializeField]
        private Image spaceCcuIcon;
        /// <summary>
        /// Shown only when the current count is at least 85% of a positive maximum. Both CCU
        /// callbacks set it on or off.
        /// </summary>
        [SerializeField]
        private GameObject ccuHintObject;

        [Header("Item group")]
        [SerializeField]
        private GameObject publicTagRoot;
        /// <summary>
        /// Besides being shown or hidden, its activeSelf is read by the CCU callbacks to decide
        /// whether the user count row may appear. A locked or no-permission room therefore never
        /// shows a count once the mask is up.
        /// </summary>
        [SerializeField]
        private GameObject disabledMaskRoot;
        [SerializeField]
        private GameObject totalUserInfoRoot;
        [SerializeField]
        private GameObject spaceStateIconRoot;
        [SerializeField]
        private GameObject spaceTypeInfoRoot;
        [SerializeField]
        private GameObject timeInfoRoot;
        [SerializeField]
        private GameObject enterButton;

        /// <summary>
        /// The Show* methods turn these icons on and off as a group, each switching one on and the
        /// rest off. OnEnable hides them all until a state query answers.
        /// </summary>
        [Header("Space state icon")]
        [SerializeField]
        private GameObject roomLockIcon;
        [SerializeField]
        private GameObject roomNoPermissionIcon;
        [SerializeField]
        private GameObject roomAvailableIcon;
        [SerializeField]
        private GameObject roomFullIcon;

        [Header("Preview image")]
        [SerializeField]
        private Texture defaultPreviewImage;
        /// <summary>
        /// Reset to defaultPreviewImage in OnEnable so a previous room's image is not shown while
        /// SetPreviewImage loads the new one.
        /// </summary>
        [SerializeField]
        private RawImage previewImage;

        [Header("Other dialog")]
        [SerializeField]
        private MinimapDecisionDialog decisionDialog;
        [SerializeField]
        private MinimapJoinInputDialog joinInputDialog;

        /// <summary>
        /// Cloned once per portal version by CreateVersionCard. The clones are placed under this
        /// object's parent.
        /// </summary>
        [Header("Old (Deprecated)")]
        [SerializeField]
        private GameObject versionCardTemplateObj = null;
        [SerializeField]
        private GameObject versionRoot = null;

        /// <summary>
        /// Supplies PublicSpaceDict and IsMeCurrentContainerSpaceMember. It is set only in
        /// SetRoomInformation, so the public-space and dynamic-space logic requires that call
        /// first.
        /// </summary>
        private BusinessMinimapMenuController mapMenuController = null;
        /// <summary>
        /// Tracks every cloned version card so that OnDisable can destroy them. Without it, cards
        /// from earlier rooms would pile up across openings.
        /// </summary>
        List<GameObject> currentVersionCardObjList = new List<GameObject>();
        /// <summary>
        /// Kept in the order chosen by SetRoomInformation. Element 0 supplies the room token, the
        /// decision dialog's data and the portal data, so the list must not be empty.
        /// </summary>
        private List<ViverseSuperAppPortalModel> portalVersionDataList;
        private string roomName;
        private string roomToken;
        /// <summary>
        /// Compared against the manager's three org meeting type constants in UpdateRoomState,
        /// SetRoomInformation and OnEnterRoomButtonClicked.
        /// </summary>
        private string roomType;
        private bool isRoomLocked = false;
        private bool isNoPermission = false;
        private bool isPublicSpace = false;
        private bool isPublicPermanent = false;
        private bool isGoingPublic = false;
        private bool isPublicStarted = false;
        /// <summary>
        /// Set only by the member branch of the dynamic-space check. The paired Ready flag tells
        /// OnEnterRoomButtonClicked whether the answer has arrived, so a false value is not
        /// mistaken for a real denial.
        /// </summary>
        private bool canEnterDynamicSpaceDirectly = false;
        private bool canEnterDynamicSpaceDirectlyFlagReady = false;
        /// <summary>
        /// Written only by OnVfbReturnIsGuestAndBackToContainerEvent and cleared in OnDisable.
        /// UpdateRoomStateForContainerSpace reads it right after raising its query.
        /// </summary>
        private bool isGuestAllowToContainer = false;
        private PublicMeetingRoomData publicSpaceData;
        /// <summary>
        /// The current count and the maximum arrive from separate requests. Each Ready flag marks
        /// that its value has been received, so the display waits for both. A maxCcu of 0 turns off
        /// both the fill hint and the full-room check.
        /// </summary>
        private int currentCcu = 0;
        private int maxCcu = 0;
        private bool currentCcuReady = false;
        private bool maxCcuReady = false;

        /// <summary>
        /// Prevents a second full-room notification while WaitPopupNotificationCoroutine is
        /// counting down.
        /// </summary>
        private bool isShowingNotification = false;

        /// <summary>
        /// Resets what the panel shows and its access state every time it opens. A room's panel
        /// therefore starts hidden and neutral until SetRoomInformation and its queries fill it in.
        /// </summary>
        private void OnEnable()
        {
            // Both references are checked, so a panel without a configured default image keeps
            // whatever texture it has.
            if (previewImage != null && defaultPreviewImage != null)
            {
                previewImage.texture = defaultPreviewImage;
            }

            // Room state related
            isRoomLocked = false;
            isNoPermission = false;
            canEnterDynamicSpaceDirectly = false;
            canEnterDynamicSpaceDirectlyFlagReady = false;
            // The state icon root, user count row, time row, enter button and mask all start
            // hidden. If a state query fails, they stay hidden, which means the user cannot press
            // enter.
            spaceStateIconRoot.SetActive(false);
            totalUserInfoRoot.SetActive(false);
            timeInfoRoot.SetActive(false);
            roomLockIcon.SetActive(false);
            roomNoPermissionIcon.SetActive(false);
            roomAvailableIcon.SetActive(false);
            roomFullIcon.SetActive(false);
            enterButton.SetActive(false);
            disabledMaskRoot.SetActive(false);
            // The CCU values and their Ready flags are cleared so that the previous room's numbers
            // cannot complete the new room's display or trigger the full-room check.
            maxCcu = 0;
            currentCcu = 0;
            currentCcuReady = false;
            maxCcuReady = false;
            isShowingNotification = false;

            // Runs before the listeners are attached. SetRoomInformation calls it again once the
            // new room's flags are known.
            ChangeLanguage();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<VfbReturnIsGuestAndBackToContainerEvent>(OnVfbReturnIsGuestAndBackToContainerEvent);
        }

        /// <summary>
        /// Undoes OnEnable's subscriptions. HidePanel and OnEnterRoomButtonClicked both reach this
        /// by deactivating the GameObject.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<VfbReturnIsGuestAndBackToContainerEvent>(OnVfbReturnIsGuestAndBackToContainerEvent);

            isGuestAllowToContainer = false;
            // Destroys the cloned version cards so that the next SetRoomInformation builds a fresh
            // set. Entries that were already destroyed are skipped by the null check.
            foreach (GameObject obj in currentVersionCardObjList)
            {
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
            currentVersionCardObjList.Clear();
        }

        /// <summary>
        /// Reacts only to language changes; other settings events are ignored.
        /// </summary>
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[ScreenCaptureController::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        /// <summary>
        /// Rebuilds every localized label from the current state flags. It can therefore run at any
        /// time, for example on a language change or after a Show* method, without changing which
        /// state is shown.
        /// </summary>
        public void ChangeLanguage()
        {
            enterButtonText.text
                = global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_EnterButton");

            // Chooses the reason text by priority: public-space timing first, then no permission,
            // then locked, and otherwise blank. For a public space that has already started,
            // neither public branch matches, so the reason text is left as it was.
            if (isPublicSpace)
            {
                if (isGoingPublic)
                {
                    disabledReasonText.text =
                        global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Detailed_Ui_Label_PublicSoon");
                }
                else if (!isGoingPublic && !isPublicStarted)
                {
                    // Reached when the public window has not started and is not upcoming, for
                    // example when it has already ended. The panel then reuses the no-permission
                    // message.
                    disabledReasonText.text =
                        global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_NoPermission");
                }
            }
            else if (isNoPermission)
            {
                disabledReasonText.text =
                    global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_NoPermission");

                disabledMaskText.text =
                    global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_DisabledMask_PermissionRequired");
            }
            else if (isRoomLocked)
            {
                disabledReasonText.text =
                    global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");

                disabledMaskText.text =
                    global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_DisabledMask_RoomLocked");
            }
            else
            {
                // Both texts are blanked when nothing blocks entry, so an old message cannot
                // remain behind a mask that is shown later.
                disabledReasonText.text = string.Empty;
                disabledMaskText.text = string.Empty;
            }

            publicTagText.text =
                global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Detailed_Ui_Label_Public");

            // isPublicPermanent is only recomputed for public spaces. For other rooms the time row
            // is hidden, so this label is not visible.
            if (isPublicPermanent)
            {
                timeLabelText.text =
                    global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_Label_PublicAccessStarts");
            }
            else
            {
                timeLabelText.text =
                    global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_Label_PublicAccessPeriod");
            }

            spaceTypeLabelText.text =
                global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_Label_SpaceType");

            ccuHintText.text =
                global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Space_Filling_Up_Hint");
        }

        /// <summary>
        /// Clones the version card template, gives the card this version's data and starts its own
        /// state update. The clone is recorded in currentVersionCardObjList so that OnDisable can
        /// remove it.
        /// </summary>
        private void CreateVersionCard(ViverseSuperAppPortalModel portalData, BusinessMinimapMenuController mapMenuController, bool hideVersionText)
        {
            GameObject obj = Instantiate(versionCardTemplateObj);
            // The clone goes under the template's parent, then copies the template's local
            // position, rotation and scale. This overrides any world-space adjustment SetParent
            // made, so the card sits exactly where the template does.
            obj.transform.SetParent(versionCardTemplateObj.transform.parent);
            obj.transform.localPosition = versionCardTemplateObj.transform.localPosition;
            obj.transform.localRotation = versionCardTemplateObj.transform.localRotation;
            obj.transform.localScale = versionCardTemplateObj.transform.localScale;
            obj.SetActive(true);
            MinimapRoomInfoVersionCard card = obj.GetComponent<MinimapRoomInfoVersionCard>();            
            card.SetRoomInformation(portalData, mapMenuController, hideVersionText);
            card.UpdateRoomState();
            currentVersionCardObjList.Add(obj);
        }

        /// <summary>
        /// Dispatches on the room type taken from the first version's token. Each branch ends
        /// asynchronously in one of the Show* methods, or only logs if a request fails. An unknown
        /// type is logged, and the panel keeps OnEnable's hidden state.
        /// </summary>
        public void UpdateRoomState()
        {
            // ORG_MEETING_CONTAINER
            if (this.roomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_CONTAINER)
            {
                UpdateRoomStateForContainerSpace();
            }
            // ORG_MEETING_PERSISTENT
            else if (this.roomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_PERSISTENT)
            {
                UpdateRoomStateForPersistentSpace();
            }
            // ORG_MEETING_DYNAMIC
            else if (this.roomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_DYNAMIC)
            {
                UpdateRoomStateForDynamicSpace();
            }
            // Not supported room type
            else
            {
                Debug.LogError($"[MinimapRoomInfoPanel::UpdateRoomState] The room type is unknown: {this.roomType}");
            }
        }

        /// <summary>
        /// A guest may be let into the container at once through a flag set by an event reply.
        /// Anyone else becomes available only if the room token appears among the building IDs of
        /// the user's buildings.
        /// </summary>
        private void UpdateRoomStateForContainerSpace()
        {
            Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForContainerSpace][{roomName}]");
            // Query guest permission
            if (VRMeetingDataManager.instance.UsersData.Me.IsGuest)
            {
                // The guest shortcut below is taken only if
                // OnVfbReturnIsGuestAndBackToContainerEvent has already stored the answer by the
                // time the flag is read. Otherwise the code falls through to the building
                // membership check.
                EventBus.TriggerEvent(new VfbQueryIsGuestAndBackToContainerEvent());

                if (this.isGuestAllowToContainer)
                {
                    Debug.Log($"[MinimapGridItem::UpdateRoomStateForContainerSpace] Guest allowed back to container space [{roomName}] Show green icon.");
                    this.ShowAvailableIcon();
                    return;
                }
            }

            // Looks up the buildings of the current user's profile ID. Membership in the room's
            // building decides between the available icon and the no-permission icon.
            string id = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            VRMeetingVFBOMCManager.Instance.GetUserBuildings(id, (VfbUserBuildingInfos inData) =>
            {
                bool isRoomUserInBuilding = false;

                // A linear search that stops at the first building whose ID equals roomToken. An
                // empty building list leaves the result false, so the no-permission icon is shown.
                foreach (VfbUserBuildingInfo buildingInfo in inData.buildings)
                {
                    if (buildingInfo.building_id == this.roomToken)
                    {
                        isRoomUserInBuilding = true;
                        break;
                    }
                }

                Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForContainerSpace][GetUserBuildings-Succeed][{roomName}] Is Me Container Space Member: {isRoomUserInBuilding}");

                if (isRoomUserInBuilding)
                {
                    Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForContainerSpace][GetUserBuildings-Succeed][{roomName}] Show green icon.");
                    this.ShowAvailableIcon();
                }
                else
                {
                    Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForContainerSpace][GetUserBuildings-Succeed][{roomName}] Show no permission icon.");
                    this.ShowNoPermissionIcon();
                }
            },
            delegate (ErrorResponse inErr)
            {
                // On failure, no Show* method runs, and the icons and enter button stay hidden
                // from OnEnable.
                Debug.LogError($"[MinimapRoomInfoPanel::UpdateRoomStateForContainerSpace][GetUserBuildings-Failed][{roomName}] Error: {inErr.Msg}");
            });
        }

        /// <summary>
        /// Two steps in sequence. The lock state is queried only after permission is granted.
        /// Denial shows no permission, a lock shows the locked state, and otherwise the room is
        /// available.
        /// </summary>
        private void UpdateRoomStateForPersistentSpace()
        {
            Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForPersistentSpace][{roomName}]");
            VRMeetingViverseForBusinessManager.Instance.CheckUserValidationOfContainerOrPersistentSpace(this.roomToken, hasPermission =>
            {
                Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][{roomName}] Token: {this.roomToken} - hasPermission: {hasPermission}");

                // If user has permission, check persistent room locked or not
                if (hasPermission)
                {
                    Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][{roomName}] Has permission, check room locked.");
                    VRMeetingViverseForBusinessManager.Instance.CheckMeetingRoomLocked(this.roomToken, locked =>
                    {
                        Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][{roomName}] Token: {this.roomToken} - locked: {locked}");
                        if (locked)
                        {
                            Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][{roomName}] Show room locked icon.");
                            // Show room locked icon
                            this.ShowLockedIcon();
                        }
                        else
                        {
                            Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][{roomName}] Show available icon.");
                            // Show available icon
                            this.ShowAvailableIcon();
                        }
                    }, msg =>
                    {
                        Debug.LogError($"[MinimapRoomInfoPanel::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Failed][{roomName}] Error message: {msg}");
                    });
                }
                else
                {
                    Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][{roomName}] Show no permission icon.");
                    // Show no permission icon
                    this.ShowNoPermissionIcon();
                }
            }, errorMsg =>
            {
                // A failed permission check only logs, so the panel stays without a state icon or
                // enter button.
                Debug.LogError($"[MinimapRoomInfoPanel::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Failed][{roomName}]" + errorMsg);
            });
        }

        /// <summary>
        /// Members of the current container start a permission request and a lock request at the
        /// same time. If the room is unlocked, they then look for a session running now. Guests get
        /// a permission check that, when granted, is followed only by a lock check.
        /// </summary>
        private void UpdateRoomStateForDynamicSpace()
        {
            Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][{roomName}]");
            if (this.mapMenuController.IsMeCurrentContainerSpaceMember)
            {
                Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][{roomName}] I'm the current container space member. Check room lock.");
                // This result does not change the icons. It only decides, in
                // OnEnterRoomButtonClicked, whether the user can enter directly or must type an ID
                // and password. It may arrive before or after the lock result.
                VRMeetingViverseForBusinessManager.Instance.CheckUserValidationOfCurrentDynamicSpace(this.roomToken, hasPermission =>
                {
                    Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Succeed][{roomName}] Has permission: {hasPermission}");
                    this.canEnterDynamicSpaceDirectly = hasPermission;
                    this.canEnterDynamicSpaceDirectlyFlagReady = true;
                }, errorMsg =>
                {
                    Debug.LogError($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Failed][{roomName}] Error message: {errorMsg}");
                });

                // Runs alongside the permission request above. A failure here is logged as a
                // normal message, and the panel is left without a state icon.
                VRMeetingViverseForBusinessManager.Instance.CheckMeetingRoomLocked(this.roomToken, locked =>
                {
                    Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][{roomName}] Token: {this.roomToken} - locked: {locked}");

                    if (locked)
                    {
                        Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][{roomName}] Show room locked icon.");
                        // Show room locked icon
                        this.ShowLockedIcon();
                    }
                    else
                    {
                        Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][{roomName}] Not locked, check session on-going or not.");
                        // Requests sessions within a window from 5 minutes before to 5 minutes
                        // after the local time. For example, at 10:00 the window is 9:55 to 10:05.
                        // The overlap test below then narrows this to sessions that include the
                        // current timestamp.
                        RetrieveDynamicSessionTimePreiodInputModel td = new RetrieveDynamicSessionTimePreiodInputModel();
                        DateTime now = DateTime.Now;
                        DateTime startTime = now.AddMinutes(-5);
                        DateTime endTime = now.AddMinutes(5);
                        td.startTimestamp = VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp(startTime);
                        td.endTimestamp = VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp(endTime);
                        td.token = this.roomToken;

                        VrMeetingWebServiceHelperForVfbDynamicSession helper = new VrMeetingWebServiceHelperForVfbDynamicSession();
                        helper.RetrieveDynamicSessionTimePeriodRequest(td, (string dataMsg) =>
                        {
                            // Check there is a dynamic session on-going
                            long currentTimestamp = VRMeeting.TimeUtils.TimeUtility.GetCurTimeStamp();
                            Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{roomName}] currentTimestamp: {currentTimestamp}");
                            bool onGoingSessionsExists = false;
                            // The response string is parsed with Unity's JsonUtility into
                            // DynamicSessionDataArray. Any matching session marks the room as in
                            // use. The loop does not stop early, so every session is logged.
                            DynamicSessionDataArray sessionObjs = JsonUtility.FromJson<DynamicSessionDataArray>(dataMsg);
                            foreach (DynamicSessionData sessionData in sessionObjs.sessions)
                            {
                                long session_start_time = sessionData.sessionStartTime;
                                long session_end_time = sessionData.sessionEndTime;
                                Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{roomName}] A session: {session_start_time} - {session_end_time}");
                                // A session counts as running if it is not removed and start <=
                                // now < end, so the end is exclusive. With start 100 and end 200,
                                // a now of 200 does not count, while a now of 100 does.
                                if (sessionData.removed == false && currentTimestamp >= session_start_time && currentTimestamp < session_end_time)
                                {
                                    Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{roomName}] Session time overlap with now. The dynamic room is in use.");
                                    onGoingSessionsExists = true;
                                }
                            }

                            // A running session shows the in-use icon, but the enter button stays
                            // active in both outcomes.
                            if (onGoingSessionsExists)
                            {
                                Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{roomName}] Show in use icon.");
                                this.ShowInUseIcon();
                            }
                            else
                            {
                                Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{roomName}] Show available icon.");
                                this.ShowAvailableIcon();
                            }

                        }, errorMsg =>
                        {
                            Debug.LogError($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][GetDynamicSession-Failed][{roomName}] Error message: {errorMsg}");
                        });
                    }
                }, msg =>
                {
                    Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Failed][{roomName}] Error message: {msg}");
                });
            }
            else
            {
                Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][{roomName}] I'm the current container space guest.");
                // For a guest, the log treats permission as meaning that an invited session is
                // running. An unlocked room therefore goes straight to the in-use icon, with no
                // session query.
                VRMeetingViverseForBusinessManager.Instance.CheckUserValidationOfCurrentDynamicSpace(this.roomToken, hasPermission =>
                {
                    if (hasPermission)
                    {
                        Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][{roomName}] Has permission, meaning there is an invited session on-going. Check locked or not.");

                        VRMeetingViverseForBusinessManager.Instance.CheckMeetingRoomLocked(this.roomToken, locked =>
                        {
                            if (locked)
                            {
                                Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][{roomName}] Locked. Show locked icon.");
                                this.ShowLockedIcon();
                            }
                            else
                            {
                                Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][{roomName}] Not locked. Show in use icon.");
                                this.ShowInUseIcon();
                            }
                        }, errorMsg =>
                        {
                            Debug.LogError($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckLocked-Failed][{roomName}] Error message: {errorMsg}");
                        });
                    }
                    else
                    {
                        Debug.Log($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][{roomName}] Show no permission icon.");
                        this.ShowNoPermissionIcon();
                    }
                }, errorMsg =>
                {
                    Debug.LogError($"[MinimapRoomInfoPanel::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Failed][{roomName}] Error message: {errorMsg}");
                });
            }
        }

        /// <summary>
        /// Marks the room as enterable. It clears both blocking flags, shows only the available
        /// icon and the enter button, and hides the mask. ChangeLanguage is not called, because the
        /// mask that would show the reason text is hidden.
        /// </summary>
        private void ShowAvailableIcon()
        {
            this.isNoPermission = false;
            this.isRoomLocked = false;
            this.roomLockIcon.SetActive(false);
            this.roomNoPermissionIcon.SetActive(false);
            this.roomAvailableIcon.SetActive(true);
            this.roomFullIcon.SetActive(false);
            this.enterButton.SetActive(true);
            this.disabledMaskRoot.SetActive(false);
        }

        /// <summary>
        /// Same as the available state except for the icon, so entry is still allowed while a
        /// session is running.
        /// </summary>
        private void ShowInUseIcon()
        {
            this.isNoPermission = false;
            this.isRoomLocked = false;
            this.roomLockIcon.SetActive(false);
            this.roomNoPermissionIcon.SetActive(false);
            this.roomAvailableIcon.SetActive(false);
            this.roomFullIcon.SetActive(true);
            this.enterButton.SetActive(true);
            this.disabledMaskRoot.SetActive(false);
        }

        /// <summary>
        /// Sets isRoomLocked, hides the enter button, shows the mask and hides the user count row.
        /// ChangeLanguage is called last so that the reason and mask texts pick up the lock
        /// messages.
        /// </summary>
        private void ShowLockedIcon()
        {
            this.isNoPermission = false;
            this.isRoomLocked = true;
            this.roomLockIcon.SetActive(false);
            this.roomNoPermissionIcon.SetActive(true);
            this.roomAvailableIcon.SetActive(false);
            this.roomFullIcon.SetActive(false);
            this.enterButton.SetActive(false);
            this.disabledMaskRoot.SetActive(true);
            this.totalUserInfoRoot.SetActive(false);
            this.ChangeLanguage();
        }

        /// <summary>
        /// Sets isNoPermission and blocks entry like the locked state. ChangeLanguage is called
        /// afterwards so the permission-required messages appear. A later CCU callback will not
        /// show the count again, because the mask is now active.
        /// </summary>
        private void ShowNoPermissionIcon()
        {
            this.isNoPermission = true;
            this.isRoomLocked = false;
            this.roomLockIcon.SetActive(false);
            this.roomNoPermissionIcon.SetActive(true);
            this.roomAvailableIcon.SetActive(false);
            this.roomFullIcon.SetActive(false);
            this.enterButton.SetActive(false);
            this.disabledMaskRoot.SetActive(true);
            this.totalUserInfoRoot.SetActive(false);
            this.ChangeLanguage();
        }

        private void ShowHideVersionRoot(bool active)
        {
            versionRoot.SetActive(false);
        }

        /// <summary>
        /// Loads the room's preview asynchronously from its org meeting data. It depends on
        /// roomToken, so it must run after SetRoomInformation. If no meeting data exists, the
        /// default image from OnEnable stays.
        /// </summary>
        public void SetPreviewImage()
        {
            // Get the image
            string sceneNameOrUgcId;
            OrgMeetingAndTypeModel orgMeetingData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(this.roomToken);
            if (orgMeetingData != null)
            {
                // A non-negative UGC scene ID takes precedence and is sent as text. For example, 0
                // gives "0", while -1 falls back to the customScene name.
                sceneNameOrUgcId = orgMeetingData.ugcSceneId >= 0 ? orgMeetingData.ugcSceneId.ToString() : orgMeetingData.customScene;
                VRMeetingSceneImgManager.Instance.GetPreviewImgByCustomSceneOrUgcId(sceneNameOrUgcId, (Texture2D inTex, string inSceneName) =>
                {
                    // The callback may run much later, so the image reference is checked again
                    // before it is used.
                    if (this.previewImage != null)
                    {
                        this.previewImage.texture = inTex;
                    }
                    else
                    {
                        Debug.LogError($"[MinimapRoomInfoPanel::SetPreviewImage] Preview image of the room token {this.roomToken} is null, roomName: {this.roomName} sceneNameOrUgcId: {sceneNameOrUgcId}.");
                    }
                });
            }
            else
            {
                Debug.LogError($"[MinimapRoomInfoPanel::SetPreviewImage] Meeting data of the room token {this.roomToken} is null.");
            }
        }

        /// <summary>
        /// Sorts the versions, stores the room's identity and controller, sets the type label, then
        /// fills in public, CCU and state information and creates one card per version.
        /// portalVersionDataList must contain at least one entry, because element 0 is read without
        /// a check.
        /// </summary>
        public void SetRoomInformation(string roomName, List<ViverseSuperAppPortalModel> portalVersionDataList,
            BusinessMinimapMenuController mapMenuController)
        {
            // Collects the versions' meeting data, drops tokens that have no data and sorts the
            // rest by versionInfo.
            List<OrgMeetingAndTypeModel> sortedPortalVersionMeetingDataList =
                portalVersionDataList.
                Select(portalVersionData => VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(portalVersionData.RoomToken))
                .Where(data => data != null)
                .OrderBy(data => data.versionInfo).ToList();

            // Orders the versions by their position in that sorted list. Tokens without meeting
            // data get index -1 and come first. For example, A(v2), B(v1) and C(no data) become C,
            // B, A. OrderBy is stable, so ties keep their input order.
            portalVersionDataList = portalVersionDataList.OrderBy(portalVersionData =>
            { return sortedPortalVersionMeetingDataList.FindIndex(portalVersionMeetingData => portalVersionData.RoomToken == portalVersionMeetingData.roomToken); }).ToList();

            this.roomName = roomName;
            this.portalVersionDataList = portalVersionDataList;
            // The first sorted version identifies the room for every later query, the dialog and
            // the portal.
            this.roomToken = portalVersionDataList[0].RoomToken;
            this.mapMenuController = mapMenuController;
            this.roomNameText.text = roomName;
            this.roomType = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingType(this.roomToken);
            if (this.roomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_CONTAINER)
            {
                this.spaceTypeText.text = global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Container");
            }
            else 
            if (this.roomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_PERSISTENT)
            {
                this.spaceTypeText.text = global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Persistent");
            }
            else
            if (this.roomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_DYNAMIC)
            {
                this.spaceTypeText.text = global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Dynamic");
            }
            else
            {
                // An unrecognized type string is shown as it is. UpdateRoomState will later log it
                // as unknown.
                this.spaceTypeText.text = this.roomType;
            }

            Debug.Log($"[MinimapRoomInfoPanel::SetRoomInformation] roomName: {this.roomName}");
            Debug.Log($"[MinimapRoomInfoPanel::SetRoomInformation] roomToken: {this.roomToken}");
            Debug.Log($"[MinimapRoomInfoPanel::SetRoomInformation] roomType: {this.roomType}");

            OrgMeetingAndTypeModel orgMeetingData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(this.roomToken);
            if (orgMeetingData != null)
            {
                Debug.Log($"[MinimapRoomInfoPanel::SetRoomInformation] versionInfo: {orgMeetingData.versionInfo}");
            }

            // The order matters. SetPublicSpaceInformation sets the public flags and may start
            // UpdateRoomState. ChangeLanguage then reads those flags. SetCcuInformation runs
            // independently.
            this.SetPublicSpaceInformation();
            this.SetCcuInformation();
            this.ChangeLanguage();

            // The flag is true when there is more than one version, and each card receives its
            // negation.
            bool hideVersionText = portalVersionDataList.Count > 1;
            foreach(var portalData in this.portalVersionDataList)
            {
                this.CreateVersionCard(portalData, mapMenuController, !hideVersionText);
            }
        }

        /// <summary>
        /// Fetches the current and maximum user counts with two separate requests. Whichever
        /// response arrives second fills in the count and the fill hint. If either request fails,
        /// its Ready flag stays false and the count row stays hidden.
        /// </summary>
        private void SetCcuInformation()
        {
            VRMeetingVFBOMCManager.Instance.GetSpaceCurrentCCU(
                this.roomToken,
                (SpaceCurrentCCUResponse inData) =>
                {
                    this.currentCcu = inData.current_ccu;
                    this.currentCcuReady = true;
                    Debug.Log($"[MinimapRoomInfoPanel::SetCcuInformation] Space {this.roomName} has current CCU: {this.currentCcu}.");
                    // Waits for the maximum too, because the fill ratio needs both values. The
                    // other callback does the same, so the display is applied exactly once, by
                    // whichever arrives last.
                    if (this.maxCcuReady)
                    {
                        // The count row is shown only when no disabled mask is up, so blocked
                        // rooms do not show occupancy.
                        this.totalUserInfoRoot.SetActive(!this.disabledMaskRoot.activeSelf);
                        this.currentUserCountText.text = this.currentCcu.ToString();
                        // Float division avoids integer truncation. For example, current 17 and
                        // max 20 give 0.85, which shows the hint and tints the count. Current 16
                        // gives 0.8, which resets to white. A max of 0 always takes the white
                        // branch.
                        if (this.maxCcu > 0 && (this.currentCcu / (float)this.maxCcu) >= 0.85f)
                        {
                            this.ccuHintObject.SetActive(true);
                            Color ccuColor = new Color(1f, 0.52156862745098f, 0.34509803921569f); // #FF8459
                            this.spaceCcuIcon.color = ccuColor;
                            this.currentUserCountText.color = ccuColor;
                        }
                        else
                        {
                            this.ccuHintObject.SetActive(false);
                            Color defaultColor = Color.white;
                            this.spaceCcuIcon.color = defaultColor;
                            this.currentUserCountText.color = defaultColor;
                        }
                    }
                },
                (ErrorResponse errorResponse) =>
                {
                    Debug.LogError($"[MinimapRoomInfoPanel::SetCcuInformation] Get space current ccu failed for space: {this.roomName}. Error code: {errorResponse.Code}, Error message: {errorResponse.Msg}.");
                },
                true
            );

            VRMeetingVFBOMCManager.Instance.GetSpaceInfo(
                this.roomToken,
                (VfbSpaceInfo inData) =>
                {
                    // photon_ccu from the space info is used as the room's maximum occupancy, both
                    // for the hint and for the full-room check in OnEnterRoomButtonClicked.
                    this.maxCcu = inData.space.photon_ccu;
                    this.maxCcuReady = true;
                    Debug.Log($"[MinimapRoomInfoPanel::SetCcuInformation] Space {this.roomName} has max CCU: {this.maxCcu}.");
                    if (this.currentCcuReady)
                    {
                        this.totalUserInfoRoot.SetActive(!this.disabledMaskRoot.activeSelf);
                        this.currentUserCountText.text = this.currentCcu.ToString();

                        if (this.maxCcu > 0 && (this.currentCcu / (float)this.maxCcu) >= 0.85f)
                        {
                            this.ccuHintObject.SetActive(true);
                            Color ccuColor = new Color(1f, 0.52156862745098f, 0.34509803921569f); // #FF8459
                            this.spaceCcuIcon.color = ccuColor;
                            this.currentUserCountText.color = ccuColor;
                        }
                        else
                        {
                            this.ccuHintObject.SetActive(false);
                            Color defaultColor = Color.white;
                            this.spaceCcuIcon.color = defaultColor;
                            this.currentUserCountText.color = defaultColor;
                        }
                    }
                },
                (ErrorResponse errorResponse) =>
                {
                    Debug.LogError($"[MinimapRoomInfoPanel::SetCcuInformation] Get space max ccu failed for space: {this.roomName}. Error code: {errorResponse.Code}, Error message: {errorResponse.Msg}.");
                },
                true
            );
        }

        /// <summary>
        /// Public spaces are handled here entirely by time window and container membership, with no
        /// call to UpdateRoomState. Other rooms hide the public tag and time row and run the normal
        /// state query.
        /// </summary>
        private void SetPublicSpaceInformation()
        {
            // Check public space
            if (this.mapMenuController.PublicSpaceDict.ContainsKey(this.roomToken))
            {
                Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] The room is a public space: {this.roomName}");
                this.isPublicSpace = true;
                this.publicSpaceData = this.mapMenuController.PublicSpaceDict[this.roomToken];
                this.publicTagRoot.SetActive(true);
                // Public spaces show no state icons. The enter button and mask are set directly by
                // the branches below.
                this.spaceStateIconRoot.SetActive(false);

                // Checking time
                long startTime = this.publicSpaceData.openStartTime;
                long endTime = this.publicSpaceData.openEndTime;
                long now = TimeUtility.GetCurTimeStamp();
                // With start 1000 and end 2000, a now of 1500 gives started, 500 gives upcoming,
                // and 2500 gives neither. An end at or above 9999999999 counts as permanent. A
                // start at or above it never counts as upcoming.
                this.isPublicPermanent = endTime >= 9999999999L;
                this.isPublicStarted = now >= startTime && now < endTime;
                this.isGoingPublic = now < startTime && startTime < 9999999999L;
                Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] {this.roomName}: isPublicPermanent{this.isPublicPermanent}, isStarted{this.isPublicStarted}, isGoingPublic{this.isGoingPublic}");

                // About time
                string startTimeString;
                // Both timestamps go through TimeUtility, and the result is converted with
                // ToLocalTime so that the times appear in the device's zone.
                DateTime utcTime = VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp(startTime);

                utcTime = utcTime.ToLocalTime();
                startTimeString = utcTime.ToString("yyyy/MM/dd HH:mm tt");

                string endTimeString;
                utcTime = VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp(endTime);
                utcTime = utcTime.ToLocalTime();
                endTimeString = utcTime.ToString("yyyy/MM/dd HH:mm tt");

                // Going to be public
                if (isGoingPublic)
                {
                    Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] {this.roomName}: Is going to public.");
                    this.timeInfoRoot.SetActive(true);
                    if (isPublicPermanent)
                    {
                        this.timeText.text = startTimeString;
                    }
                    else
                    {
                        this.timeText.text = startTimeString + "-\n" + endTimeString;
                    }

                    // Before the window opens, container members may already enter, while others
                    // see a disabled mask with the upcoming-public reason. The public tag is
                    // hidden either way.
                    if (this.mapMenuController.IsMeCurrentContainerSpaceMember)
                    {
                        Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] {this.roomName}: I'm building member.");
                        // User is building member
                        this.publicTagRoot.SetActive(false);
                        this.enterButton.SetActive(true);
                        this.disabledMaskRoot.SetActive(false);
                    }
                    else
                    {
                        Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] {this.roomName}: I'm not building member.");
                        // User is not building member
                        this.publicTagRoot.SetActive(false);
                        this.enterButton.SetActive(false);
                        this.disabledMaskRoot.SetActive(true);
                        this.totalUserInfoRoot.SetActive(false);
                        this.disabledReasonText.text = global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Detailed_Ui_Label_PublicSoon");
                    }
                }
                // Now has been already public
                else if (isPublicStarted)
                {
                    // During the window, anyone may enter. The public tag, the time and the enter
                    // button are shown, and the mask stays as OnEnable left it.
                    Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] {this.roomName}: Is public.");
                    this.timeInfoRoot.SetActive(true);
                    this.publicTagRoot.SetActive(true);
                    this.enterButton.SetActive(true);
                    if (isPublicPermanent)
                    {
                        this.timeText.text = startTimeString;
                    }
                    else
                    {
                        this.timeText.text = startTimeString + "-\n" + endTimeString;
                    }
                }
                // Not going to be public
                else
                {
                    Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] {this.roomName}: Is not planned to be public.");
                    this.timeInfoRoot.SetActive(false);
                    this.publicTagRoot.SetActive(false);

                    // When the public window is not current and not upcoming, only container
                    // members may enter. Others get the mask with the no-permission reason, and
                    // the count row is hidden.
                    if (this.mapMenuController.IsMeCurrentContainerSpaceMember)
                    {
                        Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] {this.roomName}: I'm building member.");
                        this.enterButton.SetActive(true);
                        this.disabledMaskRoot.SetActive(false);
                    }
                    else
                    {
                        Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] {this.roomName}: I'm not building member.");
                        this.enterButton.SetActive(false);
                        this.disabledMaskRoot.SetActive(true);
                        this.totalUserInfoRoot.SetActive(false);
                        this.disabledReasonText.text = global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_NoPermission");
                    }
                }
            }
            // Not public space
            else
            {
                Debug.Log($"[MinimapRoomInfoPanel::SetPublicSpaceInformation] The room is not a public space: {this.roomName}");
                // isPublicSpace is cleared here, but the other public flags keep their last
                // values. ChangeLanguage checks isPublicSpace first, so only the hidden time label
                // can still depend on them.
                this.isPublicSpace = false;
                this.publicTagRoot.SetActive(false);
                this.spaceStateIconRoot.SetActive(true);
                this.timeInfoRoot.SetActive(false);
                this.UpdateRoomState();
            }
        }

        /// <summary>
        /// Deactivating the panel runs OnDisable, which destroys the version cards and removes the
        /// event listeners.
        /// </summary>
        public void HidePanel()
        {
            Debug.Log($"[MinimapRoomInfoPanel::HidePanel]");
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Checks run in order: a full room, then a dynamic room that cannot be entered directly,
        /// then the skip-confirmation setting, and finally the decision dialog. Every path that
        /// opens something also hides this panel.
        /// </summary>
        public void OnEnterRoomButtonClicked()
        {
            Debug.Log($"[MinimapRoomInfoPanel::OnEnterRoomButtonClicked]");

            // The room counts as full only when current equals a non-zero max. For example, with
            // max 10 and current 10 entry is refused, while max 0 (unknown or failed) never
            // blocks. The panel stays open in this case.
            if (this.currentCcu == this.maxCcu && this.maxCcu != 0)
            {
                if (!this.isShowingNotification)
                    PopupNotification();
                return;
            }

            // Dynamic space the user cannot enter directly
            if (this.roomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_DYNAMIC && !this.canEnterDynamicSpaceDirectly)
            {
                // While the permission answer is pending, the click does nothing and the panel
                // stays open, so the user can try again.
                if (!this.canEnterDynamicSpaceDirectlyFlagReady)
                {
                    Debug.Log($"[MinimapRoomInfoPanel::OnEnterRoomButtonClicked] canEnterDynamicSpaceDirectlyFlagReady flag is not ready, do nothing.");
                    return;
                }

                Debug.Log($"[MinimapRoomInfoPanel::OnEnterRoomButtonClicked] Show ID/PWD dialog.");
                // Show join input dialog
                this.ShowHideJoinInputDialog(true);
            }
            // Skip the dialog
            else if (VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog)
            {
                // A saved preference bypasses the decision dialog and goes straight to the portal
                // for the first version.
                Debug.Log($"[MinimapRoomInfoVersionCard::OnEnterRoomButtonClicked] Skip decision dialog. Show portal.");
                // Skip decision dialog
                this.OpenPortal();
            }
            else
            {
                Debug.Log($"[MinimapRoomInfoPanel::OnEnterRoomButtonClicked] Show decision dialog.");
                this.ShowHideDecisionDialog(true);
                // The dialog is activated first and then given the first version's data. The last
                // argument is null.
                this.decisionDialog.SetRoomInformation(this.roomToken, this.roomName, this.portalVersionDataList[0], null);
            }

            // Hiding the panel runs OnDisable, which clears the version cards and the guest flag
            // for the next opening.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// The flag is raised before the notification is sent. The coroutine keeps it raised for 6
        /// seconds, longer than the 4-second notification, so repeated clicks do not stack
        /// messages.
        /// </summary>
        private void PopupNotification()
        {
            StartCoroutine(WaitPopupNotificationCoroutine());

            string message = global::SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Space_Full_CCU_Nofitication");
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Error, 4f, message));
        }

        /// <summary>
        /// Unity stops this coroutine if the panel is deactivated. OnEnable clears the flag, so it
        /// cannot stay stuck after that.
        /// </summary>
        private IEnumerator WaitPopupNotificationCoroutine()
        {
            isShowingNotification = true;
            yield return new WaitForSeconds(6);
            isShowingNotification = false;
        }

        /// <summary>
        /// Changes the dialog only when its active state differs, which avoids re-triggering its
        /// enable and disable handlers.
        /// </summary>
        private void ShowHideDecisionDialog(bool show)
        {
            if (this.decisionDialog.gameObject.activeSelf != show)
            {
                this.decisionDialog.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// The target token is passed only when the dialog goes from hidden to shown. If the dialog
        /// is already open, it keeps its earlier token.
        /// </summary>
        private void ShowHideJoinInputDialog(bool show)
        {
            if (this.joinInputDialog.gameObject.activeSelf != show)
            {
                this.joinInputDialog.gameObject.SetActive(show);

                if (show)
                {
                    this.joinInputDialog.SetTargetRoomToken(this.roomToken);
                }
            }
        }

        /// <summary>
        /// Builds a new portal model from the first version's ID, token, password and scene key,
        /// places it relative to this panel, requests the room transition and then closes the
        /// minimap.
        /// </summary>
        private void OpenPortal()
        {
            Debug.Log($"[MinimapRoomInfoPanel::OpenPortal]");
            // Open portal to launch dialog
            ViverseSuperAppPortalModel portalData = new ViverseSuperAppPortalModel();
            portalData.RoomId = this.portalVersionDataList[0].RoomId;
            portalData.RoomToken = this.portalVersionDataList[0].RoomToken;
            portalData.Password = this.portalVersionDataList[0].Password;
            portalData.sceneKey = this.portalVersionDataList[0].sceneKey;

            // Fills the new model's open position and rotation from this panel's transform, so the
            // portal appears where the panel was.
            VfbUiUtil.GetPortalPositionAndRotationForPanel(this.transform, ref portalData.OpenOnPosition, ref portalData.OpenOnRotation);
            
            // The transition event is raised before the minimap is closed.
            EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(portalData));

            EventBus.TriggerEvent(new CloseMinimapEvent());
        }

        /// <summary>
        /// Stores the answer to the guest query raised in UpdateRoomStateForContainerSpace. It only
        /// takes effect the next time that method reads the flag.
        /// </summary>
        private void OnVfbReturnIsGuestAndBackToContainerEvent(VfbReturnIsGuestAndBackToContainerEvent inEvent)
        {
            this.isGuestAllowToContainer = inEvent.isGuestAndAllowToContainer;
        }
    }
}
