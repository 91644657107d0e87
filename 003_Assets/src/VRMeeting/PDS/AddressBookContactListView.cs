/*
 * Drives the visibility, text and interactivity of the address book's contact list panel; it holds
 * no list data of its own. A caller switches between friend, tag, request, loading and empty
 * states by calling one Enable method at a time. Each of these methods shows the matching tab
 * button and content root and hides the others. Every show or hide goes through
 * SetGameObjectActive and every button toggle goes through SetButtonInteractable, so unassigned
 * references are skipped instead of throwing. Contact rows are created from one shared prefab
 * under the friend, sent-request or received-request content root and returned for the caller to
 * fill in. Localized labels are written when a state changes and written again by ChangeLanguage,
 * which reuses the sort-option key stored by SetSelectedOptionItemText.
 */
using CommonComponent;
using CommonComponent.UI;
using FriendGraph;
using Menu;
using SmartLocalization;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AddressBook;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS
{
    namespace UI
    {
        namespace Panel
        {
            /// <summary>
            /// A MonoBehaviour whose serialized references are wired in the inspector; any of them
            /// may be left empty, and most methods guard against that.
            /// </summary>
            public class AddressBookContactListView : MonoBehaviour
            {
                // Tab navigation buttons
                [SerializeField]
                private GameObject friendListTabButton;
                [SerializeField]
                private GameObject friendListActiveTabButton;
                [SerializeField]
                private GameObject tagTabButton;
                [SerializeField]
                private GameObject tagActiveTabButton;
                [SerializeField]
                private GameObject requestTabButton;
                [SerializeField]
                private GameObject requestActiveTabButton;

                // Parent UI
                [SerializeField]
                private GameObject tabsUIRoot;

                // Friend list UI
                [SerializeField]
                private GameObject friendListUIRoot;
                [SerializeField]
                private GameObject friendListContentRoot;

                // Tag list UI
                [SerializeField]
                private GameObject tagUIRoot;
                [SerializeField]
                private GameObject tagContentRoot;

                // Request UI
                [SerializeField]
                private GameObject requestUIRoot;
                [SerializeField]
                private GameObject sendRequestContentRoot;
                [SerializeField]
                private GameObject receivedRequestContentRoot;

                // Contact item prefab
                [SerializeField]
                private GameObject contactItemPrefab;

                // UI Loading Screen
                [SerializeField]
                private GameObject listLoadingScreenUIRoot;

                // UI Empty list
                [SerializeField]
                private GameObject emptyListUIRoot;
                [SerializeField]
                private GameObject emptyListAddFriendButton;

                // UI Empty favorite list
                [SerializeField]
                private GameObject emptyFavoriteListUI;

                // [UI Empty search result] 
                [SerializeField]
                private GameObject emptySearchResult;

                //Contact request number
                [SerializeField]
                private Image requestTabInformationIcon;
                [SerializeField]
                private Image requestActiveTabButtonInformationIcon;
                [SerializeField]
                private TextMeshProUGUI sentRequestCollapseText;
                [SerializeField]
                private TextMeshProUGUI receivedRequestCollapseText;

                // Request empty content text
                [SerializeField]
                private TextMeshProUGUI sentRequestEmptyText;
                [SerializeField]
                private TextMeshProUGUI receivedRequestEmptyText;

                // Chevron icon
                [SerializeField]
                private GameObject sentRequestChevronIcon;
                [SerializeField]
                private GameObject receivedRequestChevronIcon;

                // UI empty list
                [SerializeField]
                private TextMeshProUGUI emptyListText;
                [SerializeField]
                private TextMeshProUGUI addFriendBtnText;

                //Searching text
                [SerializeField]
                private TextMeshProUGUI searchingText;

                // RightBt UI
                [SerializeField]
                private GameObject rightBtRoot;
                [SerializeField]
                private GameObject addFriendsBtn;
                [SerializeField]
                private GameObject startChatBtn;
                [SerializeField]
                private GameObject searchBtn;
                [SerializeField]
                private GameObject filterBtn;

                // Contact List sort option menu
                [SerializeField]
                private GameObject statusOptionsRoot;
                [SerializeField]
                private GameObject statusOptionsButton;
                [SerializeField]
                private GameObject statusOptionsMenu;
                [SerializeField]
                private TextMeshProUGUI statusOptionsMenuText;
                [SerializeField]
                private TextMeshProUGUI statusOptionsMenuText_Hover;
                [SerializeField]
                private TextMeshProUGUI statusOptionsMenuText_Active;
                [SerializeField]
                private TextMeshProUGUI statusOptionsMenuStatusButtonText;
                [SerializeField]
                private TextMeshProUGUI statusOptionsMenuNameButtonText;
                [SerializeField]
                private InteractButton statusOptionsMenuStatusButton;
                [SerializeField]
                private InteractButton statusOptionsMenuNameButton;

                // Background Buttons
                [SerializeField]
                private GameObject topButtonBar;
                [SerializeField]
                private GameObject searchBar;
                [SerializeField]
                private GameObject rightView;

                // ScrollRectPack
                [SerializeField]
                private Scrollbar scrollBar;

                /// <summary>
                /// Holds a localization key, not display text, so ChangeLanguage can translate the
                /// current sort label again; only SetSelectedOptionItemText assigns it.
                /// </summary>
                private string optionsMenuSelectedItemText;


                /// <summary>
                /// Writes each static label again from the current language, skipping any label
                /// that is not assigned; it has no effect on which objects are visible.
                /// </summary>
                public void ChangeLanguage()
                {
                    if (receivedRequestEmptyText != null)
                    {
                        receivedRequestEmptyText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_FriendRequest_Empty_Title");
                    }

                    if (sentRequestEmptyText != null)
                    {
                        sentRequestEmptyText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_SentRequest_Empty_Title");
                    }

                    if (searchingText != null)
                    {
                        searchingText.text = LanguageManager.Instance.GetTextValue("STRING_WebPage_Searching_HintText");
                    }

                    // The three sort-label variants are updated together and only when all three
                    // are assigned, so they never show different languages.
                    if (statusOptionsMenuText != null && statusOptionsMenuText_Hover != null && statusOptionsMenuText_Active != null)
                    {
                        // Resolves the stored key rather than a fixed one, so the label keeps
                        // showing whichever sort option was last picked.
                        statusOptionsMenuText.text = LanguageManager.Instance.GetTextValue(optionsMenuSelectedItemText);
                        statusOptionsMenuText_Hover.text = LanguageManager.Instance.GetTextValue(optionsMenuSelectedItemText);
                        statusOptionsMenuText_Active.text = LanguageManager.Instance.GetTextValue(optionsMenuSelectedItemText);
                    }

                    if (statusOptionsMenuStatusButtonText != null)
                    {
                        statusOptionsMenuStatusButtonText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Option_Menu_Status");
                    }

                    if (statusOptionsMenuNameButtonText != null)
                    {
                        statusOptionsMenuNameButtonText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Option_Menu_Name");
                    }

                    if (emptyListText != null)
                    {
                        emptyListText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_No_Friends_Guide_Content");
                    }
                    
                    if (addFriendBtnText != null)
                    {
                        addFriendBtnText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Add_Friend_Btn");
                    }
                    
                }

                /// <summary>
                /// Sets up the top bar for the contact list: add-friend and search are shown,
                /// start-chat and filter are hidden, and the tab strip and search bar are hidden.
                /// The content roots are left alone, so a later EnableFriendListUI, EnableTagUI or
                /// EnableRequestUI call chooses what is listed.
                /// </summary>
                public void EnableContactListUI()
                {
                    Debug.Log($"[AddressBookContactListView::EnableContactListUI]");
                   
                    SetGameObjectActive(rightBtRoot,true);
                    SetGameObjectActive(addFriendsBtn, true);
                    SetGameObjectActive(startChatBtn, false);
                    SetGameObjectActive(searchBtn, true);
                    // Search is made clickable here as well, because EnableEmptyListUI and
                    // ShowEmptyFavoriteListTemporary can leave it disabled.
                    SetButtonInteractable(searchBtn,true);
                    SetGameObjectActive(filterBtn, false);
                    SetGameObjectActive(statusOptionsRoot, true);
                    SetGameObjectActive(tabsUIRoot, false);
                    SetGameObjectActive(topButtonBar, true);
                    SetGameObjectActive(searchBar, false);
                    SetGameObjectActive(rightView, true);
                }

                public void DisableTopBarAddFriendButton()
                {
                    SetGameObjectActive(addFriendsBtn, false);
                }

                /// <summary>
                /// Hides the tab strip, all three content roots and every loading or empty overlay,
                /// and re-enables search; the top bar and right-hand buttons are left as they are.
                /// </summary>
                public void DisableContactListUI()
                {
                    Debug.Log($"[AddressBookContactListView::DisableContactListUI]");

                    SetGameObjectActive(tabsUIRoot, false);
                    SetGameObjectActive(friendListUIRoot, false);
                    SetGameObjectActive(tagUIRoot, false);
                    SetGameObjectActive(requestUIRoot, false);
                    
                    SetGameObjectActive(listLoadingScreenUIRoot, false);
                    SetGameObjectActive(emptyListUIRoot, false);
                    SetGameObjectActive(emptyFavoriteListUI, false);
                    SetGameObjectActive(emptySearchResult, false);
                    SetButtonInteractable(searchBtn, true);
                }

                /// <summary>
                /// Friend-list mode: the friend tab is shown in its active form, the request tab in
                /// its normal form, and both forms of the tag tab are hidden. Search and the sort
                /// button are re-enabled here, while EnableTagUI and EnableRequestUI leave them as
                /// they are.
                /// </summary>
                public void EnableFriendListUI()
                {
                    Debug.Log("[AddressBookContactListView::EnableFriendListUI]");

                    SetGameObjectActive(friendListTabButton, false);
                    SetGameObjectActive(friendListActiveTabButton, true);
                    SetGameObjectActive(tagTabButton, false);
                    SetGameObjectActive(tagActiveTabButton, false);
                    SetGameObjectActive(requestTabButton, true);
                    SetGameObjectActive(requestActiveTabButton, false);

                    SetGameObjectActive(friendListUIRoot, true);
                    SetGameObjectActive(tagUIRoot, false);
                    SetGameObjectActive(requestUIRoot, false);

                    SetGameObjectActive(listLoadingScreenUIRoot, false);
                    SetGameObjectActive(emptyListUIRoot, false);
                    SetGameObjectActive(emptyFavoriteListUI, false);
                    SetGameObjectActive(emptySearchResult, false);
                    SetButtonInteractable(searchBtn, true);
                    SetButtonInteractable(statusOptionsButton, true);
                }

                /// <summary>
                /// Tag mode: the tag tab is the only tab shown in its active form, and the tag
                /// content root replaces the other two. None of the Enable methods here ever shows
                /// the normal form of the tag tab.
                /// </summary>
                public void EnableTagUI()
                {
                    Debug.Log("[AddressBookContactListView::EnableTagUI]");

                    SetGameObjectActive(friendListTabButton, true);
                    SetGameObjectActive(friendListActiveTabButton, false);
                    SetGameObjectActive(tagTabButton, false);
                    SetGameObjectActive(tagActiveTabButton, true);
                    SetGameObjectActive(requestTabButton, true);
                    SetGameObjectActive(requestActiveTabButton, false);

                    SetGameObjectActive(friendListUIRoot, false);
                    SetGameObjectActive(tagUIRoot, true);
                    SetGameObjectActive(requestUIRoot, false);

                    SetGameObjectActive(listLoadingScreenUIRoot, false);
                    SetGameObjectActive(emptyListUIRoot, false);
                    SetGameObjectActive(emptyFavoriteListUI, false);
                    SetGameObjectActive(emptySearchResult, false);
                }

                /// <summary>
                /// Request mode: the request tab switches to its active form and the request root
                /// is shown. Both forms of the tag tab are hidden, as in friend-list mode.
                /// </summary>
                public void EnableRequestUI()
                {
                    Debug.Log("[AddressBookContactListView::EnableRequestUI]");

                    SetGameObjectActive(friendListTabButton, true);
                    SetGameObjectActive(friendListActiveTabButton, false);
                    SetGameObjectActive(tagTabButton, false);
                    SetGameObjectActive(tagActiveTabButton, false);
                    SetGameObjectActive(requestTabButton, false);
                    SetGameObjectActive(requestActiveTabButton, true);

                    SetGameObjectActive(friendListUIRoot, false);
                    SetGameObjectActive(tagUIRoot, false);
                    SetGameObjectActive(requestUIRoot, true);

                    SetGameObjectActive(listLoadingScreenUIRoot, false);
                    SetGameObjectActive(emptyListUIRoot, false);
                    SetGameObjectActive(emptyFavoriteListUI, false);
                    SetGameObjectActive(emptySearchResult, false);
                }

                /// <summary>
                /// Replaces every content root and empty overlay with the loading screen. The tab
                /// buttons are not changed, so the current tab stays highlighted while loading.
                /// DisableListLoadingUI only hides the overlay, and the caller then has to show a
                /// content root again.
                /// </summary>
                public void EnableListLoadingUI()
                {
                    Debug.Log("[AddressBookContactListView::EnableListLoadingUI]");

                    SetGameObjectActive(friendListUIRoot, false);
                    SetGameObjectActive(tagUIRoot, false);
                    SetGameObjectActive(requestUIRoot, false);

                    SetGameObjectActive(listLoadingScreenUIRoot, true);
                    SetGameObjectActive(emptyListUIRoot, false);
                    SetGameObjectActive(emptyFavoriteListUI, false);
                    SetGameObjectActive(emptySearchResult, false);
                }

                /// <summary>
                /// Swaps the empty search result panel and the friend list root: with show = true
                /// the list is hidden, and with false the list comes back.
                /// </summary>
                public void ShowEmptySearchResult(bool show)
                {
                    SetGameObjectActive(emptySearchResult, show);
                    SetGameObjectActive(friendListUIRoot, !show);
                }

                /// <summary>
                /// Like ShowEmptySearchResult but for the favorites placeholder. Search and sort
                /// are also disabled while it is shown, since there is nothing to search or sort.
                /// </summary>
                public void ShowEmptyFavoriteListTemporary(bool show)
                {
                    SetGameObjectActive(emptyFavoriteListUI, show);
                    SetGameObjectActive(friendListUIRoot, !show);
                    SetButtonInteractable(searchBtn,!show);
                    SetButtonInteractable(statusOptionsButton, !show);                   
                } 

                /// <summary>
                /// Hides all content roots and the loading and search-result overlays. The
                /// placeholder it then shows depends on callerTab, which defaults to ContactList.
                /// Search and sort are always disabled afterwards, and only EnableContactListUI,
                /// DisableContactListUI, EnableFriendListUI and
                /// ShowEmptyFavoriteListTemporary(false) enable them again.
                /// </summary>
                public void EnableEmptyListUI(AddressBookContactListController.ContactListActiveTab contactListActiveTab, PDSPanelAddressBookController.ActiveTab callerTab = PDSPanelAddressBookController.ActiveTab.ContactList)
                {
                    Debug.Log($"[AddressBookContactListView::EnableEmptyListUI]");

                    SetGameObjectActive(friendListUIRoot, false);
                    SetGameObjectActive(tagUIRoot, false);
                    SetGameObjectActive(requestUIRoot, false);

                    SetGameObjectActive(listLoadingScreenUIRoot, false);
                    SetGameObjectActive(emptySearchResult, false);

                    // Example: callerTab ContactList with tab Request shows the generic empty
                    // panel without its add-friend button, and the same call with tab FriendList
                    // also shows the button. With callerTab FavoriteList, only the favorites
                    // placeholder is shown. Any other callerTab shows neither placeholder.
                    if (callerTab == PDSPanelAddressBookController.ActiveTab.ContactList)
                    {
                        SetGameObjectActive(emptyListUIRoot, true);
                        SetGameObjectActive(emptyListAddFriendButton, (contactListActiveTab == AddressBookContactListController.ContactListActiveTab.FriendList));
                    }                       
                    else if (callerTab == PDSPanelAddressBookController.ActiveTab.FavoriteList)
                        SetGameObjectActive(emptyFavoriteListUI, true);

                    SetButtonInteractable(searchBtn, false);
                    SetButtonInteractable(statusOptionsButton, false);


                    // The empty-panel text is set even when callerTab is FavoriteList. Every tab
                    // other than Request falls through to the no-friends guide text.
                    if (emptyListText != null)
                    {
                        switch (contactListActiveTab)
                        {
                            case AddressBookContactListController.ContactListActiveTab.Request:
                                emptyListText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_EmptytRequest_Title");
                                break;
                            case AddressBookContactListController.ContactListActiveTab.FriendList:
                            default:
                                emptyListText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_No_Friends_Guide_Content");
                                break;
                        }
                    }
                    

                }

                /// <summary>
                /// Shows the generic empty panel with request wording. Unlike EnableEmptyListUI, it
                /// leaves the add-friend button, the favorites and search-result overlays, and the
                /// search and sort buttons unchanged.
                /// </summary>
                public void EnableEmptyRequestListUI()
                {
                    Debug.Log("[AddressBookContactListView::EnableEmptyRequestListUI]");
                    
                    SetGameObjectActive(friendListUIRoot, false);
                    SetGameObjectActive(tagUIRoot, false);
                    SetGameObjectActive(requestUIRoot, false);

                    SetGameObjectActive(listLoadingScreenUIRoot, false);
                    SetGameObjectActive(emptyListUIRoot, true);

                                        
                    if (emptyListText != null)
                    {
                        emptyListText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_EmptytRequest_Title");
                    }
                }

                public void DisableListLoadingUI()
                {
                    Debug.Log("[AddressBookContactListView::DisableListLoadingUI]");
                    SetGameObjectActive(listLoadingScreenUIRoot, false);
                }

                /// <summary>
                /// Creates one prefab instance as a child of the friend list content and returns
                /// it. The caller must configure the returned row, because the user argument is not
                /// read here.
                /// </summary>
                public GameObject AddFriend(IUser user)
                {
                    return Instantiate(contactItemPrefab, friendListContentRoot.transform);
                }

                /// <summary>
                /// Same as AddFriend, but the new row is placed under the sent-request section.
                /// </summary>
                public GameObject AddSentRequestUser(IUser user)
                {
                    return Instantiate(contactItemPrefab, sendRequestContentRoot.transform);
                }

                /// <summary>
                /// Same as AddFriend, but the new row is placed under the received-request section.
                /// </summary>
                public GameObject AddReceivedRequestUser(IUser user)
                {
                    return Instantiate(contactItemPrefab, receivedRequestContentRoot.transform);
                }

                /// <summary>
                /// Central helper for showing and hiding: a null reference is ignored, and
                /// SetActive is only called when activeSelf differs from the requested state.
                /// </summary>
                private void SetGameObjectActive(GameObject obj, bool value)
                {
                    if (obj != null && obj.activeSelf != value)
                        obj.SetActive(value);
                }

                /// <summary>
                /// Expands the sent-request section by activating its content root. Rows already
                /// created under it keep their own active state.
                /// </summary>
                public void OpenSentRequestCollapse()
                {
                    SetGameObjectActive(sendRequestContentRoot, true);
                }

                public void CloseSentRequestCollapse()
                {
                    SetGameObjectActive(sendRequestContentRoot, false);
                }

                public void OpenReceivedRequestCollapse()
                {
                    SetGameObjectActive(receivedRequestContentRoot, true);
                }

                public void CloseReceivedRequestCollapse()
                {
                    SetGameObjectActive(receivedRequestContentRoot, false);
                }

                /// <summary>
                /// The localized title is used as a format string, so number fills its placeholder:
                /// with 3, a template holding {0} shows 3 in that spot.
                /// </summary>
                public void SetSentRequestNumber(int number)
                {
                    if (sentRequestCollapseText != null)
                    {
                        sentRequestCollapseText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_SentRequest_Title"), number);
                    }
                }

                public void SetReceivedRequestNumber(int number)
                {
                    if (receivedRequestCollapseText != null)
                    {
                        receivedRequestCollapseText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_FriendRequest_Title"), number);
                    }
                }

                /// <summary>
                /// Read state: each of the two tab icons gets its own fixed color, and an
                /// unassigned icon is skipped.
                /// </summary>
                public void SetRequestTabInformationIconRead()
                {
                    if (requestTabInformationIcon != null)
                    {
                        requestTabInformationIcon.color = new Color32(147,147,147,255);
                    }

                    if (requestActiveTabButtonInformationIcon != null)
                    {
                        requestActiveTabButtonInformationIcon.color = new Color32(75, 75, 75, 255);
                    }
                }

                /// <summary>
                /// Unread state: both icons get the same fixed color, so the indicator looks the
                /// same whether or not the request tab is active.
                /// </summary>
                public void SetRequestTabInformationIconUnread()
                {
                    if (requestTabInformationIcon != null)
                    {
                        requestTabInformationIcon.color = new Color32(232,79,97,255);
                    }

                    if (requestActiveTabButtonInformationIcon != null)
                    {
                        requestActiveTabButtonInformationIcon.color = new Color32(232, 79, 97, 255);
                    }
                }

                /// <summary>
                /// Hover only recolors the icon on the inactive request tab. The active-tab icon
                /// keeps its read or unread color.
                /// </summary>
                public void SetRequestTabInformationIconHover()
                {
                    if (requestTabInformationIcon != null)
                    {
                        requestTabInformationIcon.color = new Color32(73,200,232,255);
                    }
                }

                /// <summary>
                /// Requires sentRequestEmptyText to be assigned, because its gameObject is read
                /// before the null-tolerant helper runs. The empty text and the chevron are always
                /// switched in opposite directions.
                /// </summary>
                public void EnableSentRequestEmptyText()
                {
                    SetGameObjectActive(sentRequestEmptyText.gameObject, true);
                    SetGameObjectActive(sentRequestChevronIcon, false);
                }

                public void DisableSentRequestEmptyText()
                {
                    SetGameObjectActive(sentRequestEmptyText.gameObject, false);
                    SetGameObjectActive(sentRequestChevronIcon, true);
                }

                /// <summary>
                /// Same pairing as the sent-request version: the empty text replaces the chevron,
                /// and receivedRequestEmptyText must be assigned.
                /// </summary>
                public void EnableReceivedRequestEmptyText()
                {
                    SetGameObjectActive(receivedRequestEmptyText.gameObject, true);
                    SetGameObjectActive(receivedRequestChevronIcon, false);
                }

                public void DisableReceivedRequestEmptyText()
                {
                    SetGameObjectActive(receivedRequestEmptyText.gameObject, false);
                    SetGameObjectActive(receivedRequestChevronIcon, true);
                }

                /// <summary>
                /// Both forms of the tag tab are toggled together, so switching between tab states
                /// cannot bring back a tab that should not be clickable.
                /// </summary>
                public void SetTagButtonInteractable(bool value)
                {
                    SetButtonInteractable(tagTabButton, value);
                    SetButtonInteractable(tagActiveTabButton, value);
                }

                /// <summary>
                /// Only works on objects that have an InteractButton component, and other objects
                /// are ignored. The button's enabled state and its collider are switched together,
                /// so the object can neither act nor be hit while disabled.
                /// </summary>
                private void SetButtonInteractable(GameObject obj, bool value)
                {
                    if (obj != null)
                    {
                        InteractButton btn =
                        obj.GetComponent<InteractButton>();

                        if (btn != null)
                        {
                            btn.SetBtnEnable(value);
                            btn.SetColliderEnable(value);
                        }
                    }
                }

                public void EnableTopButtonBar(bool enable)
                {
                    SetGameObjectActive(topButtonBar, enable);
                }

                public void EnableSearchbar(bool enable)
                {
                    SetGameObjectActive(searchBar, enable);
                }

                /// <summary>
                /// Reads activeSelf, so this reports the menu as open even when a parent object is
                /// inactive. A missing menu reference counts as closed.
                /// </summary>
                public bool IsStatusOptionsMenuOpened()
                {
                    if (statusOptionsMenu == null)
                    {
                        Debug.Log("[AddressBookContactListView::IsStatusOptionsMenuOpened] statusOptionsMenu is null.");
                        return false;
                    }

                    return statusOptionsMenu.gameObject.activeSelf;
                }

                /// <summary>
                /// Opening and closing the menu both keep the sort button visible, so the menu can
                /// always be toggled from it.
                /// </summary>
                public void EnableStatusOptionsMenu()
                {
                    SetGameObjectActive(statusOptionsMenu, true);
                    SetGameObjectActive(statusOptionsButton, true);
                }

                public void DisableStatusOptionsMenu()
                {
                    SetGameObjectActive(statusOptionsMenu, false);
                    SetGameObjectActive(statusOptionsButton, true);
                }

                /// <summary>
                /// Maps the chosen sort option to a localization key, with Status used for any
                /// value not listed. The key is stored for ChangeLanguage. All three sort-label
                /// texts must be assigned, because they are written without null checks.
                /// </summary>
                public void SetSelectedOptionItemText(AddressBookContactListController.sortMenuOptionsActiveItem selectedItem)
                {
                    Debug.Log($"SetSelectedOptionItemText {selectedItem}");
                    switch (selectedItem)
                    {
                        case AddressBookContactListController.sortMenuOptionsActiveItem.Status:
                            {
                                optionsMenuSelectedItemText = "STRING_AddressBook_Option_Menu_Status";
                                break;
                            }
                        case AddressBookContactListController.sortMenuOptionsActiveItem.Name:
                            {
                                optionsMenuSelectedItemText = "STRING_AddressBook_Option_Menu_Name";
                                break;
                            }
                        default:
                            {
                                optionsMenuSelectedItemText = "STRING_AddressBook_Option_Menu_Status";
                                break;
                            }
                    }

                    statusOptionsMenuText.text = LanguageManager.Instance.GetTextValue(optionsMenuSelectedItemText);
                    statusOptionsMenuText_Hover.text = LanguageManager.Instance.GetTextValue(optionsMenuSelectedItemText);
                    statusOptionsMenuText_Active.text = LanguageManager.Instance.GetTextValue(optionsMenuSelectedItemText);
                }

                /// <summary>
                /// Sets the Unity Scrollbar position directly, which Unity keeps in the range 0 to
                /// 1. This does nothing when no scrollbar is assigned.
                /// </summary>
                public void setScrollBarValue(float value)
                {
                    if (scrollBar != null)
                    {
                        scrollBar.value = value;
                    }
                }
            }
        }
    }
}
