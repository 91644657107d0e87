/*
 * Drives one version card in the portal room info panel: it shows a room's version label and
 * localized type, works out through server checks whether the local user may enter, and routes a
 * click to a join dialog, a confirm dialog or straight to opening the portal. SetRoomInformation
 * must run before UpdateRoomState, since the state checks branch on the roomType and roomToken it
 * stores. UpdateRoomState picks a container, persistent or dynamic path, and each path chains
 * asynchronous callbacks that end in one of the Show*Icon methods. Those methods set the icons,
 * the mask, the collider and the flags together. OnEnable clears all of this, so a re-enabled card
 * stays blank and unclickable until a new check answers, and OnEnterRoomButtonClicked reads that
 * state back to decide what to open.
 */
using UnityEngine;
using SmartLocalization;
using TMPro;
using VRMeeting;
using VRMeeting.TimeUtils;
using VRMeeting.Data;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.DynamicSession;
using CommonComponent;
using VRMeeting.Altatro.Events;
using VRMeeting.Events.PDS;

namespace VRMeeting.Altatro.Portal
{
    public class AltatroPortalRoomInfoVersionCard : MonoBehaviour
    {
        /// <summary>
        /// Receives roomVersionInfo in SetRoomInformation; no other method writes it.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI versionText;

        /// <summary>
        /// Written only by ChangeLanguage, with either the localized room type or the raw type
        /// string.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI roomTypeText;

        /// <summary>
        /// Every Show* method, ShowLockedIcon included, keeps this inactive, so no method here
        /// turns it on; it still takes part in the click test in OnEnterRoomButtonClicked.
        /// </summary>
        [SerializeField]
        private GameObject roomLockIcon;

        /// <summary>
        /// Shown both when the user lacks permission and when the room is locked; the two cases
        /// differ only in the isRoomLocked and isNoPermission flags.
        /// </summary>
        [SerializeField]
        private GameObject roomNoPermissionIcon;

        [SerializeField]
        private GameObject roomAvailableIcon;

        /// <summary>
        /// Serves as the in-use marker: ShowInUseIcon activates it when a dynamic session overlaps
        /// now, or when a guest's invited session is running and the room is unlocked.
        /// </summary>
        [SerializeField]
        private GameObject roomFullIcon;

        /// <summary>
        /// Turned on together with a disabled collider in the locked and no-permission states, and
        /// off in the available and in-use states.
        /// </summary>
        [SerializeField]
        private GameObject disabledMask;


        /// <summary>
        /// Enabled only by ShowAvailableIcon and ShowInUseIcon. OnEnable disables it without a null
        /// check, while the Show* methods check for null first.
        /// </summary>
        [SerializeField]
        private Collider buttonCollider;

        [SerializeField]
        private AltatroPortalRoomInfoDecisionDialog decisionDialog;

        [SerializeField]
        private AltatroPortalRoomInfoJoinInputDialog joinInputDialog;

        /// <summary>
        /// Kept from SetRoomInformation; OpenPortal copies its fields into a new model, and the
        /// decision dialog receives it as is.
        /// </summary>
        private AltatroSuperAppPortalModel portalVersionData;
        private string roomName;
        /// <summary>
        /// Identifies the room in every server check, and is the id matched against building_id in
        /// the container path.
        /// </summary>
        private string roomToken;
        /// <summary>
        /// Holds the value returned by GetOrgMeetingType. UpdateRoomState compares it with the
        /// manager's constants, and ChangeLanguage compares it with string literals.
        /// </summary>
        private string roomType;
        private string roomVersionInfo;
        /// <summary>
        /// Set to true only by ShowLockedIcon; every other Show* method clears it.
        /// </summary>
        private bool isRoomLocked = false;
        /// <summary>
        /// Set to true only by ShowNoPermissionIcon; every other Show* method clears it.
        /// </summary>
        private bool isNoPermission = false;
        /// <summary>
        /// Set only in the member branch of the dynamic path, by a permission check that runs
        /// beside the lock check. Until that answer arrives it stays false, so a click on a dynamic
        /// card opens the join input dialog.
        /// </summary>
        private bool canEnterDynamicSpaceDirectly = false;

