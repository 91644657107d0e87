/*
 * Drives the new-chat contact picker in the address book. A new-chat press clears the cached
 * members, wires the search bar, fetches the signed-in user's org members asynchronously and
 * builds one contact item per member, except the current user. Fetched members are kept in
 * storedMembers. A keyword search filters them on a coroutine by name or email, ignoring case, and
 * renders the matches as a separate set of items. Selecting any item raises an address-book event
 * and then calls startChatCallback. Closing the search destroys the result items and restores the
 * start-chat UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FriendGraph.Business;
using FriendGraph.Model;
using UnityEngine.UI.ProceduralImage;
using VRMeeting.Altatro.BusinessCommunity;
using CommonComponent;
using VRMeeting.Model.PDS;
using VRMeeting.Events.PDS;
using Event = VRMeeting.Events.PDS.Event;
using UnityEngine.Events;
using FriendGraph;

namespace VRMeeting.PDS.UI.Panel.VFB {
    public class AddressBookNewChatController : MonoBehaviour {

        /// <summary>
        /// Items built from the org-member fetch. They are destroyed and rebuilt on each non-empty
        /// fetch.
        /// </summary>
        private List<AddressBookContactItemController> orgMembersGameObjectList = new List<AddressBookContactItemController>();

        /// <summary>
        /// Items for the latest search results. They are replaced on each search that finds members
        /// and destroyed when the search bar is closed.
        /// </summary>
        private List<AddressBookContactItemController> searchedMembersGameObjectList = new List<AddressBookContactItemController>();

        [SerializeField]
        private AddressBookChatListView addressBookChatListView;

        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaNewChatView;

        [SerializeField]
        private AddressBookSearchBarController addressBookSearchBarController;

        public Action backButtonCallback;
        /// <summary>
        /// Invoked with the chosen user after the selection event has been raised on the event bus.
        /// </summary>
        public Action<IBusinessUser> startChatCallback;
        public Action<IBusinessChat> searchedResultCallback;

        /// <summary>
        /// Keyword of the latest non-empty search, passed to result items through SetUser. It is
        /// reset to empty whenever the start-chat UI is enabled.
        /// </summary>
        private string currentSearchMembersKeyword = "";
        private IEnumerator checkChatGroupHasSameMembersCoroutine;
        /// <summary>
        /// Handle to the running search coroutine, kept so a newer search can stop the older one
        /// before it reports.
        /// </summary>
        private IEnumerator generateSearchedMemberListByKeywordCoroutine;
        /// <summary>
        /// Source list for keyword search. It is cleared on each new-chat press and appended to by
        /// each non-empty fetch.
        /// </summary>
        private List<IBusinessUser> storedMembers = new List<IBusinessUser>();

        /// <summary>
        /// Re-localizes the view each time this object becomes active, so text is current even if
        /// the language changed while it was hidden.
        /// </summary>
        private void OnEnable() {
            addressBookDetailAreaNewChatView.ChangeLanguage();
            SetCallbacks();
        }

        public void SetCallbacks() {
        }

        public void ClearCallbacks() {
        }

        private void OnDisable() {
        }

        /// <summary>
        /// Only a language change re-localizes the view. Events for any other setting are ignored.
        /// </summary>
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent) {
            if (theEvent.settingItemId == SettingsItemId.Language) {
                addressBookDetailAreaNewChatView.ChangeLanguage();
            }
        }

        #region Search New Chat
        public void EnableStartChatUIs() {
            // Writes the shared static page state on the address book controller, so other code
            // reading CurrentActiveChatPage sees the new-chat page.
            PDSPanelAddressBookController.CurrentActiveChatPage = PDSPanelAddressBookController.ActiveChatPage.ChatNewChat;
            addressBookDetailAreaNewChatView.EnableStartAChatUI(5, true);
            addressBookSearchBarController.SetHintText("STRING_AddressBook2_Search_Hint");
            // Because the keyword is cleared here, closing a search also drops the keyword used
            // for result highlighting.
            currentSearchMembersKeyword = string.Empty;
        }

        public void DisableStartChatUIs() {
            addressBookDetailAreaNewChatView.DisableStartAChatUI();
        }

        public void OnNewChatButtonPress() {
            Debug.Log("[AddressBookNewChatController][OnNewChatButtonPress]");

            // Clearing before the fetch keeps storedMembers to this press's members instead of
            // adding them to an earlier fetch's.
            storedMembers.Clear();

            addressBookSearchBarController.SetSearchBar("STRING_AddressBook2_Search_Hint", OnSearchBarSearchButtonClick, OnSearchBarCloseButtonClick);

            EnableStartChatUIs();
            // Always loads the signed-in user's own organization.
            ShowOrgMembersList(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId);
        }

        public void ShowOrgMembersList(string orgId) {
            Debug.Log("[AddressBookNewChatController][ShowOrgMembersList]");

            VRMeetingVFBCommunityManager.instance.RetrieveOrgMembers(orgId, OnRetrieveOrgMembersCompleted, OnRetrieveOrgMembersFailed);
        }

        private void OnRetrieveOrgMembersCompleted(List<IBusinessUser> members) {
            Debug.Log(string.Format("[AddressBookNewChatController][OnRetrieveOrgMembersCompleted] members count: {0}",
                    members.Count));

            // An empty result returns early, leaving existing items and the member count text
            // untouched.
            if (members.Count == 0) {
                return;
            }

            // Old rows are destroyed first so a repeated fetch does not stack duplicate items.
            if (orgMembersGameObjectList != null && orgMembersGameObjectList.Count > 0) {
                foreach (AddressBookContactItemController item in orgMembersGameObjectList) {
                    GameObject.Destroy(item.gameObject);
                }
                orgMembersGameObjectList.Clear();
            }

            storedMembers.AddRange(members);

            // The count includes the current user, who gets no item. For example, 10 members
            // including the user show 10 here but build 9 items.
            addressBookDetailAreaNewChatView.SetOrgMembersNumbersText(members.Count);

            for (int i = 0; i < members.Count; i++) {
                IBusinessUser member = members[i];
                // Members are matched to the current user by Iri, not by name.
                if (member.Iri != VRMeetingVFBCommunityManager.instance.Me.Iri) {
                    // Show own org members
                    GameObject addressBookContactItem = addressBookDetailAreaNewChatView.AddOrgMember(member);
                    if (addressBookContactItem != null) {
                        addressBookContactItem.name = "ContactItem_" + member.Name;
                        AddressBookContactItemController addressBookContactItemController = addressBookContactItem.GetComponent<AddressBookContactItemController>();
                        if (addressBookContactItemController != null) {
                            addressBookContactItemController.selectedCallback = OnUserSelected;
                            // Org items get a null keyword, unlike search results, which receive
                            // the active keyword.
                            addressBookContactItemController.SetUser(member, true, true, null);

                            // Only items carrying the controller are tracked. An item without it
                            // stays in the view and is not destroyed on refresh.
                            orgMembersGameObjectList.Add(addressBookContactItemController);
                        }
                    }
                }
            }

        }

        private void OnRetrieveOrgMembersFailed(ErrorResponse errorResponse) {
            Debug.Log("[AddressBookNewChatController][OnRetrieveOrgMembersFailed] " + errorResponse.Msg);
        }

        public void OnUserSelected(IBusinessUser user) {

            Debug.Log("[AddressBookNewChatController][OnUserSelected] Select user " + SyncStringUtils.GetHideString(user.Name, 3));

            // The event is raised before startChatCallback, so event listeners run first.
            CommonComponent.EventBus.TriggerEvent<PDSPanelAddressBookController.AddressBookUserProfileChatPressed>(new PDSPanelAddressBookController.AddressBookUserProfileChatPressed(user));

            startChatCallback?.Invoke(user);
        }

        public void OnUserUnSelected(IBusinessUser user) {
            Debug.Log("[AddressBookNewChatController][OnUserUnSelected] Unselect user " + SyncStringUtils.GetHideString(user.Name, 3));
        }

        //用keyword search

        public void OnSearchBarSearchButtonClick(string val) {
            Debug.Log("[AddressBookNewChatController][OnSearchBarSearchButtonClick] " + val);
            SearchMembers(val);
        }

        public void OnSearchBarCloseButtonClick() {
            Debug.Log("[AddressBookNewChatController][OnSearchBarCloseButtonClick]");
            addressBookDetailAreaNewChatView.EnableEmptySearchUI(false);
            handleSearchBarCloseButtonClick();
        }

        private void SearchMembers(string keyword) {
            // An empty keyword or a lone newline is ignored. No loading state is shown and earlier
            // results stay on screen.
            if (string.IsNullOrEmpty(keyword) || keyword == "\n") {
                Debug.Log("[AddressBookNewChatController][SearchMembers] Search keyword is empty. Display member list.");
                return;
            }

            addressBookDetailAreaNewChatView.EnableListLoadingUI(true);

            // Set before starting the coroutine, so the completion handler passes the same keyword
            // that produced the results.
            currentSearchMembersKeyword = keyword;
            SearchMembersByKeyword(keyword, storedMembers, OnSearchMemberListCompleted);
        }

        private void SearchMembersByKeyword(string keyword, List<IBusinessUser> members, Action<List<IBusinessUser>> completedCallback) {
            Debug.Log("[AddressBookNewChatController][SearchMembersByKeyword]: " + keyword);
            // Stops any pending search so only the newest keyword reports. Otherwise a slower,
            // older run could overwrite newer results.
            if (generateSearchedMemberListByKeywordCoroutine != null) {
                StopCoroutine(generateSearchedMemberListByKeywordCoroutine);
            }
            generateSearchedMemberListByKeywordCoroutine = DoGenerateSearchedMemberListByKeywordCoroutine(keyword, members, completedCallback);
            StartCoroutine(generateSearchedMemberListByKeywordCoroutine);
        }

        private IEnumerator DoGenerateSearchedMemberListByKeywordCoroutine(string keyword, List<IBusinessUser> members, Action<List<IBusinessUser>> completedCallback) {
            // Defers the filtering by one frame, after the loading UI has been enabled by
            // SearchMembers.
            yield return null;
            List<IBusinessUser> resultMembers = new List<IBusinessUser>();
            foreach (IBusinessUser member in members) {
                // Case-insensitive substring match on name or email. For example, "AN" matches the
                // name "Dana". The current user is not excluded here, unlike in the org list.
                if (member.Name.ToLower().Contains(keyword.ToLower()) ||
                    (member.Email.ToLower().Contains(keyword.ToLower()))) {
                    resultMembers.Add(member);
                }
            }

            // Results are sorted ascending by name using string.CompareTo, which is
            // culture-sensitive.
            resultMembers.Sort((x, y) => x.Name.CompareTo(y.Name));

            completedCallback?.Invoke(resultMembers);
        }

        private void OnSearchMemberListCompleted(List<IBusinessUser> members) {
            // No match ends loading and shows the empty-search state. Items from an earlier search
            // are not removed on this path.
            if (members.Count == 0) {
                Debug.Log("[AddressBookNewChatController][OnGeneratePurposeMemberListCompleted]: no members found");
                addressBookDetailAreaNewChatView.EnableListLoadingUI(false);
                addressBookDetailAreaNewChatView.EnableEmptySearchUI(true);
            } else {
                ShowSearchedMembersList(members, currentSearchMembersKeyword);
            }
        }

        private void handleSearchBarCloseButtonClick() {
            currentSearchMembersKeyword = "";
            // Clears the result rows but leaves the org items in place, so no new fetch is needed
            // to return to the member list.
            addressBookDetailAreaNewChatView.EnableListLoadingUI(true);
            if (searchedMembersGameObjectList != null && searchedMembersGameObjectList.Count > 0) {
                foreach (AddressBookContactItemController item in searchedMembersGameObjectList) {
                    GameObject.Destroy(item.gameObject);
                }
                searchedMembersGameObjectList.Clear();
            }
            // Also resets the page state and the search hint, putting the view back to its
            // new-chat starting state.
            EnableStartChatUIs();
        }

        private void ShowSearchedMembersList(List<IBusinessUser> members, string keyword) {
            // Loading stays on while the old result rows are destroyed and new ones are built,
            // then is turned off below.
            addressBookDetailAreaNewChatView.EnableListLoadingUI(true);
            if (searchedMembersGameObjectList != null && searchedMembersGameObjectList.Count > 0) {
                foreach (AddressBookContactItemController item in searchedMembersGameObjectList) {
                    GameObject.Destroy(item.gameObject);
                }
                searchedMembersGameObjectList.Clear();
            }

            foreach (IBusinessUser member in members) {
                GameObject addressBookContactItem = addressBookDetailAreaNewChatView.AddSearchedMember(member);
                if (addressBookContactItem != null) {
                    AddressBookContactItemController addressBookContactItemController = addressBookContactItem.GetComponent<AddressBookContactItemController>();
                    if (addressBookContactItemController != null) {
                        addressBookContactItemController.selectedCallback = OnUserSelected;
                        // Passing the keyword lets each item use the search term, which the org
                        // list never supplies.
                        addressBookContactItemController.SetUser(member, true, true, keyword);

                        searchedMembersGameObjectList.Add(addressBookContactItemController);
                    }
                }
            }
            addressBookDetailAreaNewChatView.EnableListLoadingUI(false);
            // Hides the people-around-you and org-member sections so only the search results
            // section stays visible.
            addressBookDetailAreaNewChatView.EnableNewChatPeopleAroundYouUI(false);
            addressBookDetailAreaNewChatView.EnableNewChatOrgMemberstUI(false);
            addressBookDetailAreaNewChatView.EnableNewChatSearchBarResultUI(true);
        }
        #endregion


    }
}
