/*
 * Runs the search tab of an address book panel. It turns a keyword and a filter choice into paged
 * requests on VRMeetingAddressBookDataManager.instance, then builds contact rows one per frame in
 * coroutines and keeps a list of rows for each section. Search clears every section and its paging
 * counters before asking for the first page, and SearchMore asks for further pages with the stored
 * keyword. The Nearby filter builds the list from the users online in the room instead, and room
 * join and leave events keep that list current. Three busy flags gate SearchMore and
 * OnGenerateListCompleted, which hides the loading UI only when no request is in flight. After
 * each rebuild a delayed coroutine gives head icons and colliders only to the rows inside the
 * viewport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using VRMeeting.AddressBook;
using VRMeeting.PDS;
using VRMeeting.SyncUiObj;
using VRMeeting.Users;
using VRMeeting.Events.Multiplayer;
using UserRelationship = FriendGraph.Model.UserRelationship;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Every serialized reference must be assigned in the inspector; only
    /// listScrollBarBoxColliderSizeHelper is null-checked before use. Rows are matched across
    /// sections and events by preferred username, not by object identity.
    /// </summary>
    public class AddressBookGlobalSearchListController : MonoBehaviour
    {
        /// <summary>
        /// The profile and chat controllers, the list view and the detail view are called directly
        /// with no null checks, so a missing assignment throws at first use.
        /// </summary>
        [SerializeField] private AddressBookDetailAreaProfileController addressBookDetailAreaProfileController;
        [SerializeField] private AddressBookDetailAreaChatController addressBookDetailAreaChatController;
        [SerializeField] private AddressBookGlobalSearchListView addressBookGlobalSearchListView;
        [SerializeField] private AddressBookDetailAreaView addressBookDetailAreaView;
        /// <summary>
        /// Optional: each use checks for null and for activeInHierarchy before resizing the scroll
        /// bar collider to fit the new content height.
        /// </summary>
        [SerializeField] private PDSUGUIScrollBarBoxColliderSizeHelper listScrollBarBoxColliderSizeHelper;
        /// <summary>
        /// These three toggles drive the collapse state of their sections; Awake and
        /// InitGlobalSearchList force them all off.
        /// </summary>
        [SerializeField] private Toggle peopleAroundYouToggle;
        [SerializeField] private Toggle friendToggle;
        [SerializeField] private Toggle suggestionToggle;
        /// <summary>
        /// Decides per row whether its RectTransform lies in the visible part of the scroll area,
        /// which DetermineRowsShouldShowIconCoroutine uses to decide which rows get real head
        /// icons.
        /// </summary>
        [SerializeField] private PDSUGUIViewportHelper pDSUGUIViewportHelper;

        /// <summary>
        /// Set by OnUserSelected and cleared after accept or reject.
        /// OnFriendGraphSentFriendRequestChanged uses it to give the selected row a full SetUser
        /// refresh and the other rows only UpdateUserData.
        /// </summary>
        private IUserRelationship currentSelectedUser = null;

        /// <summary>
        /// Search and SearchMore both refuse keywords shorter than this. For example "a" (length 1)
        /// is rejected and "ab" (length 2) is sent.
        /// </summary>
        private int minSearchCharNumber = 2;
        /// <summary>
        /// Page size for the first request after a new Search.
        /// </summary>
        private int searchNumberPerPage = 9;
        /// <summary>
        /// Page size for each SearchMore request, which adds rows below the existing ones.
        /// </summary>
        private int searchNumberMore = 3;

        /// <summary>
        /// Each list holds the row controllers of one section in display order. The Clear methods
        /// destroy their GameObjects and empty the lists, and the generate coroutines replace a row
        /// in place when the same preferred username arrives again.
        /// </summary>
        private List<AddressBookContactItemController> peopleAroundYouContactItemControllerList = new List<AddressBookContactItemController>();
        private List<AddressBookContactItemController> friendContactItemControllerList = new List<AddressBookContactItemController>();
        private List<AddressBookContactItemController> suggestionContactItemControllerList = new List<AddressBookContactItemController>();
        private List<AddressBookContactItemController> searchUsersContactItemControllerList = new List<AddressBookContactItemController>();

        /// <summary>
        /// Millisecond Unix timestamps stamped onto requests. Only currentSearchUsersRequestTime is
        /// compared against responses, to drop stale ones. currentSearchFriendsRequestTime is also
        /// overwritten by the mutual friend requests in GeneratePeopleAroundYouList and
        /// GenerateSearchUsersList.
        /// </summary>
        private long currentSearchFriendsRequestTime = 0;
        private long currentSearchUnfriendsRequestTime = 0;
        private long currentSearchUsersRequestTime = 0;
        /// <summary>
        /// Paging state for each request kind: the index is the From offset of the next page, and
        /// the total is taken from the first response only. A request stops with "No more data"
        /// once index &gt; 0 and index &gt;= total; for example, with a total of 7 and a first page
        /// of Size 7, the next call sees 7 &gt;= 7 and sends nothing.
        /// </summary>
        private int currentSearchFriendIndex = 0;
        private int currentSearchUnfriendIndex = 0;
        private int currentSearchUsersIndex = 0;
        private int currentSearchFriendTotal = 0;
        private int currentSearchUnfriendTotal = 0;
        private int currentSearchUsersTotal = 0;

        /// <summary>
        /// Handles of the most recently started build coroutines for each section; they are
        /// assigned before StartCoroutine.
        /// </summary>
        private IEnumerator generatePropleAroundYouListCoroutine;
        private IEnumerator generateFriendListCoroutine;
        private IEnumerator generateSuggestionListCoroutine;
        private IEnumerator generateSearchUsersListCoroutine;

        /// <summary>
        /// Mutual friend results matched to the users being built by position: entry i belongs to
        /// user i. Each build coroutine reads them only when the counts match exactly.
        /// </summary>
        private List<UserFriendInfos> usersMutualFriends = new List<UserFriendInfos>();

        private string currentSearchKeyword;
        /// <summary>
        /// Collects users whose OnlineStatus is "online" across the chained requests that the
        /// Online filter issues. It is cleared at the start of each SearchUsers call and by
        /// ClearSearchedUsersContactItems.
        /// </summary>
        private List<IUserRelationship> tmpOnlineUsers = new List<IUserRelationship>();
        /// <summary>
        /// The last user hovered in the suggestion or search list, so that moving the hover to
        /// another user can disable the buttons on the previous row.
        /// </summary>
        private IUser hoverUserItem;
        /// <summary>
        /// Busy flags, one per request kind. SearchMore refuses to run while any is set, and
        /// OnGenerateListCompleted finishes the loading state only when all are clear.
        /// </summary>
        private bool isSearchingFriends = false;
        private bool isSearchingNonFriends = false;
        private bool isSearchingUsers = false;
        /// <summary>
        /// True while keyword results are shown and false while the people-around-you list is
        /// shown. It selects which lists the visibility check walks, and it blocks room join and
        /// leave updates while results are on screen.
        /// </summary>
        private bool isDisplayingSearchResult = false;
        /// <summary>
        /// Header count for the people-around-you section. It is set from the deserialized room
        /// users, then moved up or down by room events, and never goes below 0.
        /// </summary>
        private int peopleAroundYouNumber = 0;

        /// <summary>
        /// Set by each Search and consumed once by OnGenerateListCompleted, so only the first page
        /// of a new search scrolls the list to the top. SearchMore leaves it unchanged.
        /// </summary>
        private bool needToScrollBackToTop = false;
        /// <summary>
        /// OnFilterOptionPressed casts an int into this enum, so the order is the contract with the
        /// UI: 0 All, 1 Online, 2 Friends, 3 Nonfriends, 4 Nearby. Friends and Nonfriends switch
        /// the endpoint that SearchUsers calls. Online filters the SearchUsers results on the
        /// client. Nearby skips the keyword and uses the room.
        /// </summary>
        public enum FilterOption
        {
            All,
            Online,
            Friends,
            Nonfriends,
            Nearby
        }
        /// <summary>
        /// Current filter. It decides the endpoint in SearchUsers, which list OnUserSelected and
        /// OnFavoriteSwitch work on, and whether Search goes to the room.
        /// </summary>
        private FilterOption filterOption = FilterOption.All;

        /// <summary>
        /// Invoked after OnProfileChat raises its chat event; it may be null.
        /// </summary>
        public Action startChatCallback;

        /// <summary>
        /// Starts all section toggles off so no section opens expanded before the first search.
        /// </summary>
        private void Awake()
        {
            peopleAroundYouToggle.isOn = false;
            friendToggle.isOn = false;
            suggestionToggle.isOn = false;
        }

        /// <summary>
        /// Refreshes texts and counts before subscribing so the headers are correct when the panel
        /// appears. Each subscription here is matched by a StopListeningEvent in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            ChangeAllLanguage();
            EventBus.StartListeningEvent<VRMeeting.Events.FriendGraph.FriendGraphSentFriendRequestChanged>(OnFriendGraphSentFriendRequestChanged);
            EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        }

        /// <summary>
        /// Removes the same four handlers added in OnEnable and stops any pending visibility check,
        /// so a disabled panel does not react to room or friend graph events.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.FriendGraph.FriendGraphSentFriendRequestChanged>(OnFriendGraphSentFriendRequestChanged);
            EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            StopDetermineShouldShowIconCoroutine();
        }

        /// <summary>
        /// Only a Language change rebuilds the texts; other settings events are ignored.
        /// </summary>
        private void OnLanguageSettingsChanged(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeAllLanguage();
            }
        }

        /// <summary>
        /// After ChangeLanguage the counts are set again from live state: the friend and suggestion
        /// counts come from their row lists, and the people-around-you count comes from the stored
        /// number.
        /// </summary>
        private void ChangeAllLanguage()
        {
            addressBookGlobalSearchListView.ChangeLanguage();
            addressBookGlobalSearchListView.SetSuggestionNumber(suggestionContactItemControllerList.Count);
            addressBookGlobalSearchListView.SetFriendNumber(friendContactItemControllerList.Count);
            addressBookGlobalSearchListView.SetPeopleAroundYouNumber(peopleAroundYouNumber);
        }

        /// <summary>
        /// Returns the tab to its blank state with the search hint shown. The Clear calls also
        /// reset every paging index and total to 0, so the next request starts at From 0. The
        /// filter returns to All, and the detail area shows the empty profile for the Search tab.
        /// </summary>
        public void InitGlobalSearchList()
        {
            addressBookGlobalSearchListView.EnableSearchUsersEmptyText(false);
            addressBookGlobalSearchListView.EnablePeopleAroundYouListUI(false);
            addressBookGlobalSearchListView.EnableFriendListUI(false);
            addressBookGlobalSearchListView.EnableSuggestionListUI(false);

            ClearPeopleAroundYouContactItems();
            ClearSeachedFriendContactItems();
            ClearSeachedSuggestionContactItems();
            ClearSearchedUsersContactItems();

            this.peopleAroundYouToggle.isOn = false;
            this.friendToggle.isOn = false;
            this.suggestionToggle.isOn = false;

            currentSearchKeyword = "";
            this.isSearchingFriends = false;
            this.isSearchingNonFriends = false;
            this.isSearchingUsers = false;
            isDisplayingSearchResult = false;
            addressBookGlobalSearchListView.EnableSearchHint(true);
            addressBookGlobalSearchListView.SetCurrentFilterOptionText(FilterOption.All);
            addressBookGlobalSearchListView.EnableFilterView(false);
            addressBookGlobalSearchListView.EnableOptionMenu(false);
            filterOption = FilterOption.All;
            addressBookDetailAreaProfileController.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.Search);
        }

        /// <summary>
        /// Shows the result area; OnGenerateListCompleted also calls this once a search finishes.
        /// </summary>
        public void EnableGlobalSearchList()
        {
            addressBookGlobalSearchListView.EnableGlobalSearchUI(true);
        }

        /// <summary>
        /// Hides the result area and cancels the pending visibility check so it does not touch rows
        /// that are now hidden.
        /// </summary>
        public void DisableGlobalSearchList()
        {
            addressBookGlobalSearchListView.EnableGlobalSearchUI(false);
            StopDetermineShouldShowIconCoroutine();
        }

        /// <summary>
        /// Updates search result rows when sent friend requests change. New requests carry their
        /// updated user, so that user is applied directly. Removed requests lack a final status, so
        /// each shown user's profile is fetched first. Only rows in
        /// searchUsersContactItemControllerList are touched, matched by preferred username.
        /// </summary>
        private void OnFriendGraphSentFriendRequestChanged(VRMeeting.Events.FriendGraph.FriendGraphSentFriendRequestChanged theEvent)
        {
            foreach (IUserRelationship user in theEvent.newRequests)
            {
                // Users without a row are skipped silently. The selected user gets SetUser so the
                // detail view is rebuilt; the other rows only get UpdateUserData.
                var item = searchUsersContactItemControllerList.FirstOrDefault(i => i.GetUserPreferredName() == user.PreferredUsername);
                if (item != null)
                {
                    if (currentSelectedUser != null && currentSelectedUser.PreferredUsername == user.PreferredUsername)
                    {
                        item.SetUser(user);
                    }
                    else
                    {
                        item.UpdateUserData(user);
                    }
                }
            }
            foreach (IUserRelationship user in theEvent.removedRequests)
            {
                // Only users that currently have a row trigger a profile request.
                if (searchUsersContactItemControllerList.FirstOrDefault(i => i.GetUserPreferredName() == user.PreferredUsername) == null) continue;
                Debug.Log("[AddressBookGlobalSearchListController][OnFriendGraphSentFriendRequestChanged] Get user profile for removed sent request. User "
                    + SyncStringUtils.GetHideString(user.PreferredUsername, 3)
                    + ", status: " + user.Status);
                // The lambda looks the row up again by the username in the response, because rows
                // may have been cleared or replaced while the request was in flight.
                VRMeetingAddressBookDataManager.instance.GetUserProfile(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    (session, requestTime, response) =>
                    {
                        var item = searchUsersContactItemControllerList.FirstOrDefault(i => i.GetUserPreferredName() == response.PreferredUsername);
                        if (item != null)
                        {
                            if (currentSelectedUser != null && currentSelectedUser.PreferredUsername == response.PreferredUsername)
                            {
                                Debug.Log("[AddressBookGlobalSearchListController][OnFriendGraphSentFriendRequestChanged][OnGetUserProfileCompleted] Set user for current selected user "
                                    + SyncStringUtils.GetHideString(response.PreferredUsername, 3)
                                    + ", status: " + response.Status);
                                item.SetUser(response);
                            }
                            else
                            {
                                Debug.Log("[AddressBookGlobalSearchListController][OnFriendGraphSentFriendRequestChanged][OnGetUserProfileCompleted] Update user "
                                    + SyncStringUtils.GetHideString(response.PreferredUsername, 3)
                                    + ", status: " + response.Status);
                                item.UpdateUserData(response);
                            }
                        }
                        else
                        {
                            // Logged when the row is gone by the time the profile arrives, for
                            // example after a new Search cleared the list.
                            Debug.LogError("[AddressBookGlobalSearchListController][OnFriendGraphSentFriendRequestChanged][OnGetUserProfileCompleted] The removed sent request not in suggestion list.");
                        }
                    }, OnGetUserProfileFailed);
            }
            
            // Only logs; the row keeps its earlier state.
            void OnGetUserProfileFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookGlobalSearchListController][OnFriendGraphSentFriendRequestChanged][OnGetUserProfileFailed] Failed to get last status for removed request.");
            }
        }

        /// <summary>
        /// Called before selection and on every scroll change so an open filter menu never stays
        /// over the list.
        /// </summary>
        public void HideFilterOptions()
        {
            addressBookGlobalSearchListView.EnableOptionMenu(false);
        }

        /// <summary>
        /// Starts a new search. With the Nearby filter the keyword is ignored and the list is
        /// rebuilt from the room. Otherwise a null, empty or too short keyword is only logged,
        /// which leaves the current rows in place. A valid keyword clears all four sections with
        /// their paging state and asks for the first page of searchNumberPerPage rows.
        /// </summary>
        public void Search(string keyword)
        {
            // Consumed by OnGenerateListCompleted to scroll back to the top once this search has
            // finished building.
            needToScrollBackToTop = true;
            // The wide grid is used when the add-friend UI is showing, and the friend filter is
            // hidden in that mode.
            addressBookGlobalSearchListView.EnableWideVersionGridView(PDSPanelAddressBookController.showingAddFriendUI);
            addressBookGlobalSearchListView.EnableFilterFriends(!PDSPanelAddressBookController.showingAddFriendUI);
            if (filterOption == FilterOption.Nearby)
            {
                // Only the people list is cleared here; the other sections keep their rows but the
                // search-users list is hidden. Setting isDisplayingSearchResult to false lets room
                // events update the people list from now on.
                ClearPeopleAroundYouContactItems();
                addressBookGlobalSearchListView.OpenPeopleAroundYouCollapse(true);
                addressBookGlobalSearchListView.EnableSearchUsersList(false);
                isDisplayingSearchResult = false;
                GeneratePeopleAroundYouList(OnGenerateListCompleted);
            }
            else
            {
                addressBookGlobalSearchListView.EnableSearchUsersList(true);
                if (string.IsNullOrEmpty(keyword))
                {
                    Debug.LogError("[AddressBookGlobalSearchListController][Search] Empty keyword.");
                }
                else if (keyword.Length < minSearchCharNumber)
                {
                    Debug.LogError("[AddressBookGlobalSearchListController][Search] Keyword too short.");
                }
                else
                {
                    Debug.Log("[AddressBookGlobalSearchListController][Search] Search.");
                    // Stored so that SearchMore and OnFilterOptionPressed can reuse it.
                    currentSearchKeyword = keyword;
                    // The result area stays hidden behind the loading UI until
                    // OnGenerateListCompleted shows it again.
                    addressBookGlobalSearchListView.EnableGlobalSearchUI(false);
                    addressBookGlobalSearchListView.EnableSearchHint(false);
                    addressBookGlobalSearchListView.EnableListLoadingUI(true);
                    addressBookGlobalSearchListView.EnableFilterView(false);
                    ClearPeopleAroundYouContactItems();
                    ClearSeachedFriendContactItems();
                    ClearSeachedSuggestionContactItems();
                    ClearSearchedUsersContactItems();
                    addressBookGlobalSearchListView.EnablePeopleAroundYouListUI(false);
                    // Set before the request so that room join and leave events stop changing the
                    // people list while results load.
                    isDisplayingSearchResult = true;

                    SearchUsers(currentSearchKeyword, searchNumberPerPage);
                }
            }
        }

        /// <summary>
        /// Loads the next page of the current search with searchNumberMore rows, appended after the
        /// existing rows. For example, after a first page of 9 out of a total of 20 the index is 9,
        /// so this requests From 9 with size 3 and the index moves to 12. It does nothing while any
        /// request is busy or when the stored keyword is not valid.
        /// </summary>
        public void SearchMore()
        {
            if(isSearchingFriends || isSearchingNonFriends || isSearchingUsers)
            {
                Debug.LogError("[AddressBookGlobalSearchListController][SearchMore] Do nothing due to searching currently.");
            }
            else if (string.IsNullOrEmpty(currentSearchKeyword))
            {
                Debug.LogError("[AddressBookGlobalSearchListController][SearchMore] Search keyword is empty.");
            }
            else if (currentSearchKeyword.Length < minSearchCharNumber)
            {
                Debug.LogError("[AddressBookGlobalSearchListController][SearchMore] Search keyword length < " + minSearchCharNumber);
            }
            else
            {
                Debug.Log("[AddressBookGlobalSearchListController][SearchMore] search.");
                SearchUsers(currentSearchKeyword, searchNumberMore);
            }
        }

        /// <summary>
        /// Finishing step shared by every request and build coroutine. It acts only when all three
        /// busy flags are clear, so the last request to finish shows the results. If the user has
        /// left the Search tab, the loading state is left as it is.
        /// </summary>
        private void OnGenerateListCompleted()
        {
            if (!isSearchingFriends && !isSearchingNonFriends && !isSearchingUsers)
            {
                Debug.Log("[AddressBookGlobalSearchListController][OnGenerateListCompleted] Search completed.");
                // The tab check keeps a late response from making the search UI visible while
                // another address book tab is shown.
                if (PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Search)
                {
                    addressBookGlobalSearchListView.EnableGlobalSearchUI(true);
                    addressBookGlobalSearchListView.EnableListLoadingUI(false);
                    if (needToScrollBackToTop)
                    {
                        // Scrolls only once per Search, because the flag is cleared right after.
                        addressBookGlobalSearchListView.ScrollBackToTop();
                        needToScrollBackToTop = false;
                    }
                }
                else
                {
                    Debug.Log("[AddressBookGlobalSearchListController][OnGenerateListCompleted] Do not display search result due to currently not in search tab.");
                }
            }
            else
            {
                Debug.Log("[AddressBookGlobalSearchListController][OnGenerateListCompleted] Still searching.");
            }
        }

        /// <summary>
        /// Paged friend search into the friend section. The total is taken from the first response
        /// only and the index moves by response.Size. For example, a total of 7 with size 9 gives
        /// index 7 after the first page, so the next call stops. The response is not checked
        /// against the request time.
        /// </summary>
        public void SearchFriends(string keyword, int size)
        {
            if (currentSearchFriendIndex > 0 && currentSearchFriendIndex >= currentSearchFriendTotal)
            {
                Debug.LogError("[AddressBookGlobalSearchListController][SearchFriends] No more data. Stop search.");
            }
            else
            {
                // Set before the request so that SearchMore and OnGenerateListCompleted treat
                // friends as pending.
                isSearchingFriends = true;
                currentSearchFriendsRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                VRMeetingAddressBookDataManager.instance.SearchFriendsById(keyword, currentSearchFriendIndex, size, currentSearchFriendsRequestTime,
                    (session, requestTime, response) =>
                    {
                        Debug.Log($"[AddressBookGlobalSearchListController][SearchFriends][OnSearchFriendsCompleted] Total {response.Total}, From {response.From}, Size {response.Size}");
                        if (response.Data != null)
                        {
                            Debug.Log($"[AddressBookGlobalSearchListController][SearchFriends][OnSearchFriendsCompleted] Data count in response: {response.Data.Count}");

                        }
                        // Cleared before the rows are built. The build coroutine yields a frame
                        // before each row, so with a non-empty list its completion callback runs
                        // after this flag is already clear.
                        isSearchingFriends = false;
                        addressBookGlobalSearchListView.SetFriendNumber(response.Total);
                        if (response.Total == 0)
                        {
                            addressBookGlobalSearchListView.OpenFriendCollapse(true);
                            addressBookGlobalSearchListView.EnableFriendsEmptyText();
                            OnGenerateListCompleted();
                        }
                        else
                        {
                            addressBookGlobalSearchListView.DisableFriendsEmptyText();
                            GenerateFriendList(response.Data, OnGenerateListCompleted);
                        }

                        // Only the first page sets the total; later pages keep it even if the
                        // server count changes.
                        if (currentSearchFriendIndex == 0)
                        {
                            currentSearchFriendTotal = response.Total;
                        }

                        currentSearchFriendIndex += response.Size;
                        Debug.Log($"[AddressBookGlobalSearchListController][SearchFriends][OnSearchFriendsCompleted] currentSearchFriendIndex {currentSearchFriendIndex}");
                    }, (session, requestTime, errorResponse) =>
                    {
                        Debug.LogError("[AddressBookGlobalSearchListController][SearchFriends][OnSearchFriendsFailed] " + errorResponse.Msg);
                        isSearchingFriends = false;
                        addressBookGlobalSearchListView.SetFriendNumber(currentSearchFriendTotal);
                        if (friendContactItemControllerList.Count == 0)
                        {
                            addressBookGlobalSearchListView.OpenFriendCollapse(true);
                            addressBookGlobalSearchListView.EnableFriendsEmptyText();
                        }
                        OnGenerateListCompleted();
                    }, service: "vvh");
            }
        }

        /// <summary>
        /// Same paging as SearchFriends, but for users who are not friends; results fill the
        /// suggestion section, whose rows also get accept, reject and hover callbacks.
        /// </summary>
        public void SearchUnfriends(string keyword, int size)
        {
            if (currentSearchUnfriendIndex > 0 && currentSearchUnfriendIndex >= currentSearchUnfriendTotal)
            {
                Debug.LogError("[AddressBookGlobalSearchListController][SearchUnfriends] No more data. Stop search.");
            }
            else
            {
                // Set before the request so that SearchMore and OnGenerateListCompleted see
                // suggestions as pending.
                isSearchingNonFriends = true;
                currentSearchUnfriendsRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                VRMeetingAddressBookDataManager.instance.SearchUnfriends(keyword, currentSearchUnfriendIndex, size, currentSearchUnfriendsRequestTime,
                    (session, requestTime, response) =>
                    {
                        Debug.Log($"[AddressBookGlobalSearchListController][SearchUnfriends][OnSearchUnfriendsCompleted] Total {response.Total}, From {response.From}, Size {response.Size}");
                        if (response.Data != null)
                        {
                            Debug.Log($"[AddressBookGlobalSearchListController][SearchUnfriends][OnSearchUnfriendsCompleted] Data count in response: {response.Data.Count}");
                        }
                        isSearchingNonFriends = false;
                        addressBookGlobalSearchListView.SetSuggestionNumber(response.Total);
                        if (response.Total == 0)
                        {
                            addressBookGlobalSearchListView.OpenSuggestionCollapse(true);
                            addressBookGlobalSearchListView.EnableSuggestionsEmptyText();
                            OnGenerateListCompleted();
                        }
                        else
                        {
                            addressBookGlobalSearchListView.DisableSuggestionsEmptyText();
                            GenerateSuggestionList(response.Data, OnGenerateListCompleted);
                        }

                        // As with friends, only the first page records the total.
                        if (currentSearchUnfriendIndex == 0)
                        {
                            currentSearchUnfriendTotal = response.Total;
                        }

                        currentSearchUnfriendIndex += response.Size;
                        Debug.Log($"[AddressBookGlobalSearchListController][SearchUnfriends][OnSearchUnfriendsCompleted] currentSearchUnfriendIndex {currentSearchUnfriendIndex}");
                    }, (session, requestTime, errorResponse) =>
                    {
                        Debug.LogError("[AddressBookGlobalSearchListController][SearchUnfriends][OnSearchUnfriendsFailed] " + errorResponse.Msg);
                        isSearchingNonFriends = false;
                        addressBookGlobalSearchListView.SetSuggestionNumber(currentSearchUnfriendTotal);
                        if (suggestionContactItemControllerList.Count == 0)
                        {
                            addressBookGlobalSearchListView.OpenSuggestionCollapse(true);
                            addressBookGlobalSearchListView.EnableSuggestionsEmptyText();
                            OnGenerateListCompleted();
                        }
                        OnGenerateListCompleted();
                    }, service: "vvh");
            }
        }

        /// <summary>
        /// Requests one page for the search-users section. The filter picks the endpoint: Friends
        /// and Nonfriends have their own, and All and Online both use SearchUsers. When the end was
        /// reached earlier, nothing is sent and the pending scroll to top is cancelled. Without a
        /// request OnGenerateListCompleted is not called, so the loading state stays as it was.
        /// </summary>
        public void SearchUsers(string keyword, int size)
        {
            if (currentSearchUsersIndex > 0 && currentSearchUsersIndex >= currentSearchUsersTotal)
            {
                Debug.LogError("[AddressBookGlobalSearchListController][SearchUsers] No more data. Stop search.");
                needToScrollBackToTop = false;
            }
            else
            {
                // Cleared per call, not per chained request, so the Online filter can collect
                // across several responses within one call.
                tmpOnlineUsers.Clear();
                isSearchingUsers = true;
                // The same timestamp is reused by every chained Online request, so those responses
                // pass the staleness check in OnSearch.
                currentSearchUsersRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                if (filterOption == FilterOption.Friends)
                {
                    VRMeetingAddressBookDataManager.instance.SearchFriends(keyword, currentSearchUsersIndex, size, currentSearchUsersRequestTime, OnSearch, OnSearchFailed, service: "vvh");
                }
                else if(filterOption == FilterOption.Nonfriends)
                {
                    VRMeetingAddressBookDataManager.instance.SearchUnfriends(keyword, currentSearchUsersIndex, size, currentSearchUsersRequestTime, OnSearch, OnSearchFailed, service: "vvh");
                }
                else
                {
                    VRMeetingAddressBookDataManager.instance.SearchUsers(keyword, currentSearchUsersIndex, size, currentSearchUsersRequestTime, OnSearch, OnSearchFailed, service: "vvh");
                }
            }

            // Handles one page. Responses stamped with an older time are dropped, so a new search
            // or filter change makes earlier replies inert. The index moves by response.Size
            // before the branches run, so the Online branch tests and chains from the new offset.
            void OnSearch(FriendGraphSession session, long requestTime, IUsers response)
            {
                if (requestTime != currentSearchUsersRequestTime)
                {
                    return;
                }
                Debug.Log($"[AddressBookGlobalSearchListController][SearchUsers][OnSearchUsersCompleted] Total {response.Total}, From {response.From}, Size {response.Size}");
                if (response.Data != null)
                {
                    Debug.Log($"[AddressBookGlobalSearchListController][SearchUsers][OnSearchUsersCompleted] Data count in response: {response.Data.Count}");
                }
                
                // Only the first response of a search sets the total.
                if (currentSearchUsersIndex == 0)
                {
                    currentSearchUsersTotal = response.Total;
                }

                currentSearchUsersIndex += response.Size;

                // An empty result shows the empty text and the filter view, clears the flag, and
                // ends the loading state at once.
                if (response.Total == 0)
                {
                    addressBookGlobalSearchListView.EnableSearchUsersEmptyText(true);
                    addressBookGlobalSearchListView.EnableFilterView(true);
                    isSearchingUsers = false;
                    OnGenerateListCompleted();

                }
                else if (filterOption == FilterOption.Online)
                {
                    foreach (IUserRelationship user in response.Data)
                    {
                        if (user.OnlineStatus.Equals("online"))
                        {
                            tmpOnlineUsers.Add(user);
                        }
                    }
                    if (tmpOnlineUsers.Count < size)
                    {
                        // Server exhausted: shows whatever online users were found, or the empty
                        // text if none were.
                        if (currentSearchUsersIndex >= currentSearchUsersTotal)
                        {
                            if (tmpOnlineUsers.Count > 0)
                            {
                                addressBookGlobalSearchListView.EnableSearchUsersEmptyText(false);
                                addressBookGlobalSearchListView.EnableFilterView(true);
                                isSearchingUsers = false;
                                GenerateSearchUsersList(tmpOnlineUsers, OnGenerateListCompleted);

                            }
                            else
                            {
                                addressBookGlobalSearchListView.EnableSearchUsersEmptyText(true);
                                addressBookGlobalSearchListView.EnableFilterView(true);
                                isSearchingUsers = false;
                                OnGenerateListCompleted();
                            }
                        }
                        else
                        {
                            // Not enough online users yet: fetches the next page with the same
                            // size and timestamp. This handler runs again and adds to
                            // tmpOnlineUsers.
                            VRMeetingAddressBookDataManager.instance.SearchUsers(keyword, currentSearchUsersIndex, size, currentSearchUsersRequestTime, OnSearch, OnSearchFailed, service: "vvh");
                        }
                        
                    }
                    else
                    {
                        // Too many online users: the list is cut to size and the index is moved
                        // back so the next page starts at the first dropped user.
                        // tmpOnlineUsers[size] is always in the current response, because the
                        // chain continues only while fewer than size users are collected.
                        if (tmpOnlineUsers.Count > size)
                        {
                            // Example with size 3: the first response (From 0, Size 3) has 1
                            // online user, so the index becomes 3 and the request chains. The
                            // second response has all 3 online, giving 4. tmpOnlineUsers[3] sits
                            // at Data index 2, so listLastCount = 3 - 2 = 1, the index goes from 6
                            // to 5, and SearchMore later starts with that user.
                            int listLastCount = response.Size - response.Data.IndexOf(tmpOnlineUsers[size]);
                            tmpOnlineUsers.RemoveRange(size, tmpOnlineUsers.Count - size);
                            currentSearchUsersIndex -= listLastCount;
                        }
                        addressBookGlobalSearchListView.EnableSearchUsersEmptyText(false);
                        addressBookGlobalSearchListView.EnableFilterView(true);
                        isSearchingUsers = false;
                        GenerateSearchUsersList(tmpOnlineUsers, OnGenerateListCompleted);

                    }
                    
                }
                else
                {
                    // All, Friends and Nonfriends show the page as returned.
                    addressBookGlobalSearchListView.EnableSearchUsersEmptyText(false);
                    addressBookGlobalSearchListView.EnableFilterView(true);
                    GenerateSearchUsersList(response.Data, OnGenerateListCompleted);
                    isSearchingUsers = false;
                }
                Debug.Log($"[AddressBookGlobalSearchListController][SearchUsers][OnSearchUsersCompleted] currentSearchUnfriendIndex {currentSearchUnfriendIndex}");
            }

            // Clears the busy flag and shows the empty text only when no search-users rows exist.
            // Otherwise the earlier pages stay on screen and only the loading state ends.
            void OnSearchFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError("[AddressBookGlobalSearchListController][SearchUsers][OnSearchUsersFailed] " + errorResponse.Msg);
                isSearchingUsers = false;
                addressBookGlobalSearchListView.SetSuggestionNumber(currentSearchUnfriendTotal);
                if (searchUsersContactItemControllerList.Count == 0)
                {
                    addressBookGlobalSearchListView.EnableSearchUsersEmptyText(true);
                    addressBookGlobalSearchListView.EnableFilterView(true);
                    OnGenerateListCompleted();
                }
                OnGenerateListCompleted();
            }

        }

        /// <summary>
        /// Fills in each user's friendship status in place. Users whose status is empty or Friend
        /// and whose Iri is in the favorites become Favorite. Any status still empty becomes Friend
        /// or None depending on IsUserMyFriend. A user with an empty status who is not a favorite
        /// but is a friend ends as Friend.
        /// </summary>
        private void UpdateFriendshipStatus(ref List<IUserRelationship> inputList)
        {
            // A copy of the favorites, so removing matches does not change the data manager's
            // list. Each favorite matches at most one user, and later users scan a shorter list.
            List<IUserRelationship> favoriteList = new List<IUserRelationship>(VRMeetingAddressBookDataManager.instance.FavoriteList);
            foreach (IUserRelationship user in inputList)
            {
                if (string.IsNullOrEmpty(user.Status) || user.Status.Equals(FriendshipStatus.Friend))
                {
                    for (int i = 0; i < favoriteList.Count; i++)
                    {
                        if (user.Iri.Equals(favoriteList[i].Iri))
                        {
                            user.Status = FriendshipStatus.Favorite;
                            favoriteList.RemoveAt(i);
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(user.Status))
                {
                    user.Status = VRMeetingAddressBookDataManager.instance.IsUserMyFriend(user.PreferredUsername) ? FriendshipStatus.Friend : FriendshipStatus.None;
                }
            }
        }

        /// <summary>
        /// Builds the people-around-you section from the users online in the room. Each user's
        /// CommunityUserData is deserialized as JSON into a UserRelationship; users with no data or
        /// no preferred username are left out. The rest are sorted by Name, given friendship
        /// statuses and mutual friend icons, then built into rows by a coroutine. The busy flags
        /// are not set on this path.
        /// </summary>
        public void GeneratePeopleAroundYouList(Action completedCallback)
        {
            User[] otherUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;

            // With no one in the room the header shows 0 with the empty text, and
            // OnGenerateListCompleted is called directly rather than completedCallback.
            if (otherUsers == null || otherUsers.Length == 0)
            {
                Debug.Log("[AddressBookGlobalSearchListController][GeneratePeopleAroundYouList] No other user in room");
                peopleAroundYouNumber = 0;
                addressBookGlobalSearchListView.SetPeopleAroundYouNumber(0);
                addressBookGlobalSearchListView.OpenPeopleAroundYouCollapse(true);
                addressBookGlobalSearchListView.EnablePeopleAroundYouEmptyText(true);
                OnGenerateListCompleted();
            }
            else
            {
                Debug.Log($"[AddressBookGlobalSearchListController][GeneratePeopleAroundYouList] {otherUsers.Length} users in room");
                List<IUserRelationship> peoples = new List<IUserRelationship>();
                foreach (User otherUser in otherUsers)
                {
                    if (!string.IsNullOrEmpty(otherUser.CommunityUserData))
                    {
                        UserRelationship userData = JsonConvert.DeserializeObject<UserRelationship>(otherUser.CommunityUserData);
                        if (userData != null)
                        {
                            if (!string.IsNullOrEmpty(userData.PreferredUsername))
                            {
                                peoples.Add(userData);
                            }
                            
                        }
                    }
                }
                Debug.Log($"[AddressBookGlobalSearchListController][GeneratePeopleAroundYouList] {peoples.Count} users share community data.");

                // The header count is the number of users with usable community data, not the room
                // size.
                peopleAroundYouNumber = peoples.Count;
                addressBookGlobalSearchListView.SetPeopleAroundYouNumber(peoples.Count);
                addressBookGlobalSearchListView.OpenPeopleAroundYouCollapse(true);
        
                addressBookGlobalSearchListView.EnablePeopleAroundYouEmptyText(false);

                // Sorted before the mutual friend request so the Iri list, the mutual friend
                // results and the rows all follow the same order.
                peoples = peoples.OrderBy(o => o.Name).ToList();

                UpdateFriendshipStatus(ref peoples);

                List<string> iriList = new List<string>();
                foreach(var item in peoples)
                {
                    iriList.Add(item.Iri);
                }
                // Shares its timestamp field with SearchFriends; the callbacks here do not compare
                // it.
                currentSearchFriendsRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                VRMeetingAddressBookDataManager.instance.RetrieveFriendMutualFriendsWithHeadIconUrl(iriList, service: "vvh", currentSearchFriendsRequestTime,
                    (list) =>
                    {
                        usersMutualFriends = list;
                        generatePropleAroundYouListCoroutine = DoGeneratePeopleAroundYouCoroutine(peoples, completedCallback);
                        StartCoroutine(generatePropleAroundYouListCoroutine);
                    },
                    (response) =>
                    {
                        Debug.LogError("[GeneratePeopleAroundYouList][OnGetMutualFailed] " + response.Msg);
                        usersMutualFriends.Clear();
                        generatePropleAroundYouListCoroutine = DoGeneratePeopleAroundYouCoroutine(peoples, completedCallback);
                        StartCoroutine(generatePropleAroundYouListCoroutine);
                    });
            }
        }

        /// <summary>
        /// Adds one row per frame. Mutual friend icons are taken by position, and only when the
        /// mutual friend list has the same length as peoples. Friends get an online status because
        /// they are in the room. A row with a preferred username already in the list replaces the
        /// old one in place. After the loop it runs the visibility check, the completion callback,
        /// then the collider resize.
        /// </summary>
        private IEnumerator DoGeneratePeopleAroundYouCoroutine(List<IUserRelationship> peoples, Action completedCallback)
        {
            for (int i = 0; i < peoples.Count; i++)
            {
                // Yielding before each row spreads the GameObject creation over frames, and also
                // makes the callback run at least one frame after the caller returns.
                yield return null;
                GameObject tempGameObject = addressBookGlobalSearchListView.AddPeopleAroundYouItem(peoples[i], PDSPanelAddressBookController.showingAddFriendUI);
                if (tempGameObject != null)
                {
                    tempGameObject.name = peoples[i].Name;
                    AddressBookContactItemController tempAddressBookContactItemController = tempGameObject.GetComponent<AddressBookContactItemController>();
                    if (tempAddressBookContactItemController != null)
                    {
                        List<string> tempFriendHeadUrlList = new List<string>();
                        // Pairs usersMutualFriends[i] with peoples[i] only when the counts match,
                        // because the pairing is positional; otherwise the row gets an empty icon
                        // list.
                        if (usersMutualFriends.Count == peoples.Count)
                        {
                            foreach (UserRelationship mutualUser in usersMutualFriends[i].Data)
                            {
                                tempFriendHeadUrlList.Add(mutualUser.HeadIconDataUrl);
                            }
                        }

                        tempAddressBookContactItemController.selectedCallback = OnUserSelected;
                        tempAddressBookContactItemController.SetUser(peoples[i], true, false, currentSearchKeyword, tempFriendHeadUrlList);

                        if (VRMeetingAddressBookDataManager.instance.IsUserMyFriend(peoples[i].PreferredUsername))
                        {
                            Debug.Log("[AddressBookGlobalSearchListController][DoGeneratePeopleAroundYouCoroutine] " 
                                + SyncStringUtils.GetHideString(peoples[i].Name, 3) 
                                + " is my friend. Set online status."); 
                            tempAddressBookContactItemController.SetOnlineStatus(true);
                        }

                        bool isUserItemExisted = false;

                        // Every row with the same username is destroyed and replaced by the new
                        // controller; when none match, the new row is appended.
                        for (int itemIndex = 0; itemIndex < peopleAroundYouContactItemControllerList.Count; itemIndex++)
                        {
                            if (peopleAroundYouContactItemControllerList[itemIndex].GetUserPreferredName() == peoples[i].PreferredUsername)
                            {
                                isUserItemExisted = true;
                                Destroy(peopleAroundYouContactItemControllerList[itemIndex].gameObject);
                                peopleAroundYouContactItemControllerList[itemIndex] = tempAddressBookContactItemController;
                            }
                        }

                        if (!isUserItemExisted)
                        {
                            peopleAroundYouContactItemControllerList.Add(tempAddressBookContactItemController);
                        }
                    }
                }
            }
            // The argument is not read; the call only restarts the delayed visibility check for
            // the new rows.
            DetermineItemsShouldShowIcon(1);
            completedCallback?.Invoke();
            if (listScrollBarBoxColliderSizeHelper != null && listScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                listScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// Starts the friend section build; completedCallback runs after the last row.
        /// </summary>
        public void GenerateFriendList(List<IUserRelationship> friends, Action completedCallback)
        {
            generateFriendListCoroutine = DoGenerateFriendListCoroutine(friends, completedCallback);
            StartCoroutine(generateFriendListCoroutine);
        }

        /// <summary>
        /// Adds one friend row per frame with only a selection callback; no mutual friend icons are
        /// passed. It uses the same replace-or-append rule by username, then the visibility check,
        /// callback and collider resize.
        /// </summary>
        private IEnumerator DoGenerateFriendListCoroutine(List<IUserRelationship> friends, Action completedCallback)
        {
            foreach (IUserRelationship friend in friends)
            {
                yield return null;
                GameObject tempGameObject = addressBookGlobalSearchListView.AddFriendItem(friend);
                if (tempGameObject != null)
                {
                    tempGameObject.name = friend.Name;
                    AddressBookContactItemController tempAddressBookContactItemController = tempGameObject.GetComponent<AddressBookContactItemController>();
                    if (tempAddressBookContactItemController != null)
                    {
                        tempAddressBookContactItemController.selectedCallback = OnUserSelected;
                        tempAddressBookContactItemController.SetUser(friend, true, false, currentSearchKeyword);
                        bool isUserItemExisted = false;

                        for (int i = 0; i < friendContactItemControllerList.Count; i++)
                        {
                            if (friendContactItemControllerList[i].GetUserPreferredName() == friend.PreferredUsername)
                            {
                                isUserItemExisted = true;
                                Destroy(friendContactItemControllerList[i].gameObject);
                                friendContactItemControllerList[i] = tempAddressBookContactItemController;
                            }
                        }

                        if (!isUserItemExisted)
                        {
                            friendContactItemControllerList.Add(tempAddressBookContactItemController);
                        }
                    }
                }
            }
            DetermineItemsShouldShowIcon(1);
            completedCallback?.Invoke();
            if (listScrollBarBoxColliderSizeHelper != null && listScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                listScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// Starts the suggestion section build; completedCallback runs after the last row.
        /// </summary>
        public void GenerateSuggestionList(List<IUserRelationship> unfriends, Action completedCallback)
        {
            generateSuggestionListCoroutine = DoGenerateSuggestionListCoroutine(unfriends, completedCallback);
            StartCoroutine(generateSuggestionListCoroutine);
        }

        /// <summary>
        /// Suggestion rows also get accept and reject handlers for received friend requests, plus a
        /// hover handler that keeps only one row's buttons active.
        /// </summary>
        private IEnumerator DoGenerateSuggestionListCoroutine(List<IUserRelationship> suggestions, Action completedCallback)
        {
            foreach (IUserRelationship suggestion in suggestions)
            {
                yield return null;
                GameObject tempGameObject = addressBookGlobalSearchListView.AddSuggestionItem(suggestion);
                if (tempGameObject != null)
                {
                    tempGameObject.name = suggestion.Name;
                    AddressBookContactItemController tempAddressBookContactItemController = tempGameObject.GetComponent<AddressBookContactItemController>();
                    if (tempAddressBookContactItemController != null)
                    {
                        tempAddressBookContactItemController.acceptCallback = OnAcceptReceivedAddFriendRequestPress;
                        tempAddressBookContactItemController.rejectCallback = OnRejectReceivedAddFriendRequestPress;
                        tempAddressBookContactItemController.selectedCallback = OnUserSelected;
                        tempAddressBookContactItemController.hoverInCallback = OnSuggestionContactItemHoverIn;
                        tempAddressBookContactItemController.SetUser(suggestion, true, false, currentSearchKeyword);
                        bool isUserItemExisted = false;

                        for (int i = 0; i < suggestionContactItemControllerList.Count; i++)
                        {
                            if (suggestionContactItemControllerList[i].GetUserPreferredName() == suggestion.PreferredUsername)
                            {
                                isUserItemExisted = true;
                                Destroy(suggestionContactItemControllerList[i].gameObject);
                                suggestionContactItemControllerList[i] = tempAddressBookContactItemController;
                            }
                        }

                        if (!isUserItemExisted)
                        {
                            suggestionContactItemControllerList.Add(tempAddressBookContactItemController);
                        }
                    }
                }
            }
            DetermineItemsShouldShowIcon(1);
            completedCallback?.Invoke();
            if (listScrollBarBoxColliderSizeHelper != null && listScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                listScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// Fills in friendship statuses, then asks for mutual friends of every user, in list order,
        /// before building rows. The build starts whether the mutual friend request succeeds or
        /// fails.
        /// </summary>
        public void GenerateSearchUsersList(List<IUserRelationship> users, Action completedCallback)
        {
            UpdateFriendshipStatus(ref users);

            List<string> iriList = new List<string>();
            foreach (IUserRelationship user in users)
            {
                iriList.Add(user.Iri);
            }
            
            // Overwrites the shared friend request timestamp; the callbacks here do not compare
            // it.
            currentSearchFriendsRequestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            VRMeetingAddressBookDataManager.instance.RetrieveFriendMutualFriendsWithHeadIconUrl(iriList, service: "vvh", currentSearchFriendsRequestTime,
                (list) =>
                {
                    usersMutualFriends = list;
                    generateSearchUsersListCoroutine = DoGenerateSearchUsersListCoroutine(users, completedCallback);
                    StartCoroutine(generateSearchUsersListCoroutine);
                },
                (response) =>
                {
                    Debug.LogError("[GenerateSearchUsersList][OnGetMutualFailed] " + response.Msg);
                    usersMutualFriends.Clear();
                    generateSearchUsersListCoroutine = DoGenerateSearchUsersListCoroutine(users, completedCallback);
                    StartCoroutine(generateSearchUsersListCoroutine);
                });
        }

        /// <summary>
        /// Adds one search result row per frame with mutual friend icons, accept, reject, select
        /// and hover handlers, and an online state taken from OnlineStatus. Rows whose username is
        /// already listed are replaced in place; the others are appended below the earlier pages.
        /// </summary>
        private IEnumerator DoGenerateSearchUsersListCoroutine(List<IUserRelationship> users, Action completedCallback)
        {
            for (int i = 0; i < users.Count; i++)
            {
                yield return null;

                GameObject tempGameObject = addressBookGlobalSearchListView.AddSearchUsersItem(users[i], PDSPanelAddressBookController.showingAddFriendUI);
                if (tempGameObject != null)
                {
                    tempGameObject.name = users[i].Name;
                    AddressBookContactItemController tempAddressBookContactItemController = tempGameObject.GetComponent<AddressBookContactItemController>();
                    if (tempAddressBookContactItemController != null)
                    {
                        List<string> tempFriendHeadUrlList = new List<string>();
                        // Positional pairing of users and mutual friends, used only when both
                        // lists have the same length.
                        if(usersMutualFriends.Count == users.Count)
                        {
                            foreach (UserRelationship mutualUser in usersMutualFriends[i].Data)
                            {
                                tempFriendHeadUrlList.Add(mutualUser.HeadIconDataUrl);
                            }
                        }
                        
                        tempAddressBookContactItemController.acceptCallback = OnAcceptReceivedAddFriendRequestPress;
                        tempAddressBookContactItemController.rejectCallback = OnRejectReceivedAddFriendRequestPress;
                        tempAddressBookContactItemController.selectedCallback = OnUserSelected;
                        tempAddressBookContactItemController.hoverInCallback = OnSearchUsersContactItemHoverIn;
                        tempAddressBookContactItemController.SetUser(users[i], true, false, currentSearchKeyword, tempFriendHeadUrlList);

                        // An exact match with "online" marks the row online; any other value marks
                        // it offline.
                        if (users[i].OnlineStatus.Equals("online"))
                        {
                            tempAddressBookContactItemController.SetOnlineStatus(true);
                        }
                        else
                        {
                            tempAddressBookContactItemController.SetOnlineStatus(false);
                        }

                        bool isUserItemExisted = false;

                        for (int itemIndex = 0; itemIndex < searchUsersContactItemControllerList.Count; itemIndex++)
                        {
                            if (searchUsersContactItemControllerList[itemIndex].GetUserPreferredName() == users[i].PreferredUsername)
                            {
                                isUserItemExisted = true;
                                Destroy(searchUsersContactItemControllerList[itemIndex].gameObject);
                                searchUsersContactItemControllerList[itemIndex] = tempAddressBookContactItemController;
                            }
                                
                        }

                        if (!isUserItemExisted)
                        {
                            searchUsersContactItemControllerList.Add(tempAddressBookContactItemController);
                        }
                    }
                }
            }
            // The argument is not read; the call restarts the delayed visibility check.
            DetermineItemsShouldShowIcon(1);
            completedCallback?.Invoke();
            if (listScrollBarBoxColliderSizeHelper != null && listScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                listScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// Destroys the row GameObjects and empties the list. There is no paging state for this
        /// section, so the header count is left to the caller.
        /// </summary>
        private void ClearPeopleAroundYouContactItems()
        {
            foreach (AddressBookContactItemController contactItem in peopleAroundYouContactItemControllerList)
            {
                Destroy(contactItem.gameObject);
            }
            peopleAroundYouContactItemControllerList.Clear();
        }

        /// <summary>
        /// Also resets the friend index and total so the next SearchFriends starts at From 0 and
        /// reads the total again.
        /// </summary>
        private void ClearSeachedFriendContactItems()
        {
            foreach (AddressBookContactItemController contactItem in friendContactItemControllerList)
            {
                Destroy(contactItem.gameObject);
            }
            friendContactItemControllerList.Clear();
            currentSearchFriendIndex = 0;
            currentSearchFriendTotal = 0;
        }

        /// <summary>
        /// Also resets the suggestion paging so the next SearchUnfriends starts at From 0.
        /// </summary>
        private void ClearSeachedSuggestionContactItems()
        {
            foreach (AddressBookContactItemController contactItem in suggestionContactItemControllerList)
            {
                Destroy(contactItem.gameObject);
            }
            suggestionContactItemControllerList.Clear();
            currentSearchUnfriendIndex = 0;
            currentSearchUnfriendTotal = 0;
        }

        /// <summary>
        /// Also resets the search-users paging and discards any online users collected for a
        /// chained Online request.
        /// </summary>
        private void ClearSearchedUsersContactItems()
        {
            foreach (AddressBookContactItemController contactItem in searchUsersContactItemControllerList)
            {
                Destroy(contactItem.gameObject);
            }
            searchUsersContactItemControllerList.Clear();
            currentSearchUsersIndex = 0;
            currentSearchUsersTotal = 0;
            tmpOnlineUsers.Clear();
        }

        /// <summary>
        /// Shows the chosen user in the detail area and rewires every profile callback to this
        /// controller on each selection. Only rows in the section on screen are highlighted: the
        /// people list for Nearby, the search-users list otherwise. The matching row also has its
        /// online and location refreshed with the value 0.3f.
        /// </summary>
        private void OnUserSelected(IUserRelationship user)
        {
            Debug.Log("[AddressBookGlobalSearchListController][OnUserSelected] Select user " + SyncStringUtils.GetHideString(user.PreferredUsername, 3));

            HideFilterOptions();
            // Kept so that later friend request changes can refresh this user's row with SetUser.
            currentSelectedUser = user;
            addressBookDetailAreaProfileController.SetUser(PDSPanelAddressBookController.ActiveTab.Search, currentSelectedUser);
            addressBookDetailAreaProfileController.acceptFriendRequestCallback = OnProfileAcceptAddFriendRequest;
            addressBookDetailAreaProfileController.enterFriendHomeCallback = OnEnterFriendHome;
            addressBookDetailAreaProfileController.inviteFriendToMyHomeCallback = OnInviteFriendToMyHome;
            addressBookDetailAreaProfileController.sendFriendRequestCallback = OnProfileSendFriendRequest;
            addressBookDetailAreaProfileController.viewMoreCallback = OnUserProfileViewMoreCallback;
            addressBookDetailAreaProfileController.chatCallback = OnProfileChat;
            addressBookDetailAreaProfileController.favoriteSwitchCallback = OnFavoriteSwitch;
            if (filterOption == FilterOption.Nearby)
            {
                if (peopleAroundYouContactItemControllerList != null)
                {
                    for (int i = 0; i < peopleAroundYouContactItemControllerList.Count; i++)
                    {
                        // Every row whose username does not match is unhighlighted, so only one
                        // row shows the selected background.
                        if (!peopleAroundYouContactItemControllerList[i].GetUserPreferredName().Equals(user.PreferredUsername))
                        {
                            peopleAroundYouContactItemControllerList[i].gameObject.GetComponent<AddressBookContactItemController>().ShowSelectedBackground(false);
                        }
                        else
                        {
                            peopleAroundYouContactItemControllerList[i].gameObject.GetComponent<AddressBookContactItemController>().ShowSelectedBackground(true);
                            peopleAroundYouContactItemControllerList[i].gameObject.GetComponent<AddressBookContactItemController>().RefreshUserOnlineAndLocation(0.3f);
                        }
                    }
                }
            }
            else
            {
                if (searchUsersContactItemControllerList != null)
                {
                    for (int i = 0; i < searchUsersContactItemControllerList.Count; i++)
                    {
                        if (!searchUsersContactItemControllerList[i].GetUserPreferredName().Equals(user.PreferredUsername))
                        {
                            searchUsersContactItemControllerList[i].gameObject.GetComponent<AddressBookContactItemController>().ShowSelectedBackground(false);
                        }
                        else
                        {
                            searchUsersContactItemControllerList[i].gameObject.GetComponent<AddressBookContactItemController>().ShowSelectedBackground(true);
                            searchUsersContactItemControllerList[i].gameObject.GetComponent<AddressBookContactItemController>().RefreshUserOnlineAndLocation(0.3f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the friendship icon on the first row in the visible section whose username
        /// matches, then stops. Rows in the other sections are not updated.
        /// </summary>
        private void OnFavoriteSwitch(IUserRelationship userNeedUpdate)
        {
            List <AddressBookContactItemController> tempContactItemControllerList = new List<AddressBookContactItemController>();
            if (filterOption == FilterOption.Nearby)
            {
                tempContactItemControllerList = peopleAroundYouContactItemControllerList;
            }
            else
            {
                tempContactItemControllerList = searchUsersContactItemControllerList;
            }
            foreach (AddressBookContactItemController addressBookContactItemController in tempContactItemControllerList)
            {
                if (addressBookContactItemController.GetUserPreferredName().Equals(userNeedUpdate.PreferredUsername))
                {
                    addressBookContactItemController.RefreshFriendshipIcon(userNeedUpdate.Status);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows the accept result UI, sends the accept request and clears the selection right
        /// away, whatever the outcome. The result UI's completion callback returns the detail area
        /// to the empty profile.
        /// </summary>
        private void OnAcceptReceivedAddFriendRequestPress(IUserRelationship user)
        {
            addressBookDetailAreaView.EnableAcceptFriendRequestResultUI(OnAcceptReceivedAddFriendRequestResultUIComplete);
            AcceptFriendRequest(user);
            currentSelectedUser = null;
        }

        private void OnAcceptReceivedAddFriendRequestResultUIComplete()
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.Search);
        }

        /// <summary>
        /// Same flow as accept: result UI, reject request, selection cleared at once.
        /// </summary>
        private void OnRejectReceivedAddFriendRequestPress(IUserRelationship user)
        {
            addressBookDetailAreaView.EnableRejectFriendRequestResultUI(OnRejectReceivedAddFriendRequestResultUIComplete);
            RejectFriendRequest(user);
            currentSelectedUser = null;
        }

        private void OnRejectReceivedAddFriendRequestResultUIComplete()
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab.Search);
        }

        /// <summary>
        /// Assigned as a profile callback in OnUserSelected; its body is empty, so pressing that
        /// action has no effect here.
        /// </summary>
        private void OnProfileAcceptAddFriendRequest(IUser user)
        {
        }

        /// <summary>
        /// Assigned as a profile callback in OnUserSelected; its body is empty.
        /// </summary>
        private void OnEnterFriendHome(IUser user)
        {
        }

        /// <summary>
        /// Assigned as a profile callback in OnUserSelected; its body is empty.
        /// </summary>
        private void OnInviteFriendToMyHome(IUser user)
        {
        }

        /// <summary>
        /// Assigned as a profile callback in OnUserSelected; its body is empty.
        /// </summary>
        public void OnProfileSendFriendRequest(IUser user)
        {
        }

        /// <summary>
        /// Raises the chat pressed event for other listeners first, then invokes startChatCallback
        /// if one is set.
        /// </summary>
        public void OnProfileChat(IUserRelationship user)
        {
            Debug.Log("[AddressBookGlobalSearchListController][OnProfileChat]");
            EventBus.TriggerEvent(new PDSPanelAddressBookController.AddressBookUserProfileChatPressed(user));

            startChatCallback?.Invoke();
        }

        public void OnUserProfileViewMoreCallback(IUserRelationship user)
        {
            UnityEngine.Debug.Log($"[OnUserProfileViewMoreCallback] ");
        }

        /// <summary>
        /// Opens or closes the filter option menu; scrolling and selection close it again through
        /// HideFilterOptions.
        /// </summary>
        public void OnFilterButtonPressed(bool open)
        {
            addressBookGlobalSearchListView.EnableOptionMenu(open);
        }

        /// <summary>
        /// Applies the chosen filter and reruns Search with the stored keyword. For example, option
        /// 4 becomes Nearby and rebuilds the room list. Option 1 becomes Online, but if no valid
        /// keyword was searched before, Search only logs an error and the rows stay as they were.
        /// </summary>
        public void OnFilterOptionPressed(int option)
        {
            filterOption = (FilterOption)option;
            addressBookGlobalSearchListView.SetCurrentFilterOptionText(filterOption);
            addressBookGlobalSearchListView.EnableOptionMenu(false);
            Search(currentSearchKeyword);
        }

        public void OnPeopleAroundYouCollapsePress()
        {
        }

        /// <summary>
        /// When the hover moves to a different user, the buttons on the previously hovered
        /// suggestion row are disabled. hoverUserItem is shared with the search list handler, so a
        /// previous hover from that list finds no suggestion row and nothing is disabled.
        /// </summary>
        public void OnSuggestionContactItemHoverIn(IUser user)
        {
            if (hoverUserItem != null && hoverUserItem.PreferredUsername != user.PreferredUsername)
            {
                var item = suggestionContactItemControllerList.FirstOrDefault(i => i.GetUserPreferredName() == hoverUserItem.PreferredUsername);
                if (item != null)
                {
                    item.DisableButtons();
                }
            }
            hoverUserItem = user;
        }

        /// <summary>
        /// Same as the suggestion handler but for search result rows; the previous row's buttons
        /// are disabled when a different user is hovered.
        /// </summary>
        public void OnSearchUsersContactItemHoverIn(IUser user)
        {
            if (hoverUserItem != null && hoverUserItem.PreferredUsername != user.PreferredUsername)
            {
                var item = searchUsersContactItemControllerList.FirstOrDefault(i => i.GetUserPreferredName() == hoverUserItem.PreferredUsername);
                if (item != null)
                {
                    item.DisableButtons();
                }
            }
            hoverUserItem = user;
        }

        /// <summary>
        /// Flips the friend section open or closed. It does nothing while the section has no rows.
        /// Setting isOn raises the toggle's onValueChanged, and opening restarts the visibility
        /// check because rows that were collapsed can now be in view.
        /// </summary>
        public void OnFriendCollapsePress()
        {
            if (friendToggle == null)
            {
                return;
            }

            if (friendContactItemControllerList.Count == 0)
            {
                Debug.Log("[AddressBookGlobalSearchListController][OnFriendCollapsePress] No items.");
                return;
            }

            friendToggle.isOn = !friendToggle.isOn;

            if (friendToggle.isOn)
            {
                DetermineItemsShouldShowIcon(1);
            }
        }

        /// <summary>
        /// Same collapse logic for the suggestion section: ignored with no rows, and opening
        /// restarts the visibility check.
        /// </summary>
        public void OnSuggestionCollapsePress()
        {
            if (suggestionToggle == null)
            {
                return;
            }

            if (suggestionContactItemControllerList.Count == 0)
            {
                Debug.Log("[AddressBookGlobalSearchListController][OnSuggestionCollapsePress] No items.");
                return;
            }

            suggestionToggle.isOn = !suggestionToggle.isOn;

            if (suggestionToggle.isOn)
            {
                DetermineItemsShouldShowIcon(1);
            }
        }

        public void OnPeopleAroundYouToggleValueChanged(bool isOn)
        {

        }

        /// <summary>
        /// Applies the toggle state to the friend section's collapse in the view.
        /// </summary>
        public void OnFriendToggleValueChanged(bool isOn)
        {
            addressBookGlobalSearchListView.OpenFriendCollapse(isOn);
        }

        /// <summary>
        /// Applies the toggle state to the suggestion section's collapse in the view.
        /// </summary>
        public void OnSuggestionToggleValueChanged(bool isOn)
        {
            addressBookGlobalSearchListView.OpenSuggestionCollapse(isOn);
        }

        /// <summary>
        /// Runs on every scroll change. Values outside 0 to 1, which the scroll rect can report
        /// while overscrolling, are ignored. The value itself is not used by the check, which reads
        /// row positions directly.
        /// </summary>
        public void OnScrollValueChanged(float value)
        {
            HideFilterOptions();

            if (value > 1 || value < 0)
            {
                return;
            }

            DetermineItemsShouldShowIcon(value);
        }

        /// <summary>
        /// The one pending visibility check; only one is ever running.
        /// </summary>
        IEnumerator determineVisibleItemCoroutine;
        private void StopDetermineShouldShowIconCoroutine()
        {
            if (determineVisibleItemCoroutine != null)
            {
                StopCoroutine(determineVisibleItemCoroutine);
                determineVisibleItemCoroutine = null;
            }
        }

        /// <summary>
        /// Restarts the check each time, which debounces it: a stream of scroll events keeps
        /// cancelling the wait, so rows are checked only 0.4 seconds after the last call.
        /// </summary>
        public void DetermineItemsShouldShowIcon(float value)
        {
            StopDetermineShouldShowIconCoroutine();
            determineVisibleItemCoroutine = DetermineRowsShouldShowIconCoroutine();
            StartCoroutine(determineVisibleItemCoroutine);
        }

        /// <summary>
        /// After a 0.4 second wait, walks the rows on screen: the friend, suggestion and
        /// search-users rows while results show, otherwise the people-around-you rows. Rows inside
        /// the viewport get their real head icon and an active collider. Rows outside get the
        /// default icon and no collider, which limits icon loading and pointer hits to visible
        /// rows. Rows without a RectTransform are skipped.
        /// </summary>
        private IEnumerator DetermineRowsShouldShowIconCoroutine()
        {
            yield return new WaitForSeconds(0.4f);
            if (isDisplayingSearchResult)
            {
                for (int i = 0; i < friendContactItemControllerList.Count; i++)
                {
                    RectTransform tempRectTransform = friendContactItemControllerList[i].GetComponent<RectTransform>();
                    if (tempRectTransform == null) continue;
                    if (pDSUGUIViewportHelper.IsItemVisible(tempRectTransform))
                    {
                        friendContactItemControllerList[i].DisplayHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
                        friendContactItemControllerList[i].EnableCollider(true);
                    }
                    else
                    {
                        friendContactItemControllerList[i].DisplayDefaultHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
                        friendContactItemControllerList[i].EnableCollider(false);
                    }
                }

                for (int i = 0; i < suggestionContactItemControllerList.Count; i++)
                {
                    RectTransform tempRectTransform = suggestionContactItemControllerList[i].GetComponent<RectTransform>();
                    if (tempRectTransform == null) continue;
                    if (pDSUGUIViewportHelper.IsItemVisible(tempRectTransform))
                    {
                        suggestionContactItemControllerList[i].DisplayHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
                        suggestionContactItemControllerList[i].EnableCollider(true);
                    }
                    else
                    {
                        suggestionContactItemControllerList[i].DisplayDefaultHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
                        suggestionContactItemControllerList[i].EnableCollider(false);
                    }
                }

                for (int i = 0; i < searchUsersContactItemControllerList.Count; i++)
                {
                    RectTransform tempRectTransform = searchUsersContactItemControllerList[i].GetComponent<RectTransform>();
                    if (tempRectTransform == null) continue;
                    if (pDSUGUIViewportHelper.IsItemVisible(tempRectTransform))
                    {
                        searchUsersContactItemControllerList[i].DisplayHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
                        searchUsersContactItemControllerList[i].EnableCollider(true);
                    }
                    else
                    {
                        searchUsersContactItemControllerList[i].DisplayDefaultHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
                        searchUsersContactItemControllerList[i].EnableCollider(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < peopleAroundYouContactItemControllerList.Count; i++)
                {
                    RectTransform tempRectTransform = peopleAroundYouContactItemControllerList[i].GetComponent<RectTransform>();
                    if (tempRectTransform == null) continue;
                    if (pDSUGUIViewportHelper.IsItemVisible(tempRectTransform))
                    {
                        peopleAroundYouContactItemControllerList[i].DisplayHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
                        peopleAroundYouContactItemControllerList[i].EnableCollider(true);
                    }
                    else
                    {
                        peopleAroundYouContactItemControllerList[i].DisplayDefaultHeadIcon(PDSPanelAddressBookController.showingAddFriendUI);
                        peopleAroundYouContactItemControllerList[i].EnableCollider(false);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a departing user's row from the people-around-you list, but only while that list
        /// is shown on the Search tab. The user is found by deserializing their community data and
        /// matching the preferred username. Only the first match is removed, then the count is
        /// lowered, never below 0.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            Debug.Log("[AddressBookGlobalSearchListController][OnOtherPlayerLeftRoom] " + (theEvent.user != null ? (object)theEvent.user.Profile.Id : "null"));
            if (isDisplayingSearchResult || PDSPanelAddressBookController.CurrentActiveTab != PDSPanelAddressBookController.ActiveTab.Search)
            {
                Debug.Log("[AddressBookGlobalSearchListController][OnOtherPlayerLeftRoom] Current not at people around you list page.");
            }
            else
            {
                // Without the user or its community data there is no username to match, so nothing
                // changes.
                if (theEvent.user == null || theEvent.user.CommunityUserData == null)
                {
                    Debug.LogError("[AddressBookGlobalSearchListController][OnOtherPlayerLeftRoom] Failed to get user.");
                    return;
                }

                UserRelationship userData = JsonConvert.DeserializeObject<UserRelationship>(theEvent.user.CommunityUserData);
                if (userData == null)
                {
                    Debug.LogError("[AddressBookGlobalSearchListController][OnOtherPlayerLeftRoom] Failed to deserialize community data of the user.");
                    return;
                }

                for (int i = 0; i < peopleAroundYouContactItemControllerList.Count; i++)
                {
                    if (peopleAroundYouContactItemControllerList[i].GetUserPreferredName() == userData.PreferredUsername)
                    {
                        Destroy(peopleAroundYouContactItemControllerList[i].gameObject);
                        peopleAroundYouContactItemControllerList.RemoveAt(i);
                        peopleAroundYouNumber--;

                        if (peopleAroundYouNumber < 0)
                        {
                            peopleAroundYouNumber = 0;
                        }

                        // At 0 the section stays open and shows its empty text instead of a blank
                        // area.
                        if (peopleAroundYouNumber == 0)
                        {
                            addressBookGlobalSearchListView.OpenPeopleAroundYouCollapse(true);
                            addressBookGlobalSearchListView.EnablePeopleAroundYouEmptyText(true);
                        }

                        addressBookGlobalSearchListView.SetPeopleAroundYouNumber(peopleAroundYouNumber);
                        
                        // The rows shift up, so visibility is checked again and the scroll
                        // collider is resized.
                        DetermineItemsShouldShowIcon(1);

                        if (listScrollBarBoxColliderSizeHelper != null && listScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
                        {
                            listScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a row for a user who joined the room, but only while the people-around-you list is
        /// shown on the Search tab. The user is looked up by id and their community data is
        /// deserialized as JSON. The count is raised before the row is built, and the new row gets
        /// no mutual friend icons.
        /// </summary>
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[AddressBookGlobalSearchListController][OnOtherPlayerJoinedRoom] " + theEvent.userId);
            if (isDisplayingSearchResult || PDSPanelAddressBookController.CurrentActiveTab != PDSPanelAddressBookController.ActiveTab.Search)
            {
                Debug.Log("[AddressBookGlobalSearchListController][OnOtherPlayerJoinedRoom] Current not at people around you list page.");
            }
            else
            {
                User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(theEvent.userId);
                if (user == null || user.CommunityUserData == null)
                {
                    Debug.LogError("[AddressBookGlobalSearchListController][OnOtherPlayerJoinedRoom] Failed to get user.");
                    return;
                }

                UserRelationship userData = JsonConvert.DeserializeObject<UserRelationship>(user.CommunityUserData);
                if (userData == null)
                {
                    Debug.LogError("[AddressBookGlobalSearchListController][OnOtherPlayerJoinedRoom] Failed to deserialize community data of the user.");
                    return;
                }

                // Going from 0 to 1 hides the empty text that was shown for an empty room.
                if (peopleAroundYouNumber == 0)
                {
                    addressBookGlobalSearchListView.OpenPeopleAroundYouCollapse(true);
                    addressBookGlobalSearchListView.EnablePeopleAroundYouEmptyText(false);
                }
                peopleAroundYouNumber++;
                addressBookGlobalSearchListView.SetPeopleAroundYouNumber(peopleAroundYouNumber);

                GameObject tempGameObject = addressBookGlobalSearchListView.AddPeopleAroundYouItem(userData, PDSPanelAddressBookController.showingAddFriendUI);
                if (tempGameObject != null)
                {
                    tempGameObject.name = userData.Name;
                    AddressBookContactItemController tempAddressBookContactItemController = tempGameObject.GetComponent<AddressBookContactItemController>();
                    if (tempAddressBookContactItemController != null)
                    {
                        tempAddressBookContactItemController.selectedCallback = OnUserSelected;
                        tempAddressBookContactItemController.SetUser(userData, true, false, currentSearchKeyword);

                        // Friends in the room are shown online, as in the full build.
                        if (VRMeetingAddressBookDataManager.instance.IsUserMyFriend(userData.PreferredUsername))
                        {
                            Debug.Log("[AddressBookGlobalSearchListController][OnOtherPlayerJoinedRoom] " + SyncStringUtils.GetHideString(userData.Name, 3) + " is my friend. Set online status.");
                            tempAddressBookContactItemController.SetOnlineStatus(true);
                        }

                        bool isUserItemExisted = false;
                        for (int i = 0; i < peopleAroundYouContactItemControllerList.Count; i++)
                        {
                            if (peopleAroundYouContactItemControllerList[i].GetUserPreferredName() == userData.PreferredUsername)
                            {
                                isUserItemExisted = true;
                                Destroy(peopleAroundYouContactItemControllerList[i].gameObject);
                                peopleAroundYouContactItemControllerList[i] = tempAddressBookContactItemController;
                            }
                        }

                        // A new user goes to the top, both in the list and in the transform
                        // hierarchy, so list order and on-screen order stay the same. A user
                        // already listed is replaced in place.
                        if (!isUserItemExisted)
                        {
                            peopleAroundYouContactItemControllerList.Insert(0, tempAddressBookContactItemController);
                            tempAddressBookContactItemController.transform.SetAsFirstSibling();
                        }

                        DetermineItemsShouldShowIcon(1);
                        if (listScrollBarBoxColliderSizeHelper != null && listScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
                        {
                            listScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the accept request. On success, the matching search-users row gets a new
        /// UserRelationship that keeps only name, username, Iri and head icon, with status Friend.
        /// Rows in the other sections are not changed, and failures are only logged.
        /// </summary>
        private void AcceptFriendRequest(IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.AcceptFriendRequest(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime) =>
                {
                    Debug.Log($"[AddressBookGlobalSearchListController][OnAcceptFriendRequestCompleted] {requestTime}");
                    for (int i = 0; i < searchUsersContactItemControllerList.Count; i++)
                    {
                        if (searchUsersContactItemControllerList[i].GetUserPreferredName() == user.PreferredUsername)
                        {
                            // Only these five fields are carried over, so any other data on the
                            // row's user is dropped by UpdateUserData.
                            UserRelationship tempUpdatedUser = new UserRelationship
                            {
                                Name = user.Name,
                                PreferredUsername = user.PreferredUsername,
                                Iri = user.Iri,
                                Status = FriendshipStatus.Friend,
                                HeadIconDataUrl = user.HeadIconDataUrl
                            };
                            searchUsersContactItemControllerList[i].UpdateUserData(tempUpdatedUser);
                            return;
                        }
                    }
                },
                OnAcceptFriendRequestFailed
            );

            void OnAcceptFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log($"[AddressBookGlobalSearchListController][OnAcceptFriendRequestFailed] {requestTime}");
            }
        }

        /// <summary>
        /// Sends the reject request. On success, the matching search-users row is set to status
        /// None with the same five carried fields. Failures are only logged and the row stays
        /// unchanged.
        /// </summary>
        private void RejectFriendRequest(IUserRelationship user)
        {
            VRMeetingAddressBookDataManager.instance.RejectFriendRequest(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime) =>
                {
                    Debug.Log($"[AddressBookGlobalSearchListController][OnRejectFriendRequestCompleted] {requestTime}");
                    for (int i = 0; i < searchUsersContactItemControllerList.Count; i++)
                    {
                        if (searchUsersContactItemControllerList[i].GetUserPreferredName() == user.PreferredUsername)
                        {
                            UserRelationship tempUpdatedUser = new UserRelationship
                            {
                                Name = user.Name,
                                PreferredUsername = user.PreferredUsername,
                                Iri = user.Iri,
                                Status = FriendshipStatus.None,
                                HeadIconDataUrl = user.HeadIconDataUrl
                            };
                            searchUsersContactItemControllerList[i].UpdateUserData(tempUpdatedUser);
                            return;
                        }
                    }
                },
                OnRejectFriendRequestFailed
            );

            void OnRejectFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log($"[AddressBookGlobalSearchListController][OnRejectFriendRequestFailed] {requestTime}");
            }
        }
    }
}
