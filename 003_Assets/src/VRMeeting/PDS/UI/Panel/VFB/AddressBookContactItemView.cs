/*
 * Drives one address-book list row as a subclass of AddressBookUserItemView. It shows or hides
 * serialized child objects for names, email, location, relationship and presence icons, action
 * buttons, selection markers, and group or session details. The location string is parsed, turned
 * into localized text and stored, so that ChangeLanguage can render it again in the new language.
 * The button methods pick buttons by child index under buttonsRoot (0, 1 and 2), so the child
 * order in the prefab is part of their contract. Group rows show up to three avatar heads, and a
 * list longer than three turns the third slot into an overflow icon.
 */
using System.Collections.Generic;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VRMeeting.Menu.InteractionMenu;
using WebSocketSharp;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookContactItemView : AddressBookUserItemView
    {
        /// <summary>
        /// Row layouts. Among the methods below, only DisplayButtons reads this value, and it only
        /// checks for PendingRequest_SentFriendRequests.
        /// </summary>
        public enum AddressBookUserItemViewStyle
        {
            Default,
            GlobalSearch_AddFriend,
            PendingRequest_SentInvitations,
            PendingRequest_ReceivedFriendRequests,
            PendingRequest_SentFriendRequests
        }

        /// <summary>
        /// Which of the three relationship badges SetRelationshipIcon turns on; None hides the
        /// whole badge root.
        /// </summary>
        public enum RelationshipIcon
        {
            None,
            Favorite,
            Friend,
            Block
        }

        /// <summary>
        /// Read by DisplayButtons to choose between toggling the whole button root and the
        /// single-button cancel layout.
        /// </summary>
        private AddressBookUserItemViewStyle itemViewStyle;
        public AddressBookUserItemViewStyle ItemViewStyle => itemViewStyle;

        [SerializeField]
        private TextMeshProUGUI displayNameTextMeshPro;
        [SerializeField]
        private TextMeshProUGUI preferredNameTextMeshPro;
        [SerializeField]
        private TextMeshProUGUI emailTextMeshPro;
        [SerializeField]
        private GameObject onlineStatusObj;
        [SerializeField]
        private Image onlineStatus;
        /// <summary>
        /// Its children are addressed by index: ShowCancelButton uses child 0, ShowAcceptButton
        /// uses child 1 and ShowPlusButton uses child 2, so the hierarchy needs at least three
        /// children in that order.
        /// </summary>
        [SerializeField]
        private GameObject buttonsRoot;
        /// <summary>
        /// Two hover hints that share child 0; ShowCancelButton swaps to the cancel hint only when
        /// both references are assigned.
        /// </summary>
        [SerializeField]
        private GameObject rejectBtnHoverHint;
        [SerializeField]
        private GameObject cancelBtnHoverHint;
        [SerializeField]
        private GameObject nameRoot;
        [SerializeField]
        private GameObject relationshipIconRoot;
        [SerializeField]
        private GameObject relationshipIconFavorite;
        [SerializeField]
        private GameObject relationshipIconFriend;
        [SerializeField]
        private GameObject relationshipIconBlock;
        [SerializeField]
        private GameObject locationRoot;
        [SerializeField]
        private TextMeshProUGUI locationText;
        [SerializeField]
        private GameObject selectedBackground;
        [SerializeField]
        private HoverInteractable contactItemHoverInteractable;
        [SerializeField]
        private GameObject contactSelectedRoot;
        [SerializeField]
        private GameObject contactSelected;
        [SerializeField]
        private GameObject contactUnSelected;
        /// <summary>
        /// UpdateStatusIcon turns all seven of these off and then turns exactly one back on.
        /// </summary>
        [SerializeField]
        private GameObject itemStatusOnlineIcon;
        [SerializeField]
        private GameObject itemStatusIdleIcon;
        [SerializeField]
        private GameObject itemStatusAwayIcon;
        [SerializeField]
        private GameObject itemStatusBusyIcon;
        [SerializeField]
        private GameObject itemStatusBRBIcon;
        [SerializeField]
        private GameObject itemStatusDNDIcon;
        [SerializeField]
        private GameObject itemStatusOfflineIcon;
        [SerializeField]
        private InteractButton checkedButton;
        [SerializeField]
        private InteractButton uncheckedButton;
        [SerializeField]
        private GameObject goGroupInfoRoot;
        [SerializeField]
        private TextMeshProUGUI textGroupName;
        [SerializeField]
        private TextMeshProUGUI textGroupMembers;
        [SerializeField]
        private TextMeshProUGUI textMessageTime;
        [SerializeField]
        private TextMeshProUGUI textGroupSize;
        [SerializeField]
        private GameObject avatarRightArea;
        [SerializeField]
        private GameObject sessionIcon;
        /// <summary>
        /// Needs at least three entries whenever an avatar list has three or more URLs; slots 1 and
        /// 2 are revealed by activating their parent objects.
        /// </summary>
        [SerializeField]
        private Image[] avatarHeads;  // 0-2號位置
        [SerializeField]
        private GameObject manyAvatarsIcon;
        /// <summary>
        /// Cleared when more than three URLs arrive, so slot 2 keeps its image hidden and never
        /// gets a sprite; nothing in this class sets it back to true.
        /// </summary>
        private bool needSet3rdAvatarIcon = true;
        /// <summary>
        /// The URL list from the last SetAvatarHeadUrls or SetAvatarHeadsToDefault call, stored as
        /// the caller's own list reference.
        /// </summary>
        private List<string> avatarHeadUrls = null;


        /// <summary>
        /// The null-conditional calls let prefabs without a hover interactable skip the listener
        /// registration.
        /// </summary>
        private void Awake()
        {
            contactItemHoverInteractable?.everySingleHandHoverEnterEvents.AddListener(OnEverySingleHandContactItemEnter);
            contactItemHoverInteractable?.everySingleHandHoverExitEvents.AddListener(OnEverySingleHandContactItemExit);
        }

        /// <summary>
        /// Both hover handlers are registered in Awake but currently do nothing.
        /// </summary>
        public void OnEverySingleHandContactItemEnter(Hand hand, InputInfo info)
        {
        }

        public void OnEverySingleHandContactItemExit(Hand hand, InputInfo info)
        {
        }

        /// <summary>
        /// Runs the base relocalization first, then rebuilds the location text from the stored raw
        /// string so the translated templates follow the new language.
        /// </summary>
        public override void ChangeLanguage()
        {
            base.ChangeLanguage();

            SetLocationInfo(locationString);
        }

        public void EnableRelationshipIcon(bool enabled)
        {
            SetGameObjectActive(relationshipIconRoot, enabled);
        }

        /// <summary>
        /// Clears all three badges before enabling one, so at most one is visible; for example,
        /// Friend leaves Favorite and Block off and turns the root on, while None also hides the
        /// root.
        /// </summary>
        public void SetRelationshipIcon(RelationshipIcon icon)
        {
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
                default:
                    break;
            }
        }

        /// <summary>
        /// The last location string that was actually displayed; the early-return hide path in
        /// SetLocationInfo leaves it unchanged.
        /// </summary>
        private string locationString;
        public void EnableLocationInfo(bool enable)
        {
            SetGameObjectActive(locationRoot, enable);
        }

        /// <summary>
        /// Expects "kind|name". For example, "inspace|Team Room" splits into ["inspace", "Team
        /// Room"] and fills the localized "at someone's space" template with "Team Room". A value
        /// starting with "athome_" shows the localized home text. Anything else, including
        /// "inspace" with no name part, is shown as the raw string.
        /// </summary>
        public void SetLocationInfo(string locationInfo)
        {
            // IsNullOrEmpty is an extension method from the WebSocketSharp namespace, so it can be
            // called on a null string. The exact value "unknown|" and a missing text component
            // also hide the location row.
            if (locationInfo.IsNullOrEmpty() || locationInfo.Equals("unknown|") || locationText == null)
            {
                EnableLocationInfo(false);
                return;
            }

            EnableLocationInfo(true);

            string vfbSessionNameToShow = null;
            // Only the second part is used; any further '|' segments are ignored.
            string[] locationInfoParts = locationInfo.Split('|');
            if (locationInfoParts.Length > 1)
            {
                vfbSessionNameToShow = locationInfoParts[1];
            }
            
            // When the string has no '|', vfbSessionNameToShow stays null, the extension check
            // treats that as empty, and control falls through to the later branches.
            if (locationInfo.StartsWith("inspace") && !vfbSessionNameToShow.IsNullOrEmpty())
            {
                locationText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Someone_Space"), vfbSessionNameToShow);
            }
            else if (locationInfo.StartsWith("athome_"))
            {
                locationText.text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Home");
            }
            else
            {
                locationText.text = locationInfo;
            }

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

        public void SetEmail(string email)
        {
            if (emailTextMeshPro != null)
            {
                emailTextMeshPro.text = email;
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
        /// In the sent-friend-request style, this routes to ShowCancelButton so that only child 0
        /// appears. In every other style, it toggles the root and leaves each child's active state
        /// as it was.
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

        public void ShowSelectedBackground(bool show)
        {
            SetGameObjectActive(selectedBackground, show);
        }

        /// <summary>
        /// DisplayButtons runs first and may apply the cancel layout; the three lines after it then
        /// force children 0 and 1 off and set child 2 to the requested state.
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
        /// When shown, only child 1 is active. When hidden, only the root is deactivated, and the
        /// children keep their states.
        /// </summary>
        private void ShowAcceptButton(bool display)
        {
            if (buttonsRoot != null)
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
        /// When shown, only child 0 is active and its hover hint is switched from reject to cancel.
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

        #region Contact Selected

        /// <summary>
        /// On false, the root is hidden too, so the "unselected" marker is turned on but stays
        /// invisible until the root is enabled again.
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

        #endregion

        #region StatusIcon

        /// <summary>
        /// Any value without its own case, such as ProfileStatus.Unknown, falls to the default
        /// branch and shows the offline icon.
        /// </summary>
        private void UpdateStatusIcon(ProfileStatus status)
        {
            Debug.Log(string.Format("[AddressBookContactItemView][UpdateStatusIcon] {0}", status));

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
        /// Goes through the default branch, so an unknown status looks the same as offline.
        /// </summary>
        public void SetStatusUnknown()
        {
            UpdateStatusIcon(ProfileStatus.Unknown);
        }

        #endregion

        /// <summary>
        /// There is no null check here, so both checkedButton and uncheckedButton must be assigned
        /// in the prefab.
        /// </summary>
        public void setCheckedButton()
        {
            checkedButton.gameObject.SetActive(true);
            uncheckedButton.gameObject.SetActive(false);
        }

        public void setUncheckedButton()
        {
            checkedButton.gameObject.SetActive(false);
            uncheckedButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only the root is null-checked; textGroupName and textGroupMembers must be assigned
        /// whenever goGroupInfoRoot is.
        /// </summary>
        public void SetGroupInfo(string groupName, string groupMembers)
        {
            if (goGroupInfoRoot != null)
            {
                goGroupInfoRoot.SetActive(true);
                textGroupName.text = groupName;
                textGroupMembers.text = groupMembers;
            }
        }

        /// <summary>
        /// Activates the time label before writing to it, so a label hidden in the prefab appears
        /// on first use.
        /// </summary>
        public void SetMessageTime(string messageTime)
        {
            if (textMessageTime != null)
            {
                textMessageTime.gameObject.SetActive(true);
                textMessageTime.text = messageTime;
            }
        }

        /// <summary>
        /// Activates the group-size label before writing to it, in the same way as SetMessageTime.
        /// </summary>
        public void SetGroupSize(string groupSize)
        {
            if (textGroupSize != null)
            {
                textGroupSize.gameObject.SetActive(true);
                textGroupSize.text = groupSize;
            }
        }

        /// <summary>
        /// Hides the inherited headIcon's object and shows sessionIcon in its place.
        /// </summary>
        public void ShowSessionIcon()
        {
            SetGameObjectActive(headIcon.gameObject, false);
            SetGameObjectActive(sessionIcon, true);
        }

        /// <summary>
        /// For 2 URLs, slot 0 is loaded and slot 1 is activated and loaded, while slot 2 is left
        /// untouched. For 3 URLs, slot 2 is also activated and loaded. For 5 URLs, slot 2's image
        /// is hidden, manyAvatarsIcon is shown, and slot 2's parent is activated without loading;
        /// the loop returns at index 2, so later URLs are ignored. Slot 0's parent is never toggled
        /// here, and urls must not be null.
        /// </summary>
        public void SetAvatarHeadUrls(List<string> urls)
        {
            avatarHeadUrls = urls;

            // 超過3人 第3個換...
            if (avatarHeadUrls.Count > 3)
            {
                SetGameObjectActive(avatarHeads[2].gameObject, false);
                SetGameObjectActive(manyAvatarsIcon, true);
                needSet3rdAvatarIcon = false;
            }

            for (int i = 0; i < avatarHeadUrls.Count; i++)
            {
                if (i <= 1)
                {
                    if (i == 1)
                    {
                        SetGameObjectActive(avatarHeads[i].transform.parent.gameObject, true);
                    }
                    SetAvatarHeadUrl(avatarHeads[i], avatarHeadUrls[i]);
                }
                else if (i == 2)
                {
                    SetGameObjectActive(avatarHeads[i].transform.parent.gameObject, true);
                    if (needSet3rdAvatarIcon)
                    {
                        SetAvatarHeadUrl(avatarHeads[i], avatarHeadUrls[i]);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Checks the download manager's texture cache first and only starts a download at
        /// Width_256 when it misses. Both paths build a sprite from the full texture with a
        /// bottom-left pivot. A null image or an empty URL does nothing.
        /// </summary>
        private void SetAvatarHeadUrl(Image avatarHead, string url)
        {
            // Failure callback for DownloadImage; it only logs, so the slot keeps its current
            // sprite.
            void OnDownloadAvatarIconFailed(string _)
            {
                Debug.LogError("[AddressBookContactItemView][SetAvatarHeadUrl] Download head icon failed");
            }

            if (avatarHead != null && !string.IsNullOrEmpty(url))
            {
                var texture2D = VRMeetingImageDownloadManager.instance.GetTexture(url);
                if (texture2D == null)
                {
                    VRMeetingImageDownloadManager.instance.DownloadImage(url, VRMeetingImageDownloadManager.ResizeLevel.Width_256,
                        (result, texture2D) =>
                        {
                            avatarHead.sprite = Sprite.Create(texture2D,
                            new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
                        }, OnDownloadAvatarIconFailed);
                }
                else
                {
                    avatarHead.sprite = Sprite.Create(texture2D,
                        new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
                }
            }
        }

        /// <summary>
        /// Uses the same slot and overflow rules as SetAvatarHeadUrls, but assigns the inherited
        /// defaultHeadIcon sprite instead of downloading.
        /// </summary>
        public void SetAvatarHeadsToDefault(List<string> urls)
        {
            avatarHeadUrls = urls;

            // 超過3人 第3個換...
            if (avatarHeadUrls.Count > 3)
            {
                SetGameObjectActive(avatarHeads[2].gameObject, false);
                SetGameObjectActive(manyAvatarsIcon, true);
                needSet3rdAvatarIcon = false;
            }

            for (int i = 0; i < avatarHeadUrls.Count; i++)
            {
                if (i <= 1)
                {
                    if (i == 1)
                    {
                        SetGameObjectActive(avatarHeads[i].transform.parent.gameObject, true);
                    }
                    SetAvatrHeadToDefault(i);
                }
                else if (i == 2)
                {
                    SetGameObjectActive(avatarHeads[i].transform.parent.gameObject, true);
                    if (needSet3rdAvatarIcon)
                    {
                        SetAvatrHeadToDefault(i);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Does no bounds check; index is always 0, 1 or 2 when called from
        /// SetAvatarHeadsToDefault.
        /// </summary>
        private void SetAvatrHeadToDefault(int index)
        {
            avatarHeads[index].sprite = defaultHeadIcon;
        }
    }
}
