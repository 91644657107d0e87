/*
 * Drives the right-hand detail area of an address book panel by switching child view roots on and
 * off: a timed confirmation overlay, a member-selection header, empty placeholders, a loading
 * screen, the new-chat picker, a user profile card, and the RSR chat view with its title bar,
 * option dropdowns and message bar. Each Enable* view switch hides the other detail roots, writes
 * PDSPanelAddressBookController.CurrentActiveRightView and cancels any running confirmation
 * coroutine through DisableResultUI. Overloads that take a tab first ask
 * PDSPanelAddressBookController.isTab and drop the update when it fails. Texts are resolved from
 * LanguageManager keys and refreshed by the Change*Language methods.
 */
using FriendGraph;
using FriendGraph.Business;
using WebSocketSharp;
using PolyAndCode.UI;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.SocialGraph.VFB;
using VRMeeting.Altatro;
using VRMeeting.Altatro.BusinessCommunity;
using VRMeeting.Altatro.Communication;
using VRMeeting.Altatro.OmniInputCursor;
using VRMeeting.VRGSceneManagement;
using VRMeeting.WebAPI.Protocol.DTO.Translation;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookDetailAreaView : MonoBehaviour
    {
        #region [AddressBookDetailAreaConfirmView] Member Variant
        /// <summary>
        /// Root of the timed confirmation overlay. DisplayConfirmUI turns it on for a fixed time,
        /// and each Enable* view switch in the Enable Right Views region turns it off again.
        /// </summary>
        [Header("AddressBookDetailAreaConfirmView")]
        [SerializeField]
        GameObject confirmUIRoot;
        [SerializeField]
        TextMeshProUGUI profileConfirmUIText;

        /// <summary>
        /// Handle of the one confirmation coroutine allowed at a time. It is kept so that a newer
        /// result or a view switch can StopCoroutine it. When it is stopped that way, its
        /// completedCallback never runs, so callers must not rely on that callback for required
        /// follow-up work.
        /// </summary>
        IEnumerator displayResultUICoroutine = null;
        #endregion

        #region [AddressBookDetailAreaEditChatMemberListView] Member Variant
        [Header("AddressBookDetailAreaEditChatMemberListView")]
        [SerializeField]
        GameObject memberSelectedTitle;

        [SerializeField]
        TextMeshProUGUI memberSelectedTitleText;

        [SerializeField]
        GameObject userChatItemMemberLPrefab;

        [SerializeField]
        GameObject userChatItemMemberLSpawnRoot;

        [SerializeField]
        InteractButton nextCreateButton;

        [SerializeField]
        TextMeshProUGUI nextCreateButtonText;

        /// <summary>
        /// Written by UpdateNextButtonMode. It stays true until a caller passes false.
        /// </summary>
        bool isCreateNewChatGroupMode = true;

        /// <summary>
        /// Last count passed to SetEditChatMemberListSelectCount. It is kept so
        /// ChangeEditChatMemberListViewLanguage can re-format the title in a new language without
        /// the caller supplying the count again.
        /// </summary>
        int selectedMembersNumber = 0;
        #endregion

        #region [AddressBookDetailAreaEmptyView] Member Variant
        [Header("AddressBookDetailAreaEmptyView")]
        [SerializeField]
        GameObject emptyProfileUIRoot;
        [SerializeField]
        GameObject favoriteGrayout;
        [SerializeField]
        TextMeshProUGUI profileEmptyText;
        [SerializeField]
        Image profileLogo;
        /// <summary>
        /// Localization key of the current empty-state text. SetEmptyTextKey replaces it and
        /// ChangeEmptyViewLanguage looks it up again. EnableEmptyProfileUI resets it to this
        /// default, while EnableEmptyChatUI stores its own key.
        /// </summary>
        string emptyTextKey = "STRING_AddressBook_ContacList_Detail_Empty_Title";

        [SerializeField]
        GameObject RightEmptyGroupUI;

        [SerializeField]
        GameObject RightEmptySearchUI;
        #endregion

        #region [AddressBookDetailAreaLoadingView] Member Variant
        [Header("AddressBookDetailAreaLoadingView")]
        [SerializeField]
        GameObject loadingScreenUIRoot;
        #endregion

        #region [AddressBookDetailAreaNewChatView] Member Variant
        [Header("AddressBookDetailAreaNewChatView")]
        [SerializeField]
        GameObject rightLeftPeopAroundYouGO;
        [SerializeField]
        GameObject rightRightOrganizationMembersGO;
        [SerializeField]
        GameObject rightRightEmptyChatBkgLogoGO;
        [SerializeField]
        GameObject rightView;
        [Header(" |-Top area")]
        [SerializeField]
        GameObject topButtonBar;
        [Header(" |-Center area")]
        [SerializeField]
        GameObject newChatRoot;
        [SerializeField]
        GameObject chatListUIRoot;
        [SerializeField]
        GameObject backButton;
        [SerializeField]
        TextMeshProUGUI backButtonTitleText;
        [SerializeField]
        GameObject searchBar;

        [SerializeField]
        TextMeshProUGUI organizationMembersTitleText;

        [SerializeField]
        GameObject peopleAroundYouUiRoot;
        [SerializeField]
        GameObject orgMemberListUiRoot;
        [SerializeField]
        GameObject searchedMemberUiRoot;

        [SerializeField]
        GameObject orgMemberListContentRoot;

        [SerializeField]
        GameObject searchedMemberListContentRoot;

        [SerializeField]
        GameObject contactItemPrefab;

        [SerializeField]
        GameObject searchedItemPrefab;

        [SerializeField]
        GameObject listLoadingScreenUIRoot;
        [SerializeField]
        GameObject emptySearchUI;
        [SerializeField]
        GameObject emptySearchIcon;
        [SerializeField]
        GameObject emptySearchDefaultText;
        [SerializeField]
        GameObject emptySearchNewChatText;

        [Header(" |-Right area")]
        [SerializeField]
        GameObject rightEmptyContact;
        [SerializeField]
        GameObject rightChatEmpty;

        [SerializeField]
        GameObject rightChatView;
        [SerializeField]
        GameObject rightNewChatRightRoot;
        #endregion

        #region [AddressBookDetailAreaProfileView] Member Variant
        [Header("AddressBookDetailAreaProfileView")]
        [SerializeField]
        GameObject profileUIRoot;
        [Header(" |-Avatar")]
        [SerializeField]
        GameObject profileAvatarloadingAnim;
        /// <summary>
        /// Fallback sprite used by EnableDefaultAvatarImage, and by SetProfileUser when no avatar
        /// sprite is passed.
        /// </summary>
        [SerializeField]
        Sprite profileDefaultFullBodyAvatarSprite;
        [SerializeField]
        Image profileFullBodyAvatarImage;

        [Header(" |-Names")]
        [SerializeField]
        TextMeshProUGUI profileUserNameText;
        [SerializeField]
        TextMeshProUGUI profileJobTitleText;
        [SerializeField]
        TextMeshProUGUI profileEmailAddrText;

        [Header(" |-Status & Location")]
        [SerializeField]
        GameObject profileStatusOnlineIcon;
        [SerializeField]
        GameObject profileStatusIdleIcon;
        [SerializeField]
        GameObject profileStatusAwayIcon;
        [SerializeField]
        GameObject profileStatusBusyIcon;
        [SerializeField]
        GameObject profileStatusBRBIcon;
        [SerializeField]
        GameObject profileStatusDNDIcon;
        [SerializeField]
        GameObject profileStatusOfflineIcon;
        [SerializeField]
        TextMeshProUGUI profileOnlineStatusText;
        [SerializeField]
        GameObject profileLocationRoot;
        [SerializeField]
        TextMeshProUGUI profileLocationText;

        [Header(" |-Buttons")]
        [SerializeField]
        GameObject profileBackButton;

        /// <summary>
        /// User whose profile is shown. It is set by SetTargetUser and compared by Iri in
        /// IsTargetUser, and stays null until the first SetTargetUser call.
        /// </summary>
        private IBusinessUser targetUser = null;
        #endregion

        #region [AddressBookDetailAreaRsrChatView] Member Variant
        [Header("AddressBookDetailAreaRsrChatView")]
        [Header(" |-Root RSR")]
        [SerializeField]
        GameObject rightViewRoot;
        [SerializeField]
        GameObject rsrChatContentViewUIRoot;
        [SerializeField]
        GameObject rsrVerticalListViewContentRoot;
        [SerializeField]
        GameObject rsrVerticalListItemPrefab;

        [Header(" |-Root")]
        [SerializeField]
        GameObject rsrChatEmptyUIRoot;
        [SerializeField]
        GameObject rsrChatMessageRoot;
        [SerializeField]
        RectTransform rsrChatMessageRootRect;
        [SerializeField]
        RectTransform rsrChatContentViewRootRect;

        /// <summary>
        /// Name inserted into the blocked-input message. SetRsrChatMessageInputVisible stores it so
        /// ChangeRsrChatViewLanguage can rebuild that message after a language switch.
        /// </summary>
        string rsrTargetUserName = "";

        #region Right title bar
        [Header(" |-Common")]
        [SerializeField]
        GameObject rsrJoinMeetingsBar;
        [SerializeField]
        TextMeshProUGUI rsrChatContentViewTitleText;
        /// <summary>
        /// Avatar slots in the chat title bar, filled from the left by
        /// SetRsrChatContentViewTitleHeadIcon. Slot 0 is the one kept visible by the group-avatar
        /// methods, and slot 2 is paired with the threeAvatar icons.
        /// </summary>
        [SerializeField]
        AddressBookUserItemController[] rsrChatContentViewTitleUserItems;
        [SerializeField]
        GameObject groupAvatarCalendarIcon;
        [SerializeField]
        GameObject groupAvatarImg;
        /// <summary>
        /// Toggled only for slot 2. The default icon stands in when there are more than three
        /// users, and threeAvatarImg is used when there are exactly three.
        /// </summary>
        [SerializeField]
        GameObject threeAvatarDefaultIcon;
        [SerializeField]
        GameObject threeAvatarImg;
        [SerializeField]
        Scrollbar rsrChatContentViewScrollBar;
        [SerializeField]
        GameObject rsrChatOptionsButton;
        [SerializeField]
        GameObject rsrChatOptionsButtonHighlight;
        [SerializeField]
        GameObject rsrUserProfileDialog;
        [SerializeField]
        InteractButton rsrTalkButton;

        [Header(" |-Status")]
        [SerializeField]
        GameObject rsrStatusOnlineIcon;
        [SerializeField]
        GameObject rsrStatusIdleIcon;
        [SerializeField]
        GameObject rsrStatusAwayIcon;
        [SerializeField]
        GameObject rsrStatusBusyIcon;
        [SerializeField]
        GameObject rsrStatusBRBIcon;
        [SerializeField]
        GameObject rsrStatusDNDIcon;
        [SerializeField]
        GameObject rsrStatusOfflineIcon;

        [Header(" |-Group")]
        [SerializeField]
        GameObject rsrChatGroupOptionsDropdown;

        [Header(" |-Session")]
        [SerializeField]
        GameObject rsrSessionOptionsDropdown;
        [SerializeField]
        GameObject rsrSessionOptionsEditMemberButton;
        [SerializeField]
        GameObject rsrSessionOptionsDeleteChatButton;

        [Header(" |-People")]
        [SerializeField]
        GameObject rsrChatPeopleOptionsDropdown;
        [SerializeField]
        InteractButton rsrChatOptionPeopleUnfriendButton;

        #region Mute status
        /// <summary>
        /// Backing field of RsrChatMute. It only decides whether the dropdowns read Mute or Unmute.
        /// </summary>
        bool rsrChatMute = false;

        #endregion

        [Header(" |-Translation")]
        [SerializeField]
        TextMeshProUGUI rsrChatOptionGroupMuteText;
        [SerializeField]
        TextMeshProUGUI rsrChatOptionGroupEditNameText;
        [SerializeField]
        TextMeshProUGUI rsrChatOptionGroupEditMembersText;
        [SerializeField]
        TextMeshProUGUI rsrChatOptionGroupDeleteHistoryText;
        [SerializeField]
        TextMeshProUGUI rsrChatOptionGroupUnfriendText;

        [SerializeField]
        TextMeshProUGUI rsrChatOptionPeopleProfileText;
        [SerializeField]
        TextMeshProUGUI rsrChatOptionPeopleMuteText;
        [SerializeField]
        TextMeshProUGUI rsrChatOptionPeopleDeleteHistoryText;

        [SerializeField]
        TextMeshProUGUI rsrChatOptionSessionMuteText;
        [SerializeField]
        TextMeshProUGUI rsrChatOptionSessionEditMembersText;
        [SerializeField]
        TextMeshProUGUI rsrChatOptionSessionDeleteHistoryText;
        #endregion

        #region [AddressBookDetailAreaRSRChatViewRoot_?] Right message bar
        [Header(" |-MessageBar")]
        [SerializeField]
        TMP_InputField rsrChatMessageEditBoxInputField;
        [SerializeField]
        TextInputCursor rsrChatMessageEditBoxCursor;
        [SerializeField]
        GameObject rsrChatMessageEditBoxHighlight;
        [SerializeField]
        GameObject rsrChatMessageInputObject;
        [SerializeField]
        GameObject rsrChatMessageAutoTestSendButtonObject;
        [SerializeField]
        GameObject rsrChatMessageSendButtonObject;
        [SerializeField]
        InteractButton rsrChatMessageSendButton;
        [SerializeField]
        GameObject rsrChatMessageOptionButtonObject;
        [SerializeField]
        GameObject rsrChatMessageBlockInputObject;
        [SerializeField]
        TextMeshProUGUI rsrChatMessageBlockInputText;
        [SerializeField]
        GameObject rsrChatMessageOptionsRoot;
        [SerializeField]
        GameObject rsrChatMessageEmojiMenuObject;

        /// <summary>
        /// Set by EnableSearchingChatViewUI. It is OR-ed with isRsrChatLoadingUiVisible whenever
        /// the chat view decides whether the loading root shows, so either a search or a pending
        /// load keeps that root visible.
        /// </summary>
        bool isEnableSearchingChatViewUI = false;
        #endregion

        [SerializeField]
        Color rsrChatOptionNormalColor;
        [SerializeField]
        Color rsrChatOptionHighlightColor;
        #endregion

        /// <summary>
        /// Maps each id given to addRsrVerticalListItem to the row it spawned.
        /// GetRsrListItemGameObject reads it, and CleanRsrListContentView destroys every value and
        /// empties it. Rows created by other means under the content root are not tracked here.
        /// </summary>
        private Dictionary<string, GameObject> idAndRsristItemDictionary = new Dictionary<string, GameObject>();

        #region [AddressBookDetailAreaView] Member Variant
        [Header("AddressBookDetailAreaView")]
        int iconNumberInGroup = 8;

        const float normalRightViewPredefinedMinWidth = 315;
        const float normalRightViewPredefinedPreferredWidth = 315;
        const float selectChatMembersRightViewMinWidth = 200;
        const float selectChatMembersRightViewPreferredWidth = 200;
        const float chatListRightViewMinWidth = 400;
        const float chatListRightViewPreferredWidth = 400;

        readonly object rightViewLock = new object();
        /// <summary>
        /// Whether the loading root should show because a chat load is pending. EnableLoadingScreen
        /// sets it true and EnableChatViewUI sets it false. OnEnable copies the root's current
        /// activeSelf into it, so the flag matches the scene after this object is re-enabled.
        /// </summary>
        bool isRsrChatLoadingUiVisible = true;
        #endregion

        #region Confirm View
        public void ChangeConfirmViewLanguage()
        {
            
        }

        /// <summary>
        /// Stops any confirmation still on screen before starting the new one, so only one overlay
        /// coroutine runs and the older callback is dropped. Every Enable*ResultUI below repeats
        /// this stop-then-start pattern with a two-second display.
        /// </summary>
        public void EnableSentFriendRequestResultUI(Action completedCallback)
        {
            if(displayResultUICoroutine != null)
            {
                StopCoroutine(displayResultUICoroutine);
                displayResultUICoroutine = null;
            }
            // StartCoroutine needs this GameObject to be active. The stored IEnumerator is the
            // handle that DisableResultUI or the next result call later stops.
            displayResultUICoroutine = DisplayConfirmUI(2f, LanguageManager.Instance.GetTextValue("STRING_AddressBook_AddFriend_Confirm_Title"), completedCallback);
            StartCoroutine(displayResultUICoroutine);
        }

        public void EnableAcceptFriendRequestResultUI(Action completedCallback)
        {
            if (displayResultUICoroutine != null)
            {
                StopCoroutine(displayResultUICoroutine);
                displayResultUICoroutine = null;
            }
            displayResultUICoroutine = DisplayConfirmUI(2f, LanguageManager.Instance.GetTextValue("STRING_AddressBook_ContacList_AddFriend_Request_Accepted_Confirm_Title"), completedCallback);
            StartCoroutine(displayResultUICoroutine);
        }

        /// <summary>
        /// The localized text is resolved once, when the overlay starts. A language change during
        /// the two seconds does not update it.
        /// </summary>
        public void EnableCreateGroupChatRequestResultUI(Action completedCallback)
        {
            if (displayResultUICoroutine != null)
            {
                StopCoroutine(displayResultUICoroutine);
                displayResultUICoroutine = null;
            }

            string info = LanguageManager.Instance.GetTextValue("STRING_AddressBook_CreatedGroup_Confirm_Title");
            displayResultUICoroutine = DisplayConfirmUI(2f, info, completedCallback);
            StartCoroutine(displayResultUICoroutine);
        }

        /// <summary>
        /// The localized template receives senderName as {0} and groupChatName as {1}, in that
        /// order.
        /// </summary>
        public void EnableEditGroupChatNameRequestResultUI(string senderName, string groupChatName, Action completedCallback)
        {
            if (displayResultUICoroutine != null)
            {
                StopCoroutine(displayResultUICoroutine);
                displayResultUICoroutine = null;
            }

            string info = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Group_NameUpdated_Confirm_Title"), senderName, groupChatName);
            displayResultUICoroutine = DisplayConfirmUI(2f, info, completedCallback);
            StartCoroutine(displayResultUICoroutine);
        }

        public void EnableIviteGroupChatMemberRequestResultUI(Action completedCallback)
        {
            if (displayResultUICoroutine != null)
            {
                StopCoroutine(displayResultUICoroutine);
                displayResultUICoroutine = null;
            }

            string info = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_AddMember_Confirm_Title");
            displayResultUICoroutine = DisplayConfirmUI(2f, info, completedCallback);
            StartCoroutine(displayResultUICoroutine);
        }

        public void EnableRemoveGroupChatMemberRequestResultUI(Action completedCallback)
        {
            if (displayResultUICoroutine != null)
            {
                StopCoroutine(displayResultUICoroutine);
                displayResultUICoroutine = null;
            }

            string info = "";
            displayResultUICoroutine = DisplayConfirmUI(2f, info, completedCallback);
            StartCoroutine(displayResultUICoroutine);
        }

        /// <summary>
        /// First hides the empty, profile, loading and chat roots, so the overlay is the only
        /// detail view visible. It then shows confirmUIRoot for the given number of seconds, hides
        /// it, and invokes the callback. WaitForSeconds uses scaled time, so Time.timeScale
        /// stretches or shrinks the wait. If the coroutine is stopped during the wait,
        /// confirmUIRoot stays active until a view switch turns it off, and the callback is
        /// skipped.
        /// </summary>
        IEnumerator DisplayConfirmUI(float second, string info, Action completedCallback = null)
        {
            // hide all other views
            SetGameObjectActive(emptyProfileUIRoot, false);
            SetGameObjectActive(profileUIRoot, false);
            SetGameObjectActive(loadingScreenUIRoot, false);
            SetGameObjectActive(rsrChatContentViewUIRoot, false);

            if (profileConfirmUIText != null)
            {
                profileConfirmUIText.text = info;
            }

            SetGameObjectActive(confirmUIRoot, true);
            yield return new WaitForSeconds(second);
            SetGameObjectActive(confirmUIRoot, false);
            // Reached only after a full, uninterrupted wait. A null callback is allowed through
            // the null-conditional call.
            completedCallback?.Invoke();
        }
        #endregion

        #region Edit Chat Member List View
        /// <summary>
        /// Re-formats the selected-count title with the stored selectedMembersNumber. It then
        /// resets the next button to the generic Next label, which replaces any key applied earlier
        /// through ChangeEditChatMemberNextButtonText.
        /// </summary>
        public void ChangeEditChatMemberListViewLanguage()
        {
            string text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Members_Selected"), selectedMembersNumber);
            SetText(memberSelectedTitleText, text);

            SetText(nextCreateButtonText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Select_Members_Next_Btn"));
        }


        /// <summary>
        /// Lets the caller choose the next button label by key. The key is resolved once and not
        /// stored, so a later ChangeEditChatMemberListViewLanguage puts the Next label back.
        /// </summary>
        public void ChangeEditChatMemberNextButtonText(string nextButtonTextKey)
        {
            SetText(nextCreateButtonText, LanguageManager.Instance.GetTextValue(nextButtonTextKey));
        }

        /// <summary>
        /// Spawns one member chip under userChatItemMemberLSpawnRoot and returns it so the caller
        /// can bind it. It returns null when no prefab is assigned, so callers must check the
        /// result.
        /// </summary>
        public GameObject AddUserChatItemMemberL(FriendGraph.IUser friend)
        {
            if (userChatItemMemberLPrefab != null)
            {
                return Instantiate(userChatItemMemberLPrefab, userChatItemMemberLSpawnRoot.transform);
            }
            return null;
        }

        public void UpdateNextButtonMode(bool isCreateGroupChat = true)
        {
            isCreateNewChatGroupMode = isCreateGroupChat;
        }

        /// <summary>
        /// Calls SetBtnEnable only when the requested state differs from IsEnable, so repeated
        /// calls with the same value do nothing.
        /// </summary>
        public void SetGroupNextButtonInteractable(bool value)
        {
            if (nextCreateButton != null && nextCreateButton.IsEnable != value)
            {
                nextCreateButton.SetBtnEnable(value);
            }
        }

        /// <summary>
        /// Stores the count for later language refreshes and formats it into the localized {0}
        /// placeholder. For example, a value of 3 puts 3 into that slot of the template.
        /// </summary>
        public void SetEditChatMemberListSelectCount(int value)
        {
            selectedMembersNumber = value;
            string info = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Members_Selected"), selectedMembersNumber);
            SetText(memberSelectedTitleText, info);
        }
        #endregion

        /// <summary>
        /// Null-safe write to a TextMesh Pro label. The second argument to SetText also syncs any
        /// linked input box text.
        /// </summary>
        void SetText(TextMeshProUGUI targetText, string value)
        {
            if (targetText != null)
            {
                targetText.SetText(value, true);
            }
        }

        /// <summary>
        /// Overload for input fields. Assigning text raises the field's value-changed event, unlike
        /// SetRsrChatMessageEditBoxText, which uses SetTextWithoutNotify.
        /// </summary>
        void SetText(TMP_InputField targetInputField, string value)
        {
            if (targetInputField != null)
            {
                targetInputField.text = value;
            }
        }

        #region EmptyView
        /// <summary>
        /// Looks up whichever key was last stored in emptyTextKey, so the profile and chat empty
        /// texts each survive a language change.
        /// </summary>
        public void ChangeEmptyViewLanguage()
        {
            SetText(profileEmptyText, LanguageManager.Instance.GetTextValue(emptyTextKey));
        }

        /// <summary>
        /// Stores the key before resolving it, so ChangeEmptyViewLanguage can repeat the lookup.
        /// Calling it with no argument restores the contact-list empty title.
        /// </summary>
        public void SetEmptyTextKey(string theKey = "STRING_AddressBook_ContacList_Detail_Empty_Title")
        {
            emptyTextKey = theKey;
            SetText(profileEmptyText, LanguageManager.Instance.GetTextValue(emptyTextKey));
        }
        #endregion

        #region Loading View
        public void ChangeLoadingViewLanguage()
        {
            
        }
        #endregion

        #region New Chat Edit View
        public void ChangeNewChatLanguage()
        {
            AddressBookCommonUtils.SetText(backButtonTitleText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_New_Chat"));
        }

        /// <summary>
        /// Switches from the chat list to the new-chat picker, showing the back button, search bar
        /// and both member lists, and hides the right-side chat panes. The organization-members
        /// block shows only when the current user from VRMeetingVFBCommunityManager has an
        /// organization. The empty background logo shows only when peopleAroundYou is 0; any other
        /// count hides it. The searched-member list starts hidden until
        /// EnableNewChatSearchBarResultUI turns it on.
        /// </summary>
        public void EnableStartAChatUI(int peopleAroundYou, bool bPeopleHasOrganization)
        {
            Debug.Log("[AddressBookNewChatView::EnableStartAChatUI]");
            AddressBookCommonUtils.SetGameObjectActive(chatListUIRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(backButton, true);
            AddressBookCommonUtils.SetGameObjectActive(searchBar, true);
            AddressBookCommonUtils.SetText(backButtonTitleText, LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_New_Chat"));
            AddressBookCommonUtils.SetGameObjectActive(newChatRoot, true);
            AddressBookCommonUtils.SetGameObjectActive(rightLeftPeopAroundYouGO, true);
            if(AddressBookCommonUtils.HasOrganization(VRMeetingVFBCommunityManager.instance.Me))
            {
                AddressBookCommonUtils.SetGameObjectActive(rightRightOrganizationMembersGO, true);
            }
            else
            {
                AddressBookCommonUtils.SetGameObjectActive(rightRightOrganizationMembersGO, false);
            }
            
            if(peopleAroundYou == 0)
            {
                AddressBookCommonUtils.SetGameObjectActive(rightRightEmptyChatBkgLogoGO, true);
            }
            else
            {
                AddressBookCommonUtils.SetGameObjectActive(rightRightEmptyChatBkgLogoGO, false);
            }
            AddressBookCommonUtils.SetGameObjectActive(rightView, false);

            AddressBookCommonUtils.SetGameObjectActive(topButtonBar, false);
            AddressBookCommonUtils.SetGameObjectActive(rightEmptyContact, false);
            AddressBookCommonUtils.SetGameObjectActive(rightChatEmpty, false);
            AddressBookCommonUtils.SetGameObjectActive(rightChatView, false);
            AddressBookCommonUtils.SetGameObjectActive(listLoadingScreenUIRoot, false);

            
            AddressBookCommonUtils.SetGameObjectActive(orgMemberListUiRoot, true);
            AddressBookCommonUtils.SetGameObjectActive(peopleAroundYouUiRoot, true);
            AddressBookCommonUtils.SetGameObjectActive(searchedMemberUiRoot, false);
        }

        /// <summary>
        /// Reverses EnableStartAChatUI: it hides the picker roots and all three member lists, and
        /// restores the top button bar, rightView and the empty-chat placeholder. chatListUIRoot is
        /// not shown again here, so the caller must bring the chat list back itself.
        /// </summary>
        public void DisableStartAChatUI()
        {
            Debug.Log("[AddressBookNewChatView::DisableStartAChatUI]");
            AddressBookCommonUtils.SetGameObjectActive(backButton, false);
            AddressBookCommonUtils.SetGameObjectActive(searchBar, false);
            AddressBookCommonUtils.SetGameObjectActive(newChatRoot, false);

            AddressBookCommonUtils.SetGameObjectActive(rightNewChatRightRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(newChatRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(rightLeftPeopAroundYouGO, false);
            AddressBookCommonUtils.SetGameObjectActive(rightRightOrganizationMembersGO, false);
            AddressBookCommonUtils.SetGameObjectActive(rightRightEmptyChatBkgLogoGO, false);
            AddressBookCommonUtils.SetGameObjectActive(topButtonBar, true);
            AddressBookCommonUtils.SetGameObjectActive(rightView, true);
            AddressBookCommonUtils.SetGameObjectActive(rightChatEmpty, true);

            AddressBookCommonUtils.SetGameObjectActive(orgMemberListUiRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(peopleAroundYouUiRoot, false);
            AddressBookCommonUtils.SetGameObjectActive(searchedMemberUiRoot, false);
        }

        /// <summary>
        /// Formats value into the {0} slot of the organization-members title. For example, 12
        /// appears as 12 in that slot.
        /// </summary>
        public void SetOrgMembersNumbersText(int value)
        {
            string text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Org_Members_Numbers"), value);
            AddressBookCommonUtils.SetText(organizationMembersTitleText, text);
        }

        /// <summary>
        /// Instantiates contactItemPrefab under the org list content and forces it active. The
        /// caller binds the user to it and owns the returned object, which this view does not track
        /// or destroy.
        /// </summary>
        public GameObject AddOrgMember(FriendGraph.IUser user)
        {
            GameObject item = Instantiate(contactItemPrefab, orgMemberListContentRoot.transform);
            AddressBookCommonUtils.SetGameObjectActive(item, true);
            return item;
        }

        /// <summary>
        /// Same as AddOrgMember, but uses the searched-item prefab and the search result content
        /// root. Clearing old results is also left to the caller.
        /// </summary>
        public GameObject AddSearchedMember(FriendGraph.IUser user)
        {
            GameObject item = Instantiate(searchedItemPrefab, searchedMemberListContentRoot.transform);
            AddressBookCommonUtils.SetGameObjectActive(item, true);
            return item;
        }

        /// <summary>
        /// Swaps the member lists for the empty-search state. With enable true, newChatRoot and the
        /// default text hide while the icon, the new-chat text and the empty-search root show. With
        /// false, every one of them is reversed.
        /// </summary>
        public void EnableEmptySearchUI(bool enable)
        {
            AddressBookCommonUtils.SetGameObjectActive(newChatRoot, !enable);
            AddressBookCommonUtils.SetGameObjectActive(emptySearchDefaultText, !enable);
            AddressBookCommonUtils.SetGameObjectActive(emptySearchNewChatText, enable);
            AddressBookCommonUtils.SetGameObjectActive(emptySearchIcon, enable);
            AddressBookCommonUtils.SetGameObjectActive(emptySearchUI, enable);
        }

        /// <summary>
        /// Loading and list content never show together: newChatRoot is hidden exactly while
        /// listLoadingScreenUIRoot is shown.
        /// </summary>
        public void EnableListLoadingUI(bool enable)
        {
            AddressBookCommonUtils.SetGameObjectActive(newChatRoot, !enable);
            AddressBookCommonUtils.SetGameObjectActive(listLoadingScreenUIRoot, enable);
        }

        public void EnableNewChatPeopleAroundYouUI(bool enable)
        {
            AddressBookCommonUtils.SetGameObjectActive(peopleAroundYouUiRoot, enable);
        }

        public void EnableNewChatOrgMemberstUI(bool enable)
        {
            AddressBookCommonUtils.SetGameObjectActive(orgMemberListUiRoot, enable);
        }

        public void EnableNewChatSearchBarResultUI(bool enable)
        {
            AddressBookCommonUtils.SetGameObjectActive(searchedMemberUiRoot, enable);
        }
        #endregion

        #region Profile View
        public void SetTargetUser(IBusinessUser user)
        {
            targetUser = user;
        }

        /// <summary>
        /// Matches users by Iri alone. targetUser must be set through SetTargetUser first, because
        /// its Iri is read without a null check.
        /// </summary>
        bool IsTargetUser(IBusinessUser user)
        {
            if (targetUser.Iri != user.Iri)
            {
                return false;
            }
            return true;
        }

        public void ChangeProfileViewLanguage()
        {
            
        }

        public void EnableAvatarLoadingAnim()
        {
            SetGameObjectActive(profileAvatarloadingAnim, true);
        }

        public void DisableAvatarLoadingAnim()
        {
            SetGameObjectActive(profileAvatarloadingAnim, false);
        }

        /// <summary>
        /// Swaps in the fallback sprite when one is assigned and makes the avatar image visible.
        /// Without a fallback, the image keeps whatever sprite it already had.
        /// </summary>
        public void EnableDefaultAvatarImage()
        {
            if (profileDefaultFullBodyAvatarSprite != null)
            {
                profileFullBodyAvatarImage.sprite = profileDefaultFullBodyAvatarSprite;
            }
            SetGameObjectActive(profileFullBodyAvatarImage.gameObject, true);
        }

        public void DisableDefaultAvatarImage()
        {
            SetGameObjectActive(profileFullBodyAvatarImage.gameObject, false);
        }

        public void SetProfileUserName(string name)
        {
            profileUserNameText.text = name;
        }

        /// <summary>
        /// Decides visibility and sprite separately. The avatar image is shown only when
        /// fullBodyAvatarSprite is non-null and hidden otherwise. In the hidden case the default
        /// sprite is still assigned, so a later EnableDefaultAvatarImage reveals it. A null or
        /// empty name hides the name label instead of blanking it. Job title and email are written
        /// exactly as given.
        /// </summary>
        public void SetProfileUser(string name, string jobTitle, string emailAddr, Sprite fullBodyAvatarSprite)
        {
            if (fullBodyAvatarSprite != null)
            {
                SetGameObjectActive(profileFullBodyAvatarImage.gameObject, true);
            }
            else
            {
                DisableDefaultAvatarImage();
            }
            if (!string.IsNullOrEmpty(name))
            {
                SetGameObjectActive(profileUserNameText.gameObject, true);
                profileUserNameText.text = name;
            }
            else
            {
                SetGameObjectActive(profileUserNameText.gameObject, false);
            }
            if (profileJobTitleText != null)
            {
                profileJobTitleText.text = jobTitle;
            }
            if (profileEmailAddrText != null)
            {
                profileEmailAddrText.text = emailAddr;
            }
            if (profileFullBodyAvatarImage != null)
            {
                if (fullBodyAvatarSprite != null)
                {
                    profileFullBodyAvatarImage.sprite = fullBodyAvatarSprite;
                    // Returns early because a provided sprite takes priority; the default is only
                    // a fallback.
                    return;
                }
                else if (profileDefaultFullBodyAvatarSprite != null)
                {
                    profileFullBodyAvatarImage.sprite = profileDefaultFullBodyAvatarSprite;
                }
            }   
        }

        public void EnableProfileBackButton()
        {
            SetGameObjectActive(profileBackButton, true);
        }

        public void DisableProfileBackButton()
        {
            SetGameObjectActive(profileBackButton, false);
        }

        /// <summary>
        /// Hides all seven icons first, so at most one stays visible. Unknown, and any status
        /// without its own case, falls to the offline icon.
        /// </summary>
        private void UpdateProfileStatusIcon(ProfileStatus status)
        {
            SetGameObjectActive(profileStatusOnlineIcon, false);
            SetGameObjectActive(profileStatusIdleIcon, false);
            SetGameObjectActive(profileStatusAwayIcon, false);
            SetGameObjectActive(profileStatusBRBIcon, false);
            SetGameObjectActive(profileStatusBusyIcon, false);
            SetGameObjectActive(profileStatusDNDIcon, false);
            SetGameObjectActive(profileStatusOfflineIcon, false);

            switch (status)
            {
                case ProfileStatus.Online:
                    SetGameObjectActive(profileStatusOnlineIcon, true);
                    break;
                case ProfileStatus.Idle:
                    SetGameObjectActive(profileStatusIdleIcon, true);
                    break;
                case ProfileStatus.Away:
                    SetGameObjectActive(profileStatusAwayIcon, true);
                    break;
                case ProfileStatus.BRB:
                    SetGameObjectActive(profileStatusBRBIcon, true);
                    break;
                case ProfileStatus.Busy:
                    SetGameObjectActive(profileStatusBusyIcon, true);
                    break;
                case ProfileStatus.DND:
                    SetGameObjectActive(profileStatusDNDIcon, true);
                    break;
                case ProfileStatus.Offline:
                    SetGameObjectActive(profileStatusOfflineIcon, true);
                    break;
                default:
                    SetGameObjectActive(profileStatusOfflineIcon, true);
                    break;
            }

        }



        /// <summary>
        /// Each profile status setter pairs a label with the matching icon. Most labels come from
        /// localization keys, while the Away, Idle and Unknown setters write fixed English text
        /// that a language change does not touch.
        /// </summary>
        public void SetProfileStatusOnline()
        {
            profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Filter_Online");
            UpdateProfileStatusIcon(ProfileStatus.Online);
        }

        public void SetProfileStatusOffline()
        {
            profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_UserProfile_Status_Offline");
            UpdateProfileStatusIcon(ProfileStatus.Offline);
        }

        public void SetStatusAway()
        {
            profileOnlineStatusText.text = "Away";
            UpdateProfileStatusIcon(ProfileStatus.Away);
        }

        public void SetProfileStatusBusy()
        {
            profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_OwnerStatus_Busy");
            UpdateProfileStatusIcon(ProfileStatus.Busy);
        }

        public void SetProfileStatusIdle()
        {
            profileOnlineStatusText.text = "Idle";
            UpdateProfileStatusIcon(ProfileStatus.Idle);
        }

        public void SetProfileStatusBeRightBack()
        {
            profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_SyncMenu_Brb");
            UpdateProfileStatusIcon(ProfileStatus.BRB);
        }

        public void SetProfileStatusDoNotDistrub()
        {
            profileOnlineStatusText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Privacy_DoNotDisturb");
            UpdateProfileStatusIcon(ProfileStatus.DND);
        }

        public void SetProfileStatusUnknown()
        {
            profileOnlineStatusText.text = "Unknown!!!";
            UpdateProfileStatusIcon(ProfileStatus.Unknown);
        }

        /// <summary>
        /// Expects a pipe-separated value whose second field is a space name. Null, empty, the
        /// exact string unknown|, or an unassigned label hides the location root and returns. For
        /// inspace|Lobby, the split gives spaceName Lobby, which fills {0} of the localized
        /// at-someone's-space template. A value starting with athome_ shows the localized at-home
        /// text, and anything else is shown raw. This method never turns the root back on, so after
        /// a hidden state the caller must use EnableLocationInfo(true).
        /// </summary>
        public void SetProfileLocationInfo(string locationInfo)
        {
            if(locationInfo.IsNullOrEmpty() || locationInfo.Equals("unknown|") || profileLocationText == null)
            {
                EnableLocationInfo(false);
                return;
            }
            string spaceName = null;
            string[] locationInfos = locationInfo.Split('|');
            if (locationInfos.Length > 1)
            {
                spaceName = locationInfos[1];
            }

            if(locationInfo.Equals(""))
            {
                profileLocationText.text = "";
            }
            else
            {
                // spaceName is null when there is no pipe and empty for a trailing pipe. The
                // WebSocketSharp IsNullOrEmpty extension accepts null, so a plain inspace value
                // falls through to the raw-text branch.
                if (locationInfo.StartsWith("inspace") && !spaceName.IsNullOrEmpty())
                {
                    profileLocationText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Someone_Space"), spaceName);

                }else if(locationInfo.StartsWith("athome_"))
                {
                    profileLocationText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Home");
                }
                else
                {
                    profileLocationText.text = locationInfo;
                }
            }
        }
        
        public void EnableLocationInfo(bool enable)
        {
            SetGameObjectActive(profileLocationRoot, enable);
        }
        #endregion

        #region RSR Chat View
        /// <summary>
        /// Setting it does not refresh the labels. ChangeRsrChatViewMuteOptionLanguage picks up the
        /// new value, and it runs from EnableRsrChatOptionsMenu and ChangeRsrChatViewLanguage.
        /// </summary>
        public bool RsrChatMute { get => rsrChatMute; set => rsrChatMute = value; }

        /// <summary>
        /// Both are looked up once in Awake from rsrChatContentViewUIRoot and stay null if not
        /// found. IsRsrRecycleScrollRect reports whether both exist.
        /// </summary>
        AddressBookRsrRecycleListDatasetHelper _recycleDatasetHelper;
        PolyAndCode.UI.RecyclableScrollRect _recyclableScrollRect;

        public TMP_InputField RsrChatMessageEditBoxInputField => rsrChatMessageEditBoxInputField;
        public TextMeshProUGUI RsrChatContentViewTitleText => rsrChatContentViewTitleText;

        /// <summary>
        /// When muted, every dropdown offers Unmute; otherwise every dropdown offers Mute. The
        /// three mute labels therefore always agree.
        /// </summary>
        private void ChangeRsrChatViewMuteOptionLanguage()
        {
            if (RsrChatMute)
            {
                SetText(rsrChatOptionPeopleMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Unmute"));
                SetText(rsrChatOptionGroupMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Unmute"));
                SetText(rsrChatOptionSessionMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Unmute"));
            }
            else
            {
                SetText(rsrChatOptionPeopleMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Mute"));
                SetText(rsrChatOptionGroupMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Mute"));
                SetText(rsrChatOptionSessionMuteText, LanguageManager.Instance.GetTextValue("STRING_HostControl_BtnHint_Mute"));
            }
        }

        public void ChangeDetailAreaRsrVerticalListLanguage()
        {
            
        }

        /// <summary>
        /// Spawns a list row with placeholder labels built from id; for example, id 42 gives Name:
        /// 42 and Id: 42. It hides the row's status and location icons, registers the row under id,
        /// then activates it. The prefab must carry AddressBookExampleListItemView. Ids must be
        /// unique, because Dictionary.Add throws ArgumentException on a duplicate key.
        /// </summary>
        public GameObject addRsrVerticalListItem(string id)
        {
            GameObject item = Instantiate(rsrVerticalListItemPrefab, rsrVerticalListViewContentRoot.transform);
            AddressBookExampleListItemView exampleListItem = item.GetComponent<AddressBookExampleListItemView>();
            exampleListItem.ShowStatusIcon(false);
            exampleListItem.ShowAvatarIcon(true);
            exampleListItem.SetNameText("Name: " + id);
            exampleListItem.SetIdText("Id: " + id);
            exampleListItem.SetLocationText("Location: ");
            exampleListItem.SetCountText("Count: ");
            exampleListItem.ShowLocationIcon(false);
            idAndRsristItemDictionary.Add(id.ToString(), item);
            item.SetActive(true);

            return item;
        }

        public void ShowRsrVerticalList(bool bShow)
        {
            AddressBookCommonUtils.SetGameObjectActive(rsrChatContentViewUIRoot, bShow);
        }

        /// <summary>
        /// Returns null for an id that was never added or was cleared by CleanRsrListContentView,
        /// instead of throwing.
        /// </summary>
        public GameObject GetRsrListItemGameObject(string id)
        {
            if(idAndRsristItemDictionary.ContainsKey(id))
            {
                return idAndRsristItemDictionary[id];
            }
            return null;
        }


        /// <summary>
        /// Uses activeInHierarchy, so it is false whenever any parent is inactive. The other
        /// visibility checks in this view read activeSelf instead.
        /// </summary>
        public bool IsRsrChatContentViewActive()
        {
            return rsrChatContentViewUIRoot != null && rsrChatContentViewUIRoot.activeInHierarchy;
        }

        /// <summary>
        /// Caches the recycling scroll rect and the dataset helper before OnEnable or any caller
        /// uses them. The scroll rect is searched in children, including inactive ones, and the
        /// dataset helper is read from the root itself. rsrChatContentViewUIRoot must be assigned
        /// in the inspector, or this lookup fails.
        /// </summary>
        private void Awake()
        {
            _recyclableScrollRect = rsrChatContentViewUIRoot.GetComponentInChildren<PolyAndCode.UI.RecyclableScrollRect>(true);
            _recycleDatasetHelper = rsrChatContentViewUIRoot.GetComponent<AddressBookRsrRecycleListDatasetHelper>();
            Debug.Log($"[AddressBookDetailAreaRsrChatView::Awake] _recyclableScrollRect={_recyclableScrollRect}");
            Debug.Log($"[AddressBookDetailAreaRsrChatView::Awake] _recycleDatasetHelper={_recycleDatasetHelper}");
        }

        /// <summary>
        /// Callers should check this before RefreshRsrChatData or the getters, since neither of
        /// those guards against a missing component.
        /// </summary>
        public bool IsRsrRecycleScrollRect()
        {
            return _recyclableScrollRect != null && _recycleDatasetHelper != null;
        }

        public PolyAndCode.UI.RecyclableScrollRect GetRsrRecycleScrollRect()
        {
            return _recyclableScrollRect;
        }

        public AddressBookRsrRecycleListDatasetHelper GetRsrRecycleDatasetHelper()
        {
            return _recycleDatasetHelper;
        }

        /// <summary>
        /// Delegates to RecyclableScrollRect.RefreshData with the given append mode. The callback
        /// runs whenever that component reports completion.
        /// </summary>
        public void RefreshRsrChatData(PolyAndCode.UI.RecyclingSystem.AppendMode appendMode, Action OnRefreshCompletedCallback)
        {
            _recyclableScrollRect.RefreshData(appendMode, OnRefreshCompletedCallback);
        }

        /**
         * @brief change chat view languages
         */
        public void ChangeRsrChatViewLanguage()
        {

            // Refreshes the option labels of the people, group and session dropdowns. It then
            // rebuilds the blocked-input message from the stored rsrTargetUserName, and finally
            // updates the shared mute labels.
            SetText(rsrChatOptionPeopleProfileText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Option_View_User_Details"));
            SetText(rsrChatOptionPeopleDeleteHistoryText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Option_Delete_Chat_History"));


            SetText(rsrChatOptionGroupEditNameText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Option_Menu_Edit_Group_Name"));
            SetText(rsrChatOptionGroupEditMembersText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Option_Menu_Edit_Group_Members"));
            SetText(rsrChatOptionGroupDeleteHistoryText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Option_Delete_Chat_History"));
            SetText(rsrChatOptionGroupUnfriendText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Option_Menu_Leave"));

            SetText(rsrChatOptionSessionEditMembersText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Group_Option_Menu_Edit_Group_Members"));
            SetText(rsrChatOptionSessionDeleteHistoryText, LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Session_Group_Option_Menu_Delete"));

            // Uses the name last saved by SetRsrChatMessageInputVisible when input was blocked.
            string text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_TexttoStranger"), rsrTargetUserName);
            SetText(rsrChatMessageBlockInputText, text);

            ChangeRsrChatViewMuteOptionLanguage();
        }


        /// <summary>
        /// Destroys each tracked row and clears the map. Destroy takes effect at the end of the
        /// frame, so the rows can still be found under the content root until then.
        /// </summary>
        public void CleanRsrListContentView()
        {
            foreach (GameObject entry in idAndRsristItemDictionary.Values)
            {
                Destroy(entry);
            }
            idAndRsristItemDictionary.Clear();
        }

        public void SetRsrChatContentViewTitle(string title)
        {
            if (rsrChatContentViewTitleText != null)
            {
                rsrChatContentViewTitleText.text = title;
            }
        }

        /**
            * @brief Set group avatar calendar icon visible and member item avatars invisble
            * @param bool value true=>calendar icon visible, false=>calendar icon invisible.
            */
        public void SetGroupAvatarCalendarIconVisible(bool value)
        {
            // Whatever value is, slot 0 is shown and every other slot hidden; value only toggles
            // the calendar icon.
            for (int i = 0; i < rsrChatContentViewTitleUserItems.Length; i++)
            {
                if (i == 0)
                {
                    rsrChatContentViewTitleUserItems[i].gameObject.SetActive(true);
                }
                else
                {
                    rsrChatContentViewTitleUserItems[i].gameObject.SetActive(false);
                }
            }

            SetGameObjectActive(groupAvatarCalendarIcon.gameObject, value);
        }

        /**
            * @brief Set group avatar image visible and member item avatars invisble
            * @param bool value true=>avatar image visible, false=>avatar image invisible.
            */
        public void SetGroupAvatarImgVisible(bool value)
        {
            // Slot 0 is forced visible whatever value is. The other slots keep their current
            // state, whereas SetGroupAvatarCalendarIconVisible hides them.
            rsrChatContentViewTitleUserItems[0].gameObject.SetActive(true);
            SetGameObjectActive(groupAvatarImg.gameObject, value);
        }

        /// <summary>
        /// Fills min(slots, users) slots and hides the rest, and a null list leaves the bar
        /// unchanged. Slot 2 is special. With more than three users it shows threeAvatarDefaultIcon
        /// and gets no SetUser call. With exactly three it shows threeAvatarImg and users[2].
        /// Example with four slots and five users: size is 4, slots 0, 1 and 3 get users 0, 1 and
        /// 3, and slot 2 shows the default icon. With two users, size is 2, slots 2 and 3 are
        /// hidden, and the threeAvatar icons are left as they were.
        /// </summary>
        public void SetRsrChatContentViewTitleHeadIcon(List<IBusinessUser> users)
        {
            if (users == null)
            {
                return;
            }
            int size = Math.Min(rsrChatContentViewTitleUserItems.Length, users.Count);

            for (int i = 0; i < rsrChatContentViewTitleUserItems.Length; i++)
            {
                if (i < size)
                {
                    rsrChatContentViewTitleUserItems[i].gameObject.SetActive(true);
                    // Each visible slot receives the visible count; in a three-member bar, for
                    // example, each slot receives 3.
                    rsrChatContentViewTitleUserItems[i].SetPreferredWidthSmall(size);

                    if (i == 2)
                    {
                        if (users.Count > 3)
                        {
                            threeAvatarDefaultIcon.SetActive(true);
                            threeAvatarImg.SetActive(false);
                        }
                        else if (users.Count == 3)
                        {
                            threeAvatarDefaultIcon.SetActive(false);
                            threeAvatarImg.SetActive(true);
                            rsrChatContentViewTitleUserItems[i].SetUser(users[i]);
                        }
                    }
                    else
                    {
                        rsrChatContentViewTitleUserItems[i].SetUser(users[i]);
                    }
                }
                else
                {
                    rsrChatContentViewTitleUserItems[i].gameObject.SetActive(false);
                }
            }
        }

        public void ScrollToLatestRsrChatMessage()
        {
        }

        IEnumerator ScrollToLatestRsrChatMessageCoroutine()
        {
            yield return new WaitForSeconds(0.5f);
            if (rsrChatContentViewScrollBar != null)
            {
                rsrChatContentViewScrollBar.value = 0;
            }
        }

        public void ScrollToTargetPositionRsrChatMessage(AddressBookChatMessageItemController theItem)
        {
            StartCoroutine(ScrollToTargetPositionRsrChatMessageCoroutine(theItem));
        }

        IEnumerator ScrollToTargetPositionRsrChatMessageCoroutine(AddressBookChatMessageItemController theItem)
        {
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Reports true only when all three dropdowns are assigned and at least one is active. A
        /// single unassigned dropdown makes it false, even if another one is open.
        /// </summary>
        public bool IsRsrChatOptionsMenuVisible()
        {
            return rsrChatPeopleOptionsDropdown != null && rsrChatGroupOptionsDropdown != null && rsrSessionOptionsDropdown != null &&
                (rsrChatPeopleOptionsDropdown.activeSelf || rsrChatGroupOptionsDropdown.activeSelf || rsrSessionOptionsDropdown.activeSelf);
        }

        /// <summary>
        /// Shows the dropdown whose type matches chatType, comparing strings with the ChatType
        /// constants, and hides the other two. An unrecognised type hides all three but still
        /// lights the options button highlight. The mute label is refreshed each time, so it
        /// reflects RsrChatMute at the moment the menu opens.
        /// </summary>
        public void EnableRsrChatOptionsMenu(string chatType)
        {
            SetGameObjectActive(rsrChatPeopleOptionsDropdown, chatType == ChatType.Private_Chat);
            SetGameObjectActive(rsrChatGroupOptionsDropdown, chatType == ChatType.Group_Chat);
            SetGameObjectActive(rsrSessionOptionsDropdown, chatType == ChatType.Session_Chat);
            SetGameObjectActive(rsrChatOptionsButtonHighlight, true);
            ChangeRsrChatViewMuteOptionLanguage();
        }

        /// <summary>
        /// Hides all three dropdowns and the highlight together, so IsRsrChatOptionsMenuVisible
        /// reads false afterwards.
        /// </summary>
        public void DisableRsrChatOptionsMenu()
        {
            SetGameObjectActive(rsrChatPeopleOptionsDropdown, false);
            SetGameObjectActive(rsrChatGroupOptionsDropdown, false);
            SetGameObjectActive(rsrSessionOptionsDropdown, false);
            SetGameObjectActive(rsrChatOptionsButtonHighlight, false);
        }

        public void EnableRsrSessionOptionsEditMemberButton(bool value)
        {
            SetGameObjectActive(rsrSessionOptionsEditMemberButton, value);
        }

        public void EnableRsrSessionOptionsDeleteChatButton(bool value)
        {
            SetGameObjectActive(rsrSessionOptionsDeleteChatButton, value);
        }

        /// <summary>
        /// Goes through SetButtonVisible, which skips a null button and only toggles when the
        /// active state differs.
        /// </summary>
        public void SetRsrPeopleUnfriendOptionVisible(bool value)
        {
            SetButtonVisible(rsrChatOptionPeopleUnfriendButton, value);
        }



        /// <summary>
        /// Reads rsrTalkButton.gameObject directly, so the talk button must be assigned.
        /// SetTitleTalkBtnEnable null-checks it instead.
        /// </summary>
        public void SetTitleTalkBtnVisible(bool isVisiable)
        {
            SetGameObjectActive(rsrTalkButton.gameObject, isVisiable);
        }

        /// <summary>
        /// Always makes the button visible, then sets both its enabled look and its collider. A
        /// disabled talk button therefore stays on screen but has no active collider.
        /// </summary>
        public void SetTitleTalkBtnEnable(bool isEnable)
        {
            if (rsrTalkButton != null)
            {
                SetGameObjectActive(rsrTalkButton.gameObject, true);
                rsrTalkButton.SetBtnEnable(isEnable);
                rsrTalkButton.SetColliderEnable(isEnable);
            }
        }

        /// <summary>
        /// Shows the input bar and the blocked-input bar as opposites. When input is hidden, the
        /// name is stored for later re-localization and formatted into the {0} slot of the
        /// localized text-to-stranger message. When input is shown, the stored name and the block
        /// text are left unchanged.
        /// </summary>
        public void SetRsrChatMessageInputVisible(bool value, string theUserName = "")
        {
            SetGameObjectActive(rsrChatMessageInputObject, value);
            SetGameObjectActive(rsrChatMessageBlockInputObject, !value);

            if (!value)
            {
                rsrTargetUserName = theUserName;
                string text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_TexttoStranger"), rsrTargetUserName);
                SetText(rsrChatMessageBlockInputText, text);
            }
        }

        public void SetAutoTestSendMsgActive(bool value)
        {
            SetGameObjectActive(rsrChatMessageAutoTestSendButtonObject, value);
        }

        public void SetRsrChatMessageOptionActive(bool value)
        {
            SetGameObjectActive(rsrChatMessageOptionsRoot, value);
        }

        /// <summary>
        /// Flips the emoji menu's current activeSelf. The menu object must be assigned, because its
        /// state is read without a null check.
        /// </summary>
        public void ToggleRsrChatEmojiMenuActive()
        {
            SetGameObjectActive(rsrChatMessageEmojiMenuObject, !rsrChatMessageEmojiMenuObject.activeSelf);
        }

        public bool IsRsrChatMessageOptionVisible()
        {
            return rsrChatMessageOptionsRoot != null && rsrChatMessageOptionsRoot.activeSelf;
        }

        public void SetRsrChatMessageSendButtonInteractable(bool value)
        {
            SetButtonInteractable(rsrChatMessageSendButton, value);
        }

        private void SetButtonVisible(InteractButton theButton, bool value)
        {
            if (theButton != null && theButton.gameObject.activeSelf != value)
            {
                theButton.gameObject.SetActive(value);
            }
        }

        private void SetButtonColliderEnable(InteractButton theButton, bool value)
        {
            if (theButton != null)
            {
                theButton.SetColliderEnable(value);
            }
        }

        /// <summary>
        /// Uses SetTextWithoutNotify, so writing the text does not raise the field's onValueChanged
        /// listeners. A missing field is ignored.
        /// </summary>
        public void SetRsrChatMessageEditBoxText(string text)
        {
            if (rsrChatMessageEditBoxInputField == null)
            {
                return;
            }
            rsrChatMessageEditBoxInputField.SetTextWithoutNotify(text);
        }

        /// <summary>
        /// Returns string.Empty rather than null when no input field is assigned.
        /// </summary>
        public string GetRsrChatMessageEditBoxText()
        {
            if (rsrChatMessageEditBoxInputField != null)
            {
                return rsrChatMessageEditBoxInputField.text;
            }
            return string.Empty;
        }

        /// <summary>
        /// Passes the current text to the cursor's EnableCursor, then lights the highlight. The
        /// highlight turns on even when no cursor component is assigned.
        /// </summary>
        public void EnableRsrChatMessageEditBoxCursor()
        {
            if (rsrChatMessageEditBoxCursor != null)
            {
                rsrChatMessageEditBoxCursor.EnableCursor(rsrChatMessageEditBoxInputField.text);
            }
            SetRsrChatMessageEditBoxHighlight(true);
        }

        public void DisableRsrChatMessageEditBoxCursor()
        {
            if (rsrChatMessageEditBoxCursor != null)
            {
                rsrChatMessageEditBoxCursor.DisableCursor();
            }
            SetRsrChatMessageEditBoxHighlight(false);
        }

        /// <summary>
        /// Toggles the cursor object only when its state changes. This is separate from the
        /// highlight that EnableRsrChatMessageEditBoxCursor and DisableRsrChatMessageEditBoxCursor
        /// manage.
        /// </summary>
        public void SetRsrChatMessageEditBoxCursorActive(bool value)
        {
            if (rsrChatMessageEditBoxCursor != null && rsrChatMessageEditBoxCursor.gameObject.activeSelf != value)
            {
                rsrChatMessageEditBoxCursor.gameObject.SetActive(value);
            }
        }

        private void SetRsrChatMessageEditBoxHighlight(bool bEnable)
        {
            if (rsrChatMessageEditBoxHighlight != null)
            {
                rsrChatMessageEditBoxHighlight.SetActive(bEnable);
            }
        }

        /// <summary>
        /// Activates the dialog, then binds the user through its UserProfileController when that
        /// component is present. Without the component, the dialog opens without a user being set.
        /// </summary>
        public void ShowRsrTitleHeadIconUserProfileDialog(FriendGraph.Business.IBusinessUser user)
        {
            AddressBookCommonUtils.SetGameObjectActive(rsrUserProfileDialog, true);
            UserProfileController profileController = rsrUserProfileDialog.GetComponent<UserProfileController>();
            if (profileController != null)
            {
                profileController.SetUser(user);
            }
        }

        public void HideRsrTitleHeadIconUserProfileDialog()
        {
            AddressBookCommonUtils.SetGameObjectActive(rsrUserProfileDialog, false);
        }


        /// <summary>
        /// Each title-bar status setter maps one ProfileStatus onto the rsr icon set. Unlike the
        /// profile status setters, these change no label text.
        /// </summary>
        public void SetRsrStatusOnline()
        {
            UpdateRsrStatusIcon(ProfileStatus.Online);
        }

        public void SetRsrStatusOffline()
        {
            UpdateRsrStatusIcon(ProfileStatus.Offline);
        }

        public void SetRsrStatusAway()
        {
            UpdateRsrStatusIcon(ProfileStatus.Away);
        }

        public void SetRsrStatusBusy()
        {
            UpdateRsrStatusIcon(ProfileStatus.Busy);
        }

        public void SetRsrStatusIdle()
        {
            UpdateRsrStatusIcon(ProfileStatus.Idle);
        }

        public void SetRsrStatusBeRightBack()
        {
            UpdateRsrStatusIcon(ProfileStatus.BRB);
        }

        public void SetRsrStatusDoNotDistrub()
        {
            UpdateRsrStatusIcon(ProfileStatus.DND);
        }

        public void SetRsrStatusUnknown()
        {
            UpdateRsrStatusIcon(ProfileStatus.Unknown);
        }

        /// <summary>
        /// Public so callers can leave no status icon visible, a state that UpdateRsrStatusIcon
        /// never produces because it always shows one icon.
        /// </summary>
        public void HideRsrAllStatusIcons()
        {
            SetGameObjectActive(rsrStatusOnlineIcon, false);
            SetGameObjectActive(rsrStatusIdleIcon, false);
            SetGameObjectActive(rsrStatusAwayIcon, false);
            SetGameObjectActive(rsrStatusBRBIcon, false);
            SetGameObjectActive(rsrStatusBusyIcon, false);
            SetGameObjectActive(rsrStatusDNDIcon, false);
            SetGameObjectActive(rsrStatusOfflineIcon, false);
        }

        /// <summary>
        /// Offline shares the default branch, so Unknown and any unmapped status also show the
        /// offline icon.
        /// </summary>
        private void UpdateRsrStatusIcon(ProfileStatus status)
        {
            HideRsrAllStatusIcons();

            switch (status)
            {
                case ProfileStatus.Online:
                    SetGameObjectActive(rsrStatusOnlineIcon, true);
                    break;
                case ProfileStatus.Idle:
                    SetGameObjectActive(rsrStatusIdleIcon, true);
                    break;
                case ProfileStatus.Away:
                    SetGameObjectActive(rsrStatusAwayIcon, true);
                    break;
                case ProfileStatus.BRB:
                    SetGameObjectActive(rsrStatusBRBIcon, true);
                    break;
                case ProfileStatus.Busy:
                    SetGameObjectActive(rsrStatusBusyIcon, true);
                    break;
                case ProfileStatus.DND:
                    SetGameObjectActive(rsrStatusDNDIcon, true);
                    break;
                case ProfileStatus.Offline:
                default:
                    SetGameObjectActive(rsrStatusOfflineIcon, true);
                    break;
            }

        }

        /// <summary>
        /// Resyncs the pending-load flag with the loading root each time this component is enabled.
        /// This keeps a value left over from before deactivation from driving
        /// EnableSearchingChatViewUI.
        /// </summary>
        private void OnEnable()
        {
            isRsrChatLoadingUiVisible = IsLoadingUiVisible();
        }

        #endregion

        #region Change Language
        /// <summary>
        /// Refreshes the confirm, empty, loading, profile and member-list texts. New-chat and RSR
        /// chat labels are refreshed only through ChangeNewChatLanguage and
        /// ChangeRsrChatViewLanguage, which this does not call.
        /// </summary>
        public void ChangeLanguage()
        {
            ChangeConfirmViewLanguage();
            ChangeEmptyViewLanguage();
            ChangeLoadingViewLanguage();
            ChangeProfileViewLanguage();
            ChangeEditChatMemberListViewLanguage();
        }
        #endregion

        #region Enable Right Views
        /// <summary>
        /// Returns with a warning when PDSPanelAddressBookController.isTab rejects tab, which the
        /// log describes as the tab having been switched. This keeps late results from repainting
        /// this area. ContactList and Search both reach the private empty-profile switch, and any
        /// other tab only logs.
        /// </summary>
        public void EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab tab)
        {
            if (PDSPanelAddressBookController.isTab(tab) == false)
            {
                Debug.LogWarning($"[AddressBookDetailAreaView][EnableEmptyProfileUI] tab={tab} has been switched, so cancel UI update for this tab.");
                return;
            }
            switch (tab)
            {
                case PDSPanelAddressBookController.ActiveTab.ContactList:
                    EnableEmptyProfileUI(true);
                    break;
                case PDSPanelAddressBookController.ActiveTab.Search:
                    EnableEmptyProfileUI(false);
                    break;
                default:
                    Debug.LogWarning($"[AddressBookDetailAreaView][EnableEmptyProfileUI] Not support this tab={tab}");
                    break;
            }
        }

        /// <summary>
        /// Shows the empty profile root alone among the detail roots and records Profile as the
        /// active right view. It cancels any confirmation coroutine and resets the empty text to
        /// the default contact-list key. The logo tint is set to RGB 234, 237, 238 at full opacity.
        /// </summary>
        private void EnableEmptyProfileUI(bool showFavoriteGrayout = false)
        {
            PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.Profile;
            SetGameObjectActive(emptyProfileUIRoot, true);
            SetGameObjectActive(RightEmptyGroupUI, false);
            SetGameObjectActive(RightEmptySearchUI, false);
            SetGameObjectActive(profileUIRoot, false);
            SetGameObjectActive(loadingScreenUIRoot, false);
            SetGameObjectActive(confirmUIRoot, false);
            SetGameObjectActive(rsrChatContentViewUIRoot, false);

            DisableResultUI();

            SetEmptyTextKey();

            if (profileLogo != null)
            {
                profileLogo.color = new Color32(234, 237, 238, 255);
            }
        }

        /// <summary>
        /// Acts only while the Chat tab is current. It shows rsrChatEmptyUIRoot rather than
        /// emptyProfileUIRoot and records ChatEmpty. It also stores emptyKey as the empty text key,
        /// so a language change keeps this text.
        /// </summary>
        public void EnableEmptyChatUI(string emptyKey = "STRING_AddressBook_Chat_DetailEmpty_Title")
        {
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat) == false)
            {
                return;
            }
            SetGameObjectActive(emptyProfileUIRoot, false);
            PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.ChatEmpty;
            SetGameObjectActive(rsrChatEmptyUIRoot, true);
            SetGameObjectActive(RightEmptyGroupUI, false);
            SetGameObjectActive(RightEmptySearchUI, false);
            SetGameObjectActive(profileUIRoot, false);
            SetGameObjectActive(loadingScreenUIRoot, false);
            SetGameObjectActive(confirmUIRoot, false);
            SetGameObjectActive(rsrChatContentViewUIRoot, false);

            DisableResultUI();

            SetEmptyTextKey(emptyKey);

            if (profileLogo != null)
            {
                profileLogo.color = new Color32(234, 237, 238, 255);
            }
        }

        /// <summary>
        /// Has no tab check, so callers must confirm the tab themselves. It shows RightEmptyGroupUI
        /// alone and records GroupEmpty.
        /// </summary>
        public void EnableEmptyGroupUI()
        {
            SetGameObjectActive(emptyProfileUIRoot, false);
            PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.GroupEmpty;
            SetGameObjectActive(RightEmptyGroupUI, true);
            SetGameObjectActive(RightEmptySearchUI, false);
            SetGameObjectActive(profileUIRoot, false);
            SetGameObjectActive(loadingScreenUIRoot, false);
            SetGameObjectActive(confirmUIRoot, false);
            SetGameObjectActive(rsrChatContentViewUIRoot, false);

            DisableResultUI();
        }

        /// <summary>
        /// Records GroupEmpty just as EnableEmptyGroupUI does, so CurrentActiveRightView cannot
        /// tell the no-groups and no-search-results states apart. Only the visible root differs:
        /// RightEmptySearchUI here, RightEmptyGroupUI there.
        /// </summary>
        public void EnableEmptyGroupSearchResultsUI()
        {
            SetGameObjectActive(emptyProfileUIRoot, false);
            PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.GroupEmpty;
            SetGameObjectActive(RightEmptyGroupUI, false);
            SetGameObjectActive(RightEmptySearchUI, true);
            SetGameObjectActive(profileUIRoot, false);
            SetGameObjectActive(loadingScreenUIRoot, false);
            SetGameObjectActive(confirmUIRoot, false);
            SetGameObjectActive(rsrChatContentViewUIRoot, false);

            DisableResultUI();
        }

        /// <summary>
        /// Uses the same tab check and dispatch as EnableEmptyProfileUI. Only ContactList and
        /// Search open the profile card.
        /// </summary>
        public void EnableUserProfileUI(PDSPanelAddressBookController.ActiveTab tab)
        {
            if (PDSPanelAddressBookController.isTab(tab) == false)
            {
                Debug.LogWarning($"[AddressBookDetailAreaView][EnableUserProfileUI] tab={tab} has been switched, so cancel UI update for this tab.");
                return;
            }
            switch (tab)
            {
                case PDSPanelAddressBookController.ActiveTab.ContactList:
                    EnableUserProfileUI(true);
                    break;
                case PDSPanelAddressBookController.ActiveTab.Search:
                    EnableUserProfileUI(false);
                    break;
                default:
                    Debug.LogWarning($"[AddressBookDetailAreaView][EnableUserProfileUI] Not support this tab={tab}");
                    break;
            }
        }

        /// <summary>
        /// Records Profile and shows profileUIRoot alone among the detail roots. It sets no
        /// content; that comes from SetProfileUser and the status and location setters.
        /// </summary>
        private void EnableUserProfileUI(bool showViewMoreBtn)
        {
            SetGameObjectActive(emptyProfileUIRoot, false);
            SetGameObjectActive(RightEmptyGroupUI, false);
            SetGameObjectActive(RightEmptySearchUI, false);
            PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.Profile;
            SetGameObjectActive(profileUIRoot, true);
            SetGameObjectActive(loadingScreenUIRoot, false);
            SetGameObjectActive(confirmUIRoot, false);
            SetGameObjectActive(rsrChatContentViewUIRoot, false);

            DisableResultUI();
        }

        /// <summary>
        /// ContactList and Search both reach the same loading switch, and other tabs only log a
        /// warning.
        /// </summary>
        public void EnableLoadingScreen(PDSPanelAddressBookController.ActiveTab tab)
        {
            if (PDSPanelAddressBookController.isTab(tab) == false)
            {
                Debug.LogWarning($"[AddressBookDetailAreaView][EnableLoadingScreen] tab={tab} has been switched, so cancel UI update for this tab.");
                return;
            }
            switch (tab)
            {
                case PDSPanelAddressBookController.ActiveTab.ContactList:
                    EnableLoadingScreen();
                    break;
                case PDSPanelAddressBookController.ActiveTab.Search:
                    EnableLoadingScreen();
                    break;
                default:
                    Debug.LogWarning($"[AddressBookDetailAreaView][EnableLoadingScreen] Not support this tab={tab}");
                    break;
            }
        }

        /// <summary>
        /// Hides the other detail roots, records LoadingScreen, and sets isRsrChatLoadingUiVisible
        /// before showing the root. The loading state is remembered until EnableChatViewUI clears
        /// it.
        /// </summary>
        private void EnableLoadingScreen()
        {
            SetGameObjectActive(emptyProfileUIRoot, false);
            SetGameObjectActive(RightEmptyGroupUI, false);
            SetGameObjectActive(RightEmptySearchUI, false);
            SetGameObjectActive(profileUIRoot, false);
            SetGameObjectActive(confirmUIRoot, false);
            SetGameObjectActive(rsrChatContentViewUIRoot, false);
            PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.LoadingScreen;

            isRsrChatLoadingUiVisible = true;
            SetGameObjectActive(loadingScreenUIRoot, true);

            DisableResultUI();
        }

        /// <summary>
        /// Only the Chat tab opens the chat view; any other tab logs a warning and returns.
        /// </summary>
        public void EnableChatViewUI(PDSPanelAddressBookController.ActiveTab tab)
        {
            if (PDSPanelAddressBookController.isTab(tab) == false)
            {
                Debug.LogWarning($"[AddressBookDetailAreaView][EnableChatViewUI] tab={tab} has been switched, so cancel UI update for this tab.");
                return;
            }
            switch (tab)
            {
                case PDSPanelAddressBookController.ActiveTab.Chat:
                    EnableChatViewUI();
                    break;
                default:
                    Debug.LogWarning($"[AddressBookDetailAreaView][EnableChatViewUI] Not support this tab={tab}");
                    break;
            }
        }

        /// <summary>
        /// Always stores the flag, but only touches the loading root while RsrChat is the active
        /// right view; otherwise the stored value takes effect at the next EnableChatViewUI.
        /// Example: with no load pending, true shows the loading root and false hides it. With a
        /// load pending, false still leaves it shown.
        /// </summary>
        public void EnableSearchingChatViewUI(bool _enabled)
        {
            isEnableSearchingChatViewUI = _enabled;
            if (PDSPanelAddressBookController.CurrentActiveRightView == PDSPanelAddressBookController.ActiveRightView.RsrChat)
            {
                SetGameObjectActive(loadingScreenUIRoot, isEnableSearchingChatViewUI || isRsrChatLoadingUiVisible);
            }
        }

        /// <summary>
        /// Records RsrChat first and clears the pending-load flag, so the loading root stays up
        /// only while a search is flagged. It also hides newChatRoot and the search bar and shows
        /// rightView, which leaves the new-chat picker if it was open.
        /// </summary>
        private void EnableChatViewUI()
        {
            PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.RsrChat;
            SetGameObjectActive(emptyProfileUIRoot, false);
            SetGameObjectActive(rsrChatEmptyUIRoot, false);
            SetGameObjectActive(RightEmptyGroupUI, false);
            SetGameObjectActive(RightEmptySearchUI, false);
            SetGameObjectActive(profileUIRoot, false);

            isRsrChatLoadingUiVisible = false;
            SetGameObjectActive(loadingScreenUIRoot, isEnableSearchingChatViewUI || isRsrChatLoadingUiVisible);
            SetGameObjectActive(newChatRoot, false);

            SetGameObjectActive(confirmUIRoot, false);
            SetGameObjectActive(searchBar, false);
            SetGameObjectActive(rightView, true);
            SetGameObjectActive(rsrChatContentViewUIRoot, true);

            DisableResultUI();
        }

        /// <summary>
        /// Acts only on the Chat tab. It hides every detail root, records EditChatMemberList and
        /// cancels any confirmation, but shows no root of its own.
        /// </summary>
        public void EnableSelectUserViewUI()
        {
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat) == false)
            {
                return;
            }
            SetGameObjectActive(emptyProfileUIRoot, false);
            SetGameObjectActive(RightEmptyGroupUI, false);
            SetGameObjectActive(RightEmptySearchUI, false);
            SetGameObjectActive(profileUIRoot, false);
            SetGameObjectActive(loadingScreenUIRoot, false);
            SetGameObjectActive(confirmUIRoot, false);
            SetGameObjectActive(rsrChatContentViewUIRoot, false);
            PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.EditChatMemberList;

            DisableResultUI();
        }

        /// <summary>
        /// Only hides the profile and loading roots and sets the active view to None. The empty,
        /// confirm and chat roots keep their state, and the confirmation coroutine keeps running.
        /// </summary>
        public void DisableContactDetailsViewUI()
        {
            PDSPanelAddressBookController.CurrentActiveRightView = PDSPanelAddressBookController.ActiveRightView.None;
            SetGameObjectActive(profileUIRoot, false);
            SetGameObjectActive(loadingScreenUIRoot, false);
        }
        #endregion

        /// <summary>
        /// Stops the pending confirmation without hiding confirmUIRoot and without running its
        /// callback. The Enable* view switches hide that root separately.
        /// </summary>
        public void DisableResultUI()
        {
            if (displayResultUICoroutine != null)
            {
               StopCoroutine(displayResultUICoroutine);
                displayResultUICoroutine = null;
            }
        }

        /// <summary>
        /// Uses activeSelf, so it reports the root's own flag even when a parent is inactive.
        /// OnEnable relies on this to resync isRsrChatLoadingUiVisible.
        /// </summary>
        public bool IsLoadingUiVisible()
        {
            if (loadingScreenUIRoot != null)
            {
                return loadingScreenUIRoot.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Null-safe, and skips the SetActive call when the object already has the requested state.
        /// </summary>
        void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        public bool GetGameObjectActiveSelf(GameObject obj)
        {
            return obj != null && obj.activeSelf;
        }

        /// <summary>
        /// Looks up InteractButton on obj and sets both its enabled look and its collider. Objects
        /// without that component are ignored.
        /// </summary>
        void SetButtonInteractable(GameObject obj, bool value)
        {
            if (obj != null)
            {
                InteractButton interactController = obj.GetComponent<InteractButton>();
                if (interactController != null)
                {
                    interactController.SetBtnEnable(value);
                    interactController.SetColliderEnable(value);
                }
            }
        }

        /// <summary>
        /// Overload for a direct reference. Setting both the look and the collider means a disabled
        /// button neither appears enabled nor keeps an active collider.
        /// </summary>
        void SetButtonInteractable(InteractButton theButton, bool value)
        {
            if (theButton != null)
            {
                theButton.SetBtnEnable(value);
                theButton.SetColliderEnable(value);
            }
        }
    }
}
