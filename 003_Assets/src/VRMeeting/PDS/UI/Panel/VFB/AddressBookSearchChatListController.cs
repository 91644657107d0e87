/*
 * Drives the address book's search panel: a default page of people-around-you and recent searches,
 * and a result page filled by up to four searches (online users in the room, users, group chats,
 * messages). Search clears old results and starts each request that the current FilterOption
 * allows. Each request sets its isSearching flag, and every completion path clears that flag and
 * calls CheckEmptyResult, which moves to SearchResult once no flag is set. Coroutines then add
 * result items one per frame into the view, and a delayed pass turns head icons and colliders on
 * or off by viewport visibility. EnableSearchChatList must run before a search, since it connects
 * the search bar's search and close buttons to this controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Altatro.BusinessCommunity;
using FriendGraph;
using FriendGraph.Business;
using VRMeeting;
using VRMeeting.AddressBook;

#pragma warning disable 0168

namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    /// Keeps one list of spawned item controllers per section and the paging counters for the
    /// current keyword. It stays subscribed to room join and leave events while the component is
    /// enabled.
    /// </summary>
    public class AddressBookSearchChatListController : MonoBehaviour
    {
        /// <summary>
        /// View that this controller drives. It shows or hides the section roots, titles and more
        /// buttons, the empty-search view and the top bar states, and it creates the item
        /// GameObjects.
        /// </summary>
        [SerializeField]
        private AddressBookSearchChatListView addressBookSearchChatListView;
        /// <summary>
        /// After each section's items are built, UpdateBoxColliderSize is called on this helper,
        /// but only if it is assigned and its GameObject is active in the hierarchy.
        /// </summary>
        [SerializeField]
        private VRMeeting.SyncUiObj.PDSUGUIScrollBarBoxColliderSizeHelper searchChatListScrollBarBoxColliderSizeHelper;
        /// <summary>
        /// DetermineRowsShouldShowIconCoroutine asks this helper, for each item's RectTransform,
        /// whether the item is inside the visible viewport.
        /// </summary>
        [SerializeField]
        private VRMeeting.SyncUiObj.PDSUGUIViewportHelper searchChatPDSUGUIViewportHelper;

        /// <summary>
        /// EnableSearchChatList registers the search and close handlers on this bar. Recent-search
        /// picks write the keyword back into its edit box, and closing restores its hint text.
        /// </summary>
        [SerializeField]
        private AddressBookSearchBarController addressBookSearchBarController;

        /// <summary>
        /// The lists own the spawned result rows. The generate coroutines add to them, the
        /// visibility pass reads them, and the Clear methods destroy every GameObject and then
        /// empty the list.
        /// </summary>
        private List<AddressBookContactItemController> abcicPeopleAroundYouList = new List<AddressBookContactItemController>();
        private List<AddressBookContactItemController> abcicUsersList = new List<AddressBookContactItemController>();
        private List<AddressBookContactItemController> abcicGroupsList = new List<AddressBookContactItemController>();
        private List<AddressBookContactItemController> abcicMessagesList = new List<AddressBookContactItemController>();

        /// <summary>
        /// Invoked from OnUserSelected after the EventBus event is raised. The null-conditional
        /// call means no subscriber is needed.
        /// </summary>
        public Action<IBusinessUser> startChatCallback;
        /// <summary>
        /// Invoked from OnChatSelected with the highlight flag the selected item passes. Message
        /// rows set NeedHighlight to true before they are wired.
        /// </summary>
        public Action<IBusinessChat, bool> searchedResultCallback;

        /// <summary>
        /// OnFilterOptionSelected casts a raw int to this enum, so the option index the UI sends
        /// maps by these numeric values. For example, 3 selects Groups and 0 selects All.
        /// </summary>
        public enum FilterOption
        {
            All = 0,
            PeopleAroundYou = 1,
            Users = 2,
            Groups = 3,
            Messages = 4
        }

        /// <summary>
        /// Decides which searches Search starts, the page size, and whether a success handler shows
        /// titles and more buttons (All) or updates the paging counters (any single filter).
        /// </summary>
        private FilterOption currentFilterOption;
        /// <summary>
        /// Sum of the items shown across all sections for the current search. CheckEmptyResult uses
        /// it to choose between the result root and the empty-search view, so it is reset to 0
        /// before every new search.
        /// </summary>
        private int currentSearchResultCount = 0;
        

        /// <summary>
        /// Under All, each server section asks for 2 items and shows its more button when the
        /// reported Total exceeds 2. People-around-you matches are cut to 2 locally.
        /// </summary>
        private const int SEARCH_SIZE_MAX_FOR_FILTER_ALL = 2;
        /// <summary>
        /// Under a single filter the first page asks for 6 items and each SearchMore asks for 3.
        /// With Total 10, the first call fetches offsets 0-5, then SearchMore fetches 6-8 and then
        /// 9, and a further SearchMore stops because 10 &gt;= 10.
        /// </summary>
        private const int SEARCH_SIZE_FIRST_FOR_NOT_FILTER_ALL = 6;
        private const int SEARCH_SIZE_MORE_FOR_NOT_FILTER_ALL = 3;
        /// <summary>
        /// nextSearchIndex is the offset sent to the server searches, and searchResponseTotal is
        /// the last Total a response reported. Only the single-filter success handlers advance
        /// them. Search resets both to 0, so SearchMore does nothing until a single-filter response
        /// arrives, and it never does anything under All.
        /// </summary>
        private int nextSearchIndex = 0;
        private int searchResponseTotal = 0;

        /// <summary>
        /// Search sets Searching, CheckEmptyResult sets SearchResult after the last pending section
        /// finishes, and EnableSearchChatList and the close button set DefaultPage. Room events
        /// refresh the page only in DefaultPage, and the icon pass works only in SearchResult.
        /// </summary>
        private enum State
        {
            DefaultPage,  // enable search chat list -> recent search or who's also an user, recent search selected
            // clear up search bar
            Searching,  // search button pressed -> search bar loading
            SearchResult  // search result done -> show top tool bar
        }

        private State currentState;
        /// <summary>
        /// Handles to the running build coroutines, kept so DisableSearchChatList can stop a
        /// half-built list. Each coroutine sets its own field back to null when it finishes.
        /// </summary>
        private IEnumerator generateResultPropleAroundYouListCoroutine;
        private IEnumerator generateResultUsersListCoroutine;
        private IEnumerator generateResultGroupsListCoroutine;
        private IEnumerator generateResultMessagesListCoroutine;
        /// <summary>
        /// Handle to the pending visibility pass. DetermineItemsShouldShowIcon stops it before
        /// starting a new one, so at most one pass is waiting at a time.
        /// </summary>
        private IEnumerator determineVisibleItemCoroutine;

        /// <summary>
        /// Reused by a filter change and by SearchMore, and passed to each item for highlighting.
        /// The generate coroutines read this field as each item is created, not when the coroutine
        /// starts.
        /// </summary>
        private string currentSearchKeyword = string.Empty;

        /// <summary>
        /// One pending flag per section. Each is set when that section's request starts and cleared
        /// on success, on no result and on failure. CheckEmptyResult acts only when all four are
        /// false, and sections the current filter skips simply stay false.
        /// </summary>
        bool isSearchingPeopleAroundYou = false;
        bool isSearchingUsers = false;
        bool isSearchingGroups = false;
        bool isSearchingMessages = false;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps the room handlers from running
        /// while this component is inactive.
        /// </summary>
        private void OnEnable()
        {
            // Toggle people around you prefab
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        }

        /// <summary>
        /// Entry point when the panel opens. Recent-search history belongs to one account: the
        /// owner key stores the current profile id, and if a different id is stored, all ten
        /// history slots are deleted before the owner is replaced. Then filter, state, keyword and
        /// count are reset, the default page is shown and the search bar is wired.
        /// </summary>
        public void EnableSearchChatList()
        {
            // Reset history
            if (PlayerPrefs.HasKey("VFB_Chat_RecentSearch_Owner"))
            {
                // A stored owner that differs from the signed-in profile id means the history
                // slots belong to another account, so they are wiped.
                if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id.Equals(PlayerPrefs.GetString("VFB_Chat_RecentSearch_Owner")) == false)
                {
                    // Clear old data
                    for (int i = 0; i < 10; i++)
                    {
                        string key = "VFB_Chat_RecentSearch_" + i;
                        if (PlayerPrefs.HasKey(key))
                        {
                            PlayerPrefs.DeleteKey(key);
                        }
                    }
                    PlayerPrefs.SetString("VFB_Chat_RecentSearch_Owner", VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                }
            }
            else
            {
                // With no owner key yet there is no history to clear, so the current id is just
                // recorded.
                PlayerPrefs.SetString("VFB_Chat_RecentSearch_Owner", VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            }

            addressBookSearchChatListView.EnableSearcChathUI(true);

            // Opening always starts from the All filter, with its label updated in the view.
            currentFilterOption = FilterOption.All;
            addressBookSearchChatListView.DisplayCurrentFilterOptionText(currentFilterOption);

            // Back on the default page, the top bar shows its default layout, and the keyword and
            // result count are reset.
            currentState = State.DefaultPage;
            addressBookSearchChatListView.ShowTopBarDefaulatPage();
            currentSearchKeyword = string.Empty;
            currentSearchResultCount = 0;

            // Clear up search root
            addressBookSearchChatListView.ShowSearchResultRoot(false);

            // Show default page, only show people around you or recent search or both
            ShowDefaultPageContent(true);

            // Set search bar
            addressBookSearchBarController.SetSearchBar("STRING_AddressBook2_Search_Hint", OnSearchBarSearchButtonClick, OnSearchBarCloseButtonClick);
        }

        /// <summary>
        /// Closes the panel. Both default-page prefabs are hidden, then all build coroutines and
        /// the visibility pass are stopped before the items are destroyed, so no coroutine adds
        /// rows to a list after it has been emptied.
        /// </summary>
        public void DisableSearchChatList()
        {
            addressBookSearchChatListView.EnableSearcChathUI(false);
            // Hide all
            ShowDefaultPageContent(false);

            if (generateResultPropleAroundYouListCoroutine != null)
            {
                StopCoroutine(generateResultPropleAroundYouListCoroutine);
                generateResultPropleAroundYouListCoroutine = null;
            }
            if (generateResultUsersListCoroutine != null)
            {
                StopCoroutine(generateResultUsersListCoroutine);
                generateResultUsersListCoroutine = null;
            }
            if (generateResultGroupsListCoroutine != null)
            {
                StopCoroutine(generateResultGroupsListCoroutine);
                generateResultGroupsListCoroutine = null;
            }
            if (generateResultMessagesListCoroutine != null)
            {
                StopCoroutine(generateResultMessagesListCoroutine);
                generateResultMessagesListCoroutine = null;
            }

            // Stopping the pending pass first means it won't run over the sections being cleared
            // below.
            StopDetermineShouldShowIconCoroutine();
            // Clear up all
            ClearResultPeopleAround();
            ClearResultUsers();
            ClearResultGroups();
            ClearResultMessages();
        }

        /// <summary>
        /// Search-bar callback. The keyword goes straight to Search, which rejects null or
        /// one-character input.
        /// </summary>
        public void OnSearchBarSearchButtonClick(string keyword)
        {
            Debug.Log("[AddressBookSearchChatListController][OnSearchBarSearchButtonClick] " + keyword);
            Search(keyword);
        }

        /// <summary>
        /// Returns to the default page without touching the stored history. The filter dropdown is
        /// closed, all sections are cleared, the filter goes back to All, the state goes to
        /// DefaultPage, and the bar's hint text is restored.
        /// </summary>
        public void OnSearchBarCloseButtonClick()
        {
            // Back to default page
            Debug.Log("[AddressBookSearchChatListController][OnSearchBarCloseButtonClick]");

            // Clear up filter options
            addressBookSearchChatListView.CloseFilterOption();

            // Clear up search result
            StopDetermineShouldShowIconCoroutine();
            ClearResultPeopleAround();
            ClearResultUsers();
            ClearResultGroups();
            ClearResultMessages();
            // The result root stays hidden until a new search completes in CheckEmptyResult.
            addressBookSearchChatListView.ShowSearchResultRoot(false);

            currentFilterOption = FilterOption.All;
            addressBookSearchChatListView.DisplayCurrentFilterOptionText(currentFilterOption);

            // State
            currentState = State.DefaultPage;
            addressBookSearchChatListView.ShowTopBarDefaulatPage();
            currentSearchKeyword = string.Empty;
            currentSearchResultCount = 0;

            // Show default page
            ShowDefaultPageContent(true);

            // Search bar reset default
            addressBookSearchBarController.SetHintText("STRING_AddressBook2_Search_Hint");
        }

        /// <summary>
        /// Changing the filter reruns Search with the stored keyword. On the default page that
        /// keyword is empty, so Search logs an error and returns, leaving only the new filter label
        /// and value in place.
        /// </summary>
        public void OnFilterOptionSelected(int index)
        {
            // Set current option
            currentFilterOption = (FilterOption)index;
            addressBookSearchChatListView.DisplayCurrentFilterOptionText(currentFilterOption);

            // Close option once it's pressed
            addressBookSearchChatListView.CloseFilterOption();

            // Search again with new filter
            Debug.Log(string.Format("[AddressBookSearchChatListController][OnFilterOptionSelected] filter: {0}", currentFilterOption));
            Search(currentSearchKeyword);
        }

        /// <summary>
        /// A change in who is online can change whether the people-around-you prefab should show,
        /// so the default page is rebuilt, but only while it is the current page.
        /// </summary>
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            if (currentState == State.DefaultPage)
            {
                ShowDefaultPageContent(true);
            }
        }

        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            if (currentState == State.DefaultPage)
            {
                ShowDefaultPageContent(true);
            }
        }

        /// <summary>
        /// Slot 0 existing is taken to mean there is history. Without history, people-around-you is
        /// shown even with nobody online and recent search is hidden. With history,
        /// people-around-you shows only if at least one user is online, and the recent-search
        /// prefab is shown and wired to OnSearchKeywordReceived. When show is false, both are
        /// hidden.
        /// </summary>
        private void ShowDefaultPageContent(bool show)
        {
            if (show)
            {
                // Only slot 0 is checked, not the other nine.
                bool recentSearched = PlayerPrefs.HasKey("VFB_Chat_RecentSearch_" + 0);
                // Get all home users currentlt in room
                VRMeeting.Users.User[] homeUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
                bool matchFound = homeUsers != null && homeUsers.Length > 0;

                // Show what user have searched
                if (recentSearched == false)
                {
                    addressBookSearchChatListView.ShowPeopleAroundYouPrefab(true);
                    addressBookSearchChatListView.ShowRecentSearchPrefab(false);
                    return;
                }
                else
                {
                    addressBookSearchChatListView.ShowPeopleAroundYouPrefab(matchFound);
                    // current home users
                    GameObject go = addressBookSearchChatListView.ShowRecentSearchPrefab(true);
                    if (go != null)
                    {
                        RecentSearchController rsc = go.GetComponent<RecentSearchController>();
                        if (null != rsc)
                        {
                            rsc.recentSearchSelectedCallback = OnSearchKeywordReceived;
                        }

                    }
                }
            }
            else
            {
                addressBookSearchChatListView.ShowPeopleAroundYouPrefab(false);
                addressBookSearchChatListView.ShowRecentSearchPrefab(false);
            }
        }

        /// <summary>
        /// Used by the recent-search prefab. The keyword is written into the bar's edit box first,
        /// so the bar shows what is being searched, and then it is searched.
        /// </summary>
        public void OnSearchKeywordReceived(string keyword)
        {
            Debug.Log("[AddressBookSearchChatListController][OnRecentSearchKeywordPressed] keyword: " + keyword);
            addressBookSearchBarController.SetInputEditBoxText(keyword);
            Search(keyword);
        }

        /// <summary>
        /// Starts a new search. It validates the keyword, records it in history, resets counters
        /// and paging, clears every section, and then starts each request the filter allows. The
        /// requests finish independently through their callbacks.
        /// </summary>
        private void Search(string keyword)
        {
            // A keyword of length 0 or 1, such as "a", is rejected with the state and any current
            // results left as they are. "ab" proceeds.
            if (keyword == null || keyword.Length <= 1)
            {
                Debug.LogError("[AddressBookSearchChatListController][Search] keyword is null or too short");
                return;
            }
            // State
            currentState = State.Searching;
            addressBookSearchChatListView.ShowTopBarSearching();
            currentSearchKeyword = keyword;

            // Update search history
            RecentSearchController.InsertKeywordToRecentSearch(currentSearchKeyword);

            // Reset parameters
            currentSearchResultCount = 0;

            // Reset search text
            addressBookSearchChatListView.SetSearchText(keyword);

            // Clear up all
            ShowDefaultPageContent(false);
            // Every section is cleared and the result and empty views are hidden, so nothing from
            // an earlier keyword stays on screen while the new requests are pending.
            StopDetermineShouldShowIconCoroutine();
            ClearResultPeopleAround();
            ClearResultUsers();
            ClearResultGroups();
            ClearResultMessages();
            addressBookSearchChatListView.ShowSearchResultRoot(false);
            addressBookSearchChatListView.ShowEmptySearch(false);

            // For example, All asks 2 per section and Users alone asks 6.
            int searchSize = currentFilterOption == FilterOption.All ? SEARCH_SIZE_MAX_FOR_FILTER_ALL : SEARCH_SIZE_FIRST_FOR_NOT_FILTER_ALL;
            // Reset next search index
            nextSearchIndex = 0;
            // Reset total search respomse count
            searchResponseTotal = 0;

            // Under All, people-around-you is started first. If the room is empty it finishes one
            // frame later, after the other flags below have been set.
            if (currentFilterOption == FilterOption.All || currentFilterOption == FilterOption.PeopleAroundYou)
            {
                SearchPeopleAroundYou(keyword, searchSize);
            }
            if (currentFilterOption == FilterOption.All || currentFilterOption == FilterOption.Users)
            {
                SearchUsers(keyword, searchSize);
            }
            if (currentFilterOption == FilterOption.All || currentFilterOption == FilterOption.Groups)
            {
                SearchGroups(keyword, searchSize);
            }
            if (currentFilterOption == FilterOption.All || currentFilterOption == FilterOption.Messages)
            {
                SearchMessages(keyword, searchSize);
            }
        }

        /// <summary>
        /// Loads another page for the Users, Groups or Messages filter with the stored keyword and
        /// offset. New rows are appended to the section because nothing is cleared here. All and
        /// PeopleAroundYou fall to the default case and load nothing.
        /// </summary>
        public void SearchMore()
        {
            Debug.Log(string.Format("[AddressBookSearchChatListController][SearchMore] currentFilterOption:{0} currentSearchKeyword:{1}", 
                currentFilterOption, currentSearchKeyword));

            // Under All, searchResponseTotal stays 0 after Search, so the check 0 >= 0 returns
            // here. Under a single filter it returns once the offset reaches the server Total.
            if (nextSearchIndex >= searchResponseTotal)
            {
                Debug.Log("[AddressBookSearchChatListController][SearchMore] No more search result");
                return;
            }

            switch (currentFilterOption)
            {
                case FilterOption.Users:
                    SearchUsers(currentSearchKeyword, SEARCH_SIZE_MORE_FOR_NOT_FILTER_ALL);
                    break;
                case FilterOption.Groups:
                    SearchGroups(currentSearchKeyword, SEARCH_SIZE_MORE_FOR_NOT_FILTER_ALL);
                    break;
                case FilterOption.Messages:
                    SearchMessages(currentSearchKeyword, SEARCH_SIZE_MORE_FOR_NOT_FILTER_ALL);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Searches people currently online in the room locally, not on the server. Online account
        /// ids are mapped to Iris, profiles with avatar icon URLs are fetched for those Iris, and
        /// then profiles are kept only if their Name or Email contains the keyword. This section is
        /// not paged.
        /// </summary>
        private void SearchPeopleAroundYou(string keyword, int searchSize)
        {
            isSearchingPeopleAroundYou = true;

            // Get all home users currentlt in room
            VRMeeting.Users.User[] homeUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;

            // Completion is delayed one frame when the room is empty. Calling CheckEmptyResult
            // right away, before Search has started the other sections, would find every flag
            // false and switch to an empty SearchResult too early.
            if (homeUsers == null || homeUsers.Length == 0)
            {
                Debug.Log("[AddressBookSearchChatListController][SearchPeopleAroundYou] No user in room");
                StartCoroutine(DelayUpdateEmptyResultPeopleAroundYou());
                return;
            }

            Debug.Log(string.Format("[AddressBookSearchChatListController][SearchPeopleAroundYou] {0} users in room", homeUsers.Length));

            // get users info with avatar icon urls
            string[] userIds = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Select(ele => ele.Profile.Id).ToArray();
            // Each UserInfo carries only the Iri looked up from the account id.
            IUser[] users = new IUser[userIds.Length];
            for (int i = 0; i < users.Length; i++)
            {
                users[i] = new FriendGraph.Model.UserInfo()
                {
                    Iri = VRMeetingVFBCommunityManager.instance.GetUserIriByBRARIBEXAccount(userIds[i])
                };
            }

            // Every branch of both callbacks clears isSearchingPeopleAroundYou and calls
            // CheckEmptyResult exactly once.
            VRMeetingVFBCommunityManager.instance.GetUsersInfoListWithAvatarIconUrl(users, "vfb", userProfiles =>
            {
                if (userProfiles != null && userProfiles.Count > 0)
                {
                    Debug.Log(string.Format("[AddressBookSearchChatListController][SearchPeopleAroundYou] GetUsersInfoListWithAvatarIconUrl count: {0}", userProfiles.Count));

                    // Confirm matched result
                    userProfiles.RemoveAll(userProfile => userProfile.Name.IndexOf(keyword, 0, StringComparison.OrdinalIgnoreCase) == -1 &&
                        userProfile.Email.IndexOf(keyword, 0, StringComparison.OrdinalIgnoreCase) == -1);

                    if (userProfiles.Count > 0)
                    {
                        // Under All, matches above 2 are cut to the first 2 and the more button is
                        // shown. For example, 5 matches show 2 and add 2 to the count. Under the
                        // PeopleAroundYou filter all matches are shown.
                        if (currentFilterOption == FilterOption.All)
                        {
                            addressBookSearchChatListView.ShowResultTitlePeopleAroundYou(true);
                            if (userProfiles.Count > SEARCH_SIZE_MAX_FOR_FILTER_ALL)
                            {
                                userProfiles = userProfiles.GetRange(0, SEARCH_SIZE_MAX_FOR_FILTER_ALL);
                                addressBookSearchChatListView.ShowResultMoreBtnPeopleAroundYou(true);
                            }
                        }
                        addressBookSearchChatListView.ShowResultRootPeopleAroundYou(true);
                        // The count is added after the cut, so the empty-state decision counts the
                        // rows actually shown.
                        currentSearchResultCount += userProfiles.Count;
                        // Generate result
                        generateResultPropleAroundYouListCoroutine = DoGeneratePeopleAroundYouCoroutine(userProfiles.Cast<IBusinessUser>().ToList());
                        StartCoroutine(generateResultPropleAroundYouListCoroutine);
                    }
                    else
                    {
                        Debug.Log("[AddressBookSearchChatListController][SearchPeopleAroundYou] No matched result found");
                    }
                    isSearchingPeopleAroundYou = false;
                    CheckEmptyResult();
                }
                else
                {
                    // A null or empty profile list finishes the section with no rows, the same as
                    // no matches.
                    Debug.LogError("[AddressBookSearchChatListController][SearchPeopleAroundYou] GetUsersInfoListWithAvatarIconUrl count is 0");
                    isSearchingPeopleAroundYou = false;
                    CheckEmptyResult();

                }
            }, (errorResponse) =>
            {
                Debug.LogError("[AddressBookSearchChatListController][SearchPeopleAroundYou] GetUsersInfoListWithAvatarIconUrl error: " + errorResponse.Msg);
                isSearchingPeopleAroundYou = false;
                CheckEmptyResult();

            });
        }

        /// <summary>
        /// Adds one row per frame, since the yield comes before each item, to spread instantiation.
        /// Each row is named after the user, given the keyword to highlight, and wired to
        /// OnUserSelected. When all rows exist, a visibility pass is scheduled, the scrollbar
        /// collider is resized, and the handle is nulled so a finished coroutine isn't stopped
        /// later.
        /// </summary>
        private IEnumerator DoGeneratePeopleAroundYouCoroutine(List<IBusinessUser> bussinessUsers)
        {
            foreach (IBusinessUser user in bussinessUsers)
            {
                yield return null;
                GameObject itemGo = addressBookSearchChatListView.AddPeopleAroundYouItem();
                if (null != itemGo)
                {
                    itemGo.name = user.Name;
                    AddressBookContactItemController abcic = itemGo.GetComponent<AddressBookContactItemController>();
                    if (null != abcic)
                    {
                        abcic.SetUser(user, true, false, currentSearchKeyword);
                        abcic.selectedCallback = OnUserSelected;
                        abcicPeopleAroundYouList.Add(abcic);
                    }
                }
            }
            // The visibility pass restarts its 0.4 s wait, so the most recently finished section
            // triggers the pass that runs.
            DetermineItemsShouldShowIcon();
            //Update Scrollbar Collider
            if (searchChatListScrollBarBoxColliderSizeHelper != null && searchChatListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                searchChatListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
            generateResultPropleAroundYouListCoroutine = null;
        }

        /// <summary>
        /// Server user search scoped to the signed-in user's org. Without an org id, it logs and
        /// returns before setting isSearchingUsers, so this section counts as finished and shows
        /// nothing.
        /// </summary>
        private void SearchUsers(string keyword, int searchSize)
        {
            if (VRMeetingDataManager.instance == null ||
                VRMeetingDataManager.instance.UsersData == null ||
                VRMeetingDataManager.instance.UsersData.Me == null || 
                VRMeetingDataManager.instance.UsersData.Me.Profile == null || 
                string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId))
            {
                Debug.LogError("[AddressBookSearchChatListController][SearchUsers] No org id.");
                return;
            }

            isSearchingUsers = true;

            // Sends the keyword, org id, an empty string array, the shared offset, the page size,
            // the current Unix time in milliseconds and "vfb".
            VRMeetingVFBCommunityManager.instance.SearchUsers(keyword, VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId, new string[] { }, nextSearchIndex, searchSize, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime, response) =>
                {
                    Debug.Log(string.Format("[AddressBookSearchChatListController][SearchUsers][OnSearchUsersCompleted] response.Size: {0}", response.Size));

                    // A result needs both a positive Size and at least one Data entry. Either
                    // shortfall finishes the section with no rows.
                    if (response != null && response.Size > 0)
                    {
                        if (response.Data.Count > 0)
                        {
                            // Icon URLs are first taken from the avatar URL manager by Iri. Users
                            // still missing one are fetched in a single batch and then read again.
                            // If the batch fails, results are still shown with whatever URLs they
                            // have.
                            List<string> noIconUrlUserIris = new List<string>();
                            // Get icon url
                            foreach (IBusinessUser user in response.Data)
                            {
                                user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                                if (string.IsNullOrEmpty(user.HeadIconDataUrl))
                                {
                                    noIconUrlUserIris.Add(user.Iri);
                                }
                            }
                            // When every URL is already known, no extra request is made, and
                            // results go straight to the success handler.
                            if (noIconUrlUserIris.Count > 0)
                            {
                                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris,
                                    () =>
                                    {
                                        foreach (IBusinessUser user in response.Data)
                                        {
                                            if (noIconUrlUserIris.Contains(user.Iri))
                                            {
                                                user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                                            }
                                        }
                                        OnSearchUsersSuccessed(response);
                                    },
                                    (errString) =>
                                    {
                                        Debug.LogError("[AddressBookSearchChatListController][SearchUsers][onSearchUsersCompleted] Failed to get head icon urls");
                                        OnSearchUsersSuccessed(response);
                                    });
                            }
                            else
                            {
                                OnSearchUsersSuccessed(response);
                            }
                        }
                        else
                        {
                            Debug.Log("[AddressBookSearchChatListController][SearchUsers][OnSearchUsersCompleted] No result found");
                            isSearchingUsers = false;
                            CheckEmptyResult();
                        }
                    }
                    else
                    {
                        Debug.Log("[AddressBookSearchChatListController][SearchUsers][OnSearchUsersCompleted] No result found");
                        isSearchingUsers = false;
                        CheckEmptyResult();
                    }
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.LogError("[AddressBookSearchChatListController][SearchUsers][onSearchUsersFailed]");
                    isSearchingUsers = false;
                    CheckEmptyResult();
                }, "vfb");
        }

        /// <summary>
        /// Under All, shows the title and shows the more button when the server Total is above 2.
        /// Otherwise it stores Total and advances the offset by the rows received: with Total 8,
        /// the first page of 6 sets the offset to 6, a SearchMore returning 2 sets it to 8, and the
        /// next SearchMore stops.
        /// </summary>
        private void OnSearchUsersSuccessed(IBusinessUsers response)
        {
            if (currentFilterOption == FilterOption.All)
            {
                addressBookSearchChatListView.ShowResultTitleUsers(true);
                if (response.Total > SEARCH_SIZE_MAX_FOR_FILTER_ALL)
                {
                    addressBookSearchChatListView.ShowResultMoreBtnUsers(true);
                }
            }
            else
            {
                // Update parameters for Search More
                searchResponseTotal = response.Total;
                nextSearchIndex += response.Data.Count;
            }
            // Rows appear over the next frames, so CheckEmptyResult relies on this count, not on
            // the item lists.
            currentSearchResultCount += response.Data.Count;
            addressBookSearchChatListView.ShowResultRootUsers(true);
            // Generate result
            generateResultUsersListCoroutine = DoGenerateUsersCoroutine(response.Data);
            StartCoroutine(generateResultUsersListCoroutine);
            // The flag is cleared as soon as the build coroutine starts, not after it finishes.
            isSearchingUsers = false;
            CheckEmptyResult();
        }

        /// <summary>
        /// Same one-row-per-frame build as people-around-you, but for server user results. Each row
        /// is wired to OnUserSelected and added to abcicUsersList.
        /// </summary>
        private IEnumerator DoGenerateUsersCoroutine(List<IBusinessUser> bussinessUsers)
        {
            foreach (IBusinessUser user in bussinessUsers)
            {
                yield return null;
                GameObject itemGo = addressBookSearchChatListView.AddUserItem();
                if (null != itemGo)
                {
                    itemGo.name = user.Name;
                    AddressBookContactItemController abcic = itemGo.GetComponent<AddressBookContactItemController>();
                    if (null != abcic)
                    {
                        abcic.SetUser(user, true, false, currentSearchKeyword);
                        abcic.selectedCallback = OnUserSelected;
                        abcicUsersList.Add(abcic);
                    }
                }
            }
            DetermineItemsShouldShowIcon();
            //Update Scrollbar Collider
            if (searchChatListScrollBarBoxColliderSizeHelper != null && searchChatListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                searchChatListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
            generateResultUsersListCoroutine = null;
        }

        /// <summary>
        /// Server search of group chats by keyword at the shared offset. Unlike SearchUsers there
        /// is no org check. Every member of every returned chat gets an icon URL resolved before
        /// the rows are built.
        /// </summary>
        private void SearchGroups(string keyword, int searchSize)
        {
            isSearchingGroups = true;

            VRMeetingVFBCommunityManager.instance.SearchGroupChats(keyword, 
                nextSearchIndex, searchSize, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime, response) =>
                {
                    Debug.Log(string.Format("[AddressBookSearchChatListController][SearchGroups][OnSearchGroupsCompleted] response.Size: {0}", response.Size));

                    if (response != null && response.Size > 0)
                    {
                        if (response.Data.Count > 0)
                        {
                            // Members missing a URL are gathered across all returned chats, so one
                            // batch request covers the whole page.
                            List<string> noIconUrlUserIris = new List<string>();
                            // Get icon url
                            foreach (IBusinessChat chat in response.Data)
                            {
                                foreach (IBusinessUser user in chat.Member.Data)
                                {
                                    user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                                    if (string.IsNullOrEmpty(user.HeadIconDataUrl))
                                    {
                                        noIconUrlUserIris.Add(user.Iri);
                                    }
                                }
                            }

                            // After the batch, only members whose Iri was missing are refreshed. A
                            // failed batch still shows the chats.
                            if (noIconUrlUserIris.Count > 0)
                            {
                                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris,
                                    () =>
                                    {
                                        // Update false head icon
                                        foreach (IBusinessChat chat in response.Data)
                                        {
                                            foreach (IBusinessUser user in chat.Member.Data)
                                            {
                                                if (noIconUrlUserIris.Contains(user.Iri))
                                                {
                                                    user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                                                }
                                            }
                                        }
                                        OnSearchGroupsSuccessed(response);
                                    },
                                    (errString) => 
                                    {
                                        Debug.LogError("[AddressBookSearchChatListController][SearchGroups][onSearchGroupChatsCompleted] Failed to get head icon urls");
                                        OnSearchGroupsSuccessed(response);
                                    });
                            }
                            else
                            {
                                OnSearchGroupsSuccessed(response);
                            }
                        }
                        else
                        {
                            Debug.Log("[AddressBookSearchChatListController][SearchGroups][OnSearchGroupsCompleted] No result found");
                            isSearchingGroups = false;
                            CheckEmptyResult();
                        }
                    }
                    else
                    {
                        Debug.Log("[AddressBookSearchChatListController][SearchGroups][OnSearchGroupsCompleted] No result found");
                        isSearchingGroups = false;
                        CheckEmptyResult();
                    }
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.LogError("[VRMeetingVFBCommunityManager][SearchGroupChats][onSearchGroupsFailed]");
                    isSearchingGroups = false;
                    CheckEmptyResult();
                });
        }

        /// <summary>
        /// Mirrors OnSearchUsersSuccessed for group chats: titles and the more button under All,
        /// and paging counters under the Groups filter.
        /// </summary>
        private void OnSearchGroupsSuccessed(IBusinessChats response)
        {
            if (currentFilterOption == FilterOption.All)
            {
                addressBookSearchChatListView.ShowResultTitleGroups(true);
                if (response.Total > SEARCH_SIZE_MAX_FOR_FILTER_ALL)
                {
                    addressBookSearchChatListView.ShowResultMoreBtnGroups(true);
                }
            }
            else
            {
                // Update parameters for Search More
                searchResponseTotal = response.Total;
                nextSearchIndex += response.Data.Count;
            }

            currentSearchResultCount += response.Data.Count;
            addressBookSearchChatListView.ShowResultRootGroups(true);
            // Generate result
            generateResultGroupsListCoroutine = DoGenerateGroupsCoroutine(response.Data);
            StartCoroutine(generateResultGroupsListCoroutine);
            isSearchingGroups = false;
            CheckEmptyResult();
        }

        /// <summary>
        /// Builds one group row per frame, named after the chat. SetGroup receives the keyword, and
        /// selection goes to OnChatSelected.
        /// </summary>
        private IEnumerator DoGenerateGroupsCoroutine(List<IBusinessChat> bussinessChats)
        {
            foreach (IBusinessChat chat in bussinessChats)
            {
                yield return null;
                GameObject itemGo = addressBookSearchChatListView.AddGroupItem();
                if (null != itemGo)
                {
                    itemGo.name = chat.Name;
                    AddressBookContactItemController abcic = itemGo.GetComponent<AddressBookContactItemController>();
                    if (null != abcic)
                    {
                        abcic.SetGroup(chat, currentSearchKeyword, false);
                        abcic.chatSelectedCallback = OnChatSelected;
                        abcicGroupsList.Add(abcic);
                    }
                }
            }
            DetermineItemsShouldShowIcon();
            //Update Scrollbar Collider
            if (searchChatListScrollBarBoxColliderSizeHelper != null && searchChatListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                searchChatListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
            generateResultGroupsListCoroutine = null;
        }

        /// <summary>
        /// Server search of messages through SearchNotes at the shared offset. Results come back as
        /// chats, whose members get icon URLs resolved the same way as for groups.
        /// </summary>
        private void SearchMessages(string keyword, int searchSize)
        {
            isSearchingMessages = true;

            VRMeetingVFBCommunityManager.instance.SearchNotes(keyword, 
                nextSearchIndex, searchSize, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime, response) =>
                {
                    Debug.Log(string.Format("[AddressBookSearchChatListController][SearchMessages][OnSearchMessagesCompleted] response.Size: {0}", response.Size));

                    if (response != null && response.Size > 0)
                    {
                        if (response.Data.Count > 0)
                        {
                            List<string> noIconUrlUserIris = new List<string>();
                            // Get icon url
                            foreach (IBusinessChat chat in response.Data)
                            {
                                foreach (IBusinessUser user in chat.Member.Data)
                                {
                                    user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                                    if (string.IsNullOrEmpty(user.HeadIconDataUrl))
                                    {
                                        noIconUrlUserIris.Add(user.Iri);
                                    }
                                }
                            }
                            // Only members whose URL was empty are looked up again after the
                            // batch. The failure path still shows the messages.
                            if (noIconUrlUserIris.Count > 0)
                            {
                                VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(noIconUrlUserIris,
                                () =>
                                {
                                    foreach (IBusinessChat chat in response.Data)
                                    {
                                        foreach (IBusinessUser user in chat.Member.Data)
                                        {
                                            if (noIconUrlUserIris.Contains(user.Iri))
                                            {
                                                user.HeadIconDataUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarHeadIconUrlByIri(user.Iri);
                                            }
                                        }
                                    }
                                    OnSearchMessagesSuccessed(response);
                                },
                                (errString) =>
                                {
                                    Debug.LogError("[AddressBookSearchChatListController][SearchMessages][onSearchNotesCompleted] Failed to get head icon urls");
                                    OnSearchMessagesSuccessed(response);
                                });
                            }
                            else
                            {
                                OnSearchMessagesSuccessed(response);
                            }
                        }
                        else
                        {
                            Debug.Log("[AddressBookSearchChatListController][SearchMessages][OnSearchMessagesCompleted] No result found");
                            isSearchingMessages = false;
                            CheckEmptyResult();
                        }
                    }
                    else
                    {
                        Debug.Log("[AddressBookSearchChatListController][SearchMessages][OnSearchMessagesCompleted] No result found");
                        isSearchingMessages = false;
                        CheckEmptyResult();
                    }
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.LogError("[VRMeetingVFBCommunityManager][SearchNotes][onSearchMessagesFailed]");
                    isSearchingMessages = false;
                    CheckEmptyResult();
                });
        }

        /// <summary>
        /// Mirrors the group handler for message results. Under the Messages filter it sets the
        /// Total and offset that SearchMore uses.
        /// </summary>
        private void OnSearchMessagesSuccessed(IBusinessChats response)
        {
            if (currentFilterOption == FilterOption.All)
            {
                addressBookSearchChatListView.ShowResultTitleMessages(true);
                if (response.Total > SEARCH_SIZE_MAX_FOR_FILTER_ALL)
                {
                    addressBookSearchChatListView.ShowResultMoreBtnMessages(true);
                }
            }
            else
            {
                // Update parameters for Search More
                searchResponseTotal = response.Total;
                nextSearchIndex += response.Data.Count;
            }

            currentSearchResultCount += response.Data.Count;
            addressBookSearchChatListView.ShowResultRootMessages(true);
            // Generate result
            generateResultMessagesListCoroutine = DoGenerateMessagesCoroutine(response.Data);
            StartCoroutine(generateResultMessagesListCoroutine);
            isSearchingMessages = false;
            CheckEmptyResult();
        }

        /// <summary>
        /// Builds one message row per frame, named after the note's sender. The row's NeedHighlight
        /// is set to true, so selecting it passes that flag to OnChatSelected.
        /// </summary>
        private IEnumerator DoGenerateMessagesCoroutine(List<IBusinessChat> bussinessChats)
        {
            foreach (IBusinessChat chat in bussinessChats)
            {
                yield return null;
                GameObject itemGo = addressBookSearchChatListView.AddMessageItem();
                if (null != itemGo)
                {
                    itemGo.name = chat.Note.Sender.Name;
                    AddressBookContactItemController abcic = itemGo.GetComponent<AddressBookContactItemController>();
                    if (null != abcic)
                    {
                        abcic.SetMessage(chat, currentSearchKeyword, false);
                        abcic.NeedHighlight = true;
                        abcic.chatSelectedCallback = OnChatSelected;
                        abcicMessagesList.Add(abcic);
                    }
                }
            }
            DetermineItemsShouldShowIcon();
            //Update Scrollbar Collider
            if (searchChatListScrollBarBoxColliderSizeHelper != null && searchChatListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                searchChatListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
            generateResultMessagesListCoroutine = null;
        }

        /// <summary>
        /// Used only when nobody is online. The wait lets Search set the other sections' flags
        /// before this section reports completion.
        /// </summary>
        private IEnumerator DelayUpdateEmptyResultPeopleAroundYou()
        {
            yield return null;

            isSearchingPeopleAroundYou = false;
            CheckEmptyResult();
        }

        /// <summary>
        /// Called after every section finishes, but it changes the view only once no section is
        /// pending. For example, with All: users return 2, groups fail, and messages and people
        /// return nothing, giving a count of 2, so the result root is shown and the empty view is
        /// hidden.
        /// </summary>
        private void CheckEmptyResult()
        {
            if (!isSearchingPeopleAroundYou && !isSearchingUsers && !isSearchingGroups && !isSearchingMessages)
            {
                currentState = State.SearchResult;
                addressBookSearchChatListView.ShowTopBarSearchResult();

                addressBookSearchChatListView.ShowSearchResultRoot(currentSearchResultCount > 0);
                addressBookSearchChatListView.ShowEmptySearch(currentSearchResultCount == 0);
            }
        }

        /// <summary>
        /// Destroys each spawned row and empties the list so the visibility pass and later builds
        /// start from nothing. It also hides the section's root, title and more button.
        /// </summary>
        private void ClearResultPeopleAround()
        {
            foreach (AddressBookContactItemController abcic in abcicPeopleAroundYouList)
            {
                Destroy(abcic.gameObject);
            }
            abcicPeopleAroundYouList.Clear();

            addressBookSearchChatListView.ShowResultRootPeopleAroundYou(false);
            addressBookSearchChatListView.ShowResultTitlePeopleAroundYou(false);
            addressBookSearchChatListView.ShowResultMoreBtnPeopleAroundYou(false);
        }

        /// <summary>
        /// Same teardown for server user rows.
        /// </summary>
        private void ClearResultUsers()
        {
            foreach (AddressBookContactItemController abcic in abcicUsersList)
            {
                Destroy(abcic.gameObject);
            }
            abcicUsersList.Clear();

            addressBookSearchChatListView.ShowResultRootUsers(false);
            addressBookSearchChatListView.ShowResultTitleUsers(false);
            addressBookSearchChatListView.ShowResultMoreBtnUsers(false);
        }

        /// <summary>
        /// Same teardown for group chat rows.
        /// </summary>
        private void ClearResultGroups()
        {
            foreach (AddressBookContactItemController abcic in abcicGroupsList)
            {
                Destroy(abcic.gameObject);
            }
            abcicGroupsList.Clear();

            addressBookSearchChatListView.ShowResultRootGroups(false);
            addressBookSearchChatListView.ShowResultTitleGroups(false);
            addressBookSearchChatListView.ShowResultMoreBtnGroups(false);
        }

        /// <summary>
        /// Same teardown for message rows.
        /// </summary>
        private void ClearResultMessages()
        {
            foreach (AddressBookContactItemController abcic in abcicMessagesList)
            {
                Destroy(abcic.gameObject);
            }
            abcicMessagesList.Clear();

            addressBookSearchChatListView.ShowResultRootMessages(false);
            addressBookSearchChatListView.ShowResultTitleMessages(false);
            addressBookSearchChatListView.ShowResultMoreBtnMessages(false);
        }

        /// <summary>
        /// Cancels a visibility pass that is still waiting. It does nothing if none is pending.
        /// </summary>
        private void StopDetermineShouldShowIconCoroutine()
        {
            if (determineVisibleItemCoroutine != null)
            {
                StopCoroutine(determineVisibleItemCoroutine);
                determineVisibleItemCoroutine = null;
            }
        }

        /********************** Show or Hide unused Head Icon Image and Chat Head Icon Image *********************/
        public void DetermineItemsShouldShowIcon()
        {
            // Repeated calls, such as during scrolling, keep cancelling and restarting the wait,
            // so the pass runs once, 0.4 s after the last call.
            StopDetermineShouldShowIconCoroutine();

            determineVisibleItemCoroutine = DetermineRowsShouldShowIconCoroutine();
            StartCoroutine(determineVisibleItemCoroutine);
        }

        /// <summary>
        /// Values outside 0 to 1 are ignored. Nothing is recomputed when the view reports no
        /// visible scrollbar.
        /// </summary>
        public void OnScrollValueChanged(float value)
        {
            if (value > 1.0f || value < 0.0f)
            {
                return;
            }
            if (addressBookSearchChatListView.IsScrollBarVisible())
            {
                DetermineItemsShouldShowIcon();
            }
        }

        /// <summary>
        /// After 0.4 s, and only in SearchResult, each row with a RectTransform is checked against
        /// the viewport. Visible rows show their real head icon or icons and get their collider
        /// back. Hidden rows get the default icon with the collider off, so off-screen rows cannot
        /// be selected. User rows use single head icons, and group and message rows use chat head
        /// icons.
        /// </summary>
        private IEnumerator DetermineRowsShouldShowIconCoroutine()
        {
            yield return new WaitForSeconds(0.4f);
            if (currentState == State.SearchResult)
            {
                foreach (AddressBookContactItemController abcic in abcicPeopleAroundYouList)
                {
                    RectTransform rect = abcic.GetComponent<RectTransform>();
                    if (rect == null)
                    {
                        continue;
                    }
                    if (searchChatPDSUGUIViewportHelper.IsItemVisible(rect))
                    {
                        abcic.DisplayHeadIcon();
                        abcic.EnableCollider(true);
                    }
                    else
                    {
                        abcic.DisplayDefaultHeadIcon();
                        abcic.EnableCollider(false);
                    }
                }

                foreach (AddressBookContactItemController abcic in abcicUsersList)
                {
                    RectTransform rect = abcic.GetComponent<RectTransform>();
                    if (rect == null)
                    {
                        continue;
                    }
                    if (searchChatPDSUGUIViewportHelper.IsItemVisible(rect))
                    {
                        abcic.DisplayHeadIcon();
                        abcic.EnableCollider(true);
                    }
                    else
                    {
                        abcic.DisplayDefaultHeadIcon();
                        abcic.EnableCollider(false);
                    }
                }

                foreach (AddressBookContactItemController abcic in abcicGroupsList)
                {
                    RectTransform rect = abcic.GetComponent<RectTransform>();
                    if (rect == null)
                    {
                        continue;
                    }
                    if (searchChatPDSUGUIViewportHelper.IsItemVisible(rect))
                    {
                        abcic.DisplayChatHeadIcons();
                        abcic.EnableCollider(true);
                    }
                    else
                    {
                        abcic.DisplayDefaultChatHeadIcons();
                        abcic.EnableCollider(false);
                    }
                }

                foreach (AddressBookContactItemController abcic in abcicMessagesList)
                {
                    RectTransform rect = abcic.GetComponent<RectTransform>();
                    if (rect == null)
                    {
                        continue;
                    }
                    if (searchChatPDSUGUIViewportHelper.IsItemVisible(rect))
                    {
                        abcic.DisplayChatHeadIcons();
                        abcic.EnableCollider(true);
                    }
                    else
                    {
                        abcic.DisplayDefaultChatHeadIcons();
                        abcic.EnableCollider(false);
                    }
                }
            }
        }

        /// <summary>
        /// Logs the user's name through SyncStringUtils.GetHideString, then raises the profile-chat
        /// event on the EventBus before invoking startChatCallback.
        /// </summary>
        public void OnUserSelected(IBusinessUser user)
        {
            Debug.Log("[AddressBookSearchChatListController][OnUserSelected] Select user " + SyncStringUtils.GetHideString(user.Name, 3));
            EventBus.TriggerEvent(new PDSPanelAddressBookController.AddressBookUserProfileChatPressed(user));
            startChatCallback?.Invoke(user);
        }

        /// <summary>
        /// Only logs the masked name and starts no chat.
        /// </summary>
        public void OnUserUnSelected(IBusinessUser user)
        {
            Debug.Log("[AddressBookSearchChatListController][OnUserUnSelected] Unselect user " + SyncStringUtils.GetHideString(user.Name, 3));
        }

        /// <summary>
        /// Raises the same event type built from the chat, then passes the chat and the row's
        /// highlight flag to searchedResultCallback.
        /// </summary>
        public void OnChatSelected(IBusinessChat chat, bool needHighlight)
        {
            Debug.Log("[AddressBookSearchChatListController][OnSearchItemSelected] chat " + SyncStringUtils.GetHideString(chat.Name, 3));
            EventBus.TriggerEvent(new PDSPanelAddressBookController.AddressBookUserProfileChatPressed(chat));
            searchedResultCallback?.Invoke(chat, needHighlight);
        }
    }
}