        void OnEnable()
        {
            // Reset every time the card becomes active, so no state from an earlier check carries
            // over. With all four icons off, the XOR test in OnEnterRoomButtonClicked fails, and
            // clicks are ignored until a new state arrives.
            isRoomLocked = false;
            isNoPermission = false;
            canEnterDynamicSpaceDirectly = false;
            this.roomLockIcon.SetActive(false);
            this.roomNoPermissionIcon.SetActive(false);
            this.roomAvailableIcon.SetActive(false);
            this.roomFullIcon.SetActive(false);
            this.disabledMask.SetActive(false);

            this.buttonCollider.enabled = false;

            // roomType is not cleared above, so the type text is rebuilt from the room set before,
            // in the current language.
            ChangeLanguage();

            // Paired with the unsubscribe in OnDisable, so only an active card reacts to settings
            // changes.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(this.OnLanguageSettingsChanged);
        }

        void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only a change to the language setting rebuilds the text; other settings events are
            // ignored.
            if (theEvent.settingItemId == VRMeeting.SettingsItemId.Language)
            {
                UnityEngine.Debug.Log("[ScreenCaptureController::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        public void ChangeLanguage()
        {
            // Starts from the raw value, so a type that matches none of the three literal keys is
            // shown unchanged, and a null type leaves the text null.
            string curRoomType = this.roomType;
            switch (this.roomType)
            {
                case "container":
                    curRoomType = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Container");
                    break;
                case "persistent":
                    curRoomType = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Persistent");
                    break;
                case "dynamic":
                    curRoomType = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Dynamic");
                    break;
            }
            this.roomTypeText.text = curRoomType;
        }

        public void UpdateRoomState()
        {
            // Any value that matches none of the manager's three type constants only logs an
            // error. This includes null, when SetRoomInformation found no data, and it leaves the
            // icons as they were.
            if (this.roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
            {
                UpdateRoomStateForContainerSpace();
            }
            else if (this.roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
            {
                UpdateRoomStateForPersistentSpace();
            }
            else if (this.roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
            {
                UpdateRoomStateForDynamicSpace();
            }
            else
            {
                UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::UpdateRoomState] The room type is unknown: " + this.roomType);
            }
        }

        private void UpdateRoomStateForContainerSpace()
        {
            // Only members may enter here. The user's building list is fetched and scanned for
            // this card's token; a match shows available, and no match shows no permission. This
            // path makes no lock check.
            UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForContainerSpace][" + this.roomName + "]");
            string meUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(meUserId, 
                (VfbUserBuildingInfos inData) => {

                    bool isMeContainerSpaceMember = false;
                    // The first match ends the scan, and an empty list leaves the flag false,
                    // which leads to the no-permission state.
                    foreach (VfbUserBuildingInfo info in inData.buildings)
                    {
                        if (info.building_id == this.roomToken)
                        {
                            isMeContainerSpaceMember = true;
                            break;
                        }
                    }

                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForContainerSpace][GetUserBuildings-Succeed][" + this.roomName + "] Is Me Container Space Member: " + isMeContainerSpaceMember);
                    if (isMeContainerSpaceMember)
                    {
                        UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForContainerSpace][GetUserBuildings-Succeed][" + this.roomName + "] Show green icon.");
                        this.ShowAvailableIcon();
                    }
                    else
                    {
                        UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForContainerSpace][GetUserBuildings-Succeed][" + this.roomName + "] Show no permission icon.");
                        this.ShowNoPermissionIcon();
                    }
                }, 
                (ErrorResponse inErr) => {
                    // A failed request only logs, so the card keeps whatever icon state it had,
                    // which after OnEnable means blank and not clickable.
                    UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForContainerSpace][GetUserBuildings-Failed][" + this.roomName + "] Error: " + inErr.Msg);
                });
        }

