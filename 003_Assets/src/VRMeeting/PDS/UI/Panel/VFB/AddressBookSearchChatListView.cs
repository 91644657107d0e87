using System;
using SmartLocalization;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    /// MyContacts search chat page view
    /// </summary>
    public class AddressBookSearchChatListView : MonoBehaviour
    {
        /// <summary>
        /// Searh bar
        /// </summary>
        [SerializeField]
        private GameObject searchBar;

        /// <summary>
        /// Search text
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI searchText;

        /// <summary>
        /// Clear search btn
        /// </summary>
        [SerializeField]
        private Menu.InteractionMenu.InteractButton clearSearchBtn;

        /// <summary>
        /// Search btn
        /// </summary>
        [SerializeField]
        private Menu.InteractionMenu.InteractButton searchBtn;

        /// <summary>
        /// Search filter
        /// </summary>
        [SerializeField]
        private GameObject searchFilter;

        /// <summary>
        /// Current filter option return a text
        /// </summary>
        [SerializeField]
        private GameObject currentFilterOption;

        /// <summary>
        /// Current filter option return a btn
        /// </summary>
        [SerializeField]
        private Menu.InteractionMenu.InteractButton filterOptionBtn;

        /// <summary>
        /// Drop down menu for selecting filter options
        /// </summary>
        [SerializeField]
        private GameObject dropDownMenu;

        /// <summary>
        /// Filter button when drop down menu closed
        /// </summary>
        [SerializeField]
        private Menu.InteractionMenu.InteractButton filterButtonDown;

        /// <summary>
        /// Filter button when drop down menu floaded
        /// </summary>
        [SerializeField]
        private GameObject filterButtonUp;

        /// <summary>
        /// Loading
        /// </summary>
        [SerializeField]
        private GameObject loadingRoot;

        /// <summary>
        /// Loading text When use specific filter option
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI loadingText;

        /// <summary>
        /// Prefab for people around you
        /// </summary>
        [SerializeField]
        private GameObject peopleAroundYouPrefab;
        /// <summary>
        /// Search chat list root
        /// </summary>
        [SerializeField]
        private GameObject searchChatListRoot;

        /// <summary>
        /// No search result text
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI noSearchResultText;

        /// <summary>
        /// Recent search
        /// </summary>
        [SerializeField]
        private GameObject recentSearchPrefab;

        /// <summary>
        /// Root of the search chat list result
        /// </summary>
        [SerializeField]
        private GameObject resultRoot;

        /// <summary>
        /// Empty search result
        /// </summary>
        [SerializeField]
        private GameObject emptySearchResult;

        /// <summary>
        /// The root of the people around you items
        /// </summary>
        [SerializeField]
        private GameObject resultRootPeopleAroundYou;

        /// <summary>
        /// The root of the users items
        /// </summary>
        [SerializeField]
        private GameObject resultRootUsers;

        /// <summary>
        /// The root of the groups items
        /// </summary>
        [SerializeField]
        private GameObject resultRootGroups;

        /// <summary>
        /// The root of the messages items
        /// </summary>
        [SerializeField]
        private GameObject resultRootMessages;

        /// <summary>
        /// The title of the people around you items
        /// </summary>
        [SerializeField]
        private GameObject resultTitlePeopleAroundYou;

        /// <summary>
        /// The title of the users items
        /// </summary>
        [SerializeField]
        private GameObject resultTitleUsers;

        /// <summary>
        /// The title of the groups items
        /// </summary>
        [SerializeField]
        private GameObject resultTitleGroups;

        /// <summary>
        /// The title of the messages items
        /// </summary>
        [SerializeField]
        private GameObject resultTitleMessages;

        /// <summary>
        /// The more button of the people around you items
        /// </summary>
        [SerializeField]
        private GameObject resultMoreBtnPeopleAroundYou;

        /// <summary>
        /// The more button of the users items
        /// </summary>
        [SerializeField]
        private GameObject resultMoreBtnUsers;

        /// <summary>
        /// The more button of the groups items
        /// </summary>
        [SerializeField]
        private GameObject resultMoreBtnGroups;

        /// <summary>
        /// The more button of the messages items
        /// </summary>
        [SerializeField]
        private GameObject resultMoreBtnMessages;

        /// <summary>
        /// User contact item  prefab for create user item from search result
        /// </summary>
        [SerializeField]
        private GameObject userContactItemPrefab;

        [SerializeField] private Scrollbar scrollBar;

        /// <summary>
        /// Turns the search bar, filter and list root on or off together. The drop-down is always
        /// closed, even when enabling, so the panel never reopens with the filter list expanded.
        /// </summary>
        public void EnableSearcChathUI(bool enable)
        {
            SetGameObjectActive(searchBar, enable);
            SetGameObjectActive(searchFilter, enable);
            CloseFilterOption();
            
            SetGameObjectActive(searchChatListRoot, enable);
        }
        
        /// <summary>
        /// A null check lets this run when the text field is not assigned in the inspector.
        /// </summary>
        public void SetSearchText(string keyword)
        {
            if (searchText != null)
            {
                searchText.text = keyword;
            }
         }
        
        /// <summary>
        /// Default
        /// </summary>
        public void ShowTopBarDefaulatPage()
        {
            // 1.SearchBar
            searchBar.GetComponent<Menu.InteractionMenu.InteractButton>().SetBtnEnable(true);
            // Clearing the text returns the bar to its empty, ready-to-type state.
            this.SetSearchText(string.Empty);

            // 2.SearchBtn and ClearSearchBtn
            clearSearchBtn.SetBtnEnable(false);
            // On the default page the clear button is hidden and cannot be hit, and the search
            // button is the only active control.
            clearSearchBtn.SetColliderEnable(false);
            this.SetGameObjectActive(clearSearchBtn.gameObject, false);
            searchBtn.SetBtnEnable(true);
            searchBtn.SetColliderEnable(true);
            this.SetGameObjectActive(searchBtn.gameObject, true);

            // 3.FilterOption
            this.EnableFilterOption(false);

            // 4.Searching
            this.SetGameObjectActive(loadingRoot, false);

            // 5.EmptySearch
            ShowEmptySearch(false);
        }

        /// <summary>
        /// While loading, every input is disabled so a new search or filter change cannot start
        /// before results arrive.
        /// </summary>
        public void ShowTopBarSearching()
        {
            // 1.SearchBar
            searchBar.GetComponent<Menu.InteractionMenu.InteractButton>().SetBtnEnable(false);

            // 2.SearchBtn and ClearSearchBtn
            clearSearchBtn.SetBtnEnable(false);
            clearSearchBtn.SetColliderEnable(false);
            // The clear button is shown but left disabled, so it appears in place of the search
            // button without taking clicks until results are shown.
            this.SetGameObjectActive(clearSearchBtn.gameObject, true);
            searchBtn.SetBtnEnable(false);
            searchBtn.SetColliderEnable(false);
            this.SetGameObjectActive(searchBtn.gameObject, false);

            // 3.FilterOption
            this.EnableFilterOption(false);

            // 4.Searching
            this.SetGameObjectActive(loadingRoot, true);

            // 5.EmptySearch
            ShowEmptySearch(false);
        }

        /// <summary>
        /// Results state. Unlike the other two top-bar states, this leaves the empty-result page
        /// untouched, so the caller decides whether to show it.
        /// </summary>
        public void ShowTopBarSearchResult()
        {
            // 1.SearchBar
            searchBar.GetComponent<Menu.InteractionMenu.InteractButton>().SetBtnEnable(false);

            // 2.SearchBtn and ClearSearchBtn
            clearSearchBtn.SetBtnEnable(true);
            clearSearchBtn.SetColliderEnable(true);
            this.SetGameObjectActive(clearSearchBtn.gameObject, true);
            searchBtn.SetBtnEnable(false);
            searchBtn.SetColliderEnable(false);
            this.SetGameObjectActive(searchBtn.gameObject, false);

            // 3.FilterOption
            this.EnableFilterOption(true);

            // 4.Searching
            this.SetGameObjectActive(loadingRoot, false);
        }
        
        public void ShowPeopleAroundYouPrefab(bool show)
        {
            peopleAroundYouPrefab.SetActive(show);
        }

        /// <summary>
        /// Returns the object so the caller can fill or read it after toggling.
        /// </summary>
        public GameObject ShowRecentSearchPrefab(bool show)
        {
            recentSearchPrefab.SetActive(show);
            return recentSearchPrefab;
        }
        
        /// <summary>
        /// The closed-state filter button only gets its button state changed, while filterOptionBtn
        /// only gets its collider changed. currentFilterOption must carry an InteractButton
        /// component. The expanded arrow and drop-down are handled separately by CloseFilterOption.
        /// </summary>
        private void EnableFilterOption(bool enable)
        {
            this.filterOptionBtn.SetColliderEnable(enable);
            this.filterButtonDown.SetBtnEnable(enable);
            this.currentFilterOption.GetComponent<Menu.InteractionMenu.InteractButton>().SetBtnEnable(enable);
            this.currentFilterOption.GetComponent<Menu.InteractionMenu.InteractButton>().SetColliderEnable(enable);
        }
        
        /// <summary>
        /// Only hides the expanded arrow and the drop-down list. The closed-state button is not
        /// reactivated here.
        /// </summary>
        public void CloseFilterOption()
        {
            this.SetGameObjectActive(this.filterButtonUp, false);
            this.SetGameObjectActive(this.dropDownMenu, false);
        }

        /// <summary>
        /// Maps the filter to localized text. Groups reuses the general groups title key. Any value
        /// without a case throws, so each new FilterOption member needs its own case.
        /// currentFilterOption must also carry a TextMeshProUGUI.
        /// </summary>
        public void DisplayCurrentFilterOptionText(AddressBookSearchChatListController.FilterOption filterOption)
        {
            string text = "";
            switch (filterOption)
            {
                case AddressBookSearchChatListController.FilterOption.All:
                    text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_All");
                    break;
                case AddressBookSearchChatListController.FilterOption.PeopleAroundYou:
                    text = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Search_Filter_People_Around_You");
                    break;
                case AddressBookSearchChatListController.FilterOption.Users:
                    text = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Search_Filter_Users");
                    break;
                case AddressBookSearchChatListController.FilterOption.Groups:
                    text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Groups_Title");
                    break;
                case AddressBookSearchChatListController.FilterOption.Messages:
                    text = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Search_Filter_Messages");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(filterOption), filterOption, null);
            }

            currentFilterOption.GetComponent<TextMeshProUGUI>().text = text;
        }

        /// <summary>
        /// Show the result root
        /// </summary>
        /// <param name="show">Whether show the result root</param>
        public void ShowSearchResultRoot(bool show)
        {
            resultRoot.SetActive(show);
        }

        /// <summary>
        /// Show empty search result page
        /// </summary>
        /// <param name="show">Whether show empty search result page</param>
        public void ShowEmptySearch(bool show)
        {
            emptySearchResult.SetActive(show);
        }

        /// <summary>
        /// Show the people around you result root
        /// </summary>
        /// <param name="show">Whether show the people around you result root</param>
        public void ShowResultRootPeopleAroundYou(bool show)
        {
            resultRootPeopleAroundYou.SetActive(show);
        }

        /// <summary>
        /// Show the users result root
        /// </summary>
        /// <param name="show">Whether show the users result root</param>
        public void ShowResultRootUsers(bool show)
        {
            resultRootUsers.SetActive(show);
        }

        /// <summary>
        /// Show the groups result root
        /// </summary>
        /// <param name="show">Whether show the groups result root</param>
        public void ShowResultRootGroups(bool show)
        {
            resultRootGroups.SetActive(show);
        }

        /// <summary>
        /// Show the messages result root
        /// </summary>
        /// <param name="show">Whether show the messages result root</param>
        public void ShowResultRootMessages(bool show)
        {
            resultRootMessages.SetActive(show);
        }

        /// <summary>
        /// Show the people around you result title
        /// </summary>
        /// <param name="show">Whether show the people around you result title</param>
        public void ShowResultTitlePeopleAroundYou(bool show)
        {
            resultTitlePeopleAroundYou.SetActive(show);
        }

        /// <summary>
        /// Show the users result title
        /// </summary>
        /// <param name="show">Whether show the users result title</param>
        public void ShowResultTitleUsers(bool show)
        {
            resultTitleUsers.SetActive(show);
        }

        /// <summary>
        /// Show the groups result title
        /// </summary>
        /// <param name="show">Whether show the groups result title</param>
        public void ShowResultTitleGroups(bool show)
        {
            resultTitleGroups.SetActive(show);
        }

        /// <summary>
        /// Show the messages result title
        /// </summary>
        /// <param name="show">Whether show the messages result title</param>
        public void ShowResultTitleMessages(bool show)
        {
            resultTitleMessages.SetActive(show);
        }

        /// <summary>
        /// Show the people around you result more button
        /// </summary>
        /// <param name="show">Whether show the people around you result more button</param>
        public void ShowResultMoreBtnPeopleAroundYou(bool show)
        {
            resultMoreBtnPeopleAroundYou.SetActive(show);
        }

        /// <summary>
        /// Show the users result more button
        /// </summary>
        /// <param name="show">Whether show the users result more button</param>
        public void ShowResultMoreBtnUsers(bool show)
        {
            resultMoreBtnUsers.SetActive(show);
        }

        /// <summary>
        /// Show the groups result more button
        /// </summary>
        /// <param name="show">Whether show the groups result more button</param>
        public void ShowResultMoreBtnGroups(bool show)
        {
            resultMoreBtnGroups.SetActive(show);
        }

        /// <summary>
        /// Show the messages result more button
        /// </summary>
        /// <param name="show">Whether show the messages result more button</param>
        public void ShowResultMoreBtnMessages(bool show)
        {
            resultMoreBtnMessages.SetActive(show);
        }

        /// <summary>
        /// Add a new people around you item
        /// </summary>
        /// <returns></returns>
        public GameObject AddPeopleAroundYouItem()
        {
            // Instantiate appends the copy as the last child. Moving it back two places keeps the
            // root's last two existing children after every item. Example: children at 0..2, the
            // new item lands at 3 and moves to 1. This assumes the root already holds at least two
            // children.
            GameObject newItem = GameObject.Instantiate(userContactItemPrefab, resultRootPeopleAroundYou.transform);
            newItem.transform.SetSiblingIndex(newItem.transform.GetSiblingIndex() - 2);
            
            // The copy keeps the prefab's active flag, so it is switched on explicitly.
            SetGameObjectActive(newItem, true);
            return newItem;
        }

        /// <summary>
        /// Add a new user item
        /// </summary>
        /// <returns></returns>
        public GameObject AddUserItem()
        {
            // Same prefab and same two-from-the-end placement as the other result lists.
            GameObject newItem = GameObject.Instantiate(userContactItemPrefab, resultRootUsers.transform);
            newItem.transform.SetSiblingIndex(newItem.transform.GetSiblingIndex() - 2);
            
            SetGameObjectActive(newItem, true);
            return newItem;
        }

        /// <summary>
        /// Add a new group item
        /// </summary>
        /// <returns></returns>
        public GameObject AddGroupItem()
        {
            // Groups are built from the user contact item prefab as well.
            GameObject newItem = GameObject.Instantiate(userContactItemPrefab, resultRootGroups.transform);
            newItem.transform.SetSiblingIndex(newItem.transform.GetSiblingIndex() - 2);
            
            SetGameObjectActive(newItem, true);
            return newItem;
        }

        /// <summary>
        /// Add a new message item
        /// </summary>
        /// <returns></returns>
        public GameObject AddMessageItem()
        {
            // Messages are also built from the user contact item prefab.
            GameObject newItem = GameObject.Instantiate(userContactItemPrefab, resultRootMessages.transform);
            newItem.transform.SetSiblingIndex(newItem.transform.GetSiblingIndex() - 2);
            
            SetGameObjectActive(newItem, true);
            return newItem;
        }
        
        /// <summary>
        /// Null references are skipped. SetActive is called only when the state actually changes.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (null != obj && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        public bool IsScrollBarVisible()
        {
            // Scrollbar size is the visible fraction of the content, and 1 means everything fits.
            // The 0.999 threshold absorbs float rounding. Example: size 0.6 means 60% is visible,
            // so the bar counts as visible.
            return scrollBar.size < 0.999f;
        }
    }
}
