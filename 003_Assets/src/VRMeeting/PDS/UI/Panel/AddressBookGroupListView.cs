/*
 * Switches the address book's group tab between its states by turning serialized UI objects on and
 * off. The states are the group list, a loading screen, the default or search scroll view, the
 * empty and no-results messages, and the create-group flow with its right-side Next button. The
 * class keeps no state besides these references, and every toggle goes through null-tolerant
 * helpers, so any unassigned object is skipped. The empty-state text and buttons depend on whether
 * the shared data manager's friend list is empty. Callers drive the order: EnableStartAGroupUI
 * hides the list and the right panes, and DisableStartAGroupUI or StartAGroupSuccessfulUI bring
 * the top bar and the list back.
 */
using System.Collections.Generic;
using FriendGraph;
using FriendGraph.Model;
using ReadyPlayerMe.Core;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.AddressBook;
using SmartLocalization;
using TMPro;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookGroupListView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI emptyGroupChatLabel;
        [SerializeField] private GameObject addFriendBtn;
        [SerializeField] private TextMeshProUGUI addFriendBtnText;
        [SerializeField] private GameObject newGroupBtn;
        [SerializeField] private TextMeshProUGUI newGroupBtnText;
        [SerializeField] private GameObject rightBtRoot;

        // Right TopButton
        [SerializeField] private GameObject addFriendsBtn;
        [SerializeField] private GameObject createGroupBtn;

        // Right StartChat TopButtons
        [SerializeField] private GameObject startChatBtn;
        [SerializeField] private GameObject searchBtn;
        [SerializeField] private GameObject filterBtn;
        [SerializeField] private GameObject statusOptionsRoot;

        // Right StartChatRoot 
        [SerializeField] private GameObject startChatRoot;

        // Right View
        [SerializeField] private GameObject rightChatView;
        [SerializeField] private GameObject rightChatEmpty;
        [SerializeField] private GameObject rightEmptyContact;
        [SerializeField] private GameObject rightEmptySearch;
        [SerializeField] private GameObject rightEmptyGroup;

        // Right Start Chat Next Button
        [SerializeField] private GameObject rightStartChatRightRoot;
        [SerializeField] private InteractButton rightStartChatRightRootNextButton;

        // Group List Left Panel
        [SerializeField] private GameObject topButtonBar;
        [SerializeField] private GameObject newGroupBackBt;
        [SerializeField] private TextMeshProUGUI newGroupBackButtonTitleText;
        [SerializeField] private GameObject searchBar;
        [SerializeField] private GameObject groupListUIRoot;
        [SerializeField] private GameObject listLoadingScreenUIRoot;
        [SerializeField] private GameObject scrollViewDefaultUIRoot;
        [SerializeField] private GameObject scrollViewDefaultListRoot;
        [SerializeField] private GameObject scrollViewSearchUIRoot;
        [SerializeField] private GameObject groupItemPrefab;
        [SerializeField] private TextMeshProUGUI emptyGroupHistoryLabel;
        [SerializeField] private GameObject contactItemPrefab;
        [SerializeField] private GameObject friendListContentRoot;

        public void ChangeLanguage()
        {
            // Re-reads every localized label so that a language change takes effect on text that
            // is already shown.
            SetText(addFriendBtnText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Add_Friend_Btn"));
            SetText(newGroupBtnText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Create_Group_Btn"));
            // This resets the back button title to the create-group text and overwrites any title
            // set through setEditGroupBackButtonTitleText.
            SetText(newGroupBackButtonTitleText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Create_Group_Btn"));

            // Empty content
            if (VRMeetingAddressBookDataManager.instance.FriendList.Count == 0)
            {
                SetText(emptyGroupHistoryLabel, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_NoFriend_ContentEmpty_Title"));
            }
            else
            {
                SetText(emptyGroupHistoryLabel, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_No_Group_Has_Friend_Content_Empty_Message"));
            }
        }

        public bool IsGroupListUiVisible()
        {
            // Checks activeSelf rather than activeInHierarchy, so this returns true even while a
            // parent object is hidden.
            return groupListUIRoot != null && groupListUIRoot.activeSelf;
        }

        public bool IsDefaultGroupViewVisible()
        {
            return scrollViewDefaultUIRoot != null && scrollViewDefaultUIRoot.activeSelf;
        }

        public void EnableGroupListUI()
        {
            // Logs under the AddressBookChatListView tag, not this class's name, so search for
            // that tag when reading logs.
            Debug.Log("[AddressBookChatListView::EnableGroupListUI]");
            SetGameObjectActive(groupListUIRoot, true);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            // In the list state, the right button root shows only the create-group and search
            // buttons. The add-friends, start-chat and filter buttons and the status options stay
            // hidden.
            SetGameObjectActive(rightBtRoot, true);
            SetGameObjectActive(addFriendsBtn, false);
            SetGameObjectActive(createGroupBtn, true);
            SetGameObjectActive(startChatBtn, false);
            SetGameObjectActive(searchBtn, true);
            SetGameObjectActive(filterBtn, false);
            SetGameObjectActive(statusOptionsRoot, false);
            SetGameObjectActive(searchBar, false);
        }

        /// <summary>
        /// Leaves rightBtRoot, addFriendsBtn, filterBtn and statusOptionsRoot as they were, so a
        /// caller that needs those hidden must hide them separately.
        /// </summary>
        public void DisableGroupListUI()
        {
            SetGameObjectActive(groupListUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(createGroupBtn, false);
            SetGameObjectActive(startChatBtn, false);
            SetGameObjectActive(searchBtn, false);
            SetGameObjectActive(searchBar, false);
            SetGameObjectActive(newGroupBackBt, false);
            SetGameObjectActive(startChatRoot, false);
            SetGameObjectActive(rightStartChatRightRoot, false);
        }

        public void EnableListLoadingUI()
        {
            // The loading screen replaces both the list and the start-chat root; EnableGroupListUI
            // or EnableSearchView hides it again.
            SetGameObjectActive(groupListUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, true);
            SetGameObjectActive(startChatRoot, false);
        }

        public void EnableDefaultView()
        {
            SetGameObjectActive(scrollViewDefaultUIRoot, true);
            SetGameObjectActive(scrollViewSearchUIRoot, false);
        }

        public void EnableSearchView()
        {
            // Also shows the list root and hides loading, so this can be called straight from the
            // loading state.
            SetGameObjectActive(scrollViewDefaultUIRoot, false);
            SetGameObjectActive(scrollViewSearchUIRoot, true);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(groupListUIRoot, true);
        }

        public void ScrollSearchViewBackToTop()
        {
            // Only runs when the search root carries a ScrollRect. A vertical normalized position
            // of 1 is the top, and the value used here is at or above that.
            if (null != scrollViewDefaultListRoot && scrollViewSearchUIRoot.GetComponent<ScrollRect>() != null)
            {
                scrollViewSearchUIRoot.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.001f;
            }
        }

        /// <summary>
        /// With true, the empty state is shown. Example: if FriendList.Count is 0, the no-friend
        /// text and the add-friend button appear. If there are friends, the no-group text and the
        /// new-group button appear. In both cases search is disabled and the default scroll view is
        /// hidden. With false, both buttons are hidden, search is re-enabled and the default list
        /// is shown again.
        /// </summary>
        public void SetEmptyGroupListUI(bool value)
        {
            if (value)
            {
                if (VRMeetingAddressBookDataManager.instance.FriendList.Count == 0)
                {
                    SetText(emptyGroupHistoryLabel, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_NoFriend_ContentEmpty_Title"));
                    SetGameObjectActive(addFriendBtn, true);
                    SetGameObjectActive(newGroupBtn, false);
                }
                else
                {
                    SetText(emptyGroupHistoryLabel, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_No_Group_Has_Friend_Content_Empty_Message"));
                    SetGameObjectActive(addFriendBtn, false);
                    SetGameObjectActive(newGroupBtn, true);
                }
                // SetButtonInteractable turns off both the button state and its collider, so
                // search cannot be hovered or pressed while the list is empty.
                SetButtonInteractable(searchBtn, false);
                SetGameObjectActive(scrollViewDefaultUIRoot, false);
            }
            else
            {
                SetGameObjectActive(addFriendBtn, false);
                SetGameObjectActive(newGroupBtn, false);
                SetButtonInteractable(searchBtn, true);
                SetGameObjectActive(scrollViewDefaultUIRoot, true);
            }
            // In both branches the label's visibility follows value, so it always matches the
            // state that was chosen.
            SetTextVisible(emptyGroupHistoryLabel, value);
        }

        public void ShowSearchGroupEmptyResultsUI()
        {
            // Reuses the empty-history label for the no-results text. Among the list's children,
            // both scroll views, loading and both buttons are hidden, while the list root itself
            // is shown.
            SetText(emptyGroupHistoryLabel, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_Search_No_Results_Message"));
            SetGameObjectActive(scrollViewDefaultUIRoot, false);
            SetGameObjectActive(scrollViewSearchUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(addFriendBtn, false);
            SetGameObjectActive(newGroupBtn, false);
            SetTextVisible(emptyGroupHistoryLabel, true);
            SetGameObjectActive(groupListUIRoot, true);
        }

        // Create New Group START
        public void EnableStartAGroupUI()
        {
            // Enters the create-group flow. It shows the back button with the create title, the
            // search bar, the start-chat root and the right Next area. It hides the top bar, the
            // list, loading, and every right-side empty or chat pane.
            Debug.Log("[AddressBookGroupListView::EnableStartAGroupUI]");
            SetGameObjectActive(newGroupBackBt, true);
            SetText(newGroupBackButtonTitleText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Create_Group_Btn"));
            SetGameObjectActive(searchBar, true);
            SetGameObjectActive(startChatRoot, true);
            SetGameObjectActive(rightStartChatRightRoot, true);
            // The Next button starts disabled; the caller enables it through
            // SetCreateGroupNextButtonInteractable once a selection allows it.
            SetCreateGroupNextButtonInteractable(false);
            SetGameObjectActive(topButtonBar, false);
            SetGameObjectActive(groupListUIRoot, false);
            SetGameObjectActive(rightEmptyGroup, false);
            SetGameObjectActive(rightEmptyContact, false);
            SetGameObjectActive(rightEmptySearch, false);
            SetGameObjectActive(rightChatEmpty, false);
            SetGameObjectActive(rightChatView, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
        }

        public void setEditGroupBackButtonTitleText(string title)
        {
            // Call this after EnableStartAGroupUI, because that method resets the title to the
            // create-group text.
            SetText(newGroupBackButtonTitleText, title);
        }

        public void DisableStartAGroupUI()
        {
            Debug.Log("[AddressBookGroupListView::DisableStartAGroupUI]");
            SetGameObjectActive(newGroupBackBt, false);
            SetGameObjectActive(searchBar, false);
            SetGameObjectActive(startChatRoot, false);
            SetGameObjectActive(rightStartChatRightRoot, false);
            SetGameObjectActive(topButtonBar, true);
            SetGameObjectActive(groupListUIRoot, true);
            // Unlike StartAGroupSuccessfulUI, cancelling shows the empty-group pane on the right.
            // The right chat view and the other empty panes stay hidden.
            SetGameObjectActive(rightEmptyGroup, true);
        }

        /// <summary>
        /// Same as DisableStartAGroupUI except that it leaves rightEmptyGroup untouched, so after a
        /// group is created the caller decides which right pane to show.
        /// </summary>
        public void StartAGroupSuccessfulUI()
        {
            SetGameObjectActive(newGroupBackBt, false);
            SetGameObjectActive(searchBar, false);
            SetGameObjectActive(startChatRoot, false);
            SetGameObjectActive(rightStartChatRightRoot, false);
            SetGameObjectActive(topButtonBar, true);
            SetGameObjectActive(groupListUIRoot, true);
        }

        // Create New Group END

        public GameObject GenerateGroupItem(Transform targetParrent = null)
        {
            // Returns null when no prefab is assigned. A null parent falls back to the default
            // list root, so new items land in the default scroll view unless a parent is given.
            if (groupItemPrefab != null)
            {
                return Instantiate(groupItemPrefab, (targetParrent != null) ? targetParrent : scrollViewDefaultListRoot.transform);
            }
            return null;
        }

        public void SetCreateGroupNextButtonInteractable(bool value)
        {
            // The IsEnable comparison skips a call that would not change the state. Enabling also
            // resets the button's look to normal; disabling only calls SetBtnEnable(false).
            if (rightStartChatRightRootNextButton != null && rightStartChatRightRootNextButton.IsEnable != value)
            {
                rightStartChatRightRootNextButton.SetBtnEnable(value);
                if (value)
                {
                    rightStartChatRightRootNextButton.SetBtnToNormal();
                }
            }
        }

        public GameObject AddFriend(IUser user)
        {
            // Returns a bare instance under the friend list content root, which the caller then
            // fills in. It needs both contactItemPrefab and friendListContentRoot to be assigned.
            return Instantiate(contactItemPrefab, friendListContentRoot.transform);
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // Skips null objects, and skips SetActive when the object is already in the requested
            // state.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        private void SetText(TextMeshProUGUI theText, string value)
        {
            // Skips an unassigned label, so a missing text reference leaves that part of the UI
            // blank without throwing.
            if (theText != null)
            {
                theText.SetText(value, true);
            }
        }

        private void SetTextVisible(TextMeshProUGUI theText, bool value)
        {
            // Toggles the label's GameObject rather than the component, and only when its state
            // actually changes.
            if (theText != null && theText.gameObject.activeSelf != value)
            {
                theText.gameObject.SetActive(value);
            }
        }

        private void SetButtonInteractable(GameObject obj, bool value)
        {
            if (obj != null)
            {
                // Objects without an InteractButton are left alone.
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
