/*
 * Keeps the chat column of an address-book panel in step with chat data: one list item per chat
 * lives in a dictionary keyed by chat iri, and the list is rebuilt or patched from data-manager
 * fetches and event-bus notifications. Selecting an item pushes the chat into the detail-area
 * controllers, whose button callbacks lead back here for profiles, muting, renaming, leaving,
 * member edits and multi-user invitations. A second mode turns the list into a friend picker: one
 * selected friend opens a private chat, several lead to a duplicate-group check and then group
 * creation. Chat search merges three server queries into one newest-first list. Item-spawning work
 * runs in coroutines that yield one frame per item, and Update toggles item colliders for rows
 * inside the scroll viewport, at most once per half second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FriendGraph.Model;
using FriendGraph;
using AgoraRtm;
using CommonComponent;
using SmartLocalization;
using VRMeeting.Events.PDS;
using VRMeeting.SyncUiObj;
using VRMeeting.AddressBook;
using VRMeeting.Events.FriendGraph;
using VRMeeting.AgoraRtm;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// A MonoBehaviour whose serialized references must all be assigned in the scene, since most
    /// methods use them without null checks; Update drives the collider refresh, and
    /// OnEnable/OnDisable pair every subscription they make.
    /// </summary>
    public class AddressBookChatListController : MonoBehaviour
    {
        /// <summary>
        /// Modes of the left column. ChatList is the normal chat list, CreateChatFriendList is the
        /// friend picker for starting a chat, and SearchFriendInCreateChat is that picker filtered
        /// by a keyword. Search dispatches only on the first two, so a search typed while already
        /// in SearchFriendInCreateChat does nothing.
        /// </summary>
        public enum ChatListActiveTab { SearchFriendInCreateChat, CreateChatFriendList, ChatList }
        /// <summary>
        /// Static, so the mode is shared by every instance and kept across disable and enable;
        /// EnableChatList, the start-a-chat flows, group creation and the search-bar close button
        /// each set it.
        /// </summary>
        private static ChatListActiveTab currentChatListActiveTab = ChatListActiveTab.ChatList;

        public static ChatListActiveTab CurrentChatListActiveTab { get { return currentChatListActiveTab; } }

        // Members of my organization (business community), to find chat members not in the chat data.
        public static List<FriendGraph.Business.IBusinessUser> sOrgMembers = new List<FriendGraph.Business.IBusinessUser>();

        [SerializeField]
        private VFB.AddressBookDialogManager addressBookDialogManager;
        [SerializeField]
        private AddressBookChatListView addressBookChatListView;
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField]
        private PDSUGUIScrollBarBoxColliderSizeHelper chatListScrollBarBoxColliderSizeHelper;

        [SerializeField]
        private AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;
        [SerializeField]
        private AddressBookDetailAreaChatController addressBookDetailAreaChatController;
        [SerializeField]
        private AddressBookDetailAreaRsrChatController addressBookDetailAreaRsrChatController;
        [SerializeField]
        private AddressBookDetailAreaEditUserListController addressBookDetailAreaEditUserListController;
        [SerializeField]
        private AddressBookDetailAreaUsersListController addressBookDetailAreaUsersListController;
        [SerializeField]
        private AddressBookDetailAreaEditChatMemberListController addressBookDetailAreaEditChatMemberListController;
        [SerializeField]
        private AddressBookDetailAreaFriendFriendsListController addressBookDetailAreaFriendFriendsListController;
        [SerializeField]
        private AddressBookDetailAreaEditNickNameController addressBookDetailAreaEditNickNameController;
        [SerializeField]
        private AddressBookExistChatGroupItemListController addressBookExistChatGroupItemListController;
        [SerializeField]
        private AddressBookMultipleInviteController addressBookMultipleInviteController;

        /// <summary>
        /// Section toggles for the search view; SearchChats switches all three off without firing
        /// their handlers, and the Collapse handlers flip them only when the matching result list
        /// has items.
        /// </summary>
        [SerializeField] private Toggle privateChatsToggle;
        [SerializeField] private Toggle groupsChatsToggle;
        [SerializeField] private Toggle chatsToggle;
        /// <summary>
        /// Parents for spawned search results. Every merged result is spawned under the
        /// private-chat root, whatever its category; the other two roots are only shown or hidden.
        /// </summary>
        [SerializeField] private Transform privateChatsSearchSpawnRoot;
        [SerializeField] private Transform groupChatsSearchSpawnRoot;
        [SerializeField] private Transform chatsSearchSpawnRoot;

        /// <summary>
        /// Read by HandleChatItemInteractable: the content and viewport rects plus the grid cell
        /// height decide which rows count as on screen.
        /// </summary>
        [SerializeField] private RectTransform chatListScrollContentRect;
        [SerializeField] private RectTransform chatListViewportRect;
        [SerializeField] private GridLayoutGroup chatListGridLayout;

        private int retrieveNoteNumberPerPage = 50;

        private FriendGraph.IChat currentSelectedChat;
        private long lastUpdateChatListTime;
        private Dictionary<string, INote> chatLatestNoteDictionary = new Dictionary<string, INote>();
        private IEnumerator generateChatListCoroutine;
        /// <summary>
        /// Key is the chat's TargetIri, or FAKE_PRIVATE_CHAT plus an iri for a temporary
        /// private-chat item made before the chat exists on the server. Items dropped through
        /// events are deactivated and removed from the map but not destroyed; only ClearChatList
        /// destroys them.
        /// </summary>
        private Dictionary<string, AddressBookChatItemController> iriAndChatItemDictionary = new Dictionary<string, AddressBookChatItemController>();
        /// <summary>
        /// Per chat iri, true while a multi-user invite sent from that group is taken to be
        /// pending; entries start as false when a real chat item is created and drive which of the
        /// invite and cancel-invite buttons is shown.
        /// </summary>
        private Dictionary<string, bool> iriAndChatGroupInvitedState = new Dictionary<string, bool>();
        private bool isSearching = false;
        /// <summary>
        /// The keyword of the last chat search. SearchChats skips a call whose keyword equals it,
        /// and EnableChatList resets it to empty so the same text can be searched again after
        /// returning to the list.
        /// </summary>
        private string currentSearchKeyword = "";
        private string targetGroupChatName = "";
        /// <summary>
        /// Same-keyword guard for the friend picker search; reset to empty whenever the picker is
        /// reopened or its search bar closed.
        /// </summary>
        private String currentSearchFriendsKeyword = "";
        /// <summary>
        /// Cap on group-name length, used both for the generated default name in createNewChatGroup
        /// and as the limit passed to the naming dialogs.
        /// </summary>
        private const int MAX_TAG_NAME_LENGTH = 30;
        /// <summary>
        /// The three raw result lists of one chat search; each server callback appends to its own
        /// list, and SearchChats clears all three before sending new requests.
        /// </summary>
        private List<IChat> searchPrivateChatResult = new List<IChat>();
        private List<IChat> searchGroupChatResult = new List<IChat>();
        private List<IChat> searchChatNotesResult = new List<IChat>();
        /// <summary>
        /// The merged search result, each chat tagged General or SearchNote so that selecting a
        /// note hit can jump to the matched note.
        /// </summary>
        private List<MixedChat> mixedSearchResult = new List<MixedChat>();
        /// <summary>
        /// The muted chats from the last muted-chat fetch; each fetch replaces the whole list, and
        /// IsMutedChat reads only this list.
        /// </summary>
        private List<Chat> localMutedChatList = new List<Chat>();
        private IEnumerator generateSearchResultCoroutine;
        /// <summary>
        /// Spawned search result items, destroyed when a newer search finishes so results do not
        /// pile up.
        /// </summary>
        private List<AddressBookChatItemController> searchResultItemList = new List<AddressBookChatItemController>();
        private IEnumerator generateFilterFriendListByKeywordCoroutine;
        /// <summary>
        /// Spawned friend picker rows; every rebuild of the picker destroys these first, and
        /// DisableChatList destroys them when the column closes.
        /// </summary>
        private List<AddressBookContactChooseItemController> friendGameObjectList = new List<AddressBookContactChooseItemController>();
        private IEnumerator checkChatGroupHasSameMembersCoroutine;
        /// <summary>
        /// Collider refresh throttle: the flag marks that item visibility may have changed, and the
        /// time keeps refreshes at least updateItemColliderPeriod seconds apart.
        /// </summary>
        private bool isNeedUpdateItemsCollider = false;
        private float lastUpdateItemColliderTime = 0;
        private const float updateItemColliderPeriod = 0.5f;
        /// <summary>
        /// Prefix for dictionary keys of temporary private-chat items, letting
        /// removeFakePrivateChatItem find them by substring and keeping them apart from real iris.
        /// </summary>
        private const string FAKE_PRIVATE_CHAT = "fake_private_chat";

        /// <summary>
        /// Called after a one-person pick opens the private chat, so the owner can react to the
        /// switch out of the picker.
        /// </summary>
        public Action startChatCallback;

        private void Awake()
        {
            // Puts the column into its default list view before the first frame.
            addressBookChatListView.EnableDefaultView();
        }

        private void OnEnable()
        {
            // Refreshes the column's text for the current language each time the panel is enabled,
            // since language events are only heard while enabled.
            addressBookChatListView.ChangeLanguage();
            // Every listener added here is removed in OnDisable; without that pairing, re-enabling
            // would register the handlers a second time and each event would be processed twice.
            EventBus.StartListeningEvent<FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            EventBus.StartListeningEvent<FriendGraphChatUpdateEvent>(OnFriendGraphChatUpdateEvent);
            EventBus.StartListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            EventBus.StartListeningEvent<FriendGraphChatListRefresh>(OnFriendGraphChatListRefresh);
            EventBus.StartListeningEvent<FriendGraphAutoRefresh>(OnFriendGraphAutoRefresh);

            // Wires the detail chat controller's buttons to this class before any chat is shown.
            SetCallbacks();
            
            // RTM Multiple Invite Callback
            SyncRTMUserMultipleInviteHandler rtmMultipleInviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
            // The same handler object is looked up in OnDisable so the four invite-result
            // callbacks can be unregistered; if none is returned, invite results are not shown in
            // the buttons.
            if (rtmMultipleInviteHandler != null)
            {
                rtmMultipleInviteHandler.RegisterInviteCallback(OnRTMMultipleInviteAccepted, OnRTMMultipleInviteDecline,
                                                                OnRTMMultipleInviteCancel, OnRTMMultipleInviteTimeout);
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][OnEnable] RTM MultipleInviteHandler is null");
            }
        }

        /// <summary>
        /// Reassigns every detail chat button callback. OnChatSelected calls it again because
        /// OnUserListSelectUserCallback clears these callbacks and reassigns only profile and
        /// unfriend for its temporary private chat.
        /// </summary>
        public void SetCallbacks()
        {
            addressBookDetailAreaRsrChatController.pressProfileCallback = OnPressProfileCallback;
            addressBookDetailAreaRsrChatController.pressMuteOrUnmuteCallback = OnPressMuteOrUnmuteCallback;
            addressBookDetailAreaRsrChatController.pressUnfriendCallback = OnPressUnfriendCallback;
            addressBookDetailAreaRsrChatController.pressDeleteCallback = OnPressDeleteChatCallback;
            addressBookDetailAreaRsrChatController.pressGroupProfileCallback = OnPressGroupProfileCallback;
            addressBookDetailAreaRsrChatController.pressGroupMuteOrUnmuteCallback = OnPressMuteOrUnmuteCallback;
            addressBookDetailAreaRsrChatController.pressEditGroupNameCallback = OnPressEditGroupNameCallback;
            addressBookDetailAreaRsrChatController.pressGroupInviteCallback = OnPressGroupInviteCallback;
            addressBookDetailAreaRsrChatController.pressLeaveGroupCallback = OnPressLeaveGroupCallback;
        }

        /// <summary>
        /// Mirrors OnEnable exactly, so a disabled panel receives no chat, note, language,
        /// friend-list or invite events.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<FriendGraphChatsChanged>(OnFriendGraphChatsChanged);
            EventBus.StopListeningEvent<FriendGraphChatUpdateEvent>(OnFriendGraphChatUpdateEvent);
            EventBus.StopListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            EventBus.StopListeningEvent<FriendGraphChatListRefresh>(OnFriendGraphChatListRefresh);
            EventBus.StopListeningEvent<FriendGraphAutoRefresh>(OnFriendGraphAutoRefresh);
            
            SyncRTMUserMultipleInviteHandler rtmMultipleInviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (rtmMultipleInviteHandler != null)
            {
                rtmMultipleInviteHandler.UnregisterInviteCallback(OnRTMMultipleInviteAccepted, OnRTMMultipleInviteDecline,
                                                                  OnRTMMultipleInviteCancel, OnRTMMultipleInviteTimeout);
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][OnDisable] RTM MultipleInviteHandler is null");
            }
        }

        /// <summary>
        /// Only a language change relabels the column; other settings changes are ignored here.
        /// </summary>
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                addressBookChatListView.ChangeLanguage();
            }
        }

        /// <summary>
        /// An accepted invite re-evaluates the buttons only when the selected chat is a group with
        /// a pending flag; showInviteSentButton then checks whether any member still has an
        /// invitation in the inviting state.
        /// </summary>
        private void OnRTMMultipleInviteAccepted(string inviteeAccount, InvitationData invitationData)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnRTMMultipleInviteAccepted] Invitation result: {0}", invitationData.invitationResult));
            if (currentSelectedChat != null && currentSelectedChat.Type == ChatType.Group_Chat &&
                this.iriAndChatGroupInvitedState[currentSelectedChat.TargetIri] == true)
            {
                showInviteSentButton();
            }
        }

        /// <summary>
        /// Same re-check as for an accepted invite: the cancel-invite button stays only while some
        /// member's invitation is still inviting.
        /// </summary>
        private void OnRTMMultipleInviteDecline(string inviteeAccount, InvitationData invitationData)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnRTMMultipleInviteDecline] Invitation result: {0}", invitationData.invitationResult));
            if (currentSelectedChat != null && currentSelectedChat.Type == ChatType.Group_Chat &&
                this.iriAndChatGroupInvitedState[currentSelectedChat.TargetIri] == true)
            {
                showInviteSentButton();
            }
        }

        /// <summary>
        /// Clearing the flag before the refresh makes showInviteSentButton take its short path,
        /// showing the invite button at once without fetching members.
        /// </summary>
        private void OnRTMMultipleInviteCancel(string inviteeAccount, InvitationData invitationData)
        {
            Debug.Log("[AddressBookChatListController][OnRTMMultipleInviteCancel]");
            if (currentSelectedChat != null && currentSelectedChat.Type == ChatType.Group_Chat &&
                this.iriAndChatGroupInvitedState[currentSelectedChat.TargetIri] == true)
            {
                this.iriAndChatGroupInvitedState[currentSelectedChat.TargetIri] = false;
                showInviteSentButton();
            }
        }
        
        /// <summary>
        /// A timed-out invite runs the same re-check as accept and decline.
        /// </summary>
        private void OnRTMMultipleInviteTimeout(string inviteeAccount, InvitationData invitationData)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnRTMMultipleInviteTimeout] Invitation result: {0}", invitationData.invitationResult));
            if (currentSelectedChat != null && currentSelectedChat.Type == ChatType.Group_Chat &&
                this.iriAndChatGroupInvitedState[currentSelectedChat.TargetIri] == true)
            {
                showInviteSentButton();
            }
        }

        /// <summary>
        /// Reopens the normal chat list. The empty-history state is set from the current item count
        /// first, then UpdateChatList fetches the muted chats and either rebuilds the list or
        /// refreshes items, correcting that state when it returns.
        /// </summary>
        public void EnableChatList()
        {
            currentSearchKeyword = "";
            addressBookChatListView.EnableChatListUI();
            addressBookChatListView.EnableDefaultView();
            addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
            addressBookChatListView.SetEmptyChatHistoryUI(this.iriAndChatItemDictionary.Count == 0);
            addressBookChatListView.SetCreateGroupButtonVisible(false);
            UpdateCreateGroupChatButtonInteractable(true);
            UpdateChatList();
            // The mode is set after UpdateChatList is called; the update's callback checks the
            // panel tab, not this mode.
            currentChatListActiveTab = ChatListActiveTab.ChatList;
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
        }

        /// <summary>
        /// Clearing the selection makes the next click on the same chat reopen it, since
        /// OnChatSelected ignores a repeat selection only while currentSelectedChat matches.
        /// </summary>
        public void DisableChatList()
        {
            currentSelectedChat = null;
            // With no argument, every temporary private-chat item is removed, so none is left over
            // when the column comes back.
            removeFakePrivateChatItem();
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (var friend in friendGameObjectList)
                {
                    Destroy(friend.gameObject);
                }
                friendGameObjectList.Clear();
            }
            addressBookChatListView.DisableChatListUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
        }

        /// <summary>
        /// Applies a diff of chats. Removed chats drop their temporary twin and their item is
        /// hidden and taken out of the map; new chats get a fresh item on top or, if already
        /// listed, have their data refreshed and are shown again.
        /// </summary>
        private void OnFriendGraphChatsChanged(FriendGraphChatsChanged theEvent)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnFriendGraphChatsChanged] removed:{0}, new:{1}", theEvent.removedChats.Count, theEvent.newChats.Count));
            foreach (var oldChat in theEvent.removedChats)
            {
                // A removed chat may have a temporary item keyed by prefix plus its iri; that one
                // is cleared first.
                if (!string.IsNullOrEmpty(oldChat.TargetIri))
                {
                    removeFakePrivateChatItem(FAKE_PRIVATE_CHAT + oldChat.TargetIri);
                }
                if (this.iriAndChatItemDictionary.ContainsKey(oldChat.TargetIri))
                {
                    // The item is marked not surviving and hidden rather than destroyed, and
                    // leaves the map so a later add creates a fresh item.
                    this.iriAndChatItemDictionary[oldChat.TargetIri].SetChatSurvival(false);
                    this.iriAndChatItemDictionary[oldChat.TargetIri].gameObject.SetActive(false);
                    this.iriAndChatItemDictionary.Remove(oldChat.TargetIri);
                }
            }
            // Walking backwards while moving each new item to the first sibling keeps the event's
            // order on screen: for new chats A, B, C the steps place C, then B, then A on top,
            // leaving A, B, C at the head of the list.
            for (int i = theEvent.newChats.Count - 1; i >= 0; i--)
            {
                IChat newChat = theEvent.newChats[i];
                if (!this.iriAndChatItemDictionary.ContainsKey(newChat.TargetIri))
                {
                    AddressBookChatItemController chatItemController = GenerateChatItem(newChat);
                    if (chatItemController != null)
                    {
                        this.iriAndChatItemDictionary.Add(newChat.TargetIri, chatItemController);
                        chatItemController.transform.SetAsFirstSibling();
                        // The invite flag starts false only if none exists, so a chat that is
                        // removed and comes back keeps its earlier flag.
                        if (!this.iriAndChatGroupInvitedState.ContainsKey(newChat.TargetIri))
                        this.iriAndChatGroupInvitedState.Add(newChat.TargetIri, false);
                    }
                    else
                    {
                        Debug.LogError("[AddressBookChatListController][OnFriendGraphChatsChanged] Can't find item controller");
                    }
                }
                else
                {
                    // UpdatedTime is compared with the current time in milliseconds, so only an
                    // item whose time is earlier than now is refreshed and made visible again.
                    long currentTimeInMillisseconds = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    if (this.iriAndChatItemDictionary[newChat.TargetIri].UpdatedTime < currentTimeInMillisseconds)
                    {
                        this.iriAndChatItemDictionary[newChat.TargetIri].SetChat(newChat, IsMutedChat(newChat.TargetIri));
                        this.iriAndChatItemDictionary[newChat.TargetIri].SetChatSurvival(true);
                        this.iriAndChatItemDictionary[newChat.TargetIri].gameObject.SetActive(true);
                    }
                }
            }
            
            // The wider refresh runs only while the list is on screen; a hidden list catches up on
            // the next EnableChatList.
            if (this.addressBookChatListView != null && this.addressBookChatListView.IsChatListUiVisible())
            {
                UpdateChatList();
            }
        }

        /// <summary>
        /// Updates one chat in place while the list is visible: the list item, the open chat detail
        /// if it shows this chat, and the group member list if that shows this chat all get the new
        /// data and mute state.
        /// </summary>
        private void OnFriendGraphChatUpdateEvent(FriendGraphChatUpdateEvent theEvent)
        {
            Debug.Log("[AddressBookChatListController][OnFriendGraphChatUpdateEvent] Chat updated. chatIri:" + theEvent.targetChat.TargetIri);
            if (this.addressBookChatListView != null && this.addressBookChatListView.IsChatListUiVisible())
            {
                string targetChatIri = theEvent.targetChat.TargetIri;
                if (this.iriAndChatItemDictionary.ContainsKey(targetChatIri))
                {
                    this.iriAndChatItemDictionary[targetChatIri].SetChat(theEvent.targetChat, IsMutedChat(theEvent.targetChat.TargetIri));
                    this.iriAndChatItemDictionary[targetChatIri].UpdateChatItemUi(IsMutedChat(theEvent.targetChat.TargetIri));
                }
                else
                {
                    Debug.LogError("[AddressBookChatListController][OnFriendGraphChatUpdateEvent] Unexpect to handle iri:" + targetChatIri);
                }

                // Matched by iri so another chat's update does not overwrite the open
                // conversation.
                if (addressBookDetailAreaRsrChatController.CurrentChatIri == targetChatIri)
                {
                    addressBookDetailAreaRsrChatController.UpdateChat(theEvent.targetChat, IsMutedChat(theEvent.targetChat.TargetIri));
                }

                if (addressBookDetailAreaUsersListController.CurrentChat != null &&
                    addressBookDetailAreaUsersListController.CurrentChat.TargetIri == targetChatIri)
                {
                    addressBookDetailAreaUsersListController.UpdateChat(theEvent.targetChat);
                }
                // Item content may have changed size, so visibility colliders are recalculated on
                // the next allowed refresh.
                this.isNeedUpdateItemsCollider = true;
            }
        }

        /// <summary>
        /// Handles a new note. A known chat with a newer note moves to the top with an updated
        /// preview and unread count; an unknown chat is fetched from the server and added.
        /// </summary>
        private void OnFriendGraphNoteChanged(FriendGraphNoteChanged theEvent)
        {
            Debug.Log("[AddressBookChatListController][OnFriendGraphNoteChanged] Note changed. chatIri: " + theEvent.chatIri);
            // A note for a temporary private chat means the chat now exists on the server; the
            // temporary item is removed first, so the lookup below misses and GetTargetChat
            // creates the real item.
            if (!string.IsNullOrEmpty(theEvent.chatIri))
            {
                removeFakePrivateChatItem(FAKE_PRIVATE_CHAT + theEvent.chatIri);
            }
            if (this.iriAndChatItemDictionary.ContainsKey(theEvent.chatIri))
            {
                bool isCurrentChat = (this.addressBookDetailAreaRsrChatController.CurrentChatIri == theEvent.chatIri);
                // Only a strictly newer note is applied; a note with an equal or older CreateTime
                // changes nothing, so out-of-order events cannot roll the preview back.
                if (theEvent.note.CreateTime > this.iriAndChatItemDictionary[theEvent.chatIri].ChatNote.CreateTime)
                {
                    this.iriAndChatItemDictionary[theEvent.chatIri].ChatNote = theEvent.note;
                    // The open chat is being read, so its unread count becomes 0 and its read
                    // marker points at the new note instead of counting up.
                    if (isCurrentChat)
                    {
                        this.iriAndChatItemDictionary[theEvent.chatIri].ChatReadStatus.UnreadCount = 0;
                        this.iriAndChatItemDictionary[theEvent.chatIri].ChatReadStatus.Iri = theEvent.note.Iri;
                    }
                    else
                    {
                        // Unread count rises by one for user notes and stays the same for system
                        // messages; for example an unread count of 2 becomes 3 after an ordinary
                        // note and stays 2 after a system note.
                        this.iriAndChatItemDictionary[theEvent.chatIri].ChatReadStatus.UnreadCount += (IsSystemMessage(theEvent.chatIri, theEvent.note) ? 0 : 1);
                    }
                    this.iriAndChatItemDictionary[theEvent.chatIri].UpdateChatItemUi(IsMutedChat(theEvent.chatIri));
                    // The item moves to the top of the list, making the list ordered by latest
                    // activity.
                    this.iriAndChatItemDictionary[theEvent.chatIri].transform.SetAsFirstSibling();
                    this.isNeedUpdateItemsCollider = true;
                }
            }
            else
            {
                Debug.Log("[AddressBookChatListController][OnFriendGraphNoteChanged] This chat doesn't exist in chat list. Get data from server.");
                GetTargetChat(theEvent.chatIri);
            }
        }

        /// <summary>
        /// Refetches the muted-chat list, replaces the local copy and then sets the open chat's
        /// mute flag to the given value; failures are only logged and leave the old list in place.
        /// </summary>
        private void SyncLocalMutedChatList(bool bMute)
        {
            // Asks for the first page of up to 10 muted chats, so IsMutedChat reports chats past
            // that page as unmuted.
            VRMeetingAddressBookDataManager.instance.RetrieveMutedChats(0, 10, true, DateTimeOffset.Now.ToUnixTimeMilliseconds(), new Action<List<Chat>>(
                (mutedChatList) => {
                    Debug.Log(string.Format("[AddressBookChatListController][SyncLocalMutedChatList][onCompleted] mutedChatList.Count={0}", mutedChatList.Count));
                    localMutedChatList.Clear();
                    localMutedChatList = mutedChatList;

                    addressBookDetailAreaRsrChatController.ChatMute = bMute;
                }), onFailed);

            void onFailed(ErrorResponse response)
            {
                Debug.LogError("[AddressBookChatListController][SyncLocalMutedChatList][onFailed]  Msg=" + response.Msg);
            }
        }

        /// <summary>
        /// Refreshes the muted-chat list, then rebuilds the whole chat list if the data manager
        /// fetched chats after the last rebuild, or else only redraws every existing item with its
        /// current mute state.
        /// </summary>
        private void UpdateChatList()
        {
            VRMeetingAddressBookDataManager.instance.RetrieveMutedChats(0, 10, true, DateTimeOffset.Now.ToUnixTimeMilliseconds(), new Action<List<Chat>>(
                (mutedChatList) => {
                    // The fetch is asynchronous, so by the time it returns the user may have left
                    // the chat tab; in that case nothing is touched, not even the muted list.
                    if (!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat))
                    {
                        return;
                    }
                    Debug.Log(string.Format("[AddressBookChatListController][UpdateChatList][onCompleted] mutedChatList.Count={0}", mutedChatList.Count));
                    localMutedChatList.Clear();
                    localMutedChatList = mutedChatList;

                    // LastRetrieveChatsTime newer than the stored time means the data manager
                    // holds chats this list has not seen; the stored time is advanced before
                    // generating so a second call during the build does not start another one.
                    if (this.lastUpdateChatListTime < VRMeetingAddressBookDataManager.instance.LastRetrieveChatsTime)
                    {
                        Debug.Log("[AddressBookChatListController][UpdateChatList] GenerateChatList...");
                        this.lastUpdateChatListTime = VRMeetingAddressBookDataManager.instance.LastRetrieveChatsTime;
                        this.addressBookChatListView.EnableListLoadingUI();
                        GenerateChatList(VRMeetingAddressBookDataManager.instance.ChatsList, OnGenerateChatListCompleted);
                    }
                    else
                    {
                        // Counts items whose IsChatSurvival is true and shows the empty-history
                        // state when that count is 0, while redrawing every item with its mute
                        // state.
                        int nonSurvivalChatCount = 0;
                        foreach (var chatItem in this.iriAndChatItemDictionary)
                        {
                            nonSurvivalChatCount += (chatItem.Value.IsChatSurvival ? 1 : 0);
                            chatItem.Value.UpdateChatItemUi(IsMutedChat(chatItem.Value.ChatActorIri));
                        }
                        this.addressBookChatListView.SetEmptyChatHistoryUI(nonSurvivalChatCount == 0);
                    }
                    this.isNeedUpdateItemsCollider = true;
                    return;
                }), onFailed);

            void onFailed(ErrorResponse response)
            {
                Debug.LogError("[AddressBookChatListController][UpdateChatList][onFailed]  Msg=" + response.Msg);
            }
        }

        /// <summary>
        /// Completion of a full rebuild. The list and empty state are shown only if the panel is
        /// still on the chat tab, because the coroutine may finish after the user switched tabs.
        /// </summary>
        private void OnGenerateChatListCompleted()
        {
            Debug.Log("[AddressBookChatListController][OnGenerateChatListCompleted]");
            if (PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Chat)
            {
                this.addressBookChatListView.EnableChatListUI();
                this.addressBookChatListView.SetEmptyChatHistoryUI(this.iriAndChatItemDictionary.Count == 0);
                this.isNeedUpdateItemsCollider = true;
            }
            else
            {
                Debug.Log(string.Format("[AddressBookChatListController][OnGenerateChatListCompleted] current at {0}", PDSPanelAddressBookController.CurrentActiveTab));
            }
        }

        /// <summary>
        /// Returns the live map, not a copy, so callers see and can change the same items this
        /// class uses.
        /// </summary>
        public Dictionary<string, AddressBookChatItemController> getIriAndChatItemDictionary()
        {
            return iriAndChatItemDictionary;
        }

        /// <summary>
        /// Destroys every item object and empties the map; the invite-state map is left as it is.
        /// </summary>
        private void ClearChatList()
        {
            Debug.Log("[AddressBookChatListController][ClearChatList]");
            foreach (var chatItem in this.iriAndChatItemDictionary)
            {
                Destroy(chatItem.Value.gameObject);
            }
            this.iriAndChatItemDictionary.Clear();
        }

        /// <summary>
        /// Spawns one item through the view, names it and wires its selection back to
        /// OnChatSelected; returns null when the view gives no object or the object has no item
        /// controller, and callers log and skip the chat then.
        /// </summary>
        private AddressBookChatItemController GenerateChatItem(IChat chat, Transform targetParent = null, ChatItemMode itemMode = ChatItemMode.General)
        {
            AddressBookChatItemController addressBookChatItemController = null;
            GameObject chatItem = this.addressBookChatListView.GenerateChatItem(targetParent);
            if (chatItem != null)
            {
                // The object name ends with the last five characters of the iri, or the whole iri
                // if it has five or fewer: an iri of length 9 uses Substring(4), so a group chat
                // with iri "abc123456" in General mode gets "ChatItem_Group_Chat_General_23456".
                chatItem.name = "ChatItem_" + chat.Type + "_" + itemMode.ToString() + "_" + chat.TargetIri.Substring(chat.TargetIri.Length > 5 ? chat.TargetIri.Length - 5 : 0);
                addressBookChatItemController = chatItem.GetComponent<AddressBookChatItemController>();
                if (addressBookChatItemController != null)
                {
                    addressBookChatItemController.selectedCallback = OnChatSelected;
                    addressBookChatItemController.SetChat(chat, IsMutedChat(chat.TargetIri), itemMode);
                }
            }
            return addressBookChatItemController;
        }

        /// <summary>
        /// Starts an asynchronous rebuild. The coroutine field keeps its last value after the
        /// coroutine finishes, so every call after the first stops it and destroys all items before
        /// rebuilding, and existing items are only reused on the very first build.
        /// </summary>
        public void GenerateChatList(List<IChat> chats, Action completedCallback)
        {
            // Kill the process if any
            if (this.generateChatListCoroutine != null)
            {
                StopCoroutine(this.generateChatListCoroutine);
                // Clear all old items
                ClearChatList();
            }

            // Async: generating chat list
            this.generateChatListCoroutine = DoGenerateChatListCoroutine(chats, completedCallback);
            // Storing the enumerator lets the next call stop this exact run.
            StartCoroutine(this.generateChatListCoroutine);
        }

        /// <summary>
        /// Creates or refreshes one item per chat in list order, then reports completion and
        /// resizes the scroll bar collider.
        /// </summary>
        private IEnumerator DoGenerateChatListCoroutine(List<IChat> chats, Action completedCallback)
        {
            Debug.Log("[AddressBookChatListController][DoGenerateChatListCoroutine]");
            // Instantiate new items base on chat list
            foreach (var chat in chats)
            {
                // One frame per chat spreads instantiation over frames: 40 chats take about 40
                // frames instead of one long frame.
                yield return null;
                // An item already keyed by this iri only gets new data, so the same chat never
                // gets two items.
                if (this.iriAndChatItemDictionary.ContainsKey(chat.TargetIri))
                {
                    Debug.Log("[AddressBookChatListController][DoGenerateChatListCoroutine] item exist, update data." + chat.TargetIri);
                    this.iriAndChatItemDictionary[chat.TargetIri].SetChat(chat, IsMutedChat(chat.TargetIri));
                }
                else
                {
                    AddressBookChatItemController chatItemController = GenerateChatItem(chat);
                    if (chatItemController != null)
                    {
                        this.iriAndChatItemDictionary.Add(chat.TargetIri, chatItemController);
                        if (!this.iriAndChatGroupInvitedState.ContainsKey(chat.TargetIri))
                            this.iriAndChatGroupInvitedState.Add(chat.TargetIri, false);
                    }
                    else
                    {
                        Debug.LogError("[AddressBookChatListController][DoGenerateChatListCoroutine] Can't find item controller");
                    }
                }
            }
            // Final
            if (completedCallback != null)
            {
                // The callback runs before the scroll bar collider is resized, in the same frame,
                // after the last item is created.
                completedCallback();
            }

            // The list height has changed, so the scroll bar's box collider is resized to match.
            if (this.chatListScrollBarBoxColliderSizeHelper != null)
            {
                this.chatListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// Opens the selected item's chat in the detail area. Items no longer in the map are
        /// ignored, temporary private-chat items are cleared, and clicking the already open chat
        /// does nothing.
        /// </summary>
        private void OnChatSelected(AddressBookChatItemController chatItem)
        {
            if (!this.iriAndChatItemDictionary.ContainsKey(chatItem.ChatActorIri))
            {
                Debug.Log("[AddressBookChatListController][OnChatItemSelected] Unexpect case. This chat item doesn't in dict.");
                return;
            }
            // Clearing temporary items happens before the same-chat check, so even a repeat click
            // removes them.
            removeFakePrivateChatItem();
            // Compared by iri because currentSelectedChat is a chat built from the item, not the
            // item itself.
            if (currentSelectedChat != null && currentSelectedChat.TargetIri == chatItem.ChatActorIri)
            {
                Debug.Log("[AddressBookChatListController][OnChatItemSelected] Same chat selected.");
                return;
            }

            Debug.Log("[AddressBookChatListController][OnChatItemSelected] Select chat item name: " + SyncStringUtils.GetHideString(chatItem.ChatName, 3));
            // The detail area gets a chat object generated from the item, which carries the item's
            // latest note and member data.
            currentSelectedChat = chatItem.GenerateIChat();
            // An item from a note search passes its matched note's iri so the chat detail can jump
            // to that note; other items pass an empty string.
            string jumpNoteIri = (chatItem.ItemMode == ChatItemMode.SearchNote) ? chatItem.ChatNote.Iri : "";
            addressBookDetailAreaRsrChatController.SetChat(PDSPanelAddressBookController.ActiveTab.Chat, currentSelectedChat, IsMutedChat(currentSelectedChat.TargetIri), jumpNoteIri, true);
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            SetCallbacks();
            UpdateCreateGroupChatButtonInteractable(true);
            // For group chats the full member list is fetched, since the item's chat data may not
            // list every member, and the invite buttons are set from this chat's pending flag.
            if (currentSelectedChat.Type == ChatType.Group_Chat)
            {
                Debug.Log("[AddressBookChatListController][OnChatItemSelected] Start to get group chat total member data.");
                VRMeetingAddressBookDataManager.instance.GetGroupChatAllMembers(currentSelectedChat, OnGetGroupChatAllMembersComplete);
                showInviteSentButton();
            }
        }

        /// <summary>
        /// Stores the fetched member total and list on the chat's item and, if that chat is still
        /// open in the detail area, pushes the updated chat there too.
        /// </summary>
        private void OnGetGroupChatAllMembersComplete(IChat theChat, List<IUserRelationship> iUsers)
        {
            Debug.Log("[AddressBookChatListController][OnGetGroupChatAllMembersComplete] chatIri:" + theChat.TargetIri);
            var chatItem = this.iriAndChatItemDictionary[theChat.TargetIri];
            if (chatItem != null)
            {
                chatItem.UpdateChatMemberData(theChat.Member.Total, iUsers);
                // The check avoids replacing the open detail when the user moved to another chat
                // before the member fetch returned.
                if (this.addressBookDetailAreaRsrChatController.CurrentChat.TargetIri == chatItem.ChatActorIri)
                {
                    addressBookDetailAreaRsrChatController.UpdateChatData(chatItem.GenerateIChat());
                }
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][OnGetGroupChatAllMembersComplete] Unexpect case.");
            }
        }
        
        /// <summary>
        /// Starts group creation from the create button: no chat is selected, the button is
        /// disabled while the flow runs, and the user list controller is reset into create mode
        /// with cancel and next wired to the tag callbacks here.
        /// </summary>
        public void OnCreateGroupPress()
        {
            currentSelectedChat = null;
            UpdateCreateGroupChatButtonInteractable(false);
            this.addressBookDetailAreaUsersListController.ResetData();
            this.addressBookDetailAreaUsersListController.SetEditChatUiMode(false);
            this.addressBookDetailAreaUsersListController.cancelButtonCallback = OnCreateTagCancelCallback;
            this.addressBookDetailAreaUsersListController.enterGroupNameButtonCallback = OnCreateTagNextCallback;
        }

        private void OnEnterGroupNameNextPress()
        {
        }

        /// <summary>
        /// Spawns the merged search results one per frame under the private-chat root, highlighting
        /// the keyword in each name and message, then shows the search view scrolled to the top
        /// with the empty text when nothing matched.
        /// </summary>
        private IEnumerator DoGenerateSearchListCoroutine()
        {
            Debug.Log("[AddressBookChatListController][DoGenerateSearchListCoroutine]");
            foreach (var chat in mixedSearchResult)
            {
                yield return null;
                // Each item keeps its mode, so a note hit is created in SearchNote mode and
                // selecting it jumps to the matched note.
                AddressBookChatItemController chatItemController = GenerateChatItem(chat.Chat, privateChatsSearchSpawnRoot, chat.ChatItemMode);
                if (chatItemController != null)
                {
                    // Highlights use the keyword of the search that produced these results.
                    chatItemController.HighlightTargetStringOnName(currentSearchKeyword);
                    chatItemController.HighlightTargetStringOnMessage(currentSearchKeyword);
                    this.searchResultItemList.Add(chatItemController);
                }
            }

            // The empty-result text is driven by the merged count, so one line covers all three
            // categories.
            this.addressBookChatListView.SetPrivateChatsEmptyTextVisible(mixedSearchResult.Count == 0);
            this.SetGameObjectActive(privateChatsSearchSpawnRoot, true);
            this.addressBookChatListView.EnableSearchView();
            this.isNeedUpdateItemsCollider = true;
            this.addressBookChatListView.ScrollSearchViewBackToTop();
        }
        
        /// <summary>
        /// Routes the search bar text by mode: chat search in the normal list, friend filtering in
        /// the picker; in SearchFriendInCreateChat mode nothing happens.
        /// </summary>
        public void Search(string keyword)
        {
            if (currentChatListActiveTab == ChatListActiveTab.ChatList)
            {
                SearchChats(keyword);
            }
            else if (currentChatListActiveTab == ChatListActiveTab.CreateChatFriendList)
            {
                SearchFriends(keyword);
            }
        }
        
        /// <summary>
        /// Runs a chat search by name and by note content. An empty or newline-only keyword returns
        /// to the default list when a search view is showing. Otherwise the view shows loading,
        /// three server searches start, and when all three have answered, success or failure, their
        /// results are merged newest first and spawned.
        /// </summary>
        public void SearchChats(string keyword)
        {
            Debug.LogError("[AddressBookChatListController][SearchChats] " + SyncStringUtils.GetHideString(keyword, 3));
            // Check dirty
            if (currentSearchKeyword == keyword)
            {
                Debug.LogError("[AddressBookChatListController][SearchChats] Same keyword.");
                return;
            }
            // Empty input is not searched; the list is restored only when the chat list is visible
            // but not in its default view, so clearing an already empty bar does nothing.
            if (keyword.Length == 0 || keyword == "" || keyword == "\n")
            {
                //FriendGraph Bug address book opened seq 1 2
                if (this.addressBookChatListView.IsChatListUiVisible()
                    && !this.addressBookChatListView.IsDefaultChatViewVisible())
                {
                    EnableChatList();
                }
                return;
            }
            this.addressBookChatListView.EnableListLoadingUI();
            this.addressBookChatListView.SetEmptyChatHistoryUI(false);
            this.addressBookChatListView.SetCreateGroupButtonVisible(false);
            // Section toggles are reset without notification, so their value-changed handlers do
            // not run while the roots are hidden explicitly.
            this.privateChatsToggle.SetIsOnWithoutNotify(false);
            this.SetGameObjectActive(privateChatsSearchSpawnRoot, false);
            this.groupsChatsToggle.SetIsOnWithoutNotify(false);
            this.SetGameObjectActive(groupChatsSearchSpawnRoot, false);
            this.chatsToggle.SetIsOnWithoutNotify(false);
            this.SetGameObjectActive(chatsSearchSpawnRoot, false);
            searchPrivateChatResult.Clear();
            searchGroupChatResult.Clear();
            searchChatNotesResult.Clear();
            // Counts answers from the three searches; each success and each failure callback
            // counts once, so a failed search cannot stall the merge.
            int searchResult = 0;
            this.currentSearchKeyword = keyword;
            this.isSearching = true;
            SearchPrivateChatWithKeyWord(currentSearchKeyword, OnSearchCompleted);
            SearchGroupChatWithKeyWord(currentSearchKeyword, OnSearchCompleted);
            SearchChatNotesWithKeyWord(currentSearchKeyword, OnSearchCompleted);
            // Runs after every answer but merges only at the third; for example, private success,
            // group failure, note success give counts 1, 2, 3 and the merge uses whatever the two
            // successful searches appended.
            void OnSearchCompleted(string category)
            {
                searchResult++;
                if (searchResult >= 3)
                {
                    Debug.LogError("[AddressBookChatListController][SearchChats] Done.");
                    this.isSearching = false;
                    // A previous result coroutine means earlier items exist; it is stopped and
                    // those items destroyed before the new ones are made. The field keeps its
                    // value afterwards, so every later search also clears the last one's items.
                    if (this.generateSearchResultCoroutine != null)
                    {
                        StopCoroutine(this.generateSearchResultCoroutine);
                        // Clear all old items
                        foreach (var chatItem in this.searchResultItemList)
                        {
                            Destroy(chatItem.gameObject);
                        }
                        this.searchResultItemList.Clear();
                    }
                    mixedSearchResult.Clear();
                    foreach (var chatItem in this.searchPrivateChatResult)
                    {
                        mixedSearchResult.Add(new MixedChat(ChatItemMode.General, chatItem));
                    }
                    foreach (var chatItem in this.searchGroupChatResult)
                    {
                        mixedSearchResult.Add(new MixedChat(ChatItemMode.General, chatItem));
                    }
                    foreach (var chatItem in this.searchChatNotesResult)
                    {
                        mixedSearchResult.Add(new MixedChat(ChatItemMode.SearchNote, chatItem));
                    }
                    // Sorted by the chats' note CreateTime ascending, then reversed for newest
                    // first: times 100, 300, 200 become 100, 200, 300 and then 300, 200, 100.
                    mixedSearchResult = mixedSearchResult.OrderBy(o => o.Chat.Note.CreateTime).ToList();
                    mixedSearchResult.Reverse();
                    // Async: generating search result list
                    this.generateSearchResultCoroutine = DoGenerateSearchListCoroutine();
                    StartCoroutine(this.generateSearchResultCoroutine);
                }
            }
        }

        /// <summary>
        /// True in either friend picker mode, with or without a keyword filter.
        /// </summary>
        public bool isStartAChatMode()
        {
            return (currentChatListActiveTab == ChatListActiveTab.CreateChatFriendList
                    || currentChatListActiveTab == ChatListActiveTab.SearchFriendInCreateChat);
        }

        /// <summary>
        /// Filters the friend picker by keyword. Empty or newline-only input is ignored, switching
        /// to the filtered mode happens before the same-keyword check, and a new keyword shows
        /// loading and filters a copy of the full friend list.
        /// </summary>
        public void SearchFriends(string keyword)
        {
            if ((String.IsNullOrEmpty(keyword)) || keyword == "\n")
            {
                Debug.Log("[AddressBookChatListController][SearchFriends] Search keyword is empty. Display firend list.");
                return;
            }
            currentChatListActiveTab = ChatListActiveTab.SearchFriendInCreateChat;
            // Check dirty
            if (currentSearchFriendsKeyword != keyword)
            {
                addressBookChatListView.EnableListLoadingUI();
                currentSearchFriendsKeyword = keyword;
                // The filter coroutine clears and refills the list it is given, so a copy is
                // passed to keep the data manager's friend list intact.
                List<IUserRelationship> resultList = new List<IUserRelationship>();
                resultList.AddRange(VRMeetingAddressBookDataManager.instance.FriendList);
                FilterFriendsByKeyword(keyword, resultList, OnGeneratePurposeFriendListCompleted);
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][SearchFriends] Same keyword.");
            }

        }

        /// <summary>
        /// Shows the filtered friends with the keyword highlighted and, if members are already
        /// chosen, keeps the next button usable, since ShowFriendList does not touch it.
        /// </summary>
        private void OnGeneratePurposeFriendListCompleted(List<IUserRelationship> friends)
        {
            ShowFriendList(friends, currentSearchFriendsKeyword);
            addressBookChatListView.EnableStartAChatUI();
            if (this.addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers().Count > 0)
            {
                addressBookChatListView.SetCreateChatGroupNextButtonInteractable(true);
            }
        }

        /// <summary>
        /// Starts keyword filtering in a coroutine and stops any run still in progress, so only the
        /// latest keyword's result reaches the callback.
        /// </summary>
        public void FilterFriendsByKeyword(string keyword, List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
        {
            Debug.Log("[AddressBookChatListController][FilterFriendsByKeyword]: " + keyword);
            // Check coroutine
            if (this.generateFilterFriendListByKeywordCoroutine != null)
            {
                StopCoroutine(this.generateFilterFriendListByKeywordCoroutine);
            }
            this.generateFilterFriendListByKeywordCoroutine = DoGenerateFriendListFilterByKeywordCoroutine(keyword, friends, completedCallback);
            StartCoroutine(this.generateFilterFriendListByKeywordCoroutine);
        }

        /// <summary>
        /// Waits one frame, keeps friends whose name or preferred username contains the keyword
        /// ignoring case, sorts them by name, and writes the result back into the list passed in
        /// before calling back with that same list.
        /// </summary>
        private IEnumerator DoGenerateFriendListFilterByKeywordCoroutine(string keyword, List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
        {
            yield return null;

            List<IUserRelationship> filterFriendList = new List<IUserRelationship>();
            foreach (var friend in friends)
            {
                // Case is ignored by lowering both sides: keyword "AN" matches a name "Dana"
                // because "dana" contains "an".
                if (friend.Name.ToLower().Contains(keyword.ToLower())
                    || friend.PreferredUsername.ToLower().Contains(keyword.ToLower()))
                {
                    filterFriendList.Add(friend);
                }
            }
            // Sorting uses string CompareTo, so the order is culture-aware rather than ordinal.
            filterFriendList.Sort((x, y) => { return x.Name.CompareTo(y.Name); });
            friends.Clear();
            friends.AddRange(filterFriendList);
            if (completedCallback != null)
            {
                completedCallback(friends);
            }
        }

        /// <summary>
        /// Searches private chats by name, asking for page 0 with 9 items, and reports "Private" to
        /// the callback on success or failure; results go into searchPrivateChatResult.
        /// </summary>
        private void SearchPrivateChatWithKeyWord(String keyword, Action<String> callback)
        {
            // The request uses the currentSearchKeyword field rather than the keyword parameter;
            // SearchChats sets the field before calling, so both hold the same text.
            VRMeetingAddressBookDataManager.instance.SearchPrivateChatsName(currentSearchKeyword, 0, 9, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                new CompletedCallback<IChats>(OnSearchSuccess), new FailedCallback(OnSearchFail));

            void OnSearchSuccess(FriendGraphSession session, long requestTime, IChats response)
            {
                Debug.Log("[AddressBookChatListController][SearchPrivateChatWithKeyWord][OnSearchSuccess] Success.");
                searchPrivateChatResult.AddRange(response.Data);
                callback("Private");
            }

            // A failure adds no results but still reports, so the completion count in SearchChats
            // reaches three.
            void OnSearchFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log("[AddressBookChatListController][SearchPrivateChatWithKeyWord][OnSearchFail] Fail.");
                callback("Private");
            }
        }

        /// <summary>
        /// Searches group chats by name with the same page 0, 9 items request, reporting "Group" on
        /// either outcome.
        /// </summary>
        private void SearchGroupChatWithKeyWord(String keyword, Action<String> callback)
        {
            VRMeetingAddressBookDataManager.instance.SearchGroupChatsName(currentSearchKeyword, 0, 9, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                new CompletedCallback<IChats>(OnSearchSuccess), new FailedCallback(OnSearchFail));

            void OnSearchSuccess(FriendGraphSession session, long requestTime, IChats response)
            {
                Debug.Log("[AddressBookChatListController][SearchGroupChatWithKeyWord][OnSearchSuccess] Success.");
                searchGroupChatResult.AddRange(response.Data);
                callback("Group");
            }

            void OnSearchFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log("[AddressBookChatListController][SearchGroupChatWithKeyWord][OnSearchFail] Fail.");
                callback("Group");
            }
        }

        /// <summary>
        /// Searches note contents with a page of 9; each returned chat is later shown in SearchNote
        /// mode so selecting it jumps to the matched note. Reports "Notes" on either outcome.
        /// </summary>
        private void SearchChatNotesWithKeyWord(String keyword, Action<String> callback)
        {
            VRMeetingAddressBookDataManager.instance.SearchNotesContent(currentSearchKeyword, 0, 9, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                new CompletedCallback<IChats>(OnSearchSuccess), new FailedCallback(OnSearchFail));

            void OnSearchSuccess(FriendGraphSession session, long requestTime, IChats response)
            {
                Debug.Log("[AddressBookChatListController][SearchChatNotesWithKeyWord][OnSearchSuccess] Success.");
                searchChatNotesResult.AddRange(response.Data);
                callback("Notes");
            }

            void OnSearchFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log("[AddressBookChatListController][SearchChatNotesWithKeyWord][OnSearchFail] Fail.");
                callback("Notes");
            }
        }

        /// <summary>
        /// Shows the profile of the other person in a private chat and wires the profile page's
        /// back, chat, view-more, nickname and unfriend actions so each returns to the right panel;
        /// group chats are only logged.
        /// </summary>
        private void OnPressProfileCallback(IChat theChat)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnPressProfileCallback] Current chat members: {0}", theChat.Member.Total));
            // Process user profile view (user profile)
            if (theChat.Type == ChatType.Private_Chat)
            {
                // The other member is the first one whose iri differs from the signed-in user's
                // iri; in a two-person chat that is the partner.
                IUserRelationship targetUser = theChat.Member.Data.Find(x => x.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri);
                addressBookDetailAreaProfileController.SetUser(PDSPanelAddressBookController.ActiveTab.Chat, targetUser);
                // Old callbacks are cleared before new ones are set so actions wired by another
                // flow do not fire from this profile.
                addressBookDetailAreaProfileController.ClearCallbacks();
                addressBookDetailAreaProfileController.EnableBackButton(true);
                // Set callback for further procedure
                addressBookDetailAreaProfileController.backCallback = (theUser) =>
                {
                    Debug.Log("[AddressBookChatListController][OnPressProfileCallback][OnUserProfileBackCallback] User: " + SyncStringUtils.GetHideString(theUser.Name, 3));
                    addressBookDetailAreaProfileController.EnableBackButton(false);
                    addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                    UpdateCreateGroupChatButtonInteractable(true);
                };
                addressBookDetailAreaProfileController.chatCallback = (theUser) =>
                {
                    Debug.Log("[AddressBookChatListController][OnPressProfileCallback][OnUserProfileChatCallback] User: " + SyncStringUtils.GetHideString(theUser.Name, 3));
                    addressBookDetailAreaProfileController.EnableBackButton(false);
                    addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                };
                // Opens the friend's friends list behind a loading screen; its back button returns
                // to this profile with the back button shown again.
                addressBookDetailAreaProfileController.viewMoreCallback = (user) =>
                {
                    Debug.Log("[AddressBookChatListController][[OnUserProfileViewMoreCallback]");
                    this.addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);
                    this.addressBookDetailAreaFriendFriendsListController.SetTargetFriend(user);
                    this.addressBookDetailAreaFriendFriendsListController.ResetData();
                    this.addressBookDetailAreaFriendFriendsListController.backCallback = (theUser) =>
                    {
                        this.addressBookDetailAreaProfileController.EnableBackButton(true);
                        this.addressBookDetailAreaView.EnableUserProfileUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    };
                    addressBookDetailAreaView.EnableFriendFriendsListViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                };
                addressBookDetailAreaProfileController.editNickNameCallback = OnUserProfileAddNickNameCallback;
                addressBookDetailAreaProfileController.optionUnfriendCallback = (theUser) =>
                {
                    Debug.Log("[AddressBookChatListController][OnPressProfileCallback][OnUserProfileUnfriendCallback] User: " + SyncStringUtils.GetHideString(theUser.Name, 3));
                    addressBookDetailAreaProfileController.EnableBackButton(false);
                    addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                };
                // The create-group button stays disabled while the profile is shown; the back
                // callback enables it again.
                UpdateCreateGroupChatButtonInteractable(false);
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][OnPressProfileCallback] Unexpect case.");
            }
        }

        /// <summary>
        /// Opens the nickname editor for a user behind a loading screen; its back button returns to
        /// the user profile in the chat tab.
        /// </summary>
        public void OnUserProfileAddNickNameCallback(IUserRelationship user)
        {
            this.addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.ContactList);
            this.addressBookDetailAreaEditNickNameController.ResetData();
            this.addressBookDetailAreaEditNickNameController.SetTargetUser(user);
            this.addressBookDetailAreaEditNickNameController.backCallback = (theUser) =>
            {
                this.addressBookDetailAreaProfileController.EnableBackButton(true);
                this.addressBookDetailAreaView.EnableUserProfileUI(PDSPanelAddressBookController.ActiveTab.Chat);
            };
            addressBookDetailAreaView.EnableEditNickNameUI();
        }

        /// <summary>
        /// Mutes a chat on the server, then refetches the muted list so IsMutedChat agrees with the
        /// server, marks the open detail as muted, and raises a chat update and a mute notification
        /// event; a failed mute is only logged and changes nothing here.
        /// </summary>
        private void MuteChat(IChat theChat)
        {
            VRMeetingAddressBookDataManager.instance.MuteChat(theChat.TargetIri,
                DateTimeOffset.Now.ToUnixTimeMilliseconds(), new CompletedCallback(onChatMuteCompleted), new FailedCallback(onChatMuteFailed));

            void onChatMuteCompleted(FriendGraphSession session, long requestTime)
            {
                Debug.Log(string.Format("[AddressBookChatListController][onChatMuteCompleted] {0}", requestTime));
                // The list is refetched rather than edited locally, so it matches the server's
                // first page of muted chats.
                VRMeetingAddressBookDataManager.instance.RetrieveMutedChats(0, 10, true, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    new Action<List<Chat>>(
                    (mutedChatList) => {
                        Debug.Log(string.Format("[AddressBookChatListController][SyncLocalMutedChatList][onCompleted] mutedChatList.Count={0}", mutedChatList.Count));
                        localMutedChatList.Clear();
                        localMutedChatList = mutedChatList;

                        addressBookDetailAreaRsrChatController.ChatMute = true;
                        // This class listens for the update event it raises, so the chat's list
                        // item and open detail redraw with the new mute state.
                        EventBus.TriggerEvent<FriendGraphChatUpdateEvent>(new FriendGraphChatUpdateEvent(theChat, requestTime));
                        EventBus.TriggerEvent<FriendGraphChatMuteCallbackEvent>(new FriendGraphChatMuteCallbackEvent(theChat, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Mute_Notification")));
                    }), onFailed);
            }

            void onFailed(ErrorResponse response)
            {
                Debug.LogError("[AddressBookChatListController][SyncLocalMutedChatList][onFailed]  Msg=" + response.Msg);
            }

            void onChatMuteFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log(string.Format("[AddressBookChatListController][onChatMuteFailed] {0}", requestTime));
            }
        }

        /// <summary>
        /// Mirror of MuteChat: unmutes on the server, refetches the muted list, marks the open
        /// detail unmuted and raises the update and unmute notification events.
        /// </summary>
        private void UnMuteChat(IChat theChat)
        {
            VRMeetingAddressBookDataManager.instance.UnmuteChat(theChat.TargetIri, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                new CompletedCallback(onChatUnmuteCompleted), new FailedCallback(onChatUnmuteFailed));

            void onChatUnmuteCompleted(FriendGraphSession session, long requestTime)
            {
                Debug.Log(string.Format("[AddressBookChatListController][onChatUnmuteCompleted] {0}", requestTime));
                VRMeetingAddressBookDataManager.instance.RetrieveMutedChats(0, 10, true, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    new Action<List<Chat>>(
                    (mutedChatList) => {
                        Debug.Log(string.Format("[AddressBookChatListController][SyncLocalMutedChatList][onCompleted] mutedChatList.Count={0}", mutedChatList.Count));
                        localMutedChatList.Clear();
                        localMutedChatList = mutedChatList;

                        addressBookDetailAreaRsrChatController.ChatMute = false;
                        EventBus.TriggerEvent<FriendGraphChatUpdateEvent>(new FriendGraphChatUpdateEvent(theChat, requestTime));
                        EventBus.TriggerEvent<FriendGraphChatUnmuteCallbackEvent>(new FriendGraphChatUnmuteCallbackEvent(theChat, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Unmute_Notification")));
                    }), onFailed);
            }

            void onFailed(ErrorResponse response)
            {
                Debug.LogError("[AddressBookChatListController][SyncLocalMutedChatList][onFailed]  Msg=" + response.Msg);
            }

            void onChatUnmuteFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log(string.Format("[AddressBookChatListController][onChatUnmuteFailed] {0}", requestTime));
            }
        }

        /// <summary>
        /// Both the private and group mute buttons are wired here; the action toggles based on the
        /// current local muted list.
        /// </summary>
        private void OnPressMuteOrUnmuteCallback(IChat theChat)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnPressMuteOrUnmuteCallback] Current chat members: {0}   type{1}", theChat.Member.Total, theChat.Type));
            ToggleMuteChat(theChat);
        }

        /// <summary>
        /// Linear scan of the local muted list by iri; entries with an empty iri are skipped, and
        /// an empty list returns false without a loop.
        /// </summary>
        private bool IsMutedChat(string theChatIri)
        {
            string targetMutedChatIri = theChatIri;
            if (localMutedChatList.Count > 0)
            {
                foreach (var chat in localMutedChatList)
                {
                    if (!String.IsNullOrEmpty(chat.TargetIri))
                    {
                        if (theChatIri == chat.TargetIri)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses by local state: a chat in the muted list is unmuted, any other chat is muted.
        /// </summary>
        private void ToggleMuteChat(IChat theChat)
        {
            if (IsMutedChat(theChat.TargetIri))
            {
                UnMuteChat(theChat);
            }
            else
            {
                MuteChat(theChat);
            }
        }

        private void OnPressUnfriendCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressUnfriendCallback]");
        }

        /// <summary>
        /// Asks for confirmation, then hides the chat on the server behind a loading screen; on
        /// success the dialog closes and the detail area shows its empty state, and removing the
        /// list item is left to the chat change event. Cancel only closes the dialog.
        /// </summary>
        private void OnPressDeleteChatCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressDeleteChatCallback] ChatName:" + SyncStringUtils.GetHideString(theChat.Name, 3));
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog("STRING_AddressBook_Chat_Delete_Chat", "", "STRING_AddressBook_Chat_Delete_Chat_Warning", "",
                                                                     "STRING_Hint_ScreenCaptureTool_DeleteBtn", "", "STRING_MessageMenu_Btn_Cancel", "",
                ()=>
                {
                    addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);
                    VRMeetingAddressBookDataManager.instance.HideChat(theChat.TargetIri, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                        new CompletedCallback((session, requestTime) =>
                    {
                        Debug.Log(string.Format("[AddressBookChatListController][HideChat][onCompleted] {0}", requestTime));
                        addressBookDialogManager.CloseDialog();
                        addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
                    }), new FailedCallback((session, requestTime, errorResponse) =>
                    {
                        Debug.Log(string.Format("[AddressBookChatListController][HideChat][onFailed] {0}", requestTime));
                    }));
                },
                ()=>
                {
                    addressBookDialogManager.CloseDialog();
                });
        }

        /// <summary>
        /// Opens the group member list for a chat with all of its actions wired: back, member
        /// profile, add member, rename, invite, cancel invite, message, options menu, edit and
        /// leave. Callbacks are cleared first so none from another flow remain.
        /// </summary>
        private void OnPressGroupProfileCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressGroupProfileCallback] GroupName:" + SyncStringUtils.GetHideString(theChat.Name, 3));
            addressBookDetailAreaUsersListController.ClearCallbacks();
            addressBookDetailAreaUsersListController.ResetData();
            addressBookDetailAreaUsersListController.SetChat(theChat);
            addressBookDetailAreaUsersListController.backButtonCallback = OnUserListBackCallback;
            addressBookDetailAreaUsersListController.selectUserProfileCallback = OnUserListSelectUserCallback;
            addressBookDetailAreaUsersListController.addUserItemCallback = OnUserListAddUserCallback;
            addressBookDetailAreaUsersListController.enterGroupNameButtonCallback = OnEditTagSaveCallback;
            addressBookDetailAreaUsersListController.inviteBtnPressCallback = OnInviteBtnPress;
            addressBookDetailAreaUsersListController.cancelInviteBtnPressCallback = OnCancelInviteBtnPress;
            addressBookDetailAreaUsersListController.messageBtnPressCallback = OnMessageBtnPress;
            addressBookDetailAreaUsersListController.optionsMenuBtnPressCallback = OnOptionsMenuBtnPress;
            addressBookDetailAreaUsersListController.optionsMenuEditCallback = OnChatRoomDetailOptionsMenuEditPress;
            addressBookDetailAreaUsersListController.chatRoomDetailOptionsMenuLeaveCallback = OnChatRoomDetailOptionsMenuLeavePress;
            addressBookDetailAreaUsersListController.editGroupChatNameBtnPressCallback = onEditChatNameBtnPress;
            UpdateCreateGroupChatButtonInteractable(false);
            addressBookDetailAreaView.EnableUserListViewUI();
        }
        
        /// <summary>
        /// Same toggle as OnPressMuteOrUnmuteCallback, which SetCallbacks uses for the group mute
        /// button.
        /// </summary>
        private void OnPressGroupMuteCallback(IChat theChat)
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnPressGroupMuteCallback] Current chat members: {0}   type{1}", theChat.Member.Total, theChat.Type));
            ToggleMuteChat(theChat);
        }

        /// <summary>
        /// Opens the friend selector for adding people to a group. The selector is given the
        /// selected chat, and the pressed chat's current members are grayed out so they cannot be
        /// picked twice.
        /// </summary>
        private void OnPressGroupInviteCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressGroupInviteCallback]");
            UpdateCreateGroupChatButtonInteractable(false);
            addressBookDetailAreaView.EnableSelectUserViewUI();
            addressBookDetailAreaEditUserListController.ResetData();
            addressBookDetailAreaEditUserListController.cancelButtonCallback = OnInviteUserToGroupCancelCallback;
            addressBookDetailAreaEditUserListController.confirmButtonCallback = OnInviteUserToGroupConfirmCallback;
            addressBookDetailAreaEditUserListController.SetChat(currentSelectedChat);
            addressBookDetailAreaEditUserListController.SpawnFriendUserItems();
            addressBookDetailAreaEditUserListController.SetTargetUsersGrayedOut(theChat.Member.Data);
        }

        /// <summary>
        /// Switches the user list into edit mode prefilled with the group's current name; cancel
        /// returns to the chat view and save renames through OnEditTagSaveCallback.
        /// </summary>
        private void OnPressEditGroupNameCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressEditGroupNameCallback] GroupName:" + SyncStringUtils.GetHideString(theChat.Name, 3));
            UpdateCreateGroupChatButtonInteractable(false);
            addressBookDetailAreaUsersListController.ResetData();
            addressBookDetailAreaUsersListController.SetEditChatUiMode(true);
            addressBookDetailAreaUsersListController.SetTargetTagName(theChat.Name);
            addressBookDetailAreaUsersListController.cancelButtonCallback = OnEditTagCancelCallback;
            addressBookDetailAreaUsersListController.enterGroupNameButtonCallback = OnEditTagSaveCallback;
        }

        /// <summary>
        /// Confirms before leaving; the confirm handler leaves currentSelectedChat, not the chat
        /// passed in.
        /// </summary>
        private void OnPressLeaveGroupCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnPressLeaveGroupCallback] GroupName:" + SyncStringUtils.GetHideString(theChat.Name, 3));
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog("STRING_AddressBook_Chat_Leave_Chat", "",
                "STRING_AddressBook_Dialog_LeaveGroup_Message", "", "STRING_BtnHint_SyncMenu_Leave", "", "STRING_BtnHint_Cancel", "",
                OnLeaveGroupConfirmPress, OnLeaveGroupCancelPress);
        }

        private void OnLeaveGroupConfirmPress()
        {
            LeaveGroup(currentSelectedChat);
        }

        /// <summary>
        /// Sends the leave request behind a loading screen; success and failure both end on the
        /// empty detail view, so the user is never left on the loading screen.
        /// </summary>
        private void LeaveGroup(IChat theGroup)
        {
            addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);
            VRMeetingAddressBookDataManager.instance.LeaveGroupChat(theGroup,DateTimeOffset.Now.ToUnixTimeMilliseconds(), new CompletedCallback(OnLeaveGroupCompleted)
                , new FailedCallback(OnLeaveGroupFailed));

            void OnLeaveGroupCompleted(FriendGraphSession session, long requestTime)
            {
                Debug.Log(string.Format("[AddressBookChatListController][OnLeaveGroupCompleted] {0}", requestTime));
                addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
            }

            void OnLeaveGroupFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log(string.Format("[AddressBookChatListController][OnLeaveGroupFailed] {0}", requestTime));
                addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
            }
        }

        private void OnLeaveGroupCancelPress()
        {

        }


        private void OnProfileBackCallback(IUserRelationship theUser)
        {
            Debug.Log("[AddressBookChatListController][OnProfileBackCallback] Current chat members: " + SyncStringUtils.GetHideString(theUser.Name, 3));
        }

        /// <summary>
        /// Cancelling group creation re-enables the create button and clears the detail area.
        /// </summary>
        private void OnCreateTagCancelCallback()
        {
            Debug.Log("[AddressBookChatListController][OnCreateTagCancelCallback]");
            UpdateCreateGroupChatButtonInteractable(true);
            addressBookDetailAreaView.EnableEmptyChatUI("STRING_AddressBook_Chat_DetailEmpty_Title");
        }

        /// <summary>
        /// After a group name is entered, opens the friend selector whose confirm creates the group
        /// with the name stored in the user list controller.
        /// </summary>
        private void OnCreateTagNextCallback(string tagName)
        {
            Debug.Log("[AddressBookChatListController][OnCreateTagNextCallback] name:" + SyncStringUtils.GetHideString(tagName, 3));
            UpdateCreateGroupChatButtonInteractable(false);
            addressBookDetailAreaView.EnableSelectUserViewUI();
            addressBookDetailAreaEditUserListController.ResetData();
            addressBookDetailAreaEditUserListController.cancelButtonCallback = OnEditUserListCancelCallback;
            addressBookDetailAreaEditUserListController.confirmButtonCallback = OnEditUserListCreateButtonCallback;
            addressBookDetailAreaEditUserListController.SpawnFriendUserItems();
        }

        private void OnEditUserListCancelCallback()
        {
            Debug.Log("[AddressBookChatListController][OnEditUserListCancelCallback]");
            addressBookDetailAreaView.EnableUserListViewUI();
        }

        /// <summary>
        /// Creates a group from selected friends. An empty selection is logged and ignored. The
        /// list is copied into an array for the request, and the group name doubles as the summary.
        /// Success shows a result screen; failure is only logged.
        /// </summary>
        private void OnEditUserListCreateButtonCallback(IChat theChat, List<IUserRelationship> theUsers)
        {
            if (theUsers.Count <= 0)
            {
                Debug.LogError("[AddressBookChatListController][OnEditUserListCreateButtonCallback] User count unexpected.");
                return;
            }

            string groupName = this.addressBookDetailAreaUsersListController.TargetTagName;
            IUserRelationship[] users = new IUserRelationship[theUsers.Count];
            for (int i = 0; i < theUsers.Count; i++)
            {
                users[i] = theUsers[i];
            }
            // The loading screen goes up before the request, and only success replaces it.
            addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);            Debug.Log(string.Format("[AddressBookChatListController][OnEditUserListCreateButtonCallback] GroupName:{0}, user counts:{1}", SyncStringUtils.GetHideString(groupName, 3), theUsers.Count));
            VRMeetingAddressBookDataManager.instance.CreateGroupChat(groupName, groupName, users,
                    DateTimeOffset.Now.ToUnixTimeMilliseconds(), new CompletedCallback<IChat>(OnCreateGroupChatSuccess), new FailedCallback(OnCreateGroupChatFail));

            void OnCreateGroupChatSuccess(FriendGraphSession session, long requestTime, IChat response)
            {
                Debug.Log("[AddressBookChatListController][OnEditUserListCreateButtonCallback] Success. GroupName:" + SyncStringUtils.GetHideString(groupName, 3));
                addressBookDetailAreaView.EnableCreateGroupChatRequestResultUI(OnUserDismiss);
                void OnUserDismiss()
                {
                }
            }

            void OnCreateGroupChatFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log("[AddressBookChatListController][OnEditUserListCreateButtonCallback] Fail. GroupName: " + SyncStringUtils.GetHideString(groupName, 3));
            }
        }

        /// <summary>
        /// Cancelling a rename re-enables the create button and returns to the chat view.
        /// </summary>
        private void OnEditTagCancelCallback()
        {
            Debug.Log("[AddressBookChatListController][OnEditTagCancelCallback]");
            UpdateCreateGroupChatButtonInteractable(true);
            addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
        }

        /// <summary>
        /// Renames the group open in the detail area, sending its current summary so only the name
        /// changes; the list is refreshed later through chat update events, not here.
        /// </summary>
        private void OnEditTagSaveCallback(string newTagName)
        {
            Debug.Log("[AddressBookChatListController][OnEditTagSaveCallback] name:" + SyncStringUtils.GetHideString(newTagName, 3));
            UpdateCreateGroupChatButtonInteractable(true);
            string oldName = addressBookDetailAreaRsrChatController.CurrentChat.Name;
            string oldSummary = addressBookDetailAreaRsrChatController.CurrentChat.Summary;
            VRMeetingAddressBookDataManager.instance.EditGroupChatProfile(newTagName, oldSummary, addressBookDetailAreaRsrChatController.CurrentChat,
                DateTimeOffset.Now.ToUnixTimeMilliseconds(), new CompletedCallback<IChat>(OnEditGroupNameSuccess), new FailedCallback(OnEditGroupNameFail));
            void OnEditGroupNameSuccess(FriendGraphSession session, long requestTime, IChat response)
            {
                Debug.Log("[AddressBookChatListController][OnEditGroupNameSuccess] Success. GroupName:" + SyncStringUtils.GetHideString(oldName, 3) + " to " + SyncStringUtils.GetHideString(newTagName, 3));
            }

            void OnEditGroupNameFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log("[AddressBookChatListController][OnEditGroupNameFail] Fail. GroupName: " + SyncStringUtils.GetHideString(newTagName, 3));
            }
        }

        /// <summary>
        /// Back from the member list returns to the chat view at chat width and re-enables the
        /// create button.
        /// </summary>
        private void OnUserListBackCallback()
        {
            Debug.Log("[AddressBookChatListController][OnUserListBackCallback]");
            UpdateCreateGroupChatButtonInteractable(true);
            addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
        }

        /// <summary>
        /// Invites every group member through the multi-invite controller. Members are fetched
        /// first; if the invite call reports success, the group is marked pending and the invite
        /// button is swapped for cancel invite.
        /// </summary>
        private void OnInviteBtnPress()
        {
            Debug.Log("[AddressBookChatListController][OnInviteBtnPress]");
            if (this.currentSelectedChat != null)
            {
                VRMeetingAddressBookDataManager.instance.GetGroupChatAllMembers(this.currentSelectedChat,
                    delegate (IChat theChat, List<IUserRelationship> iUsers)
                    {
                        addressBookMultipleInviteController.inviteMultipleFriends(
                            iUsers,
                            true,
                            delegate (bool result)
                            {
                                Debug.Log(string.Format("[AddressBookChatListController][OnInviteMultipleFriendsCompleted] {0}", result));
                            
                                if (result == false)
                                return;

                                // Uses currentSelectedChat at callback time; the flag is what
                                // showInviteSentButton and the RTM callbacks read to restore these
                                // buttons later.
                                this.iriAndChatGroupInvitedState[this.currentSelectedChat.TargetIri] = true;
                                addressBookDetailAreaUsersListController.enableInviteButton(false);
                                addressBookDetailAreaUsersListController.enableCancelInviteButton(true);
                            }
                        );
                    }
                );
            }
        }
        
        /// <summary>
        /// Cancels invitations for all group members and swaps back to the invite button at once;
        /// the pending flag is not cleared here, and the RTM cancel callback clears it.
        /// </summary>
        private void OnCancelInviteBtnPress()
        {
            Debug.Log("[AddressBookChatListController][OnCancelInviteBtnPress]");
            if (this.currentSelectedChat != null)
            {
                VRMeetingAddressBookDataManager.instance.GetGroupChatAllMembers(this.currentSelectedChat,
                    delegate (IChat theChat, List<IUserRelationship> iUsers)
                    {
                        addressBookMultipleInviteController.CancelInvite(iUsers);
                        addressBookDetailAreaUsersListController.enableInviteButton(true);
                        addressBookDetailAreaUsersListController.enableCancelInviteButton(false);
                    }
                );
            }
        }
        
        /// <summary>
        /// Sets the invite and cancel-invite buttons for the selected chat. A false flag shows the
        /// invite button at once. A true flag fetches members and keeps cancel invite only while
        /// some member has an invitation still in the inviting state; otherwise the flag is cleared
        /// and invite is shown.
        /// </summary>
        private void showInviteSentButton()
        {
            if (this.currentSelectedChat != null)
            {
                if (this.iriAndChatGroupInvitedState[this.currentSelectedChat.TargetIri] == false)
                {
                    addressBookDetailAreaUsersListController.enableInviteButton(true);
                    addressBookDetailAreaUsersListController.enableCancelInviteButton(false);
                    return;
                }
                
                VRMeetingAddressBookDataManager.instance.GetGroupChatAllMembers(this.currentSelectedChat,
                    delegate (IChat theChat, List<IUserRelationship> membersList) {
                        // An empty member list returns without changing either button.
                        if (membersList.Count == 0)         return;

                        bool buttonStillNeedToBeInviteSent = false;
                        List<InvitationData> invitationDataList = addressBookMultipleInviteController.getPendingInvitationData();
                        if (invitationDataList != null)
                        {
                            foreach(IUserRelationship member in membersList)
                            {
                                foreach(InvitationData invitationData in invitationDataList)
                                {
                                    // Invitations store an account, which is mapped to a user iri
                                    // for comparison with members; only the inviting state counts,
                                    // so accepted, declined or timed-out invitations do not keep
                                    // the cancel button.
                                    if (member.Iri == VRMeetingAddressBookDataManager.instance.GetUserIriByBRARIBEXAccount(invitationData.inviteeAccount)
                                        && invitationData.invitationState == InvitationData.InvitationState.inviting)
                                    {
                                        buttonStillNeedToBeInviteSent = true;
                                        break;
                                    }
                                }
                                // Both loops stop at the first match, since one still-inviting
                                // member is enough.
                                if (buttonStillNeedToBeInviteSent == true)
                                    break;
                            }
                        }

                        if (buttonStillNeedToBeInviteSent == true)
                        {
                            addressBookDetailAreaUsersListController.enableInviteButton(false);
                            addressBookDetailAreaUsersListController.enableCancelInviteButton(true);
                        }
                        else
                        {
                            this.iriAndChatGroupInvitedState[this.currentSelectedChat.TargetIri] = false;
                            addressBookDetailAreaUsersListController.enableInviteButton(true);
                            addressBookDetailAreaUsersListController.enableCancelInviteButton(false);
                        }
                    });
            }
        }

        /// <summary>
        /// The message button on the member list goes straight back to the chat view.
        /// </summary>
        private void OnMessageBtnPress()
        {
            Debug.Log("[AddressBookChatListController][OnMessageBtnPress]");
            OnUserListBackCallback();
        }

        private void OnOptionsMenuBtnPress()
        {
            this.addressBookDetailAreaUsersListController.OnChatRoomDetailOptionsButtonPress();
        }

        /// <summary>
        /// Editing members is only for groups: it closes the options menu and opens the friend
        /// picker prefilled with the group's current members.
        /// </summary>
        private void OnChatRoomDetailOptionsMenuEditPress()
        {
            Debug.Log("[AddressBookChatListController][OnChatRoomDetailOptionsMenuEditPress]");
            addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
            IChat userListChatInfo = this.addressBookDetailAreaUsersListController.CurrentChat;
            if (userListChatInfo.Type == ChatType.Group_Chat)
            {
                List<IUserRelationship> groupUserList = new List<IUserRelationship>();
                groupUserList.AddRange(userListChatInfo.Member.Data);
                ShowEditGroupChatMemberUI(userListChatInfo, groupUserList);
            }
            else
            {
                Debug.LogError("[AddressBookChatListController][OnChatRoomDetailOptionsMenuEditPress] Unexpect case.");
            }
        }

        /// <summary>
        /// Same leave confirmation as the chat detail's leave button, reached from the member
        /// list's options menu.
        /// </summary>
        private void OnChatRoomDetailOptionsMenuLeavePress(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnChatRoomDetailOptionsMenuLeavePress]");
            addressBookDetailAreaView.DisableChatRoomDetailOptionsMenu();
            Debug.Log("[AddressBookChatListController][OnPressLeaveGroupCallback] GroupName:" + SyncStringUtils.GetHideString(theChat.Name, 3));
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog("STRING_AddressBook_Chat_Leave_Chat", "",
                "STRING_AddressBook_Dialog_LeaveGroup_Message", "", "STRING_BtnHint_SyncMenu_Leave", "", "STRING_BtnHint_Cancel", "",
                OnLeaveGroupConfirmPress, OnLeaveGroupCancelPress);
        }

        /// <summary>
        /// Opens the rename dialog with the selected chat's name and the 30-character limit; save
        /// runs the same rename as the user list editor.
        /// </summary>
        private void onEditChatNameBtnPress()
        {
            addressBookDialogManager.OpenEditChatNameDialogDialog("STRING_AddressBook_Chat_Dialog_Group_Edit_Name_Title", "", "STRING_AddressBook_Chat_Dialog_Group_Edit_Name_Save_Btn",
                                                                 "STRING_AddressBook_Chat_Dialog_Group_Create_Back_Btn", "STRING_AddressBook_Chat_Edit_Group_Name_Exceed_Limit", "STRING_AddressBook_Chat_Edit_Group_Name_Warning", currentSelectedChat.Name, MAX_TAG_NAME_LENGTH,
                name =>
                {
                    Debug.Log("[AddressBookDetailAreaUsersListController][OnChatNamingSaveButtonPress] " + name + ".");
                    OnEditTagSaveCallback(name);
                },
                OnChatNamingCancelButtonPress);

            void OnChatNamingCancelButtonPress()
            {
                Debug.Log("[AddressBookDetailAreaUsersListController][OnChatNamingCancelButtonPress] cancel pressed.");
            }
        }

        /// <summary>
        /// Same selector setup as OnPressGroupInviteCallback, reached from the member list's
        /// add-user item.
        /// </summary>
        private void OnUserListAddUserCallback(IChat theChat)
        {
            Debug.Log("[AddressBookChatListController][OnUserListAddUserCallback]");
            UpdateCreateGroupChatButtonInteractable(false);
            addressBookDetailAreaView.EnableSelectUserViewUI();
            this.addressBookDetailAreaEditUserListController.ResetData();
            this.addressBookDetailAreaEditUserListController.cancelButtonCallback = OnInviteUserToGroupCancelCallback;
            this.addressBookDetailAreaEditUserListController.confirmButtonCallback = OnInviteUserToGroupConfirmCallback;
            this.addressBookDetailAreaEditUserListController.SetChat(currentSelectedChat);
            this.addressBookDetailAreaEditUserListController.SpawnFriendUserItems();
            this.addressBookDetailAreaEditUserListController.SetTargetUsersGrayedOut(theChat.Member.Data);
        }

        /// <summary>
        /// Shows a group member's profile; back returns to the member list, and chat opens a
        /// private chat with that member.
        /// </summary>
        private void OnUserListSelectUserCallback(IUserRelationship theUser)
        {
            this.addressBookDetailAreaProfileController.SetUser(PDSPanelAddressBookController.ActiveTab.Chat, theUser);
            this.addressBookDetailAreaProfileController.ClearCallbacks();
            this.addressBookDetailAreaProfileController.EnableBackButton(true);
            this.addressBookDetailAreaProfileController.backCallback = (a) =>
            {
                this.addressBookDetailAreaProfileController.EnableBackButton(false);
                this.addressBookDetailAreaView.EnableUserListViewUI();
            };

            this.addressBookDetailAreaProfileController.chatCallback = (b) =>
            {
                addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                this.addressBookDetailAreaProfileController.EnableBackButton(false);
                this.addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                // Check private chat exist in chat dictionary
                if (iriAndChatItemDictionary.ContainsKey(b.Iri))
                {
                    // A private chat is keyed by the other user's iri, so a listed chat is opened
                    // through the normal selection path.
                    iriAndChatItemDictionary[b.Iri].GenerateIChat();
                    OnChatSelected(iriAndChatItemDictionary[b.Iri]);
                }
                else
                {
                    // Create a fake chat item
                    List<UserRelationship> wrapList = new List<UserRelationship>() { (UserRelationship)b };
                    // No listed chat: a chat object is built locally with just that member, no
                    // note and zero unread; its target iri is the user's iri, so a later real chat
                    // has the same key.
                    ChatMembers chatMembers = new ChatMembers(wrapList, wrapList.Count);
                    ReadStatus readStatus = new ReadStatus(0, "");
                    Chat theChat = new Chat(chatMembers, b.Name, null /*It will query from server when ChatRoom opened*/,
                                                "", ChatType.Private_Chat, b.Iri, readStatus);
                    // Only the detail area gets this chat, with no list item; its callbacks are
                    // reduced to profile and unfriend.
                    addressBookDetailAreaRsrChatController.SetChat(PDSPanelAddressBookController.ActiveTab.Chat, theChat, IsMutedChat(theChat.TargetIri));
                    addressBookDetailAreaRsrChatController.ClearCallback();
                    addressBookDetailAreaRsrChatController.pressProfileCallback = OnPressProfileCallback;
                    addressBookDetailAreaRsrChatController.pressUnfriendCallback = OnPressUnfriendCallback;
                }
            };
        }

        /// <summary>
        /// Cancelling the add-member selector returns to the chat view and re-enables the create
        /// button.
        /// </summary>
        private void OnInviteUserToGroupCancelCallback()
        {
            Debug.Log("[AddressBookChatListController][OnInviteUserToGroupCancelCallback]");
            UpdateCreateGroupChatButtonInteractable(true);
            addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
        }

        /// <summary>
        /// Adds selected users to the group in one request behind a loading screen; an empty
        /// selection is ignored. Success shows a result screen whose dismissal returns to the chat
        /// view; failure is only logged.
        /// </summary>
        private void OnInviteUserToGroupConfirmCallback(IChat theChat, List<IUserRelationship> theUsers)
        {
            if (theUsers.Count <= 0)
            {
                Debug.LogError("[AddressBookChatListController][OnInviteUserToGroupConfirmCallback] User count unexpected.");
                return;
            }
            addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);            Debug.Log(string.Format("[AddressBookChatListController][OnInviteUserToGroupConfirmCallback] user counts:{0}", theUsers.Count));
            VRMeetingAddressBookDataManager.instance.CreateGroupChatMember(theChat, theUsers.ToArray(), DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                new CompletedCallback<IGroupChatMemberResponse>(OnInvteUserToGroupSuccess), new FailedCallback(OnInvteUserToGroupFail));

            void OnInvteUserToGroupSuccess(FriendGraphSession session, long requestTime, IGroupChatMemberResponse response)
            {
                Debug.Log("[AddressBookChatListController][OnInvteUserToGroupSuccess] Success. GroupName:" + SyncStringUtils.GetHideString(theChat.Name, 3));
                addressBookDetailAreaView.EnableIviteGroupChatMemberRequestResultUI(()=>
                {
                    addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    UpdateCreateGroupChatButtonInteractable(true);
                });
            }

            void OnInvteUserToGroupFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log("[AddressBookChatListController][OnInvteUserToGroupFail] Fail. GroupName: " + SyncStringUtils.GetHideString(theChat.Name, 3));
            }
        }

        /// <summary>
        /// A note counts as a system message when both its sender and receiver iri equal the chat's
        /// iri.
        /// </summary>
        private bool IsSystemMessage(string chatIri, INote note)
        {
            return note.Sender.Iri == chatIri && note.Receiver.Iri == chatIri;
        }

        /// <summary>
        /// Fetches one chat the list does not have yet, typically after a note arrives for it, and
        /// inserts its item at the top with a false invite flag; if the chat was added while the
        /// request was out, the response is only logged.
        /// </summary>
        private void GetTargetChat(string targetChatIri)
        {
            VRMeetingAddressBookDataManager.instance.GetChat(targetChatIri, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                new CompletedCallback<IChat>(onGetChatCompleted), new FailedCallback(onGetChatFailed));
            void onGetChatCompleted(FriendGraphSession session, long requestTime, IChat response)
            {
                Debug.Log("[AddressBookChatListController][GetTargetChat][onGetChatCompleted] targetIri: " + targetChatIri);
                IChat theTargetChat = response;
                if (!iriAndChatItemDictionary.ContainsKey(theTargetChat.TargetIri))
                {
                    AddressBookChatItemController chatItemController = GenerateChatItem(theTargetChat);
                    if (chatItemController != null)
                    {
                        this.iriAndChatItemDictionary.Add(theTargetChat.TargetIri, chatItemController);
                        chatItemController.transform.SetAsFirstSibling();
                        this.isNeedUpdateItemsCollider = true;
                        if (!this.iriAndChatGroupInvitedState.ContainsKey(theTargetChat.TargetIri))
                            this.iriAndChatGroupInvitedState.Add(theTargetChat.TargetIri, false);
                    }
                }
                else
                {
                    Debug.LogError("[AddressBookChatListController][GetTargetChat][onGetChatCompleted] Unexpect case.");
                }
            }

            void onGetChatFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookChatListController][GetTargetChat][onGetChatFailed] targetIri:" + targetChatIri);
            }
        }
        #region CHAT_ROOM_SEARCH
        /// <summary>
        /// Collapses or expands the private section only when that search found something, flipping
        /// the toggle so its value-changed handler shows or hides the root.
        /// </summary>
        public void OnSearchPrivateChatsCollapsePress()
        {
            if (privateChatsToggle == null)
            {
                return;
            }
            if (searchPrivateChatResult.Count == 0)
            {
                Debug.Log("[AddressBookChatListController][OnSearchPrivateChatsCollapsePress] No items.");
                return;
            }

            // Setting isOn fires the toggle's value-changed event, which calls
            // OnSearchPrivateChatToggleValueChanged.
            privateChatsToggle.isOn = !privateChatsToggle.isOn;
        }

        /// <summary>
        /// Same as the private section, for group results.
        /// </summary>
        public void OnSearchGroupChatsCollapsePress()
        {
            if (groupsChatsToggle == null)
            {
                return;
            }
            if (searchGroupChatResult.Count == 0)
            {
                Debug.Log("[AddressBookChatListController][OnSearchGroupChatsCollapsePress] No items.");
                return;
            }

            groupsChatsToggle.isOn = !groupsChatsToggle.isOn;
        }

        /// <summary>
        /// Same as the private section, for note results.
        /// </summary>
        public void OnSearchChatNotesCollapsePress()
        {
            if (chatsToggle == null)
            {
                return;
            }
            if (searchChatNotesResult.Count == 0)
            {
                Debug.Log("[AddressBookChatListController][OnSearchChatNotesCollapsePress] No items.");
                return;
            }

            chatsToggle.isOn = !chatsToggle.isOn;
        }

        /// <summary>
        /// Toggle handler: the section root follows the toggle state.
        /// </summary>
        public void OnSearchPrivateChatToggleValueChanged(bool isOn)
        {
            SetGameObjectActive(privateChatsSearchSpawnRoot, isOn);
        }

        public void OnSearchGroupChatToggleValueChanged(bool isOn)
        {
            SetGameObjectActive(groupChatsSearchSpawnRoot, isOn);
        }

        public void OnSearchChatNotesToggleValueChanged(bool isOn)
        {
            SetGameObjectActive(chatsSearchSpawnRoot, isOn);
        }
        #endregion

        /// <summary>
        /// With no friends the create button stays disabled whatever value is passed; otherwise it
        /// takes the requested state.
        /// </summary>
        private void UpdateCreateGroupChatButtonInteractable(bool value)
        {
            if (VRMeetingAddressBookDataManager.instance.FriendList.Count == 0)
            {
                //FriendGraph Bug when user not friend
                addressBookChatListView.SetCreateGroupButtonInteractable(false);
            }
            else
            {
                addressBookChatListView.SetCreateGroupButtonInteractable(value);
            }
        }

        /// <summary>
        /// Scrolling marks colliders stale and restarts the wait, so rows are recalculated half a
        /// second after scrolling stops.
        /// </summary>
        public void OnChatListScrollValueChange()
        {
            this.isNeedUpdateItemsCollider = true;
            this.lastUpdateItemColliderTime = Time.time;
        }

        /// <summary>
        /// Same throttle for the search view's scroll.
        /// </summary>
        public void OnSearchChatScrollValueChange()
        {
            this.isNeedUpdateItemsCollider = true;
            this.lastUpdateItemColliderTime = Time.time;
        }

        /// <summary>
        /// Runs every frame but acts only when the flag is set and at least 0.5 seconds have passed
        /// since the last refresh or scroll: a scroll at t=10.0 blocks calls until t=10.5. It then
        /// enables colliders for rows inside the viewport and disables the rest.
        /// </summary>
        private void HandleChatItemInteractable()
        {
            if (Time.time < this.lastUpdateItemColliderTime + updateItemColliderPeriod || !this.isNeedUpdateItemsCollider)
            {
                return;
            }
            // The flag is cleared before the layout check, so a missing layout drops this request
            // instead of retrying each frame.
            this.isNeedUpdateItemsCollider = false;
            this.lastUpdateItemColliderTime = Time.time;
            if (this.chatListGridLayout == null)
            {
                Debug.Log("[AddressBookChatListController][HandleChatItemInteractable] Layout is null.");
                return;
            }

            // Only the default list view is handled; the search view branch changes no colliders.
            if (this.addressBookChatListView.IsChatListUiVisible() && this.addressBookChatListView.IsDefaultChatViewVisible())
            {
                foreach (var iriItemPair in this.iriAndChatItemDictionary)
                {
                    // The grid cell height is passed as the row height for the viewport test.
                    if (iriItemPair.Value.IsItemInsideViewport(this.chatListScrollContentRect, this.chatListViewportRect, this.chatListGridLayout.cellSize.y))
                    {
                        iriItemPair.Value.SetColliderEnable(true);
                    }
                    else
                    {
                        iriItemPair.Value.SetColliderEnable(false);
                    }
                }
            }
            else if (this.addressBookChatListView.IsChatListUiVisible())
            {
                if (this.addressBookChatListView.IsSearchChatViewVisible())
                {

                }
            }

        }

        /// <summary>
        /// Calls SetActive only when the state actually changes, and ignores a null transform.
        /// </summary>
        private void SetGameObjectActive(Transform targetTrans, bool value)
        {
            if (targetTrans != null && targetTrans.gameObject.activeSelf != value)
            {
                targetTrans.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Collider refresh is the only per-frame work.
        /// </summary>
        private void Update()
        {
            HandleChatItemInteractable();
        }

        // Need to get the latest data AFTER chat list refreshed.
        public void OnFriendGraphChatListRefresh(FriendGraphChatListRefresh theEvent)
        {
            // Only on the chat tab; other tabs pick up changes when the list is next enabled.
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat))
            {
                UpdateChatList();
            }
        }

        /// <summary>
        /// Same handling as a manual refresh, so auto-refresh and refresh events both run
        /// UpdateChatList.
        /// </summary>
        public void OnFriendGraphAutoRefresh(FriendGraphAutoRefresh theEvent)
        {
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat))
            {
                UpdateChatList();
            }
        }

        /// <summary>
        /// Closing the search bar in the filtered picker returns to the unfiltered picker: the
        /// keyword is cleared, the full friend list is rebuilt, already chosen members are
        /// highlighted, and the next button is enabled if anyone is chosen.
        /// </summary>
        public void OnSearchBarCloseButtonPress()
        {
            if (currentChatListActiveTab == ChatListActiveTab.SearchFriendInCreateChat)
            {
                Debug.Log("AddressBookChatListController][OnSearchBarCloseButtonPress] In SearchFriendInCreateChat, do SearchBarCloseButtonPress action.");
                currentChatListActiveTab = ChatListActiveTab.CreateChatFriendList;
                currentSearchFriendsKeyword = "";
                addressBookChatListView.EnableStartAChatUI();
                addressBookDetailAreaEditChatMemberListController.NextButtonCallback = OnStartAChatNextButtonPress;
                addressBookDetailAreaView.changeRightViewLayoutWidthForCreateChat();

                // Chosen members are copied first, then matched to friends by preferred username
                // to restore highlights.
                List<IUserRelationship> selectdChatMembers = new List<IUserRelationship>();
                selectdChatMembers.AddRange(addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
                List<IUserRelationship> resultList = new List<IUserRelationship>();
                resultList.AddRange(VRMeetingAddressBookDataManager.instance.FriendList);

                if (friendGameObjectList != null && friendGameObjectList.Count > 0)
                {
                    foreach (var friend in friendGameObjectList)
                    {
                        Destroy(friend.gameObject);
                    }
                    friendGameObjectList.Clear();
                }

                foreach (var user in resultList)
                {
                    GameObject chatMemberListItem = addressBookChatListView.AddFriend(user);
                    if (chatMemberListItem != null)
                    {
                        AddressBookContactChooseItemController addressBookContactChooseItemController = chatMemberListItem.GetComponent<AddressBookContactChooseItemController>();
                        if (addressBookContactChooseItemController != null)
                        {
                            addressBookContactChooseItemController.selectedCallback = OnUserSelected;
                            addressBookContactChooseItemController.SetUser(user, true, true);
                            friendGameObjectList.Add(addressBookContactChooseItemController);

                            // Highlighting stops at the first match; chosen members who are not
                            // friends get no row.
                            foreach (var chatMember in selectdChatMembers)
                            {
                                if (user.PreferredUsername.Equals(chatMember.PreferredUsername))
                                {
                                    addressBookContactChooseItemController.ShowSelectedBackground(true);
                                    break;
                                }
                            }
                        };
                    }
                }

                if (this.addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers().Count > 0)
                {
                    addressBookChatListView.SetCreateChatGroupNextButtonInteractable(true);
                }
            }
        }
            
        //callback from red [+] btn
        public void OnStartAChatButtonPress()
        {
            // Opens the picker from scratch: clears chosen members, hides the member list and
            // contact detail, sets next to open a private chat or create a group, and lists all
            // friends.
            Debug.Log("[AddressBookChatListController][OnStartAChatButtonPress]");
            currentChatListActiveTab = ChatListActiveTab.CreateChatFriendList;
            currentSearchFriendsKeyword = "";
            addressBookChatListView.EnableStartAChatUI();
            this.addressBookDetailAreaEditChatMemberListController.NextButtonCallback = OnStartAChatNextButtonPress;
            this.addressBookDetailAreaEditChatMemberListController.ClearItems();
            this.addressBookDetailAreaView.DisableUserListViewUI();
            this.addressBookDetailAreaView.DisableContactDetailsViewUI();
            this.addressBookDetailAreaView.changeRightViewLayoutWidthForCreateChat();
            ShowFriendList(VRMeetingAddressBookDataManager.instance.FriendList);
        }

        //callback from add people btn in EnableDetailOptionsMenu() 
        public void ShowEditGroupChatMemberUI(IChat theCurrentChat, List<IUserRelationship> groupUserList)
        {
            // Reuses the picker to edit a group: the group's members are added as chosen, next
            // leads to a confirm-and-apply of the member changes, and all friends are listed with
            // current members highlighted.
            Debug.Log("[AddressBookChatListController][ShowEditGroupChatMemberUI]");
            currentChatListActiveTab = ChatListActiveTab.CreateChatFriendList;
            currentSearchFriendsKeyword = "";
            addressBookDetailAreaView.DisableUserListViewUI();
            addressBookChatListView.EnableStartAChatUI();
            this.addressBookDetailAreaEditChatMemberListController.NextButtonCallback = OnEditChatGroupNextButtonPress;
            this.addressBookDetailAreaEditChatMemberListController.SetChat(theCurrentChat);
            this.addressBookDetailAreaEditChatMemberListController.ClearItems();
            addressBookDetailAreaView.changeRightViewLayoutWidthForCreateChat();
            ShowFriendList(VRMeetingAddressBookDataManager.instance.FriendList, groupUserList);
        }

        /// <summary>
        /// Leaves picker mode and returns the column and detail area to the chat layout.
        /// </summary>
        public void DisableStartAChatUI()
        {
            Debug.Log("[AddressBookChatListController][DisableStartAChatUI]");
            currentChatListActiveTab = ChatListActiveTab.ChatList;
            addressBookChatListView.DisableStartAChatUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
        }

        /// <summary>
        /// Rebuilds the picker rows for the given friends, destroying old rows first; rows for
        /// already chosen members are highlighted, and a keyword is passed on for highlighting in
        /// names.
        /// </summary>
        private void ShowFriendList(List<IUserRelationship> friends, string searchKeyword = null)
        {
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (var friend in friendGameObjectList)
                {
                    Destroy(friend.gameObject);
                }
                friendGameObjectList.Clear();
            }

            List<IUserRelationship> chatMembers = new List<IUserRelationship>();
            chatMembers.AddRange(addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
            foreach (var user in friends)
            {
                GameObject chatMemberListItem = addressBookChatListView.AddFriend(user);
                if (chatMemberListItem != null)
                {
                    AddressBookContactChooseItemController addressBookContactChooseItemController = chatMemberListItem.GetComponent<AddressBookContactChooseItemController>();
                    if (addressBookContactChooseItemController != null)
                    {
                        addressBookContactChooseItemController.selectedCallback = OnUserSelected;
                        addressBookContactChooseItemController.SetUser(user, true, true, searchKeyword);
                        friendGameObjectList.Add(addressBookContactChooseItemController);

                        foreach (var chatMember in chatMembers)
                        {
                            if (user.PreferredUsername.Equals(chatMember.PreferredUsername))
                            {
                                addressBookContactChooseItemController.ShowSelectedBackground(true);
                                break;
                            }
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Group-edit variant: every current group member is added to the chosen list, with next
        /// enabled, before rows are built; rows are highlighted by comparison with the group list
        /// rather than with the chosen list.
        /// </summary>
        private void ShowFriendList(List<IUserRelationship> friends, List<IUserRelationship> groupUserList)
        {
            if (friendGameObjectList != null && friendGameObjectList.Count > 0)
            {
                foreach (var friend in friendGameObjectList)
                {
                    Destroy(friend.gameObject);
                }
                friendGameObjectList.Clear();
            }

            // The next button is enabled once per member, so any non-empty group leaves it
            // enabled.
            foreach(var user in groupUserList)
            {
                this.addressBookDetailAreaEditChatMemberListController.addChatMember(user);
                addressBookChatListView.SetCreateChatGroupNextButtonInteractable(true);
            }

            foreach (var user in friends)
            {
                GameObject chatMemberListItem = addressBookChatListView.AddFriend(user);
                if (chatMemberListItem != null)
                {
                    AddressBookContactChooseItemController addressBookContactChooseItemController = chatMemberListItem.GetComponent<AddressBookContactChooseItemController>();
                    if (addressBookContactChooseItemController != null)
                    {
                        addressBookContactChooseItemController.selectedCallback = OnUserSelected;
                        addressBookContactChooseItemController.SetUser(user, true, true);
                        friendGameObjectList.Add(addressBookContactChooseItemController);

                        foreach (var chatMember in groupUserList)
                        {
                            if (user.PreferredUsername.Equals(chatMember.PreferredUsername))
                            {
                                addressBookContactChooseItemController.ShowSelectedBackground(true);
                                break;
                            }
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Chooses a friend from the picker: the first row with the same preferred username that is
        /// not already chosen is highlighted, if the member list controller accepts the user; a
        /// refused add leaves the row unhighlighted.
        /// </summary>
        private void OnUserSelected(IUserRelationship user)
        {
            Debug.Log("[AddressBookChatListController][OnUserSelected] Select user " + SyncStringUtils.GetHideString(user.PreferredUsername, 3));
            foreach (var chatMember in friendGameObjectList)
            {
                if (chatMember.GetUserPreferredName() == user.PreferredUsername && !chatMember.isUserChosen())
                {
                    // The member list controller decides acceptance, and a false return stops here
                    // without touching the next button.
                    if (!addressBookDetailAreaEditChatMemberListController.addChatMember(user))
                    {
                        break;
                    }
                    chatMember.ShowSelectedBackground(true);
                    addressBookChatListView.SetCreateChatGroupNextButtonInteractable(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the matching row's highlight and disables next when no chosen members remain; the
        /// member list controller is expected to have removed the user already.
        /// </summary>
        public void OnUserUnSelected(IUserRelationship user)
        {
            Debug.Log("[AddressBookChatListController][OnUserUnSelected] Unselect user " + SyncStringUtils.GetHideString(user.PreferredUsername, 3));
            foreach (var chatMember in friendGameObjectList)
            {
                if (chatMember.GetUserPreferredName() == user.PreferredUsername)
                {
                    chatMember.ShowSelectedBackground(false);
                    break;
                }
            }
            if (addressBookDetailAreaEditChatMemberListController.getChatMemberCount() == 0)
            {
                addressBookChatListView.SetCreateChatGroupNextButtonInteractable(false);
            }
        }

        /// <summary>
        /// Removes temporary private-chat items. A given key that is listed removes only that item;
        /// a null or empty key removes every key containing FAKE_PRIVATE_CHAT; a given key that is
        /// not listed removes nothing. Items are hidden and dropped from the map, not destroyed.
        /// </summary>
        private void removeFakePrivateChatItem(string fakeChatIri = null)
        {
            List<string> needToBeRemoveKeys = new List<string>();
            if (!string.IsNullOrEmpty(fakeChatIri) && iriAndChatItemDictionary.ContainsKey(fakeChatIri))
            {
                Debug.Log("[AddressBookChatListController][removeFakePrivateChatItem] find the specific fake private chat existed, remove it.");
                iriAndChatItemDictionary[fakeChatIri].SetChatSurvival(false);
                iriAndChatItemDictionary[fakeChatIri].gameObject.SetActive(false);
                iriAndChatItemDictionary.Remove(fakeChatIri);
                return;
            }
            // Keys are collected first and removed after, since removing from a dictionary while
            // enumerating it throws.
            if (string.IsNullOrEmpty(fakeChatIri))
            {
                foreach (var pair in iriAndChatItemDictionary)
                {
                    if (pair.Key.Contains(FAKE_PRIVATE_CHAT))
                    {
                        needToBeRemoveKeys.Add(pair.Key);
                    }
                }
            }

            foreach (var key in needToBeRemoveKeys)
            {
                if (iriAndChatItemDictionary.ContainsKey(key))
                {
                    Debug.Log("[AddressBookChatListController][removeFakePrivateChatItem] find the fake private chat existed, remove it.");
                    iriAndChatItemDictionary[key].SetChatSurvival(false);
                    iriAndChatItemDictionary[key].gameObject.SetActive(false);
                    iriAndChatItemDictionary.Remove(key);
                }
            }
        }

        /// <summary>
        /// Next button of the picker. Several friends lead to the duplicate-group check; one friend
        /// opens their private chat, making a temporary list item if needed; no friends does
        /// nothing.
        /// </summary>
        public void OnStartAChatNextButtonPress(IChat theChat, List<IUserRelationship> selectedUsers)
        {
            if (selectedUsers.Count > 1)
            {
                checkChatGroupHasSameMembers(selectedUsers, OnCheckChatGroupHasSameMembersCompleted);
            }
            else if (selectedUsers.Count == 1)
            {
                IUserRelationship target = selectedUsers[0];
                if (target != null)
                {
                    // The data manager may know a private chat that has no list item yet; neither
                    // a real key nor a temporary key may exist before a new temporary item is
                    // made, so repeated picks do not stack items.
                    IChat privateChat = VRMeetingAddressBookDataManager.instance.GetChatByIri(target.Iri);
                    // Check private chat exist in chat list
                    if (!iriAndChatItemDictionary.ContainsKey(target.Iri)
                        && !iriAndChatItemDictionary.ContainsKey(FAKE_PRIVATE_CHAT + (privateChat != null ? privateChat.TargetIri : target.Iri)))
                    {
                        Debug.Log("[AddressBookChatListController][OnStartAChatNextButtonPress] Can't find the private chat in chat list.");
                        if (privateChat == null)
                        {
                            Debug.Log("[AddressBookChatListController][OnStartAChatNextButtonPress] Can't find chat, so create temp chat.");
                            // The local chat has only the picked friend, no note and zero unread;
                            // its target iri is the friend's iri, matching the key the real chat
                            // will have.
                            List<UserRelationship> wrapList = new List<UserRelationship>() { (UserRelationship)target };
                            ChatMembers chatMembers = new ChatMembers(wrapList, wrapList.Count);
                            ReadStatus readStatus = new ReadStatus(0, "");
                            privateChat = new Chat(chatMembers, target.Name, null /*It will query from server when ChatRoom opened*/,
                                                      "", ChatType.Private_Chat, target.Iri, readStatus);
                        }

                        AddressBookChatItemController addressBookChatItemController = GenerateChatItem(privateChat);
                        if (addressBookChatItemController != null)
                        {
                            Debug.Log("[AddressBookChatListController][OnStartAChatNextButtonPress] Can't find the private chat, so create a temp chat item in chat list.");
                            // Add FAKE_PRIVATE_CHAT as a dummy key 
                            string dummyChatIri = FAKE_PRIVATE_CHAT + privateChat.TargetIri;
                            // Stored under the prefixed key, so removeFakePrivateChatItem can find
                            // it and the real chat's key stays free.
                            this.iriAndChatItemDictionary.Add(dummyChatIri, addressBookChatItemController);
                            addressBookChatItemController.transform.SetAsFirstSibling();
                        }
                        else
                        {
                            Debug.LogError("[AddressBookChatListController][OnStartAChatNextButtonPress] Can't find item controller");
                        }
                    }

                    // The chat opens whether it was found or built; the picker closes and
                    // startChatCallback runs.
                    addressBookDetailAreaRsrChatController.SetChat(PDSPanelAddressBookController.ActiveTab.Chat, privateChat, IsMutedChat(privateChat.TargetIri));
                    addressBookChatListView.StartAChatSuccessfulUI();
                    addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                    startChatCallback?.Invoke();
                }
            }
        }

        /// <summary>
        /// With no matching group, opens the naming dialog for a new group. Otherwise shows the
        /// existing-groups dialog with the matches, where continue opens the picked group, or
        /// creates a new one when the picked item carries the marker summary, and cancel only
        /// closes the dialog.
        /// </summary>
        private void OnCheckChatGroupHasSameMembersCompleted(bool findSameMembers, List<KeyValuePair<string, AddressBookChatItemController>> findChatItemList, List<IUserRelationship> selectedMembers)
        {
            if (!findSameMembers)
            {
                Debug.Log("[AddressBookChatListController][OnCheckChatGroupHasSameMembersCompleted] Has not find same members, show naming dialog.");
                createNewChatGroup(selectedMembers);
                return;
            }
            //add "fake_group_chat_20231109" because notification group may have the same member structure,  but no chat item.
            addressBookChatListView.enableChatGroupExistDialog(true);
            addressBookExistChatGroupItemListController.continueButtonCallback =
                (KeyValuePair<string, AddressBookChatItemController> chatItem) =>
                {
                    addressBookChatListView.enableChatGroupExistDialog(false);
                    // An item whose summary equals this marker value is not opened; a new group is
                    // created from the same selection instead.
                    if (chatItem.Value.ChatSummary == "fake_group_chat_20231109")
                    {
                        createNewChatGroup(selectedMembers);
                        return;
                    }

                    currentChatListActiveTab = ChatListActiveTab.ChatList;
                    // Opening goes through the item's own press handler, which ends in
                    // OnChatSelected like a normal click.
                    chatItem.Value.OnChatPressed();
                    addressBookChatListView.StartAChatSuccessfulUI();
                    addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
                };
            addressBookExistChatGroupItemListController.cancelButtonCallback =
                () => {
                    Debug.Log("[AddressBookChatListController][OnChatExistCancelButtonPress]");
                    addressBookChatListView.enableChatGroupExistDialog(false);
                };
            List<KeyValuePair<string, AddressBookChatItemController>> resultChatGroupList = new List<KeyValuePair<string, AddressBookChatItemController>>();
            resultChatGroupList.AddRange(findChatItemList);
            addressBookExistChatGroupItemListController.addExistChatGroup(resultChatGroupList);
        }

        /// <summary>
        /// Builds a default name from the selected names joined by ", " within MAX_TAG_NAME_LENGTH
        /// and opens the naming dialog with it; confirming creates the group with the picker's
        /// chosen members.
        /// </summary>
        private void createNewChatGroup(List<IUserRelationship> selectedUserList)
        {
            Debug.Log("[AddressBookChatListController][createNewChatGroup]");
            targetGroupChatName = "";
            for (int i = 0; i < selectedUserList.Count; i++)
            {
                // A name is added whole while the current length plus the name plus 1 stays under
                // 30; two names of 5 and 3 letters give 0+5+1=6, then 7+3+1=11, so both fit and
                // the result is 10 characters with no trailing comma.
                if (targetGroupChatName.Length + selectedUserList[i].Name.Length + 1 < MAX_TAG_NAME_LENGTH)
                {
                    targetGroupChatName = targetGroupChatName + selectedUserList[i].Name + (i + 1 >= selectedUserList.Count ? "" : ", ");
                }
                else
                {
                    Debug.Log("[AddressBookChatListController][createNewChatGroup] chat group: " + targetGroupChatName + ", add: " + selectedUserList[i].Name);
                    // When a name does not fit, the overflow is the combined length minus 30: a
                    // current name of 26 characters and a 9-letter name give 5, so 4 letters are
                    // added and the result is exactly 30 characters. At a combined 29 the overflow
                    // is 0 and the whole name is added.
                    int exceedCharCount = Math.Max(0, targetGroupChatName.Length + selectedUserList[i].Name.Length - MAX_TAG_NAME_LENGTH);
                    Debug.Log(string.Format("[AddressBookChatListController][createNewChatGroup] exceed char count: {0}", exceedCharCount));
                    string addMemberName = selectedUserList[i].Name.Substring(0, selectedUserList[i].Name.Length - exceedCharCount);
                    targetGroupChatName = targetGroupChatName + addMemberName;
                    break;
                }
            }

            // The dialog gets the generated name as its starting text and enforces the same limit
            // when the user edits it.
            addressBookDialogManager.OpenEditChatNameDialogDialog("STRING_AddressBook_Chat_Dialog_Group_Create_Title", "STRING_AddressBook_Chat_Dialog_Group_Create_Message", "STRING_AddressBook_Chat_Select_Members_Next_Btn",
                                                                 "STRING_AddressBook_Chat_Dialog_Group_Create_Back_Btn", "STRING_AddressBook_Chat_Edit_Group_Name_Exceed_Limit", "STRING_AddressBook_Chat_Edit_Group_Name_Warning", targetGroupChatName, MAX_TAG_NAME_LENGTH,
                OnChatNamingOkButtonPress,
                OnChatNamingCancelButtonPress);
        }

        /// <summary>
        /// Public entry to the duplicate-group check, reporting to the same handler the picker's
        /// next button uses.
        /// </summary>
        public void CheckChatGroupHasSameMembers(List<IUserRelationship> members)
        {
            checkChatGroupHasSameMembers(members, OnCheckChatGroupHasSameMembersCompleted);
        }
        
        /// <summary>
        /// Starts the duplicate check in a coroutine, stopping any run still in progress so only
        /// the latest selection reports back.
        /// </summary>
        private void checkChatGroupHasSameMembers(List<IUserRelationship> selectedMemberList, Action<bool, List<KeyValuePair<string, AddressBookChatItemController>>, List<IUserRelationship>> completedCallback)
        {
            // Check coroutine
            if (this.checkChatGroupHasSameMembersCoroutine != null)
            {
                StopCoroutine(this.checkChatGroupHasSameMembersCoroutine);
            }
            this.checkChatGroupHasSameMembersCoroutine = DoCheckChatGroupHasSameMembersCoroutine(selectedMemberList, completedCallback);
            StartCoroutine(this.checkChatGroupHasSameMembersCoroutine);
        }

        /// <summary>
        /// Waits one frame, then collects every group item whose members are exactly the selection
        /// plus the signed-in user, compared by preferred username, and reports the matches newest
        /// first with the selection.
        /// </summary>
        private IEnumerator DoCheckChatGroupHasSameMembersCoroutine(List<IUserRelationship> selectedMemberList, Action<bool, List<KeyValuePair<string, AddressBookChatItemController>>, List<IUserRelationship>> completedCallback)
        {
            yield return null;

            bool findSameMember = false;
            List<KeyValuePair<string, AddressBookChatItemController>> findSameMemberChatList = new List<KeyValuePair<string, AddressBookChatItemController>>();
            List<IUserRelationship> existMembers = new List<IUserRelationship>();
            foreach (var chatItems in iriAndChatItemDictionary)
            {
                if (chatItems.Value.ChatType != ChatType.Group_Chat)
                {
                    findSameMember = false;
                    continue;
                }
                // The signed-in user is a member but never in the selection, so a match has one
                // more member: choosing 2 friends compares against groups of 3.
                if (chatItems.Value.ChatMembers.Count != selectedMemberList.Count + 1)  //there has 1 yourself member too, so +1.
                {
                    Debug.Log("[AddressBookChatListController][DoCheckChatGroupHasSameMemberCoroutine] members number dones not match, don't need to find the same member.");
                    findSameMember = false;
                    continue;
                }
                existMembers.Clear();
                existMembers.AddRange(chatItems.Value.ChatMembers);
                findSameMember = true;
                foreach (var existMember in existMembers)
                {
                    // Any member who is not in the selection and is not the signed-in user rules
                    // the group out; with equal counts, this means the group holds exactly the
                    // selection plus the user.
                    if (selectedMemberList.Exists(x => x.PreferredUsername == existMember.PreferredUsername) == false
                        && (existMember.Iri != VRMeetingAddressBookDataManager.instance.Me.Iri))
                    {
                        findSameMember = false;
                        break;
                    }
                }
                if (findSameMember == true)
                {
                    Debug.Log("[AddressBookChatListController][DoCheckChatGroupHasSameMemberCoroutine] Find the chat has the same members.");
                    findSameMemberChatList.Add(chatItems);
                }
            }
            
            // The result depends only on whether any match was found; the per-item flag above just
            // tracks the item being checked.
            findSameMember = (findSameMemberChatList.Count > 0);
            if (findSameMember)
            {
                // Negating the comparison sorts descending: notes at 100, 300 and 200 order the
                // groups 300, 200, 100, so the most recently active group is offered first.
                findSameMemberChatList.Sort((x, y) => -x.Value.ChatNote.CreateTime.CompareTo(y.Value.ChatNote.CreateTime));
            }
            completedCallback?.Invoke(findSameMember, findSameMemberChatList, selectedMemberList);
        }

        /// <summary>
        /// Asks for confirmation before applying member edits; confirm runs editChatGroupMembers
        /// and cancel only logs.
        /// </summary>
        public void OnEditChatGroupNextButtonPress(IChat theCurrentChat, List<IUserRelationship> theEditedUsers)
        {
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog("STRING_AddressBook_Chat_Dialog_Group_Select_Members_Confirm_Title", "", "STRING_AddressBook_Chat_Dialog_Group_Select_Members_Confirm_Message", "",
                                                                     "STRING_AddressBook_Chat_Dialog_Group_Select_Members_Confirm_Save_Btn", "", "STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Cancel_Btn", "",
                ()=>
                {
                    Debug.Log("[AddressBookChatListController][OnEditChatGroupNextButtonPress] confirm edit.");
                    editChatGroupMembers(theCurrentChat, theEditedUsers);
                },
                OnEditGroupMembersCancel);
            
            void OnEditGroupMembersCancel()
            {
                Debug.Log("[AddressBookChatListController][OnEditChatGroupNextButtonPress] cancel edit");
            }
        }

        /// <summary>
        /// Works out member changes by comparing the group's members with the edited list by
        /// preferred username, then sends one remove request per removed member and one add request
        /// for all added members, closing the picker first.
        /// </summary>
        public void editChatGroupMembers(IChat theCurrentChat, List<IUserRelationship> theEditedUsers)
        {
            List<IUserRelationship> originalUserList = new List<IUserRelationship>();
            originalUserList.AddRange(theCurrentChat.Member.Data);
            List<IUserRelationship> removedUserList = new List<IUserRelationship>();

            List<IUserRelationship> addedUserList = new List<IUserRelationship>();

            // Members missing from the edited list are removed, and the signed-in user is among
            // the group's members, so an edited list without them removes them too.
            foreach (var originalUser in originalUserList)
            {
                if (!theEditedUsers.Exists(x=>x.PreferredUsername == originalUser.PreferredUsername))
                {
                    removedUserList.Add(originalUser);
                }
            }

            // For group {A, B, C} edited to {B, C, D}, A is removed and D added, giving one remove
            // request and one add request.
            foreach (var editedUser in theEditedUsers)
            {
                if (!originalUserList.Exists(x => x.PreferredUsername == editedUser.PreferredUsername))
                {
                    addedUserList.Add(editedUser);
                }
            }

            foreach (var user in originalUserList)
            {
                Debug.Log("[AddressBookChatListController][editChatGroupMembers] originalUser: " + user.Name);
            }

            foreach (var user in theEditedUsers)
            {
                Debug.Log("[AddressBookChatListController][editChatGroupMembers] editedUser: " + user.Name);
            }

            foreach (var user in removedUserList)
            {
                Debug.Log("[AddressBookChatListController][editChatGroupMembers] Remove: " + user.Name);
            }

            foreach (var user in addedUserList)
            {
                Debug.Log("[AddressBookChatListController][editChatGroupMembers] Add: " + user.Name);
            }

            addressBookChatListView.StartAChatSuccessfulUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            // Remove requests are sent one after another without waiting; each success shows the
            // result screen, whose dismissal returns to the chat view.
            foreach (var user in removedUserList)
            {
                Debug.Log("[AddressBookChatListController][remove user] " + user.Name );
                VRMeetingAddressBookDataManager.instance.RemoveGroupChatMember(theCurrentChat, user, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    new CompletedCallback<IGroupChatMemberResponse>(OnRemoveMemberComplete), new FailedCallback(OnRemoveMemberFailed));

                void OnRemoveMemberComplete(FriendGraphSession session, long requestTime, IGroupChatMemberResponse response)
                {
                    string duplicate = ParseListResult(response.Duplicate);
                    string fail = ParseListResult(response.Fail);
                    string success = ParseListResult(response.Success);
                    Debug.Log("[AddressBookChatListController][OnRemoveMemberComplete] Success:" + success + ", Fail:" + fail + ", Duplicate:" + duplicate);
                    addressBookDetailAreaView.EnableIviteGroupChatMemberRequestResultUI(() =>
                    {
                        addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    });
                }

                void OnRemoveMemberFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                {
                    Debug.Log(string.Format("[AddressBookChatListController][OnRemoveMemberFailed] {0}", requestTime));
                }
            }

            if (addedUserList.Count > 0)
            {
                addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);                Debug.Log(string.Format("[AddressBookChatListController][OnEditChatGroupNextButtonPress] user counts:{0}", addedUserList.Count));
                // Added users go in a single request behind a loading screen; success shows the
                // result screen, failure is only logged.
                VRMeetingAddressBookDataManager.instance.CreateGroupChatMember(theCurrentChat, addedUserList.ToArray(), DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    new CompletedCallback<IGroupChatMemberResponse>(OnInvteUserToGroupSuccess), new FailedCallback(OnInvteUserToGroupFail));

                void OnInvteUserToGroupSuccess(FriendGraphSession session, long requestTime, IGroupChatMemberResponse response)
                {
                    Debug.Log("[AddressBookChatListController][editChatGroupMembers][OnInvteUserToGroupSuccess] Success. GroupName:" + SyncStringUtils.GetHideString(theCurrentChat.Name, 3));
                    addressBookDetailAreaView.EnableIviteGroupChatMemberRequestResultUI(() =>
                    {
                        addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    });
                }

                void OnInvteUserToGroupFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                {
                    Debug.Log("[AddressBookChatListController][editChatGroupMembers][OnInvteUserToGroupFail] Fail. GroupName: " + SyncStringUtils.GetHideString(theCurrentChat.Name, 3));
                }
            }
        }

        /// <summary>
        /// Joins strings with ", " and no trailing separator: ["x", "y", "z"] gives "x, y, z", and
        /// an empty list gives an empty string.
        /// </summary>
        private String ParseListResult(List<string> values)
        {
            String result = "";
            for (int i = 0; i < values.Count; i++)
            {
                result = result + values[i] + (i + 1 >= values.Count ? "" : ", ");
            }
            return result;
        }

        /// <summary>
        /// Confirm of the naming dialog: creates the group with the picker's currently chosen
        /// members.
        /// </summary>
        public void OnChatNamingOkButtonPress(string chatGroupName)
        {
            createChatGroup(chatGroupName, addressBookDetailAreaEditChatMemberListController.getSelectdChatMembers());
        }

        public void OnChatNamingCancelButtonPress()
        {
        }

        /// <summary>
        /// Closes the picker and sends a create request with the name as both name and summary. An
        /// empty member list is logged and stops after the picker has closed. Success shows a
        /// result screen whose dismissal opens the new chat in the detail area; failure logs the
        /// server message.
        /// </summary>
        public void createChatGroup(string chatGroupName, List<IUserRelationship> theUsers)
        {
            targetGroupChatName = chatGroupName;
            addressBookChatListView.StartAChatSuccessfulUI();
            addressBookDetailAreaView.changeRightViewLayoutWidthForChat();
            Debug.Log("[AddressBookChatListController][createChatGroup] " + targetGroupChatName);
            if (theUsers.Count <= 0)
            {
                Debug.LogError("[AddressBookChatListController][createChatGroup] User count unexpected.");
                return;
            }
            IUserRelationship[] users = new IUserRelationship[theUsers.Count];
            for (int i = 0; i < theUsers.Count; i++)
            {
                users[i] = theUsers[i];
            }
            // Returns to list mode before sending, so the column is already in ChatList mode when
            // the result arrives.
            currentChatListActiveTab = ChatListActiveTab.ChatList;
            // Send create group request
            addressBookDetailAreaView.EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab.Chat);            Debug.Log(string.Format("[AddressBookChatListController][createChatGroup] GroupName:{0}, user counts:{1}", SyncStringUtils.GetHideString(chatGroupName, 3), theUsers.Count));
            VRMeetingAddressBookDataManager.instance.CreateGroupChat(chatGroupName, chatGroupName, users,
                    DateTimeOffset.Now.ToUnixTimeMilliseconds(), new CompletedCallback<IChat>(OnCreateGroupChatSuccess), new FailedCallback(OnCreateGroupChatFail));

            void OnCreateGroupChatSuccess(FriendGraphSession session, long requestTime, IChat response)
            {
                Debug.Log("[AddressBookChatListController][createChatGroup][OnCreateGroupChatSuccess] GroupName:" + SyncStringUtils.GetHideString(chatGroupName, 3));

                // The new chat is opened from the response, with its mute state read from the
                // local list.
                addressBookDetailAreaView.EnableCreateGroupChatRequestResultUI(() =>
                {
                    addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
                    addressBookDetailAreaRsrChatController.SetChat(PDSPanelAddressBookController.ActiveTab.Chat, response, IsMutedChat(response.TargetIri));
                });
            }

            void OnCreateGroupChatFail(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log("[AddressBookChatListController][createChatGroup][OnCreateGroupChatFail] GroupName: " + SyncStringUtils.GetHideString(chatGroupName, 3)
                          + ", Msg = " + errorResponse.Msg);
            }
        }
        
        /// <summary>
        /// A nickname change pushes the user's new nickname into every chat item's member data, but
        /// only while the contact list or chat tab is active; other update kinds are ignored.
        /// </summary>
        private void OnFriendGraphFriendListUpdateItem( FriendGraphFriendListUpdateItem arg1 )
        {
            Debug.Log(string.Format("[AddressBookChatListController][OnFriendGraphFriendListUpdateItem] arg1.targetUI={0} ", arg1.targetUI));
            if(arg1!=null && arg1.targetUser!=null ) {
                if(arg1.targetUI==TargetUI.NICKNAME) {
                    if(PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.ContactList) || PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat)) {
                        foreach(KeyValuePair<string, AddressBookChatItemController> chatDict in iriAndChatItemDictionary){
                            string chatIri=chatDict.Key;
                            // Every item is given the user and nickname, and each item applies the
                            // change to its own member data.
                            chatDict.Value.UpdateChatMemberData(arg1.targetUser,arg1.nickName);
                        }
                    }
                }
            }
        }

    }
}
