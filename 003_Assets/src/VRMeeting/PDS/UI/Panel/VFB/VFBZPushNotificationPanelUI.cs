/*
 * Drives the show/hide state and localized text of a chat list panel. MixedChat pairs a chat item
 * mode with a business chat. AddressBookChatListView exposes methods that move the panel between
 * its loading, list, default-scroll, search, empty-history and start-chat states, and open or
 * close an overlay dialog. Most toggles go through null-checked helpers that call SetActive only
 * when the state changes, so an unassigned inspector reference is skipped without error. The three
 * toggle-label counts are kept in fields so ChangeLanguage can rebuild those labels from new
 * localized format strings.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using RestSharp;
using TMPro;
using SmartLocalization;
using VRMeeting.Altatro.BusinessCommunity;
using FriendGraph.Business;
using System.Linq;
using Photon.Pun;
using VRMeeting.CQRE;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Menu.Panel.VFB;
using VRMeeting.Mission;
using VRMeeting.PDS.UI.Panel.VFB.CreateWorlds;
using VRMeeting.PDS.UI.Panel.VFB.Component;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    /// Holds a chat item mode together with its business chat; both values are set once in the
    /// constructor and are read-only afterwards.
    /// </summary>
    class MixedChat
    {
        public ChatItemMode ChatItemMode { get; }
        public IBusinessChat Chat { get; }

        public MixedChat(ChatItemMode chatItemMode, IBusinessChat chat)
        {
            ChatItemMode = chatItemMode;
            Chat = chat;
        }
    }

    /// <summary>
    /// Owns the scene references for the chat list panel and switches them on and off, while other
    /// code decides when each state applies. Methods that read the user's organization go through
    /// VRMeetingVFBCommunityManager.instance.Me, so that instance must exist before they run.
    /// </summary>
    public class AddressBookChatListView : MonoBehaviour
    {
        [SerializeField] private GameObject chatListUIRoot;
        [SerializeField] private GameObject startChatRoot;
        [SerializeField] private GameObject listLoadingScreenUIRoot;
        [SerializeField] private GameObject scrollViewDefaultUIRoot;
        [SerializeField] private GameObject scrollViewDefaultListRoot;
        [SerializeField] private GameObject scrollViewSearchUIRoot;

        [SerializeField]
        private GameObject chatItemPrefab;

        [SerializeField]
        private GameObject chatNoteSearchItemPrefab;

        [SerializeField]
        private GameObject emptyChatHistory;

        [SerializeField]
        private TextMeshProUGUI emptyChatHistoryLabel;

        // Chat List UI

        [SerializeField]
        private GameObject newGroupBtn;

        [SerializeField]
        private TextMeshProUGUI newGroupBtnText;

        [SerializeField]
        private GameObject newChatBtn;

        [SerializeField]
        private TextMeshProUGUI newChatBtnText;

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
        private GameObject groupPlusChatBtn;

        [SerializeField]
        private GameObject startChatBtn;

        [SerializeField]
        private GameObject searchBtn;

        [SerializeField]
        private GameObject filterBtn;

        [SerializeField]
        private GameObject statusOptionsRoot;

        // Start Chat UI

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

        //TopBar

        [SerializeField]
        private GameObject topButtonBar;

        //SearchRoot

        [SerializeField]
        private TextMeshProUGUI organizationMembersTitleText;

        [SerializeField]
        private GameObject searchBar;

        [SerializeField]
        private GameObject friendListContentRoot;

        [SerializeField]
        private GameObject contactItemPrefab;

        [SerializeField]
        private int iconNumberInGroup = 4;

        //overlay dialog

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

        //back button

        [SerializeField]
        private GameObject newChatBackBt;

        [SerializeField]
        private TextMeshProUGUI newChatBackButtonTitleText;

        /// <summary>
        /// Last numbers passed to the Set...ToggleLabel methods, kept so the labels can be
        /// re-formatted in another language. They start at 0, so a language change before any Set
        /// call shows a count of 0.
        /// </summary>
        private int privateChatsCount;
        private int groupChatsCount;
        private int chatNotesCount;

        /// <summary>
        /// Rebuilds the three count labels from the stored counts and re-reads every static string
        /// from LanguageManager. The empty-history label gets a different key here than the one
        /// SetEmptyChatHistoryUI writes, so whichever of the two ran last decides its text.
        /// </summary>
        public void ChangeLanguage()
        {
            UpdatePrivateChatsToggleLabel();
            UpdateGroupChatsToggleLabel();
            UpdateChatNotesToggleLabel();
            SetText(newChatBtnText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_New_Chat"));
            SetText(newGroupBtnText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Create_Group_Btn"));
            SetText(privateChatsSearchEmptyText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_SearchHint_None"));
            SetText(groupChatsSearchEmptyText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_SearchHint_None"));
            SetText(chatNotesSearchEmptyText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_SearchHint_None"));
            SetText(emptyChatHistoryLabel, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_ContentEmpty_Title"));
            SetText(chatExistDialogTitleText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Title"));
            SetText(chatExistDialogContentText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Dialog_Group_Open_Already_Exists_Message"));
            SetText(chatExistDialogCancelButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Cancel_Btn"));
            SetText(chatExistDialogContinueButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Dialog_Group_Already_Exists_Continue_Btn"));
        }

        /// <summary>
        /// Reads activeSelf, which is the object's own flag: it can be true while a parent is
        /// hidden. An unassigned root gives false.
        /// </summary>
        public bool IsChatListUiVisible()
        {
            if (this.chatListUIRoot != null)
            {
                return this.chatListUIRoot.activeSelf;
            }

            return false;
        }

        public bool IsDefaultChatViewVisible()
        {
            if (this.scrollViewDefaultUIRoot != null)
            {
                return this.scrollViewDefaultUIRoot.activeSelf;
            }

            return false;
        }

        public bool IsSearchChatViewVisible()
        {
            if (this.scrollViewSearchUIRoot != null)
            {
                return this.scrollViewSearchUIRoot.activeSelf;
            }

            return false;
        }

        /// <summary>
        /// Shows the list with the right-hand buttons and hides the loading screen, search, filter,
        /// status options and search bar. The group-plus button appears only when the current user
        /// has an organization. startChatRoot is left as it is.
        /// </summary>
        public void EnableChatListUI()
        {
            Debug.Log("[AddressBookChatListView::EnableChatListUI]");
            SetGameObjectActive(chatListUIRoot, true);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(rightBtRoot, true);
            SetGameObjectActive(groupPlusChatBtn, AddressBookCommonUtils.HasOrganization(VRMeetingVFBCommunityManager.instance.Me));
            SetGameObjectActive(startChatBtn, true);
            SetGameObjectActive(searchBtn, false);
            SetGameObjectActive(filterBtn, false);
            SetGameObjectActive(statusOptionsRoot, false);
            SetGameObjectActive(searchBar, false);
        }

        /// <summary>
        /// Hides the list, loading screen, start-chat root and its buttons. rightBtRoot, the search
        /// bar and the default/search scroll views keep their current state.
        /// </summary>
        public void DisableChatListUI()
        {
            SetGameObjectActive(chatListUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(groupPlusChatBtn, false);
            SetGameObjectActive(startChatBtn, false);
            SetGameObjectActive(searchBtn, false);
            SetGameObjectActive(startChatRoot, false);
        }

        /// <summary>
        /// Loading state: list and start-chat roots are hidden while the loading screen shows.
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
        /// Also forces the list root on and the loading screen off, so search results can be shown
        /// straight from the loading state.
        /// </summary>
        public void EnableSearchView()
        {
            SetGameObjectActive(scrollViewDefaultUIRoot, false);
            SetGameObjectActive(scrollViewSearchUIRoot, true);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(chatListUIRoot, true);
        }

        public void ScrollSearchViewBackToTop()
        {
            if (null != scrollViewSearchUIRoot &&
                null != scrollViewSearchUIRoot.GetComponent<ScrollRect>())
            {
                // A vertical normalized position of 1 is the top of a Unity ScrollRect; the value
                // here is set just past that top edge.
                scrollViewSearchUIRoot.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.001f;
            }
        }

        /// <summary>
        /// Scrolls the default list so the item whose ChatActorIri equals targetChatIri is roughly
        /// in view. It resets to the top, then collects the item controllers in hierarchy order.
        /// GetComponentsInChildren skips inactive items by default, so hidden items neither count
        /// nor take part in the match. If no item matches, the list stays at the top.
        /// </summary>
        public void scrollToSpecificChatItem(string targetChatIri)
        {
            if (this.scrollViewDefaultListRoot == null)
            {
                Debug.Log("[AddressBookChatListView][scrollToSpecificChatItem] scrollViewDefaultListRoot is null");
                return;
            }

            if (this.scrollViewDefaultUIRoot == null)
            {
                Debug.Log("[AddressBookChatListView][scrollToSpecificChatItem] scrollViewDefaultUIRoot is null");
                return;
            }

            ScrollRect scrollRect = this.scrollViewDefaultUIRoot.GetComponent<ScrollRect>();
            if (scrollRect == null)
            {
                Debug.Log("[AddressBookChatListView][scrollToSpecificChatItem] scrollViewDefaultUIRoot scrollRect is null");
                return;
            }

            scrollRect.verticalNormalizedPosition = 1.0f;
            List<AddressBookChatItemController> chatItemList = new List<AddressBookChatItemController>();
            chatItemList.AddRange(this.scrollViewDefaultListRoot.GetComponentsInChildren<AddressBookChatItemController>());
            // With fewer than 3 items the list stays at the top set just above; at least two items
            // are also needed to measure the spacing below.
            if (chatItemList.Count < 3)
            {
                Debug.Log("[AddressBookChatListView][scrollToSpecificChatItem] Don't need to scroll.");
                return;
            }

            // Row spacing is taken as the y gap between the first two items, which assumes equal
            // rows laid out downward. Example: first at y = -50 and second at y = -150 gives a
            // height of 100. With content 2000 high, objectRatio is 0.05.
            var chatItemHeight = chatItemList[0].GetComponent<RectTransform>().localPosition.y - chatItemList[1].GetComponent<RectTransform>().localPosition.y;
            var totalContentHeight = scrollRect.content.rect.height;
            var objectRatio = chatItemHeight / totalContentHeight;
            for (int i = 0; i < chatItemList.Count; ++i)
            {
                if (chatItemList[i].ChatActorIri == targetChatIri)
                {
                    // The first four items go to the top and the last four to the bottom. With 20
                    // items, indices 0–3 give 1.0 and indices 16–19 give 0.0.
                    if (i < 4)
                    {
                        scrollRect.verticalNormalizedPosition = 1.0f;
                        return;
                    }
                    else if (i >= chatItemList.Count - 4)
                    {
                        scrollRect.verticalNormalizedPosition = 0.0f;
                        return;
                    }

                    // Example: i = 9 with objectRatio 0.05 gives targetPosition 0.5, so the
                    // position becomes 1 − 0.5 = 0.5. The clamp keeps the result in 0..1 when the
                    // ratio estimate overshoots.
                    var targetPosition = (i + 1) * objectRatio;
                    scrollRect.verticalNormalizedPosition = Mathf.Clamp(1.0f - targetPosition, 0f, 1f);
                    // Forces the canvas layout to rebuild right away after the new position is
                    // set.
                    Canvas.ForceUpdateCanvases();
                    Debug.Log($"[AddressBookChatListView][scrollToSpecificChatItem] ChatName:{chatItemList[i].ChatName}, totalHeight:{totalContentHeight}, targetHeight:{chatItemHeight}, targetPosition:{targetPosition}, \n objectRatio:{objectRatio}, scrollRect.verticalNormalizedPosition:{scrollRect.verticalNormalizedPosition}");
                    break;
                }
            }
        }

        /// <summary>
        /// Leaves the start-chat flow and returns to the list: it hides the back button, search bar
        /// and both start-chat panels, then shows the top bar and the list root.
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
        /// Returns null when no prefab is assigned. Without a parent argument the item goes under
        /// scrollViewDefaultListRoot, which then must be assigned. The caller owns the new object
        /// and must destroy it.
        /// </summary>
        public GameObject GenerateChatItem(Transform targetParrent = null)
        {
            if (this.chatItemPrefab != null)
            {
                GameObject chatItem = GameObject.Instantiate(this.chatItemPrefab, targetParrent != null ? targetParrent : this.scrollViewDefaultListRoot.transform);
                return chatItem;
            }

            return null;
        }

        /// <summary>
        /// Instantiates the chat item prefab at scene root with no parent. Placement and
        /// destruction are left to the caller; returns null without a prefab.
        /// </summary>
        public GameObject GenerateFakeChatItem()
        {
            if (this.chatItemPrefab != null)
            {
                GameObject chatItem = GameObject.Instantiate(this.chatItemPrefab);
                return chatItem;
            }

            return null;
        }

        /// <summary>
        /// Same parent rule as GenerateChatItem, but uses the chat-note search prefab.
        /// </summary>
        public GameObject GenerateChatNoteSearchItem(Transform targetParrent = null)
        {
            if (this.chatNoteSearchItemPrefab != null)
            {
                GameObject chatItem = GameObject.Instantiate(this.chatNoteSearchItemPrefab, targetParrent != null ? targetParrent : this.scrollViewDefaultListRoot.transform);
                return chatItem;
            }

            return null;
        }

        /// <summary>
        /// The stored count is passed as format argument 0, so the localized string has to be a
        /// valid string.Format pattern.
        /// </summary>
        private void UpdatePrivateChatsToggleLabel()
        {
            if (privateChatsToggleLabel != null)
            {
                privateChatsToggleLabel.SetText(string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Search_Friend"), privateChatsCount));
            }
        }

        private void UpdateGroupChatsToggleLabel()
        {
            if (groupChatsToggleLabel != null)
            {
                groupChatsToggleLabel.SetText(string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Search_Group"), groupChatsCount));
            }
        }

        private void UpdateChatNotesToggleLabel()
        {
            if (chatNotesToggleLabel != null)
            {
                chatNotesToggleLabel.SetText(string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Search_Chat"), chatNotesCount));
            }
        }

        /// <summary>
        /// Stores the count before refreshing the label, so a later ChangeLanguage shows the same
        /// number.
        /// </summary>
        public void SetPrivateChatsToggleLabel(int number)
        {
            this.privateChatsCount = number;
            UpdatePrivateChatsToggleLabel();
        }

        public void SetGroupChatsToggleLabel(int number)
        {
            this.groupChatsCount = number;
            UpdateGroupChatsToggleLabel();
        }

        public void SetChatNotesToggleLabel(int number)
        {
            this.chatNotesCount = number;
            UpdateChatNotesToggleLabel();
        }

        /// <summary>
        /// The empty-result text and the chevron are shown in turn: true shows the text and hides
        /// the chevron, false does the reverse.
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

        /// <summary>
        /// Calls SetBtnEnable only when the button's IsEnable differs from the requested value; a
        /// missing button is ignored.
        /// </summary>
        public void SetCreateGroupButtonInteractable(bool value)
        {
            if (createGroupButton != null && createGroupButton.IsEnable != value)
            {
                createGroupButton.SetBtnEnable(value);
            }
        }

        /// <summary>
        /// Toggles the button's own GameObject only when its activeSelf differs from the request.
        /// </summary>
        public void SetCreateGroupButtonVisible(bool value)
        {
            if (createGroupButton != null && createGroupButton.gameObject.activeSelf != value)
            {
                createGroupButton.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Shared guard for visibility changes: it skips unassigned objects and objects already in
        /// the requested state.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// Same guard as SetGameObjectActive, applied to the GameObject that holds a text
        /// component.
        /// </summary>
        private void SetTextVisible(TextMeshProUGUI theText, bool value)
        {
            if (theText != null && theText.gameObject.activeSelf != value)
            {
                theText.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// true shows the empty-history panel and its label and hides the default scroll view;
        /// false does the reverse. Both organization branches write the same label key; they differ
        /// only in showing newGroupBtn. Example: a user with an organization and no chats gets both
        /// create buttons. Once chats exist (false), the create buttons hide and group-plus comes
        /// back for that user.
        /// </summary>
        public void SetEmptyChatHistoryUI(bool value)
        {
            if (value)
            {
                if (AddressBookCommonUtils.HasOrganization(VRMeetingVFBCommunityManager.instance.Me))
                {
                    SetText(emptyChatHistoryLabel, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_NoChat_Without_Org_ContentEmpty_Title"));
                    SetGameObjectActive(newGroupBtn, true);
                    SetGameObjectActive(newChatBtn, true);
                }
                else
                {
                    SetText(emptyChatHistoryLabel, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_NoChat_Without_Org_ContentEmpty_Title"));
                    SetGameObjectActive(newGroupBtn, false);
                    SetGameObjectActive(newChatBtn, true);
                }
            }
            else
            {
                SetGameObjectActive(newGroupBtn, false);
                SetGameObjectActive(newChatBtn, false);
            }

            SetGameObjectActive(scrollViewDefaultUIRoot, !value);
            SetGameObjectActive(emptyChatHistory, value);
            SetTextVisible(emptyChatHistoryLabel, value);
            // Group-plus shows only when there is history and the user has an organization;
            // startChatBtn follows the history flag alone.
            SetGameObjectActive(groupPlusChatBtn, !value && AddressBookCommonUtils.HasOrganization(VRMeetingVFBCommunityManager.instance.Me));
            SetGameObjectActive(startChatBtn, !value);
        }

        /// <summary>
        /// Null-safe text write used by every label update in this class.
        /// </summary>
        private void SetText(TextMeshProUGUI theText, string value)
        {
            if (theText != null)
            {
                theText.SetText(value);
            }
        }

        /// <summary>
        /// Changes the Next button only when its enabled state differs. On a switch to enabled it
        /// also calls SetBtnToNormal; a button that is already enabled keeps its current look.
        /// </summary>
        public void SetCreateChatGroupNextButtonInteractable(bool value)
        {
            if (rightStartChatRightRootNextButton != null && rightStartChatRightRootNextButton.IsEnable != value)
            {
                rightStartChatRightRootNextButton.SetBtnEnable(value);

                if (value == true)
                {
                    rightStartChatRightRootNextButton.SetBtnToNormal();
                }
            }
        }

        /// <summary>
        /// Shows or hides the dialog together with its overlay background. If either reference is
        /// missing, neither is touched, so the two never get out of step.
        /// </summary>
        public void enableChatGroupExistDialog(bool enable)
        {
            if (this.chatExistDialogObj != null && this.chatExistDialogOverlayBackground != null)
            {
                this.chatExistDialogOverlayBackground.SetActive(enable);
                this.chatExistDialogObj.SetActive(enable);
            }
        }
    }
}
