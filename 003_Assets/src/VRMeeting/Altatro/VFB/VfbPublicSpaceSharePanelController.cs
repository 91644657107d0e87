/*
 * Lets the user pick people and email them an invitation to the public meeting room passed to
 * SetData. SetOrg starts a fetch of org members, which is cached sorted by name. A search filters
 * that cache by name or email substring. When nothing matches and the keyword parses as an email
 * address, it falls back to a remote lookup by email and then a registration check. Matching rows
 * feed a pooled vertical scroll list through the data-provider overrides at the end, while checked
 * rows become tag objects in selectedOrgMemberItemDictionary, keyed by account id; that dictionary
 * decides row check marks, the share button and the final recipient list. Keyboard input goes
 * through the in-room keyboard in VR, and in non-VR mode through a viewer-canvas keyboard whose
 * typed text is buffered in viewerKeyboardCache.
 */
using UnityEngine;
using UnityEngine.UIElements;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using CommonComponent;
using SmartLocalization;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Notification;
using VRMeeting.Data;
using VRMeeting.SyncUiObj;
using UnityEngine.SceneManagement;
using VRMeeting.Events.PDS;
using NodaTime;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting;
using VRMeeting.Users;

namespace VRMeeting.Altatro.VFB
{
    /// <summary>
    /// Controller of vfb share public space ui view.
    /// </summary>
    public class VfbPublicSpaceSharePanelController : IUGUIPoolScrollHelperDataProvider
    {
        #region Private serialized member variable.
        /// <summary>
        /// The view whose buttons, search text, scroll masks and selected-tag list this controller
        /// switches; OnEnable logs an error and skips all of its setup when this is unassigned.
        /// </summary>
        [SerializeField]
        VfbPublicSpaceSharePanelView vfbPublicSpaceSharePanelView = default;

        /// <summary>
        /// Opens and closes the keyboard used for typing search text; OnSearchButtonPress refuses
        /// to search at all while this is null, and the other keyboard paths skip it.
        /// </summary>
        [SerializeField]
        BaseKeyBoardSpawner keyboardSpawner = default;

        // This a helper to set keyboard transition.
        [SerializeField]
        MultiKeyboardTransHandler multiKeyboardTransHelper = default;

        /// <summary>
        /// Pooled scroll list of result rows; it is sized by a row count and asks GetItemData for
        /// each row's data, so its item indices match indices into currentDisplayQrgMembers.
        /// </summary>
        [SerializeField]
        UGUIVerticalPoolScrollHelper uGUIVerticalPoolScrollHelper = default;

        /// <summary>
        /// Only its gameObject is used, as the row template handed to GenerateList.
        /// </summary>
        [SerializeField]
        IUGUIPoolScrollItemController vfbOrgMemberItemController = default;
        #endregion

        #region Private member variable.
        /// <summary>
        /// Checked before stopping: when non-null, GenerateOrgMemberList stops it and clears the
        /// list before rebuilding, and OnDisable and the no-result path stop it too.
        /// </summary>
        IEnumerator generateOrgMemberListCoroutine = null;
        /// <summary>
        /// Selected members keyed by acc_id, each mapped to the tag object shown in the selected
        /// list. Dictionary.Add throws on a duplicate key, so every caller that adds checks
        /// ContainsKey first.
        /// </summary>
        Dictionary<string, VfbOrgMemberTagController> selectedOrgMemberItemDictionary = new Dictionary<string, VfbOrgMemberTagController>();
        List<string> orgMemberAccountList = new List<string>();
        /// <summary>
        /// Org members from the last successful fetch, with empty acc_id entries removed and sorted
        /// by name; DoSearch filters this list, and OnDisable empties it.
        /// </summary>
        List<VfbOrgMember> cachedQrgMembers = new List<VfbOrgMember>();
        /// <summary>
        /// Rows currently shown in the scroll list. Position i here is scroll item i, which is why
        /// SetItemChecked and SetItemUnchecked are called with the index found by scanning this
        /// list.
        /// </summary>
        List<VfbOrgMember> currentDisplayQrgMembers = new List<VfbOrgMember>();
        List<string> unSelectedAccountIds = new List<string>(); 
        /// <summary>
        /// The keyword of the last search that ran. It rejects a repeat of the same search, and the
        /// email-registration fallback reads it; an empty string means no search is active.
        /// </summary>
        string searchKeyword;
        /// <summary>
        /// Text typed on the non-VR viewer-canvas keyboard, built one key at a time in
        /// OnViewerCanvasEnterKeyPressed and restored into the keyboard when it reopens.
        /// </summary>
        string viewerKeyboardCache = "";
        DynamicSessionDataWithMultiDay createSessionData;
        string orgId;
        string spaceName;
        /// <summary>
        /// True while an email lookup started by DoSearch is pending. The response handlers drop
        /// any reply that arrives after this was reset by OnDisable or by an earlier handler.
        /// </summary>
        bool isSearchingByEmailPhone = false;

        IEnumerator determineVisibleItemCoroutine = null;

        bool isCreateOrUpdateSessionFailed = false;
        
        /// <summary>
        /// The room being shared. The share button reads its roomToken and topic, and the back and
        /// share buttons pass it to the detail view event, so SetData must run before either is
        /// pressed.
        /// </summary>
        PublicMeetingRoomData publicMeetingRoomData;
        /// <summary>
        /// Where the public space list was opened from; it is passed unchanged into the detail view
        /// event when this panel closes.
        /// </summary>
        PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI fromUi;
        #endregion

        #region Unity event functions
        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        void Awake()
        {
            // The keyboard transition helper is turned off in non-VR mode; the null checks keep a
            // missing helper or VRSystem from throwing here.
            if (multiKeyboardTransHelper != null && VRSystem.instance != null && VRSystem.instance.IsNonVRMode)
            {
                multiKeyboardTransHelper.enabled = false;
            }


            unSelectedAccountIds.Clear();
        }

