/*
 * Shows a contact list with three sub-tabs (friends, tags, requests) and keeps its rows in step
 * with VRMeetingAddressBookDataManager.instance by listening on the EventBus while the component
 * is enabled. For the friend list, RefreshFriendList picks the friend or favorite list by
 * callerTab, then UpdateFriendListUI compares timestamps and sorts through SortByName or
 * SortByStatus. GenerateFriendList then builds one row per frame, and
 * OnGenerateFriendListCompleted selects the first row. Request lists take the same path through
 * UpdateRequestUI and the Generate*RequestList coroutines. While isSearching is set, data-change
 * events stop rebuilding and search results feed the same build coroutines, until StopSearch
 * zeroes the timestamps so the next update rebuilds from full data. After each build or scroll, a
 * delayed coroutine gives visible rows their real head icon and collider and strips both from
 * off-screen rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using FriendGraph;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AddressBook;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.PDS;
using VRMeeting.SyncUiObj;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
	/// <summary>
	/// Owns three row lists (friends, sent requests, received requests), each with its own
	/// build-coroutine handle, so a new build can stop the earlier one and discard its rows before
	/// starting.
	/// </summary>
	public class AddressBookContactListController : MonoBehaviour
	{
		/// <summary>
		/// Sub-tab shown in the left pane; nearly every update path checks it so work for a hidden
		/// sub-tab is skipped.
		/// </summary>
		public enum ContactListActiveTab
		{
			FriendList = 0,
			Tag = 1,
			Request = 2
		}

		/// <summary>
		/// Friend list order chosen in the options menu: Status puts online friends first, Name
		/// sorts by display name. UpdateFriendListUI reads it, and any other value falls through to
		/// an unsorted GenerateFriendList.
		/// </summary>
		public enum sortMenuOptionsActiveItem
		{
			Status = 0,
			Name = 1
		}

		[SerializeField]
		private AddressBookContactListView addressBookContactListView;

		[SerializeField]
		private AddressBookDetailAreaView addressBookDetailAreaView;

		[SerializeField]
		private AddressBookDialogManager addressBookDialogManager;

		[SerializeField]
		private Toggle sentRequestToggle;

		[SerializeField]
		private Toggle receivedRequestToggle;

		[SerializeField]
		private PDSUGUIScrollBarBoxColliderSizeHelper friendListScrollBarBoxColliderSizeHelper;

		[SerializeField]
		private PDSUGUIScrollBarBoxColliderSizeHelper requestListScrollBarBoxColliderSizeHelper;

		[SerializeField]
		private AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;

		[SerializeField]
		private AddressBookDetailAreaChatController addressBookDetailAreaChatController;

		[SerializeField]
		private AddressBookDetailAreaFriendFriendsListController addressBookDetailAreaFriendFriendsListController;

		[SerializeField]
		private AddressBookDetailAreaEditNickNameController addressBookDetailAreaEditNickNameController;

		[SerializeField]
		private PDSUGUIViewportHelper pDSUGUIViewportHelper;

		[SerializeField]
		private PDSUGUIViewportHelper pDSUGUIViewportHelperRequestTab;

		/// <summary>
		/// Handed to FriendListTour one frame after the component is added in OnEnable, together
		/// with friendListTourMask.
		/// </summary>
		[SerializeField]
		private GameObject[] friendListTourPages = new GameObject[6];

		[SerializeField]
		private GameObject friendListTourMask;

		[SerializeField]
		private PDSPanelAddressBookView pdsPanelAddressBookView;

		/// <summary>
		/// Friend row controllers in build order. DetermineRowsShouldShowIconCoroutine maps list
		/// index to grid row, so this order has to match the on-screen layout. Rows are matched to
		/// users by GetUserPreferredName.
		/// </summary>
		private List<AddressBookContactItemController> friendGameObjectList = new List<AddressBookContactItemController>();

		/// <summary>
		/// Sent-request rows; the count feeds the sent badge, and an empty list switches on the
		/// sent empty text.
		/// </summary>
		private List<AddressBookContactItemController> sentRequestGameObjectList = new List<AddressBookContactItemController>();

		/// <summary>
		/// Received-request rows; these also carry the accept, reject and hover callbacks, and the
		/// count feeds the received badge.
		/// </summary>
		private List<AddressBookContactItemController> receivedRequestGameObjectList = new List<AddressBookContactItemController>();

		private FriendListTour friendListTour;

		/// <summary>
		/// Starts at FriendList (0) and changes only through the On*TabPress handlers.
		/// </summary>
		private ContactListActiveTab currentContactListActiveTab;

		/// <summary>
		/// Handle of the last friend-list build. Once set it is never cleared, so every later
		/// GenerateFriendList call stops it and destroys all current friend rows before rebuilding.
		/// </summary>
		private IEnumerator generateFriendListCoroutine;

		/// <summary>
		/// Same role as generateFriendListCoroutine, for sent-request rows.
		/// </summary>
		private IEnumerator generateSentRequestCoroutine;

		/// <summary>
		/// Same role as generateFriendListCoroutine, for received-request rows.
		/// </summary>
		private IEnumerator generateReceivedRequestCoroutine;

		/// <summary>
		/// Set by OnUserSelected. Set to null whenever a request row is accepted, rejected or
		/// retracted.
		/// </summary>
		private IUserRelationship currentSelectedUser;

		/// <summary>
		/// Last user hovered in a request row. A hover on a different user disables the buttons of
		/// this earlier received row.
		/// </summary>
		private IUserRelationship hoverUserItem;

		private bool isOptionsMenuOpen;

		/// <summary>
		/// True between EnableContactList and DisableContactList; the update paths return early or
		/// skip rebuilding while it is false.
		/// </summary>
		private bool isEnableContactList;

		/// <summary>
		/// True from Search until StopSearch. While set, data-change events do not rebuild lists,
		/// and friend rows are built with the keyword highlighted.
		/// </summary>
		private bool isSearching;

		/// <summary>
		/// Keyword of the last Search call; a repeated identical keyword is rejected before any
		/// tab-specific work runs.
		/// </summary>
		private string currentSearchKeyword;

		/// <summary>
		/// Last keyword actually searched on the friend tab; DoSearchFriends skips a request that
		/// matches it.
		/// </summary>
		private string currentSearchFriendsKeyword;

		/// <summary>
		/// Last keyword actually searched on the request tab; DoSearchRequests skips a request that
		/// matches it.
		/// </summary>
		private string currentSearchRequestsKeyword;

		private bool isRetrievingFriendList;

		private bool isRetrievingFriendRequestList;

		private bool isRetrievingSentFriendRequestList;

		private bool isRetrievingReceivedFriendRequestList;

		/// <summary>
		/// Unix milliseconds of the last friend-list rebuild. A rebuild happens only if this is
		/// older than the data manager's LastRetrieveFriendListDataTime; StopSearch sets it to 0 to
		/// force one.
		/// </summary>
		private long lastUpdateFriendListUITime;

		/// <summary>
		/// Same timestamp rule as lastUpdateFriendListUITime, compared against
		/// LastRetrieveSentFriendRequestDataTime.
		/// </summary>
		private long lastUpdateSentFriendRequestUITime;

		/// <summary>
		/// Same timestamp rule, compared against LastRetrieveReceivedFriendRequestDataTime.
		/// </summary>
		private long lastUpdateReceivedFriendRequestUITime;

		private long lastRetrieveFriendListDataTime;

		private long lastRetrieveSentFriendRequestDataTime;

		private long lastRetrieveReceivedFriendRequestDataTime;

		/// <summary>
		/// Compared with OnlineStatus through string Equals, which is ordinal and case-sensitive,
		/// so only this exact text counts as online.
		/// </summary>
		private readonly string ONLINE_STATUS_ONLINE = "online";

		/// <summary>
		/// One handle shared by both visibility coroutines. Starting a new check stops the pending
		/// one, so only the latest scroll position is evaluated.
		/// </summary>
		private IEnumerator determineVisibleItemCoroutine;

		/// <summary>
		/// Invoked after OnProfileChat raises its chat event, so the owner can react, for example
		/// by switching panels.
		/// </summary>
		public Action startChatCallback;

		public Action startFriendFriendsListCallback;

		private sortMenuOptionsActiveItem currentSortMenuOptionsActiveItem;

		/// <summary>
		/// Handle of the running sort; restarting a sort stops the earlier one so that only the
		/// latest delivers its list.
		/// </summary>
		private IEnumerator generateSortedFriendListCoroutine;

		/// <summary>
		/// Handle of the running keyword filter; a new search stops the earlier filter before its
		/// callback fires.
		/// </summary>
		private IEnumerator generateFilterFriendListByKeywordCoroutine;

		/// <summary>
		/// Address book tab that opened this list; set in EnableContactList. It selects friend or
		/// favorite data and is passed to every detail-area view call.
		/// </summary>
		private PDSPanelAddressBookController.ActiveTab callerTab;

		/// <summary>
		/// Replaced by RefreshFriendList. The sort coroutines reorder the list object they are
		/// given in place, using Sort or Clear plus AddRange.
		/// </summary>
		private List<IUserRelationship> friendList = new List<IUserRelationship>();

		private void Awake()
		{
		}

		/// <summary>
		/// Each subscription here has a matching StopListeningEvent in OnDisable, and the two sets
		/// must stay paired. The badges and the unread icon are refreshed from current state
		/// because events raised while the component was disabled were not received.
		/// </summary>
		private void OnEnable()
		{
			EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
			EventBus.StartListeningEvent<FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
			EventBus.StartListeningEvent<FriendGraphSentFriendRequestChanged>(OnFriendGraphSentFriendRequestChanged);
			EventBus.StartListeningEvent<FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);
			EventBus.StartListeningEvent<FriendGraphUserProfileChanged>(OnFriendGraphUserProfileChanged);
			EventBus.StartListeningEvent<FriendGraphFriendListRefresh>(OnFriendGraphFriendListRefresh);
			EventBus.StartListeningEvent<FriendGraphSentFriendRequestRefresh>(OnFriendGraphSentFriendRequestRefresh);
			EventBus.StartListeningEvent<FriendGraphReceivedFriendRequestRefresh>(OnFriendGraphReceivedFriendRequestRefresh);
			EventBus.StartListeningEvent<FriendGraphAutoRefresh>(OnFriendGraphAutoRefresh);
			addressBookContactListView.SetSelectedOptionItemText(currentSortMenuOptionsActiveItem);
			ChangeAllLanguage();
			addressBookContactListView.SetTagButtonInteractable(AddressBookUtils.isSupportChatFuncs);
			addressBookContactListView.SetSentRequestNumber(sentRequestGameObjectList.Count);
			addressBookContactListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);
			if (VRMeetingAddressBookDataManager.instance.HasUnreadReceivedRequest())
			{
				addressBookContactListView.SetRequestTabInformationIconUnread();
			}
			else
			{
				addressBookContactListView.SetRequestTabInformationIconRead();
			}
			friendListTour = base.gameObject.AddComponent(typeof(FriendListTour)) as FriendListTour;
			// Delayed one frame by the coroutine, so the component added on the line above has run
			// its Start before it receives its pages.
			StartCoroutine(SetFriendListTourRequiredGameObjects());
		}

		private IEnumerator SetFriendListTourRequiredGameObjects()
		{
			// Resumes on the next frame.
			yield return null;
			friendListTour.SetRequiredGameObjects(friendListTourPages, friendListTourMask);
		}

		/// <summary>
		/// Unsubscribes every handler OnEnable registered and cancels any pending visibility check.
		/// </summary>
		private void OnDisable()
		{
			EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
			EventBus.StopListeningEvent<FriendGraphFriendListChanged>(OnFriendGraphFriendListChanged);
			EventBus.StopListeningEvent<FriendGraphSentFriendRequestChanged>(OnFriendGraphSentFriendRequestChanged);
			EventBus.StopListeningEvent<FriendGraphReceivedFriendRequestChanged>(OnFriendGraphReceivedFriendRequestChanged);
			EventBus.StopListeningEvent<FriendGraphUserProfileChanged>(OnFriendGraphUserProfileChanged);
			EventBus.StopListeningEvent<FriendGraphFriendListRefresh>(OnFriendGraphFriendListRefresh);
			EventBus.StopListeningEvent<FriendGraphSentFriendRequestRefresh>(OnFriendGraphSentFriendRequestRefresh);
			EventBus.StopListeningEvent<FriendGraphReceivedFriendRequestRefresh>(OnFriendGraphReceivedFriendRequestRefresh);
			EventBus.StopListeningEvent<FriendGraphAutoRefresh>(OnFriendGraphAutoRefresh);
			StopDetermineRowsShouldShowIconCoroutine();
		}

		/// <summary>
		/// Does not rebuild anything itself. It only broadcasts
		/// FriendGraphFriendListUpdateAllItems, and only when isTab accepts callerTab.
		/// </summary>
		public void OnFriendGraphAutoRefresh(FriendGraphAutoRefresh theEvent)
		{
			if (PDSPanelAddressBookController.isTab(callerTab))
			{
				EventBus.TriggerEvent(new FriendGraphFriendListUpdateAllItems());
			}
		}

		/// <summary>
		/// Only the Language setting relabels the UI; every other setting id is ignored.
		/// </summary>
		private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
		{
			if (theEvent.settingItemId == SettingsItemId.Language)
			{
				ChangeAllLanguage();
			}
		}

		/// <summary>
		/// Badge numbers are set again after the views relabel. The tour is relabelled only when
		/// the list was opened from the ContactList tab.
		/// </summary>
		private void ChangeAllLanguage()
		{
			addressBookDetailAreaView.ChangeLanguage();
			addressBookContactListView.ChangeLanguage();
			addressBookContactListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);
			addressBookContactListView.SetSentRequestNumber(sentRequestGameObjectList.Count);
			if (null != friendListTour)
			{
				if (PDSPanelAddressBookController.ActiveTab.ContactList == callerTab)
				{
					friendListTour.LanguageChanged();
				}
			}
		}

		/// <summary>
		/// Any callerTab other than ContactList or FavoriteList leaves friendList as it was.
		/// </summary>
		private void RefreshFriendList()
		{
			if (PDSPanelAddressBookController.ActiveTab.ContactList == callerTab)
			{
				friendList = VRMeetingAddressBookDataManager.instance.FriendList;
			}
			else if (callerTab == PDSPanelAddressBookController.ActiveTab.FavoriteList)
			{
				friendList = VRMeetingAddressBookDataManager.instance.FavoriteList;
			}
		}

		/// <summary>
		/// callerTab must be stored before RefreshFriendList, because that method reads it. The
		/// sub-tab active last time is restored, but the friend rows are not rebuilt here. The
		/// Request case does refresh both request lists and marks received requests as read.
		/// </summary>
		public void EnableContactList(PDSPanelAddressBookController.ActiveTab callerTab = PDSPanelAddressBookController.ActiveTab.ContactList)
		{
			isEnableContactList = true;
			this.callerTab = callerTab;
			RefreshFriendList();
			addressBookContactListView.EnableContactListUI();
			if (PDSPanelAddressBookController.ActiveTab.FavoriteList == callerTab)
			{
				addressBookContactListView.DisableTopBarAddFriendButton();
			}
			addressBookDetailAreaView.EnableEmptyProfileUI(callerTab);
			switch (currentContactListActiveTab)
			{
			case ContactListActiveTab.FriendList:
				addressBookContactListView.EnableFriendListUI();
				addressBookDetailAreaView.EnableEmptyProfileUI(callerTab);
				break;
			case ContactListActiveTab.Tag:
				addressBookContactListView.EnableTagUI();
				break;
			case ContactListActiveTab.Request:
				addressBookContactListView.EnableRequestUI();
				addressBookDetailAreaView.EnableEmptyProfileUI(callerTab);
				UpdateRequestUI(updateSentRequest: true, updateReceivedRequest: true);
				addressBookContactListView.SetRequestTabInformationIconRead();
				VRMeetingAddressBookDataManager.instance.SetReceivedRequestRead();
				break;
			}
		}

		/// <summary>
		/// isSearching is cleared after isEnableContactList is set false. StopSearch therefore
		/// resets the search state without starting a rebuild, and it logs an error and returns if
		/// no search was running.
		/// </summary>
		public void DisableContactList()
		{
			isEnableContactList = false;
			addressBookContactListView.DisableContactListUI();
			StopSearch();
			StopDetermineRowsShouldShowIconCoroutine();
		}

		/// <summary>
		/// Not forced: the rows rebuild only if the data manager's retrieve time is newer than
		/// lastUpdateFriendListUITime.
		/// </summary>
		private void OnFriendGraphFriendListChanged(FriendGraphFriendListChanged theEvent)
		{
			RefreshFriendList();
			UpdateFriendListUI();
		}

		private void OnFriendGraphSentFriendRequestChanged(FriendGraphSentFriendRequestChanged theEvent)
		{
			UpdateRequestUI(updateSentRequest: true, updateReceivedRequest: false);
		}

		private void OnFriendGraphReceivedFriendRequestChanged(FriendGraphReceivedFriendRequestChanged theEvent)
		{
			UpdateRequestUI(updateSentRequest: false, updateReceivedRequest: true);
		}

		/// <summary>
		/// Only logs; a profile change does not touch any row.
		/// </summary>
		private void OnFriendGraphUserProfileChanged(FriendGraphUserProfileChanged theEvent)
		{
			Debug.Log("[AddressBookContactListController][OnFriendGraphUserProfileChanged]");
		}

		/// <summary>
		/// Forces a rebuild regardless of timestamps. The rebuild still does not happen while
		/// searching, hidden, or on another sub-tab.
		/// </summary>
		private void OnFriendGraphFriendListRefresh(FriendGraphFriendListRefresh theEvent)
		{
			Debug.Log("[AddressBookContactListController][OnFriendGraphFriendListRefresh]");
			UpdateFriendListUI(bForceUpdate: true);
		}

		private void OnFriendGraphSentFriendRequestRefresh(FriendGraphSentFriendRequestRefresh theEvent)
		{
			Debug.Log("[AddressBookContactListController][OnFriendGraphSentFriendRequestRefresh]");
			UpdateRequestUI(updateSentRequest: true, updateReceivedRequest: false);
		}

		private void OnFriendGraphReceivedFriendRequestRefresh(FriendGraphReceivedFriendRequestRefresh theEvent)
		{
			Debug.Log("[AddressBookContactListController][OnFriendGraphReceivedFriendRequestRefresh]");
			UpdateRequestUI(updateSentRequest: false, updateReceivedRequest: true);
		}

		/// <summary>
		/// Pressing the active tab does nothing. During a search the current keyword is re-run, but
		/// DoSearchFriends rejects a keyword equal to currentSearchFriendsKeyword, so returning
		/// with the same keyword keeps the existing rows.
		/// </summary>
		public void OnFriendListTabPress()
		{
			if (currentContactListActiveTab != ContactListActiveTab.FriendList)
			{
				currentContactListActiveTab = ContactListActiveTab.FriendList;
				addressBookContactListView.EnableFriendListUI();
				addressBookDetailAreaView.EnableEmptyProfileUI(callerTab);
				if (isSearching)
				{
					DoSearchFriends(currentSearchKeyword);
				}
				else
				{
					UpdateFriendListUI();
				}
			}
		}

		/// <summary>
		/// During a search only the state changes; the tag UI and the empty detail area are not
		/// shown.
		/// </summary>
		public void OnTagTabPress()
		{
			if (currentContactListActiveTab != ContactListActiveTab.Tag)
			{
				currentContactListActiveTab = ContactListActiveTab.Tag;
				if (!isSearching)
				{
					addressBookContactListView.EnableTagUI();
					addressBookDetailAreaView.EnableEmptyProfileUI(callerTab);
				}
			}
		}

		/// <summary>
		/// Received requests are marked read only outside a search. During a search the request
		/// results replace the normal lists.
		/// </summary>
		public void OnRequestTabPress()
		{
			if (currentContactListActiveTab != ContactListActiveTab.Request)
			{
				currentContactListActiveTab = ContactListActiveTab.Request;
				addressBookContactListView.EnableRequestUI();
				addressBookDetailAreaView.EnableEmptyProfileUI(callerTab);
				if (isSearching)
				{
					DoSearchRequests(currentSearchKeyword);
				}
				else
				{
					UpdateRequestUI(updateSentRequest: true, updateReceivedRequest: true);
					addressBookContactListView.SetRequestTabInformationIconRead();
					VRMeetingAddressBookDataManager.instance.SetReceivedRequestRead();
				}
			}
		}

		public void OnRequestTabHoverIn()
		{
			addressBookContactListView.SetRequestTabInformationIconHover();
		}

		/// <summary>
		/// Restores whichever icon matches the data manager's unread state, undoing the hover icon.
		/// </summary>
		public void OnRequestTabHoverOut()
		{
			if (VRMeetingAddressBookDataManager.instance.HasUnreadReceivedRequest())
			{
				addressBookContactListView.SetRequestTabInformationIconUnread();
			}
			else
			{
				addressBookContactListView.SetRequestTabInformationIconRead();
			}
		}

		/// <summary>
		/// Sends the accept to the data manager and removes the row straight away, without waiting
		/// for the server result. The break is needed because removing from a list inside foreach
		/// would throw InvalidOperationException on the next step. Only the first row with the same
		/// preferred username is removed.
		/// </summary>
		private void OnAcceptReceivedAddFriendRequestPress(IUserRelationship user)
		{
			addressBookDetailAreaView.EnableAcceptFriendRequestResultUI(OnAcceptReceivedAddFriendRequestResultUIComplete);
			AcceptFriendRequest(user);
			foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
			{
				if (receivedRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
				{
					UnityEngine.Object.Destroy(receivedRequestGameObject.gameObject);
					receivedRequestGameObjectList.Remove(receivedRequestGameObject);
					break;
				}
			}
			addressBookContactListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);
			if (receivedRequestGameObjectList.Count == 0)
			{
				addressBookContactListView.EnableReceivedRequestEmptyText();
			}
			currentSelectedUser = null;
		}

		/// <summary>
		/// Runs when the accept result UI finishes and returns the detail area to its empty state.
		/// </summary>
		private void OnAcceptReceivedAddFriendRequestResultUIComplete()
		{
			addressBookDetailAreaView.EnableEmptyProfileUI(callerTab);
		}

		/// <summary>
		/// Mirrors OnAcceptReceivedAddFriendRequestPress for rejection: the result UI, the
		/// data-manager call and the immediate local row removal.
		/// </summary>
		private void OnRejectReceivedAddFriendRequestPress(IUserRelationship user)
		{
			addressBookDetailAreaView.EnableRejectFriendRequestResultUI(OnRejectReceivedAddFriendRequestResultUIComplete);
			RejectFriendRequest(user);
			foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
			{
				if (receivedRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
				{
					UnityEngine.Object.Destroy(receivedRequestGameObject.gameObject);
					receivedRequestGameObjectList.Remove(receivedRequestGameObject);
					break;
				}
			}
			addressBookContactListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);
			if (receivedRequestGameObjectList.Count == 0)
			{
				addressBookContactListView.EnableReceivedRequestEmptyText();
			}
			currentSelectedUser = null;
		}

		/// <summary>
		/// Runs when the reject result UI finishes and returns the detail area to its empty state.
		/// </summary>
		private void OnRejectReceivedAddFriendRequestResultUIComplete()
		{
			addressBookDetailAreaView.EnableEmptyProfileUI(callerTab);
		}

		/// <summary>
		/// Every selection reassigns all profile callbacks, replacing whatever the previous
		/// selection installed. The log masks the username through GetHideString with 3. Only
		/// friend rows get the selected background; request rows are not highlighted here.
		/// </summary>
		private void OnUserSelected(IUserRelationship user)
		{
			Debug.Log("[AddressBookContactListController][OnUserSelected] Select user " + SyncStringUtils.GetHideString(user.PreferredUsername, 3));
			currentSelectedUser = user;
			addressBookDetailAreaProfileController.SetUser(callerTab, currentSelectedUser);
			addressBookDetailAreaProfileController.sendFriendRequestCallback = OnProfileSendFriendRequest;
			addressBookDetailAreaProfileController.retractFriendRequestCallback = OnProfileRetractSentRequest;
			addressBookDetailAreaProfileController.acceptFriendRequestCallback = OnProfileAcceptReceivedRequest;
			addressBookDetailAreaProfileController.rejectFriendRequestCallback = OnProfileRejectReceivedRequest;
			addressBookDetailAreaProfileController.chatCallback = OnProfileChat;
			addressBookDetailAreaProfileController.viewMoreCallback = OnUserProfileViewMoreCallback;
			addressBookDetailAreaProfileController.editNickNameCallback = OnUserProfileAddNickNameCallback;
			addressBookDetailAreaProfileController.optionUnfriendCallback = OnProfileUnfriend;
			addressBookDetailAreaProfileController.enterFriendHomeCallback = OnProfileEnterOtherHome;
			addressBookDetailAreaProfileController.inviteFriendToMyHomeCallback = OnProfileInviteFriendToMyHome;
			addressBookDetailAreaProfileController.favoriteSwitchCallback = OnFavoriteSwitch;
			foreach (AddressBookContactItemController friendGameObject in friendGameObjectList)
			{
				if (friendGameObject.GetUserPreferredName() == user.PreferredUsername)
				{
					friendGameObject.ShowSelectedBackground(true);
				}
				else
				{
					friendGameObject.ShowSelectedBackground(false);
				}
			}
		}

		/// <summary>
		/// From ContactList, only the matching row's friendship icon changes. From FavoriteList,
		/// the row is hidden once its status is no longer Favorite, and the empty message follows
		/// the data manager's favorite count. Any other caller tab changes nothing. Only the first
		/// matching row is handled.
		/// </summary>
		private void OnFavoriteSwitch(IUserRelationship userNeedUpdate)
		{
			foreach (AddressBookContactItemController friendGameObject in friendGameObjectList)
			{
				if (friendGameObject.GetUserPreferredName().Equals(userNeedUpdate.PreferredUsername))
				{
					if (PDSPanelAddressBookController.ActiveTab.ContactList == callerTab)
					{
						friendGameObject.RefreshFriendshipIcon(userNeedUpdate.Status);
						break;
					}
					if (PDSPanelAddressBookController.ActiveTab.FavoriteList != callerTab)
					{
						break;
					}
					friendGameObject.gameObject.SetActive(userNeedUpdate.Status.Equals(FriendshipStatus.Favorite));
					if (isSearching)
					{
						addressBookContactListView.ShowEmptySearchResult(VRMeetingAddressBookDataManager.instance.FavoriteList.Count <= 0);
					}
					else
					{
						addressBookContactListView.ShowEmptyFavoriteListTemporary(VRMeetingAddressBookDataManager.instance.FavoriteList.Count <= 0);
					}
					break;
				}
			}
		}

		/// <summary>
		/// The first hover, when hoverUserItem is null, only records the user. A later hover on a
		/// different user disables the buttons of the previously hovered received row.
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
		/// Setting isOn fires the Toggle's onValueChanged with the new value. The actual open and
		/// close work is in OnSentRequestToggleValueChanged. With no rows the press is ignored.
		/// </summary>
		public void OnSentRequestCollapsePress()
		{
			if (null == sentRequestToggle)
			{
				return;
			}
			if (sentRequestGameObjectList.Count == 0)
			{
				Debug.Log("[AddressBookContactListController][OnSentRequestCollapsePress] No items.");
			}
			else
			{
				sentRequestToggle.isOn = !sentRequestToggle.isOn;
			}
		}

		/// <summary>
		/// Same as OnSentRequestCollapsePress, for the received-request toggle.
		/// </summary>
		public void OnReceiveRequestCollapsePress()
		{
			if (null == receivedRequestToggle)
			{
				return;
			}
			if (receivedRequestGameObjectList.Count == 0)
			{
				Debug.Log("[AddressBookContactListController][OnSentRequestCollapsePress] No items.");
			}
			else
			{
				receivedRequestToggle.isOn = !receivedRequestToggle.isOn;
			}
		}

		/// <summary>
		/// Opening the section can reveal rows that were never checked for visibility, so a new
		/// icon check is scheduled.
		/// </summary>
		public void OnSentRequestToggleValueChanged(bool isOn)
		{
			if (isOn)
			{
				addressBookContactListView.OpenSentRequestCollapse();
				DetermineItemsShouldShowIcon(1f);
			}
			else
			{
				addressBookContactListView.CloseSentRequestCollapse();
			}
		}

		public void OnReceivedRequestToggleValueChanged(bool isOn)
		{
			if (isOn)
			{
				addressBookContactListView.OpenReceivedRequestCollapse();
				DetermineItemsShouldShowIcon(1f);
			}
			else
			{
				addressBookContactListView.CloseReceivedRequestCollapse();
			}
		}

		/// <summary>
		/// The event goes out first, so listeners see the chat request before startChatCallback
		/// runs.
		/// </summary>
		public void OnProfileChat(IUserRelationship user)
		{
			Debug.Log("[AddressBookContactListController][OnProfileChat]");
			EventBus.TriggerEvent(new PDSPanelAddressBookController.AddressBookUserProfileChatPressed(user));
			startChatCallback?.Invoke();
		}

		/// <summary>
		/// A loading screen covers the detail area until EnableFriendFriendsListViewUI switches
		/// views. The back callback hides the profile back button and returns to the profile UI for
		/// the same caller tab.
		/// </summary>
		public void OnUserProfileViewMoreCallback(IUserRelationship user)
		{
			Debug.Log("[OnUserProfileViewMoreCallback]");
			addressBookDetailAreaView.EnableLoadingScreen(callerTab);
			addressBookDetailAreaFriendFriendsListController.SetTargetFriend(user);
			addressBookDetailAreaFriendFriendsListController.ResetData();
			addressBookDetailAreaFriendFriendsListController.backCallback = delegate
			{
				addressBookDetailAreaProfileController.EnableBackButton(false);
				addressBookDetailAreaView.EnableUserProfileUI(callerTab);
			};
			addressBookDetailAreaView.EnableFriendFriendsListViewUI(callerTab);
		}

		/// <summary>
		/// Same pattern as the view-more flow: a loading screen, a reset of the editor, a back
		/// callback that restores the profile UI, then the nickname editor view.
		/// </summary>
		public void OnUserProfileAddNickNameCallback(IUserRelationship user)
		{
			addressBookDetailAreaView.EnableLoadingScreen(callerTab);
			addressBookDetailAreaEditNickNameController.ResetData();
			addressBookDetailAreaEditNickNameController.SetTargetUser(user);
			addressBookDetailAreaEditNickNameController.backCallback = delegate
			{
				addressBookDetailAreaProfileController.EnableBackButton(false);
				addressBookDetailAreaView.EnableUserProfileUI(callerTab);
			};
			addressBookDetailAreaView.EnableEditNickNameUI();
		}

		public void OnProfileSendFriendRequest(IUser user)
		{
		}

		/// <summary>
		/// Only updates the local rows, badge and empty text. No data-manager call is made here,
		/// unlike the row-button path.
		/// </summary>
		public void OnProfileAcceptReceivedRequest(IUser user)
		{
			foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
			{
				if (receivedRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
				{
					UnityEngine.Object.Destroy(receivedRequestGameObject.gameObject);
					receivedRequestGameObjectList.Remove(receivedRequestGameObject);
					break;
				}
			}
			addressBookContactListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);
			if (receivedRequestGameObjectList.Count == 0)
			{
				addressBookContactListView.EnableReceivedRequestEmptyText();
			}
			currentSelectedUser = null;
		}

		/// <summary>
		/// Mirrors OnProfileAcceptReceivedRequest for rejection; it only updates the local rows and
		/// badge.
		/// </summary>
		public void OnProfileRejectReceivedRequest(IUser user)
		{
			foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
			{
				if (receivedRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
				{
					UnityEngine.Object.Destroy(receivedRequestGameObject.gameObject);
					receivedRequestGameObjectList.Remove(receivedRequestGameObject);
					break;
				}
			}
			addressBookContactListView.SetReceivedRequestNumber(receivedRequestGameObjectList.Count);
			if (receivedRequestGameObjectList.Count == 0)
			{
				addressBookContactListView.EnableReceivedRequestEmptyText();
			}
			currentSelectedUser = null;
		}

		/// <summary>
		/// Removes the first sent row with the same preferred username, then updates the sent badge
		/// and empty text.
		/// </summary>
		public void OnProfileRetractSentRequest(IUser user)
		{
			foreach (AddressBookContactItemController sentRequestGameObject in sentRequestGameObjectList)
			{
				if (sentRequestGameObject.GetUserPreferredName() == user.PreferredUsername)
				{
					UnityEngine.Object.Destroy(sentRequestGameObject.gameObject);
					sentRequestGameObjectList.Remove(sentRequestGameObject);
					break;
				}
			}
			addressBookContactListView.SetSentRequestNumber(sentRequestGameObjectList.Count);
			if (sentRequestGameObjectList.Count == 0)
			{
				addressBookContactListView.EnableSentRequestEmptyText();
			}
			currentSelectedUser = null;
		}

		/// <summary>
		/// Removes only the matching friend row; the badge, empty-list UI and selection are left as
		/// they are.
		/// </summary>
		public void OnProfileUnfriend(IUser user)
		{
			foreach (AddressBookContactItemController friendGameObject in friendGameObjectList)
			{
				if (friendGameObject.GetUserPreferredName() == user.PreferredUsername)
				{
					UnityEngine.Object.Destroy(friendGameObject.gameObject);
					friendGameObjectList.Remove(friendGameObject);
					break;
				}
			}
		}

		private void OnProfileUnfriendCancelPress()
		{
		}

		private void OnProfileEnterOtherHome(IUser user)
		{
			Debug.Log("[AddressBookContactListController][OnProfileEnterOtherHome]");
		}

		private void OnProfileInviteFriendToMyHome(IUser user)
		{
		}

		/// <summary>
		/// Parameterless wrapper, so the unforced update fits the Action that
		/// WaitRetrievingFriendList accepts.
		/// </summary>
		private void UpdateFriendListUIroutine()
		{
			UpdateFriendListUI();
		}

		/// <summary>
		/// The source list is refreshed before the visibility checks, so friendList stays current
		/// even while the pane is hidden. With no data yet, the method shows loading and waits.
		/// With zero friends, it destroys every row. Otherwise it rebuilds only when forced or when
		/// the data is newer: for example, after StopSearch the timestamp is 0, so any retrieve
		/// time above 0 triggers a rebuild.
		/// </summary>
		private void UpdateFriendListUI(bool bForceUpdate = false)
		{
			Debug.Log("[AddressBookContactListController][UpdateFriendListUI]");
			RefreshFriendList();
			if (!isEnableContactList || currentContactListActiveTab != ContactListActiveTab.FriendList)
			{
				return;
			}
			if (isSearching)
			{
				Debug.Log("[AddressBookContactListController][UpdateFriendListUI] Searching. Do not update friend list ui.");
			}
			else if (VRMeetingAddressBookDataManager.instance.IsRetrievedFriendList)
			{
				if (friendList.Count == 0)
				{
					Debug.Log("[AddressBookContactListController][UpdateFriendListUI] No friend. Show empty list.");
					foreach (AddressBookContactItemController friendGameObject in friendGameObjectList)
					{
						UnityEngine.Object.Destroy(friendGameObject.gameObject);
					}
					friendGameObjectList.Clear();
					addressBookDetailAreaView.EnableEmptyProfileUI(callerTab);
					addressBookContactListView.EnableEmptyListUI(ContactListActiveTab.FriendList, callerTab);
					if (null != friendListTour && PDSPanelAddressBookController.ActiveTab.ContactList == callerTab)
					{
						friendListTour.ShowTour(false);
					}
				}
				else if (bForceUpdate || lastUpdateFriendListUITime < VRMeetingAddressBookDataManager.instance.LastRetrieveFriendListDataTime)
				{
					Debug.Log("[AddressBookContactListController][UpdateFriendListUI] Friend list changed. Generate list.");
					// The timestamp is stamped before the asynchronous build starts, so a second
					// call for the same data version does not start another build.
					lastUpdateFriendListUITime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
					addressBookContactListView.EnableListLoadingUI();
					if (currentSortMenuOptionsActiveItem == sortMenuOptionsActiveItem.Name)
					{
						SortByName(friendList, OnGeneratePurposeFriendListCompleted);
					}
					else if (currentSortMenuOptionsActiveItem == sortMenuOptionsActiveItem.Status)
					{
						SortByStatus(friendList, OnGeneratePurposeFriendListCompleted);
					}
					else
					{
						Debug.Log("[AddressBookContactListController][UpdateFriendListUI] GenerateFriendList default");
						GenerateFriendList(friendList, OnGenerateFriendListCompleted);
					}
					if (null != friendListTour && PDSPanelAddressBookController.ActiveTab.ContactList == callerTab)
					{
						friendListTour.ShowTour(true);
					}
				}
			}
			else
			{
				Debug.Log("[AddressBookContactListController][UpdateFriendListUI] Wait for retrieving friend list.");
				addressBookContactListView.EnableListLoadingUI();
				StartCoroutine(WaitRetrievingFriendList(UpdateFriendListUIroutine));
			}
		}

		/// <summary>
		/// Polls once per frame with no timeout, then runs the callback once retrieval has
		/// finished.
		/// </summary>
		private IEnumerator WaitRetrievingFriendList(Action callback)
		{
			while (!VRMeetingAddressBookDataManager.instance.IsRetrievedFriendList)
			{
				yield return null;
			}
			callback?.Invoke();
		}

		/// <summary>
		/// Runs after every friend build. It selects the first row and shows the empty-search
		/// message when no rows exist. Both are skipped if isTab rejects callerTab.
		/// </summary>
		private void OnGenerateFriendListCompleted()
		{
			if (PDSPanelAddressBookController.isTab(callerTab))
			{
				addressBookContactListView.EnableFriendListUI();
				setDefaultSelectedFriend();
				addressBookContactListView.ShowEmptySearchResult(friendGameObjectList.Count <= 0);
			}
			else
			{
				Debug.Log($"[AddressBookContactListController][OnGenerateFriendListCompleted] current at {PDSPanelAddressBookController.CurrentActiveTab}");
			}
		}

		/// <summary>
		/// Adapter that lets sort and filter results, which arrive as a list, feed into the row
		/// builder.
		/// </summary>
		private void OnGeneratePurposeFriendListCompleted(List<IUserRelationship> friends)
		{
			GenerateFriendList(friends, OnGenerateFriendListCompleted);
		}

		/// <summary>
		/// If both request lists are empty, the method returns before touching the rows, so any
		/// earlier rows are left in place under the empty UI. The empty UI always passes
		/// ContactList as its caller tab.
		/// </summary>
		private void UpdateRequestUI(bool updateSentRequest, bool updateReceivedRequest)
		{
			if (isSearching)
			{
				Debug.Log("[AddressBookContactListController][UpdateRequestUI] Searching. Do not update request list ui.");
				return;
			}
			if (VRMeetingAddressBookDataManager.instance.SentFriendRequestList.Count == 0 && VRMeetingAddressBookDataManager.instance.ReceivedFriendRequestList.Count == 0)
			{
				if (isEnableContactList && currentContactListActiveTab == ContactListActiveTab.Request)
				{
					Debug.Log("[AddressBookContactListController][UpdateRequestUI] No request. Show empty list.");
					addressBookContactListView.EnableEmptyListUI(ContactListActiveTab.Request, PDSPanelAddressBookController.ActiveTab.ContactList);
				}
				return;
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

		/// <summary>
		/// Rebuilds only when the list is enabled, the Request tab is showing, and the data's
		/// retrieve time is newer than the last rebuild. The badge count is set before the build
		/// starts.
		/// </summary>
		private void UpdateSentFriendRequestUI(bool forceUpdate = false)
		{
			if (isEnableContactList)
			{
				if (currentContactListActiveTab != ContactListActiveTab.Request)
				{
					_ = VRMeetingAddressBookDataManager.instance.SentFriendRequestList.Count;
				}
				else if (lastUpdateSentFriendRequestUITime < VRMeetingAddressBookDataManager.instance.LastRetrieveSentFriendRequestDataTime)
				{
					Debug.Log($"[AddressBookContactListController][UpdateSentFriendRequestUI] {VRMeetingAddressBookDataManager.instance.SentFriendRequestList.Count}");
					lastUpdateSentFriendRequestUITime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
					addressBookContactListView.EnableListLoadingUI();
					addressBookContactListView.SetSentRequestNumber(VRMeetingAddressBookDataManager.instance.SentFriendRequestList.Count);
					GenerateSentRequestList(VRMeetingAddressBookDataManager.instance.SentFriendRequestList, OnGenerateSentRequestListCompleted);
				}
			}
			else if (currentContactListActiveTab != ContactListActiveTab.Request)
			{
				_ = VRMeetingAddressBookDataManager.instance.SentFriendRequestList.Count;
			}
		}

		private void OnGenerateSentRequestListCompleted()
		{
			addressBookContactListView.EnableRequestUI();
		}

		/// <summary>
		/// Off the Request tab, the only effect is the unread icon. On it, received requests are
		/// marked read every time, whether or not a rebuild was needed.
		/// </summary>
		private void UpdateReceivedFriendRequestUI(bool forceUpdate = false)
		{
			if (isEnableContactList)
			{
				if (currentContactListActiveTab != ContactListActiveTab.Request)
				{
					if (VRMeetingAddressBookDataManager.instance.HasUnreadReceivedRequest())
					{
						addressBookContactListView.SetRequestTabInformationIconUnread();
						return;
					}
				}
				else
				{
					if (lastUpdateReceivedFriendRequestUITime < VRMeetingAddressBookDataManager.instance.LastRetrieveReceivedFriendRequestDataTime)
					{
						Debug.Log("[AddressBookContactListController][UpdateReceivedFriendRequestUI]");
						lastUpdateReceivedFriendRequestUITime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
						addressBookContactListView.EnableListLoadingUI();
						addressBookContactListView.SetReceivedRequestNumber(VRMeetingAddressBookDataManager.instance.ReceivedFriendRequestList.Count);
						GenerateReceivedRequestList(VRMeetingAddressBookDataManager.instance.ReceivedFriendRequestList, OnGenerateReceivedRequestListCompleted);
					}
					VRMeetingAddressBookDataManager.instance.SetReceivedRequestRead();
				}
			}
			else if (currentContactListActiveTab != ContactListActiveTab.Request && VRMeetingAddressBookDataManager.instance.HasUnreadReceivedRequest())
			{
				addressBookContactListView.SetRequestTabInformationIconUnread();
			}
		}

		private void OnGenerateReceivedRequestListCompleted()
		{
			addressBookContactListView.EnableRequestUI();
		}

		/// <summary>
		/// Stops the previous build and destroys its rows before starting a new one. Rows from the
		/// stopped build that were already added to friendGameObjectList are destroyed too.
		/// </summary>
		public void GenerateFriendList(List<IUserRelationship> friends, Action completedCallback)
		{
			if (generateFriendListCoroutine != null)
			{
				StopCoroutine(generateFriendListCoroutine);
				foreach (AddressBookContactItemController friendGameObject in friendGameObjectList)
				{
					UnityEngine.Object.Destroy(friendGameObject.gameObject);
				}
				friendGameObjectList.Clear();
			}
			generateFriendListCoroutine = DoGenerateFriendListCoroutine(friends, completedCallback);
			StartCoroutine(generateFriendListCoroutine);
		}

		/// <summary>
		/// Yields before each row so that only one row is created per frame. After the loop the
		/// rows get icon visibility, the completion callback runs, and the scrollbar collider is
		/// resized if it is active.
		/// </summary>
		private IEnumerator DoGenerateFriendListCoroutine(List<IUserRelationship> friends, Action completedCallback)
		{
			foreach (IUserRelationship f in friends)
			{
				yield return null;
				GameObject itemObject = addressBookContactListView.AddFriend(f);
				itemObject.name = f.Name;
				if (itemObject != null)
				{
					AddressBookContactItemController itemController = itemObject.GetComponent<AddressBookContactItemController>();
					if (itemController != null)
					{
						itemController.selectedCallback = OnUserSelected;
						if (!isSearching)
						{
							// Outside a search no highlight keyword is passed; during a search
							// currentSearchFriendsKeyword is highlighted in the row.
							itemController.SetUser(f, true, false, null, null);
						}
						else
						{
							Debug.Log($"[AddressBookContactListController][DoGenerateFriendListCoroutine] Searching : {isSearching} and hightlight the keyword.");
							itemController.SetUser(f, true, false, currentSearchFriendsKeyword, null);
						}
						// If a row for the same preferred username already exists, the old object
						// is destroyed and its slot reused. For example, a second "a" replaces
						// index 0 instead of adding a new entry, so the count stays 1.
						bool isReplaced = false;
						for (int i = 0; i < friendGameObjectList.Count; i++)
						{
							if (friendGameObjectList[i].GetUserPreferredName() == f.PreferredUsername)
							{
								isReplaced = true;
								UnityEngine.Object.Destroy(friendGameObjectList[i].gameObject);
								friendGameObjectList[i] = itemController;
							}
						}
						if (!isReplaced)
						{
							friendGameObjectList.Add(itemController);
						}
					}
				}
			}
			DetermineItemsShouldShowIcon(1f);
			completedCallback?.Invoke();
			if (null != friendListScrollBarBoxColliderSizeHelper && friendListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
			{
				friendListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
			}
		}

		/// <summary>
		/// Same stop-and-clear rule as GenerateFriendList, applied to sent-request rows.
		/// </summary>
		public void GenerateSentRequestList(List<IUserRelationship> requests, Action completedCallback)
		{
			if (generateSentRequestCoroutine != null)
			{
				StopCoroutine(generateSentRequestCoroutine);
				foreach (AddressBookContactItemController sentRequestGameObject in sentRequestGameObjectList)
				{
					UnityEngine.Object.Destroy(sentRequestGameObject.gameObject);
				}
				sentRequestGameObjectList.Clear();
			}
			generateSentRequestCoroutine = DoGenerateSentRequestListCoroutine(requests, completedCallback);
			StartCoroutine(generateSentRequestCoroutine);
		}

		/// <summary>
		/// An empty list shows the empty text, opens the section and calls back in the same frame,
		/// without yielding. Otherwise the rows are built one per frame, as for friends.
		/// </summary>
		private IEnumerator DoGenerateSentRequestListCoroutine(List<IUserRelationship> sentUsers, Action completedCallback)
		{
			if (sentUsers.Count == 0)
			{
				addressBookContactListView.EnableSentRequestEmptyText();
				addressBookContactListView.OpenSentRequestCollapse();
				completedCallback?.Invoke();
				yield break;
			}
			addressBookContactListView.DisableSentRequestEmptyText();
			foreach (IUserRelationship u in sentUsers)
			{
				yield return null;
				GameObject itemObject = addressBookContactListView.AddSentRequestUser(u);
				itemObject.name = u.Name;
				if (itemObject != null)
				{
					AddressBookContactItemController itemController = itemObject.GetComponent<AddressBookContactItemController>();
					if (itemController != null)
					{
						itemController.selectedCallback = OnUserSelected;
						itemController.SetUser(u, true, false, null, null);
						bool isReplaced = false;
						for (int i = 0; i < sentRequestGameObjectList.Count; i++)
						{
							if (sentRequestGameObjectList[i].GetUserPreferredName() == u.PreferredUsername)
							{
								isReplaced = true;
								UnityEngine.Object.Destroy(sentRequestGameObjectList[i].gameObject);
								sentRequestGameObjectList[i] = itemController;
							}
						}
						if (!isReplaced)
						{
							sentRequestGameObjectList.Add(itemController);
						}
					}
				}
			}
			DetermineItemsShouldShowIcon(1f);
			completedCallback?.Invoke();
			if (null != requestListScrollBarBoxColliderSizeHelper && requestListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
			{
				requestListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
			}
		}

		/// <summary>
		/// Same stop-and-clear rule as GenerateFriendList, applied to received-request rows.
		/// </summary>
		public void GenerateReceivedRequestList(List<IUserRelationship> receiveUers, Action completedCallback)
		{
			if (generateReceivedRequestCoroutine != null)
			{
				StopCoroutine(generateReceivedRequestCoroutine);
				foreach (AddressBookContactItemController receivedRequestGameObject in receivedRequestGameObjectList)
				{
					UnityEngine.Object.Destroy(receivedRequestGameObject.gameObject);
				}
				receivedRequestGameObjectList.Clear();
			}
			generateReceivedRequestCoroutine = DoGenerateReceivedRequestListCoroutine(receiveUers, completedCallback);
			StartCoroutine(generateReceivedRequestCoroutine);
		}

		/// <summary>
		/// Received rows also get accept, reject and hover callbacks, which tie them to the hover
		/// and button-disable logic in OnContactItemHoverIn.
		/// </summary>
		private IEnumerator DoGenerateReceivedRequestListCoroutine(List<IUserRelationship> receiveUers, Action completedCallback)
		{
			if (receiveUers.Count == 0)
			{
				addressBookContactListView.EnableReceivedRequestEmptyText();
				addressBookContactListView.OpenReceivedRequestCollapse();
				completedCallback?.Invoke();
				yield break;
			}
			addressBookContactListView.DisableReceivedRequestEmptyText();
			foreach (IUserRelationship u in receiveUers)
			{
				yield return null;
				GameObject itemObject = addressBookContactListView.AddReceivedRequestUser(u);
				itemObject.name = u.Name;
				if (itemObject != null)
				{
					AddressBookContactItemController itemController = itemObject.GetComponent<AddressBookContactItemController>();
					if (itemController != null)
					{
						itemController.acceptCallback = OnAcceptReceivedAddFriendRequestPress;
						itemController.rejectCallback = OnRejectReceivedAddFriendRequestPress;
						itemController.selectedCallback = OnUserSelected;
						itemController.hoverInCallback = OnContactItemHoverIn;
						itemController.SetUser(u, true, false, null, null);
						bool isReplaced = false;
						for (int i = 0; i < receivedRequestGameObjectList.Count; i++)
						{
							if (receivedRequestGameObjectList[i].GetUserPreferredName() == u.PreferredUsername)
							{
								isReplaced = true;
								UnityEngine.Object.Destroy(receivedRequestGameObjectList[i].gameObject);
								receivedRequestGameObjectList[i] = itemController;
							}
						}
						if (!isReplaced)
						{
							receivedRequestGameObjectList.Add(itemController);
						}
					}
				}
			}
			DetermineItemsShouldShowIcon(1f);
			completedCallback?.Invoke();
			if (null != requestListScrollBarBoxColliderSizeHelper && requestListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
			{
				requestListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
			}
		}

		/// <summary>
		/// Passes the current Unix milliseconds as the request time. Both result handlers only log,
		/// because the caller has already updated the rows.
		/// </summary>
		private void AcceptFriendRequest(IUserRelationship user)
		{
			void OnAcceptFriendRequestCompleted(FriendGraphSession session, long requestTime)
			{
				Debug.Log($"[AddressBookContactListController][OnAcceptFriendRequestCompleted] {requestTime}");
			}
			void OnAcceptFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
			{
				Debug.Log($"[AddressBookContactListController][OnAcceptFriendRequestFailed] {requestTime}");
			}
			VRMeetingAddressBookDataManager.instance.AcceptFriendRequest(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(), OnAcceptFriendRequestCompleted, OnAcceptFriendRequestFailed);
		}

		/// <summary>
		/// Same as AcceptFriendRequest, but calls RejectFriendRequest; both result handlers only
		/// log.
		/// </summary>
		private void RejectFriendRequest(IUserRelationship user)
		{
			void OnRejectFriendRequestCompleted(FriendGraphSession session, long requestTime)
			{
				Debug.Log($"[AddressBookContactListController][OnRejectFriendRequestCompleted] {requestTime}");
			}
			void OnRejectFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
			{
				Debug.Log($"[AddressBookContactListController][OnRejectFriendRequestFailed] {requestTime}");
			}
			VRMeetingAddressBookDataManager.instance.RejectFriendRequest(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(), OnRejectFriendRequestCompleted, OnRejectFriendRequestFailed);
		}

		/// <summary>
		/// isSearching is set before dispatch, so event-driven updates stop rebuilding from this
		/// point. On the Tag tab only the state is recorded and no search runs.
		/// </summary>
		public void Search(string keyword)
		{
			if (currentSearchKeyword == keyword)
			{
				Debug.LogError("[AddressBookContactListController][Search] Same keyword.");
				return;
			}
			currentSearchKeyword = keyword;
			isSearching = true;
			if (currentContactListActiveTab == ContactListActiveTab.FriendList)
			{
				DoSearchFriends(keyword);
			}
			else if (currentContactListActiveTab != ContactListActiveTab.Tag && currentContactListActiveTab == ContactListActiveTab.Request)
			{
				DoSearchRequests(keyword);
			}
		}

		/// <summary>
		/// An empty keyword or a lone newline ends the search and restores the full list. Otherwise
		/// the data manager returns candidates, and FilterFriendsByKeyword filters them locally
		/// against the captured keyword.
		/// </summary>
		private void DoSearchFriends(string keyword)
		{
			if (string.IsNullOrEmpty(keyword) || keyword == "\n")
			{
				Debug.Log("[AddressBookContactListController][DoSearchFriends] Search keyword is empty. Display firend list.");
				currentSearchFriendsKeyword = keyword;
				StopSearch();
			}
			else if (currentSearchFriendsKeyword != keyword)
			{
				addressBookContactListView.EnableListLoadingUI();
				currentSearchFriendsKeyword = keyword;
				VRMeetingAddressBookDataManager.instance.SearchFriends(delegate(List<IUserRelationship> users)
				{
					// The result can arrive after the user has left the search, the pane or the
					// friend tab, so the state is checked again before building.
					if (isSearching)
					{
						if (isEnableContactList && currentContactListActiveTab == ContactListActiveTab.FriendList)
						{
							FilterFriendsByKeyword(keyword, users, OnGeneratePurposeFriendListCompleted);
						}
					}
					else
					{
						Debug.LogError("[AddressBookContactListController][DoSearchFriends][OnSearchFriendsCompleted] Got search result but currently not in search page.");
					}
				});
			}
			else
			{
				Debug.LogError("[AddressBookContactListController][DoSearchFriends] Same keyword.");
			}
		}

		/// <summary>
		/// Runs two independent searches. The two flags are captured by both callbacks, so
		/// whichever build finishes with both results in hand shows the request UI. For example, if
		/// received results arrive first, their build completes while gotSearchSent is false; the
		/// later sent build then shows the UI.
		/// </summary>
		private void DoSearchRequests(string keyword)
		{
			bool gotSearchReceived = false;
			bool gotSearchSent = false;
			if (string.IsNullOrEmpty(keyword) || keyword == "\n")
			{
				Debug.Log("[AddressBookContactListController][DoSearchRequests] Search keyword is empty. Display request list.");
				currentSearchFriendsKeyword = keyword;
				StopSearch();
			}
			else
			{
				if (!(currentSearchRequestsKeyword != keyword))
				{
					Debug.LogError("[AddressBookContactListController][DoSearchRequests] Same keyword.");
					return;
				}
				addressBookContactListView.EnableListLoadingUI();
				currentSearchRequestsKeyword = keyword;
				// Both badges are zeroed first and then set to each search's result count as it
				// arrives.
				addressBookContactListView.SetReceivedRequestNumber(0);
				addressBookContactListView.SetSentRequestNumber(0);
				VRMeetingAddressBookDataManager.instance.SearchReceivedFriendRequests(keyword, delegate(List<IUserRelationship> users)
				{
					gotSearchReceived = true;
					if (isSearching)
					{
						if (isEnableContactList && currentContactListActiveTab == ContactListActiveTab.Request)
						{
							addressBookContactListView.SetReceivedRequestNumber(users.Count);
							GenerateReceivedRequestList(users, delegate
							{
								if (gotSearchReceived && gotSearchSent)
								{
									addressBookContactListView.EnableRequestUI();
								}
							});
						}
					}
					else
					{
						Debug.LogError("[AddressBookContactListController][DoSearchRequests][OnSearchReceivedRequestsCompleted] Got search result but currently not in search page.");
					}
				});
				VRMeetingAddressBookDataManager.instance.SearchSentFriendRequests(keyword, delegate(List<IUserRelationship> users)
				{
					gotSearchSent = true;
					if (isSearching)
					{
						if (isEnableContactList && currentContactListActiveTab == ContactListActiveTab.Request)
						{
							addressBookContactListView.SetSentRequestNumber(users.Count);
							GenerateSentRequestList(users, delegate
							{
								if (gotSearchReceived && gotSearchSent)
								{
									addressBookContactListView.EnableRequestUI();
								}
							});
						}
					}
					else
					{
						Debug.LogError("[AddressBookContactListController][DoSearchRequests][OnSearchSentRequestsCompleted] Got search result but currently not in search page.");
					}
				});
			}
		}

		/// <summary>
		/// Zeroing the three timestamps makes the next update treat the data as newer, so the full
		/// lists replace the search results. That rebuild runs only if the pane is enabled.
		/// </summary>
		public void StopSearch()
		{
			if (!isSearching)
			{
				Debug.LogError("[AddressBookContactListController][StopSearch] Currently not searching.");
				return;
			}
			isSearching = false;
			currentSearchKeyword = "";
			currentSearchFriendsKeyword = "";
			currentSearchRequestsKeyword = "";
			lastUpdateFriendListUITime = 0L;
			lastUpdateSentFriendRequestUITime = 0L;
			lastUpdateReceivedFriendRequestUITime = 0L;
			if (isEnableContactList)
			{
				if (currentContactListActiveTab == ContactListActiveTab.FriendList)
				{
					UpdateFriendListUI();
				}
				else if (currentContactListActiveTab != ContactListActiveTab.Tag && currentContactListActiveTab == ContactListActiveTab.Request)
				{
					UpdateRequestUI(updateSentRequest: true, updateReceivedRequest: true);
				}
			}
		}

		/// <summary>
		/// Only values from 0 to 1 schedule a check. An overscroll value such as 1.05 is ignored.
		/// </summary>
		public void OnContactListScrollValueChanged(float value)
		{
			if (!(value > 1f) && !(value < 0f))
			{
				DetermineItemsShouldShowIcon(1f);
			}
		}

		/// <summary>
		/// Same range rule as OnContactListScrollValueChanged, applied to the request list.
		/// </summary>
		public void OnRequestListScrollValueChanged(float value)
		{
			if (!(value > 1f) && !(value < 0f))
			{
				DetermineItemsShouldShowIcon(1f);
			}
		}

		/// <summary>
		/// Restarting the coroutine cancels any pending check, so a burst of scroll events leads to
		/// a single evaluation 0.4 s after the last one. On the Tag tab nothing runs.
		/// </summary>
		public void DetermineItemsShouldShowIcon(float value)
		{
			if (currentContactListActiveTab == ContactListActiveTab.FriendList)
			{
				StopDetermineRowsShouldShowIconCoroutine();
				determineVisibleItemCoroutine = DetermineRowsShouldShowIconCoroutine();
				StartCoroutine(determineVisibleItemCoroutine);
			}
			else if (currentContactListActiveTab == ContactListActiveTab.Request)
			{
				StopDetermineRowsShouldShowIconCoroutine();
				determineVisibleItemCoroutine = DetermineItemsShouldShowIconCoroutine();
				StartCoroutine(determineVisibleItemCoroutine);
			}
		}

		/// <summary>
		/// Treats the friend list as a grid of 3 per row. Visible rows startRow to endRow,
		/// inclusive, map to indices 3*startRow through 3*endRow+2. For example, rows 2 to 4 map to
		/// indices 6 to 14. Off-screen items get the default head icon and lose their collider.
		/// </summary>
		private IEnumerator DetermineRowsShouldShowIconCoroutine()
		{
			yield return new WaitForSeconds(0.4f);
			// The tab may have changed during the 0.4 s wait, so the check is repeated before
			// reading the friend grid.
			if (currentContactListActiveTab != ContactListActiveTab.FriendList)
			{
				yield break;
			}
			int itemsPerRow = 3;
			if (!(pDSUGUIViewportHelper != null))
			{
				yield break;
			}
			bool isAllVisible = false;
			int startRow = 0;
			int endRow = 0;
			if (pDSUGUIViewportHelper.GetVisibleItemRow(out isAllVisible, out startRow, out endRow))
			{
				Debug.Log($"[AddressBookContactListController][DetermineRowsShouldShowIconCoroutine] All visible {isAllVisible}, visible row start {startRow}, visible row end {endRow}.");
				if (isAllVisible)
				{
					for (int j = 0; j < friendGameObjectList.Count; j++)
					{
						friendGameObjectList[j].DisplayHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
						friendGameObjectList[j].EnableCollider(true);
					}
					yield break;
				}
				for (int i = 0; i < friendGameObjectList.Count; i++)
				{
					if (i >= itemsPerRow * startRow && i < itemsPerRow * endRow + itemsPerRow)
					{
						friendGameObjectList[i].DisplayHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
						friendGameObjectList[i].EnableCollider(true);
					}
					else
					{
						friendGameObjectList[i].DisplayDefaultHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
						friendGameObjectList[i].EnableCollider(false);
					}
				}
			}
		}

		/// <summary>
		/// Request rows are tested one by one against the request-tab viewport using their
		/// RectTransform. Rows without one are skipped and keep their current icon and collider
		/// state.
		/// </summary>
		private IEnumerator DetermineItemsShouldShowIconCoroutine()
		{
			yield return new WaitForSeconds(0.4f);
			for (int i = 0; i < receivedRequestGameObjectList.Count; i++)
			{
				RectTransform itemRect = receivedRequestGameObjectList[i].GetComponent<RectTransform>();
				if (!(itemRect == null))
				{
					if (pDSUGUIViewportHelperRequestTab.IsItemVisible(itemRect))
					{
						receivedRequestGameObjectList[i].DisplayHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
						receivedRequestGameObjectList[i].EnableCollider(true);
					}
					else
					{
						receivedRequestGameObjectList[i].DisplayDefaultHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
						receivedRequestGameObjectList[i].EnableCollider(false);
					}
				}
			}
			for (int j = 0; j < sentRequestGameObjectList.Count; j++)
			{
				RectTransform itemRect = sentRequestGameObjectList[j].GetComponent<RectTransform>();
				if (!(itemRect == null))
				{
					if (pDSUGUIViewportHelperRequestTab.IsItemVisible(itemRect))
					{
						sentRequestGameObjectList[j].DisplayHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
						sentRequestGameObjectList[j].EnableCollider(true);
					}
					else
					{
						sentRequestGameObjectList[j].DisplayDefaultHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
						sentRequestGameObjectList[j].EnableCollider(false);
					}
				}
			}
		}

		/// <summary>
		/// Clearing the handle lets a later call tell that no check is pending.
		/// </summary>
		private void StopDetermineRowsShouldShowIconCoroutine()
		{
			if (determineVisibleItemCoroutine != null)
			{
				StopCoroutine(determineVisibleItemCoroutine);
				determineVisibleItemCoroutine = null;
			}
		}

		/// <summary>
		/// Swaps the top button bar for the search bar and places the search-bar close button
		/// outside, if the panel view is assigned.
		/// </summary>
		public void OnSearchButtonPress()
		{
			addressBookContactListView.EnableTopButtonBar(false);
			addressBookContactListView.EnableSearchbar(true);
			if (null != pdsPanelAddressBookView)
			{
				pdsPanelAddressBookView.ShowSearchBarCloseButton(PDSPanelAddressBookView.SearchBarCloseButton.Outside);
			}
		}

		public void EnableTopButtonBar()
		{
			addressBookContactListView.EnableTopButtonBar(true);
		}

		public void OnStatusOptionsButtonPress()
		{
			if (addressBookContactListView.IsStatusOptionsMenuOpened())
			{
				addressBookContactListView.DisableStatusOptionsMenu();
			}
			else
			{
				addressBookContactListView.EnableStatusOptionsMenu();
			}
		}

		/// <summary>
		/// The new order is not applied here. It takes effect when UpdateFriendListUI next rebuilds
		/// after the data manager's retrieval.
		/// </summary>
		public void OnOptionMenuStatusPress()
		{
			Debug.Log("[AddressBookContactListController][OnOptionMenuStatusPress]");
			addressBookContactListView.DisableStatusOptionsMenu();
			currentSortMenuOptionsActiveItem = sortMenuOptionsActiveItem.Status;
			addressBookContactListView.SetSelectedOptionItemText(currentSortMenuOptionsActiveItem);
			VRMeetingAddressBookDataManager.instance.RetrieveFriendList();
		}

		/// <summary>
		/// Same as OnOptionMenuStatusPress, with Name as the sort order.
		/// </summary>
		public void OnOptionMenuNamePress()
		{
			Debug.Log("[AddressBookContactListController][OnOptionMenuNamePress]");
			addressBookContactListView.DisableStatusOptionsMenu();
			currentSortMenuOptionsActiveItem = sortMenuOptionsActiveItem.Name;
			addressBookContactListView.SetSelectedOptionItemText(currentSortMenuOptionsActiveItem);
			VRMeetingAddressBookDataManager.instance.RetrieveFriendList();
		}

		/// <summary>
		/// Stops only an earlier sort; a friend-list build that is already running continues until
		/// a new GenerateFriendList call replaces it.
		/// </summary>
		public void SortByStatus(List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
		{
			Debug.Log("[AddressBookContactListController][SortByStatus]");
			if (generateSortedFriendListCoroutine != null)
			{
				StopCoroutine(generateSortedFriendListCoroutine);
			}
			generateSortedFriendListCoroutine = DoGenerateFriendListSortByOnlineStatusCoroutine(friends, completedCallback);
			StartCoroutine(generateSortedFriendListCoroutine);
		}

		public void SortByName(List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
		{
			Debug.Log("[AddressBookContactListController][SortByName]");
			if (generateSortedFriendListCoroutine != null)
			{
				StopCoroutine(generateSortedFriendListCoroutine);
			}
			generateSortedFriendListCoroutine = DoGenerateFriendListSortByNameCoroutine(friends, completedCallback);
			StartCoroutine(generateSortedFriendListCoroutine);
		}

		/// <summary>
		/// Waits one frame, then sorts in place by Name with string.CompareTo, which is
		/// culture-sensitive.
		/// </summary>
		private IEnumerator DoGenerateFriendListSortByNameCoroutine(List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
		{
			yield return null;
			friends.Sort((IUserRelationship x, IUserRelationship y) => x.Name.CompareTo(y.Name));
			completedCallback?.Invoke(friends);
		}

		/// <summary>
		/// Friends with a null or non-"online" status go to the offline group in their original
		/// order, and online friends are sorted by OnlineLocation. For example, A(off), B(on, "y"),
		/// C(on, "x"), D(off) becomes C, B, A, D.
		/// </summary>
		private IEnumerator DoGenerateFriendListSortByOnlineStatusCoroutine(List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
		{
			yield return null;
			List<IUserRelationship> onlineFriends = new List<IUserRelationship>();
			List<IUserRelationship> offlineFriends = new List<IUserRelationship>();
			foreach (IUserRelationship friend in friends)
			{
				if (friend.OnlineStatus != null && friend.OnlineStatus.Equals(ONLINE_STATUS_ONLINE))
				{
					onlineFriends.Add(friend);
				}
				else
				{
					offlineFriends.Add(friend);
				}
			}
			onlineFriends.Sort((IUserRelationship x, IUserRelationship y) => x.OnlineLocation.CompareTo(y.OnlineLocation));
			friends.Clear();
			friends.AddRange(onlineFriends);
			friends.AddRange(offlineFriends);
			completedCallback?.Invoke(friends);
		}

		/// <summary>
		/// Simulates a press on the first row so the detail area shows that friend after every
		/// rebuild.
		/// </summary>
		private void setDefaultSelectedFriend()
		{
			if (friendGameObjectList != null && friendGameObjectList.Count > 0)
			{
				friendGameObjectList[0].OnUserPressed();
				addressBookContactListView.setScrollBarValue(1.2f);
			}
		}

		/// <summary>
		/// Stops an earlier filter so a stale keyword cannot deliver results after a newer search.
		/// </summary>
		public void FilterFriendsByKeyword(string keyword, List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
		{
			Debug.Log("[AddressBookContactListController][FilterFriendsByKeyword]: " + keyword);
			if (generateFilterFriendListByKeywordCoroutine != null)
			{
				StopCoroutine(generateFilterFriendListByKeywordCoroutine);
			}
			generateFilterFriendListByKeywordCoroutine = DoGenerateFriendListFilterByKeywordCoroutine(keyword, friends, completedCallback);
			StartCoroutine(generateFilterFriendListByKeywordCoroutine);
		}

		/// <summary>
		/// Keeps friends whose Name or PreferredUsername contains the keyword after ToLower on both
		/// sides. When opened from FavoriteList, the friend must also have Favorite status. The
		/// matches are sorted by name and written back into the list passed in. For example, "an"
		/// matches "Dana" and "anya", ordered as anya, Dana.
		/// </summary>
		private IEnumerator DoGenerateFriendListFilterByKeywordCoroutine(string keyword, List<IUserRelationship> friends, Action<List<IUserRelationship>> completedCallback)
		{
			yield return null;
			List<IUserRelationship> matchedFriends = new List<IUserRelationship>();
			foreach (IUserRelationship friend in friends)
			{
				if ((PDSPanelAddressBookController.ActiveTab.FavoriteList != callerTab || friend.Status.Equals(FriendshipStatus.Favorite)) && (friend.Name.ToLower().Contains(keyword.ToLower()) || friend.PreferredUsername.ToLower().Contains(keyword.ToLower())))
				{
					matchedFriends.Add(friend);
				}
			}
			matchedFriends.Sort((IUserRelationship x, IUserRelationship y) => x.Name.CompareTo(y.Name));
			friends.Clear();
			friends.AddRange(matchedFriends);
			completedCallback?.Invoke(friends);
		}
	}
}
