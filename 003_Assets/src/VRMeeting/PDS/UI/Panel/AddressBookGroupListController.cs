/*
 * Drives the group tab of an address book panel: it fetches friend groups from
 * VRMeetingAddressBookDataManager, builds one list item per group across several frames in
 * coroutines, and when a group is selected it fetches that group's members into the detail area
 * with invite, message, edit and delete actions. A second mode, held in the static
 * currentGroupListActiveTab, reuses a friend chooser either to create a new group or to edit an
 * existing group's members. A search path either queries groups on the server or filters the local
 * friend list. Data requests finish in success and failure callbacks, which usually end by calling
 * UpdateGroupList; that regenerates the items and presses the previously selected or newly created
 * group again. Per-group invite state lives in groupIdAndGroupInvitedState and is reconciled with
 * the RTM invite callbacks that are registered in OnEnable and removed in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FriendGraph;
using VRMeeting.AddressBook;
using VRMeeting.AgoraRtm;
using VRMeeting.Events.PDS;
using VRMeeting.SyncUiObj;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Serialized references are set in the inspector. Awake and OnEnable dereference the view and
    /// the singletons directly, so these need to be wired before the component first becomes
    /// active.
    /// </summary>
    public class AddressBookGroupListController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookDialogManager addressBookDialogManager = null;
        [SerializeField]
        private AddressBookGroupListView addressBookGroupListView = null;
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView = null;
        [SerializeField]
        private PDSUGUIScrollBarBoxColliderSizeHelper groupListScrollBarBoxColliderSizeHelper = null;
        [SerializeField]
        private AddressBookDetailAreaUsersListController addressBookDetailAreaUsersListController = null;
        [SerializeField]
        private AddressBookDetailAreaEditChatMemberListController addressBookDetailAreaEditChatMemberListController = null;
        [SerializeField]
        private AddressBookChatListController addressBookChatListController = null;
        [SerializeField]
        private AddressBookMultipleInviteController addressBookMultipleInviteController = null;
        /// <summary>
        /// Parent for search-result items, kept separate from the regular list. Search results can
        /// then be built and destroyed without touching groupIdAndGroupItemDictionary.
        /// OnGenerateSearchResultGroupListCompleted activates it once a result build finishes.
        /// </summary>
        [SerializeField]
        private Transform groupSearchResultSpawnRoot = null;

        private IFriendGroup currentSelectedGroup = null;
        /// <summary>
        /// Item whose members are shown in the detail area. It is assigned only after the
        /// GetFriendGroup call in OnGroupSelected succeeds. The invite, message, edit, rename and
        /// RTM callbacks read it.
        /// </summary>
        private AddressBookGroupItemController currentSelectedGroupItem = null;

        /// <summary>
        /// Kept apart from the item so a selection survives ClearGroupList destroying the item
        /// objects. OnGenerateGroupListCompleted uses it to press the same group again after a
        /// refresh. An empty string means nothing is remembered.
        /// </summary>
        private string currentSelectedGroupItemGroupId = "";

        /// <summary>
        /// Group keywords shorter than this, for example a single "a", are not sent to the server;
        /// SearchGroups falls back to the plain list instead.
        /// </summary>
        private int minSearchCharNumber = 2;
        /// <summary>
        /// Last keyword sent to SearchFriendGroup. SearchGroups ignores a repeat of it, each result
        /// item receives it through SetGroup, and it is reset to empty when the list is re-enabled
        /// or a search fails.
        /// </summary>
        private string currentSearchKeyword = "";
        /// <summary>
        /// Last friend filter keyword in create or edit mode. SearchFriends skips a repeat of it,
        /// and entering either mode resets it to empty.
        /// </summary>
        private string currentSearchFriendsKeyword = "";
        /// <summary>
        /// Cap used twice: when composing the default group name from member names, and as the
        /// length limit passed to both naming dialogs.
        /// </summary>
        private const int MAX_TAG_NAME_LENGTH = 30;
        /// <summary>
        /// Name proposed or chosen for a new group. It is composed in OnStartAGroupNextButtonPress,
        /// then replaced by the dialog's final text before CreateFriendGroup is sent.
        /// </summary>
        private string targetGroupName = "";
        /// <summary>
        /// Handles to the running build and filter coroutines. A new request uses them to stop the
        /// previous run before it finishes.
        /// </summary>
        private IEnumerator generateGroupListCoroutine = null;
        private IEnumerator generateSearchResultCoroutine = null;
        private IEnumerator generateFilterFriendListByKeywordCoroutine = null;
        /// <summary>
        /// Maps a group id to its item in the main list. Only newly generated items are added, and
        /// ClearGroupList empties the whole map before each rebuild after the first.
        /// </summary>
        private Dictionary<string, AddressBookGroupItemController> groupIdAndGroupItemDictionary = new Dictionary<string, AddressBookGroupItemController>();
        /// <summary>
        /// Per-group flag meaning an invite to all members has been sent. Entries are added as
        /// false the first time an item for that id is built and are never removed, so the flag
        /// outlives item rebuilds. showInviteSentButton and the RTM callbacks index it by the
        /// selected group's id.
        /// </summary>
        private Dictionary<string, bool> groupIdAndGroupInvitedState = new Dictionary<string, bool>();
        /// <summary>
        /// Items under groupSearchResultSpawnRoot. The first entry is pressed when a search build
        /// completes.
        /// </summary>
        private List<AddressBookGroupItemController> searchResultItemList = new List<AddressBookGroupItemController>();
        /// <summary>
        /// Chooser rows in create or edit mode. Every rebuild destroys the previous rows first.
        /// OnUserSelected and OnUserUnSelected find rows by preferred username.
        /// </summary>
        private List<AddressBookContactChooseItemController> friendGameObjectList = new List<AddressBookContactChooseItemController>();
        private bool isNeedUpdateItemsCollider = false;
        private float lastUpdateItemColliderTime = 0.0f;
        private const float updateItemColliderPeriod = 0.5f;

        /// <summary>
        /// Static, so the mode is shared by every instance and readable through
        /// CurrentGroupListActiveTab without a reference. It starts as GroupList, and Search
        /// dispatches on it.
        /// </summary>
        private static GroupListActiveTab currentGroupListActiveTab = GroupListActiveTab.GroupList;
        public static GroupListActiveTab CurrentGroupListActiveTab {
            get {
                return currentGroupListActiveTab;
            }
        }

        public System.Action startChatCallback;

        //
        // Message Mathods
        //
        #region Message Methods
        private void Awake()
        {
            // Puts the view into its default state once, before the first OnEnable runs.
            addressBookGroupListView.EnableDefaultView();
        }

        private void OnEnable()
        {
            addressBookGroupListView.ChangeLanguage();
            // Paired with StopListeningEvent in OnDisable, so a disabled panel no longer reacts to
            // settings changes.
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            SetCallbacks();
            // RTM Member
            SyncRTMUserMultipleInviteHandler multipleInviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (multipleInviteHandler != null)
            {
                multipleInviteHandler.RegisterInviteCallback(OnRTMMultipleInviteAccepted, OnRTMMultipleInviteDecline, OnRTMMultipleInviteCancel, OnRTMMultipleInviteTimeout);
            }
            else
            {
                Debug.LogError("[AddressBookGroupListController][OnEnable] RTM MultipleInviteHandler is null");
            }
        }

        public void SetCallbacks()
        {
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);

            // RTM Member
            SyncRTMUserMultipleInviteHandler multipleInviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (multipleInviteHandler != null)
            {
                multipleInviteHandler.UnregisterInviteCallback(OnRTMMultipleInviteAccepted, OnRTMMultipleInviteDecline, OnRTMMultipleInviteCancel, OnRTMMultipleInviteTimeout);
            }
            else
            {
                Debug.LogError("[AddressBookGroupListController][OnDisable] RTM MultipleInviteHandler is null");
            }
        }
        #endregion

        //
        // Event Callback
        //
        #region Event Callbacks

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only a language change relabels the view; every other settings event is ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                addressBookGroupListView.ChangeLanguage();
            }
        }

        private void OnRTMMultipleInviteAccepted(string inviteeAccount, InvitationData invitationData)
        {
            Debug.Log("[AddressBookGroupListController][OnRTMMultipleInviteAccepted] Invitation result: " + invitationData.invitationResult);
            // Acts only when a group is selected and that group is marked invited.
            // showInviteSentButton then scans the pending invitations again and clears the flag if
            // none of the group's members is still in the inviting state. The invitee account
            // itself is not compared with the selected group here.
            if (currentSelectedGroupItem != null)
            {
                if (groupIdAndGroupInvitedState[currentSelectedGroupItem.GroupId])
                {
                    showInviteSentButton(currentSelectedGroupItem.GroupMembers);
                }
            }
        }

        private void OnRTMMultipleInviteDecline(string inviteeAccount, InvitationData invitationData)
        {
            Debug.Log("[AddressBookGroupListController][OnRTMMultipleInviteDecline] Invitation result: " + invitationData.invitationResult);
            // Same handling as an accepted invite: a decline makes showInviteSentButton recheck
            // whether any member of the selected group still has a live invitation.
            if (currentSelectedGroupItem != null)
            {
                if (groupIdAndGroupInvitedState[currentSelectedGroupItem.GroupId])
                {
                    showInviteSentButton(currentSelectedGroupItem.GroupMembers);
                }
            }
        }

        private void OnRTMMultipleInviteCancel(string inviteeAccount, InvitationData invitationData)
        {
            Debug.Log("[AddressBookGroupListController][OnRTMMultipleInviteCancel]");
            // A cancel clears the invited flag before the update. showInviteSentButton therefore
            // goes straight to showing Invite and hiding Cancel, without scanning pending
            // invitations.
            if (currentSelectedGroupItem != null)
            {
                if (groupIdAndGroupInvitedState[currentSelectedGroupItem.GroupId])
                {
                    groupIdAndGroupInvitedState[currentSelectedGroupItem.GroupId] = false;
                    showInviteSentButton(currentSelectedGroupItem.GroupMembers);
                }
            }
        }

        private void OnRTMMultipleInviteTimeout(string inviteeAccount, InvitationData invitationData)
        {
            Debug.Log("[AddressBookGroupListController][OnRTMMultipleInviteTimeout] Invitation result: " + invitationData.invitationResult);
            // Same handling as accept and decline: a timeout triggers a recheck, which restores
            // the Invite button once no member is still being invited.
            if (currentSelectedGroupItem != null)
            {
                if (groupIdAndGroupInvitedState[currentSelectedGroupItem.GroupId])
                {
                    showInviteSentButton(currentSelectedGroupItem.GroupMembers);
                }
            }
        }
        #endregion

        //
        // Group List Method
        //
        #region GroupList Methods

        public void EnableGroupList()
        {
            // Resets search and selection before refreshing. OnGenerateGroupListCompleted then has
            // no id to press again, so the detail area stays on the empty-group view set just
            // below.
            currentSearchKeyword = "";
            currentSelectedGroupItem = null;
            currentSelectedGroupItemGroupId = "";
            addressBookGroupListView.EnableGroupListUI();
            addressBookGroupListView.EnableDefaultView();
            addressBookDetailAreaView.EnableEmptyGroupUI();
            UpdateGroupList();
            currentGroupListActiveTab = GroupListActiveTab.GroupList;
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
        }

        public void DisableGroupList()
        {
            // Destroys chooser rows left over from create or edit mode. Group items stay in the
            // dictionary and are cleared on the next build.
            currentSelectedGroup = null;
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController friendGameObject in friendGameObjectList)
                {
                    Destroy(friendGameObject.gameObject);
                }

                friendGameObjectList.Clear();
            }
            addressBookGroupListView.DisableGroupListUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
        }

        /// <summary>
        /// Passing in groupInfo for find and focus on the new create group.
        /// </summary>
        /// <param name="groupInfo"></param>
        private void UpdateGroupList(IFriendGroupInfo groupInfo = null)
        {
            // Returns without any request unless the panel's group tab is active. Refreshes fired
            // from late callbacks after the user has switched tabs therefore do nothing.
            if (!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.GroupList))
            {
                return;
            }

            Debug.Log("[AddressBookGroupListController][UpdateGroupList] GenerateGroupList...");
            addressBookGroupListView.EnableListLoadingUI();
            VRMeetingAddressBookDataManager addressBookDataManager = VRMeetingAddressBookDataManager.instance;
            // Millisecond Unix timestamp sent with the request. The success and failure callbacks
            // each receive a requestTime argument back.
            long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            addressBookDataManager.GetFriendGroupList(
                requestTime,
                (FriendGraphSession session, long requestTime, IDatas<IFriendGroup> responseDatas) =>
                {
                    Debug.Log("[AddressBookGroupListController][UpdateGroupList][OnGetGroupListSuccess] Data count: " + responseDatas.Data.Count);
                    // An empty response shows the empty-list UI without starting a build. Items
                    // already in the dictionary are left as they were.
                    if (responseDatas.Data.Count == 0)
                    {
                        addressBookGroupListView.EnableGroupListUI();
                        addressBookGroupListView.SetEmptyGroupListUI(true);
                    }
                    else
                    {
                        // groupInfo is carried through the coroutine to
                        // OnGenerateGroupListCompleted. A newly created group can then be focused
                        // once its item exists.
                        GenerateGroupList(responseDatas.Data, OnGenerateGroupListCompleted, groupInfo);
                    }
                },
                OnGetGroupListFail);

            // A failed list request is only logged.
            void OnGetGroupListFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookGroupListController][UpdateGroupList][OnGetGroupListFail]  Msg=" + errorResponse.Msg);
            }

        }

        private void OnGenerateGroupListCompleted(IFriendGroupInfo groupInfo)
        {
            Debug.Log("[AddressBookGroupListController][OnGenerateGroupListCompleted]");

            // Checks the panel tab again because the build spans several frames, and the user may
            // have left the group tab in the meantime.
            if (PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.GroupList)
            {
                addressBookGroupListView.EnableGroupListUI();
                // The empty state follows the dictionary size, which counts only items whose
                // controller was found when generated.
                addressBookGroupListView.SetEmptyGroupListUI(groupIdAndGroupItemDictionary.Count == 0);
                // The created group takes priority over the remembered selection. If neither id
                // has an item, nothing is pressed and the detail area keeps whatever view it had.
                if (groupInfo != null && groupIdAndGroupItemDictionary.ContainsKey(groupInfo.FriendGroupID))
                {
                    // 1. Use group info passed for focus specific group item on the new create group scenario.( Server side create group done.)
                    groupIdAndGroupItemDictionary[groupInfo.FriendGroupID].OnGroupPressed();
                }
                else if (currentSelectedGroupItemGroupId != "" && groupIdAndGroupItemDictionary.ContainsKey(currentSelectedGroupItemGroupId))
                {
                    // 2. Use current SelectedId for focus specific group item on the general refresh group list. (ex: add,remove members.)
                    groupIdAndGroupItemDictionary[currentSelectedGroupItemGroupId].OnGroupPressed();
                }
                isNeedUpdateItemsCollider = true;
            }
            else
            {
                Debug.Log("[AddressBookGroupListController][OnGenerateGroupListCompleted] current at " + PDSPanelAddressBookController.CurrentActiveTab);
            }
        }

        private void OnGenerateSearchResultGroupListCompleted()
        {
            Debug.Log("[AddressBookGroupListController][OnGenerateSearchResultGroupListCompleted]");

            if (PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.GroupList)
            {
                // The result root is shown only after every result item has been built.
                SetGameObjectActive(groupSearchResultSpawnRoot, true);
                addressBookGroupListView.EnableSearchView();
                isNeedUpdateItemsCollider = true;
                if (searchResultItemList != null && searchResultItemList.Count > 0)
                {
                    // The first result is pressed so the detail area fills at once. Result items
                    // keep the order of the server response because they are not moved to the
                    // front, so this is the first group returned.
                    searchResultItemList[0].OnGroupPressed();
                }
                addressBookGroupListView.ScrollSearchViewBackToTop();
            }
            else
            {
                Debug.Log("[AddressBookGroupListController][OnGenerateSearchResultGroupListCompleted] current at " + PDSPanelAddressBookController.CurrentActiveTab);
            }
        }

        /// <summary>
        /// Add new group item with  group info passed in.
        /// </summary>
        /// <param name="friendGroups"></param>
        /// <param name="completedCallback"></param>
        public void GenerateGroupList(List<IFriendGroup> friendGroups, System.Action<IFriendGroupInfo> completedCallback, IFriendGroupInfo groupInfo)
        {
            // The handle is never reset to null. After the first build, every later call therefore
            // stops the old coroutine and destroys all items before rebuilding from friendGroups.
            if (generateGroupListCoroutine != null)
            {
                StopCoroutine(generateGroupListCoroutine);
                ClearGroupList();
            }
            generateGroupListCoroutine = DoGenerateGroupListCoroutine(friendGroups, completedCallback, groupInfo);
            StartCoroutine(generateGroupListCoroutine);
        }

        private IEnumerator DoGenerateGroupListCoroutine(List<IFriendGroup> friendGroups, System.Action<IFriendGroupInfo> completedCallback, IFriendGroupInfo groupInfo)
        {
            Debug.Log("[AddressBookGroupListController][DoGenerateGroupListCoroutine]");
            // Yields before each group, so one item is created per frame. With 20 groups the list
            // takes about 20 frames to fill, and the completion callback runs after the last one.
            foreach (IFriendGroup group in friendGroups)
            {
                yield return null;

                // Because the dictionary is emptied before every rebuild after the first, this
                // branch is reached when the same id occurs again within one response. The
                // existing item's data is then refreshed instead of creating a duplicate.
                if (groupIdAndGroupItemDictionary.ContainsKey(group.FriendGroupID))
                {
                    Debug.Log("[AddressBookGroupListController][DoGenerateGroupListCoroutine] item exist, update data." + group.FriendGroupID);
                    groupIdAndGroupItemDictionary[group.FriendGroupID].SetGroup(group, GroupItemMode.General, null);
                }
                else
                {
                    AddressBookGroupItemController addressBookGroupItemController = GenerateGroupItem(group);
                    if (addressBookGroupItemController != null)
                    {
                        groupIdAndGroupItemDictionary.Add(group.FriendGroupID, addressBookGroupItemController);
                        // SetAsFirstSibling puts each new item on top, so the order shown is the
                        // reverse of friendGroups. Groups A, B, C appear as C, B, A.
                        addressBookGroupItemController.transform.SetAsFirstSibling();
                        // The flag is added once per id and survives later clears, so a group's
                        // invited state persists across refreshes.
                        if (!groupIdAndGroupInvitedState.ContainsKey(group.FriendGroupID))
                        {
                            groupIdAndGroupInvitedState.Add(group.FriendGroupID, false);
                        }
                    }
                    else
                    {
                        Debug.LogError("[AddressBookGroupListController][DoGenerateGroupListCoroutine] Can't find item controller");
                    }
                }
            }

            // The callback runs before the scroll bar collider is resized. Anything it presses
            // already sees the complete set of items.
            completedCallback?.Invoke(groupInfo);

            if (groupListScrollBarBoxColliderSizeHelper != null)
            {
                groupListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        public void GenerateSearchResultGroupList(List<IFriendGroup> friendGroups, System.Action completedCallback)
        {
            // Same restart rule as the main list: once a search build has run, each new search
            // destroys the previous results before building the new ones.
            if (generateSearchResultCoroutine != null)
            {
                StopCoroutine(generateSearchResultCoroutine);
                ClearSearchResultGroupList();
            }
            generateSearchResultCoroutine = DoGenerateSearchResultGroupListCoroutine(friendGroups, completedCallback);
            StartCoroutine(generateSearchResultCoroutine);
        }

        private IEnumerator DoGenerateSearchResultGroupListCoroutine(List<IFriendGroup> friendGroups, System.Action completedCallback)
        {
            Debug.Log("[AddressBookGroupListController][DoGenerateSearchResultGroupListCoroutine]");
            foreach (IFriendGroup group in friendGroups)
            {
                yield return null;

                // Result items are parented to the search root and get the current keyword. They
                // go only into searchResultItemList, not the id dictionary, so list refreshes do
                // not press them again.
                AddressBookGroupItemController addressBookGroupItemController = GenerateGroupItem(group, groupSearchResultSpawnRoot, currentSearchKeyword);
                if (addressBookGroupItemController != null)
                {
                    searchResultItemList.Add(addressBookGroupItemController);
                }
                else
                {
                    Debug.LogError("[AddressBookGroupListController][DoGenerateSearchResultGroupListCoroutine] Can't find item controller");
                }
            }

            completedCallback?.Invoke();

            if (groupListScrollBarBoxColliderSizeHelper != null)
            {
                groupListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        private AddressBookGroupItemController GenerateGroupItem(IFriendGroup group, Transform targetParent = null, string searchKeyword = null)
        {
            AddressBookGroupItemController addressBookGroupItemController = null;
            GameObject groupItemGo = addressBookGroupListView.GenerateGroupItem(targetParent);
            if (groupItemGo != null)
            {
                // The object name holds the group name and the last five characters of the id, so
                // items can be told apart in the hierarchy. For an id of "abcdef123" the suffix is
                // "ef123"; ids of five characters or fewer are used whole.
                groupItemGo.name = "GroupItem_" + group.Name + "_" +  (group.FriendGroupID.Length > 5 ? group.FriendGroupID.Substring(group.FriendGroupID.Length - 5) : group.FriendGroupID);
                addressBookGroupItemController = groupItemGo.GetComponent<AddressBookGroupItemController>();
                if (addressBookGroupItemController != null)
                {
                    // Every item, whether in the main list or a search result, reports its
                    // selection to OnGroupSelected.
                    addressBookGroupItemController.selectedCallback = new Action<AddressBookGroupItemController>(OnGroupSelected);
                    addressBookGroupItemController.SetGroup(group, GroupItemMode.General, searchKeyword);
                }
            }

            return addressBookGroupItemController;
        }

        private void OnGroupSelected(AddressBookGroupItemController groupItem)
        {
            Debug.Log("[AddressBookGroupListController][OnGroupSelected]");
            // Call get group api to get users list.
            VRMeetingAddressBookDataManager addressBookDataManager = VRMeetingAddressBookDataManager.instance;
            long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            addressBookDataManager.GetFriendGroup(
                groupItem.GroupId,
                "vvh",
                requestTime,
                (FriendGraphSession session, long requestTime, IFriendGroupInfo response) =>
                {
                    Debug.Log("[AddressBookGroupListController][OnGroupSelected][OnGetGroupSuccess] Success. GroupName:" + SyncStringUtils.GetHideString(response.Name, 3));

                    // Callbacks and data from the previously shown group are cleared before the
                    // new ones are assigned, so the detail buttons act on this group only.
                    addressBookDetailAreaUsersListController.ClearCallbacks();
                    addressBookDetailAreaUsersListController.ResetData();
                    groupItem.SetGroup(response, GroupItemMode.General, null);
                    // Uses the item's values after SetGroup above, so the name, members and count
                    // come from the fresh response.
                    addressBookDetailAreaUsersListController.SetGroup(groupItem.GroupNoHighlightName, groupItem.GroupMembers, groupItem.GroupMemberCount);

                    addressBookDetailAreaUsersListController.EnableTopBackButton(false);
                    // All seven detail callbacks are reassigned on every selection. Handlers such
                    // as OnInviteBtnPress read currentSelectedGroupItem rather than a captured
                    // group.
                    addressBookDetailAreaUsersListController.inviteBtnPressCallback = new Action(OnInviteBtnPress);
                    addressBookDetailAreaUsersListController.cancelInviteBtnPressCallback = new Action(OnCancelInviteBtnPress);
                    addressBookDetailAreaUsersListController.messageBtnPressCallback = new Action(OnMessageBtnPress);
                    addressBookDetailAreaUsersListController.optionsMenuBtnPressCallback = new Action(OnOptionsMenuBtnPress);
                    addressBookDetailAreaUsersListController.optionsMenuEditCallback = new Action(OnOptionsMenuEditPress);
                    addressBookDetailAreaUsersListController.optionsMenuDeleteCallback = new Action<string>(OnOptionsMenuDeletePress);
                    addressBookDetailAreaUsersListController.SetFriendGroupId(groupItem.GroupId);
                    addressBookDetailAreaUsersListController.editGroupChatNameBtnPressCallback = new Action(OnEditGroupNameBtnPress);

                    // Selection state is committed only on success. A failed fetch leaves the
                    // previous group selected with its detail view in place.
                    currentSelectedGroupItem = groupItem;
                    currentSelectedGroupItemGroupId = groupItem.GroupId;
                    addressBookDetailAreaView.EnableUserListViewUI();
                    // Sets the invite buttons from the stored invited flag for this group, so a
                    // group invited earlier still shows Cancel if an invitation is live.
                    showInviteSentButton(currentSelectedGroupItem.GroupMembers);
                },
                (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                {
                    Debug.LogError("[AddressBookGroupListController][OnGroupSelected][OnGetGroupFail] Fail. GroupName: " + SyncStringUtils.GetHideString(targetGroupName, 3));
                    Debug.LogError("[AddressBookGroupListController][OnGroupSelected][OnGetGroupFail] Fail : " + errorResponse.errorType + ", " + errorResponse.Code + ", " + errorResponse.Msg);
                });
        }

        /// <summary>
        /// A group with no members leaves both invite buttons unchanged. This has to be called
        /// after currentSelectedGroupItem is set, because the flag is read through it.
        /// </summary>
        private void showInviteSentButton(List<IUserRelationship> groupMemberList)
        {
            if (groupMemberList.Count == 0)
            {
                return;
            }

            // Not invited: Invite is shown and Cancel hidden, with no lookup of pending
            // invitations.
            if (!groupIdAndGroupInvitedState[currentSelectedGroupItem.GroupId])
            {
                addressBookDetailAreaUsersListController.enableInviteButton(true);
                addressBookDetailAreaUsersListController.enableCancelInviteButton(false);
            }
            else
            {
                // Invited: the flag holds only while at least one member matches a pending
                // invitation that is still in the inviting state. A match compares the member's
                // IRI with the IRI converted from the invitee account.
                bool isPendingInvitation = false;
                List<InvitationData> mPendingInvitations = addressBookMultipleInviteController.getPendingInvitationData();
                if (mPendingInvitations != null)
                {
                    foreach (IUserRelationship relationship in groupMemberList)
                    {
                        foreach (InvitationData pendingInvitation in mPendingInvitations)
                        {
                            // Work is members times pending invitations, with one account-to-IRI
                            // conversion per comparison. The inner break and the outer check stop
                            // at the first match.
                            if (relationship.Iri == VRMeetingAddressBookDataManager.instance.GetUserIriByBRARIBEXAccount(pendingInvitation.inviteeAccount) &&
                                pendingInvitation.invitationState == InvitationData.InvitationState.inviting) {
                                isPendingInvitation = true;
                                break;
                            }
                        }

                        if (isPendingInvitation)
                        {
                            break;
                        }
                    }
                }
            
                if (isPendingInvitation)
                {
                    addressBookDetailAreaUsersListController.enableInviteButton(false);
                    addressBookDetailAreaUsersListController.enableCancelInviteButton(true);
                }
                else
                {
                    // No live invitation remains, so the flag is cleared here and the next call
                    // takes the uninvited branch above.
                    groupIdAndGroupInvitedState[currentSelectedGroupItem.GroupId] = false;
                    addressBookDetailAreaUsersListController.enableInviteButton(true);
                    addressBookDetailAreaUsersListController.enableCancelInviteButton(false);
                }
            }
        }

        /// <summary>
        /// Destroys item objects and empties the id map. groupIdAndGroupInvitedState and
        /// currentSelectedGroupItemGroupId are kept.
        /// </summary>
        private void ClearGroupList()
        {
            Debug.Log("[AddressBookGroupListController][ClearGroupList]");
            foreach (KeyValuePair<string, AddressBookGroupItemController> idAndItem in groupIdAndGroupItemDictionary)
            {
                Destroy(idAndItem.Value.gameObject);
            }

            groupIdAndGroupItemDictionary.Clear();
        }

        private void ClearSearchResultGroupList()
        {
            Debug.Log("[AddressBookGroupListController][ClearSearchResultGroupList]");
            foreach (AddressBookGroupItemController groupItem in searchResultItemList)
            {
                Destroy(groupItem.gameObject);
            }

            searchResultItemList.Clear();
        }

        #endregion

        //
        // Start A Group / Create Group Members.
        //
        #region Start A Group
        public void OnCreateGroupButtonPress()
        {
            Debug.Log("[AddressBookGroupListController][OnCreateGroupButtonPress]");
            // Switches Search to friend filtering and resets the friend keyword, so the first
            // search after opening is never treated as a repeat.
            currentGroupListActiveTab = GroupListActiveTab.CreateGroupFriendList;
            currentSearchFriendsKeyword = "";
            addressBookGroupListView.EnableStartAGroupUI();

            // Points the member list's Next button at the create flow. ShowEditGroupMemberUI
            // points the same callback at the edit flow, so whichever ran last decides what Next
            // does.
            addressBookDetailAreaEditChatMemberListController.NextButtonCallback = new Action<IChat, List<IUserRelationship>>(OnStartAGroupNextButtonPress);
            // Empties members chosen in an earlier create or edit session before the full friend
            // list is shown.
            addressBookDetailAreaEditChatMemberListController.ClearItems();

            addressBookDetailAreaView.DisableUserListViewUI();
            addressBookDetailAreaView.DisableContactDetailsViewUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForCreateChat();
            ShowFriendList(VRMeetingAddressBookDataManager.instance.FriendList);
        }

        public void DisableStartAGroupUI()
        {
            Debug.Log("[AddressBookGroupListController][DisableStartAGroupUI]");
            // Returns Search to group searching and restores the chat-width layout of the right
            // view.
            currentGroupListActiveTab = GroupListActiveTab.GroupList;
            addressBookGroupListView.DisableStartAGroupUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
        }

        /// <summary>
        /// Rebuilds all chooser rows from friends and highlights those already in the member list.
        /// searchKeyword is forwarded to each row's SetUser.
        /// </summary>
        private void ShowFriendList(List<IUserRelationship> friends, string searchKeyword = null)
        {
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController friendGameObject in friendGameObjectList)
                {
                    Destroy(friendGameObject.gameObject);
                }

                friendGameObjectList.Clear();
            }

            // The chosen members are copied once before the loop, so each row is compared with the
            // same set.
            List<IUserRelationship> selectedUsers = new List<IUserRelationship>();
            selectedUsers.AddRange(addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());

            foreach (IUserRelationship friend in friends)
            {
                GameObject friendGameObject = addressBookGroupListView.AddFriend(friend);
                if (friendGameObject != null)
                {
                    AddressBookContactChooseItemController friendController = friendGameObject.GetComponent<AddressBookContactChooseItemController>();
                    if (friendController != null)
                    {
                        friendController.selectedCallback = new Action<IUserRelationship>(OnUserSelected);
                        friendController.SetUser(friend, true, true, searchKeyword);
                        friendGameObjectList.Add(friendController);
                        foreach (IUserRelationship selectedUser in selectedUsers)
                        {
                            // Rows are matched to chosen members by PreferredUsername, not by
                            // object identity.
                            if (friend.PreferredUsername.Equals(selectedUser.PreferredUsername))
                            {
                                friendController.ShowSelectedBackground(true);
                                break;
                            }                      
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Edit-mode variant: it first seeds the member list with the group's current users, then
        /// builds a row for every friend and highlights those in groupUserList.
        /// </summary>
        private void ShowFriendList(List<IUserRelationship> friends, List<IUserRelationship> groupUserList)
        {
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController friendGameObject in friendGameObjectList)
                {
                    Destroy(friendGameObject.gameObject);
                }

                friendGameObjectList.Clear();
            }

            foreach (IUserRelationship user in groupUserList)
            {
                // Next is enabled once per seeded member. With an empty groupUserList its state is
                // not changed here.
                addressBookDetailAreaEditChatMemberListController.addGroupMember(user);
                addressBookGroupListView.SetCreateGroupNextButtonInteractable(true);
            }

            foreach (IUserRelationship friend in friends)
            {
                GameObject friendGameObject = addressBookGroupListView.AddFriend(friend);
                if (friendGameObject != null)
                {
                    AddressBookContactChooseItemController friendController = friendGameObject.GetComponent<AddressBookContactChooseItemController>();
                    if (friendController != null)
                    {
                        friendController.selectedCallback = new Action<IUserRelationship>(OnUserSelected);
                        friendController.SetUser(friend, true, true);
                        friendGameObjectList.Add(friendController);
                        foreach (IUserRelationship user in groupUserList)
                        {
                            if (friend.PreferredUsername.Equals(user.PreferredUsername))
                            {
                                friendController.ShowSelectedBackground(true);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a row that is not yet chosen is acted on, so tapping a chosen friend again adds
        /// nothing. If addGroupMember returns false, the row stays unhighlighted and Next keeps its
        /// state.
        /// </summary>
        private void OnUserSelected(IUserRelationship user)
        {
            Debug.Log("[AddressBookGroupListController][OnUserSelected] Select user " + SyncStringUtils.GetHideString(user.PreferredUsername, 3));
            foreach (AddressBookContactChooseItemController friendController in friendGameObjectList)
            {
                if (friendController.GetUserPreferredName() == user.PreferredUsername && !friendController.isUserChosen())
                {
                    if (!addressBookDetailAreaEditChatMemberListController.addGroupMember(user))
                    {
                        break;
                    }
                    friendController.ShowSelectedBackground(true);
                    addressBookGroupListView.SetCreateGroupNextButtonInteractable(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Unhighlights the first row with the same preferred username. Next is disabled only when
        /// getChatMemberCount already reads zero, so the member list has to drop the user before
        /// calling this.
        /// </summary>
        public void OnUserUnSelected(IUserRelationship user)
        {
            Debug.Log("[AddressBookGroupListController][OnUserUnSelected] Unselect user " + SyncStringUtils.GetHideString(user.PreferredUsername, 3));
            foreach (AddressBookContactChooseItemController friendController in friendGameObjectList)
            {
                if (friendController.GetUserPreferredName() == user.PreferredUsername)
                {
                    friendController.ShowSelectedBackground(false);
                    break;
                }
            }

            if (addressBookDetailAreaEditChatMemberListController.getChatMemberCount() == 0)
            {
                addressBookGroupListView.SetCreateGroupNextButtonInteractable(false);
            }
        }

        /// <summary>
        /// Builds a default name by joining member names with ", " under MAX_TAG_NAME_LENGTH, then
        /// opens the naming dialog with it. An empty selection does nothing.
        /// </summary>
        public void OnStartAGroupNextButtonPress(IChat theChat, List<IUserRelationship> selectedUsers)
        {
            if (selectedUsers.Count > 0)
            {
                targetGroupName = "";
                List<IUserRelationship> finalUsers = new List<IUserRelationship>();
                finalUsers.AddRange(selectedUsers);
                for (int index = 0; index < finalUsers.Count; index++)
                {
                    // The check counts one extra character for each name. Example with a cap of 30
                    // and names Alexander(9), Benjamin(8), Christopher(11): 0+9+1=10 gives
                    // "Alexander, " (11), then 11+8+1=20 gives 21 characters, then 21+11+1=33
                    // fails and the else branch runs.
                    if (targetGroupName.Length + finalUsers[index].Name.Length + 1 < MAX_TAG_NAME_LENGTH)
                    {
                        targetGroupName += finalUsers[index].Name + ((index + 1 < finalUsers.Count) ? ", " : "");
                    }
                    else
                    {
                        Debug.Log("[AddressBookGroupListController][OnStartAGroupNextButtonPress] group: " + targetGroupName + ", add: " + finalUsers[index].Name);
                        int exceedCharCount = (targetGroupName.Length + finalUsers[index].Name.Length) - MAX_TAG_NAME_LENGTH;
                        Debug.Log("[AddressBookGroupListController][OnStartAGroupNextButtonPress] exceed char count: " + exceedCharCount);
                        // Continuing the example: exceed = 21+11-30 = 2, so "Christoph" is
                        // appended and the name ends at 30. When the combined length is 29, exceed
                        // is -1, Math.Max turns it into 0 and the name is appended whole.
                        string newName = finalUsers[index].Name.Substring(0, finalUsers[index].Name.Length - Math.Max(0, exceedCharCount));
                        targetGroupName += newName;
                        // The loop stops after the shortened name, so later members are left out
                        // of the default name.
                        break;
                    }
                }
                // The dialog shows the composed name and enforces the same cap. OK goes to
                // OnGroupNamingOkButtonPress with the final text.
                addressBookDialogManager.OpenEditChatNameDialogDialog(
                    "STRING_AddressBook_Group_Dialog_Group_Create_Title",
                    "STRING_AddressBook_Group_Dialog_Group_Create_Message",
                    "STRING_AddressBook_Chat_Select_Members_Next_Btn",
                    "STRING_AddressBook_Chat_Dialog_Group_Create_Back_Btn",
                    "STRING_AddressBook_Chat_Edit_Group_Name_Exceed_Limit",
                    "STRING_AddressBook_Chat_Edit_Group_Name_Warning",
                    targetGroupName, 
                    MAX_TAG_NAME_LENGTH, 
                    OnGroupNamingOkButtonPress, 
                    OnGroupNamingCancelButtonPress);
            }
        }

        /// <summary>
        /// The dialog's text replaces the composed name. The view leaves create mode first; the
        /// member check below then guards only the request.
        /// </summary>
        public void OnGroupNamingOkButtonPress(string groupName)
        {
            targetGroupName = groupName;


            addressBookGroupListView.StartAGroupSuccessfulUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            List<IUserRelationship> selectedUsers = addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers();
            if (selectedUsers.Count <= 0)
            {
                Debug.LogError("[AddressBookGroupListController][OnGroupNamingOkButtonPress] User count unexpected.");
                return;
            }

            Debug.Log("[AddressBookGroupListController][OnGroupNamingOkButtonPress] GroupName:" + SyncStringUtils.GetHideString(targetGroupName, 3) + ", user counts:" + selectedUsers.Count);

            // Search returns to group searching even before the create request completes.
            currentGroupListActiveTab = GroupListActiveTab.GroupList;

            addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.GroupList);

            // The group is created from the members' IRIs, in the order they were chosen.
            string[] userIris = new string[selectedUsers.Count];
            for (int i = 0; i < selectedUsers.Count; i++)
            {
                userIris[i] = selectedUsers[i].Iri;
            }
            VRMeetingAddressBookDataManager addressBookDataManager = VRMeetingAddressBookDataManager.instance;
            long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            addressBookDataManager.CreateFriendGroup(
                targetGroupName,
                userIris,
                "vvh",
                requestTime,
                (FriendGraphSession session, long requestTime, IFriendGroupInfo response) =>
                {
                    Debug.Log("[AddressBookGroupListController][OnGroupNamingOkButtonPress] Success. GroupName:" + SyncStringUtils.GetHideString(targetGroupName, 3));
                    // On success the result UI is shown first, and the list refresh runs from its
                    // callback. The refresh receives the new group's info so
                    // OnGenerateGroupListCompleted presses it.
                    addressBookDetailAreaView.EnableCreateGroupChatRequestResultUI(() =>
                    {
                        UpdateGroupList(response);
                    });
                },
                (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                {
                    Debug.LogError("[AddressBookGroupListController][OnGroupNamingOkButtonPress] Fail. GroupName: " + SyncStringUtils.GetHideString(targetGroupName, 3));
                    Debug.LogError("[AddressBookGroupListController][OnGroupNamingOkButtonPress] Fail : " + errorResponse.errorType + ", " + errorResponse.Code + ", " + errorResponse.Msg);
                    // On failure the detail area is emptied and the list refreshed with no focus
                    // target. currentSelectedGroupItemGroupId is untouched, so the previously
                    // selected group is pressed again if it is still listed.
                    addressBookDetailAreaView.EnableEmptyGroupUI();
                    UpdateGroupList();
                });          
        }

        public void OnGroupNamingCancelButtonPress()
        {

        }

        /// <summary>
        /// Sends one invite to all members. The invited flag and the button swap happen only when
        /// the completion reports true; false leaves Invite showing.
        /// </summary>
        private void OnInviteBtnPress()
        {
            Debug.Log("[AddressBookGroupListController][OnInviteBtnPress]");
            if (currentSelectedGroupItem != null)
            {
                addressBookMultipleInviteController.inviteMultipleFriends(currentSelectedGroupItem.GroupMembers, true, (bool result) =>
                {
                    Debug.Log("[AddressBookGroupListController][OnInviteMultipleFriendsCompleted] " + result);
                    if (result)
                    {
                        groupIdAndGroupInvitedState[currentSelectedGroupItem.GroupId] = true;
                        addressBookDetailAreaUsersListController.enableInviteButton(false);
                        addressBookDetailAreaUsersListController.enableCancelInviteButton(true);
                    }
                });
            }
        }

        /// <summary>
        /// The buttons swap back immediately without waiting for a result. The invited flag is not
        /// cleared here; the RTM cancel callback or a later showInviteSentButton call that finds no
        /// inviting entry clears it.
        /// </summary>
        private void OnCancelInviteBtnPress()
        {
            Debug.Log("[AddressBookGroupListController][OnCancelInviteBtnPress]");
            if (currentSelectedGroupItem != null)
            {
                addressBookMultipleInviteController.CancelInvite(currentSelectedGroupItem.GroupMembers);
                addressBookDetailAreaUsersListController.enableInviteButton(true);
                addressBookDetailAreaUsersListController.enableCancelInviteButton(false);
            }
        }

        /// <summary>
        /// Asks the server for chats with the same members as the group. None leads to a confirm
        /// dialog that creates a chat. Any leads straight to the chat list's check.
        /// </summary>
        private void OnMessageBtnPress()
        {
            Debug.Log("[AddressBookGroupListController][OnMessageBtnPress]");
            if (currentSelectedGroupItem != null)
            {
                VRMeetingAddressBookDataManager addressBookDataManager = VRMeetingAddressBookDataManager.instance;
                long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                addressBookDataManager.GetGroupChatsListWithSameMembers(
                    currentSelectedGroupItem.GroupId,
                    requestTime,
                    (FriendGraphSession session, long requestTime, IDatas<IGroupChatInfo> responseDatas) =>
                    {
                        Debug.Log("[AddressBookGroupListController][OnMessageBtnPress][OnGetGroupChatsListWithSameMembersSuccess] Data count: " + responseDatas.Data.Count);
                        if (responseDatas.Data.Count == 0)
                        {
                            // Open dialog -> Create new chat room.
                            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                                "STRING_AddressBook_Group_Dialog_Chat_Create_Confirm_Title",
                                "",
                                "STRING_AddressBook_Group_Dialog_Chat_Create_Confirm_Message",
                                "",
                                "STRING_AddressBook_Group_Dialog_Chat_Create_Confirm_Create_Btn",
                                "",
                                "STRING_AddressBook_Group_Dialog_Chat_Create_Confirm_Cancel_Btn",
                                "", 
                                delegate ()
                                {
                                    Debug.Log("[AddressBookGroupListController][OnMessageBtnPress][OnCreateChatConfirm]");
                                    // The same event is raised in both branches before the group's
                                    // members are handed to the chat list controller. The new chat
                                    // takes the group's unhighlighted name.
                                    CommonComponent.EventBus.TriggerEvent(new PDSPanelAddressBookController.AddressBookCreateChatOnGroupDetailPressed());
                                    addressBookChatListController.createChatGroup(currentSelectedGroupItem.GroupNoHighlightName, currentSelectedGroupItem.GroupMembers);
                                },
                                delegate ()
                                {
                                    Debug.Log("[AddressBookGroupListController][OnMessageBtnPress][OnCreateChatCancel]");
                                });
                        }
                        else
                        {
                            // Returned chat names are only logged, masked. The chat list
                            // controller does its own matching from the member list.
                            foreach (IGroupChatInfo groupChat in responseDatas.Data)
                            {
                                Debug.Log("[AddressBookGroupListController][OnMessageBtnPress] " + SyncStringUtils.GetHideString(groupChat.Name, 3));
                            }
                            CommonComponent.EventBus.TriggerEvent(new PDSPanelAddressBookController.AddressBookCreateChatOnGroupDetailPressed());
                            addressBookChatListController.CheckChatGroupHasSameMembers(currentSelectedGroupItem.GroupMembers);
                        }
                    },
                    OnGetGroupChatsListWithSameMembersFail);
            }

            void OnGetGroupChatsListWithSameMembersFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookGroupListController][OnMessageBtnPress][OnGetGroupChatsListWithSameMembersFail] Msg = " + errorResponse.Msg);
            }
        }

        private void OnOptionsMenuBtnPress()
        {
            Debug.Log("[AddressBookGroupListController][OnOptionsMenuBtnPress]");
            // The detail controller opens the menu. Its Edit and Delete entries come back through
            // the callbacks assigned in OnGroupSelected.
            addressBookDetailAreaUsersListController.OnGroupDetailOptionsButtonPress();
        }

        private void OnOptionsMenuEditPress()
        {
            Debug.Log("[AddressBookGroupListController][OnOptionsMenuEditPress]");
            // The options menu is closed before the edit UI opens, so it does not stay over the
            // chooser.
            addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
            if (currentSelectedGroupItem != null)
            {
                ShowEditGroupMemberUI(currentSelectedGroupItem, currentSelectedGroupItem.GroupMembers);
            }
            else
            {
                Debug.LogError("[AddressBookGroupListController][OnOptionsMenuEditPress] group item null");
            }
        }

        private void OnOptionsMenuDeletePress(string groupId)
        {
            Debug.Log("[AddressBookGroupListController][OnOptionsMenuDeletePress]");
            addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
            // Deletion runs only after confirmation. Success and failure both reset the detail
            // area, forget the selected id and refresh, so only the log tells them apart.
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                "STRING_AddressBook_Group_Dialog_Delete_Group_Title",
                "",
                "STRING_AddressBook_Group_Dialog_Delete_Group_Message",
                "",
                "STRING_AddressBook_Group_Dialog_Delete_Group_Delete_Btn",
                "",
                "STRING_AddressBook_Group_Dialog_Delete_Group_Cancel_Btn",
                "",
                delegate () 
                {
                    Debug.Log("[AddressBookGroupListController][OnOptionsMenuDeletePress][OnDeleteGroupConfirm] confirm delete.");
                    VRMeetingAddressBookDataManager addressBookDataManager = VRMeetingAddressBookDataManager.instance;
                    long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    addressBookDataManager.RemoveFriendGroup(
                        groupId,
                        requestTime,
                        (FriendGraphSession session, long requestTime) =>
                        {
                            Debug.Log("[AddressBookGroupListController][OnOptionsMenuDeletePress][OnRemoveFriendGroupCompleted]");
                            addressBookDetailAreaView.EnableEmptyGroupUI();
                            // Clearing the id keeps OnGenerateGroupListCompleted from trying to
                            // press the removed group.
                            currentSelectedGroupItemGroupId = "";
                            UpdateGroupList();
                        },
                        (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                        {
                            Debug.LogError("[AddressBookGroupListController][OnOptionsMenuDeletePress][OnRemoveFriendGroupFailed] Msg = " + errorResponse.Msg);
                            addressBookDetailAreaView.EnableEmptyGroupUI();
                            currentSelectedGroupItemGroupId = "";
                            UpdateGroupList();
                        });
                },
                delegate ()
                {
                    Debug.Log("[AddressBookGroupListController][OnOptionsMenuDeletePress][OnDeleteGroupCancel] cancel delete");
                });
        }

        private void OnEditGroupNameBtnPress()
        {
            Debug.Log("[AddressBookGroupListController][OnEditGroupNameBtnPress]");

            // Opens the name dialog pre-filled with the unhighlighted group name. On success the
            // refresh presses the group again by its remembered id, which reloads it with the new
            // name.
            addressBookDialogManager.OpenEditChatNameDialogDialog(
                "STRING_AddressBook_Group_Dialog_Group_Edit_Name_Title",
                "",
                "STRING_AddressBook_Chat_Dialog_Group_Edit_Name_Save_Btn",
                "STRING_AddressBook_Chat_Dialog_Group_Create_Back_Btn",
                "STRING_AddressBook_Chat_Edit_Group_Name_Exceed_Limit",
                "STRING_AddressBook_Chat_Edit_Group_Name_Warning",
                currentSelectedGroupItem.GroupNoHighlightName,
                MAX_TAG_NAME_LENGTH,
                (string newGroupName) =>
                {
                    Debug.Log("[AddressBookGroupListController][OnGroupNamingSaveButtonPress] " + newGroupName + ".");
                    VRMeetingAddressBookDataManager.instance.RenameFriendGroup(
                        currentSelectedGroupItem.GroupId,
                        newGroupName,
                        "vvh",
                        DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                        (FriendGraphSession session, long requestTime, IFriendGroupInfo response) =>
                        {
                            Debug.Log("[AddressBookGroupListController][OnEditGroupNameBtnPress][OnEditGroupNameSuccess]");
                            UpdateGroupList();
                        },
                        (FriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                        {
                            Debug.LogError("[AddressBookGroupListController][OnEditGroupNameBtnPress][OnEditGroupNameFail] Msg = " + errorResponse.Msg);
                        });
                }, 
                OnGroupNamingCancelButtonPress);

            void OnGroupNamingCancelButtonPress()
            {
                Debug.Log("[AddressBookGroupListController][OnEditGroupNameBtnPress][OnGroupNamingCancelButtonPress] cancel pressed.");
            }
        }

        /// <summary>
        /// The parameter shadows the field of the same name; the only caller passes that field.
        /// Search switches to friend filtering with a cleared keyword.
        /// </summary>
        private void ShowEditGroupMemberUI(AddressBookGroupItemController currentSelectedGroupItem, List<IUserRelationship> groupUserList)
        {
            Debug.Log("[AddressBookGroupListController][ShowEditGroupMemberUI]");
            currentGroupListActiveTab = GroupListActiveTab.CreateGroupFriendList;
            currentSearchFriendsKeyword = "";
            addressBookDetailAreaView.DisableUserListViewUI();
            addressBookGroupListView.EnableStartAGroupUI();
            // The localized back-button text is passed through string.Format with the group's
            // unhighlighted name as its argument.
            addressBookGroupListView.setEditGroupBackButtonTitleText(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_Edit_Group_Back_Btn_Text"), currentSelectedGroupItem.GroupNoHighlightName));

            // Next now runs the edit diff instead of the create flow.
            addressBookDetailAreaEditChatMemberListController.NextButtonCallback = new Action<IChat, List<IUserRelationship>>(OnEditGroupNextButtonPress);
            // Members are cleared first, so ShowFriendList can seed exactly the group's current
            // users.
            addressBookDetailAreaEditChatMemberListController.ClearItems();

            addressBookDetailAreaView.changeRightViewLayoutWidthForCreateChat();
            ShowFriendList(VRMeetingAddressBookDataManager.instance.FriendList, groupUserList);
        }

        /// <summary>
        /// Compares members by PreferredUsername. For original {a, b, c} and edited {b, c, d}:
        /// removed is {a} and added is {d}.
        /// </summary>
        private void OnEditGroupNextButtonPress(IChat theCurrentChat, List<IUserRelationship> theEditedUsers)
        {
            List<IUserRelationship> originalUserList = new List<IUserRelationship>();
            originalUserList.AddRange(currentSelectedGroupItem.GroupMembers);

            List<IUserRelationship> removedMemberList = new List<IUserRelationship>();
            List<IUserRelationship> addedMemberList = new List<IUserRelationship>();

            // Get removed member list
            foreach (IUserRelationship originalUser in originalUserList)
            {
                if (!theEditedUsers.Exists(x => x.PreferredUsername == originalUser.PreferredUsername))
                {
                    removedMemberList.Add(originalUser);
                }
            }

            // Get added member list
            foreach (IUserRelationship editedUser in theEditedUsers)
            {
                if (!originalUserList.Exists(x => x.PreferredUsername == editedUser.PreferredUsername))
                {
                    addedMemberList.Add(editedUser);
                }
            }

            // With no difference, the edit UI closes and the group is pressed again, with no
            // dialog or server call.
            if (removedMemberList.Count > 0 || addedMemberList.Count > 0)
            {
                addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                    "STRING_AddressBook_Chat_Dialog_Group_Select_Members_Confirm_Title",
                    "",
                    "STRING_AddressBook_Chat_Dialog_Group_Select_Members_Confirm_Message",
                    "",
                    "STRING_AddressBook_Chat_Dialog_Group_Select_Members_Confirm_Save_Btn",
                    "",
                    "STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Cancel_Btn",
                    "",
                    delegate () {
                        Debug.Log("[AddressBookGroupListController][OnEditGroupMembersConfirm] confirm edit.");
                        editGroupMembers(removedMemberList, addedMemberList);
                    },
                    delegate ()
                    {
                        Debug.Log("[AddressBookGroupListController][OnEditGroupMembersCancel] cancel edit");
                    });
            }
            else
            {
                addressBookGroupListView.StartAGroupSuccessfulUI();
                addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                currentSelectedGroupItem.OnGroupPressed();
            }
        }

        /// <summary>
        /// Removals go first. When both lists are non-empty, the add request is sent only from the
        /// removal's success callback, so the two calls never run at once.
        /// </summary>
        private void editGroupMembers(List<IUserRelationship> removedMemberList, List<IUserRelationship> addedMemberList)
        {

            if (removedMemberList.Count > 0)
            {
                editGroupRemoveMembers(removedMemberList, addedMemberList);
            }
            else if (addedMemberList.Count > 0)
            {
                editGroupAddMembers(addedMemberList);
            }
        }

        private void editGroupRemoveMembers(List<IUserRelationship> removedMemberList, List<IUserRelationship> addedMemberList)
        {
            string[] removedMemberIri = new string[removedMemberList.Count];
            for (int i = 0; i < removedMemberList.Count; i++)
            {
                removedMemberIri[i] = removedMemberList[i].Iri;
            }

            VRMeetingAddressBookDataManager addressBookDataManager = VRMeetingAddressBookDataManager.instance;
            long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            addressBookDataManager.RemoveFriendGroupMembers(
                currentSelectedGroupItem.GroupId,
                removedMemberIri,
                requestTime,
                (FriendGraphSession session, long requestTime, IGroupChatMemberResponse responseDatas) =>
                {
                    Debug.Log("[AddressBookGroupListController][editGroupRemoveMembers][OnRemoveFriendGroupMembersSuccess] " + responseDatas.Success.Count);
                    // Additions are sent only after the removal succeeds. With nothing to add, the
                    // edit UI closes and the list refreshes here.
                    if (addedMemberList.Count > 0)
                    {
                        editGroupAddMembers(addedMemberList);
                    }
                    else
                    {
                        addressBookGroupListView.StartAGroupSuccessfulUI();
                        addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                        UpdateGroupList();
                    }
                },
                OnRemoveFriendGroupMembersFail);

            // A failed removal is only logged, so any pending additions are not sent.
            void OnRemoveFriendGroupMembersFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookGroupListController][editGroupMembers][OnRemoveFriendGroupMembersFail] Msg = " + errorResponse.Msg);
            }
        }

        private void editGroupAddMembers(List<IUserRelationship> addedMemberList)
        {
            string[] addedMemeberIri = new string[addedMemberList.Count];
            for (int i = 0; i < addedMemberList.Count; i++)
            {
                addedMemeberIri[i] = addedMemberList[i].Iri;
            }
            VRMeetingAddressBookDataManager addressBookDataManager = VRMeetingAddressBookDataManager.instance;
            long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            // A successful addition closes the edit UI and refreshes. The refresh presses the
            // group again by currentSelectedGroupItemGroupId.
            addressBookDataManager.AddFriendGroupMembers(
                currentSelectedGroupItem.GroupId,
                addedMemeberIri,
                requestTime,
                (FriendGraphSession session, long requestTime, IGroupChatMemberResponse responseDatas) =>
                {
                    Debug.Log("[AddressBookGroupListController][editGroupAddMembers][OnAddFriendGroupMembersSuccess] " + responseDatas.Success.Count);
                    addressBookGroupListView.StartAGroupSuccessfulUI();
                    addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                    UpdateGroupList();
                },
                OnAddFriendGroupMembersFail);

            void OnAddFriendGroupMembersFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookGroupListController][editGroupMembers][OnAddFriendGroupMembersFail] Msg = " + errorResponse.Msg);
            }
        }
        #endregion

        //
        // Search 
        //
        #region Search

        public void Search(string keyword)
        {
            // Dispatches on the static mode: the group list searches groups on the server, and
            // create mode filters friends locally.
            if (currentGroupListActiveTab == GroupListActiveTab.GroupList)
            {
                SearchGroups(keyword);
            }
            else if (currentGroupListActiveTab == GroupListActiveTab.CreateGroupFriendList)
            {
                SearchFriends(keyword);
            }
            
        }

        public bool isStartAGroupMode()
        {
            // True in both chooser states, with or without a friend filter applied.
            return currentGroupListActiveTab == GroupListActiveTab.CreateGroupFriendList || currentGroupListActiveTab == GroupListActiveTab.SearchFriendInCreateGroup;
        }

        public void OnSearchBarCloseButtonPress()
        {
            // Acts only while a friend filter is applied. It returns to create mode with the full
            // friend list, highlights the chosen members again and re-enables Next if any remain.
            if (currentGroupListActiveTab == GroupListActiveTab.SearchFriendInCreateGroup)
            {
                Debug.Log("AddressBookGroupListController][OnSearchBarCloseButtonPress] In SearchFriendInCreateGroup, do SearchBarCloseButtonPress action.");

                currentGroupListActiveTab = GroupListActiveTab.CreateGroupFriendList;
                currentSearchFriendsKeyword = "";
                addressBookGroupListView.EnableStartAGroupUI();

                // Next is pointed at the create flow here, whichever flow opened the chooser.
                addressBookDetailAreaEditChatMemberListController.NextButtonCallback = new Action<IChat, List<IUserRelationship>>(OnStartAGroupNextButtonPress);

                addressBookDetailAreaView.changeRightViewLayoutWidthForCreateChat();
                List<IUserRelationship> selectedUsers = new List<IUserRelationship>();
                selectedUsers.AddRange(addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
                List<IUserRelationship> friends = new List<IUserRelationship>();
                friends.AddRange(VRMeetingAddressBookDataManager.instance.FriendList);

                // Same rebuild as the keyword-free ShowFriendList: old rows are destroyed, then
                // one row is made per friend and chosen members are highlighted by preferred
                // username.
                if (friendGameObjectList != null && friendGameObjectList.Count > 0)
                {
                    foreach (AddressBookContactChooseItemController friendGameObject in friendGameObjectList)
                    {
                        Destroy(friendGameObject.gameObject);
                    }

                    friendGameObjectList.Clear();
                }

                foreach (IUserRelationship friend in friends)
                {
                    GameObject friendGameObject = addressBookGroupListView.AddFriend(friend);
                    if (friendGameObject != null)
                    {
                        AddressBookContactChooseItemController friendController = friendGameObject.GetComponent<AddressBookContactChooseItemController>();
                        if (friendController != null)
                        {
                            friendController.selectedCallback = new Action<IUserRelationship>(OnUserSelected);
                            friendController.SetUser(friend, true, true);
                            friendGameObjectList.Add(friendController);
                            foreach (IUserRelationship selectedUser in selectedUsers)
                            {
                                if (friend.PreferredUsername.Equals(selectedUser.PreferredUsername))
                                {
                                    friendController.ShowSelectedBackground(true);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Next is only enabled here, never disabled, so with no members it keeps its
                // current state.
                if (addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers().Count > 0)
                {
                    addressBookGroupListView.SetCreateGroupNextButtonInteractable(true);
                }
            }
        }

        public void SearchGroups(string keyword)
        {
            Debug.Log("[AddressBookGroupListController][SearchGroups] " + SyncStringUtils.GetHideString(keyword, 3));
            // A repeat of the stored keyword is ignored. Since the stored keyword is reset to
            // empty, an empty keyword right after EnableGroupList also returns here.
            if (currentSearchKeyword == keyword)
            {
                Debug.LogError("[AddressBookGroupListController][SearchGroups] Same keyword.");
                return;
            }

            // Short keywords such as "a", or a lone newline, fall back to the group list. This
            // happens only when the view reports the list UI visible but not in its default view;
            // otherwise nothing changes.
            if (string.IsNullOrEmpty(keyword) || keyword.Length < minSearchCharNumber || keyword == "" || keyword == "\n")
            {
                if (addressBookGroupListView.IsGroupListUiVisible() && !addressBookGroupListView.IsDefaultGroupViewVisible())
                {
                    EnableGroupList();
                }
            }
            else
            {
                addressBookGroupListView.EnableListLoadingUI(); 
                addressBookGroupListView.SetEmptyGroupListUI(false);

                // Stored before the request is sent, so submitting the same keyword while it is
                // pending is ignored.
                currentSearchKeyword = keyword;

                VRMeetingAddressBookDataManager addressBookDataManager = VRMeetingAddressBookDataManager.instance;
                long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                addressBookDataManager.SearchFriendGroup(
                    keyword,
                    "vvh",
                    requestTime,
                    (FriendGraphSession session, long requestTime, IDatas<IFriendGroup> responseDatas) =>
                    {                     
                        Debug.Log("[AddressBookGroupListController][SearchGroups][OnSearchFriendGroupSuccess] Data count: " + responseDatas.Data.Count);
                        // No match fills both the detail area and the list with their empty-result
                        // views.
                        if (responseDatas.Data.Count == 0)
                        {
                            addressBookDetailAreaView.EnableEmptyGroupSearchResultsUI();
                            addressBookGroupListView.ShowSearchGroupEmptyResultsUI();
                        }
                        else
                        {
                            // Results are built one per frame and completed through
                            // OnGenerateSearchResultGroupListCompleted, which presses the first
                            // result.
                            GenerateSearchResultGroupList(responseDatas.Data, OnGenerateSearchResultGroupListCompleted);
                        }
                    },
                    OnSearchFriendGroupFail);

                void OnSearchFriendGroupFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                {
                    Debug.LogError("[AddressBookGroupListController][SearchGroups][OnSearchFriendGroupFail]  Msg=" + errorResponse.Msg);
                    // The stored keyword is cleared so the same keyword can be retried after a
                    // failure.
                    currentSearchKeyword = "";
                    addressBookGroupListView.EnableGroupListUI();
                }
            }
        }

        public void SearchFriends(string keyword)
        {
            // An empty keyword or a lone newline is only logged; the rows and the mode stay as
            // they are.
            if (string.IsNullOrEmpty(keyword) || keyword == "\n")
            {
                Debug.Log("[AddressBookGroupListController][SearchFriends] Search keyword is empty. Display firend list.");
            }
            else
            {
                // The mode switches to the filtered state even when the keyword repeats.
                currentGroupListActiveTab = GroupListActiveTab.SearchFriendInCreateGroup;
                if (currentSearchFriendsKeyword != keyword)
                {
                    addressBookGroupListView.EnableListLoadingUI();
                    currentSearchFriendsKeyword = keyword;

                    List<IUserRelationship> friends = new List<IUserRelationship>();
                    friends.AddRange(VRMeetingAddressBookDataManager.instance.FriendList);
                    // A copy of the friend list is passed because the filter overwrites the list
                    // it receives.
                    FilterFriendsByKeyword(keyword, friends, OnGeneratePurposeFriendListCompleted);
                }
                else
                {
                    Debug.LogError("[AddressBookGroupListController][SearchFriends] Same keyword.");
                }
            }
        }

        private void OnGeneratePurposeFriendListCompleted(List<IUserRelationship> friends)
        {
            // Rows are rebuilt from the filtered friends with the keyword forwarded to each row,
            // then the chooser view is shown again over the loading UI.
            ShowFriendList(friends, currentSearchFriendsKeyword);
            addressBookGroupListView.EnableStartAGroupUI();

            if (addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers().Count > 0)
            {
                addressBookGroupListView.SetCreateGroupNextButtonInteractable(true);
            }
        }

        public void FilterFriendsByKeyword(string keyword, List<IUserRelationship> friends, System.Action<List<IUserRelationship>> completedCallback)
        {
            Debug.Log("[AddressBookGroupListController][FilterFriendsByKeyword]: " + keyword);
            // Stops the previous filter so only the latest keyword's callback fires. The filter
            // creates no objects, so nothing needs cleaning up.
            if (generateFilterFriendListByKeywordCoroutine != null)
            {
                StopCoroutine(generateFilterFriendListByKeywordCoroutine);
            }
            generateFilterFriendListByKeywordCoroutine = DoGenerateFriendListFilterByKeywordCoroutine(keyword, friends, completedCallback);
            StartCoroutine(generateFilterFriendListByKeywordCoroutine);
        }

        private IEnumerator DoGenerateFriendListFilterByKeywordCoroutine(string keyword, List<IUserRelationship> friends, System.Action<List<IUserRelationship>> completedCallback)
        {
            // Waits one frame so the loading UI enabled by SearchFriends can render before
            // filtering.
            yield return null;

            List<IUserRelationship> filterdFriends = new List<IUserRelationship>();
            foreach (IUserRelationship friend in friends)
            {
                // Case-insensitive substring match on either Name or PreferredUsername. "al"
                // matches both "Alice" and "sally".
                if (friend.Name.ToLower().Contains(keyword.ToLower()) || friend.PreferredUsername.ToLower().Contains(keyword.ToLower()))
                {
                    filterdFriends.Add(friend);
                }
            }

            // Sorted by Name using string.CompareTo, which orders by the current culture.
            filterdFriends.Sort((x, y) => x.Name.CompareTo(y.Name));

            // The input list is overwritten in place with the results, which is why callers pass a
            // copy rather than FriendList itself.
            friends.Clear();
            friends.AddRange(filterdFriends);

            completedCallback?.Invoke(friends);
        }

        #endregion

        #region Util
        /// <summary>
        /// Returns the friend whose IRI matches the invitee account, or null when none does. The
        /// account is converted to an IRI on every iteration.
        /// </summary>
        private IUserRelationship getMultipleInviteEventUser(String inviteeAccount)
        {
            IUserRelationship user = null;
            foreach (IUserRelationship userRel in VRMeetingAddressBookDataManager.instance.FriendList)
            {
                if (userRel.Iri == VRMeetingAddressBookDataManager.instance.GetUserIriByBRARIBEXAccount(inviteeAccount))
                {
                    user = userRel;
                    break;
                }
            }

            return user;
        }

        private void SetGameObjectActive(Transform targetTrans, bool value)
        {
            // Skips a null transform and calls SetActive only when the state actually changes.
            if (targetTrans != null && targetTrans.gameObject.activeSelf != value)
            {
                targetTrans.gameObject.SetActive(value);
            }
        }

        #endregion
        /// <summary>
        /// Modes of the left pane: friend chooser with a keyword filter applied, friend chooser for
        /// creating or editing a group, and the plain group list.
        /// </summary>
        public enum GroupListActiveTab
        {
            SearchFriendInCreateGroup,
            CreateGroupFriendList,
            GroupList
        }
    }
}