        /// <summary>
        /// This function is called when the object becomes enabled and active.
        /// </summary>
        void OnEnable()
        {
            if (vfbPublicSpaceSharePanelView == null)
            {
                Debug.LogError(string.Format("[{0}][{1}] View is null.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            // Relabels the view on every enable, because language changes made while the panel was
            // disabled were not received.
            vfbPublicSpaceSharePanelView.ChangeLanguage();

            // Only the dictionary is cleared here; the tag objects were already destroyed by
            // ClearSelectedOrgMemberList in OnDisable.
            selectedOrgMemberItemDictionary.Clear();
            vfbPublicSpaceSharePanelView.SetDefaultSearchText();
            vfbPublicSpaceSharePanelView.EnableSearchButton(true);
            vfbPublicSpaceSharePanelView.EnableStopSearchButton(false);
            vfbPublicSpaceSharePanelView.EnableNoResult(false);
            // The keyboard button is shown only in VR mode; non-VR mode types through the view's
            // own search field.
            vfbPublicSpaceSharePanelView.EnableKeyboardBtn(!VRSystem.instance.IsNonVRMode);

            // The share button stays hidden until OnItemChecked adds the first selected member.
            vfbPublicSpaceSharePanelView.EnableShareBtn(false);

            // In the user's own personal office the settings button is shown and the close button
            // hidden; anywhere else it is the reverse. The mobile variants of both are hidden in
            // either case.
            if (IsInSelfPersonalOffice())
            {
                vfbPublicSpaceSharePanelView.EnableMobileSettingsButton(false);
                vfbPublicSpaceSharePanelView.EnableSettingsButton(true);
                vfbPublicSpaceSharePanelView.EnableMobileCloseButton(false);
                vfbPublicSpaceSharePanelView.EnableCloseButton(false);
            }
            else
            {
                vfbPublicSpaceSharePanelView.EnableMobileCloseButton(false);
                vfbPublicSpaceSharePanelView.EnableCloseButton(true);
                vfbPublicSpaceSharePanelView.EnableMobileSettingsButton(false);
                vfbPublicSpaceSharePanelView.EnableSettingsButton(false);
            }

            // Resetting the keyword means the first search after enabling passes the same-keyword
            // check in OnSearchButtonPress even if the word matches the last session's search.
            searchKeyword = "";
            viewerKeyboardCache = "";

            // The tag-list mask check waits until the end of the frame so that
            // IsMemberTagListOverViewport measures the settled layout. A scroll value of 1 counts
            // as the top, so the top mask is hidden and the bottom mask shows only if the list
            // overflows.
            StartCoroutine(ResetMaskStatus());

            // Language setting changes relabel the view while it is enabled; the matching
            // StopListeningEvent is in OnDisable.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
        }

        /// <summary>
        /// This function is called when the behaviour becomes disabled or inactive.
        /// </summary>
        void OnDisable()
        {
            // Clearing the flag makes any email lookup response that is still in flight get
            // ignored after the panel closes.
            isSearchingByEmailPhone = false;

            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);

            if (generateOrgMemberListCoroutine != null)
            {
                StopCoroutine(generateOrgMemberListCoroutine);
            }

            // Result rows, selected tags and the member cache are all discarded. After
            // re-enabling, search has no org members until a new SetOrg fetch completes.
            ClearOrgMemberList();
            ClearSelectedOrgMemberList();
            cachedQrgMembers.Clear();

            // Closes the in-room keyboard so it does not stay open after the panel is hidden.
            if (keyboardSpawner != null)
            {
                keyboardSpawner.CloseInRoomKeyboard();
            }
        }
        #endregion


        #region Private functions.
        /// <summary>
        /// Reacts only to the language setting; other settings events are ignored.
        /// </summary>
        void OnLanguageChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                vfbPublicSpaceSharePanelView.ChangeLanguage();
            }
        }

        /// <summary>
        /// Stores the room and its origin UI; the back and share handlers read both.
        /// </summary>
        public void SetData(PublicMeetingRoomData data, PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inFromUi)
        {
            publicMeetingRoomData = data;
            fromUi = inFromUi;
        }


        /// <summary>
        /// Set my organization.
        /// </summary>
        /// <param name="inOrgId">Org id.</param>
        public void SetOrg(string inOrgId)
        {
            Debug.Log(string.Format("[{0}][{1}] Org id: {2}",
               this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, SyncStringUtils.GetHideString(inOrgId, 3)));

            // The member fetch is asynchronous. OnGetOrgMemberComplete discards the result when
            // this object is inactive, so this must be called while the panel is active or the
            // cache stays empty.
            VRMeetingVFBOMCManager.Instance.GetOrgMembers(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId, OnGetOrgMemberComplete, OnGetOrgMemberFailed, true);
            orgId = inOrgId;
        }

        public void SetSpaceName(string inSpaceName)
        {
            spaceName = inSpaceName;
        }