        private void UpdateRoomStateForPersistentSpace()
        {
            // Two calls run in sequence: permission first, then the lock check only when
            // permitted. A user without permission never triggers the lock request. The three
            // outcomes are no permission, locked or available.
            UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][" + this.roomName + "]");
            
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfContainerOrPersistentSpace(this.roomToken, 
                (bool hasPermission) => {
                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][" + this.roomName + "] Token: " + this.roomToken + " - hasPermission: " + hasPermission);
                    if (hasPermission)
                    {
                        UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][" + this.roomName + "] Has permission, check room locked.");
                        ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(this.roomToken,
                            (bool locked) => {
                                UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][" + this.roomName + "] Token: " + this.roomToken + " - locked: " + locked);
                                if (locked)
                                {
                                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][" + this.roomName + "] Show room locked icon.");
                                    this.ShowLockedIcon();
                                }
                                else
                                {
                                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][" + this.roomName + "] Show available icon.");
                                    this.ShowAvailableIcon();
                                }
                            }, 
                            (string msg) => {
                                // A failed lock check only logs, so the permitted user sees no
                                // state change.
                                UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Failed][" + this.roomName + "] Error message: " + msg);
                            });
                    }
                    else
                    {
                        UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][" + this.roomName + "] Show no permission icon.");
                        this.ShowNoPermissionIcon();
                    }
                }, 
                (string errorMsg) => {
                    UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Failed][" + this.roomName + "]" + errorMsg);
                });
        }

        private void UpdateRoomStateForDynamicSpace()
        {
            // Branches on whether the user belongs to the building of the room they are currently
            // in, not of this card's room. Members get a permission check and a lock check, and an
            // unlocked room then queries nearby sessions to choose in use or available. For guests
            // the permission check decides: with permission the card shows locked or in use, and
            // without it no permission.
            UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][" + this.roomName + "]");
            // This is captured by the callback below and only gets its value there, once
            // GetUserBuildings answers.
            bool isMeCurrentContainerSpaceMember = false;
            string meUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(meUserId,
                (VfbUserBuildingInfos inData) => {

                    bool isMyRoomMember = false;
                    foreach (VfbUserBuildingInfo info in inData.buildings)
                    {
                        // Compared with the current room's token from SessionData, so membership
                        // means membership of the space the user is in now.
                        if (info.building_id == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)
                        {
                            isMyRoomMember = true;
                            break;
                        }
                    }

                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::CheckMeCurrentContainerSpaceMember][Succeed] Is Me Container Space Member: " + isMyRoomMember);
                    isMeCurrentContainerSpaceMember = isMyRoomMember;

                    if(isMeCurrentContainerSpaceMember)
                    {
                        UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][" + this.roomName + "] I'm the current container space member. Check room lock.");

                        // This check is issued beside the lock check below, and nothing orders the
                        // two. Its answer only sets canEnterDynamicSpaceDirectly and never changes
                        // the icons.
                        ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(roomToken,
                            (bool hasPermission) => {
                                UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Succeed][" + this.roomName + "] Has permission: " + hasPermission);
                                this.canEnterDynamicSpaceDirectly = hasPermission;
                            },
                            (string errorMsg) => {
                                UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Failed][" + this.roomName + "] Error message: " + errorMsg);
                            });

                        ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(this.roomToken,
                            (bool locked) => {
                                UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][" + this.roomName + "] Token: " + this.roomToken + " - locked: " + locked);
                                if (locked)
                                {
                                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][" + this.roomName + "] Show room locked icon.");
                                    this.ShowLockedIcon();
                                }
                                else
                                {
                                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][" + this.roomName + "] Not locked, check session on-going or not.");

                                    // The query spans from five minutes before to five minutes
                                    // after now, ten minutes in all. The overlap test below counts
                                    // only sessions whose range contains the current moment, so a
                                    // session returned because it starts in three minutes still
                                    // leaves the room available.
                                    RetrieveDynamicSessionTimePreiodInputModel getSessionDataModel = new RetrieveDynamicSessionTimePreiodInputModel();
                                    // Get on-going or scheduled session in 10 mins.
                                    System.DateTime startTimeSDK = System.DateTime.Now.AddMinutes(-5); // five mins ago
                                    System.DateTime endTimeSDK = System.DateTime.Now.AddMinutes(5);   // after five mins
                                    getSessionDataModel.startTimestamp = TimeUtility.DateTimeToTimestamp(startTimeSDK);
                                    getSessionDataModel.endTimestamp = TimeUtility.DateTimeToTimestamp(endTimeSDK);
                                    getSessionDataModel.token = this.roomToken;
                                    VrMeetingWebServiceHelperForVfbDynamicSession webRequste = new VrMeetingWebServiceHelperForVfbDynamicSession();
                                    webRequste.RetrieveDynamicSessionTimePeriodRequest(getSessionDataModel,
                                        (string dataMsg) => {
                                            // The current time is read again when the response
                                            // arrives, not when the request was built.
                                            long currentTimstamp = TimeUtility.GetCurTimeStamp();
                                            UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + this.roomName + "] currentTimestamp: " + currentTimstamp);
                                            bool isSessionStarted = false;
                                            DynamicSessionDataArray serverData = JsonUtility.FromJson<DynamicSessionDataArray>(dataMsg);
                                            foreach (DynamicSessionData session in serverData.sessions)
                                            {
                                                long startTime = session.sessionStartTime;
                                                long endTime = session.sessionEndTime;
                                                UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + this.roomName + "] A session: " + startTime + " - " + endTime);
                                                // This is a half-open test. With start 1000 and end
                                                // 2000, a current timestamp of 1000 or 1999 counts
                                                // as in use, but 2000 does not. The loop doesn't
                                                // break, so later sessions are still logged.
                                                if(currentTimstamp >= startTime && currentTimstamp < endTime)
                                                {
                                                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + this.roomName + "] Session time overlap with now. The dynamic room is in use.");
                                                    isSessionStarted = true;
                                                }
                                            }
                                            // If no session contains now, including when the list
                                            // is empty, the room shows as available.
                                            if(isSessionStarted)
                                            {
                                                UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + this.roomName + "] Show in use icon.");
                                                this.ShowInUseIcon();
                                            }
                                            else
                                            {
                                                UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + this.roomName + "] Show available icon.");
                                                this.ShowAvailableIcon();
                                            }
                                        },
                                        (string errorMsg) => {
                                            UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][GetDynamicSession-Failed][" + this.roomName + "] Error message: " + errorMsg);
                                        });
                                }
                            }, 
                            (string msg) => {
                                // A failed lock check here only logs, leaving the icons unchanged.
                                UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Failed][" + this.roomName + "] Error message: " + msg);
                            });
                    }
                    else
                    {
                        UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][" + this.roomName + "] I'm the current container space guest.");

                        // For a guest, permission here stands for an invited session in progress,
                        // so this path picks locked or in use without any session query.
                        ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(roomToken,
                            (bool hasPermission) => {
                                if (hasPermission)
                                {
                                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][" + this.roomName + "] Has permission, meaning there is an invited session on-going. Check locked or not.");
                                    ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(this.roomToken,
                                        (bool locked) => {
                                            if (locked)
                                            {
                                                UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][" + this.roomName + "] Locked. Show locked icon.");
                                                this.ShowLockedIcon();
                                            }
                                            else
                                            {
                                                UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][" + this.roomName + "] Not locked. Show in use icon.");
                                                this.ShowInUseIcon();
                                            }
                                        },
                                        (string errorMsg) => {
                                            UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckLocked-Failed][" + this.roomName + "] Error message: " + errorMsg);
                                        });
                                }
                                else
                                {
                                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][" + this.roomName + "] Show no permission icon.");
                                    this.ShowNoPermissionIcon();
                                }
                            },
                            (string errorMsg) => {
                                UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Failed][" + this.roomName + "] Error message: " + errorMsg);
                            });
                    }
                },
                (ErrorResponse inErr) => {
                    UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::CheckMeContainerSpaceMember][Failed] Error: " + inErr.Msg);
                });
        }

        private void ShowAvailableIcon()
        {
            // Each of the four state methods sets every flag, every icon, the mask and the
            // collider, so whichever answer arrives last fully defines the card. Each method
            // leaves exactly one icon active.
            this.isNoPermission = false;
            this.isRoomLocked = false;

            this.roomLockIcon.SetActive(false);
            this.roomNoPermissionIcon.SetActive(false);
            this.roomAvailableIcon.SetActive(true);
            this.roomFullIcon.SetActive(false);
            this.disabledMask.SetActive(false);

            if (this.buttonCollider != null)
            {
                this.buttonCollider.enabled = true;
            }
        }

        private void ShowInUseIcon()
        {
            // Same as the available state except for the icon: the room stays clickable though a
            // session is running.
            this.isNoPermission = false;
            this.isRoomLocked = false;

            this.roomLockIcon.SetActive(false);
            this.roomNoPermissionIcon.SetActive(false);
            this.roomAvailableIcon.SetActive(false);
            this.roomFullIcon.SetActive(true);
            this.disabledMask.SetActive(false);

            if (this.buttonCollider != null)
            {
                this.buttonCollider.enabled = true;
            }
        }

        private void ShowLockedIcon()
        {
            // Looks identical to ShowNoPermissionIcon, with the no-permission icon, mask and
            // disabled collider; only isRoomLocked is set instead of isNoPermission.
            this.isNoPermission = false;
            this.isRoomLocked = true;

            this.roomLockIcon.SetActive(false);             // No lock icon now.
            this.roomNoPermissionIcon.SetActive(true);
            this.roomAvailableIcon.SetActive(false);
            this.roomFullIcon.SetActive(false);
            this.disabledMask.SetActive(true);

            if (this.buttonCollider != null)
            {
                this.buttonCollider.enabled = false;
            }

            // Rebuilds the room type text from roomType in the current language.
            ChangeLanguage();
        }

        private void ShowNoPermissionIcon()
        {
            this.isNoPermission = true;
            this.isRoomLocked = false;

            this.roomLockIcon.SetActive(false);
            this.roomNoPermissionIcon.SetActive(true);
            this.roomAvailableIcon.SetActive(false);
            this.roomFullIcon.SetActive(false);
            this.disabledMask.SetActive(true);

            if (this.buttonCollider != null)
            {
                this.buttonCollider.enabled = false;
            }

            // Rebuilds the room type text, as ShowLockedIcon does.
            ChangeLanguage();
        }

        public void SetRoomInformation(AltatroSuperAppPortalModel inPortalVersionData)
        {
            // The room is looked up in the manager's org meeting data by the portal model's token.
            OrgMeetingAndTypeModel roomData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(inPortalVersionData.RoomToken);
            if (roomData != null)
            {
                this.portalVersionData = inPortalVersionData;
                this.roomName = roomData.name;
                this.roomToken = inPortalVersionData.RoomToken;
                this.roomType = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingType(this.roomToken);
                // A null or empty version from the server is shown as "version 1".
                this.roomVersionInfo = string.IsNullOrEmpty(roomData.versionInfo) ? "version 1" : roomData.versionInfo;
            }
            else
            {
                // On a failed lookup every field keeps its previous value, which on a fresh card
                // is null. The lines below still run, writing roomVersionInfo to versionText and
                // relabelling the type.
                UnityEngine.Debug.LogError("[AltatroPortalRoomInfoVersionCard::SetRoomInformation] data is null");
            }
            this.versionText.text = this.roomVersionInfo;

            UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::SetRoomInformation] roomName: " + roomName + " - version: " + roomVersionInfo + " - roomType: " + roomType);

            ChangeLanguage();
        }

        public void HidePanel()
        {
            UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::HidePanel]");

            // Deactivating the card runs OnDisable, which stops the language listener; the next
            // activation resets the state in OnEnable.
            this.gameObject.SetActive(false);
        }

        public void OnEnterRoomButtonClicked()
        {
            UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::OnEnterRoomButtonClicked]");

            // XOR of four flags is true when an odd number of them are active. The Show* methods
            // leave exactly one on, so the test passes once any state has been set, the locked and
            // no-permission states included. After OnEnable all four are off and the click does
            // nothing.
            if (this.roomLockIcon.activeSelf ^ this.roomAvailableIcon.activeSelf ^ this.roomNoPermissionIcon.activeSelf ^ this.roomFullIcon.activeSelf)
            {
                // A dynamic room without direct permission goes to the ID and password dialog.
                // Otherwise the saved MapSkipConfirmDialog preference decides between opening the
                // portal at once and asking first.
                if (this.roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC && !this.canEnterDynamicSpaceDirectly)
                {
                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::OnEnterRoomButtonClicked] Show ID/PWD dialog.");
                    ShowHideJoinInputDialog(true);
                }
                else if (VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog)
                {
                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::OnEnterRoomButtonClicked] Skip decision dialog. Show portal.");
                    this.OpenPortal();
                }
                else
                {
                    UnityEngine.Debug.Log("[AltatroPortalRoomInfoVersionCard::OnEnterRoomButtonClicked] Show decision dialog.");
                    ShowHideDecisionDialog(true);
                    // The room details are passed on every click, after activation, even when the
                    // dialog was already open.
                    this.decisionDialog.SetRoomInformation(this.roomToken, this.roomName, this.portalVersionData);
                }
            }
        }

        private void ShowHideDecisionDialog(bool show)
        {
            // The dialog is toggled only when its active state differs from the requested one, so
            // repeated calls change nothing.
            if (this.decisionDialog.gameObject.activeSelf != show)
            {
                this.decisionDialog.gameObject.SetActive(show);
            }
        }

        private void ShowHideJoinInputDialog(bool show)
        {
            // The token is handed over only when the dialog goes from hidden to shown. Clicking
            // while it is open keeps the token it already has.
            if (this.joinInputDialog.gameObject.activeSelf != show)
            {
                this.joinInputDialog.gameObject.SetActive(show);
                if(show)
                {
                    joinInputDialog.SetTargetRoomToken(roomToken);
                }
            }
        }

        private void OpenPortal()
        {
            UnityEngine.Debug.Log("[AltatroPortalRoomInfoDecisionDialog::OpenPortal]");

            // The portal model is a new object holding the stored room id, token, password and
            // scene key. It is placed at this card's world position and at its rotation as euler
            // angles, so the portal opens where the card stands.
            EventBus.TriggerEvent(new AltatroOpenSuperAppPortalEvent(
                        new AltatroSuperAppPortalModel()
                        {
                            RoomId = this.portalVersionData.RoomId,
                            RoomToken = this.portalVersionData.RoomToken,
                            Password = this.portalVersionData.Password,
                            sceneKey = this.portalVersionData.sceneKey,
                            OpenOnPosition = this.transform.position,
                            OpenOnRotation = this.transform.rotation.eulerAngles
                        },
                        "",
                        null
            ));

            // This event is raised after the open event, so the room info panel is asked to close
            // once the portal request is sent.
            EventBus.TriggerEvent(new CloseAltatroPortalRoomInfoPanelEvent());
        }
    }
}
