/*
 * Runs a participant picker for creating or editing a scheduled dynamic session. It loads an org's
 * members, shows them in a pooled vertical list, filters them by name or email substring or looks
 * up an outside user by email, and keeps each selected account as a tag object keyed by account
 * id. Callers set the org, space name, session data and editing id first; OnEnable then clears the
 * selection and puts the logged-in user in as a fixed tag. The create button sends an add or an
 * update request, then unregisters removed accounts, registers every selected id, can email
 * reminders, and raises events that open the session info page. selectedOrgMemberItemDictionary
 * decides which rows show as checked, and currentDisplayQrgMembers must stay aligned with the
 * pooled list's row indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using CommonComponent;
using NodaTime;
using UnityEngine;
using UnityEngine.UIElements;
using SmartLocalization;
using VRMeeting.Data;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Events.PDS;
using VRMeeting.Menu;
using VRMeeting.Notification;
using VRMeeting.SyncUiObj;
using VRMeeting.Users;
using VRMeeting.Altatro.Calendar;

namespace VRMeeting.Altatro.VFB
{
    /// <summary>
    /// This is the control panel controller of the VFB invite participant panel.
    /// </summary>
    public class VfbInviteParticipantPanelController : IUGUIPoolScrollHelperDataProvider
    {
        /// <summary>
        /// The view of the invite participant panel.
        /// </summary>
        [SerializeField] private VfbInviteParticipantPanelView vfbInviteParticipantView;

        /// <summary>
        /// Opens and closes the in-room keyboard for the search field. OnSearchButtonPress does
        /// nothing without it, and the other keyboard calls check it for null first.
        /// </summary>
        [SerializeField] private BaseKeyBoardSpawner keyboardSpawner;

        /// <summary>
        /// Switched off in Awake when the app runs in non-VR mode. It stays as configured in VR
        /// mode.
        /// </summary>
        [SerializeField] MultiKeyboardTransHandler multiKeyboardTransHelper;

        /// <summary>
        /// Supplies the visible row range used by DetermineRowsShouldShowIconCoroutine. If it is
        /// null, that coroutine finishes without changing any icons or colliders.
        /// </summary>
        [SerializeField] private PDSUGUIViewportHelper pDSUGUIViewportHelper;

        /// <summary>
        /// Pooled list of member rows. It is reset with InitPool and filled with GenerateList.
        /// SetItemChecked and SetItemUnchecked take an index into currentDisplayQrgMembers, so that
        /// list must hold rows in the same order as the pool.
        /// </summary>
        [SerializeField] private UGUIVerticalPoolScrollHelper uGUIVerticalPoolScrollHelper;

        /// <summary>
        /// Only this controller's gameObject is used, as the template passed to GenerateList for
        /// each pooled row.
        /// </summary>
        [SerializeField] private IUGUIPoolScrollItemController vfbOrgMemberItemController;

        /// <summary>
        /// The max of the participant number on this panel. -1 means unlimited.
        /// </summary>
        private int maxParticipantNumber = -1;
        
        //The dictionary of the selected org member tags. Key is the org member account id.
        private Dictionary<string, VfbOrgMemberTagController> selectedOrgMemberItemDictionary =
            new Dictionary<string, VfbOrgMemberTagController>();

        //The dictionary of the org member list item. Key is the org member account id.
        private Dictionary<string, VfbOrgMemberItemController> orgMemberItemDictionary =
            new Dictionary<string, VfbOrgMemberItemController>();

        //The list of the org member account ids.
        private List<string> orgMemberAccountList =
            new List<string>();

        /// <summary>
        /// The coroutine for generating org member list.
        /// </summary>
        private IEnumerator generateOrgMemberListCoroutine;

        //The search keyword.
        private string searchKeyword;
    
        /// <summary>
        /// The keyboard cache for viewer mode.
        /// </summary>
        private string viewerKeyboardCache;
        
        //Is select all.
        private bool isSelectAll;
        
        /// <summary>
        /// Record the data to create a new session.
        /// </summary>
        private DynamicSessionDataWithMultiDay createSessionData;
        
        /// <summary>
        /// The session id of the selected editing session.
        /// </summary>
        private long editingSessionId;
        
        /// <summary>
        /// Whether need to send the reminder email after creating session.
        /// </summary>
        private bool needToSendEmail;

        /// <summary>
        /// The org id of the meeting space on this page.
        /// </summary>
        private string orgId = null;
        
        /// <summary>
        /// The space name of the meeting space on this page.
        /// </summary>
        private string spaceName = null;
        
        /// <summary>
        /// The created dynamic session datas.
        /// </summary>
        private DynamicSessionDataArray createdSessionDatas;

        /// <summary>
        /// Record the current cached org members.
        /// </summary>
        private List<VfbOrgMember> cachedQrgMembers = new List<VfbOrgMember>();
        
        /// <summary>
        /// Record the current display org members.
        /// </summary>
        private List<VfbOrgMember> currentDisplayQrgMembers = new List<VfbOrgMember>();
 
        /// <summary>
        /// Whether the account is searching by email or phone.
        /// </summary>
        private bool isSearchingByEmailPhone;
        
        /// <summary>
        /// The invited user ids need to be un-registered.
        /// </summary>
        private List<string> unSelectedAccountIds = new List<string>();
        
        //The routine for getting current visible item to determine whether to show head icon.
        private IEnumerator determineVisibleItemCoroutine;

        /// <summary>
        /// If create or update session failed, no need to update editing session data when back to previous page.
        /// </summary>
        private bool isCreateOrUpdateSessionFailed = false;

        /// <summary>
        /// Whether is creating or updating session. This is used for preventing duplicate creating.
        /// </summary>
        private bool isCreatingOrUpdatingSession = false;

        /// <summary>
        /// Initial cached values.
        /// </summary>
        void Awake()
        {
            // Both references are checked for null so that a missing helper or system instance
            // skips the switch instead of throwing.
            if (null != multiKeyboardTransHelper && null != VRSystem.instance &&
                VRSystem.instance.IsNonVRMode)
                multiKeyboardTransHelper.enabled = false;
            // This is the only place the pending-unregister list is emptied. OnEnable and
            // OnDisable leave it as it is, so ids recorded during one showing stay until Awake
            // runs again.
            unSelectedAccountIds.Clear();
        }

        void OnEnable()
        {
            //Have to update texts when reactivated since the language may be changed while deActivated
            if (vfbInviteParticipantView != null)
            {
                // The view is checked for null here, but the view calls below are not, so the
                // panel needs the view assigned before it is enabled.
                vfbInviteParticipantView.ChangeLanguage();
            }
            
            //Clear current selected list.
            selectedOrgMemberItemDictionary.Clear();
            //Add self to the selected list and enable this item have red button.
            AddSelfToSelectedTagList();
            
            // Returns the view to its idle search state: select-all label, placeholder text,
            // search button shown, stop-search hidden, no-result hidden and a member count of
            // zero.
            vfbInviteParticipantView.SetSelectAllText();
            vfbInviteParticipantView.SetDefaultSearchText();
            vfbInviteParticipantView.EnableSearchButton(true);
            vfbInviteParticipantView.EnableStopSearchButton(false);
            vfbInviteParticipantView.EnableNoResult(false);
            vfbInviteParticipantView.SetOrgMembersCount(0);
            
            //Reset required data.
            searchKeyword = "";
            // The viewer keyboard handlers read viewerKeyboardCache.Length, so it has to be a
            // non-null string before the keyboard can be used.
            viewerKeyboardCache = "";
            isSelectAll = false;
            // Drops any session response kept from an earlier showing, so the register and email
            // steps only use data from a request made during this showing.
            createdSessionDatas = null;
            // Waits until the end of the frame so the tag list has been laid out with the self tag
            // before the overflow masks are set. The value 1f means the list is scrolled to the
            // top.
            StartCoroutine(ResetMaskStatus());

            // Paired with StopListeningEvent in OnDisable, so language changes are only handled
            // while the panel is active.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
        }

        void OnDisable()
        {
            // Resetting this flag makes any email lookup that finishes after the panel is hidden
            // fail the guard in GetUserInfoByEmailComplete, so it does not rebuild the list.
            isSearchingByEmailPhone = false;
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
            // The field is only checked for null before stopping. Once stopped, the member rows
            // and tags are destroyed below.
            if (generateOrgMemberListCoroutine != null)
            {
                StopCoroutine(generateOrgMemberListCoroutine);
            }
            // Destroys the row objects and resets the pool. The next line destroys every tag,
            // including the self tag that OnEnable adds back.
            ClearOrgMemberList();
            ClearSelectedOrgMemberList();
            // Once the cache is emptied, search and stop-search have nothing to filter until
            // SetOrg fetches the members again.
            cachedQrgMembers.Clear();

            if(keyboardSpawner != null)
            {
                // Closes the keyboard so it does not stay open after the panel is gone.
                keyboardSpawner.CloseInRoomKeyboard();
            }
        }
        
        //The event that language is changed.
        void OnLanguageChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only the language setting triggers a text refresh. Other settings events are
            // ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                // ChangeLanguage resets the button texts, so in edit mode the create button's
                // update text has to be applied again afterwards.
                vfbInviteParticipantView.ChangeLanguage();
                if (editingSessionId >= 0)
                {
                    Debug.Log("[VfbInviteParticipantPanelController][OnLanguageChanged] It's editing, so need to change the button text to 'update'");
                    vfbInviteParticipantView.ChangeCreateBtnTextToUpdate();
                }
            }
        }

        /// <summary>
        /// Set the the org where user plan to create session. This called from the "VfbDynamicSessionUiController".
        /// </summary>
        /// <param name="inOrgId">The org id.</param>
        public void SetOrg(string inOrgId)
        {
            // The org id is masked with GetHideString before it is logged.
            Debug.Log("[VfbInviteParticipantPanelController][SetOrg] Org id: " + SyncStringUtils.GetHideString(inOrgId));
            // Starts the member request. The result goes to OnGetOrgMemberComplete, which throws
            // it away if the panel is no longer active when it arrives.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetOrgMembers(inOrgId,
                OnGetOrgMemberComplete, OnGetOrgMemberFailed, true);
            // orgId is stored after the request has started. It is read later only by
            // OnBackButtonPress, when it rebuilds the create-page model.
            this.orgId = inOrgId;
        }

        /// <summary>
        /// Set the the space in org where user plan to create session.
        /// </summary>
        /// <param name="inSpaceName">The space name.</param>
        public void SetSpaceName(string inSpaceName)
        {
            // Stored for later use. It becomes the meeting data name in OnBackButtonPress and is
            // passed to the session info page after registration.
            spaceName = inSpaceName;
        }
        
        /// <summary>
        /// Set the create session data from previous page.
        /// </summary>
        /// <param name="inData"></param>
        public void SetCreateSessionData(DynamicSessionDataWithMultiDay inData)
        {
            // The same object is kept and changed later: OnCreateSessionButtonPress writes its
            // start and end times, description, meeting room name, org fields and building fields
            // before sending the add request.
            createSessionData = inData;
            if (null == createSessionData)
            {
                // Null is only logged. OnBackButtonPress and the edit branch of
                // OnCreateSessionButtonPress use this data without checking for null, so callers
                // must set it before either can run.
                Debug.LogError("[VfbInviteParticipantPanelController][SetCreateSessionData] createSessionData is null.");
            }
        }
        
        /// <summary>
        /// Set the editing session id from previous page.
        /// </summary>
        /// <param name="inSessionId"></param>
        public void SetEditingSessionId(long inSessionId)
        {
            // Any value of zero or more puts the page in edit mode. That changes the button text,
            // pre-checks valid users after each list build, tracks removed accounts, sends an
            // update instead of an add, and makes the email action "update".
            editingSessionId = inSessionId;
            Debug.Log("[VfbInviteParticipantPanelController][SetEditingSessionId] editingSessionId : " + editingSessionId);
            if (editingSessionId >= 0)
            {
                // In create mode the button text is left unchanged here. OnLanguageChanged applies
                // the update text again if the language changes later.
                vfbInviteParticipantView.ChangeCreateBtnTextToUpdate();
            }
        }
        
        /// <summary>
        /// Set whether need to send reminder. If user add new participant, it should be true.
        /// </summary>
        public void SetNeedToSendReminderEmail(bool inNeedSendEmail)
        {
            // Read only when the add or update response arrives, to decide whether
            // SendReminderEmails runs.
            needToSendEmail = inNeedSendEmail;
            Debug.Log("[VfbInviteParticipantPanelController][SetEditingSessionId] needToSendEmail : " + needToSendEmail);
        }

        /// <summary>
        /// Destroy the item objects and clear the list.
        /// </summary>
        void ClearOrgMemberList()
        {
            // Called before each search and from GenerateOrgMemberList when a running generator is
            // stopped.
            Debug.Log("[VfbInviteParticipantPanelController][ClearOrgMemberList]");
            // Each row object in orgMemberItemDictionary is destroyed before the dictionary is
            // emptied. Null entries are skipped.
            foreach (var item in orgMemberItemDictionary)
            {
                if (item.Value != null)
                {
                    Destroy(item.Value.gameObject);
                }
            }
            // The id list and the item dictionary are emptied together, because
            // DetermineRowsShouldShowIconCoroutine looks up each id from the list in the
            // dictionary.
            orgMemberItemDictionary.Clear();
            orgMemberAccountList.Clear();
            // The display list is emptied before the pool is reset, so GetItemData returns null
            // until a new list is generated.
            currentDisplayQrgMembers.Clear();
            uGUIVerticalPoolScrollHelper.InitPool();
        }

        /// <summary>
        /// Destroy the selected tag objects and clear the list.
        /// </summary>
        void ClearSelectedOrgMemberList()
        {
            // Destroys every tag object, the self tag included, and empties the dictionary. The
            // page therefore shows no selection until AddSelfToSelectedTagList runs again.
            foreach (var item in selectedOrgMemberItemDictionary)
            {
                if (item.Value != null)
                {
                    Destroy(item.Value.gameObject);
                }
            }
            selectedOrgMemberItemDictionary.Clear();
        }

        /// <summary>
        /// Generate the list of org member.
        /// </summary>
        /// <param name="orgMembers">The org members.</param>
        /// <param name="sameOrgWithMe">Whether has same org with ME.</param>
        /// <param name="completedCallback">The callback when finish generating.</param>
        void GenerateOrgMemberList(List<VfbOrgMember> orgMembers, bool sameOrgWithMe, System.Action completedCallback)
        {
            Debug.Log("[VfbInviteParticipantPanelController][GenerateOrgMemberList]");
            // Any running generator is stopped and its rows cleared before a new list is built, so
            // two builds never fill the pool at once.
            if (generateOrgMemberListCoroutine != null)
            {
                StopCoroutine(generateOrgMemberListCoroutine);
                ClearOrgMemberList();
            }
            
            // On null input the callback still runs. In edit mode this means the request for the
            // session's valid users is still sent.
            if (orgMembers == null)
            {
                if (completedCallback != null)
                {
                    completedCallback();
                }
                Debug.Log("[VfbInviteParticipantPanelController][GenerateOrgMemberList] orgMembers is null.");
                return;
            }

            // This copies only the list. The member objects are still the ones in the cache, so
            // the tag flags set below also change cachedQrgMembers.
            currentDisplayQrgMembers = new List<VfbOrgMember>(orgMembers);
            
            // The room id is the container that holds the org meeting matching the session token.
            // It stays empty if there is no session data or no matching meeting.
            string tempMeetingRoomId = "";
            if (createSessionData !=  null)
            {
                OrgMeetingAndTypeModel tempOrgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(createSessionData.token);
                if (tempOrgMeetingData != null)
                {
                    tempMeetingRoomId = tempOrgMeetingData.belongToContainer;
                }
            }
            
            // Tag flags are only recalculated when a container id is known. Otherwise each member
            // keeps the flag values it already had.
            if (!string.IsNullOrEmpty(tempMeetingRoomId))
            {
                for (int i = 0; i < currentDisplayQrgMembers.Count; i++)
                {
                    // A member with no building list gets Tag2 on and Tag1 off.
                    if (currentDisplayQrgMembers[i].buildings == null)
                    {
                        currentDisplayQrgMembers[i].IsEnableTag1 = false;
                        currentDisplayQrgMembers[i].IsEnableTag2 = true; //"Guest"
                    }
                    else
                    {
                        currentDisplayQrgMembers[i].IsEnableTag1 = false;
                        // A member counts as external unless one of its buildings has the same id
                        // as the container. For example, buildings [A, B] with container B gives
                        // internal.
                        bool tempIsExternal = true;
                        foreach (VfbBuildingInfoOwner tempBuilding in currentDisplayQrgMembers[i].buildings)
                        {
                            if (tempBuilding != null && tempMeetingRoomId == tempBuilding.building_id)
                            {
                                tempIsExternal = false;
                                break;
                            }
                        }
                        
                        // For members of my org, Tag1 marks an external member and Tag2 is off.
                        // For another org, Tag2 is always on. For example, buildings [A] with
                        // container C in my org gives Tag1 true and Tag2 false.
                        if (sameOrgWithMe)
                        {
                            currentDisplayQrgMembers[i].IsEnableTag1 = tempIsExternal;
                            currentDisplayQrgMembers[i].IsEnableTag2 = false;
                        }
                        else
                        {
                            currentDisplayQrgMembers[i].IsEnableTag1 = false;
                            currentDisplayQrgMembers[i].IsEnableTag2 = true; //"Guest"
                        }
                    }
                }
            }
            
            if (uGUIVerticalPoolScrollHelper != null)
            {
                // The pool is reset and then given one row per member. Rows are filled through
                // GetItemData, which indexes currentDisplayQrgMembers, and that list has the same
                // count.
                uGUIVerticalPoolScrollHelper.InitPool();
                uGUIVerticalPoolScrollHelper.GenerateList(vfbOrgMemberItemController.gameObject, orgMembers.Count);
            }
            // The count label shows the number of members in this list: the filtered matches
            // during a search, or the full cache otherwise.
            vfbInviteParticipantView.SetOrgMembersCount(orgMembers.Count);
            
            // The callback runs after the list has been set up. Every caller in this class passes
            // OnGenerateOrgMemberListCompleted.
            if (completedCallback != null)
            {
                completedCallback();
            }
        }

        /// <summary>
        /// Called when the async generating org member list is completed.
        /// </summary>
        private void OnGenerateOrgMemberListCompleted()
        {
            Debug.Log("[VfbInviteParticipantPanelController][OnGenerateOrgMemberListCompleted][Enter]");
            // Runs after every list build, including searches and stop-search. In edit mode, each
            // rebuild asks the server again for the session's valid users so their rows and tags
            // can be restored.
            if (editingSessionId >= 0)
            {
                Debug.Log("[VfbInviteParticipantPanelController][OnGenerateOrgMemberListCompleted] It's editing session : " + editingSessionId);
                // The request carries only the session id. Its success and failure callbacks are
                // the two handlers below.
                RetrieveValidateUserOfDynamicSessionInputModel tempInput = new RetrieveValidateUserOfDynamicSessionInputModel();
                tempInput.sessionId = editingSessionId;
                VrMeetingWebServiceHelperForVfbDynamicSession tempHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
                tempHelper.RetrieveValidateUserOfDynamicSessionRequest(tempInput,
                    RetrieveValidateUserOfDynamicSessionRequestComplete,
                    RetrieveValidateUserOfDynamicSessionRequestFailed);
            }
            Debug.Log("[VfbInviteParticipantPanelController][OnGenerateOrgMemberListCompleted][Leave]");
        }
        
        /// <summary>
        /// Called when RetrieveValidateUserRequest is completed. Call API to retrieve valid accounts if this page is editing.
        /// </summary>
        private void RetrieveValidateUserOfDynamicSessionRequestComplete(string inStr)
        {
            Debug.Log("[VfbInviteParticipantPanelController][RetrieveValidateUserOfDynamicSessionRequestComplete][Enter]");
            RetrieveValidateUserOfDynamicSessionResponseModel tempValidAccountsData = null;
            // If parsing throws, the error is logged and the method returns without changing any
            // selection.
            try
            {
                tempValidAccountsData = JsonUtility.FromJson<RetrieveValidateUserOfDynamicSessionResponseModel>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][RetrieveValidateUserOfDynamicSessionRequestComplete] e : " + e.Message);
                return;
            }
            
            if (tempValidAccountsData != null)
            {
                List<string> tempUnknowUserIds = new List<string>();
                for (int i = 0; i < tempValidAccountsData.validAccounts.Count; i++)
                {
                    Debug.Log("[VfbInviteParticipantPanelController][RetrieveValidateUserOfDynamicSessionRequestComplete] valid account : " + tempValidAccountsData.validAccounts[i].accountId);
                    // Accounts that already have a tag are skipped, because Dictionary.Add in
                    // AddUserToSelectedTagList throws on a duplicate key.
                    if (!selectedOrgMemberItemDictionary.ContainsKey(tempValidAccountsData.validAccounts[i].accountId))
                    {
                        bool tempFound = false;
                        // Searches the displayed list so the row can be checked by its pooled
                        // index. The tag copies that member's name and both tag flags.
                        for (int j = 0; j < currentDisplayQrgMembers.Count; j++)
                        {
                            if (currentDisplayQrgMembers[j].acc_id ==  tempValidAccountsData.validAccounts[i].accountId)
                            {
                                uGUIVerticalPoolScrollHelper.SetItemChecked(j);
                                AddUserToSelectedTagList(currentDisplayQrgMembers[j].acc_id, currentDisplayQrgMembers[j].name, currentDisplayQrgMembers[j].IsEnableTag1, currentDisplayQrgMembers[j].IsEnableTag2);
                                tempFound = true;
                                break;
                            }
                        }
                        
                        if (!tempFound)
                        {
                            // An id that parses as a mail address is treated as a guest with no
                            // org. The id is also used as the display name, with Tag1 off and Tag2
                            // on.
                            if (IsValidEmail(tempValidAccountsData.validAccounts[i].accountId))
                            {
                                Debug.Log("[VfbInviteParticipantPanelController][RetrieveValidateUserOfDynamicSessionRequestComplete] Found guest who has no org.");
                                AddUserToSelectedTagList(tempValidAccountsData.validAccounts[i].accountId, tempValidAccountsData.validAccounts[i].accountId, false, true);
                            }
                            else
                            {
                                Debug.Log("[VfbInviteParticipantPanelController][RetrieveValidateUserOfDynamicSessionRequestComplete] Found guest " + SyncStringUtils.GetHideString( tempValidAccountsData.validAccounts[i].accountId) + " from other org.");
                                // Other ids not found in the displayed list are collected for one
                                // batch lookup, which supplies their names.
                                tempUnknowUserIds.Add(tempValidAccountsData.validAccounts[i].accountId);
                            }
                        }
                    }
                }

                if (tempUnknowUserIds.Count > 0)
                {
                    // Looks up all the unknown ids in a single request. The final false argument
                    // is passed through as it is.
                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(tempUnknowUserIds.ToArray(),
                        (inVfbUserInfos) =>
                        {
                            Debug.Log("[VfbInviteParticipantPanelController][RetrieveValidateUserOfDynamicSessionRequestComplete][GetUserInfoByAccountId] Success.");
                            if (inVfbUserInfos != null && inVfbUserInfos.members != null)
                            {
                                foreach (VfbUserInfo tempVfbUserInfo in inVfbUserInfos.members)
                                {
                                    Debug.Log("[VfbInviteParticipantPanelController][RetrieveValidateUserOfDynamicSessionRequestComplete][GetUserInfoByAccountId] Get info of " + SyncStringUtils.GetHideString(tempVfbUserInfo.acc_id));

                                    // Checks every displayed row whose account matches, not only
                                    // the first match.
                                    for (int j = 0; j < currentDisplayQrgMembers.Count; j++)
                                    {
                                        if (currentDisplayQrgMembers[j].acc_id ==  tempVfbUserInfo.acc_id)
                                        {
                                            uGUIVerticalPoolScrollHelper.SetItemChecked(j);
                                        }
                                    }

                                    // Guests found by the lookup get a tag with Tag1 off and Tag2
                                    // on, unless their id is empty or a tag already exists.
                                    if (!string.IsNullOrEmpty(tempVfbUserInfo.acc_id) && !selectedOrgMemberItemDictionary.ContainsKey(tempVfbUserInfo.acc_id))
                                    {
                                        AddUserToSelectedTagList(tempVfbUserInfo.acc_id, tempVfbUserInfo.name, false, true);
                                    }
                                }
                            }
                        },
                        (inErr) =>
                        {
                            Debug.LogError($"[VfbInviteParticipantPanelController][RetrieveValidateUserOfDynamicSessionRequestComplete] GetUserInfoByAccountId error : {inErr}" );
                        },
                        false);
                }
            }
            else
            {
                Debug.LogError("[VfbInviteParticipantPanelController][RetrieveValidateUserOfDynamicSessionRequestComplete] tempValidAccountsData is null");
            }
            Debug.Log("[VfbDynamicSessionInfoUiController][RetrieveValidateUserOfDynamicSessionRequestComplete][Leave]");
        }
        
        /// <summary>
        /// Called when RetrieveValidateUserRequest is failed.
        /// </summary>
        private void RetrieveValidateUserOfDynamicSessionRequestFailed(string inErr)
        {
            // Failure is only logged, so in edit mode the list appears without the existing
            // participants pre-checked.
            Debug.LogError("[VfbDynamicSessionInfoUiController][RetrieveValidateUserOfDynamicSessionRequestFailed] inErr : " + inErr);

        }

        /// <summary>
        /// Called when get org member complete.
        /// </summary>
        /// <param name="vfbOrgMembers">The org member info array.</param>
        private void OnGetOrgMemberComplete(VfbOrgMembers vfbOrgMembers)
        {
            Debug.Log("[VfbInviteParticipantPanelController][OnGetOrgMemberComplete]");
            
            // Responses that arrive after the panel is hidden are ignored, so they don't fill a
            // list that OnDisable has already cleared.
            if (!gameObject.activeSelf)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][OnGetOrgMemberComplete] Not in invite participant page.");
                return;
            }
            
            if (vfbOrgMembers == null || vfbOrgMembers.org_members == null)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][OnGetOrgMemberComplete] Org members data is null");
                return;
            }

            // Members with no account id are dropped, because both dictionaries are keyed by it
            // and GetItemData rejects empty ids.
            vfbOrgMembers.org_members.RemoveAll(x => string.IsNullOrEmpty(x.acc_id));

            // Sorted by name with the default string comparer. This sorted copy is the cache used
            // by search, stop-search and the reminder email lookup.
            cachedQrgMembers = vfbOrgMembers.org_members.OrderBy(x => x.name).ToList();
            // The fetched members all belong to the requested org, so they are built with the
            // same-org tag rule.
            GenerateOrgMemberList(cachedQrgMembers, true, OnGenerateOrgMemberListCompleted);
        }
        
        /// <summary>
        /// Called when org name get list failed.
        /// </summary>
        /// <param name="errorRes">The error response of the API call.</param>
        private void OnGetOrgMemberFailed(ErrorResponse errorRes)
        {
            // Only logs the error. The list stays empty and the member count stays at zero.
            Debug.LogError("[VfbInviteParticipantPanelController][OnGetOrgMemberFailed] " + errorRes.Msg);
        }

        /// <summary>
        /// On the close button in the panel pressed. This will close the create session panel.
        /// This method is called from the "VfbInviteParticipantPanelView".
        /// </summary>
        public void OnCloseButtonPress()
        {
            Debug.Log("[VfbInviteParticipantPanelController][OnCloseButtonPress]");
            // Hides the page without returning to the create page. The selection is lost when
            // OnDisable clears the tags.
            EventBus.TriggerEvent(new VfbHideInviteParticipantUiEvent());
        }
        
        /// <summary>
        /// On the back button in the panel pressed. This will close the invite participant panel and show create session panel.
        /// This method is called from the "VfbInviteParticipantPanelView".
        /// </summary>
        public void OnBackButtonPress()
        {
            // Rebuilds the create page's model from the stored session data, so the user returns
            // to the values they entered. createSessionData must not be null here.
            VfbDynamicSessionUiModel tempModel = new VfbDynamicSessionUiModel();
            tempModel.description = createSessionData.topic;
            // The date and the start time both come from the single-day start timestamp, converted
            // to local time.
            tempModel.SelectedDate = TimeUtility.GetDateTimeFromTimeStamp(createSessionData.startTimestamp).ToLocalTime();
            tempModel.SelectedStartTime = TimeUtility.GetDateTimeFromTimeStamp(createSessionData.startTimestamp).ToLocalTime();
            tempModel.SelectedEndTime = TimeUtility.GetDateTimeFromTimeStamp(createSessionData.endTimestamp).ToLocalTime();
            
            // The multi-day fields are filled as well, so switching between single-day and
            // multi-day on the create page keeps both sets of values.
            tempModel.MultiDaySelectedDate = TimeUtility.GetDateTimeFromTimeStamp(createSessionData.multiDayStartTimestamp).ToLocalTime();
            tempModel.MultiDaySelectedEndDate = TimeUtility.GetDateTimeFromTimeStamp(createSessionData.multiDayEndTimestamp).ToLocalTime();
            tempModel.MultiDaySelectedStartTime = TimeUtility.GetDateTimeFromTimeStamp(createSessionData.multiDayStartTimestamp).ToLocalTime();
            tempModel.MultiDaySelectedEndTime = TimeUtility.GetDateTimeFromTimeStamp(createSessionData.multiDayEndTimestamp).ToLocalTime();
            tempModel.IsSingleDay = createSessionData.isSingleDay;
            
            // The meeting data is rebuilt here instead of being kept, with its type fixed to
            // "dynamic" and its name taken from SetSpaceName.
            tempModel.SelectedOrgMeetingData = new OrgMeetingAndTypeModel();
            tempModel.SelectedOrgMeetingData.roomToken =createSessionData.token;
            tempModel.SelectedOrgMeetingData.orgId = orgId;
            tempModel.SelectedOrgMeetingData.orgMeetingType = "dynamic";
            tempModel.SelectedOrgMeetingData.roomId = createSessionData.roomId;
            tempModel.SelectedOrgMeetingData.hostCode = createSessionData.hostCode;
            tempModel.SelectedOrgMeetingData.partCode = createSessionData.partCode;
            tempModel.SelectedOrgMeetingData.customScene = createSessionData.customScene;
            tempModel.SelectedOrgMeetingData.name = spaceName;
            
            tempModel.ReminderTime = createSessionData.remindBeforeStart;
            tempModel.NeedShowSessionCode = createSessionData.needShowSessionCode;
            tempModel.AllowGuestToContainer = createSessionData.allowGuestToContainer;
            
            // The editing id is put on the model only in edit mode, so in create mode the model
            // keeps its own default.
            if (editingSessionId >= 0)
            {
                tempModel.EditingSessionId = editingSessionId;
                Debug.Log("[VfbInviteParticipantPanelController][OnBackButtonPress] editingSessionId >= 0, editing mode");
            }
            tempModel.isFromSpaceAgenda = createSessionData.isFromSpaceAgenda;
            tempModel.isMultiVersion = createSessionData.isMultiVersion;
            // The create page opens at this panel's position and rotation. It also receives the
            // failure flag set when a create or update failed.
            EventBus.TriggerEvent(new VfbShowCreateSessionUiEvent(this.transform.position, this.transform.rotation.eulerAngles, tempModel, isCreateOrUpdateSessionFailed));
            // This page is hidden after the create page has been asked to show.
            EventBus.TriggerEvent(new VfbHideInviteParticipantUiEvent());
        }

        /// <summary>
        /// Called when search text filed of the panel is pressed.
        /// </summary>
        public void OnSearchTextFieldPress()
        {
            Debug.Log("[VfbInviteParticipantPanelController][OnSearchTextFieldPress]");

            // Without a keyboard spawner, pressing the field does nothing.
            if (null != keyboardSpawner)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                // Opens the in-room keyboard, or opens it again. The steps below only set it up if
                // IsCurrentKeyboardUsed reports true.
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(place:CurrentKeyboardPlace.Room);

                // In non-VR mode the viewer keyboard sends each key to
                // OnViewerCanvasEnterKeyPressed and gets back the text typed so far. A close
                // callback is added on every press and removed in OnViewerCanvasKeyboardClose.
                if (VRSystem.instance.IsNonVRMode)
                {
                    if (keyboardSpawner.IsCurrentKeyboardUsed())
                    {
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnViewerCanvasEnterKeyPressed);
                        keyboardSpawner.AddOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(viewerKeyboardCache);
                    }
                }
                else
                {
                    if (keyboardSpawner.IsCurrentKeyboardUsed())
                    {
                        // In VR mode the keyboard is given the last searched keyword, so the user
                        // keeps editing it. OnKeyPress starts the search.
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(searchKeyword);
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                    }
                }
            }
        }
    
        /// <summary>
        /// Called when search button of the panel is pressed.
        /// </summary>
        public void OnSearchButtonPress()
        {
            Debug.Log("[VfbInviteParticipantPanelController][OnSearchButtonPress]");
            // A missing keyboard spawner ends the search before any text is read.
            if (null == keyboardSpawner)
            {
                Debug.Log("[VfbInviteParticipantPanelController][OnSearchButtonPress] Unexpected case.");
                return;
            }
            
            string tempKeyword = "";
            // Non-VR mode reads the text from the view's field, and VR mode reads it from the
            // keyboard manager.
            if (VRSystem.instance.IsNonVRMode)
            {
                tempKeyword = vfbInviteParticipantView.GetSearchText();
            }
            else
            {
                tempKeyword = ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetText();
            }
            // The keyboard is closed before the checks below, so it closes even when the search is
            // rejected.
            keyboardSpawner.CloseInRoomKeyboard();

            // An empty keyword is rejected. Use stop-search to go back to the full list.
            if (tempKeyword == "")
            {
                Debug.LogError("[VfbInviteParticipantPanelController][OnSearchButtonPress] Empty search keyword.");
                return;
            }

            // The same keyword does not run the search again. Stop-search resets searchKeyword to
            // "", so the same word can be searched after that.
            if (searchKeyword == tempKeyword)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][OnSearchButtonPress] Same keyword.");
                return;
            }

            // The field shows the keyword that was searched. After that, only stop-search can end
            // the search.
            vfbInviteParticipantView.SetSearchText(tempKeyword);
            DoSearch(tempKeyword);
            vfbInviteParticipantView.EnableSearchButton(false);
            vfbInviteParticipantView.EnableStopSearchButton(true);
        }
        
        /// <summary>
        /// Called when stop search button of the panel is pressed.
        /// </summary>
        public void OnStopSearchButtonPress()
        {
            Debug.Log("[VfbInviteParticipantPanelController][OnStopSearchButtonPress]");
            if(keyboardSpawner != null)
            {
                // Closes the keyboard if one is open, then clears both the keyword and the
                // typed-text cache.
                keyboardSpawner.CloseInRoomKeyboard();
            }
            searchKeyword = "";
            viewerKeyboardCache = "";

            vfbInviteParticipantView.SetDefaultSearchText();
            // Rebuilds the full cached list, which in edit mode fetches the session's valid users
            // again for pre-checking.
            GenerateOrgMemberList(cachedQrgMembers, true, OnGenerateOrgMemberListCompleted);
            // The title is shown again because the email-lookup path may have hidden it.
            vfbInviteParticipantView.EnableOrgMemberListTitle(true);
            vfbInviteParticipantView.EnableSearchButton(true);
            vfbInviteParticipantView.EnableStopSearchButton(false);
            vfbInviteParticipantView.EnableNoResult(false);
        }
        
        /// <summary>
        /// Do search.
        /// </summary>
        /// <param name="keyword">The search keyword.</param>
        void DoSearch(string keyword)
        {
            Debug.Log("[VfbInviteParticipantPanelController][DoSearch] Key: " + SyncStringUtils.GetHideString(keyword) + ".");
            // The keyword is recorded before any result arrives, so the duplicate check in
            // OnSearchButtonPress applies right away.
            searchKeyword = keyword;

            bool tempFoundInOrgMembers = false;
            // The list is cleared first, so a search with no result leaves it empty instead of
            // showing the previous rows.
            ClearOrgMemberList();

            Debug.Log("[VfbInviteParticipantPanelController][DoSearch] Search org member.");
            // With no cached members the org search is skipped, but the keyword can still go to
            // the email lookup below.
            if (cachedQrgMembers == null || cachedQrgMembers.Count == 0)
            {
                Debug.Log("[VfbInviteParticipantPanelController][DoSearch] No members.");
            }
            else
            {
                vfbInviteParticipantView.EnableOrgMemberListTitle(true);

                List<VfbOrgMember> foundMembers = cachedQrgMembers.FindAll(x =>
                {
                    if (!string.IsNullOrEmpty(x.email) && x.email.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
                    if (!string.IsNullOrEmpty(x.name) && x.name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
                    return false;
                });

                if (foundMembers != null && foundMembers.Count > 0)
                {
                    Debug.Log($"[VfbInviteParticipantPanelController][DoSearch] Matched: {foundMembers.Count}.");
                    vfbInviteParticipantView.EnableNoResult(false);
                    // The matches are shown with the same-org tag rule. No lookup outside the org
                    // happens when there is a match.
                    GenerateOrgMemberList(foundMembers, true, OnGenerateOrgMemberListCompleted);
                    tempFoundInOrgMembers = true;
                }
            }

            if (!tempFoundInOrgMembers)
            {
                Debug.Log("[VfbInviteParticipantPanelController][DoSearch] Not found user in org member.");
                // A keyword with no match is sent to the remote lookup only if it parses as a mail
                // address.
                if (IsValidEmail(keyword))
                {
                    Debug.Log("[VfbInviteParticipantPanelController][DoSearch] Get user info by email.");
                    // The flag lets only the newest lookup result through. Stop-search and
                    // OnDisable do not wait for the request, and OnDisable clears the flag.
                    isSearchingByEmailPhone = true;
                    // The two trailing flags are passed through as they are. The result goes to
                    // GetUserInfoByEmailComplete or GetUserInfoByEmailFailed.
                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByEmail(keyword, GetUserInfoByEmailComplete, GetUserInfoByEmailFailed, false, true);
                }
                else
                {
                    Debug.Log("[VfbInviteParticipantPanelController][DoSearch] No result.");
                    // Any running generator is stopped so it cannot fill the list after the
                    // no-result message is shown.
                    if(generateOrgMemberListCoroutine != null)
                    {
                        StopCoroutine(generateOrgMemberListCoroutine);
                    }
                    vfbInviteParticipantView.EnableNoResult(true);
                    vfbInviteParticipantView.SetOrgMembersCount(0);
                }
            }
        }
        
        /// <summary>
        /// Called when get user info by email request complete.
        /// </summary>
        /// <param name="vfbUserInfo">The user info.</param>
        private void GetUserInfoByEmailComplete(VfbUserInfosByEmail vfbUserInfo)
        {
            Debug.Log("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete]");
            // Results that arrive when no email lookup is pending, for example after OnDisable
            // cleared the flag, are dropped.
            if (!isSearchingByEmailPhone)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] Not searching.");
                return;
            }
            // Results that arrive after the panel was hidden are dropped, so no hidden list is
            // built.
            if (!gameObject.activeSelf)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] Game object not active.");
                return;
            }
            
            // With no user data the no-result state is shown. The pending flag is not reset in
            // this branch.
            if (vfbUserInfo == null || vfbUserInfo.userinfos == null)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] vfbOrgInfos is null");
                vfbInviteParticipantView.EnableNoResult(true);
                vfbInviteParticipantView.SetOrgMembersCount(0);
                return;
            }

            // Create new org member.
            isSearchingByEmailPhone = false;
            // The single user found is turned into one list member, copying its ids, name, email,
            // job title and head icon URL.
            VfbOrgMember newOrgMember = new VfbOrgMember();
            newOrgMember.user_id = vfbUserInfo.userinfos.user_id;
            newOrgMember.acc_id = vfbUserInfo.userinfos.acc_id;
            newOrgMember.name = vfbUserInfo.userinfos.name;
            newOrgMember.email = vfbUserInfo.userinfos.email;
            newOrgMember.job_title = vfbUserInfo.userinfos.job_title;
            newOrgMember.headIconDataUrl = vfbUserInfo.userinfos.headIconDataUrl;
            
            //For VRP guest, the user_id, acc_id and name may be empty.
            if (string.IsNullOrEmpty(newOrgMember.user_id))
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] user_id is empty. Use email instead.");
                newOrgMember.user_id = vfbUserInfo.userinfos.email;
            }
            if (string.IsNullOrEmpty(newOrgMember.acc_id))
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] acc_id is empty. Use email instead.");
                newOrgMember.acc_id = vfbUserInfo.userinfos.email;
            }
            if (string.IsNullOrEmpty(newOrgMember.name))
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] name is empty. Use email instead.");
                newOrgMember.name = vfbUserInfo.userinfos.email;
            }

            //Check whether the searched member and me has the same org.
            bool tempDisplayOrgTitle = true;
            bool tempHasSameOrgWithMe = false;
            if (vfbUserInfo.userinfos.org == null)
            {
                Debug.Log("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] Org is null.");
                tempDisplayOrgTitle = false;
            }
            else if (vfbUserInfo.userinfos.org.Count == 0)
            {
                Debug.Log("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] Org count is 0.");
                tempDisplayOrgTitle = false;
            }
            else
            {
                foreach (VfbOrgInfoBasic tempOrgInfoBasic in vfbUserInfo.userinfos.org)
                {
                    // Compares each of the user's orgs with my profile's org id and stops at the
                    // first match.
                    if (tempOrgInfoBasic != null && 
                        tempOrgInfoBasic.org_id == VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId)
                    {
                        Debug.Log("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] User has same org with me.");
                        tempHasSameOrgWithMe = true;
                        break;
                    }
                }
                if (!tempHasSameOrgWithMe)
                {
                    tempDisplayOrgTitle = false;
                }
            }

            // The single-member list is built with tempHasSameOrgWithMe, which decides the tag
            // flags in GenerateOrgMemberList.
            vfbInviteParticipantView.EnableOrgMemberListTitle(tempDisplayOrgTitle);
            vfbInviteParticipantView.EnableNoResult(false);
            GenerateOrgMemberList(new List<VfbOrgMember>(){newOrgMember}, tempHasSameOrgWithMe, OnGenerateOrgMemberListCompleted);
        }
        
        /// <summary>
        /// Called when get user info by email request failed.
        /// </summary>
        /// <param name="errorRes">The error response.</param>
        private void GetUserInfoByEmailFailed(ErrorResponse errorRes)
        {
            Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByEmailFailed] " + errorRes.Msg + " " + errorRes.Code);
            // A failed lookup clears the pending flag, shows the title and the no-result state,
            // and sets the count to zero.
            isSearchingByEmailPhone = false;
            vfbInviteParticipantView.EnableOrgMemberListTitle(true);
            vfbInviteParticipantView.EnableNoResult(true);
            vfbInviteParticipantView.SetOrgMembersCount(0);
        }
        
        /// <summary>
        /// Called when get user info by phone number request complete.
        /// </summary>
        /// <param name="vfbUserInfo">The user info.</param>
        private void GetUserInfoByPhoneNumberComplete(VfbUserInfosByEmailPhone vfbUserInfo)
        {
            // Follows the same steps as GetUserInfoByEmailComplete, but also copies the phone
            // number and uses it as the fallback for empty ids and names.
            Debug.Log("[VfbInviteParticipantPanelController][GetUserInfoByPhoneNumberComplete]");
            if (!isSearchingByEmailPhone)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByPhoneNumberComplete] Not searching.");
                return;
            }
            // Results that arrive after the panel was hidden are dropped.
            if (!gameObject.activeSelf)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByPhoneNumberComplete] Game object not active.");
                return;
            }
            
            // With no user data the no-result state is shown and the method returns.
            if (vfbUserInfo == null || vfbUserInfo.userinfos == null)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByPhoneNumberComplete] vfbOrgInfos is null");
                vfbInviteParticipantView.EnableNoResult(true);
                vfbInviteParticipantView.SetOrgMembersCount(0);
                return;
            }

            // Create new org member.
            isSearchingByEmailPhone = false;
            VfbOrgMember newOrgMember = new VfbOrgMember();
            newOrgMember.user_id = vfbUserInfo.userinfos.user_id;
            newOrgMember.acc_id = vfbUserInfo.userinfos.acc_id;
            newOrgMember.name = vfbUserInfo.userinfos.name;
            newOrgMember.email = vfbUserInfo.userinfos.email;
            // Phone is copied in addition to the fields the email handler copies.
            newOrgMember.phone = vfbUserInfo.userinfos.phone;
            newOrgMember.job_title = vfbUserInfo.userinfos.job_title;
            newOrgMember.headIconDataUrl = vfbUserInfo.userinfos.headIconDataUrl;

            //For VRP guest, the user_id, acc_id and name may be empty.
            if (string.IsNullOrEmpty(newOrgMember.user_id))
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByPhoneNumberComplete] user_id is empty. Use phone instead.");
                newOrgMember.user_id = vfbUserInfo.userinfos.phone;
            }
            if (string.IsNullOrEmpty(newOrgMember.acc_id))
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByPhoneNumberComplete] acc_id is empty. Use phone instead.");
                newOrgMember.acc_id = vfbUserInfo.userinfos.phone;
            }
            if (string.IsNullOrEmpty(newOrgMember.name))
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetUserInfoByPhoneNumberComplete] name is empty. Use phone instead.");
                newOrgMember.name = vfbUserInfo.userinfos.phone;
            }
            
            //Check whether the searched member and me has the same org.
            bool tempDisplayOrgTitle = true;
            // Uses the same same-org rule as the email handler: the title and the tag flags both
            // depend on a match with my profile's org id.
            bool tempHasSameOrgWithMe = false;
            if (vfbUserInfo.userinfos.org == null)
            {
                Debug.Log("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] Org is null.");
                tempDisplayOrgTitle = false;
            }
            else if (vfbUserInfo.userinfos.org.Count == 0)
            {
                Debug.Log("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] Org count is 0.");
                tempDisplayOrgTitle = false;
            }
            else
            {
                foreach (VfbOrgInfoBasic tempOrgInfoBasic in vfbUserInfo.userinfos.org)
                {
                    if (tempOrgInfoBasic != null && 
                        tempOrgInfoBasic.org_id == VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId)
                    {
                        Debug.Log("[VfbInviteParticipantPanelController][GetUserInfoByEmailComplete] User has same org with me.");
                        tempHasSameOrgWithMe = true;
                        break;
                    }
                }
                if (!tempHasSameOrgWithMe)
                {
                    tempDisplayOrgTitle = false;
                }
            }

            // Shows one row built with the same-org result.
            vfbInviteParticipantView.EnableOrgMemberListTitle(tempDisplayOrgTitle);
            vfbInviteParticipantView.EnableNoResult(false);
            GenerateOrgMemberList(new List<VfbOrgMember>(){newOrgMember}, tempHasSameOrgWithMe, OnGenerateOrgMemberListCompleted);
        }
        
        /// <summary>
        /// Called when get user info by phone number request failed.
        /// </summary>
        /// <param name="errorRes">The error response.</param>
        private void GetUserInfoByPhoneNumberFailed(ErrorResponse errorRes)
        {
            Debug.LogError("[VfbInviteParticipantPanelController][PhoneNumber] " + errorRes.Msg + " " + errorRes.Code);
            // Resets the pending flag and shows the no-result state, as the email failure handler
            // does.
            isSearchingByEmailPhone = false;
            vfbInviteParticipantView.EnableOrgMemberListTitle(true);
            vfbInviteParticipantView.EnableNoResult(true);
            vfbInviteParticipantView.SetOrgMembersCount(0);
        }
        
        /// <summary>
        /// Called when the select button in the panel is pressed.
        /// This method is called from the "VfbInviteParticipantPanelView".
        /// </summary>
        public void OnSelectAllButtonPress()
        {
        }

        /// <summary>
        /// Select self.
        /// </summary>
        private void AddSelfToSelectedTagList()
        {
            // Adding self is skipped if a tag already exists for the logged-in account, which
            // keeps Dictionary.Add from throwing.
            if (selectedOrgMemberItemDictionary.ContainsKey(SocialManager.instance.GetLoggedAccountId()))
            {
                Debug.Log("[VfbInviteParticipantPanelController][AddSelfToSelectedTagList] Self is already added.");
                return;
            }
            
            // The view creates the tag object. If it returns null, nothing is added and the count
            // stays the same.
            GameObject item = vfbInviteParticipantView.AddSelectedOrgMemberToTagList();
            if (item != null)
            {
                // Self is tagged with only an account id and a profile name, with no flags or
                // email.
                VfbOrgMember tempSelfData = new VfbOrgMember();
                tempSelfData.acc_id = SocialManager.instance.GetLoggedAccountId();
                tempSelfData.name = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;

                VfbOrgMemberTagController controller = item.GetComponent<VfbOrgMemberTagController>();
                if (controller != null)
                {
                    controller.SetOrgMemberData(tempSelfData, OnSelectedOrgMemberCancelled);
                    // The cancel button is turned off so self can't be removed from the tags.
                    // GetItemData also keeps self's row checked.
                    controller.EnableCancelSelectButton(false);
                    selectedOrgMemberItemDictionary.Add(tempSelfData.acc_id, controller);
                    // The selected count includes self. With a max of 4 and only self selected,
                    // the label shows 1 of 4.
                    vfbInviteParticipantView.SetSelectedOrgMembersCount(selectedOrgMemberItemDictionary.Count, maxParticipantNumber);
                }
            }
        }

        /// <summary>
        /// Add user to selected tag list by account id and name.
        /// </summary>
        /// <param name="inUserAccountId">User account id.</param>
        /// <param name="inUserName">User name.</param>
        /// <param name="isGuest">Whether the member is default guest.</param>
        /// <param name="isExternal">Whether the member is external guest.</param>
        private void AddUserToSelectedTagList(string inUserAccountId, string inUserName, bool isGuest = false, bool isExternal = false)
        {
            Debug.Log("[VfbInviteParticipantPanelController][AddUserToSelectedTagList][Enter]");

            // The tag object comes from the view, and a null object means the user is not added.
            GameObject item = vfbInviteParticipantView.AddSelectedOrgMemberToTagList();
            if (null != item)
            {
                VfbOrgMember newmember = new VfbOrgMember();
                newmember.acc_id = inUserAccountId;
                newmember.name = inUserName;
                // The isGuest argument becomes Tag1 and isExternal becomes Tag2 on the tag's
                // member data.
                newmember.IsEnableTag1 = isGuest;
                newmember.IsEnableTag2 = isExternal;
                VfbOrgMemberTagController controller = item.GetComponent<VfbOrgMemberTagController>();

                if (null != controller)
                {
                    controller.SetOrgMemberData(newmember, OnSelectedOrgMemberCancelled);
                    // Unlike the self tag, this tag can be cancelled, which calls
                    // OnSelectedOrgMemberCancelled.
                    controller.EnableCancelSelectButton(true);
                    // Dictionary.Add throws if the id already has a tag, so every caller checks
                    // ContainsKey first.
                    selectedOrgMemberItemDictionary.Add(newmember.acc_id, controller);
                    vfbInviteParticipantView.SetSelectedOrgMembersCount(selectedOrgMemberItemDictionary.Count, maxParticipantNumber);
                }
            }
            
            Debug.Log("[VfbInviteParticipantPanelController][AddUserToSelectedTagList][Leave]");
        }

        /// <summary>
        /// Called when the tag is unselected.
        /// </summary>
        /// <param name="member">The unselected member.</param>
        public void OnSelectedOrgMemberCancelled(VfbUserInfoBasic member)
        {
            // Remove from list.
            if (selectedOrgMemberItemDictionary.ContainsKey(member.acc_id))
            {
                // The tag object is destroyed before its key is removed. Null entries are removed
                // without destroying anything.
                if (selectedOrgMemberItemDictionary[member.acc_id] != null)
                {
                    Destroy(selectedOrgMemberItemDictionary[member.acc_id].gameObject);
                }
                selectedOrgMemberItemDictionary.Remove(member.acc_id);
                // The count is refreshed using the current max, which GetSpaceSupportedMaxCCU may
                // have set.
                vfbInviteParticipantView.SetSelectedOrgMembersCount(selectedOrgMemberItemDictionary.Count, maxParticipantNumber);
            }
            
            //Uncheck item in the orgmemebr list.
            for (int i = 0; i < currentDisplayQrgMembers.Count; i++)
            {
                // Unchecks the first displayed row with this account, found by its position in
                // currentDisplayQrgMembers. If the member is not on display, no row changes.
                if (currentDisplayQrgMembers[i].acc_id == member.acc_id)
                {
                    uGUIVerticalPoolScrollHelper.SetItemUnchecked(i);
                    break;
                }
            }
            
            // In edit mode the removal is recorded once, so UnRegisterValidUsers removes this
            // account from the session after saving.
            if (editingSessionId >= 0)
            {
                Debug.Log("[VfbInviteParticipantPanelController][OnSelectedOrgMemberCancelled] user un-selected : " + member.acc_id);
                if (!unSelectedAccountIds.Contains(member.acc_id))
                {
                    unSelectedAccountIds.Add(member.acc_id);
                }
            }
        }
        
        /// <summary>
        /// Called when a key on keyboard is pressed.
        /// </summary>
        /// <param name="type">The key type.</param>
        /// <param name="text">The display text.</param>
        void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // Raises a ClickEvent for every key, whatever its type.
            EventBus.TriggerEvent(new ClickEvent());
            // OUTPUT and ENTER both start a search, which reads the text straight from the
            // keyboard manager.
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                OnSearchButtonPress();
            }
        }
        
        /// <summary>
        /// Called when enter key is pressed on the viewer mode keyboard.
        /// </summary>
        /// <param name="keyType">The key type.</param>
        /// <param name="enterString">The enter string.</param>
        private void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            // A missing view ends the handler before any typed text is changed.
            if (null == vfbInviteParticipantView)
            {
                Debug.Log("[VfbInviteParticipantPanelController][OnViewerCanvasEnterKeyPressed] Unexpected case.");
                return;
            }
            
            // Backspace removes the last character and does nothing when the text is empty. For
            // example, "abc" becomes "ab".
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                string tempCache = viewerKeyboardCache;
                if (tempCache.Length > 0)
                {
                    tempCache = tempCache.Remove(tempCache.Length - 1, 1);
                }
                viewerKeyboardCache = tempCache;
                vfbInviteParticipantView.SetSearchText(tempCache);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.CHAR)
            {
                // CHAR appends the key's text. For example, "ab" plus "c" gives "abc", which is
                // then shown in the view's field.
                string tempCache = viewerKeyboardCache; 
                tempCache += enterString;
                viewerKeyboardCache = tempCache;
                vfbInviteParticipantView.SetSearchText(tempCache);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // ENTER closes the keyboard first, then reads the field only if something was
                // typed.
                keyboardSpawner.CloseInRoomKeyboard();
                string tempKeyword = "";
                if (viewerKeyboardCache.Length  > 0)
                {
                    tempKeyword = vfbInviteParticipantView.GetSearchText();
                }
                           
                // Empty text and a repeat of the current keyword are both ignored, as in
                // OnSearchButtonPress.
                if (tempKeyword == "")
                {
                    Debug.LogError("[VfbInviteParticipantPanelController][OnViewerCanvasEnterKeyPressed] Empty keyword.");
                    return;
                }
            
                if (searchKeyword == tempKeyword)
                {
                    Debug.LogError("[VfbInviteParticipantPanelController][OnViewerCanvasEnterKeyPressed] Same keyword.");
                    return;
                }

                // Runs the same search as the search button, then switches to the stop-search
                // button.
                DoSearch(tempKeyword);
                vfbInviteParticipantView.EnableSearchButton(false);
                vfbInviteParticipantView.EnableStopSearchButton(true);
            }
        }

        /// <summary>
        /// Called when keyboard is closed.
        /// </summary>
        private void OnViewerCanvasKeyboardClose()
        {
            Debug.Log("[VfbInviteParticipantPanelController][OnKeyboardClose]");
            if (keyboardSpawner != null)
            {
                // Removes itself so close callbacks don't build up, since OnSearchTextFieldPress
                // adds one each time the keyboard opens.
                keyboardSpawner.RemoveOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);
            }
            // The placeholder comes back only when nothing is typed and no search is active. Both
            // strings must be non-null here.
            if (vfbInviteParticipantView != null && viewerKeyboardCache.Length == 0 && searchKeyword.Length == 0)
            {
                vfbInviteParticipantView.SetDefaultSearchText();
            }
        }

        /// <summary>
        /// Get the max ccu of the meeting room.
        /// </summary>
        /// <param name="spaceId">The space id.</param>
        private void GetSpaceSupportedMaxCCU(string spaceId)
        {
            Debug.Log("[VfbInviteParticipantPanelController][GetSpaceSupportedMaxCCU]");
            // Requests the space info and takes the space's ccu value as the selection limit. The
            // trailing true is passed through as it is.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(spaceId,
                (inSpaceInfo) =>
                {
                    if (inSpaceInfo == null || inSpaceInfo.space == null)
                    {
                        Debug.LogError("[VfbInviteParticipantPanelController][GetSpaceSupportedMaxCCU] Space info is null.");
                        return;
                    }
                    // A Unity object that has been destroyed compares equal to null, so this
                    // catches a response arriving after the UI is gone.
                    if (gameObject == null)
                    {
                        Debug.LogError("[VfbInviteParticipantPanelController][GetSpaceSupportedMaxCCU] Ui closed.");
                        return;
                    }
                    
                    Debug.Log($"[VfbInviteParticipantPanelController][GetSpaceSupportedMaxCCU] Space ccu: {inSpaceInfo.space.photon_ccu}");
                    // Replaces the -1 "unlimited" value. OnItemChecked then refuses to add a
                    // selection once the count reaches it.
                    maxParticipantNumber = inSpaceInfo.space.photon_ccu;
                    vfbInviteParticipantView.SetSelectedOrgMembersCount(selectedOrgMemberItemDictionary.Count, maxParticipantNumber);
                },
                (inErr) =>
                {
                    Debug.LogError($"[VfbInviteParticipantPanelController][GetSpaceSupportedMaxCCU] GetSpaceInfo failed : {inErr.Msg}" );
                },
                true
            );
        }
        #region Request to create a dynamic session.
        
        /// <summary>
        /// On the create session button pressed.
        /// This method is called from the "VfbDynamicSessionUiView".
        /// </summary>
        public void OnCreateSessionButtonPress()
        {
            Debug.Log("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress][Enter] editingSessionId : " + editingSessionId);
            // Blocks repeated presses while a request is in flight. The completion and failure
            // handlers clear the flag again.
            if (isCreatingOrUpdatingSession)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress][Leave] isCreatingOrUpdatingSession is true");
                return;
            }
            // A new helper is made for each press. The building-info callbacks below use it to
            // send the add request later.
            VrMeetingWebServiceHelperForVfbDynamicSession tempHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            if (editingSessionId >= 0)
            {
                Debug.Log("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress] Try to edit existed session, id : " + editingSessionId);
                // Edit mode sends an update built from the stored session data, using the existing
                // session id.
                var tempData = new UpdateDynamicSessionInputModel();
                tempData.id = editingSessionId;
                tempData.dynamicRoomToken = createSessionData.token;
                tempData.dynamicRoomId = createSessionData.roomId;
                tempData.dynamicRoomHostCode = createSessionData.hostCode;
                tempData.dynamicRoomPartCode = createSessionData.partCode;
                tempData.customScene = createSessionData.customScene;
                tempData.topic = createSessionData.topic;
                tempData.description = createSessionData.description;
                // A null or empty description is sent as "".
                if (string.IsNullOrEmpty(createSessionData.description))
                {
                    tempData.description = "";
                }
                // A single-day session sends the single-day times, and a multi-day session sends
                // the multi-day range.
                if (createSessionData.isSingleDay)
                {
                    tempData.sessionStartTime = createSessionData.startTimestamp;
                    tempData.sessionEndTime = createSessionData.endTimestamp;
                }
                else
                {
                    tempData.sessionStartTime = createSessionData.multiDayStartTimestamp;
                    tempData.sessionEndTime = createSessionData.multiDayEndTimestamp;
                }
                tempData.remindBeforeStart = createSessionData.remindBeforeStart;
                tempData.needShowSessionCode = createSessionData.needShowSessionCode;
                tempData.allowGuestToContainer = createSessionData.allowGuestToContainer;
                // The flag is set right before the update is sent.
                isCreatingOrUpdatingSession = true;
                tempHelper.UpdateDynamicSessionRequest(tempData, OnUpdateDynamicSessionRequestComplete,
                    OnAddDynamicSessionRequestFailed);
            }
            else
            {
                Debug.Log("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress] Try to create a new session");
                // Without session data the create path only logs, and the in-progress flag stays
                // false.
                if (createSessionData != null)
                {
                    isCreatingOrUpdatingSession = true;
                    // For a multi-day session the stored data's start and end fields are
                    // overwritten with the multi-day range. For example, a range from day 1 to day
                    // 3 replaces the single-day times, so the add request carries the range.
                    if (!createSessionData.isSingleDay)
                    {
                        createSessionData.startTimestamp = createSessionData.multiDayStartTimestamp;
                        createSessionData.endTimestamp = createSessionData.multiDayEndTimestamp;
                        Debug.Log("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress] User selected multi day");
                    }
                    
                    // The description is always cleared for a new session.
                    createSessionData.description = "";

                    // The org meeting for this token supplies the meeting room name, the org to
                    // match against my orgs, and the container used for the building lookup.
                    OrgMeetingAndTypeModel tempOrgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(createSessionData.token);
                    if (tempOrgMeetingData != null)
                    {
                        createSessionData.meetingRoomName = tempOrgMeetingData.name;
                        // Copies the org id and name from the first org of mine that matches the
                        // meeting's org. If none matches, the stored org fields keep their values.
                        if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo != null &&
                            VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org != null &&
                            !string.IsNullOrEmpty(tempOrgMeetingData.orgId))
                        {
                            for (int i = 0; i < VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count; i++)
                            {
                                if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id == tempOrgMeetingData.orgId)
                                {
                                    createSessionData.orgId = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id;
                                    createSessionData.orgName = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].name;
                                    Debug.Log("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress] Found org id and name in MyVfbUserInfo");
                                    break;
                                }
                            }
                        }

                        // On success the building id and name are added to the request. On failure
                        // the add request is still sent, without those fields.
                        ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingInfo(tempOrgMeetingData.belongToContainer,
                            (inBuildingInfo) =>
                            {
                                Debug.Log("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress] GetBuildingInfo complete, start : " + createSessionData.startTimestamp + ", end : " + createSessionData.endTimestamp);
                                createSessionData.buildingToken = inBuildingInfo.building_info.building_id;
                                createSessionData.buildingName = inBuildingInfo.building_info.name;
                                tempHelper.AddDynamicSessionRequest(createSessionData, OnAddDynamicSessionRequestComplete,
                                    OnAddDynamicSessionRequestFailed);
                            },
                            (inErr) =>
                            {
                                Debug.LogError("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress] GetBuildingInfo failed, start : " + createSessionData.startTimestamp + ", end : " + createSessionData.endTimestamp);
                                tempHelper.AddDynamicSessionRequest(createSessionData, OnAddDynamicSessionRequestComplete,
                                    OnAddDynamicSessionRequestFailed);
                            });
                    }
                    else
                    {
                        Debug.LogError("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress] tempOrgMeetingData or oegId is null, start : " + createSessionData.startTimestamp + ", end : " + createSessionData.endTimestamp);
                        // If there is no org meeting data, the add request is sent with no room
                        // name, org or building fields filled in here.
                        tempHelper.AddDynamicSessionRequest(createSessionData, OnAddDynamicSessionRequestComplete,
                            OnAddDynamicSessionRequestFailed);
                    }
                }
                else
                {
                    Debug.LogError("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress] no createSessionData");
                }
            }
            Debug.Log("[VfbInviteParticipantPanelController][OnCreateSessionButtonPress][Leave]");
        }

        /// <summary>
        /// Called when add schedule api complete.
        /// </summary>
        /// <param name="inStr">The output string</param>
        private void OnAddDynamicSessionRequestComplete(string inStr)
        {
            // Marks the response as coming from a create, which RegisterValidUsers sends as
            // isRegWhenCreateSession.
            AddOrUpdateDynamicSessionRequestComplete(inStr, true);
        }
        
        /// <summary>
        /// Called when update schedule api complete.
        /// </summary>
        /// <param name="inStr">The output string</param>
        private void OnUpdateDynamicSessionRequestComplete(string inStr)
        {
            // Marks the response as coming from an update, so registration is not flagged as part
            // of a create.
            AddOrUpdateDynamicSessionRequestComplete(inStr, false);
        }

        /// <summary>
        /// Called when add or update session API complete.
        /// </summary>
        /// <param name="inStr">The output string.</param>
        /// <param name="inIsCreateSession">Whether it's called by creating session.</param>
        private void AddOrUpdateDynamicSessionRequestComplete(string inStr, bool inIsCreateSession)
        {
            Debug.Log("[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete][Enter]");
            try
            {
                // If parsing throws, the error is logged and createdSessionDatas keeps its
                // previous value, which is null unless an earlier response set it.
                createdSessionDatas = JsonUtility.FromJson<DynamicSessionDataArray>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete] e : " + e.Message);
            }
            
            if (createdSessionDatas != null)
            {
                // Removed accounts are unregistered before the selection is registered.
                // Registration runs even if the unregister call fails, because
                // UnRegisterValidUsers calls back in both cases.
                UnRegisterValidUsers(() =>
                {
                    RegisterValidUsers(inIsCreateSession);
                });

                if (createdSessionDatas.sessions != null && createdSessionDatas.sessions.Length > 0)
                {
                    // The first returned session's room token gives the container whose space name
                    // appears in the reminder email.
                    OrgMeetingAndTypeModel tempOrgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(createdSessionDatas.sessions[0].dynamicRoomToken);
                    if (tempOrgMeetingData != null)
                    {
                        List<string> tempEmails = new List<string>();
                        tempEmails.Clear();
                        foreach (KeyValuePair<string,VfbOrgMemberTagController> keyValue in selectedOrgMemberItemDictionary)
                        {
                            bool tempFound = false;
                            for (int i = 0; i < cachedQrgMembers.Count; i++)
                            {
                                if (keyValue.Key == cachedQrgMembers[i].acc_id)
                                {
                                    tempEmails.Add(cachedQrgMembers[i].email);
                                    Debug.Log("[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete] Email : " + SyncStringUtils.GetHideString(cachedQrgMembers[i].email));
                                    tempFound = true;
                                    break;
                                }
                            }
                            if (!tempFound && IsValidEmail(keyValue.Key))
                            {
                                Debug.Log("[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete] Found guest, email: " + SyncStringUtils.GetHideString(keyValue.Key));
                                if (!tempEmails.Contains(keyValue.Key))
                                {
                                    tempEmails.Add(keyValue.Key);
                                }
                            }
                        }
                    
                        // Gets the space name, then sends reminders if needed. The in-progress
                        // flag is cleared on both success and failure.
                        ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(tempOrgMeetingData.belongToContainer,
                            (inSpaceInfo) =>
                            {
                                Debug.Log("[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete] needToSendEmail : " + needToSendEmail);
                                if (needToSendEmail)
                                {
                                    SendReminderEmails(inSpaceInfo.space.name, tempEmails.ToArray());
                                }
                                isCreatingOrUpdatingSession = false;
                            },
                            (inErr) =>
                            {
                                Debug.LogError($"[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete] GetSpaceInfo failed : {inErr.Msg}" );
                                if (needToSendEmail)
                                {
                                    // If the space info fails, the reminders are still sent but
                                    // with an empty container name.
                                    SendReminderEmails("", tempEmails.ToArray());
                                }
                                isCreatingOrUpdatingSession = false;
                            },
                            true);
                    }
                    else
                    {
                        Debug.LogError("[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete] tempOrgMeetingData is null");
                        // Without org meeting data no emails are sent, but the in-progress flag is
                        // still cleared.
                        isCreatingOrUpdatingSession = false;
                    }
                }
                else
                {
                    // An empty session list counts as a failure. It shows an error notice,
                    // disables the create button and marks the failure so going back passes it to
                    // the create page.
                    Debug.LogError("[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete] createdSessionDatas.sessions might be null or length <= 0");
                    string tempErr = LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Create_Failed");
                    EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Error, tempErr));
                    vfbInviteParticipantView.EnableCreateSessionBtn(false);
                    isCreateOrUpdateSessionFailed = true;
                    isCreatingOrUpdatingSession = false;
                }
            }
            else
            {
                Debug.LogError("[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete] createdSessionDatas is null");
                isCreatingOrUpdatingSession = false;
            }
            Debug.Log("[VfbInviteParticipantPanelController][AddOrUpdateDynamicSessionRequestComplete][Leave]");
        }

        /// <summary>
        /// Called when add schedule api failed
        /// </summary>
        /// <param name="inErr">The error string.</param>
        private void OnAddDynamicSessionRequestFailed(string inErr)
        {
            // Used as the failure handler for both add and update requests. It disables the create
            // button and clears the in-progress flag.
            Debug.LogError("[VfbInviteParticipantPanelController][OnAddDynamicSessionRequestFailed] inErr : " + inErr);
            string tempErr = LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Create_Failed");
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Error, tempErr));
            vfbInviteParticipantView.EnableCreateSessionBtn(false);
            isCreateOrUpdateSessionFailed = true;
            isCreatingOrUpdatingSession = false;
        }

        /// <summary>
        /// Register the valid guest when create session successful.
        /// </summary>
        /// <param name="inIsCreateSession">Whether is creating session.</param>
        private void RegisterValidUsers(bool inIsCreateSession)
        {
            Debug.Log("[VfbInviteParticipantPanelController][RegisterValidUsers] Register users.");
            // Registers the accounts against the first returned session. Without a session id,
            // nothing is sent.
            RegisterUserValidationToDynamicSessionInputModel tempData = new RegisterUserValidationToDynamicSessionInputModel();
            if (createdSessionDatas.sessions != null && createdSessionDatas.sessions.Length > 0)
            {
                tempData.sessionId = createdSessionDatas.sessions[0].id;
                List<string> tempList = new List<string>();
                if (selectedOrgMemberItemDictionary != null)
                {
                    // Sends every selected key, including self and email-keyed guests, in the
                    // dictionary's enumeration order.
                    tempList.AddRange(selectedOrgMemberItemDictionary.Keys.ToList());
                }
                tempData.accountIds = tempList.ToArray();
                tempData.creatorName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                // The reminder lead time comes from the stored session data, not from the server's
                // response.
                tempData.remindBeforeStart = createSessionData.remindBeforeStart;
                tempData.isRegWhenCreateSession = inIsCreateSession;
                Debug.Log("[VfbInviteParticipantPanelController][RegisterValidUsers] reminderTime : "  + tempData.remindBeforeStart);
                VrMeetingWebServiceHelperForVfbDynamicSession tempHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
                tempHelper.RegisterUserValidationOfDynamicSessionRequest(tempData,
                    RegisterUserValidationOfDynamicSessionRequestComplete,
                    RegisterUserValidationOfDynamicSessionRequestFailed);
            }
            else
            {
                Debug.LogError("[VfbInviteParticipantPanelController][RegisterValidUsers] Failed to create session. No session data in response.");
            }
        }
        
        /// <summary>
        /// Un-register guests. This is called when editing the invited guests.
        /// </summary>
        /// <param name="inCb">The callback that triggered after UnRegister complete/failed/no need to unreg.</param>
        private void UnRegisterValidUsers(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[VfbInviteParticipantPanelController][UnRegisterValidUsers]");
            // Skipped in create mode or when no accounts were removed. The callback still runs, so
            // registration goes ahead.
            if (editingSessionId < 0 || unSelectedAccountIds.Count == 0)
            {
                if (inCb != null)
                {
                    inCb();
                }
                Debug.Log("[VfbInviteParticipantPanelController][UnRegisterValidUsers] Not editing or no user need to be un-reg");
                return;
            }

            var tempUnRegInfo = new UnRegisterUserValidationToDynamicSessionInputModel();
            // Sends the removed ids for the session being edited, with needInformCs set to true.
            tempUnRegInfo.accountIds = unSelectedAccountIds.ToArray();
            tempUnRegInfo.sessionId = editingSessionId;
            tempUnRegInfo.needInformCs = true;
            var tempHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            tempHelper.UnRegisterUserValidationOfDynamicSessionRequest(tempUnRegInfo,
                (inStr) =>
                {
                    Debug.Log($"[VfbInviteParticipantPanelController][UnRegisterValidUsers] UnRegisterUserValidationOfDynamicSessionRequest complete, inStr : {inStr}");
                    if (inCb != null)
                    {
                        // The same callback runs on success and on failure, so a failed unregister
                        // does not stop registration.
                        inCb();
                    }
                },
                (inErr) =>
                {
                    Debug.LogError($"[VfbInviteParticipantPanelController][UnRegisterValidUsers] UnRegisterUserValidationOfDynamicSessionRequest failed, inErr : {inErr}");
                    if (inCb != null)
                    {
                        inCb();
                    }
                });
        }

        /// <summary>
        /// Called when register guests complete.
        /// </summary>
        /// <param name="inStr">The output of the api request.</param>
        private void RegisterUserValidationOfDynamicSessionRequestComplete(string inStr)
        {
            Debug.Log("[VfbInviteParticipantPanelController][RegisterUserValidationOfDynamicSessionRequestComplete][Enter]");
            // Opens the session info page with the created data, room id, space name and custom
            // scene, then asks the agenda to refresh.
            if (createdSessionDatas != null)
            {
                EventBus.TriggerEvent(new VfbShowDynamicSessionInfoUiEvent(this.transform.position, this.transform.rotation.eulerAngles, createdSessionDatas, createSessionData.roomId, spaceName, createSessionData.customScene));
            
                // 重整agenda
                EventBus.TriggerEvent(new VRMeeting.AltatroHomeUI.Events.AltatroRefershAgendaEvent());
            }
            // 關掉inviteUI
            EventBus.TriggerEvent(new VfbHideInviteParticipantUiEvent());

            if (createdSessionDatas != null && createdSessionDatas.sessions != null && createdSessionDatas.sessions.Length > 0)
            {
                // Sends the completion notice with the first session's topic and whether it was an
                // edit, then broadcasts the created sessions.
                EventBus.TriggerEvent(new VfbCreateSessionCompleteNotificationEvent(createdSessionDatas.sessions[0].topic, editingSessionId >= 0));
                EventBus.TriggerEvent(new CreatedVFBDynamicSessionEvent(createdSessionDatas));
            }
            Debug.Log("[VfbInviteParticipantPanelController][RegisterUserValidationOfDynamicSessionRequestComplete][Leave]");
        }
        
        /// <summary>
        /// Called when register guests failed.
        /// </summary>
        /// <param name="inErr">The error output of the api request.</param>
        private void RegisterUserValidationOfDynamicSessionRequestFailed(string inErr)
        {
            // Only logs the error. No page change or notice follows.
            Debug.LogError("[VfbInviteParticipantPanelController][RegisterUserValidationOfDynamicSessionRequestFailed] inErr : " + inErr);
        }
        #endregion
        
        /// <summary>
        /// Is user searching by email valid.
        /// </summary>
        /// <returns>Whether is valid or not.</returns>
        bool IsValidEmail(string email)
        {
            bool tempIsValid = true;
            try
            {
                // The parsed address is only created to check the format and is not used
                // afterwards.
                var tempEmailAddr = new MailAddress(email);
            }
            catch
            {
                tempIsValid = false;
            }
            return tempIsValid;
        }

        /// <summary>
        /// Reset the mask of list view.
        /// </summary>
        IEnumerator ResetMaskStatus()
        {
            // Waiting for the end of the frame lets the tag list finish its layout before the
            // overflow is measured.
            yield return new WaitForEndOfFrame();
            // 1f is the top position, so the top mask is hidden and the bottom mask is shown if
            // the list overflows.
            HandleSelectedMemberListviewMask(1f);
        }

        /// <summary>
        /// Handle the mask of the list view.
        /// </summary>
        /// <param name="scrollValue">The scroll value.</param>
        private void HandleMemberListviewMask(float scrollValue)
        {
            // When the list fits in its viewport, both masks are hidden whatever the scroll value.
            if (!vfbInviteParticipantView.IsMemberListOverViewport())
            {
                vfbInviteParticipantView.EnableMemberListTopMask(false);
                vfbInviteParticipantView.EnableMemberListBottomMask(false);
                return;
            }
            
            // At the top (value above 0.99) the top mask is hidden, and at the bottom (below 0.01)
            // the bottom mask is hidden. For example, 0.5 shows both masks and 0.995 shows only
            // the bottom one.
            vfbInviteParticipantView.EnableMemberListTopMask(scrollValue > 0.99f ? false : true);
            vfbInviteParticipantView.EnableMemberListBottomMask(scrollValue < 0.01f ? false : true);
        }
        
        /// <summary>
        /// Called when the value in the list vertical scroll bar is changed by slider.
        /// </summary>
        /// <param name="value">The value.</param>
        public void OnOrgMemberListScrollValueChanged(float value)
        {
            // Passes the scroll position straight to the mask logic for the member list.
            HandleMemberListviewMask(value);
        }
        
        /// <summary>
        /// Determine whether item in the list should display head icon.
        /// </summary>
        private void DetermineItemsShouldShowIcon(bool immediately = false)
        {
            Debug.Log("[VfbInviteParticipantPanelController][DetermineItemsShouldShowIcon] Immediately: " + immediately);
            // Stops any check that is still running, so only the newest one updates icons and
            // colliders.
            StopDetermineRowsShouldShowIconCoroutine();
            determineVisibleItemCoroutine = DetermineRowsShouldShowIconCoroutine(immediately);
            StartCoroutine(determineVisibleItemCoroutine);
        }
        private IEnumerator DetermineRowsShouldShowIconCoroutine(bool immediately = false)
        {
            // An immediate check waits one frame, and a normal check waits 0.4 seconds, so a burst
            // of calls ends in one update.
            if (immediately)
                yield return null;
            else
                yield return new WaitForSeconds(0.4f);
            // If the panel was hidden during the wait, the coroutine stops without changing
            // anything.
            if (!gameObject.activeSelf)
                yield break;

            // With one item per row, row numbers map straight to item indices in
            // orgMemberAccountList.
            int tempItemsInRow = 1;
            
            if (pDSUGUIViewportHelper != null)
            {
                bool tempOutIsAllVisible = false;
                int tempoutVisibleRowStart = 0;
                int tempOutVisibleRowEnd = 0;
                // If the helper can't report the visible rows, nothing is changed.
                if (pDSUGUIViewportHelper.GetVisibleItemRow(out tempOutIsAllVisible, out tempoutVisibleRowStart, out tempOutVisibleRowEnd))
                {
                    Debug.Log($"[VfbInviteParticipantPanelController][DetermineRowsShouldShowIconCoroutine] All visible {tempOutIsAllVisible}, visible row start {tempoutVisibleRowStart}, visible row end {tempOutVisibleRowEnd}.");

                    // When every row is visible, both masks are hidden and all items show their
                    // head icons. Colliders are turned on for everyone except self, whose collider
                    // is left as it is.
                    if (tempOutIsAllVisible)
                    {
                        vfbInviteParticipantView.EnableMemberListTopMask(false);
                        vfbInviteParticipantView.EnableMemberListBottomMask(false);
                        foreach (var item in orgMemberItemDictionary)
                        {
                            if (item.Value != null)
                            {
                                item.Value.DisplayHeadIcon(true);
                                if (item.Key != SocialManager.instance.GetLoggedAccountId())
                                {
                                    item.Value.EnableCollider(true);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < orgMemberAccountList.Count; i++)
                        {
                            // Items from the start row to the end row, both included, are shown.
                            // For example, start 3 and end 7 with one item per row shows indices 3
                            // to 7, because the test is i < 8.
                            if (i >= tempItemsInRow * tempoutVisibleRowStart && i < tempItemsInRow * tempOutVisibleRowEnd + tempItemsInRow)
                            {
                                // The dictionary indexer throws if an id in orgMemberAccountList
                                // has no entry, so the two collections must always be filled and
                                // cleared together.
                                if (orgMemberItemDictionary[orgMemberAccountList[i]] != null)
                                {
                                    orgMemberItemDictionary[orgMemberAccountList[i]].DisplayHeadIcon(true);
                                    if (orgMemberAccountList[i] != SocialManager.instance.GetLoggedAccountId())
                                    {
                                        orgMemberItemDictionary[orgMemberAccountList[i]].EnableCollider(true);
                                    }
                                }
                            }
                            else 
                            {
                                // Items outside the visible range hide their icons and turn off
                                // their colliders, except self's collider, which is left as it is.
                                if (orgMemberItemDictionary[orgMemberAccountList[i]] != null)
                                {
                                    orgMemberItemDictionary[orgMemberAccountList[i]].DisplayHeadIcon(false);
                                    if (orgMemberAccountList[i] != SocialManager.instance.GetLoggedAccountId())
                                    {
                                        orgMemberItemDictionary[orgMemberAccountList[i]].EnableCollider(false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Stop the routine StopDetermineRowsShouldShowIconCoroutine
        /// </summary>
        private void StopDetermineRowsShouldShowIconCoroutine()
        {
            // Setting the field back to null tells DetermineItemsShouldShowIcon that no check is
            // running.
            if (determineVisibleItemCoroutine != null)
            {
                StopCoroutine(determineVisibleItemCoroutine);
                determineVisibleItemCoroutine = null;
            }
        }

        /// <summary>
        /// Handle the mask of the selected list view.
        /// </summary>
        /// <param name="scrollValue">The scroll value.</param>
        private void HandleSelectedMemberListviewMask(float scrollValue)
        {
            // When the tags fit in their viewport, both tag-list masks are hidden.
            if (!vfbInviteParticipantView.IsMemberTagListOverViewport())
            {
                vfbInviteParticipantView.EnableMemberTagListTopMask(false);
                vfbInviteParticipantView.EnableMemberTagListBottomMask(false);
                return;
            }
            
            // Uses the same 0.99 and 0.01 thresholds as the member list. For example, a value of 0
            // shows the top mask and hides the bottom one.
            vfbInviteParticipantView.EnableMemberTagListTopMask(scrollValue > 0.99f ? false : true);
            vfbInviteParticipantView.EnableMemberTagListBottomMask(scrollValue < 0.01f ? false : true);
        }
        
        /// <summary>
        /// Called when the value in the selected list vertical scroll bar is changed by slider.
        /// </summary>
        /// <param name="value">The value.</param>
        public void OnSelectedOrgMemberListScrollValueChanged(float value)
        {
            // Passes the scroll position to the tag-list mask logic.
            HandleSelectedMemberListviewMask(value);
        }
        
        /// <summary>
        /// Call API to send reminder mail
        /// </summary>
        private void SendReminderEmails(string inContainerName, string[] inEmails)
        {
            Debug.Log("[VfbInviteParticipantPanelController][SendReminderEmails][Enter]");

            // Reminders are only sent for the first returned session. Without one, the method just
            // logs.
            DynamicSessionData tempFirstSession = null;
            if (createdSessionDatas != null &&
                createdSessionDatas.sessions != null &&
                createdSessionDatas.sessions.Length > 0)
            {
                tempFirstSession = createdSessionDatas.sessions[0];
            }
            
            if (tempFirstSession != null)
            {
                // The action is "update" in edit mode and "add" otherwise, matching the request
                // that was sent.
                string tempAction = "add";
                if (editingSessionId >= 0)
                {
                    tempAction = "update";
                }

                // Uses the system's default zone from the tz database. Its string form, the zone
                // id, is sent with the current language code so the email can be localized.
                DateTimeZone tempTimeZone = DateTimeZoneProviders.Tzdb.GetSystemDefault();
                Debug.Log("[VfbInviteParticipantPanelController][SendReminderEmails] Try to send emails, action : " + tempAction);
                // Sends the session id as a string, the email list, the action and my profile id.
                // Success and failure are only logged.
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.SendEmailTemplate(
                    tempFirstSession.id.ToString(),
                    inEmails,
                    tempAction,
                    VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                    (inStr) =>
                    {
                        Debug.Log("[VfbInviteParticipantPanelController][SendReminderEmails] Send mail complete");
                    },
                    (inErr) =>
                    {
                        Debug.LogError("[VfbInviteParticipantPanelController][SendReminderEmails] Send mail failed : " + inErr.Msg);
                    },
                    tempTimeZone.ToString(), LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            }
            else
            {
                Debug.LogError("[VfbInviteParticipantPanelController][SendReminderEmails] tempFirstSession is null");
            }
            Debug.Log("[VfbInviteParticipantPanelController][SendReminderEmails][Leave]");
        }

        /// <summary>
        /// Must return the data by index.
        /// </summary>
        /// <param name="itemIndex">The index of the data.</param>
        /// <returns>The data.</returns>
        public override IUGUIPoolScrollItemData GetItemData(int itemIndex)
        {
            // Returns null for an empty list, an index past the end, a null entry or an entry with
            // an empty account id.
            if (currentDisplayQrgMembers == null || currentDisplayQrgMembers.Count == 0)
            {
                Debug.LogError("[VfbInviteParticipantPanelController][GetItemData] No org members.");
                return null;
            }

            if (itemIndex >= currentDisplayQrgMembers.Count)
            {
                Debug.LogError($"[VfbInviteParticipantPanelController][GetItemData] List count is {currentDisplayQrgMembers.Count} but try to access {itemIndex}.");
                return null;
            }

            if (currentDisplayQrgMembers[itemIndex] == null)
            {
                Debug.LogError($"[VfbInviteParticipantPanelController][GetItemData] No current display org member data of index: {itemIndex}.");
                return null;
            }

            if (string.IsNullOrEmpty(currentDisplayQrgMembers[itemIndex].acc_id))
            {
                Debug.LogError($"[VfbInviteParticipantPanelController][GetItemData] Account of current display org member data of index: {itemIndex} is empty.");
                return null;
            }
            
            // The row's index is stored on the data so OnItemChecked can uncheck it by position
            // when the limit is reached.
            currentDisplayQrgMembers[itemIndex].ItemIndex = itemIndex;

            // The checked state is recomputed from the selection dictionary on each call, so
            // recycled pooled rows show the current selection.
            if ((selectedOrgMemberItemDictionary != null) && 
                selectedOrgMemberItemDictionary.ContainsKey(currentDisplayQrgMembers[itemIndex].acc_id))
            {
                currentDisplayQrgMembers[itemIndex].IsChecked = true;
            }
            else
            {
                currentDisplayQrgMembers[itemIndex].IsChecked = false;
            }
            
            //Set always checked if member is self.
            if (currentDisplayQrgMembers[itemIndex].acc_id == SocialManager.instance.GetLoggedAccountId()) 
            {
                currentDisplayQrgMembers[itemIndex].IsChecked = true;
                currentDisplayQrgMembers[itemIndex].IsAlwaysChecked = true;
            }

            // RawData points back to the member itself, and the returned object is the shared
            // member instance.
            currentDisplayQrgMembers[itemIndex].RawData = currentDisplayQrgMembers[itemIndex];
            return currentDisplayQrgMembers[itemIndex];
        }

        /// <summary>
        /// Called when a org member is selected by the check box of an item in the list.
        /// </summary>
        /// <param name="item">The data of the VfbOrgMemberListItemController.</param>
        public override void OnItemChecked(IUGUIPoolScrollItemData item)
        {
            // A member that is already selected is only logged. The edit-mode step below still
            // runs.
            if (selectedOrgMemberItemDictionary.ContainsKey(((VfbOrgMember)item).acc_id))
            {
                Debug.LogError("[VfbInviteParticipantPanelController][OnItemChecked] The member is already selected: " + SyncStringUtils.GetHideString(((VfbOrgMember)item).acc_id));
            }
            else
            {
                //Check whether to exceed the max
                if (maxParticipantNumber != -1 && selectedOrgMemberItemDictionary.Count >= maxParticipantNumber)
                {
                    Debug.LogError($"[VfbInviteParticipantPanelController][OnItemChecked] The selected user number reaches max {maxParticipantNumber}.");
                    uGUIVerticalPoolScrollHelper.SetItemUnchecked(item.ItemIndex);
                    return;
                }

                // The row's own member object becomes the tag's data. Cancelling the tag later
                // calls OnSelectedOrgMemberCancelled.
                GameObject tempGameObject = vfbInviteParticipantView.AddSelectedOrgMemberToTagList();
                if (tempGameObject != null)
                {
                    VfbOrgMemberTagController tempVfbOrgMemberTagController = tempGameObject.GetComponent<VfbOrgMemberTagController>();
                    if (tempVfbOrgMemberTagController != null)
                    {
                        tempVfbOrgMemberTagController.SetOrgMemberData((VfbOrgMember)item, OnSelectedOrgMemberCancelled);
                        selectedOrgMemberItemDictionary.Add(((VfbOrgMember)item).acc_id, tempVfbOrgMemberTagController);
                        vfbInviteParticipantView.SetSelectedOrgMembersCount(selectedOrgMemberItemDictionary.Count, maxParticipantNumber);
                    }
                }
            }

            // In edit mode, checking an account again removes it from the pending-unregister list.
            // For example, removing a1 and then checking it again keeps a1 in the session.
            if (editingSessionId >= 0)
            {
                Debug.Log("[VfbInviteParticipantPanelController][OnItemChecked] user selected : " + ((VfbOrgMember)item).acc_id);
                if (unSelectedAccountIds.Contains(((VfbOrgMember)item).acc_id))
                {
                    unSelectedAccountIds.Remove(((VfbOrgMember)item).acc_id);
                }
            }
        }

        /// <summary>
        /// Called when a org member is unselected by the check box of an item in the list.
        /// </summary>
        /// <param name="item">The data of the VfbOrgMemberListItemController.</param>
        public override void OnItemUnchecked(IUGUIPoolScrollItemData item)
        {
            // Only accounts that have a tag are handled. Unchecking an unselected row changes
            // nothing.
            if (selectedOrgMemberItemDictionary.ContainsKey(((VfbOrgMember)item).acc_id))
            {
                // Remove from list.
                if (selectedOrgMemberItemDictionary[((VfbOrgMember)item).acc_id] != null)
                {
                    // The tag object is destroyed, the key removed and the count refreshed, in the
                    // same order as OnSelectedOrgMemberCancelled.
                    Destroy(selectedOrgMemberItemDictionary[((VfbOrgMember)item).acc_id].gameObject);
                }
                selectedOrgMemberItemDictionary.Remove(((VfbOrgMember)item).acc_id);
                vfbInviteParticipantView.SetSelectedOrgMembersCount(selectedOrgMemberItemDictionary.Count, maxParticipantNumber);
                // Any uncheck clears the select-all state and resets its label.
                if (isSelectAll)
                {
                    isSelectAll = false;
                    vfbInviteParticipantView.SetSelectAllText();
                }
                
                // In edit mode the removed account is recorded once for unregistering after the
                // save.
                if (editingSessionId >= 0)
                {
                    Debug.Log("[VfbInviteParticipantPanelController][OnOrgMemberDeselected] user un-selected : " + ((VfbOrgMember)item).acc_id);
                    if (!unSelectedAccountIds.Contains(((VfbOrgMember)item).acc_id))
                    {
                        unSelectedAccountIds.Add(((VfbOrgMember)item).acc_id);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when rows shift, because GetItemData recomputes each row's state whenever
        /// it is asked for.
        /// </summary>
        public override void OnItemShift(int slotIndex, int itemIndex)
        {
        }
    }
}
