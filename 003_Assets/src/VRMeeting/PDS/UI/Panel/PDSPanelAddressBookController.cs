/*
 * Drives the address book panel: it switches between tabs for contacts, favorites, groups, chat,
 * global search, pending requests, debug and example by turning the matching list controller on
 * and all the others off, then publishing an AddressBookTabChanged event. The current tab, right
 * view, chat page and add-friend flag live in static fields, so other components read them through
 * isTab, isChatSubTab and isChatPage. OnEnable subscribes to friend-graph events and start-chat
 * callbacks and OnDisable removes them in matching pairs. A shared search keyword is typed on an
 * in-room keyboard and sent to the controller for the current tab. Chat features sit behind a
 * consent page that swaps out the main content until the user agrees.
 */
using FriendGraph;
using FriendGraph.Message;
using FriendGraph.Model;
using VRMeeting.AddressBook;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Menu;
using UnityEngine;
using VRMeeting.UI;
using CommonComponent;
using System.Collections.Generic;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Panel controller that owns every sub-list controller of the address book and keeps exactly
    /// one of them enabled for the current tab.
    /// </summary>
    public class PDSPanelAddressBookController : PDSPanelBaseController
    {
        // The chat page that the address book shows now; the chat controllers set it when they open a page.
        public enum ActiveChatPage
        {
            ChatList,
            ChatNewChat,
            ChatNewChatGroup,
        }

        /// <summary>
        /// Static, so every instance reads and writes one shared value; nothing in this class
        /// assigns it apart from this initializer.
        /// </summary>
        public static ActiveChatPage CurrentActiveChatPage = ActiveChatPage.ChatList;

        /// <summary>
        /// True only when the shared chat page equals the page asked for.
        /// </summary>
        public static bool isChatPage(ActiveChatPage inPage)
        {
            return CurrentActiveChatPage == inPage;
        }

        // Component
        [SerializeField]
        PDSPanelAddressBookView addressBookView;
        [SerializeField]
        AddressBookContactListController addressBookContactListController;
        [SerializeField]
        AddressBookGroupListController addressBookGroupListController;
        [SerializeField]
        AddressBookChatListController addressBookChatListController;
        [SerializeField]
        AddressBookGlobalSearchListController addressBookGlobalSearchListController;
        [SerializeField]
        AddressBookPendingRequestListController addressBookPendingRequestListController;
        [SerializeField]
        AddressBookDebugGridController addressBookDebugGridController;
        [SerializeField]
        AddressBookExampleGridController addressBookExampleGridController;
        [SerializeField]
        BaseKeyBoardSpawner keyboardSpawner;
        [SerializeField]
        GameObject contentObject;
        [SerializeField]
        GameObject chatLegalObject;

        /// <summary>
        /// The committed search keyword. It only changes when a keyboard OUTPUT or ENTER key
        /// arrives, or when the field is cleared. An empty value means no search and lets the tab's
        /// placeholder be shown.
        /// </summary>
        private string searchKeyword = "";

        /// <summary>
        /// Time.time at which the next auto-refresh event may fire. It starts at 0, so the first
        /// Update after Time.time passes 0 fires one right away.
        /// </summary>
        private float nextRefreshTime = 0f;
        /// <summary>
        /// Gap between FriendGraphAutoRefresh broadcasts while the panel is enabled and updating.
        /// </summary>
        private const float REFRESH_DURATION = 10f;  // seconds

        /// <summary>
        /// Tabs on the left side of the panel. OpenToTab has no case for GroupList or Blocked, so
        /// asking for those opens the contact list.
        /// </summary>
        public enum ActiveTab
        {
            ContactList,
            FavoriteList,
            GroupList,
            Chat,
            Search,
            PendingRequest,
            Blocked,
            Debug,
            Example,
        }

        /// <summary>
        /// Views that can show on the right side. This class only stores the value through
        /// CurrentActiveRightView and reads it in isTab; other components set it.
        /// </summary>
        public enum ActiveRightView
        {
            None,
            LoadingScreen,
            EmptyContact,
            ContactDetails,
            GroupDetails,
            ChatEmpty,
            Chat,
            RsrChat,
            StartChat,
            Profile,
            EditChatMemberList,
            EditChatNickName,
            EditUserList,
            FriendsList,
            UserList,
            GroupList,
            GroupEmpty,
            SendInfoContact,
            DebugList,
            ExampleList
        }

        /// <summary>
        /// The address book tab has changed.
        /// </summary>
        public class AddressBookTabChanged
        {
            /// <summary>
            /// Tab that became active; set once by the constructor.
            /// </summary>
            public ActiveTab thisTab;
            public AddressBookTabChanged(ActiveTab tab)
            {
                thisTab = tab;
            }
        }

        /// <summary>
        /// Chat button is pressed on User Profile.
        /// </summary>
        public class AddressBookUserProfileChatPressed
        {
            /// <summary>
            /// Filled only by the IUserRelationship constructor. OnUserProfileChatPressed reads
            /// only this field.
            /// </summary>
            public IUserRelationship theUser;
            public AddressBookUserProfileChatPressed(FriendGraph.IUserRelationship user)
            {
                theUser = user;
            }
            /// <summary>
            /// The business user and business chat fields are each filled by their own constructor.
            /// Any field not set by the chosen constructor stays at its default.
            /// </summary>
            public FriendGraph.Business.IBusinessUser theBusinessUser;
            public FriendGraph.Business.IBusinessChat theBusinessChat;
            public AddressBookUserProfileChatPressed(FriendGraph.Business.IBusinessUser user)
            {
                theBusinessUser = user;
            }
            public AddressBookUserProfileChatPressed(FriendGraph.Business.IBusinessChat chat)
            {
                theBusinessChat = chat;
            }
        }

        /// <summary>
        /// Payload-free event. Receiving it moves the panel to the Chat tab if it is not there
        /// already.
        /// </summary>
        public class AddressBookCreateChatOnGroupDetailPressed
        {
            public AddressBookCreateChatOnGroupDetailPressed()
            {
            }
        }

        /// <summary>
        /// Shared by all instances. Its default value is ContactList because that is the first enum
        /// member, and Awake sets it to ContactList again.
        /// </summary>
        private static ActiveTab currentActiveTab;
        public static ActiveTab CurrentActiveTab
        {
            get
            {
                return PDSPanelAddressBookController.currentActiveTab;
            }
        }

        /// <summary>
        /// Shared right-view state with a public setter, so any component can change it. isTab(tab,
        /// view) compares against it.
        /// </summary>
        private static ActiveRightView currentActiveRightView;
        public static ActiveRightView CurrentActiveRightView
        {
            get
            {
                return PDSPanelAddressBookController.currentActiveRightView;
            }
            set
            {
                PDSPanelAddressBookController.currentActiveRightView = value;
            }
        }

        /// <summary>
        /// Helper that Open calls to place the panel relative to the headset.
        /// </summary>
        public ObjUserSphereDragHelper dragger;

        /// <summary>
        /// Returns true only when the shared current tab equals targetTab.
        /// </summary>
        public static bool isTab(ActiveTab targetTab)
        {
            if (CurrentActiveTab != targetTab)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Both conditions must hold: the tab and the right view must each match, otherwise it
        /// returns false.
        /// </summary>
        public static bool isTab(ActiveTab targetTab, ActiveRightView targetRightView)
        {
            if (CurrentActiveTab != targetTab )
            {
                return false;
            }
            if (CurrentActiveRightView != targetRightView)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true whenever the current tab is not Chat. It returns false, and logs both
        /// values, only when the Chat tab is active and the chat list's sub-tab differs from
        /// targetTab. So callers outside the Chat tab always get true.
        /// </summary>
        public static bool isChatSubTab(AddressBookChatListController.ChatListActiveTab targetTab)
        {
            if (CurrentActiveTab == ActiveTab.Chat)
            {
                if (AddressBookChatListController.CurrentChatListActiveTab != targetTab)
                {
                    Debug.Log(string.Format("[PDSPanelAddressBookController][isChatSubTab] CurrentActiveTab={0} and in {1}",
                        CurrentActiveTab,
                        AddressBookChatListController.CurrentChatListActiveTab
                    ));
                    return false;
                }
            }
            return true;
        }

        public static bool showingAddFriendUI;

        /// <summary>
        /// Sets up the contact list directly instead of calling OnContactListTabPress. That
        /// handler's guard would skip all its work, because the static tab already defaults to
        /// ContactList. This also clears any tab left over in the static field from an earlier
        /// instance.
        /// </summary>
        void Awake()
        {
            currentActiveTab = PDSPanelAddressBookController.ActiveTab.ContactList;
            addressBookView.EnableContactListTab();
            addressBookView.SetContactListTitle();
            addressBookContactListController.EnableContactList(PDSPanelAddressBookController.ActiveTab.ContactList);
            // The chat tab button is only clickable when chat functions are supported.
            addressBookView.SetChatButtonInteractable(AddressBookUtils.isSupportChatFuncs);
        }
        
        /// <summary>
        /// Each subscription and += made here has a matching unsubscribe or -= in OnDisable.
        /// Enabling the panel again therefore never leaves a handler registered twice.
        /// </summary>
        void OnEnable()
        {
            // Language changes are subscribed to before ChangeAllLanguage runs, so the refresh and
            // later setting changes both apply the current language.
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            ChangeAllLanguage();
            // Passing false places the panel once in front of the headset without turning on
            // continuous following.
            SetPanelLocation(false);
            // The unread-chat badge needs both unread chats and chat support. If either is
            // missing, the badge is hidden.
            if (VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.HasUnreadChat() && AddressBookUtils.isSupportChatFuncs)
            {
                addressBookView.EnableUnreadChatNotification();
            }
            else
            {
                addressBookView.DisableUnreadChatNotification();
            }
            checkToShowPendingRequestDot();
            // The opened event is broadcast before the remaining listeners are added. Handlers run
            // in response to it cannot reach this panel through those events yet.
            CommonComponent.EventBus.TriggerEvent<FriendGraphAddressBookOpened>(new FriendGraphAddressBookOpened(this.gameObject));
            CommonComponent.EventBus.StartListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphCloseAddressBook>(OnFriendGraphCloseAddressBook);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphSentFriendRequestChanged>(OnFriendGraphSentFriendRequestChanged);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);
            CommonComponent.EventBus.StartListeningEvent<AddressBookUserProfileChatPressed>(OnUserProfileChatPressed);
            CommonComponent.EventBus.StartListeningEvent<AddressBookCreateChatOnGroupDetailPressed>(OnCreateChatOnGroupDetailPressed);

            // Listen to start chat
            if (addressBookContactListController != null)
            {
                addressBookContactListController.startChatCallback += OnStartChat;
            }
            if (addressBookGlobalSearchListController != null)
            {
                addressBookGlobalSearchListController.startChatCallback += OnStartChat;
            }
            if (addressBookChatListController != null)
            {
                addressBookChatListController.startChatCallback += OnStartChat;
            }
            if (addressBookGroupListController != null)
            {
                addressBookGroupListController.startChatCallback += OnStartChat;
            }

            // With no current user, or one with an empty preferred username, only the current user
            // is fetched again. A full data retrieval runs only when that identity is already
            // known.
            if (VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.Me == null ||
                    string.IsNullOrEmpty(VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.Me.PreferredUsername))
            {
                Debug.Log("[PDSPanelAddressBookController][OnEnable] Me is null or empty. Retrieve current user data again.");
                VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.RetrieveCurrentUser();
            }
            else
            {
                Debug.Log("[PDSPanelAddressBookController][OnEnable] Retrieve all data.");
                VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.ForceRetrieveAll();
            }
        }

        void OnDisable()
        {
            if (addressBookContactListController != null)
            {
                addressBookContactListController.startChatCallback -= OnStartChat;
            }
            if (addressBookGlobalSearchListController != null)
            {
                addressBookGlobalSearchListController.startChatCallback -= OnStartChat;
            }
            if (addressBookChatListController != null)
            {
                addressBookChatListController.startChatCallback -= OnStartChat;
            }
            if (addressBookGroupListController != null)
            {
                addressBookGroupListController.startChatCallback -= OnStartChat;
            }

            // The closed event is published before the listeners are removed.
            CommonComponent.EventBus.TriggerEvent<FriendGraphAddressBookClosed>(new FriendGraphAddressBookClosed(this.gameObject));

            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphNoteChanged>(OnFriendGraphNoteChanged);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphCloseAddressBook>(OnFriendGraphCloseAddressBook);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphSentFriendRequestChanged>(OnFriendGraphSentFriendRequestChanged);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);
            CommonComponent.EventBus.StopListeningEvent<AddressBookUserProfileChatPressed>(OnUserProfileChatPressed);
            CommonComponent.EventBus.StopListeningEvent<AddressBookCreateChatOnGroupDetailPressed>(OnCreateChatOnGroupDetailPressed);
        }

        void Update()
        {
            AutoRefresh();
        }

        /// <summary>
        /// Fires at most once per REFRESH_DURATION. For example, at Time.time 12.3 it sends the
        /// event and sets the next time to 22.3, and frames up to 22.3 do nothing. Update does not
        /// run while the panel is disabled. So after the panel is enabled again, the first frame
        /// past the stored time fires.
        /// </summary>
        void AutoRefresh()
        {
            if (Time.time > nextRefreshTime)
            {
                nextRefreshTime = Time.time + REFRESH_DURATION;
                CommonComponent.EventBus.TriggerEvent<FriendGraphAutoRefresh>(new FriendGraphAutoRefresh());
            }
        }

        protected override void OnDestroy()
        {
            // Closes the in-room keyboard if a spawner is assigned, before the base class runs its
            // own teardown.
            if (keyboardSpawner != null)
            {
                keyboardSpawner.CloseInRoomKeyboard();
            }
            base.OnDestroy();
        }

        void OnLanguageSettingsChanged(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            // Only the Language setting triggers a text refresh; other setting changes are
            // ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeAllLanguage();
            }
        }

        /// <summary>
        /// Refreshes the view's localized text, then the title for the current tab. The contact
        /// list also refreshes its add-friend title. PendingRequest, Blocked, Debug and Example get
        /// no title update here.
        /// </summary>
        void ChangeAllLanguage()
        {
            addressBookView.ChangeLanguage();
            if (currentActiveTab == ActiveTab.ContactList)
            {
                addressBookView.SetContactListTitle();
                addressBookView.SetAddFriendTitle();
            }
            else if (currentActiveTab == ActiveTab.FavoriteList)
            {
                addressBookView.SetFavoriteListTitle();
            }
            else if (currentActiveTab == ActiveTab.GroupList)
            {
                addressBookView.SetGroupListTitle();
            }
            else if (currentActiveTab == ActiveTab.Chat)
            {
                addressBookView.SetChatListTitle();
            }
            else if (currentActiveTab == ActiveTab.Search)
            {
                addressBookView.SetGlobalSearchTitle();
            }
            // The placeholder is reset only when no keyword is committed, so a keyword the user
            // entered stays in place.
            if (string.IsNullOrEmpty(searchKeyword))
            {
                SetSearchInputFieldDefaultText();
            }
        }
        void OnFriendGraphSentFriendRequestChanged(FriendGraphSentFriendRequestChanged theEvent)
        {
            checkToShowPendingRequestDot();
        }

        void OnFriendGraphReceivedFriendRequestChanged(FriendGraphReceivedFriendRequestChanged theEvent)
        {
            checkToShowPendingRequestDot();
        }

        /// <summary>
        /// Shows the pending-request dot exactly when the data manager reports an unread received
        /// request. It runs on enable, on both sent and received request changes, and when the
        /// pending tab opens.
        /// </summary>
        void checkToShowPendingRequestDot()
        {
            if (VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.HasUnreadReceivedRequest())
            {
                addressBookView.EnablePendingRequestDot(true);
            }
            else
            {
                addressBookView.EnablePendingRequestDot(false);
            }
        }

        /// <summary>
        /// Open to specific tab. Used when being triggered by external events.
        /// </summary>
        /// <param name="startupTab"></param>
        public void OpenToTab(ActiveTab startupTab)
        {
            // Open runs first so the panel is placed before any tab switch. A handler for a tab
            // that is already current does nothing. The contact-list handler also does nothing
            // while the add-friend UI is showing.
            Open();
            switch (startupTab)
            {
                case ActiveTab.ContactList:
                    OnContactListTabPress();
                    break;
                case ActiveTab.FavoriteList:
                    OnFavoriteListTabPress();
                    break;
                case ActiveTab.Chat:
                    OnChatTabPress();
                    break;
                case ActiveTab.Search:
                    OnGlobalSearchTabPress();
                    break;
                case ActiveTab.PendingRequest:
                    OnPendingRequestTabPress();
                    break;
                case ActiveTab.Debug:
                    OnDebugTabPress();
                    break;
                case ActiveTab.Example:
                    OnExampleTabPress();
                    break;
                default:
                    OnContactListTabPress();
                    break;
            }
        }

        public override void Open()
        {
            // Captures the headset's world position before base.Open runs. The dragger is then
            // given the offset from the panel's position after opening to that head position.
            var savedLocalPosition = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position;

            base.Open();

            dragger.ResetPosition(savedLocalPosition - transform.position);
        }

        void OnFriendGraphCloseAddressBook(FriendGraphCloseAddressBook theEvent)
        {
            Debug.Log("[PDSPanelAddressBookController][OnFriendGraphCloseAddressBook] Close address book due to event.");
            // Deactivating the object leads Unity to call OnDisable, which removes the listeners
            // and publishes the closed event.
            this.gameObject.SetActive(false);
        }

        public void OnContactListTabPress()
        {
            // While the add-friend screen is up, the contact tab cannot be selected.
            // OnAddFriendBackButtonPress clears this flag before calling here.
            if (showingAddFriendUI)
            {
                return;
            }
            // All tab handlers share this pattern. Each one brings back the main content, hides
            // the consent page, records the tab, turns the other controllers off and its own on,
            // resets the search field, clears the add-friend flag and broadcasts the change.
            if (currentActiveTab != ActiveTab.ContactList)
            {
                Debug.Log("[PDSPanelAddressBookController][OnContactListTabPress] ++");
                if (contentObject != null && !contentObject.activeInHierarchy)
                {
                    contentObject.SetActive(true);
                }
                if (chatLegalObject != null && chatLegalObject.activeSelf)
                {
                    chatLegalObject.SetActive(false);
                }
                // The tab must be stored before SetSearchInputFieldDefaultText further down,
                // because that method picks the placeholder from the current tab.
                currentActiveTab = ActiveTab.ContactList;
                addressBookView.EnableContactListTab();
                addressBookView.SetContactListTitle();

                addressBookGroupListController.DisableGroupList();
                addressBookChatListController.DisableChatList();
                addressBookGlobalSearchListController.DisableGlobalSearchList();

                // The friend list is requested again before the contact list is shown again.
                VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.RetrieveFriendList();

                // Disabling and then enabling again rebuilds the contact list in contact mode. The
                // favorites tab uses the same controller with a different mode.
                addressBookContactListController.DisableContactList();
                addressBookContactListController.EnableContactList(PDSPanelAddressBookController.ActiveTab.ContactList);

                addressBookPendingRequestListController.DisablePendingRequestList();
                addressBookDebugGridController.DisableDebugGrid();
                addressBookExampleGridController.DisableExampleGrid();
                
                // Clearing sets the field to empty; the next call then replaces that with the
                // tab's placeholder, so the order matters.
                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);

                showingAddFriendUI = false;
                CommonComponent.EventBus.TriggerEvent<AddressBookTabChanged>(new AddressBookTabChanged(currentActiveTab));
                Debug.Log("[PDSPanelAddressBookController][OnContactListTabPress] --");
            }
        }
        public void OnFavoriteListTabPress()
        {
            if (currentActiveTab != ActiveTab.FavoriteList)
            {
                Debug.Log("[PDSPanelAddressBookController][OnFavoriteListTabPress] ++");
                if (contentObject != null && !contentObject.activeInHierarchy)
                {
                    contentObject.SetActive(true);
                }
                if (chatLegalObject != null && chatLegalObject.activeSelf)
                {
                    chatLegalObject.SetActive(false);
                }
                currentActiveTab = ActiveTab.FavoriteList;
                addressBookView.EnableFavoriteListTab();
                addressBookView.SetFavoriteListTitle();

                addressBookGroupListController.DisableGroupList();
                addressBookChatListController.DisableChatList();
                addressBookGlobalSearchListController.DisableGlobalSearchList();

                VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.RetrieveFriendList();

                addressBookContactListController.DisableContactList();
                // The same contact controller is enabled again, this time in favorites mode.
                addressBookContactListController.EnableContactList(PDSPanelAddressBookController.ActiveTab.FavoriteList);

                addressBookPendingRequestListController.DisablePendingRequestList();
                addressBookDebugGridController.DisableDebugGrid();
                addressBookExampleGridController.DisableExampleGrid();

                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);

                showingAddFriendUI = false;
                CommonComponent.EventBus.TriggerEvent<AddressBookTabChanged>(new AddressBookTabChanged(currentActiveTab));
                Debug.Log("[PDSPanelAddressBookController][OnFavoriteListTabPress] --");
            }
        }

        public void OnGroupListTabPress()
        {
            if (currentActiveTab != ActiveTab.GroupList)
            {
                Debug.Log("[PDSPanelAddressBookController][OnGroupListTabPress] ++");
                if (contentObject != null && !contentObject.activeInHierarchy)
                {
                    contentObject.SetActive(true);
                }
                if (chatLegalObject != null && chatLegalObject.activeSelf)
                {
                    chatLegalObject.SetActive(false);
                }
                currentActiveTab = ActiveTab.GroupList;
                addressBookView.EnableGroupListTab();
                addressBookView.SetGroupListTitle();

                addressBookContactListController.DisableContactList();
                // The contact list is hidden, but its top button bar stays visible for this tab.
                addressBookContactListController.EnableTopButtonBar();
                addressBookChatListController.DisableChatList();
                addressBookGlobalSearchListController.DisableGlobalSearchList();

                addressBookGroupListController.EnableGroupList();
                addressBookPendingRequestListController.DisablePendingRequestList();
                addressBookDebugGridController.DisableDebugGrid();
                addressBookExampleGridController.DisableExampleGrid();

                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                // The right view is turned on here. OnAddFriendButtonPress turns it off again
                // after going through the search tab.
                addressBookView.EnableRightView(true);
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);

                showingAddFriendUI = false;
                CommonComponent.EventBus.TriggerEvent<AddressBookTabChanged>(new AddressBookTabChanged(currentActiveTab));
                Debug.Log("[PDSPanelAddressBookController][OnGroupListTabPress] --");
            }
        }

        public void OnChatTabPress()
        {
            // Unlike the other tabs, this handler leaves the content and consent objects alone
            // unless consent is missing.
            if (currentActiveTab != ActiveTab.Chat)
            {
                Debug.Log("[PDSPanelAddressBookController][OnChatTabPress] ++");
                currentActiveTab = ActiveTab.Chat;
                addressBookView.EnableChatTab();
                addressBookView.SetChatListTitle();
                // Opening the chat tab counts as seeing new chats, so the unread badge is cleared.
                addressBookView.DisableUnreadChatNotification();

                addressBookContactListController.DisableContactList();
                addressBookGroupListController.DisableGroupList();
                addressBookContactListController.EnableTopButtonBar();
                addressBookGlobalSearchListController.DisableGlobalSearchList();

                addressBookChatListController.EnableChatList();
                addressBookPendingRequestListController.DisablePendingRequestList();
                addressBookDebugGridController.DisableDebugGrid();
                addressBookExampleGridController.DisableExampleGrid();

                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();

                // Without consent to the community service, the main content is swapped for the
                // consent page. The agreement callback is assigned with =, so only OnUserAgreeChat
                // is registered and it replaces any earlier callback.
                if (!VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.IsUserAgreeUseCommunityService)
                {
                    Debug.Log("[PDSPanelAddressBookController][OnChatTabPress] User NOT agreed to use Chat, open legal page.");
                    if (contentObject != null)
                    {
                        contentObject.SetActive(false);
                    }
                    if (chatLegalObject != null)
                    {
                        chatLegalObject.SetActive(true);
                        var legalController = chatLegalObject.GetComponent<AddressBookChatAgreementController>();
                        if (legalController != null)
                        {
                            legalController.userAgreeChatCallback = OnUserAgreeChat;
                        }
                    }
                }

                addressBookView.EnableRightView(true);
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);

                showingAddFriendUI = false;
                CommonComponent.EventBus.TriggerEvent<AddressBookTabChanged>(new AddressBookTabChanged(currentActiveTab));
                Debug.Log("[PDSPanelAddressBookController][OnChatTabPress] --");
            }
        }

        /// <summary>
        /// Moves to the Chat tab only when some other tab is active. If Chat is already active,
        /// only the log lines run.
        /// </summary>
        void OnCreateChatOnGroupDetailPressed(AddressBookCreateChatOnGroupDetailPressed theEvent)
        {
            Debug.Log("[PDSPanelAddressBookController][OnCreateChatOnGroupDetaiPressed] ++");
            if (currentActiveTab != ActiveTab.Chat)
            {
                OnChatTabPress();
            }
            Debug.Log("[PDSPanelAddressBookController][OnCreateChatOnGroupDetaiPressed] --");
        }

        /// <summary>
        /// Runs the same tab switch as OnChatTabPress, then opens a chat with the one user carried
        /// by the event. When the Chat tab is already active, the whole handler is skipped,
        /// including starting the chat.
        /// </summary>
        void OnUserProfileChatPressed(AddressBookUserProfileChatPressed theEvent)
        {
            if (currentActiveTab != ActiveTab.Chat)
            {
                Debug.Log("[PDSPanelAddressBookController][OnUserProfileChatPressed] ++");
                currentActiveTab = ActiveTab.Chat;
                addressBookView.EnableChatTab();
                addressBookView.SetChatListTitle();
                addressBookView.DisableUnreadChatNotification();

                addressBookContactListController.DisableContactList();
                addressBookGroupListController.DisableGroupList();
                addressBookContactListController.EnableTopButtonBar();
                addressBookGlobalSearchListController.DisableGlobalSearchList();

                addressBookChatListController.EnableChatList();
                addressBookPendingRequestListController.DisablePendingRequestList();
                addressBookDebugGridController.DisableDebugGrid();
                addressBookExampleGridController.DisableExampleGrid();

                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                if (!VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.IsUserAgreeUseCommunityService)
                {
                    Debug.Log("[PDSPanelAddressBookController][OnUserProfileChatPressed] User NOT agreed to use Chat, open legal page.");
                    if (contentObject != null)
                    {
                        contentObject.SetActive(false);
                    }
                    if (chatLegalObject != null)
                    {
                        chatLegalObject.SetActive(true);
                        var legalController = chatLegalObject.GetComponent<AddressBookChatAgreementController>();
                        if (legalController != null)
                        {
                            legalController.userAgreeChatCallback = OnUserAgreeChat;
                        }
                    }
                }

                addressBookView.EnableRightView(true);
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);

                showingAddFriendUI = false;

                // A list holding just the event's user is passed on with a null first argument to
                // go straight to the chat that follows user selection.
                List<FriendGraph.IUserRelationship> selectedUsers = new List<FriendGraph.IUserRelationship>();
                selectedUsers.Add(theEvent.theUser);
                addressBookChatListController.OnStartAChatNextButtonPress(null, selectedUsers);

                // Here the tab-change event is broadcast after the chat is started.
                CommonComponent.EventBus.TriggerEvent<AddressBookTabChanged>(new AddressBookTabChanged(currentActiveTab));

                Debug.Log("[PDSPanelAddressBookController][OnUserProfileChatPressed] --");
            }
        }

        public void OnGlobalSearchTabPress()
        {
            // The extra showingAddFriendUI condition lets this handler run again while already on
            // Search. That is how OnAddFriendButtonPress resets the search tab before adding its
            // own add-friend state.
            if (currentActiveTab != ActiveTab.Search || showingAddFriendUI)
            {
                Debug.Log("[PDSPanelAddressBookController][OnGlobalSearchTabPress] ++");
                if (contentObject != null && !contentObject.activeInHierarchy)
                {
                    contentObject.SetActive(true);
                }
                if (chatLegalObject != null && chatLegalObject.activeSelf)
                {
                    chatLegalObject.SetActive(false);
                }
                currentActiveTab = ActiveTab.Search;
                addressBookView.EnableSearchTab();
                addressBookView.SetGlobalSearchTitle();

                addressBookGroupListController.DisableGroupList();
                addressBookChatListController.DisableChatList();

                addressBookContactListController.DisableContactList();
                addressBookContactListController.EnableTopButtonBar();
                addressBookGlobalSearchListController.EnableGlobalSearchList();
                // The global search list is reset to its first state each time the tab is opened.
                addressBookGlobalSearchListController.InitGlobalSearchList();
                addressBookPendingRequestListController.DisablePendingRequestList();
                addressBookDebugGridController.DisableDebugGrid();
                addressBookExampleGridController.DisableExampleGrid();

                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                addressBookView.EnableRightView(true);
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);

                showingAddFriendUI = false;
                CommonComponent.EventBus.TriggerEvent<AddressBookTabChanged>(new AddressBookTabChanged(currentActiveTab));
                Debug.Log("[PDSPanelAddressBookController][OnGlobalSearchTabPress] --");
            }
        }
        public void OnDebugTabPress()
        {
            if (currentActiveTab != ActiveTab.Debug)
            {
                Debug.Log("[PDSPanelAddressBookController][OnDebugTabPress] ++");
                if (contentObject != null && !contentObject.activeInHierarchy)
                {
                    contentObject.SetActive(true);
                }
                if (chatLegalObject != null && chatLegalObject.activeSelf)
                {
                    chatLegalObject.SetActive(false);
                }
                currentActiveTab = ActiveTab.Debug;
                addressBookView.EnableDebugTab();
                addressBookView.SetDebugTitle();

                addressBookGroupListController.DisableGroupList();
                addressBookChatListController.DisableChatList();
                addressBookGlobalSearchListController.DisableGlobalSearchList();

                addressBookContactListController.DisableContactList();
                addressBookPendingRequestListController.DisablePendingRequestList();

                addressBookDebugGridController.EnableDebugGrid();
                addressBookExampleGridController.DisableExampleGrid();

                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);

                showingAddFriendUI = false;
                CommonComponent.EventBus.TriggerEvent<AddressBookTabChanged>(new AddressBookTabChanged(currentActiveTab));
            }
            // This closing log runs even when the tab was already active and nothing changed.
            Debug.Log("[PDSPanelAddressBookController][OnDebugTabPress] --");
        }

        public void OnExampleTabPress()
        {
            if (currentActiveTab != ActiveTab.Example)
            {
                Debug.Log("[PDSPanelAddressBookController][OnExampleTabPress] ++");
                if (contentObject != null && !contentObject.activeInHierarchy)
                {
                    contentObject.SetActive(true);
                }
                if (chatLegalObject != null && chatLegalObject.activeSelf)
                {
                    chatLegalObject.SetActive(false);
                }
                currentActiveTab = ActiveTab.Example;
                addressBookView.EnableExampleTab();
                addressBookView.SetExampleTitle();

                addressBookGroupListController.DisableGroupList();
                addressBookChatListController.DisableChatList();
                addressBookGlobalSearchListController.DisableGlobalSearchList();

                addressBookContactListController.DisableContactList();
                addressBookPendingRequestListController.DisablePendingRequestList();

                addressBookDebugGridController.DisableDebugGrid();
                addressBookExampleGridController.EnableExampleGrid();

                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);

                showingAddFriendUI = false;
                CommonComponent.EventBus.TriggerEvent<AddressBookTabChanged>(new AddressBookTabChanged(currentActiveTab));
            }
            // As with the debug tab, this log runs whether or not a switch happened.
            Debug.Log("[PDSPanelAddressBookController][OnExampleTabPress] --");
        }

        /// <summary>
        /// Order matters: OnGlobalSearchTabPress clears showingAddFriendUI, and only then is it set
        /// to true. The add-friend title and hidden right view are applied on top of the search
        /// tab.
        /// </summary>
        public void OnAddFriendButtonPress()
        {
            OnGlobalSearchTabPress();
            addressBookView.EnableSearchForAddFriend();
            addressBookView.SetAddFriendTitle();
            addressBookView.EnableRightView(false);

            showingAddFriendUI = true;
        }

        /// <summary>
        /// The flag is cleared first, because OnContactListTabPress returns at once while it is
        /// set.
        /// </summary>
        public void OnAddFriendBackButtonPress()
        {
            showingAddFriendUI = false;
            OnContactListTabPress();
        }

        /// <summary>
        /// Hands over to the group controller's create flow, then resets the search field to the
        /// member-search placeholder.
        /// </summary>
        public void OnCreateGroupButtonPress()
        {
            addressBookGroupListController.OnCreateGroupButtonPress();
            ClearSearchInputField();
            addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Enter_A_Display_Name_Or_ID");
        }
        /// <summary>
        /// The same pattern for starting a chat: hand over to the chat controller, then show the
        /// member-search placeholder.
        /// </summary>
        public void OnStartAChatButtonPress()
        {
            addressBookChatListController.OnStartAChatButtonPress();
            ClearSearchInputField();
            addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Enter_A_Display_Name_Or_ID");
        }
        public void OnPendingRequestTabPress()
        {
            if (currentActiveTab != ActiveTab.PendingRequest)
            {
                Debug.Log("[PDSPanelAddressBookController][OnPendingRequestTabPress] ++");
                if (contentObject != null && !contentObject.activeInHierarchy)
                {
                    contentObject.SetActive(true);
                }
                if (chatLegalObject != null && chatLegalObject.activeSelf)
                {
                    chatLegalObject.SetActive(false);
                }
                currentActiveTab = ActiveTab.PendingRequest;

                addressBookGroupListController.DisableGroupList();
                addressBookChatListController.DisableChatList();
                addressBookGlobalSearchListController.DisableGlobalSearchList();

                addressBookContactListController.DisableContactList();
                addressBookDebugGridController.DisableDebugGrid();
                addressBookExampleGridController.DisableExampleGrid();

                addressBookView.EnablePendingRequestTab();
                // The title shows the pending-request count from the pending list controller as it
                // is when the tab opens.
                addressBookView.SetPendingRequestListTitle(addressBookPendingRequestListController.TotalPendingRequestCount);
                checkToShowPendingRequestDot();
                
                addressBookContactListController.EnableTopButtonBar();
                addressBookPendingRequestListController.EnablePendingRequestList();

                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);

                showingAddFriendUI = false;
                CommonComponent.EventBus.TriggerEvent<AddressBookTabChanged>(new AddressBookTabChanged(currentActiveTab));
                Debug.Log("[PDSPanelAddressBookController][OnPendingRequestTabPress] --");
            }
        }

        /// <summary>
        /// Deactivating triggers OnDisable, the same path as the close event.
        /// </summary>
        public void OnCloseButtonPress()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Calculate the position of the controller, so that it's always facing the user.
        /// </summary>
        void SetPanelLocation(bool isAlwaysFollowUser)
        {
            // Distance, passed to MenuUtil, of the panel in front of the player; the result is an
            // offset added to the headset position.
            float distance = 0.7f;
            Vector3 panelRelativePosition = VRMeeting.Menu.MenuUtil.GetPlayerFrontRelativePosition(distance);
            Vector3 hmdPosition = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position;

            AlwaysFollowUser(isAlwaysFollowUser, hmdPosition + panelRelativePosition);
        }

        public void AlwaysFollowUser(bool isFollow, Vector3 worldPos)
        {
            // Does nothing unless a CameraRigTracker is on this object. When it is present,
            // following is switched on or off, the panel is moved to worldPos and then turned to
            // face the headset.
            CameraRigTracker tracker = GetComponent<CameraRigTracker>();
            if (tracker != null)
            {
                tracker.enabled = isFollow;
                tracker.SetWorldPosition(worldPos);
                MenuUtil.FaceHmd(this.transform, Vector3.up);
            }
        }

        /// <summary>
        /// Leaves the start-a-chat or start-a-group screen and restores that tab's normal search
        /// placeholder. On any other tab it does nothing.
        /// </summary>
        public void OnNewGroupChatBackButtonPress()
        {
            if (CurrentActiveTab == ActiveTab.Chat)
            {
                addressBookChatListController.DisableStartAChatUI();
                ClearSearchInputField();
                addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Chat_Search_Box_Hint");
                keyboardSpawner.CloseInRoomKeyboard();
            }
            else if (CurrentActiveTab == ActiveTab.GroupList)
            {
                addressBookGroupListController.DisableStartAGroupUI();
                ClearSearchInputField();
                addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Group_Search_Box_Hint");
                keyboardSpawner.CloseInRoomKeyboard();
            }
        }

        /// <summary>
        /// Closing the search bar does something different on each tab. PendingRequest, Blocked,
        /// Debug and Example are not handled.
        /// </summary>
        public void OnSearchBarCloseButtonPress()
        {
            if (CurrentActiveTab == ActiveTab.Search)
            {
                // On the global search tab the results and field are reset.
                // OnContactListSearchPress then opens the keyboard again right away, so search
                // input stays open.
                addressBookGlobalSearchListController.InitGlobalSearchList();
                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                OnContactListSearchPress();
            }
            else if (CurrentActiveTab == ActiveTab.ContactList)
            {
                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                addressBookView.EnableContactListTab();
                addressBookView.SetContactListTitle();
                // Ends the contact search and reloads the friend list before the unfiltered list
                // is shown again.
                addressBookContactListController.StopSearch();
                VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.RetrieveFriendList();
                addressBookContactListController.EnableContactList(PDSPanelAddressBookController.ActiveTab.ContactList);
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);
            }
            else if (CurrentActiveTab == ActiveTab.FavoriteList)
            {
                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
                addressBookView.EnableFavoriteListTab();
                addressBookView.SetFavoriteListTitle();
                addressBookContactListController.StopSearch();
                VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.RetrieveFriendList();
                addressBookContactListController.EnableContactList(PDSPanelAddressBookController.ActiveTab.FavoriteList);
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);
            }
            else if (CurrentActiveTab == ActiveTab.GroupList)
            {
                // In start-a-group mode, only the member search is closed. Otherwise the group tab
                // is fully rebuilt, as explained below.
                if (addressBookGroupListController.isStartAGroupMode())
                {
                    addressBookGroupListController.OnSearchBarCloseButtonPress();
                    ClearSearchInputField();
                    addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Enter_A_Display_Name_Or_ID");
                }
                else
                {
                    addressBookGroupListController.DisableGroupList();
                    // The tab is set to Search for a moment so the guard in OnGroupListTabPress
                    // passes. Without this, the call would see GroupList already active and skip
                    // the reset.
                    currentActiveTab = ActiveTab.Search;
                    OnGroupListTabPress();
                }
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);
            }
            else if (CurrentActiveTab == ActiveTab.Chat)
            {
                if (addressBookChatListController.isStartAChatMode())
                {
                    addressBookChatListController.OnSearchBarCloseButtonPress();
                    ClearSearchInputField();
                    addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Enter_A_Display_Name_Or_ID");
                }
                else
                {
                    addressBookChatListController.DisableChatList();
                    // The same trick as for groups: setting Search here lets OnChatTabPress run
                    // its full reset instead of returning early.
                    currentActiveTab = ActiveTab.Search;
                    OnChatTabPress();
                }
                addressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Inside);
            }
        }
        /// <summary>
        /// Opens the in-room keyboard for the search field. On the global search tab, the filter
        /// options are hidden first so they do not overlap it.
        /// </summary>
        public void OnContactListSearchPress()
        {
            if (CurrentActiveTab == ActiveTab.Search)
            {
                addressBookGlobalSearchListController.HideFilterOptions();
            }

            if (keyboardSpawner != null)
            {
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                // The keyboard is not private, and it is created or opened again in the room
                // position.
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
                // Only when the keyboard is in use is it given the committed keyword as starting
                // text, with OnKeyPress receiving key events. This way typing continues from the
                // current search.
                if (keyboardSpawner.IsCurrentKeyboardUsed())
                {
                    CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(searchKeyword);
                    CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                }
            }
        }

        /// <summary>
        /// Sends the committed keyword to the controller for the current tab. Contacts and
        /// favorites share the contact controller, which searches in whichever mode it was last
        /// enabled in. Other tabs do not search.
        /// </summary>
        public void OnSearchPress()
        {
            if (CurrentActiveTab == ActiveTab.ContactList)
            {
                // All contact
                addressBookContactListController.Search(searchKeyword);
            }
            else if (CurrentActiveTab == ActiveTab.FavoriteList)
            {
                // Favorite
                addressBookContactListController.Search(searchKeyword);
            }
            else if (CurrentActiveTab == ActiveTab.GroupList)
            {
                addressBookGroupListController.Search(searchKeyword);
            }
            else if (CurrentActiveTab == ActiveTab.Chat)
            {
                addressBookChatListController.Search(searchKeyword);
            }
            else if (CurrentActiveTab == ActiveTab.Search)
            {
                addressBookGlobalSearchListController.Search(searchKeyword);
            }
        }

        /// <summary>
        /// Every key sends a click event for feedback. Only OUTPUT or ENTER commit the text, so
        /// other keys never change searchKeyword.
        /// </summary>
        void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // Feedback
            EventBus.TriggerEvent(new VRMeeting.Events.UI.ClickEvent());

            // Only type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT or ENTER will trigger search
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // Commits the text, shows it in the field, closes the keyboard and runs the
                // search, in that order.
                searchKeyword = text;
                addressBookView.SetSearchText(text);
                keyboardSpawner.CloseInRoomKeyboard();
                OnSearchPress();
            }
        }

        /// <summary>
        /// Empties both the stored keyword and the displayed text. Callers usually follow with
        /// SetSearchInputFieldDefaultText to show a placeholder.
        /// </summary>
        void ClearSearchInputField()
        {
            searchKeyword = "";
            addressBookView.SetSearchText(searchKeyword);
        }

        /// <summary>
        /// Picks the placeholder localization key by the current tab. ContactList and Search share
        /// one key. Other tabs leave the field text as it is.
        /// </summary>
        void SetSearchInputFieldDefaultText()
        {
            if (currentActiveTab == ActiveTab.ContactList)
            {
                addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Enter_A_Display_Name_Or_ID");
            }
            else if (currentActiveTab == ActiveTab.FavoriteList)
            {
                addressBookView.SetSearchTextByLocalizationKey("STRING_Addressbook_Favorite_Enter_a_display_name");
            }
            else if (currentActiveTab == ActiveTab.GroupList)
            {
                addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Group_Search_Box_Hint");
            }
            else if (currentActiveTab == ActiveTab.Chat)
            {
                addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Chat_Search_Box_Hint");
            }
            else if (currentActiveTab == ActiveTab.Search)
            {
                addressBookView.SetSearchTextByLocalizationKey("STRING_AddressBook_Enter_A_Display_Name_Or_ID");
            }
        }

        /// <summary>
        /// A note raises the unread badge only when the Chat tab is not open and the note was not
        /// sent by the current user.
        /// </summary>
        void OnFriendGraphNoteChanged(FriendGraphNoteChanged theEvent)
        {
            if (currentActiveTab != ActiveTab.Chat && !AddressBookUtils.IsNoteSendByMe(theEvent.note))
            {
                addressBookView.EnableUnreadChatNotification();
            }
        }

        /// <summary>
        /// Registered as the consent page's callback. It hides the consent page and brings back the
        /// main content. If Chat is still the current tab, the chat list is rebuilt the same way
        /// the chat tab handler does it.
        /// </summary>
        void OnUserAgreeChat()
        {
            Debug.Log("[PDSPanelAddressBookController][OnUserAgreeChat] User agrees to use Chat, open chat list.");
            if (chatLegalObject != null)
            {
                chatLegalObject.SetActive(false);
            }
            if (contentObject != null)
            {
                contentObject.SetActive(true);
            }
            if (currentActiveTab == ActiveTab.Chat)
            {
                addressBookView.SetChatListTitle();
                addressBookView.DisableUnreadChatNotification();

                addressBookContactListController.DisableContactList();
                addressBookGlobalSearchListController.DisableGlobalSearchList();

                addressBookChatListController.EnableChatList();
                ClearSearchInputField();
                keyboardSpawner.CloseInRoomKeyboard();
                SetSearchInputFieldDefaultText();
            }
        }

        /// <summary>
        /// Shared start-chat callback from the contact, search, chat and group lists. With consent
        /// already given it only logs. Without consent it swaps in the consent page and registers
        /// OnUserAgreeChat.
        /// </summary>
        void OnStartChat()
        {
            Debug.Log(string.Format("[PDSPanelAddressBookController][OnStartChat] User agrees to use Chat: {0}", VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.IsUserAgreeUseCommunityService));
            if (!VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.IsUserAgreeUseCommunityService)
            {
                Debug.Log("[PDSPanelAddressBookController][OnStartChat] User NOT agreed to use Chat, open legal page.");
                if (contentObject != null)
                {
                    contentObject.SetActive(false);
                }
                if (chatLegalObject != null)
                {
                    chatLegalObject.SetActive(true);
                    var legalController = chatLegalObject.GetComponent<AddressBookChatAgreementController>();
                    if (legalController != null)
                    {
                        legalController.userAgreeChatCallback = OnUserAgreeChat;
                    }
                }
            }
        }
    }

}
