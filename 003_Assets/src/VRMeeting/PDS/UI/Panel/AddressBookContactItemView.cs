/*
 * Drives one contact row in the address book list, built on AddressBookUserItemView, by switching
 * Inspector-assigned child objects on and off and filling their texts. A HoverInteractable shows
 * the selection marker while a hand hovers, and SetContactSelectedIcon decides whether it stays
 * after the hand leaves. SetViewStyle stores the row style that DisplayButtons reads later, so set
 * the style before showing buttons if a sent-request row should get its cancel-only layout. The
 * last rendered location string is cached so ChangeLanguage can redraw it in the new language.
 * Mutual friends show as a localized count, up to three avatars taken from the image download
 * cache or fetched asynchronously, and a "+N" mask for the rest.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting.Session;
using WebSocketSharp;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// 通讯录联系人列表项View组件 
    /// </summary>
    public class AddressBookContactItemView : AddressBookUserItemView
    {
        /// <summary>
        /// Only PendingRequest_SentFriendRequests changes behaviour in DisplayButtons, and the
        /// three PendingRequest values are matched in SetViewStyle; Default and
        /// GlobalSearch_AddFriend get no special handling in this class.
        /// </summary>
        public enum AddressBookUserItemViewStyle
        {
            Default = 0,
            GlobalSearch_AddFriend = 1,
            PendingRequest_SentInvitations,
            PendingRequest_ReceivedFriendRequests,
            PendingRequest_SentFriendRequests,
        }

        /// <summary>
        /// Returns the style last passed to SetViewStyle, or Default if it was never called.
        /// </summary>
        public AddressBookUserItemViewStyle ItemViewStyle 
            => itemViewStyle;

        /// <summary>
        /// SetRelationshipIcon shows at most one of the three icons, and None hides the whole icon
        /// root.
        /// </summary>
        public enum RelationshipIcon
        {
            None = 0,
            Favorite,
            Friend,
            Block,
        }

        [SerializeField] private TextMeshProUGUI displayNameTextMeshPro;
        [SerializeField] private TextMeshProUGUI preferredNameTextMeshPro;
        [SerializeField] private GameObject onlineStatusObj;
        [SerializeField] private Image onlineStatus;
        [SerializeField] private GameObject buttonsRoot;
        /// <summary>
        /// These two hints share button child 0 and are swapped only by ShowCancelButton, and only
        /// when both are assigned.
        /// </summary>
        [SerializeField] private GameObject rejectBtnHoverHint;
        [SerializeField] private GameObject cancelBtnHoverHint;
        
        [SerializeField] private GameObject nameRoot;
        [SerializeField] private GameObject relationshipIconRoot;
        [SerializeField] private GameObject relationshipIconFavorite;
        [SerializeField] private GameObject relationshipIconFriend;
        [SerializeField] private GameObject relationshipIconBlock;
        [SerializeField] private GameObject locationRoot;
        [SerializeField] private TextMeshProUGUI locationText;
        [SerializeField] private GameObject selectedBackground;
        [SerializeField] private HoverInteractable contactItemHoverInteractable;
        [SerializeField] private GameObject contactSelectedRoot;
        [SerializeField] private GameObject contactSelected;
        [SerializeField] private GameObject contactUnSelected;

        [SerializeField] private GameObject mutualFriendsRoot;
        [SerializeField] private TextMeshProUGUI mutualFriendsText;
        /// <summary>
        /// The mutual-friend methods index slots 0 to 2 directly, so both arrays need at least
        /// three entries.
        /// </summary>
        [SerializeField] private GameObject[] mutualFriendHeadRoot;
        [SerializeField] private Image[] mutualFriendHeadIcon;
        [SerializeField] private GameObject mutualFriendMoreMask;
        [SerializeField] private TextMeshProUGUI mutualFriendMoreText;

        /// <summary>
        /// UpdateStatusIcon leaves exactly one of these seven icons active.
        /// </summary>
        [SerializeField] private GameObject itemStatusOnlineIcon;
        [SerializeField] private GameObject itemStatusIdleIcon;
        [SerializeField] private GameObject itemStatusAwayIcon;
        [SerializeField] private GameObject itemStatusBusyIcon;
        [SerializeField] private GameObject itemStatusBRBIcon;
        [SerializeField] private GameObject itemStatusDNDIcon;
        [SerializeField] private GameObject itemStatusOfflineIcon;

        /// <summary>
        /// Raw location string that was last rendered, kept for ChangeLanguage; it is assigned only
        /// at the end of SetLocationInfo, after the hide checks have passed.
        /// </summary>
        private string locationString;
        private AddressBookUserItemViewStyle itemViewStyle = AddressBookUserItemViewStyle.Default;

        /// <summary>
        /// Hooks the hover events once per instance; with no HoverInteractable assigned the
        /// null-conditional skips both listeners and the row never shows a hover marker.
        /// </summary>
        private void Awake()
        {
            contactItemHoverInteractable?.everySingleHandHoverEnterEvents.AddListener(OnEverySingleHandContactItemEnter);
            contactItemHoverInteractable?.everySingleHandHoverExitEvents.AddListener(OnEverySingleHandContactItemExit);

        }

        /// <summary>
        /// Shows the marker root whatever the selection state, so hovering previews whichever of
        /// the selected or unselected icons is currently active.
        /// </summary>
        public void OnEverySingleHandContactItemEnter(Hand hand, InputInfo info)
        {
            SetGameObjectActive(contactSelectedRoot, true);
        }

        /// <summary>
        /// Keeps the root visible only if the row is selected; after SetContactSelectedIcon(false)
        /// a hover exit hides it again, and after SetContactSelectedIcon(true) it stays.
        /// </summary>
        public void OnEverySingleHandContactItemExit(Hand hand, InputInfo info)
        {
            SetGameObjectActive(contactSelectedRoot, contactSelected.activeSelf);
        }

        public override void ChangeLanguage()
        {
            base.ChangeLanguage();
            // Runs after the base relocalization so the location line is rebuilt with templates in
            // the new language.
            SetLocationInfo(locationString);
        }

        public void EnableRelationshipIcon(bool enabled)
        {
            SetGameObjectActive(relationshipIconRoot, enabled);
        }

        public void SetRelationshipIcon(RelationshipIcon icon)
        {
            // Clearing all three first guarantees a single icon afterwards; a value outside the
            // enum leaves all three hidden and the root as it was.
            SetGameObjectActive(relationshipIconFavorite, false);
            SetGameObjectActive(relationshipIconFriend, false);
            SetGameObjectActive(relationshipIconBlock, false);

            switch (icon)
            {
                case RelationshipIcon.None:
                    EnableRelationshipIcon(false);
                    break;
                case RelationshipIcon.Favorite:
                    EnableRelationshipIcon(true);
                    SetGameObjectActive(relationshipIconFavorite, true);
                    break;
                case RelationshipIcon.Friend:
                    EnableRelationshipIcon(true);
                    SetGameObjectActive(relationshipIconFriend, true);
                    break;
                case RelationshipIcon.Block:
                    EnableRelationshipIcon(true);
                    SetGameObjectActive(relationshipIconBlock, true);
                    break;
            }
        }

        public void EnableLocationInfo(bool enable)
        {
            SetGameObjectActive(locationRoot, enable);
        }

        /// <summary>
        /// Expects "prefix|spaceName". For example "inspace|Lobby" is shown as the localized
        /// at-someone's-space template filled with "Lobby", and "athome_x" is shown as the
        /// localized at-home text. Any other string is shown raw, while null, empty, exactly
        /// "unknown|", or a missing text component hides the location line instead.
        /// </summary>
        public void SetLocationInfo(string locationInfo)
        {
            if (locationInfo.IsNullOrEmpty() || locationInfo.Equals("unknown|")
                || null == locationText)
            {
                EnableLocationInfo(false);
                return;
            }

            EnableLocationInfo(true);

            string spaceName = null;
            // Only element 1 is used: "inspace|Lobby|x" still gives "Lobby", and a string with no
            // '|' leaves spaceName null.
            string[] arr = locationInfo.Split('|');
            if (arr.Length > 1)
            {
                spaceName = arr[1];
            }

            // Needs both the prefix and a non-empty name, so "inspace|" or a bare "inspace" skips
            // the template and falls through to the raw-text branch.
            if (locationInfo.StartsWith("inspace") && !spaceName.IsNullOrEmpty())
            {
                locationText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Someone_Space"), spaceName);
            }
            else if (locationInfo.StartsWith("athome_"))
            {
                locationText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Home");
            }
            else
            {
                locationText.text = locationInfo;
            }

            // Cached only after a successful render, so a later hiding call keeps the previous
            // value for ChangeLanguage.
            locationString = locationInfo;
        }

        public void EnableName()
        {
            if (nameRoot != null)
            {
                nameRoot.SetActive(true);
            }
        }

        public void DisableName()
        {
            if (nameRoot != null)
            {
                nameRoot.SetActive(false);
            }
        }

        public void SetDisplayName(string displayName)
        {
            if (displayNameTextMeshPro != null)
            {
                displayNameTextMeshPro.text = displayName;
            }
        }

        public void SetPreferredName(string preferredName)
        {
            if (preferredNameTextMeshPro != null)
            {
                preferredNameTextMeshPro.text = preferredName;
            }
        }

        public void EnableOnlineStatus(bool enable)
        {
            if (onlineStatusObj != null)
            {
                onlineStatusObj.SetActive(enable);
            }
        }

        /// <summary>
        /// In the SentFriendRequests style this hands off to ShowCancelButton, which also chooses
        /// which child button is visible. Every other style only toggles the root and leaves the
        /// children as they were last set.
        /// </summary>
        public void DisplayButtons(bool display)
        {
            if (buttonsRoot != null)
            {
                if (itemViewStyle == AddressBookUserItemViewStyle.PendingRequest_SentFriendRequests)
                {
                    ShowCancelButton(display);
                    return;
                }
                if (buttonsRoot != null)
                {
                    buttonsRoot.SetActive(display);
                }
            }
        }

        public void ShowMutualFriends(bool show)
        {
            SetGameObjectActive(mutualFriendsRoot, show);
        }

        public void ShowSelectedBackground(bool show)
        {
            SetGameObjectActive(selectedBackground, show);
        }

        /// <summary>
        /// Treats children 0, 1 and 2 of buttonsRoot as the cancel/reject, accept and plus buttons,
        /// so at least three children are needed. The child lines run after DisplayButtons and
        /// override any child it activated, leaving only the plus button.
        /// </summary>
        public void ShowPlusButton(bool show)
        {
            if (buttonsRoot != null)
            {
                DisplayButtons(show);
                buttonsRoot.transform.GetChild(0).transform.gameObject.SetActive(false);
                buttonsRoot.transform.GetChild(1).transform.gameObject.SetActive(false);
                buttonsRoot.transform.GetChild(2).transform.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Shows the root with only child 1 visible; hiding it only deactivates the root and leaves
        /// the children untouched.
        /// </summary>
        private void ShowAcceptButton(bool display)
        {
            if(buttonsRoot != null)
            {
                buttonsRoot.SetActive(display);
                if (display)
                {
                    if (buttonsRoot.transform.GetChild(0) != null)
                    {
                        buttonsRoot.transform.GetChild(0).transform.gameObject.SetActive(false);
                    }
                    if (buttonsRoot.transform.GetChild(1) != null)
                    {
                        buttonsRoot.transform.GetChild(1).transform.gameObject.SetActive(true);
                    }
                    if (buttonsRoot.transform.GetChild(2) != null)
                    {
                        buttonsRoot.transform.GetChild(2).transform.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Child 0 serves as both the reject and the cancel button, so the hover hint is switched
        /// to the cancel text here; hiding only deactivates the root.
        /// </summary>
        private void ShowCancelButton(bool display)
        {
            if (buttonsRoot != null)
            {
                buttonsRoot.SetActive(display);
                if (display)
                {
                    if (buttonsRoot.transform.GetChild(0) != null)
                    {
                        buttonsRoot.transform.GetChild(0).transform.gameObject.SetActive(true);
                        if (cancelBtnHoverHint != null && rejectBtnHoverHint != null)
                        {
                            rejectBtnHoverHint.SetActive(false);
                            cancelBtnHoverHint.SetActive(true);
                        }
                    }
                    if (buttonsRoot.transform.GetChild(1) != null)
                    {
                        buttonsRoot.transform.GetChild(1).transform.gameObject.SetActive(false);
                    }
                    if (buttonsRoot.transform.GetChild(2) != null)
                    {
                        buttonsRoot.transform.GetChild(2).transform.gameObject.SetActive(false);
                    }
                }
            }
        }

        //视图状态设置
        public void SetViewStyle(PDSPanelAddressBookController.ActiveTab currentTab, AddressBookUserItemViewStyle viewStyle)
        {
            // Stored before the tab check so DisplayButtons sees the style even when the current
            // tab is not PendingRequest.
            itemViewStyle = viewStyle;

            // Only the PendingRequest tab changes the row's look, and all three pending styles
            // hide the online status and mutual friends. Any other style on that tab only logs a
            // warning, and other tabs change nothing but the stored style.
            switch (currentTab)
            {
                case PDSPanelAddressBookController.ActiveTab.PendingRequest:
                    switch (viewStyle)
                    {
                        case AddressBookUserItemViewStyle.PendingRequest_SentInvitations:
                            SetGameObjectActive(onlineStatusObj, false);
                            SetGameObjectActive(mutualFriendsRoot, false);
                            break;
                        case AddressBookUserItemViewStyle.PendingRequest_ReceivedFriendRequests:
                            SetGameObjectActive(onlineStatusObj, false);
                            SetGameObjectActive(mutualFriendsRoot, false);
                            break;
                        case AddressBookUserItemViewStyle.PendingRequest_SentFriendRequests:
                            SetGameObjectActive(onlineStatusObj, false);
                            SetGameObjectActive(mutualFriendsRoot, false);
                            break;
                        default:
                            Debug.LogWarning("SetViewStyle as default style!");
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Deselecting also hides the root, but a later hover enter shows it again with the
        /// unselected icon.
        /// </summary>
        public void SetContactSelectedIcon(bool enable)
        {
            if (enable)
            {
                SetGameObjectActive(contactSelectedRoot, true);
                SetGameObjectActive(contactSelected, true);
                SetGameObjectActive(contactUnSelected, false);
            }
            else
            {
                SetGameObjectActive(contactSelected, false);
                SetGameObjectActive(contactUnSelected, true);
                SetGameObjectActive(contactSelectedRoot, false);
            }
        }

        /// <summary>
        /// Sets only the count label and group visibility and leaves the avatars alone; an
        /// unassigned label hides the whole group, just as an empty list does.
        /// </summary>
        public void SetMutualFriendsText(List<string> mutualFriendsIconUrls)
        {
            if (mutualFriendsIconUrls != null && mutualFriendsIconUrls.Count > 0 && null != mutualFriendsText)
            {
                ShowMutualFriends(true);
                mutualFriendsText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), mutualFriendsIconUrls.Count);
            }
            else
            {
                ShowMutualFriends(false);
            }   
        }

        /// <summary>
        /// Same layout as SetMutualFriendIcon, but every visible slot gets the default head sprite
        /// and nothing is downloaded. For example 5 URLs give the label count 5, three default
        /// avatars and a "+2" mask; with 1 URL slots 1 and 2 are hidden.
        /// </summary>
        public void SetMutualFriendIconToDefault(List<string> mutualFriendsIconUrls)
        {
            if (mutualFriendsIconUrls != null && mutualFriendsIconUrls.Count > 0)
            {
                ShowMutualFriends(true);
                switch (mutualFriendsIconUrls.Count)
                {
                    case 1:
                        mutualFriendsText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), 1);
                        mutualFriendHeadIcon[0].sprite = defaultHeadIcon;
                        SetGameObjectActive(mutualFriendHeadRoot[1], false);
                        SetGameObjectActive(mutualFriendHeadRoot[2], false);
                        SetGameObjectActive(mutualFriendMoreMask, false);
                        break;
                    case 2:
                        mutualFriendsText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), 2);
                        mutualFriendHeadIcon[0].sprite = defaultHeadIcon;
                        mutualFriendHeadIcon[1].sprite = defaultHeadIcon;
                        SetGameObjectActive(mutualFriendHeadRoot[2], false);
                        SetGameObjectActive(mutualFriendMoreMask, false);
                        break;
                    case 3:
                        mutualFriendsText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), 3);
                        mutualFriendHeadIcon[0].sprite = defaultHeadIcon;
                        mutualFriendHeadIcon[1].sprite = defaultHeadIcon;
                        mutualFriendHeadIcon[2].sprite = defaultHeadIcon;
                        SetGameObjectActive(mutualFriendMoreMask, false);
                        break;
                    default:
                        mutualFriendsText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), mutualFriendsIconUrls.Count);
                        mutualFriendHeadIcon[0].sprite = defaultHeadIcon;
                        mutualFriendHeadIcon[1].sprite = defaultHeadIcon;
                        mutualFriendHeadIcon[2].sprite = defaultHeadIcon;
                        SetGameObjectActive(mutualFriendMoreMask, true);
                        // Three avatars are on screen, so the mask counts the rest: 7 URLs show
                        // "+4".
                        mutualFriendMoreText.text = string.Format("+{0}", mutualFriendsIconUrls.Count - 3);
                        break;
                }
            }
            else
            {
                ShowMutualFriends(false);
            }
        }

        /// <summary>
        /// Slots beyond the list count are hidden and the "+N" mask appears only above three, while
        /// DownloadMutualFriendsHeadIcon fills the visible slots either at once or when each
        /// download finishes.
        /// </summary>
        public void SetMutualFriendIcon(List<string> mutualFriendsIconUrls)
        {
            if (mutualFriendsIconUrls != null && mutualFriendsIconUrls.Count > 0)
            {
                ShowMutualFriends(true);
                switch (mutualFriendsIconUrls.Count)
                {
                    case 1:
                        mutualFriendsText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), 1);
                        DownloadMutualFriendsHeadIcon(mutualFriendsIconUrls);
                        SetGameObjectActive(mutualFriendHeadRoot[1], false);
                        SetGameObjectActive(mutualFriendHeadRoot[2], false);
                        SetGameObjectActive(mutualFriendMoreMask, false);
                        break;
                    case 2:
                        mutualFriendsText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), 2);
                        DownloadMutualFriendsHeadIcon(mutualFriendsIconUrls);
                        SetGameObjectActive(mutualFriendHeadRoot[2], false);
                        SetGameObjectActive(mutualFriendMoreMask, false);
                        break;
                    case 3:
                        mutualFriendsText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), 3);
                        DownloadMutualFriendsHeadIcon(mutualFriendsIconUrls);
                        SetGameObjectActive(mutualFriendMoreMask, false);
                        break;
                    default:
                        mutualFriendsText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_N_Mutual_Friends"), mutualFriendsIconUrls.Count);
                        DownloadMutualFriendsHeadIcon(mutualFriendsIconUrls);
                        SetGameObjectActive(mutualFriendMoreMask, true);
                        mutualFriendMoreText.text = string.Format("+{0}", mutualFriendsIconUrls.Count - 3);
                        break;
                }
            }
            else
            {
                ShowMutualFriends(false);
            }
        }

        public void DownloadMutualFriendsHeadIcon(List<string> mutualFriendsIconUrls)
        {
            // Capped at three because there are only three avatar slots; 2 URLs give 2 and 6 URLs
            // give 3.
            int length = mutualFriendsIconUrls.Count <= 3 ? mutualFriendsIconUrls.Count : 3;
            for (int i = 0; i < length; i++)
            {
                // A cached texture is turned into a sprite at once in the else branch; only a
                // cache miss starts a download.
                Texture2D headIconTexture2D = VRMeetingImageDownloadManager.instance.GetTexture(mutualFriendsIconUrls[i]);
                if (headIconTexture2D == null)
                {
                    VRMeetingImageDownloadManager.instance.DownloadImage(mutualFriendsIconUrls[i], VRMeetingImageDownloadManager.ResizeLevel.Width_256,
                        (string url, Texture2D texture2D) =>
                        {
                            // The callback can arrive after other slots were filled, so the slot
                            // is found by looking up the returned URL in the list, and the first
                            // matching index receives the sprite.
                            for (int j = 0; j < mutualFriendsIconUrls.Count; j ++)
                            {
                                if (url.Equals(mutualFriendsIconUrls[j]))
                                {
                                    // The rect covers the whole texture with a bottom-left pivot,
                                    // and a new sprite is created on each call.
                                    mutualFriendHeadIcon[j].sprite =
                                    Sprite.Create(texture2D,
                                        new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
                                    break;
                                }
                            }
                        },
                        (string url) =>
                        {
                            // On failure the matching slot falls back to the default head sprite,
                            // so a failed URL does not keep an older avatar.
                            Debug.LogError($"[AddressBookContactItemView][OnDownloadHeadIconFailed] Download head icon failed");
                            for (int j = 0; j < mutualFriendsIconUrls.Count; j++)
                            {
                                if (url.Equals(mutualFriendsIconUrls[j]))
                                {
                                    mutualFriendHeadIcon[j].sprite = defaultHeadIcon;
                                    break;
                                }
                            }
                         });
                }
                else
                {
                    // Cache hit: slot i is filled synchronously, in list order.
                    mutualFriendHeadIcon[i].sprite = Sprite.Create(headIconTexture2D, 
                        new Rect(0, 0, headIconTexture2D.width, headIconTexture2D.height), Vector2.zero);
                }
            }
        }

        /// <summary>
        /// Hides all seven icons, then shows the one for the given status. Unknown and any value
        /// without its own case fall to the offline icon, so exactly one icon is always active.
        /// </summary>
        private void UpdateStatusIcon(ProfileStatus status)
        {
            Debug.Log($"[AddressBookContactItemView][UpdateStatusIcon] {status}");
            SetGameObjectActive(itemStatusOnlineIcon, false);
            SetGameObjectActive(itemStatusIdleIcon, false);
            SetGameObjectActive(itemStatusAwayIcon, false);
            SetGameObjectActive(itemStatusBRBIcon, false);
            SetGameObjectActive(itemStatusBusyIcon, false);
            SetGameObjectActive(itemStatusDNDIcon, false);
            SetGameObjectActive(itemStatusOfflineIcon, false);

            switch (status)
            {
                case ProfileStatus.Online:
                    SetGameObjectActive(itemStatusOnlineIcon, true);
                    break;
                case ProfileStatus.Idle:
                    SetGameObjectActive(itemStatusIdleIcon, true);
                    break;
                case ProfileStatus.Away:
                    SetGameObjectActive(itemStatusAwayIcon, true);
                    break;
                case ProfileStatus.BRB:
                    SetGameObjectActive(itemStatusBRBIcon, true);
                    break;
                case ProfileStatus.Busy:
                    SetGameObjectActive(itemStatusBusyIcon, true);
                    break;
                case ProfileStatus.DND:
                    SetGameObjectActive(itemStatusDNDIcon, true);
                    break;
                case ProfileStatus.Offline:
                    SetGameObjectActive(itemStatusOfflineIcon, true);
                    break;
                default:
                    SetGameObjectActive(itemStatusOfflineIcon, true);
                    break;
            }
        }

        /// <summary>
        /// These public setters each pass one fixed ProfileStatus to UpdateStatusIcon, so callers
        /// never touch the icon objects directly.
        /// </summary>
        public void SetStatusOnline() 
        {
            UpdateStatusIcon(ProfileStatus.Online);
        }

        public void SetStatusOffline()
        {
            UpdateStatusIcon(ProfileStatus.Offline);
        }

        public void SetStatusAway()
        {
            UpdateStatusIcon(ProfileStatus.Away);
        }

        public void SetStatusBusy()
        {
            UpdateStatusIcon(ProfileStatus.Busy);
        }

        public void SetStatusIdle()
        {
            UpdateStatusIcon(ProfileStatus.Idle);
        }

        public void SetStatusBeRightBack()
        {
            UpdateStatusIcon(ProfileStatus.BRB);
        }

        public void SetStatusDoNotDistrub()
        {
            UpdateStatusIcon(ProfileStatus.DND);
        }

        /// <summary>
        /// Unknown has no case of its own in UpdateStatusIcon, so this shows the offline icon.
        /// </summary>
        public void SetStatusUnknown()
        {
            UpdateStatusIcon(ProfileStatus.Unknown);
        }
    }
}
