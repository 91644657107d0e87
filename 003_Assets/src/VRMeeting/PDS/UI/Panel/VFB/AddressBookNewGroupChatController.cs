/*
 * Drives the address-book page where members of the user's organization are picked, either to
 * start a new group chat or to change the members of an existing group or session chat. Both entry
 * points fetch the org member list through the community manager, build one selectable row per
 * member in the view, and pass each tick or untick to the edit-member-list controller, which holds
 * the selection. A search-bar keyword filters the cached org list in a coroutine and rebuilds the
 * rows, re-ticking whoever is already selected, and closing the search restores the full list. The
 * next button either opens an existing group chat with the same members or creates a new one. In
 * edit mode the selection is instead diffed against the chat's original members and sent as add
 * and remove requests, and session chats also trigger reminder emails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FriendGraph;
using FriendGraph.Model;
using FriendGraph.Business;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.BusinessCommunity;
using VRMeeting.AddressBook;
using VRMeetingData;
using VRMeeting;
using UnityEngine.Apple.ReplayKit;
using Com.Penfitting.EmojiToolkit;
using VRMeeting.Localization;
using System.Linq;
using static VRMeeting.PDS.UI.Panel.VFB.AddressBookContactChooseItemController;
using VRMeeting.Altatro.DynamicSession;
using ErrorResponse = FriendGraph.ErrorResponse;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookNewGroupChatController : MonoBehaviour
    {
        // Start: UI ===
        [SerializeField]
        private AddressBookNewGroupChatView addressBookNewGroupChatView;
        /// <summary>
        /// Holds the current selection. Rows add and remove members here, and its next button hands
        /// the selection back through NextButtonCallback, which is set to the create handler or the
        /// edit handler depending on how the page was opened.
        /// </summary>
        [SerializeField]
        private AddressBookDetailAreaEditChatMemberListController addressBookDetailAreaEditChatMemberListController;
        [SerializeField]
        private AddressBookDialogManager addressBookDialogManager;
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField]
        private AddressBookDetailAreaRsrChatController addressBookDetailAreaRsrChatController;
        [SerializeField]
        private AddressBookChatListController addressBookChatListController;

        [SerializeField]
        private AddressBookSearchBarController addressBookSearchBarController;
        // End: UI ===

        private List<AddressBookContactChooseItemController> friendGameObjectList = new List<AddressBookContactChooseItemController>();

        // Start: store members after RetrieveOrgMembers finished ===
        private string targetGroupChatName = "";
        // let all the chats can be accessed by target group name which will be passed after key-value pair been create.
        // key: targetIri, value: AddressBookChatItemController (prefab)
        private Dictionary<string, AddressBookChatItemController> iriAndChatItemDictionary = new Dictionary<string, AddressBookChatItemController>();

        // Start: search members
        private string currentSearchMembersKeyword = "";
        /// <summary>
        /// Full org member list from the last retrieval. Searches filter it, closing the search
        /// redraws from it, and session emails read addresses from it. It is appended to rather
        /// than replaced, so the entry points clear it before fetching.
        /// </summary>
        private List<IBusinessUser> storedMembers = new List<IBusinessUser>();
        /// <summary>
        /// Handle of the running duplicate-group check, kept so that a new check can stop the
        /// previous one before it calls back.
        /// </summary>
        private IEnumerator checkChatGroupHasSameMembersCoroutine;
        // Add members
        private List<IBusinessUser> storedGroupOriginalMembers = new List<IBusinessUser>(); // store the original member list
        // End: search members

        private const int MAX_TAG_NAME_LENGTH = 30;

        /// <summary>
        /// Decides how SetCreateChatGroupNextButtonInteractable treats a selection of one member:
        /// create mode honours the requested state, and edit mode keeps the button enabled.
        /// </summary>
        public enum OrgListType
        {
            CreateGroupChat,
            EditGroupChat,
        }
        private OrgListType currentOrgListType;
        /// <summary>
        /// Session id passed in by EnableEditGroupChatMembersUI, and -1 until then. The session add
        /// and remove requests are keyed by it, and it also picks the action name that
        /// SendReminderEmails sends.
        /// </summary>
        private long theCurrentSessionChatId = -1;

        #region event

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        // Start: UI callback ===
        public void OnStartAGroupChatButtonPress()
        {
            // Resets the page for creating a chat. The next button is bound to the create flow and
            // the selection is emptied. The keyword and cached members are also cleared, so
            // results from an earlier visit do not pile up in storedMembers before the org list is
            // fetched again.
            Debug.Log("[AddressBookNewGroupChatController][OnStartAGroupChatButtonPress]");
            addressBookNewGroupChatView.EnableStartAGroupChatUI();
            addressBookDetailAreaEditChatMemberListController.ChangeNextButtonText("STRING_AddressBook_Chat_Select_Members_Next_Btn");
            addressBookDetailAreaEditChatMemberListController.NextButtonCallback = new System.Action<IBusinessChat, List<IBusinessUser>>(this.OnStartAGroupChatNextButtonPress);
            addressBookDetailAreaEditChatMemberListController.ClearItems();
            addressBookSearchBarController.SetSearchBar("STRING_AddressBook2_Chat_Create_Group_Search_Field_Hint",
                OnSearchBarSearchButtonClick,
                OnSearchBarCloseButtonClick);
            currentSearchMembersKeyword = "";
            storedMembers.Clear();
            ShowOrgMembersList();
        }

        /// <summary>
        /// Submit handler registered by both entry points. The empty-search message is hidden
        /// before filtering, so only a new empty result shows it again.
        /// </summary>
        public void OnSearchBarSearchButtonClick(string val)
        {
            Debug.Log("[AddressBookNewGroupChatController][OnSearchBarSearchButtonClick] " + val);

            addressBookNewGroupChatView.EnableEmptySearchUI(false);
            SearchMembers(val);
        }
        /// <summary>
        /// Close handler for the search bar. It hides the empty-search message and restores the
        /// unfiltered list.
        /// </summary>
        public void OnSearchBarCloseButtonClick()
        {
            Debug.Log("[AddressBookNewGroupChatController][OnSearchBarCloseButtonClick]");
            addressBookNewGroupChatView.EnableEmptySearchUI(false);
            handleSearchBarCloseButtonClick();
        }
        // End: UI callback ===

        public void ShowOrgMembersList()
        {
            // Shows the loading state and requests the members of the signed-in user's org, and
            // the result arrives in OnRetrieveOrgMembersCompleted or OnRetrieveOrgMembersFailed.
            // Setting the list type here makes the next-button rules follow create mode.
            Debug.Log("[AddressBookNewGroupChatController][ShowOrgMembersList]");
            addressBookNewGroupChatView.EnableListLoadingUI(true);
            currentOrgListType = OrgListType.CreateGroupChat;
            VRMeetingVFBCommunityManager.instance.RetrieveOrgMembers(
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId,
                OnRetrieveOrgMembersCompleted,
                OnRetrieveOrgMembersFailed);
        }

        /// <summary>
        /// Builds one selectable row per returned member. An empty result only hides the loading
        /// state and leaves any old rows in place. The old rows are destroyed before the page check
        /// below, so a late response that the check then discards still clears them.
        /// </summary>
        private void OnRetrieveOrgMembersCompleted(List<IBusinessUser> members)
        {
            Debug.Log(string.Format("[AddressBookNewGroupChatController][OnRetrieveOrgMembersCompleted] members count: {0}", members.Count));
            if (members.Count == 0)
            {
                addressBookNewGroupChatView.EnableListLoadingUI(false);
                return;
            }
            // Rows from an earlier list are destroyed and forgotten before new ones are made,
            // because every lookup by Iri in this class walks friendGameObjectList.
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList)
                {
                    Destroy(item.gameObject);
                }
                friendGameObjectList.Clear();
            }
            // Start : Add to prevent user change page when loading data
            if (!PDSPanelAddressBookController.isChatPage(PDSPanelAddressBookController.ActiveChatPage.ChatNewChatGroup))
            {
                // The request is asynchronous, so the user may have left the new-group page before
                // it answers. In that case the list is dropped and the page UI switched off
                // instead of drawing into a page that is no longer shown.
                addressBookNewGroupChatView.EnableListLoadingUI(false);
                addressBookNewGroupChatView.DisableStartAGroupChatUI();
                return;
            }
            // End: Add to prevent user change page when loading data

            storedMembers.AddRange(members);

            // The count shown is that of the fetched list, which is the same list stored for
            // searching.
            addressBookNewGroupChatView.SetOrgMembersNumbersText(members.Count);
            foreach (IBusinessUser orgMember in members)
            {
                // AddFriend may return null, and a row without the choose-item component is
                // skipped, so the row list can be shorter than the member list.
                GameObject frendGameObject = addressBookNewGroupChatView.AddFriend(orgMember);
                if (frendGameObject != null)
                {
                    frendGameObject.name = "ContactItem_" + orgMember.Name;
                    AddressBookContactChooseItemController addressBookFriendItemScript = frendGameObject.GetComponent<AddressBookContactChooseItemController>();
                    if (addressBookFriendItemScript != null)
                    {
                        // Both callbacks route row toggles back to this controller. A tick adds
                        // the member to the selection, and an untick removes them unless it is the
                        // user's own row.
                        addressBookFriendItemScript.selectedCallback = new System.Action<IBusinessUser>(this.OnUserSelected);
                        addressBookFriendItemScript.deselectedCallback = new System.Action<IBusinessUser>(this.OnUserUnSelected);
                        addressBookFriendItemScript.SetUser(orgMember, true, true);
                        friendGameObjectList.Add(addressBookFriendItemScript);

                        // The user's own row starts ticked and the user is put straight into the
                        // selection, so a new group always starts out containing its creator.
                        // OnUserUnSelected re-ticks this row if it is clicked off.
                        if (orgMember.Iri == VRMeetingVFBCommunityManager.instance.Me.Iri)
                        {
                            addressBookFriendItemScript.setCheckedButton();
                            addressBookDetailAreaEditChatMemberListController.addChatMember(orgMember);
                        }
                    }
                }
            }
            addressBookNewGroupChatView.EnableListLoadingUI(false);
        }

        /// <summary>
        /// A failed retrieval only clears the loading state and logs the message. The list keeps
        /// whatever rows it already had.
        /// </summary>
        private void OnRetrieveOrgMembersFailed(ErrorResponse errorResponse)
        {
            addressBookNewGroupChatView.EnableListLoadingUI(false);
            Debug.LogError("[AddressBookNewGroupChatController][OnRetrieveOrgMembersFailed] " + errorResponse.Msg);
        }

        // Start: Edit chat group members
        public void EnableEditGroupChatMembersUI(IBusinessChat theCurrentChat, long theSessionChatId)
        {
            // Reuses the member-picking page for an existing chat. The back button shows the
            // chat's name, and the next button becomes a confirm button bound to
            // OnEditChatGroupMembersUpdateButtonPress. The chat is handed to the member list
            // controller before its items are cleared.
            addressBookNewGroupChatView.EnableStartAGroupChatUI();
            addressBookNewGroupChatView.ChangeBackButtonTitleText(theCurrentChat.Name);
            addressBookDetailAreaEditChatMemberListController.ChangeNextButtonText("STRING_AddressBook2_Chat_Group_Edit_Members_Confirm_Btn");
            addressBookDetailAreaEditChatMemberListController.NextButtonCallback = new System.Action<IBusinessChat, List<IBusinessUser>>(this.OnEditChatGroupMembersUpdateButtonPress);
            addressBookDetailAreaEditChatMemberListController.SetChat(theCurrentChat);
            addressBookDetailAreaEditChatMemberListController.ClearItems();
            addressBookSearchBarController.SetSearchBar("STRING_AddressBook2_Chat_Create_Group_Search_Field_Hint",
                OnSearchBarSearchButtonClick,
                OnSearchBarCloseButtonClick);
            currentSearchMembersKeyword = "";
            storedMembers.Clear();
            // Kept for the session add and remove requests and for the email action that run
            // later, when the edit is confirmed.
            theCurrentSessionChatId = theSessionChatId;

            addressBookNewGroupChatView.EnableListLoadingUI(true);
            // Edit mode changes the next-button rule so that confirming stays possible when only
            // one member remains selected.
            currentOrgListType = OrgListType.EditGroupChat;
            // Two requests run in sequence: first the org members, then the chat's members, and
            // the list is drawn only when both have answered. Only the first request is given a
            // failure callback, and it clears the loading state.
            VRMeetingVFBCommunityManager.instance.RetrieveOrgMembers(
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId,
                (List<IBusinessUser> members) =>
                {
                    Debug.Log(string.Format("[AddressBookNewGroupChatController][OnRetrieveOrgMembersCompleted] members count: {0}", members.Count));
                    if (members.Count == 0)
                    {
                        addressBookNewGroupChatView.EnableListLoadingUI(false);
                        return;
                    }
                    VRMeetingVFBCommunityManager.instance.GetGroupChatAllMembers(
                        theCurrentChat,
                        (IBusinessChat theChat, List<IBusinessUser> iUserList) =>
                        {
                            Debug.Log("[AddressBookNewGroupChatController][OnGetGroupChatAllMembersComplete] chatIri:" + theChat.TargetIri);
                            // When the member request returns an empty list, the chat object's own
                            // member data is used instead. Either way, that list becomes
                            // storedGroupOriginalMembers, the baseline that updateGroupChatMembers
                            // and updateSessionChatMembers diff against.
                            if (iUserList.Count == 0)
                            {
                                Debug.Log(string.Format("[AddressBookNewGroupChatController][OnGetGroupChatAllMembersComplete] Does not get the chat members. It has {0}", theChat.Member.Total));
                                List<IBusinessUser> tempOrgMembers = new List<IBusinessUser>();
                                tempOrgMembers.AddRange(theChat.Member.Data);
                                storedGroupOriginalMembers.Clear();
                                storedGroupOriginalMembers.AddRange(tempOrgMembers);
                                this.ShowEditOrgMembersList(members, tempOrgMembers);
                            }
                            else
                            {
                                storedGroupOriginalMembers.Clear();
                                storedGroupOriginalMembers.AddRange(iUserList);
                                this.ShowEditOrgMembersList(members, iUserList);
                            }
                        }
                        );
                },
                (ErrorResponse errorResponse) =>
                {
                    addressBookNewGroupChatView.EnableListLoadingUI(false);
                    Debug.LogError("[AddressBookNewGroupChatController][OnFailed] " + errorResponse.Msg);
                }
                );
        }

        /// <summary>
        /// Draws the edit list: a row for every org member, ticked when the member is already in
        /// the chat, with the chat's members loaded into the selection. The user's own entry is
        /// handed to the member list first and then skipped in the loop, whatever its position in
        /// the chat list. The next button is enabled up front because an existing chat already has
        /// members to confirm.
        /// </summary>
        private void ShowEditOrgMembersList(List<IBusinessUser> members, List<IBusinessUser> groupUserList)
        {
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList)
                {
                    Destroy(item.gameObject);
                }
                friendGameObjectList.Clear();
            }
            // Start : Add to prevent user change page when loading data

            if (!PDSPanelAddressBookController.isChatPage(PDSPanelAddressBookController.ActiveChatPage.ChatNewChatGroup))
            {
                // Same guard as in OnRetrieveOrgMembersCompleted: a response that arrives after
                // the user has left the page is dropped.
                addressBookNewGroupChatView.EnableListLoadingUI(false);
                addressBookNewGroupChatView.DisableStartAGroupChatUI();
                return;
            }
            // End: Add to prevent user change page when loading data

            storedMembers.AddRange(members);

            // The user is found by matching Iri against the community manager's Me. If the user is
            // not in the chat's list, nobody is added ahead of the others.
            IBusinessUser myself = groupUserList.Find((IBusinessUser user) => { return user.Iri == VRMeetingVFBCommunityManager.instance.Me.Iri; });
            if (myself != null)
            {
                addressBookDetailAreaEditChatMemberListController.addChatMember(myself);
            }
            foreach (IBusinessUser user in groupUserList)
            {
                if (user.Iri != VRMeetingVFBCommunityManager.instance.Me.Iri)
                {
                    addressBookDetailAreaEditChatMemberListController.addChatMember(user);
                }
            }
            // In edit mode this passes through SetCreateChatGroupNextButtonInteractable, which
            // yields an enabled button here for any selection size.
            SetCreateChatGroupNextButtonInteractable(true);

            foreach (IBusinessUser orgMember in members)
            {
                GameObject frendGameObject = addressBookNewGroupChatView.AddFriend(orgMember);
                if (frendGameObject != null)
                {
                    AddressBookContactChooseItemController addressBookFriendItemScript = frendGameObject.GetComponent<AddressBookContactChooseItemController>();
                    if (addressBookFriendItemScript != null)
                    {
                        addressBookFriendItemScript.selectedCallback = new System.Action<IBusinessUser>(this.OnUserSelected);
                        addressBookFriendItemScript.deselectedCallback = new System.Action<IBusinessUser>(this.OnUserUnSelected);
                        addressBookFriendItemScript.SetUser(orgMember, true, true);
                        friendGameObjectList.Add(addressBookFriendItemScript);

                        // Rows are ticked by Iri match against the chat's member list. Chat
                        // members who are not in the org list get no row, but they still sit in
                        // the selection.
                        foreach (IBusinessUser user in groupUserList)
                        {
                            if (orgMember.Iri.Equals(user.Iri))
                            {
                                addressBookFriendItemScript.setCheckedButton();
                                break;
                            }
                        }
                    }
                }
            }
            addressBookNewGroupChatView.EnableListLoadingUI(false);
        }
        // End: Show members of the chat group, on edit chat group page
        #endregion event

        #region business logic
        private void OnUserSelected(IBusinessUser user)
        {
            // Row tick handler. It acts only when a row with the same Iri is in the current list.
            // It enables the next button only when addChatMember returns true, so an add that
            // returns false leaves the button as it was.
            Debug.Log($"[AddressBookNewGroupChatController][OnUserSelected] Select user {user.Name.GetHideString()}");
            foreach (AddressBookContactChooseItemController itemController in friendGameObjectList)
            {
                if (itemController.GetUserIri() == user.Iri)
                {
                    if (addressBookDetailAreaEditChatMemberListController.addChatMember(user))
                        SetCreateChatGroupNextButtonInteractable(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Row untick handler. Clicking the user's own row re-ticks it instead of removing the
        /// user, so the creator stays selected. When the selection drops to one member, the button
        /// is switched off through SetCreateChatGroupNextButtonInteractable. For example, with
        /// selection {self, A}, unticking A leaves a count of 1, which disables the button in
        /// create mode but keeps it on in edit mode.
        /// </summary>
        public void OnUserUnSelected(IBusinessUser user)
        {
            Debug.Log($"[AddressBookNewGroupChatController][OnUserUnSelected] Unselect user {user.Name.GetHideString()}");
            foreach (AddressBookContactChooseItemController itemController in friendGameObjectList)
            {
                if (itemController.GetUserIri() == user.Iri && user.Iri == VRMeetingVFBCommunityManager.instance.Me.Iri)
                {
                    Debug.Log($"[AddressBookNewGroupChatController][OnUserUnSelected] click myself.");
                    itemController.setCheckedButton();
                    break;
                }
                else if (itemController.GetUserIri() == user.Iri)
                {
                    addressBookDetailAreaEditChatMemberListController.removeChatMember(user);
                    break;
                }
            }
            if (addressBookDetailAreaEditChatMemberListController.getChatMemberCount() == 1)
            {
                SetCreateChatGroupNextButtonInteractable(false);
            }
        }

        /// <summary>
        /// Applies the requested state, except in edit mode with exactly one selected member, where
        /// the button is forced on so that an edit leaving a single member can still be confirmed.
        /// For example, with selection {self} and enable=false, edit mode gives an enabled button
        /// and create mode a disabled one.
        /// </summary>
        public void SetCreateChatGroupNextButtonInteractable(bool enable)
        {
            if (currentOrgListType == OrgListType.CreateGroupChat)
            {
                addressBookNewGroupChatView.SetCreateChatGroupNextButtonInteractable(enable);
            }
            else if (currentOrgListType == OrgListType.EditGroupChat && addressBookDetailAreaEditChatMemberListController.getChatMemberCount() == 1)
            {
                addressBookNewGroupChatView.SetCreateChatGroupNextButtonInteractable(true);
            }
            else
            {
                addressBookNewGroupChatView.SetCreateChatGroupNextButtonInteractable(enable);
            }
        }

        /// <summary>
        /// Ticks only the matching row and leaves the selection itself unchanged. Users without a
        /// row in the current list, such as those filtered out by a search, are ignored.
        /// </summary>
        public void setUserSelected(IBusinessUser user)
        {
            foreach (AddressBookContactChooseItemController itemController in friendGameObjectList)
            {
                if (itemController.GetUserIri() == user.Iri)
                {
                    itemController.setCheckedButton();
                    break;
                }
            }
        }

        /// <summary>
        /// Unticks the matching row and disables the next button once the selection is empty.
        /// Unlike OnUserUnSelected, it removes nobody from the selection and tests for zero rather
        /// than one.
        /// </summary>
        public void setUserUnSelected(IBusinessUser user)
        {
            foreach (AddressBookContactChooseItemController itemController in friendGameObjectList)
            {
                if (itemController.GetUserIri() == user.Iri)
                {
                    itemController.setUncheckedButton();
                    break;
                }
            }
            if (addressBookDetailAreaEditChatMemberListController.getChatMemberCount() == 0)
            {
                SetCreateChatGroupNextButtonInteractable(false);
            }
        }

        /// <summary>
        /// Create-mode handler for the next button. A non-empty selection starts the duplicate
        /// check, whose result goes to OnCheckChatGroupHasSameMembersCompleted, and an empty
        /// selection is only logged.
        /// </summary>
        public void OnStartAGroupChatNextButtonPress(IBusinessChat theChat, List<IBusinessUser> selectedUsers)
        {
            if (selectedUsers.Count > 0)
            {
                checkChatGroupHasSameMembers(selectedUsers, this.OnCheckChatGroupHasSameMembersCompleted);
            }
            else
            {
                Debug.Log("[AddressBookNewGroupChatController][OnStartAGroupChatNextButtonPress] selectedUsers.Count <= 0");
            }
        }
        #endregion business logic

        #region check chat group has the the same members
        /// <summary>
        /// With no match, a new group is created from the selection. With a match, the existing
        /// chat item is told to open, the picking page closes and the active page returns to the
        /// chat list, so no second group with identical members is made.
        /// </summary>
        private void OnCheckChatGroupHasSameMembersCompleted(bool findSameMembers, KeyValuePair<string, AddressBookChatItemController> findChatItem, List<IBusinessUser> selectedMembers)
        {
            if (!findSameMembers)
            {
                Debug.Log("[AddressBookNewGroupChatController][OnCheckChatGroupHasSameMembersCompleted] Has not find same members, create the group.");
                createNewChatGroup(selectedMembers);
            }
            else
            {
                Debug.Log("[AddressBookNewGroupChatController][OnCheckChatGroupHasSameMembersCompleted] Open the existed group");
                findChatItem.Value.OnSameChatOpen();
                addressBookNewGroupChatView.StartAGroupChatSuccessfulUI();
                PDSPanelAddressBookController.CurrentActiveChatPage = PDSPanelAddressBookController.ActiveChatPage.ChatList;
            }

        }

        /// <summary>
        /// Stops a check that is still waiting before starting a new one, so only the latest check
        /// can report back.
        /// </summary>
        private void checkChatGroupHasSameMembers(List<IBusinessUser> selectedMemberList, System.Action<bool, KeyValuePair<string, AddressBookChatItemController>, List<IBusinessUser>> completedCallback)
        {
            if (checkChatGroupHasSameMembersCoroutine != null)
            {
                StopCoroutine(checkChatGroupHasSameMembersCoroutine);
            }
            checkChatGroupHasSameMembersCoroutine = DoCheckChatGroupHasSameMembersCoroutine(selectedMemberList, completedCallback);
            StartCoroutine(checkChatGroupHasSameMembersCoroutine);
        }

        /// <summary>
        /// Waits one frame, then compares the selection against every chat item the chat list
        /// controller currently knows. A chat matches only if it is a group chat, has the same
        /// member count as the selection, and each of its members either appears in the selection
        /// by Iri or is the user. For example, selection {self, A, B} matches a group with {self,
        /// A, B} but not one with {self, A, C} or {self, A}.
        /// </summary>
        private IEnumerator DoCheckChatGroupHasSameMembersCoroutine(List<IBusinessUser> selectedMemberList, System.Action<bool, KeyValuePair<string, AddressBookChatItemController>, List<IBusinessUser>> completedCallback)
        {
            yield return null;

            bool findSameMembers = false;
            KeyValuePair<string, AddressBookChatItemController> exsitingChatItem = new KeyValuePair<string, AddressBookChatItemController>();
            List<IBusinessUser> exsitingMemberClone = new List<IBusinessUser>();
            // The dictionary is refreshed from the chat list controller on every check, so chats
            // added since the last check are included.
            iriAndChatItemDictionary = addressBookChatListController.getIriAndChatItemDictionary();

            foreach (var item in iriAndChatItemDictionary)
            {
                if (item.Value.ChatType != ChatType.Group_Chat)
                {
                    // findSameMembers is reset for every skipped chat, so a true result can only
                    // come from the break below, which stops at the first matching chat.
                    findSameMembers = false;
                    continue;
                }
                // Start : Do member count check
                else if (item.Value.ChatMembers.Count != selectedMemberList.Count)
                {
                    // Equal counts matter because the loop below only checks that each chat member
                    // is in the selection. With equal sizes and no repeated Iris, that one-way
                    // check makes the two lists the same set whenever the user is in both.
                    Debug.Log("[AddressBookNewGroupChatController][DoCheckChatGroupHasSameMembersCoroutine] members number dones not match, don't need to find the same member.");
                    findSameMembers = false;
                    continue;
                }
                // End   : Do member count check
                else
                {
                    // Works on a copy of the chat item's member list rather than iterating the
                    // item's own list.
                    exsitingMemberClone.Clear();
                    exsitingMemberClone.AddRange(item.Value.ChatMembers);
                    findSameMembers = true; // make has same member
                    foreach (IBusinessUser existMember in exsitingMemberClone)
                    {
                        if (selectedMemberList.Exists(x => x.Iri == existMember.Iri))
                        {
                            // no matter exit user remain or not, the only one can not be find makes false
                            continue;
                        }
                        else if (existMember.Iri == VRMeetingAddressBookDataManager.instance.Me.Iri)
                        {
                            // The user's own entry is accepted even when it is absent from the
                            // selection. This identity comes from the address book data manager,
                            // while the rest of this class uses the community manager's Me.
                            continue;
                        }
                        else
                        {
                            findSameMembers = false;
                            break;
                        }
                    }

                    if (findSameMembers)
                    {
                        Debug.Log("[AddressBookNewGroupChatController][DoCheckChatGroupHasSameMembersCoroutine] Find the chat has the same members.");
                        exsitingChatItem = item;
                        break;
                    }
                }
            }
            // The callback also receives the selection, so the create path can build the new
            // group's name from it.
            if (completedCallback != null)
            {
                completedCallback(findSameMembers, exsitingChatItem, selectedMemberList);
            }
        }

        /// <summary>
        /// Builds a default group name from the selected names in order, joined by ", " and capped
        /// at MAX_TAG_NAME_LENGTH (30) characters. A name that does not fit is cut and the loop
        /// stops. For example, with a 15-character name then a 14-character one, the first gives
        /// 0+15+1=16&lt;30 and leaves 17 characters including the separator. The second gives
        /// 17+14+1=32, so exceed is 17+14-30=1, and its first 13 characters are appended, ending at
        /// exactly 30.
        /// </summary>
        private void createNewChatGroup(List<IBusinessUser> selectedUserList)
        {
            Debug.Log("[AddressBookNewGroupChatController][createNewChatGroup]");
            string chatGroupName = "";
            for (int i = 0; i < selectedUserList.Count; i++)
            {
                // The +1 sends a name that would bring the total to 29 or 30 into the else branch.
                // There it is appended whole, with no trailing separator, because exceed is then 0
                // or less.
                if (chatGroupName.Length + selectedUserList[i].Name.Length + 1 < MAX_TAG_NAME_LENGTH)
                {
                    chatGroupName += selectedUserList[i].Name + ((i + 1 >= selectedUserList.Count) ? "" : ", ");
                }
                else
                {
                    Debug.Log($"[AddressBookNewGroupChatController][createNewChatGroup] chat group: {chatGroupName}, add: {selectedUserList[i].Name}");
                    int exceedCharCount = (chatGroupName.Length + selectedUserList[i].Name.Length) - MAX_TAG_NAME_LENGTH;
                    Debug.Log(string.Format("[AddressBookNewGroupChatController][createNewChatGroup] exceed char count: {0}", exceedCharCount));
                    if (exceedCharCount > 0)
                    {
                        // Keeps only as many leading characters as fit under the cap, and the
                        // break ends the name there.
                        string tempString3 = selectedUserList[i].Name.Substring(0, selectedUserList[i].Name.Length - exceedCharCount);
                        chatGroupName += tempString3;
                        break;
                    }
                    else
                    {
                        chatGroupName += selectedUserList[i].Name;
                        break;
                    }
                }
            }

            //Write an Member of chat -> selectedUserList with group name
            createChatGroup(chatGroupName, addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
        }
        #endregion check chat group has the the same members

        #region create chat group
        /// <summary>
        /// Sends the create request for a group with the given name and users. The picking page is
        /// closed before the count check, so an empty list closes the page and only logs. For a
        /// valid list, the active page is set to the chat list and the loading screen is shown. On
        /// success, the result UI runs and, when it calls back, opens the chat view with the new
        /// chat. A failure is only logged.
        /// </summary>
        public void createChatGroup(string chatGroupName, List<IBusinessUser> theUsers)
        {
            targetGroupChatName = chatGroupName;
            addressBookNewGroupChatView.StartAGroupChatSuccessfulUI();
            Debug.Log("[AddressBookNewGroupChatController][createChatGroup] " + targetGroupChatName);
            if (theUsers.Count <= 0)
            {
                Debug.LogError("[AddressBookNewGroupChatController][createChatGroup] User count unexpected.");
                return;
            }
            else
            {
                // The community manager takes an array, so the list is copied element by element,
                // keeping the selection order.
                IBusinessUser[] iUsers = new IBusinessUser[theUsers.Count];
                for (int i = 0; i < theUsers.Count; i++)
                {
                    iUsers[i] = theUsers[i];
                }

                PDSPanelAddressBookController.CurrentActiveChatPage = PDSPanelAddressBookController.ActiveChatPage.ChatList;
                addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);
                Debug.Log(string.Format("[AddressBookNewGroupChatController][createChatGroup] GroupName:{0}, user counts:{1}",
                    chatGroupName.GetHideString(), theUsers.Count));
                string theOrgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
                bool theIsForceCreate = false;
                // The same string is given for both name parameters. The current time in Unix
                // milliseconds is sent as the request time, which comes back to both callbacks.
                VRMeetingVFBCommunityManager.instance.CreateGroupChat(
                    chatGroupName,
                    chatGroupName,
                    iUsers,
                    theOrgId,
                    theIsForceCreate,
                    DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    (BusinessFriendGraphSession session, long requestTime, IBusinessChat response) =>
                    {
                        // OnCreateGroupChatSuccess
                        Debug.Log("[AddressBookNewGroupChatController][createChatGroup][OnCreateGroupChatSuccess] GroupName:" + chatGroupName.GetHideString());
                        addressBookDetailAreaView.EnableCreateGroupChatRequestResultUI(() =>
                        {
                            addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat); // Open Room View
                            addressBookDetailAreaRsrChatController.SetChat(PDSPanelAddressBookController.ActiveTab.Chat, response);
                        });
                    },
                    (BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                    {
                        // OnCreateGroupChatFail
                        Debug.LogError("[AddressBookNewGroupChatController][createChatGroup][OnCreateGroupChatFail] GroupName: " + chatGroupName.GetHideString() + ", Msg = " + errorResponse.Msg);
                    });
            }
        }
        #endregion create chat group

        #region edit chat group members
        /// <summary>
        /// Confirm handler in edit mode. Session chats first show a confirmation dialog unless the
        /// user opted out earlier, and confirming updates the session participants and then
        /// prepares invitation emails for the edited list. Group chats go straight to
        /// updateGroupChatMembers, and any other chat type gets no action.
        /// </summary>
        public void OnEditChatGroupMembersUpdateButtonPress(IBusinessChat theCurrentChat, List<IBusinessUser> theEditedUsers)
        {
            if (theCurrentChat.Type == ChatType.Session_Chat)
            {
                if (VRMeetingDataManager.instance.PersonalSavedData.TotalData.ShowVFBSessionChatUpdateSessionParticipantDialog)
                {
                    addressBookDialogManager.OpenUpdateSessionDialog(
                                            "STRING_AddressBook2_Chat_Dialog_Edit_Session_Members_Title",
                                            "STRING_AddressBook2_Chat_Dialog_Edit_Session_Members_Message",
                                            "STRING_AddressBook2_Chat_Dialog_Edit_Session_Dont_Show_Again",
                                            "STRING_AddressBook2_Chat_Dialog_Edit_Session_Members_Confirm_Btn",
                                            "STRING_AddressBook2_Chat_Dialog_Edit_Session_Members_Cancel_Btn",
                                            (bool bDoNotAskMeToggle) =>
                                            {
                                                // Confirm Pressed
                                                Debug.Log(string.Format("[AddressBookNewGroupChatController][OnConfirmButtonPress] {0}.", bDoNotAskMeToggle));
                                                // Ticking the opt-out stores the flag as false and
                                                // saves it to the server, so later session edits
                                                // skip the dialog through the else branch below.
                                                if (bDoNotAskMeToggle)
                                                {
                                                    VRMeetingDataManager.instance.PersonalSavedData.TotalData.ShowVFBSessionChatUpdateSessionParticipantDialog = false;
                                                    VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
                                                }
                                                updateSessionChatMembers(theCurrentChat, theEditedUsers);
                                                prepareSendEmailToSessionParticipants(theEditedUsers);
                                            },
                                            () =>
                                            {
                                                // Cancel Pressed
                                                Debug.Log("[AddressBookNewGroupChatController][OnCancelButtonPress] cancel pressed.");
                                            });
                }
                else
                {
                    // Skip Dialog
                    updateSessionChatMembers(theCurrentChat, theEditedUsers);
                    // Same order as the confirm path: participant changes are requested before the
                    // emails are prepared.
                    prepareSendEmailToSessionParticipants(theEditedUsers);
                }
            }

            // Compared against the same Type value as the session check above, so at most one of
            // the two branches runs.
            if (theCurrentChat.Type == ChatType.Group_Chat)
            {
                updateGroupChatMembers(theCurrentChat, theEditedUsers);
            }
        }

        /// <summary>
        /// Diffs the confirmed selection against storedGroupOriginalMembers by Iri and sends at
        /// most one remove request and one add request. For example, original {self, A, B} and
        /// edited {self, B, C} gives remove [A] and add [C]. With no change, the chat is reopened
        /// directly. The two requests are not chained, so both may be in flight at once and each
        /// success opens the chat view on its own.
        /// </summary>
        private void updateGroupChatMembers(IBusinessChat theCurrentChat, List<IBusinessUser> theEditedUsers)
        {
            // store original
            List<IBusinessUser> originalUsers = new List<IBusinessUser>();
            originalUsers.AddRange(storedGroupOriginalMembers);

            List<IBusinessUser> usersToBeRemoved = new List<IBusinessUser>();
            List<IBusinessUser> usersToBeAdded = new List<IBusinessUser>();

            // check who should be removed
            foreach (IBusinessUser originalUser in originalUsers)
            {
                if (!theEditedUsers.Exists(x => x.Iri == originalUser.Iri))
                {
                    usersToBeRemoved.Add(originalUser);
                }
            }

            // check who should be added
            foreach (IBusinessUser editedUser in theEditedUsers)
            {
                if (!originalUsers.Exists(x => x.Iri == editedUser.Iri))
                {
                    usersToBeAdded.Add(editedUser);
                }
            }

            // The picking page is closed before any request is sent, whatever the outcome.
            addressBookNewGroupChatView.StartAGroupChatSuccessfulUI();

            if (usersToBeRemoved.Count == 0 && usersToBeAdded.Count == 0)
            {
                Debug.Log("[AddressBookNewGroupChatController][updateGroupChatMembers] No members added and removed, back to chat directly.");
                addressBookDetailAreaRsrChatController.SetChat(PDSPanelAddressBookController.ActiveTab.Chat, theCurrentChat);
                return;
            }

            // A removal on its own does not show the loading screen; only the add branch below
            // does.
            if (usersToBeRemoved.Count > 0)
            {
                // remove
                VRMeetingVFBCommunityManager.instance.RemoveGroupChatMember(
                    theCurrentChat.TargetIri,
                    usersToBeRemoved.ToArray(),
                    DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    OnRemoveMembersCompleted,
                    OnRemoveMembersFailed
                );
            }
            // C# local functions can be named before their declaration, which is how the remove
            // call above refers to them. A failed remove only logs.
            void OnRemoveMembersFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookNewGroupChatController][OnRemoveMembersFailed] " + errorResponse.Msg);
            }
            // Logs the server's per-user split of the remove result into success, fail and
            // duplicate lists, then returns to the chat view whatever those lists contain.
            void OnRemoveMembersCompleted(BusinessFriendGraphSession session, long requestTime, IGroupChatMemberResponse response)
            {
                string strDuplicate = ParseListResult(response.Duplicate);
                string strFail = ParseListResult(response.Fail);
                string strSuccess = ParseListResult(response.Success);
                Debug.Log("[AddressBookNewGroupChatController][OnRemoveMembersComplete] Success: " + strSuccess + ", Fail: " + strFail + ", Duplicate: " + strDuplicate);
                addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
            }

            if (usersToBeAdded.Count > 0)
            {
                // add
                addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);
                Debug.Log(string.Format("[AddressBookNewGroupChatController][updateGroupChatMembers] user counts:{0}", usersToBeAdded.Count));
                // The add request is sent with the chat's TargetIri and the current time. Success
                // opens the chat view, and failure only logs.
                VRMeetingVFBCommunityManager.instance.AddGroupChatMembers(
                        theCurrentChat.TargetIri,
                        usersToBeAdded.ToArray(),
                        DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                        (BusinessFriendGraphSession session, long requestTime, IGroupChatMemberResponse response) =>
                        {
                            Debug.Log("[AddressBookNewGroupChatController][OnAddMembersCompleted] Success. GroupName:" + theCurrentChat.Name.GetHideString());
                            addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                        },
                        (BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse) =>
                        {
                            Debug.LogError("[AddressBookNewGroupChatController][OnAddMembersFail] Fail. GroupName: " + theCurrentChat.Name.GetHideString());
                        }
                    );
            }
        }

        /// <summary>
        /// Uses the same Iri diff as updateGroupChatMembers, but each user is converted with
        /// GetBRARIBEXAccountByIri into an account id string. The changes go to the dynamic-session
        /// web service keyed by theCurrentSessionChatId instead of the chat service. Removal and
        /// addition are separate requests that are not chained.
        /// </summary>
        private void updateSessionChatMembers(IBusinessChat theCurrentChat, List<IBusinessUser> theEditedUsers)
        {

            // store original
            List<IBusinessUser> originalUsers = new List<IBusinessUser>();
            originalUsers.AddRange(storedGroupOriginalMembers);

            List<string> usersToBeRemoved = new List<string>();
            List<string> usersToBeAdded = new List<string>();

            // check who should be removed
            foreach (IBusinessUser originalUser in originalUsers)
            {
                if (!theEditedUsers.Exists(x => x.Iri == originalUser.Iri))
                {
                    usersToBeRemoved.Add(VRMeetingVFBCommunityManager.instance.GetBRARIBEXAccountByIri(originalUser.Iri));
                }
            }

            // check who should be added
            foreach (IBusinessUser editedUser in theEditedUsers)
            {
                if (!originalUsers.Exists(x => x.Iri == editedUser.Iri))
                {
                    usersToBeAdded.Add(VRMeetingVFBCommunityManager.instance.GetBRARIBEXAccountByIri(editedUser.Iri));
                }
            }

            addressBookNewGroupChatView.StartAGroupChatSuccessfulUI();

            if (usersToBeRemoved.Count == 0 && usersToBeAdded.Count == 0)
            {
                Debug.Log("[AddressBookNewGroupChatController][updateSessionChatMembers] No members added and removed, back to chat directly.");
                addressBookDetailAreaRsrChatController.SetChat(PDSPanelAddressBookController.ActiveTab.Chat, theCurrentChat);
                return;
            }
            if (usersToBeRemoved.Count > 0)
            {
                VRMeeting.Data.UnRegisterUserValidationToDynamicSessionInputModel unregisterUserValidationToDynamicSessionInputModel = new VRMeeting.Data.UnRegisterUserValidationToDynamicSessionInputModel();

                unregisterUserValidationToDynamicSessionInputModel.accountIds = usersToBeRemoved.ToArray();
                unregisterUserValidationToDynamicSessionInputModel.sessionId = theCurrentSessionChatId;
                unregisterUserValidationToDynamicSessionInputModel.needInformCs = true;
                VrMeetingWebServiceHelperForVfbDynamicSession vrMeetingWebServiceHelperForVfbDynamicSession = new VrMeetingWebServiceHelperForVfbDynamicSession();
                // Each request uses its own helper instance. On success the chat view opens, and
                // on failure the error string is logged.
                vrMeetingWebServiceHelperForVfbDynamicSession.UnRegisterUserValidationOfDynamicSessionRequest(
                unregisterUserValidationToDynamicSessionInputModel,
                delegate (string inStr)
                {
                    //succeed
                    Debug.Log("[AddressBookNewGroupChatController][OnRemoveParticipantsCompleted] Success. SessionGroupName:" + theCurrentChat.Name.GetHideString());
                    addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                }, delegate (string inErr)
                {
                    //fail
                    Debug.LogError("[AddressBookNewGroupChatController][OnRemoveParticipantsFail] Fail. SessionGroupName: " + theCurrentChat.Name.GetHideString() + ", " + inErr);
                });
            }
            if (usersToBeAdded.Count > 0)
            {
                // add
                addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);
                Debug.Log(string.Format("[AddressBookNewGroupChatController][updateSessionChatMembers] user counts:{0}", usersToBeAdded.Count));
                VRMeeting.Data.RegisterUserValidationToDynamicSessionInputModel registerUserValidationToDynamicSessionInputModel = new VRMeeting.Data.RegisterUserValidationToDynamicSessionInputModel();

                // Adding requires a positive session id. With 0 or the default -1, no request is
                // sent and an error is logged.
                if (theCurrentSessionChatId <= 0)
                {
                    Debug.LogError("[AddressBookNewGroupChatController][updateSessionChatMembers] No Session ID");
                }
                else
                {
                    registerUserValidationToDynamicSessionInputModel.sessionId = theCurrentSessionChatId;
                    registerUserValidationToDynamicSessionInputModel.accountIds = usersToBeAdded.ToArray();
                    registerUserValidationToDynamicSessionInputModel.creatorName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                    registerUserValidationToDynamicSessionInputModel.isRegWhenCreateSession = false;

                    VrMeetingWebServiceHelperForVfbDynamicSession vrMeetingWebServiceHelperForVfbDynamicSession = new VrMeetingWebServiceHelperForVfbDynamicSession();
                    vrMeetingWebServiceHelperForVfbDynamicSession.RegisterUserValidationOfDynamicSessionRequest(
                    registerUserValidationToDynamicSessionInputModel,
                    delegate (string inStr)
                    {
                        //succeed
                        Debug.Log("[AddressBookNewGroupChatController][OnAddParticipantsCompleted] Success. SessionGroupName:" + theCurrentChat.Name.GetHideString());
                        addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    }, delegate (string inErr)
                    {
                        //fail
                        Debug.LogError("[AddressBookNewGroupChatController][OnAddParticipantsFail] Fail. SessionGroupName: " + theCurrentChat.Name.GetHideString() + ", " + inErr);
                    });
                }
            }
        }



        /// <summary>
        /// Collects email addresses for every user in the edited list, not only those added, by
        /// looking each one up in storedMembers and skipping empty addresses. It needs the org
        /// meeting data for the current dynamic session's room token, and without it nothing is
        /// sent. The space info is then fetched for the meeting's container, and its name is passed
        /// to SendReminderEmails. A failed fetch still sends, with an empty name.
        /// </summary>
        private void prepareSendEmailToSessionParticipants(List<IBusinessUser> theEditedUsers)
        {
            // Get org meeting data from dynamic session token
            VRMeeting.Data.OrgMeetingAndTypeModel tempOrgMeetingData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(addressBookDetailAreaRsrChatController.CurrentDynamicSessionData.dynamicRoomToken);

            if (tempOrgMeetingData != null)
            {
                List<string> tempEmails = new List<string>();
                foreach (IBusinessUser editedUser in theEditedUsers)
                {
                    // The address is read from the stored org record, so an edited user who is not
                    // in the org list gets no email.
                    foreach (IBusinessUser existUser in storedMembers)
                    {
                        if (editedUser.Iri == existUser.Iri && !string.IsNullOrEmpty(existUser.Email))
                        {
                            tempEmails.Add(existUser.Email);
                            Debug.Log("[AddressBookNewGroupChatController][prepareSendEmailToSessionParticipants] Email : " + existUser.Email.GetHideString());
                            break;
                        }
                    }
                }
                // Without any address, the space lookup and the send are skipped.
                if (tempEmails.Count == 0)
                {
                    Debug.Log("[AddressBookNewGroupChatController][prepareSendEmailToSessionParticipants] No Participant has email.");
                    return;
                }

                CommonComponent.ManagerComponent<VRMeeting.Altatro.VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(
                    tempOrgMeetingData.belongToContainer,
                    delegate (VfbSpaceInfo inSpaceInfo)
                    {
                        SendReminderEmails(inSpaceInfo.space.name, tempEmails.ToArray());
                    },
                    delegate (VRMeeting.Altatro.VFB.OMC.ErrorResponse inErr)
                    {
                        Debug.LogError("[AddressBookNewGroupChatController][prepareSendEmailToSessionParticipants] GetSpaceInfo failed : " + inErr.Msg);
                        SendReminderEmails("", tempEmails.ToArray());
                    },
                    true
                );
            }
            else
            {
                Debug.LogError("[AddressBookNewGroupChatController][prepareSendEmailToSessionParticipants] tempOrgMeetingData is null, Can't send email");
            }
        }

        /// <summary>
        /// Gathers session details and asks the OMC manager to send its email template to the given
        /// addresses. The org name comes from matching the session's org id against the user's org
        /// list, and it stays empty if none match. The template call gets the session id, the
        /// addresses, an action name, the user's profile id, the system time zone id and the loaded
        /// language code. Both outcomes are only logged.
        /// </summary>
        private void SendReminderEmails(string inContainerName, string[] inEmails)
        {
            Debug.Log("[AddressBookNewGroupChatController][SendReminderEmails][Enter]");
            DynamicSessionData tempSessionData = addressBookDetailAreaRsrChatController.CurrentDynamicSessionData;
            if (tempSessionData != null)
            {
                string tempOrgName = "";
                // DynamicMeetings is indexed by the session's room token, the same key
                // prepareSendEmailToSessionParticipants used to fetch the org meeting data.
                VRMeeting.Data.OrgMeetingAndTypeModel tempOrgData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.DynamicMeetings[tempSessionData.dynamicRoomToken];
                for (int i = 0; i < VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count; i++)
                {
                    if (tempOrgData.orgId == VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id)
                    {
                        tempOrgName = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].name;
                        break;
                    }
                }

                // The session id and code lines are included only when the session data asks for
                // its code to be shown. Otherwise the text holds just the line breaks.
                string TokenText = "<br><br>";
                if (tempSessionData.needShowSessionCode)
                {
                    TokenText = "Session ID : " + tempSessionData.sessionId + "<br>Session Code : " + tempSessionData.sessionCode + "<br><br>";
                }
                // Start and end times come from the stored timestamps, converted to local time and
                // formatted as a date line and two time lines.
                string emailBody = "Hello,<br><br>You've been invited to a session in VIVERSE for Business<br>Organization : " + tempOrgName +
                                 "<br>Building : " + inContainerName +
                                 "<br>Space : " + tempSessionData.spaceName +
                                 "<br>Session topic : " + tempSessionData.topic +
                                 "<br>Date : " + VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp(tempSessionData.sessionStartTime).ToLocalTime().ToString("yyyy/MM/dd") +
                                 "<br>Start time : " + VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp(tempSessionData.sessionStartTime).ToLocalTime().ToString("HH:mm") +
                                 "<br>End time : " + VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp(tempSessionData.sessionEndTime).ToLocalTime().ToString("HH:mm") +
                                 "<br>" + TokenText +
                                 "If you have any questions or need assistance, feel free to <a href=\"https://support.example/\">contact us</a><br><br>Sincerely,<br>The VIVERSE for Business Support Team";
            }

            if (tempSessionData != null)
            {
                string tempAction = "add";
                // theCurrentSessionChatId is -1 until edit mode sets it. A value of 0 or more
                // sends "update", and -1 sends "add".
                if (theCurrentSessionChatId >= 0)
                {
                    tempAction = "update";
                }
                // The system default zone from NodaTime's TZDB provider is sent as its zone id
                // string.
                NodaTime.DateTimeZone tempZd = NodaTime.DateTimeZoneProviders.Tzdb.GetSystemDefault();


                Debug.Log("[AddressBookNewGroupChatController][SendReminderEmails] Try to send emails, action : " + tempAction);
                CommonComponent.ManagerComponent<VRMeeting.Altatro.VFB.OMC.VRMeetingVFBOMCManager>.Instance.SendEmailTemplate(
                    tempSessionData.id.ToString(),
                    inEmails, tempAction,
                    VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                    delegate (string inStr)
                    {
                        Debug.Log("[AddressBookNewGroupChatController][SendReminderEmails] Send mail complete");
                    }, delegate (VRMeeting.Altatro.VFB.OMC.ErrorResponse inErr)
                    {
                        Debug.LogError("[AddressBookNewGroupChatController][SendReminderEmails] Send mail failed : " + inErr.Msg);
                    }, tempZd.ToString(), SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            }
            else
            {
                Debug.LogError("[AddressBookNewGroupChatController][SendReminderEmails] tempSessionData is null");
            }
            Debug.Log("[AddressBookNewGroupChatController][SendReminderEmails][Leave]");
        }



        /// <summary>
        /// Joins the strings with ", " and no trailing separator. For example, ["a", "b", "c"]
        /// gives "a, b, c", and an empty list gives an empty string.
        /// </summary>
        private string ParseListResult(List<string> values)
        {
            string tempString = "";
            for (int i = 0; i < values.Count; i++)
            {
                tempString += values[i] + ((i + 1 >= values.Count) ? "" : ", ");
            }
            return tempString;
        }
        #endregion edit chat group members

        #region search members
        /// <summary>
        /// Starts a filter unless the keyword is empty, a lone newline, or the same as the last
        /// search; in those cases the current rows stay. The keyword is remembered before
        /// filtering, and it is cleared on close so the same word can be searched again.
        /// </summary>
        private void SearchMembers(string keyword)
        {
            if (string.IsNullOrEmpty(keyword) || keyword == "\n")
            {
                Debug.Log("[AddressBookNewGroupChatController][SearchMembers] Search keyword is empty. Display member list.");
                return;
            }
            if (currentSearchMembersKeyword != keyword)
            {
                addressBookNewGroupChatView.EnableListLoadingUI(true);
                currentSearchMembersKeyword = keyword;
                FilterMemberssByKeyword(keyword, storedMembers, OnGeneratePurposeMemberListCompleted);
            }
            else
            {
                Debug.LogError("[AddressBookNewGroupChatController][SearchMembers] Same keyword.");
                return;
            }
        }

        /// <summary>
        /// Handle of the running filter, kept so a newer search can stop an older one before it
        /// calls back.
        /// </summary>
        private IEnumerator generateFilterMemberListByKeywordCoroutine;
        private void FilterMemberssByKeyword(string keyword, List<IBusinessUser> members, System.Action<List<IBusinessUser>> completedCallback)
        {
            Debug.Log("[AddressBookNewGroupChatController][FilterMemberssByKeyword]: " + keyword);
            if (generateFilterMemberListByKeywordCoroutine != null)
            {
                StopCoroutine(generateFilterMemberListByKeywordCoroutine);
            }
            generateFilterMemberListByKeywordCoroutine = DoGenerateMemberListFilterByKeywordCoroutine(keyword, members, completedCallback);
            StartCoroutine(generateFilterMemberListByKeywordCoroutine);
        }

        /// <summary>
        /// Waits one frame, then keeps members whose name, or non-empty email, contains the
        /// keyword, with both sides lower-cased. For example, keyword "AB" matches a name
        /// containing "ab" or "Ab". Matches are sorted by name with string.CompareTo, which
        /// compares by the current culture.
        /// </summary>
        private IEnumerator DoGenerateMemberListFilterByKeywordCoroutine(string keyword, List<IBusinessUser> members, System.Action<List<IBusinessUser>> completedCallback)
        {
            yield return null;
            List<IBusinessUser> filterMembers = new List<IBusinessUser>();
            foreach (IBusinessUser user in members)
            {
                if (user.Name.ToLower().Contains(keyword.ToLower()) || (!string.IsNullOrEmpty(user.Email) && user.Email.ToLower().Contains(keyword.ToLower())))
                {
                    filterMembers.Add(user);
                }
            }
            filterMembers.Sort((IBusinessUser x, IBusinessUser y) => { return x.Name.CompareTo(y.Name); });
            if (completedCallback != null)
            {
                completedCallback(filterMembers);
            }
        }

        #endregion search members

        #region filter members list
        /// <summary>
        /// An empty result shows the empty-search state and leaves the previous rows in place.
        /// Otherwise the rows are rebuilt for the matches, using the current keyword.
        /// </summary>
        private void OnGeneratePurposeMemberListCompleted(List<IBusinessUser> members)
        {
            if (members.Count == 0)
            {
                Debug.Log("[AddressBookNewGroupChatController][OnGeneratePurposeMemberListCompleted]: no members found");
                addressBookNewGroupChatView.EnableListLoadingUI(false);
                addressBookNewGroupChatView.EnableEmptySearchUI(true);
                return;
            }
            ShowFilterOrgMembersList(members, currentSearchMembersKeyword);
        }
        /// <summary>
        /// Rebuilds the rows for the filtered members. Ticks come from the selection held by the
        /// member list controller rather than from the old rows, so selections made before or
        /// during a search survive the rebuild. The keyword is passed to each row through SetUser.
        /// </summary>
        private void ShowFilterOrgMembersList(List<IBusinessUser> members, string keyword)
        {
            addressBookNewGroupChatView.EnableListLoadingUI(true);
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList)
                {
                    Destroy(item.gameObject);
                }
                friendGameObjectList.Clear();
            }

            List<IBusinessUser> selectedUsers = new List<IBusinessUser>();
            selectedUsers.AddRange(addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());

            // The count shown is the number of matches, not the size of the org list.
            addressBookNewGroupChatView.SetOrgMembersNumbersText(members.Count);
            foreach (IBusinessUser orgMember in members)
            {
                GameObject frendGameObject = addressBookNewGroupChatView.AddFriend(orgMember);
                if (frendGameObject != null)
                {
                    AddressBookContactChooseItemController addressBookFriendItemScript = frendGameObject.GetComponent<AddressBookContactChooseItemController>();
                    if (addressBookFriendItemScript != null)
                    {
                        addressBookFriendItemScript.selectedCallback = new System.Action<IBusinessUser>(this.OnUserSelected);
                        addressBookFriendItemScript.deselectedCallback = new System.Action<IBusinessUser>(this.OnUserUnSelected);
                        addressBookFriendItemScript.SetUser(orgMember, true, true, keyword);
                        friendGameObjectList.Add(addressBookFriendItemScript);

                        foreach (IBusinessUser user in selectedUsers)
                        {
                            if (orgMember.Iri.Equals(user.Iri))
                            {
                                addressBookFriendItemScript.setCheckedButton();
                                break;
                            }
                        }
                    }
                }
            }


            addressBookNewGroupChatView.EnableListLoadingUI(false);
        }
        #endregion filter members list

        #region clear Search Bar (close button is pressed)
        /// <summary>
        /// Clears the keyword and redraws every member in storedMembers, re-ticking those in the
        /// current selection. This restores the full list after a search without fetching it again.
        /// </summary>
        private void handleSearchBarCloseButtonClick()
        {
            currentSearchMembersKeyword = "";
            addressBookNewGroupChatView.EnableListLoadingUI(true);
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (AddressBookContactChooseItemController item in friendGameObjectList)
                {
                    Destroy(item.gameObject);
                }
                friendGameObjectList.Clear();
            }

            List<IBusinessUser> selectedUsers = new List<IBusinessUser>();
            selectedUsers.AddRange(addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());

            // The count returns to the size of the cached org list.
            addressBookNewGroupChatView.SetOrgMembersNumbersText(storedMembers.Count);
            foreach (IBusinessUser orgMember in storedMembers)
            {
                GameObject frendGameObject = addressBookNewGroupChatView.AddFriend(orgMember);
                if (frendGameObject != null)
                {
                    AddressBookContactChooseItemController addressBookFriendItemScript = frendGameObject.GetComponent<AddressBookContactChooseItemController>();
                    if (addressBookFriendItemScript != null)
                    {
                        addressBookFriendItemScript.selectedCallback = new System.Action<IBusinessUser>(this.OnUserSelected);
                        addressBookFriendItemScript.deselectedCallback = new System.Action<IBusinessUser>(this.OnUserUnSelected);
                        addressBookFriendItemScript.SetUser(orgMember, true, true);
                        friendGameObjectList.Add(addressBookFriendItemScript);

                        foreach (IBusinessUser user in selectedUsers)
                        {
                            if (orgMember.Iri.Equals(user.Iri))
                            {
                                addressBookFriendItemScript.setCheckedButton();
                                break;
                            }
                        }
                    }
                }
            }
            addressBookNewGroupChatView.EnableListLoadingUI(false);
        }
        #endregion
    }
}
