using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BRARIBEX.UnityPlugin.Vive;
using VRMeeting.NORVATEC.UI.Panel;
using FriendGraph.Business;
using System.Security.Cryptography;
using System.Text.RegularExpressions;


namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    /// This class controls the display and behavior of individual chat items in the address book. It handles UI elements such as chat name, last message, notifications, avatars, and status icons.
    /// </summary>
    public class AddressBookChatItemView : MonoBehaviour
    {
        #region Component Members
        [SerializeField] private GameObject selectedBackground;
        [SerializeField] private TextMeshProUGUI newMessageNumberText;
        [SerializeField] private TextMeshProUGUI chatMemberNumberText;
        [SerializeField] private TextMeshProUGUI chatNameText;
        [SerializeField] private TextMeshProUGUI messageText;
        [SerializeField] private TextMeshProUGUI messageTimeText;
        [SerializeField] private AddressBookUserItemController[] chatContactItemSlots;
        [SerializeField] private GameObject groupAvatarCalendarIcon;
        [SerializeField] private GameObject groupAvatarImg;//隨機抽取三個人的圖片
        [SerializeField] private GameObject threeAvatarDefaultIcon;
        [SerializeField] private GameObject threeAvatarImg;//固定三個人的圖片
        [SerializeField] private GameObject newMessageNotificationUIRoot;
        [SerializeField] private RectTransform itemRect;
        [SerializeField] private Collider itemCollider;
        [SerializeField] private GameObject muteIcon;
        [SerializeField] private GameObject goUserProfileDialog;

        [Header("Status Icon")]
        [SerializeField] private GameObject itemStatusOnlineIcon;
        [SerializeField] private GameObject itemStatusIdleIcon;
        [SerializeField] private GameObject itemStatusAwayIcon;
        [SerializeField] private GameObject itemStatusBusyIcon;
        [SerializeField] private GameObject itemStatusBRBIcon;
        [SerializeField] private GameObject itemStatusDNDIcon;
        [SerializeField] private GameObject itemStatusOfflineIcon;
        #endregion Component Members

        #region Unity Hook
        public void ChangeLanguage()
        {
        }
        #endregion Unity Hook
        public void ShowSelectedBackground(bool show)
        {
            SetGameObjectActive(selectedBackground, show);
        }

        /// <summary>
        /// Set chat member number that is displayed in the chat item.
        /// </summary>
        /// <param name="number">The number of users in the chat item.</param>
        public void SetChatMemberNumber(int number)
        {
            if (chatMemberNumberText != null)
            {
                // Adds a leading space and brackets for display after the chat name, e.g. 3 gives
                // " (3)".
                chatMemberNumberText.text = string.Format(" ({0})", number);
            }
        }

        public void SetChatMemberNumberVisible(bool value)
        {
            if (chatMemberNumberText != null)
            {
                SetGameObjectActive(chatMemberNumberText.gameObject, value);
            }
        }

        /// <summary>
        /// Set chat name that is displayed in the chat item.
        /// </summary>
        /// <param name="name">chat name</param>
        public void SetChatName(string name)
        {
            if (chatNameText != null)
            {
                chatNameText.text = name;
            }
        }

        public void SetMessage(string msg, string timeText)
        {
            SetText(messageText, msg);
            SetText(messageTimeText, timeText);
        }

        public void SetMessageVisible(bool value)
        {
            SetTextVisible(messageText, value);
            SetTextVisible(messageTimeText, value);
        }

        public void HightlightMessageKeyword(string value)
        {
            if (messageText != null)
            {
                // Leaves the text untouched when the keyword is absent, and the match is
                // case-sensitive. A null keyword makes string.Contains throw.
                if (!messageText.text.Contains(value))
                {
                    return;
                }
                SetText(messageText, AddressBookUtils.GenerateHighlightText(messageText.text, value));
            }
        }

        public void HightlightNameKeyword(string value)
        {
            if (chatNameText != null)
            {
                if (!chatNameText.text.Contains(value))
                {
                    return;
                }
                SetText(chatNameText, AddressBookUtils.GenerateHighlightText(chatNameText.text, value));
            }
        }

        /// <summary>
        /// Display notification badge with number of unread messages in chat item.
        /// </summary>
        /// <param name="newMessageNumber">Number of unread messages</param>
        public void EnableNotification(int newMessageNumber)//For minimal unit
        {
            SetGameObjectActive(newMessageNotificationUIRoot, true);

            if (newMessageNumberText != null)
            {
                // Show "+99" if the number of unread messages is greater than 99
                newMessageNumberText.text = newMessageNumber > 99 ? "+99" : newMessageNumber.ToString();
            }
        }

        public void DisableNotification()
        {
            SetGameObjectActive(newMessageNotificationUIRoot, false);
        }

        public void SetGroupAvatarCalendarIconVisible(bool value)
        {
            // Slot 0 is forced active whatever value is, so chatContactItemSlots must have at
            // least one entry or this throws.
            chatContactItemSlots[0].gameObject.SetActive(true);
            SetGameObjectActive(groupAvatarCalendarIcon.gameObject, value);
        }

        public void SetGroupAvatarImgVisible(bool value)
        {
            chatContactItemSlots[0].gameObject.SetActive(true);
            SetGameObjectActive(groupAvatarImg.gameObject, value);
        }

        /// <summary>
        /// Connects a default group icon or a set of avatar icons to the chat item.
        /// </summary>
        /// <param name="users">A list of business user objects.</param>
        public void SetHeadIcons(List<IBusinessUser> users)
        {
            if (users == null)
            {
                Debug.LogError("[AddressBookChatItemView][SetHeadIcons] Null users.");
                return;
            }
            // Null or empty users, or no slots, only log and return, so the icons from the
            // previous call stay on screen.
            if (users.Count <= 0)
            {
                Debug.LogError("[AddressBookChatItemView][SetHeadIcons] Empty users.");
                return;
            }
            if (chatContactItemSlots.Length == 0)
            {
                Debug.LogError("[AddressBookChatItemView][SetHeadIcons] UI not ready.");
                return;
            }

            // 使用 Math.Min 確保不會超出 UI 槽位數量
            int userCountToShow = Math.Min(chatContactItemSlots.Length, users.Count);

            // Every slot is visited, not just the shown ones, so slots left over from a larger
            // earlier list get hidden.
            for (int i = 0; i < chatContactItemSlots.Length; i++)
            {
                if (chatContactItemSlots[i] == null)
                {
                    continue;
                }

                // 如果索引在顯示人數的範圍內
                if (i < userCountToShow)
                {
                    chatContactItemSlots[i].gameObject.SetActive(true);

                    // **呼叫新函式以設定 LayoutElement**
                    // 傳入要顯示的**總人數**，讓頭像自己決定佈局
                    chatContactItemSlots[i].SetPreferredWidth(userCountToShow);

                    // This branch is only reached when users.Count is at least 3, since i <
                    // userCountToShow <= users.Count. With 5 users and 3 slots, slots 0 and 1 get
                    // users[0] and users[1], and slot 2 shows the default icon with no user set.
                    // With exactly 3 users, slot 2 shows the third user.
                    if (i == 2)//multi people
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
                            chatContactItemSlots[i].SetUser(users[i]);
                        }
                    }
                    else
                        chatContactItemSlots[i].SetUser(users[i]);
                }
                else
                {
                    // **如果索引超出顯示人數，直接隱藏**
                    chatContactItemSlots[i].gameObject.SetActive(false);
                }
            }
        }

        public void SetMutedIcons(bool bShow)
        {
            SetGameObjectActive(muteIcon, bShow);
        }

        /// <summary>
        /// Update chat preview string with newest message in chat file.
        /// </summary>
        /// <param name="chatNote">Newest message</param>
        public void SetLastMessage(IBusinessNote chatNote, bool withPrefix)
        {
            // The prefixed form always shows the content, even for system messages. chatNote must
            // be non-null in both branches.
            if (withPrefix)
            {
                SetText(messageText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Preview_Msg_You") + chatNote.Content);
            }
            else
            {
                // Content matching the system-message pattern is not shown, so the preview keeps
                // its previous text.
                if (!checkSystemMessagePattern(chatNote.Content))
                    SetText(messageText, chatNote.Content);
            }
        }

        private bool checkSystemMessagePattern(string noteContent)
        {
            // 定義正規表達式模式
            string pattern = "\"subject\":\\{\"userIri\":.+?}";
            // Matches "subject":{"userIri": followed by at least one character up to the first
            // closing brace. For example, {"subject":{"userIri":"u1"},"verb":"CREATE-GROUP"}
            // matches. A null noteContent makes Regex.IsMatch throw.
            if (System.Text.RegularExpressions.Regex.IsMatch(noteContent, pattern))
            {
                // 如果字符串包含該模式，則進入這裡
                Debug.Log("[AddressBookChatItemView][checkSystemMessagePattern] String contains the pattern!");
                return true;
            }
            return false;
        }
        public void SetFakeMessage()
        {
            SetText(messageText, "");
        }

        public void SetLastMessageTime(IBusinessNote chatNote)
        {
            // CreateTime is Unix time in milliseconds and is shown in local time. Today gives
            // "hh:mm tt", yesterday gives the localized yesterday text, other days this year give
            // "MM/dd", and earlier years give "yyyy/MM/dd".
            Debug.Log($"[AddressBookChatItemView][SetLastMessageTime] the note create time:{chatNote.CreateTime}");
            string timeString = "Unknown";

            // The second test lets yesterday win across a year boundary. On 1 January, a note from
            // 31 December shows the yesterday text, not a full date.
            if (DateTimeOffset.FromUnixTimeMilliseconds(chatNote.CreateTime).LocalDateTime.Year == DateTime.Now.Year || DateTimeOffset.FromUnixTimeMilliseconds(chatNote.CreateTime).LocalDateTime.Date == DateTime.Today.AddDays(-1))
            {
                if (DateTimeOffset.FromUnixTimeMilliseconds(chatNote.CreateTime).LocalDateTime.Date != DateTime.Today)
                {
                    //Show Yesterday
                    if (DateTimeOffset.FromUnixTimeMilliseconds(chatNote.CreateTime).LocalDateTime.Date == DateTime.Today.AddDays(-1))
                    {
                        //This Lined couldn't be put in the Write because SmartLocalization.LanguageManager.Instance.GetTextValue is not working in a thread,
                        //and async function cannot return referenced object like UnityEngine.GameObject
                        timeString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Yesterday");
                    }
                    else
                    {
                        // In .NET custom formats "/" becomes the current culture's date separator
                        // and "tt" its AM/PM designator, so the output varies by culture.
                        timeString = DateTimeOffset.FromUnixTimeMilliseconds(chatNote.CreateTime).LocalDateTime.ToString("MM/dd");
                    }
                }
                else
                {
                    timeString = (DateTimeOffset.FromUnixTimeMilliseconds(chatNote.CreateTime).UtcDateTime.ToLocalTime()).ToString("hh:mm tt");
                }
            }
            else
            {
                timeString = DateTimeOffset.FromUnixTimeMilliseconds(chatNote.CreateTime).LocalDateTime.ToString("yyyy/MM/dd");
            }
            SetText(messageTimeText, timeString);
        }

        public void SetLastMessageTime(long updatedTime)
        {
            // updatedTime is Unix milliseconds. The year and day tests read the timestamp's UTC
            // date and day-of-year numbers, while the printed text uses local time.
            Debug.Log($"[AddressBookChatItemView][SetLastMessageTime] the note updated time:{updatedTime}");
            string timeString = "Unknown";

            if (DateTimeOffset.FromUnixTimeMilliseconds(updatedTime).Date.Year == DateTime.Now.Year)
            {
                if (DateTimeOffset.FromUnixTimeMilliseconds(updatedTime).Date.DayOfYear != DateTime.Now.DayOfYear)
                {
                    //Show Yesterday
                    if (DateTimeOffset.FromUnixTimeMilliseconds(updatedTime).Date.DayOfYear + 1 == DateTime.Now.DayOfYear)
                    {
                        //This Lined couldn't be put in the Write because SmartLocalization.LanguageManager.Instance.GetTextValue is not working in a thread,
                        //and async function cannot return referenced object like UnityEngine.GameObject
                        timeString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Yesterday");
                    }
                    else
                    {
                        timeString = DateTimeOffset.FromUnixTimeMilliseconds(updatedTime).LocalDateTime.ToString("MM/dd");
                    }
                }
                else
                {
                    timeString = (DateTimeOffset.FromUnixTimeMilliseconds(updatedTime).UtcDateTime.ToLocalTime()).ToString("hh:mm tt");
                }
            }
            else
            {
                timeString = DateTimeOffset.FromUnixTimeMilliseconds(updatedTime).LocalDateTime.ToString("yyyy/MM/dd");
            }
            SetText(messageTimeText, timeString);
        }

        public void SetColliderEnable(bool value)
        {
            if (itemCollider != null)
            {
                itemCollider.enabled = value;
            }
        }

        public RectTransform GetItemRect()
        {
            return itemRect;
        }

        /// <summary>
        /// Unassigned fields are ignored, so a missing optional element does not stop the rest of
        /// the item from updating.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null)//invoke from outside, null
            {
                if (obj.activeSelf != value)
                {
                    obj.SetActive(value);
                }
            }
        }

        /// <summary>
        /// SetActive is only called when the state actually changes.
        /// </summary>
        private void SetTextVisible(TextMeshProUGUI theText, bool value)
        {
            if (theText != null)
            {
                if (theText.gameObject.activeSelf != value)
                {
                    theText.gameObject.SetActive(value);
                }
            }
        }

        private void SetText(TextMeshProUGUI theText, string value)
        {
            if (theText != null)
            {
                theText.SetText(value);
            }
        }

        private void UpdateStatusIcon(ProfileStatus status)
        {
            // All icons are turned off first so that exactly one is shown afterwards.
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
                // Any status without its own icon, Unknown included, shows the offline icon.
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

        public void SetStatusUnknown()
        {
            UpdateStatusIcon(ProfileStatus.Unknown);
        }

        /// <summary>
        /// goUserProfileDialog must be assigned. The dialog is shown even when it has no
        /// UserProfileController, and then it shows no user.
        /// </summary>
        public void ShowUserProfile(IBusinessUser user)
        {
            AddressBookCommonUtils.SetGameObjectActive(goUserProfileDialog, true);
            UserProfileController view = goUserProfileDialog.GetComponent<UserProfileController>();
            if (view != null)
            {
                view.SetUser(user);
            }
        }

        public void HideUserProfile()
        {
            AddressBookCommonUtils.SetGameObjectActive(goUserProfileDialog, false);
        }
    }
}