        /// <summary>
        /// Set create session data.
        /// </summary>
        /// <param name="inData">Create session data.</param>
        public void SetCreateSessionData(DynamicSessionDataWithMultiDay inData)
        {
            // The value is stored even when null; the null case is only logged.
            createSessionData = inData;

            if (createSessionData == null)
            {
                Debug.LogError(string.Format("[{0}][{1}] createSessionData is null.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
            }
        }

        /// <summary>
        /// Clear organization member list.
        /// </summary>
        void ClearOrgMemberList()
        {
            Debug.Log(string.Format("[{0}][{1}]", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
            orgMemberAccountList.Clear();
            currentDisplayQrgMembers.Clear();

            // The display list is emptied before InitPool resets the pool, so any row the pool
            // asks for afterwards gets null from GetItemData rather than stale data.
            uGUIVerticalPoolScrollHelper.InitPool();
        }

        /// <summary>
        /// Clear selected part.
        /// </summary>
        void ClearSelectedOrgMemberList()
        {
            // Destroys each selected tag's object. Entries whose tag is already destroyed compare
            // equal to null under Unity's object equality and are skipped.
            foreach (var item in selectedOrgMemberItemDictionary)
            {
                if (item.Value != null)
                {
                    UnityEngine.Object.Destroy(item.Value.gameObject);
                }
            }
            selectedOrgMemberItemDictionary.Clear();
        }

        /// <summary>
        /// Generate organization member list.
        /// </summary>
        /// <param name="orgMembers">Organization member data.</param>
        /// <param name="completedCallback">Complete callback.</param>
        void GenerateOrgMemberList(List<VfbOrgMember> orgMembers, Action completedCallback)
        {
            Debug.Log(string.Format("[{0}][{1}]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));


            // A pending list build is stopped and the displayed rows cleared before the new list
            // is generated.
            if (generateOrgMemberListCoroutine != null)
            {
                StopCoroutine(generateOrgMemberListCoroutine);
                ClearOrgMemberList();
            }

            // With null input the callback still runs, but the display list and scroll rows are
            // left as they were.
            if (orgMembers == null)
            {
                if (completedCallback != null)
                {
                    completedCallback();
                }

                Debug.Log(string.Format("[{0}][{1}] orgMembers is null.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            // The display list is a copy, so later changes to the caller's list do not shift the
            // row indices used by GetItemData and the check and uncheck calls.
            currentDisplayQrgMembers = new List<VfbOrgMember>(orgMembers);

            // InitPool resets the rows, then GenerateList creates orgMembers.Count rows from the
            // template, each filled through GetItemData.
            if (uGUIVerticalPoolScrollHelper != null)
            {
                uGUIVerticalPoolScrollHelper.InitPool();
                uGUIVerticalPoolScrollHelper.GenerateList(vfbOrgMemberItemController.gameObject, orgMembers.Count);
            }

            // The callback runs right after the rows are requested, not after they are drawn.
            if (completedCallback != null)
            {
                completedCallback();
            }
        }

        void OnGenerateOrgMemberListCompleted()
        {
            Debug.Log(string.Format("[{0}][{1}][Enter]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));


            Debug.Log(string.Format("[{0}][{1}][Leave]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Handles a JSON list of valid account ids and selects each one not already selected. A
        /// displayed row has its check mark set and a tag added. An undisplayed email-shaped id is
        /// tagged with the id as its name. Any other id is collected and resolved by one batch
        /// user-info request.
        /// </summary>
        void RetrieveValidateUserOfDynamicSessionRequestComplete(string inStr)
        {
            Debug.Log(string.Format("[{0}][{1}][Enter]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            RetrieveValidateUserOfDynamicSessionResponseModel tempValidAccountsData = null;
            try
            {
                // A parse exception is logged and returns with no selection changes.
                tempValidAccountsData = JsonUtility.FromJson<RetrieveValidateUserOfDynamicSessionResponseModel>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("[{0}][{1}] e : {2}",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message));
                return;
            }

            if (tempValidAccountsData != null)
            {
                List<string> notFoundAccountIds = new List<string>();
                for (int i = 0; i < tempValidAccountsData.validAccounts.Count; i++)
                {
                    Debug.Log(string.Format("[{0}][{1}] valid account : {2}",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, tempValidAccountsData.validAccounts[i].accountId));

                    // Ids that are already selected are skipped, which keeps
                    // AddUserToSelectedTagList from adding a duplicate dictionary key.
                    if (!selectedOrgMemberItemDictionary.ContainsKey(tempValidAccountsData.validAccounts[i].accountId))
                    {
                        bool isProcessed = false;

                        // Linear scan of the displayed rows; the index found is the scroll item
                        // index passed to SetItemChecked.
                        for (int index = 0; index < currentDisplayQrgMembers.Count; index++)
                        {
                            if (currentDisplayQrgMembers[index].acc_id == tempValidAccountsData.validAccounts[i].accountId)
                            {
                                uGUIVerticalPoolScrollHelper.SetItemChecked(index);
                                AddUserToSelectedTagList(currentDisplayQrgMembers[index].acc_id, currentDisplayQrgMembers[index].name);
                                isProcessed = true;
                                break;
                            }
                        }

                        if (!isProcessed)
                        {
                            // An id not shown in the list but parseable as an email address
                            // becomes a tag whose display name is the id itself.
                            if (IsValidEmail(tempValidAccountsData.validAccounts[i].accountId))
                            {
                                Debug.Log(string.Format("[{0}][{1}] Found guest who has no org.",
                                  this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                                AddUserToSelectedTagList(tempValidAccountsData.validAccounts[i].accountId, tempValidAccountsData.validAccounts[i].accountId);
                            }
                            else
                            {
                                Debug.Log(string.Format("[{0}][{1}] Found guest {2} from other org.",
                                  this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, SyncStringUtils.GetHideString(tempValidAccountsData.validAccounts[i].accountId, 3)));
                                // Ids from other orgs are gathered here so they can be resolved
                                // together in a single request below.
                                notFoundAccountIds.Add(tempValidAccountsData.validAccounts[i].accountId);      
                            }
                        }
                    }
                }

                // Get guest not from org.
                if (notFoundAccountIds.Count > 0)
                {
                    // The batch lookup is asynchronous. In its success callback every displayed
                    // row with a returned id is checked, and a tag is added only for a non-empty
                    // id that is still unselected, since the user may have selected it while the
                    // request was pending.
                    VRMeetingVFBOMCManager.Instance.GetUserInfoByAccountId(notFoundAccountIds.ToArray(), delegate (VfbUserInfos vfbUserInfos)
                    {
                        Debug.Log(string.Format("[{0}][{1}][GetUserInfoByAccountId] Success.",
                            this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

                        if (vfbUserInfos != null && vfbUserInfos.members != null)
                        {
                            foreach (VfbUserInfo memberInfo in vfbUserInfos.members)
                            {
                                Debug.Log(string.Format("[{0}][{1}][GetUserInfoByAccountId] Get info of {2}",
                                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, SyncStringUtils.GetHideString(memberInfo.acc_id, 3)));

                                // Find member from org member list
                                for (int index = 0; index < currentDisplayQrgMembers.Count; index++)
                                {
                                    // Unlike the first scan, this one does not stop at the first
                                    // match, so every displayed row carrying the returned acc_id
                                    // gets a check mark.
                                    if (currentDisplayQrgMembers[index].acc_id == memberInfo.acc_id)
                                    {
                                        uGUIVerticalPoolScrollHelper.SetItemChecked(index);
                                    }
                                }

                                if (!string.IsNullOrEmpty(memberInfo.acc_id)
                                    && !selectedOrgMemberItemDictionary.ContainsKey(memberInfo.acc_id))
                                {
                                    AddUserToSelectedTagList(memberInfo.acc_id, memberInfo.name);
                                }
                            }
                        }
                    }, delegate (ErrorResponse errorRes)
                    {
                        // On failure the error is only logged, and those accounts stay unselected.
                        Debug.LogError(string.Format("[{0}][{1}] GetUserInfoByAccountId error : {2}",
                            this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, errorRes));
                    }, false);
                }
            }
            else
            {
                Debug.LogError(string.Format("[{0}][{1}] tempValidAccountsData is null",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
            }
            Debug.Log(string.Format("[{0}][{1}][Leave]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }

        void RetrieveValidateUserOfDynamicSessionRequestFailed(string inErr)
        {
            Debug.LogError(string.Format("[{0}][{1}] inErr : {2}",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, inErr));
        }

        // The organization member name request callback.
        void OnGetOrgMemberComplete(VfbOrgMembers vfbOrgMembers)
        {
            Debug.Log(string.Format("[{0}][{1}]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            // Replies arriving while this object is inactive are dropped without updating the
            // cache.
            if (!this.gameObject.activeSelf)
            {
                Debug.LogError(string.Format("[{0}][{1}] Not in invite participant page.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            if (vfbOrgMembers == null || vfbOrgMembers.org_members == null)
            {
                Debug.LogError(string.Format("[{0}][{1}] Org members data is null",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            // Members without acc_id are removed, because acc_id keys the selection dictionary and
            // GetItemData rejects rows with an empty id.
            vfbOrgMembers.org_members.RemoveAll(x => string.IsNullOrEmpty(x.acc_id));

            // The cache is replaced with the members sorted by name using the default string
            // ordering; the previous cache is discarded.
            cachedQrgMembers = vfbOrgMembers.org_members.OrderBy(x => x.name).ToList();
        }

        void OnGetOrgMemberFailed(ErrorResponse errorRes)
        {
            Debug.LogError(string.Format("[{0}][{1}] {2}",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, errorRes.Msg));
        }

        public void OnSettingsMenuButtonPress()
        {
            if (VRSystem.instance.IsNonVRMode)
            {
                // In non-VR mode the settings menu is placed at the desktop canvas camera. If that
                // controller or camera is missing, no menu opens, but the close event below still
                // fires.
                OnlineRoomStateCanvasController desktopOnlineRoomStateCanvasController = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
                if (desktopOnlineRoomStateCanvasController != null && desktopOnlineRoomStateCanvasController.ViewCamera != null)
                {
                    Camera camera = desktopOnlineRoomStateCanvasController.ViewCamera;
                    PDSSettingsMenuHelper.OpenSettingsMenu(activePage: PDSSettingsMenuHelper.SettingsPage.PreviousOpened,
                        method: LaunchSettingsMenuMethod.Manually,
                        posType: PDSGlobalSettingsMenuController.SpawnPosType.FixedPos,
                        spawnTrans: camera.transform);
                }
            }
            else
            {
                // In VR the settings menu follows the user rather than a fixed position.
                PDSSettingsMenuHelper.OpenSettingsMenu(activePage: PDSSettingsMenuHelper.SettingsPage.PreviousOpened,
                    method: LaunchSettingsMenuMethod.Manually,
                    posType: PDSGlobalSettingsMenuController.SpawnPosType.FollowUser);
            }

            // Outside the user's own personal office this panel closes when settings opens. In the
            // office it stays, which matches OnEnable showing the settings button only there.
            if (!IsInSelfPersonalOffice())
            {
                EventBus.TriggerEvent<VfbCloseSharePublicSpaceUiEvent>(new VfbCloseSharePublicSpaceUiEvent());
            }

        }

        public void OnBackButtonPress()
        {
            // The detail view is shown first and this panel closed second; the share button uses
            // the same pair of events.
            EventBus.TriggerEvent<VfbShowSinglePublicSpaceDetailInifoUiEvent>(new VfbShowSinglePublicSpaceDetailInifoUiEvent(
                this.publicMeetingRoomData, fromUi, true));
            EventBus.TriggerEvent<VfbCloseSharePublicSpaceUiEvent>(new VfbCloseSharePublicSpaceUiEvent());
        }

        public void OnSearchTextFieldPress()
        {
            Debug.Log(string.Format("[{0}][{1}]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            if (keyboardSpawner != null)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                // Opens the keyboard or reopens the existing one; the mode-specific setup below
                // runs only when IsCurrentKeyboardUsed reports it as in use.
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);

                // In non-VR mode the viewer-canvas keyboard gets its language, a per-key callback,
                // a close callback and the text typed so far.
                if (VRSystem.instance.IsNonVRMode)
                {
                    if (keyboardSpawner.IsCurrentKeyboardUsed())
                    {
                        // set language
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);

                        // set callback
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnViewerCanvasEnterKeyPressed);
                        // The close callback is added on each press; OnViewerCanvasKeyboardClose
                        // removes it again when the close button fires.
                        keyboardSpawner.AddOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);

                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(viewerKeyboardCache);
                    }
                }
                else
                {
                    if (keyboardSpawner.IsCurrentKeyboardUsed())
                    {
                        // In VR the keyboard starts with the last searched keyword, and OnKeyPress
                        // turns Enter or Output into a search.
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(searchKeyword);
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                    }
                }
            }
        }

        public void OnSearchButtonPress()
        {
            Debug.Log(string.Format("[{0}][{1}]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            if (keyboardSpawner == null)
            {
                Debug.Log(string.Format("[{0}][{1}] Unexpected case.",
                   this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            // The keyword comes from the view's search field in non-VR mode and from the keyboard
            // text in VR.
            string tempKeyword = "";
            if (VRSystem.instance.IsNonVRMode)
            {
                tempKeyword = vfbPublicSpaceSharePanelView.GetSearchText();
            }
            else
            {
                tempKeyword = ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetText();
            }


            // The keyboard closes before the checks below, so it closes even when the search is
            // rejected.
            keyboardSpawner.CloseInRoomKeyboard();
            if (tempKeyword == "")
            {
                Debug.LogError(string.Format("[{0}][{1}] Empty search keyword.",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            // A keyword equal to the active search is ignored. After OnStopSearchButtonPress
            // resets searchKeyword to empty, the same word can be searched again.
            if (searchKeyword == tempKeyword)
            {
                Debug.LogError(string.Format("[{0}][{1}] Same keyword.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            // After the search starts, the search button is swapped for the stop-search button
            // until OnStopSearchButtonPress swaps them back.
            vfbPublicSpaceSharePanelView.SetSearchText(tempKeyword);
            DoSearch(tempKeyword);
            vfbPublicSpaceSharePanelView.EnableSearchButton(false);
            vfbPublicSpaceSharePanelView.EnableStopSearchButton(true);
        }

        public void OnStopSearchButtonPress()
        {
            Debug.Log(string.Format("[{0}][{1}]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            if (keyboardSpawner != null)
            {
                keyboardSpawner.CloseInRoomKeyboard();
            }

            searchKeyword = "";
            viewerKeyboardCache = "";
            vfbPublicSpaceSharePanelView.SetDefaultSearchText();
            // Only the result rows are cleared; selected tags and the member cache survive, so
            // selections stay available for sharing after the search is stopped.
            ClearOrgMemberList();

            vfbPublicSpaceSharePanelView.EnableSearchButton(true);
            vfbPublicSpaceSharePanelView.EnableStopSearchButton(false);
            vfbPublicSpaceSharePanelView.EnableNoResult(false);
        }

        // Do search action.
        void DoSearch(string keyword)
        {
            Debug.Log(string.Format("[{0}][{1}] Key: {2}",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, SyncStringUtils.GetHideString(keyword, 3)));

            // The keyword is stored before any request so that GetUserInfoByEmailFailed can read
            // it later when checking registration.
            searchKeyword = keyword;
            bool isFound = false;
            ClearOrgMemberList();

            Debug.Log(string.Format("[{0}][{1}] Search org member.",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
            // With an empty cache, for example before the member fetch completes, the search goes
            // straight to the email fallback below.
            if (cachedQrgMembers == null || cachedQrgMembers.Count == 0)
            {
                Debug.Log(string.Format("[{0}][{1}] No members.",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
            }
            else
            {
                List<VfbOrgMember> searchMembers = cachedQrgMembers.FindAll(delegate (VfbOrgMember x) { 
                    return (!string.IsNullOrEmpty(x.email) && x.email.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(x.name) && x.name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0);
                });

                // FindAll returns an empty list rather than null, so Count decides whether
                // anything matched.
                if (searchMembers != null && searchMembers.Count > 0)
                {
                    Debug.Log(string.Format("[{0}][{1}] Matched: {2}.",
                      this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, searchMembers.Count));
                    vfbPublicSpaceSharePanelView.EnableNoResult(false);
                    GenerateOrgMemberList(searchMembers, OnGenerateOrgMemberListCompleted);
                    isFound = true;
                }
            }

            if (!isFound)
            {
                Debug.Log(string.Format("[{0}][{1}] Not found user in org member.",
                     this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

                // Only a keyword that MailAddress can parse triggers a remote lookup; anything
                // else shows the no-result label.
                if (IsValidEmail(keyword))
                {
                    Debug.Log(string.Format("[{0}][{1}] Get user info by email.",
                     this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

                    // The flag is set before the request so the response handlers accept the
                    // reply.
                    isSearchingByEmailPhone = true;
                    VRMeetingVFBOMCManager.Instance.GetUserInfoByEmail(keyword, GetUserInfoByEmailComplete, GetUserInfoByEmailFailed, false, true);
                }
                else
                {
                    Debug.Log(string.Format("[{0}][{1}] No result.",
                     this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

                    // The list was already cleared at the start of this method; here any pending
                    // build is stopped and the no-result label shown.
                    if (generateOrgMemberListCoroutine != null)
                    {
                        StopCoroutine(generateOrgMemberListCoroutine);
                    }
                    vfbPublicSpaceSharePanelView.EnableNoResult(true);
                }
            }
        }


        void GetUserInfoByEmailComplete(VfbUserInfosByEmail vfbUserInfo)
        {
            // Replies are dropped when no email search is pending, or when the panel is inactive.
            // A null payload shows the no-result label.
            Debug.Log(string.Format("[{0}][{1}]",
            this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            // check last page status
            if (!isSearchingByEmailPhone)
            {
                Debug.LogError(string.Format("[{0}][{1}] Not searching.",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }



            if (!this.gameObject.activeSelf)
            {
                Debug.LogError(string.Format("[{0}][{1}] Game object not active.",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            if (vfbUserInfo == null || vfbUserInfo.userinfos == null)
            {
                Debug.LogError(string.Format("[{0}][{1}] vfbOrgInfos is null",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                vfbPublicSpaceSharePanelView.EnableNoResult(true);
                return;
            }

            // The flag is cleared before the row is built, so a second reply to the same search is
            // ignored.
            isSearchingByEmailPhone = false;

            // The user info is copied into an org member model so the single result can be shown
            // as a normal row.
            VfbOrgMember tempOrgMemberModel = new VfbOrgMember();
            tempOrgMemberModel.user_id = vfbUserInfo.userinfos.user_id;
            tempOrgMemberModel.acc_id = vfbUserInfo.userinfos.acc_id;
            tempOrgMemberModel.name = vfbUserInfo.userinfos.name;
            tempOrgMemberModel.email = vfbUserInfo.userinfos.email;
            tempOrgMemberModel.job_title = vfbUserInfo.userinfos.job_title;
            tempOrgMemberModel.headIconDataUrl = vfbUserInfo.userinfos.headIconDataUrl;

            // Empty user_id, acc_id or name each fall back to the email. A non-empty acc_id
            // matters because GetItemData rejects rows without one and selection is keyed by it.
            if (string.IsNullOrEmpty(tempOrgMemberModel.user_id))
            {
                Debug.LogError(string.Format("[{0}][{1}] user_id is empty. Use email instead.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                tempOrgMemberModel.user_id = vfbUserInfo.userinfos.email;
            }

            if (string.IsNullOrEmpty(tempOrgMemberModel.acc_id))
            {
                Debug.LogError(string.Format("[{0}][{1}] acc_id is empty. Use email instead.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                tempOrgMemberModel.acc_id = vfbUserInfo.userinfos.email;
            }

            if (string.IsNullOrEmpty(tempOrgMemberModel.name))
            {
                Debug.LogError(string.Format("[{0}][{1}] name is empty. Use email instead.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                tempOrgMemberModel.name = vfbUserInfo.userinfos.email;
            }

            // Shows exactly one row: the found user.
            vfbPublicSpaceSharePanelView.EnableNoResult(false);
            GenerateOrgMemberList(new List<VfbOrgMember>() { tempOrgMemberModel }, OnGenerateOrgMemberListCompleted);
        }

        void GetUserInfoByEmailFailed(ErrorResponse errorRes)
        {
            Debug.LogError(string.Format("[{0}][{1}] {2} {3}",
            this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, errorRes.Msg, errorRes.Code));

            // Check if the email is registered.
            if (string.IsNullOrEmpty(searchKeyword))
            {
                // With no keyword to check, the search ends with the no-result label.
                isSearchingByEmailPhone = false;
                vfbPublicSpaceSharePanelView.EnableNoResult(true);
            }
            else
            {
                Debug.Log(string.Format("[{0}][{1}] Check if registered user.",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                // The registration check is asynchronous. Both outcomes build the same single row
                // from the keyword, so an unregistered address can still be selected and emailed
                // by the share button.
                SocialManager.instance.CheckEmailValidAsync(searchKeyword, (x) =>
                {
                    // The result object is cast straight to bool; true means the address is
                    // registered.
                    if (((bool)x.GetResultObject()) == true)
                    {
                        Debug.Log(string.Format("[{0}][{1}] The email is registered.",
                       this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

                        // set isSearchingByEmail to false to prevent old request set the content
                        isSearchingByEmailPhone = false;

                        VfbOrgMember tempOrgMemberModel = new VfbOrgMember();
                        tempOrgMemberModel.email = this.searchKeyword;
                        tempOrgMemberModel.user_id = this.searchKeyword;
                        tempOrgMemberModel.acc_id = this.searchKeyword;
                        tempOrgMemberModel.name = this.searchKeyword;

                        vfbPublicSpaceSharePanelView.EnableNoResult(false);
                        GenerateOrgMemberList(new List<VfbOrgMember>() { tempOrgMemberModel }, OnGenerateOrgMemberListCompleted);
                    }
                    else
                    {
                        Debug.Log(string.Format("[{0}][{1}] The email is not registered. Still send invite mail.",
                       this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

                        // set isSearchingByEmail to false to prevent old request set the content
                        isSearchingByEmailPhone = false;

                        VfbOrgMember tempOrgMemberModel = new VfbOrgMember();
                        tempOrgMemberModel.email = this.searchKeyword;
                        tempOrgMemberModel.user_id = this.searchKeyword;
                        tempOrgMemberModel.acc_id = this.searchKeyword;
                        tempOrgMemberModel.name = this.searchKeyword;

                        vfbPublicSpaceSharePanelView.EnableNoResult(false);
                        GenerateOrgMemberList(new List<VfbOrgMember>() { tempOrgMemberModel }, OnGenerateOrgMemberListCompleted);
                    }

                });
            }
        }

        /// <summary>
        /// Same shape as the email handler, except that phone is copied too and the phone number is
        /// the fallback for empty user_id, acc_id and name.
        /// </summary>
        void GetUserInfoByPhoneNumberComplete(VfbUserInfosByEmailPhone vfbUserInfo)
        {
            Debug.Log(string.Format("[{0}][{1}]",
            this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            // check last page status
            if (!isSearchingByEmailPhone)
            {
                Debug.LogError(string.Format("[{0}][{1}] Not searching.",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            if (!this.gameObject.activeSelf)
            {
                Debug.LogError(string.Format("[{0}][{1}] Game object not active.",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            if (vfbUserInfo == null || vfbUserInfo.userinfos == null)
            {
                Debug.LogError(string.Format("[{0}][{1}] vfbOrgInfos is null",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                vfbPublicSpaceSharePanelView.EnableNoResult(true);
                return;
            }

            isSearchingByEmailPhone = false;

            VfbOrgMember tempOrgMemberModel = new VfbOrgMember();
            tempOrgMemberModel.user_id = vfbUserInfo.userinfos.user_id;
            tempOrgMemberModel.acc_id = vfbUserInfo.userinfos.acc_id;
            tempOrgMemberModel.name = vfbUserInfo.userinfos.name;
            tempOrgMemberModel.email = vfbUserInfo.userinfos.email;
            tempOrgMemberModel.phone = vfbUserInfo.userinfos.phone;
            tempOrgMemberModel.job_title = vfbUserInfo.userinfos.job_title;
            tempOrgMemberModel.headIconDataUrl = vfbUserInfo.userinfos.headIconDataUrl;


            if (string.IsNullOrEmpty(tempOrgMemberModel.user_id))
            {
                Debug.LogError(string.Format("[{0}][{1}] user_id is empty. Use phone instead.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                tempOrgMemberModel.user_id = vfbUserInfo.userinfos.phone;
            }

            if (string.IsNullOrEmpty(tempOrgMemberModel.acc_id))
            {
                Debug.LogError(string.Format("[{0}][{1}] acc_id is empty. Use phone instead.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                tempOrgMemberModel.acc_id = vfbUserInfo.userinfos.phone;
            }

            if (string.IsNullOrEmpty(tempOrgMemberModel.name))
            {
                Debug.LogError(string.Format("[{0}][{1}] name is empty. Use phone instead.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                tempOrgMemberModel.name = vfbUserInfo.userinfos.phone;
            }

            vfbPublicSpaceSharePanelView.EnableNoResult(false);
            GenerateOrgMemberList(new List<VfbOrgMember>() { tempOrgMemberModel }, OnGenerateOrgMemberListCompleted);
        }

        void GetUserInfoByPhoneNumberFailed(ErrorResponse errorRes)
        {
            // Ends the pending lookup and shows the no-result label.
            isSearchingByEmailPhone = false;
            vfbPublicSpaceSharePanelView.EnableNoResult(true);
        }

        /// <summary>
        /// Adds a tag for a member known only by id and name. The model carries just acc_id and
        /// name, and the tag's cancel button is enabled so it can be removed directly.
        /// </summary>
        void AddUserToSelectedTagList(string inUserAccountId, string inUserName)
        {
            Debug.Log(string.Format("[{0}][{1}][Enter]",
            this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            UnityEngine.GameObject orgMemberTag = vfbPublicSpaceSharePanelView.AddSelectedOrgMemberToTagList();

            if (null != orgMemberTag)
            {
                VfbOrgMember member = new VfbOrgMember();
                member.acc_id = inUserAccountId;
                member.name = inUserName;

                VfbOrgMemberTagController tempController = orgMemberTag.GetComponent<VfbOrgMemberTagController>();
                if (null != tempController)
                {
                    tempController.SetOrgMemberData(member, OnSelectedOrgMemberCancelled);
                    tempController.EnableCancelSelectButton(true);

                    // Throws if acc_id is already a key; both callers in
                    // RetrieveValidateUserOfDynamicSessionRequestComplete check ContainsKey before
                    // calling.
                    selectedOrgMemberItemDictionary.Add(member.acc_id, tempController);
                }
            }

            Debug.Log(string.Format("[{0}][{1}][Leave]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Cancelling a tag destroys its object, removes it from the selection, clears the check
        /// mark on the first displayed row with the same acc_id, and hides the share button once
        /// nothing is selected.
        /// </summary>
        public void OnSelectedOrgMemberCancelled(VfbUserInfoBasic member)
        {
            if (selectedOrgMemberItemDictionary.ContainsKey(member.acc_id))
            {
                if (selectedOrgMemberItemDictionary[member.acc_id] != null)
                {
                    UnityEngine.Object.Destroy(selectedOrgMemberItemDictionary[member.acc_id].gameObject);
                }
                selectedOrgMemberItemDictionary.Remove(member.acc_id);
            }

            // Only the first matching row is unchecked. A member not in the current results just
            // loses its tag, and GetItemData will show it unchecked if it reappears.
            for (int index = 0; index < currentDisplayQrgMembers.Count; index++)
            {
                if (currentDisplayQrgMembers[index].acc_id == member.acc_id)
                {
                    uGUIVerticalPoolScrollHelper.SetItemUnchecked(index);
                    break;
                }
            }

            if (selectedOrgMemberItemDictionary != null && selectedOrgMemberItemDictionary.Count == 0)
            {
                vfbPublicSpaceSharePanelView.EnableShareBtn(false);
            }
        }

        /// <summary>
        /// Every VR keyboard key raises a click event. Only the Output and Enter keys start a
        /// search, through the same checks as the search button.
        /// </summary>
        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent<ClickEvent>(new ClickEvent());

            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                OnSearchButtonPress();
            }
        }

        private void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (vfbPublicSpaceSharePanelView == null)
            {
                Debug.Log(string.Format("[{0}][{1}] Unexpected case.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }

            // Backspace drops the last buffered character; an empty buffer stays empty. The field
            // is updated from the buffer, never read back.
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                string tempChatContent = viewerKeyboardCache;
                if (tempChatContent.Length > 0)
                {
                    tempChatContent = tempChatContent.Remove(tempChatContent.Length - 1, 1);
                }
                viewerKeyboardCache = tempChatContent;
                vfbPublicSpaceSharePanelView.SetSearchText(tempChatContent);

                return;
            }

            // Common key
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.COMMON_KEY
             )
            {
                string tempChatContent = viewerKeyboardCache;
                tempChatContent += enterString;

                viewerKeyboardCache = tempChatContent;
                vfbPublicSpaceSharePanelView.SetSearchText(tempChatContent);

                return;
            }

            // Enter key.
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // On Enter the keyboard closes first. The keyword is read from the view only when
                // something was typed, so an empty buffer yields "" and the search is rejected.
                keyboardSpawner.CloseInRoomKeyboard();
                string tempKeyword = "";
                tempKeyword = viewerKeyboardCache.Length > 0 ? vfbPublicSpaceSharePanelView.GetSearchText() : "";

                if (tempKeyword == "")
                {
                    Debug.LogError(string.Format("[{0}][{1}] Empty keyword.",
                   this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                    return;
                }

                if (searchKeyword == tempKeyword)
                {
                    Debug.LogError(string.Format("[{0}][{1}] Same keyword.",
                        this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                    return;
                }

                // The field already shows the buffered text, so unlike OnSearchButtonPress it is
                // not set again before searching.
                DoSearch(tempKeyword);
                vfbPublicSpaceSharePanelView.EnableSearchButton(false);
                vfbPublicSpaceSharePanelView.EnableStopSearchButton(true);
            }
        }

        private void OnViewerCanvasKeyboardClose()
        {
            Debug.Log(string.Format("[{0}][{1}]",
            this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            if (keyboardSpawner != null)
            {
                // Unregisters itself, pairing with the registration made in
                // OnSearchTextFieldPress.
                keyboardSpawner.RemoveOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);
            }

            // The placeholder text is restored only when nothing was typed and no search is
            // active; otherwise the field keeps its text.
            if (vfbPublicSpaceSharePanelView != null && viewerKeyboardCache.Length == 0 && searchKeyword.Length == 0)
            {
                vfbPublicSpaceSharePanelView.SetDefaultSearchText();
            }
        }

        public void OnShareButtonPress()
        {
            Debug.Log(string.Format("[{0}][{1}][Enter]",
            this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));

            // Nothing is sent and the panel stays open when no member is selected.
            if (null == selectedOrgMemberItemDictionary || selectedOrgMemberItemDictionary.Count == 0)
            {
                Debug.Log(string.Format("[{0}][{1}] No user selected.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return;
            }


            // Share public space to org members.
            List<string> emailList = new List<string>();
            // Recipients are the emails of the selected tags' member data; tags whose member has
            // no email are skipped.
            foreach (var item in selectedOrgMemberItemDictionary)
            {
                if (item.Value != null)
                {
                    VfbUserInfoBasic tempMemeber = item.Value.GetMemberData();
                    if (tempMemeber != null && !string.IsNullOrEmpty(tempMemeber.email))
                    {
                        emailList.Add(tempMemeber.email);
                    }
                }
            }

            if (emailList.Count > 0)
            {
                // The system time zone from the NodaTime TZDB provider and the currently loaded
                // language code are sent with the invitation request.
                DateTimeZone localZone = DateTimeZoneProviders.Tzdb.GetSystemDefault();
                // The send is asynchronous and its result is only logged; the panel closes and the
                // success notice appears right away, without waiting for this request.
                VRMeetingVFBOMCManager.Instance.SendEmailInvitePublicSpace(publicMeetingRoomData.roomToken, emailList.ToArray(), localZone.ToString(),
                LanguageManager.Instance.CurrentlyLoadedCulture.languageCode,
                (inStr) => {
                    Debug.Log(string.Format("[{0}][{1}] Send mail complete",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                },
                (inErr)=> {
                    Debug.LogError(string.Format("[{0}][{1}] Send mail failed : {2}",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, inErr.Msg));
                });
            }
            else
            {
                Debug.Log(string.Format("[{0}][{1}] Do not send emails because there is no email data.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
            }



            // The detail view reopens and this panel closes whether or not any email address was
            // collected.
            EventBus.TriggerEvent<VfbShowSinglePublicSpaceDetailInifoUiEvent>(new VfbShowSinglePublicSpaceDetailInifoUiEvent(
                this.publicMeetingRoomData, fromUi, true));
            EventBus.TriggerEvent<VfbCloseSharePublicSpaceUiEvent>(new VfbCloseSharePublicSpaceUiEvent());

            // The localized template falls back to an English one; {0} becomes the room topic, so
            // topic "Lobby" gives: You shared "Lobby".
            string tempMsg = LanguageManager.Instance.GetTextValue("STRING_Notification_YouSharedPublicSpace");
            if (string.IsNullOrEmpty(tempMsg))
            {
                tempMsg = "You shared \"{0}\"";
            }

            tempMsg = string.Format(tempMsg, publicMeetingRoomData.topic);
            EventBus.TriggerEvent<CreateOmniCommonNotificationEvent>(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Success,
                tempMsg, false, null, null)); 

            Debug.Log(string.Format("[{0}][{1}][Leave]",
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }

        public void OnKeyboardOnButtonPress()
        {
        }

        public void OnKeyboardOffButtonPress()
        {
        }

        void OnSharePublicSpaceRequestComplete(string inStr)
        {
        }

        public void OnCloseButtonPress()
        {
            // Closing goes only through the event; no detail view event is raised here, unlike the
            // back button.
            EventBus.TriggerEvent<VfbCloseSharePublicSpaceUiEvent>(new VfbCloseSharePublicSpaceUiEvent());
        }



        // Private method
        private bool IsValidEmail(string email)
        {
            // Returns true exactly when the MailAddress constructor accepts the string; any
            // exception, including one for null or empty input, gives false.
            bool result = true;
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        IEnumerator ResetMaskStatus()
        {
            // Waits for the end of the frame so the tag list's layout is current before its
            // overflow is measured.
            yield return new WaitForEndOfFrame();

            HandleSelectedMemberListviewMask(1);
        }


        // Handle the mask of organization member list view.
        void HandleMemberListviewMask(float scrollValue)
        {
            // When all rows fit inside the viewport, both masks are hidden whatever the scroll
            // value.
            if (!vfbPublicSpaceSharePanelView.IsMemberListOverViewport())
            {
                vfbPublicSpaceSharePanelView.EnableMemberListTopMask(false);
                vfbPublicSpaceSharePanelView.EnableMemberListBottomMask(false);
                return;
            }


            // A scroll value above 0.99 counts as the top and hides the top mask; one below 0.01
            // counts as the bottom and hides the bottom mask. At 0.5 both masks show.
            vfbPublicSpaceSharePanelView.EnableMemberListTopMask(scrollValue > 0.99f ? false : true);
            vfbPublicSpaceSharePanelView.EnableMemberListBottomMask(scrollValue < 0.01f ? false : true);
        }


        // Callback of organization member list scroll view value changed.
        public void OnOrgMemberListScrollValueChanged(float value)
        {
            // Wired to the result list's scroll event; each change recomputes both masks.
            HandleMemberListviewMask(value);
        }


        // Handle the mask of selected organization member tag list view.
        void HandleSelectedMemberListviewMask(float scrollValue)
        {
            // Same mask rule as the result list, applied to the selected-tag list and its own
            // masks.
            if (!vfbPublicSpaceSharePanelView.IsMemberTagListOverViewport())
            {
                vfbPublicSpaceSharePanelView.EnableMemberTagListTopMask(false);
                vfbPublicSpaceSharePanelView.EnableMemberTagListBottomMask(false);
                return;
            }

            vfbPublicSpaceSharePanelView.EnableMemberTagListTopMask(scrollValue > 0.99f ? false : true);
            vfbPublicSpaceSharePanelView.EnableMemberTagListBottomMask(scrollValue < 0.01f ? false : true);
        }


        // Callback of organization member tag list scroll view value changed.
        public void OnSelectedOrgMemberListScrollValueChanged(float value)
        {
            // Wired to the tag list's scroll event; ResetMaskStatus calls the same helper once
            // with 1 after enable.
            HandleSelectedMemberListviewMask(value);
        }

        bool IsInSelfPersonalOffice()
        {
            // All five conditions must hold: session data present, a current room, the room
            // flagged as a personal office, its scene equal to the personal office scene, and the
            // signed-in account being the room's creator. Short-circuit evaluation stops before
            // any null access.
            return (null != VRMeetingDataManager.instance.SessionData &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                    ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene &&
                    SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator));
        }
        #endregion

        #region implement for interface IUGUIPoolScrollHelperDataProvider
        public override IUGUIPoolScrollItemData GetItemData(int itemIndex)
        {
            // Returns null instead of throwing for an empty list, an index past the end, a null
            // entry or an empty acc_id; the pool receives that null as the row data.
            if (currentDisplayQrgMembers == null || currentDisplayQrgMembers.Count == 0)
            {
                Debug.LogError(string.Format("[{0}][{1}] No org members.",
                   this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
                return null;
            }

            if (itemIndex >= currentDisplayQrgMembers.Count)
            {
                Debug.LogError(string.Format("[{0}][{1}] List count is {2} but try to access {3}.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, currentDisplayQrgMembers.Count, itemIndex));
                return null;
            }

            if (currentDisplayQrgMembers[itemIndex] == null)
            {
                Debug.LogError(string.Format("[{0}][{1}] No current display org member data of index: {2}.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, itemIndex));
                return null;
            }

            if (string.IsNullOrEmpty(currentDisplayQrgMembers[itemIndex].acc_id))
            {
                Debug.LogError(string.Format("[{0}][{1}] Account of current display org member data of index: {2} is empty.",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, itemIndex));
                return null;
            }

            // The row's own index is stamped on the data so later check events can be matched to a
            // list position.
            currentDisplayQrgMembers[itemIndex].ItemIndex = itemIndex;

            // The check mark is recomputed from the selection dictionary each time a row is
            // filled, so recycled rows keep the right state while scrolling.
            if (selectedOrgMemberItemDictionary != null && selectedOrgMemberItemDictionary.ContainsKey(currentDisplayQrgMembers[itemIndex].acc_id))
            {
                currentDisplayQrgMembers[itemIndex].IsChecked = true;
            }
            else
            {
                currentDisplayQrgMembers[itemIndex].IsChecked = false;
            }
            // RawData is set to the member object itself, so the row's item data and its raw data
            // are the same instance.
            currentDisplayQrgMembers[itemIndex].RawData = currentDisplayQrgMembers[itemIndex];

            return currentDisplayQrgMembers[itemIndex];
        }

        public override void OnItemChecked(IUGUIPoolScrollItemData item)
        {
            // An already selected member only gets an error log. Otherwise a tag is created and
            // added, and the share button is shown whenever at least one member is selected.
            if (selectedOrgMemberItemDictionary.ContainsKey(((VfbOrgMember)item).acc_id) == true)
            {
                Debug.LogError(string.Format("[{0}][{1}] The member is already selected: {2}",
                    this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, SyncStringUtils.GetHideString(((VfbOrgMember)item).acc_id, 3)));
            }
            else
            {
                UnityEngine.GameObject orgMemberTag = vfbPublicSpaceSharePanelView.AddSelectedOrgMemberToTagList();
                if (null != orgMemberTag)
                {
                    VfbOrgMemberTagController tempController = orgMemberTag.GetComponent<VfbOrgMemberTagController>();
                    if (null != tempController)
                    {
                        // The tag receives the full member model, including its email, which the
                        // share button later collects; its cancel button is not enabled here.
                        tempController.SetOrgMemberData(((VfbOrgMember)item), OnSelectedOrgMemberCancelled);
                        selectedOrgMemberItemDictionary.Add(((VfbOrgMember)item).acc_id, tempController);
                    }
                }
            }

            if (selectedOrgMemberItemDictionary != null && selectedOrgMemberItemDictionary.Count > 0)
            {
                vfbPublicSpaceSharePanelView.EnableShareBtn(true);
            }
        }

        public override void OnItemUnchecked(IUGUIPoolScrollItemData item)
        {
            // Unchecking destroys the tag and removes the member; an id that is not selected is
            // ignored. The share button hides once the selection is empty.
            if (selectedOrgMemberItemDictionary.ContainsKey(((VfbOrgMember)item).acc_id) == true)
            {
                if (selectedOrgMemberItemDictionary[((VfbOrgMember)item).acc_id] != null)
                {
                    UnityEngine.Object.Destroy(selectedOrgMemberItemDictionary[((VfbOrgMember)item).acc_id].gameObject);
                }
                selectedOrgMemberItemDictionary.Remove(((VfbOrgMember)item).acc_id);
            }

            if (selectedOrgMemberItemDictionary != null && selectedOrgMemberItemDictionary.Count == 0)
            {
                vfbPublicSpaceSharePanelView.EnableShareBtn(false);
            }
        }

        public override void OnItemShift(int slotIndex, int itemIndex)
        {
        }
        #endregion
    }
}
