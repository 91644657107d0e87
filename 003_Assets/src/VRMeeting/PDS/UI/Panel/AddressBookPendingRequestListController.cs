/*
 * Drives the pending-request page of the address book, which has three sections: RTM invitations
 * sent (taken from the SyncRTMUserManager invite handler), friend requests sent and friend
 * requests received (taken from VRMeetingAddressBookDataManager). It keeps each section's row
 * objects, counts and empty text in step with that data. While enabled it listens for friend-graph
 * events on the shared EventBus and turns them into section refreshes through UpdateRequestUI,
 * which does nothing during a search or when another address-book page is showing. Each rebuild
 * runs in a coroutine that adds one row per frame. The friend-request sections are rebuilt only
 * when the data manager has fetched data since the last rebuild. After rebuilds and scrolling, a
 * delayed pass switches head icons and colliders on request rows by whether they are inside the
 * viewport.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FriendGraph;
using FriendGraph.Model;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting;
using VRMeeting.AddressBook;
using VRMeeting.AgoraRtm;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.PDS;
using VRMeeting.SyncUiObj;
using VRMeeting.Menu;
using SmartLocalization;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookPendingRequestListController : MonoBehaviour
    {
        /// <summary>
        /// Which sub-tab of the contact list is showing. It starts as Request (see
        /// currentContactListActiveTab). It decides whether friend-request sections rebuild,
        /// whether the icon visibility pass runs, and which search runs. Tag has no branch of its
        /// own in Search or DoSearchFriends.
        /// </summary>
        public enum ContactListActiveTab
        {
            FriendList,
            Tag,
            Request
        }

        /// <summary>
        /// Computed again on every read: it fetches the invite handler again, then adds the
        /// sent-request count, the received-request count and the invitation entry count. Example:
        /// 2 sent, 3 received and 1 invitation give 5. Each read overwrites the shared
        /// syncRTMUserMultipleInviteHandler field and the totalPendingRequestCount cache.
        /// </summary>
        public int TotalPendingRequestCount
        {
            get
            {
                // Storing the fetched handler in the field means that every read of this property
                // (from OnEnable, UpdateRequestUI or the invitee callbacks) also refreshes the
                // handler that OnUserCancel and SyncInvitationData use later.
                syncRTMUserMultipleInviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
                if (syncRTMUserMultipleInviteHandler == null)
                {
                    Debug.LogError("[AddressBookPendingRequestListController][UpdateSentInvitationsUI] syncRTMUserMultipleInviteHandler is null");
                    // Without a handler the result is 0 even when the friend-request lists are not
                    // empty, so UpdateRequestUI takes its empty-list branch in that case.
                    return 0;
                }
                var listItems = syncRTMUserMultipleInviteHandler.GetInvitationDatas();

                totalPendingRequestCount = VRMeetingAddressBookDataManager.instance.SentFriendRequestList.Count + 
                                            VRMeetingAddressBookDataManager.instance.ReceivedFriendRequestList.Count + 
                                            listItems.Count;
                return totalPendingRequestCount;
            }
        }


        [SerializeField]
        private AddressBookPendingRequestListView addressBookPendingRequestListView;
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        [SerializeField]
        private VFB.AddressBookDialogManager addressBookDialogManager;
        /// <summary>
        /// The three section toggles. Their value-changed handlers
        /// (OnReceivedSentInvitationToggleValueChanged, OnSentRequestToggleValueChanged,
        /// OnReceivedRequestToggleValueChanged) open or close the matching collapse. The
        /// collapse-press methods only flip isOn.
        /// </summary>
        [SerializeField]
        private Toggle sentInvitationsToggle;
        [SerializeField]
        private Toggle sentRequestToggle;
        [SerializeField]
        private Toggle receivedRequestToggle;

        /// <summary>
        /// Scroll bar collider helpers. They are resized after a list rebuild finishes, but only
        /// when their GameObject is active in the hierarchy.
        /// </summary>
        [SerializeField]
        private PDSUGUIScrollBarBoxColliderSizeHelper friendListScrollBarBoxColliderSizeHelper;
        [SerializeField]
        private PDSUGUIScrollBarBoxColliderSizeHelper requestListScrollBarBoxColliderSizeHelper;

        [SerializeField]
        AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;
        [SerializeField]
        AddressBookDetailAreaChatController addressBookDetailAreaChatController;

        /// <summary>
        /// Viewport helpers. Only pDSUGUIViewportHelperRequestTab is read, by the icon visibility
        /// pass, to test whether each request row is on screen.
        /// </summary>
        [SerializeField]
        private PDSUGUIViewportHelper pDSUGUIViewportHelper;
        [SerializeField]
        private PDSUGUIViewportHelper pDSUGUIViewportHelperRequestTab;


        /// <summary>
        /// Handles of the running build coroutines, kept so that a new build can stop the one still
        /// adding rows. None of them is set back to null after it finishes.
        /// </summary>
        private IEnumerator generateFriendListCoroutine;
        private IEnumerator generateSentInvitationsCoroutine;
        private IEnumerator generateSentRequestCoroutine;
        private IEnumerator generateReceivedRequestCoroutine;

        /// <summary>
        /// Request is the starting sub-tab, so the first EnablePendingRequestList call runs a full
        /// refresh.
        /// </summary>
        private ContactListActiveTab currentContactListActiveTab = ContactListActiveTab.Request;

        /// <summary>
        /// One invitation row controller per invitee account. Rows are found here by account when
        /// resending, cancelling, or when invitee results arrive. Its Count is the invitation
        /// number shown in the section header.
        /// </summary>
        public Dictionary<string, AddressBookInviteItemController> invitationItemDictionary = new Dictionary<string, AddressBookInviteItemController>();
        /// <summary>
        /// Row lists for the friend, sent and received sections. Rows are matched by preferred
        /// username for removal and for replacement during rebuilds. The Count of each request list
        /// is the number shown in its header.
        /// </summary>
        private List<AddressBookContactItemController> friendGameObjectList = new List<AddressBookContactItemController>();
        private List<AddressBookContactItemController> sentRequestGameObjectList = new List<AddressBookContactItemController>();
        private List<AddressBookContactItemController> receivedRequestGameObjectList = new List<AddressBookContactItemController>();

        /// <summary>
        /// Last value computed by TotalPendingRequestCount. Nothing else writes it.
        /// </summary>
        private int totalPendingRequestCount;


        private IEnumerator generatePropleAroundYouListCoroutine;

        /// <summary>
        /// Set by OnUserSelected and set back to null whenever a request row is removed after
        /// accept, reject or retract.
        /// </summary>
        private IUserRelationship currentSelectedUser;
        /// <summary>
        /// The received-request user whose row was hovered last. OnContactItemHoverIn uses it to
        /// turn off that row's buttons when the hover moves to a different user.
        /// </summary>
        private IUserRelationship hoverUserItem;

        private bool isOptionsMenuOpen;

        /// <summary>
        /// True from Search until StopSearch. While it is true, UpdateRequestUI returns early so
        /// that event-driven refreshes do not overwrite search results, and search callbacks apply
        /// their results only if it is still set.
        /// </summary>
        private bool isSearching;
        private bool isShowDetailView;

        /// <summary>
        /// currentSearchKeyword stops Search from repeating the same keyword. The per-list keywords
        /// stop DoSearchFriends and DoSearchRequests from repeating the same query. StopSearch
        /// resets all three to "".
        /// </summary>
        private string currentSearchKeyword;
        private string currentSearchFriendsKeyword;
        private string currentSearchRequestsKeyword;

        /// <summary>
        /// Unix-millisecond stamps of the last rebuild. A section rebuilds only when the data
        /// manager's last retrieve time is later. StopSearch sets them to 0 so that the next check
        /// passes.
        /// </summary>
        private long lastUpdateFriendListUITime = 0;
        private long lastUpdateSentFriendRequestUITime = 0;
        private long lastUpdateReceivedFriendRequestUITime = 0;

        /// <summary>
        /// Handle of the pending visibility pass. A new pass stops this one first, so only the most
        /// recent request runs.
        /// </summary>
        private IEnumerator determineVisibleItemCoroutine;

        /// <summary>
        /// Invoked after OnProfileChat raises the chat event, for an owner that has to react to
        /// starting a chat.
        /// </summary>
        public System.Action startChatCallback;

        /// <summary>
        /// Shared invite handler. TotalPendingRequestCount, ResendInvite and
        /// UpdateSentInvitationsUI fetch it again. OnUserCancel and SyncInvitationData use whatever
        /// value was stored last.
        /// </summary>
        private SyncRTMUserMultipleInviteHandler syncRTMUserMultipleInviteHandler;

        private void Awake()
        {
            // Both friend-request sections start expanded. Setting isOn calls the toggle's
            // onValueChanged listeners when the value changes. The sent-invitations toggle keeps
            // its authored state.
            sentRequestToggle.isOn = true;
            receivedRequestToggle.isOn = true;

        }

        private void OnEnable()
        {
            // The six subscriptions made here match the six removals in OnDisable, using the same
            // method groups, so that a disabled panel stops reacting to friend-graph and settings
            // events.
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphSentFriendRequestChanged>(OnFriendGraphSentFriendRequestChanged);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphUserProfileChanged>(OnFriendGraphUserProfileChanged);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphSentFriendRequestRefresh>(OnFriendGraphSentFriendRequestRefresh);
            CommonComponent.EventBus.StartListeningEvent<FriendGraphReceivedFriendRequestRefresh>(OnFriendGraphReceivedFriendRequestRefresh);

            // Localized text is reapplied on each enable because language changes made while the
            // panel was disabled were not received.
            ChangeAllLanguage();

            addressBookPendingRequestListView.SetTagButtonInteractable(AddressBookUtils.isSupportChatFuncs);

            // The header numbers come from the rows that already exist, which are not destroyed on
            // disable, so they show the last built state until a rebuild runs. Reading
            // TotalPendingRequestCount here also refreshes the invite handler.
            addressBookPendingRequestListView.SetPendingRequestTitleNumber(TotalPendingRequestCount);
            addressBookPendingRequestListView.SetSentInvitionsNumber(invitationItemDictionary.Count);
            addressBookPendingRequestListView.SetSentRequestNumber(sentRequestGameObjectList.Count);
            addressBookPendingRequestListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);

            // Shows the unread marker on the Request tab while the data manager reports received
            // requests that have not been read.
            if (VRMeetingAddressBookDataManager.instance.HasUnreadReceivedRequest())
            {
                addressBookPendingRequestListView.SetRequestTabInformationIconUnread();
            }
            else
            {
                addressBookPendingRequestListView.SetRequestTabInformationIconRead();
            }
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphSentFriendRequestChanged>(OnFriendGraphSentFriendRequestChanged);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphUserProfileChanged>(OnFriendGraphUserProfileChanged);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphSentFriendRequestRefresh>(OnFriendGraphSentFriendRequestRefresh);
            CommonComponent.EventBus.StopListeningEvent<FriendGraphReceivedFriendRequestRefresh>(OnFriendGraphReceivedFriendRequestRefresh);

            // Cancels any pending icon visibility pass. The list-building coroutines are not
            // stopped here.
            StopDetermineRowsShouldShowIconCoroutine();
        }



        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only changes to the language setting start a text refresh. Other settings events are
            // ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeAllLanguage();
            }
        }

        /// <summary>
        /// Reapplies localized text to the detail area and the list view, then writes the received
        /// and sent header numbers again from the current row lists, after ChangeLanguage has run.
        /// </summary>
        private void ChangeAllLanguage()
        {
            addressBookDetailAreaView.ChangeLanguage();
            addressBookPendingRequestListView.ChangeLanguage();

            addressBookPendingRequestListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);
            addressBookPendingRequestListView.SetSentRequestNumber(sentRequestGameObjectList.Count);
        }

        #region Nav bar
        /// <summary>
        /// Entry point for showing this page. On the Request sub-tab it runs a full refresh of all
        /// three sections, then marks received requests as read and clears the tab's unread marker.
        /// UpdateRequestUI returns early unless PDSPanelAddressBookController.CurrentActiveTab is
        /// already PendingRequest, so that value has to be set before this call.
        /// </summary>
        public void EnablePendingRequestList()
        {
            addressBookPendingRequestListView.EnablePendingRequestUI();
            addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.PendingRequest);

            if (currentContactListActiveTab == ContactListActiveTab.Request)
            {
                addressBookPendingRequestListView.EnableRequestUI();
                addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.PendingRequest);

                UpdateRequestUI(true, true, true);

                addressBookPendingRequestListView.SetRequestTabInformationIconRead();
                // Marking as read comes after the refresh is started. HasUnreadReceivedRequest,
                // which OnEnable and OnRequestTabHoverOut read, then reports false.
                VRMeetingAddressBookDataManager.instance.SetReceivedRequestRead();

            }
        }

        /// <summary>
        /// Hides the page and its empty-list UI. Rows and build coroutines are left as they are.
        /// </summary>
        public void DisablePendingRequestList()
        {
            addressBookPendingRequestListView.DisablePendingRequestUI();
            addressBookPendingRequestListView.DisableEmptyRequestListUI();
        }
        #endregion

        #region Friend graph events

        /// <summary>
        /// A change to sent requests refreshes only the sent section. Invitations and received
        /// requests are untouched. The refresh still passes through UpdateRequestUI's search and
        /// tab guards and the timestamp check.
        /// </summary>
        private void OnFriendGraphSentFriendRequestChanged(FriendGraphSentFriendRequestChanged theEvent)
        {
            UpdateRequestUI(false, true, false);
        }

        private void OnFriendGraphReceivedFriendRequestChanged(FriendGraphReceivedFriendRequestChanged theEvent)
        {
            // A change to received requests refreshes only the received section, with the same
            // guards.
            UpdateRequestUI(false, false, true);
        }

        private void OnFriendGraphUserProfileChanged(FriendGraphUserProfileChanged theEvent)
        {
        }

        private void OnFriendGraphSentFriendRequestRefresh(FriendGraphSentFriendRequestRefresh theEvent)
        {
            Debug.Log("[AddressBookPendingRequestListController][OnFriendGraphSentFriendRequestRefresh]");
            // A refresh event takes the same path as a change event. The rebuild runs only if the
            // data manager's retrieve time has moved past lastUpdateSentFriendRequestUITime.
            UpdateRequestUI(false, true, false);
        }

        private void OnFriendGraphReceivedFriendRequestRefresh(FriendGraphReceivedFriendRequestRefresh theEvent)
        {
            Debug.Log("[AddressBookPendingRequestListController][OnFriendGraphReceivedFriendRequestRefresh]");
            UpdateRequestUI(false, false, true);
        }
        #endregion

        #region Tag buttons
        /// <summary>
        /// Pressing the tab that is already active does nothing. Switching shows the friend UI and,
        /// during a search, runs the current keyword against friends. DoSearchFriends only logs if
        /// that keyword equals currentSearchFriendsKeyword from an earlier friends search.
        /// </summary>
        public void OnFriendListTabPress()
        {
            if (currentContactListActiveTab == ContactListActiveTab.FriendList)
            {
                //Do nothing
            }
            else
            {
                currentContactListActiveTab = ContactListActiveTab.FriendList;
                addressBookPendingRequestListView.EnableFriendListUI();
                addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.PendingRequest);
                if (isSearching)
                {
                    DoSearchFriends(currentSearchKeyword);
                }
            }
        }

        /// <summary>
        /// Switching to Request either runs the current search against requests (only logged if it
        /// matches currentSearchRequestsKeyword) or, outside a search, runs a full refresh and
        /// marks received requests read, as EnablePendingRequestList does.
        /// </summary>
        public void OnRequestTabPress()
        {
            if (currentContactListActiveTab == ContactListActiveTab.Request)
            {
                //Do nothing
            }
            else
            {
                currentContactListActiveTab = ContactListActiveTab.Request;
                addressBookPendingRequestListView.EnableRequestUI();
                addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.PendingRequest);
                if (isSearching)
                {
                    DoSearchRequests(currentSearchKeyword);
                }
                else
                {
                    UpdateRequestUI(true, true, true);
                    addressBookPendingRequestListView.SetRequestTabInformationIconRead();
                    VRMeetingAddressBookDataManager.instance.SetReceivedRequestRead();
                }
            }
        }

        public void OnRequestTabHoverIn()
        {
            addressBookPendingRequestListView.SetRequestTabInformationIconHover();
        }

        /// <summary>
        /// Leaving the hover state restores the unread or read marker from the data manager's
        /// current state, not the state it had before hovering.
        /// </summary>
        public void OnRequestTabHoverOut()
        {
            if (VRMeetingAddressBookDataManager.instance.HasUnreadReceivedRequest())
            {
                addressBookPendingRequestListView.SetRequestTabInformationIconUnread();
            }
            else
            {
                addressBookPendingRequestListView.SetRequestTabInformationIconRead();
            }
        }

        #endregion

        #region Request list
        /// <summary>
        /// Wired as acceptCallback on received rows. It shows the accept-result UI, whose
        /// completion callback returns the detail area to the empty profile. It then sends the
        /// accept request and raises FriendRequestAcceptEvent. The row is removed at once, without
        /// waiting for the server result, which AcceptFriendRequest only logs.
        /// </summary>
        private void OnAcceptReceivedAddFriendRequestPress(IUserRelationship user)
        {
            addressBookDetailAreaView.EnableAcceptFriendRequestResultUI(OnAcceptReceivedAddFriendRequestResultUIComplete);
            AcceptFriendRequest(user);

            CommonComponent.EventBus.TriggerEvent(new FriendRequestAcceptEvent(user));

            // Removes the first row whose preferred username matches the user.
            foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
            {
                if (receivedRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
                {
                    GameObject.Destroy(receivedRequestGameObject.gameObject);
                    // The break right after Remove is needed: continuing a foreach over a List
                    // after it has been changed throws InvalidOperationException.
                    receivedRequestGameObjectList.Remove(receivedRequestGameObject);
                    break;
                }
            }

            // The header number and empty text follow the remaining rows. Example: with one row
            // left, accepting it sets the number to 0 and shows the empty text. The page title
            // total is not rewritten here.
            addressBookPendingRequestListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);

            if (receivedRequestGameObjectList.Count == 0)
            {
                addressBookPendingRequestListView.EnableReceivedRequestEmptyText();
            }

            currentSelectedUser = null;
        }

        /// <summary>
        /// Called when the accept-result UI finishes, to put the detail area back to its empty
        /// state.
        /// </summary>
        private void OnAcceptReceivedAddFriendRequestResultUIComplete()
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.PendingRequest);
        }

        /// <summary>
        /// Same flow as the accept path, but it sends a reject, raises FriendRequestRejectEvent and
        /// shows the reject-result UI.
        /// </summary>
        private void OnRejectReceivedAddFriendRequestPress(IUserRelationship user)
        {
            addressBookDetailAreaView.EnableRejectFriendRequestResultUI(OnRejectReceivedAddFriendRequestResultUIComplete);
            RejectFriendRequest(user);

            CommonComponent.EventBus.TriggerEvent(new FriendRequestRejectEvent(user));

            foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
            {
                if (receivedRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
                {
                    GameObject.Destroy(receivedRequestGameObject.gameObject);
                    receivedRequestGameObjectList.Remove(receivedRequestGameObject);
                    break;
                }
            }

            addressBookPendingRequestListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);

            if (receivedRequestGameObjectList.Count == 0)
            {
                addressBookPendingRequestListView.EnableReceivedRequestEmptyText();
            }

            currentSelectedUser = null;
        }

        private void OnRejectReceivedAddFriendRequestResultUIComplete()
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.PendingRequest);
        }

        /// <summary>
        /// Wired as selectedCallback on every row type. It records the selection and, when
        /// isShowDetailView is set, loads the user into the profile area and points its eight
        /// action callbacks at this controller, so actions taken in the profile update these lists.
        /// The username is logged only through SyncStringUtils.GetHideString.
        /// </summary>
        private void OnUserSelected(IUserRelationship user)
        {
            Debug.Log("[AddressBookPendingRequestListController][OnUserSelected] Select user " + SyncStringUtils.GetHideString(user.PreferredUsername, 3));
            currentSelectedUser = user;

            if (isShowDetailView)
            {
                addressBookDetailAreaProfileController.SetUser(PDSPanelAddressBookController.ActiveTab.PendingRequest, currentSelectedUser);
                addressBookDetailAreaProfileController.sendFriendRequestCallback = OnProfileSendFriendRequest;
                addressBookDetailAreaProfileController.retractFriendRequestCallback = OnProfileRetractSentRequest;
                addressBookDetailAreaProfileController.acceptFriendRequestCallback = OnProfileAcceptReceivedRequest;
                addressBookDetailAreaProfileController.rejectFriendRequestCallback = OnProfileRejectReceivedRequest;
                addressBookDetailAreaProfileController.chatCallback = OnProfileChat;
                addressBookDetailAreaProfileController.optionUnfriendCallback = OnProfileUnfriend;
                addressBookDetailAreaProfileController.enterFriendHomeCallback = OnProfileEnterOtherHome;
                addressBookDetailAreaProfileController.inviteFriendToMyHomeCallback = OnProfileInviteFriendToMyHome;
            }
        }

        /// <summary>
        /// Builds a one-element invite request from the old invitation's account and content and
        /// sends it through a newly fetched handler. If no handler is available the send is
        /// skipped. The row for the account is then given the handler's current data for that
        /// account.
        /// </summary>
        private void ResendInvite(InvitationData iv)
        {
            List<InvitationRequestData> inviteList = new List<InvitationRequestData>();
            InvitationRequestData data = new InvitationRequestData();
            data.inviteeAccount = iv.inviteeAccount;
            data.invitationContent = iv.invitationContent;
            inviteList.Add(data);

            syncRTMUserMultipleInviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (syncRTMUserMultipleInviteHandler != null)
            {
                syncRTMUserMultipleInviteHandler.InviteUsers(inviteList);
            }
            invitationItemDictionary.TryGetValue(iv.inviteeAccount, out AddressBookInviteItemController inviteItemController);
            inviteItemController.SetInvitation(SyncInvitationData(iv));
        }

        /// <summary>
        /// Linear scan of the stored handler's invitation list. It returns the first entry with the
        /// same invitee account, so after InviteUsers the row picks up that entry. When no entry
        /// matches, it logs the account and returns null.
        /// </summary>
        private InvitationData SyncInvitationData(InvitationData oldIv)
        {
            var listItems = syncRTMUserMultipleInviteHandler.GetInvitationDatas();
            foreach (var o in listItems)
            {
                if (o.inviteeAccount == oldIv.inviteeAccount)
                {
                    return o;
                }
            }
            Debug.LogError("[AddressBookPendingRequestListController][SyncInvitationData] oldIv.inviteeAccount = " + oldIv.inviteeAccount);
            return null;
        }

        /// <summary>
        /// Wired as resendCallback on invitation rows.
        /// </summary>
        private void OnUserResend(InvitationData iv)
        {
            Debug.Log($"[AddressBookPendingRequestListController][OnUserResend] resend invitation {iv.inviteeAccount}" );
            ResendInvite(iv);
        }
        /// <summary>
        /// Wired as cancelCallback on invitation rows. It cancels the invite and removes it from
        /// the stored handler, then destroys the row, drops it from the dictionary and updates the
        /// invitation header number.
        /// </summary>
        private void OnUserCancel(InvitationData iv)
        {
            Debug.Log($"[AddressBookPendingRequestListController][OnUserCancel] cancel invitation {iv.inviteeAccount}");

            syncRTMUserMultipleInviteHandler.CancelInvite(iv.inviteeAccount);
            syncRTMUserMultipleInviteHandler.RemoveInvitation(iv.inviteeAccount);

            invitationItemDictionary.TryGetValue(iv.inviteeAccount, out AddressBookInviteItemController a);
            GameObject.Destroy(a.gameObject); 
            invitationItemDictionary.Remove(iv.inviteeAccount);
            addressBookPendingRequestListView.SetSentInvitionsNumber(invitationItemDictionary.Count);
        }

        /// <summary>
        /// Keeps action buttons on only one received row during hover: when the pointer moves to a
        /// different user, the previously hovered row's buttons are turned off. The first hover,
        /// when hoverUserItem is null, turns nothing off.
        /// </summary>
        public void OnContactItemHoverIn(IUserRelationship user)
        {
            if (hoverUserItem != null && hoverUserItem.PreferredUsername != user.PreferredUsername)
            {
                foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
                {
                    if (receivedRequestGameObject.GetUserPreferredName() == hoverUserItem.PreferredUsername)
                    {
                        receivedRequestGameObject.DisableButtons();
                        break;
                    }
                }
            }

            hoverUserItem = user;
        }

        /// <summary>
        /// A press flips the toggle, and its value-changed handler then opens or closes the
        /// section. When the section has no rows the press is ignored, so an empty section stays in
        /// whatever state the rebuild left it.
        /// </summary>
        public void OnSentRequestCollapsePress()
        {
            if (sentRequestToggle == null)
            {
                return;
            }

            if (sentRequestGameObjectList.Count == 0)
            {
                Debug.Log("[AddressBookPendingRequestListController][OnSentRequestCollapsePress] No items.");
                return;
            }

            sentRequestToggle.isOn = !sentRequestToggle.isOn;
        }

        /// <summary>
        /// Opening the section can move request rows into the viewport, so a visibility pass is
        /// scheduled. That pass reads only the sent and received request rows, and only on the
        /// Request sub-tab.
        /// </summary>
        public void OnReceivedSentInvitationToggleValueChanged(bool isOn)
        {
            if (isOn)
            {
                addressBookPendingRequestListView.OpenSentInvitationsCollapse();
                DetermineItemsShouldShowIcon(1f);
            }
            else
            {
                addressBookPendingRequestListView.CloseSentInvitationsCollapse();
            }
        }

        /// <summary>
        /// Unlike the two friend-request sections, this flip also happens when the invitation
        /// section has no rows.
        /// </summary>
        public void OnSentInvitationsCollapsePress()
        {
            if (sentInvitationsToggle == null)
            {
                return;
            }

            sentInvitationsToggle.isOn = !sentInvitationsToggle.isOn;
        }

        public void OnReceiveRequestCollapsePress()
        {
            if (receivedRequestToggle == null)
            {
                return;
            }

            if (receivedRequestGameObjectList.Count == 0)
            {
                Debug.Log("[AddressBookPendingRequestListController][OnSentRequestCollapsePress] No items.");
                return;
            }

            receivedRequestToggle.isOn = !receivedRequestToggle.isOn;
        }

        /// <summary>
        /// Opening schedules a visibility pass so that the rows now on screen get real head icons
        /// and active colliders.
        /// </summary>
        public void OnSentRequestToggleValueChanged(bool isOn)
        {
            if (isOn)
            {
                addressBookPendingRequestListView.OpenSentRequestCollapse();
                DetermineItemsShouldShowIcon(1f);
            }
            else
            {
                addressBookPendingRequestListView.CloseSentRequestCollapse();
            }
        }

        /// <summary>
        /// Same as the sent section: opening schedules a visibility pass, and closing only
        /// collapses the view.
        /// </summary>
        public void OnReceivedRequestToggleValueChanged(bool isOn)
        {
            if (isOn)
            {
                addressBookPendingRequestListView.OpenReceivedRequestCollapse();
                DetermineItemsShouldShowIcon(1f);
            }
            else
            {
                addressBookPendingRequestListView.CloseReceivedRequestCollapse();
            }
        }
        #endregion

        #region Profile   
        /// <summary>
        /// Raises the chat-pressed event for this user on the EventBus first, then notifies
        /// startChatCallback if one is set.
        /// </summary>
        public void OnProfileChat(IUserRelationship user)
        {
            Debug.Log("[AddressBookPendingRequestListController][OnProfileChat]");
            CommonComponent.EventBus.TriggerEvent(new PDSPanelAddressBookController.AddressBookUserProfileChatPressed(user));
            startChatCallback?.Invoke();
        }

        public void OnUserProfileViewMoreCallback(IUserRelationship user)
        {
            Debug.Log("[OnUserProfileViewMoreCallback] ");
        }

        public void OnProfileSendFriendRequest(IUser user)
        {

        }

        /// <summary>
        /// Profile-area callback. Unlike OnAcceptReceivedAddFriendRequestPress, it neither sends
        /// the accept nor raises an event. It only removes the matching received row, updates the
        /// count and empty text, and clears the selection.
        /// </summary>
        public void OnProfileAcceptReceivedRequest(IUser user)
        {
            foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
            {
                if (receivedRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
                {
                    GameObject.Destroy(receivedRequestGameObject.gameObject);
                    receivedRequestGameObjectList.Remove(receivedRequestGameObject);
                    break;
                }
            }

            addressBookPendingRequestListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);

            if (receivedRequestGameObjectList.Count == 0)
            {
                addressBookPendingRequestListView.EnableReceivedRequestEmptyText();
            }

            currentSelectedUser = null;
        }

        /// <summary>
        /// Profile-area counterpart for reject. It only updates the list, count and empty text,
        /// just as the accept callback does.
        /// </summary>
        public void OnProfileRejectReceivedRequest(IUser user)
        {
            foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
            {
                if (receivedRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
                {
                    GameObject.Destroy(receivedRequestGameObject.gameObject);
                    receivedRequestGameObjectList.Remove(receivedRequestGameObject);
                    break;
                }
            }

            addressBookPendingRequestListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);

            if (receivedRequestGameObjectList.Count == 0)
            {
                addressBookPendingRequestListView.EnableReceivedRequestEmptyText();
            }

            currentSelectedUser = null;
        }

        /// <summary>
        /// Profile-area callback for retracting a sent request. It removes the matching sent row,
        /// updates the sent header number and shows the sent empty text when no rows are left.
        /// </summary>
        public void OnProfileRetractSentRequest(IUser user)
        {
            foreach (AddressBookContactItemController sentRequestGameObject in sentRequestGameObjectList)
            {
                if (sentRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
                {
                    GameObject.Destroy(sentRequestGameObject.gameObject);
                    sentRequestGameObjectList.Remove(sentRequestGameObject);
                    break;
                }
            }

            addressBookPendingRequestListView.SetSentRequestNumber(sentRequestGameObjectList.Count);

            if (sentRequestGameObjectList.Count == 0)
            {
                addressBookPendingRequestListView.EnableSentRequestEmptyText();
            }

            currentSelectedUser = null;
        }


        /// <summary>
        /// Removes the matching friend row. No count or empty text is updated for the friend
        /// section.
        /// </summary>
        public void OnProfileUnfriend(IUser user)
        {
            foreach (AddressBookContactItemController friendGameobject in friendGameObjectList)
            {
                if (friendGameobject.GetUserPreferredName() == user.PreferredUsername)
                {
                    GameObject.Destroy(friendGameobject.gameObject);
                    friendGameObjectList.Remove(friendGameobject);
                    break;
                }
            }
        }

        private void OnProfileUnfriendCancelPress()
        {

        }

        private void OnProfileEnterOtherHome(IUser user)
        {
            Debug.Log("[AddressBookPendingRequestListController][OnProfileEnterOtherHome]");
        }

        private void OnProfileInviteFriendToMyHome(IUser user)
        {

        }

        /// <summary>
        /// Completion callback for friend list builds started from a friends search. It switches
        /// the list from loading to the friend UI.
        /// </summary>
        private void OnGenerateFriendListCompleted()
        {
            addressBookPendingRequestListView.EnableFriendListUI();
        }
        #endregion


        #region Refresh List

        /// <summary>
        /// Central refresh. The flags choose which sections to rebuild; for example a
        /// received-request event passes (false, false, true). It does nothing while searching or
        /// when the address book is on another page. When the total is 0 on the Request sub-tab, it
        /// shows the empty list and a title of 0 without touching existing rows. Otherwise each
        /// chosen section's updater runs, and those updaters apply their own checks.
        /// </summary>
        private void UpdateRequestUI(bool updateSentInvitions, bool updateSentRequest, bool updateReceivedRequest)
        {
            if (isSearching)
            {
                Debug.Log("[AddressBookPendingRequestListController][UpdateRequestUI] Searching. Do not update request list ui.");
                return;
            }

            if (PDSPanelAddressBookController.CurrentActiveTab != PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                Debug.Log("[AddressBookPendingRequestListController][UpdateRequestUI] Not pending list page, don't need to update UI");
                return;
            }

            // Reading TotalPendingRequestCount here also fetches the invite handler again before
            // the invitation section uses it.
            if (TotalPendingRequestCount == 0)
            {
                if (currentContactListActiveTab == ContactListActiveTab.Request)
                {
                    Debug.Log("[AddressBookPendingRequestListController][UpdateRequestUI] No request. Show empty list.");
                    addressBookPendingRequestListView.EnableEmptyListUI(ContactListActiveTab.Request);
                    addressBookPendingRequestListView.SetPendingRequestTitleNumber(0);
                }

            }
            else
            {
                if (updateSentInvitions)
                {
                    UpdateSentInvitationsUI();
                }
                if (updateSentRequest)
                {
                    UpdateSentFriendRequestUI();
                }
                if (updateReceivedRequest)
                {
                    UpdateReceivedFriendRequestUI();
                }
            }
        }

        /// <summary>
        /// Fetches the handler, registers the four invitee-result callbacks on it and rebuilds the
        /// invitation section from its current data. There is no timestamp or sub-tab check, so
        /// every call with updateSentInvitions set rebuilds the section. A null invitation list
        /// skips the rebuild.
        /// </summary>
        private void UpdateSentInvitationsUI(bool forceUpdate = false)
        {
            syncRTMUserMultipleInviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();

            if (syncRTMUserMultipleInviteHandler == null)
            {
                Debug.LogError("[AddressBookPendingRequestListController][UpdateSentInvitationsUI] syncRTMUserMultipleInviteHandler is null");
                return;
            }

            syncRTMUserMultipleInviteHandler.RegisterInviteCallback(new System.Action<string, InvitationData>(OnInviteeAccept)
                                                                        , new System.Action<string, InvitationData>(OnInviteeDecline)
                                                                        , new System.Action<string, InvitationData>(OnInviterCancel)
                                                                        , new System.Action<string, InvitationData>(OnInviteeTimeout));

            var listItems = syncRTMUserMultipleInviteHandler.GetInvitationDatas();
            if (listItems != null)
            {
                GenerateSentInvitationsList(listItems, delegate ()
                {
                    OnGenerateSentInvitationsListCompleted();
                });
            }
        }

        /// <summary>
        /// Stops any running invitation build, then always destroys every invitation row and clears
        /// the dictionary before the new build starts. Clearing first keeps the new coroutine's
        /// Dictionary.Add calls from meeting keys left by old rows.
        /// </summary>
        public void GenerateSentInvitationsList(List<InvitationData> sentInvitationsList, System.Action completedCallback)
        {
            if (generateSentInvitationsCoroutine != null)
            {
                StopCoroutine(generateSentInvitationsCoroutine);
            }

            foreach (var o in invitationItemDictionary)
            {
                var value = o.Value;
                GameObject.Destroy(value.gameObject);
            }
            invitationItemDictionary.Clear();

            generateSentInvitationsCoroutine = DoGenerateSentInvitationsListCoroutine(sentInvitationsList, completedCallback);
            StartCoroutine(generateSentInvitationsCoroutine);
        }

        /// <summary>
        /// Runs only on the Request sub-tab and only when the data manager has fetched sent
        /// requests since the last rebuild. Example: with a UI stamp of 1000 and a retrieve time of
        /// 1500, the section rebuilds and the stamp becomes the current time. A later call with the
        /// retrieve time still 1500 skips the rebuild.
        /// </summary>
        private void UpdateSentFriendRequestUI(bool forceUpdate = false)
        {
            if (currentContactListActiveTab != ContactListActiveTab.Request)
            {
                return;
            }

            if (lastUpdateSentFriendRequestUITime < VRMeetingAddressBookDataManager.instance.LastRetrieveSentFriendRequestDataTime)
            {
                Debug.Log($"[AddressBookPendingRequestListController][UpdateSentFriendRequestUI] {VRMeetingAddressBookDataManager.instance.SentFriendRequestList.Count}");
                lastUpdateSentFriendRequestUITime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();

                // The loading UI stays until OnGenerateSentRequestListCompleted switches back to
                // the request UI. The header number is written from the data before any row
                // exists.
                addressBookPendingRequestListView.EnableListLoadingUI();
                addressBookPendingRequestListView.SetSentRequestNumber(VRMeetingAddressBookDataManager.instance.SentFriendRequestList.Count);
                GenerateSentRequestList(VRMeetingAddressBookDataManager.instance.SentFriendRequestList, OnGenerateSentRequestListCompleted);
            }
        }

        /***
        * Sent request UI update
        * */
        private void OnInviteeAccept(string inviteeAccount, InvitationData data)
        {
            // Registered with the invite handler as the accept result. It destroys and unregisters
            // the row if one exists. It then writes the invitation number and the page title
            // total, which reads the handler again so the total reflects the handler's current
            // entries.
            Debug.Log($"[AddressBookPendingRequestListController][OnInviteeAccept] inviteeAccount={inviteeAccount}");
            invitationItemDictionary.TryGetValue(inviteeAccount, out AddressBookInviteItemController a);
            if (a != null)
            {
                GameObject.Destroy(a.gameObject);
                invitationItemDictionary.Remove(inviteeAccount);
            }
            addressBookPendingRequestListView.SetSentInvitionsNumber(invitationItemDictionary.Count);
            addressBookPendingRequestListView.SetPendingRequestTitleNumber(TotalPendingRequestCount);
        }

        /// <summary>
        /// Registered as the decline result. The row stays in the dictionary and shows a localized
        /// declined status with Resend available and Cancel hidden. No numbers change.
        /// </summary>
        private void OnInviteeDecline(string inviteeAccount, InvitationData data)
        {
            Debug.Log($"[AddressBookPendingRequestListController][OnInviteeDecline] inviteeAccount={inviteeAccount}");
            invitationItemDictionary.TryGetValue(inviteeAccount, out AddressBookInviteItemController a);
            if (a != null)
            {
                a.gameObject.GetComponent<AddressBookInviteItemView>().ShowStatus(true);
                a.gameObject.GetComponent<AddressBookInviteItemView>().UpdateStatusText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_Invitation_Declined"));
                a.gameObject.GetComponent<AddressBookInviteItemView>().ShowResendButton(true);
                a.gameObject.GetComponent<AddressBookInviteItemView>().ShowCancelButton(false);
            }
        }

        /// <summary>
        /// Registered as the inviter-cancel result. The row stays but its status, Resend and Cancel
        /// are all hidden. The invitation number is written again from the dictionary, which this
        /// method leaves unchanged, and the title total is recomputed.
        /// </summary>
        private void OnInviterCancel(string inviteeAccount, InvitationData data)
        {
            Debug.Log($"[AddressBookPendingRequestListController][OnInviterCancel] inviteeAccount={inviteeAccount}");
            invitationItemDictionary.TryGetValue(inviteeAccount, out AddressBookInviteItemController a);
            if (a != null)
            {
                a.gameObject.GetComponent<AddressBookInviteItemView>().ShowStatus(false);
                a.gameObject.GetComponent<AddressBookInviteItemView>().UpdateStatusText(LanguageManager.Instance.GetTextValue(""));
                a.gameObject.GetComponent<AddressBookInviteItemView>().ShowResendButton(false);
                a.gameObject.GetComponent<AddressBookInviteItemView>().ShowCancelButton(false);
            }
            addressBookPendingRequestListView.SetSentInvitionsNumber(invitationItemDictionary.Count);
            addressBookPendingRequestListView.SetPendingRequestTitleNumber(TotalPendingRequestCount);
        }

        /// <summary>
        /// Registered as the timeout result. Like decline, the row stays with Resend shown and
        /// Cancel hidden, but with a localized no-response status.
        /// </summary>
        private void OnInviteeTimeout(string inviteeAccount, InvitationData data)
        {
            Debug.Log($"[AddressBookPendingRequestListController][OnInviteeTimeout] inviteeAccount={inviteeAccount}");
            invitationItemDictionary.TryGetValue(inviteeAccount, out AddressBookInviteItemController a);
            if (a != null)
            {
                a.gameObject.GetComponent<AddressBookInviteItemView>().ShowStatus(true);
                a.gameObject.GetComponent<AddressBookInviteItemView>().UpdateStatusText(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_No_Response"));
                a.gameObject.GetComponent<AddressBookInviteItemView>().ShowResendButton(true);
                a.gameObject.GetComponent<AddressBookInviteItemView>().ShowCancelButton(false);
            }
        }

        /// <summary>
        /// When several sections rebuild together, whichever finishes first switches the view from
        /// loading back to the request UI.
        /// </summary>
        private void OnGenerateSentRequestListCompleted()
        {
            addressBookPendingRequestListView.EnableRequestUI();
        }
        #endregion

        private void OnGenerateSentInvitationsListCompleted()
        {
            addressBookPendingRequestListView.EnableRequestUI();
        }

        /// <summary>
        /// Off the Request sub-tab, no rebuild runs; only the unread marker is turned on if there
        /// are unread received requests. On the Request sub-tab the section rebuilds when new data
        /// was fetched since the last rebuild, like the sent section.
        /// </summary>
        private void UpdateReceivedFriendRequestUI(bool forceUpdate = false)
        {
            if (currentContactListActiveTab != ContactListActiveTab.Request)
            {
                if (VRMeetingAddressBookDataManager.instance.HasUnreadReceivedRequest())
                {
                    addressBookPendingRequestListView.SetRequestTabInformationIconUnread();
                }
            }
            else
            {
                if (lastUpdateReceivedFriendRequestUITime < VRMeetingAddressBookDataManager.instance.LastRetrieveReceivedFriendRequestDataTime)
                {
                    Debug.Log($"[AddressBookPendingRequestListController][UpdateReceivedFriendRequestUI]");
                    lastUpdateReceivedFriendRequestUITime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();

                    addressBookPendingRequestListView.EnableListLoadingUI();
                    addressBookPendingRequestListView.SetReceivedRequestNumber(VRMeetingAddressBookDataManager.instance.ReceivedFriendRequestList.Count);
                    GenerateReceivedRequestList(VRMeetingAddressBookDataManager.instance.ReceivedFriendRequestList, OnGenerateReceivedRequestListCompleted);
                }

                // Received requests count as read whenever this runs on the Request sub-tab,
                // whether or not a rebuild happened, because the user is looking at that list.
                VRMeetingAddressBookDataManager.instance.SetReceivedRequestRead();
            }
            if (currentContactListActiveTab != ContactListActiveTab.Request)
            {
                if (VRMeetingAddressBookDataManager.instance.HasUnreadReceivedRequest())
                {
                    addressBookPendingRequestListView.SetRequestTabInformationIconUnread();
                }
            }
        }

        private void OnGenerateReceivedRequestListCompleted()
        {
            addressBookPendingRequestListView.EnableRequestUI();
        }

        #region Generate lists
        /// <summary>
        /// Stops the previous friend build and destroys its rows only when a coroutine handle
        /// exists. Because the handle is never cleared, every call after the first clears the old
        /// rows. The coroutine also replaces rows that share a preferred username.
        /// </summary>
        public void GenerateFriendList(List<IUserRelationship> friends, System.Action completedCallback)
        {
            if (generateFriendListCoroutine != null)
            {
                StopCoroutine(generateFriendListCoroutine);

                foreach (AddressBookContactItemController friendItem in friendGameObjectList)
                {
                    GameObject.Destroy(friendItem.gameObject);
                }

                friendGameObjectList.Clear();
            }

            generateFriendListCoroutine = DoGenerateFriendListCoroutine(friends, completedCallback);
            StartCoroutine(generateFriendListCoroutine);
        }

        /// <summary>
        /// An empty list shows the empty text, opens the section and completes at once. Otherwise
        /// one row is added per frame. Each row is registered in the dictionary under its invitee
        /// account and wired for resend, cancel and select. After the loop the header number is
        /// set, a visibility pass is scheduled and the callback runs.
        /// </summary>
        private IEnumerator DoGenerateSentInvitationsListCoroutine(List<InvitationData> invitations, System.Action completedCallback)
        {
            if (invitations.Count == 0)
            {
                addressBookPendingRequestListView.EnableSentInvitationEmptyText();
                addressBookPendingRequestListView.OpenSentInvitationsCollapse();

                if (completedCallback != null)
                {
                    completedCallback();
                }

                yield break;
            }

            addressBookPendingRequestListView.DisableSentInvitationEmptyText();
            foreach (var iv in invitations)
            {
                // Waiting one frame before each row spreads the work across frames; for example,
                // five invitations appear over five frames. If the coroutine is stopped partway,
                // the rows already added stay in the dictionary until the next
                // GenerateSentInvitationsList destroys them.
                yield return null;

                GameObject itemGameObject = addressBookPendingRequestListView.AddSentInvitation(iv);
                itemGameObject.name = AddressBookCommonUtils.GetUserRelationshipData(iv).Name;

                // Dictionary.Add throws when the same account appears twice in the list, which
                // ends the coroutine before the count, the visibility pass and the completion
                // callback.
                invitationItemDictionary.Add(iv.inviteeAccount, itemGameObject.GetComponent<AddressBookInviteItemController>());

                // This overwrites the display name set above, so each row object ends up named
                // after its invitee account.
                itemGameObject.name = iv.inviteeAccount;

                if (itemGameObject != null)
                {
                    AddressBookInviteItemController inviteItemController = itemGameObject.GetComponent<AddressBookInviteItemController>();
                    if (inviteItemController != null)
                    {
                        inviteItemController.resendCallback = OnUserResend;
                        inviteItemController.cancelCallback = OnUserCancel;
                        inviteItemController.selectedCallback = OnUserSelected;
                        inviteItemController.SetInvitation(iv);
                    }
                }
            }
            addressBookPendingRequestListView.SetSentInvitionsNumber(invitationItemDictionary.Count);
            DetermineItemsShouldShowIcon(1f);

            if (completedCallback != null)
            {
                completedCallback();
            }
        }

        /// <summary>
        /// Has no empty-list branch: with no friends it goes straight to the visibility pass and
        /// the callback. A new row replaces any existing row with the same preferred username.
        /// Example: rows [A, B] and a new B row destroy the old B and put the new one at index 1.
        /// Otherwise the new row is appended.
        /// </summary>
        private IEnumerator DoGenerateFriendListCoroutine(List<IUserRelationship> friends, System.Action completedCallback)
        {
            foreach (IUserRelationship user in friends)
            {
                yield return null;

                GameObject itemGameObject = addressBookPendingRequestListView.AddFriend(user);
                itemGameObject.name = user.Name;

                if (itemGameObject != null)
                {
                    AddressBookContactItemController contactItemController = itemGameObject.GetComponent<AddressBookContactItemController>();
                    if (contactItemController != null)
                    {
                        contactItemController.selectedCallback = OnUserSelected;
                        contactItemController.SetUser(user, true, false, null, null);
                        bool haveFind = false;
                        for (int i = 0; i < friendGameObjectList.Count; i++)
                        {
                            if (friendGameObjectList[i].GetUserPreferredName() == user.PreferredUsername)
                            {
                                haveFind = true;
                               
                                GameObject.Destroy(friendGameObjectList[i].gameObject);
                                friendGameObjectList[i] = contactItemController;
                            }
                        }
                        if (!haveFind)
                        {
                            friendGameObjectList.Add(contactItemController);
                        }
                           
                        
                    }
                }
            }

            DetermineItemsShouldShowIcon(1f);
            completedCallback?.Invoke();

            // Resizes the scroll bar collider after the rows have been added, and only when the
            // helper is active in the hierarchy.
            if (friendListScrollBarBoxColliderSizeHelper != null && friendListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                friendListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// Collects the users' Iris and asks the data manager for their mutual friends with head
        /// icon URLs, passing a fixed string argument and the current time. Success and failure
        /// both restart the build in the callback. Failure passes a null mutual list, so rows are
        /// built without mutual icons. The old rows stay on screen until the response arrives.
        /// </summary>
        public void GenerateSentRequestList(List<IUserRelationship> requests, System.Action completedCallback)
        {
            List<string> userIriList = new List<string>();
            foreach (IUserRelationship user in requests)
            {
                userIriList.Add(user.Iri);
            }

            VRMeetingAddressBookDataManager.instance.RetrieveFriendMutualFriendsWithHeadIconUrl(userIriList, "vvh",
                System.DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (List<UserFriendInfos> mutualList) =>
            {
                // The previous build is stopped and its rows destroyed inside the callback. If two
                // requests overlap, each response clears the rows and starts a build, and the last
                // response to arrive decides the final list.
                if (generateSentRequestCoroutine != null)
                {
                    StopCoroutine(generateSentRequestCoroutine);

                    foreach (AddressBookContactItemController sentRequestItem in sentRequestGameObjectList)
                    {
                        GameObject.Destroy(sentRequestItem.gameObject);
                    }

                    sentRequestGameObjectList.Clear();
                }

                generateSentRequestCoroutine = DoGenerateSentRequestListCoroutine(requests, mutualList, completedCallback);
                StartCoroutine(generateSentRequestCoroutine);

            }, (ErrorResponse response) => {
                Debug.LogError("[GenerateSearchUsersList][OnGetMutualFailed] " + response.Msg);

                if (generateSentRequestCoroutine != null)
                {
                    StopCoroutine(generateSentRequestCoroutine);

                    foreach (AddressBookContactItemController sentRequestItem in sentRequestGameObjectList)
                    {
                        GameObject.Destroy(sentRequestItem.gameObject);
                    }

                    sentRequestGameObjectList.Clear();
                }

                generateSentRequestCoroutine = DoGenerateSentRequestListCoroutine(requests, null, completedCallback);
                StartCoroutine(generateSentRequestCoroutine);
            });
        }

        /// <summary>
        /// An empty list shows the sent empty text, opens the section and completes at once.
        /// Otherwise one row is added per frame, with the same replace-by-preferred-username rule
        /// as the friend list. After the loop a visibility pass is scheduled, the callback runs and
        /// the request scroll bar collider is resized.
        /// </summary>
        private IEnumerator DoGenerateSentRequestListCoroutine(List<IUserRelationship> sentUsers, List<UserFriendInfos> mutualFriends, System.Action completedCallback)
        {
            if (sentUsers.Count == 0)
            {
                addressBookPendingRequestListView.EnableSentRequestEmptyText();
                addressBookPendingRequestListView.OpenSentRequestCollapse();

                if (completedCallback != null)
                {
                    completedCallback();
                }

                yield break;
            }

            addressBookPendingRequestListView.DisableSentRequestEmptyText();

            for (int i = 0; i < sentUsers.Count; i++)
            {
                yield return null;

                var j = i;
                GameObject itemGameObject = addressBookPendingRequestListView.AddSentRequestUser(sentUsers[j]);
                itemGameObject.name = sentUsers[j].Name;

                if (itemGameObject != null)
                {
                    AddressBookContactItemController contactItemController = itemGameObject.GetComponent<AddressBookContactItemController>();
                    if (contactItemController != null)
                    {
                        List<string> headIconDataUrlList = new List<string>();
                        // Mutual-friend icons are paired with users by index and used only when
                        // both lists have the same length. Example: 3 users and 3 entries give row
                        // 2 the icon URLs from entry 2. If only 2 entries come back, every row
                        // gets an empty icon list.
                        if (mutualFriends != null && mutualFriends.Count == sentUsers.Count)
                        {
                            foreach (var mutualFriend in mutualFriends[i].Data)
                            {
                                headIconDataUrlList.Add(mutualFriend.HeadIconDataUrl);
                            }
                        }
                        contactItemController.selectedCallback = OnUserSelected;
                        contactItemController.SetUser(sentUsers[j], true, true, null, headIconDataUrlList);
                        bool haveFind = false;
                        for (int m = 0; m < sentRequestGameObjectList.Count; m++)
                        {
                            if (sentRequestGameObjectList[m].GetUserPreferredName() == sentUsers[j].PreferredUsername)
                            {
                                haveFind = true;

                                GameObject.Destroy(sentRequestGameObjectList[m].gameObject);
                                sentRequestGameObjectList[m] = contactItemController;
                            }
                        }
                        if (!haveFind)
                        {
                            sentRequestGameObjectList.Add(contactItemController);
                        }
                    }
                }
            }

            DetermineItemsShouldShowIcon(1f);

            if (completedCallback != null)
            {
                completedCallback();
            }

            if (requestListScrollBarBoxColliderSizeHelper != null && requestListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                requestListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// Same flow as GenerateSentRequestList: mutual friends are fetched first, and the received
        /// build is then restarted on success, or on failure with a null mutual list.
        /// </summary>
        public void GenerateReceivedRequestList(List<IUserRelationship> receiveUers, System.Action completedCallback)
        {
            List<string> userIriList = new List<string>();
            foreach (IUserRelationship user in receiveUers)
            {
                userIriList.Add(user.Iri);
            }

            VRMeetingAddressBookDataManager.instance.RetrieveFriendMutualFriendsWithHeadIconUrl(userIriList, "vvh",
                System.DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (List<UserFriendInfos> mutualList) =>
                {
                    if (generateReceivedRequestCoroutine != null)
                    {
                        StopCoroutine(generateReceivedRequestCoroutine);

                        foreach (AddressBookContactItemController receivedRequestItem in receivedRequestGameObjectList)
                        {
                            GameObject.Destroy(receivedRequestItem.gameObject);
                        }

                        receivedRequestGameObjectList.Clear();
                    }

                    generateReceivedRequestCoroutine = DoGenerateReceivedRequestListCoroutine(receiveUers, mutualList, completedCallback);
                    StartCoroutine(generateReceivedRequestCoroutine);

                }, (ErrorResponse response) => {
                    Debug.LogError("[GenerateSearchUsersList][OnGetMutualFailed] " + response.Msg);

                    if (generateReceivedRequestCoroutine != null)
                    {
                        StopCoroutine(generateReceivedRequestCoroutine);

                        foreach (AddressBookContactItemController receivedRequestItem in receivedRequestGameObjectList)
                        {
                            GameObject.Destroy(receivedRequestItem.gameObject);
                        }

                        receivedRequestGameObjectList.Clear();
                    }

                    generateReceivedRequestCoroutine = DoGenerateReceivedRequestListCoroutine(receiveUers, null, completedCallback);
                    StartCoroutine(generateReceivedRequestCoroutine);
                });
        }

        /// <summary>
        /// Same structure as the sent-request coroutine, with the received empty text and collapse.
        /// Each row is also wired for accept, reject and hover.
        /// </summary>
        private IEnumerator DoGenerateReceivedRequestListCoroutine(List<IUserRelationship> receiveUers, List<UserFriendInfos> mutualFriends, System.Action completedCallback)
        {
            if (receiveUers.Count == 0)
            {
                addressBookPendingRequestListView.EnableReceivedRequestEmptyText();
                addressBookPendingRequestListView.OpenReceivedRequestCollapse();

                if (completedCallback != null)
                {
                    completedCallback();
                }

                yield break;
            }

            addressBookPendingRequestListView.DisableReceivedRequestEmptyText();

            for (int i = 0; i < receiveUers.Count; i++)
            {
                yield return null;

                var j = i;
                GameObject itemGameObject = addressBookPendingRequestListView.AddReceivedRequestUser(receiveUers[j]);
                itemGameObject.name = receiveUers[j].Name;

                if (itemGameObject != null)
                {
                    AddressBookContactItemController contactItemController = itemGameObject.GetComponent<AddressBookContactItemController>();
                    if (contactItemController != null)
                    {
                        List<string> headIconDataUrlList = new List<string>();
                        // Uses the same index pairing as the sent list: icons appear only when the
                        // mutual list length equals the user count.
                        if (mutualFriends != null && mutualFriends.Count == receiveUers.Count)
                        {
                            foreach (var mutualFriend in mutualFriends[i].Data)
                            {
                                headIconDataUrlList.Add(mutualFriend.HeadIconDataUrl);
                            }
                        }
                        // Routes the row's buttons to this controller's accept and reject
                        // handlers, which remove the row, and routes hover so that only one row
                        // keeps its buttons.
                        contactItemController.acceptCallback = OnAcceptReceivedAddFriendRequestPress;
                        contactItemController.rejectCallback = OnRejectReceivedAddFriendRequestPress;
                        contactItemController.selectedCallback = OnUserSelected;
                        contactItemController.hoverInCallback = OnContactItemHoverIn;

                        contactItemController.SetUser(receiveUers[j], true, true, null, headIconDataUrlList);

                        bool haveFind = false;
                        for (int m = 0; m < receivedRequestGameObjectList.Count; m++)
                        {
                            if (receivedRequestGameObjectList[m].GetUserPreferredName() == receiveUers[j].PreferredUsername)
                            {
                                haveFind = true;

                                GameObject.Destroy(receivedRequestGameObjectList[m].gameObject);
                                receivedRequestGameObjectList[m] = contactItemController;
                            }
                        }
                        if (!haveFind)
                        {
                            receivedRequestGameObjectList.Add(contactItemController);
                        }

                    }
                }
            }

            DetermineItemsShouldShowIcon(1f);

            if (completedCallback != null)
            {
                completedCallback();
            }

            if (requestListScrollBarBoxColliderSizeHelper != null && requestListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                requestListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }


        /// <summary>
        /// Sends the accept with the current time. Both the success and failure callbacks only log.
        /// The row has already been removed by the caller whatever the result.
        /// </summary>
        private void AcceptFriendRequest(IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.AcceptFriendRequest(user, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                delegate (FriendGraphSession session, long requestTime)
                {
                    Debug.Log(string.Format("[AddressBookPendingRequestListController][OnAcceptFriendRequestCompleted] {0}", requestTime));
                },
                delegate (FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                {
                    Debug.Log(string.Format("[AddressBookPendingRequestListController][OnAcceptFriendRequestFailed] {0}", requestTime));
                });
        }

        /// <summary>
        /// Sends the reject in the same way. The outcome is only logged.
        /// </summary>
        private void RejectFriendRequest(IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.RejectFriendRequest(user, System.DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                delegate (FriendGraphSession session, long requestTime)
                {
                    Debug.Log(string.Format("[AddressBookPendingRequestListController][OnRejectFriendRequestCompleted] {0}", requestTime));
                },
                delegate (FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
                {
                    Debug.Log(string.Format("[AddressBookPendingRequestListController][OnRejectFriendRequestFailed] {0}", requestTime));
                });
        }

        #endregion


        #region Search
        /// <summary>
        /// Ignores a keyword equal to the current one. Otherwise it records the keyword, enters
        /// search mode and runs the sub-tab's search. On the Tag sub-tab no search runs, but
        /// isSearching stays true. Example: Search("") after Search("ab") reaches the DoSearch
        /// method, whose empty-keyword branch calls StopSearch.
        /// </summary>
        public void Search(string keyword)
        {
            if (currentSearchKeyword == keyword)
            {
                Debug.LogError("[AddressBookPendingRequestListController][Search] Same keyword.");
                return;
            }

            currentSearchKeyword = keyword;

            isSearching = true;

            if (currentContactListActiveTab == ContactListActiveTab.FriendList)
            {
                DoSearchFriends(keyword);
            }
                
            else if (currentContactListActiveTab == ContactListActiveTab.Tag)
            {
            }
            else if (currentContactListActiveTab == ContactListActiveTab.Request)
            {
                DoSearchRequests(keyword);
            }
        }

        private void DoSearchFriends(string keyword)
        {
            // A null, empty or lone newline keyword ends the search and brings back the normal
            // list through StopSearch.
            if (string.IsNullOrEmpty(keyword) || keyword == "\n")
            {
                Debug.Log("[AddressBookPendingRequestListController][DoSearchFriends] Search keyword is empty. Display firend list.");
                currentSearchFriendsKeyword = keyword;
                StopSearch();
                return;
            }

            // A repeated friends keyword is only logged. Results are applied only if a search is
            // still active and the friend sub-tab is still showing when the callback arrives.
            if (currentSearchFriendsKeyword != keyword)
            {
                addressBookPendingRequestListView.EnableListLoadingUI();
                currentSearchFriendsKeyword = keyword;

                VRMeetingAddressBookDataManager.instance.SearchFriends(keyword, (List<IUserRelationship> users) =>
                {
                    if (isSearching)
                    {
                        if (currentContactListActiveTab == ContactListActiveTab.FriendList)
                        {
                            GenerateFriendList(users, OnGenerateFriendListCompleted);
                        }
                        else if (currentContactListActiveTab == ContactListActiveTab.Tag)
                        {
                        }
                    }
                    else
                    {
                        Debug.LogError("[AddressBookPendingRequestListController][DoSearchFriends][OnSearchFriendsCompleted] Got search result but currently not in search page.");
                    }
                });
            }
            else
            {
                Debug.LogError("[AddressBookPendingRequestListController][DoSearchFriends] Same keyword.");
            }
        }

        /// <summary>
        /// Runs the received and sent searches in parallel. Each callback sets its flag and
        /// rebuilds its section with AllSearchCompleted as the completion callback. The request UI
        /// appears only when a build finishes after both flags are set. Example: if the received
        /// build finishes before the sent search returns, nothing happens, and the sent build's
        /// completion then switches the UI.
        /// </summary>
        private void DoSearchRequests(string keyword)
        {
            bool gotSearchReceived = false;
            bool gotSearchSent = false;

            // The local function captures both flags, so the closures passed to the two searches
            // share the same values.
            void AllSearchCompleted()
            {
                if (gotSearchReceived && gotSearchSent)
                {
                    addressBookPendingRequestListView.EnableRequestUI();
                }
            }

            if (string.IsNullOrEmpty(keyword) || keyword == "\n")
            {
                Debug.Log("[AddressBookPendingRequestListController][DoSearchRequests] Search keyword is empty. Display request list.");
                currentSearchFriendsKeyword = keyword;
                StopSearch();
                return;
            }

            if (currentSearchRequestsKeyword != keyword)
            {
                addressBookPendingRequestListView.EnableListLoadingUI();
                currentSearchRequestsKeyword = keyword;

                // Both header numbers are set to 0 while loading, then each search callback writes
                // its own result count.
                addressBookPendingRequestListView.SetReceivedRequestNumber(0);
                addressBookPendingRequestListView.SetSentRequestNumber(0);

                VRMeetingAddressBookDataManager.instance.SearchReceivedFriendRequests(keyword,
                    // on completed
                    (users) =>
                {
                    gotSearchReceived = true;

                    if (isSearching)
                    {
                        if (currentContactListActiveTab == ContactListActiveTab.Request)
                        {
                            addressBookPendingRequestListView.SetReceivedRequestNumber(users.Count);

                            // The search result is built directly, not through UpdateRequestUI,
                            // which returns early while searching. The build still fetches mutual
                            // friends before adding rows.
                            GenerateReceivedRequestList(users, AllSearchCompleted);
                        }
                    }
                    else
                    {
                        Debug.LogError("[AddressBookPendingRequestListController][DoSearchRequests][OnSearchReceivedRequestsCompleted] Got search result but currently not in search page.");
                    }
                });

                VRMeetingAddressBookDataManager.instance.SearchSentFriendRequests(keyword,
                    // on completed
                    (users) =>
                {
                    gotSearchSent = true;


                    if (isSearching)
                    {
                        if (currentContactListActiveTab == ContactListActiveTab.Request)
                        {
                            addressBookPendingRequestListView.SetSentRequestNumber(users.Count);
                            // Sent results follow the same path, with the same shared completion
                            // function.
                            GenerateSentRequestList(users, AllSearchCompleted);
                        }
                    }
                    else
                    {
                        Debug.LogError("[AddressBookPendingRequestListController][DoSearchRequests][OnSearchSentRequestsCompleted] Got search result but currently not in search page.");
                    }
                });
            }
            else
            {
                Debug.LogError("[AddressBookPendingRequestListController][DoSearchRequests] Same keyword.");
            }
        }

        /// <summary>
        /// Only acts while searching. It resets the keywords and sets the rebuild stamps to 0, so
        /// that the next timestamp check sees a later retrieve time. isSearching is cleared before
        /// UpdateRequestUI is called, because that method returns early while it is true. Only the
        /// sent and received sections are refreshed, not invitations.
        /// </summary>
        public void StopSearch()
        {
            if (!isSearching)
            {
                Debug.LogError("[AddressBookPendingRequestListController][StopSearch] Currently not searching.");
                return;
            }

            isSearching = false;
            currentSearchKeyword = "";
            currentSearchFriendsKeyword = "";
            currentSearchRequestsKeyword = "";

            lastUpdateFriendListUITime = 0;
            lastUpdateSentFriendRequestUITime = 0;
            lastUpdateReceivedFriendRequestUITime = 0;

            if (currentContactListActiveTab == ContactListActiveTab.Request)
            {
                UpdateRequestUI(false, true, true);
            }
        }
        #endregion

        #region Scroll Rect and Visible
        /// <summary>
        /// Values outside 0 to 1 are ignored. Any value inside that range schedules a visibility
        /// pass.
        /// </summary>
        public void OnContactListScrollValueChanged(float value)
        {
            if (value > 1f || value < 0f)
            {
                return;
            }

            DetermineItemsShouldShowIcon(1f);
        }

        /// <summary>
        /// Same filter as the contact list, for the request list.
        /// </summary>
        public void OnRequestListScrollValueChanged(float value)
        {
            if (value > 1f || value < 0f)
            {
                return;
            }

            DetermineItemsShouldShowIcon(1f);
        }

        /// <summary>
        /// Runs only on the Request sub-tab. Each call cancels the pending pass and starts a new
        /// one. Example: calls at 0.0, 0.1 and 0.2 seconds leave only the last pass, which runs at
        /// about 0.6 seconds.
        /// </summary>
        public void DetermineItemsShouldShowIcon(float value)
        {
            if (currentContactListActiveTab == ContactListActiveTab.Request)
            {
                StopDetermineRowsShouldShowIconCoroutine();
                determineVisibleItemCoroutine = DetermineItemsShouldShowIconCoroutine();
                StartCoroutine(determineVisibleItemCoroutine);
            }
        }

        private IEnumerator DetermineItemsShouldShowIconCoroutine()
        {
            // The 0.4-second wait lets layout and scrolling settle and merges bursts of calls into
            // one pass. WaitForSeconds uses scaled time.
            yield return new WaitForSeconds(0.4f);

            // Visible received rows get their real head icon and an active collider. Off-screen
            // rows get the default icon and no collider, so they cannot be hit while hidden. Rows
            // without a RectTransform are skipped.
            for (int i = 0; i < receivedRequestGameObjectList.Count; i++)
            {
                RectTransform rectTransform = receivedRequestGameObjectList[i].GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    if (pDSUGUIViewportHelperRequestTab.IsItemVisible(rectTransform))
                    {
                        receivedRequestGameObjectList[i].DisplayHeadIcon(true);
                        receivedRequestGameObjectList[i].EnableCollider(true);
                    }
                    else
                    {
                        receivedRequestGameObjectList[i].DisplayDefaultHeadIcon(true);
                        receivedRequestGameObjectList[i].EnableCollider(false);
                    }
                }
            }

            // Sent rows are handled the same way against the same request-tab viewport. Invitation
            // and friend rows are not touched by this pass.
            for (int i = 0; i < sentRequestGameObjectList.Count; i++)
            {
                RectTransform rectTransform = sentRequestGameObjectList[i].GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    if (pDSUGUIViewportHelperRequestTab.IsItemVisible(rectTransform))
                    {
                        sentRequestGameObjectList[i].DisplayHeadIcon(true);
                        sentRequestGameObjectList[i].EnableCollider(true);
                    }
                    else
                    {
                        sentRequestGameObjectList[i].DisplayDefaultHeadIcon(true);
                        sentRequestGameObjectList[i].EnableCollider(false);
                    }
                }
            }
        }

        /// <summary>
        /// Stops the pending pass and clears the handle so that a later stop does nothing.
        /// </summary>
        private void StopDetermineRowsShouldShowIconCoroutine()
        {
            if (determineVisibleItemCoroutine != null)
            {
                StopCoroutine(determineVisibleItemCoroutine);
                determineVisibleItemCoroutine = null;
            }
        }
        #endregion

    }
}
