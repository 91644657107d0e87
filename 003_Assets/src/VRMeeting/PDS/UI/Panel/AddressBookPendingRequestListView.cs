/*
 * Shows and hides the parts of the address book's pending-request panel: tab buttons, the list,
 * tag and request views, a loading screen, an empty-list screen, and three collapsible sections
 * for sent invitations, sent requests and received requests. Many public methods first ask
 * PDSPanelAddressBookController whether the PendingRequest tab is active, and return without
 * change if it is not, so calls made while another tab shows leave this panel alone. Every
 * visibility change goes through SetGameObjectActive. The item methods instantiate prefabs under
 * the matching content root and return the instance. The count setters write localized, formatted
 * labels and then rebuild the title from the AddressBookPendingRequestListController on the same
 * GameObject.
 */
using UnityEngine;
using FriendGraph;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.AgoraRtm;
using UnityEngine.UI;
using TMPro;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// The fields are set in the inspector. Any of them may be left empty where the code
    /// null-checks or calls SetGameObjectActive, but not where it dereferences directly.
    /// </summary>
    public class AddressBookPendingRequestListView : MonoBehaviour
    {
        /// <summary>
        /// Container that is hidden by EnablePendingRequestUI and shown by DisableContactListUI, in
        /// place of the list root.
        /// </summary>
        [SerializeField] private GameObject rightBtRoot;
        /// <summary>
        /// Each tab has an idle button and an active button. The Enable*UI methods switch between
        /// them, and the tag pair is hidden in both the friend-list and request modes.
        /// </summary>
        [SerializeField] private GameObject pendingRequestListTabButton;
        [SerializeField] private GameObject pendingRequestListActiveTabButton;
        [SerializeField] private GameObject tagTabButton;
        [SerializeField] private GameObject tagActiveTabButton;
        [SerializeField] private GameObject requestTabButton;
        [SerializeField] private GameObject requestActiveTabButton;
        [SerializeField] private GameObject tabsUIRoot;
        [SerializeField] private GameObject rightView;
        [SerializeField] private GameObject pendingRequestListUIRoot;
        [SerializeField] private GameObject pendingRequestListContentRoot;
        [SerializeField] private GameObject tagUIRoot;
        [SerializeField] private GameObject tagContentRoot;
        [SerializeField] private GameObject requestUIRoot;
        [SerializeField] private GameObject sendInvitationsContentRoot;
        [SerializeField] private GameObject sendRequestContentRoot;
        [SerializeField] private GameObject receivedRequestContentRoot;
        [SerializeField] private GameObject inviteItemPrefab;
        [SerializeField] private GameObject contactItemPrefab;
        [SerializeField] private GameObject listLoadingScreenUIRoot;
        [SerializeField] private GameObject emptyListUIRoot;
        [SerializeField] private GameObject emptyListAddFriendButton;
        [SerializeField] private Image requestTabInformationIcon;
        [SerializeField] private Image requestActiveTabButtonInformationIcon;
        
        [SerializeField] private TextMeshProUGUI pendingRequestTitleText;
        [SerializeField] private TextMeshProUGUI sentInvitionsCollapseText;
        [SerializeField] private TextMeshProUGUI sentRequestCollapseText;
        [SerializeField] private TextMeshProUGUI receivedRequestCollapseText;
        [SerializeField] private TextMeshProUGUI sentInvitationEmptyText;
        [SerializeField] private TextMeshProUGUI sentRequestEmptyText;
        [SerializeField] private TextMeshProUGUI receivedRequestEmptyText;
        /// <summary>
        /// Each chevron is swapped with its section's empty text, so a section shows either a
        /// chevron or an empty message.
        /// </summary>
        [SerializeField] private GameObject sentInvitatoinsChevronIcon;
        [SerializeField] private GameObject sentRequestChevronIcon;
        [SerializeField] private GameObject receivedRequestChevronIcon;
        [SerializeField] private TextMeshProUGUI emptyListText;
        [SerializeField] private TextMeshProUGUI searchingText;


        /// <summary>
        /// Reapplies localized strings to the fixed empty-state and searching texts, skipping any
        /// that are unassigned. The count labels are not touched here; they are rewritten whenever
        /// their Set*Number method runs.
        /// </summary>
        public void ChangeLanguage()
        {
            if(sentInvitationEmptyText != null)
            {
                sentInvitationEmptyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_SentInvitation_Empty_Title");
            }
            if(receivedRequestEmptyText != null)
            {
                receivedRequestEmptyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_FriendRequest_Empty_Title");
            }
            if(sentRequestEmptyText != null)
            {
                sentRequestEmptyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_SentRequest_Empty_Title");
            }
            if(searchingText != null)
            {
                searchingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_WebPage_Searching_HintText");
            }
        }

        public void EnablePendingRequestUI()
        {
            // Guards against changes while another address-book tab is active; the same check
            // opens most mode methods below.
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return;
            }
            SetGameObjectActive(pendingRequestListUIRoot, true);
            // The list and rightBtRoot are exclusive views, so showing one hides the other.
            SetGameObjectActive(rightBtRoot, false);
        }

        /// <summary>
        /// Has no tab check, so this hides the list root even when another tab is active.
        /// </summary>
        public void DisablePendingRequestUI()
        {
            SetGameObjectActive(pendingRequestListUIRoot, false);
        }

        /// <summary>
        /// Clears every content view and the tab strip, leaving rightBtRoot as the only visible
        /// part. None of the methods shown here turns tabsUIRoot back on.
        /// </summary>
        public void DisableContactListUI()
        {
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return;
            }
            SetGameObjectActive(tabsUIRoot, false);
            SetGameObjectActive(pendingRequestListUIRoot, false);
            SetGameObjectActive(rightBtRoot, true);
            SetGameObjectActive(tagUIRoot, false);
            SetGameObjectActive(requestUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(emptyListUIRoot, false);
        }

        /// <summary>
        /// Friend-list mode: the list tab is drawn as active, the request tab as idle, and both tag
        /// buttons are hidden. Of the content roots, only the list is shown.
        /// </summary>
        public void EnableFriendListUI()
        {
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return ;
            }
            SetGameObjectActive(pendingRequestListTabButton, false);
            SetGameObjectActive(pendingRequestListActiveTabButton, true);
            SetGameObjectActive(tagTabButton, false);
            SetGameObjectActive(tagActiveTabButton, false);
            SetGameObjectActive(requestTabButton, true);
            SetGameObjectActive(requestActiveTabButton, false);

            SetGameObjectActive(pendingRequestListUIRoot, true);
            SetGameObjectActive(tagUIRoot, false);
            SetGameObjectActive(requestUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(emptyListUIRoot, false);
        }

        public void EnableTagUI()
        {
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return ;
            }
            SetGameObjectActive(pendingRequestListTabButton, true);
            SetGameObjectActive(pendingRequestListActiveTabButton, false);
            SetGameObjectActive(tagTabButton, false);
            SetGameObjectActive(tagActiveTabButton, true);
            SetGameObjectActive(requestTabButton, true);
            SetGameObjectActive(requestActiveTabButton, false);

            SetGameObjectActive(pendingRequestListUIRoot, false);
            SetGameObjectActive(tagUIRoot, true);
            SetGameObjectActive(requestUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(emptyListUIRoot, false);
        }

        /// <summary>
        /// Request mode also hides rightView, which the other modes leave as it is.
        /// </summary>
        public void EnableRequestUI()
        {
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return;
            }
            SetGameObjectActive(pendingRequestListTabButton, true);
            SetGameObjectActive(pendingRequestListActiveTabButton, false);
            SetGameObjectActive(tagTabButton, false);
            SetGameObjectActive(tagActiveTabButton, false);
            SetGameObjectActive(requestTabButton, false);
            SetGameObjectActive(requestActiveTabButton, true);
            SetGameObjectActive(pendingRequestListUIRoot, false);
            SetGameObjectActive(tagUIRoot, false);
            SetGameObjectActive(requestUIRoot, true);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(emptyListUIRoot, false);
            SetGameObjectActive(rightView, false);
        }

        /// <summary>
        /// The loading screen replaces all content roots. The tab buttons are left as they are, so
        /// the current tab selection stays visible while loading.
        /// </summary>
        public void EnableListLoadingUI()
        {
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return ;
            }
            SetGameObjectActive(pendingRequestListUIRoot, false);
            SetGameObjectActive(tagUIRoot, false);
            SetGameObjectActive(requestUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, true);
            SetGameObjectActive(emptyListUIRoot, false);
        }

        /// <summary>
        /// Shows the shared empty screen. Its add-friend button is shown only for the FriendList
        /// tab, and its text is chosen per tab.
        /// </summary>
        public void EnableEmptyListUI(AddressBookPendingRequestListController.ContactListActiveTab contactListActiveTab)
        {
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return ;
            }
            SetGameObjectActive(pendingRequestListUIRoot, false);
            SetGameObjectActive(tagUIRoot, false);
            SetGameObjectActive(requestUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(emptyListUIRoot, true);
            SetGameObjectActive(emptyListAddFriendButton, contactListActiveTab == AddressBookPendingRequestListController.ContactListActiveTab.FriendList);
            if(emptyListText != null)
            {
                switch(contactListActiveTab)
                {
                    case AddressBookPendingRequestListController.ContactListActiveTab.FriendList:
                    // The default shares the FriendList branch, so any value other than Request
                    // gets the empty-friends message.
                    default:
                        emptyListText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_ContacList_Content_Friend_Empty_Title");
                        break; 

                    case AddressBookPendingRequestListController.ContactListActiveTab.Request:
                        emptyListText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_No_Pending_Message");
                        break;
                }
            }
        }

        /// <summary>
        /// Same screens and text as EnableEmptyListUI with Request, but emptyListAddFriendButton
        /// keeps whatever state it already had.
        /// </summary>
        public void EnableEmptyRequestListUI()
        {
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return ;
            }
            SetGameObjectActive(pendingRequestListUIRoot, false);
            SetGameObjectActive(tagUIRoot, false);
            SetGameObjectActive(requestUIRoot, false);
            SetGameObjectActive(listLoadingScreenUIRoot, false);
            SetGameObjectActive(emptyListUIRoot, true);
            if(emptyListText != null)
            {
                emptyListText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_No_Pending_Message");
            }
        }

        /// <summary>
        /// Has no tab check, unlike the Enable counterpart.
        /// </summary>
        public void DisableEmptyRequestListUI()
        {
            SetGameObjectActive(emptyListUIRoot, false);
        }

        public void DisableListLoadingUI()
        {
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return ;
            }
            SetGameObjectActive(listLoadingScreenUIRoot, false);
        }

        /// <summary>
        /// Creates a contact item under the list content root and returns it. Unlike the sent and
        /// received variants, no view style is set here.
        /// </summary>
        public GameObject AddFriend(IUser user)
        {
            return Instantiate(contactItemPrefab, pendingRequestListContentRoot.transform);
        }

        /// <summary>
        /// Creates an invitation item from its own prefab under the sent-invitations section and
        /// returns it.
        /// </summary>
        public GameObject AddSentInvitation(InvitationData data)
        {
            return Instantiate(inviteItemPrefab, sendInvitationsContentRoot.transform);
        }

        public GameObject AddSentRequestUser(IUser user)
        {
            GameObject requestItem = Instantiate(contactItemPrefab, sendRequestContentRoot.transform);
            // GetComponent assumes contactItemPrefab carries an AddressBookContactItemView. The
            // style marks this item as a sent friend request.
            requestItem.GetComponent<AddressBookContactItemView>().SetViewStyle(
                PDSPanelAddressBookController.ActiveTab.PendingRequest,
                AddressBookContactItemView.AddressBookUserItemViewStyle.PendingRequest_SentFriendRequests
            );
            return requestItem;
        }

        public GameObject AddReceivedRequestUser(IUser user)
        {
            GameObject requestItem = Instantiate(contactItemPrefab, receivedRequestContentRoot.transform);
            // Same prefab as the sent case, under the received section and with the
            // received-request style.
            requestItem.GetComponent<AddressBookContactItemView>().SetViewStyle(
                PDSPanelAddressBookController.ActiveTab.PendingRequest,
                AddressBookContactItemView.AddressBookUserItemViewStyle.PendingRequest_ReceivedFriendRequests
            );
            return requestItem;
        }

        /// <summary>
        /// Skipping null objects lets unassigned inspector fields pass silently. The activeSelf
        /// comparison turns repeated calls with the same value into no-ops.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if(obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// Each section is expanded or collapsed only by toggling its content root. Its header,
        /// chevron and empty text are left as they are.
        /// </summary>
        public void OpenSentInvitationsCollapse() => SetGameObjectActive(sendInvitationsContentRoot, true);
        public void CloseSentInvitationsCollapse() => SetGameObjectActive(sendInvitationsContentRoot, false);

        public void OpenSentRequestCollapse() => SetGameObjectActive(sendRequestContentRoot, true);
        public void CloseSentRequestCollapse() => SetGameObjectActive(sendRequestContentRoot, false);

        public void OpenReceivedRequestCollapse() => SetGameObjectActive(receivedRequestContentRoot, true);
        public void CloseReceivedRequestCollapse() => SetGameObjectActive(receivedRequestContentRoot, false);
        
        /// <summary>
        /// Reads TotalPendingRequestCount from the AddressBookPendingRequestListController that
        /// must sit on this same GameObject, so the title always reflects the controller's total
        /// rather than any single section's count.
        /// </summary>
        public void refreshPendingRequestTitleNumber()
        {
            if(!PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                return ;
            }
            AddressBookPendingRequestListController controller = 
                this.gameObject.GetComponent<AddressBookPendingRequestListController>();
            SetPendingRequestTitleNumber(controller.TotalPendingRequestCount);
        }

        /// <summary>
        /// Checks CurrentActiveTab directly rather than through isTab. The localized value is used
        /// as a composite format string: number fills its {0} slot. For example, with
        /// TotalPendingRequestCount at 7, the title shows 7 wherever the translation places {0}.
        /// </summary>
        public void SetPendingRequestTitleNumber(int number)
        {
            if(pendingRequestTitleText != null 
                && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                pendingRequestTitleText.text = string.Format(
                    SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_Title"),
                    number
                    );
            }
        }

        /// <summary>
        /// Writes the section label with its own count, then rebuilds the title from the
        /// controller's total. The title refresh only happens when this label is assigned.
        /// </summary>
        public void SetSentInvitionsNumber(int number)
        {   
            if(sentInvitionsCollapseText != null)
            {
                sentInvitionsCollapseText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_PendingRequest_Sent_Invitations"), number);
                refreshPendingRequestTitleNumber();
            }
        }

        /// <summary>
        /// Same pattern as SetSentInvitionsNumber, for the sent-request section label.
        /// </summary>
        public void SetSentRequestNumber(int number)
        {
            if(sentRequestCollapseText != null)
            {
                sentRequestCollapseText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_SentRequest_Title"), number);
                refreshPendingRequestTitleNumber();
            }
        }

        /// <summary>
        /// Same pattern again, for the received-request section label.
        /// </summary>
        public void SetReceivedRequestNumber(int number)
        {
            if(receivedRequestCollapseText != null)
            {
                receivedRequestCollapseText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_FriendRequest_Title"), number);
                refreshPendingRequestTitleNumber();
            }
        }

        public void SetRequestTabInformationIconRead()
        {
        }

        public void SetRequestTabInformationIconUnread()
        {
        }

        public void SetRequestTabInformationIconHover()
        {
        }

        /// <summary>
        /// With nothing listed, the empty message takes the chevron's place; the matching Disable
        /// method swaps them back.
        /// </summary>
        public void EnableSentInvitationEmptyText()
        {
            SetGameObjectActive(sentInvitationEmptyText.gameObject, true);
            SetGameObjectActive(sentInvitatoinsChevronIcon, false);
        }
        public void DisableSentInvitationEmptyText()
        {
            SetGameObjectActive(sentInvitationEmptyText.gameObject, false);
            SetGameObjectActive(sentInvitatoinsChevronIcon, true);
        }
        /// <summary>
        /// Sent-request counterpart of the invitation empty-state swap.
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
        /// Received-request counterpart of the same swap.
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
        /// Both tag buttons are updated so the state holds whichever of the pair is currently
        /// visible.
        /// </summary>
        public void SetTagButtonInteractable(bool value)
        {
            SetButtonInteractable(tagTabButton, value);
            SetButtonInteractable(tagActiveTabButton, value);
        }
        /// <summary>
        /// Turns off both the button logic and its collider. Objects without an InteractButton are
        /// left unchanged.
        /// </summary>
        private void SetButtonInteractable(GameObject obj, bool value)
        {
            if(obj != null)
            {
                InteractButton interactButton = obj.GetComponent<InteractButton>();
                if(interactButton != null)
                {
                    interactButton.SetBtnEnable(value);
                    interactButton.SetColliderEnable(value);
                }
            }
        }
    }
}
