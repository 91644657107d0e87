/*
 * Renders one row of a chat-style list in one of four layouts: a date or time header, an
 * announcement, a message from someone else, or a message from the local user. Each layout is a
 * child object with its own labels. A caller first calls HideAll, then one Show method, then that
 * layout's setters. Timestamps arrive as Unix milliseconds, are converted to local time and
 * formatted with custom patterns. DateTimeOffset.FromUnixTimeMilliseconds throws
 * ArgumentOutOfRangeException for values outside its range. A custom pattern's "/" becomes the
 * current culture's date separator, and "tt" uses the culture's AM/PM designator, so output
 * depends on the device culture.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    class AddressBookRsrListItemView : MonoBehaviour
    {
        /// <summary>
        /// These four objects are the alternative layouts; HideAll and the Show methods toggle them
        /// without null checks, so each must be assigned.
        /// </summary>
        [Header("Prefabs--")]
        [SerializeField]
        GameObject rsrTimeTitleGO = null;
        [SerializeField]
        GameObject rsrAnnouncementGO = null;
        [SerializeField]
        GameObject rsrChatMessageItemGO = null;
        [SerializeField]
        GameObject rsrMyChatMessageItemGO = null;

        // rsrTimeTitleGO
        [Header("rsrTimeTitleGO")]
        [SerializeField]
        TextMeshProUGUI timeTitle = null;

        // rsrAnnouncement
        [Header("rsrAnnouncementGO")]
        [SerializeField]
        TextMeshProUGUI announceText = null;

        [SerializeField]
        TextMeshProUGUI announceTimeText = null;

        // rsrChatMessageItemGO
        [Header("rsrChatMessageItemGO")]
        [SerializeField]
        TextMeshProUGUI messageText = null;

        [SerializeField]
        TextMeshProUGUI messageTimeText = null;

        [SerializeField]
        TextMeshProUGUI seeText = null;

        [SerializeField]
        RectTransform itemRect = null;

        [SerializeField]
        AddressBookContactItemController contactItem = null;

        [SerializeField]
        TextMeshProUGUI userDisplayNameText = null;
        [SerializeField]
        GameObject friendMsgHighlight = null;

        // rsrMyChatMessageItemGO
        [Header("rsrMyChatMessageItemGO")]
        [SerializeField]
        TextMeshProUGUI myMessageText = null;

        [SerializeField]
        TextMeshProUGUI myTimeText = null;

        [SerializeField]
        TextMeshProUGUI mySeeText = null;

        [SerializeField]
        GameObject myMsgHighlight = null;

        /// <summary>
        /// Deactivates all four layouts so that the single Show call that follows leaves only one
        /// visible.
        /// </summary>
        public void HideAll()
        {
            rsrTimeTitleGO.SetActive(false);
            rsrAnnouncementGO.SetActive(false);
            rsrChatMessageItemGO.SetActive(false);
            rsrMyChatMessageItemGO.SetActive(false);
        }

        public void ShowTimeTitle(bool enable)
        {
            // Only activates the header; nothing in this class turns it off except HideAll.
            rsrTimeTitleGO.SetActive(true);
        }

        public void SetTimeTitle(string timeText)
        {
            timeTitle.text = timeText;
        }

        /// <summary>
        /// The date and time setters below both write to timeTitle, so whichever runs later decides
        /// what the header shows.
        /// </summary>
        public void SetTimeDateText(long announceDate)
        {
            DateTime dt = DateTimeOffset.FromUnixTimeMilliseconds(announceDate).UtcDateTime.ToLocalTime();

            timeTitle.text = dt.ToString("MM/dd/yyyy");
        }

        public void SetTimeTimeText(long announceTime)
        {
            DateTime dt = DateTimeOffset.FromUnixTimeMilliseconds(announceTime).UtcDateTime.ToLocalTime();

            // "hh" is a 12-hour clock, so a local time of 13:05 shows as "01:05 PM" under a
            // culture that uses AM/PM designators.
            timeTitle.text = dt.ToString("hh:mm tt");
        }

        public void ShowAnnouncement(bool enable)
        {
            rsrAnnouncementGO.SetActive(true);
        }

        public void SetAnnouncementText(string announce)
        {
            announceText.text = announce;
        }

        public void SetAnnouncementDateText(long announceDate)
        {
            DateTime dt = DateTimeOffset.FromUnixTimeMilliseconds(announceDate).UtcDateTime.ToLocalTime();

            // Writes into announceText, the same label SetAnnouncementText fills, so the later of
            // the two calls wins. The pattern is day-first, unlike the month-first header pattern.
            announceText.text = dt.ToString("dd/MM/yyyy");
        }

        public void SetAnnouncementTimeText(long announceTime)
        {
            DateTime dt = DateTimeOffset.FromUnixTimeMilliseconds(announceTime).UtcDateTime.ToLocalTime();

            // Fills the separate time label of the announcement, so it does not overwrite the
            // announcement text.
            announceTimeText.text = dt.ToString("hh:mm tt");
        }

        public void ShowFriendChatMessageItem(bool enable)
        {
            rsrChatMessageItemGO.SetActive(true);
        }

        public void SetFriendNameText(string name)
        {
            userDisplayNameText.text = name;
        }

        public void SetFriendIdText(string id)
        {
        }

        public void SetFriendMessageText(string message)
        {
            messageText.text = message;
        }

        /// <summary>
        /// Overload for text that is already formatted; the long overload below formats a Unix
        /// millisecond timestamp instead.
        /// </summary>
        public void SetFriendMessageTimeText(string friendMessagetime)
        {
            messageTimeText.text = friendMessagetime;
        }

        public void SetFriendMessageTimeText(long friendMessagetime)
        {
            DateTime dt = DateTimeOffset.FromUnixTimeMilliseconds(friendMessagetime).UtcDateTime.ToLocalTime();

            messageTimeText.text = dt.ToString("hh:mm tt");
        }

        public void SetFriendSeeText(string see)
        {
            seeText.text = see;
        }

        /// <summary>
        /// Fills the contact item and the display name label only when each is assigned. A null
        /// user throws at user.Name when the name label is present.
        /// </summary>
        public void SetUser(FriendGraph.Business.IBusinessUser user)
        {
            if (contactItem != null)
            {
                contactItem.SetUser(user, false, true, null, null);
            }
            if (userDisplayNameText != null)
            {
                userDisplayNameText.text = user.Name;
            }
        }

        public void SetUser(FriendGraph.IUserRelationship user)
        {
            // friends from the address book data are business users as well
            if (user is FriendGraph.Business.IBusinessUser businessUser)
            {
                SetUser(businessUser);
            }
            else if (user != null && userDisplayNameText != null)
            {
                userDisplayNameText.text = user.Name;
            }
        }

        public void ShowFriendMsgHighlight(bool show)
        {
            // The highlight objects are null-checked, unlike the layout roots, so a layout may
            // omit them.
            if (null != friendMsgHighlight)
            {
                friendMsgHighlight.SetActive(show);
            }
        }

        public void ShowMyChatMessageItem(bool enable)
        {
            // Activates the local user's layout; pair it with HideAll so that the friend layout is
            // not also visible.
            rsrMyChatMessageItemGO.SetActive(true);
        }

        public void SetMyMessageText(string message)
        {
            myMessageText.text = message;
        }

        public void SetMyTimeText(long msgtime)
        {
            DateTime dt = DateTimeOffset.FromUnixTimeMilliseconds(msgtime).UtcDateTime.ToLocalTime();

            myTimeText.text = dt.ToString("hh:mm tt");
        }

        /// <summary>
        /// Overload for preformatted text; the long overload above formats a Unix millisecond
        /// timestamp with the same 12-hour pattern.
        /// </summary>
        public void SetMyTimeText(string time)
        {
            myTimeText.text = time;
        }

        public void SetMySeeText(string see)
        {
            mySeeText.text = see;
        }

        /// <summary>
        /// As with the friend highlight, a missing object makes this do nothing.
        /// </summary>
        public void ShowMyMsgHighlight(bool show)
        {
            if (null != myMsgHighlight)
            {
                myMsgHighlight.SetActive(show);
            }
        }
    }
}
