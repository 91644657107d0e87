/*
 * Drives the widgets of an address-book search panel without deciding which users appear in it. It
 * holds inspector references to list roots, section toggles, titles, empty-state texts, a search
 * hint and a filter menu. Its methods show or hide these widgets, write localized text from
 * SmartLocalization keys, and clone contact item prefabs under the right list. Nearly every
 * visibility change goes through SetGameObjectActive, which skips unassigned references.
 * ChangeLanguage resets both filter labels to the "All" wording, so a caller with another filter
 * active has to call SetCurrentFilterOptionText afterwards to restore the label.
 */
using FriendGraph;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Unity component whose public methods each touch only the serialized references they name; it
    /// keeps no runtime state beyond those references.
    /// </summary>
    public class AddressBookGlobalSearchListView : MonoBehaviour
    {
        #region Private

        /// <summary>
        /// Narrow contact card. It is cloned for friend and suggestion items, and for people-around
        /// and search items when wideVersion is false.
        /// </summary>
        [SerializeField]
        private GameObject contactItemPrefab;

        /// <summary>
        /// Wide contact card. It is cloned only by AddPeopleAroundYouItem and AddSearchUsersItem
        /// when wideVersion is true.
        /// </summary>
        [SerializeField]
        private GameObject contactItemPrefabW;

        [SerializeField]
        private GameObject listLoadingScreenUIRoot;

        [SerializeField]
        private GameObject globalSearchListUIRoot;

        /// <summary>
        /// Section header for the people-around list. EnablePeopleAroundYouListUI switches it
        /// together with its list root, while OpenPeopleAroundYouCollapse switches only the root.
        /// </summary>
        [SerializeField]
        private GameObject peopleAroundYouToggle;

        [SerializeField]
        private GameObject friendToggle;

        [SerializeField]
        private GameObject suggestionToggle;

        [SerializeField]
        private GameObject peopleAroundYouListRoot;

        [SerializeField]
        private GameObject friendListRoot;

        [SerializeField]
        private GameObject suggestionListRoot;

        [SerializeField]
        private GameObject searchUsersListRoot;

        [SerializeField]
        private TextMeshProUGUI peopleAroundYouListTitle;

        [SerializeField]
        private TextMeshProUGUI friendListTitle;
        
        [SerializeField]
        private TextMeshProUGUI suggestionListTitle;

        /// <summary>
        /// Only its text is written, in ChangeLanguage. EnablePeopleAroundYouEmptyText toggles
        /// emptySearch, not this object.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI peopleAroundYouEmptyText;

        [SerializeField]
        private GameObject peopleAroundYouChevronIcon;

        /// <summary>
        /// EnableFriendsEmptyText and DisableFriendsEmptyText read .gameObject from it without a
        /// null check, so it must be assigned before they are called.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI friendsEmptyText;
        
        [SerializeField]
        private GameObject friendsChevronIcon;

        [SerializeField]
        private TextMeshProUGUI suggestionsEmptyText;
        
        [SerializeField]
        private GameObject suggestionsChevronIcon;

        [SerializeField]
        private TextMeshProUGUI searchUsersEmptyText;

        [SerializeField]
        private GameObject searchHint;

        [SerializeField]
        private TextMeshProUGUI searchHintTitleText;

        [SerializeField]
        private TextMeshProUGUI searchHintDisplayNameText;

        [SerializeField]
        private TextMeshProUGUI searchHintUserIdText;

        [SerializeField]
        private GameObject filterView;

        [SerializeField]
        private GameObject filterOptionMenu;

        [SerializeField]
        private GameObject filterBtnFriends;

        /// <summary>
        /// Label on the filter button. It and filterOptionTextCurrent always receive the same key,
        /// from ChangeLanguage or SetCurrentFilterOptionText.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI filterButtonText;

        [SerializeField]
        private TextMeshProUGUI filterOptionTextCurrent;

        [SerializeField]
        private TextMeshProUGUI filterOptionTextAll;

        [SerializeField]
        private TextMeshProUGUI filterOptionTextOnline;

        [SerializeField]
        private TextMeshProUGUI filterOptionTextFriends;

        [SerializeField]
        private TextMeshProUGUI filterOptionTextNonfriends;

        [SerializeField]
        private TextMeshProUGUI filterOptionTextNearby;

        /// <summary>
        /// Scroll view holding the lists. ScrollBackToTop tolerates it being unassigned, but
        /// EnableSearchUsersEmptyText reads its gameObject directly.
        /// </summary>
        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private GameObject searchBar;

        /// <summary>
        /// Empty-result placeholder. It is shown in place of the scroll view's GameObject, and the
        /// people-around and search-users empty calls both route to it.
        /// </summary>
        [SerializeField]
        protected GameObject emptySearch;

        #endregion

        #region Public

        /// <summary>
        /// The four empty-state texts are null-checked, but the hint and filter labels are written
        /// unconditionally and must be assigned in the inspector. Each text is fetched again from
        /// LanguageManager.Instance, so the call picks up whichever language is current.
        /// </summary>
        public void ChangeLanguage()
        {
            if (peopleAroundYouEmptyText != null) peopleAroundYouEmptyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_NoPeopleAround_Title");
            if (friendsEmptyText != null) friendsEmptyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_SearchHint_None");
            if (suggestionsEmptyText != null) suggestionsEmptyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_SearchHint_None");
            if (searchUsersEmptyText != null) searchUsersEmptyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_SearchHint_None");
            searchHintTitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_View_Your_Display_Name_And_User_ID");
            searchHintDisplayNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Display_Name");
            searchHintUserIdText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_User_ID");

            filterButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_All");
            filterOptionTextCurrent.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_All");
            filterOptionTextAll.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_All");
            filterOptionTextOnline.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_Online");
            filterOptionTextFriends.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_ContacList");
            filterOptionTextNonfriends.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_Non_Friends");
            filterOptionTextNearby.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_Non_Nearby");
        }

        /// <summary>
        /// Unity's vertical normalized position runs from 0 at the bottom to 1 at the top. The
        /// value written here lies just past the top.
        /// </summary>
        public void ScrollBackToTop()
        {
            if (null != scrollRect)
            {
                scrollRect.verticalNormalizedPosition = 1.001f;
            }
        }

        public void SetCurrentFilterOptionText(AddressBookGlobalSearchListController.FilterOption filterOption)
        {
            // The default keeps the "All" key for any enum value the switch does not list.
            string currFilterText = "STRING_AddressBook_Filter_All";
            switch (filterOption)
            {
                case AddressBookGlobalSearchListController.FilterOption.All:
                    currFilterText = "STRING_AddressBook_Filter_All";
                    break;
                case AddressBookGlobalSearchListController.FilterOption.Online:
                    currFilterText = "STRING_AddressBook_Filter_Online";
                    break;
                // Friends and Nearby map to the contact-list key and the _Non_Nearby key, the same
                // keys ChangeLanguage uses for those menu entries, so the button label matches the
                // option text.
                case AddressBookGlobalSearchListController.FilterOption.Friends:
                    currFilterText = "STRING_AddressBook_ContacList";
                    break;
                case AddressBookGlobalSearchListController.FilterOption.Nonfriends:
                    currFilterText = "STRING_AddressBook_Filter_Non_Friends";
                    break;
                case AddressBookGlobalSearchListController.FilterOption.Nearby:
                    currFilterText = "STRING_AddressBook_Filter_Non_Nearby";
                    break;
                default:
                    break;
            }
            filterButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(currFilterText);
            filterOptionTextCurrent.text = SmartLocalization.LanguageManager.Instance.GetTextValue(currFilterText);
        }

        /// <summary>
        /// Only the people-around and search-users grids change; the friend and suggestion lists
        /// keep their layout. Wide cells are 230 wide by 145 tall, and narrow cells are 125 wide by
        /// 200 tall. Both roots need a GridLayoutGroup, or cellSize is set on a null result and
        /// throws.
        /// </summary>
        public void EnableWideVersionGridView(bool enable)
        {
            if (enable)
            {
                var grid = peopleAroundYouListRoot.GetComponent<GridLayoutGroup>();
                grid.cellSize = new Vector2(230, 145);

                var searchGrid = searchUsersListRoot.GetComponent<GridLayoutGroup>();
                searchGrid.cellSize = new Vector2(230, 145);
            }
            else
            {
                var grid = peopleAroundYouListRoot.GetComponent<GridLayoutGroup>();
                grid.cellSize = new Vector2(125, 200);

                var searchGrid = searchUsersListRoot.GetComponent<GridLayoutGroup>();
                searchGrid.cellSize = new Vector2(125, 200);
            }
        }

        public void EnableSearchHint(bool enabled)
        {
            SetGameObjectActive(searchHint, enabled);
        }

        public void EnableFilterView(bool enable)
        {
            SetGameObjectActive(filterView, enable);
        }

        public void EnableOptionMenu(bool enabled)
        {
            SetGameObjectActive(filterOptionMenu, enabled);
        }

        public void EnableFilterFriends(bool enabled)
        {
            SetGameObjectActive(filterBtnFriends, enabled);
        }

        public void EnableListLoadingUI(bool enable)
        {
            SetGameObjectActive(listLoadingScreenUIRoot, enable);
        }

        /// <summary>
        /// The search bar is forced active whatever the argument is, so hiding the list UI never
        /// hides the bar.
        /// </summary>
        public void EnableGlobalSearchUI(bool enable)
        {
            SetGameObjectActive(globalSearchListUIRoot, enable);
            SetGameObjectActive(searchBar, true);
        }

        public void EnableSearchUsersList(bool enable)
        {
            SetGameObjectActive(searchUsersListRoot, enable);
        }
        
        /// <summary>
        /// Header and list move together here. The Open...Collapse methods below switch only the
        /// list, which keeps the header visible while collapsed.
        /// </summary>
        public void EnablePeopleAroundYouListUI(bool enable)
        {
            SetGameObjectActive(peopleAroundYouToggle, enable);
            SetGameObjectActive(peopleAroundYouListRoot, enable);
        }

        public void EnableFriendListUI(bool enable)
        {
            SetGameObjectActive(friendToggle, enable);
            SetGameObjectActive(friendListRoot, enable);
        }
        
        public void EnableSuggestionListUI(bool enable)
        {
            SetGameObjectActive(suggestionToggle, enable);
            SetGameObjectActive(suggestionListRoot, enable);
        }

        /// <summary>
        /// The localized value is used as a composite format string with the count as argument {0}.
        /// A translation that refers to {1} or higher would make string.Format throw
        /// FormatException. Nothing is written if the title is unassigned.
        /// </summary>
        public void SetPeopleAroundYouNumber(int number)
        {
            if (peopleAroundYouListTitle != null)
            {
                peopleAroundYouListTitle.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_PeopleAroundYou_Title"), number);
            }
        }

        public void SetFriendNumber(int number)
        {
            if (friendListTitle != null)
            {
                friendListTitle.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Search_Friend"), number);
            }
        }

        public void SetSuggestionNumber(int number)
        {
            if (suggestionListTitle != null)
            {
                suggestionListTitle.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Search_Suggestions"), number);
            }
        }

        /// <summary>
        /// Returns the new clone, parented under the people-around root, so the caller can fill it
        /// in. The prefab is chosen by wideVersion and should match the cell size set by
        /// EnableWideVersionGridView.
        /// </summary>
        public GameObject AddPeopleAroundYouItem(IUser user, bool wideVersion)
        {
            if (wideVersion)
            {
                return Instantiate(contactItemPrefabW, peopleAroundYouListRoot.transform);
            }
            else
            {
                return Instantiate(contactItemPrefab, peopleAroundYouListRoot.transform);
            }
        }

        /// <summary>
        /// Friend items always use the narrow prefab, since the friend list has no wide layout.
        /// </summary>
        public GameObject AddFriendItem(IUser user)
        {
            return Instantiate(contactItemPrefab, friendListRoot.transform);
        }
        
        public GameObject AddSuggestionItem(IUser user)
        {
            return Instantiate(contactItemPrefab, suggestionListRoot.transform);
        }

        public GameObject AddSearchUsersItem(IUser user, bool wideVersion)
        {
            if (wideVersion)
            {
                return Instantiate(contactItemPrefabW, searchUsersListRoot.transform);
            }
            else
            {
                return Instantiate(contactItemPrefab, searchUsersListRoot.transform);
            }
        }

        /// <summary>
        /// Shares the search-users placeholder. Enabling it hides the whole scroll view's
        /// GameObject, not only the people-around section.
        /// </summary>
        public void EnablePeopleAroundYouEmptyText(bool enable)
        {
            EnableSearchUsersEmptyText(enable);
        }

        /// <summary>
        /// The empty text and the chevron icon are kept mutually exclusive: one is shown whenever
        /// the other is hidden.
        /// </summary>
        public void EnableFriendsEmptyText()
        {
            SetGameObjectActive(friendsEmptyText.gameObject, true);
            SetGameObjectActive(friendsChevronIcon, false);
        }

        public void DisableFriendsEmptyText()
        {
            SetGameObjectActive(friendsEmptyText.gameObject, false);
            SetGameObjectActive(friendsChevronIcon, true);

        }
        public void EnableSuggestionsEmptyText()
        {
            SetGameObjectActive(suggestionsEmptyText.gameObject, true);
            SetGameObjectActive(suggestionsChevronIcon, false);
        }

        public void DisableSuggestionsEmptyText()
        {
            SetGameObjectActive(suggestionsEmptyText.gameObject, false);
            SetGameObjectActive(suggestionsChevronIcon, true);

        }

        /// <summary>
        /// Swaps the placeholder and the scroll view's GameObject. Passing true shows the
        /// placeholder and hides the list, and false reverses both.
        /// </summary>
        public void EnableSearchUsersEmptyText(bool enable)
        {
            SetGameObjectActive(emptySearch, enable);
            SetGameObjectActive(scrollRect.gameObject, !enable);
        }

        /// <summary>
        /// Collapsing only deactivates the list root. Already-cloned items remain as children and
        /// reappear when the section is opened again.
        /// </summary>
        public void OpenPeopleAroundYouCollapse(bool open)
        {
            SetGameObjectActive(peopleAroundYouListRoot, open);
        }

        public void OpenFriendCollapse(bool open)
        {
            SetGameObjectActive(friendListRoot, open);
        }

        public void OpenSuggestionCollapse(bool open)
        {
            SetGameObjectActive(suggestionListRoot, open);
        }

        /// <summary>
        /// Unity's overloaded != treats destroyed objects as null too, so they are skipped. The
        /// activeSelf comparison avoids calling SetActive when the local state already matches. It
        /// checks only the object's own flag, so an object under an inactive parent still counts as
        /// active.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        #endregion
    }
}
