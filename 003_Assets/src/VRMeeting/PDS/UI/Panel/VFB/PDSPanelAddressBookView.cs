/*
 * Switches the address book panel between its list modes by showing and hiding serialized child
 * objects, and fills in localized titles and labels. Each Enable*Tab method sets a whole group of
 * objects for one mode: tab buttons, search bar, list title and add-friend back button. Callers
 * pick a mode with one call rather than toggling pieces, and call the matching Set*Title method
 * separately to change the title text. All visibility changes go through a helper that skips null
 * references and objects already in the requested state.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class PDSPanelAddressBookView : PDSUiStackObjView
    {
        /// <summary>
        /// Scene references set in the Inspector. Each tab exists as a normal button and an active
        /// (highlighted) button, and the tab methods set both objects of a pair together so that
        /// one of them shows.
        /// </summary>
        [Header("Child::PDSPanelAddressBookView")]
        [SerializeField] private TextMeshProUGUI listViewTitleText;
        [SerializeField] private GameObject chatTabButton;
        [SerializeField] private GameObject chatActiveTabButton;
        [SerializeField] private GameObject searchTabButton;
        [SerializeField] private GameObject searchActiveTabButton;
        [SerializeField] private GameObject chatTabUnreadChatNotification;
        [SerializeField] private TextMeshProUGUI searchText;
        [SerializeField] private TextMeshProUGUI statusBarText;
        [SerializeField] private GameObject topButtonBarRightBtnRoot;
        [SerializeField] private GameObject searchBar;
        [SerializeField] private GameObject addFriendBackBtnRoot;
        [SerializeField] private TextMeshProUGUI addFriendBackBtnText;
        [SerializeField] private GameObject rightView;
        [SerializeField] private GameObject closeSearchInsideSearchBar;
        [SerializeField] private GameObject closeSearchOutsideSearchBar;
        [SerializeField] private GameObject pendingRequestDot;
        [SerializeField] private GameObject debugTabButton;
        [SerializeField] private GameObject exampleTabButton;

        /// <summary>
        /// Picks which close button ShowSearchBarCloseButton reveals; None leaves both hidden.
        /// </summary>
        public enum SearchBarCloseButton
        {
            None,
            Inside,
            Outside
        }


        /// <summary>
        /// Re-reads the status bar text and the add-friend back-button label from LanguageManager
        /// for the current language; the list title and search text keep whatever was last written
        /// to them.
        /// </summary>
        public void ChangeLanguage()
        {
            if (statusBarText != null) statusBarText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Title_Friends");

            SetAddFriendTitle();
        }

        /// <summary>
        /// Both buttons are hidden first so at most one is visible afterwards: Inside after Outside
        /// hides the outer button and shows the inner one, and None just hides both.
        /// </summary>
        public void ShowSearchBarCloseButton(SearchBarCloseButton closeButton)
        {
            SetGameObjectActive(closeSearchInsideSearchBar, false);
            SetGameObjectActive(closeSearchOutsideSearchBar, false);

            if (SearchBarCloseButton.Inside == closeButton)
            {
                SetGameObjectActive(closeSearchInsideSearchBar, true);
            } else if (SearchBarCloseButton.Outside == closeButton)
            {
                SetGameObjectActive(closeSearchOutsideSearchBar, true);
            }
        }

        public void EnableRightView(bool enable)
        {
            this.SetGameObjectActive(rightView, enable);
        }

        /// <summary>
        /// Contact-list mode: both tabs in their normal state, search bar and list title visible,
        /// add-friend back button hidden. The tab methods read listViewTitleText.gameObject
        /// directly, so listViewTitleText must be assigned, unlike in the title setters, which skip
        /// a null field.
        /// </summary>
        public void EnableContactListTab()
        {
            this.SetGameObjectActive(chatTabButton, true);
            this.SetGameObjectActive(chatActiveTabButton, false);
            this.SetGameObjectActive(searchTabButton, true);
            this.SetGameObjectActive(searchActiveTabButton, false);
            this.SetGameObjectActive(searchBar, true);
            this.SetGameObjectActive(listViewTitleText.gameObject, true);
            this.SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// Ends in the same visibility as EnableContactListTab; only the order of the calls
        /// differs.
        /// </summary>
        public void EnableFavoriteListTab()
        {
            this.SetGameObjectActive(searchTabButton, true);
            this.SetGameObjectActive(searchActiveTabButton, false);
            this.SetGameObjectActive(chatTabButton, true);
            this.SetGameObjectActive(chatActiveTabButton, false);
            this.SetGameObjectActive(searchBar, true);
            this.SetGameObjectActive(listViewTitleText.gameObject, true);
            this.SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// Same layout as the contact list. It also calls SetBtnToNormal on the now hidden active
        /// chat button, which must carry an InteractButton component, or GetComponent returns null
        /// and the call throws.
        /// </summary>
        public void EnableGroupListTab()
        {
            this.SetGameObjectActive(chatTabButton, true);
            this.SetGameObjectActive(chatActiveTabButton, false);
            chatActiveTabButton.GetComponent<InteractButton>().SetBtnToNormal();
            this.SetGameObjectActive(searchTabButton, true);
            this.SetGameObjectActive(searchActiveTabButton, false);
            this.SetGameObjectActive(searchBar, true);
            this.SetGameObjectActive(listViewTitleText.gameObject, true);
            this.SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// The only mode that highlights the chat tab; the active chat button is reset through
        /// SetBtnToNormal each time it is shown, as in EnableGroupListTab.
        /// </summary>
        public void EnableChatTab()
        {
            this.SetGameObjectActive(chatTabButton, false);
            this.SetGameObjectActive(chatActiveTabButton, true);
            chatActiveTabButton.GetComponent<InteractButton>().SetBtnToNormal();
            this.SetGameObjectActive(searchTabButton, true);
            this.SetGameObjectActive(searchActiveTabButton, false);
            this.SetGameObjectActive(searchBar, true);
            this.SetGameObjectActive(listViewTitleText.gameObject, true);
            this.SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// Highlights the search tab and also hides the top-bar right button group, which the
        /// contact, favorite, group and chat modes leave untouched.
        /// </summary>
        public void EnableSearchTab()
        {
            this.SetGameObjectActive(chatTabButton, true);
            this.SetGameObjectActive(chatActiveTabButton, false);
            this.SetGameObjectActive(searchTabButton, false);
            this.SetGameObjectActive(searchActiveTabButton, true);
            this.SetGameObjectActive(topButtonBarRightBtnRoot, false);
            this.SetGameObjectActive(searchBar, true);
            this.SetGameObjectActive(listViewTitleText.gameObject, true);
            this.SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// Add-friend search: the add-friend back button takes the list title's place while the
        /// search bar stays visible. The chat tab pair keeps whatever state the previous mode gave
        /// it.
        /// </summary>
        public void EnableSearchForAddFriend()
        {
            this.SetGameObjectActive(searchTabButton, true);
            this.SetGameObjectActive(searchActiveTabButton, false);
            this.SetGameObjectActive(topButtonBarRightBtnRoot, false);
            this.SetGameObjectActive(searchBar, true);
            this.SetGameObjectActive(listViewTitleText.gameObject, false);
            this.SetGameObjectActive(addFriendBackBtnRoot, true);
        }

        /// <summary>
        /// Like contact-list mode, but with the search bar hidden.
        /// </summary>
        public void EnablePendingRequestTab()
        {
            this.SetGameObjectActive(chatTabButton, true);
            this.SetGameObjectActive(chatActiveTabButton, false);
            this.SetGameObjectActive(searchTabButton, true);
            this.SetGameObjectActive(searchActiveTabButton, false);
            this.SetGameObjectActive(searchBar, false);
            this.SetGameObjectActive(listViewTitleText.gameObject, true);
            this.SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// Independent of the current mode; this method is the only one that changes the
        /// pending-request dot.
        /// </summary>
        public void EnablePendingRequestDot(bool enable)
        {
            this.SetGameObjectActive(pendingRequestDot, enable);
        }

        /// <summary>
        /// Normal-state tab layout plus the debug tab button, with the search bar hidden.
        /// </summary>
        public void EnableDebugTab()
        {
            this.SetGameObjectActive(chatTabButton, true);
            this.SetGameObjectActive(chatActiveTabButton, false);
            this.SetGameObjectActive(searchTabButton, true);
            this.SetGameObjectActive(searchActiveTabButton, false);
            this.SetGameObjectActive(debugTabButton, true);
            this.SetGameObjectActive(searchBar, false);
            this.SetGameObjectActive(listViewTitleText.gameObject, true);
            this.SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// Same as EnableDebugTab, but it reveals the example tab button instead.
        /// </summary>
        public void EnableExampleTab()
        {
            this.SetGameObjectActive(chatTabButton, true);
            this.SetGameObjectActive(chatActiveTabButton, false);
            this.SetGameObjectActive(searchTabButton, true);
            this.SetGameObjectActive(searchActiveTabButton, false);
            this.SetGameObjectActive(exampleTabButton, true);
            this.SetGameObjectActive(searchBar, false);
            this.SetGameObjectActive(listViewTitleText.gameObject, true);
            this.SetGameObjectActive(addFriendBackBtnRoot, false);
        }

        /// <summary>
        /// These two titles are literal strings rather than LanguageManager keys, so they read the
        /// same in every language.
        /// </summary>
        public void SetDebugTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = "Debug";
            }
        }

        public void SetExampleTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = "Example";
            }
        }

        /// <summary>
        /// Shows the unread badge on the chat tab; it is independent of which mode is active.
        /// </summary>
        public void EnableUnreadChatNotification()
        {
            this.SetGameObjectActive(chatTabUnreadChatNotification, true);
        }

        public void DisableUnreadChatNotification()
        {
            this.SetGameObjectActive(chatTabUnreadChatNotification, false);
        }

        /// <summary>
        /// Central visibility helper: a null field is skipped, and SetActive is called only when
        /// activeSelf differs, so an object already in the requested state is left alone. It
        /// compares activeSelf, not activeInHierarchy, so an object under a hidden parent still
        /// counts as active if its own flag is on.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// Treats the argument as a localization key, whereas SetSearchText below writes the given
        /// string unchanged.
        /// </summary>
        public void SetSearchTextByLocalizationKey(string key)
        {
            if (searchText != null)
            {
                searchText.text = LanguageManager.Instance.GetTextValue(key);
            }
        }

        public void SetSearchText(string keyword)
        {
            if (searchText != null)
            {
                searchText.text = keyword;
            }
        }


        /// <summary>
        /// Each title setter writes one localized string into the shared list title, and the most
        /// recent call wins. The Enable*Tab methods never change the text, so the title and the
        /// mode are set independently.
        /// </summary>
        public void SetContactListTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_ContacList");
            }
        }

        public void SetFavoriteListTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_Addressbook_Favorite_Title_Favorites");
            }
        }

        public void SetGroupListTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Groups_Title");
            }
        }


        public void SetChatListTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Title");
            }
        }

        public void SetGlobalSearchTitle()
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_GlobalSearch_Title");
            }
        }

        /// <summary>
        /// Writes to the add-friend back button label rather than the list title, which is why
        /// ChangeLanguage calls it.
        /// </summary>
        public void SetAddFriendTitle()
        {
            if (addFriendBackBtnText != null)
            {
                addFriendBackBtnText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Add_Friend_Btn");
            }
        }

        /// <summary>
        /// The localized text is used as a format string: with number 3, a {0} placeholder in it
        /// becomes 3. A localized string with a malformed placeholder would make string.Format
        /// throw a FormatException.
        /// </summary>
        public void SetPendingRequestListTitle(int number)
        {
            if (listViewTitleText != null)
            {
                listViewTitleText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_Title"), number);
            }
        }

        /// <summary>
        /// Applies to both the normal and the active chat tab button, so the tab behaves the same
        /// whichever of the two is showing.
        /// </summary>
        public void SetChatButtonInteractable(bool value)
        {
            SetButtonInteractable(chatTabButton, value);
            SetButtonInteractable(chatActiveTabButton, value);
        }

        /// <summary>
        /// Turns off both the button's own enable state and its collider, so raycasts no longer hit
        /// it. Objects without an InteractButton, or null references, are skipped.
        /// </summary>
        private void SetButtonInteractable(GameObject obj, bool value)
        {
            if (obj != null)
            {
                InteractButton button = obj.GetComponent<InteractButton>();
                if (button != null)
                {
                    button.SetBtnEnable(value);
                    button.SetColliderEnable(value);
                }
            }
        }
    }
}
