/*
 * Drives what the address book's chat list panel shows by switching serialized GameObjects on and
 * off: the list, a loading screen, a default scroll view, a search scroll view and a separate
 * start-a-chat flow. It also spawns list rows from prefabs and hands them to callers to fill in.
 * The counts for the three search toggle labels are kept in fields so ChangeLanguage can rebuild
 * those labels in the new language. Visibility changes go through SetGameObjectActive and
 * SetTextVisible, which ignore unassigned references and skip calls that would not change the
 * state. MixedChat is a small immutable pair of a ChatItemMode and an IChat.
 */
using UnityEngine;
using TMPro;
using FriendGraph;
using VRMeeting.Menu.InteractionMenu;
using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.Events.UI;
using VRMeeting.AddressBook;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Both values are set once in the constructor and exposed through get-only properties, so a
    /// MixedChat cannot be pointed at another mode or chat after it is created.
    /// </summary>
    internal class MixedChat
    {
        public ChatItemMode ChatItemMode { get; }
        public IChat Chat { get; }
        public MixedChat(ChatItemMode chatItemMode, IChat chat)
        {
            ChatItemMode = chatItemMode;
            this.Chat = chat;
        }
    }
}

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Keeps no chat data apart from the three toggle counts. Callers decide what is shown, and
    /// this class only flips UI objects, sets texts and instantiates prefabs.
    /// </summary>
    public class AddressBookChatListView : MonoBehaviour
    {
        [SerializeField]
        private GameObject chatListUIRoot;

        [SerializeField]
        private GameObject listLoadingScreenUIRoot;

        [SerializeField]
        private GameObject scrollViewDefaultUIRoot;

        [SerializeField]
        private GameObject scrollViewDefaultListRoot;

        [SerializeField]
        private GameObject scrollViewSearchUIRoot;

        [SerializeField]
        private GameObject chatItemPrefab;

        [SerializeField]
        private GameObject chatNoteSearchItemPrefab;

        [SerializeField]
        private TextMeshProUGUI emptyChatHistoryLabel;

        [SerializeField]
        private GameObject addFriendBtn;
        [SerializeField]
        private TextMeshProUGUI addFriendBtnText;

        [SerializeField]
        private GameObject newChatBtn;

        [SerializeField]
        private TextMeshProUGUI privateChatsToggleLabel;

        [SerializeField]
        private TextMeshProUGUI groupChatsToggleLabel;

        [SerializeField]
        private TextMeshProUGUI chatNotesToggleLabel;

        [SerializeField]
        private TextMeshProUGUI privateChatsSearchEmptyText;

        [SerializeField]
        private GameObject privateChatsSearchChevronIcon;

        [SerializeField]
        private TextMeshProUGUI groupChatsSearchEmptyText;

        [SerializeField]
        private GameObject groupChatsSearchChevronIcon;

        [SerializeField]
        private TextMeshProUGUI chatNotesSearchEmptyText;

        [SerializeField]
        private GameObject chatNotesSearchChevronIcon;

        [SerializeField]
        private InteractButton createGroupButton;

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

        [SerializeField]
        private GameObject statusOptionsRoot;

        /// <summary>
        /// new chat
        /// </summary>
        [SerializeField]
        private GameObject startChatRoot;

        [SerializeField]
        private GameObject rightChatView;

        [SerializeField]
        private GameObject rightChatEmpty;

        [SerializeField]
        private GameObject rightEmptyContact;

        [SerializeField]
        private GameObject rightStartChatRightRoot;

        [SerializeField]
        private InteractButton rightStartChatRightRootNextButton;

        [SerializeField]
        private GameObject topButtonBar;

        [SerializeField]
        private GameObject newChatBackBt;

        [SerializeField]
        private TextMeshProUGUI newChatBackButtonTitleText;

        [SerializeField]
        private GameObject searchBar;

        [SerializeField]
        private GameObject friendListContentRoot;

        [SerializeField]
        private GameObject contactItemPrefab;

        [SerializeField]
        private GameObject rightView;


        [SerializeField]
        private GameObject chatExistDialogObj;

        [SerializeField]
        private GameObject chatExistDialogOverlayBackground;

        [SerializeField]
        private TextMeshProUGUI chatExistDialogTitleText;

        [SerializeField]
        private TextMeshProUGUI chatExistDialogContentText;

        [SerializeField]
        private InteractButton chatExistDialogContinueButton;

        [SerializeField]
        private TextMeshProUGUI chatExistDialogContinueButtonText;

        [SerializeField]
        private GameObject chatExistDialogCancelButton;

        [SerializeField]
        private TextMeshProUGUI chatExistDialogCancelButtonText;

        /// <summary>
        /// These three counts are the last values passed to the matching Set*ToggleLabel methods.
        /// They are kept so the labels can be reformatted when the language changes.
        /// </summary>
        private int privateChatsCount;

        private int groupChatsCount;

        private int chatNotesCount;

        [Header("AddressBookExistChatGroupItemListView")]
        [SerializeField]
        private GameObject existChatGroupItemPrefab;
        [SerializeField]
        private GameObject existChatGroupItemSpawnRoot;

        private int iconNumberInGroup = 4;

        /// <summary>
        /// Re-resolves every localized label through the current LanguageManager language. The
        /// toggle labels are rebuilt from the cached counts, not from their old text. The
        /// empty-history label gets the generic title here, and SetEmptyChatHistoryUI swaps in the
        /// friend-dependent title when it is called.
        /// </summary>
        public void ChangeLanguage()
        {
            UpdatePrivateChatsToggleLabel();
            UpdateGroupChatsToggleLabel();
            UpdateChatNotesToggleLabel();

            SetText(privateChatsSearchEmptyText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_SearchHint_None"));
            SetText(groupChatsSearchEmptyText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_SearchHint_None"));
            SetText(chatNotesSearchEmptyText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_SearchHint_None"));

            SetText(emptyChatHistoryLabel, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_ContentEmpty_Title"));

            SetText(newChatBackButtonTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_New_Chat"));

            SetText(addFriendBtnText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Add_Friend_Btn"));

            SetText(chatExistDialogTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Title"));
            SetText(chatExistDialogContentText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Dialog_Group_Open_Already_Exists_Message"));
            SetText(chatExistDialogCancelButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Cancel_Btn"));
            SetText(chatExistDialogContinueButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Continue_Btn"));
        }

        /// <summary>
        /// Reports activeSelf, so a root that is switched on but sits under an inactive parent
        /// still counts as visible. An unassigned root reads as not visible. The two checks below
        /// work the same way.
        /// </summary>
        public bool IsChatListUiVisible()
        {
            if (chatListUIRoot != null)
            {
                return chatListUIRoot.activeSelf;
            }
            return false;
        }

        public bool IsDefaultChatViewVisible()
        {
            if (scrollViewDefaultUIRoot != null)
            {
                return scrollViewDefaultUIRoot.activeSelf;
            }
            return false;
        }

        public bool IsSearchChatViewVisible()
        {
            if (scrollViewSearchUIRoot != null)
            {
                return scrollViewSearchUIRoot.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Moves from loading to the list. The right button bar shows only start-chat and search,
        /// while add-friends, filter, status options and the search bar are hidden.
        /// </summary>
        public void EnableChatListUI()
        {
            Debug.Log("[AddressBookChatListView::EnableChatListUI]");
            SetGameObjectActive(chatListUIRoot, true);
            SetGameObjectActive(listLoadingScreenUIRoot, false);

            SetGameObjectActive(rightBtRoot, true);
            SetGameObjectActive(addFriendsBtn, false);
            SetGameObjectActive(startChatBtn, true);
            SetGameObjectActive(searchBtn, true);
            SetGameObjectActive(filterBtn, false);
            SetGameObjectActive(statusOptionsRoot, false);

            SetGameObjectActive(searchBar, false);
        }

        /// <summary>
        /// Hides the list, the loading screen and both start-a-chat roots, so leaving the chat list
        /// also closes a new-chat flow that was left open.
        /// </summary>
        public void DisableChatListUI()
        {
            SetGameObjectActive(chatListUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);

            SetGameObjectActive(startChatBtn, false);
            SetGameObjectActive(searchBtn, false);

            SetGameObjectActive(searchBar, false);
            SetGameObjectActive(newChatBackBt, false);

            SetGameObjectActive(startChatRoot, false);
            SetGameObjectActive(rightStartChatRightRoot, false);
        }

        /// <summary>
        /// Keeps the list and the loading screen mutually exclusive, and closes the start-chat root
        /// so that of these three only the loading screen remains.
        /// </summary>
        public void EnableListLoadingUI()
        {
            SetGameObjectActive(chatListUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, true);
            SetGameObjectActive(startChatRoot, false);
        }

        public void EnableDefaultView()
        {
            SetGameObjectActive(scrollViewDefaultUIRoot, true);
            SetGameObjectActive(scrollViewSearchUIRoot, false);
        }

        /// <summary>
        /// Besides swapping the two scroll views, this hides the loading screen and shows the list
        /// root, so it also works when called while the loading screen is up.
        /// </summary>
        public void EnableSearchView()
        {
            SetGameObjectActive(scrollViewDefaultUIRoot, false);
            SetGameObjectActive(scrollViewSearchUIRoot, true);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(chatListUIRoot, true);
        }

        /// <summary>
        /// A ScrollRect's verticalNormalizedPosition runs from 0 at the bottom to 1 at the top, so
        /// a value at or just past 1 returns the search results to their start.
        /// </summary>
        public void ScrollSearchViewBackToTop()
        {
            if (null != scrollViewDefaultListRoot && null != scrollViewSearchUIRoot.GetComponent<UnityEngine.UI.ScrollRect>())
            {
                scrollViewSearchUIRoot.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1.001f;
            }
        }

        /// <summary>
        /// list ui -> new chat ui
        /// </summary>
        public void EnableStartAChatUI()
        {
            Debug.Log("[AddressBookChatListView::EnableStartAChatUI]");

            SetGameObjectActive(newChatBackBt, true);
            // The title is set on every entry as well as in ChangeLanguage, so the back button
            // always shows text in the current language when the flow opens.
            SetText(newChatBackButtonTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_New_Chat"));
            SetGameObjectActive(searchBar, true);

            SetGameObjectActive(startChatRoot, true);

            SetGameObjectActive(rightStartChatRightRoot, true);

            // The Next button starts disabled each time the flow opens and stays off until a
            // caller enables it through SetCreateChatGroupNextButtonInteractable.
            SetCreateChatGroupNextButtonInteractable(false);

            /// close origin list ui
            SetGameObjectActive(topButtonBar, false);
            SetGameObjectActive(chatListUIRoot, false);
            SetGameObjectActive(rightEmptyContact, false);
            SetGameObjectActive(rightChatEmpty, false);

            // rightChatView is hidden too, so a conversation does not stay visible beside the
            // new-chat right pane.
            SetGameObjectActive(rightChatView, false);

            SetGameObjectActive(listLoadingScreenUIRoot, false);
        }

        /// <summary>
        /// new chat ui -> list ui
        /// </summary>
        public void DisableStartAChatUI()
        {
            // Undoes EnableStartAChatUI and shows the empty right pane, because the conversation
            // view hidden on entry is not restored here.
            Debug.Log("[AddressBookChatListView::DisableStartAChatUI]");

            SetGameObjectActive(newChatBackBt, false);
            SetGameObjectActive(searchBar, false);

            SetGameObjectActive(startChatRoot, false);
            SetGameObjectActive(rightStartChatRightRoot, false);
            SetGameObjectActive(topButtonBar, true);
            SetGameObjectActive(chatListUIRoot, true);
            SetGameObjectActive(rightChatEmpty, true);

        }

        /// <summary>
        /// Closes the new-chat flow like DisableStartAChatUI, but leaves rightChatEmpty and
        /// rightChatView untouched for the caller to set.
        /// </summary>
        public void StartAChatSuccessfulUI()
        {
            SetGameObjectActive(newChatBackBt, false);
            SetGameObjectActive(searchBar, false);

            SetGameObjectActive(startChatRoot, false);
            SetGameObjectActive(rightStartChatRightRoot, false);

            SetGameObjectActive(topButtonBar, true);
            SetGameObjectActive(chatListUIRoot, true);

        }

        /// <summary>
        /// Spawns a chat row under targetParrent, defaulting to the default list's root. Returns
        /// null when no prefab is assigned, so callers must check the result before filling it in.
        /// </summary>
        public GameObject GenerateChatItem(Transform targetParrent = null)
        {
            if (chatItemPrefab != null)
            {
                if (targetParrent == null) targetParrent = scrollViewDefaultListRoot.transform;
                GameObject newItem = Instantiate(chatItemPrefab, targetParrent);
                return newItem;
            }
            return null;
        }

        /// <summary>
        /// Instantiates the chat row with no parent, so it lands at the scene root and the caller
        /// has to place it.
        /// </summary>
        public GameObject GenerateFakeChatItem()
        {
            if (chatItemPrefab != null)
            {
                GameObject newItem = Instantiate(chatItemPrefab);
                return newItem;
            }
            return null;
        }

        /// <summary>
        /// Also defaults the parent to the default list root when none is given. Returns null
        /// without instantiating when the guard at the top fails.
        /// </summary>
        public GameObject GenerateChatNoteSearchItem(Transform targetParrent = null)
        {
            if (chatItemPrefab != null)
            {
                if (targetParrent == null) targetParrent = scrollViewDefaultListRoot.transform;
                GameObject newItem = Instantiate(chatNoteSearchItemPrefab, targetParrent);
                return newItem;
            }
            return null;
        }


        /// <summary>
        /// The localized format string receives the count as argument {0}. For example, with
        /// privateChatsCount 3 that placeholder becomes 3. A missing label is skipped, but its
        /// count stays stored.
        /// </summary>
        private void UpdatePrivateChatsToggleLabel()
        {
            if (privateChatsToggleLabel != null)
            {
                privateChatsToggleLabel.SetText(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Search_Friend"), privateChatsCount));
            }
        }

        private void UpdateGroupChatsToggleLabel()
        {
            if (groupChatsToggleLabel != null)
            {
                groupChatsToggleLabel.SetText(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Search_Group"), groupChatsCount));
            }
        }

        private void UpdateChatNotesToggleLabel()
        {
            if (chatNotesToggleLabel != null)
            {
                chatNotesToggleLabel.SetText(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Search_Chat"), chatNotesCount));
            }
        }

        /// <summary>
        /// The count is stored before formatting so that a later language change reuses it.
        /// </summary>
        public void SetPrivateChatsToggleLabel(int number)
        {
            privateChatsCount = number;
            UpdatePrivateChatsToggleLabel();
        }

        public void SetGroupChatsToggleLabel(int number)
        {
            groupChatsCount = number;
            UpdateGroupChatsToggleLabel();
        }

        public void SetChatNotesToggleLabel(int number)
        {
            chatNotesCount = number;
            UpdateChatNotesToggleLabel();
        }

        /// <summary>
        /// The chevron and the empty hint are shown as opposites: true shows the hint and hides the
        /// chevron, false does the reverse. The two methods below follow the same rule.
        /// </summary>
        public void SetPrivateChatsEmptyTextVisible(bool value)
        {
            SetGameObjectActive(privateChatsSearchChevronIcon, !value);
            SetTextVisible(privateChatsSearchEmptyText, value);
        }

        public void SetGroupChatsEmptyTextVisible(bool value)
        {
            SetGameObjectActive(groupChatsSearchChevronIcon, !value);
            SetTextVisible(groupChatsSearchEmptyText, value);
        }

        public void SetChatNotesEmptyTextVisible(bool value)
        {
            SetGameObjectActive(chatNotesSearchChevronIcon, !value);
            SetTextVisible(chatNotesSearchEmptyText, value);
        }

        private void SetEmptyChatHistoryTextVisible(bool value)
        {
            SetTextVisible(emptyChatHistoryLabel, value);
        }

        /// <summary>
        /// 设置创建群组按钮是否可点击
        /// </summary>
        public void SetCreateGroupButtonInteractable(bool value)
        {
            // Calls SetBtnEnable only when the requested state differs from IsEnable. Unlike the
            // Next button further down, enabling this button does not also call SetBtnToNormal.
            if (createGroupButton != null && createGroupButton.IsEnable != value)
            {
                createGroupButton.SetBtnEnable(value);
            }
        }

        public void SetCreateGroupButtonVisible(bool value)
        {
            if (createGroupButton != null && createGroupButton.gameObject.activeSelf != value)
            {
                createGroupButton.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Shared guard for the visibility changes in this class. Unassigned references are
        /// skipped, and SetActive is called only when activeSelf would actually change.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// Toggles the label's whole GameObject, not just its text, with the same null and
        /// no-change guards.
        /// </summary>
        private void SetTextVisible(TextMeshProUGUI theText, bool value)
        {
            if (theText != null && theText.gameObject.activeSelf != value)
            {
                theText.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// For true, the message and button depend on the friend list. With 0 friends, the
        /// no-friend title and the add-friend button show; otherwise, the has-friend title and the
        /// new-chat button show. For false, both buttons are hidden. In either case the label's
        /// visibility follows value.
        /// </summary>
        public void SetEmptyChatHistoryUI(bool value)
        {
            if (value)
            {
                // Reads the shared address book data manager at call time, so the choice reflects
                // the friend list as it is now.
                if (VRMeetingAddressBookDataManager.instance.FriendList.Count == 0)
                {
                    SetText(emptyChatHistoryLabel, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_NoFriend_ContentEmpty_Title"));

                    SetGameObjectActive(addFriendBtn, true);
                    SetGameObjectActive(newChatBtn, false);
                }
                else
                {
                    SetText(emptyChatHistoryLabel, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_HasFriend_ContentEmpty_Title"));

                    SetGameObjectActive(addFriendBtn, false);
                    SetGameObjectActive(newChatBtn, true);
                }
            }
            else
            {
                SetGameObjectActive(addFriendBtn, false);
                SetGameObjectActive(newChatBtn, false);
            }
            SetTextVisible(emptyChatHistoryLabel, value);
        }

        private void SetText(TextMeshProUGUI theText, string value)
        {
            if (theText != null)
            {
                theText.SetText(value);
            }
        }

        /// <summary>
        /// Spawns a contact row under friendListContentRoot and returns it to the caller.
        /// </summary>
        public GameObject AddFriend(IUser user)
        {
            GameObject newItem = Instantiate(contactItemPrefab, friendListContentRoot.transform);

            return newItem;
        }

        public void SetCreateChatGroupNextButtonInteractable(bool value)
        {
            // Acts only when the state changes. When enabling, it also calls SetBtnToNormal after
            // SetBtnEnable.
            if (rightStartChatRightRootNextButton != null && rightStartChatRightRootNextButton.IsEnable != value)
            {
                rightStartChatRightRootNextButton.SetBtnEnable(value);
                if (value)
                {
                    rightStartChatRightRootNextButton.SetBtnToNormal();
                }
            }
        }

        public void enableChatGroupExistDialog(bool enable)
        {
            // The overlay and the dialog are toggled together, and only when both are assigned, so
            // this method never shows one without the other.
            if (chatExistDialogObj != null && chatExistDialogOverlayBackground != null)
            {
                chatExistDialogOverlayBackground.SetActive(enable);
                chatExistDialogObj.SetActive(enable);
            }
        }


        /// <summary>
        /// Spawns a row for the existing-group list under its own spawn root, or returns null if no
        /// prefab is assigned.
        /// </summary>
        public GameObject AddExistChatGroupItem()
        {
            if (existChatGroupItemPrefab != null)
            {
                GameObject newItem = Instantiate(existChatGroupItemPrefab, existChatGroupItemSpawnRoot.transform);
                return newItem;
            }
            return null;
        }
    }
}
