/*
 * Switches the address-book chat panel between modes by activating and deactivating groups of
 * GameObjects. The modes are the normal chat list with its top button bar, and a
 * start-a-group-chat flow with back button, search bar, member list and right-hand panel; loading
 * and empty-search states sit inside that flow. Each public method sets only its own objects, so
 * the final layout depends on call order: calling EnableStartAGroupChatUI after
 * EnableListLoadingUI(true) hides the loading screen again. All toggling goes through
 * AddressBookCommonUtils. The class also localizes the back-button title and the member count, and
 * creates contact rows for the member list.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using VRMeeting.Core;
using FriendGraph;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookNewGroupChatView : MonoBehaviour
    {

        /// <summary>
        /// Buttons above the chat list; hidden while a group chat is being set up.
        /// </summary>
        [Header("Top area")]
        [SerializeField] private GameObject topButtonBar;

        [Header("Center area")]
	    [SerializeField] private GameObject chatListUIRoot;
        [SerializeField] private GameObject backButton;
        [SerializeField] private TextMeshProUGUI backButtonTitleText;
        [SerializeField] private GameObject searchBar;
        [SerializeField] private TextMeshProUGUI organizationMembersTitleText;
        [SerializeField] private GameObject startGroupChatRoot;
        /// <summary>
        /// Parent under which AddFriend instantiates contactItemPrefab rows.
        /// </summary>
        [SerializeField] private GameObject friendListContentRoot;
        [SerializeField] private GameObject contactItemPrefab;
        [SerializeField] private GameObject listLoadingScreenUIRoot;

        /// <summary>
        /// Empty-search state: an empty search shows the icon and the group-chat text, otherwise
        /// the default text shows.
        /// </summary>
        [SerializeField] private GameObject emptySearchUI;
        [SerializeField] private GameObject emptySearchIcon;
        [SerializeField] private GameObject emptySearchDefaultText;
        [SerializeField] private GameObject emptySearchGroupChatText;

        /// <summary>
        /// Right-hand panels that the mode methods switch on and off.
        /// </summary>
        [Header("Right area")]
        [SerializeField] private GameObject rightEmptyContact;
        [SerializeField] private GameObject rightChatEmpty;
        [SerializeField] private GameObject rightChatView;
        [SerializeField] private GameObject rightStartGroupChatRightRoot;

        /// <summary>
        /// Next button of the start-group panel; disabled every time the flow opens.
        /// </summary>
        [SerializeField] private InteractButton rightStartGroupChatRightRootNextButton;
	

        /// <summary>
        /// Enters the start-group flow. It shows the flow's controls, localizes the back title and
        /// disables Next. It hides the chat list, the top bar, every right panel except the
        /// start-group one, and the loading screen.
        /// </summary>
        public  void  EnableStartAGroupChatUI()
        {
            Debug.Log("[AddressBookNewGroupChatView][EnableStartAGroupChatUI]");

            AddressBookCommonUtils.SetGameObjectActive(backButton, true);
            AddressBookCommonUtils.SetText(backButtonTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Create_Group_Title"));

            AddressBookCommonUtils.SetGameObjectActive(searchBar, true);

            AddressBookCommonUtils.SetGameObjectActive(startGroupChatRoot, true);

            AddressBookCommonUtils.SetGameObjectActive(rightStartGroupChatRightRoot, true);
            // Next stays disabled until SetCreateChatGroupNextButtonInteractable(true) is called.
            SetCreateChatGroupNextButtonInteractable(false);


            AddressBookCommonUtils.SetGameObjectActive(topButtonBar, false);

            AddressBookCommonUtils.SetGameObjectActive(chatListUIRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(rightEmptyContact, false);
            AddressBookCommonUtils.SetGameObjectActive(rightChatEmpty, false);
            AddressBookCommonUtils.SetGameObjectActive(rightChatView, false);
            AddressBookCommonUtils.SetGameObjectActive(listLoadingScreenUIRoot, false);
        }
        
        public void  ChangeBackButtonTitleText(string text)
        {
            AddressBookCommonUtils.SetText(backButtonTitleText, text);
        }
        
	
        /// <summary>
        /// Cancels the flow: hides all its controls, including the empty-search UI, and returns to
        /// the chat list with the empty right-hand chat panel shown.
        /// </summary>
        public  void  DisableStartAGroupChatUI()
        {
            Debug.Log("[AddressBookNewGroupChatView][DisableStartAGroupChatUI]");

            AddressBookCommonUtils.SetGameObjectActive(backButton, false);

            AddressBookCommonUtils.SetGameObjectActive(searchBar, false);

            AddressBookCommonUtils.SetGameObjectActive(startGroupChatRoot, false);

            AddressBookCommonUtils.SetGameObjectActive(rightStartGroupChatRightRoot, false);

            AddressBookCommonUtils.SetGameObjectActive(rightEmptyContact, false);

            AddressBookCommonUtils.SetGameObjectActive(rightChatView, false);

            AddressBookCommonUtils.SetGameObjectActive(emptySearchUI, false);

            
            AddressBookCommonUtils.SetGameObjectActive(topButtonBar, true);

            AddressBookCommonUtils.SetGameObjectActive(chatListUIRoot, true);

            AddressBookCommonUtils.SetGameObjectActive(rightChatEmpty, true);
        }

        
        /// <summary>
        /// Runs after a group is created. Unlike DisableStartAGroupChatUI, it does not change the
        /// right-hand chat panels or the empty-search UI, so whatever the caller shows there stays
        /// visible.
        /// </summary>
        public  void  StartAGroupChatSuccessfulUI()
        {
            AddressBookCommonUtils.SetGameObjectActive(backButton, false);
            AddressBookCommonUtils.SetGameObjectActive(searchBar, false);
            AddressBookCommonUtils.SetGameObjectActive(startGroupChatRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(rightStartGroupChatRightRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(topButtonBar, true);
            AddressBookCommonUtils.SetGameObjectActive(chatListUIRoot, true);
         }
    

        
        /// <summary>
        /// The loading screen and the member list are exclusive: true shows loading and hides the
        /// list, false does the reverse.
        /// </summary>
        public void  EnableListLoadingUI(bool enable)
        {
            AddressBookCommonUtils.SetGameObjectActive(startGroupChatRoot, !enable);
            AddressBookCommonUtils.SetGameObjectActive(listLoadingScreenUIRoot, enable);
        }
    

        
        /// <summary>
        /// string.Format fills the localized template with the count, so a template holding {0}
        /// with value 25 shows "25" in its place.
        /// </summary>
        public void  SetOrgMembersNumbersText(int value)
        {
            var text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Org_Members_Numbers"), value);
            AddressBookCommonUtils.SetText(organizationMembersTitleText, text);
        }
    

        
        /// <summary>
        /// true hides the member list and shows the empty-search UI with its icon and group-chat
        /// text. false restores the list, hides the icon, the group-chat text and the empty-search
        /// root, and turns the default text back on.
        /// </summary>
        public void  EnableEmptySearchUI(bool enable)
        {
            AddressBookCommonUtils.SetGameObjectActive(startGroupChatRoot, !enable);
            AddressBookCommonUtils.SetGameObjectActive(emptySearchDefaultText, !enable);
            AddressBookCommonUtils.SetGameObjectActive(emptySearchGroupChatText, enable);
            AddressBookCommonUtils.SetGameObjectActive(emptySearchIcon, enable);
            AddressBookCommonUtils.SetGameObjectActive(emptySearchUI, enable);
        }
    

        
        public void SetCreateChatGroupNextButtonInteractable(bool value)
        {
            // Acts only when the requested state differs from IsEnable; on enabling it also calls
            // SetBtnToNormal on the button.
            if (rightStartGroupChatRightRootNextButton != null)
            {
                if (rightStartGroupChatRightRootNextButton.IsEnable != value)
                {
                    rightStartGroupChatRightRootNextButton.SetBtnEnable(value);
                    if (value)
                    {
                        rightStartGroupChatRightRootNextButton.SetBtnToNormal();
                    }
                }

            }
        }
        
        /// <summary>
        /// Returns a new contactItemPrefab instance parented under friendListContentRoot, for the
        /// caller to fill in.
        /// </summary>
        public GameObject  AddFriend(IUser user)
        {
            return GameObject.Instantiate( contactItemPrefab, friendListContentRoot.transform );
        }
    }
}
