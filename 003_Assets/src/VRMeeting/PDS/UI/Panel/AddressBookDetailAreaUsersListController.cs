/*
 * Drives the member list in the address book detail area and the actions launched from it. SetChat
 * or SetGroup hands a member list to AddFriendItem, which rebuilds one row per member, asks the
 * data manager for each member's friends, and later writes mutual-friend counts into the rows
 * through RefreshUserItems. Button handlers mostly forward to public Action fields that an owning
 * panel assigns. Inviting chat members runs as a coroutine: each online member gets a fresh RTM
 * invite handler, and OnPropertyChangedCalback copies that handler's reported room state into
 * friendRoomProperty. SendRTMInvitation reads friendRoomProperty, and showFriendsResult reports
 * the totals when the run ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using FriendGraphChat = FriendGraph.IChat;
using FriendGraphUserRelationship = FriendGraph.IUserRelationship;
using FriendGraph;
using FriendGraph.Model;
using VRMeeting.AddressBook;
using VRMeeting.AgoraRtm;
using SmartLocalization;
using Newtonsoft.Json;
using System.Linq;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    public partial class AddressBookDetailAreaUsersListController : MonoBehaviour
    {
        /// <summary>
        /// Receives the pressed member and a fresh set of callbacks in OnPressUserProfileCallback,
        /// which switches the detail area from the member list to that member's profile.
        /// </summary>
        [SerializeField]
        AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;

        [SerializeField]
        AddressBookChatListController addressBookChatListController;

        /// <summary>
        /// Filled in by the profile's view-more callback. Its back callback returns the detail area
        /// to the profile view.
        /// </summary>
        [SerializeField]
        AddressBookDetailAreaFriendFriendsListController addressBookDetailAreaFriendFriendsListController;

        /// <summary>
        /// Set up by the profile's edit-nickname callback. It is reset before the target user is
        /// set, and its back callback returns to the profile view.
        /// </summary>
        [SerializeField]
        AddressBookDetailAreaEditNickNameController addressBookDetailAreaEditNickNameController;

        /// <summary>
        /// Row used to add users to the chat. SetChat hides it when given a null chat, and nothing
        /// in this class shows it again.
        /// </summary>
        [SerializeField]
        GameObject addUserItemObject;

        /// <summary>
        /// Invoked only from the profile chat callback that OnPressUserProfileCallback installs on
        /// the GroupList tab. ClearCallbacks leaves it untouched.
        /// </summary>
        public Action startChatCallback;

        /// <summary>
        /// Maps a member Iri to that member's row view. RefreshUserItems uses it to find the row to
        /// update with a mutual count, and RemoveUserItem drops the entry when a row is destroyed.
        /// </summary>
        private Dictionary<string, AddressBookUserContactFriendItemLView> iriAndContactFriendItemDictionary = new Dictionary<string, AddressBookUserContactFriendItemLView>();

        /// <summary>
        /// Chat whose members are listed. It is passed to the leave, add-user and member-removal
        /// flows, and showFriendsResult reads its member count.
        /// </summary>
        FriendGraph.IChat currentChat;
        /// <summary>
        /// Row controllers created by AddFriendItem. UpdateItemsOrderByName sorts this list by
        /// name, and ClearItems and RemoveUserItem destroy the rows' GameObjects through it.
        /// </summary>
        List<AddressBookUserContactFriendItemLController> userItemList = new List<AddressBookUserContactFriendItemLController>();

        /// <summary>
        /// Per-member record filled by GetChatMembersFriends. It is kept in the order of the member
        /// list passed in, so RefreshUserItems can pair entries with the server results by index.
        /// </summary>
        class LocalFriendInfo
        {
            public string Iri { get; set; }
            public string Name { get; set; }
            public string PreferredName { get; set; }
            public int mutualCount { get; set; }
            public bool isMutual { get; set; }

            /// <summary>
            /// With this overload, mutualCount and Iri keep their defaults of zero and null until
            /// the RetrieveFriendFriendsList callback writes them.
            /// </summary>
            public LocalFriendInfo(string Name, string PreferredName, bool isMutual)
            {
                this.Name = Name;
                this.PreferredName = PreferredName;
                this.mutualCount = mutualCount;
                this.isMutual = isMutual;
            }
            public LocalFriendInfo(string Name, string PreferredName, int mutualCount, bool isMutual)
            {
                this.Name = Name;
                this.PreferredName = PreferredName;
                this.mutualCount = mutualCount;
                this.isMutual = isMutual;
            }
        }
        /// <summary>
        /// Cleared by ClearItems, then appended to by GetChatMembersFriends. Sorting the rows does
        /// not reorder it.
        /// </summary>
        List<LocalFriendInfo> localFriendInfosList = new List<LocalFriendInfo>();

        /// <summary>
        /// Group name being entered or edited. OnKeyPress sets it on OUTPUT or ENTER keys even when
        /// the name fails validation, and OnEnterGroupNameButtonPress passes it on unchecked.
        /// </summary>
        private string targetTagName = "";
        /// <summary>
        /// Preferred usernames of members counted as invited during the current invite run. Its
        /// count picks the toast text and sets the failure total in showFriendsResult.
        /// </summary>
        List<string> successInvitated = new List<string>();

        /// <summary>
        /// Latest room state reported by an RTM invite handler, copied in field by field by
        /// OnPropertyChangedCalback.
        /// </summary>
        class RoomOwnerProperty  {
            public OwnerStatus status = OwnerStatus.Unknown;
            public bool isAtHome = false;
            public int maxCapacity = 0;
            public int currentcapacity = 0;
        }
        /// <summary>
        /// A single instance shared by every invitation. StartConnectingToFriendChannel does not
        /// reset it when it swaps handlers, so it holds the last values reported.
        /// </summary>
        RoomOwnerProperty friendRoomProperty = new RoomOwnerProperty();
        /// <summary>
        /// Group id that OnOptionsMenuDeletePress sends to optionsMenuDeleteCallback.
        /// SetFriendGroupId sets it and ResetData empties it.
        /// </summary>
        private string friendGroupID = "";

        public FriendGraph.IChat CurrentChat
        {
            get
            {
                return currentChat;
            }
        }

        public string TargetTagName {
            get {
                return targetTagName;
            }
        }

        /// <summary>
        /// Runs each time the component is enabled. It refreshes the localized view text, applies
        /// the tag-name length limit, then registers the invite callbacks with the RTM user
        /// manager.
        /// </summary>
        public void OnEnable()
        {
            // These local handlers only write a log line. Of the callbacks registered below, only
            // OnPropertyChangedCalback changes any state.
            void OnJoinChannelSuccess(object sender, EventArgs e)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnJoinChannelSuccess]");
            }
            void OnJoinChannelFail(object sender, EventArgs e)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnJoinChannelFail]");
            }
            void OnRTMAccepted(object sender, string e)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnRTMAccepted]");
            }
            void OnRTMCanceled(object sender, DenyResponse e)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnRTMCanceled]");
            }
            void OnConnectionConnected(object sender, EventArgs e)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnConnectionConnected]");
            }
            void OnConnectionDisconnected(object sender, EventArgs e)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnConnectionDisconnected]");
            }
            void OnOwnerLeftChannel(object sender, string e)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnOwnerLeftChannel]");
            }

            // The length limit given to the view is the same MAX_TAG_NAME_LENGTH that
            // CheckInputtingGroupNameLength enforces, so the input field and the validation agree
            // at 30.
            addressBookDetailAreaView.ChangeDetailAreaViewLanguage();
            addressBookDetailAreaView.SetMaxTagNameLength(MAX_TAG_NAME_LENGTH);
            ChangeCreateTagViewLanguage();
            SyncRTMUserManager.instance.RegisterInviteCallback(OnPropertyChangedCalback, OnJoinChannelSuccess, OnJoinChannelFail, OnRTMAccepted, OnRTMCanceled, OnConnectionConnected, OnConnectionDisconnected, OnOwnerLeftChannel);
        }

        public void ChangeCreateTagViewLanguage()
        {
            addressBookDetailAreaView.ChangeDetailAreaViewLanguage();
        }

        /// <summary>
        /// Clears exactly seven callbacks. selectUserProfileCallback, addUserItemCallback, the
        /// invite, message and edit-name callbacks, and startChatCallback keep their values.
        /// </summary>
        public void ClearCallbacks()
        {
            backButtonCallback = null;
            enterGroupNameButtonCallback = null;
            cancelButtonCallback = null;
            optionsMenuBtnPressCallback = null;
            optionsMenuEditCallback = null;
            chatRoomDetailOptionsMenuLeaveCallback = null;
            optionsMenuDeleteCallback = null;
        }

        /// <summary>
        /// Returns the panel to its non-editing state. Callbacks are cleared first, then the tag
        /// name, the edit flag and the view's button text, edit UI, placeholder, input and error
        /// hint, and last the friend group id.
        /// </summary>
        public void ResetData()
        {
            ClearCallbacks();
            targetTagName = "";
            isEditGroupChatMode = false;
            addressBookDetailAreaView.UpdateCreateTagButtonText(isEditGroupChatMode);
            addressBookDetailAreaView.SetEditChatGroupNameUiMode(false);
            addressBookDetailAreaView.SetEditChatGroupNameInputFieldPlaceHolder("STRING_AddressBook_Edit_GroupName");
            addressBookDetailAreaView.ResetTagNameInputField();
            addressBookDetailAreaView.SetTagNameErrorHintText("");
            friendGroupID = "";
        }

        /// <summary>
        /// Button text follows the flag passed in. The edit-name input UI is not switched here.
        /// </summary>
        public void SetEditChatUiMode(bool isEditGroupChatMode)
        {
            this.isEditGroupChatMode = isEditGroupChatMode;
            addressBookDetailAreaView.UpdateCreateTagButtonText(isEditGroupChatMode);
        }

        /// <summary>
        /// Keeps the stored name and the input field in step, so a later
        /// OnEnterGroupNameButtonPress sends what the user sees.
        /// </summary>
        public void SetTargetTagName(string value)
        {
            targetTagName = value;
            addressBookDetailAreaView.SetTagNameToInputField(targetTagName);
        }

        /// <summary>
        /// The keyboard is closed and the edit UI left before the callback runs, and the current
        /// targetTagName is sent with no validation step.
        /// </summary>
        public void OnEnterGroupNameButtonPress()
        {
            keyboardSpawner.CloseInRoomKeyboard();
            addressBookDetailAreaView.SetEditChatGroupNameUiMode(false);
            enterGroupNameButtonCallback?.Invoke(targetTagName);
        }

        /// <summary>
        /// Closes the in-room keyboard first so it does not stay open after the caller leaves this
        /// view.
        /// </summary>
        public void OnCancelButtonPress()
        {
            keyboardSpawner.CloseInRoomKeyboard();
            cancelButtonCallback?.Invoke();
        }

        public void OnCreateTagInputFieldPress()
        {
        }

        public void OnEditGroupChatNameBtnPress()
        {
            editGroupChatNameBtnPressCallback?.Invoke();
        }

        /// <summary>
        /// Every key press raises a UI click event. Only OUTPUT or ENTER keys commit text and run
        /// validation; other keys change nothing else.
        /// </summary>
        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.ClickEvent());

            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // The text is stored and shown before it is checked, so a rejected name stays in
                // targetTagName and the input field alongside its error hint.
                targetTagName = text;
                addressBookDetailAreaView.SetTagNameToInputField(targetTagName);

                // The empty check runs before the length check. A lone newline gets the empty-name
                // warning; a 31-character name passes the first check and gets the exceed-limit
                // warning.
                if (!CheckInputtingGroupNameNotEmpty(targetTagName))
                {
                    addressBookDetailAreaView.SetTagNameErrorHintText("STRING_AddressBook_Chat_Edit_Group_Name_Warning");
                    return;
                }

                if (!CheckInputtingGroupNameLength(targetTagName))
                {
                    addressBookDetailAreaView.SetTagNameErrorHintText("STRING_AddressBook_NameExceedLimit");
                    return;
                }

                // Both checks passed, so any earlier error hint is cleared.
                addressBookDetailAreaView.SetTagNameErrorHintText("");
            }
        }

        /// <summary>
        /// Tests the targetTagName field. It rejects null, an empty string, and a string that is
        /// exactly one newline; a name such as "\nA" passes.
        /// </summary>
        private bool CheckInputtingGroupNameNotEmpty(string value)
        {
            if (!String.IsNullOrEmpty(targetTagName) && targetTagName != "\n")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts lengths from 1 through MAX_TAG_NAME_LENGTH inclusive: a 30-character name
        /// returns true, and a 31-character name returns false.
        /// </summary>
        private bool CheckInputtingGroupNameLength(string value)
        {
            if (targetTagName.Length > 0 && targetTagName.Length <= MAX_TAG_NAME_LENGTH)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Largest group or tag name length, in UTF-16 characters as counted by string.Length.
        /// </summary>
        const int MAX_TAG_NAME_LENGTH = 30;

        bool isEditGroupChatMode;

        [SerializeField]
        AddressBookDetailAreaView addressBookDetailAreaView;

        [SerializeField]
        AddressBookDialogManager addressBookDialogManager;

        public Action<string> enterGroupNameButtonCallback;

        public Action cancelButtonCallback;

        [SerializeField]
        BaseKeyBoardSpawner keyboardSpawner;

        /// <summary>
        /// Destroys the tracked row GameObjects and empties all three per-member collections.
        /// AddFriendItem calls it first, so a rebuild never appends to an old list.
        /// </summary>
        public void ClearItems()
        {
            foreach (AddressBookUserContactFriendItemLController item in userItemList)
            {
                Destroy(item.gameObject);
            }
            userItemList.Clear();
            localFriendInfosList.Clear();
            iriAndContactFriendItemDictionary.Clear();
        }


        /// <summary>
        /// Stores the chat, fills the header for a group chat, and rebuilds the member rows for any
        /// non-null chat. A non-group chat only logs an error, but its rows are still built below.
        /// </summary>
        public void SetChat(FriendGraph.IChat theChat)
        {
            currentChat = theChat;
            if (currentChat != null)
            {
                if (currentChat.Type == ChatType.Group_Chat)
                {
                    // The title uses Member.Total, while the member-number label uses the count of
                    // the loaded Member.Data list, so the two numbers can differ.
                    SetUserListViewTitle(theChat.Name, theChat.Member.Total);
                    SetUserListViewTitleHeadIcon(theChat.Member.Data);
                    addressBookDetailAreaView.SetGroupMemberNumber(currentChat.Member.Data.Count);
                }
                else
                {
                    Debug.LogError("[AddressBookDetailAreaUsersListController][SetChat] Unexpect case.");
                }
            }
            else
            {
                // With no chat, only the add-user row is hidden. The existing rows and per-member
                // lists are left as they were.
                SetGameObjectActive(addUserItemObject, false);
            }

            // Rebuilding the rows this way discards all current rows and pending mutual counts for
            // the previous member list.
            if (currentChat != null)
            {
                AddFriendItem(currentChat.Member.Data);
            }
        }

        /// <summary>
        /// Applies an updated chat only when it has the same TargetIri as the current one. Only the
        /// title and head icons are refreshed; the rows and member-number label keep their earlier
        /// values.
        /// </summary>
        public void UpdateChat(FriendGraph.IChat theChat)
        {
            if (theChat != null && currentChat != null && theChat.TargetIri == currentChat.TargetIri)
            {
                currentChat = theChat;
                if (theChat.Type == ChatType.Group_Chat)
                {
                    SetUserListViewTitle(theChat.Name, theChat.Member.Total);
                    SetUserListViewTitleHeadIcon(theChat.Member.Data);
                }
                else
                {
                    Debug.LogError("[AddressBookDetailAreaUsersListController][UpdateChat] Unexpect type:" + theChat.Type);
                }
            }
        }

        /// <summary>
        /// Friend-group version of SetChat. The caller supplies the count for both the title and
        /// the member-number label, and the rows come from groupMembers.
        /// </summary>
        public void SetGroup(string groupName, List<FriendGraph.IUserRelationship> groupMembers, int groupMemberCount)
        {
            SetUserListViewTitle(groupName, groupMemberCount);
            SetUserListViewTitleHeadIcon(groupMembers);
            addressBookDetailAreaView.SetGroupMemberNumber(groupMemberCount);
            AddFriendItem(groupMembers);
        }

        private void SetUserListViewTitle(string title, int groupNumber)
        {
            addressBookDetailAreaView.SetUserListViewTitle(title, groupNumber);
        }

        private void SetUserListViewTitleHeadIcon(List<FriendGraph.IUserRelationship> users)
        {
            addressBookDetailAreaView.SetUserListViewTitleHeadIcon(users);
        }

        public void OnBackButtonPress()
        {
            keyboardSpawner.CloseInRoomKeyboard();
            backButtonCallback?.Invoke();
        }

        /// <summary>
        /// These pass-through methods only toggle or read pieces of the detail view and keep no
        /// state of their own.
        /// </summary>
        public void EnableTopBackButton(bool enable)
        {
            addressBookDetailAreaView.EnableTopBackButton(enable);
        }

        public void enableControlButtonsUIRoot(bool enable)
        {
            addressBookDetailAreaView.EnableControlButtonsRoot(enable);
        }

        public void enableMessageButton(bool enable)
        {
            addressBookDetailAreaView.EnableMessageButton(enable);
        }

        public void enableInviteButton(bool enable)
        {
            addressBookDetailAreaView.EnableInviteButton(enable);
        }

        public void enableCancelInviteButton(bool enable)
        {
            addressBookDetailAreaView.EnableCancelInviteButton(enable);
        }

        public bool getInviteButtonActiveSelf() {
            return addressBookDetailAreaView.GetInviteButtonActiveSelf();
        }

        public void enablePrivateTalkButton(bool enable)
        {
            addressBookDetailAreaView.EnablePrivateTalkButton(enable);
        }

        public Action<string> optionsMenuDeleteCallback;
        public Action<FriendGraphChat> chatRoomDetailOptionsMenuLeaveCallback;

        /// <summary>
        /// Forwards to messageBtnPressCallback, which ClearCallbacks does not reset.
        /// </summary>
        public void OnMessageButtonPress() {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnMessageButtonPress]");
            messageBtnPressCallback?.Invoke();
        }

        public void OnOptionsButtonPress() {
            optionsMenuBtnPressCallback?.Invoke();
        }

        /// <summary>
        /// Toggles the shared options menu. The chat-room version shows Leave and hides Delete.
        /// </summary>
        public void OnChatRoomDetailOptionsButtonPress()
        {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnChatRoomDetailOptionsButtonPress]");
            if (addressBookDetailAreaView.IsChatRoomDetailOptionsMenuOpened())
            {
                addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
            }
            else
            {               
                addressBookDetailAreaView.EnableChatRoomDetailOptionsMenu();
                addressBookDetailAreaView.EnableOptionsMenuLeaveButton(true);
                addressBookDetailAreaView.EnableOptionsMenuDeleteButton(false);
            }
        }

        /// <summary>
        /// Same toggle as the chat-room version, but for a friend group it shows Delete and hides
        /// Leave, so one menu serves both detail types.
        /// </summary>
        public void OnGroupDetailOptionsButtonPress()
        {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnGroupDetailOptionsButtonPress]");
            if (addressBookDetailAreaView.IsChatRoomDetailOptionsMenuOpened())
            {
                addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
            }
            else
            {
                addressBookDetailAreaView.EnableChatRoomDetailOptionsMenu();
                addressBookDetailAreaView.EnableOptionsMenuLeaveButton(false);
                addressBookDetailAreaView.EnableOptionsMenuDeleteButton(true);
            }
        }

        public void OnOptionsMenuEditPress()
        {
            optionsMenuEditCallback?.Invoke();
        }

        /// <summary>
        /// Passes currentChat, which can be null if SetChat was last given null.
        /// </summary>
        public void OnChatRoomDetailOptionsMenuLeavePress()
        {
            chatRoomDetailOptionsMenuLeaveCallback?.Invoke(currentChat);
        }

        /// <summary>
        /// Must be called before the delete option is pressed, or OnOptionsMenuDeletePress sends
        /// the empty string that ResetData leaves.
        /// </summary>
        public void SetFriendGroupId(string groupId) {
            friendGroupID = groupId;
        }

        public void OnOptionsMenuDeletePress()
        {
            optionsMenuDeleteCallback?.Invoke(friendGroupID);
        }

        /// <summary>
        /// Hands the current chat to the owner so it can open an add-member flow for it.
        /// </summary>
        public void OnAddUserItemClick()
        {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnAddUserItemClick]");
            addUserItemCallback?.Invoke(currentChat);
        }

        /// <summary>
        /// Rebuilds the rows for userList. Old rows are destroyed, a row is created per member, and
        /// each row with a controller is wired to the profile callback and indexed by Iri. Mutual
        /// counts are then requested and the rows sorted by name.
        /// </summary>
        public void AddFriendItem(List<FriendGraph.IUserRelationship> userList)
        {
            ClearItems();
            foreach (FriendGraph.IUserRelationship friendDataItem in userList)
            {
                // The view may return null or an object without the row controller. Such members
                // get no tracked row, dictionary entry or profile callback.
                GameObject itemObj = addressBookDetailAreaView.AddChatGroupMemberItem(friendDataItem);
                if (itemObj != null)
                {
                    AddressBookUserContactFriendItemLController ctrl = itemObj.GetComponent<AddressBookUserContactFriendItemLController>();
                    if (ctrl != null)
                    {
                        ctrl.SetFriendItem(friendDataItem);
                        userItemList.Add(ctrl);
                        ctrl.selectedItemCallback = OnPressUserProfileCallback;
                        // Dictionary.Add throws on a repeated key, so each Iri in userList must be
                        // unique.
                        iriAndContactFriendItemDictionary.Add(friendDataItem.Iri, itemObj.GetComponent<AddressBookUserContactFriendItemLView>());
                    }
                }
            }

            // localFriendInfosList is filled inside this call in userList order, before the rows
            // are sorted. The tab argument is always ContactList here.
            GetChatMembersFriends(PDSPanelAddressBookController.ActiveTab.ContactList, userList);
            // Sorting reorders only userItemList and the sibling order. The info list keeps the
            // input order that the mutual-count callback pairs by position.
            UpdateItemsOrderByName();
        }

        /// <summary>
        /// Walks indexes up to the number of dictionary entries, looks up the row for the Iri
        /// stored at that position in localFriendInfosList, and sets its mutual count. The
        /// add-friend button is shown only for members who are not friends.
        /// </summary>
        void RefreshUserItems()
        {            
            for (int i = 0; i < iriAndContactFriendItemDictionary.Count; i++) 
            {
                AddressBookUserContactFriendItemLView tmpView = null;
                if (iriAndContactFriendItemDictionary.TryGetValue(localFriendInfosList[i].Iri, out tmpView))
                {
                    Debug.LogWarning("[AddressBookDetailAreaUsersListController][RefreshUserItems] Name=" + localFriendInfosList[i].Name + " in Dictionary");
                    tmpView.SetMutualCount(localFriendInfosList[i].mutualCount);
                    // isMutual is true only for members whose Status was "FRIEND", so the button
                    // is hidden for existing friends and offered to everyone else.
                    tmpView.ShowAddFriendButton(!localFriendInfosList[i].isMutual, localFriendInfosList[i].Iri);
                }
                else
                {
                    Debug.LogWarning("[AddressBookDetailAreaUsersListController][RefreshUserItems] Not found " + localFriendInfosList[i].Name + " in Dictionary");
                }
            }
        }

        /// <summary>
        /// Destroys the first row whose relationship Iri matches and drops its dictionary entry.
        /// localFriendInfosList is not changed.
        /// </summary>
        void RemoveUserItem(string targetIri) 
        {
            for (int i = 0; i < userItemList.Count; i++)
            {
                if (userItemList[i].UserRelationship.Iri == targetIri)
                {
                    Destroy(userItemList[i].gameObject);
                    userItemList.RemoveAt(i);
                    break;
                }
            }
            iriAndContactFriendItemDictionary.Remove(targetIri);
        }

        /// <summary>
        /// Forwards the member to selectUserProfileCallback and does nothing else.
        /// </summary>
        void OnUserItemProfileIconCallback(FriendGraphUserRelationship f)
        {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnUserItemProfileIconCallback] User:" + SyncStringUtils.GetHideString(f.Name, 3));
            selectUserProfileCallback?.Invoke(f);
        }

        /// <summary>
        /// Despite the unfriend name, this confirms and then removes the member from the current
        /// group chat. The dialog title and message are built by formatting the localized templates
        /// with the member's name.
        /// </summary>
        void OnUserItemUnfriendIconCallback(FriendGraphUserRelationship f)
        {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnUserItemUnfriendIconCallback] User:" + SyncStringUtils.GetHideString(f.Name, 3));
            string title = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Dialog_Remove_Title"), f.Name);
            string desc = String.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Dialog_Remove_Message"), f.Name);
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog("", title,
                                                                "", desc,
                                                                "STRING_HostControl_BtnHint_RemoveHostBtn", "Remove",
                                                                "STRING_BtnHint_Cancel", "Cancel",
                                                                () => {
                                                                    // Remove
                                                                    Debug.Log("[AddressBookDetailAreaUsersListController][OnRemoveGroupMemberConfirm]");
                                                                    // The request carries the current Unix time in
                                                                    // milliseconds. The loading screen is enabled right
                                                                    // after the call, on the line that follows it.
                                                                    VRMeetingAddressBookDataManager.instance.RemoveGroupChatMember(currentChat, f, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                                                                        (FriendGraphSession session, long requestTime, IGroupChatMemberResponse response) =>
                                                                        {
                                                                            // The three result lists are joined only for the log
                                                                            // line. The row is removed whatever they contain.
                                                                            string Duplicate = ParseListResult(response.Duplicate);
                                                                            string Fail = ParseListResult(response.Fail);
                                                                            string Success = ParseListResult(response.Success);
                                                                            Debug.Log("[AddressBookDetailAreaUsersListController][OnRemoveMemberComplete] Success:" + Success + ", Fail:" + Fail + ", Duplicate:" + Duplicate);
                                                                            // The row goes first. The result UI then runs its
                                                                            // callback to bring back the member list view.
                                                                            RemoveUserItem(f.Iri);
                                                                            addressBookDetailAreaView.EnableRemoveGroupChatMemberRequestResultUI(() => {
                                                                                addressBookDetailAreaView.EnableUserListViewUI();
                                                                            });
                                                                        },
                                                                        (session, requestTime, errorResponse) =>
                                                                        {
                                                                            // On failure, the empty-chat view replaces the
                                                                            // loading screen only if the loading screen is still
                                                                            // showing. Otherwise the UI is left as it is.
                                                                            Debug.Log(string.Format("[AddressBookDetailAreaUsersListController][OnRemoveMemberFailed] {0}, {1}", requestTime, errorResponse.Msg));
                                                                            if (addressBookDetailAreaView.IsLoadingUiVisible())
                                                                            {
                                                                                addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                                                                            }                                                                            
                                                                        });
                                                                    addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.CurrentActiveTab);
                                                                }, 
                                                                OnRemoveGroupMemberCancel);

            // Declared after its use, which C# allows for local functions. It only logs.
            void OnRemoveGroupMemberCancel()
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnRemoveGroupMemberCancel]");
            }
        }

        /// <summary>
        /// Adds one LocalFriendInfo per member, friend or not by Status, and collects the Iris. It
        /// then asks for the friend lists of all those members in one request. The tab parameter is
        /// not read here.
        /// </summary>
        public void GetChatMembersFriends(PDSPanelAddressBookController.ActiveTab tab, List<FriendGraph.IUserRelationship> chatMembers)
        {
            List<string> allChatMembersIris = new List<string>();

            foreach (FriendGraph.IUserRelationship user in chatMembers) {
                localFriendInfosList.Add(new LocalFriendInfo(user.Name, user.PreferredUsername, user.Status.Equals("FRIEND") ? true : false));
                allChatMembersIris.Add(user.Iri);
            }            
            
            Debug.Log(string.Format("[AddressBookDetailAreaUsersListController::GetChatMembersFriends]  RetrieveFriendFriendsList ++  iris.Count={0}", allChatMembersIris.Count));
            // The count requested equals the number of chat members, and only
            // FriendshipStatus.Friend entries are asked for.
            VRMeetingAddressBookDataManager.instance.RetrieveFriendFriendsList(
                0, chatMembers.Count, false, allChatMembersIris, FriendshipStatus.Friend, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (List<UserFriendInfos> allChatMembersFriends) =>
                {
                    int localFriendInfoIndex = 0;
                    Debug.Log(string.Format("[AddressBookDetailAreaUsersListController::GetChatMembersFriends] allChatMembersFriends={0}  Count={1}", allChatMembersFriends, allChatMembersFriends.Count));
                    // Results are matched to localFriendInfosList by position. The i-th returned
                    // entry supplies the Iri and mutual count for the i-th member added above, and
                    // the Iri is first set here.
                    foreach (FriendGraph.IUserFriendInfos target in allChatMembersFriends)
                    {
                        localFriendInfosList[localFriendInfoIndex].Iri = target.Iri;
                        var mutualCount = 0;
                        // Example: a returned entry whose Data holds three relationships with
                        // Status "FRIEND" and one with another status gives a mutual count of 3.
                        foreach (FriendGraph.IUserRelationship FriendInfo in target.Data)
                        {
                            if (FriendInfo.Status.Equals("FRIEND"))
                            {
                                mutualCount++;
                            }
                        }
                        localFriendInfosList[localFriendInfoIndex].mutualCount = mutualCount;
                        localFriendInfoIndex++;
                    }
                    // Rows exist by this point, since AddFriendItem created them before making the
                    // request.
                    RefreshUserItems();
                    Debug.Log(string.Format("[AddressBookDetailAreaUsersListController::GetChatMembersFriends]  RetrieveFriendFriendsList --  chatMembers.Count={0}", chatMembers.Count));
                },
                OnFailed
            );

            // A failed request only logs. The rows keep whatever mutual counts they showed before.
            void OnFailed(ErrorResponse error)
            {
                Debug.LogError("[AddressBookDetailAreaUsersListController::GetChatMembersFriends] OnFailed error=" + error.Msg);
            }
        }

        /// <summary>
        /// Joins with ", " between items and none after the last: ["a","b","c"] gives "a, b, c",
        /// and an empty list gives "". values must not be null.
        /// </summary>
        private string ParseListResult(List<string> values)
        {
            string resultStr = "";
            for (int i = 0; i < values.Count; i++)
            {
                resultStr += values[i] + (((i + 1) < values.Count) ? ", " : "");
            }
            return resultStr;
        }

        /// <summary>
        /// Sorts rows by relationship Name with culture-sensitive string.Compare. Each row is then
        /// moved to the end of its parent's children in that order, so the last row moved ends up
        /// last. With names "Cy", "Al", "Bo" the final order is Al, Bo, Cy.
        /// </summary>
        private void UpdateItemsOrderByName()
        {
            if (userItemList == null || userItemList.Count <= 1)
                return;

            userItemList.Sort((AddressBookUserContactFriendItemLController x, AddressBookUserContactFriendItemLController y) =>
                string.Compare(x.UserRelationship.Name, y.UserRelationship.Name)
            );
            foreach (AddressBookUserContactFriendItemLController item in userItemList)
            {
                if (item != null)
                {
                    item.transform.SetAsLastSibling();
                }
            }
        }

        /// <summary>
        /// Only forwards to the owner. The chat-wide invite run is started through
        /// InviteChatMembersToMyHome.
        /// </summary>
        public void OnInviteFriendsToMyHomePress()
        {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnInviteFriendsToMyHomePress]");
            inviteBtnPressCallback?.Invoke();
        }

        public void OnCancelInviteFriendsToMyHomePress()
        {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnCancelInviteFriendsToMyHomePress]");
            cancelInviteBtnPressCallback?.Invoke();
        }

        private void OnUnableSendRequstOKPress()
        {
        }

        public void OnTalkButtonPress()
        {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnTalkButtonPress]");
        }

        /// <summary>
        /// Clears the success list and failure count before starting, so each run reports only its
        /// own invitations. CheckAvailableChatMemberAndInvite alone does not reset them.
        /// </summary>
        void InviteChatMembersToMyHome(FriendGraph.IChat theChat)
        {
            successInvitated.Clear();
            failedInvitatedCount = 0;
            CheckAvailableChatMemberAndInvite(theChat);
        }

        // Invites the online members of the chat one by one, then shows how many invitations were sent.
        void CheckAvailableChatMemberAndInvite(FriendGraph.IChat theChat)
        {
            // Only one invite run can be active. Starting a new one stops the old coroutine, and
            // the stopped run never reaches showFriendsResult.
            if (inviteChatMembersToMyHomeCoroutine != null)
            {
                StopCoroutine(inviteChatMembersToMyHomeCoroutine);
            }
            inviteChatMembersToMyHomeCoroutine = DoInviteChatMembersToMyHome(theChat);
            StartCoroutine(inviteChatMembersToMyHomeCoroutine);
        }

        /// <summary>
        /// Skips null members, the local user (recorded in bHasMe) and members whose OnlineStatus
        /// is empty or "offline", and invites the rest. It yields one frame after each invitation
        /// attempt, not after skipped members.
        /// </summary>
        private IEnumerator DoInviteChatMembersToMyHome(FriendGraph.IChat theChat)
        {
            bool bHasMe = false;
            if (theChat != null && theChat.Member != null && theChat.Member.Data != null)
            {
                foreach (FriendGraph.IUserRelationship member in theChat.Member.Data)
                {
                    if (member == null)
                    {
                        continue;
                    }
                    // The local user is never invited. bHasMe lets showFriendsResult exclude them
                    // from the failure count.
                    if (member.Iri == VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.Me.Iri)
                    {
                        bHasMe = true;
                        continue;
                    }
                    if (string.IsNullOrEmpty(member.OnlineStatus) || member.OnlineStatus.Equals("offline"))
                    {
                        Debug.Log("[AddressBookDetailAreaUsersListController][CheckAvailableChatMemberAndInvite] Offline member skipped.");
                        continue;
                    }
                    DoInviteFriendToMyHome(member.Iri, member.PreferredUsername);
                    yield return null;
                }
            }
            // The field is cleared before reporting, so a run started from the result callbacks is
            // not stopped by mistake.
            inviteChatMembersToMyHomeCoroutine = null;
            showFriendsResult(bHasMe);
        }

        private VRMeeting.AgoraRtm.SyncRTMUserInviteHandler syncRTMUserInviteHandler;
        private int failedInvitatedCount;
        VRMeeting.AddressBook.InvitationType currentInvitationType;

        /// <summary>
        /// Replaces the single RTM invite handler with one for the target user's channel. Any
        /// earlier handler has its invite cancelled and is uninitialized first. A null argument
        /// returns before the existing handler is touched.
        /// </summary>
        void StartConnectingToFriendChannel(string targetUserIri, string preferredUsername)
        {
            Debug.Log("[AddressBookDetailAreaUsersListController][StartConnectingToFriendChannel]");
            if (targetUserIri == null || preferredUsername == null)
            {
                Debug.LogError("[AddressBookDetailAreaUsersListController][StartConnectingToFriendChannel] User is null.");
                return;
            }

            if (syncRTMUserInviteHandler != null)
            {
                syncRTMUserInviteHandler.CancelInvite();
                SyncRTMUserManager.instance.UnInitInviteHandler(syncRTMUserInviteHandler);
                syncRTMUserInviteHandler = null;
            }

            // The channel id comes from the account looked up for the target's Iri, so each member
            // gets its own channel.
            string accountId = VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(targetUserIri);
            syncRTMUserInviteHandler = SyncRTMUserManager.instance.InitInviteHandler(SyncRTMUserManager.GetUserChannelIdByAccoundId(accountId));

            if (syncRTMUserInviteHandler == null)
            {
                Debug.LogError("[AddressBookDetailAreaUsersListController][StartConnectingToFriendChannel] Init syncRTMUserInviteHandler failed.");
                return;
            }
        }
        private IEnumerator inviteChatMembersToMyHomeCoroutine;

        /// <summary>
        /// Invites one member. Empty Iri or username values return at once and are not counted as
        /// successes. The member counts as invited once the new handler reports an RTM connection,
        /// and the event is raised at that point.
        /// </summary>
        void DoInviteFriendToMyHome(string targetUserIri, string preferredUsername)
        {

            Debug.Log("[AddressBookDetailAreaUsersListController][DoInviteFriendToMyHome]  preferredUsername=" + preferredUsername);
            if (String.IsNullOrEmpty(targetUserIri) || String.IsNullOrEmpty(preferredUsername))
                return;

            // The instant-invite type is set here for every chat-member invitation, which makes
            // SendRTMInvitation take its second branch.
            currentInvitationType = VRMeeting.AddressBook.InvitationType.InstantInvite;

            StartConnectingToFriendChannel(targetUserIri, preferredUsername);

            if (syncRTMUserInviteHandler.IsRTMconnect())
            {
                SendRTMInvitation(targetUserIri, preferredUsername);
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.InviteFriendFromAddressbookEvent());
                successInvitated.Add(preferredUsername);
            }
            else
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][DoInviteFriendToMyHome] RTM disconnected. Popup reconnection dialog.");
            }
        }

        /// <summary>
        /// Builds the request for the current invitation type and sends it as JSON through the
        /// active handler. Nothing is sent unless friendRoomProperty.status, as last reported
        /// through OnPropertyChangedCalback, is Online.
        /// </summary>
        void SendRTMInvitation(string targetUserIri, string preferredUsername)
        {
            Debug.Log("AddressBookDetailAreaUsersListController::SendRTMInvitation  preferredUsername=" + preferredUsername);            
            if (syncRTMUserInviteHandler == null)
            {
                Debug.LogError("[AddressBookDetailAreaUsersListController][SendRTMInvitation] syncRTMUserInviteHandler is null.");
                return;
            }

            if (friendRoomProperty.status == OwnerStatus.Online)
            {
                // The join request identifies the initiator and the responder and carries no room
                // details. Its request is sent with invitationType 1.
                if (currentInvitationType == VRMeeting.AddressBook.InvitationType.JoinFriendHome)
                {
                    JoinFriendHomeRequestData requestData = new JoinFriendHomeRequestData();
                    requestData.initiatorRtmClientId = SyncRTMManager.instance.GetClientId();
                    requestData.initiatorDisplayName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                    requestData.initiatorBRARIBEXAccountId = CommonComponent.SocialManager.instance.GetLoggedAccountId();
                    requestData.responderBRARIBEXAccountId = VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(targetUserIri);
                    requestData.initiatorPublicId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    requestData.initiatorAvatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex.ToString();
                    requestData.initiatorAvatarId = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId;
                    requestData.initiatorCommunityPreferredName = VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.Me.PreferredUsername;
                    requestData.responderCommunityPreferredName = preferredUsername;
                    requestData.initiatorHeadIconUrl = VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.Me.HeadIconDataUrl;
                    string strData = JsonConvert.SerializeObject(requestData);
                    
                    InvitationRequest request = new InvitationRequest();
                    request.invitationType = 1;
                    request.requestData = requestData;

                    syncRTMUserInviteHandler.InvitePeer(JsonConvert.SerializeObject(request));
                }
                else if (currentInvitationType == VRMeeting.AddressBook.InvitationType.InstantInvite)
                {
                    // The instant-invite request adds the current room's id, token and guest code,
                    // plus capacity values, to the same initiator and responder fields. It is sent
                    // with invitationType 2.
                    InstantInvitationRequestData requestData = new InstantInvitationRequestData();
                    requestData.initiatorRtmClientId = SyncRTMManager.instance.GetClientId();
                    requestData.initiatorDisplayName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                    requestData.initiatorBRARIBEXAccountId = CommonComponent.SocialManager.instance.GetLoggedAccountId();
                    requestData.responderBRARIBEXAccountId = VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(targetUserIri);
                    requestData.initiatorPublicId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    requestData.initiatorAvatarIndex = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex.ToString();
                    requestData.initiatorAvatarId = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId;
                    requestData.initiatorCommunityPreferredName = VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.Me.PreferredUsername;
                    requestData.responderCommunityPreferredName = preferredUsername;
                    requestData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                    requestData.roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                    requestData.roomCode = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.guestCode;

                    requestData.initiatorHeadIconUrl = VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.Me.HeadIconDataUrl;

                    // The maximum capacity falls back to 0 when the session or room data is
                    // missing.
                    if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
                    {
                        requestData.roomMaxCapacity = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
                    }
                    else
                    {
                        requestData.roomMaxCapacity = 0;
                    }
                    if ((VRMeetingDataManager.instance != null) && (VRMeetingDataManager.instance.UsersData != null))
                    {
                        // Counts the other online users plus the sender. With 3 other users
                        // online, the request reports 4.
                        requestData.roomCurrentCapacity = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
                    }
                    else
                    {
                        requestData.roomCurrentCapacity = 1; // Myself
                    }
                    
                    string strData = JsonConvert.SerializeObject(requestData);

                    InvitationRequest request = new InvitationRequest();
                    request.invitationType = 2;
                    request.requestData = requestData;

                    syncRTMUserInviteHandler.InvitePeer(JsonConvert.SerializeObject(request));
                }
            }
        }

        /// <summary>
        /// Shows a toast for one invitation, a formatted toast for more than one, and nothing for
        /// zero. It then opens a dialog with the number of members who were not invited.
        /// </summary>
        private void showFriendsResult(bool bHasMe)
        {
            if (successInvitated.Count == 0)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][showFriendsResult] No invitation sent");                
            }
            else if (successInvitated.Count == 1)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][showFriendsResult] 1 invitation sent");
                CommonComponent.EventBus.TriggerEvent(new FriendGraphChatSentInvitationCallbackEvent(currentChat, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Invite_1_Sent_Toast")));
            }
            else
            {
                Debug.Log(string.Format("[AddressBookDetailAreaUsersListController][showFriendsResult] {0} invitations sent", successInvitated.Count));
                CommonComponent.EventBus.TriggerEvent(new FriendGraphChatSentInvitationCallbackEvent(currentChat, string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Invite_N_Sent_Toast"), successInvitated.Count)));
            }

            // Every member of currentChat who is not in successInvitated counts as not invited,
            // except the local user. Example: 5 members including the local user, 2 invited: 5 - 2
            // - 1 = 2.
            failedInvitatedCount = currentChat.Member.Data.Count - successInvitated.Count;
            if (bHasMe)
            {
                failedInvitatedCount--;
            }
            if (failedInvitatedCount > 0) {
                Debug.Log(string.Format("[AddressBookDetailAreaUsersListController][showFriendsResult]  We couldn't send the invitation because {0} users are currently offline.", failedInvitatedCount));
                // The dialog has a single OK button that only closes it, and no cancel action.
                addressBookDialogManager.OpenCommonConfirmOrcancelDialog("STRING_AddressBook_Chat_Invite_M_Sent_Failed_Dialog_Title", "", "", string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Invite_M_Sent_Failed_Dialog_Content"), failedInvitatedCount), "STRING_MessageMenu_Btn_OK", "", "", "",
                    () => {
                        Debug.Log("[AddressBookDetailAreaUsersListController][showFriendsResult][OnConfirmClick] Ok pressed.");
                        addressBookDialogManager.CloseDialog();
                    }, null);
            }
        }

        /// <summary>
        /// Ignores changes while no invite handler exists. Otherwise it copies the one property
        /// named by the event from the handler into friendRoomProperty, which is what
        /// SendRTMInvitation later checks.
        /// </summary>
        private void OnPropertyChangedCalback(object sender, PropertyChangedEventArgs evt)
        {
            if (syncRTMUserInviteHandler != null)
            {
                if (evt.PropertyName == "OwnerStatus")
                {
                    Debug.Log(string.Format("AddressBookDetailAreaUsersListController::OnPropertyChanged Owner status: {0}", syncRTMUserInviteHandler.OwnerStatus));
                    if (friendRoomProperty.status != syncRTMUserInviteHandler.OwnerStatus)
                    {
                        friendRoomProperty.status = syncRTMUserInviteHandler.OwnerStatus;
                    }
                }
                else if (evt.PropertyName == "IsOwnerAtHome")
                {
                    Debug.Log(string.Format("AddressBookDetailAreaUsersListController::OnPropertyChanged Owner at home: {0}", syncRTMUserInviteHandler.IsOwnerAtHome));
                    if (friendRoomProperty.isAtHome != syncRTMUserInviteHandler.IsOwnerAtHome)
                    {
                        friendRoomProperty.isAtHome = syncRTMUserInviteHandler.IsOwnerAtHome;
                    }
                }
                else if (evt.PropertyName == "MaxUsers")
                {
                    Debug.Log(string.Format("AddressBookDetailAreaUsersListController::OnPropertyChanged Max capacity: {0}", syncRTMUserInviteHandler.MaxUsers));
                    if (friendRoomProperty.maxCapacity != syncRTMUserInviteHandler.MaxUsers)
                    {
                        friendRoomProperty.maxCapacity = syncRTMUserInviteHandler.MaxUsers;
                    }
                }
                else if (evt.PropertyName == "CurUsers")
                {
                    Debug.Log(string.Format("AddressBookDetailAreaUsersListController::OnPropertyChanged Current capacity: {0}", syncRTMUserInviteHandler.CurUsers));
                    if (friendRoomProperty.currentcapacity != syncRTMUserInviteHandler.CurUsers)
                    {
                        friendRoomProperty.currentcapacity = syncRTMUserInviteHandler.CurUsers;
                    }
                }
            }
        }

        /// <summary>
        /// Owner-assigned callbacks. Of these, only backButtonCallback and the two options-menu
        /// callbacks are reset by ClearCallbacks.
        /// </summary>
        public Action backButtonCallback;
        public Action<FriendGraphUserRelationship> selectUserProfileCallback;
        public Action<FriendGraphChat> addUserItemCallback;

        public Action inviteBtnPressCallback;
        public Action cancelInviteBtnPressCallback;
        public Action messageBtnPressCallback;
        public Action optionsMenuBtnPressCallback;
        public Action optionsMenuEditCallback;
        public Action editGroupChatNameBtnPressCallback;

        /// <summary>
        /// Opens a member's profile and wires the profile controller's callbacks to this list.
        /// </summary>
        void OnPressUserProfileCallback(FriendGraphUserRelationship theUser) {
            Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback] Current chat theUser: " + SyncStringUtils.GetHideString(theUser.Name, 3));
            addressBookDetailAreaProfileController.SetUser(PDSPanelAddressBookController.CurrentActiveTab, theUser);
            // The profile controller's callbacks are cleared after the user is set and before the
            // assignments below, so only this list's callbacks stay attached.
            addressBookDetailAreaProfileController.ClearCallbacks();
            addressBookDetailAreaProfileController.EnableBackButton(true);
            addressBookDetailAreaProfileController.EnableOptionsByFriendShip(theUser);
            addressBookDetailAreaProfileController.sendFriendRequestCallback = OnProfileSendFriendRequest;
            addressBookDetailAreaProfileController.retractFriendRequestCallback = OnProfileRetractSentRequest;
            addressBookDetailAreaProfileController.acceptFriendRequestCallback = OnProfileAcceptReceivedRequest;
            addressBookDetailAreaProfileController.rejectFriendRequestCallback = OnProfileRejectReceivedRequest;
            addressBookDetailAreaProfileController.enterFriendHomeCallback = OnProfileEnterOtherHome;
            addressBookDetailAreaProfileController.inviteFriendToMyHomeCallback = OnProfileInviteFriendToMyHome;
            addressBookDetailAreaProfileController.favoriteSwitchCallback = OnFavoriteSwitch;
            // Returns from the profile to this member list without rebuilding the rows.
            addressBookDetailAreaProfileController.backCallback = (FriendGraphUserRelationship user) => {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnUserProfileToUserListBackCallback]");
                addressBookDetailAreaView.EnableUserListViewUI();
            };
            // Shows the loading screen, points the friend-friends list at the user and resets it,
            // then gives it a back route to the profile before switching to its view.
            addressBookDetailAreaProfileController.viewMoreCallback = (FriendGraphUserRelationship user) => {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnUserProfileViewMoreCallback]");
                addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.CurrentActiveTab);
                addressBookDetailAreaFriendFriendsListController.SetTargetFriend(user);
                addressBookDetailAreaFriendFriendsListController.ResetData();
                addressBookDetailAreaFriendFriendsListController.backCallback = ((FriendGraphUserRelationship user) => {
                    addressBookDetailAreaProfileController.EnableBackButton(true);
                    addressBookDetailAreaView.EnableUserProfileUI(PDSPanelAddressBookController.CurrentActiveTab);
                });
                addressBookDetailAreaView.EnableFriendFriendsListViewUI(PDSPanelAddressBookController.CurrentActiveTab);
            };
            // Resets the nickname editor before setting its target, so the reset cannot clear the
            // chosen user. Its back route leads to the profile.
            addressBookDetailAreaProfileController.editNickNameCallback = (FriendGraphUserRelationship user) => {
                    addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.CurrentActiveTab);
                    addressBookDetailAreaEditNickNameController.ResetData();
                    addressBookDetailAreaEditNickNameController.SetTargetUser(user);
                    addressBookDetailAreaEditNickNameController.backCallback = ((FriendGraphUserRelationship user) => {
                        addressBookDetailAreaProfileController.EnableBackButton(true);
                        addressBookDetailAreaView.EnableUserProfileUI(PDSPanelAddressBookController.CurrentActiveTab);
                    });
                    addressBookDetailAreaView.EnableEditNickNameUI();
            };
            // After unfriending, the profile back button is hidden and the detail area moves to
            // the chat view.
            addressBookDetailAreaProfileController.optionUnfriendCallback = (FriendGraphUserRelationship user) => {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnUserProfileUnfriendCallback] User: " + SyncStringUtils.GetHideString(user.Name, 3));
                addressBookDetailAreaProfileController.EnableBackButton(false);
                addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.CurrentActiveTab);
            };

            // On the GroupList tab, choosing chat raises an event for the address book panel and
            // calls startChatCallback. On other tabs the chat opens inside this detail area with
            // the chat layout width.
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.GroupList))
            {
                addressBookDetailAreaProfileController.chatCallback = (FriendGraphUserRelationship user) => {
                    Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnProfileChat]");
                    CommonComponent.EventBus.TriggerEvent(new PDSPanelAddressBookController.AddressBookUserProfileChatPressed(user));
                    startChatCallback?.Invoke();
                };
            }
            else
            {
                addressBookDetailAreaProfileController.chatCallback = ((FriendGraphUserRelationship user) => {
                    Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnUserProfileChatCallback] User: " + SyncStringUtils.GetHideString(user.Name, 3));
                    addressBookDetailAreaProfileController.EnableBackButton(false);
                    addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.CurrentActiveTab);
                    addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                });
            }

            // These profile handlers only log.
            void OnProfileSendFriendRequest(FriendGraph.IUser user)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnProfileSendFriendRequest]");
            }

            void OnProfileAcceptReceivedRequest(FriendGraph.IUser user)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnProfileAcceptReceivedRequest]");
            }

            void OnProfileRejectReceivedRequest(FriendGraph.IUser user)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnProfileRejectReceivedRequest]");
            }

            void OnProfileRetractSentRequest(FriendGraph.IUser user)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnProfileSendFriendRequest]");
            }

            void OnProfileEnterOtherHome(FriendGraph.IUser user)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnProfileEnterOtherHome]");
            }

            void OnProfileInviteFriendToMyHome(FriendGraph.IUser user)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnProfileInviteFriendToMyHome]");
            }

            void OnFavoriteSwitch(FriendGraph.IUserRelationship userNeedUpdate)
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnPressUserProfileCallback][OnFavoriteSwitch]");
            }

        }

        /// <summary>
        /// Does nothing for a null object and calls SetActive only when the state would change.
        /// </summary>
        void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null)
            {
                if (obj.activeSelf != value)
                {
                    obj.SetActive(value);
                }
            }
        }
    }
}
